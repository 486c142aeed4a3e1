/*
 * Adds to the straight bullet a spin of fRotationMod per frame, a virtual height that steps by
 * fVirtualHeightMod toward fTargetVirtualHeight, and a ghost-image trail every iTrailMod frames.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_SeedBullet : _EnemySpells_GenericStraightBullet
    {
        public float fTargetVirtualHeight;
        public float fVirtualHeightMod;
        public int iTrailMod = 3;
        public float fRotationMod;
        private int iCounter;

        public override void Update()
        {
            base.Update();
            iCounter++;

            xRenderComponent.fRotation += fRotationMod;
            if (fVirtualHeightMod != 0)
            {
                // When the target is closer than one step, the height snaps to it and the step is
                // zeroed, so the height stops changing.
                if (MathHelper.Distance(fTargetVirtualHeight, xRenderComponent.fVirtualHeight) < Math.Abs(fVirtualHeightMod))
                {
                    fVirtualHeightMod = 0;
                    xRenderComponent.fVirtualHeight = fTargetVirtualHeight;
                }
                else
                {
                    xRenderComponent.fVirtualHeight += fVirtualHeightMod;
                }
            }

            if (iCounter % iTrailMod == 0) Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, 0.05f, 0.07f));
        }
    }
}
