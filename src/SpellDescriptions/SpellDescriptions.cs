/*
 * Defines skill descriptions: each class fills inherited SpellDescription fields in its
 * constructor and overrides GetCostToLevel and GetSkillupPreview, and four also override
 * GetActivation. The six Basic_ passives build a plain "Point Cost" preview from a fixed step per
 * rank. Light_Protect and the three Support_Passive classes build their previews from text fetched
 * with MiscTextLibrary_GetText and register four tier descriptions. In every class the cost of the
 * next rank is the current level plus one. Constructors that load text or textures go through
 * Program's game object, so they can only run once that object and its content manager exist.
 */
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpellDescriptions
{
    /// <summary>
    /// Provides support for passive skills. These passives give stat boosts.
    /// Healthboost
    /// ManaBoost
    /// MagicDamage
    /// AttackDamage
    /// AttackSpeed
    /// CastSpeed
    /// </summary>
    public class Basic_HealthBoost : SpellDescription
    {
        /// <summary>
        /// Sets only the name, description and spell type; txSmallIcon, bEquippable and the tier
        /// list stay as the base class leaves them.
        /// </summary>
        public Basic_HealthBoost()
        {
            sDescription = "Grants an additional bonus to your HP with each rank.";
            sFullName = "Health Boost";
            enSpellType = SpellCodex.SpellTypes._Basic_HealthBoost;
        }

        public override int GetCostToLevel(int iCurrentLevel)
        {
            // Cost grows by one per rank: going from rank 0 to 1 costs 1 point and from rank 3 to
            // 4 costs 4. If each rank is bought in turn, reaching rank 4 costs 1+2+3+4 = 10 points
            // in total.
            return iCurrentLevel + 1;
        }

        public override string GetSkillupPreview(int iLevel)
        {
            // Level 0 has no current bonus to show, so it prints only the first rank's value
            // instead of a before-to-after pair.
            if (iLevel == 0)
                return "Point Cost: " + GetCostToLevel(0) + "\n\nMaxHP:+10\nPassive ";

            // Example: iLevel 2 gives "Point Cost: 3" and "MaxHP:+20-> +30", with the current
            // bonus at 10 per rank followed by the next rank's bonus.
            return "Point Cost: " + GetCostToLevel(iLevel) + "\n\nMaxHP:+" + 10 * iLevel + "-> +" + (10 * (iLevel + 1)) + "\nPassive ";
        }
    }
    public class Basic_ManaBoost : SpellDescription
    {
        public Basic_ManaBoost()
        {
            sDescription = "Increases your maximum MP with each rank, enabling you to cast more spells!";
            sFullName = "Mana Boost";
            enSpellType = SpellCodex.SpellTypes._Basic_ManaBoost;
        }

        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        public override string GetSkillupPreview(int iLevel)
        {
             if (iLevel == 0)
                return "Point Cost: " + GetCostToLevel(0) + "\n\nMaxMP:+5\nPassive";

             // Same layout as the HP preview with a step of 5: iLevel 3 gives cost 4 and
             // "MaxMP:+15-> +20".
             return "Point Cost: " + GetCostToLevel(iLevel) + "\n\nMaxMP:+" + 5 * iLevel + "-> +" + (5 * (iLevel + 1)) + "\nPassive";
        }
    }
    public class Basic_AttackDamage : SpellDescription
    {
        public Basic_AttackDamage()
        {
            sDescription = "Makes you hit hard like a mofo!";
            sFullName = "Attack Damage";
            enSpellType = SpellCodex.SpellTypes._Basic_AttackDamage;
        }

        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        public override string GetSkillupPreview(int iLevel)
        {
            if (iLevel == 0)
                return "Point Cost: " + GetCostToLevel(0) + "\n\nATK:+1\nPassive";

            // The parentheses around iLevel + 1 are needed. Without them, string concatenation
            // would append both numbers as text, so iLevel 2 would print "-> +21" instead of "->
            // +3".
            return "Point Cost: " + GetCostToLevel(iLevel) + "\n\nATK:+" + iLevel + "-> +" + (iLevel + 1) + "\nPassive";
        }
    }
    public class Basic_AttackSpeed : SpellDescription
    {
        public Basic_AttackSpeed()
        {
            sDescription = "By increasing your attack speed, you can get more hits in! Lawl!";
            sFullName = "Attack Speed";
            // Of the six Basic_ passives, only this one loads a small icon; the others keep
            // whatever txSmallIcon the base class provides.
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_earthspike");
            enSpellType = SpellCodex.SpellTypes._Basic_AttackSpeed;
        }

        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        public override string GetSkillupPreview(int iLevel)
        {
            if (iLevel == 0)
                return "Point Cost: " + GetCostToLevel(0) + "\n\nASPD:+3%\nPassive";

            // Percent step of 3 per rank: iLevel 2 gives cost 3 and "ASPD:+6%-> +9%".
            return "Point Cost: " + GetCostToLevel(iLevel) + "\n\nASPD:+" + 3 * iLevel + "%-> +"+(3*(iLevel+1)) + "%\nPassive";
        }
    }
    public class Basic_MagicDamage : SpellDescription
    {
        public Basic_MagicDamage()
        {
            sDescription = "Increases your MATK, making spells hit harder!";
            sFullName = "Magic Damage";
            enSpellType = SpellCodex.SpellTypes._Basic_MagicDamage;

        }

        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        public override string GetSkillupPreview(int iLevel)
        {
            if (iLevel == 0)
                return "Point Cost: " + GetCostToLevel(0) + "\n\nMATK:+1\nPassive";

            // Same one-per-rank layout as Attack Damage: iLevel 1 gives cost 2 and "MATK:+1-> +2".
            return "Point Cost: " + GetCostToLevel(iLevel) + "\n\nMATK:+" + iLevel + "-> +" + (iLevel + 1) + "\nPassive";
        }
    }
    public class Basic_CastSpeed : SpellDescription
    {
        public Basic_CastSpeed()
        {
            sDescription = "Lets you channel and cast spells faster!";
            sFullName = "Cast Speed";
            enSpellType = SpellCodex.SpellTypes._Basic_CastSpeed;
        }

        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        public override string GetSkillupPreview(int iLevel)
        {
            if (iLevel == 0)
                return "Point Cost: " + GetCostToLevel(0) + "\n\nCSPD:+3%\nPassive";

            // Same 3% step as Attack Speed: iLevel 4 gives cost 5 and "CSPD:+12%-> +15%".
            return "Point Cost: " + GetCostToLevel(iLevel) + "\n\nCSPD:+" + 3 * iLevel + "%-> +" + (3 * (iLevel + 1)) + "%\nPassive";
        }
    }

    /// <summary>
    /// Provides support for the basic and clover spells.
    /// </summary>
    public class Light_Protect : SpellDescription
    {
        public Light_Protect()
        {
            // Display strings are looked up by key in the "Spells" category of the game's text
            // library, so changing the wording means editing that library rather than this class.
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "ProtectFlavor");
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "ProtectName");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/HUD/SpellIcons/icon_protect_clover");
            enSpellType = SpellCodex.SpellTypes._Magic_Light_Protect;
            // Unlike the Basic_ passives, this skill sets bEquippable, and it names a picture with
            // sPictureName.
            bEquippable = true;
            sPictureName = "protect";
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "ProtectBasic");
            // Tiers are appended in Bronze, Silver, Gold, Final order with keys ProtectC1 to
            // ProtectC4, so any code reading lxTierDescriptions by index relies on this order.
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "ProtectC1")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "ProtectC2")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "ProtectC3")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Final, Program.game.MiscTextLibrary_GetText("Spells", "ProtectC4")));
        }

        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        public override string GetSkillupPreview(int iLevel)
        {
            // Level 0 returns the inherited sStandardFirst text instead of building an upgrade
            // preview.
            if (iLevel == 0)
                return sStandardFirst;

            else if (iLevel < 5)
            {
                // Levels 1 to 3, and any negative level, show the bronze cost text with DEF +2.
                // Level 4, the last rank priced in bronze, also appends the
                // UpgradeInfo_SilverCharge line.
                if (iLevel == 4)
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Bronze") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDEF") + " +2{/}\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                else
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Bronze") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDEF") + " +2{/}";
            }
            // Reached for level 5 and above: the same DEF +2 line, priced with the Cost1Silver
            // text. The cost shown here comes from that library key, not from GetCostToLevel, so
            // the two can be changed independently.
            return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDEF") + " +2{/}";
        }

        public override ISpellActivation GetActivation()
        {
            // Builds a new _Spells_ProtectionActivation on every call rather than returning a
            // stored one.
            return new _Spells_ProtectionActivation();
        }

    }

    public class Support_Passive1 : SpellDescription
    {
        public Support_Passive1()
        {
            // The name, short description and icon use the locked-skill keys and texture. The
            // detailed description, picture name and tiers use the PiercingDash keys.
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkill");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkillFlavor");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_locked");
            enSpellType = SpellCodex.SpellTypes._Magic_Support_Passive1;
            
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
            bEquippable = true;
            sPictureName = "piercingdash";
            bImplemented = false;
            // Same four-tier Bronze, Silver, Gold, Final order as Light_Protect, using keys
            // PiercingDashC1 to PiercingDashC4.
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC1")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC2")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC3")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Final, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC4")));
        }

        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        public override string GetSkillupPreview(int iLevel)
        {
            if (iLevel == 0)
                return sStandardFirst;

            else if (iLevel < 5)
            {
                // Same level bands as Light_Protect's preview (0, 1 to 4, 5 and up), but the
                // upgrade line comes from UpgradeInfo_IncreaseDamage with no number appended.
                if (iLevel == 4)
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Bronze") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                else
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Bronze") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
            }
            return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
        }

        public override ISpellActivation GetActivation()
        {
            // Returns a plain ISpellActivation instance rather than a derived activation type like
            // Light_Protect's.
            return new ISpellActivation();
        }

    }

    public class Support_Passive2 : SpellDescription
    {
        public Support_Passive2()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkill");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkillFlavor");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_locked");
            // Apart from the spell type set here, this constructor matches Support_Passive1's, so
            // changes to the shared text keys must be made in all three Support_Passive classes.
            enSpellType = SpellCodex.SpellTypes._Magic_Support_Passive2;
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
            bEquippable = true;
            sPictureName = "piercingdash";
            bImplemented = false;
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC1")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC2")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC3")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Final, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC4")));
        }

        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        /// <summary>
        /// Builds the same previews as Support_Passive1 for every level.
        /// </summary>
        public override string GetSkillupPreview(int iLevel)
        {
            if (iLevel == 0)
                return sStandardFirst;

            else if (iLevel < 5)
            {
                if (iLevel == 4)
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Bronze") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                else
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Bronze") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
            }
            return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
        }

        public override ISpellActivation GetActivation()
        {
            return new ISpellActivation();
        }

    }
    public class Support_Passive3 : SpellDescription
    {
        public Support_Passive3()
        {
            sFullName = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkill");
            sDescription = Program.game.MiscTextLibrary_GetText("Spells", "LockedSkillFlavor");
            txSmallIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/icon_locked");
            // Only this spell type differs from the other two Support_Passive constructors.
            enSpellType = SpellCodex.SpellTypes._Magic_Support_Passive3;
            sDetailedDescription = Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashBasic");
            bEquippable = true;
            sPictureName = "piercingdash";
            bImplemented = false;
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Bronze, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC1")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Silver, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC2")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Gold, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC3")));
            lxTierDescriptions.Add(new TierDescription(TierDescription.Icon.Final, Program.game.MiscTextLibrary_GetText("Spells", "PiercingDashC4")));
        }

        public override int GetCostToLevel(int iCurrentLevel)
        {
            return iCurrentLevel + 1;
        }

        public override string GetSkillupPreview(int iLevel)
        {
            if (iLevel == 0)
                return sStandardFirst;

            else if (iLevel < 5)
            {
                if (iLevel == 4)
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Bronze") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_SilverCharge") + "{/}";
                else
                    return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Bronze") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
            }
            return "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_IncreaseDamage") + "{/}";
        }

        public override ISpellActivation GetActivation()
        {
            // Same plain activation object as the other two Support_Passive classes, created fresh
            // on each call.
            return new ISpellActivation();
        }

    }
}
