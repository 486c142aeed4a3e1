/*
 * Runs a boss that alternates chasing, close-range spins and a jump-dash. On the server, a
 * frame-driven state machine in iMeriGoRoundLogic does this work; clients replay the dashes the
 * server announces. OnUpdate waits until a living player comes near, then counts iNextHardUpdate
 * down each frame and, once it reaches zero with a move-cancellable animation, advances the state:
 * 0 picks target and action, 1 launches the dash, 2 ends it, 3 recovers, and 4 to 6 run the stun
 * after a missed jump. Hit events and animation callbacks feed back into that machine, and
 * SendClientInstruction IDs 0 to 3 drive InstructionsFromServer on clients.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using SoG;

namespace Behaviours
{
    public class VilyaTheFirst : EnemyBehaviour
    {
        /// <summary>
        /// Frames since combat began on the server; the last-attack timestamps are compared against
        /// it to time cooldowns.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Frames left before the next state decision; it keeps falling below zero while the
        /// current animation is not move-cancellable, which the dash timeout in state 2 relies on.
        /// </summary>
        private int iNextHardUpdate = 0;
        private bool bInited = false;
        private bool bInCombat = false;
        private bool bGonnaStrike = false;

        private float fRotDir = 1;
        private float fCurrentRotation = 0f;

        private int iDirectionFlux = -1;

        /// <summary>
        /// Server states: 0 choose action, 1 dash windup, 2 dashing, 3 post-dash recovery, 4
        /// missed-jump slowdown, 5 and 6 stunned. On clients the same field only means 0 gliding
        /// and 1 slowing down.
        /// </summary>
        private int iMeriGoRoundLogic = 0;
        /// <summary>
        /// Player whose attack last landed on the boss; target scoring favours it by 40 units.
        /// </summary>
        private PlayerEntity xLastHitBy = null;

        /// <summary>
        /// Speed restored after dashes and slowdowns; overwritten with fBaseMoveSpeed on init.
        /// </summary>
        public float fOriginalMoveSpeed = 0.5f;

        /// <summary>
        /// Unit direction applied every frame as position += direction * fMovementSpeed; zero means
        /// standing still.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        private Rectangle recMovementBorder = new Rectangle(1372, 428, 642, 352);

        private Vector2 v2TargetPos = Vector2.Zero;

        FreddyTheFirstAI xTeddy;

        SoundSystem.CueWrapper cueDizzy = null;

        private int iHPAtLastDashAttack;
        /// <summary>
        /// Values of iCounter when the last dash and the last spin started; lowering them makes the
        /// next one come sooner.
        /// </summary>
        private int iCounterAtLastDashAttack;
        private int iCounterAtLastNormal;

        /// <summary>
        /// Set when a dash is chosen and cleared after the next animation callback, so only that
        /// callback can decide the missed-jump stun.
        /// </summary>
        public bool bNextAttackFromJump = false;
        /// <summary>
        /// Set by OnAttackHit; a dash that lands skips the stun.
        /// </summary>
        public bool bAttackHasHit = false;

        public int iCurrentAction;

        public VilyaTheFirst(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            // Locks onto the taunter and pulls the spin and dash cooldowns forward by 60 and 120
            // frames, since both compare iCounter against these timestamps.
            xPlayerLockedOnto = xTauntSource;
            iCounterAtLastNormal -= 60;
            iCounterAtLastDashAttack -= 120;
        }

        public override void OnUpdate()
        {
            if (!bActive)
            {
                return;
            }
            if (!bInited)
            {
                // Combat starts only once a living player passes the 200, 200 proximity check;
                // until then the method returns before anything ticks.
                bool bCheckedInbDash = false;
                foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
                {
                    if (!xView.xViewStats.bIsDead && Utility.CheckCircularCollisionAgainstPosition(xOwner.xTransform.v2Pos, xView.xEntity.xTransform.v2Pos, 200, 200))
                    {
                        iNextHardUpdate = 60 / 2;
                        iMeriGoRoundLogic = 3;
                        Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(24 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                        bCheckedInbDash = true;
                        break;

                    }
                }
                if (bCheckedInbDash)
                {
                    // Zero wait plus state 3 means the recovery branch returns to state 0 with a
                    // 70-frame pause as soon as the animation allows, possibly later this same
                    // frame.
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
            iCounter++;
            iNextHardUpdate--;

            // Movement is applied before the state checks, so a dash or chase moves the boss once
            // per frame at the current speed.
            if (v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
            }

            if (iMeriGoRoundLogic == 2) // IsDashing
            {
                // The dash ends when within fMovementSpeed * 10 of the target (40 units at speed
                // 4), when the wait has sunk below -30 because no decision could be taken, or when
                // a point 30 units ahead touches a living player.
                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2TargetPos) < xOwner.xBaseStats.fMovementSpeed * 10)
                {
                    iNextHardUpdate = 60 / 2;
                    iMeriGoRoundLogic = 3;
                    iCounterAtLastNormal = iCounter;
                    Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(24 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                }
                else if (iNextHardUpdate < -60 / 2)
                {
                    iNextHardUpdate = 60 / 2;
                    iMeriGoRoundLogic = 3;
                    iCounterAtLastNormal = iCounter;
                    Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(24 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                }
                else
                {
                    Vector2 v2HitBoxPos = xOwner.xTransform.v2Pos + v2RandMoveDir * 30f;
                    foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
                    {
                        if (!xView.xViewStats.bIsDead && Utility.CheckCircularCollisionAgainstPosition(v2HitBoxPos, xView.xEntity.xTransform.v2Pos, 5, 10))
                        {
                            iNextHardUpdate = 60 / 2;
                            iMeriGoRoundLogic = 3;
                            iCounterAtLastNormal = iCounter;
                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(24 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                            break;
                        }
                    }
                }
                // However the dash ended, the finisher's attack phase gets shield crush.
                if (iMeriGoRoundLogic == 3) // is no longer dashing
                {
                    xOwner.xAttackPhase.xStats.bShieldCrush = true;
                }
            }
            else if (iMeriGoRoundLogic == 3)
            {
                // Recovery and the missed-jump slowdown both cut speed by 10% per frame, so the
                // boss slides to a stop.
                if (xOwner.xBaseStats.fMovementSpeed > 0)
                {
                    xOwner.xBaseStats.fMovementSpeed *= 0.9f;
                }
            }
            else if (iMeriGoRoundLogic == 4)
            {
                if (xOwner.xBaseStats.fMovementSpeed > 0)
                {
                    xOwner.xBaseStats.fMovementSpeed *= 0.9f;
                }
            }

            // Decisions happen only in combat, after the wait has run out and while the current
            // animation can be cancelled by movement.
            if (bInCombat && iNextHardUpdate <= 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                if (iMeriGoRoundLogic == 0)
                {
                    List<WorldActor> lxTargets = Program.GetTheGame()._Enemy_GetTargetList(this, true);
                    float fMinScore = 100000000f;
                    WorldActor xTarget = null;
                    int iNumTargetsInRange = 0;
                    for (int i = 0; i < lxTargets.Count; i++)
                    {
                        // Score is distance, 40 lower for the last player to hit the boss, and the
                        // lowest score wins; targets within 30 units are counted for the spin
                        // checks.
                        float fScore = Vector2.Distance(lxTargets[i].xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        if (fScore < 30f)
                        {
                            iNumTargetsInRange++;
                        }
                        if (xLastHitBy == lxTargets[i])
                        {
                            fScore -= 40f;
                        }
                        if (fScore < fMinScore)
                        {
                            xTarget = lxTargets[i];
                            fMinScore = fScore;
                        }
                    }
                    // A taunter within 200 units overrides scoring.
                    if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 200)
                    {
                        xTarget = xTauntSource;
                    }
                    if (xTarget == null)
                    {
                        return;
                    }
                    // With two or more targets close, the spin waits 240 - 30 per target frames
                    // since the last one, e.g. 180 with two targets.
                    if (iNumTargetsInRange >= 2 && iCounterAtLastNormal + (240 - 30 * lxTargets.Count) < iCounter)
                    {
                        byte SpecialSpinDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(xTarget.GetBelievedPosition(0.2f) - xOwner.xTransform.v2Pos));
                        Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 42);
                        v2RandMoveDir = Vector2.Zero;
                        iCounterAtLastNormal = iCounter;
                        iNextHardUpdate = 120 + 10;
                        xOwner.xBaseStats.fBaseATKMultiplier = 1;
                    }
                    else if (iNumTargetsInRange == 1 && iCounterAtLastNormal + (240 - Math.Max(30 * lxTargets.Count, 40 * GameSessionData.iBaseDifficulty)) < iCounter)
                    {
                        byte SpecialSpinDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(xTarget.GetBelievedPosition(0.2f) - xOwner.xTransform.v2Pos));
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(44 + SpecialSpinDir), Animation.CancelOptions.RestartIfPlaying);
                        v2RandMoveDir = Vector2.Zero;
                        iCounterAtLastNormal = iCounter;
                        iNextHardUpdate = 60 * 1 + 30;
                        xOwner.xBaseStats.fBaseATKMultiplier = 1;
                    }
                    else if ((iCounterAtLastDashAttack + 500 - Math.Max(30 * lxTargets.Count, 40 * GameSessionData.iBaseDifficulty) - fMinScore < iCounter))
                    {
                        byte SpringDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(xTarget.GetBelievedPosition(0.2f) - xOwner.xTransform.v2Pos));
                        iCounterAtLastDashAttack = iCounter;
                        iMeriGoRoundLogic = 1;
                        // The dash doubles attack power, and its 60-frame windup shortens by 10
                        // per difficulty modifier step and by 30 for elites.
                        xOwner.xBaseStats.fBaseATKMultiplier = 2;
                        iNextHardUpdate = 60 - Program.GetTheGame()._Enemy_GetDifficultyModifier() * 10 - (bIsElite ? 30 : 0);
                        v2TargetPos = xTarget.GetBelievedPosition(0.2f);
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + SpringDirection), Animation.CancelOptions.RestartIfPlaying);
                        xPlayerLockedOnto = xTarget;
                        v2RandMoveDir = Vector2.Zero;
                        bNextAttackFromJump = true;
                        bAttackHasHit = false;
                    }
                    else
                    {
                        // Otherwise the boss runs toward the target's believed position, with the
                        // run animation sped up on any nonzero difficulty.
                        v2RandMoveDir = xTarget.GetBelievedPosition(0.2f) - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();
                        byte RunningDirOfMe = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                        float fAnimationSpeed = 1;
                        if (GameSessionData.iBaseDifficulty > 0)
                        {
                            fAnimationSpeed = 1.25f;
                        }
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + RunningDirOfMe), Animation.CancelOptions.IgnoreIfPlaying, fAnimationSpeed);
                    }
                }
                else if (iMeriGoRoundLogic == 1)
                {
                    // Windup over: re-aim at the locked player, or 5 units to the left when none,
                    // and set speed to 2 + distance / 90, e.g. 4 per frame for a target 180 away.
                    if (xPlayerLockedOnto != null)
                    {
                        v2TargetPos = xPlayerLockedOnto.GetBelievedPosition(0.2f);
                    }
                    else
                    {
                        v2TargetPos = xOwner.xTransform.v2Pos + new Vector2(-5f, 0f);
                    }
                    byte DashDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Vector2.Normalize(v2TargetPos - xOwner.xTransform.v2Pos));
                    float fDist = Vector2.Distance(v2TargetPos, xOwner.xTransform.v2Pos);
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + DashDir), Animation.CancelOptions.RestartIfPlaying);
                    xOwner.xBaseStats.fMovementSpeed = 2 + (fDist / 90);
                    v2RandMoveDir = v2TargetPos - xOwner.xTransform.v2Pos;
                    v2RandMoveDir.Normalize();
                    // 60 frames is the dash budget; the same speed and direction go to clients as
                    // instruction 0 so they move the boss locally.
                    iNextHardUpdate = 60;
                    iMeriGoRoundLogic = 2;

                    SendClientInstruction(0, new float[] { xOwner.xBaseStats.fMovementSpeed, v2RandMoveDir.X, v2RandMoveDir.Y});
                }
                else if (iMeriGoRoundLogic == 2)
                {
                    // Reached when state 2 is still active as the wait expires with a cancellable
                    // animation; it ends the dash the same way as the checks above.
                    iNextHardUpdate = 60 / 2;
                    iMeriGoRoundLogic = 3;
                    Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(24 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                }
                else if (iMeriGoRoundLogic == 3)
                {
                    // Recovery done: restore speed, wait 70 frames and tell clients with
                    // instruction 1 to stop local movement.
                    xOwner.xBaseStats.fMovementSpeed = fOriginalMoveSpeed;
                    iNextHardUpdate = 60 * 1 + 10;
                    iMeriGoRoundLogic = 0;
                    v2RandMoveDir = Vector2.Zero;

                    SendClientInstruction(1, new float[0]);
                }
                else if (iMeriGoRoundLogic == 4)
                {
                    xOwner.xBaseStats.fMovementSpeed = fOriginalMoveSpeed;
                    // Stun lasts 200 minus 50 per difficulty level, 100 for elites and 100 in
                    // RogueLike, never below 20: difficulty 1 alone gives 150 frames. The next
                    // dash is also pushed back 200 frames.
                    iNextHardUpdate = Math.Max(200 - GameSessionData.iBaseDifficulty * 50 - (bIsElite ? 100 : 0) - (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike ? 100 : 0), 20);
                    iMeriGoRoundLogic = 5;
                    iCounterAtLastDashAttack += 200;
                    v2RandMoveDir = Vector2.Zero;

                    SendClientInstruction(1, new float[0]);
                }
                else if (iMeriGoRoundLogic == 5)
                {
                    // State 6 is left only through animation callback 1.
                    iMeriGoRoundLogic = 6;
                }
            }
            // The server position is copied from the simulated one on every frame that gets this
            // far.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void OnClientUpdate()
        {
            if (!bActive)
            {
                return;
            }
            // Clients do not wait for a nearby player; the first update while bActive starts the
            // battle.
            if (!bInited)
            {
                bInited = true;
                bInCombat = true;
                (xOwner as Boss).EnterBattle();
                fOriginalMoveSpeed = xOwner.xBaseStats.fBaseMoveSpeed;
            }
            // Local movement runs only between instructions 0 and 1 from the server.
            if (!bRunClientUpdate)
            {
                return;
            }

            if (iMeriGoRoundLogic == 0)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                // Animations 24 to 27 are the finisher range the server enters as 24 plus
                // direction; seeing one switches the client to slowing down.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 24, 27))
                {
                    iMeriGoRoundLogic = 1;
                }
            }
            else if (iMeriGoRoundLogic == 1)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                // Speed decays by 10% per frame until below fOriginalMoveSpeed, then position is
                // handed back to network sync.
                if (xOwner.xBaseStats.fMovementSpeed >= fOriginalMoveSpeed)
                {
                    xOwner.xBaseStats.fMovementSpeed *= 0.9f;
                }
                else
                {
                    xOwner.xBaseStats.fMovementSpeed = fOriginalMoveSpeed;
                    iMeriGoRoundLogic = 0;
                    bRunClientUpdate = false;
                    xOwner.bSyncNetworkPosition = true;
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // The as cast gives null when the attacker's owner is not a PlayerEntity, which
            // removes the 40-unit bias.
            xLastHitBy = xAtPhase.xOwner as PlayerEntity;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            base.OnAttackHit(xAtColData, xBaseStats);
            bAttackHasHit = true;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Event value 0 right after a dash that hit nothing starts the slowdown (state 4, 20
            // frames) and the dizzy stars.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                if (bNextAttackFromJump)
                {
                    if (!bAttackHasHit)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection), Animation.CancelOptions.RestartIfPlaying);
                        iMeriGoRoundLogic = 4;
                        iNextHardUpdate = 20;
                        StarsBegin();
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Value 2 makes non-clients play the dash finisher for the current direction.
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(24 + xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Value 1 ends the stun, but only in state 6, with animation 38 and a 70-frame
                // pause.
                if (iMeriGoRoundLogic == 6)
                {
                    iNextHardUpdate = 60 * 1 + 10;
                    iMeriGoRoundLogic = 0;
                    xOwner.xRenderComponent.SwitchAnimation(38, Animation.CancelOptions.RestartIfPlaying);
                    StarsEnd();
                    // If the dizzy loop is still playing, it is stopped and replaced by the shake
                    // cue.
                    if (cueDizzy != null && cueDizzy.xCue.IsPlaying)
                    {
                        cueDizzy.xCue.Stop(AudioStopOptions.AsAuthored);
                        cueDizzy = Program.GetTheGame().xSoundSystem.PlayCue("Vilya_DizzyShake", xOwner, true);
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Value 3 starts the dizzy loop and registers it as pausable.
                cueDizzy = Program.GetTheGame().xSoundSystem.PlayCue("Vilya_Dizzy", xOwner, true);
                Program.GetTheGame().xSoundSystem.RegisterAsPausable(cueDizzy);
            }
            // Cleared after every callback, whichever event it carried.
            bNextAttackFromJump = false;
        }

        /// <summary>
        /// Client side of SendClientInstruction: 0 carries speed and direction X, Y and starts
        /// local movement with position sync off, 1 restores speed and sync, and 2 and 3 show and
        /// hide the stars. All are ignored until initialized.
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
        }

        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            // Base max HP becomes current max HP times 0.25 + 0.75 per player: 1.0 for one player,
            // 1.75 for two, 3.25 for four; HP is then set to iMaxHP.
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.25f + 0.75f * iNumberOfPlayers));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        public override void PlayerRemovedFromPlay(WorldActor xActor)
        {
            // Clients skip the base handling when a player leaves play.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            base.PlayerRemovedFromPlay(xActor);
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Death runs Kill, then drops loot only if the owner drops any.
            Kill();

            if (xOwner.bDropsAnyLoot)
            {
                Program.game._Enemy_DropLoot(xOwner);
            }
        }

        public void Kill()
        {
            // Clearing bActive makes both update methods return at once; the movement collider is
            // re-registered as a ghost collider and combat colliders are turned off before death
            // animation 50.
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

        private SortedAnimated xDizzyStars;

        public void StarsBegin()
        {
            // The stars share the boss's transform and take its render component as parent, so
            // they follow the boss; a watcher fades them in.
            SendClientInstruction(2);
            xDizzyStars = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Vilya_Stars, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xDizzyStars.xRenderComponent.xTransform = xOwner.xTransform;
            xDizzyStars.xParentRC = xOwner.xRenderComponent;
            Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xDizzyStars.xRenderComponent, 20, 1, 0, 0), true);
        }

        public void StarsEnd()
        {
            // Clients are told to hide their stars either way; the local fade-out is queued only
            // for stars that exist and are not already marked for destruction.
            SendClientInstruction(3);
            if (xDizzyStars != null && !xDizzyStars.bToBeDestroyed)
            {
                Program.GetTheGame()._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xDizzyStars.xRenderComponent, 20, xDizzyStars, 1, 0), true);
            }
        }
    }
}
