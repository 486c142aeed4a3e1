/*
 * Falling flake effect that moves its render offset down by fVerticalSpeed and sideways by
 * fHorizontalSpeed each frame. On top of that it sways in a zigzag, can take an optional spawn
 * push and rise, fades in over its first 15 frames and fades out over its last iFadeBeforeEnd
 * frames. The zigzag counter starts at a random phase in [0, iCycleTime), so flakes spawned
 * together do not sway in step.
 */
using Microsoft.Xna.Framework;
namespace SoG
{
    public class _Effect_SnowFlakeAnimated : SortedAnimated
    {
        public float fZigZagGrade;
        public int iCycleTime;
        private int iZigCounter;
        public float fVerticalSpeed;
        public float fHorizontalSpeed;

        public int iFadeBeforeEnd;
        public int iSurviveTime;

        public Vector2 v2MoveAtSpawn = Vector2.Zero;
        public float fRiseAtSpawn;
        public float fRiseAtSpawnEndAtVelocity = 0.5f;
        public float fRiseAtSpawnModifier = 0.9f;

        protected int iCounter;

        public _Effect_SnowFlakeAnimated(Vector2 v2Position, SortedAnimated.SortedAnimatedEffects enEffect, float fStartHeight, float fVerticalSpeed, int p_iSurviveTime, float fZigZagGrade, int iCycleTime = 30)
            : base(v2Position, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
        {
            this.fVerticalSpeed = fVerticalSpeed;
            this.iSurviveTime = p_iSurviveTime;
            this.fZigZagGrade = fZigZagGrade;
            this.iCycleTime = iCycleTime;

            iZigCounter = Program.GetTheGame().randomInVisual.Next(iCycleTime);

            this.xRenderComponent.v2OffsetRenderPos.Y = fStartHeight;
        }

        public override IEffect Clone()
        {
            // The copy is placed at (-100, -100) with start height 0 and a fixed 20-frame
            // fade-out; spawn push and rise are not copied.
            return new _Effect_SnowFlakeAnimated(new Vector2(-100f, -100f), enEffectType, 0f, fVerticalSpeed, iSurviveTime, fZigZagGrade, iCycleTime) { fHorizontalSpeed = this.fHorizontalSpeed, iFadeBeforeEnd = 20 };
        }

        public override void Update()
        {
            if (v2MoveAtSpawn != Vector2.Zero)
            {
                this.xTransform.v2Pos += v2MoveAtSpawn;
                // The push decays by 0.9 per frame until its length drops under 0.2. A push of
                // length 2 lasts 22 frames, since 2 × 0.9^22 ≈ 0.197.
                v2MoveAtSpawn *= 0.9f;

                if (v2MoveAtSpawn.Length() < 0.2f)
                {
                    v2MoveAtSpawn = Vector2.Zero;
                }
            }

            if (fRiseAtSpawn != 0f)
            {
                xRenderComponent.v2OffsetRenderPos.Y -= fRiseAtSpawn;
                // With the defaults, a rise of 2 decays 2, 1.8, 1.62 and so on, and stops after 14
                // frames (2 × 0.9^14 ≈ 0.46 < 0.5). A negative rise is below the threshold at once
                // and applies for one frame only.
                fRiseAtSpawn *= fRiseAtSpawnModifier;

                if (fRiseAtSpawn < fRiseAtSpawnEndAtVelocity)
                {
                    fRiseAtSpawn = 0f;
                }
            }



            xRenderComponent.v2OffsetRenderPos.Y += fVerticalSpeed;
            xRenderComponent.v2OffsetRenderPos.X += fHorizontalSpeed;

            // The sway period is 2 × iCycleTime. The first half's net step is g × (2m/c − 1),
            // climbing from −g to +g, and the second half mirrors it back down. With c = 30 and g
            // = 1, m = 0 steps −1, m = 15 steps 0 and m = 29 steps about +0.93.
            int iZigMod = iZigCounter % (iCycleTime * 2);

            if (iCounter <= 15)
            {
                // Uses the counter before the increment, so the first frame has alpha 0. If the
                // fade-out range overlaps this one, the fade-out assignment below wins.
                xRenderComponent.fAlpha = iCounter / 15f;
            }
            if (iZigMod < iCycleTime)
            {
                xRenderComponent.v2OffsetRenderPos.X += fZigZagGrade * (iZigMod / (float)iCycleTime);
                xRenderComponent.v2OffsetRenderPos.X -= fZigZagGrade * (1f - (iZigMod / (float)iCycleTime));
            }
            else
            {
                iZigMod = iZigCounter % iCycleTime;
                xRenderComponent.v2OffsetRenderPos.X -= fZigZagGrade * (iZigMod / (float)iCycleTime);
                xRenderComponent.v2OffsetRenderPos.X += fZigZagGrade * (1f - (iZigMod / (float)iCycleTime));
            }

            iZigCounter++;



            iCounter++;

            if (iCounter >= iSurviveTime)
            {
                bToBeDestroyed = true;
            }
            if (iCounter >= iSurviveTime - iFadeBeforeEnd)
            {
                // With survive 100 and fade 20, counter 90 is 10 frames into the fade, giving
                // alpha 0.5; counter 100 gives alpha 0 and marks the flake for destruction.
                int iPassedTime = iCounter - (iSurviveTime - iFadeBeforeEnd);
                xRenderComponent.fAlpha = 1f - iPassedTime / (float)iFadeBeforeEnd;
            }

            base.Update();
        }
    }
}
