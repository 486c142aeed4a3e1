/*
 * Stores the game's tuning numbers in one static table keyed by the Handle enum, so other code
 * reads a value by name instead of writing the number inline. Init fills the private dictionary
 * with one float per handle, in blocks for talents, spells, player stats, equipment, cards, pets,
 * enemies, perks, misc and pins. Get and GetInt then read from that table. The table is static and
 * only Init writes to it here, so a read made before Init runs gets a fallback number instead of a
 * real value. GetInt casts the stored float to int and drops any fraction, so handles set to
 * fractions must be read with Get.
 */
using System.Collections.Generic;

namespace SoG
{
    /// <summary>
    /// This object contains all of the handles for various spell variables. Variables can be anything, but are usually the value of talents, spells, and more.
    /// </summary>
    public class SpellVariable
    {
        /// <summary>
        /// This dictionary contains all of the variables, hashed against their enums.
        /// </summary>
        private static Dictionary<SpellVariable.Handle, float> denfVariables = new Dictionary<SpellVariable.Handle, float>();

        /// <summary>
        /// The enum that holds all of the handles.
        /// </summary>
        public enum Handle
        {
            //////////////////////////////////////////////TALENTS//////////////////////////////
            Talent_QuickReflexes_ProlongPercentPL,

            /// <summary>
            /// Handle members carry no explicit numbers, so each one takes its position counted
            /// from zero: the first talent member is 0 and this one is 1. Adding, removing or
            /// reordering a member shifts the integer of every member after it. That matters to
            /// anything that stores, casts or compares handles as integers rather than by name, so
            /// new members are least disruptive when added at the end.
            /// </summary>
            Talent_ShieldBearer_SpeedPenaltyReductionPL,

            Talent_Multitasking_SpeedPenaltyReductionPL,

            Talent_Adaptable_ATKandMATKIncreasePL,

            Talent_Tenacious_HealthIncreasePercentPL,

            /// <summary>
            /// Init sets this threshold to 20, and it sets Talent_LastBreath_HPPercentThreshold and
            /// Talent_LastSpark_HPPercentThreshold to 20 as well. The three are separate keys, so
            /// retuning one of them leaves the other two at 20.
            /// </summary>
            Talent_LastStand_HPPercentThreshold,

            Talent_LastStand_DEFIncreasePercentPL,

            Talent_Surgeon_CritChanceIncreasePercentPL,

            Talent_Brutality_CritDamageIncreasePercentPL,

            Talent_Endurance_MaxEPIncreasePL,

            Talent_FineTaste_BonusEffect,

            Talent_Strength_ATKIncrease,

            Talent_Brawler_DEFIncrease,

            Talent_Brawler_EffectDurationInSeconds,

            Talent_SecondWind_EnergyPerProc,

            /// <summary>
            /// Init stores 2 here and 1 for Talent_SecondWind_EnergyPerProc. Both are whole
            /// numbers, so GetInt returns them unchanged, unlike the fractional talent values
            /// further down the list.
            /// </summary>
            Talent_SecondWind_HitsToProc,

            Talent_Wit_ChargeSpeedBonus,

            Talent_BurningWeapon_ChanceToBurn,

            Talent_BurningWeapon_BurningDamagePercent,

            Talent_ChillyTouch_ChanceToChill,

            /// <summary>
            /// Init stores 0.2 for this factor, the only fractional value among the three
            /// ChillyTouch handles. GetInt would return 0 for it, so it has to be read with Get.
            /// The chance of 5 and the duration of 3 read the same with either method.
            /// </summary>
            Talent_ChillyTouch_SlowFactor,

            Talent_ChillyTouch_SlowDurationInSeconds,

            Talent_StaticField_ChanceToStun,

            Talent_StaticField_StunDurationInSeconds,

            Talent_Fencer_ASPDIncrease,

            Talent_LastBreath_HPPercentThreshold,

            Talent_LastBreath_ATKIncrease,

            Talent_Intelligence_MATKIncrease,

            Talent_ArcaneCharge_ATKIncreasePerCharge,

            Talent_Prismatic_EPCostReduction,

            Talent_Battlemage_EPCostReduction,

            Talent_Turtle_DEFIncrease,

            Talent_LastSpark_HPPercentThreshold,

            Talent_LastSpark_MATKIncrease,

            Talent_ArcaneCollar_EPCostReduction,

            Talent_Backhander_ATKIncrease,

            Talent_InsultToInjury_MeleeDamageIncrease,

            Talent_Manaburn_EPPercentThreshold,

            Talent_Manaburn_MATKIncrease,

            Talent_CripplingBlast_DebuffChanceIncrease,

            Talent_SnapCast_MATKIncrease,

            Talent_FastTalker_CSPDIncrease,

            Talent_SoulEater_EPPerHitEnemy,

            Talent_Concentration_Increase,

            /// <summary>
            /// Init stores 0.15 here, while Talent_WandMaster_DamageIncreaseInPCT holds 15. Two
            /// handles whose names both mention PCT therefore sit on scales a hundredfold apart.
            /// Get returns the raw number and leaves the scale to the caller, so each caller must
            /// know which scale its own handle uses.
            /// </summary>
            Talent_Specialist_IncreaseInPCTPerSpellPoint,

            Talent_WandMaster_DamageIncreaseInPCT,

            Talent_KnowledgeIsPower_ConvertedMATKInPCT,

            Talent_ComboStarter_ExtraCritChance,

            Talent_ComboStarter_BuffDuration,

            Talent_Riposte_DamageInPCTOfATK,

            Talent_BloodThirst_ASPDIncrease,

            /// <summary>
            /// Init stores 0.33 here, beside 10 for the ASPD handle and 3 for the duration.
            /// Truncation in GetInt would turn this one into 0, so only Get gives its stored value.
            /// </summary>
            Talent_BloodThirst_MoveSpeedIncrease,

            Talent_BloodThirst_BuffDurationInSeconds,

            Talent_SuddenStrike_ASPDAndATKBonus,

            Talent_SuddenStrike_SecondsToActivate,

            Talent_GotYouCovered_ExtraTimeInSeconds,

            Talent_Metabolism_EPRegenIncrease,

            Talent_HealthInsurance_HealthOrbValueIncreaseInPCT,

            Talent_LadyLuck_ChanceToDodgeInPCT,

            Talent_UtilityFlow_CostDecreasePerSpellInPCT,

            Talent_UtilityFlow_MaxStacks,

            Talent_KineticEnergy_EPRegPerShieldHit,

            Talent_EfficientCounter_CostReductonInPCT,

            Talent_AmmoScavenger_AddedChanceInPCT,

            Talent_QuickShot_FiringSpeedIncreaseInPCT,

            Talent_Alchemist_FasterPotionRechargeInPCT,

            Talent_SteadyDefense_BaseDefRequirement,

            Talent_SteadyDefense_LowerDefRequirementPerLevel,


            ///////////////////////////////////SPELLS/////////////////////////////////

            Spells_DamageMultiplierForPvP,

            /// <summary>
            /// This series has no Level1 member and starts at Level2. Init stores 0.05, 0.2 and 0.3
            /// for levels 2 to 4, all fractions, so GetInt returns 0 for every one of them.
            /// </summary>
            Spells_StandardArPen_Level2,

            Spells_StandardArPen_Level3,

            Spells_StandardArPen_Level4,

            /// <summary>
            /// Most spells below get four EP handles, L1 to L4, declared next to each other, so
            /// their integer values are consecutive. That only stays true while nothing is inserted
            /// between them, and code that reaches a level by adding to the L1 value would depend
            /// on it.
            /// </summary>
            Spells_ChainLightning_EPL1,

            Spells_ChainLightning_EPL2,

            Spells_ChainLightning_EPL3,

            Spells_ChainLightning_EPL4,

            /// <summary>
            /// Bounces rise 3, 4, 5 and then jump to 10 at L4. Spells_ChainLightning_MaxInstancesL4
            /// has no counterpart for lower levels and holds 1. All five values are whole, so
            /// GetInt reads them exactly.
            /// </summary>
            Spells_ChainLightning_BouncesL1,

            Spells_ChainLightning_BouncesL2,

            Spells_ChainLightning_BouncesL3,

            Spells_ChainLightning_BouncesL4,

            Spells_ChainLightning_MaxInstancesL4,

            Spells_StaticTouch_EPL1,

            Spells_StaticTouch_EPL2,

            Spells_StaticTouch_EPL3,

            Spells_StaticTouch_EPL4,

            /// <summary>
            /// Init stores 4 here, 7 for TimeUntilSpellPowerDownStart and 3 for
            /// TimeBetweenSpellPowerDownAfterStart. Unlike many handles further down, none of these
            /// three names carries a unit, so the unit is set by the code that reads them.
            /// </summary>
            Spells_StaticTouch_TimeUntilHitsReset,

            Spells_StaticTouch_TimeUntilSpellPowerDownStart,

            Spells_StaticTouch_TimeBetweenSpellPowerDownAfterStart,

            Spells_StaticTouch_HitsToChargeUp,

            Spells_StaticTouch_MaxChargeUps,

            /// <summary>
            /// SummonedOrbs and MaxOrbs hold the same numbers at every level (4, 6, 8, 10), yet
            /// they are separate keys. Changing one series leaves the other as it was, so the two
            /// stay equal only if both are edited together.
            /// </summary>
            Spells_StaticTouch_SummonedOrbsL1,

            Spells_StaticTouch_SummonedOrbsL2,

            Spells_StaticTouch_SummonedOrbsL3,

            Spells_StaticTouch_SummonedOrbsL4,

            Spells_StaticTouch_MaxOrbsL1,

            Spells_StaticTouch_MaxOrbsL2,

            Spells_StaticTouch_MaxOrbsL3,

            Spells_StaticTouch_MaxOrbsL4,

            /// <summary>
            /// Base MATK percent runs 130, 140, 200, 230 over L1 to L4, and the matching max
            /// percent runs 150, 160, 230, 260. The gap between them is 20 at L1 and L2 and 30 at
            /// L3 and L4. Each max stays above its base only as long as both series are edited
            /// together.
            /// </summary>
            Spells_StaticTouch_MATKBasePercentL1,

            Spells_StaticTouch_MATKBasePercentL2,

            Spells_StaticTouch_MATKBasePercentL3,

            Spells_StaticTouch_MATKBasePercentL4,

            Spells_StaticTouch_MATKMaxPercentL1,

            Spells_StaticTouch_MATKMaxPercentL2,

            Spells_StaticTouch_MATKMaxPercentL3,

            Spells_StaticTouch_MATKMaxPercentL4,

            /// <summary>
            /// Base cooldowns are 1.2, 1.0, 0.8 and 0.7, and the matching MinCooldown values are
            /// 1.0, 0.8, 0.45 and 0.3. Each minimum is lower than its base by 0.2, 0.2, 0.35 and
            /// 0.4. All eight are fractions or have fractional neighbours, so they need Get rather
            /// than GetInt.
            /// </summary>
            Spells_StaticTouch_BaseCooldownL1,

            Spells_StaticTouch_BaseCooldownL2,

            Spells_StaticTouch_BaseCooldownL3,

            Spells_StaticTouch_BaseCooldownL4,

            Spells_StaticTouch_MinCooldownL1,

            Spells_StaticTouch_MinCooldownL2,

            Spells_StaticTouch_MinCooldownL3,

            Spells_StaticTouch_MinCooldownL4,

            /// <summary>
            /// Init stores 0 for both stun chances (L3 and L4) but still sets stun durations of 1.5
            /// and 2. There are no L1 or L2 stun members at all.
            /// </summary>
            Spells_StaticTouch_StunChanceL3,

            Spells_StaticTouch_StunChanceL4,

            Spells_StaticTouch_StunDurationL3,

            Spells_StaticTouch_StunDurationL4,

            /// <summary>
            /// This handle has no level suffix, so one value, 2, is shared by every level of the
            /// spell.
            /// </summary>
            Spells_StaticTouch_BallsPerPG,

            /// <summary>
            /// FireBall has only its four EP handles, 15, 20, 25 and 30, rising by 5 per level. Any
            /// other FireBall number is not kept in this table.
            /// </summary>
            Spells_FireBall_EPL1,

            Spells_FireBall_EPL2,

            Spells_FireBall_EPL3,

            Spells_FireBall_EPL4,

            Spells_Meteor_EPL1,

            Spells_Meteor_EPL2,

            Spells_Meteor_EPL3,

            Spells_Meteor_EPL4,

            Spells_Meteor_MoltenGroundDurationL4,

            /// <summary>
            /// The Ice handles name no single spell and have no level suffix. Init stores 50 for
            /// this crit increase, 0.5 against bosses, 0.75 against elites, 2 when chilled, 0.8 for
            /// consecutive freezes and 14 for the window after release. Only the first and last are
            /// whole numbers.
            /// </summary>
            Spells_Ice_FreezeCriticalHitIncreaseInPCT,

            Spells_Ice_FreezeDurationModifier_VersusBosses,

            Spells_Ice_FreezeDurationModifier_VersusElites,

            Spells_Ice_FreezeProbabilityModifierWhenChilled,

            Spells_Ice_FreezeProbabilityModifierForConsecutiveFreezes,

            Spells_Ice_FreezeReducedProbabilityAfterEnemyReleaseInSeconds,

            Spells_IceSpikes_EPL1,

            Spells_IceSpikes_EPL2,

            Spells_IceSpikes_EPL3,

            Spells_IceSpikes_EPL4,

            /// <summary>
            /// Freeze chance has four tiers, Base, Bronze, Silver and Gold, set to 0.15, 0.2, 0.35
            /// and 0.5. As fractions they all read as 0 through GetInt.
            /// </summary>
            Spells_IceSpikes_FreezeChanceBase,

            Spells_IceSpikes_FreezeChanceBronze,

            Spells_IceSpikes_FreezeChanceSilver,

            Spells_IceSpikes_FreezeChanceGold,

            /// <summary>
            /// Freeze duration has no Bronze member, only Base, Silver and Gold at 3, 4 and 5. A
            /// caller choosing a duration by tier has to map Bronze to one of these itself.
            /// </summary>
            Spells_IceSpikes_FreezeDurationBase,

            Spells_IceSpikes_FreezeDurationSilver,

            Spells_IceSpikes_FreezeDurationGold,

            /// <summary>
            /// Init assigns this handle among the BerserkMode lines, not beside the Ice handles.
            /// Where a line sits in Init has no effect, since every key is stored independently.
            /// </summary>
            Spells_Stun_StunReducedProbabilityAfterEnemyReleaseInSeconds,

            Spells_FrostyFriend_EPL1,

            Spells_FrostyFriend_EPL2,

            Spells_FrostyFriend_EPL3,

            Spells_FrostyFriend_EPL4,

            /// <summary>
            /// Init stores 200 for frenzy ASPD, 8 for the frenzy cooldown and 3 for its duration.
            /// All three are whole numbers.
            /// </summary>
            Spells_FrostyFriend_FrenzyASPD,

            Spells_FrostyFriend_FrenzyCooldown,

            Spells_FrostyFriend_FrenzyDuration,

            Spells_FrostyFriend_GuardCooldown,

            Spells_FrostyFriend_GuardNoAttackDuration,

            /// <summary>
            /// Init stores 90 here as a whole number, not a fraction like the freeze chances above.
            /// The guard's other handles are 1 for the no-attack duration, 3 for the reduction
            /// duration and 10 for its cooldown.
            /// </summary>
            Spells_FrostyFriend_GuardMaxDamageReduction,

            Spells_FrostyFriend_GuardReductionDuration,

            Spells_FrostyFriend_SmashCooldown,

            /// <summary>
            /// The four heal times are 25 (automatic from death), 2.5 (assisted from death), 10
            /// (defensive stance) and 5 (out of combat). Only 2.5 is fractional and would read as 2
            /// through GetInt.
            /// </summary>
            Spells_FrostyFriend_TimeToHealFullyFromDeath_Automatic,

            Spells_FrostyFriend_TimeToHealFullyFromDeath_Assisted,

            Spells_FrostyFriend_TimeToHealFullyInDefensiveStance,

            Spells_FrostyFriend_TimeToHealFullyOutOfCombat,

            /// <summary>
            /// The value 25 is stored under three separate keys, for FrostyFriend, CloudStrike and
            /// SummonPlant. Retuning one of them does not change the others.
            /// </summary>
            Spells_FrostyFriend_CSPDConvertedToASPDInPCT,

            Spells_IceNova_EPL1,

            Spells_IceNova_EPL2,

            Spells_IceNova_EPL3,

            Spells_IceNova_EPL4,

            /// <summary>
            /// IceNova's chances and durations match IceSpikes tier for tier except at Gold, where
            /// IceNova's chance is 0.4 and IceSpikes' is 0.5. Like IceSpikes, IceNova has no Bronze
            /// duration.
            /// </summary>
            Spells_IceNova_FreezeChanceBase,

            Spells_IceNova_FreezeChanceBronze,

            Spells_IceNova_FreezeChanceSilver,

            Spells_IceNova_FreezeChanceGold,

            Spells_IceNova_FreezeDurationBase,

            Spells_IceNova_FreezeDurationSilver,

            Spells_IceNova_FreezeDurationGold,

            Spells_CloudStrike_EPL1,

            Spells_CloudStrike_EPL2,

            Spells_CloudStrike_EPL3,

            Spells_CloudStrike_EPL4,

            Spells_CloudStrike_CSPDConvertedToASPDInPCT,

            Spells_EarthSpike_EPL1,

            Spells_EarthSpike_EPL2,

            Spells_EarthSpike_EPL3,

            Spells_EarthSpike_EPL4,

            Spells_EarthSpike_StunChanceL4,

            Spells_EarthSpike_StunDurationSecondsL4,

            Spells_InsectSwarm_EPL1,

            Spells_InsectSwarm_EPL2,

            Spells_InsectSwarm_EPL3,

            Spells_InsectSwarm_EPL4,

            /// <summary>
            /// Base durations are 4, 5, 8 and 9 for L1 to L4, and the single AdditionalDuration of
            /// 0.2 has no level suffix. Worked example: a base of 9 plus one AdditionalDuration
            /// gives 9.2.
            /// </summary>
            Spells_InsectSwarm_BaseDurationL1,

            Spells_InsectSwarm_BaseDurationL2,

            Spells_InsectSwarm_BaseDurationL3,

            Spells_InsectSwarm_BaseDurationL4,

            Spells_InsectSwarm_AdditionalDuration,

            Spells_FlameThrower_EPL1,

            Spells_FlameThrower_EPL2,

            Spells_FlameThrower_EPL3,

            Spells_FlameThrower_EPL4,

            /// <summary>
            /// FlameThrower base durations are 0.8, 1.1, 1.5 and 2, with one AdditionalDuration of
            /// 0.06. GetInt would give 0, 1, 1 and 2 for the bases and 0 for the addition, so Get
            /// is needed.
            /// </summary>
            Spells_FlameThrower_BaseDurationL1,

            Spells_FlameThrower_BaseDurationL2,

            Spells_FlameThrower_BaseDurationL3,

            Spells_FlameThrower_BaseDurationL4,

            Spells_FlameThrower_AdditionalDuration,

            /// <summary>
            /// Init stores 20 for the continuous cost and 1 for the continuous duration. Neither
            /// has a level suffix.
            /// </summary>
            Spells_FlameThrower_ContinuousCost,

            Spells_FlameThrower_ContinuousDuration,

            Spells_SummonPlant_EPL1,

            Spells_SummonPlant_EPL2,

            Spells_SummonPlant_EPL3,

            Spells_SummonPlant_EPL4,

            /// <summary>
            /// SummonPlant has a fifth EP handle for an L4 recast, set to 20, beside EPL1 to EPL4
            /// at 25, 30, 35 and 50.
            /// </summary>
            Spells_SummonPlant_EPL4Recast,
            
            Spells_SummonPlant_LeaderLifeProlongWholePct,

            Spells_SummonPlant_LeaderASPDIncrease,

            Spells_SummonPlant_LeaderEffectRadius,

            Spells_SummonPlant_CSPDConvertedToASPDInPCT,

            /// <summary>
            /// Init stores 110 for SilverChargeRange and 60 for LeaderEffectRadius. Leader life
            /// prolong is 10 and leader ASPD is 20.
            /// </summary>
            Spells_SummonPlant_SilverChargeRange,

            Spells_BladeFlurry_EPL1,

            Spells_BladeFlurry_EPL2,

            Spells_BladeFlurry_EPL3,

            Spells_BladeFlurry_EPL4,

            Spells_PiercingDash_EPL1,

            Spells_PiercingDash_EPL2,

            Spells_PiercingDash_EPL3,

            Spells_PiercingDash_EPL4,

            /// <summary>
            /// Init stores 0.5 here, so GetInt would return 0 and Get must be used.
            /// </summary>
            Spells_PiercingDash_PostBonusChargeDurationInSeconds,

            Spells_ShadowClone_EPL1,

            Spells_ShadowClone_EPL2,

            Spells_ShadowClone_EPL3,

            Spells_ShadowClone_EPL4,

            /// <summary>
            /// Clone damage values are 5 base for clone one, 2 bronze boost, 15 base for clone two,
            /// 10 gold boost and 0.5 per skill level. Worked example: 5 plus the bronze boost of 2
            /// is 7.
            /// </summary>
            Spells_ShadowClone_DamageCloneOneBase,

            Spells_ShadowClone_DamageCloneOneBronzeBoost,

            Spells_ShadowClone_DamageCloneTwoBase,

            Spells_ShadowClone_DamageBoostGold,

            Spells_ShadowClone_DamagePerSkillLvl,

            /// <summary>
            /// Init stores 40 base, 1 per level and 20 as the gold boost, all whole numbers. These
            /// sit on a whole-number scale, unlike the fractional freeze chances.
            /// </summary>
            Spells_ShadowClone_ProcApplyChanceBase,

            Spells_ShadowClone_ProcApplyChancePerLvl,

            Spells_ShadowClone_ProcApplyBoostGold,

            Spells_SpiritSlash_EPL1,

            Spells_SpiritSlash_EPL2,

            Spells_SpiritSlash_EPL3,

            Spells_SpiritSlash_EPL4,

            Spells_DodgingStrike_EPL1,

            Spells_DodgingStrike_EPL2,

            Spells_DodgingStrike_EPL3,

            Spells_DodgingStrike_EPL4,

            /// <summary>
            /// The counter EP costs are 0, 0, 5 and 10 for L1 to L4, so the first two levels hold
            /// zero rather than missing. Get returns 0 for them, not the fallback.
            /// </summary>
            Spells_DodgingStrikeCounter_EPL1,

            Spells_DodgingStrikeCounter_EPL2,

            Spells_DodgingStrikeCounter_EPL3,

            Spells_DodgingStrikeCounter_EPL4,

            /// <summary>
            /// A marked target has its own stun values: chance 100 against a default of 60, and
            /// duration 4 against 3. The mark itself lasts 4 and adds 10, under a handle whose name
            /// ends in WholePct.
            /// </summary>
            Spells_DodgingStrike_MarkedDurationSeconds,

            Spells_DodgingStrike_MarkedDamageAdditionWholePct,

            Spells_DodgingStrike_StunChanceDefault,

            Spells_DodgingStrike_StunChanceMarked,

            Spells_DodgingStrike_StunDurationDefault,

            Spells_DodgingStrike_StunDurationMarked,

            /// <summary>
            /// Init stores 1 here, written as 1f. The f suffix is optional for whole literals,
            /// since an int converts to float implicitly.
            /// </summary>
            Spells_DodgingStrike_ChargeInheritanceDuration,

            Spells_HeroicSlam_EPL1,

            Spells_HeroicSlam_EPL2,

            Spells_HeroicSlam_EPL3,

            Spells_HeroicSlam_EPL4,

            Spells_Whirlslash_EPL1,

            Spells_Whirlslash_EPL2,

            Spells_Whirlslash_EPL3,

            Spells_Whirlslash_EPL4,

            /// <summary>
            /// Init stores 3 extra spins. This handle has no level suffix.
            /// </summary>
            Spells_Whirlslash_ExtraSpinsAtGoldCharge,

            Spells_TitansThrow_EPL1,

            Spells_TitansThrow_EPL2,

            Spells_TitansThrow_EPL3,

            Spells_TitansThrow_EPL4,

            /// <summary>
            /// Init stores 0 for EPReturn and 50 for EPRefundAtPickupInPCT. These are two distinct
            /// keys, so a caller reading the wrong one gets 0 instead of 50.
            /// </summary>
            Spells_TitansThrow_EPReturn,

            /// <summary>
            /// The Silver member is declared before Bronze, and Init sets Bronze first. Silver is
            /// 0.15 and Bronze is 0.5. Declaration order and assignment order are independent, and
            /// neither changes the stored values.
            /// </summary>
            Spells_TitansThrow_SilverReturnTimeInSeconds,

            Spells_TitansThrow_BronzeReturnTimeInSeconds,

            Spells_TitansThrow_EPRefundAtPickupInPCT,

            /// <summary>
            /// Smash EP costs are 20, 22, 25 and 30.
            /// </summary>
            Spells_Smash_EPL1,

            Spells_Smash_EPL2,

            Spells_Smash_EPL3,

            Spells_Smash_EPL4,

            /// <summary>
            /// BerserkMode levels are sparse. DamageBoost exists only for L1 and L4 (25 and 35).
            /// EPRecoveryPerHit exists for L1, L2 and L4 (10, 12, 14). The bonus ASPD and max-stack
            /// handles exist for L1, L3 and L4. A caller for a missing level has to pick a
            /// neighbouring handle itself.
            /// </summary>
            Spells_BerserkMode_EPDepletionPerSecond,

            Spells_BerserkMode_DamageBoostL1,

            Spells_BerserkMode_DamageBoostL4,

            /// <summary>
            /// Damage resistance debuff runs 15, 10, 10, 30 over L1 to L4, so the sequence neither
            /// rises nor falls steadily with level.
            /// </summary>
            Spells_BerserkMode_DamageResistanceDebuffL1,

            Spells_BerserkMode_DamageResistanceDebuffL2,

            Spells_BerserkMode_DamageResistanceDebuffL3,

            Spells_BerserkMode_DamageResistanceDebuffL4,

            Spells_BerserkMode_EPRecoveryPerHitL1,

            Spells_BerserkMode_EPRecoveryPerHitL2,

            /// <summary>
            /// Bonus ASPD per hit is 4, 4 and 5 at L1, L3 and L4, with max stacks 7, 10 and 10.
            /// Crit per hit exists only from L3, at 2 and 3. Worked example: at L4, 10 stacks of 5
            /// ASPD makes 50.
            /// </summary>
            Spells_BerserkMode_BonusASPDPerHitL1,

            Spells_BerserkMode_BonusMaxStacksL1,

            Spells_BerserkMode_BonusASPDPerHitL3,

            Spells_BerserkMode_BonusMaxStacksL3,

            Spells_BerserkMode_BonusCritPerHitL3,

            Spells_BerserkMode_BonusASPDPerHitL4,

            Spells_BerserkMode_BonusMaxStacksL4,

            Spells_BerserkMode_BonusCritPerHitL4,

            Spells_BerserkMode_EPRecoveryPerHitL4,

            /// <summary>
            /// Init stores 0 for the stack gain cooldown, 3 for the stack duration and 1 for the
            /// decay rate. The zero is a real stored value, not the fallback.
            /// </summary>
            Spells_BerserkMode_BonusStackGainCooldownInSeconds,

            Spells_BerserkMode_BonusStackDurationInSeconds,

            Spells_BerserkMode_BonusStackDecayRateInSeconds,

            /// <summary>
            /// Blink's base cost is 30, with 10 per level as a cost reduction, and each cast adds
            /// 20 for a debuff lasting 3. Worked example: 30 minus two levels of 10 is 10.
            /// </summary>
            Spells_Utility_BlinkBaseEPCost,

            Spells_Utility_BlinkStartRange,

            Spells_Utility_BlinkMaxRange,

            /// <summary>
            /// Both the base cooldown and its per-level reduction are stored as 0. The cooldown
            /// read from these two handles is therefore 0 at every level.
            /// </summary>
            Spells_Utility_BlinkBaseCooldownInSeconds,

            Spells_Utility_BlinkCooldownReductionInSecondsPerLevel,

            Spells_Utility_BlinkEPIncreaseDebuffDurationInSeconds,

            Spells_Utility_BlinkEPIncreasePerCast,

            Spells_Utility_BlinkBaseEPCostReductionPerLevel,

            /// <summary>
            /// Focus values are 0.6 base EP regen multiplier, 0.1 per level, 2 at full channel, 2
            /// seconds to full channel and 50 for the sigil reduction. Worked example: 0.6 plus two
            /// levels of 0.1 is 0.8.
            /// </summary>
            Spells_Utility_FocusBaseEPRegMultiplier,

            Spells_Utility_FocusEPRegMultiplierPerLevel,

            Spells_Utility_FocusFullChannelTimeInSeconds,

            Spells_Utility_FocusEPRegMultiplierAtFullChannel,

            Spells_Utility_FocusSigilEPReductionInPCT,

            Spells_Utility_BarrierEPCost,

            Spells_Utility_BarrierDurationInSeconds,

            /// <summary>
            /// Absorb is stored as a fraction of max HP: 0.025 base plus 0.075 per level. Worked
            /// example: one level gives 0.1, a tenth of max HP. Both read as 0 through GetInt.
            /// </summary>
            Spells_Utility_BarrierBaseAbsorbMaxHPPCT,

            Spells_Utility_BarrierAbsorbMAXHPPCTPerLevel,

            /// <summary>
            /// The barrier breaks at a breaking power of 2 or after 5 hits.
            /// Spells_MinimumBreakingPowerAfterPerfectGuard, by contrast, holds 9.
            /// </summary>
            Spells_Utility_BarrierMaxBreakingPowerBeforeBreak,

            Spells_Utility_BarrierMaxTimesHitBeforeBreak,

            Spells_Utility_BarrierCooldownInSeconds,

            /// <summary>
            /// Init stores 12 frames here, while the barrier's duration (20) and cooldown (15) are
            /// in seconds. Callers must not mix the two units.
            /// </summary>
            Spells_Utility_BarrierFramesWithPerfectGuardEffect,

            Spells_Utility_DeathMarkEPCost,

            Spells_Utility_DeathMarkDurationInSeconds,

            /// <summary>
            /// DeathMark absorbs 35 base plus 5 per level. Its max damage is 300 base plus 0 per
            /// level. Execution modifiers are 150, or 200 against a boss, and its range is 200.
            /// </summary>
            Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTBase,

            Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTBase,

            Spells_Utility_DeathMarkMaxRange,

            Spells_Utility_DeathMarkDamageModifierIfExecution_InPCT,

            Spells_Utility_DeathMarkDamageModifierIfExecutionOfBoss_InPCT,

            /// <summary>
            /// Init stores 0 for this per-level value, so the max damage read from these handles
            /// stays at the base of 300 whatever the level.
            /// </summary>
            Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTPerLevel,

            Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTPerLevel,

            Spells_Utility_DeathMarkMaxTimeBeforeCountStartsInSeconds,

            /// <summary>
            /// Stasis costs 40 and lasts 2 base plus 1 per level. Worked example: at level 3 that
            /// is 2 plus 3 times 1, which is 5.
            /// </summary>
            Spells_Utility_StasisEPCost,

            Spells_Utility_StasisBaseDurationInSeconds,

            Spells_Utility_StasisPerLevelDurationInSeconds,

            /// <summary>
            /// Stasis modifiers are 0.2 against bosses and 0.5 against elites, lower than the Ice
            /// freeze modifiers of 0.5 and 0.75. These are separate keys, so the two sets do not
            /// affect each other.
            /// </summary>
            Spells_Utility_StasisDurationModifier_VersusBosses,

            Spells_Utility_StasisDurationModifier_VersusElites,

            /// <summary>
            /// Taunt costs 25 and lasts 4 base plus 1 per level. Its effect range is 120, its leash
            /// range 150 and its effect radius 1.
            /// </summary>
            Spells_Utility_Taunt_EPCost,

            Spells_Utility_Taunt_BaseDurationInSeconds,

            Spells_Utility_Taunt_PerLevelDurationInSeconds,

            Spells_Utility_Taunt_EffectRange,

            Spells_Utility_Taunt_LeashRange,

            /// <summary>
            /// Both target values are 1, so base plus one per level gives 2 targets at level 1 and
            /// 3 at level 2.
            /// </summary>
            Spells_Utility_Taunt_PerLevelMaxTargets,

            Spells_Utility_Taunt_BaseMaxTargets,

            Spells_Utility_Taunt_EffectRadius,

            Spells_Utility_Taunt_DamageIncreaseOnPlayerInPCT,

            Spells_Utility_Taunt_DamageIncreaseOnEnemyInPCT,

            Spells_Utility_BuffATK_EPCost,

            /// <summary>
            /// BuffATK is 12.5 base plus 2.5 per level, lasting 15 at a cost of 30. GetInt would
            /// return 12 and 2, losing the halves, so Get is required.
            /// </summary>
            Spells_Utility_BuffATK_BaseBuffInPct,

            Spells_Utility_BuffATK_PerLevelBuffInPct,

            Spells_Utility_BuffATK_DurationInSeconds,

            Spells_Utility_BuffDEF_EPCost,

            /// <summary>
            /// BuffDEF has three pairs: DEF 16 plus 4, SREG 25 plus 25, and EPREG 7.5 plus 2.5.
            /// Worked example: one level of EPREG gives 7.5 plus 2.5, which is 10.
            /// </summary>
            Spells_Utility_BuffDEF_DEFBaseBuffInPct,

            Spells_Utility_BuffDEF_DEFPerLevelBuffInPct,

            Spells_Utility_BuffDEF_SREGBaseBuffInPct,

            Spells_Utility_BuffDEF_SREGPerLevelBuffInPct,

            Spells_Utility_BuffDEF_EPREGBaseBuffInPct,

            Spells_Utility_BuffDEF_EPREGPerLevelBuffInPct,

            Spells_Utility_BuffDEF_DurationInSeconds,

            Spells_Utility_BuffSPD_EPCost,

            /// <summary>
            /// BuffSPD costs 20, less than the 30 of the ATK and DEF buffs, and gives 7.5 plus 2.5
            /// per level for 15.
            /// </summary>
            Spells_Utility_BuffSPD_BaseBuffInPct,

            Spells_Utility_BuffSPD_PerLevelBuffInPct,

            Spells_Utility_BuffSPD_DurationInSeconds,

            /// <summary>
            /// Init stores 9 here, well above Spells_Utility_BarrierMaxBreakingPowerBeforeBreak at
            /// 2.
            /// </summary>
            Spells_MinimumBreakingPowerAfterPerfectGuard,

            /////////////////////////////////PLAYER STATS/////////////////////////////////////

            PlayerStats_1HWandMATKDamageRatio,

            /// <summary>
            /// The melee ratios are 0.77 one-handed and 1 two-handed. Both wand ratios are 0.4,
            /// stored under separate keys. Only the two-handed melee value survives GetInt.
            /// </summary>
            PlayerStats_2HWandMATKDamageRatio,

            PlayerStats_1HMeleeATKDamageRatio,

            PlayerStats_2HMeleeATKDamageRatio,


            ////////////////////////////////////EQUIPMENT///////////////////////////////////

            Equipment_WispShield_ProjectileReflectDamageModifier,

            /// <summary>
            /// WintersGuard stores 0.4 for freeze chance and 0.8 for slow grade. GiantIcicle's slow
            /// chance is 20, a whole-number scale for a related kind of value.
            /// </summary>
            Equipment_WintersGuard_FreezeChance,

            Equipment_WintersGuard_SlowGrade,

            Equipment_IcePendant_StrongerIceSpells,

            Equipment_GiantIcicle_SlowChance,

            /// <summary>
            /// The cooldown is given in frames (60), unlike most durations here, which are in
            /// seconds. The MATK ratio beside it is 0.2.
            /// </summary>
            Equipment_LightningGlove_CooldownInFrames,

            Equipment_LightningGlove_MATKRatio,

            Equipment_AngelsThirst_ATKPerCard,

            /// <summary>
            /// The spawn window runs from 1.5 to 3, with 4 before the next one. Minimum stays below
            /// maximum only if both values are edited together.
            /// </summary>
            Equipment_BladeOfEchoes_MinimumTimeBeforeSpawnInSeconds,

            Equipment_BladeOfEchoes_MaximumTimeBeforeSpawnInSeconds,

            Equipment_BladeOfEchoes_CooldownBeforeNextInSeconds,

            /// <summary>
            /// Init stores 12 for the base cooldown and 15 for the stretch time. Neither name
            /// carries a unit.
            /// </summary>
            Equipment_Bow_BaseCooldown,

            Equipment_Bow_StretchTime,

            /// <summary>
            /// Upgrade costs for levels 2 to 6 are 1500, 5000, 15000, 50000 and 300000. Each fits
            /// exactly in a float, and GetInt returns it unchanged.
            /// </summary>
            Equipment_Bow_UpgradeCostLevel2,

            Equipment_Bow_UpgradeCostLevel3,

            Equipment_Bow_UpgradeCostLevel4,

            Equipment_Bow_UpgradeCostLevel5,

            Equipment_Bow_UpgradeCostLevel6,

            /// <summary>
            /// RollerBlades and SailorHat both store 10 under separate keys.
            /// Card_Boar_ChargeMovementIncrease holds 15.
            /// </summary>
            Equipment_RollerBlades_FasterChargeMovementInPCT,

            Equipment_SailorHat_FasterChargeMovementInPCT,

            Equipment_CameraLens_CritIncreaseDurationInSeconds,

            Equipment_CameraLens_CritIncreaseBoost,

            Equipment_MagicBattery_EPRegBoost,

            Equipment_MagicBattery_EPRegDurationInSeconds,

            /// <summary>
            /// MagicBattery gives an EP regen boost of 85 for 1.8 seconds. Multipliers of 0.4 and
            /// 0.2 apply for half and full dots. Worked example: 1.8 times 0.4 is 0.72.
            /// </summary>
            Equipment_MagicBattery_EPRegDurationMultiplierForHalfDots,

            Equipment_MagicBattery_EPRegDurationMultiplierForFullDots,

            Equipment_CameraShield_StunDurationInSeconds,

            Equipment_Pan_PotionRechargeReductionInPCT,

            Equipment_GoldenEarrings_GoldDropIncreaseInPCT,

            Equipment_Bones_PCTOfATKAndMATK,

            Equipment_EmptyBottle_PotionRechargeReductionInPCT,

            Equipment_SmashLight_BurnChance,

            Equipment_BloodthirstShoes_HPDrainDurationInSeconds,

            Equipment_KobesTag_SummonBlockCostReductionInPCT,

            Equipment_MysteryCube_ChancePerProcInPCT,

            Equipment_MushroomSlippers_EpRegBoost,

            Equipment_ThornMane_DistanceToTravelForSpike,

            /// <summary>
            /// CogShield gives 10 EP regen on a regular guard and 20 on a perfect guard, with 1.5
            /// seconds of diminished gain.
            /// </summary>
            Equipment_CogShield_EpRegOnRegularGuard,

            Equipment_CogShield_EpRegOnPerfectGuard,

            Equipment_CogShield_DiminishedGainDurationInSeconds,

            /// <summary>
            /// ShieldOfDawn spin speed multipliers are 1.5 after a regular guard and 2.5 after a
            /// perfect guard, lasting 2 and 5 seconds. Note that the Mutliplier spelling is part of
            /// the member names.
            /// </summary>
            Equipment_ShieldOfDawn_SpinSpeedMutliplierAfterRegularGuard,

            Equipment_ShieldOfDawn_SpinSpeedMutliplierAfterPerfectGuard,

            Equipment_ShieldOfDawn_RemainDurationSecondsAfterRegularGuard,

            Equipment_ShieldOfDawn_RemainDurationSecondsAfterPerfectGuard,

            Equipment_PlantBlade_DropChanceMultiplier,

///////////////////////////////CARDS/////////////////////////////////////////////

            Card_Yeti_ChillChance,

            /// <summary>
            /// Most card values are whole numbers. Card_ThornWorm_ATKandMATKRatio (0.2) and
            /// Card_Echo_ArPen (0.15) are the fractional exceptions.
            /// </summary>
            Card_Scoundrel_ProjectileDamageReduction,

            Card_Rogue_CoinDropChance,

            Card_BlueSlime_FreezeAndChillProlongedDuration,

            Card_Present_GiftBoxDropChance,

            Card_Gift_StoreDiscount,

            /// <summary>
            /// Knights store ATK 5, ASPD 3 and DEF 4, and mages store MATK 5, CSPD 5 and EP 5. Init
            /// sets them in a different order than the enum declares them, with no effect on the
            /// stored values.
            /// </summary>
            Card_SeasonKnights_ATKBonus,

            Card_SeasonKnights_ASPDBonus,

            Card_SeasonKnights_DEFBonus,

            Card_SeasonMages_MATKBonus,

            Card_SeasonMages_CSPDBonus,

            Card_SeasonMages_EPBonus,

            Card_Boar_ChargeMovementIncrease,

            Card_Spinsect_DEFIncrease,

            Card_ToxicTulip_DebuffDurationReduction,

            Card_Shroomie_CritChanceWhenBlinded,

            /// <summary>
            /// Larvacid stores an ASPD increase of 10 for 6, below an HP threshold of 20. That
            /// threshold matches the 20 used by the talent HP thresholds, but under its own key.
            /// </summary>
            Card_Larvacid_ASPDIncreaseAmount,

            Card_Larvacid_ASPDIncreaseDuration,

            Card_Larvacid_HPThresholdPct,

            Card_ThornWorm_ProcChancePct,

            Card_ThornWorm_ATKandMATKRatio,

            Card_Echo_ArPen,

            Card_Moss_MaxEPBonus,

            Card_Statue_DEFBonus,

            Card_Monkey_FoodDropRateInPCT,

            Card_Solem_ShieldBonusRechargeTimeInSeconds,

            Card_Veggies_PotionRechargeRateIncreaseInPCT,

            /// <summary>
            /// OrangeSlime gives 1 ASPD per stack up to 10 stacks, with a buff of 5 seconds. Worked
            /// example: a full 10 stacks gives 10.
            /// </summary>
            Card_OrangeSlime_ASPDIncreasePerStack,

            Card_OrangeSlime_MaxStacks,

            Card_OrangeSlime_BuffDurationInSeconds,

            Card_SandRaven_SlowReductionInPCT,

            Card_Crabby_DEFIncrease,

            Card_SkeletonMage_EPRegIncreaseInPCT,

            Card_SkeletonWarrior_BasicAttackDamageIncreaseInPCT,

            Card_Hauntie_DodgeChance,

            Card_RedSlime_SlowResistanceInPCT,

//////////////////////////////////PETS////////////////////////////////////////////////

            Pets_Bonuses_CritChancePerLevel,

            /// <summary>
            /// Pet per-level bonuses are 1 for crit, speed 2, damage 1, HP 2 and energy 2. Worked
            /// example: at pet level 5, HP gives 10.
            /// </summary>
            Pets_Bonuses_SpeedPerLevel,

            Pets_Bonuses_DamageBoostPerLevel,

            Pets_Bonuses_HPBoostPerLevel,

            Pets_Bonuses_EnergyBoostPerLevel,

//////////////////////////////////ENEMY//////////////////////////////////////////////////

            Enemy_MimicCoinChance_REGULAR,

            /// <summary>
            /// The six mimic coin chances are 6 for REGULAR, 2 for BOMBS, 2 for SLOW, 0 for FIRE, 2
            /// for FIREv2 and 6 for SHOCKWAVE. FIRE holds a stored 0, not the fallback.
            /// </summary>
            Enemy_MimicCoinChance_BOMBS,

            Enemy_MimicCoinChance_SLOW,

            Enemy_MimicCoinChance_FIRE,

            Enemy_MimicCoinChance_FIREv2,

            Enemy_MimicCoinChance_SHOCKWAVE,

            /// <summary>
            /// Init stores 0.3 as the acid duration multiplier, which GetInt would turn into 0.
            /// </summary>
            Enemy_Larva_ArcadeModeAcidDurationMultiplier,

/////////////////////////////////PERKS/////////////////////////////////////////////////

            Perks_MaxArrows_AmountOfArrows,

            /// <summary>
            /// Perk values are 10 max arrows, 30 arrow drop increase, 25 flat HP, 5 HP percent, 15
            /// time warp prolong and 15 for pet whisperer. All are whole numbers.
            /// </summary>
            Perks_ArrowDrops_ChanceIncrease,

            Perks_MaxHPFlat_HpAmount,

            Perks_MaxHPPCT_PCTAmount,

            Perks_TimeWarp_ProlongInPCT,

            Perks_PetWhisperer_SpeedLoweredPCT,

///////////////////////////////////MISC/////////////////////////////////////

            Misc_IceCreamPrice,

            /// <summary>
            /// Prices here are stored as floats: 1000 for ice cream, 3000 for the house, 75 lumber
            /// for a new room, and 250000, 100000 and 50000 for the three items after. GetInt
            /// returns each exactly.
            /// </summary>
            Misc_HousePrice,

            Misc_HouseNewRoomBaseLumberCost,

            Misc_PortMonnaieTelepadPrice,

            Misc_TripFertilizerPrice,

            Misc_DesertRosePrice,

            /// <summary>
            /// Coin values are 1, 5, 10 and 15 for small silver, big silver, small gold and big
            /// gold. Worked example: one of each adds up to 31.
            /// </summary>
            Misc_CoinValue_SmallSilver,

            Misc_CoinValue_BigSilver,

            Misc_CoinValue_SmallGold,

            Misc_CoinValue_BigGold,

            /// <summary>
            /// Pot grow times in minutes are 60 for Standard, 150 for PowerFlower and 120 for
            /// Shruboss. PowerFlower is declared before Shruboss but takes the longer time.
            /// </summary>
            Misc_HousingPotGrowTimeInMinutes_Standard,

            Misc_HousingPotGrowTimeInMinutes_PowerFlower,

            Misc_HousingPotGrowTimeInMinutes_Shruboss,

            Misc_BaseQuiverSize,

            /// <summary>
            /// Init stores 2000 for a second potion and 20 for the share recovered outside combat.
            /// </summary>
            Misc_Potion_CostToBuySecond,

            Misc_Potion_PCTRecoveredOutsideOfCombat,

            /// <summary>
            /// Health potion restores 15 normally, 20 in arcade mode with a catalyst and 35 in
            /// arcade mode without one, and recharges in 26.
            /// </summary>
            Misc_PotionHealth_HealthGainedFromPotionInPCT,

            Misc_PotionHealth_HealthGainedFromPotionInPCT_ArcadeModeWithCatalyst,

            Misc_PotionHealth_HealthGainedFromPotionInPCT_ArcadeModeNoCatalyst,

            Misc_PotionHealth_RechargeTime,

            Misc_PotionEnergy_EPGainedFromPotionInPCT, 

            /// <summary>
            /// Energy potion restores 50 and recharges in 15, or 40 in arcade mode, under a
            /// separate key.
            /// </summary>
            Misc_PotionEnergy_RechargeTime,

            Misc_PotionEnergy_RechargeTime_ArcadeMode,

            Misc_PotionDamage_BaseDuration,

            Misc_PotionDamage_DMGIncreaseInPCT,

            Misc_PotionDamage_RechargeTime, 

            Misc_PotionArrow_ArrowsGained,

            Misc_PotionArrow_RechargeTime,

            Misc_PotionWealth_GoldIncrease,

            Misc_PotionWealth_BaseDuration,

            Misc_PotionWealth_RechargeTime,

            Misc_PotionLoot_ChanceIncrease,

            Misc_PotionLoot_BaseDuration,

            Misc_PotionLoot_RechargeTime,

            /// <summary>
            /// Chicken potion lasts 5 and recharges in 26. Its movement multipliers are 1 normally
            /// and 1.25 when fleeing.
            /// </summary>
            Misc_PotionChicken_BaseDuration,

            Misc_PotionChicken_RechargeTime,

            Misc_PotionChicken_MovementSpeedBonusMultiplier,

            Misc_PotionChicken_FleeingMovementSpeedBonusMultiplier,

            Misc_PotionCrit_BaseDuration,

            Misc_PotionCrit_RechargeTime,

            Misc_PotionCrit_Increase,

            Misc_PotionSpeed_BaseDuration,

            Misc_PotionSpeed_RechargeTime,

            Misc_PotionSpeed_Increase,

            Misc_PotionLightning_BaseDuration,

            Misc_PotionLightning_RechargeTime,

            /// <summary>
            /// Lightning potion spawns 4 sparks, or 2 when the handle for another potion is used.
            /// It lasts 15 and recharges in 15.
            /// </summary>
            Misc_PotionLightning_SparksToSpawn,

            Misc_PotionLightning_SparksToSpawn_OnOtherPotion,

            Misc_ProjectileShieldDamageMultiplier,

            /// <summary>
            /// Init stores 12 frames here. Beside it, the projectile shield multiplier is 0.7 and
            /// the Tannie course time is 20.
            /// </summary>
            Misc_AttackCooldownOnCancelExploitInFrames,

            Misc_TannieCourseFastTime,

            /// <summary>
            /// Init stores 0.333, which GetInt turns into 0. Worked example: multiplying a max HP
            /// of 300 by it gives 99.9.
            /// </summary>
            Misc_CriticalHPAsMultiplier,

            Misc_GildedFlasksPotionRecoveryIncreaseInPCT,

            Misc_RequiredSlimeForAltar,

            Misc_TransmuteCostPerPoint,

            Misc_PetEggBaselineHatchTimeInMinutes,

            Misc_ArcadeMode_DragonEggCost,

            /// <summary>
            /// Both cinema save counts are 10, stored under separate keys.
            /// </summary>
            Misc_ArcadeMode_CinemaRecentSaved,

            Misc_ArcadeMode_CinemaHiScoreSaved,

            /// <summary>
            /// Arcade bow upgrades cost 1000, 3000 and 5000. This series is separate from
            /// Equipment_Bow_UpgradeCostLevel2 to Level6, which start at 1500.
            /// </summary>
            Misc_ArcadeMode_BowUpgradeCost01,

            Misc_ArcadeMode_BowUpgradeCost02,

            Misc_ArcadeMode_BowUpgradeCost03,

            /// <summary>
            /// Shrine buffs last 120. They give ASPD 20, MSPD 1, EP regen 100, knockback resistance
            /// 7, shield regen 300, shield damage reduction 0.5 and ATK 0.2. Only some of these are
            /// whole numbers.
            /// </summary>
            Misc_ArcadeMode_BuffShrines_DurationInSeconds,

            Misc_ArcadeMode_BuffShrines_ASPDIncrease,

            Misc_ArcadeMode_BuffShrines_MSPDIncrease,

            Misc_ArcadeMode_BuffShrines_EPRegIncrease,

            Misc_ArcadeMode_BuffShrines_KnockbackResIncrease,

            Misc_ArcadeMode_BuffShrines_ShieldRegIncrease,

            Misc_ArcadeMode_BuffShrines_ShieldDamageReduction,

            /// <summary>
            /// Init stores 20 frames here, while the shrine duration above is in seconds.
            /// </summary>
            Misc_ArcadeMode_BuffShrines_ShieldPerfectGuardWindowIncreaseInFrames,

            Misc_ArcadeMode_BuffShrines_ATKIncrease,

            /// <summary>
            /// The S-rank heal is 0.03 of max HP, and the shadier merchant discount is 0.5. Worked
            /// example: 0.03 of 500 HP is 15.
            /// </summary>
            Misc_ArcadeMode_BuffShrines_SRankHealOfMaxHP,

            Misc_ArcadeMode_ShadierMerchantSaleDiscount,

            Misc_HealthOrbHealingBase_Roguelike,

            Misc_HealthOrbHealingFlatPCTIncrease_Treat,

            /// <summary>
            /// Arcadia building costs run from 20000 for the Well to 50000 for the FaeTree. The
            /// three clearing and repair entries are 25000 each.
            /// </summary>
            Misc_ArcadiaHouseCost_PlayerHouse,

            Misc_ArcadiaHouseCost_Tavern,

            Misc_ArcadiaHouseCost_Well,

            Misc_ArcadiaHouseCost_Cinema,

            Misc_ArcadiaHouseCost_Alchemist,

            Misc_ArcadiaHouseCost_Aquarium,

            Misc_ArcadiaHouseCost_Bank,

            Misc_ArcadiaHouseCost_Arena,

            Misc_ArcadiaHouseCost_FaeTree,

            Misc_ArcadiaHouseCost_Park,

            Misc_ArcadiaHouseCost_Dojo,

            Misc_ArcadiaHouseCost_Statue,

            Misc_ArcadiaHouseCost_ClockTower,

            Misc_ArcadiaHouseCost_Farm,

            Misc_ArcadiaHouseCost_ClearTreesRight,

            Misc_ArcadiaHouseCost_ClearTreesBot,

            Misc_ArcadiaHouseCost_RepairBridge,

            /// <summary>
            /// Essence buys at 750 and sells at 500, so buying and reselling one loses 250. The pet
            /// lure costs 2000.
            /// </summary>
            Misc_ArcadiaEssenceValueBuy,

            Misc_ArcadiaEssenceValueSell,

            Misc_ArcadiaPetLureCost,

            /// <summary>
            /// Pet cap upgrades start at 10000 and rise 2500 per step up to a cap of 25000, and
            /// 10000 plus six steps of 2500 reaches that cap exactly. Each level allows 5 pets up
            /// to 100, which is 20 levels of 5.
            /// </summary>
            Misc_ArcadiaPetMaxIncrease_BaseCost,

            Misc_ArcadiaPetMaxIncrease_CostIncreasePerStep,

            Misc_ArcadiaPetMaxIncrease_MaxCost,

            Misc_ArcadiaPetMaxIncrease_AllowedPetsPerLevel,

            Misc_ArcadiaPetMaxIncrease_MaxAllowedPets,

            /// <summary>
            /// Init stores 0.7 for this threshold, a fraction that GetInt would return as 0.
            /// </summary>
            Misc_Treat_AchievementDisabledThreshold,

            /// <summary>
            /// Init gives no value to this handle, so Get returns 1337101 and GetInt returns
            /// 13371011 for it.
            /// </summary>
            Misc_Treat_NoElites_ScoreChange,

            Misc_Treat_Lood_IncreasedSpawnChanceInPCT,

            Misc_Treat_Shop_CostReductionInPCT,

            /// <summary>
            /// The bank keeps 25 per upgrade level, and the insurance upgrade costs 100000. The
            /// arcade timer leniency below is 15.
            /// </summary>
            Misc_ArcadiaBank_KeptGoldPerUpgradeLevelInPCT,

            Misc_ArcadiaBank_CostForInsuranceUpgrade,

            Misc_Arcade_NormalModeChallengeTimerLeniencyInPCT,

/////////////////////////////// PINS ///////////////////////////////////

            Pin_EPOnCrit_CooldownInFrames,          
            
            /// <summary>
            /// EPOnCrit restores 10 with a cooldown of 60 frames. The lightning conduit cooldown
            /// below is 40 frames.
            /// </summary>
            Pin_EPOnCrit_RestoreAmount,            
           
            Pin_LightningConduitOnCrit_CooldownInFrames,           
           
            /// <summary>
            /// OverCharge takes 40 frames to reach its maximum, which gives a bonus of 70.
            /// </summary>
            Pin_OverCharge_TimeToMaxInFrames,         
            
            Pin_OverCharge_DamageBonusOnMaxInPCT,
            
            /// <summary>
            /// FireTrail mixes units: the ground fire lasts 3 seconds but the burn lasts 90 frames.
            /// The burn does 70 per second, and the trail size is 12.
            /// </summary>
            Pin_FireTrail_GroundFireDurationInSeconds,
            
            Pin_FireTrail_BurnTimeDurationInFrames,
            
            Pin_FireTrail_BurnDamagePerSecond_HybridPCT,
            
            Pin_FireTrail_BurnTrailSize,
            
            /// <summary>
            /// StrongerForAFloor stores 100 for the ATK and MATK multiplier and 50 as a flat DEF
            /// bonus.
            /// </summary>
            Pin_StrongerForAFloor_ATKMATKMultiplierInPCT,

            Pin_StrongerForAFloor_DEFFlatBonus,

            Pin_ArrowsOnPotionDrink_ArrowAmount,

            Pin_FasterPotionRechargeRate_RechargeIncreaseInPCT,

            Pin_CirclesIncreaseATKMATK_MultiplierAddPerCircleInPCT,

            Pin_InstantGetCards_CardAmount,

            Pin_DecoyChicken_ExplodeCountdownInSeconds,

            Pin_FasterWhenFocused_ASPDCSPDIncrease,

            Pin_StrongerWhenFocused_ATKMATKMultiplierIncreaseInPCT,

            Pin_FreezeOnPotionDrink_Duration,

            /// <summary>
            /// Init stores 150 for the max EP boost. Pin_MoreLoods stores 100 for chance and 70 for
            /// health.
            /// </summary>
            Pin_MoreMaxEPButNoNaturalRegen_MaxEPBoost,

            Pin_MoreLoods_ChanceIncreaseInPCT,

            Pin_MoreLoods_HealthIncreaseInPCT,

            Pin_IncreasedBasicAttackAfterSpell_DamageMultiplierInPCT,

            Pin_AutoSmashBallSpawn_NumberOfBalls,

            Pin_MaxHPIncreaseOnPerfectGuard_MaxHPIncrease,

            Pin_CastSpiritSlashAfterXBasicAttacks_AttacksNeeded,

            Pin_BasicAttacksAndWandProjectilesAddSpellCharges_PWRPerAttackInPCT,

            /// <summary>
            /// Init stores 4 here and 200 for the damage increase in the same pin.
            /// </summary>
            Pin_IncreasedSkillDamageAfterFiveSkills_NumberOfAttacksBetween,

            Pin_IncreasedSkillDamageAfterFiveSkills_DMGIncreaseInPCT,

            Pin_WandProjectilesInRowCastsReapersBlade_NumberOfHits,

            Pin_ShieldBreakCastsStasis_NumberOfEnemiesAffected,

            Pin_GainMaxHPAndHeal_MaxHPGain,

            Pin_BarrierAndStasisOnCriticalHP_EnemiesStasised,

            /// <summary>
            /// This is the last member and carries no trailing comma. A new member added after it
            /// needs a comma on this line.
            /// </summary>
            Pin_GainGoldPin_GoldAmount
        }

        /// <summary>
        /// Retrieves a particular value as a float. Returns a huge value for handles that have no value.
        /// </summary>
        public static float Get(SpellVariable.Handle enHandle)
        {
            // Looks the handle up with ContainsKey and then the indexer, which is two dictionary
            // lookups for every read. A missing key never throws here; it returns 1337101. A key
            // is missing when Init has not run yet or assigns nothing for that handle. The
            // fallback is an ordinary float, so a caller can only tell it from a stored value by
            // comparing with that exact number.
            if (denfVariables.ContainsKey(enHandle))
                return denfVariables[enHandle];
            else
                return 1337101;
        }

        /// <summary>
        /// Retrieves a particular value as an integer. Returns a huge value for handles that have no value.
        /// </summary>
        public static int GetInt(SpellVariable.Handle enHandle)
        {
            // Casts the stored float to int, which truncates toward zero: 0.333 becomes 0, 12.5
            // becomes 12 and 1.5 becomes 1. Whole values such as 300000 come back unchanged. A
            // missing handle returns 13371011, which is a different number from the one Get
            // returns. A check for the fallback must therefore use the number that matches the
            // method called.
            if (denfVariables.ContainsKey(enHandle))
                return (int)denfVariables[enHandle];
            else
                return 13371011;
        }

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public static void Init()
        {
            /////////////////////////////////TALENTS////////////////////////////////////

            denfVariables[SpellVariable.Handle.Talent_SnapCast_MATKIncrease] = 10;

            // Each line uses the dictionary indexer, which adds the key or replaces an existing
            // value. Calling Init again resets every handle it names to these numbers without
            // throwing. No handle is assigned twice in this method, so the order of these lines
            // has no effect on the result. If a handle were assigned twice, the later line would
            // win.
            denfVariables[SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease] = 8;

            denfVariables[SpellVariable.Handle.Talent_Manaburn_MATKIncrease] = 10;

            denfVariables[SpellVariable.Handle.Talent_Manaburn_EPPercentThreshold] = 50;

            denfVariables[SpellVariable.Handle.Talent_InsultToInjury_MeleeDamageIncrease] = 10;

            denfVariables[SpellVariable.Handle.Talent_Backhander_ATKIncrease] = 10;

            denfVariables[SpellVariable.Handle.Talent_ArcaneCollar_EPCostReduction] = 4;

            denfVariables[SpellVariable.Handle.Talent_LastSpark_MATKIncrease] = 10;

            denfVariables[SpellVariable.Handle.Talent_LastSpark_HPPercentThreshold] = 20;

            denfVariables[SpellVariable.Handle.Talent_Turtle_DEFIncrease] = 10;

            denfVariables[SpellVariable.Handle.Talent_Battlemage_EPCostReduction] = 10;

            denfVariables[SpellVariable.Handle.Talent_Prismatic_EPCostReduction] = 7;

            denfVariables[SpellVariable.Handle.Talent_ArcaneCharge_ATKIncreasePerCharge] = 15;

            denfVariables[SpellVariable.Handle.Talent_Intelligence_MATKIncrease] = 2;

            denfVariables[SpellVariable.Handle.Talent_LastBreath_ATKIncrease] = 10;

            denfVariables[SpellVariable.Handle.Talent_LastBreath_HPPercentThreshold] = 20;

            denfVariables[SpellVariable.Handle.Talent_Fencer_ASPDIncrease] = 2;

            denfVariables[SpellVariable.Handle.Talent_StaticField_StunDurationInSeconds] = 3;

            denfVariables[SpellVariable.Handle.Talent_StaticField_ChanceToStun] = 2;

            // The f suffix is needed on fractional literals such as 0.2f. A plain 0.2 is a double,
            // and a double does not convert to float implicitly, so that line would not compile.
            // Whole literals like 3 need no suffix.
            denfVariables[SpellVariable.Handle.Talent_ChillyTouch_SlowFactor] = 0.2f;

            denfVariables[SpellVariable.Handle.Talent_ChillyTouch_SlowDurationInSeconds] = 3;

            denfVariables[SpellVariable.Handle.Talent_ChillyTouch_ChanceToChill] = 5;

            denfVariables[SpellVariable.Handle.Talent_BurningWeapon_BurningDamagePercent] = 100;

            denfVariables[SpellVariable.Handle.Talent_BurningWeapon_ChanceToBurn] = 5;

            denfVariables[SpellVariable.Handle.Talent_Wit_ChargeSpeedBonus] = 20;

            denfVariables[SpellVariable.Handle.Talent_SecondWind_HitsToProc] = 2;

            denfVariables[SpellVariable.Handle.Talent_SecondWind_EnergyPerProc] = 1;

            denfVariables[SpellVariable.Handle.Talent_Brawler_EffectDurationInSeconds] = 3;

            denfVariables[SpellVariable.Handle.Talent_Brawler_DEFIncrease] = 5;

            denfVariables[SpellVariable.Handle.Talent_Strength_ATKIncrease] = 2;

            denfVariables[SpellVariable.Handle.Talent_FineTaste_BonusEffect] = 12;

            denfVariables[SpellVariable.Handle.Talent_FastTalker_CSPDIncrease] = 2;

            denfVariables[SpellVariable.Handle.Talent_SoulEater_EPPerHitEnemy] = 1;

            denfVariables[SpellVariable.Handle.Talent_Concentration_Increase] = 1;

            // Writing .15f without a leading zero is the same float as 0.15f.
            denfVariables[SpellVariable.Handle.Talent_Specialist_IncreaseInPCTPerSpellPoint] = .15f;

            denfVariables[SpellVariable.Handle.Talent_WandMaster_DamageIncreaseInPCT] = 15;

            denfVariables[SpellVariable.Handle.Talent_KnowledgeIsPower_ConvertedMATKInPCT] = 5;
            
            denfVariables[SpellVariable.Handle.Talent_ComboStarter_ExtraCritChance] = 10;

            denfVariables[SpellVariable.Handle.Talent_ComboStarter_BuffDuration] = 2;

            denfVariables[SpellVariable.Handle.Talent_Riposte_DamageInPCTOfATK] = 25;

            denfVariables[SpellVariable.Handle.Talent_BloodThirst_ASPDIncrease] = 10;

            denfVariables[SpellVariable.Handle.Talent_BloodThirst_MoveSpeedIncrease] = 0.33f;

            denfVariables[SpellVariable.Handle.Talent_BloodThirst_BuffDurationInSeconds] = 3;

            denfVariables[SpellVariable.Handle.Talent_SuddenStrike_ASPDAndATKBonus] = 20;

            denfVariables[SpellVariable.Handle.Talent_SuddenStrike_SecondsToActivate] = 2;

            denfVariables[SpellVariable.Handle.Talent_GotYouCovered_ExtraTimeInSeconds] = 1;

            denfVariables[SpellVariable.Handle.Talent_Metabolism_EPRegenIncrease] = 4;

            denfVariables[SpellVariable.Handle.Talent_HealthInsurance_HealthOrbValueIncreaseInPCT] = 10;

            denfVariables[SpellVariable.Handle.Talent_LadyLuck_ChanceToDodgeInPCT] = 2;

            denfVariables[SpellVariable.Handle.Talent_UtilityFlow_CostDecreasePerSpellInPCT] = 5;

            denfVariables[SpellVariable.Handle.Talent_UtilityFlow_MaxStacks] = 3;

            denfVariables[SpellVariable.Handle.Talent_KineticEnergy_EPRegPerShieldHit] = 3;

            denfVariables[SpellVariable.Handle.Talent_EfficientCounter_CostReductonInPCT] = 15;

            denfVariables[SpellVariable.Handle.Talent_AmmoScavenger_AddedChanceInPCT] = 10;

            denfVariables[SpellVariable.Handle.Talent_QuickShot_FiringSpeedIncreaseInPCT] = 20;

            denfVariables[SpellVariable.Handle.Talent_Alchemist_FasterPotionRechargeInPCT] = 5;

            denfVariables[SpellVariable.Handle.Talent_SteadyDefense_BaseDefRequirement] = 50;
            
            denfVariables[SpellVariable.Handle.Talent_SteadyDefense_LowerDefRequirementPerLevel] = 10;

            denfVariables[SpellVariable.Handle.Talent_QuickReflexes_ProlongPercentPL] = 20;

            denfVariables[SpellVariable.Handle.Talent_ShieldBearer_SpeedPenaltyReductionPL] = 10;

            denfVariables[SpellVariable.Handle.Talent_Multitasking_SpeedPenaltyReductionPL] = 8;

            denfVariables[SpellVariable.Handle.Talent_Adaptable_ATKandMATKIncreasePL] = 1;

            denfVariables[SpellVariable.Handle.Talent_Tenacious_HealthIncreasePercentPL] = 2;

            denfVariables[SpellVariable.Handle.Talent_LastStand_HPPercentThreshold] = 20;

            denfVariables[SpellVariable.Handle.Talent_LastStand_DEFIncreasePercentPL] = 20;

            denfVariables[SpellVariable.Handle.Talent_Surgeon_CritChanceIncreasePercentPL] = 3;

            denfVariables[SpellVariable.Handle.Talent_Brutality_CritDamageIncreasePercentPL] = 10;

            denfVariables[SpellVariable.Handle.Talent_Endurance_MaxEPIncreasePL] = 3;


/////////////////////////////////SPELLS///////////////////////////////////

            denfVariables[SpellVariable.Handle.Spells_DamageMultiplierForPvP] = 0.1f;

            // The spell block begins with fractional ArPen values. GetInt reads every one of them
            // as 0, so Get is the only way to get them.
            denfVariables[SpellVariable.Handle.Spells_StandardArPen_Level2] = 0.05f;

            denfVariables[SpellVariable.Handle.Spells_StandardArPen_Level3] = 0.2f;

            denfVariables[SpellVariable.Handle.Spells_StandardArPen_Level4] = 0.3f;

            // Whole EP costs like 30 are stored exactly as floats and round-trip through GetInt
            // unchanged.
            denfVariables[SpellVariable.Handle.Spells_ChainLightning_EPL1] = 30;

            denfVariables[SpellVariable.Handle.Spells_ChainLightning_EPL2] = 35;

            denfVariables[SpellVariable.Handle.Spells_ChainLightning_EPL3] = 40;

            denfVariables[SpellVariable.Handle.Spells_ChainLightning_EPL4] = 50;

            denfVariables[SpellVariable.Handle.Spells_ChainLightning_BouncesL1] = 3;

            denfVariables[SpellVariable.Handle.Spells_ChainLightning_BouncesL2] = 4;

            denfVariables[SpellVariable.Handle.Spells_ChainLightning_BouncesL3] = 5;

            denfVariables[SpellVariable.Handle.Spells_ChainLightning_BouncesL4] = 10;

            denfVariables[SpellVariable.Handle.Spells_ChainLightning_MaxInstancesL4] = 1;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_EPL1] = 30;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_EPL2] = 35;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_EPL3] = 40;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_EPL4] = 50;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_TimeUntilHitsReset] = 4;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_TimeUntilSpellPowerDownStart] = 7;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_TimeBetweenSpellPowerDownAfterStart] = 3;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_HitsToChargeUp] = 2;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MaxChargeUps] = 3;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL1] = 4;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL2] = 6;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL3] = 8;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_SummonedOrbsL4] = 10;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL1] = 4;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL2] = 6;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL3] = 8;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MaxOrbsL4] = 10;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL1] = 130;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL2] = 140;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL3] = 200;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MATKBasePercentL4] = 230;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL1] = 150;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL2] = 160;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL3] = 230;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MATKMaxPercentL4] = 260;

            // Cooldowns written as 1.0f store the same value as 1 would. The .0 only marks the
            // number as a fraction-capable float in the source.
            denfVariables[SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL1] = 1.2f;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL2] = 1.0f;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL3] = 0.8f;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_BaseCooldownL4] = 0.7f;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MinCooldownL1] = 1.0f;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MinCooldownL2] = 0.8f;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MinCooldownL3] = 0.45f;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_MinCooldownL4] = 0.3f;

            // These zeros are stored values, so Get returns 0 rather than the fallback.
            denfVariables[SpellVariable.Handle.Spells_StaticTouch_StunChanceL3] = 0;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_StunChanceL4] = 0;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_StunDurationL3] = 1.5f;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_StunDurationL4] = 2;

            denfVariables[SpellVariable.Handle.Spells_StaticTouch_BallsPerPG] = 2;

            denfVariables[SpellVariable.Handle.Spells_FireBall_EPL1] = 15;

            denfVariables[SpellVariable.Handle.Spells_FireBall_EPL2] = 20;

            denfVariables[SpellVariable.Handle.Spells_FireBall_EPL3] = 25;

            denfVariables[SpellVariable.Handle.Spells_FireBall_EPL4] = 30;

            denfVariables[SpellVariable.Handle.Spells_Meteor_EPL1] = 30;

            denfVariables[SpellVariable.Handle.Spells_Meteor_EPL2] = 35;

            denfVariables[SpellVariable.Handle.Spells_Meteor_EPL3] = 45;

            denfVariables[SpellVariable.Handle.Spells_Meteor_EPL4] = 55;

            denfVariables[SpellVariable.Handle.Spells_Meteor_MoltenGroundDurationL4] = 5;

            denfVariables[SpellVariable.Handle.Spells_FlameThrower_EPL1] = 25;

            denfVariables[SpellVariable.Handle.Spells_FlameThrower_EPL2] = 30;

            denfVariables[SpellVariable.Handle.Spells_FlameThrower_EPL3] = 40;

            denfVariables[SpellVariable.Handle.Spells_FlameThrower_EPL4] = 50;

            denfVariables[SpellVariable.Handle.Spells_FlameThrower_BaseDurationL1] = 0.8f;

            denfVariables[SpellVariable.Handle.Spells_FlameThrower_BaseDurationL2] = 1.1f;

            denfVariables[SpellVariable.Handle.Spells_FlameThrower_BaseDurationL3] = 1.5f;

            denfVariables[SpellVariable.Handle.Spells_FlameThrower_BaseDurationL4] = 2;

            // At 0.06, this is one of the smallest stored values, and GetInt would return 0.
            denfVariables[SpellVariable.Handle.Spells_FlameThrower_AdditionalDuration] = 0.06f;

            denfVariables[SpellVariable.Handle.Spells_FlameThrower_ContinuousCost] = 20;

            denfVariables[SpellVariable.Handle.Spells_FlameThrower_ContinuousDuration] = 1;

            denfVariables[SpellVariable.Handle.Spells_Ice_FreezeCriticalHitIncreaseInPCT] = 50;

            denfVariables[SpellVariable.Handle.Spells_Ice_FreezeDurationModifier_VersusElites] = 0.75f;

            denfVariables[SpellVariable.Handle.Spells_Ice_FreezeDurationModifier_VersusBosses] = 0.5f;

            // Written as 2f, this stores exactly 2. GetInt and Get agree for it.
            denfVariables[SpellVariable.Handle.Spells_Ice_FreezeProbabilityModifierWhenChilled] = 2f;

            denfVariables[SpellVariable.Handle.Spells_Ice_FreezeProbabilityModifierForConsecutiveFreezes] = 0.8f;

            denfVariables[SpellVariable.Handle.Spells_Ice_FreezeReducedProbabilityAfterEnemyReleaseInSeconds] = 14;

            denfVariables[SpellVariable.Handle.Spells_IceSpikes_EPL1] = 20;

            denfVariables[SpellVariable.Handle.Spells_IceSpikes_EPL2] = 25;

            denfVariables[SpellVariable.Handle.Spells_IceSpikes_EPL3] = 35;

            denfVariables[SpellVariable.Handle.Spells_IceSpikes_EPL4] = 45;

            denfVariables[SpellVariable.Handle.Spells_IceSpikes_FreezeChanceBase] = 0.15f;

            denfVariables[SpellVariable.Handle.Spells_IceSpikes_FreezeChanceBronze] = 0.2f;

            denfVariables[SpellVariable.Handle.Spells_IceSpikes_FreezeChanceSilver] = 0.35f;

            denfVariables[SpellVariable.Handle.Spells_IceSpikes_FreezeChanceGold] = 0.5f;

            denfVariables[SpellVariable.Handle.Spells_IceSpikes_FreezeDurationBase] = 3;

            denfVariables[SpellVariable.Handle.Spells_IceSpikes_FreezeDurationSilver] = 4;

            denfVariables[SpellVariable.Handle.Spells_IceSpikes_FreezeDurationGold] = 5;

            denfVariables[SpellVariable.Handle.Spells_IceNova_EPL1] = 25;

            denfVariables[SpellVariable.Handle.Spells_IceNova_EPL2] = 30;

            denfVariables[SpellVariable.Handle.Spells_IceNova_EPL3] = 40;

            denfVariables[SpellVariable.Handle.Spells_IceNova_EPL4] = 50;

            denfVariables[SpellVariable.Handle.Spells_IceNova_FreezeChanceBase] = 0.15f;

            denfVariables[SpellVariable.Handle.Spells_IceNova_FreezeChanceBronze] = 0.2f;

            denfVariables[SpellVariable.Handle.Spells_IceNova_FreezeChanceSilver] = 0.35f;

            denfVariables[SpellVariable.Handle.Spells_IceNova_FreezeChanceGold] = 0.4f;

            denfVariables[SpellVariable.Handle.Spells_IceNova_FreezeDurationBase] = 3;

            denfVariables[SpellVariable.Handle.Spells_IceNova_FreezeDurationSilver] = 4;

            denfVariables[SpellVariable.Handle.Spells_IceNova_FreezeDurationGold] = 5;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_EPL1] = 35;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_EPL2] = 40;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_EPL3] = 50;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_EPL4] = 60;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_FrenzyASPD] = 200;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_FrenzyCooldown] = 8;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_FrenzyDuration] = 3;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_GuardMaxDamageReduction] = 90;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_GuardNoAttackDuration] = 1;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_GuardReductionDuration] = 3;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_GuardCooldown] = 10;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_SmashCooldown] = 10;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyFromDeath_Automatic] = 25;

            // At 2.5, this value reads as 2 through GetInt.
            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyFromDeath_Assisted] = 2.5f;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyInDefensiveStance] = 10;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_TimeToHealFullyOutOfCombat] = 5;

            denfVariables[SpellVariable.Handle.Spells_FrostyFriend_CSPDConvertedToASPDInPCT] = 25;

            denfVariables[SpellVariable.Handle.Spells_CloudStrike_EPL1] = 15;

            denfVariables[SpellVariable.Handle.Spells_CloudStrike_EPL2] = 20;

            denfVariables[SpellVariable.Handle.Spells_CloudStrike_EPL3] = 35;

            denfVariables[SpellVariable.Handle.Spells_CloudStrike_EPL4] = 50;

            denfVariables[SpellVariable.Handle.Spells_CloudStrike_CSPDConvertedToASPDInPCT] = 25;

            denfVariables[SpellVariable.Handle.Spells_EarthSpike_EPL1] = 20;

            denfVariables[SpellVariable.Handle.Spells_EarthSpike_EPL2] = 25;

            denfVariables[SpellVariable.Handle.Spells_EarthSpike_EPL3] = 30;

            denfVariables[SpellVariable.Handle.Spells_EarthSpike_EPL4] = 40;

            denfVariables[SpellVariable.Handle.Spells_EarthSpike_StunChanceL4] = 0.75f;

            denfVariables[SpellVariable.Handle.Spells_EarthSpike_StunDurationSecondsL4] = 4;

            denfVariables[SpellVariable.Handle.Spells_InsectSwarm_EPL1] = 30;

            denfVariables[SpellVariable.Handle.Spells_InsectSwarm_EPL2] = 35;

            denfVariables[SpellVariable.Handle.Spells_InsectSwarm_EPL3] = 40;

            denfVariables[SpellVariable.Handle.Spells_InsectSwarm_EPL4] = 50;

            denfVariables[SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL1] = 4;

            denfVariables[SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL2] = 5;

            denfVariables[SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL3] = 8;

            denfVariables[SpellVariable.Handle.Spells_InsectSwarm_BaseDurationL4] = 9;

            denfVariables[SpellVariable.Handle.Spells_InsectSwarm_AdditionalDuration] = 0.2f;

            denfVariables[SpellVariable.Handle.Spells_SummonPlant_EPL1] = 25;

            denfVariables[SpellVariable.Handle.Spells_SummonPlant_EPL2] = 30;

            denfVariables[SpellVariable.Handle.Spells_SummonPlant_EPL3] = 35;

            denfVariables[SpellVariable.Handle.Spells_SummonPlant_EPL4] = 50;

            denfVariables[SpellVariable.Handle.Spells_SummonPlant_EPL4Recast] = 20;

            denfVariables[SpellVariable.Handle.Spells_SummonPlant_LeaderLifeProlongWholePct] = 10;

            denfVariables[SpellVariable.Handle.Spells_SummonPlant_LeaderASPDIncrease] = 20;

            denfVariables[SpellVariable.Handle.Spells_SummonPlant_LeaderEffectRadius] = 60;

            denfVariables[SpellVariable.Handle.Spells_SummonPlant_CSPDConvertedToASPDInPCT] = 25;

            denfVariables[SpellVariable.Handle.Spells_SummonPlant_SilverChargeRange] = 110;

            denfVariables[SpellVariable.Handle.Spells_BladeFlurry_EPL1] = 20;

            denfVariables[SpellVariable.Handle.Spells_BladeFlurry_EPL2] = 25;

            denfVariables[SpellVariable.Handle.Spells_BladeFlurry_EPL3] = 35;

            denfVariables[SpellVariable.Handle.Spells_BladeFlurry_EPL4] = 45;

            denfVariables[SpellVariable.Handle.Spells_PiercingDash_EPL1] = 15;

            denfVariables[SpellVariable.Handle.Spells_PiercingDash_EPL2] = 20;

            denfVariables[SpellVariable.Handle.Spells_PiercingDash_EPL3] = 30;

            denfVariables[SpellVariable.Handle.Spells_PiercingDash_EPL4] = 40;

            denfVariables[SpellVariable.Handle.Spells_PiercingDash_PostBonusChargeDurationInSeconds] = 0.5f;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_EPL1] = 15;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_EPL2] = 20;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_EPL3] = 25;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_EPL4] = 30;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_DamageCloneOneBase] = 5;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_DamageCloneOneBronzeBoost] = 2;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_DamageCloneTwoBase] = 15;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_DamageBoostGold] = 10;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_DamagePerSkillLvl] = 0.5f;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_ProcApplyChanceBase] = 40;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_ProcApplyChancePerLvl] = 1;

            denfVariables[SpellVariable.Handle.Spells_ShadowClone_ProcApplyBoostGold] = 20;

            denfVariables[SpellVariable.Handle.Spells_SpiritSlash_EPL1] = 20;

            denfVariables[SpellVariable.Handle.Spells_SpiritSlash_EPL2] = 25;

            denfVariables[SpellVariable.Handle.Spells_SpiritSlash_EPL3] = 30;

            denfVariables[SpellVariable.Handle.Spells_SpiritSlash_EPL4] = 40;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrike_EPL1] = 15;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrike_EPL2] = 5;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrike_EPL3] = 20;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrike_EPL4] = 30;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL1] = 0f;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL2] = 0f;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL3] = 5f;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrikeCounter_EPL4] = 10f;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrike_MarkedDurationSeconds] = 4f;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrike_MarkedDamageAdditionWholePct] = 10f;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrike_StunChanceDefault] = 60;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrike_StunChanceMarked] = 100;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrike_StunDurationDefault] = 3;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrike_StunDurationMarked] = 4;

            denfVariables[SpellVariable.Handle.Spells_DodgingStrike_ChargeInheritanceDuration] = 1f;

            denfVariables[SpellVariable.Handle.Spells_HeroicSlam_EPL1] = 25;

            denfVariables[SpellVariable.Handle.Spells_HeroicSlam_EPL2] = 30;

            denfVariables[SpellVariable.Handle.Spells_HeroicSlam_EPL3] = 35;

            denfVariables[SpellVariable.Handle.Spells_HeroicSlam_EPL4] = 40;

            denfVariables[SpellVariable.Handle.Spells_Whirlslash_EPL1] = 30;

            denfVariables[SpellVariable.Handle.Spells_Whirlslash_EPL2] = 35;

            denfVariables[SpellVariable.Handle.Spells_Whirlslash_EPL3] = 40;

            denfVariables[SpellVariable.Handle.Spells_Whirlslash_EPL4] = 45;

            denfVariables[SpellVariable.Handle.Spells_Whirlslash_ExtraSpinsAtGoldCharge] = 3;

            denfVariables[SpellVariable.Handle.Spells_TitansThrow_EPL1] = 30;

            denfVariables[SpellVariable.Handle.Spells_TitansThrow_EPL2] = 35;

            denfVariables[SpellVariable.Handle.Spells_TitansThrow_EPL3] = 40;

            denfVariables[SpellVariable.Handle.Spells_TitansThrow_EPL4] = 55;

            // This stored 0 is separate from EPRefundAtPickupInPCT, which is set a few lines
            // below.
            denfVariables[SpellVariable.Handle.Spells_TitansThrow_EPReturn] = 0;

            denfVariables[SpellVariable.Handle.Spells_TitansThrow_BronzeReturnTimeInSeconds] = 0.5f;

            denfVariables[SpellVariable.Handle.Spells_TitansThrow_SilverReturnTimeInSeconds] = 0.15f;

            denfVariables[SpellVariable.Handle.Spells_TitansThrow_EPRefundAtPickupInPCT] = 50;

            denfVariables[SpellVariable.Handle.Spells_Smash_EPL1] = 20;

            denfVariables[SpellVariable.Handle.Spells_Smash_EPL2] = 22;

            denfVariables[SpellVariable.Handle.Spells_Smash_EPL3] = 25;

            denfVariables[SpellVariable.Handle.Spells_Smash_EPL4] = 30;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_EPDepletionPerSecond] = 10;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_DamageBoostL1] = 25;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL1] = 15;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL2] = 10;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL3] = 10;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_DamageResistanceDebuffL4] = 30;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_EPRecoveryPerHitL1] = 10;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_EPRecoveryPerHitL2] = 12;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL1] = 4;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL1] = 7;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL3] = 4;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL3] = 10;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_BonusCritPerHitL3] = 2;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_BonusASPDPerHitL4] = 5;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_BonusMaxStacksL4] = 10;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_BonusCritPerHitL4] = 3;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_EPRecoveryPerHitL4] = 14;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_DamageBoostL4] = 35;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_BonusStackDurationInSeconds] = 3;

            denfVariables[SpellVariable.Handle.Spells_BerserkMode_BonusStackDecayRateInSeconds] = 1;

            // A stored 0, not a missing key, so Get returns 0 here.
            denfVariables[SpellVariable.Handle.Spells_BerserkMode_BonusStackGainCooldownInSeconds] = 0;

            denfVariables[SpellVariable.Handle.Spells_Stun_StunReducedProbabilityAfterEnemyReleaseInSeconds] = 10f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BlinkBaseEPCost] = 30f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BlinkBaseEPCostReductionPerLevel] = 10f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BlinkEPIncreasePerCast] = 20f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BlinkEPIncreaseDebuffDurationInSeconds] = 3f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BlinkStartRange] = 75f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BlinkMaxRange] = 120f;

            // Both blink cooldown values are stored as 0 and 0, so nothing read from them adds a
            // cooldown.
            denfVariables[SpellVariable.Handle.Spells_Utility_BlinkBaseCooldownInSeconds] = 0f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BlinkCooldownReductionInSecondsPerLevel] = 0;

            denfVariables[SpellVariable.Handle.Spells_Utility_FocusBaseEPRegMultiplier] = .6f;

            denfVariables[SpellVariable.Handle.Spells_Utility_FocusEPRegMultiplierPerLevel] = 0.1f;

            denfVariables[SpellVariable.Handle.Spells_Utility_FocusEPRegMultiplierAtFullChannel] = 2;

            denfVariables[SpellVariable.Handle.Spells_Utility_FocusFullChannelTimeInSeconds] = 2;

            denfVariables[SpellVariable.Handle.Spells_Utility_FocusSigilEPReductionInPCT] = 50;

            denfVariables[SpellVariable.Handle.Spells_Utility_BarrierAbsorbMAXHPPCTPerLevel] = 0.075f;

            // Set after its per-level partner, 0.075, though it is declared first. The order of
            // lines in Init does not matter because each key is distinct.
            denfVariables[SpellVariable.Handle.Spells_Utility_BarrierBaseAbsorbMaxHPPCT] = 0.025f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BarrierCooldownInSeconds] = 15f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BarrierDurationInSeconds] = 20f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BarrierEPCost] = 30f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BarrierMaxBreakingPowerBeforeBreak] = 2;

            denfVariables[SpellVariable.Handle.Spells_Utility_BarrierMaxTimesHitBeforeBreak] = 5f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BarrierFramesWithPerfectGuardEffect] = 12f;

            denfVariables[SpellVariable.Handle.Spells_Utility_DeathMarkEPCost] = 35;

            denfVariables[SpellVariable.Handle.Spells_Utility_DeathMarkDurationInSeconds] = 3.5f;

            denfVariables[SpellVariable.Handle.Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTPerLevel] = 5f;

            denfVariables[SpellVariable.Handle.Spells_Utility_DeathMarkDamageAbsorbedIntoMarkInPCTBase] = 35f;

            denfVariables[SpellVariable.Handle.Spells_Utility_DeathMarkDamageModifierIfExecution_InPCT] = 150;

            denfVariables[SpellVariable.Handle.Spells_Utility_DeathMarkDamageModifierIfExecutionOfBoss_InPCT] = 200;

            denfVariables[SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTBase] = 300f;

            // This per-level value is stored as 0f, so it adds nothing at any level.
            denfVariables[SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTPerLevel] = 0f;

            denfVariables[SpellVariable.Handle.Spells_Utility_DeathMarkMaxRange] = 200f;

            denfVariables[SpellVariable.Handle.Spells_Utility_DeathMarkMaxTimeBeforeCountStartsInSeconds] = 2f;

            denfVariables[SpellVariable.Handle.Spells_Utility_StasisEPCost] = 40;

            denfVariables[SpellVariable.Handle.Spells_Utility_StasisBaseDurationInSeconds] = 2;

            denfVariables[SpellVariable.Handle.Spells_Utility_StasisPerLevelDurationInSeconds] = 1;

            denfVariables[SpellVariable.Handle.Spells_Utility_StasisDurationModifier_VersusElites] = 0.5f;

            denfVariables[SpellVariable.Handle.Spells_Utility_StasisDurationModifier_VersusBosses] = 0.2f;


            // Taunt values begin after a double blank line. Spacing has no effect on the stored
            // values.
            denfVariables[SpellVariable.Handle.Spells_Utility_Taunt_EPCost] = 25f;

            denfVariables[SpellVariable.Handle.Spells_Utility_Taunt_BaseDurationInSeconds] = 4;

            denfVariables[SpellVariable.Handle.Spells_Utility_Taunt_PerLevelDurationInSeconds] = 1;

            denfVariables[SpellVariable.Handle.Spells_Utility_Taunt_EffectRange] = 120f;

            denfVariables[SpellVariable.Handle.Spells_Utility_Taunt_LeashRange] = 150f;

            denfVariables[SpellVariable.Handle.Spells_Utility_Taunt_BaseMaxTargets] = 1f;

            denfVariables[SpellVariable.Handle.Spells_Utility_Taunt_PerLevelMaxTargets] = 1f;

            denfVariables[SpellVariable.Handle.Spells_Utility_Taunt_EffectRadius] = 1;

            denfVariables[SpellVariable.Handle.Spells_Utility_Taunt_DamageIncreaseOnEnemyInPCT] = 25;

            denfVariables[SpellVariable.Handle.Spells_Utility_Taunt_DamageIncreaseOnPlayerInPCT] = 50;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffATK_EPCost] = 30;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffATK_DurationInSeconds] = 15;

            // The halves in 12.5 and 2.5 are lost if these are read through GetInt.
            denfVariables[SpellVariable.Handle.Spells_Utility_BuffATK_BaseBuffInPct] = 12.5f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffATK_PerLevelBuffInPct] = 2.5f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffDEF_EPCost] = 30;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffDEF_DurationInSeconds] = 15;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffDEF_DEFBaseBuffInPct] = 16;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffDEF_DEFPerLevelBuffInPct] = 4;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffDEF_SREGBaseBuffInPct] = 25;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffDEF_SREGPerLevelBuffInPct] = 25;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffDEF_EPREGBaseBuffInPct] = 7.5f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffDEF_EPREGPerLevelBuffInPct] = 2.5f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffSPD_EPCost] = 20;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffSPD_DurationInSeconds] = 15;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffSPD_BaseBuffInPct] = 7.5f;

            denfVariables[SpellVariable.Handle.Spells_Utility_BuffSPD_PerLevelBuffInPct] = 2.5f;

            denfVariables[SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard] = 9f;

        ////////////////////////////////PLAYERSTATS/////////////////////////////////////

            denfVariables[SpellVariable.Handle.PlayerStats_1HMeleeATKDamageRatio] = 0.77f;

            // Written as 1f, this value is exact. Its one-handed partner, 0.77, is not a whole
            // number.
            denfVariables[SpellVariable.Handle.PlayerStats_2HMeleeATKDamageRatio] = 1f;

            denfVariables[SpellVariable.Handle.PlayerStats_1HWandMATKDamageRatio] = 0.4f;

            denfVariables[SpellVariable.Handle.PlayerStats_2HWandMATKDamageRatio] = 0.4f;

            /////////////////////////////////EQUIPMENT///////////////////////////////////

            denfVariables[SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier] = 2f;

            denfVariables[SpellVariable.Handle.Equipment_WintersGuard_FreezeChance] = 0.4f;

            denfVariables[SpellVariable.Handle.Equipment_WintersGuard_SlowGrade] = 0.8f;

            denfVariables[SpellVariable.Handle.Equipment_IcePendant_StrongerIceSpells] = 0.1f;

            denfVariables[SpellVariable.Handle.Equipment_GiantIcicle_SlowChance] = 20f;

            // This value is in frames, unlike the seconds used by neighbouring equipment handles.
            denfVariables[SpellVariable.Handle.Equipment_LightningGlove_CooldownInFrames] = 60f;

            denfVariables[SpellVariable.Handle.Equipment_LightningGlove_MATKRatio] = 0.2f;

            denfVariables[SpellVariable.Handle.Equipment_AngelsThirst_ATKPerCard] = 3f;

            denfVariables[SpellVariable.Handle.Equipment_BladeOfEchoes_MinimumTimeBeforeSpawnInSeconds] = 1.5f;

            denfVariables[SpellVariable.Handle.Equipment_BladeOfEchoes_MaximumTimeBeforeSpawnInSeconds] = 3;

            denfVariables[SpellVariable.Handle.Equipment_BladeOfEchoes_CooldownBeforeNextInSeconds] = 4;

            denfVariables[SpellVariable.Handle.Equipment_Bow_BaseCooldown] = 12;

            denfVariables[SpellVariable.Handle.Equipment_Bow_StretchTime] = 15;

            denfVariables[SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel2] = 1500;

            denfVariables[SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel3] = 5000;

            denfVariables[SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel4] = 15000;

            denfVariables[SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel5] = 50000;

            // At 300000, this is the largest equipment value. It stays well within the range where
            // float holds whole numbers exactly.
            denfVariables[SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel6] = 300000;

            denfVariables[SpellVariable.Handle.Equipment_RollerBlades_FasterChargeMovementInPCT] = 10;

            denfVariables[SpellVariable.Handle.Equipment_SailorHat_FasterChargeMovementInPCT] = 10;

            denfVariables[SpellVariable.Handle.Equipment_CameraLens_CritIncreaseDurationInSeconds] = 5;

            denfVariables[SpellVariable.Handle.Equipment_CameraLens_CritIncreaseBoost] = 20;

            // The only fractional duration among the MagicBattery values is this 1.8. Its two
            // multipliers are also fractions.
            denfVariables[SpellVariable.Handle.Equipment_MagicBattery_EPRegDurationInSeconds] = 1.8f;

            denfVariables[SpellVariable.Handle.Equipment_MagicBattery_EPRegDurationMultiplierForHalfDots] = 0.4f;

            denfVariables[SpellVariable.Handle.Equipment_MagicBattery_EPRegDurationMultiplierForFullDots] = 0.2f;

            denfVariables[SpellVariable.Handle.Equipment_MagicBattery_EPRegBoost] = 85;

            denfVariables[SpellVariable.Handle.Equipment_CameraShield_StunDurationInSeconds] = 0.75f;

            denfVariables[SpellVariable.Handle.Equipment_Pan_PotionRechargeReductionInPCT] = 10;

            denfVariables[SpellVariable.Handle.Equipment_GoldenEarrings_GoldDropIncreaseInPCT] = 30;

            denfVariables[SpellVariable.Handle.Equipment_Bones_PCTOfATKAndMATK] = 50;

            denfVariables[SpellVariable.Handle.Equipment_EmptyBottle_PotionRechargeReductionInPCT] = 20;

            denfVariables[SpellVariable.Handle.Equipment_SmashLight_BurnChance] = 0.5f;

            denfVariables[SpellVariable.Handle.Equipment_BloodthirstShoes_HPDrainDurationInSeconds] = 3;

            denfVariables[SpellVariable.Handle.Equipment_KobesTag_SummonBlockCostReductionInPCT] = 15;

            denfVariables[SpellVariable.Handle.Equipment_MysteryCube_ChancePerProcInPCT] = 15;

            denfVariables[SpellVariable.Handle.Equipment_MushroomSlippers_EpRegBoost] = 75;

            denfVariables[SpellVariable.Handle.Equipment_ThornMane_DistanceToTravelForSpike] = 14;

            denfVariables[SpellVariable.Handle.Equipment_CogShield_EpRegOnRegularGuard] = 10;

            denfVariables[SpellVariable.Handle.Equipment_CogShield_EpRegOnPerfectGuard] = 20;

            denfVariables[SpellVariable.Handle.Equipment_CogShield_DiminishedGainDurationInSeconds] = 1.5f;

            denfVariables[SpellVariable.Handle.Equipment_ShieldOfDawn_SpinSpeedMutliplierAfterRegularGuard] = 1.5f;

            denfVariables[SpellVariable.Handle.Equipment_ShieldOfDawn_SpinSpeedMutliplierAfterPerfectGuard] = 2.5f;

            denfVariables[SpellVariable.Handle.Equipment_ShieldOfDawn_RemainDurationSecondsAfterRegularGuard] = 2;

            denfVariables[SpellVariable.Handle.Equipment_ShieldOfDawn_RemainDurationSecondsAfterPerfectGuard] = 5;

            denfVariables[SpellVariable.Handle.Equipment_PlantBlade_DropChanceMultiplier] = 5;

//////////////////////////////////CARDS////////////////////////////////////////

            denfVariables[SpellVariable.Handle.Card_Yeti_ChillChance] = 3;

            // Card values begin here. Most are whole numbers, so GetInt reads them unchanged.
            denfVariables[SpellVariable.Handle.Card_Scoundrel_ProjectileDamageReduction] = 5;

            denfVariables[SpellVariable.Handle.Card_Rogue_CoinDropChance] = 5;

            denfVariables[SpellVariable.Handle.Card_BlueSlime_FreezeAndChillProlongedDuration] = 15;

            denfVariables[SpellVariable.Handle.Card_Present_GiftBoxDropChance] = 1;

            denfVariables[SpellVariable.Handle.Card_Gift_StoreDiscount] = 5;

            denfVariables[SpellVariable.Handle.Card_SeasonKnights_ASPDBonus] = 3;

            denfVariables[SpellVariable.Handle.Card_SeasonKnights_ATKBonus] = 5;

            denfVariables[SpellVariable.Handle.Card_SeasonKnights_DEFBonus] = 4;

            denfVariables[SpellVariable.Handle.Card_SeasonMages_CSPDBonus] = 5;

            denfVariables[SpellVariable.Handle.Card_SeasonMages_EPBonus] = 5;

            denfVariables[SpellVariable.Handle.Card_SeasonMages_MATKBonus] = 5;

            denfVariables[SpellVariable.Handle.Card_Boar_ChargeMovementIncrease] = 15;

            denfVariables[SpellVariable.Handle.Card_Spinsect_DEFIncrease] = 5;

            denfVariables[SpellVariable.Handle.Card_ToxicTulip_DebuffDurationReduction] = 15;

            denfVariables[SpellVariable.Handle.Card_Shroomie_CritChanceWhenBlinded] = 25;

            denfVariables[SpellVariable.Handle.Card_Larvacid_ASPDIncreaseAmount] = 10;

            denfVariables[SpellVariable.Handle.Card_Larvacid_ASPDIncreaseDuration] = 6;

            denfVariables[SpellVariable.Handle.Card_Larvacid_HPThresholdPct] = 20;

            denfVariables[SpellVariable.Handle.Card_ThornWorm_ProcChancePct] = 40;

            denfVariables[SpellVariable.Handle.Card_ThornWorm_ATKandMATKRatio] = 0.2f;

            // The 0.15 stored here reads as 0 through GetInt.
            denfVariables[SpellVariable.Handle.Card_Echo_ArPen] = 0.15f;

            denfVariables[SpellVariable.Handle.Card_Moss_MaxEPBonus] = 5;

            denfVariables[SpellVariable.Handle.Card_Statue_DEFBonus] = 6;

            denfVariables[SpellVariable.Handle.Card_Monkey_FoodDropRateInPCT] = 50;

            denfVariables[SpellVariable.Handle.Card_Solem_ShieldBonusRechargeTimeInSeconds] = 20;

            denfVariables[SpellVariable.Handle.Card_OrangeSlime_ASPDIncreasePerStack] = 1;

            denfVariables[SpellVariable.Handle.Card_OrangeSlime_BuffDurationInSeconds] = 5;

            denfVariables[SpellVariable.Handle.Card_OrangeSlime_MaxStacks] = 10;

            denfVariables[SpellVariable.Handle.Card_SandRaven_SlowReductionInPCT] = 15;

            denfVariables[SpellVariable.Handle.Card_Veggies_PotionRechargeRateIncreaseInPCT] = 5;

            denfVariables[SpellVariable.Handle.Card_Crabby_DEFIncrease] = 10;

            denfVariables[SpellVariable.Handle.Card_SkeletonMage_EPRegIncreaseInPCT] = 20;

            denfVariables[SpellVariable.Handle.Card_SkeletonWarrior_BasicAttackDamageIncreaseInPCT] = 5;

            denfVariables[SpellVariable.Handle.Card_Hauntie_DodgeChance] = 2;

            denfVariables[SpellVariable.Handle.Card_RedSlime_SlowResistanceInPCT] = 30;

////////////////////////////////////PETS////////////////////////////////////////////

            denfVariables[SpellVariable.Handle.Pets_Bonuses_CritChancePerLevel] = 1;

            // Pet values are set in an order different from their declaration. This has no effect
            // on the result.
            denfVariables[SpellVariable.Handle.Pets_Bonuses_DamageBoostPerLevel] = 1;

            denfVariables[SpellVariable.Handle.Pets_Bonuses_EnergyBoostPerLevel] = 2;

            denfVariables[SpellVariable.Handle.Pets_Bonuses_HPBoostPerLevel] = 2;

            denfVariables[SpellVariable.Handle.Pets_Bonuses_SpeedPerLevel] = 2;

////////////////////////////////////ENEMY///////////////////////////////////////////

            denfVariables[SpellVariable.Handle.Enemy_MimicCoinChance_BOMBS] = 2;

            denfVariables[SpellVariable.Handle.Enemy_MimicCoinChance_SHOCKWAVE] = 6;

            denfVariables[SpellVariable.Handle.Enemy_MimicCoinChance_FIREv2] = 2;

            // FIRE is set to 0, a stored value distinct from the fallback.
            denfVariables[SpellVariable.Handle.Enemy_MimicCoinChance_FIRE] = 0;

            denfVariables[SpellVariable.Handle.Enemy_MimicCoinChance_SLOW] = 2;

            denfVariables[SpellVariable.Handle.Enemy_MimicCoinChance_REGULAR] = 6;

            denfVariables[SpellVariable.Handle.Enemy_Larva_ArcadeModeAcidDurationMultiplier] = 0.3f;

/////////////////////////////////////PERKS/////////////////////////////////

            denfVariables[SpellVariable.Handle.Perks_MaxArrows_AmountOfArrows] = 10;

            // The perk values are all whole numbers.
            denfVariables[SpellVariable.Handle.Perks_ArrowDrops_ChanceIncrease] = 30;

            denfVariables[SpellVariable.Handle.Perks_MaxHPFlat_HpAmount] = 25;

            denfVariables[SpellVariable.Handle.Perks_MaxHPPCT_PCTAmount] = 5;

            denfVariables[SpellVariable.Handle.Perks_TimeWarp_ProlongInPCT] = 15;

            denfVariables[SpellVariable.Handle.Perks_PetWhisperer_SpeedLoweredPCT] = 15;

//////////////////////////////////////MISC /////////////////////////////

            denfVariables[SpellVariable.Handle.Misc_IceCreamPrice] = 1000;

            // This 3000 is separate from the Arcadia PlayerHouse cost of 45000 set further down.
            denfVariables[SpellVariable.Handle.Misc_HousePrice] = 3000;

            denfVariables[SpellVariable.Handle.Misc_HouseNewRoomBaseLumberCost] = 75;

            denfVariables[SpellVariable.Handle.Misc_PortMonnaieTelepadPrice] = 250000;

            denfVariables[SpellVariable.Handle.Misc_TripFertilizerPrice] = 100000;

            denfVariables[SpellVariable.Handle.Misc_DesertRosePrice] = 50000;

            denfVariables[SpellVariable.Handle.Misc_CoinValue_SmallSilver] = 1;

            denfVariables[SpellVariable.Handle.Misc_CoinValue_BigSilver] = 5;

            denfVariables[SpellVariable.Handle.Misc_CoinValue_SmallGold] = 10;

            denfVariables[SpellVariable.Handle.Misc_CoinValue_BigGold] = 15;

            denfVariables[SpellVariable.Handle.Misc_BaseQuiverSize] = 15;

            denfVariables[SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Standard] = 60;

            denfVariables[SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_Shruboss] = 120;

            // PowerFlower's 150 is the longest of the three grow times.
            denfVariables[SpellVariable.Handle.Misc_HousingPotGrowTimeInMinutes_PowerFlower] = 150;

            denfVariables[SpellVariable.Handle.Misc_PotionHealth_HealthGainedFromPotionInPCT] = 15;

            denfVariables[SpellVariable.Handle.Misc_PotionHealth_HealthGainedFromPotionInPCT_ArcadeModeWithCatalyst] = 20;

            // At 35, the no-catalyst value is higher than the with-catalyst value of 20.
            denfVariables[SpellVariable.Handle.Misc_PotionHealth_HealthGainedFromPotionInPCT_ArcadeModeNoCatalyst] = 35;

            denfVariables[SpellVariable.Handle.Misc_PotionHealth_RechargeTime] = 26;

            denfVariables[SpellVariable.Handle.Misc_PotionDamage_BaseDuration] = 12;

            denfVariables[SpellVariable.Handle.Misc_PotionDamage_DMGIncreaseInPCT] = 15;

            denfVariables[SpellVariable.Handle.Misc_PotionDamage_RechargeTime] = 10;

            denfVariables[SpellVariable.Handle.Misc_PotionArrow_ArrowsGained] = 4;

            denfVariables[SpellVariable.Handle.Misc_PotionArrow_RechargeTime] = 10;

            denfVariables[SpellVariable.Handle.Misc_PotionWealth_GoldIncrease] = 60;

            denfVariables[SpellVariable.Handle.Misc_PotionWealth_BaseDuration] = 20;

            denfVariables[SpellVariable.Handle.Misc_PotionWealth_RechargeTime] = 15;

            denfVariables[SpellVariable.Handle.Misc_PotionLoot_ChanceIncrease] = 20;

            denfVariables[SpellVariable.Handle.Misc_PotionLoot_BaseDuration] = 20;

            denfVariables[SpellVariable.Handle.Misc_PotionLoot_RechargeTime] = 15;

            denfVariables[SpellVariable.Handle.Misc_PotionChicken_BaseDuration] = 5;

            denfVariables[SpellVariable.Handle.Misc_PotionChicken_RechargeTime] = 26;

            denfVariables[SpellVariable.Handle.Misc_PotionChicken_MovementSpeedBonusMultiplier] = 1;

            // The 1.25 here reads as 1 through GetInt, which would make it equal to the
            // non-fleeing multiplier.
            denfVariables[SpellVariable.Handle.Misc_PotionChicken_FleeingMovementSpeedBonusMultiplier] = 1.25f;

            denfVariables[SpellVariable.Handle.Misc_PotionCrit_Increase] = 20;

            denfVariables[SpellVariable.Handle.Misc_PotionCrit_BaseDuration] = 15;

            denfVariables[SpellVariable.Handle.Misc_PotionCrit_RechargeTime] = 10;

            denfVariables[SpellVariable.Handle.Misc_PotionSpeed_Increase] = 15;

            denfVariables[SpellVariable.Handle.Misc_PotionSpeed_BaseDuration] = 18;

            denfVariables[SpellVariable.Handle.Misc_PotionSpeed_RechargeTime] = 10;

            denfVariables[SpellVariable.Handle.Misc_PotionEnergy_EPGainedFromPotionInPCT] = 50;

            denfVariables[SpellVariable.Handle.Misc_PotionEnergy_RechargeTime] = 15;

            denfVariables[SpellVariable.Handle.Misc_PotionEnergy_RechargeTime_ArcadeMode] = 40;

            denfVariables[SpellVariable.Handle.Misc_PotionLightning_BaseDuration] = 15;

            denfVariables[SpellVariable.Handle.Misc_PotionLightning_RechargeTime] = 15;

            denfVariables[SpellVariable.Handle.Misc_PotionLightning_SparksToSpawn] = 4;

            denfVariables[SpellVariable.Handle.Misc_PotionLightning_SparksToSpawn_OnOtherPotion] = 2;

            denfVariables[SpellVariable.Handle.Misc_Potion_PCTRecoveredOutsideOfCombat] = 20;

            denfVariables[SpellVariable.Handle.Misc_Potion_CostToBuySecond] = 2000;

            denfVariables[SpellVariable.Handle.Misc_ProjectileShieldDamageMultiplier] = 0.7f;

            denfVariables[SpellVariable.Handle.Misc_AttackCooldownOnCancelExploitInFrames] = 12;

            denfVariables[SpellVariable.Handle.Misc_TannieCourseFastTime] = 20;

            // This is 0.333, not an exact third. Products drawn from it fall slightly short of a
            // third: 300 gives 99.9.
            denfVariables[SpellVariable.Handle.Misc_CriticalHPAsMultiplier] = 0.333f;

            denfVariables[SpellVariable.Handle.Misc_GildedFlasksPotionRecoveryIncreaseInPCT] = 25;

            denfVariables[SpellVariable.Handle.Misc_RequiredSlimeForAltar] = 50;

            denfVariables[SpellVariable.Handle.Misc_TransmuteCostPerPoint] = 5000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_PlayerHouse] = 45000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_Tavern] = 35000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_Well] = 20000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_Cinema] = 26000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_Alchemist] = 25000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_Aquarium] = 42000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_Bank] = 35000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_Arena] = 30000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_FaeTree] = 50000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_Park] = 35000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_Dojo] = 30000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_Statue] = 40000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_ClockTower] = 45000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_Farm] = 38000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_ClearTreesRight] = 25000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_ClearTreesBot] = 25000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaHouseCost_RepairBridge] = 25000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaEssenceValueBuy] = 750;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaEssenceValueSell] = 500;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaPetLureCost] = 2000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_AllowedPetsPerLevel] = 5;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_BaseCost] = 10000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_CostIncreasePerStep] = 2500;

            // The cap of 25000 is 10000 plus six steps of 2500.
            denfVariables[SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_MaxCost] = 25000;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_MaxAllowedPets] = 100;

            denfVariables[SpellVariable.Handle.Misc_Treat_Lood_IncreasedSpawnChanceInPCT] = 30;

            denfVariables[SpellVariable.Handle.Misc_Treat_Shop_CostReductionInPCT] = 30;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaBank_KeptGoldPerUpgradeLevelInPCT] = 25;

            denfVariables[SpellVariable.Handle.Misc_ArcadiaBank_CostForInsuranceUpgrade] = 100000;

            denfVariables[SpellVariable.Handle.Misc_Arcade_NormalModeChallengeTimerLeniencyInPCT] = 15;

            // This threshold is fractional and reads as 0 through GetInt.
            denfVariables[SpellVariable.Handle.Misc_Treat_AchievementDisabledThreshold] = 0.7f;

            denfVariables[SpellVariable.Handle.Misc_PetEggBaselineHatchTimeInMinutes] = 60;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_DragonEggCost] = 25000f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_CinemaHiScoreSaved] = 10f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_CinemaRecentSaved] = 10f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost01] = 1000f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost02] = 3000f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost03] = 5000f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_DurationInSeconds] = 120f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_ASPDIncrease] = 20f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_MSPDIncrease] = 1f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_EPRegIncrease] = 100f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_KnockbackResIncrease] = 7f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_ShieldRegIncrease] = 300f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_ShieldPerfectGuardWindowIncreaseInFrames] = 20f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_ShieldDamageReduction] = 0.5f;

            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_ATKIncrease] = 0.2f;

            // This 0.03 is stored as a fraction of max HP. A percent-style handle would hold 3
            // instead.
            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_BuffShrines_SRankHealOfMaxHP] = 0.03f;
            // Init stores 0.5 here, a fraction rather than a whole percent.
            denfVariables[SpellVariable.Handle.Misc_ArcadeMode_ShadierMerchantSaleDiscount] = 0.5f;
            // The roguelike health orb base is 0.1, a fraction.
            denfVariables[SpellVariable.Handle.Misc_HealthOrbHealingBase_Roguelike] = 0.1f;
            // The Treat increase of 0.05 is stored on the same fractional scale as the base above
            // it.
            denfVariables[SpellVariable.Handle.Misc_HealthOrbHealingFlatPCTIncrease_Treat] = 0.05f;

            ////////////////////////PINS/////////////////////////////////////

            denfVariables[SpellVariable.Handle.Pin_AutoSmashBallSpawn_NumberOfBalls] = 3;
            // The pin block lists its assignments without blank lines. Spacing has no effect on
            // the stored values.
            denfVariables[SpellVariable.Handle.Pin_IncreasedBasicAttackAfterSpell_DamageMultiplierInPCT] = 350;
            denfVariables[SpellVariable.Handle.Pin_MoreLoods_HealthIncreaseInPCT] = 70;
            denfVariables[SpellVariable.Handle.Pin_MoreLoods_ChanceIncreaseInPCT] = 100;
            denfVariables[SpellVariable.Handle.Pin_MoreMaxEPButNoNaturalRegen_MaxEPBoost] = 150;
            denfVariables[SpellVariable.Handle.Pin_FireTrail_BurnTrailSize] = 12;
            denfVariables[SpellVariable.Handle.Pin_FireTrail_BurnDamagePerSecond_HybridPCT] = 70;
            // A burn of 90 frames sits beside a ground fire of 3 seconds, two lines below.
            denfVariables[SpellVariable.Handle.Pin_FireTrail_BurnTimeDurationInFrames] = 90;
            denfVariables[SpellVariable.Handle.Pin_FireTrail_GroundFireDurationInSeconds] = 3;
            denfVariables[SpellVariable.Handle.Pin_OverCharge_DamageBonusOnMaxInPCT] = 70;
            denfVariables[SpellVariable.Handle.Pin_OverCharge_TimeToMaxInFrames] = 40;
            denfVariables[SpellVariable.Handle.Pin_LightningConduitOnCrit_CooldownInFrames] = 40;
            denfVariables[SpellVariable.Handle.Pin_EPOnCrit_CooldownInFrames] = 60;
            denfVariables[SpellVariable.Handle.Pin_EPOnCrit_RestoreAmount] = 10;
            denfVariables[SpellVariable.Handle.Pin_StrongerForAFloor_ATKMATKMultiplierInPCT] = 100;
            denfVariables[SpellVariable.Handle.Pin_StrongerForAFloor_DEFFlatBonus] = 50;
            denfVariables[SpellVariable.Handle.Pin_ArrowsOnPotionDrink_ArrowAmount] = 3;
            denfVariables[SpellVariable.Handle.Pin_FasterPotionRechargeRate_RechargeIncreaseInPCT] = 50;
            denfVariables[SpellVariable.Handle.Pin_CirclesIncreaseATKMATK_MultiplierAddPerCircleInPCT] = 15;
            denfVariables[SpellVariable.Handle.Pin_InstantGetCards_CardAmount] = 3;
            denfVariables[SpellVariable.Handle.Pin_DecoyChicken_ExplodeCountdownInSeconds] = 5;
            denfVariables[SpellVariable.Handle.Pin_StrongerWhenFocused_ATKMATKMultiplierIncreaseInPCT] = 20;
            denfVariables[SpellVariable.Handle.Pin_FasterWhenFocused_ASPDCSPDIncrease] = 25;
            denfVariables[SpellVariable.Handle.Pin_FreezeOnPotionDrink_Duration] = 5;
            denfVariables[SpellVariable.Handle.Pin_MaxHPIncreaseOnPerfectGuard_MaxHPIncrease] = 3;
            denfVariables[SpellVariable.Handle.Pin_CastSpiritSlashAfterXBasicAttacks_AttacksNeeded] = 5;
            denfVariables[SpellVariable.Handle.Pin_BasicAttacksAndWandProjectilesAddSpellCharges_PWRPerAttackInPCT] = 10;
            // The 200 stored here goes with a NumberOfAttacksBetween value of 4 on the next line.
            denfVariables[SpellVariable.Handle.Pin_IncreasedSkillDamageAfterFiveSkills_DMGIncreaseInPCT] = 200;
            denfVariables[SpellVariable.Handle.Pin_IncreasedSkillDamageAfterFiveSkills_NumberOfAttacksBetween] = 4;
            denfVariables[SpellVariable.Handle.Pin_WandProjectilesInRowCastsReapersBlade_NumberOfHits] = 4;
            denfVariables[SpellVariable.Handle.Pin_ShieldBreakCastsStasis_NumberOfEnemiesAffected] = 3;
            denfVariables[SpellVariable.Handle.Pin_GainMaxHPAndHeal_MaxHPGain] = 100;
            denfVariables[SpellVariable.Handle.Pin_BarrierAndStasisOnCriticalHP_EnemiesStasised] = 3;
            // This is the last assignment, and at 5000 it is the largest pin value. GetInt returns
            // it unchanged.
            denfVariables[SpellVariable.Handle.Pin_GainGoldPin_GoldAmount] = 5000;
        }
    }
}
