/*
 * Describes the Insect Swarm spell for the skill menu. The constructor loads localized name,
 * flavor and detail text, an icon and the spell type. It then builds three tier texts, filling the
 * [EP], [BASE] and [ADD] placeholders from per-level spell variables, and tags the spell with
 * three description tags. After construction, callers ask it for the cost of the next level, a
 * level-dependent skill-up preview built from text-library pieces, and a fresh activation object.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.Input;

namespace SpellDescriptions 
{
    public class InsectSwarmDescription : SoG.SpellDescription
    {
        public InsectSwarmDescription() : base()
        {
            this.sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "InsectSwarmName");
            this.sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "InsectSwarmFlavor");
            this.txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_swarm");
            this.enSpellType = SoG.SpellCodex.SpellTypes._Magic_Earth_InsectSwarm;

            this.sNameLibraryHandle = "InsectSwarmName";
            this.sFlavorLibraryHandle = "InsectSwarmFlavor";
            // The base text uses level-1 values. [EP] and [BASE] are read as integers through
            // GetInt, while [ADD] comes from Get and is the same single variable for every tier.
            // Each tier below swaps in its own L2, L3 or L4 values for the first two tokens.
            this.sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "InsectSwarmBasic")
                .Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_InsectSwarm_EPL1).ToString())
                .Replace("[BASE]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL1).ToString())
                .Replace("[ADD]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_InsectSwarm_AdditionalDuration).ToString());
            // These three flags and names are inherited fields set without the this. prefix. The
            // effect is the same as with the prefix.
            bEquippable = true;
            sPictureName = "insectswarm";
            bImplemented = true;

            // Tiers are appended Bronze, Silver, Gold, so each list index matches its level suffix
            // minus two: index 0 uses L2.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, 
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "InsectSwarmC1")
                    .Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_InsectSwarm_EPL2).ToString())
                    .Replace("[BASE]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL2).ToString())
                    .Replace("[ADD]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_InsectSwarm_AdditionalDuration).ToString())
            ));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "InsectSwarmC2")
                    .Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_InsectSwarm_EPL3).ToString())
                    .Replace("[BASE]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL3).ToString())
                    .Replace("[ADD]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_InsectSwarm_AdditionalDuration).ToString())
            ));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "InsectSwarmC3")
                    .Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_InsectSwarm_EPL4).ToString())
                    .Replace("[BASE]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL4).ToString())
                    .Replace("[ADD]", SoG.SpellVariable.Get(SoG.SpellVariable.Handle.Spells_InsectSwarm_AdditionalDuration).ToString())
            ));

            // These three tags are stored in this order in the inherited tag list.
            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.DMGOverTime);
            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.LongRange);
            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.EaseOfUse);
        }

        /// <summary>
        /// Cost rises by one per level: from level 0 it is 1, and from level 3 it is 4. No upper
        /// bound is checked, and with default unchecked arithmetic int.MaxValue would wrap to
        /// int.MinValue.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }
        
        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns sStandardFirst. Any level below 5 shows the silver-cost line and the
            // damage line, and level 4 alone appends the silver-charge line. Levels 5 and above
            // show the gold cost instead. A negative level also lands in the silver, damage-only
            // branch.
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
            // A new activation object is created on each call.
            return new SoG._Spells_InsectSwarmActivation();
        }
    }
}
