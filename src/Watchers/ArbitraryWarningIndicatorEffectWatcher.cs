/*
 * Animates the alpha of a render component the caller supplies, using the same delay, fade-in,
 * pulse and fade-out schedule as the hitbox watcher above. OnAdd zeroes the alpha and registers
 * the component on enRenderLayer, either at once or after iDelay Update calls. Update walks the
 * schedule and sets bToBeDestroyed when the fade-out ends. OnRemove unregisters the component.
 */
using SoG;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class ArbitraryWarningIndicatorEffectWatcher : Watcher
    {
        public RenderComponent rc;


        private int iCounter = 0;


        public float fFadeInTime;
        public float fPulseTime;
        public int iPulses;
        public float fFadeOutTime;
        public float fPulseLowAlpha;
        public float fHighAlpha;
        public bool bBoxCollider;

        public int iDelay;

        public Color cCol;

        public RenderMaster.SubRenderLayer enRenderLayer;
        public ArbitraryWarningIndicatorEffectWatcher(RenderComponent rc, Color cCol, int iDelay = 0, float fFadeInTime = 4, float fHighAlpha = 0.4f, float fPulseTime = 8, int iPulses = 4, float fPulseLowAlpha = 0.15f, float fFadeOutTime = 8, RenderMaster.SubRenderLayer enRenderLayer = RenderMaster.SubRenderLayer.ShadowLayer )
        {
            this.rc = rc;

            this.fFadeInTime = fFadeInTime;
            this.fPulseTime = fPulseTime;
            this.iPulses = iPulses;
            this.fFadeOutTime = fFadeOutTime;
            this.fPulseLowAlpha = fPulseLowAlpha;
            this.fHighAlpha = fHighAlpha;

            this.cCol = cCol;

            this.iDelay = iDelay;
            this.enRenderLayer = enRenderLayer;
        }


        public override void OnAdd()
        {
            // Zeroing alpha first makes the component start invisible whenever it is registered,
            // now or after the delay.
            rc.fAlpha = 0.0f;
            if( iDelay == 0 ) {
                Program.game.xRenderMaster.RegisterComponent( enRenderLayer, rc );
            }
        }
        public override void Update()
        {
            if( rc == null ) {
                bToBeDestroyed = true;
                return;
            }

            if( iDelay > 0 ) {
                // Registration happens on the call that brings iDelay to zero. That call does not
                // advance iCounter, so the fade-in begins on the following call.
                if( --iDelay == 0 ) {
                    Program.game.xRenderMaster.RegisterComponent( enRenderLayer, rc );
                }
                return;
            }

            iCounter++;

            // With the defaults (fade-in 4, high 0.4), counter 1 to 3 gives alpha 0.1, 0.2 and
            // 0.3.
            if( iCounter < fFadeInTime ) {
                rc.fAlpha = iCounter / fFadeInTime * fHighAlpha;
                return;
            }
                
            // The pulse phase covers fPulseTime * iPulses calls after the fade-in; with the
            // defaults that is counter 4 to 35.
            if( iCounter < fFadeInTime + fPulseTime * iPulses ) {
                int iOnPulse = ( iCounter - (int)fFadeInTime ) % (int)fPulseTime;
                float fHNow = fPulseTime / 2;

                if( iOnPulse < fHNow )
                {
                    rc.fAlpha = MathHelper.Lerp( fHighAlpha, fPulseLowAlpha, iOnPulse / fHNow );
                } else {
                    rc.fAlpha = MathHelper.Lerp( fPulseLowAlpha, fHighAlpha, iOnPulse / fHNow - 1.0f );
                }
                return;
            }

            {
                // Offset into the fade-out. Alpha falls linearly from fHighAlpha to 0 over
                // fFadeOutTime calls, and then the watcher is flagged for destruction.
                int iCounterSinceFadeOut = iCounter - (int)( fFadeInTime + fPulseTime * iPulses );
                rc.fAlpha = MathHelper.Lerp( fHighAlpha, 0.0f, iCounterSinceFadeOut / fFadeOutTime );

                if( iCounterSinceFadeOut >= fFadeOutTime ) {
                    bToBeDestroyed = true;
                }
            }
        }
        public override void OnRemove()
        {
            if( rc != null ) {
                rc.Unregister();
            }
        }
    }
}
