/*
 * Drives a floating skull companion that follows one player, named by xFollowView, and runs its
 * own movement on every machine, because position and animation network sync are turned off in the
 * constructor. Each OnUpdate keeps it near that player with a random drift, and matches the
 * player's height and fading. It also counts frames to trigger one-off location chatter and a
 * 120-frame attack cycle. On the server or in local play, that cycle charges an effect at frame 70
 * of the cycle and fires a bone projectile at frame 119. The server sends instruction IDs so that
 * clients replay the charge, cancel and firework visuals through InstructionsFromServer. Game
 * events (kills, player damage, level unload) feed two chat bubbles, and OnLevelUnload or
 * OnRemoval must detach them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Lidgren.Network;

namespace Behaviours
{
	/// <summary>
	/// Companion behaviour attached to an NPC owner. Every frame it needs a followed player view,
	/// which must be set before the first OnUpdate.
	/// </summary>
	public class NPC_GhostShip_CaptainBonesSkull : EnemyBehaviour
	{
		#region properties

		/// <summary>
		/// Frame counter raised once per OnUpdate. Exact values trigger one-shot events (1, 10, 90,
		/// 200, 204), and the value modulo 120 drives the attack cycle.
		/// </summary>
		public int iExistTimer;
		public int iCounter;
		public float fHeightPendulum;
		private Single fMaximumAllowedLocalDistance = 10f;
		public SoG.StaticRenderComponent xShadowComponent;
		public SoG.SortedAnimated xChargeSpellEffect;
		/// <summary>
		/// Player being followed and fought for. OnUpdate, GetTarget and TeleportToOwner
		/// dereference it without a null check; only EnemiesNearby tolerates null.
		/// </summary>
		public SoG.PlayerView xFollowView;
		/// <summary>
		/// Counted down every frame outside cutscenes and never reset in the shown code;
		/// OnEnemyHurt returns early while it is positive.
		/// </summary>
		int iBanterCooldown;
		/// <summary>
		/// Set to 460 after a kill or hurt remark and to 200 after an attack remark, then counted
		/// down every non-cutscene frame, so it goes negative. For example, after it is set to 460,
		/// it takes 561 frames to drop below -100, the threshold for an attack remark.
		/// </summary>
		int iCombatBanterCooldown;
		/// <summary>
		/// When true, the next OnUpdate snaps the skull onto the followed player once and clears
		/// the flag.
		/// </summary>
		public bool bClientConnect;
		/// <summary>
		/// Bubble for ambient and session lines. Kill and hurt reactions are suppressed while this
		/// one is displaying, even though they appear in the combat bubble.
		/// </summary>
		SoG.ChatbubbleRendercomponent xChatBubble;
		SoG.ChatbubbleRendercomponent xCombatBubble;
		/// <summary>
		/// Enemy chosen when the charge starts; it is reused at firing time only if
		/// CheckIfTargetValid still accepts it.
		/// </summary>
		public SoG.Enemy xTargetForSpell;
		/// <summary>
		/// When positive, it counts down one per frame, and on reaching zero it triggers a single
		/// remark about the followed player's house.
		/// </summary>
		public int iMentionHouseIn;

		public Vector2 v2Direction = Vector2.Zero;
		public Single fVelocity = 3f;
		/// <summary>
		/// Random drift goal, recomputed every 120 frames in OnUpdate.
		/// </summary>
		public Vector2 v2AmbientWantDirection = Vector2.Zero;
		/// <summary>
		/// Smoothed drift actually applied, moved 3% of the way toward the goal each frame.
		/// </summary>
		public Vector2 v2AmbientTravelDirection = Vector2.Zero;
		/// <summary>
		/// Distance used to scale follow speed; together with fDistanceAtMove it sets how fast the
		/// speed ramps up.
		/// </summary>
		public float fMaxVelocityAtDistance = 120f;
		/// <summary>
		/// Below this distance to the player, only the drift moves the skull.
		/// </summary>
		public float fDistanceAtMove = 15f;
		public Int32 iHeightPendulumDirection = 1;
		public Boolean bNotFollowing = true;
		/// <summary>
		/// Small sphere on the owner's transform. Its layers are copied from the player each frame,
		/// and it is the reference for target search and hitbox prerequisite checks.
		/// </summary>
		public SoG.Collider colReference;
		String sForceNextBanter = "";
		int iPreviousBanter = -1;

		List<String> lsRandomBanterIDs = new List<String>()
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
		#endregion
		#region constructor

		/// <summary>
		/// Position and animation sync and network instantiation are disabled, so each peer
		/// simulates this companion locally, and OnClientUpdate runs the same update.
		/// </summary>
		public NPC_GhostShip_CaptainBonesSkull(SoG.Enemy xEnemy)
		{
			xOwner = xEnemy;
			xOwner.bSyncAnimationWithServer = false;
			xOwner.bSyncNetworkPosition = false;
			xOwner.bInstantiateInNetwork = false;
			// These subscriptions live on the game object, so they keep this behaviour alive until
			// OnLevelUnload or OnRemoval removes them; any handler added here must be removed there too.
			Program.game.OnEnemyKilledEvent += OnEnemyDestroyed;
			Program.game.OnLevelUnloadEvent += OnLevelUnload;
			Program.game.OnEnemyDamagedEvent += OnEnemyHurt;
			Program.game.lxCallOnPlayerDamage.Add(OnPlayerHurt);
			// Both bubbles start with a display timer of 0. The rest of the class treats a display
			// timer above 0 as "currently speaking". The combat bubble pops up faster and is
			// slightly transparent.
			xChatBubble = new SoG.ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");
			Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xChatBubble, true);
			xChatBubble.xBubble.iPopupTimer = 180;
			xChatBubble.xBubble.iDisplayTimer = 0;

			xCombatBubble = new SoG.ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, xOwner.xTransform, "Let's go!");
			Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xCombatBubble, true);
			xCombatBubble.xBubble.iPopupTimer = 80;
			xCombatBubble.xBubble.iDisplayTimer = 0;
			xCombatBubble.fAlpha = 0.81f;
		}
		#endregion

		/// <summary>
		/// Sets up visuals that depend on the owner's render component: a raised render offset, a
		/// shadow, twilight fading and the targeting collider.
		/// </summary>
		public override void OnCreation()
		{
			xOwner.xRenderComponent.v2OffsetRenderPos.Y = -12;
			xShadowComponent = new SoG.StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Idle/ShadowSingle"));
			Program.game.xRenderMaster.RegisterBelowSorted(xShadowComponent);
			xShadowComponent.xTransform = new SoG.TransformComponent(xOwner.xTransform.v2Pos + new Vector2(0, 0));
			xShadowComponent.v2Offset = new Vector2(12, 6);
			xShadowComponent.v2Scale = new Vector2(0.3f, 0.4f);
			// The temporary transform created above is replaced, so the shadow shares the owner's
			// transform and follows it with no per-frame copying.
			xShadowComponent.xTransform = xOwner.xTransform;

			Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(xOwner.xRenderComponent);
			colReference = new SphereCollider(4, Vector2.Zero, xOwner.xTransform, 0, xOwner);
		}
		/// <summary>
		/// Snaps position and virtual height to the followed player, then adds a fade-in watcher so
		/// the jump is not abrupt.
		/// </summary>
		public void TeleportToOwner()
		{
			xOwner.xTransform.SetBoth(xFollowView.xEntity.xTransform.v2Pos);
			xOwner.xRenderComponent.fVirtualHeight = xFollowView.xEntity.xRenderComponent.fVirtualHeight;
			Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xOwner.xRenderComponent, 30, 1f, 0, 0), true);
		}

		/// <summary>
		/// Clients run the full update as well. Server-only steps inside OnUpdate check
		/// CAS.NetworkRole themselves.
		/// </summary>
		public override void OnClientUpdate()
		{
			OnUpdate();
		}
		public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
		{
		}

		/// <summary>
		/// Accepts a proposed position only if it is at least 300 units left of the level's right
		/// bound, not to the right of the skull, and within 140 units. For example, with a right
		/// bound of 2000, a position at X 1750 is rejected because it exceeds 1700.
		/// </summary>
		public Boolean AcceptedOverridePosition(Vector2 v2Pos)
		{
			int iRightBoundary = Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Right;
			if(v2Pos.X > iRightBoundary - 300)
			{
				return false;
			}
			if (v2Pos.X > xOwner.xTransform.v2Pos.X)
			{
				return false;
			}
			if (Vector2.Distance(xOwner.xTransform.v2Pos, v2Pos) > 140)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Kill reaction. It is skipped half the time, for the ghost variant, while the chat bubble
		/// is speaking, or during the combat cooldown. Otherwise it arms the cooldown and shows one
		/// of three lines.
		/// </summary>
		public void OnEnemyDestroyed(Enemy x)
		{
			if(CAS.RandomInVisual.Next(2) == 0)
			{
				return;
			}
			if ((xOwner as SoG.NPC).enType == NPCCodex.NPCTypes.GhostShip_CaptainBonesHead_GhostVersion)
			{
				return;
			}
			if (xChatBubble.xBubble.iDisplayTimer > 0)
			{
				return;
			}
			if (iCombatBanterCooldown > 0)
			{
				return;
			}
			iCombatBanterCooldown = 460;
			int ichanter = CAS.RandomInVisual.Next(3);
			String sTranslate = "";
			if(ichanter == 0)
			{ sTranslate = "BonesBubbleEnemyDefeated01"; }
			else if (ichanter == 1)
			{ sTranslate = "BonesBubbleEnemyDefeated02";}
			else if (ichanter == 2)
			{ sTranslate = "BonesBubbleEnemyDefeated03";}

			SetCombatBubble(sTranslate);
		}

		/// <summary>
		/// Undoes exactly the subscriptions made in the constructor and removes both bubbles.
		/// Leaving one subscribed would keep this behaviour alive after the level ends.
		/// </summary>
		public void OnLevelUnload()
		{
			Program.game.OnEnemyKilledEvent -= OnEnemyDestroyed;
			Program.game.OnLevelUnloadEvent -= OnLevelUnload;
			Program.game.OnEnemyDamagedEvent -= OnEnemyHurt;
			Program.game.lxCallOnPlayerDamage.Remove(OnPlayerHurt);
			UnregisterBubbles();
		}

		public void OnTryToShutUp()
		{
			if (xChatBubble.xBubble.iDisplayTimer > 0)
			{ return;}

			if (Program.game.xGameSessionData.hsActiveStringFlags.Add("cbb1"))
			{
				SetBubble("BonesBubbleShutUp01");
				return;
			}
			if (Program.game.xGameSessionData.hsActiveStringFlags.Add("cbb2"))
			{
				SetBubble("BonesBubbleShutUp02");
				return;
			}
			Program.game.xGameSessionData.hsActiveStringFlags.Remove("cbb1");
			Program.game.xGameSessionData.hsActiveStringFlags.Remove("cbb2");
			SetBubble("BonesBubbleShutUp03");
		}

		/// <summary>
		/// Reacts only to damage to the followed player with damage type 0. It also needs an idle
		/// chat bubble, a 50% roll and an expired combat cooldown, which it then re-arms at 460.
		/// </summary>
		public void OnPlayerHurt(PlayerView xView, int iInDamage, Byte byType)
		{
			if(xView != xFollowView)
			{ return;}
		
			if(xChatBubble.xBubble.iDisplayTimer > 0)
			{ return;}

			if(CAS.RandomInVisual.Next(2) == 0)
			{ return;}

			if(byType == 0)
			{
				if(iCombatBanterCooldown <= 0)
				{
					iCombatBanterCooldown = 460;
					int ichanter = CAS.RandomInVisual.Next(4);
					String sTranslate = "";
					if (ichanter == 0)
					{ sTranslate = "BonesBubblePlayerHurt01"; }
					else if (ichanter == 1)
					{ sTranslate = "BonesBubblePlayerHurt02"; }
					else if (ichanter == 2)
					{ sTranslate = "BonesBubblePlayerHurt03"; }
					else if (ichanter == 3)
					{ sTranslate = "BonesBubblePlayerHurt04"; }

					SetCombatBubble(sTranslate);
				}
			}
		}

		public void OnEnemyHurt(Enemy xView, int iInDamage, Byte byType)
		{
			if (iBanterCooldown > 0)
			{ return; }

			if (Vector2.Distance(xView.xTransform.v2Pos, xOwner.xTransform.v2Pos) > 200)
			{
				return;
			}

			int iRandom = CAS.RandomInVisual.Next(15);
		}

		public void UnregisterBubbles()
		{
			xCombatBubble.Unregister();
			xChatBubble.Unregister();
		}

		/// <summary>
		/// Shows a line at most once per game session, keyed by its own ID in the session string
		/// flags. The ghost variant returns before adding the flag, so it does not use up the line.
		/// </summary>
		public void SetBubble_UniquePerSession(String sWhat)
		{
			if ((xOwner as SoG.NPC).enType == NPCCodex.NPCTypes.GhostShip_CaptainBonesHead_GhostVersion)
			{
				return;
			}

			if (!Program.game.xGameSessionData.hsActiveStringFlags.Add(sWhat))
			{
				return;
			}

			// The translation check uses the raw ID, so it must run before sWhat is replaced with
			// the looked-up text.
			bool bTranslate = CAS.TranslationExists("DialogueSnippets", sWhat);
			sWhat = CAS.GetLibraryText("DialogueSnippets", sWhat);
			xChatBubble.xBubble.sMessage = sWhat;
			xChatBubble.RefreshBubble();
			xChatBubble.bTranslated = bTranslate;
		}
		/// <summary>
		/// Same lookup as above without the once-per-session rule, so repeated calls always re-show
		/// the line.
		/// </summary>
		public void SetBubble(String sWhat)
		{
			if ((xOwner as SoG.NPC).enType == NPCCodex.NPCTypes.GhostShip_CaptainBonesHead_GhostVersion)
			{
				return;
			}
			bool bTranslate = CAS.TranslationExists("DialogueSnippets", sWhat);
			sWhat = CAS.GetLibraryText("DialogueSnippets", sWhat);
			xChatBubble.xBubble.sMessage = sWhat;
			xChatBubble.RefreshBubble();
			xChatBubble.bTranslated = bTranslate;
		}

		/// <summary>
		/// Same as SetBubble but writes to the combat bubble, which has its own display timing.
		/// </summary>
		public void SetCombatBubble(String sWhat)
		{
			if ((xOwner as SoG.NPC).enType == NPCCodex.NPCTypes.GhostShip_CaptainBonesHead_GhostVersion)
			{
				return;
			}
			bool bTranslate = CAS.TranslationExists("DialogueSnippets", sWhat);
			sWhat = CAS.GetLibraryText("DialogueSnippets", sWhat);
			xCombatBubble.xBubble.sMessage = sWhat;
			xCombatBubble.RefreshBubble();
			xCombatBubble.bTranslated = bTranslate;
		}

		/// <summary>
		/// True when some enemy shares at least one collider layer bit with the followed player and
		/// is within 300 units of it. Returns false when no player is followed.
		/// </summary>
		public Boolean EnemiesNearby()
		{
			if (xFollowView == null)
			{ return false;}
			foreach (Enemy xEnemy in SoG.Program.game.dixEnemyList.Values)
			{
				if((xEnemy.xCollisionComponent.ibitCurrentColliderLayer &
					xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) != 0)
				{
					if (Vector2.Distance(xEnemy.xTransform.v2Pos, xFollowView.xEntity.xTransform.v2Pos) < 300)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Mirrors OnLevelUnload's unsubscription and also releases the shadow and the charge
		/// effect. The null checks let it run whether or not OnCreation and a charge happened.
		/// </summary>
		public override void OnRemoval()
		{
			Program.game.OnEnemyKilledEvent -= OnEnemyDestroyed;
			Program.game.OnLevelUnloadEvent -= OnLevelUnload;
			Program.game.OnEnemyDamagedEvent -= OnEnemyHurt;
			Program.game.lxCallOnPlayerDamage.Remove(OnPlayerHurt);
			if (xShadowComponent != null)
			{ xShadowComponent.Unregister(); }
			if (xChargeSpellEffect != null)
			{ xChargeSpellEffect.bToBeDestroyed = true;}
			if (xChatBubble != null)
			{
				xChatBubble.Unregister();
			}
			if (xCombatBubble != null)
			{
				xCombatBubble.Unregister();
			}
		}

		/// <summary>
		/// Searches within 100 units of the followed player, not of the skull, using colReference
		/// for hitbox filtering. If the closest hit is a chicken, the result is null rather than
		/// the next enemy.
		/// </summary>
		public Enemy GetTarget()
		{
			float iSearchRange = 100;
			Enemy exEnemy = Program.GetTheGame()._Enemies_GetClosestEnemyByDistanceToHitbox(xFollowView.xEntity.xTransform.v2Pos, iSearchRange, colReference, null);
			if (exEnemy != null)
			{
				if (exEnemy.enType == EnemyCodex.EnemyTypes.Chicken)
				{
					exEnemy = null;
				}
			}
			return exEnemy;
		}

		/// <summary>
		/// Valid means alive, targetable, and having a hitbox whose prerequisites accept
		/// colReference, which carries the player's current layers.
		/// </summary>
		public bool CheckIfTargetValid(WorldActor xTarget)
		{
			if (xTarget.xBaseStats.iHP <= 0)
			{
				return false;
			}
			if(xTarget.xBaseStats.bUntargetable)
			{
				return false;
			}
			foreach(Collider xHitbox in xTarget.xCollisionComponent.lxHitboxColliders)
			{
				if(xHitbox.ComparePrerequisites(colReference))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Per-frame logic in this order: one-shot setup and sync, despawn when the player is gone,
		/// chatter, then outside cutscenes the cooldowns and attack cycle, then alpha matching,
		/// teleport check, movement and the ghost variant's facing.
		/// </summary>
		public override void OnUpdate()
		{
			iExistTimer++;
			// On the very first frame, starts at the player's virtual height so the skull does not
			// pop vertically.
			if(iExistTimer == 1)
			{
				xOwner.xRenderComponent.fVirtualHeight = xFollowView.xEntity.xRenderComponent.fVirtualHeight;
			}
			// Refreshed every frame so targeting follows the player across collision layers, such
			// as level floors.
			colReference.ibitLayers = xFollowView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
			if(iExistTimer == 10)
			{
				// Sent once, on frame 10, to tell clients which player this companion belongs to;
				// it uses the reliable ordered NPC channel.
				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
				{
					if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
					{
						OutMessage msg = Program.game._Network_CreateMessage();
						msg.Write((byte)253);
						msg.Write((byte)255);
						msg.Write((byte)47);
						msg.Write(xFollowView.xEntity.byPlayerNumberOnServer); // We need to specify which player we got here
						msg.Write((byte)1); // Instruction ID
						Program.game._Network_SendMessage(msg, SequenceChannel.NPC_6, NetDeliveryMethod.ReliableOrdered);
					}
				}
			}
			// If the followed player's connection no longer exists, the skull is hidden and marked
			// for destruction at once, and the rest of the update is skipped.
			if (!Program.game.dixPlayers.ContainsKey(xFollowView.iConnectionIdentifier))
			{
				xOwner.bToBeDestroyed = true;
				xOwner.xRenderComponent.fAlpha = 0.0f;
				return;
			}
			if (iExistTimer == 200)
			{
				// First summon in a session: the line plays and the counter jumps from 200 to 600,
				// so the frame-204 location line never fires for this instance.
				if (Program.game.xGameSessionData.hsActiveStringFlags.Add("cpBsX")) { iExistTimer = 600;  SetBubble("BonesBubbleSummoned01"); }
			}
			if (bClientConnect)
			{
				xOwner.xTransform.SetBoth(xFollowView.xEntity.xTransform.v2Pos);
				bClientConnect = false;
			}
			
			// Bubbles are updated before the cutscene branch, so their timers keep running during
			// cutscenes.
			xChatBubble.Update();
			xCombatBubble.Update();
			if (iMentionHouseIn > 0)
			{
				iMentionHouseIn--;
				if (iMentionHouseIn == 0)
				{
					// The house manager is looked up by ID 100 plus the player's server number.
					Bagmen.HousingBagman hb = Program.game._EntityMaster_GetBagmanOfIDAndType
						<Bagmen.HousingBagman>((byte)(100 + xFollowView.xEntity.byPlayerNumberOnServer));
					if (hb != null)
					{
						int iTotalItems = 0;
						if (hb.xParentHouse.lxSubHouses != null)
						{
							foreach (SoG.House xSubHouse in hb.xParentHouse.lxSubHouses)
							{
								iTotalItems += xSubHouse.iHousingItemIDPool;
							}
						}
						// Sums item pools over all sub-houses. For example, pools of 20, 30 and 10
						// give 60, which picks the second line; under 40 picks the first, and 120
						// or more picks the third.
						if (iTotalItems < 40)
						{ SetBubble_UniquePerSession("BonesBubblePlayerHome01"); }
						else if (iTotalItems < 120)
						{ SetBubble_UniquePerSession("BonesBubblePlayerHome02"); }
						else
						{ SetBubble_UniquePerSession("BonesBubblePlayerHome03"); }
					}
				}
				
			}
			// Always the followed player's entity; alpha, height and movement below all key off
			// it.
			IEntity xTeleportToWhat = xFollowView.xEntity;
			iCounter++;
			bool bCutTraveling = false;
			#region cutscene special

			if (Program.game.xCutsceneMaster.bInCutscene)
			{
				// Cutscene travel applies only when the active cutscene gives this player a
				// non-zero cloud position. During any cutscene the cooldowns and attacks below are
				// paused.
				bCutTraveling = Program.game.xCutsceneMaster.bInCutscene && Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[xFollowView.xEntity.byPlayerNumberOnServer] != Vector2.Zero;
			}
			#endregion

			#region outside cutscenes

			else
			{
				SoG.Game1 xGame = Program.game;
				var henLocal = xGame.xGameSessionData.henActiveFlags;

				#region Periodics
				iBanterCooldown--;
				iCombatBanterCooldown--;

				int iSyncTime = 120;
				// With a 120-frame cycle, the charge starts when the counter modulo 120 is 70, and
				// the shot fires at 119, 49 frames later. Clients skip both and only mirror the
				// visuals via instructions.
				if(iExistTimer % iSyncTime == (iSyncTime - 50))
				{
					if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
					{
						if(xFollowView.xViewStats.bIsDead == false)
						{
							Enemy xEnemy = GetTarget();
							if(xEnemy != null)
							{
								xTargetForSpell = xEnemy;
								SpawnChargeEffect();
							}
						}
					}
				}
				// Blast of bones
				if (iExistTimer % iSyncTime == (iSyncTime - 1))
				{
					// Fires only if a charge is active. It prefers the enemy picked at charge
					// time, falls back to a fresh search, and if no target remains it cancels with
					// fireworks instead.
					if (xChargeSpellEffect != null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
					{
						Enemy xEnemy = null;
						if (xTargetForSpell != null)
						{
							if(CheckIfTargetValid(xTargetForSpell))
							{
								xEnemy = xTargetForSpell;
							}
						}
						if(xEnemy == null)
						{
							xEnemy = GetTarget();
						}
						if (xEnemy != null)
						{
							// The projectile belongs to the player entity and starts 15 units
							// above the skull.
							_Spells_BonesSummonProjectile xBone = ((_Spells_BonesSummonProjectile)
								xGame._EntityMaster_AddSpellInstance
								(SpellCodex.SpellTypes._Spells_BonesSummonProjectile, xFollowView.xEntity,
								xOwner.xTransform.v2Pos + new Vector2(0f,-15), false));
							xBone.v2Origin = xBone.xTransform.v2Pos;
							xBone.xTargetedEnemy = xEnemy;
							xBone.xOwningPlayer = xFollowView;
							xBone.enSpellType = _Spells_BonesSummonProjectile.SpellType.Damage;
							xBone.xRenderComponent.fVirtualHeight = 100;
							// Flight time is limited to between 4 and 12. It is half the
							// distance to the enemy centre.
							xBone.iTimeToFly = (int)Math.Max(4, Math.Min(Vector2.Distance(xBone.xTransform.v2Pos, Utility.PointToVector2(xBone.xTargetedEnemy.Bounds.Center)) / 2f, 12));
							// Damage scales with the player's stats. For example, ATK 30 plus MATK
							// 20 with a variable of 40 gives 50 × 0.4 = 20.
							xBone.iDamageToDeal = (int)((xFollowView.xEntity.xBaseStats.iATK + xFollowView.xEntity.xBaseStats.iMATK) * (SpellVariable.Get(SpellVariable.Handle.Equipment_Bones_PCTOfATKAndMATK) / 100.0f));
							xBone.CreateInNetwork();
							// Clears the charge visual and, on the server, tells clients to do the
							// same.
							RemoveChargeEffect();
						}
						else
						{
							this.Fireworks();
						}
					}
				}
		
				// Checks region first, then zone, and the first match wins. Each line can play
				// only once per session.
				if(iExistTimer == 204)
				{
					if(Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.HalloweenForest)
					{
						SetBubble_UniquePerSession("BonesBubblePumpkin01");
					}
					else if (Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.Winterland)
					{
						SetBubble_UniquePerSession("BonesBubbleSeasonne01");
					}
					else if (Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.TimeTemple || Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.TimeTempleInner)
					{
						SetBubble_UniquePerSession("BonesBubbleTaiMing01");
					}
					else if (Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.MtBloom)
					{
						SetBubble_UniquePerSession("BonesBubbleMtBloom01");
					}
					else if(Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.GhostShip_F1InsideEntrance)
					{
						SetBubble_UniquePerSession("BonesBubbleShip01");
					}
					else if(Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main)
					{
						SetBubble_UniquePerSession("BonesBubbleEvergrind01");
					}
					else if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.Desert_PortTown)
					{
						SetBubble_UniquePerSession("BonesBubblePort01");
					}
					else if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.FirstPillarMountainTop)
					{
						SetBubble_UniquePerSession("BonesBubblePillar01");
					}
					else if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.FirstVillage_Outside)
					{
						SetBubble_UniquePerSession("BonesBubbleStartington01");
					}
				}
				if (iExistTimer == 90)
				{
					if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.FlyingTemple_OutsideEntrance)
					{
						SetBubble_UniquePerSession("BonesBubbleFlyingFortress01");
					}
				}

				#endregion
			}
			#endregion

			#region alpha follow
			// Keeps the skull no more visible than the player. When the local player is outside
			// twilight mode, it is also capped at the twilight fade-out alpha; it is raised to the
			// player's alpha only while below that cap.
			if (xTeleportToWhat.GetRenderComponentIfAny() != null)
			{
				// Smooth fading in
				if (xTeleportToWhat.GetRenderComponentIfAny().fAlpha < xOwner.xRenderComponent.fAlpha)
				{
					xOwner.xRenderComponent.fAlpha = xTeleportToWhat.GetRenderComponentIfAny().fAlpha;
				}
				if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
				{
					if (xOwner.xRenderComponent.fAlpha > xOwner.xRenderComponent.fTwilight_TargetFadeOutAlpha)
					{
						xOwner.xRenderComponent.fAlpha = xOwner.xRenderComponent.fTwilight_TargetFadeOutAlpha;
					}
				}
				if(xTeleportToWhat.GetRenderComponentIfAny().fAlpha > xOwner.xRenderComponent.fAlpha)
				{
					if (xOwner.xRenderComponent.fAlpha < xOwner.xRenderComponent.fTwilight_TargetFadeOutAlpha)
					{
						xOwner.xRenderComponent.fAlpha = xTeleportToWhat.GetRenderComponentIfAny().fAlpha;
					}
				}
				xOwner.xRenderComponent.fVirtualHeight = (xTeleportToWhat.GetRenderComponentIfAny().fVirtualHeight);
			}
			// The shadow copies the skull's alpha so it fades with it.
			xShadowComponent.fAlpha = xOwner.xRenderComponent.fAlpha;
			#endregion
			// Check if we shall teleport to the owning player
			if (!bCutTraveling)
			{
				// Teleport is skipped during cutscene travel so the skull can fly to the cloud
				// position.
				if (xFollowView.xEntity.iPhasing == -1 || Vector2.Distance(xOwner.xTransform.v2Pos, xFollowView.xEntity.xTransform.v2Pos) > 400) // Special case; we went to a sub level
				{
					TeleportToOwner();
				}
			}
			#region movecalculations
			Vector2 v2WantDirection;
			Single iFPS = Program.GetTheGame().iFPS;
			float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xTeleportToWhat.xTransform.v2Pos);
			// Equal positions would make Normalize divide by zero and return NaN, so a fixed
			// rightward direction is used instead.
			if (xOwner.xTransform.v2Pos != xTeleportToWhat.xTransform.v2Pos)
			{
				v2WantDirection = Vector2.Normalize(xTeleportToWhat.xTransform.v2Pos - xOwner.xTransform.v2Pos);
			}
			else
			{
				v2WantDirection = new Microsoft.Xna.Framework.Vector2(1f, 0.0f);
			}
			Vector2 v2ChosenDirection;
			// During cutscene travel, the goal becomes the cloud position and the distance is
			// measured to it instead of to the player.
			if(bCutTraveling)
			{
				v2ChosenDirection = Program.game.xCutsceneMaster.xActiveCutscene.lv2CloudPositions[xFollowView.xEntity.byPlayerNumberOnServer];
				fDistance = Vector2.Distance(v2ChosenDirection, xOwner.xTransform.v2Pos);
				v2WantDirection = v2ChosenDirection - xOwner.xTransform.v2Pos;
				v2WantDirection = Utility.Normalize(v2WantDirection);
			}
			// On frames where the counter modulo 120 is 1, picks a random vector with components
			// in [-1, 1), biases it by half the toward-player direction, and normalizes it.
			if (iExistTimer % 120 == 1)
			{
				System.Random random = Program.GetTheGame().randomInVisual;
				v2AmbientWantDirection = new Vector2((float)random.NextDouble() * 2 - 1, (float)random.NextDouble() * 2 - 1);
				v2AmbientWantDirection += v2WantDirection / 2;
				v2AmbientWantDirection.Normalize();
			}
			// Drift uses last frame's travel vector. The travel vector is seeded at half the goal
			// the first time it is zero, then eased 3% toward the goal per frame.
			xOwner.xTransform.v2Pos += v2AmbientTravelDirection * 0.2f;
			if(v2AmbientTravelDirection == Vector2.Zero)
			{
				v2AmbientTravelDirection = (v2AmbientWantDirection / 2);
			}
			v2AmbientTravelDirection = Vector2.Lerp(v2AmbientTravelDirection, v2AmbientWantDirection, 0.03f);
			// Follow speed ramps with distance beyond 15 units and is capped at 2.5. For example,
			// at 67.5 units, (52.5 / 105) × 2 = 1.0 per frame; at 146.25 units or more it reaches
			// 2.5.
			if (fDistance > fDistanceAtMove)
			{
				float iDistance = fDistance - fDistanceAtMove;
				float fVel = (iDistance / (fMaxVelocityAtDistance - fDistanceAtMove)) * 2;
				if (fVel > 2.5f)
				{ fVel = 2.5f;}
				xOwner.xTransform.v2Pos += v2WantDirection * fVel;
			}

			// Ghost variant only: at frame 1 of a move-cancellable animation, it switches to
			// animation 1 when left of the player or 3 otherwise. It keeps the elapsed ticks minus
			// 4 and updates at once, so the switch keeps the animation's timing.
			if(xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 1 &&
				(xOwner as SoG.NPC).enType == NPCCodex.NPCTypes.GhostShip_CaptainBonesHead_GhostVersion)
			{
				float fRememberPassedTicks = 0;
				if (xOwner.xTransform.v2Pos.X < xFollowView.xEntity.xTransform.v2Pos.X)
				{
					if (xOwner.xRenderComponent.iActiveAnimation != 1)
					{
						fRememberPassedTicks = xOwner.xRenderComponent.fPassedTicks;
						xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
						xOwner.xRenderComponent.fPassedTicks = fRememberPassedTicks - 4;
						xOwner.xRenderComponent.Update();
					}
				}
				else
				{
					if (xOwner.xRenderComponent.iActiveAnimation != 3)
					{
						fRememberPassedTicks = xOwner.xRenderComponent.fPassedTicks;
						xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
						xOwner.xRenderComponent.fPassedTicks = fRememberPassedTicks - 4;
						xOwner.xRenderComponent.Update();
					}
				}
			}
			// The server position is kept equal to the locally simulated position every frame.
			xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
			#endregion
		}

		/// <summary>
		/// Receiving end of SendClientInstruction: 1, 2 and 3 replay the charge, cancel and
		/// fireworks sent by the server, and 0 widens the movement box to 40. These methods only
		/// send again when the role is Server, so clients do not echo.
		/// </summary>
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if(byInstructionID == 0)
			{
				(xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iWidth = 40;
			}
			else if(byInstructionID == 1)
			{
				SpawnChargeEffect();
			}
			else if(byInstructionID == 2)
			{
				RemoveChargeEffect();
			}
			else if (byInstructionID == 3)
			{
				Fireworks();
			}
		}

		/// <summary>
		/// Builds the charge effect's animations, replaces any existing charge, and attaches the
		/// effect to the owner's transform. It tracks the owner's render offset 2 units higher and
		/// scales it in over 8 frames to 0.8.
		/// </summary>
		public void SpawnChargeEffect()
		{
			#region anime-make

			Dictionary<ushort, Animation> dix;
			dix = new Dictionary<ushort, Animation>();

			Vector2 v2ChargeOffset = new Vector2(0f, 0f);
			dix[0] = new Animation
			(0, ((byte)RenderComponent.RenderLayers.WorldSpace), CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/Effect/HeadCharge_Red"),
			new Vector2(17, 24), 4, 3, 37, 35, 0, 0, 11
			, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
			dix[1] = new Animation
			(1, ((byte)RenderComponent.RenderLayers.WorldSpace), CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/Effect/FinishRed"),
			new Vector2(58, 104), 4, 3, 85, 94, 0, 0, 11,
			Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);
			dix[2] = new Animation
			(2, ((byte)RenderComponent.RenderLayers.WorldSpace), CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Magic/Effect/Blast"),
			new Vector2(60, 104), 4, 5, 122, 29, 0, 0, 9,
			Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);

			#endregion
			Vector2 v2CenterPointForCharge = xOwner.xTransform.v2Pos
				+ xOwner.xRenderComponent.v2OffsetRenderPos;
			if(xChargeSpellEffect != null)
			{
				xChargeSpellEffect.bToBeDestroyed = true;
			}
			xChargeSpellEffect = Program.game._EffectMaster_AddEffect
                (SortedAnimated.CreateChameleon(v2CenterPointForCharge, 0, dix));
			xChargeSpellEffect.xRenderComponent.fVirtualHeight = -100;
			xChargeSpellEffect.xRenderComponent.xTransform = xOwner.xTransform;
			Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(xOwner.xRenderComponent,
				xChargeSpellEffect.xRenderComponent, new Vector2(0f, -2f)), true);
			SoG.Game1 xGame = Program.game;
			Int32 iTimeToMaxscale = 8;
			Single fSizeOfCharge = 0.8f;
			xGame._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xChargeSpellEffect.xRenderComponent,
				iTimeToMaxscale, 0f, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, fSizeOfCharge), false);
			
			// bonus;
			if(iCombatBanterCooldown < -100)
			{
				if (CAS.RandomInVisual.Next(2) == 0)
				{
					iCombatBanterCooldown = 200;
					int ichanter = CAS.RandomInVisual.Next(4);
					SetCombatBubble("BonesBubbleAttacking0" + (ichanter + 1));
				}
			}
			


			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				SendClientInstruction(1);
			}
		}

		/// <summary>
		/// Scales the current charge out over 8 frames from its present scale, then clears the
		/// reference at once, so the firing step sees no active charge.
		/// </summary>
		public void RemoveChargeEffect()
		{
			if (xChargeSpellEffect != null)
			{
				Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xChargeSpellEffect.xRenderComponent,
							8, xChargeSpellEffect.xRenderComponent.fScale, false, 0, xChargeSpellEffect), false);
			}
			xChargeSpellEffect = null;
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				SendClientInstruction(2);
			}
		}

		/// <summary>
		/// Cancels the charge the same way as RemoveChargeEffect and plays a one-shot firework
		/// animation at the skull, using the skull's render offset so it lines up with the head.
		/// </summary>
		public void Fireworks()
		{
			if (xChargeSpellEffect != null)
			{
				Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xChargeSpellEffect.xRenderComponent,
							8, xChargeSpellEffect.xRenderComponent.fScale, false, 0, xChargeSpellEffect), false);
			}
			xChargeSpellEffect = null;
			SoG.IEffect iEffect = Program.game._EffectMaster_AddEffect
				(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, new Animation
			(0, ((byte)RenderComponent.RenderLayers.WorldSpace),
			CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Captain Bones/Head/Firework"),
			new Vector2(18, 53), 4, 23, 39, 55, 0, 0, 23,
			Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying)));
			iEffect.xRenderComponent.v2OffsetRenderPos = xOwner.xRenderComponent.v2OffsetRenderPos;
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				SendClientInstruction(3);
			}
		}

		/// <summary>
		/// ID 0 does the same collider widening as server instruction 0.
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
