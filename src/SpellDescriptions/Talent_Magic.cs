/*
 * Defines five magic talent descriptions that share one pattern. Each constructor looks up its
 * name and flavor text in the Spells library by handle, loads its icon through the game's content
 * manager, marks it non-equippable and sets a single tier span as its maximum level.
 * GetSkillupPreview returns a label line followed by a current value and, below the maximum level,
 * the value after one more level. FastTalker and Concentration read the current value from the
 * player's base stats, while SoulEater, Specialist and WandMaster compute it as a per-level
 * variable times iLevel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SpellDescriptions
{
    public class Talent_FastTalker : SpellDescription
    {
        public Talent_FastTalker()
        {
            this.sNameLibraryHandle = "Talent_FastTalker_Name";
            this.sFlavorLibraryHandle = "Talent_FastTalker_Flavor";
            this.enSpellType = SpellCodex.SpellTypes._Talent_Magic_FastTalker;
            // Content.Load throws if the asset path is not found, so each constructor depends on
            // its icon existing in the content project.
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_fasttalker");
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
            this.bEquippable = false;
            this.bImplemented = true;
            // Five levels; at level 5 the preview shows only the current value.
            this.abyTierSpans = new byte[] { 5 };
        }
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            SpellVariable.Handle enVHandle = SpellVariable.Handle.Talent_FastTalker_CSPDIncrease;
            string sCastSpeed = CAS.GetLibraryText("Menus", "InGameMenu_Stats_CSPD");
            string sBonus = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            // A missing library entry becomes an empty label.
            string sCSPD = (sCastSpeed == null) ? "" : sCastSpeed;
            // The current value is the player's live cast speed rather than something derived from
            // iLevel, so the level 0 and mid-level branches produce the same text.
            int iCSPD = xPlayer.xEntity.xBaseStats.iCastSPD;
            if (iLevel == 0)
            {
                // With a cast speed of 100 and an increase of 5 this reads 100 > 105.
                return sCSPD + "\n  " + iCSPD + " > " + (iCSPD + SpellVariable.Get(enVHandle));
            }
            else if (iLevel < this.abyTierSpans[0])
            {
                return sCSPD + "\n  " + iCSPD + " > " + (iCSPD + SpellVariable.Get(enVHandle));
            }
            else
            {
                return sCSPD + "\n  " + iCSPD;
            }
        }
    }
    public class Talent_SoulEater : SpellDescription
    {
        public Talent_SoulEater()
        {
            // The text handles use the SoulSiphon keys while the spell type is SoulEater.
            this.sNameLibraryHandle = "Talent_SoulSiphon_Name";
            this.sFlavorLibraryHandle = "Talent_SoulSiphon_Flavor";
            this.enSpellType = SpellCodex.SpellTypes._Talent_Magic_SoulEater;
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_soulsiphon");
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
            this.bEquippable = false;
            this.bImplemented = true;
            this.abyTierSpans = new byte[] { 3 };
        }
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            SpellVariable.Handle enVHandle = SpellVariable.Handle.Talent_SoulEater_EPPerHitEnemy;
            string num = CAS.GetLibraryText("Menus", "InGameMenu_Stats_EP");
            string str = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            string sBonus = num + " " + str;
            // The current bonus is the per-hit EP times the level, cast to int so a fractional
            // product is truncated toward zero; with 2 per hit, level 2 gives 4.
            int iBase = (int)(SpellVariable.Get(enVHandle) * iLevel);
            if (iLevel == 0)
            {
                // The next value adds one more per-level amount to the truncated current value,
                // for example 4 > 6.
                return sBonus + "\n  " + iBase + " > " + (iBase + SpellVariable.Get(enVHandle));
            }
            else if (iLevel < this.abyTierSpans[0])
            {
                return sBonus + "\n  " + iBase + " > " + (iBase + SpellVariable.Get(enVHandle));
            }
            else
            {
                // From level 3 on, only the current bonus is shown.
                return sBonus + "\n  " + iBase;
            }
        }
    }
    public class Talent_Concentration : SpellDescription
    {
        public Talent_Concentration()
        {
            this.sNameLibraryHandle = "Talent_Concentration_Name";
            this.sFlavorLibraryHandle = "Talent_Concentration_Flavor";
            this.enSpellType = SpellCodex.SpellTypes._Talent_Magic_Concentration;
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_concentration");
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
            this.bEquippable = false;
            this.bImplemented = true;
            this.abyTierSpans = new byte[] { 3 };
        }
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            SpellVariable.Handle enVHandle = SpellVariable.Handle.Talent_Concentration_Increase;
            string num = CAS.GetLibraryText("Menus", "InGameMenu_Stats_Concentration");
            string str = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            string str2 = (num == null) ? "" : num;
            // The current value comes from the player's iSkillChargeGuardMax base stat, not from
            // iLevel.
            int iCSPD = xPlayer.xEntity.xBaseStats.iSkillChargeGuardMax;
            if (iLevel == 0)
            {
                // With a stat of 30 and an increase of 10 this reads 30 > 40.
                return str2 + "\n  " + iCSPD + " > " + (iCSPD + SpellVariable.Get(enVHandle));
            }
            else if (iLevel < this.abyTierSpans[0])
            {
                return str2 + "\n  " + iCSPD + " > " + (iCSPD + SpellVariable.Get(enVHandle));
            }
            else
            {
                return str2 + "\n  " + iCSPD;
            }
        }
    }
    public class Talent_Specialist : SpellDescription
    {
        public Talent_Specialist()
        {
            this.sNameLibraryHandle = "Talent_Specialist_Name";
            this.sFlavorLibraryHandle = "Talent_Specialist_Flavor";
            this.enSpellType = SpellCodex.SpellTypes._Talent_Magic_Specialist;
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_specialist");
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
            this.bEquippable = false;
            this.bImplemented = true;
            // Five levels, the same cap as FastTalker.
            this.abyTierSpans = new byte[] { 5 };
        }
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            SpellVariable.Handle enVHandle = SpellVariable.Handle.Talent_Specialist_IncreaseInPCTPerSpellPoint;
            string num = CAS.GetLibraryText("Menus", "InGameMenu_Stats_DMG");
            string str = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            string sBonus = num + " " + str;
            // The product is not cast, so any fractional result appears in the text; a per-point
            // value of 3 at level 2 shows 6 % > 9 %.
            float iCur = SpellVariable.Get(enVHandle) * iLevel;
            if (iLevel == 0)
            {
                return sBonus + "\n  " + iCur + " % > " + (iCur + SpellVariable.Get(enVHandle)) + " %";
            }
            else if (iLevel < this.abyTierSpans[0])
            {
                return sBonus + "\n  " + iCur + " % > " + (iCur + SpellVariable.Get(enVHandle)) + " %";
            }
            else
            {
                // At level 5 the text ends with the current percentage only.
                return sBonus + "\n  " + iCur + " %";
            }
        }
    }
    public class Talent_WandMaster : SpellDescription
    {
        public Talent_WandMaster()
        {
            this.sNameLibraryHandle = "Talent_WandMaster_Name";
            this.sFlavorLibraryHandle = "Talent_WandMaster_Flavor";
            this.enSpellType = SpellCodex.SpellTypes._Talent_Magic_WandMaster;
            this.txSmallIcon = Program.GetTheGame().Content.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_wandmaster");
            this.sFullName = Program.game.MiscTextLibrary_GetText("Spells", this.sNameLibraryHandle);
            this.sDescription = Program.game.MiscTextLibrary_GetText("Spells", this.sFlavorLibraryHandle);
            this.bEquippable = false;
            this.bImplemented = true;
            this.abyTierSpans = new byte[] { 3 };
        }
        public override string GetSkillupPreview(PlayerView xPlayer, int iLevel)
        {
            SpellVariable.Handle enVHandle = SpellVariable.Handle.Talent_WandMaster_DamageIncreaseInPCT;
            string num = CAS.GetLibraryText("Menus", "InGameMenu_Stats_DMG");
            string str = CAS.GetLibraryText("Menus", "InGameMenu_Stats_BONUS");
            string sBonus = num + " " + str;
            // Unlike Specialist, the product is cast to int before it is stored, so the current
            // percentage is always whole while the next value adds the uncast per-level amount.
            float iCur = (int)(SpellVariable.Get(enVHandle) * iLevel);
            if (iLevel == 0)
            {
                return sBonus + "\n  " + iCur + " % > " + (iCur + SpellVariable.Get(enVHandle)) + " %";
            }
            else if (iLevel < this.abyTierSpans[0])
            {
                return sBonus + "\n  " + iCur + " % > " + (iCur + SpellVariable.Get(enVHandle)) + " %";
            }
            else
            {
                // From level 3 on, only the current percentage is shown.
                return sBonus + "\n  " + iCur + " %";
            }
        }
    }
}
