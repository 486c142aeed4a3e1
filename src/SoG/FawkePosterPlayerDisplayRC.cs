/*
 * Shows a desaturated crop of a character display's pre-rendered image at a world position. The
 * constructor queues a delegate that renders the display view once and then unqueues itself;
 * Render draws nothing until that image exists, then briefly swaps the sprite batch to the
 * desaturate effect to draw the crop.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using static SoG.GlobalData;

namespace SoG
{
    public class FawkePosterPlayerDisplayRC : RenderComponent
    {
        public MainMenu.CharacterDisplay xDisplay;
        public DelegateRenderComponent delPreRender;

        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            Program.game._RenderMaster_PrerenderDisplayView(xDisplay);

            // Removing its own delegate right after rendering makes the prerender run once instead
            // of every frame.
            Program.game.xRenderMaster.RemoveFromPrerenderQueue(delPreRender);

        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // Until the queued prerender has run, or after the image is disposed, the poster is
            // simply skipped.
            if (xDisplay.rt2dPreRender == null || xDisplay.rt2dPreRender.IsDisposed)
                return;

            spriteBatch.End();


            Program.game.dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(0.4f);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["Desaturate"].xEffect);
            // Adding (75, 75) to the position offsets the (75, 75) origin, so unscaled and
            // unrotated the 16-by-19 crop lands with its top-left at the transform position.
            spriteBatch.Draw(xDisplay.rt2dPreRender, Utility.Vector2_ToInts(xTransform.v2Pos - xCamera.v2TopLeft) + new Vector2(75, 75), new Rectangle(67, 43, 16, 19), Color.White * 1f, fRotation, new Vector2(75, 75), v2Scale, enSpriteEffect, 0.0f);

            spriteBatch.End();

            // Reopens a plain batch so later draws and the caller's End still have an open batch.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
        }

        public FawkePosterPlayerDisplayRC(MainMenu.CharacterDisplay xDisplay, Vector2 v2Pos)
        {
            xTransform = new TransformComponent(v2Pos);
            this.xDisplay = xDisplay;
            delPreRender = new DelegateRenderComponent(null, PreRender);
            Program.game.xRenderMaster.AddToPrerenderQueue(delPreRender);
        }
    }
}
