/*
 * Saves the statue's active animation index as one byte and restores it after the base class
 * spawns the entity. In houses whose bagman owner is 4 nothing is restored, and an index of 0 is
 * left as the spawned default.
 */
using System.IO;
namespace SoG
{
	public class AncientStatueHousingItem : RegisteredDynamicHousingItem
	{
		public AncientStatueHousingItem(DynamicEnvironmentCodex.ObjectTypes enType) : base(enType)
		{
		}

		protected override void WriteExtraData(BinaryWriter data)
		{
			base.WriteExtraData(data);
			data.Write((byte)(this.xEntity as Housing_AncientStatue).xRenderComponent.iActiveAnimation);
		}

		protected override void ReadExtraData(BinaryReader data)
		{
			base.ReadExtraData(data);
			this.byAnimation = data.ReadByte();
		}

		public override void Create(bool bInHouse)
		{
			base.Create(bInHouse);
			if (this.xOwnerHouse.xHouseBagman.byOwner == 4)
			{
				return;
			}
			if (this.byAnimation != 0)
			{
				(this.xEntity as Housing_AncientStatue).xRenderComponent.SwitchAnimation(byAnimation);
			}
		}

		public byte byAnimation;
	}
}
