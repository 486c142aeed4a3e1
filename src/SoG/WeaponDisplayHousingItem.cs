/*
 * Saves the weapon held by a weapon stand as a 32-bit item type and restores it after the base
 * class spawns the stand. In a house whose bagman owner is 4, the one- and two-handed standing
 * displays instead get a random type offset from that class's wooden sword. Otherwise the saved
 * weapon is placed, and when the local player owns the house outside init loading, one copy is
 * taken from their inventory first. Removal gives the stand's weapon back to the local owner.
 */
using System.IO;
namespace SoG
{
	public class WeaponDisplayHousingItem : RegisteredDynamicHousingItem
	{
		public WeaponDisplayHousingItem(DynamicEnvironmentCodex.ObjectTypes enType) : base(enType)
		{
		}

		protected override void WriteExtraData(BinaryWriter data)
		{
			base.WriteExtraData(data);
			data.Write((int)(this.xEntity as Housing_WeaponStand).enCurrentWeapon);
		}

		protected override void ReadExtraData(BinaryReader data)
		{
			base.ReadExtraData(data);
			this.enCurrentWeapon = (ItemCodex.ItemTypes)data.ReadInt32();
		}

		public override void Create(bool bInHouse)
		{
			base.Create(bInHouse);
			if (this.xOwnerHouse.xHouseBagman.byOwner == 4)
			{
				if (this.enType == ItemCodex.ItemTypes._Furniture_Decoration_WeaponDisplayStanding1H)
				{
					(this.xEntity as Housing_WeaponStand).NewWeapon(ItemCodex.ItemTypes._OneHanded_WoodenSword + CAS.RandomInVisual.Next(5), false);
					return;
				}
				if (this.enType == ItemCodex.ItemTypes._Furniture_Decoration_WeaponDisplayStanding2H)
				{
					(this.xEntity as Housing_WeaponStand).NewWeapon(ItemCodex.ItemTypes._TwoHanded_WoodenSword + CAS.RandomInVisual.Next(5), false);
					return;
				}
			}
			else
			{
				// A stand saved empty is left empty.
				if (this.enCurrentWeapon == ItemCodex.ItemTypes.Null)
				{
					return;
				}
				// Outside init loading the local owner must hold the weapon; with none in
				// inventory the method returns early and the stand stays empty.
				if (!House.InInitLoading && CAS.LocalPlayer == this.xOwnerHouse.xOwningPlayer)
				{
					if (CAS.LocalPlayer.xInventory.GetAmount(this.enCurrentWeapon) == 0)
					{
						return;
					}
					CAS.LocalPlayer.xInventory.RemoveItem(this.enCurrentWeapon, 1);
				}
				(this.xEntity as Housing_WeaponStand).NewWeapon(this.enCurrentWeapon, false);
			}
		}

		public override void OnSuccessfulRemove(bool bInHouse)
		{
			// The weapon goes back only when the owner is not 4, the house belongs to the local
			// player and the entity is a weapon stand; base removal runs in every case.
			if (this.xOwnerHouse.xHouseBagman.byOwner != 4 && this.xOwnerHouse.xOwningPlayer == CAS.LocalPlayer && this.xEntity is Housing_WeaponStand)
			{
				ItemCodex.ItemTypes enCurrentWeapon = (this.xEntity as Housing_WeaponStand).enCurrentWeapon;
				if (enCurrentWeapon != ItemCodex.ItemTypes.Null)
				{
					CAS.LocalPlayer.xInventory.AddItem(enCurrentWeapon, 1);
				}
			}
			base.OnSuccessfulRemove(bInHouse);
		}

		public ItemCodex.ItemTypes enCurrentWeapon = ItemCodex.ItemTypes.Null;
	}
}
