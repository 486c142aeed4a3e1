/*
 * Captures part of the rendered playfield into the house screenshot target, draws a quarter-scale
 * copy of it into the mini target, and flags that a screenshot is waiting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public partial class HousingBagman : Bagman, ICanHazInput
    {
        public void TakeHouseScreenShot(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            graphics.SetRenderTarget(rt2dHouseScreenshot);

            graphics.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

            // Copies the 340x250 region at (40,70) of the playfield target to the screenshot's
            // top-left corner.
            spriteBatch.Draw(RenderMaster.rt2dPlayfieldTarget, Vector2.Zero, new Rectangle(40, 70, 340, 250), Color.White);

            spriteBatch.End();


            // This runs after End, because the mini copy samples the finished full screenshot; at
            // 0.25 scale, 340x250 becomes 85x62.5.
            graphics.SetRenderTarget(rt2dHouseMiniScreenshot);
            graphics.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, null);

            spriteBatch.Draw(rt2dHouseScreenshot, Vector2.Zero, null, Color.White, 0, Vector2.Zero, .25f, SpriteEffects.None, 0);

            spriteBatch.End();

            Program.game.xRenderMaster.RemoveFromPrerenderQueue(xRCBackground);

            bScreenshotWaiting = true;
        }

        public void RenderBackground(SpriteBatch spriteBatch)
        {
        }
    }
}
