/*
 * Drives a pet that either follows its player owner or wanders on its own, depending on whether it
 * is equipped. Each update adds up several position changes: a random wander or death-flight
 * vector, a slowly turning ambient drift, and a pull toward the owner that grows with distance. A
 * pet that is far away or has stopped making progress is teleported to its owner. Timing rests on
 * a frame counter and the iNextHardUpdate countdown. Teleport, aggro and death are sent to clients
 * as instructions 0, 1 and 2, and InstructionsFromServer replays them there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;
using static SoG.PathFindingSystem;

namespace Behaviours
{
    public class PetLoodAI : PetAI
    {
        /// <summary>
        /// Incremented once per OnUpdate. The follow logic tests it with modulo to run periodic
        /// work.
        /// </summary>
        private int iCounter;
        public float fFurthestAllowedDistance = 125;
        private float fAttackDistance = 30;
        /// <summary>
        /// Countdown in update frames. The unequipped branch makes a new wander or idle decision
        /// only when it reaches zero or below.
        /// </summary>
        private int iNextHardUpdate;
        private bool bInited = false;

        public Vector2 v2AmbientWantDirection = Vector2.Zero;
        public Vector2 v2AmbientTravelDirection = Vector2.Zero;
        public float fMaxVelocityAtDistance = 120.0f;
        public float fDistanceAtMove = 15.0f;

        private bool bSpeedBoost = false;
        private bool bChill = false;

        /// <summary>
        /// Added to the position on every update while non-zero. It holds both the wander direction
        /// and, after Kill, the death-flight vector.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        private Vector2 v2LastHitDir = new Vector2(0,-1);

        public bool bGonnaDie = false;
        public float fDeathSpeed = 1.0f;

        /// <summary>
        /// Counts consecutive five-frame checks in which a distant pet moved less than 15 units.
        /// </summary>
        public int iStuckCounter = 0;
        public Vector2 v2LastPos = Vector2.Zero;

        private List<PFNode> lxPath;
        private bool bReachedNode = false;

        public PetLoodAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
        }
        
        public override void OnClientUpdate()
        {
            // Speed is chosen from the current distance to the owner before the base client update
            // runs.
            float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerOwner.xTransform.v2Pos);
            SetSpeedBasedOnDistance(fDistance);

            base.OnClientUpdate();
        }

        /// <summary>
        /// Picks the movement speed from distance tiers. Unequipped pets always get 1.0. For
        /// example, 150 falls in the &gt;120 tier and gives 3.0, while 80 or less gives 2.0.
        /// </summary>
        public void SetSpeedBasedOnDistance(float fDistance)
        {
            if (!bEquipped)
            {
                xOwner.xBaseStats.fMovementSpeed = 1.0f;
                return;
            }

            if (fDistance > 200)
            {
                xOwner.xBaseStats.fMovementSpeed = 4.0f;
            }

            else if (fDistance > 160)
            {
                xOwner.xBaseStats.fMovementSpeed = 3.5f;
            }

            else if (fDistance > 120)
            {
                xOwner.xBaseStats.fMovementSpeed = 3.0f;
            }

            else if (fDistance > 80)
            {
                xOwner.xBaseStats.fMovementSpeed = 2.5f;
            }

            else
            {
                xOwner.xBaseStats.fMovementSpeed = 2.0f;
            }
        }

        /// <summary>
        /// Places the pet 5 units below its owner and copies the owner's height, collider layer and
        /// facing. It then sends instruction 0 so clients repeat the teleport.
        /// </summary>
        public void TeleportToOwner()
        {
            iStuckCounter = 0;
            float fAlpha = xOwner.xRenderComponent.fAlpha;
            FadeBoll();
            xOwner.xTransform.SetBoth(xPlayerOwner.xTransform.v2Pos + new Vector2(0, 5));
            xOwner.xRenderComponent.fVirtualHeight = xPlayerOwner.xRenderComponent.fVirtualHeight;
            xOwner.xCollisionComponent.ChangeColliderLayer(xPlayerOwner.xCollisionComponent.ibitCurrentColliderLayer);
            // Resetting the countdown lets the unequipped branch make a fresh decision on the next
            // update.
            iNextHardUpdate = 0;

            xOwner.xRenderComponent.SwitchAnimation(xPlayerOwner.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
            SendClientInstruction(0);
        }
        
        public override void OnUpdate()
        {
            base.OnUpdate();
            
            // Runs once, on the first update, to set the pet aggressive.
            if (!bInited)
            {
                bInited = true;
                bAggro = true;
            }

            
            // Applied before the equipped check, so the wander or death-flight motion also moves
            // an equipped pet. Only the sign of X chooses facing 1 or 3.
            if (v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
                byte byDir = 1;
                if (v2RandMoveDir.X > 0) byDir = 1;
                else byDir = 3;
                xOwner.xRenderComponent.SwitchAnimation(byDir, Animation.CancelOptions.IgnoreIfPlaying);
            }

            // A zero position is treated as unset and is seeded from the current position.
            if (v2LastPos == Vector2.Zero) v2LastPos = xOwner.xTransform.v2Pos;
            
            iCounter++;
            iNextHardUpdate--;
            
            if (bEquipped)
            {
                #region Follow Godmode
                IEntity xTarget = xPlayerOwner;
                float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xTarget.xTransform.v2Pos);
                // Every fifth frame, and only beyond fDistanceAtMove * 15 (225 by default), the
                // pet is checked for being lost. Beyond 500 it teleports at once. Otherwise, 15
                // checks in a row with less than 15 units of movement (about 75 frames) also
                // trigger a teleport.
                if (iCounter % 5 == 0)
                {
                    if (fDistance > fDistanceAtMove * 15)
                    {
                        if (fDistance > 500)
                        {
                            TeleportToOwner();
                            iStuckCounter = 0;
                        }

                        else if (Vector2.Distance(v2LastPos, xOwner.xTransform.v2Pos) < 15)
                        {
                            iStuckCounter++;
                            if (iStuckCounter >= 15)
                            {
                                TeleportToOwner();
                                iStuckCounter = 0;
                            }
                        }

                        else
                        {
                            iStuckCounter = 0;
                        }
                    }

                    v2LastPos = xOwner.xTransform.v2Pos;
                }

                Vector2 v2ExpectedDirection;
                // Normalizing a zero vector would give NaN, so an overlapping pet uses a fixed
                // rightward direction.
                if (xOwner.xTransform.v2Pos != xTarget.xTransform.v2Pos)
                {
                    v2ExpectedDirection = Vector2.Normalize(xTarget.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                }

                else
                {
                    v2ExpectedDirection = new Vector2(1, 0);
                }

                // On frames 1, 121, 241 and so on, a random vector from the unit square is biased
                // by half the direction to the owner and normalized. This becomes the new drift
                // target.
                if ((iCounter % 120) == 1)
                {
                    Random rand = Program.GetTheGame().randomInVisual;

                    v2AmbientWantDirection = new Vector2(((float)rand.NextDouble() * 2) - 1, (((float)rand.NextDouble() * 2) - 1)) + (v2ExpectedDirection / 2);
                    v2AmbientWantDirection.Normalize();
                }

                // The drift moves 0.2 per frame, or 1 while the pet is close and chilling.
                float fSpeedToUse = 0.2f;
                if (bChill)
                {
                    fSpeedToUse = 1;
                }
                xOwner.xTransform.v2Pos += v2AmbientTravelDirection * fSpeedToUse;

                // A zero drift is seeded with half the target so that it starts moving right away.
                if (v2AmbientTravelDirection == Vector2.Zero)
                {
                    v2AmbientTravelDirection = v2AmbientWantDirection / 2;
                }

                // The drift turns 3% of the way toward the target each frame, so direction changes
                // are gradual.
                v2AmbientTravelDirection = Vector2.Lerp(v2AmbientTravelDirection, v2AmbientWantDirection, 0.03f);

                float fDirToCheck = v2ExpectedDirection.X;

                float fTravelSpeed;
                
                float fCurrDistanceAtMove = fDistanceAtMove;
                // Doubling the threshold while chilling means a resting pet waits until it is 30
                // units away before chasing again.
                if (bChill) fCurrDistanceAtMove *= 2;
                if (fDistance > fCurrDistanceAtMove)
                {
                    // Speed scales linearly from 15 up to 120 units. For example, a distance of
                    // 67.5 gives 52.5 / 105 * 2 = 1.0. The cap of 2.5 is reached from about 146
                    // units on.
                    fTravelSpeed = ((fDistance - fDistanceAtMove) / (fMaxVelocityAtDistance - fDistanceAtMove)) * 2.0f;
                    if (fTravelSpeed > 2.5f) fTravelSpeed = 2.5f;
                    xOwner.xTransform.v2Pos += v2ExpectedDirection * fTravelSpeed;

                    bChill = false;
                }

                else
                {
                    bChill = true;
                }

                // Facing is only updated while the current animation allows movement to cancel it.
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                {
                    Vector2 v2DirectionToFace = v2ExpectedDirection;
                    xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2DirectionToFace), Animation.CancelOptions.IgnoreIfPlaying);
                }

                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
            #endregion
            }

            else
            {
                // While the countdown runs, the pet keeps its current wander or idle state and
                // only syncs its position.
                if (iNextHardUpdate > 0)
                {
                    xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                    return;
                }

                iNextHardUpdate = 40;
                Game1 game = Program.GetTheGame();
                Random rand = game.randomInVisual;

                float fDesiredDistance = 50000;
                // This branch runs only when the pet is not equipped, so the call always sets
                // speed 1.0.
                SetSpeedBasedOnDistance(fDesiredDistance);

                // One chance in four to wander for 88 frames in a random normalized direction.
                if (rand.Next(4) < 1)
                {
                    iNextHardUpdate = 88;
                    v2RandMoveDir = new Vector2(-1 + (2 * (float)rand.NextDouble()), -1 + (2 * (float)rand.NextDouble()));
                    if (v2RandMoveDir == Vector2.Zero) v2RandMoveDir = new Vector2(1, 0);
                    v2RandMoveDir.Normalize();
                    byte byDir = 0;
                    if (v2RandMoveDir.X > 0) byDir = 1;
                    else byDir = 3;
                    xOwner.xRenderComponent.SwitchAnimation(byDir, Animation.CancelOptions.IgnoreIfPlaying);
                    bFollow = true;
                }

                else
                {
                    // Otherwise the pet idles for 40, 80, 120 or 160 frames and its stuck counter
                    // is cleared.
                    iNextHardUpdate = rand.Next(4) * 40 + 40;
                    v2RandMoveDir = Vector2.Zero;
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
                    bFollow = false;
                    iStuckCounter = 0;
                }
            }

            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only the server or a single-player game decides a death. Clients receive it through
            // instruction 2.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The knockback points away from the killer and scales with the damage modifier,
                // capped at 1.5. For example, a modifier of 2.0 gives a unit direction times 1.5.
                Vector2 v2KnockDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fPow = xKillingAP.xStats.fDamageModifier;
                if (fPow > 1.5f) fPow = 1.5f;
                v2KnockDir *= fPow;

                Kill(v2KnockDir);
                SendClientInstruction(2, new float[] { v2KnockDir.X, v2KnockDir.Y });
            }
        }

        public void Kill(Vector2 v2FlyDir)
        {
            // Repeated calls, such as a local kill followed by a replayed instruction, are
            // ignored.
            if (bGonnaDie) return;

            Game1 game = Program.GetTheGame();
            game.xSoundSystem.PlayCue("Rabby_Death", xOwner, true, false);

            // The large countdown stops the unequipped branch from making new decisions, so
            // v2RandMoveDir keeps carrying the body along the flight vector.
            iNextHardUpdate = 20000;
            // Death animation 10002 plays for a leftward flight and 10003 otherwise.
            if (v2FlyDir.X < 0)
            {
                xOwner.xRenderComponent.SwitchAnimation(10002, Animation.CancelOptions.IgnoreIfPlaying);
            }

            else
            {
                xOwner.xRenderComponent.SwitchAnimation(10003, Animation.CancelOptions.IgnoreIfPlaying);
            }

            // The pet can no longer be hit, and its movement colliders become ghosts so the flight
            // passes through obstacles.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            v2RandMoveDir = v2FlyDir;

            xOwner.xAttackPhase.CancelPhase();
            // With network sync off, each machine plays the flight locally from the same vector.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            bGonnaDie = true;
        }

        public void MakeAggro()
        {
            bAggro = true;
            // The aggro instruction is sent only the first time the boost is granted, not on
            // every hit.
            if (!bSpeedBoost) SendClientInstruction(1);
            bSpeedBoost = true; 
            // Aggro also raises the speed to 1.8 and widens the allowed distance to 600.
            xOwner.xBaseStats.fMovementSpeed = 1.8f;
            fFurthestAllowedDistance = 600;
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Hits are ignored once death has begun.
            if (bGonnaDie) return;

            base.OnHitByAttack(xAtColData, xAtPhase);
            // Clearing the wander and the countdown makes the pet pick a new action on the next
            // update.
            v2RandMoveDir = Vector2.Zero;
            iNextHardUpdate = 0;
            MakeAggro();
            // Stores the unit direction pointing away from the attacker.
            v2LastHitDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // The bite effect is skipped for shielded hits or when effects are off.
            if (!xAtColData.bShielded && Program.GetTheGame().bEffectsOn)
            {
                IEffect xSubEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Bite3, RenderMaster.SubRenderLayer.Unregistered));
                xSubEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                // The effect follows the transform of the entity that owns the passed stats, drawn
                // 10 units above it and raised by the pet's virtual height.
                xSubEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xSubEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            // Instruction 0 is the teleport sent by TeleportToOwner.
            if (byInstructionID == 0)
            {
                TeleportToOwner();
                return;
            }

            // Instruction 1, the aggro notice, needs nothing here beyond the base handling.
            if (byInstructionID == 1)
            {
                return;
            }

            if (byInstructionID == 2)
            {
                // Replays the server's kill with the knockback vector sent as two floats.
                Kill(new Vector2(afParams[0], afParams[1]));
            }

        }

        public override void OnGenericOutsideInstruction(int iID)
        {
            
        }
    }
}
