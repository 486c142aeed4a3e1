/*
 * Draws the key-rebind popup in two variants and draws the contents of quick slots for the in-game
 * menu. Both popup methods take the same path: a fade counter scales alpha and size, a frame 100
 * pixels wide is stacked from top, middle and bottom textures around a midpoint, then either a
 * prompt with Ctrl/Shift feedback or a multi-line error naming the failed key is drawn, and a
 * header icon goes on last. They differ only in which state picks the error branch. The quick-slot
 * method dispatches by slot type. Item slots draw icons on pass 0 and stack counts on pass 1,
 * while spell slots draw only on pass 0 and store their prerequisite result on the slot.
 */
#region Using Statements
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Renders the rebind popup opened from the equipment view and picks the error text when
        /// that view holds a failed key name. The popup uses the game's own spriteBatch field, so
        /// it must run inside an open batch. v2Mid is the popup centre, and fAlpha and fScale are
        /// the values before the fade counter changes them.
        /// </summary>
        public void _InGameMenu_RenderPopupKeyRebind(Vector2 v2Mid, float fScale, float fAlpha, int iFadeCounter)
        {
            // A counter of zero skips both ramps, leaving alpha and scale as passed in.
            if (iFadeCounter != 0)
            {
                if (iFadeCounter > 0)
                {
                    // Appearing ramp over six steps. With a counter of 3, fLerp is 0.5, so alpha
                    // is halved and scale becomes 0.9 of the input. At 6 both are unchanged.
                    float fLerp = iFadeCounter / 6.0f;
                    fAlpha *= fLerp;
                    fScale *= 0.8f + 0.2f * fLerp;
                }
                else if (iFadeCounter < 0) // Disappearing
                {
                    // Disappearing ramp mirrors the appearing one. A counter of -3 halves alpha
                    // and gives scale 0.9, and at -6 alpha reaches 0 and scale reaches 0.8.
                    float fLerp = -iFadeCounter / 6.0f;
                    fAlpha *= (1.0f - fLerp);
                    fScale *= (1.0f - 0.2f * fLerp);
                }
            }

            #region Main Body
            // Height is the scaled header plus five scaled body rows. At scale 1 that is 16 + 19 *
            // 5 = 111 pixels, so the frame top is v2Mid.Y - 55 after integer halving.
            int iUnderbodySize = (int)(19 * fScale);
            int iHeight = (int)(16 * fScale) + iUnderbodySize * 5;
            int iMiddlePartSrcY = (int)(9 * fScale);
            int iBottomSizeForMidrender = (int)(22 * fScale);

            // Only the height follows fScale. The frame is always 100 wide and centred on v2Mid.X,
            // and every text and icon position below is an offset from its top-left corner.
            Rectangle rPopupFrame = new Rectangle
            (
                (int)v2Mid.X - 50,
                (int)v2Mid.Y - iHeight / 2,
                100,
                iHeight
            );


            spriteBatch.Draw(
                InGameMenu.txPopupA_Top, new Vector2(rPopupFrame.Left, rPopupFrame.Top),
                null, Color.White* fAlpha, 0, Vector2.Zero, fScale, 0, 0);

            // The middle texture starts 9 scaled pixels down. Its source rectangle is cropped to
            // the frame height minus 22 scaled pixels, so at scale 1 it takes 89 rows before
            // scaling.
            spriteBatch.Draw(
                InGameMenu.txPopupA_Mid, new Vector2(rPopupFrame.Left, rPopupFrame.Top + iMiddlePartSrcY), 
                new Rectangle(0, 0, 100, iHeight - iBottomSizeForMidrender), Color.White * fAlpha, 0, Vector2.Zero, fScale, 0, 0);

            // The bottom piece is placed where the middle crop ends, at top + 9 + 111 - 22 = top +
            // 98 at scale 1.
            spriteBatch.Draw(
                InGameMenu.txPopupA_Bot, new Vector2(rPopupFrame.Left, rPopupFrame.Top + iMiddlePartSrcY + iHeight - iBottomSizeForMidrender),
                null, Color.White * fAlpha, 0, Vector2.Zero, fScale, 0, 0);

            #endregion
            // Pulse factor for the prompt line only. The helper's part of the frame count is
            // halved and taken from 1, so a part of 1 dims the prompt to half and a part of 0
            // leaves it full.
            float fAlphaMillerp =1.0f - Utility.Alpha_GetPartFromRange(iTrueFrameUpdates, 30, 30) * 0.5f;
            // With no failed key name stored, the popup shows the prompt and explanation;
            // otherwise it shows the failure message naming that key.
            if (xInGameMenu.xEquipmentView.sFailedKeyBind == "")
            {
                #region Default Explanation
                string sExplanation_ShiftCtrl = CAS.GetLibraryText("Menus", "InGameMenu_KeyRebind_ShiftCtrl");
                SpriteFont spText = FontManager.Reg7;
                // When a translation of the explanation exists, the category font for menu
                // descriptions replaces the default Reg7.
                if (CAS.TranslationExists("Menus", "InGameMenu_KeyRebind_ShiftCtrl"))
                {
                    spText = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                }
                // The explanation is cut to fit 85 pixels in the chosen font, leaving margin
                // inside the 100-wide frame.
                string sDisplayStrShiftCtrl = Utility.String_CutToSize(sExplanation_ShiftCtrl, 85, spText);
                Vector2 v2TextSpaceShiftCtrl = Utility.Vector2_ToInts(spText.MeasureString(sDisplayStrShiftCtrl));

                // Each text is drawn twice. A faint black copy goes one pixel right and down
                // first, then the coloured copy over it as a drop shadow.
                _RenderMaster_RenderTextAsSeparateCenteredLines(spText, sDisplayStrShiftCtrl, new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 72), fScale, Color.Black * 0.4f * fAlpha, "center", -2);
                _RenderMaster_RenderTextAsSeparateCenteredLines(spText, sDisplayStrShiftCtrl, new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 71), fScale, Color.White * fAlpha, "center", -2);

                string sVersion = MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_PressNewKey");
                // Holding a modifier swaps the prompt for the modifier name, giving feedback that
                // a combination is being built. Left Control is checked first, so it wins when
                // both are held.
                if (xInput_Menu.KeyDown(Keys.LeftControl))
                {
                    sVersion = "Ctrl + ";
                }
                else if (xInput_Menu.KeyDown(Keys.LeftShift))
                {
                    sVersion = "Shift + ";
                }
                // Half the measured size, rounded to whole pixels, is used as the origin so the
                // prompt is centred on frame x + 50 without subpixel blur.
                Vector2 v2TextSpace2 = Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sVersion) / 2.0f);

                spriteBatch.DrawString(
                    FontManager.Reg7, sVersion,
                    new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 37), Color.Black * fAlpha * 0.6f * fAlphaMillerp, 0.0f, v2TextSpace2, fScale, 0, 0);

                spriteBatch.DrawString(
                    FontManager.Reg7, sVersion,
                    new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 36), Color.LimeGreen * fAlpha * fAlphaMillerp, 0.0f, v2TextSpace2, fScale, 0, 0);
                #endregion
            }
            else
            {
                #region Error Text
                // Error layout uses four centred lines at y offsets 44, 61, 71 and 81. The first
                // is orange-red and the rest sandy brown, each with the same one-pixel black
                // shadow.
                Vector2 v2TextSpaceShiftCtrl = Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_RebindFailed01")) / 2.0f);

                spriteBatch.DrawString(
                FontManager.Reg7, MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_RebindFailed01"),
                new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 45), Color.Black * fAlpha * 0.6f, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                spriteBatch.DrawString(
                    FontManager.Reg7, MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_RebindFailed01"),
                    new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 44), Color.OrangeRed * fAlpha, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                // The failed key name is wrapped in single quotes and re-measured, because each
                // line needs its own centring origin.
                string sInsertGameKey = "'" + xInGameMenu.xEquipmentView.sFailedKeyBind + "'";
                v2TextSpaceShiftCtrl = Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sInsertGameKey) / 2.0f);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 62), Color.Black * fAlpha * 0.6f, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 61), Color.SandyBrown * fAlpha, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                sInsertGameKey = MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_RebindFailed02");
                v2TextSpaceShiftCtrl = Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sInsertGameKey) / 2.0f);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 72), Color.Black * fAlpha * 0.6f, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 71), Color.SandyBrown * fAlpha, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                sInsertGameKey = MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_RebindFailed03");
                v2TextSpaceShiftCtrl = Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sInsertGameKey) / 2.0f);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 82), Color.Black * fAlpha * 0.6f, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 81), Color.SandyBrown * fAlpha, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);
                #endregion
            }
            // The header icon is anchored 6 right and 7 down from the frame corner, unscaled,
            // while the icons themselves are drawn at fScale.
            Vector2 v2Pos = new Vector2(
                ((6)  + rPopupFrame.X), 
                ((7) + rPopupFrame.Y));

            Color cColor = Color.White;

            // The upgrade header strip is drawn 5 pixels left of the anchor first. The rebind icon
            // is drawn second at the anchor, so it lands over the strip when the batch keeps
            // submission order.
            spriteBatch.Draw(
                InGameMenu.txSkills_Popup_UpgradeTop, v2Pos + new Vector2(-5.0f,0.0f),
                null, Color.White * fAlpha, 0, Vector2.Zero, fScale, 0, 0);
            spriteBatch.Draw(
                InGameMenu.txPopupA_Rebind, v2Pos,
                null, cColor * fAlpha, 0, Vector2.Zero, fScale, 0, 0);
        }
        /// <summary>
        /// Same popup for the options-menu path. It differs only in that a nonzero iRebindError in
        /// the main menu data selects the error branch. The quoted key name is still read from the
        /// equipment view's sFailedKeyBind, so both screens share that field.
        /// </summary>
        public void _InGameMenu_RenderPopupKeyRebind_OptionsVersion(Vector2 v2Mid, float fScale, float fAlpha, int iFadeCounter)
        {
            if (iFadeCounter != 0)
            {
                if (iFadeCounter > 0)
                {
                    float fLerp = iFadeCounter / 6.0f;
                    fAlpha *= fLerp;
                    fScale *= 0.8f + 0.2f * fLerp;
                }
                else if (iFadeCounter < 0) // Disappearing
                {
                    float fLerp = -iFadeCounter / 6.0f;
                    fAlpha *= (1.0f - fLerp);
                    fScale *= (1.0f - 0.2f * fLerp);
                }
            }

            #region Main Body
            int iUnderbodySize = (int)(19 * fScale);
            int iHeight = (int)(16 * fScale) + iUnderbodySize * 5;
            int iMiddlePartSrcY = (int)(9 * fScale);
            int iBottomSizeForMidrender = (int)(22 * fScale);

            Rectangle rPopupFrame = new Rectangle
            (
                (int)v2Mid.X - 50,
                (int)v2Mid.Y - iHeight / 2,
                100,
                iHeight
            );

            spriteBatch.Draw(
                InGameMenu.txPopupA_Top, new Vector2(rPopupFrame.Left, rPopupFrame.Top),
                null, Color.White * fAlpha, 0, Vector2.Zero, fScale, 0, 0);

            spriteBatch.Draw(
                InGameMenu.txPopupA_Mid, new Vector2(rPopupFrame.Left, rPopupFrame.Top + iMiddlePartSrcY),
                new Rectangle(0, 0, 100, iHeight - iBottomSizeForMidrender), Color.White * fAlpha, 0, Vector2.Zero, fScale, 0, 0);

            spriteBatch.Draw(
                InGameMenu.txPopupA_Bot, new Vector2(rPopupFrame.Left, rPopupFrame.Top + iMiddlePartSrcY + iHeight - iBottomSizeForMidrender),
                null, Color.White * fAlpha, 0, Vector2.Zero, fScale, 0, 0);

            #endregion
            float fAlphaMillerp = 1.0f - Utility.Alpha_GetPartFromRange(iTrueFrameUpdates, 30, 30) * 0.5f;
            // Zero means no rebind error and shows the prompt; any other value shows the failure
            // text.
            if (xGlobalData.xMainMenuData.iRebindError == 0)
            {
                #region Default Explanation
                string sExplanation_ShiftCtrl = CAS.GetLibraryText("Menus", "InGameMenu_KeyRebind_ShiftCtrl");
                SpriteFont spText = FontManager.Reg7;
                if (CAS.TranslationExists("Menus", "InGameMenu_KeyRebind_ShiftCtrl"))
                {
                    spText = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                }
                string sDisplayStrShiftCtrl = Utility.String_CutToSize(sExplanation_ShiftCtrl, 85, spText);
                Vector2 v2TextSpaceShiftCtrl = Utility.Vector2_ToInts(spText.MeasureString(sDisplayStrShiftCtrl));

                _RenderMaster_RenderTextAsSeparateCenteredLines(spText, sDisplayStrShiftCtrl, new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 72), fScale, Color.Black * 0.4f * fAlpha, "center", -2);
                _RenderMaster_RenderTextAsSeparateCenteredLines(spText, sDisplayStrShiftCtrl, new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 71), fScale, Color.White * fAlpha, "center", -2);

                string sVersion = MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_PressNewKey");
                if (xInput_Menu.KeyDown(Keys.LeftControl))
                {
                    sVersion = "Ctrl + ";
                }
                else if (xInput_Menu.KeyDown(Keys.LeftShift))
                {
                    sVersion = "Shift + ";
                }
                Vector2 v2TextSpace2 = Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sVersion) / 2.0f);

                spriteBatch.DrawString(
                    FontManager.Reg7, sVersion,
                    new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 37), Color.Black * fAlpha * 0.6f * fAlphaMillerp, 0.0f, v2TextSpace2, fScale, 0, 0);

                spriteBatch.DrawString(
                    FontManager.Reg7, sVersion,
                    new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 36), Color.LimeGreen * fAlpha * fAlphaMillerp, 0.0f, v2TextSpace2, fScale, 0, 0);
                #endregion
            }
            else
            {
                #region Error Text
                Vector2 v2TextSpaceShiftCtrl = Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_RebindFailed01")) / 2.0f);

                spriteBatch.DrawString(
                FontManager.Reg7, MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_RebindFailed01"),
                new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 45), Color.Black * fAlpha * 0.6f, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                spriteBatch.DrawString(
                    FontManager.Reg7, MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_RebindFailed01"),
                    new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 44), Color.OrangeRed * fAlpha, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                // The key name comes from the in-game menu's equipment view even on this options
                // path.
                string sInsertGameKey = "'" + xInGameMenu.xEquipmentView.sFailedKeyBind + "'";
                v2TextSpaceShiftCtrl = Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sInsertGameKey) / 2.0f);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 62), Color.Black * fAlpha * 0.6f, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 61), Color.SandyBrown * fAlpha, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                sInsertGameKey = MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_RebindFailed02");
                v2TextSpaceShiftCtrl = Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sInsertGameKey) / 2.0f);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 72), Color.Black * fAlpha * 0.6f, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 71), Color.SandyBrown * fAlpha, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                sInsertGameKey = MiscTextLibrary_GetText("Menus", "InGameMenu_KeyRebind_RebindFailed03");
                v2TextSpaceShiftCtrl = Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sInsertGameKey) / 2.0f);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 51, rPopupFrame.Top + 82), Color.Black * fAlpha * 0.6f, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);

                spriteBatch.DrawString(
                    FontManager.Reg7, sInsertGameKey,
                    new Vector2(rPopupFrame.Left + 50, rPopupFrame.Top + 81), Color.SandyBrown * fAlpha, 0.0f, v2TextSpaceShiftCtrl, fScale, 0, 0);
                #endregion
            }
            Vector2 v2Pos = new Vector2(
                ((6) + rPopupFrame.X),
                ((7) + rPopupFrame.Y));

            Color cColor = Color.White;

            spriteBatch.Draw(
                InGameMenu.txSkills_Popup_UpgradeTop, v2Pos + new Vector2(-5.0f, 0.0f),
                null, Color.White * fAlpha, 0, Vector2.Zero, fScale, 0, 0);
            spriteBatch.Draw(
                InGameMenu.txPopupA_Rebind, v2Pos,
                null, cColor * fAlpha, 0, Vector2.Zero, fScale, 0, 0);
        }

        /// <summary>
        /// Draws one quick slot centred on v2Pos with the given tint. Callers pass iPass 0 for
        /// icons and 1 for overlays; slot types with nothing to overlay draw nothing on pass 1.
        /// </summary>
        public void IngameMenuRender_QuickSlot(SpriteBatch spriteBatch, Vector2 v2Pos, Equipment.QuickSlot xQuickslot, PlayerView xView, Color cColor, int iPass = 0)
        {
            // An empty slot draws only the circle. Nothing is drawn for it on pass 1 either, since
            // the pass is never checked here.
            if (xQuickslot.enType == Equipment.QuickSlot.Type.Null)
            {
                Texture2D txEmptySlot = InGameMenu.txEquipment_Quickslot_EmptyCircle;
                spriteBatch.Draw(txEmptySlot, v2Pos * 1.0f, null,  cColor, 0, Utility.Vector2_ToInts(new Vector2(txEmptySlot.Width, txEmptySlot.Height) / 2.0f), 1.0f, 0, 0);
            }
            else if (xQuickslot.enType == Equipment.QuickSlot.Type.ItemSlot)
            {
                __IngameMenuRenderItemslot(spriteBatch, v2Pos, xQuickslot as Equipment.ItemSlot, xView, cColor, iPass);
            }
            else
            {
                // Any type other than Null and ItemSlot is handed to the spell renderer, and only
                // on pass 0.
                if (iPass == 0)
                {
                    __IngameMenuRenderSpellslot(spriteBatch, v2Pos, xQuickslot as Equipment.SpellSlot, xView, cColor);
                }
            }
        }

        /// <summary>
        /// Draws the spell's small icon centred on v2Pos. It also checks the spell's activation
        /// prerequisites against the player view on every call.
        /// </summary>
        public void __IngameMenuRenderSpellslot
            (SpriteBatch spriteBatch, Vector2 v2Pos, Equipment.SpellSlot xSpellslot, PlayerView xView, Color cColor)
        {
            SpellDescription xSpell = SpellCodex.GetSpellDescription(xSpellslot.enSpellType);
            ISpellActivation.PrereqConditionsMet enMet = xSpell.GetActivation().ComparePrerequisites(xView);

            Vector2 v2Centre = v2Pos;

            Texture2D txIcon = xSpell.txSmallIcon;
            spriteBatch.Draw(txIcon, v2Centre * 1.0f, null, cColor, 0, Utility.Vector2_ToInts(new Vector2(txIcon.Width, txIcon.Height) / 2.0f), 1.0f, 0, 0);

            // The prerequisite result is not used for drawing here. It is stored on the slot, so
            // the value reflects the last frame this slot was rendered.
            xSpellslot.enPrereqMetLastFrame = enMet;
        }

        /// <summary>
        /// Pass 0 draws the slot circle and the item image, and pass 1 draws the stack count. A
        /// caller that draws every slot on pass 0 before any on pass 1 gets counts layered above
        /// all icons.
        /// </summary>
        public void __IngameMenuRenderItemslot(SpriteBatch spriteBatch, Vector2 v2Pos, Equipment.ItemSlot xItemslot, PlayerView xView, Color cColor, int iPass = 0)
        {
            if (iPass == 0)
            {
                Texture2D txIcon = null;
                float fAlpha = 1.0f;

                // An item the player no longer holds is drawn at quarter alpha over the circle,
                // not hidden. This check keys the inventory by the slot's enItemType.
                if (!xView.xInventory.denxInventory.ContainsKey(xItemslot.enItemType))
                {
                    fAlpha = 0.25f;
                }
                else
                {
                    fAlpha = 1.0f;
                }

                // The circle is drawn at full tint first, and only the item image takes the
                // reduced alpha.
                txIcon = InGameMenu.txEquipment_Quickslot_EmptyCircle;
                spriteBatch.Draw(txIcon, v2Pos * 1.0f, null, cColor, 0, Utility.Vector2_ToInts(new Vector2(txIcon.Width, txIcon.Height) / 2.0f), 1.0f, 0, 0);
                txIcon = xItemslot.xDescription.txDisplayImage;
                spriteBatch.Draw(txIcon, v2Pos, null, cColor * fAlpha, 0, Utility.Vector2_ToInts(new Vector2(txIcon.Width, txIcon.Height) / 2.0f), 1.0f, 0, 0);
            }

            // The count is only drawn for items in the Usable category that are present in the
            // inventory, keyed here by the description's enType.
            if (iPass == 1)
            {
                if (xItemslot.xDescription.lenCategory.Contains(ItemCodex.ItemCategories.Usable)
                    && xView.xInventory.denxInventory.ContainsKey(xItemslot.xDescription.enType))
                {
                    // The text "x" plus the held amount is drawn with a 70% black outline, centred
                    // 9 right and 11 down from the slot centre. It is rendered through the game
                    // instance from Program.GetTheGame() and not through the batch parameter's
                    // owner.
                    Program.GetTheGame()._RenderMaster_RenderTextWithOutline(HudRenderComponent.fontHPMP, "x" + xView.xInventory.denxInventory[xItemslot.xDescription.enType].iAmount, v2Pos + new Vector2(9.0f, 11.0f), Utility.Vector2_ToInts(HudRenderComponent.fontHPMP.MeasureString("x" + xView.xInventory.denxInventory[xItemslot.xDescription.enType].iAmount) / 2.0f), 1.0f, cColor, Color.Black * 0.7f, false);
                }
            }
        }
    }
}
