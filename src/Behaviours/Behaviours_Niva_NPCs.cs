/*
 * Two enemy behaviours drive non-combat characters. NPC_GenericWalker moves its owner through a
 * looping list of waypoints and pauses at each one with an animation. It halts while a player
 * blocks its path, and after an interaction it waits until no player has been close for a while.
 * NPC_GhostShip_OldManOrWoman keeps its owner drifting near a followed player: a pull that grows
 * with distance, a slow wandering drift, copied alpha and height, a teleport when it falls far
 * behind, and left or right facing. Its constructor subscribes to game events, and its
 * level-unload handler removes them and its two chat bubbles.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;


namespace Behaviours
{
    public class NPC_GenericWalker : EnemyBehaviour
    {
        /// <summary>
        /// Waypoints are visited in index order and wrap back to index 0. With an empty list the
        /// NPC never moves, and OnUpdate only syncs the server position.
        /// </summary>
        public List<Vector2> lv2Stops = new List<Vector2>();

        /// <summary>
        /// Both lists are read modulo their own count, so they may be shorter than lv2Stops; with 3
        /// pauses and 5 stops, stop 4 uses pause 1. An animation value below 4 is played as given;
        /// 4 or more keeps the current facing direction.
        /// </summary>
        public List<ushort> liAnimationAtStops = new List<ushort>();
        public List<ushort> liPauseAtStops = new List<ushort>();

        /// <summary>
        /// iNextStopIndex is the waypoint being walked to. iStopFor counts down the remaining pause
        /// ticks; zero or less means the NPC is walking.
        /// </summary>
        public int    iNextStopIndex;
        public int    iStopFor;
        /// <summary>
        /// When this is anything but exactly 1, each pause becomes a random value in [0,
        /// fRandomizeStops * pause); with 2 and a pause of 60 that is 0 to 119 ticks.
        /// </summary>
        public float fRandomizeStops = 1;

        /// <summary>
        /// When this index is reached, the pause is set to 10,000,000 ticks. The default -1 never
        /// matches, because stop indices start at 0.
        /// </summary>
        public int iStopPermanentlyNextTimeIndexReached = -1;
        public ushort iAnimationAtPermanentStop = 2;

        public NPC_GenericWalker( Enemy xEnemy ) : base()
        {
            xOwner = xEnemy;
        }
        /// <summary>
        /// Probes a point 17 units ahead toward the next stop and reports whether any player is
        /// near it. The radius is 10 while walking and 20 once already blocked, so a player about
        /// 15 units away cannot start a block but does keep an existing one.
        /// </summary>
        public bool CheckForBlock()
        {
            var v2Direction = Utility.Normalize(lv2Stops[iNextStopIndex] - xOwner.xTransform.v2Pos);
            var v2CheckAt = xOwner.xTransform.v2Pos + v2Direction * 17;

            float fLimit = 10 + (bBlockStopped?10:0);
            foreach (var v in Program.game.dixPlayers.Values)
            {
                if (Vector2.Distance(v.xEntity.xTransform.v2Pos, v2CheckAt) < fLimit)
                {
                    return true;
                }
            }
            return false;
        }
        public bool bBlockStopped = false;
        /// <summary>
        /// States are checked in priority order: talk stop, block stop, walking (iStopFor &lt;= 0),
        /// then counting down a pause.
        /// </summary>
        public override void OnUpdate()
        {
            if (lv2Stops.Count == 0)
            {
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                return;
            }
            // The counter counts consecutive ticks with no player within 35 units, and any close
            // player resets it. After 40 such ticks both stop flags clear and walking resumes.
            if (bTalkStopped)
            {
                const int iStopDistance = 35;
                iLeashAwayCounter++;

                foreach (var v in Program.game.dixPlayers.Values)
                {
                    if (Vector2.Distance(v.xEntity.xTransform.v2Pos, xOwner.xTransform.v2Pos) < iStopDistance)
                    {
                        iLeashAwayCounter = 0;
                        break;
                    }
                }
                if (iLeashAwayCounter >= 40)
                {
                    bTalkStopped = false;
                    bBlockStopped = false;
                    iLeashAwayCounter = 0;
                }
            }
            else if (bBlockStopped)
            {
                var v2Direction = Utility.Normalize(lv2Stops[iNextStopIndex] - xOwner.xTransform.v2Pos);
                // A block ends only once the probe point, using the wider 20-unit radius, is
                // clear.
                if (!CheckForBlock())
                {
                    bBlockStopped = false;
                }
            }
            else if (iStopFor <= 0)
            {
                var v2Direction = Utility.Normalize(lv2Stops[iNextStopIndex] - xOwner.xTransform.v2Pos);
                var dir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction);

                // On a block the NPC switches to the standing animation for its facing and returns
                // before moving. That return also skips the server-position sync at the end.
                if (CheckForBlock())
                {
                    bBlockStopped = true;
                    xOwner.xRenderComponent.SwitchAnimation(dir);
                    return;
                }
                // Walking animations sit 4 above the standing ones for the same direction.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(4+dir));

                xOwner.xTransform.v2Pos += v2Direction * xOwner.xBaseStats.fMovementSpeed;

                // Arrival counts when less than one step remains. With speed 2 and 1.5 units left,
                // the stop is reached here rather than overshot and re-approached on later ticks.
                if ( Vector2.Distance(xOwner.xTransform.v2Pos, lv2Stops[iNextStopIndex]) < xOwner.xBaseStats.fMovementSpeed )
                {
                    var iStopThisTime = liPauseAtStops[iNextStopIndex % liPauseAtStops.Count];

                    if ( fRandomizeStops != 1.0f)
                    {
                        iStopFor = (int)(CAS.RandomInLogic.NextDouble() * fRandomizeStops * iStopThisTime);
                    }
                    else
                        iStopFor = iStopThisTime;

                    var iAnim = liAnimationAtStops[iNextStopIndex % liAnimationAtStops.Count];

                    if (iAnim < 4)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(iAnim);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation( xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection);
                    }

                    // This overrides the pause and animation that were just chosen.
                    if (iNextStopIndex == iStopPermanentlyNextTimeIndexReached)
                    {
                        iStopFor = 10000000;
                        xOwner.xRenderComponent.SwitchAnimation(iAnimationAtPermanentStop);
                    }
                }
            }
            else
            {
                // The index advances only when the countdown lands exactly on 0. A pause that
                // starts at 0 leaves the walker in the walking branch, where it re-arrives and
                // picks a pause again on the next tick.
                iStopFor--;
                if (iStopFor == 0)
                {
                    iNextStopIndex++;
                    if (iNextStopIndex >= lv2Stops.Count)
                    {
                        iNextStopIndex = 0;
                    }
                }
            }
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// Set by OnNPCInteraction and cleared by the leash check in OnUpdate.
        /// </summary>
        public bool bTalkStopped = false;
        public int iLeashAwayCounter = 0;

        public override void OnNPCInteraction(PlayerView xView)
        {
            bTalkStopped = true;
        }

        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            var xOther = xCollisionData.xOtherEntity;
        }

    }

    /// <summary>
    /// Runs only locally on each machine: network sync and instantiation are switched off in the
    /// constructor, and OnClientUpdate runs the same OnUpdate.
    /// </summary>
    public class NPC_GhostShip_OldManOrWoman : EnemyBehaviour
    {
        /// <summary>
        /// Advances only on ticks whose current animation is move-cancellable, and it paces the
        /// ambient direction changes.
        /// </summary>
        public int iExistTimer = 0;

        public int iCounter = 0;

        public Vector2 v2Direction = Vector2.Zero;
        float fMaximumAllowedLocalDistance = 10;
        public float fVelocity = 3;

        public float fHeightPendulum = 0;

        public Vector2 v2AmbientWantDirection = Vector2.Zero;
        public Vector2 v2AmbientTravelDirection = Vector2.Zero;

        /// <summary>
        /// The pull toward the player is zero within fDistanceAtMove, reaches 2 at
        /// fMaxVelocityAtDistance, and is capped at 2.5. At 67.5 units it is (52.5/105)*2 = 1.0 per
        /// tick; at 200 units it computes about 3.5 and is capped.
        /// </summary>
        public float fMaxVelocityAtDistance = 120;
        public float fDistanceAtMove = 15;
        public int   iHeightPendulumDirection = 1;

        public StaticRenderComponent xShadowComponent;

        public PlayerView xFollowView;

        public bool bNotFollowing = true;

        /// <summary>
        /// Each event subscription here must be undone by OnLevelUnload. The two bubbles start with
        /// a message but a display timer of 0; their popup timers are 180 and 60, and the combat
        /// bubble is drawn at 0.7 alpha.
        /// </summary>
        public NPC_GhostShip_OldManOrWoman(Enemy xEnemy) : base()
        {
            xOwner = xEnemy;
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            xOwner.bInstantiateInNetwork = false;

            Program.game.OnEnemyKilledEvent += OnEnemyDestroyed;
            Program.game.OnLevelUnloadEvent += OnLevelUnload;
            Program.game.OnEnemyDamagedEvent += OnEnemyHurt;
            Program.game.lxCallOnPlayerDamage.Add(OnPlayerHurt);

            xChatBubble = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");

            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xChatBubble, true);
            xChatBubble.xBubble.iPopupTimer   = 180;
            xChatBubble.xBubble.iDisplayTimer = 0;

            xCombatBubble = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");

            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xCombatBubble, true);
            xCombatBubble.xBubble.iPopupTimer = 60;
            xCombatBubble.xBubble.iDisplayTimer = 0;
            xCombatBubble.fAlpha = 0.7f;
        }
        /// <summary>
        /// Snaps the owner onto the followed player's position (via SetBoth) and virtual height,
        /// then queues a fade-in watcher on its render component.
        /// </summary>
        public void TeleportToOwner()
        {
            xOwner.xTransform.SetBoth(xFollowView.xEntity.xTransform.v2Pos);
            xOwner.xRenderComponent.fVirtualHeight = xFollowView.xEntity.xRenderComponent.fVirtualHeight;
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xOwner.xRenderComponent, 30, 1, 0, 0), true);
        }
        public override void OnClientUpdate()
        {
            OnUpdate();
        }
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
        }

        public bool bClientConnect = false;

        private string sForceNextBanter = "";

        /// <summary>
        /// Rejects a candidate position that lies within 300 units of the level's right edge, lies
        /// to the right of the owner, or is more than 140 units away. For example, with the owner
        /// at X=500, a candidate at X=520 fails.
        /// </summary>
        public bool AcceptedOverridePosition(Vector2 v2Pos)
        {
            int iLevelRightEdge = Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Right;
            if (v2Pos.X > iLevelRightEdge - 300)
                return false;
            if (v2Pos.X > xOwner.xTransform.v2Pos.X)
                return false;
            if (Vector2.Distance(xOwner.xTransform.v2Pos, v2Pos) > 140)
                return false;

            return true;
        }

        #region Events
        public void OnEnemyDestroyed(Enemy x)
        {
        }
        /// <summary>
        /// Unsubscribes every handler the constructor added and unregisters both bubbles, so the
        /// game's events stop calling into this behaviour after the level is gone.
        /// </summary>
        public void OnLevelUnload()
        {
            Program.game.OnEnemyKilledEvent -= OnEnemyDestroyed;
            Program.game.OnLevelUnloadEvent -= OnLevelUnload;
            Program.game.OnEnemyDamagedEvent -= OnEnemyHurt;
            Program.game.lxCallOnPlayerDamage.Remove(OnPlayerHurt);
            UnregisterBubbles();
        }
        public void OnPlayerHurt(PlayerView xView, int iInDamage, byte byType)
        {
        }
        /// <summary>
        /// Returns early while banter is cooling down or when the hurt enemy is more than 200 units
        /// away; otherwise it draws one value from the visual random source.
        /// </summary>
        public void OnEnemyHurt(Enemy xView, int iInDamage, byte byType)
        {
            if (iBanterCooldown > 0)
                return;
            if (Vector2.Distance(xView.xTransform.v2Pos, xOwner.xTransform.v2Pos) > 200)
                return;

            SoG.CAS.RandomInVisual.Next(15);
        }
        #endregion

        /// <summary>
        /// iBanterCooldown is decremented every tick with no floor, so it soon goes negative and
        /// the `&gt; 0` check in OnEnemyHurt passes. The combat cooldown stops at 0.
        /// </summary>
        private int iBanterCooldown = 0;
        private int iCombatBanterCooldown = 0;

        private int iPreviousBanter = -1;

        private ChatbubbleRendercomponent xChatBubble;
        private ChatbubbleRendercomponent xCombatBubble;

        private List<string> lsRandomBanterIDs = new List<string>()
            {
                "NanivaBubbleRandomBanter01",
                "NanivaBubbleRandomBanter02",
                "NanivaBubbleRandomBanter03",
                "NanivaBubbleRandomBanter04",
                "NanivaBubbleRandomBanter05",
                "NanivaBubbleRandomBanter06",
                "NanivaBubbleRandomBanter07",
                "NanivaBubbleRandomBanter08",
                "NanivaBubbleRandomBanter09",
                "NanivaBubbleRandomBanter10",
                "NanivaBubbleRandomBanter11",
            };
        public void UnregisterBubbles()
        {
            xCombatBubble.Unregister();
            xChatBubble.Unregister();
        }
        public void SetBubble(string sWhat)
        {
            xChatBubble.xBubble.sMessage = sWhat;
            xChatBubble.RefreshBubble();
        }
        public void SetCombatBubble(string sWhat)
        {
            xCombatBubble.xBubble.sMessage = sWhat;
            xCombatBubble.RefreshBubble();
        }

        /// <summary>
        /// Returns false when no player is followed. Otherwise it returns true if any enemy within
        /// 300 units of that player shares at least one collider layer bit with it.
        /// </summary>
        public bool EnemiesNearby()
        {
            if (xFollowView == null)
                return false;
            
            foreach (var v in Program.game.dixEnemyList.Values)
            {
                bool bRightZone = ((v.xCollisionComponent.ibitCurrentColliderLayer & xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) != 0);
                if (!bRightZone) continue;
                if (Vector2.Distance(v.xTransform.v2Pos, xFollowView.xEntity.xTransform.v2Pos) < 300)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Requires xFollowView to be set, since it is dereferenced without a null check.
        /// </summary>
        public override void OnUpdate()
        {
            // After a client connect, snaps to the player once and clears the flag.
            if (bClientConnect)
            {
                xOwner.xTransform.SetBoth(xFollowView.xEntity.xTransform.v2Pos);
                bClientConnect = false;
            }
            xChatBubble.Update();
            xCombatBubble.Update();
            
            var xAsking = xFollowView.xEntity;

            iCounter++;
            var game = Program.game;
            var henAllActive = game.xGameSessionData.henActiveFlags;

            iBanterCooldown--;
            if (iCombatBanterCooldown > 0) iCombatBanterCooldown--;

            if (xAsking.GetRenderComponentIfAny() != null)
            {
                xOwner.xRenderComponent.fAlpha = xAsking.GetRenderComponentIfAny().fAlpha;
                xOwner.xRenderComponent.fVirtualHeight = xAsking.GetRenderComponentIfAny().fVirtualHeight;
            }

            // An iPhasing of -1, or being more than 400 units away, triggers a teleport back to
            // the player.
            if (xFollowView.xEntity.iPhasing == -1 || Vector2.Distance(xOwner.xTransform.v2Pos, xFollowView.xEntity.xTransform.v2Pos) > 400)
            {
                TeleportToOwner();
            }

            var v2 = xAsking.xTransform.v2Pos;
            
            var game1 = Program.GetTheGame();
            float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xAsking.xTransform.v2Pos);
            Vector2 v2Direction;

            // Vector2.Normalize of a zero vector is not a unit vector, so an overlap falls back to
            // +X.
            if (xOwner.xTransform.v2Pos != xAsking.xTransform.v2Pos)
                v2Direction= Vector2.Normalize(xAsking.xTransform.v2Pos - xOwner.xTransform.v2Pos);
            else
                v2Direction = new Vector2(1,0);

            // Fires when iExistTimer is 1, 121, 241 and so on. It picks a random direction, biases
            // it toward the player by half the direction vector, and then normalizes it.
            if (iExistTimer % 120 == 1)
            {
                var r = SoG.Program.GetTheGame().randomInVisual;
                v2AmbientWantDirection = new Vector2((float)(r.NextDouble() * 2 - 1), (float)(r.NextDouble() * 2 - 1)) + v2Direction / 2;
                v2AmbientWantDirection.Normalize();
            }

            // Drifts 0.2 units per tick along the travel direction, which eases 3% per tick toward
            // the wanted direction. When the travel direction is zero, it is first seeded at half
            // the wanted direction.
            xOwner.xTransform.v2Pos += v2AmbientTravelDirection * 0.2f;

            if (v2AmbientTravelDirection == Vector2.Zero)
                v2AmbientTravelDirection = v2AmbientWantDirection / 2;
            
            v2AmbientTravelDirection = Vector2.Lerp(v2AmbientTravelDirection, v2AmbientWantDirection, 0.03f);

            var fDirectionX = v2Direction.X;

            if (fDistance > fDistanceAtMove)
            {
                float fForce = ((fDistance - fDistanceAtMove) / (fMaxVelocityAtDistance - fDistanceAtMove))*(2);

                if (fForce > 2.5f) fForce = 2.5f;
                xOwner.xTransform.v2Pos += v2Direction * fForce;
                
            }

            // Facing changes only while the current animation allows move cancelling. It uses
            // animation 1 when the player is right of or directly level with the owner (X >= 0)
            // and 3 otherwise. The old animation's elapsed ticks minus 4 carry into the new one,
            // which then updates at once.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                iExistTimer++;
                var v2DirectionEx = v2Direction;
                if (v2DirectionEx.X >= 0)
                {
                    if (xOwner.xRenderComponent.iActiveAnimation != 1)
                    {
                        var pass = xOwner.xRenderComponent.fPassedTicks;
                        xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        xOwner.xRenderComponent.fPassedTicks = pass - 4;
                        xOwner.xRenderComponent.Update();
                    }
                }
                else
                {
                    if (xOwner.xRenderComponent.iActiveAnimation != 3)
                    {
                        var pass = xOwner.xRenderComponent.fPassedTicks;
                        xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                        xOwner.xRenderComponent.fPassedTicks = pass - 4;
                        xOwner.xRenderComponent.Update();
                    }
                }
            }
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
        /// <summary>
        /// Instruction 0 widens the movement box collider to 40; every other ID is ignored.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                (xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iWidth = 40;
            }
        }
        /// <summary>
        /// Same effect as server instruction 0, reached through the generic outside-instruction
        /// path.
        /// </summary>
        public override void OnGenericOutsideInstruction(int iID)
        {
            if (iID == 0)
            {
                (xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iWidth = 40;
            }
        }
    }
}
