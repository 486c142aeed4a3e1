/*
 * Runs a pushable-stairs puzzle in a corridor with three progress stages: not moved, mostly done
 * and finally done. Two flags record the stage. OnAdd spawns the stairs and builds the colliders
 * for whichever stage the flags select, so re-entering the room restores the same layout. Update
 * watches the stairs' position and, at each target point, sets the next flag. On the final step it
 * also swaps in the fixed colliders of SetupFinalStairsColliders, which OnAdd uses as well.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class Ghostship_F3_CorridorBagman : Bagman
    {

        /// <summary>
        /// Spawned by OnAdd; Update and SetupFinalStairsColliders read it without a null check, so
        /// OnAdd has to run first.
        /// </summary>
        public GenericPushableThing xStairs;

        /// <summary>
        /// This field and the two below are assigned only in the two non-final branches of OnAdd.
        /// Update deactivates them when the final stage is reached.
        /// </summary>
        public Collider colStairsAntiCollider2;

        public Collider colStairsAntiCollider;

        public Collider colChairCollider;

        public List<Collider> lcolStairColliders = new List<Collider>();

        public override void OnAdd()
        {
            // The same -102 shift is repeated as a local constant in SetupFinalStairsColliders and
            // Update, so all three copies must stay equal. Example: 579 - 102 puts the stairs at
            // (477, 199).
            const int xOffsetStairs = -102;
            Vector2 v2OffsetStairs = new Vector2(xOffsetStairs, 0);
            this.xStairs = (GenericPushableThing)Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)316, new Vector2(579,199) + v2OffsetStairs);
            this.xStairs.SetInfo(13, 17, "PushWoodenBlockLoop", true);
            // Layers 1 and 5; the notch collider below sits on layer 5 only.
            this.xStairs.colBufferCollider.ibitLayers = Utility.CreateIntMask(1,5);

            BoxCollider boxNotchCollider = new BoxCollider(525 + xOffsetStairs, 154, 92, 96);
            boxNotchCollider.ibitLayers = Utility.CreateIntMask(5);
            Program.game.xCollisionMaster.RegisterStaticCollider(boxNotchCollider);

            // The final stage shifts the spawn by (13, 17) to (464, 182). It lowers the render
            // height, turns off movement collision and makes the stairs unpushable.
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_F3StairsFinallyDone))
            {
                this.xStairs.xTransform.SetBoth(xStairs.xTransform.v2Pos - new Vector2(13,17));
                this.xStairs.xRenderComponent.fVirtualHeight = -10;
                this.xStairs.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                SetupFinalStairsColliders();
                this.xStairs.bCantBePushed = true;
            }
            else if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_F3StairsMostlyDone))
            {
                // The mostly-done stage shifts the spawn left by 13 to (464, 199), within Update's
                // 6-pixel radius of that stage's target (463, 201).
                this.xStairs.xTransform.SetBoth(xStairs.xTransform.v2Pos - new Vector2(13,0));
                this.colStairsAntiCollider = new BoxCollider(573 + xOffsetStairs, 156, 8, 37);
                this.colChairCollider = new BoxCollider(540 + xOffsetStairs, 167, 36, 12);
                this.colStairsAntiCollider2 = new BoxCollider(474, 152, 31, 29);
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colChairCollider);
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colStairsAntiCollider);
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colStairsAntiCollider2);

                // Indexes 1 and 2 assume the stairs start with exactly one movement collider at
                // index 0.
                this.xStairs.xCollisionComponent.AddMovementCollider(new BoxCollider(9, 34, 0, new Vector2(11, 2), this.xStairs.xTransform, 10000, this.xStairs));
                this.xStairs.xCollisionComponent.lxMovementColliders[1].bIgnoreHeavyColliders = true;
                this.xStairs.xCollisionComponent.lxMovementColliders[1].bTriggerPushAnimation = true;
                Program.game.xCollisionMaster.RegisterMovementCollider(this.xStairs.xCollisionComponent.lxMovementColliders[1]);

                this.xStairs.xCollisionComponent.AddMovementCollider(new BoxCollider(21, 17, 0, new Vector2(1, 7), this.xStairs.xTransform, 10000, this.xStairs));
                Program.game.xCollisionMaster.RegisterMovementCollider(this.xStairs.xCollisionComponent.lxMovementColliders[2]);
                this.xStairs.xCollisionComponent.lxMovementColliders[2].bIgnoreHeavyColliders = true;
                this.xStairs.xCollisionComponent.lxMovementColliders[2].bTriggerPushAnimation = true;

                // Stage one adds 3 and this stage adds 0. Update clears the list when stage one
                // completes.
                this.xStairs.lbyAlwaysAllowPush.Add(0);
            }
            else
            {
                this.colStairsAntiCollider = new BoxCollider(472, 156, 7, 30);
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colStairsAntiCollider);
                this.colStairsAntiCollider2 = new BoxCollider(474, 152, 31, 29);
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colStairsAntiCollider2);
                this.xStairs.lbyAlwaysAllowPush.Add(3);

                this.colChairCollider = new BoxCollider(540 + xOffsetStairs, 167, 36 ,12);
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colChairCollider);

                // The entry point decides between two layouts. Entry 4 or above adds an extra
                // movement collider and one outline box. Lower entries instead lower the render
                // height, turn off the push animation and add a cluster of spheres and boxes.
                if (Program.game.xLevelMaster.xZoningHelper.iEntryPoint >= 4)
                {
                    this.xStairs.xCollisionComponent.AddMovementCollider(new BoxCollider(6, 34, 0, new Vector2(8, 2), this.xStairs.xTransform, 10000, this.xStairs));
                    this.xStairs.xCollisionComponent.lxMovementColliders[1].bIgnoreHeavyColliders = true;
                    this.xStairs.xCollisionComponent.lxMovementColliders[1].bTriggerPushAnimation = true;
                    Program.game.xCollisionMaster.RegisterMovementCollider(this.xStairs.xCollisionComponent.lxMovementColliders[1]);
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(472, 181, 20, 14));
                }
                else
                {
                    this.xStairs.xRenderComponent.fVirtualHeight = -14;
                    this.xStairs.xCollisionComponent.xMovementCollider.bTriggerPushAnimation = false;
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(5, new Vector2(474, 213), 1000));
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(5, new Vector2(480, 207), 1000));
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(5, new Vector2(485, 202), 1000));
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(4, new Vector2(476, 190), 1000));
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(4, new Vector2(473, 193), 1000));
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(485, 174, 20, 56));
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(474, 182, 14, 4));
                }
            }
            // Every stage finishes with the stairs' colliders on layers 1 and 5.
            this.xStairs.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(1,5));

        }

        /// <summary>
        /// Registers the fixed outline colliders of the placed stairs and locks them against
        /// pushing. Both OnAdd (when restoring the final stage) and Update (when reaching it) call
        /// this.
        /// </summary>
        public void SetupFinalStairsColliders()
        {
            const int xOffsetStairs = -102;
            Vector2 v2OffsetStairs = new Vector2(xOffsetStairs, 0);
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(540 + xOffsetStairs, 170, 18, 9));
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(6, new Vector2(560, 172) + v2OffsetStairs, 1000));
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(6, new Vector2(566, 167) + v2OffsetStairs, 1000));
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(6, new Vector2(570, 163) + v2OffsetStairs, 1000));
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(6, new Vector2(566, 192) + v2OffsetStairs, 1000));
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(6, new Vector2(572, 187) + v2OffsetStairs, 1000));
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new SphereCollider(6, new Vector2(575, 184) + v2OffsetStairs, 1000));
            Program.game.xCollisionMaster.RegisterStaticCollider_Outline(new BoxCollider(556 + xOffsetStairs, 193, 37, 4));
            this.xStairs.bCantBePushed = true;
        }

        public override void Update()
        {
            const int xOffsetStairs = -102;
            // Stage one completes when the stairs come within 6 pixels of (463, 201). Only the
            // flag and the push list change here; the mostly-done colliders of OnAdd are built
            // only when the room is next added with the flag set.
            if (!CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_F3StairsMostlyDone))
            {
                if (Vector2.Distance(new Vector2(565 + xOffsetStairs, 201), this.xStairs.xTransform.v2Pos) < 6)
                {
                    CAS.Flags.Add(FlagCodex.FlagID.GhostShip_F3StairsMostlyDone);
                    this.xStairs.lbyAlwaysAllowPush.Clear();
                }
            }
            else if (!CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_F3StairsFinallyDone))
            {
                // Stage two completes within 4 pixels of (463, 182), which is the same spot that
                // OnAdd restores for the final stage. The movement colliders and the three static
                // blockers are turned off before the final colliders are added.
                if (Vector2.Distance(new Vector2(565 + xOffsetStairs, 182), this.xStairs.xTransform.v2Pos) < 4)
                {
                    this.xStairs.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    this.colStairsAntiCollider.bIsActive = false;
                    this.colChairCollider.bIsActive = false;
                    this.colStairsAntiCollider2.bIsActive = false;
                    this.xStairs.xRenderComponent.fVirtualHeight = -10;
                    this.xStairs.bCantBePushed = true;
                    SetupFinalStairsColliders();
                    CAS.Flags.Add(FlagCodex.FlagID.GhostShip_F3StairsFinallyDone);
                }
            }
        }

        /// <summary>
        /// Instructions 0, 1 and 2 behave identically: each unregisters every collider in
        /// lcolStairColliders and empties the list. Any other ID does nothing.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                foreach (Collider col in lcolStairColliders)
                {
                    Program.game.xCollisionMaster.UnregisterStaticCollider(col);
                }
                this.lcolStairColliders.Clear();
            }
            else if (byInstructionID == 1)
            {
                foreach (Collider col in lcolStairColliders)
                {
                    Program.game.xCollisionMaster.UnregisterStaticCollider(col);
                }
                this.lcolStairColliders.Clear();
            }
            else if (byInstructionID == 2)
            {
                foreach (Collider col in lcolStairColliders)
                {
                    Program.game.xCollisionMaster.UnregisterStaticCollider(col);
                }
                this.lcolStairColliders.Clear();
            }
        }
    }
}
