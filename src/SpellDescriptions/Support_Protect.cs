using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
    /// <summary>
    /// Description of the protect spell.
    /// </summary>
    public class Support_Protect : SoG.SpellDescription
    {
        /// <summary>
        /// Hardcode all the Spell's commmon data right here, along with more detailed tier data.
        /// </summary>
        public Support_Protect()
        {
            //It is probably in the best interest of incremental builds that we have our first 2 strings in code.
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", "ProtectFlavor");
            // The library keys used here must match the handles set two lines below.
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", "ProtectName");
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/HUD/SpellIcons/icon_protect_clover");
            // Selects the spell type this description stands for in the codex.
            this.enSpellType = SoG.SpellCodex.SpellTypes._Magic_Light_Protect;
            this.sNameLibraryHandle = "ProtectName";
            this.sFlavorLibraryHandle = "ProtectFlavor";
            this.bEquippable = true;
            // Picture name is the bare file name with no path or extension.
            this.sPictureName = "protect";

            // Only the passive-effect tag is set on this entry.
            lenDescriptionTags.Add(SoG.SpellDescription.DescriptionTag.PassiveEffect);

            // Tier tooltips come straight from the library, with no placeholders filled in.
            this.sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "ProtectBasic");

            #region TierDescriptions


            //Tooltip 1
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "ProtectC1")));
            //Tooltip 2
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "ProtectC2")));
            //Tooltip 3
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "ProtectC3")));
            //Tooltip 4
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Final, Program.game.MiscTextLibrary_GetText("Spells", "ProtectC4")));

            #endregion
        }

        /// <summary>
        /// one =  2 , two = 3, etc
        /// </summary>
        /// <param name="iCurrentLevel"></param>
        /// <returns></returns>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            // Cost rule iCurrentLevel + 1: level 4 costs 5.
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
                        // The " +2" is a fixed string appended after the library text, and it is
                        // the same at every level.
                        return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/}" + " \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDEF") + " +2{/}\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                    }

                    // Same DEF +2 line as the level-4 case, without the silver charge line.
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/}" + " " + "\n\n" + "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDEF") + " +2{/}";
                }
                else
                {
                    // From level 5 only the cost changes to gold; the stat line stays the same.
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Gold") + "{/}" + " " + "\n\n" + "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDEF") + " +2{/}";
                }
            }
        }

        /// <summary>
        /// The library code for shenanigans.
        /// </summary>
        /// <returns></returns>
        public override ISpellActivation GetActivation()
        {
            // Gives a new protection activation object on every call.
            return new _Spells_ProtectionActivation();
        }

    }
}
