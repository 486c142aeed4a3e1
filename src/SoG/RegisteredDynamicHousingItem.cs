/*
 * Spawns and sets up the dynamic environment entity behind a housing item the first time Create
 * runs, replacing whatever entity the item held. The new entity's hitboxes and animations are
 * shifted by half the item's footprint, then a chain of type checks applies per-type setup. Most
 * branches link the entity back to this item, clear bUpdateEntity and hook GUI enter or exit
 * delegates; interactive types also get a separate DelegateInteractionTrigger carrying a box
 * collider. Removal flags the entity for destruction, and the extra save data adds nothing beyond
 * the base.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace SoG
{
	public class RegisteredDynamicHousingItem : DynamicHousingItem
	{
		/// <summary>
		/// The stored type is what Create spawns; subclasses pass their own through this
		/// constructor.
		/// </summary>
		public RegisteredDynamicHousingItem(DynamicEnvironmentCodex.ObjectTypes enType)
		{
			this.enDynamicEnvironmentType = enType;
		}

		public override void Create(bool bInHouse)
		{
			// The whole setup is guarded by bCreated, so later Create calls skip straight to
			// base.Create and keep the same entity, triggers and light.
			if (!this.bCreated)
			{
				this.bCreated = true;
				// The old entity's render component is unregistered before xEntity is replaced, so
				// it is not drawn next to the new one.
				this.xEntity.GetRenderComponentIfAny().Unregister();
				RegisteredDynamicHousingItem registeredDynamicHousingItem = this;
				Game1 game = Program.game;
				// Each spawn takes a fresh dynamic ID from the owning house, and the entity gets a
				// mask built from categories 1 and 31.
				ushort nextDynamicID = this.xOwnerHouse.GetNextDynamicID();
				DynamicEnvironmentCodex.ObjectTypes obj = this.enDynamicEnvironmentType;
				Vector2 zero = Vector2.Zero;
				int[] categories = new int[]
				{
					1,
					31
				};
				registeredDynamicHousingItem.xEntity = game._EntityMaster_AddDynamicEnvironment(nextDynamicID, obj, zero, 0f, Utility.CreateIntMask(categories));
				// Half the item's footprint in pixels, used as the centre offset by every branch
				// below; a 2×2 item with 32-pixel cells gives (32,32).
				Vector2 vector = new Vector2(iItemWidth, iItemHeight) * this.xOwnerHouse.v2CellSize / 2f;
				DynamicEnvironment dynamicEnvironment = this.xEntity as DynamicEnvironment;
				// Movement colliders start disabled; only the wisp and cut-out branches turn that
				// group back on.
				dynamicEnvironment.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
				foreach (Collider collider in dynamicEnvironment.xCollisionComponent.lxHitboxColliders)
				{
					// Hitboxes move by +vector so they sit on the centre of the footprint.
					collider.xLocalTransform.v2Pos += vector;
				}
				foreach (Animation animation in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
				{
					// Animations move the opposite way, by the whole-number form of -vector;
					// branches below that add vector or its whole-number form back cancel this
					// shift in whole or in part.
					animation.v2PositionOffset -= Utility.Vector2_ToInts(vector);
				}
				// The season orb needs only its effect offset moved to the footprint centre, with
				// no owner link or trigger.
				if (dynamicEnvironment is SeasonChangeOrb)
				{
					(dynamicEnvironment as SeasonChangeOrb).v2EffectOffset += vector;
				}
				else if (dynamicEnvironment is AmbientHousingWisp)
				{
					AmbientHousingWisp ambientHousingWisp = dynamicEnvironment as AmbientHousingWisp;
					ambientHousingWisp.xOwnerItem = this;
					// The wisp's movement collider is re-enabled at the footprint centre, then
					// taken out of normal collider registration and registered as a ghost collider
					// instead.
					dynamicEnvironment.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
					dynamicEnvironment.xCollisionComponent.xMovementCollider.xLocalTransform.v2Pos = vector;
					Program.game.xCollisionMaster.UnregisterCollider(dynamicEnvironment.xCollisionComponent.xMovementCollider);
					Program.game.xCollisionMaster.RegisterGhostCollider(dynamicEnvironment.xCollisionComponent.xMovementCollider);
					// The trigger is its own entity; its 36×28 box sits at vector relative to the
					// wisp's transform, so it follows the wisp, and interaction calls
					// OnInteractedWith.
					DelegateInteractionTrigger delegateInteractionTrigger = (DelegateInteractionTrigger)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DelegateInteractionTrigger, Vector2.Zero, 0f, Utility.CreateIntMask(new int[]
					{
						1
					}));
					ambientHousingWisp.xInteractTrigger = delegateInteractionTrigger;
					BoxCollider collider2 = new BoxCollider(36, 28, 0f, vector, this.xEntity.xTransform, 0f, delegateInteractionTrigger)
					{
						ibitLayers = Utility.CreateIntMask(new int[]
						{
							1
						})
					};
					ambientHousingWisp.xInteractTrigger.SetInfo(collider2, new DelegateInteractionTrigger.InteractionDelegate(ambientHousingWisp.OnInteractedWith));
					delegateInteractionTrigger.bIsPlate = true;
					// The shadow is only built when the wisp has none yet, then shifted by -vector
					// to line up with the moved animations.
					if (ambientHousingWisp.xShadow == null)
					{
						ambientHousingWisp.xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Sphere/Shadow"), ambientHousingWisp.xTransform);
						Program.game.xRenderMaster.RegisterShadowLayer(ambientHousingWisp.xShadow, 60);
						ambientHousingWisp.xShadow.v2Offset -= vector;
					}
					ambientHousingWisp.xRenderComponent.v2OffsetRenderPos.Y = -20f;
					this.bUpdateEntity = false;
					// Each delegate is only assigned while empty, so a handler already attached is
					// not joined by a second one.
					if (this.delOnGUIEntered == null)
					{
						this.delOnGUIEntered += new Utility.BaseFunction(ambientHousingWisp.OnHousingGUIEntered);
					}
					if (this.delOnGUIExited == null)
					{
						this.delOnGUIExited += new Utility.BaseFunction(ambientHousingWisp.OnHousingGUIExited);
					}
					// A small omni light (scale 0.15, flicker 0.2 every 38) shares the wisp's
					// transform, is mounted on it, and fades when destroyed.
					DynamicLight dynamicLight = new DynamicLight();
					dynamicLight.xRenderComponent.xTransform = ambientHousingWisp.xTransform;
					dynamicLight.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad100"], new Vector2(100f, 100f), 4, 1, 200, 200, 0, 0, 1, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
					dynamicLight.SetScale(0.15f);
					dynamicLight.xMountObject = ambientHousingWisp;
					dynamicLight.enDestructionType = DynamicLight.DestructionType.Fade;
					dynamicLight.fFlicker = 0.2f;
					dynamicLight.iFlickerInterval = 38;
					// These watchers keep the light's render offset and virtual height matched
					// to the wisp's.
					Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(ambientHousingWisp.xRenderComponent, dynamicLight.xRenderComponent, new Vector2(10f, 1f)), true);
					Program.game._EntityMaster_AddWatcher(new Watchers.MatchVirtualHeightWatcher(ambientHousingWisp.xRenderComponent, dynamicLight.xRenderComponent, 0f), true);
					Program.GetTheGame()._DynamicLight_CreateDynamicLight(dynamicLight);
				}
				else if (dynamicEnvironment is Housing_AncientStatue)
				{
					// The statue gets no trigger; it is only linked to this item, raised 20 pixels
					// in render offset and hooked to both GUI events.
					Housing_AncientStatue housing_AncientStatue = dynamicEnvironment as Housing_AncientStatue;
					housing_AncientStatue.xOwnerItem = this;
					housing_AncientStatue.xRenderComponent.v2OffsetRenderPos.Y = -20f;
					this.bUpdateEntity = false;
					if (this.delOnGUIEntered == null)
					{
						this.delOnGUIEntered += new Utility.BaseFunction(housing_AncientStatue.OnHousingGUIEntered);
					}
					if (this.delOnGUIExited == null)
					{
						this.delOnGUIExited += new Utility.BaseFunction(housing_AncientStatue.OnHousingGUIExited);
					}
				}
				else if (dynamicEnvironment is Unique_ShiiduOnPlayerWall)
				{
					Unique_ShiiduOnPlayerWall unique_ShiiduOnPlayerWall = dynamicEnvironment as Unique_ShiiduOnPlayerWall;
					this.bUpdateEntity = false;
					unique_ShiiduOnPlayerWall.xOwnerItem = this;
					// These animations get the unrounded vector back, so the earlier whole-number
					// shift is cancelled except for any fraction.
					foreach (Animation animation2 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation2.v2PositionOffset += vector;
					}
					DelegateInteractionTrigger delegateInteractionTrigger2 = (DelegateInteractionTrigger)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DelegateInteractionTrigger, Vector2.Zero, 0f, Utility.CreateIntMask(new int[]
					{
						1
					}));
					unique_ShiiduOnPlayerWall.xInteractTrigger = delegateInteractionTrigger2;
					// The box is 1.2 cells wide and one cell tall, placed at vector.X and at the
					// wall push-down of column pOwnerCell.X / 2 times cell height; with 32-pixel
					// cells, pOwnerCell.X 5 reads index 2, and a push-down of 1 gives y = 32. It
					// uses a new transform at the origin, so it does not follow the entity.
					BoxCollider collider3 = new BoxCollider((int)(this.xOwnerHouse.v2CellSize.X * 1.2f), (int)this.xOwnerHouse.v2CellSize.Y, 0f, new Vector2(vector.X, this.xOwnerHouse.lbyWallPushDown[this.pOwnerCell.X / 2] * this.xOwnerHouse.v2CellSize.Y), new TransformComponent(Vector2.Zero), 0f, delegateInteractionTrigger2)
					{
						ibitLayers = Utility.CreateIntMask(new int[]
						{
							1
						})
					};
					unique_ShiiduOnPlayerWall.xInteractTrigger.SetInfo(collider3, new DelegateInteractionTrigger.InteractionDelegate(unique_ShiiduOnPlayerWall.OnInteract));
					delegateInteractionTrigger2.bIsPlate = true;
					delegateInteractionTrigger2.xRenderComponent.SwitchAnimation(0);
					delegateInteractionTrigger2.bEnforceDirection = true;
					if (this.delOnGUIExited == null)
					{
						this.delOnGUIExited += new Utility.BaseFunction(unique_ShiiduOnPlayerWall.OnHousingGUIExited);
					}
					// CreatedOutsideOfLoading runs only while House.InInitLoading is false, so
					// items rebuilt during the initial house load skip it.
					if (!House.InInitLoading)
					{
						unique_ShiiduOnPlayerWall.CreatedOutsideOfLoading();
					}
				}
				else if (dynamicEnvironment is AmbientHousingToaster)
				{
					AmbientHousingToaster ambientHousingToaster = dynamicEnvironment as AmbientHousingToaster;
					this.bUpdateEntity = false;
					ambientHousingToaster.xOwnerItem = this;
					foreach (Animation animation3 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation3.v2PositionOffset += Utility.Vector2_ToInts(vector);
					}
					DelegateInteractionTrigger delegateInteractionTrigger3 = (DelegateInteractionTrigger)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DelegateInteractionTrigger, Vector2.Zero, 0f, Utility.CreateIntMask(new int[]
					{
						1
					}));
					ambientHousingToaster.xInteractTrigger = delegateInteractionTrigger3;
					// The toaster's trigger box is two cells by two cells at zero offset on a
					// fresh origin transform; unlike the other triggers, bIsPlate is not set here
					// and direction is not enforced.
					BoxCollider collider4 = new BoxCollider((int)(this.xOwnerHouse.v2CellSize.X * 2f), (int)this.xOwnerHouse.v2CellSize.Y * 2, 0f, new Vector2(0f, 0f), new TransformComponent(Vector2.Zero), 0f, delegateInteractionTrigger3)
					{
						ibitLayers = Utility.CreateIntMask(new int[]
						{
							1
						})
					};
					ambientHousingToaster.xInteractTrigger.SetInfo(collider4, new DelegateInteractionTrigger.InteractionDelegate(ambientHousingToaster.OnInteract));
					delegateInteractionTrigger3.xRenderComponent.SwitchAnimation(4);
					delegateInteractionTrigger3.bEnforceDirection = false;
					if (this.delOnGUIExited == null)
					{
						this.delOnGUIExited += new Utility.BaseFunction(ambientHousingToaster.OnHousingGUIExited);
					}
					if (!House.InInitLoading)
					{
						ambientHousingToaster.CreatedOutsideOfLoading();
					}
				}
				else if (dynamicEnvironment is Housing_WeaponStand)
				{
					Housing_WeaponStand housing_WeaponStand = dynamicEnvironment as Housing_WeaponStand;
					this.bUpdateEntity = false;
					housing_WeaponStand.xOwnerItem = this;
					DelegateInteractionTrigger delegateInteractionTrigger4 = (DelegateInteractionTrigger)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DelegateInteractionTrigger, Vector2.Zero, 0f, Utility.CreateIntMask(new int[]
					{
						1
					}));
					housing_WeaponStand.xInteractTrigger = delegateInteractionTrigger4;
					BoxCollider collider5;
					// One-handed stands get a 36×40 box, any other stand a 56×40 box, both centred
					// at vector on the entity's transform.
					if (housing_WeaponStand.bForOneHanded)
					{
						collider5 = new BoxCollider(36, 40, 0f, vector, this.xEntity.xTransform, 0f, delegateInteractionTrigger4);
					}
					else
					{
						collider5 = new BoxCollider(56, 40, 0f, vector + new Vector2(0f, 0f), this.xEntity.xTransform, 0f, delegateInteractionTrigger4);
					}
					collider5.ibitLayers = Utility.CreateIntMask(new int[]
					{
						1
					});
					// This overload also passes 4 and false, and the trigger's render component is
					// switched to animation 4, as in the ambience box and harvestable plant
					// branches.
					housing_WeaponStand.xInteractTrigger.SetInfo(collider5, new DelegateInteractionTrigger.InteractionDelegate(housing_WeaponStand.OnInteractedWith), 4, false);
					housing_WeaponStand.xInteractTrigger.xRenderComponent.SwitchAnimation(4);
					delegateInteractionTrigger4.bIsPlate = false;
					foreach (Animation animation4 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation4.v2PositionOffset += vector;
					}
				}
				else if (dynamicEnvironment is Housing_AmbienceBox)
				{
					Housing_AmbienceBox housing_AmbienceBox = dynamicEnvironment as Housing_AmbienceBox;
					this.bUpdateEntity = false;
					housing_AmbienceBox.xOwnerItem = this;
					DelegateInteractionTrigger delegateInteractionTrigger5 = (DelegateInteractionTrigger)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DelegateInteractionTrigger, Vector2.Zero, 0f, Utility.CreateIntMask(new int[]
					{
						1
					}));
					housing_AmbienceBox.xInteractTrigger = delegateInteractionTrigger5;
					// The ambience box uses a 20×30 box centred on the footprint and following the
					// entity.
					BoxCollider collider6 = new BoxCollider(20, 30, 0f, vector, this.xEntity.xTransform, 0f, delegateInteractionTrigger5)
					{
						ibitLayers = Utility.CreateIntMask(new int[]
						{
							1
						})
					};
					housing_AmbienceBox.xInteractTrigger.SetInfo(collider6, new DelegateInteractionTrigger.InteractionDelegate(housing_AmbienceBox.OnInteractedWith), 4, false);
					housing_AmbienceBox.xInteractTrigger.xRenderComponent.SwitchAnimation(4);
					delegateInteractionTrigger5.bIsPlate = false;
					foreach (Animation animation5 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation5.v2PositionOffset += Utility.Vector2_ToInts(vector);
					}
				}
				else if (dynamicEnvironment is Housing_GrowingPlant)
				{
					Housing_GrowingPlant housing_GrowingPlant = dynamicEnvironment as Housing_GrowingPlant;
					this.bUpdateEntity = false;
					housing_GrowingPlant.xOwnerItem = this;
					// CreateBase runs before the animation offset loop, while the plant is already
					// linked to this item.
					housing_GrowingPlant.CreateBase();
					foreach (Animation animation6 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation6.v2PositionOffset += Utility.Vector2_ToInts(vector);
					}
					if (this.delOnGUIExited == null)
					{
						this.delOnGUIExited += new Utility.BaseFunction(housing_GrowingPlant.OnHousingGUIExited);
					}
					if (this.delOnGUIEntered == null)
					{
						this.delOnGUIEntered += new Utility.BaseFunction(housing_GrowingPlant.OnHousingGUIEntered);
					}
				}
				else if (dynamicEnvironment is Housing_HarvestablePlant)
				{
					Housing_HarvestablePlant housing_HarvestablePlant = dynamicEnvironment as Housing_HarvestablePlant;
					this.bUpdateEntity = false;
					housing_HarvestablePlant.xOwnerItem = this;
					DelegateInteractionTrigger delegateInteractionTrigger6 = (DelegateInteractionTrigger)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DelegateInteractionTrigger, Vector2.Zero, 0f, Utility.CreateIntMask(new int[]
					{
						1
					}));
					housing_HarvestablePlant.xInteractTrigger = delegateInteractionTrigger6;
					// This trigger is placed in world space: grid offset plus owner cell times
					// cell size plus vector, which is the footprint centre.
					Vector2 positionOffset = this.xOwnerHouse.v2HousingGridOffset + Utility.PointToVector2(this.pOwnerCell) * this.xOwnerHouse.v2CellSize + new Vector2(iItemWidth, iItemHeight) * this.xOwnerHouse.v2CellSize / 2f;
					// The box is one cell wider on each side than the item; a 1×1 item with
					// 32-pixel cells gets a 96×96 box.
					BoxCollider collider7 = new BoxCollider((this.iItemWidth + 2) * (int)this.xOwnerHouse.v2CellSize.X, (this.iItemHeight + 2) * (int)this.xOwnerHouse.v2CellSize.Y, 0f, Vector2.Zero, new TransformComponent(positionOffset), 0f, delegateInteractionTrigger6)
					{
						ibitLayers = Utility.CreateIntMask(new int[]
						{
							1
						})
					};
					housing_HarvestablePlant.xInteractTrigger.SetInfo(collider7, new DelegateInteractionTrigger.InteractionDelegate(housing_HarvestablePlant.OnInteractedWith), 4, false);
					housing_HarvestablePlant.xInteractTrigger.xRenderComponent.SwitchAnimation(4);
					delegateInteractionTrigger6.bIsPlate = false;
					foreach (Animation animation7 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation7.v2PositionOffset += Utility.Vector2_ToInts(vector);
					}
					// The full and empty blade-plant types each name the other as
					// enReplaceHousingItemWithThis and share the plant blade as related item; only
					// the full one is harvestable. Any other type keeps the entity's own values
					// for these fields.
					if (this.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_OneHandWeaponPlant)
					{
						housing_HarvestablePlant.enRelatedItem = ItemCodex.ItemTypes._OneHanded_PlantBlade;
						housing_HarvestablePlant.enReplaceHousingItemWithThis = ItemCodex.ItemTypes._Furniture_Decoration_CompletedPlant_OneHandWeaponPlant_Empty;
						housing_HarvestablePlant.bHarvestable = true;
						housing_HarvestablePlant.sDialogueToDisplayOnSuccess = "Inspect_BladePlantHarvest";
					}
					else if (this.enType == ItemCodex.ItemTypes._Furniture_Decoration_CompletedPlant_OneHandWeaponPlant_Empty)
					{
						housing_HarvestablePlant.enRelatedItem = ItemCodex.ItemTypes._OneHanded_PlantBlade;
						housing_HarvestablePlant.enReplaceHousingItemWithThis = ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_OneHandWeaponPlant;
						housing_HarvestablePlant.bHarvestable = false;
						housing_HarvestablePlant.sDialogueToDisplayOnSuccess = "Inspect_BladePlantHarvest_Reverse";
					}
					// CreatePlant runs after those fields are set, so it sees the values chosen
					// above.
					housing_HarvestablePlant.CreatePlant();
				}
				else if (dynamicEnvironment is Housing_Lizard)
				{
					Housing_Lizard housing_Lizard = dynamicEnvironment as Housing_Lizard;
					this.bUpdateEntity = false;
					housing_Lizard.xOwnerItem = this;
					// CreateLizard runs before the animation offset loop, once the lizard is
					// linked to this item.
					housing_Lizard.CreateLizard();
					foreach (Animation animation8 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation8.v2PositionOffset += Utility.Vector2_ToInts(vector);
					}
					if (this.delOnGUIExited == null)
					{
						this.delOnGUIExited += new Utility.BaseFunction(housing_Lizard.OnHousingGUIExited);
					}
					if (this.delOnGUIEntered == null)
					{
						this.delOnGUIEntered += new Utility.BaseFunction(housing_Lizard.OnHousingGUIEntered);
					}
				}
				else if (dynamicEnvironment is AmbientHousingMiki)
				{
					AmbientHousingMiki ambientHousingMiki = dynamicEnvironment as AmbientHousingMiki;
					this.bUpdateEntity = false;
					ambientHousingMiki.xOwnerItem = this;
					foreach (Animation animation9 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation9.v2PositionOffset += vector;
					}
					if (this.delOnGUIExited == null)
					{
						this.delOnGUIExited += new Utility.BaseFunction(ambientHousingMiki.OnHousingGUIExited);
					}
					if (this.delOnGUIEntered == null)
					{
						this.delOnGUIEntered += new Utility.BaseFunction(ambientHousingMiki.OnHousingGUIEntered);
					}
				}
				else if (dynamicEnvironment is Housing_CatFoodBowl)
				{
					Housing_CatFoodBowl housing_CatFoodBowl = dynamicEnvironment as Housing_CatFoodBowl;
					this.bUpdateEntity = false;
					housing_CatFoodBowl.xOwnerItem = this;
					foreach (Animation animation10 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation10.v2PositionOffset += Utility.Vector2_ToInts(vector);
					}
					if (this.delOnGUIExited == null)
					{
						this.delOnGUIExited += new Utility.BaseFunction(housing_CatFoodBowl.OnHousingGUIExited);
					}
					if (this.delOnGUIEntered == null)
					{
						this.delOnGUIEntered += new Utility.BaseFunction(housing_CatFoodBowl.OnHousingGUIEntered);
					}
				}
				else if (dynamicEnvironment is Housing_PuzzleCounter)
				{
					Housing_PuzzleCounter housing_PuzzleCounter = dynamicEnvironment as Housing_PuzzleCounter;
					this.bUpdateEntity = false;
					housing_PuzzleCounter.xOwnerItem = this;
					foreach (Animation animation11 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation11.v2PositionOffset += vector;
					}
					if (this.delOnGUIExited == null)
					{
						this.delOnGUIExited += new Utility.BaseFunction(housing_PuzzleCounter.OnHousingGUIExited);
					}
				}
				else if (dynamicEnvironment is Housing_CutOut)
				{
					Housing_CutOut housing_CutOut = dynamicEnvironment as Housing_CutOut;
					this.bUpdateEntity = false;
					// The cut-out turns its movement colliders back on through normal
					// registration, unlike the wisp's ghost collider.
					dynamicEnvironment.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
					housing_CutOut.xOwnerItem = this;
					foreach (Animation animation12 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation12.v2PositionOffset += Utility.Vector2_ToInts(vector);
					}
				}
				else if (dynamicEnvironment is SlowSlime)
				{
					// The slow slime is kept out of network instantiation; it gets no owner link
					// and bUpdateEntity is left as it was.
					dynamicEnvironment.bInstantiateInNetwork = false;
					foreach (Animation animation13 in dynamicEnvironment.xRenderComponent.dixAnimations.Values)
					{
						animation13.v2PositionOffset += Utility.Vector2_ToInts(vector);
					}
				}
			}
			// base.Create runs on every call, after the one-time setup when that happens.
			base.Create(bInHouse);
		}

		public override void OnSuccessfulRemove(bool bInHouse)
		{
			base.OnSuccessfulRemove(bInHouse);
			// The spawned entity is flagged for destruction only after the base removal logic has
			// run.
			this.xEntity.bToBeDestroyed = true;
		}

		protected override void WriteExtraData(BinaryWriter data)
		{
			base.WriteExtraData(data);
		}

		protected override void ReadExtraData(BinaryReader data)
		{
			base.ReadExtraData(data);
		}

		public DynamicEnvironmentCodex.ObjectTypes enDynamicEnvironmentType;

		/// <summary>
		/// Set on the first Create and never cleared, so setup happens once per item instance.
		/// </summary>
		private bool bCreated;
	}
}
