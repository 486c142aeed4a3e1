/*
 * Level-side game logic: it detects players entering phasing fields and starts and finishes their
 * phasing, updates the level partition and music after a phase, and handles treasure maps from
 * registration to digging up the reward. The check methods pick a field and call
 * _Level_CommencePhasing, and the server check also tells the other peers through
 * _Level_Phasing_SendInstruction. _Level_OnPhasingComplete later restores collider layer, render
 * height and input, and calls _Level_EnterPartition for the partition under the player. Treasure
 * maps go into the local player's journal in id order, and uncovering one removes it from the zone
 * list, grants its reward and sends a message to the other peers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Splits on single spaces into at most iExpectedStrings pieces, and the last piece keeps
        /// the rest of the text unsplit. For example, "a b c" with iExpectedStrings = 2 runs one
        /// pass and gives ["a", "b c"], while the default gives ["a", "b", "c"]. An empty string
        /// gives [""], double spaces give empty entries, and a limit of 1 or less returns the whole
        /// message as one element.
        /// </summary>
        public List<string> GetSubStrings(string sMessage, int iExpectedStrings = 1000)
        {
            List<string> lsToRet = new List<string>();

            // The loop stops one short of the limit because the remainder is always appended after
            // it, so the count never goes over iExpectedStrings.
            for (int i = 0; i < iExpectedStrings - 1; i++)
            {
                int iCharIndex = sMessage.IndexOf(' ');
                if (iCharIndex == -1)
                    break;

                string sLine = sMessage.Substring(0, iCharIndex);
                sMessage = sMessage.Substring(sMessage.IndexOf(' ') + 1);
                lsToRet.Add(sLine);
            }
            lsToRet.Add(sMessage);

            return lsToRet;
        }

        /// <summary>
        /// Checks to see if the local player has been  placed into a phasing field
        /// </summary>
        public void _Level_CheckLocalPhasing()
        {
            // The local player is never moved into a phase during a cutscene, while already
            // phasing, or while locked.
            if (xCutsceneMaster.bInCutscene)
                return;

            if (xLocalPlayer.xEntity.iPhasing != 0)
                return;

            if (xLocalPlayer.xEntity.bInLockedState)
                return;

            // The loop does not stop after a match, so any later field that also matches is passed
            // to _Level_CommencePhasing as well.
            for (int i = 0; i < xLevelMaster.xCurrentLevel.lxPhasingFields.Count; i++)
            {
                if (xLevelMaster.xCurrentLevel.lxPhasingFields[i].bIsActive)
                {
                    // A positive mask limits the field to entities on those collider layers. For
                    // example, a mask of 0b0100 admits a current layer of 0b0110 (AND is nonzero)
                    // but skips 0b0011 (AND is zero). A mask of zero or less admits every layer.
                    if (xLevelMaster.xCurrentLevel.lxPhasingFields[i].ibitEnforceColliderLayer > 0)
                    {
                        if ((xLocalPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer & xLevelMaster.xCurrentLevel.lxPhasingFields[i].ibitEnforceColliderLayer) == 0)
                        {
                            continue;
                        }
                    }

                    Rectangle recField = xLevelMaster.xCurrentLevel.lxPhasingFields[i].recAreaBounds;
                    PlayerView xView = xLocalPlayer;

                    // The position is cast to int before the test, so fractional coordinates are
                    // truncated toward zero.
                    if (recField.Contains((int)xView.xEntity.xTransform.v2Pos.X, (int)xView.xEntity.xTransform.v2Pos.Y))
                    {
                        // Direction.None means the field accepts any facing; otherwise the entity
                        // must be facing exactly the enforced direction.
                        if (xLevelMaster.xCurrentLevel.lxPhasingFields[i].byEnforceDirection == (byte)Entity.Direction.None ||
                            xView.xEntity.byAnimationDirection == xLevelMaster.xCurrentLevel.lxPhasingFields[i].byEnforceDirection)
                        {
                            _Level_CommencePhasing(xView, xLevelMaster.xCurrentLevel.lxPhasingFields[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks to see if another player has been placed into a phasing field
        /// </summary>
        public void _Level_CheckServerPhasing()
        {
            if (xCutsceneMaster.bInCutscene)
                return;

            // This runs the same per-field tests as the local check, but for every player in
            // dixPlayers, and each started phase is also sent to the other peers.
            for (int i = 0; i < xLevelMaster.xCurrentLevel.lxPhasingFields.Count; i++)
            {
                if (xLevelMaster.xCurrentLevel.lxPhasingFields[i].bIsActive)
                {
                    Rectangle recField = xLevelMaster.xCurrentLevel.lxPhasingFields[i].recAreaBounds;

                    // Fields that do not gather players take each eligible player on their own.
                    // Gathering fields start a phase only once all players are inside together.
                    if (!xLevelMaster.xCurrentLevel.lxPhasingFields[i].bGatherPlayers)
                    {
                        foreach (PlayerView xView in dixPlayers.Values)
                        {
                            if (xView.xEntity.iPhasing == 0 && !xView.xEntity.bInLockedState)
                            {
                                if (xLevelMaster.xCurrentLevel.lxPhasingFields[i].ibitEnforceColliderLayer > 0)
                                {
                                    if ((xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer & xLevelMaster.xCurrentLevel.lxPhasingFields[i].ibitEnforceColliderLayer) == 0)
                                    {
                                        continue;
                                    }
                                }
                                if (recField.Contains((int)xView.xEntity.xTransform.v2Pos.X, (int)xView.xEntity.xTransform.v2Pos.Y))
                                {
                                    if (xLevelMaster.xCurrentLevel.lxPhasingFields[i].byEnforceDirection == (byte)Entity.Direction.None ||
                                        xView.xEntity.byAnimationDirection == xLevelMaster.xCurrentLevel.lxPhasingFields[i].byEnforceDirection)
                                    {
                                        _Level_CommencePhasing(xView, xLevelMaster.xCurrentLevel.lxPhasingFields[i]);
                                        // The field's list index goes out as a byte, so indexes
                                        // above 255 wrap modulo 256.
                                        _Level_Phasing_SendInstruction(xView, (byte)i);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        //check to see if every player is in here first
                        bool bContinue = true;
                        // A player counts as present only if they are free (not phasing and not
                        // locked), inside the field and on an allowed collider layer. The first
                        // player who fails any of these stops the gather for this frame. The
                        // gather test does not check facing direction.
                        foreach (PlayerView xView in dixPlayers.Values)
                        {
                            if (xView.xEntity.iPhasing == 0 && !xView.xEntity.bInLockedState)
                            {
                                if (recField.Contains((int)xView.xEntity.xTransform.v2Pos.X, (int)xView.xEntity.xTransform.v2Pos.Y) &&
                                    (xLevelMaster.xCurrentLevel.lxPhasingFields[i].ibitEnforceColliderLayer <= 0 ||
                                    ((xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer & xLevelMaster.xCurrentLevel.lxPhasingFields[i].ibitEnforceColliderLayer) != 0)))
                                {
                                    continue;
                                }
                            }
                            bContinue = false;
                            break;
                        }

                        // With an empty dixPlayers the flag stays true, but the loop below then
                        // has nobody to phase.
                        if (bContinue)
                        {
                            // This passes every player to _Level_CommencePhasing and sends an
                            // instruction for each, with no further per-player checks.
                            foreach (PlayerView xView in dixPlayers.Values)
                            {
                                _Level_CommencePhasing(xView, xLevelMaster.xCurrentLevel.lxPhasingFields[i]);
                                _Level_Phasing_SendInstruction(xView, (byte)i);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Instructs all clients that the player
        /// in question has been thrown into some level of Darkness. Shh.
        /// </summary>
        /// <param name="xView">The view of the player we wanna send a Darkness instruction on.</param>
        public void _Level_Phasing_SendInstruction(PlayerView xView, byte byID)
        {
            // Each peer other than the local player gets its own reliable ordered message. The
            // message holds a leading byte 45, the phasing player's connection identifier and the
            // field index.
            foreach (PlayerView xRecipientView in dixPlayers.Values)
            {
                if (xRecipientView != xLocalPlayer)
                {
                    OutMessage xMessage = _Network_CreateMessage();
                    xMessage.Write((byte)45);
                    xMessage.Write(xView.iConnectionIdentifier);
                    xMessage.Write(byID);
                    _Network_SendMessage(xMessage, xRecipientView, 7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
            }
        }

        /// <summary>
        /// Starts the fullscreen fade going, sets the dude into a Witching mode
        /// </summary>
        /// <param name="xView">Player to commence phasing</param>
        public void _Level_CommencePhasing(PlayerView xView, Level.PhasingField xPhasingField)
        {
            // A player who is already phasing is left alone, which makes repeat calls from the
            // check loops harmless.
            if (xView.xEntity.iPhasing > 0)
                return;

            // Input is reset before SetPhasing so no movement held from before carries into the
            // phase.
            xView.xEntity.xInput.Reset();

            xView.xEntity.SetPhasing(xPhasingField);

            // Music and the screen fade are only applied on the local machine; remote players just
            // get the entity state change.
            if (xView == xLocalPlayer)
            {
                // "Stop" stops the song, any other non-empty name queues that song, and an empty
                // string leaves the music as it is.
                if (xPhasingField.sMusicChange == "Stop")
                    xSoundSystem.StopSong(true);
                else if (xPhasingField.sMusicChange != "")
                    xSoundSystem.QueueSong(xPhasingField.sMusicChange);

                xRenderMaster.xCurrentScreenFade = new ScreenFade(25, false, false);
                // bLockGame is cleared so the game keeps updating while the fade plays.
                xRenderMaster.xCurrentScreenFade.bLockGame = false;
            }
        }

        /// <summary>
        /// Function called upon a player's phase finishing. Generically handles any generic
        /// cleanup that may need to occur for the player, such as collider tags, changing render
        /// back to normal, etc. Also takes the opportunity to look up the local map and see if
        /// our current position is in a special partition of our current map!
        /// </summary>
        /// <param name="xView">The player for whom the Darkening has completed</param>
        public void _Level_OnPhasingComplete(PlayerView xView, Level.PhasingField xPhasingField)
        {
            // The position is stored before the collider layer changes, and the partition lookup
            // below uses this stored value.
            Vector2 v2PositionBackup = xView.xEntity.xTransform.v2Pos;

            // The mask starts from the field's target layer. In twilight mode flag 11 is added, so
            // the entity collides on both.
            int iColliderMask = Utility.CreateIntMask(xPhasingField.iTargetColliderLayer);
            if (xView.xEntity.bInTwilightMode)
            {
                iColliderMask = Utility.AddIntFlag(iColliderMask, 11);
            }

            xView.xEntity.xCollisionComponent.ChangeColliderLayer(iColliderMask);
            // Collider layers count from 1 here, so target layer 1 reads index 0 of
            // aiLayerDefaultHeight. A target layer of 0 would fall outside the array.
            xView.xEntity.xRenderComponent.fVirtualHeight = xLevelMaster.xCurrentLevel.aiLayerDefaultHeight[xPhasingField.iTargetColliderLayer - 1];

            //toggle the showing of the Village GUI
            if (xView.xGUIStuff.iToggleVillageGUIOnDarkness == -1)
            {
                // iToggleVillageGUIOnDarkness of -1 hides the village GUI and 1 shows it. Any
                // other value leaves it unchanged.
                xView.xGUIStuff.bShowVillageGUI = false;
            }
            else if (xView.xGUIStuff.iToggleVillageGUIOnDarkness == 1)
            {
                xView.xGUIStuff.bShowVillageGUI = true;
            }

            if (xView == xLocalPlayer)
            {
                // Held-input state is rechecked for the local player once the phase ends.
                xLocalPlayer.xInputHelper.RecheckAll();

                //choose an appropriate new level partition to set our player to be within.
                //we cache this as a local variable now, to avoid complications
                foreach (Level.LevelPartition xPart in xLevelMaster.xCurrentLevel.lxLevelPartitions)
                {
                    // Only the first partition that contains the point is entered. If none
                    // contains it, the level bounds and partition settings stay as they were.
                    if (xPart.recPhysicalArea.Contains(new Point((int)v2PositionBackup.X, (int)v2PositionBackup.Y)))
                    {
                        xLevelMaster.xCurrentLevel.recCurrentBounds = xPart.recPhysicalArea;
                        _Level_EnterPartition(xPart);
                        break;
                    }
                }

                // A Null flag means the field fires no trigger when the phase completes.
                if (xPhasingField.enTriggerFlagOnPhase != FlagCodex.FlagID.Null)
                {
                    _Trigger_HandleTriggerEvent(xPhasingField.enTriggerFlagOnPhase,
                                                xPhasingField.bySubFlag);
                }

                //hack to get strict pad to work on levels
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && !xLocalPlayer.xInputHelper.Shield.bDown)
                {
                    // Only clients whose Shield input is not held send this three-byte message
                    // (252, 16, 0) to the server.
                    OutMessage xMessage = _Network_CreateMessage();
                    xMessage.Write((byte)252);
                    xMessage.Write((byte)16);
                    xMessage.Write((byte)0);
                    _Network_SendMessage(xMessage, 7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
            }

            // The override makes the player face a set direction on arrival. The button is marked
            // held but not newly pressed, and the matching move flag is cleared. The animation
            // index is chosen by direction: Down 0, Left 1, Up 2, Right 3.
            if (xPhasingField.byDirectionOverride != (byte)Entity.Direction.None)
            {
                if (xPhasingField.byDirectionOverride == (byte)Entity.Direction.Down)
                {
                    xView.xInputHelper.Down.bPressed = false;
                    xView.xInputHelper.Down.bDown = true;

                    xView.xEntity.xInput.bMoveDown = false;

                    // IgnoreIfPlaying means the animation does not restart if it is already
                    // running.
                    xView.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (xPhasingField.byDirectionOverride == (byte)Entity.Direction.Left)
                {
                    xView.xInputHelper.Left.bPressed = false;
                    xView.xInputHelper.Left.bDown = true;

                    xView.xEntity.xInput.bMoveLeft = false;

                    xView.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (xPhasingField.byDirectionOverride == (byte)Entity.Direction.Up)
                {
                    xView.xInputHelper.Up.bPressed = false;
                    xView.xInputHelper.Up.bDown = true;

                    xView.xEntity.xInput.bMoveUp = false;

                    xView.xEntity.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (xPhasingField.byDirectionOverride == (byte)Entity.Direction.Right)
                {
                    xView.xInputHelper.Right.bPressed = false;
                    xView.xInputHelper.Right.bDown = true;

                    xView.xEntity.xInput.bMoveRight = false;

                    xView.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
        }

        /// <summary>
        /// Transitions our game into the given level partition.
        /// </summary>
        /// <param name="xPart">The partition to enter.</param>
        public void _Level_EnterPartition(Level.LevelPartition xPart)
        {
            // The partition's reverb enum is passed to the sound system as an int.
            xSoundSystem.SetReverb((int)xPart.enReverbSetting);

            //change our music fade
            if (xSoundSystem.bAutoSwitchIndoorVolume)
            {
                // The indoor/outdoor music modifier is only changed when automatic switching is
                // on. It is 0.7 for low-volume partitions and 1 otherwise.
                if (xPart.bLowMusicVolume)
                {
                    xSoundSystem.xMusicVolumeMods.fIndoorsOutdorsFadeMod = .7f;
                }
                else
                {
                    xSoundSystem.xMusicVolumeMods.fIndoorsOutdorsFadeMod = 1f;
                }
            }
            // The overlay colour is copied to the level whether or not the music modifier changed.
            xLevelMaster.xCurrentLevel.cDark = xPart.cOverlayColor;
        }

        /// <summary>
        /// Only the local player's journal gets the map; pickups by other players are ignored here.
        /// </summary>
        public void _TreasureMap_CreateMapEntry(ItemCodex.ItemTypes enItem, PlayerView xPlayer)
        {
            if (xPlayer == xLocalPlayer)
            {
                this._TreasureMap_RegisterMap(TreasureMapEntry.ItemTypeToMapID(enItem));
            }
        }

        public void _TreasureMap_RegisterMap(TreasureMapEntry.TreasureMapID enMapID)
        {
            // The discovery trigger fires before the duplicate check, so registering a map the
            // player already has still raises it.
            _Trigger_HandleTriggerEvent(FlagCodex.FlagID._Global_DiscoveredTreasureMap_);

            //always insert in order of enumeration value, as in the journal! Thus, we have to locate appropriate index first
            int iIndex = xLocalPlayer.xJournalInfo.lxTreasureMaps.Count;
            // The id is compared as ushort so entries stay sorted by enum value. For example,
            // inserting 6 into ids 2, 5, 9 stops at index 2 (6 < 9) and gives 2, 5, 6, 9. Because
            // the list is sorted, an equal id is always met before any larger one, so a duplicate
            // returns before insertion.
            ushort usMapID = (ushort)enMapID;
            for (int i = 0; i < xLocalPlayer.xJournalInfo.lxTreasureMaps.Count; i++)
            {
                if (xLocalPlayer.xJournalInfo.lxTreasureMaps[i].enMapID == enMapID)
                    return;

                if (usMapID < (ushort)xLocalPlayer.xJournalInfo.lxTreasureMaps[i].enMapID)
                {
                    iIndex = i;
                    break;
                }
            }
            // If no larger id is found, iIndex keeps its starting value of Count and the entry is
            // appended at the end.
            xLocalPlayer.xJournalInfo.lxTreasureMaps.Insert(iIndex, TreasureMapEntry.GetTreasureMapEntry(enMapID));
        }

        /// <summary>
        /// Digging is handled only for the local player, and only the first zone map close enough
        /// to the player is uncovered.
        /// </summary>
        public void _TreasureMap_UncoverTreasure(PlayerView xView)
        {
            if (xView != xLocalPlayer)
                return;

            for (int i = 0; i < xLocalPlayer.xJournalInfo.lxTreasureMapsInZone.Count; i++)
            {
                TreasureMapEntry xEntry = xLocalPlayer.xJournalInfo.lxTreasureMapsInZone[i];

                // The player position is tested against the buried position with 4f passed for
                // both sizes.
                if (Utility.CheckCircularCollisionAgainstPosition(xView.xEntity.xTransform.v2Pos, xEntry.v2BuriedPos, 4f, 4f))
                {
                    // The map's render component is unregistered and removed from the level
                    // dictionary, so the marker stops drawing. The entry then moves from the zone
                    // list to the found list.
                    xRenderMaster.UnregisterRenderComponenent(xLevelMaster.xCurrentLevel.dxxTreasureMapRCs[xEntry]);
                    xLevelMaster.xCurrentLevel.dxxTreasureMapRCs.Remove(xEntry);

                    xLocalPlayer.xJournalInfo.lxTreasureMapsInZone.Remove(xEntry);
                    xLocalPlayer.xJournalInfo.lenFoundTreasures.Add(xEntry.enMapID);

                    _TreasureMap_VisualStuff(xView, xEntry);

                    ItemCodex.ItemTypes enItem;
                    ItemCodex.ItemTypes enFake;

                    int iMoney;

                    // The reward type picks the grant. Item rewards pick up enType, fake item
                    // rewards pick up enReal, and coin rewards add money and refresh the gold
                    // display.
                    if (xEntry.xReward is Trophies.ItemReward)
                    {
                        enItem = (xEntry.xReward as Trophies.ItemReward).enType;
                        this._Item_PickUp(enItem, xView, true);
                    }
                    else if (xEntry.xReward is Trophies.FakeItemReward)
                    {
                        enFake = (xEntry.xReward as Trophies.FakeItemReward).enReal;
                        this._Item_PickUp(enFake, xView, true);
                    }
                    else if (xEntry.xReward is Trophies.CoinReward)
                    {
                        iMoney = (xEntry.xReward as Trophies.CoinReward).iAmount;
                        xView.xInventory.AddMoney(iMoney);

                        xView.xGUIStuff.RefreshGoldTimer();
                    }

                    if (xEntry.enFlag != FlagCodex.FlagID.Null)
                    {
                        // The flag runs here unless this machine is a client and the entry does
                        // not ask to run it locally. In that case it is sent to the server
                        // instead.
                        if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client ||
                            xEntry.bRunFlagLocally)
                        {
                            this._Trigger_HandleTriggerEvent(xEntry.enFlag, xEntry.bySubFlag);
                        }
                        else
                        {
                            this._Trigger_SendFlagToServer(xEntry.enFlag, xEntry.bySubFlag);
                        }
                    }

                    //for servers : send a message to all clients to uncover it too
                    if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        foreach (PlayerView xRecipient in dixPlayers.Values)
                        {
                            if (xRecipient != xLocalPlayer)
                            {
                                byte byTreatWell = 63;
                                OutMessage xMessage = _Network_CreateMessage();
                                xMessage.Write(byTreatWell);
                                xMessage.Write((byte)1);
                                // The map id is written as an int that holds its ushort value.
                                xMessage.Write((int)((ushort)xEntry.enMapID));
                                xMessage.Write(xLocalPlayer.iConnectionIdentifier);

                                _Network_SendMessage(xMessage, xRecipient, 12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                            }
                        }
                    }
                    else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        byte byTreatWell = 63;
                        OutMessage xMessage = _Network_CreateMessage();
                        xMessage.Write(byTreatWell);
                        xMessage.Write((byte)1);
                        xMessage.Write((int)((ushort)xEntry.enMapID)); //enumvalue == MapID

                        _Network_SendMessage(xMessage, 12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                    // The loop stops after one treasure, which also keeps the index loop valid
                    // after the Remove on lxTreasureMapsInZone above.
                    break;
                }
            }
        }

        public void _TreasureMap_VisualStuff(PlayerView xView, TreasureMapEntry xEntry)
        {
            // This map shows no notice image when dug up.
            if(xEntry.enMapID == TreasureMapEntry.TreasureMapID.SpecialMap02_Tessen)
            {
                return;
            }

            // The notice image follows the reward kind: the item for item rewards, the real item
            // for fake ones, and a coin purse for coin rewards. Any other reward type shows
            // nothing.
            if (xEntry.xReward is Trophies.ItemReward)
            {
                ItemCodex.ItemTypes enItem = (xEntry.xReward as Trophies.ItemReward).enType;

                this._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos,
                    enItem, NoticeImage.ItemNoticeType.Digging));
            }
            else if (xEntry.xReward is Trophies.FakeItemReward)
            {
                ItemCodex.ItemTypes enFake = (xEntry.xReward as Trophies.FakeItemReward).enReal;

                this._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos,
                    enFake, NoticeImage.ItemNoticeType.Digging));
            }
            else if (xEntry.xReward is Trophies.CoinReward)
            {
                this._EffectMaster_AddEffect(new NoticeImage(xView.xEntity.xTransform.v2Pos,
                    ItemCodex.ItemTypes._Special_CoinPurseA, NoticeImage.ItemNoticeType.Digging));
            }
        }
    }
}
