/*
 * Draws a scrolling gas texture clipped to a stencil shape, with an optional vertical bob of the
 * stencil. Render derives a cosine bob offset from the in-game frame count, opens the stencil at
 * the bobbed screen position, tiles the gas texture over the stencil's area shifted left by a
 * frame-driven scroll, and closes the stencil.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class GasPocketRC : RenderComponent
    {
        private Texture2D txStencil;
        private Vector2 v2PosStencilTopLeft;

        private Texture2D txGasTexture;

        public int iStaticXOffset;

        /// <summary>
        /// Bob period in frames; it is truncated to int for the modulo, so it must be at least 1.
        /// </summary>
        public float fGuppingCycle = 60;
        public int iGupping;
        public int iGuppingOffset;

        public GasPocketRC(Texture2D txStencil, Vector2 v2PosStencilTopLeft, Texture2D txGasTexture)
        {
            this.txGasTexture = txGasTexture;
            this.txStencil = txStencil;
            this.v2PosStencilTopLeft = v2PosStencilTopLeft;
            xTransform = new TransformComponent(v2PosStencilTopLeft);
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            int iGup = 0;
            if (iGupping > 0)
            {
                // With cycle 60 and iGupping 4, frame 0 gives cos(0) * 4 = 4 and frame 15 gives
                // cos(pi/2) * 4 = 0, so the stencil moves between -4 and 4 pixels.
                float fSin = ((Program.game.xStateMaster.iInGameFrameUpdates + iGuppingOffset) % (int)fGuppingCycle) / fGuppingCycle;
                fSin *= (float)Math.PI * 2.0f;
                iGup = (int)(Math.Cos(fSin) * iGupping);
            }

            // Only the mask is bobbed; the gas tiles below are not, so the gas appears to slide
            // inside the moving shape.
            Program.game._RenderMaster_BeginStencil(txStencil, v2PosStencilTopLeft - xCamera.v2TopLeft + new Vector2(0, iGup));

            
            int iStencilTexWidth = txStencil.Width;
            int iStencilTexHeight = txStencil.Height;

            // The scroll moves one pixel left per in-game frame and wraps every texture width, so
            // the tiling repeats seamlessly.
            int iDist = (int)((Program.game.xStateMaster.iInGameFrameUpdates + iStaticXOffset) % txGasTexture.Width);
            Vector2 v2Correct = new Vector2(-iDist, 0);

            // Two extra columns cover the remainder and the scroll gap: a 200-wide stencil with
            // 64-wide gas gets 5 columns, 320 pixels, still covering 257 after a 63-pixel shift.
            int il = iStencilTexWidth / txGasTexture.Width + 2;
            int ii = iStencilTexHeight / txGasTexture.Height + 1;

            for (int l = 0; l < il; l++)
            {
                for (int i = 0; i < ii; i++)
                {
                    spriteBatch.Draw(txGasTexture, Utility.Vector2_ToInts(xTransform.v2Pos + v2Correct + new Vector2(txGasTexture.Width * l, txGasTexture.Height * i) - xCamera.v2TopLeft), null, Color.White * fAlpha, fRotation, Vector2.Zero, v2Scale, enSpriteEffect, 0f);
                }
            }

            Program.game._RenderMaster_EndStencil();
        }
    }
}
