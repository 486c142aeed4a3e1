/*
 * Keeps a bridge area blocked and out of its season entry until a flag is set, then plays a
 * particle effect that turns it to winter and removes the blocker. OnAdd, when
 * _Flags_GhostFinalA_BridgeChange_01 is absent, registers colBridgeAntiCollider, removes this
 * zone's season entry and sets the standard playfield pass. Instruction 0 spawns a ring of
 * particles and sets iState to 1. Update then steers the particles into a target point, starts
 * winter through the season bagman in slot 4 and, in state 2, deactivates the blocker 12 frames
 * later. iState and iCounter form the timeline shared by OnInstruction and Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Xna.Framework.Storage;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Bagmen
{
   
    public class FreezeStuffInEvergrindSouthBagman : Bagman
    {
     
        public List<GiantCactus> lxCactus = new List<GiantCactus>();
   
        
        private int iState;
        private int iCounter;
        /// <summary>
        /// These particles are created by CreateEffect, placed on a ring by UpdateEffect and
        /// flagged for destruction when the effect ends.
        /// </summary>
        private List<_Effect_MovingAnimated> lxEffectsLol = new List<_Effect_MovingAnimated>();
        private Vector2 v2EffectCenter = Vector2.Zero;
        private float fEffectRadius = 10.0f;
        private float fEffectRotationOffset;
        /// <summary>
        /// CreateEffect and UpdateEffect read this orb's position, so it must be assigned before
        /// instruction 0 arrives.
        /// </summary>
        public DynamicEnvironment xSeasonChangeOrb;

        /// <summary>
        /// The box covers x 1302–1329 and y 397–446, and the burst target (1315, 425) in Update
        /// lies inside it.
        /// </summary>
        public Collider colBridgeAntiCollider = new BoxCollider(1302, 397, 27, 49);
        #region Event Handling
        public override void OnAdd()
        {
            if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Flags_GhostFinalA_BridgeChange_01))
            {
                this.colBridgeAntiCollider.ibitLayers = 2;
                Program.game.xGameSessionData.dSeasons.Remove(Level.ZoneEnum.EvergrindFields_South);
                RenderMaster.enPlayfieldPassOne = RenderMaster.PlayfieldRenderPass.Standard;
                Program.game.xCollisionMaster.RegisterStaticCollider(this.colBridgeAntiCollider);
            }
        }
        public override void Update()
        {
            if (iState == 1)
            {
                iCounter++;
                // The particles fly freely for 60 frames. They then get a velocity that covers the
                // remaining distance to v2Target in 10 frames, and at frame 70 they are destroyed
                // as the burst starts.
                int iTotalGrowTime = 60;
                int iEffectGuideFrame = 10;
                Vector2 v2Target = new Vector2(1315, 425);
                if (iCounter == iTotalGrowTime)
                {
                    for (int i = 0; i < lxEffectsLol.Count; i++)
                    {
                        lxEffectsLol[i].SetNewSpeedMod(new Vector2(1, 1));
                        // A particle at (1255, 385) gets (60, 40) / 10 = (6, 4) per frame, which
                        // puts it at (1315, 425) after 10 frames.
                        Vector2 v2Force = ((v2Target - lxEffectsLol[i].xTransform.v2Pos) / iEffectGuideFrame);
                        lxEffectsLol[i].SetNewDirSpeed(v2Force);
                    }
                }
                else if (iCounter == iTotalGrowTime + iEffectGuideFrame)
                {
                    for (int i = 0; i < lxEffectsLol.Count; i++)
                    {
                        lxEffectsLol[i].bToBeDestroyed = true;
                    }
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Target, SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_EntranceIceBridge_Explode, RenderMaster.SubRenderLayer.Unregistered));
                    (Program.game.xEntityMaster.dbyxBagmen[4] as SeasonChangeBagman).ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Winter, v2Target);
                    iState = 2;
                    // The counter is zeroed so that state 2 counts its own 12 frames before the
                    // collider goes inactive.
                    iCounter = 0;
                }
            }
            else if (iState == 2)
            {
                iCounter++;
                int iDisableCollision = 12;
                if (iCounter == iDisableCollision)
                {
                    colBridgeAntiCollider.bIsActive = false;
                }
            }
        }
        private void UpdateEffect()
        {
            Vector2 v2Destination = new Vector2(459, 521);

            int iEffectCount = lxEffectsLol.Count;
            float fCenterMoveDist = 0.7f;
            // The centre moves 0.7 units per call toward v2Destination. Once it is within 0.7, the
            // particles are destroyed and winter starts at the destination instead.
            if (Vector2.Distance(v2Destination, v2EffectCenter) > fCenterMoveDist)
            {
                v2EffectCenter += Utility.Normalize(v2Destination - v2EffectCenter) * fCenterMoveDist;
            }
            else
            {
                for (int i = 0; i < iEffectCount; i++)
                {
                    lxEffectsLol[i].bToBeDestroyed = true;
                }
                (Program.game.xEntityMaster.dbyxBagmen[4] as SeasonChangeBagman).ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Winter, v2Destination);
               
                iState = 2;
                iCounter = 0;
                return;
            }

            // Openness is the centre's distance from the orb divided by the orb-to-destination
            // distance: 0 at the orb and 0.25 a quarter of the way. It is then passed through
            // Utility.Percent_RealAndragrad.
            float fPercentOpenness = Vector2.Distance(xSeasonChangeOrb.xTransform.v2Pos, v2EffectCenter) / Vector2.Distance(v2Destination, xSeasonChangeOrb.xTransform.v2Pos);
            fPercentOpenness = Utility.Percent_RealAndragrad(fPercentOpenness);
            // With openness 0 the rotation step is 0.15 rad and the radius 0. With openness 1 the
            // step is 0.075 rad and the radius 50.
            fEffectRotationOffset += 0.15f * (0.5f + 0.5f * (1 - fPercentOpenness));
            fEffectRadius = fPercentOpenness * 50;

            for (int i = 0; i < iEffectCount; i++)
            {
                // Particles are spaced evenly around the circle. With 14 of them they sit 2π/14 ≈
                // 0.449 rad apart.
                float fEffectRotation = fEffectRotationOffset + i * MathHelper.TwoPi / iEffectCount;
                lxEffectsLol[i].xTransform.v2Pos = v2EffectCenter + Utility.RadiansToVector2(fEffectRotation) * fEffectRadius;
                //add some ghost seasonal effects
                if(fPercentOpenness < .95f)
                {
                    // Ghost trail images are added only while openness is below 0.95.
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(lxEffectsLol[i].xTransform.v2Pos, lxEffectsLol[i].xRenderComponent, 0.085f, 0.7f, 0));
                }
            }
        }
        public void CreateEffect()
        {
            Random rEffect = Program.GetTheGame().randomInVisual;
            int iEffectCount = 14;
            v2EffectCenter = xSeasonChangeOrb.xTransform.v2Pos;
            float iRadPerCycle = MathHelper.TwoPi / iEffectCount;
            for (int i = 0; i < iEffectCount; i++)
            {
                // Each of the 14 particles gets a random angle inside its own 2π/14 slice, so
                // their directions cover the full circle without clumping.
                float iRotation = iRadPerCycle * i + (float)rEffect.NextDouble() * iRadPerCycle;
                Vector2 vLateRotation = Utility.RadiansToVector2(iRotation);
                float fRand = (float)rEffect.NextDouble();
                // Each particle spawns 4 units above this bagman's position and moves at a random
                // speed of 3 to 3.5 along its angle.
                _Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos + new Vector2(0, -4), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_EntranceIceBridge_Particle, vLateRotation * ((float)Program.GetTheGame().randomInVisual.NextDouble() * .5f + 3), 500 + (int)(5*fRand), 15, .93f, RenderMaster.SubRenderLayer.Unregistered));
                xEffect.xRenderComponent.fVirtualHeight = 500;
                lxEffectsLol.Add(xEffect);
            }
            // This single call moves the centre 0.7 toward the destination and puts the new
            // particles on the ring around it in the frame they are created.
            UpdateEffect();
        }
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                iState = 1;
                CreateEffect();
                
            }
        }
        #endregion
    }
}
