/*
 * Runs the housing editor's entry, exit and setup, and saves and sends the house layout. EnterGUI
 * finds the room the local player stands in and makes it active through ChangeActiveHouse. It then
 * takes over input, phases other players out of the house, fires item hooks and tells the network
 * that the editor is open. OnExitWhileInMenu undoes whatever operation the current menu level has
 * pending by restoring wall and doorway snapshots, then drops back to Settings. SaveAndSendHouse
 * writes slot 0 and sends it according to the network role. OnAdd builds the render targets,
 * phasing field, selector effect and lights, initialises the active house, loads the GUI textures
 * and loads the owner's house if one is found.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace Bagmen
{
    public partial class HousingBagman : Bagman, SoG.ICanHazInput {

        // Methods below //

        public void OnExitWhileInMenu() {
            // Only the menu levels listed below are handled; each one undoes its pending change
            // and ends at the Settings level, and any other level is left as it is.
            if (enMenuLevel == MenuLevel.None) return; // ignore, not even in the menu

            // we were probably placing a new room, so let's just delete that operation for cancel's sake
            if (enMenuLevel == MenuLevel.AddNewRoom) {
                // Removes the placeholder doorway and restores the wall push lists from the
                // snapshots. ToArray().ToList() gives the house a new list, so later edits to the
                // house cannot change the snapshot.
                xActiveHouse.RemoveDoorway(xFakeDoor);
                xActiveHouse.lbyWallPushDown = lbyOriginalWallPushDown.ToArray().ToList();
                xActiveHouse.lbyWallPushUp = lbyOriginalWallPushUp.ToArray().ToList();

                enMenuLevel = MenuLevel.Settings; 
            } else if (enMenuLevel == MenuLevel.ConnectRooms) {
                xActiveHouse.RemoveDoorway(xFakeDoor);
                xActiveHouse.lbyWallPushDown = lbyOriginalWallPushDown.ToArray().ToList();
                xActiveHouse.lbyWallPushUp = lbyOriginalWallPushUp.ToArray().ToList();

                // The connecting house and its snapshots matter only when a second room was
                // chosen; when it is null, only the active house is restored.
                if (xConnectingHouse != null) {
                    xConnectingHouse.RemoveDoorway(xConnectingHouse_FakeDoor);
                    xConnectingHouse.lbyWallPushDown = lbyConnectingHouse_OriginalWallPushDown.ToArray().ToList();
                    xConnectingHouse.lbyWallPushUp = lbyConnectingHouse_OriginalWallPushUp.ToArray().ToList();
                }

                enMenuLevel = MenuLevel.Settings;
            } else if (enMenuLevel == MenuLevel.DoorwayMovement) {
                xActiveHouse.RemoveDoorway(xFakeDoor);
                xActiveHouse.lbyWallPushDown = lbyOriginalWallPushDown.ToArray().ToList();
                xActiveHouse.lbyWallPushUp = lbyOriginalWallPushUp.ToArray().ToList();

                if (xConnectingHouse != null) { 
                    xConnectingHouse.RemoveDoorway(xConnectingHouse_FakeDoor);
                    xConnectingHouse.lbyWallPushDown = lbyConnectingHouse_OriginalWallPushDown.ToArray().ToList();
                    xConnectingHouse.lbyWallPushUp = lbyConnectingHouse_OriginalWallPushUp.ToArray().ToList();
                }

                // Get it back to the way it was, too.
                if (iDoorwaySelectedDirection == 0)  {
                    xActiveHouse.lxDoorPlacementsUp.Add(xSelectedDoorway);
                    xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsDown.Add(xSelectedDoorway.xConnectedDoorway);
                } else if (iDoorwaySelectedDirection == 1) {
                    xActiveHouse.lxDoorPlacementsRight.Add(xSelectedDoorway);
                    xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsLeft.Add(xSelectedDoorway.xConnectedDoorway);
                } else if (iDoorwaySelectedDirection == 2) {
                    xActiveHouse.lxDoorPlacementsDown.Add(xSelectedDoorway);
                    xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsUp.Add(xSelectedDoorway.xConnectedDoorway);
                } else if (iDoorwaySelectedDirection == 3)  {
                    xActiveHouse.lxDoorPlacementsLeft.Add(xSelectedDoorway);
                    xSelectedDoorway.xConnectedDoorway.xOwnerHouse.lxDoorPlacementsRight.Add(xSelectedDoorway.xConnectedDoorway);
                }

                enMenuLevel = MenuLevel.Settings;
            } else if (enMenuLevel == MenuLevel.ReshapeRoom_Reshaping) {
                // revoke movement
                for (int i = 0; i < xActiveHouse.lbyWallPushUp.Count; ++i) {
                    xActiveHouse.lbyWallPushUp[i] = lbyOriginalWallPushUp[i];
                }
                for (int i = 0; i < xActiveHouse.lbyWallPushDown.Count; ++i) {
                    xActiveHouse.lbyWallPushDown[i] = lbyOriginalWallPushDown[i];
                }

                // Rebuilds each wall item's position as the wall origin plus its owner cell times
                // the wall cell size, plus that column's push-down times the floor cell height.
                // Two wall columns share one push-down entry: owner cell X = 5 reads entry 2.
                foreach (var it in lxItemsOnMovingWall) { // move these back as well
                    it.xRenderComponent.xTransform.v2Pos = xActiveHouse.v2WallStart
                        + new Vector2(xActiveHouse.v2WallCellSize.X * it.pOwnerCell.X, xActiveHouse.v2WallCellSize.Y * it.pOwnerCell.Y 
                        + xActiveHouse.lbyWallPushDown[it.pOwnerCell.X / 2] * xActiveHouse.v2CellSize.Y);
                }

                // Emptied so a later reshape starts without items left over from this one.
                lxItemsOnMovingWall.Clear();
                enMenuLevel = MenuLevel.Settings;
            } else if (enMenuLevel == MenuLevel.ResizeRoom_Resizing) {
                int iDirection;
                Vector2 v2Offset;
                // Undoes the resize one cell per pass. A positive difference resizes toward the
                // opposite side ((selection + 2) % 4) and a negative one toward the selected side.
                // Attached rooms move by the same offset scaled by their own cell size. Example:
                // selection 1 with difference 2 uses direction 3 twice, and the difference goes 2
                // → 1 → 0.
                while (iResizeRoomDifference != 0) {
                    iDirection = iResizeRoomSelection;
                    if (iResizeRoomDifference > 0) iDirection = (iDirection + 2) % 4;
                    v2Offset = SoG.Utility.AnimationDirectionToVector2(iDirection);
                    xActiveHouse.Resize(iResizeRoomSelection, v2Offset);
                    RefreshAll(xActiveHouse);
                    foreach (var sub in lxAttachedRoomsInSelection) { // fix attached positions
                        MoveRoom(sub, sub.v2HousingGridOffset + v2Offset * sub.v2CellSize);
                    }
                    // Steps toward zero, so the loop runs exactly as many times as the absolute
                    // difference.
                    iResizeRoomDifference += iResizeRoomDifference > 0 ? -1 : 1;
                }

                iResizeRoomDifference = 0;
                enMenuLevel = MenuLevel.Settings;
            }
        }

        /// <summary>
        /// Gives back one inventory item for each entry in the selected group; a null or empty
        /// group does nothing, and the group itself is not cleared.
        /// </summary>
        public void ReturnItemsInSelection() {
            if (lxSelectedGroup == null) return;

            if (lxSelectedGroup.Count > 0) {
                foreach (var it in lxSelectedGroup) {
                    SoG.CAS.LocalPlayer.xInventory.AddItem(it.enType, 1);
                }
            }
        }


        /// <summary>
        /// Saving to slot 0 comes first because both send paths read slot 0 back from the session
        /// data; if that returns null, nothing is sent. The payload is an int length followed by
        /// that many bytes. GetBuffer can be longer than the data, so the write is limited to
        /// Length. The server's message puts its own player number before the length; the client's
        /// does not.
        /// </summary>
        private void SaveAndSendHouse() {
            // always save locally
            SaveHouseTo(0);

            switch (SoG.CAS.NetworkRole) {
                case SoG.NetworkHelperInterface.NetworkRole.Server:
                    {
                        MemoryStream mem = SoG.Program.game.xGameSessionData.GetHouseConfiguration(0);
                        if (mem == null) return;

                        var outMsg = SoG.Program.game._Network_CreateMessage((byte)SoG.NetworkMessageType.BHouseConfiguration, true);
                        outMsg.Write(SoG.CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                        outMsg.Write((int)mem.Length);
                        outMsg.Write(mem.GetBuffer(), 0, (int)mem.Length);
                        SoG.Program.game._Network_SendMessage(outMsg, SoG.SequenceChannel.RandomAndUncommon_12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                        break;
                    }
                case SoG.NetworkHelperInterface.NetworkRole.Client:
                    {
                        MemoryStream mem = SoG.Program.game.xGameSessionData.GetHouseConfiguration(0);
                        if (mem == null) return;

                        var outMsg = SoG.Program.game._Network_CreateMessage((byte)SoG.NetworkMessageType.BHouseConfiguration, true);
                        outMsg.Write((int)mem.Length);
                        outMsg.Write(mem.GetBuffer(), 0, (int)mem.Length);
                        SoG.Program.game._Network_SendMessage(outMsg, SoG.SequenceChannel.RandomAndUncommon_12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                        break;
                    }
                // Any role other than server or client sends nothing.
                default: break; // home client doesn't need to do anything.
            }
        }
        

        /// <summary>
        /// Copies the new house's grid offset and wall start into the editor's fields before it
        /// becomes the active house.
        /// </summary>
        public void ChangeActiveHouse(SoG.House xNew) { 
            v2GridOffset = xNew.v2HousingGridOffset;
            v2WallPosition = xNew.v2WallStart; // offset from top-left of house
            xActiveHouse = xNew;
        }

        public void EnterGUI() {
            // find the house that the local player is standing in
            SoG.House xHouse = null;
            // Each room's bounds are padded by 10 pixels on every side, and the parent house gets
            // 30 extra pixels of height for its walls; the first room that matches wins.
            foreach (var home in xParentHouse.lxSubHouses) {
                var bounds = new Rectangle((int)home.v2HousingGridOffset.X - 10, (int)home.v2HousingGridOffset.Y - 10, (int)(home.v2CellSize.X * home.byHouseWidth) + 20, (int)(home.v2CellSize.Y * home.byHouseHeight) + 20);
                if (home == xParentHouse) bounds.Height += 30; // walls
                if (bounds.Contains(SoG.Utility.Vector2ToPoint(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos))) {
                    xHouse = home;
                    break;
                }
            }

            // If the player is outside every room, the GUI stays closed and no state has been
            // changed yet.
            if (xHouse == null) return;

            ChangeActiveHouse(xHouse);
            iLightLevel = xActiveHouse.iDarknessSetting;
            enMenuLevel = MenuLevel.TopMenu;
            v2GridPosition = SoG.Utility.Vector2_ToInts(new Vector2(xActiveHouse.byHouseWidth, xActiveHouse.byHouseHeight) / 2f);
            // The wall cursor starts at the centre of the wall grid.
            v2WallPosition = SoG.Utility.Vector2_ToInts(new Vector2(xActiveHouse.byHouseWallWidth, xActiveHouse.byHouseWallHeight) / 2f); // statistically speaking, this point is within the bounds of a wall

            {
                // Converts the player's position into house-local cell coordinates, clamped to 0
                // below and to the last cell above. For example, with 30-pixel cells, a player 60
                // by 30 pixels inside the house lands on cell (2, 1).
                Vector2 v2InGrid = SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos - xActiveHouse.v2HousingGridOffset;
                if (v2InGrid.X < 0) v2InGrid.X = 0;
                if (v2InGrid.Y < 0) v2InGrid.Y = 0;
                v2GridPosition = SoG.Utility.Vector2_ToInts(v2InGrid / xActiveHouse.v2CellSize);
                v2GridPosition.X = Math.Min(v2GridPosition.X, xActiveHouse.byHouseWidth - 1); 
                v2GridPosition.Y = Math.Min(v2GridPosition.Y, xActiveHouse.byHouseHeight - 1); // x, y are now within bounds
            }

            // Setting this object as the stolen input hands input to the editor. Stopping all
            // movement and clearing R1 ends any walk or attack that was still under way.
            SoG.Program.game.xStolenInput = this; SoG.Program.game._Input_StopAllMovement();
            SoG.Program.game.xInput_Game.R1.bPressed = false; // cancel attacks as well, just in case we still had them going

            // start phasing the local player
            xPhaseField.recAreaBounds = Rectangle.Empty; // wait just a little bit before allowing other players in

            // The pet is turned invisible only when the equipment does not already hide it.
            if (!SoG.CAS.LocalPlayer.xEquipment.bHidePet) {
                var pet = SoG.Program.game._Pet_FindPetInstanceOfOwner(SoG.CAS.LocalPlayer);
                if (pet != null) { (pet.xBehaviour as Behaviours.PetAI).TurnInvisible(false); }
            }

            // Only players other than the local one who stand inside recFullBounds are phased,
            // using the field whose area was just set empty.
            foreach (var pv in SoG.Program.game.dixPlayers.Values) { // phase other players in the area, but arent us
                if (pv == SoG.CAS.LocalPlayer) continue;
                if (recFullBounds.Contains(SoG.Utility.Vector2ToPoint(pv.xEntity.xTransform.v2Pos))) {
                    SoG.Program.game._Level_CommencePhasing(pv, xPhaseField);
                }
            }

            // call any onGUIEnter functions on items
            foreach (var xHome in xParentHouse.lxSubHouses) {
                // Fires the GUI-entered hook of every loaded item in every sub-house, not just the
                // active room.
                foreach (var item in xHome.dixLoadedHousingItems.Values) { if (item.delOnGUIEntered != null) item.delOnGUIEntered(); }
            }

            // Let server (or we) know that we're in es GUI
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server) {
                // The server adds a "housegui" connect guard and broadcasts HousesGUIAction with a
                // 0 byte; a client sends the same action type with its own player number.
                SoG.Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("housegui");
                var msg = SoG.Program.game._Network_CreateMessage(SoG.NetworkMessageType.MiscellaneousObjectiveMessage, true);
                msg.Write((byte)SoG.MiscObjectiveMessageType.HousesGUIAction);
                msg.Write((byte)0);
                SoG.Program.game._Network_SendMessage(msg, SoG.SequenceChannel.RandomAndUncommon_12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            } else if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client) {
                var msg = SoG.Program.game._Network_CreateMessage(SoG.NetworkMessageType.MiscellaneousObjectiveMessage, true);
                msg.Write((byte)SoG.MiscObjectiveMessageType.HousesGUIAction);
                msg.Write(SoG.CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                SoG.Program.game._Network_SendMessage(msg, SoG.SequenceChannel.RandomAndUncommon_12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// Stores the kick-out point and collider layer, and copies both into the phase field's
        /// target. Layer 1 is the default.
        /// </summary>
        public void SetKickOutPoint(Vector2 v2Position, int iLayer = 1) {
            v2KickPoint = v2Position;
            xPhaseField.v2TargetPosition = v2Position;
            iKickColliderLayer = iLayer;
            xPhaseField.iTargetColliderLayer = iKickColliderLayer;
        }

        /// <summary>
        /// Same search as EnterGUI but without the 10-pixel padding, keeping only the 30 extra
        /// pixels of height on the parent house. It returns null when the position is in no room.
        /// </summary>
        public SoG.House FindHouseByWorldPosition(Vector2 v2Pos) {
            SoG.House xHouse = null;
            foreach (var home in xParentHouse.lxSubHouses) {
                var bounds = new Rectangle((int)home.v2HousingGridOffset.X, (int)home.v2HousingGridOffset.Y, (int)(home.v2CellSize.X * home.byHouseWidth), (int)(home.v2CellSize.Y * home.byHouseHeight));
                if (home == xParentHouse) bounds.Height += 30; // walls
                if (bounds.Contains(SoG.Utility.Vector2ToPoint(v2Pos))) {
                    xHouse = home;
                    break;
                }
            }

            return xHouse;
        }

        /// <summary>
        /// Only records a countdown, 8 by default; calling again replaces the pending value instead
        /// of adding to it.
        /// </summary>
        public void SaveAndSendSoon(byte iHowSoon = 8) {
            bySaveAndSendIn = iHowSoon;
        }

        public override void OnAdd() {

            // Render targets of 340×250 and 85×63 pixels, both with a depth-stencil buffer.
            rt2dHouseScreenshot = new RenderTarget2D(SoG.Program.game.GraphicsDevice, 340, 250, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            rt2dHouseMiniScreenshot = new RenderTarget2D(SoG.Program.game.GraphicsDevice, 85, 63, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            // The phase value is 1, or 2 in the main city zone.
            byte iEditorPhase = 1; // let's say all houses are phased 1 by default
            if (SoG.Program.game.xLevelMaster.xCurrentLevel.enZone == SoG.Level.ZoneEnum.EvergrindCity_Main) {
                iEditorPhase = 2; // unless it's the main city, which should be phased per player so people cant intrude on one-another
            }

            xPhaseField = new SoG.Level.PhasingField(Rectangle.Empty, Vector2.Zero, iEditorPhase);
            // The field raises the exit-house flag when a player is phased by it.
            xPhaseField.enTriggerFlagOnPhase = SoG.FlagCodex.FlagID._Event_OnExitPlayerHouse;

            SoG.Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields.Add(xPhaseField);

            // The selector hand effect starts fully transparent; both lights below start at zero
            // alpha as well and are tied to it.
            xSelectorHand = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(new Vector2(170, 148), SoG.SortedAnimated.SortedAnimatedEffects._GUIEffects_HousingSelectorBeam, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            xSelectorHand.xRenderComponent.fAlpha = 0;

            rcSelection = new SoG.HousingItemSelectionRenderComponent(xSelectorHand.xRenderComponent.AsAnimated());

            SoG.DynamicLight dlSelectorHand = new SoG.DynamicLight();
            // The light takes the hand's transform and is mounted on the hand. The watchers then
            // match its render offset and alpha to the hand's.
            dlSelectorHand.xRenderComponent.xTransform = xSelectorHand.xRenderComponent.xTransform;
            dlSelectorHand.xRenderComponent.dixAnimations.Add(0, new SoG.Animation(0, 0, SoG.Program.game.xRenderMaster.dstxLightSources["OmniLightRad100"], new Vector2(100, 100), 4, 1, 200, 200, 0, 0, 1, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true));
            dlSelectorHand.SetScale(0.35f);
            dlSelectorHand.SetAlpha(0);
            dlSelectorHand.xMountObject = xSelectorHand;
            dlSelectorHand.enDestructionType = SoG.DynamicLight.DestructionType.Fade;
            dlSelectorHand.fFlicker = 0;

            // Decouple their offset...
            SoG.Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(xSelectorHand.xRenderComponent, dlSelectorHand.xRenderComponent, Vector2.Zero), true);
            // Link their alphas
            SoG.Program.game._EntityMaster_AddWatcher(new Watchers.MatchAlphaWatcher(xSelectorHand.xRenderComponent, dlSelectorHand.xRenderComponent, 1, 1), true);
            // The first light uses the omni light texture at scale 0.35 and alpha watcher
            // arguments 1, 1.
            SoG.Program.game._DynamicLight_CreateDynamicLight(dlSelectorHand);

            // Soft light...
            dlSelectorHand = new SoG.DynamicLight();
            dlSelectorHand.xRenderComponent.xTransform = xSelectorHand.xRenderComponent.xTransform;
            // The second light differs only in its soft-light texture, scale 0.7 and a last alpha
            // watcher argument of 0.4.
            dlSelectorHand.xRenderComponent.dixAnimations.Add(0, new SoG.Animation(0, 0, SoG.Program.game.xRenderMaster.dstxLightSources["OmniSoftLightRad100"], new Vector2(100, 100), 4, 1, 200, 200, 0, 0, 1, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true));
            dlSelectorHand.SetScale(0.7f);
            dlSelectorHand.SetAlpha(0);
            dlSelectorHand.xMountObject = xSelectorHand;
            dlSelectorHand.enDestructionType = SoG.DynamicLight.DestructionType.Fade;
            dlSelectorHand.fFlicker = 0;

            // Decouple their offset...
            SoG.Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher(xSelectorHand.xRenderComponent, dlSelectorHand.xRenderComponent, Vector2.Zero), true);
            // Link their alphas
            SoG.Program.game._EntityMaster_AddWatcher(new Watchers.MatchAlphaWatcher(xSelectorHand.xRenderComponent, dlSelectorHand.xRenderComponent, 1, 0.4f), true);
            SoG.Program.game._DynamicLight_CreateDynamicLight(dlSelectorHand);
            

            // Places the active house at the grid offset with its walls 60 pixels above it, then
            // reads its cell sizes. The cursors are centred using integer division, so a width of
            // 12 gives column 5.
            xActiveHouse.v2HousingGridOffset = v2GridOffset;
            xActiveHouse.v2WallStart = v2GridOffset + new Vector2(0, -60); // realize that there might be more than 1 load of walls... just not neccesary.
            xActiveHouse.Init(12, 8, 6);
            v2CellSize = xActiveHouse.v2CellSize;
            v2WallCellSize = xActiveHouse.v2WallCellSize;
            v2WallPosition = new Vector2(xActiveHouse.byHouseWallWidth / 2, xActiveHouse.byHouseWallHeight / 2);
            v2GridPosition = new Vector2((xActiveHouse.byHouseWidth - 1) / 2, (xActiveHouse.byHouseHeight - 1) / 2);
            // The background component draws below sorted objects and carries the screenshot
            // delegate; the interface draws on the GUI layer.
            xRCBackground = new SoG.DelegateRenderComponent(RenderBackground, TakeHouseScreenShot);
            SoG.Program.game.xRenderMaster.RegisterBelowSorted(xRCBackground);
            xRCInterface = new SoG.DelegateRenderComponent(RenderInterface);
            SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(xRCInterface);

            // All the editor textures are loaded from the region content manager.
            ContentManager xContent = SoG.CAS.RegionContent;
            txMenuBase = xContent.Load<Texture2D>("GUI/Housing/menubase");
            txIcon_Hand = xContent.Load<Texture2D>("GUI/Housing/icon_hand");
            txIcon_Chair = xContent.Load<Texture2D>("GUI/Housing/icon_chair");
            txIcon_Table = xContent.Load<Texture2D>("GUI/Housing/icon_table");
            txIcon_Bigstuff = xContent.Load<Texture2D>("GUI/Housing/icon_bigstuff");
            txIcon_Carpet = xContent.Load<Texture2D>("GUI/Housing/icon_carpet");
            txIcon_Floor = xContent.Load<Texture2D>("GUI/Housing/icon_floor");
            txIcon_Wallpaper = xContent.Load<Texture2D>("GUI/Housing/icon_wallpaper");
            txIcon_Props = xContent.Load<Texture2D>("GUI/Housing/icon_props");
            txIcon_Wallprops = xContent.Load<Texture2D>("GUI/Housing/icon_wallprops");
            txIcon_Settings = xContent.Load<Texture2D>("GUI/Housing/icon_settings");
            txHelp_Place = xContent.Load<Texture2D>("GUI/Housing/help_place");
            txHelp_Cancel = xContent.Load<Texture2D>("GUI/Housing/help_cancel");
            txHelp_Rotate = xContent.Load<Texture2D>("GUI/Housing/help_rotate");
            txHelp_Remove = xContent.Load<Texture2D>("GUI/Housing/help_remove");
            txHelp_FurnitureMode = xContent.Load<Texture2D>("GUI/Housing/help_furnituremode");
            txHelp_CarpetMode = xContent.Load<Texture2D>("GUI/Housing/help_carpetmode");
            txHelp_Cycle = xContent.Load<Texture2D>("GUI/Housing/help_cycle");
            txNewRoom_Down = xContent.Load<Texture2D>("GUI/Housing/newroom_down");
            txNewRoom_Up = xContent.Load<Texture2D>("GUI/Housing/newroom_up");
            txNewRoom_Right = xContent.Load<Texture2D>("GUI/Housing/newroom_right");
            txNewRoom_Left = xContent.Load<Texture2D>("GUI/Housing/newroom_left");
            txNewRoom_LumberCost = xContent.Load<Texture2D>("GUI/Housing/lumbercost");
            txOptionsRoomBase = xContent.Load<Texture2D>("GUI/Housing/menu_roombg");
            txOptionsHouseBase = xContent.Load<Texture2D>("GUI/Housing/menu_housebg");
            txOptionsRoomIcon = xContent.Load<Texture2D>("GUI/Housing/menu_roomicon");
            txOptionsHouseIcon = xContent.Load<Texture2D>("GUI/Housing/menu_houseicon");
            txOptionsLightBaseButton = xContent.Load<Texture2D>("GUI/Housing/menu_roomlight");
            txOptionsSaveBaseButton = xContent.Load<Texture2D>("GUI/Housing/menu_housesave");
            txOptionsLoadBaseButton = xContent.Load<Texture2D>("GUI/Housing/menu_houseload");

            // The darkness area covers the parent house widened by 25 pixels on each side, with 60
            // pixels added above for the walls and 20 below.
            xParentHouse.xLocalDarknessControls = new SoG.RenderMaster.LocalDarkness(new Rectangle((int)xParentHouse.v2HousingGridOffset.X - 25, (int)xParentHouse.v2HousingGridOffset.Y - 60, (int)(v2CellSize.X * xParentHouse.byHouseWidth) + 50, (int)(v2CellSize.Y * xParentHouse.byHouseHeight) + 60 + 20), Color.White, Color.White);

            // The owner's house is loaded and bHasOwner set only when the owner's player view is
            // found; colliders and darkness are refreshed either way.
            SoG.PlayerView xOwner = SoG.Program.game._Player_GetPlayerViewByNumber(byOwner, true);
            if (xOwner != null) { LoadHouseOfPlayer(xOwner); bHasOwner = true; }

            RefreshColliders();
            UpdateDarknessAll();
        }
    }
}
