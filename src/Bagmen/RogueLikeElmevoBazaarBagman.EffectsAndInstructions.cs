/*
 * Runs the scripted effects and cutscene steps for the bazaar and end-game boss sequence.
 * OnInstruction receives an instruction id plus float parameters and dispatches to a branch. Many
 * branches only set a state number and zero its counter. Others spawn effects, move players,
 * change colliders and NPCs, register render components or trigger game over. The helper methods
 * spawn animated effects at the boss hand or at a given point. The fields they share include the
 * elevator, cloud and cutscene state/counter pairs, the named-counter and value dictionaries, the
 * cloud list, rcDarkness and the two ending text components.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{

		public partial class RogueLikeElmevoBazaarBagman : Bagman
		{


			/// <summary>
			/// Pairs a state number with a counter; instances are stored by name in
			/// dsxArbitraryCounters (for example "AppleFly" and "BishopParticles"), and the
			/// constructor leaves both fields at zero.
			/// </summary>
			private class StateAndCount
			{

				public int iState;
				public int iCounter;

				public StateAndCount()
				{



				}


			}


			/// <summary>
			/// Spawns a four-frame clamped animation at the end hand's current position, with a
			/// virtual height of 40, higher than the 10 the crush effect below uses.
			/// </summary>
			public void CreateElmevoOverlayFingers()
			{

				SortedAnimated zEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xElmevoEndHand.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Crush/FingersAbove"), new Vector2(54, 62), 4, 1, 104, 82, 0, 0, 4, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false)));
				zEffect.xRenderComponent.fVirtualHeight = 40;

			}
			
			/// <summary>
			/// Spawns the crush animation at the end hand, starts a zoom on that same point, then
			/// moves every player entity away.
			/// </summary>
			public void CreateElmevoCrushEffect()
			{


				SortedAnimated zEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xElmevoEndHand.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Crush/Effect"), new Vector2(126, 57), 4, 8, 249, 70, 0, 0, 4, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false)));
                zEffect.xRenderComponent.fVirtualHeight = 10;
                
                // The zoom target is the hand's world position.
                Program.game.xRenderMaster.xCoolZoomControls.Enter(xElmevoEndHand.xTransform.v2Pos, 30, 5, 50, 2, 0.3f, 0.1f);


                // Every player entity is placed at (-200, -200), whatever its number.
                foreach (PlayerView view in Program.game.dixPlayers.Values)
                {

                    view.xEntity.xTransform.v2Pos = new Vector2(-200, -200);

                }

			}

			/// <summary>
			/// Builds a single animation whose frame spans the whole texture, then registers a
			/// moving effect at v2Pos with speed v2DirSpeed and the acceleration used on both axes
			/// (0.97 by default). With bDestroyAtEnd false the effect stays after its clamped
			/// animation ends, and the returned reference is the caller's handle to it.
			/// </summary>
			public _Effect_MovingAnimated QuickCreateMovingAnimated(string sPath, Vector2 v2Pos, Vector2 v2DirSpeed, float fAcceleration = 0.97f)
			{

				Texture2D zTexture = CAS.RegionContent.Load<Texture2D>(sPath);
				Dictionary<ushort, Animation> dsxAnimations = new Dictionary<ushort, Animation>();

				dsxAnimations[0] = new Animation(0, 0, zTexture, new Vector2(), 4, 1, zTexture.Width, zTexture.Height, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, null);

				_Effect_MovingAnimated xMovingAnimated = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, 0, dsxAnimations, v2DirSpeed, 10000, 0, new Vector2(fAcceleration), RenderMaster.SubRenderLayer.Unregistered));
				xMovingAnimated.bDestroyAtEnd = false;

				return xMovingAnimated;

			}


		

			/// <summary>
			/// Dispatches on byInstructionID. Ids with no branch (5 to 7, 9, 11 and any above 109
			/// except those listed) do nothing. afParams is read only by ids 8 and 17, which both
			/// need at least one element.
			/// </summary>
			public override void OnInstruction(byte byInstructionID, params float[] afParams)
			{


				//Device elevaator
				if (byInstructionID == 0)
				{

					// Zeroing the counter together with the state makes the new elevator phase
					// count from 0.
					iElevatorCounter = 0;
					iElevatorState = 1;

					CAS.Camera.SetShake(60);
				}
				else if (byInstructionID == 1)
				{

					iElevatorState = 100;
					iElevatorCounter = 0;
				}
				//Clear bazaar
				else
				if (byInstructionID == 2)
				{
					// Id 2 resets the elevator and cloud pairs to state 0. It unregisters every
					// cloud before clearing the list, so no cloud stays registered once the list
					// drops its references.
					iElevatorCounter = 0;
					iElevatorState = 0;

					iCloudCounter = 0;
					iCloudState = 0;

					foreach (StaticRenderComponent zCloud in lxClouds)
					{
						zCloud.Unregister();
					}

					lxClouds.Clear();


					// The vertical render offset of each player is put back to 0.
					foreach (PlayerView xPlayerView in Program.game.dixPlayers.Values)
					{
						xPlayerView.xEntity.xRenderComponent.v2OffsetRenderPos.Y = 0;

					}

					xElevator.xRenderComponent.Unregister();

					if (iElmevoCutsceneVersion == 0)
					{
						(CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy).xRenderComponent.SwitchAnimation(4010);
					}



				}
				//Start cutscene take II
				else
				if (byInstructionID == 3)
				{




				}
				//Cutscene back now
				else
				if (byInstructionID == 4)
				{


					// The bishop is checked for here, but ids 100, 104, 106 and 109 index it
					// directly, so they need the entry to exist.
					if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("IntroBishop"))
					{
						
						(Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"] as SortedAnimated).xRenderComponent.fAlpha = 0;

					}


					// Only cutscene version 0 touches Divan and Apple, so those named entities
					// must exist in that version. The apple is placed at (-1000, 0).
					if (iElmevoCutsceneVersion == 0)
					{

						(Program.game.xLevelMaster.dsxNamedEntities["Divan"] as StaticEnvironment).xRenderComponent.Unregister();
						(Program.game.xLevelMaster.dsxNamedEntities["Apple"] as SortedAnimated).xTransform.v2Pos = new Vector2(-1000, 0);

					}

					(CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy).xRenderComponent.SwitchAnimation(1000);



					// Clearing both dictionaries drops any AppleFly or BishopParticles counter and
					// the AppleYVelocity value before the cutscene restarts at state 0.
					dsxArbitraryCounters.Clear();
					dsfArbitraryValues.Clear();
					iElmevoCutsceneState = 0;





				}

				//Showed level
				else if (byInstructionID == 8)
				{


					// The player number arrives as the first float parameter and is truncated to a
					// byte, so 2.0f selects player 2.
					byte byNumber = (byte)afParams[0];

					PlayerView xView = Program.game._Player_GetPlayerViewByNumber(byNumber);

					// A missing view or a player already left of x = 1000 ends the instruction, so
					// only players still beyond that line are brought in.
					if (xView == null || xView.xEntity.xTransform.v2Pos.X < 1000)
					{
						return;
					}

					// Four fixed spots, picked by the entity's server player number, which must be
					// 0 to 3. For number 1 the target is (392, 661) plus v2BazaarOffset.
					List<Vector2> lvPos = new List<Vector2>() { new Vector2(417, 672), new Vector2(392, 661), new Vector2(436, 659), new Vector2(418, 699) };

					Vector2 v2Pos = lvPos[xView.xEntity.byPlayerNumberOnServer] + v2BazaarOffset;

					xView.xEntity.xTransform.SetBoth(v2Pos);


					// The particle burst is centred 8 units above the landing point.
					Program.game._EffectMaster_CreateParticleExplosion(v2Pos + new Vector2(0, -8), new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig }, 8, 0, 0, 1, 2, 0.95f, 45, 8, RenderMaster.SubRenderLayer.AboveSorted);
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xView.xEntity.xRenderComponent, 8), true);


					// Only player number 0 plays the floor-hit and teleport cues.
					if (byNumber == 0)
					{

						if (byNumber == 0 || byNumber == 2)
						{

							CAS.SoundSystem.PlayInterfaceCue("DadShieldHitsFloor");

						}
						else
						{

							CAS.SoundSystem.PlayInterfaceCue("SkeletonWizard_TurnIntoElite");

						}
						CAS.SoundSystem.PlayCue("Winter_Teleport", xView.xEntity.xTransform.v2Pos);

					}

					// Numbers 0 and 2 play the spell-blast cue; 1 and every other number play the
					// ball-launch cue.
					if (byNumber == 0)
					{

						CAS.SoundSystem.PlayInterfaceCue("SkeletonWizard_SpellBlast");

					}
					else
						if (byNumber == 1)
					{

						CAS.SoundSystem.PlayInterfaceCue("SkeletonWizard_BallLaunch");

					}
					else if (byNumber == 2)
					{

						CAS.SoundSystem.PlayInterfaceCue("SkeletonWizard_SpellBlast");

					}
					else
					{

						CAS.SoundSystem.PlayInterfaceCue("SkeletonWizard_BallLaunch");

					}



					CAS.Camera.SetShake(40);
				}
				//CLear below hole.
				else
					if (byInstructionID == 10)
					{

						// Id 10 removes every static and movement collider whose world Y is above
						// 600, counting both kinds together for the debug message.
						int iCount = 0;

						for (int i = 0; i < Program.game.xCollisionMaster.lxStaticColliders.Count; i++)
						{

							if (Program.game.xCollisionMaster.lxStaticColliders[i].WorldPosition.Y > 600)
							{

								// Decrementing i after RemoveAt makes the loop test the element
								// that shifted into slot i. Without it, every collider right after
								// a removed one would be skipped.
								Program.game.xCollisionMaster.lxStaticColliders.RemoveAt(i--);
								iCount++;

							}
						}

						for (int i = 0; i < Program.game.xCollisionMaster.lxMovementColliders.Count; i++)
						{

							if (Program.game.xCollisionMaster.lxMovementColliders[i].WorldPosition.Y > 600)
							{

								Program.game.xCollisionMaster.lxMovementColliders.RemoveAt(i--);
								iCount++;

							}
						}

						CAS.DebugChat("Removed " + iCount + " cols");



						// Iterates a copy of the NPC values. Every NPC at Y 600 or more is marked
						// for destruction except RogueLike_MayorHobo; NPCs exactly at 600 are
						// marked, unlike colliders, which must be strictly above 600.
						List<NPC> lxRemoveThese = new List<NPC>(Program.game.dixNPCList.Values);

						foreach (NPC zNPC in lxRemoveThese)
						{

							if (zNPC.enType != NPCCodex.NPCTypes.RogueLike_MayorHobo && zNPC.xTransform.v2Pos.Y >= 600)
							{

								zNPC.bToBeDestroyed = true;

							}

						}


						List<PlayerView> xPlayers = Program.game._Players_GetPlayersSortedByNumber();
						for (int i = 0; i < xPlayers.Count; i++)
						{
							// All four gold badge effects are removed first, so a player without
							// the badges ends with none and one with them gets only the values
							// computed below from current gold.
							xPlayers[i].xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_GoldToDamageATK);
							xPlayers[i].xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_GoldToDamageMATK);
							xPlayers[i].xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_GoldToSpeedCSPD);
							xPlayers[i].xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Badge_GoldToSpeedASPD);
							if (xPlayers[i].xEquipment.HasBadge(PinCodex.PinType.GoldEqualsASPDCSPDBonus))
							{
								int iGold = xPlayers[i].xInventory.GetMoney();

								// The cost of each point grows by 12. For 100 gold: 40 is paid,
								// leaving 60 with step 52; 52 is paid, leaving 8 with step 64.
								// That stops at iMul 2. Zero or negative gold gives 0.
								int iStep = 40;
								int iMul = 0;
								while (iGold >= iStep)
								{
									iGold -= iStep;
									iStep += 12;
									iMul++;
								}

								// ASPD and CSPD get the same iMul.
								xPlayers[i].xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Badge_GoldToSpeedASPD, new BaseStats.EBuffFloat(1000000, iMul, EquipmentInfo.StatEnum.ASPD));
								xPlayers[i].xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Badge_GoldToSpeedCSPD, new BaseStats.EBuffFloat(1000000, iMul, EquipmentInfo.StatEnum.CSPD));

							}

							if (xPlayers[i].xEquipment.HasBadge(PinCodex.PinType.GoldEqualsMATKATKBonus))
							{
								int iGold = xPlayers[i].xInventory.GetMoney();

								// Here the cost grows by 5. For 120 gold: pay 50 leaving 70, pay
								// 55 leaving 15, stop at step 60 with iMul 2.
								int iStep = 50;
								int iMul = 0;
								while (iGold >= iStep)
								{
									iGold -= iStep;
									iStep += 5;
									iMul++;
								}

								xPlayers[i].xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Badge_GoldToDamageATK, new BaseStats.EBuffFloat(1000000, iMul, EquipmentInfo.StatEnum.ATK));
								xPlayers[i].xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Badge_GoldToDamageMATK, new BaseStats.EBuffFloat(1000000, iMul, EquipmentInfo.StatEnum.MATK));


							}



						}

					}
					//Set it up
					else if (byInstructionID == 12)
					{

						// Four copies of the sky texture are registered as backgrounds, stacked at
						// Y -360, 0, 360 and 720.
						for (int i = 0; i < 4; i++)
						{

							StaticRenderComponent zSky = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"), new TransformComponent(new Vector2(0, -360 + 360 * i)));
							zSky.v2Offset = Vector2.Zero;
							Program.game.xRenderMaster.RegisterBackground(zSky);

						}



                        // Keeps the boss's post-end effect pieces so this behaviour can drive
                        // them. This needs the EndGame_Elmevo entity to be present and to use
                        // ElmevoAI.
                        lxElmevoPieces = ((CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy).xBehaviour as Behaviours.ElmevoAI).lxEffectsPostEnd;

                        // The HUD is unregistered before being registered as a GUI render
                        // component, so it is not left in its earlier registration as well.
                        Program.game.xHUD.Unregister();
                        Program.game.xRenderMaster.RegisterGUIRenderComponent(Program.game.xHUD);

						// Id 12 ends by putting the cutscene at state 1000 with its counter reset;
						// id 13 does the same for state 1020.
						iElmevoCutsceneState = 1000;
						iElmevoCutsceneCounter = 0;

					}
					//Events
					else if (byInstructionID == 13)
					{

						iElmevoCutsceneState = 1020;
						iElmevoCutsceneCounter = 0;


					}
					else if (byInstructionID == 14)
					{

						// Starts a fade-in watcher on rcDarkness with a length argument of 300.
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcDarkness, 300, 1, 0), true);


					}
					else if (byInstructionID == 15)
					{

						// The text gets its own new Camera and is anchored at its centre on (320,
						// 180).
						OutlineTextRenderComponent xDevellopTextRenderComponent = new OutlineTextRenderComponent("A game by Brightfield Games", FontManager.Bold10, new Vector2(320, 180), Color.White, Color.Black, new Vector2(0.5f, 0.5f));
						xDevellopTextRenderComponent.xCamera = new Camera();
						Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xDevellopTextRenderComponent);
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xDevellopTextRenderComponent, 80, 1, 0), true);


					}
					else if (byInstructionID == 16)
					{

						// rcDarkness is unregistered before its transform and camera change, then
						// registered again in the sorted layer at the origin with virtual height
						// 700. TaiMing_Sizou's render height of 1000 is above that value.
						rcDarkness.Unregister();
						rcDarkness.xTransform = new TransformComponent(Vector2.Zero);
						rcDarkness.xCamera = CAS.StaticCamera;
						Program.game.xRenderMaster.RegisterSortedRenderComponent(rcDarkness);
						rcDarkness.fVirtualHeight = 700;

						CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_Sizou).GetRenderComponentIfAny().fVirtualHeight = 1000;


					}
					else if (byInstructionID == 17)
					{

						// Fades rcDarkness from its current alpha to the alpha given as the first
						// parameter, over a length argument of 120.
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcDarkness, 120, afParams[0], rcDarkness.fAlpha), true);


					}
					else if (byInstructionID == 18)
					{

						// This text is anchored at its bottom centre on Y 136, and the red text
						// from id 19 at its top centre on Y 196, so the two lines sit 60 units
						// apart around the same X of 330.
						SpriteFont zFont = CAS.GetAppropriateFont("DialogueSnippets", "ArcadeModeEndingText02", FontManager.FontType.Bold10);
						xTextRC_AndHisNameShallBe = new OutlineTextRenderComponent(CAS.GetLibraryText("DialogueSnippets", "ArcadeModeEndingText02"), zFont, new Vector2(320 + 10, 136), Color.White, Color.Black, new Vector2(0.5f, 1));
						xTextRC_AndHisNameShallBe.xCamera = new Camera();
						Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xTextRC_AndHisNameShallBe);
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xTextRC_AndHisNameShallBe, 80, 1, 0), true);


					}
					else if (byInstructionID == 19)
					{

						SpriteFont zFont = CAS.GetAppropriateFont("DialogueSnippets", "ArcadeModeEndingText03", FontManager.FontType.Bold10);
						xTextRC_ZhamlaMeer = new OutlineTextRenderComponent(CAS.GetLibraryText("DialogueSnippets", "ArcadeModeEndingText03"), zFont, new Vector2(320 + 10, 196), Color.Red, Color.Black, new Vector2(0.5f, 0));
						xTextRC_ZhamlaMeer.xCamera = new Camera();
						Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xTextRC_ZhamlaMeer);
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xTextRC_ZhamlaMeer, 80, 1, 0), true);


					}
					else if (byInstructionID == 20)
					{

						// Both fields must have been set by ids 18 and 19 first; the second fade
						// takes an extra argument of 180.
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xTextRC_AndHisNameShallBe, 120, 1, 0), true);
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xTextRC_ZhamlaMeer, 120, 180, null, 1, 0), true);


					}
					else if (byInstructionID == 21)
					{

						// The game-over options are set before _State_GameOver is called so that
						// call sees them. The flag is added only afterwards, so the first exit
						// gets the "Stop" theme and later exits get the music-box theme.
						Program.game.xStateMaster.xGameOverControl.bDoNotTintNextGameOver = true;

						if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.DialogueSnippets_Character_Zhamla_ArcadeFirstExit))
						{
							Program.game.xStateMaster.xGameOverControl.sOverrideGameOverThemeNextGameOver = "ZhamlaMusicBox";
						}
						else
						{

							Program.game.xStateMaster.xGameOverControl.sOverrideGameOverThemeNextGameOver = "Stop";

						}
						
						CAS.RogueLikeSession.bHasTimeShiftCrystal = false;

						




						Program.game._State_GameOver();

						CAS.WorldRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID.DialogueSnippets_Character_Zhamla_ArcadeFirstExit);

						// Each active spell instance gets OnDestroy before the dictionary is
						// cleared.
						foreach (ISpellInstance xSpellInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
						{

							xSpellInstance.OnDestroy();

						}

						Program.game.xEntityMaster.dixActiveSpellInstances.Clear();

					}
					else if (byInstructionID == 22)
					{

						Program.game.xCutsceneMaster.bBreak = false;


					}
					//Open divan?
					else
					if (byInstructionID == 100)
					{

						(Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"] as SortedAnimated).xRenderComponent.AsAnimated().SwitchAnimation(5);

					}
					//The elmevo stuff
					else if (byInstructionID == 101)
					{

						iElmevoCutsceneState = 1;
						iElmevoCutsceneCounter = 0;

					}
					else if (byInstructionID == 102)
					{

						// The pixel-explosion watcher takes Divan's render component first; the
						// component is then unregistered, leaving only the explosion drawn.
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion((Program.game.xLevelMaster.dsxNamedEntities["Divan"] as StaticEnvironment).xRenderComponent, 0, 2, 0.95f, 5, 15, false), true);
						(Program.game.xLevelMaster.dsxNamedEntities["Divan"] as StaticEnvironment).xRenderComponent.Unregister();

					}
					else if (byInstructionID == 103)
					{

						// Starts the apple's flight with a fresh counter and an initial Y velocity
						// of -2, placing the apple at the boss position plus (-34, -37).
						dsxArbitraryCounters["AppleFly"] = new StateAndCount();

						dsfArbitraryValues["AppleYVelocity"] = -2;

						(Program.game.xLevelMaster.dsxNamedEntities["Apple"] as SortedAnimated).xTransform.v2Pos = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo).xTransform.v2Pos + new Vector2(-34, -37);

					}
					else if (byInstructionID == 104)
					{


						// Restores the alpha that id 4 set to 0 and spawns the appear-smoke effect
						// at the bishop with virtual height 2.
						SortedAnimated xCurBishop = Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"] as SortedAnimated;

						xCurBishop.xRenderComponent.fAlpha = 1;


						Program.game._EffectMaster_AddEffect(new SortedAnimated(xCurBishop.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 2;

					}
					else if (byInstructionID == 105)
					{

						// Also records the "GoddessIntroPlayed" string flag in the session data.
						dsxArbitraryCounters["BishopParticles"] = new StateAndCount();


						Program.game.xGameSessionData.hsActiveStringFlags.Add("GoddessIntroPlayed");

					}
					else if (byInstructionID == 106)
					{

						// Removing the counter ends the bishop particle phase that id 105 started.
						dsxArbitraryCounters.Remove("BishopParticles");

						(Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"] as SortedAnimated).xRenderComponent.AsAnimated().SwitchAnimation(4);


					}
					//The zhamla stuff
					else if (byInstructionID == 107)
					{

                        // A chat bubble is created and its render component unregistered, so it is
                        // drawn only through the rift component and as the distortion haze area.
                        // The rift's fade watcher gets 10 and iDur - 10 (100), tying it to the
                        // bubble's 110 duration.
                        int iDur = 110;
						Vector2 v2 = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo).xTransform.v2Pos + new Vector2(-49, -13);

						Watchers.ArbitraryChatBubble zChatBubble = new Watchers.ArbitraryChatBubble(v2, "Asdasd", true, 120, iDur, true, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
						Program.game._EntityMaster_AddWatcher(zChatBubble, true);
						zChatBubble.xChatRC.Unregister();

						GoddessAdvancedRiftRC xGoddessAdvancedRift = new GoddessAdvancedRiftRC(v2, (zChatBubble.xChatRC), CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"));
						Program.game.xRenderMaster.RegisterAboveSorted(xGoddessAdvancedRift);

						Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xGoddessAdvancedRift, 10, iDur - 10, null, 1, 0), true);

						// A new DistortionControl replaces whatever the render master held, with
						// its haze limited to the bubble's render component.
						Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
						Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(zChatBubble.xChatRC);
						Program.game.xRenderMaster.xDistortions.bEffectOn = true;
						Program.game.xRenderMaster.xDistortions.fDistortGrade = 0.05f;

						CAS.Camera.SetShake(30);

					}
					else if (byInstructionID == 108)
					{

						// Same as id 107, but centred on the boss position itself, with a zoom 10
						// units above it and a laugh cue added.
						int iDur = 110;
						Vector2 v2 = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo).xTransform.v2Pos;

						Watchers.ArbitraryChatBubble zChatBubble = new Watchers.ArbitraryChatBubble(v2, "Asdasd", true, 120, iDur, true, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
						Program.game._EntityMaster_AddWatcher(zChatBubble, true);
						zChatBubble.xChatRC.Unregister();

						GoddessAdvancedRiftRC xGoddessAdvancedRift = new GoddessAdvancedRiftRC(v2, (zChatBubble.xChatRC), CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"));
						Program.game.xRenderMaster.RegisterAboveSorted(xGoddessAdvancedRift);

						Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xGoddessAdvancedRift, 10, iDur - 10, null, 1, 0), true);

						Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
						Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(zChatBubble.xChatRC);
						Program.game.xRenderMaster.xDistortions.bEffectOn = true;
						Program.game.xRenderMaster.xDistortions.fDistortGrade = 0.05f;

						Program.game.xRenderMaster.xCoolZoomControls.Enter(v2 + new Vector2(0, -10), 50, 5, 50, 2, 0.3f, 0.1f);

						CAS.SoundSystem.PlayInterfaceCue("ElmevoLaugh_Test");

						CAS.Camera.SetShake(30);


					}
					else if (byInstructionID == 109)
					{

						// Zooms on a point 30 units above the bishop.
						Program.game.xRenderMaster.xCoolZoomControls.Enter((Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"] as SortedAnimated).xTransform.v2Pos + new Vector2(0, -30), 10, 5, 30, 2, 0.15f, 0.08f);

					}


			}
		}
}
