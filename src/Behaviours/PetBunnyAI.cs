/*
 * Drives a pet bunny enemy that either follows its player owner (while equipped) or wanders at
 * random, moving only while the current animation's rendered frame is between 4 and 8. When
 * following, it walks straight at the owner unless a raycast against static blocks returns true;
 * then it walks a node path from the level's pathfinding system. Its speed scales with distance,
 * and it teleports next to the owner if it gets stuck or strays past 500 units. v2RandMoveDir is
 * the shared movement vector, and it also carries the death flight after Kill. iNextHardUpdate and
 * iCounter pace the decisions, and server-side teleports and deaths go to clients as instructions
 * 0 and 2.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class PetBunnyAI : PetAI
    {
        /// <summary>
        /// MakeAggro raises this from 125 to 600.
        /// </summary>
        public float fFurthestAllowedDistance = 125;
        private float fAttackDistance = 30;

        /// <summary>
        /// Frame counter incremented once per OnUpdate; its remainders by 5, 10 and 30 schedule the
        /// stuck checks, speed updates and raycasts.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Decrements once per OnUpdate, and new movement decisions are made only when it is &lt;=
        /// 0. Wandering sets it to 88 or to 40–160, Kill sets it to 20000 to freeze decisions, and
        /// TeleportToOwner and OnHitByAttack reset it to 0.
        /// </summary>
        private int iNextHardUpdate = 0;

        /// <summary>
        /// Makes the first OnUpdate set bAggro exactly once.
        /// </summary>
        private bool bInited = false;
        /// <summary>
        /// Ensures MakeAggro sends instruction 1 only the first time.
        /// </summary>
        private bool bSpeedBoost = false;
        /// <summary>
        /// Set by Kill; once true, Kill and OnHitByAttack return immediately.
        /// </summary>
        public bool bGonnaDie = false;

        // When he gets hit, he will fly in the opposite direction
        // He cannot do anything more while flying
        // He only runs if he's not flying - he cannot do both.
        public float fDeathSpeed = 1f;
        /// <summary>
        /// Added to the position, multiplied by movement speed, on each update whose rendered frame
        /// is 4–8; zero means the bunny stands still.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Unit vector pointing away from the last attacker, starting as straight up (0, -1).
        /// </summary>
        private Vector2 v2LastHitDir = new Vector2(0, -1);

        /// <summary>
        /// Consecutive 5-frame checks in which the bunny was following without a path and moved
        /// under 10 units; at 15 (about 75 updates) it teleports.
        /// </summary>
        public int iStuckCounter = 0;
        /// <summary>
        /// Position at the previous 5-frame check; Vector2.Zero is treated as unset and filled on
        /// the next update.
        /// </summary>
        public Vector2 v2LastPos = Vector2.Zero;

        #region Pathfinding
        /// <summary>
        /// Holds the path nodes still to visit
        /// </summary>
        List<SoG.PathFindingSystem.PFNode> lxPath;
        /// <summary>
        /// Latches true once the bunny is within one step of lxPath[0], which freezes its direction
        /// until frame 5 pops the node.
        /// </summary>
        bool bReachedNode = false;
        #endregion

        /// <summary>
        /// Only stores the enemy as xOwner; xPlayerOwner is not assigned here.
        /// </summary>
        public PetBunnyAI(SoG.Enemy xEnemy)
        {
            xOwner = xEnemy;
        }

        /// <summary>
        /// Re-derives the speed tier on each client update, so client-side movement uses the same
        /// distance tiers as the server.
        /// </summary>
        public override void OnClientUpdate()
        {
            #region Distance Logic

            // Calculate distance between bunny and player
            float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerOwner.xTransform.v2Pos);
            SetSpeedBasedOnDistance(fDistance);            

            #endregion

            base.OnClientUpdate();
        }

        /// <summary>
        /// Unequipped gives a flat 1.6. Equipped uses strict thresholds: for example, 150 fails
        /// &gt; 200 and &gt; 160 but passes &gt; 120, so speed is 3.0, while exactly 200 gives 3.5.
        /// </summary>
        public void SetSpeedBasedOnDistance(float fDistance)
        {
            if (bEquipped == false)
            {
                xOwner.xBaseStats.fMovementSpeed = 1.6f;
                return;
            }

            if (fDistance > 200.0f)
                xOwner.xBaseStats.fMovementSpeed = 4f;
            else if (fDistance > 160.0f)
                xOwner.xBaseStats.fMovementSpeed = 3.5f;
            else if (fDistance > 120.0f)
                xOwner.xBaseStats.fMovementSpeed = 3.0f;
            else if (fDistance > 80.0f)
                xOwner.xBaseStats.fMovementSpeed = 2.5f;
            else xOwner.xBaseStats.fMovementSpeed = 2f;
        }

        /// <summary>
        /// Places the bunny 5 units below the owner and copies the owner's virtual height and
        /// collider layer, so it lands on the same floor. It zeroes the stuck counter and
        /// iNextHardUpdate so the next update decides afresh, then sends instruction 0 so clients
        /// repeat the move.
        /// </summary>
        public void TeleportToOwner()
        {
            iStuckCounter = 0;

            FadeBoll();

            #region Set everything to the player owner

            // Teleport to near player
            xOwner.xTransform.SetBoth(xPlayerOwner.xTransform.v2Pos + new Vector2(0f, 5f));
            // Change the virtual height
            xOwner.xRenderComponent.fVirtualHeight = xPlayerOwner.xRenderComponent.fVirtualHeight;
            // Change the collision layer

            xOwner.xCollisionComponent.ChangeColliderLayer(xPlayerOwner.xCollisionComponent.ibitCurrentColliderLayer);

            // Otherwise the bunny will behave aggressively for couple of ms
            iNextHardUpdate = 0;

            xOwner.xRenderComponent.SwitchAnimation(xPlayerOwner.byAnimationDirection, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            #endregion

            this.SendClientInstruction(0);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (bInited == false)
            {
                bInited = true;
                bAggro = true;
            }

            #region Make the sprite move on his own

            // The step happens in every mode, including the death flight; for example, speed 2.5
            // with a unit direction moves 2.5 units per update while the frame is 4–8.
            if (v2RandMoveDir != Vector2.Zero)
            {
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 4 && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 8)
                {
                    xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
                }
            }
            #endregion

            if(v2LastPos == Vector2.Zero)
            {
                v2LastPos = xOwner.xTransform.v2Pos;
            }

            // Don't make him run every frame
            iCounter++;

            // May go negative; every check uses <= 0.
            iNextHardUpdate--;
            
            #region Equipped
            if (bEquipped == true)
            {
                if (iCounter % 5 == 0) // Every 5 frames detect if he's still.
                {
                    if (bFollow == true)
                    {
                        // Only straight-line following counts as stuck; having a path, moving 10
                        // or more units, or not following resets the counter.
                        if (lxPath == null && Vector2.Distance(v2LastPos, xOwner.xTransform.v2Pos) < 10f)
                        {
                            iStuckCounter++;
                            if (iStuckCounter >= 15) // After 15 checks in a row without moving he'll teleport after you
                            {
                                TeleportToOwner();
                            }
                        }
                        else
                        {
                            iStuckCounter = 0;
                        }
                    }

                    // Refreshed at every 5-frame check, whether or not the bunny is following.
                    v2LastPos = xOwner.xTransform.v2Pos;
                }



                // Follow the owner
                if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable == true && iNextHardUpdate <= 0)
                {
                    Game1 xGame = Program.GetTheGame();
                    Random xRand = xGame.randomInLogic;
                    Rectangle recLevelBounds = xGame.xLevelMaster.xCurrentLevel.recCurrentBounds;

                    WorldActor xChosenTarget = xPlayerOwner;
                    float fCurrentDistance = 50000f;
                    // Calculate distance between bunny and player
                    fCurrentDistance = Vector2.Distance(xChosenTarget.xTransform.v2Pos, xOwner.xTransform.v2Pos);


                    if (xChosenTarget != null)
                    {
                        xPlayerLockedOnto = xChosenTarget;

                        // When a path exists, the speed tier is based on the distance to the next
                        // node instead of the distance to the owner.
                        float fTargetDistance = fCurrentDistance; // Distance to target we actually use (usually to next node)

                        #region Pathfinding - where to go
                        if (lxPath != null && lxPath.Count > 0)
                        {
                            fTargetDistance = Vector2.Distance(xOwner.xTransform.v2Pos, lxPath[0].v2Position);
                        }
                        #endregion

                        // Update speed based on distance
                        if (iCounter % 10 == 0)
                            SetSpeedBasedOnDistance(fTargetDistance);


                        // Beyond 500 units it teleports. Beyond 60 units it runs, and it also
                        // keeps running inside 60 while a run animation (index above 3) is past
                        // frame 4, so the hop finishes. Otherwise it idles.
                        if (fCurrentDistance > 500f)
                        {
                            // TELEPORT!!!!
                            TeleportToOwner();
                        }
                        // If he's too far - the enemy who run towards the player.
                        else if (fCurrentDistance > 60f ||
                            (xOwner.xRenderComponent.iActiveAnimation > 3 && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 4))
                        {
                            // Find out which direction should the AP go, handle sprites and all that

                            #region Pathfinding

                            // Fire the raycast really slow, before that check if path is unreachable, and if it is reset
                            if (Program.game.xLevelMaster.xPathFinding.HasNodes() == false)
                                lxPath = null;
                            else if (iCounter % 30 == 0)
                            {
                                // Runs every 30 updates. A true result gets a node path from the
                                // current position to the owner, and a false result clears the
                                // path so the bunny walks straight. Whenever the level has no
                                // pathfinding nodes, the path is cleared each update instead.
                                if (Program.game._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos, 3f, 3,
                                    Utility.CreateIntMask((int)CollisionMasterHelperInterface.CollisionLayers.StaticBlock)))
                                {
                                    lxPath = Program.game.xLevelMaster.xPathFinding.FindPath(xOwner.xTransform.v2Pos,
                                        xPlayerLockedOnto.xTransform.v2Pos);
                                }
                                else
                                {
                                    lxPath = null;
                                }
                            }


                            // Path is safe, go straight
                            if (lxPath == null)
                            {
                                // A zero vector is replaced by (1, 0) because normalizing a
                                // zero-length vector yields NaN.
                                v2RandMoveDir = xChosenTarget.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                                if (v2RandMoveDir == Vector2.Zero)
                                {
                                    v2RandMoveDir = new Vector2(1, 0);
                                }
                                v2RandMoveDir.Normalize();

                            }
                            // Otherwise follow the path
                            else
                            {
                                // Once bReachedNode is set, the direction stops being recomputed,
                                // which avoids normalizing a near-zero offset to the node.
                                if (bReachedNode == false)
                                    v2RandMoveDir = Vector2.Normalize((lxPath[0].v2Position - xOwner.xTransform.v2Pos));
                                // Uses the per-update step as the arrival radius; for example, at
                                // speed 3 a node counts as reached within 3 units.
                                if (Vector2.Distance(lxPath[0].v2Position, xOwner.xTransform.v2Pos) <= xOwner.xBaseStats.fMovementSpeed)
                                {

                                    bReachedNode = true;
                                }
                                // The node is popped only on frame 5, in step with the hop. When
                                // the last node goes, the path becomes null and the bunny walks
                                // straight from the next update.
                                if (bReachedNode &&
                                    xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 5)
                                {
                                    lxPath.RemoveAt(0);
                                    if (lxPath.Count == 0)
                                    {
                                        lxPath = null;
                                    }
                                    bReachedNode = false;
                                }
                            }

                            #endregion

                            // Handle animations
                            byte byNewAnimDir = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 0x04);
                            // Run animations are the direction index plus 4. Switching keeps
                            // fPassedTicks so the hop phase carries over, except from idle (index
                            // below 4), where the run starts at tick 0.
                            if (byNewAnimDir != xOwner.xRenderComponent.iActiveAnimation)
                            {
                                float fCache = xOwner.xRenderComponent.fPassedTicks;
                                if (xOwner.xRenderComponent.iActiveAnimation < 4) // If idle, choose beginning of a run
                                    fCache = 0;
                                xOwner.xRenderComponent.SwitchAnimation(byNewAnimDir, SoG.Animation.CancelOptions.UseAnimationDefault);
                                xOwner.xRenderComponent.fPassedTicks = fCache;
                            }

                            // bFollow enables the stuck detection above.
                            bFollow = true;
                        }
                        else
                        {
                            // Idles facing the current direction and clears the stuck count so
                            // standing still near the owner never triggers a teleport.
                            v2RandMoveDir = Vector2.Zero;
                            xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, SoG.Animation.CancelOptions.UseAnimationDefault);
                            bFollow = false;

                            iStuckCounter = 0;
                        }
                    }
                }
            }
            #endregion
            #region Unequipped
            else // Behave randomly
            {
                // Wandering picks a new action whenever the countdown expires.
                if (iNextHardUpdate <= 0)
                {
                    iNextHardUpdate = 40;

                    Game1 xGame = Program.GetTheGame();
                    Random xRand = xGame.randomInLogic;
                    Rectangle recLevelBounds = xGame.xLevelMaster.xCurrentLevel.recCurrentBounds;

                    // The distance is irrelevant here because SetSpeedBasedOnDistance returns 1.6
                    // when unequipped.
                    float fCurrentDistance = 50000f;

                    // Update speed based on distance
                    SetSpeedBasedOnDistance(fCurrentDistance);

                    // Next(3) gives 0, 1 or 2, so only 0 (a one-in-three chance) starts an
                    // 88-update hop.
                    int iPercentCross = xRand.Next(3);

                    if (iPercentCross < 1)
                    {
                        iNextHardUpdate = (88);

                        // Each component is drawn from [-1, 1) and the vector is then normalized.
                        v2RandMoveDir = new Vector2(-1 + 2 * (float)xRand.NextDouble(), -1 + 2 * (float)xRand.NextDouble());
                        if (v2RandMoveDir == Vector2.Zero)
                        {
                            v2RandMoveDir = new Vector2(1, 0);
                        }
                        v2RandMoveDir.Normalize();

                        // Handle animations
                        byte byNewAnimDir = (byte)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 0x04);
                        xOwner.xRenderComponent.SwitchAnimation(byNewAnimDir, SoG.Animation.CancelOptions.IgnoreIfPlaying);

                        bFollow = true;
                    }
                    else
                    {
                        // Idle lasts Next(4)*40+40 updates: 0 gives 40, 3 gives 160.
                        iNextHardUpdate = (xRand.Next(4) * 40 + 40);

                        v2RandMoveDir = Vector2.Zero;
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                        bFollow = false;

                        iStuckCounter = 0;
                    }
                }
            }
            #endregion

            // Mirrors the position into v2ServerPos after every update.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        // This happens after HP <= 0 check.
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only a non-client computes the death. The flight vector points away from the killer,
            // scaled by its damage modifier capped at 1.5; for example, a modifier of 2 gives
            // length 1.5, and 0.5 gives 0.5. The X and Y are then sent as instruction 2.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 moveDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fMultiplier = xKillingAP.xStats.fDamageModifier;
                if (fMultiplier > 1.5f)
                    fMultiplier = 1.5f;
                moveDir *= fMultiplier;

                Kill(moveDir);
                this.SendClientInstruction(2, moveDir.X, moveDir.Y);
            }
        }

        /// <summary>
        /// Guarded by bGonnaDie, so a repeated call does nothing. The 20000 countdown blocks new
        /// movement decisions, so v2RandMoveDir keeps carrying the body along v2FlyDir. Negative X
        /// picks animation 10002, otherwise 10003. Combat colliders are switched off and movement
        /// colliders turn ghost, and network syncing stops so each side plays its own flight.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
                return;

            Program.GetTheGame().xSoundSystem.PlayCue("Rabby_Death", xOwner, true, false);

            iNextHardUpdate = 20000;

            // Handle animations - dying
            if (v2FlyDir.X < 0)
                xOwner.xRenderComponent.SwitchAnimation(10002, Animation.CancelOptions.IgnoreIfPlaying);
            else
                xOwner.xRenderComponent.SwitchAnimation(10003, Animation.CancelOptions.IgnoreIfPlaying);

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement,
                CollisionComponent.ColliderProperty.Ghost);


            v2RandMoveDir = v2FlyDir;
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
        }

        /// <summary>
        /// Speed 1.8 lasts only until the next SetSpeedBasedOnDistance call replaces it.
        /// </summary>
        public void MakeAggro()
        {
            bAggro = true;

            if (bSpeedBoost == false)
                SendClientInstruction(1);

            bSpeedBoost = true;
            xOwner.xBaseStats.fMovementSpeed = 1.8f;
            fFurthestAllowedDistance = 600;
        }

        /// <summary>
        /// Ignored once dying. Otherwise the bunny stops, is made aggressive, and its countdown is
        /// zeroed so the next update picks a new action; v2LastHitDir records the direction away
        /// from the attacker.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (this.bGonnaDie == true)
                return;

            base.OnHitByAttack(xAtColData, xAtPhase);

            v2RandMoveDir = Vector2.Zero;
            iNextHardUpdate = 0;
            MakeAggro();
            v2LastHitDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos);
        }

        /// <summary>
        /// Spawns a bite effect at the impact point when the hit was not shielded and effects are
        /// on. The effect shares the target's transform so it follows the target, with its height
        /// raised by the bunny's and drawn 10 units higher.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Effect
            if (xAtColData.bShielded == false && Program.GetTheGame().bEffectsOn)
            {
                IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(
                    new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Bite3,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)
                    );

                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        /// <summary>
        /// Instruction 0 repeats a teleport; 2 applies the death, with afParams[0] and afParams[1]
        /// as the X and Y of the flight vector from OnDeathOverride.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            if (byInstructionID == 0) // Teleport to owner
            {
                TeleportToOwner();
            }
            else if (byInstructionID == 2) // Kill with knockback direction
            {
                Kill(new Vector2(afParams[0], afParams[1]));
            }
        }

        /// <summary>
        /// Returns without calling the base, so generic outside instructions have no effect on this
        /// pet.
        /// </summary>
        public override void OnGenericOutsideInstruction(int iID)
        {
            return;
        }
    }
}
