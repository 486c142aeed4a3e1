/*
 * Draws a cloud layer that sways sideways on a 200-frame cycle, drifting left for the first half
 * and right for the second.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SoG
{
    public class RC_ParallaxWaveCloud : ParallaxRenderComponent
    {
        /// <summary>
        /// The start X divided by 5 shifts the phase, so clouds at different positions don't sway
        /// in step.
        /// </summary>
        int iStartTopLeft;
        
        public RC_ParallaxWaveCloud(Texture2D p_txTextre, Vector2 p_v2Pos, Vector2 p_v2ParallaxGrade)
            : base (p_txTextre, p_v2Pos, p_v2ParallaxGrade)
        {
            iStartTopLeft = (int)p_v2Pos.X;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            float fHorizontalWaveStrength = .4f;
            float fWaveWidth = 200;
            float fOneWaveWidth = (float)(fWaveWidth / 2.0f);
            // With 130 frames and start X 100, (130 + 20) % 200 is 150. That falls in the second
            // half, with sub-position 50.
            int iCurWavePosition = (int)(Program.game.xStateMaster.iInGameFrameUpdates + iStartTopLeft / 5) % (int)fWaveWidth;

            int iSubWavePos = (int)(iCurWavePosition % fOneWaveWidth);

            // v2OffsetRenderPos keeps what earlier calls added, so each Render adds one step
            // instead of setting a position.
            if (iCurWavePosition < fOneWaveWidth)
                v2OffsetRenderPos.X -= (float)Math.Pow((Utility.Percent_GetPendulum(iSubWavePos / (float)fOneWaveWidth) * fHorizontalWaveStrength), 2);
            else
                v2OffsetRenderPos.X += (float)Math.Pow((Utility.Percent_GetPendulum(iSubWavePos / (float)fOneWaveWidth) * fHorizontalWaveStrength), 2);

            spriteBatch.Draw(this.txTexture, Utility.Vector2_ToInts(v2TopLeftPosition + v2OffsetRenderPos) - Utility.Vector2_ToInts(xCamera.v2TopLeft * v2ParallaxFactor), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
        }

    }
}
