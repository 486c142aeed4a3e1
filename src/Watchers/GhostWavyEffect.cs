using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    /// <summary>
    /// Mimics the Memory Dimension "wavy" effect, for given ost.
    /// </summary>
    public class GhostWavyEffect : Watcher
    {
        // Variables (public)
        /// <summary>
        /// Counter that controls when ghost images are generated.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Indicates the ost that we want to attach the watcher to.
        /// </summary>
        public RenderComponent xOst;

        /// <summary>
        /// Temporal main direction of the ghost images.
        /// </summary>
        public Vector2 v2MainDir = new Vector2(1.0f, 0.0f);

        /// <summary>
        /// Constructor for the GhostWavyEffect watcher, which sets the target ost that we want to imitate the effect on.
        /// </summary>
        public GhostWavyEffect(RenderComponent xOst)
            : base()
        {
            this.xOst = xOst;
        }

        /// <summary>
        /// Update the GhostWavyEffect watcher, which generates a ghost image of the ost every 4 frames
        /// (if the image is visible) and slowly rotates the direction of the generated images, creating
        /// the "wavy" appearance.
        /// </summary>
        public override void Update()
        {
            iCounter++;
            // Ghosts spawn only when iCounter % 4 is 3, so one frame in four, and never while the
            // ost is fully transparent.
            if (iCounter % 4 >= 3 && xOst.fAlpha > 0.0f)
            {
                Vector2 v2Dir = this.v2MainDir;

                // fRatio is a triangle wave over a 120-frame cycle: 0 at frame 0, 1 at frame 60,
                // back to 0 at frame 120. For example, iMod 90 gives 0.75, then 1 - 0.5 = 0.5.
                int iValue = 120, iMod = iCounter % iValue;
                float fRatio = iMod / (float)iValue;
                if (fRatio >= 0.5f)
                {
                    fRatio = 1.0f - (fRatio - 0.5f) / 0.5f;
                }
                else
                {
                    fRatio = (fRatio) / 0.5f;
                }

                // The angle sweeps from -0.5 to +0.5 around v2MainDir, plus jitter in [-0.2, 0.2),
                // so the trail waves back and forth.
                v2Dir = Utility.RotateDirectionVector(v2Dir,
                    -0.5f + 1.0f * fRatio + (-0.2f + (0.4f * (float)CAS.RandomInVisual.NextDouble())));
                // Generate ghost image
                VFX_GenericGhostImage_MemoryVersion xGhost = new VFX_GenericGhostImage_MemoryVersion(
                    this.xOst.xTransform.v2Pos, this.xOst, 0.01f, 0.3f, Color.White, v2Dir);
                // This scatters each ghost's height by a random amount in [-15, 14].
                xGhost.xRenderComponent.fVirtualHeight += -15 + CAS.RandomInVisual.Next(30);
                Program.game._EffectMaster_AddEffect(xGhost);

                // The watcher only checks for unregistration on a spawning frame, so it can
                // outlive its ost by up to three updates.
                if (!this.xOst.bRegistered) { this.bToBeDestroyed = true; }
            }
        }
    }
}
