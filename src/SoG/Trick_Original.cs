/*
 * Drives one of two linked enemies that circle a player, take up sides around them and attack from
 * aligned positions, including a pull that can swallow a player and later drop them back out
 * through a travelling effect. OnUpdate is the per-update entry point. It advances any drop
 * effect, matches its orbit direction to the partner's and applies movement, then runs the branch
 * for enCurrentAction, with the targeting and positioning pass throttled by iNextHardUpdate. The
 * two instances read and write each other's fields through xTreat, including side choice, lead
 * role, attack timers and locked target, so Init must link them before activation. Animation
 * callbacks, hits, player removal and death feed back into the same state fields and counters.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

using SoG;

namespace Behaviours
{
        /// <summary>
        /// Every timed value here counts OnUpdate calls, because the counters move by one on each
        /// active update.
        /// </summary>
        public class Trick_Original : EnemyBehaviour
        {
            /// <summary>
            /// WaitTo0 parks the enemy until iCounter, usually set to -60, climbs back to 0, and
            /// then hands over to WaitingForlead. Sucking, Swallowing and Swallowed are timed by
            /// iCounter from 0. The other states are only handled inside the throttled positioning
            /// pass.
            /// </summary>
            public enum CurrentAction { WaitingForlead, Sumthin, SurroundingAsFollow, SurroundingAsLead, Sucking, Swallowing, Swallowed, WaitTo0 };
            /// <summary>
            /// Holds the effect spawned after a swallow and the fixed step it moves by on each
            /// update until it reaches the drop line.
            /// </summary>
            public class Bullet
            {
                public SortedAnimated xEffect;
                public Vector2 v2TravelDir = Vector2.Zero;
                public Bullet(SortedAnimated xEffect, Vector2 v2TravelDir) { this.xEffect = xEffect; this.v2TravelDir = v2TravelDir; }
            }
            /// <summary>
            /// General timer, incremented once per update and reset to 0 or -60 by state changes.
            /// The Swallowing and Swallowed timings and the spacing of orbit flips all read it.
            /// </summary>
            private int iCounter = 0;
            /// <summary>
            /// Players farther away than this are ignored when a target is chosen.
            /// </summary>
            private float fAggroDistance = 800.0f;
            /// <summary>
            /// Together with fMinAttackDistance this bounds the 5 to 50 unit band in which
            /// engaging, the alignment checks and attacks are allowed.
            /// </summary>
            private float fFurthestAllowedDistance = 50f;
            private float fMinAttackDistance = 5.0f;
            /// <summary>
            /// Radius of the orbit point used while waiting for the lead.
            /// </summary>
            private float fTargetDistance = 40.0f;
            /// <summary>
            /// Sign applied to the orbit step, either +1 or -1. A follower copies or negates the
            /// partner's value on each update.
            /// </summary>
            private int fRotDir = 1;
            /// <summary>
            /// Read once on the first active update. It widens the Sumthin roll range by 3 per
            /// player.
            /// </summary>
            private int iNumberOfPlayers = 1;
            /// <summary>
            /// Updates left before the next targeting and positioning pass. Setting it to 0 makes
            /// the pass run on the next update, because the decrement takes it to -1.
            /// </summary>
            private int iNextHardUpdate = 0;
            private bool bInited = false;
            /// <summary>
            /// Starts at 1000, above the 240 cooldown, so the timer does not hold back the first
            /// attack. The partner also reads it for its own gates.
            /// </summary>
            public int iTimeSinceLastAttack = 1000;
            /// <summary>
            /// Value of iCounter at the last random orbit flip.
            /// </summary>
            private int iLastDirectionChange = 0;

            /// <summary>
            /// While this is positive a Sumthin state can be rolled. It counts down on every
            /// update.
            /// </summary>
            private int iWannaCircleBaby = 0;
            /// <summary>
            /// Orbit angle in radians. Each pass recomputes it from the direction to the player,
            /// and it is nudged in steps of 0.02.
            /// </summary>
            private float fCurrentRotation = 0f;

            /// <summary>
            /// Point the enemy steers toward in its current state.
            /// </summary>
            private Vector2 v2TargetPos = Vector2.Zero;
            /// <summary>
            /// Unit direction applied on every update, scaled by movement speed. Zero means
            /// standing still.
            /// </summary>
            private Vector2 v2RandMoveDir = Vector2.Zero;

            /// <summary>
            /// Side 0 to 3 around the player that this enemy has taken. The value 4 means no side
            /// is chosen, and followers wait for the lead's value to differ from it.
            /// </summary>
            public byte byChosenDirection = 4;
            /// <summary>
            /// Cooldown in updates. TryAttack also needs the partner's timer to be past half of
            /// this.
            /// </summary>
            public int iTimeBetweenAttacks = 240;
            /// <summary>
            /// Starting in WaitTo0 with iCounter at 0 moves the enemy to WaitingForlead on the
            /// first update, since iCounter is incremented to 1 before the check.
            /// </summary>
            public CurrentAction enCurrentAction = CurrentAction.WaitTo0;
            /// <summary>
            /// Player currently held. Swallow sets it and the landing of the drop effect clears it.
            /// The partner skips this player when choosing a target.
            /// </summary>
            public PlayerView xSwallowedPlayer = null;
            /// <summary>
            /// Copy of the held player's render component, shrunk and faded during Swallowing and
            /// then unregistered.
            /// </summary>
            private SnatchRenderComponent xSwallowPlayerRC = null;
            public int iShieldKnockLol = 0;
            public int iDowned = 0;
            /// <summary>
            /// Partner's behaviour. OnUpdate dereferences it on every active update.
            /// </summary>
            public Trick_Original xTreat = null;
            /// <summary>
            /// A role swap in SurroundingAsFollow sets this flag on the follower and clears it on
            /// the partner.
            /// </summary>
            public bool bIsLead = false;
            /// <summary>
            /// Offset of 1 to 3 added to the lead's side, so a follower takes a side other than the
            /// lead's.
            /// </summary>
            public byte byRandomFollowAdd = 0;
            /// <summary>
            /// Once set, a follower keeps aiming for the point mirrored from the lead through the
            /// player.
            /// </summary>
            public bool bGetToOtherSide = false;
            public Bullet xBullet = null;

            /// <summary>
            /// The behaviour starts inactive, so until something activates it OnUpdate only copies
            /// the position into v2ServerPos.
            /// </summary>
            public Trick_Original(Enemy xEnemy)
            {
                xOwner = xEnemy;
                bActive = false;
            }

            /// <summary>
            /// Links this enemy to its partner. The partner enemy's behaviour must be a
            /// Trick_Original, or the as-cast leaves xTreat null while OnUpdate reads it on each
            /// active update.
            /// </summary>
            public void Init(Enemy xTreat, bool bIsLead)
            {
                this.xTreat = (xTreat.xBehaviour as Trick_Original);
                this.bIsLead = bIsLead;
            }

            public override void OnUpdate()
            {
                if (bActive)
                {
                    // One-time setup on the first active update: a random starting animation from
                    // 0 to 3, aggro switched on and the player count cached.
                    if (!bInited)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(SoG.Program.GetTheGame().randomInLogic.Next(4)));
                        bAggro = true;
                        bInited = true;
                        iNumberOfPlayers = Program.GetTheGame().dixPlayers.Count;
                    }

                    // Moves the drop effect by its step on each update. With a step of (0, 5)
                    // starting 5 below an enemy at Y 200, the effect starts at 205 and reaches 310
                    // after 21 updates.
                    if(xBullet != null)
                    {
                        xBullet.xEffect.xTransform.v2Pos += xBullet.v2TravelDir;
                        if(xBullet.xEffect.xTransform.v2Pos.Y >= 310)
                        {
                            // On landing, the player is placed at the effect, pushed by (0, -30),
                            // dealt 20 damage and has all colliders re-enabled, undoing the
                            // deactivation done in Swallow. Both references are then cleared so
                            // this block stops running.
                            xSwallowedPlayer.xEntity.xTransform.SetBoth(xBullet.xEffect.xTransform.v2Pos);
                            Program.GetTheGame()._CollisionMaster_ApplyAndSendPlayerPushback(xSwallowedPlayer.xEntity, new Vector2(0, -30));
                            xSwallowedPlayer.xEntity.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.IgnoreIfPlaying);
                            Program.GetTheGame()._Player_TakeDamage(xSwallowedPlayer, 20, 0);
                            xSwallowedPlayer.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xBullet.xEffect.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.SlimeDeath));
                            xBullet.xEffect.bToBeDestroyed = true;
                            xBullet = null;
                            xSwallowedPlayer = null;
                        }
                    }

                    // A follower locked onto the partner's player orbits the same way as the
                    // partner while more than 70 units from it, and the opposite way when closer.
                    if(xTreat.xPlayerLockedOnto == xPlayerLockedOnto && !bIsLead)
                    {
                        if (Vector2.Distance(xTreat.xOwner.xTransform.v2Pos, xOwner.xTransform.v2Pos) > 70)
                        {
                            fRotDir = xTreat.fRotDir;
                        }
                        else
                        {
                            fRotDir = -xTreat.fRotDir;
                        }
                    }

                    // Movement runs on every update from the last chosen direction, including
                    // updates between positioning passes. fScale is fixed at 1.
                    if (v2RandMoveDir != Vector2.Zero)
                    {
                        float fScale = 1;
                        xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir * fScale;
                    }
                    else if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation,4,7))
                    {
                        // When the enemy is stopped while an animation in the 4 to 7 range plays,
                        // it falls back to the animation numbered by its facing direction. LookAt
                        // and WaitingForlead pick 4 plus the direction while moving.
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    // iDowned counts down and switches the animation only on the update it reaches
                    // 0: animation 13 when facing direction 3, otherwise 12.
                    if(iDowned > 0)
                    {
                        iDowned--;
                        ushort newanim = 12;
                        if (xOwner.byAnimationDirection == 3) newanim = 13;
                        if (iDowned == 0) xOwner.xRenderComponent.SwitchAnimation(newanim);
                    }

                    // All four counters tick before the state branches, so a counter reset to 0
                    // during one update reads 1 in the next update's branch checks.
                    iCounter++;
                    iTimeSinceLastAttack++;
                    iNextHardUpdate--;
                    iWannaCircleBaby--;
                    // Sucking, Swallowing, Swallowed and WaitTo0 are handled on every update. The
                    // positioning pass further down is reached only from the other states, and
                    // only while the current animation lets movement cancel it.
                    if (enCurrentAction == CurrentAction.Sucking)
                    {
                        // The pull acts only while animation 13 is active. EnterSuck itself
                        // requests animation 12.
                        if (xOwner.xRenderComponent.iActiveAnimation == 13)
                        {
                            List<WorldActor> xTargets = Program.GetTheGame()._Enemy_GetTargetList(this, true);
                            float fDistance = 60F;
                            float fLosePush = 10F;
                            float fGetPush = 12F;
                            float fMinPush = 3F;
                            float fCurrentDistance = 10000;
                            for (int i = 0; i < xTargets.Count; i++)
                            {
                                if (xOwner.xTransform.v2Pos != xTargets[i].xTransform.v2Pos)
                                {
                                    // The push points from the target toward a spot 8 units
                                    // further along Y than the enemy.
                                    Vector2 dir = Vector2.Normalize(xOwner.xTransform.v2Pos + new Vector2(0, 8) - xTargets[i].xTransform.v2Pos);
                                    // Only targets at least 8 units further along Y than the enemy
                                    // are pulled or swallowed.
                                    if (!(xOwner.xTransform.v2Pos.Y + 8 > xTargets[i].xTransform.v2Pos.Y))
                                    {
                                        // fCurrentDistance ends up holding the distance of the
                                        // nearest target that got past the check above. The stop
                                        // test below uses that value.
                                        float currentdist = Vector2.Distance(xOwner.xTransform.v2Pos, xTargets[i].xTransform.v2Pos);
                                        fCurrentDistance = Math.Min(fCurrentDistance, currentdist);
                                        if (currentdist < fDistance)
                                        {
                                            // Within 10 units a player is swallowed. Other target
                                            // types that close are neither pushed nor swallowed.
                                            if (currentdist <= fLosePush)
                                            {
                                                if (xTargets[i].enEntityType == IEntity.EntityType.Player)
                                                {
                                                    // Returning here also skips the stop check and the
                                                    // v2ServerPos copy at the end of OnUpdate for this
                                                    // update.
                                                    Swallow((xTargets[i] as PlayerEntity).Owner);
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                // Pull strength falls linearly from 12 toward 3 as
                                                // the distance grows to 60. At 30 units it is (1 -
                                                // 0.5) * 9 + 3 = 7.5, and just past 10 units it is
                                                // about 10.5.
                                                float pusher = (1 - currentdist / fDistance) * (fGetPush - fMinPush) + fMinPush;
                                                xTargets[i].xTransform.v2SmoothPush = dir * pusher;
                                            }

                                        }
                                    }                                    
                                }
                            }
                            // The pull gives up after 300 updates, or when no checked target
                            // below is within 60 units.
                            if (iCounter >= 300 || fCurrentDistance > fDistance)
                            {
                                // Ending the pull switches to animation 14 and parks the enemy for
                                // 60 updates in WaitTo0.
                                xOwner.xRenderComponent.SwitchAnimation(14, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                                enCurrentAction = CurrentAction.WaitTo0;
                                iCounter = -60; 
                            }
                        }
                    }
                    else if (enCurrentAction == CurrentAction.Swallowing)
                    {
                        // On each update the copied player image rises 0.15, shrinks by 4 percent,
                        // turns 0.3 radians and loses 0.025 alpha. Over the 40 updates before
                        // removal its scale falls to about 0.96^40 ≈ 0.20 of the start and its
                        // alpha drops by 1.0.
                        if (xSwallowPlayerRC != null)
                        {
                            xSwallowPlayerRC.fVirtualHeight = 20;
                            xSwallowPlayerRC.xTransform.v2Pos.Y -= 0.15f;
                            xSwallowPlayerRC.fScale *= .96f;
                            xSwallowPlayerRC.fRotation += .3f;
                            xSwallowPlayerRC.fAlpha -= .025f;
                        }
                        // Swallow sets iCounter to 0 and returns, so the next update's increment
                        // makes this the first Swallowing update. The held player's own render
                        // component gets animation 41000 and the copy is lifted by 15.
                        if (iCounter == 1)
                        {
                            if (xSwallowedPlayer != null) xSwallowedPlayer.xEntity.xRenderComponent.SwitchAnimation(41000, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                            xSwallowPlayerRC.v2Offset.Y -= 15;
                            xSwallowPlayerRC.xTransform.v2Pos.Y -= 15f;
                        }
                        if(iCounter == 36)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(15, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        // At update 40 the copy is unregistered and dropped. The enemy then stays
                        // in Swallowing until an animation callback with value 1 moves it on.
                        if (iCounter == 40)
                        {
                            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xSwallowPlayerRC);
                            xSwallowPlayerRC = null;
                        }
                    }
                    else if (enCurrentAction == CurrentAction.Swallowed)
                    {
                        // Swallowed waits 120 updates after the callback resets iCounter to 0,
                        // then starts animation 22. Leaving this state happens through the value-0
                        // callback, which spawns the drop effect.
                        if (iCounter == 120) xOwner.xRenderComponent.SwitchAnimation(22, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else if (enCurrentAction == CurrentAction.WaitTo0)
                    {
                        if (iCounter >= 0) enCurrentAction = CurrentAction.WaitingForlead;
                    }
                    else if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                    {
                        // In Sumthin the enemy does not move and only turns its plain direction
                        // animation toward the player, until the next pass returns it to
                        // WaitingForlead.
                        if (enCurrentAction == CurrentAction.Sumthin)
                        {
                            Vector2 v2 = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                            v2.Normalize();
                            byte b = Utility.ConvertV2DirectionToClosestAnimationDirection(v2);
                            xOwner.xRenderComponent.SwitchAnimation(b, Animation.CancelOptions.UseAnimationDefault);
                        }

                        // The interval is set back to 10 here. The branches below then change it:
                        // 5 while waiting, 0 after engaging or attacking, and 30 to 89 after
                        // entering Sumthin.
                        if (iNextHardUpdate <= 0)
                        {
                            iNextHardUpdate = 10;

                            Game1 xGame = Program.GetTheGame();
                            Random random = SoG.Program.GetTheGame().randomInLogic;

                            Rectangle recBorders = xGame.xLevelMaster.xCurrentLevel.recCurrentBounds;
                            float currentDistance = 50000f;
                            PlayerEntity xClosest = null;
                            // Picks the nearest living player within 800 units, skipping the
                            // player the partner is holding. If no player qualifies, xClosest
                            // stays null.
                            if (bAggro)
                            {
                                foreach (PlayerView xView in xGame.dixPlayers.Values)
                                {
                                    if (!xView.xViewStats.bIsDead && xTreat.xSwallowedPlayer != xView)
                                    {
                                        float fDistPlay = Vector2.Distance(xView.xEntity.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                                        if (fDistPlay < fAggroDistance && fDistPlay < currentDistance)
                                        {
                                            xClosest = xView.xEntity;
                                            currentDistance = fDistPlay;
                                        }
                                    }

                                }

                            }
                            if (xClosest == null)
                            {
                                // Having no target cancels any remaining circling time.
                                iWannaCircleBaby = 0;
                            }
                                if (xClosest != null)
                                {
                                    xPlayerLockedOnto = xClosest;
                                    // Circling lasts 60 to 289 updates. It is re-rolled once it
                                    // has run down to 0 or below, which happens here or through
                                    // the decrement each update.
                                    if(iWannaCircleBaby <= 0) iWannaCircleBaby = 60 + random.Next(230);
                                    // The lead flips its orbit direction with a 1 in 2 chance on
                                    // each pass. A follower takes its direction from the partner
                                    // at the top of OnUpdate.
                                    if(bIsLead && random.Next(2) == 0)
                                    {
                                        fRotDir *= -1;
                                    }
                                    Vector2 dir = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                                    dir.Normalize();
                                    // The angle from atan2(dir.X, -dir.Y) feeds the cos and sin
                                    // below. For a player straight along +X, dir is (1, 0), the
                                    // angle is π/2 and the orbit point lands 40 units along +Y
                                    // from the player.
                                    fCurrentRotation = (float)Math.Atan2(dir.X, -dir.Y);
                                    float distance = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                                    // A waiting lead engages only inside the 5 to 50 band and
                                    // within 10 units of the player on one axis, with Y alignment
                                    // tested first. The side taken depends on position: smaller X
                                    // gives 1 and larger X gives 3, while smaller Y gives 2 and
                                    // larger Y gives 0.
                                    if (bIsLead && enCurrentAction == CurrentAction.WaitingForlead && distance <= fFurthestAllowedDistance && distance >= fMinAttackDistance)
                                    {
                                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.xTransform.v2Pos.Y) < 10)
                                        {
                                            if(xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X)
                                            {
                                                byChosenDirection = 1;
                                                enCurrentAction = CurrentAction.SurroundingAsLead;
                                            }
                                            else
                                            {
                                                byChosenDirection = 3;
                                                enCurrentAction = CurrentAction.SurroundingAsLead;
                                            }
                                        }
                                        else if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.xTransform.v2Pos.X) < 10)
                                        {
                                            if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.xTransform.v2Pos.Y)
                                            {
                                                
                                                byChosenDirection = 2;
                                                enCurrentAction = CurrentAction.SurroundingAsLead;
                                            }
                                            else
                                            {
                                                byChosenDirection = 0;
                                                enCurrentAction = CurrentAction.SurroundingAsLead;
                                            }
                                        }
                                        // These are cleared whenever the band test passes, aligned
                                        // or not. When the enemy is not aligned, the
                                        // WaitingForlead branch below sets both again on the same
                                        // pass.
                                        v2RandMoveDir = Vector2.Zero;
                                        iNextHardUpdate = 0;

                                    }

                                    bool bShouldNotMove = false;
                                    // The waiting state orbits the player. The orbit angle
                                    // advances only once the enemy is within 10 units of its
                                    // previous orbit point.
                                    if (enCurrentAction == CurrentAction.WaitingForlead)
                                    {
                                        if (Vector2.Distance(v2TargetPos, xOwner.xTransform.v2Pos) < 10)
                                        {
                                            fCurrentRotation += fRotDir * .02f;
                                        }
                                        iNextHardUpdate = 5;
                                        
                                        Vector2 v2 = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                                        v2.Normalize();
                                        byte b = Utility.ConvertV2DirectionToClosestAnimationDirection(v2);
                                        float cosFC = (float)Math.Cos(fCurrentRotation);
                                        float sinFC = (float)Math.Sin(fCurrentRotation);
                                        // Faces the player with the moving animation, which is 4
                                        // plus the direction.
                                        xOwner.xRenderComponent.SwitchAnimation((ushort)(b + 4), Animation.CancelOptions.UseAnimationDefault);
                                        v2TargetPos = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(cosFC * fTargetDistance, sinFC * fTargetDistance);
                                        // A follower that shares the target and is within 70 units
                                        // of the partner switches to the point mirrored through
                                        // the player. A lead at (100, 100) and a player at (120,
                                        // 100) give (140, 100).
                                        if (xTreat.xPlayerLockedOnto == xPlayerLockedOnto && !bIsLead)
                                        {
                                            if (bGetToOtherSide || Vector2.Distance(xTreat.xOwner.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 70)
                                            {
                                                v2TargetPos = xPlayerLockedOnto.xTransform.v2Pos + (xPlayerLockedOnto.xTransform.v2Pos - xTreat.xOwner.xTransform.v2Pos);
                                                bGetToOtherSide = true;
                                            }
                                        }
                                        
                                        v2RandMoveDir = v2TargetPos - xOwner.xTransform.v2Pos; v2RandMoveDir.Normalize();

                                        // A follower leaves waiting once the lead has picked a
                                        // side, taking the lead's side plus 1 to 3, modulo 4. Lead
                                        // side 1 with offset 2 gives side 3.
                                        if (!bIsLead && xTreat.byChosenDirection != 4)
                                        {
                                            enCurrentAction = CurrentAction.SurroundingAsFollow;
                                            v2RandMoveDir = Vector2.Zero;
                                            byRandomFollowAdd = (byte)(Program.GetTheGame().randomInLogic.Next(3) + 1);
                                            byChosenDirection = (byte)((xTreat.byChosenDirection + byRandomFollowAdd) % 4);
                                        }
                                    }
                                    else if(enCurrentAction == CurrentAction.Sumthin)
                                    {
                                        // End of the Sumthin state: back to waiting, with the next
                                        // pass in 10 updates.
                                        iNextHardUpdate = 10;
                                        enCurrentAction = CurrentAction.WaitingForlead;
                                    }
                                    else if (enCurrentAction == CurrentAction.SurroundingAsFollow)
                                    {
                                        // Re-rolls the offset if the lead has since moved onto
                                        // this follower's side.
                                        if(byChosenDirection == xTreat.byChosenDirection)
                                        {
                                            byRandomFollowAdd = (byte)(Program.GetTheGame().randomInLogic.Next(3) + 1);
                                            byChosenDirection = (byte)((xTreat.byChosenDirection + byRandomFollowAdd) % 4);
                                        }
                                        // When aligned inside the band and facing a side other
                                        // than the lead's chosen one, the enemy adopts its facing
                                        // direction as its side.
                                        if(xOwner.byAnimationDirection != xTreat.byChosenDirection && IsWithingRangeSomehow(distance))
                                        {
                                            byChosenDirection = xOwner.byAnimationDirection;
                                        }

                                        // The stand point is 23 units from the player in direction
                                        // (side + 2) % 4. Within 8 units of it the enemy stops.
                                        v2TargetPos = xPlayerLockedOnto.xTransform.v2Pos + Utility.AnimationDirectionToVector2((byChosenDirection + 2) % 4) * 23;
                                        if (Vector2.Distance(v2TargetPos, xOwner.xTransform.v2Pos) > 8)
                                        {
                                            v2RandMoveDir = v2TargetPos - xOwner.xTransform.v2Pos; v2RandMoveDir.Normalize();
                                            LookAt(xPlayerLockedOnto.xTransform.v2Pos);
                                        }
                                        else
                                        {
                                            v2RandMoveDir = Vector2.Zero;
                                        }
                                        // Role swap: if the lead attacked within the last 240
                                        // updates and this follower is more than 70 units from the
                                        // player, it becomes the lead and both sides reset to 4.
                                        // The old lead drops to waiting on its own next pass in
                                        // SurroundingAsLead.
                                        if(xTreat.iTimeSinceLastAttack < iTimeBetweenAttacks && DistanceToTarget() > 70)
                                        {
                                            enCurrentAction = CurrentAction.WaitingForlead;
                                            bIsLead = true;
                                            xTreat.bIsLead = false;
                                            byChosenDirection = 4;
                                            xTreat.byChosenDirection = 4;
                                        }
                                        // Skips attacking when (lead side + offset) % 4 is 0,
                                        // tested here as (lead + 2 + offset) % 4 != 2. Lead 3 with
                                        // offset 1 gives 6 % 4 = 2, so no attack is tried.
                                        if((xTreat.byChosenDirection + 2 + byRandomFollowAdd)%4 != 2) bShouldNotMove = TryAttack(distance);
                                    }
                                    else if (enCurrentAction == CurrentAction.SurroundingAsLead)
                                    {
                                        // Here the comparison is with the partner's facing,
                                        // whereas a follower compares with the lead's chosen side.
                                        if (xOwner.byAnimationDirection != xTreat.xOwner.byAnimationDirection && IsWithingRangeSomehow(distance))
                                        {
                                            byChosenDirection = xOwner.byAnimationDirection;
                                        }
                                        v2TargetPos = xPlayerLockedOnto.xTransform.v2Pos + Utility.AnimationDirectionToVector2((byChosenDirection + 2) % 4) * 23;
                                        if (Vector2.Distance(v2TargetPos, xOwner.xTransform.v2Pos) > 8)
                                        {
                                            v2RandMoveDir = v2TargetPos - xOwner.xTransform.v2Pos; v2RandMoveDir.Normalize();
                                            LookAt(xPlayerLockedOnto.xTransform.v2Pos);
                                        }
                                        else
                                        {
                                            v2RandMoveDir = Vector2.Zero;
                                        }
                                        // A lead demoted by the partner's role swap returns to
                                        // waiting, but still gets one TryAttack call on this pass.
                                        if (!bIsLead)
                                        {
                                            enCurrentAction = CurrentAction.WaitingForlead;
                                        }
                                        bShouldNotMove = TryAttack(distance);

                                    }
                                    // Random behaviour runs only when no attack started. It has a
                                    // 1 in 50 orbit flip, spaced more than 600 iCounter steps
                                    // apart. While circling time remains there is also a 1 in (25
                                    // + 3 per player) chance of Sumthin, for example 1 in 31 with
                                    // two players.
                                    if (!bShouldNotMove)
                                    {
                                        if (random.Next(800 / 16) == 0 && iLastDirectionChange + 600 < iCounter)
                                        {
                                            fRotDir *= -1;
                                            iLastDirectionChange = iCounter;
                                        }
                                        if (iWannaCircleBaby > 0 && random.Next(25 + iNumberOfPlayers * 3) == 0)
                                        {
                                            enCurrentAction = CurrentAction.Sumthin;
                                            v2RandMoveDir = Vector2.Zero;
                                            iNextHardUpdate = 30 + random.Next(60);
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a target the enemy stands still, switches to the
                                    // plain animation for the current animation's direction, and
                                    // retries in 10 updates.
                                    iNextHardUpdate = 10;
                                    v2RandMoveDir = Vector2.Zero;
                                    xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection);
                                }
                        }
                    }
                }

                // Runs even while inactive, keeping the server position equal to the local one.
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
            }

            /// <summary>
            /// Uses the same band and axis-alignment test as TryAttack, without choosing a side or
            /// changing any state. It reads xPlayerLockedOnto, so a target must be set.
            /// </summary>
            public bool IsWithingRangeSomehow(float fDistance)
            {
                if (fDistance <= fFurthestAllowedDistance && fDistance >= fMinAttackDistance)
                {
                    if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.xTransform.v2Pos.Y) < 10)
                    {
                        return true;
                    }
                    else if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.xTransform.v2Pos.X) < 10)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Takes the player out of play: shield lowered and shield damage healed, summons
            /// removed, colliders disabled, and a render copy registered for the shrinking effect.
            /// Setting iCounter to 0 and Swallowing starts the OnUpdate timings on the next update.
            /// The partner gives up its target if it was locked onto the same player.
            /// </summary>
            public void Swallow(PlayerView xView)
            {
                xSwallowedPlayer = xView;

                xSwallowedPlayer.xEntity.bShieldUp = false;
                xSwallowedPlayer.xEntity.xBaseStats.HealShieldDamage(10000);
                xSwallowPlayerRC = new SnatchRenderComponent(xView.xEntity.xRenderComponent, new TransformComponent(xView.xEntity.xTransform.v2Pos));
                Program.GetTheGame()._Player_UnsummonAll(xSwallowedPlayer.xEntity);

                iCounter = 0;
                enCurrentAction = CurrentAction.Swallowing;
                Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xSwallowPlayerRC);

                if (xTreat.xPlayerLockedOnto == xView.xEntity)
                {
                    xTreat.PlayerRemovedFromPlay(xView.xEntity);
                }

                xView.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            }

            /// <summary>
            /// Requires xPlayerLockedOnto to be set.
            /// </summary>
            public float DistanceToTarget()
            {
                return Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);
            }

            /// <summary>
            /// Faces v2Pos using the moving animation set, which is 4 plus the nearest direction.
            /// </summary>
            public void LookAt(Vector2 v2Pos)
            {
                Vector2 v2 = v2Pos - xOwner.xTransform.v2Pos;
                v2.Normalize();
                byte b = Utility.ConvertV2DirectionToClosestAnimationDirection(v2);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(b + 4), Animation.CancelOptions.UseAnimationDefault);
            }
            /// <summary>
            /// Gate: own timer past 240, partner's timer past 120 and distance from 5 to 50. Y
            /// alignment within 10 gives attack 9 when the enemy has the smaller X, otherwise 11. X
            /// alignment gives attack 10 one time in 4 or the pull when the enemy has the smaller
            /// Y, otherwise 8. Returns true only when something starts.
            /// </summary>
            public bool TryAttack(float fDistance)
            {
                bool bReturn = false;
                if (iTimeSinceLastAttack > iTimeBetweenAttacks && xTreat.iTimeSinceLastAttack > iTimeBetweenAttacks / 2 && fDistance <= fFurthestAllowedDistance && fDistance >= fMinAttackDistance)
                {
                    if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.xTransform.v2Pos.Y) < 10)
                    {
                        if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X)
                        {
                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 9);
                        }
                        else
                        {
                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 11);
                        }
                        bReturn = true;
                    }
                    else if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.xTransform.v2Pos.X) < 10)
                    {
                        if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.xTransform.v2Pos.Y)
                        {
                            if (Program.GetTheGame().randomInLogic.Next(4) == 0)
                            {
                                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 10);
                            }
                            else
                            {
                                EnterSuck();
                            }
                        }
                        else
                        {
                            Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 8);
                        }
                        bReturn = true;
                    }
                    // These run whenever the gate passes, even with no alignment and a false
                    // result: movement stops, a pass is forced on the next update and the cooldown
                    // restarts.
                    v2RandMoveDir = Vector2.Zero;
                    iNextHardUpdate = 0;
                    iTimeSinceLastAttack = 0;
                }
                return bReturn;
            }

            /// <summary>
            /// Stricter gate than TryAttack. Besides both cooldowns, a follower also needs the lead
            /// to have attacked within the last 720 updates. Returns true only when the enemy is
            /// within 10 on X with smaller Y than the player. It starts nothing itself, but resets
            /// movement and cooldown whenever the distance band passes.
            /// </summary>
            public bool TrySuck(float fDistance)
            {
                bool bReturn = false;
                if (iTimeSinceLastAttack > iTimeBetweenAttacks && xTreat.iTimeSinceLastAttack > iTimeBetweenAttacks / 2)
                {
                    if (bIsLead || xTreat.iTimeSinceLastAttack < iTimeBetweenAttacks * 3)
                    {
                        if (fDistance <= fFurthestAllowedDistance && fDistance >= fMinAttackDistance)
                        {
                            if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.xTransform.v2Pos.X) < 10 && xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.xTransform.v2Pos.Y)
                            {
                                bReturn = true;
                            }
                            v2RandMoveDir = Vector2.Zero;
                            iNextHardUpdate = 0;
                            iTimeSinceLastAttack = 0;

                        }
                    }
                }
                return bReturn;
            }

            /// <summary>
            /// Starts the pull. iCounter restarts for the 300-update limit, animation 12 is
            /// requested and movement stops. The pull itself acts once animation 13 is active.
            /// </summary>
            public void EnterSuck()
            {
                enCurrentAction = CurrentAction.Sucking;
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                v2RandMoveDir = Vector2.Zero;
            }


            /// <summary>
            /// Only the removal of the locked player matters: the target is dropped and the enemy
            /// parks for 60 updates.
            /// </summary>
            public override void PlayerRemovedFromPlay(WorldActor xActor)
            {
                if (xPlayerLockedOnto == xActor)
                {
                    xPlayerLockedOnto = null;
                    enCurrentAction = CurrentAction.WaitTo0;
                    iCounter = -60;
                }
            }
            /// <summary>
            /// The first alterable value of the animation event selects the step. Value 0 releases
            /// a held player into a drop effect that starts 5 below the enemy and moves 5 per
            /// update, then parks the enemy for 60 updates. Value 1 moves to Swallowed and restarts
            /// iCounter.
            /// </summary>
            public override void OnAnimationCallback(AnimationInstruction xIns)
            {
                if (xIns.xEvent.afAlterableValues[0] == 0)
                {
                    if(xSwallowedPlayer != null)
                    {
                        enCurrentAction = CurrentAction.WaitTo0;
                        iCounter = -60;
                        xBullet = new Bullet( Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0, 5), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindCity_BalloonSingle_Red)), new Vector2(0, 5));
                        v2RandMoveDir = Vector2.Zero;
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == 1)
                {
                    enCurrentAction = CurrentAction.Swallowed;
                    iCounter = 0;
                }
            }

            /// <summary>
            /// Death is handled entirely by Kill.
            /// </summary>
            public override void OnDeathOverride(AttackPhase xKillingAP)
            {
                Kill();
            }

            public void SpeedUp()
            {
            }
            public void SlowDown()
            {
            }

            /// <summary>
            /// The movement collider is moved from movement registration to ghost registration, and
            /// combat colliders are disabled. Setting bActive to false stops all behaviour updates
            /// apart from the server position copy.
            /// </summary>
            public void Kill()
            {
                Program.GetTheGame().xCollisionMaster.UnregisterMovementCollider(xOwner.xCollisionComponent.xMovementCollider);
                Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(xOwner.xCollisionComponent.xMovementCollider);
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                bActive = false;
                xOwner.xRenderComponent.SwitchAnimation(20);
            }

            /// <summary>
            /// Being hit cancels movement, forces a pass on the next update, clears iDowned and
            /// iShieldKnockLol, and opens 180 updates for Sumthin rolls.
            /// </summary>
            public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
            {
                base.OnHitByAttack(xAtColData, xAtPhase);
                v2RandMoveDir = Vector2.Zero;
                iNextHardUpdate = 0;
                bAggro = true;
                iDowned = 0;
                iShieldKnockLol = 0;
                iWannaCircleBaby = 180;

            }

            public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
            {
                base.OnAttackHit(xAtColData, xBaseStats);

            }
        }
    }
