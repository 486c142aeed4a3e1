/*
 * A plain housing item backed by an empty entity shell, whose size lives in a carpet render
 * component and is saved as two bytes. Create places that render component on the house grid and
 * registers it as a shadow layer when inside a house, or as a sorted render component otherwise;
 * removal unregisters it.
 */
using System.IO;
using Microsoft.Xna.Framework;
namespace SoG
{
	public class CarpetHousingItem : HousingItem
	{
		public CarpetHousingItem()
		{
			this.xEntity = new EntityShell(Vector2.Zero);
		}

		public void ChangeSize(int iWidth, int iHeight)
		{
			this.iItemWidth = iWidth;
			this.iItemHeight = iHeight;
			(this.xRenderComponent as HousingCarpetsRC).iHeight = iHeight;
			(this.xRenderComponent as HousingCarpetsRC).iWidth = iWidth;
		}

		public override void Create(bool bInHouse)
		{
			Vector2 vector = this.xOwnerHouse.v2CellSize;
			// Position is grid offset plus an optional half-cell shift plus cell size times owner
			// cell; with 32-pixel cells, cell (3,2) and no placement offset it is grid offset +
			// (96,64).
			this.xRenderComponent.xTransform.v2Pos = this.xOwnerHouse.v2HousingGridOffset + (this.bPlacementOffset ? (vector / 2f) : Vector2.Zero) + vector * new Vector2(pOwnerCell.X, pOwnerCell.Y);
			this.xRenderComponent.fVirtualHeight = -100000f;
			if (bInHouse)
			{
				Program.game.xRenderMaster.RegisterShadowLayer(this.xRenderComponent, 1);
				return;
			}
			Program.game.xRenderMaster.RegisterSortedRenderComponent(this.xRenderComponent);
		}

		public override void OnSuccessfulRemove(bool bInHouse)
		{
			this.xRenderComponent.Unregister();
		}

		protected override void WriteExtraData(BinaryWriter data)
		{
			// Width and height are stored as single bytes, so sizes above 255 cells lose their
			// high bits.
			data.Write((byte)this.iItemWidth);
			data.Write((byte)this.iItemHeight);
		}

		protected override void ReadExtraData(BinaryReader data)
		{
			this.iItemWidth = data.ReadByte();
			this.iItemHeight = data.ReadByte();
			// ChangeSize also pushes the read size into the carpet render component, which is what
			// makes the loaded size reach drawing.
			this.ChangeSize(this.iItemWidth, this.iItemHeight);
		}
	}
}
