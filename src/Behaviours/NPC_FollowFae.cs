/*
 * Drives an enemy entity that trails a player's entity. Each OnUpdate copies the target's alpha
 * and virtual height and teleports beside it when its iPhasing is -1 or it is over 400 units away.
 * It then adds a slowly wandering ambient drift and a distance-scaled pull toward the target, and
 * mirrors the result into v2ServerPos. The constructor turns off the owner's network sync,
 * subscribes to game events and registers two chat bubbles; OnLevelUnload reverses all of that.
 * xFollowView must be assigned before the first update, since OnUpdate dereferences it without a
 * check.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;
namespace Behaviours
{
	/// <summary>
	/// Follows a player around the scene, drifting a little on its own.
	/// </summary>
	public class NPC_FollowFae : EnemyBehaviour
	{	
        #region CONSTANTS
        #endregion
        #region VARIABLES

        public Vector2 v2Direction = Vector2.Zero;

        private float fMaximumAllowedLocalDistance = 10f;

        public bool bDontChangeAnimation;

        public float fVelocity = 3f;

        public Vector2 v2AmbientWantDirection = Vector2.Zero;
        public Vector2 v2AmbientTravelDirection = Vector2.Zero;


        /// <summary>
        /// Together with fDistanceAtMove this sets the pull's ramp: speed grows linearly from 0 at
        /// 15 units to 2 at 120 units.
        /// </summary>
        public float fMaxVelocityAtDistance = 120f;
        public float fDistanceAtMove = 15f;

        public int iExistTimer;
        public int iCounter;
        public float fHeightPendulum;
        /// <summary>
        /// Sign of the height pendulum's motion, starting upward (+1).
        /// </summary>
        public int iHeightPendulumDirection = 1;
        
        private int iBanterCooldown;
        private int iCombatBanterCooldown;

        public StaticRenderComponent xShadowComponent;

        private string sForceNextBanter = "";

        public PlayerView xFollowView;

        private int iPreviousBanter = -1;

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

        /// <summary>
        /// One-shot flag: when set, the next update snaps the owner onto the followed entity and
        /// clears it.
        /// </summary>
        public bool bClientConnect;

        #endregion
        #region UPDATING
        private ChatbubbleRendercomponent xChatBubble;
        private ChatbubbleRendercomponent xCombatBubble;
        #endregion
        #region GENERICS

        public NPC_FollowFae(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            // Position and animation are computed locally on every machine, so the owner is
            // neither synced nor instantiated over the network.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            xOwner.bInstantiateInNetwork = false;

            Program.game.OnEnemyKilledEvent += this.OnEnemyDestroyed;
            Program.game.OnLevelUnloadEvent += this.OnLevelUnload;
            Program.game.OnEnemyDamagedEvent += this.OnEnemyHurt;
            // Every handler added here is removed in OnLevelUnload; both lists must stay in step,
            // or handlers outlive the level.
            Program.game.lxCallOnPlayerDamage.Add(this.OnPlayerHurt);


            xChatBubble = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xChatBubble, true);
            // Both bubbles start with a display timer of 0; the chat bubble's popup timer is three
            // times the combat bubble's (180 vs 60).
            xChatBubble.xBubble.iPopupTimer = 180;
            xChatBubble.xBubble.iDisplayTimer = 0;

            xCombatBubble = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xCombatBubble, true);
            xCombatBubble.xBubble.iPopupTimer = 60;
            xCombatBubble.xBubble.iDisplayTimer = 0;

            xCombatBubble.fAlpha = 0.7f;
        }

        public void TeleportToOwner()
        {
            // Snaps onto the followed entity and matches its height, then fades in so the jump is
            // not a visible pop.
            this.xOwner.xTransform.SetBoth(this.xFollowView.xEntity.xTransform.v2Pos);
            this.xOwner.xRenderComponent.fVirtualHeight = this.xFollowView.xEntity.xRenderComponent.fVirtualHeight;
            Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(this.xOwner.xRenderComponent), true);
        }

        public override void OnClientUpdate() { OnUpdate(); }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        { }

        /// <summary>
        /// Rejects a proposed position if it lies within 300 units of the level's right edge, to
        /// the right of the owner, or more than 140 units away. For example, with the owner at
        /// x=500, a point at x=520 is refused even if it is close.
        /// </summary>
        public bool AcceptedOverridePosition(Microsoft.Xna.Framework.Vector2 v2Pos)
        {
            int iBoundsEndX = Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Right;

            if (v2Pos.X > iBoundsEndX - 300)
            { return false; }

            if (v2Pos.X > xOwner.xTransform.v2Pos.X) { return false; }
            if (Vector2.Distance(xOwner.xTransform.v2Pos, v2Pos) > 140f) { return false; }

            return true;
        }

        public void OnEnemyDestroyed(Enemy x)
        {
        }

        public void OnLevelUnload()
        {
            Program.game.OnEnemyKilledEvent -= this.OnEnemyDestroyed;
            Program.game.OnLevelUnloadEvent -= this.OnLevelUnload;
            Program.game.OnEnemyDamagedEvent -= this.OnEnemyHurt;
            Program.game.lxCallOnPlayerDamage.Remove(this.OnPlayerHurt);
            // Releases both bubbles from the render master, which took them in the constructor.
            UnregisterBubbles();
        }

        public void OnPlayerHurt(PlayerView xView, int iInDamage, byte byType)
        {
        }

        public void OnEnemyHurt(Enemy xView, int iInDamage, byte byType)
        {
            // Reactions are skipped while the banter cooldown is positive or the hurt enemy is
            // more than 200 units from the owner.
            if (iBanterCooldown > 0) { return; }

            if (Vector2.Distance(xView.xTransform.v2Pos, xOwner.xTransform.v2Pos) > 200)
            { return; }

            CAS.RandomInVisual.Next(15);
        }

        public void UnregisterBubbles()
        {
            xCombatBubble.Unregister();
            xChatBubble.Unregister();
        }

        public void SetBubble(string sWhat)
        {
            xChatBubble.xBubble.sMessage = sWhat;
            // The text change only shows after RefreshBubble rebuilds the bubble.
            xChatBubble.RefreshBubble();
        }

        public void SetCombatBubble(string sWhat)
        {
            xCombatBubble.xBubble.sMessage = sWhat;
            xCombatBubble.RefreshBubble();
        }

        public bool EnemiesNearby()
        {
            if (xFollowView == null) { return false; }

            foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
            {
                // An enemy on no collider layer shared with the followed entity is ignored,
                // whatever its distance.
                if ((xEnemy.xCollisionComponent.ibitCurrentColliderLayer & xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) == 0) { continue; }
                if (Vector2.Distance(xEnemy.xTransform.v2Pos, xFollowView.xEntity.xTransform.v2Pos) < 300)
                {
                    return true;
                }
            }

            return false;
        }

        #region ON UPDATE

        public override void OnUpdate()
        {
            if (bClientConnect)
            {
                // Runs before the bubble updates and follow logic, so this frame's movement starts
                // from the target's position.
                xOwner.xTransform.SetBoth(xFollowView.xEntity.xTransform.v2Pos);
                bClientConnect = false;
            }
            

            xChatBubble.Update();
            xCombatBubble.Update();

            IEntity xGoal = this.xFollowView.xEntity;


            iCounter++;

            Game1 g = Program.game;
            var xFlags = g.xGameSessionData.henActiveFlags;

            iBanterCooldown--;
            if (iCombatBanterCooldown > 0)
            {
                iCombatBanterCooldown--;
            }
            

            if (xGoal.GetRenderComponentIfAny() != null)
            {
                xOwner.xRenderComponent.fAlpha = xGoal.GetRenderComponentIfAny().fAlpha;
                xOwner.xRenderComponent.fVirtualHeight = xGoal.GetRenderComponentIfAny().fVirtualHeight;
            }

            // An iPhasing of -1 or a gap over 400 units counts as lost, and the owner is placed
            // back on the target rather than flying to it.
            if (this.xFollowView.xEntity.iPhasing == -1 || Vector2.Distance(xOwner.xTransform.v2Pos, this.xFollowView.xEntity.xTransform.v2Pos) > 400f)
            {
                TeleportToOwner();
            }

            Game1 gameRef = Program.GetTheGame();

            float distanceToSister = Vector2.Distance(xOwner.xTransform.v2Pos, xGoal.xTransform.v2Pos);
            Vector2 v2Direction;
            // Normalizing a zero vector is undefined, so when both positions coincide the
            // direction defaults to +X.
            if (xOwner.xTransform.v2Pos != xGoal.xTransform.v2Pos)
            {
                v2Direction = Vector2.Normalize(xGoal.xTransform.v2Pos - xOwner.xTransform.v2Pos);
            } else
            {
                v2Direction = new Vector2(1f, 0f);
            }

            // iExistTimer advances only while the current animation is move-cancellable, so new
            // wander targets follow that timer (values 1, 121, 241…) rather than the frame count.
            // A random vector in [-1,1]² is biased by half the direction to the target, so drift
            // leans toward the player.
            if ((iExistTimer % 120) == 1)
            {
                Random random = Program.GetTheGame().randomInVisual;
                v2AmbientWantDirection = new Vector2((float)random.NextDouble() * 2f - 1f, (float)random.NextDouble() * 2f - 1f)
                    + v2Direction / 2f;
                v2AmbientWantDirection.Normalize();
            }
            // Drift moves by a fifth of the travel vector; the travel vector eases 3% per frame
            // toward the wanted direction. It is seeded at half the wanted direction when zero, so
            // the blend does not start from nothing.
            xOwner.xTransform.v2Pos += v2AmbientTravelDirection * 0.2f;
            if (v2AmbientTravelDirection == Vector2.Zero)
            {
                v2AmbientTravelDirection = v2AmbientWantDirection / 2f;

                
            }
            v2AmbientTravelDirection = Vector2.Lerp(v2AmbientTravelDirection, v2AmbientWantDirection, 0.03f);

            float localDirectionDot = Vector2.Dot(v2Direction, new Vector2(1f, 0f));
            

            if (distanceToSister > fDistanceAtMove)
            {
                // Pull speed: at 67.5 units, (67.5-15)/(120-15)*2 = 1.0; the 2.5 cap is reached at
                // 146.25 units. At 15 units or closer there is no pull, and only drift moves the
                // owner.
                float velo = ((distanceToSister - fDistanceAtMove) / (fMaxVelocityAtDistance - fDistanceAtMove)) * 2f;
                if (velo > 2.5f) { velo = 2.5f; }
                xOwner.xTransform.v2Pos += v2Direction * velo;

            }

            // Facing changes only when the animation allows moving to cancel it, so attack-like
            // animations are not cut short.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable == true)
            {
                iExistTimer++;
                

                Vector2 v2Dire = v2Direction;
                if (!bDontChangeAnimation)
                { xOwner.xRenderComponent.SwitchAnimation(SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dire)); }
                
            }
            
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        } 
        #endregion
        public override void InstructionsFromServer(Byte byInstructionID, params Single[] afParams)
        {
            if (byInstructionID == 0)
            {
                (xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iWidth = 40;
            }
        }

        public override void OnGenericOutsideInstruction(Int32 iID)
        {
            if (iID == 0)
            {
                (xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iWidth = 40;
            }
        }
        #endregion
    }
}
