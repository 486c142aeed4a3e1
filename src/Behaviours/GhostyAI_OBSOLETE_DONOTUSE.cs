/*
 * Drives a ghost enemy that hovers, circles the nearest player within aggro range, and strikes
 * from the side while invisible. OnUpdate holds the decision logic: every few frames it picks a
 * target, steers toward a point on a circle around it, and, once the circle timer runs out and the
 * ghost is level with the target, fades in and starts a side attack. After the attack it hovers,
 * then fades out again if it has made no offensive action for a while. Fade state is shared by
 * UpdateFade, FadeIn and FadeOut, and the public fade calls send numbered instructions that
 * InstructionsFromServer replays on clients. Animation callbacks with event values 0 to 3 reset
 * the decision timer, start the attack, and pause or restore network syncing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class GhostyAI_OBSOLETE_DONOTUSE : EnemyBehaviour
    {
        /// <summary>
        /// Frame count, raised once per OnUpdate; compared with iLastOffensiveAction to decide when
        /// to fade out.
        /// </summary>
        int iCounter;
        /// <summary>
        /// Frames until the next targeting and movement decision in OnUpdate; animation event value
        /// 0 sets it to zero to force an early decision.
        /// </summary>
        int iNextHardUpdate;

        /// <summary>
        /// Angle in radians around the locked target; set from the direction to the target on each
        /// new lock, then advanced by 0.15 per circling decision.
        /// </summary>
        public float fCurrentRotation;
        /// <summary>
        /// Largest distance to the locked target at which an attack may start; raised to 1000 in
        /// RogueLike mode and by MakeAgressive.
        /// </summary>
        public float fFurthestAllowedDistance = 200f;
        /// <summary>
        /// Only targets strictly closer than this are considered for locking on.
        /// </summary>
        public float fAggroDistance = 200f;

        /// <summary>
        /// No attack starts when the target is closer than this.
        /// </summary>
        private float fMinAttackDistance = 20f;
        /// <summary>
        /// +1 or -1, chosen at random on each new lock; sets the sign of the circling step.
        /// </summary>
        private int fRotDir = 1;
        private bool bInited;
        public int iCurrentAggroJumps;
        public int iMaxAggroJumps = 5;

        /// <summary>
        /// Point on the circle around the target that the ghost steers toward.
        /// </summary>
        private Vector2 v2TargetPos = Vector2.Zero;
        /// <summary>
        /// Circle radius: 62 normally, 120 during the hover after an attack, and back to 62 when
        /// that hover ends.
        /// </summary>
        private float fTargetDistance = 62f;
        /// <summary>
        /// Direction added to the position every OnUpdate, scaled by movement speed; zero keeps the
        /// ghost still.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// iCounter value when the last attack began; blocked attacks push it forward, which delays
        /// the next fade-out.
        /// </summary>
        public int iLastOffensiveAction;
        /// <summary>
        /// Random drift goal used while hovering, picked again every 40 frames.
        /// </summary>
        private Vector2 v2WantDirection;
        /// <summary>
        /// Becomes true when a fade-out reaches alpha 0 and false when a fade-in reaches 1; attacks
        /// can only begin while it is true.
        /// </summary>
        public bool bIsInvisible = true;

        /// <summary>
        /// Passive ghosts wander and toggle their fade, but never laugh, lock on or attack.
        /// </summary>
        public bool bPassive;

        private int iLaughCounter;
        /// <summary>
        /// Actor the current attack was aimed at; its side decides the recovery animation, and it
        /// is cleared afterwards.
        /// </summary>
        private WorldActor v2TargetAttacked;
        /// <summary>
        /// Fade level kept apart from the render alpha, because the render alpha is not written
        /// while the local player is in twilight mode.
        /// </summary>
        private float fTheoreticalAlpha;
        /// <summary>
        /// Frames spent in attack animations 8 to 11; after 24 frames a recovery animation is
        /// chosen.
        /// </summary>
        private int iTimeInAttack;

        /// <summary>
        /// Hover countdown set to 120 after an attack. While it is positive the move direction
        /// drifts. It keeps counting below zero, so it equals zero only once.
        /// </summary>
        private int iHoldYourHorses;
        /// <summary>
        /// Frames of circling left before an attack is allowed; counts down every OnUpdate.
        /// </summary>
        private int iWannaCircleBaby;

        public GhostyAI_OBSOLETE_DONOTUSE(SoG.Enemy xEnemy)
        {
            xOwner = xEnemy;
            bRunClientUpdate = true;
            // First laugh comes 120 to 419 frames after creation.
            iLaughCounter = Program.GetTheGame().randomInLogic.Next(300) + 120;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fFurthestAllowedDistance = 1000f;
            }
        }

        public override void MakeAgressive()
        {
            fFurthestAllowedDistance = 1000f;
        }

        /// <summary>
        /// Moves only while the animation ID is at most 7 and the rendered frame is between 1 and
        /// 5, by one step of movement speed.
        /// </summary>
        public void Move(Vector2 v2MoveDir)
        {
            if (xOwner.xRenderComponent.GetCurrentAnimation().iID > 7)
            {
                return;
            }

            int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

            if (Utility.IsWithinRange(iFrame, 1, 5))
            {
                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
            }
        }

        /// <summary>
        /// When the ghost's attack lands unshielded, it spawns an impact effect. When shielded, it
        /// plays recoil animation 12 or 13 by facing and delays its next fade-out by 30 frames, or
        /// by 120 with a perfect-guard deflection.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.GetTheGame().bEffectsOn)
                {
                    // add effect

                    IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(
                        new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    // Adds the ghost's height so the effect renders at the ghost's virtual height.
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                    // Sharing the transform makes the effect follow the actor that was hit, 10
                    // pixels above it.
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
                }
            }
            else
            {
                if (xOwner.byAnimationDirection == 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                }
                iLastOffensiveAction += 30;

                if (xBaseStats.PerfectGuardDeflectionActive)
                {
                    iLastOffensiveAction += 90;
                }
            }
        }

        /// <summary>
        /// Spawns six slime particles flying out from just above the ghost at random speeds of 0.5
        /// to 2.5. Randomness comes from the visual generator, so the logic generator's sequence is
        /// left alone.
        /// </summary>
        public void AddHitEffect()
        {
            if (!Program.GetTheGame().bEffectsOn) // no point generating particles if we can't see them :p
            {
                return;
            }

            Random rand = Program.GetTheGame().randomInVisual;

            Vector2 v2Center = xOwner.xTransform.v2Pos + new Vector2(0f, -3f);

            for (int iI = 0; iI < 6; ++iI)
            {
                Vector2 v2Dir = new Vector2(-1f + (float)rand.NextDouble() * 2f, -1f + (float)rand.NextDouble() * 2f);
                // Normalizing a zero vector in XNA gives NaN, so an exact zero is replaced by a
                // unit vector.
                if (v2Dir == Vector2.Zero)
                {
                    v2Dir = new Vector2(1f, 0f);
                }
                v2Dir.Normalize();

                float fRand = (float)rand.NextDouble();

                SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle,
                    v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), 35 + (int)(25f * fRand), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                
                ((AnimatedRenderComponent)xEffect.xRenderComponent).fAnimationTimeWarp = 0.7f + fRand * 0.6f;
            }
        }

        /// <summary>
        /// IDs 1 and 2 match the SendClientInstruction calls in FadeOut and FadeIn, and ID 3
        /// matches animation event value 3.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                AddHitEffect();
            }
            if (byInstructionID == 1)
            {
                FadeOut();
            }
            if (byInstructionID == 2)
            {
                FadeIn();
            }
            if (byInstructionID == 3)
            {
                // Undoes animation event value 2: animation sync resumes after 30 frames plus the
                // client delay, and position sync resumes at once.
                iRestoreAnimationSyncIn = 30 + CAS.ClientDelayInFrames;
                xOwner.bSyncNetworkPosition = true;
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // On the server, being hit marks the ghost as engaged.
                bEngaged = true;
            }
        }

        /// <summary>
        /// -1 while fading out, 1 while fading in, 0 when idle; only the sign is read.
        /// </summary>
        int iFadeCounter;
        int iRestoreAnimationSyncIn;

        /// <summary>
        /// Steps the fade level by 0.05 per call, so a full fade takes about 20 calls. The side
        /// effects for the end state are applied when the level passes 0 or 1.
        /// </summary>
        public void UpdateFade()
        {
            if (iFadeCounter < 0)
            {
                float fNewAlpha = fTheoreticalAlpha - 0.05f;

                if (fNewAlpha < 0f)
                {
                    iFadeCounter = 0;
                    fNewAlpha = 0f;
                    bIsInvisible = true;
                    // Invisible ghosts move at 1.5, three times the visible speed.
                    xOwner.xBaseStats.fMovementSpeed = 1.5f;
                }

                fTheoreticalAlpha = fNewAlpha;

                // In twilight mode the render alpha is left alone; OnTwilightShift restores it to
                // 1 on leaving twilight while the ghost is visible.
                if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
                {
                    xOwner.xRenderComponent.fAlpha = fTheoreticalAlpha;
                }
            }

            if (iFadeCounter > 0)
            {
                float fNewAlpha = fTheoreticalAlpha + 0.05f;

                if (fNewAlpha > 1f)
                {
                    iFadeCounter = 0;
                    fNewAlpha = 1f;
                    // Combat colliders, solid movement and targetability return only once the
                    // ghost is fully opaque, and it slows to 0.5.
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                    xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                    bIsInvisible = false;
                    xOwner.xBaseStats.bUntargetableForNonTwilight = false;
                    xOwner.xBaseStats.fMovementSpeed = 0.5f;
                }

                fTheoreticalAlpha = fNewAlpha;

                if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
                {
                    xOwner.xRenderComponent.fAlpha = fTheoreticalAlpha;
                }
            }
        }

        public void FadeOut()
        {
            _FadeOut();
            SendClientInstruction(1);
        }

        /// <summary>
        /// Unlike fade-in, fade-out removes combat collision and targetability at once, at the
        /// start of the fade.
        /// </summary>
        private void _FadeOut()
        {
            iFadeCounter = -1;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xBaseStats.bUntargetableForNonTwilight = true;
        }

        public void FadeIn()
        {
            _FadeIn();
            SendClientInstruction(2);
        }

        private void _FadeIn()
        {
            iFadeCounter = 1;
        }

        public override void OnTwilightShift(bool bIntoTwilight)
        {
            // if not invisible and in non twilight, then restore to full visibility
            if (!bIntoTwilight && !bIsInvisible)
            {
                xOwner.xRenderComponent.fAlpha = 1f;
            }
        }

        /// <summary>
        /// Event value 0 forces a decision, 1 starts the attack, 2 stops animation and position
        /// syncing, and 3 tells clients to restore them.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                iNextHardUpdate = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Direction plus 8 picks attack animations 8 to 11, the range both update methods
                // watch; for example, direction 1 gives animation 9.
                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, (ushort)(xOwner.byAnimationDirection + 8));

                xOwner.liNetwork_AnimationRestartSignals.Clear();

                // Resets the timer that decides when recovery animations start.
                this.iTimeInAttack = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                SendClientInstruction(3);
            }
        }

        public override void OnClientUpdate()
        {
            // Clients run the same fade steps, driven by instructions 1 and 2.
            UpdateFade();

            iLaughCounter--;
            // client side aggroing :P
            if (iLaughCounter <= 0 && !bPassive)
            {
                // Client laughs come every 120 to 419 frames, against 240 to 419 in OnUpdate.
                iLaughCounter = Program.GetTheGame().randomInLogic.Next(300) + 120;
                Program.GetTheGame().xSoundSystem.PlayCue("Ghost_Laugh", xOwner, false, false);
            }

            // Post-decrement: fires only on the frame the old value was 1. After that the counter
            // goes negative and stays inactive until instruction 3 sets it again.
            if (iRestoreAnimationSyncIn-- > 0 && iRestoreAnimationSyncIn == 0)
            {
                xOwner.bSyncAnimationWithServer = true;
            }

            // Without the target reference, the client picks recovery 14/15 or 12/13 by whether
            // animation movement is disabled, and facing direction 1 picks the first of each pair.
            if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11))
            {
                this.iTimeInAttack++;
                if (this.iTimeInAttack > 24)
                {
                    if (!xOwner.xRenderComponent.GetCurrentAnimation().bDisableAnimationMovement)
                    {
                        if (xOwner.byAnimationDirection == 1)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(15, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                    else
                    {
                        if (xOwner.byAnimationDirection == 1)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                }
            }
        }

        public override void OnUpdate()
        {
            if (xOwner.bToBeDestroyed)
            {
                return; // important for these things :x
            }

            iLaughCounter--;
            // client side aggroing :P
            if (iLaughCounter <= 0 && !bPassive)
            {
                // Server laughs come every 240 to 419 frames.
                iLaughCounter = Program.GetTheGame().randomInLogic.Next(180) + 240;
                Program.GetTheGame().xSoundSystem.PlayCue("Ghost_Laugh", xOwner, false, false);
            }

            if (!bInited)
            {
                // Random starting animation from 0 to 3, set once on the first update.
                xOwner.xRenderComponent.SwitchAnimation((byte)Program.GetTheGame().randomInLogic.Next(4), Animation.CancelOptions.UseAnimationDefault);
                bInited = true;
            }

            int iMaxLookbackWindow = 60;

            if (!bPassive && !bIsInvisible && iFadeCounter == 0)
            {
                // Fades out after max(200 - 40 × difficulty - 100 if elite, 60) frames without an
                // offensive action. For example, difficulty 2 and not elite gives 120; difficulty
                // 3 and elite gives -20, raised to 60.
                if ((iLastOffensiveAction + Math.Max((200 - CAS.DifficultySetting * 40 - (bIsElite ? 100 : 0)), iMaxLookbackWindow)) < iCounter)
                {
                    FadeOut();
                }
            }

            Random rand = Program.GetTheGame().randomInLogic;

            UpdateFade();

            // Movement is applied every frame, not just on decisions. While hovering, the
            // direction eases 3% per frame toward the drift goal.
            if (v2RandMoveDir != Vector2.Zero)
            {
                if (iHoldYourHorses > 0)
                {
                    // hover with some slight random movement
                    if (iHoldYourHorses % 40 == 0)
                    {
                        v2WantDirection = new Vector2((float)rand.NextDouble() * 2f - 1f, (float)rand.NextDouble() * 2f - 1f);
                        v2WantDirection.Normalize();
                    }
                    v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, v2WantDirection, 0.03f);
                }
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
            }

            // After 24 frames in an attack, the recovery animation depends on whether the target
            // lies on the side opposite the facing. The ghost then hovers for 120 frames at radius
            // 120.
            if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11))
            {
                this.iTimeInAttack++;
                if (this.iTimeInAttack > 24)
                {
                    if (xOwner.byAnimationDirection == 1)
                    {
                        if (v2TargetAttacked.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                    else
                    {
                        if (v2TargetAttacked.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(15, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                    v2TargetAttacked = null;
                    
                    // wait around a bit longer
                    iHoldYourHorses = 120;
                    fTargetDistance = 120f;
                }
            }

            iCounter++;
            iHoldYourHorses--;

            // Since iHoldYourHorses keeps falling below zero, the radius reset happens once per
            // hover.
            if (iHoldYourHorses == 0)
            {
                fTargetDistance = 62f;
            }

            iNextHardUpdate--;
            iWannaCircleBaby--;

            // Decisions are made only when the current animation allows movement to cancel it and
            // the timer has run out; 10 frames is the default gap.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable &&
                iNextHardUpdate <= 0)
            {
                iNextHardUpdate = 10;

                Game1 xGame = Program.GetTheGame();
                Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                float fClosestDistance = 50000f;

                WorldActor xClosestPlayer = null;

                // Picks the closest target strictly inside aggro range.
                List<WorldActor> liTargetList = xGame._Enemy_GetTargetList(this, true);

                foreach (WorldActor xPlayer in liTargetList)
                {
                    float fDist = Vector2.Distance(xPlayer.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                    if (fDist < fAggroDistance && fDist < fClosestDistance)
                    {
                        xClosestPlayer = xPlayer;
                        fClosestDistance = fDist;
                    }
                }

                // Losing every target drops the lock and clears the circle timer, so the next lock
                // rolls a fresh one.
                if (xClosestPlayer == null)
                {
                    xPlayerLockedOnto = null;
                    iWannaCircleBaby = 0;
                }

                // Passive ghosts pick a new random heading every 70 to 109 frames, and each
                // decision switches between fading in and fading out.
                if (bPassive)
                {
                    iNextHardUpdate = 70 + rand.Next(40);

                    v2RandMoveDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                    byte byTargetDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);

                    xOwner.xRenderComponent.SwitchAnimation(byTargetDir, Animation.CancelOptions.UseAnimationDefault);

                    // can fade in and out to simulate "passive phase"?

                    if (fTheoreticalAlpha == 0f)
                    {
                        FadeIn();
                    }
                    else
                    {
                        FadeOut();
                    }
                }
                else if (xClosestPlayer != null)
                {
                    if (xPlayerLockedOnto == null)
                    {
                        xPlayerLockedOnto = xClosestPlayer;

                        // The circle timer is only re-rolled once it has run out. A lost lock
                        // sets it to zero, so each new lock gets a random 60 to 289 frames of
                        // circling.
                        if (iWannaCircleBaby <= 0)
                        {
                            iWannaCircleBaby = 60 + rand.Next(230);
                        }

                        // A random circling direction is picked per lock.
                        fRotDir = 1;

                        if (rand.Next(2) == 0)
                        {
                            fRotDir = -1;
                        }

                        Vector2 vDir = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                        vDir.Normalize();

                        fCurrentRotation = (float)Math.Atan2(vDir.X, -vDir.Y);
                    }

                    bool bShouldAttack = false;

                    // no ambiguity here... clear target, do attack
                    // hacky way of doing it
                    float fActualDistance = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                    // An attack needs an expired circle timer, a distance between 20 and the
                    // allowed maximum, and invisibility. If the ghost is not also within 8 pixels
                    // vertically, the circling branch below overrides the stop and the zero timer
                    // set here.
                    if (iWannaCircleBaby <= 0 && fActualDistance <= fFurthestAllowedDistance &&
                        fActualDistance >= fMinAttackDistance && bIsInvisible)
                    {
                        // difference is so small its basically "aimed"
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.xTransform.v2Pos.Y) < 8f)
                        {
                            v2TargetAttacked = xPlayerLockedOnto;

                            // Target to the right plays animation 5, otherwise 7. The attack
                            // counts as an offensive action and the ghost fades in.
                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
                                iLastOffensiveAction = iCounter;
                                FadeIn();
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                                iLastOffensiveAction = iCounter;
                                FadeIn();
                            }
                            bShouldAttack = true;
                        }

                        v2RandMoveDir = Vector2.Zero;
                        iNextHardUpdate = 0;
                    }

                    // Each circling decision advances 0.15 radians and repeats every 5 frames, so
                    // a full circle takes about 42 decisions, or roughly 210 frames.
                    if (!bShouldAttack)
                    {
                        // circle the player
                        fCurrentRotation += fRotDir * 0.15f;

                        iNextHardUpdate = 5;

                        // determine direction
                        Vector2 vDir = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                        vDir.Normalize();

                        byte byTargetDir = Utility.ConvertV2DirectionToClosestAnimationDirection(vDir);

                        xOwner.xRenderComponent.SwitchAnimation(byTargetDir, Animation.CancelOptions.UseAnimationDefault);

                        float fPx = (float)Math.Cos(fCurrentRotation);
                        float fPy = (float)Math.Sin(fCurrentRotation);

                        // Steering goal sits fTargetDistance from the target at the current angle;
                        // the ghost moves toward that point, not straight at the target.
                        v2TargetPos = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(fPx * fTargetDistance, fPy * fTargetDistance);

                        v2RandMoveDir = v2TargetPos - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();
                    }
                }
                else if (!recBounds.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
                {
                    iNextHardUpdate = 70 + rand.Next(40);

                    v2RandMoveDir = new Vector2(recBounds.Center.X, recBounds.Center.Y) - xOwner.xTransform.v2Pos;
                    v2RandMoveDir.Normalize();
                    byte byTargetDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);

                    xOwner.xRenderComponent.SwitchAnimation(byTargetDir, Animation.CancelOptions.UseAnimationDefault);
                }
                else if (rand.Next(20) == 1)
                {
                    iNextHardUpdate = 45;

                    v2RandMoveDir = new Vector2(-1f + (float)rand.NextDouble() * 2f, -1f + (float)rand.NextDouble() * 2f);
                    v2RandMoveDir.Normalize();
                    byte byTargetDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);

                    xOwner.xRenderComponent.SwitchAnimation(byTargetDir, Animation.CancelOptions.UseAnimationDefault);
                }
                else if (rand.Next(10) != 1)
                {
                    iNextHardUpdate = 10;

                    v2RandMoveDir = Vector2.Zero;
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, Animation.CancelOptions.UseAnimationDefault);
                }
            }
            // Server position is copied from the local position at the end of every update.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}
