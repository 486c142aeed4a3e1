/*
 * Keeps the static walls around one floating block in step with the season. SeasonChanged reads
 * xTheBlock, so the block must be assigned before it runs. Outside winter it clears its earlier
 * walls, walls off every puzzle cell that does not hold the block's point, sets bInWater when the
 * point lies in a cell, and adds the F03_PUZZLE2_END flag when that cell is the start cell; in
 * winter it removes the walls and reactivates the block's colliders. OnAdd registers a fixed set
 * of layer-3 boxes. When bNewClientConnect is set, Update sends an empty message, and the server
 * answers with the block position for the client to apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    /// <summary>
    /// handles states of the F03Puzzle02 floating block for seasonchanges from fall to winter
    /// </summary>
    public class SeasonF03Puzzle02FloatingBlockBagman : Bagman
    {
        public SoG.SeasonChangeUniqueFloatingPuzzleBlock xTheBlock;
        public bool bNewClientConnect = false;

        /// <summary>
        /// Colliders created by SeasonChanged, kept so a later call can unregister them; the OnAdd
        /// boxes are not stored here, so SeasonChanged never removes them.
        /// </summary>
        List<SoG.Collider> lxSpawnedColliders = new List<SoG.Collider>();
        public void SeasonChanged()
        {
            if (SoG.RenderMaster.enPlayfieldPassOne != SoG.RenderMaster.PlayfieldRenderPass.Season_Winter)
            {
                // Removing the previous set first means repeated non-winter calls replace the
                // walls instead of stacking a second copy.
                foreach (SoG.Collider col in lxSpawnedColliders)
                {
                    SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(col);
                }
                lxSpawnedColliders.Clear();

                Point v2TileAddress = SoG.Utility.Vector2ToPoint(xTheBlock.xTransform.v2Pos); //convert position to what panel it is in

                // Each entry is one 19x19 cell; x steps of 19 from 215 to 386 on rows y 217 and
                // 236 make neighbouring cells touch, and entry 20 is a taller 27x65 box at the
                // left end.
                List<Rectangle> lcolRectPairs = new List<Rectangle>();

                //block puzzle, initial 1
                lcolRectPairs.Add(new Rectangle(386, 217, 19, 19)); //1 start
                lcolRectPairs.Add(new Rectangle(367, 217, 19, 19)); //2
                lcolRectPairs.Add(new Rectangle(367, 236, 19, 19)); //3
                lcolRectPairs.Add(new Rectangle(348, 236, 19, 19)); //4
                lcolRectPairs.Add(new Rectangle(310, 236, 19, 19)); //5
                lcolRectPairs.Add(new Rectangle(291, 236, 19, 19)); //6
                lcolRectPairs.Add(new Rectangle(272, 236, 19, 19)); //7
                lcolRectPairs.Add(new Rectangle(253, 236, 19, 19)); //8
                lcolRectPairs.Add(new Rectangle(234, 236, 19, 19)); //9
                lcolRectPairs.Add(new Rectangle(215, 236, 19, 19)); //10
                lcolRectPairs.Add(new Rectangle(348, 217, 19, 19)); //11
                lcolRectPairs.Add(new Rectangle(329, 217, 19, 19)); //12
                lcolRectPairs.Add(new Rectangle(310, 217, 19, 19)); //13
                lcolRectPairs.Add(new Rectangle(291, 217, 19, 19)); //14
                lcolRectPairs.Add(new Rectangle(253, 217, 19, 19)); //15
                lcolRectPairs.Add(new Rectangle(234, 217, 19, 19)); //16
                lcolRectPairs.Add(new Rectangle(215, 217, 19, 19)); //17
                lcolRectPairs.Add(new Rectangle(329, 236, 19, 19)); //18
                lcolRectPairs.Add(new Rectangle(272, 217, 19, 19)); //19
                lcolRectPairs.Add(new Rectangle(197, 217, 27, 65)); //20

                // Every rectangle that does not contain the block's point becomes a wall, so only
                // the block's own cell stays open. Example: point (390, 220) lies in entry 1 (x
                // 386..404, y 217..235), so entry 1 gets no collider, bInWater becomes true and
                // the other 19 are walled. A point in no entry walls all 20 and leaves bInWater
                // unchanged.
                for (int i = 0; i < lcolRectPairs.Count; i++)
                {
                    Rectangle rect = lcolRectPairs[i];
                    if (rect.Contains(v2TileAddress) == false)
                    {
                        SoG.BoxCollider col = new SoG.BoxCollider(lcolRectPairs[i]);
                        SoG.Program.game.xCollisionMaster.RegisterStaticCollider(col);
                        lxSpawnedColliders.Add(col);
                    }
                    else
                    {
                        xTheBlock.bInWater = true;
                    }
                }

                // Entry 1 is tested again on its own, so only a block resting in that start cell
                // adds F03_PUZZLE2_END to the session's active flags.
                if (xTheBlock.bInWater)
                {
                    //unlock the ladder
                    if (new Rectangle(386, 217, 19, 19).Contains(v2TileAddress))
                    {
                        SoG.Program.game.xGameSessionData.henActiveFlags.Add(SoG.FlagCodex.FlagID.F03_PUZZLE2_END);
                    }
                }

                //declare all other colliders as static so the block can be pushed around
                {
                    // These two boxes cover x 405..501 on the right and 34..214 on the left of the
                    // cell rows, and are tracked with the rest so winter removes them too.
                    SoG.Collider col = new SoG.BoxCollider(new Rectangle(405, 217, 97, 38));
                    SoG.Program.game.xCollisionMaster.RegisterStaticCollider(col);
                    lxSpawnedColliders.Add(col);

                    col = new SoG.BoxCollider(new Rectangle(34, 217, 181, 48));
                    SoG.Program.game.xCollisionMaster.RegisterStaticCollider(col);
                    lxSpawnedColliders.Add(col);

                    //deactive the anchor's collider.
                    xTheBlock.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                }
            }
            else
            {
                // Winter undoes the other branch: all spawned walls go and the block's own
                // collider groups are activated again.
                foreach (SoG.Collider col in lxSpawnedColliders)
                {
                    SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(col);
                }

                lxSpawnedColliders.Clear();
                xTheBlock.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
            }
        }

        /// <summary>
        /// The eight boxes use the layer-3 mask and are never added to lxSpawnedColliders; calling
        /// OnAdd again would register a second set.
        /// </summary>
        public override void OnAdd()
        {
            //create box colliders around the puzzle to prevent players from casually escaping it
            SoG.Collider box;
            box = new SoG.BoxCollider(new Rectangle(62, 153, 20, 20));
            box.ibitLayers = SoG.Utility.CreateIntMask(new int[] { 3 });
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(box);

            box = new SoG.BoxCollider(new Rectangle(42, 173, 20, 100));
            box.ibitLayers = SoG.Utility.CreateIntMask(new int[] { 3 });
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(box);

            box = new SoG.BoxCollider(new Rectangle(82, 168, 424, 44));
            box.ibitLayers = SoG.Utility.CreateIntMask(new int[] { 3 });
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(box);

            box = new SoG.BoxCollider(new Rectangle(276, 205, 13, 29));
            box.ibitLayers = SoG.Utility.CreateIntMask(new int[] { 3 });
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(box);

            box = new SoG.BoxCollider(new Rectangle(410, 200, 104, 60));
            box.ibitLayers = SoG.Utility.CreateIntMask(new int[] { 3 });
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(box);

            box = new SoG.BoxCollider(new Rectangle(334, 242, 9, 21));
            box.ibitLayers = SoG.Utility.CreateIntMask(new int[] { 3 });
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(box);

            box = new SoG.BoxCollider(new Rectangle(224, 261, 181, 19));
            box.ibitLayers = SoG.Utility.CreateIntMask(new int[] { 3 });
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(box);

            box = new SoG.BoxCollider(new Rectangle(391, 246, 9, 21));
            box.ibitLayers = SoG.Utility.CreateIntMask(new int[] { 3 });
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(box);
        }

        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                // The server ignores the incoming content and replies with tag byte 0 followed by
                // the block's X and Y as floats.
                SoG.OutMessage om = this.CreateMessage(false);
                om.Write((byte)0);//1 byte, 2 for position
                om.Write(xTheBlock.xTransform.v2Pos.X);
                om.Write(xTheBlock.xTransform.v2Pos.Y);
                this.SendMessage(om);
            }
            else if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                byte b = msg.ReadByte();

                if (b == 0)
                {
                    // Arguments are evaluated left to right, so the first ReadSingle is X and the
                    // second Y, matching the server's write order; any other tag skips the
                    // position.
                    xTheBlock.xTransform.SetBoth(new Microsoft.Xna.Framework.Vector2(msg.ReadSingle(), msg.ReadSingle()));
                }

                // Rebuilding the walls around the received position also sets bInWater if it lands
                // in a cell, before the animation check below.
                if (SoG.RenderMaster.enPlayfieldPassOne != SoG.RenderMaster.PlayfieldRenderPass.Season_Winter)
                {
                    this.SeasonChanged();
                }

                ///also set the block to be in flowing mode
                if (xTheBlock.bInWater)
                {
                    xTheBlock.xRenderComponent.SwitchAnimation(2);
                }
            }
            
        }

        public override void Update()
        {
            // The message is empty and the flag is cleared straight away, so one message goes out
            // per setting.
            if (bNewClientConnect)
            {
                SoG.OutMessage om = this.CreateMessage(false);
                this.SendMessage(om);
                bNewClientConnect = false;
            }
        }

    }
}
