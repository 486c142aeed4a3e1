/*
 * Scripts a boss arena's refight. OnAdd sets up a background and a fire mask, InitBishopPool
 * builds a hidden pool of forty boss clones, and OnInstruction dispatches numbered script steps.
 * Most steps only set fields (iFireStarter, bTimeStopped and bStartTimeNextFrame, iEndingState and
 * iEndingCounter, xCatalyst) that Update then advances frame by frame. InitBishopPool must run
 * before Update or any instruction that touches xBishop, since both dereference it without a null
 * check. Teleporting is blocked from OnAdd until instruction 11 or OnZoneOut removes the "boss"
 * reason.
 */
using System;
using System.Collections.Generic;
using Behaviours;
using Watchers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
	public class EndGame_BishopBattleBagman : Bagman
	{
		/// <summary>Named OnInstruction IDs used by the boss refight.</summary>
		public enum PhasePlaneScript : byte { BishopTogether_RemoveRoots = 5, BishopFight03_LightRay_1 = 7 }
		/// <summary>
		/// Blocks teleporting under the "boss" reason and loads three textures that instruction 10
		/// later loads again by the same paths. It also registers the first background at the world
		/// origin and reads the fire mask.
		/// </summary>
		public override void OnAdd()
		{
			Program.game.xLevelMaster.AddTeleportDisableReason("boss");
			CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow");
			CAS.RegionContent.Load<Texture2D>("Items/DropAppearance/Arcadia/catalystofpower");
			CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/Green/CatalystPulse");
			this.rcFirstBackground = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/BishopPlane/BishopPlane"), new TransformComponent(new Vector2(0f, 0f)));
			this.rcFirstBackground.v2Offset = Vector2.Zero;
			Program.game.xRenderMaster.RegisterBackground(this.rcFirstBackground);
			// The mask is read into a flat row-major Color array. Update indexes it with a row
			// width of 446 and treats a red channel above 100 as a cell where fire may start.
			Texture2D texture2D = Program.game.Content.Load<Texture2D>("Bkg/Zone019_Endgame/BishopPlane/Firestarter");
			this.acolFireAllowed = new Color[texture2D.Width * texture2D.Height];
			texture2D.GetData<Color>(this.acolFireAllowed);
		}

		/// <summary>
		/// Makes the given enemy's BishopAI the ruler, which points xRulerBishop at itself. It then
		/// spawns forty clones parked at x = -10000, each with y = 100 * i, so they start outside
		/// the arena.
		/// </summary>
		public void InitBishopPool(Enemy xRulerBishop)
		{
			this.xBishop = (xRulerBishop.xBehaviour as BishopAI);
			this.xBishop.xRulerBishop = this.xBishop;
			this.xBishop.xOwner.bDisplayNameOnHit = false;
			for (int i = 0; i < 40; i++)
			{
				// Each clone is set to WaitingInPool and made untargetable. It gets the ruler's
				// stats object as xDealDamageToThisInstead and the ruler's home rectangle, so the
				// whole pool works within one arena and one set of stats.
				Enemy enemy = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Boss_Bishop, new Vector2(-10000f, 100 * i), 1, 0f, false, Enemy.SpawnEffectType.None, new float[0]);
				(enemy.xBehaviour as BishopAI).xRulerBishop = this.xBishop;
				this.xBishop.lxBishopPool.Add(enemy.xBehaviour as BishopAI);
				(enemy.xBehaviour as BishopAI).MakeUntargetable();
				(enemy.xBehaviour as BishopAI).enCurrentAction = BishopAI.Action.WaitingInPool;
				enemy.xBaseStats.xDealDamageToThisInstead = this.xBishop.xOwner.xBaseStats;
				enemy.xBehaviour.recHomeRectangle = this.xBishop.recHomeRectangle;
				enemy.bDisplayNameOnHit = false;
			}
		}

		public override void Update()
		{
			// Outside the refight base level, the respawn is forced to a fixed zone and point 2 on
			// every frame. Instruction 11 sends the teleport field to the same place.
			if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
			{
				Program.game.xGameSessionData.enOverrideRespawn = Level.ZoneEnum.PillarMountains_BonusPillarTopHalf;
				Program.game.xGameSessionData.byOverrideRespawnPoint = 2;
			}
			// Counts up on every frame whatever the state. Instructions 9, 11, 12 and 13 reset it
			// to 0, so the timings below count frames since the last of these.
			this.iEndingCounter++;
			// State 1 is the reveal after the boss is defeated. At frame 170 the NPC is moved to
			// (327,151) with smoke, a shake, a cue and a new song. At frame 210 it switches
			// animation and the state returns to idle.
			if (this.iEndingState == 1)
			{
				if (this.iEndingCounter == 170)
				{
					CAS.Camera.SetShake(40);
					Vector2 v2BishopPos = new Vector2(327f, 151f);
					CAS.GetNamedEntity(NPCCodex.NPCTypes.Halloween_Bishop).xTransform.SetBoth(v2BishopPos);
					SortedAnimated xSmoke = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2BishopPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
					xSmoke.xRenderComponent.fVirtualHeight = 5f;
					CAS.SoundSystem.PlayCue("ShadowClone_MaxLevel", v2BishopPos);
					CAS.SoundSystem.QueueSong("TheUnknown");
				}
				else if (this.iEndingCounter == 210)
				{
					(CAS.GetNamedEntity(NPCCodex.NPCTypes.Halloween_Bishop) as NPC).xRenderComponent.SwitchAnimation(140);
					this.iEndingState = 0;
				}
			}
			else if (this.iEndingState == 2)
			{
				// State 2 comes from instruction 12. The counter is already 1 on the first check,
				// so frames 1 to 39 pass, lifting the catalyst 39 * 0.25 = 9.75 px.
				if (this.iEndingCounter < 40)
				{
					this.xCatalyst.xTransform.v2Pos.Y = this.xCatalyst.xTransform.v2Pos.Y - 0.25f;
				}
			}
			// Every eighth frame of the inferno, a rising smoke puff spawns at a random point in
			// the band from x 161 to 478 and y 132 to 154.
			if (this.bInInferno)
			{
				this.iInfernoSmokeCounter++;
				if (this.iInfernoSmokeCounter % 8 == 0)
				{
					Vector2 position = Utility.RandomizePositionInsideRectangle(new Rectangle(161, 132, 317, 22), CAS.RandomInVisual);
					Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(position, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorGroundBurnSmoke, new Vector2(0f, -2f), 60, 4, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
				}
			}
			for (int i = 0; i < this.lxFirePyreFires.Count; i++)
			{
				if (this.lxFirePyreFires[i].bToBeDestroyed)
				{
					// The post-decrement keeps i on the same slot after RemoveAt, so the element
					// that shifts into that slot is not skipped.
					this.lxFirePyreFires.RemoveAt(i--);
				}
			}
			// During a time stop from instruction 2, regular updates are halted. This bagman is
			// then in the forced update list and ticks the ruler and every pool member's behaviour
			// itself.
			if (Program.game.xEntityMaster.bHaltRegularUpdates)
			{
				this.xBishop.OnUpdate();
				for (int j = 0; j < this.xBishop.lxBishopPool.Count; j++)
				{
					this.xBishop.lxBishopPool[j].OnUpdate();
				}
			}
			// This is the deferred half of instruction 3 and runs once. It undoes what instruction
			// 2 did: animation warps go back to 1, clouds are re-enabled, the forced list is
			// cleared, updates resume, desaturation returns to 1 and the player is unlocked.
			if (this.bStartTimeNextFrame)
			{
				this.bStartTimeNextFrame = false;
				this.bTimeStopped = false;
				CAS.LocalPlayer.xEntity.ExitLockedState();
				CAS.SoundSystem.AdjustMusicForOutdoors();
				foreach (RenderComponent renderComponent in Program.game.xRenderMaster.lxSortedRenderComponents)
				{
					if (renderComponent is AnimatedRenderComponent)
					{
						(renderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1f;
					}
				}
				foreach (ISpellInstance spellInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
				{
					if (spellInstance is _Spells_CloudInstance)
					{
						(spellInstance as _Spells_CloudInstance).bDisabled = false;
					}
				}
				Program.game.xEntityMaster.lxForcedUpdateList.Clear();
				Program.game.xEntityMaster.bHaltRegularUpdates = false;
				Program.game.xCutsceneMaster.bBreak = false;
				Program.game.xRenderMaster.fDesaturatePostProcess = 1f;
			}
			// The fire sweep runs while iFireStarter is above 0, starting from 1 via instruction
			// 0. Each frame, fProgress = (iFireStarter - 1) / 80, and two passes are drawn at
			// fProgress and fProgress + 1/60. The sweep ends once the value after both passes
			// reaches 1. That first happens at iFireStarter 79: 78/80 + 2/60 ≈ 1.008, while 78
			// gives ≈ 0.996.
			if (this.iFireStarter > 0)
			{
				if (this.ranFireStarter == null)
				{
					// Created once with a fixed seed. From a fresh instance, the jitter, start
					// ticks and speeds of the fires follow the same sequence each time.
					this.ranFireStarter = new Random(11);
				}
				float fProgress = (this.iFireStarter - 1) / 80f;
				// v2Origin is the mask's top-left corner in world coordinates. Subtracting it
				// turns a world point into a mask cell.
				Vector2 v2Origin = new Vector2(94f, 126f);
				Vector2 v2Centre = new Vector2(318f, 214f);
				for (int iPass = 0; iPass < 2; iPass++)
				{
					// 300 / 40 is integer division, giving 7 px per step. The farthest step, 39,
					// reaches 273 px from the centre.
					int iSteps = 40;
					int iStepLength = 300 / iSteps;
					for (int iStep = 0; iStep < iSteps; iStep++)
					{
						float fAngle = fProgress * 3.1415927f;
						// The two rays use angles fAngle - π/2 and -fAngle - π/2. They start from
						// the same direction and open symmetrically as fAngle grows from 0 to π.
						// At progress 0 and step 0, the point is centre - origin = (224, 88),
						// which is index 224 + 88 * 446 = 39472.
						Vector2 v2Point = v2Centre + Utility.RadiansToVector2(fAngle - 1.5707964f) * iStep * iStepLength - v2Origin;
						int iX = (int)v2Point.X;
						int iY = (int)v2Point.Y;
						int iIndex = iX + iY * 446;
						// A cell is only used if x is 1 to 437, the index is inside the array, and
						// the mask's red channel is above 100. This keeps fire to the painted
						// area.
						if (iX > 0 && iX < 438 && iIndex >= 0 && this.acolFireAllowed.Length > iIndex && this.acolFireAllowed[iIndex].R > 100)
						{
							// The live effect count mod 10 picks the size: 0 to 1 is small, 2 to 5
							// is medium, and 6 to 9 is big. That gives a 2:4:4 mix with no extra
							// random draws.
							int iVariant = Program.game.lxEffects.Count % 10;
							SortedAnimated.SortedAnimatedEffects enFireEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_CircleFireBig;
							if (iVariant < 2)
							{
								enFireEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_CircleFireSmall;
							}
							else if (iVariant < 6)
							{
								enFireEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_CircleFireMedium;
							}
							// The world position is the cell plus the origin, moved 7 px down,
							// plus a jitter of -3 to +3 on each axis, because Next(7) returns 0 to
							// 6.
							Vector2 v2FirePos = v2Origin + new Vector2(0f, 7f) + new Vector2(iX, iY) + new Vector2(-3 + this.ranFireStarter.Next(7), -3 + this.ranFireStarter.Next(7));
							SortedAnimated xFire = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FirePos, enFireEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
							// A random start tick from 0 to 19 and a speed from 0.8 to 1.2 stop
							// neighbouring fires from animating in lockstep.
							xFire.xRenderComponent.AsAnimated().fPassedTicks = this.ranFireStarter.Next(20);
							xFire.xRenderComponent.AsAnimated().fPersistentTimeWarp = 0.8f + 0.4f * (float)this.ranFireStarter.NextDouble();
							// Stored so instruction 1 can scale every sweep fire out. A rising
							// smoke puff is also spawned at the same spot.
							this.lxFireToDisappear.Add(xFire);
							Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2FirePos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorGroundBurnSmoke, new Vector2(0f, -2f), 60, 4, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
						}
						v2Point = v2Centre + Utility.RadiansToVector2(-fAngle - 1.5707964f) * iStep * iStepLength - v2Origin;
						iX = (int)v2Point.X;
						iY = (int)v2Point.Y;
						iIndex = iX + iY * 446;
						if (iX > 0 && iX < 438 && iIndex >= 0 && this.acolFireAllowed.Length > iIndex && this.acolFireAllowed[iIndex].R > 100)
						{
							int iVariant2 = Program.game.lxEffects.Count % 10;
							SortedAnimated.SortedAnimatedEffects enFireEffect2 = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_CircleFireBig;
							if (iVariant2 < 2)
							{
								enFireEffect2 = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_CircleFireSmall;
							}
							else if (iVariant2 < 6)
							{
								enFireEffect2 = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_CircleFireMedium;
							}
							Vector2 v2FirePos2 = v2Origin + new Vector2(0f, 7f) + new Vector2(iX, iY) + new Vector2(-3 + this.ranFireStarter.Next(7), -3 + this.ranFireStarter.Next(7));
							SortedAnimated xFire2 = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FirePos2, enFireEffect2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
							xFire2.xRenderComponent.AsAnimated().fPassedTicks = this.ranFireStarter.Next(20);
							xFire2.xRenderComponent.AsAnimated().fPersistentTimeWarp = 0.8f + 0.4f * (float)this.ranFireStarter.NextDouble();
							this.lxFireToDisappear.Add(xFire2);
						}
					}
					// The second pass draws 1/60 further along the sweep than the first.
					fProgress += 0.016666668f;
				}
				this.iFireStarter++;
				// At the end, the sweep stops and the inferno smoke begins. Only the server or a
				// single player, never a client, creates the damaging gas cloud.
				if (fProgress >= 1f)
				{
					this.iFireStarter = 0;
					this.bInInferno = true;
					if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
					{
						// Networking is disabled on the cloud, and its param of 1000000 and
						// iDestroyAt of 10000000 keep it alive until instruction 1, 4 or 9 flags
						// it.
						_EnemySpells_GasCloud gasCloud = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_GasCloud_Burn, this, Vector2.Zero, false, new float[]
						{
							1000000f
						}) as _EnemySpells_GasCloud;
						int iATK = this.xBishop.xOwner.xBaseStats.iATK;
						gasCloud.DisableNetwork();
						gasCloud.iDestroyAt = 10000000;
						// The attack phase is unregistered before its default colliders are
						// swapped out, and registered again at the end. The new shape has four
						// axis-aligned boxes at the top, bottom, right and left edges and four
						// rotated corner boxes.
						gasCloud.xAttackPhasePlayer.UnregisterCurrent();
						gasCloud.xAttackPhasePlayer.lxCurrentColliders.Clear();
						BoxCollider item = new BoxCollider(125, 108, 379, 49)
						{
							xOwnerObject = gasCloud,
							xAttackPhase = gasCloud.xAttackPhasePlayer
						};
						gasCloud.xAttackPhasePlayer.lxCurrentColliders.Add(item);
						item = new BoxCollider(125, 274, 379, 49)
						{
							xOwnerObject = gasCloud,
							xAttackPhase = gasCloud.xAttackPhasePlayer
						};
						gasCloud.xAttackPhasePlayer.lxCurrentColliders.Add(item);
						item = new BoxCollider(495, 114, 110, 217)
						{
							xOwnerObject = gasCloud,
							xAttackPhase = gasCloud.xAttackPhasePlayer
						};
						gasCloud.xAttackPhasePlayer.lxCurrentColliders.Add(item);
						item = new BoxCollider(30, 114, 110, 217)
						{
							xOwnerObject = gasCloud,
							xAttackPhase = gasCloud.xAttackPhasePlayer
						};
						gasCloud.xAttackPhasePlayer.lxCurrentColliders.Add(item);
						item = new BoxCollider(new Rectangle(416, 122, 147, 68), MathHelper.ToRadians(31f))
						{
							xOwnerObject = gasCloud,
							xAttackPhase = gasCloud.xAttackPhasePlayer
						};
						gasCloud.xAttackPhasePlayer.lxCurrentColliders.Add(item);
						item = new BoxCollider(new Rectangle(402, 253, 143, 60), MathHelper.ToRadians(-20f))
						{
							xOwnerObject = gasCloud,
							xAttackPhase = gasCloud.xAttackPhasePlayer
						};
						gasCloud.xAttackPhasePlayer.lxCurrentColliders.Add(item);
						item = new BoxCollider(new Rectangle(78, 254, 185, 60), MathHelper.ToRadians(21f))
						{
							xOwnerObject = gasCloud,
							xAttackPhase = gasCloud.xAttackPhasePlayer
						};
						gasCloud.xAttackPhasePlayer.lxCurrentColliders.Add(item);
						item = new BoxCollider(new Rectangle(76, 128, 142, 60), MathHelper.ToRadians(-37f))
						{
							xOwnerObject = gasCloud,
							xAttackPhase = gasCloud.xAttackPhasePlayer
						};
						gasCloud.xAttackPhasePlayer.lxCurrentColliders.Add(item);
						gasCloud.xAttackPhasePlayer.RegisterCurrent();
						// The first cloud parameter is the ruler's ATK, read before the cloud was
						// changed. The second is a fixed 60.
						gasCloud.afCloudParameters = new float[]
						{
                            iATK,
							60f
						};
						gasCloud.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
						// Stored so instruction 1 can flag it for destruction.
						this.lxFireSpellInstances.Add(gasCloud);
					}
				}
			}
		}

		/// <summary>
		/// Each ID runs its own branch. IDs 1 and 5 also relay to clients when this side is the
		/// server.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				// Instruction 0 starts the sweep on the next Update. It first runs instruction 4
				// to clear fires and clouds near the centre, then starts a zoom on the arena.
				this.iFireStarter = 1;
				this.OnInstruction(4, new float[0]);
				Program.game.xRenderMaster.xCoolZoomControls.Enter(new Vector2(316f, 156f), 30, 5, 50, 2, 0.3f, 0.1f, 0f);
				return;
			}
			if (byInstructionID == 1)
			{
				// Instruction 1 ends the inferno. Tracked clouds are flagged, and every sweep fire
				// scales out over 12 frames.
				for (int i = 0; i < this.lxFireSpellInstances.Count; i++)
				{
					this.lxFireSpellInstances[i].bToBeDestroyed = true;
				}
				foreach (SortedAnimated sortedAnimated in this.lxFireToDisappear)
				{
					ScaleOutRenderComponent watcher = new ScaleOutRenderComponent(sortedAnimated.xRenderComponent, 12, 1f, false, 0, sortedAnimated)
					{
						bCheckConflicts = false
					};
					Program.game._EntityMaster_AddWatcher(watcher, true);
				}
				this.bInInferno = false;
				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
				{
					this.SendNetworkInstruction(1, new float[0]);
					return;
				}
			}
			else
			{
				if (byInstructionID == 2)
				{
					// Instruction 2 stops time. It quiets the music, fully desaturates the screen,
					// freezes every animated component and disables clouds. The ruler and the pool
					// then get their warp back to 1, which must come after the freeze loop or they
					// would stay frozen. They join the forced update list along with this bagman,
					// and the player is locked.
					CAS.SoundSystem.AdjustMusicToSpecificVolumeMod(0.1f, 0.1f);
					Program.game.xRenderMaster.fDesaturatePostProcess = 0f;
					this.bTimeStopped = true;
					foreach (RenderComponent renderComponent in Program.game.xRenderMaster.lxSortedRenderComponents)
					{
						if (renderComponent is AnimatedRenderComponent)
						{
							(renderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0f;
						}
					}
					foreach (ISpellInstance spellInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
					{
						if (spellInstance is _Spells_CloudInstance)
						{
							(spellInstance as _Spells_CloudInstance).bDisabled = true;
						}
					}
					for (int j = 0; j < this.xBishop.lxBishopPool.Count; j++)
					{
						Program.game.xEntityMaster.lxForcedUpdateList.Add(this.xBishop.lxBishopPool[j].xOwner);
						this.xBishop.lxBishopPool[j].xOwner.xRenderComponent.fAnimationTimeWarp = 1f;
					}
					Program.game.xEntityMaster.lxForcedUpdateList.Add(this.xBishop.xOwner);
					this.xBishop.xOwner.xRenderComponent.fAnimationTimeWarp = 1f;
					Program.game.xEntityMaster.lxForcedUpdateList.Add(this);
					Program.game.xEntityMaster.bHaltRegularUpdates = true;
					CAS.LocalPlayer.xEntity.EnterLockedState();
					CAS.LocalPlayer.xEntity.xRenderComponent.SwitchAnimation(86, Animation.CancelOptions.IgnoreIfPlaying);
					return;
				}
				if (byInstructionID == 3)
				{
					// Instruction 3 is ignored unless time is stopped. The resume itself waits
					// until the next Update through bStartTimeNextFrame.
					if (!this.bTimeStopped)
					{
						return;
					}
					this.bStartTimeNextFrame = true;
					CAS.LocalPlayer.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
					return;
				}
				if (byInstructionID == 4)
				{
					// Instruction 4 clears a safe circle around (318,212). Its radius is 30 + 12
					// per extra living player, so 30 for one player and 66 for four. Pyre fires
					// inside it fade over 8 frames. Gas clouds are cleared out to 18 px further,
					// which is 48 to 84.
					Vector2 centrePointInAbsoluteCoords = new Vector2(318f, 212f);
					float fRadius = 30 + (CAS.NumberOfLivingPlayers - 1) * 12;
					foreach (SortedAnimated sortedAnimated in this.lxFirePyreFires)
					{
						if (Vector2.Distance(centrePointInAbsoluteCoords, sortedAnimated.xTransform.v2Pos) <= fRadius)
						{
							Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(sortedAnimated.xRenderComponent, 8, sortedAnimated, 1f, 0f), true);
						}
					}
					foreach (ISpellInstance spellInstance2 in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
					{
						if (spellInstance2 is _EnemySpells_GasCloud && Vector2.Distance(centrePointInAbsoluteCoords, spellInstance2.xTransform.v2Pos) <= fRadius + 18f)
						{
							spellInstance2.bToBeDestroyed = true;
						}
					}
				}
				else if (byInstructionID == 5)
				{
					// Instruction 5 starts the fight. lxRoamingBishops must already hold at least
					// two entries. The server sends the worst client frame delay through
					// instruction 16 and also stores it locally.
					this.xBishop.bActive = true;
					(this.xBishop.xOwner as Boss).EnterBattle();
					this.xBishop.lxRoamingBishops[0].enCurrentAction = BishopAI.Action.Roaming_Waiting;
					this.xBishop.lxRoamingBishops[0].iCounter = 0;
					this.xBishop.lxRoamingBishops[1].enCurrentAction = BishopAI.Action.Roaming_Waiting;
					this.xBishop.lxRoamingBishops[1].iCounter = 0;
					if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
					{
						this.SendNetworkInstruction(16, new float[]
						{
                            CAS.FrameDelayOfWorstClient
                        });
						this.xBishop.iDelayOfWorstClient = CAS.FrameDelayOfWorstClient;
						return;
					}
				}
				else if (byInstructionID == 6)
				{
					// Instruction 6 only acts while the ruler is still parked at a negative X. It
					// moves the ruler to (320,181) with an appear effect, so repeats do nothing.
					if (this.xBishop.xOwner.xTransform.v2Pos.X < 0f)
					{
						this.xBishop.xOwner.xTransform.SetBoth(new Vector2(320f, 181f));
						this.xBishop.CreateAppearEffect();
						return;
					}
				}
				else if (byInstructionID == 7)
				{
					// Instruction 7 uses param 0 to bring pool[0] in at (261,180) and param 1 to
					// bring pool[1] in at (379,180). The counter stops either from spawning twice,
					// and stops param 0 from acting once param 1 has run.
					if (afParams[0] == 0f && this.iBishopAddsSpawnedInCutscene < 1)
					{
						this.iBishopAddsSpawnedInCutscene = 1;
						BishopAI bishopAI = this.xBishop.lxBishopPool[0];
						bishopAI.SetAsRoamingInCutscene(new Vector2(261f, 180f));
					}
					if (afParams[0] == 1f && this.iBishopAddsSpawnedInCutscene < 2)
					{
						this.iBishopAddsSpawnedInCutscene = 2;
						BishopAI bishopAI2 = this.xBishop.lxBishopPool[1];
						bishopAI2.SetAsRoamingInCutscene(new Vector2(379f, 180f));
						return;
					}
				}
				else
				{
					if (byInstructionID == 8)
					{
						// Instruction 8 moves one player into the arena. Nothing happens if the
						// player view isn't found or if its X is below 1000.
						byte byPlayer = (byte)afParams[0];
						PlayerView playerView = Program.game._Player_GetPlayerViewByNumber(byPlayer, true);
						if (playerView == null || playerView.xEntity.xTransform.v2Pos.X < 1000f)
						{
							return;
						}
						List<Vector2> lv2Positions = new List<Vector2>
						{
							new Vector2(320f, 241f),
							new Vector2(316f, 290f),
							new Vector2(365f, 258f),
							new Vector2(286f, 252f)
						};
						// The slot comes from byPlayerNumberOnServer, so it must be 0 to 3 to
						// index the four positions.
						Vector2 v2Target = lv2Positions[playerView.xEntity.byPlayerNumberOnServer];
						playerView.xEntity.xTransform.SetBoth(v2Target);
						Program.game._EffectMaster_CreateParticleExplosion(v2Target + new Vector2(0f, -8f), new List<SortedAnimated.SortedAnimatedEffects>
						{
							SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig
						}, 8, 0f, 0f, 1f, 2f, 0.95f, 45, 8, RenderMaster.SubRenderLayer.AboveSorted);
						Program.game._EntityMaster_AddWatcher(new WhiteFadeInWatcher(playerView.xEntity.xRenderComponent, 8), true);
						// Players 0 to 3 get a teleport cue. After that, players 0 and 2 hear the
						// spell blast cue and every other number hears the ball launch cue.
						if (byPlayer < 4)
						{
							if (byPlayer == 0 || byPlayer == 2)
							{
								CAS.SoundSystem.PlayInterfaceCue("DadShieldHitsFloor");
							}
							else
							{
								CAS.SoundSystem.PlayInterfaceCue("SkeletonWizard_TurnIntoElite");
							}
							CAS.SoundSystem.PlayCue("Winter_Teleport", playerView.xEntity.xTransform.v2Pos);
						}
						if (byPlayer == 0)
						{
							CAS.SoundSystem.PlayInterfaceCue("SkeletonWizard_SpellBlast");
						}
						else if (byPlayer == 1)
						{
							CAS.SoundSystem.PlayInterfaceCue("SkeletonWizard_BallLaunch");
						}
						else if (byPlayer == 2)
						{
							CAS.SoundSystem.PlayInterfaceCue("SkeletonWizard_SpellBlast");
						}
						else
						{
							CAS.SoundSystem.PlayInterfaceCue("SkeletonWizard_BallLaunch");
						}
						CAS.Camera.SetShake(40);
						return;
					}
					if (byInstructionID == 9)
					{
						// Instruction 9 defeats the boss. Outside the base level it starts the
						// reveal (state 1). It fades every pyre fire and flags every gas cloud,
						// whatever the distance.
						if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
						{
							this.iEndingState = 1;
							this.iEndingCounter = 0;
						}
						this.xBishop.xOwner.bDefeated = true;
						foreach (SortedAnimated sortedAnimated2 in this.lxFirePyreFires)
						{
							Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(sortedAnimated2.xRenderComponent, 8, sortedAnimated2, 1f, 0f), true);
						}
						foreach (ISpellInstance spellInstance3 in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
						{
							if (spellInstance3 is _EnemySpells_GasCloud)
							{
								spellInstance3.bToBeDestroyed = true;
							}
						}
					}
					else
					{
						if (byInstructionID == 10)
						{
							// Instruction 10 creates the catalyst 1 px left of the NPC. Its
							// animation is advanced to tick 12 and updated at once, so the first
							// drawn frame is not frame 0.
							Vector2 v2CatalystPos = CAS.GetNamedEntity(NPCCodex.NPCTypes.Halloween_Bishop).xTransform.v2Pos + new Vector2(-1f, 0f);
							this.xCatalyst = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2CatalystPos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Arcadia/Catalysts/Green/CatalystPulse"), new Vector2(9f, 10f), 4, 8, 19, 20, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0])));
							this.xCatalyst.xRenderComponent.AsAnimated().fPassedTicks = 12f;
							this.xCatalyst.xRenderComponent.Update();
							this.xCatalyst.xRenderComponent.v2OffsetRenderPos.Y = -16f;
							this.xCatalyst.xRenderComponent.fVirtualHeight = 2f;
							this.xCatalyst.xRenderComponent.fAlpha = 1f;
							// The render component and the shadow share the catalyst's transform.
							// Moving the catalyst in state 2 moves both.
							this.xCatalyst.xRenderComponent.xTransform = this.xCatalyst.xTransform;
							this.rcCatalystShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), this.xCatalyst.xTransform);
							Program.game.xRenderMaster.RegisterBelowSorted(this.rcCatalystShadow);
							this.rcCatalystShadow.v2OffsetRenderPos = new Vector2(1f, 1f);
							this.rcCatalystShadow.fScale = 0.25f;
							this.rcCatalystShadow.fAlpha = 0.9f;
							return;
						}
						if (byInstructionID == 11)
						{
							// Instruction 11 lifts the teleport block. Outside the base level it
							// places a teleport field to the respawn zone and point that Update
							// forces, then removes the catalyst and idles the ending.
							Program.game.xLevelMaster.RemoveTeleportDisableReason("boss");
							if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
							{
								TeleportField teleportField = Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)399, new Vector2(327f, 129f)) as TeleportField;
								teleportField.SetInfo(Level.ZoneEnum.PillarMountains_BonusPillarTopHalf, 2, new PlayerView());
							}
							if (this.xCatalyst != null)
							{
								this.xCatalyst.bToBeDestroyed = true;
							}
							this.iEndingState = 0;
							this.iEndingCounter = 0;
							return;
						}
						if (byInstructionID == 12)
						{
							// Instruction 12 needs xCatalyst from instruction 10. It moves the
							// catalyst 22 px above the main character, hides the shadow and fades
							// the catalyst in over 8 frames, and Update then raises it.
							this.iEndingState = 2;
							this.iEndingCounter = 0;
							this.xCatalyst.xRenderComponent.fVirtualHeight = 100f;
							this.xCatalyst.xRenderComponent.v2OffsetRenderPos.Y = 0f;
							this.xCatalyst.xTransform.v2Pos = Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos + new Vector2(-1f, -22f);
							if (this.rcCatalystShadow != null)
							{
								this.rcCatalystShadow.fAlpha = 0f;
							}
							Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(this.xCatalyst.xRenderComponent, 8, 1f, 0f, 0), true);
							return;
						}
						if (byInstructionID == 13)
						{
							// Instruction 13 stops the rise and fades the catalyst out over 20
							// frames.
							this.iEndingState = 0;
							this.iEndingCounter = 0;
							Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.xCatalyst.xRenderComponent, 20, 1f, 0f), true);
							return;
						}
						if (byInstructionID == 14)
						{
							// Instruction 14 removes the catalyst and hides its shadow. Each step
							// is guarded, so it is safe to call before instruction 10.
							if (this.xCatalyst != null)
							{
								this.xCatalyst.bToBeDestroyed = true;
							}
							if (this.rcCatalystShadow != null)
							{
								this.rcCatalystShadow.fAlpha = 0f;
								return;
							}
						}
						else
						{
							if (byInstructionID == 15)
							{
								// Instruction 15 makes a burst of 18 particles from the NPC, two
								// per iteration. i % 4 gives small at i = 0, 3, 4, 7 and 8, medium
								// at 1 and 5, and big at 2 and 6. The first particle of each pair
								// moves at 1 to 3 with drag 0.89, and the second at 3 to 5 with
								// drag 0.87.
								for (int i = 0; i < 9; i++)
								{
									SortedAnimated.SortedAnimatedEffects enParticle = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall;
									if (i % 4 == 1)
									{
										enParticle = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium;
									}
									else if (i % 4 == 2)
									{
										enParticle = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleBig;
									}
									_Effect_MovingAnimated effect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.Halloween_Bishop).xTransform.v2Pos + new Vector2(0f, -16f), enParticle, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (1f + 2f * (float)CAS.RandomInVisual.NextDouble()), 120, 10, 0.89f, RenderMaster.SubRenderLayer.AboveSorted));
									effect.xRenderComponent.AsAnimated().fPersistentTimeWarp = 0.8f + 0.4f * (float)CAS.RandomInVisual.NextDouble();
									effect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(CAS.GetNamedEntity(NPCCodex.NPCTypes.Halloween_Bishop).xTransform.v2Pos + new Vector2(0f, -16f), enParticle, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (3f + 2f * (float)CAS.RandomInVisual.NextDouble()), 120, 10, 0.87f, RenderMaster.SubRenderLayer.AboveSorted));
									effect.xRenderComponent.AsAnimated().fPersistentTimeWarp = 0.8f + 0.4f * (float)CAS.RandomInVisual.NextDouble();
								}
								CAS.Camera.SetShake(50);
								return;
							}
							if (byInstructionID == 16)
							{
								// Clients receive the server's worst client frame delay, which the
								// server sent during instruction 5.
								this.xBishop.iDelayOfWorstClient = (int)afParams[0];
								return;
							}
							if (byInstructionID == 100)
							{
								// Instruction 100 swaps backgrounds and hands the old one to a
								// 12-frame world spin transition centred on (320,180).
								this.rcFirstBackground.Unregister();
								Program.game.xRenderMaster.RegisterBackground(this.rcSecondBackground);
								Program.game.xRenderMaster.xPlayfieldPassTransition = new RenderMaster.WorldSpinTransition(new Vector2(320f, 180f), 12, new List<RenderComponent>
								{
									this.rcFirstBackground
								});
							}
						}
					}
				}
			}
		}

		public override void OnZoneOut()
		{
			// Lifts the teleport block when the zone is left before instruction 11 has run.
			Program.game.xLevelMaster.RemoveTeleportDisableReason("boss");
		}

		/// <summary>
		/// The ruler whose behaviour owns the pool. It is set by InitBishopPool.
		/// </summary>
		public BishopAI xBishop;

		private Random ranFireStarter;

		/// <summary>
		/// 0 means no sweep is running. From 1 to 79 it counts frames of the current sweep.
		/// </summary>
		private int iFireStarter;

		/// <summary>
		/// The mask pixels from the Firestarter texture, indexed by x + y * 446.
		/// </summary>
		private Color[] acolFireAllowed;

		private bool bStartTimeNextFrame;

		private bool bTimeStopped;

		/// <summary>
		/// Set when a sweep completes and cleared by instruction 1. It drives the inferno smoke.
		/// </summary>
		private bool bInInferno;

		private int iInfernoSmokeCounter;

		/// <summary>
		/// Every fire the sweep spawns. Instruction 1 scales these out.
		/// </summary>
		private List<SortedAnimated> lxFireToDisappear = new List<SortedAnimated>();

		private List<_EnemySpells_GasCloud> lxFireSpellInstances = new List<_EnemySpells_GasCloud>();

		/// <summary>
		/// Pruned of destroyed entries on every Update. Instructions 4 and 9 fade them.
		/// </summary>
		public List<SortedAnimated> lxFirePyreFires = new List<SortedAnimated>();

		private bool bStartBishopsSpawned;

		/// <summary>
		/// 0 is idle, 1 is the reveal after defeat, and 2 is the catalyst rise. iEndingCounter
		/// times each state.
		/// </summary>
		private int iEndingState;

		private int iEndingCounter;

		private int iBishopAddsSpawnedInCutscene;

		private StaticRenderComponent rcFirstBackground;

		private StaticRenderComponent rcSecondBackground;

		/// <summary>
		/// Created by instruction 10. Instructions 11 to 14 move, fade or destroy it.
		/// </summary>
		private SortedAnimated xCatalyst;

		private StaticRenderComponent rcCatalystShadow;
	}
}
