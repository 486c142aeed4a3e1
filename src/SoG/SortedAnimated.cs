/*
 * Spawns and runs one-shot and long-lived sprite effects whose art is a sheet named after a member
 * of SortedAnimatedEffects. A constructor loads the sheet through GetTexture, cuts it into
 * animations with SheetAnimation, adds extra animations and callbacks for a few effect types,
 * starts animation 0 and then registers the render component with RenderMaster through Register,
 * so that step must come last. Update advances the animation each frame and flags the effect for
 * destruction when a clamped animation finishes and bDestroyAtEnd is set. Chameleon effects skip
 * the sheet and play animations handed to CreateChameleon, and Clone rebuilds an effect from its
 * type, layer and region.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Animated effect drawn in a render layer (the sorted layer unless told otherwise). Its art is
    /// one sheet per effect type, a row of square cells; it plays once and is destroyed at the end
    /// of its animation (bDestroyAtEnd), while a Chameleon plays the animations it was given.
    /// </summary>
    public class SortedAnimated : IEffect
    {
        /// <summary>
        /// Each member's name is used as is by GetTexture as the asset name under
        /// Effects/SortedAnimated, so renaming a member means renaming its art. Most members take
        /// the previous value plus one; the explicit values below set where each run starts.
        /// </summary>
        public enum SortedAnimatedEffects
        {
            /// <summary>
            /// Zero; it comes before every explicit value in this list.
            /// </summary>
            None = 0,

            /// <summary>
            /// The four phase-shift members are set explicitly at steps of eight (102, 110, 118,
            /// 126) and do not feed the count of the members after them.
            /// </summary>
            _PhaseShiftEffect_Shatter_Blue = 102,
            _PhaseShiftEffect_Fly_Blue = 110,
            _PhaseShiftEffect_Reassemble_Top_Blue = 118,
            _PhaseShiftEffect_Reassemble_Left_Blue = 126,

            /// <summary>
            /// Starts the counted run at 200, so BushA is 201 and so on up to RockA at 206. Every
            /// member whose name starts with _Blocks_ (this one through StoneSmallVariant) takes
            /// the blockade branch in the constructor.
            /// </summary>
            _Blocks_ArcadeModeLaserfence = 200,
            _Blocks_BushA,
            _Blocks_BushAHalloween,
            _Blocks_MtBloom_StoneBig,
            _Blocks_MtBloom_StoneSmall,
            _Blocks_Polka,
            _Blocks_RockA,
            /// <summary>
            /// Jumps to 209, leaving 207 and 208 unused; SpearFence follows at 210 and
            /// StoneSmallVariant ends the blocks at 214.
            /// </summary>
            _Blocks_RootBig = 209,
            _Blocks_SpearFence,
            _Blocks_SpearFence_Small,
            _Blocks_StoneBig,
            _Blocks_StoneSmall,
            _Blocks_StoneSmallVariant,

            /// <summary>
            /// Counting goes on across the group break, so the two snowflakes are 215 and 216 and
            /// the first enemy effect below is 217.
            /// </summary>
            _Effects_SnowFlakeAnimated_Large,
            _Effects_SnowFlakeAnimated_Small,

            /// <summary>
            /// 217; each following line adds one, so the member just before the jump below, the
            /// Zhamla air particle, is 371.
            /// </summary>
            _EnemyEffects_AutumnKnight_DeathBody,
            _EnemyEffects_AutumnKnight_DeathHead,
            _EnemyEffects_AutumnKnight_DeathLeftPad,
            _EnemyEffects_AutumnKnight_DeathRightPad,
            _EnemyEffects_AutumnKnight_DeathShield,
            _EnemyEffects_AutumnKnight_DeathWeapon,
            _EnemyEffects_AutumnProjectile_SmallParticle,
            _EnemyEffects_Boss_AutumnFaeBlowParticle,
            _EnemyEffects_Boss_AutumnFaeTornadoCast,
            _EnemyEffects_Boss_Bishop_AppearSmokeA,
            _EnemyEffects_Boss_Bishop_CircleFireBig,
            _EnemyEffects_Boss_Bishop_CircleFireMedium,
            _EnemyEffects_Boss_Bishop_CircleFireSmall,
            _EnemyEffects_Boss_Bishop_MeteorGroundBurnA,
            _EnemyEffects_Boss_Bishop_MeteorGroundBurnB,
            _EnemyEffects_Boss_Bishop_MeteorGroundBurnC,
            _EnemyEffects_Boss_Bishop_ParticleA,
            _EnemyEffects_Boss_Bishop_ParticleB,
            _EnemyEffects_Boss_Bishop_ParticleC,
            _EnemyEffects_Boss_BossFlower_Blessing_Nova,
            _EnemyEffects_Boss_BossFlower_BouncingHead,
            _EnemyEffects_Boss_BossFlower_DeathLaser,
            _EnemyEffects_Boss_BossFlower_Face,
            _EnemyEffects_Boss_BossFlower_MinionShield,
            _EnemyEffects_Boss_BossFlower_Shield,
            _EnemyEffects_Boss_BossFlower_SolarCharge_LaserEndpoint,
            _EnemyEffects_Boss_BossFlower_SolarCharge_LaserEndpoint2,
            _EnemyEffects_Boss_BossFlower_SolarCharge_Lightbeam,
            _EnemyEffects_Boss_BossFlower_SolarCharge_ParticleA,
            _EnemyEffects_Boss_BossFlower_SolarCharge_ParticleB,
            _EnemyEffects_Boss_BossFlower_SolarCharge_ParticleC,
            _EnemyEffects_Boss_BossFlower_SpawnParticleA,
            _EnemyEffects_Boss_BossFlower_SpawnParticleB,
            _EnemyEffects_Boss_Dad_DeathLightning,
            _EnemyEffects_Boss_Dad_SwordSwingExplosionTrail,
            _EnemyEffects_Boss_Dad_VineSlamHole,
            _EnemyEffects_Boss_EvilEye_DeathExplosion_RandomizeColor,
            _EnemyEffects_Boss_EvilEye_SideLaserEye_LeftSide,
            _EnemyEffects_Boss_EvilEye_SideLaserEye_RightSide,
            _EnemyEffects_Boss_EvilEye_Slide_SmokeBig,
            _EnemyEffects_Boss_EvilEye_Slide_SmokeSmall,
            _EnemyEffects_Boss_EvilEye_TopLaserEye,
            _EnemyEffects_Boss_FinalZhamla_FrostySlide_SmokeBig,
            _EnemyEffects_Boss_FinalZhamla_FrostySlide_SmokeSmall,
            _EnemyEffects_Boss_FinalZhamla_SnowParticle_Big,
            _EnemyEffects_Boss_FinalZhamla_SnowParticle_Fade,
            _EnemyEffects_Boss_FinalZhamla_SnowParticle_Mid,
            _EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big,
            _EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade,
            _EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid,
            _EnemyEffects_Boss_GiantThornWorm_TailHole,
            _EnemyEffects_Boss_GiantThornWorm_TailWhipGroundcrack,
            _EnemyEffects_Boss_GiantThornWorm_TailWhipSmoke,
            _EnemyEffects_Boss_GiantThornWorm_TailWhipSplash,
            _EnemyEffects_Boss_GiantThornWorm_TeleportHole,
            _EnemyEffects_Boss_GundamAmuletFlash,
            _EnemyEffects_Boss_GundamBody,
            _EnemyEffects_Boss_GundamBulletHell_ChargeBall,
            _EnemyEffects_Boss_GundamBulletHell_ChargeBallGreen,
            _EnemyEffects_Boss_GundamBulletHell_FarmahmeraIcon,
            _EnemyEffects_Boss_GundamPunch_HitEffect,
            _EnemyEffects_Boss_GundamRocketLauncherA,
            _EnemyEffects_Boss_GundamRocketLauncherB,
            _EnemyEffects_Boss_GundamRocketLauncherC,
            _EnemyEffects_Boss_GundamRocketLauncherD,
            _EnemyEffects_Boss_GundamRocketLauncherE,
            _EnemyEffects_Boss_GundamRocketLauncherF,
            _EnemyEffects_Boss_GundamRocketSmoke,
            _EnemyEffects_Boss_GundamRocketTarget,
            _EnemyEffects_Boss_GundamRocketTrackingTarget,
            _EnemyEffects_Boss_GundamSmash_FadingHole,
            _EnemyEffects_Boss_GundamSmash_StoneA,
            _EnemyEffects_Boss_GundamSmash_StoneB,
            _EnemyEffects_Boss_GundamStomach,
            _EnemyEffects_Boss_GundamStomach_Laser,
            _EnemyEffects_Boss_GundamVentilLeft,
            _EnemyEffects_Boss_GundamVentilRight,
            _EnemyEffects_Boss_MimicA_BiteEffect,
            _EnemyEffects_Boss_MimicA_BiteEffectEnraged,
            _EnemyEffects_Boss_MimicA_EnragedOverlay,
            _EnemyEffects_Boss_MimicA_SuperJumpCrash,
            _EnemyEffects_Boss_MimicB_MeteorGroundBurnA,
            _EnemyEffects_Boss_MimicB_MeteorGroundBurnB,
            _EnemyEffects_Boss_MimicB_MeteorGroundBurnC,
            _EnemyEffects_Boss_MimicB_SpewParticleABig,
            _EnemyEffects_Boss_MimicB_SpewParticleASmall,
            _EnemyEffects_Boss_PapaSlimeDeathEffectLights,
            _EnemyEffects_Boss_PapaSlimeDeathExplosion,
            _EnemyEffects_Boss_PapaSlimeSpawnBall,
            _EnemyEffects_Boss_PapaSlimeSpawnBall_Red,
            _EnemyEffects_Boss_PhasemanGreenShotCharge,
            _EnemyEffects_Boss_PhasemanGreenShotExplode,
            _EnemyEffects_Boss_PhasemanGreenShotImpact,
            _EnemyEffects_Boss_PhasemanOrbGetEffect,
            _EnemyEffects_Boss_PhasemanPhaseTarget,
            _EnemyEffects_Boss_PhasemanPurpleShotExplodeB,
            _EnemyEffects_Boss_PhasemanPurpleShotExplodeC,
            _EnemyEffects_Boss_QueenBee_GroundHoneyBigAbove,
            _EnemyEffects_Boss_QueenBee_GroundHoneyBigBelow,
            _EnemyEffects_Boss_QueenBee_GroundHoneySmallAbove,
            _EnemyEffects_Boss_QueenBee_GroundHoneySmallBelow,
            _EnemyEffects_Boss_QueenBee_HoneyPuke,
            _EnemyEffects_Boss_SeasonHydra_AutumnMushroom_Explosion,
            _EnemyEffects_Boss_SeasonHydra_EvolveEffect,
            _EnemyEffects_Boss_SeasonHydra_HeadAppearWaterBack,
            _EnemyEffects_Boss_SeasonHydra_HeadAppearWaterFront,
            _EnemyEffects_Boss_SeasonHydra_PreAppearBubbleBig,
            _EnemyEffects_Boss_SeasonHydra_PreAppearBubbleSmall,
            _EnemyEffects_Boss_SeasonHydra_SummerFlameBreath,
            _EnemyEffects_Boss_SeasonHydra_SummerFlameBreath_FloorFire01,
            _EnemyEffects_Boss_SeasonHydra_SummerFlameBreath_Impact01,
            _EnemyEffects_Boss_SeasonHydra_WaterRingBeneath,
            _EnemyEffects_Boss_SeasonHydra_WinterFrostBreath_BeamFloorEffect,
            _EnemyEffects_Boss_Slankerz_FlameBreath,
            _EnemyEffects_Boss_SummerFaeThornCast,
            _EnemyEffects_Boss_TeddyFreddy_FreddyDropLoot,
            _EnemyEffects_Boss_TeddyFreddy_SmokeBombEnd,
            _EnemyEffects_Boss_TeddyFreddy_SmokeBombMid,
            _EnemyEffects_Boss_TeddyFreddy_SuperSpinDamage,
            _EnemyEffects_Boss_TeddyFreddy_SuperSpinIndicator,
            /// <summary>
            /// Here a name only fixes the sheet; none of these enemy members has extra animations
            /// in the constructor, so each plays its row once and is destroyed at its end.
            /// </summary>
            _EnemyEffects_Boss_TeddyFreddy_TeddyDropLoot,
            _EnemyEffects_Boss_TempleGuardian_GroundSeal,
            _EnemyEffects_Boss_TempleGuardian_RiftSpawnParticles,
            _EnemyEffects_Boss_TempleGuardian_ShieldBreak,
            _EnemyEffects_Boss_TempleGuardian_Signs,
            _EnemyEffects_Boss_TempleGuardian_SmallGroundIndicator,
            /// <summary>
            /// The statue is an ordinary one-shot entry like its neighbours: its sheet is played
            /// once from frame 0 with the default clamp setting.
            /// </summary>
            _EnemyEffects_Boss_TempleGuardian_Statue,
            _EnemyEffects_Boss_TempleGuardian_Statue_FanTrail,
            _EnemyEffects_Boss_TempleGuardian_Statue_ShieldCopy,
            _EnemyEffects_Boss_ToyFactoryBombAway,
            _EnemyEffects_Boss_ToyFactoryFunnel,
            _EnemyEffects_Boss_Troll_SmokeBig,
            _EnemyEffects_Boss_Troll_SmokeSmall,
            _EnemyEffects_Boss_Vilya_Order_Line,
            _EnemyEffects_Boss_Vilya_Order_Pass,
            _EnemyEffects_Boss_Vilya_Order_Revive,
            _EnemyEffects_Boss_Vilya_Order_Sheepman,
            _EnemyEffects_Boss_Vilya_Order_Zigzag,
            _EnemyEffects_Boss_Vilya_Order_ZigzagSpecial,
            _EnemyEffects_Boss_Vilya_SuperSpinIndicator,
            _EnemyEffects_Boss_WinterElder_DeTransformEnd,
            _EnemyEffects_Boss_WinterElder_IceSpikeSigil,
            _EnemyEffects_Boss_WinterElder_IceSpikeSpawnBall,
            _EnemyEffects_Boss_WinterElder_IceTremorTelegraph,
            _EnemyEffects_Boss_WinterElder_IceWindEffect_Layer1,
            _EnemyEffects_Boss_WinterElder_IceWindEffect_Layer2,
            _EnemyEffects_Boss_WinterElder_IceWindEffect_Layer3,
            _EnemyEffects_Boss_WinterElder_IceWindEffect_Layer4,
            _EnemyEffects_Boss_Zhamla_AmuletShootEffect,
            _EnemyEffects_Boss_Zhamla_EarthSpikeBuildup,
            _EnemyEffects_Boss_Zhamla_GroundSeal,
            _EnemyEffects_Boss_Zhamla_ElementalParticle_Earth,
            _EnemyEffects_Boss_Zhamla_ElementalParticle_Fire,
            _EnemyEffects_Boss_Zhamla_ElementalParticle_Ice,
            _EnemyEffects_Boss_Zhamla_ElementalParticle_Air,
            /// <summary>
            /// Set to 377, leaving 372 to 376 unused; counting continues from here, so the last
            /// enemy effect, the small winter projectile particle, is 470.
            /// </summary>
            _EnemyEffects_Boss_Zhamla_HealEffect = 377,
            _EnemyEffects_Boss_Zhamla_HealParticleA,
            _EnemyEffects_Boss_Zhamla_HealParticleB,
            _EnemyEffects_Boss_Zhamla_IceNovaBot,
            _EnemyEffects_Boss_Zhamla_IceNovaTop,
            _EnemyEffects_Boss_Zhamla_LightningStrike,
            _EnemyEffects_Boss_Zhamla_MeteorGroundBurnA,
            _EnemyEffects_Boss_Zhamla_MeteorGroundBurnB,
            _EnemyEffects_Boss_Zhamla_MeteorGroundBurnC,
            _EnemyEffects_Boss_Zhamla_MeteorGroundBurnSmoke,
            _EnemyEffects_Boss_Zhamla_MeteorLarge,
            _EnemyEffects_Boss_Zhamla_MeteorLargeExplosion,
            _EnemyEffects_Boss_Zhamla_MeteorLargeImpact,
            _EnemyEffects_Boss_Zhamla_MeteorLargeTargetFade,
            _EnemyEffects_Boss_Zhamla_TransformEffect_BurningSword,
            _EnemyEffects_Boss_Zhamla_TransformEffect_Line,
            _EnemyEffects_Boss_Zhamla_TransformEffect_LineBig,
            _EnemyEffects_Boss_Zhamla_TransformEffect_ZhamlaIdleBehind,
            _EnemyEffects_BurroWorm_Hole,
            _EnemyEffects_BurroWorm_Impact,
            _EnemyEffects_BurroWorm_LiftHole,
            _EnemyEffects_BurroWorm_Spike,
            _EnemyEffects_BurroWorm_ThrowHole,
            _EnemyEffects_Crystal_ChangeColor,
            _EnemyEffects_Crystal_ShieldEffect,
            _EnemyEffects_Crystal_SlowEffectAppearParticle,
            _EnemyEffects_Crystal_SlowEffectSuckParticleA,
            _EnemyEffects_Crystal_SlowEffectSuckParticleB,
            _EnemyEffects_DebuffEffect_AcidBubble_Big,
            _EnemyEffects_DebuffEffect_AcidBubble_Mid,
            _EnemyEffects_Desert_SandParticle_Big,
            _EnemyEffects_Desert_SandParticle_Mid,
            _EnemyEffects_Desert_Solem_DeathEnd,
            _EnemyEffects_DesertBirdEggSpawnBreak,
            _EnemyEffects_DesertBirdEggSpawnDust,
            _EnemyEffects_EchoDeathAnimation,
            _EnemyEffects_EchoDeathSword,
            _EnemyEffects_EchoFakeImage,
            _EnemyEffects_EchoFlameParticleA,
            _EnemyEffects_EchoFlameParticleB,
            _EnemyEffects_FinalBoss_BlueFire_Big,
            _EnemyEffects_FinalBoss_BlueFire_Small,
            _EnemyEffects_FinalBoss_BlueFireExplode,
            _EnemyEffects_GhostShip_MaskGroundBurnA,
            _EnemyEffects_GhostShip_MaskGroundBurnB,
            _EnemyEffects_GhostShip_MaskGroundBurnC,
            _EnemyEffects_Halloweed_Dig,
            _EnemyEffects_Halloweed_DigRoot,
            _EnemyEffects_Halloweed_UnburrowParticle,
            _EnemyEffects_Hallucination_DebuffEffect,
            _EnemyEffects_Hallucination_FakeHealthOrb,
            _EnemyEffects_Hallucination_Halloweed,
            _EnemyEffects_Hallucination_Jumpkin,
            _EnemyEffects_Hallucination_LaughingDad,
            _EnemyEffects_Hallucination_Root,
            _EnemyEffects_Hauntie_EctoplasmAbove,
            _EnemyEffects_Hauntie_EctoplasmBelow,
            _EnemyEffects_Larva_GroundAcidBubbleBig,
            _EnemyEffects_Larva_GroundAcidBubbleSmall,
            _EnemyEffects_Larva_GroundAcidSmallAbove,
            _EnemyEffects_Larva_GroundAcidSmallBelow,
            _EnemyEffects_LivingPuzzleBlock_ShockwaveBlast,
            _EnemyEffects_Pecko_Hole,
            _EnemyEffects_Pecko_Peck,
            _EnemyEffects_Rabby_Rage,
            _EnemyEffects_SeasonKnight_ShieldBreak,
            _EnemyEffects_SmallShadowSlime_Spike,
            _EnemyEffects_Spinsect_DeathCrystal,
            _EnemyEffects_Spinsect_DeathCrystal_RED,
            _EnemyEffects_SummerKnight_DeathBody,
            _EnemyEffects_SummerKnight_DeathHead,
            _EnemyEffects_SummerKnight_DeathLeftPad,
            _EnemyEffects_SummerKnight_DeathRightPad,
            _EnemyEffects_SummerKnight_DeathShield,
            _EnemyEffects_SummerKnight_DeathWeapon,
            _EnemyEffects_ToxicSewersMidgrindmother_PapaSlimeShrapnel01,
            _EnemyEffects_ToxicSewersMidgrindmother_PapaSlimeShrapnel02,
            _EnemyEffects_Vilya_Stars,
            _EnemyEffects_Winter_GroundFrostAbove_Medium,
            _EnemyEffects_Winter_GroundFrostAbove_Small,
            _EnemyEffects_Winter_GroundFrostBelow_Medium,
            _EnemyEffects_Winter_GroundFrostBelow_Small,
            _EnemyEffects_Winter_GroundWaterAbove_Small,
            _EnemyEffects_Winter_GroundWaterBelow_Small,
            _EnemyEffects_Winter_SnowFlakeA,
            _EnemyEffects_Winter_SnowFlakeB,
            _EnemyEffects_WinterKnight_DeathBody,
            _EnemyEffects_WinterKnight_DeathHead,
            _EnemyEffects_WinterKnight_DeathLeftPad,
            _EnemyEffects_WinterKnight_DeathRightPad,
            _EnemyEffects_WinterKnight_DeathShield,
            _EnemyEffects_WinterKnight_DeathWeapon,
            _EnemyEffects_WinterProjectile_BigParticle,
            _EnemyEffects_WinterProjectile_SmallParticle,

            /// <summary>
            /// The GUI effects go on from 471 and end at 502 with the small coin pickup.
            /// </summary>
            _GUIEffects_ArrowDown,
            _GUIEffects_BigCoinPickup,
            _GUIEffects_Emote_Angry,
            _GUIEffects_Emote_Angry_NoAutoFade,
            _GUIEffects_Emote_Annoyed,
            _GUIEffects_Emote_Annoyed_NoAutoFade,
            _GUIEffects_Emote_Book,
            _GUIEffects_Emote_BookV2,
            _GUIEffects_Emote_Cute,
            _GUIEffects_Emote_Dots,
            _GUIEffects_Emote_Examine,
            _GUIEffects_Emote_ExamineAuto,
            _GUIEffects_Emote_Exclamation,
            _GUIEffects_Emote_Fish,
            _GUIEffects_Emote_FishAuto,
            _GUIEffects_Emote_Heart,
            _GUIEffects_Emote_Question,
            _GUIEffects_Emote_QuestUpdate,
            _GUIEffects_Emote_SweatDrop,
            _GUIEffects_Emote_Upset,
            _GUIEffects_HealthOrbPickup,
            _GUIEffects_HousingSelectorBeam,
            _GUIEffects_ItemPickup,
            _GUIEffects_LevelupBeam,
            _GUIEffects_LevelupExplosion,
            _GUIEffects_LevelupShine,
            _GUIEffects_LevelupText,
            _GUIEffects_SeasonChange_AutumnLeafOrange,
            _GUIEffects_SeasonChange_AutumnLeafRed,
            _GUIEffects_SeasonChange_AutumnLeafYellow,
            _GUIEffects_SeasonChange_SnowFlake,
            _GUIEffects_SmallCoinPickup,

            /// <summary>
            /// The hit effects start at 503 and count up to the mini chair at 524.
            /// </summary>
            _HitEffect_2HSword01_Left,
            _HitEffect_2HSword01_Right,
            _HitEffect_AutumnOrbParticleBig,
            _HitEffect_AutumnOrbParticleMedium,
            _HitEffect_AutumnOrbParticleSmall,
            _HitEffect_BatChew,
            _HitEffect_Bite3,
            _HitEffect_BlueSlimeParticle,
            _HitEffect_BrownFeatherParticle,
            _HitEffect_ConfettiParticle_Blue,
            _HitEffect_ConfettiParticle_Green,
            _HitEffect_ConfettiParticle_Pink,
            _HitEffect_ConfettiParticle_Red,
            _HitEffect_ConfettiParticle_Yellow,
            _HitEffect_CrystalParticle,
            _HitEffect_DesertBirdFeatherParticle,
            _HitEffect_ElmevoFeatherParticle,
            _HitEffect_GenericOrbParticleBig_White,
            _HitEffect_GenericOrbParticleMedium_White,
            _HitEffect_GenericOrbParticleSmall_White,
            _HitEffect_GlassParticle,
            _HitEffect_GrimLibraryChair_Mini,
            /// <summary>
            /// Set to 528, leaving 525 to 527 unused; the rest of the hit effects count on to 576.
            /// </summary>
            _HitEffect_GroundFrost = 528,
            _HitEffect_IceParticle,
            _HitEffect_IceParticle_Small,
            _HitEffect_LostSoulSpawn_Big,
            _HitEffect_LostSoulSpawn_Dark,
            _HitEffect_LostSoulSpawn_Medium,
            _HitEffect_LostSoulSpawn_Small,
            _HitEffect_MillionStab_Down,
            _HitEffect_MillionStab_Left,
            _HitEffect_MillionStab_Right,
            _HitEffect_MillionStab_Up,
            _HitEffect_MtBloomCrystalParticle_Mini,
            _HitEffect_OrangeSlimeParticle,
            _HitEffect_OverheadSmash3,
            _HitEffect_Pang1,
            _HitEffect_Pang2,
            _HitEffect_PurpleFeatherParticle,
            _HitEffect_RedSlimeParticle,
            _HitEffect_ShadowSlimeParticle,
            _HitEffect_ShieldBreak,
            _HitEffect_SlimeParticle,
            _HitEffect_SmashChargeL3,
            _HitEffect_SmashChargeL4,
            _HitEffect_SmashOnHit01,
            _HitEffect_SmashOnHit01_Dalbedex,
            _HitEffect_SmashOnHitL3,
            _HitEffect_SmashOnHitL4,
            _HitEffect_SmashOnHitTrailL4,
            _HitEffect_SmashOnHitTrailL4_Dalbedex,
            _HitEffect_SmashOnHitWall01,
            _HitEffect_SmashOnHitWall01_Dalbedex,
            _HitEffect_SmashStarParticleA,
            _HitEffect_SmashStarParticleB,
            _HitEffect_Stinger_Down,
            _HitEffect_Stinger_Left,
            _HitEffect_Stinger_Right,
            _HitEffect_Stinger_Up,
            _HitEffect_SummerOrbParticleBig,
            _HitEffect_SummerOrbParticleMedium,
            _HitEffect_SummerOrbParticleSmall,
            _HitEffect_Sword01_Left,
            _HitEffect_Sword01_Right,
            _HitEffect_ToyMachineBrass,
            _HitEffect_ToyMachineMetal,
            _HitEffect_ToyMachineScrew,
            _HitEffect_WhiteFeatherParticle,
            _HitEffect_WinterOrbParticleBig,
            _HitEffect_WinterOrbParticleMedium,
            _HitEffect_WinterOrbParticleSmall,

            /// <summary>
            /// 577, a different member from None (0); its name, and so its sheet path, is _None
            /// rather than None.
            /// </summary>
            _None,

            /// <summary>
            /// 578; the skill effects then run from 579 up to 619.
            /// </summary>
            _Random_ArbitraryCharge01_Red,

            _SkillEffects_Bow_ArrowBreak,
            _SkillEffects_Bow_ChargedTrailParticleA_Medium,
            _SkillEffects_Bow_ChargedTrailParticleA_Small,
            _SkillEffects_Bow_FadingArrow,
            _SkillEffects_OneHand_ShadowClone_CloudLv1,
            _SkillEffects_OneHand_ShadowClone_CloudLv3,
            _SkillEffects_OneHand_ShadowClone_CloudLv4,
            _SkillEffects_OneHand_ShadowClone_CloudLv4Desat,
            _SkillEffects_OneHand_ShadowClone_ParticleA,
            _SkillEffects_OneHand_ShadowClone_ParticleB,
            _SkillEffects_OneHand_ShadowClone_ParticleC,
            _SkillEffects_OneHand_ShortSwingMarkedDebuff,
            _SkillEffects_OneHand_ShortSwingPerfectDodgeOnPlayer,
            _SkillEffects_OneHand_ShortSwingPerfectDodgeOnShadow,
            _SkillEffects_OneHand_ShortSwingTrail1,
            _SkillEffects_OneHand_SpiritSlash_AOE_Lv1,
            _SkillEffects_OneHand_SpiritSlash_CloneDown,
            _SkillEffects_OneHand_SpiritSlash_CloneLeft,
            _SkillEffects_OneHand_SpiritSlash_CloneLevel3Left,
            _SkillEffects_OneHand_SpiritSlash_CloneLevel3Right,
            _SkillEffects_OneHand_SpiritSlash_CloneLevel4Left,
            _SkillEffects_OneHand_SpiritSlash_CloneLevel4Right,
            _SkillEffects_OneHand_SpiritSlash_CloneRight,
            _SkillEffects_OneHand_SpiritSlash_CloneWat,
            _SkillEffects_TwoHand_BerserkDemonLv1,
            _SkillEffects_TwoHand_BerserkDemonLv3,
            _SkillEffects_TwoHand_BerserkDemonLv4,
            _SkillEffects_TwoHand_BerserkParticleBack,
            _SkillEffects_TwoHand_SpinningThrow,
            _SkillEffects_TwoHand_ThrowCallbackEffectCharacter,
            _SkillEffects_TwoHand_ThrowCallbackEffectFinishedCharacter,
            _SkillEffects_TwoHand_ThrowCallbackEffectWeapon,
            _SkillEffects_TwoHand_ThrowExplosion,
            _SkillEffects_TwoHand_ThrownLantern,
            _SkillEffects_TwoHand_ThrowPickup,
            _SkillEffects_TwoHand_ThrowPickupSlashLarge,
            _SkillEffects_TwoHand_ThrowPickupSlashLarge_Front,
            _SkillEffects_TwoHand_ThrowPickupSlashMedium,
            _SkillEffects_TwoHand_ThrowPickupSlashMedium_Front,
            _SkillEffects_TwoHand_ThrowPickupSlashSmall,
            _SkillEffects_TwoHand_ThrowPickupSlashSmall_Front,

            /// <summary>
            /// 620; the spell effects run up to the wind slash cast at 724.
            /// </summary>
            _SpellEffects_ChargeCast_Air_Back,
            _SpellEffects_ChargeCast_Air_Front,
            _SpellEffects_ChargeCast_Earth_Back,
            _SpellEffects_ChargeCast_Earth_Front,
            _SpellEffects_ChargeCast_Fire_Back,
            _SpellEffects_ChargeCast_Fire_Front,
            _SpellEffects_ChargeCast_Ice_Back,
            _SpellEffects_ChargeCast_Ice_Front,
            _SpellEffects_ChargeCast_Support_Back,
            _SpellEffects_ChargeCast_Support_Front,
            _SpellEffects_ChargeCast_Weapons,
            _SpellEffects_Earth_EarthParticle01,
            _SpellEffects_Earth_InsectDeathLvl1,
            _SpellEffects_Earth_InsectDeathLvl3,
            _SpellEffects_Earth_InsectDeathLvl4,
            _SpellEffects_Earth_PlantDeath,
            _SpellEffects_Fire_FireballCastLaunch,
            _SpellEffects_Fire_FireballCastRight,
            _SpellEffects_Fire_FireballImpact,
            _SpellEffects_Fire_FireballImpactLv4,
            _SpellEffects_Fire_FireballParticleA,
            _SpellEffects_Fire_FireballTrail,
            _SpellEffects_Fire_FlamethrowerParticleBigBlue,
            _SpellEffects_Fire_FlamethrowerParticleMedium,
            _SpellEffects_Fire_FlamethrowerParticleMediumBlue,
            _SpellEffects_Fire_FlamethrowerParticleMediumMoving,
            _SpellEffects_Fire_FlamethrowerParticleMediumMoving_NonSpell,
            _SpellEffects_Fire_FlamethrowerParticleSmall,
            _SpellEffects_Fire_FlamethrowerParticleSmallMoving,
            _SpellEffects_Fire_FlamethrowerParticleSmallMoving_NonSpell,
            _SpellEffects_Fire_MeteorGroundBurnA,
            _SpellEffects_Fire_MeteorGroundBurnB,
            _SpellEffects_Fire_MeteorGroundBurnC,
            _SpellEffects_Fire_MeteorGroundBurnSmoke,
            _SpellEffects_Fire_MeteorLarge,
            _SpellEffects_Fire_MeteorLargeExplosion,
            _SpellEffects_Fire_MeteorLargeImpact,
            _SpellEffects_Fire_MeteorMedium,
            _SpellEffects_Fire_MeteorMediumExplosion,
            _SpellEffects_Fire_MeteorSmall,
            _SpellEffects_Fire_MeteorSmallExplosion,
            _SpellEffects_Fire_MeteorSmallImpact,
            _SpellEffects_Fire_MeteorSmallTargetFade,
            _SpellEffects_Ice_FrostNova_Bot,
            _SpellEffects_Ice_FrostNova_Hit,
            _SpellEffects_Ice_FrostNova_Top,
            _SpellEffects_Ice_FrostNovaLvl3_Bot,
            _SpellEffects_Ice_FrostNovaLvl3_Top,
            _SpellEffects_Ice_FrostNovaLvl4_Bot,
            _SpellEffects_Ice_FrostNovaLvl4_Top,
            _SpellEffects_Ice_FrostPathA,
            _SpellEffects_Ice_FrostPathB,
            _SpellEffects_Ice_FrostPathNova,
            _SpellEffects_Ice_IceSpikeA,
            _SpellEffects_Ice_IceSpikeB,
            _SpellEffects_Ice_IceSpikeBigA,
            _SpellEffects_Ice_IceSpikeBigB,
            _SpellEffects_Ice_IceSpikeBigF,
            _SpellEffects_Ice_IceSpikeBiggestA,
            _SpellEffects_Ice_IceSpikeBiggestB,
            _SpellEffects_Ice_IceSpikeC,
            _SpellEffects_Ice_IceSpikeD,
            _SpellEffects_Ice_IceSpikeE,
            _SpellEffects_Ice_IceSpikeF,
            _SpellEffects_Ice_IceSpikeG,
            _SpellEffects_Ice_NoveIceSpikeA,
            _SpellEffects_Ice_NoveIceSpikeC,
            _SpellEffects_Light_HealPillarBack,
            _SpellEffects_Light_HealPillarFront,
            _SpellEffects_Light_HealRegenGlimmer,
            _SpellEffects_Support_BarrierBubble,
            _SpellEffects_Support_BlinkCostIndicator,
            _SpellEffects_Support_BlinkParticleMedium,
            _SpellEffects_Support_BlinkParticleSmall,
            _SpellEffects_Support_BuffATK_EmpowerCast,
            _SpellEffects_Support_BuffDEF_FortifyCast,
            _SpellEffects_Support_BuffSPD_HasteCast,
            _SpellEffects_Support_DeathMarkAnimations,
            _SpellEffects_Support_DeathMarkImpact,
            _SpellEffects_Support_DeathMarkSkull,
            _SpellEffects_Support_FocusGroundEffect,
            _SpellEffects_Support_FocusParticle_Large,
            _SpellEffects_Support_FocusParticle_Medium,
            _SpellEffects_Support_FocusParticle_Small,
            _SpellEffects_Support_StasisEffect,
            _SpellEffects_Support_StasisSelection,
            _SpellEffects_Support_TauntBubble,
            _SpellEffects_Support_TauntEffectPlayer,
            _SpellEffects_Support_TauntEffectShout,
            _SpellEffects_Wind_ChainLightningCast,
            _SpellEffects_Wind_ChainLightningCast_Level4,
            _SpellEffects_Wind_Electric16A,
            _SpellEffects_Wind_ElectricCurrent,
            _SpellEffects_Wind_ElectricCurrent_Fat,
            _SpellEffects_Wind_ElectricCurrent_Fat_NoAutoFade,
            _SpellEffects_Wind_ElectricImpactSmall,
            _SpellEffects_Wind_SlashCastLv1,
            _SpellEffects_Wind_SmallHole,
            _SpellEffects_Wind_StaticTouchOrb,
            _SpellEffects_Wind_StaticTouchOrbExplosion,
            _SpellEffects_Wind_StaticTouchOrbSparkA,
            _SpellEffects_Wind_StaticTouchOrbSparkB,
            _SpellEffects_Wind_StaticTouchOrbTrail,
            _SpellEffects_Wind_TargetArrow,
            _SpellEffects_Wind_WindSlashCastEffect,

            /// <summary>
            /// The status effects take 725 to 730 and the candle props 731 to 744.
            /// </summary>
            _StatusEffects_Chilled_SnowFlake,
            _StatusEffects_Freeze_Player,
            _StatusEffects_Freeze_Small,
            _StatusEffects_Freeze_Small_Break,
            _StatusEffects_Freeze_StartSmoke,
            _StatusEffects_VineRootEnd_Green,

            _Stuff_Candle_BigA,
            _Stuff_Candle_BigA_NoLight,
            _Stuff_Candle_Flame,
            _Stuff_Candle_MidA,
            _Stuff_Candle_MidA_NoLight,
            _Stuff_Candle_MidB,
            _Stuff_Candle_MidB_NoLight,
            _Stuff_Candle_MidC,
            _Stuff_Candle_MidC_NoLight,
            _Stuff_Candle_SmallA,
            _Stuff_Candle_SmallA_NoLight,
            _Stuff_Candle_SmallB,
            _Stuff_Candle_SmallB_NoLight,
            _Stuff_Candle_StandWithFlame,

            /// <summary>
            /// The unique effects start at 745 and count up to the water-waves detail at 959.
            /// </summary>
            _Unique_ArcadeMode_AFKSign,
            _Unique_ArcadeMode_BigAquarium_BubbleBig,
            _Unique_ArcadeMode_BigAquarium_BubbleMedium,
            _Unique_ArcadeMode_BigAquarium_BubbleSmall,
            _Unique_ArcadeMode_BigAquarium_SeaweedBig,
            _Unique_ArcadeMode_BigAquarium_SeaweedMedium,
            _Unique_ArcadeMode_BigAquarium_SeaweedSmall,
            _Unique_ArcadeMode_BlackFerretsWater_Left,
            _Unique_ArcadeMode_BlackFerretsWater_Right,
            _Unique_ArcadeMode_BuffShrine_ParticleBlue,
            _Unique_ArcadeMode_BuffShrine_ParticleGreen,
            _Unique_ArcadeMode_BuffShrine_ParticlePink,
            _Unique_ArcadeMode_BuffShrine_ParticleRed,
            _Unique_ArcadeMode_BuffShrine_Statue_Blue,
            _Unique_ArcadeMode_BuffShrine_Statue_Green,
            _Unique_ArcadeMode_BuffShrine_Statue_Pink,
            _Unique_ArcadeMode_BuffShrine_Statue_Red,
            _Unique_ArcadeMode_BuffShrine_Symbol_AttackSpeed,
            _Unique_ArcadeMode_BuffShrine_Symbol_Damage,
            _Unique_ArcadeMode_BuffShrine_Symbol_EPReg,
            _Unique_ArcadeMode_BuffShrine_Symbol_Knockback,
            _Unique_ArcadeMode_BuffShrine_Symbol_MoveSpeed,
            _Unique_ArcadeMode_BuffShrine_Symbol_Shield,
            _Unique_ArcadeMode_BuffShrine_Symbol_SRankHeal,
            _Unique_ArcadeMode_CageBack,
            _Unique_ArcadeMode_CageFront,
            _Unique_ArcadeMode_CageTopBar,
            _Unique_ArcadeMode_CandyFamiliarPumpkin,
            _Unique_ArcadeMode_ClockTowerClock,
            _Unique_ArcadeMode_ClockTowerTimeChange,
            _Unique_ArcadeMode_Egg_Chick,
            _Unique_ArcadeMode_Egg_Chicken,
            _Unique_ArcadeMode_Egg_FluffyFeathers,
            _Unique_ArcadeMode_Egg_GoldenLood,
            _Unique_ArcadeMode_Egg_HealthLood,
            _Unique_ArcadeMode_Egg_PinLood,
            _Unique_ArcadeMode_Egg_TalentLood,
            _Unique_ArcadeMode_Egg_TreasureLood,
            _Unique_ArcadeMode_FarmGate,
            _Unique_ArcadeMode_FireplaceInTavern,
            _Unique_ArcadeMode_Fountain,
            _Unique_ArcadeMode_PlayerSpawn_BeamBot,
            _Unique_ArcadeMode_PlayerSpawn_BeamCircle,
            _Unique_ArcadeMode_PlayerSpawn_BeamTop,
            _Unique_ArcadeMode_SeedsThrownByPlayer,
            _Unique_ArcadeMode_WaterAquariumRoof,
            _Unique_ArcadeMode_WaterBot,
            _Unique_ArcadeMode_WaterMid,
            _Unique_ArcadeMode_WaterTop,
            _Unique_Desert_BouncingGem,
            _Unique_Desert_FlashbackUltraBusterCannon,
            _Unique_Desert_FlashbackUltraLaserSword,
            _Unique_Desert_RoofRockLarge,
            _Unique_Desert_RoofRockMedium,
            _Unique_Desert_RoofRockSmall,
            _Unique_Desert_WaveBig,
            _Unique_Desert_WaveSmall,
            _Unique_DragonCutscene_FireImpact,
            _Unique_DragonCutscene_SwordParticle,
            _Unique_EvergrindArena_LeftDoor1,
            _Unique_EvergrindArena_LeftDoor2,
            _Unique_EvergrindArena_RightDoor1,
            _Unique_EvergrindArena_RightDoor2,
            _Unique_EvergrindArena_TopDoor,
            _Unique_EvergrindCity_BalloonCluster_A,
            _Unique_EvergrindCity_BalloonCluster_B,
            _Unique_EvergrindCity_BalloonCluster_C,
            _Unique_EvergrindCity_BalloonCluster_D,
            _Unique_EvergrindCity_BalloonSingle_Red,
            _Unique_EvergrindCity_Fountain,
            _Unique_EvergrindCity_Jordglob,
            _Unique_EvergrindCity_SmithWater,
            _Unique_EvergrindHQ_MasterDoor,
            _Unique_EvergrindHQ_MasterDoor_Left,
            _Unique_EvergrindHQLab_FloorLight,
            _Unique_EvergrindHQLab_Machine,
            _Unique_EvergrindHQLab_ScreenA,
            _Unique_EvergrindHQLab_ScreenB,
            _Unique_EvergrindHQMaster_Skull,
            _Unique_EvergrindHQMaster_Sword,
            _Unique_EvergrindSouth_MarinoGate,
            _Unique_EvergrindSouth_WaterEdge01_BotLeftBot,
            _Unique_EvergrindSouth_WaterEdge02_BotLong,
            _Unique_EvergrindSouth_WaterEdge03_BotRightBot,
            _Unique_EvergrindSouth_WaterEdge04_BotRightTop,
            _Unique_EvergrindSouth_WaterEdge05_Mid,
            _Unique_EvergrindSouth_WaterEdge06_Top,
            _Unique_Festival_BalloonRabby,
            _Unique_Festival_BalloonSlimeBlue,
            _Unique_Festival_BalloonSlimeGreen,
            _Unique_Festival_BalloonSlimeRed,
            _Unique_Festival_BalloonStandBalloons,
            _Unique_Festival_GuyFixingHangdecor,
            _Unique_Festival_PettingZoo_Boar,
            _Unique_Festival_PettingZoo_Rabby,
            _Unique_Festival_PunchingMachine,
            _Unique_Festival_PunchingMachine_Bell,
            _Unique_Festival_PunchingMachine_FlyingBag,
            _Unique_Festival_TheHangdecorFixedByGuy,
            _Unique_Festival_Torch,
            _Unique_Festival_Volcano,
            _Unique_FlyingTemple_BossAmulet,
            _Unique_FlyingTemple_BossAmuletBounce,
            _Unique_FlyingTemple_BossAmuletPillar,
            _Unique_FlyingTemple_BossFrontScreen,
            _Unique_FlyingTemple_BossSideScreenLeft,
            _Unique_FlyingTemple_BossSideScreenRight,
            _Unique_FlyingTemple_BulletHellFirecrystal,
            _Unique_FlyingTemple_BulletHellMachine,
            _Unique_FlyingTemple_BulletHellMachine_LiftoffEffect,
            _Unique_FlyingTemple_CrystalChallenge_CrystalCrack,
            _Unique_FlyingTemple_CrystalChallenge_GlassCrack,
            _Unique_FlyingTemple_CrystalChallenge_GlassDestroy,
            _Unique_FlyingTemple_CrystalChallenge_Lid,
            _Unique_FlyingTemple_GeneratorEffects_BigScreen,
            _Unique_FlyingTemple_GeneratorEffects_BossGate,
            _Unique_FlyingTemple_GeneratorEffects_Crystal,
            _Unique_FlyingTemple_GeneratorEffects_Emblem,
            _Unique_FlyingTemple_GeneratorEffects_Keyboard,
            _Unique_FlyingTemple_GeneratorEffects_Keyhole,
            _Unique_FlyingTemple_GeneratorEffects_LeftScreen,
            _Unique_FlyingTemple_GeneratorEffects_Powerlines,
            _Unique_FlyingTemple_GeneratorEffects_RightScreen,
            _Unique_FlyingTemple_LaserFenceBlue,
            _Unique_FlyingTemple_LaserFenceGreen,
            _Unique_FlyingTemple_MiniCrystal,
            _Unique_FlyingTemple_MiniMiniCrystal,
            _Unique_FlyingTemple_PerfectGuardChallenge_Button,
            _Unique_FlyingTemple_PerfectGuardChallenge_ClearScreen,
            _Unique_FlyingTemple_PerfectGuardChallenge_PowerLine,
            _Unique_FlyingTemple_RankBig,
            _Unique_FlyingTemple_RankMedium,
            _Unique_FlyingTemple_RankSmall,
            _Unique_FlyingTemple_RockBig,
            _Unique_FlyingTemple_RockMedium,
            _Unique_FlyingTemple_RockSmall,
            _Unique_FlyingTemple_RoofLightBeam,
            _Unique_FlyingTemple_RoofLightSpot,
            _Unique_FlyingTemple_RoofRockLarge,
            _Unique_FlyingTemple_RoofRockMedium,
            _Unique_FlyingTemple_RoofRockMini,
            _Unique_FlyingTemple_RoofRockSmall,
            _Unique_FlyingTemple_SandFallA,
            _Unique_FlyingTemple_TeleportSpawn,
            _Unique_GhostShip_TwilightEffects_Drop01,
            _Unique_GhostShip_TwilightEffects_EyeBig01,
            _Unique_GhostShip_TwilightEffects_EyeMedium01,
            _Unique_GhostShip_TwilightEffects_EyeSmall01,
            _Unique_GhostShip_TwilightEffects_Ground01,
            _Unique_GhostShip_TwilightEffects_JrPiloteWink01,
            _Unique_GhostShip_TwilightEffects_Snake01,
            _Unique_HalloweenForest_StatueStuff,
            _Unique_HalloweenForest_WaterCave,
            _Unique_HalloweenForest_WaterPond,
            _Unique_Housing_MikiGhost,
            _Unique_MtBloom_BlockingRock_Falling,
            _Unique_MtBloom_BlockingRock_Ground,
            _Unique_MtBloom_BlockingVinesGate,
            _Unique_MtBloom_CavelingCard,
            _Unique_MtBloom_EntranceIceBridge,
            _Unique_MtBloom_EntranceIceBridge_Explode,
            _Unique_MtBloom_EntranceIceBridge_Particle,
            _Unique_MtBloom_HugeBreakingRock,
            _Unique_MtBloom_PendulumRock,
            _Unique_MtBloom_PhaseShiftSpark_Particle,
            _Unique_MtBloom_StevesPickaxe,
            _Unique_MtBloom_WaterfallSolo,
            _Unique_PillarMountainBot_WaterBridge,
            _Unique_PillarMountainBot_WaterBridgeUnder,
            _Unique_PillarMountainBot_WaterLeft,
            _Unique_PillarMountainBot_WaterRight,
            _Unique_PillarMountainMid_WaterLeft,
            _Unique_PillarMountainMid_WaterRight,
            _Unique_PillarMountainTop_WaterCave,
            _Unique_PillarMountainTop_WaterLeft,
            _Unique_PillarMountainTop_WaterRight,
            _Unique_SantaFae_BroomFae,
            _Unique_SantaFae_Peek,
            _Unique_SantaFae_Popup_Autumn,
            _Unique_SantaFae_Popup_Spring,
            _Unique_SantaFae_Popup_Winter,
            _Unique_SantaFae_Sleeping,
            _Unique_SantaFae_Tree_Autumn,
            _Unique_SantaFae_Tree_Spring,
            _Unique_SantaFae_Tree_Summer,
            _Unique_SantaFae_Window,
            _Unique_SeasonChange_BlockingBushes,
            _Unique_SeasonChange_ChestInIce,
            _Unique_SeasonChange_Gauntlet,
            _Unique_SeasonChange_GauntletLightningStrike,
            _Unique_SeasonChange_GiantRoot,
            _Unique_SeasonChange_HoleWithVineBridge,
            _Unique_SeasonChange_LilyPadBridge,
            _Unique_SeasonChange_LilyPadMan,
            _Unique_SeasonChange_MediumWaterfallTwinkle,
            _Unique_SeasonChange_MesidoHiding,
            _Unique_SeasonChange_RootBridge,
            _Unique_SeasonChange_SmallFlowers_Big_Random,
            _Unique_SeasonChange_SmallFlowers_Medium_Random,
            _Unique_SeasonChange_SmallFlowers_Small_Random,
            _Unique_SeasonChange_SmallStonesBridge,
            _Unique_SeasonChange_SnowAndLeafPile,
            _Unique_SeasonChange_SnowPile_MeltOnly,
            _Unique_SeasonChange_SpringBlockade,
            _Unique_SeasonChange_WaterBorders_EntranceSummer,
            _Unique_SeasonChange_WaterBorders_EntranceWinter,
            _Unique_SeasonChange_WaterFallWithFlowers,
            _Unique_TaiMing_Arcade_FakeCursedPriestess,
            _Unique_TaiMing_Arcade_FakeGiantWormTail,
            _Unique_TaiMing_Arcade_FakeMiniMimic,
            _Unique_TaiMing_Arcade_FakeMiniMimic_SuperJumpFiestaVersion,
            _Unique_TaiMing_Ball,
            _Unique_TaiMing_BouncingBarrelBreak,
            _Unique_TaiMing_BranDiZ,
            _Unique_TaiMing_Details_WaterWaves_ToLeft,
            /// <summary>
            /// Set to 963, leaving 960 to 962 unused; counting goes on to the fifth waterfall drop
            /// at 1004.
            /// </summary>
            _Unique_TaiMing_FaitaSword = 963,
            _Unique_TaiMing_FisherRod,
            _Unique_TaiMing_FlashbackOrb_Blob,
            _Unique_TaiMing_FlashbackOrb_Highlight,
            _Unique_TaiMing_FlashbackOrb_Sphere,
            _Unique_TaiMing_Lab_LeverPresent,
            _Unique_TaiMing_MegaThornWorm,
            _Unique_TaiMing_MimicDeathBeam,
            _Unique_TaiMing_PresentDoor,
            _Unique_TaiMing_PresentDoor_BlueEmblem_Valor,
            _Unique_TaiMing_PresentDoor_GreenEmblem_Loyalty,
            _Unique_TaiMing_PresentDoor_RedEmblem_Faith,
            _Unique_TaiMing_PuzzleCaveDoorPast,
            _Unique_TaiMing_PuzzleCaveDoorPresent,
            _Unique_TaiMing_PuzzleCaveLockedDoor,
            _Unique_TaiMing_QuestMasterSplash,
            _Unique_TaiMing_RiftFirstSpawn,
            _Unique_TaiMing_RiftGroundParticleBig,
            _Unique_TaiMing_RiftGroundParticleSmall,
            _Unique_TaiMing_RiftTravelLights,
            _Unique_TaiMing_SealingBeam,
            _Unique_TaiMing_SealingGroundSeal,
            _Unique_TaiMing_Shiidu,
            _Unique_TaiMing_ShiiduMonterGlassBreak,
            _Unique_TaiMing_ShiiduMonterGlassCracks,
            _Unique_TaiMing_Sprinkler,
            _Unique_TaiMing_SprinklerWater,
            _Unique_TaiMing_SwordPainting,
            _Unique_TaiMing_TessenSummonSigns,
            _Unique_TaiMing_TimeRiftLight,
            _Unique_TaiMing_Vattenkant_Dam,
            _Unique_TaiMing_Vattenkant_RightWall,
            _Unique_TaiMing_VinesInThePast,
            _Unique_TaiMing_WaterEdgeMap2_Mana,
            _Unique_TaiMing_WaterEdgeMap2_Mid,
            _Unique_TaiMing_WaterEdgeMap2_Top,
            _Unique_TaiMing_WaterEdgeMap2_TopStairs,
            _Unique_TaiMing_Waterfall_DropA,
            _Unique_TaiMing_Waterfall_DropB,
            _Unique_TaiMing_Waterfall_DropC,
            _Unique_TaiMing_Waterfall_DropD,
            _Unique_TaiMing_Waterfall_DropE,
            /// <summary>
            /// These five foam members sit far outside the counted range at 3301 to 3305, each set
            /// on its own line.
            /// </summary>
            _Unique_TaiMing_Waterfall_ParticleFoamA = 3301,
            _Unique_TaiMing_Waterfall_ParticleFoamB = 3302,
            _Unique_TaiMing_Waterfall_ParticleFoamC = 3303,
            _Unique_TaiMing_Waterfall_ParticleFoamD = 3304,
            _Unique_TaiMing_Waterfall_ParticleFoamE = 3305,
            /// <summary>
            /// Set to 1005, the value right after the fifth drop, so counting resumes as if the
            /// foam members were not there and no two members in this list share a value. That
            /// matters because ToString, used for the asset name, would return only one of the
            /// names for a shared value.
            /// </summary>
            _Unique_TaiMing_WaterfallEndFoam = 1005,
            _Unique_TaiMing_WaterfallPiece,
            _Unique_TaiMing_WaterfallPieceShort,
            _Unique_TaiMing_WaterfallRings,
            _Unique_TaiMing_WaterfallStart,
            _Unique_TaiMing_WaterfallStop,
            _Unique_TaiMing_ZhamlaCrownDrop,
            _Unique_TaiMing_ZhamlaCrownOnPodium,
            _Unique_TaiMing_ZhamlaFireBig,
            _Unique_TaiMing_ZhamlaFireMedium,
            _Unique_TaiMing_ZhamlaFireSmall,
            _Unique_TaiMing_ZhamlaItemSilhouette,
            _Unique_TaiMing_ZhamlaSealingBeamTop,
            _Unique_TaiMing_ZhamlaSealingPreBeamParticle,
            _Unique_TaiMing_ZhamlaSlashA,
            _Unique_TaiMing_ZhamlaSlashB,
            _Unique_TaiMing_ZhamlaSlashC,
            _Unique_ToyFactory_BossRoomMachinery,
            _Unique_ToyFactory_BossRoomMachinery_Small,
            _Unique_ToyFactory_BossRoomWindow,
            _Unique_ToyFactory_BossRoomWindow_FallingDoor,
            _Unique_ToyFactory_BossRoomWindow_FightCloud,
            _Unique_ToyFactory_BossRoomWindow_FrostlingFly,
            _Unique_ToyFactory_BossRoomWindow_FrostlingLevers,
            _Unique_ToyFactory_EntranceButton,
            _Unique_ToyFactory_FakeJar,
            _Unique_ToyFactory_FallingDoor,
            _Unique_ToyFactory_TrainCartDeath_BodyA,
            _Unique_ToyFactory_TrainCartDeath_BodyB,
            _Unique_ToyFactory_TrainEngineDeath_Body,
            _Unique_ToyFactory_TrainEngineDeath_Chimney,
            _Unique_ToyFactory_TrainEngineDeath_Wheel,
            _Unique_ToyFactory_WarningLamp,
            _Unique_Winterland_Bell,
            _Unique_Winterland_FactoryBalls01,
            _Unique_Winterland_FactoryBalls02,
            _Unique_Winterland_FactoryBalls03,
            _Unique_Winterland_FactoryBalls04,
            _Unique_Winterland_FactoryChimneyMedium,
            _Unique_Winterland_FactoryChimneySmall,
            _Unique_Winterland_FactoryWheel,
            _Unique_Winterland_SnowOverJumpDown,
            _Unique_Winterland_WalkingTree01,

            ArcadiaSign01,
            BambooPiece,
            BambooTwig,
            BarrelBreak_TaiMing_Old,
            Boss_Elmevo_ZigzagGlowEffect,
            Boss_Elmevo_ZigzagGlowEffect_Yellow,
            BuffEffectEliteEnemy,
            BurningFire01,
            BurningParticle,
            BurningParticle_Blue,
            BurningParticle_Green,
            Card_Appear,
            Card_GlitterA,
            Card_GlitterA_GuiLayer,
            Card_GlitterB,
            Card_GlitterB_GuiLayer,
            Card_GlitterC,
            Card_GlitterC_GuiLayer,
            /// <summary>
            /// 1066. The constructor loads no sheet for this type; it gets a blank placeholder
            /// animation and later the animations passed to CreateChameleon or the texture
            /// constructor.
            /// </summary>
            Chameleon,
            ChargeEffect_Balls,
            ChargeEffect_Balls_Air,
            ChargeEffect_Balls_Earth,
            ChargeEffect_Balls_Fire,
            ChargeEffect_Balls_Ice,
            ChargeEffect_Balls_Weapon,
            ChargeEffect_Blue_Small,
            ChargeEffect_Brown_Small,
            ChargeEffect_RedBuff,
            ChargeEffect_RedBuff_Air,
            ChargeEffect_RedBuff_Earth,
            ChargeEffect_RedBuff_Fire,
            ChargeEffect_RedBuff_Ice,
            ChargeEffect_RedBuff_Weapon,
            ChargeTarget_Blink,
            ChargeTarget_BlinkLike,
            ChargeTarget_Small,
            ChimneySmoke,
            ClockAnimation01,
            Confetti01,
            Crow,
            CrowBird,
            CrowBug,
            /// <summary>
            /// Counted like the rest (1070); its upper-case name is also the literal asset name
            /// GetTexture loads.
            /// </summary>
            DADUSTBROOM1_CYANSPARKLE,
            DADUSTBROOM1_WHITESPARKLE,
            Death_PlayerDeathGlitterA,
            Death_PlayerDeathGlitterA_NoLoop,
            Death_PlayerDeathGlitterB,
            Death_PlayerDeathGlitterC,
            Effect_01,
            Effect_02,
            ExplosionBombA,
            ExplosionGreen,
            ExplosionMeteorLike,
            ExplosionMossSpore,
            ExplosionMossSpore_Bishop,
            ExplosionMossSpore_Red,
            ExplosionMossSpore_Red_NoSound,
            ExplosionOrange,
            ExplosionOrange_Bishop,
            ExplosionPetCatchBlastoff,
            ExplosionRed,
            ExplosionSmash,
            ExplosionSmashBall,
            ExplosionTeal,
            ExplosionWandImpact_OneHandBasic,
            ExplosionWisp,
            FallingLeaf_Green,
            FallingLeaf_SpringGreen,
            FallingLeaf_TumbleWeedDark,
            FallingLeaf_TumbleWeedLight,
            FatSpark,
            FishingFloat,
            FishingSplashA,
            FishingSplashB,
            Flakes_Blue_Small,
            Flakes_White_Small,
            FrostlingBossDeathMace,
            FrostlingRogueDeathStick,
            FrostlingScoundrelDeathSnowball,
            FrostlingScoundrelDeathSnowballBig,
            FrostlingScoundrelSnowballBigDestroy,
            FrostlingScoundrelSnowballDestroy,
            FrostyFriendAttackEffectA,
            FrostyFriendAttackEffectB,
            FrostyFriendRageL3,
            FrostyFriendRageL4,
            GiftBoxMeleeDeath,
            GiftBoxMeleeDeath_Lid,
            GiftBoxRangedDeath,
            GiftBoxRangedDeath_Lid,
            Glitter_Frozen,
            Glitter_Small,
            Glitter_Small_Autumn,
            Glitter_Small_Naniva,
            Glitter_Small_Naniva_AutoFade,
            Glitter_Small_Summer,
            Glitter_Small_Winter,
            GreenSlimePrisonEnd,
            GreenSlimeStepBig,
            GreenSlimeStepSmall,
            HalloweenBat,
            HalloweenForestSign01,
            HoneyStepBig,
            HoneyStepSmall,
            LaserEnd_BigRed,
            LaserEnd_SmallGreen,
            LaserEnd_SmallRed,
            Leaf_Tumbling,
            Leaf_Tumbling_AboveSorted,
            Leaf_Wisps_Green,
            Leaf_Wisps_Grey,
            Leaf_Wisps_Purple,
            LightShift_ReassembleGlitter,
            LivingSkullDeath,
            LWT_Left,
            MagicBlackFade,
            MossClumpDeath,
            NanivaLeafSpellHitEffect,
            NonSpellFrostPathA,
            /// <summary>
            /// Counted like its neighbours; the constructor gives this member no branch of its own,
            /// so its sheet is loaded and played once like any ordinary effect.
            /// </summary>
            Normal,
            /// <summary>
            /// Also ordinary here: a sheet with this exact name is loaded like any other member.
            /// </summary>
            NOTHING,
            Particle_ArbitraryPixel,
            Particle_DustCloudSmall01,
            Particle_DustCloudSmall02,
            Particle_GhostDisappearTrail,
            Particle_GraySmokeA,
            Particle_GraySmokeB,
            Particle_MirrorStreakA,
            Particle_PhaseBreakA_Heart,
            Particle_PhaseBreakA_Telekinesis,
            Particle_PhaseGlitterA,
            Particle_PhaseGlitterA_Heart,
            Particle_PhaseGlitterA_Star,
            Particle_PhaseGlitterB_Heart,
            Particle_SandCloudSmall01,
            Particle_SandCloudSmall02,
            Particle_SandSmokeA,
            Particle_SandSmokeB,
            Particle_SandSmokeC,
            Particle_SmokeBig01,
            Particle_SmokeDarkSmallOneshot,
            Particle_SoftSmokeWhite,
            Particle_SoftSplitSmokeWhite,
            Particle_Wand_OneHandedBasic,
            PhaseShiftStartv2,
            PoofEffectA,
            PoofEffectC,
            PoofEffectD,
            PoofEffectD_Desert,
            PoofEffectE_PoisonFlower_Explosion,
            PoofEffectF_PoisonSpore,
            PoofEffectG_ThornWorm,
            PoofEffectH_Cacute,
            PoofEffectJ_MotherPlant,
            PoofEffectPuzzle,
            PoofSmallB,
            PoofSmallC,
            PotionEffect_Arrow,
            PotionEffect_Attack,
            PotionEffect_AttackGlimmer,
            PotionEffect_Chicken,
            PotionEffect_DefenseGlimmer,
            PotionEffect_Gale,
            PotionEffect_GaleGlimmer,
            PotionEffect_Health,
            PotionEffect_Lightning,
            PotionEffect_Loot,
            PotionEffect_Precision,
            PotionEffect_Spirit,
            PotionEffect_SpiritGlimmer,
            PotionEffect_Wealth,
            PumpkinDeath,
            RedSlimePrisonEnd,
            RockBreak,
            RockBreak2,
            RockBreak3,
            RunStopRight,
            RunStopUp,
            ShadowSlimePrisonEnd,
            ShieldBreakGroundsmoke,
            SkeletonSwordPostDeath,
            SkeletonSwordPostDeath_Still,
            SlimeDeath,
            SlimeDeath_RemainOnGround,
            SlimeDeathBlue,
            SlimeDeathOrange,
            SlimeDeathRed,
            SnowStepRight,
            SnowStepUp,
            StunParticle,
            Targeting_Circle_Red,
            Targeting_DalbedexSmashShockwaveV2,
            Targeting_FireWarningA,
            Targeting_FireWarningBishop,
            Targeting_Lightning,
            Targeting_TimingCircle_Blue01,
            Targeting_TimingCircle_BlueBig,
            Targeting_TimingCircle_RedBig,
            ThornDisappear,
            TotalBlackFade,
            Water_Sparkles_Group01,
            Water_Sparkles_Group02,
            Water_Sparkles_Group03,
            Water_Sparkles_Halloween_E,
            Water_Sparkles_Halloween_F,
            Water_Sparkles_Halloween_G,
            WaterDetailed01,
            WaterDetailed01_Variant,
            WaterDetailed02,
            WaterDetailed02_Variant,
            WaterDetailed03,
            WaterDetailed03_Variant,
            WaterFallEnd,
            WaterFallEndRings,
            WaterFallMid,
            WaterFallStart,
            WaterLeafRings,
            WaterRock01,
            WaterRock01_Sorted,
            WaterRock02,
            WaterRock02_Sorted,
            /// <summary>
            /// The last member, 1269; a new member added after it takes 1270 unless given a value.
            /// </summary>
            WaterStep,
        }

        /// <summary>
        /// Animation IDs shared by the effects that have more than their first animation.
        /// </summary>
        public enum RegularAnimations : ushort
        {
            /// <summary>
            /// The key under which the constructor stores a blockade's closing animation, built
            /// from the same sheet as animation 0.
            /// </summary>
            LeftRight_Close = 1,
        }

        /// <summary>
        /// Animation IDs of entities that other code checks for.
        /// </summary>
        public static class SortedAnimatedEntity
        {
            public const ushort AbilitySwirling = 16;
            public const ushort AbilityRolling = 2600;
        }

        /// <summary>
        /// Picks the sheet in the constructor and is what Clone passes on to rebuild the same
        /// effect; the texture constructor and CreateChameleon leave it at Chameleon.
        /// </summary>
        public SortedAnimatedEffects enEffectType;
        /// <summary>
        /// Read by Update every frame: when true, the effect marks itself for destruction as soon
        /// as its current animation reports its end. The constructor clears it for the fishing
        /// float, the jump fiesta mimic and the death mark, whose owners remove them; Clone copies
        /// it to non-Chameleon copies.
        /// </summary>
        public bool bDestroyAtEnd = true;
        /// <summary>
        /// Receives the animation callbacks of this effect, if set.
        /// </summary>
        public IEntity xForwardAnimationEventsTo;
        /// <summary>
        /// Where Register puts the render component: DoNotRegister skips registration, Unregistered
        /// means the sorted layer, and any other value is used as given. Clone passes it on.
        /// </summary>
        protected RenderMaster.SubRenderLayer enLayer;
        /// <summary>
        /// NotLoaded makes GetTexture read from the global content manager, any other region from
        /// the region content manager; kept so Clone loads the copy's sheet from the same place.
        /// </summary>
        protected Level.WorldRegion enRegion;

        /// <summary>
        /// Builds the effect at the origin without drawing it: DoNotRegister makes Register return
        /// before registering anything.
        /// </summary>
        public SortedAnimated(SortedAnimatedEffects enEffect)
            : this(Vector2.Zero, enEffect, RenderMaster.SubRenderLayer.DoNotRegister, Level.WorldRegion.NotLoaded)
        {
            // Runs after the chained constructor, so it only changes what Clone sees: a clone of
            // this effect passes Unregistered and is registered in the sorted layer, while this
            // instance stays unregistered.
            enLayer = RenderMaster.SubRenderLayer.Unregistered;
        }

        /// <summary>
        /// Position and type only; Unregistered makes Register put it in the sorted layer, and its
        /// sheet comes from the global content.
        /// </summary>
        public SortedAnimated(Vector2 v2Position, SortedAnimatedEffects enEffect)
            : this(v2Position, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
        {
        }

        /// <summary>
        /// Like the overload above but drawn in the given layer, or not drawn at all when the layer
        /// is DoNotRegister.
        /// </summary>
        public SortedAnimated(Vector2 v2Position, SortedAnimatedEffects enEffect, RenderMaster.SubRenderLayer enOverrideLayer)
            : this(v2Position, enEffect, enOverrideLayer, Level.WorldRegion.NotLoaded)
        {
        }

        /// <summary>
        /// The full constructor the others chain to. Order matters: the transform is made first so
        /// the render component can share it, then the animations are built and animation 0
        /// started, and Register runs last so the component is never drawn without animations.
        /// </summary>
        public SortedAnimated(Vector2 v2Position, SortedAnimatedEffects enEffect, RenderMaster.SubRenderLayer enOverrideLayer, Level.WorldRegion enRegion)
        {
            // Stored before anything else so Clone and Register can read them later.
            this.enEffectType = enEffect;
            this.enLayer = enOverrideLayer;
            this.enRegion = enRegion;
            // Places the effect; moving xTransform later moves where it is drawn, since the render
            // component gets this same transform.
            xTransform = new TransformComponent(v2Position);
            // The echo's remains distort more and more as EchoOfMadnessAI plays its death.
            AnimatedRenderComponent xRC = enEffect == SortedAnimatedEffects._EnemyEffects_EchoDeathAnimation ? new PeriodicalDistortRC(this) : new AnimatedRenderComponent(this);
            // Hands the render component this effect's transform, so its position is the effect's.
            xRC.xTransform = xTransform;
            // From here on GetARC and Update reach the render component through this field.
            xRenderComponent = xRC;
            // A Chameleon has no sheet of its own, so nothing is loaded and animation 0 is not
            // started here; CreateChameleon fills the set and starts it.
            if (enEffect == SortedAnimatedEffects.Chameleon)
            {
                // Draws nothing until the animations it is given replace it.
                xRC.dixAnimations[0] = new Animation(0, 0, RenderMaster.txNullTex, Vector2.Zero);
            }
            else
            {
                // Subclasses move and end the effect themselves, so their animation keeps looping.
                Animation xAnim = SheetAnimation(0, GetTexture(enEffect, enRegion), GetType() == typeof(SortedAnimated) ? Animation.LoopSettings.Clamp : Animation.LoopSettings.Looping);
                // Matches by the member's name, so the blockade members from 200 to 214 qualify; a
                // new member with this prefix gets the close animation too and needs a sheet with
                // at least two rows of frames laid out the same way.
                if (enEffect.ToString().StartsWith("_Blocks_"))
                {
                    // A blockade stands until it is told to close, then goes away.
                    xAnim.enLoopSettings = Animation.LoopSettings.Looping;
                    // Built from the same texture as animation 0 and clamped, so once switched to
                    // it the closing plays once, reaches its end, and Update then destroys the
                    // effect since bDestroyAtEnd stays true.
                    xRC.dixAnimations[(ushort)RegularAnimations.LeftRight_Close] = SheetAnimation((ushort)RegularAnimations.LeftRight_Close, xAnim.txTexture, Animation.LoopSettings.Clamp);
                }
                else if (enEffect == SortedAnimatedEffects._SkillEffects_TwoHand_ThrownLantern || enEffect == SortedAnimatedEffects._EnemyEffects_AutumnProjectile_SmallParticle)
                {
                    // A thrown weapon lies where it landed until it is picked up, which plays its
                    // second animation on the same sheet (_Spells_ThrowInstance). The autumn
                    // hydras' homing shot carries such particles as its spores until it bursts,
                    // and its trail and burst play their second animation.
                    xAnim.enLoopSettings = Animation.LoopSettings.Looping;
                    // The second animation is clamped, so after a switch to it the effect plays it
                    // once and is then destroyed by Update, while animation 0 keeps looping in the
                    // meantime.
                    xRC.dixAnimations[1] = SheetAnimation(1, xAnim.txTexture, Animation.LoopSettings.Clamp);
                }
                else if (enEffect == SortedAnimatedEffects.FishingFloat)
                {
                    // The fishing float stays until its plate (FishingPlate) removes it, which
                    // switches it between hidden before the cast (4), flying (0), floating (1),
                    // landing or nibbled (2, then floating again) and bitten (3), all on its sheet.
                    bDestroyAtEnd = false;
                    // Looping keeps the flying float alive; with bDestroyAtEnd cleared nothing
                    // ends it here anyway.
                    xAnim.enLoopSettings = Animation.LoopSettings.Looping;
                    // Fills animations 1 to 4 from the sheet: 1, 3 and 4 loop, and only 2 is
                    // clamped so that it can end.
                    for (ushort i = 1; i <= 4; i++)
                        xRC.dixAnimations[i] = SheetAnimation(i, xAnim.txTexture, i == 2 ? Animation.LoopSettings.Clamp : Animation.LoopSettings.Looping);
                    // When the clamped animation 2 ends, this instruction plays animation 1, so a
                    // nibble or a landing plays once and the float goes back to floating on its
                    // own, e.g. 2 then 1 then 1 looping.
                    xRC.dixAnimations[2].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1f)));
                }
                else if (enEffect == SortedAnimatedEffects._Unique_TaiMing_Arcade_FakeMiniMimic_SuperJumpFiestaVersion)
                {
                    // The jump fiesta's mimic stands until its bagman, which gets its callbacks,
                    // has it leap (20 to 23: callback 1 at the end sends it flying), bash as it
                    // lands (28 to 31: callback 2 the shockwaves, 3 at the end takes the next spot
                    // and leaps again in 24 to 27: callback 1) or end (1), as the first stage
                    // mimic's set has them; its bagman removes it.
                    bDestroyAtEnd = false;
                    // Animation 0 loops so the mimic can stand still indefinitely between the
                    // jumps its bagman starts.
                    xAnim.enLoopSettings = Animation.LoopSettings.Looping;
                    // Animation 1 plays once and then holds its last frame; since bDestroyAtEnd is
                    // false it stays until its bagman removes it.
                    xRC.dixAnimations[1] = SheetAnimation(1, xAnim.txTexture, Animation.LoopSettings.Clamp);
                    // Builds twelve animations, 20 to 31, all clamped so each can reach its end
                    // and fire its callback.
                    for (ushort i = 20; i < 32; i++)
                    {
                        // Each uses the same sheet with its own ID, so the sheet must carry rows
                        // for all these IDs.
                        xRC.dixAnimations[i] = SheetAnimation(i, xAnim.txTexture, Animation.LoopSettings.Clamp);
                        // Only the landing bashes, 28 to 31, get the start callback 2 that is
                        // forwarded to the bagman for the shockwaves.
                        if (i >= 28)
                            xRC.dixAnimations[i].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 2f)));
                        // Tracing the choice: IDs 20 to 27 end with callback 1 (27 < 28), and 28
                        // to 31 end with callback 3. OnAnimationCallback forwards each to
                        // xForwardAnimationEventsTo, so the bagman must be set there for any of
                        // these to act.
                        xRC.dixAnimations[i].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, i < 28 ? 1f : 3f)));
                    }
                }
                else if (enEffect == SortedAnimatedEffects._SpellEffects_Support_DeathMarkAnimations)
                {
                    // The death mark's blade, meter (2 and 3), pre-blade and flames play the
                    // animations of this sheet that _Spells_DeathMarkInstance switches them to
                    // (0 to 13) and stay until it ends them; the blade's flash (5) goes back to 0,
                    // and the blade left to fade away (11) is gone at its end.
                    bDestroyAtEnd = false;
                    // Adds animations 1 to 13, all clamped; animation 0 is not changed here and
                    // stays clamped for a plain SortedAnimated. Since bDestroyAtEnd is false, each
                    // one holds its last frame until it is switched away from.
                    for (ushort i = 1; i < 14; i++)
                        xRC.dixAnimations[i] = SheetAnimation(i, xAnim.txTexture, Animation.LoopSettings.Clamp);
                    // The flash, 5, returns to animation 0 when it ends instead of holding its
                    // last frame.
                    xRC.dixAnimations[5].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SwitchAnimation, 0f)));
                    // The fading blade, 11, fires a destroy event at its end, the only way this
                    // effect ends by itself since bDestroyAtEnd is false.
                    xRC.dixAnimations[11].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.ToBeDestroyed)));
                }
                // Put in after the branches so their changes to xAnim's loop setting are part of
                // the stored animation 0.
                xRC.dixAnimations[0] = xAnim;
                // Starts animation 0 from its first frame; RestartIfPlaying makes sure of that
                // even if something already started it.
                xRC.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            }
            // Runs for every effect type, the Chameleon included; the layer choice is made inside
            // Register.
            Register();
        }

        /// <summary>
        /// Shows a whole texture as one frame without looking up any sheet. The type is set to
        /// Chameleon, so Clone later copies its animations through CreateChameleon; enRegion is
        /// left at its default.
        /// </summary>
        public SortedAnimated(Vector2 v2Position, Texture2D txTexture, Vector2 v2Offset, RenderMaster.SubRenderLayer enOverrideLayer)
        {
            this.enEffectType = SortedAnimatedEffects.Chameleon;
            this.enLayer = enOverrideLayer;
            // The same transform and render component setup as the main constructor, minus the
            // distorting echo variant.
            xTransform = new TransformComponent(v2Position);
            AnimatedRenderComponent xRC = new AnimatedRenderComponent(this);
            xRC.xTransform = xTransform;
            xRenderComponent = xRC;
            // One frame spanning the full texture size, with v2Offset as its origin and a looping
            // setting, so it stays on its single frame until something ends it.
            xRC.dixAnimations[0] = new Animation(0, 0, txTexture, v2Offset, 4, 1, txTexture.Width, txTexture.Height, 0, 0, 1, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            // Starts the single frame now; Update's end check then applies to this looping
            // animation.
            xRC.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            // Draws in enOverrideLayer, or nowhere for DoNotRegister, the same as the main
            // constructor.
            Register();
        }

        /// <summary>
        /// An effect that plays a copy of the given animation.
        /// </summary>
        public static SortedAnimated CreateChameleon(Vector2 v2Position, Animation xAnimation)
        {
            // The animation is keyed by its own ID, so the effect starts on the same ID it
            // carries.
            Dictionary<ushort, Animation> dix = new Dictionary<ushort, Animation>();
            dix[xAnimation.iID] = xAnimation;
            // Goes through the dictionary overload, which handles the copying and the start.
            return CreateChameleon(v2Position, xAnimation.iID, dix);
        }

        /// <summary>
        /// An effect that plays the given animations, starting with iStartAnimation.
        /// </summary>
        public static SortedAnimated CreateChameleon(Vector2 v2Position, ushort iStartAnimation, Dictionary<ushort, Animation> dixAnimations)
        {
            // Builds a Chameleon: a blank placeholder as animation 0, registered in the sorted
            // layer, with no sheet loaded.
            SortedAnimated xEffect = new SortedAnimated(v2Position, SortedAnimatedEffects.Chameleon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
            AnimatedRenderComponent xRC = (AnimatedRenderComponent)xEffect.xRenderComponent;
            // Copies the whole set in one pass; keys already in use, such as the placeholder at 0,
            // are overwritten by the given animation.
            foreach (KeyValuePair<ushort, Animation> kvp in dixAnimations)
            {
                // Stored under the same key as in the given set, through the animation's own
                // Clone, so the effect plays under those IDs; a set without key 0 leaves the blank
                // placeholder there.
                xRC.dixAnimations[kvp.Key] = kvp.Value.Clone();
            }
            // Starts the chosen animation from its first frame, which is needed because the
            // Chameleon branch in the constructor started nothing.
            xRC.SwitchAnimation(iStartAnimation, Animation.CancelOptions.RestartIfPlaying);
            // bDestroyAtEnd stays true, so Update ends the effect when its clamped animation
            // finishes; callers can clear it after this returns.
            return xEffect;
        }

        /// <summary>
        /// Loads the art of these effects now, so spawning them later does not wait on the disk.
        /// </summary>
        public static void PreLoadMany(params SortedAnimatedEffects[] aenEffects)
        {
            // The returned textures are thrown away; the loading itself is the point.
            foreach (SortedAnimatedEffects enEffect in aenEffects)
            {
                // Always goes through the global content (NotLoaded), so it helps effects created
                // without a region; an effect given a region loads from the region content, which
                // this does not touch.
                GetTexture(enEffect, Level.WorldRegion.NotLoaded);
            }
        }

        private static Texture2D GetTexture(SortedAnimatedEffects enEffect, Level.WorldRegion enRegion)
        {
            // Picks the shared content manager for region-less effects and the region content
            // manager otherwise, so the same name can be loaded in either.
            ContentManager xContent = enRegion == Level.WorldRegion.NotLoaded ? CAS.GlobalContent : CAS.RegionContent;
            // XNA's ContentManager keeps a loaded asset per name, so repeat loads of one sheet
            // reuse the first. The asset name is exactly the member name, e.g.
            // "Effects/SortedAnimated/WaterStep".
            return xContent.Load<Texture2D>("Effects/SortedAnimated/" + enEffect.ToString());
        }

        /// <summary>
        /// A sheet is a row of square cells when it is wider than high by a whole number of cells,
        /// else a single frame; the origin is the middle of a cell.
        /// </summary>
        private static Animation SheetAnimation(ushort iID, Texture2D txSheet, Animation.LoopSettings enLoop)
        {
            // Single-frame defaults, kept when the sheet is not a clean row of square cells.
            int iCellWidth = txSheet.Width;
            int iFrames = 1;
            // Example: a 128 by 32 sheet passes (128 > 32 and 128 % 32 == 0) and becomes 4 cells
            // of 32; a square 32 by 32 sheet fails the first test and stays one frame; a 100 by 30
            // sheet fails the second (100 % 30 = 10) and stays one 100 by 30 frame.
            if (txSheet.Width > txSheet.Height && txSheet.Width % txSheet.Height == 0)
            {
                // The cell is as wide as the sheet is high, which is what makes the cells square.
                iCellWidth = txSheet.Height;
                // Whole division is exact here, since the check above already made the remainder
                // zero.
                iFrames = txSheet.Width / txSheet.Height;
            }
            // The origin uses integer halves, so a 33 pixel cell gets 16; for the 128 by 32 sheet
            // the origin is (16, 16). The frame count is given twice, for the count and for the
            // last frame, so every cell of the row is played.
            return new Animation(iID, 0, txSheet, new Vector2(iCellWidth / 2, txSheet.Height / 2), 4, iFrames, iCellWidth, txSheet.Height, 0, 0, iFrames, enLoop, Animation.CancelOptions.IgnoreIfPlaying, true, true);
        }

        private void Register()
        {
            // Effects built with DoNotRegister are never handed to the render master here.
            if (enLayer == RenderMaster.SubRenderLayer.DoNotRegister)
                return;
            // Unregistered stands for the sorted layer; any other layer is registered as given.
            Program.game.xRenderMaster.RegisterComponent(enLayer == RenderMaster.SubRenderLayer.Unregistered ? RenderMaster.SubRenderLayer.Sorted : enLayer, xRenderComponent);
        }

        /// <summary>
        /// Flips the drawn sprite through the render component's setting, so flipping the effect
        /// affects every animation it plays.
        /// </summary>
        public SpriteEffects enSpriteEffect
        {
            get { return xRenderComponent.enSpriteEffect; }
            set { xRenderComponent.enSpriteEffect = value; }
        }

        /// <summary>
        /// Every constructor here puts an AnimatedRenderComponent (or the distorting kind derived
        /// from it) in xRenderComponent, so this only gives null if something else replaces the
        /// component.
        /// </summary>
        public AnimatedRenderComponent GetARC()
        {
            return xRenderComponent as AnimatedRenderComponent;
        }

        /// <summary>
        /// Animation callbacks, such as the mimic's 1, 2 and 3, reach the effect here and are
        /// passed on unchanged; with no receiver set they are dropped.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xForwardAnimationEventsTo != null)
                xForwardAnimationEventsTo.OnAnimationCallback(xIns);
        }

        /// <summary>
        /// Called by subclasses when they end; an ordinary effect leaves nothing behind.
        /// </summary>
        public virtual void Recall()
        {
        }

        public override void Update()
        {
            // The cast with as assumes the component is animated, as the constructors here set it;
            // a null would fail on the next line.
            AnimatedRenderComponent xRC = xRenderComponent as AnimatedRenderComponent;
            // The animation is advanced first, so the end check below sees this frame's state and
            // the effect can be flagged on the very frame its last cell finishes.
            xRC.Update();
            // Only effects that keep the default bDestroyAtEnd are ended here, and only once the
            // animation that is playing now reports its end, so a switch to an unfinished
            // animation postpones it.
            if (bDestroyAtEnd && xRC.GetCurrentAnimation().bAtEnd)
            {
                // The flag is set here but not undone if another animation starts later; the
                // owning list removes the effect.
                bToBeDestroyed = true;
            }
            // Runs after the end check, so the base update sees the flag in the same frame.
            base.Update();
        }

        public override IEffect Clone()
        {
            // Chameleons have no sheet to reload, so their animations are copied instead.
            if (enEffectType == SortedAnimatedEffects.Chameleon)
            {
                AnimatedRenderComponent xRC = (AnimatedRenderComponent)xRenderComponent;
                // The copy starts on the source's current animation from its first frame, is drawn
                // in the sorted layer whatever the source's layer, and keeps bDestroyAtEnd true
                // whatever the source had.
                return CreateChameleon(xTransform.v2Pos, xRC.iActiveAnimation, xRC.dixAnimations);
            }
            // Builds a plain SortedAnimated even when this is a subclass, so the copy gets the
            // base class's setup. The object initializer runs after the constructor, so the copied
            // bDestroyAtEnd wins over what the constructor set for the type.
            return new SortedAnimated(xTransform.v2Pos, enEffectType, enLayer, enRegion) { bDestroyAtEnd = this.bDestroyAtEnd };
        }
    }
}
