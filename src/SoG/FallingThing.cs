/*
 * Simulates an animated effect dropping from a height onto a ground position, keeping that height
 * as a negative vertical render offset which Update moves toward zero on each call. Either
 * constructor sets the starting height. SetShadow can attach a shadow that shares the object's
 * transform, with alpha and scale following the height. On landing the object switches to a ground
 * animation or, when allowed, flags itself for destruction. The shadow is unregistered then, or in
 * Destroy if the object goes earlier.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace SoG
{
    public class FallingThing: SortedAnimated
    {
        /// <summary>
        /// Drift added to the position on each airborne update, then multiplied by
        /// fSurfaceMovementAcceleration, so the default of 1 keeps the drift constant.
        /// </summary>
        public Vector2 v2SurfaceMovement;
        public float fSurfaceMovementAcceleration = 1;
        public float fFallSpeed;
        public float fFallAccelerationFlat;
        public float fFallAccelerationFactor = 1;
        /// <summary>
        /// ushort.MaxValue means no ground animation, so landing falls through to the bDestroyAtEnd
        /// check instead.
        /// </summary>
        public ushort iAnimationOnGround;
        public StaticRenderComponent rcShadow;
        /// <summary>
        /// Positive heights above ground: below fShadowAppearHeight the shadow is shown, and at
        /// fShadowFullAlphaHeight it reaches fShadowMaxAlpha and fShadowMaxScale.
        /// </summary>
        public float fShadowAppearHeight;
        public float fShadowFullAlphaHeight;
        public float fShadowMinScale;
        public float fShadowMaxScale;
        public float fShadowMaxAlpha;

        /// <summary>
        /// Added to the render rotation once per airborne update, so it acts as a spin speed.
        /// </summary>
        public float fRotation;


        public FallingThing(
            SortedAnimatedEffects enEffect,
            Vector2 v2GroundPos,
            float fSpawnHeight,
            float fFallSpeed = 2f,
            float fFallAccelerationFlat = 0,
            float fFallAccelerationFactor = 1,
            ushort iAnimationOnGround = ushort.MaxValue,
            bool bDestroyAtEnd = true
        )
            : base(v2GroundPos, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
        {
            this.fFallSpeed = fFallSpeed;
            this.fFallAccelerationFactor = fFallAccelerationFactor;
            this.fFallAccelerationFlat = fFallAccelerationFlat;
            this.iAnimationOnGround = iAnimationOnGround;
            this.bDestroyAtEnd = bDestroyAtEnd;
            // Height is stored as a negative Y render offset, so a spawn height of 50 gives an
            // offset of -50, and falling ends when it reaches 0.
            xRenderComponent.v2OffsetRenderPos.Y = -fSpawnHeight;
        }

        public FallingThing(
            SortedAnimated xChameleon,
            Vector2 v2GroundPos,
            float fSpawnHeight,
            float fFallSpeed = 2f,
            float fFallAccelerationFlat = 0,
            float fFallAccelerationFactor = 1,
            ushort iAnimationOnGround = ushort.MaxValue,
            bool bDestroyAtEnd = true
        )
            : base(v2GroundPos, SortedAnimatedEffects.Chameleon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
        {
            // Takes over the other object's render component and rebinds its transform and owner
            // to this object, so the borrowed sprite is drawn and driven from here.
            this.xRenderComponent = xChameleon.xRenderComponent;
            this.xRenderComponent.xTransform = this.xTransform;
            this.xRenderComponent.AsAnimated().xOwnerObject = this;
            this.xTransform.SetBoth(v2GroundPos);
            this.fFallSpeed = fFallSpeed;
            this.fFallAccelerationFactor = fFallAccelerationFactor;
            this.fFallAccelerationFlat = fFallAccelerationFlat;
            this.iAnimationOnGround = iAnimationOnGround;
            this.bDestroyAtEnd = bDestroyAtEnd;
            xRenderComponent.v2OffsetRenderPos.Y = -fSpawnHeight;
        }


        public void SetShadow(
            StaticRenderComponent rc,
            float fMaxAlpha,
            float fAppearAtHeight,
            float fFullAlphaAtHeight,
            float fMinScale,
            float fMaxScale
        )
        {
            rcShadow = rc;
            rcShadow.xTransform = xTransform;
            fShadowAppearHeight = fAppearAtHeight;
            fShadowFullAlphaHeight = fFullAlphaAtHeight;
            fShadowMaxAlpha = fMaxAlpha;
            fShadowMaxScale = fMaxScale;
            fShadowMinScale = fMinScale;

            float fAbsHeight = -this.xRenderComponent.v2OffsetRenderPos.Y; // fAbsHeight will be positive when offset is negative
            if (fAbsHeight < fShadowAppearHeight)
            {
                // With appear 100 and full 20, height 60 gives (60-100)/(20-100) = 0.5, i.e. half
                // alpha and the scale midway between min and max.
                float hFactor = (fAbsHeight - fShadowAppearHeight) / (fShadowFullAlphaHeight - fShadowAppearHeight);
                this.rcShadow.fAlpha = hFactor * fShadowMaxAlpha;
                this.rcShadow.fScale = fShadowMinScale + (fShadowMaxScale - fShadowMinScale) * hFactor;
            }
            else
            {
                // Starting at or above the appear height leaves the shadow invisible, and Update
                // leaves its alpha untouched until the height drops below that threshold.
                this.rcShadow.fAlpha = 0;
            }

            Program.game.xRenderMaster.RegisterShadowLayer(rc, 60);
        }

        public override void Update()
        {
            base.Update();


            if (this.xRenderComponent.v2OffsetRenderPos.Y < 0)
            {
                this.xRenderComponent.fRotation += this.fRotation;

                // Height shrinks by the current speed, e.g. offset -50 with speed 2 becomes -48.
                this.xRenderComponent.v2OffsetRenderPos.Y += fFallSpeed;
                this.xTransform.v2Pos += this.v2SurfaceMovement;
                this.v2SurfaceMovement *= fSurfaceMovementAcceleration;

                if (this.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                {

                    // Snapping to 0 stops an overshoot from drawing the object below the ground,
                    // and it also ends the airborne branch on later updates.
                    this.xRenderComponent.v2OffsetRenderPos.Y = 0;


                    if (iAnimationOnGround != ushort.MaxValue)
                    {
                        this.xRenderComponent.AsAnimated().SwitchAnimation(iAnimationOnGround);
                    }

                    else if (bDestroyAtEnd)
                    {
                        bToBeDestroyed = true;
                    }

                    if (rcShadow != null)
                        rcShadow.Unregister();
                    // Clearing the reference makes the shadow block below and Destroy skip the
                    // shadow that was just unregistered.
                    rcShadow = null;
                }
                // Multiply comes before add, so speed 2 with factor 1.1 and flat 0.5 becomes
                // 2*1.1+0.5 = 2.7.
                fFallSpeed *= fFallAccelerationFactor;
                fFallSpeed += fFallAccelerationFlat;
            }


            if (this.rcShadow != null)
            {
                float fAbsHeight = -this.xRenderComponent.v2OffsetRenderPos.Y; // fAbsHeight will be positive when offset is negative
                if (fAbsHeight < fShadowAppearHeight)
                {
                    float hFactor = (fAbsHeight - fShadowAppearHeight) / (fShadowFullAlphaHeight - fShadowAppearHeight);
                    // Past the full-alpha height the factor would exceed 1, so it is capped to
                    // keep alpha at most fShadowMaxAlpha and scale at most fShadowMaxScale.
                    if (hFactor > 1)
                        hFactor = 1;
                    this.rcShadow.fAlpha = hFactor * fShadowMaxAlpha;
                    this.rcShadow.fScale = fShadowMinScale + (fShadowMaxScale - fShadowMinScale) * hFactor;
                }
            }
            
        }

        public override void Destroy()
        {
            base.Destroy();
            // A shadow is still attached here only if the object is destroyed before it lands.
            if (this.rcShadow != null)
            rcShadow.Unregister();
        }
    }
}
