using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
    /// <summary>
    /// Description of the heal spell.
    /// </summary>
    public class Light_Heal : SoG.SpellDescription
    {
        /// <summary>
        /// Hardcode all the Spell's commmon data right here, along with more detailed tier data.
        /// </summary>
        public Light_Heal()
        {
            //It is probably in the best interest of incremental builds that we have our first 2 strings in code.
            this.sDescription = "Summon holy pillars of light that heals you and allies around you!";
            // Name and flavour are string literals here, not text library lookups, and no library
            // handles are set.
            this.sFullName = "Heal";
            // Loaded through the content manager when the description is built.
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/HUD/SpellIcons/icon_heal_clover");


            /// Specific to the object type.
            this.enSpellType = SoG.SpellCodex.SpellTypes._Magic_Light_Heal;
            this.bEquippable = true;

            /// File path to the needed file type
            /// GUI/InGameMenu/SpellDescriptions/ + FileName + .png
            this.sPictureName = "heal";

            // The detailed text and the tier tooltips are literals with markup; the percentages in
            // them are display text only and are not computed.
            this.sDetailedDescription = "Heals yourself for a small amount.\n\n{c=location}Charge Time: Medium{/}\n{c=name}Base Energy: 25 %{/}";

            #region TierDescriptions


            //Tooltip 1
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, "Slightly increases the amount of healing, and will heal your allies within a small area.\n\n{c=green}Aquired at Level 1{/}\n{c=name}Total Cost: 30 %{/}"));
            //Tooltip 2
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, "\n\n{c=green}Aquired at level 5{/}\n{c=name}Total Cost: 40 %{/}"));
            //Tooltip 3
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, "Spin five times, while being able to steer your character! It's like cosplaying a whirlwind full of weapons!\n\n{c=green}Aquired at Level 15{/}\n{c=name}Total Cost: 50 %{/}"));
            //Tooltip 4
            this.lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Final, "Start spinning while controlling your character for four seconds. If you press the spell button again, you'll continue spinning at two spins per second for 10 % additional mana. You can repeat this until you run out of mana.\n\n{c=green}Aquired at Level 20{/}\n{c=name}Total Cost: 50 % + 10 % / second{/}"));


            #endregion

        }

        /// <summary>
        /// one =  2 , two = 3, etc
        /// </summary>
        /// <param name="iCurrentLevel"></param>
        /// <returns></returns>
        public override int GetCostToLevel(int iCurrentLevel)
        {
            // Cost rule iCurrentLevel + 1: level 1 costs 2, level 9 costs 10.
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
                // This spell switches at level 10 where the others switch at 5: levels 1 to 9 show
                // bronze, and 10 and above show silver.
                if (iLevel < 10)
                {
                    // The "Damage: +5%" line is fixed text and is shown for every level from 1 to
                    // 9.
                    return "{c=location}Costs one{/} {i=bronze}a{/} \n\n{c=green}Damage: +5%{/}";
                }
                else
                {
                    // From level 10 only the cost is shown, with no stat line.
                    return "{c=location}Costs one{/} {i=silver}a{/} \n\n";
                }
            }
        }

        /// <summary>
        /// The library code for shenanigans.
        /// </summary>
        /// <returns></returns>
        public override ISpellActivation GetActivation()
        {
            // Gives a new heal activation object on every call.
            return new _Spells_HealActivation();
        }

    }
}
