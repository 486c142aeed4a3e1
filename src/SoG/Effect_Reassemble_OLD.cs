/*
 * Plays a burst-and-gather visual. Eight animated parts spawn at a source transform, fly outward
 * in a ring, slow down, then home in on a target transform and vanish on arrival. The constructor
 * registers each part with the effect master and pairs it, by index, with a velocity in v2DirLol.
 * Update moves the parts and removes both entries of an arrived part together; once the last part
 * arrives the effect destroys itself. Clear and Finish mark every remaining part for destruction.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class Effect_Reassemble_OLD : IEffect
    {
        public string sAsset;
        public int iFrameCount;
        public float fTargetYOffset;
        public bool bStartFade;
        public bool bEnded;
        public int iEndCounter;
        public Vector2 v2Start;
        public TransformComponent xSource;
        public TransformComponent xTarget;
        int iCounter;
        public List<SortedAnimated> lxBeamParts = new List<SortedAnimated>();
        /// <summary>
        /// Per-part velocity, kept index-aligned with lxBeamParts, so any removal must drop the
        /// same index from both lists.
        /// </summary>
        public List<Vector2> v2DirLol = new List<Vector2>();
        public bool bFirstIn;
        const int iAntal = 8;
        public Effect_Reassemble_OLD(TransformComponent xSource, TransformComponent xTarget, float fVirtualHeight,SortedAnimated.SortedAnimatedEffects enEffect)
        {
            this.xTarget = xTarget;
            this.xSource = xSource;
            Vector2 v2Dir = xTarget.v2Pos - xSource.v2Pos;
            v2Dir.Normalize();
            // Parts are pi/4 radians apart, so the eight of them span a full circle; part 2 starts
            // at pi/2 with speed 10.
            float fOffset = 0.7853982f;
            for (int i = 0; i < iAntal; i++)
            {
                lxBeamParts.Add(Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xSource.v2Pos,enEffect)));
                v2DirLol.Add(Utility.RadiansToVector2(fOffset * i) * 10f);
            }
        }

        public override IEffect Clone()
        {
            return null;
        }

        public override void Update()
        {
            if (bToBeDestroyed)
                return;
            iCounter++;
            for (int i = 0; i < v2DirLol.Count; i++)
            {
                // During ticks 1 to 29 every part moves along its decaying velocity, about 95
                // units in total (10 × (1 − 0.9^29) / 0.1). From tick 30 a part keeps moving until
                // it is within 6 units of the target.
                if (iCounter < 30 || Vector2.Distance(lxBeamParts[i].xRenderComponent.xTransform.v2Pos, xTarget.v2Pos) > 6)
                {
                    lxBeamParts[i].xRenderComponent.xTransform.v2Pos += v2DirLol[i];
                }
                else if (iCounter >= 30)
                {
                    lxBeamParts[i].bToBeDestroyed = true;
                    v2DirLol.RemoveAt(i);
                    lxBeamParts.RemoveAt(i);
                    // Steps back so the part that shifted into slot i is not skipped.
                    i--;
                    bFirstIn = true;
                    if (lxBeamParts.Count == 0)
                        bToBeDestroyed = true;
                    
                }
            }
            if (iCounter < 30)
            {
                for (int i = 0; i < v2DirLol.Count; i++)
                {
                    v2DirLol[i] *= 0.9f;
                }
            }
            else
            {
                for (int i = 0; i < v2DirLol.Count; i++)
                {
                    // From tick 30 on, each remaining part is re-aimed at the target every tick at 10 units per
                    // tick. A part already within 6 units was removed above before this runs.
                    v2DirLol[i] = Vector2.Normalize(xTarget.v2Pos - lxBeamParts[i].xRenderComponent.xTransform.v2Pos) * 10f;
                }
            }
        }
        public void SetProgress(float fProgress)
        {
            if (bEnded == false)
            {
                (xRenderComponent as RC_ArrowTrail).fProgress = fProgress;
            }
        }
        public void Clear()
        {
            for (int i = 0; i < lxBeamParts.Count; i++)
            {
                lxBeamParts[i].bToBeDestroyed = true;
            }
        }
        public void Finish()
        {
            // Once bEnded is set, SetProgress stops writing fProgress.
            bEnded = true;
            Clear();
        }
    }
}
