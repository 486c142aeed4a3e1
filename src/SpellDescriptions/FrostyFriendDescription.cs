/*
 * Builds the skill-menu description of the Frosty Friend ice summon. The constructor reads the
 * localized name, flavor and rule text from the "Spells" text library and fills each bracketed
 * placeholder. Most placeholders take tuned values from SpellVariable. The [SUMMONHP] placeholder
 * takes a summon HP figure computed from the local player's current stats. The constructor also
 * fills the tag list and the bronze, silver and gold tier list. GetCostToLevel and
 * GetSkillupPreview answer the menu's per-level questions, and GetActivation hands out a fresh
 * activation on each call. All text is built once in the constructor, so it reflects the player's
 * stats at the moment this object is created.
 */
using System;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SoG;

namespace SpellDescriptions
{
    /// <summary>
    /// FrostyFriend spell description.
    /// </summary>
    public class FrostyFriendDescription : SoG.SpellDescription
    {
        /// <summary>
        /// Basic constructor. Just sets up all the values
        /// </summary>
        public FrostyFriendDescription()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "FrostyFriendName");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "FrostyFriendFlavor");
            // Loads the icon through the XNA content manager, which caches assets by name.
            // Repeated constructions reuse the same texture, and a missing asset path makes Load
            // throw.
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_frosty");
            enSpellType = SoG.SpellCodex.SpellTypes._Magic_Ice_FrostyFriend;
            // These handle strings equal the keys passed to MiscTextLibrary_GetText for sFullName
            // and sDescription above. If you rename a key, change the matching handle too.
            sNameLibraryHandle = "FrostyFriendName";
            sFlavorLibraryHandle = "FrostyFriendFlavor";
            // Each Replace returns a new string and leaves the text unchanged when its placeholder
            // is absent, so the order of the chain does not affect the result. [EP] takes the EPL1
            // value for the base stage. [SUMMONHP] calls GetMaxHP with 1 as the first argument,
            // then the local player's level, base MATK and current Frosty Friend skill level.
            // CAS.LocalPlayer and its stats must therefore be set up before this constructor runs.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "FrostyFriendBasic").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_EPL1).ToString()).Replace("[NOATTACKDURATION]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_GuardNoAttackDuration).ToString()).Replace("[REDUCTION]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_GuardMaxDamageReduction).ToString()).Replace("[DURATION]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_GuardReductionDuration).ToString()).Replace("[COOLDOWN]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_GuardCooldown).ToString()).Replace("[SUMMONHP]", SoG._Spells_FrostyFriendInstance.GetMaxHP(1, SoG.CAS.LocalPlayer.xViewStats.iLevel, SoG.CAS.LocalPlayer.xEntity.xBaseStats.iMATK, SoG.CAS.LocalPlayer.xViewStats.GetSkillLevel(SoG.SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)).ToString());
            bEquippable = true;
            sPictureName = "frostyfriend";
            bImplemented = true;
            lenDescriptionTags.Add(DescriptionTag.Summon);
            lenDescriptionTags.Add(DescriptionTag.BlocksEnergy);
            // Tiers are appended in the order Bronze, Silver, Gold. Each one pairs with the next
            // EP handle (EPL2 to EPL4) and calls GetMaxHP with 2, 3 and 4 as the first argument,
            // where the basic text used 1.
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "FrostyFriendC1").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_EPL2).ToString()).Replace("[SUMMONHP]", SoG._Spells_FrostyFriendInstance.GetMaxHP(2, SoG.CAS.LocalPlayer.xViewStats.iLevel, SoG.CAS.LocalPlayer.xEntity.xBaseStats.iMATK, SoG.CAS.LocalPlayer.xViewStats.GetSkillLevel(SoG.SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)).ToString())));
            // Only the silver tier fills the frenzy placeholders for attack speed, duration and
            // cooldown.
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "FrostyFriendC2").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_EPL3).ToString()).Replace("[FRENZYASPD]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_FrenzyASPD).ToString()).Replace("[FRENZYDURATION]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_FrenzyDuration).ToString()).Replace("[FRENZYCOOLDOWN]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_FrenzyCooldown).ToString()).Replace("[SUMMONHP]", SoG._Spells_FrostyFriendInstance.GetMaxHP(3, SoG.CAS.LocalPlayer.xViewStats.iLevel, SoG.CAS.LocalPlayer.xEntity.xBaseStats.iMATK, SoG.CAS.LocalPlayer.xViewStats.GetSkillLevel(SoG.SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)).ToString())));
            // The gold text reuses the [COOLDOWN] token but fills it from the smash cooldown
            // handle, not the guard cooldown used in the basic text.
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "FrostyFriendC3").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_EPL4).ToString()).Replace("[COOLDOWN]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_FrostyFriend_SmashCooldown).ToString()).Replace("[SUMMONHP]", SoG._Spells_FrostyFriendInstance.GetMaxHP(4, SoG.CAS.LocalPlayer.xViewStats.iLevel, SoG.CAS.LocalPlayer.xEntity.xBaseStats.iMATK, SoG.CAS.LocalPlayer.xViewStats.GetSkillLevel(SoG.SpellCodex.SpellTypes._Magic_Ice_FrostyFriend)).ToString())));
        }

        /// <summary>
        /// Get the cost to level
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            // The cost rises by one per level: level 0 costs 1 and level 3 costs 4. The addition
            // runs unchecked, so int.MaxValue would wrap to a negative value.
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Get the description for a skillup preview
        /// </summary>
        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns the inherited sStandardFirst text. Other levels below 5 get the
            // silver cost line, and level 5 and above get the gold cost line.
            if (iLevel == 0)
            {
                return sStandardFirst;
            }
            else if (iLevel < 5)
            {
                // Level 4 is the last silver step, so it adds the SilverCharge line. Levels 1 to 3
                // list only the damage and health increases.
                if (iLevel == 4)
                {
                    // Each part sits inside {c=...}{/} markup. The cost line ends with a space and
                    // a newline, and the next part opens with another newline, which leaves a
                    // blank line before the upgrade lines.
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/} \n" + "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseHealth") + "{/}" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                }
                else
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/} \n" + "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseHealth") + "{/}";
                }
            }
            // Reached for any level of 5 or more. Only the cost line changes to gold; the damage
            // and health lines stay the same.
            return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/} \n" +"\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/} \n" + "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseHealth") + "{/}";
        }

        /// <summary>
        /// Get an instance of this spell (and initialize its variables)
        /// </summary>
        public override SoG.ISpellActivation GetActivation()
        {
            // Returns a new activation instance on every call rather than a shared one.
            return new _Spells_FrostyFriendActivation();
        }
    }
}
