/*
 * Draws two shop screens. The first is a pet rename panel: the pet's picture, its stored name and
 * level, a text field fed by the "EnterName" input with a blinking caret, and OK and Back buttons.
 * The second is a perk or mold-essence list: a scroll bar, five rows from iScrollOffset on, each
 * showing its owned, equipped or price state, and then the selected perk's description and an
 * optional popup. Both methods only read menu, player and global state and draw it with
 * spriteBatch. Their layouts are fixed screen coordinates that are moved around by sprite origins.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Read through Program.GetTheGame() to time the caret blink in the rename panel; nothing
        /// here increments it.
        /// </summary>
        public int iTrueFrameUpdates = 0;
        /// <summary>
        /// Must hold an active input under the key "EnterName" before the rename panel renders,
        /// because the typed name is read from that entry.
        /// </summary>
        public TextInputMaster xTextInputMaster;
        /// <summary>
        /// iMenuSelection picks the highlighted control: 0 is the name field, 1 is OK and 2 is
        /// Back. The unselected controls are tinted with the grey in cWhite.
        /// </summary>
        public void _ShopMenu_Render_ReNamePet(float fScale, float fAlpha)
        {
            Vector2 vec0 = new Vector2(334, 180);

            int iHeight = 72;

            Color cWhite = new Color(120, 120, 120);
            Color cColor = Color.White;
            // With iHeight 72, vec1 is (71, 45). The origin x of 71 centres the 143-pixel-wide
            // frame on vec0.
            Vector2 vec1 = new Vector2(71, (iHeight / 2) + 9);
            spriteBatch.Draw(ShopMenu.txPreMenuTop, vec0, null, Color.White * fAlpha, 0, vec1, fScale, SpriteEffects.None, 0);
            // The mid texture is cropped to 143 by iHeight. Its origin is 9 less than the top's,
            // so it sits 9 pixels lower.
            spriteBatch.Draw(ShopMenu.txPreMenuMid, vec0, new Rectangle(0, 0, 143, iHeight), Color.White * fAlpha, 0, vec1 + new Vector2(0, -9), fScale, SpriteEffects.None, 0);
            // The origin is 45 - 9 - 72 = -36, so the bottom cap lands 81 pixels below the top
            // piece and closes the frame under the mid section.
            spriteBatch.Draw(ShopMenu.txPreMenuBot, vec0, null, Color.White * fAlpha, 0, vec1 + new Vector2(0, -9 - iHeight), fScale, SpriteEffects.None, 0);
            spriteBatch.Draw(ShopMenu.txPetTitle, vec0, null, Color.White * fAlpha, 0, new Vector2(83, vec1.Y + 62), fScale, SpriteEffects.None, 0);

            Texture2D txPetDisplayArea = null;
            txPetDisplayArea = PetCodex.GetPetDisplayImage(xShopMenu.xPetMenu.xPetInfo);
            // Not every pet has a display image, so when it is null the picture is simply left
            // out.
            if (txPetDisplayArea != null) { spriteBatch.Draw(txPetDisplayArea, vec0, null, Color.White * fAlpha, 0, new Vector2(0, vec1.Y + 41) + Utility.PointToVector2(txPetDisplayArea), fScale, SpriteEffects.None, 0); }

            // The stored name and level come from the player's journal, keyed by the menu's NPC
            // type. The picture above comes from xPetMenu.xPetInfo instead.
            PetInfo xPetInfo = xLocalPlayer.xJournalInfo.denxOwnedPets[xShopMenu.xPetMenu.enNPCType];

            SpriteFont xUseFont = FontManager.GetFont(FontManager.FontType.Bold10);
            // Using half the measured string as part of the origin centres the text horizontally
            // on vec0.
            _RenderMaster_RenderTextWithOutline(xUseFont, xPetInfo.sName, vec0, new Vector2(0, vec1.Y + 10) + Utility.Vector2_ToInts(xUseFont.MeasureString(xPetInfo.sName) / 2), fScale, InGameMenu.cCoffeeColorBase * fAlpha, InGameMenu.cCoffeeColorOutline * fAlpha * 0.7f);

            spriteBatch.Draw(ShopMenu.txPetLevel, vec0, null, Color.White * fAlpha, 0, new Vector2(-56, vec1.Y + 13) + Utility.PointToVector2(ShopMenu.txPetLevel), fScale, SpriteEffects.None, 0);
            _RenderMaster_RenderTextWithOutline(InGameMenu.fontLabel, xPetInfo.iLevel.ToString(), vec0, new Vector2(-58, vec1.Y + 13) + Utility.Vector2_ToInts(InGameMenu.fontLabel.MeasureString(xPetInfo.iLevel.ToString()) / 2), fScale, Color.White * fAlpha, Color.Black * fAlpha * 0.75f);
            
            spriteBatch.Draw(ShopMenu.txPetNewName, vec0, null, Color.White * fAlpha, 0, new Vector2(0, vec1.Y + 20 - 38) + Utility.PointToVector2(ShopMenu.txPetNewName), fScale, SpriteEffects.None, 0);
            
            if(xShopMenu.xPetMenu.iMenuSelection == 0) { cColor = Color.White; } else { cColor = cWhite; }
            spriteBatch.Draw(ShopMenu.txPetNameBar, vec0, null, cColor * fAlpha, 0, new Vector2(0, vec1.Y + 0 - 38) + Utility.PointToVector2(ShopMenu.txPetNameBar), fScale, SpriteEffects.None, 0);

            string sInputString = xTextInputMaster.lxActiveInputs["EnterName"].sInput;
            if (xShopMenu.xPetMenu.iMenuSelection == 0)
            {
                _RenderMaster_RenderTextWithOutline(xUseFont, sInputString, vec0, new Vector2(0, vec1.Y - 1 - 38) + Utility.Vector2_ToInts(xUseFont.MeasureString(sInputString) / 2), fScale, InGameMenu.cCoffeeColorBase * fAlpha, InGameMenu.cCoffeeColorOutline * fAlpha * 0.7f);
                // Finds the right edge of the centred input text. With a text width of 40 this
                // gives x = 334 + 20 = 354, and y = 180 - (45 - 39) = 174.
                Vector2 vec5 = vec0 - new Vector2(-(int)((xUseFont.MeasureString(sInputString).X / 2)), vec1.Y - 1 - 38);
                
                // Draws the caret only while the counter mod 50 is below 25, so it shows for 25
                // updates and hides for 25.
                if (Program.GetTheGame().iTrueFrameUpdates % 50 < 25)
                {
                    // An 11-pixel line starting 1 pixel right of the text end and 6 pixels above
                    // vec5.
                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)vec5.X + 1, (int)vec5.Y - 6, 1, 11), InGameMenu.cCoffeeColorOutline * fAlpha);
                }
            }
            else
            {
                // When the field is not selected, the text is drawn first and the name bar is
                // drawn again over it at 30% black. This dims the text without a caret.
                _RenderMaster_RenderTextWithOutline(xUseFont, sInputString, vec0, new Vector2(0, vec1.Y - 1 - 38) + Utility.Vector2_ToInts(xUseFont.MeasureString(sInputString) / 2), fScale, InGameMenu.cCoffeeColorBase * fAlpha, InGameMenu.cCoffeeColorOutline * fAlpha * 0.7f);
                spriteBatch.Draw(ShopMenu.txPetNameBar, vec0, null, Color.Black * fAlpha * 0.3f, 0, new Vector2(0, vec1.Y + 0 - 38) + Utility.PointToVector2(ShopMenu.txPetNameBar), fScale, SpriteEffects.None, 0);
            }

            cColor = _BoolBasedColorChange(Color.White, cWhite, xShopMenu.xPetMenu.iMenuSelection == 1);
            // An origin x of +30 puts OK left of centre, and -30 puts Back right of centre. Both
            // share the same row.
            spriteBatch.Draw(ShopMenu.txOK, vec0, null, cColor * fAlpha, 0, new Vector2(30, vec1.Y - 30 - 38) + Utility.PointToVector2(ShopMenu.txOK), fScale, SpriteEffects.None, 0);

            cColor = _BoolBasedColorChange(Color.White, cWhite, xShopMenu.xPetMenu.iMenuSelection == 2);
            spriteBatch.Draw(ShopMenu.txBack, vec0, null, cColor * fAlpha, 0, new Vector2(-30, vec1.Y - 30 - 38) + Utility.PointToVector2(ShopMenu.txBack), fScale, SpriteEffects.None, 0);
            
        }
        /// <summary>
        /// The screen always shows five rows from iScrollOffset onward. lxActiveViewSet must
        /// therefore hold at least iScrollOffset + 5 entries, and iMenuSelection must index into
        /// it.
        /// </summary>
        public void _ShopMenu_Render_Perks(float fScale, float fAlpha)
        {
            Vector2 vec0 = new Vector2(320, 174);

            // bInMoldMenu only swaps the background, title and box textures. The list logic stays
            // the same.
            if (!xShopMenu.xPerkMenu.bInMoldMenu)
            {
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Perkshop_Bg, vec0 - new Vector2(0, 11), null, Color.White * fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_Perkshop_Bg), fScale, SpriteEffects.None, 0);
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Perkshop_ManagePerksTitle, vec0, null, Color.White * fAlpha, 0, new Vector2(66, 101), fScale, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_MoldEssence_Bg, vec0 - new Vector2(0, 11), null, Color.White * fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_Perkshop_Bg), fScale, SpriteEffects.None, 0);
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Perkshop_MoldEssenceTitle, vec0, null, Color.White * fAlpha, 0, new Vector2(66, 101), fScale, SpriteEffects.None, 0);
            }
            
            Vector2 vec1 = new Vector2(317, 119); //Starting Loc of Box Start
            int iCounter = 0;
            int iSelectLoc = 0;
            RogueLikeMode.PerkInfo xPerk;
            
            string sName;
            Texture2D t3Perk;

            #region Scroll Bar
            int iYTotalLength = 127;
            // Pixels of track per entry, truncated. With 10 entries this is 127 / 10 = 12.7,
            // stored as 12.
            int i5ViewLength = (int)((iYTotalLength / (float)xShopMenu.xPerkMenu.lxActiveViewSet.Count));
            // The handle covers the five visible rows, so 10 entries give a 60-pixel handle.
            int iScrollHandleHeight = i5ViewLength * 5;

            // With 12 pixels per entry and a scroll offset of 3, the handle starts 36 pixels down
            // the track.
            int iOffsetPosition = xShopMenu.xPerkMenu.iScrollOffset * i5ViewLength;

            spriteBatch.Draw(ChallengeMenu.txScrollTop, new Vector2(435, 110 + iOffsetPosition), null, Color.White * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
            // The mid piece starts 1 pixel below the top cap and is stretched to the handle height
            // minus 2. The bottom cap follows right after it.
            spriteBatch.Draw(ChallengeMenu.txScrollMid, new Vector2(435, 111 + iOffsetPosition), new Rectangle(0, 0, 5, iScrollHandleHeight - 2), Color.White * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
            spriteBatch.Draw(ChallengeMenu.txScrollBot, new Vector2(435, 111 + iOffsetPosition + iScrollHandleHeight - 2), null, Color.White * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
            #endregion

            SpriteFont fontBoldUse = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            SpriteFont fontRegUse = FontManager.GetFont(FontManager.FontType.Reg7);

            Texture2D txSelBox;
            Texture2D txMoldBox;

            if (!xShopMenu.xPerkMenu.bInMoldMenu)
            {
                txSelBox = RogueLikeUniqueResources.txRogueLike_Perkshop_BoxSelected;
                txMoldBox = RogueLikeUniqueResources.txRogueLike_Perkshop_BoxUnselected;
            }
            else
            {
                txSelBox = RogueLikeUniqueResources.txRogueLike_MoldEssence_BoxSelected;
                txMoldBox = RogueLikeUniqueResources.txRogueLike_MoldEssence_BoxUnselected;
            }
            

            #region Render Options
            // iCounter counts screen rows from 0 to 4, and each row is 27 pixels below the last. i
            // is the absolute index into the view set.
            for (int i = xShopMenu.xPerkMenu.iScrollOffset; i < xShopMenu.xPerkMenu.iScrollOffset + 5; i++)
            {
                xPerk = xShopMenu.xPerkMenu.lxActiveViewSet[i];

                // Once a translated name exists, fontBoldUse is switched to the "SmallTitle"
                // category font. It is not reset, so later rows keep that font.
                if (CAS.TranslationExists("Menus", "Perks_Name_" + xPerk.sNameHandle))
                {
                    fontBoldUse = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                }

                Color cColor = Color.Gray;
                if (xShopMenu.xPerkMenu.iMenuSelection == i) 
                {
                    // Keeps the absolute index of the selected row so the popup can be placed next
                    // to it afterwards.
                    iSelectLoc = i;
                    spriteBatch.Draw(txSelBox, vec1 + new Vector2(0, 27) * iCounter, null, Color.White * fAlpha, 0, Utility.PointToVector2(txSelBox), fScale, SpriteEffects.None, 0);
                    cColor = Color.White;
                }
                else { spriteBatch.Draw(txMoldBox, vec1 + new Vector2(0, 27) * iCounter, null, Color.Gray * fAlpha, 0, Utility.PointToVector2(txMoldBox), fScale, SpriteEffects.None, 0); }

                // Equipped takes precedence over owned. The price is only shown for perks that are
                // neither equipped nor owned.
                if(xGlobalData.xLocalRoguelikeData.IsPerkEquipped(xPerk.enPerk)) 
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Perkshop_Equipped, vec1 + new Vector2(0, 27) * iCounter, null, cColor * fAlpha, 0, new Vector2(-58, 11), fScale, SpriteEffects.None, 0);
                }
                else if(xGlobalData.xLocalRoguelikeData.lenPerksOwned.Contains(xPerk.enPerk))
                {
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Perkshop_Owned, vec1 + new Vector2(0, 27) * iCounter, null, cColor * fAlpha, 0, new Vector2(-58, 11), fScale, SpriteEffects.None, 0);
                }
                else //Render Essence Price
                {
                    Vector2 vecEssenceDrawLoc = vec1 + new Vector2(83, -5) + new Vector2(0, 27) * iCounter;
                    string sEssenceText = xPerk.iEssenceCost.ToString();
                    Texture2D[] txCurUseScore = RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore;
                    // The digits turn red when the player's essence is below the cost, and stay
                    // orange otherwise.
                    if (xGlobalData.xLocalRoguelikeData.iEssence < xPerk.iEssenceCost)
                    {
                        txCurUseScore = RogueLikeUniqueResources.txRogueLike_ScoreMini_RedScore;
                    }
                    // Each decimal digit picks its texture from the digit array by its numeric
                    // value, and digits are spaced 10 pixels apart at scale 1. A cost of 150 draws
                    // the textures for 1, 5 and 0 at x offsets 0, 10 and 20.
                    for (int iDig = 0; iDig < sEssenceText.Length; iDig++)
                    {
                        spriteBatch.Draw(txCurUseScore[(int)Char.GetNumericValue(sEssenceText[iDig])],
                            vecEssenceDrawLoc + new Vector2(10 * iDig, 0), null, cColor * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    }
                }

                t3Perk = _RogueLike_GetPerkTexture(xPerk.enPerk);
                spriteBatch.Draw(t3Perk, vec1 + new Vector2(-103, 0) + new Vector2(0, 27) * iCounter, null, cColor * fAlpha, 0, Utility.PointToVector2(t3Perk), fScale, SpriteEffects.None, 0);
                
                sName = MiscTextLibrary_GetText("Menus", "Perks_Name_" + xPerk.sNameHandle);
                // A half-transparent black copy is drawn one pixel right and down first, so the
                // coloured name on the next line gets a drop shadow.
                spriteBatch.DrawString(fontBoldUse, sName, vec1 + new Vector2(-15, 1) + new Vector2(0, 27) * iCounter, Color.Black * fAlpha * 0.5f, 0, Utility.Vector2_ToInts(fontBoldUse.MeasureString(sName) / 2), fScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(fontBoldUse, sName, vec1 + new Vector2(-16, 0) + new Vector2(0, 27) * iCounter, cColor * fAlpha, 0, Utility.Vector2_ToInts(fontBoldUse.MeasureString(sName) / 2), fScale, SpriteEffects.None, 0);

                iCounter++;
            }
            #endregion

            // The description follows iMenuSelection in the whole view set, not the rows drawn on
            // screen.
            xPerk = xShopMenu.xPerkMenu.lxActiveViewSet[xShopMenu.xPerkMenu.iMenuSelection];
            if (CAS.TranslationExists("Menus", "Perks_Description_" + xPerk.sNameHandle))
            {
                // Unlike the name font, this switch only affects the single description drawn
                // below.
                fontRegUse = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
            }

            string sCurrentPerkDescriptionFull = MiscTextLibrary_GetText("Menus", "Perks_Description_" + xPerk.sNameHandle);

            // Placeholder tokens in the text are replaced with the current spell-variable values;
            // appending "" turns each value into a string.
            sCurrentPerkDescriptionFull = sCurrentPerkDescriptionFull.Replace("[MhP]", SpellVariable.Get(SpellVariable.Handle.Perks_MaxHPFlat_HpAmount) + "");
            sCurrentPerkDescriptionFull = sCurrentPerkDescriptionFull.Replace("[MPhP]", SpellVariable.Get(SpellVariable.Handle.Perks_MaxHPPCT_PCTAmount) + ""); 
            sCurrentPerkDescriptionFull = sCurrentPerkDescriptionFull.Replace("[MAr]", SpellVariable.Get(SpellVariable.Handle.Perks_MaxArrows_AmountOfArrows) + "");
            sCurrentPerkDescriptionFull = sCurrentPerkDescriptionFull.Replace("[PSL]", SpellVariable.Get(SpellVariable.Handle.Perks_PetWhisperer_SpeedLoweredPCT) + "");
            // String_CutToSize is given a width of 210 and the font the text will be drawn with.
            string sCurrentPerkDescriptionUse = Utility.String_CutToSize(sCurrentPerkDescriptionFull, 210, fontRegUse); 
            
            // The origin is half the text height, so the block is vertically centred on y 265 and
            // left-aligned at x 233. This black copy, offset by (1, 1), is the shadow.
            spriteBatch.DrawString(fontRegUse, sCurrentPerkDescriptionUse,
                new Vector2(233, 265) + new Vector2(1, 1), Color.Black * fAlpha * 0.5f, 0, new Vector2(0, (int)(fontRegUse.MeasureString(sCurrentPerkDescriptionUse).Y / 2)), fScale, SpriteEffects.None, 0);
            spriteBatch.DrawString(fontRegUse, sCurrentPerkDescriptionUse,
                new Vector2(233, 265), Color.White * fAlpha, 0, new Vector2(0, (int)(fontRegUse.MeasureString(sCurrentPerkDescriptionUse).Y / 2)), fScale, SpriteEffects.None, 0);
            
            t3Perk = _RogueLike_GetPerkTexture(xPerk.enPerk);
            spriteBatch.Draw(t3Perk, new Vector2(213, 267), null, Color.White * fAlpha, 0, Utility.PointToVector2(t3Perk), fScale, SpriteEffects.None, 0);


            // A negative iPopupVariant means no popup is shown.
            if (xShopMenu.xPerkMenu.xPopup.iPopupVariant >= 0)
            {
                // Subtracting the scroll offset turns the stored absolute index into a screen row.
                // Row 2 gives y = 118 + 54 = 172.
                Vector2 vec3 = new Vector2(300, 118 + (27 * (iSelectLoc - xShopMenu.xPerkMenu.iScrollOffset)));
                _InGameMenu_RenderPopupA(vec3, fScale, fAlpha, xShopMenu.xPerkMenu.xPopup.iPopupFade, xShopMenu.xPerkMenu.xPopup.iPopupPosition, xShopMenu.xPerkMenu.xPopup.lxOptionsToShow.ToArray());
            }
        }
    }
}
