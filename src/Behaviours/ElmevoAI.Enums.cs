/*
 * Declares the action, action-group, form and key enumerations used by the ElmevoAI boss
 * behaviour, plus the constructor of its nested SwordSpawningDalbedexWaves class. The constructor
 * builds a sword effect from three animations that share one texture and attaches a shadow that
 * follows the effect's transform. Action members carry explicit integer values. Pairs named
 * _First/_Last (or First/Last) sit at the edges of contiguous runs of those values, grouping
 * actions by form and by kind of meta step.
 */
using System; //Required for basic operations.
using System.Collections.Generic; //Required for Dictionaries.
using Microsoft.Xna.Framework; //Required for basic vectors.
using Microsoft.Xna.Framework.Graphics; //Required for textures.
namespace Behaviours {
    public partial class ElmevoAI : EnemyBehaviour {
        public partial class SwordSpawningDalbedexWaves {
            /// <summary>
            /// Stores the target position, stores iTimeToActivation in iActivateAt as given with no
            /// offset added, then builds and registers the visual sword; v2SpawnPosition only
            /// places the effect and is not kept.
            /// </summary>
            public SwordSpawningDalbedexWaves(Vector2 v2SpawnPosition, Vector2 v2TargetPosition, int iTimeToActivation){
                this.v2TargetPosition = v2TargetPosition;
                this.iActivateAt = iTimeToActivation;
                // Keys 0, 1 and 2 are the animation IDs handed to the chameleon effect. All three
                // read the same texture, share the Vector2 (13, 107) and clamp instead of looping.
                // Animations 1 and 2 each carry an instruction that fires at animation start and
                // jumps to frame 2 and frame 12 respectively, so they begin partway into their
                // frames.
                Dictionary<ushort, SoG.Animation> dxAnimations = new Dictionary<ushort, SoG.Animation> {
                    { 0, new SoG.Animation(0, 1, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/GroundSword/Sword"), new Vector2(13f, 107f), 4, 1, 26, 108, 0, 0, 19, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.UseAnimationDefault, true, false) },
                    { 1, new SoG.Animation(1, 1, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/GroundSword/Sword"), new Vector2(13f, 107f), 2, 11, 26, 108, 0, 0, 19, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.UseAnimationDefault, true, false, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.GoToFrame, 2))) },
                    { 2, new SoG.Animation(2, 1, SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/GroundSword/Sword"), new Vector2(13f, 107f), 4, 19, 26, 108, 0, 0, 19, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.UseAnimationDefault, true, false, new SoG.AnimationInstruction(new SoG.AnimInsCriteria(SoG.AnimInsCriteria.Criteria.TriggerAtStart), new SoG.AnimInsEvent(SoG.AnimInsEvent.EventType.GoToFrame, 12))) }
                };
                // The effect is created at the spawn position from the dictionary above and handed
                // to the effect master; the returned instance is kept in xSwordEffect, which the
                // shadow below reads for its transform.
                xSwordEffect = SoG.Program.game._EffectMaster_AddEffect(SoG.SortedAnimated.CreateChameleon(v2SpawnPosition, 0, dxAnimations));
                // With bDestroyAtEnd cleared, the end of a clamped animation does not by this flag
                // end the effect, so removing it is left to code holding xSwordEffect.
                xSwordEffect.bDestroyAtEnd = false;
                // Zeroing the Y render offset draws the sword at its transform position with no
                // vertical lift.
                xSwordEffect.xRenderComponent.v2OffsetRenderPos.Y = 0f;
                // The shadow is built on xSwordEffect.xTransform, so it moves with the sword; this
                // has to come after the effect is created because xSwordEffect is read here.
                rcShadow = new SoG.StaticRenderComponent(SoG.CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), xSwordEffect.xTransform);
                SoG.Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60); rcShadow.fAlpha = 0.65f;
            }
        }
        /// <summary>
        /// Every member has an explicit value, so inserting a name does not renumber the rest. C#
        /// allows two names with one value, so a new member needs an unused value or it will
        /// compare equal to an existing one. Values run from 0 to 241 with no gaps.
        /// </summary>
        public enum Action : int {
              /// <summary>
              /// The generic states sit at 0–5, with GoIntoNewAction at 0, which is also the
              /// default value of any uninitialised Action field.
              /// </summary>
              GoIntoNewAction = 0,      Chillin = 1,    Walkin = 2,     NormalAttack = 3,
             TakingDamage = 4,     SpecialAttack = 5,
            
              /// <summary>
              /// Two flight test sequences, each a run of consecutive values: FlyTestA uses 6–9 and
              /// FlyTestB uses 10–12.
              /// </summary>
              FlyTestA_Start = 6,  FlyTestA_InAirWaiting = 7,  FlyTestA_GoAirStrike = 8,  FlyTestA_Return = 9,
              FlyTestB_Start = 10,  FlyTestB_PositionForDash = 11,  FlyTestB_Dashing = 12,
            /* Animations */
             Cosmetic_First = 13,  TurnToColor_Red = 14,  TurnToColor_Gray = 15,  TurnToColor_Green = 16,  TurnToColor_Default = 17,
             /// <summary>
             /// Cosmetic_First (13) and Cosmetic_Last (25) bracket the colour and hair-speed
             /// actions 14–24. A member added between them must take a value inside that run, and
             /// the pair's values must move with it, or the bracket no longer covers it.
             /// </summary>
             ChangeHairSpeed_Default = 18,  ChangeHairSpeed_Slow = 19,  ChangeHairSpeed_Slower = 20,  ChangeHairSpeed_Slowest = 21,
             ChangeHairSpeed_Fast = 22,  ChangeHairSpeed_Faster = 23,  ChangeHairSpeed_Fastest = 24,  Cosmetic_Last = 25,
             /// <summary>
             /// Small_ members from 26 to 52 cover the small form's sub-states. Multi-step moves
             /// take consecutive values, and each block comment gives the step count; for example,
             /// the four SpiritSlash steps sit at 48–51.
             /// </summary>
             Small_Run = 26,  Small_RunFast = 27,  Small_AttackA = 28,  Small_AttackB = 29,  Small_AttackC = 30,  Small_LaughingTaunt = 31,
             Small_LaughingTaunt_CounterAttack = 32,  Small_LaughingTaunt_PerfectGuarded = 33,  Small_LaughingTaunt_PerfectGuardedRecover = 34,
             Small_FireConeBlast = 35,  Small_DashIntoBIGFromSide = 36,  Small_Overhead = 37,  Small_OverheadRecovery = 38,
            /* Central Laser Blast (2). */
             Small_CentralLaserBlastPreStartup = 39,  Small_CentralLaserBlastStartup = 40,  Small_CentralLaserBlastEnd = 41,
             Small_CentralLaserBlastRecoverEnd = 42,
            /* Mega Bullet Bounce (3). */
             Small_MegaBulletBounce_Start = 43,  Small_MegaBulletBounce_Bouncing = 44,  Small_MegaBulletBounce_End = 45,
            /* Bishop Swords (2). */
             Small_BishopSwordThrow_Prepare = 46,  Small_BishopSwordThrow_Thrown = 47,
            /* Small SpiritSlash (4) */
             Small_SpiritSlash_Startup = 48,  Small_SpiritSlash_DashSoon = 49,  Small_SpiritSlash_Dashing = 50,  Small_SpiritSlash_FinalPlunge = 51,
             /// <summary>
             /// Small_TransformingToBig (52) is the last Small_ value before the Big_ block starts
             /// at 53.
             /// </summary>
             Small_TransformingToBig = 52,

             /// <summary>
             /// Big_ actions run from 53 to 79, and left and right variants of the fan throws and
             /// black-wing swings sit next to each other at 53–54 and 57–60.
             /// </summary>
             Big_FanThrow_StraightFromRight = 53,  Big_FanThrow_StraightFromLeft = 54,
             Big_FanThrow_StraightFromBothSides_NoGap = 55,  Big_FanThrow_StraightFromBothSides_NoGap_Slow = 56,
             Big_BlackWing_RightToLeftPrepare = 57,  Big_BlackWing_LeftToRightPrepare = 58,
             Big_BlackWing_RightToLeftSwing = 59,  Big_BlackWing_LeftToRightSwing = 60,

            /* Black Bullet Hell (3) */
             Big_BlackBulletHell_Startup = 61,  Big_BlackBulletHell_Going = 62,  Big_BlackBulletHell_End = 63,
             Big_DashRecovery = 64,
            /* Whirlslash (3) */
             Big_Whirlslash_Startup = 65,  Big_Whirlslash_Slashing = 66,  Big_Whirlslash_End = 67,
             Big_TransformingToSmall = 68,  Big_ArmRaised_Laser = 69,  Big_ArmRaised_LaserBothSides = 70,

            /* [Sky High] */
             Big_Flying_SkyHigh_PrepareTakeoff = 71,  Big_Flying_SkyHigh_BlastIntoAir = 72,  Big_Flying_SkyHigh_InSpace = 73,
             Big_Flying_SkyHigh_CameraDownBelow_BishopSpears = 74,  Big_Flying_SkyHigh_BishopsAreSpawning = 75,  Big_Flying_SkyHigh_CrashDown = 76,
            /* [Big Air Dashing] */
             Big_Flying_ThrowThingCauseDalbedexRipples = 77,  Big_Flying_ThrowReboundingWeapon = 78,
             Big_Flying_DiveDownOffScreen = 79,


             /// <summary>
             /// Giant_ actions take 80–88; the two _OLD members still occupy 87 and 88, so
             /// Meta_Global_First follows at 89.
             /// </summary>
             Giant_AppearingFromBelow = 80,  Giant_DivingIntoSpaceForPhase3 = 81,
             Giant_Pattern_SmashAndSlideSetup = 82,  Giant_Pattern_SmashAndSlideDuring = 83,  Giant_Pattern_SmashAndSlideEnd = 84,
             Giant_Pattern_FaceLaserFiesta_Preparing = 85,  Giant_Pattern_FaceLaserFiesta_Firing = 86,
             Giant_Pattern_ButterflyLaserFiesta_MoveToPosition_OLD = 87,  Giant_Pattern_ButterflyLaserFiesta_Firing_OLD = 88,

            /* - Meta Actions - */
            // Special global ones.
             Meta_Global_First = 89,
                /// <summary>
                /// Meta_Global_First (89) and Meta_Global_Last (97) bound the global meta actions
                /// 90–96; the phase and defeat actions at 98–102 lie outside that pair.
                /// </summary>
                Meta_Global_CreateRandomSourceOfDalbedexRipple = 90,
                Meta_Global_FanThrow_StraightFromRight = 91,  Meta_Global_FanThrow_StraightFromLeft = 92,
                Meta_Global_FanThrow_StraightFromBothSides_NoGap = 93,  Meta_Global_FanThrow_StraightFromBothSides_NoGap_Slow = 94,
                Meta_Global_CreateBendingSideFanSpawner = 95, Meta_Global_StopBendingSideFanSpawner = 96,
             Meta_Global_Last = 97,

             Meta_Global_Phase1To2Transition = 98,  Meta_Global_BeginPhase2 = 99,  Meta_Global_BeginPhase3 = 100,
             Meta_Global_Debug_SkipToPhase3 = 101,  Meta_Global_EndIfDefeated = 102,

            // Relevant for meta actions.
             Meta_RelevantActionsStart = 103,
             /// <summary>
             /// Meta_RelevantActionsStart (103) sits just above this line, so every value from 104
             /// upward is greater than it. Meta_SpawnEnemy_Spawn_First (104) and
             /// Meta_SpawnEnemy_Spawn_Last (108) bound the three enemy spawns at 105–107.
             /// </summary>
             Meta_SpawnEnemy_Spawn_First = 104,
                Meta_SpawnEnemy_SpawnBoar = 105,       Meta_SpawnEnemy_SpawnRabby = 106, Meta_SpawnEnemy_SpawnPlanteaHostilis = 107,
             Meta_SpawnEnemy_Spawn_Last = 108,
             /// <summary>
             /// The modifier block runs from Meta_MODIFIER_First (109) to Meta_MODIFIER_Last (122)
             /// and encloses 110–121, including the target-position modifiers at 117–121.
             /// </summary>
             Meta_MODIFIER_First = 109,  Meta_MODIFIER_EasyModifyNext = 110,  Meta_MODIFIER_Fiery = 111,  Meta_MODIFIER_Plus1 = 112,
             Meta_MODIFIER_Plus2 = 113,  Meta_MODIFIER_Plus3 = 114,  Meta_MODIFIER_AddDelay = 115,  Meta_MODIFIER_AutoRestore = 116,
             Meta_MODIFIER_Target_TopLeft = 117,
             Meta_MODIFIER_Target_TopRight = 118,  Meta_MODIFIER_Target_TopMid = 119,  Meta_MODIFIER_Target_TopFarthestCorner = 120,
             Meta_MODIFIER_Target_CantReachBot = 121,  Meta_MODIFIER_Last = 122,

             /// <summary>
             /// Wait actions 124–130 lie between Meta_Global_WaitFirst (123) and
             /// Meta_Global_WaitLast (131), with the two WaitUntil members at the end of the run
             /// after the fixed waits.
             /// </summary>
             Meta_Global_WaitFirst = 123,
                Meta_Global_Wait300 = 124,  Meta_Global_Wait120 = 125,  Meta_Global_Wait60 = 126,  Meta_Global_Wait30 = 127,  Meta_Global_Wait15 = 128,
                Meta_Global_WaitUntil_SpawnedAddsAreDead = 129,  Meta_Global_WaitUntil_AllHandsAreIdling = 130,
             Meta_Global_WaitLast = 131,
            
             /// <summary>
             /// Meta_Small_First (132) and Meta_Small_Last (153) bound the small form's meta
             /// actions 133–152.
             /// </summary>
             Meta_Small_First = 132,
                Meta_Small_ChaseForThreeAttacks = 133,  Meta_Small_RecoverFromAttackC = 134,
                Meta_Small_MarinoDash = 135,  Meta_Small_MarinoLaugh = 136,  Meta_Small_DalbedexOverhead = 137,  Meta_Small_DalbedexOverheadRUNFIRST = 138, Meta_Small_SpinAttack = 139,
                Meta_Small_FireConeBlast = 140, Meta_Small_FireConeBlast_Recover = 141, Meta_Small_DashIntoBIGFromSide = 142,
                Meta_Small_CentralLaserBlast_Start = 143, Meta_Small_CentralLaserBlast_End = 144, Meta_Small_CentralLaserBlast_Recover = 145,
                Meta_Small_MegaBulletBounce = 146, Meta_Small_ThrowBishopSwords = 147,
                Meta_Small_SpiritSlash_Begin = 148,  Meta_Small_SpiritSlash_Strike = 149,  Meta_Small_SpiritSlash_FinalPlunge = 150,  Meta_Small_SpiritSlash_Recover = 151,
                Meta_Small_TransformToBig = 152,
             Meta_Small_Last = 153,

             /// <summary>
             /// Meta_Big_First (154) and Meta_Big_Last (186) bound 155–185. That run contains the
             /// air block below, so a value such as 180 lies inside both the Big and the air
             /// brackets.
             /// </summary>
             Meta_Big_First = 154,
                Meta_Big_DashIntoSMALL = 155,
                Meta_Big_TeleportTopMid = 156,  Meta_Big_TeleportTopLeft = 157,  Meta_Big_TeleportTopRight = 158,  Meta_Big_TeleportTopFarthestCorner = 159,
                Meta_Big_BlackWingSwipeLeftToRight = 160,  Meta_Big_BlackWingSwipeRightToLeft = 161,
                Meta_Big_BlackWingSwipeRecoverPT1 = 162,  Meta_Big_BlackWingSwipeRecoverPT2 = 163,
                Meta_Big_ThrowStraightSideFans_BothSides = 164,  Meta_Big_ThrowStraightSideFans_BothSides_Slow = 165,
                Meta_Big_ThrowStraightSideFans_Right = 166,  Meta_Big_ThrowStraightSideFans_Left = 167,
                Meta_Big_BlackBulletHell = 168,  Meta_Big_Whirlslash = 169,  Meta_Big_RaisedHandLaser = 170,  Meta_Big_RaisedHandLaser_BothHands = 171,
                Meta_Big_EndRecovery = 172, Meta_Big_TransformToSmall = 173,
                // Air attack types.
                Meta_Big_QuickFly = 174,
                    /// <summary>
                    /// Meta_Big_AirFirst (175) and Meta_Big_AirLast (185) bound 176–184.
                    /// Meta_Big_QuickFly at 174 is inside the Big run but below AirFirst, so it
                    /// falls outside the air bracket.
                    /// </summary>
                    Meta_Big_AirFirst = 175,
                    Meta_Big_SkyHigh_Launch = 176,  Meta_Big_SkyHigh_BishopStrikes = 177,  Meta_Big_SkyHigh_CrashDown = 178,  Meta_Big_SkyHigh_Recover = 179,
                    Meta_Big_AirDash_RandomLanes = 180,  Meta_Big_AirDash_TargetPlayer = 181,  Meta_Big_AirDash_TurnIntoIdle = 182,
                    Meta_Big_AirSwordThrow_Rebounding = 183, Meta_Big_AirDiveDownOffScreen = 184,
                    Meta_Big_AirLast = 185,
                Meta_Big_Last = 186,


             /// <summary>
             /// Meta_Giant_First (187) and Meta_Giant_Last (221) bound the giant meta actions
             /// 188–220.
             /// </summary>
             Meta_Giant_First = 187,
                Meta_Giant_AppearFromBelow = 188,
                 Meta_Giant_SmashPlayer_RightHand = 189,  Meta_Giant_SmashPlayer_LeftHand = 190,
                 Meta_Giant_SmashPosition_RightSide = 191,  Meta_Giant_SmashPosition_LeftSide = 192,
                 Meta_Giant_Smash_BonusSmashOne = 193, Meta_Giant_Smash_BonusSmashAll = 194,
                 Meta_Giant_Smash_TripleSmashAcross = 195, Meta_Giant_Smash_TripleSmashAcross_ForceLeft = 196, Meta_Giant_Smash_TripleSmashAcross_ForceRight = 197,
                 Meta_Giant_Smash_InterlacedSmash = 198, Meta_Giant_Smash_InterlacedSmash_ForceLeft = 199, Meta_Giant_Smash_InterlacedSmash_ForceRight = 200,
                 Meta_Giant_Smash_RestoreAllSmashIdleHands_DragAcross = 201, Meta_Giant_Smash_RestoreAllSmashIdleHands_Harmless = 202,
                Meta_Giant_Clap_PairFlying = 203, Meta_Giant_Clap_PairSmashedIdle = 204, Meta_Giant_Clap_SeparateToSides = 205,
                Meta_Giant_LaserPalm_LaserRandom = 206, Meta_Giant_LaserPalm_MoveIntoCornerPosition_Right = 207, Meta_Giant_LaserPalm_MoveIntoCornerPosition_Left = 208,
                Meta_Giant_LaserPalm_FireLaserFan_Right = 209, Meta_Giant_LaserPalm_FireLaserFan_Left = 210, Meta_Giant_LaserPalm_RestoreAllLaserhands = 211,
                Meta_Giant_ExtendedPattern_ClapButterflyOpenToLaserFiesta = 212,
                Meta_Giant_ExtendedPattern_SmashAndSlide = 213,  Meta_Giant_ExtendedPattern_FaceEyeLasers = 214,
                Meta_Giant_FingerGun_ShootAtPlayer_Left = 215, Meta_Giant_FingerGun_ShootAtPlayer_Right = 216, Meta_Giant_FingerGun_RestoreAllGuns = 217,
                Meta_Giant_DiceToss_Random = 218,  Meta_Giant_DiceToss_Fire = 219,
                Meta_Giant_GoToPhase3_FlyIntoSpace = 220,
             Meta_Giant_Last = 221,
             /// <summary>
             /// Members from here on take one value each, 222 to 241, all above Meta_Giant_Last, so
             /// they fall outside every _First/_Last pair declared above.
             /// </summary>
             Small_Perform = 222,
             Small_Leaping = 223,
             Small_LaughAndSwipe_Intro = 224,
             Small_LaughAndSwipe_IntroChange = 225,
             Small_to_Big = 226,
             Small_ToBigPart2 = 227,
             Small_ToGiant = 228,
             WaitSmall = 229,
             Big_ReadyForBig = 230,
             Big_ToGiant = 231,
             Tell_Big7 = 232,
             Giant_Perform = 233,
             Giant_ReadyForSpecialMove = 234,
             Giant_LavaDung = 235,
             Giant_ToSmall = 236,
             Tell_Giant_Dark5 = 237,
             WaitGiant = 238,
             Meta_SpawnEnemy_SpawnGreenSlime = 239,
             SpawnEmphasis = 240,
             RenderMoreIntenseLighting = 241,
        }

        /// <summary>
        /// Groups take the values 0–39 with no gaps.
        /// </summary>
        public enum ActionGroup : int {
             Big_BlackBulletHellA = 0,    Big_DoubleReboundSwordAndAirDashes = 1,    Big_RaisedHandLaserTwoTimesInRow = 2,    Big_SideFansAndAirDashes = 3,    Big_ThreeSimpleBlackwingSwipes = 4,
             Big_BendingSideFansAndCentralLaser = 5,    Big_SkyHigh = 6,    Big_SimpleTripleAirDash = 7,
             Small_MeleeThenFireConeBlast = 8,    Big_AirDashesWithRippleSwords = 9,  Small_CentralLaserWithRippleSwords = 10,  Small_BishopSwordThrows = 11,
             Giga_SmashFour_ThenTripleBonusSmash = 12,  Giga_DiceTossAndFingerguns = 13,  Giga_FingerGunsAndSmashes = 14,  Giga_SmashThenLaserAcrossThenBonusSmashes = 15,
             Giga_OneQuickTripleSmashAcross = 16,  Giga_QuickSmashThenInterlacedSmash = 17,  Giga_ExtendedLaserPattern = 18,  Giga_WholeLotOfTripleSmashAcross = 19,
             Giga_ExtendedPattern_SmashAndSlide = 20, Giga_ExtendedPattern_InterlacedSmash = 21,

             /// <summary>
             /// Entries 22–33 repeat the names of groups 0–11 with a _Phase3Ver suffix in reverse
             /// order, so base group n lines up with 33 − n; for example, Big_SkyHigh at 6 and
             /// Big_SkyHigh_Phase3Ver at 27.
             /// </summary>
             Small_BishopSwordThrows_Phase3Ver = 22, Small_CentralLaserWithRippleSwords_Phase3Ver = 23, Big_AirDashesWithRippleSwords_Phase3Ver = 24,
             Small_MeleeThenFireConeBlast_Phase3Ver = 25, Big_SimpleTripleAirDash_Phase3Ver = 26, Big_SkyHigh_Phase3Ver = 27,
             Big_BendingSideFansAndCentralLaser_Phase3Ver = 28, Big_ThreeSimpleBlackwingSwipes_Phase3Ver = 29, Big_SideFansAndAirDashes_Phase3Ver = 30,
             Big_RaisedHandLaserTwoTimesInRow_Phase3Ver = 31,  Big_DoubleReboundSwordAndAirDashes_Phase3Ver = 32, Big_BlackBulletHellA_Phase3Ver = 33,

             Big_Phase3_LaserHandPattern = 34,  Big_Phase3_TripleSmashesThrowsAndDashes = 35,
             
             Small_SpiritSlash = 36,  Small_CentralLaserWithSmashingHands = 37, Big_DoubleReboundSwordAndAirDashes_AllBurn = 38,
             
             Small_Phase3BishopsAndHandLasers = 39,
        }
        
        /// <summary>
        /// Small, Big and Giant take 0–2, and NULL at 3 is one value past them. Because NULL is not
        /// 0, an uninitialised Form field holds Small, not NULL.
        /// </summary>
        public enum Form : int {
            Small = 0,  Big = 1,  Giant = 2,  NULL = 3,
        }

        /// <summary>
        /// Holds a single member, RunQueueAction, at 0, which is also the default for an
        /// uninitialised VKeys value.
        /// </summary>
        public enum VKeys : int {
            RunQueueAction = 0,
        }
    }
}
