/*
 * Runs a boss enemy's combat behaviour. On the host, OnUpdate first waits for a living player to
 * pass a circular proximity check (200, 200). After that it drives iMeriGoRoundLogic through
 * choosing an attack, winding up a dash, dashing, striking and recovering, and iNextHardUpdate is
 * the countdown that gates each change. Animation callbacks feed back into that cycle: a missed
 * jump attack becomes a dizzy phase in states 4 to 6, and other callbacks toggle invulnerability,
 * sounds and effects. External callers run a separate scripted sequence through enAction, and the
 * regular cycle stops whenever enAction is not RegularStuff. The host sends numbered instructions
 * to clients, InstructionsFromServer replays them, and OnClientUpdate moves the client copy
 * locally between messages.
 */
#region using

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using static SoG.GUI;
using Watchers;
using Bagmen;
using Microsoft.Xna.Framework.Graphics;

#endregion //End of using

namespace Behaviours
{
    /// <summary>
    /// Behaviour for one Enemy held in xOwner. The constructor creates the spin indicator effect
    /// that DoSuperSpinIndicator and DoSuperSpinAttack later use.
    /// </summary>
    public class VilyaTheSecond : EnemyBehaviour
    {
        #region Variables

        /// <summary>
        /// Scripted phases set from outside the attack cycle. Any value other than RegularStuff
        /// makes OnUpdate return after the smoke-spot movement step. On clients it also makes
        /// OnClientUpdate run OnUpdate locally.
        /// </summary>
        public enum Action
        {
            RegularStuff = 0,
            GoToSmokeSpot = 1,
            /// <summary>
            /// Entered on arrival at v2GoSmokeTarget, either by the host in OnUpdate or on clients
            /// by instruction 4.
            /// </summary>
            WaitingForSmokeGoAhead = 2,
            PrepareForSmoke = 3,
            /// <summary>
            /// Set by animation callback 12 when the smoke bomb effect is spawned.
            /// </summary>
            InSmoke = 4,
            SuperSpinIndicator = 5,
            SuperSpin = 6,
            GiveOrder = 7
        }

        /// <summary>
        /// Set when a dash is wound up. OnAnimationCallback clears it at the end of every callback,
        /// so only the first callback after the wind-up can act on it.
        /// </summary>
        public bool bNextAttackFromJump = false;
        /// <summary>
        /// Reset at dash start and set by OnAttackHit. If callback 0 arrives while this is still
        /// false, the jump missed and the boss goes dizzy.
        /// </summary>
        public bool bAttackHasHit = false;

        /// <summary>
        /// Effect type that callback 5 uses when it spawns the order bubble.
        /// </summary>
        public SortedAnimated.SortedAnimatedEffects enBubbleType = SortedAnimated.SortedAnimatedEffects.SlimeDeath;
        /// <summary>
        /// While animation 71 plays, OnUpdate does nothing else until this bubble is null or
        /// flagged for destruction, then switches to animation 72.
        /// </summary>
        public SortedAnimated xOrderBubble;
        /// <summary>
        /// Shares the owner's transform, so it follows the boss. It stays at alpha 0 except while
        /// DoSuperSpinIndicator's fade runs.
        /// </summary>
        public SortedAnimated xSuperSpinIndicator;
        FreddyTheFirstAI xTeddy;

        /// <summary>
        /// Must be assigned before callback 12 fires, because that callback adds smoke bombs to
        /// this object's list.
        /// </summary>
        public FestivalBlackFerretsBattleBagman xBagman;

        /// <summary>
        /// Host-side tick count. It advances once per OnUpdate in RegularStuff on non-client roles,
        /// and the cooldown anchors below are compared against it.
        /// </summary>
        int iCounter = 0;
        #region Network

        /// <summary>
        /// Countdown decremented every host tick. The decision step runs once it is zero or less,
        /// and during a dash a value below -30 forces the strike.
        /// </summary>
        int iNextHardUpdate = 0;

        /// <summary>
        /// On the host this is set only once a target is found, and OnUpdate returns early until
        /// then. Clients set it on their first update. InstructionsFromServer ignores messages
        /// until it is set.
        /// </summary>
        bool bInited = false;
        bool bInCombat = false;
        bool bGonnaStrike = false;

        #region Rotation

        float fRotDir = 1;
        int iDirectionFlux = -1;
        float fCurrentRotation = 0f;

        #endregion //End of rotation

        /// <summary>
        /// Host states: 0 choose an attack, 1 aim the dash, 2 dashing, 3 striking, 4 dizzy start, 5
        /// advance to 6, 6 wait for callback 1. On clients the same field means 0 move along
        /// v2RandMoveDir and 1 decelerate after the strike.
        /// </summary>
        public int iMeriGoRoundLogic = 0;

        public Action enAction = Action.RegularStuff;

        /// <summary>
        /// Receives a 40-unit distance bonus during target choice, so the boss prefers whoever hit
        /// it last.
        /// </summary>
        PlayerEntity xLastHitBy;

        SoundSystem.CueWrapper cueDizzy;

        int iHPAtLastDashAttack;
        /// <summary>
        /// Dash cooldown anchor. OnTaunted pulls it 120 ticks earlier, and dizzy recovery pushes it
        /// 200 ticks later.
        /// </summary>
        int iCounterAtLastDashAttack;
        /// <summary>
        /// Cooldown anchor for the crowd attack and the single close attack. Every strike entry and
        /// every close attack restamps it.
        /// </summary>
        int iCounterAtLastNormal;

        #endregion //End of network
        #endregion //End of variables


        #region Main Container

        /// <summary>
        /// Builds the spin indicator, binds it to the owner's transform and hides it with alpha 0
        /// until DoSuperSpinIndicator fades it.
        /// </summary>
        public VilyaTheSecond(Enemy xEnemy)
        {
            xOwner = xEnemy;
            xSuperSpinIndicator = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_SuperSpinIndicator, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xSuperSpinIndicator.xRenderComponent.xTransform = xOwner.xTransform;
            xSuperSpinIndicator.xRenderComponent.fAlpha = 0f;
        }

        #endregion //End of container


        #region Overrides

        /// <summary>
        /// Overwritten with fBaseMoveSpeed when combat starts. States 3 and 4 and instruction 1
        /// restore fMovementSpeed from it after a dash has changed that speed.
        /// </summary>
        public float fOriginalMoveSpeed = 0.5f;

        /// <summary>
        /// Direction moved each host tick at fMovementSpeed in every state, so it must be zeroed
        /// whenever the boss should stand still.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        Rectangle recMovementBorder = new Rectangle(1372, 428, 642, 352);

        /// <summary>
        /// Pulling the cooldown anchors back makes a close attack available 60 ticks sooner and a
        /// dash 120 ticks sooner. The taunter also becomes the dash aim.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            xPlayerLockedOnto = xTauntSource;

            iCounterAtLastNormal -= 60;
            iCounterAtLastDashAttack -= 120;
        }

        /// <summary>
        /// Resetting
        /// </summary>
        public void Reset()
        {
            // Runs from callback 4. It returns to the attack cycle with a 70-tick wait before the
            // next decision, and leaves movement speed untouched.
            enAction = Action.RegularStuff;
            iMeriGoRoundLogic = 0;
            iNextHardUpdate = 70;
            v2RandMoveDir = Vector2.Zero;
        }

        /// <summary>
        /// Dash destination. State 2 strikes once the boss is within ten movement steps of it.
        /// </summary>
        Vector2 v2TargetPos = Vector2.Zero;

        Vector2 v2GoSmokeTarget = Vector2.Zero;

        /// <summary>
        /// Telling Vilya to go to an evasive position <paramref name="v2Pos"  />
        /// </summary>
        public void GoToSmokeBombPosition(Vector2 v2Pos)
        {
            // The boss is death immune from here until DoSuperSpinAttack clears the flag.
            enAction = Action.GoToSmokeSpot;
            v2GoSmokeTarget = v2Pos;
            xOwner.xBaseStats.bDeathImmune = true;
            _Spells_StasisInstance.BreakStasisOnEnemy(xOwner);
            SpeedUp();
        }

        public void DoSmokeBomb()
        {
            xOwner.xRenderComponent.SwitchAnimation(75);
            enAction = Action.PrepareForSmoke;
            SpeedDown();
        }

        public void DoSuperSpinIndicator(int iFadeTime)
        {
            // Stasis immunity set here is not cleared anywhere in this class.
            enAction = Action.SuperSpinIndicator;
            // Restarts the indicator animation and hands its render component to a fade-out
            // watcher over iFadeTime ticks.
            xSuperSpinIndicator.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xSuperSpinIndicator.xRenderComponent, iFadeTime, 1f, 0f), true);
            xOwner.xBaseStats.bStasisImmune = true;
        }

        public float fSpinAttackRadius = 116f;

        public void DoSuperSpinAttack()
        {
            // Hides the indicator at once, whatever the state of its fade.
            xSuperSpinIndicator.xRenderComponent.fAlpha = 0f;
            enAction = Action.SuperSpin;
            xOwner.xRenderComponent.SwitchAnimation(78);
            xOwner.xBaseStats.bDeathImmune = false;
            Vector2 v2Offset = new Vector2(0f, -8f);
            // Clients stop after the visual and state changes. Only non-client roles spawn the
            // damage spells.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            _EnemySpells_ArbitraryCircularExplosion spell = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularDamage, xOwner, xOwner.xTransform.v2Pos + v2Offset, false) as _EnemySpells_ArbitraryCircularExplosion;
            spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            // Copies the owner's collider layers, then adds flag 15 on top of them.
            spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 15);
            spell.xAttackPhasePlayer.xStats.iBreakingPower = 100;
            spell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            // Damage equals the boss's current ATK.
            spell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            spell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
            spell.xAttackPhasePlayer.xStats.fKnockBack = 45f;
            (spell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fSpinAttackRadius;
            (spell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).SetWarp(new Vector2(1f, 0.5625f));

            spell = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularDamage, xOwner, xOwner.xTransform.v2Pos, false) as _EnemySpells_ArbitraryCircularExplosion;
            spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 15);
            spell.xAttackPhasePlayer.xStats.iBreakingPower = 100;
            spell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            spell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            spell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
            spell.xAttackPhasePlayer.xStats.fKnockBack = 45f;
            (spell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fSpinAttackRadius;
            (spell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).SetWarp(new Vector2(1f, 0.5625f));
        }

        /// <summary>
        /// Host-side tick. It handles first contact, the order-bubble hold, the smoke-spot walk,
        /// then the dash cycle, and finally mirrors the position into v2ServerPos.
        /// </summary>
        public override void OnUpdate()
        {
            // Cleared by Kill, so a defeated boss stops acting.
            if (!bActive)
            {
                return;
            }

            // Until a living player comes close, the boss does nothing at all.
            if (!bInited)
            {
                bool bTargetFound = false;
                foreach (PlayerView view in Program.GetTheGame().dixPlayers.Values)
                {
                    if (!view.xViewStats.bIsDead && Utility.CheckCircularCollisionAgainstPosition(xOwner.xTransform.v2Pos, view.xEntity.xTransform.v2Pos, 200, 200))
                    {
                        iNextHardUpdate = 30;
                        iMeriGoRoundLogic = 3;
                        bTargetFound = true;
                        break;
                    }
                }

                if (bTargetFound)
                {
                    // The 30 set in the loop is overwritten here, so the first decision runs once
                    // the animation is move-cancellable. Because the state is 3, that decision
                    // takes the recovery branch: speed is restored, instruction 1 is sent, and the
                    // boss waits 70 ticks before choosing a target.
                    iNextHardUpdate = 0;
                    iHPAtLastDashAttack = xOwner.xBaseStats.iHP;
                    fOriginalMoveSpeed = xOwner.xBaseStats.fBaseMoveSpeed;
                    bInited = true;
                    bInCombat = true;
                    Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(4 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                    (xOwner as Boss).EnterBattle();
                }
                else
                {
                    return;
                }
            }

            // Animation 71 blocks every other step of this tick.
            if (xOwner.xRenderComponent.iActiveAnimation == 71)
            {
                if (xOrderBubble == null || xOrderBubble.bToBeDestroyed)
                {
                    xOwner.xRenderComponent.SwitchAnimation(72);
                }
                return;
            }

            if (enAction == Action.GoToSmokeSpot)
            {
                // Steps one fMovementSpeed toward the target and snaps once within a single step,
                // so it never overshoots. Example: speed 3 and distance 7 go to 4, then 1, then
                // snap.
                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2GoSmokeTarget) > xOwner.xBaseStats.fMovementSpeed)
                {
                    Vector2 v2Dir = Utility.Normalize(v2GoSmokeTarget - xOwner.xTransform.v2Pos);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir) + 8));
                    xOwner.xTransform.v2Pos += v2Dir * xOwner.xBaseStats.fMovementSpeed;
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(6);
                    xOwner.xTransform.v2Pos = v2GoSmokeTarget;
                    enAction = Action.WaitingForSmokeGoAhead;
                    // Instruction 4 makes clients snap to the same spot and enter the same waiting
                    // state.
                    SendClientInstruction(4);
                }
            }

            // Also returns right after a smoke-spot step, because enAction is then GoToSmokeSpot.
            if (enAction != Action.RegularStuff)
            {
                return;
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                iCounter++;
                iNextHardUpdate--;

                // Movement is applied before any state check, so a dash keeps travelling on the
                // tick it ends.
                if (v2RandMoveDir != Vector2.Zero)
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                }

                // A dash ends in one of three ways: near v2TargetPos, on timeout, or when a probe
                // 30 units ahead touches a living player. The timeout is reached after 91 ticks,
                // as 60 minus 91 gives -31. It only applies if the decision step at state 2 has
                // not already fired, which needs a move-cancellable animation.
                if (iMeriGoRoundLogic == 2)
                {
                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2TargetPos) < xOwner.xBaseStats.fMovementSpeed * 10f)
                    {
                        iNextHardUpdate = 30;
                        iMeriGoRoundLogic = 3;
                        iCounterAtLastNormal = iCounter;

                        Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(24 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                        if (xOwner.xAttackPhase != null)
                        {
                            // Only the arrival path raises armour penetration to 0.5.
                            xOwner.xAttackPhase.xStats.fArmorPenetration = 0.5f;
                        }
                    }
                    else if (iNextHardUpdate < -30)
                    {
                        iNextHardUpdate = 30;
                        iMeriGoRoundLogic = 3;
                        iCounterAtLastNormal = iCounter;

                        Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(24 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                    }
                    else
                    {
                        // Probe point 30 units along the dash direction, checked against each
                        // living player.
                        Vector2 v2CheckPos = xOwner.xTransform.v2Pos + v2RandMoveDir * 30f;

                        foreach (PlayerView player in Program.GetTheGame().dixPlayers.Values)
                        {
                            if (!player.xViewStats.bIsDead && Utility.CheckCircularCollisionAgainstPosition(v2CheckPos, player.xEntity.xTransform.v2Pos, 5, 10f))
                            {
                                iNextHardUpdate = 30;
                                iMeriGoRoundLogic = 3;
                                iCounterAtLastNormal = iCounter;

                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(24 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                                break;
                            }
                        }
                    }

                    // Every strike entry on this tick enables shield crush on the new attack
                    // phase.
                    if (iMeriGoRoundLogic == 3)
                    {
                        xOwner.xAttackPhase.xStats.bShieldCrush = true;
                    }
                }
                else if (iMeriGoRoundLogic == 3 || iMeriGoRoundLogic == 4)
                {
                    if (xOwner.xBaseStats.fMovementSpeed > 0)
                    {
                        xOwner.xBaseStats.fMovementSpeed *= 0.9f;
                    }
                }

                // Decisions wait for the countdown and for an animation that allows movement to
                // cancel it.
                if (bInCombat && iNextHardUpdate <= 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                {
                    if (iMeriGoRoundLogic == 0)
                    {
                        List<WorldActor> xTargets = Program.GetTheGame()._Enemy_GetTargetList(this, true);

                        // Sentinel far beyond any arena distance, so the first target always
                        // replaces it.
                        float fClosestTarget = 100000000f;
                        WorldActor xClosestTargetActor = null;
                        int iAdjacentCount = 0;
                        for (int i = 0; i < xTargets.Count; i++)
                        {
                            float fDistance = Vector2.Distance(xTargets[i].xTransform.v2Pos, xOwner.xTransform.v2Pos);

                            // Targets under 30 units away count as adjacent. Adjacency is tested
                            // before the last-hitter bias is applied.
                            if (fDistance < 30f)
                            {
                                iAdjacentCount++;
                            }

                            // Example: the last hitter 100 away scores 60, which beats another
                            // target at 70.
                            if (xLastHitBy == xTargets[i])
                            {
                                fDistance -= 40f;
                            }

                            if (fDistance < fClosestTarget)
                            {
                                xClosestTargetActor = xTargets[i];
                                fClosestTarget = fDistance;
                            }
                        }

                        // Returning here also skips the v2ServerPos update for this tick.
                        if (xClosestTargetActor == null)
                        {
                            return;
                        }

                        // The true distance to the chosen target, without the bias.
                        float _fDistance = Vector2.Distance(xClosestTargetActor.xTransform.v2Pos, xOwner.xTransform.v2Pos);

                        // The close-attack cooldown is 180 - max(20 × targets, 30 × difficulty).
                        // With 2 targets on difficulty 1 that is 180 - 40 = 140, so iDifference
                        // turns negative once more than 140 ticks have passed since the last
                        // stamp.
                        int iDifference = (iCounterAtLastNormal + (180 - Math.Max(20 * xTargets.Count, 30 * GameSessionData.iBaseDifficulty))) - iCounter;
                        bool bDifference = iDifference < 0;
                        // The crowd attack needs two or more adjacent targets. Its cooldown
                        // ignores difficulty: 180 - 20 per target.
                        if (iAdjacentCount >= 2 && iCounterAtLastNormal + (180 - (20 * xTargets.Count)) < iCounter)
                        {
                            byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(xClosestTargetActor.xTransform.v2Pos - xOwner.xTransform.v2Pos));
                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 42);
                            v2RandMoveDir = Vector2.Zero;
                            iCounterAtLastNormal = iCounter;
                            iNextHardUpdate = 130;
                        }
                        else if (iAdjacentCount == 1 && _fDistance < 25f && bDifference != false)
                        {
                            byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(xClosestTargetActor.xTransform.v2Pos - xOwner.xTransform.v2Pos));
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + byDir), Animation.CancelOptions.RestartIfPlaying);
                            v2RandMoveDir = Vector2.Zero;
                            iCounterAtLastNormal = iCounter;
                            iNextHardUpdate = 90;
                        }
                        else if (iCounterAtLastDashAttack + 500 - Math.Max(30 * xTargets.Count, 40 * GameSessionData.iBaseDifficulty) - fClosestTarget < iCounter)
                        {
                            byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(xClosestTargetActor.xTransform.v2Pos - xOwner.xTransform.v2Pos));

                            iCounterAtLastDashAttack = iCounter;

                            iMeriGoRoundLogic = 1;
                            // The wind-up wait is 60 ticks, less 10 per difficulty-modifier step,
                            // less 30 more for an elite.
                            iNextHardUpdate = (60 - Program.GetTheGame()._Enemy_GetDifficultyModifier() * 10) - (bIsElite ? 30 : 0);
                            v2TargetPos = xClosestTargetActor.xTransform.v2Pos;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + byDir), Animation.CancelOptions.RestartIfPlaying);
                            xPlayerLockedOnto = xClosestTargetActor;
                            v2RandMoveDir = Vector2.Zero;
                            // Arms the jump-miss check that callback 0 performs.
                            bNextAttackFromJump = true;
                            bAttackHasHit = false;
                        }
                        //Gotta get some breathing room, chase around
                        else
                        {
                            Vector2 v2Dir = xClosestTargetActor.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                            v2Dir = Utility.Normalize(v2Dir);
                            byte byWalkAnimDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir);

                            // Stand still unless walking and the target is more than 50 away, or
                            // idle and the target is more than 120 away. These two thresholds make the
                            // boss keep walking until it is close and stay put until the target
                            // moves well away.
                            bool bStandStill = !((Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11) &&
                                Vector2.Distance(xOwner.xTransform.v2Pos, xClosestTargetActor.xTransform.v2Pos) > 50f)
                                ||
                                (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11) &&
                                Vector2.Distance(xOwner.xTransform.v2Pos, xClosestTargetActor.xTransform.v2Pos) > 120f));

                            // When iDifference is 30 or less, the boss walks even when close,
                            // which closes distance before the close attack comes off cooldown.
                            if (iDifference > 30 && bStandStill)
                            {
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + byWalkAnimDir), Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            else
                            {
                                v2RandMoveDir = v2Dir;

                                float fSpeedMod = 1f;
                                // Higher difficulty speeds up the walk animation. The 1.25 goes
                                // only to SwitchAnimation and does not change fMovementSpeed.
                                if (GameSessionData.iBaseDifficulty > 0)
                                {
                                    fSpeedMod = 1.25f;
                                }
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + byWalkAnimDir), Animation.CancelOptions.IgnoreIfPlaying, fSpeedMod);
                            }
                        }
                    }
                    else if (iMeriGoRoundLogic == 1)
                    {
                        // The dash aims at the locked target's believed position, requested with
                        // 0.3. With no lock it falls back to a point 5 units to the left.
                        if (xPlayerLockedOnto != null)
                        {
                            v2TargetPos = xPlayerLockedOnto.GetBelievedPosition(0.3f);
                        }
                        else
                        {
                            v2TargetPos = xOwner.xTransform.v2Pos + new Vector2(-5, 0);
                        }

                        byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(v2TargetPos - xOwner.xTransform.v2Pos));

                        float fDistance = Vector2.Distance(v2TargetPos, xOwner.xTransform.v2Pos);

                        xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + byDir), Animation.CancelOptions.RestartIfPlaying);
                        // Dash speed grows with distance: 2 + d/90, so a target 180 away gives 4
                        // per tick.
                        xOwner.xBaseStats.fMovementSpeed = 2f + (fDistance / 90);

                        v2RandMoveDir = v2TargetPos - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();

                        iNextHardUpdate = 60;
                        iMeriGoRoundLogic = 2;

                        // Instruction 0 gives clients the speed and unit direction they need to
                        // predict the dash.
                        SendClientInstruction(0, xOwner.xBaseStats.fMovementSpeed, v2RandMoveDir.X, v2RandMoveDir.Y);
                    }
                    else if (iMeriGoRoundLogic == 2)
                    {
                        // The normal end of a dash once the countdown from 60 runs out.
                        iNextHardUpdate = 30;
                        iMeriGoRoundLogic = 3;
                        Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(24 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                    }
                    else if (iMeriGoRoundLogic == 3)
                    {
                        // Recovery after a strike: speed is restored, the boss waits 70 ticks, and
                        // clients are told to resume syncing.
                        xOwner.xBaseStats.fMovementSpeed = fOriginalMoveSpeed;

                        iNextHardUpdate = 70;
                        iMeriGoRoundLogic = 0;
                        v2RandMoveDir = Vector2.Zero;
                        SendClientInstruction(1);
                    }
                    else if (iMeriGoRoundLogic == 4)
                    {
                        xOwner.xBaseStats.fMovementSpeed = fOriginalMoveSpeed;

                        // The dizzy wait is 150 - 25 × difficulty, minus 30 in RogueLike, and
                        // never below 20. Difficulty 2 in RogueLike gives 70.
                        iNextHardUpdate = Math.Max(150 - (GameSessionData.iBaseDifficulty * 25) - (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike ? 30 : 0), 20);
                        iMeriGoRoundLogic = 5;
                        iCounterAtLastDashAttack += 200;
                        v2RandMoveDir = Vector2.Zero;
                        SendClientInstruction(1);
                    }
                    else if (iMeriGoRoundLogic == 5)
                    {
                        // State 6 holds until callback 1 ends the dizziness.
                        iMeriGoRoundLogic = 6;
                    }
                }

                // Keeps the networked position equal to the locally simulated one.
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
            }
        }

        int iClientDashEndCounter = 0;

        /// <summary>
        /// Client tick. It follows the server during RegularStuff, runs OnUpdate locally during
        /// scripted actions, and between instructions 0 and 1 predicts the dash itself.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (!bActive)
            {
                return;
            }

            if (!bInited)
            {
                // Unlike the host, the client starts combat at once, without a proximity check.
                bInited = true;
                bInCombat = true;
                (xOwner as Boss).EnterBattle();
                fOriginalMoveSpeed = xOwner.xBaseStats.fBaseMoveSpeed;
            }

            if (xOwner.xTransform.v2Pos.X < 0f && xOwner.xTransform.v2ServerPos.X > 0f)
            {
                // Calls SetBoth with the server position when the local X is negative and the
                // server X is positive.
                xOwner.xTransform.SetBoth(xOwner.xTransform.v2ServerPos);
            }

            if (enAction == Action.RegularStuff)
            {
                xOwner.bSyncNetworkPosition = true;
                xOwner.bSyncAnimationWithServer = true;
            }
            else
            {
                // Network sync is turned off here. v2ServerPos is then set to match the local
                // result, so the position comes from the local OnUpdate.
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;

                OnUpdate();

                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                return;
            }

            // Set by instruction 0 and cleared by instruction 1 or when the client deceleration
            // finishes.
            if (!bRunClientUpdate)
            {
                return;
            }

            if (iMeriGoRoundLogic == 0)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                // Animations 24 to 27 are the ones the host enters at strike time. Seeing one
                // starts the client's deceleration.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 24, 27))
                {
                    iMeriGoRoundLogic = 1;
                    iClientDashEndCounter = 0;
                }
            }
            else if (iMeriGoRoundLogic == 1)
            {
                iClientDashEndCounter++;
                float fCounter = 20f;
                // A linear slowdown from 1 to 0 over 20 ticks: 0.95 on tick 1, 0.5 on tick 10, and
                // 0 on tick 20, when position sync is handed back.
                float fMod = (1f - (iClientDashEndCounter / fCounter));

                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed * fMod;

                if (iClientDashEndCounter >= fCounter)
                {
                    iMeriGoRoundLogic = 0;
                    bRunClientUpdate = false;
                    xOwner.bSyncNetworkPosition = true;
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // The as-cast stores null when the attacker is not a PlayerEntity.
            xLastHitBy = xAtPhase.xOwner as PlayerEntity;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            base.OnAttackHit(xAtColData, xBaseStats);
            bAttackHasHit = true;
        }

        /// <summary>
        /// Dispatches on the first alterable value of the animation event. Every branch is followed
        /// by clearing bNextAttackFromJump.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                // A jump that hit nothing becomes dizziness: animation 28 plus the current
                // direction, state 4, a 20-tick countdown, and stars.
                if (bNextAttackFromJump && !bAttackHasHit)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);

                    iMeriGoRoundLogic = 4;
                    iNextHardUpdate = 20;
                    StarsBegin();
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2f)
            {
                // Only non-client roles enter the strike animation, so clients get it through
                // animation sync.
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(24 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1f)
            {
                // Ends the dizzy phase only once state 5 has advanced to 6. Otherwise this event
                // does nothing.
                if (iMeriGoRoundLogic == 6)
                {

                    iNextHardUpdate = 70;
                    iMeriGoRoundLogic = 0;
                    xOwner.xRenderComponent.SwitchAnimation(38, Animation.CancelOptions.RestartIfPlaying);

                    StarsEnd();

                    // The shake cue replaces the dizzy cue only while that cue is still playing.
                    if (cueDizzy != null && cueDizzy.xCue.IsPlaying)
                    {
                        cueDizzy.xCue.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.AsAuthored);
                        cueDizzy = Program.GetTheGame().xSoundSystem.PlayCue("Vilya_DizzyShake", xOwner, true);
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3f)
            {
                // Registered as pausable, so it is held while the game is paused.
                cueDizzy = Program.GetTheGame().xSoundSystem.PlayCue("Vilya_Dizzy", xOwner, true);
                Program.GetTheGame().xSoundSystem.RegisterAsPausable(cueDizzy);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4f)
            {
                Reset();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5f)
            {
                xOrderBubble = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, enBubbleType, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // The bubble is drawn 5 units higher than the boss.
                xOrderBubble.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 5f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10f)
            {
                // Events 10 and 11 form a pair: all colliders off with untargetable and ultimate
                // guard on, then everything back.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xBaseStats.bUntargetable = true;
                xOwner.xBaseStats.bUltimateGuard = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 11f)
            {
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xBaseStats.bUntargetable = false;
                xOwner.xBaseStats.bUltimateGuard = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 12f)
            {
                // The smoke bomb is spawned at the boss and stored on xBagman.
                xBagman.lxSmokeBombs.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_SmokeBombMid, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                enAction = Action.InSmoke;
            }
            bNextAttackFromJump = false;
        }

        /// <summary>
        /// Applies host instructions: 0 starts dash prediction, 1 ends it, 2 and 3 start and stop
        /// the stars, and 4 marks arrival at the smoke spot.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (!bInited)
            {
                return;
            }

            if (byInstructionID == 0)
            {
                xOwner.xBaseStats.fMovementSpeed = afParams[0];
                v2RandMoveDir = new Vector2(afParams[1], afParams[2]);
                bRunClientUpdate = true;

                xOwner.bSyncNetworkPosition = false;
                // Resets the client's own prediction state to "moving".
                iMeriGoRoundLogic = 0;
            }
            else if (byInstructionID == 1)
            {
                xOwner.xBaseStats.fMovementSpeed = fOriginalMoveSpeed;
                bRunClientUpdate = false;
                xOwner.bSyncNetworkPosition = true;
            }
            else if (byInstructionID == 2)
            {
                StarsBegin();
            }
            else if (byInstructionID == 3)
            {
                StarsEnd();
            }
            else if (byInstructionID ==4)
            {
                // Only applies if the client is still walking to the smoke spot.
                if (enAction == Action.GoToSmokeSpot)
                {
                    xOwner.xRenderComponent.SwitchAnimation(6);
                    xOwner.xTransform.v2Pos = v2GoSmokeTarget;
                    enAction = Action.WaitingForSmokeGoAhead;
                }
            }
        }

        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            // HP scales as 0.25 + 0.75 per player: 1 player gives 1×, 2 give 1.75× and 4 give
            // 3.25×. HP is then set to iMaxHP as read after that assignment.
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.25f + (0.75f * iNumberOfPlayers)));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        public override void PlayerRemovedFromPlay(WorldActor xActor)
        {
            // Clients skip the base handling for a player leaving.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            base.PlayerRemovedFromPlay(xActor);
        }

        SortedAnimated xDizzyStars;

        /// <summary>
        /// Notifies clients, then spawns a star effect that follows the owner and fades in over 20
        /// ticks. Each call creates a new effect, and only the latest is kept in xDizzyStars.
        /// </summary>
        public void StarsBegin()
        {
            SendClientInstruction(2);

            xDizzyStars = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Vilya_Stars, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xDizzyStars.xRenderComponent.xTransform = xOwner.xTransform;
            xDizzyStars.xParentRC = xOwner.xRenderComponent;
            Program.GetTheGame()._EntityMaster_AddWatcher(new FadeInRenderComponent(xDizzyStars.xRenderComponent, 20, 1f, 0), true);

        }

        public void StarsEnd()
        {
            SendClientInstruction(3);

            // The fade-out runs only if the latest star effect exists and is not already flagged
            // for destruction.
            if (xDizzyStars != null && !xDizzyStars.bToBeDestroyed)
            {
                Program.GetTheGame()._EntityMaster_AddWatcher(new FadeOutRenderComponent(xDizzyStars.xRenderComponent, 20, xDizzyStars, 1f, 0), true);
            }
        }


        /// <summary>
        /// Death runs Kill, then drops loot if the owner allows any.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            Kill();

            if (xOwner.bDropsAnyLoot)
            {
                Program.game._Enemy_DropLoot(xOwner);
            }
        }

        /// <summary>
        /// Marks the boss defeated and stops its behaviour. Its movement collider is registered as
        /// a ghost collider, its combat colliders are deactivated, its attack phase is cancelled,
        /// and it switches to animation 50.
        /// </summary>
        public void Kill()
        {
            xOwner.bDefeated = true;
            Program.GetTheGame().xSoundSystem.PlayCue("Vilya_Defeated", xOwner, true);
            StarsEnd();

            Program.GetTheGame().xCollisionMaster.UnregisterMovementCollider(xOwner.xCollisionComponent.xMovementCollider);
            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(xOwner.xCollisionComponent.xMovementCollider);

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            bActive = false;
            xOwner.xAttackPhase.CancelPhase();
            xOwner.xRenderComponent.SwitchAnimation(50, Animation.CancelOptions.RestartIfPlaying);
        }

        /// <summary>
        /// Sets the move-speed modifier to 1.5 for the walk to the smoke spot. SpeedDown sets it
        /// back to 1.
        /// </summary>
        public void SpeedUp()
        {
            xOwner.xBaseStats.fCurrentMoveSpeedMod = 1.5f;
        }

        public void SpeedDown()
        {
            xOwner.xBaseStats.fCurrentMoveSpeedMod = 1f;
        }
        #endregion //End of overrides
    }
}
