/*
 * Saves a growing plant's planting time plus one padding byte and, after the base class spawns the
 * Housing_GrowingPlant, copies the loaded time back onto it. Skin changes do nothing.
 */
using System.IO;
namespace SoG
{
	public class GrowingPlantHousingItem : RegisteredDynamicHousingItem
	{
		public GrowingPlantHousingItem(DynamicEnvironmentCodex.ObjectTypes enType) : base(enType)
		{
		}

		protected override void WriteExtraData(BinaryWriter data)
		{
			base.WriteExtraData(data);
			data.Write((this.xEntity as Housing_GrowingPlant).iPlantedAt);
			data.Write((byte)0);
		}

		protected override void ReadExtraData(BinaryReader data)
		{
			base.ReadExtraData(data);
			// The value is read as an unsigned 32-bit integer, and the following byte is read and
			// discarded to keep step with WriteExtraData.
			this.iPlantedAtTime = data.ReadUInt32();
			data.ReadByte();
		}

		public override void Create(bool bInHouse)
		{
			base.Create(bInHouse);
			(this.xEntity as Housing_GrowingPlant).iPlantedAt = this.iPlantedAtTime;
		}

		public override void OnSuccessfulRemove(bool bInHouse)
		{
			base.OnSuccessfulRemove(bInHouse);
		}

		public override void OnSkinChange()
		{
		}

		public uint iPlantedAtTime;
	}
}
