/*
 * Describes the Summon Plant spell for the skill menu. The constructor pulls localized name,
 * flavor and detail text, sets the icon, type and picture name, and appends three tier texts whose
 * placeholders are filled from spell variables. Only the gold tier fills more than [EP]. The skill
 * view can then request a default preview object, a level-dependent skill-up string and a new
 * activation object.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.Input;

namespace SpellDescriptions 
{
    public class PlantDescription : SoG.SpellDescription
    {
        public PlantDescription() : base()
        {
            // Each text comes from the "Spells" section by key; the same two keys are stored again
            // below as library handles.
            this.sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "SummonPlantFlavor");
            this.sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "SummonPlantName");
            this.txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_plantsummon");
            this.bEquippable = true;
            this.enSpellType = SoG.SpellCodex.SpellTypes._Magic_Earth_SummonPlant;
            this.sPictureName = "summonplant";

            // These handles must match the keys used for sDescription and sFullName above.
            this.sNameLibraryHandle = "SummonPlantName";
            this.sFlavorLibraryHandle = "SummonPlantFlavor";
            // [EP] in the base text takes the level-1 value, and the tiers take levels 2 to 4 in
            // order.
            this.sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "SummonPlantBasic")
                .Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_SummonPlant_EPL1).ToString());

            // Tiers are appended Bronze, Silver, Gold, so index 0 is bronze.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "SummonPlantC1")
                    .Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_SummonPlant_EPL2).ToString())
            ));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "SummonPlantC2")
                    .Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_SummonPlant_EPL3).ToString())
            ));
            // The gold tier also fills [LIFE], [ASPD] and [RELOCATE], all read as integers. If the
            // library text lacks a token, Replace leaves the string as it was.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "SummonPlantC3")
                    .Replace("[EP]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_SummonPlant_EPL4).ToString())
                    .Replace("[LIFE]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_SummonPlant_LeaderLifeProlongWholePct).ToString())
                    .Replace("[ASPD]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_SummonPlant_LeaderASPDIncrease).ToString())
                    .Replace("[RELOCATE]", SoG.SpellVariable.GetInt(SoG.SpellVariable.Handle.Spells_SummonPlant_EPL4Recast).ToString())
            ));

            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.Summon);
            this.lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.Gimmicky);
        }

        public override SoG.InGameMenu.SkillView.SpellPreviewInfo Preview(int iLevel)
        {
            // A fresh preview object is returned with no field assigned here.
            SoG.InGameMenu.SkillView.SpellPreviewInfo xReturn = new SoG.InGameMenu.SkillView.SpellPreviewInfo();

            return xReturn;
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns sStandardFirst. Levels 1 to 3 and negatives show the silver cost and
            // the damage line, and level 4 appends the silver-charge line. Level 5 and above show
            // the gold cost. For example, iLevel 2 yields the two-segment silver text.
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
            // A new activation object is returned on each call.
            return new SoG._Spells_PlantActivation();
        }
    }
}
