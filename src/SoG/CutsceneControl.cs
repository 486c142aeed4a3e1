/*
 * Drives the active cutscene each frame. LoadCutscene resets the per-cutscene state and either
 * sets up at once or starts a screen fade. Update enters side-branch and main-branch events in
 * order and updates the events still active, and the end path runs OnSkipped and then OnRelease. A
 * skip and a setup fade both pass through a ScreenFade, and bCutsceneInited tells them apart when
 * it reaches black: setup runs on the first, skip handling on the second. In network play
 * OnSkipped leaves the controller in bWaitingForSync, where Update only resends end reports or
 * queries every 10 frames until OnRelease clears the flag.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using XInputDotNetPure;

namespace SoG
{
	public class CutsceneControl
	{
		#region Fields (17) 

		public bool bInCutscene;
		public bool bWaitingForSync;
		/// <summary>
		/// OnSetup resets this to false, and the main-branch loop in Update keeps entering events
		/// until it is true or the list runs out.
		/// </summary>
		public bool bBreak;
		/// <summary>
		/// Per-branch counterpart of bBreak, keyed by branch ID. LoadCutscene sets each key of the
		/// loaded cutscene to false, and Update sets a key to true when that branch's list is
		/// exhausted.
		/// </summary>
		public Dictionary<byte, bool> dbybBranchesInBreak = new Dictionary<byte, bool>();
		/// <summary>
		/// False while a setup fade is still pending, which makes that fade's black pause run
		/// OnSetup instead of the skip handling.
		/// </summary>
		public bool bCutsceneInited = false;
		public ScreenFade xScreenFadeHandle;
		public bool bDestroySpellInstancesNextFrame;
		/// <summary>
		/// Static: holds the key of the side branch whose events are being entered in Update, and
		/// -1 while the main branch is entered or no branch is.
		/// </summary>
		public static int iCurrentSubBranchID = -1;
		/// <summary>
		/// OnSkipped stops every cue listed here, and LoadCutscene clears the list.
		/// </summary>
		public List<SoundSystem.CueWrapper> lxCuesToStopAtSkip = new List<SoundSystem.CueWrapper>();
		/// <summary>
		/// Events that have been entered and not yet removed; Update calls Update on each until its
		/// bToBeDestroyed is set.
		/// </summary>
		public List<CutsceneEvents.CutsceneEvent> lxActiveEvents = new List<CutsceneEvents.CutsceneEvent>();
		public Cutscene xActiveCutscene;
		#endregion Fields 

		#region Constructors (1) 

		public CutsceneControl(ContentManager Content)
		{
		}

		#endregion Constructors 

		#region Methods (8) 

		// Public Methods (8) 

		public void Update()
		{
			// While waiting for the other peers, a client resends its end report and a server its
			// end query every 10 true frames, so the exchange repeats until OnRelease clears
			// bWaitingForSync.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && bWaitingForSync && Program.game.iTrueFrameUpdates % 10 == 0)
			{
				Program.game._Cutscene_ClientReportEnd();
			}

			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && bWaitingForSync && Program.game.iTrueFrameUpdates % 10 == 0)
			{
				Program.game._Cutscene_ServerSendEndQuery();
			}

            // Outside a cutscene or during the sync wait, neither event processing nor the fade
            // handling below runs.
            if (!bInCutscene || bWaitingForSync)
            {
                return;
            }

			if (bCutsceneInited)
			{
				// Events advance only when there is no fade or the fade is brightening again.
				// While the screen goes to black for a skip or setup, no event is entered and
				// active events are not updated.
				if (xScreenFadeHandle == null || xScreenFadeHandle.enState == ScreenFade.FadeState.FadingIn)
				{
					foreach (KeyValuePair<byte, List<CutsceneEvents.CutsceneEvent>> kvp in xActiveCutscene.dbyxExtraEventBranches)
					{
						iCurrentSubBranchID = kvp.Key;
						// A branch enters events back to back in the same frame until its break
						// flag is set, either by one of them or by running out; a branch already
						// in break enters nothing.
						while (!dbybBranchesInBreak[kvp.Key])
						{
							int iProg = xActiveCutscene.dbyiSubBranchProgress[kvp.Key];
							if (iProg < kvp.Value.Count)
							{
								lxActiveEvents.Add(kvp.Value[iProg]);
								kvp.Value[iProg].OnEnter();
								xActiveCutscene.dbyiSubBranchProgress[kvp.Key] = iProg + 1;
							}
							else
							{
								dbybBranchesInBreak[kvp.Key] = true;
								break;
							}
						}
					}
					iCurrentSubBranchID = -1;

					// The main branch is entered after every side branch, in the same way. Running
					// past its last event ends the cutscene through OnSkipped, so the natural end
					// and a skip share that method.
					while (!bBreak)
					{
						if (xActiveCutscene.iProgress < xActiveCutscene.lxCutsceneEvents_MainBranch.Count)
						{
							lxActiveEvents.Add(xActiveCutscene.lxCutsceneEvents_MainBranch[xActiveCutscene.iProgress]);
							xActiveCutscene.lxCutsceneEvents_MainBranch[xActiveCutscene.iProgress].OnEnter();
							++xActiveCutscene.iProgress;
						}
						else
						{
							OnSkipped();
							break;
						}
					}
					for (int i = 0; i < lxActiveEvents.Count; i++)
					{
						if (lxActiveEvents[i].bToBeDestroyed)
						{
							// The i-- keeps the element that shifts into slot i from being
							// skipped. Flagged events are dropped without a final Update call.
							lxActiveEvents.RemoveAt(i--);
						}
						else
						{
							lxActiveEvents[i].Update();
						}
					}
				}
			}

			#region Screen Fade

			if (xScreenFadeHandle != null)
			{
				// Two fades reach BlackPause: the one SkipCutscene starts while bCutsceneInited is
				// true, and the setup fade that LoadCutscene starts with it false.
				if (xScreenFadeHandle.enState == ScreenFade.FadeState.BlackPause)
				{
					if (bCutsceneInited)
					{
						// A cutscene that zones at its end leaves the fade paused at black here
						// instead of resuming it.
						if (xActiveCutscene.enZoneToAtEnd == Level.ZoneEnum.None)
						{
							xScreenFadeHandle.Resume();
						}

						// Skip-only events run before OnSkipped, so they take effect ahead of the
						// end states and end events.
						foreach (CutsceneEvents.CutsceneEvent ev in xActiveCutscene.lxEventsOnSkip)
						{
							ev.OnEnter();
						}

						OnSkipped();
					}
					else
					{
						// Setup fade: OnSetup runs while the screen is black, then the flag is set
						// so that the next fade to reach its black pause is handled as a skip.
						OnSetup();
						bCutsceneInited = true;
						xScreenFadeHandle.Resume();
					}
				}
				else if (xScreenFadeHandle.enState == ScreenFade.FadeState.Complete)
				{
					// Once the fade finishes, the handle is cleared both here and on the render
					// master, which lets SkipCutscene start a new fade.
					xScreenFadeHandle = Program.GetTheGame().xRenderMaster.xCurrentScreenFade = null;
				}
			}

			#endregion
		}

		public void LoadCutscene(CutsceneLibrary.CutsceneID enID)
		{
			LoadCutscene(CutsceneLibrary.GetCutscene(enID));
		}

		public void LoadCutscene(Cutscene xCut)
		{
			// With the cloudspawn debug flag set, extra player entities are made for Player02 to
			// Player04, one for each of those types not yet registered as a named entity.
			if (CAS.IsDebugFlagSet("cloudspawn"))
			{
				DebugKing.lxFakePlayers.Clear();
				for (int i = 0; i < 3; i++)
				{
					// i picks the type: 0 gives Player02, 1 gives Player03 and 2 gives Player04,
					// and byPlayerNumberOnServer is set to i + 1.
					NPCCodex.NPCTypes enType = NPCCodex.NPCTypes.Player02;
					if (i == 1)
					{
						enType = NPCCodex.NPCTypes.Player03;
					}
					else if (i == 2)
					{
						enType = NPCCodex.NPCTypes.Player04;
					}

					if (!Program.game.xLevelMaster.denxNamedEntities.ContainsKey(enType))
					{
						PlayerView pvFake = new PlayerView(CAS.RandomInVisual.Next());
						PlayerEntity peFake = new PlayerEntity(pvFake);
						pvFake.xEntity = peFake;
						pvFake.xEntity.byPlayerNumberOnServer = (byte)(i + 1);

						// Each entity is placed 100 units to the right of the local player, so all
						// of them share one position.
						peFake.xTransform = new TransformComponent(Program.game.xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(100f, 0f));
						Program.game.xLevelMaster.denxNamedEntities[enType] = peFake;
						peFake.xRenderComponent = new PlayerRenderComponent(peFake);

						// Two blocks of four idle animations are registered. For j = 0 and 1 the
						// keys are Idle_Up + j*4 plus 0 to 3 for up, right, down and left, so j =
						// 1 fills Idle_Up + 4 to Idle_Up + 7 with the same four sets.
						for (int j = 0; j < 2; j++)
						{
							peFake.xRenderComponent.dixAnimations[(ushort)(j * 4 + (int)PlayerEntity.Animations.Idle_Up)] = new PlayerAnimation((ushort)PlayerEntity.Animations.Idle_Up, 0, Program.game._Animations_GetAnimationSet(peFake.Owner, "Idle", "Up", false, false, false, false), new Vector2(12, 30), 4, 1, 24, 32, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, true);
							peFake.xRenderComponent.dixAnimations[(ushort)(1 + j * 4 + (int)PlayerEntity.Animations.Idle_Up)] = new PlayerAnimation((ushort)PlayerEntity.Animations.Idle_Right, 1, Program.game._Animations_GetAnimationSet(peFake.Owner, "Idle", "Right", false, false, false, false), new Vector2(12, 30), 4, 1, 24, 32, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, true);
							peFake.xRenderComponent.dixAnimations[(ushort)(2 + j * 4 + (int)PlayerEntity.Animations.Idle_Up)] = new PlayerAnimation((ushort)PlayerEntity.Animations.Idle_Down, 2, Program.game._Animations_GetAnimationSet(peFake.Owner, "Idle", "Down", false, false, false, false), new Vector2(12, 30), 4, 1, 24, 32, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, true);
							peFake.xRenderComponent.dixAnimations[(ushort)(3 + j * 4 + (int)PlayerEntity.Animations.Idle_Up)] = new PlayerAnimation((ushort)PlayerEntity.Animations.Idle_Left, 3, Program.game._Animations_GetAnimationSet(peFake.Owner, "Idle", "Left", false, false, false, false), new Vector2(12, 30), 4, 1, 24, 32, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, true);
						}
						peFake.xRenderComponent.SwitchAnimation((ushort)PlayerEntity.Animations.Idle_Up, Animation.CancelOptions.IgnoreIfPlaying);
						peFake.xRenderComponent.Update();
						peFake.xRenderComponent.GetCurrentAnimation().UpdateRecCurrentFrame();
						peFake.xRenderComponent.xTransform = peFake.xTransform;
						peFake.xRenderComponent.RefreshColorShader(new PlayerPalette.ClothingSet(PlayerPalette.PonchoColors.white02, PlayerPalette.SkinColors.c01, PlayerPalette.PonchoColors.white02, PlayerPalette.PonchoColors.black02, PlayerPalette.PonchoColors.yellow02));

						peFake.xCollisionComponent.xMovementCollider = new SphereCollider(2, Vector2.Zero, peFake.xTransform, 10, peFake);
						Program.game.xRenderMaster.RegisterSortedRenderComponent(peFake.xRenderComponent);
						DebugKing.lxFakePlayers.Add(peFake.Owner);

						// Each entity gets a Cloud spell instance with fixed level, charge and
						// animation settings. The cast throws unless that spell type yields a
						// _Spells_CloudInstance.
						_Spells_CloudInstance xCloud = (_Spells_CloudInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.Cloud, peFake, peFake.xTransform.v2Pos, true, new float[2]{0, 4});
						xCloud.iOwnerMATK = 0;
						xCloud.iSpellLvl = 1;
						xCloud.iChargeLevel = 4;
						xCloud.iAnimPlus = 10;
						xCloud.SetInfo();
					}
				}
			}
			foreach (PlayerView pvPlayer in Program.game.dixPlayers.Values)
			{
				pvPlayer.xGUIStuff.iWaitingForPlayers = 0;
				pvPlayer.xGUIStuff.iWaitingForPlayersDisplay = 0;
			}

			// Per-cutscene state is reset before the new cutscene becomes active. The fade handle
			// is dropped without touching the render master's current fade.
			lxCuesToStopAtSkip.Clear();
			lxActiveEvents.Clear();
			xActiveCutscene = xCut;
			bInCutscene = true;
			xScreenFadeHandle = null;
			for (int i = 0; i < Program.game.xLevelMaster.lxSceneTriggers.Count; i++)
			{
				if (Program.game.xLevelMaster.lxSceneTriggers[i] is ShowExamineIconTrigger)
				{
					(Program.game.xLevelMaster.lxSceneTriggers[i] as ShowExamineIconTrigger).Cancel();
				}
				if (Program.game.xLevelMaster.lxSceneTriggers[i] is ShowArbitraryIconTrigger)
				{
					(Program.game.xLevelMaster.lxSceneTriggers[i] as ShowArbitraryIconTrigger).Cancel();
				}
			}

			// Each side branch starts at event 0 and out of break. Break flags for branch IDs that
			// are not in this cutscene keep their values, but Update only visits this cutscene's
			// branches.
			foreach (byte byb in xCut.dbyxExtraEventBranches.Keys)
			{
				dbybBranchesInBreak[byb] = false;
				xCut.dbyiSubBranchProgress[byb] = 0;
			}
			// With bFadeOnSetup, setup waits for the fade's black pause in Update. Otherwise it
			// runs now, and the first events are entered on the next Update.
			if (xActiveCutscene.bFadeOnSetup)
			{
				bCutsceneInited = false;
				xScreenFadeHandle = Program.GetTheGame().xRenderMaster.xCurrentScreenFade = new ScreenFade(30, true, false);
			}
			else
			{
				bCutsceneInited = true;
				OnSetup();
			}
		}

		public void SkipCutscene()
		{
			// A skip is refused for an unskippable cutscene, while this controller holds any fade
			// (including the setup fade), and during the network sync wait.
			if (xActiveCutscene.bUnskippable)
			{
				return;
			}

			if (xScreenFadeHandle != null)
			{
				return;
			}
			if (bWaitingForSync)
			{
				return;
			}

			// The skip itself happens in Update when this fade reaches its black pause; it uses
			// the same fade settings as the setup fade in LoadCutscene.
			xScreenFadeHandle = Program.GetTheGame().xRenderMaster.xCurrentScreenFade = new ScreenFade(30, true, false);
		}

		public void OnSetup()
		{
			Game1 game = Program.GetTheGame();
			// Clearing the break lets Update start entering main-branch events again.
			bBreak = false;
			Program.GetTheGame()._Cutscene_Entered();

			foreach (FlagCodex.FlagID enFlag in xActiveCutscene.lenFlagsToEnable)
			{
				Program.GetTheGame()._Trigger_HandleTriggerEvent(enFlag, 255);
			}
			// The server starts an empty list of peers that are done; OnSkipped later adds the
			// server's own connection to it.
			if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
			{
				game.xNetworkInfo.xServerHelper.lxPlayersDoneWithCutscene.Clear();
			}

			for (int i = 0; i < xActiveCutscene.lenCreateOnStart.Count; i++)
			{
				Program.GetTheGame()._EntityMaster_CreateNamedEntity(xActiveCutscene.lenCreateOnStart[i]);
			}

			foreach (PlayerView pv in Program.game.dixPlayers.Values)
			{
				// Smooth push is zeroed on every player before the start states are applied, and
				// again in OnRelease.
				pv.xEntity.xTransform.v2SmoothPush = Vector2.Zero;
			}

			// Update entities if they're registered.
			foreach (KeyValuePair<NPCCodex.NPCTypes, Cutscene.EntityState> kvp in xActiveCutscene.denxStartState)
			{
				if (game.xLevelMaster.denxNamedEntities.ContainsKey(kvp.Key))
				{
					IEntity e = game.xLevelMaster.denxNamedEntities[kvp.Key];
					game._Entity_SetToState(e, kvp.Value);
					// When the local player is moved, the level bounds follow it. The first
					// partition whose area contains its position, truncated to whole units,
					// becomes the current bounds and is entered; with no such partition the bounds
					// stay unchanged.
					if (e == Program.game.xLocalPlayer.xEntity)
					{
						Vector2 v2Pos = game.xLocalPlayer.xEntity.xTransform.v2Pos;
						foreach (Level.LevelPartition xPartition in game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
						{
							if (xPartition.recPhysicalArea.Contains(new Point((int)v2Pos.X, (int)v2Pos.Y)))
							{
								game.xLevelMaster.xCurrentLevel.recCurrentBounds = xPartition.recPhysicalArea;
								game._Level_EnterPartition(xPartition);
								break;
							}
						}
					}
				}
			}

			if (xActiveCutscene.bRemoveAllMonsters)
			{
				game._EntityMaster_DestroyAllEnemies();
			}
			if (xActiveCutscene.bRemoveSpells)
			{
				// Only a flag is set for spell instances, while the cloud NPCs below are handled
				// at once.
				bDestroySpellInstancesNextFrame = true;
				if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
				{
					foreach (NPC n in Program.game.dixNPCList.Values)
					{
						// Relies on the order of the NPC type enum: every type from
						// Cloud_Nevermiss to Cloud_Ward inclusive goes through its death override,
						// and only on roles other than client.
						if (n.enType >= NPCCodex.NPCTypes.Cloud_Nevermiss && n.enType <= NPCCodex.NPCTypes.Cloud_Ward)
						{
							n.xBehaviour.OnDeathOverride(null);
						}
					}
				}
			}

			// Without a setup fade, players are switched by active animation ID: 4 to 7 go to 8
			// plus the current direction, 56 to 63 go to 64 plus it, and 16 to 35 go to 24 plus
			// it. For example, animation 6 facing direction 2 becomes 10. Otherwise a player
			// charging a spell has the charge aborted and detached and is switched to the
			// animation whose ID equals its direction.
			if (!xActiveCutscene.bFadeOnSetup)
			{
				foreach (PlayerView pv in game.dixPlayers.Values)
				{
					ushort enAnimation = pv.xEntity.xRenderComponent.iActiveAnimation;
					if (Utility.IsWithinRange(enAnimation, 4, 7))
					{
						pv.xEntity.xRenderComponent.SwitchAnimation((ushort)(8 +
							pv.xEntity.xRenderComponent.GetCurrentAnimation().byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
					}
					else if (Utility.IsWithinRange(enAnimation, 56, 63))
					{
						pv.xEntity.xRenderComponent.SwitchAnimation((ushort)(64 +
							pv.xEntity.xRenderComponent.GetCurrentAnimation().byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
					}
					else if (Utility.IsWithinRange(enAnimation, 16, 35))
					{
						pv.xEntity.xRenderComponent.SwitchAnimation((ushort)(24 +
							pv.xEntity.xRenderComponent.GetCurrentAnimation().byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
					}
					else if (pv.xEntity.xCurrentSpellCharge != null)
					{
						pv.xEntity.xCurrentSpellCharge.Abort();
						pv.xEntity.xCurrentSpellCharge.Detach();
						pv.xEntity.xRenderComponent.SwitchAnimation(pv.xEntity.xRenderComponent.GetCurrentAnimation().byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
					}
				}
			}


			foreach (PlayerView pv in game.dixPlayers.Values)
			{
				pv.xGUIStuff.iDisplayScreenName = 0;
			}
			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly)
			{
				// In network play only the listed message IDs are let through during the cutscene.
				// A client clears this filter in OnSkipped when it releases at once.
				game.xNetworkInfo.xMessageFilter.SetAllowedMessages(new byte[] { 8, 33, 20, 21, 23, 26, 47, 109, 25, 24, 56, 66, 73, 85, 12, 44, 71, 253, 129 });
			}
		}

		public void OnSkipped()
		{
			Game1 game = Program.GetTheGame();
			// Runs at the natural end of the main branch as well as on a skip. End states are
			// applied as the start states are in OnSetup, except that bNoBoundResetOnEnd can turn
			// off the bounds update for the local player.
			foreach (KeyValuePair<NPCCodex.NPCTypes, Cutscene.EntityState> kvp in xActiveCutscene.denxEndState)
			{
				if (game.xLevelMaster.denxNamedEntities.ContainsKey(kvp.Key))
				{
					IEntity e = game.xLevelMaster.denxNamedEntities[kvp.Key];
					game._Entity_SetToState(e, kvp.Value);
					if (!xActiveCutscene.bNoBoundResetOnEnd && e == Program.game.xLocalPlayer.xEntity)
					{
						Vector2 v2Pos = game.xLocalPlayer.xEntity.xTransform.v2Pos;
						foreach (Level.LevelPartition xPartition in game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
						{
							if (xPartition.recPhysicalArea.Contains(new Point((int)v2Pos.X, (int)v2Pos.Y)))
							{
								game.xLevelMaster.xCurrentLevel.recCurrentBounds = xPartition.recPhysicalArea;
								game._Level_EnterPartition(xPartition);
								break;
							}
						}
					}
				}
			}

			for (int i = 0; i < lxCuesToStopAtSkip.Count; i++)
			{
				// Null entries are allowed and skipped.
				if (lxCuesToStopAtSkip[i] != null)
				{
					lxCuesToStopAtSkip[i].Stop();
				}
			}
			for (int i = 0; i < xActiveCutscene.lenDestroyAtEnd.Count; i++)
			{
				// Only names that are still registered are destroyed, so an entity that is already
				// gone is passed over.
				if (game.xLevelMaster.denxNamedEntities.ContainsKey(xActiveCutscene.lenDestroyAtEnd[i]))
				{
					game._EntityMaster_DestroyNamed(xActiveCutscene.lenDestroyAtEnd[i]);
				}
			}
			game.xDialogueSystem.EndDialogueFinal();

			foreach (CutsceneEvents.CutsceneEvent ev in xActiveCutscene.lxEventsAtEnd)
			{
				ev.OnEnter();
			}
			foreach (ItemCodex.ItemTypes en in xActiveCutscene.lenItemGrantOnSkip)
			{
				Program.GetTheGame()._Item_PickUp(en, Program.GetTheGame().xLocalPlayer, true);
			}
			// Local play, or a cutscene that does not wait at its end, releases at once. Otherwise
			// the server marks itself done and checks whether the others are, and a client reports
			// its end. Both then sit in bWaitingForSync, where Update keeps retrying until
			// OnRelease runs.
			if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.LocalOnly || !xActiveCutscene.bWaitAtEnd)
			{
				OnRelease();
				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
				{
					Program.game.xNetworkInfo.xMessageFilter.Clear();
				}
			}
			else if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
			{
				Program.GetTheGame().xHUD.bWaitingForPlayers = true;
				game.xNetworkInfo.xServerHelper.lxPlayersDoneWithCutscene.Add(game.xLocalPlayer.iConnectionIdentifier);
				bWaitingForSync = true;
				game._Cutscene_ServerCheckForEnd();
			}
			else if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
			{
				Program.GetTheGame().xHUD.bWaitingForPlayers = true;
				bWaitingForSync = true;
				game._Cutscene_ClientReportEnd();
			}

			// The end song starts in every case, including while waiting for peers, not only after
			// release.
			if (xActiveCutscene.sPlayMusicOnEnd != "")
			{
				game.xSoundSystem.PlaySong(xActiveCutscene.sPlayMusicOnEnd, true);
			}
		}

		public void OnRelease()
		{
			// Returns at once if the cutscene was already released, so a second call does nothing.
			if (!bInCutscene)
			{
				return;
			}

			Program.game.xInput_Menu.MenuButton.iFramesDown = 1;
			Program.game.xInput_Game.MenuButton.iFramesDown = 1;
			// These flags are cleared before the release events run, so those events run with the
			// controller already outside the cutscene.
			bInCutscene = false;
			bWaitingForSync = false;
			Program.GetTheGame().xHUD.bWaitingForPlayers = false;
			if (xActiveCutscene.sEnterDialogueOnEnd != "")
			{
				Program.GetTheGame()._Dialogue_EnterWorldDialogue(xActiveCutscene.sEnterDialogueOnEnd, false, "");
			}

			// Clients don't prepare a zone switch here.
			if (xActiveCutscene.enZoneToAtEnd != Level.ZoneEnum.None && Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
			{
				Program.GetTheGame()._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(xActiveCutscene.enZoneToAtEnd), xActiveCutscene.iZoneSpawnPoint, 0, xActiveCutscene.iCustomZoningFadeTime, xActiveCutscene.enZoneToAtEnd, true);
			}
			// The local fade handle is dropped. When the cutscene zones, the render master's
			// current fade, whichever fade that now is, jumps to black.
			if (xScreenFadeHandle != null)
			{
				xScreenFadeHandle = null;
				if (xActiveCutscene.enZoneToAtEnd != Level.ZoneEnum.None)
				{
					Program.GetTheGame().xRenderMaster.xCurrentScreenFade.JumpToBlack();
				}
			}

			for (int i = 0; i < xActiveCutscene.lxEventsAtRelease.Count; i++)
			{
				// The type is checked before OnEnter runs. After an EnterAnotherCutscene event the
				// method returns, which skips the later release events, the smooth-push reset, the
				// input recheck and _Cutscene_Exited.
				bool bEnterAnotherCutscene = xActiveCutscene.lxEventsAtRelease[i] is CutsceneEvents.EnterAnotherCutscene;
				xActiveCutscene.lxEventsAtRelease[i].OnEnter();

				//We don't want to end the current one if another one is happening.
				if (bEnterAnotherCutscene)
				{
					return;
				}
			}

			foreach (PlayerView pv in Program.game.dixPlayers.Values)
			{
				pv.xEntity.xTransform.v2SmoothPush = Vector2.Zero;
			}
			Program.game.xLocalPlayer.xInputHelper.RecheckAll();
			Program.GetTheGame()._Cutscene_Exited();
		}

		#endregion Methods 
	}
}
