/*
 * Draws whichever shop-style menu is open on the current frame. A dispatcher turns the open/close
 * counter into a scale and an alpha, then passes both to the renderer for the active menu type.
 * Three of those renderers are shown here: a scrolling seed-planting list, a skill/talent
 * transmute panel and a catalyst selector box. They draw from state held in xShopMenu, the local
 * player and the rogue-like world data. Shake and effect counters in that state only move or
 * resize what gets drawn.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;
using Lidgren.Network;
using System.Reflection.Emit;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Entry point for shop menu drawing, and it draws nothing unless a menu is open. It picks
        /// exactly one renderer from enCurrentMenu through an if/else chain. A menu type that
        /// matches no branch draws nothing.
        /// </summary>
        public void _ShopMenu_Render()
        {
            if (!xShopMenu.bInMenu)
            {
                return;
            }

            // With a zero counter the menu draws at full size and full opacity.
            float fScale = 1f;
            float fAlpha = 1f;

            //Opening / closing fade
            if (xShopMenu.iOpenCloseCounter > 0)
            {
                // A positive counter maps linearly onto both values. For example, a counter of 5
                // gives scale 0.8 + 0.2 * 0.5 = 0.9 and alpha 0.5, and a counter of 10 gives 1 and
                // 1. Values above 10 are not clamped, so they would push both past 1.
                fScale = 0.8f + 0.2f * (xShopMenu.iOpenCloseCounter / 10f);
                fAlpha = xShopMenu.iOpenCloseCounter / 10f;
            }
            else if (xShopMenu.iOpenCloseCounter < 0)
            {
                // A negative counter runs the other way, fading as its magnitude grows. A counter
                // of -3 gives scale 1 - 0.06 = 0.94 and alpha 0.7, and a counter of -10 gives
                // scale 0.8 and alpha 0.
                fScale = 1f - 0.2f * (-xShopMenu.iOpenCloseCounter / 10f);
                fAlpha = 1f - -xShopMenu.iOpenCloseCounter / 10f;
            }

            // Several menu types share one renderer below: Buy with both furniture types, Curse
            // with Treat, BuyPetLure with SwapPetLure, and all five cinema lists.
            ShopMenu.ShopType enMenu = xShopMenu.enCurrentMenu;

            if (enMenu == ShopMenu.ShopType.PreMenu)
            {
                _ShopMenu_Render_PreMenu(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.Buy || enMenu == ShopMenu.ShopType.FurnitureStore || enMenu == ShopMenu.ShopType.FurnitureDuplicator)
            {
                _ShopMenu_Render_Buy(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.Sell)
            {
                _ShopMenu_Render_Sell(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.Craft)
            {
                _ShopMenu_Render_Craft(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.HairStyle)
            {
                _ShopMenu_Render_Haircut(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.Color)
            {
                _ShopMenu_Render_ColorSwap(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.Feed)
            {
                _ShopMenu_Render_FeedMenu(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.ChangeName)
            {
                _ShopMenu_Render_ReNamePet(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.PetStyle)
            {
                _ShopMenu_Render_StylePet(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.PetSwap)
            {
                _ShopMenu_Render_SelectPetMenu(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.Perks)
            {
                // The perks type draws one of two screens, chosen by the perk menu's mold flag
                // instead of a separate menu type.
                if (xShopMenu.xPerkMenu.bInMoldMenu)
                {
                    _ShopMenu_Render_MoldEssence(fScale, fAlpha);
                }
                else
                {
                    _ShopMenu_Render_Perks(fScale, fAlpha);
                }
            }
            else if (enMenu == ShopMenu.ShopType.NurseHeal)
            {
                _ShopMenu_Render_Nurse(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.PotionAssignMenu)
            {
                _ShopMenu_Render_PotionAssign(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.QuickLevel)
            {
                _ShopMenu_Render_QuickLevel(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.RogueLike_HighScore)
            {
                _ShopMenu_Render_BulletinBoard_Highscore(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.RogueLike_Stats)
            {
                _ShopMenu_Render_BulletinBoard_Stats(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.RogueLike_Trophies)
            {
                _ShopMenu_Render_BulletinBoard_Trophies(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.LumberShop)
            {
                _ShopMenu_Render_LumberShop(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.CurseMenu || enMenu == ShopMenu.ShopType.TreatMenu)
            {
                _ShopMenu_Render_TreatCurseAssign(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.DojoMenu)
            {
                _ShopMenu_Render_DojoMenu(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.BishopChallengeMenu)
            {
                _ShopMenu_Render_BishopChallengeMenu(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.BankMenu)
            {
                _ShopMenu_Render_BankMenu(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.ArcadiaPetSwap)
            {
                _ShopMenu_Render_ArcadiaPetSwap(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.BuyPetLure || enMenu == ShopMenu.ShopType.SwapPetLure)
            {
                _ShopMenu_Render_BuySwapPetLure(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.EggPlacement)
            {
                _ShopMenu_Render_PlaceEgg(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.Cinema_Favorites || enMenu == ShopMenu.ShopType.Cinema_Friends || enMenu == ShopMenu.ShopType.Cinema_HighScore || enMenu == ShopMenu.ShopType.Cinema_Public || enMenu == ShopMenu.ShopType.Cinema_Recent)
            {
                _ShopMenu_Render_CinemaList(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.PinMenu)
            {
                _ShopMenu_Render_PinMenu(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.CatalystMenu)
            {
                _ShopMenu_Render_CatalystMenu(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.SkillTransmuteMenu)
            {
                _ShopMenu_Render_TransmuteMenu(fScale, fAlpha);
            }
            else if (enMenu == ShopMenu.ShopType.SeedPlantMenu)
            {
                _ShopMenu_Render_SeedPlantMenu(fScale, fAlpha);
            }
        }

        /// <summary>
        /// Draws a five-row scrolling list of seeds, each row showing its icon, amount held, gold
        /// cost and result icon, plus the player's gold below. Instead of scaling, the panel
        /// slides: the y offset is 10 - (int)(fAlpha * 10). Because the cast truncates, alpha 0.55
        /// gives 10 - 5 = 5 px down, and alpha 1 gives no offset.
        /// </summary>
        public void _ShopMenu_Render_SeedPlantMenu(float fScale, float fAlpha)
        {
            Vector2 v2Shake = new Vector2(0, 10 - (int)(fAlpha * 10));

            Vector2 v2Render = new Vector2(226, 98) + v2Shake;

            // The background is built from two source slices. The first 188 px are drawn as they
            // are, and the 3-px column starting at source x 189 is placed right after them at x
            // 188.
            spriteBatch.Draw(ShopMenu.txSeeds_Bkg, v2Render, new Rectangle(0, 0, 188, 162), Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(ShopMenu.txSeeds_Bkg, v2Render + new Vector2(188, 0), new Rectangle(189, 0, 3, 162), Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            // The scrollbar gets the total list count, the five visible rows and the current
            // scroll offset, so it matches the loop below.
            Program.game._InGameMenu_RenderGenericScrollbar(new Vector2(v2Render.X + 180 - 1, v2Render.Y + 4), 1, Color.White, fAlpha, 155, xShopMenu.xSeedMenu.lxDisplayList.Count, 5, xShopMenu.iScrollOffset);

            // i is the on-screen row (0 to 4) and j is the list index starting at the scroll
            // offset. For example, offset 3 with 6 seeds draws only j = 3, 4, 5 in rows 0 to 2.
            // Rows are 31 px apart.
            for (int i = 0, j = xShopMenu.iScrollOffset; j < xShopMenu.xSeedMenu.lxDisplayList.Count && i < 5; j++, i++)
            {
                // Selection compares the list index j against iPlaceInList, so it stays correct
                // when the list is scrolled.
                bool bSelected = xShopMenu.xSeedMenu.iPlaceInList == j;
                ShopMenu.SeedMenu.Seed xSeed = xShopMenu.xSeedMenu.lxDisplayList[j];
                Vector2 v2EntryRender = v2Render + new Vector2(3, 3 + i * 31);

                spriteBatch.Draw(ShopMenu.txSeeds_Entry, v2EntryRender, null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

                //Icons
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)v2EntryRender.X + 3, (int)v2EntryRender.Y + 3, 26, 26), xSeed.cBkgCol);
                // Solid squares in the seed's background colour sit behind the seed icon and
                // behind the result icon.
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)v2EntryRender.X + 134, (int)v2EntryRender.Y + 3, 40, 26), xSeed.cBkgCol);

                // The seed icon is placed at (16,16) within the row, with its origin taken from
                // the texture through Utility.PointToVector2. The result icon is drawn from its
                // top-left corner instead.
                Vector2 v2IconRender = v2EntryRender + new Vector2(16, 16);
                Vector2 v2Result = v2EntryRender + new Vector2(134, 3);
                Vector2 v2Cost = v2EntryRender + new Vector2(86, 17);

                Texture2D txIcon = ItemCodex.GetItemDescription(xSeed.enSeed).txDisplayImage;
                spriteBatch.Draw(txIcon, v2IconRender, null, Color.White * fAlpha, 0, Utility.PointToVector2(txIcon), 1, SpriteEffects.None, 0);

                // The result icon is looked up by path, and the draw is skipped when no texture
                // comes back.
                Texture2D txResult = InGameMenu.xQueueContent.GetTextureOrLoad(xSeed.sResultIconPath);
                if (txResult != null)
                {
                    spriteBatch.Draw(txResult, v2Result, null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                }

                //Amount held
                string sAmountHeld = "x" + Program.game.xLocalPlayer.xInventory.GetAmount(xSeed.enSeed).ToString();
                // The amount held jitters in a random direction each frame, but only on the
                // selected row and only while iNoSeedsShake is above zero.
                _RenderMaster_RenderTextWithOutline(HudRenderComponent.fontHPMP, sAmountHeld, v2EntryRender + new Vector2(18, 23) + ((xShopMenu.xSeedMenu.iNoSeedsShake > 0 && bSelected) ? Utility.RandomizeVector2Direction(CAS.RandomInVisual) : Vector2.Zero), Utility.Vector2_ToInts(new Vector2(0, HudRenderComponent.fontHPMP.MeasureString(sAmountHeld).Y / 2)), 1, Color.White * fAlpha, Color.Black * fAlpha * 0.35f, false);

                //Cost: Make it Red if we can't afford it
                int iCost = xSeed.iCost;

                string sCost = iCost.ToString();
                SpriteFont f = FontManager.Bold8Spacing1;
                Color cCost = Color.White;

                // Cost turns red only when it exceeds current money. A cost equal to the money
                // counts as affordable.
                if (iCost > CAS.LocalPlayer.xInventory.GetMoney())
                {
                    cCost = Color.Red;
                }

                // The origin is half the measured text size, so the cost is centred on v2Cost. It
                // shakes on the selected row while iCantAffordShake is above zero.
                _RenderMaster_RenderTextWithOutline(f, sCost, v2Cost + ((xShopMenu.xSeedMenu.iCantAffordShake > 0 && bSelected) ? Utility.RandomizeVector2Direction(CAS.RandomInVisual) : Vector2.Zero), Utility.Vector2_ToInts(f.MeasureString(sCost) / 2), 1, cCost * fAlpha, Color.Black * 0.35f * fAlpha, false);

                // Unselected rows are dimmed by redrawing the entry texture in 40% black over
                // everything already drawn on that row.
                if (!bSelected)
                {
                    spriteBatch.Draw(ShopMenu.txSeeds_Entry, v2EntryRender, null, Color.Black * 0.4f, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                }
            }

            //Render gold we have
            Vector2 v2GoldIcon = v2Render + new Vector2(61, 153);
            // The displayed gold comes from the GUI's iDisplayGold. The affordability checks above
            // use the inventory money instead.
            spriteBatch.Draw(ShopMenu.txSeeds_Gold, v2GoldIcon, null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            string sGold = Program.game.xLocalPlayer.xGUIStuff.iDisplayGold.ToString();
            _RenderMaster_RenderTextWithOutline(HudRenderComponent.fontHPMP, sGold, v2GoldIcon + new Vector2(17, 10), Utility.Vector2_ToInts(new Vector2(0, HudRenderComponent.fontHPMP.MeasureString(sGold).Y / 2)), 1, Color.White * fAlpha, Color.Black * fAlpha * 0.35f, false);
        }

        /// <summary>
        /// Draws the transmute panel, which converts between blue skill points and talent orbs. The
        /// panel shows animated arrows, growing point icons, both display amounts, the player's
        /// money and the cost of the pending change. The whole layout is shifted by v2Offset. Only
        /// the textures use fScale; their positions do not.
        /// </summary>
        public void _ShopMenu_Render_TransmuteMenu(float fScale, float fAlpha)
        {
            //Offset work vector
            Vector2 v2Offset = new Vector2(18, -52);

            //Left part of the menu
            Vector2 v2LeftRender = new Vector2(227, 181) + v2Offset;

            // The background is placed by its texture-derived origin at (317,225) plus the offset,
            // and it scales with the open/close animation.
            spriteBatch.Draw(ShopMenu.txTransmute_Bkg, new Vector2(317, 225) + v2Offset, null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txTransmute_Bkg), fScale, SpriteEffects.None, 0);

            //Up arrow
            spriteBatch.Draw(ShopMenu.txTransmute_Arrow, v2LeftRender + new Vector2(82 + xShopMenu.xTransmuteMenu.iTalentIncreaseEffect, 19), null, Color.White * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);

            // The mirrored arrow pointing at the skill side slides left by iSkillIncreaseEffect
            // pixels. The arrow drawn just above it slides right by iTalentIncreaseEffect.
            spriteBatch.Draw(ShopMenu.txTransmute_Arrow, v2LeftRender + new Vector2(67 - xShopMenu.xTransmuteMenu.iSkillIncreaseEffect, 19), null, Color.White * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.FlipHorizontally, 0);

            //Blue skill points going into transmute machine
            if (xShopMenu.xTransmuteMenu.iSkillIncreaseEffect > 0)
            {
                // The point icon grows 7% per unit of effect. For example, an effect of 3 gives 1
                // + 0.21 = 1.21 times fScale. It is hidden entirely at zero.
                spriteBatch.Draw(ShopMenu.txTransmute_BlueSkillPoint, v2LeftRender + new Vector2(22, 29), null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txTransmute_BlueSkillPoint), (1 + xShopMenu.xTransmuteMenu.iSkillIncreaseEffect * 0.07f) * fScale, SpriteEffects.None, 0);
            }
            if (xShopMenu.xTransmuteMenu.iTalentIncreaseEffect > 0)
            {
                spriteBatch.Draw(ShopMenu.txTransmute_TalentPoint, v2LeftRender + new Vector2(117, 29), null, Color.White * fAlpha, 0, Utility.PointToVector2(ShopMenu.txTransmute_TalentPoint), (1 + xShopMenu.xTransmuteMenu.iTalentIncreaseEffect * 0.07f) * fScale, SpriteEffects.None, 0);
            }

            //Render the transmute amounts
            _RenderMaster_RenderArbitraryTextureNumbers(v2LeftRender + new Vector2(32, 26), xShopMenu.xTransmuteMenu.iDisplaySkillPoints, InGameMenu.atxSilverPointNumbers, 1, Color.White, fAlpha, fScale);
            // The skill amount uses the silver digit textures and the talent amount uses the
            // talent digit textures, both drawn as texture numbers instead of font text.
            _RenderMaster_RenderArbitraryTextureNumbers(v2LeftRender + new Vector2(131, 26), xShopMenu.xTransmuteMenu.iDisplayTalentOrbs, InGameMenu.atxTalentPointNumbers, 1, Color.White, fAlpha, fScale);

            //Display the players money and cost
            string sMoney = CAS.LocalPlayer.xInventory.GetMoney().ToString();
            // A locked cost above zero takes priority. Otherwise the cost is the absolute
            // difference between the displayed and actual talent points, multiplied by the
            // per-point cost. For example, 7 displayed against 4 actual at 100 per point gives
            // 300. Moving in either direction therefore costs the same.
            int iCost = 0;

            if (xShopMenu.xTransmuteMenu.iLockedCost > 0)
            {
                iCost = xShopMenu.xTransmuteMenu.iLockedCost;
            }
            else
            {
                int iOrbDifference = Math.Abs(xShopMenu.xTransmuteMenu.iDisplayTalentOrbs - CAS.LocalPlayer.xViewStats.iTalentPoints);
                iCost = iOrbDifference * SpellVariable.GetInt(SpellVariable.Handle.Misc_TransmuteCostPerPoint);
            }

            string sCost = iCost.ToString();

            // Money is drawn left-aligned and vertically centred on its anchor, using a fixed
            // scale of 1.
            _RenderMaster_RenderTextWithOutline(HudRenderComponent.fontHPMP, sMoney, v2LeftRender + new Vector2(76, 79), Utility.Vector2_ToInts(new Vector2(0, HudRenderComponent.fontHPMP.MeasureString(sMoney).Y / 2)), 1, Color.White * fAlpha, Color.Black * fAlpha * 0.35f, false);
            SpriteFont f = FontManager.Bold8Spacing1;
            Color cColor = Color.White;

            if (iCost > CAS.LocalPlayer.xInventory.GetMoney())
            {
                cColor = Color.Red;
            }

            // Unlike the seed list, the cost here is left-aligned: the origin x is 0. It also
            // scales with fScale and shakes while iCantAffordShake is above zero.
            _RenderMaster_RenderTextWithOutline(f, sCost, v2LeftRender + new Vector2(71, 59) + (xShopMenu.xTransmuteMenu.iCantAffordShake > 0 ? Utility.RandomizeVector2Direction(CAS.RandomInVisual) : Vector2.Zero), Utility.Vector2_ToInts(new Vector2(0, f.MeasureString(sCost).Y / 2)), fScale, cColor * fAlpha, Color.Black * 0.35f * fAlpha, false);
        }

        /// <summary>
        /// Draws the catalyst selector. It is a box anchored to a world position, showing the
        /// current catalyst's icon and description, with animated arrows on the sides where the
        /// count can still go down or up.
        /// </summary>
        public void _ShopMenu_Render_CatalystMenu(float fScale, float fAlpha)
        {
            // World coordinates (911,209) become screen coordinates by subtracting the camera's
            // top-left corner. For example, a camera at (800,100) puts the box at (111,109).
            Rectangle xRect = new Rectangle(911 - (int)CAS.Camera.v2TopLeft.X, 209 - (int)CAS.Camera.v2TopLeft.Y, 240, 54);

            GUI.RenderBoxTypeA(spriteBatch, fAlpha, xRect);

            // iStat is the highest catalyst count allowed: 1 by default, 2 with the moderate flag
            // and 3 with the hard flag. The hard flag is checked first, so it wins when both flags
            // are set.
            int iStat = 1;
            if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.enRL_anvil_hard_unlocked))
            {
                iStat = 3;
            }
            else if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.enRL_anvil_moderate_unlocked))
            {
                iStat = 2;
            }

            // The equipped count picks the description. Any value other than 1, 2 or 3 keeps the
            // no-catalyst text.
            byte iCatalystsEquiped = CAS.WorldRogueLikeData.byCatalystsEquipped;

            Color cColor = Color.LightGreen;
            string sMessage = CAS.GetLibraryText("Menus", "Catalyst_NoCatalyst_Description");
            if (iCatalystsEquiped == 1)
            {
                cColor = Color.Orange;
                sMessage = CAS.GetLibraryText("Menus", "Catalyst_OneCatalyst_Description");
            }
            else if (iCatalystsEquiped == 2)
            {
                cColor = Color.Orange;
                sMessage = CAS.GetLibraryText("Menus", "Catalyst_TwoCatalyst_Description");
            }
            else if (iCatalystsEquiped == 3)
            {
                cColor = Color.OrangeRed;
                sMessage = CAS.GetLibraryText("Menus", "Catalyst_ThreeCatalyst_Description");
            }

            // A single font lookup keyed on one text entry serves every catalyst message.
            SpriteFont f = CAS.GetAppropriateFont("Menus", "Catalyst_None_Healing", FontManager.FontType.Reg7);

            // The icon follows the same count mapping as the description, falling back to the
            // no-catalyst texture.
            Texture2D tx = RenderMaster.xLocalizedTextures.txArcadeMode_CatalystNone;
            if (iCatalystsEquiped == 1) tx = RenderMaster.xLocalizedTextures.txArcadeMode_CatalystPower;
            else if (iCatalystsEquiped == 2) tx = RenderMaster.xLocalizedTextures.txArcadeMode_CatalystMortality;
            else if (iCatalystsEquiped == 3) tx = RenderMaster.xLocalizedTextures.txArcadeMode_CatalystAwakening;
            spriteBatch.Draw(tx, new Vector2(xRect.Center.X, xRect.Top) + new Vector2(0, 15), null, Color.White * fAlpha, 0f, Utility.PointToVector2(tx), 1f, SpriteEffects.None, 0f);

            cColor = Color.White;
            // The message is centred horizontally in the box, 34 px below its top edge.
            Program.game._RenderMaster_RenderTextWithOutline(f, sMessage, new Vector2(xRect.Left, xRect.Top) + new Vector2(xRect.Width / 2, 34), Utility.Vector2_ToInts(f.MeasureString(sMessage) / 2), 1.0f, cColor * fAlpha, new Color(18, 12, 8) * fAlpha, false);

            Texture2D txBroken = CAS.GlobalContent.Load<Texture2D>("GUI/Housing/Arrow2");
            // The arrow animates through 22 frames of 14x20 px each, advancing one frame every 4
            // true frame updates. The cycle is 88 updates long, so update 90 gives 22 % 22 = frame
            // 0.
            int iOffset = (Program.game.iTrueFrameUpdates / 4) % 22;
            int iArrowW = 14, iArrowH = 20;
            Rectangle srcRect = new Rectangle(iArrowW * iOffset, 0, iArrowW, iArrowH);
            // The left arrow appears only when there is a catalyst to remove, and the right arrow
            // only while the count is below iStat. Both are rotated a quarter turn about (7,10),
            // the centre of one 14x20 frame.
            if (iCatalystsEquiped > 0)
            {
                spriteBatch.Draw(House.txArrow, new Vector2(xRect.Left, xRect.Center.Y) + new Vector2(0, 0), srcRect, Color.White * fAlpha, MathHelper.ToRadians(90), new Vector2(7, 10), 1, SpriteEffects.None, 0);
            }
            if (iCatalystsEquiped < iStat)
            {
                spriteBatch.Draw(House.txArrow, new Vector2(xRect.Right, xRect.Center.Y) + new Vector2(0, 0), srcRect, Color.White * fAlpha, MathHelper.ToRadians(-90), new Vector2(7, 10), 1, SpriteEffects.None, 0);
            }
        }
    }
}
