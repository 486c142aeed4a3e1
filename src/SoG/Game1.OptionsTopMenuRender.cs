/*
 * Draws the top level of the options menu for one frame. A mid box is drawn at (235, 189),
 * followed by three labels (Graphics, Audio, Game) stacked at x 320 and a Back button. The entry
 * matching iMultiplayerRootSelection is drawn white and the rest are drawn gray. All colours are
 * multiplied by fCurrentMenuAlpha, and the caller must pass a SpriteBatch that has already been
 * begun.
 */
namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public void _Menu_OptionsTop_Render(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            float fLevelAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;
            spriteBatch.Draw(xGlobalData.xMainMenuData.txTopLevelMidbox, new Microsoft.Xna.Framework.Vector2(235, 189), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                Microsoft.Xna.Framework.Vector2.Zero, 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

            // Unselected entries use gray at 80% strength, slightly stronger than the 75% gray of
            // the character-creation screen.
            Microsoft.Xna.Framework.Color xColor = Microsoft.Xna.Framework.Color.Gray * 0.8f;
            // Selection indices run 0 Graphics, 1 Audio, 2 Game and 3 Back, and any other value
            // leaves every entry gray. The labels sit 23 pixels apart at y 217, 240 and 263.
            if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 0)
            {
                // The selected and unselected calls differ only in colour; position, origin and
                // scale stay the same, so highlighting never moves a label.
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_Graphics, new Microsoft.Xna.Framework.Vector2(320, 217), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                    Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_Graphics), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_Graphics, new Microsoft.Xna.Framework.Vector2(320, 217), null, xColor * fLevelAlpha, 0.0f,
                    Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_Graphics), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            }

            if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 1)
            {
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_Audio, new Microsoft.Xna.Framework.Vector2(320, 240), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                    Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_Audio), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_Audio, new Microsoft.Xna.Framework.Vector2(320, 240), null, xColor * fLevelAlpha, 0.0f,
                    Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_Audio), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            }
            if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 2)
            {
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_Game, new Microsoft.Xna.Framework.Vector2(320, 263), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                    Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_Game), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_Game, new Microsoft.Xna.Framework.Vector2(320, 263), null, xColor * fLevelAlpha, 0.0f,
                    Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_Game), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            }
            // The Back anchor is (291, 277) + (30, 14) = (321, 291), which puts it 28 pixels below
            // the Game label at y 263.
            if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 3)
            {
                _Menu_RenderButton(spriteBatch, new Microsoft.Xna.Framework.Vector2(291, 277) + new Microsoft.Xna.Framework.Vector2(30, 14), Microsoft.Xna.Framework.Color.White * fLevelAlpha,
                    RenderMaster.xLocalizedTextures.txMainMenu_Back);
            }
            else
            {
                _Menu_RenderButton(spriteBatch, new Microsoft.Xna.Framework.Vector2(291, 277) + new Microsoft.Xna.Framework.Vector2(30, 14), xColor * fLevelAlpha,
                    RenderMaster.xLocalizedTextures.txMainMenu_Back);
            }
        }
    }
}
