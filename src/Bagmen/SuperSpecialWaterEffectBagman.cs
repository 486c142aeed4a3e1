/*
 * Animates a shared distortion for every shallow-water render component it makes: AddShallowWater
 * builds one, registers it below-sorted with the render master and keeps it, and Update recomputes
 * each one's grade and offset per frame before calling its Update.
 */
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    public class SuperSpecialWaterEffectBagman : Bagman
    {
        public List<SuperWaterRC> lxShallowWaters = new List<SuperWaterRC>();
        public int iCounter;
        public int iWaterCounter;
        public float fWaterDistortionAdd = 0.0f;
        public float fWaterDistortionMultiplier = 1f;

        public void AddShallowWater(Texture2D txSurfaceTexture, Texture2D txStencilTexture, Texture2D txGradeTexture, Vector2 v2Pos)
        {
            SuperWaterRC swrc = new SuperWaterRC(txSurfaceTexture, v2Pos);
            swrc.v2Offset = Vector2.Zero;
            swrc.txStencil = txStencilTexture;
            swrc.txGradeTexture = txGradeTexture;
            SoG.Program.game.xRenderMaster.RegisterBelowSorted(swrc);

            lxShallowWaters.Add(swrc);
        }

        public override void Update()
        {
            iWaterCounter++;

            foreach (SuperWaterRC srwc in lxShallowWaters)
            {
                // The factor ramps over 60 frames, is reversed during the second 60 of every 120
                // counted by iCounter, then clamped to 0.4..0.6; at 0.5 with default settings the
                // grade is 0.5*0.04+0.02 = 0.04.
                float fRunUntil60 = (iWaterCounter % 60) / (60f);
                if ((iCounter % 120) >= 60)
                {
                    fRunUntil60 = 1 - ((iWaterCounter % 60) / (60f));
                }

                if (fRunUntil60 < 0.4f)
                {
                    fRunUntil60 = 0.4f;
                }
                else if (fRunUntil60 > 0.6f)
                {
                    fRunUntil60 = 0.6f;
                }

                srwc.fDistortGrade = fRunUntil60 * 0.04f * fWaterDistortionMultiplier + fWaterDistortionAdd + 0.02f;


                fRunUntil60 = (iWaterCounter % 600) / (600f);

                Vector2 v2Rotations = new Vector2(0, -1);

                // The offset turns the up vector once per 600 frames at length 0.2; 150 frames
                // give a quarter turn.
                srwc.v2DistortOffset = Utility.RotateDirectionVector(v2Rotations, fRunUntil60 * MathHelper.TwoPi) * 0.2f;

                srwc.Update();
            }
            iCounter++;
        }
    }
}
