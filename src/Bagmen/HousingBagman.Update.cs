/*
 * Runs the per-frame logic of a housing object and its sub-houses. It first counts down a delayed
 * save, writes a pending PNG screenshot and ticks a warning timer. It then follows the player
 * numbered byOwner: the house loads on the first frame that player is found and resets once they
 * are gone. While the owner is present, it blends the room darkness colour from the visible
 * sub-houses, animates glimmer sparkles and updates every sub-house. It then branches on
 * enMenuLevel to place the selector hand, the selection rectangle rcSelection, the placement ghost
 * and the camera, using the cursor fields v2GridPosition and v2WallPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using SoG;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public partial class HousingBagman : Bagman, ICanHazInput
    {
        /// <summary>
        /// Steps run in a fixed order each frame: timers, screenshot, owner tracking, then the
        /// owner-present work. The early return when other players block decorating leaves out only
        /// the walking-mode alpha fades, collision handling and camera move for that frame, because
        /// darkness, glimmer and sub-house updates have already run.
        /// </summary>
        public override void Update()
        {
            // bySaveAndSendIn is a frame countdown, and zero means idle. SaveAndSendHouse fires
            // only on the frame the value drops from 1 to 0. For example, a value of 3 saves on
            // the third Update call after it was set.
            if (bySaveAndSendIn > 0)
            {
                bySaveAndSendIn--;
                if (bySaveAndSendIn == 0)
                {
                    SaveAndSendHouse();
                }
            }

            // The write needs both a non-negative slot index and bScreenshotWaiting. Afterwards
            // iSaveScreenShot is set to -1 whether or not the write worked, so a failed write is
            // not tried again. bScreenshotWaiting itself is left unchanged here.
            if (iSaveScreenShot >= 0 && bScreenshotWaiting)
            {
                // Any exception from opening the file or encoding the PNG is swallowed, so a
                // screenshot error never interrupts the frame.
                try
                {

                    // A texture kept from a house that was just loaded takes priority over the
                    // render target rt2dHouseScreenshot. Both paths write to the same file from
                    // GetScreenshotPath, and FileMode.Create overwrites any earlier image in that
                    // slot.
                    if (txScreenshotOfAHouseJustLoaded == null)
                    {
                        using (FileStream fsScreenShot = new FileStream(GetScreenshotPath(iSaveScreenShot), FileMode.Create))
                        {
                            // XNA's SaveAsPng takes the output width and height, so the image is
                            // stored at 85 by 63 pixels whatever the source size.
                            rt2dHouseScreenshot.SaveAsPng(fsScreenShot, 85, 63);
                            fsScreenShot.Close();
                        }
                    }
                    else
                    {
                        using (FileStream fsScreenShot = new FileStream(GetScreenshotPath(iSaveScreenShot), FileMode.Create))
                        {
                            txScreenshotOfAHouseJustLoaded.SaveAsPng(fsScreenShot, 85, 63);
                            fsScreenShot.Close();
                        }
                    }
                }
                catch
                {
                }

                iSaveScreenShot = -1;
            }

            // Counts down to zero at one step per frame and never goes below it.
            if (iOutOfStockWarning > 0) iOutOfStockWarning--;

            // Until an owner is attached, the player view for byOwner is looked up again every
            // frame. The house loads on the first frame that lookup returns a view, and bHasOwner
            // then stops further loads.
            if (!bHasOwner)
            {
                PlayerView pvOwnerTargetted = Program.game._Player_GetPlayerViewByNumber(byOwner, true);

                if (pvOwnerTargetted != null)
                {
                    LoadHouseOfPlayer(pvOwnerTargetted);
                    bHasOwner = true;
                }
            }
            else
            {
                PlayerView pvOwnerTargetted = Program.game._Player_GetPlayerViewByNumber(byOwner, true);

                // The owner has left. Ownership and the remote-GUI flag are cleared and the house
                // is reset, so the next frame returns to the waiting branch above. A local player
                // still standing inside recFullBounds is then sent into phasing with xPhaseField.
                if (pvOwnerTargetted == null)
                {
                    bHasOwner = false;
                    bRemoteOwnerInGUI = false;
                    ResetHouse();

                    if (recFullBounds.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                    {
                        Program.game._Level_CommencePhasing(CAS.LocalPlayer, xPhaseField);
                    }
                }
                else
                {
                    // A player with a non-zero iPhasing counts as outside even while their
                    // position lies within recFullBounds.
                    bool bInHouse = recFullBounds.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)) && CAS.LocalPlayer.xEntity.iPhasing == 0;
                    // iCounter only advances while the owner is present.
                    iCounter++;

                    // Only the owner standing in the house gets bInsideHouse set. Every other
                    // player, and the owner when outside, has it cleared each frame.
                    if (bInHouse && byOwner == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                    {
                        // The welcome dialogue appears once per player, and only in the
                        // EvergrindCity_Main zone. The personal flag is added before the dialogue
                        // starts, so later frames skip this block.
                        if (CAS.LocalPlayer.xJournalInfo.henPersonalFlags.Contains(FlagCodex.FlagID.HousingWelcomeMessage) == false &&
                            Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main)
                        {
                            CAS.LocalPlayer.xJournalInfo.henPersonalFlags.Add(FlagCodex.FlagID.HousingWelcomeMessage);
                            Program.game._Dialogue_EnterWorldDialogue("HouseWelcomeMessage", false, "");
                        }

                        CAS.LocalPlayer.xGUIStuff.bInsideHouse = true;
                    }
                    else
                    {
                        CAS.LocalPlayer.xGUIStuff.bInsideHouse = false;
                    }

                    // Darkness is blended only while the local player is inside. Each sub-house is
                    // weighted by how much of its darkness area is on screen.
                    if (bInHouse)
                    {
                        Color cColNoShadows = new Color(17, 19, 15);
                        Color cColFullShadows = new Color(2, 3, 4);

                        // Maps each sub-house to the on-screen pixel area of its darkness area,
                        // used as a weight below. Add throws if lxSubHouses holds the same House
                        // twice.
                        Dictionary<House, int> dixHousesToUsePercentages = new Dictionary<House, int>();

                        foreach (House xHouse in xParentHouse.lxSubHouses)
                        {
                            // Converts the world-space darkness rectangle to screen space by
                            // subtracting the camera's top-left. The screen is taken as 640 by 360
                            // pixels.
                            Rectangle recLocalBounds = new Rectangle(
                                xHouse.xLocalDarknessControls.recArea.X - (int)Program.game.xCamera.v2TopLeft.X,
                                xHouse.xLocalDarknessControls.recArea.Y - (int)Program.game.xCamera.v2TopLeft.Y,
                                xHouse.xLocalDarknessControls.recArea.Width,
                                xHouse.xLocalDarknessControls.recArea.Height);

                            // Skips sub-houses wholly off screen. For example, X = -200 with Width
                            // = 150 gives -200 < -150, so that house is left out of the weights. A
                            // house exactly touching the left edge (X = -Width) is kept and clips
                            // to zero width.
                            if (recLocalBounds.X < -recLocalBounds.Width ||
                                recLocalBounds.Y < -recLocalBounds.Height ||
                                recLocalBounds.X >= 640 ||
                                recLocalBounds.Y >= 360)
                            {
                                continue;
                            }

                            // Clips the left and top edges to the screen. For example, X = -50
                            // with Width = 200 becomes X = 0 with Width = 150.
                            if (recLocalBounds.X < 0)
                            {
                                recLocalBounds.Width += recLocalBounds.X;
                                recLocalBounds.X = 0;
                            }

                            if (recLocalBounds.Y < 0)
                            {
                                recLocalBounds.Height += recLocalBounds.Y;
                                recLocalBounds.Y = 0;
                            }

                            // Clips the right and bottom edges. For example, X = 600 with Width =
                            // 100 has Right = 700, so Width becomes 40.
                            if (recLocalBounds.Right > 640)
                            {
                                recLocalBounds.Width = 640 - recLocalBounds.X;
                            }

                            if (recLocalBounds.Bottom > 360)
                            {
                                recLocalBounds.Height = 360 - recLocalBounds.Y;
                            }

                            dixHousesToUsePercentages.Add(xHouse, recLocalBounds.Height * recLocalBounds.Width);
                        }

                        int il100Percentage = 0;
                        float flMixTowardsRoomColor = 0;

                        foreach (KeyValuePair<House, int> xKVP in dixHousesToUsePercentages)
                        {
                            // Effective weight is area + 0.55 * area * (1 - setting/100). A
                            // setting of 0 therefore counts 55% more than its area, and a setting
                            // of 100 counts exactly its area. The integer cast truncates the
                            // bonus.
                            int ilEffectivePercentage = xKVP.Value;

                            ilEffectivePercentage += (int)(0.55f * ilEffectivePercentage *
                                (1f - (xKVP.Key.iDarknessSetting / 100f)));

                            il100Percentage += ilEffectivePercentage;
                            // The mix is the weighted mean of setting/100. For example, two fully
                            // visible areas of 10000 with settings 0 and 100 give weights 15500
                            // and 10000, and mix = 10000 / 25500 ≈ 0.39.
                            flMixTowardsRoomColor += ilEffectivePercentage * (xKVP.Key.iDarknessSetting / 100f);
                        }

                        if (il100Percentage > 0)
                        {
                            flMixTowardsRoomColor /= il100Percentage;
                        }
                        else
                        {
                            // With no sub-house on screen there is no weight to divide by, so the
                            // mix falls back to 1, the no-shadow colour.
                            flMixTowardsRoomColor = 1f;
                        }

                        // A mix of 0 gives cColFullShadows (2,3,4) and a mix of 1 gives
                        // cColNoShadows (17,19,15). Higher darkness settings pull the colour
                        // toward the lighter one.
                        cDarknessColor = Color.Lerp(cColFullShadows, cColNoShadows, flMixTowardsRoomColor);
                        // The same colour is set as the global playfield background.
                        RenderMaster.colPlayfieldBackground = cDarknessColor;

                        // Every sub-house gets the blended colour, including those skipped as off
                        // screen.
                        foreach (House xHouse in xParentHouse.lxSubHouses)
                        {
                            xHouse.cDarknessCol = cDarknessColor;
                            xHouse.xLocalDarknessControls.cToDiscard = cDarknessColor;
                        }

                        // Deleted rooms pile up in lxHousesDeletedThisFrame until a frame where
                        // the local player is inside the house. ToArray hands the effect its own
                        // array, so clearing the list afterwards does not empty the effect's list,
                        // and each deletion flashes once.
                        if (lxHousesDeletedThisFrame.Count > 0)
                        {
                            HousingRoomFlashEffect her = new HousingRoomFlashEffect(Color.DarkRed, 30, cDarknessColor, lxHousesDeletedThisFrame.ToArray());
                            Program.game._EffectMaster_AddEffect(her);

                            lxHousesDeletedThisFrame.Clear();
                        }
                    }

                    // The glimmer Lerp runs every frame while the owner is present, whatever the
                    // menu level or whether anyone is inside.
                    xNowGlimmer.Lerp(xTargetGlimmer, .15f);

                    // iShowGlimmer drops every frame. Sparkles spawn only while it is still
                    // non-negative and the current glimmer's top-left is more than 2 pixels from
                    // the target's top-left. Since iCounter % 1 is zero for every integer, that
                    // term never blocks spawning.
                    iShowGlimmer--;
                    if (iShowGlimmer >= 0 &&
                        iCounter % 1 == 0 && Vector2.Distance(xNowGlimmer.v2TopLeft, xTargetGlimmer.v2TopLeft) > 2f)
                    {
                        // Each of the four corners gets a sparkle with a 1-in-2 chance, because
                        // Next(2) returns 0 or 1.
                        for (int iGx = 0; iGx < 4; iGx++)
                        {
                            if (CAS.RandomInVisual.Next(2) == 0) continue;

                            Vector2 v2;
                            if (iGx == 0)
                            {
                                v2 = xNowGlimmer.v2TopLeft;
                            }
                            else if (iGx == 1)
                            {
                                v2 = xNowGlimmer.v2TopRight;
                            }
                            else if (iGx == 2)
                            {
                                v2 = xNowGlimmer.v2BotLeft;
                            }
                            else
                            {
                                v2 = xNowGlimmer.v2BotRight;
                            }

                            // Glimmer corners are in screen space, as the targets are set from
                            // camera-relative rectangles further down. The camera's top-left is
                            // added back to get a world position, and the sparkle drifts upward at
                            // 0.25 per step.
                            SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2 + Program.game.xCamera.v2TopLeft,
                                SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter,
                                new Vector2(0f, -.25f), 30, 5, 1f, RenderMaster.SubRenderLayer.GUI));
                        }
                    }

                    // Every sub-house is updated every frame, in list order, before the menu-level
                    // branches below.
                    foreach (House xHouse in xParentHouse.lxSubHouses)
                    {
                        xHouse.Update();
                    }

                    // MenuLevel.None is free walking. Room tracking, opening the decoration GUI
                    // and the follow camera happen only in this state and only while the local
                    // player is inside.
                    if (enMenuLevel == MenuLevel.None)
                    {
                        if (bInHouse)
                        {
                            // Picks the room holding the player. Each sub-house's grid rectangle
                            // is grown by 10 pixels on every side, and the parent house gets 30
                            // more pixels at the bottom. The first match in list order wins. For
                            // example, offset (100,50) with 20-pixel cells and 5 by 4 cells gives
                            // (90,40,120,100), and for the parent the height is 130.
                            House xRoomInto = null;

                            foreach (House xHouse in xParentHouse.lxSubHouses)
                            {
                                Rectangle rec = new Rectangle((int)xHouse.v2HousingGridOffset.X - 10, 
                                    (int)xHouse.v2HousingGridOffset.Y - 10, (int)(xHouse.v2CellSize.X * xHouse.byHouseWidth) + 20, (int)(xHouse.v2CellSize.Y * xHouse.byHouseHeight) + 20);
                                if (xHouse == xParentHouse)
                                {
                                    rec.Height += 30;
                                }

                                if (rec.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                                {
                                    xRoomInto = xHouse;
                                    break;
                                }
                            }
                            
                            // ChangeActiveHouse is called every frame a room matches, even when it
                            // is already the active one.
                            if (xRoomInto != null)
                                ChangeActiveHouse(xRoomInto);

                            // Only the owner can open the decoration GUI with R1, and only the
                            // owner's alpha and GUI fades run here.
                            if (byOwner == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                            {
                                if (Program.game.xInput_Game.R1.bPressed)
                                {
                                    // If there is another player within the housing bounds, we need to kick them out first
                                    bool bOtherPpl = false;
                                    // Checks every other entry in dixPlayers. Any other player
                                    // inside recFullBounds stops the GUI from opening.
                                    foreach (PlayerView pvOtherPlayer in Program.game.dixPlayers.Values)
                                    {
                                        if (pvOtherPlayer == CAS.LocalPlayer) continue;

                                        if (recFullBounds.Contains(Utility.Vector2ToPoint(pvOtherPlayer.xEntity.xTransform.v2Pos)))
                                            bOtherPpl = true;
                                    }

                                    if (bOtherPpl)
                                    {
                                        // Shows a notice and attaches the "Query KickFromHouse"
                                        // script to the first line of the dialogue just opened.
                                        // This relies on the call before it leaving
                                        // xCurrentDialogue set with at least one line. The return
                                        // skips the rest of this frame, including the camera move.
                                        Program.game._Dialogue_EnterCustomDialogueLine(CAS.GetLibraryText("NoticesAndTips", "MultiplayerHouseDecorationNotice"), false);
                                        Program.game.xDialogueSystem.xCurrentDialogue.lxDialogueLines[0].lsOnScripts.Add("Query KickFromHouse");
                                        return;
                                    }
                                    else
                                    {
                                        EnterGUI();
                                    }
                                }

                                // Back in walking mode, the player fades in and the GUI fades out
                                // at 0.06 per frame, each clamped to 0..1. A full fade takes 17
                                // frames (0.06 * 17 = 1.02, clamped to 1).
                                if (CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha < 1f)
                                {
                                    CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha += 0.06f;
                                    if (CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha > 1f)
                                        CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha = 1f;
                                }

                                if (fGUIAlpha > 0f)
                                {
                                    fGUIAlpha -= 0.06f;
                                    if (fGUIAlpha < 0f)
                                        fGUIAlpha = 0f;
                                }
                            }

                            Camera cam = Program.game.xCamera;

                            // Static collisions for the local player's movement collider are
                            // resolved here while they are in the house.
                            Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(CAS.LocalPlayer.xEntity.xCollisionComponent.xMovementCollider);

                            // By default the camera target is the player's own position.
                            v2TargetViewport = CAS.LocalPlayer.xEntity.xTransform.v2Pos;

                            // Special case for when theres just one sub house. Center cam on house
                            if (xParentHouse.lxSubHouses.Count <= 1)
                            {
                                // With at most one sub-house, a house narrower than 450 pixels
                                // (640 - 190) is centred horizontally. A house shorter than 360
                                // pixels is centred vertically and shifted up by 30. For example,
                                // 10 cells of 32 pixels = 320 wide gives X = grid X + 160. The
                                // width test uses xActiveHouse.v2CellSize but the centring uses
                                // this object's v2CellSize.
                                if (xActiveHouse.byHouseWidth * xActiveHouse.v2CellSize.X < 640 - 190)
                                    v2TargetViewport.X = v2GridOffset.X +
                                        v2CellSize.X * xActiveHouse.byHouseWidth / 2;
                                if (xActiveHouse.byHouseHeight * v2CellSize.Y < 360 - 0)
                                    v2TargetViewport.Y = v2GridOffset.Y +
                                        v2CellSize.Y * xActiveHouse.byHouseHeight / 2 - 30;
                            }

                            // The camera chases the target at 3 pixels per frame within 50 pixels.
                            // Beyond that the speed is distance / 50 * 3, so 200 pixels away moves
                            // 12 per frame. It snaps to the target once closer than the step, so
                            // it never overshoots.
                            if (cam.v2ViewPort != v2TargetViewport)
                            {
                                float flMovementSpeed = 3f;
                                if (Vector2.Distance(cam.v2ViewPort, v2TargetViewport) > 50f)
                                {
                                    flMovementSpeed = Vector2.Distance(cam.v2ViewPort, v2TargetViewport) / 50f * 3f;
                                }

                                if (Vector2.Distance(cam.v2ViewPort, v2TargetViewport) < flMovementSpeed)
                                {
                                    cam.OverrideViewPort(v2TargetViewport, -1f);
                                }
                                else
                                {
                                    cam.OverrideViewPort(cam.v2ViewPort +
                                        Utility.Normalize(v2TargetViewport - cam.v2ViewPort) * flMovementSpeed, -1f);
                                }
                            }
                        }
                    }
                    else if (enMenuLevel == MenuLevel.HandToolSelector)
                    {
                        // Places the hand at the centre of the cursor cell. Wall cells are also
                        // pushed down by lbyWallPushDown, indexed by wall column / 2 because two
                        // wall columns share one floor column. For example, wall X = 5 uses index
                        // 2.
                        if (enSelectorMode != HousingItem.Category.WallDecoration)
                        {
                            xSelectorHand.xTransform.v2Pos = v2GridOffset + v2GridPosition * v2CellSize + v2CellSize / 2;
                        }
                        else
                        {
                            xSelectorHand.xTransform.v2Pos = xActiveHouse.v2WallStart + v2WallPosition * v2WallCellSize + v2WallCellSize / 2 +
                                new Vector2(0, xActiveHouse.lbyWallPushDown[(int)(v2WallPosition.X / 2)] * v2CellSize.Y);
                        }

                        // A selected doorway moves the hand to that door, replacing the cell
                        // position. Direction 1 puts it 12 pixels past the house's right edge, at
                        // byPosition rows minus 65. Direction 2 puts it on the bottom edge, one
                        // column past byPosition. Direction 3 puts it 12 pixels left of the grid.
                        // Direction 0 keeps the cell position.
                        if (xSelectedDoorway != null)
                        {
                            if (iDoorwaySelectedDirection == 1) // down
                            {
                                xSelectorHand.xTransform.v2Pos = v2GridOffset +
                                    new Vector2(v2CellSize.X * xActiveHouse.byHouseWidth + 12,
                                    v2CellSize.Y * xSelectedDoorway.byPosition - 65);
                            }
                            else if (iDoorwaySelectedDirection == 2) // right, aka up on screen
                            {
                                xSelectorHand.xTransform.v2Pos = v2GridOffset +
                                    new Vector2(v2CellSize.X * (xSelectedDoorway.byPosition + 1),
                                    v2CellSize.Y * xActiveHouse.byHouseHeight);
                            }
                            else if (iDoorwaySelectedDirection == 3)
                            {
                                xSelectorHand.xTransform.v2Pos = v2GridOffset +
                                    new Vector2(-12,
                                    v2CellSize.Y * xSelectedDoorway.byPosition - 65);
                            }

                            // The hand indicator switches only when its attachment disagrees with
                            // the selection. Being attached to xDarknessRC goes with a doorway of
                            // non-zero direction, and any other attachment goes with no doorway,
                            // so each setter runs once per change rather than every frame.
                            if (iDoorwaySelectedDirection != 0 &&
                                rcSelectorIsAttachedTo != xActiveHouse.xDarknessRC)
                            {
                                SetHandIndicator_Door();
                            }
                        }
                        else
                        {
                            if (rcSelectorIsAttachedTo == xActiveHouse.xDarknessRC)
                            {
                                SetHandIndicator_Floor();
                            }
                        }

                        // Fades items by selector mode, and the hovered items are raised back to 1
                        // further down. In Furniture mode, furniture is .5, carpets .75 and the
                        // rest 1. In Carpet mode, carpets are .5 and everything else .2. In wall
                        // mode, furniture is .5, wall decorations .6 and the rest 1.
                        foreach (HousingItem xHI in xActiveHouse.dixLoadedHousingItems.Values)
                        {
                            if (enSelectorMode == HousingItem.Category.Furniture)
                            {
                                if (xHI.enItemCategory == HousingItem.Category.Furniture)
                                    xHI.xRenderComponent.fAlpha = .5f;
                                else if (xHI.enItemCategory == HousingItem.Category.Carpet)
                                    xHI.xRenderComponent.fAlpha = 0.75f;
                                else
                                    xHI.xRenderComponent.fAlpha = 1f;
                            }
                            else if (enSelectorMode == HousingItem.Category.Carpet)
                            {
                                if (xHI.enItemCategory != HousingItem.Category.Carpet)
                                    xHI.xRenderComponent.fAlpha = .2f;
                                else
                                    xHI.xRenderComponent.fAlpha = .5f;
                            }
                            else
                            {
                                if (xHI.enItemCategory == HousingItem.Category.Furniture)
                                    xHI.xRenderComponent.fAlpha = .5f;
                                else if (xHI.enItemCategory == HousingItem.Category.WallDecoration)
                                    xHI.xRenderComponent.fAlpha = .6f;
                                else
                                    xHI.xRenderComponent.fAlpha = 1f;
                            }
                        }

                        // Cleared every frame, and set again only when some item under the cursor
                        // is highlighted below.
                        bSelectorHoverOverItem = false;

                        // The doorway selection box sits on the same edge as the hand position
                        // above. Only direction 2 checks for a connected doorway. Without one, the
                        // box is marked not allowed and grown by 1 pixel on each side and to 19
                        // pixels tall.
                        if (enSelectorMode == HousingItem.Category.Furniture && xSelectedDoorway != null)
                        {
                            if (iDoorwaySelectedDirection == 1) // down
                            {
                                rcSelection.v2TopLeftPosition = v2GridOffset + new Vector2(v2CellSize.X * xActiveHouse.byHouseWidth,
                                    v2CellSize.Y * xSelectedDoorway.byPosition - 65);
                                rcSelection.v2Size = new Vector2(25, 98);
                            }
                            else if (iDoorwaySelectedDirection == 2) // right, aka up on screen
                            {
                                rcSelection.v2TopLeftPosition = v2GridOffset + new Vector2(xSelectedDoorway.byPosition * v2CellSize.X - 1,
                                    v2CellSize.Y * xActiveHouse.byHouseHeight);
                                rcSelection.v2Size = new Vector2(42, 8);
                                if (xSelectedDoorway.xConnectedDoorway == null)
                                {
                                    rcSelection.bAllowedPosition = false;
                                    rcSelection.v2TopLeftPosition.X -= 1;
                                    rcSelection.v2Size.X += 2;
                                    rcSelection.v2Size.Y = 19;
                                }
                                else
                                {
                                    rcSelection.bAllowedPosition = true;
                                }
                            }
                            else if (iDoorwaySelectedDirection == 3)
                            {
                                rcSelection.v2TopLeftPosition = v2GridOffset + new Vector2(-25, v2CellSize.Y * xSelectedDoorway.byPosition - 65);
                                rcSelection.v2Size = new Vector2(25, 98);
                            }
                        }
                        else if (enSelectorMode == HousingItem.Category.Furniture && xSelectedDoorway == null)
                        {
                            // Builds the full selection under the cursor by flood fill. Starting
                            // from the first item in the stack, the footprint cells (pOwnerCell
                            // plus width and height) are queued. Each queued cell's stack then
                            // adds the footprints of its items. A cell is never queued twice
                            // because queued and checked cells are both tested, so the loop ends
                            // once no new cells appear.
                            List<HousingItem> lxFurnitureOnPos = xActiveHouse.GetFurnitureStack(Utility.Vector2ToPoint(v2GridPosition));

                            List<HousingItem> lxRelatedHousings = new List<HousingItem>();

                            if (lxFurnitureOnPos.Count > 0)
                            {
                                HousingItem xFirstItem = lxFurnitureOnPos[0];

                                List<Point> lpnConnectedCells = new List<Point>();
                                List<Point> lpnCheckedCells = new List<Point>();

                                // Seeds the queue with the first item's footprint. For example, a
                                // 2 by 2 item owned at (4,1) queues (4,1), (5,1), (4,2) and (5,2).
                                for (int iOffsetX = 0; iOffsetX < xFirstItem.iItemWidth; iOffsetX++)
                                {
                                    for (int iOffsetY = 0; iOffsetY < xFirstItem.iItemHeight; iOffsetY++)
                                    {
                                        Point pnCell = new Point(xFirstItem.pOwnerCell.X + iOffsetX, xFirstItem.pOwnerCell.Y + iOffsetY);

                                        if (!lpnConnectedCells.Contains(pnCell))
                                            lpnConnectedCells.Add(pnCell);
                                    }
                                }

                                while (lpnConnectedCells.Count > 0)
                                {
                                    List<HousingItem> lxItems = xActiveHouse.GetFurnitureStack(lpnConnectedCells[0]);

                                    // Add all cells of the new items to count
                                    for (int iItem = 0; iItem < lxItems.Count; iItem++)
                                    {
                                        HousingItem xItem = lxItems[iItem];
                                        for (int iOffsetX = 0; iOffsetX < xItem.iItemWidth; iOffsetX++)
                                        {
                                            for (int iOffsetY = 0; iOffsetY < xItem.iItemHeight; iOffsetY++)
                                            {
                                                Point pnCell = new Point(xItem.pOwnerCell.X + iOffsetX, xItem.pOwnerCell.Y + iOffsetY);
                                                if (!lpnConnectedCells.Contains(pnCell) && !lpnCheckedCells.Contains(pnCell))
                                                    lpnConnectedCells.Add(pnCell);
                                            }
                                        }
                                    }

                                    // The front cell moves from the queue to the checked list. The
                                    // second loop then uses the checked list as its input and
                                    // empties it.
                                    lpnCheckedCells.Add(lpnConnectedCells[0]);
                                    lpnConnectedCells.RemoveAt(0);
                                }


                                // Now resume as normal with the list
                                while (lpnCheckedCells.Count > 0)
                                {
                                    List<HousingItem> lxItems = xActiveHouse.GetFurnitureStack(lpnCheckedCells[0]);

                                    for (int iItem = 0; iItem < lxItems.Count; iItem++)
                                    {
                                        if (!lxRelatedHousings.Contains(lxItems[iItem]))
                                            lxRelatedHousings.Add(lxItems[iItem]);
                                    }

                                    lpnCheckedCells.RemoveAt(0);
                                }
                            }
                            else
                            {
                                // An empty cell gives a one-cell selection box and a 1 by 1
                                // preview rectangle.
                                rcSelection.v2TopLeftPosition = v2GridOffset + v2CellSize * v2GridPosition;
                                rcSelection.v2Size = v2CellSize;
                                recPreviewSelection = new Rectangle((int)v2GridPosition.X, (int)v2GridPosition.Y, 1, 1);
                            }

                            // Bounding box of the related items, in cells. The starting minimum of
                            // 1000 assumes grid coordinates below that. For example, items at
                            // (2,3) 2 by 1 and (3,3) 1 by 2 give a low of (2,3), a high of (4,5)
                            // and a 2 by 2 box.
                            Vector2 v2LowestSpot = new Vector2(1000, 1000);
                            Vector2 v2HighestSpot = new Vector2(0, 0);

                            for (int iItem = 0; iItem < lxRelatedHousings.Count; iItem++)
                            {
                                if (v2LowestSpot.X > lxRelatedHousings[iItem].pOwnerCell.X)
                                    v2LowestSpot.X = lxRelatedHousings[iItem].pOwnerCell.X;
                                if (v2LowestSpot.Y > lxRelatedHousings[iItem].pOwnerCell.Y)
                                    v2LowestSpot.Y = lxRelatedHousings[iItem].pOwnerCell.Y;
                                if (v2HighestSpot.X < lxRelatedHousings[iItem].pOwnerCell.X + lxRelatedHousings[iItem].iItemWidth)
                                    v2HighestSpot.X = lxRelatedHousings[iItem].pOwnerCell.X + lxRelatedHousings[iItem].iItemWidth;
                                if (v2HighestSpot.Y < lxRelatedHousings[iItem].pOwnerCell.Y + lxRelatedHousings[iItem].iItemHeight)
                                    v2HighestSpot.Y = lxRelatedHousings[iItem].pOwnerCell.Y + lxRelatedHousings[iItem].iItemHeight;

                                lxRelatedHousings[iItem].xRenderComponent.fAlpha = 1f;
                                bSelectorHoverOverItem = true;
                            }

                            xSelectorHand.xRenderComponent.AsAnimated().SwitchAnimation(0);

                            // Only when furniture was found does the box from the items replace
                            // the selection and preview. With an empty cell the one-cell values
                            // set above remain.
                            if (lxFurnitureOnPos.Count > 0)
                            {
                                rcSelection.v2TopLeftPosition = v2GridOffset + v2CellSize * v2LowestSpot;
                                rcSelection.v2Size = v2CellSize * (v2HighestSpot - v2LowestSpot);

                                recPreviewSelection = new Rectangle((int)v2LowestSpot.X, (int)v2LowestSpot.Y,
                                    (int)(v2HighestSpot - v2LowestSpot).X, (int)(v2HighestSpot - v2LowestSpot).Y);
                            }

                            // lxCompleteSelection holds this same list object, not a copy.
                            lxCompleteSelection = lxRelatedHousings;

                            // For a single item that is not a surface, a cursor below its owner
                            // row is pulled up to that row. For example, an item owned at Y = 3
                            // with height 2 and the cursor at Y = 4 gives a cursor Y of 3.
                            if (lxCompleteSelection.Count == 1 && lxCompleteSelection[0].bIsSurface == false)
                            {
                                if (v2GridPosition.Y > lxCompleteSelection[0].pOwnerCell.Y)
                                {
                                    v2GridPosition.Y = lxCompleteSelection[0].pOwnerCell.Y;
                                }
                            }
                        }
                        else if (enSelectorMode == HousingItem.Category.WallDecoration)
                        {
                            // Each wall cell's liFurniture holds UInt16 keys into
                            // dixLoadedHousingItems, and the first key is treated as the hovered
                            // decoration. Wall mode uses animation 1 and a virtual height of 1000,
                            // the same height used in Furniture mode when a doorway is selected.
                            List<UInt16> liFurniture = xActiveHouse.axWallDecorations[(int)v2WallPosition.X, (int)v2WallPosition.Y].liFurniture;
                            xSelectorHand.xRenderComponent.AsAnimated().SwitchAnimation(1);
                            xSelectorHand.xRenderComponent.fVirtualHeight = 1000f;

                            if (liFurniture.Count > 0)
                            {
                                HousingItem xCurrentSelection = xActiveHouse.dixLoadedHousingItems[liFurniture[0]];

                                xCurrentSelection.xRenderComponent.fAlpha = 1f;
                                bSelectorHoverOverItem = true;

                                // The box covers the decoration's footprint in wall cells from its
                                // owner cell. It is pushed down by the wall push of the owner's
                                // floor column, owner X / 2.
                                rcSelection.v2TopLeftPosition = xActiveHouse.v2WallStart + v2WallCellSize * Utility.PointToVector2(xCurrentSelection.pOwnerCell) +
                                    new Vector2(0f, xActiveHouse.lbyWallPushDown[xCurrentSelection.pOwnerCell.X / 2] * v2CellSize.Y);
                                rcSelection.v2Size = v2WallCellSize * new Vector2(xCurrentSelection.iItemWidth, xCurrentSelection.iItemHeight);
                            }
                            else
                            {
                                // On an empty wall cell the doorway selection is rebuilt from
                                // scratch. Only rows below 1 are skipped. A doorway in
                                // lxDoorPlacementsUp matches when the floor column (wall X / 2)
                                // falls in IsWithinRange of byPosition and byPosition + 1. There
                                // is no break, so the last match in the list wins and the
                                // direction resets to 0.
                                int iSelectedDoorAbovePos = -1;
                                xSelectedDoorway = null;

                                if (v2WallPosition.Y > 1f)
                                {
                                    foreach (House.DoorWay xDoorway in xActiveHouse.lxDoorPlacementsUp)
                                    {
                                        if (Utility.IsWithinRange((int)(v2WallPosition.X / 2), xDoorway.byPosition, xDoorway.byPosition + 1))
                                        {
                                            iSelectedDoorAbovePos = xDoorway.byPosition;
                                            xSelectedDoorway = xDoorway;
                                            iDoorwaySelectedDirection = 0;
                                        }
                                    }
                                }

                                if (iSelectedDoorAbovePos >= 0)
                                {
                                    // Over a doorway, the box starts byPosition floor cells across
                                    // and two wall cells down. It measures 4 by 4 wall cells plus
                                    // 5 pixels of height.
                                    rcSelection.v2TopLeftPosition = xActiveHouse.v2WallStart + new Vector2(v2CellSize.X * iSelectedDoorAbovePos,
                                        v2WallCellSize.Y * 2);
                                    rcSelection.v2Size = v2WallCellSize * new Vector2(4, 4) + new Vector2(0, 5);
                                }
                                else
                                {
                                    rcSelection.v2TopLeftPosition = xActiveHouse.v2WallStart + v2WallCellSize * v2WallPosition +
                                        new Vector2(0f, xActiveHouse.lbyWallPushDown[(int)(v2WallPosition.X / 2)] * v2CellSize.Y);
                                    rcSelection.v2Size = v2WallCellSize;
                                }
                            }
                        }
                        else if (enSelectorMode == HousingItem.Category.Carpet)
                        {
                            // Carpet mode reads axCarpetGrid at the cursor cell. The first carpet
                            // there sets a box the size of its footprint. Otherwise the box is the
                            // single cursor cell.
                            Point pnCell = Utility.Vector2ToPoint(v2GridPosition);
                            List<UInt16> liFurniture = xActiveHouse.axCarpetGrid[pnCell.X, pnCell.Y].liFurniture;

                            if (liFurniture.Count > 0)
                            {
                                HousingItem xEffectiveSelection = xActiveHouse.dixLoadedHousingItems[liFurniture[0]];

                                xEffectiveSelection.xRenderComponent.fAlpha = 1f;

                                rcSelection.v2TopLeftPosition = v2GridOffset + v2CellSize * Utility.PointToVector2(xEffectiveSelection.pOwnerCell);
                                rcSelection.v2Size = v2CellSize * new Vector2(xEffectiveSelection.iItemWidth, xEffectiveSelection.iItemHeight);
                            }
                            else
                            {
                                rcSelection.v2TopLeftPosition = v2GridOffset + v2CellSize * v2GridPosition;
                                rcSelection.v2Size = v2CellSize;
                            }
                        }

                        // Furniture mode lifts the hand by GetHeight at the cursor cell, since a
                        // negative Y offset draws higher. The virtual height starts at 0, or 1000
                        // with a doorway selected, and rises to the largest virtual height in the
                        // cursor's stack.
                        if (enSelectorMode == HousingItem.Category.Furniture)
                        {
                            List<HousingItem> lCompleteSelection = xActiveHouse.GetFurnitureStack(Utility.Vector2ToPoint(v2GridPosition));
                            xSelectorHand.xRenderComponent.v2OffsetRenderPos.Y = -xActiveHouse.GetHeight(Utility.Vector2ToPoint(v2GridPosition));
                            xSelectorHand.xRenderComponent.fVirtualHeight = 0f;

                            if (xSelectedDoorway != null)
                            {
                                xSelectorHand.xRenderComponent.fVirtualHeight = 1000f;
                            }

                            for (int i = 0; i < lCompleteSelection.Count; i++)
                            {
                                if (xSelectorHand.xRenderComponent.fVirtualHeight < lCompleteSelection[i].xRenderComponent.fVirtualHeight)
                                {
                                    xSelectorHand.xRenderComponent.fVirtualHeight = lCompleteSelection[i].xRenderComponent.fVirtualHeight;
                                }
                            }

                            if (lCompleteSelection.Count > 0)
                            {
                                // The last item in the stack is taken as the highest. If it is not
                                // a surface, the hand's offset is set so the drawn Y equals the
                                // top of that item's bounds. For example, hand Y 200, offset -10
                                // and top 150 give iBottom = 40 and a new offset of -50, so it
                                // draws at 150.
                                HousingItem xHighest = lCompleteSelection[lCompleteSelection.Count - 1];

                                if (xHighest.bIsSurface == false)
                                {
                                    float fBottom = xHighest.xRenderComponent.GetBounds().Top;

                                    int iBottom = (int)(xSelectorHand.xTransform.v2Pos.Y + xSelectorHand.xRenderComponent.v2OffsetRenderPos.Y - fBottom);
                                    xSelectorHand.xRenderComponent.v2OffsetRenderPos.Y -= iBottom;
                                }
                            }
                        }
                        else
                        {
                            // Wall and carpet modes draw the hand with no vertical lift.
                            xSelectorHand.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        }
                    }
                    else if (enMenuLevel == MenuLevel.SelectStackPart)
                    {
                        // In stack-part selection every piece of furniture is .5, since both
                        // branches set the same value. Carpets are .75, anything else is 1, and
                        // the chosen part is raised to 1 below.
                        foreach (HousingItem xHI in xActiveHouse.dixLoadedHousingItems.Values)
                        {
                            if (xHI.enItemCategory == HousingItem.Category.Furniture)
                            {
                                if (lxBaseSelectionStack.Contains(xHI) == true)
                                    xHI.xRenderComponent.fAlpha = .5f;
                                else
                                    xHI.xRenderComponent.fAlpha = .5f;
                            }
                            else if (xHI.enItemCategory == HousingItem.Category.Carpet)
                                xHI.xRenderComponent.fAlpha = 0.75f;
                            else
                                xHI.xRenderComponent.fAlpha = 1f;
                        }

                        List<HousingItem> lxSelectedStack = new List<HousingItem>();

                        // Takes the top iBaseStackVerticalPosition + 1 items of the base stack.
                        // For example, a count of 4 with position 1 starts at index 2 and takes
                        // items 2 and 3. A position at or above the count would start at a
                        // negative index.
                        for (int j = lxBaseSelectionStack.Count - 1 - iBaseStackVerticalPosition; j < lxBaseSelectionStack.Count; j++)
                        {
                            lxSelectedStack.Add(lxBaseSelectionStack[j]);
                        }

                        // Everything GetConnectedItems returns for the chosen part is shown at
                        // full alpha and counts as hovering.
                        List<HousingItem> lxConnectedItems = GetConnectedItems(lxSelectedStack);

                        for (int i = 0; i < lxConnectedItems.Count; i++)
                        {
                            lxConnectedItems[i].xRenderComponent.fAlpha = 1f;
                            bSelectorHoverOverItem = true;
                        }
                    }
                    else if (enMenuLevel == MenuLevel.FurnitureMovement)
                    {
                        // Re-sorting runs once per request, because the flag is cleared straight
                        // away. The box then starts at the cursor cell, raised by the selected
                        // item's render offset. Its size is reset only when the moving stack holds
                        // a single item, so larger stacks keep their earlier size.
                        if (bUpdateStackSorting)
                        {
                            ReSortEverything(xActiveHouse);

                            bUpdateStackSorting = false;
                            rcSelection.v2TopLeftPosition = v2CellSize * v2GridPosition + v2GridOffset;
                            rcSelection.v2TopLeftPosition.Y += xSelectedItem.xRenderComponent.v2OffsetRenderPos.Y;
                            if (lxCurrentMovementStack.Count == 1)
                            {
                                rcSelection.v2Size = new Vector2(xSelectedItem.iItemWidth, xSelectedItem.iItemHeight) * v2CellSize;
                            }
                        }
                    }
                    else if (enMenuLevel == MenuLevel.WallDecorationMovement)
                    {
                        // The moving decoration follows the wall cursor with the column's
                        // push-down added. Update runs after the move so the item acts on the new
                        // position this frame, and the box follows the same cell.
                        if (xSelectedItem != null)
                        {
                            xSelectedItem.xEntity.xTransform.v2Pos = xActiveHouse.v2WallStart + v2WallPosition * v2WallCellSize +
                                new Vector2(0f, xActiveHouse.lbyWallPushDown[(int)(v2WallPosition.X / 2)] * v2CellSize.Y);
                            xSelectedItem.Update();

                            rcSelection.v2TopLeftPosition = xActiveHouse.v2WallStart + v2WallCellSize * v2WallPosition +
                                new Vector2(0, xActiveHouse.lbyWallPushDown[(int)v2WallPosition.X / 2] * xActiveHouse.v2CellSize.Y);
                        }
                    }
                    else if (enMenuLevel == MenuLevel.CarpetMovement)
                    {
                        // A moving carpet snaps to the top-left of the cursor cell, with no
                        // half-cell offsets.
                        if (xSelectedItem != null)
                        {
                            xSelectedItem.xEntity.xTransform.v2Pos = v2GridOffset + v2GridPosition * v2CellSize;
                            xSelectedItem.Update();
                        }
                    }
                    else
                    {
                        // Every other menu level fades the player out and the GUI in at 0.06 per
                        // frame, the reverse of walking mode.
                        if (CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha > 0f)
                        {
                            CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha -= 0.06f;
                            if (CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha < 0f)
                                CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha = 0f;
                        }

                        if (fGUIAlpha < 1f)
                        {
                            fGUIAlpha += 0.06f;
                            if (fGUIAlpha > 1f)
                                fGUIAlpha = 1f;
                        }

                        // The ghost starts at the cursor cell. Half a cell is added when
                        // bPlacementOffset is set, and half a cell more on each axis flagged
                        // SubPositionX or SubPositionY. The category blocks below may override
                        // this.
                        if (xPlacementGhost != null)
                        {
                            xPlacementGhost.xEntity.xTransform.v2Pos = v2GridOffset + (xPlacementGhost.bPlacementOffset == true ? v2CellSize / 2 : Vector2.Zero) +
                                v2GridPosition * v2CellSize;

                            if (xPlacementGhost.enSpecialAttributes.HasFlag(HousingItem.SpecialAttributes.SubPositionX))
                            {
                                xPlacementGhost.xEntity.xTransform.v2Pos.X += v2CellSize.X / 2;
                            }
                            if (xPlacementGhost.enSpecialAttributes.HasFlag(HousingItem.SpecialAttributes.SubPositionY))
                            {
                                xPlacementGhost.xEntity.xTransform.v2Pos.Y += v2CellSize.Y / 2;
                            }

                            // For furniture the glimmer target is the ghost's footprint in screen
                            // space, from the cell top-left minus the camera's top-left. This
                            // matches how the sparkles convert back to world space.
                            if (xPlacementGhost.enItemCategory == HousingItem.Category.Furniture)
                            {
                                Vector2 v2PlacementGhost = v2GridOffset + v2GridPosition * v2CellSize;
                                v2PlacementGhost -= Program.game.xCamera.v2TopLeft;

                                xTargetGlimmer.SetSquareTarget(new Rectangle((int)v2PlacementGhost.X, (int)v2PlacementGhost.Y,
                                    (int)(xPlacementGhost.iItemWidth * v2CellSize.X), (int)(xPlacementGhost.iItemHeight * v2CellSize.Y)));

                            }
                            // Carpets overwrite the position with the bare cell top-left, dropping
                            // any half-cell offsets. The ghost is tinted LightPink when
                            // CanAddCarpet rejects this cell and footprint, and white otherwise.
                            if (xPlacementGhost.enItemCategory == HousingItem.Category.Carpet)
                            {
                                xPlacementGhost.xEntity.xTransform.v2Pos = v2GridOffset + v2GridPosition * v2CellSize;

                                Vector2 v2PlacementGhost = v2GridOffset + v2GridPosition * v2CellSize;
                                v2PlacementGhost -= Program.game.xCamera.v2TopLeft;

                                xTargetGlimmer.SetSquareTarget(new Rectangle((int)v2PlacementGhost.X, (int)v2PlacementGhost.Y,
                                    (int)(xPlacementGhost.iItemWidth * v2CellSize.X), (int)(xPlacementGhost.iItemHeight * v2CellSize.Y)));

                                if (xActiveHouse.CanAddCarpet(Utility.Vector2ToPoint(v2GridPosition), xPlacementGhost.iItemWidth, xPlacementGhost.iItemHeight) == true)
                                {
                                    xPlacementGhost.xRenderComponent.cColor = Color.White;
                                }
                                else
                                {
                                    xPlacementGhost.xRenderComponent.cColor = Color.LightPink;
                                }
                            }
                            else if (xPlacementGhost.enItemCategory == HousingItem.Category.WallDecoration)
                            {
                                // Wall decorations take their position from the wall grid, with
                                // push-down and the SubPosition flags applied in wall-cell units.
                                // Their glimmer leaves out the push-down, and the selection box
                                // follows the ghost's drawn position.
                                xPlacementGhost.xEntity.xTransform.v2Pos = xActiveHouse.v2WallStart + v2WallPosition * v2WallCellSize +
                                    new Vector2(0f, xActiveHouse.lbyWallPushDown[(int)(v2WallPosition.X / 2)] * v2CellSize.Y);

                                if (xPlacementGhost.enSpecialAttributes.HasFlag(HousingItem.SpecialAttributes.SubPositionX))
                                {
                                    xPlacementGhost.xEntity.xTransform.v2Pos.X += v2WallCellSize.X / 2;
                                }
                                if (xPlacementGhost.enSpecialAttributes.HasFlag(HousingItem.SpecialAttributes.SubPositionY))
                                {
                                    xPlacementGhost.xEntity.xTransform.v2Pos.Y += v2WallCellSize.Y / 2;
                                }

                                Vector2 v2PlacementGhost = xActiveHouse.v2WallStart + v2WallPosition * v2WallCellSize;
                                v2PlacementGhost -= Program.game.xCamera.v2TopLeft;

                                xTargetGlimmer.SetSquareTarget(new Rectangle((int)v2PlacementGhost.X, (int)v2PlacementGhost.Y,
                                    (int)(xPlacementGhost.iItemWidth * v2WallCellSize.X), (int)(xPlacementGhost.iItemHeight * v2WallCellSize.Y)));

                                rcSelection.v2Size = new Vector2(xPlacementGhost.iItemWidth, xPlacementGhost.iItemHeight) * v2WallCellSize;
                                rcSelection.v2TopLeftPosition = xPlacementGhost.xRenderComponent.xTransform.v2Pos +
                                        xPlacementGhost.xRenderComponent.v2OffsetRenderPos;
                            }
                            else if (xPlacementGhost.enItemCategory == HousingItem.Category.Furniture)
                            {
                                // Stacks the ghost on whatever is under its footprint. For each
                                // footprint cell, the topmost furniture gives a base height (its
                                // lift plus fHeight), a draw order from the stack count and its
                                // virtual height, and a depth value. The highest base sets the
                                // ghost's lift.
                                float flHeightNotPlacingIn = 0f;
                                int iHighestItem = 0;
                                HousingItem xHeightInto = null;
                                float flHeightIntoBottom = -1f;

                                for (int iOffsetX = 0; iOffsetX < xPlacementGhost.iItemWidth; iOffsetX++)
                                {
                                    for (int iOffsetY = 0; iOffsetY < xPlacementGhost.iItemHeight; iOffsetY++)
                                    {
                                        HousingItem xStackedItem = xActiveHouse.GetTopMostFurniture(new Point((int)v2GridPosition.X + iOffsetX,
                                            (int)v2GridPosition.Y + iOffsetY));

                                        if (xStackedItem == null) continue;

                                        if (-xStackedItem.xRenderComponent.v2OffsetRenderPos.Y + xStackedItem.fHeight > flHeightNotPlacingIn)
                                        {
                                            flHeightNotPlacingIn = -xStackedItem.xRenderComponent.v2OffsetRenderPos.Y + xStackedItem.fHeight;
                                        }

                                        // Order candidate is the stack size at the item's owner
                                        // cell plus one. For example, a stack of 2 raises
                                        // iHighestItem to at least 3.
                                        int iOverMostPositionBy = xActiveHouse.GetFurnitureStack(xStackedItem.pOwnerCell).Count;

                                        if (iHighestItem < iOverMostPositionBy + 1)
                                        {
                                            iHighestItem = iOverMostPositionBy + 1;
                                        }

                                        // An item whose virtual height exceeds iHighestItem + 1
                                        // raises the order to its truncated virtual height plus
                                        // one. For example, 5.2 against 3 gives 6.
                                        float fVH = xStackedItem.xRenderComponent.fVirtualHeight;
                                        if (fVH > iHighestItem + 1)
                                        {
                                            iHighestItem = (int)fVH + 1;
                                        }

                                        // Keeps the item whose vertical distance below the ghost
                                        // plus its virtual height is largest. For example, an item
                                        // at Y 200 with the ghost at Y 190 and virtual height 3
                                        // scores 13.
                                        if (xHeightInto == null)
                                        {
                                            xHeightInto = xStackedItem;
                                            flHeightIntoBottom = xStackedItem.xRenderComponent.xTransform.v2Pos.Y - xPlacementGhost.xRenderComponent.xTransform.v2Pos.Y;
                                            flHeightIntoBottom += xStackedItem.xRenderComponent.fVirtualHeight;
                                        }
                                        else
                                        {
                                            float flBottom = xStackedItem.xRenderComponent.xTransform.v2Pos.Y - xPlacementGhost.xRenderComponent.xTransform.v2Pos.Y;
                                            flBottom += xStackedItem.xRenderComponent.fVirtualHeight;

                                            if (flBottom > flHeightIntoBottom)
                                            {
                                                flHeightIntoBottom = flBottom;
                                                xHeightInto = xStackedItem;
                                            }
                                        }
                                    }
                                }

                                // For example, an item lifted 10 with fHeight 20 gives a ghost
                                // offset of -30. The ghost takes the stack order unless the depth
                                // score is at least as large, in which case it sits half a unit
                                // above that score (13 gives 13.5).
                                xPlacementGhost.xRenderComponent.v2OffsetRenderPos.Y = -flHeightNotPlacingIn;
                                xPlacementGhost.xRenderComponent.fVirtualHeight = iHighestItem;
                                if (iHighestItem <= flHeightIntoBottom)
                                    xPlacementGhost.xRenderComponent.fVirtualHeight = flHeightIntoBottom + .5f;
                                // fOffsetVirtualHeight is added only when no item under the
                                // footprint raised the base height, including when nothing is
                                // under it at all.
                                if (flHeightNotPlacingIn == 0f)
                                    xPlacementGhost.xRenderComponent.fVirtualHeight += xPlacementGhost.fOffsetVirtualHeight;

                                rcSelection.v2Size = new Vector2(xPlacementGhost.iItemWidth, xPlacementGhost.iItemHeight) * v2CellSize;
                                rcSelection.v2TopLeftPosition = v2GridOffset + v2GridPosition * v2CellSize;
                                rcSelection.v2TopLeftPosition.Y += xPlacementGhost.xRenderComponent.v2OffsetRenderPos.Y;
                            }

                            // Update runs once, after all positioning for this frame.
                            xPlacementGhost.Update();
                        }
                    }

                    // In any menu the camera aims at the cursor cell by default. The rules below
                    // override this in order, so a later override wins.
                    if (enMenuLevel != MenuLevel.None)
                    {
                        Camera cam = Program.game.xCamera;

                        v2TargetViewport = v2GridOffset + v2GridPosition * xActiveHouse.v2CellSize;

                        bool bDoOverrides = true;

                        // && binds tighter than ||, so this reads as "a wall-decoration ghost" or
                        // either wall menu or the wall selector. The target then comes from the
                        // wall grid, with Y at the grid top plus the column's push-down rows.
                        if (xPlacementGhost != null && xPlacementGhost.enItemCategory == HousingItem.Category.WallDecoration || enMenuLevel == MenuLevel.WallDecorationMovement ||
                            enMenuLevel == MenuLevel.WallDecorationPlacement || (enMenuLevel == MenuLevel.HandToolSelector && enSelectorMode == HousingItem.Category.WallDecoration))
                        {
                            v2TargetViewport = xActiveHouse.v2WallStart + v2WallPosition * xActiveHouse.v2WallCellSize;
                            int iOffset = xActiveHouse.lbyWallPushDown[(int)v2WallPosition.X / 2];

                            v2TargetViewport.Y = xActiveHouse.v2HousingGridOffset.Y + iOffset * v2CellSize.Y;
                        }

                        // Reshaping centres X on origin + span / 2, with integer division, so a
                        // span of 5 adds 2 cells. The span may be negative, hence the Min and Max.
                        // The selected column range must lie within the push lists.
                        if (enMenuLevel == MenuLevel.ReshapeRoom_SelectWall || enMenuLevel == MenuLevel.ReshapeRoom_SelectSpan || enMenuLevel == MenuLevel.ReshapeRoom_Reshaping)
                        {
                            v2TargetViewport.X = v2GridOffset.X + (v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan / 2) * v2CellSize.X;

                            // An origin row of 0 or less means the top wall. The camera aims at
                            // the column in the span with the largest push-down, where the first
                            // strict maximum wins and the origin is kept when all are zero. It
                            // sits 70 pixels above that wall.
                            if (v2ReshapeRoomSelectionOrigin.Y <= 0f)
                            {
                                int iXWithHighestPush = (int)v2ReshapeRoomSelectionOrigin.X;
                                int iStart = Math.Min((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);
                                int iEnd = Math.Max((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);

                                if (iReshapeRoomSelectionSpan != 0)
                                {
                                    int byHighestPush = 0;
                                    for (int ix = iStart; ix <= iEnd; ix++)
                                    {
                                        if (xActiveHouse.lbyWallPushDown[ix] > byHighestPush)
                                        {
                                            iXWithHighestPush = ix;
                                            byHighestPush = xActiveHouse.lbyWallPushDown[ix];
                                        }
                                    }
                                }

                                int iOffset = xActiveHouse.lbyWallPushDown[iXWithHighestPush];
                                v2TargetViewport.Y = xActiveHouse.v2HousingGridOffset.Y + iOffset * v2CellSize.Y - 70;
                            }
                            else
                            {
                                // Otherwise the bottom wall is used. The largest push-up in the
                                // span is found the same way, and the target Y is the grid bottom
                                // minus that push plus 50 pixels.
                                int iXWithHighestPush = (int)v2ReshapeRoomSelectionOrigin.X;
                                int iStart = Math.Min((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);
                                int iEnd = Math.Max((int)v2ReshapeRoomSelectionOrigin.X, (int)v2ReshapeRoomSelectionOrigin.X + iReshapeRoomSelectionSpan);

                                if (iReshapeRoomSelectionSpan != 0)
                                {
                                    int byHighestPush = 0;
                                    for (int ix = iStart; ix <= iEnd; ix++)
                                    {
                                        if (xActiveHouse.lbyWallPushUp[ix] > byHighestPush)
                                        {
                                            iXWithHighestPush = ix;
                                            byHighestPush = xActiveHouse.lbyWallPushUp[ix];
                                        }
                                    }
                                }

                                int iOffset = xActiveHouse.lbyWallPushUp[iXWithHighestPush];
                                v2TargetViewport.Y =
                                    xActiveHouse.v2HousingGridOffset.Y + xActiveHouse.byHouseHeight * v2CellSize.Y - iOffset * v2CellSize.Y + 50;
                            }
                        }

                        // Choosing a side to resize skips the clamp below. Side 0 (north) aims at
                        // the top edge, 1 at the right edge, 2 at the bottom and any other value
                        // at the left. The horizontal targets are shifted right by 120 or 85.
                        if (enMenuLevel == MenuLevel.ResizeRoom_SelectWall)
                        {
                            bDoOverrides = false;

                            if (iResizeRoomSelection == 0)
                            {
                                v2TargetViewport.X = xActiveHouse.v2HousingGridOffset.X + xActiveHouse.v2CellSize.X * xActiveHouse.byHouseWidth / 2 +
                                        120;
                                v2TargetViewport.Y = xActiveHouse.v2HousingGridOffset.Y - 10;
                            }
                            else if (iResizeRoomSelection == 1)
                            {
                                v2TargetViewport.Y = xActiveHouse.v2HousingGridOffset.Y +
                                        xActiveHouse.v2CellSize.Y * xActiveHouse.byHouseHeight / 2;
                                v2TargetViewport.X = xActiveHouse.v2HousingGridOffset.X +
                                        xActiveHouse.v2CellSize.X * xActiveHouse.byHouseWidth + 20;
                            }
                            else if (iResizeRoomSelection == 2)
                            {
                                v2TargetViewport.X = xActiveHouse.v2HousingGridOffset.X + xActiveHouse.v2CellSize.X * xActiveHouse.byHouseWidth / 2 + 120;
                                v2TargetViewport.Y = xActiveHouse.v2HousingGridOffset.Y +
                                        xActiveHouse.v2CellSize.Y * xActiveHouse.byHouseHeight - 50;
                            }
                            else
                            {
                                v2TargetViewport.Y = xActiveHouse.v2HousingGridOffset.Y +
                                        xActiveHouse.v2CellSize.Y * xActiveHouse.byHouseHeight / 2;
                                v2TargetViewport.X = xActiveHouse.v2HousingGridOffset.X + 85;
                            }
                        }

                        // Clamps a 640 by 360 view centred on the target. Its left edge stays at
                        // or past grid X - 45 and its top at or below grid Y - 150. The right edge
                        // is held within 210 pixels past the grid and the bottom within 75. The
                        // right and bottom checks run last, so they win when a house is too small
                        // for both.
                        if (bDoOverrides)
                        {
                            Rectangle rec = new Rectangle((int)(v2TargetViewport.X - 320f),
                                (int)(v2TargetViewport.Y - 180f), 640, 360);

                            // For example, grid X 100 with target X 300 gives a left edge of -20.
                            // That is below 55, so the left moves to 55 and the centre becomes
                            // 375.
                            if (rec.Left < xActiveHouse.v2HousingGridOffset.X - 45)
                            {
                                rec.X = (int)xActiveHouse.v2HousingGridOffset.X - 45;
                            }
                            if (rec.Top < xActiveHouse.v2HousingGridOffset.Y - 150)
                            {
                                rec.Y = (int)xActiveHouse.v2HousingGridOffset.Y - 150;
                            }

                            if (rec.Right > (int)(xActiveHouse.v2HousingGridOffset.X +
                                xActiveHouse.byHouseWidth * xActiveHouse.v2CellSize.X) + 210)
                            {
                                rec.X = (int)(xActiveHouse.v2HousingGridOffset.X +
                                xActiveHouse.byHouseWidth * xActiveHouse.v2CellSize.X) + 210 - 640;
                            }
                            if (rec.Bottom > (int)(xActiveHouse.v2HousingGridOffset.Y +
                                xActiveHouse.byHouseHeight * xActiveHouse.v2CellSize.Y) + 75)
                            {
                                rec.Y = (int)(xActiveHouse.v2HousingGridOffset.Y +
                                xActiveHouse.byHouseHeight * xActiveHouse.v2CellSize.Y) + 75 - 360;
                            }

                            v2TargetViewport = Utility.PointToVector2(rec.Center);
                        }

                        bool bDoBruteCenteringOverrideX = false;
                        bool bDoBruteCenteringOverrideY = false;

                        // Houses narrower than 390 pixels or shorter than 185 are centred on that
                        // axis after the clamp, with X shifted right by 110 and Y up by 40. The
                        // flags stop the add-room targeting below from moving a centred axis.
                        if (xActiveHouse.byHouseWidth * xActiveHouse.v2CellSize.X < 390)
                        {
                            v2TargetViewport.X = xActiveHouse.v2HousingGridOffset.X +
                                    v2CellSize.X * xActiveHouse.byHouseWidth / 2 + 110;
                            bDoBruteCenteringOverrideX = true;
                        }
                        if (xActiveHouse.byHouseHeight * v2CellSize.Y + 60 < 245)
                        {
                            v2TargetViewport.Y = xActiveHouse.v2HousingGridOffset.Y - 40 + v2CellSize.Y * xActiveHouse.byHouseHeight / 2;
                            bDoBruteCenteringOverrideY = true;
                        }

                        // Vector2.Zero means no override. Any other value replaces every target
                        // worked out so far, but the add-room and resize adjustments below still
                        // apply on top.
                        if (v2RoomCenterOverride != Vector2.Zero)
                        {
                            v2TargetViewport = v2RoomCenterOverride;
                        }

                        // The add-room selection is one cell outside the grid: X == width is east,
                        // -1 is west, Y == height is south and -1 is north. East and west are
                        // tested first, so a corner counts as a side. The other axis follows the
                        // selected cell unless that axis was brute-centred.
                        if (enMenuLevel == MenuLevel.AddNewRoom || enMenuLevel == MenuLevel.ConnectRooms)
                        {
                            if (v2AddNewRoomSelection.X == xActiveHouse.byHouseWidth)
                            {
                                v2TargetViewport.X = v2GridOffset.X + v2CellSize.X * xActiveHouse.byHouseWidth + 70f;
                                if (!bDoBruteCenteringOverrideY)
                                    v2TargetViewport.Y = v2GridOffset.Y + (v2AddNewRoomSelection.Y + 1) * v2CellSize.Y;
                            }
                            else if (v2AddNewRoomSelection.X == -1)
                            {
                                v2TargetViewport.X = v2GridOffset.X + 124f;
                                if (!bDoBruteCenteringOverrideY)
                                    v2TargetViewport.Y = v2GridOffset.Y + (v2AddNewRoomSelection.Y + 1) * v2CellSize.Y;
                            }
                            else if (v2AddNewRoomSelection.Y == xActiveHouse.byHouseHeight)
                            {
                                v2TargetViewport.Y = v2GridOffset.Y + v2CellSize.Y * xActiveHouse.byHouseHeight;
                                if (!bDoBruteCenteringOverrideX)
                                    v2TargetViewport.X = v2GridOffset.X + v2AddNewRoomSelection.X * v2CellSize.X + v2CellSize.X / 2;
                            }
                            else if (v2AddNewRoomSelection.Y == -1)
                            {
                                v2TargetViewport.Y = v2GridOffset.Y - 87f;
                                if (!bDoBruteCenteringOverrideX)
                                    v2TargetViewport.X = v2GridOffset.X + v2AddNewRoomSelection.X * v2CellSize.X + v2CellSize.X / 2;
                            }
                        }

                        // While resizing, the target shifts by iResizeRoomDifference cells toward
                        // the chosen side. North and west subtract and east and south add, so a
                        // positive difference moves outward on every side.
                        if (enMenuLevel == MenuLevel.ResizeRoom_Resizing)
                        {
                            if (iResizeRoomSelection == 0) //north
                            {
                                v2TargetViewport.Y -= iResizeRoomDifference * v2CellSize.Y;
                            }
                            else if (iResizeRoomSelection == 1) //east
                            {
                                v2TargetViewport.X += iResizeRoomDifference * v2CellSize.X;
                            }
                            else if (iResizeRoomSelection == 2) //south
                            {
                                v2TargetViewport.Y += iResizeRoomDifference * v2CellSize.Y;
                            }
                            else //west
                            {
                                v2TargetViewport.X -= iResizeRoomDifference * v2CellSize.X;
                            }
                        }

                        // Same chase as walking mode, but TopMenu has a minimum speed of 6 pixels
                        // per frame. For example, 30 pixels away moves 6 per frame in TopMenu and
                        // 3 elsewhere, while 300 pixels away moves 18 in both.
                        if (cam.v2ViewPort != v2TargetViewport)
                        {
                            float flMovementSpeed = 3f;
                            if (Vector2.Distance(cam.v2ViewPort, v2TargetViewport) > 50f)
                            {
                                flMovementSpeed = Vector2.Distance(cam.v2ViewPort, v2TargetViewport) / 50f * 3f;
                            }
                            if (flMovementSpeed < 6f && enMenuLevel == MenuLevel.TopMenu)
                            {
                                flMovementSpeed = 6f;
                            }

                            if (Vector2.Distance(cam.v2ViewPort, v2TargetViewport) < flMovementSpeed)
                            {
                                cam.OverrideViewPort(v2TargetViewport, -1f);
                            }
                            else
                            {
                                cam.OverrideViewPort(cam.v2ViewPort +
                                    Utility.Normalize(v2TargetViewport - cam.v2ViewPort) * flMovementSpeed, -1f);
                            }
                        }
                    }
                }
            }
        }
    }
}
