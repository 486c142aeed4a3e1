/*
 * Draws the character page of the in-game menu and picks which title and text the left info panel
 * shows. _InGameMenu_RenderCharacter draws the page in layers: the window and background, eight
 * stat rows, the pet box, the localized labels with the player's name, rank, birthday and sign,
 * then dimming overlays and the equip-cycle popup. Each stat row goes through
 * _InGameMenu_RenderCharacter_RenderStat, which reads the character view's cursor to decide
 * whether that row is bright or dimmed. The left info IDs start at the page defaults and are
 * overwritten by the focused stat, pet or box.
 * _InGameMenu_RenderEquipment_GetGamepadQuickSlotPosition maps the equipment view's cursor to a
 * screen point for the gamepad quickslot cursor.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using Steamworks;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
	public partial class Game1 : Game
	{
        /// <summary>
        /// Returns the position of cursor on the gamepad quickslot menu.
        /// </summary>
        /// <param name="iSelection">The cursor position.</param>
        /// <returns></returns>
		private Vector2 _InGameMenu_RenderEquipment_GetGamepadQuickSlotPosition(int iSelection)
        {
            Vector2 v2Pos = Vector2.Zero;
            // The position comes from the equipment view's cursor, not from the method argument.
            Int32 iCurPos = xInGameMenu.xEquipmentView.iCursorPosition;
            
			// Each group of four slots forms a diamond: remainder 0 is the left point, 1 the
			// lower, 2 the upper and 3 the right. A negative cursor gives a negative remainder in
			// C#, so no branch matches and Vector2.Zero is returned.
			Int32 iRemainder = iCurPos % 4;
            if (iRemainder == 0)
                v2Pos = new Vector2(299, 218);
            else if (iRemainder == 1)
                v2Pos = new Vector2(321, 239);
            else if (iRemainder == 2)
                v2Pos = new Vector2(321, 197);
            else if (iRemainder == 3)
                v2Pos = new Vector2(343, 218);

            // Groups sit side by side: cursor 0–3 gets no shift, 4–7 shifts 83 px right, and 8 or
            // more shifts 166 px. For example, cursor 9 has remainder 1, which gives (321, 239),
            // plus 166 for (487, 239).
            if(iCurPos >= 8)
            {
                v2Pos.X += 166;
            }
            else if(iCurPos >= 4)
            {
                v2Pos.X += 83;
            }
            return v2Pos;
        }

        /// <summary>
        /// Renders the readable stat on the in game menu
        /// </summary>
        /// <param name="iCursorPos">Only used in stat box highlight</param>
		private void _InGameMenu_RenderCharacter_RenderStat(float fScale, float fAlpha, Vector2 v2Pos, string sLabelID, string sValue, int iCursorPos)
        {
            Color ForeLabel = new Color(255, 234, 214);
            Color BackLabel = new Color(130, 119, 109);

            Color ForeValue = new Color(235, 204, 144);
            Color BackValue = new Color(158, 137, 97);

            SpriteFont font = FontManager.Bold8Spacing1;

            // The cursor only counts while the stat box has focus. Otherwise it is set to -1,
            // which matches no row index passed by the caller (0–7).
            int iCursorStatPos = xInGameMenu.xCharacterView.iCursorPosition;
            if(!xInGameMenu.xCharacterView.bInStatBox)
            {
                iCursorStatPos = -1;
            }

            // When the stat box lacks focus, every row uses the bright colours. When it has focus,
            // only the row whose iCursorPos equals the cursor stays bright, and the others use the
            // darker Back colours.
            bool bNotHighlighted = !xInGameMenu.xCharacterView.bInStatBox;

            // The label is looked up by its ID in the "Menus" library.
            string sText = CAS.GetLibraryText("Menus", sLabelID);

            //english special case
            if (CAS.TranslationExists("Menus", sLabelID) && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
            {
            	// If a translation exists for the label and a font is registered under the
            	// "InMenuDescription" category, the label is replaced by its English text from
            	// MiscTextLibrary_GetText_English.
            	sText = MiscTextLibrary_GetText_English("Menus", sLabelID);
            }

            // The label size is rounded to whole pixels, and its width places the value 4 px to
            // the right of the label and 1 px higher. The label's height is passed as the vertical
            // origin component, and the value uses its own Reg7 text height the same way.
            Vector2 v2LabelTextSize = Utility.Vector2_ToInts(font.MeasureString(sText));            
            _RenderMaster_RenderTextWithOutline(font, sText, v2Pos, new Vector2(0, v2LabelTextSize.Y),1f,
				 ((bNotHighlighted || iCursorStatPos == iCursorPos) ? ForeLabel : BackLabel) * fAlpha,
                 (Color.Black*fAlpha) *fAlpha*1 , false);           
            _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sValue, v2Pos + new Vector2(4 + v2LabelTextSize.X, -1),
                Utility.Vector2_ToInts(new Vector2(0, FontManager.Reg7.MeasureString(sValue).Y)), 1f,
                ((bNotHighlighted || iCursorStatPos == iCursorPos) ? ForeValue : BackValue) * fAlpha, (Color.Black * fAlpha *fAlpha) * 0.7f, false);
        }

        /// <summary>
        /// Draws the whole character page at scale fScale with every colour multiplied by fAlpha.
        /// It also sets xInGameMenu.sLeftInfoTitleID and sLeftInfoTextID as a side effect, so it
        /// must run each frame the page is visible to keep the left panel in step with the cursor.
        /// </summary>
        public void _InGameMenu_RenderCharacter(float fScale, float fAlpha)
        {
            Color fadedWhite = Color.White;

            // These are the defaults while Character is the selected main view. The non-index
            // branch below may overwrite them later in the same call.
            if (xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Character)
            {
                xInGameMenu.sLeftInfoTitleID = "InGameMenu_CharacterTitle";
                xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_CharacterInfo";
            }

            // The window frame and the page background are drawn first, each centred on its own
            // texture bounds, so everything after them lands on top.
            spriteBatch.Draw(InGameMenu.txWindow_MainContent,
              new Vector2(413,203),
              null,
              fadedWhite * fAlpha,
              0,
              Utility.PointToVector2(InGameMenu.txWindow_MainContent.Bounds.Center),
              fScale,
              SpriteEffects.None,
              0);

            spriteBatch.Draw(InGameMenu.txCharacter_MainBkg,
              new Vector2(413, 204),
              null,
              fadedWhite * fAlpha,
              0,
              Utility.PointToVector2(InGameMenu.txCharacter_MainBkg.Bounds.Center),
              fScale,
              SpriteEffects.None,
              0);

            int iCursorPos = xInGameMenu.xCharacterView.iCursorPosition;
            // Index mode means the menu's current view is Main. In that mode the page is drawn for
            // display only: left info selection and the dimming overlays are skipped.
            bool bIndexMode = xInGameMenu.enCurrentView == InGameMenu.BaseView.Main;
                     
            Vector2 v2Offset = new Vector2(1, 14);
            float fSpacing = 13;

            // Rows sit 13 px apart from y 204 (190 + 14 offset) at x 283, and rows 5–7 get an
            // extra 5 px gap. For example, row 4 is at y 256 and row 5 at y 274. The last argument
            // is the row's index, compared with the stat cursor for highlighting and matching the
            // cursor cases further down.
            _InGameMenu_RenderCharacter_RenderStat(fScale, fAlpha, v2Offset + new Vector2(282, 190 + (fSpacing * 0)), "InGameMenu_Stats_AttackDMG", xLocalPlayer.xEntity.xBaseStats.iATK.ToString(), 0);
            _InGameMenu_RenderCharacter_RenderStat(fScale, fAlpha, v2Offset + new Vector2(282, 190 + (fSpacing * 1)), "InGameMenu_Stats_AttackSPD", xLocalPlayer.xEntity.xBaseStats.iAttackSPD.ToString() + " %", 1);
            _InGameMenu_RenderCharacter_RenderStat(fScale, fAlpha, v2Offset + new Vector2(282, 190 + (fSpacing * 2)), "InGameMenu_Stats_MagicDMG", xLocalPlayer.xEntity.xBaseStats.iMATK.ToString(), 2);
            _InGameMenu_RenderCharacter_RenderStat(fScale, fAlpha, v2Offset + new Vector2(282, 190 + (fSpacing * 3)), "InGameMenu_Stats_CastSPD", xLocalPlayer.xEntity.xBaseStats.iCastSPD.ToString() + " %", 3);
            _InGameMenu_RenderCharacter_RenderStat(fScale, fAlpha, v2Offset + new Vector2(282, 190 + (fSpacing * 4)), "InGameMenu_Stats_CriticalChance", xLocalPlayer.xEntity.xBaseStats.iCritChanceBonus.ToString() + " %", 4);
            _InGameMenu_RenderCharacter_RenderStat(fScale, fAlpha, v2Offset + new Vector2(282, 190 + (fSpacing * 5)+5), "InGameMenu_Stats_Defense", xLocalPlayer.xEntity.xBaseStats.iDefense.ToString(), 5);
            _InGameMenu_RenderCharacter_RenderStat(fScale, fAlpha, v2Offset + new Vector2(282, 190 + (fSpacing * 6) + 5), "InGameMenu_Stats_ShieldDurability", xLocalPlayer.xEntity.xBaseStats.iShieldMaxHP.ToString() + "", 6);
            // Energy regen is shown as 100 plus the stored percentage bonus, so a bonus of 25
            // displays as "125".
            _InGameMenu_RenderCharacter_RenderStat(fScale, fAlpha, v2Offset + new Vector2(282, 190 + (fSpacing * 7) + 5), "InGameMenu_Stats_EnergyRegen", (100 + xLocalPlayer.xEntity.xBaseStats.iEPRegenMultiplierInPCT).ToString() + "", 7);
            // Priority for the left panel is pet selection first, then stat-box focus (keyed by
            // the cursor 0–7), then the selected box 0 or 1. A stat cursor outside 0–7 leaves the
            // earlier IDs in place.
            if (!bIndexMode)
            {
                if (xInGameMenu.xCharacterView.bPetSelected)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_PetInfoTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_PetInfoInfo";
                }
                else if (xInGameMenu.xCharacterView.bInStatBox)
                {
                    if (iCursorPos == 0)
                    {
                        xInGameMenu.sLeftInfoTitleID = "InGameMenu_Stats_AttackDMG";
                        xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_AttackDMGInfo";
                    }
                    else if (iCursorPos == 1)
                    {
                        xInGameMenu.sLeftInfoTitleID = "InGameMenu_Stats_AttackSPD";
                        xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_AttackSPDInfo";
                    }
                    else if (iCursorPos == 2)
                    {
                        xInGameMenu.sLeftInfoTitleID = "InGameMenu_Stats_MagicDMG";
                        xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_MagicDMGInfo";
                    }
                    else if (iCursorPos == 3)
                    {
                        xInGameMenu.sLeftInfoTitleID = "InGameMenu_Stats_CastSPD";
                        xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_CastSPDInfo";
                    }
                    else if (iCursorPos == 4)
                    {
                        xInGameMenu.sLeftInfoTitleID = "InGameMenu_Stats_CriticalChance";
                        xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_CritcalChanceInfo";
                    }
                    else if (iCursorPos == 5)
                    {
                        xInGameMenu.sLeftInfoTitleID = "InGameMenu_Stats_Defense";
                        xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_DefenseInfo";
                    }
                    else if (iCursorPos == 6)
                    {
                        xInGameMenu.sLeftInfoTitleID = "InGameMenu_Stats_ShieldDurability";
                        xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_ShieldHealthInfo";
                    }
                    else if (iCursorPos == 7)
                    {
                        xInGameMenu.sLeftInfoTitleID = "InGameMenu_Stats_EnergyRegen";
                        xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_EnergyRegenInfo";
                    }
                }
                else if (xInGameMenu.xCharacterView.iSelectedBox == 0)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_CharacterTriviaTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_CharacterTriviaInfo";
                }
                else if (xInGameMenu.xCharacterView.iSelectedBox == 1)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_CharacterStatsTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_CharacterStatsInfo";
                }
            }
            // With no active pet, a "no pet" caption and the pet menu texture at 60% opacity are
            // drawn. With a pet, its display image (when PetCodex returns one), its name and the
            // menu texture at full opacity are drawn. The caption or name is passed half its
            // measured size as the origin, at (496, 265).
            if (xLocalPlayer.xEquipment.xActivePet == null)
            {
                _RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, MiscTextLibrary_GetText("Menus", "InGameMenu_NoPet"),
                   new Vector2(496, 265), Utility.Vector2_ToInts(InGameMenu.fontItemSorting.MeasureString(MiscTextLibrary_GetText("Menus", "InGameMenu_NoPet")) / 2), 1f, new Color(255, 221, 158) * fAlpha, (Color.Black * fAlpha) * 0.7f, false);

                spriteBatch.Draw(CAS.LocTextures.txInGameMenu_Character_PetMenu,
                     new Vector2(496, 285),
                     null,
                     fadedWhite * fAlpha * 0.6f,
                     0,
                     Utility.PointToVector2(CAS.LocTextures.txInGameMenu_Character_PetMenu),
                     fScale,
                     SpriteEffects.None,
                     0);
            }
            else
            {
                Texture2D txPetImage = null;
                txPetImage = PetCodex.GetPetDisplayImage(xLocalPlayer.xEquipment.xActivePet);

                if (txPetImage != null)
                {
                    spriteBatch.Draw(txPetImage,
                      new Vector2(495, 236),
                      null,
                      Color.White * fAlpha,
                      0,
                      Utility.PointToVector2(txPetImage),
                      fScale,
                      SpriteEffects.None,
                      0);
                }
                _RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, xLocalPlayer.xEquipment.xActivePet.sName,
                   new Vector2(496, 265), Utility.Vector2_ToInts(InGameMenu.fontItemSorting.MeasureString(xLocalPlayer.xEquipment.xActivePet.sName) / 2), 1f, new Color(255, 221, 158) * fAlpha, (Color.Black * fAlpha) * 0.7f, false);

                spriteBatch.Draw(CAS.LocTextures.txInGameMenu_Character_PetMenu,
                     new Vector2(496, 285),
                     null,
                     fadedWhite * fAlpha,
                     0,
                     Utility.PointToVector2(CAS.LocTextures.txInGameMenu_Character_PetMenu),
                     fScale,
                     SpriteEffects.None,
                     0);
            }

            // The widths of the localized label textures set where each value string begins (label
            // x 342 + width + 2). They also set the width of the underline bars (width + 1), so
            // longer translated labels push their values right.
            Int32 X1 = CAS.LocTextures.txInGameMenu_Character_Name.GetRenderTexture().Width;
            Int32 X2 = CAS.LocTextures.txInGameMenu_Character_Rank.GetRenderTexture().Width;
            Int32 X3 = CAS.LocTextures.txInGameMenu_Character_Birthday.GetRenderTexture().Width;
            Int32 X4 = CAS.LocTextures.txInGameMenu_Character_Starsign.GetRenderTexture().Width;

            // The bars are drawn only at exactly full alpha, so they are absent while the page
            // fades in or out. Each bar sits 10 px below the top of its label row (rows at y 120,
            // 132, 144 and 156).
            if (fAlpha == 1)
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(340, 130, X1+1, 4),
                              new Color(229, 191, 144) * fAlpha);

                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(340, 142, X2+1, 4),
                              new Color(229, 191, 144) * fAlpha);

                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(340, 154, X3+1, 4),
                              new Color(229, 191, 144) * fAlpha);

                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(340, 166, X4+1, 4),
                              new Color(229, 191, 144) * fAlpha);
            }

            spriteBatch.Draw(CAS.LocTextures.txInGameMenu_Character_Name,
                     new Vector2(342, 120),
                     null,
                     fadedWhite * fAlpha,
                     0,
                     Vector2.Zero,
                     fScale,
                     SpriteEffects.None,
                     0);

            spriteBatch.Draw(CAS.LocTextures.txInGameMenu_Character_Rank,
                     new Vector2(342, 120+12),
                     null,
                     fadedWhite * fAlpha,
                     0,
                     Vector2.Zero,
                     fScale,
                     SpriteEffects.None,
                     0);

            spriteBatch.Draw(CAS.LocTextures.txInGameMenu_Character_Birthday,
                     new Vector2(342, 120+24),
                     null,
                     fadedWhite * fAlpha,
                     0,
                     Vector2.Zero,
                     fScale,
                     SpriteEffects.None,
                     0);

            spriteBatch.Draw(CAS.LocTextures.txInGameMenu_Character_Starsign,
                     new Vector2(342, 156),
                     null,
                     fadedWhite * fAlpha,
                     0,
                     Vector2.Zero,
                     fScale,
                     SpriteEffects.None,
                     0);

            // The collector ID header is centred on its own bounds at (413, 104), above the name
            // rows.
            spriteBatch.Draw(CAS.LocTextures.txInGameMenu_Character_CollectorID,
                     new Vector2(413,104),
                     null,
                     fadedWhite * fAlpha,
                      0,
                     Utility.PointToVector2(CAS.LocTextures.txInGameMenu_Character_CollectorID),
                     fScale,
                     SpriteEffects.None,
                     0);

            string sPlayerName = xLocalPlayer.sNetworkNickname;
            string sPlayerRank = "";

            // Rank has only two outcomes: Applicant when the card album is empty, and Novice as
            // soon as it holds any entry.
            if (xLocalPlayer.xJournalInfo.henCardAlbum.Count == 0)
            {
                sPlayerRank = CAS.GetLibraryText("Menus", "InGameMenu_Character_Rank_Applicant");
            }
            else
            {
                sPlayerRank = CAS.GetLibraryText("Menus", "InGameMenu_Character_Rank_Novice");
            }

            string sPlayerBirthday = "1003";
            // The date is built as day-month-suffix with the fixed suffix above. For example, day
            // 7 and month 3 give "7-3-" followed by that suffix.
            string sPlayerBirthdayDate = xLocalPlayer.xJournalInfo.iBirthdayDay + "-" + xLocalPlayer.xJournalInfo.iBirthdayMonth + "-" + sPlayerBirthday;
            string sPlayerSignName = xLocalPlayer.xJournalInfo.GetSignName();

            SpriteFont font_BlackText = FontManager.Bold7Spacing1;

            // Each value is drawn at its label row's y plus 2, just right of the label texture, in
            // the same brown colour scaled by fAlpha.
            spriteBatch.DrawString(font_BlackText, sPlayerName, new Vector2(342+X1+2, 120+2), new Color(112, 50, 29) * fAlpha);

            spriteBatch.DrawString(font_BlackText, sPlayerRank, new Vector2(342 + X2 + 2, 120 + 12+2), new Color(112, 50, 29) * fAlpha);

            spriteBatch.DrawString(font_BlackText, sPlayerBirthdayDate, new Vector2(342 + X3 + 2, 120 + 24+2), new Color(112, 50, 29) * fAlpha);
            spriteBatch.DrawString(font_BlackText, sPlayerSignName, new Vector2(342 + X4 + 2, 156+2), new Color(112, 50, 29) * fAlpha);

            // The half-transparent black overlays are drawn after the contents they cover, so they
            // darken the sections without focus. The pet box is dimmed unless the pet is selected,
            // the stat box unless iSelectedBox is 1, and the info box unless iSelectedBox is 0.
            if (!bIndexMode)
            {
                if (!xInGameMenu.xCharacterView.bPetSelected)
                {
                    spriteBatch.Draw(InGameMenu.txCharacter_PetBkg,
                        new Vector2(496, 243),
                        null,
                        (Color.Black * 0.5f),
                        0,
                        Utility.PointToVector2(InGameMenu.txCharacter_PetBkg.Bounds.Center),
                        fScale,
                        SpriteEffects.None,
                        0);
                }

                if (xInGameMenu.xCharacterView.iSelectedBox != 1)
                {
                    spriteBatch.Draw(InGameMenu.txCharacter_StatBkg,
                    new Vector2(356, 243),
                    null,
                    (Color.Black * 0.5f),
                    0,
                    Utility.PointToVector2(InGameMenu.txCharacter_StatBkg.Bounds.Center),
                    fScale,
                    SpriteEffects.None,
                    0);
                }

                if (xInGameMenu.xCharacterView.iSelectedBox != 0)
                {
                    spriteBatch.Draw(InGameMenu.txCharacter_InfoBkg,
                        new Vector2(384, 146),
                        null,
                        (Color.Black * 0.5f),
                        0,
                        Utility.PointToVector2(InGameMenu.txCharacter_InfoBkg.Bounds.Center),
                        fScale,
                        SpriteEffects.None,
                        0);
                }
            }

            // The equip-cycle popup is drawn last, only while iEquippedCycle is positive, so it
            // lands on top of the page.
            if (xInGameMenu.iEquippedCycle > 0)
                _InGameMenu_RenderPopupCycle(fScale);
            
        }
	}
}
