using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using static SoG.Utility;
using static SoG.SoundSystem;
using System.IO;
#if IW_CLIENT
using IWClient;
#endif

namespace SoG
{
    public class HousingItem
    {
        public List<IEntity> lxAttachedEntities = new List<IEntity>();
        public ushort iUniqueID;

        public Dictionary<string, AnimatedRenderComponent> dsxFurnitureSkins = new Dictionary<string, AnimatedRenderComponent>();
        public List<string> lsSkinListOrder = new List<string>();
        public string sCurrentSkin = "";

        public byte byRotation;
        public float fHeight;

        public int iItemWidth;
        public int iItemHeight;

        public ItemCodex.ItemTypes enType;

        public IEntity xEntity;
        public RenderComponent xRenderComponent;

        public bool bIsSurface;
        public bool bIsOnWall;
        public bool bCanRotate;
        public bool bPlacementOffset;
        public bool[,] abAllowedSurfaceSpaces;

        public enum Category { Furniture, Carpet, WallDecoration };
        public Category enItemCategory;

        public delegate void HouseItemEvent(HousingItem xItem);

        public bool bIsRezisable;
        public bool bIsInfinite;
        public BaseFunction delOnGUIEntered;
        public BaseFunction delOnGUIExited;
        public CueWrapper cueAttachedSound;
        public float fOffsetVirtualHeight;

        #region SpecialAttributes
        [Flags]
        public enum SpecialAttributes : byte
        {
            None,
            SubPositionX = 0x1,
            SubPositionY = 0x2,
        }
        public SpecialAttributes enSpecialAttributes;
        public bool bCanBePlacedOnOtherSurface;
        public bool bCanBePlacedOnSubCell;
        #endregion

        #region Dish
        public HousingItem xChildItem;
        #endregion
        #region House manager info
        public House xOwnerHouse;
        public Point pOwnerCell;
        public List<float> lfAdditionalData = new List<float>();
        #endregion

        public bool bInitialized;

        public virtual void Rotate()
        {
            if (!bCanRotate)
                return;

            byte byCurrentDirection = xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection;
            for (int i = 1; i < 4; i++)
            {
                byte byNewDirection = (byte)((byCurrentDirection + i) % 4);
                if (xRenderComponent.AsAnimated().dixAnimations.ContainsKey(byNewDirection))
                {
                    xRenderComponent.AsAnimated().SwitchAnimation(byNewDirection);
                    byRotation = xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection;
                    foreach (AnimatedRenderComponent xCurrentSkin in dsxFurnitureSkins.Values)
                        xCurrentSkin.SwitchAnimation(byNewDirection);
                    if (MathHelper.Distance(byCurrentDirection, xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection) == 2)
                        return;

                    int iTemp = iItemHeight;
                    iItemHeight = iItemWidth;
                    iItemWidth = iTemp;
                    return;
                }
            }
        }

        public virtual void Update()
        {
            for (int i = 0; i < lxAttachedEntities.Count; i++)
                if (lxAttachedEntities[i].bToBeDestroyed)
                    lxAttachedEntities.RemoveAt(i--);
        }

        public virtual void Create(bool bInHouse)
        {

        }

        public virtual void OnSuccessfulRemove(bool bInHouse)
        {
            for (int i = 0; i < lxAttachedEntities.Count; i++)
                lxAttachedEntities[i].bToBeDestroyed = true;
            if (xEntity != null)
                xEntity.bToBeDestroyed = true;

            if (cueAttachedSound != null)
                cueAttachedSound.Stop();
        }

        public bool IsStandingOnItem(HousingItem xOtherItem)
        {
            bool bSuccess = false;
            if (IsInSameStack(xOtherItem))
                if (xRenderComponent.v2OffsetRenderPos.Y < xOtherItem.xRenderComponent.v2OffsetRenderPos.Y)
                    bSuccess = true;
            return bSuccess;
        }

        public bool IsInSameStack(HousingItem xOtherItem)
        {
            bool bSuccess = false;

            Rectangle otherItemRect = new Rectangle(xOtherItem.pOwnerCell.X, xOtherItem.pOwnerCell.Y, xOtherItem.iItemWidth, xOtherItem.iItemHeight);
            if (otherItemRect.Contains(pOwnerCell))
                bSuccess = true;

            return bSuccess;
        }

        public bool AvailableSurface(Point point)
        {
            if (abAllowedSurfaceSpaces == null)
                return bIsSurface;
            return abAllowedSurfaceSpaces[point.X, point.Y];
        }

        public void SetBasicInfo(House xOwner, Point cellPos)
        {
            bInitialized = true;
            xOwnerHouse = xOwner;
            pOwnerCell = cellPos;
        }

        #region Dynamic Processing
        public void WriteData(BinaryWriter data)
        {
            //							iItemUniqueID		byCellXPosition		byCellYPosition		byCellDirection
            //Size                       4   bytes          1   byte           1    byte           1   byte
            data.Write((int)enType);
            data.Write((byte)pOwnerCell.X);
            data.Write((byte)pOwnerCell.Y);
            if (enItemCategory != Category.WallDecoration && enItemCategory != Category.Carpet)
                data.Write(xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection);

            data.Write((byte)enSpecialAttributes);

            WriteExtraData(data);
        }

        public static HousingItem ReadData(BinaryReader data)
        {
            //							iItemUniqueID		byCellXPosition		byCellYPosition		byCellDirection
            //Size                       4   bytes          1   byte           1    byte           1   byte
            ItemCodex.ItemTypes enType = (ItemCodex.ItemTypes)data.ReadInt32();
            HousingItem xNewItem = HousingItemCodex.GetBasicInstance(enType);
            xNewItem.pOwnerCell = new Point(data.ReadByte(), data.ReadByte());
            if (xNewItem.enItemCategory != Category.WallDecoration && xNewItem.enItemCategory != Category.Carpet)
                xNewItem.byRotation = data.ReadByte();

            if (House.LoadedVersion >= 3)
            {
                xNewItem.enSpecialAttributes = (SpecialAttributes)data.ReadByte();
                if (xNewItem.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                    xNewItem.iItemWidth += 1;
                if (xNewItem.enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                    xNewItem.iItemHeight += 1;
            }

            xNewItem.ReadExtraData(data);

            return xNewItem;
        }

        protected virtual void WriteExtraData(BinaryWriter data)
        {
        }

        protected virtual void ReadExtraData(BinaryReader data)
        {
        }
        #endregion
    }

    public class StaticHousingItem : HousingItem
    {
        public StaticHousingItem()
        {
            xEntity = new StaticEnvironment();
        }

        public override void Create(bool bInHouse)
        {
            StaticEnvironment xEnvEntity = xEntity as StaticEnvironment;
            if (!bIsOnWall)
            {
                xEnvEntity.xRenderComponent.v2OffsetRenderPos.Y = -xOwnerHouse.GetSlot(pOwnerCell).fTopHeight + fHeight;
                Vector2 v2CellSize = xOwnerHouse.v2CellSize;
                xEnvEntity.xRenderComponent.xTransform.v2Pos = xOwnerHouse.v2HousingGridOffset + (bPlacementOffset ? v2CellSize / 2 : Vector2.Zero) + v2CellSize * new Vector2(pOwnerCell.X, pOwnerCell.Y);
                if (enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                    xEnvEntity.xRenderComponent.xTransform.v2Pos.X += v2CellSize.X / 2;
                if (enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                    xEnvEntity.xRenderComponent.xTransform.v2Pos.Y += v2CellSize.Y / 2;
                xEnvEntity.xRenderComponent.fVirtualHeight = fOffsetVirtualHeight;
                if (bInHouse)
                {
                    for (int x = 0; x < iItemWidth; x++)
                    {
                        for (int y = 0; y < iItemHeight; y++)
                        {
                        }
                    }
                }
            }
            else
            {
                xEnvEntity.xRenderComponent.xTransform.v2Pos = xOwnerHouse.v2WallStart
                                                            + new Vector2(xOwnerHouse.v2WallCellSize.X * pOwnerCell.X,
                                                                          xOwnerHouse.v2WallCellSize.Y * pOwnerCell.Y + xOwnerHouse.lbyWallPushDown[pOwnerCell.X / 2] * xOwnerHouse.v2CellSize.Y);

                xEnvEntity.xRenderComponent.fVirtualHeight = fOffsetVirtualHeight;
                xEnvEntity.xRenderComponent.fVirtualHeight += (xOwnerHouse.byHouseWallHeight - pOwnerCell.Y) * (xOwnerHouse.v2WallCellSize.Y + 0.1f) + 6;
            }

            if (bInHouse)
            {
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xEnvEntity.xRenderComponent);
                if (xOwnerHouse != null && xOwnerHouse.xHouseBagman.byOwner < 4)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xEnvEntity.xRenderComponent, 10), true);
                    Program.game._EffectMaster_CreateParticleExplosion(xEnvEntity.xRenderComponent.xTransform.v2Pos - xEnvEntity.xRenderComponent.v2Offset + xEnvEntity.xRenderComponent.v2OffsetRenderPos + Utility.PointToVector2(xEnvEntity.xRenderComponent.txTexture.Bounds.Center),
                                                           new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA }, 10, 0, 0, 1, 2, .95f, 45, 8, RenderMaster.SubRenderLayer.GUI);
                }
            }
            else
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xEnvEntity.xRenderComponent);

            xRenderComponent = xEnvEntity.xRenderComponent;
        }

        public override void OnSuccessfulRemove(bool bInHouse)
        {
            base.OnSuccessfulRemove(bInHouse);
            StaticEnvironment xEnvEntity = xEntity as StaticEnvironment;
            if (bInHouse && enItemCategory == Category.Furniture)
            {
                for (int x = 0; x < iItemWidth; x++)
                {
                    for (int y = 0; y < iItemHeight; y++)
                    {
                        xOwnerHouse.GetSlot(new Point(pOwnerCell.X + x, pOwnerCell.Y + y)).fTopHeight -= fHeight;
                    }
                }
            }
            xEnvEntity.xRenderComponent.Unregister();
        }


    }

    public class DynamicHousingItem : HousingItem
    {
        public bool bHideBaseWhenSkinsAreShown;
        public bool bUpdateEntity = true;

        public DynamicHousingItem()
        {
            xEntity = new BasicDynamicHousingItem();
        }

        public virtual void SetNewSkin(string sNewSkin)
        {
            if (sNewSkin != "" && !dsxFurnitureSkins.ContainsKey(sNewSkin))
                return;
        
            sCurrentSkin = sNewSkin;
            if (xEntity is BasicDynamicHousingItem)
            {
                if (sNewSkin != "")
                {
                    (xEntity as BasicDynamicHousingItem).xRenderComponent.lxChainRender.Clear();
                    (xEntity as BasicDynamicHousingItem).xCurrentSkin = dsxFurnitureSkins[sCurrentSkin];
                    (xEntity as BasicDynamicHousingItem).xCurrentSkin.bRegistered = true;
                    (xEntity as BasicDynamicHousingItem).xRenderComponent.lxChainRender.Add(dsxFurnitureSkins[sCurrentSkin]);
                }
                else
                {
                    (xEntity as BasicDynamicHousingItem).xRenderComponent.lxChainRender.Clear();
                    (xEntity as BasicDynamicHousingItem).xCurrentSkin = null;
                }
            }
            OnSkinChange();
        }

        public virtual void OnSkinChange()
        {
        }

        public override void Update()
        {
            base.Update();
            if (bUpdateEntity)
                xEntity.Update();
        }

        public override void Create(bool bInHouse)
        {
            DynamicEnvironment xEnvEntity = xEntity as DynamicEnvironment;
            if (!bIsOnWall)
            {
                xEnvEntity.xRenderComponent.v2OffsetRenderPos.Y = -xOwnerHouse.GetSlot(pOwnerCell).fTopHeight + fHeight;
                Vector2 v2CellSize = xOwnerHouse.v2CellSize;
                xEnvEntity.xRenderComponent.xTransform.v2Pos = xOwnerHouse.v2HousingGridOffset + (bPlacementOffset ? v2CellSize / 2 : Vector2.Zero) + v2CellSize * new Vector2(pOwnerCell.X, pOwnerCell.Y);
                if (enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                    xEnvEntity.xRenderComponent.xTransform.v2Pos.X += v2CellSize.X / 2;
                if (enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                    xEnvEntity.xRenderComponent.xTransform.v2Pos.Y += v2CellSize.Y / 2;
                if (bInHouse)
                {
                    for (int x = 0; x < iItemWidth; x++)
                    {
                        for (int y = 0; y < iItemHeight; y++)
                        {
                        }
                    }
                }
            }
            else
            {
                xEnvEntity.xRenderComponent.xTransform.v2Pos = xOwnerHouse.v2WallStart
                                                            + new Vector2(xOwnerHouse.v2WallCellSize.X * pOwnerCell.X,
                                                                          xOwnerHouse.v2WallCellSize.Y * pOwnerCell.Y + xOwnerHouse.lbyWallPushDown[pOwnerCell.X / 2] * xOwnerHouse.v2CellSize.Y);

                xEnvEntity.xRenderComponent.fVirtualHeight = fOffsetVirtualHeight;
                xEnvEntity.xRenderComponent.fVirtualHeight += (xOwnerHouse.byHouseWallHeight - pOwnerCell.Y) * (xOwnerHouse.v2WallCellSize.Y + 0.1f) + 6;
            }

            if (bInHouse)
            {
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xEnvEntity.xRenderComponent);
                if (xOwnerHouse != null && xOwnerHouse.xHouseBagman.byOwner < 4)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xEnvEntity.xRenderComponent, 10), true);
                    foreach (AnimatedRenderComponent xRender in dsxFurnitureSkins.Values)
                        Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xRender, 10), true);
                    Program.game._EffectMaster_CreateParticleExplosion(xEnvEntity.xRenderComponent.xTransform.v2Pos + xEnvEntity.xRenderComponent.v2OffsetRenderPos - (xEnvEntity.xRenderComponent.GetCurrentAnimation().v2PositionOffset) + new Vector2(xEnvEntity.xRenderComponent.GetCurrentAnimation().iCellRenderWidth, xEnvEntity.xRenderComponent.GetCurrentAnimation().iCellRenderHeight) / 2,
                                                           new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA }, 5, 0, 0, 1, 2, .95f, 45, 8, RenderMaster.SubRenderLayer.GUI);
                }
            }
            else
            {
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xEnvEntity.xRenderComponent);
            }

            xRenderComponent = xEnvEntity.xRenderComponent;
        }

        public override void OnSuccessfulRemove(bool bInHouse)
        {
            DynamicEnvironment xEnvEntity = xEntity as DynamicEnvironment;
            base.OnSuccessfulRemove(bInHouse);
            if (bInHouse && enItemCategory == Category.Furniture)
            {
                for (int x = 0; x < iItemWidth; x++)
                {
                    for (int y = 0; y < iItemHeight; y++)
                    {
                        xOwnerHouse.GetSlot(new Point(pOwnerCell.X + x, pOwnerCell.Y + y)).fTopHeight -= fHeight;
                    }
                }
            }
            xEnvEntity.xRenderComponent.Unregister();
        }

        #region Dynamic Processing
        protected override void WriteExtraData(BinaryWriter data)
        {
            if (dsxFurnitureSkins.Count > 0)
            {
                int iCurrentSkinIndex = lsSkinListOrder.IndexOf(sCurrentSkin);
                data.Write((byte)iCurrentSkinIndex);
            }
            else
                data.Write((byte)0);
        }

        protected override void ReadExtraData(BinaryReader data)
        {
            byte sCurrentSkin = data.ReadByte();
            if (dsxFurnitureSkins.Count > 0 && sCurrentSkin < lsSkinListOrder.Count)
            {
                this.sCurrentSkin = lsSkinListOrder[sCurrentSkin];
                SetNewSkin(this.sCurrentSkin);
            }
        }
        #endregion

        #region Entity
        public class BasicDynamicHousingItem : DynamicEnvironment
        {
            public AnimatedRenderComponent xCurrentSkin;

            public override void Update()
            {
                if (xCurrentSkin != null)
                {
                    xCurrentSkin.cColor = xRenderComponent.cColor;
                    xCurrentSkin.fAlpha = xRenderComponent.fAlpha;
                    xCurrentSkin.SwitchAnimation(xRenderComponent.iActiveAnimation, Animation.CancelOptions.IgnoreIfPlaying);
                    xCurrentSkin.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;
                }
                xRenderComponent.Update();
            }
        }
        #endregion
    }

    public class DynamicHousingItem_WithExtras : DynamicHousingItem
    {
        public bool bHideBaseWhenSkinsAreShown;
        public bool bUpdateEntity = true;

        public DynamicHousingItem_WithExtras()
        {
            xEntity = new ExtraDynamicHousingItem();
        }

        public override void SetNewSkin(string sNewSkin)
        {
            base.SetNewSkin(sNewSkin);

            if (sNewSkin != "" && !dsxFurnitureSkins.ContainsKey(sNewSkin))
                return;

            if (xEntity is ExtraDynamicHousingItem)
            {
                ExtraDynamicHousingItem xSkinnableHousingItem = xEntity as ExtraDynamicHousingItem;
                xSkinnableHousingItem.ChangeSkin(sNewSkin);
            }
        }

        public virtual void OnSkinChange()
        {
        }

        public override void Update()
        {
            base.bUpdateEntity = false;
            base.Update();
            if (bUpdateEntity)
                xEntity.Update();
        }

        public override void Create(bool bInHouse)
        {
            DynamicEnvironment xEnvEntity = xEntity as DynamicEnvironment;
            if (!bIsOnWall)
            {
                xEnvEntity.xRenderComponent.v2OffsetRenderPos.Y = -xOwnerHouse.GetSlot(pOwnerCell).fTopHeight + fHeight;
                Vector2 v2CellSize = xOwnerHouse.v2CellSize;
                xEnvEntity.xRenderComponent.xTransform.v2Pos = xOwnerHouse.v2HousingGridOffset + (bPlacementOffset ? v2CellSize / 2 : Vector2.Zero) + v2CellSize * new Vector2(pOwnerCell.X, pOwnerCell.Y);
                if (enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionX))
                    xEnvEntity.xRenderComponent.xTransform.v2Pos.X += v2CellSize.X / 2;
                if (enSpecialAttributes.HasFlag(SpecialAttributes.SubPositionY))
                    xEnvEntity.xRenderComponent.xTransform.v2Pos.Y += v2CellSize.Y / 2;
                if (bInHouse)
                {
                    for (int x = 0; x < iItemWidth; x++)
                    {
                        for (int y = 0; y < iItemHeight; y++)
                        {
                        }
                    }
                }
            }
            else
            {
                xEnvEntity.xRenderComponent.xTransform.v2Pos = xOwnerHouse.v2WallStart
                                                            + new Vector2(xOwnerHouse.v2WallCellSize.X * pOwnerCell.X,
                                                                          xOwnerHouse.v2WallCellSize.Y * pOwnerCell.Y + xOwnerHouse.lbyWallPushDown[pOwnerCell.X / 2] * xOwnerHouse.v2CellSize.Y);

                xEnvEntity.xRenderComponent.fVirtualHeight = fOffsetVirtualHeight;
                xEnvEntity.xRenderComponent.fVirtualHeight += (xOwnerHouse.byHouseWallHeight - pOwnerCell.Y) * (xOwnerHouse.v2WallCellSize.Y + 0.1f) + 6;
            }

            if (bInHouse)
            {
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xEnvEntity.xRenderComponent);
                if (xOwnerHouse != null && xOwnerHouse.xHouseBagman.byOwner < 4)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xEnvEntity.xRenderComponent, 10), true);
                    foreach (AnimatedRenderComponent xRender in dsxFurnitureSkins.Values)
                        Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xRender, 10), true);
                    Program.game._EffectMaster_CreateParticleExplosion(xEnvEntity.xRenderComponent.xTransform.v2Pos + xEnvEntity.xRenderComponent.v2OffsetRenderPos - (xEnvEntity.xRenderComponent.GetCurrentAnimation().v2PositionOffset) + new Vector2(xEnvEntity.xRenderComponent.GetCurrentAnimation().iCellRenderWidth, xEnvEntity.xRenderComponent.GetCurrentAnimation().iCellRenderHeight) / 2,
                                                           new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA }, 5, 0, 0, 1, 2, .95f, 45, 8, RenderMaster.SubRenderLayer.GUI);
                }
            }
            else
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xEnvEntity.xRenderComponent);

            xRenderComponent = xEnvEntity.xRenderComponent;
        }

        public override void OnSuccessfulRemove(bool bInHouse)
        {
            DynamicEnvironment xEnvEntity = xEntity as DynamicEnvironment;
            base.OnSuccessfulRemove(bInHouse);
            if (bInHouse && enItemCategory == Category.Furniture)
            {
                for (int x = 0; x < iItemWidth; x++)
                {
                    for (int y = 0; y < iItemHeight; y++)
                    {
                        xOwnerHouse.GetSlot(new Point(pOwnerCell.X + x, pOwnerCell.Y + y)).fTopHeight -= fHeight;
                    }
                }
            }
            xEnvEntity.xRenderComponent.Unregister();

            if (xEntity is ExtraDynamicHousingItem)
            {
                ExtraDynamicHousingItem xSkinnableHousingItem = xEntity as ExtraDynamicHousingItem;
                foreach (SortedAnimated xAnimatedRenderComp in xSkinnableHousingItem.lxChangeWithSkin)
                    xAnimatedRenderComp.bToBeDestroyed = true;
            }
        }

        #region Dynamic Processing
        protected override void WriteExtraData(BinaryWriter data)
        {
            if (dsxFurnitureSkins.Count > 0)
            {
                int iCurrentSkinIndex = lsSkinListOrder.IndexOf(sCurrentSkin);
                data.Write((byte)iCurrentSkinIndex);
            }
            else
                data.Write((byte)0);
        }

        protected override void ReadExtraData(BinaryReader data)
        {
            byte sCurrentSkin = data.ReadByte();
            if (dsxFurnitureSkins.Count > 0 && sCurrentSkin < lsSkinListOrder.Count)
            {
                this.sCurrentSkin = lsSkinListOrder[sCurrentSkin];
                SetNewSkin(this.sCurrentSkin);
            }
        }
        #endregion

        #region Entity
        public class ExtraDynamicHousingItem : BasicDynamicHousingItem
        {
            public List<SortedAnimated> lxChangeWithSkin = new List<SortedAnimated>();
            public Dictionary<string, ushort> dsiSkinKeysToAnimations = new Dictionary<string, ushort>();

            public void ChangeSkin(string sNew)
            {
                foreach (SortedAnimated xAnimated in lxChangeWithSkin)
                    xAnimated.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(dsiSkinKeysToAnimations.ContainsKey(sNew) ? (dsiSkinKeysToAnimations[sNew]) : 0));
            }
        }
        #endregion
    }
}
