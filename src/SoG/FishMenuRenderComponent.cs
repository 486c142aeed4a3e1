/*
 * Draws the fish menu from the FishMenu given to its constructor, reading that menu's fields every
 * frame. Beyond the fade values and two fixed text positions, it keeps no state of its own. Render
 * first turns the menu's iAppearCounter into fAlpha and fScale. It then draws either the browsing
 * view (background, scrollbar, and a grid five wide and three rows tall) or the details
 * background. Last, it draws the dialogue box with the current TextBatch, plus the portrait and
 * nameplate when a mood is set. RenderInfo draws one or two centred lines using the fAlpha and
 * fScale left by the latest Render call, and two helpers map a challenge grade or type to an icon.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class FishMenuRenderComponent : RenderComponent
    {
        Color cLightName = new Color(248, 224, 192);

        /// <summary>
        /// Centre point for a single line drawn by RenderInfo.
        /// </summary>
        Vector2 v2DescMidPoint = new Vector2(321, 235);
        /// <summary>
        /// Centre of the first of two lines drawn by RenderInfo; the second line sits 14 px lower.
        /// </summary>
        Vector2 v2DescMidPoint2 = new Vector2(321, 228);
        public FishMenu xMenu;
        public FishMenuRenderComponent(FishMenu xMenu)
        {
            this.xMenu = xMenu;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            if (xMenu.iAppearCounter > 0)
            {
                // During fade-in, a counter of 1 to 9 gives alpha 0.1 to 0.9 and scale 0.82 to
                // 0.98. For example, a counter of 5 gives alpha 0.5 and scale 0.9.
                fAlpha = xMenu.iAppearCounter / 10.0f;
                fScale = 0.8f + 0.2f * fAlpha;
            }
            else if (xMenu.iAppearCounter < 0)
            {
                // Fade-out mirrors this: -1 gives alpha 0.9 and -9 gives 0.1, so the menu shrinks
                // back towards 0.8 scale as it fades.
                fAlpha = 1 - (-xMenu.iAppearCounter) / 10.0f;
                fScale = 0.8f + 0.2f * fAlpha;
            }
            else
            {
                // A counter of 0 means the menu is fully shown.
                fAlpha = 1;
                fScale = 1;
            }

            // Lifts the background, scrollbar and grid by 10 px; the dialogue box below does not
            // use it.
            Vector2 v2BaseOffset = new Vector2(0, -10);

            if (!xMenu.bInDetails)
            {
                spriteBatch.Draw(FishMenu.txBackgroundBrowsing,
                                 new Vector2(319, 160) + v2BaseOffset,
                                                        null,
                                 Color.White * fAlpha,
                                                        0,
                                 Utility.PointToVector2(FishMenu.txBackgroundBrowsing),
                                                        fScale,
                                                        0,
                                                        0);

                // Scrollbar track. Its x of 492 - 14 is shared by every scrollbar piece drawn
                // below.
                spriteBatch.Draw(ShopMenu.txShopMenuScrollBkg, new Vector2(492, 81) - new Vector2(14, 6) + v2BaseOffset, null,
                                                        Color.White * fAlpha, 0, Vector2.Zero,
                                                        fScale, 0, 0);
                #region scrollbars
                // Number of rows beyond the three that fit. For example, 20 items give 19 / 5 - 2
                // = 1; zero or less means every row is visible.
                int iMaxScrolls = (xMenu.lxDisplayItems.Count - 1) / 5 - 2;
                if (iMaxScrolls <= 0)
                {
                    // When everything fits, the thumb fills the track: top cap at y 89, a 161 px
                    // middle from y 91, and the bottom cap at y 252.
                    spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(492, 89) - new Vector2(14, 6) + v2BaseOffset, null,
                                                        Color.White * fAlpha, 0, Vector2.Zero,
                                                        fScale, 0, 0);
                    spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(492, 91) - new Vector2(14, 6) + v2BaseOffset,
                                                        new Rectangle(0, 0, 9, 161),
                                                        Color.White * fAlpha, 0, Vector2.Zero,
                                                        fScale, 0, 0);
                    spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(492, 252) - new Vector2(14, 6) + v2BaseOffset, null,
                                                        Color.White * fAlpha, 0, Vector2.Zero,
                                                        fScale, 0, 0);
                }
                else
                {
                    // The 163 px track is split into one piece per row, counting hidden plus
                    // visible rows. The thumb is three pieces long and moves down one piece per
                    // scrolled row. With 20 items a piece is 163 / 4 = 40.75, so the thumb is 122
                    // px and offset 1 moves it down 40 px.
                    float fPieceLength = 163.0f / (iMaxScrolls + 3);

                    int iScrollIndicatorLength = (int)(fPieceLength * 3);
                    int iPostickSpace = (int)(fPieceLength * xMenu.iScrollOffset);

                    spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(492, 89 + iPostickSpace) - new Vector2(14, 6) + v2BaseOffset, null,
                                                        Color.White * fAlpha, 0, Vector2.Zero,
                                                        fScale, 0, 0);
                    spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(492, 91 + iPostickSpace) - new Vector2(14, 6) + v2BaseOffset,
                                                        new Rectangle(0, 0, 9, iScrollIndicatorLength),
                                                        Color.White * fAlpha, 0, Vector2.Zero,
                                                        fScale, 0, 0);
                    // The bottom cap starts where the stretched middle ends, so the thumb stays
                    // one continuous piece.
                    spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(492, 91 + iScrollIndicatorLength + iPostickSpace) - new Vector2(14, 6) + v2BaseOffset, null,
                                                        Color.White * fAlpha, 0, Vector2.Zero,
                                                        fScale, 0, 0);
                }
                #endregion



                int iCurrentIndex = 0;
                int iCurrentX = 0;
                int iCurrentY = 0;

                // Fixed grid shift of (127, 20), subtracted from every tile position.
                Vector2 v2Offset = new Vector2(114, 12) + new Vector2(13, 8);


                Vector2 v2Pos;

                Color cColor = Color.White;

                // Draws at most 15 items, the three rows starting at row iScrollOffset, and stops
                // early at the end of the list.
                for (int i = xMenu.iScrollOffset * 5;
                    i < xMenu.lxDisplayItems.Count && i < 3 * 5 + 5 * xMenu.iScrollOffset;
                    i++)
                {
                    iCurrentIndex = i;
                    iCurrentX = iCurrentIndex % 5;
                    // Row relative to the first visible row, so the top visible row is drawn at y
                    // index 0.
                    iCurrentY = iCurrentIndex / 5 - xMenu.iScrollOffset;


                    // The selected tile is drawn in full colour and every other tile in grey; the
                    // same colour tints its frame, icon and name.
                    if (iCurrentIndex == xMenu.iListSelection)
                    {
                        cColor = Color.White;
                    }
                    else
                    {
                        cColor = Color.Gray;
                    }


                    // Tile centre. For example, item 7 at offset 0 (column 2, row 1) lands at (316
                    // + 126 - 127, 125 + 60 - 20 - 10) = (315, 155).
                    v2Pos = new Vector2(316 + 63 * iCurrentX, 125 + 60 * iCurrentY) - v2Offset + v2BaseOffset;

                    // Background, frame and icon are each drawn with their texture's centre as
                    // origin, so they line up on v2Pos; the frame and icon are raised 4 px.
                    spriteBatch.Draw(InGameMenu.txItemBackground,
                                                                    v2Pos,
                                                                    null,
                                                                    cColor * fAlpha,
                                                                    0,
                                                                    Utility.PointToVector2(InGameMenu.txItemBackground.Bounds.Center),
                                                                    fScale,
                                                                    0,
                                                                    0);

                    if (xMenu.iListSelection == iCurrentIndex)
                    {
                        spriteBatch.Draw(InGameMenu.txItemFrame_Selected,
                                                                    v2Pos + new Vector2(0, -4),
                                                                    null,
                                                                    cColor * fAlpha,
                                                                    0,
                                                                    Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center),
                                                                    fScale,
                                                                    0,
                                                                    0);
                    }
                    else
                    {
                        spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected,
                                                                        v2Pos + new Vector2(0, -4),
                                                                        null,
                                                                        cColor * fAlpha,
                                                                        0,
                                                                        Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center),
                                                                        fScale,
                                                                        0,
                                                                        0);
                    }



                    spriteBatch.Draw(xMenu.lxDisplayItems[i].xItemDescription.txDisplayImage,
                                                                        v2Pos + new Vector2(0, -4),
                                                                        null,
                                                                        cColor * fAlpha,
                                                                        0,
                                                                        Utility.PointToVector2(xMenu.lxDisplayItems[i].xItemDescription.
                                                                            txDisplayImage.Bounds.Center),
                                                                        fScale,
                                                                        0,
                                                                        0);

                    // The name is centred 19 px below the tile by using half its measured size,
                    // rounded to whole pixels, as the origin. Its outline is black at 35 percent
                    // and fades with fAlpha.
                    string sItemName = xMenu.lxDisplayItems[i].xItemDescription.sFullName;
                    // render name
                    xMenu.master._RenderMaster_RenderTextWithOutline
                        (FontManager.Reg7,
                         sItemName,
                         v2Pos + new Vector2(0, 19),
                         Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sItemName) / 2),
                         1,
                         cColor * fAlpha,
                         Color.Black * 0.35f * fAlpha,
                         false);
                }
            }
            else
            {
                cColor = Color.White;

                // The details view draws only its own background at (320, 172); the grid and
                // scrollbar are skipped.
                spriteBatch.Draw(FishMenu.txBackgroundDetails,
                                                        new Vector2(320, 172) + v2BaseOffset,
                                                        null,
                                                        Color.White * fAlpha,
                                                        0,
                                                        Utility.PointToVector2(FishMenu.txBackgroundDetails),
                                                        fScale,
                                                        0,
                                                        0);

            }

            // RENDERING ACTUAL TEXT
            float fIntegratedAlpha = fAlpha;
            // Centre of the dialogue box: half the screen width across and 50 px above the bottom
            // edge. It uses neither fScale nor v2BaseOffset, so it fades without shrinking.
            Vector2 v2AbsBorderPos = new Vector2(Program.GetTheGame().xCamera.iScreenWidth * .5f,
                    Program.GetTheGame().xCamera.iScreenHeight - 50);
            // Top-left corner of the border, rounded to whole pixels; the portrait, text and
            // nameplate are all placed relative to it.
            Vector2 v2TopLeftPos = v2AbsBorderPos - new Vector2
                (DialogueSystem.txBorderBottom.Width, DialogueSystem.txBorderBottom.Height) / 2;

            v2TopLeftPos = Utility.Vector2_ToInts(v2TopLeftPos);

            spriteBatch.Draw
                (DialogueSystem.txBorderBottom,
                Utility.Vector2_ToInts(v2AbsBorderPos),
                null,
                Color.White * fIntegratedAlpha,
                0,
                Utility.Vector2_ToInts(new Vector2
                    (DialogueSystem.txBorderBottom.Width, DialogueSystem.txBorderBottom.Height) / 2),
                1.0f,
                SpriteEffects.None,
                0);

            // A non-empty mood draws the portrait, nameplate and name, and starts the text further
            // right; an empty mood draws the text near the left edge.
            if (xMenu.sPortraitMood != "")
            {
                // The mood set by SetDialogue selects the expression texture.
                Texture2D txPortrait = xMenu.xCharData.dstxExpressions[xMenu.sPortraitMood];

                // The origin is the portrait's bottom-left corner, so its bottom edge sits at (9,
                // 72) from the top-left whatever the texture's height.
                spriteBatch.Draw
               (txPortrait,
               v2TopLeftPos + new Vector2(9, 72),
               null,
               Color.White * fIntegratedAlpha,
               0,
               new Vector2(0, txPortrait.Height),
               1.0f,
               SpriteEffects.None,
               0);

                // Starting at x 116 keeps the text clear of the portrait.
                xMenu.xTextBatch.Render(spriteBatch, v2TopLeftPos + new Vector2(116, 4), fIntegratedAlpha, TextBatch.TextAlignment.TopLeft, 1);

                Texture2D txNamePlate = DialogueSystem.txNamePlate;

                // When the InMenuDescription font category exists, the large nameplate is used and
                // the plate and name move 2 px down. The text has already been drawn, so it is not
                // moved.
                if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                {
                    txNamePlate = DialogueSystem.txNamePlate_Large;
                    v2TopLeftPos.Y += 2;
                }


                SpriteFont fontUsed = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                // draw nameplate + name
                spriteBatch.Draw(txNamePlate, v2TopLeftPos + new Vector2(17, 65), null,
                    Color.White * fIntegratedAlpha, 0, Vector2.Zero, 1, 0, 0);

                // Half the plate size. The name is centred on this point measured from (17, 66),
                // which places it 1 px below the centre of the plate drawn at (17, 65).
                Vector2 v2Pos = Utility.Vector2_ToInts(new Vector2(txNamePlate.Width, txNamePlate.Height) / 2);
                spriteBatch.DrawString(fontUsed, xMenu.xCharData.sName, v2TopLeftPos + new Vector2(17, 66) + v2Pos,
                    Color.White * fIntegratedAlpha, 0, Utility.Vector2_ToInts(fontUsed.MeasureString
                    (xMenu.xCharData.sName) / 2), 1, SpriteEffects.None, 0);

            }
            else
            {
                // With no portrait, the text starts at x 11.
                xMenu.xTextBatch.Render(spriteBatch, v2TopLeftPos + new Vector2(11, 4), fIntegratedAlpha, TextBatch.TextAlignment.TopLeft, 1);
            }
        }

        /// <summary>
        /// A, B and C map to their own icons; any other grade returns the S icon.
        /// </summary>
        public Texture2D GetSmallGradeTexture(ChallengeDataHolder.Grade enGrade)
        {
            if (enGrade == ChallengeDataHolder.Grade.A)
            {
                return ChallengeMenu.txSmallGradeA;
            }
            else if (enGrade == ChallengeDataHolder.Grade.B)
            {
                return ChallengeMenu.txSmallGradeB;
            }
            else if (enGrade == ChallengeDataHolder.Grade.C)
            {
                return ChallengeMenu.txSmallGradeC;
            }
            else
            {
                return ChallengeMenu.txSmallGradeS;
            }
        }

        /// <summary>
        /// Only Challenge01_SuperTrials has an icon; every other type gets RenderMaster.txNullTex.
        /// </summary>
        public Texture2D GetChallengeTexture(ChallengeDataHolder.ChallangeType enChallenge)
        {
            if (enChallenge == ChallengeDataHolder.ChallangeType.Challenge01_SuperTrials)
            {
                return ChallengeMenu.txIconSlime;
            }
            else
            {
                return RenderMaster.txNullTex;
            }
        }

        /// <summary>
        /// Draws each line twice: first a half-opaque black copy offset by (1, 1) as a shadow, then
        /// the white text, both centred on half the measured size. One or two strings are handled;
        /// any other count draws nothing. It uses the fAlpha and fScale left by the last Render
        /// call.
        /// </summary>
        public void RenderInfo(SpriteBatch spriteBatch, params string[] strings)
        {
            if (strings.Length == 1)
            {
                spriteBatch.DrawString(InGameMenu.fontItemDescription, strings[0], v2DescMidPoint + new Vector2(1, 1), Color.Black * .5f * fAlpha, 0,
                    Utility.Vector2_ToInts(InGameMenu.fontItemDescription.MeasureString(strings[0]) / 2), fScale, 0, 0);

                spriteBatch.DrawString(InGameMenu.fontItemDescription, strings[0], v2DescMidPoint, Color.White * fAlpha, 0,
                    Utility.Vector2_ToInts(InGameMenu.fontItemDescription.MeasureString(strings[0]) / 2), fScale, 0, 0);
            }
            else if (strings.Length == 2)
            {
                spriteBatch.DrawString(InGameMenu.fontItemDescription, strings[0], v2DescMidPoint2 + new Vector2(1, 1), Color.Black * .5f * fAlpha, 0,
                    Utility.Vector2_ToInts(InGameMenu.fontItemDescription.MeasureString(strings[0]) / 2), fScale, 0, 0);

                spriteBatch.DrawString(InGameMenu.fontItemDescription, strings[0], v2DescMidPoint2, Color.White * fAlpha, 0,
                    Utility.Vector2_ToInts(InGameMenu.fontItemDescription.MeasureString(strings[0]) / 2), fScale, 0, 0);

                // The second line sits 14 px below the first and has its own shadow.
                spriteBatch.DrawString(InGameMenu.fontItemDescription, strings[1], v2DescMidPoint2 + new Vector2(0, 14) + new Vector2(1, 1), Color.Black * .5f * fAlpha, 0,
                    Utility.Vector2_ToInts(InGameMenu.fontItemDescription.MeasureString(strings[1]) / 2), fScale, 0, 0);

                spriteBatch.DrawString(InGameMenu.fontItemDescription, strings[1], v2DescMidPoint2 + new Vector2(0, 14), Color.White * fAlpha, 0,
                    Utility.Vector2_ToInts(InGameMenu.fontItemDescription.MeasureString(strings[1]) / 2), fScale, 0, 0);
            }
        }
    }
}
