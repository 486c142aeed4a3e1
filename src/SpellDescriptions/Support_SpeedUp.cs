using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
    /// <summary>
    /// Description of the haste spell.
    /// </summary>
    public class Support_SpeedUp : SoG.SpellDescription
    {
        /// <summary>
        /// Hardcode all the Spell's commmon data right here, along with more detailed tier data.
        /// </summary>
        public Support_SpeedUp()
        {
            //It is probably in the best interest of incremental builds that we have our first 2 strings in code.
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "HasteFlavor");
            // The library keys used here must match the handles set a few lines below.
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "HasteName");
            // This icon comes from the skills menu folder, not from the HUD spell icons folder.
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_speedup");
            // Selects the spell type this description stands for in the codex.
            this.enSpellType = SoG.SpellCodex.SpellTypes._Magic_Support_Haste;
            this.sNameLibraryHandle = "HasteName";
            this.sFlavorLibraryHandle = "HasteFlavor";
            this.bEquippable = true;
            this.sPictureName = "haste";

            // Tier tooltips come straight from the library, with no placeholders filled in.
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "HasteBasic");

            // Only the passive-effect tag is set on this entry.
            lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.PassiveEffect);

            #region TierDescriptions


            //Tooltip 1
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "HasteC1")));
            //Tooltip 2
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "HasteC2")));
            //Tooltip 3
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "HasteC3")));
            //Tooltip 4
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Final, Program.game.MiscTextLibrary_GetText("Spells", "HasteC4")));

            #endregion
        }

        /// <summary>
        /// one =  2 , two = 3, etc
        /// </summary>
        /// <param name="iCurrentLevel"></param>
        /// <returns></returns>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            // Cost rule iCurrentLevel + 1: level 2 costs 3.
            return iCurrentLevel + 1;
        }



        /// <summary>
        /// Tooltip for character inventory and skill tree
        /// </summary>
        /// <param name="xPlayer"></param>
        /// <param name="iLevel"></param>
        /// <returns></returns>
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            // Level 0 shows the shared first-purchase text.
            if (iLevel == 0)
            {
                return SpellDescription.sStandardFirst;
            }
            else
            {
                // Levels 1 to 4 show the silver cost and levels from 5 the gold cost.
                if (iLevel < 5)
                {
                    if (iLevel == 4)
                    {
                        // The " +2" is a fixed string appended after the library text.
                        return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/}" + " \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseSPD") + " +2{/}\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                    }

                    // Same SPD +2 line as the level-4 case, without the silver charge line.
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/}" + " " + "\n\n" + "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseSPD") + " +2{/}";
                }
                else
                {
                    // From level 5 only the cost changes to gold.
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/}" + " " + "\n\n" + "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseSPD") + " +2{/}";
                }
            }
        }

        /// <summary>
        /// The library code for shenanigans.
        /// </summary>
        /// <returns></returns>
        public override ISpellActivation GetActivation()
        {
            // Gives a new haste activation object on every call.
            return new _Spells_HasteActivation();
        }

    }
}
