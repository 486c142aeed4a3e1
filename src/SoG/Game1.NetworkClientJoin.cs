/*
 * Rebuilds a client's view of the host's game from one parked join message, read strictly in the
 * order the host wrote it. The Steam or Lidgren branch picks up the connection IDs first. An
 * optional roguelike block follows, then the zone or lobby marker and the local player's spawn.
 * Then come a record for each other player, the host's pets, enemies, dropped items and spells,
 * and finally either the lobby is entered or the zone load is started. Every read must match the
 * writer's type and order, or every later field is misread. Once done, the parked messages are
 * cleared and a waiting type 26 message is handed to _Network_ParseServerMessage.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class Game1
    {
        /// <summary>
        /// Finishes a client's join from the host's type 4 message (written in
        /// _Network_ParseClientMessage on RequestToConnect): the world header, the local player's
        /// spawn, every player already there, the host's pets, enemies, items and spells. The type
        /// byte is already read. A parked type 26 is parsed once this part is synched.
        /// </summary>
        public void __Menu_PWMultiplayerClientJoin()
        {
            // Until the player load is done, nothing is read and msg4 stays parked, so a later
            // call can still parse it from the start.
            if (!xStateMaster.bInitPlayerLoadComplete)
            {
                return;
            }
            InMessage msg = xGlobalData.xMainMenuData.msg4;

            // Difficulty is read first; the enemies added further down are adjusted to it by
            // _Enemy_AdjustForDifficultyForAll at the end.
            GameSessionData.iBaseDifficulty = msg.ReadByte();
            // Steam joins carry two extra Int64 fields that a Lidgren join does not: the local
            // player's connection ID and the ID mapped to the server's SteamID.
            if (enNetworkType == NetworkType.Steam)
            {
                xLocalPlayer.iConnectionIdentifier = msg.ReadInt64();
                xNetworkInfo.diiSteamIDToConnectionID[xNetworkInfo.xClientHelper.xServerSteamID.m_SteamID] = msg.ReadInt64();
            }
            else
            {
                // On Lidgren nothing is read here; the client's own UniqueIdentifier becomes the
                // connection ID.
                xLocalPlayer.iConnectionIdentifier = xNetworkInfo.client.UniqueIdentifier;
            }
            xLocalPlayer.xEntity.byPlayerNumberOnServer = msg.ReadByte();

            // Built outside the roguelike block so it can be resolved against player views after
            // they are all read; it stays empty when that block is absent.
            Dictionary<long, Dictionary<NPCCodex.NPCTypes, ushort>> dlPetsInTown = new Dictionary<long, Dictionary<NPCCodex.NPCTypes, ushort>>();
            // When this flag is false, none of the roguelike fields below are present in the
            // message.
            if (msg.ReadBoolean())
            {
                GlobalData.RogueLikePersistentData xRogue = xGlobalData.xServerRoguelikeData;
                GameSessionData.RogueLikeSession xSession = xGameSessionData.xRogueLikeSession;
                // Each list is prefixed by a UInt16 count, and entries are added to what the lists
                // already hold; only the floor seeds are cleared first.
                ushort usCount = msg.ReadUInt16();
                for (int i = 0; i < usCount; i++)
                    xRogue.lenAquiredScoreRewards.Add((ItemCodex.ItemTypes)msg.ReadInt32());
                usCount = msg.ReadUInt16();
                for (int i = 0; i < usCount; i++)
                    xRogue.lenCompletedQuests.Add((Quests.QuestCodex.QuestID)msg.ReadUInt16());
                usCount = msg.ReadUInt16();
                // Flags travel as Int32 but are narrowed to ushort before the cast, so only the
                // low 16 bits count: 0x10005 becomes flag 5.
                for (int i = 0; i < usCount; i++)
                    xRogue.henActiveFlags.Add((FlagCodex.FlagID)(ushort)msg.ReadInt32());
                usCount = msg.ReadUInt16();
                for (int i = 0; i < usCount; i++)
                    xRogue.henNPCSeen.Add((NPCCodex.NPCTypes)msg.ReadInt32());
                xRogue.enActiveQuest = (Quests.QuestCodex.QuestID)msg.ReadUInt16();
                xRogue.iHighestFloor = msg.ReadByte();
                xRogue.xStats.iRoundsPlayed = msg.ReadInt32();
                xRogue.xStats.iFloorsCleared = msg.ReadInt32();

                // Boss snapshots nest two byte counts: bosses, then player views per boss; a boss
                // key that repeats keeps the last list read.
                byte byCount = msg.ReadByte();
                for (int i = 0; i < byCount; i++)
                {
                    RogueLikeMode.Room.BossEncounters enBoss = (RogueLikeMode.Room.BossEncounters)msg.ReadUInt16();
                    List<PlayerView> lxSnapshots = new List<PlayerView>();
                    byte byViews = msg.ReadByte();
                    for (int j = 0; j < byViews; j++)
                        lxSnapshots.Add(GameSessionData.RogueLikeSession.ArcadeModeRunSnapshot.FloorSnapshot.ReadPlayerSnapshot(msg));
                    xRogue.denlxBossPlayerSnapshots[enBoss] = lxSnapshots;
                }

                // The host's floor seeds replace the client's own, so both build the same floors.
                xSession.liFloorSeeds.Clear();
                usCount = msg.ReadUInt16();
                for (int i = 0; i < usCount; i++)
                    xSession.liFloorSeeds.Add(msg.ReadInt32());

                // Three curse or treat slots, each a UInt16.
                xRogue.enCurseTreatSlot01 = (RogueLikeMode.TreatsCurses)msg.ReadUInt16();
                xRogue.enCurseTreatSlot02 = (RogueLikeMode.TreatsCurses)msg.ReadUInt16();
                xRogue.enCurseTreatSlot03 = (RogueLikeMode.TreatsCurses)msg.ReadUInt16();

                // Owner and spot bytes come before the egg data that the PetEgg constructor reads;
                // the spot is set after construction so the sent value is the one kept.
                byCount = msg.ReadByte();
                for (int i = 0; i < byCount; i++)
                {
                    byte byOwner = msg.ReadByte();
                    byte bySpot = msg.ReadByte();
                    PetEgg xEgg = new PetEgg(msg, byOwner, 1000);
                    xEgg.byCurrentSpot = bySpot;
                    xSession.lxCurrentlyHatchingEggs.Add(xEgg);
                }
                // Pet amount levels are keyed by an Int64 ID; a repeated ID keeps the last byte.
                byCount = msg.ReadByte();
                for (int i = 0; i < byCount; i++)
                {
                    long iID = msg.ReadInt64();
                    xSession.dibyPetAmountLevel[iID] = msg.ReadByte();
                }
                // Town pets are keyed by player views, which are read further down.
                byCount = msg.ReadByte();
                // Kept aside in dlPetsInTown because these Int64 keys are matched to player views
                // only after the player records are read.
                for (int i = 0; i < byCount; i++)
                {
                    long iID = msg.ReadInt64();
                    Dictionary<NPCCodex.NPCTypes, ushort> denPets = new Dictionary<NPCCodex.NPCTypes, ushort>();
                    byte byPets = msg.ReadByte();
                    for (int j = 0; j < byPets; j++)
                    {
                        NPCCodex.NPCTypes enPet = (NPCCodex.NPCTypes)msg.ReadInt32();
                        denPets[enPet] = msg.ReadByte();
                    }
                    dlPetsInTown[iID] = denPets;
                }
                // Each countdown entry is a UInt16 flag followed by a UInt16 room count.
                byCount = msg.ReadByte();
                for (int i = 0; i < byCount; i++)
                {
                    FlagCodex.FlagID enFlag = (FlagCodex.FlagID)msg.ReadUInt16();
                    xRogue.denbyFlagRoomCountdown[enFlag] = msg.ReadUInt16();
                }
                xRogue.byCatalystsEquipped = msg.ReadByte();
            }

            // -2 means the host is still in its lobby; otherwise the zone it plays in.
            int iZone = msg.ReadInt32();
            // Only the lobby case carries the two extra selection bytes; a zone number carries
            // none.
            if (iZone == -2)
            {
                xGlobalData.xMainMenuData.iMentorshipSelection = msg.ReadByte();
                xGlobalData.xMainMenuData.iItemShareSelection = msg.ReadByte();
            }

            // X then Y; setting both positions to the same value starts the local and server
            // positions in agreement.
            xLocalPlayer.xEntity.xTransform.v2Pos = xLocalPlayer.xEntity.xTransform.v2ServerPos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
            // The client's own player gets its colliders, as the host's does at its first spawn (_Level_Load).
            _Player_RefreshView(xLocalPlayer);
            // Comes after _Player_RefreshView so the layer change applies to the colliders that
            // call just built.
            xLocalPlayer.xEntity.xCollisionComponent.ChangeColliderLayer(msg.ReadInt32());
            xLocalPlayer.xEntity.xRenderComponent.fVirtualHeight = msg.ReadSingle();
            // Registered under the connection ID set by the Steam or Lidgren branch above.
            _EntityMaster_AddPlayerView(xLocalPlayer.iConnectionIdentifier, xLocalPlayer);
            // The host kept this character from an earlier visit, with its health and energy.
            if (msg.ReadBoolean())
            {
                // HP and EP are present only when the boolean is true; an HP of zero or below
                // kills the player at once.
                xLocalPlayer.xEntity.xBaseStats.iHP = msg.ReadInt32();
                xLocalPlayer.xEntity.xBaseStats.iEP = msg.ReadInt32();
                if (xLocalPlayer.xEntity.xBaseStats.iHP <= 0)
                {
                    _Player_KillPlayer(xLocalPlayer, false, false);
                }
            }

            // Int32 count of other player records, each read in the fixed order below.
            int iNumPlayers = msg.ReadInt32();
            for (int iPlayer = 0; iPlayer < iNumPlayers; iPlayer++)
            {
                long l = msg.ReadInt64();
                PlayerView pv = new PlayerView(l);
                // The level is read here but applied only after equipment, through the level-up
                // loop further down.
                ushort iLevel = msg.ReadUInt16();
                pv.bInitializedToServer = true;
                pv.xGUIStuff.iDisplayScreenName = 200;
                pv.xEquipment.xHairdo = HairdoCodex.GetHairdoInfo((ItemCodex.ItemTypes)msg.ReadInt32());
                // Five bytes in constructor order: poncho, skin, then three more poncho colors.
                pv.xEquipment.xClothingSet = new PlayerPalette.ClothingSet((PlayerPalette.PonchoColors)msg.ReadByte(), (PlayerPalette.SkinColors)msg.ReadByte(),
                                                                            (PlayerPalette.PonchoColors)msg.ReadByte(), (PlayerPalette.PonchoColors)msg.ReadByte(),
                                                                            (PlayerPalette.PonchoColors)msg.ReadByte());
                pv.xViewStats.bIsMale = msg.ReadBoolean();
                pv.xEntity.xTransform.v2Pos = pv.xEntity.xTransform.v2ServerPos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                pv.xEntity.byAnimationDirection = msg.ReadByte();
                // Read now but applied only after _Player_InitPlayerView and _Player_RefreshView
                // have set up the render component.
                ushort iAnimation = msg.ReadUInt16();
                pv.xEntity.byPlayerNumberOnServer = msg.ReadByte();

                // Each card is an Int32 enemy type whose bonus is added to this player.
                ushort iCardCount = msg.ReadUInt16();
                for (int i = 0; i < iCardCount; i++)
                {
                    _Cards_AddCardBonusToPlayer(pv, (EnemyCodex.EnemyTypes)msg.ReadInt32());
                }
                pv.xEquipment.xHat = HatCodex.GetHatInfo((ItemCodex.ItemTypes)msg.ReadInt32());
                pv.xEquipment.xFacegear = FacegearCodex.GetHatInfo((ItemCodex.ItemTypes)msg.ReadInt32());

                _Player_InitPlayerView(pv);
                _Player_RefreshView(pv);
                pv.xEntity.xRenderComponent.SwitchAnimation(iAnimation, Animation.CancelOptions.IgnoreIfPlaying);

                // Player number 0 is the host and main character; 1-3 take Player02-04.
                NPCCodex.NPCTypes enNamed = NPCCodex.NPCTypes.Player02;
                // Any number other than 0, 2 or 3, including 1 and anything above 3, keeps
                // Player02; a later player with the same number replaces the named entity.
                if (pv.xEntity.byPlayerNumberOnServer == 0)
                {
                    enNamed = NPCCodex.NPCTypes.Player01;
                    xGameSessionData.xMainCharacter = pv;
                }
                else if (pv.xEntity.byPlayerNumberOnServer == 2)
                    enNamed = NPCCodex.NPCTypes.Player03;
                else if (pv.xEntity.byPlayerNumberOnServer == 3)
                    enNamed = NPCCodex.NPCTypes.Player04;
                xLevelMaster.denxNamedEntities[enNamed] = pv.xEntity;

                // Cleared first so only what the message names gets equipped; a Null item type
                // skips the equip call.
                pv.xEquipment.xWeapon = pv.xEquipment.xBufferWeapon = null;
                ItemCodex.ItemTypes enWeapon = (ItemCodex.ItemTypes)msg.ReadInt32();
                ItemCodex.ItemTypes enShield = (ItemCodex.ItemTypes)msg.ReadInt32();
                if (enWeapon != ItemCodex.ItemTypes.Null)
                    _Item_Equipped(enWeapon, Equipment.EquipSlot.Weapon, pv, false);
                if (enShield != ItemCodex.ItemTypes.Null)
                    _Item_Equipped(enShield, Equipment.EquipSlot.Shield, pv, false);
                pv.xEquipment.xHatStyle = HatCodex.GetHatInfo((ItemCodex.ItemTypes)msg.ReadInt32());
                ItemCodex.ItemTypes enFacegearStyle = (ItemCodex.ItemTypes)msg.ReadInt32();
                // The facegear style Int32 is always read to keep the stream aligned, but it is
                // applied only when the hat style is missing or not double-slot.
                if (pv.xEquipment.xHatStyle == null || !pv.xEquipment.xHatStyle.bDoubleSlot)
                    pv.xEquipment.xFacegearStyle = FacegearCodex.GetHatInfo(enFacegearStyle);
                ItemCodex.ItemTypes enWeaponStyle = (ItemCodex.ItemTypes)msg.ReadInt32();
                ItemCodex.ItemTypes enShieldStyle = (ItemCodex.ItemTypes)msg.ReadInt32();
                if (enWeaponStyle != ItemCodex.ItemTypes.Null)
                    _Item_Equipped(enWeaponStyle, Equipment.EquipSlot.WeaponStyle, pv, false);
                if (enShieldStyle != ItemCodex.ItemTypes.Null)
                    _Item_Equipped(enShieldStyle, Equipment.EquipSlot.ShieldStyle, pv, false);

                // The phase shift shape is stored here and applied only after the view is
                // registered.
                pv.xEquipment.bHideHat = msg.ReadBoolean();
                pv.xEquipment.bHideFacegear = msg.ReadBoolean();
                pv.xEntity.byCurrentPhaseShiftShape = msg.ReadByte();

                // Ten quickslots, read and equipped in order 1 to 10.
                _Player_EquipNewQuickslot(pv, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot1);
                _Player_EquipNewQuickslot(pv, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot2);
                _Player_EquipNewQuickslot(pv, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot3);
                _Player_EquipNewQuickslot(pv, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot4);
                _Player_EquipNewQuickslot(pv, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot5);
                _Player_EquipNewQuickslot(pv, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot6);
                _Player_EquipNewQuickslot(pv, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot7);
                _Player_EquipNewQuickslot(pv, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot8);
                _Player_EquipNewQuickslot(pv, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot9);
                _Player_EquipNewQuickslot(pv, __Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot10);

                // Runs iLevel minus one times: level 1 applies no bonus, level 5 applies four;
                // level 0 applies none.
                for (int i = 1; i < iLevel; i++)
                    _Player_ApplyLvUpBonus(pv);
                // Set after the level-up calls, so the host's HP is the value kept whatever those
                // calls changed.
                pv.xEntity.xBaseStats.iHP = msg.ReadInt32();
                pv.sNetworkNickname = msg.ReadString();
                pv.xEntity.xCollisionComponent.ChangeColliderLayer(msg.ReadInt32());
                pv.xEntity.xRenderComponent.fVirtualHeight = msg.ReadSingle();
                _EntityMaster_AddPlayerView(l, pv);
                _Player_ChangePhaseShiftShape(pv, pv.xEntity.byCurrentPhaseShiftShape);
                // Death is applied after the view is registered and its shape set.
                if (msg.ReadBoolean())
                {
                    _Player_KillPlayer(pv, false, false);
                }
                pv.xEntity.bInLockedState = msg.ReadBoolean();
                // A negative code means no active pet and no pet data follows; the pet entity is
                // spawned only when already in game, otherwise only its info is kept.
                int iPetCode = msg.ReadInt32();
                if (iPetCode >= 0)
                {
                    pv.xEquipment.xActivePet = new PetInfo(pv);
                    pv.xEquipment.xActivePet.ReadBasicInfo(msg, iPetCode);
                    if (xStateMaster.enGameState == StateMaster.GameStates.InGame)
                        _Pet_InstantiatePlayerPet(pv);
                }
                pv.xEquipment.bHidePet = msg.ReadBoolean();

                pv.xViewStats.bRandomizeInRoguelike = msg.ReadBoolean();
                pv.xViewStats.enPerk01 = (RogueLikeMode.Perks)msg.ReadUInt16();
                pv.xViewStats.enPerk02 = (RogueLikeMode.Perks)msg.ReadUInt16();
                pv.xViewStats.enPerk03 = (RogueLikeMode.Perks)msg.ReadUInt16();
                ushort iFlagCount = msg.ReadUInt16();
                for (int i = 0; i < iFlagCount; i++)
                {
                    pv.xJournalInfo.henPersonalFlags.Add((FlagCodex.FlagID)msg.ReadUInt16());
                }

                // Derived locally, nothing read: bow level 1 gives "WoodenBow", level 3 gives
                // "Level3".
                string sBowType = "WoodenBow";
                int iBowLevel = pv.xEntity.BowLevel;
                if (iBowLevel != 1)
                    sBowType = "Level" + iBowLevel;
                _Animations_EquipBowAnimations(pv.xEntity.xRenderComponent, sBowType);

                if (msg.ReadBoolean())
                    pv.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey, 1);
                // A positive byte count is followed by that many bytes of house data; zero or
                // below removes the house config for this player number.
                int iHouseBytes = msg.ReadInt32();
                if (iHouseBytes > 0)
                {
                    MemoryStream xHouse = new MemoryStream(iHouseBytes);
                    xHouse.Write(__Network_ReadSizedBytes(msg, iHouseBytes), 0, iHouseBytes);
                    xGameSessionData.AddRemoteHouseConfig(pv, xHouse);
                }
                else
                {
                    xGameSessionData.RemoveHouseConfig(pv.xEntity.byPlayerNumberOnServer);
                }
            }
            // Only IDs that now have a player view in dixPlayers get their town pets; others are
            // dropped.
            foreach (KeyValuePair<long, Dictionary<NPCCodex.NPCTypes, ushort>> kvp in dlPetsInTown)
            {
                if (dixPlayers.ContainsKey(kvp.Key))
                    xGameSessionData.xRogueLikeSession.dxdPetsInTown[dixPlayers[kvp.Key]] = kvp.Value;
            }

            // The pets owned by the host.
            byte byOwnedPets = msg.ReadByte();
            // Stored on xMainCharacter, which was set when the record with player number 0 was
            // read above.
            for (int i = 0; i < byOwnedPets; i++)
            {
                NPCCodex.NPCTypes enPet = (NPCCodex.NPCTypes)msg.ReadInt32();
                PetInfo xPet = new PetInfo(xGameSessionData.xMainCharacter);
                xPet.ReadBasicInfo(msg);
                xGameSessionData.xMainCharacter.xJournalInfo.denxOwnedPets[enPet] = xPet;
            }

            short iEnemyCount = msg.ReadInt16();
            for (int i = 0; i < iEnemyCount; i++)
            {
                ushort iID = msg.ReadUInt16();
                // An ID of ushort.MaxValue carries no further fields, so the loop moves straight
                // to the next record.
                if (iID == ushort.MaxValue)
                {
                    continue;
                }
                EnemyCodex.EnemyTypes enType = (EnemyCodex.EnemyTypes)msg.ReadInt32();
                Vector2 v2Pos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                bool bToBeDestroyed = msg.ReadBoolean();
                bool bElite = msg.ReadBoolean();
                int ibitLayers = msg.ReadInt32();
                float fVirtualHeight = msg.ReadSingle();
                // Added without loot or a spawn effect; the behaviour then reads its own instance
                // data, and a named-entity type follows only when the next boolean is true.
                Enemy xEnemy = _EntityMaster_AddEnemy_NoLoot(iID, enType, v2Pos, ibitLayers, fVirtualHeight, bElite, Enemy.SpawnEffectType.None);
                xEnemy.bToBeDestroyed = bToBeDestroyed;
                xEnemy.xBehaviour.ReadNetworkInstanceInfo(msg);
                if (msg.ReadBoolean())
                {
                    xLevelMaster.denxNamedEntities[(NPCCodex.NPCTypes)msg.ReadInt32()] = xEnemy;
                }
            }

            ushort iItemCount = msg.ReadUInt16();
            for (int i = 0; i < iItemCount; i++)
            {
                ushort iID = msg.ReadUInt16();
                ItemCodex.ItemTypes enType = (ItemCodex.ItemTypes)msg.ReadInt32();
                Vector2 v2Pos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                Vector2 v2Dir = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                int iFrameCount = msg.ReadInt32();
                float fVirtualHeight = msg.ReadSingle();
                // The UInt32 is read inside the call, so it comes after the virtual height in the
                // stream; the frame count read earlier is set on the item afterward.
                Item xItem = _EntityMaster_AddItem(iID, enType, v2Pos, fVirtualHeight, (int)msg.ReadUInt32(), v2Dir, false);
                xItem.iFrameCount = iFrameCount;
            }

            ushort iSpellCount = msg.ReadUInt16();
            for (int i = 0; i < iSpellCount; i++)
            {
                ushort iSpellID = msg.ReadUInt16();
                Vector2 v2Pos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                // Sent as Int32 and narrowed to ushort before the cast, as with the flags above.
                SpellCodex.SpellTypes enSpell = (SpellCodex.SpellTypes)(ushort)msg.ReadInt32();
                ushort iAnimation = msg.ReadUInt16();
                // A byte count, so at most 255 init parameters.
                float[] afInitParams = new float[msg.ReadByte()];
                for (int j = 0; j < afInitParams.Length; j++)
                {
                    afInitParams[j] = msg.ReadSingle();
                }
                // As for type 22, Init reads the owner fields that follow.
                ISpellInstance si = _EntityMaster_AddSpellInstance(iSpellID, enSpell, null, v2Pos, false, new float[0]);
                // The animation is set after the spell is added and before Init reads the rest of
                // its fields.
                si.xRenderComponent.SwitchAnimation(iAnimation, Animation.CancelOptions.IgnoreIfPlaying);
                si.Init(msg, afInitParams);
            }

            if (iZone == -2)
            {
                xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Lobby);
                // A client's lobby has only the chat line (4) and Leave (3), which Left/Right
                // switch without touching the chat's text input; the host's start message
                // (type 58, sub-type 3) is what turns that input off again.
                xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 4;
                xTextInputMaster.lxActiveInputs["LobbyChat"].Activate();
            }
            else
            {
                // Starts the zone load: music stops, entry point 0 is used, and the spawn is
                // forced to the position the host sent.
                xSoundSystem.StopSong(true);
                xLevelMaster.xLevelToLoad = LevelBlueprint.GetBlueprint((Level.ZoneEnum)iZone);
                xLevelMaster.xZoningHelper.iEntryPoint = 0;
                xLevelMaster.v2ForceLocalSpawnPosition = xLocalPlayer.xEntity.xTransform.v2Pos;
                // The same fade object is held by the render master and the zoning helper.
                xRenderMaster.xCurrentScreenFade = xLevelMaster.xZoningHelper.xScreenFadeHandle = new ScreenFade(60, true, true);
                xLevelMaster.xZoningHelper.iZoningStateProgress = 1;
                xCamera.Update();
                _Player_LoadAllRequiredAssets(xLocalPlayer);
                __PreLoadGlobalAssets();
            }
            // Runs after every enemy from the message is added, using the difficulty read at the
            // start.
            _Enemy_AdjustForDifficultyForAll();

            // Both copies of the parked join message are dropped and input unlocked before the
            // client is marked as synched.
            xGlobalData.xMainMenuData.pWaitForPlayerLoad = null;
            xGlobalData.xMainMenuData.msg4 = null;
            xGlobalData.xMainMenuData.bLockInput = false;
            xNetworkInfo.xClientHelper.msg4 = null;
            xNetworkInfo.xClientHelper.P4Synched = true;
            if (xNetworkInfo.xClientHelper.msg26 != null)
            {
                InMessage msg26 = xNetworkInfo.xClientHelper.msg26;
                // Cleared before parsing, so the parked type 26 message is handled only once.
                xNetworkInfo.xClientHelper.msg26 = null;
                _Network_ParseServerMessage(msg26);
            }
        }
    }
}
