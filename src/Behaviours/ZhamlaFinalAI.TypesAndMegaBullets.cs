/*
 * Holds the enums and small helper types of the final Zhamla boss behaviour, together with its
 * mega-bullet spawners, its game-over hint choice and two per-effect state classes. The enums fix
 * the byte values for server instructions, the boss's own packets, client orders and action
 * states. ActionGroup and ActionGroupDefinition describe grouped action lists, each with
 * follow-ups, finishers, a weight and a wind flag. Both FireMegaBullet methods do nothing on
 * clients; elsewhere they spawn a bullet above the boss and set its collider, stats and lifetime
 * from the owner's attack. HelixLightning is stepped once per Update call until it raises
 * bDestroy, and InfernoWindBackgroundPiece keeps random offsets that trail behind a wind spell.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    public partial class ZhamlaFinalAI : EnemyBehaviour
    {
        /// <summary>
        /// Instruction numbers handled by InstructionsFromServer.
        /// </summary>
        public enum Instruction : byte
        {
            /// <summary>
            /// Each value is explicit and the list has gaps, so adding a member never renumbers the
            /// others, but changing an existing number changes which instruction that number
            /// selects.
            /// </summary>
            FlyingJump_LandingSpotMarker = 1,
            SwordThrow_Throw = 11,
            SwordThrow_TargetMarker = 12,
            TeleportRandomly = 14,
            Summon_EndBulletPattern = 26,
            ZhamlaCloneAttack_Teleported = 29,
            FlyingJump_Land = 35,
            AttackMove_OnPerform = 37,
            SideAirDash_TurnInvisibleAnimationForIceJump = 39,
            ZhamlaFrostySummon = 44,
            TopOrBottomInferno_End = 52,
            FlyingJump_Crashdown = 54,
            StealBarrier_Failed = 69
        }
        /// <summary>
        /// Sub-instructions of the boss's own network messages (OnAdvancedNetworkMessage).
        /// </summary>
        public enum PacketInstructions : byte
        {
            ZhamlaFinal_SendHelixLightning = 2,
        }
        /// <summary>
        /// Instruction numbers of the client orders sent from the action code (and the battle bag's storm).
        /// </summary>
        public enum WatcherDefinitions : byte
        {
            /// <summary>
            /// Zhambag_ActivateStorm is 0, so a default or zero-filled value of this enum reads as
            /// that member.
            /// </summary>
            Zhambag_ActivateStorm = 0,
            JumpToSwordStart = 1,
            ThornSpawnData = 24,
            FireWindDirection = 34,
            FireBloomDirSeed = 61
        }

        /// <summary>
        /// None of these members has an explicit value, so each takes its position in the list,
        /// counting from 0. Inserting, removing or reordering a member renumbers every member after
        /// it, and because the type is byte, the list can hold at most 256 members.
        /// </summary>
        public enum Action : byte
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,

            Dying_Start,
            Dying_FlyingUp,
            Dying_ReachedFallDownPos,
            Dying_FallingDown,
            Dying_Fallen_NoControl,

            PrepareForSwordStrike_StartJump,
            PrepareForSwordStrike_Jump,
            PrepareForSwordStrike_Waiting,
            Modifier_SwordStrike_ShadowClone,

            Meta_SwordStrike_Dash,
            Meta_SwordStrike_Dash_Immediate,

            SwordThrow_Prepare,
            Meta_SwordThrow_Throw,
            SwordThrow_Middlestage,
            SwordThrow_RecoverSword,

            PostGameOver,

            Meta_Heal,

            Meta_DebugBraazletDrop,
            Meta_RecoverFromBraazletDrop,

            Meta_TransitionToSummonPhase,
            Meta_TransitionFromSummonPhase,

            Magic_Prepare,
            Magic_Cast,
            Magic_Cast_Meteor,
            Magic_Cast_Earth,
            Magic_Cast_Ice,
            Magic_Cast_Lightning,

            Meta_TeleportRandomly,
            Meta_TeleportToMiddle,
            Meta_TeleportToMiddle_EXACT,
            Meta_TeleportToTopMid_EXACT,

            Meta_BulletHell,

            Meta_WaitStart,
            Meta_MinimalWait,
            Meta_SuperShortWait,
            Meta_ShortWait,
            Meta_MediumWait,
            Meta_OpeningWait,
            Meta_WaitEnd,

            Meta_SpaceJump,
            Meta_SpaceJump_PostBraazlet,
            SpaceJump_Go,
            SpaceJump_Land,
            SpaceJump_Land_DontMove,
            SpaceJump_Recovery,

            Meta_StealBarrier,
            StealBarrier_Prepare,
            StealBarrier_Go,
            StealBarrier_Recover,

            Meta_StealHealthPot,
            StealHealthPot_Prepare,
            StealHealthPot_Go,
            StealHealthPot_Recover,

            Meta_AttackDash,
            AttackDash_Prepare,
            AttackDash_Go,
            AttackDash_Moving,
            AttackDash_Recover,

            Meta_SideAirDash,
            SideAirDash_Prepare,
            SideAirDash_GoingUp,
            SideAirDash_Go,
            SideAirDash_Recover,

            Meta_ThrowFireBloom,
            ThrowFireBloom_Prepare,
            ThrowFireBloom_Go,
            ThrowFireBloom_Recover,

            Meta_ScreenWideFireBloom,
            ScreenWideFireBloom_Prepare,
            ScreenWideFireBloom_Go,
            ScreenWideFireBloom_Recover,

            Modifier_GigaEarthSpike_ShorterDuration,
            Modifier_GigaEarthSpike_SpawnAdditional,
            Meta_GigaEarthSpike,
            GigaEarthSpike_Prepare,
            GigaEarthSpike_Go,
            GigaEarthSpike_Recover,

            Meta_BlinkSlash,
            BlinkSlash_Go,

            Meta_EliteEchoAttack,
            EliteEchoAttack_Prepare,
            EliteEchoAttack_CloneSoon,
            EliteEchoAttack_InCloneSequence,
            EliteEchoAttack_SwingImminent,
            EliteEchoAttack_Recover,

            Meta_FireWind,
            FireWind_Prepare,
            FireWind_Go,
            FireWind_Recover,

            Modifier_IceWindIncreasedDuration,
            Meta_IceWind,
            Meta_IceWindAtStart,
            IceWind_Prepare,
            IceWind_Go,
            IceWind_Recover,

            Meta_SummonPhaseStart,
            SummonSequence_Idle,
            SummonSequence_SummoningVine,
            SummonSequence_SummoningRanged,

            Modifier_HelixLightning_ExtraHelix,
            Meta_HelixLightning,

            Meta_LightningStorm,
            Meta_EndLightningStorm,

            Meta_SummonPlant,
            SummonPlant_Prepare,
            SummonPlant_Go,
            SummonPlant_Recover,

            Meta_SummonCloud,
            SummonCloud_Prepare,
            SummonCloud_Go,
            SummonCloud_Recover,

            Meta_SummonFrostyFAKE,
            SummonFrostyFAKE_Prepare,
            SummonFrostyFAKE_Go,
            SummonFrostyFAKE_Recover,

            Meta_MediumAmalet_Random,
            Meta_MediumAmalet_LaserEvilEyeStyle_Chaos,
            Meta_MediumAmalet_LaserFanMegaBullets,
            Meta_MediumAmalet_LaserFanTargetingBullets,
            Meta_MediumAmalet_LaserFanRegularBullets,
            Meta_MediumAmalet_BulletHellComboA,
            Meta_MediumAmalet_LastQA,

            MediumAmalet_Prepare,

            Meta_QuickAmalet_Random,
            Meta_QuickAmalet_LaserFan,
            Meta_QuickAmalet_LaserChaos,
            Meta_QuickAmalet_MegaBullets,
            Meta_QuickAmalet_RegularBullets,
            Meta_QuickAmalet_OrbitBullets,
            Meta_QuickAmalet_HomingBullets,
            Meta_QuickAmalet_LastQA,

            QuickAmalet_Prepare,
            QuickAmalet_Go,
            QuickAmalet_Recover,

            Meta_MoveToMiddleIfNecessary,

            SpinMoveTo_Prepare,
            SpinMoveTo_Go,
            SpinMoveTo_Recover,

            Meta_RecoverFromAction,
            Meta_RecoverFromAction_Quickly,

            MetaMeta_RemoveThisAfterUsedOnce,
            Action_AimedExplode,
            Action_ClimaxBlast_Self,
            Action_Delay1Sec,
            Action_Explode,
            Action_ExplodeAtPlayer_FirstPositionTracking,
            Action_ForceField,
            Action_MeteorShower,
            Action_SlowBlast_Self,
            Action_TripleSlowBlast,
            Attack_BoneThrow,
            Attack_Dual,
            BounceLine1,
            BounceLine2,
            Camera_Shake_Gigantic,
            DashErraticMoves,
            Dash_Away_From_Player,
            Dash_Tangent_AroundPlayer,
            Dash_Tangent_To_Player_Left,
            Dash_Tangent_To_Player_Right,
            Dash_Towards_Player_Mid,
            Dash_Towards_Player_Wide,
            EmptyAction,
            Explode_At_Randomly_Targeted_Slowpoke,
            HelixWall,
            HexedCoffinSpell,
            LightningSwingDouble,
            LightningSwingSingle,
            Lightning_Rain,
            Meta_AddCooldownToEnd,
            Meta_AmuletReqConfirm,
            Meta_EnterSummoningPhase,
            Meta_OrigamiGuidedCage_End_Dashless,
            Meta_QuickAmalet_Slow_ShotPair,
            Meta_SideSlam,
            Meta_SideSlam_Final,
            Meta_SlamFist,
            Meta_SlamFist_Windup,
            SelfSpeedDecrease2f,
            SelfSpeedIncrease1f,
            SelfSpeedIncrease2f,
            SelfSpeedIncrease3f,
            SelfSpeedIncrease4f,
            SetAllAttacksToGrey,
            SetAllAttacksToRetail,
            SetAllAttacksToWinter,
            Shockwave_PreCreate,
            SpamDashAttack3,
            Summon_BarrierWave,
            Summon_FirePillars,
            Summon_HelixLightning,
            Summon_HoverBombard,
            Summon_Kraken,
            Summon_LochNess,
            Summon_Parabolic_Barrage,
            Summon_Pecking_Fireworm,
            Summon_PumpkinAttack,
            Summon_Thorns_earth_spike,
            Summon_TopSword,
            Summon_Turret,
            SwordOrbit_Idle,
            WaitForAnimationToEnd,
            Wait_TeleporterCooldown,
            frost_snow_blast,
            pecking_fireworm_straight_line,
        }

        /// <summary>
        /// The values are implicit ints counting from 0 in declaration order, so reordering changes
        /// the number behind each group.
        /// </summary>
        public enum ActionGroup
        {
            DoubleScreenDash,
            IceWindStart,
            CloudSingleSwing,
            TripleSwing,
            FrostySmashAndSpaceJump,
            RandomMediumBullets,
            RandomQuickBullets,
            IceJump,
            DashThrowDash,
            FrostySmashCloudSwing,

            Finisher_MediumBullet,
            Finisher_SpaceJump,
            Finisher_UltraSpinSwing,
            CloudLightningSeq,
            CloudLightningSeq_Long,
            FrostSnowBlast,
        }

        /// <summary>
        /// Plain holder for one group: the action list, the groups listed as follow-ups and as
        /// finishers, an int weight and a bool named for wind. It has no behaviour of its own.
        /// </summary>
        public class ActionGroupDefinition
        {
            public List<Action> lenActions;
            public List<ActionGroup> lenFollowUps;
            public List<ActionGroup> lenFinishers;
            public int iPatternWeight;
            public bool bAllowedDuringWind;

            /// <summary>
            /// The optional parameters default to a wind flag of true and a weight of 1. The three
            /// lists are stored by reference, not copied, so later edits to a list the caller
            /// passed in also show up here.
            /// </summary>
            public ActionGroupDefinition(List<Action> lenActions, List<ActionGroup> lenFollowUps, List<ActionGroup> lenFinishers, bool bAllowedDuringWind = true, int iPatternWeight = 1)
            {
                this.lenActions = lenActions;
                this.lenFollowUps = lenFollowUps;
                this.lenFinishers = lenFinishers;
                this.bAllowedDuringWind = bAllowedDuringWind;
                this.iPatternWeight = iPatternWeight;
            }
        }

        #region Projectiles

        /// <summary>
        /// Returns at once for the Client network role, so only the server or a non-networked game
        /// creates the bullet. The bullet hits for twice the owner's ATK, and bullets it spawns
        /// carry ATK once: with ATK 40 the bullet deals a base of 80 and its spawned bullets 40.
        /// </summary>
        public void FireMegaBullet(Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // Subtracting 25 from Y starts the bullet above the boss's position in screen
            // coordinates.
            Vector2 v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -25);

            // The cast requires the spawned instance to be a _EnemySpells_PhasemanMegabullet and
            // throws otherwise. Velocity and acceleration go into the spawn call and are written
            // to the bullet's fields again below.
            _EnemySpells_PhasemanMegabullet xBullet = (_EnemySpells_PhasemanMegabullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpell_ZhamlaMegabullet, xOwner, v2Pos, true, fVelocity, fAcceleration);
            xBullet.iOverrideDifficulty = 0;
            xBullet.xSpellOwner = xOwner;
            xBullet.fVelocity = fVelocity;
            xBullet.v2Direction = v2Direction;

            ((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3;
            // Together with the radius of 3 set just above, this requires the attack phase's first
            // collider to exist and to be a SphereCollider. Players and Neutrals are added to the
            // layers the attack uses, and DynamicEnvironment is removed from that list further
            // down.
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 50f;
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK * 2;
            xBullet.xAttackPhasePlayer.xStats.fArmorPenetration = ArmorPenetration;
            xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;

            // The caller's iSurviveTime is stored unchanged as the destroy time.
            xBullet.iDestroyAt = iSurviveTime;
            xBullet.iDamageOfSpawnedBullets = xOwner.xBaseStats.iATK;

            xBullet.fAcceleration = fAcceleration;
            // Only this method sets the flag that keeps spawned bullets from colliding with the
            // environment; the homing version leaves it as the spell type sets it.
            xBullet.bSpawnedBulletsDoNotColliderWithEnvironment = true;

            xBullet.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
            // Every bullet gets the behaviour's single recHomeRectangle as its activation
            // rectangle.
            xBullet.recOnlyActivateWithin = recHomeRectangle;

            // Adds the boss's virtual height at the moment of firing to the bullet's own. The
            // float is copied, so the bullet does not follow the boss's height after this.
            xBullet.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

            // IgnoreIfPlaying keeps animation 0 from restarting if the bullet already plays it.
            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Same setup as FireMegaBullet, but it spawns the homing-spawning bullet type and first
        /// chooses one target player. It does not set iOverrideDifficulty or the environment flag
        /// for spawned bullets.
        /// </summary>
        public void FireMegaBullet_SpawnsHoming(Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            Vector2 v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -25);

            // The pick uses RandomInLogic, not the RandomInVisual source used for the visual
            // effects in this document. The result is dereferenced on the next call, so a player
            // has to be returned.
            PlayerView xPlayerToTarget = Program.game._Players_GetRandomPlayer(true, CAS.RandomInLogic);

            _EnemySpells_GundamMegabullet_SpawnsHoming xBullet = (_EnemySpells_GundamMegabullet_SpawnsHoming)
                Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpell_ZhamlaMegabullet_SpawnsHoming,
                    xOwner, v2Pos, true, fVelocity, fAcceleration, xPlayerToTarget.xEntity.byPlayerNumberOnServer);

            // The chosen player is stored on the bullet as well as passed by server player number
            // to the spawn call.
            xBullet.xPlayerToTarget = xPlayerToTarget;

            xBullet.xSpellOwner = xOwner;
            xBullet.fVelocity = fVelocity;
            xBullet.v2Direction = v2Direction;

            ((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3;
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            // Bullets spawned by this one deal the owner's ATK, half of the base damage set for
            // the bullet itself.
            xBullet.iDamageOfSpawnedBullets = xOwner.xBaseStats.iATK;

            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 50f;
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK * 2;
            xBullet.xAttackPhasePlayer.xStats.fArmorPenetration = ArmorPenetration;
            xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = SoG.AttackStats.Type.Physical;

            xBullet.iDestroyAt = iSurviveTime;

            xBullet.fAcceleration = fAcceleration;

            xBullet.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
            xBullet.recOnlyActivateWithin = recHomeRectangle;

            xBullet.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        #endregion

        #region GameOver

        public override void OnPlayerGameover()
        {
            // The branches are checked in order, so the shield test wins over the HP test. With
            // 10000 frame updates and the last shield at 6000, 6000 < 10000 - 3600 = 6400, so hint
            // 01 is set even if the boss is low.
            if (Program.game.xGameSessionData.iShieldedLastTime < Program.game.xStateMaster.iInGameFrameUpdates - 60 * 60)
            {
                Program.game.xStateMaster.xGameOverControl.SetPreferredTips("GameOverHintBZhamla01");
            }
            else if (xOwner.xBaseStats.HPAsPercentage < 0.4f)
            {
                Program.game.xStateMaster.xGameOverControl.SetPreferredTips("GameOverHintBZhamlaCheer04");
            }
            else
            {
                // All three cheer keys are passed together, and SetPreferredTips receives the set.
                Program.game.xStateMaster.xGameOverControl.SetPreferredTips("GameOverHintBZhamlaCheer01", "GameOverHintBZhamlaCheer02", "GameOverHintBZhamlaCheer03");
            }
        }

        #endregion

        #region Misc classes
        /// <summary>
        /// Steps one double-helix lightning sweep over 150 counted frames, moving from v2StartPos.X
        /// to v2EndPos.X and swinging around v2StartPos.Y. It spawns delayed bolts into the game
        /// and raises bDestroy when the sweep ends.
        /// </summary>
        public class HelixLightning
        {
            public Vector2 v2StartPos;
            public Vector2 v2EndPos;
            public int iLoops;
            public int iCounter;
            public int iClientDelayToCover;
            public bool bDestroy;

            /// <summary>
            /// This is a transform of its own, so the sound can follow the sweep's X while its Y
            /// stays at the start position.
            /// </summary>
            public TransformComponent xTransformForSound;

            public HelixLightning(Vector2 v2StartPos, Vector2 v2EndPos, int iLoops, int iDelay = 0)
            {
                this.v2StartPos = v2StartPos;
                this.v2EndPos = v2EndPos;
                // The division is integer, so iLoops 6 gives 3 full sine cycles across the sweep
                // and 7 also gives 3.
                this.iLoops = iLoops / 2; // Each loop consists of a double helix
                this.xTransformForSound = new TransformComponent(v2StartPos);

                // A negative start delays the sweep: with iDelay 20, the first 20 Update calls
                // only count up toward zero.
                this.iCounter = -iDelay;
            }

            public void Update(ZhamlaFinalAI xZhamlaAI)
            {
                // Sweep length and the helix's vertical swing, in units either side of
                // v2StartPos.Y.
                int iDurationInFrames = 150;
                float fOffset = 50;
                // Frames per sine cycle, by integer division. Three loops give 150 / 3 = 50. Four
                // loops give 37, which leaves a short fifth cycle at the end.
                int iFramesPerLoopAll = iDurationInFrames / iLoops;

                // The counter rises before the early return, so a delayed sweep still counts down
                // through the negative values.
                iCounter++;

                if (iCounter < 0)
                    return;

                // The cue starts once, when the counter reaches 1. That is the first call without
                // a delay, or the call after the counter passes 0 with one.
                if (iCounter == 1)
                {
                    CAS.SoundSystem.PlayCue("Zhamla_DNALightning", xTransformForSound);
                }

                // Overall progress from 0 to 1: counter 75 gives 0.5, which places bolts halfway
                // between start X and end X.
                var fIndexPercent = iCounter / (float)(iDurationInFrames);

                // Phase within the current cycle: counter 60 with 50-frame cycles gives 10 / 50 =
                // 0.2.
                var fIndexPcOfLoop = (iCounter % iFramesPerLoopAll) / (float)iFramesPerLoopAll;

                // Bolts spawn only every 4th counted frame: 4, 8 and so on up to 148, because 150
                // is not a multiple of 4. A delayed sweep also spawns at counter 0.
                if (iCounter % 4 == 0)
                {
                    float fX = MathHelper.Lerp(v2StartPos.X, v2EndPos.X, fIndexPercent);

                    // One full sine period per cycle. At phase 0.2, sin(0.4π) ≈ 0.951, so the
                    // first bolt sits about 47.6 units below the start Y.
                    var fPcValue = (float)Math.Sin((2 * MathHelper.Pi) * fIndexPcOfLoop);

                    var fY = v2StartPos.Y + fPcValue * fOffset;

                    // The sound's X starts following the sweep only after half a cycle, at counter
                    // 25 for 50-frame cycles.
                    if (iCounter >= iFramesPerLoopAll / 2)
                    {
                        xTransformForSound.v2Pos.X = fX;
                    }

                    // The two passes mirror each other about v2StartPos.Y, which draws the two
                    // strands of the helix.
                    for (int i = 0; i < 2; i++)
                    {
                        if (i == 1)
                        {
                            // At phase 0 the sine is 0 and both strands meet at one point, so the
                            // mirrored bolt is skipped. With 50-frame cycles this happens at
                            // counters 0 and 100.
                            if (fIndexPcOfLoop == 0) // this is a skip
                                continue;

                            fY = v2StartPos.Y - fPcValue * fOffset;
                        }

                        Vector2 v2Spawn = new Vector2(fX, fY);

                        _EnemySpells_ZhamlaDelayedLightningBolt xBolt = (_EnemySpells_ZhamlaDelayedLightningBolt)
                            Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt,
                            xZhamlaAI.xOwner, v2Spawn);

                        // Each bolt takes the boss's ATK as base damage, a 1.15 damage modifier,
                        // the boss's armour penetration, shield-ignoring and knockback 30.
                        xBolt.xAttackPhasePlayer.xStats.iBaseDamage = xZhamlaAI.xOwner.xBaseStats.iATK;
                        xBolt.xAttackPhasePlayer.xStats.fDamageModifier = 1.15f;
                        xBolt.xAttackPhasePlayer.xStats.fArmorPenetration = xZhamlaAI.ArmorPenetration;
                        xBolt.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                        xBolt.xAttackPhasePlayer.xStats.fKnockBack = 30f;

                        xBolt.bTargetsPlayer = false;

                        // The delay drops by 8 for each DifficultySetting step: setting 2 gives 60
                        // - 16 = 44.
                        xBolt.iDelayBeforeGo = 60 - CAS.DifficultySetting * 8;
                    }
                }

                // The equality test fires once, at counter 150. Nothing here clears bDestroy, so
                // it stays true if Update keeps being called.
                if (iCounter == iDurationInFrames)
                    bDestroy = true;
            }
        }

        /// <summary>
        /// Records a wind spell and four fixed random offsets that trail behind it. They are rolled
        /// once in the constructor and not changed here.
        /// </summary>
        public class InfernoWindBackgroundPiece
        {
            public _EnemySpells_ZhamlaInfernoWind xSourceWind;
            public List<Vector2> lv2Offsets = new List<Vector2>();

            public InfernoWindBackgroundPiece(_EnemySpells_ZhamlaInfernoWind xSourceWind)
            {
                this.xSourceWind = xSourceWind;

                for (int i = 0; i < 4; i++)
                {
                    // Steps back against the wind direction, 20, 40, 60 and 80 units for i = 0 to
                    // 3.
                    Vector2 v2Base = -xSourceWind.v2Dir * 20 * (i + 1);

                    // Adds up to 12 units of jitter in a direction rotated from the wind by an
                    // angle in [-π/4, π/4). Both rolls come from RandomInVisual.
                    v2Base += (float)(12 * CAS.RandomInVisual.NextDouble()) * Utility.RotateDirectionVector(xSourceWind.v2Dir, -Utility.fPIOverFour + Utility.fHalfPI * (float)CAS.RandomInVisual.NextDouble());

                    lv2Offsets.Add(v2Base);
                }
            }
        }
        #endregion
    }
}
