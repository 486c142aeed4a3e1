/*
 * Small game-side helpers and renderers for the in-game menu and the shop menu, all on the shared
 * Game1 partial class. The helpers work out refund costs and quick-slot numbers, pair game buttons
 * with their menu twins, craft, equip to quick slots and play landing coin sounds. The renderers
 * read cursor, scroll and menu-level state from xInGameMenu, xShopMenu and the local player, and
 * draw it through spriteBatch, which must already be open when they are called. Several grids show
 * only a window of rows starting at a row scroll offset. The pin and stats pages end and reopen
 * the batch with other settings, and always leave a plain deferred batch open at the end. The
 * inventory page also writes state: the left info texts and the preview item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The money one refunded skill point costs; it grows with the player's level.
        /// </summary>
        public int _InGameMenu_Skills_GetRefundCost()
        {
            // Grows linearly: a level 7 player pays 70 per refunded point.
            return xLocalPlayer.xViewStats.iLevel * 10;
        }

        /// <summary>
        /// Turns an equipment-view cursor cell into a zero-based quick slot, or -1 for the attack
        /// cell and -2 for the shield cell. The keyboard grid is the slots in order; the gamepad
        /// has its face-button cluster (cells 0-3, X A Y B) followed by slots 3-10 in cells 4-11.
        /// </summary>
        public int _InGameMenu_Equipment_GetAdjustedQuickslotSelection(int iCursorPosition)
        {
            // On keyboard, and in any mode other than the 360 gamepad, the cursor cell already is
            // the zero-based slot.
            if (xInput_Game.enControlMode != LocalInputHelper.ControlMode.Gamepad360)
                return iCursorPosition;
            // Cells past the face-button cluster map straight to slots: cell 4 gives 2 and cell 11
            // gives 9.
            if (iCursorPosition >= 4)
                return iCursorPosition - 2;
            // A is cell 1, Y is cell 2, B is cell 3, and X or any other button is cell 0, so more
            // than one binding can land on cell 0.
            Func<GameButton, int> GetCell = xButton => xButton.Button == Buttons.A ? 1 : xButton.Button == Buttons.Y ? 2 : xButton.Button == Buttons.B ? 3 : 0;
            // Attack is tested first, then shield, then the two spells, so the first of these
            // bound to the cell decides the result.
            if (GetCell(xInput_Game.Attack) == iCursorPosition)
                return -1;
            if (GetCell(xInput_Game.Shield) == iCursorPosition)
                return -2;
            if (GetCell(xInput_Game.Spell01) == iCursorPosition)
                return 0;
            if (GetCell(xInput_Game.Spell02) == iCursorPosition)
                return 1;
            // A cell that none of the four bindings maps to also gives -1, the same value as the
            // attack cell.
            return -1;
        }

        /// <summary>
        /// The menu input's button that stands where the given game input button stands.
        /// </summary>
        public GameButton _Options_GetButtonMenuSister(GameButton xGameButton)
        {
            // Works only because both input helpers list their buttons in the same order. The
            // button passed in must come from the game input's own list, or IndexOf gives -1.
            return xInput_Menu.lxAllButtons[xInput_Game.lxAllButtons.IndexOf(xGameButton)];
        }

        /// <summary>
        /// Uses up the recipe's ingredients from the local player's inventory and gives the
        /// crafted item, which counts toward the crafting trophy.
        /// </summary>
        public void _Crafting_CraftThatShit(Crafting.CraftSystem.CraftingRecipe xRecipe)
        {
            // Removes each ingredient in the amount the recipe asks for. Nothing here checks that
            // the player owns enough, so the caller has to check before crafting.
            foreach (KeyValuePair<ItemDescription, ushort> kvp in xRecipe.dxiIngredientList)
                xLocalPlayer.xInventory.RemoveItem(kvp.Key.enType, kvp.Value);
            // A recipe always makes exactly one item, whatever amounts went in.
            _Item_PickUp(xRecipe.xItemDescription.enType, xLocalPlayer, 1, false);
            // Recorded before the trophy check below, so a check that reads this collection
            // already sees the new item.
            xLocalPlayer.xJournalInfo.henUniqueCraftedItems.Add(xRecipe.xItemDescription.enType);
            _Trophies_CheckTrophy(Trophies.TrophyTypes.Crafting01);
        }

        /// <summary>
        /// Puts an item in the local player's quick slot iSlot (1-10). With bOnlyIfEmpty a taken
        /// slot is left alone, and then with bElseFirstEmpty the first empty slot is used.
        /// </summary>
        public bool _Item_TryToSetItemInQuickslot(ItemCodex.ItemTypes enItem, int iSlot, bool bOnlyIfEmpty, bool bElseFirstEmpty)
        {
            // iSlot is one-based (1-10) here, unlike the zero-based numbers that the equipment
            // cursor helper returns.
            Equipment xEquipment = xLocalPlayer.xEquipment;
            // Without bOnlyIfEmpty the item is put in the slot even when the slot is taken.
            if (bOnlyIfEmpty && xEquipment.GetQuickSlotByNumber(iSlot).enType != Equipment.QuickSlot.Type.Null)
            {
                if (!bElseFirstEmpty)
                    return false;
                // Range starts at 1, so the int default 0 from FirstOrDefault can only mean that
                // no slot is empty. With slots 1 and 2 taken and 3 free, this gives 3.
                iSlot = Enumerable.Range(1, 10).FirstOrDefault(i => xEquipment.GetQuickSlotByNumber(i).enType == Equipment.QuickSlot.Type.Null);
                if (iSlot == 0)
                    return false;
            }
            // The slot number is turned into an equipment slot, and the equip goes through the
            // common quick-equip path.
            _Item_QuickItemEquip(enItem, Equipment.GetEquipSlotByNumber(iSlot), xLocalPlayer);
            return true;
        }

        /// <summary>
        /// After the items moved this frame: a spewed coin that has come down makes its sound once.
        /// </summary>
        public void _Item_UpdatePostFall()
        {
            // Both the shared item table and the local-only table are scanned, so coins that exist
            // only on this machine also make the sound.
            foreach (Item xItem in dixItemList.Values.Concat(dixLocalItemList.Values))
            {
                // A coin sounds once its flight frames have all played, that is, once it has
                // landed.
                if (xItem.bMakeCoinSound && xItem.iFrameCount >= Item.iFlightFrames)
                {
                    // The flag is cleared before the cue plays, so later frames skip this coin.
                    xItem.bMakeCoinSound = false;
                    xSoundSystem.PlayCue("coinpickup01", xItem.xTransform.v2Pos);
                }
            }
        }

        /// <summary>
        /// The shopkeeper's line at the bottom of the screen: portrait and name plate when a mood
        /// is set, and the welcome text.
        /// </summary>
        private void _ShopMenu_Render_ShopkeeperDialogue(float fAlpha)
        {
            // While the shopkeeper talks on exit, the line stays fully visible even as the menu
            // fades out.
            float fAlpha2 = xShopMenu.bTalkOnExit ? 1f : fAlpha;
            // The box is centred horizontally, 50 pixels up from the bottom edge of the screen.
            Vector2 v2Anchor = new Vector2(xCamera.iScreenWidth * 0.5f, xCamera.iScreenHeight - 50);
            Vector2 v2HalfBox = new Vector2(DialogueSystem.txBorderBottom.Width, DialogueSystem.txBorderBottom.Height) / 2f;
            // Top-left corner of the box, rounded to whole pixels so the portrait and text offsets
            // below stay pixel-aligned.
            Vector2 v2Origin = Utility.Vector2_ToInts(v2Anchor - v2HalfBox);
            spriteBatch.Draw(DialogueSystem.txBorderBottom, Utility.Vector2_ToInts(v2Anchor), null, Color.White * fAlpha2, 0, Utility.Vector2_ToInts(v2HalfBox), 1f, SpriteEffects.None, 0f);
            // With no mood there is no portrait or name plate, so the text starts near the left
            // edge of the box.
            if (xShopMenu.sPortraitMood == "")
            {
                xShopMenu.xTextBatch.Render(spriteBatch, v2Origin + new Vector2(11, 4), fAlpha2, TextBatch.TextAlignment.TopLeft, 1f);
                return;
            }
            // The mood string has to be a key of the character's expression table.
            Texture2D txPortrait = xShopMenu.xCharData.dstxExpressions[xShopMenu.sPortraitMood];
            // The origin is the bottom centre, so the portrait stands on a point 72 pixels below
            // the box top and 55 pixels in from its left edge.
            spriteBatch.Draw(txPortrait, v2Origin + new Vector2(55, 72), null, Color.White * fAlpha2, 0, new Vector2(txPortrait.Width / 2, txPortrait.Height), 1f, SpriteEffects.None, 0f);
            // The text is pushed 116 pixels right to clear the portrait.
            xShopMenu.xTextBatch.Render(spriteBatch, v2Origin + new Vector2(116, 4), fAlpha2, TextBatch.TextAlignment.TopLeft, 1f);
            Texture2D txNamePlate = DialogueSystem.txNamePlate;
            // When a category font for descriptions is loaded, the larger plate is used, and the
            // plate and name move down 2 pixels to fit it.
            if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
            {
                txNamePlate = DialogueSystem.txNamePlate_Large;
                v2Origin.Y += 2;
            }
            SpriteFont xFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
            spriteBatch.Draw(txNamePlate, v2Origin + new Vector2(17, 65), null, Color.White * fAlpha2, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            // The name is centred on the plate; it sits one pixel lower than the plate top because
            // of the 66 against 65 offset.
            spriteBatch.DrawString(xFont, xShopMenu.xCharData.sName, v2Origin + new Vector2(17, 66) + Utility.Vector2_ToInts(new Vector2(txNamePlate.Width, txNamePlate.Height) / 2f),
                Color.White * fAlpha2, 0, Utility.Vector2_ToInts(xFont.MeasureString(xShopMenu.xCharData.sName) / 2f), 1f, SpriteEffects.None, 0f);
        }

        /// <summary>The label button of a pre-menu entry, by the entry IDs the shop input acts on.</summary>
        private Texture2D _ShopMenu_GetPreMenuButton(int iEntry)
        {
            // The entry IDs in the shop's entry list are positions in the array below.
            RenderMaster.LocalizedTextures x = RenderMaster.xLocalizedTextures;
            // Position 19 switches between the show and hide pet labels based on the pet's current
            // state. Position 20 repeats the buy label, so two entry IDs draw the same button.
            DerivedTexture[] axButtons =
            {
                x.txShop_BuyButton, x.txShop_SellButton, x.txShop_CraftButton, x.txShop_TalkButton, x.txShop_HairCutButton, x.txShop_ColorSwapButton,
                x.txShop_FeedButton, x.txShop_NameChangeButton, x.txShop_BringButton, x.txShop_StayButton, x.txShop_PetStyleButton, x.txShop_SwapButton,
                x.txShop_PerksButton, x.txShop_MoldEssenceButton, x.txShop_StatsButton, x.txShop_TrophiesButton, x.txShop_UnlockablesButton, x.txShop_HighscoreButton,
                x.txShop_SellMiscButton, xLocalPlayer.xEquipment.bHidePet ? x.txShop_ShowPetButton : x.txShop_HidePetButton, x.txShop_BuyButton, x.txShop_Duplicate, x.txShop_Lumber, x.txShop_PotionAssign,
                x.txShop_Treats, x.txShop_Curses, x.txShop_Dojo, x.txShop_Nightmares, x.txShop_BuyEssence, x.txShop_SellEssence,
                x.txShop_BuyTamingItem, x.txShop_SwapTamingItem, x.txShop_ArcadiaSwapPets, x.txShop_ArcadiaExpandPets, x.txShop_CinemaRecent, x.txShop_CinemaHighScore,
                x.txShop_CinemaFavorites, x.txShop_CinemaPublic, x.txShop_CinemaFriends, x.txShop_CinemaSettings, x.txShop_Pins, x.txShop_Catalysts,
                x.txShop_TransmuteTalents, x.txShop_SeedPlant,
            };
            // An entry outside the table draws the null texture instead of throwing. For example,
            // entry 2 gives the craft label and entry 99 gives the null texture.
            return iEntry >= 0 && iEntry < axButtons.Length ? (Texture2D)axButtons[iEntry] : RenderMaster.txNullTex;
        }

        /// <summary>
        /// The shop's first page: the title, one button per entry in liEntries with the cursor's
        /// entry lit, and the shopkeeper's welcome line.
        /// </summary>
        public void _ShopMenu_Render_PreMenu(float fScale, float fAlpha)
        {
            Vector2 v2MenuStart = new Vector2(334, 180);
            // Each entry takes 22 pixels of the middle strip. With 4 entries the strip is 88 high
            // and the origin Y is 53, so the panel is centred on Y 180.
            int iMidHeight = xShopMenu.liEntries.Count * 22;
            Vector2 v2Origin = new Vector2(71, iMidHeight / 2 + 9);
            // The three panel parts share one position and differ only by origin: the top at the
            // origin, the middle strip 9 pixels below it, and the bottom below the strip.
            spriteBatch.Draw(ShopMenu.txPreMenuTop, v2MenuStart, null, Color.White * fAlpha, 0f, v2Origin, fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(ShopMenu.txPreMenuMid, v2MenuStart, new Rectangle(0, 0, 143, iMidHeight), Color.White * fAlpha, 0f, v2Origin + new Vector2(0, -9), fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(ShopMenu.txPreMenuBot, v2MenuStart, null, Color.White * fAlpha, 0f, v2Origin + new Vector2(0, -9 - iMidHeight), fScale, SpriteEffects.None, 0f);
            // The title box's origin puts its bottom edge on the top edge of the panel.
            spriteBatch.Draw(xShopMenu.txTitleBox, v2MenuStart, null, Color.White * fAlpha, 0f, new Vector2(xShopMenu.txTitleBox.Width / 2, v2Origin.Y + xShopMenu.txTitleBox.Height), fScale, SpriteEffects.None, 0f);
            for (int i = 0; i < xShopMenu.liEntries.Count; i++)
            {
                Texture2D txButton = _ShopMenu_GetPreMenuButton(xShopMenu.liEntries[i]);
                // Picks between white and grey by whether this entry is the one the cursor is on.
                Color cEntry = _BoolBasedColorChange(Color.White, new Color(120, 120, 120), i == xShopMenu.iPreMenuPosition);
                // Each button sits 22 pixels below the last, starting at the top of the middle
                // strip.
                spriteBatch.Draw(txButton, v2MenuStart, null, cEntry * fAlpha, 0f, new Vector2(txButton.Width / 2, v2Origin.Y - 9 - 22 * i), fScale, SpriteEffects.None, 0f);
            }
            _ShopMenu_Render_ShopkeeperDialogue(fAlpha);
        }

        /// <summary>
        /// The stylist's haircuts: five to a row, three rows in view from iScrollOffset, each
        /// with its price, beside the preview of the player and the player's money.
        /// </summary>
        public void _ShopMenu_Render_Haircut(float fScale, float fAlpha)
        {
            Vector2 v2Center = new Vector2(320, 170);
            spriteBatch.Draw(ShopMenu.txStylistMenuHaircutContent, v2Center, null, Color.White * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txStylistMenuHaircutContent), fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(ShopMenu.txStylistHaircutTitle, v2Center + new Vector2(0, -ShopMenu.txStylistMenuHaircutContent.Height / 2), null, Color.White * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txStylistHaircutTitle), fScale, SpriteEffects.None, 0f);
            List<HairdoDisplay> lxCuts = xShopMenu.xHairStylistView.lxHaircutList;
            // Draws only the three visible rows of five. With iScrollOffset 2 that is indices 10
            // to 24, cut short at the end of the list.
            for (int i = xShopMenu.iScrollOffset * 5; i < lxCuts.Count && i < (xShopMenu.iScrollOffset + 3) * 5; i++)
            {
                // Columns are 40 apart and rows 44 apart, counted from the first visible row.
                // Index 12 at offset 2 is column 2 of visible row 0, so it sits at (-70, -50) from
                // the centre.
                Vector2 v2Cell = v2Center + new Vector2(-150 + 40 * (i % 5), -50 + 44 * (i / 5 - xShopMenu.iScrollOffset));
                Texture2D txBox = i == xShopMenu.iShopPosition ? ShopMenu.txStylistFaceboxSelected : ShopMenu.txStylistFacebox;
                spriteBatch.Draw(txBox, v2Cell, null, Color.White * fAlpha, 0f, Utility.PointToVector2(txBox), fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(lxCuts[i].txDisplayImage, v2Cell, null, Color.White * fAlpha, 0f, Utility.PointToVector2(lxCuts[i].txDisplayImage), fScale, SpriteEffects.None, 0f);
                string sCost = lxCuts[i].iCost.ToString();
                // A price the player cannot afford is drawn in crimson.
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sCost, v2Cell + new Vector2(0, 18), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sCost) / 2), fScale,
                    (lxCuts[i].iCost > xLocalPlayer.xInventory.GetMoney() ? Color.Crimson : Color.White) * fAlpha, Color.Black * 0.5f * fAlpha, false);
            }
            // The same preview box is used on the colour page, at the same place.
            _ShopMenu_Render_StylistPreview(v2Center + new Vector2(110, -10), fScale, fAlpha);
        }

        /// <summary>
        /// The stylist's colours: the four clothing parts on the left (hair, poncho, shirt, pants)
        /// and their 30 colours in rows of six, the cursor's colour framed.
        /// </summary>
        public void _ShopMenu_Render_ColorSwap(float fScale, float fAlpha)
        {
            Vector2 v2Center = new Vector2(320, 170);
            spriteBatch.Draw(ShopMenu.txStylistMenuColorSwapContent, v2Center, null, Color.White * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txStylistMenuColorSwapContent), fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(ShopMenu.txStylistColorSwapTitle, v2Center + new Vector2(0, -ShopMenu.txStylistMenuColorSwapContent.Height / 2), null, Color.White * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txStylistColorSwapTitle), fScale, SpriteEffects.None, 0f);
            // Selects which of the four parts the cursor is on, and so which palette table the
            // swatches below come from.
            int iCategory = xShopMenu.xHairStylistView.iSelectedColorCategory;
            string[] asParts = { "MainMenu_CreateCharacter_Hair", "MainMenu_CreateCharacter_Poncho", "MainMenu_CreateCharacter_Shirt", "MainMenu_CreateCharacter_Pants" };
            for (int i = 0; i < 4; i++)
            {
                string sPart = CAS.GetLibraryText("Menus", asParts[i]);
                _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, sPart, v2Center + new Vector2(-150, -40 + 22 * i), Vector2.Zero, fScale,
                    (i == iCategory ? Color.White : new Color(120, 120, 120)) * fAlpha, Color.Black * 0.5f * fAlpha, false);
            }
            Dictionary<PlayerPalette.PonchoColors, PlayerPalette.PaletteData>[] adenPalettes = { PlayerPalette.denHairPalettes, PlayerPalette.denPonchoPalettes, PlayerPalette.denShirtPalettes, PlayerPalette.denPantPalettes };
            // 30 swatches in rows of six, so five rows. Each swatch index is used as a colour key
            // in all four tables.
            for (int i = 0; i < 30; i++)
            {
                Vector2 v2Cell = v2Center + new Vector2(-50 + 22 * (i % 6), -40 + 22 * (i / 6));
                PlayerPalette.PaletteData xPalette;
                // The swatch shows the middle colour of the palette: a 5-entry palette uses entry
                // 2. A missing key or an empty palette shows grey.
                Color cSwatch = adenPalettes[iCategory].TryGetValue((PlayerPalette.PonchoColors)i, out xPalette) && xPalette.av4Palette.Length > 0 ? new Color(xPalette.av4Palette[xPalette.av4Palette.Length / 2]) : Color.Gray;
                // The framed pick shows only while the cursor is inside the content window.
                Texture2D txPick = xShopMenu.bInContentWindow && i == xShopMenu.iShopPosition ? ShopMenu.txStylistColorPickSelected : ShopMenu.txStylistColorPick;
                spriteBatch.Draw(txPick, v2Cell, null, cSwatch * fAlpha, 0f, Utility.PointToVector2(txPick), fScale, SpriteEffects.None, 0f);
            }
            _ShopMenu_Render_StylistPreview(v2Center + new Vector2(110, -10), fScale, fAlpha);
        }

        /// <summary>The stylist's preview box with the pre-rendered look and the player's money.</summary>
        private void _ShopMenu_Render_StylistPreview(Vector2 v2Pos, float fScale, float fAlpha)
        {
            spriteBatch.Draw(ShopMenu.txStylistPreviewBox, v2Pos, null, Color.White * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txStylistPreviewBox), fScale, SpriteEffects.None, 0f);
            GlobalData.MainMenu.CharacterDisplay xDisplay = xShopMenu.xHairStylistView.xPreviewDisplay;
            // The look is drawn only once its pre-rendered target exists; the box and money still
            // draw without it.
            if (xDisplay != null && xDisplay.rt2dPreRender != null)
                spriteBatch.Draw(xDisplay.rt2dPreRender, v2Pos, null, Color.White * fAlpha, 0f, new Vector2(75, 75), fScale, SpriteEffects.None, 0f);
            string sMoney = xLocalPlayer.xInventory.GetMoney().ToString();
            spriteBatch.Draw(ShopMenu.txShopMenuGoldBox, v2Pos + new Vector2(0, 70), null, Color.White * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txShopMenuGoldBox), fScale, SpriteEffects.None, 0f);
            _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, sMoney, v2Pos + new Vector2(0, 70), Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString(sMoney) / 2), fScale, Color.White * fAlpha, Color.Black * 0.35f * fAlpha, false);
        }

        /// <summary>
        /// Feeding the pet: the five food kinds (HP, SP, damage, crit, speed) and the owned food
        /// of the chosen kind, three to a row, with what each gives.
        /// </summary>
        public void _ShopMenu_Render_FeedMenu(float fScale, float fAlpha)
        {
            Vector2 v2Center = new Vector2(320, 170);
            spriteBatch.Draw(ShopMenu.txPetItemList, v2Center, null, Color.White * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txPetItemList), fScale, SpriteEffects.None, 0f);
            Texture2D[] atxKinds = { ShopMenu.txPetFeed_Health, ShopMenu.txPetFeed_Mana, ShopMenu.txPetFeed_Damage, ShopMenu.txPetFeed_Crit, ShopMenu.txPetFeed_Speed };
            // The food kind the cursor chose is white and the other kinds are grey.
            for (int i = 0; i < atxKinds.Length; i++)
                spriteBatch.Draw(atxKinds[i], v2Center + new Vector2(-100, -50 + 25 * i), null, (i == xShopMenu.xPetMenu.iMenuSelection ? Color.White : new Color(120, 120, 120)) * fAlpha, 0f, Utility.PointToVector2(atxKinds[i]), fScale, SpriteEffects.None, 0f);
            List<Inventory.DisplayItem> lxFood = xShopMenu.lxCurrentDisplay;
            // Same windowed grid as the haircuts, but three columns: offset 1 shows indices 3 to
            // 11.
            for (int i = xShopMenu.iScrollOffset * 3; i < lxFood.Count && i < (xShopMenu.iScrollOffset + 3) * 3; i++)
            {
                // Index 7 at offset 1 is column 1 of visible row 1, so it sits at (0, 0) from the
                // centre.
                Vector2 v2Cell = v2Center + new Vector2(-40 + 40 * (i % 3), -40 + 40 * (i / 3 - xShopMenu.iScrollOffset));
                Texture2D txFrame = xShopMenu.bInContentWindow && i == xShopMenu.iShopPosition ? InGameMenu.txItemFrame_Selected : InGameMenu.txItemFrame_NotSelected;
                spriteBatch.Draw(txFrame, v2Cell, null, Color.White * fAlpha, 0f, Utility.PointToVector2(txFrame), fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(lxFood[i].xItemDescription.txDisplayImage, v2Cell, null, Color.White * fAlpha, 0f, Utility.PointToVector2(lxFood[i].xItemDescription.txDisplayImage), fScale, SpriteEffects.None, 0f);
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, lxFood[i].iAmount.ToString(), v2Cell + new Vector2(6, 6), Vector2.Zero, fScale, Color.White * fAlpha, Color.Black * 0.6f * fAlpha, false);
            }
            // Details appear only for a selected item that the pet food table knows; its bonus is
            // shown with a leading plus sign.
            if (xShopMenu.xSelectedItem != null && PetCodex.denxFoodInfo.ContainsKey(xShopMenu.xSelectedItem.xItemDescription.enType))
            {
                ItemDescription xFood = xShopMenu.xSelectedItem.xItemDescription;
                _ShopMenu_RenderGenericDetails(fScale, fAlpha, Color.White, xFood.sFullName, "+" + PetCodex.denxFoodInfo[xFood.enType].iBonusValue);
            }
        }

        /// <summary>
        /// Every pin of the codex, seven to a row; pins never seen show as unknown. The cursor's
        /// pin is framed and described.
        /// </summary>
        public void _ShopMenu_Render_PinMenu(float fScale, float fAlpha)
        {
            Vector2 v2TopLeft = new Vector2(180, 80);
            spriteBatch.Draw(ShopMenu.txPins_Info, new Vector2(320, 300), null, Color.White * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txPins_Info), fScale, SpriteEffects.None, 0f);
            List<Watchers.PlaceBadgeWatcher.BadgeRender> lxPins = xShopMenu.xPinMenu.lxBadgeRenders;
            // The batch is reopened in immediate mode with the colour-replace effect. Each pin
            // sets its own palette on the shader, and in immediate mode each draw uses the
            // parameters set at that moment.
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, dsxEffects["ColorReplace"].xEffect);
            for (int i = 0; i < lxPins.Count; i++)
            {
                Vector2 v2Cell = v2TopLeft + new Vector2(40 * (i % 7), 40 * (i / 7));
                bool bSeen = CAS.LocalRogueLikeData.henSeenPins.Contains(lxPins[i].xInfo.enType);
                // Unseen pins get no palette. They are tinted black, so the leftover palette does
                // not show.
                if (bSeen && lxPins[i].av4Palette != null)
                    RenderMaster.ChangeClothingSetInShader_IncompleteSet(dsxEffects["ColorReplace"].xEffect, lxPins[i].av4Palette);
                // Seen pins are white and unseen ones black, and every pin but the cursor's is
                // dimmed to 70 percent.
                Color cPin = (bSeen ? Color.White : Color.Black) * (i == xShopMenu.iShopPosition ? 1f : 0.7f) * fAlpha;
                // Only the top-left 20 by 21 pixels of the shape and symbol textures are drawn.
                spriteBatch.Draw(lxPins[i].txBadgeSmallShape, v2Cell, new Rectangle(0, 0, 20, 21), cPin, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                spriteBatch.Draw(lxPins[i].txBadgeSmallSymbol, v2Cell, new Rectangle(0, 0, 20, 21), cPin, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            }
            spriteBatch.End();
            // Back to a plain deferred batch without the effect, so the frame, the text and any
            // later drawing skip the palette shader.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
            // Guards the lookup, since the cursor can be outside the pin list.
            if (xShopMenu.iShopPosition >= 0 && xShopMenu.iShopPosition < lxPins.Count)
            {
                // Same seven-column layout as the loop above. The 10-pixel shift roughly centres
                // the frame on the pin.
                Vector2 v2Cell = v2TopLeft + new Vector2(40 * (xShopMenu.iShopPosition % 7), 40 * (xShopMenu.iShopPosition / 7));
                spriteBatch.Draw(InGameMenu.txItemFrame_Selected, v2Cell + new Vector2(10, 10), null, Color.White * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected), fScale, SpriteEffects.None, 0f);
                PinInfo xInfo = lxPins[xShopMenu.iShopPosition].xInfo;
                bool bSeen = CAS.LocalRogueLikeData.henSeenPins.Contains(xInfo.enType);
                // Unseen pins keep their name and description hidden.
                string sText = bSeen ? xInfo.sName + ": " + xInfo.sDescription : "???";
                // Cut to fit 300 pixels of the regular font before it is centred on the info
                // panel.
                sText = Utility.String_CutToSize(sText, 300, FontManager.Reg7);
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sText, new Vector2(320, 300), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sText) / 2), fScale, new Color(235, 204, 144) * fAlpha, new Color(18, 12, 8) * fAlpha, false);
            }
        }

        /// <summary>The bulletin board's local high scores: place, name, score and floor reached.</summary>
        public void _ShopMenu_Render_BulletinBoard_Highscore(float fScale, float fAlpha)
        {
            spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_BulletinBoard_HighScoreBg, new Vector2(321, 184), null, Color.White * fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_BulletinBoard_HighScoreBg), fScale, SpriteEffects.None, 0);
            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txShop_HighscoreButton, new Vector2(326, 58), null, Color.White * fAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txShop_HighscoreButton), fScale, SpriteEffects.None, 0);
            List<GlobalData.RogueLikePersistentData.HighScoreEntry> lxEntries = CAS.LocalRogueLikeData.lxHighScoreEntries;
            // At most ten entries are shown, even if more are stored.
            for (int i = 0; i < lxEntries.Count && i < 10; i++)
            {
                // Rows are 20 pixels apart; the score and the floor columns sit 170 and 240 pixels
                // right of the name.
                Vector2 v2Row = new Vector2(190, 82 + 20 * i);
                _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, (i + 1) + ". " + lxEntries[i].sCharacterName, v2Row, Vector2.Zero, fScale, Color.White * fAlpha, Color.Black * 0.5f * fAlpha, false);
                _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, lxEntries[i].iScore.ToString(), v2Row + new Vector2(170, 0), Vector2.Zero, fScale, Color.White * fAlpha, Color.Black * 0.5f * fAlpha, false);
                _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, lxEntries[i].iFloorProgress.ToString(), v2Row + new Vector2(240, 0), Vector2.Zero, fScale, Color.White * fAlpha, Color.Black * 0.5f * fAlpha, false);
            }
        }

        /// <summary>
        /// The bulletin board's stats and trivia: all stats as one text, 170 pixels of it in view
        /// from the board's scroll offset.
        /// </summary>
        public void _ShopMenu_Render_BulletinBoard_Stats(float fScale, float fAlpha)
        {
            spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_BulletinBoard_StatsBg, new Vector2(321, 184), null, Color.White * fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_BulletinBoard_StatsBg), fScale, SpriteEffects.None, 0);
            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_BulletinBoard_StatsTitle, new Vector2(326, 58), null, Color.White * fAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_BulletinBoard_StatsTitle), fScale, SpriteEffects.None, 0);
            string sAllStats = xShopMenu.xBulletinBoard.GetAllStatsAsString();
            Rectangle recView = new Rectangle(186, 80, 270, 170);
            // The current scissor rectangle is saved so that it can be put back after the clipped
            // text.
            Rectangle recScissorBackup = GraphicsDevice.ScissorRectangle;
            // The batch is ended first so that nothing already queued gets clipped, and reopened
            // with the scissor test on.
            spriteBatch.End();
            GraphicsDevice.ScissorRectangle = recView;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, new RasterizerState { ScissorTestEnable = true });
            // Scrolling moves the text up by the offset in pixels, and the scissor rectangle cuts
            // off whatever falls outside the 270 by 170 view.
            _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, sAllStats, new Vector2(recView.X, recView.Y + 3 - xShopMenu.xBulletinBoard.iScrollOffset), Vector2.Zero, fScale, Color.White * fAlpha, Color.Black * 0.5f * fAlpha, false);
            // The text is flushed while the scissor rectangle is still set; only then is the old
            // rectangle restored and a plain batch reopened.
            spriteBatch.End();
            GraphicsDevice.ScissorRectangle = recScissorBackup;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
            // Visible share of the text, capped at 1. Math.Max keeps an empty text from dividing
            // by zero. A 340-pixel text gives 0.5.
            float fView = Math.Min(1f, 170f / Math.Max(1f, FontManager.Bold8Spacing1.MeasureString(sAllStats).Y));
            // The knob position is the offset over the text height: an offset of 85 on 340 pixels
            // gives 0.25.
            _Menus_RenderGenericScrollbar(spriteBatch, new Vector2(464, 86), new Vector2(0, 8), RogueLikeUniqueResources.txRogueLike_BulletinBoard_ScrollBar, RogueLikeUniqueResources.txRogueLike_BulletinBoard_ScrollBoxTop,
                RogueLikeUniqueResources.txRogueLike_BulletinBoard_ScrollBoxMid, RogueLikeUniqueResources.txRogueLike_BulletinBoard_ScrollBoxBot, 150, fView,
                xShopMenu.xBulletinBoard.iScrollOffset / Math.Max(1f, FontManager.Bold8Spacing1.MeasureString(sAllStats).Y), Color.White, fAlpha, fScale);
        }

        /// <summary>
        /// The inventory page: the category list, the owned items of the chosen category five to
        /// a row (three rows in view from iScrollOffset) with their amounts, the cursor item's
        /// details below and, for gear, its comparison on the left; a usable item's open popup.
        /// </summary>
        public void _InGameMenu_RenderInventory(float fScale, float fAlpha)
        {
            InGameMenu.InventoryView xView = xInGameMenu.xInventoryView;
            // The content side is lit from the Inventory level onward, and the category list only
            // at the Category level.
            Color colContent = xView.enMenuLevel >= InGameMenu.InventoryView.MenuLevel.Inventory ? Color.White : Color.Gray;
            Color colCategory = xView.enMenuLevel == InGameMenu.InventoryView.MenuLevel.Category ? Color.White : Color.Gray;
            // Set on every draw. The non-equippable branch below can replace them for the same
            // frame.
            xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_InventoryTitle";
            xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_InventoryInfo";

            spriteBatch.Draw(InGameMenu.txWindow_CategorySelect, new Vector2(242, 175), null, colCategory * fAlpha, 0, Utility.PointToVector2(InGameMenu.txWindow_CategorySelect.Bounds.Center), fScale, SpriteEffects.None, 0f);
            // Passed to each label lookup, so it can use the alternate text when a SmallTitle font
            // is loaded.
            bool bHasEnglishVersion = FontManager.dsxCategoryFonts.ContainsKey("SmallTitle");
            // Triples of Y position, text ID and sort order; the loop reads them three at a time
            // and casts each part back.
            object[] axCategories =
            {
                98, "InGameMenu_Inventory_AllItems", InGameMenu.InventoryView.CategorySorting.All, 116, "InGameMenu_Inventory_Usable", InGameMenu.InventoryView.CategorySorting.Consumables,
                125, "InGameMenu_Inventory_CategoryHats", InGameMenu.InventoryView.CategorySorting.Hats, 134, "InGameMenu_Inventory_CategoryFacegear", InGameMenu.InventoryView.CategorySorting.Facegear,
                152, "InGameMenu_Inventory_Category1hWeapons", InGameMenu.InventoryView.CategorySorting.OneHanded, 161, "InGameMenu_Inventory_Category2hWeapons", InGameMenu.InventoryView.CategorySorting.TwoHanded,
                179, "InGameMenu_Inventory_CategoryAllWeapons", InGameMenu.InventoryView.CategorySorting.AllWeapons, 197, "InGameMenu_Inventory_CategoryShields", InGameMenu.InventoryView.CategorySorting.Shields,
                206, "InGameMenu_Inventory_CategoryArmor", InGameMenu.InventoryView.CategorySorting.Armor, 215, "InGameMenu_Inventory_CategoryShoes", InGameMenu.InventoryView.CategorySorting.Shoes,
                224, "InGameMenu_Inventory_CategoryAccessories", InGameMenu.InventoryView.CategorySorting.Accessories, 242, "InGameMenu_Inventory_KeyItems", InGameMenu.InventoryView.CategorySorting.KeyItems,
                251, "InGameMenu_Inventory_CategoryMisc", InGameMenu.InventoryView.CategorySorting.Misc,
            };
            for (int i = 0; i < axCategories.Length; i += 3)
                _InGameMenu_RenderInventoryCategorySelect(fScale, fAlpha, (int)axCategories[i], MiscTextLibrary_GetText("Menus", (string)axCategories[i + 1], bHasEnglishVersion), (InGameMenu.InventoryView.CategorySorting)axCategories[i + 2], colCategory);

            spriteBatch.Draw(InGameMenu.txWindow_MainContent, new Vector2(413, 203), null, colContent * fAlpha, 0, Utility.PointToVector2(InGameMenu.txWindow_MainContent.Bounds.Center), fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Background, new Vector2(571, 79), null, colContent * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            List<Inventory.DisplayItem> lxItems = xView.lxSortedInventoryView;
            // Rows beyond the three in view. Counts 0 to 15 give 0, since C# division truncates
            // -1/5 to 0. For 23 items it is 22/5 - 2 = 2.
            int iExtraRows = Math.Max(0, (lxItems.Count - 1) / 5 - 2);
            // The 172-pixel track is shared by all rows: 2 extra rows give a unit of 172/5 = 34,
            // and with no extra rows the unit is 57.
            int iUnit = 172 / (iExtraRows + 3);
            // The scroll offset is clamped to the extra rows. Offset 1 with 34-pixel units moves
            // the knob down 34.
            int iBarOffset = iUnit * Math.Min(xView.iScrollOffset, iExtraRows);
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 87 + iBarOffset), null, colContent * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            // The knob's middle is three units tall, one per visible row. With no extra rows it is
            // 171 pixels and fills the track.
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 89 + iBarOffset), new Rectangle(0, 0, 9, iUnit * 3), colContent * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 89 + iUnit * 3 + iBarOffset), null, colContent * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0f);

            // Draws only the three visible rows of five, from row iScrollOffset.
            for (int i = xView.iScrollOffset * 5; i < lxItems.Count && i < (xView.iScrollOffset + 3) * 5; i++)
            {
                // Cells are 56 pixels apart across and 57 down, counted from the first visible
                // row.
                Vector2 v2Cell = new Vector2(311 + 56 * (i % 5), 109 + 57 * (i / 5 - xView.iScrollOffset));
                // The selected frame shows only when the cursor is on the item and the focus is in
                // the item grid.
                bool bSelected = i == xView.iInventoryPosition && xView.enMenuLevel >= InGameMenu.InventoryView.MenuLevel.Inventory;
                Texture2D txFrame = bSelected ? InGameMenu.txItemFrame_Selected : InGameMenu.txItemFrame_NotSelected;
                spriteBatch.Draw(txFrame, v2Cell, null, colContent * fAlpha, 0f, Utility.PointToVector2(txFrame.Bounds.Center), fScale, SpriteEffects.None, 0f);
                Texture2D txItem = lxItems[i].xItemDescription.txDisplayImage;
                spriteBatch.Draw(txItem, v2Cell, null, colContent * fAlpha, 0f, Utility.PointToVector2(txItem.Bounds.Center), fScale, SpriteEffects.None, 0f);
                string sAmount = lxItems[i].iAmount.ToString();
                // Drawn at scale 1 whatever fScale is, centred 21 pixels below the cell.
                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sAmount, v2Cell + new Vector2(0, 21), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sAmount) / 2), 1f, colContent * fAlpha, Color.Black * 0.65f * fAlpha, false);
            }

            spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(413, 306), null, colContent * fAlpha, 0, Utility.PointToVector2(InGameMenu.txWindow_ItemInformation.Bounds.Center), fScale, SpriteEffects.None, 0f);
            // Stops after the empty info window when the cursor is outside the list or the focus
            // is still on the categories.
            if (xView.iInventoryPosition < 0 || xView.iInventoryPosition >= lxItems.Count || xView.enMenuLevel < InGameMenu.InventoryView.MenuLevel.Inventory)
                return;
            ItemDescription xSelected = lxItems[xView.iInventoryPosition].xItemDescription;
            _InGameMenu_RenderItemDetails(fScale, fAlpha, Color.White, xSelected.enType, true, true);
            if (xSelected.IsEquippable())
            {
                // The preview item is set before the preview is drawn, so the preview shows the
                // item under the cursor.
                _InGameMenu_Inventory_NewItemToPreview(xSelected);
                _InGameMenu_RenderPreview(fScale, fAlpha, new Vector2(132, 204), false);
            }
            else
            {
                // Replaces the info texts set at the top, for items that cannot be worn.
                xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_NonEquippableTitle";
                xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_NonEquippableInfo";
            }
            // A usable item's popup (ItemContext) under its cell.
            if (xView.xPopup.iPopupVariant >= 0)
                _InGameMenu_RenderPopupA(new Vector2(311 + 56 * (xView.iInventoryPosition % 5), 159 + 57 * (xView.iInventoryPosition / 5 - xView.iScrollOffset)), fScale, fAlpha, xView.xPopup.iPopupFade, xView.xPopup.iPopupPosition, xView.xPopup.lxOptionsToShow.ToArray());
        }

        /// <summary>
        /// The map page: the world map in the content window and the name of the selected
        /// location under it.
        /// </summary>
        public void _InGameMenu_RenderMap(float fScale, float fAlpha)
        {
            xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_MapsTitle";
            xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_MapsInfo";
            // The map is lit only while its content level has the focus.
            Color cMap = xInGameMenu.xMapView.enMenuLevel == InGameMenu.MapView.MenuLevel.Content ? Color.White : Color.Gray;
            spriteBatch.Draw(InGameMenu.txMap_MapFull, new Vector2(413, 175), null, cMap * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txMap_MapFull.Bounds.Center), fScale, SpriteEffects.None, 0f);
            // Enum name to display text: underscores become spaces, then a space is put between
            // each lowercase letter and the capital after it. "DeepForest_East" becomes "Deep
            // Forest East".
            string sLocation = System.Text.RegularExpressions.Regex.Replace(xInGameMenu.xMapView.enSelectedLocation.ToString().Replace('_', ' '), "([a-z])([A-Z])", "$1 $2");
            // Centred under the map, 300 pixels down.
            _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, sLocation, new Vector2(413, 300), Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString(sLocation) / 2), fScale, Color.White * fAlpha, Color.Black * 0.5f * fAlpha, false);
        }
    }
}
