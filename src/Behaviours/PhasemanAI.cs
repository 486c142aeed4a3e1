/*
 * Runs one boss enemy's fight logic: a timer-driven state machine in OnUpdate, plus helpers that
 * spawn its three kinds of projectile. In a round-robin loop the boss fires a stun shot from the
 * top stop, phases left and fires a bullet pattern, phases right and fires again, phases to the
 * centre and dashes along a zap path, then phases back to the top. The fields iCounter,
 * iNextHardUpdate and enCurrentAction are shared by every state, and each transition resets them.
 * Animation callbacks move the loop forward by arming shots, toggling colliders and starting or
 * stopping the phase-shift sound. On a networked client, OnClientUpdate replays only the zap
 * preview and the wave volleys locally. It syncs with the server through numbered instructions and
 * requests, so the server and clients must stay in step on the zap template and on bullet IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using CollisionComponent = SoG.CollisionComponent;
using SoundSystem = SoG.SoundSystem;

namespace Behaviours
{
    /// <summary>
    /// Attached to one Enemy through xOwner; every state and timer here lives on this instance.
    /// </summary>
    public class PhasemanAI : EnemyBehaviour
    {
        /// <summary>
        /// Field initializers run before this body, so recBattleField already holds (831, 225, 388,
        /// 228) and the bullet activation area becomes (731, 125, 588, 428), the field grown by 100
        /// on every side.
        /// </summary>
        public PhasemanAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            this.recActivateBulletsInside = new Rectangle(
                this.recBattleField.X - 100, 
                this.recBattleField.Y - 100, 
                this.recBattleField.Width + 200, 
                this.recBattleField.Height + 200);
            // A small tracer sprite, a 25-radius circle drawn at scale 0.05 with its offset set to
            // the circle's radius.
            this.xTracerRC =
                new StaticRenderComponent(RenderMaster.txCircleRad25, new TransformComponent(Vector2.Zero));
            this.xTracerRC.v2Offset = new Vector2(25f, 25f);
            this.xTracerRC.fScale = 0.05f;
            // Builds five zap templates in arena coordinates with 8, 8, 8, 7 and 6 points. The
            // dash visits the points of the chosen template in order and then returns to the
            // centre.
            this.llv2ZapTargets.Add(new List<Vector2>());
            this.llv2ZapTargets[0].Add(new Vector2(1070f, 300f));
            this.llv2ZapTargets[0].Add(new Vector2(1070f, 408f));
            this.llv2ZapTargets[0].Add(new Vector2(958f, 408f));
            this.llv2ZapTargets[0].Add(new Vector2(958f, 300f));
            this.llv2ZapTargets[0].Add(new Vector2(1014f, 295f));
            this.llv2ZapTargets[0].Add(new Vector2(1073f, 354f));
            this.llv2ZapTargets[0].Add(new Vector2(1014f, 412f));
            this.llv2ZapTargets[0].Add(new Vector2(955f, 354f));
            this.llv2ZapTargets.Add(new List<Vector2>());
            this.llv2ZapTargets[1].Add(new Vector2(921f, 353f));
            this.llv2ZapTargets[1].Add(new Vector2(984f, 322f));
            this.llv2ZapTargets[1].Add(new Vector2(1014f, 267f));
            this.llv2ZapTargets[1].Add(new Vector2(1044f, 323f));
            this.llv2ZapTargets[1].Add(new Vector2(1106f, 354f));
            this.llv2ZapTargets[1].Add(new Vector2(1044f, 382f));
            this.llv2ZapTargets[1].Add(new Vector2(1014f, 438f));
            this.llv2ZapTargets[1].Add(new Vector2(985f, 382f));
            this.llv2ZapTargets.Add(new List<Vector2>());
            this.llv2ZapTargets[2].Add(new Vector2(880f, 337f));
            this.llv2ZapTargets[2].Add(new Vector2(880f, 375f));
            this.llv2ZapTargets[2].Add(new Vector2(1148f, 337f));
            this.llv2ZapTargets[2].Add(new Vector2(1148f, 375f));
            this.llv2ZapTargets[2].Add(new Vector2(880f, 337f));
            this.llv2ZapTargets[2].Add(new Vector2(880f, 375f));
            this.llv2ZapTargets[2].Add(new Vector2(1148f, 337f));
            this.llv2ZapTargets[2].Add(new Vector2(1148f, 375f));
            this.llv2ZapTargets.Add(new List<Vector2>());
            this.llv2ZapTargets[3].Add(new Vector2(920f, 296f));
            this.llv2ZapTargets[3].Add(new Vector2(1125f, 300f));
            this.llv2ZapTargets[3].Add(new Vector2(909f, 435f));
            this.llv2ZapTargets[3].Add(new Vector2(1019f, 252f));
            this.llv2ZapTargets[3].Add(new Vector2(1087f, 420f));
            this.llv2ZapTargets[3].Add(new Vector2(919f, 296f));
            this.llv2ZapTargets[3].Add(new Vector2(1014f, 296f));
            this.llv2ZapTargets.Add(new List<Vector2>());
            this.llv2ZapTargets[4].Add(new Vector2(834f, 323f));
            this.llv2ZapTargets[4].Add(new Vector2(1206f, 307f));
            this.llv2ZapTargets[4].Add(new Vector2(831f, 284f));
            this.llv2ZapTargets[4].Add(new Vector2(1207f, 267f));
            this.llv2ZapTargets[4].Add(new Vector2(822f, 247f));
            this.llv2ZapTargets[4].Add(new Vector2(1015f, 234f));
        }

        /// <summary>
        /// Moves every zap point by the gap between v2NewOrigin and the fixed centre (1014, 351).
        /// For example, origin (515, 430) adds (-499, 79) to each point. Each call measures from
        /// (1014, 351) again, not from the previous origin, so a second call shifts the points a
        /// second time.
        /// </summary>
        public void AdjustZapZapTargets(Vector2 v2NewOrigin)
        {
            Vector2 v2 = new Vector2(1014f, 351f);
            Vector2 v2Change = v2NewOrigin - v2;
            foreach (List<Vector2> lv2Targets in this.llv2ZapTargets)
            {
                for (int i = 0; i < lv2Targets.Count; i++)
                {
                    // Vector2 is a struct, so the indexer reads the element, offsets the copy and
                    // writes it back. Changing the value from foreach would not reach the list.
                    List<Vector2> lv2TargetsAlias = lv2Targets;
                    int index = i;
                    lv2TargetsAlias[index] += v2Change;
                }
            }
        }

        /// <summary>
        /// Switching to Chillin with bDying set makes OnUpdate return early, unless the
        /// ExplodingDeath branch was chosen below.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            this.bDying = true;
            this.enCurrentAction = PhasemanAI.PhasemanAction.Chillin;
            // Destroys any pending stun-shot charge effect so it does not outlive the boss.
            if (this.xChargeEffect != null)
            {
                this.xChargeEffect.bToBeDestroyed = true;
                this.xChargeEffect = null;
            }
            // Plays death animation 101 when facing direction 3 and animation 100 for any other
            // facing.
            if (this.xOwner.byAnimationDirection != 3)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(
                    100, 
                    Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                this.xOwner.xRenderComponent.SwitchAnimation(
                    101, 
                    Animation.CancelOptions.IgnoreIfPlaying);
            }
            // The quick death hands the fade to OnUpdate. Defeated is set, the counter restarts,
            // and collisions are removed so the body can no longer be hit while ExplodingDeath
            // runs for 60 ticks.
            if (this.bDieQuickly)
            {
                this.enCurrentAction = PhasemanAI.PhasemanAction.ExplodingDeath;
                this.xOwner.bDefeated = true;
                this.iCounter = 0;
                this.xOwner.xCollisionComponent.UnregisterAll();
            }
            // The dojo variant skips the fade: the owner is destroyed at once and three explosions
            // spawn around its position.
            if (this.bDojoVersion)
            {
                this.xOwner.bToBeDestroyed = true;
                Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(
                        this.xOwner.xTransform.v2Pos, 
                        SortedAnimated.SortedAnimatedEffects.ExplosionGreen, 
                        RenderMaster.SubRenderLayer.Unregistered, 
                        Level.WorldRegion.NotLoaded));
                Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(
                        this.xOwner.xTransform.v2Pos + new Vector2(5f, -10f), 
                        SortedAnimated.SortedAnimatedEffects.ExplosionMeteorLike, 
                        RenderMaster.SubRenderLayer.Unregistered, 
                        Level.WorldRegion.NotLoaded));
                Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(
                        this.xOwner.xTransform.v2Pos + new Vector2(-5f, -15f), 
                        SortedAnimated.SortedAnimatedEffects.ExplosionMossSpore_Red, 
                        RenderMaster.SubRenderLayer.Unregistered, 
                        Level.WorldRegion.NotLoaded));
            }
        }

        /// <summary>
        /// Max HP grows by 0.6 of the base for each extra player. One player gives 1.0 times, two
        /// give 1.6 and three give 2.2, so an iMaxHP of 1000 with three players becomes 2200.
        /// </summary>
        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            this.xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.4f + 0.6f * iNumberOfPlayers));
            // Refills current HP from iMaxHP once the new base is set.
            this.xOwner.xBaseStats.iHP = this.xOwner.xBaseStats.iMaxHP;
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        /// <summary>
        /// Client side of the sync. Instruction 0 starts the zap preview, 1 applies a state
        /// snapshot, and 2 starts a wave volley. The server sends these from OnUpdate and
        /// RequestFromClient.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // The template index arrives as a float; this must match the index the server
                // picked at random, or the preview traces different points.
                int iNewZapTarget = (int)afParams[0];
                this.iZapTargetTemplate = iNewZapTarget;
                this.enCurrentAction = PhasemanAI.PhasemanAction.PreparingZapZapZaaam;
                this.iCounter = 0;
                this.iZapTargetProgress = 0;
            }
            if (byInstructionID == 1)
            {
                if (afParams[0] == 1f)
                {
                    // A snapshot can switch the boss on but never off here.
                    this.bActive = true;
                }
                this.xOwner.xBaseStats.iHP = (int)afParams[1];
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[2], afParams[3]));
            }
            if (byInstructionID == 2)
            {
                // The wave start always uses direction 1 for the windup animation, 33, regardless
                // of the client's current facing.
                byte byDirection = 1;
                this.bReadyToFire = false;
                this.enCurrentAction = PhasemanAI.PhasemanAction.FiringNormalBullets;
                if (CAS.DifficultySetting > 0)
                {
                    this.enCurrentAction = PhasemanAI.PhasemanAction.FiringNormalBullets_Hard;
                }
                this.xOwner.xRenderComponent.SwitchAnimation(
                    (ushort)(32 + byDirection), 
                    Animation.CancelOptions.IgnoreIfPlaying);
                // Starting the counter at the client's delay in frames puts the local volley at
                // the same tick the server has reached.
                this.iCounter = Program.game.xNetworkInfo.ClientDelayInFrames;
                this.enPattern = PhasemanAI.BulletMosOfDos.Wave;
                // Wave bullets are spawned with explicit IDs counted up from this start, so it
                // must equal the block the server reserved.
                this.iWavePatternIDStart = (ushort)afParams[0];
            }
        }

        /// <summary>
        /// Request 0 answers with instruction 1, in the order active flag, HP, X and Y, which
        /// InstructionsFromServer reads back as afParams[0] to afParams[3].
        /// </summary>
        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.SendClientInstruction(
                    1, 
                    this.bActive ? 1f : 0f,
                    xOwner.xBaseStats.iHP, 
                    this.xOwner.xTransform.v2Pos.X, 
                    this.xOwner.xTransform.v2Pos.Y);
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // A defeated boss ignores hits entirely, base handling included.
            if (this.xOwner.bDefeated)
            {
                return;
            }
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Only the attack handle "SupahPhase" stuns. The stun length is 440 minus 20 per
            // difficulty step, so a modifier of 2 gives 400 ticks before the Stunned branch of
            // OnUpdate recovers.
            if (xAtPhase.xStats.sAttackHandle == "SupahPhase")
            {
                this.enCurrentAction = PhasemanAI.PhasemanAction.Stunned;
                this.iNextHardUpdate = 440 - Program.GetTheGame()._Enemy_GetDifficultyModifier() * 20;
                this.xOwner.xRenderComponent.SwitchAnimation(
                    (ushort)(20 + this.xOwner.byAnimationDirection), 
                    Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// Animation events carry an opcode in afAlterableValues[0]. Opcodes 0 and 1 turn colliders
        /// off and on, 2 drives the stun shot, 3 arms volley firing, and 4 and 5 start and stop the
        /// phase-shift sound.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                // While phased out, all collider groups are off and any running combo is ended.
                this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                this.xOwner.ComboEnd(0);
                // The earlier cue is stopped first, so only one phase-shift sound is held in
                // xDuringPhaseShift at a time.
                if (this.xDuringPhaseShift != null)
                {
                    this.xDuringPhaseShift.Stop();
                    this.xDuringPhaseShift = null;
                }
                this.xDuringPhaseShift = Program.game.xSoundSystem.PlayCue(
                    "phase_shift_mid", 
                    this.xOwner, 
                    false, 
                    false);
                return;
            }
            if (xIns.xEvent.afAlterableValues[0] == 1f)
            {
                // Colliders come back on, and the phase-shift sound ends if one is playing.
                this.xOwner.xCollisionComponent.ActivateGroup(
                    CollisionComponent.ColliderGroup.All);
                if (this.xDuringPhaseShift != null)
                {
                    this.xDuringPhaseShift.Stop();
                    this.xDuringPhaseShift = null;
                    return;
                }
            }
            else
            {
                if (xIns.xEvent.afAlterableValues[0] == 2f)
                {
                    // Clients never create the charge effect or the yellow shot; those come only
                    // from the non-client side.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        return;
                    }
                    // Sub-value 0 starts the charge glow. OnUpdate fades it by 0.01 alpha per tick
                    // while FiringStunBullet lasts.
                    if (xIns.xEvent.afAlterableValues[1] == 0f)
                    {
                        this.xChargeEffect =
                            Program.game._EffectMaster_AddEffect(
                                new SortedAnimated(
                                    this.xOwner.xTransform.v2Pos + new Vector2(3f, 8f), 
                                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanGreenShotCharge, 
                                    RenderMaster.SubRenderLayer.Unregistered, 
                                    Level.WorldRegion.NotLoaded));
                        return;
                    }
                    if (xIns.xEvent.afAlterableValues[1] == 1f)
                    {
                        // The shot aims straight down, (0, 1), unless a target lies steeply enough
                        // above or below.
                        Vector2 v2YellowDirection = new Vector2(0f, 1f);
                        List<WorldActor> lxTargets = Program.game._Enemy_GetTargetList(this, true);
                        for (int i = 0; i < lxTargets.Count; i++)
                        {
                            // The direction is measured from the same point, owner plus (5, 14),
                            // that FireYellowBullet spawns from, so the aim matches the muzzle.
                            Vector2 v2MyTargetDirection =
                                Vector2.Normalize(
                                    lxTargets[i].xTransform.v2Pos -
                                    (this.xOwner.xTransform.v2Pos + new Vector2(5f, 14f)));
                            // Takes the first target whose normalized X lies strictly between -0.5
                            // and 0.5, meaning its direction is more vertical than horizontal.
                            // Later targets are not checked.
                            if (v2MyTargetDirection.X > -0.5f && v2MyTargetDirection.X < 0.5f)
                            {
                                v2YellowDirection = v2MyTargetDirection;
                                break;
                            }
                        }
                        // Fires at speed 3.5 with an 80-tick lifetime, then removes the charge
                        // glow.
                        this.FireYellowBullet(v2YellowDirection, 3.5f, 80);
                        if (this.xChargeEffect != null)
                        {
                            this.xChargeEffect.bToBeDestroyed = true;
                            this.xChargeEffect = null;
                            return;
                        }
                    }
                }
                else
                {
                    if (xIns.xEvent.afAlterableValues[0] == 3f)
                    {
                        // UpdateFiringNormalBullets holds its counter at 0 until this flag is set,
                        // so the volley window starts from this animation event.
                        this.bReadyToFire = true;
                        return;
                    }
                    if (xIns.xEvent.afAlterableValues[0] == 4f)
                    {
                        if (this.xDuringPhaseShift != null)
                        {
                            this.xDuringPhaseShift.Stop();
                            this.xDuringPhaseShift = null;
                        }
                        this.xDuringPhaseShift = Program.game.xSoundSystem.PlayCue(
                            "phase_shift_mid", 
                            this.xOwner, 
                            false, 
                            false);
                        return;
                    }
                    // Opcode 5 only stops a running cue; it does not start one.
                    if (xIns.xEvent.afAlterableValues[0] == 5f && 
                        this.xDuringPhaseShift != null)
                    {
                        this.xDuringPhaseShift.Stop();
                        this.xDuringPhaseShift = null;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the zap-path preview one tick at a time from iCounter, then starts the dash. It is
        /// called each tick in PreparingZapZapZaaam by both OnUpdate and OnClientUpdate, after
        /// iCounter has been incremented.
        /// </summary>
        private void ZapZapZaamPrepareUpdate()
        {
            Vector2 v2Owner = Utility.AnimationDirectionToVector2(this.xOwner.byAnimationDirection);
            Utility.Vector2ToRadians(v2Owner);
            // Each leg of the preview takes effectTime ticks: 15, or 10 when the base difficulty
            // is above 0.
            int effectTime = 15;
            if (GameSessionData.iBaseDifficulty > 0)
            {
                effectTime = 10;
            }
            // The first four legs are a lead-in with no drawing. With effectTime 15, ticks 0 to 44
            // give segments -4 to -2, ticks 45 to 59 give segment -1, and segment 0 starts at tick
            // 60.
            int iSegment = (int)Math.Floor((this.iCounter - effectTime * 4) / (float)effectTime);
            // Segment -1 runs from the boss to the first point, and segment k from point k to
            // point k+1. The last segment, Count-1, runs from the final point back to the boss.
            if (iSegment >= -1 && iSegment < this.llv2ZapTargets[this.iZapTargetTemplate].Count)
            {
                Vector2 v2From;
                if (iSegment >= 0)
                {
                    v2From = this.llv2ZapTargets[this.iZapTargetTemplate][iSegment];
                }
                else
                {
                    v2From = this.xOwner.xTransform.v2Pos;
                }
                Vector2 v2To;
                if (iSegment < this.llv2ZapTargets[this.iZapTargetTemplate].Count - 1)
                {
                    v2To = this.llv2ZapTargets[this.iZapTargetTemplate][iSegment + 1];
                }
                else
                {
                    v2To = this.xOwner.xTransform.v2Pos;
                }
                // Finds this tick's position on the leg and the previous tick's position, so the
                // dots fill the ground covered since the last frame.
                int iStep = this.iCounter % effectTime;
                float fProgress = iStep / (float)effectTime;
                Vector2 v2CurrentMovement = Vector2.Lerp(v2From, v2To, fProgress);
                iStep = (this.iCounter - 1) % effectTime;
                fProgress = iStep / (float)effectTime;
                Vector2 v2LastMovement = Vector2.Lerp(v2From, v2To, fProgress);
                // On the first tick of a leg, the previous tick belonged to the last leg. Both
                // ends are set equal so that only one dot is drawn, at the leg's start.
                if (this.iCounter % effectTime == 0)
                {
                    v2LastMovement = v2CurrentMovement;
                }
                float fDistance = Vector2.Distance(v2LastMovement, v2CurrentMovement);
                // Dots are spaced about 1.5 units apart. A 6-unit step gives iDots 4 and five dots
                // at fractions 0, 0.25, 0.5, 0.75 and 1; a zero step still draws one dot.
                int iDots = (int)(fDistance / 1.5f);
                for (int i = 0; i <= iDots; i++)
                {
                    RenderComponent renderComponent =
                        new StaticRenderComponent(
                            RenderMaster.txCircleRad25, 
                            new TransformComponent(
                                Vector2.Lerp(v2CurrentMovement, v2LastMovement, iDots > 0 ? i / (float)iDots : 0f)));
                    renderComponent.fScale = 0.05f;
                    renderComponent.fAlpha = 0.75f;
                    renderComponent.cColor = Color.LightYellow;
                    Program.game._EffectMaster_AddEffect(
                        new _Effect_GenericFadeOut(
                            renderComponent, 
                            0, 
                            0.03f, 
                            1f, 
                            RenderMaster.SubRenderLayer.BelowSorted));
                }
            }
            // At the start of each leg from segment 0 on, a target marker appears on that leg's
            // starting point.
            if (iSegment >= 0 && this.iCounter % effectTime == 0)
            {
                if (iSegment < this.llv2ZapTargets[this.iZapTargetTemplate].Count)
                {
                    Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(
                            this.llv2ZapTargets[this.iZapTargetTemplate][iSegment], 
                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanPhaseTarget, 
                            RenderMaster.SubRenderLayer.Unregistered, 
                            Level.WorldRegion.NotLoaded));
                    return;
                }
                // Four legs' worth of ticks after the last point's leg, the dash begins. For the
                // 7-point template with effectTime 15, that is segment 11, reached at tick (11 +
                // 4) × 15 = 225.
                if (iSegment == this.llv2ZapTargets[this.iZapTargetTemplate].Count + 4)
                {
                    this.enCurrentAction = PhasemanAI.PhasemanAction.ExecutingZapZapZaaam;
                    // Only the non-client side starts the dash animation and aims the boss at
                    // point 0. Clients just switch state.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(
                            54, 
                            Animation.CancelOptions.IgnoreIfPlaying);
                        this.v2PhaseTarget = this.llv2ZapTargets[this.iZapTargetTemplate][0];
                        this.v2RandMoveDir = Vector2.Normalize(this.v2PhaseTarget - this.xOwner.xTransform.v2Pos);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one tick of a bullet volley. The Wave pattern sprays every third tick, and the
        /// Badoom pattern fires four or eight heavy shots at fixed ticks. The volley ends at tick
        /// 180.
        /// </summary>
        public void UpdateFiringNormalBullets()
        {
            if (!this.bReadyToFire)
            {
                this.iCounter = 0;
                return;
            }
            // At 180 the boss returns to Chillin for 80 ticks and, if animation 30 or above is
            // active, plays animation 40 plus its facing.
            if (this.iCounter >= 180)
            {
                this.enCurrentAction = PhasemanAI.PhasemanAction.Chillin;
                this.iNextHardUpdate = 80;
                if (this.xOwner.xRenderComponent.iActiveAnimation >= 30)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(
                        (ushort)(40 + this.xOwner.byAnimationDirection), 
                        Animation.CancelOptions.IgnoreIfPlaying);
                    return;
                }
            }
            else
            {
                // Wave fires on ticks that are multiples of 3. At most 60 such ticks fall below
                // 180, and Hard fires two per tick, so a volley uses at most the 120 IDs reserved
                // in OnUpdate.
                if (this.enPattern == PhasemanAI.BulletMosOfDos.Wave && this.iCounter % 3 == 0)
                {
                    Vector2 v2MyDirection =
                        Utility.AnimationDirectionToVector2(this.xOwner.byAnimationDirection);
                    float fDegree = Utility.Vector2ToRadians(v2MyDirection);
                    this.xOwner.xRenderComponent.SwitchAnimation(
                        (ushort)(36 + this.xOwner.byAnimationDirection), 
                        Animation.CancelOptions.IgnoreIfPlaying);
                    // The sweep repeats every 120 ticks. In the first 60 ticks the angle climbs
                    // from facing minus π to facing. In the next 60 it falls from facing back to
                    // facing minus π. At iStep 30, both halves aim at facing minus π/2.
                    int iWhichPath = this.iCounter % 120;
                    int iStep = this.iCounter % 60;
                    if (iWhichPath < 60)
                    {
                        // Sent with bSendToClients false, so each bullet takes the next wave ID
                        // and the client spawns the same bullets itself.
                        this.FireGenericBullet(
                            Utility.RadiansToVector2(
                                fDegree - 3.1415927f + 3.1415927f * (iStep / 60f)), 
                            4f, 
                            1f, 
                            200, 
                            false);
                    }
                    else
                    {
                        this.FireGenericBullet(
                            Utility.RadiansToVector2(
                                fDegree - 3.1415927f * (iStep / 60f)), 
                            4f, 
                            1f, 
                            200, 
                            false);
                    }
                    // Hard adds a second bullet on the mirrored sweep, offset by π/120 (about 1.5
                    // degrees), so the two streams cross instead of overlapping.
                    if (this.enCurrentAction == PhasemanAI.PhasemanAction.FiringNormalBullets_Hard)
                    {
                        if (iWhichPath < 60)
                        {
                            this.FireGenericBullet(
                                Utility.RadiansToVector2(
                                    fDegree - 3.1415927f * (iStep / 60f) - 
                                    0.02617994f), 
                                4f, 
                                1f, 
                                200, 
                                false);
                            return;
                        }
                        this.FireGenericBullet(
                            Utility.RadiansToVector2(
                                fDegree - 3.1415927f + 3.1415927f * (iStep / 60f) + 
                                0.02617994f), 
                            4f, 
                            1f, 
                            200, 
                            false);
                        return;
                    }
                }
                else if (this.enPattern == PhasemanAI.BulletMosOfDos.Badoom)
                {
                    Vector2 v2MyDirection2 =
                        Utility.AnimationDirectionToVector2(this.xOwner.byAnimationDirection);
                    float fDegree2 = Utility.Vector2ToRadians(v2MyDirection2);
                    // Badoom fires heavy shots at ticks 20, 50, 80 and 110, at facing minus π plus
                    // π/5, 2π/5, 3π/5 and 4π/5, so the fan steps across half a circle.
                    if (this.iCounter == 20)
                    {
                        this.FireMegaBullet(
                            Utility.RadiansToVector2(
                                fDegree2 - 3.1415927f + 0.62831855f), 
                            2f, 
                            0.98f, 
                            120);
                        // Each shot restarts animation 44 plus the facing, even if it is already
                        // playing.
                        this.xOwner.xRenderComponent.SwitchAnimation(
                            (ushort)(44 + this.xOwner.byAnimationDirection), 
                            Animation.CancelOptions.RestartIfPlaying);
                    }
                    if (this.iCounter == 50)
                    {
                        this.FireMegaBullet(
                            Utility.RadiansToVector2(
                                fDegree2 - 3.1415927f + 1.2566371f), 
                            2f, 
                            0.98f, 
                            120);
                        this.xOwner.xRenderComponent.SwitchAnimation(
                            (ushort)(44 + this.xOwner.byAnimationDirection), 
                            Animation.CancelOptions.RestartIfPlaying);
                    }
                    if (this.iCounter == 80)
                    {
                        this.FireMegaBullet(
                            Utility.RadiansToVector2(
                                fDegree2 - 3.1415927f + 1.8849558f), 
                            2f, 
                            0.98f, 
                            120);
                        this.xOwner.xRenderComponent.SwitchAnimation(
                            (ushort)(44 + this.xOwner.byAnimationDirection), 
                            Animation.CancelOptions.RestartIfPlaying);
                    }
                    if (this.iCounter == 110)
                    {
                        this.FireMegaBullet(
                            Utility.RadiansToVector2(
                                fDegree2 - 3.1415927f + 2.5132742f), 
                            2f, 
                            0.98f, 
                            120);
                        this.xOwner.xRenderComponent.SwitchAnimation(
                            (ushort)(44 + this.xOwner.byAnimationDirection), 
                            Animation.CancelOptions.RestartIfPlaying);
                    }
                    // Above base difficulty 0, four more shots at ticks 35, 65, 95 and 125 walk
                    // the same angles in reverse, from 4π/5 back to π/5.
                    if (GameSessionData.iBaseDifficulty > 0)
                    {
                        if (this.iCounter == 35)
                        {
                            this.FireMegaBullet(
                                Utility.RadiansToVector2(
                                    fDegree2 - 3.1415927f + 2.5132742f), 
                                2f, 
                                0.98f, 
                                120);
                            this.xOwner.xRenderComponent.SwitchAnimation(
                                (ushort)(44 + this.xOwner.byAnimationDirection), 
                                Animation.CancelOptions.RestartIfPlaying);
                        }
                        if (this.iCounter == 65)
                        {
                            this.FireMegaBullet(
                                Utility.RadiansToVector2(
                                    fDegree2 - 3.1415927f + 1.8849558f), 
                                2f, 
                                0.98f, 
                                120);
                            this.xOwner.xRenderComponent.SwitchAnimation(
                                (ushort)(44 + this.xOwner.byAnimationDirection), 
                                Animation.CancelOptions.RestartIfPlaying);
                        }
                        if (this.iCounter == 95)
                        {
                            this.FireMegaBullet(
                                Utility.RadiansToVector2(
                                    fDegree2 - 3.1415927f + 1.2566371f), 
                                2f, 
                                0.98f, 
                                120);
                            this.xOwner.xRenderComponent.SwitchAnimation(
                                (ushort)(44 + this.xOwner.byAnimationDirection), 
                                Animation.CancelOptions.RestartIfPlaying);
                        }
                        if (this.iCounter == 125)
                        {
                            this.FireMegaBullet(
                                Utility.RadiansToVector2(
                                    fDegree2 - 3.1415927f + 0.62831855f), 
                                2f, 
                                0.98f, 
                                120);
                            this.xOwner.xRenderComponent.SwitchAnimation(
                                (ushort)(44 + this.xOwner.byAnimationDirection), 
                                Animation.CancelOptions.RestartIfPlaying);
                        }
                    }
                    // At tick 150 the boss switches to animation 40 plus its facing, while the
                    // volley itself runs until tick 180.
                    if (this.iCounter == 150)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(
                            (ushort)(40 + this.xOwner.byAnimationDirection), 
                            Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
            }
        }

        /// <summary>
        /// Client tick. It sends the pending state request once, then waits for instruction 1 to
        /// activate the boss before doing anything else.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (this.bSendClientQuery)
            {
                this.bSendClientQuery = false;
                this.SendServerRequest(0);
            }
            if (!this.bActive)
            {
                return;
            }
            if (!this.bInited)
            {
                this.bInited = true;
                // Entering battle is skipped in the RogueLike_NewArcadia zone; this matches the
                // server-side init in OnUpdate.
                if (Program.game.xLevelMaster.xCurrentLevel.enZone != 
                    Level.ZoneEnum.RogueLike_NewArcadia)
                {
                    (this.xOwner as Boss).EnterBattle();
                }
            }
            // The counter advances before the update, as it does on the server, so both sides
            // compute the same segments and volley ticks.
            if (this.enCurrentAction == PhasemanAI.PhasemanAction.PreparingZapZapZaaam)
            {
                this.iCounter++;
                this.ZapZapZaamPrepareUpdate();
            }
            if (this.enCurrentAction == PhasemanAI.PhasemanAction.FiringNormalBullets || 
                this.enCurrentAction == PhasemanAI.PhasemanAction.FiringNormalBullets_Hard)
            {
                this.iCounter++;
                this.UpdateFiringNormalBullets();
            }
        }

        /// <summary>
        /// Server or offline tick. It runs the death fade, the init, movement, the timers, and one
        /// state handler chosen by enCurrentAction.
        /// </summary>
        public override void OnUpdate()
        {
            if (!this.bActive)
            {
                return;
            }
            // The death fade runs before the dying check below, so it keeps going after
            // OnDeathOverride sets bDying. An explosion spawns every 10 ticks.
            if (this.enCurrentAction == PhasemanAI.PhasemanAction.ExplodingDeath)
            {
                this.iCounter++;
                if (this.iCounter % 10 == 0)
                {
                    Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(
                            this.xOwner.xTransform.v2Pos + this.xOwner.xEnemyDescription.RandomPositionOnSize(CAS.RandomInVisual), 
                            SortedAnimated.SortedAnimatedEffects.ExplosionGreen, 
                            RenderMaster.SubRenderLayer.Unregistered, 
                            Level.WorldRegion.NotLoaded));
                }
                // Alpha follows 1 - iCounter / 60; the owner is destroyed at exactly 60.
                this.xOwner.xRenderComponent.fAlpha = 1f - this.iCounter / 60f;
                // Destroyed on exactly tick 60. Since iCounter was reset to 0 on death and rises
                // by one per tick, it does reach 60.
                if (this.iCounter == 60)
                {
                    this.xOwner.bToBeDestroyed = true;
                }
            }
            // Any other state work stops once the boss is dying or marked for destruction.
            if (this.xOwner.bToBeDestroyed || this.bDying)
            {
                return;
            }
            Random rand = Program.GetTheGame().randomInLogic;
            if (!this.bInited)
            {
                // First active tick: the boss becomes targetable and acts at once, because
                // iNextHardUpdate is 0.
                this.xOwner.xBaseStats.bUntargetable = false;
                this.iNextHardUpdate = 0;
                this.bInited = true;
                if (Program.game.xLevelMaster.xCurrentLevel.enZone != 
                    Level.ZoneEnum.RogueLike_NewArcadia)
                {
                    (this.xOwner as Boss).EnterBattle();
                }
            }
            // Movement is a straight step of fMovementSpeed along v2RandMoveDir on every tick the
            // current animation allows it. Phasing and the zap dash both depend on this.
            if (this.v2RandMoveDir != Vector2.Zero && 
                this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                this.xOwner.xTransform.v2Pos += this.xOwner.xBaseStats.fMovementSpeed * this.v2RandMoveDir;
            }
            this.iCounter++;
            // Counts down on every tick in every state. Chillin and Stunned act only once it
            // reaches 0 or below.
            this.iNextHardUpdate--;
            if (this.enCurrentAction == PhasemanAI.PhasemanAction.Chillin)
            {
                if (this.iNextHardUpdate <= 0)
                {
                    // Chillin alternates between firing from the current stop and phasing to the
                    // next one. bHasFiredThisRound picks which. The dojo version never phases and
                    // fires again on each expiry.
                    if (this.bHasFiredThisRound && !this.bDojoVersion)
                    {
                        // Stops cycle centre (Zero), then top (0,-1), then left (-1,0), then right
                        // (1,0), then back to centre. Each arm sets the next stop's target, which
                        // moves in the EvergrindArena01 zone, and plays animation 4, 7, 5 or 7.
                        if (this.v2TacticalPosition == Vector2.Zero)
                        {
                            this.enCurrentAction = PhasemanAI.PhasemanAction.Phasing;
                            this.xOwner.xRenderComponent.SwitchAnimation(
                                4, 
                                Animation.CancelOptions.UseAnimationDefault);
                            this.v2PhaseTarget = new Vector2(1014f, 248f);
                            if (CAS.CurrentZone == Level.ZoneEnum.EvergrindArena01)
                            {
                                this.v2PhaseTarget = new Vector2(517f, 253f);
                            }
                            this.v2TacticalPosition = this.v2RandMoveDir = new Vector2(0f, -1f);
                        }
                        else if (this.v2TacticalPosition == new Vector2(0f, -1f))
                        {
                            this.enCurrentAction = PhasemanAI.PhasemanAction.Phasing;
                            this.xOwner.xRenderComponent.SwitchAnimation(
                                7, 
                                Animation.CancelOptions.UseAnimationDefault);
                            this.v2PhaseTarget = new Vector2(833f, 354f);
                            if (CAS.CurrentZone == Level.ZoneEnum.EvergrindArena01)
                            {
                                this.v2PhaseTarget = new Vector2(233f, 430f);
                            }
                            this.v2TacticalPosition = new Vector2(-1f, 0f);
                        }
                        else if (this.v2TacticalPosition == new Vector2(-1f, 0f))
                        {
                            this.enCurrentAction = PhasemanAI.PhasemanAction.Phasing;
                            this.xOwner.xRenderComponent.SwitchAnimation(
                                5, 
                                Animation.CancelOptions.UseAnimationDefault);
                            this.v2PhaseTarget = new Vector2(1212f, 354f);
                            if (CAS.CurrentZone == Level.ZoneEnum.EvergrindArena01)
                            {
                                this.v2PhaseTarget = new Vector2(794f, 430f);
                            }
                            this.v2TacticalPosition = new Vector2(1f, 0f);
                        }
                        else if (this.v2TacticalPosition == new Vector2(1f, 0f))
                        {
                            this.enCurrentAction = PhasemanAI.PhasemanAction.Phasing;
                            this.xOwner.xRenderComponent.SwitchAnimation(
                                7, 
                                Animation.CancelOptions.UseAnimationDefault);
                            this.v2PhaseTarget = new Vector2(1014f, 351f);
                            if (CAS.CurrentZone == Level.ZoneEnum.EvergrindArena01)
                            {
                                this.v2PhaseTarget = new Vector2(515f, 430f);
                            }
                            this.v2TacticalPosition = Vector2.Zero;
                        }
                        // The boss then walks toward the target each tick until Phasing sees it
                        // within 10 units.
                        this.v2RandMoveDir = Vector2.Normalize(this.v2PhaseTarget - this.xOwner.xTransform.v2Pos);
                    }
                    else
                    {
                        // Which attack fires depends on the stop. Top fires the stun shot, centre
                        // starts the zap, and left or right start a bullet volley.
                        this.bHasFiredThisRound = true;
                        if (this.v2TacticalPosition == new Vector2(0f, -1f))
                        {
                            this.enCurrentAction = PhasemanAI.PhasemanAction.FiringStunBullet;
                            this.xOwner.xRenderComponent.SwitchAnimation(
                                18, 
                                Animation.CancelOptions.IgnoreIfPlaying);
                            this.bReadyToFire = false;
                            this.bSpecialShotBlocked = false;
                        }
                        else if (this.v2TacticalPosition == Vector2.Zero)
                        {
                            this.enCurrentAction = PhasemanAI.PhasemanAction.PreparingZapZapZaaam;
                            this.bReadyToFire = false;
                            this.xOwner.xRenderComponent.SwitchAnimation(
                                50, 
                                Animation.CancelOptions.IgnoreIfPlaying);
                            this.iCounter = 0;
                            this.iZapTargetProgress = 0;
                            // The server picks the template at random and tells clients through
                            // instruction 0, so their previews match.
                            this.iZapTargetTemplate = Program.game.randomInLogic.Next(this.llv2ZapTargets.Count);
                            this.SendClientInstruction(0, iZapTargetTemplate);
                        }
                        else
                        {
                            byte byDirection = this.xOwner.byAnimationDirection;
                            // Reserves 120 consecutive spell IDs for wave bullets before the
                            // volley starts, and moves the shared pool past them.
                            this.iWavePatternIDStart = ISpellInstance.iIDPool;
                            ISpellInstance.iIDPool += 120;
                            this.bReadyToFire = false;
                            if (CAS.DifficultySetting > 0)
                            {
                                this.enCurrentAction = PhasemanAI.PhasemanAction.FiringNormalBullets_Hard;
                            }
                            else
                            {
                                this.enCurrentAction = PhasemanAI.PhasemanAction.FiringNormalBullets;
                            }
                            this.xOwner.xRenderComponent.SwitchAnimation(
                                (ushort)(32 + byDirection), 
                                Animation.CancelOptions.IgnoreIfPlaying);
                            this.iCounter = 0;
                            // The pattern flips on each volley. The field starts at Badoom, so the
                            // first volley is Wave. Only Wave volleys are announced with
                            // instruction 2, because Badoom's heavy shots are network-sent as they
                            // spawn.
                            if (this.enPattern == PhasemanAI.BulletMosOfDos.Badoom)
                            {
                                this.enPattern = PhasemanAI.BulletMosOfDos.Wave;
                                this.SendClientInstruction(2, iWavePatternIDStart);
                            }
                            else
                            {
                                this.enPattern = PhasemanAI.BulletMosOfDos.Badoom;
                            }
                        }
                    }
                }
            }
            else if (this.enCurrentAction == PhasemanAI.PhasemanAction.Phasing)
            {
                // Arrival means being within 10 units of the target. Faster movement could step
                // over that radius and never arrive.
                bool bPhaseFinished =
                    Vector2.Distance(this.xOwner.xTransform.v2Pos, this.v2PhaseTarget) < 10f;
                // During phase animations 8 to 11, a ghost image is left every 3 ticks and random
                // bullets are scattered every 2 ticks: one per tick, or four above base difficulty
                // 0.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11))
                {
                    if (this.iCounter % 3 == 0)
                    {
                        Program.GetTheGame()
                            ._EffectMaster_AddEffect(
                                new VFX_GenericGhostImage(
                                    this.xOwner.xTransform.v2Pos, 
                                    this.xOwner.xRenderComponent));
                    }
                    int iMultiplier = 1;
                    if (GameSessionData.iBaseDifficulty > 0)
                    {
                        iMultiplier = 4;
                    }
                    if (this.iCounter % 2 == 0)
                    {
                        for (int i = 0; i < iMultiplier; i++)
                        {
                            this.FireGenericBullet(Utility.RandomizeVector2Direction(rand), 2f, 1f, 120);
                        }
                    }
                }
                if (bPhaseFinished)
                {
                    // Snaps exactly onto the target and turns to the opposite facing with
                    // (direction + 2) % 4. Facing 1 becomes 3 and plays animation 15.
                    this.xOwner.xTransform.v2Pos = this.v2PhaseTarget;
                    byte angle = (byte)((this.xOwner.byAnimationDirection + 2) % 4);
                    this.xOwner.xRenderComponent.SwitchAnimation(
                        (ushort)(12 + angle), 
                        Animation.CancelOptions.UseAnimationDefault);
                    // The rest before the next attack is 160 ticks minus 20 per base difficulty
                    // step; step 2 gives 120.
                    this.iNextHardUpdate = 160 - GameSessionData.iBaseDifficulty * 20;
                    this.enCurrentAction = PhasemanAI.PhasemanAction.Chillin;
                    this.bHasFiredThisRound = false;
                }
            }
            else if (this.enCurrentAction == PhasemanAI.PhasemanAction.FiringStunBullet)
            {
                // Fades the stun-shot charge glow by 0.01 alpha per tick until it is gone or the
                // callback removes it.
                if (this.xChargeEffect != null && this.xChargeEffect.xRenderComponent.fAlpha > 0f)
                {
                    this.xChargeEffect.xRenderComponent.fAlpha -= 0.01f;
                }
                // The stun state ends once the animation is back in 0 to 3. The boss rests for 220
                // ticks, or for 100 if BulletShieldedNotPG flagged the shot as blocked.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 0, 3))
                {
                    this.enCurrentAction = PhasemanAI.PhasemanAction.Chillin;
                    this.iNextHardUpdate = 220;
                    if (this.bSpecialShotBlocked)
                    {
                        this.iNextHardUpdate = 100;
                    }
                }
            }
            else if (this.enCurrentAction == PhasemanAI.PhasemanAction.PreparingZapZapZaaam)
            {
                this.ZapZapZaamPrepareUpdate();
            }
            else if (this.enCurrentAction == PhasemanAI.PhasemanAction.ExecutingZapZapZaaam)
            {
                // The zap dash uses the same arrival test and phase-shift trail as Phasing.
                bool bPhaseFinished2 =
                    Vector2.Distance(this.xOwner.xTransform.v2Pos, this.v2PhaseTarget) < 10f;
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11))
                {
                    if (this.iCounter % 3 == 0)
                    {
                        Program.GetTheGame()
                            ._EffectMaster_AddEffect(
                                new VFX_GenericGhostImage(
                                    this.xOwner.xTransform.v2Pos, 
                                    this.xOwner.xRenderComponent));
                    }
                    int iMultiplier2 = 1;
                    if (GameSessionData.iBaseDifficulty > 0)
                    {
                        iMultiplier2 = 4;
                    }
                    if (this.iCounter % 2 == 0)
                    {
                        for (int j = 0; j < iMultiplier2; j++)
                        {
                            this.FireGenericBullet(Utility.RandomizeVector2Direction(rand), 2f, 1f, 120);
                        }
                    }
                }
                if (bPhaseFinished2)
                {
                    // Each arrival moves to the next point; after the last point, the target
                    // becomes the centre. For the 6-point template, arriving at point 5 makes
                    // progress 6, which aims at the centre. Arriving there makes progress 7, which
                    // is greater than 6, so the dash ends.
                    this.iZapTargetProgress++;
                    this.xOwner.xTransform.v2Pos = this.v2PhaseTarget;
                    if (this.iZapTargetProgress < this.llv2ZapTargets[this.iZapTargetTemplate].Count)
                    {
                        this.v2PhaseTarget = this.llv2ZapTargets[this.iZapTargetTemplate][this.iZapTargetProgress];
                    }
                    else
                    {
                        this.v2PhaseTarget = new Vector2(1014f, 351f);
                        if (CAS.CurrentZone == Level.ZoneEnum.EvergrindArena01)
                        {
                            this.v2PhaseTarget = new Vector2(515f, 430f);
                        }
                    }
                    if (this.iZapTargetProgress > this.llv2ZapTargets[this.iZapTargetTemplate].Count)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(
                            14, 
                            Animation.CancelOptions.UseAnimationDefault);
                        this.iNextHardUpdate = 160 - GameSessionData.iBaseDifficulty * 20;
                        this.enCurrentAction = PhasemanAI.PhasemanAction.Chillin;
                        // Marking the round as fired makes the next Chillin expiry phase to the
                        // top stop rather than attack again from the centre.
                        this.bHasFiredThisRound = true;
                    }
                    else
                    {
                        this.v2RandMoveDir = Vector2.Normalize(this.v2PhaseTarget - this.xOwner.xTransform.v2Pos);
                    }
                }
            }
            else if (this.enCurrentAction == PhasemanAI.PhasemanAction.FiringNormalBullets || 
                     this.enCurrentAction == PhasemanAI.PhasemanAction.FiringNormalBullets_Hard)
            {
                this.UpdateFiringNormalBullets();
            }
            else if (this.enCurrentAction == PhasemanAI.PhasemanAction.Stunned && this.iNextHardUpdate <= 0)
            {
                this.iNextHardUpdate = 60;
                this.xOwner.xRenderComponent.SwitchAnimation(
                    (ushort)(28 + this.xOwner.byAnimationDirection), 
                    Animation.CancelOptions.UseAnimationDefault);
                this.enCurrentAction = PhasemanAI.PhasemanAction.Chillin;
            }
            // Stores this tick's final position as v2ServerPos. This is skipped on the early
            // returns above.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// Marks the current stun shot as blocked, which shortens the rest after FiringStunBullet
        /// from 220 to 100 ticks. It also sets the countdown to 60.
        /// </summary>
        public void BulletShieldedNotPG()
        {
            this.iNextHardUpdate = 60;
            this.bSpecialShotBlocked = true;
        }

        /// <summary>
        /// Spawns the stun shot at owner plus (5, 14) with speed fVelocity and the given lifetime.
        /// It hits players and neutrals on the owner's movement layers and crushes every guard
        /// except a perfect one.
        /// </summary>
        public void FireYellowBullet(Vector2 v2Direction, float fVelocity, int iSurviveTime)
        {
            _EnemySpells_PhasemanSpecialProjectile newMessage =
                (_EnemySpells_PhasemanSpecialProjectile)
                Program.GetTheGame()._EntityMaster_AddSpellInstance(
                    SpellCodex.SpellTypes._EnemySpells_PhasemanSpecialProjectile, 
                    this.xOwner, 
                    this.xOwner.xTransform.v2Pos + new Vector2(5f, 14f), 
                    true, 
                    fVelocity,
                    iSurviveTime, 
                    v2Direction.X, 
                    v2Direction.Y);
            newMessage.bSendNetworkUpdates = false;
            newMessage.xSpellOwner = this.xOwner;
            newMessage.fVelocity = fVelocity;
            newMessage.v2Direction = v2Direction;
            ((SphereCollider)newMessage.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
            newMessage.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 
                this.xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            newMessage.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            newMessage.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            newMessage.xAttackPhasePlayer.xStats.fKnockBack = 20f;
            // Damage is the owner's ATK plus 40 plus twice the difficulty modifier. For example,
            // ATK 60 with modifier 3 gives 106.
            newMessage.xAttackPhasePlayer.xStats.iBaseDamage = 
                this.xOwner.xBaseStats.iATK + 40 + Program.game._Enemy_GetDifficultyModifier() * 2;
            newMessage.xAttackPhasePlayer.xStats.enShieldCrush = 
                AttackStats.ShieldCrush.AllButPerfectGuard;
            newMessage.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            newMessage.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            newMessage.iDestroyAt = iSurviveTime;
            // Adds the owner's virtual height to the projectile's own, so it travels at the boss's
            // drawn height.
            newMessage.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
            newMessage.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Spawns a small straight bullet. When bSendToClients is false, the bullet gets an
        /// explicit ID from iWavePatternIDStart, so a client running the same volley creates
        /// matching bullets.
        /// </summary>
        public void FireGenericBullet(
            Vector2 v2Direction, 
            float fVelocity, 
            float fAcceleration, 
            int iSurviveTime, 
            bool bSendToClients = true)
        {
            // The muzzle offset depends on facing: direction 0 is (-9, -49), 1 is (30, -21), 3 is
            // (-30, -21), and any other value keeps (5, 12). While Phasing, the offset is always
            // (0, -10).
            Vector2 v2Summon = new Vector2(5f, 12f);
            if (this.xOwner.byAnimationDirection == 0)
            {
                v2Summon = new Vector2(-9f, -49f);
            }
            else
            {
                if (this.xOwner.byAnimationDirection == 1)
                {
                    v2Summon = new Vector2(30f, -21f);
                }
                else
                {
                    if (this.xOwner.byAnimationDirection == 3)
                    {
                        v2Summon = new Vector2(-30f, -21f);
                    }
                }
            }
            if (this.enCurrentAction == PhasemanAI.PhasemanAction.Phasing)
            {
                v2Summon = new Vector2(0f, -10f);
            }
            _EnemySpells_GenericStraightBullet newMessage;
            if (bSendToClients)
            {
                newMessage =
                    (_EnemySpells_GenericStraightBullet)
                    Program.GetTheGame()
                        ._EntityMaster_AddSpellInstance(
                            SpellCodex.SpellTypes._EnemySpells_GenericStraightBullet, 
                            this.xOwner, 
                            this.xOwner.xTransform.v2Pos + v2Summon, 
                            bSendToClients, 
                            fVelocity, 
                            fAcceleration, 
                            v2Direction.X, 
                            v2Direction.Y,
                            iSurviveTime, 
                            1f);
            }
            else
            {
                Game1 theGame = Program.GetTheGame();
                // Takes the current ID and advances the counter. The ushort cast wraps 65535 to 0.
                ushort fFirstParam = this.iWavePatternIDStart;
                this.iWavePatternIDStart = (ushort)(fFirstParam + 1);
                newMessage =
                    (_EnemySpells_GenericStraightBullet)
                    theGame._EntityMaster_AddSpellInstance(
                        fFirstParam, 
                        SpellCodex.SpellTypes._EnemySpells_GenericStraightBullet, 
                        this.xOwner, 
                        this.xOwner.xTransform.v2Pos + v2Summon, 
                        bSendToClients, 
                        new float[]
                            {
                                fVelocity, 
                                fAcceleration, 
                                v2Direction.X, 
                                v2Direction.Y
                            });
            }
            // Bullets created on a client are advanced to make up for the network delay.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                newMessage.CompensateClientDelay();
            }
            // Bullets that are not sent over the network must update themselves on the client.
            newMessage.bRunRegularUpdateOnClient = !bSendToClients;
            newMessage.bSendNetworkUpdates = false;
            newMessage.bSendNetworkUpdates = false;
            newMessage.bHomeInOnReflect = true;
            newMessage.xSpellOwner = this.xOwner;
            newMessage.fVelocity = fVelocity;
            newMessage.v2Direction = v2Direction;
            ((SphereCollider)newMessage.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
            newMessage.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 
                this.xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            newMessage.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            newMessage.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            newMessage.xAttackPhasePlayer.xStats.fKnockBack = 20f;
            // Damage follows the same formula as the stun shot: ATK plus 40 plus twice the
            // modifier.
            newMessage.xAttackPhasePlayer.xStats.iBaseDamage = 
                this.xOwner.xBaseStats.iATK + 40 + Program.game._Enemy_GetDifficultyModifier() * 2;
            newMessage.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            newMessage.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            newMessage.iDestroyAt = iSurviveTime;
            newMessage.fAcceleration = fAcceleration;
            // The bullet only activates inside the battlefield area grown by 100 on each side.
            newMessage.recOnlyActivateWithin = this.recActivateBulletsInside;
            newMessage.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
            newMessage.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Spawns a heavy shot that is always sent to clients. It uses the same facing offsets as
        /// FireGenericBullet, but a zero offset while Phasing.
        /// </summary>
        public void FireMegaBullet(Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
        {
            Vector2 v2Summon = new Vector2(5f, 12f);
            if (this.xOwner.byAnimationDirection == 0)
            {
                v2Summon = new Vector2(-9f, -49f);
            }
            else
            {
                if (this.xOwner.byAnimationDirection == 1)
                {
                    v2Summon = new Vector2(30f, -21f);
                }
                else
                {
                    if (this.xOwner.byAnimationDirection == 3)
                    {
                        v2Summon = new Vector2(-30f, -21f);
                    }
                }
            }
            if (this.enCurrentAction == PhasemanAI.PhasemanAction.Phasing)
            {
                v2Summon = Vector2.Zero;
            }
            _EnemySpells_PhasemanMegabullet newMessage =
                (_EnemySpells_PhasemanMegabullet)
                Program.GetTheGame()
                    ._EntityMaster_AddSpellInstance(
                        SpellCodex.SpellTypes._EnemySpells_PhasemanMegabullet, 
                        this.xOwner, 
                        this.xOwner.xTransform.v2Pos + v2Summon, 
                        true, 
                        fVelocity, 
                        fAcceleration,
                        iSurviveTime, 
                        1f, 
                        v2Direction.X, 
                        v2Direction.Y);
            newMessage.bSendNetworkUpdates = false;
            newMessage.xSpellOwner = this.xOwner;
            newMessage.fVelocity = fVelocity;
            newMessage.v2Direction = v2Direction;
            ((SphereCollider)newMessage.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
            newMessage.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 
                this.xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            newMessage.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            newMessage.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            // Knockback is 50, and damage is twice ATK plus 150 plus 8 per modifier step; ATK 60
            // with modifier 3 gives 294. It crushes every guard, perfect guard included.
            newMessage.xAttackPhasePlayer.xStats.fKnockBack = 50f;
            newMessage.xAttackPhasePlayer.xStats.iBaseDamage = 
                this.xOwner.xBaseStats.iATK * 2 + 150 + Program.game._Enemy_GetDifficultyModifier() * 8;
            newMessage.xAttackPhasePlayer.xStats.enShieldCrush = 
                AttackStats.ShieldCrush.AllIncludingPerfectGuard;
            newMessage.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            newMessage.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            newMessage.iDestroyAt = iSurviveTime;
            newMessage.fAcceleration = fAcceleration;
            newMessage.recOnlyActivateWithin = this.recActivateBulletsInside;
            newMessage.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
            newMessage.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        public float fAggroDistance = 250f;

        private float fMinAttackDistance = 35f;

        /// <summary>
        /// Shared tick counter. Each state that uses it resets it on entry: the zap preview,
        /// volleys and the death fade.
        /// </summary>
        private int iCounter;

        /// <summary>
        /// Countdown lowered once per OnUpdate tick. Chillin and Stunned act only when it is 0 or
        /// below.
        /// </summary>
        private int iNextHardUpdate;

        /// <summary>
        /// Set on the first active tick on either side, so that EnterBattle runs only once.
        /// </summary>
        private bool bInited;

        /// <summary>
        /// Direction of travel applied each tick while the animation allows movement. Zero means
        /// the boss stands still.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;

        private byte byEngageDir = 4;

        /// <summary>
        /// Armed by animation opcode 3. It is cleared whenever a shot or volley is queued.
        /// </summary>
        private bool bReadyToFire;

        private bool bGonnaDie;

        /// <summary>
        /// Set on death. It stops every state except the ExplodingDeath fade.
        /// </summary>
        private bool bDying;

        /// <summary>
        /// The zap templates, indexed by iZapTargetTemplate. AdjustZapZapTargets shifts them in
        /// place.
        /// </summary>
        public List<List<Vector2>> llv2ZapTargets = new List<List<Vector2>>();

        /// <summary>
        /// Index of the point the dash is heading to. Once it reaches Count, the dash heads to the
        /// centre; once it exceeds Count, the dash ends.
        /// </summary>
        public int iZapTargetProgress;

        /// <summary>
        /// Chosen on the server with randomInLogic and sent to clients in instruction 0.
        /// </summary>
        public int iZapTargetTemplate;

        /// <summary>
        /// False means Chillin attacks next; true means it phases to the next stop. Phasing clears
        /// it on arrival.
        /// </summary>
        public bool bHasFiredThisRound;

        /// <summary>
        /// Filled in the constructor as recBattleField grown by 100 on every side. Generic bullets
        /// and heavy shots activate only inside it.
        /// </summary>
        public Rectangle recActivateBulletsInside = Rectangle.Empty;

        public Rectangle recBattleField = new Rectangle(831, 225, 388, 228);

        /// <summary>
        /// Set by BulletShieldedNotPG. It is cleared when a new stun shot starts.
        /// </summary>
        private bool bSpecialShotBlocked;

        /// <summary>
        /// The pattern of the last volley. OnUpdate flips it before each new volley.
        /// </summary>
        public PhasemanAI.BulletMosOfDos enPattern = PhasemanAI.BulletMosOfDos.Badoom;

        /// <summary>
        /// Chooses the exploding fade on death instead of leaving the body in the death animation.
        /// </summary>
        public bool bDieQuickly;

        public PhasemanAI.PhasemanAction enCurrentAction = PhasemanAI.PhasemanAction.Chillin;

        public PhasemanAI.Position enCurrentPosition = PhasemanAI.Position.Top;

        /// <summary>
        /// The stop the boss is at: Zero is the centre, (0,-1) the top, (-1,0) the left and (1,0)
        /// the right. It starts at the top, so the first attack is the stun shot.
        /// </summary>
        public Vector2 v2TacticalPosition = new Vector2(0f, -1f);

        /// <summary>
        /// Where the current phase or dash ends. Arrival is within 10 units.
        /// </summary>
        public Vector2 v2PhaseTarget = Vector2.Zero;

        /// <summary>
        /// Next explicit ID for wave bullets. The server gets it from the shared pool and clients
        /// get it from instruction 2.
        /// </summary>
        private ushort iWavePatternIDStart;

        /// <summary>
        /// The one phase-shift sound currently playing. It is always stopped before being replaced.
        /// </summary>
        private SoundSystem.CueWrapper xDuringPhaseShift;

        public StaticRenderComponent xTracerRC;

        /// <summary>
        /// Charge glow of the stun shot, held so that death or firing can destroy it.
        /// </summary>
        public SortedAnimated xChargeEffect;

        /// <summary>
        /// When set, the next client tick asks the server for a state snapshot and clears the flag.
        /// </summary>
        public bool bSendClientQuery;

        /// <summary>
        /// Boss states. Each OnUpdate tick runs exactly one handler chosen from these, apart from
        /// the death fade, which runs first.
        /// </summary>
        public enum PhasemanAction
        {
            Chillin,

            Phasing,

            PreparingZapZapZaaam,

            ExecutingZapZapZaaam,

            FiringNormalBullets,

            FiringNormalBullets_Hard,

            FiringStunBullet,

            Stunned,

            ExplodingDeath
        }

        public enum Position
        {
            Center,

            Top,

            Right,

            Bottom,

            Left,

            TopLeft,

            TopRight,

            BottomLeft,

            BottomRight
        }

        /// <summary>
        /// The two volley patterns, Wave and Badoom, handled in UpdateFiringNormalBullets.
        /// </summary>
        public enum BulletMosOfDos
        {
            Wave,

            Badoom
        }
    }
}
