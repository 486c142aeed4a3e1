/*
 * Drives a pet bee. When equipped it trails its player owner, drifting on a slowly turning ambient
 * heading plus a pull toward the owner that grows with distance, and it teleports back when too
 * far away or stuck. When not equipped it switches between random walks and pauses on a countdown.
 * OnUpdate does all the movement each tick and copies the position into v2ServerPos. Teleport,
 * first aggro and death are sent as numbered client instructions (0, 1, 2), which
 * InstructionsFromServer replays.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static SoG.PathFindingSystem;


namespace Behaviours {
    public class PetBeeAI : PetAI {
        public PetBeeAI(Enemy xEnemy) {
            this.xOwner = xEnemy;

        }
        /// <summary>
        /// On clients, only the movement speed is set here from the distance to the player owner,
        /// before the base update runs.
        /// </summary>
        public override void OnClientUpdate() {
            float fDistance = Vector2.Distance(this.xOwner.xTransform.v2Pos, this.xPlayerOwner.xTransform.v2Pos);
            this.SetSpeedBasedOnDistance(fDistance);
            
            base.OnClientUpdate();
        }

        /// <summary>
        /// Unequipped bees always get 1.6. Equipped speed steps up with distance, and the
        /// comparisons are strict, so a distance of exactly 200 gives 3.5, 170 gives 3.5, and 80 or
        /// less gives 2.
        /// </summary>
        public void SetSpeedBasedOnDistance(float fDistance) {
            if(!this.bEquipped) {
                this.xOwner.xBaseStats.fMovementSpeed = 1.6f;
                return;
            }
            if (fDistance > 200) {
                this.xOwner.xBaseStats.fMovementSpeed = 4;
            }
            else if (fDistance > 160) {
                this.xOwner.xBaseStats.fMovementSpeed = 3.5f;
            }
            else if (fDistance > 120) {
                this.xOwner.xBaseStats.fMovementSpeed = 3;
            }
            else if (fDistance > 80) {
                this.xOwner.xBaseStats.fMovementSpeed = 2.5f;
            }
            else {
                this.xOwner.xBaseStats.fMovementSpeed = 2;
            }
        }

        /// <summary>
        /// Places the bee 5 units below the owner on the Y axis and copies the owner's virtual
        /// height and collider layer so its collisions match the owner's floor. Zeroing
        /// iNextHardUpdate makes the unequipped branch choose a new action on the next tick.
        /// Instruction 0 makes clients repeat the teleport.
        /// </summary>
        public void TeleportToOwner() {
            this.iStuckCounter = 0;
            var fAlpha = this.xOwner.xRenderComponent.fAlpha;
            this.FadeBoll();
            this.xOwner.xTransform.SetBoth(this.xPlayerOwner.xTransform.v2Pos + new Vector2(0, 5));
            this.xOwner.xRenderComponent.fVirtualHeight = this.xPlayerOwner.xRenderComponent.fVirtualHeight;
            this.xOwner.xCollisionComponent.ChangeColliderLayer(this.xPlayerOwner.xCollisionComponent.ibitCurrentColliderLayer);
            this.iNextHardUpdate = 0;
            this.xOwner.xRenderComponent.SwitchAnimation(this.xPlayerOwner.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
            this.SendClientInstruction(0);
            
        }

        /// <summary>
        /// Counts ticks. It times the stuck check every 5 ticks and the new ambient heading every
        /// 120 ticks.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Ticks left before the unequipped branch picks its next walk or pause; Kill pushes it to
        /// 20000 so that branch stays idle.
        /// </summary>
        private int iNextHardUpdate = 0;
        private bool bInited = false;
        private bool bSpeedBoost = false;



        /// <summary>
        /// The travel direction eases 3% per tick toward the want direction, which gives a smooth
        /// curving drift.
        /// </summary>
        public Vector2 v2AmbientWantDirection = Vector2.Zero;
        public Vector2 v2AmbientTravelDirection = Vector2.Zero;
        /// <summary>
        /// With the default of 15, the stuck check only runs beyond 15 * 15 = 225 units.
        /// </summary>
        public float fMaxVelocityAtDistance = 120;
        public float fDistanceAtMove = 15;
        private bool bChill = false;
        public bool bGonnaDie = false;
        public float fDeathSpeed = 1f;

        /// <summary>
        /// Counts 5-tick checks in a row where the bee moved under 15 units; 15 such checks, about
        /// 75 ticks, trigger a teleport.
        /// </summary>
        public int iStuckCounter = 0;

        List<PFNode> lxPath;
        bool bReachedNode;

        public float fFurthestAllowedDistance = 125f;
        float fAttackDistance = 30;

        /// <summary>
        /// Added to the position every tick, scaled by movement speed, whether or not the bee is
        /// equipped; Kill reuses it as the fling direction.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        private Vector2 v2LastHitDir = new Vector2(0, -1);

        /// <summary>
        /// Vector2.Zero means no snapshot yet, so the first tick takes the current position.
        /// </summary>
        public Vector2 v2LastPos = Vector2.Zero;

        public override void OnUpdate() {
            base.OnUpdate();
            // Aggro is switched on once, on the first update.
            if(bInited == false) {
                this.bInited = true;
                this.bAggro = true;
            }
            if (this.v2RandMoveDir != Vector2.Zero) {
                this.xOwner.xTransform.v2Pos += this.xOwner.xBaseStats.fMovementSpeed * this.v2RandMoveDir;
                var byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                this.xOwner.xRenderComponent.SwitchAnimation(byDir, Animation.CancelOptions.UseAnimationDefault);
            }
            if (this.v2LastPos == Vector2.Zero) {
                this.v2LastPos = this.xOwner.xTransform.v2Pos;
            }

            this.iCounter++;
            this.iNextHardUpdate -= 1;


            if (this.bEquipped) {
                var xOwner = this.xPlayerOwner;
                var fDistance = Vector2.Distance(this.xOwner.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                
                // Every 5 ticks, beyond 225 units: past 500 the bee teleports at once, otherwise
                // slow progress counts toward being stuck. The snapshot is refreshed on every such
                // tick either way.
                if (this.iCounter % 5 == 0) {
                    if (fDistance > this.fDistanceAtMove * 15) {
                        if (fDistance > 500f) {
                            TeleportToOwner();
                            this.iStuckCounter = 0;
                        }
                        else if (Vector2.Distance(this.v2LastPos, this.xOwner.xTransform.v2Pos) < 15) {
                            this.iStuckCounter++;
                            if (this.iStuckCounter >= 15) {
                                TeleportToOwner();
                                this.iStuckCounter = 0;
                            }
                        }
                        else {
                            this.iStuckCounter = 0;
                        }
                    }
                    this.v2LastPos = this.xOwner.xTransform.v2Pos;
                }
                    
                    Vector2 v2WantDirection;
                    // Normalizing a zero vector would give NaN, so equal positions fall back to
                    // +X.
                    if (this.xOwner.xTransform.v2Pos != xOwner.xTransform.v2Pos) {
                        v2WantDirection = Vector2.Normalize(xOwner.xTransform.v2Pos - this.xOwner.xTransform.v2Pos);
                    }
                    else {
                        v2WantDirection = new Vector2(1, 0);
                    }
                    // On ticks 1, 121, 241 and so on, a random vector from the [-1,1] square is
                    // biased toward the owner by half the want direction, then normalized.
                    if (this.iCounter % 120 == 1) {
                        var x = Program.GetTheGame().randomInVisual;
                        this.v2AmbientWantDirection = new Vector2((float)x.NextDouble() * 2 - 1, (float)x.NextDouble() * 2 - 1) + v2WantDirection/2;
                        this.v2AmbientWantDirection.Normalize();
                    }
                    // The ambient drift is five times stronger while chill (close to the owner),
                    // so the bee hovers more loosely near the player.
                    var fMultiplier = 0.2f;
                    if (this.bChill) {
                        fMultiplier = 1f;
                    }
                    this.xOwner.xTransform.v2Pos += this.v2AmbientTravelDirection * fMultiplier;
                    // The travel direction starts at zero, so it is seeded with half the want
                    // direction; this tick's move above has already added nothing.
                    if (this.v2AmbientTravelDirection == Vector2.Zero) {
                        this.v2AmbientTravelDirection = this.v2AmbientWantDirection / 2f;
                    }
                   
                    this.v2AmbientTravelDirection = Vector2.Lerp(this.v2AmbientTravelDirection, this.v2AmbientWantDirection, 0.03f);
                    
                    var v2WantDirectionX = v2WantDirection.X;
                    var fDistanceAtMove = this.fDistanceAtMove;
                    if(bChill) {
                        fDistanceAtMove *= 2;
                    }
                    // Chill doubles the start threshold to 30, which keeps the bee from flickering
                    // between states, but the pull formula still uses the unscaled 15. Example: at
                    // distance 67.5, (67.5 - 15) / (120 - 15) = 0.5, doubled to 1 unit per tick;
                    // from 146.25 on, the pull is capped at 2.5.
                    if (fDistance > fDistanceAtMove) {
                        var fUsableMove = (fDistance - this.fDistanceAtMove) / (this.fMaxVelocityAtDistance - this.fDistanceAtMove);
                        fUsableMove *= 2;
                        if (fUsableMove > 2.5f) {
                            fUsableMove = 2.5f;
                        }
                        this.xOwner.xTransform.v2Pos += v2WantDirection * fUsableMove;
                        this.bChill = false;
                    }
                    else {
                        this.bChill = true;
                    }
                // Facing only turns when the current animation allows movement to cancel it, so
                // locked animations play out.
                if (this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable) {
                    var dir = v2WantDirection;
                    this.xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(dir), Animation.CancelOptions.IgnoreIfPlaying);
                }
                this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
            }
            else {
                // Passing 50000 only leads to the unequipped fixed speed of 1.6. With a one in
                // three chance (Next(3) < 1) the bee walks a random normalized direction for 88
                // ticks with bFollow set. Otherwise it stands still for 40, 80, 120 or 160 ticks.
                if (this.iNextHardUpdate <= 0) {
                    this.iNextHardUpdate = 40;
                    Program.GetTheGame();
                    var rand = Program.GetTheGame().randomInVisual;
                    var level = Program.GetTheGame().xLevelMaster.xCurrentLevel;
                    var recBounds = level.recCurrentBounds;
                    var fDistance = 50000f;
                    this.SetSpeedBasedOnDistance(fDistance);
                    if (rand.Next(3) < 1) {
                        this.iNextHardUpdate = 88;
                        v2RandMoveDir = new Vector2(-1 + 2 * (float)rand.NextDouble(), -1 + 2 * (float)rand.NextDouble());
                        // Guards Normalize against a zero vector.
                        if(v2RandMoveDir == Vector2.Zero) {
                            v2RandMoveDir = new Vector2(1, 0);
                        }
                        v2RandMoveDir.Normalize();
                        var byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                        this.xOwner.xRenderComponent.SwitchAnimation(byDir, Animation.CancelOptions.IgnoreIfPlaying);
                        this.bFollow = true;
                    }
                    else {
                        this.iNextHardUpdate = rand.Next(4) * 40 + 40;
                        v2RandMoveDir = Vector2.Zero;
                        this.xOwner.xRenderComponent.SwitchAnimation(this.xOwner.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
                        this.bFollow = false;
                        this.iStuckCounter = 0;
                    }
                }
            }

            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;

        }


        /// <summary>
        /// Only hosts, not clients, work out the death. The bee is flung away from the killer,
        /// scaled by the killer's damage modifier capped at 1.5; e.g. a modifier of 2 gives a unit
        /// vector times 1.5. The same vector goes to clients as instruction 2.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP) {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) {
                var v2Dir = Vector2.Normalize(this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                var fMul = xKillingAP.xStats.fDamageModifier;
                if(fMul > 1.5f) {
                    fMul = 1.5f;
                }
                v2Dir *= fMul;
                this.Kill(v2Dir);
                this.SendClientInstruction(2, v2Dir.X, v2Dir.Y);
            }

        }

        /// <summary>
        /// The bGonnaDie check makes repeat calls do nothing, for example a server instruction
        /// arriving after a local kill. A leftward fling picks animation 10002, any other picks
        /// 10003. Combat colliders are turned off, movement colliders become ghosts, and network
        /// sync of position and animation stops, so each side plays the fling out on its own
        /// through v2RandMoveDir.
        /// </summary>
        public void Kill(Vector2 v2FlyDir) {
            if(this.bGonnaDie) {
                return;
            }
            Program.GetTheGame().xSoundSystem.PlayCue("Rabby_Death", this.xOwner, true, false);
            this.iNextHardUpdate = 20000;
            if (v2FlyDir.X < 0) {
                this.xOwner.xRenderComponent.SwitchAnimation(10002, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else {
                this.xOwner.xRenderComponent.SwitchAnimation(10003, Animation.CancelOptions.IgnoreIfPlaying);
            }
            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            this.v2RandMoveDir = v2FlyDir;
            this.xOwner.xAttackPhase.CancelPhase();
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
            this.bGonnaDie = true;

        }

        /// <summary>
        /// bSpeedBoost marks that aggro has happened. The 1.8 speed holds only until the next
        /// SetSpeedBasedOnDistance call.
        /// </summary>
        public void MakeAggro() {
            this.bAggro = true;
            // Instruction 1 is sent only on the first aggro.
            if (this.bSpeedBoost == false) {
                this.SendClientInstruction(1);
            }
            this.bSpeedBoost = true;
            this.xOwner.xBaseStats.fMovementSpeed = 1.8f;
            this.fFurthestAllowedDistance = 600f;
        }

        /// <summary>
        /// Hits are ignored once dying. Otherwise any wander stops, the next unequipped tick
        /// chooses anew, and the direction away from the attacker is stored.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase) {
            if (this.bGonnaDie) {
                return;
            }
            base.OnHitByAttack(xAtColData, xAtPhase);
            this.v2RandMoveDir = Vector2.Zero;
            this.iNextHardUpdate = 0;
                this.MakeAggro();
                this.v2LastHitDir = Vector2.Normalize((this.xOwner.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos));
        }

        /// <summary>
        /// Unless the hit was shielded or effects are off, a bite effect is placed at the impact
        /// point, attached to the target's transform and raised by the bee's own virtual height.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {
            if (xAtColData.bShielded == false && Program.GetTheGame().bEffectsOn) {
                var eff = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Bite3, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                eff.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                eff.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                eff.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }

        }
        
        /// <summary>
        /// Instruction 1 has no client action here. Instruction 2 expects the fling X and Y in
        /// afParams[0] and afParams[1].
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
            base.InstructionsFromServer(byInstructionID, afParams);
            if (byInstructionID == 0) {
                this.TeleportToOwner();
                return;
            }
            else if (byInstructionID == 1) {

            }
            else if (byInstructionID == 2) {
                this.Kill(new Vector2(afParams[0], afParams[1]));
            }
        }

        /// <summary>
        /// Outside instructions of any ID are ignored.
        /// </summary>
        public override void OnGenericOutsideInstruction(int iID) {
        }

    }
}
