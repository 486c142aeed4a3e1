using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    /// <summary>
    /// Mimics the Memory Dimension "Echo" effect, specially placed on enemies.
    /// </summary>
    public class EchoEnemyEffect : Watcher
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
        /// Constructor for the EchoEnemyEffect watcher, which sets the target ost that we want to generate the effect on.
        /// </summary>
        /// <param name="xOst">The ost that we want to generate the effect on.</param>
        public EchoEnemyEffect(RenderComponent xOst)
            : base()
        {
            this.xOst = xOst;
        }

        /// <summary>
        /// Updates the EchoEnemyEffect watcher, which generates a ghost image of the ost every 5 frames
        /// and slowly rotates the direction of the generated images, creating
        /// the "wavy" appearance.
        /// </summary>
        public override void Update()
        {
            iCounter++;
            // Ghosts spawn only when iCounter % 5 is 4, so one frame in five. Unlike the wavy
            // effect, they still spawn at zero alpha.
            if (iCounter % 5 >= 4)
            {
                Vector2 v2Dir = this.v2MainDir;

                // This uses the same 120-frame triangle wave as GhostWavyEffect, peaking at frame
                // 60.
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

                v2Dir = Utility.RotateDirectionVector(v2Dir,
                    -0.5f + 1.0f * fRatio + (-0.2f + (0.4f * (float)CAS.RandomInVisual.NextDouble())));
                // Generate ghost image
                VFX_GenericGhostImage_MemoryVersion xGhost = new VFX_GenericGhostImage_MemoryVersion(
                    this.xOst.xTransform.v2Pos, this.xOst, 0.0125f * this.xOst.fAlpha, 0.3f, Color.White, v2Dir);
                // Height jitter is only -1, 0 or +1, much tighter than the wavy effect's.
                xGhost.xRenderComponent.fVirtualHeight += -1 + CAS.RandomInVisual.Next(3);
                Program.game._EffectMaster_AddEffect(xGhost);

                if (!this.xOst.bRegistered) { this.bToBeDestroyed = true; }
            }
        }
    }
}
