/*
 * Draws an equipment comparison preview for one item while the local player stands inside a
 * rectangle. Update moves iAppearCounter up to 10 while the player is inside and back down to 0
 * outside. Render passes iAppearCounter / 10 to the HUD preview and draws nothing at 0. For
 * accessories, when the player has either accessory slot filled, it draws a second preview 100 px
 * to the left against the other accessory slot.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
namespace Watchers
{
public class ShowEquipPreviewOnProximityWatcher : Watcher
{
    public ItemCodex.ItemTypes enEquipmentToCompareWith;
    /// <summary>
    /// Trigger area, tested against the player's position.
    /// </summary>
    public Rectangle recCollider;
    /// <summary>
    /// Placement of the preview box in the same coordinates as the camera's top-left, which Render
    /// subtracts to get screen position.
    /// </summary>
    public Vector2 v2PreviewBoxPlacement;
    public DelegateRenderComponent delRender;
    public int iAppearCounter;
    public ShowEquipPreviewOnProximityWatcher(ItemCodex.ItemTypes enEquipmentToCompareWith, Rectangle recCollider, Vector2 v2PreviewBoxPlacement)
    {
        this.enEquipmentToCompareWith = enEquipmentToCompareWith;
        this.recCollider = recCollider;
        this.v2PreviewBoxPlacement = v2PreviewBoxPlacement;
    }
    public override void OnAdd()
    {
        this.delRender = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(this.Render));
        Program.game.xRenderMaster.RegisterGUIRenderComponent(this.delRender);
    }
    public void Render(SpriteBatch spriteBatch)
    {
        // Visibility fraction from the counter: after 4 frames inside the collider this is 0.4.
        float position = iAppearCounter / 10f;
        if (position == 0f)
        {
            return;
        }
        ItemDescription itemDescription = ItemCodex.GetItemDescription(this.enEquipmentToCompareWith);
        // Items that can't be equipped draw nothing.
        if (!itemDescription.IsEquippable())
        {
            return;
        }
        // Rebuilds the comparison pair every frame before drawing, so it always reflects the
        // player's current gear.
        Program.game._InGameMenu_Inventory_NewItemToPreview(itemDescription);
        Vector2 v2PreviewBoxPlacement = this.v2PreviewBoxPlacement;
        bool flag = itemDescription.lenCategory.Contains(ItemCodex.ItemCategories.Accessory) && (CAS.LocalPlayer.xEquipment.xAccessoryA != null || CAS.LocalPlayer.xEquipment.xAccessoryB != null);
        if (flag)
        {
            // Shifts the first box 50 px right to make room for the second accessory preview drawn
            // 100 px left of it.
            v2PreviewBoxPlacement.X += 50f;
        }
        Program.game.xHUD.Render_Preview(spriteBatch, Program.game.xInGameMenu.xPreviewPair, 1f, position, v2PreviewBoxPlacement - CAS.Camera.v2TopLeft, true, "", false, true);
        if (flag)
        {
            // Rebuilds xPreviewPair against the second accessory slot, overwriting the pair drawn
            // just above.
            Program.game._InGameMenu_Inventory_NewItemToPreview(itemDescription, Equipment.EquipSlot.DestAccessory);
            Program.game.xHUD.Render_Preview(spriteBatch, Program.game.xInGameMenu.xPreviewPair, 1f, position, v2PreviewBoxPlacement - CAS.Camera.v2TopLeft - new Vector2(100f, 0f), true, "", false, true);
        }
    }
    public override void Update()
    {
        if (this.recCollider.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
        {
            // Capped at 10, so the preview is fully shown after 10 frames inside.
            if (this.iAppearCounter < 10)
            {
                this.iAppearCounter++;
            }
            return;
        }
        // Outside the area the counter falls back to 0, fading the preview out at the same rate.
        if (this.iAppearCounter > 0)
        {
            this.iAppearCounter--;
        }
    }
}
}
