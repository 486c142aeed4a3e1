/*
 * Runs on the host and turns one incoming client message into changes to the game world, often
 * forwarding the result to the other clients. _Network_ParseClientMessage first peeks at the type
 * byte. It drops the message unless this instance is the server or is replaying a server
 * recording, and it filters out unknown connections and messages that arrive while game logic is
 * paused. It then unwraps an optional checksum byte and branches on the type in one long if-else
 * chain, reading each payload field in the exact order the sender wrote it. The join request is
 * the largest branch: it rejects or accepts the join, builds a PlayerView from the payload, sends
 * the newcomer three world-state messages and only then registers the view in dixPlayers. All
 * branches share the Game1 state (dixPlayers keyed by connection id, the entity dictionaries,
 * xNetworkInfo and the session data), and any exception is logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Lidgren.Network;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Server message parsing

        /// <summary>
        /// Returns false in just two cases: a movement message that was buffered while logic is
        /// paused, and an arena replay relay that arrives while a replay is already being sent.
        /// Every other outcome returns true, including ignored, part-read and failing messages.
        /// msg.iConnectionIdentifier names the sender and is the key into dixPlayers; during a
        /// Steam join it is overwritten with a newly drawn id.
        /// </summary>
        public bool _Network_ParseClientMessage(InMessage msg)
        {
            // Shared by many branches for the outgoing reply or relay. Each branch assigns a fresh
            // message from _Network_CreateMessage before writing, so no content carries over
            // between uses.
            OutMessage om;

            // Context text for the error log written in the catch block. Only the
            // dynamic-interaction branch adds to it, appending message length, object id and
            // roguelike details, so a logged failure there shows more than this default.
            string currentMessage = "SN";
            // True while a replay plays back a session recorded in the server role. Such a replay
            // feeds the recorded client messages through this same parser.
            bool bIsReplay = (CAS.PlayingReplay != null && xNetworkInfo.enReplayOverride_TrueRole == NetworkHelperInterface.NetworkRole.Server);

            // A client, or a replay of a client session, returns straight away and leaves the
            // message unread; only the host applies client input.
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server && !bIsReplay)
                return true;

            // An empty message has no type byte to peek at, so it is dropped before PeekByte would
            // fail.
            if (msg.BaseStream.Length < 1)
                return true;

            // PeekByte does not advance the stream, so the gates below can judge the type without
            // consuming it. The type byte is read for real only after the checksum unwrap.
            byte byMessageType = msg.PeekByte();

            try
            {
                // Logging is gated by the release debug flag "log network" and tags each type with
                // the frame counter iTrueFrameUpdates, so bursts of messages can be matched to
                // frames.
                if (CAS.IsDebugFlagSet_Release("log network"))
                    SoG.Log.AddLine(iTrueFrameUpdates + ": messagetype " + byMessageType);

                if (!bIsReplay)
                {
                    // Until a connection has a PlayerView, it may send only the three handshake
                    // types: ReceivePassword (the version check), ConnectRequestResponse (the
                    // password check) and RequestToConnect (which creates the view). Anything else
                    // from an unknown connection is dropped, so later branches can assume the
                    // sender is known.
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier) && byMessageType != NetworkMessage.MessageTypes.RequestToConnect
                        && byMessageType != NetworkMessage.MessageTypes.ConnectRequestResponse && byMessageType != NetworkMessage.MessageTypes.ReceivePassword)
                        return true;
                    // When logic is not being updated, only state transitions, update-timer pings
                    // and checksum-wrapped messages get through. The gate looks only at the outer
                    // type byte, so a MessageChecksumControl wrapper passes whatever it carries.
                    if (!_State_ShouldUpdateLogic() && byMessageType != NetworkMessage.MessageTypes.TransitionState
                        && byMessageType != NetworkMessage.MessageTypes.PlayerUpdateTimer
                        && byMessageType != NetworkMessage.MessageTypes.MessageChecksumControl)
                    {
                        // Movement is not thrown away during a pause. The whole message goes into
                        // lxMessageBuffer and false is returned instead of true, marking it as
                        // deferred; every other type is dropped.
                        if (byMessageType == NetworkMessage.MessageTypes.PlayerMovementMessage)
                        {
                            xNetworkInfo.lxMessageBuffer.Add(msg);
                            return false;
                        }
                        return true;
                    }
                }

                //If checksum message, remove for now to preserve structures in file
                if (byMessageType == NetworkMessage.MessageTypes.MessageChecksumControl)
                {
                    // A checksum wrapper is one extra leading byte. Example: for the bytes
                    // [MessageChecksumControl, PlayerChangesPerks, …], this read skips the wrapper
                    // and the peek yields PlayerChangesPerks, which the next read then consumes,
                    // leaving the stream at the perk payload. The PlayerChangesPerks relay further
                    // down writes this same layout.
                    msg.ReadByte();
                    byMessageType = msg.PeekByte();
                }

                // Consumes the type byte, so every branch below starts at its own payload.
                msg.ReadByte();

                if (bIsReplay)
                {
                    // Replay playback handles only text messages and MetaByteMessage wrappers;
                    // recorded input of any other type is ignored.
                    if (byMessageType != NetworkMessage.MessageTypes.MetaByteMessage && byMessageType != NetworkMessage.MessageTypes._TextMessage)
                        return true;

                    // A MetaByteMessage carries the real type in its next byte, so the type is
                    // replaced here and the chosen branch reads on from after that byte.
                    if (byMessageType == NetworkMessage.MessageTypes.MetaByteMessage)
                        byMessageType = msg.ReadByte();
                }

                #region Player Movement Message
                if (byMessageType == NetworkMessage.MessageTypes.PlayerMovementMessage)
                {
                    // Movement input is ignored while a cutscene runs, so clients cannot move
                    // their server-side entity during one.
                    if (xCutsceneMaster.bInCutscene)
                        return true;

                    // Checked again here because the known-connection gate above is skipped in
                    // replay mode.
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;

                    Vector2 v2NewPos;

                    // The level decides the encoding of the client position: signed 16-bit covers
                    // -32768 to 32767, while unsigned 16-bit covers 0 to 65535 for levels with
                    // larger coordinates. Client and server must agree on this flag, or every
                    // later field is misread.
                    if (!xLevelMaster.xCurrentLevel.bUseUshortForClientPositions)
                        v2NewPos = new Vector2(msg.ReadInt16(), msg.ReadInt16());
                    else
                    {
                        v2NewPos = new Vector2(msg.ReadUInt16(), msg.ReadUInt16());
                    }

                    // Movement updates are applied to the sender's own PlayerView, found by the
                    // connection id.
                    PlayerView xPlayerView = dixPlayers[msg.iConnectionIdentifier];

                    // The message is abandoned part-read while the player is in a light shift or
                    // while iServerIgnoreInput counts down. No other byte of it is used.
                    if (xPlayerView.xEntity.InLightShift || xPlayerView.xEntity.iServerIgnoreInput > 0)
                        return true;

                    // subMsg encodes the action. For 0 to 13 and 20 to 27, even codes are presses
                    // and odd codes are releases. 14 and 15 fire and release a spell, 16 to 19
                    // raise the shield, and 100 to 103 choose a dead-state animation.
                    byte subMsg = msg.ReadByte();

                    // The reported position is trusted only for even codes, which include every
                    // press, and only when the entity is not phasing and byLightShiftDir is 4.
                    // Releases never move the entity.
                    if (xPlayerView.xEntity.iPhasing <= 0 && xPlayerView.xEntity.byLightShiftDir == 4 && subMsg % 2 == 0)
                    {
                        xPlayerView.xEntity.xTransform.SetBoth(v2NewPos);
                    }

                    // Each press or release is replayed into the view's input helper, so the
                    // server simulates this player as if the buttons were local.
                    switch (subMsg)
                    {
                        case 0: xPlayerView.xInputHelper.Up.Pressed(); break;
                        case 1: xPlayerView.xInputHelper.Up.Released(); break;

                        case 2: xPlayerView.xInputHelper.Right.Pressed(); break;
                        case 3: xPlayerView.xInputHelper.Right.Released(); break;

                        case 4: xPlayerView.xInputHelper.Down.Pressed(); break;
                        case 5: xPlayerView.xInputHelper.Down.Released(); break;

                        case 6: xPlayerView.xInputHelper.Left.Pressed(); break;
                        case 7: xPlayerView.xInputHelper.Left.Released(); break;

                        case 8: xPlayerView.xInputHelper.Attack.Pressed(); break;
                        case 9: xPlayerView.xInputHelper.Attack.Released(); break;

                        case 10: xPlayerView.xInputHelper.Shield.Pressed(); break;
                        case 11: xPlayerView.xInputHelper.Shield.Released(); break;

                        case 12: xPlayerView.xInputHelper.Action.Pressed(); break;
                        case 13: xPlayerView.xInputHelper.Action.Released(); break;

                        // Codes 20 to 27 drive the same four directions as 0 to 7 but also carry a
                        // slipping vector, which is read further down.
                        case 20: xPlayerView.xInputHelper.Up.Pressed(); break;
                        case 21: xPlayerView.xInputHelper.Up.Released(); break;
                        case 22: xPlayerView.xInputHelper.Right.Pressed(); break;
                        case 23: xPlayerView.xInputHelper.Right.Released(); break;
                        case 24: xPlayerView.xInputHelper.Down.Pressed(); break;
                        case 25: xPlayerView.xInputHelper.Down.Released(); break;
                        case 26: xPlayerView.xInputHelper.Left.Pressed(); break;
                        case 27: xPlayerView.xInputHelper.Left.Released(); break;


                        // Codes 100 to 103 play animation 1900 plus (code - 100), and only for a
                        // dead player. A living player sees no change, though the direction byte
                        // is still read below.
                        case 100:
                            if (xPlayerView.xViewStats.bIsDead)
                                xPlayerView.xEntity.xRenderComponent.SwitchAnimation(1900, Animation.CancelOptions.IgnoreIfPlaying);
                            break;
                        case 101:
                            if (xPlayerView.xViewStats.bIsDead)
                                xPlayerView.xEntity.xRenderComponent.SwitchAnimation(1901, Animation.CancelOptions.IgnoreIfPlaying);
                            break;
                        case 102:
                            if (xPlayerView.xViewStats.bIsDead)
                                xPlayerView.xEntity.xRenderComponent.SwitchAnimation(1902, Animation.CancelOptions.IgnoreIfPlaying);
                            break;
                        case 103:
                            if (xPlayerView.xViewStats.bIsDead)
                                xPlayerView.xEntity.xRenderComponent.SwitchAnimation(1903, Animation.CancelOptions.IgnoreIfPlaying);
                            break;

                        // Codes 14 to 19 change no button here; their payload is handled in the
                        // branches after the switch.
                        case 14: break;
                        case 15: break;
                        case 16: break;
                        case 17: break;
                        case 18: break;
                        case 19: break;
                    }

                    // Every code from 8 up carries a direction byte right after the code, read
                    // here before the code-specific fields. For 9 to 13 and 100 to 103 this byte
                    // is the whole remaining payload.
                    if (subMsg >= 8)
                    {
                        xPlayerView.xEntity.byAnimationDirection = msg.ReadByte();

                        if (subMsg == 8)
                        {
                            // Attack press: the attack is marked cancelable, then the weapon the
                            // client attacked with is read as an int32 item type.
                            xPlayerView.xEntity.bAttackCancelable = true;

                            ItemCodex.ItemTypes enItemType = (ItemCodex.ItemTypes)msg.ReadInt32();

                            // The client's weapon is re-equipped on the server only when none is
                            // buffered or the type differs, so repeated attacks with the same
                            // weapon skip the equip and asset load.
                            if (xPlayerView.xEquipment.xBufferWeapon == null || enItemType != xPlayerView.xEquipment.xBufferWeapon.enItemType)
                            {
                                _Item_Equipped(enItemType, xPlayerView, false);
                                // The assets are loaded for the buffered weapon as it stands after
                                // the equip call.
                                xWeaponAssetLibrary.LoadAssets(xPlayerView.xEquipment.xBufferWeapon.enItemType);
                            }

                            // The client spell id byte is present only when the buffered weapon
                            // has an auto-attack spell. This condition must match the sender's, or
                            // the byte is left unread or read from the wrong place.
                            if (xPlayerView.xEquipment.xBufferWeapon.enAutoAttackSpell != WeaponInfo.AutoAttackSpell.NONE)
                                xPlayerView.xEntity.byBufferedClientSpellIDForWand = msg.ReadByte();
                        }
                        // Check spells now
                        else if (subMsg == 14)// Fire spell
                        {
                            // Spell-fire payload, in order: ushort spell type, int32 weapon item
                            // type (which replaces the buffered weapon), and a byte client id.
                            SpellCodex.SpellTypes enSpellType = (SpellCodex.SpellTypes)msg.ReadUInt16();
                            xPlayerView.xEquipment.xBufferWeapon = WeaponCodex.GetWeaponInfo((ItemCodex.ItemTypes)msg.ReadInt32());
                            byte byClientID = msg.ReadByte();

                            // A new activation is taken from the spell description and tied to the
                            // sender's view before it is activated, so the cast belongs to the
                            // remote player and not the host.
                            ISpellActivation iActivation = SpellCodex.GetSpellDescription(enSpellType).GetActivation();
                            iActivation.xOwnerView = xPlayerView;

                            // A cast state of 1 is the normal cast. A pending perfect-guard bonus
                            // upgrades it to 3.
                            int iSpellCastState = 1;

                            if (xPlayerView.xEntity.xBaseStats.iPerfectGuardBonus > 0)
                            {
                                // A perfect-guard bonus is spent by exactly one cast: it is marked
                                // as activated, reset to 0 and signalled with a flash.
                                xPlayerView.xEntity.xBaseStats.bPerfectGuardBonusActivated = true;
                                iSpellCastState = 3;
                                xPlayerView.xEntity.xBaseStats.iPerfectGuardBonus = 0;
                                xPlayerView.xEntity.SetWhateverFlash(15, 5);
                            }

                            // Activation may create xCurrentSpellCharge, which is checked right
                            // after.
                            _Skill_ActivateSkill(xPlayerView, iActivation, enSpellType, iSpellCastState);

                            // When a charge exists, it remembers the client's id for the cast, so
                            // the spell can be matched to the client's local prediction.
                            if (xPlayerView.xEntity.xCurrentSpellCharge != null)
                                xPlayerView.xEntity.xCurrentSpellCharge.byClientIDForTemporarySpell = byClientID;
                        }
                        else if (subMsg == 15)
                        {
                            // Spell-release payload: ushort spell, charge-level byte, int32 weapon
                            // item type, then a float rotation only for WindSlice and two ushorts
                            // only for the two-handed throw.
                            SpellCodex.SpellTypes enSpellType = (SpellCodex.SpellTypes)msg.ReadUInt16();
                            byte byChargeLevel = msg.ReadByte();

                            xPlayerView.xEquipment.xBufferWeapon = WeaponCodex.GetWeaponInfo((ItemCodex.ItemTypes)msg.ReadInt32());
                            float fCircularProjectileRotation = 0;
                            // The WindSlice rotation is read before the charge check, so it is
                            // consumed even when the release is ignored.
                            if (enSpellType == SpellCodex.SpellTypes._Magic_Wind_WindSlice)
                                fCircularProjectileRotation = msg.ReadSingle();


                            // The release counts only when it matches the spell currently
                            // charging. A stale or mismatched release changes nothing, and the
                            // throw target is then left unread.
                            if (xPlayerView.xEntity.xCurrentSpellCharge != null && enSpellType == xPlayerView.xEntity.xCurrentSpellCharge.enBaseSpell)
                            {
                                if (CAS.DebugAssert(true))
                                    CAS.AddChatMessage("Gotten level: " + byChargeLevel + ", " + CAS.RandomInVisual.Next(1000));

                                // The server adopts the charge level reported by the client
                                // instead of the level from its own timing.
                                xPlayerView.xEntity.xCurrentSpellCharge.iChargeLevel = byChargeLevel;

                                if (xPlayerView.xEntity.xCurrentSpellCharge.enBaseSpell == SpellCodex.SpellTypes._Magic_Wind_WindSlice)
                                    ((xPlayerView.xEntity.xCurrentSpellCharge as WindSliceSpellCharge)).fRotation = fCircularProjectileRotation;
                                else if (xPlayerView.xEntity.xCurrentSpellCharge.enBaseSpell == SpellCodex.SpellTypes._Skill_TwoHanded_Throw)
                                {
                                    // Throw target: a vector of (0,0) means the client sent no
                                    // target override, so the target effect keeps its current
                                    // place.
                                    Vector2 v2TargetPosMod = new Vector2(msg.ReadUInt16(), msg.ReadUInt16());

                                    if (v2TargetPosMod != Vector2.Zero)
                                        ((xPlayerView.xEntity.xCurrentSpellCharge as ThrowSpellCharge)).xTargetEffect.xRenderComponent.xTransform.SetBoth(v2TargetPosMod);

                                }



                                // A charge whose startup has finished releases at once. One still
                                // in startup only records bButtonReleased.
                                if (xPlayerView.xEntity.xCurrentSpellCharge.bStartupOver)
                                    xPlayerView.xEntity.xCurrentSpellCharge.Release();
                                else
                                    xPlayerView.xEntity.xCurrentSpellCharge.bButtonReleased = true;
                            }
                        }
                        else if (subMsg >= 16 && subMsg <= 19)
                        {
                            // Shield codes 16 to 19 are ignored for a dead player, and the rest of
                            // the message is dropped.
                            if (xPlayerView.xViewStats.bIsDead)
                                return true;

                            // The client's animation progress byte is copied into fPassedTicks
                            // after the restart, so the server's shield animation lines up with
                            // the client's frame.
                            byte byAnim = msg.ReadByte();

                            // The shield animation id is the code itself, 16 to 19.
                            xPlayerView.xEntity.xRenderComponent.SwitchAnimation(subMsg, Animation.CancelOptions.RestartIfPlaying);
                            xPlayerView.xEntity.xRenderComponent.fPassedTicks = byAnim;
                            xPlayerView.xEntity.bShieldUp = true;

                            // With the BasicAttacksAddWindupChargesThatDetonate badge, raising the
                            // shield also detonates the stored windup charges.
                            if (xPlayerView.xEquipment.HasBadge(PinCodex.PinType.BasicAttacksAddWindupChargesThatDetonate))
                                xPlayerView.xEntity.DetonateWindupCharges();
                        }
                        else if (subMsg >= 20 && subMsg <= 27)
                        {
                            // Codes 20 to 27 end with two floats, copied as the constant slipping
                            // vector of the entity.
                            Vector2 v2ConstantSlipping = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                            xPlayerView.xEntity.v2Slipping = v2ConstantSlipping;
                        }
                    }
                }
                #endregion

                else if (byMessageType == 5)
                {
                    _Network_OnClientAllSynched(msg);
                }
                #region Player Connect
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerConnect)
                {
                    // PlayerConnect marks the sender as initialized to the server. An unknown
                    // sender only changes the status text.
                    xNetworkInfo.sMessage = "Client Synched!";
                    if (dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        dixPlayers[msg.iConnectionIdentifier].bInitializedToServer = true;

                    // In Evergrind City main, when its bagman exists and the chemist NPC is
                    // missing, the bagman's check counter is set to 60, so the check runs again
                    // once a client has connected.
                    if (xStateMaster.enGameState == StateMaster.GameStates.InGame && CAS.CurrentZone == Level.ZoneEnum.EvergrindCity_Main)
                    {
                        Bagmen.EverGrindBagman xBagman = _EntityMaster_GetBagmanOfType<Bagmen.EverGrindBagman>();
                        if (xBagman != null)
                        {
                            if (CAS.GetNamedEntity(NPCCodex.NPCTypes.Evergrind_Scientist_Chemist) == null)
                            {
                                xBagman.byCheckForKimIn = 60;
                            }
                        }
                    }
                }
                #endregion
                #region Request To Connect
                else if (byMessageType == NetworkMessage.MessageTypes.RequestToConnect)   //Time to do some queries
                {
                    #region Get Message Level

                    // 0 means the join may go ahead; any other value picks the rejection reply
                    // below.
                    byte byFailureReason = 0;

                    // The player count includes pending connections from ServerHelper, but not the
                    // requester itself, matched by Lidgren unique identifier or by Steam id.
                    // Example: host plus one client in dixPlayers (2) plus one other pending
                    // player gives 3, so the join proceeds; a second other pending player would
                    // make 4 and reject it.
                    int iNumConnectedClients = dixPlayers.Count;

                    foreach (ServerHelper.ConnectingPlayer xPlayer in xNetworkInfo.xServerHelper.lxConnectingPlayers)
                    {
                        if (CAS.NetworkType == NetworkType.Lidgren)
                        {
                            if (xPlayer.xConnection.RemoteUniqueIdentifier != msg.iConnectionIdentifier)
                                iNumConnectedClients++;
                        }
                        else if (CAS.NetworkType == NetworkType.Steam)
                        {
                            if (xPlayer.xSteamID.m_SteamID != msg.SteamID.m_SteamID)
                                iNumConnectedClients++;
                        }
                    }

                    // The checks run in priority order and the first match wins, so a join
                    // attempted during a cutscene reports reason 1 even when the server is also
                    // full.
                    if (xCutsceneMaster.bInCutscene)
                    {
                        byFailureReason = 1; //During cutscene
                    }
                    else if (iNumConnectedClients >= 4)
                    {
                        byFailureReason = 2; //too many guys here
                    }
                    else if (xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen)
                    {
                        byFailureReason = 3; //during game over screen
                    }
                    else if (xLocalPlayer.xEntity.bInLockedState || xLevelMaster.xZoningHelper.IsZoning)
                    {
                        // A locked local player or a zone change in progress blocks joins. Reason
                        // 4 has no reply branch of its own, so it falls into the final else and
                        // reaches the client as code 200.
                        byFailureReason = 4; //During locked state
                    }
                    else if (CAS.GameMode == StateMaster.GameModes.RogueLike
                        && xStateMaster.enGameState != StateMaster.GameStates.MainMenu && xLevelMaster.xCurrentLevel != null && xLevelMaster.xCurrentLevel.enZone != Level.ZoneEnum.RogueLike_NewArcadia)
                    {
                        // In roguelike mode, joins are refused once in game unless the current
                        // zone is RogueLike_NewArcadia; on the main menu, or with no level loaded,
                        // they are allowed.
                        byFailureReason = 5;
                    }
                    else if (xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Contains("Event"))
                    {
                        // A guard named "Event" gets its own reason. Any other temporary guard
                        // falls to the catch-all 199.
                        byFailureReason = 12;
                    }
                    else if (xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Count > 0)
                    {
                        byFailureReason = 199;
                    }
                    else if (xNetworkInfo.xServerHelper.byNoConnect > 0)
                    {
                        // byNoConnect is passed through as the reason itself. Values 10 and 11
                        // have reply branches below, while any value without one gets code 200.
                        byFailureReason = xNetworkInfo.xServerHelper.byNoConnect;
                    }

                    // A rejection reply is PasswordControl, then the byte 2, then a client-facing
                    // code, and the host also gets a chat notice. Reason-to-code mapping: 1→0,
                    // 2→1, 3→2, 5→3, 10→10, 11→11, 12→12, anything else (including 4 and 199)→200.
                    if (byFailureReason > 0)
                    {
                        om = _Network_CreateMessage();
                        om.Write(NetworkMessage.MessageTypes.PasswordControl);

                        if (byFailureReason == 1)
                        {
                            om.Write((byte)2);
                            om.Write((byte)0);
                            xNetworkInfo.xChatWindow.AddMessage(new ChatMessage("A client tried to connect but was rejected due to cutscene", Color.LightSkyBlue), true);
                        }
                        else if (byFailureReason == 2)
                        {
                            om.Write((byte)2);
                            om.Write((byte)1);
                            xNetworkInfo.xChatWindow.AddMessage(new ChatMessage("A client tried to connect but was rejected due to the server being full", Color.LightSkyBlue), true);
                        }
                        else if (byFailureReason == 3)
                        {
                            om.Write((byte)2);
                            om.Write((byte)2);
                            xNetworkInfo.xChatWindow.AddMessage(new ChatMessage("A client tried to connect but was rejected due to you being dead", Color.LightSkyBlue), true);
                        }
                        else if (byFailureReason == 5)
                        {
                            om.Write((byte)2);
                            om.Write((byte)3);
                            xNetworkInfo.xChatWindow.AddMessage(new ChatMessage("A client tried to connect but was rejected since you're not in Arcadia", Color.LightSkyBlue), true);
                        }
                        else if (byFailureReason == 10)
                        {
                            om.Write((byte)2);
                            om.Write((byte)10);
                            xNetworkInfo.xChatWindow.AddMessage(new ChatMessage("A client tried to connect but failed since you're currently running a challenge", Color.LightSkyBlue), true);
                        }
                        else if (byFailureReason == 11)
                        {
                            om.Write((byte)2);
                            om.Write((byte)11);
                            xNetworkInfo.xChatWindow.AddMessage(new ChatMessage("A client tried to connect but was rejected due to whatever reason", Color.LightSkyBlue), true);
                        }
                        else if (byFailureReason == 12)
                        {
                            om.Write((byte)2);
                            om.Write((byte)12);
                            xNetworkInfo.xChatWindow.AddMessage(new ChatMessage("A client tried to connect but was rejected since you're currently in an event", Color.LightSkyBlue), true);
                        }
                        else //199/else
                        {
                            // Catch-all for reasons with no branch of their own: 4, 199 and any
                            // other byNoConnect value.
                            om.Write((byte)2);
                            om.Write((byte)200);
                            xNetworkInfo.xChatWindow.AddMessage(new ChatMessage("A client tried to connect but was rejected due to whatever reason", Color.LightSkyBlue), true);
                        }
                        // The reply goes through the overload that takes the incoming message.
                        // Returning here means nothing is read from the join payload and no
                        // PlayerView is created.
                        _Network_SendMessage(om, msg);
                        return true;
                    }
                    #endregion

                    // bSpotFree is true only on the main menu. It then skips the spawn placement
                    // below and makes the init message send 0 for each player's collider layers.
                    bool bSpotFree = false;
                    if (xStateMaster.enGameState == StateMaster.GameStates.MainMenu)
                        bSpotFree = true;

                    // On Lidgren, the connection's unique identifier becomes the player id as it
                    // is.
                    long iID = msg.iConnectionIdentifier;

									if (enNetworkType == NetworkType.Steam)
									{
										// On Steam, a new id is drawn from NextDouble() *
										// long.MaxValue, so it lies between 0 and long.MaxValue.
										// The SteamID-to-id map records it so later messages from
										// this Steam user can be translated.
										iID = (long)((new Random()).NextDouble() * long.MaxValue);
										xNetworkInfo.diiSteamIDToConnectionID[msg.SteamID.m_SteamID] = iID;

										// Overwriting the message's identifier makes every later
										// use in this branch (the init messages, the new-client
										// notices and the dixPlayers lookups) see the new id and
										// not the Steam-side one.
										msg.iConnectionIdentifier = iID;
									}

                    PlayerView xNewView = new PlayerView(iID);

                    #region Change appearance
                    // The new player's screen name is shown for a count of 200.
                    xNewView.xGUIStuff.iDisplayScreenName = 200;

                    byte byNum = 0;

                    // Collects each player number in use on the server. The loop below then takes
                    // the lowest free one.
                    List<byte> lbyUsedNumbers = new List<byte>();

                    foreach (KeyValuePair<long, PlayerView> entry in dixPlayers)
                    {
                        if (!lbyUsedNumbers.Contains(entry.Value.xEntity.byPlayerNumberOnServer))
                            lbyUsedNumbers.Add(entry.Value.xEntity.byPlayerNumberOnServer);
                    }

                    // Starts at 0 and counts up until the number is unused. Example: numbers {0,
                    // 1, 3} in use gives 2; numbers {0, 1} gives 2; with no players at all, 0 is
                    // free at once.
                    bool bPlayerNumberSuccess = !lbyUsedNumbers.Contains(byNum);
                    while (!bPlayerNumberSuccess)
                    {
                        byNum++;
                        bPlayerNumberSuccess = true;
                        if (lbyUsedNumbers.Contains(byNum))
                            bPlayerNumberSuccess = false;
                    }

                    // The player number picks the named-entity slot, the house bagman id (100 +
                    // number) and the key used in many relayed messages.
                    xNewView.xEntity.byPlayerNumberOnServer = byNum;

                    // Join payload, part one (appearance): int32 hairdo item type, then five
                    // colour bytes in the order hair, skin, poncho, shirt, pants, then a bool for
                    // male. The init messages below write them back in this same order.
                    xNewView.xEquipment.xHairdo = HairdoCodex.GetHairdoInfo((ItemCodex.ItemTypes)msg.ReadInt32());

                    xNewView.xEquipment.xClothingSet = new PlayerPalette.ClothingSet(
                        (PlayerPalette.PonchoColors)msg.ReadByte(),
                        (PlayerPalette.SkinColors)msg.ReadByte(),
                        (PlayerPalette.PonchoColors)msg.ReadByte(),
                        (PlayerPalette.PonchoColors)msg.ReadByte(),
                        (PlayerPalette.PonchoColors)msg.ReadByte());

                    xNewView.xViewStats.bIsMale = (msg.ReadBoolean());
                    #endregion

                    // The view is initialized and refreshed before any equipment is applied, so
                    // the equip calls below work on a set-up entity.
                    _Player_InitPlayerView(xNewView);
                    _Player_RefreshView(xNewView);

                    if (!bSpotFree)
                    {
                        // Placement when not on the main menu. With no level override (a value of
                        // (0,0)), the player spawns at the host's position plus (5,5). Otherwise
                        // it spawns at the override plus (n, n), where n is the count of existing
                        // players: with 2 players and an override of (100,200), the spawn is
                        // (102,202). Both the local and the server position are set.
                        if (xLevelMaster.xCurrentLevel.v2ClientSpawnPosOverride == Vector2.Zero)
                            xNewView.xEntity.xTransform.v2Pos = xNewView.xEntity.xTransform.v2ServerPos = xLocalPlayer.xEntity.xTransform.v2Pos + new Vector2(5, 5);
                        else
                            xNewView.xEntity.xTransform.v2Pos = xNewView.xEntity.xTransform.v2ServerPos = xLevelMaster.xCurrentLevel.v2ClientSpawnPosOverride + new Vector2(dixPlayers.Count, dixPlayers.Count);

                        // Virtual height and collider layers are copied from the host, so the
                        // newcomer collides on the same layer as the host.
                        xNewView.xEntity.xRenderComponent.fVirtualHeight = xLocalPlayer.xEntity.xRenderComponent.fVirtualHeight;
                        xNewView.xEntity.xCollisionComponent.ChangeColliderLayer(xLocalPlayer.xEntity.xCollisionComponent.xMovementCollider.ibitLayers);
                    }

                    // Both weapon slots are cleared so the equip calls below start from nothing.
                    xNewView.xEquipment.xWeapon = null;
                    xNewView.xEquipment.xBufferWeapon = null;
                    // Player number 2 maps to Player03 and 3 to Player04; any other number, 1
                    // included, uses Player02.
                    NPCCodex.NPCTypes eSpotToUse = NPCCodex.NPCTypes.Player02;
                    if (xNewView.xEntity.byPlayerNumberOnServer == 2)
                        eSpotToUse = NPCCodex.NPCTypes.Player03;
                    else if (xNewView.xEntity.byPlayerNumberOnServer == 3)
                        eSpotToUse = NPCCodex.NPCTypes.Player04;

                    // Registering the entity as a named entity lets scripts find the player by the
                    // slot's NPC type.
                    xLevelMaster.denxNamedEntities[eSpotToUse] = xNewView.xEntity;

                    #region Card collection things
                    // Join payload, card album: ushort count, then an int32 enemy type for each
                    // card, each applied as a card bonus.
                    ushort usNumCardsOwned = msg.ReadUInt16();
                    for (int i = 0; i < usNumCardsOwned; i++)
                    {
                        EnemyCodex.EnemyTypes enType = (EnemyCodex.EnemyTypes)msg.ReadInt32();
                        _Cards_AddCardBonusToPlayer(xNewView, enType);
                    }
                    #endregion

                    // Join payload, equipment: hat and facegear, four int32 items equipped to
                    // their default slots, two quickslot items, then the left shoulder. Each field
                    // is read in turn, and the order must match the client's writer.
                    _Item_EquipHatAndFacegear((ItemCodex.ItemTypes)msg.ReadInt32(), (ItemCodex.ItemTypes)msg.ReadInt32(), xNewView);
                    _Item_Equipped((ItemCodex.ItemTypes)msg.ReadInt32(), xNewView, false);
                    _Item_Equipped((ItemCodex.ItemTypes)msg.ReadInt32(), xNewView, false);
                    _Item_Equipped((ItemCodex.ItemTypes)msg.ReadInt32(), xNewView, false);
                    _Item_Equipped((ItemCodex.ItemTypes)msg.ReadInt32(), xNewView, false);
                    _Item_Equipped((ItemCodex.ItemTypes)msg.ReadInt32(), Equipment.EquipSlot.Quickslot01, xNewView, false);
                    _Item_Equipped((ItemCodex.ItemTypes)msg.ReadInt32(), Equipment.EquipSlot.Quickslot02, xNewView, false);
                    _Item_Equipped((ItemCodex.ItemTypes)msg.ReadInt32(), Equipment.EquipSlot.LeftShoulderSlot, xNewView, false);
                    // This int32 is read even when it is not used, so the stream stays aligned.
                    // Despite the variable name, it is equipped into the right shoulder slot.
                    ItemCodex.ItemTypes enHairdoType = (ItemCodex.ItemTypes)msg.ReadInt32();

                    // A double-slot hat style also covers the right shoulder, so this item is
                    // skipped when one is worn.
                    if (xNewView.xEquipment.xHatStyle == null || !xNewView.xEquipment.xHatStyle.bDoubleSlot)
                        _Item_Equipped(enHairdoType, Equipment.EquipSlot.RightShoulderSlot, xNewView, false);

                    // Both bracelet ids are always read; a value of ItemTypes.Null means the slot
                    // is empty and nothing is equipped.
                    ItemCodex.ItemTypes enBracelet1 = (ItemCodex.ItemTypes)msg.ReadInt32();
                    ItemCodex.ItemTypes enBracelet2 = (ItemCodex.ItemTypes)msg.ReadInt32();

                    if (enBracelet1 != ItemCodex.ItemTypes.Null)
                        _Item_Equipped(enBracelet1, Equipment.EquipSlot.Bracelet1, xNewView, false);
                    if (enBracelet2 != ItemCodex.ItemTypes.Null)
                        _Item_Equipped(enBracelet2, Equipment.EquipSlot.Bracelet2, xNewView, false);

                    xNewView.xEquipment.bHideHat = msg.ReadBoolean();
                    xNewView.xEquipment.bHideFacegear = msg.ReadBoolean();

                    // The phase-shift shape byte is stored first and then applied through
                    // _Player_ChangePhaseShiftShape.
                    xNewView.xEntity.byCurrentPhaseShiftShape = msg.ReadByte();
                    _Player_ChangePhaseShiftShape(xNewView, xNewView.xEntity.byCurrentPhaseShiftShape);


                    // Ten quickslots, read by __Network_ReadQuickslot in slot order. The init
                    // messages write the other players' slots back with __Network_WriteQuickslot
                    // in the same order.
                    _Player_EquipNewQuickslot(xNewView, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot1);
                    _Player_EquipNewQuickslot(xNewView, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot2);
                    _Player_EquipNewQuickslot(xNewView, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot3);
                    _Player_EquipNewQuickslot(xNewView, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot4);
                    _Player_EquipNewQuickslot(xNewView, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot5);
                    _Player_EquipNewQuickslot(xNewView, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot6);
                    _Player_EquipNewQuickslot(xNewView, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot7);
                    _Player_EquipNewQuickslot(xNewView, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot8);
                    _Player_EquipNewQuickslot(xNewView, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot9);
                    _Player_EquipNewQuickslot(xNewView, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot10);


                    xNewView.sNetworkNickname = msg.ReadString();



                    // Sync up ally into potions also
                    ushort usTotalPotionLevel = msg.ReadUInt16();
                    // The loop starts at 1, so a total potion level of n applies n - 1 level-up
                    // bonuses. Example: 5 gives 4 bonuses; 0 or 1 gives none.
                    for (int i = 1; i < usTotalPotionLevel; i++)
                    {
                        _Player_ApplyLvUpBonus(xNewView);
                    }
                    // Healing by 1000000 fills the HP raised by the bonuses above.
                    xNewView.xEntity.xBaseStats.HealBaseDamage(1000000);

                    #region  Hack, bring to correct level


                    // Skill levels: byte count, then for each skill a ushort spell and a byte
                    // level, applied as that many single level-ups. Example: (spell, 3) calls
                    // _Skill_LevelUp three times.
                    byte byNumLvledSkills = msg.ReadByte();
                    for (int i = 0; i < byNumLvledSkills; i++)
                    {
                        SpellCodex.SpellTypes enSpell = (SpellCodex.SpellTypes)msg.ReadUInt16();
                        byte byLevel = msg.ReadByte();

                        for (int j = 0; j < byLevel; j++)
                            _Skill_LevelUp(xNewView, enSpell, 0.0);
                    }
                    #endregion
                    #region Pet read
                    // A negative pet value means no active pet. In that case no pet data follows
                    // and only the bHidePet bool is read next.
                    int iPet = msg.ReadInt32();
                    if (iPet >= 0)
                    {
                        xNewView.xEquipment.xActivePet = new PetInfo(xNewView);
                        xNewView.xEquipment.xActivePet.enNPCType = (NPCCodex.NPCTypes)iPet;
                        xNewView.xEquipment.xActivePet.ReadFrom(msg);
                        // The pet's world entity is spawned only while in game; on the main menu
                        // only the PetInfo is kept.
                        if (xStateMaster.enGameState == StateMaster.GameStates.InGame)
                            _Pet_InstantiatePlayerPet(xNewView);
                    }
                    xNewView.xEquipment.bHidePet = msg.ReadBoolean();
                    #endregion

                    // Join payload, roguelike settings: randomize flag, then three ushort perks.
                    xNewView.xViewStats.bRandomizeInRoguelike = msg.ReadBoolean();
                    xNewView.xViewStats.enPerk01 = (RogueLikeMode.Perks)msg.ReadUInt16();
                    xNewView.xViewStats.enPerk02 = (RogueLikeMode.Perks)msg.ReadUInt16();
                    xNewView.xViewStats.enPerk03 = (RogueLikeMode.Perks)msg.ReadUInt16();

                    #region  personal flags/views

                    // Personal flags: ushort count, then a ushort flag id for each.
                    ushort usNumPersonalFlags = msg.ReadUInt16();
                    for (int i = 0; i < usNumPersonalFlags; i++)
                    {
                        xNewView.xJournalInfo.henPersonalFlags.Add((FlagCodex.FlagID)msg.ReadUInt16());
                    }
                    #endregion
                    #region Equip bow

                    // The bow animation set is named by level: level 1 uses "WoodenBow" and any
                    // other level uses "Level" plus the number, for example "Level3".
                    string sBowAnim = "WoodenBow";
                    int iLevel = xNewView.xEntity.BowLevel;
                    if (iLevel != 1)
                        sBowAnim = "Level" + iLevel;
                    _Animations_EquipBowAnimations(xNewView.xEntity.xRenderComponent, sBowAnim);

                    #endregion
                    #region Key/house
                    // The home key is set from the bool both ways, so a stale key is removed when
                    // the client reports none.
                    bool bHasKey = msg.ReadBoolean();
                    if (bHasKey)
                    {
                        xNewView.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey, 1);
                    }
                    else
                        xNewView.xInventory.denxInventory.Remove(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey);

                    // House config: an int32 length, then that many bytes.
                    int iLen = msg.ReadInt32();
                    // A length larger than the bytes left abandons the join quietly. The new view
                    // is not yet in dixPlayers, so nothing has to be undone there.
                    if (iLen > msg.BaseStream.Length - msg.BaseStream.Position)
                        return true;
                    // A length of 0 or less removes the stored house config for this player number
                    // instead.
                    if (iLen > 0)
                    {
                        // The house bytes are copied into a separate stream sized to the length
                        // before they are handed to the session data.
                        MemoryStream ms = new MemoryStream(iLen);
                        BinaryWriter bw = new BinaryWriter(ms);
                        bw.Write(msg.ReadBytes(iLen));
                        xGameSessionData.AddRemoteHouseConfig(xNewView, ms);
                    }
                    else
                        xGameSessionData.RemoveHouseConfig(xNewView.xEntity.byPlayerNumberOnServer);
                    #endregion

                    // Fish read in roguelike mode are kept here so the new-client notices below
                    // can also tell the other players about them.
                    List<ItemCodex.ItemTypes> lenSpecialFish = new List<ItemCodex.ItemTypes>();

                    #region Roguelike data

                    // Roguelike join data (eggs, then fish) is read only in roguelike mode, so the
                    // client must send it under the same condition.
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        #region Get eggs
                        // Carried eggs: byte count, then each egg's own serialized data, read by
                        // the PetEgg constructor.
                        byte byNumCarriedEggs = msg.ReadByte();
                        for (int iViewEggs = 0; iViewEggs < byNumCarriedEggs; iViewEggs++)
                        {
                            PetEgg xEgg = new PetEgg(msg, xNewView.xEntity.byPlayerNumberOnServer, 1000);
                            // At most three eggs hatch at once. Eggs beyond that wait in
                            // lxEggsInServerQueue.
                            if (CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Count < 3)
                            {
                                CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Add(xEgg);

                                // A hatching egg is announced with GetPetRequest, the byte 1,
                                // true, the owner number, the assigned spot and the egg data, on
                                // the reliable ordered StateStuff_4 channel.
                                OutMessage xMsg = _Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, true);
                                xMsg.Write(NetworkMessage.AltCoopCode.GetPetRequest);
                                xMsg.Write((byte)1);
                                xMsg.Write(true);
                                xMsg.Write(xNewView.xEntity.byPlayerNumberOnServer);
                                // The egg gets the free spot nearest its preference as found by
                                // GetFreeEggSpot, and byCurrentSpot keeps it for later init
                                // messages.
                                byte byGetSpot = CAS.WorldRogueLikeData.GetFreeEggSpot(xEgg.byPreferredSpot);
                                xEgg.byCurrentSpot = byGetSpot;
                                xMsg.Write(byGetSpot);
                                xEgg.Write(xMsg);
                                _Network_SendMessage(xMsg, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);

                                // When the Arcadia bagman is present, the egg is also placed in
                                // the world.
                                Bagmen.ArcadiaBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                                if (xBagman != null)
                                    xBagman.CreatePetEgg(xEgg);
                            }
                            else
                            {
                                // A queued egg is not announced now.
                                CAS.RogueLikeSession.lxEggsInServerQueue.Add(xEgg);
                            }

                        }
                        #endregion
                        #region Get fish

                        // The egg counter variable is reused for the fish count: a byte, then an
                        // int32 fish type for each fish.
                        byNumCarriedEggs = msg.ReadByte();
                        // The new view gets a fresh fish set, filled in the loop below.
                        CAS.RogueLikeSession.dxhenFishesInAquarium.Add(xNewView, new HashSet<ItemCodex.ItemTypes>());
                        for (int iView = 0; iView < byNumCarriedEggs; iView++)
                        {
                            var enCarriedFish = (ItemCodex.ItemTypes)msg.ReadInt32();
                            lenSpecialFish.Add(enCarriedFish);
                            CAS.RogueLikeSession.dxhenFishesInAquarium[xNewView].Add(enCarriedFish);
                        }

                        // When showing other players' fish is enabled, the aquarium is cleared and
                        // refilled only if at least one new fish type is missing from the tank.
                        Bagmen.ArcadiaBagman xABagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                        if (xABagman != null && CAS.LocalRogueLikeData.bShowOtherPeoplesFishes)
                        {
                            List<ItemCodex.ItemTypes> lenCurrentFish = new List<ItemCodex.ItemTypes>();
                            foreach (Aquarium.Fish xFish in xABagman.xBigAquarium.lxFishesInTank)
                                lenCurrentFish.Add(xFish.enFishType);
                            bool bRefill = false;
                            foreach (ItemCodex.ItemTypes enNewType in lenSpecialFish)
                                if (!lenCurrentFish.Contains(enNewType))
                                    bRefill = true;

                            if (bRefill)
                            {
                                xABagman.xBigAquarium.ClearAquarium(false);
                                xABagman.FillAquarium();
                            }
                        }


                        #endregion

                    }
                    #endregion
                    #region World data message
                    {
                        // First init message to the newcomer, ServerSendsInitStuff, in this order:
                        // type, difficulty, Steam ids, player number, roguelike block, zone, spawn
                        // data, saved-character block, existing players, host pets, enemies,
                        // items, spells.
                        om = _Network_CreateMessage();
                        byte byMsgType = NetworkMessage.MessageTypes.ServerSendsInitStuff;
                        // Counted before the newcomer is added to dixPlayers, so the player list
                        // below describes only the existing players, host included.
                        int iNumPlayers = dixPlayers.Count;

                        om.Write(byMsgType);
                        om.Write((byte)GameSessionData.iBaseDifficulty);
                        // Steam clients cannot see the id chosen above, so it is sent to them
                        // together with the host's own connection id.
                        if (enNetworkType == NetworkType.Steam)
                        {
                            om.Write(msg.iConnectionIdentifier);						//New peers connection id
                            om.Write(xLocalPlayer.iConnectionIdentifier);				//Servers con ID
                        }
                        om.Write(xNewView.xEntity.byPlayerNumberOnServer);

                        bool bRogueLikeOn = CAS.GameMode == StateMaster.GameModes.RogueLike;
                        // The roguelike bool tells the client whether the block of persistent
                        // roguelike data that follows is present.
                        om.Write(bRogueLikeOn);
                        if (bRogueLikeOn)
                        {
                            om.Write((ushort)xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards.Count);
                            foreach (ItemCodex.ItemTypes eniType in xGlobalData.xLocalRoguelikeData.lenAquiredScoreRewards)
                                om.Write((int)eniType);
                            om.Write((ushort)xGlobalData.xLocalRoguelikeData.lenCompletedQuests.Count);
                            foreach (Quests.QuestCodex.QuestID enQuest in xGlobalData.xLocalRoguelikeData.lenCompletedQuests)
                                om.Write((ushort)enQuest);

                            om.Write((ushort)xGlobalData.xLocalRoguelikeData.henActiveFlags.Count);
                            // Active flags are written as ints (each flag cast to ushort first),
                            // unlike the ushort flags elsewhere, so the reader must read int32
                            // here.
                            foreach (FlagCodex.FlagID enFlag in xGlobalData.xLocalRoguelikeData.henActiveFlags)
                                om.Write((int)(ushort)enFlag);

                            om.Write((ushort)xGlobalData.xLocalRoguelikeData.henNPCSeen.Count);
                            foreach (NPCCodex.NPCTypes enType in xGlobalData.xLocalRoguelikeData.henNPCSeen)
                                om.Write((int)enType);

                            om.Write((ushort)xGlobalData.xLocalRoguelikeData.enActiveQuest);
                            // The highest floor is cut to a byte, so floors above 255 wrap.
                            om.Write((byte)xGlobalData.xLocalRoguelikeData.iHighestFloor);

                            om.Write(xGlobalData.xLocalRoguelikeData.xStats.iRoundsPlayed);
                            om.Write(xGlobalData.xLocalRoguelikeData.xStats.iFloorsCleared);
                            // Boss snapshots: byte count of encounters, then for each a ushort
                            // encounter, a byte player count and each player snapshot.
                            om.Write((byte)xGlobalData.xLocalRoguelikeData.denlxBossPlayerSnapshots.Count);
                            foreach (KeyValuePair<RogueLikeMode.Room.BossEncounters, List<PlayerView>> v in xGlobalData.xLocalRoguelikeData.denlxBossPlayerSnapshots)
                            {
                                om.Write((ushort)v.Key);
                                om.Write((byte)v.Value.Count);
                                foreach (PlayerView xView in v.Value)
                                {
                                    GameSessionData.RogueLikeSession.ArcadeModeRunSnapshot.FloorSnapshot.WritePlayerSnapshot(xView, om);
                                }
                            }

                            // The floor seeds are sent so the client produces the same floors as
                            // the host.
                            om.Write((ushort)xGameSessionData.xRogueLikeSession.liFloorSeeds.Count);
                            for (int iS = 0; iS < xGameSessionData.xRogueLikeSession.liFloorSeeds.Count; iS++)
                                om.Write(xGameSessionData.xRogueLikeSession.liFloorSeeds[iS]);

                            om.Write((ushort)xGlobalData.xLocalRoguelikeData.enCurseTreatSlot01);
                            om.Write((ushort)xGlobalData.xLocalRoguelikeData.enCurseTreatSlot02);
                            om.Write((ushort)xGlobalData.xLocalRoguelikeData.enCurseTreatSlot03);

                            // Each hatching egg is written as owner, spot, then egg data.
                            om.Write((byte)CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Count);
                            for (int iP = 0; iP < CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Count; iP++)
                            {
                                om.Write(CAS.RogueLikeSession.lxCurrentlyHatchingEggs[iP].byPlayerOwner);
                                om.Write(CAS.RogueLikeSession.lxCurrentlyHatchingEggs[iP].byCurrentSpot);
                                CAS.RogueLikeSession.lxCurrentlyHatchingEggs[iP].Write(om);
                            }
                            // Pet amount levels are keyed by connection id and written as
                            // long-byte pairs.
                            om.Write((byte)CAS.RogueLikeSession.dibyPetAmountLevel.Count);
                            foreach (KeyValuePair<long, byte> kvpPet in CAS.RogueLikeSession.dibyPetAmountLevel)
                            {
                                om.Write(kvpPet.Key);
                                om.Write(kvpPet.Value);
                            }
                            // Pets in town: for each view, its connection id, a byte count, then
                            // (int32 NPC type, byte amount) pairs. The amount is cut from ushort
                            // to byte.
                            om.Write((byte)CAS.RogueLikeSession.dxdPetsInTown.Count);
                            foreach (KeyValuePair<PlayerView, Dictionary<NPCCodex.NPCTypes, ushort>> diuView in CAS.RogueLikeSession.dxdPetsInTown)
                            {
                                om.Write(diuView.Key.iConnectionIdentifier);
                                om.Write((byte)diuView.Value.Count);
                                foreach (KeyValuePair<NPCCodex.NPCTypes, ushort> itemet in diuView.Value)
                                {
                                    om.Write((int)itemet.Key);
                                    om.Write((byte)itemet.Value);
                                }
                            }
                            // Flag-room countdowns are written as ushort flag and ushort value
                            // pairs after a byte count.
                            om.Write((byte)xGlobalData.xLocalRoguelikeData.denbyFlagRoomCountdown.Count);
                            foreach (KeyValuePair<FlagCodex.FlagID, ushort> vp in xGlobalData.xLocalRoguelikeData.denbyFlagRoomCountdown)
                            {
                                om.Write((ushort)vp.Key);
                                om.Write(vp.Value);
                            }

                            om.Write(xGlobalData.xLocalRoguelikeData.byCatalystsEquipped);
                        }

                        // In game, the current zone is sent; otherwise -2 marks the main menu and
                        // is followed by the mentorship and item-share selections.
                        if (xStateMaster.enGameState == StateMaster.GameStates.InGame)
                            om.Write((int)xLevelMaster.xCurrentLevel.enZone);
                        else
                        {
                            om.Write(-2);
                            om.Write((byte)xGlobalData.xMainMenuData.iMentorshipSelection);
                            om.Write((byte)xGlobalData.xMainMenuData.iItemShareSelection);
                        }

                        // The newcomer's spawn position, layers and height as set above, so the
                        // client starts where the server placed it.
                        om.Write(xNewView.xEntity.xTransform.v2Pos.X);
                        om.Write(xNewView.xEntity.xTransform.v2Pos.Y);
                        om.Write(xNewView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers);
                        om.Write(xNewView.xEntity.xRenderComponent.fVirtualHeight);

                        // The extra identifier is the remote IP address text on Lidgren and the
                        // Steam id text on Steam. Together with the nickname it finds a character
                        // saved when the same player disconnected.
                        if (enNetworkType == NetworkType.Lidgren)
                            xNewView.sAdditionalIdentifier = msg.xNetConnection.RemoteEndPoint.Address.ToString();
                        else if (enNetworkType == NetworkType.Steam)
                            xNewView.sAdditionalIdentifier = msg.SteamID.m_SteamID.ToString();
                        // Saved-character block: a bool, and only when true, the restored HP and
                        // EP.
                        bool bSaveExists = false;
                        if (xNetworkInfo.xServerHelper.dsdsxDisconnectedCharacters.ContainsKey(xNewView.sAdditionalIdentifier)
                            && xNetworkInfo.xServerHelper.dsdsxDisconnectedCharacters[xNewView.sAdditionalIdentifier].ContainsKey(xNewView.sNetworkNickname))
                        {
                            // Found ourself!
                            bSaveExists = true;
                            // A match restores HP and EP from the disconnected character, so
                            // leaving and rejoining does not refill them.
                            PlayerView xOldPlayer = xNetworkInfo.xServerHelper.dsdsxDisconnectedCharacters[xNewView.sAdditionalIdentifier][xNewView.sNetworkNickname];
                            xNewView.xEntity.xBaseStats.iHP = xOldPlayer.xEntity.xBaseStats.iHP;
                            xNewView.xEntity.xBaseStats.iEP = xOldPlayer.xEntity.xBaseStats.iEP;
                            om.Write(bSaveExists);
                            om.Write(xNewView.xEntity.xBaseStats.iHP);
                            om.Write(xNewView.xEntity.xBaseStats.iEP);
                            // A restored HP of 0 or less kills the player at once.
                            if (xNewView.xEntity.xBaseStats.iHP <= 0)
                            {
                                _Player_KillPlayer(xNewView, false, false);
                            }
                        }
                        else
                        {
                            om.Write(bSaveExists);
                        }
                        om.Write(iNumPlayers);
                        // One record for each existing player, host included. Each record holds
                        // id, level, appearance, position, direction, animation, number, cards,
                        // equipment, hide flags, shape, quickslots, HP, nickname, layers, height,
                        // dead and locked flags, pet, perks, personal flags, key and house.
                        foreach (PlayerView xPlayerView in dixPlayers.Values)
                        {
                            om.Write(xPlayerView.iConnectionIdentifier);
                            om.Write(xPlayerView.xViewStats.iLevel);
                            om.Write((int)xPlayerView.xEquipment.xHairdo.enItemType);
                            om.Write((byte)xPlayerView.xEquipment.xClothingSet.enHairColor);
                            om.Write((byte)xPlayerView.xEquipment.xClothingSet.enSkinColor);
                            om.Write((byte)xPlayerView.xEquipment.xClothingSet.enPonchoColor);
                            om.Write((byte)xPlayerView.xEquipment.xClothingSet.enShirtColor);
                            om.Write((byte)xPlayerView.xEquipment.xClothingSet.enPantColor);
                            om.Write((xPlayerView.xViewStats.bIsMale));

                            om.Write(xPlayerView.xEntity.xTransform.v2Pos.X);
                            om.Write(xPlayerView.xEntity.xTransform.v2Pos.Y);
                            om.Write(xPlayerView.xEntity.byAnimationDirection);
                            om.Write(xPlayerView.xEntity.xRenderComponent.iActiveAnimation);
                            om.Write(xPlayerView.xEntity.byPlayerNumberOnServer);

                            #region  card collection things
                            om.Write((ushort)xPlayerView.xJournalInfo.henCardAlbum.Count);
                            foreach (EnemyCodex.EnemyTypes enEnemyType in xPlayerView.xJournalInfo.henCardAlbum)
                                om.Write((int)enEnemyType);
                            #endregion

                            // Each missing equipment or style slot is written as -1, so the reader
                            // can tell it is empty.
                            if (xPlayerView.xEquipment.xHat != null)
                                om.Write((int)xPlayerView.xEquipment.xHat.enItemType);
                            else om.Write(-1);
                            if (xPlayerView.xEquipment.xFacegear != null)
                                om.Write((int)xPlayerView.xEquipment.xFacegear.enItemType);
                            else om.Write(-1);
                            if (xPlayerView.xEquipment.xBufferWeapon != null)
                                om.Write((int)xPlayerView.xEquipment.xBufferWeapon.enItemType);
                            else om.Write(-1);
                            if (xPlayerView.xEquipment.xShield != null)
                                om.Write((int)xPlayerView.xEquipment.xShield.enItemType);
                            else om.Write(-1);

                            if (xPlayerView.xEquipment.xHatStyle != null)
                                om.Write((int)xPlayerView.xEquipment.xHatStyle.enItemType);
                            else om.Write(-1);
                            if (xPlayerView.xEquipment.xFacegearStyle != null)
                                om.Write((int)xPlayerView.xEquipment.xFacegearStyle.enItemType);
                            else om.Write(-1);
                            if (xPlayerView.xEquipment.xWeaponStyle != null)
                                om.Write((int)xPlayerView.xEquipment.xWeaponStyle.enItemType);
                            else om.Write(-1);
                            if (xPlayerView.xEquipment.xShieldStyle != null)
                                om.Write((int)xPlayerView.xEquipment.xShieldStyle.enItemType);
                            else om.Write(-1);

                            om.Write(xPlayerView.xEquipment.bHideHat);
                            om.Write(xPlayerView.xEquipment.bHideFacegear);
                            om.Write(xPlayerView.xEntity.byCurrentPhaseShiftShape);
						
													// Quickslots are written by the same helper whose
													// reader parsed the newcomer's quickslots, one
													// through ten.
													__Network_WriteQuickslot(om, xPlayerView.xEquipment.xQuickSlot1);
													__Network_WriteQuickslot(om, xPlayerView.xEquipment.xQuickSlot2);
													__Network_WriteQuickslot(om, xPlayerView.xEquipment.xQuickSlot3);
													__Network_WriteQuickslot(om, xPlayerView.xEquipment.xQuickSlot4);
													__Network_WriteQuickslot(om, xPlayerView.xEquipment.xQuickSlot5);
													__Network_WriteQuickslot(om, xPlayerView.xEquipment.xQuickSlot6);
													__Network_WriteQuickslot(om, xPlayerView.xEquipment.xQuickSlot7);
													__Network_WriteQuickslot(om, xPlayerView.xEquipment.xQuickSlot8);
													__Network_WriteQuickslot(om, xPlayerView.xEquipment.xQuickSlot9);
													__Network_WriteQuickslot(om, xPlayerView.xEquipment.xQuickSlot10);
                            om.Write(xPlayerView.xEntity.xBaseStats.iHP);
                            om.Write(xPlayerView.sNetworkNickname);

                            // On the main menu, collider layers are sent as 0 and not as the
                            // entity's real layers.
                            if (!bSpotFree)
                                om.Write(xPlayerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers);
                            else
                                om.Write(0);

                            om.Write(xPlayerView.xEntity.xRenderComponent.fVirtualHeight);

                            om.Write(xPlayerView.xViewStats.bIsDead);
                            om.Write(xPlayerView.xEntity.bInLockedState);
                            // A player without a pet gets -1 in place of the pet's basic info.
                            if (xPlayerView.xEquipment.xActivePet != null)
                                xPlayerView.xEquipment.xActivePet.WriteBasicInfo(om);
                            else
                                om.Write(-1);

                            om.Write(xPlayerView.xEquipment.bHidePet);

                            om.Write(xPlayerView.xViewStats.bRandomizeInRoguelike);
                            om.Write((ushort)xPlayerView.xViewStats.enPerk01);
                            om.Write((ushort)xPlayerView.xViewStats.enPerk02);
                            om.Write((ushort)xPlayerView.xViewStats.enPerk03);

                            om.Write((ushort)xPlayerView.xJournalInfo.henPersonalFlags.Count);
                            foreach (FlagCodex.FlagID enFlag in xPlayerView.xJournalInfo.henPersonalFlags)
                                om.Write((ushort)enFlag);

                            om.Write(xPlayerView.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey) >= 1);

                            // The house is sent as an int32 length followed by that many bytes
                            // from the buffer, or as 0 when no house config is active.
                            MemoryStream ms = xGameSessionData.GetActiveHouseConfig(xPlayerView);
                            if (ms != null)
                            {
                                om.Write((int)ms.Length);
                                om.Write(ms.GetBuffer(), 0, (int)ms.Length);
                            }
                            else
                                om.Write(0);

                            // Every existing remote player (not the host) also gets a
                            // ServerNotifiesNewClient message describing the newcomer. It is built
                            // once for each receiver inside this loop.
                            if (xPlayerView != xLocalPlayer)
                            {
                                OutMessage om2 = _Network_CreateMessage();

                                byte type = NetworkMessage.MessageTypes.ServerNotifiesNewClient;

                                // This record has a different field order from the init records
                                // above: level and position come before the player number. It also
                                // carries no locked-state flag after bIsDead.
                                om2.Write(type);
                                om2.Write(msg.iConnectionIdentifier);
                                om2.Write(xNewView.xViewStats.iLevel);
                                om2.Write(xNewView.xEntity.xTransform.v2Pos.X);
                                om2.Write(xNewView.xEntity.xTransform.v2Pos.Y);
                                om2.Write(xNewView.xEntity.byPlayerNumberOnServer);

                                om2.Write((int)xNewView.xEquipment.xHairdo.enItemType);
                                om2.Write((byte)xNewView.xEquipment.xClothingSet.enHairColor);
                                om2.Write((byte)xNewView.xEquipment.xClothingSet.enSkinColor);
                                om2.Write((byte)xNewView.xEquipment.xClothingSet.enPonchoColor);
                                om2.Write((byte)xNewView.xEquipment.xClothingSet.enShirtColor);
                                om2.Write((byte)xNewView.xEquipment.xClothingSet.enPantColor);
                                om2.Write((xNewView.xViewStats.bIsMale));

                                // The newcomer's card album was filled by the card bonuses applied
                                // during the join.
                                om2.Write((ushort)xNewView.xJournalInfo.henCardAlbum.Count);
                                foreach (EnemyCodex.EnemyTypes enEnemyType in xNewView.xJournalInfo.henCardAlbum)
                                    om2.Write((int)enEnemyType);

                                if (xNewView.xEquipment.xHat != null)
                                    om2.Write((int)xNewView.xEquipment.xHat.enItemType);
                                else om2.Write(-1);
                                if (xNewView.xEquipment.xFacegear != null)
                                    om2.Write((int)xNewView.xEquipment.xFacegear.enItemType);
                                else om2.Write(-1);
                                if (xNewView.xEquipment.xBufferWeapon != null)
                                    om2.Write((int)xNewView.xEquipment.xBufferWeapon.enItemType);
                                else om2.Write(-1);
                                if (xNewView.xEquipment.xShield != null)
                                    om2.Write((int)xNewView.xEquipment.xShield.enItemType);
                                else om2.Write(-1);

                                if (xNewView.xEquipment.xHatStyle != null)
                                    om2.Write((int)xNewView.xEquipment.xHatStyle.enItemType);
                                else om2.Write(-1);
                                if (xNewView.xEquipment.xFacegearStyle != null)
                                    om2.Write((int)xNewView.xEquipment.xFacegearStyle.enItemType);
                                else om2.Write(-1);
                                if (xNewView.xEquipment.xWeaponStyle != null)
                                    om2.Write((int)xNewView.xEquipment.xWeaponStyle.enItemType);
                                else om2.Write(-1);
                                if (xNewView.xEquipment.xShieldStyle != null)
                                    om2.Write((int)xNewView.xEquipment.xShieldStyle.enItemType);
                                else om2.Write(-1);

                                om2.Write(xNewView.xEquipment.bHideHat);
                                om2.Write(xNewView.xEquipment.bHideFacegear);
                                om2.Write(xNewView.xEntity.byCurrentPhaseShiftShape);

														__Network_WriteQuickslot(om2, xNewView.xEquipment.xQuickSlot1);
														__Network_WriteQuickslot(om2, xNewView.xEquipment.xQuickSlot2);
														__Network_WriteQuickslot(om2, xNewView.xEquipment.xQuickSlot3);
														__Network_WriteQuickslot(om2, xNewView.xEquipment.xQuickSlot4);
														__Network_WriteQuickslot(om2, xNewView.xEquipment.xQuickSlot5);
														__Network_WriteQuickslot(om2, xNewView.xEquipment.xQuickSlot6);
														__Network_WriteQuickslot(om2, xNewView.xEquipment.xQuickSlot7);
														__Network_WriteQuickslot(om2, xNewView.xEquipment.xQuickSlot8);
														__Network_WriteQuickslot(om2, xNewView.xEquipment.xQuickSlot9);
														__Network_WriteQuickslot(om2, xNewView.xEquipment.xQuickSlot10);
                                om2.Write(xNewView.xEntity.xBaseStats.iHP);
                                om2.Write(xNewView.sNetworkNickname);
                                om2.Write(xNewView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers);
                                om2.Write(xNewView.xEntity.xRenderComponent.fVirtualHeight);
                                om2.Write(xNewView.xViewStats.bIsDead);
                                if (xNewView.xEquipment.xActivePet != null)
                                    xNewView.xEquipment.xActivePet.WriteBasicInfo(om2);
                                else
                                    om2.Write(-1);

                                om2.Write(xNewView.xEquipment.bHidePet);

                                om2.Write(xNewView.xViewStats.bRandomizeInRoguelike);
                                om2.Write((ushort)xNewView.xViewStats.enPerk01);
                                om2.Write((ushort)xNewView.xViewStats.enPerk02);
                                om2.Write((ushort)xNewView.xViewStats.enPerk03);

                                om2.Write((ushort)xNewView.xJournalInfo.henPersonalFlags.Count);
                                foreach (FlagCodex.FlagID enFlag in xNewView.xJournalInfo.henPersonalFlags)
                                    om2.Write((ushort)enFlag);

                                om2.Write(xNewView.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey) >= 1);

                                MemoryStream ms2 = xGameSessionData.GetActiveHouseConfig(xNewView);
                                if (ms2 != null)
                                {
                                    om2.Write((int)ms2.Length);
                                    om2.Write(ms2.GetBuffer(), 0, (int)ms2.Length);
                                }
                                else
                                    om2.Write(0);

                                // Sent to this existing player on StateStuff_4, reliable and
                                // ordered.
                                _Network_SendMessage(om2, xPlayerView, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);

                                // Roguelike fish brought by the newcomer are announced to this
                                // player with NewFish, the byte 2, the newcomer's number, a byte
                                // count and the fish types.
                                if (lenSpecialFish.Count > 0)
                                {
                                    OutMessage xMsg = _Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, true);
                                    xMsg.Write(NetworkMessage.AltCoopCode.NewFish);
                                    xMsg.Write((byte)2);
                                    xMsg.Write(xNewView.xEntity.byPlayerNumberOnServer);
                                    xMsg.Write((byte)lenSpecialFish.Count);
                                    foreach (ItemCodex.ItemTypes enFishType in lenSpecialFish)
                                        xMsg.Write((int)enFishType);
                                    _Network_SendMessage(xMsg, xPlayerView, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                                }
                            }
                        }

                        //Insert all pets owned in server level
                        om.Write((byte)xLocalPlayer.xJournalInfo.denxOwnedPets.Count);
                        // The host's owned pets are written after the player list, each as an
                        // int32 NPC type and its basic info.
                        foreach (KeyValuePair<NPCCodex.NPCTypes, PetInfo> kvp in xLocalPlayer.xJournalInfo.denxOwnedPets)
                        {
                            om.Write((int)kvp.Key);
                            kvp.Value.WriteBasicInfo(om);
                        }


                        #region Insert Enemies...
                        // The short count includes enemies that are not instantiated on the
                        // network. Each of those is written only as a ushort 65535, so the reader
                        // must treat that id as an entry with no further fields.
                        om.Write((short)dixEnemyList.Count);

                        foreach (var entry in dixEnemyList)
                        {
                            if (!entry.Value.bInstantiateInNetwork)
                            {
                                om.Write((ushort)65535);
                                continue;
                            }

                            // A full enemy record: id, type, position, destroy flag, elite flag,
                            // layers, height, behaviour data and an optional NPC name.
                            om.Write(entry.Value.iID);
                            om.Write((int)entry.Value.enType);

                            om.Write(entry.Value.xTransform.v2Pos.X);
                            om.Write(entry.Value.xTransform.v2Pos.Y);

                            om.Write(entry.Value.bToBeDestroyed);
                            om.Write(entry.Value.xBehaviour.bIsElite);

                            // An enemy without a movement collider reports layer mask 1.
                            if (entry.Value.xCollisionComponent.xMovementCollider != null)
                                om.Write(entry.Value.xCollisionComponent.xMovementCollider.ibitLayers);
                            else
                                om.Write(1);

                            om.Write(entry.Value.xRenderComponent.fVirtualHeight);


                            // The behaviour writes its own state here, so the reader must call the
                            // matching reader for the enemy type.
                            entry.Value.xBehaviour.WriteNetworkInstanceInfo(om);

                            // The name flag tells whether an int32 NPC type follows, so named
                            // enemies can be re-registered on the client.
                            NPCCodex.NPCTypes enTypeName = xLevelMaster.GetEntityName(entry.Value);
                            if (enTypeName == NPCCodex.NPCTypes.NULL)
                                om.Write(false);
                            else
                            {
                                om.Write(true);
                                om.Write((int)enTypeName);
                            }


                        }
                        #endregion

                        #region Insert Items...

                        // Every item in dixItemList is written, with no network filter: id, type,
                        // position, travel direction, frame count, height and collider layer.
                        om.Write((ushort)dixItemList.Count);

                        foreach (var entry in dixItemList)
                        {

                            om.Write(entry.Value.iID);
                            om.Write((int)entry.Value.enType);

                            om.Write(entry.Value.xTransform.v2Pos.X);
                            om.Write(entry.Value.xTransform.v2Pos.Y);

                            om.Write(entry.Value.v2TravelDir.X);
                            om.Write(entry.Value.v2TravelDir.Y);

                            om.Write(entry.Value.iFrameCount);

                            om.Write(entry.Value.xRenderComponent.fVirtualHeight);

                            om.Write((uint)entry.Value.xCollisionComponent.ibitCurrentColliderLayer);
                        }

                        #endregion
                        #region Insert Spells...


                        // Active spell instances: id, position, type, current animation id and
                        // init parameters.
                        om.Write((ushort)xEntityMaster.dixActiveSpellInstances.Count);

                        foreach (var entry in xEntityMaster.dixActiveSpellInstances)
                        {
                            om.Write(entry.Value.iID);

                            om.Write(entry.Value.xTransform.v2Pos.X);
                            om.Write(entry.Value.xTransform.v2Pos.Y);

                            om.Write((int)(ushort)entry.Value.enType);

                            om.Write(entry.Value.xRenderComponent.GetCurrentAnimation().iID);

                            // The parameter count is cut to a byte, so the array is expected to
                            // hold at most 255 values.
                            byte byNumInitParams = (byte)entry.Value.afInitParams.Length;
                            om.Write(byNumInitParams);
                            for (int i = 0; i < byNumInitParams; i++)
                            {
                                om.Write(entry.Value.afInitParams[i]);
                            }

                            // The owner's connection id follows only for player-owned summons, or
                            // when bSendOwnerID is set. The reader must apply the same test.
                            if (entry.Value.xSpellOwner != null && entry.Value.xSpellOwner.enEntityType == IEntity.EntityType.Player)
                            {
                                if (entry.Value.enSubType == ISpellInstance.SubType.Summon || entry.Value.bSendOwnerID)
                                    om.Write(((PlayerEntity)entry.Value.xSpellOwner).Owner.iConnectionIdentifier);
                            }
                            // The owner is written as a world actor only when
                            // bSendOwnerAsWorldActor is set.
                            if (entry.Value.xSpellOwner != null && entry.Value.bSendOwnerAsWorldActor)
                            {
                                _EntityMaster_WriteActor(om, entry.Value.xSpellOwner as WorldActor);
                            }
                        }

                        #endregion
                        // The first init message is sent through the overload that takes the
                        // incoming message.
                        _Network_SendMessage(om, msg);

                        #region New Dynamic Message
                        // Second init message, ServerSendsInitStuff2, carrying the dynamic
                        // environment and NPCs.
                        om = _Network_CreateMessage();



                        byMsgType = NetworkMessage.MessageTypes.ServerSendsInitStuff2;

                        om.Write(byMsgType);

                        // lxs holds the dynamics instantiated on the network. lxs2 holds synced
                        // puzzle blocks that are not instantiated, for which only position and
                        // animation are sent.
                        List<DynamicEnvironment> lxs = new List<DynamicEnvironment>();
                        List<DynamicEnvironment> lxs2 = new List<DynamicEnvironment>();
                        foreach (KeyValuePair<ushort, DynamicEnvironment> xDynamic in xEntityMaster.dixDynamicEnvironment)
                        {
                            if (xDynamic.Value.bInstantiateInNetwork)
                                lxs.Add(xDynamic.Value);
                            else if (xDynamic.Value.enCategory == DynamicEnvironmentCodex.ObjectCategories.PuzzleBlock && xDynamic.Value.bNetworkSynchEnabled)
                                lxs2.Add(xDynamic.Value);
                        }

                        om.Write((ushort)lxs.Count);

                        #region Insert Dynamic...
                        for (int k = 0; k < lxs.Count; k++)
                        {
                            if (!lxs[k].bInstantiateInNetwork)
                            {
                                om.Write((ushort)65535);
                                continue;
                            }

                            om.Write(lxs[k].iID);
                            om.Write((ushort)lxs[k].enType);

                            // Dynamics send their server position and not the visual one.
                            om.Write(lxs[k].xTransform.v2ServerPos.X);
                            om.Write(lxs[k].xTransform.v2ServerPos.Y);

                            om.Write(lxs[k].xRenderComponent.fVirtualHeight);
                            if (lxs[k].xCollisionComponent.xMovementCollider != null)
                                om.Write(lxs[k].xCollisionComponent.xMovementCollider.ibitLayers);
                            else
                                om.Write(0);

                            // The active animation is sent so a dynamic that has changed state
                            // since spawning looks the same on the client.
                            om.Write(lxs[k].xRenderComponent.iActiveAnimation);

                            lxs[k].WriteNetworkInstanceInfo(om);
                        }

                        #endregion

                        // Puzzle block record: id, server position and active animation.
                        om.Write((ushort)lxs2.Count);
                        for (int k = 0; k < lxs2.Count; k++)
                        {
                            om.Write(lxs2[k].iID);

                            om.Write(lxs2[k].xTransform.v2ServerPos.X);
                            om.Write(lxs2[k].xTransform.v2ServerPos.Y);
                            om.Write(lxs2[k].xRenderComponent.iActiveAnimation);
                        }

                        #region Insert NPCs....
                        // NPCs follow the same pattern as enemies: an entry that is not
                        // instantiated on the network is only a ushort 65535.
                        om.Write((short)dixNPCList.Count);

                        foreach (var entry in dixNPCList)
                        {
                            if (!entry.Value.bInstantiateInNetwork)
                            {
                                om.Write((ushort)65535);
                                continue;
                            }

                            om.Write(entry.Value.iID);
                            om.Write((int)entry.Value.enType);

                            om.Write(entry.Value.xTransform.v2Pos.X);
                            om.Write(entry.Value.xTransform.v2Pos.Y);

                            entry.Value.xBehaviour.WriteNetworkInstanceInfo(om);

                            NPCCodex.NPCTypes enTypeName = xLevelMaster.GetEntityName(entry.Value);
                            if (enTypeName == NPCCodex.NPCTypes.NULL)
                                om.Write(false);
                            else
                            {
                                om.Write(true);
                                om.Write((int)enTypeName);
                            }
                        }
                        // The second init message is sent through the overload that takes the
                        // incoming message.
                        _Network_SendMessage(om, msg);
                        #endregion
                        #endregion

                        #region NewestestS Message
                        om = _Network_CreateMessage();

                        // The third init message uses the literal type 35 and carries flags,
                        // quests, keys, seasons and persistent values.
                        byMsgType = 35;

                        om.Write(byMsgType);
                        #region Flags
                        // Session flags are copied into a list and sent as a ushort count and
                        // ushort ids; string flags follow as a count and strings.
                        List<FlagCodex.FlagID> lenFlags = new List<FlagCodex.FlagID>();
                        foreach (FlagCodex.FlagID enFlag in xGameSessionData.henActiveFlags)
                            lenFlags.Add(enFlag);
                        om.Write((ushort)lenFlags.Count);
                        for (int iFlags = 0; iFlags < lenFlags.Count; iFlags++)
                            om.Write((ushort)lenFlags[iFlags]);

                        ushort usNumStrFlags = (ushort)xGameSessionData.hsActiveStringFlags.Count;
                        om.Write(usNumStrFlags);
                        foreach (String s in xGameSessionData.hsActiveStringFlags)
                            om.Write(s);
                        #endregion

                        #region Quest progress
                        Quests.QuestLog xQLog = xLocalPlayer.xJournalInfo.xQuestLog;
                        // Active quests come from the host's quest log: id, current objective
                        // group, then for each objective its finished flag and alterable values.
                        // No count comes before the objectives or the values, so both sides must
                        // know the same objective list for each quest.
                        om.Write((ushort)xQLog.lxActiveQuests.Count);
                        for (int iActive = 0; iActive < xQLog.lxActiveQuests.Count; iActive++)
                        {
                            om.Write((ushort)xQLog.lxActiveQuests[iActive].enQuestID);
                            om.Write(xQLog.lxActiveQuests[iActive].byCurrentObjectiveGroup);
                            for (int iObj = 0; iObj < xQLog.lxActiveQuests[iActive].lxObjectives.Count; iObj++)
                            {
                                Quests.QuestObjective xObj = xQLog.lxActiveQuests[iActive].lxObjectives[iObj];
                                om.Write(xObj.bFinished);
                                for (int ial = 0; ial < xObj.liAlterableValues.Count; ial++)
                                    om.Write(xObj.liAlterableValues[ial]);
                            }
                        }
                        #endregion
                        #region Quest entries
                        // Completed quests are sent as a ushort count and ushort ids.
                        om.Write((ushort)xQLog.lxCompletedQuests.Count);
                        for (int iActive = 0; iActive < xQLog.lxCompletedQuests.Count; iActive++)
                        {
                            om.Write((ushort)xQLog.lxCompletedQuests[iActive].enQuestID);
                        }
                        #endregion

                        // Keys per world region are sent as int32 region and byte count.
                        om.Write((byte)xLocalPlayer.xJournalInfo.denbyKeys.Count);
                        foreach (KeyValuePair<Level.WorldRegion, byte> kvp in xLocalPlayer.xJournalInfo.denbyKeys)
                        {
                            om.Write((int)kvp.Key);
                            om.Write(kvp.Value);
                        }

                        // The season for each zone is sent as an int32 zone and a byte render
                        // pass.
                        om.Write((byte)xGameSessionData.dSeasons.Count);
                        foreach (KeyValuePair<Level.ZoneEnum, RenderMaster.PlayfieldRenderPass> kvp in xGameSessionData.dSeasons)
                        {
                            om.Write((int)kvp.Key);
                            om.Write((byte)kvp.Value);
                        }

                        // Arbitrary persistent values are sent as string key and float pairs after
                        // a byte count.
                        om.Write((byte)xGameSessionData.dsfArbitraryPersistentValues.Count);
                        foreach (KeyValuePair<string, float> kvp in xGameSessionData.dsfArbitraryPersistentValues)
                        {
                            om.Write(kvp.Key);
                            om.Write((float)kvp.Value);
                        }

                        _Network_SendMessage(om, msg);
                        #endregion
                    }
                    #endregion

                    // The view is registered only after all three init messages are built, so the
                    // player loops above never included the newcomer.
                    _EntityMaster_AddPlayerView(iID, xNewView);

                    // The connection handle (Lidgren) or SteamID (Steam) is stored on the view,
                    // keyed by the id chosen above.
                    if (enNetworkType == NetworkType.Lidgren)
                    {
                        dixPlayers[msg.iConnectionIdentifier].netConnection = msg.xNetConnection;
                    }
                    else if (enNetworkType == NetworkType.Steam)
                    {
                        dixPlayers[iID].SteamID = msg.SteamID;
                    }

                    // Story progress is synced only in Story mode.
                    if (CAS.GameMode == StateMaster.GameModes.Story)
                    {
                        _Progress_SynchProgressWithWorld(xNewView);
                    }
                    // The player leaves the pending-connection list, so the capacity count stops
                    // counting it twice. On Steam, its connection is registered as well.
                    if (enNetworkType == NetworkType.Lidgren)
                    {
                        xNetworkInfo.xServerHelper.RemoveConnectingPlayerByNetconnection(msg.xNetConnection);
                    }
                    else if (enNetworkType == NetworkType.Steam)
                    {
                        xNetworkInfo.xServerHelper.RemoveConnectingPlayerBySteamID(msg.SteamID);
                        xNetworkInfo.xServerHelper.AddSteamConnection(msg.SteamID);
                    }

                    // The join is announced in chat only while in game.
                    if (xStateMaster.enGameState == StateMaster.GameStates.InGame)
                        _Chat_DistributeSystemMessage(xNewView.sNetworkNickname + " has joined!", 3);

                    // Enemy stats are re-adjusted because difficulty scales with the new player
                    // count.
                    _Enemy_AdjustForDifficultyForAll();

                    // The status text shows the new id in hex.
                    xNetworkInfo.sMessage = "New Client: " + NetUtility.ToHexString(msg.iConnectionIdentifier) + "!";
                }
                #endregion
                #region Client to server request
                else if (byMessageType == NetworkMessage.MessageTypes.ConnectRequestResponse)
                {
                    // Command 0 carries a password string to check. Command 1 with client kind 0
                    // asks whether a password is needed at all.
                    byte byCommand = msg.ReadByte();
                    if (byCommand == 0)
                    {
                        string sPass = msg.ReadString();
                        om = _Network_CreateMessage();
                        om.Write(NetworkMessage.MessageTypes.PasswordControl);
                        // An exact string comparison against sServerPassword decides between
                        // InformCorrect and InformWrong.
                        if (sPass == xNetworkInfo.xServerHelper.sServerPassword)
                        {
                            om.Write(NetworkMessage.PasswordControl.InformCorrect);
                        }
                        else
                        {
                            om.Write(NetworkMessage.PasswordControl.InformWrong);
                        }
                        _Network_SendMessage(om, msg);
                    }
                    else if (byCommand == 1)
                    {
                        byte byClientKind = msg.ReadByte();
                        if (byClientKind == 0)
                        {
                            om = _Network_CreateMessage();
                            om.Write(NetworkMessage.MessageTypes.PasswordControl);
                            // For a kind-0 client, the reply is InformCorrect only when
                            // sServerPassword equals the empty string; any other value answers
                            // InformWrong. Other kinds get no reply.
                            if (xNetworkInfo.xServerHelper.sServerPassword == "")
                            {
                                om.Write(NetworkMessage.PasswordControl.InformCorrect);
                            }
                            else
                            {
                                om.Write(NetworkMessage.PasswordControl.InformWrong);
                            }

                            _Network_SendMessage(om, msg);
                        }
                    }
                }
                #endregion
                #region Chat message
                else if (byMessageType == NetworkMessage.MessageTypes._TextMessage)    //Text message received from client.
                {
                    // C# evaluates arguments left to right, so the text is read before the int64
                    // that follows it.
                    _Chat_DistributeChatMessage(msg.ReadString(), msg.ReadInt64());
                }
                #endregion
                #region Player Update Timer
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerUpdateTimer)   // An update from a player of his current iTrueFrameUpdates
                {
                    // The frame counter is stored with no ContainsKey check; the sender must
                    // already be known.
                    dixPlayers[msg.iConnectionIdentifier].xEntity.iLatestUpdate = msg.ReadUInt32();
                }
                #endregion
                #region Client Uses Item
                else if (byMessageType == NetworkMessage.MessageTypes.UseItem)
                {
                    // The item type is read before the sender check.
                    ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)msg.ReadInt32();
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;
                    PlayerView xView = dixPlayers[msg.iConnectionIdentifier];

                    _Item_Use(enItem, xView, false);
                }
                #endregion
                #region Client Equips
                else if (byMessageType == NetworkMessage.MessageTypes.EquipStuffMessage)
                {
                    int iItem = msg.ReadInt32();
                    byte byByteEquipSlot = msg.ReadByte();
                    // The equip is applied with a direct dixPlayers lookup and then relayed to
                    // every other remote player.
                    _Item_Equipped((ItemCodex.ItemTypes)iItem, (Equipment.EquipSlot)byByteEquipSlot, dixPlayers[msg.iConnectionIdentifier], false);

                    // The relay skips the sender and the host. It carries item, slot and the
                    // sender's id on EquipmentChangesOrItemUse_3.
                    foreach (PlayerView xPlayer in dixPlayers.Values)
                    {
                        if (xPlayer.iConnectionIdentifier != msg.iConnectionIdentifier && xPlayer != CAS.LocalPlayer)
                        {
                            byte byMessageS = NetworkMessage.MessageTypes.EquipStuffMessage;

                            om = _Network_CreateMessage();
                            om.Write(byMessageS);
                            om.Write(iItem);
                            om.Write(byByteEquipSlot);
                            om.Write(msg.iConnectionIdentifier);
                            _Network_SendMessage(om, xPlayer,SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                }
                #endregion
                #region Cutscene end request
                else if (byMessageType == NetworkMessage.MessageTypes.CutsceneResponse)
                {
                    // A client reports that it finished the cutscene with this id.
                    CutsceneLibrary.CutsceneID enID = (CutsceneLibrary.CutsceneID)msg.ReadInt32();

                    // Reports for a different cutscene id are ignored.
                    if (xCutsceneMaster.xActiveCutscene.enID == enID)
                    {
                        // When the cutscene has already ended on the server, a CutsceneResponse
                        // goes straight back to a known sender, and nothing is counted.
                        if (!xCutsceneMaster.bInCutscene)
                        {
                            if (dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                            {
                                byte byMessageS;

                                byMessageS = NetworkMessage.MessageTypes.CutsceneResponse;

                                om = _Network_CreateMessage();
                                om.Write(byMessageS);

                                _Network_SendMessage(om, dixPlayers[msg.iConnectionIdentifier], SequenceChannel.NPCsEnemies_4, NetDeliveryMethod.ReliableOrdered);
                            }
                            return true;
                        }

                        // Otherwise the sender is recorded as done, and
                        // _Cutscene_ServerCheckForEnd decides whether all players have finished.
                        xNetworkInfo.xServerHelper.lxPlayersDoneWithCutscene.Add(msg.iConnectionIdentifier);
                        _Cutscene_ServerCheckForEnd();
                    }
                }
                #endregion
                #region Client update with position
                else if (byMessageType == NetworkMessage.MessageTypes.FixUpPosition)    // Update towards absolute position
                {
                    // An absolute position correction sent as two int16 values.
                    Vector2 v2TrueServerPos = new Vector2(msg.ReadInt16(), msg.ReadInt16());

                    if (dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                    {
                        PlayerView xPlayerView = dixPlayers[msg.iConnectionIdentifier];

                        // The correction is limited to one movement-speed step from the current
                        // server position, so a client cannot jump far in one message.
                        float fDistance = Vector2.Distance(v2TrueServerPos, xPlayerView.xEntity.xTransform.v2ServerPos);
                        if (fDistance <= xPlayerView.xEntity.xBaseStats.fMovementSpeed)
                        {
                            xPlayerView.xEntity.xTransform.SetBoth(v2TrueServerPos);
                        }
                        else
                        {
                            // Example: server position (0,0), reported (10,0), movement speed 3
                            // gives a distance of 10 > 3, so the entity moves to (3,0). A report
                            // of (2,0) would be taken as is.
                            Vector2 v2Direction = v2TrueServerPos - xPlayerView.xEntity.xTransform.v2ServerPos;
                            v2Direction.Normalize();
                            Vector2 v2Result = xPlayerView.xEntity.xTransform.v2ServerPos + (v2Direction) * xPlayerView.xEntity.xBaseStats.fMovementSpeed;
                            xPlayerView.xEntity.xTransform.SetBoth(v2Result);
                        }
                    }
                }
                #endregion
                #region Client level up
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerLevelUp)
                {
                    // Uses a direct dixPlayers lookup with no ContainsKey check.
                    long lConID = msg.iConnectionIdentifier;

                    PlayerView xPlayerView = dixPlayers[lConID];
                    // The old base max HP is kept so the roguelike branch can add only the
                    // increase.
                    int iOldMaxHP = xPlayerView.xEntity.xBaseStats.iBaseMaxHP;

                    #region Leveluppin!

                    _Player_ApplyLvUpBonus(xPlayerView);

                    // A dead player gets the stat bonus but no HP or EP change.
                    if (!xPlayerView.xViewStats.bIsDead)
                    {
                        if (xStateMaster.enGameMode != StateMaster.GameModes.RogueLike)
                        {
                            xPlayerView.xEntity.xBaseStats.iHP = xPlayerView.xEntity.xBaseStats.iMaxHP;
                            xPlayerView.xEntity.xBaseStats.iEP = xPlayerView.xEntity.xBaseStats.iMaxEP;
                        }
                        else
                        {
                            // Roguelike mode keeps damage taken and only adds the max HP gain.
                            // Example: base max 100→110 with HP 40 gives HP 50. Other modes refill
                            // HP and EP completely.
                            int iHpIncrease = xPlayerView.xEntity.xBaseStats.iBaseMaxHP - iOldMaxHP;
                            xPlayerView.xEntity.xBaseStats.iHP += iHpIncrease;
                        }
                    }

                    // Both level-up effects share the player's transform, so they follow the
                    // player as it moves.
                    SortedAnimated v = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_LevelupShine));
                    v.xRenderComponent.xTransform = xPlayerView.xEntity.xTransform;

                    // The level-up text is drawn 22 units above the player.
                    v = _EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_LevelupText));
                    v.xRenderComponent.xTransform = xPlayerView.xEntity.xTransform;
                    v.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -22);

                    #endregion

                    // Graphical FX

                    xPlayerView.xEntity.xRenderComponent.SetEffect(dsxEffects["FlashWhite"], 10);
                    // The white flash is set with 10, and the effect timer is set to 120.
                    xPlayerView.xEntity.xRenderComponent.iEffectTimer = 120;

                    // iLevelUpEffectLoop is set to 1 on the entity.
                    xPlayerView.xEntity.iLevelUpEffectLoop = 1;

                    // Let the others know.
                    foreach (PlayerView xPlayer in dixPlayers.Values)
                    {
                        // The level-up is relayed to every player except the host and the
                        // leveller, on PlayerStuff_7.
                        if (xPlayer != CAS.LocalPlayer && xPlayer != xPlayerView)
                        {
                            OutMessage outMsg = _Network_CreateMessage();
                            outMsg.Write(NetworkMessage.MessageTypes.PlayerLevelUp);
                            outMsg.Write(xPlayerView.iConnectionIdentifier);

                            _Network_SendMessage(outMsg, xPlayer, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                }

                #endregion
                #region Client increases a skill
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerLevelUpSpell)
                {
                    // A skill point increase from the client is applied as one level of the spell.
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;

                    PlayerView xPlayerView = dixPlayers[msg.iConnectionIdentifier];
                    SpellCodex.SpellTypes enSpell = (SpellCodex.SpellTypes)msg.ReadUInt16();

                    _Skill_LevelUp(xPlayerView, enSpell, 0.0);
                }
                #endregion
                #region Client destroys a dynamic
                else if (byMessageType == NetworkMessage.MessageTypes.DynamicInteractedWith)
                {
                    // Interacting with a dynamic needs a known sender and an existing object id;
                    // otherwise the message is dropped.
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;
                    PlayerView xPlayerView = dixPlayers[msg.iConnectionIdentifier];

                    ushort iObjID = msg.ReadUInt16();
                    if (!xEntityMaster.dixDynamicEnvironment.ContainsKey(iObjID))
                        return true;

                    // The object is cast with as to InteractableDynamic.
                    InteractableDynamic xDyn = xEntityMaster.dixDynamicEnvironment[iObjID] as InteractableDynamic;

                    // This context string is only used if the interaction throws. Example start:
                    // "SN, 12,45," for a 12-byte message about object 45.
                    currentMessage = "SN, " + msg.BaseStream.Length + "," + iObjID + ",";
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike && CAS.CurrentRoom != null)
                    {
                        // In a roguelike room it adds the floor number, the first three characters
                        // of the room type and a comma.
                        currentMessage += CAS.RogueLikeSession.iCurrentFloor.ToString();
                        currentMessage += CAS.CurrentRoom.enRoomType.ToString().Substring(0, 3) + ",";

                        // For each player with a nonzero number it then lists the non-talent
                        // skills as "id=level_", so a failing interaction can be tied to the skill
                        // setup.
                        foreach (PlayerView xPlayer in dixPlayers.Values)
                        {
                            if (xPlayer.xEntity.byPlayerNumberOnServer != 0)
                            {
                                currentMessage += "PN" + xPlayer.xEntity.byPlayerNumberOnServer + ":";
                                foreach (var skill in xPlayer.xViewStats._denbySkills)
                                {
                                    if (!SpellCodex.IsTalent(skill.Key))
                                        currentMessage += ((int)skill.Key) + "=" + skill.Value + "_";
                                }
                            }
                        }
                    }

                    // The dynamic handles the interaction for the sending view.
                    xDyn.InteractedWith(xPlayerView);
                }
                #endregion
                #region Client needs to request enemies
                else if (byMessageType == NetworkMessage.MessageTypes.ClientEnemyRequest)
                {
                    // Enemy requests name the enemy by ushort id.
                    ushort usiID = msg.ReadUInt16();

                    // A missing enemy is logged with the zone and dropped, provided a level is
                    // loaded.
                    if (!dixEnemyList.ContainsKey(usiID) && xLevelMaster.xCurrentLevel != null)
                    {
                        this.Log("Cliend sent Enemy request on nonexisting BOC in zone: " + xLevelMaster.xCurrentLevel.enZone.ToString() + ", NPCID: " + usiID);
                        return true;
                    }

                    // Request layout: action byte, parameter-count byte, then that many floats.
                    byte byActionType = msg.ReadByte();
                    byte byNumParams = msg.ReadByte();

                    float[] afParams = new float[byNumParams];
                    for (int i = 0; i < byNumParams; i++)
                        afParams[i] = msg.ReadSingle();

                    // The enemy behaviour interprets the action and parameters.
                    dixEnemyList[usiID].xBehaviour.RequestFromClient(byActionType, afParams);
                }
                #endregion
                #region Client asks for healing
                else if (byMessageType == NetworkMessage.MessageTypes.HealMeMessage)
                {
                    // Heal requests carry a ushort amount.
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;
                    PlayerView xPlayerView = dixPlayers[msg.iConnectionIdentifier];
                    ushort us = msg.ReadUInt16();

                    _Player_Heal(xPlayerView, us);
                }
                #endregion
                #region Client asks for talk
                else if (byMessageType == NetworkMessage.MessageTypes.TalkRequest)
                {
                    // A talk request uses direct lookups for both the player and the NPC id.
                    PlayerView xPlayerView = dixPlayers[msg.iConnectionIdentifier];
                    ushort usiID = msg.ReadUInt16();

                    _NPC_Interact(xPlayerView, dixNPCList[usiID]);
                }
                #endregion
                #region Client replies on game over
                else if (byMessageType == NetworkMessage.MessageTypes.GameOverControl)
                {
                    // Game-over commands: PressedButton, RightMessage (a selection change) and
                    // RevokeMessage.
                    byte byCommand = msg.ReadByte();
                    if (byCommand == NetworkMessage.GameOverControl.PressedButton)
                    {
                        long iID = msg.iConnectionIdentifier;

                        // A player with no entry in dixPlayerSelections is not recorded as having
                        // pressed. The other players are still told about the press, and a respawn
                        // happens if everyone already accepts.
                        if (!xStateMaster.xGameOverControl.dixPlayerSelections.ContainsKey(iID))
                        {
                            // When all accept, no DecideAll notices are sent and the respawn is
                            // triggered instead.
                            bool bAllAccept = _GameOver_CheckIfAllAccept();
                            foreach (PlayerView xPlayer in dixPlayers.Values)
                            {
                                if (xPlayer != xLocalPlayer && !bAllAccept)
                                {
                                    om = _Network_CreateMessage();
                                    om.Write(NetworkMessage.MessageTypes.GameOverControl);
                                    om.Write(NetworkMessage.GameOverControl.DecideAll);
                                    om.Write(iID);
                                    _Network_SendMessage(om, xPlayer, 0, NetDeliveryMethod.ReliableUnordered);
                                }
                            }
                            if (bAllAccept)
                                _GameOver_RespawnDecided();
                            return true;
                        }

                        // A player with a selection entry is recorded as having pressed, and its
                        // timer restarts at 1 before acceptance is checked again.
                        xStateMaster.xGameOverControl.liPlayersHasPressed.Add(iID);
                        xStateMaster.xGameOverControl.dixPlayerSelections[iID].iTimeSinceSelect = 1;

                        bool bAllHaveAcc = _GameOver_CheckIfAllAccept();
                        foreach (PlayerView xPlayer in dixPlayers.Values)
                        {
                            if (xPlayer != xLocalPlayer && !bAllHaveAcc)
                            {
                                om = _Network_CreateMessage();
                                om.Write(NetworkMessage.MessageTypes.GameOverControl);
                                om.Write(NetworkMessage.GameOverControl.DecideAll);
                                om.Write(iID);
                                _Network_SendMessage(om, xPlayer, 0, NetDeliveryMethod.ReliableUnordered);
                            }
                        }

                        if (bAllHaveAcc)
                        {
                            _GameOver_RespawnDecided();
                        }
                    }
                    else if (byCommand == NetworkMessage.GameOverControl.RightMessage)
                    {
                        // The selection byte is stored for the sender and echoed to all as
                        // UpdateSelection, on channel 0, reliable but unordered.
                        long lCID = msg.iConnectionIdentifier;
                        byte bySelection = msg.ReadByte();

                        xStateMaster.xGameOverControl.dixPlayerSelections[lCID].bySelection = bySelection;

                        om = _Network_CreateMessage();
                        om.Write(NetworkMessage.MessageTypes.GameOverControl);
                        om.Write(NetworkMessage.GameOverControl.UpdateSelection);
                        om.Write(lCID);
                        om.Write(bySelection);
                        // Sent without a target view.
                        _Network_SendMessage(om, 0, NetDeliveryMethod.ReliableUnordered);
                    }
                    else if (byCommand == NetworkMessage.GameOverControl.RevokeMessage)
                    {
                        // Revoking removes the sender from the pressed list and sends subcommand
                        // byte 5 with its id.
                        long lCID = msg.iConnectionIdentifier;

                        xStateMaster.xGameOverControl.liPlayersHasPressed.Remove(lCID);

                        om = _Network_CreateMessage();
                        om.Write(NetworkMessage.MessageTypes.GameOverControl);
                        om.Write((byte)5);
                        om.Write(lCID);
                        _Network_SendMessage(om, 0, NetDeliveryMethod.ReliableUnordered);
                    }
                }
                #endregion
                #region Client sends chat message
                else if (byMessageType == NetworkMessage.MessageTypes.LobbyChatMessage)//Text message received from client.
                {
                    // Lobby chat is only taken from known senders.
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;

                    _Menu_Lobby_SendChatMessage(msg.ReadString(), dixPlayers[msg.iConnectionIdentifier]);
                }
                #endregion
                #region Client equips a skill
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerEquippedSpell)
                {
                    // The spell equip is applied with a direct lookup and relayed to every other
                    // remote player with the spell, slot and sender id.
                    ushort usSpell = msg.ReadUInt16();
                    byte byByteEquipSlot = msg.ReadByte();
                    _Spell_Equipped((SpellCodex.SpellTypes)usSpell, (Equipment.EquipSlot)byByteEquipSlot, dixPlayers[msg.iConnectionIdentifier]);

                    foreach (PlayerView xPlayer in dixPlayers.Values)
                    {
                        if (xPlayer.iConnectionIdentifier != msg.iConnectionIdentifier && xPlayer != CAS.LocalPlayer)
                        {
                            byte byMessageS = NetworkMessage.MessageTypes.PlayerEquippedSpell;

                            om = _Network_CreateMessage();
                            om.Write(byMessageS);
                            om.Write(usSpell);
                            om.Write(byByteEquipSlot);
                            om.Write(msg.iConnectionIdentifier);
                            _Network_SendMessage(om, xPlayer, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                }
                #endregion
                #region Client requests boss spawn
                else if (byMessageType == NetworkMessage.MessageTypes.BossSpawnRequest)
                {
                    // Boss spawn requests address a bagman by spot byte, then carry an action, a
                    // parameter count and floats.
                    byte bySpot = msg.ReadByte();

                    if (!xEntityMaster.dbyxBagmen.ContainsKey(bySpot))
                        return true;

                    byte byActionType = msg.ReadByte();
                    byte byNumParams = msg.ReadByte();

                    float[] afParams = new float[byNumParams];
                    for (int i = 0; i < byNumParams; i++)
                        afParams[i] = msg.ReadSingle();

                    xEntityMaster.dbyxBagmen[bySpot].OnInstruction(byActionType, afParams);
                }
                #endregion
                #region Client transition states...
                else if (byMessageType == NetworkMessage.MessageTypes.TransitionState)
                {
                    // Zone transition reports: 0 means the client finished loading,
                    // ZoningFailureToLoad carries a reason byte, and
                    // ReadyToReceiveQuestStatusMessage asks for a quest status recount.
                    byte byFunction = msg.ReadByte();
                    // A successful load is reported with the value 100 and relayed to every other
                    // remote player as ParseOthersFunctions with the sender id and 100.
                    if (byFunction == 0)
                    {
                        long lConnectionID = msg.iConnectionIdentifier;
                        xLevelMaster.xZoningHelper.ReportLoadInPlayer(lConnectionID, 100);

                        foreach (var item in dixPlayers.Values)
                        {
                            if (item.iConnectionIdentifier != msg.iConnectionIdentifier && item != CAS.LocalPlayer)
                            {
                                byte byMessage = NetworkMessage.MessageTypes.TransitionState;
                                om = _Network_CreateMessage();
                                om.Write(byMessage);
                                om.Write(NetworkMessage._TransitionState.ParseOthersFunctions);
                                om.Write(lConnectionID);
                                om.Write((byte)100);

                                _Network_SendMessage(om, item, SequenceChannel.NPCsEnemies_4, NetDeliveryMethod.ReliableOrdered);
                            }
                        }
                    }
                    else if (byFunction == NetworkMessage._TransitionState.ZoningFailureToLoad)
                    {
                        // A failed load is reported with the client's reason byte in place of 100,
                        // and relayed the same way.
                        long lConnectionID = msg.iConnectionIdentifier;
                        byte byReason = msg.ReadByte();
                        xLevelMaster.xZoningHelper.ReportLoadInPlayer(lConnectionID, byReason);
                        foreach (var item in dixPlayers.Values)
                        {
                            if (item.iConnectionIdentifier != msg.iConnectionIdentifier && item != CAS.LocalPlayer)
                            {
                                byte byMessage = NetworkMessage.MessageTypes.TransitionState;
                                om = _Network_CreateMessage();
                                om.Write(byMessage);
                                om.Write(NetworkMessage._TransitionState.ParseOthersFunctions);
                                om.Write(lConnectionID);
                                om.Write(byReason);

                                _Network_SendMessage(om, item, SequenceChannel.NPCsEnemies_4, NetDeliveryMethod.ReliableOrdered);
                            }
                        }
                    }
                    else if (byFunction == NetworkMessage._TransitionState.ReadyToReceiveQuestStatusMessage)
                    {
                        // The quest-status request also marks the sender as initialized to the
                        // server.
                        long enConnection = msg.iConnectionIdentifier;
                        dixPlayers[enConnection].bInitializedToServer = true;

                        // Every OwnItems objective in the host's active quests is recounted, now
                        // that the new player's items can count.
                        for (int iQ = 0; iQ < xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count; iQ++)
                        {
                            for (int iO = 0; iO < xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[iQ].lxObjectives.Count; iO ++)
                            {
                                if (xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[iQ].lxObjectives[iO].enObjectiveType == Quests.QuestObjective.ObjectiveTypes.OwnItems)
                                {
                                    Quests.Objective_OwnItems xObj = xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[iQ].lxObjectives[iO] as Quests.Objective_OwnItems;
                                    xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_RecountItemObjectiveAsNonClient(xObj, xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[iQ].enQuestID, (byte)iO);
                                }
                            }
                        }
                    }
                }
                #endregion
                #region Client request spell data
                else if (byMessageType == NetworkMessage.MessageTypes.SpellInstanceClientRequest)
                {
                    // Spell instance requests address an active instance by ushort id; unknown ids
                    // are dropped before anything else is read.
                    ushort usiID = msg.ReadUInt16();
                    if (!xEntityMaster.dixActiveSpellInstances.ContainsKey(usiID))
                        return true;
                    byte byActionType = msg.ReadByte();
                    byte byNumParams = msg.ReadByte();

                    float[] afParams = new float[byNumParams];
                    for (int i = 0; i < byNumParams; i++)
                        afParams[i] = msg.ReadSingle();

                    xEntityMaster.dixActiveSpellInstances[usiID].OnClientRequest(byActionType, afParams);
                }
                #endregion
                #region Client reads treasure map
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerReadingTreasureMap)
                {
                    // Info type 1 means the player opened a treasure map, and 0 plays animation 69
                    // on the reader.
                    byte byInfoType = msg.ReadByte();
                    long iID = msg.iConnectionIdentifier;

                    if (!dixPlayers.ContainsKey(iID))
                        return true;

                    PlayerView xReader = dixPlayers[iID];

                    if (byInfoType == 1)
                    {
                        // The id is sent as an int32 but cut to its low 16 bits. Example: 70000
                        // becomes 4464.
                        TreasureMapEntry.TreasureMapID enEntryID = (TreasureMapEntry.TreasureMapID)((ushort)msg.ReadInt32());
                        _TreasureMap_VisualStuff(xReader, TreasureMapEntry.GetTreasureMapEntry(enEntryID));

                        // The visual is relayed to every other remote player with the entry id and
                        // the reader's id.
                        foreach (PlayerView xPlayerView in dixPlayers.Values)
                        {
                            if (xPlayerView != CAS.LocalPlayer && xPlayerView != xReader)
                            {
                                byte byReadingMessageType = NetworkMessage.MessageTypes.PlayerReadingTreasureMap;
                                om = _Network_CreateMessage();
                                om.Write(byReadingMessageType);
                                om.Write((byte)1);
                                om.Write((int)(ushort)enEntryID);
                                om.Write(iID);
                                _Network_SendMessage(om, xPlayerView, 0, NetDeliveryMethod.ReliableUnordered);
                            }
                        }
                    }
                    else if (byInfoType == 0)
                    {
                        xReader.xEntity.xRenderComponent.SwitchAnimation(69, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
                #endregion
                #region Client blip timeshifts
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerRequestTimeShiftResult)
                {
                    // Time-shift result requests go to the sender's current spell charge. Without
                    // a charge, the message is dropped.
                    long iID = msg.iConnectionIdentifier;
                    if (!dixPlayers.ContainsKey(iID))
                        return true;

                    PlayerView xView = dixPlayers[iID];
                    if (xView.xEntity.xCurrentSpellCharge == null)
                        return true;

                    byte byRequestType = msg.ReadByte();

                    byte byNumParams = msg.ReadByte();
                    float[] afParams = new float[byNumParams];
                    for (int i = 0; i < byNumParams; i++)
                        afParams[i] = msg.ReadSingle();

                    xView.xEntity.xCurrentSpellCharge.RequestFromClient(byRequestType, afParams);
                }
                #endregion
                #region Client NPC request
                else if (byMessageType == NetworkMessage.MessageTypes.ClientNPCRequest)
                {
                    // NPC requests address an NPC by ushort id; unknown ids are logged only when a
                    // level is loaded.
                    ushort usiID = msg.ReadUInt16();

                    if (!dixNPCList.ContainsKey(usiID))
                    {
                        if (xLevelMaster.xCurrentLevel != null)
                            this.Log("Cliend sent NPC request on nonexisting BOC in zone: " + xLevelMaster.xCurrentLevel.enZone.ToString() + ", NPCID: " + usiID);
                        return true;
                    }

                    byte byActionType = msg.ReadByte();
                    byte byNumParams = msg.ReadByte();

                    float[] afParams = new float[byNumParams];
                    for (int i = 0; i < byNumParams; i++)
                        afParams[i] = msg.ReadSingle();

                    dixNPCList[usiID].xBehaviour.RequestFromClient(byActionType, afParams);
                }
                #endregion
                #region Client sends NPC interaction
                else if (byMessageType == NetworkMessage.MessageTypes.NPCInteraction)
                {
                    // NPC interaction needs an existing NPC and a known sender.
                    ushort usiID = msg.ReadUInt16();

                    if (!dixNPCList.ContainsKey(usiID))
                    {
                        this.Log("Cliend sent NPC request on nonexisting BOC in zone: " + xLevelMaster.xCurrentLevel.enZone.ToString() + ", NPCID: " + usiID);
                        return true;
                    }

                    NPC xTarget = dixNPCList[usiID];
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;
                    PlayerEntity xPlayer = dixPlayers[msg.iConnectionIdentifier].xEntity;

                    // Only an NPC flagged to look at the player turns and runs OnNPCInteraction;
                    // other NPCs ignore the message.
                    if (xTarget.bLookAtPlayerAtInteraction)
                    {
                        // The NPC faces the opposite direction to the player: (d + 2) % 4, so 0
                        // becomes 2 and 3 becomes 1.
                        xTarget.xRenderComponent.SwitchAnimation((byte)((xPlayer.byAnimationDirection + 2) % 4), Animation.CancelOptions.UseAnimationDefault);
                        xTarget.xBehaviour.OnNPCInteraction(xPlayer.Owner);
                    }
                }
                #endregion
                #region Client sends locking state
                else if (byMessageType == NetworkMessage.MessageTypes.LockingState)
                {
                    // A lock-on bool moves the sender's entity into or out of the locked state.
                    long iID = msg.iConnectionIdentifier;

                    if (!dixPlayers.ContainsKey(iID))
                        return true;

                    bool byLockOn = msg.ReadBoolean();
                    if (byLockOn)
                        dixPlayers[iID].xEntity.EnterLockedState();
                    else
                        dixPlayers[iID].xEntity.ExitLockedState();

                }
                #endregion
                #region Client replies card modifier
                else if (byMessageType == NetworkMessage.MessageTypes.CardMessages)
                {
                    // The card type is read before the checks, and a card bonus is applied only in
                    // roguelike mode.
                    EnemyCodex.EnemyTypes enType = (EnemyCodex.EnemyTypes)msg.ReadInt32();

                    if (dixPlayers.ContainsKey(msg.iConnectionIdentifier) && CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        Program.GetTheGame()._Cards_AddCardBonusToPlayer(dixPlayers[msg.iConnectionIdentifier], enType);

                        om = Program.game._Network_CreateMessage();
                        om.Write(NetworkMessage.MessageTypes.CardMessages);
                        om.Write(msg.iConnectionIdentifier);
                        om.Write((int)enType);
                        // The card is relayed to all on channel 17 with the sender's id.
                        Program.game._Network_SendMessage(om, 17, NetDeliveryMethod.ReliableOrdered);
                    }
                }
                #endregion
                #region Client replies quest progress
                else if (byMessageType == NetworkMessage.MessageTypes.ClientQuestProgressMessage)
                {
                    // Quest progress: ushort quest id, then subtype 0 (remote alterable values) or
                    // 3 (an answer to a skip request).
                    Quests.QuestCodex.QuestID enID = (Quests.QuestCodex.QuestID)msg.ReadUInt16();
                    byte byMessageType2 = msg.ReadByte();

                    // Subtype 0 layout: objective index, sub-index, float count, floats.
                    if (byMessageType2 == 0) //Remote alterable
                    {
                        byte byIndex = msg.ReadByte();
                        byte bySubIndex = msg.ReadByte();
                        byte byArrayLen = msg.ReadByte();
                        float[] afParams = new float[byArrayLen];
                        for (int i = 0; i < afParams.Length; i++)
                            afParams[i] = msg.ReadSingle();

                        // Only an active host quest whose objective at that index is OwnItems is
                        // updated.
                        Quests.Quest xQuest = xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(enID);
                        if (xQuest != null && xQuest.lxObjectives[byIndex].enObjectiveType == Quests.QuestObjective.ObjectiveTypes.OwnItems)
                        {
                            long lCID = msg.iConnectionIdentifier;
                            Quests.Objective_OwnItems xObj = xQuest.lxObjectives[byIndex] as Quests.Objective_OwnItems;
                            // The client's item count is stored per connection, with the float cut
                            // to UInt16. Example: 3.7 is stored as 3.
                            xObj.diiAmountPerView[lCID] = (UInt16)afParams[0];
                            xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_RecountItemObjectiveAsNonClient(xObj, enID, byIndex);
                            // A finished objective triggers CheckForCompleteSet on its quest.
                            if (xObj.bFinished)
                            {
                                xLocalPlayer.xJournalInfo.xQuestLog.CheckForCompleteSet(xQuest);
                            }

                            // The recounted total (the objective's first alterable value) is
                            // relayed to every remote player, in the same subtype-0 layout with
                            // sub-index 0 and one float.
                            foreach (PlayerView xView in dixPlayers.Values)
                            {
                                if (xView != xLocalPlayer)
                                {
                                    byte byMessageSUBType2 = NetworkMessage.MessageTypes.ClientQuestProgressMessage;
                                    om = _Network_CreateMessage();
                                    om.Write(byMessageSUBType2);
                                    om.Write((ushort)enID);
                                    om.Write((byte)0);
                                    om.Write(byIndex);
                                    om.Write((byte)0);
                                    om.Write((byte)1);
                                    om.Write((float)xObj.liAlterableValues[0]);
                                    _Network_SendMessage(om, xView, 0, NetDeliveryMethod.ReliableUnordered);
                                }
                            }
                        }
                    }
                    else if (byMessageType2 == 3)
                    {
                        // Subtype 3: the sender is recorded as having answered the skip request.
                        bool bAllenAnswered = true;
                        xGameSessionData.xRogueLikeSession.liClientsAnsweredSkipRequest.Add(msg.iConnectionIdentifier);
                        foreach (PlayerView view in dixPlayers.Values)
                        {
                            if (view != xLocalPlayer)
                                if (!xGameSessionData.xRogueLikeSession.liClientsAnsweredSkipRequest.Contains(view.iConnectionIdentifier))
                                    bAllenAnswered = false;
                        }

                        // Once every non-host player has answered, the list is cleared and the
                        // level switches to RogueLike_NewArcadia.
                        if (bAllenAnswered)
                        {
                            xGameSessionData.xRogueLikeSession.liClientsAnsweredSkipRequest.Clear();
                            _Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewArcadia), 0);
                        }
                    }
                }
                #endregion
                #region Client changes player hair

                else if (byMessageType == NetworkMessage.MessageTypes.PlayerChangesHair)
                {
                    // Subtype 0 changes the hairdo and 1 the five colours.
                    byte byMessageType2 = msg.ReadByte();

                    if (byMessageType2 == 0)
                    {//hair
                        // The hairdo is read before the sender check, so the message is fully
                        // consumed even when dropped.
                        ItemCodex.ItemTypes enHairdoType = (ItemCodex.ItemTypes)msg.ReadInt32();

                        if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                            return true;
                        PlayerView xRequester = dixPlayers[msg.iConnectionIdentifier];
                        xRequester.xEquipment.xHairdo = HairdoCodex.GetHairdoInfo(enHairdoType);

                        foreach (PlayerView xView in dixPlayers.Values)
                        {
                            if (xView != xLocalPlayer && xView != xRequester)
                            {
                                om = _Network_CreateMessage();
                                om.Write(NetworkMessage.MessageTypes.PlayerChangesHair);
                                om.Write((byte)0);
                                om.Write((int)enHairdoType);
                                om.Write(xRequester.iConnectionIdentifier);

                                _Network_SendMessage(om, xView, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableUnordered);
                            }
                        }
                    }
                    else if (byMessageType2 == 1)
                    {//clothing variations
                        // The five colour bytes come in the order hair, skin, poncho, shirt,
                        // pants, as in the join payload.
                        byte byHairColor = msg.ReadByte();
                        byte bySkinColor = msg.ReadByte();
                        byte byPonchoColor = msg.ReadByte();
                        byte byShirtColor = msg.ReadByte();
                        byte byPantColor = msg.ReadByte();

                        if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                            return true;
                        PlayerView xRequester = dixPlayers[msg.iConnectionIdentifier];
                        xRequester.xEquipment.xClothingSet = new PlayerPalette.ClothingSet(
                            (PlayerPalette.PonchoColors)byHairColor,
                            (PlayerPalette.SkinColors)bySkinColor,
                            (PlayerPalette.PonchoColors)byPonchoColor,
                            (PlayerPalette.PonchoColors)byShirtColor,
                            (PlayerPalette.PonchoColors)byPantColor);
                        // The colour shader is refreshed on the host at once.
                        xRequester.xEntity.xRenderComponent.RefreshColorShader(xRequester.xEquipment.xClothingSet);

                        foreach (PlayerView xView in dixPlayers.Values)
                        {
                            if (xView != xLocalPlayer && xView != xRequester)
                            {
                                om = _Network_CreateMessage();
                                om.Write(NetworkMessage.MessageTypes.PlayerChangesHair);
                                om.Write((byte)1);
                                om.Write(byHairColor);
                                om.Write(bySkinColor);
                                om.Write(byPonchoColor);
                                om.Write(byShirtColor);
                                om.Write(byPantColor);
                                om.Write(xRequester.iConnectionIdentifier);

                                _Network_SendMessage(om, xView, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableUnordered);
                            }
                        }
                    }
                }
                #endregion
                #region Client requests dynamic action
                else if (byMessageType == NetworkMessage.MessageTypes.DynamicActionRequest)
                {
                    // Request type picks the target: 0 a dynamic by ushort id, 1 the sender's
                    // catch mode, 2 an enemy by ushort id, 3 a bagman by byte id. The target reads
                    // the rest of the message itself.
                    byte byRequestType = msg.ReadByte();
                    if (byRequestType == 0)
                    {
                        ushort usiID = msg.ReadUInt16();
                        if (xEntityMaster.dixDynamicEnvironment.ContainsKey(usiID))
                        {
                            DynamicEnvironment xDyn = xEntityMaster.dixDynamicEnvironment[usiID];
                            xDyn.OnAdvancedNetworkMessage(msg);
                        }
                    }
                    else if (byRequestType == 1)
                    {
                        long lPlayerID = msg.iConnectionIdentifier;
                        if (!dixPlayers.ContainsKey(lPlayerID))
                            return true;
                        dixPlayers[lPlayerID].xEntity.xCatchMode.OnAdvancedNetworkMessage(msg);
                    }
                    else if (byRequestType == 2)
                    {
                        ushort usiID = msg.ReadUInt16();
                        if (!dixEnemyList.ContainsKey(usiID))
                            return true;
                        dixEnemyList[usiID].xBehaviour.OnAdvancedNetworkMessage(msg);
                    }
                    else if (byRequestType == 3)
                    {
                        byte byID = msg.ReadByte();
                        if (!xEntityMaster.dbyxBagmen.ContainsKey(byID))
                            return true;
                        xEntityMaster.dbyxBagmen[byID].OnAdvancedNetworkMessage(msg);
                    }
                }
                #endregion
                #region Client reports item pickup (Coop only)
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerGetsItem)
                {
                    long lPlayerID = msg.iConnectionIdentifier;
                    if (!dixPlayers.ContainsKey(lPlayerID))
                        return true;

                    byte byItemAction = msg.ReadByte();
                    ItemCodex.ItemTypes enType = (ItemCodex.ItemTypes)msg.ReadInt32();
                    UInt16 iID = msg.ReadUInt16();

                    // A pickup report carries an action byte, an int32 item type and a ushort item
                    // id, and creates an item-get watcher for the sender.
                    _Item_CreateItemGetWatcher(dixPlayers[lPlayerID], enType, iID, byItemAction);
                }
                #endregion
                #region Client pet shiznit
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerPetActions)
                {
                    // Pet actions are parsed entirely by _Pet_ParsePetMessage.
                    _Pet_ParsePetMessage(msg);
                }
                #endregion
                #region Client phaseshift shiznit
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerPhaseshiftActions)
                {
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;
                    // The view is needed first so the check that follows can drop a switch from a
                    // dead player showing an animation from 73 to 76.
                    PlayerView xView = dixPlayers[msg.iConnectionIdentifier];
                    //Illegal switch
                    if (xView.xViewStats.bIsDead && Utility.IsWithinRange(xView.xEntity.xRenderComponent.iActiveAnimation, 73, 76))
                        return true;

                    // Phase-shift actions: 0 enter, 1 change direction, 2 crash, 3 exit, 4 and 5
                    // invisibility, 6 forced plate change. Each one is applied on the host and
                    // then sent on channel 7 without a target view.
                    byte byActionType = msg.ReadByte();

                    // The plate id is relayed even when the plate is missing or disabled, so the
                    // relay does not show whether the host accepted it.
                    if (byActionType == 0) //Enter phaseshift
                    {
                        UInt16 iID = msg.ReadUInt16();
                        if (xEntityMaster.dixDynamicEnvironment.ContainsKey(iID))
                        {
                            PhaseShiftPlate xPlate = xEntityMaster.dixDynamicEnvironment[iID] as PhaseShiftPlate;
                            if (xPlate.bEnabled)
                                dixPlayers[msg.iConnectionIdentifier].xEntity.EnterLightShift(xPlate);
                        }
                        OutMessage outMsg = _Network_CreateMessage();

                        outMsg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                        outMsg.Write(byActionType);
                        outMsg.Write(msg.iConnectionIdentifier);
                        outMsg.Write(iID);


                        _Network_SendMessage(outMsg, 7, NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (byActionType == 1) //Change Dir
                    {
                        // Inbound layout is position, direction byte, direction vector. The relay
                        // writes position floats, the vector and then the byte, so the client
                        // reader for the relay must use that order.
                        Vector2 v2Pos = msg.ReadVector2();
                        byte byDir = msg.ReadByte();
                        Vector2 v2Dir = msg.ReadVector2();

                        xView.xEntity.xTransform.SetBoth(v2Pos);
                        xView.xEntity.ChangeLightShiftDir(byDir, v2Dir);

                        OutMessage outMsg = _Network_CreateMessage();

                        outMsg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                        outMsg.Write(byActionType);
                        outMsg.Write(xView.iConnectionIdentifier);
                        outMsg.Write(xView.xEntity.xTransform.v2Pos.X);
                        outMsg.Write(xView.xEntity.xTransform.v2Pos.Y);
                        outMsg.Write(v2Dir);
                        outMsg.Write(byDir);

                        _Network_SendMessage(outMsg, 7, NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (byActionType == 2) //crash into wall
                    {
                        // A crash or a regular exit carries the position where it happened, which
                        // is set before the state change so the entity leaves from the client's
                        // spot.
                        Vector2 v2PosCrashOn = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        xView.xEntity.xTransform.SetBoth(v2PosCrashOn);
                        xView.xEntity.PhaseShiftCrash();

                        OutMessage outMsg = _Network_CreateMessage();

                        outMsg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                        outMsg.Write(byActionType);
                        outMsg.Write(msg.iConnectionIdentifier);
                        outMsg.Write(v2PosCrashOn);

                        _Network_SendMessage(outMsg, 7, NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (byActionType == 3)//Exit regular
                    {
                        Vector2 v2PosCrashOn = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        xView.xEntity.xTransform.SetBoth(v2PosCrashOn);
                        xView.xEntity.ExitLightShift(false);

                        OutMessage outMsg = _Network_CreateMessage();

                        outMsg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                        outMsg.Write(byActionType);
                        outMsg.Write(msg.iConnectionIdentifier);
                        outMsg.Write(v2PosCrashOn);

                        _Network_SendMessage(outMsg, 7, NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (byActionType == 4) //Client request to go invisible
                    {
                        // Invisibility sets the render alpha to 0 and back to 1; the relay carries
                        // only the action and sender id.
                        xView.xEntity.xRenderComponent.fAlpha = 0.0f;
                        OutMessage outMsg = _Network_CreateMessage();

                        outMsg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                        outMsg.Write(byActionType);
                        outMsg.Write(msg.iConnectionIdentifier);

                        _Network_SendMessage(outMsg, 7, NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (byActionType == 5) // Client request to stop being invisible
                    {
                        xView.xEntity.xRenderComponent.fAlpha = 1.0f;
                        OutMessage outMsg = _Network_CreateMessage();

                        outMsg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                        outMsg.Write(byActionType);
                        outMsg.Write(msg.iConnectionIdentifier);

                        _Network_SendMessage(outMsg, 7, NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (byActionType == 6) // Forced plate change
                    {
                        // A forced plate change follows the same pattern as entering: the change
                        // applies only to an existing enabled plate, but the id is always relayed.
                        UInt16 iID = msg.ReadUInt16();
                        if (xEntityMaster.dixDynamicEnvironment.ContainsKey(iID))
                        {
                            PhaseShiftPlate xPlate = xEntityMaster.dixDynamicEnvironment[iID] as PhaseShiftPlate;
                            if (xPlate.bEnabled)
                                dixPlayers[msg.iConnectionIdentifier].xEntity.ForceChangePhaseShiftPlate(xPlate);
                        }



                        OutMessage outMsg = _Network_CreateMessage();

                        outMsg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                        outMsg.Write(byActionType);
                        outMsg.Write(msg.iConnectionIdentifier);
                        outMsg.Write(iID);

                        _Network_SendMessage(outMsg, 7, NetDeliveryMethod.ReliableOrdered);
                    }
                }
                #endregion
                #region Client Teleport field request
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerWantsToHitTheRoad)
                {
                    // Teleport requests are dropped for unknown senders and while teleporting is
                    // disabled on the level.
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier) || LevelMaster.TeleportingDisabled)
                        return true;

                    PlayerView xView = dixPlayers[msg.iConnectionIdentifier];


                    byte byActionType = msg.ReadByte();

                    if (byActionType == 0)
                    {
                        // Action 0 carries the target zone and a spot byte.
                        Level.ZoneEnum enZone = (Level.ZoneEnum)msg.ReadInt32();
                        byte bySpot = msg.ReadByte();

                        // The field is spawned 20 units above the player's position.
                        TeleportField xField = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.TeleportField, xView.xEntity.xTransform.v2Pos + new Vector2(0, -20)) as TeleportField;
                        xField.SetInfo(enZone, bySpot, xView);
                        // Its height is taken from the host player, not from the requester.
                        xField.xDistortedRC.fVirtualHeight = xLocalPlayer.xEntity.xRenderComponent.fVirtualHeight;

                        // The field creation is sent on channel 0 with id, owner, zone, position
                        // and height, so clients can show it.
                        OutMessage xMsg = _Network_CreateMessage();
                        xMsg.Write(NetworkMessage.MessageTypes.PlayerWantsToHitTheRoad);
                        xMsg.Write(NetMessage_HitTheRoad.VisualTeleportFieldCreated);
                        xMsg.Write(xField.iID);
                        xMsg.Write(xField.xOwningPlayer.iConnectionIdentifier);
                        xMsg.Write((int)xField.enZone);
                        xMsg.Write(xField.xTransform.v2Pos.X);
                        xMsg.Write(xField.xTransform.v2Pos.Y);
                        xMsg.Write(xField.xDistortedRC.fVirtualHeight);
                        _Network_SendMessage(xMsg, 0, NetDeliveryMethod.ReliableOrdered);
                    }
                }
                #endregion
                #region Client requests arrow storage
                else if (byMessageType == NetworkMessage.MessageTypes.ClienRequestsArrowStorageStatus)
                {
                    // Arrow pickup is enabled for the sender, with the query delay set to 100.
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;
                    PlayerView xView = dixPlayers[msg.iConnectionIdentifier];
                    xView.xEntity.bCanPickupArrows = true;
                    xView.xEntity.iArrowQueryDelay = 100;
                }
                #endregion
                #region Client sends password
                else if (byMessageType == NetworkMessage.MessageTypes.ReceivePassword)
                {
                    // The "password" here is the game version string, with a "d" added in the demo
                    // build, so only matching builds may join.
                    string sPass = msg.ReadString();
                    string sVersion = sVersionNumberOnly;
                    if (bIsDemo)
                        sVersion += "d";

                    om = _Network_CreateMessage();
                    om.Write(NetworkMessage.MessageTypes.PasswordControl);
                    // On a version match, a game mode byte follows; it is read only then.
                    if (sPass == sVersion)
                    {
                        // A matching mode writes 0 and adds the sender to the pending connections,
                        // which the join capacity check counts.
                        StateMaster.GameModes enMode = (StateMaster.GameModes)msg.ReadByte();
                        if (enMode == xStateMaster.enGameMode)
                        {
                            om.Write((byte)0);
                            if (enNetworkType == NetworkType.Lidgren)
                                xNetworkInfo.xServerHelper.lxConnectingPlayers.Add(new ServerHelper.ConnectingPlayer(msg.xNetConnection));
                            else if (enNetworkType == NetworkType.Steam)
                                xNetworkInfo.xServerHelper.lxConnectingPlayers.Add(new ServerHelper.ConnectingPlayer(msg.SteamID));
                        }
                        // The 6 is written in both mode cases. Reply layouts: matching version and
                        // mode → [PasswordControl, 0, 6]; matching version with a different mode →
                        // [PasswordControl, 6]; wrong version → [PasswordControl, 5].
                        om.Write((byte)6);
                    }
                    else
                    {
                        om.Write((byte)5);
                    }
                    _Network_SendMessage(om, msg);
                }
                #endregion
                #region Player selects new perk option
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerChangesPerks)
                {
                    // Three ushort perks replace the sender's perks.
                    long iID = msg.iConnectionIdentifier;

                    if (!dixPlayers.ContainsKey(iID))
                        return true;

                    PlayerView xPlayerView = dixPlayers[iID];
                    xPlayerView.xViewStats.enPerk01 = (RogueLikeMode.Perks)msg.ReadUInt16();
                    xPlayerView.xViewStats.enPerk02 = (RogueLikeMode.Perks)msg.ReadUInt16();
                    xPlayerView.xViewStats.enPerk03 = (RogueLikeMode.Perks)msg.ReadUInt16();


                    // The relay is wrapped in MessageChecksumControl, matching the unwrap at the
                    // top of this method.
                    om = _Network_CreateMessage();
                    om.Write(NetworkMessage.MessageTypes.MessageChecksumControl);
                    om.Write(NetworkMessage.MessageTypes.PlayerChangesPerks);
                    om.Write(xPlayerView.iConnectionIdentifier);

                    om.Write((ushort)xPlayerView.xViewStats.enPerk01);
                    om.Write((ushort)xPlayerView.xViewStats.enPerk02);
                    om.Write((ushort)xPlayerView.xViewStats.enPerk03);

                    _Network_SendMessage(om, 7, NetDeliveryMethod.ReliableOrdered);


                }
                #endregion
                #region Client changes headgear visibility
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerChangesHeadgearVisibility)
                {
                    // The headgear byte: 0 hides the hat, 1 shows it, 2 hides the facegear, and 3
                    // or more shows the facegear.
                    long iID = msg.iConnectionIdentifier;
                    if (dixPlayers.ContainsKey(iID))
                    {
                        byte byItem = msg.ReadByte();

                        if (byItem < 2)
                            dixPlayers[iID].xEquipment.bHideHat = (byItem == 0);
                        else
                            dixPlayers[iID].xEquipment.bHideFacegear = (byItem == 2);

                        om = _Network_CreateMessage();
                        om.Write(NetworkMessage.MessageTypes.PlayerChangesHeadgearVisibility);
                        om.Write(iID);
                        om.Write(byItem);
                        // Sent on channel 3 without a target view, with the sender's id and the
                        // raw byte.
                        _Network_SendMessage(om, 3, NetDeliveryMethod.ReliableOrdered);
                    }
                }
                #endregion
                #region Client removes a skill
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerDeLevelUpMessage)
                {
                    // Removing a skill decrements the stored level before _Skill_DeLeveled runs.
                    long iID = msg.iConnectionIdentifier;

                    if (!dixPlayers.ContainsKey(iID))
                        return true;

                    PlayerView xPlayerView = dixPlayers[iID];
                    SpellCodex.SpellTypes enSpell = (SpellCodex.SpellTypes)msg.ReadUInt16();
                    xPlayerView.xViewStats._denbySkills[enSpell]--;
                    _Skill_DeLeveled(xPlayerView, enSpell, false);
                }
                #endregion
                #region Player Pickup No Spawn
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerPickupNoSpawn)
                {
                    // A dropped item is spawned at the host player's position, with the host's
                    // height and collider layer.
                    long iID = msg.iConnectionIdentifier;
                    if (!dixPlayers.ContainsKey(iID))
                        return true;
                    ItemCodex.ItemTypes enType = (ItemCodex.ItemTypes)msg.ReadInt32();
                    PlayerView xPlayer = dixPlayers[iID];

                    // Special case: in Desert_PortTown, with item types from 11000 to 11045
                    // inclusive and the _SideQuest_Vanjie quest active.
                    bool bTempSpawnAbove =
                        xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.Desert_PortTown
                        && (int)enType >= 11000
                        && (int)enType <= 11045
                        && xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_Vanjie) != null;

                    Item xNewItem;

                    // In that case the random direction is scaled to 0.2, so the item barely
                    // moves.
                    if (bTempSpawnAbove)
                    {
                        xNewItem = _EntityMaster_AddItem(enType, xLocalPlayer.xEntity.xTransform.v2Pos, xLocalPlayer.xEntity.xRenderComponent.fVirtualHeight, xLocalPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer, Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 0.2f);
                    }
                    else
                        xNewItem = _EntityMaster_AddItem(enType, xLocalPlayer.xEntity.xTransform.v2Pos, xLocalPlayer.xEntity.xRenderComponent.fVirtualHeight, xLocalPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer, Utility.RandomizeVector2Direction(CAS.RandomInLogic));

                    // The sender cannot pick the item back up until the 600 count clears the block
                    // list.
                    xNewItem.bItemWasDropped = true;
                    xNewItem.lxCantPickUp.Add(xPlayer);
                    xNewItem.iClearCantPickUpListIn = 600;
                    // The special case also reduces the pickup range.
                    if (bTempSpawnAbove)
                        xNewItem.bReducedPickupRange = true;
                }
                #endregion
                #region Player Uses emote
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerUsesEmote)
                {
                    // Emotes are played on the host and relayed on channel 12 with the sender's
                    // id.
                    long iID = msg.iConnectionIdentifier;

                    if (!dixPlayers.ContainsKey(iID))
                        return true;

                    PlayerView xPlayer= dixPlayers[iID];
                    ChatWindow.Emotes enWho = (ChatWindow.Emotes)msg.ReadByte();

                    _Chat_DoEmote(enWho, xPlayer,false);

                    OutMessage om1 = _Network_CreateMessage();

                    om1.Write(NetworkMessage.MessageTypes.PlayerUsesEmote);
                    om1.Write(xPlayer.iConnectionIdentifier);
                    om1.Write((byte)enWho);

                    _Network_SendMessage(om1, 12, NetDeliveryMethod.ReliableOrdered);
                }
                #endregion
                #region Player Sends house
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerSendsHouse)
                {
                    // The house upload has the same layout as in the join: an int32 length, then
                    // the bytes.
                    long iID = msg.iConnectionIdentifier;

                    if (!dixPlayers.ContainsKey(iID))
                        return true;

                    PlayerView xPlayer = dixPlayers[iID];
                    int iLen = msg.ReadInt32();
                    // Negative lengths and lengths beyond the remaining bytes are both rejected.
                    if (iLen < 0 || iLen > msg.BaseStream.Length - msg.BaseStream.Position)
                        return true;

                    // The stream is created even for length 0, so the relay below can send an
                    // empty house.
                    MemoryStream stamremote2 = new MemoryStream(iLen);
                    if (iLen > 0)
                    {

                        BinaryWriter bw = new BinaryWriter(stamremote2);
                        bw.Write(msg.ReadBytes(iLen));
                        xGameSessionData.AddRemoteHouseConfig(xPlayer, stamremote2);
                    }
                    else
                        xGameSessionData.RemoveHouseConfig(xPlayer.xEntity.byPlayerNumberOnServer);

                    // House bagmen use id 100 plus the owner's player number. Example: player 2 →
                    // 102.
                    Bagmen.HousingBagman xBagman = _EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100 + xPlayer.xEntity.byPlayerNumberOnServer));
                    if (xBagman != null)
                        xBagman.LoadHouseOfPlayer(xPlayer);


                    // The new house is sent to all on RandomAndUncommon_12 as player number,
                    // length and bytes.
                    om = Program.game._Network_CreateMessage(NetworkMessage.MessageTypes.PlayerSendsHouse, true);
                    om.Write(xPlayer.xEntity.byPlayerNumberOnServer);
                    om.Write((int)stamremote2.Length);
                    om.Write(stamremote2.GetBuffer(), 0, (int)stamremote2.Length);
                    Program.game._Network_SendMessage(om, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);
                }
                #endregion
                #region Player wants to blink
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerWantsToBlink)
                {
                    // Blink uses a direct lookup. Its destination comes as int16 values, followed
                    // by an int32 precast length, an int16 time and a byte.
                    PlayerView xPlayerView = dixPlayers[msg.iConnectionIdentifier];
                    Vector2 v2TrueDestination = new Vector2(msg.ReadInt16(), msg.ReadInt16());

                    int iPreCastLength = msg.ReadInt32();
                    float fTime = msg.ReadInt16();
                    byte byTUK = msg.ReadByte();

                    _Player_PerformBlink(xPlayerView, v2TrueDestination, iPreCastLength, fTime, byTUK);
                }
                #endregion
                #region Player Uses Medicine
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerUsesMedicine)
                {
                    // Medicine use drinks the potion on the host.
                    ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)msg.ReadInt32();
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;
                    PlayerView xView = dixPlayers[msg.iConnectionIdentifier];
                    _Player_UsePotion(xView, enItem);

                    // Skip frames are the ping divided by about 16.67 ms, truncated. Example: a
                    // ping of 50 gives 3.
                    xView.xEntity.xRenderComponent.iClientSkipFrames = (int)(xView.iReportedPing / 16.66666f);
                    // The shield input and state are cleared, so drinking does not leave the
                    // shield raised.
                    xView.xInputHelper.Shield.bDown = xView.xInputHelper.Shield.bPressed = false;
                    xView.xEntity.bShieldUp = false;


                }
                #endregion
                #region Player Enters Twilight
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerMovesToTwilight)
                {
                    // Entering and leaving twilight only need a known sender.
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;
                    PlayerView xView = dixPlayers[msg.iConnectionIdentifier];

                    EnterTwilightMode(xView);
                }
                #endregion
                #region Player Leaves Twilight
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerMovesFromTwilight)
                {
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;
                    PlayerView xView = dixPlayers[msg.iConnectionIdentifier];
                    ExitTwilightMode(xView);
                }
                #endregion
                #region Player Dashes
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerDashToPosition)
                {
                    // The dash target is read before the sender check.
                    Vector2 v2NewPos = msg.ReadVector2();
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;
                    PlayerView xView = dixPlayers[msg.iConnectionIdentifier];

                    // A ghost image effect is added before the move, then both positions are set
                    // to the target.
                    Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(xView, 0.1f));
                    xView.xEntity.xTransform.SetBoth(v2NewPos);

                    //Send out
                    om = Program.game._Network_CreateMessage();

                    // The relay on Input_2 names the player by number, not by connection id.
                    om.Write(NetworkMessage.MessageTypes.PlayerDashToPosition);
                    om.Write(xView.xEntity.byPlayerNumberOnServer);
                    om.Write(v2NewPos);

                    Program.game._Network_SendMessage(om, SequenceChannel.Input_2,NetDeliveryMethod.ReliableOrdered);
                }
                #endregion
                #region Player announces position after teleport
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerAnnouncesPosition)
                {
                    // The player is named by number. An unknown number drops the message with the
                    // position unread.
                    byte byID = msg.ReadByte();
                    PlayerView xView = Program.game._Player_GetPlayerViewByNumber(byID,true);

                    if (xView != null)
                    {
                        Vector2 v2Pos = new Vector2(msg.ReadSingle(),msg.ReadSingle());
                        // Only the server-side position is set.
                        xView.xEntity.xTransform.v2ServerPos = v2Pos;

                        om = Program.game._Network_CreateMessage();

                        om.Write(NetworkMessage.MessageTypes.PlayerAnnouncesPosition); 
                        om.Write(byID);
                        // The relay echoes the entity's current v2Pos, not the value just
                        // received.
                        om.Write(xView.xEntity.xTransform.v2Pos.X);
                        om.Write(xView.xEntity.xTransform.v2Pos.Y);

                        Program.game._Network_SendMessage(om, SequenceChannel.Input_2, NetDeliveryMethod.ReliableOrdered);
                    }
                }
                #endregion
                #region Player pin actions
                else if (byMessageType == NetworkMessage.MessageTypes.PlayerPerformsPinActions)
                {
                    // Pin actions: 0 sets all four pins, 1 and 2 activate or deactivate one, 123
                    // reports a spawn circle result, 124 fires wand-like projectiles.
                    if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                        return true;
                    PlayerView xView = dixPlayers[msg.iConnectionIdentifier];

                    //Switching (Server notices clients)
                    byte byActionType = msg.ReadByte();

                    if (byActionType == 0)
                    {
                        // Exactly four ushort pins replace the list, and they are relayed in the
                        // same order by player number.
                        xView.xEquipment.lenEquippedPins = new List<PinCodex.PinType>()
                        {
                            (PinCodex.PinType)msg.ReadUInt16(),
                            (PinCodex.PinType)msg.ReadUInt16(),
                            (PinCodex.PinType)msg.ReadUInt16(),
                            (PinCodex.PinType)msg.ReadUInt16()
                        };

                        //Update to all views
                        om = Program.game._Network_CreateMessage(NetworkMessage.MessageTypes.PlayerPerformsPinActions, false);
                        om.Write((byte)0);//subtype
                        om.Write(xView.xEntity.byPlayerNumberOnServer);
                        om.Write((ushort)xView.xEquipment.lenEquippedPins[0]);
                        om.Write((ushort)xView.xEquipment.lenEquippedPins[1]);
                        om.Write((ushort)xView.xEquipment.lenEquippedPins[2]);
                        om.Write((ushort)xView.xEquipment.lenEquippedPins[3]);


                        Program.game._Network_SendMessage(om,SequenceChannel.EquipmentChangesOrItemUse_3,NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (byActionType == 1)
                    {//Badge activation
                        _RogueLike_ActivatePin(xView, (PinCodex.PinType)msg.ReadUInt16(), true);
                    }
                    else if (byActionType == 2)
                    {//Badge deactivation
                        _RogueLike_DeactivatePin(xView, (PinCodex.PinType)msg.ReadUInt16(), true);
                    }
                    else if (byActionType == 123)
                    {//Badge spawn circle
                        // A status of 0 is a success and 1 a failure; other values are ignored.
                        PinCodex.PinType enPin = (PinCodex.PinType)msg.ReadUInt16();
                        byte byStat = msg.ReadByte();

                        if (byStat == 0)
                            Watchers.BadgeSpawnCirclesThatBuff.OnSuccess(xView, enPin);
                        else if (byStat == 1)
                            Watchers.BadgeSpawnCirclesThatBuff.OnFailure(xView, enPin);
                    }

                    else if (byActionType == 124)
                    {//Badge wandlike attacks lock in on targets
                        // Layout: relative target vector, client id, charge level, type. Type 0
                        // fires Generic1H and 1 fires Generic2H.
                        Vector2 v2TargetRelative = msg.ReadVector2();
                        byte byClientID = msg.ReadByte();
                        byte byChargeLevel = msg.ReadByte();
                        byte byType = msg.ReadByte();

                        if (byType == 0)
                            xView.xEntity.FireWandProjectile(v2TargetRelative, WeaponInfo.AutoAttackSpell.Generic1H, 1f, byChargeLevel, byClientID);
                        else if (byType == 1)
                            xView.xEntity.FireWandProjectile(v2TargetRelative, WeaponInfo.AutoAttackSpell.Generic2H, 1f, byChargeLevel, byClientID);
                    }
                }
                #endregion
                #region Client misc actions
                else if (byMessageType == 252)
                {
                    // Misc actions under type 252, picked by the next byte.
                    byte byActionType = msg.ReadByte();

                    if (byActionType == 0)
                    {
                        long lPlayerID = msg.iConnectionIdentifier;
                        if (!dixPlayers.ContainsKey(lPlayerID))
                            return true;

                        // Action 0 lowers Full targeting to EngagedOnly and reports the entity's
                        // removal to the enemies even when targeting was already lowered.
                        if (dixPlayers[lPlayerID].xEntity.enTargetable == PlayerEntity.Targetable.Full)
                            dixPlayers[lPlayerID].xEntity.enTargetable = PlayerEntity.Targetable.EngagedOnly;
                        _Enemies_ReportWorldActorRemoval(dixPlayers[lPlayerID].xEntity);
                    }
                    else if (byActionType == 1)
                    {
                        long lPlayerID = msg.iConnectionIdentifier;
                        if (!dixPlayers.ContainsKey(lPlayerID))
                            return true;

                        // Action 1 restores Full targeting only from EngagedOnly.
                        if (dixPlayers[lPlayerID].xEntity.enTargetable == PlayerEntity.Targetable.EngagedOnly)
                            dixPlayers[lPlayerID].xEntity.enTargetable = PlayerEntity.Targetable.Full;
                    }
                    else if (byActionType == 2)
                    {
                        // Action 2 carries floats. A first value of 0 fires remote trigger 01 if
                        // it is not active yet, else 02; when both are active, nothing happens.
                        byte byNumParams = msg.ReadByte();
                        float[] afParams = new float[byNumParams];
                        for (int i = 0; i < afParams.Length; i++)
                            afParams[i] = msg.ReadSingle();

                        if (afParams.Length > 0 && afParams[0] == 0f)
                        {
                            if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Misc_RemoteTrigger01))
                                _Trigger_HandleTriggerEvent(FlagCodex.FlagID._Misc_RemoteTrigger01);
                            else if (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Misc_RemoteTrigger02))
                                _Trigger_HandleTriggerEvent(FlagCodex.FlagID._Misc_RemoteTrigger02);
                        }
                    }
                    else if (byActionType == 5)
                    {
                        byte byAnim = msg.ReadByte();
                        long lPlayerID = msg.iConnectionIdentifier;
                        // Action 5 plays animation 16 plus the byte. Example: 2 gives 18.
                        if (dixPlayers.ContainsKey(lPlayerID))
                            dixPlayers[lPlayerID].xEntity.xRenderComponent.SwitchAnimation((ushort)(16 + byAnim), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else if (byActionType == 7)
                    {
                        long lPlayerID = msg.iConnectionIdentifier;
                        if (!dixPlayers.ContainsKey(lPlayerID))
                            return true;

                        PlayerEntity xEntity = dixPlayers[lPlayerID].xEntity;
                        byte bySubType = msg.ReadByte();
                        // Action 7, subtype 0 drops the bow; when the animation is between 320 and
                        // 339, it returns to the facing animation.
                        if (bySubType == 0)
                        {
                            xEntity.bBowReady = false;
                            if (Utility.IsWithinRange(xEntity.xRenderComponent.iActiveAnimation, 320, 339))
                                xEntity.xRenderComponent.SwitchAnimation(xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else if (bySubType == 1)
                        {
                            // Subtype 1 marks the sender's flamethrower instances for removal, and
                            // subtype 2 calls Return on its throw instances.
                            foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                            {
                                if (xInstance.xSpellOwner == xEntity && xInstance is _Spells_FlamethrowerInstance)
                                    xInstance.bToBeDestroyed = true;
                            }
                        }
                        else if (bySubType == 2)
                        {
                            foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                            {
                                if (xInstance.xSpellOwner == xEntity && xInstance is _Spells_ThrowInstance)
                                    (xInstance as _Spells_ThrowInstance).Return(false);
                            }
                        }
                    }
                    else if (byActionType == 8)
                    {
                        // Action 8 sets the cheat flag on the current run data when present and
                        // sends [252, 8] on RandomAndUncommon_12.
                        if (xGameSessionData.xRogueLikeSession.xCurrentRunMetaData != null)
                            xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.bMultiplayerCheatMessageReceived = true;

                        om = _Network_CreateMessage();
                        om.Write((byte)252);
                        om.Write((byte)8);
                        _Network_SendMessage(om, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (byActionType == 11)
                    {
                        long lPlayerID = msg.iConnectionIdentifier;
                        if (!dixPlayers.ContainsKey(lPlayerID))
                            return true;

                        byte byOwnerNumber = dixPlayers[lPlayerID].xEntity.byPlayerNumberOnServer;

                        // Action 11 tells all that this player's house is being decorated, by
                        // owner number.
                        om = Program.game._Network_CreateMessage(252, true);
                        om.Write((byte)11);
                        om.Write(byOwnerNumber);
                        Program.game._Network_SendMessage(om, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);

                        // In the matching housing bagman, the owner is marked as in the GUI.
                        Bagmen.HousingBagman xBagman = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100 + byOwnerNumber));
                        if (xBagman != null)
                        {
                            xBagman.bRemoteOwnerInGUI = true;
                            foreach (PlayerView xView in Program.game.dixPlayers.Values)
                            {
                                // Every other player standing inside the house bounds is phased
                                // out, and the host gets a notice if it is among them.
                                if (xView.xEntity.byPlayerNumberOnServer != xBagman.byOwner && xBagman.recFullBounds.Contains(Utility.Vector2ToPoint(xView.xEntity.xTransform.v2Pos)))
                                {
                                    _Level_CommencePhasing(xView, xBagman.xPhaseField);
                                    if (xView == CAS.LocalPlayer)
                                        Program.game._Dialogue_EnterCustomDialogueLine(CAS.GetLibraryText("NoticesAndTips", "MultiplayerHouseDecorationNotice_Kicked"), false);
                                }
                            }
                        }
                    }
                    else if (byActionType == 13)
                    {
                        long lPlayerID = msg.iConnectionIdentifier;
                        if (!dixPlayers.ContainsKey(lPlayerID))
                            return true;

                        byte byOwnerNumber = dixPlayers[lPlayerID].xEntity.byPlayerNumberOnServer;

                        om = Program.game._Network_CreateMessage(252, true);
                        om.Write((byte)13);
                        om.Write(byOwnerNumber);
                        Program.game._Network_SendMessage(om, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);

                        // Action 13 clears the in-GUI flag after the same relay.
                        Bagmen.HousingBagman xBagman = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100 + byOwnerNumber));
                        if (xBagman != null)
                            xBagman.bRemoteOwnerInGUI = false;
                    }
                    else if (byActionType == 14)
                    {
                        long lPlayerID = msg.iConnectionIdentifier;
                        if (!dixPlayers.ContainsKey(lPlayerID))
                            return true;

                        PlayerView xView = dixPlayers[lPlayerID];
                        byte byHouseOwner = msg.ReadByte();
                        // Action 14 phases the sender to the entrance of the named owner's house,
                        // when that house's bagman exists, and relays the sender's number and the
                        // owner.
                        Bagmen.HousingBagman xBagman = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100 + byHouseOwner));
                        if (xBagman == null)
                            return true;

                        _Level_CommencePhasing(xView, new Level.PhasingField(Rectangle.Empty, xBagman.xParentHouse.GetHouseEntrancePoint(), 1));

                        om = _Network_CreateMessage();
                        om.Write((byte)252);
                        om.Write((byte)14);
                        om.Write(xView.xEntity.byPlayerNumberOnServer);
                        om.Write(byHouseOwner);
                        _Network_SendMessage(om, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
                    }
                    else if (byActionType == 16)
                    {
                        long lPlayerID = msg.iConnectionIdentifier;
                        if (!dixPlayers.ContainsKey(lPlayerID))
                            return true;

                        byte byShieldState = msg.ReadByte();
                        PlayerView xView = dixPlayers[lPlayerID];
                        // Action 16 with state 0 lowers a raised shield and resets the animation
                        // and the input.
                        if (byShieldState == 0 && xView.xEntity.bShieldUp)
                        {
                            xView.xEntity.xRenderComponent.SwitchAnimation(xView.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
                            xView.xEntity.bShieldUp = false;
                            xView.xInputHelper.Shield.bDown = false;
                        }
                    }
                    else if (byActionType == 17)
                    {
                        long lPlayerID = msg.iConnectionIdentifier;
                        if (!dixPlayers.ContainsKey(lPlayerID))
                            return true;

                        // Action 17 changes or creates the sender's butterfly pheromone with the
                        // given type byte.
                        byte byPheromoneType = msg.ReadByte();
                        PlayerView xView = dixPlayers[lPlayerID];
                        if (xView != null)
                            _Ridiculon_ButterflyPheromones.ChangeOrCreate(xView, byPheromoneType);
                    }
                }
                #endregion
                #region Coop code actions
                else if (byMessageType == NetworkMessage.MessageTypes.CoopCode)
                {
                    // Coop actions, picked by the next byte.
                    byte byActionType = msg.ReadByte();

                    #region Trigger event
                    // Action 6 fires the trigger event named by a ushort flag.
                    if (byActionType == 6)
                    {
                        _Trigger_HandleTriggerEvent((FlagCodex.FlagID)msg.ReadUInt16());
                    }
                    #endregion
                    #region Player bow actions
                    else if (byActionType == 10)
                    {
                        if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                            return true;

                        PlayerView xView = dixPlayers[msg.iConnectionIdentifier];
                        byte byBowAction = msg.ReadByte();
                        // Bow action 0 readies the bow only when an attack or spell can be
                        // cancelled; the direction byte is read either way.
                        if (byBowAction == 0)
                        {
                            byte byDir = msg.ReadByte();
                            if (xView.xEntity.bAttackCancelable || xView.xEntity.bSpellCancelable)
                            {
                                xView.xEntity.byAnimationDirection = byDir;
                                // The ready animation is 300 plus the direction. Firing plays 304
                                // plus the direction.
                                xView.xEntity.xRenderComponent.SwitchAnimation((ushort)(300 + xView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                                xView.xEntity.bShieldUp = false;
                                xView.xEntity.bBowReady = true;
                            }
                        }
                        else if (byBowAction == 1 && xView.xEntity.bBowReady)
                        {
                            // Firing needs a readied bow. It clears the ready state, so one ready
                            // allows one shot.
                            xView.xEntity.bBowReady = false;
                            xView.xEntity.xRenderComponent.SwitchAnimation((ushort)(304 + xView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                            SpellCodex.SpellTypes enSpell = SpellCodex.SpellTypes._Skill_Bow_ShootArrow;
                            // The arrow is shot through the spell activation callback with an
                            // empty string, owned by the sender's view.
                            ISpellActivation xActivation = SpellCodex.GetSpellDescription(enSpell).GetActivation();
                            xActivation.xOwnerView = xView.xEntity.Owner;
                            xActivation.AnimationActivationCallback("");

                            // Only the shooter is told, with [CoopCode, 10, 0] on PlayerStuff_7.
                            OutMessage outMsg = _Network_CreateMessage();
                            outMsg.Write(NetworkMessage.MessageTypes.CoopCode);
                            outMsg.Write((byte)10);
                            outMsg.Write((byte)0);
                            _Network_SendMessage(outMsg, xView, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                    #endregion
                    #region Player money
                    else if (byActionType == 13)
                    {
                        long lPlayerID = msg.iConnectionIdentifier;
                        if (!dixPlayers.ContainsKey(lPlayerID))
                            return true;

                        // Money action 0 sets the sender's money and relays it on channel 7, and
                        // action 1 requests money.
                        byte byMoneyAction = msg.ReadByte();
                        if (byMoneyAction == 0)
                        {
                            int iMoney = msg.ReadInt32();
                            dixPlayers[lPlayerID].xInventory.SetMoney(iMoney);

                            om = _Network_CreateMessage();
                            om.Write(NetworkMessage.MessageTypes.CoopCode);
                            om.Write((byte)13);
                            om.Write((byte)0);
                            om.Write(lPlayerID);
                            om.Write(iMoney);
                            _Network_SendMessage(om, 7, NetDeliveryMethod.ReliableOrdered);
                        }
                        else if (byMoneyAction == 1)
                        {
                            _Network_RequestPlayerMoney();
                        }
                    }
                    #endregion
                    #region Player book emote
                    else if (byActionType == 17)
                    {
                        // The book emote opens or closes on the host, and the bool is relayed with
                        // the sender id on channel 7.
                        long lPlayerID = msg.iConnectionIdentifier;
                        if (dixPlayers.ContainsKey(lPlayerID))
                        {
                            PlayerView xView = dixPlayers[lPlayerID];
                            bool bOpen = msg.ReadBoolean();
                            if (bOpen)
                                xView.xEntity.OpenBookEmote();
                            else
                                xView.xEntity.CloseBookEmote();

                            om = _Network_CreateMessage();
                            om.Write(NetworkMessage.MessageTypes.CoopCode);
                            om.Write((byte)17);
                            om.Write(lPlayerID);
                            om.Write(bOpen);
                            _Network_SendMessage(om, 7, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                    #endregion
                    #region Trigger event with parameter
                    else if (byActionType == 19)
                    {
                        // Action 19 fires a trigger event with a byte parameter.
                        _Trigger_HandleTriggerEvent((FlagCodex.FlagID)msg.ReadUInt16(), msg.ReadByte());
                    }
                    #endregion
                    #region Player Changes Phaseshift Shape
                    else if (byActionType == 21)
                    {
                        // The shape byte is read before the sender check, then applied and
                        // relayed.
                        long lPlayerID = msg.iConnectionIdentifier;
                        byte byShape = msg.ReadByte();

                        if (!dixPlayers.ContainsKey(lPlayerID))
                            return true;

                        _Player_ChangePhaseShiftShape(dixPlayers[lPlayerID], byShape);

                        om = _Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, false);
                        om.Write((byte)21);
                        om.Write(lPlayerID);
                        om.Write(byShape);

                        _Network_SendMessage(om, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
                    }
                    #endregion
                    #region Player Buys House
                    else if (byActionType == 24)
                    {
                        if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                            return true;
                        PlayerView xPlayer = dixPlayers[msg.iConnectionIdentifier];

                        // A house purchase gives the sender the home key.
                        xPlayer.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey, 1);

                        om = _Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, true);
                        om.Write((byte)24);
                        om.Write((byte)1);
                        om.Write(xPlayer.xEntity.byPlayerNumberOnServer);

                        _Network_SendMessage(om, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);

                        if (CAS.DebugAssert(true))
                            CAS.AddChatMessage("Got message about client house purchase! " + xPlayer.xEntity.byPlayerNumberOnServer);

                        // The buyer's house bagman (100 plus number) refreshes its colliders after
                        // the purchase.
                        Bagmen.HousingBagman xBagman = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100 + xPlayer.xEntity.byPlayerNumberOnServer));
                        if (xBagman != null)
                            xBagman.RefreshColliders();
                    }
                    #endregion
                    #region Player cancels skill
                    else if (byActionType == 26)
                    {
                        if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                            return true;

                        PlayerView xView = dixPlayers[msg.iConnectionIdentifier];
                        SpellCodex.SpellTypes enSpell = (SpellCodex.SpellTypes)msg.ReadUInt16();

                        // Action 26 cancels a skill by killing the sender's instances of that
                        // type.
                        if (enSpell == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone)
                        {
                            foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                            {
                                if (xInstance.enType == SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone)
                                    if (((_Skills_ShadowCloneInstance)xInstance).xSpellOwner == xView.xEntity)
                                    {
                                        ((_Skills_ShadowCloneInstance)xInstance).Kill();
                                        // The shadow clone and the summon cloud also remove their
                                        // SP block; berserk and the badge cloud do not.
                                        xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Skill_OneHanded_ShadowClone);
                                    }
                            }
                        }
                        else if (enSpell == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode)
                        {
                            foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                            {
                                if (xInstance.enType == SpellCodex.SpellTypes._Skill_TwoHanded_BerserkMode)
                                    if (((_Skills_BerserkInstance)xInstance).xSpellOwner == xView.xEntity)
                                        ((_Skills_BerserkInstance)xInstance).Kill();
                            }
                        }
                        else if (enSpell == SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
                        {
                            foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                            {
                                if (xInstance.enType == SpellCodex.SpellTypes._Magic_Wind_SummonCloud)
                                    if (((_Spells_CloudInstance)xInstance).xSpellOwner == xView.xEntity)
                                    {
                                        ((_Spells_CloudInstance)xInstance).Kill();
                                        xView.xEntity.xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Wind_SummonCloud);
                                    }
                            }
                        }
                        else if (enSpell == SpellCodex.SpellTypes._Misc_BadgeCloud)
                        {
                            foreach (ISpellInstance xInstance in xEntityMaster.dixActiveSpellInstances.Values)
                            {
                                if (xInstance.enType == SpellCodex.SpellTypes._Misc_BadgeCloud)
                                    if (((_Spells_BadgeCloudInstance)xInstance).xSpellOwner == xView.xEntity)
                                        ((_Spells_BadgeCloudInstance)xInstance).Kill();
                            }
                        }
                    }
                    #endregion
                    #region Player changes bows
                    else if (byActionType == 27)
                    {
                        // A bow switch uses a direct lookup, relays the number and bow level, then
                        // switches the host's copy.
                        PlayerView xView = dixPlayers[msg.iConnectionIdentifier];

                        byte bySpotTaken = xView.xEntity.byPlayerNumberOnServer;
                        byte byBowLevel = msg.ReadByte();

                        om = _Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, false);
                        om.Write((byte)27);
                        om.Write(bySpotTaken);
                        om.Write(byBowLevel);
                        _Network_SendMessage(om, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);

                        _Player_SwitchBow(xView, byBowLevel, false);
                    }
                    #endregion
                    #region Player confirms things
                    else if (byActionType == 32)
                    {
                        // Action 32 records the sender as confirmed for the time shift.
                        if (dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                            xGameSessionData.xRogueLikeSession.lxViewsConfirmedForTimeshift.Add(dixPlayers[msg.iConnectionIdentifier]);
                        // The method returns as soon as any non-host player has not confirmed, so
                        // the switch happens only on the last confirmation.
                        foreach (PlayerView xPlayer in dixPlayers.Values)
                        {
                            if (xPlayer != xLocalPlayer && !xGameSessionData.xRogueLikeSession.lxViewsConfirmedForTimeshift.Contains(xPlayer))
                                return true;
                        }
                        xGameSessionData.xRogueLikeSession.lxViewsConfirmedForTimeshift.Clear();

                        // After clearing the list, the level switches to RogueLike_NewFloor with
                        // the value 3.
                        Program.game._Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, Level.ZoneEnum.RogueLike_NewFloor);
                    }
                    #endregion
                    #region Player wants to give up on Arena mode
                    else if (byActionType == 38)
                    {
                        if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                            return true;

                        PlayerView xSendingView = dixPlayers[msg.iConnectionIdentifier];
                        byte byType = msg.ReadByte();

                        // Arena menu messages apply only while an ArcadeModeArenaMenu is open: a
                        // snapshot is stored by player number, a confirmation is set, or a cancel
                        // is run.
                        if (byType == ArcadeModeArenaMenu.MSG_SENDPLAYERSNAPSHOT)
                        {
                            if (xGenericMenu != null && xGenericMenu is ArcadeModeArenaMenu)
                                (xGenericMenu as ArcadeModeArenaMenu).dbyxChosenCharacters[xSendingView.xEntity.byPlayerNumberOnServer] = GameSessionData.RogueLikeSession.ArcadeModeRunSnapshot.FloorSnapshot.ReadPlayerSnapshot(msg);
                        }
                        else if (byType == ArcadeModeArenaMenu.MSG_PLAYER_CONFIRM)
                        {
                            if (xGenericMenu != null && xGenericMenu is ArcadeModeArenaMenu)
                                (xGenericMenu as ArcadeModeArenaMenu).dbybMultiplayerConfirmation[xSendingView.xEntity.byPlayerNumberOnServer] = true;
                        }
                        else if (byType == ArcadeModeArenaMenu.MSG_PLAYER_CANCELED)
                        {
                            if (xGenericMenu != null && xGenericMenu is ArcadeModeArenaMenu)
                                (xGenericMenu as ArcadeModeArenaMenu).ClientCancel();
                        }
                    }
                    #endregion
                    #region Player wants to buy carried egg
                    else if (byActionType == 39)
                    {
                        if (!dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                            return true;

                        PlayerView xSendingView = dixPlayers[msg.iConnectionIdentifier];
                        byte byType = msg.ReadByte();
                        // Egg purchase type 0 gives an egg only when the desired spot is free.
                        if (byType == 0)
                        {
                            NPCCodex.NPCTypes enGoalPet = ((NPCCodex.NPCTypes)(msg.ReadInt32()));
                            byte byDesiredSpot = msg.ReadByte();
                            byte byGetSpot = CAS.WorldRogueLikeData.GetFreeEggSpot(byDesiredSpot);
                            bool bSpotFound = (byDesiredSpot == byGetSpot);
                            if (bSpotFound)
                                _RogueLike_CreatePetEgg(xSendingView, byGetSpot, enGoalPet);
                            else
                            {
                                // When the spot is taken, the current hatching list is sent to all
                                // (subtype 3) in place of the egg.
                                OutMessage xMsg = _Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, true);
                                xMsg.Write(NetworkMessage.AltCoopCode.GetPetRequest);
                                xMsg.Write((byte)3);
                                xMsg.Write((byte)CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Count);
                                for (int i = 0; i < CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Count; i++)
                                {
                                    xMsg.Write(CAS.RogueLikeSession.lxCurrentlyHatchingEggs[i].byPlayerOwner);
                                    CAS.RogueLikeSession.lxCurrentlyHatchingEggs[i].Write(xMsg);
                                }

                                _Network_SendMessage(xMsg, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                            }

                        }
                        else if (byType == 4)
                        {
                            byte bySlot = msg.ReadByte();
                            byte byDebt = msg.ReadByte();
                            // Type 4 stores the egg debt per connection and relays it by player
                            // number.
                            CAS.RogueLikeSession.dibyPetAmountLevel[xSendingView.iConnectionIdentifier] = byDebt;
                            OutMessage xMsg = _Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, true);
                            xMsg.Write(NetworkMessage.AltCoopCode.GetPetRequest);
                            xMsg.Write((byte)4);
                            xMsg.Write(xSendingView.xEntity.byPlayerNumberOnServer);
                            xMsg.Write(byDebt);
                            _Network_SendMessage(xMsg, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                        }
                        else if (byType == 5)
                        {
                            // Type 5 sets the town pet amount for the NPC type.
                            NPCCodex.NPCTypes enGoalPet = ((NPCCodex.NPCTypes)(msg.ReadInt32()));
                            byte byGetSpot = msg.ReadByte();
                            _RogueLike_SetNewPetAmountInTown(enGoalPet, byGetSpot, xSendingView);
                        }
                    }
                    #endregion
                    #region Aquarium Actions
                    else if (byActionType == 41)
                    {
                        byte byType = msg.ReadByte();

                        // Aquarium type 0 names a player by number and adds one fish to that
                        // player's set, creating the set if needed.
                        if (byType == 0)
                        {
                            byte byPlayerID = msg.ReadByte();
                            PlayerView xView = _Player_GetPlayerViewByNumber(byPlayerID, true);
                            if (xView != null)
                            {
                                var enFishReceived = (ItemCodex.ItemTypes)msg.ReadInt32();
                                if (!CAS.RogueLikeSession.dxhenFishesInAquarium.ContainsKey(xView))
                                    CAS.RogueLikeSession.dxhenFishesInAquarium.Add(xView, new HashSet<ItemCodex.ItemTypes>());
                                CAS.RogueLikeSession.dxhenFishesInAquarium[xView].Add(enFishReceived);

                                Bagmen.ArcadiaBagman xBagman = this._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                                // The tank is refilled only when the fish type is new to it and
                                // showing others' fish is on.
                                if (xBagman != null && CAS.LocalRogueLikeData.bShowOtherPeoplesFishes)
                                {
                                    List<ItemCodex.ItemTypes> lenLocalFish = new List<ItemCodex.ItemTypes>();
                                    foreach (Aquarium.Fish xFish in xBagman.xBigAquarium.lxFishesInTank)
                                        lenLocalFish.Add(xFish.enFishType);
                                    if (!lenLocalFish.Contains(enFishReceived))
                                    {
                                        xBagman.xBigAquarium.ClearAquarium(false);
                                        xBagman.FillAquarium();
                                    }

                                }
                                // The fish is relayed to all as NewFish with subtype 0.
                                OutMessage xMsg = Program.game._Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, true);
                                xMsg.Write(NetworkMessage.AltCoopCode.NewFish);
                                xMsg.Write((byte)0);
                                xMsg.Write(xView.xEntity.byPlayerNumberOnServer);
                                xMsg.Write((int)enFishReceived);
                                Program.game._Network_SendMessage(xMsg, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                            }
                        }
                    }
                    #endregion
                    #region Player wants to exit replay in arena
                    else if (byActionType == 43)
                    {
                        byte byPlayer = msg.ReadByte();
                        byte byState = msg.ReadByte();

                        // State 1 ends the replay at once.
                        if (byState == 1)//Player left his window
                        {
                            _RogueLike_ExitReplay();
                            return true;
                        }

                        PlayerView xV = null;
                        // The player is looked up among the saved replay players by number.
                        foreach (PlayerView xPlayer in xNetworkInfo.dixReplayOverride_SavedPlayers.Values)
                        {
                            if (xPlayer.xEntity.byPlayerNumberOnServer == byPlayer)
                                xV = xPlayer;
                        }
                        if (xV != null && byState == 0)
                        {
                            CAS.RogueLikeSession.hbyPlayersWannaQuitReplay.Add(byPlayer);

                            // The replay ends only when more than half of the saved players want
                            // to quit. Example: with 3, two votes give 0.67 and end it; with 2,
                            // one vote gives exactly 0.5 and does not.
                            float fPercentage = CAS.RogueLikeSession.hbyPlayersWannaQuitReplay.Count / (float)xNetworkInfo.dixReplayOverride_SavedPlayers.Count;
                            if (fPercentage > 0.50f)
                            {
                                Program.game._RogueLike_ExitReplay();
                            }
                            else
                            {
                                // Otherwise the vote is sent out wrapped in MetaByteMessage, the
                                // form a replaying server accepts.
                                OutMessage xMsg = Program.game._Network_CreateMessage(NetworkMessage.MessageTypes.MetaByteMessage, true);
                                xMsg.Write(NetworkMessage.MessageTypes.CoopCode);
                                xMsg.Write(NetworkMessage.AltCoopCode.ArenaReplayedFinishedPressedMessage);
                                xMsg.Write(byPlayer);
                                xMsg.Write((byte)0);
                                Program.game._Network_SendMessage(xMsg, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
                            }
                        }
                    }
                    #endregion
                    #region Arena replay relay
                    else if (byActionType == 44)
                    {
                        byte byType = msg.ReadByte();

                        // Relay type 0 starts sending a client's replay to the others.
                        if (byType == 0)
                        {
                            // A replay already being sent makes this return false, the only other
                            // deferring exit.
                            if (xShopMenu.xCinemaMenu.bSendingReplay)
                                return false;

                            byte byOwner = msg.ReadByte();
                            xShopMenu.xCinemaMenu.byPlayerOwningReplay = byOwner;
                            PlayerView xView = _Player_GetPlayerViewByNumber(byOwner, true);

                            if (xView != null)
                            {
                                // The replay is read from the rest of the message and kept as the
                                // waiting replay.
                                Replay xNewReplay = new Replay(msg, false);
                                xInput_Game.xWaitingReplay = xNewReplay;
                                xShopMenu.xCinemaMenu.StartReplaySend(xNewReplay, xView);
                            }
                        }
                        else if (byType == 1)
                        {
                            if (dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                                xShopMenu.xCinemaMenu.hxPlayersWithReplay.Add(dixPlayers[msg.iConnectionIdentifier]);

                            // Once every player except the host has the replay, the start is sent
                            // and the waiting replay plays.
                            if (dixPlayers.Count -1 == xShopMenu.xCinemaMenu.hxPlayersWithReplay.Count)
                            {
                                om = _Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, false);
                                om.Write(NetworkMessage.AltCoopCode.ArenaReplayRelay);
                                om.Write((byte)1);
                                _Network_SendMessage(om, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);

                                CAS.RogueLikeSession.bLocalPlayerStartedReplay = false;
                                _RogueLike_Replays_PlayWaitingReplay();
                                xShopMenu.xCinemaMenu.bSendingReplay = false;
                            }
                        }
                    }
                    #endregion
                    #region Time crystal
                    else if (byActionType == NetworkMessage.AltCoopCode.TimeCrystalTimeoutEffectActivate)
                    {
                        // The time crystal is armed only once, and the shadier merchant's crystal
                        // stock is marked sold out.
                        if (!xGameSessionData.xRogueLikeSession.bHasTimeShiftCrystal)
                        {
                            _RogueLike_ArmTimeCrystal(true);
                            Bagmen.ShadierMerchantInRoguelikeBagman xBagman = this._EntityMaster_GetBagmanOfType<Bagmen.ShadierMerchantInRoguelikeBagman>();
                            if (xBagman != null)
                            {
                                for (int i = 0; i < xBagman.lenItemsForSale.Count; i++)
                                    if (xBagman.lenItemsForSale[i] == ItemCodex.ItemTypes._KeyItem_TimeshiftCrystal)
                                        xBagman.SetToSoldOut(i);
                            }
                        }
                    }
                    #endregion
                    #region Movement burst watcher
                    else if (byActionType == NetworkMessage.AltCoopCode.PlayerWatcherMassMovementBurst)
                    {
                        // The movement-burst watcher is added for the sender and sent out over the
                        // network.
                        if (!Program.game.dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                            return true;

                        PlayerView xView = Program.game.dixPlayers[msg.iConnectionIdentifier];

                        byte byBehaviour = msg.ReadByte();
                        byte byAmount = msg.ReadByte();

                        if (xView != null)
                        {
                            Watchers.RestlessSpiritMovementBurst xWatcher = (Watchers.RestlessSpiritMovementBurst)Program.game._EntityMaster_AddWatcher(new Watchers.RestlessSpiritMovementBurst(xView, byBehaviour, byAmount), true);
                            xWatcher.SendViaNetwork();
                        }
                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception e)
            {
                // The silentsend flag is toggled before and after the logging, so it ends in its
                // earlier state if the logging leaves it unchanged.
                CAS.ToggleDebugFlag("silentsend");
                Console.WriteLine("OSt: " + byMessageType);


                // The error text, the context string and the type byte are written to
                // ErrorLog.txt.
                string s = "ErrorLog.txt";
                OutputError(s, e.ToString() + "\n" + currentMessage + ": " + byMessageType);
                CAS.ToggleDebugFlag("silentsend");

                // Builds with bUseDebugInRelease also post the failing type in chat.
                if (bUseDebugInRelease)
                {
                    CAS.AddChatMessage("Paj nät! Byte: " + byMessageType);
                }
            }


            // Reached after normal handling and after a swallowed exception alike.
            return true;
        }

        #endregion
    }
}
