/*
 * Drives a small pet that walks after its owner when equipped and wanders on its own otherwise.
 * OnUpdate holds the decision logic. Each tick it applies the current v2RandMoveDir step, and when
 * the iNextHardUpdate countdown reaches zero it chooses to teleport, follow (straight or along a
 * path-finding route), or idle. Follow speed is tiered by distance, and a sampled stuck check
 * sends the pet back to its owner. OnClientUpdate only sets speed and runs the base fade.
 * Teleport, aggro and death are mirrored to clients as instructions 0, 1 and 2 in
 * InstructionsFromServer.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using static SoG.PathFindingSystem;

namespace Behaviours
{
    public class PetChickenAI : PetAI
    {
        /// <summary>
        /// Tick counter used to space out stuck samples (every 5), speed updates (every 10) and
        /// path searches (every 30).
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Countdown in ticks; a new decision is made only when it reaches 0 or less, so setting it
        /// to 0 forces a decision next tick.
        /// </summary>
        private  int iNextHardUpdate;

        private bool bInited;

        /// <summary>
        /// Raised to 600 by MakeAggro.
        /// </summary>
        public float fFurthestAllowedDistance = 125f;

        bool bSpeedBoost;

        private float fAttackDistance = 30f;

        /// <summary>
        /// Direction applied each tick scaled by movement speed; also reused as the flight
        /// direction once Kill runs.
        /// </summary>
        public Vector2 v2AmbientWantDirection = Vector2.Zero;
        public Vector2 v2AmbientTravelDirection = Vector2.Zero;

        public bool bGonnaDie;

        public float fMaxVelocityAtDistance = 120f;
        public float fDistanceAtMove = 15f;

        public float fDeathSpeed = 1f;

        /// <summary>
        /// Number of consecutive 5-tick samples in which a following pet barely moved.
        /// </summary>
        public int iStuckCounter;

        private Vector2 v2RandMoveDir = Vector2.Zero;
        private Vector2 v2LastHitDir = new Vector2(0f, -1f);
        /// <summary>
        /// Position at the last stuck sample; zero means not yet sampled and is filled on the next
        /// update.
        /// </summary>
        public Vector2 v2LastPos = Vector2.Zero;

        /// <summary>
        /// Remaining path-finding nodes toward the owner, with the next target at index 0; null
        /// means walk straight.
        /// </summary>
        private List<PFNode> lxPath;
        /// <summary>
        /// Set once the pet is within one step of the current node; the node is dropped later, on a
        /// set animation frame.
        /// </summary>
        private bool bReachedNode = false;
        /// <summary>
        /// Asks the walk to end on the next frame-0 of the animation, so the pet stops on a loop
        /// boundary.
        /// </summary>
        private bool bPrepareStop;

        private bool bChill;

        public PetChickenAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
        }

        public override void OnClientUpdate()
        {
            float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerOwner.xTransform.v2Pos);
            this.SetSpeedBasedOnDistance(fDistance);
            base.OnClientUpdate();
        }

        /// <summary>
        /// Picks a speed tier from the distance. Unequipped pets always use 1.6. Example: 170 is
        /// over 160 but not over 200, giving 3; 80 or less gives 1.
        /// </summary>
        public void SetSpeedBasedOnDistance(float fDistance)
        {
            if (bEquipped == false)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 1.6f;
                return;
            }
            if (fDistance > 200f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 4f;
            }
            else if (fDistance > 160f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 3f;
            }
            else if (fDistance > 120f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 2f;
            }
            else if (fDistance > 80f)
            {
                this.xOwner.xBaseStats.fMovementSpeed = 1.5f;
            }
            else
            {
                this.xOwner.xBaseStats.fMovementSpeed = 1f;
            }


        }

        public void TeleportToOwner()
        {
            // A fresh start clears the stuck count, fades the pet in from transparent, and places
            // it 5 units below the owner on the owner's height and collider layer.
            this.iStuckCounter = 0;
            float fAlpha = this.xOwner.xRenderComponent.fAlpha;
            this.FadeBoll();
            xOwner.xTransform.SetBoth(xPlayerOwner.xTransform.v2Pos + new Vector2(0f, 5));
            this.xOwner.xRenderComponent.fVirtualHeight = this.xPlayerOwner.xRenderComponent.fVirtualHeight;
            xOwner.xCollisionComponent.ChangeColliderLayer(xPlayerOwner.xCollisionComponent.ibitCurrentColliderLayer);
            // Zero forces a new decision on the next update instead of waiting out the old
            // countdown.
            this.iNextHardUpdate = 0;

            // Starts a random idle animation, 0 or 1, and clears the walk; instruction 0 makes
            // clients repeat the teleport.
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(CAS.RandomInVisual.Next(2)), Animation.CancelOptions.IgnoreIfPlaying);
            this.v2RandMoveDir = Vector2.Zero;
            this.SendClientInstruction(0);
        }




        public override void OnUpdate()
        {
            // The base update runs the hide and show fade before movement.
            base.OnUpdate();
            if (!this.bInited)
            {
                this.bInited = true;
                this.bAggro = true;
            }
            if (Program.game.xLevelMaster.xCurrentLevel != null && Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
            {
                // In the New Arcadia zone the pet moves slower, and the mini chicken slower still.
                this.xOwner.xBaseStats.fMovementSpeed = .8f;
                if ((this.xOwner as NPC).enType == NPCCodex.NPCTypes.Pet_Arcadia_MiniChicken)
                {
                    this.xOwner.xBaseStats.fMovementSpeed = .5f;
                }
            }
            // Movement only happens while the current animation can be interrupted by movement, so
            // attack, death and emote animations hold position.
            if (this.v2RandMoveDir != Vector2.Zero && this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                this.xOwner.xTransform.v2Pos += this.xOwner.xBaseStats.fMovementSpeed * this.v2RandMoveDir;
                // A pending stop waits for frame 0, then switches to idle animation 0 or 1 based
                // on byAnimationDirection.
                if (bPrepareStop && this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 0)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection == 1 ? 0 : 1));
                    this.v2RandMoveDir = Vector2.Zero;
                    this.bPrepareStop = false;

                }
            }
            if (this.v2LastPos == Vector2.Zero)
            {
                this.v2LastPos = this.xOwner.xTransform.v2Pos;
            }
            this.iCounter++;
            this.iNextHardUpdate--;
            if (this.bEquipped)
            {
                // Every 5 ticks a following pet with no path that moved under 5 units counts as
                // stuck; 15 such samples (about 75 ticks) trigger a teleport.
                if (this.iCounter % 5 == 0)
                {
                    if (bFollow)
                    {
                        if (this.lxPath == null && Vector2.Distance(this.v2LastPos, this.xOwner.xTransform.v2Pos) < 5f)
                        {

                            this.iStuckCounter++;
                            if (this.iStuckCounter >= 15)
                            {
                                TeleportToOwner();
                            }
                        }
                        else
                        {
                            this.iStuckCounter = 0;
                        }
                    }
                    this.v2LastPos = this.xOwner.xTransform.v2Pos;
                }
                // Decisions are made only when the countdown has run out and the animation allows
                // movement.
                if (this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && this.iNextHardUpdate <= 0)
                {
                    
                    Game1 xGame = Program.GetTheGame();
                    System.Random xLogicRandom = Program.GetTheGame().randomInVisual;
                    Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                    float fClosestDistanceSquared = 50000f;
                    WorldActor xTarget = this.xPlayerOwner;

                    // Despite the name, this holds the plain distance to the owner.
                    fClosestDistanceSquared = Vector2.Distance(xTarget.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                    if (xTarget != null)
                    {
                        xPlayerLockedOnto = xTarget;
                        float fMoveDistance = fClosestDistanceSquared;
                        // On a path, the speed tier uses the distance to the next node rather than
                        // to the owner.
                        if (this.lxPath != null && lxPath.Count > 0) { fMoveDistance = Vector2.Distance(this.xOwner.xTransform.v2Pos, this.lxPath[0].v2Position); }

                        if (this.iCounter % 10 == 0)
                        {
                            SetSpeedBasedOnDistance(fMoveDistance);
                        }
                        // Over 500 units the pet teleports; over 60 it follows; closer than that
                        // it idles.
                        if (fClosestDistanceSquared > 500f)
                        {
                            TeleportToOwner();
                        }
                        else if (fClosestDistanceSquared > 60f && this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                        {

                            // Without path-finding nodes in the level, the pet always walks
                            // straight.
                            if (Program.game.xLevelMaster.xPathFinding.HasNodes() == false)
                            {
                                lxPath = null;
                            }
                            else if (iCounter % 30 == 0)
                            {
                                // Every 30 ticks a ray cast against static collision on layer mask
                                // 30 is made from pet to owner. When it returns true a path is
                                // searched; otherwise any path is dropped.
                                if (Program.game._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos,
                                    xPlayerLockedOnto.xTransform.v2Pos, 3f, 3, Utility.CreateIntMask(30)))
                                {
                                    this.lxPath = Program.game.xLevelMaster.xPathFinding.FindPath(xOwner.xTransform.v2Pos,
                                    xPlayerLockedOnto.xTransform.v2Pos);
                                }
                                else { this.lxPath = null; }

                            }

                            if (lxPath == null)
                            {
                                v2RandMoveDir = xTarget.xTransform.v2Pos - this.xOwner.xTransform.v2Pos;
                                // Guards against normalizing a zero vector when pet and owner
                                // overlap.
                                if (v2RandMoveDir == Vector2.Zero) { v2RandMoveDir = new Vector2(1f, 0f); }
                                v2RandMoveDir.Normalize();

                            }
                            else
                            {
                                // Once a node is reached the direction stays fixed, so the pet
                                // keeps stepping until the node is dropped.
                                if (this.bReachedNode == false)
                                    v2RandMoveDir = Vector2.Normalize(this.lxPath[0].v2Position - this.xOwner.xTransform.v2Pos);

                                if (Vector2.Distance(lxPath[0].v2Position, xOwner.xTransform.v2Pos) <= xOwner.xBaseStats.fMovementSpeed)
                                {
                                    bReachedNode = true;
                                }
                                // The node is removed only on rendered frame 5, tying node changes
                                // to the walk cycle. The path becomes null when emptied.
                                if (bReachedNode && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 5)
                                {
                                    lxPath.RemoveAt(0);
                                    if (lxPath.Count == 0) { lxPath = null; }
                                    this.bReachedNode = false;
                                }

                            }

                            // Animation 2 walks right and 3 walks left, chosen by the sign of X.
                            byte byDirection = (byte)(v2RandMoveDir.X > 0 ? 2 : 3);
                            if (byDirection != this.xOwner.xRenderComponent.iActiveAnimation)
                            {
                                //Important for this ai as it is constantly switching ani between 
                                //left and right if he animation counters reset each time.
                                float fPrevTicks = xOwner.xRenderComponent.fPassedTicks;
                                // Coming from an idle animation (0 or 1), the walk starts from
                                // tick 0 instead of carrying over idle ticks.
                                if (xOwner.xRenderComponent.iActiveAnimation < 2) { fPrevTicks = 0; }
                                xOwner.xRenderComponent.SwitchAnimation(byDirection, Animation.CancelOptions.UseAnimationDefault);
                                xOwner.xRenderComponent.fPassedTicks = fPrevTicks;
                            }
                            this.bFollow = true;



                        }
                        else
                        {
                            // A pet still walking (animation 2 or 3) is asked to stop on its next
                            // frame 0 instead of halting mid-stride.
                            if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 2, 3))
                            {
                                this.bPrepareStop = true;
                            }
                            this.bFollow = false;
                            this.iStuckCounter = 0;
                            if (!this.bPrepareStop)
                            {
                                // Otherwise it re-checks in 10 ticks. With a 1 in 16 chance it
                                // plays animation 4 or 5 and waits 36 ticks.
                                this.iNextHardUpdate = 10;
                                if (xLogicRandom.Next(16) == 0)
                                {
                                    this.iNextHardUpdate = 36;
                                    byte eg = 4;
                                    if (xLogicRandom.Next(2) == 1) { eg = 5; }
                                    xOwner.xRenderComponent.SwitchAnimation(eg, Animation.CancelOptions.UseAnimationDefault);
                                }
                            }
                            
                        }


                    }

                }
            }
            else
            {
                // Unequipped wandering decides every 10 ticks by default.
                if (this.iNextHardUpdate <= 0)
                {
                    this.iNextHardUpdate = 10;
                    Game1 xGame = Program.GetTheGame();
                    System.Random xLogicRandom = Program.GetTheGame().randomInLogic;
                    Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                    v2RandMoveDir = Vector2.Zero;

                    // 1 in 20: walk in a random direction for 32, 64 or 96 ticks, since i is 1, 2
                    // or 3. The animation faces the direction's X sign.
                    if (xLogicRandom.Next(20) == 1)
                    {
                        int i = 2;
                        i = xLogicRandom.Next(3) + 1;
                        this.iNextHardUpdate = 32 * i;
                        v2RandMoveDir = new Vector2(-1f + (((float)xLogicRandom.NextDouble()) * 2f), -1f + (((float)xLogicRandom.NextDouble()) * 2f));
                        v2RandMoveDir = v2RandMoveDir.SafeNormalized();
                        byte byAni = 2;
                        if (v2RandMoveDir.X < 0) { byAni = 3; }
                        xOwner.xRenderComponent.SwitchAnimation(byAni, Animation.CancelOptions.UseAnimationDefault);
                    }

                    else if (xLogicRandom.Next(16) == 1)
                    {
                        this.iNextHardUpdate = 36;
                        byte eg = 4;
                        if (xLogicRandom.Next(2) == 1) { eg = 5; }
                        xOwner.xRenderComponent.SwitchAnimation(eg, Animation.CancelOptions.UseAnimationDefault);
                    }
                    else
                    {
                        // Otherwise stand for 30 ticks, using idle animation 1 if the current
                        // animation's direction is 3 and 0 otherwise.
                        this.iNextHardUpdate = 30;
                        v2RandMoveDir = Vector2.Zero;
                        byte eg = 0;

                        if (xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3) { eg = 1; }
                        xOwner.xRenderComponent.SwitchAnimation(eg, Animation.CancelOptions.UseAnimationDefault);
                    }
                }
            }
            // Keeps the network server position equal to the simulated position each tick.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {

            // Only non-clients decide the death. Knockback points away from the killer, scaled by
            // the damage modifier capped at 1.5. Example: a modifier of 2 gives a vector of length
            // 1.5.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Dir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fPower = xKillingAP.xStats.fDamageModifier;
                if (fPower > 1.5f) { fPower = 1.5f; }
                v2Dir *= fPower;
                // Kills locally and sends instruction 2 with the vector so clients play the same
                // flight.
                this.Kill(v2Dir);
                SendClientInstruction(2, v2Dir.X, v2Dir.Y);
            }
            
        }

        public void Kill(Vector2 v2FlyDir)
        {
            // Repeated kills are ignored once dying has begun.
            if (this.bGonnaDie) { return; }
            Program.GetTheGame().xSoundSystem.PlayCue("Rabby_Death", this.xOwner, true);
            // A very large countdown keeps new decisions from overriding the death.
            this.iNextHardUpdate = 20000;
            if (v2FlyDir.X < 0)
            {
                xOwner.xRenderComponent.SwitchAnimation(10002, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(10003, Animation.CancelOptions.IgnoreIfPlaying);
            }
            // Stops combat collisions and ghosts movement collision, so the corpse can fly through
            // things.
            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            this.v2RandMoveDir = v2FlyDir;
            this.xOwner.xAttackPhase.CancelPhase();
            // Position and animation stop syncing so each machine plays its own copy of the
            // flight.
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
            this.bGonnaDie = true;
        }

        public void MakeAggro()
        {
            this.bAggro = true;
            // Instruction 1 goes out only on the first aggro, while bSpeedBoost is still false.
            if (bSpeedBoost == false) { this.SendClientInstruction(1); }
            this.bSpeedBoost = true;
            this.xOwner.xBaseStats.fMovementSpeed = 1.8f;
            this.fFurthestAllowedDistance = 600f;
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Hits during the death flight are ignored.
            if (bGonnaDie) { return; }
            base.OnHitByAttack(xAtColData, xAtPhase);
            this.v2RandMoveDir = Vector2.Zero;

            // Clearing the walk and countdown makes the pet re-decide on the next update.
            this.iNextHardUpdate = 0;
            this.MakeAggro();
            // Records the unit direction pointing away from the attacker.
            this.v2LastHitDir = Vector2.Normalize(this.xOwner.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos);
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Bite effect only for unshielded hits with effects enabled. It follows the victim's
            // transform, raised by the pet's height and drawn 10 units up.
            if (xAtColData.bShielded == false &&
                (Program.GetTheGame().bEffectsOn))
            {
                IEffect xVFX = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Bite3));
                xVFX.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xVFX.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xVFX.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // The base handles removal instruction 100 first.
            base.InstructionsFromServer(byInstructionID, afParams);
            if (byInstructionID == 0)
            {
                this.TeleportToOwner();
            }
            if (byInstructionID == 1)
            {
                this.MakeAggro();
                // Returns so aggro is not followed by other instruction checks.
                return;
            }
            if (byInstructionID == 2)
            {
                // Instruction 2 carries the knockback X and Y that OnDeathOverride sent.
                this.Kill(new Vector2(afParams[0], afParams[1]));
            }
        }

        public override void OnGenericOutsideInstruction(int iID)
        {
        }
    }
}
