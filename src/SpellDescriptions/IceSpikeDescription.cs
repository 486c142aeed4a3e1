/*
 * Describes the Ice Spikes spell for the skill menu. The constructor turns localized "Spells"
 * texts into the basic description and three tier texts, filling [EP] from the EPL1 to EPL4 spell
 * variables in turn. It also sets the icon, picture name and tags. The other methods answer menu
 * requests: an empty preview, per-level upgrade text, and a new activation object per call.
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
    /// Ice Spike spell description.
    /// </summary>
    public class IceSpikeDescription : SoG.SpellDescription
    {
        /// <summary>
        /// Basic constructor. Just sets up all the values
        /// </summary>
        public IceSpikeDescription()
        {
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "IceSpikesFlavor");
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "IceSpikesName");
            txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_icespikes");
            bEquippable = true;
            enSpellType = SoG.SpellCodex.SpellTypes._Magic_Ice_IceSpikes;
            // These handle strings match the keys read for the name and flavor above; a renamed
            // key needs its handle renamed as well.
            sNameLibraryHandle = "IceSpikesName";
            sFlavorLibraryHandle = "IceSpikesFlavor";
            // The basic text takes EPL1. The bronze, silver and gold texts below take EPL2, EPL3
            // and EPL4 and are appended in that order, so index 0 of lxTierDescriptions is bronze.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "IceSpikesBasic").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_IceSpikes_EPL1).ToString());
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "IceSpikesC1").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_IceSpikes_EPL2).ToString())));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "IceSpikesC2").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_IceSpikes_EPL3).ToString())));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "IceSpikesC3").Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_IceSpikes_EPL4).ToString())));
            sPictureName = "icespikes";
            // Tags are stored in insertion order: Slowing, FastCharge, EaseOfUse.
            lenDescriptionTags.Add(DescriptionTag.Slowing);
            lenDescriptionTags.Add(DescriptionTag.FastCharge);
            lenDescriptionTags.Add(DescriptionTag.EaseOfUse);
        }

        /// <summary>
        /// Preview the spell ingame
        /// </summary>
        public override SoG.InGameMenu.SkillView.SpellPreviewInfo Preview(int iLevel)
        {
            // Returns a new, default SpellPreviewInfo; iLevel is not consulted.
            SoG.InGameMenu.SkillView.SpellPreviewInfo spellInfo = new SoG.InGameMenu.SkillView.SpellPreviewInfo();
            return spellInfo;
        }

        /// <summary>
        /// Get the description for a skillup preview
        /// </summary>
        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // Level 0 gives the inherited sStandardFirst. Levels below 5 use the Cost1Silver text,
            // and 5 and up use Cost1Gold.
            if (iLevel == 0)
            {
                return sStandardFirst;
            }
            else if (iLevel < 5)
            {
                // Only level 4 adds the SilverCharge line.
                if (iLevel == 4)
                {
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                }
                else
                {
                    // Two newlines separate the cost from the damage line, one closing the cost
                    // part and one opening the next, which leaves a blank line between them.
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
                }
            }
            // Reached for any level of 5 or more.
            return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/} \n" + "\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
        }

        /// <summary>
        /// Get an instance of this spell (and initialize its variables)
        /// </summary>
        public override SoG.ISpellActivation GetActivation()
        {
            // Creates a fresh activation on every call.
            return new _Spells_IceSpikeActivation();
        }
    }
}
