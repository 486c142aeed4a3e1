/*
 * Gives fixed 16-bit numbers to spell, skill, talent, hidden-penalty and enemy-attack kinds, and
 * builds description objects for some of those kinds. The numbers are grouped into blocks that
 * start at explicit base values. Inside a block each member counts up by one from the member above
 * it, so a member's number depends on every earlier member of its block. Several later members are
 * aliases that reuse an earlier member's number, and the member after such an alias is pinned
 * again with an explicit expression so the count carries on. GetSpellDescription takes a
 * SpellTypes value and returns a newly built SpellDescriptions object for each kind it has a case
 * for. It returns a NonImplementedDescription for NULL and its aliases, and null for any other
 * value.
 */
namespace SoG
{
    public partial class SpellCodex
    {
        /// <summary>
        /// Stored as ushort, so each value must lie from 0 to 65535; the largest here is
        /// _WinterElderIceTremor at 40236. A member without an initializer takes the previous value
        /// plus one, so inserting or removing a member shifts every later member of its block and
        /// changes the number of any kind already stored as a number. Members that share a value
        /// compare equal, and Enum.ToString on a shared value may give either name.
        /// </summary>
        public enum SpellTypes : ushort
        {
            /// <summary>
            /// Zero is the default of the enum, so an unset SpellTypes field reads as NULL, and
            /// GetSpellDescription gives it a NonImplementedDescription rather than null.
            /// </summary>
            NULL = 0,
            /// <summary>
            /// Counts up from 1: _Basic_HealthBoost is 1 and _Basic_CastSpeed is 6, and the three
            /// bow skills that follow are 7 to 9.
            /// </summary>
            _Basic_HealthBoost,
            _Basic_ManaBoost,
            _Basic_AttackDamage,
            _Basic_AttackSpeed,
            _Basic_MagicDamage,
            _Basic_CastSpeed,
            _Skill_Bow_ShootArrow,
            _Skill_Bow_SplittingArrow,
            _Skill_Bow_MachineBow,
            _Arrow,
            _BaseArrow,
            MachineBow,
            Skills_MachineBow,
            Archer_Spell,

            /// <summary>
            /// The basics and bow skills before this block run only from 1 to 14, so 85 more
            /// members fit before they would collide with the ice block.
            /// </summary>
            _Magic_Ice_IceSpikes = 100,
            /// <summary>
            /// Follows at 101; the ice block ends at _Unique_FrostySpecial = 106, leaving 107 to
            /// 199 free before the fire block.
            /// </summary>
            _Magic_Ice_IceNova,
            _Magic_Ice_FrostyFriend,
            _Magic_Ice_FreezeControlInstance,
            _Special_Ice,
            _Frost_Skill_FrostFlea,
            _Unique_FrostySpecial,
            /// <summary>
            /// Fire runs from 200 to 206 and ends at _Spells_MeteorBurnedGround. The magic bases
            /// step by a hundred, so a block can hold 100 members before it reaches the next base.
            /// </summary>
            _Magic_Fire_Fireball = 200,
            _Magic_Fire_Meteor,
            _Magic_Fire_Flamethrower,
            _Magic_Fire_BurnControlInstance,
            _Magic_Fire_Fireball_PhoenixTrail,
            _Magic_Fire_MeteorBurningGround,
            _Spells_MeteorBurnedGround,
            /// <summary>
            /// Earth runs from 300 to 306, ending with _Spells_EarthSpikeInstance.
            /// </summary>
            _Magic_Earth_EarthSpike = 300,
            _Magic_Earth_SummonPlant,
            _Magic_Earth_InsectSwarm,
            _Magic_Earth_SummonPlant_NutShot,
            _Magic_Earth_Plant,
            _Magic_Earth_SummonPlant_SeedShot,
            _Spells_EarthSpikeInstance,
            /// <summary>
            /// Wind has nine members, 400 to 408, so _TEMP_Cloud is 408.
            /// </summary>
            _Magic_Wind_SummonCloud = 400,
            _Magic_Wind_ChainLightning,
            _Magic_Wind_StaticTouch,
            _Magic_Wind_WindSlice,
            _Magic_Wind_StaticTouchProjectile,
            _Magic_Air_Arrow,
            _Magic_Wind_WindCloud,
            Cloud,
            _TEMP_Cloud,
            /// <summary>
            /// Support spells continue from the light block without a new base value. This block
            /// runs from 500 to 539, and a member inserted here shifts all of them.
            /// </summary>
            _Magic_Light_Heal = 500,
            _Magic_Light_Protect,
            _Magic_Support_Haste,
            _Magic_Support_Defensive3,
            _Magic_Support_Offensive1,
            _Magic_Support_Offensive2,
            _Magic_Support_Offensive3,
            _Magic_Support_BuffATK,
            _Magic_Support_BuffSPD,
            _Magic_Support_BuffDEF,
            _Magic_Support_Blink,
            _Magic_Support_Focus,
            _Magic_Support_Barrier,
            _Magic_Support_DeathMark,
            _Magic_Support_Stasis,
            _Magic_Support_Taunt,
            /// <summary>
            /// _Magic_OneHandProjectile_Basic is 516 and _Magic_TwoHandProjectile_Basic is 517;
            /// neither has a case in GetSpellDescription, so both get null there.
            /// </summary>
            _Magic_OneHandProjectile_Basic,
            _Magic_TwoHandProjectile_Basic,
            _Magic_White_Heal,
            _Magic_Light_HealRegen,
            _Magic_Support_Passive1,
            _Magic_Support_Passive2,
            _Magic_Support_Passive3,
            _Buff_Haste,
            _Buff_Fortify,
            _Buff_Empower,
            _Buff_SPD,
            _Tactics_3_BuffSPD,
            _Buff_DEF,
            Bluff_Spells_BuffDEF,
            _Utility_BuffATKsBuff,
            _Buff_Focus,
            _Buff_Blink,
            _Buff_Taunt,
            _GreyMistTaunt,
            _Utility_DeathMark,
            _Spells_SpecialCast_DeathMark,
            _Utility_Stasis,
            _Special_StasisBlade,
            SPECIAL_GENIE_STASIS,

            /// <summary>
            /// The magic blocks end at 539, so values up to 999 are free before this block.
            /// </summary>
            _Skill_TwoHanded_Overhead = 1000,
            /// <summary>
            /// The two-handed block runs from 1000 to 1011, ending with _Skill_Berserk, so values
            /// 1012 to 1199 stay free.
            /// </summary>
            _Skill_TwoHanded_Spin,
            _Skill_TwoHanded_Throw,
            _Skill_TwoHanded_Smash,
            _Skill_TwoHanded_BerserkMode,
            _Skill_TwoHanded_Smash_TravelInstance,
            _Spells_Overhead,
            _Skill_Toss,
            _Skill_Smash,
            _Spells_SmashInstance,
            _Spells_SmashTravel,
            _Skill_Berserk,

            /// <summary>
            /// Starts at 1200 rather than following 1011, so members added to the end of the
            /// two-handed block do not move these values.
            /// </summary>
            _Skill_OneHanded_Stinger = 1200,
            _Skill_OneHanded_MillionStabs,
            _Skill_OneHanded_SpiritSlash,
            _Skill_OneHanded_QuickCounter,      
            _Skill_OneHanded_ShadowClone,
            _Skill_OneHanded_StingerPostDamage,
            _Skill_OneHanded_StingerInstance,
            _Spells_StingerPostDamage,
            ShortSwing,
            _Skill_OneHanded_Shortswing,
            _Skills_SpiritSlash,
            _Skills_SpiritSlashInstance,
            _TestSpell2,
            _Skill_ShadowClone,
            /// <summary>
            /// The one-handed block runs from 1200 to 1213 and must stay below 1300.
            /// </summary>
            _Skill_CombatPassive1 = 1300,
            /// <summary>
            /// The three combat passives take 1300 to 1302, and GetSpellDescription gives each one
            /// its own Combat_Passive class.
            /// </summary>
            _Skill_CombatPassive2,
            _Skill_CombatPassive3,

            /// <summary>
            /// Talents run from 2000 to 2053, ending at _Talent_Sharpshooter_HeadShot; a talent
            /// added at the end takes 2054 and no other value moves.
            /// </summary>
            _Talent_QuickReflexes = 2000,
            _Talent_ShieldBearer,
            _Talent_Multitasking,
            _Talent_Adaptable,
            _Talent_Tenacious,
            _Talent_LastStand,
            _Talent_Surgeon,
            _Talent_Brutality,
            _Talent_Endurance,
            _Talent_FineTaste,
            _Talent_Strength,
            _Talent_Brawler,
            _Talent_SecondWind,
            _Talent_Wit,
            _Talent_BurningWeapon,
            _Talent_ChillyTouch,
            _Talent_StaticField,
            _Talent_Fencer,
            _Talent_LastBreath,
            /// <summary>
            /// _Talent_OBSOLETE1 still holds 2019; removing it would shift every talent after it
            /// down by one.
            /// </summary>
            _Talent_OBSOLETE1,
            _Talent_Intelligence,
            _Talent_ArcaneCharge,
            _Talent_Prismatic,
            _Talent_Battlemage,
            _Talent_Turtle,
            _Talent_LastSpark,
            _Talent_ArcaneCollar,
            _Talent_Backhander,
            _Talent_InsultToInjury,
            _Talent_Manaburn,
            _Talent_SnapCast,
            _Talent_CripplingBlast,
            _Talent_Magic_FastTalker,
            _Talent_Magic_SoulEater,
            _Talent_Magic_Concentration,
            _Talent_Magic_Specialist,
            _Talent_Magic_WandMaster,
            _Talent_Melee_BloodThirst,
            _Talent_Melee_Riposte,
            _Talent_Melee_ComboStarter,
            _Talent_Melee_KnowledgeIsPower,
            _Talent_Melee_SuddenStrike,
            _Talent_General_GotYouCovered,
            _Talent_General_Metabolism, 
            _Talent_General_HealthInsurance,
            _Talent_General_LadyLuck,
            _Talent_General_UtilityFlow,
            _Talent_General_KineticEnergy,
            _Talent_General_EfficientCounter,
            _Talent_General_AmmoScavenger,
            _Talent_General_QuickShot,
            _Talent_General_Alchemist,
            _Talent_General_SteadyDefense,
            /// <summary>
            /// At 2053 this is the only talent without a case in GetSpellDescription, so it gets
            /// null there.
            /// </summary>
            _Talent_Sharpshooter_HeadShot,

            /// <summary>
            /// Pinned to 2999 so the misc block after it starts at 3000, however many talents are
            /// added, as long as the talents stay below 2999.
            /// </summary>
            _Talent_Last = 2999,

            /// <summary>
            /// Takes 3000 as _Talent_Last + 1. The misc block runs from 3000 to 3025, and none of
            /// its members has a case in GetSpellDescription.
            /// </summary>
            _Misc_PotionBuffControl,
            _Misc_SolemShieldBeam,
            _Misc_PlayerCacuteProjectile,
            _Misc_BonesSummonProjectile,
            _Misc_BadgeShadowClone,
            _Misc_BadgeLightningConduit,
            _Misc_BadgeCritDMGOnBasicAttackHit,
            _Misc_BadgeASPDOnBasicAttackHit,
            _Misc_BadgeSpinningFan,
            _Misc_BadgeQuickBomb,
            _Misc_BadgeFireTrail,
            _Misc_BadgeCloud,
            _Misc_BadgeNova,
            _Misc_SunShieldSun,
            _Spells_SolemShieldBeam,
            _SolemShield_Beam,
            _Spells_BonesSummonProjectile,
            _GhostShip_BonesSpell,
            Necromancer_RaiseSkeleton,
            Badges_SpinningFan,
            BadgeLightning_Conduit,
            _Spell_SunShieldSun,
            _Artefact_Discharge,
            _Artefact_SpellArcherFrost,
            _Special_PlayerBasicVulcan,
            _Weapon_SmithsBoothBroadSword,

            /// <summary>
            /// The four hidden penalties are 4000 to 4003, and each one maps to its own
            /// Hidden_Remove description.
            /// </summary>
            _Hidden_MaxHPPenalty1 = 4000,
            _Hidden_MaxHPPenalty10,
            _Hidden_MaxEPPenalty1,
            _Hidden_MaxEPPenalty10,

            /// <summary>
            /// Pinned at 4999 like _Talent_Last. No member counts on from it, because the next
            /// member has its own base of 30000.
            /// </summary>
            _Hidden_Last = 4999,

            /// <summary>
            /// Runs from 30000 to 30006, ending with _Ridiculon_ButterflyPheromones.
            /// </summary>
            _Ridiculon_ButterflySwarm = 30000,
            _Ridiculon_SnowCharm,
            _Ridiculon_SpringFlowerCharm,
            _Ridiculon_GhostThingy,
            _Ridiculon_FaeTrinket,      
            _Ridiculon_SpiderTrinket,
            _Ridiculon_ButterflyPheromones,  
            /// <summary>
            /// An alias, not a new kind: it equals 30004, so a comparison against
            /// _Ridiculon_FaeCharm also matches _Ridiculon_FaeTrinket. It is the last member of its
            /// block, so no member after it is shifted.
            /// </summary>
            _Ridiculon_FaeCharm = _Ridiculon_FaeTrinket,

            /// <summary>
            /// Enemy skills start at 40000 and count on without another base through
            /// _WinterElderIceTremor at 40236, well below the 65535 limit of ushort.
            /// </summary>
            _EnemySkill_JackLantern_Flame = 40000,
            _EnemySkill_Halloweed_Root,
            _EnemySkill_BallSpark_HomingSpark,
            _EnemySkill_Pumpking_CrowSwarm,
            _EnemySkill_Crystal_ShieldProjectile,
            _EnemySkill_PGTest_GuardableProjectile,
            _EnemySkill_PGTest_RoguelikeGuardableProjectile,
            _EnemySkill_BulletHellKnockbackBullet,
            _EnemySkill_PhasemanRedBullet,
            _EnemySkill_PhasemanSpecial,
            _EnemySkill_PhasemanMegaBullet,
            _EnemySkill_GundamRocket,
            _EnemySkill_ArbitraryCircularDamage,
            _EnemySkill_OrbitBullet,
            _EnemySkill_OrbitBullet_Fat,
            _EnemySkill_DelayedHomingBullet,
            _EnemySkill_GundamMegaBullet,
            _EnemySkill_GundamMegaBullet_SpawnsHoming,
            _EnemySkill_ScoundrelSnowBall_Small,
            _EnemySkill_ScoundrelSnowBall_Big,
            _EnemySkill_SteamPipeSteam,
            _EnemySkill_Tornado,
            _EnemySkill_SummerElder_Root,
            _EnemySkill_LinearShockwave,
            _EnemySkill_SpinningShieldThing,
            _EnemySkill_AutumnMageProjectile,
            _EnemySkill_WinterMageProjectile,
            _EnemySkill_SummerMageProjectile,
            _EnemySkill_SummerHydraFire,
            _EnemySkill_WinterHydraFrost,
            _EnemySkill_AutumnHydraShot,
            _EnemySkill_AutumnHydraShot_Poison,
            _EnemySkill_AutumnHydraShot_Slowing,
            _EnemySkill_AutumnHydraShot_InstaBlind,
            _EnemySkill_WinterElder_IceSpike,
            _EnemySkill_WinterElder_Tremor,
            _EnemySkill_WinterElder_Wind,
            /// <summary>
            /// The four gas cloud kinds are 40037 (Blind), 40038 (Burn), 40039 (Poison) and 40040
            /// (Acid). Several later names are aliases of these, so a value such as 40038 can
            /// arrive under any of its names.
            /// </summary>
            _EnemySkill_GasCloud_Blind,
            _EnemySkill_GasCloud_Burn,
            _EnemySkill_GasCloud_Poison,
            _EnemySkill_GasCloud_Acid,
            _EnemySkill_QueenBee_Stinger,
            _EnemySkill_TeddyFreddy_Throw,
            _EnemySkill_BossFlower_StraightShotSeed,
            _EnemySkill_AcidControlInstance,
            _EnemySkill_TempleGuardian_MainOrbitFan,
            _EnemySkill_TempleGuardian_SideFan,
            _EnemySkill_TempleGuardian_LightspeedFan,
            _EnemySkill_TempleGuardian_HomingFan,
            _EnemySkill_TempleGuardian_BendingFan,
            _EnemySkill_MossClumpSporeAndVine,
            _EnemySkill_GiantWormOstkrok,
            _EnemySkill_GiantWormOstkrok_Recolor,
            _EnemySkill_GiantWormTail,
            _EnemySkill_GiantWormTail_Recolor,
            _EnemySkill_Statue_CrackAndExplode,
            _EnemySkill_ZhamlaTaiMing_MeteorRain,
            _EnemySkill_ZhamlaTaiMing_Meteor,
            _EnemySkill_ZhamlaTaiMing_MeteorBurnedGround,
            _EnemySkill_ZhamlaTaiMing_DelayedLightningBolt,
            _EnemySkill_ZhamlaTaiMing_SwordThrow,
            _EnemySkill_Mimic_Coin_Regular,
            /// <summary>
            /// _EnemySkill_Mimic_FireSpit is 40062. The blank lines around the next member leave no
            /// gaps, so _EnemySkill_Echo_CurseOfTheBlade is 40063 and _EnemySkill_CacuteProjectile
            /// is 40064.
            /// </summary>
            _EnemySkill_Mimic_FireSpit,


            _EnemySkill_Echo_CurseOfTheBlade,


            _EnemySkill_CacuteProjectile,
            _EnemySkill_BirdSwarm,
            _EnemySkill_HomingTwilightSpark,
            _EnemySkill_DashingTwilightMask,
            _EnemySkill_MarinoShadowDash,
            _EnemySkill_TwilightDeathSkull,
            _EnemySkill_TwilightMiniSkull,
            _EnemySkill_HauntieEctoplasmDrop,
            _EnemySkill_EliteProjectile,
            _EnemySkill_CaptainBonesSword,
            _EnemySkill_KitchenBullet_Knife,
            _EnemySkill_KitchenBullet_ExplodingPlate,
            _EnemySkill_KitchenBullet_HomingThing,
            _EnemySkill_SmallWaterProjectile,
            _EnemySkill_BulletSpawningOtherBullets,
            _EnemySkill_DalbedexSmashBall,
            _EnemySkill_DalbedexWeaponThrow_Straight,
            _EnemySkill_DalbedexWeaponThrow_Path,
            _EnemySkill_TrollMushroomSpawningSpore,
            _EnemySkill_TrollMushroomSpawningSpore_Red,
            _EnemySkill_ReplicatingThornSpawningSpore,
            _EnemySkill_BishopWeaponThrow_Straight,
            _EnemySkill_BishopJavelinToss,
            _EnemySkill_Elmevo_DelayedHomingBullet,
            _EnemySkill_Elmevo_MegaBullet,
            _EnemySkill_Elmevo_SpawningOmoriFan,
            _EnemySkill_Elmevo_ReboundWeaponThrow,
            _EnemySkill_Elmevo_SpawningSideFan,
            _EnemySkill_Dad_DyingWinter,
            _EnemySkill_Dad_Lightning,
            _EnemySkill_GoblinBlueBomb,
            _EnemySkill_Dad_Fireball,
            _EnemySkill_SeasonMage_Projectile,
            SummerElderRoot,
            _EnemySkill_Zhamla_FireBloom,
            _EnemySkill_Zhamla_FrostySlam_Weapon,
            _EnemySkill_Zhamla_InfernoWind,
            _EnemySkill_ZhamlaTaiMing_LinearBullet_StopDown,
            _EnemySkill_ZhamlaTaiMing_LinearBullet,
            AutumnHydra_BlindCloud,
            AutumnHydra_PoisonCloud,
            BallSparkFireball,
            CannonShotNeutral,
            EliteProjectile,
            EnemyBoss_GundamBulletA,
            EnemyBoss_GundamBulletC,
            EnemyBoss_GundamBulletD,
            EnemyBoss_GundamRocket,
            EnemyLinearShockwave,
            EnemySpells_HalloweedRoot,
            EnemySpells_MimicFireSpit,
            Enemy_GasCloud,
            Enemy_LinearShockWave,
            Enemy_ProjectileBigSnowBall,
            Enemy_ProjectileSmallSnowBall,
            GasCloud,
            GhostShip_OilLampMolotovSpit,
            GiantWormBossGroundExplosion,
            IndieLC_Puzzle_MaskFlesh_Flame,
            /// <summary>
            /// LinearShockwave is 40123, the base that the explicit value two members down counts
            /// from.
            /// </summary>
            LinearShockwave,
            // The blinding mushrooms' clouds (BlindingMushroom) are the blind gas cloud kind
            // (_EnemySpells_GasCloud.OnAttackHit); the next member keeps its number.
            MonsOttogalm_GasCloud = _EnemySkill_GasCloud_Blind,
            /// <summary>
            /// Without an initializer this would follow the alias above and take 40038, the burning
            /// cloud's value. LinearShockwave + 2 gives 40125 and skips 40124, the slot the alias
            /// line would take if it counted on like the others, so this member and every one after
            /// it stay distinct.
            /// </summary>
            PGTestGuardableProjectileRoguelike = LinearShockwave + 2,
            /// <summary>
            /// Phaseman_GenericBullet is 40126, and from here to _EnemySpells_DelayedHomingBullet
            /// the count runs unbroken.
            /// </summary>
            Phaseman_GenericBullet,
            Phaseman_Megabullet,
            Phaseman_SpecialBullet,
            QueenBeeStinger,
            SPELL_BIG_SNOWBALL,
            Skeleton_SplittingBubbleRing,
            Slime_Hauntie,
            TME_SlashForward,
            TwilightGhostSkull,
            WinterBoss_IceSpike,
            WinterBoss_IceTremor,
            WinterBoss_IceWind,
            _AE_Winter_ElderIceBlast,
            _Attack_WarCryExplosion,
            _Boss_ZhamlaClone_CloneDash,
            _Boss_Zhamla_Spells_Fistbolt,
            _Boss_Zhamla_Spells_MeteorRain,
            _EnemySkill_ArbitraryCircularExplosion,
            _EnemySkill_ArbitraryCircularExplosionTemplate,
            _EnemySkill_ArbitraryCircularExplosion_100RadiusImpact,
            _EnemySkill_GasCloud,
            _EnemySkill_GasCloudA_NoAnim,
            _EnemySkill_GundamMegabullet,
            _EnemySkill_GundamMegabullet_SpawnsHoming,
            _EnemySkill_MageDelayBullet,
            _EnemySkill_MimicFireSpit,
            _EnemySkill_MossClumpSporeVine,
            _EnemySkill_PrimordialIkar_ExpandingShockwave,
            _EnemySkill_SidePassingFans,
            _EnemySkill_StraightBullet,
            _EnemySkill_Winter_Elder_IceSpikes,
            _EnemySkill_ZhamlaFinal_VineSlam,
            _EnemySkill_ZhamlaTaiMing_LinearShockwave,
            _EnemySkill_ZhamlaTaiming_GenericOrbitBullet,
            _EnemySkill_Zhamla_GigaEarthSpike_FlyingRock,
            _EnemySkill_Zhamla_GigaEarthSpike_LinearShockwave,
            _EnemySkill_Zhamla_ShadowHealthPotionBreak,
            _EnemySpellBlank_Make_Circular_AoE,
            _EnemySpell_ArbitraryCircularExplosion,
            _EnemySpell_BossGrowRandomThorn,
            _EnemySpell_GasCloud,
            _EnemySpell_GigaEarthSpike,
            _EnemySpell_LinearShockwave,
            _EnemySpell_MimicCoin,
            _EnemySpell_MimicFireSpit,
            _EnemySpell_MimicLinearShockwave,
            _EnemySpell_MimicSpitFire,
            _EnemySpell_SeasonMageProjectile,
            _EnemySpell_Tornado,
            _EnemySpell_WinterElderIceWind,
            _EnemySpell_ZhamlaFrostySummon,
            _EnemySpell_ZhamlaMegabullet,
            _EnemySpell_ZhamlaMegabullet_SpawnsHoming,
            _EnemySpell_Zhamla_Cloud,
            _EnemySpells_ArbitraryCircularExplosion,
            _EnemySpells_AutumnHydraHomingShot,
            _EnemySpells_AutumnHydraLofLeafProjectile,
            _EnemySpells_BallSpark,
            _EnemySpells_BigSnowBall,
            _EnemySpells_BirdSwarm,
            _EnemySpells_CacuteProjectile,
            _EnemySpells_CrackAndExplode,
            _EnemySpells_CrowSwarm,
            _EnemySpells_CrystalShieldProjectile,
            _EnemySpells_DalbedexSmashBall,
            /// <summary>
            /// _EnemySpells_DelayedHomingBullet is 40191, the base that the first member after the
            /// four aliases below counts from.
            /// </summary>
            _EnemySpells_DelayedHomingBullet,
            // The clouds made under this name (the fire shroom's, the orange slime's, the burning
            // edges', Dad's and Dalbedex's smash ball's, each with a burn's damage and ticks) are the
            // burning gas cloud kind (_EnemySpells_GasCloud.OnAttackHit).
            _EnemySpells_GasCloud = _EnemySkill_GasCloud_Burn,
            // The spore balls' clouds (DebuffSporeBall) are the gas cloud kinds whose touch the
            // cloud tells apart (_EnemySpells_GasCloud.OnAttackHit); the next member keeps its number.
            _EnemySpells_GasCloudAcid = _EnemySkill_GasCloud_Acid,
            /// <summary>
            /// The Blind and Poison aliases take 40037 and 40039 and, like the two names above,
            /// take no slot of their own in the running count.
            /// </summary>
            _EnemySpells_GasCloudBlind = _EnemySkill_GasCloud_Blind,
            _EnemySpells_GasCloudPoison = _EnemySkill_GasCloud_Poison,
            /// <summary>
            /// Four alias lines sit between this member and _EnemySpells_DelayedHomingBullet, so +
            /// 5 gives 40196 and leaves 40192 to 40195 unused. Without it this member would be
            /// 40040 and equal _EnemySkill_GasCloud_Acid.
            /// </summary>
            _EnemySpells_GenericBullet = _EnemySpells_DelayedHomingBullet + 5,
            _EnemySpells_GenericOrbit,
            _EnemySpells_GenericOrbitBullet,
            _EnemySpells_GenericStraightBullet,
            _EnemySpells_GiantVineSlam,
            _EnemySpells_Gund4mRocket,
            _EnemySpells_GundamMegabullet,
            _EnemySpells_HalloweedRoot,
            _EnemySpells_HiveEvolved_VineSlamHole,
            _EnemySpells_LinearShockwave,
            _EnemySpells_MeteorShower_GasCloud,
            _EnemySpells_MimicFireSpit,
            _EnemySpells_MonkBoss_GenericStraightBullet,
            _EnemySpells_PGTestGuardableProjectile,
            _EnemySpells_PhasemanMegaBullet,
            _EnemySpells_PhasemanMegabullet,
            /// <summary>
            /// _EnemySpells_PhasemanSpecialProjectile is 40212, and the pinned member two lines
            /// down counts from it.
            /// </summary>
            _EnemySpells_PhasemanSpecialProjectile,
            // The fire spit's burning ground (_EnemySpells_MimicFireSpit.CreateFire, its damage and
            // ticks) is the burning gas cloud kind (_EnemySpells_GasCloud.OnAttackHit); the next
            // member keeps its number.
            _EnemySpells_Plant_Infestation = _EnemySkill_GasCloud_Burn,
            /// <summary>
            /// + 2 gives 40214 and skips 40213, the slot the alias above would count into. A plain
            /// member here would take 40039 and equal _EnemySkill_GasCloud_Poison.
            /// </summary>
            _EnemySpells_RedSquare = _EnemySpells_PhasemanSpecialProjectile + 2,
            _EnemySpells_Rocket,
            _EnemySpells_SmallSnowBall,
            _EnemySpells_StraightBullet,
            _EnemySpells_SummerHydraFire,
            _EnemySpells_SummerHydraFireProjectile,
            _EnemySpells_Tornado,
            _EnemySpells_TwilightGhostSkull,
            _EnemySpells_WinterElderBossIceWind,
            _EnemySpells_WinterHydraBreath,
            _EnemySpells_WinterHydraFrostBreath,
            _EnemySpells_ZhamlaMeteor,
            _EnemySpells_ZhamlaMeteorInstance,
            _Enemy_Cloud,
            _Enemy_GasCloud,
            _Enemy_GenericStraightBullet,
            _Enemy_Halloweed_Root,
            _Enemy_Pheasant_BigShotMegabullet,
            _GhostShipEye_BlueShotA,
            _GhostShipEye_BlueShotB,
            _Monsters_ForestGoddess_Roar,
            _MossClumpSporeVine,
            /// <summary>
            /// This is the last counted member, at 40236.
            /// </summary>
            _WinterElderIceTremor,

            /// <summary>
            /// These are three more names for 0, so NONE, None and Null compare equal to NULL and
            /// reach the NULL case of GetSpellDescription.
            /// </summary>
            NONE = NULL,
            None = NULL,
            Null = NULL,
        }

        /// <summary>
        /// Maps a kind to a newly built description object, creating a new instance on each call,
        /// so two callers never share a returned object. Only kinds with a case get a description.
        /// NULL and its three aliases get a NonImplementedDescription. Every other value, including
        /// an undefined number cast to SpellTypes, falls to the default and gets null. For example,
        /// _Magic_Fire_Fireball (200) gives a FireballDescription, while
        /// _Magic_Ice_FreezeControlInstance (103) gives null.
        /// </summary>
        public static SpellDescription GetSpellDescription(SpellTypes enType)
        {
            // The switch matches by value, so the cases can come in any order. Aliases that share
            // a value could not each have a case here, because the C# compiler rejects repeated
            // case values.
            switch (enType)
            {
                // Bow skills 7 to 9 each map to their own class. The _Basic_ values 1 to 6 and the
                // arrow kinds 10 to 14 have no case.
                case SpellTypes._Skill_Bow_ShootArrow: return new SpellDescriptions.Bow_NormalArrow();
                case SpellTypes._Skill_Bow_SplittingArrow: return new SpellDescriptions.Bow_SplittingArrow();
                case SpellTypes._Skill_Bow_MachineBow: return new SpellDescriptions.Bow_MachineBow();
                case SpellTypes._Skill_TwoHanded_Overhead: return new SpellDescriptions.TwoHanded_Overhead();
                case SpellTypes._Skill_TwoHanded_Spin: return new SpellDescriptions.TwoHanded_Spin();
                case SpellTypes._Skill_TwoHanded_Throw: return new SpellDescriptions.TwoHanded_Throw();
                case SpellTypes._Skill_TwoHanded_Smash: return new SpellDescriptions.TwoHanded_Smash();
                case SpellTypes._Skill_TwoHanded_BerserkMode: return new SpellDescriptions.TwoHanded_BerserkMode();
                // Only the first three members of the ice, fire and earth blocks and the first
                // four of the wind block have cases. Helper kinds after them, such as the control
                // instances and projectiles, return null.
                case SpellTypes._Magic_Ice_IceSpikes: return new SpellDescriptions.IceSpikeDescription();
                case SpellTypes._Magic_Fire_Fireball: return new SpellDescriptions.FireballDescription();
                case SpellTypes._Magic_Fire_Meteor: return new SpellDescriptions.MeteorDescription();
                case SpellTypes._Magic_Fire_Flamethrower: return new SpellDescriptions.FlamethrowerDescription();
                case SpellTypes._Magic_Ice_IceNova: return new SpellDescriptions.IceNovaDescription();
                case SpellTypes._Magic_Ice_FrostyFriend: return new SpellDescriptions.FrostyFriendDescription();
                case SpellTypes._Magic_Earth_EarthSpike: return new SpellDescriptions.EarthSpikeDescription();
                case SpellTypes._Magic_Earth_SummonPlant: return new SpellDescriptions.PlantDescription();
                case SpellTypes._Magic_Earth_InsectSwarm: return new SpellDescriptions.InsectSwarmDescription();
                case SpellTypes._Magic_Wind_SummonCloud: return new SpellDescriptions.CloudDescription();
                case SpellTypes._Magic_Wind_ChainLightning: return new SpellDescriptions.ChainLightningDescription();
                case SpellTypes._Magic_Wind_StaticTouch: return new SpellDescriptions.StaticTouchDescription();
                case SpellTypes._Magic_Wind_WindSlice: return new SpellDescriptions.WindSliceDescription();
                // Every member from 500 to 515 has a case, though not in value order and sometimes
                // under a differently named class. From _Magic_OneHandProjectile_Basic at 516
                // through 539, none has a case.
                case SpellTypes._Magic_Light_Heal: return new SpellDescriptions.Light_Heal();
                case SpellTypes._Magic_Light_Protect: return new SpellDescriptions.Support_Protect();
                case SpellTypes._Magic_Support_Haste: return new SpellDescriptions.Support_SpeedUp();
                case SpellTypes._Magic_Support_Defensive3: return new SpellDescriptions.Support_Defensive3();
                case SpellTypes._Magic_Support_Blink: return new SpellDescriptions.Support_Blink();
                case SpellTypes._Magic_Support_Focus: return new SpellDescriptions.Support_Focus();
                case SpellTypes._Magic_Support_Barrier: return new SpellDescriptions.Support_Barrier();
                case SpellTypes._Magic_Support_DeathMark: return new SpellDescriptions.Support_DeathMark();
                case SpellTypes._Magic_Support_Stasis: return new SpellDescriptions.Support_Stasis();
                case SpellTypes._Magic_Support_Taunt: return new SpellDescriptions.Support_Taunt();
                case SpellTypes._Magic_Support_Offensive1: return new SpellDescriptions.Support_Offensive1();
                case SpellTypes._Magic_Support_Offensive2: return new SpellDescriptions.Support_Offensive2();
                case SpellTypes._Magic_Support_Offensive3: return new SpellDescriptions.Support_Offensive3();
                case SpellTypes._Magic_Support_BuffATK: return new SpellDescriptions.Support_BuffATKUP();
                case SpellTypes._Magic_Support_BuffSPD: return new SpellDescriptions.Support_BuffSPEED();
                case SpellTypes._Magic_Support_BuffDEF: return new SpellDescriptions.Support_BuffDEF();
                // The five one-handed skills from 1200 to 1204 have cases, listed out of enum
                // order. The helper kinds from 1205 to 1213 return null.
                case SpellTypes._Skill_OneHanded_Stinger: return new SpellDescriptions.OneHanded_Stinger();
                case SpellTypes._Skill_OneHanded_MillionStabs: return new SpellDescriptions.OneHanded_MillionStabs();
                case SpellTypes._Skill_OneHanded_QuickCounter: return new SpellDescriptions.OneHanded_QuickCounter();
                case SpellTypes._Skill_OneHanded_ShadowClone: return new SpellDescriptions.OneHanded_ShadowDance();
                case SpellTypes._Skill_OneHanded_SpiritSlash: return new SpellDescriptions.OneHanded_SpiritSlash();
                case SpellTypes._Skill_CombatPassive1: return new SpellDescriptions.Combat_Passive1();
                case SpellTypes._Skill_CombatPassive2: return new SpellDescriptions.Combat_Passive2();
                case SpellTypes._Skill_CombatPassive3: return new SpellDescriptions.Combat_Passive3();
                // Talent cases are listed in no value order. Every talent from 2000 to 2052 has
                // one, while _Talent_Sharpshooter_HeadShot and _Talent_Last do not.
                case SpellTypes._Talent_Adaptable: return new SpellDescriptions.Talent_Adaptable();
                case SpellTypes._Talent_ArcaneCharge: return new SpellDescriptions.Talent_ArcaneCharge();
                case SpellTypes._Talent_ArcaneCollar: return new SpellDescriptions.Talent_ArcaneCollar();
                case SpellTypes._Talent_Battlemage: return new SpellDescriptions.Talent_Battlemage();
                case SpellTypes._Talent_Brawler: return new SpellDescriptions.Talent_Brawler();
                case SpellTypes._Talent_Brutality: return new SpellDescriptions.Talent_Brutality();
                case SpellTypes._Talent_BurningWeapon: return new SpellDescriptions.Talent_BurningWeapon();
                case SpellTypes._Talent_ChillyTouch: return new SpellDescriptions.Talent_ChillyTouch();
                case SpellTypes._Talent_Endurance: return new SpellDescriptions.Talent_Endurance();
                case SpellTypes._Talent_Fencer: return new SpellDescriptions.Talent_Fencer();
                case SpellTypes._Talent_FineTaste: return new SpellDescriptions.Talent_FineTaste();
                case SpellTypes._Talent_Intelligence: return new SpellDescriptions.Talent_Intelligence();
                case SpellTypes._Talent_LastBreath: return new SpellDescriptions.Talent_LastBreath();
                case SpellTypes._Talent_LastSpark: return new SpellDescriptions.Talent_LastSpark();
                case SpellTypes._Talent_LastStand: return new SpellDescriptions.Talent_LastStand();
                case SpellTypes._Talent_Multitasking: return new SpellDescriptions.Talent_MultiTasking();
                case SpellTypes._Talent_Prismatic: return new SpellDescriptions.Talent_Prismatic();
                case SpellTypes._Talent_QuickReflexes: return new SpellDescriptions.Talent_QuickReflexes();
                case SpellTypes._Talent_SecondWind: return new SpellDescriptions.Talent_SecondWind();
                case SpellTypes._Talent_ShieldBearer: return new SpellDescriptions.Talent_ShieldBearer();
                // _Talent_OBSOLETE1 (2019) and _Talent_Magic_SoulEater (2033) both build a
                // Talent_SoulEater, so the two values give descriptions of the same class.
                case SpellTypes._Talent_OBSOLETE1: return new SpellDescriptions.Talent_SoulEater();
                case SpellTypes._Talent_StaticField: return new SpellDescriptions.Talent_StaticField();
                case SpellTypes._Talent_Strength: return new SpellDescriptions.Talent_Strength();
                case SpellTypes._Talent_Surgeon: return new SpellDescriptions.Talent_Surgeon();
                case SpellTypes._Talent_Tenacious: return new SpellDescriptions.Talent_Tenacious();
                case SpellTypes._Talent_Turtle: return new SpellDescriptions.Talent_Turtle();
                case SpellTypes._Talent_Wit: return new SpellDescriptions.Talent_Wit();
                case SpellTypes._Talent_Backhander: return new SpellDescriptions.Talent_Backhander();
                case SpellTypes._Talent_InsultToInjury: return new SpellDescriptions.Talent_InsultToInjury();
                case SpellTypes._Talent_Manaburn: return new SpellDescriptions.Talent_Manaburn();
                case SpellTypes._Talent_CripplingBlast: return new SpellDescriptions.Talent_CripplingBlast();
                case SpellTypes._Talent_SnapCast: return new SpellDescriptions.Talent_SnapCast();
                case SpellTypes._Talent_Magic_FastTalker: return new SpellDescriptions.Talent_FastTalker();
                case SpellTypes._Talent_Magic_SoulEater: return new SpellDescriptions.Talent_SoulEater();
                case SpellTypes._Talent_Magic_Concentration: return new SpellDescriptions.Talent_Concentration();
                case SpellTypes._Talent_Magic_Specialist: return new SpellDescriptions.Talent_Specialist();
                case SpellTypes._Talent_Magic_WandMaster: return new SpellDescriptions.Talent_WandMaster();
                case SpellTypes._Talent_Melee_BloodThirst: return new SpellDescriptions.Talent_Bloodthirst();
                case SpellTypes._Talent_Melee_Riposte: return new SpellDescriptions.Talent_Riposte();
                case SpellTypes._Talent_Melee_ComboStarter: return new SpellDescriptions.Talent_ComboStarter();
                case SpellTypes._Talent_Melee_KnowledgeIsPower: return new SpellDescriptions.Talent_KnowledgeIsPower();
                case SpellTypes._Talent_Melee_SuddenStrike: return new SpellDescriptions.Talent_SuddenStrike();
                case SpellTypes._Talent_General_GotYouCovered: return new SpellDescriptions.Talent_GotYouCovered();
                case SpellTypes._Talent_General_Metabolism: return new SpellDescriptions.Talent_Metabolism();
                case SpellTypes._Talent_General_HealthInsurance: return new SpellDescriptions.Talent_HealthInsurance();
                case SpellTypes._Talent_General_LadyLuck: return new SpellDescriptions.Talent_LadyLuck();
                case SpellTypes._Talent_General_UtilityFlow: return new SpellDescriptions.Talent_UtilityFlow();
                case SpellTypes._Talent_General_KineticEnergy: return new SpellDescriptions.Talent_KineticEnergy();
                case SpellTypes._Talent_General_EfficientCounter: return new SpellDescriptions.Talent_EfficientCounter();
                case SpellTypes._Talent_General_AmmoScavenger: return new SpellDescriptions.Talent_AmmoScavenger();
                case SpellTypes._Talent_General_QuickShot: return new SpellDescriptions.Talent_QuickShot();
                case SpellTypes._Talent_General_Alchemist: return new SpellDescriptions.Talent_Alchemist();
                case SpellTypes._Talent_General_SteadyDefense: return new SpellDescriptions.Talent_SteadyDefense();
                // Each hidden penalty value from 4000 to 4003 builds its own class, while
                // _Hidden_Last at 4999 falls to the default.
                case SpellTypes._Hidden_MaxHPPenalty1: return new SpellDescriptions.Hidden_Remove1MaxHP();
                case SpellTypes._Hidden_MaxHPPenalty10: return new SpellDescriptions.Hidden_Remove10MaxHP();
                case SpellTypes._Hidden_MaxEPPenalty1: return new SpellDescriptions.Hidden_Remove1MaxEP();
                case SpellTypes._Hidden_MaxEPPenalty10: return new SpellDescriptions.Hidden_Remove10MaxEP();
                // This is the same value as SpellTypes.NULL, 0, so default(SpellTypes) and NONE,
                // None and Null all land here.
                case SpellCodex.SpellTypes.NULL: return new SpellDescriptions.NonImplementedDescription();
                // Every kind without a case, such as the misc, Ridiculon and enemy kinds, returns
                // null here. A caller must test the result before using it, or it will throw a
                // NullReferenceException for those kinds.
                default: return null;
            }
        }
    }
}
