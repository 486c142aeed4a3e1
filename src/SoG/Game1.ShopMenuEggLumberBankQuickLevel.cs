/*
 * Draws four shop-menu screens of the partial Game1 class: the egg list for placing pets, the
 * lumber shop with its shopkeeper dialogue box, the essence bank, and the quick-level row picker.
 * Each method reads selection and scroll state from xShopMenu plus the local player's money, items
 * or roguelike data, and issues spriteBatch draws at fixed screen coordinates, so it must run
 * while a sprite batch is open. fScale and fAlpha come from the caller and are applied to every
 * texture and most text. The #define symbols here affect only this file, as C# preprocessor
 * symbols are file-scoped.
 */
#define ZMODE_ADVANCED
#define _ZGAME_PROGRESSION
#define ZMODE_ADVANCED
#define _ZBETA_TESTING
#define _ZMOD_SPATKDEF

#define _ZGAME_RELATIONSHIPS
#define _ZGAME_WORLD_EMHEIM
#define ZMODE_ADVANCED

using System;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Render Functions

        /// <summary>
        /// Shows up to five rows of owned eggs starting at xShopMenu.iScrollOffset; the row whose
        /// list index equals iShopPosition is drawn white and the others gray.
        /// </summary>
        public void _ShopMenu_Render_PlaceEgg(float fScale, float fAlpha)
        {
                Vector2 v2MenuOrigin = new Vector2(320f, 179f);

                Vector2 v2AnchorOwned = new Vector2(317f, 117);

                Color col1 = Color.White;
                Color col2 = Color.Gray;

                spriteBatch.Draw(ShopMenu.txFarmBuySwapPetLure_Bkg, v2MenuOrigin, null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txFarmBuySwapPetLure_Bkg),
                                fScale, SpriteEffects.None, 0f);

                // The scrollbar receives the total egg count, five visible rows and the current
                // scroll offset, so its thumb tracks the same window the loop below draws.
                Program.game._InGameMenu_RenderGenericScrollbar(v2MenuOrigin + new Vector2(85f, -77f), 1f, Color.White, fAlpha, 26 + 129, xShopMenu.xArcadiaHatcheryMenu.lenOwnedEggs.Count, 5, xShopMenu.iScrollOffset);

                for (int i = 0; i < 5; i++)
                {
                    // Stops early once the screen row number reaches the egg count, so a list of
                    // three eggs draws only rows 0 to 2.
                    if (i >= xShopMenu.xArcadiaHatcheryMenu.lenOwnedEggs.Count)
                        break;

                    // i is the on-screen row and i2 the index into lenOwnedEggs; with offset 4,
                    // row 0 shows egg 4.
                    int i2 = i + xShopMenu.iScrollOffset;

                    // Rows are 31 pixels apart, so row 2 sits at y = 101 + 62 = 163.
                    Vector2 v2Entry = new Vector2(229f, 101 + 31 * i);

                    // Highlighting compares the list index, not the screen row, so the selection
                    // stays on the same egg while scrolling.
                    Color col = xShopMenu.iShopPosition == i2 ? col1 : col2;

                    spriteBatch.Draw(ShopMenu.txFarmBuySwapPetLure_Entry, v2AnchorOwned + new Vector2(0, 31 * i), null, col * fAlpha, 0, Utility.PointToVector2(ShopMenu.txFarmBuySwapPetLure_Entry),
                               fScale, SpriteEffects.None, 0f);

                    ItemCodex.ItemTypes xItemType;
                    xItemType = xShopMenu.xArcadiaHatcheryMenu.lenOwnedEggs[i2];

                    // The egg item type is mapped to the pet NPC it hatches into, which drives
                    // both the pet icon and the ownership check.
                    NPCCodex.NPCTypes xNPCType = PetCodex.ItemTypeToNPC(xItemType);

                    ItemDescription xItemDesc = ItemCodex.GetItemDescription(xItemType);

                    Texture2D txItem = NPCCodex.GetNPCDisplayIcon(xNPCType, CAS.RegionContent);

                    bool bOwns = CAS.LocalRogueLikeData.deniPetsOwned.ContainsKey(xNPCType);

                    // A pet not yet present in deniPetsOwned shows the journal's unknown-card icon
                    // instead of its real icon.
                    if (!bOwns)
                        txItem = InGameMenu.txJournal_Cards_IconUnknown;

                    // The egg's item image sits on the left of the row and the pet icon 138 pixels
                    // further right at x + 154.
                    spriteBatch.Draw(xItemDesc.txDisplayImage, v2Entry + new Vector2(16, 16), null, col * fAlpha, 0, Utility.PointToVector2(xItemDesc.txDisplayImage),
                               fScale, SpriteEffects.None, 0f);


                    spriteBatch.Draw(txItem, v2Entry + new Vector2(154, 16), null, col * fAlpha, 0, Utility.PointToVector2(txItem),
                               fScale, SpriteEffects.None, 0f);

                 
                    SpriteFont sf = CAS.GetAppropriateFont("Items", xItemDesc.sNameLibraryHandle, FontManager.FontType.Reg7);
                    string s = xItemDesc.sFullName;
                    // The name is cut to fit 97 pixels in the chosen font before being centered at
                    // x + 82, between the two icons.
                    s = Utility.String_CutToSize(s, 97, sf);

                    _RenderMaster_RenderTextAsSeparateCenteredLines(sf, s, v2Entry + new Vector2(82, 16),
                        1, col * fAlpha, Color.Black * 0.3f * fAlpha, "center", 0);
                }

            }

        /// <summary>
        /// Draws the lumber purchase window, the owned-lumber window and a shopkeeper dialogue box
        /// at the bottom of the screen.
        /// </summary>
        public void _ShopMenu_Render_LumberShop(float fScale, float fAlpha)
        {
            Vector2 v2MenuOrigin = new Vector2(339f, 201f);

            Vector2 v2AnchorOwned = new Vector2(339 + 114, 259);

            spriteBatch.Draw(ShopMenu.txLumberMainWindow, v2MenuOrigin, null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txLumberMainWindow),
                fScale, SpriteEffects.None, 0f);

            spriteBatch.Draw(ShopMenu.txLumberOwnedWindow, v2AnchorOwned, null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txLumberOwnedWindow),
                fScale, SpriteEffects.None, 0f);


            Vector2 v2 = v2MenuOrigin + new Vector2(-62, 5);

            // The player's current money is printed with the HUD font, offset by a quarter of its
            // measured height.
            string s2 = CAS.LocalPlayer.xInventory.GetMoney().ToString();

            Vector2 v2Offset = HudRenderComponent.fontHPMP.MeasureString(s2) / 2f;

            _RenderMaster_RenderTextWithOutline(HudRenderComponent.fontHPMP, s2, v2MenuOrigin + new Vector2(-14, 37), Utility.Vector2_ToInts(new Vector2(0, v2Offset.Y / 2)), 1, Color.White * fAlpha, Color.Black * fAlpha * 0.35f, false);

            int cDelta = 0;

            // GetCost receives the selected amount and the persistent "lmb" value; it returns the
            // total cost and fills cDelta, which is printed in the right column.
            int iCost = ShopMenu.LumberMenu.GetCost(xShopMenu.xLumberMenu.iSelectedLumber, (int)CAS.LocalPlayer.GetPersistentValue("lmb"), out cDelta);

            SpriteFont font = FontManager.Bold8Spacing1;

            // The selected lumber amount is drawn centered just above the menu origin.
            string sStr = xShopMenu.xLumberMenu.iSelectedLumber.ToString();

            _RenderMaster_RenderTextWithOutline(font, sStr, Utility.Vector2_ToInts(v2MenuOrigin + new Vector2(0, -7)), Utility.Vector2_ToInts(font.MeasureString(sStr) / 2), fScale,
    new Color(143, 227, 239) * fAlpha, new Color(20, 10, 1) * 1f * fAlpha, false);

            sStr = iCost.ToString();
            // The cost blinks using xNurseMenu.iRightClickCounter: counter values 0 and 1 modulo 4
            // give white, 2 and 3 light gray.
            Color cTemp = xShopMenu.xNurseMenu.iRightClickCounter % 4 < 2 ? Color.White : Color.LightGray;
            // Overrides the blink with red when the cost exceeds the money the player holds.
            if (iCost > CAS.LocalPlayer.xInventory.GetMoney()) cTemp = Color.Red;
            _RenderMaster_RenderTextWithOutline(font, sStr, v2MenuOrigin + new Vector2(-23, 20), Utility.Vector2_ToInts(font.MeasureString(sStr) / 2), fScale, cTemp * fAlpha, Color.Black * 0.35f * fAlpha, false);


            sStr = cDelta.ToString();
            cTemp = Color.White;
            _RenderMaster_RenderTextWithOutline(font, sStr, v2MenuOrigin + new Vector2(49, 20), Utility.Vector2_ToInts(font.MeasureString(sStr) / 2), fScale, cTemp * fAlpha, Color.Black * 0.35f * fAlpha, false);


            // Owned lumber is read from the inventory as the _KeyItem_Lumber key item count.
            string sOwned = CAS.LocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_Lumber).ToString();

            cTemp = new Color(143, 227, 239);
            _RenderMaster_RenderTextWithOutline(font, sOwned, v2AnchorOwned + new Vector2(10, 1), Utility.Vector2_ToInts(font.MeasureString(sOwned) / 2), fScale, cTemp * fAlpha, Color.Black * 0.6f * fAlpha, false);

            float fAlpha2 = fAlpha;

            // With bTalkOnExit set the dialogue box is drawn fully opaque even while the rest of
            // the menu fades with fAlpha.
            if (xShopMenu.bTalkOnExit)
            {
                fAlpha2 = 1;
            }

            // The dialogue anchor is the horizontal screen center, 50 pixels above the bottom
            // edge.
            Vector2 v2AnchorDialogue = new Vector2(Program.GetTheGame().xCamera.iScreenWidth * 0.5f, Program.GetTheGame().xCamera.iScreenHeight - 50);

            // Subtracting half the border size turns the center anchor into the box's top-left
            // corner, rounded to whole pixels so text and portrait align with it.
            Vector2 v2DialogueOrigin = v2AnchorDialogue - new Vector2(DialogueSystem.txBorderBottom.Width, DialogueSystem.txBorderBottom.Height) / 2f;
            v2DialogueOrigin = Utility.Vector2_ToInts(v2DialogueOrigin);

            spriteBatch.Draw(DialogueSystem.txBorderBottom, Utility.Vector2_ToInts(v2AnchorDialogue), null, Color.White * fAlpha2,
                          0, Utility.Vector2_ToInts(new Vector2(DialogueSystem.txBorderBottom.Width, DialogueSystem.txBorderBottom.Height) / 2f),
                          1f, SpriteEffects.None, 0f);

            // A non-empty portrait mood draws the speaker's portrait, text and nameplate; an empty
            // mood gives text only.
            if (xShopMenu.sPortraitMood != "")
            {
                // The mood string is used directly as a key into dstxExpressions.
                Texture2D tx = xShopMenu.xCharData.dstxExpressions[xShopMenu.sPortraitMood];

                // The portrait's origin is its bottom center, so it stands on the point 55 pixels
                // right and 72 down from the box corner.
                spriteBatch.Draw(tx, v2DialogueOrigin + new Vector2(55, 72), null, Color.White * fAlpha2,
                              0, new Vector2(tx.Width / 2, tx.Height), 1f, SpriteEffects.None, 0f);



                // With a portrait the text starts at x + 116 to clear it; without one it starts at
                // x + 11.
                xShopMenu.xTextBatch.Render(spriteBatch, v2DialogueOrigin + new Vector2(116, 4), fAlpha2, TextBatch.TextAlignment.TopLeft, 1.0f);

                Texture2D txNamePlate = DialogueSystem.txNamePlate;

                // When an "InMenuDescription" font category exists, the larger nameplate is used
                // and shifted down 2 pixels; the text above was already drawn, so only plate and
                // name move.
                if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                {
                    txNamePlate = DialogueSystem.txNamePlate_Large;
                    v2DialogueOrigin.Y += 2;
                }

                SpriteFont sf = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                spriteBatch.Draw(txNamePlate, v2DialogueOrigin + new Vector2(17, 65), null, Color.White * fAlpha2,
                              0, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                // Half the plate size, rounded, is added to the plate corner so the name is
                // centered on the plate.
                Vector2 v2PlateOffset = Utility.Vector2_ToInts(new Vector2(txNamePlate.Width, txNamePlate.Height) / 2f);

                spriteBatch.DrawString(sf, xShopMenu.xCharData.sName, v2DialogueOrigin + new Vector2(17, 66) + v2PlateOffset,
                                Color.White * fAlpha2, 0, Utility.Vector2_ToInts(sf.MeasureString(xShopMenu.xCharData.sName) / 2f),
                                1f, SpriteEffects.None, 0f);
            }
            else
            {
                xShopMenu.xTextBatch.Render(spriteBatch, v2DialogueOrigin + new Vector2(11, 4), fAlpha2, TextBatch.TextAlignment.TopLeft, 1.0f);
            }

        }

        /// <summary>
        /// Draws the essence bank in buy or sell mode, showing saved gold, the price for the
        /// selected essence amount and the essence owned.
        /// </summary>
        public void _ShopMenu_Render_BankMenu(float fScale, float fAlpha)
        {
            Vector2 v2MenuOrigin = new Vector2(339f, 201f);

            Vector2 v2AnchorOwned = new Vector2(339 + 114, 259);

            // bIsSelling chooses which main background texture is drawn; the rest of the layout
            // matches the lumber screen.
            if (xShopMenu.xBankMenu.bIsSelling == false)
            {

                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Bank_MainBuy, v2MenuOrigin, null, Color.White * fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_Bank_MainBuy),
                                     fScale, SpriteEffects.None, 0f);
            }
            else
            {

                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Bank_MainSell, v2MenuOrigin, null, Color.White * fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_Bank_MainSell),
                                    fScale, SpriteEffects.None, 0f);
            }
            spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Bank_OwnedEssence, v2AnchorOwned, null, Color.White * fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_Bank_OwnedEssence),
               fScale, SpriteEffects.None, 0f);


            Vector2 v2 = v2MenuOrigin + new Vector2(-62, 5);

            // Saved gold from the roguelike data is shown in the money slot, not the inventory
            // money.
            string s2 = CAS.LocalRogueLikeData.iSavedGold.ToString();

            Vector2 v2Offset = HudRenderComponent.fontHPMP.MeasureString(s2) / 2f;

            _RenderMaster_RenderTextWithOutline(HudRenderComponent.fontHPMP, s2, v2MenuOrigin + new Vector2(-14, 37), Utility.Vector2_ToInts(new Vector2(0, v2Offset.Y / 2)), 1, Color.White * fAlpha, Color.Black * fAlpha * 0.35f, false);

            // The right column shows the per-unit constant for the current direction, SellPrice
            // when selling and BuyPrice when buying.
            int cDelta = xShopMenu.xBankMenu.bIsSelling ? ShopMenu.BankMenu.SellPrice : ShopMenu.BankMenu.BuyPrice;

            // The total shown in the cost slot comes from the bank menu's own GetPrice.
            int iCost = xShopMenu.xBankMenu.GetPrice();

            SpriteFont font = FontManager.Bold8Spacing1;

            string sStr = xShopMenu.xBankMenu.iSelectedEssence.ToString();

            _RenderMaster_RenderTextWithOutline(font, sStr, Utility.Vector2_ToInts(v2MenuOrigin + new Vector2(0, -7)), Utility.Vector2_ToInts(font.MeasureString(sStr) / 2), fScale,
    new Color(143, 227, 239) * fAlpha, new Color(20, 10, 1) * 1f * fAlpha, false);

            sStr = iCost.ToString();
            // Uses the same white and light-gray blink as the lumber cost, with no check against
            // available gold.
            Color cTemp = xShopMenu.xNurseMenu.iRightClickCounter % 4 < 2 ? Color.White : Color.LightGray;
            _RenderMaster_RenderTextWithOutline(font, sStr, v2MenuOrigin + new Vector2(-23, 20), Utility.Vector2_ToInts(font.MeasureString(sStr) / 2), fScale, cTemp * fAlpha, Color.Black * 0.35f * fAlpha, false);


            sStr = cDelta.ToString();
            cTemp = Color.White;
            _RenderMaster_RenderTextWithOutline(font, sStr, v2MenuOrigin + new Vector2(49, 20), Utility.Vector2_ToInts(font.MeasureString(sStr) / 2), fScale, cTemp * fAlpha, Color.Black * 0.35f * fAlpha, false);


            // Owned essence is taken from the local roguelike data.
            string sOwned = CAS.LocalRogueLikeData.iEssence.ToString();

            cTemp = new Color(143, 227, 239);
            _RenderMaster_RenderTextWithOutline(font, sOwned, v2AnchorOwned + new Vector2(10, 1), Utility.Vector2_ToInts(font.MeasureString(sOwned) / 2), fScale, cTemp * fAlpha, Color.Black * 0.6f * fAlpha, false);

        }

        /// <summary>
        /// Draws the quick-level box with point counts and two scrollable rows: recent skills on
        /// top and recent talents below, each showing five slots plus a partial slot on either
        /// edge, with arrows for the row being browsed.
        /// </summary>
        public void _ShopMenu_Render_QuickLevel(float fScale, float fAlpha)
        {
            Vector2 v2MenuOrigin = new Vector2(319f, 169f);

            spriteBatch.Draw(ShopMenu.txQuickLevelBox, v2MenuOrigin, null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txQuickLevelBox),
                           fScale, SpriteEffects.None, 0f);



            // The row slots are drawn between these stencil calls; the edge slots at offsets -1
            // and 5 extend past the rectangle from (220, 113) to (419, 254).
            _RenderMaster_BeginStencil(new Rectangle(220, 113, 199, 141));

            // Silver skill points, gold skill points and talent points are drawn with their own
            // digit textures at x 264, 310 and 360.
            _RenderMaster_RenderArbitraryTextureNumbers(new Vector2(264, 237), xLocalPlayer.xViewStats.iSkillPointsSilver,
                        InGameMenu.atxSilverPointNumbers, 1, Color.White, fAlpha, fScale);

            _RenderMaster_RenderArbitraryTextureNumbers(new Vector2(310, 237), xLocalPlayer.xViewStats.iSkillPointsGold,
                        InGameMenu.atxGoldPointNumbers, 1, Color.White, fAlpha, fScale);

            _RenderMaster_RenderArbitraryTextureNumbers(new Vector2(360, 237), xLocalPlayer.xViewStats.iTalentPoints,
            InGameMenu.atxTalentPointNumbers, 1, Color.White, fAlpha, fScale);

            // Positioning for the Selectable Skills/Talents in Quick Level

            Color c1 = Color.White;
            Color c2 = Color.Gray;

            // Starting at -2 and incrementing first gives slot offsets -1 through 5 for the seven
            // loop passes.
            int iTempOffset = -2; // < 5 is Silver, >= 5 is Gold/Talents

            // With scroll 0, i runs from -1 to 5; i = -1 is skipped, so entries 0 to 5 land in
            // offsets 0 to 5.
            for (int i = xShopMenu.iQuickLevelScroll_Skills - 1; i < xShopMenu.iQuickLevelScroll_Skills + 6; i++)
            {
                iTempOffset++;

                // The offset is already advanced before a negative index is skipped, so later
                // entries keep their correct slot.
                if (i < 0)
                    continue;

                // Slots are drawn for existing skills or for any index below 5, so the first five
                // slots always show at least an empty frame.
                if (i < xGlobalData.xLocalRoguelikeData.lenRecentSkills.Count || i < 5) // Purchased or null-skill
                {
                    // Frames

                    if (iTempOffset == -1)
                    {

                        // The edge slots get an extra frame piece cut from the box texture; its
                        // alpha is fAlpha squared, so at fAlpha 0.5 it draws at 0.25.
                        spriteBatch.Draw(ShopMenu.txQuickLevelBox, new Vector2(220, 122), new Rectangle(34, 39, 20, 19),
                          Color.White * fAlpha * fAlpha, 0, Vector2.Zero,
                          1, SpriteEffects.None, 0f);
                    }
                    else if (iTempOffset == 5)
                    {
                        spriteBatch.Draw(ShopMenu.txQuickLevelBox, new Vector2(410, 122), new Rectangle(34, 39, 20, 19),
              Color.White * fAlpha * fAlpha, 0, Vector2.Zero,
              1, SpriteEffects.None, 0f);
                    }


                    // An index inside lenRecentSkills draws that skill's frame; otherwise an empty
                    // silver frame fills the slot.
                    if (xGlobalData.xLocalRoguelikeData.lenRecentSkills.Count > i)
                    {
                        // Selection values 0 to 4 address the skill row, so only visible skill
                        // slots can be white.
                        if (xShopMenu.iQuickLevelSelection == iTempOffset && iTempOffset < 5)
                        {

                            // Skill slots are 37 pixels apart from x 229, so offset -1 sits at 192
                            // and offset 5 at 414.
                            _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(229 + 37 * iTempOffset, 116), c1 * fAlpha, fScale,
                                xGlobalData.xLocalRoguelikeData.lenRecentSkills[i]);
                        }
                        else
                        {
                            _InGameMenu_RenderSkills_RenderSkillFrame(new Vector2(229 + 37 * iTempOffset, 116), c2 * fAlpha, fScale,
                                xGlobalData.xLocalRoguelikeData.lenRecentSkills[i]);

                        }
                    }
                    else
                    {
                        spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Silver, new Vector2(229 + 37 * iTempOffset, 116), null, c2 * fAlpha, 0, Vector2.Zero,
                            fScale, SpriteEffects.None, 0);
                    }
                }
            }



            // The talent row repeats the same offset scheme from its own scroll value.
            iTempOffset = -2; // < 5 is Silver, >= 5 is Gold/Talents

            for (int i = xShopMenu.iQuickLevelScroll_Talents - 1; i < xShopMenu.iQuickLevelScroll_Talents + 6; i++)
            {
                iTempOffset++;

                if (i < 0)
                    continue;

                if (i < xGlobalData.xLocalRoguelikeData.lenRecentTalents.Count || i < 5) // Purchased or null-skill
                {
                    // Frames

                    if (iTempOffset == -1)
                    {
                        // The talent edge frame piece is a larger 30 by 28 region, at y 184.
                        spriteBatch.Draw(ShopMenu.txQuickLevelBox, new Vector2(220, 184), new Rectangle(39, 101, 30, 28),
                        Color.White * fAlpha * fAlpha, 0, Vector2.Zero,
                        1, SpriteEffects.None, 0f);
                    }
                    else if (iTempOffset == 5)
                    {
                        spriteBatch.Draw(ShopMenu.txQuickLevelBox, new Vector2(411, 184), new Rectangle(39, 101, 30, 28),
                Color.White * fAlpha * fAlpha, 0, Vector2.Zero,
                1, SpriteEffects.None, 0f);
                    }


                    if (xGlobalData.xLocalRoguelikeData.lenRecentTalents.Count > i)
                    {
                        // Selection values 5 to 9 address the talent row, so selection 7
                        // highlights talent slot offset 2.
                        if (xShopMenu.iQuickLevelSelection == iTempOffset + 5 && xShopMenu.iQuickLevelSelection >= 5)
                        {

                            // Talents receive color and alpha as separate arguments, while skill
                            // frames take them premultiplied.
                            _InGameMenu_RenderSkills_RenderTalent(new Vector2(245 + 37 * iTempOffset, 198), c1, fAlpha, fScale,
                                xGlobalData.xLocalRoguelikeData.lenRecentTalents[i]);
                        }
                        else
                        {
                            _InGameMenu_RenderSkills_RenderTalent(new Vector2(245 + 37 * iTempOffset, 198), c2, fAlpha, fScale,
                                xGlobalData.xLocalRoguelikeData.lenRecentTalents[i]);
                        }
                    }
                    else
                    {
                        // Missing talents show the empty icon background, positioned using
                        // Utility.PointToVector2 of that texture.
                        spriteBatch.Draw(InGameMenu.txSkills_Talents_IconBG, new Vector2(245 + 37 * iTempOffset, 198), null, c2 * fAlpha, 0, Utility.PointToVector2(InGameMenu.txSkills_Talents_IconBG),
                            fScale, SpriteEffects.None, 0);
                    }


                }

            }

            // The stencil ends before the arrows, which sit outside the row area at x 209 to 210
            // and 430.
            _RenderMaster_EndStencil();

            Texture2D txArrow = CAS.GlobalContent.Load<Texture2D>("GUI/Housing/Arrow2");
            // The arrow animation advances one frame every 4 updates through 22 frames, so it
            // repeats every 88 updates.
            int iCurrentArrowFrame = (Program.game.iTrueFrameUpdates / 4) % 22;
            int iFrameWidth = 14;
            int iFrameHeight = 20;
            // Frames sit side by side in a strip, so frame 3 starts at x 42.
            Rectangle rectFrame = new Rectangle(iFrameWidth * iCurrentArrowFrame, 0, iFrameWidth, iFrameHeight);

            // Arrows are shown only for the row being browsed, chosen by whether the selection is
            // below 5.
            if (xShopMenu.iQuickLevelSelection < 5)
            {
                if (xShopMenu.iQuickLevelScroll_Skills > 0)
                {
                    // Rotating by a quarter turn about (7, 10), the center of the 14 by 20 frame,
                    // points this arrow left.
                    spriteBatch.Draw(House.txArrow, new Vector2(210, 131) + new Vector2(0, 0), rectFrame, Color.White * fAlpha, (float)(Math.PI / 2), new Vector2(7, 10), 1, SpriteEffects.None, 0f);

                }

                // The right arrow appears only when entries lie beyond the five visible slots;
                // with 7 skills and scroll 1, 7 > 6 shows it.
                if (Program.game.xGlobalData.xLocalRoguelikeData.lenRecentSkills.Count > xShopMenu.iQuickLevelScroll_Skills + 5)
                {
                    spriteBatch.Draw(House.txArrow, new Vector2(430, 131) + new Vector2(0, 0), rectFrame, Color.White * fAlpha, (float)(-Math.PI / 2), new Vector2(7, 10), 1, SpriteEffects.None, 0f);
                }
            }
            else
            {
                // The talent arrows use the same scroll checks, drawn at y 197.
                if (xShopMenu.iQuickLevelScroll_Talents > 0)
                {
                    spriteBatch.Draw(House.txArrow, new Vector2(209, 197) + new Vector2(0, 0), rectFrame, Color.White * fAlpha, (float)(Math.PI / 2), new Vector2(7, 10), 1, SpriteEffects.None, 0f);

                }

                if (Program.game.xGlobalData.xLocalRoguelikeData.lenRecentTalents.Count > xShopMenu.iQuickLevelScroll_Talents + 5)
                {
                    spriteBatch.Draw(House.txArrow, new Vector2(430, 197) + new Vector2(0, 0), rectFrame, Color.White * fAlpha, (float)(-Math.PI / 2), new Vector2(7, 10), 1, SpriteEffects.None, 0f);
                }
            }

        }


        #endregion
    }
}
