/*
 * Runs a room with a door drawn as a mouth and an optional spirit that can be picked up. Each
 * tick, Update checks where every player stands and which way they face. A server or local game
 * calls CloseDoor or OpenDoor on that basis and sends instruction 0 or 1, which clients replay
 * through OnInstruction. The closing animation fires a callback that makes OnAnimationCallback
 * spawn a damaging explosion. The spirit is a small state machine: 0 waits, 1 slides, 2 vanishes
 * into the player (entered only through instruction 2), and 3 means the item has been granted.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
namespace Bagmen
{
	public class GhostShip_F3_MouthDoorRoom : Bagman
	{
		/// <summary>
		/// 0 while the mouth is shut (set by CloseDoor) and 1 while it is open (set by OpenDoor).
		/// It starts at 1 to match the open still animation 2 chosen in OnAdd.
		/// </summary>
		public int iDoorState = 1;

		public SortedAnimated xMouthDoor;

		public StaticRenderComponent rcTeeth;

		public Collider colMouthDoor;

		public int deathcountlol;

		public int explolop;

		public int explonum;

		public StaticEnvironment xOst1;

		/// <summary>
		/// Spirit phase as Update reads it: 0 idle, 1 sliding, 2 vanishing toward the player, 3
		/// done.
		/// </summary>
		public int iRestlessSpiritState;

		/// <summary>
		/// Index into the two-spot list built in Update, as is iRestlessTargetSpot; both start at
		/// 0, the spawn spot.
		/// </summary>
		public int iRestlessCurrentSpot;

		public int iRestlessTargetSpot;

		/// <summary>
		/// Ticks counted inside the current spirit phase and reset to 0 on each phase change.
		/// </summary>
		public int iRestlessCounter;

		public FlagInteractionTrigger xRestlessInteractionTrigger;

		public SortedAnimated xRestlessSpirit;

		public override void OnAdd()
		{
			// The spirit is only built when the local player lacks the accessory; otherwise
			// xRestlessSpirit stays null and Update skips all spirit logic.
			bool flag = !CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Accessory_RestlessSpirit);
			if (flag)
			{
				Dictionary<ushort, Animation> dicIdleFrames = new Dictionary<ushort, Animation>();
				// Animation 0 idles. Animation 1 slides right and returns to 0 at its end,
				// animation 2 is the same slide flipped for leftward moves, and animation 3 plays
				// the disappearance once, clamped.
				dicIdleFrames[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Ghost Ship/Restless Spirit/Idle/Down"), new Vector2(5f, 17f), 2, 8, 11, 18, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0]);
				dicIdleFrames[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Ghost Ship/Restless Spirit/Slide/Right"), new Vector2(19f, 12f), 2, 7, 39, 13, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[]
				{
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[]
					{
						0f
					}))
				});
				dicIdleFrames[2] = new Animation(2, 3, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Ghost Ship/Restless Spirit/Slide/Right"), new Vector2(20f, 12f), 2, 7, 39, 13, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[]
				{
					new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[]
					{
						0f
					}))
				});
				dicIdleFrames[2].enSpriteEffect = SpriteEffects.FlipHorizontally;
				dicIdleFrames[3] = new Animation(3, 1, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Ghost Ship/Restless Spirit/Disappear/Down"), new Vector2(19f, 52f), 2, 36, 37, 62, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[0]);
				// The spawn point equals entry 0 of the spot list in Update, which keeps
				// iRestlessCurrentSpot = 0 true at the start.
				this.xRestlessSpirit = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(1339f, 202f), 0, dicIdleFrames));
				this.xRestlessSpirit.xRenderComponent.fVirtualHeight = 11f;
				this.xRestlessInteractionTrigger = (Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FlagTriggerPlate, Vector2.Zero, 0f, 1) as FlagInteractionTrigger);
				// The trigger box is 15 by 26 and offset by (-7, -2) from the spirit; at (1339,
				// 202) it spans x 1332 to 1347 and y 200 to 226. Update rebuilds it after every
				// slide.
				this.xRestlessInteractionTrigger.SetInfo(new BoxCollider((int)this.xRestlessSpirit.xTransform.v2Pos.X - 7, (int)this.xRestlessSpirit.xTransform.v2Pos.Y - 2, 15, 26), 0, FlagCodex.FlagID._Event_PickedUpRestlessSpirit, 0);
				this.xRestlessInteractionTrigger.bIsPlate = true;
			}
			Dictionary<ushort, Animation> dicDoorFrames = new Dictionary<ushort, Animation>();
			// Stills 0 and 2 show a single frame each. Animation 1 is a four-frame opening clip
			// that chains into still 2, and animation 3 is a four-frame closing clip that chains
			// into still 0.
			dicDoorFrames[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/MouthDoor/Door"), new Vector2(0f, 0f), 4, 1, 44, 48, 220, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[0]);
			dicDoorFrames[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/MouthDoor/Door"), new Vector2(0f, 0f), 4, 4, 44, 48, 264, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[]
			{
				new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[]
				{
					2f
				}))
			});
			dicDoorFrames[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/MouthDoor/Door"), new Vector2(0f, 0f), 4, 1, 44, 48, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[0]);
			// On frames 1 to 2 this clip skips frame fractions. At frame 3 it fires a callback
			// carrying 0, which OnAnimationCallback turns into the bite explosion, and at its end
			// it settles on still 0.
			dicDoorFrames[3] = new Animation(3, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/MouthDoor/Door"), new Vector2(0f, 0f), 4, 4, 44, 48, 44, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[]
			{
				new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, new float[]
				{
					1f,
					2f
				}), new AnimInsEvent(AnimInsEvent.EventType.SkipFrameFractions, new float[]
				{
					1f
				})),
				new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[]
				{
					3f
				}), new AnimInsEvent(AnimInsEvent.EventType.Callback, new float[]
				{
					0f
				})),
				new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[]
				{
					0f
				}))
			});
			this.xMouthDoor = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(330f, 105f), 0, dicDoorFrames));
			this.xMouthDoor.bDestroyAtEnd = false;
			// It starts on the open still so the visuals agree with iDoorState = 1.
			this.xMouthDoor.xRenderComponent.AsAnimated().SwitchAnimation(2);
			this.xMouthDoor.xRenderComponent.AsAnimated().TurnToTwilightOnly(new ushort[0]);
			// Points the animation back at this room object, which is where OnAnimationCallback
			// handles the frame-3 callback.
			this.xMouthDoor.xRenderComponent.AsAnimated().xOwnerObject = this;
			this.rcTeeth = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/MouthDoor/BotTeeth"), new TransformComponent(new Vector2(347f, 150f)));
			this.rcTeeth.v2Offset = new Vector2(4f, 8f);
			// The teeth texture moves to the twilight slot and the normal slot gets RenderMaster's
			// force-render texture, matching TurnToTwilightOnly on the door.
			this.rcTeeth.txTwilightRender = this.rcTeeth.txTexture;
			this.rcTeeth.txTexture = RenderMaster.txNullTex_ForceRender;
			// The blocker sits on layer 11, the same layer as the explosion's collider. It stays
			// inactive until CloseDoor turns it on.
			this.colMouthDoor = new BoxCollider(335, 97, 34, 55);
			this.colMouthDoor.ibitLayers = Utility.CreateIntMask(new int[]
			{
				11
			});
			this.colMouthDoor.bIsActive = false;
			Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colMouthDoor);
			// The outline box is wider than the blocker and limited to an exact layer match; it is
			// registered once and not kept.
			Collider colOutline = new BoxCollider(318, 91, 69, 61);
			colOutline.bAllowOnlyExactLayer = true;
			Program.game.xCollisionMaster.RegisterStaticCollider_Outline(colOutline);
			Program.game.xRenderMaster.RegisterSortedRenderComponent(this.rcTeeth);
		}

		public override void Update()
		{
			// Spirit logic runs only while the spirit exists; state 2 nulls it once its effect is
			// destroyed.
			bool flag2 = this.xRestlessSpirit != null;
			if (flag2)
			{
				this.iRestlessCounter++;
				// The two spots are 21 pixels apart and share the same y.
				List<Vector2> lxSpots = new List<Vector2>
				{
					new Vector2(1339f, 202f),
					new Vector2(1360f, 202f)
				};
				bool flag3 = this.iRestlessSpiritState == 0;
				if (flag3)
				{
					// The spirit idles for 16 ticks before each slide.
					bool flag4 = this.iRestlessCounter == 16;
					if (flag4)
					{
						this.iRestlessSpiritState = 1;
						this.iRestlessCounter = 0;
						// Next(2) is rolled again until it differs from the current spot, so with
						// two spots the target is always the other index.
						while (this.iRestlessTargetSpot == this.iRestlessCurrentSpot)
						{
							this.iRestlessTargetSpot = CAS.RandomInLogic.Next(2);
						}
						// A rightward move plays animation 1 and a leftward move plays the flipped
						// animation 2.
						bool flag5 = lxSpots[this.iRestlessCurrentSpot].X < lxSpots[this.iRestlessTargetSpot].X;
						if (flag5)
						{
							this.xRestlessSpirit.xRenderComponent.AsAnimated().SwitchAnimation(1);
						}
						else
						{
							this.xRestlessSpirit.xRenderComponent.AsAnimated().SwitchAnimation(2);
						}
						// Zeroing the layers keeps the spirit from being picked up mid-slide; the
						// trigger gets a fresh collider when the spirit arrives.
						this.xRestlessInteractionTrigger.colInteractCollider.ibitLayers = 0;
					}
				}
				else
				{
					bool flag6 = this.iRestlessSpiritState == 1;
					if (flag6)
					{
						// The slide lasts 7 frames times the current animation's ticks per frame;
						// at 8 ticks that is 56 ticks. At counter 28 the progress is 0.5,
						// SmoothStep gives 0.5, and x = 1349.5.
						float fla = this.xRestlessSpirit.xRenderComponent.AsAnimated().GetCurrentAnimation().iTicksPerFrame * 7;
						float fla2 = iRestlessCounter / fla;
						this.xRestlessSpirit.xTransform.v2Pos = Vector2.Lerp(lxSpots[this.iRestlessCurrentSpot], lxSpots[this.iRestlessTargetSpot], MathHelper.SmoothStep(0f, 1f, fla2));
						// On arrival the target becomes the current spot, the phase returns to
						// idle, and the trigger is rebuilt around the new position.
						bool flag7 = iRestlessCounter >= fla;
						if (flag7)
						{
							this.iRestlessCurrentSpot = this.iRestlessTargetSpot;
							this.iRestlessSpiritState = 0;
							this.iRestlessCounter = 0;
							this.xRestlessInteractionTrigger.SetInfo(new BoxCollider((int)this.xRestlessSpirit.xTransform.v2Pos.X - 7, (int)this.xRestlessSpirit.xTransform.v2Pos.Y - 2, 15, 26), 0, FlagCodex.FlagID._Event_PickedUpRestlessSpirit, 0);
							this.xRestlessInteractionTrigger.bIsPlate = true;
							this.xRestlessInteractionTrigger.bClientForwardOnly = false;
							this.xRestlessInteractionTrigger.xRenderComponent.SwitchAnimation(0);
						}
					}
					else
					{
						bool flag8 = this.iRestlessSpiritState == 2;
						if (flag8)
						{
							// The render offset set by instruction 2 shrinks by 2% per tick on x
							// only, for example -100, then -98, then -96.04, so the spirit drifts
							// toward the player.
							this.xRestlessSpirit.xRenderComponent.v2OffsetRenderPos.X = this.xRestlessSpirit.xRenderComponent.v2OffsetRenderPos.X * 0.98f;
							// When the disappearance effect is destroyed, the spirit reference is
							// dropped, the item is granted, and the phase moves to 3, ending
							// spirit updates.
							bool bToBeDestroyed = this.xRestlessSpirit.bToBeDestroyed;
							if (bToBeDestroyed)
							{
								this.iRestlessSpiritState = 3;
								this.xRestlessSpirit = null;
								Program.game._Item_PickUp(ItemCodex.ItemTypes._Accessory_RestlessSpirit, CAS.LocalPlayer, true);
								CAS.SoundSystem.PlayInterfaceCue("Itempickup");
							}
						}
					}
				}
			}
			// Only players at x ≤ 700 count. Direction 0 blocks anywhere in that range, direction
			// 1 blocks at x ≤ 365, and direction 3 blocks at x ≥ 335. For example, x 400 with
			// direction 3 keeps the door shut, while x 400 with direction 1 does not. A single
			// blocking player is enough.
			bool bDoorMayOpen = true;
			foreach (PlayerView view in Program.game.dixPlayers.Values)
			{
				bool flag10 = view.xEntity.xTransform.v2Pos.X <= 700f;
				if (flag10)
				{
					bool flag11 = view.xEntity.byAnimationDirection == 0;
					if (flag11)
					{
						bDoorMayOpen = false;
					}
					else
					{
						bool flag12 = view.xEntity.byAnimationDirection == 1 && view.xEntity.xTransform.v2Pos.X <= 365f;
						if (flag12)
						{
							bDoorMayOpen = false;
						}
						else
						{
							bool flag13 = view.xEntity.byAnimationDirection == 3 && view.xEntity.xTransform.v2Pos.X >= 335f;
							if (flag13)
							{
								bDoorMayOpen = false;
							}
						}
					}
				}
			}
			bool flag14 = this.iDoorState == 0;
			if (flag14)
			{
				// Only a non-client decides state changes; clients receive them through
				// OnInstruction.
				bool flag15 = bDoorMayOpen && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client;
				if (flag15)
				{
					this.OpenDoor();
				}
			}
			else
			{
				bool flag16 = this.iDoorState == 1;
				if (flag16)
				{
					bool flag17 = !bDoorMayOpen && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client;
					if (flag17)
					{
						this.CloseDoor();
					}
					// Once the opening clip has chained into still 2, phasing field 0 is enabled,
					// the blocker is disabled, and the teeth are shown. This repeats every tick
					// while the door stays open.
					bool flag18 = this.xMouthDoor.xRenderComponent.AsAnimated().iActiveAnimation == 2;
					if (flag18)
					{
						Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields[0].bIsActive = true;
						this.colMouthDoor.bIsActive = false;
						this.rcTeeth.fAlpha = 1f;
					}
				}
			}
		}

		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			// Value 0 identifies the frame-3 callback of the closing clip; clients skip it, so
			// only the server or a local game spawns the explosion.
			bool flag = xIns.xEvent.afAlterableValues[0] == 0f && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client;
			if (flag)
			{
				_EnemySpells_ArbitraryCircularExplosion explosion = Program.game._Spells_CreateArbitraryCircularExplosion(new Vector2(352f, 127f), 27f, 25, 30, null, 1, true);
				// The explosion pushes straight down, deals a base of 40 damage, and exists for 3.
				// Its collider is limited to layer 11 like the blocker.
				explosion.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = new Vector2(0f, 1f);
				explosion.xAttackPhasePlayer.xStats.iBaseDamage = 40;
				explosion.iExistFor = 3;
				explosion.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.CreateIntMask(new int[]
				{
					11
				});
				// The shake applies only to a local player in twilight mode within 40 units of the
				// mouth point.
				bool flag2 = CAS.LocalPlayer.xEntity.bInTwilightMode && Vector2.Distance(CAS.LocalPlayer.xEntity.xTransform.v2Pos, new Vector2(353f, 153f)) < 40f;
				if (flag2)
				{
					CAS.Camera.SetShake(25);
				}
			}
		}

		public void CloseDoor()
		{
			// Closing turns the blocker on, hides the teeth, and disables phasing field 0
			// together; OpenDoor leaves these to Update, which restores them once the still is
			// reached.
			this.colMouthDoor.bIsActive = true;
			this.iDoorState = 0;
			this.xMouthDoor.xRenderComponent.AsAnimated().SwitchAnimation(3);
			this.rcTeeth.fAlpha = 0f;
			Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields[0].bIsActive = false;
			CAS.SoundSystem.PlayCue("MimicMedium_Eat", this.xMouthDoor.xTransform);
			// Only the server forwards the change, so clients replaying it through OnInstruction
			// do not echo it back.
			bool flag = CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server;
			if (flag)
			{
				this.SendNetworkInstruction(0, new float[0]);
			}
		}

		public void OpenDoor()
		{
			this.iDoorState = 1;
			// Animation 1 chains into still 2, the frame Update waits for before finishing the
			// open state.
			this.xMouthDoor.xRenderComponent.AsAnimated().SwitchAnimation(1);
			CAS.SoundSystem.PlayCue("TrunkBouncing", this.xMouthDoor.xTransform);
			bool flag = CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server;
			if (flag)
			{
				this.SendNetworkInstruction(1, new float[0]);
			}
		}

		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			// Instructions 0 and 1 replay the server's close and open on the receiving side.
			bool flag = byInstructionID == 0;
			if (flag)
			{
				this.CloseDoor();
			}
			else
			{
				bool flag2 = byInstructionID == 1;
				if (flag2)
				{
					this.OpenDoor();
				}
				else
				{
					// The state < 2 guard makes repeated pickup instructions do nothing once the
					// vanish has started.
					bool flag3 = byInstructionID == 2 && this.iRestlessSpiritState < 2;
					if (flag3)
					{
						this.iRestlessSpiritState = 2;
						this.iRestlessCounter = 0;
						this.xRestlessSpirit.xRenderComponent.AsAnimated().SwitchAnimation(3);
						// The spirit's render transform becomes the local player's transform. The
						// offset is set to the negative of (player minus spirit), so on the first
						// frame it still draws at its old spot before Update shrinks the offset.
						Vector2 playeroffset = CAS.LocalPlayer.xEntity.xTransform.v2Pos - this.xRestlessSpirit.xTransform.v2Pos;
						this.xRestlessSpirit.xRenderComponent.xTransform = CAS.LocalPlayer.xEntity.xTransform;
						this.xRestlessSpirit.xRenderComponent.v2OffsetRenderPos = -playeroffset;
						CAS.SoundSystem.PlayInterfaceCue("LoodDisappears");
					}
				}
			}
		}
	}
}
