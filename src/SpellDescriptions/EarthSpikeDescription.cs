/*
 * Builds the in-game menu description of the Earth Spike spell. The constructor fills inherited
 * fields with localized name, flavor and detail text from the "Spells" section of the text
 * library, plus an icon, the spell type and three tier texts, each with its [EP] placeholder
 * replaced by a spell-variable value. After construction, the skill view can ask for a
 * level-dependent skill-up preview string or a new activation object. Any key named here must
 * exist in the text library.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.Input;

namespace SpellDescriptions 
{
    public class EarthSpikeDescription : SoG.SpellDescription
    {
        public EarthSpikeDescription() : base()
        {
            this.sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "EarthSpikeFlavor");
            this.sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "EarthSpikeName");
            // Content.Load returns the already loaded asset when the same name is requested again,
            // so repeated constructions share one texture instance.
            this.txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_earthspike");
            this.bEquippable = true;
            this.enSpellType = SoG.SpellCodex.SpellTypes._Magic_Earth_EarthSpike;
            this.sPictureName = "earthspike";

            // These handles repeat the keys passed to MiscTextLibrary_GetText for sFullName and
            // sDescription above; keep each pair identical when renaming a key.
            this.sNameLibraryHandle = "EarthSpikeName";
            this.sFlavorLibraryHandle = "EarthSpikeFlavor";
            // String.Replace swaps every [EP] occurrence and returns the text unchanged if the
            // token is absent. The base text reads the level-1 value; the tiers below read levels
            // 2, 3 and 4 in turn.
            this.sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "EarthSpikeBasic")
                .Replace("[EP]",  SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_EarthSpike_EPL1).ToString());

            // Tiers are appended Bronze, Silver, Gold, so list index 0 holds the bronze text
            // paired with the level-2 variable.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "EarthSpikeC1")
                    .Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_EarthSpike_EPL2).ToString())
            ));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "EarthSpikeC2")
                    .Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_EarthSpike_EPL3).ToString())
            ));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "EarthSpikeC3")
                    .Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_EarthSpike_EPL4).ToString())
            ));

            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.LongRange);
            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.Targeted);
        }

        public override SoG.InGameMenu.SkillView.SpellPreviewInfo Preview(int iLevel)
        {
            // Returns a new preview object; no field of it is set in this method.
            SoG.InGameMenu.SkillView.SpellPreviewInfo xReturn = new SoG.InGameMenu.SkillView.SpellPreviewInfo();
            
            return xReturn;
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns the inherited sStandardFirst. Levels 1 to 3, and any negative level,
            // show a silver cost plus the damage line. Level 4 adds a silver-charge line, and 5 or
            // more shows a gold cost. For example, iLevel 4 yields three tagged segments, while
            // iLevel 7 yields two.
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
            // Every call constructs a new activation instance.
            return new SoG._Spells_EarthSpikeActivation();
        }
    }
}
