/*
 * Shows a shop preview while the local player stands inside recCollider. Update moves
 * iAppearCounter between 0 and 10, and Render, registered as a GUI component in OnAdd, draws
 * everything with alpha iAppearCounter / 10. Which extra-info object is set decides what is drawn.
 * Shadier info draws a price box with a cost icon and amount. Pin info draws a price box plus a
 * box with the pin's description. An equippable item also gets a stat comparison against the
 * player's gear, with a second comparison for accessories. All boxes are positioned relative to
 * v2PreviewBoxPlacement.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    public class ShowFreerangeShopPreviewOnProximityWatcher : Watcher
    {
        /// <summary>
        /// Cost type, amount and sale flag for one offer. When set, Render draws a price box for
        /// it.
        /// </summary>
        public class ShadierMerchantPriceInfo
        {
            public ShadierMerchantPriceInfo(Bagmen.CostType enCostType, int iCost, bool bOnSale)
            {
                this.enCostType = enCostType;
                this.iCost = iCost;
                this.bOnSale = bOnSale;
            }

            public Bagmen.CostType enCostType;
            public int iCost;
            public bool bOnSale;
        }

        /// <summary>
        /// The same price data as ShadierMerchantPriceInfo plus a PinInfo. The PinInfo's
        /// description and font are drawn in a box under the price.
        /// </summary>
        public class PinMerchantExtraInfo
        {
            public PinMerchantExtraInfo(PinInfo xPinInfo, Bagmen.CostType enCostType, int iCost, bool bOnSale)
            {
                this.xPinInfo = xPinInfo;
                this.enCostType = enCostType;
                this.iCost = iCost;
                this.bOnSale = bOnSale;
            }

            public PinInfo xPinInfo;
            public Bagmen.CostType enCostType;
            public int iCost;
            public bool bOnSale;
        }

        /// <summary>
        /// ItemCodex.ItemTypes.Null means there is no item, so no comparison preview is drawn.
        /// </summary>
        public ItemCodex.ItemTypes enEquipmentToCompareWith;
        /// <summary>
        /// Tested against the local player's transform position in Update, so it uses the same
        /// coordinates as that position.
        /// </summary>
        public Rectangle recCollider;
        public Vector2 v2PreviewBoxPlacement;
        public DelegateRenderComponent delRender;
        /// <summary>
        /// Ranges from 0 (hidden) to 10 (fully shown), one step per Update.
        /// </summary>
        public int iAppearCounter;
        public ShadierMerchantPriceInfo xShadierExtraInfo;
        public PinMerchantExtraInfo xPinMerchantExtraInfo;

        public ShowFreerangeShopPreviewOnProximityWatcher(ItemCodex.ItemTypes enEquipmentToCompareWith, Rectangle recCollider, Vector2 v2PreviewBoxPlacement)
        {
            this.enEquipmentToCompareWith = enEquipmentToCompareWith;
            this.recCollider = recCollider;
            this.v2PreviewBoxPlacement = v2PreviewBoxPlacement;
        }

        public override void OnAdd()
        {
            delRender = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);
        }

        public void Render(SpriteBatch spriteBatch)
        {
            float l_fAlpha = iAppearCounter / 10f;
            // At 0 nothing is drawn, and no item description is looked up.
            if (l_fAlpha == 0f) return;
            ItemDescription l_xItemToCompareWith;
            if (enEquipmentToCompareWith != ItemCodex.ItemTypes.Null) l_xItemToCompareWith = ItemCodex.GetItemDescription(enEquipmentToCompareWith);
            else l_xItemToCompareWith = null;
            Vector2 l_v2Pos = v2PreviewBoxPlacement;
            if (xShadierExtraInfo != null)
            {
                // Without an equippable-item preview, the price box moves 100 px down.
                if (l_xItemToCompareWith == null || !l_xItemToCompareWith.IsEquippable()) l_v2Pos.Y += 100;

                SpriteFont l_fontPrice = FontManager.Bold8Spacing1;
                string l_sCost = "" + xShadierExtraInfo.iCost;
                // The sale price is iCost times a spell variable, truncated to an integer. For
                // example, a factor of 0.75 would turn 15 into 11. The plain cost is shown unless
                // bOnSale is set.
                string l_sDiscountedCost = "" + (int)(xShadierExtraInfo.iCost * SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_ShadierMerchantSaleDiscount));
                if (xShadierExtraInfo.bOnSale) l_sCost = l_sDiscountedCost;

                Texture2D l_txCostIcon;
                // MaxHP, MaxEP, LuckPercentage and Essence each load their own icon. HP and every
                // other cost type load the luck icon.
                if (xShadierExtraInfo.enCostType == Bagmen.CostType.MaxHP) l_txCostIcon = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_tenacious");
                else if (xShadierExtraInfo.enCostType == Bagmen.CostType.MaxEP) l_txCostIcon = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_endurance");
                else if (xShadierExtraInfo.enCostType == Bagmen.CostType.LuckPercentage) l_txCostIcon = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_ladyluck");
                else if (xShadierExtraInfo.enCostType == Bagmen.CostType.Essence) l_txCostIcon = CAS.RegionContent.Load<Texture2D>("Items/DropAppearance/essence");
                else if (xShadierExtraInfo.enCostType == Bagmen.CostType.HP) l_txCostIcon = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_ladyluck");
                else l_txCostIcon = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_ladyluck");

                // The width is 16 px of padding plus the icon and text widths, and the height is
                // fixed at 28. For example, a 16 px icon and 20 px text give 52 px. The box is
                // centred 18 px above l_v2Pos.
                int l_iRectWidth = 16;
                l_iRectWidth += l_txCostIcon.Width;
                l_iRectWidth += (int)l_fontPrice.MeasureString(l_sCost).X;
                int l_iRectHeight = 28;

                Vector2 l_v2Pos2 = l_v2Pos + new Vector2(0, -18);
                Rectangle l_recPrice = new Rectangle((int)(l_v2Pos2.X - l_iRectWidth / 2), (int)(l_v2Pos2.Y - l_iRectHeight / 2), l_iRectWidth, l_iRectHeight);
                GUI.RenderBoxTypeA(spriteBatch, l_fAlpha, l_recPrice);
                // The icon's centre is 4 px plus half its width from the box's left edge. The text
                // starts 6 px after the icon's right edge and is centred vertically.
                int l_iRenderXPos = 4;
                l_iRenderXPos += l_txCostIcon.Width / 2;
                spriteBatch.Draw(l_txCostIcon, new Vector2(l_recPrice.X + l_iRenderXPos, l_recPrice.Y + l_recPrice.Height / 2), null, Color.White * l_fAlpha, 0, Utility.PointToVector2(l_txCostIcon), 1, SpriteEffects.None, 0);
                l_iRenderXPos += l_txCostIcon.Width / 2;
                l_iRenderXPos += 6;
                Program.game._RenderMaster_RenderTextWithOutline(l_fontPrice, l_sCost, new Vector2(l_recPrice.X + l_iRenderXPos, l_recPrice.Y + l_recPrice.Height / 2), Utility.Vector2_ToInts(new Vector2(0, l_fontPrice.MeasureString(l_sCost).Y / 2)), 1.0f, Color.White * l_fAlpha, Color.Black * 0.3f * l_fAlpha);
            }
            if (xPinMerchantExtraInfo != null)
            {
                int kMaxWidth = 300;
                SpriteFont hackFont = xPinMerchantExtraInfo.xPinInfo.fontDescription;
                string l_sDescription = xPinMerchantExtraInfo.xPinInfo.sDescription;
                // The description is cut to fit 300 px. The box is then sized to the cut text plus
                // 20 px of width and 10 px of height.
                l_sDescription = Utility.String_CutToSize(l_sDescription, kMaxWidth, hackFont);
                int l_iDescriptionHeight = (int)(hackFont.MeasureString(l_sDescription).Y + 10);
                kMaxWidth = (int)hackFont.MeasureString(l_sDescription).X + 20;

                // A taller description raises everything; for example, a height of 30 moves
                // l_v2Pos down by only 50. The price box's bottom ends 4 px above l_v2Pos.Y, where
                // the description box begins.
                l_v2Pos.Y += 80 - l_iDescriptionHeight;

                SpriteFont l_fontPrice = FontManager.Bold8Spacing1;
                string l_sCost = "" + xPinMerchantExtraInfo.iCost;
                string l_sDiscountedCost = "" + (int)(xPinMerchantExtraInfo.iCost * SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_ShadierMerchantSaleDiscount));
                if (xPinMerchantExtraInfo.bOnSale) l_sCost = l_sDiscountedCost;

                Texture2D l_txCostIcon;
                if (xPinMerchantExtraInfo.enCostType == Bagmen.CostType.MaxHP) l_txCostIcon = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_tenacious");
                else if (xPinMerchantExtraInfo.enCostType == Bagmen.CostType.MaxEP) l_txCostIcon = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_endurance");
                else if (xPinMerchantExtraInfo.enCostType == Bagmen.CostType.LuckPercentage) l_txCostIcon = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_ladyluck");
                else if (xPinMerchantExtraInfo.enCostType == Bagmen.CostType.Essence) l_txCostIcon = CAS.RegionContent.Load<Texture2D>("Items/DropAppearance/essence");
                else if (xPinMerchantExtraInfo.enCostType == Bagmen.CostType.HP) l_txCostIcon = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_ladyluck");
                else l_txCostIcon = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_ladyluck");

                int l_iRectWidth = 16;
                l_iRectWidth += l_txCostIcon.Width;
                l_iRectWidth += (int)l_fontPrice.MeasureString(l_sCost).X;
                int l_iRectHeight = 28;

                Vector2 l_v2Pos2 = l_v2Pos + new Vector2(0, -18);
                Rectangle l_recPrice = new Rectangle((int)(l_v2Pos2.X - l_iRectWidth / 2), (int)(l_v2Pos2.Y - l_iRectHeight / 2), l_iRectWidth, l_iRectHeight);
                GUI.RenderBoxTypeA(spriteBatch, l_fAlpha, l_recPrice);
                int l_iRenderXPos = 4;
                l_iRenderXPos += l_txCostIcon.Width / 2;
                spriteBatch.Draw(l_txCostIcon, new Vector2(l_recPrice.X + l_iRenderXPos, l_recPrice.Y + l_recPrice.Height / 2), null, Color.White * l_fAlpha, 0, Utility.PointToVector2(l_txCostIcon), 1, SpriteEffects.None, 0);
                l_iRenderXPos += l_txCostIcon.Width / 2;
                l_iRenderXPos += 6;
                Program.game._RenderMaster_RenderTextWithOutline(l_fontPrice, l_sCost, new Vector2(l_recPrice.X + l_iRenderXPos, l_recPrice.Y + l_recPrice.Height / 2), Utility.Vector2_ToInts(new Vector2(0, l_fontPrice.MeasureString(l_sCost).Y / 2)), 1.0f, Color.White * l_fAlpha, Color.Black * 0.3f * l_fAlpha);

                // The description box is centred horizontally on l_v2Pos, with its top at
                // l_v2Pos.Y. The text is centred in it by using half its measured size as the
                // origin.
                l_recPrice = new Rectangle((int)(l_v2Pos.X - kMaxWidth / 2), (int)l_v2Pos.Y, kMaxWidth, l_iDescriptionHeight);
                GUI.RenderBoxTypeA(spriteBatch, l_fAlpha, l_recPrice);
                Program.game._RenderMaster_RenderTextWithOutline(hackFont, l_sDescription, Utility.PointToVector2(l_recPrice.Center), Utility.Vector2_ToInts(hackFont.MeasureString(l_sDescription) / 2f), 1.0f, new Color(235, 204, 144) * l_fAlpha, Color.Black * 0.3f * l_fAlpha);
            }
            // Only equippable items get the comparison. Other items, or none, leave just the boxes
            // above.
            if (l_xItemToCompareWith == null || !l_xItemToCompareWith.IsEquippable()) return;
            // This fills xInGameMenu.xPreviewPair, which the following Render_Preview call draws,
            // so the two calls must stay in this order.
            Program.game._InGameMenu_Inventory_NewItemToPreview(l_xItemToCompareWith);
            // True only for an accessory when the player wears at least one accessory. In that
            // case, the main preview shifts 50 px right and a second preview against the accessory
            // slot is drawn 100 px to its left.
            bool l_bHasAccessories = l_xItemToCompareWith.lenCategory.Contains(ItemCodex.ItemCategories.Accessory) && (CAS.LocalPlayer.xEquipment.xAccessoryA != null || CAS.LocalPlayer.xEquipment.xAccessoryB != null);
            if (l_bHasAccessories)
            {
                l_v2Pos.X += 50;
            }
            // The preview is placed by subtracting the camera's top-left from l_v2Pos.
            Program.game.xHUD.Render_Preview(spriteBatch, Program.game.xInGameMenu.xPreviewPair, 1, l_fAlpha, l_v2Pos - CAS.Camera.v2TopLeft, true, "", false, true);
            if (l_bHasAccessories)
            {
                //Accessory preview
                Program.game._InGameMenu_Inventory_NewItemToPreview(l_xItemToCompareWith, Equipment.EquipSlot.DestAccessory);
                Program.game.xHUD.Render_Preview(spriteBatch, Program.game.xInGameMenu.xPreviewPair, 1, l_fAlpha, l_v2Pos - CAS.Camera.v2TopLeft - new Vector2(100, 0), true, "", false, true);
            }
        }

        public override void Update()
        {
            // Inside the collider the counter rises by one per frame up to 10; outside it falls by
            // one per frame to 0, which gives a 10-frame fade each way.
            if (recCollider.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
            {
                if (iAppearCounter < 10)
                {
                    iAppearCounter++;
                    return;
                }
            }
            else
            {
                if (iAppearCounter > 0) iAppearCounter--;
                return;
            }
        }
    }
}
