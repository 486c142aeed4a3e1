using System;
using System.Collections.Generic;

namespace Bagmen
{
	/**
	 * A bagman responsible for various tasks relating to the Festival.
	 */

	public class FestivalRunningGameBagman : Bagman, SoG.ICanHazInput
	{
		public int iState;
		public int iCounter;

		public float fMaximumPlayerSpeed = 2.5f;

		public Dictionary<SoG.WorldActor, float> dxfMomentum = new Dictionary<SoG.WorldActor, float>();
		public Dictionary<SoG.WorldActor, Microsoft.Xna.Framework.Vector2> dxv2Supposed = new Dictionary<SoG.WorldActor, Microsoft.Xna.Framework.Vector2>();
		public Dictionary<SoG.WorldActor, float> dxfGoalX = new Dictionary<SoG.WorldActor, float>();
		public Dictionary<SoG.WorldActor, int> dxiGoalTime = new Dictionary<SoG.WorldActor, int>();
		public HashSet<SoG.WorldActor> hxCompletelyDone = new HashSet<SoG.WorldActor>();
		public List<SoG.WorldActor> lxWinnerList = new List<SoG.WorldActor>();
		public string GetNameOfPlacement(int iPlacement)
		{
			if (iPlacement >= 1 && lxWinnerList.Count >= iPlacement)
			{
				SoG.WorldActor xWinner = lxWinnerList[iPlacement-1];
				if (xWinner is SoG.PlayerEntity)
				{
					return (xWinner as SoG.PlayerEntity).Owner.sNetworkNickname;
				}
				else if (xWinner == SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Rival])
				{
					return SoG.CAS.GetLibraryText("NPCNames", "Marino");
				}
				else if (xWinner == SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Polarn])
				{
					return SoG.CAS.GetLibraryText("NPCNames", "Dalbedex");
				}
			}
			return "????";
		}

		public SoG.WorldActor GetPlacementAsWorldActor(int iPlacement)
		{
			if (iPlacement >= 1 && lxWinnerList.Count >= iPlacement)
			{
				return lxWinnerList[iPlacement-1];
			}
			return null;
		}

		private SoG.PlayerEntity LocalEntity
		{
			get
			{
				return SoG.CAS.LocalPlayer.xEntity;
			}
		}

		public SoG.NPC xPlott;

		private SoG.ChatbubbleRendercomponent xChatBubblePlott;

		public void CreateChatBubbles()
		{
			xChatBubblePlott = new SoG.ChatbubbleRendercomponent(SoG.ChatbubbleRendercomponent.ChatTileSet.Regular, SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Evergrind_Commentator].xTransform, "Let's go!");
			SoG.Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xChatBubblePlott, true);
			xChatBubblePlott.xBubble.iPopupTimer = 80;//we can also support this instead... this will make it stay around.
			xChatBubblePlott.xBubble.iDisplayTimer = 0;
			xChatBubblePlott.bRenderOnLeft = true;
		}

		public void PlottSays(string sStringID)
		{
			string sString = SoG.CAS.GetLibraryText("DialogueSnippets", sStringID);
			bool bTranslated = SoG.CAS.TranslationExists("DialogueSnippets", sStringID);
			sString = SoG.Program.game.String_ParseButtons(sString);
			xChatBubblePlott.xBubble.sMessage = sString;
			xChatBubblePlott.RefreshBubble();
			xChatBubblePlott.bTranslated = bTranslated;
		}

		public override void Update()
		{
			xChatBubblePlott.Update();

			SoG.WorldActor xPolarn = SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Polarn] as SoG.WorldActor;
			SoG.WorldActor xRival = SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Rival] as SoG.WorldActor;

			if (iState == 1)
			{
				// The race ends only when every actor that received a goal X in the line-up has
				// coasted to a full stop, not merely crossed the line. If a participant never
				// stops, the state never leaves 1.
				if (hxCompletelyDone.Count == dxfGoalX.Count)
				{
					iState = 2;//cutscene state
					iCounter = 0;
					SoG.Program.game.xCutsceneMaster.bBreak = false;
					SoG.Program.game.xStolenInput = null;

					lxWinnerList.Clear();
					//Insert me into winner list.
					foreach (SoG.WorldActor xWinner in hxCompletelyDone)
					{
						//Insert into the list.
						int n = 0;
						// Insertion sort by finish tick: the new actor goes after every actor
						// already listed with a strictly earlier tick, so an actor with an equal
						// tick goes before the ones already in the list. The ordering of ties
						// therefore depends on HashSet enumeration order.
						for (int i = 0; i < lxWinnerList.Count; ++i)
						{
							if (dxiGoalTime[lxWinnerList[i]] < dxiGoalTime[xWinner])
							{
								n++;
							}
						}
						lxWinnerList.Insert(n,xWinner);
					}

					return;
				}

				iCounter++;

				foreach (SoG.WorldActor a in dxiGoalTime.Keys)
				{
					PostFinishUpdate(a);
				}

				// Once anyone has finished, every racer still below the cap gains a small 0.01 per
				// tick. This includes the finished ones, whose momentum PostFinishUpdate has
				// already decayed in the loop above.
				if (dxiGoalTime.Count > 0)
				{
					foreach (var kv in dxfGoalX)
					{
						if (dxfMomentum[kv.Key] < fMaximumPlayerSpeed)
						{
							dxfMomentum[kv.Key] += 0.01f;
						}
					}
				}

				foreach (var kv in dxfMomentum)
				{
					//The guy hasn't finished yet.
					if (!dxiGoalTime.ContainsKey(kv.Key))
					{
						if (kv.Value > 0)
						{
							if (kv.Key == xRival)
							{
								(kv.Key as SoG.NPC).xRenderComponent.SwitchAnimation(11);//run.
							}
							else if (kv.Key == xPolarn)
							{
								(kv.Key as SoG.NPC).xRenderComponent.SwitchAnimation(13);//run.
							}
							else
							{
								(kv.Key as SoG.PlayerEntity).xRenderComponent.SwitchAnimation(5, SoG.Animation.CancelOptions.IgnoreIfPlaying);//run.
							}
						}
						// Remote players are eased 10% of the way toward their extrapolated
						// position each tick before their own momentum is added. That way network
						// corrections blend in instead of snapping.
						if (kv.Key is SoG.PlayerEntity && kv.Key != LocalEntity)
						{
							//Move the guys to the supposed position.
							kv.Key.xTransform.v2Pos = Microsoft.Xna.Framework.Vector2.Lerp(kv.Key.xTransform.v2Pos, dxv2Supposed[kv.Key], 0.1f);
						}
						kv.Key.xTransform.v2Pos += new Microsoft.Xna.Framework.Vector2(kv.Value,0);
						// The server position is kept equal to the local one so that nothing else
						// pulls the actor back toward a stale position.
						kv.Key.xTransform.v2ServerPos = kv.Key.xTransform.v2Pos;
					}
				}

				// Only the local player's crossing is detected here. Remote players finish through
				// instruction 6, and the two NPCs are checked below. While the local player is
				// still running, their state is broadcast every tick.
				if (!dxiGoalTime.ContainsKey(LocalEntity))
				{
					if (LocalEntity.xTransform.v2Pos.X >= dxfGoalX[LocalEntity])
					{
						LocalFinish();
					}
					SendInfo();
				}

				if (!dxiGoalTime.ContainsKey(xPolarn))
				{
					if (xPolarn.xTransform.v2Pos.X >= dxfGoalX[xPolarn])
					{
						dxiGoalTime[xPolarn] = iCounter;
						(xPolarn as SoG.NPC).xRenderComponent.SwitchAnimation(19);
					}
					else
					{
						//If he's at andy max speed, speed him up a little bit to be fair.
						if (dxfMomentum[xPolarn] < 2.0f)
						{
							dxfMomentum[xPolarn] += 0.015f;
						}
					}
				}

				if (!dxiGoalTime.ContainsKey(xRival))
				{
					if (xRival.xTransform.v2Pos.X >= dxfGoalX[xRival])
					{
						dxiGoalTime[xRival] = iCounter;
						(xRival as SoG.NPC).xRenderComponent.SwitchAnimation(19);
					}
					else
					{
						//Falling back to andy max speed so that we don't go below that.
						if (dxfMomentum[xRival] < 2.3f)
						{
							dxfMomentum[xRival] += 0.02f;
						}
					}
				}


			}
		}

		public void ProcessInput(SoG.LocalInputHelper xGameInput, SoG.LocalInputHelper xMenuInput)
		{
			if (SoG.Program.game.bUseDebugInRelease && xMenuInput.MenuButton.bPressed)
			{
				//End it instantly.
				SoG.Program.game.xCutsceneMaster.bBreak = false;
				SoG.Program.game.xStolenInput = null;
			}

			if (iState == 1)
			{
				if (!dxiGoalTime.ContainsKey(LocalEntity))
				{
					if (xMenuInput.Action.bPressed)
					{
						ActionPressed();
					}
				}
			}
		}

		public void ActionPressed()
		{
			//Boost the player.
			if (dxfMomentum[LocalEntity] < fMaximumPlayerSpeed)
			{
				dxfMomentum[LocalEntity]+=0.055f;
			}

			if (dxfMomentum[LocalEntity] < fMaximumPlayerSpeed/2)
			{
				dxfMomentum[LocalEntity]+=0.05f;
			}

			if (dxfMomentum[LocalEntity] < fMaximumPlayerSpeed/4)
			{
				dxfMomentum[LocalEntity]+=0.075f;
			}

			if (dxfMomentum[LocalEntity] < fMaximumPlayerSpeed/8)
			{
				dxfMomentum[LocalEntity]+=0.1f;
			}
		}

		public void LocalFinish()
		{
			dxiGoalTime[LocalEntity] = iCounter;
			//v v v v v DRAMATIC JUMP v v v v v
			LocalEntity.xRenderComponent.SwitchAnimation(9,SoG.Animation.CancelOptions.IgnoreIfPlaying);

			// The finish tick travels as a float inside the instruction. Receivers cast it back
			// with (int), so ticks stay exact only while they are small enough for a float to hold
			// exactly.
			SendNetworkInstruction(6, LocalEntity.byPlayerNumberOnServer, iCounter);//This is different because it's rare.
		}

		public void RemoteFinish(SoG.PlayerEntity xEntity, int iCounterAtFinish)
		{
			// This guards against unknown or non-racing entities, since the dictionary lookups
			// below would throw without it.
			if (xEntity == null || !dxfGoalX.ContainsKey(xEntity) || !dxfMomentum.ContainsKey(xEntity))
			{
				return;
			}
			dxiGoalTime[xEntity] = iCounterAtFinish;
			//v v v v v DRAMATIC JUMP v v v v v
			xEntity.xRenderComponent.SwitchAnimation(9, SoG.Animation.CancelOptions.IgnoreIfPlaying);
			
			// The remote player is snapped to the goal line, then replayed through the ticks they
			// finished ahead of this machine. This lets their coast-out match what they saw
			// locally.
			xEntity.xTransform.v2Pos.X = dxfGoalX[xEntity];

			//Forward this player through time.
			int iDelta = iCounter - iCounterAtFinish;
			for (int i=0; i < iDelta; ++i)
			{
				PostFinishUpdate(xEntity);
				//Once the momentum is gone, further updates change nothing.
				if (hxCompletelyDone.Contains(xEntity) || dxfMomentum[xEntity] <= 0)
				{
					break;
				}
			}

			// Only the server relays the finish onward. Clients receiving it back discard their
			// own number at instruction 6.
			if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
			{
				SendNetworkInstruction(6, xEntity.byPlayerNumberOnServer, iCounterAtFinish);//This is different because it's rare.
			}
		}

		public void PostFinishUpdate(SoG.WorldActor xEntity)
		{
			if (hxCompletelyDone.Contains(xEntity))
			{
				return;
			}

			if (dxfMomentum[xEntity] > 0)
			{
				//Make the guy decelerate.
				dxfMomentum[xEntity] *= 0.92f;
				xEntity.xTransform.v2Pos += new Microsoft.Xna.Framework.Vector2(dxfMomentum[xEntity],0);
				if (dxfMomentum[xEntity] < (0.5f)) // This number is completely arbitrary.
				{
					dxfMomentum[xEntity] = 0;
				}

				//Spawn cool looking flay trails.
				SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xEntity.xTransform.v2Pos + SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual)*3, SoG.SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke,SoG.RenderMaster.SubRenderLayer.Unregistered,SoG.Level.WorldRegion.NotLoaded));
				
				xEntity.xTransform.v2ServerPos = xEntity.xTransform.v2Pos;
			}

			if (xEntity is SoG.PlayerEntity)
			{
				// An actor counts as done only once it has stopped and its active animation index
				// is below 8. This means the finish jump (9) or cheer (19) must have ended and
				// fallen back to a lower animation first.
				if (dxfMomentum[xEntity] <= 0 && (xEntity as SoG.PlayerEntity).xRenderComponent.iActiveAnimation < 8)
				{
					//This guy has completed his mission;
					(xEntity as SoG.PlayerEntity).xRenderComponent.SwitchAnimation(3,SoG.Animation.CancelOptions.IgnoreIfPlaying);
					hxCompletelyDone.Add(xEntity);
				}
			}
			else
			{
				//It's an NPC.
				if (dxfMomentum[xEntity] <= 0 && (xEntity as SoG.NPC).xRenderComponent.iActiveAnimation < 8)
				{
					//This guy has completed his mission;
					(xEntity as SoG.NPC).xRenderComponent.SwitchAnimation(3,SoG.Animation.CancelOptions.IgnoreIfPlaying);
					hxCompletelyDone.Add(xEntity);
				}

			}
		}

		public void SendInfo(byte byPlayerNumberOnServer=4)
		{
			// The value 4 is a sentinel meaning "use the local player's number". A caller cannot
			// pass player number 4 explicitly.
			if (byPlayerNumberOnServer == 4)
			{
				byPlayerNumberOnServer = LocalEntity.byPlayerNumberOnServer;//I'm lazy.
			}

			SendNetworkInstruction(5, byPlayerNumberOnServer, LocalEntity.xTransform.v2Pos.X,LocalEntity.xTransform.v2Pos.Y,dxfMomentum[LocalEntity], iCounter);
		}

		public void RemoteUpdate(SoG.PlayerEntity xEntity, Microsoft.Xna.Framework.Vector2 v2Pos, float fMomentum, int iCounterAtUpdate)
		{
			if (dxfMomentum.ContainsKey(xEntity))
			{
				dxfMomentum[xEntity] = fMomentum;

				//Where the guy okta be.
				Microsoft.Xna.Framework.Vector2 v2Supp = v2Pos + new Microsoft.Xna.Framework.Vector2((fMomentum)*(iCounter-iCounterAtUpdate), 0);
				dxv2Supposed[xEntity] = v2Supp;

				//~~~~~Server relays INSTANTLY to all people.
				if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
				{
					//Relay information to all other people.
					SendNetworkInstruction(5, xEntity.byPlayerNumberOnServer, v2Pos.X,v2Pos.Y,fMomentum, iCounterAtUpdate);
				}
			}
		}
		
		/**
		 * Prepares the game for an instruction from another computer.
		 */
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)//Start festival
			{
				foreach (SoG.PlayerView p in SoG.Program.game.dixPlayers.Values)
				{
					dxfMomentum[p.xEntity] = 0;
					dxv2Supposed[p.xEntity] = p.xEntity.xTransform.v2Pos;
				}
				// Both NPCs must have momentum entries before state 1, because Update indexes
				// dxfMomentum for them without checking.
				dxfMomentum[SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Polarn] as SoG.WorldActor] = 0;
				dxfMomentum[SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Rival] as SoG.WorldActor] = 0;

				SoG.Program.game.xStolenInput = this;

				iState = 1;
				iCounter = 0;
			}
			else if (byInstructionID == 1)//Line up the participants
			{
				// Racers are spread evenly on the diagonal from v2P1 to v2P2, and each one's goal
				// lies 520 to the right of its own start X.
				Microsoft.Xna.Framework.Vector2 v2P1 = new Microsoft.Xna.Framework.Vector2(180,498);//710 is close to finish.
				Microsoft.Xna.Framework.Vector2 v2P2 = new Microsoft.Xna.Framework.Vector2(192,442);

				//Assign them all a position.
				SoG.PlayerView p2 = null;
				// The insertion order fixes the lane order: P1, Polarn, main character, P2, Rival,
				// P3. The main character is added unconditionally.
				List<SoG.IEntity> xPlayers = new List<SoG.IEntity>();

				//Player 1
				if ((p2 = SoG.Program.game._Player_GetPlayerViewByNumber(1,true)) != null)
				{
					xPlayers.Add(p2.xEntity);
				}
				//NPC
				xPlayers.Add(SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Polarn]);
				
				//Player 2
				xPlayers.Add(SoG.Program.game.xGameSessionData.xMainCharacter.xEntity);
				if ((p2 = SoG.Program.game._Player_GetPlayerViewByNumber(2,true)) != null)
				{
					xPlayers.Add(p2.xEntity);
				}
				
				//NPC
				xPlayers.Add(SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Rival]);
				//Player 3
				if ((p2 = SoG.Program.game._Player_GetPlayerViewByNumber(3,true)) != null)
				{
					xPlayers.Add(p2.xEntity);
				}

				// The divisor is never zero because at least three actors (both NPCs and the main
				// character) are always present. With 3 racers the spacing is half the span, and
				// with 6 it is one fifth.
				Microsoft.Xna.Framework.Vector2 v2Spacing = (v2P2 - v2P1)/ (xPlayers.Count - 1);

				float fRun = 520;

				// Goal X is cleared and rebuilt per line-up, so only the actors lined up now
				// count toward the done check in Update.
				dxfGoalX.Clear();
				dxiGoalTime.Clear();
				lxWinnerList.Clear();
				hxCompletelyDone.Clear();

				for (int i=0; i < xPlayers.Count; ++i)
				{
					Microsoft.Xna.Framework.Vector2 v2P = v2P1 + v2Spacing*i;
					
					xPlayers[i].xTransform.SetBoth(v2P);
					dxfGoalX[xPlayers[i] as SoG.WorldActor] = v2P.X+fRun;
				}
			}
			else if (byInstructionID == 2)
			{
				//Plott says: Ready?
				xChatBubblePlott.xBubble.iPopupTimer = 40;
				PlottSays("FestivalRunningGame_Ready");
			}
			else if (byInstructionID == 3)
			{
				//Plott says: Set!!!!
				xChatBubblePlott.xBubble.iPopupTimer = 40;
				PlottSays("FestivalRunningGame_Set");
			}
			else if (byInstructionID == 4)
			{
				//Funky retarded small bubble.
				xChatBubblePlott.xBubble.iPopupTimer = 300;
				string sString = "FestivalRunningGame_Mash";
				PlottSays(sString);
			}
			else if (byInstructionID == 5)//Player data
			{
				byte byPlayerNumberOnServer = (byte)afParams[0];
				// The player's own echoed updates are ignored, because the local simulation is
				// authoritative for the local entity.
				if (byPlayerNumberOnServer == SoG.CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
				{
					return;
				}
				SoG.PlayerView p2 = SoG.Program.game._Player_GetPlayerViewByNumber(byPlayerNumberOnServer,true);
				if (p2 == null || p2.xEntity == null)
				{
					return;
				}
				// Position updates stop once the player is finished, so late packets cannot move
				// someone already coasting out on the finish replay.
				if (!dxiGoalTime.ContainsKey(p2.xEntity))
				{
					float fMomentum = afParams[3];
					Microsoft.Xna.Framework.Vector2 v2Pos = new Microsoft.Xna.Framework.Vector2(afParams[1],afParams[2]);
					int iCounterAtUpdate = (int)afParams[4];//This is so that the remote guy can catch up (if he has changed tables/was lagged/timed out).
					RemoteUpdate(p2.xEntity,v2Pos,fMomentum,iCounterAtUpdate);
				}
			}
			else if (byInstructionID == 6)//Remote finish.
			{
				byte byPlayerNumberOnServer = (byte)afParams[0];
				if (byPlayerNumberOnServer == SoG.CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
				{
					return;
				}
				SoG.PlayerView p2 = SoG.Program.game._Player_GetPlayerViewByNumber(byPlayerNumberOnServer,true);
				if (p2 == null || p2.xEntity == null)
				{
					return;
				}
				int iCounterAtFinish = (int)afParams[1];

				RemoteFinish(p2.xEntity, iCounterAtFinish);
			}
			else if (byInstructionID == 7)//Victory storm - end cutscene; cool dialogue please
			{
				//Plott gets excited.
				xChatBubblePlott.xBubble.iPopupTimer = 100;
				string sString = "FestivalRunningGame_Incredible";
				PlottSays(sString);
			}
			else if (byInstructionID == 10)//cutscene instruction
			{
				//cutscenes.
				if (afParams[0] == 0)//P1 (the host) is the victor
				{
					if (GetPlacementAsWorldActor(1) == SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Rival])
					{
						if (!SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.MinigameRunningOverRematch))
						{
							SoG.Program.game._Dialogue_EnterWorldDialogue("Plott_RunningChallengeOver02_MarinoWon",false,"");
						}
						else
						{
							SoG.Program.game._Dialogue_EnterWorldDialogue("Plott_RunningChallengeOver02_MarinoWon_Rematch",false,"");
						}
					}
				}
				else if (afParams[0] == 1)//P1 (the host) is the loser
				{
					if (GetPlacementAsWorldActor(1) != SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Rival])
					{
						if (!SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.MinigameRunningOverRematch))
						{
							SoG.Program.game._Dialogue_EnterWorldDialogue("Plott_RunningChallengeOver02_MarinoLost",false,"");
						}
						else
						{
							SoG.Program.game._Dialogue_EnterWorldDialogue("Plott_RunningChallengeOver02_MarinoLost_Rematch",false,"");
						}
					}
				}
				else if (afParams[0] == 2)//Player2 is the winner
				{
					if (GetPlacementAsWorldActor(2) == SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Polarn])
					{
						if (!SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.MinigameRunningOverRematch))
						{
							SoG.Program.game._Dialogue_EnterWorldDialogue("Plott_RunningChallengeOver03_Dalbedex2nd",false,"");
						}
						else
						{
							SoG.Program.game._Dialogue_EnterWorldDialogue("Plott_RunningChallengeOver03_Dalbedex2nd_Rematch",false,"");
						}
					}
				}
				else if (afParams[0] == 3)//Polarn is third or forth or fifth
				{
					int iPlacement = (int)afParams[1];//Unreliable if its 3.
					// The value 6 means "last place". Otherwise the placement is used only when it
					// is not equal to the list's count.
					if (iPlacement == 6 || iPlacement != lxWinnerList.Count)
					{
						if (iPlacement == 6)//Sixth place is none, aka you win.
						{
							iPlacement = lxWinnerList.Count;
						}
						if (GetPlacementAsWorldActor(iPlacement) == SoG.Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.Main_Polarn])
						{
							if (!SoG.Program.game.xGameSessionData.henActiveFlags.Contains(SoG.FlagCodex.FlagID.MinigameRunningOverRematch))
							{
								SoG.Program.game._Dialogue_EnterWorldDialogue("Plott_RunningChallengeOver03_Dalbedex3rdOrWorse",false,"");
							}
							else
							{
								SoG.Program.game._Dialogue_EnterWorldDialogue("Plott_RunningChallengeOver03_Dalbedex3rdOrWorse_Rematch",false,"");
							}
						}
					}
				}
				else if (afParams[0] == 4)//Third place out of five
				{
					// These lines assume at least four or five finishers, so smaller races skip
					// them.
					if (lxWinnerList.Count < 4)
					{
						return;
					}
					SoG.Program.game._Dialogue_EnterWorldDialogue("Plott_RunningChallengeOver04Third",false,"");
				}
				else if (afParams[0] == 5)//Forth place out of five
				{
					if (lxWinnerList.Count < 5)
					{
						return;
					}
					SoG.Program.game._Dialogue_EnterWorldDialogue("Plott_RunningChallengeOver04Fourth",false,"");
				}
				else if (afParams[0] == 6)//Fifth place out of five
				{
					if (lxWinnerList.Count < 5)
					{
						return;
					}
					SoG.Program.game._Dialogue_EnterWorldDialogue("Plott_RunningChallengeOver04Fifth",false,"");
				}
			}
			else if (byInstructionID == 100)//terminate.
			{
				//Rematches after the bagman has completed its function.
				SoG.Program.game.xGameSessionData.hsActiveStringFlags.Remove("runrematch");
				//Just get rid of the part of the bagman that has the connection with whatever loads me.
				iState = 0;
				iCounter = 0;
			}
		}
	}
}
