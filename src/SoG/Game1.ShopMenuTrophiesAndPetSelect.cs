/*
 * Draws two shop-menu panels with the shared spriteBatch: a bulletin-board list of trophies with a
 * scrollbar, lock overlays and a details box for the selected row, and a pet selection list
 * showing up to four owned pets with their level, name, icon and stat bonuses. Both methods take a
 * scale and an alpha, and read their scroll offset and selection from the xBulletinBoard and
 * xPetMenu parts of xShopMenu. The trophy method ends and restarts the batch around every unearned
 * trophy, so it must be called between Begin and End. After any unearned row, the batch is left
 * begun with the plain settings used at its restart rather than whatever settings the caller used.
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
        /// <summary>
        /// Draws a four-row window of trophies starting at iScrollOffset. Each row gets a selected
        /// or unselected frame, an icon that is greyed and locked when not yet earned, a clipped
        /// title and the reward's own rendering. The selected row also fills the details box with
        /// either the trophy text or its reward item's text.
        /// </summary>
        public void _ShopMenu_Render_BulletinBoard_Trophies(float fScale, float fAlpha)
        {
            spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_BulletinBoard_TrophyBg, new Vector2(321, 184), null, Color.White * fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_BulletinBoard_TrophyBg), fScale, SpriteEffects.None, 0);
            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_BulletinBoard_TrophyTitle, new Vector2(326, 58), null, Color.White * fAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_BulletinBoard_TrophyTitle), fScale, SpriteEffects.None, 0);
            // The RogueLike game mode swaps in the arcade-mode trophy list; every other mode shows
            // the full sorted list.
            List<Trophies.Trophy> xTrophies = Trophies.lxSortedTrophies;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                xTrophies = Trophies.lxSortedTrophies_ArcadeMode;
            // Both values are fractions of the trough. With 20 trophies and an offset of 8, the
            // bar covers 4/20 = 0.2 of the track and starts 8/20 = 0.4 down it.
            float fScrollbarLength = (4 / (float)xTrophies.Count);
            float fScrollIncrement = xShopMenu.xBulletinBoard.iScrollOffset / ((float)xTrophies.Count);
            _Menus_RenderGenericScrollbar(spriteBatch, new Vector2(464, 86), new Vector2(0, 8),
                RogueLikeUniqueResources.txRogueLike_BulletinBoard_ScrollBar, RogueLikeUniqueResources.txRogueLike_BulletinBoard_ScrollBoxTop, RogueLikeUniqueResources.txRogueLike_BulletinBoard_ScrollBoxMid, RogueLikeUniqueResources.txRogueLike_BulletinBoard_ScrollBoxBot,
                150,
                fScrollbarLength, fScrollIncrement, Color.White, fAlpha, fScale);
            // cSelectedBkg is white for the two column headers drawn next, then is reassigned on
            // every row to tint that row's frame, icon and reward.
            Color cSelectedBkg = Color.White;
            Color cNotSelected = new Color(160, 160, 160);
            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_BulletinBoard_AchievementTitle, new Vector2(282, 75), null, cSelectedBkg * fAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_BulletinBoard_AchievementTitle), fScale, SpriteEffects.None, 0);
            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_BulletinBoard_RewardTitle, new Vector2(423, 75), null, cSelectedBkg * fAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_BulletinBoard_RewardTitle), fScale, SpriteEffects.None, 0);

            // iEnd always equals i inside the loop; it is used as the row's absolute index when
            // comparing with iSelection and when placing the row.
            int iEnd = 0;
            // The loop bound counts xTrophies, so the rows drawn depend on that list's size as
            // well as the four-row window starting at iScrollOffset.
            for (int i = xShopMenu.xBulletinBoard.iScrollOffset; i < xTrophies.Count && i < 4 + xShopMenu.xBulletinBoard.iScrollOffset; ++i)
            {
                iEnd = i;

                // Only the selected row keeps full white. Every other row is multiplied by grey
                // 160, and the title colour check further down compares against this same value.
                if (iEnd == xShopMenu.xBulletinBoard.iSelection)
                    cSelectedBkg = Color.White;
                else
                    cSelectedBkg = cNotSelected;

                Trophies.Trophy xTrophy = xTrophies[i];
                // Earned state comes from the local player's journal set of awarded trophy types,
                // not from the trophy object itself.
                bool bAchieved = xLocalPlayer.xJournalInfo.henAwardedTrophies.Contains(xTrophy.enType);

                Vector2 vOffset = new Vector2(108, 15);
                // Rows are 42 px apart, counted from the top of the window rather than the start
                // of the list. For the third visible row, y = 102 + 84 − 15 = 171 and x = 286 −
                // 108 = 178.
                Vector2 vPos = new Vector2(286, 102 + (42) * (iEnd - xShopMenu.xBulletinBoard.iScrollOffset)) - vOffset;
                Texture2D txAchievementSprite = xTrophies[i].txIcon;
                bool bSelectedState = false;

                if (xShopMenu.xBulletinBoard.iSelection == i)
                {
                    // A sub-selection of 1 means the reward column is focused. The details box
                    // then shows the reward item, and the flag is also packed into the reward's
                    // render mask.
                    if (xShopMenu.xBulletinBoard.iSubSelection == 1)
                        bSelectedState = true;

                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_BulletinBoard_TrophySelected, vPos, null, cSelectedBkg * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);

                    //Details - title/description
                    SpriteFont fontTitle = null;
                    // Both fonts stay null unless a translation exists for the handle, and are
                    // passed to the details renderer as they are.
                    SpriteFont fontDesc = null;

                    if (bSelectedState == false)
                    {
                        if (CAS.TranslationExists("Achievements", xTrophy.sNameLibraryHandle))
                            fontTitle = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                        if (CAS.TranslationExists("Achievements", xTrophy.sDescriptionLibraryHandle))
                            fontDesc = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                        string sTitle = CAS.GetLibraryText("Achievements", xTrophy.sNameLibraryHandle);
                        string sDesc = CAS.GetLibraryText("Achievements", xTrophy.sDescriptionLibraryHandle);
                        _InGameMenu_RenderGenericDetails_BulletinTrophies(fScale, fAlpha, Color.White, new Color(115, 76, 35),
                            sTitle, sDesc, -new Vector2(125, 28), fontTitle, fontDesc);
                    }
                    else
                    {
                        //item reward details
                        ItemCodex.ItemTypes enItemType = ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;

                        if (xTrophy.xReward is Trophies.ItemReward)
                        {
                            enItemType = (xTrophy.xReward as Trophies.ItemReward).enType;
                        }
                        else if (xTrophy.xReward is Trophies.TransferrableItemReward)
                        {
                            enItemType = (xTrophy.xReward as Trophies.TransferrableItemReward).enItemType;
                        }

                        // Item descriptions are looked up in the "Items" library, unlike the
                        // trophy text, which uses "Achievements".
                        ItemDescription xDescription = ItemCodex.GetItemDescription(enItemType);

                        if (CAS.TranslationExists("Items", xDescription.sNameLibraryHandle))
                            fontTitle = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                        if (CAS.TranslationExists("Items", xDescription.sDescriptionLibraryHandle))
                            fontDesc = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                        _InGameMenu_RenderGenericDetails_BulletinTrophies(fScale, fAlpha, Color.White, new Color(115, 76, 35),
                            xDescription.sFullName, xDescription.sDescription, -new Vector2(125, 28), fontTitle, fontDesc);

                    }
                }
                else
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_BulletinBoard_TrophyNotSelected, vPos, null, cSelectedBkg * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
                                
                //Background Box
                spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackground, vPos + new Vector2(28, 20), null, cSelectedBkg * fAlpha, 0, Utility.PointToVector2(InGameMenu.txJournal_Enemy_IconBackground.Bounds.Center), fScale, SpriteEffects.None, 0);

                

                // An unearned icon is drawn through the Desaturate effect at full strength. The
                // parameter is set and the batch ended before Begin is called again with the
                // effect, because an effect can only be bound when a batch begins.
                if (bAchieved == false)
                {
                    spriteBatch.End();

                    Program.GetTheGame().dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(1);
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["Desaturate"].xEffect);
                    spriteBatch.Draw(txAchievementSprite, vPos + new Vector2(28, 20), null, cSelectedBkg * fAlpha, 0, Utility.PointToVector2(txAchievementSprite.Bounds.Center), fScale, SpriteEffects.None, 0);

                }
                else
                    spriteBatch.Draw(txAchievementSprite, vPos + new Vector2(28, 20), null, cSelectedBkg * fAlpha, 0, Utility.PointToVector2(txAchievementSprite.Bounds.Center), fScale, SpriteEffects.None, 0);

                // The batch is restarted a second time without the effect, so the lock overlay,
                // the title and the reward are drawn in normal colour. Without this restart,
                // everything after the icon in the row would be greyed as well.
                if (bAchieved == false)
                {
                    //restart spritebatch
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                    // The lock sits at the icon centre shifted by (21, 11).
                    spriteBatch.Draw(InGameMenu.txJournal_Trophies_Lock, vPos + new Vector2(28, 20) + new Vector2(21, 11), null, cSelectedBkg * fAlpha, 0, Utility.PointToVector2(InGameMenu.txJournal_Trophies_Lock), fScale, SpriteEffects.None, 0);
                }

                //Title
                SpriteFont font = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                // Bold8Spacing1 stays as the fallback font when the trophy name has no
                // translation.
                if (CAS.TranslationExists("Achievements", xTrophy.sNameLibraryHandle))
                    font = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                
                // The title is shortened to fit 140 px in the chosen font, and is vertically
                // centred on the row through the half-height origin below.
                string sTrophyTitle = Utility.String_CutToSize(CAS.GetLibraryText("Achievements", xTrophy.sNameLibraryHandle), 140, font);
                // Unselected rows get a dimmer cream text colour; both cases share the same dark
                // outline at 80% opacity.
                if (cSelectedBkg == cNotSelected)
                    _RenderMaster_RenderTextWithOutline(font, sTrophyTitle, vPos + new Vector2(57, 21), Utility.Vector2_ToInts(new Vector2(0, font.MeasureString(sTrophyTitle).Y / 2)), fScale, new Color(200, 185, 172) * fAlpha, new Color(41, 25, 7) * 0.8f * fAlpha);
                else
                    _RenderMaster_RenderTextWithOutline(font, sTrophyTitle, vPos + new Vector2(57, 21), Utility.Vector2_ToInts(new Vector2(0, font.MeasureString(sTrophyTitle).Y / 2)), fScale, new Color(250, 235, 222) * fAlpha, new Color(41, 25, 7) * 0.8f * fAlpha);

                //Rewards
                byte byRenderFlags = Utility.CreateByteMask(bSelectedState, false, bAchieved);
                // Both branches make the same call. The selected and earned state reaches the
                // reward renderer through the tint and the byte mask built from bSelectedState,
                // false and bAchieved.
                if (bSelectedState == false)
                {
                    xTrophy.xReward.Render(spriteBatch, vPos, cSelectedBkg, fAlpha, fScale, byRenderFlags);
                }
                else
                {
                    xTrophy.xReward.Render(spriteBatch, vPos, cSelectedBkg, fAlpha, fScale, byRenderFlags);
                }
                
            }
        }

        #region Generic Menus
        /// <summary>
        /// Draws the pet selection panel: a background, a scrollbar, and up to four pet rows
        /// starting at iScrollOffset, with the entry at iMenuSelection highlighted.
        /// </summary>
        public void _ShopMenu_Render_SelectPetMenu(float fScale, float fAlpha)
        {
            Vector2 vPos = new Vector2(334, 180);
            spriteBatch.Draw(ShopMenu.txPetSelect_Bkg, vPos, null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txPetSelect_Bkg), fScale, SpriteEffects.None, 0);

            // Row layout is pushed through the sprite origin rather than the position. Every draw
            // uses vPos as its position and adds offsets to the origin, so larger origin values
            // move a sprite up or left on screen.
            Vector2 vPetPos = new Vector2(5, 56); //starting vPos, used later

            //scrollbar
            float fScrollbarLength = 1.0f;
            float fScrollIncrement = 0;
            // With four or fewer pets, the bar stays at full length with no offset. With 8 pets
            // and an offset of 2, it covers 4/8 = 0.5 of the track and starts 2/8 = 0.25 down it.
            if (xShopMenu.xPetMenu.lenPetsAsList.Count > 4)
            {
                fScrollbarLength = 4 / (float)xShopMenu.xPetMenu.lenPetsAsList.Count;
                fScrollIncrement = (1f / xShopMenu.xPetMenu.lenPetsAsList.Count) * xShopMenu.xPetMenu.iScrollOffset;
            }
            // The null texture is passed as the track image, so only the scroll box pieces are
            // visible.
            _Menus_RenderGenericScrollbar(spriteBatch, new Vector2(465, 112), new Vector2(0, 0), //offsets
                RenderMaster.txNullTex, InGameMenu.txMainContentScroll_Top, InGameMenu.txMainContentScroll_Mid, InGameMenu.txMainContentScroll_Bottom,
                150,
                fScrollbarLength, fScrollIncrement, Color.White, fAlpha, fScale);

            // i is the visible row from 0 to 3, and iIndex is the position in the pet list.
            // Selection is compared against iIndex, so iMenuSelection is an absolute list index.
            for (int i = 0; i < xShopMenu.xPetMenu.lenPetsAsList.Count && i < 4; ++i)
            {
                int iIndex = (xShopMenu.xPetMenu.iScrollOffset) + i;

                // lenPetsAsList holds the keys that give display order; the pet data itself comes
                // from the journal's owned-pet dictionary.
                PetInfo xPet = xLocalPlayer.xJournalInfo.denxOwnedPets[xShopMenu.xPetMenu.lenPetsAsList[iIndex]];
                // Because the offset lands in the origin, the −41 per row moves each later row 41
                // px down the screen.
                Vector2 vLocalPos = vPetPos + new Vector2(0, (i) * (-41));

                //selector
                if (xShopMenu.xPetMenu.iMenuSelection != iIndex)
                    spriteBatch.Draw(ShopMenu.txPetSelect_EntryNotSelected, vPos, null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txPetSelect_EntryNotSelected) + vLocalPos, fScale, SpriteEffects.None, 0);
                else
                    spriteBatch.Draw(ShopMenu.txPetSelect_EntrySelected, vPos, null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txPetSelect_EntrySelected) + vLocalPos, fScale, SpriteEffects.None, 0);
               
                //pet icon
                Texture2D txIcon = PetCodex.GetPetDisplayImage(xPet);
                //pet level
                _RenderMaster_RenderTextWithOutline(InGameMenu.fontLabel, xPet.iLevel.ToString(), vPos, vLocalPos + Utility.Vector2_ToInts(InGameMenu.fontLabel.MeasureString(xPet.iLevel.ToString()) / 2) + new Vector2(1,1), fScale, Color.White * fAlpha, Color.Black * fAlpha * 0.75f);
                //pet name
                _RenderMaster_RenderTextWithOutline(InGameMenu.fontLabel, xPet.sName, vPos, vLocalPos + Utility.Vector2_ToInts(InGameMenu.fontLabel.MeasureString(xPet.sName) / 2) + new Vector2(52,0), fScale, InGameMenu.cCoffeeColorBase * fAlpha, InGameMenu.cCoffeeColorOutline * fAlpha * 0.75f);
                //pet icon
                spriteBatch.Draw(txIcon, vPos, null, Color.White * fAlpha, 0, Utility.PointToVector2(txIcon) + vLocalPos + new Vector2(108, 0), fScale, SpriteEffects.None, 0);


                //pet stats
                string sBonus = xPet.deniStatBonuses[PetInfo.PetBonus.HP] + "%";
                // The five stat columns sit 23 px apart in origin space (−28, −51, −74, −97,
                // −120), which places them progressively further right. HP and Damage are shown
                // with a percent sign; SP, Crit and Speed are shown as bare numbers.
                _RenderMaster_RenderTextWithOutline(InGameMenu.fontLabel, sBonus, vPos, vLocalPos + Utility.Vector2_ToInts(InGameMenu.fontLabel.MeasureString(sBonus) / 2) + new Vector2(-28, 4), fScale, Color.White * fAlpha, Color.Black * fAlpha * 0.9f);

                sBonus = xPet.deniStatBonuses[PetInfo.PetBonus.SP] + "";
                _RenderMaster_RenderTextWithOutline(InGameMenu.fontLabel, sBonus, vPos, vLocalPos + Utility.Vector2_ToInts(InGameMenu.fontLabel.MeasureString(sBonus) / 2) + new Vector2(-51, 4), fScale, Color.White * fAlpha, Color.Black * fAlpha * 0.9f);

                sBonus = xPet.deniStatBonuses[PetInfo.PetBonus.Damage] + "%";
                _RenderMaster_RenderTextWithOutline(InGameMenu.fontLabel, sBonus, vPos, vLocalPos + Utility.Vector2_ToInts(InGameMenu.fontLabel.MeasureString(sBonus) / 2) + new Vector2(-74, 4), fScale, Color.White * fAlpha, Color.Black * fAlpha * 0.9f);

                sBonus = xPet.deniStatBonuses[PetInfo.PetBonus.Crit] + "";
                _RenderMaster_RenderTextWithOutline(InGameMenu.fontLabel, sBonus, vPos, vLocalPos + Utility.Vector2_ToInts(InGameMenu.fontLabel.MeasureString(sBonus) / 2) + new Vector2(-97, 4), fScale, Color.White * fAlpha, Color.Black * fAlpha * 0.9f);

                sBonus = xPet.deniStatBonuses[PetInfo.PetBonus.Speed] + "";
                _RenderMaster_RenderTextWithOutline(InGameMenu.fontLabel, sBonus, vPos, vLocalPos + Utility.Vector2_ToInts(InGameMenu.fontLabel.MeasureString(sBonus) / 2) + new Vector2(-120, 4), fScale, Color.White * fAlpha, Color.Black * fAlpha * 0.9f);

                // Unselected rows get the not-selected frame drawn again on top, at 40% black, so
                // their text and icon appear dimmed against the selected row.
                if (xShopMenu.xPetMenu.iMenuSelection != iIndex)
                {
                    spriteBatch.Draw(ShopMenu.txPetSelect_EntryNotSelected, vPos, null, Color.Black * fAlpha * 0.4f, 0, Utility.PointToVector2(ShopMenu.txPetSelect_EntryNotSelected) + vLocalPos, fScale, SpriteEffects.None, 0);
                }
            }

        }
        #endregion
	}
}
