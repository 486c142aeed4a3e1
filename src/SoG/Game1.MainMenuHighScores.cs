/*
 * Draws one page of the main menu's high-score board into an already begun SpriteBatch, with every
 * colour scaled by fAlpha so the whole page fades together. The method reads the leaderboard type,
 * the selected board and the list of current pages from xGlobalData.xMainMenuData, and uses them
 * to pick one of four layouts. The first page (or the first friends page) gets a large top-three
 * box with portraits, and the second page of board 4 gets the same large rows shifted down. Every
 * other page gets a compact box of text rows. A null page draws only the empty generic box at half
 * strength.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Lidgren.Network;

using Steamworks;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Each layout branch ends in its own return, so only the null-page case reaches the final
        /// draw at the bottom; xPage must come from lxCurrentHighScorePages for the reference
        /// comparisons against pages 0 and 1 to match.
        /// </summary>
        public void _Menu_RenderHighScorePage(SpriteBatch spriteBatch, float fAlpha, GlobalData.MainMenu.HighScorePage xPage, Vector2 v2TopLeft)
        {
            // When this test fails, control skips every layout and falls to the faded empty box
            // after the block.
            if (xPage != null)
            {
                Color colName;
                Color colSuspect;
                Color colGen;
                Color colSuspect2;
                Vector2 v2ShiftDown;
                Vector2 v2Pos;
                int iShiftX;
                int i;
                int j;

                // Name colours for the compact layout and for the debug marking of flagged
                // entries; colGen greys out entries whose byFriendOrLocal is 100.
                colName = new Color(40, 72, 120);
                colSuspect = Color.DarkGreen;
                colGen = Color.DarkGray;
                colSuspect2 = Color.Red;

                // The right operand is evaluated only when iFirstRank is not 1, and it indexes
                // page 0, so in friends mode the page list must hold at least one page in that
                // case.
                if ((xPage.iFirstRank == 1) || ((xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.FriendsOnly) && (xPage == xGlobalData.xMainMenuData.lxCurrentHighScorePages[0])))
                {
                    // Boards 1 and 3, and every friends board, use the top-three box; any other
                    // board on its first page falls to the shifted BoxTop2 layout in the else
                    // branch.
                    if ((xGlobalData.xMainMenuData.iHighScoreSelection == 1) || (xGlobalData.xMainMenuData.iHighScoreSelection == 3) || (xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.FriendsOnly))
                    {
                        // Three box textures share one offset of -11 px in X; only the friends,
                        // one-player (board 1) and three-player (board 3) artwork differs.
                        if (xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.FriendsOnly)
                        {
                            spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_BoxTop3_Friends, v2TopLeft + new Vector2(-11.0f, 0f), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        }
                        else
                        {
                            if (xGlobalData.xMainMenuData.iHighScoreSelection == 1)
                            {
                                spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_BoxTop3, v2TopLeft + new Vector2(-11.0f, 0f), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                            }
                            else
                            {
                                // iHighScoreSelection == 3

                                spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_BoxTop3_3P, v2TopLeft + new Vector2(-11.0f, 0f), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                            }
                        }

                        // Rows are 64 px apart here, so entry i sits at v2TopLeft plus i * 64 in
                        // Y; for example entry 2's portrait is drawn at (33, 177) from the top
                        // left.
                        for (i = 0; i < xPage.lxEntries.Count; i++)
                        {
                            // On friends boards an entry with byFriendOrLocal 2 gets no marker
                            // icon; on other boards it gets the heart.
                            if ((xGlobalData.xMainMenuData.enLeaderboardType != GlobalData.MainMenu.LeaderboardType.FriendsOnly) || (xPage.lxEntries[i].byFriendOrLocal != 2))
                            {
                                // Values 0 and 100 get no icon; any other value gets the heart
                                // unless it is 1, which gets the star.
                                if ((xPage.lxEntries[i].byFriendOrLocal != 0) && (xPage.lxEntries[i].byFriendOrLocal != 100))
                                {
                                    Texture2D txSpecial;

                                    txSpecial = xGlobalData.xMainMenuData.txHighScores_SpecialHeart;
                                    if (xPage.lxEntries[i].byFriendOrLocal == 1)
                                    {
                                        txSpecial = xGlobalData.xMainMenuData.txHighScores_SpecialStar;
                                    }

                                    spriteBatch.Draw(txSpecial, v2TopLeft + new Vector2(197.0f, 24.0f) + new Vector2(0f, 63.0f) * i, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                                }
                            }
                            // Entries marked 100 show the unknown-player texture with origin (12,
                            // 30) instead of a portrait, so they never touch xDisplay.
                            if (xPage.lxEntries[i].byFriendOrLocal == 100)
                            {
                                spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_UnknownPlayer, v2TopLeft + new Vector2(33.0f, 49 + (i * 64)), null, Color.White * fAlpha, 0f, new Vector2(12.0f, 30.0f), 1f, SpriteEffects.None, 0f);
                            }
                            else
                            {
                                // A missing pre-rendered portrait just leaves the slot empty;
                                // origin (75, 75) places the render target's point (75, 75) on the
                                // slot position.
                                if (xPage.lxEntries[i].xDisplay != null)
                                {
                                    spriteBatch.Draw(xPage.lxEntries[i].xDisplay.rt2dPreRender, v2TopLeft + new Vector2(33.0f, 49 + (i * 64)), null, Color.White * fAlpha, 0f, new Vector2(75.0f, 75.0f), 1f, SpriteEffects.None, 0f);
                                }
                            }

                            // Later assignments win: the part-two flag (red) overrides the first
                            // flag (green), and value 100 (grey) overrides both; the flags only
                            // take effect when bUseDebugInRelease is true.
                            Color xCol = Color.White;
                            if ((bUseDebugInRelease == true) && (xPage.lxEntries[i].xMetaData.byMemoryEditSuspected != 0))
                            {
                                xCol = colSuspect;
                            }
                            if ((bUseDebugInRelease == true) && (xPage.lxEntries[i].xMetaData.byMemoryEditSuspectedPart2 != 0))
                            {
                                xCol = Color.Red;
                            }
                            if (xPage.lxEntries[i].byFriendOrLocal == 100)
                            {
                                xCol = colGen;
                            }

                            // Name, floor and score are prepared textures, each drawn with an
                            // origin taken from Utility.PointToVector2 of that texture; only the
                            // name takes the tint, floor and score stay white in this layout.
                            spriteBatch.Draw((Texture2D)xPage.lxEntries[i].txName, v2TopLeft + new Vector2(125.0f, 24 + (i * 64)), null, xCol * fAlpha, 0f, Utility.PointToVector2(xPage.lxEntries[i].txName), 1f, SpriteEffects.None, 0f);
                            spriteBatch.Draw((Texture2D)xPage.lxEntries[i].txFloor, v2TopLeft + new Vector2(175.0f, 45 + (i * 64)), null, Color.White * fAlpha, 0f, Utility.PointToVector2(xPage.lxEntries[i].txFloor), 1f, SpriteEffects.None, 0f);
                            spriteBatch.Draw((Texture2D)xPage.lxEntries[i].txScore, v2TopLeft + new Vector2(109.0f, 45 + (i * 64)), null, Color.White * fAlpha, 0f, Utility.PointToVector2(xPage.lxEntries[i].txScore), 1f, SpriteEffects.None, 0f);

                            // Only friends boards print a placement number, because a friends list
                            // does not start at rank 1 and the box has no printed ranks.
                            if (xGlobalData.xMainMenuData.enLeaderboardType == GlobalData.MainMenu.LeaderboardType.FriendsOnly)
                            {
                                v2Pos = v2TopLeft + new Vector2(29f, 52f);
                                v2Pos += new Vector2(0f, 64f) * i;

                                string sText = xPage.lxEntries[i].iPlacement.ToString();
                                // The number is shifted left by half its width, an 8 px glyph per
                                // digit plus 1, using integer division; placement 12 gives "12",
                                // iShiftX 17, and a shift of 8 px.
                                iShiftX = 1 + (sText.Length * 8);
                                v2Pos.X -= iShiftX / 2;

                                spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_HashTag, v2Pos, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                                // Each digit glyph follows the hash sign 8 px apart; iPlacement
                                // must be non-negative so every character maps to a digit from 0
                                // to 9 and indexes txHighScores_Numbers.
                                for (j = 0; j < sText.Length; j++)
                                {
                                    spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_Numbers[(int)Char.GetNumericValue(sText[j])], v2Pos + new Vector2(8.0f, 0.0f) * j + new Vector2(8f, 0f), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                                }
                            }
                        }

                        // Returning here keeps the faded empty box at the end from being drawn
                        // over the finished page.
                        return;
                    }
                    else
                    {
                        // The BoxTop2 artwork sits 33 px lower, and every icon, portrait and text
                        // position below adds the same shift so the rows stay aligned with the
                        // box.
                        v2ShiftDown = new Vector2(0f, 33f);

                        spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_BoxTop2, v2TopLeft + new Vector2(-11.0f, 0f) + v2ShiftDown, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                        for (i = 0; i < xPage.lxEntries.Count; i++)
                        {
                            if ((xGlobalData.xMainMenuData.enLeaderboardType != GlobalData.MainMenu.LeaderboardType.FriendsOnly) || (xPage.lxEntries[i].byFriendOrLocal != 2))
                            {
                                if ((xPage.lxEntries[i].byFriendOrLocal != 0) && (xPage.lxEntries[i].byFriendOrLocal != 100))
                                {
                                    Texture2D txSpecial;

                                    txSpecial = xGlobalData.xMainMenuData.txHighScores_SpecialHeart;
                                    if (xPage.lxEntries[i].byFriendOrLocal == 1)
                                    {
                                        txSpecial = xGlobalData.xMainMenuData.txHighScores_SpecialStar;
                                    }

                                    spriteBatch.Draw(txSpecial, v2TopLeft + new Vector2(197.0f, 24.0f) + v2ShiftDown + new Vector2(0f, 63.0f) * i, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                                }
                            }
                            if (xPage.lxEntries[i].byFriendOrLocal == 100)
                            {
                                spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_UnknownPlayer, v2TopLeft + v2ShiftDown + new Vector2(33.0f, 49 + (i * 64)), null, Color.White * fAlpha, 0f, new Vector2(12.0f, 30.0f), 1f, SpriteEffects.None, 0f);
                            }
                            else
                            {
                                if (xPage.lxEntries[i].xDisplay != null)
                                {
                                    spriteBatch.Draw(xPage.lxEntries[i].xDisplay.rt2dPreRender, v2TopLeft + v2ShiftDown + new Vector2(33.0f, 49 + (i * 64)), null, Color.White * fAlpha, 0f, new Vector2(75.0f, 75.0f), 1f, SpriteEffects.None, 0f);
                                }
                            }

                            Color xCol = Color.White;
                            if ((bUseDebugInRelease == true) && (xPage.lxEntries[i].xMetaData.byMemoryEditSuspected != 0))
                            {
                                xCol = colSuspect;
                            }
                            // In this layout a second debug check colours an entry red when its
                            // allocated skill points exceed 37, replacing the green of the
                            // memory-edit flag.
                            if ((bUseDebugInRelease == true) && (xPage.lxEntries[i].xMetaData.byAllocatedSkillpoints > 37))
                            {
                                xCol = colSuspect2;
                            }
                            // Grey for value 100 is assigned last so it overrides both debug
                            // colours.
                            if (xPage.lxEntries[i].byFriendOrLocal == 100)
                            {
                                xCol = colGen;
                            }

                            spriteBatch.Draw((Texture2D)xPage.lxEntries[i].txName, v2TopLeft + v2ShiftDown + new Vector2(125.0f, 24 + (i * 64)), null, xCol * fAlpha, 0f, Utility.PointToVector2(xPage.lxEntries[i].txName), 1f, SpriteEffects.None, 0f);
                            // Unlike the top-three layout, floor and score take the same tint as
                            // the name here.
                            spriteBatch.Draw(xPage.lxEntries[i].txFloor, v2TopLeft + v2ShiftDown + new Vector2(175.0f, 45 + (i * 64)), null, xCol * fAlpha, 0f, Utility.PointToVector2(xPage.lxEntries[i].txFloor), 1f, SpriteEffects.None, 0f);
                            spriteBatch.Draw(xPage.lxEntries[i].txScore, v2TopLeft + v2ShiftDown + new Vector2(109.0f, 45 + (i * 64)), null, xCol * fAlpha, 0f, Utility.PointToVector2(xPage.lxEntries[i].txScore), 1f, SpriteEffects.None, 0f);
                        }
                        return;
                    }
                }
                else if ((xPage.iFirstRank == 3) && (xGlobalData.xMainMenuData.iHighScoreSelection == 4) && (xGlobalData.xMainMenuData.lxCurrentHighScorePages.Count > 1) && (xPage == xGlobalData.xMainMenuData.lxCurrentHighScorePages[1]))
                {
                    // The enclosing test has already required board 4, the second page and at
                    // least two pages, and Count is checked before index 1 is read, so a one-page
                    // list cannot throw.
                    if (xGlobalData.xMainMenuData.iHighScoreSelection == 4)
                    {
                        // Same shifted BoxTop2 rows as above, but without the skill-point check,
                        // so a flagged entry is only ever green or grey.
                        v2ShiftDown = new Vector2(0f, 33f);

                        spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_BoxTop2, v2TopLeft + new Vector2(-11.0f, 0f) + v2ShiftDown, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                        for (i = 0; i < xPage.lxEntries.Count; i++)
                        {
                            if ((xGlobalData.xMainMenuData.enLeaderboardType != GlobalData.MainMenu.LeaderboardType.FriendsOnly) || (xPage.lxEntries[i].byFriendOrLocal != 2))
                            {
                                if ((xPage.lxEntries[i].byFriendOrLocal != 0) && (xPage.lxEntries[i].byFriendOrLocal != 100))
                                {
                                    Texture2D txSpecial;

                                    txSpecial = xGlobalData.xMainMenuData.txHighScores_SpecialHeart;
                                    if (xPage.lxEntries[i].byFriendOrLocal == 1)
                                    {
                                        txSpecial = xGlobalData.xMainMenuData.txHighScores_SpecialStar;
                                    }

                                    spriteBatch.Draw(txSpecial, v2TopLeft + new Vector2(197.0f, 24.0f) + v2ShiftDown + new Vector2(0f, 63.0f) * i, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                                }
                            }
                            if (xPage.lxEntries[i].byFriendOrLocal == 100)
                            {
                                spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_UnknownPlayer, v2TopLeft + v2ShiftDown + new Vector2(33.0f, 49 + (i * 64)), null, Color.White * fAlpha, 0f, new Vector2(12.0f, 30.0f), 1f, SpriteEffects.None, 0f);
                            }
                            else
                            {
                                if (xPage.lxEntries[i].xDisplay != null)
                                {
                                    spriteBatch.Draw(xPage.lxEntries[i].xDisplay.rt2dPreRender, v2TopLeft + v2ShiftDown + new Vector2(33.0f, 49 + (i * 64)), null, Color.White * fAlpha, 0f, new Vector2(75.0f, 75.0f), 1f, SpriteEffects.None, 0f);
                                }
                            }

                            Color xCol = Color.White;
                            if ((bUseDebugInRelease == true) && (xPage.lxEntries[i].xMetaData.byMemoryEditSuspected != 0))
                            {
                                xCol = colSuspect;
                            }
                            if (xPage.lxEntries[i].byFriendOrLocal == 100)
                            {
                                xCol = colGen;
                            }

                            spriteBatch.Draw(xPage.lxEntries[i].txName, v2TopLeft + v2ShiftDown + new Vector2(125.0f, 24 + (i * 64)), null, xCol * fAlpha, 0f, Utility.PointToVector2(xPage.lxEntries[i].txName), 1f, SpriteEffects.None, 0f);
                            spriteBatch.Draw(xPage.lxEntries[i].txFloor, v2TopLeft + v2ShiftDown + new Vector2(175.0f, 45 + (i * 64)), null, xCol * fAlpha, 0f, Utility.PointToVector2(xPage.lxEntries[i].txFloor), 1f, SpriteEffects.None, 0f);
                            spriteBatch.Draw(xPage.lxEntries[i].txScore, v2TopLeft + v2ShiftDown + new Vector2(109.0f, 45 + (i * 64)), null, xCol * fAlpha, 0f, Utility.PointToVector2(xPage.lxEntries[i].txScore), 1f, SpriteEffects.None, 0f);
                        }

                        return;
                    }
                }
                else
                {
                    // Compact layout: a plain box with text rows 27 px apart, drawn with fontBase
                    // instead of the prepared name, floor and score textures.
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_BoxGeneric, v2TopLeft, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                    for (i = 0; i < xPage.lxEntries.Count; i++)
                    {
                        int iPos;
                        string sName;
                        Vector2 v2EntrySize;
                        Texture2D txShow;
                        Color colText;
                        int iShiftY;
                        string sFloorText;
                        string sScoreText;

                        // iPos mirrors i and drives the Y of the three text columns.
                        iPos = i;

                        sName = xPage.lxEntries[i].sCharacterName;
                        // Half the measured size is used as the origin, so the name is drawn about
                        // its centre at x 63.
                        v2EntrySize = Utility.Vector2_ToInts(fontBase.MeasureString(sName) / 2);

                        iShiftY = 18;

                        // Here any non-zero value gets frame pieces and an icon, including 100,
                        // except value 2 on friends boards.
                        if ((xGlobalData.xMainMenuData.enLeaderboardType != GlobalData.MainMenu.LeaderboardType.FriendsOnly) || (xPage.lxEntries[i].byFriendOrLocal != 2))
                        {
                            if (xPage.lxEntries[i].byFriendOrLocal != 0)
                            {
                                // The top frame is skipped for the first row and the bottom frame
                                // for the last, so the highlight never reaches past the box edges;
                                // in a one-row page neither is drawn.
                                if (i > 0)
                                {
                                    spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_SpecialFrameTop, v2TopLeft + new Vector2(2.0f, 4.0f) + new Vector2(0f, 27.0f) * i, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                                }
                                if (i < (xPage.lxEntries.Count - 1))
                                {
                                    spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_SpecialFrameBot, v2TopLeft + new Vector2(2.0f, 25.0f) + new Vector2(0f, 27.0f) * i, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                                }

                                txShow = xGlobalData.xMainMenuData.txHighScores_SpecialHeart;
                                if (xPage.lxEntries[i].byFriendOrLocal == 1)
                                {
                                    txShow = xGlobalData.xMainMenuData.txHighScores_SpecialStar;
                                }

                                spriteBatch.Draw(txShow, v2TopLeft + new Vector2(-9.0f, 7.0f) + new Vector2(0f, 27.0f) * i, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                            }
                        }

                        // The rank column starts at y -3; rows after the first get 2 px more, so
                        // row 1 lands at 26 and row 2 at 53.
                        v2Pos = v2TopLeft + new Vector2(10f, -3f);

                        if (i > 0)
                        {
                            v2Pos += new Vector2(0f, 2f) +  new Vector2(0f, 27.0f) * i;
                        }

                        spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_HashTag, v2Pos, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                        // Unlike the top-three layout, the rank digits are not centred; they start
                        // 8 px after the hash sign at a fixed X, and iPlacement must again be
                        // non-negative.
                        string sText = xPage.lxEntries[i].iPlacement.ToString();
                        for (j = 0; j < sText.Length; j++)
                        {
                            spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_Numbers[(int)Char.GetNumericValue(sText[j])], v2Pos + new Vector2(8.0f, 0.0f) * j + new Vector2(8f, 0f), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        }

                        // Only the memory-edit flag changes the name colour here; there is no grey
                        // or red case in this layout.
                        colText = colName;
                        if ((bUseDebugInRelease == true) && (xPage.lxEntries[i].xMetaData.byMemoryEditSuspected != 0))
                        {
                            colText = colSuspect;
                        }

                        // Text rows sit at y = 18 + iPos * 27, so row 2 is drawn at y 72.
                        spriteBatch.DrawString(fontBase, sName, v2TopLeft + new Vector2(63f, iShiftY + (iPos * 27)), colText * fAlpha, 0f, v2EntrySize, 1f, SpriteEffects.None, 0f);

                        // Floors are padded to two digits and prefixed, so floor 7 shows as "F07"
                        // and floor 12 as "F12"; three-digit floors are left unpadded.
                        sFloorText = xPage.lxEntries[i].iFloorProgress.ToString();
                        sFloorText = sFloorText.PadLeft(2, '0');
                        sFloorText = "F" + sFloorText;
                        v2EntrySize = Utility.Vector2_ToInts(fontBase.MeasureString(sFloorText) / 2);
                        // The shadow is drawn first, 1 px right and down in black at 35 % of
                        // fAlpha, so the coloured text drawn next covers all but its lower right
                        // edge.
                        spriteBatch.DrawString(fontBase, sFloorText, v2TopLeft + new Vector2(122f, iShiftY + (iPos * 27)) + new Vector2(1f, 1f), Color.Black * fAlpha * 0.35f, 0f, v2EntrySize, 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(fontBase, sFloorText, v2TopLeft + new Vector2(122f, iShiftY + (iPos * 27)), new Color(115, 58, 24) * fAlpha, 0f, v2EntrySize, 1f, SpriteEffects.None, 0f);

                        sScoreText = xPage.lxEntries[i].iScore.ToString();
                        v2EntrySize = Utility.Vector2_ToInts(fontBase.MeasureString(sScoreText) / 2);
                        // The score uses the same shadow-then-text order, centred at x 168 and
                        // drawn in white.
                        spriteBatch.DrawString(fontBase, sScoreText, v2TopLeft + new Vector2(168f, iShiftY + (iPos * 27)) + new Vector2(1f, 1f), Color.Black * fAlpha * 0.35f, 0f, v2EntrySize, 1f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(fontBase, sScoreText, v2TopLeft + new Vector2(168f, iShiftY + (iPos * 27)), Color.White * fAlpha, 0f, v2EntrySize, 1f, SpriteEffects.None, 0f);
                    }

                    return;
                }
            }

            // Reached only for a null page: the generic box at half of fAlpha shows an empty slot
            // with no rows.
            spriteBatch.Draw(xGlobalData.xMainMenuData.txHighScores_BoxGeneric, v2TopLeft, null, Color.White * fAlpha * 0.5f, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }
    }
}
