/*
 * Pulls nearby players onto fixed points of a housing cutout decoration on every update. The
 * points are offsets from the object's position, chosen by its enType. Any player within 6 units
 * of a point whose active animation index is 4 or lower is stepped toward it and switched to
 * animation 2. Nothing runs while the owning house's bagman has byOwner equal to 4.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    public class Housing_CutOut : DynamicEnvironment
    {
        public HousingItem xOwnerItem;

        public void OnHousingGUIExited()
        {

        }

        public override void Update()
        {
            if (xOwnerItem.xOwnerHouse.xHouseBagman.byOwner == 4)
                return;

            // Object types other than the three cutouts leave this list empty, so the loops below
            // do nothing for them.
            List<Vector2> lv2CuttingLocs = new List<Vector2>();
            if (enType == DynamicEnvironmentCodex.ObjectTypes.Housing_Cutout_Chicken)
            {
                lv2CuttingLocs.Add(xTransform.v2Pos + new Vector2(19, 6));
            }
            else if (enType == DynamicEnvironmentCodex.ObjectTypes.Housing_Cutout_Wedding)
            {
                lv2CuttingLocs.Add(xTransform.v2Pos + new Vector2(13, 3));
                lv2CuttingLocs.Add(xTransform.v2Pos + new Vector2(28, 3));
            }
            else if (enType == DynamicEnvironmentCodex.ObjectTypes.Housing_Cutout_Snowbacca)
            {
                lv2CuttingLocs.Add(xTransform.v2Pos + new Vector2(30, -4));
            }
            foreach (Vector2 v2Cut in lv2CuttingLocs)
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    if (xView.xEntity.xRenderComponent.iActiveAnimation <= 4 && Vector2.Distance(xView.xEntity.xTransform.v2Pos, v2Cut) < 6.0f)
                    {
                        // A player moves one unit per update and is snapped onto the point once
                        // within 1 unit: a player 4 units away moves to 3, 2 and then 1 unit away,
                        // and is set exactly on the point on the fourth update.
                        if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, v2Cut) > 1.0f)
                        {
                            xView.xEntity.xTransform.v2Pos += Utility.Normalize(v2Cut - xView.xEntity.xTransform.v2Pos) * 1.0f;
                        }
                        else xView.xEntity.xTransform.v2Pos = v2Cut;
                        xView.xEntity.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
