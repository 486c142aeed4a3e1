/*
 * Draws the in-game menu's detail panels: the badge (pin) page, and the info boxes for quick
 * slots, spells, items and treats or curses. Each detail method builds a title and a description
 * from localized library text, switches to a category font when a translation exists, and fills in
 * any numeric placeholders. It then draws a frame, an icon and shadowed text at fixed screen
 * coordinates on the shared spriteBatch. The pin page and undiscovered items end and restart that
 * batch to apply shader effects, so the batch must already be begun when they are called. The
 * batch is left begun when they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Steamworks;

namespace SoG
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Menu state shared by these renderers: the pin page writes its left-info text IDs into it
        /// and reads the badge list, the cursor and the system view's menu level from it.
        /// </summary>
        public InGameMenu xInGameMenu;
        /// <summary>
        /// Draws a three-part box whose height is set by iHeight and which is centred vertically on
        /// y 202, with its left edge at x 343 (437 - 94). For iHeight 100 the top piece sits at y
        /// 152, the middle strip at y 157 is cropped to 188x90, and the bottom piece sits at y 247.
        /// iHeight / 2 is integer division, so for odd heights the box sits half a pixel higher.
        /// The middle strip needs iHeight of at least 10 to have a non-negative source height.
        /// </summary>
        public void _InGameMenu_RenderSystem_RenderBackgroundBox(float fScale, float fAlpha, Color cThisCol, int iHeight)
        {
            Vector2 v2BoxPos = new Vector2(437, 202);
            // The offsets here are fixed pixel values and are not multiplied by fScale, so only
            // the textures themselves scale.
            Vector2 v2Pos = v2BoxPos + new Vector2(-94, -(iHeight / 2));
            this.spriteBatch.Draw(InGameMenu.txOptions_Box_Top, v2Pos, null, cThisCol * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            // The source rectangle crops the middle texture to the box's inner height: 5 pixels
            // are left above for the top piece and 5 below for the bottom piece.
            this.spriteBatch.Draw(InGameMenu.txOptions_Box_Mid, v2Pos + new Vector2(0f, 5f), new Rectangle?(new Rectangle(0, 0, 188, iHeight - 10)), cThisCol * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            this.spriteBatch.Draw(InGameMenu.txOptions_Box_Bot, v2Pos + new Vector2(0f, iHeight - 5), null, cThisCol * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Renders the pins page. It draws the window frames and title, then each equipped badge
        /// with its own palette, and then the enlarged details of the badge under the cursor. It
        /// ends the caller's batch and restarts it twice, so a batch must be active on entry.
        /// </summary>
        public void _InGameMenu_RenderPins(float fScale, float fAlpha)
        {
            Color xInactivePINColor = Color.Gray;
            Color xActiveColor = Color.White;
            // These IDs are set again on every frame, so the left info panel shows the pins text
            // while this page is being rendered.
            this.xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_PinsTitle";
            this.xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_PinsInfo";
            // The page is drawn at full brightness only when the menu focus is on the content
            // level. Otherwise the frames and the selected badge use the gray inactive tint.
            if (this.xInGameMenu.xSystemView.enMenuLevel == InGameMenu.SystemView.MenuLevel.Content)
            {
                xActiveColor = Color.White;
            }
            else
            {
                xActiveColor = xInactivePINColor;
            }
            this.spriteBatch.Draw(InGameMenu.txWindow_MainContent, new Vector2(413f, 203f), null, xActiveColor * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txWindow_MainContent.Bounds.Center), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(413f, 306f), null, xActiveColor * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txWindow_ItemInformation.Bounds.Center), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.Draw(InGameMenu.txPins_BKG, new Vector2(413f, 175f), null, xActiveColor * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txPins_BKG.Bounds.Center), fScale, SpriteEffects.None, 0f);
            // The localized title is drawn at scale 1 whatever fScale is.
            this.spriteBatch.Draw((Texture2D)RenderMaster.xLocalizedTextures.txInGameMenu_Pins_Title, new Vector2(413f, 131f), null, xActiveColor * fAlpha, 0f, Utility.PointToVector2((Texture2D)RenderMaster.xLocalizedTextures.txInGameMenu_Pins_Title), 1f, SpriteEffects.None, 0f);
            this.spriteBatch.End();
            // Immediate mode is required here. Each badge changes the ColorReplace shader's
            // palette before it is drawn, and in Deferred mode all badges would be flushed at End
            // using only the last palette set.
            this.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);
            List<Watchers.PlaceBadgeWatcher.BadgeRender> lxEquippedBadges = this.xInGameMenu.xPinView.lxEquippedBadges;
            int iCursorPos = this.xInGameMenu.xPinView.iCursorPosition;
            // A badge whose type value is 0 is skipped but keeps its slot, because the x position
            // comes from the list index i and not from a count of drawn badges.
            for (int i = 0; i < lxEquippedBadges.Count; i++)
            {
                if ((int)lxEquippedBadges[i].xInfo.enType != 0)
                {
                    Color cActualDrawingColorr = xInactivePINColor;
                    // Only the badge under the cursor gets the active color. The others stay gray
                    // even on the content level.
                    if (iCursorPos == i)
                    {
                        cActualDrawingColorr = xActiveColor;
                    }
                    Watchers.PlaceBadgeWatcher.BadgeRender xRender = lxEquippedBadges[i];
                    // The palette is loaded into the shader parameters before this badge's draws.
                    // Because the batch is Immediate, it affects only this badge.
                    RenderMaster.ChangeClothingSetInShader_IncompleteSet(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, xRender.av4Palette);
                    // Slots are 61 pixels apart, starting at x 294. Index 2, for example, lands at
                    // x 416.
                    Vector2 v2BadgePosition = new Vector2(294 + 61 * i, 150f);
                    this.spriteBatch.Draw(xRender.txBadgeBigShape, v2BadgePosition, null, cActualDrawingColorr * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    this.spriteBatch.Draw(xRender.txBadgeBigSymbol, v2BadgePosition, null, cActualDrawingColorr * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    // The cracked overlay is optional and is drawn over the shape and symbol only
                    // when the badge provides one.
                    if (xRender.txBadgeBigShape_Cracked != null)
                    {
                        this.spriteBatch.Draw(xRender.txBadgeBigShape_Cracked, v2BadgePosition, null, cActualDrawingColorr * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    }
                    if (iCursorPos == i)
                    {
                        // The correction moves the detail row to the icon at (242, 295) and the
                        // text anchor at (271, 308).
                        Vector2 v2Correction = new Vector2(97f, -7f);
                        // The 20x21 source rectangle crops the small shape and symbol to one
                        // icon-sized frame.
                        this.spriteBatch.Draw(xRender.txBadgeSmallShape, new Vector2(145f, 302f) + v2Correction, new Rectangle?(new Rectangle(0, 0, 20, 21)), cActualDrawingColorr * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        this.spriteBatch.Draw(xRender.txBadgeSmallSymbol, new Vector2(145f, 302f) + v2Correction, new Rectangle?(new Rectangle(0, 0, 20, 21)), cActualDrawingColorr * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        Color cText = new Color(235, 204, 144);
                        // The description text dims to a darker tan whenever the menu focus is not
                        // on content, to match the inactive tint.
                        if (this.xInGameMenu.xSystemView.enMenuLevel != InGameMenu.SystemView.MenuLevel.Content)
                        {
                            cText = new Color(134, 116, 82);
                        }
                        // The description is cut to fit 317 pixels in the badge's own description
                        // font.
                        string text = Utility.String_CutToSize(xRender.xInfo.sDescription, 317, xRender.xInfo.fontDescription);
                        // The origin is half the text height, rounded to whole pixels, so the text
                        // is vertically centred on y 308 and drawn with a dark outline.
                        Program.game._RenderMaster_RenderTextWithOutline(xRender.xInfo.fontDescription, text, new Vector2(174f, 315f) + v2Correction, Utility.Vector2_ToInts(new Vector2(0f, xRender.xInfo.fontDescription.MeasureString(text).Y / 2f)), 1f, cText, new Color(18, 12, 8), false);
                    }
                }
            }
            // The batch is restarted in the default Deferred mode with no effect, which is the
            // state the caller continues drawing in.
            this.spriteBatch.End();
            this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
        }
        /// <summary>
        /// Dispatches a quick slot to the matching detail renderer. Item slots always render as
        /// discovered, with no owned count. Slots of any other type draw nothing. enType must agree
        /// with the slot's runtime subclass, because the as cast yields null otherwise.
        /// </summary>
        public void _InGameMenu_RenderQuickslotDetails(float fScale, float fAlpha, Color cThisCol, Equipment.QuickSlot xQuickSlot)
        {
            if (xQuickSlot.enType == Equipment.QuickSlot.Type.Item)
            {
                this._InGameMenu_RenderItemDetails(fScale, fAlpha, cThisCol, (xQuickSlot as Equipment.ItemSlot).enItemType, true, false);
                return;
            }
            if (xQuickSlot.enType == Equipment.QuickSlot.Type.Spell)
            {
                this._InGameMenu_RenderSpellDetails(fScale, fAlpha, cThisCol, SpellCodex.GetSpellDescription((xQuickSlot as Equipment.SpellSlot).enSpellType));
            }
        }
        /// <summary>
        /// Renders a spell or skill info box. The frame depends on whether the spell is equippable;
        /// after it come an optional icon, a title with the level suffix, and the parsed
        /// description cut to 280 pixels.
        /// </summary>
        public void _InGameMenu_RenderSpellDetails(float fScale, float fAlpha, Color cThisCol, SpellDescription xDesc)
        {
            SpellCodex.SpellTypes spell = xDesc.enSpellType;
            this.xLocalPlayer.xViewStats.GetSkillLevel(spell);
            // Equippable spells use the skill detail frame. All others use the talent info box,
            // drawn 2 pixels higher.
            if (xDesc.bEquippable)
            {
                this.spriteBatch.Draw(InGameMenu.txSkillFrame_Details, new Vector2(275f, 305f), null, cThisCol * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_Details.Bounds.Center), fScale, SpriteEffects.None, 0f);
            }
            else
            {
                this.spriteBatch.Draw(InGameMenu.txSkills_Talents_Infobox, new Vector2(275f, 303f), null, cThisCol * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txSkills_Talents_Infobox.Bounds.Center), fScale, SpriteEffects.None, 0f);
            }
            Vector2 v2Pos = new Vector2(275f, 305f);
            // The icon is skipped when the description has none. The frame and text are still
            // drawn.
            if (xDesc.txSmallIcon != null)
            {
                this.spriteBatch.Draw(xDesc.txSmallIcon, v2Pos, null, cThisCol * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txSkills_Icon_HealthBoost.Bounds.Center), fScale, SpriteEffects.None, 0f);
            }
            string sAfter = "";
            // The level suffix, for example " - Lv 3" when the skill level is 3, is added when the
            // spell has a full name or is marked as not implemented.
            if (xDesc.sFullName != "" || !xDesc.bImplemented)
            {
                sAfter = string.Concat(new object[]
				{
					" - ",
					MiscTextLibrary_GetText("Menus", "InGameMenu_Stats_Lv"),
					" ",
					this.xLocalPlayer.xViewStats.GetSkillLevel(xDesc.enSpellType)
				});
            }
            SpriteFont fntUse1 = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            SpriteFont fntUse2 = FontManager.GetFont(FontManager.FontType.Reg7);
            // The category fonts are used only when the name or flavor handle has a translation in
            // the Spells library. Otherwise the default bold and regular fonts are kept.
            if (CAS.TranslationExists("Spells", xDesc.sNameLibraryHandle))
            {
                fntUse1 = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
            }
            if (CAS.TranslationExists("Spells", xDesc.sFlavorLibraryHandle))
            {
                fntUse2 = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
            }
            string sDescriptionText = xDesc.sFullName + sAfter;
            // Each string is drawn twice: first a half-alpha black shadow one pixel right and
            // down, then the tinted text. The title's origin is its full height, so its bottom
            // edge rests on the given y.
            this.spriteBatch.DrawString(fntUse1, sDescriptionText, new Vector2(303f, 302f), Color.Black * fAlpha * 0.5f, 0f, new Vector2(0f, fntUse1.MeasureString(sDescriptionText).Y), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.DrawString(fntUse1, sDescriptionText, new Vector2(302f, 301f), cThisCol * fAlpha, 0f, new Vector2(0f, fntUse1.MeasureString(sDescriptionText).Y), fScale, SpriteEffects.None, 0f);
            // Description placeholders are resolved by ParseDescription before wrapping, so the
            // width cut measures the final text.
            string sSpecificDescription = SpellDescription.ParseDescription(xDesc.sDescription);
            sSpecificDescription = Utility.String_CutToSize(sSpecificDescription, 280, fntUse2);
            this.spriteBatch.DrawString(fntUse2, sSpecificDescription, new Vector2(303f, 298f), Color.Black * fAlpha * 0.5f, 0f, new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.DrawString(fntUse2, sSpecificDescription, new Vector2(302f, 297f), cThisCol * fAlpha, 0f, new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Convenience overload that renders item details at the default position, with no offset.
        /// </summary>
        public void _InGameMenu_RenderItemDetails(float fScale, float fAlpha, Color cThisCol, ItemCodex.ItemTypes enType, bool bDiscovered = true, bool bShowOwned = false)
        {
            this._InGameMenu_RenderItemDetails(fScale, fAlpha, cThisCol, enType, Vector2.Zero, bDiscovered, bShowOwned);
        }
        /// <summary>
        /// Renders an item info box offset by v2RenderOffset. Undiscovered items show a masked
        /// name, the generic unknown description and a black silhouette of the image. Discovered
        /// items can also show the owned count after the name.
        /// </summary>
        public void _InGameMenu_RenderItemDetails(float fScale, float fAlpha, Color cThisCol, ItemCodex.ItemTypes enType, Vector2 v2RenderOffset, bool bDiscovered = true, bool bShowOwned = false)
        {
            ItemDescription xItemDesc = ItemCodex.GetItemDescription(enType);
            string sName = CAS.GetLibraryText("Items", xItemDesc.sNameLibraryHandle);
            // The owned-count string is always built, but it is drawn only when bShowOwned
            // survives the discovery check below.
            string sAmount = CAS.GetLibraryText("Menus", "InGameMenu_Inventory_Own") + " " + this.xLocalPlayer.xInventory.GetAmount(enType);
            // Item types from 201000 to 209998 get a two-digit number after the name. Values up to
            // 201009 are shifted up by one, so 201000 shows "#01" and 201003 shows "#04", while
            // 201012 shows "#12". PadLeft only widens, so 201150 shows "#150".
            if ((int)enType >= 201000 && (int)enType < 209999)
            {
                int iNumber = (int)enType;
                iNumber -= 201000;
                if ((int)enType <= 201009)
                {
                    iNumber++;
                }
                sName = sName + " #" + iNumber.ToString().PadLeft(2, '0');
            }
            // The separator is added here so that the turquoise amount drawn later can start right
            // after the name's measured width.
            if (bShowOwned)
            {
                sName += " - ";
            }
            string sDescription = CAS.GetLibraryText("Items", xItemDesc.sDescriptionLibraryHandle);
            SpriteFont fntUse1 = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            SpriteFont fntUse2 = FontManager.GetFont(FontManager.FontType.Reg7);
            // The title font check comes before the undiscovered override. An undiscovered item
            // therefore keeps the default bold font for its "??????" title.
            if (bDiscovered && CAS.TranslationExists("Items", xItemDesc.sNameLibraryHandle))
            {
                fntUse1 = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
            }
            // Undiscovered items never show the owned count, even if the caller asked for it.
            if (!bDiscovered)
            {
                bShowOwned = false;
                sName = "??????";
                sDescription = MiscTextLibrary_GetText("Items", "UnknownDescription");
            }
            this.spriteBatch.Draw(InGameMenu.txItemFrame_Details, new Vector2(275f, 305f) + v2RenderOffset, null, cThisCol * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_Details.Bounds.Center), fScale, SpriteEffects.None, 0f);
            // Potions replace their description tokens with current spell variable values. Only
            // the branch for this item's type runs. The Loot and Lightning potions both use [LPOT]
            // and [LPOTS], but with different values. The closing bracket keeps [LPOT] from
            // matching inside [LPOTS], so the order of replacements does not matter.
            if (xItemDesc.enType == ItemCodex.ItemTypes._PotionType_Wealth)
            {
                sDescription = sDescription.Replace("[APOT]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionWealth_GoldIncrease).ToString());
                sDescription = sDescription.Replace("[APOTS]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionWealth_BaseDuration).ToString());
            }
            else if (xItemDesc.enType == ItemCodex.ItemTypes._PotionType_Arrow)
            {
                sDescription = sDescription.Replace("[ARPOT]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionArrow_ArrowsGained).ToString());
            }
            else if (xItemDesc.enType == ItemCodex.ItemTypes._PotionType_Chicken)
            {
                sDescription = sDescription.Replace("[CPOTS]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionChicken_BaseDuration).ToString());
            }
            else if (xItemDesc.enType == ItemCodex.ItemTypes._PotionType_Crit)
            {
                sDescription = sDescription.Replace("[PPOT]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionCrit_Increase).ToString());
                sDescription = sDescription.Replace("[PPOTS]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionCrit_BaseDuration).ToString());
            }
            else if (xItemDesc.enType == ItemCodex.ItemTypes._PotionType_Loot)
            {
                sDescription = sDescription.Replace("[LPOT]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionLoot_ChanceIncrease).ToString());
                sDescription = sDescription.Replace("[LPOTS]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionLoot_BaseDuration).ToString());
            }
            else if (xItemDesc.enType == ItemCodex.ItemTypes._PotionType_Speed)
            {
                sDescription = sDescription.Replace("[SPOT]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionSpeed_Increase).ToString());
                sDescription = sDescription.Replace("[SPOTS]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionSpeed_BaseDuration).ToString());
            }
            else if (xItemDesc.enType == ItemCodex.ItemTypes._PotionType_Spirit)
            {
                sDescription = sDescription.Replace("[EPOT]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionEnergy_EPGainedFromPotionInPCT).ToString());
            }
            else if (xItemDesc.enType == ItemCodex.ItemTypes._PotionType_Damage)
            {
                sDescription = sDescription.Replace("[DPOT]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionDamage_DMGIncreaseInPCT).ToString());
                sDescription = sDescription.Replace("[DPOTS]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionDamage_BaseDuration).ToString());
            }
            else if (xItemDesc.enType == ItemCodex.ItemTypes._PotionType_Health)
            {
                sDescription = sDescription.Replace("[HPPOT]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionHealth_HealthGainedFromPotionInPCT).ToString());
            }
            else if (xItemDesc.enType == ItemCodex.ItemTypes._PotionType_Lightning)
            {
                sDescription = sDescription.Replace("[LPOT]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionLightning_SparksToSpawn).ToString());
                sDescription = sDescription.Replace("[LPOTS]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionLightning_SparksToSpawn_OnOtherPotion).ToString());
                sDescription = sDescription.Replace("[LPOTD]", SpellVariable.Get(SpellVariable.Handle.Misc_PotionLightning_BaseDuration).ToString());
            }
            // Undiscovered items are drawn through the RenderAsBlack effect, which needs its own
            // batch. The batch is then restarted without an effect but with
            // RasterizerState.CullNone, and later draws in the caller's batch keep that state.
            if (!bDiscovered)
            {
                this.spriteBatch.End();
                this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsBlack"].xEffect);
                this.spriteBatch.Draw(xItemDesc.txDisplayImage, new Vector2(275f, 305f) + v2RenderOffset, null, cThisCol * fAlpha, 0f, Utility.PointToVector2(xItemDesc.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
                this.spriteBatch.End();
                this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
            }
            else
            {
                this.spriteBatch.Draw(xItemDesc.txDisplayImage, new Vector2(275f, 305f) + v2RenderOffset, null, cThisCol * fAlpha, 0f, Utility.PointToVector2(xItemDesc.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0f);
            }
            this.spriteBatch.DrawString(fntUse1, sName, new Vector2(303f, 302f) + v2RenderOffset, Color.Black * fAlpha * 0.5f, 0f, new Vector2(0f, fntUse1.MeasureString(sName).Y), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.DrawString(fntUse1, sName, new Vector2(302f, 301f) + v2RenderOffset, cThisCol * fAlpha, 0f, new Vector2(0f, fntUse1.MeasureString(sName).Y), fScale, SpriteEffects.None, 0f);
            // The amount is drawn at 303 plus the measured width of the name, which already ends
            // with " - ", so it reads as one line. It uses the name's height as origin so both
            // parts share one baseline.
            if (bShowOwned)
            {
                int iOffset = (int)fntUse1.MeasureString(sName).X;
                Color cOffsetCol = Color.Turquoise;
                // The turquoise is halved whenever the tint is anything other than pure white, so
                // the count dims along with a dimmed panel.
                if (cThisCol != Color.White)
                {
                    cOffsetCol *= 0.5f;
                }
                this.spriteBatch.DrawString(fntUse1, sAmount, new Vector2(303 + iOffset, 302f) + v2RenderOffset, Color.Black * fAlpha * 0.5f, 0f, new Vector2(0f, fntUse1.MeasureString(sName).Y), fScale, SpriteEffects.None, 0f);
                this.spriteBatch.DrawString(fntUse1, sAmount, new Vector2(302 + iOffset, 301f) + v2RenderOffset, cOffsetCol * fAlpha, 0f, new Vector2(0f, fntUse1.MeasureString(sName).Y), fScale, SpriteEffects.None, 0f);
            }
            // The description font follows the text that is actually shown: the item's own
            // description handle when discovered, and the UnknownDescription entry otherwise.
            if (bDiscovered)
            {
                if (CAS.TranslationExists("Items", xItemDesc.sDescriptionLibraryHandle))
                {
                    fntUse2 = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                }
            }
            else if (CAS.TranslationExists("Items", "UnknownDescription"))
            {
                fntUse2 = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
            }
            // The description is wrapped to 280 pixels, after placeholders are filled in, in
            // whichever font was picked above.
            sDescription = Utility.String_CutToSize(sDescription, 280, fntUse2);
            this.spriteBatch.DrawString(fntUse2, sDescription, new Vector2(303f, 298f) + v2RenderOffset, Color.Black * fAlpha * 0.5f, 0f, new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.DrawString(fntUse2, sDescription, new Vector2(302f, 297f) + v2RenderOffset, cThisCol * fAlpha, 0f, new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Renders a treat or curse info box. Title and text keys come from the rogue-like lookup
        /// and are resolved in the Menus library. Numeric placeholders are filled in, and the
        /// result is drawn in the same frame, icon and shadowed-text layout as item details.
        /// </summary>
        public void _InGameMenu_RenderTreatCurseDetails(float fScale, float fAlpha, Color cThisCol, RogueLikeMode.TreatsCurses enTreatCurse, Vector2 v2RenderOffset)
        {
            string sTitle;
            string sText;
            float fPrice;
            Texture2D xTreatTexture = this._RogueLike_GetTreatCurseTexture(enTreatCurse);
            // fPrice is filled by the lookup but is not drawn in this box.
            this._RogueLike_GetTreatCurseInfo(enTreatCurse, out sTitle, out sText, out fPrice);
            string sShrunkTitle = CAS.GetLibraryText("Menus", sTitle);
            string sShrunkText = CAS.GetLibraryText("Menus", sText);
            // Only the cheaper-stores and more-loods treats have placeholders, and each takes a
            // whole-number percentage from SpellVariable.GetInt.
            if (enTreatCurse == RogueLikeMode.TreatsCurses.Treat_CheaperStores)
            {
                sShrunkText = sShrunkText.Replace("[SHOP]", SpellVariable.GetInt(SpellVariable.Handle.Misc_Treat_Shop_CostReductionInPCT).ToString());
            }
            else if (enTreatCurse == RogueLikeMode.TreatsCurses.Treat_MoreLoods)
            {
                sShrunkText = sShrunkText.Replace("[LOODSPAWN]", SpellVariable.GetInt(SpellVariable.Handle.Misc_Treat_Lood_IncreasedSpawnChanceInPCT).ToString());
            }
            SpriteFont fntUse1 = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            SpriteFont fntUse2 = FontManager.GetFont(FontManager.FontType.Reg7);
            // The title font depends on whether the title key has a Menus translation. The body
            // font is checked separately, just before the body is drawn.
            if (CAS.TranslationExists("Menus", sTitle))
            {
                fntUse1 = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
            }
            this.spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Treats_TreatInfoFrame, new Vector2(275f, 305f) + v2RenderOffset, null, cThisCol * fAlpha, 0f, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_Treats_TreatInfoFrame.Bounds.Center), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.Draw(xTreatTexture, new Vector2(275f, 305f) + v2RenderOffset, null, cThisCol * fAlpha, 0f, Utility.PointToVector2(xTreatTexture.Bounds.Center), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.DrawString(fntUse1, sShrunkTitle, new Vector2(303f, 302f) + v2RenderOffset, Color.Black * fAlpha * 0.5f, 0f, new Vector2(0f, fntUse1.MeasureString(sShrunkTitle).Y), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.DrawString(fntUse1, sShrunkTitle, new Vector2(302f, 301f) + v2RenderOffset, cThisCol * fAlpha, 0f, new Vector2(0f, fntUse1.MeasureString(sShrunkTitle).Y), fScale, SpriteEffects.None, 0f);
            if (CAS.TranslationExists("Menus", sText))
            {
                fntUse2 = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
            }
            // The body is wrapped to 280 pixels in its chosen font, after the placeholder has been
            // replaced.
            sShrunkText = Utility.String_CutToSize(sShrunkText, 280, fntUse2);
            this.spriteBatch.DrawString(fntUse2, sShrunkText, new Vector2(303f, 298f) + v2RenderOffset, Color.Black * fAlpha * 0.5f, 0f, new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.DrawString(fntUse2, sShrunkText, new Vector2(302f, 297f) + v2RenderOffset, cThisCol * fAlpha, 0f, new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Forwards to the full generic overload with no offset and null for its two trailing
        /// optional arguments.
        /// </summary>
        public void _InGameMenu_RenderGenericDetails(float fScale, float fAlpha, Color cThisCol, string sHeader, string sText)
        {
            this._InGameMenu_RenderGenericDetails(fScale, fAlpha, cThisCol, sHeader, sText, Vector2.Zero, null, null);
        }
    }
}
