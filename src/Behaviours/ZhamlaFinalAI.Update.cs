using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Color = Microsoft.Xna.Framework.Color;
using SoG;

namespace Behaviours {
	public partial class ZhamlaFinalAI : EnemyBehaviour
	{
		/// <summary>
		/// Runs once per frame. iCounter is the shared frame clock for whichever action is active;
		/// each branch reads it and moves to the next action by changing enCurrentAction and
		/// resetting iCounter, often to a negative value that acts as a pause before Chillin picks
		/// a new action.
		/// </summary>
		public override void OnUpdate() {

			// Nothing runs while the boss is inactive, not even the target indicator or the death
			// cutscene.
			if (bActive == false) return;

			// Falls back to the main character when no player is locked on. Later code reads
			// xPlayerLockedOnto.xTransform every frame, so it must never be null past this point.
			if (xPlayerLockedOnto == null) {
				xPlayerLockedOnto = SoG.Program.game.xGameSessionData.xMainCharacter.xEntity;
			}

			int iStartHoverPeriod = 40;
			// Makes the target indicator bob with a 40-frame period. The phase is the global frame
			// count mod 40, divided by 40, which gives 0 to just under 1 and is scaled to at most
			// 10 pixels.
			xTargetIndicator.xRenderComponent.v2OffsetRenderPos.Y = Utility.Percent_RealAndragrad(Program.game.xStateMaster.iInGameFrameUpdates % iStartHoverPeriod / (float)iStartHoverPeriod)*10f;
			// Assigns the locked player's TransformComponent object itself, not a copy of its
			// position, so the indicator is drawn wherever that player stands. Because this runs
			// every frame, a change of xPlayerLockedOnto moves the indicator on the very next
			// update.
			xTargetIndicator.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;

			// iCounter goes up before any branch reads it, so a value set to 0 during this frame
			// is first read as 1. This is why many triggers test for == 1.
			iCounter++;



			#region Death Cutscene
			// While bGonnaDie is set, the death cutscene takes over the whole update and always
			// returns at its end, so none of the combat logic below runs.
			if (bGonnaDie) {

				// Dying_Start never changes enCurrentAction itself. After its last scripted step
				// at frame 60 it keeps applying the decaying push every frame, and later death
				// phases read objects it stores, such as the DeathOverlayRec overlay made at frame
				// 45.
				if (enCurrentAction == Action.Dying_Start) {
					// A negative counter is a lead-in. Every other frame of it, the game pauses
					// for one frame, which gives a stutter before the sequence starts.
					if (iCounter < 0) {
						// C# remainder keeps the sign of the left operand, so the counter is
						// negated first; iCounter % 2 on an odd negative number would give -1 and
						// never match. With this form, counters -5, -3 and -1 pause the game for a
						// frame, while -4 and -2 do not.
						if (-iCounter % 2 == 1) {
							Program.game.xStateMaster.iPauseFor = 1;
						}
						// Returning here also skips the blinks, the push and the overlay steps
						// below until the counter has climbed back to 0.
						return;
					}


					// iCounter is raised before this point, so 0 is read only when this phase was
					// entered at -1 or lower; a phase entered at 0 reads 1 first and never plays
					// this cue. The stored cue is stopped later, at frame 60 of
					// Dying_ReachedFallDownPos, when the second part of the sequence starts.
					if (iCounter == 0) {
						dsoVariables["DeathScream"] = CAS.SoundSystem.PlayTrackableInterfaceCue("Zhamla_DeathSequencePart1a");
					}

					int iNumberOfBlinks = 3;
					int iPeriod = 4;
					// Spawns a blink effect every 4 frames, at counter 1, 5, 9 and 13, which is
					// 3*4+1. The texture suffix cycles by (iCounter/4)%3: 1->"", 5->"B", 9->"C",
					// 13->"".
					if (iCounter%iPeriod == 1 &&
						iCounter <= iNumberOfBlinks*iPeriod+1) {
						int type = (iCounter/iPeriod)%3;
						string addString = "";
						if (type == 1) {
							addString = "B";
						} else if (type == 2) {
							addString = "C";
						}
						SortedAnimated saBlink;
						// Each blink spawns at a random spot near the boss's upper body: Next(20)
						// returns 0 to 19, so X runs from -10 to +9, and Next(45) returns 0 to 44,
						// so Y runs from -50 to -6 relative to the boss position.
						saBlink = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(
                                xOwner.xTransform.v2Pos + new Vector2(-10 + CAS.RandomInVisual.Next(20), -50 + CAS.RandomInVisual.Next(45)),
                                new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/SarkofagEffect" + addString), new Vector2(43 + 21, 38 + 5), 4, 9, 43 + 43 + 43, 38 + 43 + 6)));
						// A virtual height of 100 raises the blink in the sorted draw order, the
						// same property used further down to lift the boss and the players above
						// the dark overlay.
						saBlink.xRenderComponent.fVirtualHeight = 100;
						// Each blink plays at its own random speed between 0.8 and 1.2 times
						// normal, so the three blinks do not end on the same frame.
						saBlink.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + (float)CAS.RandomInVisual.NextDouble() * 0.4f;
					}

					// Fires at frame 24, which is 3 blinks * 4 + 12.
					if (iCounter == iNumberOfBlinks*iPeriod + 12) {
						// Frame 24 never coincides with a blink, because 24 % 4 is 0 rather than
						// 1, so the animation switch and the last blink always fall on separate
						// frames.
						xOwner.xRenderComponent.SwitchAnimation(2000);
					}

					// Fades out any echo or inferno overlays left over from the attack that was
					// interrupted. The echo overlay key is removed here; the orange one is kept so
					// Dying_FlyingUp can check it again.
					if (iCounter == 30) {
						if (dsoVariables.ContainsKey("EchoOverlay")) {
							RectangleRenderComponent xEcho = (RectangleRenderComponent)dsoVariables["EchoOverlay"];
							Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xEcho, 40, xEcho.fAlpha, 0f));
							dsoVariables.Remove("EchoOverlay");
						}
						if (dsoVariables.ContainsKey("OrangeOverlay")) {
							RectangleRenderComponent xOrange = (RectangleRenderComponent)dsoVariables["OrangeOverlay"];
							Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xOrange, 30, 20, null, xOrange.fAlpha, 0f));
						}
						// The null and bEffectOn checks cover the case where no echo attack ever
						// created a distortion control, or where the distortion is already
						// switched off.
						if (Program.game.xRenderMaster.xDistortions != null && Program.game.xRenderMaster.xDistortions.bEffectOn) {
							Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutDistortions(0.001f));
						}
						
					}

					// From frame 12 the boss is pushed along v2DeathPushDir, decaying by 0.92 each
					// frame. The total drift comes to about 12.5 times the starting vector.
					if (iCounter >= 12) {
						xOwner.xTransform.v2Pos += v2DeathPushDir;
						v2DeathPushDir *= 0.92f;
					}

					
					// Three lightning strips 223 pixels wide are laid edge to edge at X 0, 223 and
					// 446, spanning X 0 to 669, on a row 70 pixels above the boss.
					if (iCounter == 45) {
						string sFlavorPath = "Sprites/NPC/Main/Rival/";
						int iLightningAmount = 3;
						for (int i = 0; i < iLightningAmount; i++) {
							Animation anLightning = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(sFlavorPath + "Flavor/FinalScene/Ultimate Skill/Lightning"), new Vector2(), 2, 15, 223, 98, 0, 0, 5);
							SoG.Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(new Vector2(223 * i, xOwner.xTransform.v2Pos.Y - 70), anLightning, new Vector2(0, 0), 100));
						}

						// Screen-space overlay: it gets its own Camera and a high virtual height.
						// The boss and every player are raised to height 500 so they draw above
						// it.
						RectangleRenderComponent blackOverlay = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
						// The overlay starts fully transparent and only becomes visible through
						// the FadeInRenderComponent watcher added on the next line.
						blackOverlay.fAlpha = 0f;
						blackOverlay.xCamera = new Camera();
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(blackOverlay, 4, 0.6f, 0f));
						blackOverlay.xTransform = new TransformComponent(new Vector2(0, 200));
						blackOverlay.fVirtualHeight = 500;
						SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(blackOverlay);
						// Dying_FlyingUp reads this key at its frame 1 with an as-cast and uses
						// the result at once, so frame 45 of this phase must have run before that
						// phase begins.
						dsoVariables["DeathOverlayRec"] = blackOverlay;

						xOwner.xRenderComponent.fVirtualHeight = 500;
						foreach (PlayerView pv in Program.game.dixPlayers.Values) {
							pv.xEntity.xRenderComponent.fVirtualHeight = 500;
						}
					}

					if (iCounter == 60) {
						// The music stop and animation 2001 happen together at frame 60, fifteen
						// frames after the dark overlay appears and the render heights are raised.
						SoG.CAS.SoundSystem.StopSong(120);
						xOwner.xRenderComponent.SwitchAnimation(2001);
					}
				
				} else if (enCurrentAction == Action.Dying_FlyingUp) {

					// 18+2 frames after the dark overlay starts to fade, the boss and players are
					// dropped back to normal render height.
					int iOutBlinkDuration = 18 + 2;
					// The shockwave is centred 35 pixels above the boss's feet, about where its
					// body is drawn.
					if (iCounter == 4) {
						Program.game._EntityMaster_AddWatcher(new Watchers.CreateVisualShockwave(xOwner.xTransform.v2Pos + new Vector2(0, -35), 60));
					}

					// Frame 8 clears the playfield through the battle bagman, if one is present,
					// and cancels any inferno overlay that is still visible.
					if (iCounter == 8) {
						// _EntityMaster_GetBagmanOfType can return null, and every use of the
						// battle bagman in this method checks for that before calling it.
						Bagmen.EndGame_ZhamlaBattle btZhamla = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
						if (btZhamla != null) {
							btZhamla.ClearPlayfield(true);
							// ClearPlayfield(true) runs before OnInstruction(3), so the playfield
							// is cleared before the bagman receives the instruction.
							btZhamla.OnInstruction(3);
						}

						if (dsoVariables.ContainsKey("OrangeOverlay")) {
							RectangleRenderComponent xOrange = (RectangleRenderComponent)dsoVariables["OrangeOverlay"];
							if (xOrange.fAlpha > 0f) {
								Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutDistortions(0.001f));
								Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xOrange, 30, 20, null, xOrange.fAlpha, 0f));
							}
						}
					}

					// Frame 1 is the first frame read after this phase is entered at 0, so the
					// dark overlay stored as DeathOverlayRec starts fading out at once, over 8
					// frames.
					if (iCounter == 1) {
						RectangleRenderComponent blackOverlay = dsoVariables["DeathOverlayRec"] as RectangleRenderComponent;
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(blackOverlay, 8, blackOverlay.fAlpha, 0f));
					} else if (iCounter == 1 + iOutBlinkDuration) {
						xOwner.xRenderComponent.fVirtualHeight = 0;
						foreach (PlayerView pv in Program.game.dixPlayers.Values) {
							pv.xEntity.xRenderComponent.fVirtualHeight = 0;
						}
					}



					// Shake ramps linearly to 36 over the first 20 frames, holds 36 until frame
					// 30, then stays at 26.
					if (iCounter <= 30) {
						// For example, frame 10 gives 36 × 10/20 = 18, and frame 25 gives 36 ×
						// min(1, 1.25) = 36, the held maximum.
						CAS.Camera.SetShake((int)(36f * Math.Min(1f, iCounter / 20f)));
					} else {
						CAS.Camera.SetShake(26);
					}



					// The upward float only applies while fAccelFac is positive. It moves 2px at
					// frame 0, with the step shrinking linearly to 0 at frame 30.
					float fAccelFac = 1f - iCounter / 30f;
					// Counting from frame 1, the steps add up to 2 × (29 − 14.5) = 29 pixels of
					// rise over frames 1 to 29; from frame 30 the factor is 0 or below and the
					// sprite stops rising.
					if (fAccelFac > 0) { 
						xOwner.xRenderComponent.v2OffsetRenderPos.Y -= fAccelFac * 2f;
					}

					if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel) {
						// The HUD fades out over 90 frames. Past frame 90 the alpha goes negative;
						// it is never clamped here.
						Program.game.fHUDRenderAlpha = 1f - Math.Max(0, iCounter / 90f);
					}
					if (iCounter > 80) {
						// Particle attempts grow by one every 12 frames after frame 80, and each
						// attempt has a 1-in-20 chance. The effect is picked from 9 consecutive
						// enum values starting at the Earth particle.
						int amount = 1 + (iCounter-80)/12;
						for (int i = 0; i < amount; i++) {
							if (CAS.RandomInVisual.Next(20) == 0) {
								// Relies on the 9 elemental particle effects being contiguous in
								// the enum, starting at Earth.
								SortedAnimated.SortedAnimatedEffects eff = (SortedAnimated.SortedAnimatedEffects)((int)SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Earth + CAS.RandomInVisual.Next(9));
								// The render offset is added so the particles gather on the
								// floating sprite rather than on the boss's ground position.
								Vector2 v2Origin = xOwner.xTransform.v2Pos + new Vector2(0, -33) + xOwner.xRenderComponent.v2OffsetRenderPos;
								Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
								float fSpeed = 1f + (float)CAS.RandomInVisual.NextDouble() * 1f;
								int iMoveTime = 40 + CAS.RandomInVisual.Next(12);
								// Each particle starts iMoveTime pixels back along v2Dir from the
								// eye and moves along +v2Dir, so it travels toward and through
								// that point instead of flying out from it.
								Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Origin - v2Dir * iMoveTime, eff, v2Dir * fSpeed, iMoveTime));
							}
						}
					}

					// Fires when iCounter%10 == 1 past frame 140, so at 141, 151 and so on.
					if (iCounter > 140 && iCounter%(6+4) == 1) {
						// The purple ghost is lifted to virtual height 100 in the draw order, the
						// same as the blink effects of Dying_Start.
						Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.Purple, 0.03f, 0.5f)).xRenderComponent.fVirtualHeight = 100;
					}


					// After frame 60 the boss is pulled toward the fixed fall point (325,370).
					// Step = max(0.35, dist/100), capped at iCounter/24. For example, at frame 72
					// and 200px away the step is min(2, 3) = 2px.
					if (iCounter > 60) {
						Vector2 v2Pull = new Vector2(325, 370);
						float RBM_fStartDist = Vector2.Distance(v2Pull, xOwner.xTransform.v2Pos);
						float fMoveDist = Math.Max(0.35f, RBM_fStartDist / 100f);
						fMoveDist = Math.Min(fMoveDist, iCounter / 24f);
						Vector2 RBM_v2MoveDir = Utility.Normalize(v2Pull - xOwner.xTransform.v2Pos);
						// When the remaining distance is no more than one step, the boss snaps
						// exactly onto the fall point instead of stepping past it, and the next
						// phase begins with counter 0.
						if (RBM_fStartDist > fMoveDist) {
							xOwner.xTransform.v2Pos += RBM_v2MoveDir * fMoveDist;
						} else {
							xOwner.xTransform.v2Pos = v2Pull;
							enCurrentAction = Action.Dying_ReachedFallDownPos;
							iCounter = 0;
						}

					
						// In the refight arena the pull is skipped and the next phase starts at
						// once, on the first frame past 60.
						if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel) {
							enCurrentAction = Action.Dying_ReachedFallDownPos;
							iCounter = 0;
						}
					}

				} else if (enCurrentAction == Action.Dying_ReachedFallDownPos) {
					// Recomputed each frame from the render offset, so the burst at frame 60
					// appears on the floating sprite and follows the further lift applied at frame
					// 64.
					Vector2 v2Eye = xOwner.xTransform.v2Pos + new Vector2(0, -33) + xOwner.xRenderComponent.v2OffsetRenderPos;

					// White flashes every 8 frames up to frame 30, then every 4 frames up to frame
					// 60.
					if (iCounter < 60-30 && iCounter % 8 == 1) {
						Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 4, 0));
					} else if (iCounter < 120-60 && iCounter%4 == 1) {
						Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 4, 0));
					}

					// bRivalFight stays true everywhere except in the refight arena, where the
					// else branch below clears it; it then chooses the burst variant, the
					// instruction timing and the hold length.
					bool bRivalFight = true;
					Bagmen.EndGame_ZhamlaBattle btZhamla = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
					if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel) {
						// Holds the counter at 55–60 until the bagman sets
						// iPauseInDeathCutsceneState to 1. This keeps the cutscene waiting on the
						// bagman without a separate flag here; if there is no bagman, it never
						// waits.
						if (btZhamla != null && iCounter == 60 && btZhamla.iPauseInDeathCutsceneState != 1) {
							iCounter -= 5;
						}
					} else {
						bRivalFight = false;
					}

					// On held frames the subtraction above runs first and leaves 55, so this block
					// fires only once, on the frame after the bagman has released the hold.
					if (iCounter == 60) {
						CAS.Camera.SetShake(52);

						CAS.SoundSystem.PlayInterfaceCue("Zhamla_DeathSequencePart1b");
						// Stops the death scream started at frame 0 of Dying_Start, if that cue
						// was stored, so the two parts of the sequence do not overlap.
						if (dsoVariables.ContainsKey("DeathScream")) {
							(dsoVariables["DeathScream"] as SoundSystem.CueWrapper).Stop();
						}

						// The refight arena uses the short 9-delay burst; the main fight uses the
						// 20-delay "B" variant.
						if (!bRivalFight) {
							SortedAnimated saBlink;
							saBlink = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(
                                    v2Eye,
                                    new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/SarkofagEffectX2"), new Vector2(64, 43) * 2f, 4, 9, 43 * 6, 38 * 6)));
							saBlink.xRenderComponent.fVirtualHeight = 100;
						} else { //if it is the Rival version
							SortedAnimated saBlink;
							saBlink = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(
                                    v2Eye,
                                    new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/SarkofagEffectX2B"), new Vector2(64, 43) * 2f, 4, 20, 43 * 6, 38 * 6)));
							saBlink.xRenderComponent.fVirtualHeight = 100;
						}

					}

					// Frame 64 comes four frames after the burst at 60.
					if (iCounter == 60+4) {
						// Narrows only the X scale of the shadow to match the new pose. The Y
						// scale is kept.
						rcShadow.v2Scale = new Vector2(rcShadow.v2Scale.X*0.7f, rcShadow.v2Scale.Y);

						xOwner.xRenderComponent.SwitchAnimation(2020);
						// Lifts the sprite 21 more pixels for the new pose; a more negative Y
						// offset draws higher, as in the float earlier in the cutscene.
						xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 21;

						// In the refight arena OnInstruction(4) is sent here, at frame 64; the
						// main fight sends the same instruction at frame 96 instead.
						if (!bRivalFight && btZhamla != null) {
							btZhamla.OnInstruction(4);
						}
					}

					// Only the main fight, the rival version, reaches the zoom at frame 96. The
					// refight flags the boss defeated here.
					if (bRivalFight && iCounter == 120-24) {
						Program.game.xRenderMaster.xCoolZoomControls.Enter(xOwner.xTransform.v2Pos, 40, 5, 64, 1, 0.2f, 0.1f);
						CAS.Camera.SetShake(60);
						if (btZhamla != null) {
							btZhamla.OnInstruction(4);
						}

						xOwner.xRenderComponent.SwitchAnimation(2024);
						if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel) {
							xOwner.bDefeated = true;
						}
					}

					// Frame 102 follows animation 2024 by six frames, within the zoom started at
					// 96.
					if (iCounter == 120-24+6) {
						xOwner.xRenderComponent.SwitchAnimation(2021);
					}

					if (iCounter == 180) {
						xOwner.xRenderComponent.SwitchAnimation(2023);
					}

					// The rival fight holds the pose for 240 frames; the refight uses 210.
					if (iCounter == (bRivalFight ? 240 : 210)) {
						// The counter restarts for Dying_FallingDown, which uses iCounter itself
						// as the growing fall speed.
						xOwner.xRenderComponent.SwitchAnimation(2030);
						enCurrentAction = Action.Dying_FallingDown;
						iCounter = 0;
					}

				} else if (enCurrentAction == Action.Dying_FallingDown) {

					// The fall accelerates: each frame adds iCounter/8 pixels until the render
					// offset reaches ground level, 0.
					xOwner.xRenderComponent.v2OffsetRenderPos.Y += iCounter/8f;

					// Because the speed grows by 1/8 pixel per frame, n frames cover n(n+1)/16
					// pixels; an offset of -50 reaches 0 after 28 frames, since 28 × 29 / 16 =
					// 50.75.
					if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0) {
						// The offset is clamped to exactly 0 so the sprite rests on its ground
						// line even when the last step overshoots.
						xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
						enCurrentAction = Action.Dying_Fallen_NoControl;
						iCounter = 0;

						// The shadow is unregistered here, so rcShadow must be registered when
						// this path runs.
						rcShadow.Unregister();

						xOwner.xRenderComponent.SwitchAnimation(2033);
						if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel) {
							Bagmen.EndGame_ZhamlaBattle btZhamla = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
							if (btZhamla != null) {
								btZhamla.OnInstruction(5);
							}
						} else {
							// In the refight arena the boss sprite fades from alpha 1 to 0; the
							// main fight instead hands over to the battle bagman with instruction
							// 5.
							Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xOwner.xRenderComponent, 120, 70, xOwner, 1f, 0f));
						}
					}
				
				}
				// Every death phase ends here, so the shared timers and action branches below
				// never run while bGonnaDie is set.
				return;
			}//end of death cutscene
			#endregion



			// "Wait" holds all logic below while iCounter is negative. It clears itself once the
			// counter reaches 0.
			if (sSubAction == "Wait") {
				if (iCounter >= 0) {
					sSubAction = "";
				} else {
					// Returning here also halts every timer below, such as the thorn, lightning
					// and heal counters, for as long as the counter stays negative.
					return;
				}
			}



			// The server samples the worst client frame delay once, at frame 20, capped at 8. The
			// "init" key stops it from running again.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server &&
				iCounter == 20 && //must make sure that variables coming from the FinalTower_Boss_Zhamla initialize before this
				!dsoVariables.ContainsKey("init")) {
				SetWorstClientDelay(System.Math.Min(8, CAS.FrameDelayOfWorstClient));
				dsoVariables["init"] = true;
			}

			if (dsoVariables.ContainsKey("PotionStealRefreshCheck")) {
				// Countdown stored in dsoVariables. When it reaches 0 it forces the potion-steal
				// prepare, starting at frame 20, unless the steal is already running.
				int iCheck = (int)dsoVariables["PotionStealRefreshCheck"];
				iCheck--;
				dsoVariables["PotionStealRefreshCheck"] = iCheck;

				if (iCheck == 0) {
					dsoVariables.Remove("PotionStealRefreshCheck");
					if (enCurrentAction != Action.StealHealthPot_Go) {
						enCurrentAction = Action.StealHealthPot_Prepare;
						// The counter is set to 20 and read as 21 next frame, so
						// StealHealthPot_Prepare reaches its vanish step at 30 ten frames later.
						iCounter = 20;
					}
				}
			}

			// After a summon crash-down, slides the boss HP bar back up by 1px per frame until its
			// offset is 0.
			if (dsoVariables.ContainsKey("CrashAfterSummon")) {
				// This undoes the summon transition, which pushes the same HP bar offset down by 1
				// pixel per frame until it reaches 50.
				if ((xOwner as Boss).xHPRenderComponent.v2OffsetRenderPos.Y > 0) {
					(xOwner as Boss).xHPRenderComponent.v2OffsetRenderPos.Y -= 1f;
				}
			}

			if (dsoVariables.ContainsKey("RestoreColor")) {
				// Countdown: when it reaches 0 the render color effect is removed and color
				// changes are locked again.
				int iRestoreCountdown = (int)dsoVariables["RestoreColor"];
				iRestoreCountdown--;
				dsoVariables["RestoreColor"] = iRestoreCountdown;

				if (iRestoreCountdown == 0) {
					dsoVariables.Remove("RestoreColor");
					xOwner.xRenderComponent.ClearEffect();
					// The colour effect and the colour-change permission are cleared on the same
					// frame, the same pairing the blink slash uses when its colour flash ends.
					xOwner.bAllowColorChange = false;
				}
			}



			if (dsoVariables.ContainsKey("OpeningWait") ||
				dsoVariables.ContainsKey("OpeningWaitEffects")) {
				// During an opening wait, spawns green flame and drifting ghost effects every 12
				// frames. Frames -40 to 0 are skipped.
				if (iCounter < -40 || iCounter > 0) {
					// Adding 65536 keeps the index positive, so % 12 gives the same phase for
					// negative counters. For example, -47 gives 65489, and 65489 % 12 == 5.
					int iIndex = iCounter + 65536;

					// 65536 leaves a remainder of 4 when divided by 12, so this matches counters
					// 9, 21, 33 and so on, and below -40 it matches -51, -63 and so on; counter 9
					// gives 65545, and 65545 % 12 == 1.
					if (iIndex % 12 == 1) {
						Vector2 v2PosTemp = xOwner.xTransform.v2Pos + new Vector2(-15 + CAS.RandomInVisual.Next(30), -25 + CAS.RandomInVisual.Next(25));
						SortedAnimated saTemp =
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2PosTemp, SortedAnimated.SortedAnimatedEffects.BurningParticle_Green, RenderMaster.SubRenderLayer.AboveSorted));
						// The green flame is drawn at 65% of its normal alpha.
						saTemp.xRenderComponent.fAlpha *= 0.65f;
					}

					

					// Uses the same test as the flame above, so the ghost image and the flame
					// always appear on the same frames.
					if (iIndex % 12 == 1) {
						Vector2 v2direction = new Vector2(0,-1);
						// The ghost drifts upward, turned by a random angle between -0.2 and +0.2
						// radians, and is scaled to 0.38 pixels per frame.
						v2direction = Utility.RotateDirectionVector(v2direction, -0.2f + 0.4f * (float)CAS.RandomInVisual.NextDouble());
						v2direction *= 0.38f;

						SoG.Program.game._EffectMaster_AddEffect(
							new VFX_GenericGhostImage_MemoryVersion(
								xOwner.xTransform.v2Pos,
								xOwner.xRenderComponent,
								0.01f,
								0.3f,
								v2FlowDir: v2direction));
					}
				}
			}



			// This countdown runs before the thorn block below tests it for 0, so a spike sound
			// played this frame blocks further spike sounds for the next 8 frames.
			if (iThornSpawnSoundDelay > 0) {
				iThornSpawnSoundDelay--;
			}

			// Clears inferno background pieces and removes the inferno wall collider 120 frames
			// after the inferno ends.
			if (iCleanUpAfterInfernoIn > 0) {
				iCleanUpAfterInfernoIn--;
				if (iCleanUpAfterInfernoIn == 0) {
					// The inferno background pieces and the wall collider go at the same moment,
					// 120 frames after the host ends FireWind_Go.
					lxInfernoWindBackgroundPieces.Clear();
					if (dsoVariables.ContainsKey("InfernoWallCol")) {
						Program.game.xCollisionMaster.UnregisterStaticCollider(dsoVariables["InfernoWallCol"] as Collider);
					}
				}
			}



			// A countdown set above 0 calls CreateLightningFiesta once, on the frame it reaches 0;
			// a value of 0 or below does nothing.
			if (iCountdownBetweenLightningFiestas > 0) {
				iCountdownBetweenLightningFiestas--;
				if (iCountdownBetweenLightningFiestas == 0) {
					CreateLightningFiesta();
				}
			}



			// While iHelixLightningDelayCompensation is above 0, the helix lightnings update twice
			// per frame. This spends the compensation by catching up one frame at a time.
			if (lxHelixLightnings.Count > 0) {
				int update = 1;
				if (iHelixLightningDelayCompensation > 0) {
					update = 2;
					iHelixLightningDelayCompensation--;
				}
				for (int i = 0; i < update; i++) {
					for (int j = 0; j < lxHelixLightnings.Count; j++) {
						// Each helix lightning is updated with this AI passed in, and is taken out
						// of the list once it sets bDestroy.
						lxHelixLightnings[j].Update(this);
						if (lxHelixLightnings[j].bDestroy) {
							// The index is decremented after removal so the next item, which has
							// shifted into this slot, is not skipped.
							lxHelixLightnings.RemoveAt(j--);
						}
					}
				}
			}



			// Plays the lightning storm cue once, on the frame this countdown reaches 0.
			if (iCountDownUntilLightningSound > 0) {
				iCountDownUntilLightningSound--;
				if (iCountDownUntilLightningSound == 0) {
					Program.game.xSoundSystem.PlayInterfaceCue("ZhamlaBattle_LightningStorm");
				}
			}



			// A nonzero value means the heal effect is playing. A sparkle spawns every 6 frames,
			// and the counter goes back to 0 after 45.
			if (iHealEffectCounter > 0) {
				// If the effect is started at 1, sparkles appear at 2, 8, 14, 20, 26, 32, 38 and
				// 44, eight in all, and the counter drops back to 0 on the frame it reaches 46.
				iHealEffectCounter++;
				if (iHealEffectCounter % 6 == 2) {
					SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_HealEffect, RenderMaster.SubRenderLayer.Unregistered));

					// Each sparkle is placed in a box around the boss: Next(24) puts X between -12
					// and +11, and -Next(22) puts Y between -21 and 0 pixels.
					sa.xRenderComponent.v2OffsetRenderPos = new Vector2(-12, 0) + new Vector2(CAS.RandomInVisual.Next(24), -CAS.RandomInVisual.Next(22));
					sa.xRenderComponent.fVirtualHeight = 5;
					// Each sparkle plays one of animations 0 to 3, chosen at random.
					sa.xRenderComponent.AsAnimated().SwitchAnimation((ushort)CAS.RandomInVisual.Next(4));
				}
				if (iHealEffectCounter > 45) {
					iHealEffectCounter = 0;
				}
			}



			// Each pending thorn spawns when the shared counter equals its own delay. Before that,
			// it emits an earth particle whenever (counter+delay)%12 is 0.
			if (iThornsGonnaSpawnCounter > 0) {
				// The counter is raised before any delay is compared, so a delay must be larger
				// than the value the counter was started from, or that thorn never spawns.
				iThornsGonnaSpawnCounter++;
				
				for (int i = 0; i < liThornSpawnDelays.Count; i++) {
					int iDelay = liThornSpawnDelays[i];

					if (iThornsGonnaSpawnCounter != iDelay) {
						// For example, a thorn with delay 30 gives off earth particles at counters
						// 6 and 18, where counter + 30 is a multiple of 12, and spawns at 30.
						if ((iThornsGonnaSpawnCounter + iDelay) % 12 == 0) {
							SpawnEarthParticle(lv2ThornsGonnaSpawn[i], 0.3f);
						}

						continue;
					}

					// The rumble plays for the first thorn that lands while
					// bThornSpawnMadeEarthSpikeSound is false; later thorns skip it for as long as
					// the flag stays set.
					if (bThornSpawnMadeEarthSpikeSound == false) {
						bThornSpawnMadeEarthSpikeSound = true;

						SoG.Program.game.xSoundSystem.PlayCue("GiantThornWorm_DirtRumble", xOwner.xTransform.v2Pos);
					}

					// Post-increment: this thorn takes the current ID and the next thorn the
					// following one, so the thorns of a batch have consecutive IDs.
					ushort id = iThornSpawnStartID++;

					// Client-side creation is turned off around this call so the crate is created
					// only through this path, then turned back on.
					SoG.DynamicEnvironmentCodex.bClientCreationEnabled = false;
					// The thorn itself is a destructible physical crate placed at the stored
					// position; the difficulty line below sets how many hits it takes.
					CrateArchetype ca = (CrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment(id, SoG.DynamicEnvironmentCodex.ObjectTypes.OverlandDestructibleMediumCrate_Physical, lv2ThornsGonnaSpawn[i]);
					SoG.DynamicEnvironmentCodex.bClientCreationEnabled = true;
					// Thorns take 3 hits, or 4 on any difficulty above 0.
					ca.iTimesToHitBeforeDestroy = 3 + (CAS.DifficultySetting>0 ? 1 : 0);



					//spawn some earth particles around the landing spot
					for (int j = 0; j < 3; j++) {
						Vector2 v2Where = lv2ThornsGonnaSpawn[i];

						SpawnEarthParticle(v2Where, 1f);
					}



					//spawn the death spike
					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
						// Only non-client machines add the damaging explosion under the thorn;
						// clients still create the crate and the particles.
						_EnemySpells_ArbitraryCircularExplosion spell = (_EnemySpells_ArbitraryCircularExplosion)
							Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpell_ArbitraryCircularExplosion, ca, lv2ThornsGonnaSpawn[i], false);
						(spell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 8f;
						(spell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).SetWarp(new Vector2(1f, 0.7f));
						spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
						spell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;

						spell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
						spell.xAttackPhasePlayer.xStats.fArmorPenetration = ArmorPenetration;
						spell.xAttackPhasePlayer.xStats.fKnockBack = 25;
					}

					// Limits the spike sound to at most once per 8 frames when many thorns land
					// together.
					if (iThornSpawnSoundDelay == 0) {
						Program.game.xSoundSystem.PlayCue("ZhamlaBattle_EarthSpikeAppearSingle", lv2ThornsGonnaSpawn[i]);

						iThornSpawnSoundDelay = 8;
					}







					// Both lists are removed at the same index so positions and delays stay
					// paired. i-- revisits the item that shifts into this slot.
					lv2ThornsGonnaSpawn.RemoveAt(i);
					liThornSpawnDelays.RemoveAt(i);
					i--;
				}
				// Once every pending thorn has spawned, the counter returns to 0 and this whole
				// block stops running until the counter is set above 0 again.
				if (lv2ThornsGonnaSpawn.Count == 0) {
					iThornsGonnaSpawnCounter = 0;
				}
			}



			// Recover states that end on this index finish after 4 frames on higher difficulty, or
			// 8 otherwise.
			int iEarlyRecoveryIndex = CAS.DifficultySetting > 0 ? 4 : 8;
			// The debug value is read in tenths: a debug value of 1 becomes 0.1, which adds 3
			// frames to the attack dash startup (× 30) and 4 frames to the frosty summon (× 40)
			// further down.
			float fExtraMoveStartup = DebugKing.GetDebugFloat(DebugKing.DebugValueKeys.ZhamlaExtraMoveStartup) / 10f;



			//simple idle no action handling
			if (enCurrentAction == Action.Chillin) {


				// On difficulty 0 or below, idle lasts at least 10 frames before the host picks
				// the next action. Clients never pick actions; they wait for instructions.
				int iThreshold = 0 + (CAS.DifficultySetting <= 0 ? 10 : 0);
				// After a reset to 0 the counter is read as 1 next frame, so on difficulty above 0
				// the next action is picked on the first idle frame; a negative pause must first
				// count up past the threshold.
				if (iCounter >= iThreshold &&
					CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
					// RefreshActionList is called again on every later idle frame for as long as
					// the action stays Chillin.
					RefreshActionList();
				}




			//has decided to jump and is preparing
			} else if (enCurrentAction == Action.PrepareForSwordStrike_Jump) {


				// Jump time = 30 - 3*difficulty, never below 1. The last quarter is the slowdown.
				int iJumpTime = 30 - CAS.DifficultySetting * 3;
				// For example, difficulty 3 gives 30 − 9 = 21 frames, and difficulty 10 or more
				// gives 0 or less, which is clamped to 1.
				if (iJumpTime < 1) {
					iJumpTime = 1;
				}
				// Integer division: a 30-frame jump gets a slowdown of 7 frames, a 21-frame jump
				// gets 5.
				int iSlowdownWarmup = iJumpTime/4;

				// The landing pose switches four frames before the slowdown, at 30 − 7 − 4 = 19
				// for a 30-frame jump; byAnimationDirection 1 uses animation 3 and any other
				// direction uses 13.
				if (iCounter == (iJumpTime - iSlowdownWarmup-4)) {
					if (xOwner.byAnimationDirection == 1) {
						xOwner.xRenderComponent.SwitchAnimation(3);
					} else {
						xOwner.xRenderComponent.SwitchAnimation(13);
					}
				}

				// Ground smoke spawns within 6 pixels of the boss during the slowdown, while
				// before it a ghost image spawns on every even counter.
				if (iCounter >= iJumpTime - iSlowdownWarmup) {
					Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual)*(float)CAS.RandomInVisual.NextDouble()*6f,
						SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered));
				} else {
					if (iCounter % 2 == 0) {
						Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
					}
				}



				//do the entire update process in one method, summing quadratic increase period and linear plateau period and their complement from length of one
				//lambda def: v2.Lerp(jump start value, target value, this float)
				float fLambda = 0;
				// Recomputes fLambda from scratch each frame. Full steps are applied before the
				// slowdown, then steps shrinking linearly. The increment is scaled by 1 + (w/T)/2
				// so the sum lands near 1. For example, with T=30 and w=7 the step is about
				// 0.0372.
				float Increment = 1f/ iJumpTime;

				Increment *= 1f + ((float)iSlowdownWarmup/iJumpTime)/2;
				for (int i = 0; i < iCounter; i++) {
					if (i < iJumpTime - iSlowdownWarmup) {
						fLambda += Increment;
					} else {
						fLambda += Increment * (1f - ((i - (iJumpTime - iSlowdownWarmup)) / (float)iSlowdownWarmup));
					}
				}				



				// fLambda is rebuilt from 0 every frame, so the lerp from the jump start depends
				// only on the current counter and cannot drift from earlier frames.
				Vector2 v2ToLerp = Vector2.Lerp(v2JumpStartLocation, v2FinalJumpTarget, fLambda);


				// Snaps exactly to the target at the end, in case fLambda did not sum to exactly
				// 1.
				if (iCounter >= iJumpTime) {
					v2ToLerp = v2FinalJumpTarget;
					enCurrentAction = Action.PrepareForSwordStrike_Waiting;
					iCounter = 0;
					
					// The movement collider group comes back on only at landing, on the same frame
					// the state becomes PrepareForSwordStrike_Waiting.
					xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
				}

				xOwner.xTransform.v2Pos = v2ToLerp;





			} else if (enCurrentAction == Action.PrepareForSwordStrike_Waiting) {
				// For example, difficulty 0 waits 30 frames and difficulty 5 waits 15; difficulty
				// 6 would give 12 and is raised to the floor of 15.
				int iPreparePeriod = 30 - CAS.DifficultySetting * 3;
				if (iPreparePeriod < 15) {
					iPreparePeriod = 15;
				}


				// Clients also wait until the true jump target has arrived from the host.
				if (iCounter >= iPreparePeriod
					&& (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || bGottenTrueFinalJumpTargetAsClient)) {
					// The dash animation is 4 when byDirectionTowardsJumpTarget is 1 and 14
					// otherwise, and Meta_SwordStrike_Dash then starts from counter 0.
					xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirectionTowardsJumpTarget == 1 ? 4 : 14));
					enCurrentAction = Action.Meta_SwordStrike_Dash;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.Meta_SwordStrike_Dash) {

				// The slash hitbox is active from frame 4 to frame 10. In that window the boss
				// lerps across the arena toward the home rectangle edge it is facing.
				if (iCounter >= 4 && iCounter <= 10) {


					// Any earlier sword phase is unregistered first, so only one sword hitbox is
					// ever live.
					if (iCounter == 4) {
						if (xSwordAttackPhase != null) {
							xSwordAttackPhase.UnregisterCurrent();
						}
						xSwordAttackPhase = new AttackPhase(xOwner);
						xSwordAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
						xSwordAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);

						xSwordAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.DynamicEnvironment);
						xSwordAttackPhase.xStats.bCanHitDynamicButDealsNoDamage = true;
						// v2RandMoveDir is reused to hold the facing direction, which also sets
						// the hit direction and the side knockback below.
						v2RandMoveDir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
						Vector2 v2Temp = v2RandMoveDir * 26 + new Vector2(0, -8);
						// The hit sphere has radius 38 and sits 26 pixels ahead of the boss in its
						// facing direction and 8 pixels up; it is attached to the boss transform,
						// so it moves with the dash.
						SphereCollider xSpikeSphere = new SphereCollider(38, v2Temp, xOwner.xTransform, 10000f, xOwner);
						xSwordAttackPhase.lxCurrentColliders.Add(xSpikeSphere);
						xSpikeSphere.xAttackPhase = xSwordAttackPhase;
						xSpikeSphere.bIsLarge = false;
						xSpikeSphere.bIsFlying = false;
						xSwordAttackPhase.xStats.iBreakingPower = 9;
						// With the bracelet on, knockback is 20, and 10 on a perfect guard;
						// without it, 10 and 6.
						if (bBraceletIsOn) {
							xSwordAttackPhase.xStats.fKnockBack = 20f;
							xSwordAttackPhase.xStats.fKnockBackOnPerfectGuard = 10f;
						} else {
							xSwordAttackPhase.xStats.fKnockBack = 10f;
							xSwordAttackPhase.xStats.fKnockBackOnPerfectGuard = 6f;
						}
						xSwordAttackPhase.xStats.sAttackHandle = "SliceSpike";
						xSwordAttackPhase.xStats.v2AttackDirectionOverride = v2RandMoveDir;
						xSwordAttackPhase.xStats.v2SideKnockbackOverride = v2RandMoveDir * 0.7f;
						xSwordAttackPhase.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
						xSwordAttackPhase.xStats.fArmorPenetration = ArmorPenetration;
						xSwordAttackPhase.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
						xSwordAttackPhase.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
						xSwordAttackPhase.xStats.enAttackType = SoG.AttackStats.Type.Physical;
						xSwordAttackPhase.xStats.bKnockbackShieldRedistribution = false;
						xSwordAttackPhase.xStats.bNonDamaging = xOwner.bNonDamaging;
						xSwordAttackPhase.RegisterCurrent();
					}

					// At frame 10 the hitbox is removed, on the last frame of the lerp below, when
					// the lerp fraction reaches 1.
					if (iCounter == 10) {
						if (xSwordAttackPhase != null) {
							xSwordAttackPhase.UnregisterCurrent();
						}
					}



					// The dash keeps the Y of the jump target and runs to the home rectangle's
					// right edge when facing direction 1, otherwise to its left edge.
					Vector2 v2DashTarget = v2FinalJumpTarget;
					if (xOwner.byAnimationDirection == 1) {
						v2DashTarget.X = recHomeRectangle.Right;
					} else {
						v2DashTarget.X = recHomeRectangle.Left;
					}

					// The position before this frame's move is kept so the smoke trail below fills
					// the gap between the old and the new positions.
					Vector2 v2Source = xOwner.xTransform.v2Pos;
					// Lerp fraction (iCounter-4)/6 runs from 0 at frame 4 to 1 at frame 10.
					xOwner.xTransform.v2Pos = Vector2.Lerp(v2FinalJumpTarget, v2DashTarget, ((iCounter - 4) / 6f));

					Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 0.4f));

					// Ten smoke puffs are spread evenly along that gap, 3 pixels lower and up to 6
					// pixels off at random, drawn at virtual height -20.
					for (int i = 0; i < 10; i++) {
						Vector2 v2Temp = Vector2.Lerp(v2Source, xOwner.xTransform.v2Pos, i / 10f);
						Program.game._EffectMaster_AddEffect(new SortedAnimated(
							v2Temp + new Vector2(0, 3) + Utility.RandomizeVector2Direction(CAS.RandomInVisual)*(float)CAS.RandomInVisual.NextDouble()*6f,
							SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = -20;
					}

				}


				// Recovery = 30 - 3*difficulty, halved if an immediate dash follows, and never
				// below 15.
				int iThreshold = 30 - CAS.DifficultySetting * 3;
				// For example, difficulty 0 gives 30, or 15 when halved; difficulty 2 gives 24,
				// halved to 12 and then raised to the floor of 15.
				if (lenActionQueue.Count > 0 &&
					lenActionQueue[0] == Action.Meta_SwordStrike_Dash_Immediate) {
					iThreshold = iThreshold/2;
				}
				if (iThreshold < 15) {
					iThreshold = 15;
				}


				// Only the host leaves this state here; clients stay until their state is changed
				// for them.
				if (iCounter >= iThreshold &&
					CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {

					// Without a queued immediate dash, recovery animation 5 or 15 plays, the
					// counter restarts for Chillin's idle threshold, and clients receive
					// instruction 3.
					if (lenActionQueue.Count == 0 ||
						lenActionQueue[0] != Action.Meta_SwordStrike_Dash_Immediate) {

						xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirectionTowardsJumpTarget == 1 ? 5 : 15));
						iCounter = 0;
						SendClientInstruction(3);

					} else {
						// Going back to Chillin with the counter at 30 lets the queued immediate
						// dash start without the idle threshold.
						iCounter = 30;

					}

					enCurrentAction = Action.Chillin;
				}


			} else if (enCurrentAction == Action.Meta_Heal) {

				// The heal waits on the bracelet AI. Either the bracelet heals, which leads to
				// Recover, or it pops off, which leads to PopOff.
				if (sSubAction == "") {
					// Healing timeline: the sound starts at 20, the bracelet's HP bar state
					// becomes 1 at 70, and animation 52 replaces 51 at 140 if 51 is still playing.
					if (iCounter == 20) {
						cueHealingSequenceSound = CAS.SoundSystem.PlayTrackableInterfaceCue("Zhamla_HealingSequenceFull");
					}
					if (iCounter == 70) {
						xBraazletAI.iHPBarState = 1;
					}

					if (iCounter == 140 && xOwner.xRenderComponent.iActiveAnimation == 51) {
						xOwner.xRenderComponent.SwitchAnimation(52);
					}

					// The bracelet AI's state is checked on every frame of this sub-action, so the
					// heal or the pop-off can happen at any counter value, even before frame 20.
					if (xBraazletAI.enCurrentAction == ZhamlaBraazletAI.Action.DoHeal) {
						if (cueHealingSequenceSound != null) { 
							cueHealingSequenceSound.Stop();
						}
						CAS.SoundSystem.PlayInterfaceCue("Zhamla_HealPerform");
						sSubAction = "Recover";
						iCounter = 0;
						// Both sprites switch, the boss to 53 and the bracelet to 1, and the boss
						// becomes targetable again before Recover runs its 60 frames.
						xOwner.xRenderComponent.SwitchAnimation(53);
						xBraazletAI.xOwner.xRenderComponent.SwitchAnimation(1);
						xOwner.xBaseStats.bUntargetable = false;

					} else if (xBraazletAI.enCurrentAction == ZhamlaBraazletAI.Action.PopOffReady) {
						sSubAction = "PopOff";
						// The pop-off restores full HP and removes the bracelet's protections.
						xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
						if (cueHealingSequenceSound != null) {
							cueHealingSequenceSound.Stop();
						}

						Bagmen.EndGame_ZhamlaBattle btZhamla = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
						if (btZhamla != null) {
							btZhamla.BraazletGo();
						}

						// The bracelet entity is moved to (-200, 0), outside the arena, once it
						// has popped off.
						xBraazletAI.xOwner.xTransform.v2Pos = new Vector2(-200, 0);
						bBraceletIsOn = false;
						xOwner.xBaseStats.bDeathImmune = false;
						xOwner.xBaseStats.bUntargetable = false;
						xOwner.bDisplayDamageNumbers = true;
						liForbiddenActionPools.Clear();
						dsoVariables.Remove("PreviousActions");
						if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel) {
							// In the refight arena, damage stays ineffective after the pop-off.
							xOwner.xBaseStats.bDamageIneffective = true;
						}
						
						xOwner.xRenderComponent.SwitchAnimation(55);

					}
				} else if (sSubAction == "Recover") {
					// Recover lasts 60 frames after the heal is performed, and then
					// xBraazletAI.ExitPause is called on the same frame the boss goes idle.
					if (iCounter == 60) {
						enCurrentAction = Action.Chillin;
						// The negative counter adds a 60-frame pause before the next action.
						iCounter = -60;
						xBraazletAI.ExitPause();
					}

				} else if (sSubAction == "PopOff") {
					// PopOff never leaves on its own. Some other code must change the action.
					return;
				}


				
			} else if (enCurrentAction == Action.Meta_TransitionToSummonPhase) {

				// Timeline in frames: float at 24, scream overlay at 60, glow at 90, particles at
				// 120, stage 2 at 180.
				int iFloatStart = 24;
				float fFloatHeight = 60f;
				int iScreamStartPause = 60;
				int iRemoveOldScreamEffect = 90;
				int iVisualEffectStart = 120;
				int iStage2InitiateAfter = 180;

				if (iCounter == 5) {
					// The scream is tracked so it can be registered as pausable; the null check
					// covers PlayTrackableInterfaceCue returning no cue.
					SoundSystem.CueWrapper cueZhamlaScream = CAS.SoundSystem.PlayTrackableInterfaceCue("ZhamlaFrosty_Summoned");
					if (cueZhamlaScream != null) { //might not be here, but it needs to be paused if it is
						CAS.SoundSystem.RegisterAsPausable(cueZhamlaScream);
					}
				}

				if (iCounter == iFloatStart) {
					// The rcShadow made here is the same field that the death cutscene later
					// narrows and unregisters, and that the summon exit fades out.
					rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Jump/Shadow"), xOwner.xTransform);
					SoG.Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
					rcShadow.fAlpha = 0.7f;
					rcShadow.fScale = 0.3f;

					// All collider groups go off while the boss floats, together with the damage
					// immunity and untargetability set below.
					xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

					xOwner.xBaseStats.bDamageIneffective = true;
					xOwner.xBaseStats.bUntargetable = true;

					// The camera is moved 70 pixels up, toward where the boss will float.
					Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPositionV2(CAS.Camera.v2ViewPort + new Vector2(0, -70), 1f));
				}

				// Eases the float offset toward -60 by 3.5% of the remaining gap each frame.
				if (iCounter >= iFloatStart) {
					// From an offset of 0 the first frame moves to -2.1, and after n frames the
					// offset is -60 × (1 − 0.965^n); after 66 frames it is about -54, and it never
					// quite reaches -60.
					xOwner.xRenderComponent.v2OffsetRenderPos.Y = MathHelper.Lerp(xOwner.xRenderComponent.v2OffsetRenderPos.Y, -fFloatHeight, 0.035f);
				}

				if ((xOwner as Boss).xHPRenderComponent.v2OffsetRenderPos.Y < 50) {
					(xOwner as Boss).xHPRenderComponent.v2OffsetRenderPos.Y += 1f;
				}

				Vector2 v2ScreamEffectPos = xOwner.xTransform.v2Pos + new Vector2(0, -30) + xOwner.xRenderComponent.v2OffsetRenderPos;

				if (iCounter == iScreamStartPause) {
					// From frame 60 the boss is drawn at virtual height 500, above the tint
					// overlay made on the same frame; the height returns to 0 at frame 180.
					xOwner.xRenderComponent.fVirtualHeight = 500f;
				}

				if (iCounter == iRemoveOldScreamEffect) {
					// The glow watcher is kept under Glowglow; every later frame reads it back to
					// raise its intensity, and frame 180 marks it for destruction.
					dsoVariables["Glowglow"] = Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryGlowWatcher(xOwner.xRenderComponent, Color.LightBlue,
							new Vector2(150 / 2, 280 / 2), 150, 150, 3f, 0f, 0.05f, 80f / 2f));
				} else if (iCounter > iRemoveOldScreamEffect) {
					int iGlowEnd = 30;
					// Glow intensity ramps to full over 30 frames after 90. Min goes to 0.2 and
					// max to 0.5.
					float fCurrentGlowIntensity = Math.Min(1f, (iCounter - (iRemoveOldScreamEffect)) / (float)iGlowEnd);
					Watchers.ArbitraryGlowWatcher agw = (Watchers.ArbitraryGlowWatcher)dsoVariables["Glowglow"];
					// For example, frame 105 is 15 frames into the ramp, an intensity of 0.5, so
					// the minimum is 0.1 and the maximum 0.25.
					agw.fMinIntensity = 4f * 0.05f * fCurrentGlowIntensity;
					agw.fMaxIntensity = 10f * 0.05f * fCurrentGlowIntensity;
				}




				// The particle tiers are checked latest first, so only the newest tier applies.
				// The last tier starts at frame 0.
				if (iCounter >= iStage2InitiateAfter - 30) {
					// From frame 150 a light-blue ghost image spawns on every fourth frame at
					// virtual height 1000, replacing the particle tiers below.
					if (iCounter % 4 == 0) {
						IEffect saFull = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.LightBlue, 0.1f, 0.7f));
						saFull.xRenderComponent.fVirtualHeight = 1000;
					}
				} else if (iCounter >= iVisualEffectStart) {
					// Frames 120 to 149 spawn big particles on every other frame, at speeds of 1
					// to 5.
					if (iCounter%2 == 0) {
						Vector2 v2RandomDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
						float fSpeed = 1f + (float)CAS.RandomInVisual.NextDouble() * 4f; 
						// Each particle starts fSpeed × 18 pixels back along its direction plus 10
						// forward, around the scream point 30 pixels above the floating boss.
						SortedAnimated saSmallParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                            v2ScreamEffectPos - (v2RandomDir * fSpeed * 18f) + v2RandomDir * 10,
                            SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig, v2RandomDir, 30, 0, 0.99f, RenderMaster.SubRenderLayer.Unregistered));
						saSmallParticle.xRenderComponent.fScale = 1.1f;
						saSmallParticle.xRenderComponent.fVirtualHeight = 400;
					}
					
				} else if (iCounter >= iScreamStartPause) {
					// Frames 60 to 119 spawn medium particles on every other frame, at speeds of 1
					// to 4.
					if (iCounter%2 == 0) {
						Vector2 v2RandomDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
						float fSpeed = 1f + (float)CAS.RandomInVisual.NextDouble() * 3f;
						SortedAnimated saSmallParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                            v2ScreamEffectPos - (v2RandomDir * fSpeed * 18f) + v2RandomDir * 10,
                            SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium, v2RandomDir, 30, 0, 0.99f, RenderMaster.SubRenderLayer.Unregistered));
						saSmallParticle.xRenderComponent.fVirtualHeight = 400;
					}
				} else if (iCounter >= iScreamStartPause - iScreamStartPause) {
					// Frames 0 to 59 spawn small particles on every third frame, scaled to 0.6, at
					// speeds of 1 to 3.
					if (iCounter%3 == 0) {
						Vector2 v2RandomDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
						float fSpeed = 1f + (float)CAS.RandomInVisual.NextDouble() * 2f;
						SortedAnimated saSmallParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                            v2ScreamEffectPos - (v2RandomDir * fSpeed * 18f) + v2RandomDir * 10,
                            SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, v2RandomDir, 30, 0, 0.99f, RenderMaster.SubRenderLayer.Unregistered));
						saSmallParticle.xRenderComponent.fScale = 0.6f;
						saSmallParticle.xRenderComponent.fVirtualHeight = 400;
					}					
				}

				// iStage2InitiateAfter − 120 is frame 60; whiteOverlay is filled with Color.Black,
				// kept under TinTin, and faded out at frame 180.
				if (iCounter == iStage2InitiateAfter - 120) {
					RectangleRenderComponent whiteOverlay = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
					whiteOverlay.xCamera = new Camera();
					SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(whiteOverlay);
					whiteOverlay.fAlpha = 0.0f;
					Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(whiteOverlay, 45, 0.29f, 0f));
					dsoVariables["TinTin"] = whiteOverlay;
					whiteOverlay.xTransform = new SoG.TransformComponent(Vector2.Zero);
					whiteOverlay.fVirtualHeight = 400;
				}

				if (iCounter >= iStage2InitiateAfter-30 && 
					iCounter < iStage2InitiateAfter) {
					// Shake rises from 10 to 39 over the final 30 frames before stage 2.
					CAS.Camera.SetShake(iCounter - (iStage2InitiateAfter - 40));
				}

				// Frame 172 switches to animation 712, eight frames before stage 2 begins.
				if (iCounter == iStage2InitiateAfter - 8) {
					xOwner.xRenderComponent.SwitchAnimation(712);
				}

				// Assumes "TinTin" and "Glowglow" were stored earlier in this transition.
				if (iCounter == iStage2InitiateAfter) {
					// Stage 2 begins at frame 180: shake 50, draw height back to 0, the tint fades
					// over 8 frames, and a light-blue shockwave and particle burst appear at the
					// floating sprite.
					CAS.Camera.SetShake(50);

					xOwner.xRenderComponent.fVirtualHeight = 0f;
					RenderComponent rcToFade = dsoVariables["TinTin"] as RenderComponent;
					Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rcToFade, 8, rcToFade.fAlpha, 0f));
					Program.game._EntityMaster_AddWatcher(new Watchers.CreateVisualShockwave(xOwner.xTransform.v2Pos + xOwner.xRenderComponent.v2OffsetRenderPos + new Vector2(0, -12), Color.LightBlue, 40));

					Watchers.ArbitraryGlowWatcher glowWatcher = (Watchers.ArbitraryGlowWatcher)dsoVariables["Glowglow"];
					glowWatcher.bToBeDestroyed = true;


					Program.game._EffectMaster_CreateParticleExplosion(v2ScreamEffectPos, new List<SortedAnimated.SortedAnimatedEffects> {
						SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig, 
						SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium,
						SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall }, 45, 0, 0, 1f, 4f, 0.95f, 45);


					// The camera moves 40 pixels left at rate 0.5 as the summon stage starts.
					Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPositionV2(CAS.Camera.v2ViewPort + new Vector2(-40, 0), 0.5f));

					// iCounter is not reset here, so SummonSequence_Idle goes on counting from 181
					// and reaches its own 300 check 120 frames after this point.
					enCurrentAction = Action.SummonSequence_Idle;

					Bagmen.EndGame_ZhamlaBattle btZhamla = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
					if (btZhamla != null) {
						// EnterSummonStage is called only when a battle bagman exists; the boss
						// state changes either way.
						btZhamla.EnterSummonStage();
					}
				}


			} else if (enCurrentAction == Action.Meta_TransitionFromSummonPhase) {


				int iFlyUpStart = 80;
				// The climb starts at iFlyUpEnd = 101, one frame after the 20-frame span that
				// follows animation 713 at frame 80.
				int iFlyUpEnd = iFlyUpStart+20 + 1;
				// The fly-away cue plays at frame 76, four frames before animation 713.
				if (iCounter == iFlyUpStart - 4) {
					CAS.SoundSystem.PlayInterfaceCue("Zhamla_FlyAwayAfterSummon");
				}

				if (iCounter == iFlyUpStart) {
					xOwner.xRenderComponent.SwitchAnimation(713);
				}


				if (iCounter >= iFlyUpEnd) {
					if (iCounter % 3 == 0) {
						Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
					}
					// From frame 101 the sprite climbs 24 pixels per frame and leaves a ghost
					// image every third frame.
					xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 24;

					if (rcShadow != null) {
						// If rcShadow still has the 0.7 alpha and 0.3 scale set by the summon
						// transition, its scale reaches 0 after 30 frames and its alpha after 35.
						rcShadow.fAlpha -= 0.02f;
						rcShadow.fScale -= 0.01f;
					}
				}

				// The host places the boss at a fixed point and starts a crash-down landing.
				// Clients get it through FlyingJump_Crashdown.
				if (iCounter == iFlyUpEnd + 40 &&
					CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
					// Frame 141 on the host: the action history is cleared, the old shadow removed
					// and a fresh one stored under Shadow for the crash-down landing.
					dsoVariables.Remove("PreviousActions");

					if (rcShadow != null) {
						rcShadow.Unregister();
					}

					// bCrashDownAfterSummon is read and cleared by the landing code on the frame
					// the boss hits the ground.
					bCrashDownAfterSummon = true;

					xOwner.xBaseStats.bDamageIneffective = false;
					// SpaceJump_Land_DontMove skips tracking the locked player, so the boss lands
					// at the fixed point set below.
					enCurrentAction = Action.SpaceJump_Land_DontMove;
					iCounter = 0;

					StaticRenderComponent sr = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Jump/Shadow"), xOwner.xTransform);
					// The landing branch reads Shadow every frame with a direct cast, so the key
					// must be stored before that branch first runs.
					dsoVariables["Shadow"] = sr;
					SoG.Program.game.xRenderMaster.RegisterShadowLayer(sr, 60);
					sr.fAlpha = 0.1f;
					sr.fScale = 0.1f;

					// The boss is placed at (320, 367) before the crash-down instruction goes out
					// to clients.
					xOwner.xTransform.v2Pos = new Vector2(320, 367);

					SendClientInstruction((byte)Instruction.FlyingJump_Crashdown);
				}






			} else if (enCurrentAction == Action.Meta_RecoverFromBraazletDrop) {
				
				int iRecov = 30;
				// After 30 frames PerformAction starts Meta_SpaceJump_PostBraazlet; if the action
				// is still this one on the next frame, the call is made again.
				if (iCounter >= iRecov) {
					PerformAction(Action.Meta_SpaceJump_PostBraazlet);
				}

			} else if (enCurrentAction == Action.Meta_DebugBraazletDrop) {

				// A debug action: at frame 120 it heals, sends the bracelet away through the
				// bagman, and switches to the pop-off animation 55.
				if (iCounter == 120) {
					Heal();
					Bagmen.EndGame_ZhamlaBattle btZhamla = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
					if (btZhamla != null) {
						btZhamla.BraazletGo();
					}
					xOwner.xRenderComponent.SwitchAnimation(55);
				}

			} else if (enCurrentAction == Action.Meta_TeleportRandomly) {


				// At frame 41 a green ghost is left at the old spot and the boss appears at
				// v2TargetTeleportLocation with a 20-frame white flash; the follow-up is chosen
				// fifteen frames later, at 56.
				if (iCounter == 41) {
					Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.LightGreen, 0.05f, 1f));
					xOwner.xTransform.v2Pos = v2TargetTeleportLocation;
					Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 20, 0));
				} else if (iCounter == 56) {
					// sSubAction selects what follows the teleport; it is set by whatever queued
					// the teleport.
					if (sSubAction == "prebullet") {
						// prebullet starts the bullet hell at stage 1 with animation 60 and clears
						// sSubAction.
						enCurrentAction = Action.Meta_BulletHell;
						xOwner.xRenderComponent.SwitchAnimation(60);
						iCounter = 0;
						iBulletHellStage = 1;
						sSubAction = "";
					} else if (sSubAction == "preicenova") {
						enCurrentAction = Action.Magic_Prepare;
						sSubAction = "ice";
						// Magic_Prepare is entered at 40 and read as 41 next frame, so its steps
						// at 10 and 20 are passed over and the ice cast switch at 50 comes ten
						// frames later.
						iCounter = 40;
					} else if (sSubAction == "throw") {
						enCurrentAction = Action.SwordThrow_RecoverSword;
						iCounter = 0;
					} else {
						enCurrentAction = Action.Chillin;
						iCounter = 0;
					}
				}

			} else if (enCurrentAction == Action.Magic_Prepare) {


				// Frame 10 of the prepare starts the lightning fiesta when the sub-action is
				// lightning.
				if (iCounter == (40-30)  && sSubAction == "lightning") {
					CreateLightningFiesta();
				}

				if (iCounter >= 10) {
					if (iCounter <= (40 - 30) || sSubAction == "gigaThorn") {
						// For gigaThorn the particle rate rises over time: one frame in three
						// before 45, two in three from 45, and every frame from 70, since iCounter
						// % 3 is at most 2.
						int iParticleAccelerate = 0;
						if (iCounter >= 70) {
							iParticleAccelerate = 2;
						} else if (iCounter >= 45) {
							iParticleAccelerate = 1;
						}

						if (iCounter%3 <= iParticleAccelerate) {
							for (int j = 0; j < 1; j++) {
								float fDistanceToDustStart = 24;

								// Each particle starts 24 pixels out from a point 22 left of and
								// 33 above the boss and moves back toward that point along its
								// random direction.
								Vector2 v2StartPoint = xOwner.xTransform.v2Pos + new Vector2(-22, -33);
								Vector2 v2RandomDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

								Vector2 v2DustStartPos = v2StartPoint - (v2RandomDir * fDistanceToDustStart);
								v2RandomDir *= 0.75f;

								// Ice particles are the default; the sub-action picks air, earth
								// or fire particles for the other spells.
								SortedAnimated.SortedAnimatedEffects enDustEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice;
								if (sSubAction == "ice") {
									enDustEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice;
								} else if (sSubAction == "lightning" || sSubAction == "helixLightning" || sSubAction == "lightningStorm") {
									enDustEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Air;
								} else if (sSubAction == "thorns" || sSubAction == "gigaThorn" || sSubAction == "summonPlant") {
									enDustEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Earth;
								} else if (sSubAction == "meteor" || sSubAction == "fireWind") {
									enDustEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire;
								}


								Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2DustStartPos, enDustEffect, v2RandomDir, 32, 4));
							}
						}
					}
				}

				// Ice and fire wind switch to cast at frame 50. Other spells act at frame 20
				// below.
				if (iCounter >= 40 + (40 - 30)) {
					// From frame 50, ice and fireWind switch to animation 27 and to Magic_Cast;
					// the test runs on any frame past 50, but the state change means it is acted
					// on once.
					if (sSubAction == "ice" || sSubAction == "fireWind") {
						xOwner.xRenderComponent.SwitchAnimation(27);
						enCurrentAction = Action.Magic_Cast;
						iCounter = 0;
					}
				} else if (iCounter == 40 - 30 + 10) {
					if (sSubAction == "gigaThorn") {

						// Only the host creates the giga spikes; clients go straight on to the
						// sub-action checks below.
						if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
							Rectangle recWhereFrom = recHomeRectangle;

							// Giga spikes stay 600 frames, 900 on difficulty 0 or below, or 300
							// after the shorter-duration flag, which is used once.
							int iTimeInEarth = 600 + (CAS.DifficultySetting <= 0 ? 300 : 0);
							if (dsoVariables.ContainsKey("GigaSpikeShorterDuration")) {
								dsoVariables.Remove("GigaSpikeShorterDuration");
								iTimeInEarth = 300;
							}

							// The seed comes from the logic random stream; it is passed to the
							// spell and also seeds randRocks below.
							int iRandSeed = CAS.RandomInLogic.Next(0, 10000);
							int iRocksToSpawn = 3;
							int iShockwaveAmount = 8;

							// Reserves a block of 8 spell IDs for the shockwaves. Host and clients
							// must agree on them.
							ushort iShockwaveStartID = ISpellInstance.iIDPool;
							ISpellInstance.iIDPool += (ushort)iShockwaveAmount;

							// The main spike spawns under the locked player and records that
							// player's server number; xPlayerLockedOnto is cast to PlayerEntity
							// for this.
							xLatestGigaEarthSpike = (_EnemySpells_GigaEarthSpike)Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpell_GigaEarthSpike, xOwner, xPlayerLockedOnto.xTransform.v2Pos, true,
                                    iRandSeed, iRocksToSpawn, 0f, (xPlayerLockedOnto as PlayerEntity).byPlayerNumberOnServer, iTimeInEarth, iShockwaveStartID, iShockwaveAmount);
							xLatestGigaEarthSpike.iShockwaveIDStart = iShockwaveStartID;
							xLatestGigaEarthSpike.iShockwaveAmount = iShockwaveAmount;
							xLatestGigaEarthSpike.xTarget = xPlayerLockedOnto;
							xLatestGigaEarthSpike.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
							xLatestGigaEarthSpike.xAttackPhasePlayer.xStats.fArmorPenetration = ArmorPenetration;

							xLatestGigaEarthSpike.xZhamla = xOwner;

							xLatestGigaEarthSpike.iDisappear = iTimeInEarth;
							xLatestGigaEarthSpike.randRocks = new System.Random(iRandSeed);
							xLatestGigaEarthSpike.iRocksToSpawn = iRocksToSpawn;
							xLatestGigaEarthSpike.recToSpawnRocksIn = recHomeRectangle;

							List<Vector2> lv2Positions = new List<Vector2>();
							// iAdditionalEarthSpikesNextSummon extra spikes are placed at random
							// inside the home rectangle, and the count is reset to 0 afterwards so
							// they are used once.
							for (int i = 0; i < iAdditionalEarthSpikesNextSummon; i++) {
								Vector2 v2Pos;
								bool bGotValidPosition = false;
								// Draws again until the spot is at least 100px from earlier
								// extras. Each accepted position is added to the list after the
								// draw.
								do {
									v2Pos = Utility.RandomizePositionInsideRectangle(recWhereFrom, CAS.RandomInLogic);
									bGotValidPosition = false;
									foreach (Vector2 v2 in lv2Positions) {
										if (Vector2.Distance(v2, v2Pos) < 100) {
											bGotValidPosition = true;
										}
									}
								} while (bGotValidPosition == true);
								lv2Positions.Add(v2Pos);


								// Extra spikes are staggered by 30 frames each through a negative
								// iCounter.
								int iDelay = (i + 1) * 30;
								iRandSeed = CAS.RandomInLogic.Next(0, 10000);
								iRocksToSpawn = 3;
								iShockwaveStartID = ISpellInstance.iIDPool;
								ISpellInstance.iIDPool += (ushort)iShockwaveAmount;
								xLatestGigaEarthSpike = (_EnemySpells_GigaEarthSpike)Program.game._EntityMaster_AddSpellInstance(
									SoG.SpellCodex.SpellTypes._EnemySpell_GigaEarthSpike, xOwner, v2Pos, true,
                                    iRandSeed, iRocksToSpawn, 1f, iDelay, iTimeInEarth, iShockwaveStartID, iShockwaveAmount);
								xLatestGigaEarthSpike.xTarget = null;
								xLatestGigaEarthSpike.iShockwaveIDStart = iShockwaveStartID;
								xLatestGigaEarthSpike.iShockwaveAmount = iShockwaveAmount;
								xLatestGigaEarthSpike.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
								xLatestGigaEarthSpike.xAttackPhasePlayer.xStats.fArmorPenetration = ArmorPenetration;
								xLatestGigaEarthSpike.xAttackPhasePlayer.xStats.bIgnoreShield = true;
								xLatestGigaEarthSpike.xAttackPhasePlayer.xStats.fKnockBack = 35f;
								xLatestGigaEarthSpike.xZhamla = xOwner;
								// With iDelay = (i + 1) × 30, the first extra spike starts at -30,
								// the second at -60, and so on.
								xLatestGigaEarthSpike.iCounter = -iDelay;
								xLatestGigaEarthSpike.iDisappear = iTimeInEarth;
								xLatestGigaEarthSpike.randRocks = new System.Random(iRandSeed);
								xLatestGigaEarthSpike.iRocksToSpawn = iRocksToSpawn;
								xLatestGigaEarthSpike.recToSpawnRocksIn = recHomeRectangle;
							}
							iAdditionalEarthSpikesNextSummon = 0;
						}//end of if server and thus entitled to create spells

					} else { //when the value is not sSubaction == "gigaThorn"
						// Every sub-action except gigaThorn switches to animation 22 at frame 20.
						xOwner.xRenderComponent.SwitchAnimation(22);
					}

					if (sSubAction == "ice") {
						List<Vector2> lSpikeDirs = new List<Vector2>();

						Vector2 v2StartPos = xOwner.xTransform.v2Pos - new Vector2(0, 8);

						int iNumberOfSpikes = 8;
						float fIncrement = (2f * (float)Math.PI) / iNumberOfSpikes;
						// Assumes "IceSpikeDir" was stored before this cast. The 8 directions are
						// 45° apart.
						Vector2 v2SpikeDir = (Vector2)dsoVariables["IceSpikeDir"];
						for (int i = 0; i < iNumberOfSpikes; i++) {
							CreateThrowIndicatorEffect(v2StartPos, v2SpikeDir);
							lSpikeDirs.Add(v2SpikeDir);

							// Each turn adds 2π/8 radians, so after eight spikes the direction has
							// come full circle back to IceSpikeDir.
							v2SpikeDir = Utility.RotateDirectionVector(v2SpikeDir, fIncrement);
						}
						dsoVariables["SpikeDirs"] = lSpikeDirs;
					}

				}

			} else if (enCurrentAction == Action.Magic_Cast) {
				// The cast hold ends at 40 frames, or at 10 for lightning and gigaThorn.
				if ((iCounter >= 40) ||
					(iCounter >= 10 && sSubAction == "lightning") ||
					(iCounter >= 10 && sSubAction == "gigaThorn")) {
						//default hold completed

					if (sSubAction == "meteor") {
						xOwner.xRenderComponent.SwitchAnimation(31);
					} else if (sSubAction == "thorns" || sSubAction == "gigaThorn" || sSubAction == "summonPlant") {
						xOwner.xRenderComponent.SwitchAnimation(41);
					} else if (sSubAction == "lightning" || sSubAction == "helixLightning" || sSubAction == "lightningStorm") {
						xOwner.xRenderComponent.SwitchAnimation(36);
					} else if (sSubAction == "ice") {
						xOwner.xRenderComponent.SwitchAnimation(28);
					}

					// The recovery pause is 20 frames, or 10 on difficulty above 0, before the
					// animation-length floor below.
					iCounter = -20;
					if (CAS.DifficultySetting > 0) {
						iCounter = -10;
					}
					// The recovery pause is never shorter than 4 ticks per frame of the cast
					// animation.
					if (-iCounter < xOwner.xRenderComponent.GetCurrentAnimation().iEndFrame * 4) {
						// For example, an end frame of 7 asks for 28 frames, more than 20, so the
						// counter becomes -28.
						iCounter = -(xOwner.xRenderComponent.GetCurrentAnimation().iEndFrame * 4);
					}
					sSubAction = "";

					enCurrentAction = Action.Chillin;
				}

			} else if (enCurrentAction == Action.PostGameOver) {
				if (iCounter == 60) {
					// The boss position is turned into screen space by subtracting the camera's
					// top-left, so the rectangles below are tested against where the boss appears
					// on screen.
					Vector2 v2Pos = xOwner.xTransform.v2Pos - CAS.Camera.v2TopLeft;
					Point pTL = Utility.Vector2ToPoint(v2Pos);
					// Coordinates are screen-relative, taken from the camera's top-left.
					List<Rectangle> lrVeryNoGoZones = new List<Rectangle>{
					new Rectangle(223, 75, 159, 254),
					new Rectangle(328, 75, 159-71, 212-74),
					new Rectangle(64, 66, 268-64, 140-66)};
					// If the boss is inside any of the three zones, no bubble appears at all.
					bool bAnyNoGo = false;
					foreach (Rectangle r in lrVeryNoGoZones) {
						if (r.Contains(pTL)) {
							bAnyNoGo = true;
						}
					}

					if (bAnyNoGo == false) {

						Rectangle recNoGoHorizontal = new Rectangle(172, 103, 68, 233);
						Rectangle recNoGoVertical = new Rectangle(526, 94, 68, 233);

						// Inside these zones the bubble appears muted.
						bool bPlayedSoundCue = true;
						if (recNoGoHorizontal.Contains(pTL) || recNoGoVertical.Contains(pTL)) {
							bPlayedSoundCue = false;
						}
						int iChatDuration = 180;
						// Volume is 120 when the sound plays and 0 inside the muted zones.
						int iVolume = bPlayedSoundCue ? 120 : 0;
						ChatbubbleRendercomponent.ChatTileSet enTiles = ChatbubbleRendercomponent.ChatTileSet.Regular;
						// The bubble shows its line for 180 frames, 27 pixels above the boss, and
						// follows the boss transform.
						Watchers.ArbitraryChatBubble crc = new Watchers.ArbitraryChatBubble(new Vector2(0, -27), "FinalTower_ZhamlaFight_GameOver01", bPlayedSoundCue, iVolume, iChatDuration, false, true, enTiles, "DialogueSnippets");
						crc.xAttachToThis = xOwner.xTransform;
						SoG.Program.game._EntityMaster_AddWatcher(crc);
					}
				}

				



			} else if (enCurrentAction == Action.GigaEarthSpike_Recover) {



				//disable this counter if the spell has not spawned yet
				if (xLatestGigaEarthSpike != null &&
					xLatestGigaEarthSpike.iState == 0) {
					// Freezes the recovery counter while the spike has not spawned yet.
					iCounter--;
				}

				if (xOwner.xRenderComponent.iActiveAnimation == 22) {
					int iParticleAccelerate = 2;
					// iCounter % 3 is at most 2 for any counter, so this spawns an earth particle
					// on every frame while animation 22 plays.
					if (iCounter%3 <= iParticleAccelerate) {
						for (int j = 0; j < 1; j++) {
							float fDistanceToDustStart = 24;
							Vector2 v2StartPoint = xOwner.xTransform.v2Pos + new Vector2(-22, -33);
							Vector2 v2RandomDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

							Vector2 v2DustStartPos = v2StartPoint - (v2RandomDir * fDistanceToDustStart);
							v2RandomDir *= 0.75f;

							SortedAnimated.SortedAnimatedEffects enDustEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Earth;


							Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2DustStartPos, enDustEffect, v2RandomDir, 32, 4));
						
						}
					}
				}

				// At 20 the boss goes idle; unless the next action is an opening wait, animation
				// 41 plays and a 24-frame pause follows.
				if (iCounter == 20) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;

					// Before an opening wait, the recovery animation and pause are skipped.
					if (GetNextAction(false) != Action.Meta_OpeningWait) {
						xOwner.xRenderComponent.SwitchAnimation(41);
						iCounter = -24;
					}

				}

			} else if (enCurrentAction == Action.FireWind_Prepare) {

				if (iCounter == 4) {
					Vector2 v2Dir = Utility.AnimationDirectionToVector2(iFireWindDirection);
					int iOffset = 30;

					Vector2 v2Where = xOwner.xTransform.v2Pos + new Vector2(0, -30) + v2Dir * 20;
					Vector2 v2ThrowIndicDir = Utility.RotateDirectionVector(v2Dir, (float)Math.PI / 2f);
					// Three throw indicators are placed 30 pixels to one side, on the line, and 30
					// pixels to the other side, all pointing along the wind, 20 ahead of and 30
					// above the boss.
					v2Where += v2ThrowIndicDir * iOffset;
					for (int i = 0; i < 3; i++) {
						CreateThrowIndicatorEffect(v2Where, v2Dir);
						v2Where -= v2ThrowIndicDir * iOffset;
					}

					Collider colFire = null;
					// Direction 1 walls off the right edge, and 3 the left. Other directions add
					// no collider.
					if (iFireWindDirection == 1) {
						// Direction 1 gives a 61 × 220 box at X 559, Y 245; direction 3 uses the
						// same box at X 20.
						colFire = new BoxCollider(559, 215 + 30, 61, 254 - 30 - 4);
					} else if (iFireWindDirection == 3) {
						colFire = new BoxCollider(20, 215 + 30, 61, 254 - 30 - 4);
					}
					if (colFire != null) {
						colFire.ibitLayers = Utility.CreateIntMask(3);
						// The wall collider is kept under InfernoWallCol so the cleanup timer
						// above can unregister it 120 frames after the inferno ends.
						dsoVariables["InfernoWallCol"] = colFire;
						Program.game.xCollisionMaster.RegisterStaticCollider(colFire);
					}
				}

				// The prepare lasts 24 + 40 + 16 = 80 frames before FireWind_Go begins.
				if (iCounter == 24 + 40 + 16) {
					enCurrentAction = Action.FireWind_Go;
					iCounter = 0;


				}



			} else if (enCurrentAction == Action.FireWind_Go) {
				if (iCounter == 1) {
					CAS.SoundSystem.PlayInterfaceCue("Zhamla_Inferno");
				}

				// Every other frame, one inferno piece spawns in each slice of the edge strip.
				// Horizontal strips get 8 slices; vertical ones get 4.
				if (iCounter % 2 == 0) {
					Vector2 v2Dir = Utility.AnimationDirectionToVector2(iFireWindDirection);

					List<Rectangle> recFireWallGenerationAreas = new List<Rectangle>();

					// Direction 0 builds along a strip 512 wide, cut into 8 slices of 64;
					// direction 2 uses 511, giving slices of 63. Direction 1 is 191 high, four
					// slices of 47; any other direction is 220 high, four of 55.
					bool bAllowRemainder = true;
					int attackFurtherDivison = 4;


					Rectangle recWhereToBuild;
					if (iFireWindDirection == 0) {
						recWhereToBuild = new Rectangle(67, 213+215+3, 512, 28);
					} else if (iFireWindDirection == 1) {
						recWhereToBuild = new Rectangle(0-40, 215+30, 36-4, 221-30);
						bAllowRemainder = false;
					} else if (iFireWindDirection == 2) {
						recWhereToBuild = new Rectangle(65, 79, 511, 31);
					} else {
						recWhereToBuild = new Rectangle(615, 261, 25, 220);
						bAllowRemainder = false;
					}
					if (bAllowRemainder) {
						attackFurtherDivison *= 2;
						int iWhatWidth = recWhereToBuild.Width/attackFurtherDivison;
						for (int i = 0; i < attackFurtherDivison; i++) {
							recFireWallGenerationAreas.Add(new Rectangle(recWhereToBuild.X+iWhatWidth*i, recWhereToBuild.Y, iWhatWidth, recWhereToBuild.Height));
						}
					} else {
						int iWhatHeight = recWhereToBuild.Height/attackFurtherDivison;
						for (int i = 0; i < attackFurtherDivison; i++) {
							recFireWallGenerationAreas.Add(new Rectangle(recWhereToBuild.X, recWhereToBuild.Y+iWhatHeight*i, recWhereToBuild.Width, iWhatHeight));
						}
					}

					for (int i = 0; i < recFireWallGenerationAreas.Count; i++) {
						// One inferno piece spawns at a random point inside each slice, drawn from
						// the logic random stream.
						Vector2 v2Where = Utility.RandomizePositionInsideRectangle(recFireWallGenerationAreas[i], CAS.RandomInLogic);

						_EnemySpells_ZhamlaInfernoWind infernoWind = (_EnemySpells_ZhamlaInfernoWind)Program.game._EntityMaster_AddNonReferentialSpellInstance(
							SoG.SpellCodex.SpellTypes._EnemySkill_Zhamla_InfernoWind, xOwner, v2Where);
						infernoWind.v2Dir = v2Dir;
						infernoWind.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
						infernoWind.xAttackPhasePlayer.xStats.fArmorPenetration = ArmorPenetration;
						// Each piece deals iATK with a 1.4 damage modifier and knockback 30, with
						// the attack direction along the wind.
						infernoWind.xAttackPhasePlayer.xStats.fDamageModifier = 1.4f;
						infernoWind.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Dir;
						infernoWind.xAttackPhasePlayer.xStats.fKnockBack = 30f;
						// For every direction but 0, the static collider is moved 11 pixels back
						// against the wind direction.
						if (iFireWindDirection != 0) {
							infernoWind.xAttackPhaseStatic.lxCurrentColliders[0].xLocalTransform.v2Pos -= v2Dir*11;
						}
						// Each piece is wrapped and kept in lxInfernoWindBackgroundPieces, which
						// the cleanup timer clears 120 frames after the end.
						lxInfernoWindBackgroundPieces.Add(new InfernoWindBackgroundPiece(infernoWind));
					}
				}

				// Shake 30 is reapplied on every frame until 200.
				if (iCounter < 200) {
					CAS.Camera.SetShake(30);
				}

				// At frame 32 the distortion ramps up and an orange-red tint fades in; the tint is
				// kept under OrangeOverlay for the end of the inferno and for the death cutscene.
				if (iCounter == 24+8) {
					Watchers.IncreasingDistortions bltw = new Watchers.IncreasingDistortions(0f, 0.038f, 0f, 0.0005f, 100);
					bltw.bDestroyedByConflict = true;
					Program.game._EntityMaster_AddWatcher(bltw);

					RectangleRenderComponent orangeOverlay = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.OrangeRed);
					orangeOverlay.xCamera = new Camera();
					SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(orangeOverlay);
					orangeOverlay.fAlpha = 0.05f;
					Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(orangeOverlay, 40, 0.28f, 0f));
					dsoVariables["OrangeOverlay"] = orangeOverlay;
					SoG.Program.game.xRenderMaster.RegisterAboveSorted(orangeOverlay);
				}

				// Only the host ends the inferno. Clients follow TopOrBottomInferno_End.
				if (iCounter == 200 &&
					CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {

					Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutDistortions(0.001f));

					RectangleRenderComponent orangeOverlay = (RectangleRenderComponent)dsoVariables["OrangeOverlay"];
					Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(orangeOverlay, 30, 20, null, orangeOverlay.fAlpha, 0f));

					enCurrentAction = Action.FireWind_Recover;
					iCounter = 0;
					// The cleanup timer above counts down these 120 frames.
					iCleanUpAfterInfernoIn = 120;
					// The key is removed after the overlay has been handed to its fade-out
					// watcher, so later checks such as the death cutscene's find it gone.
					dsoVariables.Remove("OrangeOverlay");

					SendClientInstruction((byte)Instruction.TopOrBottomInferno_End);
				}

			} else if (enCurrentAction == Action.FireWind_Recover) {

				if (iCounter == 20) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;

					if (GetNextAction(false) != Action.Meta_OpeningWait) {
						xOwner.xRenderComponent.SwitchAnimation(28);
						// Idle starts at -40, a 40-frame pause, when no opening wait follows.
						iCounter = -20 - 20;
					}
				}
					



			} else if (enCurrentAction == Action.StealBarrier_Prepare) {
				// Glitter streams from the boss toward the bubble during frames 16 to 40, and the
				// barrier is taken at 40.
				int iSummoningDelay = 40-24;
				int iSummoningEnd = 40;

				// If the target barrier or its bubble has gone, the steal is cancelled and clients
				// are told.
				_Spells_BarrierInstance bltwTarget = (_Spells_BarrierInstance)dsoVariables["TargetBarrier"];
				if (bltwTarget == null || bltwTarget.xBubble == null) {
					xOwner.xRenderComponent.SwitchAnimation(28);
					enCurrentAction = Action.Chillin;
					iCounter = 0;
					SendClientInstruction((byte)Instruction.StealBarrier_Failed);
				} else {

					Vector2 v2Target = bltwTarget.xBubble.xTransform.v2Pos + new Vector2(0, -16);

					if (iCounter >= iSummoningDelay && iCounter <= iSummoningEnd) {
						int iLeftToDo = iCounter - iSummoningDelay;
						float fPeriod = (iSummoningEnd - iSummoningDelay);
						// fCurrentLambda goes from 0 at frame 16 to 1 at 40; at 28 it is 12/24 =
						// 0.5, halfway along.
						float fCurrentLambda = iLeftToDo / fPeriod;
						Vector2 v2Temp = Vector2.Lerp(xOwner.xTransform.v2Pos + new Vector2(0, -30), v2Target, fCurrentLambda);
						Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Temp, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter, Utility.RandomizeVector2Direction(CAS.RandomInVisual), 30));
					}

					if (iCounter < iSummoningEnd && iCounter % 2 == 0) {
						// Before frame 40 the bubble jitters on every other frame by 1 to 3 pixels
						// in a random direction.
						bltwTarget.xBubble.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (1f+2f*(float)CAS.RandomInVisual.NextDouble());
					}

					if (iCounter == iSummoningEnd) {
						enCurrentAction = Action.StealBarrier_Go;
						iCounter = 0;
						// The target barrier is marked for destruction at 40, and StealBarrier_Go
						// starts from counter 0.
						bltwTarget.bToBeDestroyed = true;

						//entity handling
						SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(-100, -100), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Barrier/Player"), new Vector2(54 + 14, 56 + 9), 4, 14, 54 * 2, 45 + 50)));
						// Shares the bubble transform so the effect follows it until frame 16 of
						// the Go phase.
						sa.xTransform = sa.xRenderComponent.xTransform = bltwTarget.xBubble.xRenderComponent.xTransform;
						dsoVariables["StolenBarrierEffect"] = sa;
						// TargetBarrierStartPos records where the stolen effect was when it was
						// taken.
						dsoVariables["TargetBarrierStartPos"] = sa.xTransform.v2Pos;
						
						//Second half of particle creation on one spot at the target pos
						for (int i = 0; i < 12; i++) {
							// A burst of 12 glitter particles fires from the bubble point at
							// speeds of 1 to 2.
							Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Target, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (1f + (float)CAS.RandomInVisual.NextDouble())));
						}

					}


				}

			} else if (enCurrentAction == Action.StealBarrier_Go) {
				SortedAnimated sa = (SortedAnimated)dsoVariables["StolenBarrierEffect"];

				int iWaitBeforeSlow = 16;
				int iZeroTime = 40;
				// Go timeline: the effect freezes at 16, the boss barrier effect appears at 40,
				// animation 27 at 76, ShieldUp at 84 and recovery at 88.
				int iGoAfter = iZeroTime+44;


				if (iCounter == iWaitBeforeSlow) {
					// Detaches the effect onto its own transform, freezing it in place.
					sa.xRenderComponent.xTransform = sa.xTransform = new TransformComponent(sa.xTransform.v2Pos);
				}
				if (iCounter == 0 + iZeroTime) {
					SortedAnimated sa2 = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos,
                        new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Barrier/Zhamla"), new Vector2(48, 68), 4, 18, 48 * 2, 47 * 2, 0, 0, 9)));
					// The boss barrier effect is drawn at virtual height 2.
					sa2.xRenderComponent.fVirtualHeight = 2;
				}
				if (iCounter == 0 + iGoAfter - 8) {
					xOwner.xRenderComponent.SwitchAnimation(27);
				}
				if (iCounter == 0 + iGoAfter) {
					ShieldUp();
				}
				if (iCounter == 0 + iGoAfter + 4) {
					enCurrentAction = Action.StealBarrier_Recover;
					iCounter = 0;
				}




			} else if (enCurrentAction == Action.StealBarrier_Recover) {


				if (iCounter == 40) {
					xOwner.xRenderComponent.SwitchAnimation(28);
					enCurrentAction = Action.Chillin;
					// Recovery returns to idle after 40 frames, with a 40-frame pause.
					iCounter = -40;
				}


			} else if (enCurrentAction == Action.StealHealthPot_Prepare) {
				if (iCounter == 30) {
					Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
					// At 30 the boss leaves a ghost image and is moved to (-100, -100), out of
					// view, with its render offset and colour effect cleared.
					xOwner.xTransform.v2Pos = new Vector2(-100, -100);
					xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
					xOwner.xRenderComponent.ClearEffect();
				}

				if (iCounter == 30 + 10) {
					// The marker effect is made at (-100, -100) and kept under
					// PotionStealStartEffect; StealHealthPot_Go moves it beside the target from
					// its first frame.
					SortedAnimated saStart = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(-100, -100), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/PotionBreak/Down"), new Vector2(43 - 9, 48 + 31), 4, 2, 63 / 1, 31 + 57)));
					saStart.xRenderComponent.fVirtualHeight = 10;
					dsoVariables["PotionStealStartEffect"] = saStart;
					enCurrentAction = Action.StealHealthPot_Go;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.StealHealthPot_Go) {

				SortedAnimated saStart = (SortedAnimated)dsoVariables["PotionStealStartEffect"];
				// PotionStealTarget is read with a direct cast and must already hold a PlayerView
				// when this state runs.
				PlayerView pvTarget = (PlayerView)dsoVariables["PotionStealTarget"];

				// The boss is never allowed further left than 10 pixels inside the home
				// rectangle's left edge.
				int iPosLeft = recHomeRectangle.Left + 10;

				// Over 8 frames the marker slides in from 60px to the right of the target, 10px
				// per frame.
				if (iCounter <= 7) {
					// Counter 1 puts the marker 50 pixels right of the target; counter 7 puts it
					// 10 pixels to the left.
					saStart.xTransform.v2Pos = pvTarget.xEntity.xTransform.v2Pos + new Vector2(60-iCounter*10, 0);
					for (int i = 0; i < 5; i++) {
						Program.game._EffectMaster_AddEffect(
							new SortedAnimated(saStart.xTransform.v2Pos + new Vector2(i*2, 0) + Utility.RandomizeVector2Direction(CAS.RandomInVisual)*(float)CAS.RandomInVisual.NextDouble()*3f,
								SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.BelowSorted));
					}
					if (iCounter == 7) {
						// At frame 7 the boss appears on the marker with animation 740, and
						// v2RandMoveDir is reused as a leftward velocity of 10 pixels per frame.
						xOwner.xTransform.SetBoth(saStart.xTransform.v2Pos);
						xOwner.xRenderComponent.SwitchAnimation(740, Animation.CancelOptions.IgnoreIfPlaying);
						v2RandMoveDir = new Vector2(-10, 0);

						if (xOwner.xTransform.v2Pos.X < iPosLeft) {
							xOwner.xTransform.v2Pos.X = iPosLeft;
						}

						// The target plays animation 5021 and gets an exclamation emote attached
						// to its own transform, 18 pixels right and 34 up.
						pvTarget.xEntity.xRenderComponent.SwitchAnimation(5021, Animation.CancelOptions.IgnoreIfPlaying);
						SortedAnimated emote = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.AboveSorted));
						emote.xRenderComponent.xTransform = pvTarget.xEntity.xTransform;
						emote.xRenderComponent.v2OffsetRenderPos = new Vector2(18, -34);
					}

					
				} else if (iCounter <= 26) {
					// The velocity decays by 0.9 each frame from frame 8 to 26; summed over those
					// 19 frames the boss moves about 10 × 0.9 × (1 − 0.9^19) / 0.1 ≈ 78 pixels
					// left.
					v2RandMoveDir *= 0.9f;
					xOwner.xTransform.v2Pos += v2RandMoveDir;

					// Clamped at the left edge, the overflow pushes the player right by half.
					if (xOwner.xTransform.v2Pos.X < iPosLeft) {
						float fDist = iPosLeft - xOwner.xTransform.v2Pos.X;
						xOwner.xTransform.v2Pos.X = iPosLeft;
						pvTarget.xEntity.xTransform.v2Pos.X += fDist * .5f;
						Program.game._EffectMaster_AddEffect(
							new SortedAnimated(pvTarget.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 3f,
								SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.BelowSorted));
					} else if (iCounter <= 18) {
						Program.game._EffectMaster_AddEffect(
							new SortedAnimated(xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 3f,
								SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.BelowSorted));
					}

				} else if (iCounter == 30) {
					xOwner.xRenderComponent.SwitchAnimation(741, Animation.CancelOptions.IgnoreIfPlaying);
				} else if (iCounter == 72) {
					xOwner.xRenderComponent.SwitchAnimation(743, Animation.CancelOptions.IgnoreIfPlaying);




					// CheckForNoPot is added to the session's active string flags on the frame the
					// potions are disabled.
					SoG.Program.game.xGameSessionData.hsActiveStringFlags.Add("CheckForNoPot");
					for (int i = 0; i < pvTarget.xInventory.lxEquippedPotions.Count; i++) {
						// Only health potions are disabled; other types are left as they are.
						if (pvTarget.xInventory.lxEquippedPotions[i].enType == ItemCodex.ItemTypes._PotionType_Health) {
							pvTarget.xInventory.lxEquippedPotions[i].ChangePotionType(ItemCodex.ItemTypes._PotionType_HealthDISABLED);
						}
					}

					enCurrentAction = Action.StealHealthPot_Recover;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.StealHealthPot_Recover) {

				if (iCounter == 10) {
					PlayerView pvTarget = (PlayerView)dsoVariables["PotionStealTarget"];
					// The chat bubble appears only on the machine whose local player is the
					// target, 8 pixels right and 8 up, delayed by 30 frames.
					if (CAS.LocalPlayer == pvTarget) {
						int iChatDuration = 140;
						ChatbubbleRendercomponent.ChatTileSet enTiles = ChatbubbleRendercomponent.ChatTileSet.Bag;
						Watchers.ArbitraryChatBubble crc = new Watchers.ArbitraryChatBubble(new Vector2(8, -8), "FinalTower_HealthPotionStolen01", true, 120, iChatDuration, false, true, enTiles, "DialogueSnippets");
						crc.xAttachToThis = pvTarget.xEntity.xTransform;
						SoG.Program.game._EntityMaster_AddWatcher(crc);
						crc.DelayFor(30);
					}
					
					pvTarget.xEntity.xRenderComponent.SwitchAnimation(5022, Animation.CancelOptions.IgnoreIfPlaying);
				} else if (iCounter == 30) {
					PlayerView pvTarget = (PlayerView)dsoVariables["PotionStealTarget"];
					// At 30 the target is released from its locked state and gets 50 frames of
					// post-hit invincibility with blinking.
					pvTarget.xEntity.ExitLockedState();
					pvTarget.xEntity.iPostHitInvincibility = 50;
					pvTarget.xEntity.xRenderComponent.iBlinking = 4;

					xOwner.xRenderComponent.SwitchAnimation(84);
					enMetaAction = Action.Chillin;
					enCurrentAction = Action.Chillin;
					lenActionQueue.Clear();
					// A long pause after the steal; the action queue is emptied as well.
					iCounter = -100;
					dsoVariables.Remove("PotionStealTarget");
				}

			} else if (enCurrentAction == Action.Meta_BulletHell) {

				// The boss is drawn at virtual height -7 while the bullet hell runs; the final
				// stage sets it back to 0.
				xOwner.xRenderComponent.fVirtualHeight = -7f;

				// Clients render the bullet pattern but never spawn it; it comes from the host.
				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) {
					return;
				}

				if (iBulletHellStage == 1) {
					// Stage 1 is a 68-frame lead-in before any bullets fire.
					if (iCounter == 68) {
						iBulletHellStage++;
						iCounter = 0;
					}
				} else if (iBulletHellStage == 2) {
					int iPerStage = 80;
					if (CAS.DifficultySetting > 0) {
						iPerStage -= 10;
					}
					ushort iSpawnedBullets;
					// With P = 80, rings fire at 80, 160, 240 and 320 with directions -1, 1, -1,
					// 1; the ring at 320 fires on the same frame the stage ends. On difficulty
					// above 0, P is 70.
					if (iCounter % iPerStage == 0) {
						// The sweep direction alternates: -1 when counter%(2P) == P, else 1.
						CreateCircleWithHole(iBulletHellSpellID, iCounter % (iPerStage*2) == iPerStage ? -1 : 1, out iSpawnedBullets);
						// iBulletHellSpellID is advanced by the number of bullets spawned, so each
						// ring uses its own block of IDs.
						iBulletHellSpellID += iSpawnedBullets;
					}
					if (CAS.DifficultySetting > 0) {
						// Ceiling(28/32/2) = Ceiling(0.4375) = 1, so this fires at counter%(2P) ==
						// P+2.
						if (iCounter % (iPerStage*2) == iPerStage*System.Math.Ceiling(28 / (double)32/2)+2) {
							CreateCircleWithHole(iBulletHellSpellID, iCounter % (iPerStage * 2) == iPerStage ? -1 : 1, out iSpawnedBullets);
							iBulletHellSpellID += iSpawnedBullets;
						}
					}

					// Stage 2 ends at 320, or at 282 on higher difficulty, where the extra rings
					// fire at 72 and 212.
					if (iCounter >= iPerStage*4 +(CAS.DifficultySetting>0 ? 2 : 0)) {
						iBulletHellStage++;
						iCounter = 0;
					}
				} else if (iBulletHellStage == 3) {
					int iLayerTime = 110;
					if (CAS.DifficultySetting > 0) {
						iLayerTime -= 25;
					}

					// Stage 3 fires a ring every 110 frames, or 85 on higher difficulty, each with
					// a mega bullet sent toward (0.7, 0.3) for direction 1 or (-0.7, 0.3) for -1.
					if (iCounter % iLayerTime == 0) {
						int iDir = iCounter % (iLayerTime * 2) == iLayerTime ? -1 : 1;
						CreateCircleWithHole(iBulletHellSpellID, iDir, out ushort iSpawnedBullets);
						iBulletHellSpellID += iSpawnedBullets;

						if (iDir != -1) {
							FireMegaBullet(new Vector2(0.7f, 0.3f), 2f, 0.97f, 120);
						} else {
							FireMegaBullet(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 120);
						}
					}
					if (CAS.DifficultySetting > 0) {
						if (iCounter % (iLayerTime * 2) == iLayerTime * System.Math.Ceiling(28 / (double)32 / 2) + 2) {
							// -iCounter % x is never positive, so iDir is always 1 here.
							int iDir = -iCounter % (iLayerTime * 2) == iLayerTime ? -1 : 1;
							CreateCircleWithHole(iBulletHellSpellID, iDir, out ushort iSpawnedBullets);
							iBulletHellSpellID += iSpawnedBullets;

							if (iDir != -1) {
								FireMegaBullet(new Vector2(0.7f, 0.3f), 2f, 0.97f, 120);
							} else {
								FireMegaBullet(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 120);
							}
						}
					}

					// Stage 3 ends at 440, or at 342 on higher difficulty, where the extra rings
					// come at 87 and 257.
					if (iCounter >= iLayerTime * 4 + (CAS.DifficultySetting > 0 ? 2 : 0)) {
						iBulletHellStage++;
						iCounter = 0;
					}
				} else if (iBulletHellStage == 4) {

					// Stage 4 uses 110 frames per layer, or 95 on higher difficulty, and adds a
					// homing-spawning mega bullet and a faster mega bullet aimed more sideways.
					int iLayerTime = 110;
					if (CAS.DifficultySetting > 0) {
						iLayerTime -= 15;
					}
					if (iCounter % iLayerTime == 0) {
						int iDir = iCounter % (iLayerTime * 2) == iLayerTime ? -1 : 1;
						CreateCircleWithHole(iBulletHellSpellID, iDir, out ushort iSpawnedBullets);
						iBulletHellSpellID += iSpawnedBullets;

						if (iDir != -1) {
							FireMegaBullet_SpawnsHoming(new Vector2(0.7f, 0.3f), 2f, 0.97f, 60);
						} else {
							FireMegaBullet_SpawnsHoming(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 60);
						}

						if (iDir != -1) {
							FireMegaBullet(new Vector2(1.5f, 0.2f), 2f, 0.97f, 120);
						} else {
							FireMegaBullet(new Vector2(-1.5f, 0.2f), 2f, 0.97f, 120);
						}
					}
					if (CAS.DifficultySetting > 0) {
						if (iCounter % (iLayerTime * 2) == iLayerTime * System.Math.Ceiling(28 / (double)32 / 2) + 2) {
							int iDir = -iCounter % (iLayerTime * 2) == iLayerTime ? -1 : 1;
							CreateCircleWithHole(iBulletHellSpellID, iDir, out ushort iSpawnedBullets);
							iBulletHellSpellID += iSpawnedBullets;

							if (iDir != -1) {
								FireMegaBullet_SpawnsHoming(new Vector2(0.7f, 0.3f), 2f, 0.97f, 60);
							} else {
								FireMegaBullet_SpawnsHoming(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 60);
							}

							if (iDir != -1) {
								FireMegaBullet(new Vector2(1.5f, 0.2f), 2f, 0.97f, 120);
							} else {
								FireMegaBullet(new Vector2(-1.5f, 0.2f), 2f, 0.97f, 120);
							}

						}
					}

					

					if (iCounter >= iLayerTime * 4 +
						(CAS.DifficultySetting > 0 ? 2 : 0)) {
						iBulletHellStage++;
						iCounter = 0;
					}

				} else {
					// Any stage past 4 waits 60 frames, then returns to idle.
					if (iCounter >= 60) {
						enCurrentAction = Action.Chillin;
						// Returns to idle with a negative pause. It is shorter on higher
						// difficulty.
						iCounter = -90; //can release one more pattern
						if (CAS.DifficultySetting > 0) {
							iCounter = -76; //can release one more pattern
						}
						xOwner.xRenderComponent.SwitchAnimation(62);
						xOwner.xRenderComponent.fVirtualHeight = 0f;

						// Clients are told the pattern is over, since they return early above and
						// never reach this step themselves.
						SendClientInstruction((byte)Instruction.Summon_EndBulletPattern);
					}
				}


			} else if (enCurrentAction == Action.SwordThrow_Prepare) {
				// Difficulty 0 gives 85 frames, and each level takes 3 off, down to a floor of 20.
				int iPrepareTime = 85 - CAS.DifficultySetting * 3;
				if (iPrepareTime < 20) {
					iPrepareTime = 20;
				}
				int iTransitionTime = iPrepareTime + (30 - CAS.DifficultySetting * 3);
				// Overwrites the line above: the transition happens at iPrepareTime.
				iTransitionTime = iPrepareTime;

				if (iCounter == iPrepareTime && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
					// The throw target is read from the mark's position on this frame and sent to
					// clients as two floats with SwordThrow_TargetMarker.
					v2SwordThrowPos = xMarkForSwordThrow.xTransform.v2Pos;


					// For example, with 85 frames the marker warp set below is 1.2 × 30/85 ≈ 0.42.
					SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2SwordThrowPos, SortedAnimated.SortedAnimatedEffects.Targeting_TimingCircle_BlueBig, RenderMaster.SubRenderLayer.Unregistered));
					// Scales the marker animation so its timing ends at the throw.
					sa.xRenderComponent.AsAnimated().GetCurrentAnimation().fInnateTimeWarp = 1.2f * 30f / iTransitionTime;

					int iMsgNumber = (int)Instruction.SwordThrow_TargetMarker;
					float[] afData = new float[] { xMarkForSwordThrow.xTransform.v2Pos.X, xMarkForSwordThrow.xTransform.v2Pos.Y };
					SendClientInstruction((byte)iMsgNumber, afData);
				}

				if (iCounter >= iTransitionTime && 
					CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
					// The throw animation depends on the half of the home rectangle the boss is
					// in: 72 left of centre, 77 otherwise.
					if (xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X) {
						xOwner.xRenderComponent.SwitchAnimation(72);
					} else {
						xOwner.xRenderComponent.SwitchAnimation(77);
					}

					enCurrentAction = Action.Meta_SwordThrow_Throw;
					iCounter = 0;
					SendClientInstruction((byte)Instruction.SwordThrow_Throw);
				}

			} else if (enCurrentAction == Action.Meta_SwordThrow_Throw) {

				if (iCounter == 60 &&
					CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {

					// At 60 the host moves the boss to the far side of the arena beyond the thrown
					// sword and sends clients that spot through TeleportRandomly.
					enCurrentAction = Action.SwordThrow_RecoverSword;
					iCounter = 0;

					Vector2 v2Target = xTargetForJump.xTransform.v2Pos;
					// The direction runs from the sword toward xTargetForJump.
					Vector2 v2Dir = Utility.Normalize(v2Target - xThrownSword.xTransform.v2Pos);
					Vector2 v2LoopEnd = xThrownSword.xTransform.v2Pos + v2Dir;
					// Walks from the sword toward the jump target in 15px steps until it leaves
					// the arena, then steps back once to stay inside.
					while (recHomeRectangle.Contains(Utility.Vector2ToPoint(v2LoopEnd))) {
						v2LoopEnd += v2Dir * 15;
					}
					v2LoopEnd -= v2Dir * 15;
					// The spot is kept in v2TargetTeleportLocation, the same field the
					// Meta_TeleportRandomly branch moves the boss to.
					v2TargetTeleportLocation = v2LoopEnd;
					Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.LightGreen, 0.05f, 1f));
					xOwner.xTransform.v2Pos = v2TargetTeleportLocation;
					Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 20, 0));

					int iMsgNumber = (int)Instruction.TeleportRandomly;
					float[] afData = new float[] { v2TargetTeleportLocation.X, v2TargetTeleportLocation.Y };
					SendClientInstruction((byte)iMsgNumber, afData);
				}

			} else if (enCurrentAction == Action.SwordThrow_RecoverSword) {
				// Animation 100 is switched on while the counter is at most 1, that is on the
				// first frame of this state.
				if (iCounter <= 1) {
					xOwner.xRenderComponent.SwitchAnimation(100);
				}

				// Difficulty 0 gives 40 frames, each level takes 5 off, down to 5; the retrieve
				// cue plays 24 frames before the call-back, at 16 for 40.
				int iRecoverDuration = 40 - CAS.DifficultySetting*5;
				if (iRecoverDuration < 5) {
					iRecoverDuration = 5;
				}

				if (iCounter == iRecoverDuration - 24) {
					Program.game.xSoundSystem.PlayCue("ZhamlaBattle_ThrowRetrieve", xThrownSword.xTransform);
				}

				if (iCounter == iRecoverDuration) {
					// At the end of the wait the sword is called back to the boss and the throw
					// mark fades out over 30 frames.
					xThrownSword.CallBackSword(xOwner.xTransform.v2Pos);
					Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xMarkForSwordThrow.xRenderComponent, 30, xMarkForSwordThrow, 1f, 0f));
				}

				// The catch animation starts once the sword is within 12 frames of travel.
				if (iCounter >= iRecoverDuration && Vector2.Distance(xThrownSword.xTransform.v2Pos, xOwner.xTransform.v2Pos) < xThrownSword.fVelocity*4f*3) {
					xOwner.xRenderComponent.SwitchAnimation(79, Animation.CancelOptions.IgnoreIfPlaying);
				} 

				// The state ends once the sword is gone or marked for destruction.
				if (xThrownSword == null ||
					xThrownSword.bToBeDestroyed) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}


			} else if (enCurrentAction == Action.SpaceJump_Go) {
				// Space jump timeline: cue at 1, white flash at 24, take-off at 38 with animation
				// 91 and no colliders, a climb of 16 pixels per frame, and the land phase at 58.
				int iStealthUpDuration = 30;
				int iStuckWait = 8;

				if (iCounter == 1) {
					CAS.SoundSystem.PlayCue("Zhamla_SuperJumpAscend", xOwner.xTransform.v2Pos);
				}

				if (iCounter == 24) {
					Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 6, 0));
				}

				if (iCounter == iStuckWait + iStealthUpDuration) {
					xOwner.xRenderComponent.SwitchAnimation(91);
					xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
				}


				if (iCounter >= iStuckWait + iStealthUpDuration) {
					xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 16;

					SoG.Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
				}

				// The boss stays up for 20 frames before the landing begins above the player.
				if (iCounter == iStuckWait + 20 + iStealthUpDuration) {
					enCurrentAction = Action.SpaceJump_Land;
					iCounter = 0;


					StaticRenderComponent sr = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Jump/Shadow"), xOwner.xTransform);
					dsoVariables["Shadow"] = sr;
					SoG.Program.game.xRenderMaster.RegisterShadowLayer(sr, 60);
					sr.fAlpha = 0.1f;
					sr.fScale = 0.1f;


					// The boss is moved under the locked player while still drawn far above, and
					// the shadow grows in over the next 40 frames.
					xOwner.xTransform.v2Pos = xPlayerLockedOnto.xTransform.v2Pos;
				}




			} else if (enCurrentAction == Action.SpaceJump_Land || enCurrentAction == Action.SpaceJump_Land_DontMove) {
				int iWarmup = 40;
				float fStep = 2f;

				if (enCurrentAction == Action.SpaceJump_Land) {
					if (iCounter < iWarmup) {
						// The shadow tracks the player at 2px per frame during the 40-frame
						// warmup.
						if (Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) >= fStep) {
							// Within 2 pixels the boss stays put instead of stepping past the
							// player.
							xOwner.xTransform.v2Pos += Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos) * fStep;
						}
					} else {
						// At frame 40 the server sends the final landing position to clients.
						if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server &&
							iCounter == iWarmup) {
							int iMsgNumber = (int)Instruction.FlyingJump_Land;
							float[] afData = new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y };
							SendClientInstruction((byte)iMsgNumber, afData);
						}
					}
				}

				// The shadow grows from 0 to full scale and alpha over the 40-frame warmup and
				// then stays at 1.
				float fPercentAppearance = Microsoft.Xna.Framework.MathHelper.Min(1f, iCounter / (float)iWarmup);
				StaticRenderComponent sr = (StaticRenderComponent)dsoVariables["Shadow"];
				sr.fScale = fPercentAppearance;
				sr.fAlpha = fPercentAppearance;

				// Extra time before the drop is 20 plus the network delay, clamped to 20–30.
				int iExtraDelay = MathHelper.Clamp(20 + iWorstNetworkDelay, 20, 30);

				if (iCounter == iWarmup) {

					xOwner.xRenderComponent.SwitchAnimation(92);

					// At 40 the sprite is placed 320 pixels above its shadow.
					xOwner.xRenderComponent.v2OffsetRenderPos.Y = -320;


				}

				// The descent cue plays 10 frames before the drop starts, at 50 with the minimum
				// delay of 20.
				if (iCounter == iWarmup + iExtraDelay - 10) {
					SoG.CAS.SoundSystem.PlayInterfaceCue("Zhamla_SuperJumpDescend");
				}

				// Clients wait until the host sends the crash position.
				if (iCounter >= iWarmup + iExtraDelay && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client ||
															dsoVariables.ContainsKey("ClientCrashPos"))) {
					// Falling 20 pixels per frame from -320 takes 16 frames: with a delay of 20
					// the drop starts at 60 and lands at 75.
					xOwner.xRenderComponent.v2OffsetRenderPos.Y += 20;
					SoG.Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, new Color(82, 240, 238), 0.03f, 0.40f));

					//Slam down here
					if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0) {
						// ClientCrashPos is removed on landing, so the next jump waits for a fresh
						// one.
						dsoVariables.Remove("ClientCrashPos");

						xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

						xOwner.xBaseStats.bUntargetable = false;

						// The landing zooms the camera, shakes at 50, and starts recovery with
						// animation 93.
						Program.game.xRenderMaster.xCoolZoomControls.Enter(xOwner.xTransform.v2Pos, 30, 5, 50, 2, 0.3f, 0.1f);
						CAS.Camera.SetShake(50);

						xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
						xOwner.xRenderComponent.SwitchAnimation(93);
						enCurrentAction = Action.SpaceJump_Recovery;
						iCounter = 0;

						sr.Unregister();

						//entity handling
						SphereCollider primaryCollider = new SphereCollider(30f, xOwner.xTransform.v2Pos, 0, xOwner);
						_EnemySpells_ArbitraryCircularExplosion spell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpell_ArbitraryCircularExplosion, xOwner,
							primaryCollider.WorldPosition, false);
						// The damage applies 4 frames after impact.
						spell.iDelay = 4;
						// The spell's first collider is replaced by a radius-30 sphere at the boss
						// position, and the sphere's attack phase is pointed back at the spell.
						spell.xAttackPhasePlayer.lxCurrentColliders[0] = primaryCollider;
						primaryCollider.xAttackPhase = spell.xAttackPhasePlayer;

						spell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
						// The crash deals double iATK, breaks barriers, and crushes even a perfect
						// guard.
						spell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK * 2;
						spell.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
						spell.xAttackPhasePlayer.xStats.fStrengthVersusShields = 0.5f;
						spell.xAttackPhasePlayer.xStats.fKnockBack = 50;
						spell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
						spell.xAttackPhasePlayer.xStats.bBreakBarrier = true;
						SpawnShockwaves();
						DalbedexShockwaves(xOwner.xTransform.v2Pos);


						if (bCrashDownAfterSummon) {
							// SummonStageDefeated turns on CrashAfterSummon, which the per-frame
							// check above uses to slide the HP bar back up.
							if (dsoVariables.ContainsKey("SummonStageDefeated")) {
								dsoVariables["CrashAfterSummon"] = true;
							}

							bCrashDownAfterSummon = false;
							Bagmen.EndGame_ZhamlaBattle btZhamla = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
							if (btZhamla != null) {
								// After a summon crash-down the bagman gets instruction 21 and the
								// tomb changes to sky type 2.
								btZhamla.OnInstruction(21);
								btZhamla.xTombBag.ChangeSkyType(2, 30);
							}
						}
					}
				}

			} else if (enCurrentAction == Action.SpaceJump_Recovery) {

				if (iCounter == iEarlyRecoveryIndex || GetNextAction(false) == Action.Meta_OpeningWait) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;

					// Unless an opening wait or a recover-from-action follows, the boss plays
					// animation 84 and pauses for 100 frames.
					if (GetNextAction(false) != Action.Meta_OpeningWait &&
						GetNextAction(true) != Action.Meta_RecoverFromAction &&
						GetNextAction(true) != Action.Meta_RecoverFromAction_Quickly) {

						xOwner.xRenderComponent.SwitchAnimation(84);
						iCounter = -100;
					}
				}


			} else if (enCurrentAction == Action.AttackDash_Prepare) {

				// The dash start is pushed back by the debug startup and the worst network delay,
				// so clients receive the target in time.
				int iLagSave = (int)(fExtraMoveStartup * 30) + iWorstNetworkDelay;


				int iArrow = 34 + iLagSave;
				// With debug 0 and a network delay of 5, iArrow is 39 and iMove is 39 − 8 − 5 =
				// 26, the same as with no delay; the delay only postpones the arrow step.
				int iMove = iArrow - 8 - iWorstNetworkDelay;
				// The lock-on flash plays 20 frames before the move.
				int iLockOn = iMove - 20;

				

				// The DashIndicator key makes the flash fire once; if the counter enters past
				// iLockOn while the key is absent, it fires on the first frame.
				if (iCounter >= iLockOn && dsoVariables.ContainsKey("DashIndicator") == false) {
					dsoVariables["DashIndicator"] = true;
					PreAttackFlash();

				}

				// The host fixes the target when the move starts, or late if forced. Clients hold
				// the counter until DashDir arrives.
				if (iCounter == iMove || (iCounter >= iMove && dsoVariables.ContainsKey("ForceAttackDashTargetLock"))) {
					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
						//set direction on the initiation of the move
						dsoVariables.Remove("ForceAttackDashTargetLock");

						float fDist = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);
						Vector2 v2Pos;
						// A player more than 100 pixels away is aimed at 30 pixels short along the
						// boss's facing direction; a closer one is aimed at directly.
						if (fDist > 100) {
							v2Pos = xPlayerLockedOnto.xTransform.v2Pos - Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection)*30;
						} else {
							v2Pos = xPlayerLockedOnto.xTransform.v2Pos;
						}
						Vector2 v2Dir = Utility.Normalize(v2Pos - xOwner.xTransform.v2Pos);

						Rectangle recInflatedHome = recHomeRectangle;
						// A negative inflate shrinks the rectangle by 40 pixels on each side and
						// 30 at top and bottom, and the dash target is later clamped into it.
						recInflatedHome.Inflate(-40, -30);

						fDist = Vector2.Distance(xOwner.xTransform.v2Pos, v2Pos);
						float fModify = 100f;
						// Overshoot = 75 * min(1, max(20, dist)/100). At 40px that gives 30px.
						fModify = 75f*Math.Min(1, Math.Max(20, fDist)/100f);

						Vector2 v2Target = v2Pos + v2Dir*fModify;

						if (lenActionQueue.Count > 0) {
							if (lenActionQueue[0] == Action.Meta_AttackDash ||
								lenActionQueue[0] == Action.Meta_BlinkSlash) {
								// For chained dashes, stop at the player instead of overshooting.
								v2Target = v2Pos;
								if (Vector2.DistanceSquared(v2Target, v2Pos) > Vector2.DistanceSquared(xOwner.xTransform.v2Pos, v2Pos)) {
									v2Target = xOwner.xTransform.v2Pos + v2Dir*5;
								}
							}
						}

						// The target is clamped into the shrunken rectangle after any overshoot
						// has been added.
						v2Target = new Vector2(MathHelper.Clamp(v2Target.X, recInflatedHome.Left, recInflatedHome.Right),
													MathHelper.Clamp(v2Target.Y, recInflatedHome.Top, recInflatedHome.Bottom));

						dsoVariables["DashDir"] = v2Dir;
						dsoVariables["DashOrigin"] = xOwner.xTransform.v2Pos;
						// DashDir, DashOrigin and DashTarget are the values AttackDash_Go and
						// AttackDash_Moving read back.
						dsoVariables["DashTarget"] = v2Target;

						int iMsgNumber = (int)Instruction.AttackMove_OnPerform;
						float[] afData = new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y,
						/*dest: */v2Target.X, v2Target.Y };
						// Clients receive the origin and the target as four floats.
						SendClientInstruction((byte)iMsgNumber, afData);
					} else {
						if (dsoVariables.ContainsKey("DashDir") == false) {
							// On a client the counter is held at iMove until DashDir arrives, so
							// it cannot pass iArrow without a direction.
							iCounter--;
						}
					}
				}

				if (iCounter == iArrow) {

					Vector2 v2Dir = (Vector2)dsoVariables["DashDir"];
					byte byDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir);
					// Animations are grouped in hundreds by direction: direction 2 adds 200 to
					// each base id.
					int iAnimaitonOffset = byDir * 100;
					// Picks the dash windup that matches the pose already playing, in the 300–699
					// block.
					if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 300, 699)) {
						// The last two digits of the playing animation choose the windup: 3 or 10
						// give 304, 5 or 11 give 306, and others 302, each plus the direction
						// offset.
						int iActiveAnimationDir = (xOwner.xRenderComponent.iActiveAnimation%100);
						if (iActiveAnimationDir == 3 ||
							iActiveAnimationDir == 10) {
							xOwner.xRenderComponent.SwitchAnimation((ushort)(304 + iAnimaitonOffset));
						} else if (iActiveAnimationDir == 5 ||
									iActiveAnimationDir == 11) {
							xOwner.xRenderComponent.SwitchAnimation((ushort)(306 + iAnimaitonOffset));
						} else {
							xOwner.xRenderComponent.SwitchAnimation((ushort)(302 + iAnimaitonOffset));
						}
					} else if (xOwner.xRenderComponent.iActiveAnimation == 223 &&
								byDir == 1) {
						// Animation 223 facing direction 1 goes to 225, and 233 facing direction 3
						// goes to 235.
						xOwner.xRenderComponent.SwitchAnimation(225);
					} else if (xOwner.xRenderComponent.iActiveAnimation == 233 &&
								byDir == 3) {
						xOwner.xRenderComponent.SwitchAnimation(235);
					} else {
						//no backup animation for Prepare
						xOwner.xRenderComponent.SwitchAnimation((ushort)(302 + iAnimaitonOffset));
					}

					enCurrentAction = Action.AttackDash_Go;
					iCounter = 0;
				}



			} else if (enCurrentAction == Action.AttackDash_Go) {


				int iSlashAppearsAfter = 8;
				// The slash hitbox is built at frame 8, after any earlier sword phase is
				// unregistered.
				if (iCounter == iSlashAppearsAfter) {

					Vector2 v2Dir = (Vector2)dsoVariables["DashDir"];
					if (xSwordAttackPhase != null) {
						xSwordAttackPhase.UnregisterCurrent();
					}

					xSwordAttackPhase = new AttackPhase(xOwner);
					xSwordAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
					xSwordAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
					xSwordAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.DynamicEnvironment);
					xSwordAttackPhase.xStats.bCanHitDynamicButDealsNoDamage = true;
					xSwordAttackPhase.xStats.sAttackHandle = "SliceSpike";
					// The hit sphere follows the animation direction, while the hit direction and
					// side knockback use DashDir.
					Vector2 v2Temp = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection)*26 + new Vector2(0, -8);
					SphereCollider primaryCollider = new SphereCollider(38, v2Temp, xOwner.xTransform, 10000f, xOwner);
					xSwordAttackPhase.lxCurrentColliders.Add(primaryCollider);
					primaryCollider.xAttackPhase = xSwordAttackPhase;
					primaryCollider.bIsLarge = false;
					primaryCollider.bIsFlying = false;
					xSwordAttackPhase.xStats.iBreakingPower = 9;
					if (bBraceletIsOn) {
						xSwordAttackPhase.xStats.fKnockBack = 35;
						xSwordAttackPhase.xStats.fKnockBackOnPerfectGuard = 20;
					} else {
						xSwordAttackPhase.xStats.fKnockBack = 20f;
						xSwordAttackPhase.xStats.fKnockBackOnPerfectGuard = 6f;
					}
					xSwordAttackPhase.xStats.v2AttackDirectionOverride = v2Dir;
					xSwordAttackPhase.xStats.v2SideKnockbackOverride = v2Dir*0.7f;
					xSwordAttackPhase.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
					xSwordAttackPhase.xStats.fArmorPenetration = ArmorPenetration;
					xSwordAttackPhase.xStats.enShieldCrush = AttackStats.ShieldCrush.None;
					xSwordAttackPhase.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
					xSwordAttackPhase.xStats.enAttackType = SoG.AttackStats.Type.Physical;
					xSwordAttackPhase.xStats.bKnockbackShieldRedistribution = false;
					xSwordAttackPhase.xStats.bNonDamaging = xOwner.bNonDamaging;

					// Before an opening wait the slash does 1.5 times damage; knockback is doubled
					// with the bracelet (35 to 70, perfect guard 35) or raised 1.5 times without
					// it (20 to 30, perfect guard 15).
					if (GetNextAction(false) == Action.Meta_OpeningWait) {
						xSwordAttackPhase.xStats.fDamageModifier = 1.5f;
						if (bBraceletIsOn) {
							xSwordAttackPhase.xStats.fKnockBack *= 2;
							xSwordAttackPhase.xStats.fKnockBackOnPerfectGuard = xSwordAttackPhase.xStats.fKnockBack*0.5f;
						} else {
							xSwordAttackPhase.xStats.fKnockBack *= 1.5f;
							xSwordAttackPhase.xStats.fKnockBackOnPerfectGuard = xSwordAttackPhase.xStats.fKnockBack * 0.5f;
						}

					}


					xSwordAttackPhase.RegisterCurrent();
				}

				//wait until move starts here
				if (dsoVariables.ContainsKey("DashTarget") == false ||
					iCounter < iSlashAppearsAfter) {
					return;
				}

				enCurrentAction = Action.AttackDash_Moving;
				iCounter = 0;

				byte byDir = xOwner.byAnimationDirection;
				int iAnimaitonOffset = byDir * 100;
				// A dash before an opening wait uses finisher animations 27 ids higher, for
				// horizontal directions only.
				int iExtraTime = GetNextAction(false) == Action.Meta_OpeningWait ? 27 : 0;
				if (iExtraTime > 0) {
					CAS.SoundSystem.PlayCue("Zhamla_FinisherSlash", xOwner.xTransform);
				}
				if (xOwner.byAnimationDirection == 0 || xOwner.byAnimationDirection == 2) {
					iExtraTime = 0;
				}

				// For example, from animation 225 facing direction 1 the dash plays 403, or 430 as
				// a finisher.
				if (xOwner.xRenderComponent.iActiveAnimation == 225 && byDir == 1) {
					xOwner.xRenderComponent.SwitchAnimation((ushort)(403 + iExtraTime));
				} else if (xOwner.xRenderComponent.iActiveAnimation == 235 && byDir == 3) {
					xOwner.xRenderComponent.SwitchAnimation((ushort)(603 + iExtraTime));
				} else if (xOwner.xRenderComponent.iActiveAnimation == 302 + iAnimaitonOffset ||
							xOwner.xRenderComponent.iActiveAnimation == 306 + iAnimaitonOffset) {
					xOwner.xRenderComponent.SwitchAnimation((ushort)(303 + iAnimaitonOffset + iExtraTime));
				} else {
					// The fallback recomputes the offset as 15, giving 320 plus the direction
					// offset before an opening wait; this recomputation also applies to directions
					// 0 and 2.
					iExtraTime = GetNextAction(false) == Action.Meta_OpeningWait ? 15 : 0;
					xOwner.xRenderComponent.SwitchAnimation((ushort)(305 + iAnimaitonOffset + iExtraTime));
				}

				if (iExtraTime != 0) {
					CAS.Camera.SetShake(32);
					// OpeningWaitEffects turns on the ground effect in AttackDash_Moving and the
					// flame and ghost effects in the opening-wait block above.
					dsoVariables["OpeningWaitEffects"] = true;
				}




			} else if (enCurrentAction == Action.AttackDash_Moving) {
				if (iCounter == 1 &&
					dsoVariables.ContainsKey("OpeningWaitEffects")) {
					// The finisher ground effect is attached to the boss transform, so it travels
					// with the dash.
					Animation ganGround = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Attack/Finish/Effect"), new Vector2(43 * 3, 36 * 3), 4, 10, 43 * 6, 38 * 6);
					SortedAnimated saGround = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, ganGround));
					saGround.xRenderComponent.xTransform = xOwner.xTransform;
					saGround.xRenderComponent.fVirtualHeight = 20;

					saGround.xRenderComponent.fAlpha = 1f;
					saGround.xRenderComponent.fScale = 1f;
					saGround.xRenderComponent.AsAnimated().fAnimationTimeWarp = 1f;
				}



				int iAccelDuration = 8;
				int iInflight = 8;
				int iAccelAtPeriod = 10;

				// For the first 10 frames, three ticks run per update so the dash starts fast.
				int iAnimAccel = iCounter < iAccelAtPeriod ? 3 : 1;

				for (int iAccelStep = 0; iAccelStep < iAnimAccel; iAccelStep++) {
					// At counter 10 the windup is swapped for its mid-dash loop: 303 becomes 310,
					// 305 becomes 311, 320 becomes 321 and 330 becomes 331, each plus the
					// direction offset.
					if (iCounter == iAccelDuration + 2) {
						byte byDir = xOwner.byAnimationDirection;
						int iAnimaitonOffset = byDir * 100;

						if (xOwner.xRenderComponent.iActiveAnimation == 303 + iAnimaitonOffset) {
							xOwner.xRenderComponent.SwitchAnimation((ushort)(/*mid, start, loop*/310 + iAnimaitonOffset));
						} else if (xOwner.xRenderComponent.iActiveAnimation == 305 + iAnimaitonOffset) {
							xOwner.xRenderComponent.SwitchAnimation((ushort)(/*mid, start, loop*/311 + iAnimaitonOffset));
						} else if (xOwner.xRenderComponent.iActiveAnimation == 320 + iAnimaitonOffset) {
							xOwner.xRenderComponent.SwitchAnimation((ushort)(/*mid, start, loop*/321 + iAnimaitonOffset));
						} else if (xOwner.xRenderComponent.iActiveAnimation == 330 + iAnimaitonOffset) {
							xOwner.xRenderComponent.SwitchAnimation((ushort)(/*mid, start, loop*/331 + iAnimaitonOffset));
						}
					}
					if (iCounter < iAccelDuration + iInflight) {
						Vector2 v2Source = (Vector2)dsoVariables["DashOrigin"];
						Vector2 v2Dest = (Vector2)dsoVariables["DashTarget"];

						// The dash lerps over 16 counter ticks: counters 1 to 15 move the boss,
						// and 16 ends the dash.
						float fLambda = iCounter / (float)(iAccelDuration + iInflight);
						// Eases the lerp by passing half the progress through
						// Percent_RealAndragrad.
						fLambda = Utility.Percent_RealAndragrad(fLambda * 0.5f);

						// Ghost images trail only over the first 70% of the path.
						if (fLambda <= 0.7f) {
							Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 0.35f));
						}
						xOwner.xTransform.v2Pos = Vector2.Lerp(v2Source, v2Dest, fLambda);
					} else if (iCounter == iAccelDuration + iInflight) {

						// At 16 the slash hitbox comes off; a queued Meta_AttackDash is started
						// and dequeued on the host, otherwise recovery begins.
						xSwordAttackPhase.UnregisterCurrent();


						if (GetNextAction(false) == Action.Meta_AttackDash) {
							if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
								PerformAction(Action.Meta_AttackDash);
								lenActionQueue.RemoveAt(0);
							}
						} else {
							enCurrentAction = Action.AttackDash_Recover;
							iCounter = 0;
						}

					}





					// The extra ticks raise the counter and update the render component here, so
					// during the fast start the counter climbs 3 per update; the next frame's
					// increment supplies the last step.
					if (iAccelStep < iAnimAccel-1) {
						iCounter++;
						xOwner.xRenderComponent.Update();
					}
				}





			} else if (enCurrentAction == Action.AttackDash_Recover) {

				// Recovery ends at iEarlyRecoveryIndex, or at once if an opening wait follows.
				if (iCounter == iEarlyRecoveryIndex || GetNextAction(false) == Action.Meta_OpeningWait) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.BlinkSlash_Go) {


				// BlinkPos must be stored before this state runs; it is read on every frame.
				Vector2 v2Target = (Vector2)dsoVariables["BlinkPos"];
				if (iCounter == 1) {
					SoundSystem.CueWrapper wrapBlink = CAS.SoundSystem.PlayCue("Zhamla_BlinkStrikeDisappear", xOwner.xTransform.v2Pos);

					// Colour flash: dark blue from frame 1, gold from 5, cleared at 9 when the
					// boss turns invisible.
					xOwner.bAllowColorChange = true;
					xOwner.xRenderComponent.SetEffect(Program.game.dsxEffects["RenderAsColor"], 10);
					xOwner.xRenderComponent.cColor = new Color(23, 28, 47);
				} else if (iCounter == 5) {
					xOwner.xRenderComponent.SetEffect(Program.game.dsxEffects["RenderAsColor"], 10);
					xOwner.xRenderComponent.cColor = new Color(243, 193, 39);
				} else if (iCounter == 9) {
					xOwner.xRenderComponent.ClearEffect();
					xOwner.bAllowColorChange = false;

					// The blink effect is offset +8 for direction 1, -3 for 2, -6 for 0, and -8
					// for any other direction.
					Vector2 v2Pos = new Vector2(-8, 0);
					if (xOwner.byAnimationDirection == 1) {
						v2Pos.X *= -1;
					} else if (xOwner.byAnimationDirection == 2) {
						v2Pos.X += 5;
					} else if (xOwner.byAnimationDirection == 0) {
						v2Pos.X += 2;
					}

					Animation an3 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Spells/Blink/Effect"), new Vector2(23 + 11, 27 + 26), 4, 10, 70, 71, 0, 0, 10);
					SortedAnimated saBlinkEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos + v2Pos, an3));

					// The boss stays at alpha 0 while it travels to BlinkPos.
					xOwner.xRenderComponent.fAlpha = 0f;
				}


				// From frame 13 the boss travels 10 pixels per frame toward BlinkPos and arrives
				// once it is within 10.
				if (iCounter >= 13) {
					float fMoveAmount = 10;
					Vector2 v2Source = xOwner.xTransform.v2Pos;
					float fDist = Vector2.Distance(xOwner.xTransform.v2Pos, v2Target);
					Vector2 v2Nor = Utility.Normalize(v2Target - xOwner.xTransform.v2Pos);

					if (fDist > fMoveAmount) {
						xOwner.xTransform.v2Pos += v2Nor*fMoveAmount;
					} else {

						SoundSystem.CueWrapper wrapBlink = CAS.SoundSystem.PlayCue("Zhamla_BlinkStrikeAppear", xOwner.xTransform.v2Pos);

						xOwner.xTransform.v2Pos = v2Target;
						
						enCurrentAction = Action.AttackDash_Prepare;
						// Rejoins the dash prep partway in; the skip grows with difficulty, up to
						// 25.
						iCounter = Math.Min(10+15, 15 + CAS.DifficultySetting*10);
				
						// For example, difficulty 0 rejoins at 15, read as 16, so with no delay
						// the dash move at 26 comes ten frames later and the lock-on flash fires
						// at once.
						Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 4, 0));
						xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

						xOwner.xBaseStats.bDeathImmune = false;

						ForceLockon();
						Vector2 v2LockonDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
						byte v2Direction = Utility.ConvertV2DirectionToClosestAnimationDirection(v2LockonDir);
						// If the facing changed or the boss is not in a 300–699 dash animation, it
						// switches to the same pose for the new direction.
						if (xOwner.byAnimationDirection != v2Direction ||
							Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 300, 699) == false) {
							float fPassedTicks = xOwner.xRenderComponent.fPassedTicks;
							// Keeps the playing frame when switching to the new direction.
							xOwner.xRenderComponent.SwitchAnimation((ushort)(300 + (xOwner.xRenderComponent.iActiveAnimation%100) + v2Direction*100));
							xOwner.xRenderComponent.fPassedTicks = fPassedTicks;
							xOwner.xRenderComponent.GetCurrentAnimation().Update(fPassedTicks);
						}


						Rectangle recHitbox = xOwner.Bounds;
						// Twenty particles burst out from the hitbox centre, each starting three
						// quarters of the way to a random point inside it and moving away at
						// speeds of 1 to 2.
						for (int i = 0; i < 20; i++) {
							Vector2 v2MiddleHit = Utility.PointToVector2(recHitbox.Center);
							Vector2 v2RandomPointInsideHitbox = Utility.RandomizePositionInsideRectangle(recHitbox, CAS.RandomInVisual);
							Vector2 v2RipDir = Utility.Normalize(v2RandomPointInsideHitbox - v2MiddleHit);
							v2RandomPointInsideHitbox = Vector2.Lerp(v2MiddleHit, v2RandomPointInsideHitbox, 0.75f);
							Program.game._EffectMaster_AddEffect(
								new _Effect_MovingAnimated(v2RandomPointInsideHitbox, SortedAnimated.SortedAnimatedEffects._EnemyEffects_AutumnProjectile_SmallParticle, v2RipDir*(1f+(float)CAS.RandomInVisual.NextDouble()*1f), 30, 0, 0.98f));

						}

					}

					float fThinnessOfRandomBand = 5;
					// Two trail particles spawn per frame, since 10/5 is 2; each turns the travel
					// direction 45° plus up to 90° more, flipped for every other particle.
					for (int i = 0; i < (int)(fMoveAmount/fThinnessOfRandomBand); i++) {
						Vector2 v2Temp = v2Source+v2Nor*fThinnessOfRandomBand + new Vector2(0, -25);
						Vector2 v2RandomDir = Utility.RotateDirectionVector(Utility.RotateDirectionVector(v2Nor, 0.7853981635f), (float)CAS.RandomInVisual.NextDouble()*1.5707963705062866f)*(i%2==0 ? 1 : -1);
						Program.game._EffectMaster_AddEffect(
							new _Effect_MovingAnimated(v2Temp, SortedAnimated.SortedAnimatedEffects._EnemyEffects_AutumnProjectile_SmallParticle,
								v2RandomDir*(0.5f+(float)(1*CAS.RandomInVisual.NextDouble()))));
					}

				}

				
				

			} else if (enCurrentAction == Action.EliteEchoAttack_Prepare) {
				int iPrepareTime = 60;
				// After 60 frames the boss vanishes and the clone sequence begins.
				if (iCounter == iPrepareTime) {
					enCurrentAction = Action.EliteEchoAttack_CloneSoon;
					iCounter = 0;

					CAS.SoundSystem.PlayCue("Zhamla_EchoStartupDisappear", xOwner.xTransform.v2Pos);
				}



			} else if (enCurrentAction == Action.EliteEchoAttack_CloneSoon) {

				int iCloneSoonMaxTime = 12;
				if (iCounter == 1) {
					if (dsoVariables.ContainsKey("EchoOverlay") == false) {
						// Distortion and overlay are made only once per echo attack.
						Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest");
						Program.game.xRenderMaster.xDistortions.fDistortGrade = 0.015f;
						Program.game.xRenderMaster.xDistortions.bEffectOn = true;

						//attempt to freeze distortions by parallax render component
						ParallaxRenderComponent distortThing = new ParallaxRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/ZhamlaEdgeDistortion"), default(Vector2), default(Vector2));
						Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(distortThing);



						RectangleRenderComponent purpleOverlay = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Purple);
						purpleOverlay.xCamera = CAS.StaticCamera;
						SoG.Program.game.xRenderMaster.RegisterAboveSorted(purpleOverlay);
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(purpleOverlay, 28, 0.08f, 0f));
						dsoVariables["EchoOverlay"] = purpleOverlay;
					
					}


					int iZhamlaOut = 6;
					//beginning effect
					ushort ushortCurrentAnimation = xOwner.xRenderComponent.iActiveAnimation;
					// Animations 262, 272, 282 and 292 are the swing poses set in
					// EliteEchoAttack_SwingImminent, 262 plus 10 per direction; after a swing the
					// boss plays a disappear sprite for its facing, otherwise it breaks up in a
					// pixel explosion.
					if (ushortCurrentAnimation == 292 || ushortCurrentAnimation == 282 ||
						ushortCurrentAnimation == 272 || ushortCurrentAnimation == 262) {

						if (xOwner.byAnimationDirection == 0) {
							Animation wor = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Disappear/Up"), new Vector2(38/2, 16 + 45), /*anlength*/3, /*delay*/3, 80, 44 + 38 + 16, 0, 0, /*iterations*/iZhamlaOut);
							SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, wor));   
						} else if (xOwner.byAnimationDirection == 1) {
							Animation wor = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Disappear/Right"), new Vector2(18, 16 + 39), /*anlength*/3, /*delay*/3, 43, 38 + 27, 0, 0, /*iterations*/iZhamlaOut);
							SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, wor));
						} else if (xOwner.byAnimationDirection == 2) {
							Animation wor = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Disappear/Down"), new Vector2(23 / 2 - 2 + 9, 16 + 38), 3, 3, 23 * 2, 38 + 28, 0, 0, iZhamlaOut);
							SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, wor));
						} else if (xOwner.byAnimationDirection == 3) {
							Animation wor = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Disappear/Right"), new Vector2(25, 16 + 39), 3, 3, 43, 65, 0, 0, iZhamlaOut);
							wor.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
							SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, wor));
						}

					} else {
						SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(xOwner.xRenderComponent, 0, 2f, 0.95f, 5, 15, false));
					}

					// From frame 1 the boss is invisible with all colliders off until the real
					// clone is revealed.
					xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
					xOwner.xRenderComponent.fAlpha = 0f;
				}

				if (iCounter == iCloneSoonMaxTime) {
					// At 12 one clone is built for each direction in lbyZhamlaEliteCloneDirs and
					// stored in dbyxZhamlaEliteEchoClones under that direction.
					enCurrentAction = Action.EliteEchoAttack_InCloneSequence;
					iCounter = 0;

					float fCloneHorizontalDist = 38;
					float fCloneVertDist = 30;

					string spritePath = "Sprites/Monster/";
					string cloneChameleonPath = "ColorAdjust/";
					float fCloneOpacity = 0.8f;
					Vector2 v2CloneScaleChameleon = new Vector2(0.3f, 0.95f);
					v2CloneScaleChameleon = new Vector2(1f, 1f);
					//clone down
					if (lbyZhamlaEliteCloneDirs.Contains(0) == true) {
						Vector2 v2FutureTransform;
						v2FutureTransform = Vector2.Zero;

						//animation for spawn. because no zones, it must be created manually
						SortedAnimated sa;
						{
							Animation aa = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Appear/" + cloneChameleonPath + "Down"),
								new Vector2(21*2 + 1, 14 + 75), 
								3, 12, 54 * 2, 45 + 50,
								0, 0, 0,
								Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault,
								true, true,
								new AnimationInstruction(
									new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
									new AnimInsEvent(AnimInsEvent.EventType.AddParticleTest, 8f)));
							// The appear-burst effect is made unregistered; the clone's appear
							// animation triggers it at its end through AnimInsEvent(sa).
							sa = SortedAnimated.CreateChameleon(v2FutureTransform, aa);
							sa.xRenderComponent.Unregister();
						}

						Dictionary<ushort, Animation> dixZhamlaCloneAnimations = new Dictionary<ushort, Animation>();
						{
							dixZhamlaCloneAnimations[0] = new Animation(/*id*/0, /*dir*/0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Appear/" + cloneChameleonPath + "Down"),
									new Vector2(21 * 2 + 1, 14 + 75),
									/*anlength*/3, /*delay*/7, /*framewidth*/54 * 2, /*frameheight*/45 + 50, 0, 0, /*iterations*/1, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true,
									new AnimationInstruction(
										new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
										new AnimInsEvent(sa)),
									new AnimationInstruction(
										new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
										new AnimInsEvent(AnimInsEvent.EventType.PauseAnimation, 1f)));
							dixZhamlaCloneAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Idle/Down"),
								new Vector2(43 / 2 - 2, 33 + 33), 4, 5, 43 * 2, 36 + 37, 0, 0, 9, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
								
							dixZhamlaCloneAnimations[10] = new Animation(10, 0, RenderMaster.txNullTex, 
								new Vector2(62, 63), 4, 3, 133, 92, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);
						}
						// Each clone starts in animation 10, which uses the null texture, so it is
						// not seen until InCloneSequence switches it to 0.
						SortedAnimated saZhamlaClone = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 10, dixZhamlaCloneAnimations));
						saZhamlaClone.xRenderComponent.AsAnimated().xOwnerObject = xOwner;
						saZhamlaClone.xRenderComponent.fVirtualHeight = -23;
						saZhamlaClone.bDestroyAtEnd = false;
						// The clone shares the locked player's transform, so it stays at a fixed
						// offset from that player: this one 30 pixels up.
						saZhamlaClone.xTransform = saZhamlaClone.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
						saZhamlaClone.xRenderComponent.v2OffsetRenderPos.Y = -fCloneVertDist;
						saZhamlaClone.xRenderComponent.fAlpha = fCloneOpacity;
						saZhamlaClone.xRenderComponent.v2Scale = v2CloneScaleChameleon;

						dbyxZhamlaEliteEchoClones[0] = saZhamlaClone;
					}

					//clone left
					if (lbyZhamlaEliteCloneDirs.Contains(3) == true) {
						Vector2 v2FutureTransform;
						v2FutureTransform = Vector2.Zero;

						//animation for spawn. because no zones, it must be created manually
						SortedAnimated sa;
						{
							Animation aa = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Appear/" + cloneChameleonPath + "Right"),
								new Vector2(58, 80), 3, 12, 106, 95, 0, 0, 6,
								Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault,
								true, true,
								new AnimationInstruction(
									new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
									new AnimInsEvent(AnimInsEvent.EventType.AddParticleTest, 8f)));
							sa = SortedAnimated.CreateChameleon(v2FutureTransform, aa);
							sa.xRenderComponent.Unregister();
						}

						Dictionary<ushort, Animation> dixZhamlaCloneAnimations = new Dictionary<ushort, Animation>();
						{
							dixZhamlaCloneAnimations[0] = new Animation(0, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Appear/" + cloneChameleonPath + "Right"),
								new Vector2(29 + 4, 40 - 2 + 40), 3, 7, 54 * 2, 34 + 46 + 15, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true,
								new AnimationInstruction(
									new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
									new AnimInsEvent(sa)),
								new AnimationInstruction(
									new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
									new AnimInsEvent(AnimInsEvent.EventType.PauseAnimation, 1f)));
							dixZhamlaCloneAnimations[1] = new Animation(1, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Idle/Right"),
								new Vector2(58, 66), 4, 5, 81, 73, 0, 0, 9, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
							dixZhamlaCloneAnimations[10] = new Animation(10, 3, RenderMaster.txNullTex,
								new Vector2(62, 63), 4, 3, 133, 92, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);
						}
						SortedAnimated saZhamlaClone = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 10, dixZhamlaCloneAnimations));
						saZhamlaClone.xRenderComponent.AsAnimated().xOwnerObject = xOwner;
						saZhamlaClone.bDestroyAtEnd = false;
						saZhamlaClone.xTransform = saZhamlaClone.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
						// This clone sits 38 pixels left of the locked player.
						saZhamlaClone.xRenderComponent.v2OffsetRenderPos.X = -fCloneHorizontalDist;
						saZhamlaClone.xRenderComponent.fAlpha = fCloneOpacity;
						saZhamlaClone.xRenderComponent.v2Scale = v2CloneScaleChameleon;

						dbyxZhamlaEliteEchoClones[3] = saZhamlaClone;
					}

					//clone up
					if (lbyZhamlaEliteCloneDirs.Contains(2) == true) {
						Vector2 v2FutureTransform;
						v2FutureTransform = Vector2.Zero;

						//animation for spawn. because no zones, it must be created manually
						SortedAnimated sa;
						{
							Animation aa = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Appear/" + cloneChameleonPath + "Up"),
								new Vector2(29 + 4, 40 - 2 + 40), 3, 12, 54 * 2, 45 + 50, 0, 0, 0,
								Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault,
								true, true,
								new AnimationInstruction(
									new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
									new AnimInsEvent(AnimInsEvent.EventType.AddParticleTest, 8f)));
							sa = SortedAnimated.CreateChameleon(v2FutureTransform, aa);
							sa.xRenderComponent.Unregister();
						}

						Dictionary<ushort, Animation> dixZhamlaCloneAnimations = new Dictionary<ushort, Animation>();
						{
							dixZhamlaCloneAnimations[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Appear/" + cloneChameleonPath + "Up"),
								new Vector2(29 + 4, 40 - 2 + 40), 3, 7, 54 * 2, 34 + 46+15, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true,
								new AnimationInstruction(
									new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
									new AnimInsEvent(sa)),
								new AnimationInstruction(
									new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
									new AnimInsEvent(AnimInsEvent.EventType.PauseAnimation, 1f)));
							dixZhamlaCloneAnimations[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Idle/Up"),
								new Vector2(29 + 4, 40), 4, 5, 83, 73, 0, 0, 9, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
							dixZhamlaCloneAnimations[10] = new Animation(10, 2, RenderMaster.txNullTex,
								new Vector2(62, 63), 4, 3, 133, 92, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);
						}
						SortedAnimated saZhamlaClone = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 10, dixZhamlaCloneAnimations));
						saZhamlaClone.xRenderComponent.AsAnimated().xOwnerObject = xOwner;
						saZhamlaClone.bDestroyAtEnd = false;
						saZhamlaClone.xTransform = saZhamlaClone.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
						// This clone sits 30 pixels below the locked player and is drawn at
						// virtual height 25.
						saZhamlaClone.xRenderComponent.v2OffsetRenderPos.Y = fCloneVertDist;
						saZhamlaClone.xRenderComponent.fVirtualHeight = 25;
						saZhamlaClone.xRenderComponent.fAlpha = fCloneOpacity;
						saZhamlaClone.xRenderComponent.v2Scale = v2CloneScaleChameleon;

						dbyxZhamlaEliteEchoClones[2] = saZhamlaClone;
					}

					//clone right
					if (lbyZhamlaEliteCloneDirs.Contains(1) == true) {
						Vector2 v2FutureTransform;
						v2FutureTransform = Vector2.Zero;

						//animation for spawn. because no zones, it must be created manually
						SortedAnimated sa;
						{
							Animation aa = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Appear/" + cloneChameleonPath + "Right"),
								new Vector2(11 + 13, 40 - 2 + 40), 3, 12, 54 * 2, 45 + 50, 0, 0, 0,
								Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault,
								true, true,
								new AnimationInstruction(
									new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
									new AnimInsEvent(AnimInsEvent.EventType.AddParticleTest, 8f)));
							aa.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
							sa = SortedAnimated.CreateChameleon(v2FutureTransform, aa);
							sa.xRenderComponent.Unregister();
						}

						Dictionary<ushort, Animation> dixZhamlaCloneAnimations = new Dictionary<ushort, Animation>();
						{
							dixZhamlaCloneAnimations[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Appear/" + cloneChameleonPath + "Right"),
								new Vector2(11 + 13, 40 - 2 + 40), 3, 7, 54 * 2, 34 + 46, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true,
								new AnimationInstruction(
									new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
									new AnimInsEvent(sa)),
								new AnimationInstruction(
									new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
									new AnimInsEvent(AnimInsEvent.EventType.PauseAnimation, 1f)));
							dixZhamlaCloneAnimations[0].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
							dixZhamlaCloneAnimations[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Echo Clone/Idle/Right"),
								new Vector2(23, 66), 4, 5, 81, 73, 0, 0, 9, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying);
							dixZhamlaCloneAnimations[1].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
							dixZhamlaCloneAnimations[10] = new Animation(10, 1, RenderMaster.txNullTex,
								new Vector2(62, 63), 4, 3, 133, 92, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying);

						}
						SortedAnimated saZhamlaClone = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 10, dixZhamlaCloneAnimations));
						saZhamlaClone.xRenderComponent.AsAnimated().xOwnerObject = xOwner;
						saZhamlaClone.bDestroyAtEnd = false;
						saZhamlaClone.xTransform = saZhamlaClone.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
						// This clone sits 38 pixels right of the locked player, with horizontally
						// flipped sprites.
						saZhamlaClone.xRenderComponent.v2OffsetRenderPos.X = fCloneHorizontalDist;
						saZhamlaClone.xRenderComponent.fAlpha = fCloneOpacity;
						saZhamlaClone.xRenderComponent.v2Scale = v2CloneScaleChameleon;

						dbyxZhamlaEliteEchoClones[1] = saZhamlaClone;
					}
				}
				
				
				

			} else if (enCurrentAction == Action.EliteEchoAttack_InCloneSequence) {

				float fCloneHorizontalDist = 38f;
				float fCloneVertDist = 30f;

				int iCloneVanishTime = 30;
				int iVanishDequeueDist = iCloneVanishTime + 30;
				int iHit = iVanishDequeueDist + 12;
				if (CAS.DifficultySetting >= 3) {
					iVanishDequeueDist = iCloneVanishTime + 20;
					iHit = iVanishDequeueDist + 12;
				}

				// Normally the clones vanish at 66 and the hit comes at 78; on difficulty 3 or
				// more, at 56 and 68.
				iVanishDequeueDist += 6;
				iHit += 6;
				// The clones appear in sorted key order, 5 frames apart.
				List<byte> lbyList = dbyxZhamlaEliteEchoClones.Keys.ToList();
				lbyList.Sort();

				for (int i = 0; i < lbyList.Count; i++) {
					// Clone i appears at 24 + 5i: 24, 29 and 34 for three clones.
					if (iCounter == iCloneVanishTime - 6 + i*5) {
						dbyxZhamlaEliteEchoClones[lbyList[i]].xRenderComponent.AsAnimated().SwitchAnimation(/*id*/0);
						SoG.CAS.SoundSystem.PlayCue("Zhamla_EchoAppear", dbyxZhamlaEliteEchoClones[lbyList[i]].xRenderComponent.xTransform);
					}
				}


				if (iCounter == iVanishDequeueDist) {
					SoG.CAS.SoundSystem.PlayInterfaceCue("Zhamla_EchoDisappear");

					foreach (SortedAnimated sa in dbyxZhamlaEliteEchoClones.Values) {
						// The clone matching byRealClone turns into the boss; the others fade.
						if (sa.xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection == byRealClone) {
							sa.bToBeDestroyed = true;
							// The boss faces opposite the clone's direction: (byRealClone + 2) % 4
							// turns 1 into 3 and 0 into 2.
							byte byRealDir = (byte)((byRealClone + 2) % 4);
							xOwner.xRenderComponent.SwitchAnimation((ushort)(700 + byRealDir));

							xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
							xOwner.xRenderComponent.fAlpha = 1f;
						} else {
							Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(sa.xRenderComponent, 8, sa, 1f, 0f));
						}
						
					}
				}


				if (iCounter < iHit) { //period when normalizing to player position
					float fDist = fCloneVertDist;
					// Directions 1 and 3 use the 38-pixel side distance; 0 and 2 use 30.
					if (byRealClone == 1 || byRealClone == 3) {
						fDist = fCloneHorizontalDist;
					}
					// Until the hit, the boss stays fixed beside the player on the real clone's
					// side.
					xOwner.xTransform.v2Pos = xPlayerLockedOnto.xTransform.v2Pos + Utility.AnimationDirectionToVector2(byRealClone)*fDist;

				}


				if (iCounter == iHit) {
					if (Program.game.xRenderMaster.xDistortions != null) {
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutDistortions(0.005f));
					}

					if (dsoVariables.ContainsKey("EchoOverlay")) {
						RectangleRenderComponent purpleOverlay = (RectangleRenderComponent)dsoVariables["EchoOverlay"];
						Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(purpleOverlay, 40, purpleOverlay.fAlpha, 0f));
						dsoVariables.Remove("EchoOverlay");
					}
					
				}

				



				if (iCounter == iHit) {

					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
						enCurrentAction = Action.EliteEchoAttack_SwingImminent;
						iCounter = 0;
						xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

						// The next cycle's directions and real clone are chosen here on the host
						// and sent to clients with the boss position.
						lbyZhamlaEliteCloneDirs = new List<byte> { 0, 1, 2, 3 };

						int iClonesLeft = 3;

						// Randomly keeps 3 of 4 directions, then picks the real one among them.
						while (lbyZhamlaEliteCloneDirs.Count > iClonesLeft) {
							// Next(count) returns 0 to count − 1, so each removal takes out one
							// random remaining direction.
							lbyZhamlaEliteCloneDirs.RemoveAt(CAS.RandomInLogic.Next(lbyZhamlaEliteCloneDirs.Count));
						}

						byRealClone = lbyZhamlaEliteCloneDirs[CAS.RandomInLogic.Next(lbyZhamlaEliteCloneDirs.Count)];
						List<float> lfDat = new List<float>();
						lfDat.Add(xOwner.xTransform.v2Pos.X);
						lfDat.Add(xOwner.xTransform.v2Pos.Y);
						lfDat.Add(iClonesLeft);
						// The payload is X, Y, the clone count, the real clone, then one entry per
						// direction: seven floats for three clones.
						lfDat.Add(byRealClone);
						for (int i = 0; i < lbyZhamlaEliteCloneDirs.Count; i++) {
							lfDat.Add(lbyZhamlaEliteCloneDirs[i]);
						}
						SendClientInstruction((byte)Instruction.ZhamlaCloneAttack_Teleported, lfDat.ToArray());
					}


						
				}



			} else if (enCurrentAction == Action.EliteEchoAttack_SwingImminent) {
				// The swing is delayed by up to 20 frames of network delay.
				int iImminentFreeze = 20 + Math.Min(20, iWorstNetworkDelay);
				if (CAS.DifficultySetting >= 3) {
					// With a delay of 5 the swing comes at 25, or 21 on difficulty 3 or more;
					// delays above 20 count as 20.
					iImminentFreeze = 16 + Math.Min(20, iWorstNetworkDelay);
				}

				if (iCounter == iImminentFreeze) {

					// The swing animation is 262 plus 10 per facing direction, the ids the next
					// clone cycle checks for its disappear sprite.
					xOwner.xRenderComponent.SwitchAnimation((ushort)(262 + xOwner.byAnimationDirection * 10));
					Vector2 v2DirectionOfHit = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);


					if (xSwordAttackPhase != null) {
						xSwordAttackPhase.UnregisterCurrent();
					}

					xSwordAttackPhase = new AttackPhase(xOwner);
					xSwordAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
					xSwordAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
					xSwordAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.DynamicEnvironment);
					xSwordAttackPhase.xStats.bCanHitDynamicButDealsNoDamage = true;
					xSwordAttackPhase.xStats.sAttackHandle = "SliceSpike";
					Vector2 v2ColliderOffset = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 26 + new Vector2(0, -8);
					SphereCollider primaryCollider = new SphereCollider(38, v2ColliderOffset, xOwner.xTransform, 10000f, xOwner);
					xSwordAttackPhase.lxCurrentColliders.Add(primaryCollider);
					primaryCollider.xAttackPhase = xSwordAttackPhase;
					primaryCollider.bIsLarge = false;
					primaryCollider.bIsFlying = false;
					xSwordAttackPhase.xStats.iBreakingPower = 9;

					if (bBraceletIsOn) {
						xSwordAttackPhase.xStats.fKnockBack = 35;
						xSwordAttackPhase.xStats.fKnockBackOnPerfectGuard = 20;
					} else {
						xSwordAttackPhase.xStats.fKnockBack = 20f;
						xSwordAttackPhase.xStats.fKnockBackOnPerfectGuard = 6f;
					}
					xSwordAttackPhase.xStats.v2AttackDirectionOverride = v2DirectionOfHit;
					xSwordAttackPhase.xStats.v2KnockbackDirectionOverride = v2DirectionOfHit;
					xSwordAttackPhase.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
					xSwordAttackPhase.xStats.fArmorPenetration = ArmorPenetration;
					xSwordAttackPhase.xStats.enShieldCrush = AttackStats.ShieldCrush.None;
					xSwordAttackPhase.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
					xSwordAttackPhase.xStats.enAttackType = SoG.AttackStats.Type.Physical;
					xSwordAttackPhase.xStats.bKnockbackShieldRedistribution = false;
					xSwordAttackPhase.xStats.bNonDamaging = xOwner.bNonDamaging;
					xSwordAttackPhase.RegisterCurrent();

				}

				
				

				int iFreeze = 20;
				if (CAS.DifficultySetting >= 3) {
					iFreeze = 8;
				}
				// With no delay the swing lasts until 40, or until 24 on difficulty 3 or more.
				if (iCounter == iImminentFreeze + iFreeze) {
					
					// Each swing uses up one of iCloneSlashesToDo; while some remain the boss goes
					// straight back to CloneSoon.
					iCloneSlashesToDo--;


					if (iCloneSlashesToDo > 0) {
						enCurrentAction = Action.EliteEchoAttack_CloneSoon;
						iCounter = 0;
					} else {
						enCurrentAction = Action.EliteEchoAttack_Recover;
						iCounter = 0;

					}
				}
				




			} else if (enCurrentAction == Action.EliteEchoAttack_Recover) {
				if (iCounter == 4) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;


					if (GetNextAction(false) != Action.Meta_OpeningWait) {
						byte byDir = xOwner.byAnimationDirection;
						int iAnimaitonOffset = byDir * 100;
						// Unless an opening wait follows, animation 307 plus the direction offset
						// plays with a 28-frame pause.
						xOwner.xRenderComponent.SwitchAnimation((ushort)(307 + iAnimaitonOffset));
						iCounter = -28;
					}


				}


			} else if (enCurrentAction == Action.SideAirDash_Prepare) {
				// This state does nothing here except let the counter advance.
				return;
			} else if (enCurrentAction == Action.SideAirDash_GoingUp) {
				int iSlowUpUntilAfter = 85;
				int iStayUpinTheAirFor = 30;
				// The offset is -85 times Percent_RealAndragrad of half the progress, with the
				// progress capped at 1 after 30 frames.
				float fMove = (float)Math.Min(1f, iCounter / (float)iStayUpinTheAirFor);
				float newF = Utility.Percent_RealAndragrad(fMove*0.5f);
				xOwner.xRenderComponent.v2OffsetRenderPos.Y = newF * -iSlowUpUntilAfter;




				int iMoveOutAfter = iStayUpinTheAirFor + 40;
				// With no delay the landing target is fixed at 70 − 30 = 40; a delay of 5 moves it
				// to 35. The charge cue plays at frame 1.
				int iMoveOutAfterPlayerHide = 30 + iWorstNetworkDelay;

				if (iCounter == iMoveOutAfter - 69) {
					SoG.CAS.SoundSystem.PlayInterfaceCue("Zhamla_IceJump_ChargeAndAttack_STEREO");
				}

				// The target is fixed 30 frames plus delay before leaving, so clients have it in
				// time.
				if (iCounter == iMoveOutAfter-iMoveOutAfterPlayerHide
					&& CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {

						dsoVariables["AirDashSource"] = xOwner.xTransform.v2Pos;
						dsoVariables["AirDashTarget"] = xPlayerLockedOnto.xTransform.v2Pos;

						SortedAnimated saMarker;
						{
							saMarker = Program.game._EffectMaster_AddEffect(new SortedAnimated(xPlayerLockedOnto.xTransform.v2Pos,
                                SortedAnimated.SortedAnimatedEffects.Targeting_TimingCircle_BlueBig, RenderMaster.SubRenderLayer.Unregistered));
							// The marker's time warp is 1.2 × 30/42 ≈ 0.86.
							saMarker.xRenderComponent.AsAnimated().GetCurrentAnimation().fInnateTimeWarp = 1.2f*30f/42f;
						}
						CreateThrowIndicatorEffect(xPlayerLockedOnto.xTransform.v2Pos, Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos));


						int iMsgNumber = (int)Instruction.FlyingJump_LandingSpotMarker;
						float[] afData = new float[] { xPlayerLockedOnto.xTransform.v2Pos.X, xPlayerLockedOnto.xTransform.v2Pos.Y };
						SendClientInstruction((byte)iMsgNumber, afData);
				}

				


				if (iCounter == iMoveOutAfter-12 &&
					CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
						// At 58 the boss switches to 203 when facing direction 1, or 213
						// otherwise, and clients are told to match.
						xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 203 : 213));

						SendClientInstruction((byte)Instruction.SideAirDash_TurnInvisibleAnimationForIceJump);
				}

			} else if (enCurrentAction == Action.SideAirDash_Go) {

				Vector2 v2Source = (Vector2)dsoVariables["AirDashSource"];
				Vector2 v2Target = (Vector2)dsoVariables["AirDashTarget"];
				float fJumpHeight = 85;


				int iTimeToTarget = 12;
				// White ghost images trail for the first 12 frames of the dash.
				if (iCounter < iTimeToTarget) {
					Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 0.7f));
				}

				// A 12-frame lerp; the height goes from -85 to 0.
				float fLambda = iCounter / (float)iTimeToTarget;
				// At 12 lambda is 1, so the boss is exactly at the target with a height offset of
				// 0.
				xOwner.xTransform.v2Pos = Vector2.Lerp(v2Source, v2Target, fLambda);

				xOwner.xRenderComponent.v2OffsetRenderPos.Y = MathHelper.Lerp(-fJumpHeight, 0, fLambda);

				if (iCounter == iTimeToTarget - 8) {
					SoG.CAS.SoundSystem.PlayInterfaceCue("Zhamla_IceJump_Land_STEREO");

					// At frame 4 the landing cue plays and the draw height is raised to 10.
					xOwner.xRenderComponent.fVirtualHeight = 10f;
				}

				if (iCounter == iTimeToTarget) {



					enCurrentAction = Action.SideAirDash_Recover;
					iCounter = 0;

					xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

					Program.game.xRenderMaster.xCoolZoomControls.Enter(xOwner.xTransform.v2Pos, 30, 5, 50, 2, 0.3f, 0.1f);
					CAS.Camera.SetShake(50);

					xOwner.xRenderComponent.SwitchAnimation(93);
					// Overwrites the state set above: the landing uses the space-jump recovery.
					enCurrentAction = Action.SpaceJump_Recovery;
					iCounter = 0;



					// rcShadow is unregistered on landing.
					rcShadow.Unregister();

					//entity handling
					SphereCollider primaryCollider = new SphereCollider(30f, xOwner.xTransform.v2Pos, 0, xOwner);

					// Only non-clients create the crash explosion; it matches the space jump
					// landing but adds breaking power 10 and no dynamic hits.
					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) {
						_EnemySpells_ArbitraryCircularExplosion spell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._EnemySpell_ArbitraryCircularExplosion, xOwner,
							primaryCollider.WorldPosition, false);
						spell.iDelay = 4;
						spell.xAttackPhasePlayer.lxCurrentColliders[0] = primaryCollider;
						primaryCollider.xAttackPhase = spell.xAttackPhasePlayer;

						spell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
						spell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK * 2;
						spell.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
						spell.xAttackPhasePlayer.xStats.fStrengthVersusShields = 0.5f;
						spell.xAttackPhasePlayer.xStats.fKnockBack = 50;
						spell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
						spell.xAttackPhasePlayer.xStats.bBreakBarrier = true;
						spell.xAttackPhasePlayer.xStats.bCanHitDynamicButDealsNoDamage = false;
						spell.xAttackPhasePlayer.xStats.iBreakingPower = 10;
					}

					//ice spikes
					Vector2 v2Direction = Utility.Normalize(v2Target - v2Source);
					float fIceSpikeSpeed = 8f;
					int iTimeToLand = 60;
					float fSeparation = 0.5f;

					// The spikes start 20 pixels behind the landing point, against the dash
					// direction.
					Vector2 v2Start = xOwner.xTransform.v2Pos + -v2Direction * 20;

					// Three spikes: one along the dash, and one turned 0.5 radians to each side.
					for (int i = 0; i < 3; i++) {
						Vector2 v2Dir;
						if (i == 0) {
							v2Dir = v2Direction;
						} else if (i == 1) {
							v2Dir = Utility.RotateDirectionVector(v2Direction, -fSeparation);
						} else {
							v2Dir = Utility.RotateDirectionVector(v2Direction, fSeparation);
						}

						CAS.Camera.SetShake(30);
						// Each spike pairs a visual watcher with a 1-pixel collider on layer 30, a
						// handler watcher, and an invisible bullet that carries the damage.
						Watchers.FakeIceSpikesWatcher fiswSpike = (Watchers.FakeIceSpikesWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.FakeIceSpikesWatcher(v2Start, v2Dir*fIceSpikeSpeed, iTimeToLand));
						SphereCollider scSpikeCollider = new SphereCollider(1f, Vector2.Zero, 0, null);
						scSpikeCollider.ibitLayers = Utility.CreateIntMask(30);
						fiswSpike.SetCollider(scSpikeCollider);

						
						Program.game._EntityMaster_AddWatcher(new Watchers.DadIceSpikeColliderHandlerWatcher(v2Start, scSpikeCollider.xMountTransform, 1, 72));


						_EnemySpells_GenericStraightBullet sb = (_EnemySpells_GenericStraightBullet)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_PhasemanRedBullet, xOwner, v2Start);
						sb.bReflectableOnPerfectGuard = false;
						sb.xRenderComponent.fAlpha = 0f;
						(sb.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 14;
						(sb.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
						sb.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
						sb.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
						sb.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.DynamicEnvironment);
						sb.xAttackPhasePlayer.xStats.bCanHitDynamicButDealsNoDamage = true;
						sb.v2Direction = v2Dir;
						sb.fVelocity = fIceSpikeSpeed;
						// The bullet lives for 60 × 3/2 = 90 frames and registers against static
						// colliders at the same count.
						sb.iDestroyAt = iTimeToLand*3/2;
						sb.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
						sb.xAttackPhasePlayer.xStats.fArmorPenetration = ArmorPenetration;
						sb.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
						sb.xAttackPhasePlayer.xStats.v2SideKnockbackOverride = v2Dir * 0.5f;
						sb.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Dir;
						sb.xAttackPhasePlayer.xStats.fKnockBack = 30;
						sb.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 15;
						sb.xAttackPhasePlayer.xStats.bKnockbackShieldRedistribution = false;
						sb.iRegisterAgainstStaticAt = iTimeToLand*3/2;
					}

				}



			} else if (enCurrentAction == Action.SideAirDash_Recover) {

				if (iCounter == 30) {
					xOwner.xRenderComponent.fVirtualHeight = 0f;


					enCurrentAction = Action.Chillin;
					// Idle starts at 0 if an opening wait follows; otherwise animation 84 plays
					// with a 100-frame pause.
					if (GetNextAction(false) == Action.Meta_OpeningWait) {
						iCounter = 0;
					} else {

						xOwner.xRenderComponent.SwitchAnimation(84);
						iCounter = -100;
					}
				}


			} else if (enCurrentAction == Action.ThrowFireBloom_Prepare) {
				if (iCounter == 12) {
					enCurrentAction = Action.ThrowFireBloom_Go;
					iCounter = 0;

					xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 222 : 232));
					// The throw animation plays at 1.35 speed. ThrowFireBloom_Go has no branch
					// here, so it falls through to the final else.
					xOwner.xRenderComponent.fAnimationTimeWarp = 1.35f;
				}
			} else if (enCurrentAction == Action.ThrowFireBloom_Recover) {
				if (iCounter == iEarlyRecoveryIndex) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.ScreenWideFireBloom_Prepare) {
				return;

			} else if (enCurrentAction == Action.ScreenWideFireBloom_Recover) {
				if (iCounter == 40) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.IceWind_Prepare) {
				if (iCounter == 8) {
					ushort id = (ushort)dsoVariables["IceWindID"];
					int i = (int)dsoVariables["IceWindSlot"];
					int iDuration = 180;
					// Slot i picks one of two rows, 125px apart.
					Vector2 v2Pos = new Vector2(640, 307 + 125*i);
					int iStartup = 60;
					float fWidth = 125f;
					Vector2 v2Dir = new Vector2(-1, 0);
					int iExtraLength = 0;
					if (dsoVariables.ContainsKey("IceWindDurationIncrease")) {
						// Each point of IceWindDurationIncrease adds 100 frames, so 2 gives 380;
						// the key is removed after one use.
						iExtraLength = (int)dsoVariables["IceWindDurationIncrease"];
					}
					dsoVariables.Remove("IceWindDurationIncrease");
					iDuration += iExtraLength * 100;

					_EnemySpells_WinterElderIceWind xIceWind = (_EnemySpells_WinterElderIceWind)Program.game._EntityMaster_AddSpellInstance(
						id, SpellCodex.SpellTypes._EnemySpell_WinterElderIceWind, new EntityShell(), 
						v2Pos, false, v2Pos.X, v2Pos.Y, v2Dir.X, v2Dir.Y, fWidth, iStartup, iDuration);
					if (i == 0) {
						// Slot 0 ends through TopWindEnd and calls MuteFiresForReason under
						// TopWind; slot 1 uses BotWindEnd and BottomWind. Both pass the 60-frame
						// startup.
						xIceWind.delRunOnEnd = TopWindEnd;
						MuteFiresForReason("TopWind", iStartup);
					} else {
						xIceWind.delRunOnEnd = BotWindEnd;
						MuteFiresForReason("BottomWind", iStartup);
					}
					xIceWind.iDuration = iDuration;
					xIceWind.v2OriginPoint = v2Pos;
					xIceWind.iStartup = iStartup;
					xIceWind.fWidth = fWidth;
					xIceWind.v2Direction = v2Dir;
					xIceWind.xAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
					xIceWind.xAttackPhase.xStats.bDontTriggerPlayerInvincibility = true;
					xIceWind.xAttackPhase.xStats.bFlatArmorPenetration = true;
					xIceWind.xAttackPhase.xStats.iBreakingPower = -1;
					// The wind deals a fifth of iATK, with flat armour penetration, and does not
					// trigger player invincibility.
					xIceWind.xAttackPhase.xStats.iBaseDamage = xOwner.xBaseStats.iATK / 5;
					xIceWind.xAttackPhase.xStats.fArmorPenetration = ArmorPenetration;
					xIceWind.xAttackPhase.xStats.v2AttackDirectionOverride = xIceWind.v2Direction;

					enCurrentAction = Action.IceWind_Recover;
					iCounter = 0;
				}
			} else if (enCurrentAction == Action.IceWind_Recover) {
				if (iCounter == 20) {
					xOwner.xRenderComponent.SwitchAnimation(151);
					enCurrentAction = Action.Chillin;
					iCounter = -24;
				}


			} else if (enCurrentAction == Action.SummonCloud_Prepare) {

				if (iCounter == 8) {
					ushort id = (ushort)dsoVariables["CloudSpellID"];
					// The cloud spawns at (246, 324) under the ID stored in CloudSpellID and
					// drifts down-left at 1.5.
					_EnemySpells_ZhamlaCloud cloud = (_EnemySpells_ZhamlaCloud)Program.game._EntityMaster_AddSpellInstance(id, SpellCodex.SpellTypes._EnemySpell_Zhamla_Cloud, xOwner, new Vector2(246, 324), false);
					cloud.v2GeneralMoveDir = Utility.Normalize(new Vector2(-1, 1));
					cloud.fMoveSpeed = 1.5f;
					cloud.xAttackPhase.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
					cloud.xAttackPhase.xStats.fArmorPenetration = ArmorPenetration;
					cloud.xAttackPhase_ContinuousBeam.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
					cloud.xAttackPhase_ContinuousBeam.xStats.fArmorPenetration = ArmorPenetration;
					enCurrentAction = Action.SummonCloud_Recover;
					iCounter = 0;
				}
			} else if (enCurrentAction == Action.SummonCloud_Recover) {
				if (iCounter == iEarlyRecoveryIndex) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.SummonFrostyFAKE_Prepare) {
				
				int iPreparedelay = (int)(fExtraMoveStartup*40f);
				// With debug 0 the summon fires at frame 8; each tenth of the debug value adds 4
				// frames.
				if (iCounter == 38-30+iPreparedelay) {
					Vector2 v2AroundPlayer = new Vector2(MathHelper.Clamp(xPlayerLockedOnto.xTransform.v2Pos.X, recHomeRectangle.X + 50, recHomeRectangle.Right - 50),
													MathHelper.Clamp(xPlayerLockedOnto.xTransform.v2Pos.Y, recHomeRectangle.Top + 30, recHomeRectangle.Bottom - 30));
					_EnemySpells_ZhamlaFrostySlam frostySlam = (_EnemySpells_ZhamlaFrostySlam)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpell_ZhamlaFrostySummon, xOwner, v2AroundPlayer, false);
					// The crash time is pushed back by iWorstNetworkDelay frames.
					frostySlam.iCrashDownAt += iWorstNetworkDelay;
					frostySlam.Warn();
					frostySlam.xAttackPhase.xStats.iBaseDamage = (int)(xOwner.xBaseStats.iATK*1.5f);
					frostySlam.xAttackPhase.xStats.fArmorPenetration = ArmorPenetration;
					frostySlam.iSpawningSpellIDStart = ISpellInstance.iIDPool;
					// Twenty spell IDs are reserved from the pool for the slam, starting at
					// iSpawningSpellIDStart.
					ISpellInstance.iIDPool += 20;

					CAS.SoundSystem.PlayCue("Zhamla_FrostyFoeAssist", v2AroundPlayer);

					enCurrentAction = Action.SummonFrostyFAKE_Recover;
					iCounter = 0;
					// Clients receive the slam's ID, position and crash time.
					List<float> lfDat = new List<float>{ frostySlam.iID, v2AroundPlayer.X, v2AroundPlayer.Y, frostySlam.iCrashDownAt };
					SendClientInstruction((byte)Instruction.ZhamlaFrostySummon, lfDat.ToArray());
				}
			} else if (enCurrentAction == Action.SummonFrostyFAKE_Recover) {
				if (iCounter == iEarlyRecoveryIndex) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.SummonSequence_Idle) {

				
				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) {
					return;
				}

				//Ice winds
				Bagmen.EndGame_ZhamlaBattle btZhamla = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
				// Fiesta states 3–9 send ice winds. The period depends on the state; a wind fires
				// at period offset 100.
				if (btZhamla.iSummonFiestaState >= 3 && btZhamla.iSummonFiestaState < 10) {
					// For example, period 400 gives winds at counter 100, 500 and 900, and period
					// 200 at 100, 300 and 500; the counter keeps running when the period changes.
					iIceWindDuringSummonPhaseCounter++;
					int iPeriod = 400;
					if (btZhamla.iSummonFiestaState == 4) {
						iPeriod = 200;
					} else if (btZhamla.iSummonFiestaState == 5) {
						iPeriod = 600;
					}
						if (iIceWindDuringSummonPhaseCounter%iPeriod == 100 &&
							CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client){

								// Rows 0 to 2 spawn at Y 291, 371 and 451.
								int iRow = CAS.RandomInLogic.Next(3);
								int iDuration = 160;
								Vector2 v2Pos = new Vector2(640, 291 + 80*iRow);
								int iStartup = 60;
								float fWidth = 60f;
								Vector2 v2Dir = new Vector2(-1, 0);
								// The same row with a live wind extends it instead of stacking
								// another.
								if (iIceWindDuringSummonPhasePreviousSlot == iRow && 
									xCurrentWind != null && xCurrentWind.bToBeDestroyed == false) {
									//mixes effect of two winds
									xCurrentWind.iDuration += iPeriod;
								} else {
									iIceWindDuringSummonPhasePreviousSlot = iRow;

									xCurrentWind = (_EnemySpells_WinterElderIceWind)Program.game._EntityMaster_AddSpellInstance(
										SpellCodex.SpellTypes._EnemySpell_WinterElderIceWind, new EntityShell(), v2Pos, true,
										v2Pos.X, v2Pos.Y, v2Dir.X, v2Dir.Y, fWidth, iStartup, iDuration);
									xCurrentWind.iDuration = iDuration;
									xCurrentWind.v2OriginPoint = v2Pos;
									xCurrentWind.iStartup = iStartup;
									xCurrentWind.fWidth = fWidth;
									xCurrentWind.v2Direction = v2Dir;

									xCurrentWind.xAttackPhase.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
									xCurrentWind.xAttackPhase.xStats.bDontTriggerPlayerInvincibility = true;
									xCurrentWind.xAttackPhase.xStats.bFlatArmorPenetration = true;
									xCurrentWind.xAttackPhase.xStats.iBreakingPower = -1;
									xCurrentWind.xAttackPhase.xStats.iBaseDamage = xOwner.xBaseStats.iATK / 5;
									xCurrentWind.xAttackPhase.xStats.fArmorPenetration = ArmorPenetration;
									xCurrentWind.xAttackPhase.xStats.v2AttackDirectionOverride = xCurrentWind.v2Direction;
								}
						}
				}

				// Only fiesta state 5 goes on to summon vines or ranged plants.
				if (btZhamla.iSummonFiestaState != 5) {
					return;
				}




				if (CAS.IsDebugFlagSet("novine")) {
					return;
				}

				// After 300 frames the boss summons vines when a ranged plant already exists,
				// otherwise a ranged plant.
				if (iCounter >= 300) {
					List<Enemy> liAlreadyExisting = Program.game.GetEnemiesOfType(SoG.EnemyCodex.EnemyTypes.Boss_Zhamla_RangedPlant);
					if (liAlreadyExisting.Count > 0) {
						enCurrentAction = Action.SummonSequence_SummoningVine;
						iCounter = 0;
					} else {
						enCurrentAction = Action.SummonSequence_SummoningRanged;
						iCounter = 0;
					}
				}

			} else if (enCurrentAction == Action.SummonSequence_SummoningVine) {

				// Four vines appear at frames 4, 12, 24 and 36, one for each direction.
				int iAnimOffset = (iCounter%300);

				List<int> liAppear = new List<int>{
					0 + (1*4),
					0 + (3*4),
					0 + (6*4),
					0 + (9*4),
				};

				for (int vineid = 0; vineid < liAppear.Count; vineid++) {
					if (liAppear[vineid] == iAnimOffset) {
						byte byDirection = (byte)vineid;

						// The spawn point is 30 pixels opposite the vine's direction from the
						// player, plus up to 8 pixels at random.
						Vector2 v2WhereItSpawns = xPlayerLockedOnto.xTransform.v2Pos + (-Utility.AnimationDirectionToVector2(byDirection)*30) + Utility.RandomizeVector2Direction(CAS.RandomInVisual)*8f;
						if (recHomeRectangle.Contains(Utility.Vector2ToPoint(v2WhereItSpawns))) {
							ushort id = ISpellInstance.iIDPool++;
							SpawnVine(id, v2WhereItSpawns, byDirection);
						} else { //when it does not fit the limited movement area, it must be in reverse!
							List<_EnemySpells_GiantVineSlam> liveNeighbor = Program.game.xEntityMaster.dixActiveSpellInstances.Values.OfType<_EnemySpells_GiantVineSlam>().ToList();

							v2WhereItSpawns = xPlayerLockedOnto.xTransform.v2Pos;
							// If that point is outside the home rectangle, the vine instead starts
							// 40 pixels from the player toward the rectangle's centre, pointing
							// that way.
							Vector2 v2DirectionOfEntry = Utility.Normalize(Utility.PointToVector2(recHomeRectangle.Center) - v2WhereItSpawns);
							v2WhereItSpawns += v2DirectionOfEntry * 40;

							// Steps randomly until the spot is 12px or more from every live vine.
							while (true) { 
								v2WhereItSpawns += Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 14;
								bool bFound = false;
								foreach (_EnemySpells_GiantVineSlam gvs in liveNeighbor) {
									if (Vector2.Distance(gvs.xTransform.v2Pos, v2WhereItSpawns) < 12) {
										bFound = true;
									}
								}
								if (bFound == false) {
									break;
								}
							}

							// A vine whose walked spot is still outside the rectangle is not
							// spawned.
							if (recHomeRectangle.Contains(Utility.Vector2ToPoint(v2WhereItSpawns))) {
								byDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(v2DirectionOfEntry);
								{
									ushort id = ISpellInstance.iIDPool++;
									SpawnVine(id, v2WhereItSpawns, byDirection);
								}
							}

						}
					}




				}



				// = 285.
				if (iCounter == 300 - 15 - 25 - 20 + 45) {
					enCurrentAction = Action.SummonSequence_Idle;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.SummonSequence_SummoningRanged) {

				// At frame 60 the boss is added to the entity master's recall list, and idle
				// resumes at 111.
				if (iCounter == 57-9+9 + 3) {
					Program.game.xEntityMaster.lxToRecall.Add(xOwner);
				}
				if (iCounter == 87-9 + 3 + 30) {
					enCurrentAction = Action.SummonSequence_Idle;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.QuickAmalet_Prepare ||
						enCurrentAction == Action.MediumAmalet_Prepare) {

						

				// Quick prepare waits 40 frames and medium 60, or 10 and 30 after
				// QuickStartAmalet, which is then removed; both go to QuickAmalet_Go, where
				// enMetaAction picks the pattern.
				int iCounterTime = enCurrentAction == Action.QuickAmalet_Prepare ? 40 : 60;

				if (dsoVariables.ContainsKey("QuickStartAmalet")) {
					iCounterTime = enCurrentAction == Action.QuickAmalet_Prepare ? 10 : 30;
				}
			
					
				if (iCounter == iCounterTime) {
						dsoVariables.Remove("QuickStartAmalet");
						enCurrentAction = Action.QuickAmalet_Go;
						iCounter = 0;
				}



			} else if (enCurrentAction == Action.QuickAmalet_Go) {



					
					

				int endAmaletAnimationOffset = -40;
				// LaserRand must hold a System.Random; the patterns that draw from it use it
				// instead of the shared logic stream.
				System.Random rand = dsoVariables["LaserRand"] as System.Random;


				if (enMetaAction == Action.Meta_MediumAmalet_BulletHellComboA) {
					int orbitNextAt = 0 + 90;
					// Rings of 20 orbit bullets, 18° apart, fire at 1, 91 and 181; the spin
					// alternates: 1/90 = 0 gives 1, 91/90 = 1 gives -1.
					if (iCounter%orbitNextAt == 1) {
						int howManyToSpawn = 20;
						ushort spellID = (ushort)dsoVariables["SpellIDStart"];
						int orbitVariation = iCounter/orbitNextAt %2 == 0 ? 1 : -1;
						for (int i = 0; i < howManyToSpawn; i++) {
							float offsetRad = i / (float)howManyToSpawn*(float)Math.PI*2f;
							_EnemySpells_GenericOrbitBullet bb = 
							FireOrbitBullet(spellID++,orbitVariation, (float)(offsetRad + (3*Math.PI/2) - (0*Math.PI/4)), 
								fRotVelocity: 0.004f, fDistanceVelocity: 1.2f);
							bb.iDestroyAt = 600;
						}

						// SpellIDStart is advanced past the 20 IDs used, so the next ring starts
						// after them.
						dsoVariables["SpellIDStart"] = spellID;


					}



					// At 10, 50, 90 and so on a mega bullet fires: a plain one in even 40-frame
					// blocks, a homing-spawning one in odd blocks.
					if (iCounter%(0+40) == 10) {
						if (iCounter/(0+40)%2 == 0) {
							FireMegaBullet(Utility.RandomizeVector2Direction(CAS.RandomInLogic), fVelocity: 2f, fAcceleration: 1f*0.97f, iSurviveTime: 60);
						} else {
							FireMegaBullet_SpawnsHoming(Utility.RandomizeVector2Direction(CAS.RandomInLogic), fVelocity: 2f, fAcceleration: 1f*0.97f, iSurviveTime: 60);
						}
					}

					if (iCounter == 240) {
						enCurrentAction = Action.QuickAmalet_Recover;
						iCounter = 0;
					}
				} else if (enMetaAction == Action.Meta_MediumAmalet_LaserEvilEyeStyle_Chaos) {
					// A laser fires in a random direction on every fourth frame for 240 frames.
					if (iCounter%4 == 1) {
						Vector2 v2Lazir = Utility.RandomizeVector2Direction(rand);
						FireArbitraryLaser(v2Lazir);
					}


					if (iCounter == 240) {
						enCurrentAction = Action.QuickAmalet_Recover;
						iCounter = 0;
					}
				} else if (enMetaAction == Action.Meta_MediumAmalet_LaserFanTargetingBullets) {
					int iHowMany = 3;
					int iPieces = 13;
					int iBulletsNeeded = iPieces*iHowMany;

					iBulletsNeeded += 2;
					// 2π/13 ≈ 0.483 radians, less a third, gives steps of about 0.322; 41 steps
					// turn the laser about 13.2 radians, over two full turns, mirrored when facing
					// direction 1.
					float fPieceSize = (float)(Math.PI*2)/ iPieces;

					//find the distance between the outermost ones, then start at a little lower to balance it out
					fPieceSize = fPieceSize - (fPieceSize/ iHowMany);

					int iFreqOfBurstMultiple = 5;
					// A laser fires at counters 1, 6, 11 and so on, one step per 5 frames, ending
					// at step 41, counter 206.
					if (iCounter%iFreqOfBurstMultiple == 1) {
						int iCurrentPortionUp = iCounter/iFreqOfBurstMultiple;

						// A homing-spawning mega bullet fires on steps 0, 13, 26 and 39.
						bool bSpawn = iCurrentPortionUp%(iPieces) == 0;
						if (CAS.DifficultySetting > 0 && iCounter == 240) {
							bSpawn = iCurrentPortionUp%(iPieces) == iPieces/2;
						}

						if (bSpawn) {
							//spawn a bullet every new full cycle
							int iShot = 1;
							for (int i = 0; i < iShot; i++) {
								FireMegaBullet_SpawnsHoming(Utility.RandomizeVector2Direction(CAS.RandomInLogic), fVelocity: 3f, fAcceleration: 1f*0.97f, iSurviveTime: 40);
							}
						}

						float fMinigunAngle = fPieceSize*iCurrentPortionUp;
						if (xOwner.byAnimationDirection == 1) {
							fMinigunAngle = (float)Math.PI - fMinigunAngle;
						} else {
							fMinigunAngle = 0 + fMinigunAngle;
						}
						Vector2 v2Lazir = Utility.RadiansToVector2(fMinigunAngle);
						FireArbitraryLaser(v2Lazir);

						if (iCurrentPortionUp == iBulletsNeeded) {
							enCurrentAction = Action.QuickAmalet_Recover;
							iCounter = 0;
						}
					}



				} else if (enMetaAction == Action.Meta_MediumAmalet_LaserFanMegaBullets) {
					int iHowMany = 3;
					int iPieces = 13;
					int iBulletsNeeded = iPieces*iHowMany;
					iBulletsNeeded += 2;
					float fPieceSize = (float)(Math.PI*2)/ iPieces;

					fPieceSize = fPieceSize - (fPieceSize/ iHowMany);

					int iFreqOfBurstMultiple = 5;
					if (iCounter%iFreqOfBurstMultiple == 1) {
						int iCurrentPortionUp = iCounter/iFreqOfBurstMultiple;

						// Same fan as above, but the bullets on steps 0, 13, 26 and 39 are plain
						// mega bullets.
						bool bSpawn = iCurrentPortionUp%(iPieces) == 0;
						if (CAS.DifficultySetting > 0 && iCounter == 240) {
							bSpawn = iCurrentPortionUp%(iPieces) == iPieces/2;
						}

						if (bSpawn) {
							//spawn a bullet every new full cycle
							int iShot = 1;
							for (int i = 0; i < iShot; i++) {
								FireMegaBullet(Utility.RandomizeVector2Direction(CAS.RandomInLogic), fVelocity: 3f, fAcceleration: 1f*0.97f, iSurviveTime: 40);
							}
						}

						float fMinigunAngle = fPieceSize*iCurrentPortionUp;
						if (xOwner.byAnimationDirection == 1) {
							fMinigunAngle = (float)Math.PI - fMinigunAngle;
						} else {
							fMinigunAngle = 0 + fMinigunAngle;
						}
						Vector2 v2Lazir = Utility.RadiansToVector2(fMinigunAngle);
						FireArbitraryLaser(v2Lazir);

						if (iCurrentPortionUp == iBulletsNeeded) {
							enCurrentAction = Action.QuickAmalet_Recover;
							iCounter = 0;
						}
					}



				} else if (enMetaAction == Action.Meta_MediumAmalet_LaserFanRegularBullets) {
					int iHowMany = 3;
					int iPieces = 13;
					int iBulletsNeeded = iPieces*iHowMany;
					iBulletsNeeded += 2;
					float fPieceSize = (float)(Math.PI*2)/ iPieces;

					fPieceSize = fPieceSize - (fPieceSize/ iHowMany);

					int iFreqOfBurstMultiple = 5;
					if (iCounter%iFreqOfBurstMultiple == 1) {
						int iCurrentPortionUp = iCounter/iFreqOfBurstMultiple;

						bool bSpawn = iCurrentPortionUp%(1) == 0;

						// Every step fires a generic bullet in a LaserRand direction as well as
						// the laser.
						if (bSpawn) {
							int iShot = 1;
							for (int i = 0; i < iShot; i++) {
								FireGenericBullet(Utility.RandomizeVector2Direction(rand));
							}
						}

						float fMinigunAngle = fPieceSize*iCurrentPortionUp;
						if (xOwner.byAnimationDirection == 1) {
							fMinigunAngle = (float)Math.PI - fMinigunAngle;
						} else {
							fMinigunAngle = 0 + fMinigunAngle;
						}
						Vector2 v2Lazir = Utility.RadiansToVector2(fMinigunAngle);
						FireArbitraryLaser(v2Lazir);

						if (iCurrentPortionUp == iBulletsNeeded) {
							enCurrentAction = Action.QuickAmalet_Recover;
							iCounter = 0;
						}
					}
				//start of quick style
				} else if (enMetaAction == Action.Meta_QuickAmalet_RegularBullets) {
					int iFrequency = 1;
					int iBulletDensityPerCycle = 1;
					// One generic bullet per frame for 60 frames, then recovery starting at -40.
					if ((iCounter - 1)%iFrequency == 0) {
						for (int miss = 0; miss < iBulletDensityPerCycle; miss++) {
							FireGenericBullet(Utility.RandomizeVector2Direction(rand), 1f);
						}
					}

					if (iCounter == 0 + 60) {
						enCurrentAction = Action.QuickAmalet_Recover;
						iCounter = endAmaletAnimationOffset;
					}
				} else if (enMetaAction == Action.Meta_QuickAmalet_HomingBullets) {
					int iFrequency = 9;
					int iBulletDensityPerCycle = 1;
					// Every 9 frames from 1, at 1, 10, up to 55: seven homing-spawning bullets.
					if ((iCounter - 1)%iFrequency == 0) {
						for (int miss = 0; miss < iBulletDensityPerCycle; miss++) {
							FireMegaBullet_SpawnsHoming(Utility.RandomizeVector2Direction(CAS.RandomInLogic), fVelocity: 2f, fAcceleration: 1f*0.97f, iSurviveTime: 60);
						}
					}

					if (iCounter == 0 + 60) {
						enCurrentAction = Action.QuickAmalet_Recover;
						iCounter = endAmaletAnimationOffset;
					}
				} else if (enMetaAction == Action.Meta_QuickAmalet_MegaBullets) {
					int iFrequency = 9;
					int iBulletDensityPerCycle = 1;
					// Same timing as above, with plain mega bullets.
					if ((iCounter - 1)%iFrequency == 0) {
						for (int miss = 0; miss < iBulletDensityPerCycle; miss++) {
							FireMegaBullet(Utility.RandomizeVector2Direction(CAS.RandomInLogic), fVelocity: 2f, fAcceleration: 1f*0.97f, iSurviveTime: 60);
						}
					}

					if (iCounter == 0 + 60) {
						enCurrentAction = Action.QuickAmalet_Recover;
						iCounter = endAmaletAnimationOffset;
					}
				} else if (enMetaAction == Action.Meta_QuickAmalet_OrbitBullets) {
					int iFrequency = 29;
					int iHowManyPerCycle = 20;
					// Orbit rings fire at 1, 30 and 59, with spins of 1, -1 and 1.
					if ((iCounter - 1)%iFrequency == 0) {
						int howManyToSpawn = iHowManyPerCycle;
						ushort spellID = (ushort)dsoVariables["SpellIDStart"];
						int orbitVariation = iCounter/iFrequency %2 == 0 ? 1 : -1;
						for (int i = 0; i < howManyToSpawn; i++) {
							float offsetRad = i / (float)howManyToSpawn*(float)Math.PI*2f;
							_EnemySpells_GenericOrbitBullet bb = 
							FireOrbitBullet(spellID++,orbitVariation, (float)(offsetRad + (3*Math.PI/2) - (0*Math.PI/4)), 
								fRotVelocity: 0.004f, fDistanceVelocity: 1.2f);
							bb.iDestroyAt = 600;
						}

						dsoVariables["SpellIDStart"] = spellID;
					}

					if (iCounter == 0 + 60) {
						enCurrentAction = Action.QuickAmalet_Recover;
						iCounter = endAmaletAnimationOffset;
					}
				} else if (enMetaAction == Action.Meta_QuickAmalet_LaserFan) {
					int iHowMany = 1;
					int iPieces = 13;
					// A single layer keeps full 0.483-radian steps: 15 steps, about 7.25 radians,
					// ending at counter 76.
					int iBulletsNeeded = iPieces*iHowMany;

					iBulletsNeeded += 2;
					float fPieceSize = (float)(Math.PI*2)/ iPieces;

					//find the distance between the outermost ones, then start at a little lower to balance it out; a single layer keeps whole pieces
					if (iHowMany > 1) {
						fPieceSize = fPieceSize - (fPieceSize/ iHowMany);
					}

					int iFreqOfBurstMultiple = 5;
					if (iCounter%iFreqOfBurstMultiple == 1) {
						int iCurrentPortionUp = iCounter/iFreqOfBurstMultiple;

						bool bSpawn = iCurrentPortionUp%(iPieces) == 0;
						if (CAS.DifficultySetting > 0 && iCounter == 240) {
							bSpawn = iCurrentPortionUp%(iPieces) == iPieces/2;
						}

						if (bSpawn) {
							//spawn a bullet every new full cycle
							int iShot = 1;
							for (int i = 0; i < iShot; i++) {
								FireMegaBullet(Utility.RandomizeVector2Direction(CAS.RandomInLogic), fVelocity: 3f, fAcceleration: 1f*0.97f, iSurviveTime: 40);
							}
						}

						float fMinigunAngle = fPieceSize*iCurrentPortionUp;
						if (xOwner.byAnimationDirection == 1) {
							fMinigunAngle = (float)Math.PI - fMinigunAngle;
						} else {
							fMinigunAngle = 0 + fMinigunAngle;
						}
						Vector2 v2Lazir = Utility.RadiansToVector2(fMinigunAngle);
						FireArbitraryLaser(v2Lazir);

						if (iCurrentPortionUp == iBulletsNeeded) {
							enCurrentAction = Action.QuickAmalet_Recover;
							iCounter = endAmaletAnimationOffset;
						}
					}



				} else if (enMetaAction == Action.Meta_QuickAmalet_LaserChaos) {
					// A random laser fires on every fourth frame for 60 frames.
					if (iCounter%4 == 1) {
						for (int i = 0; i < 1; i++) {
							Vector2 v2Lazir = Utility.RandomizeVector2Direction(rand);
							FireArbitraryLaser(v2Lazir);
						}
					}


					if (iCounter == 0 + 60) {
						enCurrentAction = Action.QuickAmalet_Recover;
						iCounter = endAmaletAnimationOffset;
					}
				}

			} else if (enCurrentAction == Action.QuickAmalet_Recover) {
				Action actMode = GetNextAction(true);

				if (iCounter == 1) {
					// Quick patterns enter recovery at -40, so animation 166 plays 41 frames
					// later.
					xOwner.xRenderComponent.SwitchAnimation(166);
				}

				if (iCounter == iEarlyRecoveryIndex) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;

					// A following attack dash leaves idle at 0 with no recovery animation.
					if (actMode == Action.Meta_AttackDash) {
						return;
					}

					if (GetNextAction(false) != Action.Meta_OpeningWait &&
						actMode != Action.Meta_RecoverFromAction &&
						actMode != Action.Meta_RecoverFromAction_Quickly &&
						!(Utility.IsWithinRange((byte)actMode, 110+9, 110+24))) {
						xOwner.xRenderComponent.SwitchAnimation(167);
						// Otherwise animation 167 plays with a 44-frame pause.
						iCounter = -44;
					}
				}

			} else if (enCurrentAction == Action.SpinMoveTo_Prepare) {
				int wait = 54;
				// Spin timeline: direction indicator at 4, animation 87 at 1.3 speed at 46, and
				// the move at 54.
				if (iCounter == 4) {
					Vector2 v2Goal = (Vector2)dsoVariables["SpinTarget"];
					Vector2 v2Dir = Utility.Normalize(v2Goal - xOwner.xTransform.v2Pos);
					CreateThrowIndicatorEffect(xOwner.xTransform.v2Pos + new Vector2(0, -12), v2Dir);
				}

				if (iCounter == wait - 8) {
					xOwner.xRenderComponent.SwitchAnimation(87);
					xOwner.xRenderComponent.fAnimationTimeWarp = 1.3f;
				}

				if (iCounter == wait) {
					enCurrentAction = Action.SpinMoveTo_Go;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.SpinMoveTo_Go) {

				Vector2 v2Goal = (Vector2)dsoVariables["SpinTarget"];
				float dist = Vector2.Distance(xOwner.xTransform.v2Pos, v2Goal);

				// Moves at least 3px, or an eighth of the remaining distance.
				float speed = Math.Max(3f, dist/8f);

				// For example, 80 pixels away gives a 10-pixel step, and 16 pixels away gives 3.
				if (dist > speed) {
					xOwner.xTransform.v2Pos += Utility.Normalize(v2Goal - xOwner.xTransform.v2Pos) * speed;
				} else {
					xOwner.xTransform.v2Pos = v2Goal;

					enCurrentAction = Action.SpinMoveTo_Recover;
					iCounter = 0;
				}

			} else if (enCurrentAction == Action.SpinMoveTo_Recover) {

				if (iCounter == iEarlyRecoveryIndex) {
					enCurrentAction = Action.Chillin;
					iCounter = 0;
				}
			} else {
				// Any action without a branch here, such as ThrowFireBloom_Go, does nothing this
				// frame beyond the shared timers above.
				return;
			}


		}
	}
}
