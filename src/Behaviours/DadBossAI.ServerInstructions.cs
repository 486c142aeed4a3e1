/*
 * Applies the instructions the server sends to this boss on a client. A byte ID picks one branch,
 * and a float array carries that branch's arguments, such as positions, directions, indices and
 * 0/1 flags. Most branches overwrite the state machine fields (iMainState, iSwordSpinState,
 * iGauntletState and their counters), leave values in dsoVariables for the frame logic to read,
 * move the flying companion objects or spawn effects. Many branches also set iClientDelayToCover
 * from CAS.ClientDelayInFrames, often capped, so the local logic can account for network delay. An
 * ID with no branch here has no effect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Behaviours {
	public partial class DadBossAI : EnemyBehaviour {
		/// <summary>
		/// Every branch reads afParams by fixed position, so the sender must supply at least as
		/// many floats as the branch indexes.
		/// </summary>
		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
			if (byInstructionID == 0) {
				Kill();
				return;
			}
			// Choice instruction: the first float, truncated to int, is the choice index, and the
			// remaining floats are forwarded in order. For example, {3, 1.5, 2} calls
			// ExecuteChoice(3, {1.5, 2}), and {3} passes an empty array. At least one float is
			// required.
			if (byInstructionID == 1) {
				if (afParams.Length == 1) {
					ExecuteChoice((int)afParams[0], new float[0]);
				} else {
					float[] afChoiceParams = new float[afParams.Length - 1];
					for (int i = 0; i < afChoiceParams.Length; i++) {
						afChoiceParams[i] = afParams[i + 1];
					}
					ExecuteChoice((int)afParams[0], afChoiceParams);
				}
				// Capped at 8 frames: a delay of 12 gives 8, and a delay of 5 stays 5.
				iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
				return;
			}
			// Sets the passive target and blocks local changes to it for the client delay plus 2
			// frames. Sending a third float also turns on movement-only delay compensation.
			if (byInstructionID == 2) {
				v2PassiveTargetPos = new Vector2(afParams[0], afParams[1]);
				iBlockChangeInPassiveTargetForClient = CAS.ClientDelayInFrames + 2;
				if (afParams.Length > 2) {
					iClientDelayCompensation_MovementOnly = CAS.ClientDelayInFrames;
					return;
				}
			} else {
				// Lock-on: the direction is in floats 0–1 and the sword position in floats 2–3.
				if (byInstructionID == 3) {
					dsoVariables["GotLockOn"] = true;
					Vector2 v2LockOnDir = new Vector2(afParams[0], afParams[1]);
					dsoVariables["SwordLockOnDir"] = v2LockOnDir;
					xBrandFlyW.xArc.xTransform.v2Pos = new Vector2(afParams[2], afParams[3]);
					// The offset is the direction times 40, squashed vertically by 0.65, so
					// direction (0, 1) gives offset (0, 26).
					xBrandFlyW.v2CurrentOffsetFromDad = v2LockOnDir * 40f * new Vector2(1f, 0.65f);
					CreateThrowIndicatorEffect(xBrandFlyW.RenderedPosition, v2LockOnDir);
					return;
				}
				// The sub-mode in afParams[0] is compared exactly with 0, 1, 2 and 3. Any other
				// value changes nothing. Sub-mode 0 also reads afParams[1] as the QuickerReset
				// flag.
				if (byInstructionID == 4) {
					if (afParams[0] == 0f) {
						iMainState = 19;
						iCounter = 0;
						iSwordSpinState = 21;
						iSwordSpinCounter = 0;
						// Clears the stored value so later frame logic does not reuse it after the
						// reset.
						dsoVariables.Remove("SwordAP");
						if (afParams[1] == 1f) {
							dsoVariables["QuickerReset"] = true;
						}
						iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
						return;
					}
					if (afParams[0] == 1f) {
						dsoVariables["ForbiddenSwingDir"] = xOwner.byAnimationDirection;
						dsoVariables.Add("SecondTeleSwing", false);
						iMainState = 18;
						iCounter = 0;
						iSwordSpinState = 0;
						iSwordSpinCounter = 0;
						iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
						return;
					}
					if (afParams[0] == 2f) {
						iMainState = 12;
						iCounter = 0;
						iSwordSpinState = 0;
						iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
						return;
					}
					if (afParams[0] == 3f) {
						iMainState = 13;
						iCounter = 0;
						iSwordSpinState = 0;
						iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
						return;
					}
				} else {
					if (byInstructionID == 5) {
						// Records the delay the server reports, which later branches use through
						// iWorstNetworkDelay.
						SetWorstClientDelay((int)afParams[0]);
						return;
					}
					// The origin is in floats 0–1 and the target in floats 2–3. Float 4 equal to 1
					// means an aim was obtained; any other value jumps the sword spin state
					// instead.
					if (byInstructionID == 6) {
						bool bGotAim = afParams[4] == 1f;
						if (!bGotAim) {
							iSwordSpinState = 62;
							iSwordSpinCounter = 0;
						} else {
							dsoVariables["GotBrandAim"] = true;
						}
						Vector2 v2Origin = new Vector2(afParams[0], afParams[1]);
						xBrandFlyW.xArc.xTransform.v2Pos = v2Origin;
						Vector2 v2Target = new Vector2(afParams[2], afParams[3]);
						// The aim comes from Utility.Normalize applied to target minus origin, and
						// the raw origin and target are stored alongside it.
						Vector2 v2Aim = Utility.Normalize(v2Target - v2Origin);
						CreateThrowIndicatorEffect(xBrandFlyW.RenderedPosition, v2Aim);
						dsoVariables["BrandAim"] = v2Aim;
						dsoVariables["BrandOrigin"] = v2Origin;
						dsoVariables["BrandTarget"] = v2Target;
						// Both the main and sword delays are capped at 10 frames here, unlike the
						// cap of 8 used elsewhere.
						iClientDelayToCover = Math.Min(10, CAS.ClientDelayInFrames);
						iClientDelayToCover_Sword = Math.Min(10, CAS.ClientDelayInFrames);
						return;
					}
					if (byInstructionID == 7) {
						xBrandFlyW.xArc.SwitchAnimation(7);
						// The loop cue may not exist yet, so it is stopped only when present.
						if (cueNormalBladeLoop != null) {
							cueNormalBladeLoop.Stop();
						}
						iSwordSpinState = 69;
						iSwordSpinCounter = 0;
						return;
					}
					if (byInstructionID == 8) {
						// Float 0 is a player number. If the lookup returns null, the local main
						// character becomes the lock-on target instead.
						PlayerView playerView = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
						if (playerView == null) {
							playerView = Program.game.xGameSessionData.xMainCharacter;
						}
						xPlayerLockedOnto = playerView.xEntity;
						return;
					}
					// Teleport arrival: floats 0–1 give the position and float 2 gives a direction
					// index.
					if (byInstructionID == 9) {
						CAS.Camera.SetShake(36);
						Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
						SetStickinessInAllFlyWatchers(true);
						xGaantletFlyW.bAutoCreateTrails = false;
						xGaantletFlyW.bMatchDadMovementsPerfectly = false;
						xGaantletFlyW.fSpeedFactor = 0f;
						Vector2 v2Dir;
						int iDir = (int)afParams[2];
						v2Dir = Utility.AnimationDirectionToVector2(iDir);
						// (iDir + 2) % 4 picks the opposite index in a four-way set, so 0 gives 2
						// and 3 gives 1.
						xOwner.xRenderComponent.SwitchAnimation((ushort)((iDir + 2) % 4));
						Vector2 v2TelePos = new Vector2(afParams[0], afParams[1]);
						xBrandFlyW.v2CurrentOffsetFromDad = v2Dir * 25f;
						xBrandFlyW.xArc.fAlpha = 1f;
						// Each direction has its own sword animation. An index outside 0–3 leaves
						// the sword animation unchanged.
						if (iDir == 0) {
							xBrandFlyW.xArc.SwitchAnimation(19);
						} else if (iDir == 1) {
							xBrandFlyW.xArc.SwitchAnimation(10);
						} else if (iDir == 2) {
							xBrandFlyW.xArc.SwitchAnimation(13);
						} else if (iDir == 3) {
							xBrandFlyW.xArc.SwitchAnimation(16);
						}
						xOwner.xTransform.SetBoth(v2TelePos);
						xCrownFlyW.xArc.fAlpha = 1f;
						xAmaletFlyW.xArc.fAlpha = 1f;
						Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 8, 0), true);
						Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xCrownFlyW.xArc, 8, 0), true);
						Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xBraazletFlyW.xArc, 8, 0), true);
						Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xGaantletFlyW.xArc, 8, 0), true);
						// The first column of particles starts 10 units above the owner and climbs
						// 2 units per particle, to 28 above. Scale falls from 1 to 1 − 9 × 0.075 =
						// 0.325.
						for (int i = 0; i < 10; i++) {
							v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
							Vector2 v2ParticlePos = xOwner.xTransform.v2Pos + new Vector2(0f, -10 - 2 * i);
							_Effect_MovingAnimated xParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2ParticlePos + v2Dir * 4f, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle, v2Dir, 20, 4, 1f, RenderMaster.SubRenderLayer.Unregistered));
							xParticle.xRenderComponent.fScale = 1f - i * 0.075f;
						}
						// The second column starts 30 units above and descends toward the owner
						// (30, 28 … 12), shrinking at the same rate.
						for (int j = 0; j < 10; j++) {
							v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
							Vector2 v2ParticlePos2 = xOwner.xTransform.v2Pos + new Vector2(0f, -30 + 2 * j);
							_Effect_MovingAnimated xParticle2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2ParticlePos2 + v2Dir * 4f, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle, v2Dir, 20, 4, 1f, RenderMaster.SubRenderLayer.Unregistered));
							xParticle2.xRenderComponent.fScale = 1f - j * 0.075f;
						}
						// The state advances only when the boss is in state 10. Otherwise the
						// visuals above still play but the state is kept.
						if (iMainState == 10) {
							iMainState = 11;
							iCounter = 0;
							// Covers the smaller of this client's delay and the worst reported
							// delay.
							iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, iWorstNetworkDelay);
							return;
						}
					} else {
						// Teleport to a position in floats 0–1.
						if (byInstructionID == 10) {
							Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
							SetStickinessInAllFlyWatchers(true);
							xGaantletFlyW.bMatchDadMovementsPerfectly = false;
							xGaantletFlyW.fSpeedFactor = 0f;
							List<int> liDirections = new List<int> {0, 1, 2, 3};
							if (xPlayerLockedOnto.xTransform.v2Pos.X < recHomeRectangle.Left + 60) {
								liDirections.Remove(3);
							} else if (xPlayerLockedOnto.xTransform.v2Pos.X > recHomeRectangle.Right - 60) {
								liDirections.Remove(1);
							}
							if (xPlayerLockedOnto.xTransform.v2Pos.Y < recHomeRectangle.Top + 60) {
								liDirections.Remove(0);
							} else if (xPlayerLockedOnto.xTransform.v2Pos.Y > recHomeRectangle.Bottom - 60) {
								liDirections.Remove(2);
							}
							int iChosenDir = liDirections[CAS.RandomInLogic.Next(liDirections.Count)];
							Utility.AnimationDirectionToVector2(iChosenDir);
							Vector2 v2TelePos = new Vector2(afParams[0], afParams[1]);
							// Inflate with negative values shrinks each side, so the allowed area
							// is 80 units in from the left and right edges and 60 in from the top
							// and bottom. With a home rectangle of 0,0,800,600 the area is X
							// 80–720 and Y 60–540, and a target of (10, 300) is clamped to (80,
							// 300).
							Rectangle recAllowed = recHomeRectangle;
							recAllowed.Inflate(-80, -60);
							if (!recAllowed.Contains(Utility.Vector2ToPoint(v2TelePos))) {
								v2TelePos.X = MathHelper.Clamp(v2TelePos.X, recAllowed.Left, recAllowed.Right);
								v2TelePos.Y = MathHelper.Clamp(v2TelePos.Y, recAllowed.Top, recAllowed.Bottom);
							}
							xOwner.xTransform.SetBoth(v2TelePos);
							xOwner.xRenderComponent.SwitchAnimation(20);
							iMainState = 26;
							iCounter = 0;
							iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, iWorstNetworkDelay);
							return;
						}
						// The aim in floats 0–1 is used as sent, without normalizing, and the
						// brand position is in floats 2–3.
						if (byInstructionID == 11) {
							iMainState = 55;
							iCounter = 0;
							xBrandFlyW.xArc.xTransform.v2Pos = new Vector2(afParams[2], afParams[3]);
							// The indicator starts at the brand's transform position plus its
							// render offset.
							Vector2 v2BrandPos = xBrandFlyW.xArc.xTransform.v2Pos + xBrandFlyW.xArc.v2OffsetRenderPos;
							Vector2 v2Aim = new Vector2(afParams[0], afParams[1]);
							CreateThrowIndicatorEffect(v2BrandPos, v2Aim);
							xOwner.xRenderComponent.SwitchAnimation(21);
							xGaantletFlyW.xArc.SwitchAnimation(43);
							xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-20f, 0f);
							xGaantletFlyW.fSpeedFactor = 0.1f;
							xBrandFlyW.xArc.fAlpha = 1f;
							xBrandFlyW.xArc.SwitchAnimation(125);
							dsoVariables["BrandAim"] = v2Aim;
							return;
						}
						// Float 0 is the lane count, followed by that many lane numbers, so {2, 4,
						// 1} stores lanes [4, 1]. The fired count restarts at 0 for the new
						// volley.
						if (byInstructionID == 12) {
							int iLaneCount = (int)afParams[0];
							List<int> liLanes = new List<int>();
							for (int i = 0; i < iLaneCount; i++) {
								liLanes.Add((int)afParams[i + 1]);
							}
							dsoVariables["FireballLanes"] = liLanes;
							dsoVariables["FiredFireballs"] = 0;
							return;
						}
						if (byInstructionID == 13) {
							// The unboxing cast expects FireballVolleysFired to already hold an
							// int.
							int iVolleys = (int)dsoVariables["FireballVolleysFired"];
							iVolleys++;
							dsoVariables["FireballVolleysFired"] = iVolleys;
							iGauntletState = 71;
							// The counter starts at 18 frames, or 26 at difficulty 3 and above.
							iGauntletCounter = 18 + ((CAS.DifficultySetting >= 3) ? 8 : 0);
							iClientDelayToCover = CAS.ClientDelayInFrames;
							return;
						}
						if (byInstructionID == 14) {
							iGauntletState = 78;
							iGauntletCounter = 0;
							return;
						}
						// Stores the ice spike direction from floats 0–1 and shows its indicator
						// at the gauntlet's rendered position.
						if (byInstructionID == 15) {
							dsoVariables["IceSpikeDirReceived"] = true;
							Vector2 v2IceSpikeDir = new Vector2(afParams[0], afParams[1]);
							dsoVariables["IceSpikeDir"] = v2IceSpikeDir;
							CreateThrowIndicatorEffect(xGaantletFlyW.RenderedPosition, v2IceSpikeDir);
							iClientDelayToCover = CAS.ClientDelayInFrames;
							return;
						}
						// IDs 16 and 17 differ only in the brand animation (115 versus 105). They
						// read the same origin and target layout as ID 6 but have no aim flag.
						if (byInstructionID == 16) {
							dsoVariables["GotSwordThrowDir"] = true;
							Vector2 v2Origin = new Vector2(afParams[0], afParams[1]);
							xBrandFlyW.xArc.xTransform.v2Pos = v2Origin;
							Vector2 v2Target = new Vector2(afParams[2], afParams[3]);
							Vector2 v2Aim = Utility.Normalize(v2Target - v2Origin);
							CreateThrowIndicatorEffect(xBrandFlyW.RenderedPosition, v2Aim);
							xOwner.xRenderComponent.SwitchAnimation(21);
							xGaantletFlyW.xArc.SwitchAnimation(43);
							xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-20f, 0f);
							xGaantletFlyW.fSpeedFactor = 0.1f;
							xBrandFlyW.xArc.fAlpha = 1f;
							xBrandFlyW.xArc.SwitchAnimation(115);
							dsoVariables["BrandAim"] = v2Aim;
							dsoVariables["BrandOrigin"] = v2Origin;
							dsoVariables["BrandTarget"] = v2Target;
							iClientDelayToCover = Math.Min(10, CAS.ClientDelayInFrames);
							return;
						}
						if (byInstructionID == 17) {
							dsoVariables["GotSwordThrowDir"] = true;
							Vector2 v2Origin = new Vector2(afParams[0], afParams[1]);
							xBrandFlyW.xArc.xTransform.v2Pos = v2Origin;
							Vector2 v2Target = new Vector2(afParams[2], afParams[3]);
							Vector2 v2Aim = Utility.Normalize(v2Target - v2Origin);
							CreateThrowIndicatorEffect(xBrandFlyW.RenderedPosition, v2Aim);
							xOwner.xRenderComponent.SwitchAnimation(21);
							xGaantletFlyW.xArc.SwitchAnimation(43);
							xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-20f, 0f);
							xGaantletFlyW.fSpeedFactor = 0.1f;
							xBrandFlyW.xArc.fAlpha = 1f;
							xBrandFlyW.xArc.SwitchAnimation(105);
							dsoVariables["BrandAim"] = v2Aim;
							dsoVariables["BrandOrigin"] = v2Origin;
							dsoVariables["BrandTarget"] = v2Target;
							iClientDelayToCover = Math.Min(10, CAS.ClientDelayInFrames);
							return;
						}
						// Ends the fight on this client: the boss is marked to die once idle, and
						// its actions are cancelled. Animation and position stop syncing with the
						// server, so the client drifts along the direction in floats 0–1 on its
						// own.
						if (byInstructionID == 18) {
							bKillWhenIdle = true;
							CancelAllQuickly();
							enCurrentAction = DadBossAI.Action.Chillin;
							v2RandMoveDir = new Vector2(afParams[0], afParams[1]);
							xOwner.bSyncAnimationWithServer = false;
							xOwner.bSyncNetworkPosition = false;
							return;
						}
						// The animation time warp speeds the sword animation by 1.33. A float 0 of
						// 1 also marks targeting as timed out.
						if (byInstructionID == 19) {
							iSwordSpinState = 4;
							iSwordSpinCounter = 0;
							xBrandFlyW.xArc.fAnimationTimeWarp = 1.33f;
							if (afParams[0] == 1f) {
								dsoVariables["SwordTargetingTimedOut"] = true;
								return;
							}
						} else {
							// If the lightning spell already exists it is moved at once. Otherwise
							// the position is stored under LightningSpellPosMod to be read later.
							if (byInstructionID == 20) {
								if (dsoVariables.ContainsKey("LightningSpell")) {
									(dsoVariables["LightningSpell"] as _EnemySpells_DadLightning).SetNewPosition(new Vector2(afParams[0], afParams[1]));
									return;
								}
								dsoVariables["LightningSpellPosMod"] = new Vector2(afParams[0], afParams[1]);
								return;
							} else {
								if (byInstructionID == 21) {
									// Float 0 is cast to ushort, floats 1–2 give the position and
									// float 3 is cast to byte. Casts truncate any fraction.
									SpawnVine((ushort)afParams[0], new Vector2(afParams[1], afParams[2]), (byte)afParams[3]);
									return;
								}
								if (byInstructionID == 22) {
									FireMeteor(new Vector2(afParams[0], afParams[1]), (int)afParams[2]);
									return;
								}
								if (byInstructionID == 23) {
									// Unlike ID 2, this sets the passive target without blocking
									// local changes or adding delay compensation.
									v2PassiveTargetPos = new Vector2(afParams[0], afParams[1]);
									return;
								}
								// Sets the main state to −1 and restarts its counter.
								if (byInstructionID == 24) {
									iMainState = -1;
									iCounter = 0;
								}
							}
						}
					}
				}
			}
		}
	}
}
