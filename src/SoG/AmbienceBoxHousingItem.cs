/*
 * Persists an ambience box's chosen sound, volume setting and own-room flag as extra save data,
 * and reapplies them to the spawned entity once the base class has created it. Values read from a
 * save wait in private fields until Create copies them over. The skin named "variant2" selects
 * animation 10, and on a skin change any other skin selects animation 0.
 */
using System.IO;
namespace SoG
{
	public class AmbienceBoxHousingItem : RegisteredDynamicHousingItem
	{
		public AmbienceBoxHousingItem(DynamicEnvironmentCodex.ObjectTypes enType) : base(enType)
		{
		}

		protected override void WriteExtraData(BinaryWriter data)
		{
			base.WriteExtraData(data);
			// Sound and volume are each cast to one byte, so values above 255 lose their high
			// bits; a zero byte after the flag pads the record, and ReadExtraData reads and drops
			// it to stay in step.
			data.Write((byte)(this.xEntity as Housing_AmbienceBox).iCurrentSound);
			data.Write((byte)(this.xEntity as Housing_AmbienceBox).iVolumeSetting);
			data.Write((this.xEntity as Housing_AmbienceBox).bPlayInOwnRoomOnly);
			data.Write((byte)0);
		}

		protected override void ReadExtraData(BinaryReader data)
		{
			base.ReadExtraData(data);
			this.iCurrentSound = data.ReadByte();
			this.iVolumeSetting = data.ReadByte();
			this.bOwnRoomOnly = data.ReadBoolean();
			data.ReadByte();
		}

		public override void Create(bool bInHouse)
		{
			// base.Create spawns the Housing_AmbienceBox on the first call and sets xEntity, so
			// the stored settings can only be copied after it.
			base.Create(bInHouse);
			(this.xEntity as Housing_AmbienceBox).iCurrentSound = this.iCurrentSound;
			(this.xEntity as Housing_AmbienceBox).iVolumeSetting = this.iVolumeSetting;
			(this.xEntity as Housing_AmbienceBox).SetActivationArea(this.bOwnRoomOnly, true);
			if (this.sCurrentSkin == "variant2")
			{
				(this.xEntity as Housing_AmbienceBox).xRenderComponent.SwitchAnimation(10);
			}
		}

		public override void OnSuccessfulRemove(bool bInHouse)
		{
			base.OnSuccessfulRemove(bInHouse);
		}

		public override void OnSkinChange()
		{
			if (this.xEntity is Housing_AmbienceBox)
			{
				if (this.sCurrentSkin == "variant2")
				{
					(this.xEntity as Housing_AmbienceBox).xRenderComponent.SwitchAnimation(10);
					return;
				}
				(this.xEntity as Housing_AmbienceBox).xRenderComponent.SwitchAnimation(0);
			}
		}

		private int iCurrentSound;

		/// <summary>
		/// These defaults, volume 4 and own room only, are what Create applies when no save data
		/// has been read.
		/// </summary>
		private int iVolumeSetting = 4;

		private bool bOwnRoomOnly = true;
	}
}
