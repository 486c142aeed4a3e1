/*
 * Moves a fae companion that floats after xFollowView's entity, or after a substitute entity once
 * it starts running away. Network sync is off, and client updates run the same OnUpdate, which
 * needs xFollowView set. Each update drifts it along a slowly turning ambient direction and pulls
 * it towards the target at a speed that grows with distance. It teleports back when the player's
 * iPhasing is -1 or the player is over 400 units away. The constructor subscribes to game events
 * and registers two chat bubbles; OnLevelUnload undoes both. Outside instructions 0 and 1 trigger
 * hurt banter or the running-away sequence.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class NPC_VavaniFae : EnemyBehaviour
    {
        public float fHeightPendulum = 0;
        /// <summary>
        /// Advances only on updates whose current animation is move-cancellable; a new ambient
        /// direction is rolled when its remainder modulo 120 is 1.
        /// </summary>
        public int iExistTimer = 0;
        public int iHeightPendulumDirection = 1;
        /// <summary>
        /// Set by outside instruction 1 and never cleared here; it blocks hurt banter, and after 70
        /// updates it lifts the fae by lowering Y.
        /// </summary>
        public bool bRunningAway = false;
        public int iRunningAwayCounter = 0;
        public Vector2 v2Direction = Vector2.Zero;

        private float fMaximumAllowedLocalDistance = 10f;

        //Velocity settings
        public float fVelocity = 3f;
        /// <summary>
        /// Pull towards the target starts beyond this distance and reaches speed 2 at
        /// fMaxVelocityAtDistance; see the formula in OnUpdate.
        /// </summary>
        public float fDistanceAtMove = 15f;
        public float fMaxVelocityAtDistance = 120f;
        /// <summary>
        /// The want direction is re-rolled periodically. The travel direction eases 3% per update
        /// towards it and moves the fae by 0.2 of its length each update.
        /// </summary>
        public Vector2 v2AmbientWantDirection = Vector2.Zero;
        public Vector2 v2AmbientTravelDirection = Vector2.Zero;

        public int iCounter = 0;
        public SoG.StaticRenderComponent xShadowComponent;
        public SoG.PlayerView xFollowView;
        /// <summary>
        /// One-shot request to snap onto the player's position on the next update.
        /// </summary>
        public bool bClientConnect = false;

        public int iTimesSaidSomethingAboutHit = 0;

        private List<string> lsRandomBanterIDs =
            new List<string>() { 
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
                "NanivaBubbleRandomBanter11"
            };

        /// <summary>
        /// Turns off animation and position sync and network instantiation, so each machine runs
        /// its own copy. The event subscriptions made here are removed again in OnLevelUnload.
        /// </summary>
        public NPC_VavaniFae( Enemy xEnemy )
        {
            this.xOwner = xEnemy;
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            this.xOwner.bInstantiateInNetwork = false;

            Program.game.OnEnemyKilledEvent += new Game1.GenericEnemyEvent( OnEnemyDestroyed );
            Program.game.OnLevelUnloadEvent += new Game1.GenericEmptyEvent( OnLevelUnload );

            Program.game.OnEnemyDamagedEvent += new Game1.EnemyDamageRecall( OnEnemyHurt );
            Program.game.lxCallOnPlayerDamage.Add( new Game1.PlayerDamageRecall( OnPlayerHurt ) );

            //Chatbubble
            this.xChatBubble = new ChatbubbleRendercomponent( ChatbubbleRendercomponent.ChatTileSet.Regular, this.xOwner.xTransform, "Let's go!" );
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent( this.xChatBubble, true );
            // The chat bubble's popup timer is 240 updates; the combat bubble's 80 matches the
            // 80-update combat banter cooldown.
            this.xChatBubble.xBubble.iPopupTimer = 60 * 4;
            this.xChatBubble.xBubble.iDisplayTimer = 0;

            // combat bubble
            this.xCombatBubble = new ChatbubbleRendercomponent( ChatbubbleRendercomponent.ChatTileSet.Regular, this.xOwner.xTransform, "Let's go!" );
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent( this.xCombatBubble, true );
            this.xCombatBubble.xBubble.iPopupTimer = 80;
            this.xCombatBubble.xBubble.iDisplayTimer = 0;
            this.xCombatBubble.fAlpha = 0.7f;
        }

        /// <summary>
        /// Copies the player's position and virtual height, then fades the sprite in through a
        /// FadeInRenderComponent watcher.
        /// </summary>
        public void TeleportToOwner()
        {
            this.xOwner.xTransform.SetBoth( this.xFollowView.xEntity.xTransform.v2Pos );
            this.xOwner.xRenderComponent.fVirtualHeight = this.xFollowView.xEntity.xRenderComponent.fVirtualHeight;

            // fade in qi'
            Program.game._EntityMaster_AddWatcher( new Watchers.FadeInRenderComponent( this.xOwner.xRenderComponent, 30, 1f, 0f, 0 ), true );
        }

        public override void OnClientUpdate()
        {
            this.OnUpdate();
        }

        public override void OnAdvancedNetworkMessage( InMessage msg )
        {
        }

        /// <summary>
        /// Accepts v2Pos only when it is at least 300 left of the level's right bound, not to the
        /// right of the fae, and within 140 units. Example: with Right = 2000, X 1750 is rejected
        /// because 1750 &gt; 1700.
        /// </summary>
        public bool AcceptedOverridePosition( Vector2 v2Pos )
        {
            int iXLimit = SoG.Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Right;

            if ( v2Pos.X > iXLimit - 300 )
                return false;

            if ( v2Pos.X > this.xOwner.xTransform.v2Pos.X )
                return false;

            if ( Vector2.Distance( this.xOwner.xTransform.v2Pos, v2Pos ) > 140 )
                return false;

            return true;
        }

        public void OnEnemyDestroyed( Enemy x )
        {
        }

        /// <summary>
        /// Removes the handlers added in the constructor; removal with new delegate instances works
        /// because delegates compare equal by target and method.
        /// </summary>
        public void OnLevelUnload()
        {
            Program.game.OnEnemyKilledEvent -= new Game1.GenericEnemyEvent( OnEnemyDestroyed );
            Program.game.OnLevelUnloadEvent -= new Game1.GenericEmptyEvent( OnLevelUnload );

            Program.game.OnEnemyDamagedEvent -= new Game1.EnemyDamageRecall( OnEnemyHurt );
            Program.game.lxCallOnPlayerDamage.Remove( new Game1.PlayerDamageRecall( OnPlayerHurt ) );

            this.UnregisterBubbles();
        }

        public void OnPlayerHurt( PlayerView xView, int iInDamage, byte byType )
        {
        }

        /// <summary>
        /// Returns early during banter cooldown or when the hurt enemy is over 200 units away.
        /// </summary>
        public void OnEnemyHurt( Enemy xView, int iInDamage, byte byType )
        {
            if ( iBanterCooldown > 0 )
                return;

            if ( Vector2.Distance( xView.xTransform.v2Pos, this.xOwner.xTransform.v2Pos ) > 200 )
                return;

            CAS.RandomInVisual.Next( 15 );
        }

        public void UnregisterBubbles()
        {
            this.xCombatBubble.Unregister();
            this.xChatBubble.Unregister();
        }

        /// <summary>
        /// Looks up sWhat in the DialogueSnippets library, sets it as the message before
        /// refreshing, and records whether a translation exists; SetCombatBubble does the same for
        /// the combat bubble.
        /// </summary>
        public void SetBubble( string sWhat )
        {
            string sTextToShow = CAS.GetLibraryText( "DialogueSnippets", sWhat );
            bool bTranslated = CAS.TranslationExists( "DialogueSnippets", sWhat );

            this.xChatBubble.xBubble.sMessage = sTextToShow;
            this.xChatBubble.RefreshBubble();
            this.xChatBubble.bTranslated = bTranslated;
        }

        public void SetCombatBubble( string sWhat )
        {
            string sTextToShow = CAS.GetLibraryText( "DialogueSnippets", sWhat );
            bool bTranslated = CAS.TranslationExists( "DialogueSnippets", sWhat );

            this.xCombatBubble.xBubble.sMessage = sTextToShow;
            this.xCombatBubble.RefreshBubble();
            this.xCombatBubble.bTranslated = bTranslated;
        }

        /// <summary>
        /// True if any enemy shares at least one collider layer bit with the player's entity and is
        /// within 300 units; false when there is no follow view.
        /// </summary>
        public bool EnemiesNearby()
        {
            if ( xFollowView == null )
                return false;
            foreach ( Enemy e in Program.game.dixEnemyList.Values )
            {
                if ( (e.xCollisionComponent.ibitCurrentColliderLayer & xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) != 0
                    && Vector2.Distance( e.xTransform.v2Pos, xFollowView.xEntity.xTransform.v2Pos ) < 300 )
                {
                    return true;

                }
            }
            return false;
        }

        private int iCombatBanterCooldown;

        private int iBanterCooldown;
        private ChatbubbleRendercomponent xChatBubble;
        private ChatbubbleRendercomponent xCombatBubble;
        private IEntity xOverrideFollow;

        /// <summary>
        /// Force the next banter
        /// </summary>
        private string sForceNextBanter = "";

        private int iPreviousBanter = -1;

        public override void OnUpdate()
        {
            // force teleport to real player
            if ( this.bClientConnect )
            {
                // Snaps onto the player once, then clears the request.
                xOwner.xTransform.SetBoth( this.xFollowView.xEntity.xTransform.v2Pos );
                this.bClientConnect = false;
            }

            if ( this.bRunningAway )
            {
                this.iRunningAwayCounter = this.iRunningAwayCounter + 1;
                // From the 71st count on, the sprite's render offset and the substitute target
                // both drop 1 in Y per update; the catch-up below makes the fae follow the rising
                // target.
                if ( this.iRunningAwayCounter > 70 )
                {
                    this.xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 1;

                    if ( this.xOverrideFollow != null )
                    {
                        this.xOverrideFollow.xTransform.v2Pos.Y -= 1;
                    }
                }
            }

            this.xChatBubble.Update();
            this.xCombatBubble.Update();

            // The substitute created when running away, if present, replaces the player as the
            // follow target.
            IEntity xFollow = this.xFollowView.xEntity;
            if ( this.xOverrideFollow != null )
                xFollow = this.xOverrideFollow;

            float fDeltaTimeMul = 1f;

            this.iCounter = this.iCounter + 1; //General update counter

            Game1 xGame = Program.game;
            var bitLayer = xGame.xGameSessionData.henActiveFlags;
            this.iBanterCooldown--;

            if ( iCombatBanterCooldown > 0 )
                iCombatBanterCooldown--;

            // Mirrors the target's alpha and virtual height; skipped when the target has no render
            // component.
            if ( xFollow.GetRenderComponentIfAny() != null )
            {
                this.xOwner.xRenderComponent.fAlpha = xFollow.GetRenderComponentIfAny().fAlpha;
                this.xOwner.xRenderComponent.fVirtualHeight = xFollow.GetRenderComponentIfAny().fVirtualHeight;
            }

            // what if switch maps?
            if ( this.xFollowView.xEntity.iPhasing == -1 || Vector2.Distance( this.xOwner.xTransform.v2Pos, this.xFollowView.xEntity.xTransform.v2Pos ) > 400 )
            {
                // The distance is measured to the real player even while following the substitute.
                this.TeleportToOwner();
            }

            Game1 iterGame = Program.GetTheGame(); //Ref to game
            float fDist = Vector2.Distance( this.xOwner.xTransform.v2Pos, xFollow.xTransform.v2Pos );
            Vector2 v2Dir = Vector2.Zero;

            // Equal positions would normalize a zero vector, so a fixed (1, 0) is used instead.
            if ( this.xOwner.xTransform.v2Pos != xFollow.xTransform.v2Pos )
            {
                v2Dir = Vector2.Normalize( xFollow.xTransform.v2Pos - this.xOwner.xTransform.v2Pos );
            }
            else
            {
                v2Dir = new Vector2( 1, 0 );
            }

            if ( iExistTimer % ( 2 * 60 ) == 1 )
            {
                // new ambient direction
                System.Random xRandomGenerator = Program.GetTheGame().randomInVisual;

                // Random vector in the square from -1 to 1 plus half the direction to the target,
                // normalized, so the drift leans towards the target.
                this.v2AmbientWantDirection = new Vector2( (float)xRandomGenerator.NextDouble() * 2 - 1, (float)xRandomGenerator.NextDouble() * 2 - 1 ) + v2Dir / 2f;
                this.v2AmbientWantDirection.Normalize();
            }


            // Moves on the travel direction from the last update first. A zero travel direction is
            // seeded at half the want direction, so nothing drifts on that update.
            this.xOwner.xTransform.v2Pos += this.v2AmbientTravelDirection * 0.2f * fDeltaTimeMul;
            if ( this.v2AmbientTravelDirection == Vector2.Zero )
                this.v2AmbientTravelDirection = this.v2AmbientWantDirection / 2f;

            this.v2AmbientTravelDirection = Vector2.Lerp( this.v2AmbientTravelDirection, this.v2AmbientWantDirection, 0.03f * fDeltaTimeMul );
            // Move towards player, velocity grows linearly with the distance
            if ( fDist > fDistanceAtMove )
            {
                // Linear speed, which is (fDist − 15) / 105 × 2 with the defaults. For example,
                // 67.5 units gives 1.0; it is capped at 2.5, which is reached at 146.25 units.
                float fCalcSpeed = ( fDist - fDistanceAtMove ) / ( fMaxVelocityAtDistance - fDistanceAtMove ) * 2;

                if ( fCalcSpeed > 2.5f )
                    fCalcSpeed = 2.5f;

                this.xOwner.xTransform.v2Pos += v2Dir * fCalcSpeed * fDeltaTimeMul;
            }

            // Only while the current animation can be cancelled by movement: count exist time and
            // face the target.
            if ( this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable == true )
            {
                this.iExistTimer++;

                Vector2 vNormalizedDir = v2Dir;
                this.xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(vNormalizedDir), Animation.CancelOptions.IgnoreIfPlaying );
            }

            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }

        /// <summary>
        /// Only collider_off is handled; it sets the movement BoxCollider's width to 40.
        /// </summary>
        public override void InstructionsFromServer( byte byInstructionID, params float[] afParams )
        {
            if ( byInstructionID == (byte)CAS.Instructions.collider_off )
            {
                ( this.xOwner.xCollisionComponent.xMovementCollider as BoxCollider ).iWidth = 40;
            }
        }

        /// <summary>
        /// ID 0 shows hurt banter cycling through 01–04; ID 1 starts running away, once.
        /// </summary>
        public override void OnGenericOutsideInstruction( int iID )
        {
            if ( iID == 0 )
            {
                if ( bRunningAway == false && iCombatBanterCooldown <= 0 )
                {
                    // Cycles texts 1–4: the fifth call has a count of 4 and shows 01 again.
                    int iTextID = ( iTimesSaidSomethingAboutHit % 4 ) + 1;
                    ++iTimesSaidSomethingAboutHit;

                    this.iCombatBanterCooldown = 80;
                    this.SetCombatBubble( "VavaniBubblePlayerHurt0" + iTextID.ToString() );
                }
            }
            else if ( iID == 1 )
            {
                if ( bRunningAway == false )
                {
                    this.bRunningAway = true;
                    this.iRunningAwayCounter++;
                    // A bare entity at the fae's position becomes the follow target; OnUpdate
                    // moves it after 70 updates.
                    this.xOverrideFollow = new IEntity();
                    this.xOverrideFollow.xTransform = new TransformComponent( this.xOwner.xTransform.v2Pos );
                    this.SetCombatBubble( "VavaniBubblePlayerHurt05" );
                }
            }
        }
    }
}
