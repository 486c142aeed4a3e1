/*
 * Builds a housing item whose visual is a single render component held by a
 * RenderComponentCarryEntity, and places it either on the floor grid or on the house wall. Create
 * works out the position from the owner cell and the house's grid geometry, then registers the
 * component for world or GUI drawing. OnSuccessfulRemove takes this item's height back off the
 * floor slots it covered and unregisters the same component. Both methods reach the component
 * through the entity made in the constructor.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Watchers;

namespace SoG
{
    public class ArbitraryRCHousingItem : HousingItem
    {
        public ArbitraryRCHousingItem ()
        {
            // Create and OnSuccessfulRemove both cast xEntity back to RenderComponentCarryEntity,
            // so putting another entity type here would make those casts throw.
            xEntity = new RenderComponentCarryEntity();
        }

        public override void Create(bool bInHouse)
        {
            var xRCE = (RenderComponentCarryEntity)xEntity;

            if (!bIsOnWall)
            {
                // Determine position and stuff
                xRCE.xRenderComponent.v2OffsetRenderPos.Y = -xOwnerHouse.GetSlot(pOwnerCell).fTopHeight + fHeight;
                // Despite its name, v2Halfway holds the full cell size and is halved only where it
                // is used. Example: cell size (16,16), cell (2,3), zero grid offset and
                // bPlacementOffset set give (8,8)+(32,48) = (40,56).
                Vector2 v2Halfway = xOwnerHouse.v2CellSize;
                xRCE.xRenderComponent.xTransform.v2Pos = xOwnerHouse.v2HousingGridOffset + (bPlacementOffset ? v2Halfway / 2 : Vector2.Zero) + v2Halfway * new Vector2(pOwnerCell.X, pOwnerCell.Y);
                // The sub-position flags add another half cell on one axis, on top of
                // bPlacementOffset. With both set, the item moves a full cell on that axis, for
                // example X goes from 40 to 48.
                if (enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                    xRCE.xRenderComponent.xTransform.v2Pos.X += v2Halfway.X / 2;
                if (enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                    xRCE.xRenderComponent.xTransform.v2Pos.Y += v2Halfway.Y / 2;
                xRCE.xRenderComponent.fVirtualHeight = fOffsetVirtualHeight;
            }
            else
            {
                // Wall items use the wall origin and wall cell size instead of the floor grid, and
                // they ignore the floor slot's top height.
                xRCE.xRenderComponent.xTransform.v2Pos = xOwnerHouse.v2WallStart + new Vector2(xOwnerHouse.v2WallCellSize.X * pOwnerCell.X, xOwnerHouse.v2WallCellSize.Y * pOwnerCell.Y);
                xRCE.xRenderComponent.fVirtualHeight = fOffsetVirtualHeight;
                // Lower wall rows get less height. Each row below byHouseWallHeight adds the wall
                // cell height plus 0.1, and 6 is added on top. Example: wall height 4, row 1 and
                // cell height 10 give (4-1)*10.1+6 = 36.3.
                xRCE.xRenderComponent.fVirtualHeight += (xOwnerHouse.byHouseWallHeight - pOwnerCell.Y + 0) * (xOwnerHouse.v2WallCellSize.Y + 0.1f) + 6f - 0f;
            }

            // In the house, the component is depth-sorted with the world, fades in over 10 and
            // bursts glitter from its bounds centre. Otherwise it is drawn as GUI.
            if (bInHouse)
            {
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xRCE.xRenderComponent);
                Program.game._EntityMaster_AddWatcher(new WhiteFadeInWatcher(xRCE.xRenderComponent, 10));
                Program.game._EffectMaster_CreateParticleExplosion(Utility.PointToVector2(xRCE.xRenderComponent.GetBounds().Center), new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA }, 10, 0f, 0f, 1f, 2f, 0.95f, 45, 8, RenderMaster.SubRenderLayer.GUI);
            }
            else
            {
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xRCE.xRenderComponent);
            }

            xRenderComponent = xRCE.xRenderComponent;
        }

        public override void OnSuccessfulRemove(bool bInHouse)
        {
            base.OnSuccessfulRemove(bInHouse);
            var xRCE = (RenderComponentCarryEntity)xEntity;

            // Removes this item's height from every slot of its iItemWidth by iItemHeight
            // footprint, starting at the owner cell. Example: a 2x1 item of height 5 at (3,4)
            // takes 5 off slots (3,4) and (4,4).
            if (bInHouse && enItemCategory == Category.Furniture)
            {
                for (int w = 0; w < iItemWidth; ++w)
                {
                    for (int h = 0; h < iItemHeight; ++h)
                    {
                        xOwnerHouse.GetSlot(new Point(pOwnerCell.X + w, pOwnerCell.Y + h)).fTopHeight -= fHeight;
                    }
                }
            }
            // Runs on both paths, whichever register call Create used.
            xRCE.xRenderComponent.Unregister();
        }
    }
}
