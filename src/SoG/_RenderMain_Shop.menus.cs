/*
 * Draws three shop sub-menus of the farm and cinema screens into the shared spriteBatch, reading
 * all their state from xShopMenu and the local save data in CAS. Each method draws a background, a
 * scrollbar driven by xShopMenu.iScrollOffset and a window of entries, marking the entry equal to
 * xShopMenu.iShopPosition in white and the rest in gray. The caller must already have the batch
 * begun. The pet grid briefly restarts the batch with a white-silhouette effect for its flash
 * feedback and then begins it again in plain alpha-blend mode. The pet grid also advances its
 * flash counters while drawing, so that view changes state as well as showing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        // #FarmSetAmount
        public void _ShopMenu_Render_ArcadiaPetSwap(float fScale, float fAlpha)
        {
            Vector2 v2CenterPos = new Vector2(320, 186);
            Vector2 v2PosTopLeft = new Vector2(251, 130);

            Color colWh = Color.White;
            Color colGr = Color.Gray;

            // Icons and counts are placed from this point, 32 by 27 up-left of the cell texture's
            // own anchor, so both layers line up when shifted by the same column and row step.
            Vector2 vFirstBaseRenderPos = v2PosTopLeft - new Vector2(32, 27);

            spriteBatch.Draw(ShopMenu.txFarmSetAmount_Bkg, v2CenterPos, null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txFarmSetAmount_Bkg), fScale, SpriteEffects.None, 0);

            // The row count passed is Count / 3 + 1 with three rows visible; for example 7 pets
            // give 3 rows and 9 pets give 4.
            Program.game._InGameMenu_RenderGenericScrollbar(new Vector2(414, 102), 1, Color.White, fAlpha,
                170, xShopMenu.xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList.Count / 3 + 1, 3, xShopMenu.iScrollOffset);

            // iStart is the list index and starts at the first entry of the scrolled row; i only
            // counts drawn cells and stops the loop after nine. The loop also ends when the list
            // runs out, so a partial last row leaves its remaining cells empty.
            for (int i = 0, iStart = xShopMenu.iScrollOffset * 3; iStart < xShopMenu.xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList.Count && i < 9; iStart++, i++)
            {
                // Column is index mod 3, and row is the list row minus the scroll offset. For
                // example, with offset 1 and iStart 4, k is 1 and j is 0, so the cell is drawn 66
                // pixels right on the top visible row.
                int k = iStart % 3;
                int j = iStart / 3 - xShopMenu.iScrollOffset;
                Vector2 vCurrentBaseRenderPos = vFirstBaseRenderPos + new Vector2(k * 66, j * 56);

                Color colBase = xShopMenu.iShopPosition == iStart ? colWh : colGr;
                NPCCodex.NPCTypes enTypesUse = xShopMenu.xArcadiaPetIncreaseDecreaseMenu.lenAllPetsAsList[iStart];
                Texture2D txToUse = NPCCodex.GetNPCDisplayIcon(enTypesUse, CAS.RegionContent);
                // Ownership is the presence of the pet type as a key in the save's owned-pets map.
                // The value stored under that key is the owned count shown below.
                bool bHaveIt = CAS.LocalRogueLikeData.deniPetsOwned.ContainsKey(enTypesUse);

                spriteBatch.Draw(ShopMenu.txFarmSetAmount_Entry, v2PosTopLeft + new Vector2(k * 66, j * 56), null, colBase * fAlpha, 0, Utility.PointToVector2(ShopMenu.txFarmSetAmount_Entry), fScale, SpriteEffects.None, 0);
                if (!bHaveIt)
                {
                    // Pets not owned show the lock texture instead of their icon and get no count
                    // text.
                    txToUse = ShopMenu.txShieldTraining_Lock;
                }
                else
                {
                }

                spriteBatch.Draw(txToUse, vCurrentBaseRenderPos + new Vector2(33,21), null, colBase * fAlpha, 0, Utility.PointToVector2(txToUse), fScale, SpriteEffects.None, 0);


                // Indexing the dictionary directly requires that every pet in lenAllPetsAsList has
                // an entry here, or this line throws.
                int iPetsThere = xShopMenu.xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter[enTypesUse];
                int iPetsPossible = 0;
                if (bHaveIt)
                {
                    iPetsPossible = CAS.LocalRogueLikeData.deniPetsOwned[enTypesUse];
                }
                if (bHaveIt)
                {
                        SpriteFont sfUse4 = FontManager.GetFont(FontManager.FontType.Reg7);
                        Color color4 = xShopMenu.iShopPosition == iStart ? new Color(238, 215, 145) : new Color(129, 116, 78);
                        // The origin is the measured text width, so the "on enter" number is
                        // right-aligned to x+28 and ends just before the slash at x+29. The owned
                        // count starts left-aligned at x+37.
                        Program.game._RenderMaster_RenderTextWithOutline(sfUse4, iPetsThere.ToString(), vCurrentBaseRenderPos + new Vector2(28, 37), new Vector2((int)sfUse4.MeasureString(iPetsThere.ToString()).X, 0), 1,
                                                                        color4 * fAlpha, Color.Black * 0.3f * fAlpha, false);

                        color4 = xShopMenu.iShopPosition == iStart ? new Color(224, 150, 84) : new Color(121, 81, 45);
                        Program.game._RenderMaster_RenderTextWithOutline(sfUse4, "/", vCurrentBaseRenderPos + new Vector2(29, 36), Vector2.Zero, 1,
                                                                        color4 * fAlpha, Color.Black * 0.3f * fAlpha, false);

                        color4 = xShopMenu.iShopPosition == iStart ? new Color(173, 218, 124) : new Color(94, 118, 67);
                        Program.game._RenderMaster_RenderTextWithOutline(sfUse4, iPetsPossible.ToString(), vCurrentBaseRenderPos + new Vector2(37, 37), Vector2.Zero, 1,
                                                                        color4 * fAlpha, Color.Black * 0.3f * fAlpha, false);
                }

                // Flash feedback is drawn only over the selected cell. Each of the three counters
                // runs from 1 up to 7, one step per call, then returns to 0. A counter at 0 draws
                // nothing.
                if (xShopMenu.iShopPosition == iStart)
                {
                    if (xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iIncreaseFlash > 0)
                    {
                        // Fade factor: at counter 1 it is 7/8, and at 7 it is 1/8, so the flash
                        // dims over seven frames.
                        float fMul = 1 - xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iIncreaseFlash / 8f;

                        // The batch is ended and restarted with the RenderAsWhite effect so the
                        // arrow draws as a solid white shape. It is then restarted without the
                        // effect so that later draws in this frame render normally.
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone,
                                            Program.GetTheGame().dsxEffects["RenderAsWhite"].xEffect);

                        spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, vCurrentBaseRenderPos + new Vector2(51, 39), null, Color.White * fAlpha * fMul, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                        // Advancing the counter here means the flash lasts a fixed number of
                        // render calls, and stops early if the selection moves off this cell.
                        xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iIncreaseFlash++;
                        if (xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iIncreaseFlash >= 8)
                        {
                            xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iIncreaseFlash = 0;
                        }
                    }
                    // Same pattern as the increase flash, but for the left arrow at the cell's
                    // left edge.
                    if (xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iDecreaseFlash > 0)
                    {
                        float fMul = 1 - xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iDecreaseFlash / 8f;

                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone,
                                            Program.GetTheGame().dsxEffects["RenderAsWhite"].xEffect);

                        spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, vCurrentBaseRenderPos + new Vector2(4, 39), null, Color.White * fAlpha *fMul, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                        xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iDecreaseFlash++;
                        if (xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iDecreaseFlash >= 8)
                        {
                            xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iDecreaseFlash = 0;
                        }
                    }

                    // The select flash overlays the whole cell background in white instead of an
                    // arrow.
                    if (xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iSelectFlash > 0)
                    {
                        float fMul = 1 - xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iSelectFlash / 8f;

                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone,
                                            Program.GetTheGame().dsxEffects["RenderAsWhite"].xEffect);

                        spriteBatch.Draw(ShopMenu.txFarmSetAmount_Entry, v2PosTopLeft + new Vector2(k * 66, j * 56), null, colBase * fAlpha * fMul, 0, Utility.PointToVector2(ShopMenu.txFarmSetAmount_Entry), fScale, SpriteEffects.None, 0);
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                        xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iSelectFlash++;
                        if (xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iSelectFlash >= 8)
                        {
                            xShopMenu.xArcadiaPetIncreaseDecreaseMenu.iSelectFlash = 0;
                        }
                    }
                }
                else
                {
                    // While the focus is inside the content window, unselected cells are darkened
                    // with 70% black so the selected cell stands out.
                    if (xShopMenu.bInContentWindow)
                    {
                        spriteBatch.Draw(ShopMenu.txFarmSetAmount_Entry, v2PosTopLeft + new Vector2(k * 66, j * 56), null, Color.Black * 0.7f * fAlpha, 0, Utility.PointToVector2(ShopMenu.txFarmSetAmount_Entry), fScale, SpriteEffects.None, 0);
                    }
                }
            }

           // Total placed pets is the sum over every type in the on-enter counts, not just the
           // visible cells.
           int sumPetsThere = 0;
            foreach (var pair in xShopMenu.xArcadiaPetIncreaseDecreaseMenu.deniNumberOfPetsOnEnter)
            {
                sumPetsThere += pair.Value;
            }
            {
                // Cap is size level times the per-level allowance; for example level 3 with 2 per
                // level gives 6.
                int iMaxPets = CAS.LocalRogueLikeData.byPetSizeLevel * SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_AllowedPetsPerLevel);

                GUI.RenderBoxTypeD(spriteBatch, 1f, new Rectangle(364, 277, 72, 23));

                SpriteFont sfUse4 = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                Program.game._RenderMaster_RenderTextWithOutline(sfUse4, sumPetsThere.ToString(), new Vector2(395, 282), new Vector2((int)sfUse4.MeasureString(sumPetsThere.ToString()).X, 0), 1,
                                                                    Color.White * fAlpha, Color.Black * 0.3f * fAlpha, false);
                Program.game._RenderMaster_RenderTextWithOutline(sfUse4, "/", new Vector2(396, 282), Vector2.Zero, 1,
                                                                    Color.White * fAlpha, Color.Black * 0.3f * fAlpha, false);
                Program.game._RenderMaster_RenderTextWithOutline(sfUse4, iMaxPets.ToString(), new Vector2(405, 282), Vector2.Zero, 1,
                                                                    Color.White * fAlpha, Color.Black * 0.3f * fAlpha, false);
            }
        }

        /// <summary>
        /// Draws the lure list: five rows of 31 pixels starting at iScrollOffset. Each row pairs a
        /// taming item with the enemy it maps to, locked rows show a black enemy silhouette, a lock
        /// icon and "?????" instead of the item.
        /// </summary>
        public void _ShopMenu_Render_BuySwapPetLure(float fScale, float fAlpha)
        {
            Vector2 v2CenterPos = new Vector2(320, 179);
            Vector2 v2PosTopLeft = new Vector2(317, 117);

            Color colWh = Color.White;
            Color colGr = Color.Gray;

            spriteBatch.Draw(ShopMenu.txFarmBuySwapPetLure_Bkg, v2CenterPos, null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txFarmBuySwapPetLure_Bkg), fScale, SpriteEffects.None, 0);

            // Unlike the pet grid, the scrollbar here counts single entries, with five visible at
            // once.
            Program.game._InGameMenu_RenderGenericScrollbar(new Vector2(405, 102), 1, Color.White, fAlpha,
                                                            155, xShopMenu.xArcadiaPetLureBuyAndSwitchMenu.lenAllTamingItems.Count, 5, xShopMenu.iScrollOffset);

            for (int i = 0; i < 5; i++)
            {
                // l is the list index for visual row i. All five rows are always drawn, so the
                // list must hold at least iScrollOffset + 5 items for the index below to stay in
                // range.
                int l = i + xShopMenu.iScrollOffset;
                Vector2 vCurrentBaseRenderPos = v2PosTopLeft - new Vector2(88, 16) + new Vector2(0, 31 * i);

                Color colBase = xShopMenu.iShopPosition == l ? colWh : colGr;
                spriteBatch.Draw(ShopMenu.txFarmBuySwapPetLure_Entry, v2PosTopLeft + new Vector2(0, 31 * i), null, colBase * fAlpha, 0, Utility.PointToVector2(ShopMenu.txFarmBuySwapPetLure_Entry), fScale, SpriteEffects.None, 0);

                ItemCodex.ItemTypes xItemType = xShopMenu.xArcadiaPetLureBuyAndSwitchMenu.lenAllTamingItems[l];
                EnemyCodex.EnemyTypes enemyUse = PetCodex.ItemTypeToEnemy(xItemType);
                ItemDescription itemDescription = ItemCodex.GetItemDescription(xItemType);
                Texture2D txEnemy = EnemyCodex.GetEnemyDisplayIcon(enemyUse, CAS.RegionContent, false);

                // A row is unlocked only when its item also appears in lenTamingItemsAvailable.
                bool bInList = xShopMenu.xArcadiaPetLureBuyAndSwitchMenu.lenTamingItemsAvailable.Contains(xItemType);

                if (!bInList)
                {
                    // Multiplying by black turns the enemy icon below into a dark silhouette for
                    // locked rows.
                    colBase = Color.Black;
                }
                else
                {
                    spriteBatch.Draw(itemDescription.txDisplayImage, vCurrentBaseRenderPos + new Vector2(16, 16), null, colBase * fAlpha, 0, Utility.PointToVector2(itemDescription.txDisplayImage), fScale, SpriteEffects.None, 0);
                }
                // The enemy icon is drawn for both states, using whichever colBase is current at
                // this point.
                spriteBatch.Draw(txEnemy, vCurrentBaseRenderPos + new Vector2(155, 16), null, colBase * fAlpha, 0, Utility.PointToVector2(txEnemy), fScale, SpriteEffects.None, 0);
                if (!bInList)
                {
                    // colBase is restored to white or gray so the lock and the question marks
                    // follow the selection highlight rather than staying black.
                    colBase = xShopMenu.iShopPosition == l ? colWh : colGr;
                    spriteBatch.Draw(ShopMenu.txShieldTraining_Lock, vCurrentBaseRenderPos + new Vector2(16, 16), null, colBase * fAlpha, 0, Utility.PointToVector2(ShopMenu.txShieldTraining_Lock), fScale, SpriteEffects.None, 0);

                    // The font is picked by the item's name handle even though the name itself is
                    // hidden, which keeps the placeholder in the same font as an unlocked entry
                    // would use.
                    SpriteFont FontUse6 = CAS.GetAppropriateFont("Items", itemDescription.sNameLibraryHandle, FontManager.FontType.Reg7);
                    Program.game._RenderMaster_RenderTextWithOutline(FontUse6, "?????", vCurrentBaseRenderPos + new Vector2(82, 16), Utility.Vector2_ToInts(FontUse6.MeasureString("?????") / 2), 1,
                                                                     colBase * fAlpha, Color.Black * 0.3f * fAlpha, false);
                }
                else
                {
                    SpriteFont FontUse6 = CAS.GetAppropriateFont("Items", itemDescription.sNameLibraryHandle, FontManager.FontType.Reg7);

                    string displayTextToRenderRespectingRightSizeMaximum = itemDescription.sFullName;
                    // The name is cut to 97 pixels in this font before drawing so it fits between
                    // the item icon and the enemy icon.
                    displayTextToRenderRespectingRightSizeMaximum = Utility.String_CutToSize(displayTextToRenderRespectingRightSizeMaximum, 97, FontUse6);
                    _RenderMaster_RenderTextAsSeparateCenteredLines(FontUse6, displayTextToRenderRespectingRightSizeMaximum, vCurrentBaseRenderPos + new Vector2(82, 16), 1,
                                                                     colBase * fAlpha, Color.Black * 0.3f * fAlpha, "center", 0);
                }
            }
        }

        /// <summary>
        /// Draws the replay cinema list for the current tab (general, friends, public or
        /// favorites). It shows three rows at once inside a stencil, plus a loading spinner while
        /// online data is pending and a help bar at the bottom.
        /// </summary>
        public void _ShopMenu_Render_CinemaList(float fScale, float fAlpha)
        {
            Vector2 v2CenterPos = new Vector2(358, 166);
            Vector2 v2PosTopLeft = new Vector2(216, 54);
            Vector2 v2PosEntryTopLeft = new Vector2(354, 110);

            Color colWh = Color.White;
            Color colGr = Color.Gray;

            Color colMainTitle = colWh;
            // Any pending fetch or entry download grays the whole panel. This gray color is also
            // the flag later checks use to gray entries and show the spinner.
            if (xShopMenu.xCinemaMenu.bFetchingOnlineReplays || xShopMenu.xCinemaMenu.bWaitingForEntryDownload)
            {
                colMainTitle = colGr;
            }
            spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Cinema_MainBkg, v2CenterPos, null, colMainTitle * fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_Cinema_MainBkg), fScale, SpriteEffects.None, 0);

            // The general list is the default, so any menu type other than the three named tabs
            // falls back to it.
            List<ShopMenu.CinemaMenu.CinemaMenuEntry> lxEntry = xShopMenu.xCinemaMenu.lxGeneral;
            if (xShopMenu.enCurrentMenu == ShopMenu.ShopType.Cinema_Friends)
            {
                lxEntry = xShopMenu.xCinemaMenu.lxFriends;
            }
            else if (xShopMenu.enCurrentMenu == ShopMenu.ShopType.Cinema_Public)
            {
                lxEntry = xShopMenu.xCinemaMenu.lxPublic;
            }
            else if (xShopMenu.enCurrentMenu == ShopMenu.ShopType.Cinema_Favorites)
            {
                lxEntry = xShopMenu.xCinemaMenu.lxFavorites;
            }

            Program.game._InGameMenu_RenderGenericScrollbar(new Vector2(486, 58), 1, Color.White, fAlpha,
                                215, lxEntry.Count, 3, xShopMenu.iScrollOffset);

            // The stencil clips to the list area so the extra rows drawn above and below the
            // window are cut off at its edges.
            _RenderMaster_BeginStencil(new Rectangle(224, 58, 262, 216));
            // Normally rows 0 to 2 relative to the scroll are drawn. One row above is added when
            // scrolled, and one below when more entries follow. For example, with offset 2 and 6
            // entries, i runs from -1 to 3, drawing indexes 1 through 5.
            int iMinimum = 0;
            int iMaximum = 3;
            if (xShopMenu.iScrollOffset > 0)
            {
                iMinimum--;
            }
            if (lxEntry.Count > xShopMenu.iScrollOffset + 3)
            {
                iMaximum++;
            }
            // iMaximum is capped against the total count, which keeps short lists (fewer than
            // three entries) from indexing past their end when not scrolled.
            if (iMaximum > lxEntry.Count)
            {
                iMaximum = lxEntry.Count;
            }
            for (int i = iMinimum; i < iMaximum; i++)
            {
                // Rows sit 56 pixels apart starting at y 85, so row -1 lands at y 29, above the
                // stencil top at 58.
                Vector2 v2EntryPos = new Vector2(224, 85 + 56 * i);

                Color colEntry = xShopMenu.iShopPosition == i + xShopMenu.iScrollOffset ? colWh : colGr;

                ShopMenu.CinemaMenu.CinemaMenuEntry target = lxEntry[i + xShopMenu.iScrollOffset];

                // While loading, every entry is grayed regardless of the selection.
                if (colMainTitle == colGr)
                {
                    colEntry = colGr;
                }

                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Cinema_EntryBkg, v2PosEntryTopLeft + new Vector2(0, 56 * i), null, colEntry * fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_Cinema_EntryBkg), fScale, SpriteEffects.None, 0);

                // Only a 22 by 21 region of the entry's pre-rendered image is drawn as its
                // portrait, with an origin that places it above the character name.
                spriteBatch.Draw(target.xDisplay.rt2dPreRender, v2EntryPos + new Vector2(29, 43), new Rectangle(64, 42, 22, 21), colEntry * fAlpha, 0, new Vector2(11, 33), fScale, SpriteEffects.None, 0);

                _RenderMaster_RenderTextWithOutline(FontManager.Reg7, target.sCharacterName, v2EntryPos + new Vector2(30, 39), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(target.sCharacterName) / 2), fScale,
                                                    colEntry * fAlpha, Color.Black * 0.35f * fAlpha, false);

                // A skill value of 0 draws no icon, and talents are skipped as well, so only spell
                // skills show here.
                if (target.enMainSkill != 0)
                {
                    if (!SpellCodex.IsTalent(target.enMainSkill))
                    {
                        SpellDescription xSpellMain = SpellCodex.GetSpellDescription(target.enMainSkill);
                        spriteBatch.Draw(xSpellMain.txSmallIcon, v2EntryPos + new Vector2(77, 25), null, colEntry * fAlpha, 0,
                                            Utility.PointToVector2(xSpellMain.txSmallIcon), fScale, SpriteEffects.None, 0);
                    }
                }
                if (target.enSecondarySkill != 0)
                {
                    if (!SpellCodex.IsTalent(target.enSecondarySkill))
                    {
                        SpellDescription xSpellMain = SpellCodex.GetSpellDescription(target.enSecondarySkill);
                        spriteBatch.Draw(xSpellMain.txSmallIcon, v2EntryPos + new Vector2(109, 25), null, colEntry * fAlpha, 0,
                                            Utility.PointToVector2(xSpellMain.txSmallIcon), fScale, SpriteEffects.None, 0);
                    }
                }

                // The score is drawn twice: first in faint black, offset one pixel right and down,
                // as a shadow, then in the entry color on top.
                spriteBatch.DrawString(FontManager.Bold8Spacing1, target.iScore.ToString(), v2EntryPos + new Vector2(180, 27), Color.Black * 0.3f * fAlpha, 0,
                                        Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString(target.iScore.ToString()) / 2), fScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(FontManager.Bold8Spacing1, target.iScore.ToString(), v2EntryPos + new Vector2(179, 26), colEntry * fAlpha, 0,
                        Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString(target.iScore.ToString()) / 2), fScale, SpriteEffects.None, 0);

                _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, target.byFloor.ToString(), v2EntryPos + new Vector2(247, 26), Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString(target.byFloor.ToString()) / 2), fScale,
                                                    colEntry * fAlpha, Color.Black * 0.35f * fAlpha, false);

                // The star comes from a different source per tab. Online tabs check the online
                // replay handle, the favorites tab always shows it, and local entries check the
                // replay's file name.
                bool bShowFavoriteIcon;
                if (xShopMenu.enCurrentMenu == ShopMenu.ShopType.Cinema_Public || xShopMenu.enCurrentMenu == ShopMenu.ShopType.Cinema_Friends)
                {
                    bShowFavoriteIcon = xShopMenu.xCinemaMenu.HasFavorite_Online(target.iSteamReplayUGCHandle);
                }
                else if (xShopMenu.enCurrentMenu == ShopMenu.ShopType.Cinema_Favorites)
                {
                    bShowFavoriteIcon = true;
                }
                else
                {
                    bShowFavoriteIcon = xShopMenu.xCinemaMenu.HasFavorite_Offline(target.xAssociatedReplay.sFileNameIfAny);
                }

                if (bShowFavoriteIcon)
                {
                    spriteBatch.Draw(ShopMenu.txShieldTraining_Star, v2EntryPos + new Vector2(246, 40), null, colEntry * fAlpha, 0,
                                     Utility.PointToVector2(ShopMenu.txShieldTraining_Star), fScale, SpriteEffects.None, 0);
                }

            }
            // With no entries the loop draws nothing, and this centered message is shown instead.
            if (lxEntry.Count == 0)
            {
                string displayText = CAS.GetLibraryText("Menus", "ArcadeMode_Cinema_NoReplays");
                SpriteFont FontUseLocal = CAS.GetAppropriateFont("Menus", "ArcadeMode_Cinema_NoReplays", FontManager.FontType.Bold8Spacing1);
                _RenderMaster_RenderTextWithOutline(FontUseLocal, displayText, v2CenterPos, Utility.Vector2_ToInts(FontUseLocal.MeasureString(displayText) / 2), fScale,
                                                    colMainTitle * fAlpha, Color.Black * 0.3f * fAlpha, false);
            }
            if (xShopMenu.enCurrentMenu == ShopMenu.ShopType.Cinema_Friends || xShopMenu.enCurrentMenu == ShopMenu.ShopType.Cinema_Public)
            {
                // The hint appears once the window reaches the last three entries of an online
                // list with more than three entries, as long as the list end has not been
                // reported.
                if (xShopMenu.iScrollOffset >= lxEntry.Count - 3 && !xShopMenu.xCinemaMenu.bEndOfLeaderboardReached && lxEntry.Count > 3)
                {
                    string displayText = CAS.GetLibraryText("Menus", "ArcadeMode_Cinema_DownloadMoreEntries");
                    SpriteFont FontUseLocal = CAS.GetAppropriateFont("Menus", "ArcadeMode_Cinema_DownloadMoreEntries", FontManager.FontType.Bold8Spacing1);
                    _RenderMaster_RenderTextWithOutline(FontUseLocal, displayText, v2PosTopLeft + new Vector2(142, 210), Utility.Vector2_ToInts(FontUseLocal.MeasureString(displayText) / 2), fScale,
                                                        colMainTitle * fAlpha, Color.Black * 0.3f * fAlpha, false);
                }
            }
            // The title is drawn after the stencil ends so it is not clipped by the list area.
            _RenderMaster_EndStencil();
            spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Cinema_MainTitle, new Vector2(358, 54), null, colMainTitle * fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_Cinema_MainTitle), fScale, SpriteEffects.None, 0);
            {
                if (colMainTitle == colGr)
                {
                    GUI.RenderBoxTypeC(spriteBatch, 1,
                                      new Rectangle(341, 146,
                                                    40, 35));
                    // One full spin every 60 frame updates; for example frame 75 gives 75 mod 60 =
                    // 15, so 15/60 of 360 is 90 degrees.
                    float f = (iTrueFrameUpdates % 60) / 60.0f * 360.0f;
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txLoadingCircle, new Vector2(361, 164), null, colMainTitle * fAlpha, MathHelper.ToRadians(f), Utility.PointToVector2(xGlobalData.xMainMenuData.txLoadingCircle), fScale * 0.8f, SpriteEffects.None, 0);
                }
            }


            // Each help entry carries the library text and whether a translation exists for it.
            // The third entry binds R1 to favoriting.
            List<InGameMenu.HelpBarBotEntry> lxHelpBars = new List<InGameMenu.HelpBarBotEntry>();
            lxHelpBars.Add(new InGameMenu.HelpBarBotEntry(xInput_Menu.Action, CAS.GetLibraryText("Menus", "InGameMenu_HelpBar_Select"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Select")));
            lxHelpBars.Add(new InGameMenu.HelpBarBotEntry(xInput_Menu.MenuBack, CAS.GetLibraryText("Menus", "InGameMenu_HelpBar_Back"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Back")));
            lxHelpBars.Add(new InGameMenu.HelpBarBotEntry(xInput_Menu.R1, CAS.GetLibraryText("Menus", "InGameMenu_HelpBar_Favorite"), CAS.TranslationExists("Menus", "InGameMenu_HelpBar_Favorite")));
            _InGameMenu_RenderBotHelpBar(new Vector2(358, 291), fAlpha, 1, lxHelpBars.ToArray() );
        }
    }
}
