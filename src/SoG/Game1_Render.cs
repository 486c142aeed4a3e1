/*
 * Draws the shop's potion-assignment screen for one frame: three equipped-potion slots around a
 * main panel, a 5-by-2 grid of potions to pick from, a details panel and a centred help bar at the
 * bottom. Which slot is highlighted comes from xPotionAssignMenu.iSelectedPotionSlot, while
 * xShopMenu.bInContentWindow and iShopPosition decide whether the grid has focus and which cell is
 * hovered. The method expects spriteBatch to be already begun by the caller; it briefly ends and
 * restarts the batch to apply the "ShieldFlash" effect and leaves it begun with default
 * AlphaBlend/PointClamp settings.
 */
namespace SoG
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public partial class Game1 : Game
    {
        /// <summary>
        /// fAlpha multiplies every tint so the whole screen fades together; fScale applies only to
        /// the panel, top bar and help-bar draws, not to the slot, grid or title sprites.
        /// </summary>
        public void _ShopMenu_Render_PotionAssign(float fScale, float fAlpha)
        {
            Vector2 v2MainPos = new Vector2(330f, 235f);
            Vector2 position = new Vector2(330f, 104f);
            Color white = Color.White;
            Color gray = Color.Gray;
            // The panel and top bar are drawn with fScale around the origin from
            // Utility.PointToVector2, while the title below is drawn unscaled at a fixed corner.
            this.spriteBatch.Draw(ShopMenu.txPotionAssign_Main, v2MainPos, null, (this.xShopMenu.bInContentWindow ? white : white) * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txPotionAssign_Main), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.Draw(ShopMenu.txPotionAssign_Top, position, null, Color.White * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txPotionAssign_Top), fScale, SpriteEffects.None, 0f);
            this.spriteBatch.Draw(ShopMenu.txPotionAssign_Title, new Vector2(277f, 69f), null, Color.White * fAlpha);
            // Reused for every slot, grid cell and details lookup below; each branch assigns it
            // before it is drawn.
            Texture2D texture = null;
            // Slot selection index 0 is the left arrow, and it shows equipped-potion list entry 1,
            // not entry 0. The up arrow (selection 1) shows entry 0 and the right arrow (selection
            // 2) shows entry 2.
            Color cSlot = (this.xShopMenu.xPotionAssignMenu.iSelectedPotionSlot == 0) ? white : gray;
            Inventory.EquippedPotion lepPotion = CAS.LocalPlayer.xInventory.lxEquippedPotions[1];
            Texture2D iconPotionSmall;
            int iPulsePeriod = 40;
            // Triangle wave over 40 in-game frames, scaled to a peak of 0.35. For example, frame 0
            // gives 1 - 0 = 1, so 0.35; frame 19 gives 1 - 0.95, so 0.0175; frame 20 gives 0;
            // frame 39 gives 0.95, so 0.3325. The brightness therefore falls over the first
            // half-period and rises over the second.
            float fPulse = (this.xStateMaster.iInGameFrameUpdates % (iPulsePeriod / 2)) / ((float) (iPulsePeriod / 2));
            if ((this.xStateMaster.iInGameFrameUpdates % iPulsePeriod) < (iPulsePeriod / 2))
            {
                fPulse = 1f - fPulse;
            }
            fPulse *= 0.35f;
            this.spriteBatch.Draw(ShopMenu.txPotionAssign_ArrowLeft, new Vector2(245f, 95f), null, cSlot * fAlpha);
            // The lock threshold is the list index plus one. The left slot uses list entry 1, so
            // it is locked until iMaxPotions reaches 2.
            if (CAS.LocalPlayer.xInventory.iMaxPotions < 2)
            {
                texture = ShopMenu.txPotionAssign_Lock;
            }
            else if (lepPotion.enType == ItemCodex.ItemTypes.Null)
            {
                // An unlocked but empty slot shows a generic potion image; the small type icon is
                // only added below when a potion is set.
                texture = ItemCodex.GetItemDescription(ItemCodex.ItemTypes._Usable_PotionSingleDISPLAY).txDisplayImage;
            }
            else
            {
                texture = ItemCodex.GetItemDescription(lepPotion.enType).txDisplayImage;
            }
            this.spriteBatch.Draw(texture, new Vector2(278f, 110f), null, cSlot * fAlpha, 0f, Utility.PointToVector2(texture), 1f, SpriteEffects.None, 0f);
            // The flash overlay appears only while focus is on the slots, not in the grid. The
            // batch must be ended and restarted because a SpriteBatch takes its effect at Begin.
            // After the single arrow redraw, it is restarted without the effect so later draws are
            // not flashed. The pulse value drives the overlay's alpha.
            if (!this.xShopMenu.bInContentWindow && (this.xShopMenu.xPotionAssignMenu.iSelectedPotionSlot == 0))
            {
                this.spriteBatch.End();
                this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);
                this.spriteBatch.Draw(ShopMenu.txPotionAssign_ArrowLeft, new Vector2(245f, 95f), null, (cSlot * fAlpha) * fPulse);
                this.spriteBatch.End();
                this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
            }
            // Drawn after the flash pass so the type icon sits on top of the slot image, offset by
            // (12, 10) from the slot centre.
            if (lepPotion.enType != ItemCodex.ItemTypes.Null)
            {
                iconPotionSmall = Inventory.EquippedPotion.GetPotionSmallIconByType(lepPotion.enType);
                this.spriteBatch.Draw(iconPotionSmall, new Vector2(278f, 110f) + new Vector2(12f, 10f), null, cSlot * fAlpha, 0f, Utility.PointToVector2(iconPotionSmall), 1f, SpriteEffects.None, 0f);
            }
            cSlot = (this.xShopMenu.xPotionAssignMenu.iSelectedPotionSlot == 1) ? white : gray;
            lepPotion = CAS.LocalPlayer.xInventory.lxEquippedPotions[0];
            this.spriteBatch.Draw(ShopMenu.txPotionAssign_ArrowUp, new Vector2(314f, 81f), null, cSlot * fAlpha);
            // The up slot uses list entry 0, so it is locked only when iMaxPotions is below 1.
            if (CAS.LocalPlayer.xInventory.iMaxPotions < 1)
            {
                texture = ShopMenu.txPotionAssign_Lock;
            }
            else if (lepPotion.enType == ItemCodex.ItemTypes.Null)
            {
                texture = ItemCodex.GetItemDescription(ItemCodex.ItemTypes._Usable_PotionSingleDISPLAY).txDisplayImage;
            }
            else
            {
                texture = ItemCodex.GetItemDescription(lepPotion.enType).txDisplayImage;
            }
            this.spriteBatch.Draw(texture, new Vector2(330f, 110f), null, cSlot * fAlpha, 0f, Utility.PointToVector2(texture), 1f, SpriteEffects.None, 0f);
            if (!this.xShopMenu.bInContentWindow && (this.xShopMenu.xPotionAssignMenu.iSelectedPotionSlot == 1))
            {
                this.spriteBatch.End();
                this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);
                this.spriteBatch.Draw(ShopMenu.txPotionAssign_ArrowUp, new Vector2(314f, 81f), null, (cSlot * fAlpha) * fPulse);
                this.spriteBatch.End();
                this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
            }
            if (lepPotion.enType != ItemCodex.ItemTypes.Null)
            {
                iconPotionSmall = Inventory.EquippedPotion.GetPotionSmallIconByType(lepPotion.enType);
                this.spriteBatch.Draw(iconPotionSmall, new Vector2(330f, 110f) + new Vector2(12f, 10f), null, cSlot * fAlpha, 0f, Utility.PointToVector2(iconPotionSmall), 1f, SpriteEffects.None, 0f);
            }
            cSlot = (this.xShopMenu.xPotionAssignMenu.iSelectedPotionSlot == 2) ? white : gray;
            lepPotion = CAS.LocalPlayer.xInventory.lxEquippedPotions[2];
            this.spriteBatch.Draw(ShopMenu.txPotionAssign_ArrowRight, new Vector2(369f, 95f), null, cSlot * fAlpha);
            // The right slot uses list entry 2, so it needs iMaxPotions of at least 3.
            if (CAS.LocalPlayer.xInventory.iMaxPotions < 3)
            {
                texture = ShopMenu.txPotionAssign_Lock;
            }
            else if (lepPotion.enType == ItemCodex.ItemTypes.Null)
            {
                texture = ItemCodex.GetItemDescription(ItemCodex.ItemTypes._Usable_PotionSingleDISPLAY).txDisplayImage;
            }
            else
            {
                texture = ItemCodex.GetItemDescription(lepPotion.enType).txDisplayImage;
            }
            this.spriteBatch.Draw(texture, new Vector2(385f, 110f), null, cSlot * fAlpha, 0f, Utility.PointToVector2(texture), 1f, SpriteEffects.None, 0f);
            if (!this.xShopMenu.bInContentWindow && (this.xShopMenu.xPotionAssignMenu.iSelectedPotionSlot == 2))
            {
                this.spriteBatch.End();
                this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);
                this.spriteBatch.Draw(ShopMenu.txPotionAssign_ArrowRight, new Vector2(369f, 95f), null, (cSlot * fAlpha) * fPulse);
                this.spriteBatch.End();
                this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
            }
            if (lepPotion.enType != ItemCodex.ItemTypes.Null)
            {
                iconPotionSmall = Inventory.EquippedPotion.GetPotionSmallIconByType(lepPotion.enType);
                this.spriteBatch.Draw(iconPotionSmall, new Vector2(385f, 110f) + new Vector2(12f, 10f), null, cSlot * fAlpha, 0f, Utility.PointToVector2(iconPotionSmall), 1f, SpriteEffects.None, 0f);
            }
            // Exactly 10 cells are read, so lenPotionsAvailable must hold at least 10 entries.
            // Column is i % 5 with a step of 65 and row is i / 5 with a step of 57. For i = 7 that
            // gives column 2 and row 1, so the cell is at (171 + 130, 151 + 57) = (301, 208) and
            // the item is centred at (330, 231).
            for (int i = 0; i < 10; i++)
            {
                Vector2 this_vector2 = new Vector2(171f, 151f);
                this_vector2.X += (i % 5) * 0x41;
                this_vector2.Y += (i / 5) * 0x39;
                Vector2 itemPosition = this_vector2 + new Vector2(29f, 23f);
                // The cell is bright only when the grid has focus and the cursor is on it. The
                // selected-frame texture below follows iShopPosition even when focus is on the
                // slots.
                cSlot = (this.xShopMenu.bInContentWindow && (this.xShopMenu.iShopPosition == i)) ? white : gray;
                this.spriteBatch.Draw(InGameMenu.txItemBackground, this_vector2, null, cSlot * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                Texture2D txItemFrame_Selected = (this.xShopMenu.iShopPosition == i) ? InGameMenu.txItemFrame_Selected : InGameMenu.txItemFrame_NotSelected;
                texture = ItemCodex.GetItemDescription(this.xShopMenu.xPotionAssignMenu.lenPotionsAvailable[i]).txDisplayImage;
                this.spriteBatch.Draw(txItemFrame_Selected, itemPosition, null, cSlot * fAlpha, 0f, Utility.PointToVector2(txItemFrame_Selected), 1f, SpriteEffects.None, 0f);
                this.spriteBatch.Draw(texture, itemPosition, null, cSlot * fAlpha, 0f, Utility.PointToVector2(texture), 1f, SpriteEffects.None, 0f);
                iconPotionSmall = Inventory.EquippedPotion.GetPotionSmallIconByType(this.xShopMenu.xPotionAssignMenu.lenPotionsAvailable[i]);
                this.spriteBatch.Draw(iconPotionSmall, itemPosition + new Vector2(14f, 12f), null, cSlot * fAlpha, 0f, Utility.PointToVector2(iconPotionSmall), 1f, SpriteEffects.None, 0f);
                // Compares the cell's potion type with each equipped slot and draws the equipped
                // marker once per match. If several slots hold the same type, the marker is drawn
                // at the same spot once for each.
                foreach (Inventory.EquippedPotion potion3 in this.xLocalPlayer.xInventory.lxEquippedPotions)
                {
                    if (potion3.enType == this.xShopMenu.xPotionAssignMenu.lenPotionsAvailable[i])
                    {
                        this.spriteBatch.Draw(InGameMenu.txItem_EquippedE, itemPosition + new Vector2(20f, -15f), null, cSlot * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItem_EquippedE), 1f, SpriteEffects.None, 0f);
                    }
                }
            }
            // Maps the selected slot back to its list index using the same left=1, up=0, right=2
            // mapping as the slot drawing above.
            int index = 0;
            if (this.xShopMenu.xPotionAssignMenu.iSelectedPotionSlot == 0)
            {
                index = 1;
            }
            else if (this.xShopMenu.xPotionAssignMenu.iSelectedPotionSlot == 2)
            {
                index = 2;
            }
            // While focus is on the slots, the details panel describes the selected slot: LOCKED
            // when its list index is at or past iMaxPotions (matching the lock checks above),
            // EMPTY when it holds no potion. Otherwise, including a filled slot, it describes the
            // grid potion at iShopPosition.
            if (!this.xShopMenu.bInContentWindow && (index >= CAS.LocalPlayer.xInventory.iMaxPotions))
            {
                this._InGameMenu_RenderItemDetails(fScale, fAlpha, Color.White, ItemCodex.ItemTypes._PotionType_LOCKED, -new Vector2(85f, 11f), true, false);
            }
            else if (!this.xShopMenu.bInContentWindow && (CAS.LocalPlayer.xInventory.lxEquippedPotions[index].enType == ItemCodex.ItemTypes.Null))
            {
                this._InGameMenu_RenderItemDetails(fScale, fAlpha, Color.White, ItemCodex.ItemTypes._PotionType_EMPTY, -new Vector2(85f, 11f), true, false);
            }
            else
            {
                this._InGameMenu_RenderItemDetails(fScale, fAlpha, Color.White, this.xShopMenu.xPotionAssignMenu.lenPotionsAvailable[this.xShopMenu.iShopPosition], -new Vector2(85f, 11f), true, false);
            }
            Vector2 this_vectorhelp = new Vector2(332f, 338f);
            this.spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot, this_vectorhelp, null, Color.White * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txWindow_HelpBarBot.Bounds.Center), fScale, SpriteEffects.None, 0f);
            bool bIsGamepad = this.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360;
            SpriteFont font = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            // First pass: measures the total width of all help entries so the row can be centered
            // on this_vectorhelp.X. The font is chosen per entry, as in the draw pass below.
            float fTotalWidth = 0f;
            // Each entry's font is chosen here exactly as in the draw loop. That keeps the summed
            // width equal to the final fOffset, so the row stays centred.
            for (int j = 0; j < this.xInGameMenu.axEntriesBot.Length; j++)
            {
                font = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                if (this.xInGameMenu.axEntriesBot[j].bIsTranslated)
                {
                    font = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                }
                fTotalWidth += this.xInGameMenu.axEntriesBot[j].MeasureWidth(bIsGamepad, font);
            }
            float fOffset = 0f;
            for (int k = 0; k < this.xInGameMenu.axEntriesBot.Length; k++)
            {
                // The left edge of the row is the centre minus half the total width, with fOffset
                // added for each entry already drawn. The result goes through
                // Utility.Vector2_ToInts before use.
                Vector2 this_vector1 = Utility.Vector2_ToInts(new Vector2((this_vectorhelp.X - (fTotalWidth / 2f)) + fOffset, this_vectorhelp.Y - 7f));
                // Only the Keyboard and Gamepad360 modes draw anything; in any other mode the loop
                // runs without drawing and without advancing fOffset.
                if (this.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
                {
                    // The key cap is built from three pieces around the key text width x. The left
                    // cap goes at 0, the middle strip at 4 with width x + 2, and the right cap at
                    // 6 + x; the key text goes at 5 and the action label at 13 + x. With x = 10,
                    // for example, the right cap is at 16 and the label at 23.
                    float x = FontManager.Reg7.MeasureString(this.xInGameMenu.axEntriesBot[k].sKeyString).X;
                    this.spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyLeft, this_vector1 + new Vector2(0f, 1f), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    this.spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyMid, this_vector1 + new Vector2(4f, 1f), new Rectangle?(new Rectangle(0, 0, ((int) x) + 2, 14)), Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    this.spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyRight, this_vector1 + new Vector2(6f + x, 1f), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    this.spriteBatch.DrawString(FontManager.Reg7, this.xInGameMenu.axEntriesBot[k].sKeyString, this_vector1 + new Vector2(5f, 0f), Color.Black * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    font = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    if (this.xInGameMenu.axEntriesBot[k].bIsTranslated)
                    {
                        font = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                    }
                    this.spriteBatch.DrawString(font, this.xInGameMenu.axEntriesBot[k].sAction, this_vector1 + new Vector2(13f + x, 0f), Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    this._RenderMaster_RenderTextWithOutline(font, this.xInGameMenu.axEntriesBot[k].sAction, this_vector1 + new Vector2(13f + x, 0f), Vector2.Zero, 1f, Color.White * fAlpha, (Color.Black * fAlpha) * 0.7f, false);
                    // The advance uses MeasureWidth with bIsGamepad, the same call as the
                    // measuring pass, rather than the key-cap arithmetic above.
                    fOffset += this.xInGameMenu.axEntriesBot[k].MeasureWidth(bIsGamepad, font);
                }
                else if (this.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
                {
                    // The button image comes from the entry's bound gamepad button, and its pixel
                    // width sets where the label starts: 7 pixels past that width.
                    Texture2D textureFromGamepadButton = Utility.GetTextureFromGamepadButton(this.xInGameMenu.axEntriesBot[k].xButton.Button);
                    float fButtonWidth = textureFromGamepadButton.Width;
                    this.spriteBatch.Draw(textureFromGamepadButton, this_vector1 + new Vector2(0f, 2f), null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    font = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    if (this.xInGameMenu.axEntriesBot[k].bIsTranslated)
                    {
                        font = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                    }
                    this._RenderMaster_RenderTextWithOutline(font, this.xInGameMenu.axEntriesBot[k].sAction, this_vector1 + new Vector2(7f + fButtonWidth, 0f), Vector2.Zero, 1f, Color.White * fAlpha, (Color.Black * fAlpha) * 0.7f, false);
                    fOffset += this.xInGameMenu.axEntriesBot[k].MeasureWidth(bIsGamepad, font);
                }
            }
        }
    }
}
