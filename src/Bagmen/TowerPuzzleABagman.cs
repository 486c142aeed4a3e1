/*
 * Drives a two-statue push puzzle. OnAdd walls off two rectangular areas with thin box colliders,
 * loads the static hammer, archer and victim statue sprites, spawns one pushable block in each
 * area, then calls SyncWithStatues. SyncWithStatues reads where the two pushables sit relative to
 * their area centres, moves the matching whole or broken sprites into place, and rebuilds a list
 * of static colliders that it owns. OnTimeSwapInFallingStatueRoom repeats that sync. OnInstruction
 * with ID 0 starts a frame-counted camera sequence that Update steps through, ending with a
 * fanfare and the camera returning to the player.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class TowerPuzzleABagman : Bagman
    {
        /// <summary>
        /// Areas that the pushables start in: the hammer block in the right area, the archer block
        /// in the left. Their centres decide which statue variants SyncWithStatues shows.
        /// </summary>
        public Rectangle recPuzzleBoundsRight;
        public Rectangle recPuzzleBoundsLeft;

        /// <summary>
        /// Player-movable blocks. Their positions are the only input SyncWithStatues reads.
        /// </summary>
        public GenericPushableThing xStatueHammer;
        public GenericPushableThing xStatueArcher;

        /// <summary>
        /// Sprites that SyncWithStatues swaps between. Most pieces not shown in a given state are
        /// moved to the fixed point (-200, 0).
        /// </summary>
        public StaticEnvironment xStandingHammer;
        public StaticEnvironment xFallenHammer;
        public StaticEnvironment xArcher_Present;
        public StaticEnvironment xFallenHammerHead;
        public StaticEnvironment xFallenHammerHead_ArrowShaft;
        public StaticEnvironment xFallenHammerShaft;

        /// <summary>
        /// xVictimStatuePast is placed once in OnAdd and never moved by SyncWithStatues. The three
        /// present-day victim pieces are moved on every sync.
        /// </summary>
        public StaticEnvironment xVictimStatuePast;
        public StaticEnvironment xVictimStatuePresent_Whole;
        public StaticEnvironment xVictimStatuePresent_BrokenBody;
        public StaticEnvironment xVictimStatuePresent_BrokenHead;

        /// <summary>
        /// 0 means idle, 1 means waiting before the pan, and 2 means panning. OnInstruction(0) is
        /// the only thing that sets state 1.
        /// </summary>
        public int iCameraMoveState;
        /// <summary>
        /// Frames since the current state began. Update increments it every frame in any state, and
        /// each state compares it with ==, so each step fires once per pass.
        /// </summary>
        public int iCameraMoveCounter;

        /// <summary>
        /// Colliders registered by the last SyncWithStatues. They are kept so the next call can
        /// take them out of the collision master's static list before adding new ones.
        /// </summary>
        public List<Collider> lcolPresentColliders = new List<Collider>();

        /// <summary>
        /// The right bounds come first in the parameter list, ahead of the left.
        /// </summary>
        public TowerPuzzleABagman(Rectangle recPuzzleBoundsRight, Rectangle recPuzzleBoundsLeft)
        {
            this.recPuzzleBoundsLeft = recPuzzleBoundsLeft;
            this.recPuzzleBoundsRight = recPuzzleBoundsRight;
        }

        public override void OnAdd()
        {
            // Depth shared by most of the puzzle sprites and both pushables. The hammer shaft and
            // head use 0 instead.
            float fPuzzleLayerDepth = 28;
            // Bit index turned into a mask by CreateIntMask. The eight boundary walls carry only
            // this bit, and the pushables carry it together with bit 2.
            int i_IgnoreMaskArcherBit = 20;

            // Each area gets four 40-unit-thick walls with a 10-unit gap on every side. For
            // example, with Right = 500 the right wall spans x 510 to 550, and with Left = 300 the
            // left wall spans x 250 to 290.
            BoxCollider colRightColliderRight = new BoxCollider(recPuzzleBoundsRight.Right + 10, recPuzzleBoundsRight.Top, 40, recPuzzleBoundsRight.Height);
            colRightColliderRight.ibitLayers = Utility.CreateIntMask(new int[] { i_IgnoreMaskArcherBit });
            Program.game.xCollisionMaster.RegisterStaticCollider(colRightColliderRight);

            BoxCollider colRightColliderBottom = new BoxCollider(recPuzzleBoundsRight.Left, recPuzzleBoundsRight.Bottom + 10, recPuzzleBoundsRight.Width, 40);
            colRightColliderBottom.ibitLayers = Utility.CreateIntMask(new int[] { i_IgnoreMaskArcherBit });
            Program.game.xCollisionMaster.RegisterStaticCollider(colRightColliderBottom);

            BoxCollider colRightColliderLeft = new BoxCollider(recPuzzleBoundsRight.Left - 50, recPuzzleBoundsRight.Top, 40, recPuzzleBoundsRight.Height);
            colRightColliderLeft.ibitLayers = Utility.CreateIntMask(new int[] { i_IgnoreMaskArcherBit });
            Program.game.xCollisionMaster.RegisterStaticCollider(colRightColliderLeft);

            BoxCollider colRightColliderTop = new BoxCollider(recPuzzleBoundsRight.Left, recPuzzleBoundsRight.Top - 50, recPuzzleBoundsRight.Width, 40);
            colRightColliderTop.ibitLayers = Utility.CreateIntMask(new int[] { i_IgnoreMaskArcherBit });
            Program.game.xCollisionMaster.RegisterStaticCollider(colRightColliderTop);

            BoxCollider colLeftColliderRight = new BoxCollider(recPuzzleBoundsLeft.Right + 10, recPuzzleBoundsLeft.Top, 40, recPuzzleBoundsLeft.Height);
            colLeftColliderRight.ibitLayers = Utility.CreateIntMask(new int[] { i_IgnoreMaskArcherBit });
            Program.game.xCollisionMaster.RegisterStaticCollider(colLeftColliderRight);

            BoxCollider colLeftColliderBottom = new BoxCollider(recPuzzleBoundsLeft.Left, recPuzzleBoundsLeft.Bottom + 10, recPuzzleBoundsLeft.Width, 40);
            colLeftColliderBottom.ibitLayers = Utility.CreateIntMask(new int[] { i_IgnoreMaskArcherBit });
            Program.game.xCollisionMaster.RegisterStaticCollider(colLeftColliderBottom);

            BoxCollider colLeftColliderLeft = new BoxCollider(recPuzzleBoundsLeft.Left - 50, recPuzzleBoundsLeft.Top, 40, recPuzzleBoundsLeft.Height);
            colLeftColliderLeft.ibitLayers = Utility.CreateIntMask(new int[] { i_IgnoreMaskArcherBit });
            Program.game.xCollisionMaster.RegisterStaticCollider(colLeftColliderLeft);

            BoxCollider colLeftColliderTop = new BoxCollider(recPuzzleBoundsLeft.Left, recPuzzleBoundsLeft.Top - 50, recPuzzleBoundsLeft.Width, 40);
            colLeftColliderTop.ibitLayers = Utility.CreateIntMask(new int[] { i_IgnoreMaskArcherBit });
            Program.game.xCollisionMaster.RegisterStaticCollider(colLeftColliderTop);

            // Each present-day statue gets a 36x23 movement collider offset by (0, 11). It is
            // moved onto layer mask 2 and then registered as static, and the layer change comes
            // before registration.
            xArcher_Present = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/Tower/PuzzleA/ArcherStatuePresent", Vector2.Zero, new Vector2(26, 96), fPuzzleLayerDepth);
            xArcher_Present.xCollisionComponent.AddMovementCollider(new BoxCollider(36, 23, 0, new Vector2(0, 11), xArcher_Present.xTransform, 0, xArcher_Present));
            xArcher_Present.xCollisionComponent.ChangeColliderLayer(2);
            xArcher_Present.xCollisionComponent.RegisterMovementCollidersAsStatic();

            xStandingHammer = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/Tower/PuzzleA/HammerStatuePresent_Whole", Vector2.Zero, new Vector2(23, 74), fPuzzleLayerDepth);

            xStandingHammer.xCollisionComponent.AddMovementCollider(new BoxCollider(36, 23, 0, new Vector2(0, 11), xStandingHammer.xTransform, 0, xStandingHammer));
            xStandingHammer.xCollisionComponent.ChangeColliderLayer(2);
            xStandingHammer.xCollisionComponent.RegisterMovementCollidersAsStatic();

            xFallenHammer = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/Tower/PuzzleA/HammerStatuePresent_Broken", Vector2.Zero, new Vector2(16, 26), fPuzzleLayerDepth);
            xFallenHammer.xCollisionComponent.AddMovementCollider(new BoxCollider(36, 23, 0, new Vector2(0, 11), xFallenHammer.xTransform, 0, xFallenHammer));
            xFallenHammer.xCollisionComponent.ChangeColliderLayer(2);
            xFallenHammer.xCollisionComponent.RegisterMovementCollidersAsStatic();

            // The shaft starts at alpha 0 with depth 0. SyncWithStatues later only moves it and
            // sets its virtual height.
            xFallenHammerShaft = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/Tower/PuzzleA/HammerStatuePresent_Shaft", Vector2.Zero, new Vector2(7, 31), 0);
            xFallenHammerShaft.xRenderComponent.fAlpha = 0f;

            xFallenHammerHead = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/Tower/PuzzleA/HammerStatuePresent_Head", Vector2.Zero, new Vector2(26, 64), 0);
            // The head's 50x27 collider, offset by (3, -2), is registered as static without a
            // layer change, unlike the statue colliders above.
            xFallenHammerHead.xCollisionComponent.AddMovementCollider(new BoxCollider(50, 27, 0, new Vector2(3, -2), xFallenHammerHead.xTransform, 0, xFallenHammerHead));
            xFallenHammerHead.xCollisionComponent.RegisterMovementCollidersAsStatic();
            xFallenHammerHead.xRenderComponent.fVirtualHeight = -10;

            xFallenHammerHead_ArrowShaft = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/Tower/PuzzleA/HammerStatuePresent_HeadShaft", Vector2.Zero, new Vector2(6, 18), fPuzzleLayerDepth);

            // Placed at (585, 261) plus 10000 in Y.
            xVictimStatuePast = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/Tower/PuzzleA/VictimStatuePast", new Vector2(585, 261) + new Vector2(0, 10000), new Vector2(22, 68), fPuzzleLayerDepth);

            xVictimStatuePresent_Whole = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/Tower/PuzzleA/VictimStatuePresent_Whole", Vector2.Zero, new Vector2(22, 68), fPuzzleLayerDepth);

            xVictimStatuePresent_BrokenBody = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/Tower/PuzzleA/VictimStatuePresent_Broken", Vector2.Zero, new Vector2(22, 68), fPuzzleLayerDepth);

            xVictimStatuePresent_BrokenHead = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone019_Endgame/Tower/PuzzleA/VictimStatuePresent_Head", Vector2.Zero, new Vector2(36, 20), fPuzzleLayerDepth);
            // Layer mask 0x2 is the same value that ChangeColliderLayer(2) gives the other
            // statues. Here it is set on the collider before the collider is added.
            BoxCollider colHead = new BoxCollider(56, 10, 0, new Vector2(-8, 0), xVictimStatuePresent_BrokenHead.xTransform, 0, xVictimStatuePresent_BrokenHead);
            colHead.ibitLayers = 0x2;
            xVictimStatuePresent_BrokenHead.xCollisionComponent.AddMovementCollider(colHead);
            xVictimStatuePresent_BrokenHead.xCollisionComponent.RegisterMovementCollidersAsStatic();


            // Integer division puts each pushable's centre 15 units right of and 12 units below
            // its area's top-left. For example, bounds at (400, 200) give a spawn point of (415,
            // 212).
            int iPushableWidth = 31;
            int iPushableHeight = 25;

            xStatueHammer = (GenericPushableThing)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PushableImmovableBagman32, new Vector2(recPuzzleBoundsRight.Left + iPushableWidth / 2, recPuzzleBoundsRight.Top + iPushableHeight / 2), fPuzzleLayerDepth, 2);
            xStatueHammer.SetInfo(iPushableWidth, iPushableHeight, "PushWoodenBlockLoop", true);
            // Mask with bits 2 and 20. Bit 20 matches the boundary walls built above.
            xStatueHammer.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 2, i_IgnoreMaskArcherBit }));

            xStatueArcher = (GenericPushableThing)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PushableImmovableBagman33, new Vector2(recPuzzleBoundsLeft.Left + iPushableWidth / 2, recPuzzleBoundsLeft.Top + iPushableHeight / 2), fPuzzleLayerDepth, 2);
            xStatueArcher.SetInfo(iPushableWidth, iPushableHeight, "PushWoodenBlockLoop", true);
            xStatueArcher.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(new int[] { 2, i_IgnoreMaskArcherBit }));

            // Runs once so the sprites and colliders match the pushables' starting positions.
            SyncWithStatues();
        }

        public bool IsAnyStatueHere(Rectangle rec)
        {
            return true;
        }

        /// <summary>
        /// Maps the two pushable positions to one of three layouts. The archer block in the lower
        /// half of its area gives one of two fallen-hammer layouts with the victim whole; otherwise
        /// the hammer stands and the victim is broken. It can be called any number of times,
        /// because it first clears its own colliders.
        /// </summary>
        public void SyncWithStatues()
        {
            // Without this removal, each sync would add another set of colliders on top of the
            // previous ones.
            lcolPresentColliders.ForEach(c => Program.game.xCollisionMaster.lxStaticColliders.Remove(c));
            lcolPresentColliders.Clear();

            Vector2 v2VictimPos = new Vector2(584f, 266f); // Note: anchored at bottom

            // Compares the archer's Y with the left area's vertical centre. For example, with Top
            // 100 and Height 80 the centre is 140, so an archer at Y 150 takes this branch.
            if (xStatueArcher.xTransform.v2Pos.Y > recPuzzleBoundsLeft.Center.Y)
            {
                // The hammer block in the left half of the right area picks the first fallen
                // layout, and any other X picks the second.
                if (xStatueHammer.xTransform.v2Pos.X < recPuzzleBoundsRight.Center.X)
                {
                    xFallenHammerShaft.xTransform.v2Pos = new Vector2(418, 306);
                    xFallenHammerShaft.xRenderComponent.fVirtualHeight = 0;
                    xFallenHammerHead.xTransform.v2Pos = new Vector2(463, 332);
                    // Each collider in both branches is registered through the outline call on
                    // mask 0x2 and recorded in lcolPresentColliders for removal on the next sync.
                    Collider l2 = new BoxCollider(484, 258, 50, 106);
                    l2.ibitLayers = 0x2;
                    l2.bIsFlatCollider = true;
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(l2);
                    lcolPresentColliders.Add(l2);

                    Collider l3 = new BoxCollider(460, 297, 11, 5);
                    l3.ibitLayers = 0x2;
                    l3.bIsFlatCollider = false;
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(l3);
                    lcolPresentColliders.Add(l3);
                }
                else
                {

                    xFallenHammerShaft.xTransform.v2Pos = new Vector2(422, 303);
                    xFallenHammerShaft.xRenderComponent.fVirtualHeight = 28;
                    xFallenHammerHead.xTransform.v2Pos = new Vector2(507, 332);

                    Collider l2 = new BoxCollider(440, 276, 47, 71);
                    l2.ibitLayers = 0x2;
                    l2.bIsFlatCollider = true;
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(l2);
                    lcolPresentColliders.Add(l2);

                    Collider l3 = new BoxCollider(480, 290, 26, 31);
                    l3.ibitLayers = 0x2;
                    l3.bIsFlatCollider = true;
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(l3);
                    lcolPresentColliders.Add(l3);

                    Collider l4 = new BoxCollider(515 - 2, 297 - 1, 9, 4);
                    l4.ibitLayers = 0x2;
                    l4.bIsFlatCollider = false;
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(l4);
                    lcolPresentColliders.Add(l4);

                }
                // The arrow shaft follows the head in either layout. A head at (463, 332) puts it
                // at (472, 286), and a head at (507, 332) puts it at (516, 286).
                xFallenHammerHead_ArrowShaft.xTransform.v2Pos = xFallenHammerHead.xTransform.v2Pos + new Vector2(9, -46);
                xFallenHammerHead_ArrowShaft.xRenderComponent.fVirtualHeight = 32;

                // The fallen hammer tracks the hammer pushable, offset 10000 up in Y.
                xFallenHammer.xTransform.SetBoth(xStatueHammer.xTransform.v2Pos + new Vector2(0, -10000));

                xStandingHammer.xTransform.SetBoth(new Vector2(-200, 0));
                xVictimStatuePresent_Whole.xTransform.SetBoth(v2VictimPos);
                xVictimStatuePresent_BrokenBody.xTransform.SetBoth(new Vector2(-200, 0));
                xVictimStatuePresent_BrokenHead.xTransform.SetBoth(new Vector2(-200, 0));
            }
            else
            {
                // Archer block in the upper half: the standing hammer tracks the hammer pushable
                // with the same offset, and every fallen-hammer piece goes to (-200, 0).
                xStandingHammer.xTransform.SetBoth(xStatueHammer.xTransform.v2Pos + new Vector2(0, -10000));

                xFallenHammer.xTransform.SetBoth(new Vector2(-200, 0));
                xFallenHammerHead.xTransform.SetBoth(new Vector2(-200, 0));
                xFallenHammerHead_ArrowShaft.xTransform.SetBoth(new Vector2(-200, 0));
                xFallenHammerShaft.xTransform.SetBoth(new Vector2(-200, 0));

                Collider l2 = new BoxCollider(437, 270, 97, 50);
                l2.ibitLayers = 0x2;
                l2.bIsFlatCollider = true;
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(l2);
                lcolPresentColliders.Add(l2);

                xVictimStatuePresent_Whole.xTransform.SetBoth(new Vector2(-200, 0));
                xVictimStatuePresent_BrokenBody.xTransform.SetBoth(v2VictimPos);
                // Resolves to (656, 265), to the right of the broken body at (584, 266).
                xVictimStatuePresent_BrokenHead.xTransform.SetBoth(new Vector2(651 + 5, 261 + 3 + 1));
            }

            // Runs in every state: the present archer always follows the archer block, offset by
            // (-1, -10000).
            xArcher_Present.xTransform.SetBoth(xStatueArcher.xTransform.v2Pos + new Vector2(-1, -10000));

        }

        /// <summary>
        /// Re-runs the sync so the statue sprites and colliders match the blocks after a time swap.
        /// </summary>
        public void OnTimeSwapInFallingStatueRoom()
        {
            SyncWithStatues();
        }

        public override void Update()
        {
            // Increments before any state check, so state 1 reaches 30 on its thirtieth Update
            // after OnInstruction resets the counter.
            iCameraMoveCounter++;
            if (iCameraMoveState == 1)
            {
                if (iCameraMoveCounter == 30)
                {
                    iCameraMoveCounter = 0;
                    iCameraMoveState = 2;

                    // The first override, with -1, sets a point 180 below the camera's current top
                    // edge. The second, with 2, targets Y 395, keeping X unchanged in both.
                    CAS.Camera.OverrideViewPort(new Vector2(CAS.Camera.v2ViewPort.X, CAS.Camera.v2TopLeft.Y + 180), -1f);

                    CAS.Camera.OverrideViewPort(new Vector2(CAS.Camera.v2ViewPort.X, 395), 2f);
                }
            }
            else if (iCameraMoveState == 2)
            {
                int iWaitFrames = 110;
                // 270 frames after entering state 2. The fanfare plays at frame 110.
                int iDoneFrames = iWaitFrames + 160;
                if (iCameraMoveCounter == iWaitFrames)
                {
                    CAS.SoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
                }

                if (iCameraMoveCounter == iDoneFrames)
                {
                    // Hands the camera back to the player and returns to idle. Update keeps
                    // counting, but no state acts on the counter while idle.
                    Program.game._EntityMaster_AddWatcher(new Watchers.MoveCameraToPlayer_UsingPosition(2f), true);
                    iCameraMoveState = 0;
                }
            }
        }

        /// <summary>
        /// Only ID 0 is handled, and afParams is ignored. A repeat call restarts the sequence from
        /// state 1 even if a pan is in progress.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                iCameraMoveState = 1;
                iCameraMoveCounter = 0;
            }
        }


    }
}
