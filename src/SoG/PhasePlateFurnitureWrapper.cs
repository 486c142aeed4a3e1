/*
 * Attaches a PhaseShiftPlate entity to a furniture item: the plate is spawned once on the first
 * Create, added to the attached entities, and flagged for destruction when the item is removed.
 * Each Update moves the plate to the centre of the item's footprint, and skin names variant1 to
 * variant5 select plate animations 0 to 4.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
	public class PhasePlateFurnitureWrapper : DynamicHousingItem
	{
		public override void Update()
		{
			base.Update();
			if (this.xThePlate != null)
			{
				// Half the footprint in pixels; a 2×1 item with 32-pixel cells gives (32,16),
				// added to the entity's position.
				Vector2 a = new Vector2(iItemWidth, iItemHeight) * this.xOwnerHouse.v2CellSize / 2f;
				this.xThePlate.xTransform.v2Pos = this.xEntity.xTransform.v2Pos + a;
			}
		}

		public override void OnSkinChange()
		{
			// Skin changes arriving before the plate exists are ignored; Create calls this again
			// once it does.
			if (this.xThePlate == null)
			{
				return;
			}
			if (this.sCurrentSkin == "variant1")
			{
				this.xThePlate.xRenderComponent.SwitchAnimation(0);
				return;
			}
			if (this.sCurrentSkin == "variant2")
			{
				this.xThePlate.xRenderComponent.SwitchAnimation(1);
				return;
			}
			if (this.sCurrentSkin == "variant3")
			{
				this.xThePlate.xRenderComponent.SwitchAnimation(2);
				return;
			}
			if (this.sCurrentSkin == "variant4")
			{
				this.xThePlate.xRenderComponent.SwitchAnimation(3);
				return;
			}
			if (this.sCurrentSkin == "variant5")
			{
				this.xThePlate.xRenderComponent.SwitchAnimation(4);
			}
		}

		public override void Create(bool bInHouse)
		{
			// bCreated stops later Create calls from spawning more plates; OnSkinChange runs
			// straight away so the new plate shows the current skin.
			if (!this.bCreated)
			{
				this.bCreated = true;
				this.xThePlate = (PhaseShiftPlate)Program.game._EntityMaster_AddDynamicEnvironment(this.xOwnerHouse.GetNextDynamicID(), DynamicEnvironmentCodex.ObjectTypes.PhaseShiftPlate, Vector2.Zero, 0f, Utility.CreateIntMask(new int[]
				{
					1,
					31
				}));
				this.lxAttachedEntities.Add(this.xThePlate);
				this.OnSkinChange();
			}
			base.Create(bInHouse);
		}

		public override void OnSuccessfulRemove(bool bInHouse)
		{
			base.OnSuccessfulRemove(bInHouse);
			// Runs after the base removal so the plate goes along with the furniture.
			this.xThePlate.bToBeDestroyed = true;
		}

		private PhaseShiftPlate xThePlate;

		private bool bCreated;
	}
}
