/*
 * Draws the system page of the in-game menu: a main content window whose contents depend on the
 * selected category (video, audio, game or controls), then the category list on the left. The
 * single method reads the selection state from xInGameMenu.xSystemView and the setting values from
 * xOptions, xGlobalData and GameSessionData. Apart from the left info title and text IDs, it
 * writes nothing back. Focus is shown by brightness: an element is drawn white when its menu level
 * or content row is active and gray otherwise, always multiplied by fAlpha. Draw order matters,
 * because later draws such as the rebind popup and the cycle popup land on top of earlier ones.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG.Common;
using System;

namespace SoG
{
    public partial class Game1
    {
        #region Render
        /// <summary>
        /// Renders the whole system page, with fScale applied to most centered sprites and text and
        /// fAlpha multiplied into their colors. It runs top to bottom in a fixed order: the content
        /// window, then at most one category body chosen by enSelectedCategory, then the left info
        /// IDs, then the category list, and finally the cycle popup. Several sub-draws use scale 1f
        /// rather than fScale: the notice, the volume bars, the arrows and the control rows.
        /// </summary>
        public void _InGameMenu_RenderSystem(float fScale, float fAlpha)
        {
            // Holds whichever localized texture is being drawn at the moment. It is reassigned
            // before every title or value sprite and is never carried from one option to the next.
            Texture2D DerivedTexture;
            // Gray marks elements that do not have focus. Every unfocused title, value and window
            // in this method uses this tone.
            Color cDarkTone = Color.Gray;
            Color cColor = Color.White;

            // Relies on the MenuLevel enum being ordered. Any level deeper than Category lights
            // the content window, while Category and anything shallower leave it gray.
            if (xInGameMenu.xSystemView.enMenuLevel > InGameMenu.SystemView.MenuLevel.Category)
                cColor = Color.White;
            else
                cColor = cDarkTone;

            // Main Content Window #1     
            spriteBatch.Draw(InGameMenu.txWindow_MainContent, new Vector2(413, 203), null, cColor * fAlpha, 0,
                Utility.PointToVector2(InGameMenu.txWindow_MainContent.Bounds.Center), fScale, SpriteEffects.None, 0);

            // Main Content Text #1
            if (xInGameMenu.xSystemView.enMenuLevel == InGameMenu.SystemView.MenuLevel.Content)
                cColor = Color.White;
            else
                cColor = cDarkTone;

            // >>>>>>>> ==== VIDEO OPTIONS  == VIDEO OPTIONS == VIDEO OPTIONS ==== <<<<<<<<<< //
            if (xInGameMenu.xSystemView.enSelectedCategory == InGameMenu.SystemView.Categories.OptionsVideo)
            {
                // Each options category measures its own row heights instead of using fixed
                // pixels, so the layout adapts to the active language's fonts.
                int iTotalHeight = 93;
                #region Height Calculation
                // Both heights are measured from the same WindowFull string, each in a different
                // font category. Only the Y of each measurement is kept, truncated to int.
                int iHeightInfo = (int)FontManager.GetFontByCategory("MainMenuTitle", FontManager.FontType.Bold8Spacing1).MeasureString(
                    MiscTextLibrary_GetText("Menus", "MainMenu_Options_WindowFull")).Y;
                int iHeightTitle = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1).MeasureString(
                    MiscTextLibrary_GetText("Menus", "MainMenu_Options_WindowFull")).Y;
                // The video body has three rows, each a title plus a value. For example, with
                // iHeightInfo 12 and iHeightTitle 10, the total is 22 * 3 + 4 = 80.
                iTotalHeight = (iHeightInfo + iHeightTitle) * 3 + 4;
                #endregion
                // Content | Background Box
                _InGameMenu_RenderSystem_RenderBackgroundBox(fScale, fAlpha, cColor, iTotalHeight);
                
                #region Height Readjust
                // Centers the stack of rows on y 202. Continuing the example, 202 - 40 + 6 + 2 =
                // 170 becomes the first title's y, and every later row is placed relative to it.
                int iPositionY = 202 - iTotalHeight / 2 + iHeightInfo / 2 + 2; // 202 = Main alignment | offset by box height | half of info + apply extra border
                #endregion
                // Titles stay white for as long as the player is anywhere in the content. Each
                // value row lights up only when iInContentPosition also matches that row's index,
                // which is 0, 1 or 2 for video.
                bool bIsActive = xInGameMenu.xSystemView.enMenuLevel == InGameMenu.SystemView.MenuLevel.Content;

                // Video Option 1 - Full Screen
                #region Title
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive);

                // Every title sprite is drawn at x 440 with an origin taken from the texture,
                // which keeps titles and values on one shared column.
                DerivedTexture = CAS.LocTextures.txInGameMenu_Options_FullScreen;
                spriteBatch.Draw(DerivedTexture, new Vector2(440, iPositionY), null, cColor * fAlpha, 0,
                    Utility.PointToVector2(DerivedTexture), fScale, SpriteEffects.None, 0);
                #endregion
                #region Options
                // The full screen value is row 0, so it is highlighted only when the cursor is on
                // row 0 at the Content level.
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive && xInGameMenu.xSystemView.iInContentPosition == 0);

                string sText;

                // When the language provides the Yes key, the SmallTitle category font replaces
                // the default Bold8Spacing1. That font then serves every value on this row,
                // including WindowFull and No.
                SpriteFont font = FontManager.Bold8Spacing1;
                if (CAS.TranslationExists("Menus", "MainMenu_Options_Yes"))
                    font = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                // The value shown comes from the system view's enSelectedFullScreen, not from
                // xOptions. Yes, WindowedFullScreen and every other value map to the Yes,
                // WindowFull and No texts respectively.
                if (xInGameMenu.xSystemView.enSelectedFullScreen == Options.FullScreenOption.Yes)
                {
                    // The value sits iHeightInfo below its title. Its origin is half the measured
                    // string, converted by Utility.Vector2_ToInts, so the text is centered on x
                    // 440 with a black outline faded by fAlpha.
                    _RenderMaster_RenderTextWithOutline(font, MiscTextLibrary_GetText("Menus", "MainMenu_Options_Yes"),
                        new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(font.MeasureString(MiscTextLibrary_GetText("Menus", "MainMenu_Options_Yes")) / 2f),
                        fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);

                    // Render text notice
                    if (xInGameMenu.xSystemView.iInContentPosition == 0 && xInGameMenu.xSystemView.enMenuLevel == InGameMenu.SystemView.MenuLevel.Content)
                    {
                        // The warning appears only when full screen is Yes and the cursor is on
                        // this row at the Content level.
                        sText = MiscTextLibrary_GetText("Menus", "MainMenu_Options_FullScreenWarning");
                        // The text is processed by String_CutToSize with width 136 in Reg7 before
                        // it is measured, so the box is sized from the processed text.
                        sText = sText.String_CutToSize(136, FontManager.Reg7);
                        Vector2 vSizeNotice = FontManager.Reg7.MeasureString(sText);
                        // The box bottom is fixed at iPositionY + 16 and the box grows upward with
                        // the text. For example, a text height of 20 gives a box from iPositionY -
                        // 7 to iPositionY + 16 that is 10 pixels wider than the text.
                        _Menu_RenderNotice(spriteBatch, 1f, new Rectangle(496, iPositionY + 13 - (int)vSizeNotice.Y, (int)vSizeNotice.X + 10, (int)vSizeNotice.Y + 3),
                            new Color(49, 36, 22), new Color(133, 88, 47), false);
                        // The text is inset 5 pixels from the box's left edge and 3 from its top.
                        // It uses scale 1f and a top-left origin, so fScale does not resize the
                        // notice.
                        _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sText, new Vector2(501, iPositionY + 13 + 3 - (int)vSizeNotice.Y), Vector2.Zero, 1f, Color.White * fAlpha, new Color(49, 36, 22) * 0.8f, false);
                    }
                }
                else if (xInGameMenu.xSystemView.enSelectedFullScreen == Options.FullScreenOption.WindowedFullScreen)
                {
                    // This branch is selected only by WindowedFullScreen. Every other non-Yes
                    // value falls through to the No text below.
                    _RenderMaster_RenderTextWithOutline(font, MiscTextLibrary_GetText("Menus", "MainMenu_Options_WindowFull"),
                        new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(font.MeasureString(MiscTextLibrary_GetText("Menus", "MainMenu_Options_WindowFull")) / 2f),
                        fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else
                {
                    _RenderMaster_RenderTextWithOutline(font, MiscTextLibrary_GetText("Menus", "MainMenu_Options_No"),
                        new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(font.MeasureString(MiscTextLibrary_GetText("Menus", "MainMenu_Options_No")) / 2f),
                        fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                #endregion

                // Video Option 2 - Zoom Level
                iPositionY += iHeightInfo + iHeightTitle;
                #region Title
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive);

                DerivedTexture = CAS.LocTextures.txInGameMenu_Options_Zoom;
                spriteBatch.Draw(DerivedTexture, new Vector2(440, iPositionY), null, cColor * fAlpha, 0,
                    Utility.PointToVector2(DerivedTexture), fScale, SpriteEffects.None, 0);
                #endregion
                #region Options
                // The zoom value is row 1.
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive && xInGameMenu.xSystemView.iInContentPosition == 1);

                // Zoom comes from the system view's iSelectedZoomLevel. 1 and 2 show "1x" and
                // "2x", and any other value shows "3x". These labels are literals and are not
                // looked up in the text library.
                if (xInGameMenu.xSystemView.iSelectedZoomLevel == 1)
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1,
                        "1x", new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString("1x") / 2f),
                            fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else if (xInGameMenu.xSystemView.iSelectedZoomLevel == 2)
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1,
                        "2x", new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString("2x") / 2f),
                            fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1,
                        "3x", new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString("3x") / 2f),
                            fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                    
                }
                #endregion

                // Video Option 3 - Preload
                iPositionY += iHeightInfo + iHeightTitle;
                #region Title
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive);
                
                DerivedTexture = CAS.LocTextures.txInGameMenu_Options_PreLoad;
                spriteBatch.Draw(DerivedTexture, new Vector2(440, iPositionY), null, cColor * fAlpha, 0,
                    Utility.PointToVector2(DerivedTexture), fScale, SpriteEffects.None, 0);
                #endregion
                #region Options
                // The preload value is row 2.
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive && xInGameMenu.xSystemView.iInContentPosition == 2);

                // The font is reset before the check, so the preload row makes its own font choice
                // instead of inheriting one.
                font = FontManager.Bold8Spacing1;
                if (CAS.TranslationExists("Menus", "MainMenu_Options_Yes"))
                    font = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);

                // Unlike full screen and zoom, preload reads xOptions.bUsePreload directly instead
                // of a system view field.
                if (xOptions.bUsePreload)
                {
                    _RenderMaster_RenderTextWithOutline(font, MiscTextLibrary_GetText("Menus", "MainMenu_Options_Yes"),
                        new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(font.MeasureString(MiscTextLibrary_GetText("Menus", "MainMenu_Options_Yes")) / 2f),
                        fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else
                {
                    _RenderMaster_RenderTextWithOutline(font, MiscTextLibrary_GetText("Menus", "MainMenu_Options_No"),
                        new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(font.MeasureString(MiscTextLibrary_GetText("Menus", "MainMenu_Options_No")) / 2f),
                        fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                #endregion
            }

            // >>>>>>>> ==== AUDIO OPTIONS  == AUDIO OPTIONS == AUDIO OPTIONS ==== <<<<<<<<<< //
            else if (xInGameMenu.xSystemView.enSelectedCategory == InGameMenu.SystemView.Categories.OptionsAudio)
            {
                // The audio height uses the same measurement scheme as video, with two rows
                // instead of three.
                int iTotalHeight = 93;
                #region Height Calculation
                int iHeightInfo = (int)FontManager.GetFontByCategory("MainMenuTitle", FontManager.FontType.Bold8Spacing1).MeasureString(
                    MiscTextLibrary_GetText("Menus", "MainMenu_Options_WindowFull")).Y;
                int iHeightTitle = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1).MeasureString(
                    MiscTextLibrary_GetText("Menus", "MainMenu_Options_WindowFull")).Y;
                // For example, with heights 12 and 10 the total is 22 * 2 + 4 = 48, and the first
                // row's y is 202 - 24 + 6 + 2 = 186.
                iTotalHeight = (iHeightInfo + iHeightTitle) * 2 + 4;
                #endregion

                #region Height Readjust
                int iPositionY = 202 - iTotalHeight / 2 + iHeightInfo / 2 + 2; // 202 = Main alignment | offset by box height | half of info + apply extra border
                #endregion
                // Content | Background Box
                _InGameMenu_RenderSystem_RenderBackgroundBox(fScale, fAlpha, cColor, iTotalHeight);

                // The audio rows are 0 for sound volume and 1 for music volume.
                bool bIsActive = xInGameMenu.xSystemView.enMenuLevel == InGameMenu.SystemView.MenuLevel.Content;

                // Audio Option 1 - Sound Volume
                #region Title
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive);

                DerivedTexture = CAS.LocTextures.txInGameMenu_Options_SoundVolume;
                spriteBatch.Draw(DerivedTexture, new Vector2(440, iPositionY), null, cColor * fAlpha, 0,
                    Utility.PointToVector2(DerivedTexture), fScale, SpriteEffects.None, 0);
                #endregion
                #region Options
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive && xInGameMenu.xSystemView.iInContentPosition == 0);

                // The bar frame is drawn with a top-left origin at x 403 and scale 1f. Unlike the
                // titles, it is neither centered nor scaled.
                spriteBatch.Draw(InGameMenu.txOptions_Volumebar, new Vector2(403, iPositionY + iHeightInfo - 9), null, cColor * fAlpha, 0, new Vector2(), 1f, SpriteEffects.None, 0);
                // The fill width is 67 pixels times the volume, truncated. For example, a volume
                // of 0.5 gives (int)33.5 = 33.
                int iPoint = (int)(67f * xOptions.fSoundVolume);

                // The fill starts 3 pixels right of and below the frame. The source rectangle
                // crops it to iPoint pixels wide and 5 high, so only that much of the fill texture
                // shows.
                spriteBatch.Draw(InGameMenu.txOptions_Volumefill, new Vector2(406, iPositionY + iHeightInfo - 9 + 3), 
                    new Rectangle(0, 0, iPoint, 5), cColor * fAlpha, 0, new Vector2(), 1f, SpriteEffects.None, 0);
                #endregion

                // Audio Option 2 - Music Volume
                iPositionY += iHeightInfo + iHeightTitle;
                #region Title
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive);

                DerivedTexture = CAS.LocTextures.txInGameMenu_Options_MusicVolume;
                spriteBatch.Draw(DerivedTexture, new Vector2(440, iPositionY), null, cColor * fAlpha, 0,
                    Utility.PointToVector2(DerivedTexture), fScale, SpriteEffects.None, 0);
                #endregion
                #region Options
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive && xInGameMenu.xSystemView.iInContentPosition == 1);

                spriteBatch.Draw(InGameMenu.txOptions_Volumebar, new Vector2(403, iPositionY + iHeightInfo - 9), null, cColor * fAlpha, 0, new Vector2(), 1f, SpriteEffects.None, 0);
                // This reuses the same 67-pixel rule for music volume, so both bars fill in the
                // same way.
                iPoint = (int)(67f * xOptions.fMusicVolume);

                spriteBatch.Draw(InGameMenu.txOptions_Volumefill, new Vector2(406, iPositionY + iHeightInfo - 9 + 3),
                    new Rectangle(0, 0, iPoint, 5), cColor * fAlpha, 0, new Vector2(), 1f, SpriteEffects.None, 0);
                #endregion

            }
        // >>>>>>>> ==== GAME OPTIONS  == GAME OPTIONS == GAME OPTIONS ==== <<<<<<<<<< //
            else if (xInGameMenu.xSystemView.enSelectedCategory == InGameMenu.SystemView.Categories.OptionsGame)
            {
                // The game category stacks five options plus one extra line, because the HP bar
                // option has a sub-selector row between its title and its value.
                int iTotalHeight = 93;
                #region Height Calculation
                int iHeightInfo = (int)FontManager.GetFontByCategory("MainMenuTitle", FontManager.FontType.Bold8Spacing1).MeasureString(
                    MiscTextLibrary_GetText("Menus", "MainMenu_Options_WindowFull")).Y;
                int iHeightTitle = (int)FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1).MeasureString(
                    MiscTextLibrary_GetText("Menus", "MainMenu_Options_WindowFull")).Y;
                // For example, with heights 12 and 10 the total is 22 * 5 + 10 + 4 = 124, and the
                // first row's y is 202 - 62 + 6 + 2 = 148.
                iTotalHeight = (iHeightInfo + iHeightTitle) * 5 + iHeightTitle + 4;
                #endregion

                #region Height Readjust
                int iPositionY = 202 - iTotalHeight / 2 + iHeightInfo / 2 + 2; // 202 = Main alignment | offset by box height | half of info + apply extra border
                #endregion
                // Content | Background Box
                _InGameMenu_RenderSystem_RenderBackgroundBox(fScale, fAlpha, cColor, iTotalHeight);

                // The game rows are 0 for the HP bar target selector, 1 for its value, 2 for
                // damage numbers, 3 for buff notices, 4 for message speed and 5 for difficulty.
                bool bIsActive = xInGameMenu.xSystemView.enMenuLevel == InGameMenu.SystemView.MenuLevel.Content;

                // ======================================= //
                // Game Option 1 - HP Bars
                #region Title
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive);

                // The HP bar title is drawn like every other title. The extra sub-selector line
                // follows it.
                DerivedTexture = CAS.LocTextures.txInGameMenu_Options_HPBars;
                spriteBatch.Draw(DerivedTexture, new Vector2(440, iPositionY), null, cColor * fAlpha, 0,
                    Utility.PointToVector2(DerivedTexture), fScale, SpriteEffects.None, 0);
                #endregion

                #region Options
                // The sub-selector texture is highlighted while the cursor is on either row 0 or
                // row 1, since both belong to the HP bar option.
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive && xInGameMenu.xSystemView.iInContentPosition <= 1);

                // iPositionY now points at the sub-selector line. The HP bar value below is placed
                // iHeightTitle further down, and the next option steps on from this shifted
                // position.
                iPositionY += iHeightInfo;

                // Selection 0 draws the Enemies texture and 1 draws Allies. Any other value draws
                // Self.
                if (xGlobalData.xMainMenuData.iOptionsHPBarSelection == 0)
                    DerivedTexture = CAS.LocTextures.txInGameMenu_Options_HPBars_Enemies;
                else if (xGlobalData.xMainMenuData.iOptionsHPBarSelection == 1)
                    DerivedTexture = CAS.LocTextures.txInGameMenu_Options_HPBars_Allies;
                else
                    DerivedTexture = CAS.LocTextures.txInGameMenu_Options_HPBars_Self;
                spriteBatch.Draw(DerivedTexture, new Vector2(440, iPositionY), null, cColor * fAlpha, 0,
                    Utility.PointToVector2(DerivedTexture), fScale, SpriteEffects.None, 0);
                #endregion

                #region Selection ><
                // The HP bar value text is lit only when the cursor is on row 1.
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive && xInGameMenu.xSystemView.iInContentPosition == 1);

                // The presence of the LowHP key decides whether the SmallTitle font is used for
                // all HP bar value texts.
                SpriteFont splargFont = FontManager.Bold8Spacing1;
                if (CAS.TranslationExists("Menus", "MainMenu_Options_HPBars_LowHP"))
                    splargFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);

                // Set arrow position based on the biggest -width texture
                int iArrowXPosition = 45;
                // The arrow offset is set from the widest of the three target textures, so the
                // arrows do not shift when the selection changes. It is half the texture width
                // plus 4, and never less than 45. For example, a texture 100 pixels wide gives 54.
                for (int i = 0; i < 3; i++)
                {
                    Texture2D txWidestTexture = CAS.LocTextures.txInGameMenu_Options_HPBars_Enemies.GetRenderTexture();
                    if (i == 1)
                        txWidestTexture = CAS.LocTextures.txInGameMenu_Options_HPBars_Allies.GetRenderTexture();
                    else if (i == 2)
                        txWidestTexture = CAS.LocTextures.txInGameMenu_Options_HPBars_Self.GetRenderTexture();

                    // The division is done on ints before the value becomes float. An odd width of
                    // 101 therefore gives 50, not 50.5.
                    float fWidthDiv2 = txWidestTexture.Width / 2;
                    if (fWidthDiv2 + 4 > iArrowXPosition)
                        iArrowXPosition = (int)fWidthDiv2 + 4;
                }

                // The arrows appear only while the cursor is on row 0, the target selector.
                if (xInGameMenu.xSystemView.iInContentPosition == 0) // arrows appear only when selected
                {
                    // The left arrow's right edge sits iArrowXPosition left of x 440 and the right
                    // arrow starts the same distance to the right. Both are raised 6 pixels to
                    // line up with the centered texture.
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(440 - iArrowXPosition - xGlobalData.xMainMenuData.txArrowLeft.Width, iPositionY - 6),
                    null, cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(440 + iArrowXPosition, iPositionY - 6),
                    null, cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                }
                #endregion
                #region Option ><
                // The value text depends on the chosen target. For enemies, byEnemyBars 1 shows
                // Off and 2 shows OnHit, and anything else shows Always. For allies and players, 0
                // shows Off and 1 shows LowHP, and anything else shows Always.
                if (xGlobalData.xMainMenuData.iOptionsHPBarSelection == 0)
                {
                    if (xOptions.byEnemyBars == 1)
                        _RenderMaster_RenderTextWithOutline(splargFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Off"),
                            new Vector2(440, iPositionY + iHeightTitle), Utility.Vector2_ToInts(splargFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Off")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                    else if (xOptions.byEnemyBars == 2)
                        _RenderMaster_RenderTextWithOutline(splargFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_OnHit"),
                            new Vector2(440, iPositionY + iHeightTitle), Utility.Vector2_ToInts(splargFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_OnHit")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                    else
                        _RenderMaster_RenderTextWithOutline(splargFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_Always"),
                            new Vector2(440, iPositionY + iHeightTitle), Utility.Vector2_ToInts(splargFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_Always")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else if (xGlobalData.xMainMenuData.iOptionsHPBarSelection == 1)
                {
                    if (xOptions.byAllyBars == 0)
                        _RenderMaster_RenderTextWithOutline(splargFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Off"),
                            new Vector2(440, iPositionY + iHeightTitle), Utility.Vector2_ToInts(splargFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Off")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                    else if (xOptions.byAllyBars == 1)
                        _RenderMaster_RenderTextWithOutline(splargFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_LowHP"),
                            new Vector2(440, iPositionY + iHeightTitle), Utility.Vector2_ToInts(splargFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_LowHP")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                    else
                        _RenderMaster_RenderTextWithOutline(splargFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_Always"),
                            new Vector2(440, iPositionY + iHeightTitle), Utility.Vector2_ToInts(splargFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_Always")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else if (xGlobalData.xMainMenuData.iOptionsHPBarSelection == 2)
                {
                    if (xOptions.byPlayerBars == 0)
                        _RenderMaster_RenderTextWithOutline(splargFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Off"),
                            new Vector2(440, iPositionY + iHeightTitle), Utility.Vector2_ToInts(splargFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Off")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                    else if (xOptions.byPlayerBars == 1)
                        _RenderMaster_RenderTextWithOutline(splargFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_LowHP"),
                            new Vector2(440, iPositionY + iHeightTitle), Utility.Vector2_ToInts(splargFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_LowHP")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                    else
                        _RenderMaster_RenderTextWithOutline(splargFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_Always"),
                            new Vector2(440, iPositionY + iHeightTitle), Utility.Vector2_ToInts(splargFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_HPBars_Always")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                #endregion
                // ======================================= //
                // Game Option 2 - Damage Numbers
                iPositionY += iHeightInfo + iHeightTitle;
                #region Title
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive);

                DerivedTexture = CAS.LocTextures.txInGameMenu_Options_DamageNumbers;
                spriteBatch.Draw(DerivedTexture, new Vector2(440, iPositionY), null, cColor * fAlpha, 0,
                    Utility.PointToVector2(DerivedTexture), fScale, SpriteEffects.None, 0);
                #endregion
                #region Options
                // The damage numbers value is row 2.
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive && xInGameMenu.xSystemView.iInContentPosition == 2);

                SpriteFont dmgFont = FontManager.Bold8Spacing1;
                if (CAS.TranslationExists("Menus", "MainMenu_Options_DamageNumbers_Classic"))
                    dmgFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);

                // byDamageNumbers 0, 1 and 2 map to Default, Classic and Minimalist. Any other
                // value shows Off.
                if (xOptions.byDamageNumbers == 0)
                {
                        _RenderMaster_RenderTextWithOutline(dmgFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Default"),
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(dmgFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Default")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else if (xOptions.byDamageNumbers == 1)
                {
                        _RenderMaster_RenderTextWithOutline(dmgFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Classic"),
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(dmgFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Classic")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else if (xOptions.byDamageNumbers == 2)
                {
                        _RenderMaster_RenderTextWithOutline(dmgFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Minimalist"),
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(dmgFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Minimalist")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else
                {
                        _RenderMaster_RenderTextWithOutline(dmgFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Off"),
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(dmgFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_DamageNumbers_Off")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                #endregion
                // ======================================= //
                // Game Option 3 - Buff Notices
                iPositionY += iHeightInfo + iHeightTitle;
                #region Title
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive);

                DerivedTexture = CAS.LocTextures.txInGameMenu_Options_BuffNotices;
                spriteBatch.Draw(DerivedTexture, new Vector2(440, iPositionY), null, cColor * fAlpha, 0,
                    Utility.PointToVector2(DerivedTexture), fScale, SpriteEffects.None, 0);
                #endregion
                #region Option
                // The buff notices value is row 3.
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive && xInGameMenu.xSystemView.iInContentPosition == 3);

                SpriteFont buffFont = FontManager.Bold8Spacing1;
                // This font check looks up the Slow key rather than a buff-related key. The same
                // key decides the message speed font below.
                if (CAS.TranslationExists("Menus", "MainMenu_Options_Slow"))
                    buffFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);

                // iShowBuffIcons 0 shows No and 1 shows Yes. Other values draw no value text.
                if (xOptions.iShowBuffIcons == 0)
                {
                    _RenderMaster_RenderTextWithOutline(buffFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_No"),
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(buffFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_No")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else if (xOptions.iShowBuffIcons == 1)
                {
                    _RenderMaster_RenderTextWithOutline(buffFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_Yes"),
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(buffFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_Yes")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                #endregion
                // ======================================= //
                // Game Option 4 - Message Speed
                iPositionY += iHeightInfo + iHeightTitle;
                #region Title
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive);

                DerivedTexture = CAS.LocTextures.txInGameMenu_Options_MessageSpeed;
                spriteBatch.Draw(DerivedTexture, new Vector2(440, iPositionY), null, cColor * fAlpha, 0,
                    Utility.PointToVector2(DerivedTexture), fScale, SpriteEffects.None, 0);
                #endregion
                #region Option
                // The message speed value is row 4.
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive && xInGameMenu.xSystemView.iInContentPosition == 4);

                SpriteFont speedFont = FontManager.Bold8Spacing1;
                if (CAS.TranslationExists("Menus", "MainMenu_Options_Slow"))
                    speedFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);

                // iMessageDelay 0 shows Slow and 1 shows Normal. Any other value shows Instant.
                if (xOptions.iMessageDelay == 0)
                {
                    _RenderMaster_RenderTextWithOutline(speedFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_Slow"),
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(speedFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_Slow")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else if (xOptions.iMessageDelay == 1)
                {
                    _RenderMaster_RenderTextWithOutline(speedFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_Normal"),
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(speedFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_Normal")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else
                {
                    _RenderMaster_RenderTextWithOutline(speedFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_Instant"),
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(speedFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_Instant")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                #endregion
                // ======================================= //
                // Game Option 5 - Difficulty
                iPositionY += iHeightInfo + iHeightTitle;
                #region Title
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive);

                DerivedTexture = CAS.LocTextures.txInGameMenu_Options_Difficulty;
                // The difficulty title is drawn one pixel right of the shared 440 column, while
                // its value below stays at 440.
                spriteBatch.Draw(DerivedTexture, new Vector2(440 + 1, iPositionY), null, cColor * fAlpha, 0,
                    Utility.PointToVector2(DerivedTexture), fScale, SpriteEffects.None, 0);
                #endregion
                #region Option
                // The difficulty value is row 5, the last game row.
                cColor = _BoolBasedColorChange(Color.White, cDarkTone, bIsActive && xInGameMenu.xSystemView.iInContentPosition == 5);

                SpriteFont difficultyFont = FontManager.Bold8Spacing1;
                if (CAS.TranslationExists("Menus", "MainMenu_Options_Hard"))
                    difficultyFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);

                // The value comes from GameSessionData.iBaseDifficulty, where 0 shows Normal and 3
                // shows Hard. Every other value shows the literal "--" in place of a localized
                // text.
                if (GameSessionData.iBaseDifficulty == 0)
                {
                    _RenderMaster_RenderTextWithOutline(difficultyFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_Normal"),
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(difficultyFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_Normal")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else if (GameSessionData.iBaseDifficulty == 3)
                {
                    _RenderMaster_RenderTextWithOutline(difficultyFont, MiscTextLibrary_GetText("Menus", "MainMenu_Options_Hard"),
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(difficultyFont.MeasureString(
                            MiscTextLibrary_GetText("Menus", "MainMenu_Options_Hard")) / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                else
                {
                    _RenderMaster_RenderTextWithOutline(difficultyFont, "--",
                            new Vector2(440, iPositionY + iHeightInfo), Utility.Vector2_ToInts(difficultyFont.MeasureString(
                            "--") / 2f), fScale, cColor * fAlpha, Color.Black * 1f * fAlpha, false);
                }
                #endregion
                // ======================================= //
            }

            // >>>>>>>> ==== CONTROL OPTIONS  == CONTROL OPTIONS == CONTROL OPTIONS ==== <<<<<<<<<< //
            else if (xInGameMenu.xSystemView.enSelectedCategory == InGameMenu.SystemView.Categories.Controls)
            {
                // The controls category uses a fixed box height instead of measuring fonts,
                // because its rows use a fixed 13-pixel spacing.
                int iHeight = 228;
                // cColor is still the Content-level tone at this point, as it is for the option
                // categories.
                _InGameMenu_RenderSystem_RenderBackgroundBox(fScale, fAlpha, cColor, iHeight);

                // (435, 91) is the dividing point of the first row. Key names end at this x and
                // the bindings start just to the right of it.
                Vector2 vOffset = new Vector2(435, 91);

                SpriteFont font = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Bold8Spacing1);

                Vector2 vCoordinate;
                int iHeightDiff = 13;
                Color cCurrentColor = Color.White;
                Color cOfficialColor = Color.Gray;
                // Row i reads lsKeyboardButtonsNames[i] alongside lxKeyboardButtonsToRebind[i].
                // The names list must therefore have at least as many entries as the rebind list
                // that bounds the loop.
                for (int i = 0; i < xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind.Count; i++)
                {
                    // Only the row under the cursor at the Content level is white. Every other
                    // row, and all rows outside the Content level, use gray.
                    if (xInGameMenu.xSystemView.iInContentPosition == i
                        && xInGameMenu.xSystemView.enMenuLevel == InGameMenu.SystemView.MenuLevel.Content)
                        cCurrentColor = Color.White;
                    else
                        cCurrentColor = cOfficialColor;

                    // Row i sits 13 * i pixels below the first. For example, row 3 is drawn at y
                    // 91 + 39 = 130.
                    vCoordinate = vOffset + new Vector2(0, iHeightDiff * i);

                    string sName = "";

                    string sModString = "";

                    // No modifier adds no prefix and LeftShift adds "Shift + ". Every other
                    // modifier is shown as "Ctrl + ".
                    if (xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[i].Modifier != Keys.None)
                    {
                        if (xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[i].Modifier == Keys.LeftShift)
                        {
                            sModString = "Shift + ";
                        }
                        else
                            sModString = "Ctrl + ";
                    }

                    sName += xGlobalData.xMainMenuData.lsKeyboardButtonsNames[i];

                    // The key text starts as the enum name of the main key, with underscores
                    // turned into spaces.
                    string sKey = xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[i].xModifiedKey.xMainKey.ToString();
                    sKey = sKey.Replace("_", " ");

                    // Mouse buttons replace that enum text with the result of
                    // String_ConvertFromKeyEnum using the MouseButtonAsMouseX setting.
                    if (xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[i].xModifiedKey.xMainKey.bIsMouseButton)
                        sKey = Utility.String_ConvertFromKeyEnum(xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[i].xModifiedKey.xMainKey, Utility.String_ConvertFromKeyEnum_Settings.MouseButtonAsMouseX);

                    // Key Title - BG
                    _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sName,
                        vCoordinate, Utility.Vector2_ToInts(new Vector2(FontManager.Reg7.MeasureString(sName).X, 0)),
                        1f, cCurrentColor * fAlpha, Color.Black * 0.4f, false);

                    // Key Allocation - BG
                    _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sModString + sKey,
                        vCoordinate + new Vector2(6, 0), new Vector2(), 1f, cCurrentColor * fAlpha, Color.Black * 0.4f, false);
                }

                Vector2 vPosition = new Vector2(437, 196);

                // The rebind popup is drawn after all the rows so it covers them. It appears only
                // while a button is awaiting a new key and iRebindError is 0, and its fade comes
                // from the equipment view's popup.
                if (xGlobalData.xMainMenuData.xButtonToRebind != null && xGlobalData.xMainMenuData.iRebindError == 0)
                {
                    // BG
                    _InGameMenu_RenderPopupKeyRebind_OptionsVersion(vPosition, fScale, fAlpha, xInGameMenu.xEquipmentView.xPopup.iPopupFade);
                }
            }
            #region No Category
            // Above the category level, the left info panel is pointed at the system title and
            // info text IDs. Deeper levels leave these IDs untouched here.
            if (xInGameMenu.xSystemView.enMenuLevel < InGameMenu.SystemView.MenuLevel.Category)
            {
                xInGameMenu.sLeftInfoTitleID = "InGameMenu_SystemTitle";
                xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_SystemInfo";
            }
            #endregion

            #region Category Select (Video, Audio, Game, Controls)
            // Only the exact Category level lights up the category list. At the Content level the
            // list dims while the content window stays lit.
            if (xInGameMenu.xSystemView.enMenuLevel == InGameMenu.SystemView.MenuLevel.Category)
                cColor = Color.White;
            else
                cColor = cDarkTone;

            // Like the main window, this one is centered on its point through the bounds center
            // origin.
            spriteBatch.Draw(InGameMenu.txWindow_CategorySelect, new Vector2(249, 198), null, cColor * fAlpha, 0,
                Utility.PointToVector2(InGameMenu.txWindow_CategorySelect.Bounds.Center), fScale, SpriteEffects.None, 0);

            // The title texture comes from RenderMaster.xLocalizedTextures and is drawn with a
            // top-left origin at (220, 103). Its height positions the list below.
            DerivedTexture = RenderMaster.xLocalizedTextures.txInGameMenu_Options_Options;
            spriteBatch.Draw(DerivedTexture, new Vector2(220, 103), null, cColor * fAlpha, 0,
                new Vector2(), fScale, SpriteEffects.None, 0);

            #region _InGameMenu_RenderSystemCategorySelect
            // The starting value of 10 is replaced by the measured height of the SaveAndQuit text.
            // That measured height becomes the spacing between list rows.
            int iCategoryHeightDiff = 10;
            SpriteFont nameFont = FontManager.Reg7;
            // The font choice and the measured text use the same key, so the spacing matches the
            // font that is actually chosen.
            if (CAS.TranslationExists("Menus", "InGameMenu_System_SaveAndQuit"))
                nameFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7);
            iCategoryHeightDiff = (int)nameFont.MeasureString(CAS.GetLibraryText("Menus", "InGameMenu_System_SaveAndQuit")).Y;

            // The first row's y is 103 plus half the spacing, the title height and 2. For example,
            // a spacing of 10 and a title height of 14 give 124, and the rows below follow at 134,
            // 144 and 154.
            int iCategoryPositionY = 103 + iCategoryHeightDiff / 2 + RenderMaster.xLocalizedTextures.txInGameMenu_Options_Options.GetRenderTexture().Height + 2;
            // Each call receives the category it represents along with the shared list color, so
            // it can draw the list entry itself.
            _InGameMenu_RenderSystemCategorySelect(fScale, fAlpha,
                iCategoryPositionY,
                "InGameMenu_System_GraphicsTitle", InGameMenu.SystemView.Categories.OptionsVideo, cColor);
            _InGameMenu_RenderSystemCategorySelect(fScale, fAlpha,
                iCategoryPositionY + iCategoryHeightDiff,
                "InGameMenu_System_AudioTitle", InGameMenu.SystemView.Categories.OptionsAudio, cColor);
            _InGameMenu_RenderSystemCategorySelect(fScale, fAlpha,
                iCategoryPositionY + iCategoryHeightDiff * 2,
                "InGameMenu_System_Game", InGameMenu.SystemView.Categories.OptionsGame, cColor);
            _InGameMenu_RenderSystemCategorySelect(fScale, fAlpha,
                iCategoryPositionY + iCategoryHeightDiff * 3,
                "InGameMenu_System_Controls", InGameMenu.SystemView.Categories.Controls, cColor);

            // SaveAndQuit appears for network clients, outside the RogueLike mode, or in RogueLike
            // when neither a run nor arena practice is active. This condition is the exact
            // opposite of the EndRun test below, so only one of the two entries is ever drawn.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client ||
                CAS.GameMode != StateMaster.GameModes.RogueLike || (!CAS.RogueLikeSession.bInRun && !CAS.RogueLikeSession.bInArenaPractice))
            {
                _InGameMenu_RenderSystemCategorySelect(fScale, fAlpha,
                    iCategoryPositionY + iCategoryHeightDiff * 4,
                    "InGameMenu_System_SaveAndQuit", InGameMenu.SystemView.Categories.SaveAndQuit, cColor);
            }

            // EndRun appears only for a non-client in RogueLike during a run or arena practice.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // EndRun uses slot 5, one row below slot 4 where SaveAndQuit would sit. In this
                // case slot 4 stays empty.
                if (CAS.RogueLikeSession.bInRun || CAS.RogueLikeSession.bInArenaPractice)
                    _InGameMenu_RenderSystemCategorySelect(fScale, fAlpha,
                        iCategoryPositionY + iCategoryHeightDiff * 5,
                        "InGameMenu_System_EndRun", InGameMenu.SystemView.Categories.EndRun, cColor);
            }

            // This belongs to cycling through equipped stuff
            if (xInGameMenu.iEquippedCycle > 0)
                _InGameMenu_RenderPopupCycle(fScale);
            #endregion
            #endregion
        }
        #endregion
    }
}
