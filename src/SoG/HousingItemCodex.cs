/*
 * Builds a housing item for one furniture item type and returns it. The numeric ID chooses the
 * subclass and how the display image is attached: carpets get a tiled carpet renderer, wall decor
 * gets a static renderer, three cutout types map to registered dynamic objects, and every other ID
 * gets a dynamic item with the image as its animation. Every branch then ends at one shared tail
 * that sets the type and a 1x1 footprint.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Makes the housing item for a furniture item type. The kind follows the furniture ID ranges
    /// of ItemCodex.ItemTypes (carpets 1000-1499, tables 1500-1999, wall decor 4000-4999); the
    /// picture is the item's display image.
    /// </summary>
    public static class HousingItemCodex
    {
        public static HousingItem GetBasicInstance(ItemCodex.ItemTypes enType)
        {
            // A type whose description has no display image falls back to the null texture, so the
            // renderers below never get a null picture.
            Texture2D txImage = ItemCodex.GetItemDescription(enType).txDisplayImage ?? RenderMaster.txNullTex;
            int iID = (int)enType;
            HousingItem xItem;

            if (iID >= 1000 && iID < 1500)
            {
                xItem = new CarpetHousingItem();
                HousingCarpetsRC xRC = new HousingCarpetsRC();
                xRC.xTransform = xItem.xEntity.xTransform;
                // All nine carpet tiles use one image, so the 1x1 carpet shows the same picture
                // whichever tile is drawn.
                xRC.txNW = xRC.txN = xRC.txNE = xRC.txW = xRC.txCenter = xRC.txE = xRC.txSW = xRC.txS = xRC.txSE = txImage;
                xItem.xRenderComponent = xRC;
                xRC.iWidth = xRC.iHeight = 1;
                xItem.enItemCategory = HousingItem.Category.Carpet;
            }
            else if (iID >= 4000 && iID < 5000)
            {
                xItem = new StaticHousingItem();
                (xItem.xEntity as StaticEnvironment).xRenderComponent = new StaticRenderComponent(txImage, xItem.xEntity.xTransform);
                xItem.enItemCategory = HousingItem.Category.WallDecoration;
                xItem.bIsOnWall = true;
            }
            else if (enType == ItemCodex.ItemTypes._Furniture_BigStuff_Cutout_Chicken)
                xItem = new RegisteredDynamicHousingItem(DynamicEnvironmentCodex.ObjectTypes.Housing_Cutout_Chicken);
            else if (enType == ItemCodex.ItemTypes._Furniture_BigStuff_Cutout_Snowbacca)
                xItem = new RegisteredDynamicHousingItem(DynamicEnvironmentCodex.ObjectTypes.Housing_Cutout_Snowbacca);
            else if (enType == ItemCodex.ItemTypes._Furniture_BigStuff_Cutout_WeddingPair)
                xItem = new RegisteredDynamicHousingItem(DynamicEnvironmentCodex.ObjectTypes.Housing_Cutout_Wedding);
            else
            {
                // This is the default branch. It covers tables and any ID outside the listed
                // ranges that is not one of the three cutouts; those cutouts never receive
                // txImage.
                xItem = new DynamicHousingItem();
                AnimatedRenderComponent.SetAndSwitch((xItem.xEntity as DynamicEnvironment).xRenderComponent, new Animation(0, 0, txImage, Vector2.Zero));
                // Only tables become surfaces. For example, ID 1600 gives true, while 1499 and
                // 2000 give false.
                xItem.bIsSurface = iID >= 1500 && iID < 2000;
            }

            // This is set after the branches so every kind gets the type, and the footprint stays
            // 1x1 whatever the image size.
            xItem.enType = enType;
            xItem.iItemWidth = 1;
            xItem.iItemHeight = 1;
            return xItem;
        }
    }
}
