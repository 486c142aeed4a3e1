/*
 * Describes the Wind Slice spell for the skill menu. The constructor loads localized name, flavor
 * and detail text, the icon and spell type, and appends four tier texts: bronze, silver, gold and
 * a final tier. All texts are taken straight from the text library with no placeholder
 * substitution. After construction, callers use the level cost, the level-dependent skill-up
 * preview and a new activation object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.Input;

namespace SpellDescriptions 
{
    public class WindSliceDescription : SoG.SpellDescription
    {
        public WindSliceDescription() : base()
        {
            this.sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "WindSliceName");
            this.sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "WindSliceFlavor");
            this.txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_windslash");
            this.enSpellType = SoG.SpellCodex.SpellTypes._Magic_Wind_WindSlice;
            // The detailed text is used verbatim. Unlike the other spells in this folder, no
            // placeholder is replaced, so any bracketed token in the library string would show as
            // written.
            this.sDetailedDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "WindSliceBasic");
            bEquippable = true;
            sPictureName = "windslash";
            bImplemented = true;

            // These handles must stay equal to the keys passed for sFullName and sDescription
            // above.
            this.sNameLibraryHandle = "WindSliceName";
            this.sFlavorLibraryHandle = "WindSliceFlavor";

            // Tiers are appended in display order, so index 0 is bronze and index 3 is final.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "WindSliceC1")
            ));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "WindSliceC2")
            ));
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "WindSliceC3")
            ));
            // The Final-icon tier makes this list hold four entries, where the other spells here
            // hold three.
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Final,
                SoG.Program.game.MiscTextLibrary_GetText("Spells", "WindSliceC4")
            ));
        }


        #region LEVEL_RELATED_THINGS
        /// <summary>
        /// Cost is the current level plus one: from level 2 the next level costs 3.
        /// </summary>
        public override int GetCostToLevel(int iCurrentLevel) { return iCurrentLevel + 1; }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns sStandardFirst. Levels below 5 show a silver cost and the damage
            // line, with level 4 also getting the silver-charge line. Levels 5 and above show a
            // gold cost. Negative levels fall into the silver, damage-only branch.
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
        #endregion

        public override SoG.ISpellActivation GetActivation()
        {
            // A new activation object is returned each time.
            return new SoG._Spells_WindSliceActivation();
        }
    }
}
