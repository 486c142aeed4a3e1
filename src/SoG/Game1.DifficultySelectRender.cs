/*
 * Draws the difficulty picker with fixed textures at fixed screen positions: a window, left and
 * right arrows, a note, then the name and description of the current choice. Selection 0 shows the
 * normal pair, 1 the hard pair, and any other value shows only the frame.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace SoG
{
    public partial class Game1
    {
        public void _Menu_SelectDifficulty_Render(SpriteBatch spriteBatch)
        {
            // Every draw multiplies white by this shared menu alpha, so the whole picker fades
            // along with the menu transition.
            float fAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;

            spriteBatch.Draw(xGlobalData.xMainMenuData.txDifficulty_window, new Vector2(234, 106), null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(276, 151), null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(358, 151), null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txDifficulty_note, new Vector2(407, 175), null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            if (xGlobalData.xMainMenuData.iDifficultySelection == 0)
            {
                // The normal and hard name textures start at different x positions, 298 and 306.
                // Both descriptions share the spot at (250,165).
                spriteBatch.Draw(xGlobalData.xMainMenuData.txDifficulty_normal, new Vector2(298, 149), null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txDifficulty_normalinfo, new Vector2(250, 165), null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
            else if (xGlobalData.xMainMenuData.iDifficultySelection == 1)
            {
                spriteBatch.Draw(xGlobalData.xMainMenuData.txDifficulty_hard, new Vector2(306, 149), null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txDifficulty_hardinfo, new Vector2(250, 165), null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
        }

    }
}
