/*
 * Holds a static box collider shut until the linked pushable cart is pushed above y 500. It then
 * sets a story flag, deactivates the collider and clears the cart's always-allow-push list, so the
 * change happens once and persists.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Input;

namespace Bagmen
{
    public class DesertTopMidBagman : Bagman
    {
        public BoxCollider col = new BoxCollider(141, 474, 11, 80);

        public GenericPushableThing xCart;

        public bool bCartMoved = false;

        public override void OnAdd()
        {
            if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_Desert_CartMoved))
            {
                bCartMoved = true;
                return;
            }

            Program.game.xCollisionMaster.RegisterStaticCollider(col);
        }

        public override void Update()
        {
            // Requires xCart to be assigned before the first Update; bCartMoved stops the block
            // from repeating.
            if (!bCartMoved && xCart.xTransform.v2Pos.Y < 500)
            {
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_Desert_CartMoved);
                bCartMoved = true;
                col.bIsActive = false;
                xCart.lbyAlwaysAllowPush.Clear();
            }
        }
    }
}
