/*
 * Describes one spell or skill for menus and upgrades: its type, text handles and descriptions,
 * icon, per-tier texts, tags and the skill levels at which tiers end. IsMaxed compares a player's
 * skill level with the last tier span. ParseDescription turns placeholder tokens in text into
 * current SpellVariable values. The virtual hooks return empty defaults here, so a plain instance
 * has no preview, cost, activation or upgrade text unless a subclass overrides them. The static
 * standard text is built from the game's text library when the type's static fields are
 * initialized, so Program.game must already return text by then.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;
using System;

// SpellDescription is a base class for all spells.
namespace SoG
{
    public class SpellDescription
    {
        /// <summary>
        /// Pairs the text of one tier with the icon that marks it; instances go into
        /// lxTierDescriptions.
        /// </summary>
        public class TierDescription
        {
            public enum Icon
            {
                Bronze,
                Silver,
                Gold,
                Final,
            }

            public string sDescription;
            public Icon enIcon;
            public TierDescription(Icon enIcon, string sDescription)
            {
                this.sDescription = sDescription;
                this.enIcon = enIcon;
            }
        }

        public enum DescriptionTag
        {
            AttackModifier,
            BlocksEnergy,
            EaseOfUse,
            Gimmicky,
            HighDMG,
            DMGOverTime,
            HighMobility,
            HighSkill,
            LongRange,
            PassiveEffect,
            FastCharge,
            Slowing,
            Summon,
            Surrounding,
            Targeted,
            Utility,
            Buff,
            Control
        }

        /// <summary>
        /// Skill levels where the tiers start: Std is not yet learned, and from Final on the next
        /// upgrade is in the gold tier.
        /// </summary>
        public enum SkillLevel
        {
            Std = 0,
            Final = 5
        }

        /// <summary>
        /// Defaults to the basic health boost, so a description that never sets it is checked as
        /// that spell by IsMaxed and answers false in IsPersistent.
        /// </summary>
        public SpellCodex.SpellTypes enSpellType = SpellCodex.SpellTypes._Basic_HealthBoost;
        public string sNameLibraryHandle = "";
        public string sFlavorLibraryHandle = "";
        public string sFullName = "";
        public bool bImplemented = true;
        public Texture2D txSmallIcon;
        public string sDescription = "";
        public string sDetailedDescription = "";
        public List<TierDescription> lxTierDescriptions = new List<TierDescription>();
        public List<DescriptionTag> lenDescriptionTags = new List<DescriptionTag>();    // What tags are connected to this skill?
        public string sPictureName = "";  // Name of base file used to generate preview image.
        /// <summary>
        /// Levels at which tiers end, each limited to 0..255 by the byte type; IsMaxed reads only
        /// the last entry, so with the default { 5, 10 } a skill counts as maxed from level 10.
        /// </summary>
        public byte[] abyTierSpans = new byte[] { 5, 10 };
        /// <summary>
        /// Left at false unless set, unlike bImplemented, which starts true.
        /// </summary>
        public bool bEquippable;  // Not all spells are equipable (not a spell? banish? negual? etc)

        /// <summary>
        /// Three text-library entries, each wrapped in a colour tag: the cost line is followed by a
        /// blank line, and the two upgrade lines sit on separate lines below it.
        /// </summary>
        public static string sStandardFirst = "{c=location}" + Program.game.MiscTextLibrary_GetText("Spells", "Cost1Silver") + "{/} \n\n" +
                                       "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_Unlock") + "{/}\n" +
                                       "{c=green}" + Program.game.MiscTextLibrary_GetText("Spells", "UpgradeInfo_BronzeCharge") + "{/}";
        public int iLolHeight;


        /// <summary>
        /// Checks if the player's skill level has reached the last tier span.
        /// </summary>
        public bool IsMaxed(PlayerView xView)
        {
            // Reading the last element means an empty abyTierSpans throws
            // IndexOutOfRangeException.
            int iMaxLevel = abyTierSpans[abyTierSpans.Length - 1];

            // Reaching or passing the cap both count: with spans { 5, 10 }, level 10 or 11 is
            // maxed and level 9 is not.
            if (xView.xViewStats.GetSkillLevel(enSpellType) >= iMaxLevel)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Replaces each known bracketed token with the current value of its SpellVariable, using
        /// default ToString formatting. Every occurrence of a token is replaced, unknown tokens are
        /// left as written, and a null sIn throws on the first Replace.
        /// </summary>
        public static string ParseDescription(string sIn)
        {
            // string.Replace with two strings compares ordinally, so tokens must match exactly,
            // including case.
            sIn = sIn.Replace("[QR_P]", SpellVariable.Get(SpellVariable.Handle.Talent_QuickReflexes_ProlongPercentPL).ToString());
            sIn = sIn.Replace("[ShiBe]", SpellVariable.Get(SpellVariable.Handle.Talent_ShieldBearer_SpeedPenaltyReductionPL).ToString());
            sIn = sIn.Replace("[MulTask]", SpellVariable.Get(SpellVariable.Handle.Talent_Multitasking_SpeedPenaltyReductionPL).ToString());
            sIn = sIn.Replace("[Adapt]", SpellVariable.Get(SpellVariable.Handle.Talent_Adaptable_ATKandMATKIncreasePL).ToString());
            sIn = sIn.Replace("[Tenac]", SpellVariable.Get(SpellVariable.Handle.Talent_Tenacious_HealthIncreasePercentPL).ToString());
            sIn = sIn.Replace("[LStandA]", SpellVariable.Get(SpellVariable.Handle.Talent_LastStand_HPPercentThreshold).ToString());
            sIn = sIn.Replace("[LStandB]", SpellVariable.Get(SpellVariable.Handle.Talent_LastStand_DEFIncreasePercentPL).ToString());
            sIn = sIn.Replace("[Surgo]", SpellVariable.Get(SpellVariable.Handle.Talent_Surgeon_CritChanceIncreasePercentPL).ToString());
            sIn = sIn.Replace("[Bruta]", SpellVariable.Get(SpellVariable.Handle.Talent_Brutality_CritDamageIncreasePercentPL).ToString());
            sIn = sIn.Replace("[Endnc]", SpellVariable.Get(SpellVariable.Handle.Talent_Endurance_MaxEPIncreasePL).ToString());
            sIn = sIn.Replace("[FiTas]", SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect).ToString());
            sIn = sIn.Replace("[Strgt]", SpellVariable.Get(SpellVariable.Handle.Talent_Strength_ATKIncrease).ToString());
            sIn = sIn.Replace("[BrawlA]", SpellVariable.Get(SpellVariable.Handle.Talent_Brawler_DEFIncrease).ToString());
            sIn = sIn.Replace("[BrawlB]", SpellVariable.Get(SpellVariable.Handle.Talent_Brawler_EffectDurationInSeconds).ToString());
            sIn = sIn.Replace("[SecWi]", SpellVariable.Get(SpellVariable.Handle.Talent_SecondWind_EnergyPerProc).ToString());
            sIn = sIn.Replace("[Wit]", SpellVariable.Get(SpellVariable.Handle.Talent_Wit_ChargeSpeedBonus).ToString());
            sIn = sIn.Replace("[BurWeA]", SpellVariable.Get(SpellVariable.Handle.Talent_BurningWeapon_ChanceToBurn).ToString());
            sIn = sIn.Replace("[BurWeB]", SpellVariable.Get(SpellVariable.Handle.Talent_BurningWeapon_BurningDamagePercent).ToString());
            sIn = sIn.Replace("[ChiWeA]", SpellVariable.Get(SpellVariable.Handle.Talent_ChillyTouch_ChanceToChill).ToString());
            sIn = sIn.Replace("[ChiWeB]", SpellVariable.Get(SpellVariable.Handle.Talent_ChillyTouch_SlowFactor).ToString());
            sIn = sIn.Replace("[ChiWeC]", SpellVariable.Get(SpellVariable.Handle.Talent_ChillyTouch_SlowDurationInSeconds).ToString());
            sIn = sIn.Replace("[FencR]", SpellVariable.Get(SpellVariable.Handle.Talent_Fencer_ASPDIncrease).ToString());
            sIn = sIn.Replace("[LBreaA]", SpellVariable.Get(SpellVariable.Handle.Talent_LastBreath_HPPercentThreshold).ToString());
            sIn = sIn.Replace("[LBreaB]", SpellVariable.Get(SpellVariable.Handle.Talent_LastBreath_ATKIncrease).ToString());
            sIn = sIn.Replace("[BackH]", SpellVariable.Get(SpellVariable.Handle.Talent_Backhander_ATKIncrease).ToString());
            sIn = sIn.Replace("[InToI]", SpellVariable.Get(SpellVariable.Handle.Talent_InsultToInjury_MeleeDamageIncrease).ToString());
            sIn = sIn.Replace("[MaBuA]", SpellVariable.Get(SpellVariable.Handle.Talent_Manaburn_EPPercentThreshold).ToString());
            sIn = sIn.Replace("[MaBuB]", SpellVariable.Get(SpellVariable.Handle.Talent_Manaburn_MATKIncrease).ToString());
            sIn = sIn.Replace("[Cripl]", SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease).ToString());
            sIn = sIn.Replace("[SnpCa]", SpellVariable.Get(SpellVariable.Handle.Talent_SnapCast_MATKIncrease).ToString());
            sIn = sIn.Replace("[Intel]", SpellVariable.Get(SpellVariable.Handle.Talent_Intelligence_MATKIncrease).ToString());
            sIn = sIn.Replace("[ArCha]", SpellVariable.Get(SpellVariable.Handle.Talent_ArcaneCharge_ATKIncreasePerCharge).ToString());
            sIn = sIn.Replace("[Prism]", SpellVariable.Get(SpellVariable.Handle.Talent_Prismatic_EPCostReduction).ToString());
            sIn = sIn.Replace("[BatMa]", SpellVariable.Get(SpellVariable.Handle.Talent_Battlemage_EPCostReduction).ToString());
            sIn = sIn.Replace("[Turtl]", SpellVariable.Get(SpellVariable.Handle.Talent_Turtle_DEFIncrease).ToString());
            sIn = sIn.Replace("[LSparkA]", SpellVariable.Get(SpellVariable.Handle.Talent_LastSpark_HPPercentThreshold).ToString());
            sIn = sIn.Replace("[LSparkB]", SpellVariable.Get(SpellVariable.Handle.Talent_LastSpark_MATKIncrease).ToString());
            sIn = sIn.Replace("[ACola]", SpellVariable.Get(SpellVariable.Handle.Talent_ArcaneCollar_EPCostReduction).ToString());
            sIn = sIn.Replace("[FTalk]", SpellVariable.Get(SpellVariable.Handle.Talent_FastTalker_CSPDIncrease).ToString());
            sIn = sIn.Replace("[SoSi]", SpellVariable.Get(SpellVariable.Handle.Talent_SoulEater_EPPerHitEnemy).ToString());
            sIn = sIn.Replace("[WandD]", SpellVariable.Get(SpellVariable.Handle.Talent_WandMaster_DamageIncreaseInPCT).ToString());
            sIn = sIn.Replace("[SpcD]", SpellVariable.Get(SpellVariable.Handle.Talent_Specialist_IncreaseInPCTPerSpellPoint).ToString());
            sIn = sIn.Replace("[KnPo]", SpellVariable.Get(SpellVariable.Handle.Talent_KnowledgeIsPower_ConvertedMATKInPCT).ToString());
            sIn = sIn.Replace("[CSTime]", SpellVariable.Get(SpellVariable.Handle.Talent_ComboStarter_BuffDuration).ToString());
            sIn = sIn.Replace("[CSCrit]", SpellVariable.Get(SpellVariable.Handle.Talent_ComboStarter_ExtraCritChance).ToString());
            sIn = sIn.Replace("[Rip]", SpellVariable.Get(SpellVariable.Handle.Talent_Riposte_DamageInPCTOfATK).ToString());
            sIn = sIn.Replace("[BTDur]", SpellVariable.Get(SpellVariable.Handle.Talent_BloodThirst_BuffDurationInSeconds).ToString());
            sIn = sIn.Replace("[BTPct]", SpellVariable.Get(SpellVariable.Handle.Talent_BloodThirst_ASPDIncrease).ToString());
            sIn = sIn.Replace("[SSTime]", SpellVariable.Get(SpellVariable.Handle.Talent_SuddenStrike_SecondsToActivate).ToString());
            sIn = sIn.Replace("[SSDmg]", SpellVariable.Get(SpellVariable.Handle.Talent_SuddenStrike_ASPDAndATKBonus).ToString());
            sIn = sIn.Replace("[GYC]", SpellVariable.Get(SpellVariable.Handle.Talent_GotYouCovered_ExtraTimeInSeconds).ToString());
            // [MTReg] and [Meta] are two tokens for the same Metabolism value.
            sIn = sIn.Replace("[MTReg]", SpellVariable.Get(SpellVariable.Handle.Talent_Metabolism_EPRegenIncrease).ToString());
            sIn = sIn.Replace("[Meta]", SpellVariable.Get(SpellVariable.Handle.Talent_Metabolism_EPRegenIncrease).ToString());
            sIn = sIn.Replace("[HIS]", SpellVariable.Get(SpellVariable.Handle.Talent_HealthInsurance_HealthOrbValueIncreaseInPCT).ToString());
            sIn = sIn.Replace("[LLuck]", SpellVariable.Get(SpellVariable.Handle.Talent_LadyLuck_ChanceToDodgeInPCT).ToString());
            sIn = sIn.Replace("[UFPer]", SpellVariable.Get(SpellVariable.Handle.Talent_UtilityFlow_CostDecreasePerSpellInPCT).ToString());
            sIn = sIn.Replace("[UFMax]", SpellVariable.Get(SpellVariable.Handle.Talent_UtilityFlow_MaxStacks).ToString());
            sIn = sIn.Replace("[KinEP]", SpellVariable.Get(SpellVariable.Handle.Talent_KineticEnergy_EPRegPerShieldHit).ToString());
            sIn = sIn.Replace("[ECRed]", SpellVariable.Get(SpellVariable.Handle.Talent_EfficientCounter_CostReductonInPCT).ToString());
            sIn = sIn.Replace("[QSht]", SpellVariable.Get(SpellVariable.Handle.Talent_QuickShot_FiringSpeedIncreaseInPCT).ToString());
            sIn = sIn.Replace("[AmSc]", SpellVariable.Get(SpellVariable.Handle.Talent_AmmoScavenger_AddedChanceInPCT).ToString());
            sIn = sIn.Replace("[ALCH]", SpellVariable.Get(SpellVariable.Handle.Talent_Alchemist_FasterPotionRechargeInPCT).ToString());
            // [SDb] shows BaseDefRequirement minus one LowerDefRequirementPerLevel step, so a base
            // of 20 with a step of 2 shows 18; [SDs] shows the step alone.
            sIn = sIn.Replace("[SDb]", (SpellVariable.Get(SpellVariable.Handle.Talent_SteadyDefense_BaseDefRequirement) - SpellVariable.Get(SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel)).ToString());
            sIn = sIn.Replace("[SDs]", SpellVariable.Get(SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel).ToString());
            return sIn;
        }

        /// <summary>
        /// True for exactly these four spell types; every other type, including the default,
        /// returns false.
        /// </summary>
        public bool IsPersistent()
        {
            return enSpellType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone
                || enSpellType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode
                || enSpellType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud
                || enSpellType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend;
        }

        /// <summary>
        /// Preview applicable information to be shown ingame
        /// </summary>
        public virtual InGameMenu.SkillView.SpellPreviewInfo Preview(int iLevel) { return null; }

        /// <summary>
        /// Returns 0 for any level unless a subclass overrides it.
        /// </summary>
        public virtual int GetCostToLevel(int iLevel) { return 0; }

        /// <summary>
        /// The player-aware overload forwards to the level-only one, so overriding the level-only
        /// version also covers callers that pass a player; the base level-only version returns an
        /// empty string.
        /// </summary>
        public virtual string GetSkillupPreview(PlayerView xPlayer, int iLevel) { return GetSkillupPreview(iLevel); }
        public virtual string GetSkillupPreview(int iLevel) { return ""; }

        /// <summary>
        /// Returns the ISpellActivation using this description, or null if there is none.
        /// </summary>
        public virtual ISpellActivation GetActivation() { return null; }

        /// <summary>
        /// The base version draws nothing and returns 0.
        /// </summary>
        public virtual int RenderUpgradePreview(int iLevel) { return 0; }
    }
}
