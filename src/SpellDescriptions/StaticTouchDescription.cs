/*
 * Builds the skill-menu description of the Static Touch spell. The constructor loads localized
 * name, flavor and icon, adds two tags, and fills the basic text and three tier texts. Their
 * bracketed placeholders are replaced with values from level-specific spell variables, read
 * through Get. Cooldown and stun-duration values are formatted with the invariant culture, while
 * the other values use the current culture's default formatting. After construction, callers use
 * the level cost, the skill-up preview string and a new activation object.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.Input;

namespace SpellDescriptions 
{
    public class StaticTouchDescription : SoG.SpellDescription
    {
        public StaticTouchDescription() : base()
        {
            this.sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "StaticTouchFlavor");
            this.sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "StaticTouchName");
            // Content.Load hands back the cached texture when this asset name was already loaded.
            this.txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_statictouch");
            this.bEquippable = true;
            this.enSpellType = SoG.SpellCodex.SpellTypes._Magic_Wind_StaticTouch;
            this.sPictureName = "statictouch";

            // Keep these handles equal to the keys used for sDescription and sFullName above.
            this.sNameLibraryHandle = "StaticTouchName";
            this.sFlavorLibraryHandle = "StaticTouchFlavor";

            // Tags here are added before the texts are built; no step below reads them.
            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.AttackModifier);
            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.FastCharge);

            // The basic text alone fills [HITS], [CHARGEMAX] and [PGORBS], which read shared
            // variables with no level suffix. The per-level tokens read their L1 variants. Because
            // each token is wrapped in brackets, none is a substring of another, so the chain
            // order does not matter: "[ORBS]" cannot match inside "[MAXORBS]" or "[PGORBS]". The
            // cooldown values use InvariantCulture, so a fractional part prints with a period
            // whatever the player's locale.
            this.sDetailedDescription =
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "StaticTouchBasic")
                    .Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_EPL1).ToString())
                    .Replace("[MAXORBS]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL1).ToString())
                    .Replace("[MATK]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL1).ToString())
                    .Replace("[COOLDOWN]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL1).ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Replace("[MAXMATK]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL1).ToString())
                    .Replace("[MINCOOLDOWN]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MinCooldownL1).ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Replace("[ORBS]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL1).ToString())
                    .Replace("[HITS]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_HitsToChargeUp).ToString())
                    .Replace("[CHARGEMAX]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MaxChargeUps).ToString())
                    .Replace("[PGORBS]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_BallsPerPG).ToString())
                ;

            // The bronze tier reads L2 variables and fills no stun tokens; a stun token left in
            // its library text would display as written.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "StaticTouchC1")
                    .Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_EPL2).ToString())
                    .Replace("[MAXORBS]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL2).ToString())
                    .Replace("[MATK]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL2).ToString())
                    .Replace("[COOLDOWN]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL2).ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Replace("[MAXMATK]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL2).ToString())
                    .Replace("[MINCOOLDOWN]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MinCooldownL2).ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Replace("[ORBS]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL2).ToString())
            ));
            // The silver tier reads L3 variables and is the first to fill [STUNCHANCE] and
            // [STUNDURATION]. The duration is formatted with the invariant culture like the
            // cooldowns, and the chance uses the default ToString.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "StaticTouchC2")
                    .Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_EPL3).ToString())
                    .Replace("[MAXORBS]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL3).ToString())
                    .Replace("[MATK]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL3).ToString())
                    .Replace("[COOLDOWN]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL3).ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Replace("[STUNCHANCE]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_StunChanceL3).ToString())
                    .Replace("[STUNDURATION]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_StunDurationL3).ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Replace("[MAXMATK]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL3).ToString())
                    .Replace("[MINCOOLDOWN]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MinCooldownL3).ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Replace("[ORBS]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL3).ToString())
            ));
            // The gold tier reads L4 variables for the same nine tokens as silver.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "StaticTouchC3")
                    .Replace("[EP]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_EPL4).ToString())
                    .Replace("[MAXORBS]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL4).ToString())
                    .Replace("[MATK]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL4).ToString())
                    .Replace("[COOLDOWN]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL4).ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Replace("[STUNCHANCE]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_StunChanceL4).ToString())
                    .Replace("[STUNDURATION]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_StunDurationL4).ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Replace("[MAXMATK]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL4).ToString())
                    .Replace("[MINCOOLDOWN]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_MinCooldownL4).ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Replace("[ORBS]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL4).ToString())
            ));
        }

        /// <summary>
        /// The next level costs the current level plus one: level 0 costs 1, and level 4 costs 5.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns sStandardFirst. Levels 1 to 4, and any negative level, show a silver
            // cost with the damage line, and level 4 alone adds the silver-charge line. Levels 5
            // and above switch the cost key to Cost1Gold.
            if (iLevel == 0)
            {
                return sStandardFirst;
            }
            else
            {
                if (iLevel < 5)
                {
                    if (iLevel == 4)
                    {
                        return "{c=location}" +
                        SoG.Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") +
                        "{/} \n\n{c=green}" +
                        SoG.Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") +
                        "{/}\n{c=green}" +
                        SoG.Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") +
                        "{/}";
                    }
                    else
                    {
                        return "{c=location}" +
                        SoG.Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") +
                        "{/} \n\n{c=green}" +
                        SoG.Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") +
                        "{/}";
                    }
                }
                else
                {
                    return "{c=location}" +
                        SoG.Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") +
                        "{/} \n\n{c=green}" +
                        SoG.Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") +
                        "{/}";
                }
            }
        }

        public override SoG.ISpellActivation GetActivation()
        {
            // Each call builds a new activation object.
            return new SoG._Spells_StaticTouchActivation();
        }
    }
}
