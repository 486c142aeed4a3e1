/*
 * Draws two shop-menu screens that list challenges in a scrolling window of four rows: dojo
 * challenges and bishop run challenges. Each method reads the full challenge list, the selected
 * index and the scroll offset from xShopMenu, and highlights the row whose challenge matches the
 * selected one. Each row gets a frame, an icon, a lock overlay when the challenge is unavailable,
 * a completion marker and a localized name; a trimmed description of the selected challenge goes
 * below the list. Both methods draw into a spriteBatch the caller has already begun, restart it
 * whenever a shader effect has to change, and leave it open with plain settings. The dojo version
 * also plays a timed star-award animation driven by a counter on the dojo menu.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using System.Security.Cryptography;
using Color = Microsoft.Xna.Framework.Color;
using Microsoft.Xna.Framework.Media;
using Steamworks;
using System.Security.Principal;
using Microsoft.Win32;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Draws the dojo challenge list. The star column shows completion from
        /// CAS.LocalRogueLikeData, and a star-award animation plays on the row named by
        /// xDojoMenu.enChallengeToStar.
        /// </summary>
        public void _ShopMenu_Render_DojoMenu(float fScale, float fAlpha)
        {
            // Screen point where the background is drawn, centred on the texture's own origin.
            Vector2 v2Origin = new Vector2(320, 179);
            // Top-left of the first row; each later row sits 25 pixels lower, so row i starts at y
            // = 133 + 25 * i.
            Vector2 v2LineDrawPosition = new Vector2(229, 133);

            Color colSelected = Color.White;
            Color colOff = Color.Gray;

            spriteBatch.Draw(ShopMenu.txShieldTraining_Bkg, v2Origin, null, Color.White * fAlpha,
                                    0, Utility.PointToVector2(ShopMenu.txShieldTraining_Bkg), fScale, SpriteEffects.None, 0);
            // The scrollbar is told the total number of challenges, that four are visible, and the
            // current scroll offset, so its thumb matches the window drawn below.
            Program.game._InGameMenu_RenderGenericScrollbar(new Vector2(403, 133), 1.0f, Color.White, fAlpha,
                                                        99, xShopMenu.xDojoMenu.lenAllChallenges.Count, 4, xShopMenu.iScrollOffset);

            // iShopPosition indexes the full list, not the visible window, so the selected
            // challenge can be compared with each visible row by value.
            Bagmen.ArcadiaDojoBagman.DojoChallenge xShopChallenge = xShopMenu.xDojoMenu.lenAllChallenges[xShopMenu.iShopPosition];

            // Always draws exactly four rows starting at iScrollOffset, so the list needs at least
            // iScrollOffset + 4 entries or the index below goes out of range.
            for (int i = 0; i < 4; i++)
            {
                Bagmen.ArcadiaDojoBagman.DojoChallenge challengeToRender = xShopMenu.xDojoMenu.lenAllChallenges[xShopMenu.iScrollOffset + i];
                // Pillar Mountains is the fallback: any challenge that matches none of the
                // branches below keeps this icon and label key.
                Texture2D txChallenge = ShopMenu.txShieldTraining_Challenge_PillarMountains;
                string sChallengeName = "DojoChallenge_PillarMountains_Name";
                // Only the row holding the selected challenge is drawn white; every other row is
                // tinted gray, and that tint carries through to its frame, icon, lock, star and
                // name.
                Color colRender = (challengeToRender == xShopChallenge ? colSelected : colOff);


                // Maps each challenge to its icon and localization key. Several keys differ from
                // the enum name (Halloween uses PumpkinWoods, Seasonne uses Winterland,
                // SeasonChange uses SeasonTemple), so look up text by key, not by the enum.
                if (challengeToRender == Bagmen.ArcadiaDojoBagman.DojoChallenge.Evergrind)
                {
                    txChallenge = ShopMenu.txShieldTraining_Challenge_Evergrind;
                    sChallengeName = "DojoChallenge_Evergrind_Name";

                }
                else if (challengeToRender == Bagmen.ArcadiaDojoBagman.DojoChallenge.DoubleBee)
                {
                    txChallenge = ShopMenu.txShieldTraining_Challenge_DoubleBee;
                    sChallengeName = "DojoChallenge_DoubleBee_Name";

                }
                else if (challengeToRender == Bagmen.ArcadiaDojoBagman.DojoChallenge.Halloween)
                {
                    txChallenge = ShopMenu.txShieldTraining_Challenge_Halloween;
                    sChallengeName = "DojoChallenge_PumpkinWoods_Name";
                }
                else if (challengeToRender == Bagmen.ArcadiaDojoBagman.DojoChallenge.Jacks)
                {
                    txChallenge = ShopMenu.txShieldTraining_Challenge_Jacks;
                    sChallengeName = "DojoChallenge_EightLanternJacks_Name";
                }
                else if (challengeToRender == Bagmen.ArcadiaDojoBagman.DojoChallenge.FlyingFortress)
                {
                    txChallenge = ShopMenu.txShieldTraining_Challenge_FlyingFortress;
                    sChallengeName = "DojoChallenge_FlyingFortress_Name";
                }
                else if (challengeToRender == Bagmen.ArcadiaDojoBagman.DojoChallenge.Seasonne)
                {
                    txChallenge = ShopMenu.txShieldTraining_Challenge_Seasonne;
                    sChallengeName = "DojoChallenge_Winterland_Name";
                }
                else if (challengeToRender == Bagmen.ArcadiaDojoBagman.DojoChallenge.Marino)
                {
                    txChallenge = ShopMenu.txShieldTraining_Challenge_Marino;
                    sChallengeName = "DojoChallenge_Marino_Name";
                }
                else if (challengeToRender == Bagmen.ArcadiaDojoBagman.DojoChallenge.SmashieBashie)
                {
                    txChallenge = ShopMenu.txShieldTraining_Challenge_SmashieBashie;
                    sChallengeName = "DojoChallenge_SmashieBashie_Name";
                }
                else if (challengeToRender == Bagmen.ArcadiaDojoBagman.DojoChallenge.SeasonChange)
                {
                    txChallenge = ShopMenu.txShieldTraining_Challenge_SeasonTemple;
                    sChallengeName = "DojoChallenge_SeasonTemple_Name";
                }
                else if (challengeToRender == Bagmen.ArcadiaDojoBagman.DojoChallenge.MtBloom)
                {
                    txChallenge = ShopMenu.txShieldTraining_Challenge_MtBloom;
                    sChallengeName = "DojoChallenge_MtBloom_Name";
                }
                else if (challengeToRender == Bagmen.ArcadiaDojoBagman.DojoChallenge.TaiMing)
                {
                    txChallenge = ShopMenu.txShieldTraining_Challenge_TaiMing;
                    sChallengeName = "DojoChallenge_TaiMing_Name";
                }


                // The entry frame is drawn from its top-left corner (zero origin), unlike the lock
                // and star, which are centred on their own origin.
                spriteBatch.Draw(ShopMenu.txShieldTraining_Entry, v2LineDrawPosition + new Vector2(0, 25 * i), null, colRender * fAlpha,
                                                                        0, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                // Unlock state comes from the menu's available list, not from the completion data
                // used for the star.
                bool bIsUnlocked = xShopMenu.xDojoMenu.lenAvailableChallenges.Contains(challengeToRender);
                if (!bIsUnlocked)
                {
                    // A SpriteBatch applies its effect only from Begin, so the batch has to be
                    // closed and reopened to draw the icon through the desaturation shader.
                    spriteBatch.End();
                    // The parameter is set to full desaturation before the reopened batch is
                    // flushed, so the locked icon comes out grayscale.
                    Program.GetTheGame().dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(1);
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                        DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["Desaturate"].xEffect);
                }


                // Offset by (2, 2) so the icon sits inside the entry frame; for locked rows it
                // goes through the desaturating batch opened above.
                spriteBatch.Draw(txChallenge, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(2, 2), null, colRender * fAlpha,
                                                                        0, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                if (!bIsUnlocked)
                {
                    // Reopens the batch without an effect so the lock, star and text are not
                    // desaturated, and so the batch is left in the state the rest of the method
                    // expects.
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                        DepthStencilState.Default, RasterizerState.CullNone);
                    // The lock is centred at (19, 12) within the row, over the icon.
                    spriteBatch.Draw(ShopMenu.txShieldTraining_Lock, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(19, 12), null, colRender * fAlpha,
                                                                            0, Utility.PointToVector2(ShopMenu.txShieldTraining_Lock), fScale, SpriteEffects.None, 0f);
                }

                // The animation counter applies only to the challenge being starred, and only
                // while it is positive; every other row gets 0 and shows its static star state.
                int iStarCounter = (xShopMenu.xDojoMenu.enChallengeToStar == challengeToRender && xShopMenu.xDojoMenu.iStarCounter > 0) ? xShopMenu.xDojoMenu.iStarCounter : 0;
                
                // A completed challenge shows a full star only when no animation is running.
                // During the animation this branch falls through to the dark placeholder, and the
                // animated star is drawn on top of it.
                if (CAS.LocalRogueLikeData.henDojoChallengesCompleted.Contains(challengeToRender) && iStarCounter == 0)
                {
                    spriteBatch.Draw(ShopMenu.txShieldTraining_Star, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(159, 11), null, colRender * fAlpha,
                                                                                                            0, Utility.PointToVector2(ShopMenu.txShieldTraining_Star), fScale, SpriteEffects.None, 0f);
                }
                else
                {
                    // Incomplete or currently animating: a half-transparent black star marks the
                    // empty slot.
                    spriteBatch.Draw(ShopMenu.txShieldTraining_Star, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(159, 11), null, Color.Black * fAlpha * 0.5f,
                                                                                       0, Utility.PointToVector2(ShopMenu.txShieldTraining_Star), fScale, SpriteEffects.None, 0f);
                }

                #region Star Animation and Effects
                if (iStarCounter > 0)
                {
                    // For the first 22 counter ticks nothing extra is drawn beyond the dark
                    // placeholder.
                    int iAnimationTimeUntilEffect = 22;
                    if (iStarCounter >= iAnimationTimeUntilEffect)
                    {
                        // iEffectCounter counts ticks since the delay ended. For example, a star
                        // counter of 27 gives 5.
                        int iEffectCounter = iStarCounter - iAnimationTimeUntilEffect;
                        float fExtraTime = 10;
                        // The star fades in over 10 ticks: the alpha is iEffectCounter / 10,
                        // capped at 1. For example, 5 gives 0.5.
                        float fStarAlphaMod = iEffectCounter / fExtraTime;
                        if (fStarAlphaMod > 1)
                        {
                            fStarAlphaMod = 1;
                        }

                        float fMaxStarScaleMod = 1.0f;
                        // The scale shrinks from double size to normal as the star fades in: 1 +
                        // (1 - alpha). For example, alpha 0 gives 2.0, alpha 0.5 gives 1.5 and
                        // alpha 1 gives 1.0.
                        float fStarScaleMod = 1.0f + ((1.0f - fStarAlphaMod) * fMaxStarScaleMod);
                        spriteBatch.Draw(ShopMenu.txShieldTraining_Star, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(159, 11), null, colRender * fAlpha * fStarAlphaMod,
                                                                         0, Utility.PointToVector2(ShopMenu.txShieldTraining_Star), fScale * fStarScaleMod, SpriteEffects.None, 0f);

                        // Once the fade-in is complete (10 ticks past the delay, a star counter of
                        // 32), the burst and white flash start.
                        if (iEffectCounter >= fExtraTime)
                        {
                            Vector2 v2StarPos = v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(159, 11);
                            // The equality holds on exactly one counter value, so the burst of
                            // glitter effects is spawned once rather than every frame.
                            if (iEffectCounter == fExtraTime)
                            {
                                int iStarCount = 7;
                                for (int iNewStar = 0; iNewStar < iStarCount; iNewStar++)
                                {
                                    // Each of the 7 glitter pieces gets a direction from its own
                                    // slice of the circle, which spreads the burst around the star
                                    // instead of clumping it.
                                    Vector2 v2Random = Utility.RadiansToVector2(Utility.RandomizeRadianFromPartOfCircle(iStarCount, iNewStar, CAS.RandomInVisual));
                                    // The camera's top-left corner is added to the menu-space star
                                    // position before the effect is placed. The glitter starts 5
                                    // pixels out along its direction, with a random seasonal
                                    // glitter animation and a speed of 1 to 1.5 times that
                                    // direction.
                                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(CAS.Camera.v2TopLeft + v2StarPos + v2Random * 5,
                                        Utility.RandomizeAnEnumFromSelected<SortedAnimated.SortedAnimatedEffects>(CAS.RandomInVisual, new SortedAnimated.SortedAnimatedEffects[] 
                                        { SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Summer, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter,
                                            SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva}),
                                        v2Random * (1 + ((float)CAS.RandomInVisual.NextDouble() * 0.5f)), 30, 12, 0.915f, 
                                        RenderMaster.SubRenderLayer.AboveAll));
                                }
                            }

                            float fWhiteCount = 20;
                            // The white overlay fades from 1 at 10 ticks past the delay. For
                            // example, at iEffectCounter 16 it is 1 - 6 / 12 = 0.5, and at 22 it
                            // is 0. The integer difference is divided by a float, so the result is
                            // not truncated.
                            float fWhiteAlphaMod = 1 - ((iEffectCounter - (int)fExtraTime) / (fWhiteCount - 8));
                            if (iEffectCounter < 8)
                            {
                                fWhiteAlphaMod = 1;
                            }

                            // Switching to the render-as-white shader again needs an End and Begin
                            // pair, because the effect is fixed at Begin.
                            spriteBatch.End();
                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                                DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["RenderAsWhite"].xEffect);

                            // Draws the same star at the same scale in solid white over the
                            // coloured one, giving a flash that fades out.
                            spriteBatch.Draw(ShopMenu.txShieldTraining_Star, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(159, 11), null, colRender * fAlpha * fWhiteAlphaMod,
                                                                         0, Utility.PointToVector2(ShopMenu.txShieldTraining_Star), fScale * fStarScaleMod, SpriteEffects.None, 0f);

                            // Restores the plain batch so the name text and later rows are drawn
                            // without the white shader.
                            spriteBatch.End();
                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                                DepthStencilState.Default, RasterizerState.CullNone);

                            // The flash sequence ends 30 ticks past the delay, that is, when the
                            // star counter reaches 52.
                            if (iEffectCounter >= fExtraTime + fWhiteCount)
                            {
                                iStarCounter = 0;
                            }
                        }
                    }
                }
                #endregion

                // The font is chosen for the localization key, so each language can get a suitable
                // font for the label.
                SpriteFont f = CAS.GetAppropriateFont("Menus", sChallengeName, FontManager.FontType.Reg7);
                string sLine = CAS.GetLibraryText("Menus", sChallengeName);

                // Locked challenges keep their real font and position but hide the name behind
                // placeholder text.
                if (!bIsUnlocked)
                {
                    sLine = "??????";
                }

                // The name is centred at (92, 12) in the row by using half its measured size,
                // rounded to whole pixels, as the origin.
                Program.game._RenderMaster_RenderTextWithOutline(f, sLine, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(92, 12),
                            Utility.Vector2_ToInts(f.MeasureString(sLine) / 2),
                                    1.0f, colRender * fAlpha, Color.Black * 0.35f * fAlpha, false);
            }


            // Chooses the description key for the selected challenge, with the same Pillar
            // Mountains fallback and the same key renames as the row labels.
            string sDescChallengeName = "DojoChallenge_PillarMountains_Description";
            if (xShopChallenge == Bagmen.ArcadiaDojoBagman.DojoChallenge.Evergrind)
            {
                sDescChallengeName = "DojoChallenge_Evergrind_Description";
            }
            else if (xShopChallenge == Bagmen.ArcadiaDojoBagman.DojoChallenge.DoubleBee)
            {
                sDescChallengeName = "DojoChallenge_DoubleBee_Description";
            }
            else if (xShopChallenge == Bagmen.ArcadiaDojoBagman.DojoChallenge.Halloween)
            {
                sDescChallengeName = "DojoChallenge_PumpkinWoods_Description";
            }
            else if (xShopChallenge == Bagmen.ArcadiaDojoBagman.DojoChallenge.Jacks)
            {
                sDescChallengeName = "DojoChallenge_EightLanternJacks_Description";
            }
            else if (xShopChallenge == Bagmen.ArcadiaDojoBagman.DojoChallenge.FlyingFortress)
            {
                sDescChallengeName = "DojoChallenge_FlyingFortress_Description";
            }
            else if (xShopChallenge == Bagmen.ArcadiaDojoBagman.DojoChallenge.Seasonne)
            {
                sDescChallengeName = "DojoChallenge_Winterland_Description";
            }
            else if (xShopChallenge == Bagmen.ArcadiaDojoBagman.DojoChallenge.Marino)
            {
                sDescChallengeName = "DojoChallenge_Marino_Description";
            }
            else if (xShopChallenge == Bagmen.ArcadiaDojoBagman.DojoChallenge.SmashieBashie)
            {
                sDescChallengeName = "DojoChallenge_SmashieBashie_Description";
            }
            else if (xShopChallenge == Bagmen.ArcadiaDojoBagman.DojoChallenge.SeasonChange)
            {
                sDescChallengeName = "DojoChallenge_SeasonTemple_Description";
            }
            else if (xShopChallenge == Bagmen.ArcadiaDojoBagman.DojoChallenge.MtBloom)
            {
                sDescChallengeName = "DojoChallenge_MtBloom_Description";
            }
            else if (xShopChallenge == Bagmen.ArcadiaDojoBagman.DojoChallenge.TaiMing)
            {
                sDescChallengeName = "DojoChallenge_TaiMing_Description";
            }

            // A locked selection replaces whatever description was chosen with a shared locked
            // text.
            bool bDescIsUnlocked = xShopMenu.xDojoMenu.lenAvailableChallenges.Contains(xShopChallenge);
            if (!bDescIsUnlocked)
            {
                sDescChallengeName = "DojoChallenge_Locked_Description";
            }

            // The description sits below the four rows: 25 * 4 + 21 = 121 pixels under the first
            // row, at y = 254.
            Vector2 v2Position = v2LineDrawPosition + new Vector2(0, 25 * 4 + 21);
            string sLine2 = CAS.GetLibraryText("Menus", sDescChallengeName);
            SpriteFont f2 = CAS.GetAppropriateFont("Menus", sDescChallengeName, FontManager.FontType.Reg7);
            // The text is trimmed to fit a width of 190 pixels in the chosen font before both
            // passes are drawn, so the shadow and the text match.
            sLine2 = Utility.String_CutToSize(sLine2, 190, f2);

            // Drop shadow: the same string offset by one pixel in 30% black. Its origin is half
            // the text height, so the text is vertically centred on the position.
            spriteBatch.DrawString(f2, sLine2, v2Position + new Vector2(1, 1),
                 Color.Black * 0.3f * fAlpha, 0, Utility.Vector2_ToInts(new Vector2(0, f2.MeasureString(sLine2).Y / 2)), 1.0f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(f2, sLine2, v2Position,
                 Color.White * fAlpha, 0, Utility.Vector2_ToInts(new Vector2(0, f2.MeasureString(sLine2).Y / 2)), 1.0f, SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Draws the bishop run challenge list in the same layout as the dojo list. It reuses the
        /// dojo's entry frame, lock and star textures, and the star column shows the best score per
        /// challenge instead of an animation.
        /// </summary>
        public void _ShopMenu_Render_BishopChallengeMenu(float fScale, float fAlpha)
        {
            Vector2 v2Origin = new Vector2(320, 179);
            Vector2 v2LineDrawPosition = new Vector2(229, 133);

            Color colSelected = Color.White;
            Color colOff = Color.Gray;

            spriteBatch.Draw(ShopMenu.txBishopChallenges_Bkg, v2Origin, null, Color.White * fAlpha,
                                    0, Utility.PointToVector2(ShopMenu.txBishopChallenges_Bkg), fScale, SpriteEffects.None, 0);
            Program.game._InGameMenu_RenderGenericScrollbar(new Vector2(403, 133), 1.0f, Color.White, fAlpha,
                                                        99, xShopMenu.xBishopChallengeMenu.lenAllChallenges.Count, 4, xShopMenu.iScrollOffset);

            // The selected challenge and the scroll window share xShopMenu.iShopPosition and
            // iScrollOffset with the dojo menu, indexed here into the bishop list.
            GameSessionData.RogueLikeSession.BishopRunChallenges xShopChallenge = xShopMenu.xBishopChallengeMenu.lenAllChallenges[xShopMenu.iShopPosition];

            // As with the dojo list, four rows are always drawn, so the bishop list must hold at
            // least iScrollOffset + 4 entries.
            for (int i = 0; i < 4; i++)
            {
                GameSessionData.RogueLikeSession.BishopRunChallenges challengeToRender = xShopMenu.xBishopChallengeMenu.lenAllChallenges[xShopMenu.iScrollOffset + i];
                // All Elites is the fallback: any challenge that matches none of the branches
                // below keeps this icon and name key.
                Texture2D txChallenge = ShopMenu.txBishopChallenges_Challenge_AllElites;
                string sChallengeName = "BishopChallenge_AllElites_Name";
                Color colRender = (challengeToRender == xShopChallenge ? colSelected : colOff);


                if (challengeToRender == GameSessionData.RogueLikeSession.BishopRunChallenges.AlwaysBlind)
                {
                    txChallenge = ShopMenu.txBishopChallenges_Challenge_Blind;
                    sChallengeName = "BishopChallenge_Blind_Name";

                }
                else if (challengeToRender == GameSessionData.RogueLikeSession.BishopRunChallenges.NoLevels)
                {
                    txChallenge = ShopMenu.txBishopChallenges_Challenge_NoLevels;
                    sChallengeName = "BishopChallenge_NoLeveling_Name";

                }
                else if (challengeToRender == GameSessionData.RogueLikeSession.BishopRunChallenges.NoLevelsAllElites)
                {
                    txChallenge = ShopMenu.txBishopChallenges_Challenge_NoLevelsAllElites;
                    sChallengeName = "BishopChallenge_NoLevelingAllElites_Name";
                }
                else if (challengeToRender == GameSessionData.RogueLikeSession.BishopRunChallenges.SRankOrDie)
                {
                    txChallenge = ShopMenu.txBishopChallenges_Challenge_SRankOrDie;
                    sChallengeName = "BishopChallenge_SRankOrDie_Name";
                }
                

                spriteBatch.Draw(ShopMenu.txShieldTraining_Entry, v2LineDrawPosition + new Vector2(0, 25 * i), null, colRender * fAlpha,
                                                                        0, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                // Unlock state comes from the bishop menu's available list, and locked rows get
                // the same desaturate, restore and lock sequence as the dojo rows.
                bool bIsUnlocked = xShopMenu.xBishopChallengeMenu.lenAvailableChallenges.Contains(challengeToRender);
                if (!bIsUnlocked)
                {
                    // The batch must be restarted to apply the desaturation shader, which takes
                    // effect only from Begin.
                    spriteBatch.End();
                    Program.GetTheGame().dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(1);
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                        DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["Desaturate"].xEffect);
                }


                spriteBatch.Draw(txChallenge, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(2, 2), null, colRender * fAlpha,
                                                                        0, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                if (!bIsUnlocked)
                {
                    // Switches back to the plain batch before the lock, score and text, so only
                    // the icon is grayscale.
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                        DepthStencilState.Default, RasterizerState.CullNone);
                    spriteBatch.Draw(ShopMenu.txShieldTraining_Lock, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(19, 12), null, colRender * fAlpha,
                                                                            0, Utility.PointToVector2(ShopMenu.txShieldTraining_Lock), fScale, SpriteEffects.None, 0f);
                }

                // The best score for this challenge decides what appears in the star column.
                int iHighscore = CAS.LocalRogueLikeData.GetBishopHighscore(challengeToRender);
                string sHS = "-";
                // A score of 17 or more shows the star; below that the score is printed instead.
                // For example, 17 shows a star, 12 shows "12", and 0 shows "-".
                if (iHighscore >= 17)
                {
                    spriteBatch.Draw(ShopMenu.txShieldTraining_Star, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(159, 11), null, colRender * fAlpha,
                                                                                                            0, Utility.PointToVector2(ShopMenu.txShieldTraining_Star), fScale, SpriteEffects.None, 0f);
                }
                else
                {
                    // Scores below 1 keep the dash, so an unplayed or zero-score challenge shows
                    // "-" rather than "0".
                    if (iHighscore >= 1)
                    {
                        sHS = iHighscore.ToString();
                    }
                    // The score is centred at (160, 12) in the row, one pixel right of where the
                    // star would be centred.
                    Program.game._RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, sHS, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(160, 12),
                            Utility.Vector2_ToInts(FontManager.Bold8Spacing1.MeasureString(sHS) / 2),
                                    1.0f, colRender * fAlpha, Color.Black * 0.3f * fAlpha, false);
                }

                SpriteFont f = CAS.GetAppropriateFont("Menus", sChallengeName, FontManager.FontType.Reg7);
                string sLine = CAS.GetLibraryText("Menus", sChallengeName);

                // As in the dojo list, a locked challenge hides its name behind placeholder text
                // while keeping the font chosen for the real key.
                if (!bIsUnlocked)
                {
                    sLine = "??????";
                }
                
                Program.game._RenderMaster_RenderTextWithOutline(f, sLine, v2LineDrawPosition + new Vector2(0, 25 * i) + new Vector2(92, 12),
                            Utility.Vector2_ToInts(f.MeasureString(sLine) / 2),
                                    1.0f, colRender * fAlpha, Color.Black * 0.35f * fAlpha, false);
            }


            // Chooses the description key for the selected challenge, falling back to the All
            // Elites description.
            string sDescChallengeName = "BishopChallenge_AllElites_Description";
            if (xShopChallenge == GameSessionData.RogueLikeSession.BishopRunChallenges.AlwaysBlind)
            {
                sDescChallengeName = "BishopChallenge_Blind_Description";
            }
            else if (xShopChallenge == GameSessionData.RogueLikeSession.BishopRunChallenges.NoLevels)
            {
                sDescChallengeName = "BishopChallenge_NoLeveling_Description";
            }
            else if (xShopChallenge == GameSessionData.RogueLikeSession.BishopRunChallenges.NoLevelsAllElites)
            {
                sDescChallengeName = "BishopChallenge_NoLevelingAllElites_Description";
            }
            else if (xShopChallenge == GameSessionData.RogueLikeSession.BishopRunChallenges.SRankOrDie)
            {
                sDescChallengeName = "BishopChallenge_SRankOrDie_Description";
            }
            
            bool bDescIsUnlocked = xShopMenu.xBishopChallengeMenu.lenAvailableChallenges.Contains(xShopChallenge);
            if (!bDescIsUnlocked)
            {
                // A locked bishop challenge reuses the dojo menu's shared locked description key.
                sDescChallengeName = "DojoChallenge_Locked_Description";
            }

            // Same placement as the dojo description: 121 pixels below the first row.
            Vector2 v2Position = v2LineDrawPosition + new Vector2(0, 25 * 4 + 21);
            string sLine2 = CAS.GetLibraryText("Menus", sDescChallengeName);
            SpriteFont f2 = CAS.GetAppropriateFont("Menus", sDescChallengeName, FontManager.FontType.Reg7);
            // The description is trimmed to 190 pixels before the shadow and the text are drawn,
            // so both passes show the same string.
            sLine2 = Utility.String_CutToSize(sLine2, 190, f2);

            // Shadow pass one pixel down and right in 30% black, followed by the white pass, both
            // vertically centred on the position.
            spriteBatch.DrawString(f2, sLine2, v2Position + new Vector2(1, 1),
                 Color.Black * 0.3f * fAlpha, 0, Utility.Vector2_ToInts(new Vector2(0, f2.MeasureString(sLine2).Y / 2)), 1.0f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(f2, sLine2, v2Position,
                 Color.White * fAlpha, 0, Utility.Vector2_ToInts(new Vector2(0, f2.MeasureString(sLine2).Y / 2)), 1.0f, SpriteEffects.None, 0f);
        }
    }
}
