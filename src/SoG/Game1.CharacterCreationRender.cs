/*
 * Draws the character-creation panel of the main menu for one frame, reading all of its state from
 * xGlobalData.xMainMenuData. A content box, the portrait background, the pre-rendered character
 * preview and a gender icon are drawn every time. Then enCharCreationLevel picks one sub-screen:
 * FigureIt shows a list of ten entries highlighted by iCharCreateTop, while Skin, HairStyle and
 * the remaining colour levels show a column or grid of choices with a frame over the entry at
 * iCharCreatePick and a Back button after the last choice. Every sprite is multiplied by
 * fCurrentMenuAlpha, so the whole panel fades with the menu. The caller must pass a SpriteBatch
 * that is already between Begin and End, and the batch is left open on return.
 */
namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public void _Menu_CharacterCreation_Render(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Menu fade value, read once and multiplied into every colour below. Color times float
            // scales all four channels, so at 0 everything drawn here is fully transparent and at
            // 1 it is drawn at its base colour.
            float fLevelAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;
            // The content box spans x 224 to 417 (224 + 193) and y 10 to 332 (10 + 322), and it
            // receives the same fade value.
            _Menu_RenderContentBox(spriteBatch, fLevelAlpha, new Microsoft.Xna.Framework.Rectangle(224, 10, 193, 322));
            spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_PortraitBkg, new Microsoft.Xna.Framework.Vector2(299, 25), Microsoft.Xna.Framework.Color.White * fLevelAlpha);
            // The creation display supplies the preview render target, the gender flag and the
            // shader feeds that the HairStyle level uses below.
            SoG.GlobalData.MainMenu.CharacterDisplay xPlayerDisplay = xGlobalData.xMainMenuData.xCreationDisplay;
            // The preview is drawn with origin (75, 75), so the texture's point (75, 75) lands on
            // (321, 66) rather than its top-left corner.
            spriteBatch.Draw(xPlayerDisplay.rt2dPreRender, new Microsoft.Xna.Framework.Vector2(321, 66), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f, new Microsoft.Xna.Framework.Vector2(75.0f, 75.0f), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            // The icon follows bIsMale and is drawn with its bounds centre as origin, so its
            // centre lands on the anchor. The two anchors differ slightly: (330, 69) for male and
            // (332, 68) for female.
            if (xPlayerDisplay.bIsMale == true)
            {
                spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_GenderMale, new Microsoft.Xna.Framework.Vector2(330, 69), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f, Utility.PointToVector2(xGlobalData.xMainMenuData.txChar_GenderMale.Bounds.Center), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_GenderFemale, new Microsoft.Xna.Framework.Vector2(332, 68), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f, Utility.PointToVector2(xGlobalData.xMainMenuData.txChar_GenderFemale.Bounds.Center), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            }            

            // Unselected entries use gray at 75% strength and the highlighted entry uses white.
            // xRenderColor is reassigned before each draw that reads it, so its starting value is
            // never shown.
            Microsoft.Xna.Framework.Color xMenuColor = Microsoft.Xna.Framework.Color.Gray * 0.75f;
            Microsoft.Xna.Framework.Color xRenderColor = xMenuColor;
            // FigureIt layout: iCharCreateTop indexes ten entries from top to bottom. Indices 0 to
            // 7 are the rows Randomize, SwitchGender, Hairstyle, HairColor, SkinColor, Scarf,
            // Sweater and Pants, 8 is Start and 9 is Back, and any other value highlights nothing.
            // Each row anchor is a base point plus an offset that sums to x 320 or 321, with rows
            // roughly 24 pixels apart starting at y 95 (89 + 6).
            if (xGlobalData.xMainMenuData.enCharCreationLevel == GlobalData.MainMenu.CharCreationLevel.FigureIt)
            {
                if (xGlobalData.xMainMenuData.iCharCreateTop == 0)
                {
                    xRenderColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xRenderColor = xMenuColor;
                }
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Randomize, new Microsoft.Xna.Framework.Vector2(320, 89) + new Microsoft.Xna.Framework.Vector2(0, 6), null, xRenderColor * fLevelAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Randomize), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

                if (xGlobalData.xMainMenuData.iCharCreateTop == 1)
                {
                    xRenderColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xRenderColor = xMenuColor;
                }
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_SwitchGender, new Microsoft.Xna.Framework.Vector2(320, 113) + new Microsoft.Xna.Framework.Vector2(0, 6), null, xRenderColor * fLevelAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_SwitchGender), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

                if (xGlobalData.xMainMenuData.iCharCreateTop == 2)
                {
                    xRenderColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xRenderColor = xMenuColor;
                }
                // Hairstyle adds 8 rather than 6 to y, so its anchor is y 145; a plain 24-pixel
                // step from 119 would have given 143. Its x sums to 287 + 33 = 320.
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Hairstyle, new Microsoft.Xna.Framework.Vector2(287, 137) + new Microsoft.Xna.Framework.Vector2(33, 8), null, xRenderColor * fLevelAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Hairstyle), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

                if (xGlobalData.xMainMenuData.iCharCreateTop == 3)
                {
                    xRenderColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xRenderColor = xMenuColor;
                }
                // HairColor and the rows after it sum to x 321 (for example 282 + 39), one pixel
                // right of the first three rows.
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_HairColor, new Microsoft.Xna.Framework.Vector2(282, 161) + new Microsoft.Xna.Framework.Vector2(39, 6), null, xRenderColor * fLevelAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_HairColor), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

                if (xGlobalData.xMainMenuData.iCharCreateTop == 4)
                {
                    xRenderColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xRenderColor = xMenuColor;
                }
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_SkinColor, new Microsoft.Xna.Framework.Vector2(281, 185) + new Microsoft.Xna.Framework.Vector2(40, 6), null, xRenderColor * fLevelAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_SkinColor), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

                if (xGlobalData.xMainMenuData.iCharCreateTop == 5)
                {
                    xRenderColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xRenderColor = xMenuColor;
                }
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Scarf, new Microsoft.Xna.Framework.Vector2(301, 209) + new Microsoft.Xna.Framework.Vector2(20, 6), null, xRenderColor * fLevelAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Scarf), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

                if (xGlobalData.xMainMenuData.iCharCreateTop == 6)
                {
                    xRenderColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xRenderColor = xMenuColor;
                }
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Sweater, new Microsoft.Xna.Framework.Vector2(289, 234) + new Microsoft.Xna.Framework.Vector2(32, 6), null, xRenderColor * fLevelAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Sweater), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

                if (xGlobalData.xMainMenuData.iCharCreateTop == 7)
                {
                    xRenderColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xRenderColor = xMenuColor;
                }
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Pants, new Microsoft.Xna.Framework.Vector2(299, 258) + new Microsoft.Xna.Framework.Vector2(21, 6), null, xRenderColor * fLevelAlpha, 0.0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Pants), 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

                Microsoft.Xna.Framework.Graphics.Texture2D xTxStart = RenderMaster.xLocalizedTextures.txMainMenu_Start;
                Microsoft.Xna.Framework.Graphics.Texture2D xTxBack = RenderMaster.xLocalizedTextures.txMainMenu_Back;
                // Each button width is its texture width plus 16, and Start and Back are pushed
                // apart from x 320 by half their width plus 2. With integer division, a 40-pixel
                // Start texture gives 320 - 28 - 2 = 290, and a 36-pixel Back texture gives 320 +
                // 26 + 2 = 348.
                int iStartWidth = xTxStart.Width + 16;
                int iBackWidth = xTxBack.Width + 16;

                // Index 8 is the Start button, anchored left of x 320 at y 297.
                if (xGlobalData.xMainMenuData.iCharCreateTop == 8)
                {
                    xRenderColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xRenderColor = xMenuColor;
                }
                _Menu_RenderButton(spriteBatch, new Microsoft.Xna.Framework.Vector2(320 - iStartWidth / 2 - 2, 297), xRenderColor * fLevelAlpha,
                    RenderMaster.xLocalizedTextures.txMainMenu_Start);
                // Index 9 is the Back button, anchored right of x 320 at the same height as Start.
                if (xGlobalData.xMainMenuData.iCharCreateTop == 9)
                {
                    xRenderColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xRenderColor = xMenuColor;
                }
                _Menu_RenderButton(spriteBatch, new Microsoft.Xna.Framework.Vector2(320 + iBackWidth / 2 + 2, 297), xRenderColor * fLevelAlpha,
                    RenderMaster.xLocalizedTextures.txMainMenu_Back);
            }
            else if (xGlobalData.xMainMenuData.enCharCreationLevel == GlobalData.MainMenu.CharCreationLevel.Skin)
            {
                // Skin level: the skin colour sheet's top-left corner sits at (244, 114), below
                // the title.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_SkinColorPick, new Microsoft.Xna.Framework.Vector2(244, 114), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                    Microsoft.Xna.Framework.Vector2.Zero, 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                Microsoft.Xna.Framework.Graphics.Texture2D txTitle  = RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_SkinColor;
                // The title is centred on (320, 98) by using its bounds centre as origin; the
                // other sub-screens reuse this anchor for their own titles.
                spriteBatch.Draw(txTitle, new Microsoft.Xna.Framework.Vector2(320, 98), null,
                    Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f, Utility.PointToVector2(txTitle.Bounds.Center),
                    1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

                // Picks 0 to 5 are the skin swatches, stacked in one column 25 pixels apart. For
                // example, pick 3 puts the frame at (242, 112 + 75) = (242, 187). Pick 6 is the
                // Back button and draws no frame.
                if (xGlobalData.xMainMenuData.iCharCreatePick < 6)
                {
                    Microsoft.Xna.Framework.Vector2 xOffsetPick = new Microsoft.Xna.Framework.Vector2(242, 112 + xGlobalData.xMainMenuData.iCharCreatePick * 25);
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_SkinColorPickFrame, xOffsetPick, null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                        Microsoft.Xna.Framework.Vector2.Zero, 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                }
                // This starts as the same gray as xMenuColor and is overwritten on both paths,
                // becoming white only when pick 6 selects Back.
                Microsoft.Xna.Framework.Color xBackColor = Microsoft.Xna.Framework.Color.Gray * 0.75f;
                if (xGlobalData.xMainMenuData.iCharCreatePick == 6)
                {
                    xBackColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xBackColor = xMenuColor;
                }
                // The Back button for this level sits at (320, 295), the same point the other
                // sub-screens use.
                _Menu_RenderButton(spriteBatch, new Microsoft.Xna.Framework.Vector2(320, 295), xBackColor * fLevelAlpha,
                    RenderMaster.xLocalizedTextures.txMainMenu_Back);
            }
            else if (xGlobalData.xMainMenuData.enCharCreationLevel == GlobalData.MainMenu.CharCreationLevel.HairStyle)
            {
                // HairStyle level: the ColorReplace effect is given the preview's clothing set.
                // The open batch is then ended and a Deferred batch is begun with that effect, so
                // the background sheet is drawn through the shader.
                RenderMaster.ChangeClothingSetInShader(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, xPlayerDisplay.av4ShaderFeed);
                spriteBatch.End();
                spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp,
                    Microsoft.Xna.Framework.Graphics.DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_HairStyleBG, new Microsoft.Xna.Framework.Vector2(243, 122), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                    Microsoft.Xna.Framework.Vector2.Zero, 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                // With Deferred sorting, sprites are flushed and the effect is applied at End. The
                // batch must therefore end before ReplacementPalette is switched to the hair
                // colour feed; otherwise the background would be drawn with the hair palette as
                // well.
                spriteBatch.End();
                Program.GetTheGame().dsxEffects["ColorReplace"].xEffect.Parameters["ReplacementPalette"].SetValue(xPlayerDisplay.av4ShaderHairColorFeed);
                spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp,
                    Microsoft.Xna.Framework.Graphics.DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);
                // The hair sheet is drawn at the same point as the background, (243, 122), and
                // bIsMale chooses between the male and female sheets.
                if (xGlobalData.xMainMenuData.xCreationDisplay.bIsMale == true)
                {
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_HairStyleM, new Microsoft.Xna.Framework.Vector2(243, 122), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                        Microsoft.Xna.Framework.Vector2.Zero, 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                }
                else
                {
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_HairStyleF, new Microsoft.Xna.Framework.Vector2(243, 122), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                        Microsoft.Xna.Framework.Vector2.Zero, 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                }
                // The effect batch is closed and a batch with no effect is reopened. The title,
                // frame and Back button are then drawn without colour replacement, and the caller
                // gets back an open batch as it had on entry.
                spriteBatch.End();
                spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp,
                    Microsoft.Xna.Framework.Graphics.DepthStencilState.Default, null);
                Microsoft.Xna.Framework.Graphics.Texture2D txTitle = RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Hairstyle;
                spriteBatch.Draw(txTitle, new Microsoft.Xna.Framework.Vector2(320, 98), null,
                    Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f, Utility.PointToVector2(txTitle.Bounds.Center),
                    1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

                // Picks 0 to 23 form a grid of 4 columns and 6 rows with cells 42 pixels wide and
                // 30 high. For example, pick 9 gives column 9 % 4 = 1 and row 9 / 4 = 2, so the
                // frame goes to (241 + 42, 120 + 60) = (283, 180).
                if (xGlobalData.xMainMenuData.iCharCreatePick < 24)
                {
                    int iTargetX = xGlobalData.xMainMenuData.iCharCreatePick % 4;
                    int iTargetY = xGlobalData.xMainMenuData.iCharCreatePick / 4;

                    Microsoft.Xna.Framework.Vector2 xHairFrame = new Microsoft.Xna.Framework.Vector2(241 + iTargetX * 42, 120 + iTargetY * 30);
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_HairStyleFrame, xHairFrame, null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                        Microsoft.Xna.Framework.Vector2.Zero, 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                }
                // Pick 24 is the Back button, which is the only entry after the 24 hair cells.
                if (xGlobalData.xMainMenuData.iCharCreatePick == 24)
                {
                    xRenderColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xRenderColor = xMenuColor;
                }
                _Menu_RenderButton(spriteBatch, new Microsoft.Xna.Framework.Vector2(320, 295), xRenderColor * fLevelAlpha,
                    RenderMaster.xLocalizedTextures.txMainMenu_Back);
            }
            else if (xGlobalData.xMainMenuData.enCharCreationLevel != GlobalData.MainMenu.CharCreationLevel.FigureIt)
            {
                // Every level other than FigureIt, Skin and HairStyle reaches this shared
                // colour-grid screen, and only the title texture changes between those levels.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_ColorPick, new Microsoft.Xna.Framework.Vector2(243, 117), null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                    Microsoft.Xna.Framework.Vector2.Zero, 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                // The title defaults to the Pants texture for any level not matched below, and the
                // Poncho level uses the Scarf texture.
                Microsoft.Xna.Framework.Graphics.Texture2D txTitle = RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Pants;
                if (xGlobalData.xMainMenuData.enCharCreationLevel == GlobalData.MainMenu.CharCreationLevel.Poncho)
                {
                    txTitle = RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Scarf;
                }
                else if (xGlobalData.xMainMenuData.enCharCreationLevel == GlobalData.MainMenu.CharCreationLevel.Pants)
                {
                    txTitle = RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Pants;
                }
                else if (xGlobalData.xMainMenuData.enCharCreationLevel == GlobalData.MainMenu.CharCreationLevel.HairColor)
                {
                    txTitle = RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_HairColor;
                }
                else if (xGlobalData.xMainMenuData.enCharCreationLevel == GlobalData.MainMenu.CharCreationLevel.Skin)
                {
                    txTitle = RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_SkinColor;
                }
                else if (xGlobalData.xMainMenuData.enCharCreationLevel == GlobalData.MainMenu.CharCreationLevel.Sweater)
                {
                    txTitle = RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_Sweater;
                }
                spriteBatch.Draw(txTitle, new Microsoft.Xna.Framework.Vector2(320, 98), null,
                    Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f, Utility.PointToVector2(txTitle.Bounds.Center),
                    1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);

                // Picks 0 to 29 form a grid of 6 columns and 5 rows with cells 27 pixels wide and
                // 33 high. For example, pick 14 gives column 14 % 6 = 2 and row 14 / 6 = 2, so the
                // frame goes to (241 + 54, 115 + 66) = (295, 181).
                if (xGlobalData.xMainMenuData.iCharCreatePick < 30)
                {
                    int iTargetX = xGlobalData.xMainMenuData.iCharCreatePick % 6;
                    int iTargetY = xGlobalData.xMainMenuData.iCharCreatePick / 6;

                    Microsoft.Xna.Framework.Vector2 xSelectionOffset = new Microsoft.Xna.Framework.Vector2(241 + iTargetX * 27, 115 + iTargetY * 33);
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_ColorPickFrame, xSelectionOffset, null, Microsoft.Xna.Framework.Color.White * fLevelAlpha, 0.0f,
                        Microsoft.Xna.Framework.Vector2.Zero, 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                }

                // This is white only when pick 30 selects Back; every smaller pick leaves the
                // button in the shared menu gray.
                Microsoft.Xna.Framework.Color xBackColor = Microsoft.Xna.Framework.Color.Gray * 0.75f;
                if (xGlobalData.xMainMenuData.iCharCreatePick == 30)
                {
                    xBackColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    xBackColor = xMenuColor;
                }
                _Menu_RenderButton(spriteBatch, new Microsoft.Xna.Framework.Vector2(320, 295), xBackColor * fLevelAlpha,
                    RenderMaster.xLocalizedTextures.txMainMenu_Back);
            }
        }
    }
}
