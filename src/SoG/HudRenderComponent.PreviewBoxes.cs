/*
 * Draws three kinds of HUD boxes with a SpriteBatch: an equipment comparison preview, a fixed-size
 * QuickLevel box and a score drawn from digit textures. Render_Preview and Render_QuickLevelBox
 * share one layout. They draw a three-slice background (top, stretched middle, bottom) centred on
 * a top-middle point, draw their content relative to that point, and then draw a control prompt
 * just below the middle slice. Both return the middle slice's height so callers can place further
 * elements under the box. Textures come from static fields on ShopMenu and InGameMenu, fonts from
 * FontManager, and the input mode and key names from Program.game. As with any SpriteBatch
 * drawing, Begin must already have been called.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class HudRenderComponent : RenderComponent
    {
        #region Hud Box Renders

        /// <summary>
        /// Returns background_miny, the pixel height of the stretched middle slice, which grows
        /// with the number of stat change lines. With 3 lines and bPreviewOnly false it starts at 3
        /// * 12 + 42 = 78. The same value also places the prompt and the bottom slice.
        /// </summary>
        public int Render_Preview(SpriteBatch spriteBatch, Inventory.PreviewPair xPreviewPair, float fScale, float fAlpha, Vector2 v2CategoryTopMid, bool bDrawBackgroundBox, string sSwitchCommand, bool bRenderAsEquipped, bool bPreviewOnly = false)
        {
            Color c = Color.White;

            //Background goes with [+]/[=] stats to display
            int background_miny = xPreviewPair.lxStatChanges.Count * 12 + 42;

            // A preview-only box draws no prompt line, so it is 13 pixels shorter: 3 lines give 65
            // instead of 78.
            if (bPreviewOnly)
                background_miny -= 13;

            // Stat change lines past the equip stats count are rendered in the InMenuDescription
            // font, which can be taller than 12. The unbraced outer if governs only the inner if,
            // so this adjustment needs both conditions. Each extra line adds the measured height
            // of the special-effect label minus 12. For example, if the label measures 14 and
            // there are 2 extra lines, the box grows by 2 * 2 + 2 = 6.
            if(xPreviewPair.lxStatChanges.Count > xPreviewPair.lxEquipStats.Count)
                if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                {
                    SpriteFont font = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                    //12 corresponds to the adjustment in RenderString for fonts, and 2 is the standard spacing
                    //One "hidden" subtraction is there is one stat where one stat is replaced with the special effect.
                    int InDescriptionAdjust = -12 + (int)font.MeasureString(CAS.GetLibraryText("Menus", "InGameMenu_LeftInfo_SpecialEffect")).Y;
                    background_miny += InDescriptionAdjust * (xPreviewPair.lxStatChanges.Count - xPreviewPair.lxEquipStats.Count);
                    background_miny += 2;
                }

            // Callers can skip the box and still get the same content and returned height.
            if (bDrawBackgroundBox)
            {
                // The origin x of 51 centres the 101-pixel-wide slices on v2CategoryTopMid.
                // Origins are in source pixels, so each offset is multiplied by fScale along with
                // the texture.
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewTop, v2CategoryTopMid, null, c * fAlpha, 0f, new Vector2(51f, 0f), fScale, SpriteEffects.None, 0f);
                // The source rectangle cuts the middle texture to 101 by background_miny. The
                // negative origin y pushes the slice 15 pixels below the top.
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewMid, v2CategoryTopMid, new Rectangle(0, 0, 101, background_miny), c * fAlpha, 0f, new Vector2(51, -15), fScale, SpriteEffects.None, 0f);
                // An origin y of -15 - background_miny puts the bottom slice directly under the
                // stretched middle. Changing the middle height without changing this leaves a gap
                // or an overlap.
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewBot, v2CategoryTopMid, null, c * fAlpha, 0f, new Vector2(51f, -15 - background_miny), fScale, SpriteEffects.None, 0f);
            }

            // The left frame, at (-26, 29), holds the currently equipped item. Its origin is the
            // texture's Bounds.Center, so the frame is centred on that point.
            spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2CategoryTopMid + new Vector2(-26,29), null, c * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
            // With nothing equipped, the frame is drawn empty. The selected item below has no such
            // check and must be non-null.
            if (xPreviewPair.xEquippedItem != null)
            {
                spriteBatch.Draw(xPreviewPair.xEquippedItem.txDisplayImage, v2CategoryTopMid + new Vector2(-26, 29), null, c * fAlpha, 0f, Utility.PointToVector2(xPreviewPair.xEquippedItem.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
                // The hand indicator's origin is zero, so its top-left corner sits 8 pixels right
                // of and below the slot centre. The one-handed check comes first, so an item in
                // both categories gets the 1H mark.
                if (xPreviewPair.xEquippedItem.lenCategory.Contains(ItemCodex.ItemCategories.OneHandedWeapon))
                    spriteBatch.Draw(InGameMenu.tx1HIndicator, v2CategoryTopMid + new Vector2(-26, 29) + new Vector2(8, 8), null, c * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                else if (xPreviewPair.xEquippedItem.lenCategory.Contains(ItemCodex.ItemCategories.TwoHandedWeapon))
                    spriteBatch.Draw(InGameMenu.tx2HIndicator, v2CategoryTopMid + new Vector2(-26, 29) + new Vector2(8, 8), null, c * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            }

            // The right frame, at (26, 29), mirrors the left one and shows the item being
            // considered.
            spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2CategoryTopMid + new Vector2(26, 29), null, c * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);

            spriteBatch.Draw(xPreviewPair.xSelectedItem.txDisplayImage, v2CategoryTopMid + new Vector2(26, 29), null, c * fAlpha, 0f, Utility.PointToVector2(xPreviewPair.xSelectedItem.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
            if (xPreviewPair.xSelectedItem.lenCategory.Contains(ItemCodex.ItemCategories.OneHandedWeapon))
                spriteBatch.Draw(InGameMenu.tx1HIndicator, v2CategoryTopMid + new Vector2(26, 29) + new Vector2(8, 8), null, c * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            else if (xPreviewPair.xSelectedItem.lenCategory.Contains(ItemCodex.ItemCategories.TwoHandedWeapon))
                spriteBatch.Draw(InGameMenu.tx2HIndicator, v2CategoryTopMid + new Vector2(26, 29) + new Vector2(8, 8), null, c * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

            // The arrow sits at x 0, midway between the two frames at -26 and 26.
            spriteBatch.Draw(ShopMenu.txShopMenuPreviewArrow, v2CategoryTopMid + new Vector2(0, 29), null, c * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txShopMenuPreviewArrow.Bounds.Center), fScale, SpriteEffects.None, 0f);

            //Offsets for strings
            int iHeightOffset = 0;

            // Line i is drawn at y 44 + 12 * i plus iHeightOffset. That sum carries the extra
            // height of earlier lines, so taller description-font lines push the later lines down.
            for (int i = 0; i < xPreviewPair.lxStatChanges.Count; i++)
            {
                SpriteFont font = FontManager.Reg7;

                // The first lxEquipStats.Count lines use Reg7. Later lines use the description
                // font when that category is loaded.
                if (i >= xPreviewPair.lxEquipStats.Count)
                    if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                        font = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                Program.game._RenderMaster_RenderTextWithOutline(font, xPreviewPair.lxStatChanges[i].sString,
                    v2CategoryTopMid + new Vector2(-40, 44 + 12 * i + iHeightOffset),
                    Vector2.Zero, fScale, xPreviewPair.lxStatChanges[i].cColor * fAlpha,
                    Color.Black * 0.7f * fAlpha, false);

                // Every line, including Reg7 lines, adds its measured height minus 12 to the
                // running offset. A line measuring exactly 12 adds nothing.
                if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                {
                    //12 corresponds to the adjustment in RenderString for fonts, and 2 is the standard spacing
                    int InDescriptionAdjust = -12 + (int)font.MeasureString(xPreviewPair.lxStatChanges[i].sString).Y;
                    iHeightOffset += InDescriptionAdjust;
                }
            }

            // The prompt row starts 4 pixels below the middle slice height and 3 pixels right of
            // centre. Text is right-aligned to end left of that point, and key art starts at it.
            if (!bPreviewOnly)
            {
                //Item equipping command
                if (bRenderAsEquipped)
                {
                    // The "equipped" notice is centred by shifting it left by half its measured
                    // width.
                    Vector2 v2LocationToPrint = v2CategoryTopMid + new Vector2(3, background_miny + 4);
                    string s = CAS.GetLibraryText("NoticesAndTips", "QuickEquipEquipped");
                    int width = (int)InGameMenu.fontItemSorting.MeasureString(s).X;

                    Program.game._RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, s,
                        v2LocationToPrint - new Vector2(width / 2f, 0), Vector2.Zero,
                        1, Color.LightGreen * fAlpha, Color.Black * fAlpha * 0.7f, false);
                }
                else
                {
                    //Keyboard
                    if (Program.game.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
                    {
                        // The key name comes from the menu R1 binding's ToString. Its Reg7 width
                        // sizes the key cap drawn around it.
                        string s = Program.game.xInput_Menu.R1.ToString();
                        float fYWidth = FontManager.Reg7.MeasureString(s).X;

                        int width = (int)InGameMenu.fontItemSorting.MeasureString(sSwitchCommand).X;

                        Vector2 v2LocationToPrint = v2CategoryTopMid + new Vector2(3, background_miny + 4);

                        //Draw the key selection
                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyLeft, v2LocationToPrint + new Vector2(0, 1), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                        // The key cap is a left piece, a middle piece cropped to the text width
                        // plus 2, and a right piece at 6 plus that width. Wider key names
                        // therefore produce wider caps.
                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyMid, v2LocationToPrint + new Vector2(4, 1), new Rectangle(0, 0, (int)fYWidth + 2, 14), Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                        // The offset of 6 is the middle piece's start at 4 plus its extra 2
                        // pixels, so the right cap closes exactly after the middle.
                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyRight, v2LocationToPrint + new Vector2(6 + fYWidth, 1), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                        //Draw the key itself
                        spriteBatch.DrawString(FontManager.Reg7, s, v2LocationToPrint + new Vector2(5, 0), Color.Black * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                        //Draw the actual text
                        Program.game._RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, sSwitchCommand,
                            v2LocationToPrint - new Vector2(3 + width, 0), Vector2.Zero,
                            1, Color.White * fAlpha, Color.Black * fAlpha * 0.7f, false);
                    }
                    else if (Program.game.xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
                    {
                        // The gamepad branch shows a single RB button texture instead of a built
                        // key cap. The keyboard branch checks xInput_Game and this one checks
                        // xInput_Menu; any other control mode draws no prompt.
                        Texture2D tx = null;

                        tx = InGameMenu.txWindow_HelpBarBot_Xbox_RB;

                        int width = (int)InGameMenu.fontItemSorting.MeasureString(sSwitchCommand).X;

                        // Same prompt position as the keyboard branch, so the command text lines
                        // up in both modes.
                        Vector2 v2LocationToPrint = v2CategoryTopMid + new Vector2(3, background_miny + 4);

                        //Draw the key selection
                        spriteBatch.Draw(tx, v2LocationToPrint + new Vector2(0, 2), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                        //Draw the actual text
                        Program.game._RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, sSwitchCommand,
                            v2LocationToPrint - new Vector2(3 + width, 0), Vector2.Zero,
                            1, Color.White * fAlpha, Color.Black * fAlpha * 0.7f, false);
                    }
                }
            }

            // The height is returned whether or not the background was drawn.
            return background_miny;
        }

        /// <summary>
        /// Builds the same box frame and prompt as Render_Preview, but with a fixed middle height
        /// of 20. Its top slice has no text, and a centred QuickLevel title replaces the item
        /// content. It always returns 20.
        /// </summary>
        public int Render_QuickLevelBox(SpriteBatch spriteBatch, float fScale, float fAlpha, Vector2 v2CategoryTopMid, bool bDrawBackgroundBox, string sSwitchCommand)
        {
            Color c = Color.White;

            // With 20, the bottom slice sits at -35 and the prompt row at 24 below the top middle.
            int background_miny = 20;

            if (bDrawBackgroundBox)
            {
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewTop_NoText, v2CategoryTopMid, null, c * fAlpha, 0f, new Vector2(51f, 0f), fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewMid, v2CategoryTopMid, new Rectangle(0, 0, 101, background_miny), c * fAlpha, 0f, new Vector2(51, -15), fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewBot, v2CategoryTopMid, null, c * fAlpha, 0f, new Vector2(51f, -15 - background_miny), fScale, SpriteEffects.None, 0f);
            }

            string sText = "QuickLevel!";
            // The origin is half the measured title size passed through Utility.Vector2_ToInts, so
            // the title is centred on the point 17 pixels below the top middle.
            Program.game._RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, sText, v2CategoryTopMid + new Vector2(0, 17),
                Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString(sText) / 2),
                fScale, Color.White * fAlpha, new Color(48, 27, 9) * fAlpha, false);

            //Item equipping command
            {
                //Keyboard
                if (Program.game.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
                {
                    // The prompt is always drawn here, with the same keyboard key-cap layout as
                    // Render_Preview. There are no equipped or preview-only variants.
                    string s = Program.game.xInput_Menu.R1.ToString();
                    float fWidth = FontManager.Reg7.MeasureString(s).X;

                    int width = (int)InGameMenu.fontItemSorting.MeasureString(sSwitchCommand).X;

                    Vector2 v2LocationToPrint = v2CategoryTopMid + new Vector2(3, background_miny + 4);

                    //Draw the key selection
                    spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyLeft, v2LocationToPrint + new Vector2(0, 1), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                    // As in Render_Preview, the middle key piece is cropped to the key name width
                    // plus 2.
                    spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyMid, v2LocationToPrint + new Vector2(4, 1), new Rectangle(0, 0, (int)fWidth + 2, 14), Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                    spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyRight, v2LocationToPrint + new Vector2(6 + fWidth, 1), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                    //Draw the key itself
                    spriteBatch.DrawString(FontManager.Reg7, s, v2LocationToPrint + new Vector2(5, 0), Color.Black * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                    //Draw the actual text
                    Program.game._RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, sSwitchCommand,
                        v2LocationToPrint - new Vector2(3 + width, 0), Vector2.Zero,
                        1, Color.White * fAlpha, Color.Black * fAlpha * 0.7f, false);
                }
                else if (Program.game.xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
                {
                    // The gamepad prompt is the RB texture followed by right-aligned command text.
                    Texture2D tx = null;

                    tx = InGameMenu.txWindow_HelpBarBot_Xbox_RB;

                    int width = (int)InGameMenu.fontItemSorting.MeasureString(sSwitchCommand).X;

                    // The position mirrors the keyboard branch so both modes place the command
                    // identically.
                    Vector2 v2LocationToPrint = v2CategoryTopMid + new Vector2(3, background_miny + 4);

                    //Draw the key selection
                    spriteBatch.Draw(tx, v2LocationToPrint + new Vector2(0, 2), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                    //Draw the actual text
                    Program.game._RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, sSwitchCommand,
                        v2LocationToPrint - new Vector2(3 + width, 0), Vector2.Zero,
                        1, Color.White * fAlpha, Color.Black * fAlpha * 0.7f, false);
                }
            }

            return background_miny;
        }

        #endregion

        #region Items / Score Renders

        /// <summary>
        /// Draws the decimal digits of iScore left to right, using textures from atxTextureSet
        /// indexed by digit value. The array therefore needs at least ten entries. Digits are drawn
        /// unscaled with the whole texture as the source, tinted only by fAlpha.
        /// </summary>
        public void RenderMiniScore(SpriteBatch spriteBatch, Texture2D[] atxTextureSet, int iScore, Vector2 v2ScoreTopLeft, float fAlpha)
        {
            string sScoreText = iScore.ToString();

            // Every digit advances by the width of texture 0 plus 3, whatever its own width. If
            // texture 0 is 7 wide, the score 305 puts its digits at x 0, 10 and 20.
            int fontWidth = atxTextureSet[0].Bounds.Width + 3; //Single digit to get the correct width adjustment...

            for (int i = 0; i < sScoreText.Length; i++)
            {
                // Each character selects the texture of the same index.
                switch (sScoreText[i])
                {
                    case '0':
                        spriteBatch.Draw(atxTextureSet[0], v2ScoreTopLeft + new Vector2(fontWidth * i, 0), null, Color.White * fAlpha);
                        break;
                    case '1':
                        spriteBatch.Draw(atxTextureSet[1], v2ScoreTopLeft + new Vector2(fontWidth * i, 0), null, Color.White * fAlpha);
                        break;
                    case '2':
                        spriteBatch.Draw(atxTextureSet[2], v2ScoreTopLeft + new Vector2(fontWidth * i, 0), null, Color.White * fAlpha);
                        break;
                    case '3':
                        spriteBatch.Draw(atxTextureSet[3], v2ScoreTopLeft + new Vector2(fontWidth * i, 0), null, Color.White * fAlpha);
                        break;
                    case '4':
                        spriteBatch.Draw(atxTextureSet[4], v2ScoreTopLeft + new Vector2(fontWidth * i, 0), null, Color.White * fAlpha);
                        break;
                    case '5':
                        spriteBatch.Draw(atxTextureSet[5], v2ScoreTopLeft + new Vector2(fontWidth * i, 0), null, Color.White * fAlpha);
                        break;
                    case '6':
                        spriteBatch.Draw(atxTextureSet[6], v2ScoreTopLeft + new Vector2(fontWidth * i, 0), null, Color.White * fAlpha);
                        break;
                    case '7':
                        spriteBatch.Draw(atxTextureSet[7], v2ScoreTopLeft + new Vector2(fontWidth * i, 0), null, Color.White * fAlpha);
                        break;
                    case '8':
                        spriteBatch.Draw(atxTextureSet[8], v2ScoreTopLeft + new Vector2(fontWidth * i, 0), null, Color.White * fAlpha);
                        break;
                    // Every character not listed above, which includes '9', falls to texture 9.
                    default:
                        spriteBatch.Draw(atxTextureSet[9], v2ScoreTopLeft + new Vector2(fontWidth * i, 0), null, Color.White * fAlpha);
                        break;
                }

            }
        }

        #endregion
    }
}
