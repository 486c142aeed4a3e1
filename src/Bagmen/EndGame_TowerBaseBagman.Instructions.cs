using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;

namespace Bagmen
{
    public partial class EndGame_TowerBaseBagman : Bagman
    {
        /// <summary>
        /// Branches are tested in order on byInstructionID and one runs per call; an ID with no
        /// branch does nothing. Several branches read afParams[0] without a length check, so
        /// callers of 6, 7, 11, 48, 90, 91, 98, 100 and 119 pass at least one value. Some branches
        /// call OnInstruction again (6 to 7, 43 to 110, 99 to a start instruction, the setup
        /// branches to 100), so a change to one branch can reach the callers of another.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
			if (byInstructionID == 0)
			{
				// Instruction 0 starts the "don't touch" exchange by moving the counter from 0 to
				// 1; instructions 1 and 7 set it back to 0.
				iBagSaysNoTouchCounter = 1;

				// The bubble is built with offset (4, -7) and a duration of 140 and is then
				// attached to a player's transform below. Compare instruction 1, which adds the
				// same (4, -7) to the main character's position itself and does not attach its
				// bubble.
				int iDuration = 140;
                // The Bag tile set gives the bubble the bag's look, unlike the Regular set that
                // the mirror's lines use in instruction 48.
                SoG.ChatbubbleRendercomponent.ChatTileSet cts = SoG.ChatbubbleRendercomponent.ChatTileSet.Bag;
				ArbitraryChatBubble wAbc = new ArbitraryChatBubble(new Vector2(4, -7), "FinalTower_Bag_DontTouch01", true, 120, iDuration, false, false, cts);

                byPlayerWhoTriggeredBagSaysNo = (byte)afParams[0];
                byPlayerWhoTriggeredBagSaysNo = 0; //get the first player's PlayerView
                // The looked-up view supplies the transform the bubble follows; when the lookup
                // returns null, the local player's view is used, so xAttachToThis is never left
                // unset.
                PlayerView wPVView = Program.game._Player_GetPlayerViewByNumber(byPlayerWhoTriggeredBagSaysNo);
                if (wPVView == null) { wPVView = CAS.LocalPlayer; }
				wAbc.xAttachToThis = wPVView.xEntity.xTransform;
				
				// Adding the bubble as a watcher puts it into the entity master; instruction 4
				// later closes every ArbitraryChatBubble watcher, this one included.
				Program.game._EntityMaster_AddWatcher(wAbc);
			}
			else if (byInstructionID == 1)
			{
				// Instruction 1 ends the exchange. The follow-up line appears only while the
				// session's string flags lack "bagSaidToTouch01", and it is placed at the main
				// character's current position plus (4, -7) without attaching, with -1 where
				// instruction 0 passed a duration of 140.
				iBagSaysNoTouchCounter = 0;
				if (!Program.game.xGameSessionData.hsActiveStringFlags.Contains("bagSaidToTouch01")) //If there's no information marked as read earlier.
				{
					Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos + new Vector2(4, -7), "FinalTower_Bag_DontTouch03", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Bag));
				}
			}
			else if (byInstructionID == 2)
			{
				// Instruction 2 starts the mirror shake counter; instruction 4 reads it to decide
				// whether to jump it ahead.
				iMirrorShake = 1;
			}
			else if (byInstructionID == 3)
			{
				// Instruction 3 starts the platform reveal counter; instruction 4 sets it back to
				// 0.
				iPlatformRevealCounter = 1;
			}
			else if (byInstructionID == 4)
			{
				// Only a shake already started (counter above 0) is moved to step 39; a shake
				// still at 0 stays off, so instruction 4 never starts one on its own.
				if (iMirrorShake > 0)
				{
					iMirrorShake = 39;
				}
				iPlatformRevealCounter = 0;

				// The elevator is put at the reveal's end point, StartRoomOffset.Y plus 448 plus
				// 16, so 464 below the room offset, and drawn in plain white with no tint.
				xElevator.xTransform.v2Pos.Y = StartRoomOffset.Y + 448 + 16;

				xElevator.xRenderComponent.cColor = Color.White;


				// Every ArbitraryChatBubble watcher present is closed, so bubbles left from
				// instructions 0, 1 or 48 do not stay on screen.
				foreach (ArbitraryChatBubble wABC in Program.game.xEntityMaster.lxWatchers.OfType<ArbitraryChatBubble>())
				{
					wABC.Close();
				}



				// The ten torches are made only when no named entity "FirstFloorTorches" exists,
				// the level was entered through entry point 0, and the game-over control is not
				// about to respawn; failing any one of the three skips the spawn.
				if (!Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("FirstFloorTorches") && Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint == 0
					&& !Program.game.xStateMaster.xGameOverControl.bGoingToRespawn)
				{
					Vector2 v2Start = StartRoomOffset;
					// Positions are relative to StartRoomOffset: the first four are the corners of
					// the 297..495 by 458..574 square, and the other six sit 18 lower along the
					// bottom edge, with the pair at 589 + 18 another 15 below that.
					List<Vector2> lv2TorchPos = new List<Vector2>() { new Vector2(297, 458), new Vector2(495, 458), 
						new Vector2(495, 574), new Vector2(297, 574),
						new Vector2(338, 574 + 18), new Vector2(350, 574 + 18),
						new Vector2(354, 589 + 18), new Vector2(437, 589 + 18),
						new Vector2(441, 574 + 18), new Vector2(453, 574 + 18) };
					foreach (Vector2 v2Pos in lv2TorchPos)
					{
						// Each torch gets its own dictionary with two looping animations on the
						// orange torch sheet: animation 0 jumps back to frame 1 when it reaches
						// its end, and animation 1 does the same but also waits 11 at its start.
						Dictionary<ushort, Animation> dAnimations = new Dictionary<ushort, Animation>();



						dAnimations[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/Torch/Orange"), new Vector2(11, 13), 5, 10, 19, 17, 
							   0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
							   new AnimInsEvent(AnimInsEvent.EventType.FrameNumber, 1f))});


						dAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/Torch/Orange"), new Vector2(11, 13), 5, 18, 19, 17, 
							0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[] { new AnimationInstruction(
								new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
								new AnimInsEvent(AnimInsEvent.EventType.Delay, 11f)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
							   new AnimInsEvent(AnimInsEvent.EventType.FrameNumber, 1f))});

						// The effect is placed at StartRoomOffset + position + (1, -1). Setting
						// bDestroyAtEnd to false keeps the torch alive past its animation's end,
						// and listing it in lxSortedsToDestroyOnPuzzleFloorLeave lets instructions
						// 10, 12, 18, 47, 54 and 112 re-layer, fade or destroy it later.
						SortedAnimated wTorch = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Start + v2Pos + new Vector2(1, -1), 0, dAnimations));
						wTorch.bDestroyAtEnd = false;
						wTorch.xRenderComponent.fVirtualHeight = 5;
						lxSortedsToDestroyOnPuzzleFloorLeave.Add(wTorch);
					}
				}
			}
			else if (byInstructionID == 5)
			{
				// Instruction 5 turns colBlockElevator off, adds a ground trigger for flag 811 and
				// names the Shadow Slime as the current fight.
				colBlockElevator.bIsActive = false;
				// The trigger box is 182 by 68 at StartRoomOffset + (305, 467); if flag 811 is
				// already set, it grows 40 downward, so with StartRoomOffset (0, 0) it becomes
				// (305, 467, 182, 108).
				Rectangle recTrigger = new Rectangle((int)(StartRoomOffset.X + 305), (int)(StartRoomOffset.Y + 467), 182, 68);
				if (CAS.Flags.Contains((FlagCodex.FlagID)811))
				{
					recTrigger.Height += 40;
				}
				GroundFlagTrigger wGFT = new GroundFlagTrigger((FlagCodex.FlagID)811, new BoxCollider(recTrigger), new List<Collider>(), false);
				// The trigger checks players, gathers the party with its popup shown, also runs on
				// clients while ignoring their own flag state, and disables itself after it fires
				// once. Instruction 46 builds flag 812's trigger with the same settings.
				wGFT.bCheckVsPlayers = true;
				wGFT.bGatherFriends = true;
				wGFT.bHideGatherPopup = false;
				wGFT.bRunOnClients = true;
				wGFT.bDisregardFlagOnClients = true;
				wGFT.bDisableOnTrigger = true;
				Program.game.xLevelMaster.lxSceneTriggers.Add(wGFT);


				// Recording the fight here lets instruction 99 later pick instruction 19 to start
				// it.
				enCurrentFight = EnemyCodex.EnemyTypes.Boss_ShadowSlime;
			}
			else if (byInstructionID == 6)
			{
				// Instruction 6 asks to touch the mirror. Once enWhoTouchedMirror holds any type
				// other than NULL, the request is dropped, so only the first touch counts.
				if (enWhoTouchedMirror != NPCCodex.NPCTypes.NULL) { return; }

				// The non-client side decides: it applies instruction 7 at once and sends
				// instruction 7 with the same player number over the network, so the toucher is
				// recorded from one place. A client only forwards the request as instruction 6,
				// carrying its own player number on the server, and changes nothing locally.
				if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
				{
					OnInstruction(7, afParams[0]);
					SendNetworkInstruction(true, 7, afParams[0]);
				}
				else
				{
					SendNetworkInstruction(6, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
				}
			}
			else if (byInstructionID == 7)
			{
				// Instruction 7 records the touch and stops the no-touch exchange.
				iBagSaysNoTouchCounter = 0;
				// The toucher is stored as NPC type 4001 plus the player number, with the float
				// cast to int first: player 0 gives 4001 and player 2 gives 4003.
				enWhoTouchedMirror = (NPCCodex.NPCTypes)(int)(4001 + afParams[0]);
				// After the touch cutscene is loaded, the named entity "TouchTrig" is marked for
				// destruction, so the mirror cannot be touched again.
				Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_EndGame_Tower_TouchMirror);

				(Program.game.xLevelMaster.dsxNamedEntities["TouchTrig"] as FlagInteractionTrigger).bToBeDestroyed = true;
			}
			else if (byInstructionID == 10)
			{
				// Instruction 10 starts cutscene state 1 and re-layers things: the mirror goes
				// into the sorted list, and the torches and the darkness go below it. Each
				// component is unregistered before it is registered, so it lives in one render
				// list at a time.
				iCutsceneState = 1;
				iCutsceneCounter = 0;

				xMirror.xRenderComponent.Unregister();
				Program.game.xRenderMaster.RegisterSortedRenderComponent(xMirror.xRenderComponent);


				foreach (SortedAnimated wGlowStuff in lxSortedsToDestroyOnPuzzleFloorLeave)
				{
					wGlowStuff.xRenderComponent.Unregister();
					Program.game.xRenderMaster.RegisterBelowSorted(wGlowStuff.xRenderComponent);
				}

				rcDarkness.Unregister();
				Program.game.xRenderMaster.RegisterBelowSorted(rcDarkness);

			}
			else if (byInstructionID == 11)
			{
				// Instruction 11 shows one of six memory poems; afParams[0] from 0 to 5 picks the
				// library entry, and any other index leaves the text empty.
				int iMemoryIndex = (int)afParams[0];
				string sPoem = "";
				string sPoemLine3 = "";

				// The translation check looks at the first poem's key whatever index was given,
				// and its result goes both to CenterTextDisplay and to the font choice below.
				bool bChanges = CAS.TranslationExists("DialogueSnippets", "MemorirPoem01_WakingUp");
				string sLibraryText = "";
				if (iMemoryIndex == 0)
				{
					sLibraryText = CAS.GetLibraryText("DialogueSnippets", "MemorirPoem01_WakingUp");
				}
				else if (iMemoryIndex == 1)
				{
					sLibraryText = CAS.GetLibraryText("DialogueSnippets", "MemorirPoem02_ShadowSlime");
				}
				else if (iMemoryIndex == 2)
				{
					sLibraryText = CAS.GetLibraryText("DialogueSnippets", "MemorirPoem03_Terrorweed");
				}
				else if (iMemoryIndex == 3)
				{
					sLibraryText = CAS.GetLibraryText("DialogueSnippets", "MemorirPoem04_Phasemen");
				}
				else if (iMemoryIndex == 4)
				{
					sLibraryText = CAS.GetLibraryText("DialogueSnippets", "MemorirPoem05_PuzzleSection");
				}
				else if (iMemoryIndex == 5)
				{
					sLibraryText = CAS.GetLibraryText("DialogueSnippets", "MemorirPoem06_GivingUp");
				}

				

				// The entry is split into its first four lines. StringReader.ReadLine returns null
				// past the end of the text, and the catch puts "Error!" in place of a line only
				// when reading throws.
				if (sLibraryText != "")
				{
					System.IO.StringReader srReader = new System.IO.StringReader(sLibraryText);

					List<string> lsResult = new List<string>();
					for (int i = 0; i < 4; i++)
					{
						try
						{
							string sLine = srReader.ReadLine();
							lsResult.Add(sLine);
						}
						catch
						{
							lsResult.Add("Error!");
						}
					}
					srReader.Close();


					// Lines are paired with "[p20]\n" between them: for lines A, B, C, D, sPoem
					// becomes "A[p20]\nB" and sPoemLine3 "C[p20]\nD". A null line joins as an
					// empty string.
					sPoem = lsResult[0] + "[p20]\n" + lsResult[1];
					sPoemLine3 = lsResult[2] + "[p20]\n" + lsResult[3];
				}

				// The separator is added even when no entry was found, so an unknown index yields
				// "\n[p30]\n"; with lines A to D the whole text is "A[p20]\nB\n[p30]\nC[p20]\nD".
				sPoem += "\n[p30]\n" + sPoemLine3;


				// The new display replaces any earlier one. bCenterDisplayHasOtherFont is set only
				// when a translation exists and a "Dialogue" font category is registered, and this
				// branch never sets it back to false.
				this.xCenterTextDisplay = new CenterTextDisplay(sPoem, bChanges);
				if (bChanges)
				{
					if (FontManager.dsxCategoryFonts.ContainsKey("Dialogue"))
					{
						bCenterDisplayHasOtherFont = true;
					}
				}
				// Text state 1 with a zero counter starts the display; instructions 18, 28, 38,
				// 43, 45, 54 and 68 set the state back to 0.
				iCenterMessageTextState = 1;
				iCenterMessageTextCounter = 0;
			}
			else if (byInstructionID == 12)
			{
				// Instruction 12 starts cutscene state 5, runs FindStuffOnElevator and shakes the
				// camera by 36.
				iCutsceneState = 5;
				iCutsceneCounter = 0;

				FindStuffOnElevator();


				CAS.Camera.SetShake(36);

				// The mirror's own render component is dropped, and a static archway is drawn from
				// the mirror's idle sprite at the mirror's position with offset (31, 61). It is
				// unregistered before RegisterBackground so it ends in the background list only,
				// and it joins lrcBackgroundParts so instructions 18, 54 and 94 move or unregister
				// it with the other background parts.
				xMirror.xRenderComponent.Unregister();
				StaticRenderComponent_Blurrable wArchway = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Special/Tower Mirror/Idle/Down"),
					new TransformComponent(xMirror.xRenderComponent.xTransform.v2Pos));
				wArchway.v2Offset = new Vector2(31, 61);
				wArchway.Unregister();
				Program.game.xRenderMaster.RegisterBackground(wArchway);
				lrcBackgroundParts.Add(wArchway);


				// The torches fade out through FadeOutRenderComponent watchers rather than being
				// destroyed here.
				foreach (SortedAnimated wGlowStuff in lxSortedsToDestroyOnPuzzleFloorLeave)
				{
					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(wGlowStuff.xRenderComponent, 4, 17));
				}
			}
			else if (byInstructionID == 13)
			{
				// Instructions 13 and 14 move the mirror between the below-sorted list and the
				// sorted list, and 15 puts the elevator below the sorted list; each unregisters
				// first, so the component is never in two lists.
				xMirror.xRenderComponent.Unregister();
				Program.game.xRenderMaster.RegisterBelowSorted(xMirror.xRenderComponent);
			}
			else if (byInstructionID == 14)
			{
				xMirror.xRenderComponent.Unregister();
				Program.game.xRenderMaster.RegisterSortedRenderComponent(xMirror.xRenderComponent);
			}
			else if (byInstructionID == 15)
			{
				xElevator.xRenderComponent.Unregister();
				Program.game.xRenderMaster.RegisterBelowSorted(xElevator.xRenderComponent);
			}
			else if (byInstructionID == 16)
			{
				// Instruction 16 summons the Shadow Slime: it starts cutscene state 10 and
				// launches a summon effect from the mirror.
				iCutsceneState = 10;
				iCutsceneCounter = 0;

				Texture2D texShadowMap = CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/StillFrameMirror4");

				
				// The summon effect is given a render component holding the enemy's looping mirror
				// animation, with an EntityShell as its owner.
				AnimatedRenderComponent wTempRenderComponent = new AnimatedRenderComponent(new EntityShell());
				wTempRenderComponent.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Shadow Slime/MirrorSpawn/MirrorLoop"),
														 new Vector2(0, 0), 4, 19, 89, 77, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { });
				
				// The watcher starts 13 above the mirror's position and aims at FirstBattlesOffset
				// + (282, 102); the base type returned by _EntityMaster_AddWatcher is cast back so
				// the summon effect can be configured.
				MirrorSummonEffectControlWatcher wCanBeController = (MirrorSummonEffectControlWatcher)(Program.game._EntityMaster_AddWatcher(
					new MirrorSummonEffectControlWatcher(xMirror.xTransform.v2Pos + new Vector2(0f, -13f), FirstBattlesOffset + new Vector2(282, 102), wTempRenderComponent, 1)));

                // SpawnShadowSlime is set as the summon effect's explode callback.
                wCanBeController.xSummonEffect.delRunOnExplode = SpawnShadowSlime;
				wCanBeController.xSummonEffect.fVirtualHeightOnMirrors = 50f;

				// Keeping the watcher in lxCurrentMirrorSummonWatchers lets instruction 20 drop it
				// by clearing the list.
				lxCurrentMirrorSummonWatchers.Add(wCanBeController);
				
			}
			else if (byInstructionID == 17)
			{
				Dictionary<ushort, Animation> diExplosionAnimation = new Dictionary<ushort, Animation>();
				diExplosionAnimation[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Special/Tower Mirror/Attack/Effect"), new Vector2(53, 87), 
					4, 4, 107, 119, 0, 0, 12, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);


				SortedAnimated wEnemySummoned = Program.game._EffectMaster_AddEffect(
                    SortedAnimated.CreateChameleon(xMirror.xTransform.v2Pos, 0, diExplosionAnimation));
				// Instruction 17 plays the mirror's attack effect once (Clamp). The effect takes
				// the mirror's transform object itself, so it moves with the mirror, and it sits
				// one virtual-height unit below the mirror.
				wEnemySummoned.xTransform = xMirror.xTransform;
				wEnemySummoned.xRenderComponent.fVirtualHeight = xMirror.xRenderComponent.fVirtualHeight - 1;
			}
			else if (byInstructionID == 18)
			{
				// Instruction 18 sets up the Shadow Slime fight: pending summons are cancelled,
				// the elevator goes to (300, 1425), the camera is pinned to StartRoomOffset +
				// (394, 355), and the elevator enters travel state 2 with a fake velocity of 40 *
				// 0.05 = 2.
				CancelSummonEffects();

				xElevator.xTransform.v2Pos = new Vector2(290 + 10, 1425);

				CAS.Camera.OverrideViewPort(StartRoomOffset + new Vector2(394, 355), -1); 

                
				iElevatorTravelState = 2;
				fElevatorFakeVelocity = 40 * 0.05f;

				// Cutscene state 56 with a zero counter; instruction 118 uses the same state when
				// it rebuilds the puzzle floor.
				iCutsceneState = 56;
				iCutsceneCounter = 0;

				// Components that scroll with the background leave rendering, the puzzle floor's
				// torches are destroyed, the centered text and the darkness are cleared, and the
				// mirror is parked at (-100, 1000).
				foreach (RenderComponent wRC in lrcAlsoScrollWithBackground)
				{
					wRC.Unregister();
				}

				foreach (SortedAnimated wSA in lxSortedsToDestroyOnPuzzleFloorLeave)
				{
					wSA.bToBeDestroyed = true;
				}

				iCenterMessageTextState = 0;
				rcDarkness.fAlpha = 0f;
				fDarknessAlpha = 0f;
	
				xMirror.xTransform.SetBoth(new Vector2(-100, 1000));

				// Each background part moves 400 down.
				foreach (StaticRenderComponent_Blurrable wSRC in lrcBackgroundParts)
				{
					wSRC.xTransform.v2Pos.Y += 400;

				}
                
				// Update runs once here, before the missing extensions are made.
				Update();

				//Add back some extensions.
                List<byte> liInstructionsToCall = new List<byte>() { 0, 1, 2, 3 };
				// Extensions 0 to 3 belong to this floor. Those already in lxElevatorExtentions
				// are struck off, and only the rest are made through instruction 100 with -1 as
				// the second value, which puts each piece straight at its place; if pieces 0 and 2
				// exist, only 1 and 3 are made.
				foreach (ElevatorExtention wEE in lxElevatorExtentions)
				{
					liInstructionsToCall.Remove(wEE.byID);
				}
				foreach (byte byInstruction in liInstructionsToCall)
				{
					OnInstruction(100, byInstruction, -1f); //It's from the boss part.
				}

                // The Shadow Slime is put at FirstBattlesOffset + (324, 167).
                xShadowSlime.xTransform.SetBoth(FirstBattlesOffset + new Vector2(324, 167));
                

			}
			else if (byInstructionID == 19)
			{
                //Register static collider.
                List<Collider> lcol_Layout = new List<Collider>();
                // Instruction 19 starts the Shadow Slime fight. The layout from the file is offset
                // by FirstBattlesOffset and each collider is registered as a static outline;
                // unlike the other start branches, 19 does not clear lxStaticColliders first.
                LevelLoading.Loader.LoadCollidersFromFile(@"Bkg/Zone019_Endgame/Tower/tower_shadowslime.col", lcol_Layout, FirstBattlesOffset);


                for (int i = 0; i < lcol_Layout.Count; i++)
                {
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(lcol_Layout[i]);
                }



                // EnterBattle runs before the behaviour is turned on.
                xShadowSlime.EnterBattle();
				xShadowSlime.xBehaviour.bActive = true;

                // The shadow map is loaded as a static object only to reach its render component,
                // which is unregistered from normal drawing and handed to a new ShadowLayerControl
                // (792, 2000) that replaces any earlier one. Instructions 29, 39, 55 and 69 do the
                // same with their own maps.
                RenderComponent wRC_ShadowMap = Program.game._LoadObject_LoadArbitraryStatic(@"Bkg/Zone019_Endgame/Tower/ShadowSlime_ShadowMap", FirstBattlesOffset + new Vector2(119, 97)).xRenderComponent;
                Program.game.xRenderMaster.UnregisterRenderComponenent(wRC_ShadowMap);
                Program.game.xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(792, 2000, new RenderComponent[] { wRC_ShadowMap });
            }
			else if (byInstructionID == 20)
			{
				// Instruction 20 ends the Shadow Slime fight: cutscene state 25 starts with its
				// counter at -240, 240 below the zero the other branches use, and the summon
				// watcher list is emptied.
				iCutsceneState = 25;
				iCutsceneCounter = -240;

                lxCurrentMirrorSummonWatchers.Clear();
				foreach (SlowSlime wSlime in Program.game.xEntityMaster.dixDynamicEnvironment.Values.OfType<SlowSlime>())
				{
					// Each SlowSlime's counter is set 60 short of its iDeath value, so with iDeath
					// 300 the counter becomes 240.
					wSlime.iCounter = wSlime.iDeath - 60;
				}
			}
			else if (byInstructionID == 21)
			{
				// Instruction 21 summons the Terrorweed the same way as 16, aimed at
				// FirstBattlesOffset + (279, 123), with SpawnTerrorWeed as the explode callback.
				Texture2D texShadowMap = CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Halloween Forest/Terrorweed/MirrorSpawn/Right");


				AnimatedRenderComponent wTempRenderComponent = new AnimatedRenderComponent(new EntityShell());
				wTempRenderComponent.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Halloween Forest/Terrorweed/MirrorSpawn/Right"),
														 new Vector2(0, 0), 4, 1, 69, 52, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { });


				MirrorSummonEffectControlWatcher wCanBeController = (MirrorSummonEffectControlWatcher)(Program.game._EntityMaster_AddWatcher(
					new MirrorSummonEffectControlWatcher(xMirror.xTransform.v2Pos + new Vector2(0f, -13f), FirstBattlesOffset + new Vector2(279, 123), wTempRenderComponent, 1)));
                wCanBeController.xSummonEffect.delRunOnExplode = SpawnTerrorWeed;
				wCanBeController.xSummonEffect.fVirtualHeightOnMirrors = 50f;

				lxCurrentMirrorSummonWatchers.Add(wCanBeController);
			}
			else if (byInstructionID == 25)
			{
				// Instruction 25 moves the darkness below the sorted list.
				rcDarkness.Unregister();
				Program.game.xRenderMaster.RegisterBelowSorted(rcDarkness);
			}
			else if (byInstructionID == 28)
			{
				// Instruction 28 sets up the Terrorweed fight: camera pinned at FirstBattlesOffset
				// + (320, 180), elevator travel state 2 at speed 2, summons cancelled, text and
				// darkness cleared, mirror parked at (-100, 1000). No extensions are made here.
				CAS.Camera.OverrideViewPort(FirstBattlesOffset + new Vector2(320, 180), -1);

				iElevatorTravelState = 2;
				fElevatorFakeVelocity = 40 * 0.05f;

                CancelSummonEffects();
                
                

				iCenterMessageTextState = 0;
				rcDarkness.fAlpha = 0f;
				fDarknessAlpha = 0f;

				xMirror.xTransform.SetBoth(new Vector2(-100, 1000));


				// The Terrorweed restarts animation 6 and is placed at FirstBattlesOffset + (324,
				// 167), 4 right of (320, 167), before ChangeSeasonToMirror runs.
				xTerrorWeed.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.RestartIfPlaying);
				xTerrorWeed.xTransform.SetBoth(FirstBattlesOffset + new Vector2(4, 0) + new Vector2(320, 167));

				ChangeSeasonToMirror();
			}
			else if (byInstructionID == 29)
			{
                // Instruction 29 starts the Terrorweed fight; the old static colliders are cleared
                // before the same Shadow Slime layout file is loaded again.
                Program.game.xCollisionMaster.lxStaticColliders.Clear();

                //Register static collider.
                List<Collider> lcol_Layout = new List<Collider>();
                LevelLoading.Loader.LoadCollidersFromFile(@"Bkg/Zone019_Endgame/Tower/tower_shadowslime.col", lcol_Layout, FirstBattlesOffset);


                for (int i = 0; i < lcol_Layout.Count; i++)
                {
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(lcol_Layout[i]);
                }

				
				(xTerrorWeed.xBehaviour as Behaviours.TerrorweedAI).bMirrorVersion = true;
				// The behaviour is switched to its mirror version and turned on, and HP is
				// refilled to iMaxHP.
				xTerrorWeed.xBehaviour.bActive = true;
				xTerrorWeed.xBaseStats.iHP = xTerrorWeed.xBaseStats.iMaxHP;
				// The name is not shown on hit; a mini-boss HP bar (211 as its third argument)
				// shows the library name "Terrorweed_Name" instead, marked as translated only when
				// a translation exists, and is registered as GUI.
				xTerrorWeed.bDisplayNameOnHit = false;
                MiniBossHPRenderComponent wGUIRenderComponent = new MiniBossHPRenderComponent(xTerrorWeed, Program.GetTheGame().xLevelMaster.contRegionContent, 211);
                string sNameDisplayOverride = CAS.GetLibraryText("Enemies", "Terrorweed_Name");
                if (CAS.TranslationExists("Enemies", "Terrorweed_Name")) { wGUIRenderComponent.bNameOverrideTranslated = true; }
                wGUIRenderComponent.sNameOverride = sNameDisplayOverride;
                
                Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(wGUIRenderComponent); //Register to draw GUI things.


                // Same shadow map file and place as instruction 19.
                RenderComponent wRC_ShadowMap = Program.game._LoadObject_LoadArbitraryStatic(@"Bkg/Zone019_Endgame/Tower/ShadowSlime_ShadowMap", FirstBattlesOffset + new Vector2(119, 97)).xRenderComponent;
                Program.game.xRenderMaster.UnregisterRenderComponenent(wRC_ShadowMap);
                Program.game.xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(792, 2000, new RenderComponent[] { wRC_ShadowMap });
			}
			else if (byInstructionID == 30)
			{
				// Instruction 30 ends the Terrorweed fight: cutscene state 30, summon list
				// emptied, and each DamagingCrateArchetype in the dynamic environment destroyed.
				iCutsceneState = 30;
				iCutsceneCounter = 0;

                lxCurrentMirrorSummonWatchers.Clear();
				foreach (DamagingCrateArchetype wWeed in Program.game.xEntityMaster.dixDynamicEnvironment.Values.OfType<DamagingCrateArchetype>())
				{
					wWeed.Destroy();
				}
			}
			else if (byInstructionID == 35)
			{
				// Instruction 35 summons the two Phasemen with two watchers from the same mirror
				// point, aimed at FirstBattlesOffset + (159, 135) and + (441, 135).
				Texture2D texShadowMap = CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Phaseman/MirrorSpawn/Down");


				AnimatedRenderComponent wTempRenderComponent = new AnimatedRenderComponent(new EntityShell());
				wTempRenderComponent.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Phaseman/MirrorSpawn/MirrorLoop"),
														 new Vector2(0, 0), 4, 19, 38, 57, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { });

				MirrorSummonEffectControlWatcher wCanBeController = (MirrorSummonEffectControlWatcher)(Program.game._EntityMaster_AddWatcher(
					new MirrorSummonEffectControlWatcher(xMirror.xTransform.v2Pos + new Vector2(0f, -13f), FirstBattlesOffset + new Vector2(159, 135), wTempRenderComponent, 1)));
                // Only the first watcher gets SpawnPhaseMen as its explode callback; the second
                // has none set here.
                wCanBeController.xSummonEffect.delRunOnExplode = SpawnPhaseMen;
				wCanBeController.xSummonEffect.fVirtualHeightOnMirrors = 50f;

				lxCurrentMirrorSummonWatchers.Add(wCanBeController);


				Texture2D texShadowMapFlipped = CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Phaseman/MirrorSpawn/DownFlipped");


				// The second summon uses a new component with the same loop mirrored horizontally;
				// SwitchAnimation with RestartIfPlaying makes animation 0 the active one after its
				// sprite effect was changed.
				wTempRenderComponent = new AnimatedRenderComponent(new EntityShell());
				wTempRenderComponent.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Phaseman/MirrorSpawn/MirrorLoop"),
														 new Vector2(0, 0), 4, 19, 38, 57, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { });
				wTempRenderComponent.dixAnimations[0].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
				wTempRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
				wCanBeController =  (MirrorSummonEffectControlWatcher)(Program.game._EntityMaster_AddWatcher(
					new MirrorSummonEffectControlWatcher(xMirror.xTransform.v2Pos + new Vector2(0f, -13f), FirstBattlesOffset + new Vector2(441, 135), wTempRenderComponent, 1)));

				wCanBeController.xSummonEffect.fVirtualHeightOnMirrors = 50f;

				lxCurrentMirrorSummonWatchers.Add(wCanBeController);

			}
			else if (byInstructionID == 38)
			{
				// Instruction 38 sets up the Phasemen fight: summons cancelled, camera at
				// FirstBattlesOffset + (320, 230), elevator travel state 2 at speed 2, text and
				// darkness cleared, mirror parked.
				CancelSummonEffects();

				CAS.Camera.OverrideViewPort(FirstBattlesOffset + new Vector2(320, 230), -1);

				iElevatorTravelState = 2;
				fElevatorFakeVelocity = 40 * 0.05f;


				iCenterMessageTextState = 0;
				rcDarkness.fAlpha = 0f;
				fDarknessAlpha = 0f;

				xMirror.xTransform.SetBoth(new Vector2(-100, 1000));



				
				// The Phasemen floor uses extension IDs 8 to 13. Any extension with another ID is
				// unregistered and removed, and the i-- after RemoveAt keeps the loop from
				// skipping the element that moves into slot i.
				List<byte> lby_ElevatorThingsToCreate = new List<byte>() { 8, 9, 10, 11, 12, 13 };
				
				

				for (int i = 0; i < lxElevatorExtentions.Count; i++)
				{
					if (!lby_ElevatorThingsToCreate.Contains(lxElevatorExtentions[i].byID))
					{
						lxElevatorExtentions[i].rc.Unregister();
						lxElevatorExtentions.RemoveAt(i--);
					}
				}

				// IDs still present are struck off, and only the missing ones are made through
				// instruction 100, placed directly.
				foreach (ElevatorExtention wEE in lxElevatorExtentions)
				{
					lby_ElevatorThingsToCreate.Remove(wEE.byID);
				}
				foreach (byte byInstruction in lby_ElevatorThingsToCreate)
				{
					OnInstruction(100, byInstruction, -1f); //It's from the boss part.
				}

				// The Phasemen stand at FirstBattlesOffset + (178, 186) and + (460, 186), mirror
				// images about x = 319.
				xPhaseManA.xTransform.SetBoth(FirstBattlesOffset + new Vector2(178, 186));
				xPhaseManB.xTransform.SetBoth(FirstBattlesOffset + new Vector2(460, 186));
			}
			else if (byInstructionID == 39) //Also used for going back in cutscene,
			{
				

				// Instruction 39 starts the Phasemen fight and, per its note, also runs when going
				// back in the cutscene; clearing lxStaticColliders first means running it twice
				// does not stack two layouts.
				Program.game.xCollisionMaster.lxStaticColliders.Clear();

				//Register static collider.
				List<Collider> lcol_Layout = new List<Collider>();
				LevelLoading.Loader.LoadCollidersFromFile(@"Bkg/Zone019_Endgame/Tower/tower_phasemen.col", lcol_Layout, FirstBattlesOffset);


				for (int i = 0; i < lcol_Layout.Count; i++)
				{
					Program.game.xCollisionMaster.RegisterStaticCollider_Outline(lcol_Layout[i]);
				}


				// The mirror is parked here as well as in 38.
				xMirror.xTransform.SetBoth(new Vector2(-100, 1000));
				// Both AIs are turned on and given CAS.FrameDelayOfWorstClient.
				xPhaseManA.xBehaviour.bActive = true;
				xPhaseManB.xBehaviour.bActive = true;


				(xPhaseManA.xBehaviour as Behaviours.PhasemanAI_MirrorVer).SetWorstClientDelay(CAS.FrameDelayOfWorstClient);
				(xPhaseManB.xBehaviour as Behaviours.PhasemanAI_MirrorVer).SetWorstClientDelay(CAS.FrameDelayOfWorstClient);



                // The Phasemen shadow map goes to the shadow layer as in instruction 19.
                RenderComponent wRC_ShadowMap = Program.game._LoadObject_LoadArbitraryStatic(@"Bkg/Zone019_Endgame/Tower/Phasemen_ShadowMap", FirstBattlesOffset + new Vector2(122, 150)).xRenderComponent;
                Program.game.xRenderMaster.UnregisterRenderComponenent(wRC_ShadowMap);
                Program.game.xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(792, 2000, new RenderComponent[] { wRC_ShadowMap });
			}
			else if (byInstructionID == 41)
			{
				// Instruction 41 ends the Phasemen fight: cutscene state 40, summon list emptied,
				// and the darkness re-registered at index 0 below the sorted list with alpha 0.
				iCutsceneState = 40;
				iCutsceneCounter = 0;

                lxCurrentMirrorSummonWatchers.Clear();


				rcDarkness.Unregister();
				Program.game.xRenderMaster.RegisterBelowSorted(rcDarkness, 0);
				rcDarkness.fAlpha = 0f;
			}
			else if (byInstructionID == 42)
			{
				// Instruction 42 starts cutscene state 50, removes the tracked layer-switch
				// triggers from the scene, marks the tracked jump-downs for destruction, and then
				// passes instruction 105 to xGundamBag.
				iCutsceneState = 50;
				iCutsceneCounter = 0;

				
				foreach (ColliderLayerSwitchTrigger wCLST in lxGundamColSwitchTriggers)
				{
					Program.game.xLevelMaster.lxSceneTriggers.Remove(wCLST);
				}
				foreach (JumpDown wJD in lxGundamJumpDowns)
				{
					wJD.bToBeDestroyed = true;
				}


				xGundamBag.OnInstruction(105);

			}
			else if (byInstructionID == 43)
			{
				// Instruction 43 parks the mirror at (-500, 0), clears text and darkness, and
				// places the three puzzle doors at once (top, right, left) instead of summoning
				// them as 111 does; it then runs 110 to fade the hub edge.
				xMirror.xTransform.SetBoth(new Vector2(-500, 0));

				iCenterMessageTextState = 0;
				rcDarkness.fAlpha = 0f;
				fDarknessAlpha = 0f;

				SpawnPuzzleDoor_Top();
				SpawnPuzzleDoor_Right();
				SpawnPuzzleDoor_Left();

				OnInstruction(110);


			}
			else if (byInstructionID == 44)
			{
				// Instruction 44 opens the puzzle hub: the ascend objective is checked, flags 823
				// and 836 are set (836 is removed again by 46), and the hub layout replaces the
				// old static colliders.
				CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_AscendTheTower);

				CAS.Flags.Add((FlagCodex.FlagID)823); //This is here instead of 93 so the blank floors will become transparent whenever you are on the leftmost floor, since we put a blank floor to the right of it so
									  //exploring the space between the left portion and the hub doesn't let you see the invisible stuff.
				CAS.Flags.Add((FlagCodex.FlagID)836);

				Program.game.xCollisionMaster.lxStaticColliders.Clear();

				//Register static collider.
				List<Collider> lcol_Layout = new List<Collider>();
				LevelLoading.Loader.LoadCollidersFromFile(@"Bkg/Zone019_Endgame/Tower/tower_puzzlehubA.col", lcol_Layout, FirstBattlesOffset);


				for (int i = 0; i < lcol_Layout.Count; i++)
				{
					Program.game.xCollisionMaster.RegisterStaticCollider_Outline(lcol_Layout[i]);
				}





				// Two pillar sprites are placed at the hub's position + (296, 540) and + (494,
				// 540), both with offset (4, 14), in the sorted list, and are tracked in
				// lrcBackgroundParts.
				StaticRenderComponent_Blurrable wLeftElevartorPillar = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/PuzzleHubBkg_ElevatorPillars"),
					new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(296, 540)));
				wLeftElevartorPillar.v2Offset = new Vector2(4, 14);
				lrcBackgroundParts.Add(wLeftElevartorPillar);
				Program.game.xRenderMaster.RegisterSortedRenderComponent(wLeftElevartorPillar);


				wLeftElevartorPillar = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/PuzzleHubBkg_ElevatorPillars"),
					new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(494, 540)));
				wLeftElevartorPillar.v2Offset = new Vector2(4, 14);
				lrcBackgroundParts.Add(wLeftElevartorPillar);
				Program.game.xRenderMaster.RegisterSortedRenderComponent(wLeftElevartorPillar);

				// Two staircase triggers are added, one from hub + (274, 516) running 34 down and
				// one from hub + (499, 507) running 33 down; the last two arguments are 0, 10 on
				// the first and 10, 0 on the second. Instruction 55 removes every
				// StairCaseTrigger.
				StairCaseTrigger wSCT = new StairCaseTrigger(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(274, 516), rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(274, 516 + 34), 17, 0, 10);
				Program.game.xLevelMaster.lxSceneTriggers.Add(wSCT);
				wSCT = new StairCaseTrigger(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(499, 507), rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(499, 507 + 33), 17, 10, 0);
				Program.game.xLevelMaster.lxSceneTriggers.Add(wSCT);

				
			}
			else if (byInstructionID == 45)
			{
				// Instruction 45 dresses the hub: the intro fade is dropped if present, and three
				// darkness patches go into the background at hub + (273, 665) and (506, 665), both
				// from the left texture, and (313, 673) from the middle texture.
				if (rcPuzzleIntroFade != null) { rcPuzzleIntroFade.Unregister(); }

				StaticRenderComponent_Blurrable wHoleDarkness = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/LeftHoleDarkness"),
					new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(273, 665)));
				wHoleDarkness.v2Offset = Vector2.Zero;

				Program.game.xRenderMaster.RegisterBackground(wHoleDarkness);
				lrcBackgroundParts.Add(wHoleDarkness);



				wHoleDarkness = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/LeftHoleDarkness"),
					new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(506, 665)));
				wHoleDarkness.v2Offset = Vector2.Zero;

				Program.game.xRenderMaster.RegisterBackground(wHoleDarkness);
				lrcBackgroundParts.Add(wHoleDarkness);



				wHoleDarkness = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/MidHoleDarkness"),
					new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(313, 673)));
				wHoleDarkness.v2Offset = Vector2.Zero;

				Program.game.xRenderMaster.RegisterBackground(wHoleDarkness);
				lrcBackgroundParts.Add(wHoleDarkness);






				// The tower base picture shares the hub's transform and offset and is moved ahead
				// of rcPuzzleHubBkg in lxBackground; a rectangle in colour (33, 35, 30), 155 by
				// 51, is laid at hub + (319, 786).
				StaticRenderComponent wArchway = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/TowerBaseBkg"), rcPuzzleHubBkg.xTransform);
				wArchway.v2Offset = rcPuzzleHubBkg.v2Offset;
				Program.game.xRenderMaster.RegisterBackground(wArchway);
				Program.game.xRenderMaster.MoveBeforeOther(Program.game.xRenderMaster.lxBackground, wArchway, rcPuzzleHubBkg);


				

				RectangleRenderComponent wRC = new RectangleRenderComponent(new Rectangle((int)rcPuzzleHubBkg.xTransform.v2Pos.X + 319, (int)rcPuzzleHubBkg.xTransform.v2Pos.Y + 786, 155, 51), new Color(33, 35, 30));
				Program.game.xRenderMaster.RegisterBackground(wRC);




				// The mirror goes to the sorted list and the darkness below it, each unregistered
				// first; a second rectangle in the same colour covers absolute (108, 1862), 1000
				// by 300.
				xMirror.xRenderComponent.Unregister();
				Program.game.xRenderMaster.RegisterSortedRenderComponent(xMirror.xRenderComponent);

				rcDarkness.Unregister();
				Program.game.xRenderMaster.RegisterBelowSorted(rcDarkness);

				RectangleRenderComponent wRC2 = new RectangleRenderComponent(new Rectangle(108, 1862, 1000, 300), new Color(33, 35, 30));
				Program.game.xRenderMaster.RegisterBackground(wRC2);


				enCurrentFight = EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry; //We do this here to prevent the screen scrunching and its other effects from triggering when you touch the quadruple torch.

				// Text and darkness are cleared and the mirror parked, as in the fight setups.
				iCenterMessageTextState = 0;
				rcDarkness.fAlpha = 0f;
				fDarknessAlpha = 0f;

				xMirror.xTransform.SetBoth(new Vector2(-100, 1000));
			}
			else if (byInstructionID == 46)
			{
				// Instruction 46 adds the ground trigger for flag 812 over FirstBattlesOffset +
				// (227, 151), 192 by 88, with the same settings as instruction 5's trigger.
				GroundFlagTrigger wGFT = new GroundFlagTrigger((FlagCodex.FlagID)812, new BoxCollider((int)FirstBattlesOffset.X + 227, (int)FirstBattlesOffset.Y + 151, 192, 88), new List<Collider>(), false);
				wGFT.bCheckVsPlayers = true;
				wGFT.bGatherFriends = true;
				wGFT.bHideGatherPopup = false;
				wGFT.bRunOnClients = true;
				wGFT.bDisregardFlagOnClients = true;
				wGFT.bDisableOnTrigger = true;
				Program.game.xLevelMaster.lxSceneTriggers.Add(wGFT);




				CAS.Flags.Remove((FlagCodex.FlagID)836); //So blank areas are no longer considered.
			}
			else if (byInstructionID == 47)
			{
				// Instruction 47 leaves the puzzle floor: its torches are destroyed, cutscene
				// state 60 starts, and the elevator travels (state 2) at a fake velocity of 20,
				// ten times the 2 the fight setups use.
				foreach (SortedAnimated wStuff in lxSortedsToDestroyOnPuzzleFloorLeave)
				{
					wStuff.bToBeDestroyed = true;
				}


				iCutsceneState = 60;
				iCutsceneCounter = 0;

				fElevatorFakeVelocity = 20f;
				iElevatorTravelState = 2;

				// The hub overlay leaves rendering, the downward gradient is re-registered in the
				// background fully transparent, and each component listed for removal after the
				// puzzle floor fades out through a watcher (2, 2) rather than disappearing at
				// once.
				rcPuzzleHubBkg_Overlay.Unregister();
				rcGradientDown.fAlpha = 0f;
				rcGradientDown.Unregister();
				Program.game.xRenderMaster.RegisterBackground(rcGradientDown);


				foreach (RenderComponent wRC in lrcToUnregisterAfterPuzzleLeave)
				{
					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(wRC, 2, 2));
				}
			}
			else if (byInstructionID == 48)
			{
				
				float fOffsetX = 10;
				float fOffsetY = -20;
				ArbitraryChatBubble wBubble = null;
				if (afParams[0] == 0)
				{
					wBubble = new ArbitraryChatBubble(new Vector2(fOffsetX, fOffsetY), "FinalTower_Memorir_DoneWithRhymes", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular);
				}
				else if (afParams[0] == 1)
				{
					wBubble = new ArbitraryChatBubble(new Vector2(fOffsetX, fOffsetY), "FinalTower_Memorir_FirstSummon01", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular);
				}
				else if (afParams[0] == 2)
				{
					wBubble = new ArbitraryChatBubble(new Vector2(fOffsetX, fOffsetY), "FinalTower_Memorir_FirstSummon02", false, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular);
				}
				else if (afParams[0] == 3)
				{
					wBubble = new ArbitraryChatBubble(new Vector2(fOffsetX, fOffsetY), "FinalTower_Memorir_FirstSummon03", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular);
				}
				else if (afParams[0] == 4)
				{
					wBubble = new ArbitraryChatBubble(new Vector2(fOffsetX, fOffsetY), "FinalTower_Memorir_FirstSummon04", false, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular);
				}
				else if (afParams[0] == 5)
				{
					wBubble = new ArbitraryChatBubble(new Vector2(fOffsetX, fOffsetY), "FinalTower_Memorir_FirstSummon05", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular);
				}
				else if (afParams[0] == 6)
				{
					wBubble = new ArbitraryChatBubble(new Vector2(fOffsetX, fOffsetY), "FinalTower_Memorir_SecondSummon01", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular);
				}
				else if (afParams[0] == 7)
				{
					wBubble = new ArbitraryChatBubble(new Vector2(fOffsetX, fOffsetY), "FinalTower_Memorir_SecondSummon02", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular);
				}
				else if (afParams[0] == 8)
				{
					wBubble = new ArbitraryChatBubble(new Vector2(fOffsetX, fOffsetY), "FinalTower_Memorir_SecondSummon03", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular);
				}
				else if (afParams[0] == 9)
				{
					wBubble = new ArbitraryChatBubble(new Vector2(fOffsetX, fOffsetY), "FinalTower_Memorir_SecondSummon04", true, 120, -1, false, true, ChatbubbleRendercomponent.ChatTileSet.Regular);
				}

					


				wBubble.xAttachToThis = this.xMirror.xTransform;
				Program.game._EntityMaster_AddWatcher(wBubble);
			}
			else if (byInstructionID == 49)
			{
				// Instruction 49 fades the hydras memory picture from its current alpha down to 0,
				// with 40 as the first argument.
				Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xMemoryRC_Hydras, 40, xMemoryRC_Hydras.fAlpha, 0));
			}
			else if (byInstructionID == 50)
			{
				// Instruction 50 starts cutscene state 62 and lays out twelve spear blocks for the
				// seasons fight.
				iCutsceneState = 62;
				iCutsceneCounter = 0;

				//first, where? up, below, on the left, right side of middle, left side of middle, below, right, below
				List<Vector2> lv2Position = new List<Vector2>() { new Vector2(63, 109), new Vector2(63, 213), new Vector2(166, 213),
																new Vector2(166, 251), new Vector2(225, 251), new Vector2(225, 266), 
																new Vector2(421, 266), new Vector2(421, 251), new Vector2(480, 251),
																new Vector2(480, 213), new Vector2(583, 213), new Vector2(583, 109)};

				for (int i = 0; i < lv2Position.Count; i++)
				{
					// Each spear gets its own dictionary with one looping animation on the spear
					// block sheet.
					Dictionary<ushort, Animation> dSpearAnim = new Dictionary<ushort, Animation>();
					dSpearAnim[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SpearBlock"), new Vector2(4, 24), 4, 1, 7, 35, 0, 0, 11, Animation.LoopSettings.Looping,
						Animation.CancelOptions.IgnoreIfPlaying, true, true);

					// Each spear starts 300 further from the middle point (320, 112) than its
					// listed spot. For (63, 109) the difference (-257, -3) normalizes to about
					// (-0.9999, -0.0117), so the spear starts near FirstBattlesOffset + (-237,
					// 105.5).
					Vector2 v2MiddleSpearPoint = new Vector2(320, 112);
					Vector2 v2Pos = FirstBattlesOffset + lv2Position[i] + Utility.Normalize(lv2Position[i] - v2MiddleSpearPoint) * 300; //away from middle.
					SortedAnimated wSpear = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, 0, dSpearAnim));
					// The spear is fully opaque, kept past its animation's end, and stored in
					// lxLaserSpearsForSeasons; instruction 54 checks that list so it does not make
					// a second set.
					wSpear.xRenderComponent.fAlpha = 1f;
					wSpear.bDestroyAtEnd = false;
					lxLaserSpearsForSeasons.Add(wSpear);
				}
			}
			else if (byInstructionID == 53)
			{
				return;
			}
			else if (byInstructionID == 54)
			{
				// Instruction 54 sets up the seasons fight: the ripple loop is stopped when it
				// exists, the camera is pinned at FirstBattlesOffset + (320, 130), and the
				// elevator travels at speed 2.
				if (cueMirrorRippleLoop != null)
				{
					cueMirrorRippleLoop.Stop();
				}
				CAS.Camera.OverrideViewPort(FirstBattlesOffset + new Vector2(320, 130), -1);

				iElevatorTravelState = 2;
				fElevatorFakeVelocity = 40 * 0.05f;

				xElevator.xTransform.v2Pos.Y = 1425; //The offsets are still in effect.

				// Scrolling components move 300 down through their render offset and background
				// parts through their position, so both shift by the same 300.
				foreach (RenderComponent RC in lrcAlsoScrollWithBackground)
				{
					RC.v2OffsetRenderPos.Y += 300;
				}
				foreach (RenderComponent RC in lrcBackgroundParts)
				{
					RC.xTransform.v2Pos.Y += 300;
				}


				// The hub pictures, the components left from the puzzle floor, its torches and the
				// memory pictures are all removed from rendering or marked for destruction; null
				// checks guard the two hub pictures.
				if (rcPuzzleHubBkg != null) rcPuzzleHubBkg.Unregister();
				if (rcPuzzleHubBkg_Overlay != null) rcPuzzleHubBkg_Overlay.Unregister();
				foreach (RenderComponent RC in lrcToUnregisterAfterPuzzleLeave)
				{
					RC.Unregister();
				}
				foreach (SortedAnimated RC in lxSortedsToDestroyOnPuzzleFloorLeave)
				{
					RC.bToBeDestroyed = true;
				}
				foreach (RenderComponent RC in lxActiveMemories)
				{
					RC.Unregister();
				}


				// The back wall design is laid twice from PuzzleFloorOffset.Y: the second copy
				// starts 160 before the first ends, so with a 500-high texture it starts 340 below
				// the first.
				Texture2D texBGPart = CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/BackWallDesign");
				StaticRenderComponent_Blurrable wArchway = new StaticRenderComponent_Blurrable(texBGPart,
					new TransformComponent(new Vector2(0, PuzzleFloorOffset.Y + 0)));
				wArchway.v2Offset = Vector2.Zero;
				lrcBackgroundParts.Add(wArchway);
				Program.game.xRenderMaster.RegisterBackground(wArchway);

				wArchway = new StaticRenderComponent_Blurrable(texBGPart,
										new TransformComponent(new Vector2(0f, PuzzleFloorOffset.Y + texBGPart.Height - 160)));
				wArchway.v2Offset = Vector2.Zero;
				lrcBackgroundParts.Add(wArchway);
				Program.game.xRenderMaster.RegisterBackground(wArchway);


				// The gradient is re-registered in the background, text and darkness cleared, and
				// the mirror parked.
				rcGradientDown.Unregister();
				Program.game.xRenderMaster.RegisterBackground(rcGradientDown);

				iCenterMessageTextState = 0;
				rcDarkness.fAlpha = 0f;
				fDarknessAlpha = 0f;

				xMirror.xTransform.SetBoth(new Vector2(-100, 1000));

				// The seasons floor uses extension IDs 20 to 26; only those not yet present are
				// made, placed directly. Pieces 20 and 21 also carry the hydra orbs, as set up in
				// instruction 100.
				List<byte> lby_ElevatorThingsToCreate = new List<byte>() { 20, 21, 22, 23, 24, 25, 26 };



				foreach (ElevatorExtention wEE in lxElevatorExtentions)
				{
					lby_ElevatorThingsToCreate.Remove(wEE.byID);
				}
				foreach (byte byInstruction in lby_ElevatorThingsToCreate)
				{
					OnInstruction(100, byInstruction, -1f); //It's from the boss part.
				}



				// The elevator ends at FirstBattlesOffset.Y + 150, as in instruction 68.
				xElevator.xTransform.v2Pos.Y = FirstBattlesOffset.Y + 150;

				if (rcPuzzleHubBkg_Overlay != null) rcPuzzleHubBkg_Overlay.Unregister();
				if (rcPuzzleHubBkg != null) rcPuzzleHubBkg.Unregister();










				// Spears are made only while lxLaserSpearsForSeasons is empty, so running 50 and
				// then 54 leaves one set; the layout and the 300 push match instruction 50, and
				// cutscene state 62 is set only in this case.
				if (lxLaserSpearsForSeasons.Count == 0)
				{
					iCutsceneState = 62;
					iCutsceneCounter = 0;

					//first, where? up, below, on the left, right side of middle, left side of middle, below, right, below
					List<Vector2> lv2Position = new List<Vector2>() { new Vector2(63, 109), new Vector2(63, 213), new Vector2(166, 213),
																	new Vector2(166, 251), new Vector2(225, 251), new Vector2(225, 266), 
																	new Vector2(421, 266), new Vector2(421, 251), new Vector2(480, 251),
																	new Vector2(480, 213), new Vector2(583, 213), new Vector2(583, 109)};

					for (int i = 0; i < lv2Position.Count; i++)
					{
						Dictionary<ushort, Animation> dSpearAnim = new Dictionary<ushort, Animation>();
						dSpearAnim[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SpearBlock"), new Vector2(4, 24), 4, 1, 7, 35, 0, 0, 11, Animation.LoopSettings.Looping,
							Animation.CancelOptions.IgnoreIfPlaying, true, true);

						Vector2 v2MiddleSpearPoint = new Vector2(320, 112);
						Vector2 v2Pos = FirstBattlesOffset + lv2Position[i] + Utility.Normalize(lv2Position[i] - v2MiddleSpearPoint) * 300; //away from middle.
						SortedAnimated wSpear = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, 0, dSpearAnim));
						wSpear.xRenderComponent.fAlpha = 1f;
						wSpear.bDestroyAtEnd = false;
						lxLaserSpearsForSeasons.Add(wSpear);
					}
				}
			}
			else if (byInstructionID == 55)
			{
				// Instruction 55 starts the seasons fight. Every StairCaseTrigger is removed, and
				// the i-- after RemoveAt keeps the trigger that moves into slot i from being
				// skipped.
				for (int i = 0; i < Program.game.xLevelMaster.lxSceneTriggers.Count; i++)
				{
					if (Program.game.xLevelMaster.lxSceneTriggers[i] is StairCaseTrigger)
					{
						Program.game.xLevelMaster.lxSceneTriggers.RemoveAt(i--);
					}
				}







				// The hydras layout replaces the old static colliders.
				Program.game.xCollisionMaster.lxStaticColliders.Clear();

				//Register static collider.
				List<Collider> lcol_Layout = new List<Collider>();
				LevelLoading.Loader.LoadCollidersFromFile(@"Bkg/Zone019_Endgame/Tower/tower_hydras.col", lcol_Layout, FirstBattlesOffset);


				for (int i = 0; i < lcol_Layout.Count; i++)
				{
					Program.game.xCollisionMaster.RegisterStaticCollider_Outline(lcol_Layout[i]);
				}

				//1st left, 2nd bot, 3rd mid bot, 4th mid right, 5th right
				BoxCollider wBC = new BoxCollider(new Rectangle((int)FirstBattlesOffset.X + 3, (int)FirstBattlesOffset.Y + 56, 62, 199));
				// Seven boxes, each put on the layer mask CreateIntMask(5) returns, are registered
				// as plain static colliders.
				wBC.ibitLayers = Utility.CreateIntMask(5);
				Program.game.xCollisionMaster.RegisterStaticCollider(wBC);
				wBC = new BoxCollider(new Rectangle((int)FirstBattlesOffset.X + 21, (int)FirstBattlesOffset.Y + 210, 149, 105));
				wBC.ibitLayers = Utility.CreateIntMask(5);
				Program.game.xCollisionMaster.RegisterStaticCollider(wBC);
				wBC = new BoxCollider(new Rectangle((int)FirstBattlesOffset.X + 125, (int)FirstBattlesOffset.Y + 252, 100, 85));
				wBC.ibitLayers = Utility.CreateIntMask(5);
				Program.game.xCollisionMaster.RegisterStaticCollider(wBC);
				wBC = new BoxCollider(new Rectangle((int)FirstBattlesOffset.X + 193, (int)FirstBattlesOffset.Y + 263, 269, 88));
				wBC.ibitLayers = Utility.CreateIntMask(5);
				Program.game.xCollisionMaster.RegisterStaticCollider(wBC);
				wBC = new BoxCollider(new Rectangle((int)FirstBattlesOffset.X + 418, (int)FirstBattlesOffset.Y + 246, 128, 76));
				wBC.ibitLayers = Utility.CreateIntMask(5);
				Program.game.xCollisionMaster.RegisterStaticCollider(wBC);
				wBC = new BoxCollider(new Rectangle((int)FirstBattlesOffset.X + 480, (int)FirstBattlesOffset.Y + 210, 152, 95));
				wBC.ibitLayers = Utility.CreateIntMask(5);
				Program.game.xCollisionMaster.RegisterStaticCollider(wBC);
				wBC = new BoxCollider(new Rectangle((int)FirstBattlesOffset.X + 583, (int)FirstBattlesOffset.Y + 87, 57, 203));
				wBC.ibitLayers = Utility.CreateIntMask(5);
				Program.game.xCollisionMaster.RegisterStaticCollider(wBC);




				// Each orb gets a fresh transform at its position plus its render offset, and the
				// offset drops to zero, so it stays where it was drawn but stops following the
				// extension transform instruction 100 gave it; its movement and first hitbox
				// colliders mount on the new transform. An orb at (500, 200) with offset (99, 21)
				// ends at (599, 221) with no offset.
				xHydraBag.xLeftOrb.xTransform = xHydraBag.xLeftOrb.xRenderComponent.xTransform = new TransformComponent(xHydraBag.xLeftOrb.xTransform.v2Pos + xHydraBag.xLeftOrb.xRenderComponent.v2OffsetRenderPos);
				xHydraBag.xLeftOrb.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
				xHydraBag.xLeftOrb.xCollisionComponent.xMovementCollider.xMountTransform = xHydraBag.xLeftOrb.xTransform;

				xHydraBag.xLeftOrb.xCollisionComponent.lxHitboxColliders[0].xMountTransform = xHydraBag.xLeftOrb.xTransform;
				Program.game.xCollisionMaster.RegisterStaticCollider(xHydraBag.xLeftOrb.xCollisionComponent.xMovementCollider);

				xHydraBag.xRightOrb.xTransform = xHydraBag.xRightOrb.xRenderComponent.xTransform = new TransformComponent(xHydraBag.xRightOrb.xTransform.v2Pos + xHydraBag.xRightOrb.xRenderComponent.v2OffsetRenderPos);
				xHydraBag.xRightOrb.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
				xHydraBag.xRightOrb.xCollisionComponent.xMovementCollider.xMountTransform = xHydraBag.xRightOrb.xTransform;
				xHydraBag.xRightOrb.xCollisionComponent.lxHitboxColliders[0].xMountTransform = xHydraBag.xRightOrb.xTransform;
				Program.game.xCollisionMaster.RegisterStaticCollider(xHydraBag.xRightOrb.xCollisionComponent.xMovementCollider);



                // The seasons shadow map goes to the shadow layer as in instruction 19.
                RenderComponent wRC_ShadowMap = Program.game._LoadObject_LoadArbitraryStatic(@"Bkg/Zone019_Endgame/Tower/Seasons_ShadowMap", FirstBattlesOffset + new Vector2(65, 103)).xRenderComponent;
                Program.game.xRenderMaster.UnregisterRenderComponenent(wRC_ShadowMap);
                Program.game.xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(792, 2000, new RenderComponent[] { wRC_ShadowMap });
			}
			else if (byInstructionID == 56)
			{
				//here for async loading.
				SeasonChangeBagman wBag = Program.game._EntityMaster_GetBagmanOfType<SeasonChangeBagman>();
				wBag.ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Summer, FirstBattlesOffset + new Vector2(324, 206), false);

				SeasonHydraBagman wHydraBag = Program.game._EntityMaster_GetBagmanOfType<SeasonHydraBagman>();
				wHydraBag.OnInstruction(0);
				wHydraBag.OnInstruction(22);
				wHydraBag.OnInstruction(28);

			}
			else if (byInstructionID == 57)
			{
				// Instruction 57 ends the seasons fight and names the flower fight next, so 99
				// would now run 69; the game-over tips are set for it.
				enCurrentFight = EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge;

				Program.game.xStateMaster.xGameOverControl.SetPreferredTips();
				
				

				//Destroy orbs.
				if (xHydraBag != null)
				{
					// The null check lets this branch run without a hydra bag; with one, its state
					// goes to -10.
					xHydraBag.iState = -10;
				}
				//Start cutscene.
				iCutsceneState = 64;
				iCutsceneCounter = 0;

				iHydraBoundariesState = 2; //close bounds immediately.
				iHydraBoundariesCounter = 0;

				//Remove remaining crates and spell effecst
				foreach (DamagingCrateArchetype wDCA in Program.game.xEntityMaster.dixDynamicEnvironment.Values.OfType<DamagingCrateArchetype>())
				{
					// Leftover crates are destroyed and thorn spores marked for destruction.
					wDCA.Destroy();
				}
				foreach (_EnemySpells_ThornSpore wSpore in Program.game.xEntityMaster.dixActiveSpellInstances.Values.OfType<_EnemySpells_ThornSpore>())
				{
					wSpore.bToBeDestroyed = true;
				}
			}
			else if (byInstructionID == 60)
			{
				// Instruction 60 summons the flower, launched 14 above the mirror rather than 13
				// and aimed at FirstBattlesOffset + (298, 181), with SpawnPowerFlower as the
				// callback.
				Texture2D texShadowMap = CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Mt Bloom/Superflower/MirrorSpawn/Down");


				AnimatedRenderComponent wTempRenderComponent = new AnimatedRenderComponent(new EntityShell());
				wTempRenderComponent.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Mt Bloom/Superflower/MirrorSpawn/MirrorLoop"),
														 new Vector2(0, 0), 4, 19, 50, 52, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { });

				MirrorSummonEffectControlWatcher wCanBeController = (MirrorSummonEffectControlWatcher)(Program.game._EntityMaster_AddWatcher(
					new MirrorSummonEffectControlWatcher(xMirror.xTransform.v2Pos + new Vector2(0f, -14f), FirstBattlesOffset + new Vector2(298, 181), wTempRenderComponent, 1)));

                wCanBeController.xSummonEffect.delRunOnExplode = SpawnPowerFlower;
				wCanBeController.xSummonEffect.fVirtualHeightOnMirrors = 50f;

				lxCurrentMirrorSummonWatchers.Add(wCanBeController);
			}
			else if (byInstructionID == 61)
			{
				// Instruction 61 summons with SpawnTessen as the callback, aimed at
				// FirstBattlesOffset + (297, 72); this watcher is not kept in
				// lxCurrentMirrorSummonWatchers.
				Texture2D texShadowMap = CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Temple Guardian/MirrorSpawn/Down");


				AnimatedRenderComponent wTempRenderComponent = new AnimatedRenderComponent(new EntityShell());
				wTempRenderComponent.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Temple Guardian/MirrorSpawn/MirrorLoop"),
														 new Vector2(0, 0), 4, 19, 53, 64, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { });

				MirrorSummonEffectControlWatcher wCanBeController = (MirrorSummonEffectControlWatcher)(Program.game._EntityMaster_AddWatcher(
					new MirrorSummonEffectControlWatcher(xMirror.xTransform.v2Pos + new Vector2(0f, -13f), FirstBattlesOffset + new Vector2(297, 72), wTempRenderComponent, 1)));
				wCanBeController.xSummonEffect.delRunOnExplode = SpawnTessen;
				wCanBeController.xSummonEffect.fVirtualHeightOnMirrors = 50f;
			}
			else if (byInstructionID == 68)
			{
				// Instruction 68 sets up the flower fight with the same camera, travel and cleanup
				// as 38, using extension IDs 30 to 37 without removing other extensions.
				CancelSummonEffects();

				CAS.Camera.OverrideViewPort(FirstBattlesOffset + new Vector2(320, 230), -1);

				iElevatorTravelState = 2;
				fElevatorFakeVelocity = 40 * 0.05f;


				iCenterMessageTextState = 0;
				rcDarkness.fAlpha = 0f;
				fDarknessAlpha = 0f;

				xMirror.xTransform.SetBoth(new Vector2(-100, 1000));



				List<byte> lby_ElevatorThingsToCreate = new List<byte>() { 30, 31, 32, 33, 34, 35, 36, 37 };

				foreach (ElevatorExtention wEE in lxElevatorExtentions)
				{
					lby_ElevatorThingsToCreate.Remove(wEE.byID);
				}
				foreach (byte byInstruction in lby_ElevatorThingsToCreate)
				{
					OnInstruction(100, byInstruction, -1f); //It's from the boss part.
				}


				xElevator.xTransform.v2Pos.Y = FirstBattlesOffset.Y + 150;


				// The flower restarts animation 6, stands at FirstBattlesOffset + (324, 218) with
				// its combat colliders on, and takes no damage until the fight starts.
				xPowerFlower.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.RestartIfPlaying);
				xPowerFlower.xTransform.SetBoth(FirstBattlesOffset + new Vector2(324, 218));
				xPowerFlower.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                xPowerFlower.xBaseStats.bDamageIneffective = true; //Tip 88 checks for instakill. This stat is removed once the flower starts the mirror fight.
			}
			else if (byInstructionID == 69)
			{
				// Instruction 69 starts the flower fight: the hydra orbs are destroyed if a hydra
				// bag exists, cutscene state 70 starts, the summon list is emptied, and the Mt
				// Bloom layout replaces the old colliders.
				if (xHydraBag != null)
				{
					xHydraBag.xLeftOrb.bToBeDestroyed = true;
					xHydraBag.xRightOrb.bToBeDestroyed = true;
				}

				iCutsceneState = 70;
				iCutsceneCounter = 0;
                
                lxCurrentMirrorSummonWatchers.Clear();

                Program.game.xCollisionMaster.lxStaticColliders.Clear();

				//Register static collider.
				List<Collider> lcol_Layout = new List<Collider>();
				LevelLoading.Loader.LoadCollidersFromFile(@"Bkg/Zone019_Endgame/Tower/tower_mtbloom.col", lcol_Layout, FirstBattlesOffset);


				for (int i = 0; i < lcol_Layout.Count; i++)
				{
					Program.game.xCollisionMaster.RegisterStaticCollider_Outline(lcol_Layout[i]);
				}

                // The flower's behaviour and the exploding-flower spawner bagman are both turned
                // on.
                xPowerFlower.xBehaviour.bActive = true;

                //Engage summon phase.
                Program.game._EntityMaster_GetBagmanOfType<RogueSpawnExplodingFlowers>().bActive = true;

                // Three shadow maps (top, middle, bottom) are loaded, each unregistered from
                // normal drawing, and passed together to one ShadowLayerControl.
                List<RenderComponent> lrcSM = new List<RenderComponent>();

                RenderComponent wRC_ShadowMap = Program.game._LoadObject_LoadArbitraryStatic(@"Bkg/Zone019_Endgame/Tower/MtBloom_ShadowMapTop", FirstBattlesOffset + new Vector2(170, 100)).xRenderComponent;
                Program.game.xRenderMaster.UnregisterRenderComponenent(wRC_ShadowMap);
                lrcSM.Add(wRC_ShadowMap);


                wRC_ShadowMap = Program.game._LoadObject_LoadArbitraryStatic(@"Bkg/Zone019_Endgame/Tower/MtBloom_ShadowMapMid", FirstBattlesOffset + new Vector2(151, 150)).xRenderComponent;
                Program.game.xRenderMaster.UnregisterRenderComponenent(wRC_ShadowMap);
                lrcSM.Add(wRC_ShadowMap);


                wRC_ShadowMap = Program.game._LoadObject_LoadArbitraryStatic(@"Bkg/Zone019_Endgame/Tower/MtBloom_ShadowMapBot", FirstBattlesOffset + new Vector2(170, 263)).xRenderComponent;
                Program.game.xRenderMaster.UnregisterRenderComponenent(wRC_ShadowMap);
                lrcSM.Add(wRC_ShadowMap);

                Program.game.xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(792, 2000, lrcSM.ToArray());



			}
			else if (byInstructionID == 80)
			{
				// Instruction 80 starts cutscene state 91 and puts Dalbedex at the mirror's
				// position + (1, -17), at virtual height 100, playing animation 6000.
				iCutsceneState = 91;
				iCutsceneCounter = 0;

				xDalbedex.xTransform.v2Pos = xMirror.xTransform.v2Pos + new Vector2(1, -17);
				xDalbedex.xRenderComponent.fVirtualHeight = 100;
				xDalbedex.xRenderComponent.SwitchAnimation(6000);
			}
			else if (byInstructionID == 81)
			{
				iCutsceneState = 92;
				iCutsceneCounter = 0;

				// Instruction 81 starts state 92 and puts the thrown object 30 above Dalbedex at
				// virtual height 20.
				xDalbedexThrow.xTransform.v2Pos = xDalbedex.xTransform.v2Pos + new Vector2(0, -30);
				xDalbedexThrow.xRenderComponent.fVirtualHeight = 20;
			}
			else if (byInstructionID == 82)
			{
				// Instruction 82 shatters Dalbedex's render component with 25 sparkle effects, and
				// particles appear in a 16 by 15 box starting 8 left and 27 above Dalbedex. That
				// box is read before Dalbedex is moved away to (-500, 0), so the order of these
				// steps matters.
				MirrorEnemyDeathShatterEffect wEff = (MirrorEnemyDeathShatterEffect)Program.game._EntityMaster_AddWatcher(
					new MirrorEnemyDeathShatterEffect(xDalbedex.xRenderComponent, 2, 1f, 80));
				wEff.liEffectSpread = new List<int>() { 5, 0, 2, 4 };
				wEff.iAmountOfSparklyDeathEffects = 25;
				wEff.SetParticleAppearBounds(new Rectangle((int)xDalbedex.xTransform.v2Pos.X - 8, (int)xDalbedex.xTransform.v2Pos.Y - 27, 16, 15));

				xDalbedex.xTransform.SetBoth(new Vector2(-500, 0));
			}
			else if (byInstructionID == 83)
			{
				// Instruction 83 starts state 94 and moves the mirror below the sorted list.
				iCutsceneState = 94;
				iCutsceneCounter = 0;

				xMirror.xRenderComponent.Unregister();
				Program.game.xRenderMaster.RegisterBelowSorted(xMirror.xRenderComponent);
			}
			else if (byInstructionID == 90)
			{
				// Instruction 90 breaks one puzzle exit: afParams[0] 0 is the top exit, 1 the left
				// and 2 the right. Each case stores its shatter effect in xDoorShatterWatcher,
				// which instruction 91 cancels, unregisters the door picture and turns off that
				// exit's colliders.
				if (afParams[0] == 0)
				{
					MirrorEnemyDeathShatterEffect wEff = (MirrorEnemyDeathShatterEffect)Program.game._EntityMaster_AddWatcher(
						new MirrorEnemyDeathShatterEffect(rcPuzzleExit_Top, 2, 1f, 60));
					wEff.liEffectSpread = new List<int>() { 5, 0, 3, 5 };
					wEff.iAmountOfSparklyDeathEffects = 30;
					wEff.SetParticleAppearBounds(new Rectangle((int)(PuzzleFloorOffset.X + 345), (int)(PuzzleFloorOffset.Y + 239), 103, 103));
					xDoorShatterWatcher = wEff;

					rcPuzzleExit_Top.Unregister();

					foreach (Collider col in lcolTopPuzzleExit)
					{
						col.bIsActive = false;
					}

                    // The top exit gets the after-carpet picture at PuzzleFloorOffset + (348, 324)
                    // in the background.
                    Texture2D texBot_After = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/TopCarpet_After");


                    StaticRenderComponent_Blurrable wArchway = new StaticRenderComponent_Blurrable(texBot_After,
						new TransformComponent(PuzzleFloorOffset + new Vector2(348, 324)));
					wArchway.v2Offset = Vector2.Zero;
					Program.game.xRenderMaster.RegisterBackground(wArchway);
					lrcBackgroundParts.Add(wArchway);

					// Candles above PuzzleFloorOffset.Y + 416 fade out, with the candle itself
					// also passed to the fade watcher.
					foreach (SortedAnimated wTorch in lxCandlesForPuzzleExits)
					{
						if (wTorch.xTransform.v2Pos.Y < 416 + PuzzleFloorOffset.Y)
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(wTorch.xRenderComponent, 12, 60, wTorch));
					}
				}
				else if (afParams[0] == 1)
				{
					MirrorEnemyDeathShatterEffect wEff = (MirrorEnemyDeathShatterEffect)Program.game._EntityMaster_AddWatcher(
						new MirrorEnemyDeathShatterEffect(rcPuzzleExit_Left, 2, 1f, 60));
					wEff.liEffectSpread = new List<int>() { 5, 0, 3, 5 };
					wEff.iAmountOfSparklyDeathEffects = 30;
					xDoorShatterWatcher = wEff;
					wEff.SetParticleAppearBounds(new Rectangle((int)(PuzzleFloorOffset.X + 82), (int)(PuzzleFloorOffset.Y + 455), 34, 101));

					rcPuzzleExit_Left.Unregister();
					foreach (Collider col in lcolLeftPuzzleExit)
					{
						col.bIsActive = false;
					}

					// A rectangle 45 by 138 at PuzzleFloorOffset + (72, 447) is drawn below the
					// sorted list and listed for removal when the puzzle floor is left.
					RectangleRenderComponent wRC2 = new RectangleRenderComponent(new Rectangle((int)(PuzzleFloorOffset.X + 72), (int)(PuzzleFloorOffset.Y + 447), 45, 138), new Color(33, 35, 30));
					Program.game.xRenderMaster.RegisterBelowSorted(wRC2);
					lrcToUnregisterAfterPuzzleLeave.Add(wRC2);

					// Candles left of PuzzleFloorOffset.X + 470 fade.
					foreach (SortedAnimated wTorch in lxCandlesForPuzzleExits)
					{
						if (wTorch.xTransform.v2Pos.X < 470 + PuzzleFloorOffset.X)
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(wTorch.xRenderComponent, 12, 60, wTorch));
					}

				}
				else if (afParams[0] == 2)
				{
					MirrorEnemyDeathShatterEffect wEff = (MirrorEnemyDeathShatterEffect)Program.game._EntityMaster_AddWatcher(
						new MirrorEnemyDeathShatterEffect(rcPuzzleExit_Right, 2, 1f, 60));
					wEff.liEffectSpread = new List<int>() { 5, 0, 3, 5 };
					wEff.iAmountOfSparklyDeathEffects = 30;
					xDoorShatterWatcher = wEff;
					wEff.SetParticleAppearBounds(new Rectangle((int)(PuzzleFloorOffset.X + 676), (int)(PuzzleFloorOffset.Y + 453), 34, 101));

					rcPuzzleExit_Right.Unregister();
					foreach (Collider col in lcolRightPuzzleExit)
					{
						col.bIsActive = false;
					}

					// The right exit's rectangle is 67 by 130 at PuzzleFloorOffset + (675, 447).
					RectangleRenderComponent wRC2 = new RectangleRenderComponent(new Rectangle((int)(PuzzleFloorOffset.X + 675), (int)(PuzzleFloorOffset.Y + 447), 67, 130), new Color(33, 35, 30));
					Program.game.xRenderMaster.RegisterBelowSorted(wRC2);
					lrcToUnregisterAfterPuzzleLeave.Add(wRC2);

					// Candles right of PuzzleFloorOffset.X + 590 fade.
					foreach (SortedAnimated wTorch in lxCandlesForPuzzleExits)
					{
						if (wTorch.xTransform.v2Pos.X > 590 + PuzzleFloorOffset.X)
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(wTorch.xRenderComponent, 12, 60, wTorch));
					}
				}

			}
			else if (byInstructionID == 91)
			{
				// Instruction 91 lights a solved exit with two magenta torches: afParams[0] 0
				// gives PuzzleFloorOffset + (297, 498) and (297, 530), 1 gives (360, 452) and
				// (431, 452), and any other value (495, 498) and (495, 530).
				List<Vector2> lv2Pos = null;
				if (afParams[0] == 0)
				{
					lv2Pos = new List<Vector2>() { PuzzleFloorOffset + new Vector2(297, 498), PuzzleFloorOffset + new Vector2(297, 530) }; //in area.
					// Each case registers one plain static box placed relative to the hub picture;
					// this one's height is 3 + 20 + 118 - 3 = 138.
					BoxCollider box = new BoxCollider((int)rcPuzzleHubBkg.xTransform.v2Pos.X + 55, (int)rcPuzzleHubBkg.xTransform.v2Pos.Y + 451, 63, 3 + 20 + 118 - 3);
					Program.game.xCollisionMaster.RegisterStaticCollider(box);
				}
				else if (afParams[0] == 1)
				{
					lv2Pos = new List<Vector2>() { PuzzleFloorOffset + new Vector2(360, 452), PuzzleFloorOffset + new Vector2(431, 452) }; //in area.
                    BoxCollider box = new BoxCollider((int)rcPuzzleHubBkg.xTransform.v2Pos.X + 337, (int)rcPuzzleHubBkg.xTransform.v2Pos.Y + 282, 117, 43);
                    Program.game.xCollisionMaster.RegisterStaticCollider(box);
				}
				else
				{
					lv2Pos = new List<Vector2>() { PuzzleFloorOffset + new Vector2(495, 498), PuzzleFloorOffset + new Vector2(495, 530) }; //in area.
					BoxCollider box = new BoxCollider((int)rcPuzzleHubBkg.xTransform.v2Pos.X + 673, (int)rcPuzzleHubBkg.xTransform.v2Pos.Y + 465, 78, 140);
					Program.game.xCollisionMaster.RegisterStaticCollider(box);
				}

				// A running door shatter is cancelled before the torches appear.
				if (xDoorShatterWatcher != null) { xDoorShatterWatcher.Cancel(); }

				foreach (Vector2 v2Pos in lv2Pos)
				{
					Dictionary<ushort, Animation> dAnimations = new Dictionary<ushort, Animation>();



					// Same two animations as the orange torches of instruction 4, on the magenta
					// sheet.
					dAnimations[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/Torch/Magenta"), new Vector2(11, 13), 5, 10, 19, 17,
												   0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
							   new AnimInsEvent(AnimInsEvent.EventType.FrameNumber, 1f)) });


					dAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/Torch/Magenta"), new Vector2(11, 13), 5, 18, 19, 17,
														0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[] { new AnimationInstruction(
								new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
								new AnimInsEvent(AnimInsEvent.EventType.Delay, 11f)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
							   new AnimInsEvent(AnimInsEvent.EventType.FrameNumber, 1f))});

					// The torch stays past its animation's end, sits at virtual height 12, and is
					// tracked for removal with the puzzle floor.
					SortedAnimated wTorch = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, 0, dAnimations));
					wTorch.bDestroyAtEnd = false;
					wTorch.xRenderComponent.fVirtualHeight = 12;
					lxSortedsToDestroyOnPuzzleFloorLeave.Add(wTorch);
				}


			}
			else if (byInstructionID == 92)
			{
				// Instruction 92 starts cutscene state 95 with elevator travel state 12 and builds
				// the exit floor picture at FirstBattlesOffset.Y - 907; the overlay (offset (-274,
				// -454)) and edge (offset (-118, -571)) share its transform, so all three move
				// together.
				iCutsceneState = 95;
				iCutsceneCounter = 0;

				iElevatorTravelState = 12;


				rcExitFloorBkg = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/ExitFloorBkg"), new TransformComponent(new Vector2(0, FirstBattlesOffset.Y - 907)));
				rcExitFloorBkg.v2Offset = Vector2.Zero;
                rcExitFloorBkg_Overlay = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/ExitFloorBkg_Overlay"), rcExitFloorBkg.xTransform);
                rcExitFloorBkg_Overlay.v2Offset = new Vector2(-274, -454);


                rcExitFloorBkg_Edge = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/PuzzleHubBkg_Edge"), rcExitFloorBkg.xTransform);
				rcExitFloorBkg_Edge.v2Offset = new Vector2(-118, -571);

				// The floor goes below the sorted list, the overlay and edge above it, and the
				// elevator below it.
				Program.game.xRenderMaster.RegisterBelowSorted(rcExitFloorBkg);
                Program.game.xRenderMaster.RegisterAboveSorted(rcExitFloorBkg_Overlay);
                Program.game.xRenderMaster.RegisterAboveSorted(rcExitFloorBkg_Edge);


				xElevator.xRenderComponent.Unregister();
				Program.game.xRenderMaster.RegisterBelowSorted(xElevator.xRenderComponent);

			}
			else if (byInstructionID == 93)
			{
				// Instruction 93 marks the top as reached: the objective is checked, flags 837 and
				// 825 are set and the save point becomes the final tower; instruction 112 reads
				// flag 825.
				CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_ReachForgottenTowerTop);


				CAS.Flags.Add((FlagCodex.FlagID)837); //This one stays, to set the saving point. It occurs sooner due to the map update and this reached it at the wrong time.
				CAS.Flags.Add((FlagCodex.FlagID)825);
				Program.game.xGameSessionData.enSavePoint = SavePoint.SavePointID.FinalTower;


				// Static and outline colliders are both cleared, and the top floor layout is
				// loaded at the exit floor picture's position, so rcExitFloorBkg must already
				// exist from 92 or 94.
				Program.game.xCollisionMaster.lxStaticColliders.Clear();
				Program.game.xCollisionMaster.lxOutlineColliders.Clear();

				// The mirror and, when present, Dalbedex are marked for destruction.
				xMirror.bToBeDestroyed = true;
				if (xDalbedex != null)
				{
					xDalbedex.bToBeDestroyed = true;
				}

				Vector2 v2Offset = rcExitFloorBkg.xTransform.v2Pos;
				//Register static collider.
				List<Collider> lcol_Layout = new List<Collider>();
				LevelLoading.Loader.LoadCollidersFromFile(@"Bkg/Zone019_Endgame/Tower/tower_topfloor.col", lcol_Layout, v2Offset);


				for (int i = 0; i < lcol_Layout.Count; i++)
				{
					Program.game.xCollisionMaster.RegisterStaticCollider_Outline(lcol_Layout[i]);
				}

				// Every player's collision component switches on ColliderGroup.All.
				foreach (PlayerView PV in Program.game.dixPlayers.Values)
				{
					PV.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
				}

				if (rcPuzzleHubBkg != null) { rcPuzzleHubBkg.Unregister(); }

				// The cover rectangle, when present, moves 11 down.
				if (rcExitFloorCoverRec != null) { rcExitFloorCoverRec.recRenderAt.Y += 11; }









				//Close the puzzle floor as a zoning area.
				Program.game.xLevelMaster.xCurrentLevel.lxZoningFields.Clear();
				// The level's zoning fields are replaced by a single field, 32 by 7, at the exit
				// floor + (379, 320), leading to the tower transfer zone.
				Program.game.xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle((int)v2Offset.X + 379, (int)v2Offset.Y + 320, 32, 7), Level.ZoneEnum.Endgame_Tower_Transfer, 0));

			}
			else if (byInstructionID == 94)
			{
				// Instruction 94 jumps to the top floor: cutscene state 96, elevator at Y 1425 and
				// stopped (travel state 0), Dalbedex moved away, ripple loop stopped, and
				// extensions, memories and background parts unregistered.
				iCutsceneState = 96;
				iCutsceneCounter = 0;

				xElevator.xTransform.v2Pos.Y = 1425;
				if (xDalbedex != null)
				{
					xDalbedex.xTransform.SetBoth(new Vector2(-1000, 0));
				}
				if (cueMirrorRippleLoop != null)
				{
					cueMirrorRippleLoop.Stop();
				}


				foreach (ElevatorExtention EE in lxElevatorExtentions)
				{
					EE.rc.Unregister();
				}
				foreach (RenderComponent RC in lxActiveMemories)
				{
					RC.Unregister();
				}

				xMirror.xTransform.SetBoth(new Vector2(-100, 1000));
				iElevatorTravelState = 0;
				foreach (RenderComponent RC in lrcBackgroundParts)
				{
					RC.Unregister();
				}

				// If 92 never ran, the exit floor picture and overlay are built here at
				// PuzzleFloorOffset.Y, the floor in the background and the overlay sorted at
				// virtual height -20, with no edge. If they exist, both are moved to
				// PuzzleFloorOffset.Y and the edge is unregistered.
				if (rcExitFloorBkg == null)
				{
					rcExitFloorBkg = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/ExitFloorBkg"), new TransformComponent(new Vector2(0, PuzzleFloorOffset.Y)));
					rcExitFloorBkg.v2Offset = Vector2.Zero;
                    rcExitFloorBkg_Overlay = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/ExitFloorBkg_Overlay"), rcExitFloorBkg.xTransform);
                    rcExitFloorBkg_Overlay.v2Offset = new Vector2(-274, -454);
					rcExitFloorBkg_Overlay.fVirtualHeight = -20;

					Program.game.xRenderMaster.RegisterBackground(rcExitFloorBkg);
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(rcExitFloorBkg_Overlay);

                }
				else
				{
					rcExitFloorBkg.xTransform.v2Pos.Y = PuzzleFloorOffset.Y;
					rcExitFloorBkg_Overlay.xTransform.v2Pos.Y = PuzzleFloorOffset.Y;
					rcExitFloorBkg_Edge.Unregister();
				}

				// Unless a named entity "TopTorchSpawned" exists, four orange torches are made at
				// the same four corners instruction 4 uses, offset by PuzzleFloorOffset.
				if (!Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("TopTorchSpawned"))
				{
					List<Vector2> lv2TorchPos = new List<Vector2>() { new Vector2(297, 458), new Vector2(495, 458), new Vector2(495, 574), new Vector2(297, 574) };
					foreach (Vector2 v2Pos in lv2TorchPos)
					{
						Dictionary<ushort, Animation> dAnimations = new Dictionary<ushort, Animation>();



						dAnimations[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/Torch/Orange"), new Vector2(11, 13), 5, 10, 19, 17,
													   0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
							   new AnimInsEvent(AnimInsEvent.EventType.FrameNumber, 1f)) });


						dAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/Torch/Orange"), new Vector2(11, 13), 5, 18, 19, 17,
															0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[] { new AnimationInstruction(
								new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
								new AnimInsEvent(AnimInsEvent.EventType.Delay, 11f)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
							   new AnimInsEvent(AnimInsEvent.EventType.FrameNumber, 1f))});

						SortedAnimated wTorch = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos + PuzzleFloorOffset, 0, dAnimations));
						wTorch.bDestroyAtEnd = false;
						wTorch.xRenderComponent.fVirtualHeight = 12;
						lxSortedsToDestroyOnPuzzleFloorLeave.Add(wTorch);
					}
				}

			}
			else if (byInstructionID == 98)
			{
				// Instruction 98 jumps the cutscene to the state in afParams[0] with a zero
				// counter.
				iCutsceneState = (int)afParams[0];
				iCutsceneCounter = 0;
			}
			else if (byInstructionID == 99)
			{
				// Instruction 99 runs the instruction for the fight in enCurrentFight: 19, 29, 39,
				// 53 or 69; any other fight value does nothing.
				if (enCurrentFight == EnemyCodex.EnemyTypes.Boss_ShadowSlime)
				{
					OnInstruction(19);
				}
				else if (enCurrentFight == EnemyCodex.EnemyTypes.TerrorWeed)
				{
					OnInstruction(29);
				}
				else if (enCurrentFight == EnemyCodex.EnemyTypes.PhaseMan)
				{
					OnInstruction(39);
				}
				else if (enCurrentFight == EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry)
				{
					OnInstruction(53);
				}
				else if (enCurrentFight == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
				{
					OnInstruction(69);
				}
			}
			else if (byInstructionID == 100)
			{
				//offset, pos, texture, duration
				Vector2 v2Offset = Vector2.Zero;
				// Instruction 100 builds one elevator extension chosen by afParams[0];
				// afParams[1], when given, changes how it is placed. The defaults are a duration
				// multiplier of 1 and one affected watcher.
				StaticRenderComponent srcSpawned = null;
				float fDurationMultiplier = 1;
				byte byAffectedWatchers = 1;
				int iPlayfieldOverride = 0; //this exists because, for some reason, otherwise playfield replaced thingies with the playfield only change while they are in play aren't unregistered
				//when they still register the other playfield.
				//It really doesn't help that the Unregister method and StartAffectingChosenPasses methods work exactly the same.
				//Nevertheless this will be used because somehow it works.
				if (afParams.Length > 1 && afParams[1] > 0)
				{
					// A positive second value is stored as the playfield override and raises the
					// affected watchers to 3.
					iPlayfieldOverride = (int)afParams[1];
					byAffectedWatchers = 3;
				}

				// iAbove starts one past the elevator's index in lxBelowSorted, so the piece
				// follows the elevator in that list; with the elevator at index 4 it is 5, and if
				// the elevator is absent IndexOf gives -1 and iAbove is 0. Some IDs shift it a few
				// places or set it to 0.
				int iAbove = Program.game.xRenderMaster.lxBelowSorted.IndexOf(xElevator.xRenderComponent) + 1;
				if (afParams[0] == 0)
				{
					// Pieces 0 and 4 go to index 0 of the below-sorted list instead of after the
					// elevator.
					iAbove = 0;
					// For 0 to 3, v2Offset is the piece's place next to the elevator, and the
					// piece starts further out the same way (220 up, 300 right, 360 down, 340
					// left); each also gets a Halloween texture for that playfield pass.
					v2Offset = xElevator.xTransform.v2Pos + new Vector2(-2, -58);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/ShadowSlimeBkg_Top"), new TransformComponent(v2Offset + new Vector2(0, -220)));
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Halloween] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/HalloweenBkg_Top");
				}
				else if (afParams[0] == 1)
				{
					v2Offset = xElevator.xTransform.v2Pos + new Vector2(186, -56);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/ShadowSlimeBkg_Right"), new TransformComponent(v2Offset + new Vector2(300, 0)));
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Halloween] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/HalloweenBkg_Right");
				}
				else if (afParams[0] == 2)
				{
					v2Offset = xElevator.xTransform.v2Pos + new Vector2(-3, 105);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/ShadowSlimeBkg_Bot"), new TransformComponent(v2Offset + new Vector2(0, 360)));
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Halloween] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/HalloweenBkg_Bot");
				}
				else if (afParams[0] == 3)
				{
					v2Offset = xElevator.xTransform.v2Pos + new Vector2(-109, -68);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/ShadowSlimeBkg_Left"), new TransformComponent(v2Offset + new Vector2(-340, 0)));
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Halloween] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/HalloweenBkg_Left");
				}
				else if (afParams[0] == 4) //Halloween variants
				{
					// Pieces 4 to 7 use the Halloween textures as their base with no alternates
					// and start 360 down, 400 right, 360 down and 440 left.
					iAbove = 0;
					v2Offset = xElevator.xTransform.v2Pos + new Vector2(-2 , -58);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/HalloweenBkg_Top"), new TransformComponent(v2Offset + new Vector2(0, 360)));
				}
				else if (afParams[0] == 5)
				{
					v2Offset = xElevator.xTransform.v2Pos + new Vector2(186, -56);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/HalloweenBkg_Right"), new TransformComponent(v2Offset + new Vector2(400, 0)));
				}
				else if (afParams[0] == 6)
				{
					v2Offset = xElevator.xTransform.v2Pos + new Vector2(-3, 105);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/HalloweenBkg_Bot"), new TransformComponent(v2Offset + new Vector2(0, 360)));
				}
				else if (afParams[0] == 7)
				{
					v2Offset = xElevator.xTransform.v2Pos + new Vector2(-109, -68);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/HalloweenBkg_Left"), new TransformComponent(v2Offset + new Vector2(-440, 0)));
				}
				else if (afParams[0] == 8) //First floor parts
				{
					// Pieces 8 to 16 sit around FirstBattlesOffset and start 360 out: down for 8,
					// 11 and 14, left for 9, 12 and 15, right for 10, 13 and 16. Pieces 9, 10 and
					// 11 go 1, 2 and 5 places after the usual index.
					v2Offset = FirstBattlesOffset + new Vector2(227, 263);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/FFParts/Bot"), new TransformComponent(v2Offset + new Vector2(0, 360)));
				}
				else if (afParams[0] == 9) 
				{
					iAbove += 1;
					v2Offset = FirstBattlesOffset + new Vector2(227, 263 + 50);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/FFParts/BotterL"), new TransformComponent(v2Offset + new Vector2(-360, 0)));
				}
				else if (afParams[0] == 10)
				{
					iAbove += 2;
					v2Offset = FirstBattlesOffset + new Vector2(322, 263 + 50);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/FFParts/BotterR"), new TransformComponent(v2Offset + new Vector2(360, 0)));
				} 
				else if (afParams[0] == 11)
				{
					iAbove += 5; //Ripple is 04; pointsparkle is 03.
					v2Offset = FirstBattlesOffset + new Vector2(122, 263 + 100);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/FFParts/Bottest"), new TransformComponent(v2Offset + new Vector2(0, 360)));
				}
				else if (afParams[0] == 12)
				{
					v2Offset = FirstBattlesOffset + new Vector2(122, 150);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/FFParts/Left"), new TransformComponent(v2Offset + new Vector2(-360, 0)));
				}
				else if (afParams[0] == 13)
				{
					v2Offset = FirstBattlesOffset + new Vector2(416, 150);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/FFParts/Right"), new TransformComponent(v2Offset + new Vector2(360, 0)));
				}
				else if (afParams[0] == 14)
				{
					// The broken pieces 14 to 16 affect two watchers.
					byAffectedWatchers = 2; //Ripple and eventual point fog
					v2Offset = FirstBattlesOffset + new Vector2(227, 263);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/FFParts/BrokenBot"), new TransformComponent(v2Offset + new Vector2(0, 360)));
				}
				else if (afParams[0] == 15)
				{
					byAffectedWatchers = 2;
					v2Offset = FirstBattlesOffset + new Vector2(122+10, 150);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/FFParts/BrokenLeft"), new TransformComponent(v2Offset + new Vector2(-360, 0)));
				}
				else if (afParams[0] == 16)
				{
					byAffectedWatchers = 2;
					v2Offset = FirstBattlesOffset + new Vector2(416+1, 150);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/FFParts/BrokenRight"), new TransformComponent(v2Offset + new Vector2(360, 0)));
				}
				else if (afParams[0] == 20)
				{
					// Pieces 20 to 25 each get a texture for all four season passes; 20 and 22
					// start 360 left, 21 and 23 360 right, 24 and 25 360 down and 4 places later.
					// The base texture of 22 is its spring one, 23 summer, 24 autumn and 25
					// winter.
					v2Offset = FirstBattlesOffset + new Vector2(55, 96);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/Left"), new TransformComponent(v2Offset + new Vector2(-360, 0)));
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Spring] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/Left_Spring");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Autumn] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/Left_Autumn");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/Left_Summer");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/Left_Winter");
					// Piece 20 carries the left hydra orb: the orb takes the piece's transform
					// object with render offset (99, 21), so it moves with the piece until
					// instruction 55 gives it its own; piece 21 does the same for the right orb
					// with (24, 21). xHydraBag must be set for these two.
					xHydraBag.xLeftOrb.xTransform = xHydraBag.xLeftOrb.xRenderComponent.xTransform = srcSpawned.xTransform;
					xHydraBag.xLeftOrb.xRenderComponent.v2OffsetRenderPos = new Vector2(99, 21);
				}
				else if (afParams[0] == 21)
				{
					v2Offset = FirstBattlesOffset + new Vector2(464, 96);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/Right"), new TransformComponent(v2Offset + new Vector2(360, 0)));
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Spring] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/Right_Spring");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Autumn] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/Right_Autumn");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/Right_Summer");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/Right_Winter");
					xHydraBag.xRightOrb.xTransform = xHydraBag.xRightOrb.xRenderComponent.xTransform = srcSpawned.xTransform;
					xHydraBag.xRightOrb.xRenderComponent.v2OffsetRenderPos = new Vector2(24, 21);
				}
				else if (afParams[0] == 22)
				{
					v2Offset = FirstBattlesOffset + new Vector2(164, 145);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallTL_Spring"), new TransformComponent(v2Offset + new Vector2(-360, 0)));
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Spring] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallTL_Spring");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Autumn] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallTL_Autumn");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallTL_Summer");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallTL_Winter");
				}
				else if (afParams[0] == 23)
				{
					v2Offset = FirstBattlesOffset + new Vector2(411, 145);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallTR_Summer"), new TransformComponent(v2Offset + new Vector2(360, 0)));
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Spring] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallTR_Spring");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Autumn] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallTR_Autumn");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallTR_Summer");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallTR_Winter");
				}
				else if (afParams[0] == 24)
				{
					iAbove += 4;
					v2Offset = FirstBattlesOffset + new Vector2(164, 145 + 51);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallBL_Autumn"), new TransformComponent(v2Offset + new Vector2(0, 360)));
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Spring] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallBL_Spring");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Autumn] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallBL_Autumn");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallBL_Summer");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallBL_Winter");
				}
				else if (afParams[0] == 25)
				{
					iAbove += 4;
					v2Offset = FirstBattlesOffset + new Vector2(411, 145 + 50);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallBR_Winter"), new TransformComponent(v2Offset + new Vector2(0, 360)));
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Spring] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallBR_Spring");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Autumn] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallBR_Autumn");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Summer] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallBR_Summer");
					srcSpawned.dentxAlternateTextures[RenderMaster.PlayfieldRenderPass.Season_Winter] = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/SmallBR_Winter");
				}
				else if (afParams[0] == 26)
				{
					// Piece 26 goes one place earlier and starts 260 up.
					--iAbove;
					v2Offset = FirstBattlesOffset + new Vector2(164 + 6, 145 - 62);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/SeasonParts/Top"), new TransformComponent(v2Offset + new Vector2(0, -260)));
				}
				else if (afParams[0] == 30)
				{
					// Mt Bloom pieces: 30 one place earlier starting 360 up, 31 down, 32 left, 33
					// right; 34 to 37 all use the MtBloomTL texture and start 360 out on both
					// axes, with 36 and 37 five places later.
					--iAbove;
					v2Offset = FirstBattlesOffset + new Vector2(223, 91);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/BarrageParts/MtBloomTop"), new TransformComponent(v2Offset + new Vector2(0, -360)));
				}
				else if (afParams[0] == 31)
				{
					v2Offset = FirstBattlesOffset + new Vector2(223, 258);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/BarrageParts/MtBloomBot"), new TransformComponent(v2Offset + new Vector2(0, 360)));
				}
				else if (afParams[0] == 32)
				{
					v2Offset = FirstBattlesOffset + new Vector2(141, 138);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/BarrageParts/MtBloomLeft"), new TransformComponent(v2Offset + new Vector2(-360, 0)));
				}
				else if (afParams[0] == 33)
				{
					v2Offset = FirstBattlesOffset + new Vector2(412, 141);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/BarrageParts/MtBloomRight"), new TransformComponent(v2Offset + new Vector2(360, 0)));
				}
				else if (afParams[0] == 34)
				{
					v2Offset = FirstBattlesOffset + new Vector2(417, 115);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/BarrageParts/MtBloomTL"), new TransformComponent(v2Offset + new Vector2(360, -360)));
				}
				else if (afParams[0] == 35)
				{
					v2Offset = FirstBattlesOffset + new Vector2(170, 115);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/BarrageParts/MtBloomTL"), new TransformComponent(v2Offset + new Vector2(-360, -360)));
				}
				else if (afParams[0] == 36)
				{
					iAbove += 5; //Ripple is 04; pointsparkle is 03.
					v2Offset = FirstBattlesOffset + new Vector2(417, 263);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/BarrageParts/MtBloomTL"), new TransformComponent(v2Offset + new Vector2(360, 360)));
				}
				else if (afParams[0] == 37)
				{
					iAbove += 5; //Ripple is 04; pointsparkle is 03.
					v2Offset = FirstBattlesOffset + new Vector2(170, 263);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/BarrageParts/MtBloomTL"), new TransformComponent(v2Offset + new Vector2(-360, 360)));
				}
				else if (afParams[0] == 38)
				{
					// Pieces 38 to 40 start only 200 out, use a duration multiplier of 0.6 and
					// affect two watchers; 40 goes one place earlier.
					v2Offset = FirstBattlesOffset + new Vector2(77, 150);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/BarrageParts/TFLeft"), new TransformComponent(v2Offset + new Vector2(-200, 0)));
					fDurationMultiplier = 0.6f;
					byAffectedWatchers = 2;
				}
				else if (afParams[0] == 39)
				{
					v2Offset = FirstBattlesOffset + new Vector2(515, 150);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/BarrageParts/TFRight"), new TransformComponent(v2Offset + new Vector2(200, 0)));
					fDurationMultiplier = 0.6f;
					byAffectedWatchers = 2;
				}
				else if (afParams[0] == 40)
				{
					--iAbove;
					v2Offset = FirstBattlesOffset + new Vector2(297, 97);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/BarrageParts/TFTop"), new TransformComponent(v2Offset + new Vector2(0, -200)));
					fDurationMultiplier = 0.6f;
					byAffectedWatchers = 2;
				}
				else if (afParams[0] == 50)
				{
					// Dalbedex pieces 50 to 52 start 360 left, 360 right and 200 up, with 52 one
					// place earlier.
					v2Offset = FirstBattlesOffset + new Vector2(149, 102);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/Dalbedex/bgLeft"), new TransformComponent(v2Offset + new Vector2(-360, 0)));
				}
				else if (afParams[0] == 51)
				{
					v2Offset = FirstBattlesOffset + new Vector2(417, 102);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/Dalbedex/bgRight"), new TransformComponent(v2Offset + new Vector2(360, 0)));
				}
				else if (afParams[0] == 52)
				{
					--iAbove;
					v2Offset = FirstBattlesOffset + new Vector2(227, 99);
					srcSpawned = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/Dalbedex/bgTop"), new TransformComponent(v2Offset + new Vector2(0, -200)));
				}


				// The piece's offset is zeroed and it is unregistered before going into the
				// below-sorted list at iAbove, so it ends up in that list only.
				srcSpawned.v2Offset = Vector2.Zero;
				srcSpawned.Unregister();
				Program.game.xRenderMaster.RegisterBelowSorted(srcSpawned, iAbove);

                // A negative second value, as the setup branches pass with -1, puts the piece
                // straight at v2Offset and sets two affected watchers; piece 12 built at
                // FirstBattlesOffset + (-238, 150) moves to FirstBattlesOffset + (122, 150).
                if (afParams.Length > 1 && afParams[1] < 0)
                {
                    srcSpawned.xTransform.SetBoth(v2Offset);
                    byAffectedWatchers = 2;
                }

                // The record holds the target, the component, the ID as a byte, the duration
                // multiplier, the watcher count and the playfield override; the setup branches
                // look up existing pieces by byID.
                lxElevatorExtentions.Add(new ElevatorExtention(v2Offset, srcSpawned, (byte)afParams[0], fDurationMultiplier, byAffectedWatchers, iPlayfieldOverride));
			}
			else if (byInstructionID == 110)
			{
				// Instruction 110 fades the hub edge from 1 to 0 with 60 as first argument, only
				// when the edge exists.
				if (rcPuzzleHubBkg_Edge != null)
					Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcPuzzleHubBkg_Edge, 60, 1, 0));
			}
			else if (byInstructionID == 111)
			{
				//Spawn doors.
				Texture2D texDoor = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/TopExit_Base");

				// Instruction 111 summons the three puzzle exits out of the mirror, each as a
				// summon effect with no after-images whose explode callback places that door; none
				// is kept in lxCurrentMirrorSummonWatchers.
				AnimatedRenderComponent wTempRenderComponent = new AnimatedRenderComponent(new EntityShell());
				wTempRenderComponent.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/TopExit_Mirror"),
														 new Vector2(0, 0), 4, 1, 120, 107, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { });
				// iDif lowers each added shatter delay by 10: the top exit adds 82 - 10 = 72, and
				// the right and left exits add 40 - 10 = 30 each.
				int iDif = -10; //Used to correct animations
				// The top exit aims at FirstBattlesOffset + (262, -77) and is the only one with
				// iDoubleSpawnEvery set to 1.
				MirrorSummonEffectControlWatcher wCanBeController = (MirrorSummonEffectControlWatcher)(Program.game._EntityMaster_AddWatcher(
					new MirrorSummonEffectControlWatcher(xMirror.xTransform.v2Pos + new Vector2(0f, -13f), FirstBattlesOffset + new Vector2(128 + 134, 117 - 194), wTempRenderComponent, 1)));
				wCanBeController.xSummonEffect.delRunOnExplode = SpawnPuzzleDoor_Top;
				wCanBeController.xSummonEffect.fVirtualHeightOnMirrors = 50f;
				wCanBeController.xSummonEffect.bUseAfterImages = false;
				wCanBeController.iDoubleSpawnEvery = 1;
				wCanBeController.xSummonEffect.iDelayBeforeShatter += 82 + iDif;



				
				//right one first.
				texDoor = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/RightExit_Base");
				wTempRenderComponent = new AnimatedRenderComponent(new EntityShell());
				wTempRenderComponent.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/RightExit_Mirror"),
														 new Vector2(0, 0), 4, 1, 40, 111, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { });

				// The right exit aims at FirstBattlesOffset + (601, 138).
				wCanBeController =  (MirrorSummonEffectControlWatcher)(Program.game._EntityMaster_AddWatcher(
					new MirrorSummonEffectControlWatcher(xMirror.xTransform.v2Pos + new Vector2(0f, -13f), FirstBattlesOffset + new Vector2(546 + 55, 215 - 77), wTempRenderComponent, 1)));
				wCanBeController.xSummonEffect.delRunOnExplode = SpawnPuzzleDoor_Right;
				wCanBeController.xSummonEffect.fVirtualHeightOnMirrors = 50f;
				wCanBeController.xSummonEffect.bUseAfterImages = false;

				wCanBeController.xSummonEffect.iDelayBeforeShatter += 40 + iDif;





				//left one now.
				texDoor = CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/LeftExit_Base");
				wTempRenderComponent = new AnimatedRenderComponent(new EntityShell());
				wTempRenderComponent.dixAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/LeftExit_Mirror"),
														 new Vector2(0, 0), 4, 1, 40, 111, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, true, new AnimationInstruction[] { });

				// The left exit aims at FirstBattlesOffset + (5, 138).
				wCanBeController = (MirrorSummonEffectControlWatcher)(Program.game._EntityMaster_AddWatcher(
					new MirrorSummonEffectControlWatcher(xMirror.xTransform.v2Pos + new Vector2(0f, -13f), FirstBattlesOffset + new Vector2(5, 215 - 77), wTempRenderComponent, 1)));
				wCanBeController.xSummonEffect.delRunOnExplode = SpawnPuzzleDoor_Left;
				wCanBeController.xSummonEffect.fVirtualHeightOnMirrors = 50f;
				wCanBeController.xSummonEffect.bUseAfterImages = false;
				wCanBeController.xSummonEffect.iDelayBeforeShatter += 40 + iDif;
			}
            else if (byInstructionID == 112)
            {
                //Get rid of things and start the cutscene for the energy part.
                iCutsceneState = 200;
                iCutsceneCounter = 0;

                // Instruction 112 moves the mirror below the sorted list only when flag 825 is
                // set, which instruction 93 sets; then FindStuffOnElevator, a camera shake of 36
                // and a fade of the torches follow, as in instruction 12.
                if (CAS.Flags.Contains((FlagCodex.FlagID)825)) //If already reached top.
                {
                    xMirror.xRenderComponent.Unregister();
                    Program.game.xRenderMaster.RegisterBelowSorted(xMirror.xRenderComponent);
                }



                FindStuffOnElevator();

                CAS.Camera.SetShake(36);
                foreach (SortedAnimated wGlowStuff in lxSortedsToDestroyOnPuzzleFloorLeave)
                {
                    Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(wGlowStuff.xRenderComponent, 4, 17));
                }
            }
            else if (byInstructionID == 113)
            {
                if (CAS.Flags.Contains((FlagCodex.FlagID)825)) { return; } //Do not do on puzzle floor leave.
                if (CAS.Flags.Contains((FlagCodex.FlagID)824)) { return; } //Do not do on puzzle floor leave.
            }
			else if (byInstructionID == 114)
			{
				// Instruction 114 plays a one-shot yellow effect (Clamp) at the elevator's
				// position + (1, 1), virtual height 12; it is not kept in any list.
				Dictionary<ushort, Animation> dAnimations = new Dictionary<ushort, Animation>();
				dAnimations[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/ElevatorEffect/EffectYellow"), new Vector2(0, 0), 4, 21, 189, 112, 0, 0, 7, Animation.LoopSettings.Clamp,
					Animation.CancelOptions.UseAnimationDefault, true, true);
				SortedAnimated wEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xElevator.xTransform.v2Pos + new Vector2(1, 1), 0, dAnimations));
				wEffect.xRenderComponent.fVirtualHeight = 12;
			}
            else if (byInstructionID == 115)
            {
                // Instructions 115 to 117 each make a single call: CreateMirrorAttackGrid,
                // HidePetsAndStuff or ShowPetsAndStuff.
                CreateMirrorAttackGrid();
            }
            else if (byInstructionID == 116)
            {
                HidePetsAndStuff();
            }
            else if (byInstructionID == 117)
            {
                ShowPetsAndStuff();
            }
			else if (byInstructionID == 118)
			{
				//Re-spawn puzzle floor.
				if (rcPuzzleHubBkg == null)
				{
					// Instruction 118 rebuilds the puzzle floor. The hub picture, overlay and edge
					// are built only when rcPuzzleHubBkg is null, with overlay and edge sharing
					// the picture's transform; in both cases the picture then moves to
					// FirstBattlesOffset.Y - 314.
					rcPuzzleHubBkg = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHubBkg"), new TransformComponent(new Vector2(0, FirstBattlesOffset.Y - 907)));
					rcPuzzleHubBkg.v2Offset = Vector2.Zero;

                    rcPuzzleHubBkg_Overlay = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHubBkg_Overlay"), rcPuzzleHubBkg.xTransform);
                    rcPuzzleHubBkg_Overlay.v2Offset = new Vector2(-274, -454);

					rcPuzzleHubBkg_Edge = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/PuzzleHubBkg_Edge"), rcPuzzleHubBkg.xTransform);
					rcPuzzleHubBkg_Edge.v2Offset = new Vector2(-118, -571);
				}
				rcPuzzleHubBkg.xTransform.v2Pos.Y = FirstBattlesOffset.Y - 314;
				// Cutscene state 56, elevator stopped at (300, 1425), and the viewport override
				// from the fight setups ended.
				iCutsceneCounter = 0;
				iCutsceneState = 56;
				iElevatorTravelState = 0;
				xElevator.xTransform.v2Pos = new Vector2(290 + 10, 1425);
				CAS.Camera.EndViewportOverride();
				
                // All four components are unregistered and registered again in fixed lists: hub
                // and edge in the background, elevator and overlay below the sorted list.
                rcPuzzleHubBkg_Overlay.Unregister();
                rcPuzzleHubBkg.Unregister();
                rcPuzzleHubBkg_Edge.Unregister();
                xElevator.xRenderComponent.Unregister();

				Program.game.xRenderMaster.RegisterBackground(rcPuzzleHubBkg);
				Program.game.xRenderMaster.RegisterBackground(rcPuzzleHubBkg_Edge);
				Program.game.xRenderMaster.RegisterBelowSorted(xElevator.xRenderComponent);
				Program.game.xRenderMaster.RegisterBelowSorted(rcPuzzleHubBkg_Overlay);

				// Flag 816 is removed unless 817 is set, 818 unless 819, and 814 unless 815; with
				// 816 set and 817 not, 816 is cleared, and with both set nothing changes.
				if (!CAS.Flags.Contains((FlagCodex.FlagID)817)) CAS.Flags.Remove((FlagCodex.FlagID)816);
				if (!CAS.Flags.Contains((FlagCodex.FlagID)819)) CAS.Flags.Remove((FlagCodex.FlagID)818);
				if (!CAS.Flags.Contains((FlagCodex.FlagID)815)) CAS.Flags.Remove((FlagCodex.FlagID)814);






				// From here the hub is laid out as in instructions 44 and 45: collider layout,
				// pillars, staircases, darkness patches, tower base picture, rectangles, and
				// mirror and darkness layering.
				Program.game.xCollisionMaster.lxStaticColliders.Clear();

				//Register static collider.
				List<Collider> lcol_Layout = new List<Collider>();
				LevelLoading.Loader.LoadCollidersFromFile(@"Bkg/Zone019_Endgame/Tower/tower_puzzlehubA.col", lcol_Layout, FirstBattlesOffset);


				for (int i = 0; i < lcol_Layout.Count; i++)
				{
					Program.game.xCollisionMaster.RegisterStaticCollider_Outline(lcol_Layout[i]);
				}










				StaticRenderComponent_Blurrable wLeftElevartorPillar = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/PuzzleHubBkg_ElevatorPillars"),
					new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(296, 540)));
				wLeftElevartorPillar.v2Offset = new Vector2(4, 14);
				lrcBackgroundParts.Add(wLeftElevartorPillar);
				Program.game.xRenderMaster.RegisterSortedRenderComponent(wLeftElevartorPillar);


				wLeftElevartorPillar = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/PuzzleHub/PuzzleHubBkg_ElevatorPillars"),
					new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(494, 540)));
				wLeftElevartorPillar.v2Offset = new Vector2(4, 14);
				lrcBackgroundParts.Add(wLeftElevartorPillar);
				Program.game.xRenderMaster.RegisterSortedRenderComponent(wLeftElevartorPillar);

				StairCaseTrigger wSCT = new StairCaseTrigger(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(274, 516), rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(274, 516 + 34), 17, 0, 10);
				Program.game.xLevelMaster.lxSceneTriggers.Add(wSCT);
				wSCT = new StairCaseTrigger(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(499, 507), rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(499, 507 + 33), 17, 10, 0);
				Program.game.xLevelMaster.lxSceneTriggers.Add(wSCT);


				StaticRenderComponent_Blurrable wHoleDarkness = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/LeftHoleDarkness"),
					new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(273, 665)));
				wHoleDarkness.v2Offset = Vector2.Zero;

				Program.game.xRenderMaster.RegisterBackground(wHoleDarkness);
				lrcBackgroundParts.Add(wHoleDarkness);



				wHoleDarkness = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/LeftHoleDarkness"),
					new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(506, 665)));
				wHoleDarkness.v2Offset = Vector2.Zero;

				Program.game.xRenderMaster.RegisterBackground(wHoleDarkness);
				lrcBackgroundParts.Add(wHoleDarkness);



				wHoleDarkness = new StaticRenderComponent_Blurrable(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/PuzzleHub/MidHoleDarkness"),
					new TransformComponent(rcPuzzleHubBkg.xTransform.v2Pos + new Vector2(313, 673)));
				wHoleDarkness.v2Offset = Vector2.Zero;

				Program.game.xRenderMaster.RegisterBackground(wHoleDarkness);
				lrcBackgroundParts.Add(wHoleDarkness);






				StaticRenderComponent wArchway = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone019_Endgame/Tower/TowerBaseBkg"), rcPuzzleHubBkg.xTransform);
				wArchway.v2Offset = rcPuzzleHubBkg.v2Offset;
				Program.game.xRenderMaster.RegisterBackground(wArchway);
				Program.game.xRenderMaster.MoveBeforeOther(Program.game.xRenderMaster.lxBackground, wArchway, rcPuzzleHubBkg);
				
				RectangleRenderComponent wRC = new RectangleRenderComponent(new Rectangle((int)rcPuzzleHubBkg.xTransform.v2Pos.X + 319, (int)rcPuzzleHubBkg.xTransform.v2Pos.Y + 786, 155, 51), new Color(33, 35, 30));
				Program.game.xRenderMaster.RegisterBackground(wRC);

				xMirror.xRenderComponent.Unregister();
				Program.game.xRenderMaster.RegisterSortedRenderComponent(xMirror.xRenderComponent);
				
				rcDarkness.Unregister();
				Program.game.xRenderMaster.RegisterBelowSorted(rcDarkness);

				RectangleRenderComponent wRC2 = new RectangleRenderComponent(new Rectangle(108, 1862, 1000, 300), new Color(33, 35, 30));
				Program.game.xRenderMaster.RegisterBackground(wRC2);

				// The doors are placed directly in the order left, right, top, and the fight is
				// set to the seasons hydra as in 45.
				SpawnPuzzleDoor_Left();
				SpawnPuzzleDoor_Right();
				SpawnPuzzleDoor_Top();


				enCurrentFight = EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry;
			}
			else if (byInstructionID == 119)
			{
				// Instruction 119 checks the puzzle objective named by afParams[0]: 0 left, 1 top,
				// 2 right; other values do nothing.
				if (afParams[0] == 0)
				{
					CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_SolveTheLeftPuzzle);
				}
				else if (afParams[0] == 1)
				{
					CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_SolveTheTopPuzzle);
				}
				else if (afParams[0] == 2)
				{
					CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_SolveTheRightPuzzle);
				}
			}
            else if (byInstructionID == 200)
            {
                //Catch up.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // The server relays instruction 200 over the network before acting on it
                    // itself.
                    SendNetworkInstruction(200);
                }

                // iMirrorWakeAfterCrash guards the switch, so only the first call plays animation
                // 111 and sets the field to 1; later calls leave the mirror's animation alone.
                if (iMirrorWakeAfterCrash == 0)
                {
                    xMirror.xRenderComponent.SwitchAnimation(111);
                    iMirrorWakeAfterCrash = 1;
                }
                
            }
				
        }
    }
}
