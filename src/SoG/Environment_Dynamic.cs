/*
 * Defines six DynamicEnvironment level objects that the game drives through Setup, Update and
 * network callbacks: two pushable puzzle blocks, three timed ground fields that act on players
 * standing in a collider, and a launcher that fires rockets at random points inside target
 * rectangles. The pushable blocks build up push pressure from players walking into them. Past a
 * threshold, the host probes for static obstacles, broadcasts a direction code and steps the block
 * one unit per update to its target. Each timed field counts updates, fades over its last 60 and
 * then flags itself for destruction. Host-only work is gated on the network role, and clients
 * follow through network instructions or by stepping toward the server position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Pushable block. Pushes build up in v2PushDir, CheckPushDir turns a large enough push into a
    /// one-tile move, and Update animates that move on host and clients alike. When push mode is
    /// off, Update also switches animations depending on whether any player stands on its
    /// colliders.
    /// </summary>
    public class SeasonChangeWaterPuzzleBlock : DynamicEnvironment
    {
        /// <summary>
        /// 0 means at rest and accepting pushes; 1 means moving toward v2TargetPos. Any nonzero
        /// value blocks new pushes and pauses the push decay.
        /// </summary>
        public int iInTravel = 0;
        /// <summary>
        /// Made flat and put on layers 1, 20 and 21 in Setup. CheckPushDir also offsets them
        /// briefly to probe for obstacles.
        /// </summary>
        public List<BoxCollider> lxColliderPieces = new List<BoxCollider>();
        /// <summary>
        /// Built-up push: +2 along the player's facing for each qualifying collision and -1 per
        /// axis for each update at rest. If the collision fires once per update, the net gain is 1
        /// per update, so crossing 40 takes about 41 updates of pushing.
        /// </summary>
        public Vector2 v2PushDir = Vector2.Zero;
        public Vector2 v2TargetPos = Vector2.Zero;
        public Vector2 v2TravelDir = Vector2.Zero;
        /// <summary>
        /// Move length that OnNetworkInstruction uses to compute the target. CheckPushDir in this
        /// class uses a literal 20 instead.
        /// </summary>
        public int iPushLength = 20;
        /// <summary>
        /// Optional overlay. Update hides it whenever the main animation is not 0.
        /// </summary>
        public AnimatedRenderComponent xExtraRC;

        /// <summary>
        /// When false, Update tests player overlap and drives the 2→4 and 5→6 animation switches.
        /// </summary>
        public bool bIsInPushMode = true;

        public override void Setup()
        {
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
            if (xExtraRC != null)
            {
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xExtraRC);
                // Starts the overlay on animation 0, the state in which Update makes it visible.
                xExtraRC.SwitchAnimation(0);
            }
            for (int i = 0; i < lxColliderPieces.Count; i++)
            {
                lxColliderPieces[i].bIsFlatCollider = true;
                lxColliderPieces[i].ibitLayers = Utility.CreateIntMask(1, 20, 21);
                lxColliderPieces[i].bTriggerPushAnimation = true;
            }
        }
        /// <summary>
        /// Only counts a player whose facing matches the direction closest to the collision normal,
        /// i.e. one actually walking into the block. Clients never build up push, so only the host
        /// decides when the block moves.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            if (iInTravel != 0)
                return;

            if (xCollisionData.xOtherEntity is PlayerEntity &&
                Utility.ConvertV2DirectionToClosestAnimationDirection(xCollisionData.v2CollisionNormal) == (xCollisionData.xOtherEntity as PlayerEntity).byAnimationDirection)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    v2PushDir += Utility.AnimationDirectionToVector2((xCollisionData.xOtherEntity as PlayerEntity).byAnimationDirection) * 2;
                    CheckPushDir();
                }
            }
        }
        /// <summary>
        /// Each axis is tested against ±40 in the order X then Y, so a later hit overrides an
        /// earlier one. For example, a push of (45, -50) ends with travel direction (0, -1).
        /// </summary>
        public void CheckPushDir()
        {
            if (iInTravel != 0)
                return;

            bool bTravel = false;
            float targetValue = 40;

            if (v2PushDir.X < -targetValue)
            {
                bTravel = true;
                v2TravelDir = new Vector2(-1, 0);
            }
            if (v2PushDir.X > targetValue)
            {
                bTravel = true;
                v2TravelDir = new Vector2(1, 0);
            }
            if (v2PushDir.Y < -targetValue)
            {
                bTravel = true;
                v2TravelDir = new Vector2(0, -1);
            }
            if (v2PushDir.Y > targetValue)
            {
                bTravel = true;
                v2TravelDir = new Vector2(0, 1);
            }

            if (bTravel)
            {
                // Target is one 20-unit tile along the travel direction from the current position.
                v2TargetPos = xTransform.v2Pos + (v2TravelDir * 20);

                //Safety check - don't allow pushing anything through the previous block,
                // since this cannot be reversed without devastating consequences.
                bool bIntersectionFound = false;
                // Each piece is shifted 10 units, half the move, along the travel direction and
                // tested against static collision, then shifted back so its resting offset is
                // unchanged whatever the result.
                for (int i = 0; i < lxColliderPieces.Count; i++)
                {
                    lxColliderPieces[i].xLocalTransform.v2Pos += v2TravelDir * 10f;
                    if (Program.game._CollisionMaster_CheckVsStatic(lxColliderPieces[i]))
                        bIntersectionFound = true;
                    lxColliderPieces[i].xLocalTransform.v2Pos -= v2TravelDir * 10f;
                }

                if (!bIntersectionFound)
                {
                    // Direction codes are 0 up, 1 right, 2 down and 3 left. They must match the
                    // decoding in OnNetworkInstruction.
                    if (v2TravelDir == new Vector2(0, 1))
                        SendNetworkInstruction(0, 2);
                    else if (v2TravelDir == new Vector2(0, -1))
                        SendNetworkInstruction(0, 0);
                    else if (v2TravelDir == new Vector2(1, 0))
                        SendNetworkInstruction(0, 1);
                    else if (v2TravelDir == new Vector2(-1, 0))
                        SendNetworkInstruction(0, 3);

                    // Host starts its own move here. While iInTravel is 1, both collisions and
                    // decay are skipped, so v2PushDir stays frozen.
                    iInTravel = 1;
                    // Keeps 90% of the push. For example, 41 becomes 36.9, just under the
                    // threshold, so continued pushing after arrival needs only about 4 more units
                    // to chain the next move.
                    v2PushDir *= .9f;
                }
                else
                    v2PushDir /= 2;
            }
        }

        /// <summary>
        /// Runs in a fixed order: overlay update, push decay, travel step, occupancy check, then
        /// network position sync.
        /// </summary>
        public override void Update()
        {
            if (xExtraRC != null)
            {
                xExtraRC.Update();
                // The overlay copies the main alpha only while the main animation is 0; otherwise
                // it is fully transparent.
                if (xRenderComponent.iActiveAnimation != 0)
                    xExtraRC.fAlpha = 0;
                else
                    xExtraRC.fAlpha = xRenderComponent.fAlpha;
            }

            if (iInTravel == 0)
            {
                // Moves each axis one unit toward zero. A fractional remainder such as 0.5 flips
                // between 0.5 and -0.5 on each update, far below the threshold.
                if (v2PushDir.X < 0)
                    v2PushDir.X += 1f;
                else if (v2PushDir.X > 0)
                    v2PushDir.X -= 1f;
                if (v2PushDir.Y < 0)
                    v2PushDir.Y += 1f;
                else if (v2PushDir.Y > 0)
                    v2PushDir.Y -= 1f;
            }
            if (iInTravel == 1)
            {
                // One unit per update, so a 20-unit move arrives after 20 updates. The distance
                // check snaps to the exact target to drop float drift and ends the travel.
                xTransform.v2Pos += v2TravelDir * 1;
                if (Vector2.Distance(xTransform.v2Pos, v2TargetPos) < 1)
                {
                    xTransform.v2Pos = v2TargetPos;
                    iInTravel = 0;
                }
            }

            if (!bIsInPushMode)
            {
                bool bIntersection = false;

                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    // A temporary radius-5 sphere at each player's position, on every layer,
                    // stands in for that player in the overlap test against every collider piece.
                    SphereCollider xPlayer = new SphereCollider(5, xView.xEntity.xTransform.v2Pos, 0, xView.xEntity);
                    xPlayer.ibitLayers = int.MaxValue;

                    foreach (BoxCollider xCol in lxColliderPieces)
                        bIntersection |= Program.game.xCollisionMaster.TryCollision(xPlayer, xCol);
                }
                // Only animations 2 and 5 react: 2 moves to 4 when someone stands on the block,
                // and 5 moves to 6 when nobody does. Any other animation is left alone.
                if (bIntersection && xRenderComponent.iActiveAnimation == 2)
                {
                    xRenderComponent.SwitchAnimation(4);
                }
                else if (!bIntersection && xRenderComponent.iActiveAnimation == 5)
                {
                    xRenderComponent.SwitchAnimation(6);
                }
            }

            // A client lets its own travel finish first, then walks one unit per update toward
            // v2ServerPos. Any other role publishes its position into v2ServerPos each update.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                float fMoveSpeed = 1;

                if (iInTravel != 0)
                    return;

                // Snaps when closer than one step so the walk never overshoots the server
                // position.
                if (Vector2.Distance(xTransform.v2Pos, xTransform.v2ServerPos) < fMoveSpeed)
                    xTransform.v2Pos = xTransform.v2ServerPos;
                else
                {
                    Vector2 v2MoveDirection = Utility.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);
                    xTransform.v2Pos += v2MoveDirection * fMoveSpeed;
                }
            }
            else
                xTransform.v2ServerPos = xTransform.v2Pos;

        }

        /// <summary>
        /// Instruction 0 is a move, with p_af[1] as the direction code. An unknown code leaves the
        /// previous v2TravelDir in place. The target is computed from the receiver's current
        /// position.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                if (p_af[1] == 0)
                    v2TravelDir = new Vector2(0, -1);
                else if (p_af[1] == 1)
                    v2TravelDir = new Vector2(1, 0);
                else if (p_af[1] == 2)
                    v2TravelDir = new Vector2(0, 1);
                else if (p_af[1] == 3)
                    v2TravelDir = new Vector2(-1, 0);

                v2TargetPos = xTransform.v2Pos + (v2TravelDir * iPushLength);
                iInTravel = 1;
            }
        }
    }
    /// <summary>
    /// Same push, probe, travel and client-sync flow as SeasonChangeWaterPuzzleBlock, but with
    /// 19-unit moves. It has no occupancy check, and its overlay is updated without being hidden.
    /// </summary>
    public class SeasonChangeUniqueFloatingPuzzleBlock : DynamicEnvironment
    {
        public int iInTravel = 0;
        public List<BoxCollider> lxColliderPieces = new List<BoxCollider>();
        public Vector2 v2PushDir = Vector2.Zero;
        public Vector2 v2TargetPos = Vector2.Zero;
        public Vector2 v2TravelDir = Vector2.Zero;
        /// <summary>
        /// At one unit per update, a 19-unit move arrives after 19 updates. Both CheckPushDir and
        /// OnNetworkInstruction read this value.
        /// </summary>
        public int iPushLength = 19;
        public AnimatedRenderComponent xExtraRC;
        public bool bInWater;

        public override void Setup()
        {
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
            if (xExtraRC != null)
            {
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xExtraRC);
                xExtraRC.SwitchAnimation(0);
            }
            for (int i = 0; i < lxColliderPieces.Count; i++)
            {
                lxColliderPieces[i].bIsFlatCollider = true;
                lxColliderPieces[i].ibitLayers = Utility.CreateIntMask(1, 20, 21);
                lxColliderPieces[i].bTriggerPushAnimation = true;
            }
        }

        /// <summary>
        /// Same facing test and host-only build-up as in the water block.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            if (iInTravel != 0)
                return;

            if (xCollisionData.xOtherEntity is PlayerEntity &&
                Utility.ConvertV2DirectionToClosestAnimationDirection(xCollisionData.v2CollisionNormal) == (xCollisionData.xOtherEntity as PlayerEntity).byAnimationDirection)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    v2PushDir += Utility.AnimationDirectionToVector2((xCollisionData.xOtherEntity as PlayerEntity).byAnimationDirection) * 2;
                    CheckPushDir();
                }
            }
        }

        /// <summary>
        /// Same thresholds, override order, probe and direction codes as the water block's
        /// CheckPushDir.
        /// </summary>
        public void CheckPushDir()
        {
            if (iInTravel != 0)
                return;

            bool bTravel = false;
            float targetValue = 40;

            if (v2PushDir.X < -targetValue)
            {
                bTravel = true;
                v2TravelDir = new Vector2(-1, 0);
            }
            if (v2PushDir.X > targetValue)
            {
                bTravel = true;
                v2TravelDir = new Vector2(1, 0);
            }
            if (v2PushDir.Y < -targetValue)
            {
                bTravel = true;
                v2TravelDir = new Vector2(0, -1);
            }
            if (v2PushDir.Y > targetValue)
            {
                bTravel = true;
                v2TravelDir = new Vector2(0, 1);
            }

            if (bTravel)
            {
                // Uses iPushLength here, so host and clients compute the same 19-unit target.
                v2TargetPos = xTransform.v2Pos + (v2TravelDir * iPushLength);

                //Safety check - don't allow pushing anything through the previous block,
                // since this cannot be reversed without devastating consequences.
                bool bIntersectionFound = false;
                for (int i = 0; i < lxColliderPieces.Count; i++)
                {
                    lxColliderPieces[i].xLocalTransform.v2Pos += v2TravelDir * 10f;
                    if (Program.game._CollisionMaster_CheckVsStatic(lxColliderPieces[i]))
                        bIntersectionFound = true;
                    lxColliderPieces[i].xLocalTransform.v2Pos -= v2TravelDir * 10f;
                }

                if (!bIntersectionFound)
                {
                    if (v2TravelDir == new Vector2(0, 1))
                        SendNetworkInstruction(0, 2);
                    else if (v2TravelDir == new Vector2(0, -1))
                        SendNetworkInstruction(0, 0);
                    else if (v2TravelDir == new Vector2(1, 0))
                        SendNetworkInstruction(0, 1);
                    else if (v2TravelDir == new Vector2(-1, 0))
                        SendNetworkInstruction(0, 3);

                    iInTravel = 1;
                    v2PushDir *= .9f;
                }
                else
                    v2PushDir /= 2;
            }
        }

        /// <summary>
        /// Same decay, travel and sync steps as the water block, without the overlay alpha rule or
        /// the occupancy check.
        /// </summary>
        public override void Update()
        {
            if (xExtraRC != null)
            {
                xExtraRC.Update();
            }

            if (iInTravel == 0)
            {
                if (v2PushDir.X < 0)
                    v2PushDir.X += 1f;
                else if (v2PushDir.X > 0)
                    v2PushDir.X -= 1f;
                if (v2PushDir.Y < 0)
                    v2PushDir.Y += 1f;
                else if (v2PushDir.Y > 0)
                    v2PushDir.Y -= 1f;
            }
            if (iInTravel == 1)
            {
                xTransform.v2Pos += v2TravelDir * 1;
                if (Vector2.Distance(xTransform.v2Pos, v2TargetPos) < 1)
                {
                    xTransform.v2Pos = v2TargetPos;
                    iInTravel = 0;
                }
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                float fMoveSpeed = 1;

                if (iInTravel != 0)
                    return;

                if (Vector2.Distance(xTransform.v2Pos, xTransform.v2ServerPos) < fMoveSpeed)
                    xTransform.v2Pos = xTransform.v2ServerPos;
                else
                {
                    Vector2 v2MoveDirection = Utility.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);
                    xTransform.v2Pos += v2MoveDirection * fMoveSpeed;
                }
            }
            else
                xTransform.v2ServerPos = xTransform.v2Pos;

        }

        /// <summary>
        /// Decodes the same direction codes as the water block and starts a 19-unit move.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                if (p_af[1] == 0)
                    v2TravelDir = new Vector2(0, -1);
                else if (p_af[1] == 1)
                    v2TravelDir = new Vector2(1, 0);
                else if (p_af[1] == 2)
                    v2TravelDir = new Vector2(0, 1);
                else if (p_af[1] == 3)
                    v2TravelDir = new Vector2(-1, 0);

                v2TargetPos = xTransform.v2Pos + (v2TravelDir * iPushLength);
                iInTravel = 1;
            }
        }
    }
    /// <summary>
    /// Timed slowing patch. The host re-applies a move-speed debuff to each player whose movement
    /// collider overlaps colDebuffCollider, and the debuff grows stronger with more active enemies.
    /// </summary>
    public class SlowErSlime : DynamicEnvironment
    {
        /// <summary>
        /// Reference to the game's player dictionary, taken once at construction.
        /// </summary>
        Dictionary<long, PlayerView> dixPlayers;
        /// <summary>
        /// Fixed at construction from the network role at that moment.
        /// </summary>
        bool bClient;
        int iCounter;

        public Collider colDebuffCollider;
        
        /// <summary>
        /// Lifetime in updates. The last 60 of them are a fade-out.
        /// </summary>
        public int iDeath = 1200;
        /// <summary>
        /// Subtracted from the debuff factor once for each active enemy.
        /// </summary>
        public float fAddPerEnemy = .01f;
        public float fMoveSpeedDebuff = .75f;
        public float fMoveSpeedDebuffMinimum = .1f;

        public SlowErSlime()
        {
            dixPlayers = Program.GetTheGame().dixPlayers;
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                bClient = true;
        }

        public override void Update()
        {
            iCounter++;
            if (iCounter > iDeath - 60)
            {
                // With iDeath 1200, the fade starts once the counter passes 1140. At 1170 alpha is
                // 1 - 30/60 = 0.5, and at 1200 the patch is flagged for destruction and stops
                // here.
                xRenderComponent.fAlpha = 1f - (iCounter - (iDeath - 60f)) / (60f);
                if (iCounter >= iDeath)
                {
                    bToBeDestroyed = true;
                    return;
                }
            }
            // Clients only fade and expire; the debuff is applied by the host alone.
            if (bClient)
                return;

            foreach(PlayerView xView in dixPlayers.Values)
                if (Program.GetTheGame().xCollisionMaster.TryCollision(colDebuffCollider, xView.xEntity.xCollisionComponent.xMovementCollider))
                {
                    float fFactor = fMoveSpeedDebuff;
                    // For example, 0.75 - 0.01 × 10 enemies = 0.65. With 66 enemies the result is
                    // 0.09, which is clamped to the 0.1 minimum.
                    fFactor -= fAddPerEnemy * Program.GetTheGame().xEntityMaster.lxActiveEnemies.Count;
                    if (fFactor < fMoveSpeedDebuffMinimum)
                        fFactor = fMoveSpeedDebuffMinimum;

                    // Added again on every update the overlap lasts.
                    xView.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(4, fFactor));
                }
        }

        public override void Setup()
        {
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xRenderComponent);
            // Marks the patch to be created over the network as well.
            bInstantiateInNetwork = true;
        }
    }
    /// <summary>
    /// Timed slippery patch. Overlapping players get the Slipping status; the host records it as a
    /// status effect and a client records it in its own tracker. Its counter, lifetime and collider
    /// are serialized so that a client copy fades and expires in step with the host.
    /// </summary>
    public class SlipperySurface : DynamicEnvironment
    {
        Dictionary<long, PlayerView> dixPlayers;
        bool bClient;
        /// <summary>
        /// Public and serialized so a client copy starts at the host's count and fades at the same
        /// time.
        /// </summary>
        public int iCounter;

        public Collider colDebuffCollider;
        public int iDeath = 1200;
        /// <summary>
        /// False stops the status from being applied while the patch still fades and expires.
        /// </summary>
        public bool bActivated = true;
        public float fMoveSpeedDebuff = .6f;

        public SlipperySurface()
        {
            dixPlayers = Program.GetTheGame().dixPlayers;
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                bClient = true;
        }

        public override void Update()
        {
            iCounter++;
            if (iCounter > iDeath - 60)
            {
                xRenderComponent.fAlpha = 1f - (iCounter - (iDeath - 60f)) / (60f);
                if (iCounter >= iDeath)
                {
                    bToBeDestroyed = true;
                    return;
                }
            }
            if (!bActivated)
            {
                return;
            }
            foreach (PlayerView xView in dixPlayers.Values)            
                if (Program.GetTheGame().xCollisionMaster.TryCollision(colDebuffCollider, xView.xEntity.xCollisionComponent.xMovementCollider))
                {
                    // Unlike SlowErSlime, this loop also runs on clients, which only write the
                    // client-side tracker entry with value 10.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Slipping, new BaseStats.EBuffFloat(10, 0.0f, EquipmentInfo.StatEnum.ATK, true));
                    }
                    else
                    {
                        xView.xEntity.xBaseStats.denxClientBuffTracker[BaseStats.StatusEffectSource.Slipping] = new HudRenderComponent.Cint(10);
                    }
                }
        }

        /// <summary>
        /// Write order is counter, lifetime, collider. ReadNetworkInstanceInfo must read in exactly
        /// this order.
        /// </summary>
        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
            om.Write(iCounter);
            om.Write(iDeath);
            
            Collider.WriteBasic(om, colDebuffCollider);
        }

        /// <summary>
        /// Mirrors the write order, then registers the received copy with a SeasonChangeBagman if
        /// one exists.
        /// </summary>
        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
            iCounter = msg.ReadInt32();
            iDeath = msg.ReadInt32();
            colDebuffCollider = Collider.ReadBasic(msg);

            //Ensure that the Bagman is told about it now
            Bagmen.SeasonChangeBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
            if (xBagman != null)
                xBagman.AddAffectedEntity(this);
        }

        public override void Setup()
        {
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xRenderComponent);
            // Not network-instantiated while the level is zoning.
            if(!Program.game.xLevelMaster.xZoningHelper.IsZoning)
                bInstantiateInNetwork = true;
        }
    }

    /// <summary>
    /// The host counts updates and, from 60 updates after activation, periodically switches to the
    /// fire animation and tells clients to do the same. The animation event with value 0 then fires
    /// the real rocket on the host, and the rocket's spell ID is sent so clients spawn a matching
    /// spell.
    /// </summary>
    public class RocketLauncher : DynamicEnvironment
    {
        public int iCounter = 0;
        public int iActivateAt = 0;
        public int iRocketCooldown = 0;
        public SpriteEffects enFlipped;
        /// <summary>
        /// An empty array makes the parameterless FireRocket do nothing.
        /// </summary>
        public Rectangle[] arecTargetAreas; //each of these stand for an area that can be targeted.

        public bool bActive = true;

        /// <summary>
        /// Needs xRenderComponent to exist. With FlipHorizontally, every animation gets the flip as
        /// well as the component.
        /// </summary>
        public void SetInfo(int iActivateAt, int iRocketCooldown, SpriteEffects enFlippedIsLeft, params Rectangle[] targetAreas)
        {
            enFlipped = enFlippedIsLeft;
            this.iActivateAt = iActivateAt;
            this.iRocketCooldown = iRocketCooldown;
            arecTargetAreas = targetAreas;
            xRenderComponent.enSpriteEffect = enFlippedIsLeft;
            if (enFlippedIsLeft == SpriteEffects.FlipHorizontally)
            {
                foreach (Animation xAni in xRenderComponent.dixAnimations.Values)
                {
                    xAni.enSpriteEffect = enFlippedIsLeft;
                }
            }
        }

        public override void Update()
        {
            iCounter++;
            if (!bActive)
                return;
            // Enters animation 1 on the exact activation update.
            if(iCounter == iActivateAt)
                xRenderComponent.SwitchAnimation(1);
            if (iCounter >= iActivateAt + 60)
            {
                // Host only. For example, with iActivateAt 100 and cooldown 120, firing is allowed
                // from counter 160, and (counter + 100) % 120 is first 0 at 260, then every 120
                // updates.
                if ((iCounter+ iActivateAt) % iRocketCooldown == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xRenderComponent.SwitchAnimation(3);//fireanim
                    // Instruction 1 makes clients play the fire animation too.
                    SendNetworkInstruction(1);
                }
            }
            
        }

        /// <summary>
        /// Stops all firing. The counter keeps running, but Update returns before any animation or
        /// firing check.
        /// </summary>
        public void ShutDown()
        {
            bActive = false;
            xRenderComponent.SwitchAnimation(4);
        }

        public void FireRocket()
        {
            if(arecTargetAreas.Length==0)
                return; //with no input, best rocket is none.
            // Picks a random area and then a point in it using the logic RNG. Next(Width) yields X
            // up to X + Width - 1, and likewise for Y.
            Rectangle rec = arecTargetAreas[CAS.RandomInLogic.Next(arecTargetAreas.Length)];
            Vector2 v2EndTarget = new Vector2(rec.X + CAS.RandomInLogic.Next(rec.Width), rec.Y + CAS.RandomInLogic.Next(rec.Height));
            float fVelocity = 5.0f;
            FireRocket(v2EndTarget, fVelocity);
        }

        /// <summary>
        /// An event value of 0 marks the moment to fire. Only the host spawns the rocket; clients
        /// get it through instruction 0.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)//rocket smoke events
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    FireRocket();
            }
        }

        /// <summary>
        /// Instruction 0 carries spell ID, target X, target Y and velocity in p_af[1..4].
        /// Instruction 1 only plays the fire animation, and only while the launcher is still
        /// active.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                FireRocketClient((ushort)p_af[1], new Vector2(p_af[2], p_af[3]), p_af[4]);
            }
            if (p_af[0] == 1)
            {
                if(this.bActive)
                    xRenderComponent.SwitchAnimation(3);//fireanim
            }
        }

        /// <summary>
        /// Host-side shot: it spawns the spell and smoke, aims it, sets damage and knockback, then
        /// sends the spell ID and target so clients build the same rocket.
        /// </summary>
        public void FireRocket(Vector2 v2EndTarget, float fVelocity)
        {
            Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_MissileFire_B");

            // -1 when flipped mirrors both the start offset and the launch direction.
            int x = xRenderComponent.enSpriteEffect == SpriteEffects.FlipHorizontally ? -1 : 1;
            Vector2 v2Start = xTransform.v2Pos + new Vector2(7*x, -26);
            // Normalizing (±0.5, -0.5) gives about (±0.707, -0.707): 45 degrees upward toward the
            // facing side.
            Vector2 v2Direction = Utility.Normalize(new Vector2(0.5f * x, -0.5f));

            _EnemySpells_Rocket xSpell = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_Rocket, this, v2Start, false) as _EnemySpells_Rocket;
            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Start, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketSmoke,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xSpell.v2EndTarget = v2EndTarget;
            xSpell.v2Direction = v2Direction;
            xSpell.v2FireDirection = v2Direction;
            xSpell.fVelocity = fVelocity;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // For example, a difficulty modifier of 3 gives 50 + 6 = 56 base damage.
                xSpell.xAttackPhasePlayer.xStats.iBaseDamage = 50 + Program.game._Enemy_GetDifficultyModifier() *2;
                xSpell.xAttackPhasePlayer.xStats.fKnockBack = 15f;
            }

            xSpell.xRenderComponent.fRotation = -Utility.Vector2ToRadians(v2Direction) + (float)Math.PI;
            // The spell's iID lets the client create its copy under the same ID.
            SendNetworkInstruction(0, xSpell.iID, v2EndTarget.X, v2EndTarget.Y, fVelocity);
        }

        /// <summary>
        /// Client replica of the host shot. It reuses the host's spell ID and target, starts from
        /// offset (5x, -22) rather than (7x, -26), and sends nothing.
        /// </summary>
        public void FireRocketClient(ushort iID, Vector2 v2EndTarget, float fVelocity)
        {
            Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_MissileFire_B");

            int x = xRenderComponent.enSpriteEffect == SpriteEffects.FlipHorizontally ? -1 : 1;
            Vector2 v2Start = xTransform.v2Pos + new Vector2(5*x, -22);
            Vector2 v2Direction = Utility.Normalize(new Vector2(0.5f * x, -0.5f));

            _EnemySpells_Rocket xSpell = Program.game._EntityMaster_AddSpellInstance(iID, SpellCodex.SpellTypes._EnemySpells_Rocket, this, v2Start, false) as _EnemySpells_Rocket;
            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Start, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamRocketSmoke,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xSpell.v2EndTarget = v2EndTarget;
            xSpell.v2Direction = v2Direction;
            xSpell.v2FireDirection = v2Direction;
            xSpell.fVelocity = fVelocity;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xSpell.xAttackPhasePlayer.xStats.iBaseDamage = 50 + Program.game._Enemy_GetDifficultyModifier() * 2;
                xSpell.xAttackPhasePlayer.xStats.fKnockBack = 15f;
            }
            xSpell.xRenderComponent.fRotation = -Utility.Vector2ToRadians(v2Direction) + (float)Math.PI;
        }
    }

    /// <summary>
    /// Timed crystal field. It spawns gathering particles while in animation 0 and suction
    /// particles while in animation 1. While activated, the host halves the speed of overlapping
    /// players and pulls them toward the collider's center.
    /// </summary>
    public class CrystalForceField : DynamicEnvironment
    {
        Dictionary<long, PlayerView> dixPlayers;
        bool bClient;
        int iCounter;
        /// <summary>
        /// Set once Disable has run.
        /// </summary>
        public bool bDisableCalled;

        public Collider colDebuffCollider;
        public int iDeath = 1200;
        public bool bActivated = true; 
        public float fMoveSpeedDebuff = .6f;

        public CrystalForceField()
        {
            dixPlayers = Program.GetTheGame().dixPlayers;
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                bClient = true;
        }

        /// <summary>
        /// Instruction 0 runs Disable, which itself sends instruction 0 again.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
                Disable();
        }

        public void Disable()
        {
            bDisableCalled = true;
            bActivated = false;
            // IgnoreIfPlaying leaves animation 2 running rather than restarting it if it is
            // already active.
            xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
            SendNetworkInstruction(0);
        }

        public override void Update()
        {
            iCounter++;
            if (iCounter > iDeath - 60)
            {
                xRenderComponent.fAlpha = 1f - (iCounter - (iDeath - 60f)) / (60f);
                if (iCounter >= iDeath)
                {
                    bToBeDestroyed = true;
                    return;
                }
            }
            // Particle placement uses the visual RNG, so it does not touch the logic RNG.
            Random rand = Program.GetTheGame().randomInVisual;
            if (xRenderComponent.iActiveAnimation == 1)
            {
                // Every 5th update in animation 1, one particle, variant A or B with equal chance,
                // spawns 10 to 30 units from the center.
                if (iCounter % 5 == 0)
                {
                    SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Crystal_SlowEffectSuckParticleA;
                    if (rand.Next(2) == 0)
                        enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Crystal_SlowEffectSuckParticleB;

                    float fDistFromCenter = (float)rand.NextDouble() * 20f + 10;
                    // Angle is one of 1000 evenly spaced steps around the full circle.
                    float fAngle = rand.Next(1000)/1000f;
                    fAngle *= (float)Math.PI*2f;
                    Vector2 v2Direction = Utility.RadiansToVector2(fAngle);
                    Vector2 v2PositionToSpawnAt = xTransform.v2Pos + v2Direction * fDistFromCenter;
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2PositionToSpawnAt, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
            }
            else if(xRenderComponent.iActiveAnimation == 0 && iCounter < 35)
            {
                int iFrequency = 5;
                // Integer division gives interval 6 for counter up to 7, 5 for 8–15, 4 for 16–23,
                // 3 for 24–31 and 2 for 32–34.
                iFrequency = 6 - iCounter / 8; //more frequent spawns on start
                if (iFrequency < 1)
                    iFrequency = 1;
                if (iCounter % iFrequency == 0)
                {
                    float fDistFromCenter = (float)rand.NextDouble() * 20f + 20;
                    float fAngle = rand.Next(1000)/1000f;
                    fAngle *= (float)Math.PI*2f;
                    Vector2 v2Direction = Utility.RadiansToVector2(fAngle);
                    Vector2 v2PositionToSpawnAt = xTransform.v2Pos + v2Direction * fDistFromCenter;
                    // Spawns 20 to 40 units out, moving inward at distance/24 per update, so each
                    // particle reaches the center after 24 updates.
                    Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PositionToSpawnAt,
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Crystal_SlowEffectAppearParticle, 
                        -v2Direction * (fDistFromCenter / 24f),//make it come together in 24 frames
                        30));
                }
            }

            // Clients and disabled fields do only the visuals and the fade.
            if (bClient || !bActivated)
                return;

            foreach (PlayerView xView in dixPlayers.Values)
                if (Program.GetTheGame().xCollisionMaster.TryCollision(colDebuffCollider, xView.xEntity.xCollisionComponent.xMovementCollider))
                {
                    // Halves move speed, added again on every update the overlap lasts.
                    xView.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(4, 0.5f));
                    // Players within 4 units of the center get no pull. Others get a smooth push
                    // of 2 units toward the center, which is also sent over the network.
                    if (Vector2.Distance(colDebuffCollider.WorldPosition, xView.xEntity.xTransform.v2Pos) > 4f)
                    {
                        xView.xEntity.xTransform.v2SmoothPush = Utility.Normalize(colDebuffCollider.WorldPosition - xView.xEntity.xTransform.v2Pos)*2f;
                        Program.game._CollisionMaster_SendPlayerPushback(xView.xEntity, xView.xEntity.xTransform.v2SmoothPush);
                    }
                }
        }

        public override void Setup()
        {
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xRenderComponent);
        }
    }

}
