/*
 * Draws parts of the in-game skills menu: a keyword badge for a spell description tag, a grid of
 * talent icons with current and maximum levels, a spell frame with its row of level pips, and two
 * popups that grow in and fade out as a frame counter advances. Every method draws into the shared
 * spriteBatch, so callers must run them between its Begin and End. They read cursor position,
 * selected spell and animation counters from xInGameMenu, and skill levels from
 * xLocalPlayer.xViewStats. RenderTalents lays out the grid and calls RenderTalent once per cell;
 * the other methods are independent draw calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Picks a localized label, a text fill color, an outline color and a badge texture for the
        /// tag, then draws the badge with the label centred on it. A tag that matches no branch
        /// keeps the defaults: an AttackModifier badge with empty text.
        /// </summary>
        public void _InGameMenu_RenderSkills_RenderSkillTag(Vector2 v2Pos, float fAlpha, float fScale, SpellDescription.DescriptionTag enTag)
        {
            // Defaults: empty text, white fill and the AttackModifier badge, so each branch only
            // overrides what differs.
            String sText = "";
            Color cTagColor = Color.White;
            Color cColor = Color.Black;
            Texture2D txTemp = InGameMenu.txSkills_Skillinfo_Tag_AttackModifier;

            if (enTag == SpellDescription.DescriptionTag.AttackModifier)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_AttackModifier");
                cColor = new Color(103, 17, 11);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_AttackModifier;
            }
            else if (enTag == SpellDescription.DescriptionTag.BlocksEnergy)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_BlocksEnergy");
                cColor = new Color(56, 56, 95);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_BlocksEnergy;
            }
            else if (enTag == SpellDescription.DescriptionTag.EaseOfUse)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_EaseOfUse");
                cColor = new Color(32, 72, 24);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_EaseOfUse;
            }
            else if (enTag == SpellDescription.DescriptionTag.Gimmicky)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_Gimmicky");
                cColor = new Color(96, 75, 93);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_Gimmicky;
                // Gimmicky, FastCharge and Targeted are the only tags that set a tinted fill here;
                // all others keep white text.
                cTagColor = new Color(252, 240, 250);
            }
            else if (enTag == SpellDescription.DescriptionTag.HighDMG)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_HighDamage");
                cColor = new Color(78, 24, 20);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_HighDMG;
            }
            else if (enTag == SpellDescription.DescriptionTag.DMGOverTime)
            {
                // DamageOverTime reuses the HighDMG badge and outline color, and Control below
                // does the same. Utility reuses EaseOfUse, and Buff reuses BlocksEnergy.
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_DamageOverTime");
                cColor = new Color(78, 24, 20);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_HighDMG;
            }
            else if (enTag == SpellDescription.DescriptionTag.HighMobility)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_HighMobility");
                cColor = new Color(94, 61, 26);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_HighMobility;
            }
            else if (enTag == SpellDescription.DescriptionTag.HighSkill)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_HighSkill");
                cColor = new Color(68, 17, 13);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_HighSkill;
            }
            else if (enTag == SpellDescription.DescriptionTag.LongRange)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_LongRange");
                cColor = new Color(46, 52, 90);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_LongRange;
            }
            else if (enTag == SpellDescription.DescriptionTag.PassiveEffect)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_PassiveEffect");
                cColor = new Color(56, 84, 26);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_PassiveEffect;
            }
            else if (enTag == SpellDescription.DescriptionTag.FastCharge)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_FastCharge");
                cColor = new Color(58, 89, 90);
                cTagColor = new Color(233, 246, 248);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_ShortCharge;
            }
            else if (enTag == SpellDescription.DescriptionTag.Slowing)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_Slowing");
                cColor = new Color(39, 70, 89);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_Slowing;
            }
            else if (enTag == SpellDescription.DescriptionTag.Summon)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_Summon");
                cColor = new Color(87, 62, 96);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_Summon;
            }
            else if (enTag == SpellDescription.DescriptionTag.Surrounding)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_Surrounding");
                cColor = new Color(56, 56, 95);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_Surrounding;
            }
            else if (enTag == SpellDescription.DescriptionTag.Targeted)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_Targeted");
                cColor = new Color(97, 86, 53);
                cTagColor = new Color(252, 246, 228);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_Targeted;
            }
            else if (enTag == SpellDescription.DescriptionTag.Utility)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_Utility");
                cColor = new Color(32, 72, 24);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_EaseOfUse;
            }
            else if (enTag == SpellDescription.DescriptionTag.Control)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_Control");
                cColor = new Color(78, 24, 20);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_HighDMG;
            }
            else if (enTag == SpellDescription.DescriptionTag.Buff)
            {
                sText = CAS.GetLibraryText("Menus", "InGameMenu_Skills_KeyWord_Buff");
                cColor = new Color(56, 56, 95);
                txTemp = InGameMenu.txSkills_Skillinfo_Tag_BlocksEnergy;
            }
            // Each outline color is darkened 70% toward black before use. For example,
            // AttackModifier's (103, 17, 11) becomes roughly (31, 5, 3).
            cColor = Color.Lerp(cColor, Color.Black, 0.7f);
            
            // The badge is drawn with its top-left corner at v2Pos and faded by fAlpha.
            spriteBatch.Draw(txTemp, v2Pos, null, Color.White * (fAlpha), 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
            // The text origin is half its measured size, rounded to whole pixels, so the label is
            // centred on the point 44 px right and 9 px down from the badge corner. That offset is
            // added without fScale.
            _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sText, v2Pos + new Vector2(44, 9), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sText) / 2), fScale, cTagColor * fAlpha, cColor * fAlpha * 1, false);
        }

        /// <summary>
        /// Draws the talents in lenListToUse as a grid, left to right and then top to bottom. Only
        /// the cell at the cursor index is drawn white, and only while bInContent is true. Cells
        /// past the end of the list still get an empty slot, so the last row is always full.
        /// </summary>
        public void _InGameMenu_RenderSkills_RenderTalents(List<SpellCodex.SpellTypes> lenListToUse, InGameMenu.SkillView.CategorySorting enCategory, bool bInContent, float fAlpha, float fScale)
        {
            float fYOffset = 0;
            Color cColor = Color.Gray;
            Color cDrawColor = Color.White;
            // Five columns per row by default, or seven for the general talents category.
            int iRenderIncrement = 5;
            if (enCategory == InGameMenu.SkillView.CategorySorting.GeneralTalents)
                iRenderIncrement = 7;
            // This is a ceiling division. With 12 talents and 5 columns, (12 - 1) / 5 + 1 = 3
            // rows, or 15 cells, and the last 3 are empty. An empty list gives (-1) / 5 + 1 = 1,
            // since integer division truncates toward zero, so one row of empty slots is still
            // drawn.
            int iNRowsRequired = (lenListToUse.Count - 1) / iRenderIncrement + 1;
            int iCurrrentRow = 0;
            int iListPos = 0;
            int iStartX = 323;
            int iStartY = 144;
            int iListSpacingX = 53;

            // General talents use a tighter 38 px column pitch and start 8 px further left, so
            // their seven columns fit.
            if (enCategory == InGameMenu.SkillView.CategorySorting.GeneralTalents)
            {
                iListSpacingX = 38;
                iStartX -= 8;
            }

            while (iCurrrentRow < iNRowsRequired)
            {
                for (int i = 0; i < iRenderIncrement; i++)
                {
                    // iListPos is the flat index across all rows, so it matches the cursor's tree
                    // position directly.
                    if (iListPos == xInGameMenu.xSkillView.iInTreePosition && bInContent != false)
                        cDrawColor = Color.White;
                    else
                        cDrawColor = cColor;
                    
                    // Cells beyond the list pass NULL, which RenderTalent draws as an empty
                    // background.
                    SpellCodex.SpellTypes enSpellType = SpellCodex.SpellTypes.NULL;
                    if (iListPos < lenListToUse.Count)
                        enSpellType = lenListToUse[iListPos];

                    // Cell x is iStartX + spacing * column and y is 144 + row * 51. For general
                    // talents, column 2 of row 1 lands at (315 + 76, 195) = (391, 195).
                    _InGameMenu_RenderSkills_RenderTalent(new Vector2(iStartX + iListSpacingX * i, iStartY + fYOffset + iCurrrentRow * (50 + 1)), cDrawColor, fAlpha, fScale, enSpellType);
                    iListPos++;
                }
                iCurrrentRow++;
            }
        }

        /// <summary>
        /// Draws one talent slot: a background, the talent's small icon, and "current / max" digits
        /// until the talent is maxed. For NULL the level stays 0 and the max stays 5, so only the
        /// plain background is drawn.
        /// </summary>
        public void _InGameMenu_RenderSkills_RenderTalent(Vector2 v2Pos, Color cColor, float fAlpha, float fScale, SpellCodex.SpellTypes enType)
        {
            SpellDescription xDes = null;
            int iCurrentLevelLocal = 0;
            int iMaxLevelLocal = 5;
            if (enType != SpellCodex.SpellTypes.NULL)
            {
                xDes = SpellCodex.GetSpellDescription(enType);
                iCurrentLevelLocal = xLocalPlayer.xViewStats.GetSkillLevel(enType);
                // The maximum level for a talent is the first entry of its tier spans.
                iMaxLevelLocal = xDes.abyTierSpans[0];
            }

            // Reaching the maximum swaps in the maxed background, drawn 2 px higher.
            if (iCurrentLevelLocal < iMaxLevelLocal)
                spriteBatch.Draw(InGameMenu.txSkills_Talents_IconBG, v2Pos, null, cColor * fAlpha, 0, Utility.PointToVector2(InGameMenu.txSkills_Talents_IconBG), fScale, SpriteEffects.None, 0);
            else
                spriteBatch.Draw(InGameMenu.txSkills_Talents_IconBGMaxed, v2Pos + new Vector2(0,-2), null, cColor * fAlpha, 0, Utility.PointToVector2(InGameMenu.txSkills_Talents_IconBGMaxed), fScale, SpriteEffects.None, 0);

            if (enType != SpellCodex.SpellTypes.NULL)
            {
                // The icon sits 7 px above the slot's anchor point.
                spriteBatch.Draw(xDes.txSmallIcon, v2Pos + new Vector2(0, -7), null, cColor, 0, Utility.PointToVector2(xDes.txSmallIcon), fScale, SpriteEffects.None, 0);
                // The level numbers are hidden once the talent is maxed.
                if (iCurrentLevelLocal < iMaxLevelLocal)
                {
                    // The current level is drawn left of the anchor and the max to its right, both
                    // using the talent-level digit textures.
                    _RenderMaster_RenderArbitraryTextureNumbers(v2Pos + new Vector2(-10, 7), iCurrentLevelLocal, InGameMenu.atxTalentLevel, 1, cColor, fAlpha, fScale);
                    _RenderMaster_RenderArbitraryTextureNumbers(v2Pos + new Vector2(3, 7), iMaxLevelLocal, InGameMenu.atxTalentLevel, 1, cColor, fAlpha, fScale);
                }
            }
        }

        /// <summary>
        /// Draws the "new charge unlocked" banner, centred at (427, 189). iChargeUnlocked drives
        /// the animation: below 6 the banner grows in, from 6 through 109 it is shown at full size
        /// and opacity, and from 110 it shrinks and fades over the next 10 steps.
        /// </summary>
        public void _InGameMenu_RenderSkillLevelPopup(float fScale)
        {
            float fAlpha = 1;
            float fScaleSpecial = 1;
            float fScaleBonus = 1;
            // For example, counter 3 gives a bonus of 0.5, and so does counter 115.
            if (xInGameMenu.xSkillView.iChargeUnlocked < 6)
                fScaleBonus = xInGameMenu.xSkillView.iChargeUnlocked / 6.0f;
            else if (xInGameMenu.xSkillView.iChargeUnlocked >= 110)
                fScaleBonus = 1-(xInGameMenu.xSkillView.iChargeUnlocked - 110) / 10.0f;
            // With any bonus other than 1, scale runs from 0.75 up to 1 and alpha equals the
            // bonus. A bonus of 0.5 gives scale 0.875 and alpha 0.5.
            if (fScaleBonus != 1)
            {
                fScaleSpecial = .75f + fScaleBonus * .25f;
                fAlpha = fScaleBonus;
            }

            spriteBatch.Draw(InGameMenu.txSkills_NewChargeUnlocked, new Vector2(427, 189), null, Color.White * fAlpha, 0, Utility.PointToVector2(InGameMenu.txSkills_NewChargeUnlocked.Bounds.Center), fScale * fScaleSpecial, SpriteEffects.None, 0);
        }
        /// <summary>
        /// Same grow-and-fade pattern as the charge popup, driven by iEquippedCycle, with the fade
        /// starting at 30. It also draws sEquipText centred on the same point at the same scale,
        /// with its outline at 70% of the text alpha.
        /// </summary>
        public void _InGameMenu_RenderPopupCycle(float fScale)
        {
            float fAlpha = 1;
            float fScaleSpecial = 1;
            float fScaleBonus = 1;
            if (xInGameMenu.iEquippedCycle < 6)
                fScaleBonus = xInGameMenu.iEquippedCycle / 6.0f;
            else if (xInGameMenu.iEquippedCycle >= 30)
                fScaleBonus = 1 - (xInGameMenu.iEquippedCycle - 30) / 10.0f;
            if (fScaleBonus != 1)
            {
                fScaleSpecial = .75f + fScaleBonus * .25f;
                fAlpha = fScaleBonus;
            }

            spriteBatch.Draw(InGameMenu.txPopup_Equipped, new Vector2(427, 189), null, Color.White * fAlpha, 0, Utility.PointToVector2(InGameMenu.txPopup_Equipped.Bounds.Center), fScale * fScaleSpecial, SpriteEffects.None, 0);
            _RenderMaster_RenderTextWithOutline(InGameMenu.fontItemSorting, xInGameMenu.sEquipText, new Vector2(427, 189), InGameMenu.fontItemSorting.MeasureString(xInGameMenu.sEquipText) / 2, fScale * fScaleSpecial, Color.White * fAlpha, Color.Black * fAlpha * .7f, false);
        }

        /// <summary>
        /// Draws a spell's frame, its level bar with one pip per level, and the spell icon on top.
        /// Spells whose first tier span is 3 use a silver frame with wide pips 9 px apart. All
        /// others use narrow pips 3 px apart: the first five are silver and the rest gold, and the
        /// frame turns gold at level 5 or more.
        /// </summary>
        public void _InGameMenu_RenderSkills_RenderSkillFrame(Vector2 v2Pos, Color cColor, float fScale, SpellCodex.SpellTypes enSpell)
        {
            SpellDescription xDes = SpellCodex.GetSpellDescription(enSpell);
            int iSkillAmount = xLocalPlayer.xViewStats.GetSkillLevel(enSpell);
            // Level threshold where pips and the frame switch from silver to gold in the narrow
            // layout.
            const int iNormalAmount = 5;
            if (xDes.abyTierSpans[0] == 3)
            {
                spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Silver, v2Pos + new Vector2(16, 15), null, cColor, 0, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                spriteBatch.Draw(InGameMenu.txSkills_SkillBar_3, v2Pos + new Vector2(-6, 32), null, cColor, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
                Vector2 v2SkillPos = v2Pos + new Vector2(3, 35);
                // Pips start at v2Pos + (3, 35) and step 9 px, so level 3 fills x offsets 0, 9 and
                // 18.
                for (int i = 0; i < iSkillAmount; i++)
                {
                    spriteBatch.Draw(InGameMenu.txSkills_SkillPoint_Silver_3, v2SkillPos + new Vector2(9 * i, 0), null, cColor, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
                    // The shine appears only on the highest filled pip, only for the selected
                    // spell, and only while iJustLeveledSkill is 0 or more.
                    if (xInGameMenu.xSkillView.xSelectedSpell != null && xInGameMenu.xSkillView.iJustLeveledSkill >= 0 && i == iSkillAmount - 1 && xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell)
                    {
                        float fAlpha = 1;
                        fAlpha = Utility.Alpha_GetPartFromRange(xInGameMenu.xSkillView.iJustLeveledSkill, 0, 60);
                        float fScaleSpecial = 1;
                        // For the first 10 steps the shine scales from 4x down to 1x. Step 0 gives
                        // 4, step 5 gives 2.5, and step 10 onward gives 1.
                        if (xInGameMenu.xSkillView.iJustLeveledSkill < 10)
                            fScaleSpecial = 1 + 3 * (1 - xInGameMenu.xSkillView.iJustLeveledSkill / 10.0f);
                        // The position offset (4, 2) equals the origin, so the shine grows around
                        // a fixed point on the pip rather than from its corner.
                        spriteBatch.Draw(InGameMenu.txSkills_SkillPoint_Shine_3, v2SkillPos + new Vector2(9 * i + 4, 2), null, cColor * fAlpha, 0, new Vector2(4, 2), fScale * fScaleSpecial, SpriteEffects.None, 0);
                    }
                }

                // The icon is drawn last so it sits above the frame, centred on the same point as
                // the frame.
                Texture2D txTemp = xDes.txSmallIcon;
                spriteBatch.Draw(txTemp, v2Pos + new Vector2(16, 15), null, cColor, 0, Utility.PointToVector2(txTemp.Bounds.Center), fScale, SpriteEffects.None, 0);
            }
            else
            {
                // Below level 5 the frame is silver; from 5 on it is gold.
                if (iSkillAmount < iNormalAmount)
                    spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Silver, v2Pos + new Vector2(16, 15), null, cColor, 0, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                else
                    spriteBatch.Draw(InGameMenu.txSkills_SkillFrame_Gold, v2Pos + new Vector2(16, 15), null, cColor, 0, Utility.PointToVector2(InGameMenu.txSkills_SkillFrame_Bronze.Bounds.Center), fScale, SpriteEffects.None, 0);
                spriteBatch.Draw(InGameMenu.txSkills_SkillBar, v2Pos + new Vector2(-6, 32), null, cColor, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
                Vector2 v2SkillPos = v2Pos + new Vector2(2, 35);
                for (int i = 0; i < iSkillAmount; i++)
                {
                    // At level 7, pips 0 to 4 are silver and pips 5 and 6 are gold, at x offsets 0
                    // to 18.
                    if (i < iNormalAmount)
                        spriteBatch.Draw(InGameMenu.txSkills_SkillPoint_Silver, v2SkillPos + new Vector2(3 * i, 0), null, cColor, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
                    else
                        spriteBatch.Draw(InGameMenu.txSkills_SkillPoint_Gold, v2SkillPos + new Vector2(3 * i, 0), null, cColor, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);
                    if (xInGameMenu.xSkillView.xSelectedSpell != null && xInGameMenu.xSkillView.iJustLeveledSkill >= 0 && i == iSkillAmount - 1 && xInGameMenu.xSkillView.xSelectedSpell.enSpellType == enSpell)
                    {
                        float fAlpha = 1;
                        fAlpha = Utility.Alpha_GetPartFromRange(xInGameMenu.xSkillView.iJustLeveledSkill, 0, 60);
                        float fScaleSpecial = 1;
                        if (xInGameMenu.xSkillView.iJustLeveledSkill < 10)
                            fScaleSpecial = 1 + 3 * (1 - xInGameMenu.xSkillView.iJustLeveledSkill / 10.0f);
                        // The narrow shine uses origin (0.5, 2) with a matching position offset,
                        // so it scales around the same spot on the 3 px pip.
                        spriteBatch.Draw(InGameMenu.txSkills_SkillPoint_Shine, v2SkillPos + new Vector2(3 * i + .5f, 2), null, cColor * fAlpha, 0, new Vector2(.5f, 2), fScale * fScaleSpecial, SpriteEffects.None, 0);
                    }
                }

                Texture2D txTemp = xDes.txSmallIcon;
                spriteBatch.Draw(txTemp, v2Pos + new Vector2(16, 15), null, cColor, 0, Utility.PointToVector2(txTemp.Bounds.Center), fScale, SpriteEffects.None, 0);
            }
        }
        /// <summary>
        /// Returns color1 when the flag is true, otherwise color2.
        /// </summary>
        public Color _BoolBasedColorChange(Color color1, Color color2, bool bUseColor1If)
        {
            if (bUseColor1If)
                return color1;
            return color2;
        }
    }
}
