/*
 * Spawns twelve animated particles at the source transform and flings each outward in a random
 * direction and speed, slowing them over the first 29 frames. From frame 30 it pulls them straight
 * into the target transform and removes each one on arrival. The constructor picks a random effect
 * from the given list for each particle and registers it with the effect master. Update runs once
 * per frame and keeps lxBeamParts and v2DirLol index-aligned. The effect marks itself for
 * destruction after the last particle arrives; Clear and Finish mark all remaining particles for
 * destruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace SoG
{
    /// <summary>
    /// Reassembles the Players Large Body when they are in the "small" form.
    /// </summary>
    public class Effect_Reassemble : IEffect
    {
        public override IEffect Clone()
        {
            return null;
        }
        public string sAsset;
        public int iFrameCount;
        public float fTargetYOffset;
        public bool bStartFade;
        public bool bEnded = false;
        public int iEndCounter = 0;
        public Vector2 v2Start;
     
        public TransformComponent xSource;
        public TransformComponent xTarget;

        private int iCounter = 0;
        public bool bFirstIn = false;

        /// <summary>
        /// Index-aligned with v2DirLol, which holds each particle's per-frame velocity. Any removal
        /// must happen in both lists at the same index.
        /// </summary>
        public List<SortedAnimated> lxBeamParts = new List<SortedAnimated>();
        public List<Vector2> v2DirLol = new List<Vector2>();

        public Effect_Reassemble(TransformComponent xSource, TransformComponent xTarget, float fVirtualHeight, List<SortedAnimated.SortedAnimatedEffects> lenEffects)
            : base()
        {
            // Initial speeds range from 4 to 10 units per frame.
            int iCount = 12;
            float fMin = 4, fMax = 10;

            this.xTarget = xTarget;
            this.xSource = xSource;
            
            Vector2 v2EndDirection = (xTarget.v2Pos - xSource.v2Pos);
            v2EndDirection.Normalize();

            for (int i = 0; i < iCount; i++)
            {
                SortedAnimated.SortedAnimatedEffects en =
                    lenEffects[CAS.RandomInVisual.Next(lenEffects.Count)];              // changed due to parti performance

                lxBeamParts.Add(Program.GetTheGame()._EffectMaster_AddEffect(
                    new SortedAnimated(xSource.v2Pos, en, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                    ));

                // Speed is 4 + 6*r; for example, r = 0.5 gives a random direction scaled to 7.
                v2DirLol.Add(Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (fMin + (fMax-fMin)*(float)CAS.RandomInVisual.NextDouble()));
            }
            
        }
        public override void Update()
        {
            // Once the last particle has arrived, this early return stops all further updates.
            if (this.bToBeDestroyed == true) return;

            iCounter++;
            for (int i = 0; i < v2DirLol.Count; i++)
            {
                // Before frame 30 every particle moves. From frame 30 on, a particle keeps moving
                // until it is within 6 of the target, then it is removed from both lists. The i--
                // makes the loop visit the element that shifted into slot i.
                if (iCounter < 30 ||(Vector2.Distance(lxBeamParts[i].xRenderComponent.xTransform.v2Pos,
                    xTarget.v2Pos) > 6))
                {
                    lxBeamParts[i].xRenderComponent.xTransform.v2Pos += v2DirLol[i];
                }
                else
                {
                    if (iCounter >= 30)
                    {
                        lxBeamParts[i].bToBeDestroyed = true;
                        v2DirLol.RemoveAt(i);
                        lxBeamParts.RemoveAt(i--);

                        bFirstIn = true;

                        if (lxBeamParts.Count == 0)
                            bToBeDestroyed = true;
                    }
                }
            }

            if (iCounter < 30)
            {
                for (int i = 0; i < v2DirLol.Count; i++)
                {
                    // Damping of 0.9 applies on frames 1 to 29, so a starting speed of 10 falls to
                    // about 10 * 0.9^29 ≈ 0.47 before the homing phase begins.
                    v2DirLol[i] *= .9f;
                }
            }
            else
            {
                for (int i = 0; i < v2DirLol.Count; i++)
                {
                    // From frame 30 on, each particle is re-aimed straight at the target every frame at a fixed
                    // speed of 10.
                    v2DirLol[i] = Vector2.Normalize(xTarget.v2Pos - lxBeamParts[i].xRenderComponent.xTransform.v2Pos) * 10;
                }
            }
        }
        public void SetProgress(float fProgress)
        {
            // Writes progress only while the effect has not ended.
            if (bEnded == false)
            (xRenderComponent as RC_ArrowTrail).fProgress = fProgress;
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
            // bEnded is set before clearing, so any later SetProgress call no longer writes to the
            // render component.
            bEnded = true;
            Clear();
        }
    }
}
