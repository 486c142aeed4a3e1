/*
 * Draws two shop screens for Game1: a scrolling five-row list of moldings bought with essence, and
 * a nurse window for buying HP with money. Neither method changes menu state except that the nurse
 * method sets and then restores the spacing of the shared Bold10 font. Selection, scroll position,
 * chosen HP and popup state are read from xShopMenu and turned into screen layout. Every draw goes
 * through spriteBatch, so both methods must be called between its Begin and End.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Perk Menu

        /// <summary>
        /// Lays out the background and title, a scroll thumb, five item rows 27 pixels apart, a
        /// detail pane for the selected item and an optional popup, in that order. Later draws land
        /// on top of earlier ones.
        /// </summary>
        public void      _ShopMenu_Render_MoldEssence(float fScale, float fAlpha)
        {
            Vector2 vBasePos = new Vector2(320, 174);

            // The flag only changes textures. The perk menu and the mold menu share the same list,
            // scroll and selection data.
            if (xShopMenu.xPerkMenu.bInMoldMenu == false)
            {
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Perkshop_Bg,
                vBasePos - new Vector2(0.0f, 11.0f), null, Color.White * fAlpha, 0.0f, RogueLikeUniqueResources.txRogueLike_Perkshop_Bg.PointToVector2(),
                fScale, SpriteEffects.None, 0.0f);


                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Perkshop_ManagePerksTitle,
                    vBasePos, null, Color.White * fAlpha, 0.0f, new Vector2(66.0f, 101.0f),
                    fScale, SpriteEffects.None, 0.0f);
            }
            else
            {
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_MoldEssence_Bg,
                vBasePos - new Vector2(0.0f, 11.0f), null, Color.White * fAlpha, 0.0f, RogueLikeUniqueResources.txRogueLike_Perkshop_Bg.PointToVector2(),
                fScale, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Perkshop_MoldEssenceTitle,
                    vBasePos, null, Color.White * fAlpha, 0.0f,
                    new Vector2(RogueLikeUniqueResources.txRogueLike_Perkshop_MoldEssenceTitle.Bounds.Width / 2, 101.0f),
                    fScale, SpriteEffects.None, 0.0f);
            }

            Vector2 vListOffset = new Vector2(317.0f, 119.0f);
            
            int iListOffset = 0;

            ShopMenu.PerkMenu.ItemAndCost xItem = null;
            string sDisplayName;
            ItemDescription xDesc;

            int iSelectedOffset = 0;
            int iScrollMax = 127;
            float fScrollCount = 5.0f / xShopMenu.xPerkMenu.lxAvailableMoldings.Count;

            // Rows per pixel of track. With 10 moldings and a 127-pixel track, each entry gets
            // floor(12.7) = 12 pixels, so the five-row thumb is 60 pixels tall.
            int iFullPerkHeight = (int)Math.Floor(iScrollMax / (float)xShopMenu.xPerkMenu.lxAvailableMoldings.Count);
            
            int iScrollHeight = (int)(iScrollMax*fScrollCount);
            iScrollHeight = iFullPerkHeight * 5;
            // The thumb moves one row height per scrolled entry. With a scroll offset of 3 and
            // 12-pixel rows, its top sits at 110 + 36.
            int iScrollOffset = xShopMenu.xPerkMenu.iScrollOffset * iFullPerkHeight;

            // Main Scroll Bar
            spriteBatch.Draw(ChallengeMenu.txScrollTop, new Vector2(435.0f, 110.0f+iScrollOffset),
                null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);

            // The middle piece is stretched by clipping the source rectangle to the thumb height
            // minus the two one-pixel caps. The bottom cap is then placed right after it.
            spriteBatch.Draw(ChallengeMenu.txScrollMid, new Vector2(435.0f, 111.0f + iScrollOffset),
                new Rectangle(0, 0, 5, iScrollHeight-2), Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);

            spriteBatch.Draw(ChallengeMenu.txScrollBot, new Vector2(435.0f, 111.0f + iScrollOffset + iScrollHeight - 2),
                null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);

            SpriteFont fontName = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            SpriteFont fontDesc = FontManager.GetFont(FontManager.FontType.Reg7);
            Texture2D txBoxSelected;
            Texture2D txBoxUnselected;

            // Only the row box art differs between the two modes. Rows, costs and names are drawn
            // the same way in both.
            if (xShopMenu.xPerkMenu.bInMoldMenu == false)
            {
                txBoxSelected = RogueLikeUniqueResources.txRogueLike_Perkshop_BoxSelected;
                txBoxUnselected = RogueLikeUniqueResources.txRogueLike_Perkshop_BoxUnselected;
            }
            else
            {
                txBoxSelected = RogueLikeUniqueResources.txRogueLike_MoldEssence_BoxSelected;
                txBoxUnselected = RogueLikeUniqueResources.txRogueLike_MoldEssence_BoxUnselected;
            }

            int i;

            // Always draws exactly five rows starting at the scroll offset. The list must hold at
            // least iScrollOffset + 5 entries or the indexer fails.
            for (i = xShopMenu.xPerkMenu.iScrollOffset; i < xShopMenu.xPerkMenu.iScrollOffset + 5; i++)
            {
                xItem = xShopMenu.xPerkMenu.lxAvailableMoldings[i];
                xDesc = ItemCodex.GetItemDescription(xItem.enItem);

                // Once any visible item has a translated name, fontName switches to the category
                // font. It is not reset for the rows after it.
                if (CAS.TranslationExists("Items", xDesc.sNameLibraryHandle))
                {
                    fontName = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                }

                Color cxCurrentColor = Color.Gray;

                // If the one we're drawing is the one selected
                if (xShopMenu.xPerkMenu.iMenuSelection == i)
                {
                    // Keeps the absolute list index of the selected row for positioning the popup.
                    // If the selection is not among the visible rows, it stays 0.
                    iSelectedOffset = i;

                    // Row n is drawn at vListOffset plus (0, 27n), so the third visible row sits
                    // at y = 119 + 54 = 173.
                    spriteBatch.Draw(txBoxSelected, vListOffset + new Vector2(0, 27) * iListOffset,
                        null, Color.White * fAlpha, 0.0f, txBoxSelected.PointToVector2(), fScale, SpriteEffects.None, 0.0f);

                    cxCurrentColor = Color.White;
                }
                else
                {
                        
                    spriteBatch.Draw(txBoxUnselected,
                    vListOffset + new Vector2(0, 27) * iListOffset,
                    null, Color.Gray * fAlpha, 0.0f, txBoxUnselected.PointToVector2(),
                    fScale, SpriteEffects.None, 0.0f);
                }

                // Items already in the acquired-transferrable list show an "owned" badge instead
                // of a price.
                if (xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Contains(xItem.enItem))
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Perkshop_Owned,
                        vListOffset + new Vector2(0, 27) * iListOffset,
                        null, cxCurrentColor * fAlpha, 0.0f, 
                        new Vector2(-58.0f, 11.0f), fScale, SpriteEffects.None, 0.0f);
                }
                else
                {
                    
                    // The price sits 83 pixels right of and 5 pixels above the row anchor.
                    Vector2 vDrawPos = vListOffset + new Vector2(83.0f, -5.0f) + new Vector2(0, 27) * iListOffset;

                    string sMoney = xItem.iEssenceCost.ToString();

                    Texture2D[] axTextures = RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore;

                    // The price turns red when the player's current essence is below the cost, so
                    // an unaffordable item stands out.
                    if(xGlobalData.xLocalRoguelikeData.iEssence < xItem.iEssenceCost)
                        axTextures = RogueLikeUniqueResources.txRogueLike_ScoreMini_RedScore;

                    // Each decimal digit picks the matching digit texture and is placed 10 pixels
                    // after the previous one. A cost of 150 draws textures 1, 5 and 0 at x offsets
                    // 0, 10 and 20. The digits are drawn at scale 1 rather than fScale.
                    for (int j = 0; j < sMoney.Length; j++)
                        spriteBatch.Draw(axTextures[(int)Char.GetNumericValue(sMoney[j])],
                        vDrawPos + new Vector2(10 * j, 0.0f), null, cxCurrentColor * fAlpha, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                }

                Texture2D tx = xDesc.txDisplayImage;

                spriteBatch.Draw(tx,
                    vListOffset + new Vector2(-103.0f, 0.0f) + new Vector2(0, 27) * iListOffset,
                    null, cxCurrentColor * fAlpha, 0.0f, tx.PointToVector2(), fScale, SpriteEffects.None, 0.0f);
                
                sDisplayName = MiscTextLibrary_GetText("Items", xDesc.sNameLibraryHandle);

                // The name is drawn twice: first a half-transparent black shadow one pixel right
                // and down, then the coloured text. Both are centred on their point by an origin
                // of half the measured size, rounded to whole pixels.
                spriteBatch.DrawString(fontName, sDisplayName,
                    vListOffset + new Vector2(-15, 1) + new Vector2(0, 27) * iListOffset,
                    Color.Black * fAlpha * 0.5f, 0.0f, (fontName.MeasureString(sDisplayName) / 2.0f).Vector2_ToInts(), fScale, SpriteEffects.None, 0.0f);

                spriteBatch.DrawString(fontName, sDisplayName,
                    vListOffset + new Vector2(-16, 0) + new Vector2(0, 27) * iListOffset,
                    cxCurrentColor * fAlpha, 0.0f, (fontName.MeasureString(sDisplayName) / 2.0f).Vector2_ToInts(), fScale, SpriteEffects.None, 0.0f);

                
                iListOffset++;
            }

            // The detail pane always shows the selected item, which need not be one of the five
            // visible rows.
            xItem = xShopMenu.xPerkMenu.lxAvailableMoldings[xShopMenu.xPerkMenu.iMenuSelection];
            xDesc = ItemCodex.GetItemDescription(xItem.enItem);

            // Same font swap as for the names, using the description category when a translated
            // description exists.
            if (CAS.TranslationExists("Items", xDesc.sDescriptionLibraryHandle))
            {
                fontDesc = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
            }



            string sDesc = MiscTextLibrary_GetText("Items", xDesc.sDescriptionLibraryHandle);

            // Fits the description into 210 pixels of width using the font chosen above.
            string sDesc2 = Utility.String_CutToSize(sDesc, 210, fontDesc);

            // Shadow pass at +1,+1. The origin's Y is half the text height, so the text is
            // vertically centred on y 265 and left-aligned at x 233.
            spriteBatch.DrawString(fontDesc, sDesc2,
                new Vector2(233.0f, 265.0f) + new Vector2(1, 1),
                Color.Black * fAlpha * 0.5f, 0.0f, new Vector2(0, (int)(fontDesc.MeasureString(sDesc2).Y / 2.0f)),
                fScale, SpriteEffects.None, 0.0f);

            spriteBatch.DrawString(fontDesc, sDesc2,
                new Vector2(233.0f, 265.0f),
                Color.White * (fAlpha), 0.0f, new Vector2(0, (int)(fontDesc.MeasureString(sDesc2).Y / 2.0f)),
                fScale, SpriteEffects.None, 0.0f);

            Texture2D txLarge = xDesc.txDisplayImage;
            spriteBatch.Draw(txLarge, new Vector2(213.0f, 267.0f), null, Color.White * fAlpha,
                0.0f, txLarge.PointToVector2(), fScale, SpriteEffects.None, 0.0f);

            // A negative variant means no popup. Otherwise the popup is drawn last so it covers
            // the list.
            if (xShopMenu.xPerkMenu.xPopup.iPopupVariant >= 0)
            {
                // Places the popup beside the selected row's screen slot. With scroll 3 and
                // selection 5, y = 118 + 27 * 2 = 172.
                Vector2 vOffset = new Vector2(300, 118 + 27 * (iSelectedOffset - xShopMenu.xPerkMenu.iScrollOffset));

                _InGameMenu_RenderPopupA(vOffset, fScale, fAlpha,
                xShopMenu.xPerkMenu.xPopup.iPopupFade, xShopMenu.xPerkMenu.xPopup.iPopupPosition, xShopMenu.xPerkMenu.xPopup.lxOptionsToShow.ToArray());
            }
        }
        #endregion

        #region Cures / Pots

        /// <summary>
        /// Draws the nurse window, an HP bar previewing the chosen heal, the heal cost and the
        /// player's money. Below it sits a dialogue box that can stay fully opaque while the window
        /// fades out.
        /// </summary>
        public void _ShopMenu_Render_Nurse(float fScale, float fAlpha)
        {
            Vector2 vBasePos = new Vector2(335.0f, 193.0f);

            spriteBatch.Draw(RogueLikeUniqueResources.txNurse_Window,
               vBasePos, null, Color.White * fAlpha, 0.0f, RogueLikeUniqueResources.txNurse_Window.PointToVector2(),
               fScale, SpriteEffects.None, 0.0f);

            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Nurse_Title,
                vBasePos + new Vector2(0.0f, -32.0f), null, Color.White * fAlpha, 0.0f,
                RenderMaster.xLocalizedTextures.txArcadeMode_Nurse_Title.PointToVector2(),
                fScale, SpriteEffects.None, 0.0f);

            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_Nurse_Gold,
                vBasePos + new Vector2(51.0f, 35.0f), null, Color.White * fAlpha, 0.0f,
                RenderMaster.xLocalizedTextures.txArcadeMode_Nurse_Gold.PointToVector2(),
                fScale, SpriteEffects.None, 0.0f);

            Vector2 vHPOffset = vBasePos + new Vector2(-62.0f, 5.0f);

            // Current HP as a share of the 123-pixel bar, truncated. 40 of 100 HP gives (int)49.2
            // = 49 pixels.
            int iHPSize = (int)((CAS.LocalPlayer.xEntity.xBaseStats.iHP / (float)CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP) * 123.0f);
            spriteBatch.Draw(HudRenderComponent.txHP1px,
            vHPOffset,
            new Rectangle(0, 0, iHPSize, 7),
            Color.White * fAlpha, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            // The extra HP the player has selected, on the same scale. Selecting 70 with 40 HP
            // gives (int)36.9 = 36 pixels.
            int iRemainder = (int)(((xShopMenu.xNurseMenu.iSelectedHP - CAS.LocalPlayer.xEntity.xBaseStats.iHP) / (float)CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP) * 123.0f);

            // Selecting full HP fills the bar exactly. Truncation would leave 60/100*123 = 73
            // pixels where 123 - 49 = 74 are needed.
            if (xShopMenu.xNurseMenu.iSelectedHP == CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP)
                iRemainder = 123 - iHPSize;

            // The previewed heal is a 30%-opacity strip continuing right after the current HP.
            // Nothing is drawn when the selection adds no HP.
            if (iRemainder > 0)
            {
                spriteBatch.Draw(HudRenderComponent.txHP1px,
                    vHPOffset + new Vector2(iHPSize, 0.0f),
                    new Rectangle(0, 0, iRemainder, 7),
                    Color.White * 0.3f * fAlpha, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }

            spriteBatch.Draw(RogueLikeUniqueResources.txNurse_HPBar,
                vBasePos + new Vector2(-66.0f, 2.0f), null, Color.White * fAlpha, 0.0f,
                Vector2.Zero,
                1.0f, SpriteEffects.None, 0.0f);

            // Shows the HP the player would have after healing over the maximum, centred under the
            // bar.
            string sHP = xShopMenu.xNurseMenu.iSelectedHP + "/" + CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP;

            Vector2 vOffset = HudRenderComponent.fontHPMP.MeasureString(sHP) / 2.0f;
            spriteBatch.DrawString(HudRenderComponent.fontHPMP,
                sHP,
                vBasePos + new Vector2(0, 9),
                Color.White * fAlpha, 0.0f, vOffset.Vector2_ToInts(), 1.0f, SpriteEffects.None, 0.0f);

            // Modify the size of the arrow keys

            float fArrowScale = 1.0f;

            // Left Arrow First
            spriteBatch.Draw(RogueLikeUniqueResources.txNurse_LeftArrow,
                vBasePos + new Vector2(-74.0f, 8), null, Color.White * fAlpha * (xInput_Menu.Left.bDown ? 1.0f : 0.6f), 0.0f,
                RogueLikeUniqueResources.txNurse_LeftArrow.PointToVector2(),
                fScale * fArrowScale, SpriteEffects.None, 0.0f);

            // Right Arrow Second
            spriteBatch.Draw(RogueLikeUniqueResources.txNurse_RightArrow,
                vBasePos + new Vector2(72.0f, 8), null, Color.White * fAlpha * (xInput_Menu.Right.bDown ? 1.0f : 0.6f), 0.0f,
                RogueLikeUniqueResources.txNurse_RightArrow.PointToVector2(),
                fScale * fArrowScale, SpriteEffects.None, 0.0f);

            // Bold10 is a shared font object, so its spacing is forced to 1 only for the cost
            // text.
            float fSpacingBackup = FontManager.Bold10.Spacing;
            FontManager.Bold10.Spacing = 1.0f;

            _RenderMaster_RenderTextWithOutline(FontManager.Bold10,
                    ShopMenu.NurseMenu.GetCost(xShopMenu.xNurseMenu.iSelectedHP - CAS.LocalPlayer.xEntity.xBaseStats.iHP, xGameSessionData.xRogueLikeSession.iHealedFromNurse).ToString(),
                    vBasePos + new Vector2(-20.0f, 16.0f),
                    Vector2.Zero, fScale,
                    new Color(255, 240, 224) * fAlpha, new Color(20, 10, 1) * 1.0f * fAlpha, false);

            // The spacing must be put back right after the cost is drawn, or every later use of
            // Bold10 would keep the changed spacing.
            FontManager.Bold10.Spacing = FontManager.GetOriginalSpacing(FontManager.Bold10);

            // The money colour flashes with iRightClickCounter: values 0 and 1 mod 4 are white, 2
            // and 3 are red.
            _RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1,
                    CAS.LocalPlayer.xInventory.GetMoney().ToString(),
                    vBasePos + new Vector2(37, 39),
                    Vector2.Zero, fScale,
                    ((xShopMenu.xNurseMenu.iRightClickCounter % 4 < 2) ? Color.White : Color.Red) * fAlpha, Color.Black * 0.35f * fAlpha, false);

            float fBonusDialoguebox = fAlpha;
            // With bTalkOnExit set, the dialogue box ignores the menu's fade and stays fully
            // opaque.
            if (xShopMenu.bTalkOnExit)
            {
                fBonusDialoguebox = 1.0f;
            }

            // The box is centred horizontally and its centre sits 50 pixels above the screen
            // bottom. vDialogueReal is its top-left corner, snapped to whole pixels so the later
            // offsets land on exact pixels.
            Vector2 vDialogueBase = new Vector2(Program.GetTheGame().xCamera.iScreenWidth * 0.5f, Program.GetTheGame().xCamera.iScreenHeight - 50.0f);
            Vector2 vDialogueReal = vDialogueBase - (new Vector2(DialogueSystem.txBorderBottom.Width, DialogueSystem.txBorderBottom.Height) / 2.0f);
            vDialogueReal = vDialogueReal.Vector2_ToInts();

            spriteBatch.Draw(DialogueSystem.txBorderBottom, vDialogueBase.Vector2_ToInts(),
            null, Color.White * fBonusDialoguebox, 0.0f, (new Vector2(DialogueSystem.txBorderBottom.Width, DialogueSystem.txBorderBottom.Height) / 2.0f).Vector2_ToInts(),
            1.0f, SpriteEffects.None, 0.0f);

            // A non-empty mood adds a portrait and name plate and moves the text right. Without a
            // mood, the text starts near the box's left edge instead.
            if (xShopMenu.sPortraitMood != "")
            {
                // The mood string is used as a key into the character's expression textures, so it
                // must name one of them.
                Texture2D txPortraitTexture = xShopMenu.xCharData.dstxExpressions[xShopMenu.sPortraitMood];

                // The origin is the portrait's bottom-centre, so the portrait stands on a point 55
                // pixels across and 72 down in the box.
                spriteBatch.Draw(txPortraitTexture,
                    vDialogueReal + new Vector2(55.0f, 72.0f),
                    null, Color.White * fBonusDialoguebox, 0.0f, new Vector2(txPortraitTexture.Width / 2, txPortraitTexture.Height),
                    1.0f, SpriteEffects.None, 0.0f);

                // Text is rendered before vDialogueReal is shifted below, so the 2-pixel shift
                // only moves the name plate and name.
                xShopMenu.xTextBatch.Render(spriteBatch, vDialogueReal + new Vector2(116.0f, 4.0f), fBonusDialoguebox,
                    TextBatch.TextAlignment.TopLeft, 1.0f);

                Texture2D txNamePlate = DialogueSystem.txNamePlate;

                // When a category font for in-menu descriptions is registered, the larger plate is
                // used and moved 2 pixels down.
                if(FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription")) 
                { 
                    txNamePlate = DialogueSystem.txNamePlate_Large; 
                    vDialogueReal.Y += 2;
                }

                SpriteFont font = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                spriteBatch.Draw(txNamePlate, vDialogueReal + new Vector2(17.0f, 65.0f),
                    null, Color.White * fBonusDialoguebox, 0.0f, Vector2.Zero,
                    1.0f, SpriteEffects.None, 0.0f);
                
                // Half the plate size, rounded, so adding it to the plate's top-left corner gives
                // its centre.
                Vector2 vOriginOffset = new Vector2(txNamePlate.Width, txNamePlate.Height) / 2.0f;
                vOriginOffset = vOriginOffset.Vector2_ToInts();

                // The character name is centred on the plate, one pixel lower than the plate's own
                // top edge offset.
                spriteBatch.DrawString(font,
                    xShopMenu.xCharData.sName,
                    vDialogueReal + new Vector2(17.0f, 66.0f) + vOriginOffset, Color.White * fBonusDialoguebox, 0.0f, (font.MeasureString(xShopMenu.xCharData.sName) / 2.0f).Vector2_ToInts(),
                    1.0f, SpriteEffects.None, 0.0f);
            }
            else
                xShopMenu.xTextBatch.Render(spriteBatch, vDialogueReal + new Vector2(11.0f, 4.0f), fBonusDialoguebox,
                    TextBatch.TextAlignment.TopLeft, 1.0f);
        }

        #endregion
    }
}
