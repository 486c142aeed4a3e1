/*
 * Controls a companion entity that drifts after a followed player and flies over to nearby bushes,
 * jars, crates, barrels, NPCs, enemies and fishing spots to show one-time tutorial hints. It also
 * speaks random lines in two chat bubbles. OnUpdate is the per-update driver: it ticks the bubbles
 * and cooldowns, advances the hint state held in enCurrentHint and enQueuedHint, picks idle
 * banter, then moves and animates the owner. HandleFlagTrigger is the single place that shows hint
 * text and records shown hints in the session's henActiveFlags, which the rest of the code reads
 * to avoid repeats. Game events wired in the constructor add combat reactions, and OnLevelUnload
 * must run to detach them and unregister the bubbles.
 */
using System;
using SoG;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Behaviours
{
	/// <summary>
	/// Behaviour attached to an Enemy owner. All its state lives in instance fields and is advanced
	/// once per OnUpdate call; the existing comments treat 600 updates as ten seconds.
	/// </summary>
	public class NPC_Naniva : EnemyBehaviour
	{
		#region Variables
		public Vector2 v2Direction = Vector2.Zero;
		float fMaximumAllowedLocalDistance = 10f;
		public float fVelocity = 3f;
		/// <summary>
		/// Counts only the updates in which the current animation is move-cancellable. OnUpdate
		/// rerolls the wander direction when this is 1 modulo 120, so wander changes pause while
		/// other animations play.
		/// </summary>
		public int iExistTimer = 0;
		
		/// <summary>
		/// Incremented every update. Its value modulo 10 chooses which object category the hint
		/// scan checks this update, and it is reset to 0 when a proximity hint is shown, so the
		/// 300-update reset window counts from that moment.
		/// </summary>
		public int iCounter = 0;
		public float fHeightPendulum = 0f;
        public int iHeightPendulumDirection = 1;
        /// <summary>
        /// Unit-length wander goal, rerolled every 120 counted updates. v2AmbientTravelDirection
        /// eases toward it by 3% per update and adds a small drift on top of the follow movement.
        /// </summary>
        public Vector2 v2AmbientWantDirection = Vector2.Zero;
        public Vector2 v2AmbientTravelDirection = Vector2.Zero;
        /// <summary>
        /// Together with fDistanceAtMove this scales follow speed: within 15 units the owner does
        /// not chase, and at 120 units the unclamped speed reaches 2 per update.
        /// </summary>
        public float fMaxVelocityAtDistance = 120f;
        public float fDistanceAtMove = 15f;
		#endregion

		public StaticRenderComponent xShadowComponent = null;
        /// <summary>
        /// A value of -1 or 0 means idle. A positive value counts down by one per update and, on
        /// reaching 0, unregisters xAttackPhaseEnemy's current phase and clears its hit list, so
        /// xAttackPhaseEnemy must be set whenever this is made positive.
        /// </summary>
        public int iRemoveAPCountDown = -1;

		public IEntity xOverrideTarget = null;

		public AttackPhase xAttackPhaseEnemy = null;

        /// <summary>
        /// While true, OnUpdate returns at once, freezing movement, bubbles, cooldowns and hints.
        /// </summary>
        public bool bDying = false;

		public ushort iAnimPlus = 0;

		/// <summary>
		/// Player whose entity is followed. OnUpdate and TeleportToOwner dereference it without a
		/// null check, so it must be set before the first update; only EnemiesNearby tests it for
		/// null.
		/// </summary>
		public PlayerView xFollowView = null;

		/// <summary>
		/// When set, this replaces the followed player as the movement target, doubles follow speed
		/// and suspends the distance teleport. The hint scan sets it, and it is cleared when a
		/// proximity hint resets.
		/// </summary>
		public IEntity xOverrideFlyTo = null;
        /// <summary>
        /// When set, the owner faces this transform instead of its travel direction.
        /// </summary>
        public TransformComponent xOverrideLookat = null;

		/// <summary>
		/// Hint being worked on. For proximity hints it is the one to show on arrival at
		/// xOverrideFlyTo; otherwise it is the last shown flag, which drives the introduction
		/// chain. Null means idle and allows scanning and banter.
		/// </summary>
		public FlagCodex.FlagID enCurrentHint = FlagCodex.FlagID.Null;
        /// <summary>
        /// Next flag to show once both hint displays are idle. HandleFlagTrigger sets it to chain
        /// the bag-tip steps and clears it after the last one.
        /// </summary>
        public FlagCodex.FlagID enQueuedHint = FlagCodex.FlagID.Null;
		/// <summary>
		/// Decremented every update with no floor. Scanning, banter and OnEnemyDestroyed all wait
		/// for it to fall to 0 or below.
		/// </summary>
		private int iHintCooldown = 0;
		/// <summary>
		/// Gap between idle banter turns, decremented every update. It is set to 600 at each turn,
		/// or to 200 when a follow-up line is queued; OnEnemyHurt also reads it.
		/// </summary>
		private int iBanterCooldown = 0;
        /// <summary>
        /// Shared by the kill cheer and the hurt reaction. It stops at 0, and each reaction needs
        /// it to be exactly 0.
        /// </summary>
        private int iCombatBanterCooldown = 0;

        /// <summary>
        /// When set, the next update snaps the owner onto the followed player once and clears the
        /// flag.
        /// </summary>
        public bool bClientConnect = false;

		/// <summary>
		/// Line ID to say on the next banter turn instead of a random one. It is set after lines
		/// that have a follow-up and cleared once said.
		/// </summary>
		private string sForceNextBanter = "";
		/// <summary>
		/// Index into lsRandomBanterIDs of the last random line. It starts at -1 so the first pick
		/// can never match it.
		/// </summary>
		private int iPreviousBanter = -1;

        /// <summary>
        /// Eleven random banter IDs. The lines with IDs 04 and 09 each queue a follow-up through
        /// sForceNextBanter.
        /// </summary>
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

        #region HeyListen Chat Bubble Variables
        /// <summary>
        /// Bubble used for idle banter; OnPlayerHurt stays silent while it is displaying.
        /// </summary>
        private ChatbubbleRendercomponent xChatBubble = null;
        /// <summary>
        /// Separate bubble for kill cheers and hurt reactions, drawn at 70% alpha, so these lines
        /// never overwrite banter text.
        /// </summary>
        private ChatbubbleRendercomponent xCombatBubble = null;
        #endregion

		/// <summary>
		/// Turns off the owner's network animation and position sync and its network instantiation,
		/// so each machine moves it locally. It subscribes four handlers to game-wide events;
		/// OnLevelUnload removes the same four, and without that call the handlers would keep
		/// running against this instance.
		/// </summary>
		public NPC_Naniva(Enemy xEnemy)
			: base()
		{
			xOwner = xEnemy;

			xOwner.bSyncAnimationWithServer = false;
			xOwner.bSyncNetworkPosition = false;
			xOwner.bInstantiateInNetwork = false;

            Program.game.OnEnemyKilledEvent += this.OnEnemyDestroyed;
            Program.game.OnLevelUnloadEvent += this.OnLevelUnload;
            Program.game.OnEnemyDamagedEvent += this.OnEnemyHurt;
            Program.game.lxCallOnPlayerDamage.Add(this.OnPlayerHurt);

            #region Create Naniva's Chat Bubble
            // Both bubbles are registered with the GUI renderer and start with a display timer of
            // 0, the value the combat handlers read as not showing. Their text is later replaced
            // through SetBubble and SetCombatBubble.
            xChatBubble = new ChatbubbleRendercomponent(
                ChatbubbleRendercomponent.ChatTileSet.Regular,
                xOwner.xTransform,
                "Let's go!"
            );
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xChatBubble);
            xChatBubble.xBubble.iPopupTimer = 180;
            xChatBubble.xBubble.iDisplayTimer = 0;
            #endregion

            #region Create Naniva's Reaction Bubble
            // Same setup as the chat bubble, but with a popup timer of 60 instead of 180.
            xCombatBubble = new ChatbubbleRendercomponent(
                ChatbubbleRendercomponent.ChatTileSet.Regular,
                xOwner.xTransform,
                "Let's go!"
            );
            Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xCombatBubble);
            xCombatBubble.xBubble.iPopupTimer = 60;
            xCombatBubble.xBubble.iDisplayTimer = 0;
            xCombatBubble.fAlpha = 0.7f;
            #endregion
        }

		/// <summary>
		/// Places the owner on the followed player's position and copies its virtual height. It
		/// then registers a FadeInRenderComponent watcher with a value of 30 for the owner's render
		/// component. OnUpdate calls this when the player is phasing or more than 400 units away.
		/// </summary>
		public void TeleportToOwner()
		{
			xOwner.xTransform.SetBoth(
				this.xFollowView.xEntity.xTransform.v2Pos
			);
			xOwner.xRenderComponent.fVirtualHeight = this.xFollowView.xEntity.xRenderComponent.fVirtualHeight;

            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(
				xOwner.xRenderComponent,
				30
			), true);
		}

		/// <summary>
		/// Clients run the same local update, which matches the network position sync disabled in
		/// the constructor.
		/// </summary>
		public override void OnClientUpdate()
		{
			OnUpdate();
		}

		/// <summary>
		/// Message ID 0 carries a 16-bit flag ID, which is shown through HandleFlagTrigger as if it
		/// had been triggered locally. Any other ID is read as one byte and ignored.
		/// </summary>
		public override void OnAdvancedNetworkMessage(InMessage msg)
		{
            byte byMessageID = msg.ReadByte();
            if (byMessageID == 0)
            {
                FlagCodex.FlagID enFlag = (FlagCodex.FlagID)msg.ReadUInt16();
                this.HandleFlagTrigger(enFlag);
            }
		}

		/// <summary>
		/// Shows the hint text for one flag. Flags that are added to henActiveFlags become
		/// one-time: OnUpdate skips them afterwards. The introduction chain steps and BagBanter01
		/// are not recorded here. It always ends by setting enCurrentHint and may
		/// queue _BagTips_Naniva3.
		/// </summary>
		public void HandleFlagTrigger(FlagCodex.FlagID enFlag)
		{
			//Neutralize Naniva's hints when nearing the end or during the final level
			if (
				Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._TRIGGER_END_CUTSCENE) ||
				Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.SeasonTemple
			)
				return;

			#region Introduction
			// Only the first step of the introduction chain is added to henActiveFlags. OnUpdate
			// walks the later steps by looking at enCurrentHint rather than at recorded flags.
			if (enFlag == FlagCodex.FlagID._HeyListen_Introduction)
			{
				Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
	                CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_Introduction"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_Introduction")
				);
				Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
			}

			else if (enFlag == FlagCodex.FlagID._BagTips_Naniva1)
			{
				Program.game.xLocalPlayer.xGUIStuff.SetBagOfTricks(
	                CAS.GetLibraryText("NoticesAndTips", "BagTips_Naniva"),
					CAS.TranslationExists("NoticesAndTips", "BagTips_Naniva")
				);
			}

            else if (enFlag == FlagCodex.FlagID._HeyListen_Introduction2)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_Introduction02"),
                    CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_Introduction02")
                );
            }

            else if (enFlag == FlagCodex.FlagID._BagTips_Naniva2)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetBagOfTricks(
                    CAS.GetLibraryText("NoticesAndTips", "BagTips_Naniva2"),
                    CAS.TranslationExists("NoticesAndTips", "BagTips_Naniva2")
                );
            }
            #endregion

            #region Collision-Oriented Dialogue Triggers ("Hey, listen!")
            else if (enFlag == FlagCodex.FlagID._HeyListen_Bush)
            {
                // Each proximity hint is recorded so that the arrival check in OnUpdate, which
                // needs the flag to be absent, does not show it twice.
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_Bush"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_Bush")
                );
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_Jar)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_Jar"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_Jar")
                );
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_Barrel)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_Barrel"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_Barrel")
                );
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_Crate)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_Crate"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_Crate")
                );
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_NPC)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_NPC"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_NPC")
                );
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_Enemy)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_Enemy"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_Enemy")
                );
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_EXP)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_EXP"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_EXP")
				);
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_Energy)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_Energy"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_Energy")
				);
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_Fishing)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_FishingSpot"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_FishingSpot")
                );
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_LevelUp)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_LevelUp"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_LevelUp")
                );
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_Loot)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_Loot"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_Loot")
                );
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_Shield)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_Shield"),
                    CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_Shield")
                );

                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
            }
            #endregion

            #region Other Multi-Step Hints
            else if (enFlag == FlagCodex.FlagID._BagTips_Naniva3)
            {
                // Starts the three-step bag banter. Each step queues the next in enQueuedHint, and
                // OnUpdate shows it once the displays are idle: _BagTips_Naniva3, then
                // _HeyListen_BagBanter01, then _BagTips_Naniva4.
                Program.game.xLocalPlayer.xGUIStuff.SetBagOfTricks(
                    CAS.GetLibraryText("NoticesAndTips", "BagTips_Naniva3"),
                    CAS.TranslationExists("NoticesAndTips", "BagTips_Naniva3")
                );
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
                this.enQueuedHint = FlagCodex.FlagID._HeyListen_BagBanter01;
            }

            else if (enFlag == FlagCodex.FlagID._HeyListen_BagBanter01)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(
                    CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_BagBanter01"),
					CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_BagBanter01")
                );

                this.enQueuedHint = FlagCodex.FlagID._BagTips_Naniva4;
            }

            else if (enFlag == FlagCodex.FlagID._BagTips_Naniva4)
            {
                Program.game.xLocalPlayer.xGUIStuff.SetBagOfTricks(
                    CAS.GetLibraryText("NoticesAndTips", "BagTips_NanivaShutUp"),
					CAS.TranslationExists("NoticesAndTips", "BagTips_NanivaShutUp")
                );

                // Recording _BagTips_Naniva4 ends the chain and switches OnEnemyDestroyed from
                // loot hints to cheers.
                Program.game.xGameSessionData.henActiveFlags.Add(enFlag);
                this.enQueuedHint = FlagCodex.FlagID.Null;
                this.iHintCooldown = 600; //10 seconds cooldown
            }
            #endregion

			// Set even for flags that no branch above recognizes, so OnUpdate treats any handled
			// flag as the current hint until its own rules clear it.
			this.enCurrentHint = enFlag;

			// Once 4 or more HeyListen flags in the counted range are active, BagTips_Naniva3 is
			// queued once and _TRIGGER_SHOWED_UNEXPECTED_HINT is set.
			if (
				!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._TRIGGER_SHOWED_UNEXPECTED_HINT) &&
				this.CheckHeyListenCount() >= 4
			)
			{
				// For example, with Introduction, Bush, Jar and Crate recorded the count is 4, so
				// _BagTips_Naniva3 is shown at the next idle moment, and the trigger flag stops
				// this from running again.
				Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._TRIGGER_SHOWED_UNEXPECTED_HINT);
				this.enQueuedHint = FlagCodex.FlagID._BagTips_Naniva3;
			}
		}

		/// <summary>
		/// Accepts a candidate hint target only if it lies at least 300 units left of the level's
		/// right bound, is not to the right of the owner, and is within 140 units. Example: with
		/// the owner at X 500 and the bound at 1000, a target at X 450 that is 60 units away
		/// passes, while one at X 510 fails the second test.
		/// </summary>
		public bool AcceptedOverridePosition(Vector2 v2Pos)
		{
			int Right = Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Right;
			if (v2Pos.X > Right - 300)
				return false;

			if (v2Pos.X > this.xOwner.xTransform.v2Pos.X)
				return false;

			if (Vector2.Distance(this.xOwner.xTransform.v2Pos, v2Pos) > 140f)
				return false;

			return true;
		}
		/// <summary>
		/// Kill handler, gated by the hint cooldown and the end-game checks. Before
		/// _BagTips_Naniva4 is recorded, each kill shows the loot hint straight away with a
		/// 600-update hint cooldown; after that, a kill may trigger a cheer in the combat bubble.
		/// </summary>
		public void OnEnemyDestroyed(Enemy x)
        {
            if (this.iHintCooldown > 0)
                return;

			//Neutralize Naniva's hints when nearing the end or during the final level
			if (
				Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._TRIGGER_END_CUTSCENE) ||
				Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.SeasonTemple
			)
				return;
			
            if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._BagTips_Naniva4))
			{
				// HandleFlagTrigger records _HeyListen_Loot at once, so in OnUpdate the arrival
				// check is skipped and only the reset branch runs. That branch clears
				// enCurrentHint once iCounter is at least 300 or the player is over 300 units
				// away; iCounter is not reset here.
				this.HandleFlagTrigger(FlagCodex.FlagID._HeyListen_Loot);
                this.iHintCooldown = 600; //10 seconds cooldown
            }
			else
			{
				if (xCombatBubble.xBubble.iDisplayTimer <= 0 && this.iCombatBanterCooldown == 0)
				{
                    // The cooldown is spent before the distance and chance checks, so a kill that
                    // ends in silence still blocks cheers for 300 updates.
                    this.iCombatBanterCooldown = 300; //5 seconds cooldown
					if (Vector2.Distance(x.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) > 200f)
						return;
					// Next(4) < 3 returns for 0, 1 and 2, so a cheer follows only one time in
					// four.
					if (CAS.RandomInVisual.Next(4) < 3)
						return;
					
					int iPick = CAS.RandomInVisual.Next(4);
					string sKeyID = "";
					if (iPick == 0)
						sKeyID = "NanivaBubbleFightCheer01";
					else if (iPick == 1)
						sKeyID = "NanivaBubbleFightCheer02";
					else if (iPick == 2)
						sKeyID = "NanivaBubbleFightCheer03";
					else if (iPick == 3)
						sKeyID = "NanivaBubbleFightCheer04";
					
					this.SetCombatBubble(sKeyID);
				}
			}
		}

        /// <summary>
        /// Detaches the same four handlers the constructor attached, including this one, and
        /// removes both bubbles from rendering.
        /// </summary>
        public void OnLevelUnload()
        {
            Program.game.OnEnemyKilledEvent -= this.OnEnemyDestroyed;
            Program.game.OnLevelUnloadEvent -= this.OnLevelUnload;
            Program.game.OnEnemyDamagedEvent -= this.OnEnemyHurt;
            Program.game.lxCallOnPlayerDamage.Remove(this.OnPlayerHurt);

            UnregisterBubbles();
        }

		/// <summary>
		/// Reacts only to damage to the followed player, while the banter bubble is not displaying,
		/// for damage type 0 and when the combat cooldown is exactly 0. It then sets a 460-update
		/// cooldown and shows one of four care lines in the combat bubble.
		/// </summary>
		public void OnPlayerHurt(
			PlayerView xView,
			int iInDamage,
			byte byType
		)
		{
			//Neutralize Naniva's hints when nearing the end or during the final level
			if (
				Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._TRIGGER_END_CUTSCENE) ||
				Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.SeasonTemple
			)
				return;

			if (xView != xFollowView)
				return;
			if (this.xChatBubble.xBubble.iDisplayTimer > 0)
				return;

			if (byType == 0 && this.iCombatBanterCooldown == 0)
			{
                this.iCombatBanterCooldown = 460;
				int iPick = CAS.RandomInVisual.Next(4);
				string sKeyID = "";

				if (iPick == 0)
					sKeyID = "NanivaBubbleFightCare01";
				else if (iPick == 1)
					sKeyID = "NanivaBubbleFightCare02";
				else if (iPick == 2)
					sKeyID = "NanivaBubbleFightCare03";
				else if (iPick == 3)
					sKeyID = "NanivaBubbleFightCare04";

				this.SetCombatBubble(sKeyID);
			}
		}

		/// <summary>
		/// Ignores hits while banter is on cooldown or when the hurt enemy is more than 200 units
		/// from the owner.
		/// </summary>
		public void OnEnemyHurt(
			Enemy xView,
			int iInDamage,
			byte byType
		)
		{
			if (this.iBanterCooldown > 0)
				return;

			if (Vector2.Distance(xView.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) > 200f)
				return;

			CAS.RandomInVisual.Next(15);
		}

		/// <summary>
		/// Counts active flags whose numeric IDs run from _HeyListen_Introduction through
		/// _HeyListen_Shield inclusive. The count therefore depends on the enum's ordering: any
		/// flag declared between those two counts, and one declared outside them does not.
		/// </summary>
		public int CheckHeyListenCount()
		{
			int iResult = 0;
			for (
				int i = (ushort)FlagCodex.FlagID._HeyListen_Introduction;
				i < (ushort)FlagCodex.FlagID._HeyListen_Shield + 1;
				i++
			)
			{
				if (Program.game.xGameSessionData.henActiveFlags.Contains((FlagCodex.FlagID)i))
					iResult++;
			}
			return iResult;
		}
		public void UnregisterBubbles()
        {
            this.xCombatBubble.Unregister();
            this.xChatBubble.Unregister();
        }

        /// <summary>
        /// Looks up the line in the DialogueSnippets library, writes it to the banter bubble and
        /// refreshes the bubble, then stores whether a translation exists. SetCombatBubble does the
        /// same for the combat bubble.
        /// </summary>
        public void SetBubble(string sStringID)
        {
			string sText = CAS.GetLibraryText("DialogueSnippets", sStringID);
			bool bTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);
			
			this.xChatBubble.xBubble.sMessage = sText;
			this.xChatBubble.RefreshBubble();
			this.xChatBubble.bTranslated = bTranslated;
        }
        
		public void SetCombatBubble(string sStringID)
        {
			string sText = CAS.GetLibraryText("DialogueSnippets", sStringID);
			bool bTranslated = CAS.TranslationExists("DialogueSnippets", sStringID);
			
			this.xCombatBubble.xBubble.sMessage = sText;
			this.xCombatBubble.RefreshBubble();
			this.xCombatBubble.bTranslated = bTranslated;
        }

		/// <summary>
		/// True when any enemy that shares at least one collider layer bit with the followed player
		/// is within 300 units of that player. Returns false when there is no followed player.
		/// Banter is skipped while this holds.
		/// </summary>
		public bool EnemiesNearby()
		{
			if (this.xFollowView == null)
				return false;
			
			foreach(Enemy x in Program.game.dixEnemyList.Values)
			{
				if ((x.xCollisionComponent.ibitCurrentColliderLayer & this.xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) == 0)
					continue;
				
				if(Vector2.Distance(x.xTransform.v2Pos, this.xFollowView.xEntity.xTransform.v2Pos) < 300f)
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// Order per update: stop if dying, snap on client connect, tick the bubbles and cooldowns,
		/// run the hint and banter logic, copy alpha and height from the target, teleport if
		/// needed, tick the attack-phase countdown, then move and animate. The hint logic can
		/// return early, which skips all the later steps for that update.
		/// </summary>
		public override void OnUpdate()
		{
			#region When dying animation is playing
			if (bDying)
				return;
			#endregion
			
			if (bClientConnect)
			{
				this.xOwner.xTransform.SetBoth(xFollowView.xEntity.xTransform.v2Pos);
				bClientConnect = false;
			}
			
			this.xChatBubble.Update();
            this.xCombatBubble.Update();

            // The movement target defaults to the followed player; a fly-to override replaces it.
            IEntity xTarget = this.xFollowView.xEntity;
			this.iCounter += 1;

            #region Hint Override System
            if (this.xOverrideFlyTo != null)
				xTarget = this.xOverrideFlyTo;
			
			Game1 game = Program.game;
			HashSet<FlagCodex.FlagID> hActiveFlags = game.xGameSessionData.henActiveFlags;
			this.iHintCooldown -= 1;
            this.iBanterCooldown -= 1;
            if (this.iCombatBanterCooldown > 0) this.iCombatBanterCooldown -= 1;

			//Out of the last level and season temple
			if (
				!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._TRIGGER_END_CUTSCENE) &&
				Program.game.xLevelMaster.xCurrentLevel.enRegion != Level.WorldRegion.SeasonTemple &&
				Program.game.xLevelMaster.xCurrentLevel.enZone != Level.ZoneEnum.WinterLand_FaeVillage
			)
			{
	            // Proximity hints: the owner has been sent to xOverrideFlyTo, and the hint is
	            // shown when it comes within 30 units of that target.
	            if (
	                this.enCurrentHint == FlagCodex.FlagID._HeyListen_Bush ||
                    this.enCurrentHint == FlagCodex.FlagID._HeyListen_Jar ||
	                this.enCurrentHint == FlagCodex.FlagID._HeyListen_Crate ||
	                this.enCurrentHint == FlagCodex.FlagID._HeyListen_Barrel ||
	                this.enCurrentHint == FlagCodex.FlagID._HeyListen_NPC ||
	                this.enCurrentHint == FlagCodex.FlagID._HeyListen_Enemy ||
	                this.enCurrentHint == FlagCodex.FlagID._HeyListen_Fishing ||
	                this.enCurrentHint == FlagCodex.FlagID._HeyListen_Loot
	            ) 
	            {
					//Trigger, check if has not seen dialogue
					if (
						!hActiveFlags.Contains(this.enCurrentHint) &&
						Vector2.Distance(this.xOverrideFlyTo.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 30f
					) 
					{
						// iCounter is reset so the 300-update reset window starts now, and the
						// 600-update cooldown stops the scan from picking a new target right away.
						this.HandleFlagTrigger(this.enCurrentHint);
						iCounter = 0;
						this.iHintCooldown = 600; //10 seconds cooldown
					}

	                //Reset
	                if (
						hActiveFlags.Contains(this.enCurrentHint) &&
	                    (iCounter >= 300 || Vector2.Distance(this.xFollowView.xEntity.xTransform.v2Pos, xOwner.xTransform.v2Pos) > 300f)
	                )
	                {
	                    // Clearing both hands movement back to the followed player and reopens
	                    // scanning once the cooldown ends.
	                    this.xOverrideFlyTo = null;
	                    this.enCurrentHint = FlagCodex.FlagID.Null;
	                }
	            }
	            else if (this.enCurrentHint != FlagCodex.FlagID.Null)
	            {
                    //Do not trigger while Hey, Listen dialogue is visible to be put in queue
	                if (game.xLocalPlayer.xGUIStuff.xNaniva.iDisplayTimeLeft <= 0 && game.xLocalPlayer.xGUIStuff.xBag.iDisplayTimeLeft <= 0)
	                {
	                    // Introduction chain. Each step is shown only after both the xNaniva and
	                    // xBag displays have run out of time, in the order Introduction,
	                    // _BagTips_Naniva1, _HeyListen_Introduction2, _BagTips_Naniva2. Any other
	                    // non-proximity hint is simply cleared at that point.
	                    if (this.enCurrentHint == FlagCodex.FlagID._HeyListen_Introduction)
	                        this.HandleFlagTrigger(FlagCodex.FlagID._BagTips_Naniva1);
	                    else if (this.enCurrentHint == FlagCodex.FlagID._BagTips_Naniva1)
	                        this.HandleFlagTrigger(FlagCodex.FlagID._HeyListen_Introduction2);
                        else if (this.enCurrentHint == FlagCodex.FlagID._HeyListen_Introduction2)
                            this.HandleFlagTrigger(FlagCodex.FlagID._BagTips_Naniva2);
	                    else
			                this.enCurrentHint = FlagCodex.FlagID.Null;
	                }
	            }

	            if (this.enQueuedHint != FlagCodex.FlagID.Null)
	            {
	                // A queued hint takes priority over scanning. When it is shown, the update
	                // returns before movement, so the owner does not move on that update.
	                if (
	                    CAS.LocalPlayer.xGUIStuff.xNaniva.iDisplayTimeLeft <= 0 && 
	                    CAS.LocalPlayer.xGUIStuff.xBag.iDisplayTimeLeft <= 0
	                )
	                {
						this.HandleFlagTrigger(this.enQueuedHint);
						return;
	                }
	            }
	            else
	            {
	                if (
	                    !hActiveFlags.Contains(FlagCodex.FlagID._DoTalkWithNaniva) &&
	                    this.enCurrentHint == FlagCodex.FlagID.Null &&
	                    game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main
	                )
	                {
						// HashSet.Add returns true only the first time this string flag is added.
						// The introduction therefore starts once, even though this block runs
						// every update in that zone until _DoTalkWithNaniva is set.
						if (
							Program.game.xGameSessionData.hsActiveStringFlags.Add(
								"Asdamos"
							)
						)
							this.HandleFlagTrigger(FlagCodex.FlagID._HeyListen_Introduction);
	                }

					if (
						!hActiveFlags.Contains(FlagCodex.FlagID._DoTalkWithNaniva) &&
						game.xLevelMaster.xCurrentLevel.enRegion != Level.WorldRegion.EvergrindCity &&
						game.xLevelMaster.xCurrentLevel.enRegion != Level.WorldRegion.EvergrindHQ
					)
					{
						// Leaving the EvergrindCity and EvergrindHQ regions sets _DoTalkWithNaniva
						// permanently, which unlocks scanning and banter even if the introduction
						// never played.
						hActiveFlags.Add(FlagCodex.FlagID._DoTalkWithNaniva);
					}


	                // The scan spreads its work over updates: iCounter modulo 10 picks one
	                // category per update (0 bush, 1 jar, 2 crate, 3 barrel, 4 NPC, 5 enemy, 7
	                // fishing; 6, 8 and 9 scan nothing). Each category stops being scanned once
	                // its examined flag is set.
	                if (
						hActiveFlags.Contains(FlagCodex.FlagID._DoTalkWithNaniva) &&
	                    this.enCurrentHint == FlagCodex.FlagID.Null &&
	                    this.iHintCooldown <= 0
	                )
					{
	                    //Find a bush NearYou
                        if(
	                        this.iCounter % 10 == 0 &&
	                        !hActiveFlags.Contains(FlagCodex.FlagID._C_BUSH_EXAMINED)
	                    )
	                    {
	                        foreach(DynamicEnvironment x in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
	                        {
								// The five enum values starting at Bush count as bushes. The jar,
								// crate and barrel scans below use spans of 6, 13 and 11 values.
								if (x.enType < DynamicEnvironmentCodex.ObjectTypes.Bush ||
									x.enType >= DynamicEnvironmentCodex.ObjectTypes.Bush + 5)
									continue;
								
								// Objects on no collider layer shared with the followed player are
								// skipped.
								if ((x.xCollisionComponent.ibitCurrentColliderLayer & this.xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) == 0)
									continue;
								
								// A candidate must pass AcceptedOverridePosition, and Raycast must
								// return false for the midpoint between it and the owner. The
								// first match becomes the fly-to target, and the update returns.
								if (
									this.AcceptedOverridePosition(x.xTransform.v2Pos) &&
	                                !this.Raycast(
	                                    (x.xTransform.v2Pos + this.xOwner.xTransform.v2Pos) / 2f
	                                )
								)
								{
									this.xOverrideFlyTo = x;
									this.enCurrentHint = FlagCodex.FlagID._HeyListen_Bush;
									return;
								}
							}
	                    }
	                    else if (
	                        this.iCounter % 10 == 1 &&
                            !hActiveFlags.Contains(FlagCodex.FlagID._C_JAR_EXAMINED)
	                    )
	                    {
	                        foreach(DynamicEnvironment x in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
	                        {
	                            if (
	                                (ushort)x.enType < (ushort)DynamicEnvironmentCodex.ObjectTypes.Jar ||
	                                (ushort)x.enType >= (ushort)DynamicEnvironmentCodex.ObjectTypes.Jar + 6
	                            )
									continue;
								
								if ((x.xCollisionComponent.ibitCurrentColliderLayer & this.xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) == 0)
									continue;
								
                                if (
									this.AcceptedOverridePosition(x.xTransform.v2Pos) &&
                                    !this.Raycast(
                                        (x.xTransform.v2Pos + this.xOwner.xTransform.v2Pos) / 2f
                                    )
								)
								{
	                                this.xOverrideFlyTo = x;
                                    this.enCurrentHint = FlagCodex.FlagID._HeyListen_Jar;
									return;
								}
	                        }
	                    }
						else if (
	                        this.iCounter % 10 == 2 &&
                            !hActiveFlags.Contains(FlagCodex.FlagID._C_CRATE_EXAMINED)
	                    )
	                    {
	                        foreach(DynamicEnvironment x in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
	                        {
								if ((ushort)x.enType < (ushort)DynamicEnvironmentCodex.ObjectTypes.Crate_Single ||
									(ushort)x.enType >= (ushort)DynamicEnvironmentCodex.ObjectTypes.Crate_Single + 13)
									continue;
								
								if ((x.xCollisionComponent.ibitCurrentColliderLayer & this.xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) == 0)
									continue;
								
								if (
									this.AcceptedOverridePosition(x.xTransform.v2Pos) &&
	                                !this.Raycast(
	                                    (x.xTransform.v2Pos + this.xOwner.xTransform.v2Pos) / 2f
	                                )
								)
								{
	                                this.xOverrideFlyTo = x;
                                    this.enCurrentHint = FlagCodex.FlagID._HeyListen_Crate;
									return;
								}
	                        }
	                    }
						else if (
	                        this.iCounter % 10 == 3 &&
                            !hActiveFlags.Contains(FlagCodex.FlagID._C_BARREL_EXAMINED)
	                    )
	                    {
							foreach(DynamicEnvironment x in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
							{
								if ((ushort)x.enType < (ushort)DynamicEnvironmentCodex.ObjectTypes.Barrel ||
									(ushort)x.enType >= (ushort)DynamicEnvironmentCodex.ObjectTypes.Barrel + 11)
									continue;
								
								if ((x.xCollisionComponent.ibitCurrentColliderLayer & this.xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) == 0)
									continue;
								
								if (
									this.AcceptedOverridePosition(x.xTransform.v2Pos) &&
	                                !this.Raycast(
	                                    (x.xTransform.v2Pos + this.xOwner.xTransform.v2Pos) / 2f
	                                )
								)
								{
	                                this.xOverrideFlyTo = x;
                                    this.enCurrentHint = FlagCodex.FlagID._HeyListen_Barrel;
									return;
								}
	                        }
	                    }

                        if (
                            this.iCounter % 10 == 4 &&
                            !hActiveFlags.Contains(FlagCodex.FlagID._C_NPC_EXAMINED)
                        )
                        {
                            foreach(NPC x in Program.game.dixNPCList.Values)
                            {
                                // The owner itself is skipped.
                                if (x == this.xOwner)
                                    continue;

                                if ((x.xCollisionComponent.ibitCurrentColliderLayer & this.xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) == 0)
                                    continue;

                                if (
                                    this.AcceptedOverridePosition(x.xTransform.v2Pos) &&
                                    !this.Raycast(
                                        (x.xTransform.v2Pos + this.xOwner.xTransform.v2Pos) / 2f
                                    )
                                )
                                {
                                    this.xOverrideFlyTo = x;
                                    this.enCurrentHint = FlagCodex.FlagID._HeyListen_NPC;
                                    return;
                                }
                            }
                        }

                        if (
                            this.iCounter % 10 == 5 &&
                            !hActiveFlags.Contains(FlagCodex.FlagID._C_ENEMY_EXAMINED)
                        )
                        {
                            foreach(Enemy x in Program.game.dixEnemyList.Values)
                            {
                                if ((x.xCollisionComponent.ibitCurrentColliderLayer & this.xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) == 0)
                                    continue;

                                if (
                                    this.AcceptedOverridePosition(x.xTransform.v2Pos) &&
                                    !this.Raycast(
                                        (x.xTransform.v2Pos + this.xOwner.xTransform.v2Pos) / 2f
                                    )
                                )
                                {
                                    this.xOverrideFlyTo = x;
                                    this.enCurrentHint = FlagCodex.FlagID._HeyListen_Enemy;
                                    return;
                                }
                            }
                        }

                        if (
                            this.iCounter % 10 == 7 &&
                            !hActiveFlags.Contains(FlagCodex.FlagID._C_FISHING_EXAMINED)
                        )
                        {
                            foreach (DynamicEnvironment x in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                            {
                                if (x.enType != DynamicEnvironmentCodex.ObjectTypes.FishingPlate)
                                    continue;

                                // Fishing plates are targeted at the center of their collider,
                                // wrapped in an EntityShell because the fly-to target must be an
                                // IEntity. This scan has no collider layer check.
                                Vector2 pos = Utility.PointToVector2((x as FishingPlate).recCollider.Center);
                                if (
                                    this.AcceptedOverridePosition(pos) &&
                                    !this.Raycast(
                                        (pos + this.xOwner.xTransform.v2Pos) / 2f
                                    )
                                )
                                {
                                    this.xOverrideFlyTo = new EntityShell(pos);
                                    this.enCurrentHint = FlagCodex.FlagID._HeyListen_Fishing;
                                    return;
                                }
                            }
                        }
	                }
				}

				// Banter needs no active cutscene, _DoTalkWithNaniva set, no current hint, and
				// both cooldowns at or below 0.
				if (
					!Program.game.xCutsceneMaster.bInCutscene &&
					hActiveFlags.Contains(FlagCodex.FlagID._DoTalkWithNaniva) && 
	                this.enCurrentHint == FlagCodex.FlagID.Null && 
                    this.iHintCooldown <= 0 &&
                    this.iBanterCooldown <= 0
	            )
	            {
                    // The 600-update cooldown is set before the nearby-enemy and chance checks, so
                    // a turn that says nothing still waits the full gap.
                    this.iBanterCooldown = 600;
					//Nothing to talk about? Talk small
					
					//Do not talk around fighters, who are concentrating
					if (!this.EnemiesNearby())
					{
						//If somehow forced, trigger dialogue
						if (this.sForceNextBanter != "")
						{
							this.SetBubble(this.sForceNextBanter);
							this.sForceNextBanter = "";
						}

						//Random chatter
                        else if (CAS.RandomInVisual.Next(5) == 0)
                        {
							//Special locations "Why are we here"
		                    if (
                                (
                                    game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.HalloweenForestWest ||
                                    game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.HalloweenForestEast ||
                                    game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.FlyingFortress
                                ) &&
                                CAS.RandomInVisual.Next(2) == 0
                            )
							{
                                // Per banter turn in these places, a location line comes one time
                                // in ten: 1 in 5 to speak at all, times 1 in 2 here.
                                int iPickNLBanter = CAS.RandomInVisual.Next(4);
                                string sIDNLBanter = "";

                                if (iPickNLBanter == 0)
                                    sIDNLBanter = "NanivaBubbleNegativeLocation01";
                                else if (iPickNLBanter == 1)
                                    sIDNLBanter = "NanivaBubbleNegativeLocation02";
                                else if (iPickNLBanter == 2)
                                    sIDNLBanter = "NanivaBubbleNegativeLocation03";
                                else if (iPickNLBanter == 3)
                                    sIDNLBanter = "NanivaBubbleNegativeLocation04";

                                this.SetBubble(sIDNLBanter);
                                return;
							}

                            // Pick the current banter
                            int currentIndex = CAS.RandomInVisual.Next(this.lsRandomBanterIDs.Count);
                            // Don't repeat the previous banter
                            if (currentIndex != iPreviousBanter)
                            {
                                // If the pick equals the previous index, nothing is said this turn
                                // and the 600 cooldown still applies; otherwise the new index is
                                // remembered.
                                this.iPreviousBanter = currentIndex;
                                // Play the dialogue
                                string currentBanter = this.lsRandomBanterIDs[currentIndex];
                                this.SetBubble(currentBanter);
                                // Base cooldown on current banter
                                // Force an extra where needed
                                if (currentBanter == "NanivaBubbleRandomBanter04")
                                {
                                    // The 200-update cooldown replaces 600, so the follow-up comes
                                    // at an earlier turn. It skips the 1-in-5 roll but still needs
                                    // no enemies nearby.
                                    this.sForceNextBanter = "NanivaBubbleRandomBanter04b";
									this.iBanterCooldown = 200;
                                }
                                else if (currentBanter == "NanivaBubbleRandomBanter09")
                                {
                                    // One of four follow-ups is chosen with equal chance.
                                    int extraBanter = CAS.RandomInVisual.Next(4);
                                    
                                    if (extraBanter == 0)
                                        this.sForceNextBanter = "NanivaBubbleRandomBanter09b";
                                    else if (extraBanter == 1)
                                        this.sForceNextBanter = "NanivaBubbleRandomBanter09c";
                                    else if (extraBanter == 2)
                                        this.sForceNextBanter = "NanivaBubbleRandomBanter09d";
                                    else if (extraBanter == 3)
                                        this.sForceNextBanter = "NanivaBubbleRandomBanter09e";

                                    this.iBanterCooldown = 200;
                                }
                            }
                        }
					}
	            }
			}
            #endregion
			
			// The owner copies the target's alpha and virtual height, so it fades and rises with
			// the followed player or the fly-to object.
			if (xTarget.GetRenderComponentIfAny() != null)
			{
				xOwner.xRenderComponent.fAlpha = xTarget.GetRenderComponentIfAny().fAlpha;
				xOwner.xRenderComponent.fVirtualHeight = xTarget.GetRenderComponentIfAny().fVirtualHeight;
			}
				
			//Teleport to original target if too far away
            if (xOverrideFlyTo == null)
			{
				// Only applies without a fly-to override. A followed entity with iPhasing of -1,
				// or more than 400 units away, triggers TeleportToOwner.
				if (
					this.xFollowView.xEntity.iPhasing == -1 ||
					Vector2.Distance(xOwner.xTransform.v2Pos, this.xFollowView.xEntity.xTransform.v2Pos) > 400f
				)
					TeleportToOwner();
			}

			// Example: a value of 3 reaches 0 on the third update, removing the phase once; the
			// value then stays at 0.
			if(iRemoveAPCountDown > 0) 
			{
				iRemoveAPCountDown--;
				if(iRemoveAPCountDown == 0) 
				{
					xAttackPhaseEnemy.UnregisterCurrent();
					xAttackPhaseEnemy.lxHitEntities.Clear();
				}
			}
			
			float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xTarget.xTransform.v2Pos);
			Vector2 v2DesiredDirection;
			
			// Identical positions would mean normalizing a zero vector, so a fixed rightward
			// direction is used instead.
			if (this.xOwner.xTransform.v2Pos != xTarget.xTransform.v2Pos)
				v2DesiredDirection = Vector2.Normalize(
					xTarget.xTransform.v2Pos - this.xOwner.xTransform.v2Pos
				);
			else
				v2DesiredDirection = new Vector2(1f, 0);

			// The random part has components between -1 and 1, and the desired direction is added
			// at half weight, which biases the wander toward the target.
			if (this.iExistTimer % 120 == 1)
			{
				System.Random xRand = Program.GetTheGame().randomInVisual;
				this.v2AmbientWantDirection = new Vector2(
					(float)xRand.NextDouble() * 2f - 1,
					(float)xRand.NextDouble() * 2f - 1
				) + v2DesiredDirection / 2f;
				this.v2AmbientWantDirection.Normalize();
			}

			// The drift uses the previous update's travel direction. That direction is then seeded
			// at half the goal if still zero, and eased 3% toward the goal.
			xOwner.xTransform.v2Pos += v2AmbientTravelDirection * 0.2f;

			if (this.v2AmbientTravelDirection == Vector2.Zero)
				this.v2AmbientTravelDirection = this.v2AmbientWantDirection / 2f;
			this.v2AmbientTravelDirection = Vector2.Lerp(v2AmbientTravelDirection, v2AmbientWantDirection, 0.03f);
			
			//Movement
            if (fDistance > fDistanceAtMove)
            {
                // Speed grows linearly beyond 15 units: a distance of 67.5 gives (52.5 / 105) * 2
                // = 1.0, and 120 gives 2.0. With the override doubling, the 2.5 cap applies from
                // about 80.6 units instead of 146.25.
                float fFollowSpeed = (fDistance - fDistanceAtMove) / (this.fMaxVelocityAtDistance - fDistanceAtMove) * 2f;
                if (this.xOverrideFlyTo != null) fFollowSpeed *= 2f;
                if (fFollowSpeed > 2.5f) fFollowSpeed = 2.5f;

                xOwner.xTransform.v2Pos += v2DesiredDirection * fFollowSpeed;
            }

			// Facing is changed only while the current animation is move-cancellable; that is also
			// when iExistTimer advances.
			if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
			{
				this.iExistTimer += 1;

                Vector2 v2Direction = v2DesiredDirection;
                if (xOverrideLookat != null)
                    v2Direction = Utility.Normalize(xOverrideLookat.v2Pos - xOwner.xTransform.v2Pos);
                xOwner.xRenderComponent.SwitchAnimation(
                    Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction),
                    Animation.CancelOptions.IgnoreIfPlaying
				);
			}
			
			// The server position mirrors the local one every update, in line with the disabled
			// network position sync.
			xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
		}

		/// <summary>
		/// Instruction 0 sets the movement box collider's width to 40; other IDs are ignored.
		/// OnGenericOutsideInstruction does the same for generic instruction 0.
		/// </summary>
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				(xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iWidth = 40;
			}
		}

		public override void OnGenericOutsideInstruction(int iID)
		{
			if (iID == 0)
			{
				(xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iWidth = 40;
			}
		}
	}
}
