/*
 * Drives a companion NPC that trails a followed player entity, drifts a little around it and shows
 * one-off chat bubbles tied to where the player is. The constructor turns off network syncing for
 * the owner, hooks game events and creates two bubbles; OnLevelUnload removes those hooks and
 * unregisters both bubbles. Each OnUpdate, which clients also run through OnClientUpdate, updates
 * the bubbles and checks the location bubbles once, on the 60th update. It then copies alpha and
 * height from the followed entity and teleports to it when too far away. Last, it adds a wander
 * drift and a distance-scaled pull toward the target. xFollowView must be assigned before the
 * first update, since OnUpdate reads it without a null check.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;
namespace Behaviours
{
    public class NPC_Mesido : EnemyBehaviour
    {
		public Vector2 v2Direction = Vector2.Zero;
		private float fMaximumAllowedLocalDistance = 10f;
		public bool bDontChangeAnimation;
		/// <summary>
		/// Counts updates during which the current animation can be cancelled by movement. The
		/// wander heading is re-rolled whenever this is one more than a multiple of 120.
		/// </summary>
		public int iExistTimer;
		public float fVelocity = 3f;
		/// <summary>
		/// Incremented on every update. The location bubble check runs only when it equals 60.
		/// </summary>
		public int iCounter;
		/// <summary>
		/// Heading the wander drift aims for. v2AmbientTravelDirection eases toward it by 3% per
		/// update.
		/// </summary>
		public Vector2 v2AmbientWantDirection = Vector2.Zero;
		public Vector2 v2AmbientTravelDirection = Vector2.Zero;
		/// <summary>
		/// Together with fDistanceAtMove this sets the follow speed ramp: no pull within 15 units,
		/// speed 2 at 120 units, capped at 2.5.
		/// </summary>
		public float fMaxVelocityAtDistance = 120f;
		public float fDistanceAtMove = 15f;
		public float fHeightPendulum;
		public int iHeightPendulumDirection = 1;
		public StaticRenderComponent xShadowComponent;
		public PlayerView xFollowView;
		/// <summary>
		/// Checked against zero in OnEnemyHurt. OnUpdate decrements it every frame with no floor,
		/// so it drifts negative, and any value at or below zero counts as ready.
		/// </summary>
		private int iBanterCooldown;
		/// <summary>
		/// Unlike iBanterCooldown, this is only counted down while positive, so it stops at zero.
		/// </summary>
		private int iCombatBanterCooldown;
		/// <summary>
		/// When set, the next OnUpdate snaps the owner onto the followed entity once and clears the
		/// flag.
		/// </summary>
		public bool bClientConnect;
        private string sForceNextBanter = "";
        private int iPreviousBanter = -1;
        private List<string> lsRandomBanterIDs = new List<string>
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
            "NanivaBubbleRandomBanter11"
        };
		/// <summary>
		/// Location bubble with a popup timer of 180, filled through SetBubble.
		/// </summary>
		private ChatbubbleRendercomponent xChatBubble;
		/// <summary>
		/// Second bubble with a popup timer of 60 and alpha 0.7, filled through SetCombatBubble.
		/// </summary>
		private ChatbubbleRendercomponent xCombatBubble;
        public NPC_Mesido(Enemy xEnemy)
        {
            xOwner = (xEnemy);
            // Position and animation are not taken from the server, so every machine computes this
            // NPC's movement itself in OnUpdate.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
			xOwner.bInstantiateInNetwork = false;
			// Each handler hooked here must have a matching removal in OnLevelUnload, or this
			// instance stays hooked into the game after the level unloads.
			Program.game.OnEnemyKilledEvent += new Game1.GenericEnemyEvent(OnEnemyDestroyed);
			Program.game.OnLevelUnloadEvent += new Game1.GenericEmptyEvent(OnLevelUnload);
			Program.game.OnEnemyDamagedEvent += new Game1.EnemyDamageRecall(OnEnemyHurt);
			Program.game.lxCallOnPlayerDamage.Add(new Game1.PlayerDamageRecall(OnPlayerHurt));
			this.xChatBubble = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");
			Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(this.xChatBubble, true);
			this.xChatBubble.xBubble.iPopupTimer = 180;
			this.xChatBubble.xBubble.iDisplayTimer = 0;
			this.xCombatBubble = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");
			Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(this.xCombatBubble, true);
			this.xCombatBubble.xBubble.iPopupTimer = 60;
			this.xCombatBubble.xBubble.iDisplayTimer = 0;
			this.xCombatBubble.fAlpha = 0.7f;
		}
        /// <summary>
        /// Despite the name, moves this NPC onto the followed player's position and virtual height
        /// and adds a FadeInRenderComponent watcher for the NPC's render component. OnUpdate calls
        /// it when the target phases or gets too far away.
        /// </summary>
        public void TeleportToOwner()
        {
			this.xOwner.xTransform.SetBoth(this.xFollowView.xEntity.xTransform.v2Pos);
			this.xOwner.xRenderComponent.fVirtualHeight = this.xFollowView.xEntity.xRenderComponent.fVirtualHeight;
			Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(this.xOwner.xRenderComponent, 30, 1f, 0f, 0), true);
        }
        public override void OnClientUpdate()
        {
            OnUpdate();
        }
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
        }
        /// <summary>
        /// Accepts a position only if it is at least 300 units left of the level's right bound, not
        /// to the right of this NPC, and within 140 units of it. Example: with a right bound of
        /// 2000, X = 1750 fails because it exceeds 1700.
        /// </summary>
        public bool AcceptedOverridePosition(Vector2 v2Pos)
        {
            int iRightEdge = Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Right;
            if (v2Pos.X > iRightEdge - 300)
                return false;
            if (v2Pos.X > this.xOwner.xTransform.v2Pos.X)
                return false;
            if (Vector2.Distance(this.xOwner.xTransform.v2Pos, v2Pos) > 140f)
                return false;
            return true;
        }
        public void OnEnemyDestroyed(Enemy x)
        {
        }
        /// <summary>
        /// C# delegates compare equal by target and method, so the freshly created delegates match
        /// and remove the ones added in the constructor, both from the events and from the
        /// lxCallOnPlayerDamage list.
        /// </summary>
        public void OnLevelUnload()
        {
			Program.game.OnEnemyKilledEvent -= new Game1.GenericEnemyEvent(OnEnemyDestroyed);
			Program.game.OnLevelUnloadEvent -= new Game1.GenericEmptyEvent(OnLevelUnload);
			Program.game.OnEnemyDamagedEvent -= new Game1.EnemyDamageRecall(OnEnemyHurt);
			Program.game.lxCallOnPlayerDamage.Remove(new Game1.PlayerDamageRecall(OnPlayerHurt));
            this.UnregisterBubbles();
        }
        public void OnPlayerHurt(PlayerView xView, int iInDamage, byte byType)
        {
        }
        /// <summary>
        /// Returns early while iBanterCooldown is positive or when the damaged enemy is more than
        /// 200 units from this NPC.
        /// </summary>
        public void OnEnemyHurt(Enemy xView, int iInDamage, byte byType)
        {
			bool flag = this.iBanterCooldown > 0;
            if (flag)
                return;
			flag = (double)Vector2.Distance(xView.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) > 200.0;
            if (flag)
                return;
			CAS.RandomInVisual.Next(15);
        }
        public void UnregisterBubbles()
        {
			this.xCombatBubble.Unregister();
			this.xChatBubble.Unregister();
        }
		/// <summary>
		/// Looks up sStringID in the DialogueSnippets library, puts that text on the chat bubble
		/// and refreshes it, then records whether a translation exists. SetCombatBubble does the
		/// same for the combat bubble.
		/// </summary>
		public void SetBubble(string sStringID)
		{
			string libraryText = CAS.GetLibraryText("DialogueSnippets", sStringID);
			bool bTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);
			xChatBubble.xBubble.sMessage = libraryText;
			xChatBubble.RefreshBubble();
			xChatBubble.bTranslated = bTranslated;
		}
		public void SetCombatBubble(string sStringID)
		{
			string libraryText = CAS.GetLibraryText("DialogueSnippets", sStringID);
			bool bTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);
			xCombatBubble.xBubble.sMessage = libraryText;
			xCombatBubble.RefreshBubble();
			xCombatBubble.bTranslated = bTranslated;
		}
        /// <summary>
        /// Returns true at the first enemy that shares at least one collider layer bit with the
        /// followed entity and is under 300 units from it. It returns false with no follow view or
        /// when no enemy qualifies.
        /// </summary>
        public bool EnemiesNearby()
        {
            bool bNearby;
            if (this.xFollowView == null)
            {
                bNearby = false;
            }
            else
            {
                Dictionary<ushort, Enemy>.ValueCollection values = Program.game.dixEnemyList.Values;
                using (Dictionary<ushort, Enemy>.ValueCollection.Enumerator enumerator = values.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Enemy current = enumerator.Current;
                        if ((current.xCollisionComponent.ibitCurrentColliderLayer & this.xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) != 0 && Vector2.Distance(current.xTransform.v2Pos, this.xFollowView.xEntity.xTransform.v2Pos) < 300f)
                        {
                            return true;
                        }
                    }
                }
                bNearby = false;
            }
            return bNearby;
        }
        public override void OnUpdate()
        {
            bool flag = this.bClientConnect;
            if (flag)
            {
				this.xOwner.xTransform.SetBoth(this.xFollowView.xEntity.xTransform.v2Pos);
				this.bClientConnect = false;
            }
			this.xChatBubble.Update();
			this.xCombatBubble.Update();
            IEntity xEntity = this.xFollowView.xEntity;
            this.iCounter++;
            // iCounter only grows, so this location check runs once per behaviour instance, on its
            // 60th update.
            bool flag2 = this.iCounter == 60;
            if (flag2)
            {
                bool flag3 = CAS.CurrentZone == Level.ZoneEnum.EvergrindCity_Main;
                if (flag3)
                {
                    // Flags.Add is both the test and the effect here: a branch shows its bubble
                    // only when Add returns true, and the Contains checks tie the later Evergrind
                    // bubbles to story progress. The else-if chain shows at most one bubble.
                    if (CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_EvergrindCity))
                    {
                        this.SetBubble("MesidoChatBubble_EvergrindCity");
                    }
                    else if (CAS.Flags.Contains(FlagCodex.FlagID.AdventurerDiaryIntro_Evergrind) && CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_PostFestival))
                    {
                        this.SetBubble("MesidoChatBubble_PostFestival");
                    }
                    else if (CAS.Flags.Contains(FlagCodex.FlagID.AB_Z1_1_EvergrindCity_EltoRevealed) && CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_PostDadReveal))
                    {
                        this.SetBubble("MesidoChatBubble_PostDadReveal");
                    }
                    else if (CAS.Flags.Contains(FlagCodex.FlagID.AB_Z1_4_EvergrindCity_DaggerCultHasStolen) && CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_PostGameStart))
                    {
                        this.SetBubble("MesidoChatBubble_PostGameStart");
                    }
                }
                else if (CAS.CurrentZone == Level.ZoneEnum.EvergrindCity_Festival && CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_FestivalComment))
                {
                    this.SetBubble("MesidoChatBubble_FestivalComment");
                }
                else if (CAS.CurrentZone == Level.ZoneEnum.MountBloom_BotLeft && CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_MtBloom))
                {
                    this.SetBubble("MesidoChatBubble_MtBloom");
                }
                else if (CAS.CurrentRegion == Level.WorldRegion.Desert && CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_Desert))
                {
                    this.SetBubble("MesidoChatBubble_Desert");
                }
                else if (CAS.CurrentZone == Level.ZoneEnum.Desert_PortTown && CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_DesertTown))
                {
                    this.SetBubble("MesidoChatBubble_DesertTown");
                }
                else if (CAS.CurrentZone == Level.ZoneEnum.Endgame_Tower_Base && CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_Tower))
                {
                    this.SetBubble("MesidoChatBubble_Tower");
                }
                else if (CAS.CurrentZone == Level.ZoneEnum.TimeTown_PuzzleCave_StatueRoom && CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_PuzzleWorld))
                {
                    this.SetBubble("MesidoChatBubble_PuzzleWorld");
                }
                else if (CAS.CurrentZone == Level.ZoneEnum.GhostShip_F1BossRoom && CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_SeeGhost))
                {
                    this.SetBubble("MesidoChatBubble_SeeGhost");
                }
                else if (CAS.CurrentZone == Level.ZoneEnum.EvergrindFields_West && CAS.Flags.Contains(FlagCodex.FlagID.AB_Z1_1_EvergrindCity_EltoRevealed) && CAS.Flags.Add(FlagCodex.FlagID._MesidoChatBubble_PostDadReveal))
                {
                    this.SetBubble("MesidoChatBubble_EGWestAfterTowerAppear");
                }
            }
            this.iBanterCooldown--;
            bool flag20 = this.iCombatBanterCooldown > 0;
            if (flag20)
            {
                this.iCombatBanterCooldown--;
            }
            // Mirrors the followed entity's alpha and virtual height, so the NPC fades and rises
            // with it.
            bool flag21 = xEntity.GetRenderComponentIfAny() != null;
            if (flag21)
            {
                this.xOwner.xRenderComponent.fAlpha = xEntity.GetRenderComponentIfAny().fAlpha;
                this.xOwner.xRenderComponent.fVirtualHeight = xEntity.GetRenderComponentIfAny().fVirtualHeight;
            }
            // This runs before the distance is measured below. After a teleport fDistance is
            // therefore zero, and no pull is applied this frame.
            bool flag22 = this.xFollowView.xEntity.iPhasing == -1 || (double)Vector2.Distance(this.xOwner.xTransform.v2Pos, this.xFollowView.xEntity.xTransform.v2Pos) > 400.0;
            if (flag22)
            {
                this.TeleportToOwner();
            }
            float fDistance = Vector2.Distance(this.xOwner.xTransform.v2Pos, xEntity.xTransform.v2Pos);
            Vector2 v2ToTarget;
            // Falls back to (1, 0) when the two positions coincide, since normalizing a zero
            // vector would give NaN components.
            if (this.xOwner.xTransform.v2Pos != xEntity.xTransform.v2Pos)
                v2ToTarget = Vector2.Normalize(xEntity.xTransform.v2Pos - this.xOwner.xTransform.v2Pos);
            else
                v2ToTarget = new Vector2(1f, 0.0f);
            // Re-rolls the wander heading when iExistTimer is 1, 121, 241 and so on. The new
            // heading is a random vector with components in [-1, 1) plus half the unit direction
            // to the target, normalized, so the drift leans toward the player.
            bool flag23 = this.iExistTimer % 120 == 1;
            if (flag23)
            {
                System.Random randomInVisual = Program.GetTheGame().randomInVisual;
                this.v2AmbientWantDirection = new Vector2((float)randomInVisual.NextDouble() * 2f - 1f, (float)randomInVisual.NextDouble() * 2f - 1f) + v2ToTarget / 2f * 1f;
                this.v2AmbientWantDirection.Normalize();
            }
            // The drift moves the NPC using the previous frame's travel direction. Only afterwards
            // is the travel direction seeded, if it is zero, and eased 3% toward the wanted
            // heading.
            this.xOwner.xTransform.v2Pos += this.v2AmbientTravelDirection * 0.2f;
            bool flag24 = this.v2AmbientTravelDirection == Vector2.Zero;
            if (flag24)
            {
                this.v2AmbientTravelDirection = this.v2AmbientWantDirection / 2f;
            }
            this.v2AmbientTravelDirection = Vector2.Lerp(this.v2AmbientTravelDirection, this.v2AmbientWantDirection, 0.03f);
            // Pull speed grows linearly past fDistanceAtMove. At 67.5 units it is (67.5 - 15) /
            // (120 - 15) * 2 = 1.0; at 172.5 it would be 3.0 and is capped to 2.5, a cap first
            // reached at 146.25 units.
            bool flag25 = (double)fDistance > fDistanceAtMove;
            if (flag25)
            {
                float fSpeed = (fDistance - this.fDistanceAtMove) / (this.fMaxVelocityAtDistance - this.fDistanceAtMove) * 2f;
                bool flag26 = (double)fSpeed > 2.5;
                if (flag26)
                {
                    fSpeed = 2.5f;
                }
                this.xOwner.xTransform.v2Pos += v2ToTarget * fSpeed;
                // Only the Misc_FollowCard type speeds up its animation. At speed 1.0 the warp is
                // 1.3, and it always stays between 1 and 2.5.
                bool flag27 = ((NPC)(this.xOwner)).enType == NPCCodex.NPCTypes.Misc_FollowCard;
                if (flag27)
                {
					float fAnimationTimeWarp = MathHelper.Clamp(fSpeed * 1.3f, 1f, 2.5f);
					xOwner.xRenderComponent.fAnimationTimeWarp = fAnimationTimeWarp;
                }
            }
            // iExistTimer, and with it the wander re-roll, advances only while the current
            // animation can be cancelled by movement. Facing then switches to the closest
            // direction toward the target unless bDontChangeAnimation is set.
            bool isMoveCancellable = this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable;
            if (isMoveCancellable)
            {
                this.iExistTimer++;
                Vector2 v2AnimationDirection = v2ToTarget;
                bool flag28 = !this.bDontChangeAnimation;
                if (flag28)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2AnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            // Keeps the server position equal to the locally computed one.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }
        /// <summary>
        /// Instruction 0 sets the movement collider's box width to 40, and
        /// OnGenericOutsideInstruction does the same for ID 0. Other IDs are ignored, and the cast
        /// requires the movement collider to be a BoxCollider.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            bool flag = byInstructionID == 0;
            if (flag)
            {
                ((BoxCollider)this.xOwner.xCollisionComponent.xMovementCollider).iWidth = 40;
            }
        }
        public override void OnGenericOutsideInstruction(int iID)
        {
            bool flag = iID == 0;
            if (flag)
            {
                ((BoxCollider)this.xOwner.xCollisionComponent.xMovementCollider).iWidth = 40;
            }
        }
    }
}
