/*
 * Shows a tinted warning shape over a collider's area and animates its alpha on a fixed schedule,
 * then flags itself for destruction. OnAdd builds a render component matching a box or sphere
 * collider. It registers the component on enRenderLayer either at once or after iDelay Update
 * calls. Update fades in, pulses iPulses times between fHighAlpha and fPulseLowAlpha, fades out
 * and sets bToBeDestroyed, and OnRemove unregisters the component.
 */
using SoG;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Watchers {
    public class ArbitraryHitboxWarningIndicatorEffectWatcher : Watcher {
        public Collider colHitBox;
        /// <summary>
        /// Counts Update calls after the delay has run out; every phase of the alpha schedule is
        /// measured against it.
        /// </summary>
        public int iCounter;


        public float fFadeInTime;
        public float fPulseTime;
        public int iPulses;
        public float fFadeOutTime;
        public float fPulseLowAlpha;
        public float fHighAlpha;
        public bool bBoxCollider;

        public int iDelay;

        public Color cCol;

        public RenderComponent rc;

        public RenderMaster.SubRenderLayer enRenderLayer;
        public ArbitraryHitboxWarningIndicatorEffectWatcher( Collider colHitBox, Color cCol, int iDelay = 0, float fFadeInTime = 4, float fHighAlpha = 0.4f, float fPulseTime = 8, int iPulses = 4, float fPulseLowAlpha = 0.15f, float fFadeOutTime = 8, RenderMaster.SubRenderLayer enRenderLayer = RenderMaster.SubRenderLayer.ShadowLayer ) {
            this.colHitBox = colHitBox;


            this.fFadeInTime = fFadeInTime;
            this.fPulseTime = fPulseTime;
            this.iPulses = iPulses;
            this.fFadeOutTime = fFadeOutTime;
            this.fPulseLowAlpha = fPulseLowAlpha;
            this.fHighAlpha = fHighAlpha;

            this.colHitBox = colHitBox;
            this.cCol = cCol;

            this.iDelay = iDelay;
            this.enRenderLayer = enRenderLayer;
        }


        public override void OnAdd() {
            if( colHitBox is BoxCollider ) {
                bBoxCollider = true;
                BoxCollider c = colHitBox as BoxCollider;
                rc = new RectangleRenderComponent( new Rectangle( (int)c.Left, (int)c.Top, c.iWidth, c.iHeight ), cCol );
                rc.fAlpha = 0.0f;
                rc.fRotation = c.fRotation;
                if( iDelay == 0 ) {
                    Program.game.xRenderMaster.RegisterComponent( enRenderLayer, rc );
                }
            } else if( colHitBox is SphereCollider ) {
                SphereCollider c = colHitBox as SphereCollider;
                rc = new StaticRenderComponent( RenderMaster.txCircleRad150, new TransformComponent( c.WorldPosition ) );
                rc.cColor = cCol;
                rc.fAlpha = 0.0f;
                // Scales the circle texture by fRadius / 150, then by v2Warp per axis; a radius of
                // 75 with no warp gives a scale of 0.5.
                rc.v2Scale = new Vector2( 1, 1 ) * ( c.fRadius / 150 ) * c.v2Warp;
                if( iDelay == 0 ) {
                    Program.game.xRenderMaster.RegisterComponent( enRenderLayer, rc );
                }
            }
        }
        public override void Update() {
            // Reached when OnAdd found neither a box nor a sphere collider, since only those two
            // cases create rc.
            if( rc == null ) {
                bToBeDestroyed = true;
                return;
            }

            if( iDelay > 0 ) {
                // With iDelay 3, the first two calls only count down and the third registers rc,
                // so the counter starts on the fourth call.
                if( --iDelay == 0 ) {
                    Program.game.xRenderMaster.RegisterComponent( enRenderLayer, rc );
                }
                return;
            }

            iCounter++;

            if( iCounter < fFadeInTime ) {
                rc.fAlpha = iCounter / fFadeInTime * fHighAlpha;
                return;
            }

            if( iCounter < fFadeInTime + fPulseTime * iPulses ) {
                // Position within the current pulse. fPulseTime is cast to int as a modulus, so it
                // must be at least 1 when iPulses is positive; with the defaults, counter 4 to 11
                // is the first pulse.
                int iOnPulse = ( iCounter - (int)fFadeInTime ) % (int)fPulseTime;
                float fHNow = fPulseTime / 2;

                if( iOnPulse < fHNow )
                {
                    // The first half of a pulse dims from high to low and the second half
                    // brightens back; with the defaults, positions 2 and 6 both give 0.275.
                    rc.fAlpha = MathHelper.Lerp( fHighAlpha, fPulseLowAlpha, iOnPulse / fHNow );
                } else {
                    rc.fAlpha = MathHelper.Lerp( fPulseLowAlpha, fHighAlpha, iOnPulse / fHNow - 1.0f );
                }
                return;
            }

            {
                // With the defaults the fade-out starts at counter 36, drops 0.05 per call and
                // reaches 0 at counter 44, where the watcher is flagged.
                int iCounterSinceFadeOut = iCounter - (int)( fFadeInTime + fPulseTime * iPulses );
                rc.fAlpha = MathHelper.Lerp( fHighAlpha, 0.0f, iCounterSinceFadeOut / fFadeOutTime );

                if( iCounterSinceFadeOut >= fFadeOutTime ) {
                    bToBeDestroyed = true;
                }
            }
        }
        public override void OnRemove() {
            if( rc != null ) {
                rc.Unregister();
            }
        }
    }
}
