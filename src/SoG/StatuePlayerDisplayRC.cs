/*
 * Draws a character display's pre-rendered image at a world position through the desaturate effect
 * with Desaturation set to 1, swapping the sprite batch to that effect for one draw and back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using static SoG.GlobalData;

namespace SoG
{
    public class StatuePlayerDisplayRC : RenderComponent
    {
        public MainMenu.CharacterDisplay xDisplay;

        /// <summary>
        /// The display's image must already be rendered before this runs, since it is drawn with no
        /// null or disposal check and nothing here queues a prerender.
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            spriteBatch.End();


            Program.game.dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(1);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["Desaturate"].xEffect);
            // The (75, 75) origin is the pivot for rotation and scale and the point placed at the
            // transform position.
            spriteBatch.Draw(xDisplay.rt2dPreRender, Utility.Vector2_ToInts(xTransform.v2Pos - xCamera.v2TopLeft), null, Color.White * 1f, fRotation, new Vector2(75, 75), v2Scale, enSpriteEffect, 0.0f);

            spriteBatch.End();

            // Reopens a plain batch so later draws and the caller's End still have an open batch.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
        }

        public StatuePlayerDisplayRC(MainMenu.CharacterDisplay xDisplay, Vector2 v2Pos)
        {
            xTransform = new TransformComponent(v2Pos);
            this.xDisplay = xDisplay;
        }
    }
}
