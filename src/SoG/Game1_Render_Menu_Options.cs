/*
 * Draws the main-menu options screen that matches the current options level: video, audio, game or
 * keyboard rebind. If the level matches none of the four, nothing is drawn. Each branch draws a
 * content box first and then stacks rows 40 pixels apart. The row under the shared cursor index is
 * drawn white and the other rows gray, and each row shows left/right arrows and its current value,
 * read from xOptions or the main-menu data. The method only reads that state, and every colour is
 * scaled by one fade alpha so the whole screen fades as a unit. Like any SpriteBatch.Draw caller,
 * it needs the batch to have been begun already.
 */
#region USING STATEMENTS
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Windows.Forms;
using Lidgren.Network;
#endregion

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region FILE INFO
        /*****************************************************************************************
        * File: Game1_Render_Menu_Options.cs
        * Desc: The central game; contains all core loops.
        * *****/
        #endregion

        public void _Menu_Options_Render(SpriteBatch spriteBatch)
        {
            // Every colour below is multiplied by this alpha. XNA's Color * float scales all four
            // channels, so at 0 the whole screen is invisible and at 1 it is fully opaque.
            float fFade = xGlobalData.xMainMenuData.fCurrentMenuAlpha;
            // Vertical pitch between consecutive rows. The first row of a box sits 25 pixels below
            // its top, and each later row adds this value to iLine_Y.
            int iMenu_Line_Height = 40;
            // Colour for rows not under the cursor. Comparing xTextColor against this value later
            // decides which shadow colour a value's outline gets. Because the second inactive
            // colour is the same value, either one would compare equal.
            Color xMenu_InactiveColor1 = Color.Gray * 0.85f;
            Color xMenu_InactiveColor2 = xMenu_InactiveColor1;

            // Outline colours for value text: ShadowColor1 for the highlighted row and
            // ShadowColor2 for inactive rows. The fade is already applied here, so these are
            // passed on without being multiplied again.
            Color xMenu_ShadowColor1 = new Color(16, 86, 117) * fFade;
            Color xMenu_ShadowColor2 = new Color(21, 62, 81) * fFade;
            #region VIDEO MENU
            // Video screen: three rows (full screen, zoom, preload), selected by iCharCreateTop
            // values 0, 1 and 2.
            if (xGlobalData.xMainMenuData.enOptionsLevel == GlobalData.MainMenu.OptionsLevel.Video)
            {
                // Box top is 96, so the first row's iLine_Y is 96 + 25 = 121. The zoom row is then
                // at 161 and the preload row at 201.
                Rectangle xContentBox_Normal = new Rectangle(224, 96, 193, 148);
                _Menu_RenderContentBox(spriteBatch, fFade, xContentBox_Normal);

                Int32 iLine_Y;
                // Pushes each arrow pair outward by 10 pixels. The left arrows land at x 260 and
                // 269 and the right arrows at 364 and 373, around the value centred at x 321.
                Int32 iButton_X_Offset = 10;
                Color xTextColor;

                iLine_Y = xContentBox_Normal.Top + 25;

                #region         ( Fullscreen )

                // Row 0 is highlighted. The side warning is shown only while this row is under the
                // cursor and the pending menu choice is Yes.
                if (xGlobalData.xMainMenuData.iCharCreateTop == 0)
                {
                    xTextColor = Color.White;
                    if (xGlobalData.xMainMenuData.enFullScreenOption == Options.FullScreenOption.Yes)
                    {
                        Vector2 xStringSize;
                        String szStringToRender = MiscTextLibrary_GetText("Menus", "MainMenu_Options_FullScreenWarning");
                        // The warning is trimmed to fit 136 pixels of the Reg7 font, then measured
                        // so the notice can be sized to it. For a text height of 10, the box top
                        // is 121 + 13 - 5 = 129 and its height is 13, centring it on the arrow
                        // line.
                        szStringToRender = Utility.String_CutToSize(szStringToRender, 136, FontManager.Reg7);
                        xStringSize = FontManager.Reg7.MeasureString(szStringToRender);
                        // The notice box is drawn at full alpha (1.0f) and the text then goes 5
                        // pixels in and 3 pixels down inside it. Only the text colour carries
                        // fFade.
                        _Menu_RenderNotice(spriteBatch, 1.0f, new Rectangle(424, iLine_Y + 13 - (Int32)xStringSize.Y / 2, (Int32)xStringSize.X + 10, (Int32)xStringSize.Y + 3), true);
                        _RenderMaster_RenderTextWithOutline(FontManager.Reg7, szStringToRender, new Vector2(429, iLine_Y + 13 - (Int32)xStringSize.Y / 2 + 3), Vector2.Zero, 1.0f, Color.White * fFade, GlobalData.MainMenu.MainMenuOutlineBlue * 0.8f, false);
                    }
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                // The row label texture is always drawn white at the current fade, whatever the
                // selection. Its origin comes from Utility.PointToVector2 of the texture and it is
                // placed at x 321.
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_FullScreen, new Vector2(321, iLine_Y), null, Color.White * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_FullScreen), 1, SpriteEffects.None, 0);
                // Two left arrows 9 pixels apart form a double chevron. The right pair mirrors it,
                // and all four take the row's highlight colour.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(270 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(279 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(354 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(363 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                // Bold10 is the default. If a translation exists for the Yes key, the font
                // registered for the "SmallTitle" category is used instead. The same xFont is
                // reused for the preload row.
                SpriteFont xFont = FontManager.Bold10;
                if (CAS.TranslationExists("Menus", "MainMenu_Options_Yes"))
                {
                    xFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold10);
                }

                // The value shown comes from the menu-side pending choice, enFullScreenOption. The
                // zoom warning below instead tests the applied setting in xOptions.enFullScreen.
                if (xGlobalData.xMainMenuData.enFullScreenOption == Options.FullScreenOption.Yes)
                {
                    // The origin is half the measured text size converted to whole numbers. This
                    // centres the text on (321, iLine_Y + 18) without placing it at a fractional
                    // pixel position.
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_Yes"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_Yes")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }
                else if (xGlobalData.xMainMenuData.enFullScreenOption == Options.FullScreenOption.WindowedFullScreen)
                {
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_WindowFull"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_WindowFull")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }
                else
                {
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_No"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_No")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }

                #endregion

                #region         ( Zoom Option )

                // Zoom row, 40 pixels below the full-screen row.
                iLine_Y += iMenu_Line_Height;

                if (xGlobalData.xMainMenuData.iCharCreateTop == 1)
                {
                    xTextColor = Color.White;
                    // While the zoom row is selected, a warning appears whenever the applied
                    // full-screen mode is anything other than No. It uses the same 136-pixel trim
                    // and centring as the full-screen notice.
                    if (xOptions.enFullScreen != Options.FullScreenOption.No)
                    {
                        Vector2 xStringSize;
                        String szStringToRender = MiscTextLibrary_GetText("Menus", "MainMenu_Options_ZoomWarning");
                        szStringToRender = Utility.String_CutToSize(szStringToRender, 136, FontManager.Reg7);
                        xStringSize = FontManager.Reg7.MeasureString(szStringToRender);
                        _Menu_RenderNotice(spriteBatch, 1.0f, new Rectangle(424, iLine_Y + 13 - (Int32)xStringSize.Y / 2, (Int32)xStringSize.X + 10, (Int32)xStringSize.Y + 3), true);
                        // This warning's outline is translucent black rather than the blue used
                        // for the full-screen warning.
                        _RenderMaster_RenderTextWithOutline(FontManager.Reg7, szStringToRender, new Vector2(429, iLine_Y + 13 - (Int32)xStringSize.Y / 2 + 3), Vector2.Zero, 1.0f, Color.White * fFade, Color.Black * 0.3f, false);
                    }
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_Zoom, new Vector2(321, iLine_Y), null, Color.White * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_Zoom), 1, SpriteEffects.None, 0);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(270 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(279 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(354 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(363 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                // Values 1 and 2 show "1x" and "2x". Any other value, including 0 or values above
                // 3, shows "3x". These labels are fixed literals in Bold10 and are not looked up
                // in the text library.
                if (xGlobalData.xMainMenuData.iZoomOption == 1)
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Bold10, "1x", new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(FontManager.Bold10.MeasureString("1x") / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }
                else if (xGlobalData.xMainMenuData.iZoomOption == 2)
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Bold10, "2x", new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(FontManager.Bold10.MeasureString("2x") / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }
                else
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Bold10, "3x", new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(FontManager.Bold10.MeasureString("3x") / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }

                #endregion

                #region         ( Preload )

                // Preload row. It has no warning, so only its highlight colour depends on the
                // cursor.
                iLine_Y += iMenu_Line_Height;

                if (xGlobalData.xMainMenuData.iCharCreateTop == 2)
                {
                    xTextColor = Color.White;
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_Preload, new Vector2(321, iLine_Y), null, Color.White * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_Preload), 1, SpriteEffects.None, 0);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(270 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(279 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(354 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(363 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                // This repeats the Yes-key check from the full-screen row. xFont already holds the
                // result of that check, so this keeps the same font.
                if (CAS.TranslationExists("Menus", "MainMenu_Options_Yes"))
                {
                    xFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold10);
                }

                // The value is read straight from the applied option, xOptions.bUsePreload, not
                // from a pending menu copy.
                if (xOptions.bUsePreload)
                {
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_Yes"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_Yes")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }
                else
                {
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_No"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_No")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }

                #endregion
            }
            #endregion

            #region AUDIO MENU
            // Audio screen: two volume rows, selected by iCharCreateTop values 0 and 1.
            if (xGlobalData.xMainMenuData.enOptionsLevel == GlobalData.MainMenu.OptionsLevel.Audio)
            {
                // Box top is 117, so sound volume sits at iLine_Y 142 and music volume at 182.
                Rectangle xContentBox_Normal = new Rectangle(224, 117, 193, 107);
                _Menu_RenderContentBox(spriteBatch, fFade, xContentBox_Normal);

                Int32 iLine_Y;
                // The marker colour takes its green channel from iSaveFileIteration. The Two copy
                // keeps the full colour so each row can restore it, and Dim is the same colour at
                // 80%.
                Color xOutlineColorOne = new Color(147, iSaveFileIteration, 32);
                Color xOutlineColorTwo = xOutlineColorOne;
                Color xOutlineColorDim = xOutlineColorOne * 0.8f;
                Color xTextColor;

                iLine_Y = xContentBox_Normal.Top + 25;

                #region         ( Sound Volume )

                if (xGlobalData.xMainMenuData.iCharCreateTop == 0)
                {
                    xTextColor = Color.White;
                    // Copying back from xOutlineColorTwo for the highlighted row undoes any
                    // dimming left over from a previous row.
                    xOutlineColorOne = xOutlineColorTwo;
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                    xOutlineColorOne = xOutlineColorDim;
                }

                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_SoundVolume, new Vector2(321, iLine_Y), null, Color.White * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_SoundVolume), 1, SpriteEffects.None, 0);

                // The fill width is 88 pixels times the volume, truncated. At volume 0.5 that
                // gives 44; at 0 it gives 0, and the bar is empty apart from the marker.
                Int32 iWidth = (Int32)(88 * xOptions.fSoundVolume);

                // The source rectangle crops the fill texture to iWidth by 6 pixels, so only the
                // filled part of the bar is drawn, starting at x 277.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txOptions_VolumebarFill, new Vector2(277, iLine_Y + 13), new Rectangle?(new Rectangle(0, 0, iWidth, 6)), xTextColor * fFade);
                // A 1-pixel-wide, 6-pixel-tall marker tinted with the outline colour at x 276 +
                // iWidth. At volume 0.5 it sits at x 320; at 0 it sits at x 276.
                spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(276 + iWidth, iLine_Y + 13), new Rectangle?(new Rectangle(0, 0, 1, 6)), xOutlineColorOne * fFade);
                // The bar frame is drawn after the fill and the marker, 4 pixels left of and 3
                // pixels above the fill's origin.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txOptions_Volumebar, new Vector2(273, iLine_Y + 13 - 3), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                #endregion

                #region         ( Music Volume )

                // Music volume row. It repeats the sound row's layout 40 pixels lower.
                iLine_Y += iMenu_Line_Height;

                if (xGlobalData.xMainMenuData.iCharCreateTop == 1)
                {
                    xTextColor = Color.White;
                    xOutlineColorOne = xOutlineColorTwo;
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                    xOutlineColorOne = xOutlineColorDim;
                }

                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_MusicVolume, new Vector2(321, iLine_Y), null, Color.White * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_MusicVolume), 1, SpriteEffects.None, 0);

                // iWidth is reused for the music volume with the same scaling of 88 pixels per
                // full unit.
                iWidth = (Int32)(88 * xOptions.fMusicVolume);

                spriteBatch.Draw(xGlobalData.xMainMenuData.txOptions_VolumebarFill, new Vector2(277, iLine_Y + 13), new Rectangle?(new Rectangle(0, 0, iWidth, 6)), xTextColor * fFade);
                spriteBatch.Draw(RenderMaster.txNoTex, new Vector2(276 + iWidth, iLine_Y + 13), new Rectangle?(new Rectangle(0, 0, 1, 6)), xOutlineColorOne * fFade);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txOptions_Volumebar, new Vector2(273, iLine_Y + 13 - 3), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                #endregion
            }
            #endregion

            #region OTHER MENU
            // Game screen: HP bars, damage numbers, dialogue speed, network type, key config and
            // language. It is driven by iCharCreateTop values 0 to 7, where the HP bar block uses
            // two of them.
            if (xGlobalData.xMainMenuData.enOptionsLevel == GlobalData.MainMenu.OptionsLevel.Game)
            {
                // Box top is 26, so the HP bar header sits at 51 and its value line at 69. The
                // damage numbers, dialogue speed, network, key config and language rows then
                // follow at 109, 149, 189, 229 and 269.
                Rectangle xContentBox_Normal = new Rectangle(224, 26, 193, 288);
                _Menu_RenderContentBox(spriteBatch, fFade, xContentBox_Normal);

                Int32 iLine_Y;
                Int32 iButton_X_Offset = 10;
                Color xTextColor;
                SpriteFont xFont;
                iLine_Y = xContentBox_Normal.Top + 25;

                #region         ( HPBar )

                // This font is chosen before the width pass so the value strings are measured in
                // the same font the enemy HP bar value will use.
                xFont = FontManager.Bold10;
                if (CAS.TranslationExists("Menus", "MainMenu_Options_HPBars_OnHit"))
                {
                    xFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold10);
                }

                // Find the widest texture + the widest text string.
                Int32 iSpecificWidth = 86;
                // Finds the widest of the three HP bar category textures. Each width is halved
                // with integer division and then has 4 added; a 200-pixel texture contributes 104.
                // The result never drops below the floor of 86.
                for (Int32 iCalc = 0; iCalc < 3; iCalc++)
                {
                    Texture2D txOption = RenderMaster.xLocalizedTextures.txMainMenu_Options_Enemies;
                    if (iCalc == 1)
                    {
                        txOption = CAS.LocTextures.txInGameMenu_Options_HPBars_Allies.GetRenderTexture();
                    }
                    else if (iCalc == 2)
                    {
                        txOption = CAS.LocTextures.txInGameMenu_Options_HPBars_Self.GetRenderTexture();
                    }

                    Single sWidth = txOption.Width / 2 + 4;
                    if (sWidth > iSpecificWidth)
                    {
                        iSpecificWidth = (Int32)sWidth;
                    }
                }

                // Every value string that can appear on the HP bar, damage numbers and dialogue
                // speed rows is measured, plus 4 pixels. The Hard key is measured here even though
                // this method never draws it.
                List<String> lsLocList = new List<String> { "MainMenu_Options_DamageNumbers_Off", "MainMenu_Options_HPBars_OnHit", "MainMenu_Options_HPBars_Always", "MainMenu_Options_DamageNumbers_Minimalist", "MainMenu_Options_DamageNumbers_Classic", "MainMenu_Options_DamageNumbers_Default", "MainMenu_Options_Instant", "MainMenu_Options_Normal", "MainMenu_Options_Slow", "MainMenu_Options_Hard" };
                foreach (String szLocKey in lsLocList)
                {
                    Single sWidth = xFont.MeasureString(CAS.GetLibraryText("Menus", szLocKey)).X + 4;
                    if (sWidth > iSpecificWidth)
                    {
                        iSpecificWidth = (Int32)sWidth;
                    }
                }

                // Adapt padding to fit textures and strings more snugly.
                iButton_X_Offset = (iSpecificWidth - 66) / 2;

                // The offset (iSpecificWidth - 66) / 2 gives 10 at the floor of 86, matching the
                // video screen. A widest entry of 110 gives 22, putting the arrows at 248/257 and
                // 376/385. That widened offset carries into every later row of this screen.
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_HPBar, new Vector2(321, iLine_Y), null, Color.White * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_HPBar), 1, SpriteEffects.None, 0);
                // The category and value line sits 18 pixels under the HP bar header instead of a
                // full 40-pixel row.
                iLine_Y += 18;

                // The category name stays lit for cursor values 0 and 1, so it reads as part of
                // both the selector and the value row below it.
                if (xGlobalData.xMainMenuData.iCharCreateTop <= 1)
                {
                    xTextColor = Color.White;
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                // iOptionsHPBarSelection 0 shows the Enemies texture and 1 shows Allies. Any other
                // value shows You.
                if (xGlobalData.xMainMenuData.iOptionsHPBarSelection == 0)
                {
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_Enemies, new Vector2(321, iLine_Y), null, xTextColor * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_Enemies), 1, SpriteEffects.None, 0);
                }
                else if (xGlobalData.xMainMenuData.iOptionsHPBarSelection == 1)
                {
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_Allies, new Vector2(321, iLine_Y), null, xTextColor * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_Allies), 1, SpriteEffects.None, 0);
                }
                else
                {
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_You, new Vector2(321, iLine_Y), null, xTextColor * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_You), 1, SpriteEffects.None, 0);
                }

                // Single arrows flank the category name, 6 pixels above the line. Since they use
                // the widened offset, they line up with the outer double arrows.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(279 - iButton_X_Offset, (iLine_Y - 6)), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(354 + iButton_X_Offset, (iLine_Y - 6)), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                // The value arrows and value text are lit only for cursor value 1. The category
                // arrows above also stay lit for value 0.
                if (xGlobalData.xMainMenuData.iCharCreateTop == 1)
                {
                    xTextColor = Color.White;
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(270 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(279 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(354 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(363 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                // Which setting is shown depends on the selected category: enemy, ally or player
                // bars.
                if (xGlobalData.xMainMenuData.iOptionsHPBarSelection == 0)
                {
                    if (CAS.TranslationExists("Menus", "MainMenu_Options_HPBars_OnHit"))
                    {
                        xFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold10);
                    }
                    // For enemy bars, 1 shows the Off text, 2 shows On Hit and any other value
                    // shows Always. The Off label is borrowed from the damage-numbers text key.
                    if (xOptions.byEnemyBars == 1)
                    {
                        _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Off"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Off")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                    }
                    else if (xOptions.byEnemyBars == 2)
                    {
                        _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_OnHit"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_OnHit")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                    }
                    else
                    {
                        _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_Always"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_Always")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                    }
                }
                else if (xGlobalData.xMainMenuData.iOptionsHPBarSelection == 1)
                {
                    // For allies the font is reset to Bold10 and re-chosen from the Low HP key.
                    // The Enemies branch, by contrast, keeps the font picked from the On Hit key.
                    xFont = FontManager.Bold10;
                    if (CAS.TranslationExists("Menus", "MainMenu_Options_HPBars_LowHP"))
                    {
                        xFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold10);
                    }
                    // For ally bars, 0 shows Off, 1 shows Low HP and any other value shows Always.
                    if (xOptions.byAllyBars == 0)
                    {
                        _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Off"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Off")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                    }
                    else if (xOptions.byAllyBars == 1)
                    {
                        _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_LowHP"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_LowHP")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                    }
                    else
                    {
                        _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_Always"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_Always")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                    }
                }
                else
                {
                    xFont = FontManager.Bold10;
                    if (CAS.TranslationExists("Menus", "MainMenu_Options_HPBars_LowHP"))
                    {
                        xFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold10);
                    }
                    // Player bars use the same mapping as ally bars: 0 shows Off, 1 shows Low HP
                    // and anything else shows Always.
                    if (xOptions.byPlayerBars == 0)
                    {
                        _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Off"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Off")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                    }
                    else if (xOptions.byPlayerBars == 1)
                    {
                        _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_LowHP"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_LowHP")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                    }
                    else
                    {
                        _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_Always"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_HPBars_Always")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                    }
                }

                #endregion

                #region         ( Damage Numbers )

                // Damage numbers row, highlighted for cursor value 2.
                iLine_Y += iMenu_Line_Height;
                if (xGlobalData.xMainMenuData.iCharCreateTop == 2)
                {
                    xTextColor = Color.White;
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_DamageNumbers, new Vector2(321, iLine_Y), null, Color.White * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_DamageNumbers), 1, SpriteEffects.None, 0);

                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(270 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(279 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(354 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(363 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                xFont = FontManager.Bold10;
                if (CAS.TranslationExists("Menus", "MainMenu_Options_DamageNumbers_Classic"))
                {
                    xFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold10);
                }

                // 0 shows Default, 1 Classic and 2 Minimalist. Any other value falls through to
                // Off.
                if (xOptions.byDamageNumbers == 0)
                {
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Default"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Default")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }
                else if (xOptions.byDamageNumbers == 1)
                {
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Classic"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Classic")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }
                else if (xOptions.byDamageNumbers == 2)
                {
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Minimalist"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Minimalist")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }
                else
                {
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Off"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_DamageNumbers_Off")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }

                #endregion

                #region         ( Dialogue Speed )

                // Dialogue speed row, highlighted for cursor value 3.
                iLine_Y += iMenu_Line_Height;
                if (xGlobalData.xMainMenuData.iCharCreateTop == 3)
                {
                    xTextColor = Color.White;
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_MessageSpeed, new Vector2(321, iLine_Y), null, Color.White * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_MessageSpeed), 1, SpriteEffects.None, 0);

                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(270 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(279 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(354 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(363 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                xFont = FontManager.Bold10;
                if (CAS.TranslationExists("Menus", "MainMenu_Options_Slow"))
                {
                    xFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold10);
                }

                // iMessageDelay 0 shows Slow and 1 Normal. Any other value shows Instant.
                if (xOptions.iMessageDelay == 0)
                {
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_Slow"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_Slow")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }
                else if (xOptions.iMessageDelay == 1)
                {
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_Normal"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_Normal")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }
                else
                {
                    _RenderMaster_RenderTextWithOutline(xFont, CAS.GetLibraryText("Menus", "MainMenu_Options_Instant"), new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(xFont.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_Instant")) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }

                #endregion

                #region         ( Network Datatype )

                // Network type row, highlighted for cursor value 4.
                iLine_Y += iMenu_Line_Height;
                if (xGlobalData.xMainMenuData.iCharCreateTop == 4)
                {
                    xTextColor = Color.White;
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_NetworkType, new Vector2(321, iLine_Y), null, Color.White * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_NetworkType), 1, SpriteEffects.None, 0);

                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(270 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(279 - iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(354 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(363 + iButton_X_Offset, iLine_Y + 13), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                // Only the Steam and Lidgren network types produce value text; any other value
                // leaves the row with just its arrows. The labels are fixed literals, not
                // text-library lookups.
                if (enNetworkType == NetworkType.Steam)
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Bold10, "Steam", new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(FontManager.Bold10.MeasureString("Steam") / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }
                else if (enNetworkType == NetworkType.Lidgren)
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Bold10, "IP", new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(FontManager.Bold10.MeasureString("IP") / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);
                }

                #endregion

                #region         ( Key Config )

                // Key config row. It has no arrows because it opens the rebind screen rather than
                // cycling values.
                iLine_Y += iMenu_Line_Height;
                // The label is lit for cursor values 5 and 6. Value 6 lights only this label,
                // since no other element in this method reacts to it.
                if (xGlobalData.xMainMenuData.iCharCreateTop == 5 || xGlobalData.xMainMenuData.iCharCreateTop == 6)
                {
                    xTextColor = Color.White;
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_KeyConfig, new Vector2(321, iLine_Y), null, Color.White * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_KeyConfig), 1, SpriteEffects.None, 0);

                // The keyboard icon is lit only for value 5, so values 5 and 6 can be told apart
                // on screen.
                if (xGlobalData.xMainMenuData.iCharCreateTop == 5)
                {
                    xTextColor = Color.White;
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                // The keyboard icon is drawn at x 288, 11 pixels below the row's label.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txOptions_Keyboard, new Vector2(288, iLine_Y + 11), null, xTextColor * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                #endregion

                #region         ( Language )

                // Language row, last on the game screen at iLine_Y 269.
                iLine_Y += iMenu_Line_Height;

                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Options_Language, new Vector2(321, iLine_Y), null, Color.White * fFade, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Options_Language), 1, SpriteEffects.None, 0);

                // The language warning is trimmed to 200 pixels rather than 136. Its box is
                // shifted 5 pixels further down than the other notices.
                if (xGlobalData.xMainMenuData.iCharCreateTop == 7)
                {
                    xTextColor = Color.White;
                    Vector2 xStringSize;
                    String szStringToRender = MiscTextLibrary_GetText("Menus", "MainMenu_Options_LanguageWarning");
                    szStringToRender = Utility.String_CutToSize(szStringToRender, 200, FontManager.Reg7);
                    xStringSize = FontManager.Reg7.MeasureString(szStringToRender);
                    _Menu_RenderNotice(spriteBatch, 1.0f, new Rectangle(424, iLine_Y + 13 + 5 - (Int32)xStringSize.Y / 2, (Int32)xStringSize.X + 10, (Int32)xStringSize.Y + 3), true);
                    _RenderMaster_RenderTextWithOutline(FontManager.Reg7, szStringToRender, new Vector2(429, iLine_Y + 13 + 5f + 3f - (Int32)xStringSize.Y / 2), Vector2.Zero, 1.0f, Color.White * fFade, GlobalData.MainMenu.MainMenuOutlineBlue * 0.8f, false);
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                String szLanguageName;
                // An index equal to the list count selects an extra "browse translations" entry,
                // shown in angle brackets. Other indices must lie within the list, and they
                // display the entry's English display name.
                if (xGlobalData.xMainMenuData.iLanguageIndex == lxOverridableDialogues_List.Count)
                {
                    szLanguageName = "<" + CAS.GetLibraryText("Menus", "MainMenu_Options_BrowseTranslations") + ">";
                }
                else
                {
                    szLanguageName = lxOverridableDialogues_List[xGlobalData.xMainMenuData.iLanguageIndex].sDisplayNameEnglish;
                }
                _RenderMaster_RenderTextWithOutline(FontManager.Bold10, szLanguageName, new Vector2(321, iLine_Y + 18), Utility.Vector2_ToInts(FontManager.Bold10.MeasureString(szLanguageName) / 2), 1, xTextColor * fFade, xTextColor != xMenu_InactiveColor1 ? xMenu_ShadowColor1 : xMenu_ShadowColor2, false);

                #endregion
            }
            #endregion

            #region CONTROLS MENU - KEYBOARD REBIND

            // Keyboard rebind screen. It lists one line per rebindable action, and the cursor
            // index iCreateNewChar runs from 0 up to the list count, which is Back.
            if (xGlobalData.xMainMenuData.enOptionsLevel == GlobalData.MainMenu.OptionsLevel.KeyboardRebind)
            {
                // Render controls list.
                Rectangle xContentBox_Controls = new Rectangle(224, 10, 193, 322);
                _Menu_RenderContentBox(spriteBatch, fFade, xContentBox_Controls);
                // The key config header and keyboard icon are fixed decorations at full white with
                // no highlight state.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txOptions_KeyConfig, new Vector2(278, 28), null, Color.White * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txOptions_Keyboard, new Vector2(289, 43), null, Color.White * fFade, 0f, Vector2.Zero, 1, SpriteEffects.None, 0f);

                Vector2 xIconTL = new Vector2(320, 60);
                Int32 iOffPerLine = 13;
                Color xInactiveTextColor = Color.Gray;
                Color xTextColor;

                for (Int32 iButtonLine = 0; iButtonLine < xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind.Count; iButtonLine++)
                {
                    if (xGlobalData.xMainMenuData.iCreateNewChar == iButtonLine)
                    {
                        xTextColor = Color.White;
                    }
                    else
                    {
                        xTextColor = xInactiveTextColor;
                    }

                    String szStringAction = "", szStringModifier = "";
                    // A LeftShift modifier is shown as "Shift + ". Any other modifier except None
                    // is shown as "Ctrl + ".
                    if (xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[iButtonLine].Modifier != Keys.None)
                    {
                        if (xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[iButtonLine].Modifier == Keys.LeftShift)
                        { szStringModifier = "Shift + "; }
                        else
                        { szStringModifier = "Ctrl + "; }
                    }

                    // Action names come from a parallel list indexed by the same line number. It
                    // must therefore hold at least as many entries as the rebind list.
                    szStringAction += xGlobalData.xMainMenuData.lsKeyboardButtonsNames[iButtonLine];

                    // The key's ToString text has its underscores turned into spaces. Mouse
                    // buttons are then re-rendered through Utility so they read as a mouse button
                    // label.
                    String szStringKey = xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[iButtonLine].xModifiedKey.xMainKey.ToString();
                    szStringKey = szStringKey.Replace("_", " ");

                    // Special string for rendering LButton/RButton as Mouse x
                    if (xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[iButtonLine].xModifiedKey.xMainKey.bIsMouseButton)
                    { szStringKey = Utility.String_ConvertFromKeyEnum(xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[iButtonLine].xModifiedKey.xMainKey, Utility.String_ConvertFromKeyEnum_Settings.MouseButtonAsMouseX); }


                    // Using the measured width as the origin right-aligns the action name so it
                    // ends at x 320. The modifier and key text start 6 pixels to the right, at x
                    // 326.
                    _RenderMaster_RenderTextWithOutline(FontManager.Reg7, szStringAction, xIconTL + new Vector2(0, iOffPerLine * iButtonLine), Utility.Vector2_ToInts(new Vector2(FontManager.Reg7.MeasureString(szStringAction).X, 0)), 1.0f, xTextColor * fFade, Color.Black * 0.4f, false);
                    _RenderMaster_RenderTextWithOutline(FontManager.Reg7, szStringModifier + szStringKey, xIconTL + new Vector2(6, iOffPerLine * iButtonLine), Vector2.Zero, 1.0f, xTextColor * fFade, Color.Black * 0.4f, false);

                    // The prompt appears only on the line whose entry is the one currently being
                    // rebound, compared with ==.
                    if (xGlobalData.xMainMenuData.xButtonToRebind == xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind[iButtonLine])
                    {
                        // An iRebindError of 0 shows the live "press new key" prompt. Any other
                        // value shows the reserved-key notice instead.
                        if (xGlobalData.xMainMenuData.iRebindError == 0)
                        {
                            String szStringActivation = "Press new key";

                            // The modifier is polled from menu input each frame, so the prompt
                            // changes while Control or Shift is held. Left Control wins if both
                            // are down.
                            if (xInput_Menu.KeyDown(Keys.LeftControl))
                            {
                                szStringActivation = "Ctrl + ";
                            }
                            else if (xInput_Menu.KeyDown(Keys.LeftShift))
                            {
                                szStringActivation = "Shift + ";
                            }


                            Rectangle xButtonBox1 = new Rectangle(425, 55 + iOffPerLine * iButtonLine, 75, 22);
                            _Menu_RenderNotice(spriteBatch, 1.0f, xButtonBox1, true);
                            _RenderMaster_RenderTextWithOutline(FontManager.Reg7, szStringActivation, new Vector2(429, 59 + iOffPerLine * iButtonLine), Vector2.Zero, 1.0f, Color.White * fFade, Color.Black * 0.3f, false);

                            string szStringNote = CAS.GetLibraryText("Menus", "InGameMenu_KeyRebind_ShiftCtrl");
                            SpriteFont xFont = FontManager.Reg7;
                            // The hint uses the "InMenuDescription" category font when a
                            // translation exists, and otherwise Reg7. It is trimmed to 120 pixels.
                            if (CAS.TranslationExists("Menus", "InGameMenu_KeyRebind_ShiftCtrl"))
                            {
                                xFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                            }
                            string szString = Utility.String_CutToSize(szStringNote, 120, xFont);
                            Vector2 xStringSize = Utility.Vector2_ToInts(xFont.MeasureString(szString));
                            Int32 iStringWidth = (Int32)FontManager.Reg7.MeasureString(szStringActivation).X;
                            iStringWidth = 75;
                            // The hint box starts at x 425 + 75 + 10 = 510. It is centred
                            // vertically on the prompt box's midline (top + 11), with 3 pixels of
                            // horizontal and 2 of vertical padding.
                            Rectangle xButtonBox2 = new Rectangle(425 + iStringWidth + 10, 55 + iOffPerLine * iButtonLine + 11 - (Int32)xStringSize.Y / 2 - 2, (Int32)xStringSize.X + 6, (Int32)xStringSize.Y + 4);
                            _Menu_RenderNotice(spriteBatch, 1.0f, xButtonBox2, false);
                            _RenderMaster_RenderTextWithOutline(xFont, szString, new Vector2(xButtonBox2.X + 3, xButtonBox2.Y + 2), Vector2.Zero, 1.0f, Color.White * fFade, Color.Black * 0.3f, false);
                        }
                        else
                        {
                            // The reserved-key notice replaces both the prompt and the hint. It
                            // uses a wider 90-pixel box with the same vertical placement.
                            _Menu_RenderNotice(spriteBatch, 1.0f, new Rectangle(425, 55 + iOffPerLine * iButtonLine, 90, 22), true);
                            _RenderMaster_RenderTextWithOutline(FontManager.Reg7, "Key is reserved!", new Vector2(429, 59 + iOffPerLine * iButtonLine), Vector2.Zero, 1.0f, Color.White * fFade, Color.Black * 0.3f, false);
                        }
                    }
                }

                // Back is lit when the cursor sits one past the last rebind line, that is, when it
                // equals the list count.
                if (xGlobalData.xMainMenuData.iCreateNewChar == xGlobalData.xMainMenuData.lxKeyboardButtonsToRebind.Count)
                {
                    xTextColor = Color.White;
                }
                else
                {
                    xTextColor = xMenu_InactiveColor1;
                }

                // The Back button is drawn at a fixed position below the list, independent of how
                // many lines the list has.
                _Menu_RenderButton(spriteBatch, new Vector2(323, 295), xTextColor * fFade, RenderMaster.xLocalizedTextures.txMainMenu_Back);
            }

            #endregion
        }
    }
}
