/*
 * Fills a description for a locked skill slot. It sets the locked name, flavor and icon, spell
 * type NULL and bEquippable false, and adds no detail text, tiers or tags here. Its skill-up
 * previews are hard-coded English markup strings, not text-library lookups.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.Input;

namespace SpellDescriptions
{
    public class NonImplementedDescription : SoG.SpellDescription
    {
        public NonImplementedDescription() : base()
        {
            this.sDescription = SoG.Program.game.MiscTextLibrary_GetText("Spells", "LockedSkillFlavor");
            this.sFullName = SoG.Program.game.MiscTextLibrary_GetText("Spells", "LockedSkill");
            this.txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_locked");
            this.bEquippable = false;
            this.enSpellType = SoG.SpellCodex.SpellTypes.NULL;

            this.sNameLibraryHandle = "LockedSkill";
            this.sFlavorLibraryHandle = "LockedSkillFlavor";
        }

        public override SoG.InGameMenu.SkillView.SpellPreviewInfo Preview(int iLevel)
        {
            // Returns a new preview object with nothing set in this method.
            SoG.InGameMenu.SkillView.SpellPreviewInfo xReturn = new SoG.InGameMenu.SkillView.SpellPreviewInfo();

            return xReturn;
        }

        public override string GetSkillupPreview(SoG.PlayerView xPlayer, int iLevel)
        {
            // Level 0 returns sStandardFirst. Levels below 5 name a bronze icon tag, and level 4
            // adds the silver-charge line. Levels 5 and above name a silver icon tag. Negative
            // levels take the level 1–3 text.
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
                        return "{c=location}Costs one{/} {i=bronze}a{/} \n\n{c=green}Increase Damage{/}\n{c=green}Silver Charge{/}";
                    }
                    else
                    {
                        return "{c=location}Costs one{/} {i=bronze}a{/} \n\n{c=green}Increase Damage{/}";
                    }
                }
                else
                {
                    return "{c=location}Costs one{/} {i=silver}a{/} \n\n{c=green}Increase Damage{/}";
                }
            }
        }

        public override SoG.ISpellActivation GetActivation()
        {
            return new SoG._Spells_EarthSpikeActivation();
        }
    }
}
