using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Lidgren.Network;

#if Steamworks
using Steamworks;
#endif


namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public void _InGameMenu_RenderPreview(float fScale, float fAlpha, Vector2 v2CategoryTopMid, bool bDrawBackgroundBox)
        {
            xInGameMenu.sLeftInfoTitleID = "";
            xInGameMenu.sLeftInfoTextID = "";

            Color cThisCol = Color.White;

            int nStatButtonAdder = (xInGameMenu.xPreviewPair.lxStatChanges.Count) * 12 + 47;

            if (bDrawBackgroundBox)
            {
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewTop, v2CategoryTopMid, null, cThisCol * fAlpha, 0.0f, new Vector2(51.0f, 0.0f), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewMid, v2CategoryTopMid, new Rectangle(0, 0, 101, nStatButtonAdder), cThisCol * fAlpha, 0.0f, new Vector2(51.0f, -15.0f), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewBot, v2CategoryTopMid, null, cThisCol * fAlpha, 0.0f, new Vector2(51.0f, -15.0f - nStatButtonAdder), fScale, SpriteEffects.None, 0.0f);
            }

            spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2CategoryTopMid + new Vector2(-28, 24), null, cThisCol * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
            if (xInGameMenu.xPreviewPair.xEquippedItem != null)
                spriteBatch.Draw(xInGameMenu.xPreviewPair.xEquippedItem.txDisplayImage, v2CategoryTopMid + new Vector2(-28, 24), null,
                                 cThisCol * fAlpha, 0.0f, Utility.PointToVector2(xInGameMenu.xPreviewPair.xEquippedItem.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

            spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2CategoryTopMid + new Vector2(28, 24), null, cThisCol * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

            bool bPreviewIsInInventory = ((xInGameMenu.enCurrentView == InGameMenu.BaseView.Inventory && !xInGameMenu.xInventoryView.bInRecipeLibrary) ||
                                          xLocalPlayer.xInventory.denxInventory.ContainsKey(xInGameMenu.xPreviewPair.xSelectedItem.enType));

            if (!bPreviewIsInInventory)
            {
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsBlack"].xEffect);
                spriteBatch.Draw(xInGameMenu.xPreviewPair.xSelectedItem.txDisplayImage, v2CategoryTopMid + new Vector2(28, 24), null,
                                 cThisCol * fAlpha, 0.0f, Utility.PointToVector2(xInGameMenu.xPreviewPair.xSelectedItem.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
            }
            else
                spriteBatch.Draw(xInGameMenu.xPreviewPair.xSelectedItem.txDisplayImage, v2CategoryTopMid + new Vector2(28, 24), null,
                                 cThisCol * fAlpha, 0.0f, Utility.PointToVector2(xInGameMenu.xPreviewPair.xSelectedItem.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

            spriteBatch.Draw(ShopMenu.txShopMenuPreviewArrow, v2CategoryTopMid + new Vector2(0, 24), null, cThisCol * fAlpha, 0.0f, Utility.PointToVector2(ShopMenu.txShopMenuPreviewArrow.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

            //Stat Changes
            string sInfoTemp2 = MiscTextLibrary_GetText("Menus", "InGameMenu_LeftInfo_StatsTitle");

            if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                sInfoTemp2 = MiscTextLibrary_GetText_English("Menus", "InGameMenu_LeftInfo_StatsTitle");

            _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sInfoTemp2, v2CategoryTopMid + new Vector2(0, 46), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sInfoTemp2) / 2),
                                      fScale, Color.White * fAlpha, Color.Black * 0.6f * fAlpha, false);


            int nExtraFontSpacing = 0;
            SpriteFont fFontThis = FontManager.Reg7;
            for (int P = 0; P < xInGameMenu.xPreviewPair.lxStatChanges.Count; P++)
            {
                fFontThis = FontManager.Reg7;
                if (P >= xInGameMenu.xPreviewPair.lxEquipStats.Count)
                {
                    if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                    {
                        fFontThis = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                        nExtraFontSpacing = -12 + (int)(fFontThis.MeasureString(xInGameMenu.xPreviewPair.lxStatChanges[P].sString).Y);
                    }
                }
                _RenderMaster_RenderTextWithOutline(fFontThis, xInGameMenu.xPreviewPair.lxStatChanges[P].sString, v2CategoryTopMid + new Vector2(-40, 53 + 12 * P + nExtraFontSpacing),
                                      Vector2.Zero, fScale, xInGameMenu.xPreviewPair.lxStatChanges[P].cColor * fAlpha, Color.Black * 0.7f * fAlpha, false);
            }

            //Draw 2nd Set Of Items/Stats--------------------
            if (xInGameMenu.xPreviewPairSecondary != null)
            {
                int nYAdder = nStatButtonAdder + 35;
                v2CategoryTopMid.Y += nYAdder;
                cThisCol = Color.White;

                nStatButtonAdder = (xInGameMenu.xPreviewPairSecondary.lxStatChanges.Count) * 12 + 47;

                spriteBatch.Draw(ShopMenu.txShopMenuPreviewTop, v2CategoryTopMid, null, cThisCol * fAlpha, 0.0f, new Vector2(51.0f, 0.0f), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewMid, v2CategoryTopMid, new Rectangle(0, 0, 101, nStatButtonAdder), cThisCol * fAlpha, 0.0f, new Vector2(51.0f, -15.0f), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewBot, v2CategoryTopMid, null, cThisCol * fAlpha, 0.0f, new Vector2(51.0f, -15.0f - nStatButtonAdder), fScale, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, new Vector2(542, 112 + nYAdder), null, cThisCol * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                if (xInGameMenu.xPreviewPairSecondary.xEquippedItem != null)
                    spriteBatch.Draw(xInGameMenu.xPreviewPairSecondary.xEquippedItem.txDisplayImage, new Vector2(542, 112 + nYAdder), null,
                                     cThisCol * fAlpha, 0.0f, Utility.PointToVector2(xInGameMenu.xPreviewPairSecondary.xEquippedItem.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, new Vector2(598, 112 + nYAdder), null, cThisCol * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(xInGameMenu.xPreviewPairSecondary.xSelectedItem.txDisplayImage, new Vector2(598, 112 + nYAdder), null,
                                 cThisCol * fAlpha, 0.0f, Utility.PointToVector2(xInGameMenu.xPreviewPairSecondary.xSelectedItem.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(ShopMenu.txShopMenuPreviewArrow, new Vector2(570, 112 + nYAdder), null, cThisCol * fAlpha, 0.0f, Utility.PointToVector2(ShopMenu.txShopMenuPreviewArrow.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                //Stat Changes
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sInfoTemp2, new Vector2(570, 134 + nYAdder), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sInfoTemp2) / 2),
                                          fScale, Color.White * fAlpha, Color.Black * 0.6f * fAlpha, false);
                
                nExtraFontSpacing = 0;
                fFontThis = FontManager.Reg7;
                for (int P = 0; P < xInGameMenu.xPreviewPairSecondary.lxStatChanges.Count; P++)
                {
                    fFontThis = FontManager.Reg7;
                    if (P >= xInGameMenu.xPreviewPairSecondary.lxEquipStats.Count)
                    {
                        if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                        {
                            fFontThis = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                            nExtraFontSpacing = -12 + (int)(fFontThis.MeasureString(xInGameMenu.xPreviewPairSecondary.lxStatChanges[P].sString).Y);
                        }
                    }

                    _RenderMaster_RenderTextWithOutline(fFontThis, xInGameMenu.xPreviewPairSecondary.lxStatChanges[P].sString, new Vector2(530, 141 + 12 * P + nYAdder),
                                          Vector2.Zero, fScale, xInGameMenu.xPreviewPairSecondary.lxStatChanges[P].cColor * fAlpha, Color.Black * 0.7f * fAlpha, false);
                }
            }
        }

        public void _InGameMenu_RenderEquipPreview(float fScale, float fAlpha, Vector2 v2CategoryTopMid, bool bDrawBackgroundBox)
        {
            xInGameMenu.sLeftInfoTitleID = "";
            xInGameMenu.sLeftInfoTextID = "";

            Color cThisCol = Color.White;

            int nStatButtonAdder = (xInGameMenu.xPreviewPair.lxStatChanges.Count) * 12 + 47;

            if (bDrawBackgroundBox)
            {
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewTop, v2CategoryTopMid, null, cThisCol * fAlpha, 0.0f, new Vector2(51.0f, 0.0f), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewMid, v2CategoryTopMid, new Rectangle(0, 0, 101, nStatButtonAdder), cThisCol * fAlpha, 0.0f, new Vector2(51.0f, -15.0f), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewBot, v2CategoryTopMid, null, cThisCol * fAlpha, 0.0f, new Vector2(51.0f, -15.0f - nStatButtonAdder), fScale, SpriteEffects.None, 0.0f);
            }

            spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2CategoryTopMid + new Vector2(0, 24), null, cThisCol * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
            if (xInGameMenu.xPreviewPair.xEquippedItem != null)
                spriteBatch.Draw(xInGameMenu.xPreviewPair.xEquippedItem.txDisplayImage, v2CategoryTopMid + new Vector2(0, 24), null,
                                 cThisCol * fAlpha, 0.0f, Utility.PointToVector2(xInGameMenu.xPreviewPair.xEquippedItem.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

            //Stat Changes
            string sInfoTemp2 = MiscTextLibrary_GetText("Menus", "InGameMenu_LeftInfo_StatsTitle");

            if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                sInfoTemp2 = MiscTextLibrary_GetText_English("Menus", "InGameMenu_LeftInfo_StatsTitle");

            _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sInfoTemp2, v2CategoryTopMid + new Vector2(0, 46), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sInfoTemp2) / 2),
                                      fScale, Color.White * fAlpha, Color.Black * 0.6f * fAlpha, false);

            for (int P = 0; P < xInGameMenu.xPreviewPair.lxEquipStats.Count; P++)
            {
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, xInGameMenu.xPreviewPair.lxEquipStats[P].sString, v2CategoryTopMid + new Vector2(-40, 53 + 12 * P),
                                      Vector2.Zero, fScale, xInGameMenu.xPreviewPair.lxStatChanges[P].cColor * fAlpha, Color.Black * 0.7f * fAlpha, false);
            }
            if (xInGameMenu.xPreviewPair.bKeepEffect)
            {
                SpriteFont fFontThis = FontManager.Reg7;
                if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                {
                    fFontThis = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                }
                _RenderMaster_RenderTextWithOutline(fFontThis, MiscTextLibrary_GetText("Menus", "InGameMenu_LeftInfo_SpecialEffect"), v2CategoryTopMid + new Vector2(-40, 53 + 12 * xInGameMenu.xPreviewPair.lxEquipStats.Count),
                                          Vector2.Zero, fScale, Color.White * fAlpha, Color.Black * 0.7f * fAlpha, false);
            }

            //Draw 2nd Set Of Items/Stats--------------------
            if (xInGameMenu.xPreviewPairSecondary != null)
            {
                int nYAdder = nStatButtonAdder + 35;
                v2CategoryTopMid.Y += nYAdder;
                cThisCol = Color.White;

                nStatButtonAdder = (xInGameMenu.xPreviewPairSecondary.lxStatChanges.Count) * 12 + 47;

                spriteBatch.Draw(ShopMenu.txShopMenuPreviewTop, v2CategoryTopMid, null, cThisCol * fAlpha, 0.0f, new Vector2(51.0f, 0.0f), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewMid, v2CategoryTopMid, new Rectangle(0, 0, 101, nStatButtonAdder), cThisCol * fAlpha, 0.0f, new Vector2(51.0f, -15.0f), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(ShopMenu.txShopMenuPreviewBot, v2CategoryTopMid, null, cThisCol * fAlpha, 0.0f, new Vector2(51.0f, -15.0f - nStatButtonAdder), fScale, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, new Vector2(542, 112 + nYAdder), null, cThisCol * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                if (xInGameMenu.xPreviewPairSecondary.xEquippedItem != null)
                    spriteBatch.Draw(xInGameMenu.xPreviewPairSecondary.xEquippedItem.txDisplayImage, new Vector2(542, 112 + nYAdder), null,
                                     cThisCol * fAlpha, 0.0f, Utility.PointToVector2(xInGameMenu.xPreviewPairSecondary.xEquippedItem.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, new Vector2(598, 112 + nYAdder), null, cThisCol * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(xInGameMenu.xPreviewPairSecondary.xSelectedItem.txDisplayImage, new Vector2(598, 112 + nYAdder), null,
                                 cThisCol * fAlpha, 0.0f, Utility.PointToVector2(xInGameMenu.xPreviewPairSecondary.xSelectedItem.txDisplayImage.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(ShopMenu.txShopMenuPreviewArrow, new Vector2(570, 112 + nYAdder), null, cThisCol * fAlpha, 0.0f, Utility.PointToVector2(ShopMenu.txShopMenuPreviewArrow.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                //Stat Changes
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, "Stats", new Vector2(570, 134 + nYAdder), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString("Stats") / 2),
                                          fScale, Color.White * fAlpha, Color.Black * 0.6f * fAlpha, false);

                for (int P = 0; P < xInGameMenu.xPreviewPairSecondary.lxStatChanges.Count; P++)
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Reg7, xInGameMenu.xPreviewPairSecondary.lxStatChanges[P].sString, new Vector2(530, 141 + 12 * P + nYAdder),
                                          Vector2.Zero, fScale, xInGameMenu.xPreviewPairSecondary.lxStatChanges[P].cColor * fAlpha, Color.Black * 0.7f * fAlpha, false);
                }
            }
        }

        public void _InGameMenu_RenderCraftCategorySelect(float fScale, float fAlpha, float fYPos, string sText, InGameMenu.CraftingView.CategorySorting enCategory, Color cThisCol)
        {
            Color cTextColor = Color.DimGray;
            if (xInGameMenu.xCraftingView.enMenuLevel == InGameMenu.CraftingView.MenuLevel.Category) cTextColor = Color.DarkGray;
            if (xInGameMenu.xCraftingView.enSelectedCategory == enCategory)
            {
                spriteBatch.Draw(InGameMenu.txCursor_Category, new Vector2(206, fYPos), null,
                                 cThisCol * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txCursor_Category.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                if (cThisCol == Color.White) cTextColor = Color.White;
            }
            _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sText, new Vector2(217, fYPos), new Vector2(0, FontManager.Reg7.MeasureString(sText).Y / 2),
                                      1f, cTextColor, Color.Black * 0.35f, false);
            
        }

        public void _InGameMenu_RenderInventoryCategorySelect(float fScale, float fAlpha, float fYPos, string sText, InGameMenu.InventoryView.CategorySorting enCategory, Color cThisCol)
        {
            Color cTextColor = Color.DimGray;
            if (xInGameMenu.xInventoryView.enMenuLevel == InGameMenu.InventoryView.MenuLevel.Category) cTextColor = Color.DarkGray;
            if (xInGameMenu.xInventoryView.enSelectedCategory == enCategory)
            {
                spriteBatch.Draw(InGameMenu.txCursor_Category, new Vector2(206, fYPos), null,
                                 cThisCol * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txCursor_Category.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                if (cThisCol == Color.White) cTextColor = Color.White;
            }

            if (xInGameMenu.xInventoryView.enEquipOverride == InGameMenu.InventoryView.EquipOverride.None)
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sText, new Vector2(217, fYPos), new Vector2(0, FontManager.Reg7.MeasureString(sText).Y / 2),
                                          1f, cTextColor, Color.Black * 0.35f, false);
            else if (xInGameMenu.xInventoryView.enEquipOverride == InGameMenu.InventoryView.EquipOverride.Hat && enCategory != InGameMenu.InventoryView.CategorySorting.Hats)
            {
                cTextColor = Color.Black * 0.5f;
                spriteBatch.DrawString(FontManager.Reg7, sText, new Vector2(217, fYPos), cTextColor * fAlpha, 0.0f, new Vector2(0, FontManager.Reg7.MeasureString(sText).Y / 2),
                                       fScale, SpriteEffects.None, 0.0f);
            }
            else if (xInGameMenu.xInventoryView.enEquipOverride == InGameMenu.InventoryView.EquipOverride.Facegear && enCategory != InGameMenu.InventoryView.CategorySorting.Facegear)
            {
                cTextColor = Color.Black * 0.5f;
                spriteBatch.DrawString(FontManager.Reg7, sText, new Vector2(217, fYPos), cTextColor * fAlpha, 0.0f, new Vector2(0, FontManager.Reg7.MeasureString(sText).Y / 2),
                                       fScale, SpriteEffects.None, 0.0f);
            }
            else if (xInGameMenu.xInventoryView.enEquipOverride == InGameMenu.InventoryView.EquipOverride.Weapons &&
                     (((int)enCategory) < ((int)InGameMenu.InventoryView.CategorySorting.OneHanded) || ((int)enCategory) > ((int)InGameMenu.InventoryView.CategorySorting.AllWeapons)))
            {
                cTextColor = Color.Black * 0.5f;
                spriteBatch.DrawString(FontManager.Reg7, sText, new Vector2(217, fYPos), cTextColor * fAlpha, 0.0f, new Vector2(0, FontManager.Reg7.MeasureString(sText).Y / 2),
                                       fScale, SpriteEffects.None, 0.0f);
            }
            else if (xInGameMenu.xInventoryView.enEquipOverride == InGameMenu.InventoryView.EquipOverride.QuickSlot && enCategory != InGameMenu.InventoryView.CategorySorting.Consumables
                && (((int)enCategory) < ((int)InGameMenu.InventoryView.CategorySorting.OneHanded) || ((int)enCategory) > ((int)InGameMenu.InventoryView.CategorySorting.AllWeapons)))
            {
                cTextColor = Color.Black * 0.5f;
                spriteBatch.DrawString(FontManager.Reg7, sText, new Vector2(217, fYPos), cTextColor * fAlpha, 0.0f, new Vector2(0, FontManager.Reg7.MeasureString(sText).Y / 2),
                                       fScale, SpriteEffects.None, 0.0f);
            }
            else
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sText, new Vector2(217, fYPos), new Vector2(0, FontManager.Reg7.MeasureString(sText).Y / 2),
                                          1f, cTextColor, Color.Black * 0.35f, false);
        }

        public void _InGameMenu_RenderSkillCategorySelect(float fScale, float fAlpha, float fXPos, float fYPos, string sText, InGameMenu.SkillView.CategorySorting enCategory, Color cThisCol)
        {
            Color cTextColor = Color.DimGray;
            if (xInGameMenu.xSkillView.enMenuLevel == InGameMenu.SkillView.MenuLevel.Category) cTextColor = Color.DarkGray;
            if (xInGameMenu.xSkillView.enSelectedCategory == enCategory)
            {
                spriteBatch.Draw(InGameMenu.txCursor_Category, new Vector2(fXPos - 11, fYPos), null,
                                 cThisCol * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txCursor_Category.Bounds.Center), fScale, SpriteEffects.None, 0.0f);

                if (cThisCol == Color.White) cTextColor = Color.White;
            }
            _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sText, new Vector2(fXPos, fYPos), new Vector2(0, FontManager.Reg7.MeasureString(sText).Y / 2),
                                      fScale, cTextColor * fAlpha, Color.Black * 0.35f * fAlpha, false);
        }
    }
}
