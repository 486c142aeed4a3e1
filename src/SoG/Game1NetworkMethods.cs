/*
 * Decodes messages a client receives from the host and applies them to local players, enemies,
 * NPCs, spells, loot, dynamic environments, quests and menus. The first byte selects a handler,
 * and each handler reads its fields in a fixed order from the shared stream, so reads must match
 * the sender field for field. Guards at the top drop messages when this side is not a client, the
 * stream is empty, logic is paused or a level is queued. Some messages are instead parked on the
 * client helper or main menu data, and for these the method returns false. Handlers find entities
 * by network ID in shared dictionaries, and __Network_ReadSizedBytes bounds length-prefixed blobs
 * so a short stream throws into the method's catch.
 */
using System.Runtime.CompilerServices;
namespace SoG
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using Steamworks;
    using System;
    using System.Collections.Generic;
    using System.IO;

    public partial class Game1
    {
        /// <summary>
        /// Returns true when the message was applied or discarded. Returns false when it was set
        /// aside instead: type 26 or 4 held until synch, a type blocked by the message filter, type
        /// 4 handed to the main menu join flow, or a type-129 pin message naming no known player.
        /// The method can re-enter itself: the type-35 handler parses the stored type-4 message
        /// again once the world is synched. Most handlers return early when an ID is unknown; where
        /// a batch goes on, the unused fields are still read so later entries stay aligned.
        /// </summary>
        public bool _Network_ParseServerMessage(InMessage msg)
        {
            // In a replay the recorded role can be client while the current role is not. Such a
            // session is still parsed here, but further down it applies only wrapped, chat and
            // disconnect messages.
            bool bReplayAsClient = xNetworkInfo.enReplayOverride_TrueRole == NetworkHelperInterface.NetworkRole.Client;
            // Only clients, or replays recorded as a client, parse host messages. Anything else is
            // reported as consumed, so the message is dropped rather than kept.
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && !bReplayAsClient) { return true; }
            // An empty stream has no type byte, so it is dropped before PeekByte tries to read
            // one.
            if (msg.BaseStream.Length < 1L) { return true; }
            // PeekByte leaves the read position on the type byte. Messages parked below therefore
            // keep their whole content and can be parsed again from the start by a later call.
            byte b = msg.PeekByte();
            // Debug echo of each incoming type to the console and to chat, before any filtering
            // decides whether the message is used.
            if (CAS.IsDebugFlagSet_Release("netobserve_in"))
            {
                String s = "Got message: " + b;
                Console.WriteLine(s);
                CAS.AddChatMessage(s);
            }
            // While the game logic is not updating, most messages are thrown away here and
            // reported as consumed. Only the types listed below get through to the handlers.
            if (!_State_ShouldUpdateLogic())
            {
                // With a level waiting to load, player snapshots (0), enemy spawns (3) and loot
                // spawns (9) are dropped outright, even though later checks would let some of them
                // through.
                if (xLevelMaster.xLevelToLoad != null && (b == 0 || b == 3 || b == 9))
                {
                    return true;
                }
                // The types that may pass while logic is paused, including the 253 and 254
                // wrappers. For example, a type-0 snapshot that arrives during a pause with no
                // level queued still fails here, because 0 is not in the list, and is dropped as
                // consumed.
                if (!(b == 129 || b == 61 || b == 21 || b == 22 || b == 23 || b == 26 || b == 4 || b == 47 || b == 44 || b == 56 || b == 66 || b == 73 || b == 85 || b == 253 || b == 254))
                {
                    return true;
                }
            }
            // The type-26 world entity synch is held on the client helper until P4Synched is set.
            // Returning false marks it as not yet applied, and the stored copy still starts at its
            // type byte.
            if (b == 26 && !xNetworkInfo.xClientHelper.P4Synched)
            {
                xNetworkInfo.xClientHelper.msg26 = msg;
                return false;
            }
            // The type-4 message is held until WorldSynched is set. The type-35 handler sets that
            // flag and then parses this stored message again through this same method.
            if(b == 4 && !xNetworkInfo.xClientHelper.WorldSynched)
            {
                xNetworkInfo.xClientHelper.msg4 = msg;
                return false;
            }
            // The message filter can block types by number. A blocked message is not applied and
            // is reported with false.
            if (!xNetworkInfo.xMessageFilter.IsMessageAllowed(b))
            {
                // Only trigger events (34) that are blocked while a zone change is under way are
                // queued to be tried again next frame. Any other blocked type is not applied and
                // is not kept.
                if (xLevelMaster.xZoningHelper.iZoningStateProgress > 0 && b == 34)
                {
                    xNetworkInfo.xClientHelper.lmsgRetryNextFrame.Add(msg);//this should really just set all messages to the same maximum tick count, as to wait for the same maximum time if there's multiple trigger events after each other.
                }
                return false;
            }
            // The message has passed every gate, so the type byte is now consumed and the handlers
            // read from the first payload field.
            msg.ReadByte();
            // Type 253 wraps another message, and the real type is the byte after it. No handler
            // below uses 253 as its own number.
            if (b == 253)
            {
                b = msg.ReadByte();
            }
            // A replay recorded as client applies only 254-wrapped messages, chat (20) and
            // disconnects (7). Type 254 is then unwrapped to the byte that follows it.
            if (bReplayAsClient)
            {
                // For example, a replayed bare type-0 snapshot returns here unapplied. A replayed
                // 254 followed by 0 is unwrapped to 0 and parsed as a normal snapshot.
                if (b != 254 && b != 20 && b != 7)
                {
                    return true;
                }
                if (b == 254)
                {
                    b = msg.ReadByte();
                }
            }
            // Optional log line with the frame counter, the resolved type and the full stream
            // length, including bytes already read.
            if (CAS.IsDebugFlagSet_Release("log network"))
            {
                SoG.Log.AddLine(this.iTrueFrameUpdates + ": messagetype " + b + "(size: " + msg.BaseStream.Length + ")");
            }
            // All handlers share one try block. A read past the end, a missing dictionary key or a
            // failed cast throws, the rest of that message is abandoned, and the catch below still
            // reports it as consumed.
            try
            {
                // Player snapshot, sent in this order: view id (long), update order (uint), server
                // X and Y, direction byte, animation ushort, then weapon type and a float only for
                // time-warp-relevant animations, then animation ticks.
                if(b == 0)
                {
                    long l = msg.ReadInt64();
                    // For an unknown player the rest of the message is left unread. That is
                    // harmless here because the method returns and nothing else is taken from this
                    // stream.
                    if (!dixPlayers.ContainsKey(l))
                    {
                        xNetworkInfo.sMessage = "Received Information About Unknown Player!";
                        return true;
                    }
                    uint iupdateOrder = msg.ReadUInt32();
                    PlayerView pvAffected = dixPlayers[l];
                    // Update orders only move forward. An order older than the last applied one is
                    // ignored, so a late packet cannot drag the player back. An equal order is
                    // still applied.
                    if (iupdateOrder < pvAffected.xEntity.iLatestUpdate)
                    {
                        return true;//early little-update. doesnt matter.
                    }
                    pvAffected.xEntity.iLatestUpdate = iupdateOrder;
                    pvAffected.xEntity.iTimeSinceLatestNetworkUpdate = 0;
                    // The server position is taken only when the entity is not phasing. Other
                    // players pass with any iPhasing at or below 0; the local player needs exactly
                    // 0, so a negative value blocks it. Either way the two floats are read.
                    if (pvAffected.xEntity.iPhasing <= 0 && (pvAffected != this.xLocalPlayer || pvAffected.xEntity.iPhasing == 0))
                    {
                        pvAffected.xEntity.xTransform.v2ServerPos.X = msg.ReadSingle();
                        pvAffected.xEntity.xTransform.v2ServerPos.Y = msg.ReadSingle();
                        // The drift limit grows with each update in a row that misses it. With
                        // iGreatDisparance at 0 the limit is 25 units; after three misses in a row
                        // it is 28.
                        if(Vector2.Distance(pvAffected.xEntity.xTransform.v2ServerPos, pvAffected.xEntity.xTransform.v2Pos) > 25 + pvAffected.xEntity.iGreatDisparance)
                        {
                            pvAffected.xEntity.iGreatDisparance += 1;
                            if(pvAffected == this.xLocalPlayer)
                            {
                                // When the local player has drifted from the host's view, the
                                // client resends its movement view so the host can correct toward
                                // it.
                                this._Input_ResendClientMovementView();
                            }
                            // After 20 misses in a row the entity snaps to the server position and
                            // the counter resets. Because the limit rises each time, the gap had
                            // to exceed 25, then 26 and so on up to 44 units. The local player
                            // snaps only when UseForceSynching is on.
                            if(pvAffected.xEntity.iGreatDisparance >= 20 && (PlayerEntity.UseForceSynching || pvAffected != this.xLocalPlayer))
                            {
                                pvAffected.xEntity.iGreatDisparance = 0;
                                pvAffected.xEntity.xTransform.v2Pos = pvAffected.xEntity.xTransform.v2ServerPos;
                            }
                        }
                        else
                        {
                            // Any update inside the limit resets the streak, so a snap needs 20
                            // misses with no good update in between.
                            pvAffected.xEntity.iGreatDisparance = 0;
                        }
                    }
                    else
                    {
                        // Position floats are read and thrown away so the fields after them are
                        // read from the right place.
                        msg.ReadSingle();
                        msg.ReadSingle();
                    }
                    // Direction, animation and weapon are applied only to other players. For the
                    // local player the else branch reads the same fields, with the same optional
                    // part, and discards them.
                    if(pvAffected != this.xLocalPlayer)
                    {
                        pvAffected.xEntity.byAnimationDirection = msg.ReadByte();
                        UInt16 iAnimation = msg.ReadUInt16();
                        // Whether the weapon int and its float are present depends on the
                        // animation id. The sender must use the same IsAnimationTimeWarpRelevant
                        // test, or every later read is misplaced.
                        if (PlayerRenderComponent.IsAnimationTimeWarpRelevant(iAnimation))
                        {
                            ItemCodex.ItemTypes weaponType = (ItemCodex.ItemTypes)msg.ReadInt32();
                            msg.ReadSingle();
                            if(weaponType != ItemCodex.ItemTypes.Null)
                            {
                                // The weapon is replaced and its assets loaded only when a slot is
                                // empty or the type differs. Repeated snapshots with the same
                                // weapon therefore do no asset work.
                                if(pvAffected.xEquipment.xWeapon == null || pvAffected.xEquipment.xBufferWeapon == null || weaponType != pvAffected.xEquipment.xWeapon.enItemType)
                                {
                                    pvAffected.xEquipment.xWeapon = pvAffected.xEquipment.xBufferWeapon = WeaponCodex.GetWeaponInfo(weaponType);
                                    xWeaponAssetLibrary.LoadAssets(pvAffected.xEquipment.DisplayWeapon.enItemType);
                                    xWeaponAssetLibrary.SetPRCWeapon(pvAffected.xEntity.xRenderComponent, pvAffected.xEquipment.DisplayWeapon.enItemType);
                                }
                            }
                        }
                        // No animation switch happens when the current animation or the incoming
                        // one lies in the range bounded by 216 and 239, or the incoming one in the
                        // range bounded by 2012 and 2039. The ticks field is then left unread, and
                        // it is the last field of the message.
                        if (!Utility.IsWithinRange(pvAffected.xEntity.xRenderComponent.iActiveAnimation, 216, 239) && !Utility.IsWithinRange(iAnimation, 2012, 2039) && !Utility.IsWithinRange(iAnimation, 216, 239))
                        {
                            // Ticks are set after SwitchAnimation, so the animation picks up the
                            // sender's progress instead of starting from zero.
                            pvAffected.xEntity.xRenderComponent.SwitchAnimation(iAnimation, Animation.CancelOptions.UseAnimationDefault);
                            pvAffected.xEntity.xRenderComponent.fPassedTicks = msg.ReadUInt16();
                        }
                    }
                    else
                    {
                        // The local player's copy of the animation fields is read only to keep the
                        // stream aligned. Its own animation is driven locally.
                        msg.ReadByte();
                        UInt16 iAnimation = msg.ReadUInt16();
                        if (PlayerRenderComponent.IsAnimationTimeWarpRelevant(iAnimation))
                        {
                            msg.ReadInt32();
                            msg.ReadSingle();
                        }
                        msg.ReadUInt16();
                    }
                    // Status text for the network overlay, recording the frame on which the last
                    // player instruction arrived.
                    xNetworkInfo.sMessage = "Received Player Instruction on frame "+ iTrueFrameUpdates+"!";
                }
                else if (b == 2)
                {
                    long l = msg.ReadInt64();
                    // A new view is constructed for the given id. Its position, equipment, stats
                    // and flags are filled in from the message before registration.
                    PlayerView pv = new PlayerView(l);
                    // The level is read now but applied only later, as repeated level-up bonuses
                    // after the equipment is in place.
                    ushort iLevel = msg.ReadUInt16();
                    // Position and server position start out equal, so the drift check in type-0
                    // snapshots begins at zero distance.
                    pv.xEntity.xTransform.v2Pos = pv.xEntity.xTransform.v2ServerPos = new Vector2(msg.ReadSingle(),
                                                        msg.ReadSingle());
                    pv.bInitializedToServer = true;
                    pv.xEntity.byPlayerNumberOnServer = msg.ReadByte();
                    // Display time for the player's name above their head.
                    pv.xGUIStuff.iDisplayScreenName = 200;
                    pv.xEquipment.xHairdo = HairdoCodex.GetHairdoInfo((ItemCodex.ItemTypes)msg.ReadInt32());
                    // Five palette bytes: a poncho colour, the skin colour, then three more poncho
                    // colours, in the order of the ClothingSet constructor arguments.
                    pv.xEquipment.xClothingSet = new PlayerPalette.ClothingSet((PlayerPalette.PonchoColors)msg.ReadByte(), (PlayerPalette.SkinColors)msg.ReadByte(),
                                                                                (PlayerPalette.PonchoColors)msg.ReadByte(), (PlayerPalette.PonchoColors)msg.ReadByte(),
                                                                                (PlayerPalette.PonchoColors)msg.ReadByte());
                    pv.xViewStats.bIsMale = msg.ReadBoolean();

                    // A count-prefixed list of card types, each applied as a card bonus on this
                    // view.
                    ushort iCardCount = msg.ReadUInt16();
                    for (int i = 0; i < iCardCount; i++)
                    {
                        this._Cards_AddCardBonusToPlayer(pv, (EnemyCodex.EnemyTypes)msg.ReadInt32());
                    }

                    pv.xEquipment.xHat = HatCodex.GetHatInfo((ItemCodex.ItemTypes)msg.ReadInt32());
                    pv.xEquipment.xFacegear = FacegearCodex.GetHatInfo((ItemCodex.ItemTypes)msg.ReadInt32());

                    // The view is initialised and refreshed before the named-entity table and the
                    // equipment calls below use its entity.
                    this._Player_InitPlayerView(pv);
                    this._Player_RefreshView(pv);

                    // Player number 1 maps to Player02, 2 to Player03 and 3 to Player04. Any other
                    // number, including 0, keeps the Player02 default and so replaces that entry.
                    NPCCodex.NPCTypes type = NPCCodex.NPCTypes.Player02;

                    if (pv.xEntity.byPlayerNumberOnServer == 1)
                        type = NPCCodex.NPCTypes.Player02;
                    else if (pv.xEntity.byPlayerNumberOnServer == 2)
                        type = NPCCodex.NPCTypes.Player03;
                    else if (pv.xEntity.byPlayerNumberOnServer == 3)
                        type = NPCCodex.NPCTypes.Player04;
                    xLevelMaster.denxNamedEntities[type] = pv.xEntity;
                    // Weapon slots are cleared here. Type-0 snapshots set the weapon later when
                    // they carry one for a time-warp-relevant animation.
                    pv.xEquipment.xWeapon = pv.xEquipment.xBufferWeapon = null;
                    _Item_Equipped((ItemCodex.ItemTypes)msg.ReadInt32(), Equipment.EquipSlot.ChestGear, pv, false);
                    _Item_Equipped((ItemCodex.ItemTypes)msg.ReadInt32(), Equipment.EquipSlot.Soulstones, pv, false);
                    pv.xEquipment.xHatStyle = HatCodex.GetHatInfo((ItemCodex.ItemTypes)msg.ReadInt32());
                    // The facegear type is always read, even when unused, so the ring fields that
                    // follow are read from the right place.
                    ItemCodex.ItemTypes tempFacegear = (ItemCodex.ItemTypes)msg.ReadInt32();

                    // Facegear style is set only when there is no hat style or the hat style does
                    // not take both slots.
                    if (pv.xEquipment.xHatStyle == null || !pv.xEquipment.xHatStyle.bDoubleSlot)
                        pv.xEquipment.xFacegearStyle = FacegearCodex.GetHatInfo(tempFacegear);

                    ItemCodex.ItemTypes tempRing1 = (ItemCodex.ItemTypes)msg.ReadInt32();
                    ItemCodex.ItemTypes tempRing2 = (ItemCodex.ItemTypes)msg.ReadInt32();
                    // Null ring types are skipped, so an empty ring slot costs no equip call. Both
                    // ints are still read first.
                    if (tempRing1 != ItemCodex.ItemTypes.Null)
                        _Item_Equipped(tempRing1, Equipment.EquipSlot.Ring1, pv, false);
                    if (tempRing2 != ItemCodex.ItemTypes.Null)
                        _Item_Equipped(tempRing2, Equipment.EquipSlot.Ring2, pv, false);

                    // Hide flags and phase shift shape are stored now. The shape is applied only
                    // after the view is registered.
                    pv.xEquipment.bHideHat = msg.ReadBoolean();
                    pv.xEquipment.bHideFacegear = msg.ReadBoolean();
                    pv.xEntity.byCurrentPhaseShiftShape = msg.ReadByte();

                    // Ten quickslots in slot order, each decoded by __Network_ReadQuickslot from
                    // the same stream.
                    _Player_EquipNewQuickslot(pv, this.__Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot1);
                    _Player_EquipNewQuickslot(pv, this.__Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot2);
                    _Player_EquipNewQuickslot(pv, this.__Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot3);
                    _Player_EquipNewQuickslot(pv, this.__Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot4);
                    _Player_EquipNewQuickslot(pv, this.__Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot5);
                    _Player_EquipNewQuickslot(pv, this.__Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot6);
                    _Player_EquipNewQuickslot(pv, this.__Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot7);
                    _Player_EquipNewQuickslot(pv, this.__Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot8);
                    _Player_EquipNewQuickslot(pv, this.__Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot9);
                    _Player_EquipNewQuickslot(pv, this.__Network_ReadQuickslot(msg), Equipment.EquipSlot.QuickSlot10);

                    // Levels are applied as repeated level-up bonuses starting from level 1. Level
                    // 5 gives four calls; level 0 or 1 gives none.
                    for (int i = 1; i < iLevel; i++)
                        this._Player_ApplyLvUpBonus(pv);
                    // HP is read after the level bonuses are applied, so the host's value is the
                    // one that remains.
                    pv.xEntity.xBaseStats.iHP = msg.ReadInt32();
                    pv.sNetworkNickname = msg.ReadString();
                    pv.xEntity.xCollisionComponent.ChangeColliderLayer(msg.ReadInt32());
                    pv.xEntity.xRenderComponent.fVirtualHeight = msg.ReadSingle();
                    // The finished view is registered under its connection id. The phase shift
                    // shape read earlier is then applied to the registered view.
                    _EntityMaster_AddPlayerView(l, pv);
                    this._Player_ChangePhaseShiftShape(pv, pv.xEntity.byCurrentPhaseShiftShape);
                    // A dead flag kills the new view at once, with both options false.
                    if(msg.ReadBoolean())
                    {
                        this._Player_KillPlayer(pv, false, false);
                    }
                    // A negative pet code means no pet. Otherwise the pet's basic info is read
                    // from the stream, but the pet entity is only spawned when the game state is
                    // InGame.
                    int ipetsrcode = msg.ReadInt32();
                    if (ipetsrcode >= 0)
                    {
                        pv.xEquipment.xActivePet = new PetInfo(pv);
                        pv.xEquipment.xActivePet.ReadBasicInfo(msg, ipetsrcode);
                        if (this.xStateMaster.enGameState == StateMaster.GameStates.InGame)
                            _Pet_InstantiatePlayerPet(pv);
                    }
                    pv.xEquipment.bHidePet = msg.ReadBoolean();

                    // Roguelike settings: the randomize flag and three perk slots, each a ushort.
                    pv.xViewStats.bRandomizeInRoguelike = msg.ReadBoolean();
                    pv.xViewStats.enPerk01 = (RogueLikeMode.Perks)msg.ReadUInt16();
                    pv.xViewStats.enPerk02 = (RogueLikeMode.Perks)msg.ReadUInt16();
                    pv.xViewStats.enPerk03 = (RogueLikeMode.Perks)msg.ReadUInt16();

                    // A count-prefixed list of personal flag ids added to this player's journal.
                    ushort iCountHenPersonalFlags = msg.ReadUInt16();
                    for(int i = 0; i < iCountHenPersonalFlags; i++)
                    {
                        pv.xJournalInfo.henPersonalFlags.Add((FlagCodex.FlagID)msg.ReadUInt16());
                    }

                    // The bow animation set comes from the bow level. Level 1 uses "WoodenBow",
                    // and any other level n uses "Level" + n, so level 3 gives "Level3".
                    string sBowType = "WoodenBow";
                    int iBowLevel = pv.xEntity.BowLevel;
                    if (iBowLevel != 1)
                        sBowType = "Level" + iBowLevel;
                    this._Animations_EquipBowAnimations(pv.xEntity.xRenderComponent, sBowType);

                    if (msg.ReadBoolean())
                        pv.xInventory.AddItem(ItemCodex.ItemTypes._KeyItem_PlayerHomeKey, 1);

                    // A positive count is the byte length of the player's house data. Zero or a
                    // negative value removes any stored house for this player number.
                    // __Network_ReadSizedBytes checks the length first, so a short message throws
                    // into the catch instead of building a partial house.
                    int iHomeNodeCount = msg.ReadInt32();
                    if(iHomeNodeCount > 0)
                    {
                        byte[] abyHomeData = __Network_ReadSizedBytes(msg, iHomeNodeCount);
                        MemoryStream memStream = new MemoryStream(abyHomeData.Length);
                        BinaryWriter writer = new BinaryWriter(memStream);
                        writer.Write(abyHomeData);
                        xGameSessionData.AddRemoteHouseConfig(pv, memStream);
                    }
                    else
                    {
                        xGameSessionData.RemoveHouseConfig(pv.xEntity.byPlayerNumberOnServer);
                    }

                    // The number of players has changed, so enemy difficulty is recomputed for
                    // everyone.
                    _Enemy_AdjustForDifficultyForAll();
                }
                else if(b == 3)
                {
                    // IDs are sent as Int16 and reinterpreted as ushort, so -1 on the wire becomes
                    // 65535 here. The same pattern recurs in the handlers below.
                    ushort iEnemyID = (ushort)msg.ReadInt16();
                    if (dixEnemyList.ContainsKey(iEnemyID))
                    {
                        return true;
                    }
                    Vector2 v2StartPos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                    int iLevel = msg.ReadInt32();
                    float fHotness = msg.ReadSingle();
                    EnemyCodex.EnemyTypes enType = (EnemyCodex.EnemyTypes)msg.ReadInt32();
                    Enemy.SpawnEffectType enSpawnEffect = (Enemy.SpawnEffectType)msg.ReadByte();
                    bool bNetMonster = msg.ReadBoolean();
                    bool bBirthPain = msg.ReadBoolean();
                    // The count byte limits the init instructions to 0–255 floats, all handed to
                    // _EntityMaster_AddEnemy.
                    byte byCount = msg.ReadByte();
                    float[] afInitInstructions = new float[byCount];
                    for(int i = 0; i < byCount; i++)
                    {
                        afInitInstructions[i] = msg.ReadSingle();
                    }
                    Enemy e = this._EntityMaster_AddEnemy(iEnemyID, enType, v2StartPos, iLevel, fHotness, enSpawnEffect, bNetMonster, bBirthPain, afInitInstructions);
                    // A fade-in watcher is added only when the enemy's description allows fading
                    // and the spawn effect is neither None nor FadeIn.
                    if (!e.xEnemyDescription.bNoFadeIn && enSpawnEffect != Enemy.SpawnEffectType.None && enSpawnEffect != Enemy.SpawnEffectType.FadeIn)
                    {
                        this._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(e.xRenderComponent, 20, 1f, 0f), true);
                    }
                }
                else if(b == 4)
                {
                    xGlobalData.xMainMenuData.msg4 = msg;
                    xGlobalData.xMainMenuData.pWaitForPlayerLoad = __Menu_PWMultiplayerClientJoin;
                    return false;
                }
                else if(b == 7)
                {
                    long l = msg.ReadInt64();
                    if (l == this.xLocalPlayer.iConnectionIdentifier)
                    {
                        this._Network_ClientServerDisconnect();
                        return true;
                    }
                    var dixRelevantPlayers = dixPlayers;
                    // During a replay that records a network role, the saved replay player table
                    // is the one checked for the leaving id.
                    if (CAS.PlayingReplay != null && xNetworkInfo.enReplayOverride_TrueRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                    {
                        dixRelevantPlayers = xNetworkInfo.dixReplayOverride_SavedPlayers;
                    }
                    if (dixRelevantPlayers.ContainsKey(l))
                    {
                        this._EntityMaster_RemovePlayerView(l);
                    }
                    // Difficulty is recomputed even when the id was not found in the table.
                    this._Enemy_AdjustForDifficultyForAll();
                }
                else if(b == 8)
                {
                    ushort iEnemyID = (ushort)msg.ReadInt16();
                    if (dixEnemyList.ContainsKey(iEnemyID))
                    {
                        if(xCutsceneMaster.bInCutscene && dixEnemyList[iEnemyID].xEnemyDescription.enCategory != EnemyDescription.Category.Normal)
                        {
                            return true;
                        }
                        dixEnemyList[iEnemyID].bDefeated = true;
                        dixEnemyList[iEnemyID].bToBeDestroyed = true;
                    }
                    else
                    {
                        return true;
                    }

                    // Local loot is dropped while the enemy is still in dixEnemyList, before the
                    // destroy call removes it.
                    if (EntityMaster.UseLocalLoot)
                    {
                        this._Enemy_DropLoot(dixEnemyList[iEnemyID]);
                    }

                    this._EntityMaster_DestroyEnemy(iEnemyID, true);
                }
                else if(b == 9)
                {
                    ushort iLootID = (ushort)msg.ReadInt16();
                    if (dixItemList.ContainsKey(iLootID))
                    {
                        return true;
                    }
                    ItemCodex.ItemTypes enItemType = (ItemCodex.ItemTypes)msg.ReadInt32();
                    Vector2 v2StartPos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                    Vector2 v2TargetPos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                    float fDeviation = msg.ReadSingle();
                    // The drop sound plays at the start position before the item is added, using
                    // the already-read start vector.
                    xSoundSystem.PlayCue("Itemdrop", v2StartPos);
                    int iAmount = msg.ReadInt32();
                    this._EntityMaster_AddItem(iLootID, enItemType, v2StartPos, fDeviation, iAmount, v2TargetPos, true);
                }
                else if(b == 10)
                {
                    long lViewID = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(lViewID))
                    {
                        return true;
                    }
                    ItemCodex.ItemTypes enItemType = (ItemCodex.ItemTypes)msg.ReadInt32();
                    ushort iAmount = msg.ReadUInt16();
                    this._Item_PickUp(enItemType, dixPlayers[lViewID], iAmount);
                }
                else if(b == 11)
                {
                    ushort iLootID = (ushort)msg.ReadInt16();
                    this._EntityMaster_DestroyLoot(iLootID);
                }
                else if(b == 12)
                {
                    ushort iEnemyID = (ushort)msg.ReadInt16();
                    if (!dixEnemyList.ContainsKey(iEnemyID))
                    {
                        return true;
                    }
                    AttackPhase aAttack = new AttackPhase(new EntityShell());
                    byte bybp = msg.ReadByte();
                    // Breaking power is sent with an offset of 10, so a byte of 10 means 0, 0
                    // means -10 and 25 means 15.
                    aAttack.xStats.iBreakingPower = bybp - 10;
                    _Enemy_TakeDamage(dixEnemyList[iEnemyID], msg.ReadInt32(), msg.ReadByte(), aAttack);
                }
                else if(b == 13)
                {
                    bool bShowLastHitEnemy = msg.ReadBoolean();
                    if (bShowLastHitEnemy)
                    {
                        ushort iEnemyID = msg.ReadUInt16();
                        if(dixEnemyList.ContainsKey(iEnemyID))
                        {
                            // The last-hit display uses the enemy's override name, or the
                            // description's full name when the override name is empty.
                            String sName = dixEnemyList[iEnemyID].sOverrideName;
                            if (sName == "")
                                sName = dixEnemyList[iEnemyID].xEnemyDescription.sFullName;
                            xLocalPlayer.xGUIStuff.xLastMonsterHit.Set(sName, dixEnemyList[iEnemyID]);
                        }
                    }
                    // One update order covers every entry in the batch and is compared against
                    // each enemy's own latest order.
                    uint iUpdateOrder = msg.ReadUInt32();

                    ushort ushEnemyCount = msg.ReadUInt16();
                    for (int i = 0; i < ushEnemyCount; i++)
                    {
                        ushort iEnemyID = (ushort)msg.ReadInt16();
                        // For an unknown enemy its 14 bytes (two floats, two shorts, one float)
                        // are read and discarded so the next entry starts at the right place.
                        if (!dixEnemyList.ContainsKey(iEnemyID))
                        {
                            msg.ReadSingle();
                            msg.ReadSingle();
                            msg.ReadInt16();
                            msg.ReadInt16();
                            msg.ReadSingle();
                        }
                        else
                        {
                            // Only a strictly newer order is applied, so an equal order is skipped
                            // here, unlike player snapshots. Stale entries drain the same 14 bytes
                            // in the else branch.
                            if (dixEnemyList[iEnemyID].iLatestUpdate < iUpdateOrder)
                            {
                                dixEnemyList[iEnemyID].iLatestUpdate = iUpdateOrder;
                                dixEnemyList[iEnemyID].iTimeSinceLatestNetworkUpdate = 0;
                                dixEnemyList[iEnemyID].xTransform.v2ServerPos =
                                    new Vector2(msg.ReadSingle(), msg.ReadSingle());
                                ushort iActive = (ushort)msg.ReadInt16();
                                ushort iActiveAnimationTicksPassed = msg.ReadUInt16();
                                float fTimeWarp = msg.ReadSingle();

                                bool bNewState = iActive != dixEnemyList[iEnemyID].xRenderComponent.iActiveAnimation;

                                // A ticks value of ushort.MaxValue is a marker rather than a tick
                                // count. It forces the animation to be treated as new and to start
                                // at tick 0.
                                if (iActiveAnimationTicksPassed == ushort.MaxValue)
                                {
                                    iActiveAnimationTicksPassed = 0;
                                    bNewState = true;
                                }
                                // When a new attack animation arrives for an enemy that syncs both
                                // animation and position, the enemy snaps to the server position
                                // so the attack starts where the host has it.
                                if (bNewState && dixEnemyList[iEnemyID].bSyncAnimationWithServer && dixEnemyList[iEnemyID].bSyncNetworkPosition && dixEnemyList[iEnemyID].liAnimationsWithAttackphase.Contains(iActive))
                                {
                                    dixEnemyList[iEnemyID].xTransform.v2Pos = dixEnemyList[iEnemyID].xTransform.v2ServerPos;
                                }
                                // Animation is changed only for animation ids this enemy actually
                                // has, and only when it syncs animations with the server.
                                if (dixEnemyList[iEnemyID].xRenderComponent.dixAnimations.ContainsKey(iActive)
                                    && dixEnemyList[iEnemyID].bSyncAnimationWithServer)
                                {
                                    // An attack animation that is already playing is not
                                    // re-applied. Non-attack animations may be refreshed by any
                                    // newer update.
                                    if (bNewState || !dixEnemyList[iEnemyID].liAnimationsWithAttackphase.Contains(iActive))
                                    {
                                        // A restart happens when ticks are zero, the animation
                                        // differs from the last received one, or it allows no
                                        // client prediction. Otherwise a repeat of the same
                                        // predicted animation is left to run locally.
                                        if (iActiveAnimationTicksPassed <= 0 || iActive != dixEnemyList[iEnemyID].iLatestReceivedAnimation || dixEnemyList[iEnemyID].xRenderComponent.dixAnimations[iActive].iMaximumClientPrediction <= 0)
                                        {
                                            dixEnemyList[iEnemyID].iLatestReceivedAnimation = iActive;
                                            ushort iActiveAnFromBefore = dixEnemyList[iEnemyID].xRenderComponent.iActiveAnimation;
                                            dixEnemyList[iEnemyID].xRenderComponent.SwitchAnimation(iActive, Animation.CancelOptions.IgnoreIfPlaying);
                                            // Newly started predicted animations skip frames to
                                            // make up for delay. The skip is
                                            // ceil(ClientDelayInFrames × 3/4), capped at the
                                            // animation's prediction limit. A delay of 6 gives
                                            // ceil(4.5) = 5, cut to 3 if the limit is 3.
                                            if (dixEnemyList[iEnemyID].xRenderComponent.iActiveAnimation != iActiveAnFromBefore && dixEnemyList[iEnemyID].xRenderComponent.GetCurrentAnimation().iMaximumClientPrediction > 0)
                                            {
                                                int iFrameSkip = (int)System.Math.Ceiling(CAS.ClientDelayInFrames * 3f / 4f);
                                                int iMaxFrameSkip = dixEnemyList[iEnemyID].xRenderComponent.GetCurrentAnimation().iMaximumClientPrediction;
                                                dixEnemyList[iEnemyID].xRenderComponent.iClientSkipFrames = iFrameSkip > iMaxFrameSkip ? iMaxFrameSkip : iFrameSkip;
                                            }
                                            // The sent ticks overwrite local progress only when
                                            // the enemy syncs ticks and the animation does not
                                            // ignore sent ticks.
                                            if (dixEnemyList[iEnemyID].bSyncTicksWithServerAnimation && !dixEnemyList[iEnemyID].xRenderComponent.GetCurrentAnimation().bIgnoreSentTicks)
                                            {
                                                dixEnemyList[iEnemyID].xRenderComponent.fPassedTicks = iActiveAnimationTicksPassed;
                                            }
                                            // The host's time warp is scaled by the enemy's
                                            // persistent warp instead of replacing it.
                                            dixEnemyList[iEnemyID].xRenderComponent.fAnimationTimeWarp = fTimeWarp * dixEnemyList[iEnemyID].xRenderComponent.fPersistentTimeWarp;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                msg.ReadSingle();
                                msg.ReadSingle();
                                msg.ReadInt16();
                                msg.ReadInt16();
                                msg.ReadSingle();
                            }
                        }
                    }
                }
                else if(b == 14)
                {
                    ushort iEnemyID = (ushort)msg.ReadInt16();
                    uint iUpdateOrder = (uint)msg.ReadInt32();
                    if (!dixEnemyList.ContainsKey(iEnemyID))
                    {
                        return true;
                    }
                    if (dixEnemyList[iEnemyID].iLatestUpdate > iUpdateOrder)
                    {
                        return true;
                    }
                    dixEnemyList[iEnemyID].iLatestUpdate = iUpdateOrder;
                    // Recording the order before entering the attack keeps later snapshots with a
                    // lower order from overriding it.
                    _Enemy_EnterAttackAnimation(dixEnemyList[iEnemyID], (ushort)msg.ReadInt16());
                }
                else if(b == 16)
                {
                    ushort iEnemyID = (ushort)msg.ReadInt16();
                    if (dixEnemyList.ContainsKey(iEnemyID))
                    {
                        Enemy enAffected = dixEnemyList[iEnemyID];
                        Vector2 v2WP = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        enAffected.xTransform.v2SmoothPush = v2WP;
                        enAffected.xRenderComponent.GetCurrentAnimation().bDisableAnimationMovement = true;
                    }
                }
                else if(b == 17)
                {
                    long l = msg.ReadInt64();
                    if (dixPlayers.ContainsKey(l))
                    {
                        PlayerEntity player = dixPlayers[l].xEntity;
                        Vector2 v2WP = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        player.xTransform.v2Pos = Vector2.Lerp(player.xTransform.v2Pos, player.xTransform.v2ServerPos, 0.25f);
                        player.xTransform.v2SmoothPush = v2WP;
                    }
                }
                else if(b == 19)
                {
                    byte iCode = msg.ReadByte();
                    // Code 0 means the host accepted the connection. From the join menus this
                    // leads to character selection in Story mode and to create-or-random selection
                    // otherwise.
                    if(iCode == 0)
                    {
                        if(xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.ClientEnterIP ||
                            xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.Multiplayer)
                        {
                            xGlobalData.xMainMenuData.bSteamClientConnect_Connecting = false;

                            // For the Steam connect flow at the password step, the game mode
                            // chosen for that connection is applied before the mode check below.
                            if (this.enNetworkType == NetworkType.Steam && xGlobalData.xMainMenuData.enClientJoinLevel == GlobalData.MainMenu.ClientJoinLevel.ClientEnterPass)
                            {
                                xStateMaster.enGameMode = this.xGlobalData.xMainMenuData.enSteamClientConnect_GameMode;
                            }

                            if (CAS.GameMode == StateMaster.GameModes.Story)
                            {
                                xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.CharacterSelect);
                                xGlobalData.xMainMenuData.enCharSelectReason = GlobalData.MainMenu.CharSelectReason.MultiPlayerJoin;
                                xGlobalData.xMainMenuData.bLockInput = false;
                            }
                            else
                            {
                                xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom);
                                xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                                xGlobalData.xMainMenuData.bLockInput = false;
                                xGlobalData.xMainMenuData.enCharSelectReason = GlobalData.MainMenu.CharSelectReason.MultiPlayerJoin;
                            }
                            // The address is saved only when not already in the list. A new one is
                            // inserted at the front, the list is cut to 10 by dropping the entry
                            // pushed to index 10, and the global data is written to file.
                            bool bSaveIP = false;
                            for (int i = 0; i < xGlobalData.lxSavedIPs.Count; i++)
                            {
                                if (xGlobalData.lxSavedIPs[i].sAdress == this.sNetworkAdressOverride)
                                {
                                    bSaveIP = true;
                                }
                            }

                            if (!bSaveIP)
                            {
                                xGlobalData.lxSavedIPs.Insert(0, new GlobalData.SavedIP(this.sNetworkAdressOverride, "Banan"));
                                if (xGlobalData.lxSavedIPs.Count > 10)
                                {
                                    xGlobalData.lxSavedIPs.RemoveAt(10);
                                }
                                this._Saving_SaveGlobalToFile();
                            }

                        }
                        else if (this.enNetworkType == NetworkType.Steam && xGlobalData.xMainMenuData.bSteamClientConnect_Connecting)
                        {
                            xStateMaster.enGameMode = this.xGlobalData.xMainMenuData.enSteamClientConnect_GameMode;
                            xGlobalData.xMainMenuData.bSteamClientConnect_Connecting = false;
                            this._State_DoSteamConnectAutoNavigate(false);
                        }

                    }
                    else if(iCode == 2)
                    {
                        // Code 2 is a rejection. The session is unloaded and the reason byte picks
                        // the text; a byte with no listed reason leaves the text empty.
                        xGlobalData.xMainMenuData.bLockInput = false;
                        this._UnloadSession();

                        byte byType = msg.ReadByte();
                        String s = "";

                        if (byType == 0)
                            s = "The server is in a cutscene.Try again soon!";
                        else if (byType == 1)
                            s = "The server is full!";
                        else if (byType == 2)
                            s = "The server character is dead!Try again soon!";
                        else if (byType == 3)
                            s = "You can only connect to Arcade Mode if the server is in Arcadia";
                        else if (byType == 10)
                            s = "You cannot connect while the server is playing an Arena Challenge!";
                        else if (byType == 12)
                            s = "You cannot connect while the server is in an event!";
                        else if (byType == 200)
                            s = "The server was busy. Try again soon!";
                        // The message is cut to fit a width of 120 in the Reg7 font and shown at
                        // the currently selected character slot.
                        s = Utility.String_CutToSize(s, 120, FontManager.GetFont(FontManager.FontType.Reg7));
                        xGlobalData.xMainMenuData.sServerRejectMessage = s;
                        xGlobalData.xMainMenuData.iServerRejectPosition = xGlobalData.xMainMenuData.iSelectedChar;
                    }
                    else if(iCode == 3)
                    {
                        // Code 3 asks for a password. On Lidgren the first prompt clears the
                        // address input and asks for a password; a later one reports a wrong
                        // password.
                        if (this.enNetworkType == NetworkType.Lidgren)
                        {
                            if (xGlobalData.xMainMenuData.enClientJoinLevel == GlobalData.MainMenu.ClientJoinLevel.ClientEnterIP)
                            {
                                xTextInputMaster.lxActiveInputs["ClientInput"].sInput = "";
                                xGlobalData.xMainMenuData.sClientConnectMessage = "Server requires password!";
                            }
                            else
                            {
                                xGlobalData.xMainMenuData.sClientConnectMessage = "Invalid password! Try again!";
                            }

                            // Either way the join flow moves to the password step, and the shared
                            // input is reused for entering the password.
                            xGlobalData.xMainMenuData.enClientJoinLevel = GlobalData.MainMenu.ClientJoinLevel.ClientEnterPass;
                            xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;

                            xTextInputMaster.lxActiveInputs["ClientInput"].Activate();
                            xGlobalData.xMainMenuData.iClientConnectLevel = 0;
                            xGlobalData.xMainMenuData.bLockInput = false;
                        }
                        else if (this.enNetworkType == NetworkType.Steam)
                        {
                            // On Steam the input entry is created if absent, because the calls
                            // below index lxActiveInputs["ClientInput"] directly.
                            if (!xTextInputMaster.lxActiveInputs.ContainsKey("ClientInput"))
                                xTextInputMaster.lxActiveInputs["ClientInput"] = new TextInput(200);

                            // A pending Steam connect is passed to auto-navigation with the
                            // password flag set instead of opening the prompt here.
                            if (xGlobalData.xMainMenuData.bSteamClientConnect_Connecting)
                            {
                                xGlobalData.xMainMenuData.bSteamClientConnect_Connecting = false;
                                _State_DoSteamConnectAutoNavigate(true);
                            }
                            else
                            {
                                xGlobalData.xMainMenuData.enClientJoinLevel = GlobalData.MainMenu.ClientJoinLevel.ClientEnterPass;
                                xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;

                                xTextInputMaster.lxActiveInputs["ClientInput"].Activate();
                                xGlobalData.xMainMenuData.iClientConnectLevel = 0;
                                xGlobalData.xMainMenuData.bLockInput = false;
                                xGlobalData.xMainMenuData.sClientConnectMessage = "Invalid password! Try again!";
                            }
                        }
                    }
                    else if(iCode == 4)
                    {
                        // Code 4 asks for the version. The reply is type 97 carrying the version
                        // string ("d" appended in the demo) and a game mode byte.
                        OutMessage om = this._Network_CreateMessage();
                        om.Write((byte)97);
                        String sCode = this.sVersionNumberOnly;
                        if (bIsDemo)
                            sCode += "d";
                        om.Write(sCode);
                        // On Lidgren the mode comes from the state master; on Steam it is the mode
                        // stored for the pending connect.
                        if (enNetworkType == NetworkType.Lidgren)
                        {
                            om.Write((byte)xStateMaster.enGameMode);
                        }
                        else if(enNetworkType == NetworkType.Steam)
                        {
                            om.Write((byte)Program.game.xGlobalData.xMainMenuData.enSteamClientConnect_GameMode);
                        }
                        this._Network_SendMessage(om);
                    }
                    else if(iCode == 5)
                    {
                        // Code 5, version mismatch. The client disconnects, stores the code, and
                        // returns the menu to address entry with the last entered address filled
                        // in again.
                        xNetworkInfo.bLastConnectionFailed = true;
                        this._Network_ClientServerDisconnect();
                        xNetworkInfo.xClientHelper.byFailedConnectionMessage = iCode;
                        xGlobalData.xMainMenuData.sClientConnectMessage = "Version mismatch! Please make sure both you and the host have the latest game update.";
                        xNetworkInfo.sMessage = "Version mismatch! Please make sure both you and the host have the latest game update.";
                        xGlobalData.xMainMenuData.iClientConnectLevel = 0;
                        xGlobalData.xMainMenuData.bLockInput = false;
                        xGlobalData.xMainMenuData.enClientJoinLevel = GlobalData.MainMenu.ClientJoinLevel.ClientEnterIP;
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                        xTextInputMaster.lxActiveInputs["ClientInput"].Activate();
                        xTextInputMaster.lxActiveInputs["ClientInput"].sInput = xGlobalData.xMainMenuData.sIPEntered;
                    }
                    else if(iCode == 6)//wrong mode
                    {
                        xNetworkInfo.bLastConnectionFailed = true;
                        this._Network_ClientServerDisconnect();
                        xNetworkInfo.xClientHelper.byFailedConnectionMessage = iCode;
                        String sModeServer = "Story Mode";
                        String sModeClient = "Story Mode";
                        // The host is assumed to be in the other mode. A client in Story mode
                        // reads "playing Arcade Mode, not Story Mode", and any other client mode
                        // reads the reverse.
                        if (xStateMaster.enGameMode == StateMaster.GameModes.Story)
                        {
                            sModeClient = "Arcade Mode";
                        }
                        else
                        {
                            sModeServer = "Arcade Mode";
                        }
                        xGlobalData.xMainMenuData.sClientConnectMessage = "Wrong mode! The player you are trying to connect to is playing " + sModeClient + ", not " + sModeServer + ".";
                        xNetworkInfo.sMessage = "Wrong mode! The player you are trying to connect to is playing " + sModeClient + ", not " + sModeServer + ".";
                        xGlobalData.xMainMenuData.iClientConnectLevel = 0;
                        xGlobalData.xMainMenuData.bLockInput = false;
                        xGlobalData.xMainMenuData.enClientJoinLevel = GlobalData.MainMenu.ClientJoinLevel.ClientEnterIP;
                        xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection = 0;
                        xTextInputMaster.lxActiveInputs["ClientInput"].Activate();
                        xTextInputMaster.lxActiveInputs["ClientInput"].sInput = xGlobalData.xMainMenuData.sIPEntered;
                    }
                    else
                    {
                        // Any other code counts as a plain rejection. It disconnects and stores
                        // the code, but the menu state is left as it is.
                        xNetworkInfo.bLastConnectionFailed = true;
                        this._Network_ClientServerDisconnect();
                        xNetworkInfo.xClientHelper.byFailedConnectionMessage = iCode;
                        xGlobalData.xMainMenuData.sClientConnectMessage = "Rejected by server!";
                        xNetworkInfo.sMessage = "Rejected by server!";
                    }

                }
                else if(b == 20)
                {
                    // A chat line with its sender id, passed on to the chat system.
                    this._Chat_DistributeChatMessage(msg.ReadString(), msg.ReadInt64());
                }
                else if(b == 21)
                {
                    // Damage to a known player. The damage int and a byte are passed to
                    // _Player_TakeDamage.
                    long lPlayerNumber = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(lPlayerNumber))
                    {
                        return true;
                    }
                    int iDamage = msg.ReadInt32();
                    this._Player_TakeDamage(dixPlayers[lPlayerNumber], iDamage, msg.ReadByte());
                }
                else if(b == 22)
                {
                    // Spell spawn. An existing spell id is ignored, and its remaining fields are
                    // left unread.
                    ushort iSpellID = (ushort)msg.ReadInt16();
                    if (xEntityMaster.dixActiveSpellInstances.ContainsKey(iSpellID))
                    {
                        return true;
                    }
                    Vector2 v2Pos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                    SpellCodex.SpellTypes enSpell = (SpellCodex.SpellTypes)msg.ReadUInt16();
                    ushort iAnimationPass = (ushort)msg.ReadInt16();
                    byte byCount = msg.ReadByte();
                    float[] afAdditionalData = new float[byCount];

                    for (int i = 0; i < byCount; i++)
                    {
                        afAdditionalData[i] = msg.ReadSingle();
                    }

                    // The instance is created with an empty data array. The animation pass is
                    // applied next, and Init then reads any spell-specific fields left in the
                    // stream.
                    ISpellInstance si = this._EntityMaster_AddSpellInstance(iSpellID, enSpell, null, v2Pos, false, new float[0]);
                    si.xRenderComponent.SwitchAnimation(iAnimationPass, Animation.CancelOptions.IgnoreIfPlaying);
                    si.Init(msg, afAdditionalData);
                }
                else if(b == 23)
                {
                    // Spell removal. For a known spell, the order and owner flag are read, and the
                    // spell is scheduled to be destroyed.
                    ushort iSpellID = (ushort)msg.ReadInt16();
                    if (xEntityMaster.dixActiveSpellInstances.ContainsKey(iSpellID))
                    {
                        uint iOrder = (uint)msg.ReadInt32();
                        int iTickDestroy = (int)(iOrder - xEntityMaster.dixActiveSpellInstances[iSpellID].iLatestUpdate) + 1;
                        bool bOwnerDestroy = msg.ReadBoolean();
                        if(xEntityMaster.dixActiveSpellInstances[iSpellID].iLatestUpdate == 0)
                            iTickDestroy = 1;
                        iTickDestroy = 1;
                        xEntityMaster.dixActiveSpellInstances[iSpellID].DestroyIn(iTickDestroy);
                        // The spell snaps to its last server position so its final frames show
                        // where the host had it.
                        xEntityMaster.dixActiveSpellInstances[iSpellID].xTransform.v2Pos = xEntityMaster.dixActiveSpellInstances[iSpellID].xTransform.v2ServerPos;
                    }
                }
                else if(b == 24)
                {
                    // A batch of spell snapshots with one order for all entries. Each entry after
                    // its id holds two floats and two shorts, 12 bytes.
                    uint iOrder = (uint)msg.ReadInt32();
                    ushort iCount = (ushort)msg.ReadInt16();
                    for (int i = 0; i < iCount; i++)
                    {
                        ushort iSpellID = (ushort)msg.ReadInt16();
                        if (!xEntityMaster.dixActiveSpellInstances.ContainsKey(iSpellID))
                        {
                            msg.ReadSingle();
                            msg.ReadSingle();
                            msg.ReadInt16();
                            msg.ReadInt16();
                            continue;
                        }
                        // Entries for unknown spells, or with an order not newer than the spell's
                        // own, drain their 12 bytes and move on.
                        if (xEntityMaster.dixActiveSpellInstances[iSpellID].iLatestUpdate >= iOrder)
                        {
                            msg.ReadSingle();
                            msg.ReadSingle();
                            msg.ReadInt16();
                            msg.ReadInt16();
                            continue;
                        }
                        xEntityMaster.dixActiveSpellInstances[iSpellID].xTransform.v2ServerPos = 
                            new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        // A latest order of 0 means this is the spell's first snapshot, so the
                        // position jumps straight to the server position.
                        if(xEntityMaster.dixActiveSpellInstances[iSpellID].iLatestUpdate == 0)
                            xEntityMaster.dixActiveSpellInstances[iSpellID].xTransform.v2Pos = xEntityMaster.dixActiveSpellInstances[iSpellID].xTransform.v2ServerPos;
                        xEntityMaster.dixActiveSpellInstances[iSpellID].iLatestUpdate = iOrder;
                        ushort ushActive = msg.ReadUInt16();
                        // Ticks are set before the switch. With IgnoreIfPlaying the running
                        // animation keeps these ticks when it is already active.
                        xEntityMaster.dixActiveSpellInstances[iSpellID].xRenderComponent.fPassedTicks = msg.ReadUInt16();
                        xEntityMaster.dixActiveSpellInstances[iSpellID].xRenderComponent.SwitchAnimation(ushActive, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
                else if(b == 25)
                {
                    // Zone change. With no current level, nothing further is read and the message
                    // is dropped.
                    Level.ZoneEnum enZone = (Level.ZoneEnum)msg.ReadInt32();
                    if (xLevelMaster.xCurrentLevel == null)
                    {
                        return true;
                    }
                    bool bSuccess = false;
                    // Offsets are taken from the first zoning field whose team bounds contain the
                    // local player. Each player's offset is their position minus the centre of
                    // that field's leader bounds: a player at (110,50) with centre (100,40) gets
                    // (10,10).
                    for (int i = 0; i < xLevelMaster.xCurrentLevel.lxZoningFields.Count; i++)
                    {
                        Rectangle r = xLevelMaster.xCurrentLevel.lxZoningFields[i].recAreaTeamBounds;
                        if (r.Contains((int)xLocalPlayer.xEntity.xTransform.v2Pos.X, (int)xLocalPlayer.xEntity.xTransform.v2Pos.Y))
                        {
                            foreach (PlayerView pv in dixPlayers.Values)
                            {
                                pv.xEntity.v2ZoningOffset = pv.xEntity.xTransform.v2Pos - Utility.PointToVector2(xLevelMaster.xCurrentLevel.lxZoningFields[i].recAreaLeaderBounds.Center);
                            }
                            bSuccess = true;
                            break;
                        }
                    }
                    // When the local player is in no zoning field, every player's offset is reset
                    // to zero.
                    if (!bSuccess)
                    {
                        foreach (PlayerView pv in dixPlayers.Values)
                        {
                            pv.xEntity.v2ZoningOffset = Vector2.Zero;
                        }
                    }
                    // The target blueprint and the two bytes and short that follow are passed to
                    // _Level_PrepareSwitch.
                    _Level_PrepareSwitch(LevelBlueprint.GetBlueprint(enZone), msg.ReadByte(), msg.ReadByte(), msg.ReadInt16());
                    // A running cutscene is released and the message filter cleared, so messages
                    // blocked during the cutscene pass again.
                    if (xCutsceneMaster.bInCutscene)
                    {
                        xCutsceneMaster.OnRelease();
                        xNetworkInfo.xMessageFilter.Clear();
                    }
                    // The message itself is kept as the persistent synch message, read position
                    // and all. The client then answers with type 25 and its in-game frame count.
                    xLevelMaster.xZoningHelper.xPersistantSyncMessage = msg;
                    byte yIdentifier = 25;
                    OutMessage outMessage = this._Network_CreateMessage();
                    outMessage.Write(yIdentifier);
                    outMessage.Write(xStateMaster.iInGameFrameUpdates);
                    this._Network_SendMessage(outMessage);
                }
                else if(b == 26)
                {
                    // World entity synch in three count-prefixed lists: new dynamic environments,
                    // updates to existing ones, and NPCs.
                    ushort iCountDynamicEnvironments = (ushort)msg.ReadInt16();
                    for(int i = 0; i < iCountDynamicEnvironments; i++)
                    {
                        UInt16 iID = (UInt16)msg.ReadInt16();
                        // An id of UInt16.MaxValue marks an empty entry with no fields after it.
                        if(iID != UInt16.MaxValue)
                        {
                            DynamicEnvironmentCodex.ObjectTypes iType = (DynamicEnvironmentCodex.ObjectTypes)msg.ReadUInt16();
                            DynamicEnvironment dRef = this._EntityMaster_AddDynamicEnvironment(iID, iType, new Vector2(msg.ReadSingle(), msg.ReadSingle()),
                                msg.ReadSingle(), msg.ReadInt32());
                            // The animation short is read only to move past it. The object's own
                            // network info follows and is read by the object itself.
                            msg.ReadInt16();//animation is not interesting here!
                            dRef.ReadNetworkInstanceInfo(msg);
                        }
                    }
                    iCountDynamicEnvironments = (ushort)msg.ReadInt16();
                    for (int i = 0; i < iCountDynamicEnvironments; i++)
                    {
                        // The second list indexes dixDynamicEnvironment directly, so an id missing
                        // here throws and ends the message in the catch.
                        UInt16 iID = (UInt16)msg.ReadInt16();
                        xEntityMaster.dixDynamicEnvironment[iID].xTransform.v2Pos = xEntityMaster.dixDynamicEnvironment[iID].xTransform.v2ServerPos =
                            new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        xEntityMaster.dixDynamicEnvironment[iID].xRenderComponent.SwitchAnimation((ushort)msg.ReadInt16(), Animation.CancelOptions.RestartIfPlaying);
                    }
                    short iCountNPCs = msg.ReadInt16();
                    for(int i = 0; i < iCountNPCs; i++)
                    {
                        ushort iID = (ushort)msg.ReadInt16();
                        if(iID != UInt16.MaxValue)
                        {
                            NPCCodex.NPCTypes enType = (NPCCodex.NPCTypes)msg.ReadInt32();
                            Vector2 v2Pos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                            // An unknown NPC id is created. A known id with the same type is moved
                            // and updated. A type mismatch marks the synch done and stops reading
                            // the message.
                            if (!dixNPCList.ContainsKey(iID))
                            {
                                NPC npcRef = this._EntityMaster_AddNPC(iID, enType, v2Pos);
                                npcRef.xBehaviour.ReadNetworkInstanceInfo(msg);
                            }
                            else if(dixNPCList[iID].enType == enType)
                            {
                                dixNPCList[iID].xTransform.v2Pos = dixNPCList[iID].xTransform.v2ServerPos = v2Pos;
                                dixNPCList[iID].xBehaviour.ReadNetworkInstanceInfo(msg);
                            }
                            else
                            {
                                // This early exit still sets P26Synched and sends the type-5 reply
                                // when all synch parts are done, like the normal ending.
                                xNetworkInfo.xClientHelper.P26Synched = true;
                                if (xNetworkInfo.xClientHelper.AllSynched())
                                {
                                    byte byTrans = 5;
                                    OutMessage om = this._Network_CreateMessage();
                                    om.Write(byTrans);
                                    this._Network_SendMessage(om);
                                }
                                return true;
                            }
                            NPC npc = dixNPCList[iID];
                            // A named flag registers the NPC under the named entity type that
                            // follows it.
                            bool bIsNamed = msg.ReadBoolean();
                            if (bIsNamed)
                            {
                                xLevelMaster.denxNamedEntities[(NPCCodex.NPCTypes)msg.ReadInt32()] = npc;
                            }
                        }
                    }
                    // Once this part and the others tracked by AllSynched are done, the client
                    // sends type 5 to the host.
                    xNetworkInfo.xClientHelper.P26Synched = true;
                    if (xNetworkInfo.xClientHelper.AllSynched())
                    {
                        byte byTrans = 5;
                        OutMessage om = this._Network_CreateMessage();
                        om.Write(byTrans);
                        this._Network_SendMessage(om);
                    }
                }
                else if(b == 27)
                {
                    // A single dynamic environment object added with id, type, position, a float
                    // and an int.
                    ushort iID = msg.ReadUInt16();
                    DynamicEnvironmentCodex.ObjectTypes iType = (DynamicEnvironmentCodex.ObjectTypes)msg.ReadUInt16();
                    this._EntityMaster_AddDynamicEnvironment(iID, iType, new Vector2(msg.ReadSingle(), msg.ReadSingle()),
                                msg.ReadSingle(), msg.ReadInt32());
                }
                else if(b == 28)
                {
                    // A hit on a dynamic environment object, triggered with no attack or attacker.
                    ushort iID = msg.ReadUInt16();
                    if (xEntityMaster.dixDynamicEnvironment.ContainsKey(iID))
                        xEntityMaster.dixDynamicEnvironment[iID].OnHitByAttack(null, null);
                }
                else if(b == 29)
                {
                    // A batch of dynamic environment snapshots. Only orders older than the
                    // object's own are rejected, so equal ones apply. Skipped entries drain two
                    // floats and a short.
                    uint iUpdateOrder = (uint)msg.ReadInt32();
                    ushort iCountDynamicEnvironments = (ushort)msg.ReadInt16();
                    for (int i = 0; i < iCountDynamicEnvironments; i++)
                    {
                        ushort iID = (ushort)msg.ReadInt16();
                        if (!xEntityMaster.dixDynamicEnvironment.ContainsKey(iID))
                        {
                            msg.ReadSingle();
                            msg.ReadSingle();
                            msg.ReadInt16();
                            continue;
                        }
                        if (iUpdateOrder < xEntityMaster.dixDynamicEnvironment[iID].iLatestUpdate)
                        {
                            msg.ReadSingle();
                            msg.ReadSingle();
                            msg.ReadInt16();
                            continue;
                        }
                        xEntityMaster.dixDynamicEnvironment[iID].iLatestUpdate = iUpdateOrder;
                        xEntityMaster.dixDynamicEnvironment[iID].xTransform.v2ServerPos = 
                            new Vector2(msg.ReadSingle(), msg.ReadSingle());

                        // When network animation synch is disabled for the object, the animation
                        // short is still read and then discarded.
                        if (!xEntityMaster.dixDynamicEnvironment[iID].bNetworkAnimationSynchDisabled)
                            xEntityMaster.dixDynamicEnvironment[iID].xRenderComponent.SwitchAnimation((ushort)msg.ReadInt16(), Animation.CancelOptions.IgnoreIfPlaying);
                        else
                            msg.ReadInt16();
                    }
                }
                else if(b == 32)
                {
                    // Equips an item type into a slot on the given player. dixPlayers is indexed
                    // directly, so an unknown id throws.
                    int iType = msg.ReadInt32();
                    byte byIndex = msg.ReadByte();
                    long lViewNumber = msg.ReadInt64();
                    this._Item_Equipped((ItemCodex.ItemTypes)iType, (Equipment.EquipSlot)byIndex, dixPlayers[lViewNumber], false);
                }
                else if(b == 33)
                {
                    // Cutscene end from the host. Releasing the cutscene also clears the message
                    // filter.
                    if (xCutsceneMaster.bInCutscene)
                    {
                        xCutsceneMaster.OnRelease();
                        xNetworkInfo.xMessageFilter.Clear();
                        if (CAS.DebugAssert(true))
                        {
                            CAS.AddChatMessage("LOL");
                        }
                    }
                }
                else if(b == 34)
                {
                    // The flag is sent as Int32 and cut to its low 16 bits, so 65537 becomes flag
                    // 1.
                    FlagCodex.FlagID iFlag = (FlagCodex.FlagID)(ushort)msg.ReadInt32();
                    byte byEventType = msg.ReadByte();
                    _Trigger_HandleTriggerEvent(iFlag, byEventType);
                }
                else if(b == 35)
                {
                    // World state synch: active flags, string flags, active quests with objective
                    // states, completed quests, region keys, seasons and persistent values, each
                    // with its own count.
                    ushort ushFlagCount = msg.ReadUInt16();
                    for(int i = 0; i < ushFlagCount; i++)
                    {
                        xGameSessionData.henActiveFlags.Add((FlagCodex.FlagID)msg.ReadUInt16());
                    }
                    ushFlagCount = msg.ReadUInt16();
                    for(int i = 0; i < ushFlagCount; i++)
                    {
                        xGameSessionData.hsActiveStringFlags.Add(msg.ReadString());
                    }
                    ushFlagCount = msg.ReadUInt16();
                    for (int i = 0; i < ushFlagCount; i++)
                    {
                        // Objective states are read using the local quest definition's objective
                        // count and alterable-value counts, so the sender must use the same quest
                        // layout.
                        Quests.Quest q = Quests.QuestCodex.GetQuestInstance((Quests.QuestCodex.QuestID)msg.ReadUInt16());
                        q.byCurrentObjectiveGroup = msg.ReadByte();

                        int iCount = q.lxObjectives.Count;
                        for (int j = 0; j < iCount; j++)
                        {
                            q.lxObjectives[j].bFinished = msg.ReadBoolean();
                            int iTemp = q.lxObjectives[j].liAlterableValues.Count;
                            for(int jj = 0; jj < iTemp; jj++)
                                q.lxObjectives[j].liAlterableValues[jj] = msg.ReadUInt16();
                            // Own-items objectives re-check the local inventory right away, since
                            // the host cannot see the client's item counts.
                            if(q.lxObjectives[j].enObjectiveType == Quests.QuestObjective.ObjectiveTypes.OwnItems)
                            {
                                Quests.Objective_OwnItems osTemp = q.lxObjectives[j] as Quests.Objective_OwnItems;
                                xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_ItemCountChanged_Client(osTemp.enTypeToGet, q.enQuestID, (byte)j);
                            }
                        }

                        xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Add(q);
                    }
                    ushFlagCount = msg.ReadUInt16();
                    for(int i = 0; i < ushFlagCount; i++)
                    {
                        Quests.Quest q = Quests.QuestCodex.GetQuestInstance((Quests.QuestCodex.QuestID)msg.ReadUInt16());
                        q.SetToCompleted();
                        xLocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests.Add(q);
                    }
                    // The chisel recipe exists only while the Crystal Clear side quest is at
                    // objective group 4; otherwise it is removed.
                    Quests.Quest clearq = xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(Quests.QuestCodex.QuestID._SideQuest_CrystalClear);
                    if (clearq != null && clearq.byCurrentObjectiveGroup == 4)
                    {
                        Crafting.CraftSystem.AddRecipe(ItemCodex.ItemTypes._KeyItem_CrystalChisel, new KeyValuePair<ItemDescription, ushort>[]{
                            Crafting.CraftSystem.MakeKVP(ItemCodex.ItemTypes._Misc_CrystalCrumbs, 30), Crafting.CraftSystem.MakeKVP(ItemCodex.ItemTypes._Misc_MtBloom_LargeCrystal,3)});
                    }
                    else
                    {
                        Crafting.CraftSystem.RemoveRecipe(ItemCodex.ItemTypes._KeyItem_CrystalChisel);
                    }


                    // Each of these three maps is limited by its count byte to at most 255
                    // entries.
                    byte byKeyCount = msg.ReadByte();
                    for (int i = 0; i < byKeyCount; i++)
                    {
                        xLocalPlayer.xJournalInfo.denbyKeys[(Level.WorldRegion)msg.ReadInt32()] = msg.ReadByte();
                    }

                    byKeyCount = msg.ReadByte();
                    for (int i = 0; i < byKeyCount; i++)
                    {
                        xGameSessionData.dSeasons[(Level.ZoneEnum)msg.ReadInt32()] = (RenderMaster.PlayfieldRenderPass)msg.ReadByte();
                    }

                    byKeyCount = msg.ReadByte();
                    for (int i = 0; i < byKeyCount; i++)
                    {
                        xGameSessionData.dsfArbitraryPersistentValues[msg.ReadString()] = msg.ReadSingle();
                    }

                    // WorldSynched is set before the stored type-4 message is parsed again, so
                    // that parse passes the WorldSynched check near the top instead of being
                    // parked again.
                    xNetworkInfo.xClientHelper.WorldSynched = true;
                    if (xNetworkInfo.xClientHelper.msg4 != null)
                    {
                        this._Network_ParseServerMessage(xNetworkInfo.xClientHelper.msg4);
                    }
                    if (CAS.GameMode == StateMaster.GameModes.Story)
                    {
                        this._Progress_SynchProgressWithWorld(xLocalPlayer);
                    }
                    this._State_OnNewSession();
                }
                else if(b == 36)
                {
                    // A batch of NPC snapshots. The order is sent as Int32 and read as uint. Each
                    // skipped entry drains four shorts and a float, 12 bytes.
                    uint ishNPCUpdateOrder = (uint)msg.ReadInt32();
                    ushort ishHm = (ushort)msg.ReadInt16();
                    for (int i = 0; i < ishHm; i++)
                    {
                        ushort hm1 = (ushort)msg.ReadInt16();
                        if (!dixNPCList.ContainsKey(hm1))
                        {
                            msg.ReadInt16();
                            msg.ReadInt16();
                            msg.ReadInt16();
                            msg.ReadInt16();
                            msg.ReadSingle();
                            continue;
                        }
                        // Orders not newer than the NPC's own are skipped. During a cutscene, NPCs
                        // without bRunNetworkUpdatesInCutscenes are skipped as well.
                        if (dixNPCList[hm1].iLatestUpdate >= ishNPCUpdateOrder || (xCutsceneMaster.bInCutscene && !dixNPCList[hm1].bRunNetworkUpdatesInCutscenes))
                        {
                            msg.ReadInt16();
                            msg.ReadInt16();
                            msg.ReadInt16();
                            msg.ReadInt16();
                            msg.ReadSingle();
                            continue;
                        }
                        dixNPCList[hm1].iLatestUpdate = ishNPCUpdateOrder;
                        // Coordinates are sent as ushort offset by 5000, so 4990 becomes -10 and
                        // 5100 becomes 100. Only positions from -5000 to 60535 fit.
                        Vector2 gh =
                            new Vector2(msg.ReadUInt16() - 5000, msg.ReadUInt16() - 5000);
                        // The order is recorded even when position sync is off, so the NPC still
                        // skips older snapshots later on.
                        if(dixNPCList[hm1].bSyncNetworkPosition)
                            dixNPCList[hm1].xTransform.v2ServerPos = gh; 

                        ushort ushActive = msg.ReadUInt16();
                        // Without animation sync, the ticks and time warp are read and discarded.
                        if(dixNPCList[hm1].bSyncAnimationWithServer)
                        {
                            dixNPCList[hm1].xRenderComponent.SwitchAnimation(ushActive, Animation.CancelOptions.IgnoreIfPlaying);
                            dixNPCList[hm1].xRenderComponent.fPassedTicks = msg.ReadUInt16();
                            dixNPCList[hm1].xRenderComponent.fAnimationTimeWarp = msg.ReadSingle() * dixNPCList[hm1].xRenderComponent.fPersistentTimeWarp;
                        }
                        else
                        {
                            msg.ReadInt16();
                            msg.ReadSingle();
                        }
                    }
                }
                else if(b == 39)
                {
                    // Experience granted to the local player, with the category of the enemy it
                    // came from.
                    int iEXPGained = msg.ReadInt32();
                    EnemyDescription.Category enCat = (EnemyDescription.Category)msg.ReadByte();
                    this._Player_GrantEXPToPlayer(this.xLocalPlayer, iEXPGained, enCat);
                }
                else if (b == 40)
                {
                    // Level-up for a known player: shine and text effects follow the player's
                    // transform, then a white flash, an effect timer and a level-up effect loop
                    // are set.
                    long iViewID = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(iViewID))
                    {
                        return true;
                    }
                    PlayerView pv = dixPlayers[iViewID];
                    SortedAnimated shine = this._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_LevelupShine,
                                                                                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    shine.xRenderComponent.xTransform = pv.xEntity.xTransform;
                    shine = this._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_LevelupText,
                                                                                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    shine.xRenderComponent.xTransform = pv.xEntity.xTransform;
                    shine.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -22);
                    pv.xEntity.xRenderComponent.SetEffect(dsxEffects["FlashWhite"], 10);
                    pv.xEntity.xRenderComponent.iEffectTimer = 2 * 60;
                    pv.xEntity.iLevelUpEffectLoop = 1;

                    // In Arcade (RogueLike) mode only the increase in base max HP is added to
                    // current HP; other modes fully restore HP and EP. A rise from 100 to 110 in
                    // RogueLike adds 10 HP. Dead players get neither.
                    int iPreviousMaxHP = pv.xEntity.xBaseStats.iBaseMaxHP;
                    this._Player_ApplyLvUpBonus(pv);
                    if (!pv.xViewStats.bIsDead)
                    {
                        if(xStateMaster.enGameMode != StateMaster.GameModes.RogueLike)
                        {
                            pv.xEntity.xBaseStats.iHP = pv.xEntity.xBaseStats.iMaxHP;
                            pv.xEntity.xBaseStats.iEP = pv.xEntity.xBaseStats.iMaxEP;
                        }
                        else
                        {
                            int iGain = pv.xEntity.xBaseStats.iBaseMaxHP - iPreviousMaxHP;
                            pv.xEntity.xBaseStats.iHP += iGain;
                        }
                    }
                }
                else if(b == 43)
                {
                    // Interaction with a dynamic environment object by a player. Both must exist
                    // before the object is treated as interactable.
                    ushort iID = msg.ReadUInt16();
                    long iViewID = msg.ReadInt64();
                    if (!(xEntityMaster.dixDynamicEnvironment.ContainsKey(iID) && dixPlayers.ContainsKey(iViewID)))
                    {
                        return true;
                    }
                    InteractableDynamic dEnv = xEntityMaster.dixDynamicEnvironment[iID] as InteractableDynamic;
                    dEnv.InteractedWith(dixPlayers[iViewID]);
                }
                else if (b == 44)
                {
                    // Behaviour instruction for an enemy. An unknown id is logged with the current
                    // zone, or "<unknown>" when no level is loaded.
                    ushort iEnemyID = msg.ReadUInt16();
                    if (!dixEnemyList.ContainsKey(iEnemyID))
                    {
                        String sZo = "<unknown>";
                        if (xLevelMaster.xCurrentLevel != null)
                            sZo = xLevelMaster.xCurrentLevel.enZone.ToString();
                        this.Log("Server called enemy instruction on nonexisting enemy in zone: " + sZo + ", EnemyID: " + iEnemyID);
                        return true;
                    }
                    byte byCommand = msg.ReadByte();
                    byte byVarCount = msg.ReadByte();
                    // The count byte limits the arguments to 0–255 floats, handed to the enemy's
                    // behaviour with the command byte.
                    float[] vars = new float[byVarCount];
                    for (int i = 0; i < byVarCount; i++)
                    {
                        vars[i] = msg.ReadSingle();
                    }
                    dixEnemyList[iEnemyID].xBehaviour.InstructionsFromServer(byCommand, vars);
                }
                else if (b == 45)
                {
                    // Phasing for a player into the current level's phasing field at the given
                    // index. Both lookups index directly, so a bad value throws.
                    long iViewID = msg.ReadInt64();
                    byte byPhasingField = msg.ReadByte();
                    _Level_CommencePhasing(dixPlayers[iViewID], xLevelMaster.xCurrentLevel.lxPhasingFields[byPhasingField]);
                }
                else if (b == 46)
                {
                    // A puzzle solve event for the given flag.
                    this._Puzzles_EventOnSolve((FlagCodex.FlagID)msg.ReadUInt16());
                }
                else if (b == 47)
                {
                    // Status effect on a player. An active flag adds the effect with a duration of
                    // 60000000, which only an inactive message for the same effect undoes here.
                    long iViewID = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(iViewID))
                    {
                        return true;
                    }
                    PlayerEntity pe = dixPlayers[iViewID].xEntity;
                    BaseStats.StatusEffectSource enBuffType = (BaseStats.StatusEffectSource)msg.ReadUInt16();
                    bool bActive = msg.ReadBoolean();
                    if(bActive)
                    {
                        pe.xBaseStats.AddStatusEffect(enBuffType, 60000000);
                    }
                    else
                    {
                        // Turning an effect off also drops its client buff tracker entry. For
                        // Burning and Aciding the overlay colour and time warp are reset as well.
                        pe.xBaseStats.denxClientBuffTracker.Remove(enBuffType);
                        pe.xBaseStats.UnlistStatusEffect(enBuffType);
                        if(enBuffType == BaseStats.StatusEffectSource.Burning)
                        {
                            pe.xRenderComponent.cOverlayColor = Color.White * 0f;
                            pe.xRenderComponent.fAnimationTimeWarp = 1f;
                        }
                        if(enBuffType == BaseStats.StatusEffectSource.Aciding)
                        {
                            pe.xRenderComponent.cOverlayColor = Color.White * 0f;
                            pe.xRenderComponent.fAnimationTimeWarp = 1f;
                        }
                    }
                }
                else if(b == 48)
                {
                    // Status effect on an enemy, using the same on and off rule as players but
                    // without a buff tracker.
                    ushort iEnemyID = msg.ReadUInt16();
                    if (!dixEnemyList.ContainsKey(iEnemyID))
                    {
                        return true;
                    }
                    Enemy eAffected = dixEnemyList[iEnemyID];
                    BaseStats.StatusEffectSource enBuffType = (BaseStats.StatusEffectSource)msg.ReadUInt16();
                    bool bActive = msg.ReadBoolean();
                    if(bActive)
                    { 
                        eAffected.xBaseStats.AddStatusEffect(enBuffType, 60000000);
                    }
                    else
                    {
                        eAffected.xBaseStats.UnlistStatusEffect(enBuffType);
                    }
                }
                else if(b == 49)
                {
                    // A forced animation on the local player, with shield and push state cleared
                    // first. Animation 72 is applied only when the current animation is within
                    // 70–72; otherwise it returns without switching.
                    UInt16 hm = msg.ReadUInt16();
                    xLocalPlayer.xEntity.bShieldUp = false;
                    xLocalPlayer.xEntity.bIsPushing = false;
                    if(hm == 72 && !Utility.IsWithinRange(xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation, 70, 72))
                    {
                        return true;
                    }
                    xLocalPlayer.xEntity.xRenderComponent.SwitchAnimation(hm, Animation.CancelOptions.RestartIfPlaying);
                }
                else if(b == 50)
                {
                    // Instruction to a dynamic environment object: a count byte, then up to 255
                    // floats handed to OnNetworkInstruction.
                    UInt16 hm = msg.ReadUInt16();
                    if (!xEntityMaster.dixDynamicEnvironment.ContainsKey(hm))
                    {
                        return true;
                    }
                    byte byCount = msg.ReadByte();
                    float[] afInstructions = new float[byCount];
                    for (int i = 0; i < byCount; i++)
                    {
                        afInstructions[i] = msg.ReadSingle();
                    }
                    xEntityMaster.dixDynamicEnvironment[hm].OnNetworkInstruction(afInstructions);
                }
                else if(b == 51)
                {
                    long lnr = msg.ReadInt64();
                    // Healing of a player by a ushort amount. The player is looked up directly, so
                    // an unknown id throws.
                    PlayerView pv = dixPlayers[lnr];
                    ushort ushA = msg.ReadUInt16();
                    _Player_Heal(pv, ushA);
                }
                else if(b == 53)
                {
                    // Starts the cutscene with the given id from the cutscene library.
                    int iCutsceneID = msg.ReadInt32();
                    CutsceneLibrary.CutsceneID enCutscene = (CutsceneLibrary.CutsceneID)iCutsceneID;
                    xCutsceneMaster.LoadCutscene(CutsceneLibrary.GetCutscene(enCutscene));
                }
                else if(b == 54)
                {
                    // Hit effect from a player on an enemy. Both must exist. The position is built
                    // from two ushorts, so it can only carry whole, non-negative coordinates.
                    long iChangeID = msg.ReadInt64();
                    ushort ushIE = msg.ReadUInt16();
                    if (!dixEnemyList.ContainsKey(ushIE))
                    {
                        return true;
                    }
                    if (!dixPlayers.ContainsKey(iChangeID))
                    {
                        return true;
                    }
                    HitEffectMap.HitEffectEvent enTrigger = (HitEffectMap.HitEffectEvent)msg.ReadByte();
                    HitEffectMap.Modifier enModifier = (HitEffectMap.Modifier)msg.ReadByte();
                    Vector2 v2Pos = new Vector2(msg.ReadUInt16(), msg.ReadUInt16());
                    dixPlayers[iChangeID].xEntity.CreateHitEffect(enTrigger, enModifier, v2Pos, dixEnemyList[ushIE]);
                }
                else if (b == 55)
                {
                    // Player death. If the local player is light shifting, they are first placed
                    // on their light plate, or on the server position without one, and leave the
                    // shift before the kill.
                    long iChangeID = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(iChangeID))
                    {
                        return true;
                    }
                    if (xLocalPlayer.xEntity.bInTeleportMode)
                    {
                        if(xLocalPlayer.xEntity.xLightPlate != null)
                            xLocalPlayer.xEntity.xTransform.v2Pos = xLocalPlayer.xEntity.xLightPlate.xTransform.v2Pos;
                        else
                            xLocalPlayer.xEntity.xTransform.v2Pos = xLocalPlayer.xEntity.xTransform.v2ServerPos;
                        xLocalPlayer.xEntity.ExitLightShift(true);
                    }
                    this._Player_KillPlayer(dixPlayers[iChangeID]);
                }
                else if (b == 56)
                {
                    // Revive. When the reviver id is unknown the revived player counts as their
                    // own reviver, and the animation and cast bar below are skipped.
                    long iChangeID = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(iChangeID))
                    {
                        return true;
                    }
                    PlayerView revived = dixPlayers[iChangeID];
                    long iReviverID = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(iReviverID))
                    {
                        iReviverID = iChangeID;
                    }
                    PlayerView reviver = dixPlayers[iReviverID];
                    this._Player_CombatRevivePlayer(revived);
                    revived.xEntity.xResurrectAid.iCounter = 0;
                    revived.xEntity.xResurrectAid.xCurrentResurrector = null;
                    reviver.xEntity.xCurrentSpellActivation = null;
                    if (reviver != revived)
                    {
                        // The revive animation is 508 plus the reviver's direction byte, started
                        // at tick 12.
                        reviver.xEntity.xRenderComponent.SwitchAnimation((ushort)(508 + reviver.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                        reviver.xEntity.xRenderComponent.fPassedTicks = 12f;

                        // Cast bar flash effect on the reviver's transform, drawn 37 pixels above
                        // and 1 to the right.
                        Effect_CrossFadeFlash ef = new Effect_CrossFadeFlash(Program.GetTheGame().Content.Load<Texture2D>("GUI/HUD/castbar_filled"),
                            Program.GetTheGame().Content.Load<Texture2D>("GUI/HUD/castbar_flash"), Vector2.Zero, 15, 20, 35);
                        ef.rcFirstTexture.xTransform = reviver.xEntity.xTransform;
                        ef.rcSecondTexture.xTransform = reviver.xEntity.xTransform;
                        ef.rcFirstTexture.v2OffsetRenderPos = new Vector2(1, -37);
                        ef.rcSecondTexture.v2OffsetRenderPos = new Vector2(1, -37);
                        this._EffectMaster_AddEffect(ef);
                    }
                }
                else if (b == 57)
                {
                    // Game over control. 0 starts game over, 1 picks the respawn, 2 records a
                    // press, 4 sets a selection and 5 removes a press; any other byte does
                    // nothing.
                    byte bType = msg.ReadByte();
                    if(bType == 0)
                    {
                        this._State_GameOver();
                    }
                    else if(bType == 2)
                    {
                        long l = msg.ReadInt64();

                        this.xStateMaster.xGameOverControl.liPlayersHasPressed.Add(l);
                        // dixPlayerSelections is indexed directly, so it must already hold an
                        // entry for this player.
                        this.xStateMaster.xGameOverControl.dixPlayerSelections[l].iTimeSinceSelect = 1;
                    }
                    else if(bType == 1)
                    {
                        this._GameOver_RespawnDecided((Level.ZoneEnum)msg.ReadInt32(), msg.ReadByte(), msg.ReadByte());
                    }
                    else if(bType == 4)
                    {
                        long l = msg.ReadInt64();
                        byte by = msg.ReadByte();

                        this.xStateMaster.xGameOverControl.dixPlayerSelections[l].bySelection = by;
                    }
                    else if(bType == 5)
                    {
                        long l = msg.ReadInt64();

                        this.xStateMaster.xGameOverControl.liPlayersHasPressed.Remove(l);
                    }
                }
                else if(b == 58)
                {
                    // Lobby messages: 0 chat, 1 item share setting, 2 mentorship setting, 3 start
                    // of play, 4 drop-in setting.
                    byte iType = msg.ReadByte();
                    if(iType == 0)
                    {
                        String sMsg = msg.ReadString();
                        long l = msg.ReadInt64();
                        if (!dixPlayers.ContainsKey(l))
                        {
                            return true;
                        }
                        // Lobby chat is shown only while still in the main menu. The sender must
                        // be a known player, or the message is dropped.
                        if (this.xStateMaster.enGameState == StateMaster.GameStates.MainMenu)
                        {
                            this._Menu_Lobby_AddChatMessage(sMsg, dixPlayers[l]);
                        }
                    }
                    else if(iType == 1)
                    {
                        xGlobalData.xMainMenuData.iItemShareSelection = msg.ReadByte();
                    }
                    else if(iType == 2)
                    {
                        xGlobalData.xMainMenuData.iMentorshipSelection = msg.ReadByte();
                    }
                    else if(iType == 3)
                    {
                        // The host is starting play. Zone and a byte set up an automatic switch,
                        // the fade is marked done, the message is kept as the persistent synch
                        // message, and lobby input is locked.
                        Level.ZoneEnum enZone = (Level.ZoneEnum)msg.ReadInt32();
                        _Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(enZone), msg.ReadByte());
                        xRenderMaster.xCurrentScreenFade.iFadeCompleted = 60;
                        xCutsceneMaster.OnRelease();
                        xLevelMaster.xZoningHelper.xPersistantSyncMessage = msg;
                        xGlobalData.xMainMenuData.bLockInput = true;
                        xTextInputMaster.lxActiveInputs["LobbyChat"].bIsActive = false;
                        xGlobalData.xMainMenuData.iMultiplayerLobbySelection = 10;
                        xSoundSystem.StopSong(true);
                        xCamera.Update();
                    }
                    else if(iType == 4)
                    {
                        xGlobalData.xMainMenuData.iDropInSelection = msg.ReadByte();
                        // Drop-in 0 clears the Steam rich presence. Drop-in 1 publishes the mode,
                        // the version and a connect string with the local Steam ID. Other values
                        // leave presence as it is.
                        if (xGlobalData.xMainMenuData.iDropInSelection == 0)
                        {
                            Steamworks.SteamFriends.SetRichPresence("status", "");
                            Steamworks.SteamFriends.SetRichPresence("connect", "");
                        }
                        else if (xGlobalData.xMainMenuData.iDropInSelection == 1)
                        {
                            string modeString = "Story Mode";
                            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                                modeString = "Arcade Mode";
                            Steamworks.SteamFriends.SetRichPresence("status", "Playing multiplayer in " + modeString + " (" +
                                sVersion + ")");
                            Steamworks.SteamFriends.SetRichPresence("connect", "-steamconnect " + SteamworksMan.xSteamData.xSteamID.m_SteamID);
                        }
                    }
                }
                else if (b == 59)
                {
                    // Equips a spell into a slot for a player, indexing dixPlayers directly.
                    UInt16 iType = msg.ReadUInt16();
                    byte iSlot = msg.ReadByte();
                    long iViewID = msg.ReadInt64();
                    this._Spell_Equipped((SpellCodex.SpellTypes)iType, (Equipment.EquipSlot)iSlot, dixPlayers[iViewID]);
                }
                else if (b == 60)
                {
                    // Instruction to a bagman by byte id: a command byte and up to 255 float
                    // arguments.
                    byte byID = msg.ReadByte();
                    if (!xEntityMaster.dbyxBagmen.ContainsKey(byID))
                    {
                        return true;
                    }
                    byte byCommand = msg.ReadByte();
                    byte byVarCount = msg.ReadByte();
                    float[] vars = new float[byVarCount];
                    for(int i = 0; i < byVarCount; i++)
                    {
                        vars[i] = msg.ReadSingle();
                    }
                    xEntityMaster.dbyxBagmen[byID].OnInstruction(byCommand, vars);
                }
                else if (b == 61)
                {
                    // Zoning progress. A load value of 100 or more marks the player initialised to
                    // the server before it is reported. Subtype 1 finishes the zoning.
                    byte byType = msg.ReadByte();
                    if(byType == 0)
                    {
                        long l = msg.ReadInt64();
                        if (!dixPlayers.ContainsKey(l))
                        {
                            return true;
                        }
                        byte bylc = msg.ReadByte();
                        if (bylc >= 100)
                        {
                            dixPlayers[l].bInitializedToServer = true;
                        }
                        xLevelMaster.xZoningHelper.ReportLoadInPlayer(l, bylc);
                    }
                    else if (byType == 1)
                    {
                        _Level_FinalizeZoning();
                    }
                }
                else if(b == 62)
                {
                    // Instruction to an active spell instance: a command byte and up to 255 float
                    // arguments.
                    ushort iSpellID = msg.ReadUInt16();
                    if (!xEntityMaster.dixActiveSpellInstances.ContainsKey(iSpellID))
                    {
                        return true;
                    }
                    byte byCommand = msg.ReadByte();
                    byte byVarCount = msg.ReadByte();
                    float[] vars = new float[byVarCount];
                    for (int i = 0; i < byVarCount; i++)
                    {
                        vars[i] = msg.ReadSingle();
                    }
                    xEntityMaster.dixActiveSpellInstances[iSpellID].InstructionsFromServer(byCommand, vars);
                }
                else if(b == 63)
                {
                    byte byMessageMode = msg.ReadByte();
                    if (byMessageMode == 0)
                    {
                        TreasureMapEntry.TreasureMapID enMap = (TreasureMapEntry.TreasureMapID)msg.ReadUInt16();
                        int iMapLevel = msg.ReadInt32();
                        int iHot = msg.ReadInt32();
                        Vector2 v2DropShadowZero = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                    }
                    else if(byMessageMode == 1)
                    {
                        // For mode 1 the map id is sent as Int32 and cut to ushort, then its
                        // visuals are shown on the player.
                        TreasureMapEntry.TreasureMapID enMap = (TreasureMapEntry.TreasureMapID)(ushort)msg.ReadInt32();
                        long lnr = msg.ReadInt64();
                        if (!dixPlayers.ContainsKey(lnr))
                        {
                            return true;
                        }
                        PlayerView pv = dixPlayers[lnr];

                        _TreasureMap_VisualStuff(pv, TreasureMapEntry.GetTreasureMapEntry(enMap));
                    }


                }
                else if(b == 64)
                {
                    // Spell charge start, with all fields read by _Spells_EnterSpellCharge_Client.
                    _Spells_EnterSpellCharge_Client(msg);
                }
                else if(b == 65)
                {
                    // Instruction to a player's spell charge. It is dropped when no charge is
                    // active.
                    long lnr = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(lnr))
                    {
                        return true;
                    }
                    PlayerView pv = dixPlayers[lnr];
                    if(pv.xEntity.xCurrentSpellCharge == null)
                    {
                        return true;
                    }
                    byte byCommand = msg.ReadByte();
                    byte byVarCount = msg.ReadByte();
                    float[] vars = new float[byVarCount];
                    for (int i = 0; i < byVarCount; i++)
                    {
                        vars[i] = msg.ReadSingle();
                    }
                    pv.xEntity.xCurrentSpellCharge.InstructionsFromServer(byCommand, vars);
                }
                else if(b == 66)
                {
                    // Stat change on a player. The fields are read before the player check; the
                    // method returns on an unknown id, so the order does not matter.
                    long lnr = msg.ReadInt64();
                    EquipmentInfo.StatEnum enStat = (EquipmentInfo.StatEnum)msg.ReadByte();
                    float fChange = msg.ReadSingle();
                    if (!dixPlayers.ContainsKey(lnr))
                    {
                        return true;
                    }
                    dixPlayers[lnr].xEntity.xBaseStats.CalculateEffectChange(enStat, fChange, true);
                }
                else if(b == 67)
                {
                    // The same stat change applied to an enemy.
                    ushort iENr = msg.ReadUInt16();
                    EquipmentInfo.StatEnum enStat = (EquipmentInfo.StatEnum)msg.ReadByte();
                    float fChange = msg.ReadSingle();
                    if (!dixEnemyList.ContainsKey(iENr))
                    {
                        return true;
                    }
                    dixEnemyList[iENr].xBaseStats.CalculateEffectChange(enStat, fChange, true);
                }
                else if(b == 68)
                {
                    // Move speed change on a player. Byte 0 adds to the flat bonus, 1 to the
                    // multiplier, and any other value, such as 7, to the debuff.
                    long lnr = msg.ReadInt64();
                    byte byWhichMod = msg.ReadByte();
                    float fChange = msg.ReadSingle();
                    if (!dixPlayers.ContainsKey(lnr))
                    {
                        return true;
                    }
                    if(byWhichMod == 0)
                    {
                        dixPlayers[lnr].xEntity.xBaseStats.fCurrentMoveSpeedFlatAdd += fChange;
                    }
                    else if(byWhichMod == 1)
                    {
                        dixPlayers[lnr].xEntity.xBaseStats.fCurrentMoveSpeedMod += fChange;
                    }
                    else
                    {
                        dixPlayers[lnr].xEntity.xBaseStats.fCurrentMoveSpeedDebuff += fChange;
                    }

                }
                else if(b == 69)
                {
                    // The same three move speed targets applied to an enemy.
                    ushort iENr = msg.ReadUInt16();
                    byte byWhichMod = msg.ReadByte();
                    float fChange = msg.ReadSingle();
                    if (!dixEnemyList.ContainsKey(iENr))
                    {
                        return true;
                    }
                    if (byWhichMod == 0)
                    {
                        dixEnemyList[iENr].xBaseStats.fCurrentMoveSpeedFlatAdd += fChange;
                    }
                    else if (byWhichMod == 1)
                    {
                        dixEnemyList[iENr].xBaseStats.fCurrentMoveSpeedMod += fChange;
                    }
                    else
                    {
                        dixEnemyList[iENr].xBaseStats.fCurrentMoveSpeedDebuff += fChange;
                    }
                }
                else if(b == 70)
                {
                    // EP change on a player, passed to RemoveEP with its sign flipped, so a change
                    // of +5 becomes RemoveEP(-5).
                    long lnr = msg.ReadInt64();
                    short iChange = msg.ReadInt16();
                    if (dixPlayers.ContainsKey(lnr))
                    {
                        dixPlayers[lnr].xEntity.xBaseStats.RemoveEP(-iChange);
                    }
                }
                else if (b == 71)
                {
                    // Behaviour instruction for an NPC. An unknown id is logged with the zone, and
                    // the message is dropped.
                    ushort iNetworkedNPCID = msg.ReadUInt16();
                    if (!dixNPCList.ContainsKey(iNetworkedNPCID))
                    {
                        String sZo = "<unknown>";
                        if (xLevelMaster.xCurrentLevel != null)
                            sZo = xLevelMaster.xCurrentLevel.enZone.ToString();
                        this.Log("Cliend sent NPC request on nonexisting BOC in zone: " + sZo + ", NPCID: " + iNetworkedNPCID);
                        return true;
                    }
                    byte byCommand = msg.ReadByte();
                    byte byVarCount = msg.ReadByte();
                    float[] vars = new float[byVarCount];
                    for (int i = 0; i < byVarCount; i++)
                    {
                        vars[i] = msg.ReadSingle();
                    }
                    dixNPCList[iNetworkedNPCID].xBehaviour.InstructionsFromServer(byCommand, vars);
                }
                else if (b == 73)
                {
                    // Max EP and the spell block EP move in opposite directions by the same
                    // amount. At -10, max falls 10, the block rises 10 and current EP falls 10; at
                    // +10 current EP is unchanged.
                    long lPlayerID = msg.ReadInt64();
                    short iEPChange = msg.ReadInt16();
                    if (dixPlayers.ContainsKey(lPlayerID))
                    {
                        dixPlayers[lPlayerID].xEntity.xBaseStats.iMaxEP += iEPChange;
                        dixPlayers[lPlayerID].xEntity.xBaseStats.iClientSpellBlockEP -= iEPChange;
                        if (iEPChange < 0)
                        {
                            dixPlayers[lPlayerID].xEntity.xBaseStats.iEP += iEPChange;
                        }
                    }
                }
                else if (b == 74)
                {
                    long lPlayerID = msg.ReadInt64();
                    // Animation for a player, started only if it is not already playing.
                    UInt16 ushAnimation = msg.ReadUInt16();
                    if (dixPlayers.ContainsKey(lPlayerID))
                    {
                        dixPlayers[lPlayerID].xEntity.xRenderComponent.SwitchAnimation(ushAnimation, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
                else if (b == 75)
                {
                    // A sound cue by enum. An X below -10000 means a positional sound is not
                    // wanted, so it plays as an interface cue.
                    SoundSystem.SendableSound enType = (SoundSystem.SendableSound)msg.ReadUInt16();
                    Vector2 v2Pos = new Vector2(msg.ReadInt16(), msg.ReadInt16());
                    if (v2Pos.X < -10000)
                    {
                        xSoundSystem.PlayInterfaceCue(xSoundSystem.SendableSoundToString(enType));
                    }
                    else
                    {
                        xSoundSystem.PlayCue(xSoundSystem.SendableSoundToString(enType), v2Pos);
                    }

                }
                else if (b == 76)
                {
                    // Locked state on or off for a player. The flag is read only when the player
                    // is known.
                    long lPlayerID = msg.ReadInt64();
                    if (dixPlayers.ContainsKey(lPlayerID))
                    {
                        bool bLocked = msg.ReadBoolean();
                        if (bLocked)
                        {
                            dixPlayers[lPlayerID].xEntity.EnterLockedState();
                        }
                        else
                        {
                            dixPlayers[lPlayerID].xEntity.ExitLockedState();
                        }
                    }
                }
                else if(b == 78)
                {
                    // Small moves for loot items. Each byte is centred on 120 and divided by 30,
                    // so 150 moves +1.0 and 90 moves -1.0. The range runs from -4 (byte 0) to 4.5
                    // (byte 255).
                    ushort hmRange = msg.ReadUInt16();
                    for (int i = 0; i < hmRange; i++)
                    {
                        ushort itemID = msg.ReadUInt16();
                        if (!dixItemList.ContainsKey(itemID))
                        {
                            msg.ReadByte();
                            msg.ReadByte();
                            continue;
                        }
                        ushort itemHMID = msg.ReadByte();
                        ushort itemHMID2 = msg.ReadByte();
                        float itemHM = (float)(itemHMID - 120) / 30;
                        float itemHM2 = (float)(itemHMID2 - 120) / 30;

                        dixItemList[itemID].xTransform.v2Pos += new Vector2(itemHM, itemHM2);
                    }
                }
                else if(b == 79)
                {
                    // A card for a player. In Arcade (RogueLike) mode only the type is sent and
                    // the bonus applies at once; otherwise a position comes first and a card
                    // watcher is spawned there.
                    long lnr = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(lnr))
                    {
                        return true;
                    }
                    PlayerView pv = dixPlayers[lnr];
                    if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    {
                        EnemyCodex.EnemyTypes enType = (EnemyCodex.EnemyTypes)msg.ReadInt32();
                        this._Cards_AddCardBonusToPlayer(pv, enType);
                    }
                    else
                    {
                        Vector2 v2Pos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        EnemyCodex.EnemyTypes enType = (EnemyCodex.EnemyTypes)msg.ReadInt32();
                        this._EntityMaster_AddWatcher(new CardWatcher(pv.xEntity, v2Pos, enType), true);
                    }
                }
                else if(b == 80)
                {
                    // Quest changes for the local player. Reason 0 updates an objective, 1 adds a
                    // quest, 2 clears the active quest and 3 skips one.
                    Quests.QuestCodex.QuestID enQuestID = (Quests.QuestCodex.QuestID)msg.ReadUInt16();
                    byte byReason = msg.ReadByte();
                    if(byReason == 0)
                    {
                        byte byCurrentObj = msg.ReadByte();
                        byte byObjType = msg.ReadByte();
                        byte byVarCount = msg.ReadByte();
                        float[] vars = new float[byVarCount];
                        // Objective data are read in full before the quest is looked up, so
                        // reading stays correct even when the quest is not active.
                        for (int i = 0; i < vars.Length; i++)
                        {
                            vars[i] = msg.ReadSingle();
                        }
                        Quests.Quest q = xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(enQuestID);
                        if(q != null)
                        {
                            q.ServerRequestObjectiveUpdate(byCurrentObj, byObjType, vars);
                            this.xLocalPlayer.xJournalInfo.xQuestLog.CheckForCompleteSet(q);
                        }
                        this._NPC_CheckForQuests();
                    }
                    else if(byReason == 1)
                    {
                        Quests.Quest newQ = Quests.QuestCodex.GetQuestInstance(enQuestID);
                        if(xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                        {
                            // In RogueLike mode the new quest is used only while world data points
                            // at the server roguelike data. It then replaces any active quest.
                            if (this.xGlobalData.WorldRelevantData == this.xGlobalData.xServerRoguelikeData)
                            {
                                this.xGlobalData.WorldRelevantData.enActiveQuest = enQuestID;
                                if (this.xLocalPlayer != null)
                                {
                                    this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Clear();
                                    // The quest popup opens only after the local player is
                                    // initialised to the server and not already in dialogue,
                                    // through an empty world dialogue.
                                    if (this.xLocalPlayer.bInitializedToServer)
                                    {
                                        this._NPC_CheckForQuests();
                                        if (!this.xDialogueSystem.bInDialogue)
                                        {
                                            this._Dialogue_EnterWorldDialogue("", false, "");
                                            xDialogueSystem.SetPopUpDialogue(new QuestAcceptRenderComponent(newQ, Content));
                                        }
                                    }
                                    this.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest(newQ);
                                }
                            }
                        }
                        else
                        {
                            this.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest(newQ);
                            xDialogueSystem.SetPopUpDialogue(new QuestAcceptRenderComponent(newQ, Content));
                        }
                    }
                    else if(byReason == 2)
                    {
                        this.xGlobalData.WorldRelevantData.enActiveQuest = Quests.QuestCodex.QuestID.None;
                        this.xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Clear();
                        this.xDialogueSystem.ProgressDialogue();
                        this.xHUD.xTrackedQuest = null;
                        this._NPC_CheckForQuests();
                    }
                    else if(byReason == 3)
                    {
                        this._RogueLike_SkipQuest(enQuestID);
                        // After a skip the client sends type 80 back with ushort 0 and byte 3.
                        OutMessage om = this._Network_CreateMessage();
                        om.Write((byte)80);
                        om.Write((ushort)0);
                        om.Write((byte)3);
                        this._Network_SendMessage(om);
                    }
                }
                else if(b == 81)
                {
                    // Removes an amount of an item type from the local player.
                    ItemCodex.ItemTypes enType = (ItemCodex.ItemTypes)msg.ReadInt32();
                    ushort ushAmount = msg.ReadUInt16();
                    this._Item_Remove(enType, this.xLocalPlayer, ushAmount);
                }
                else if(b == 82)
                {
                    byte byMode = msg.ReadByte();
                    if(byMode == 0)
                    {
                        // Mode 0 sets a player's hairdo.
                        ItemCodex.ItemTypes enHairdo = (ItemCodex.ItemTypes)msg.ReadInt32();
                        long lViewID = msg.ReadInt64();
                        if (!dixPlayers.ContainsKey(lViewID))
                        {
                            return true;
                        }
                        PlayerView pv = dixPlayers[lViewID];
                        pv.xEquipment.xHairdo = HairdoCodex.GetHairdoInfo(enHairdo);
                    }
                    else if(byMode == 1)
                    {
                        // Mode 1 reads five palette bytes and then the player id, builds a new
                        // clothing set and refreshes the colour shader.
                        byte skinCol = msg.ReadByte();
                        byte ponchoCol = msg.ReadByte();
                        byte bufferPoncho = msg.ReadByte();
                        byte belt = msg.ReadByte();
                        byte salpita = msg.ReadByte();
                        long l = msg.ReadInt64();
                        if (!dixPlayers.ContainsKey(l))
                        {
                            return true;
                        }
                        PlayerView pv = dixPlayers[l];
                        pv.xEquipment.xClothingSet = new PlayerPalette.ClothingSet((PlayerPalette.PonchoColors)skinCol, (PlayerPalette.SkinColors)ponchoCol,
                            (PlayerPalette.PonchoColors)bufferPoncho,  (PlayerPalette.PonchoColors)belt,  (PlayerPalette.PonchoColors)salpita);
                        pv.xEntity.xRenderComponent.RefreshColorShader(pv.xEquipment.xClothingSet);
                    }
                }
                else if (b == 83)
                {
                    // A smooth push on an NPC. Its current animation's own movement is turned off,
                    // like the enemy push.
                    ushort iNetworkedNPCID = (ushort)msg.ReadInt16();
                    if (dixNPCList.ContainsKey(iNetworkedNPCID))
                    {
                        NPC npcAffected = dixNPCList[iNetworkedNPCID];
                        Vector2 v2WP = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        npcAffected.xTransform.v2SmoothPush = v2WP;
                        npcAffected.xRenderComponent.GetCurrentAnimation().bDisableAnimationMovement = true;
                    }
                }
                else if (b == 84)
                {
                    // Damage to an NPC, with no attack object.
                    ushort iNetworkedNPCID = (ushort)msg.ReadInt16();
                    if (!dixNPCList.ContainsKey(iNetworkedNPCID))
                    {
                        return true;
                    }
                    int iDamage = msg.ReadInt32();
                    this._NPC_TakeDamage(dixNPCList[iNetworkedNPCID], iDamage, msg.ReadByte(), null);
                }
                else if(b == 85)
                {
                    // Buff timer for a player by number. An existing entry is kept unless the new
                    // duration is longer: tracked 100 stays against 60 and is replaced by 150.
                    byte byPlayerNumber = msg.ReadByte();
                    PlayerView reciever = this._Player_GetPlayerViewByNumber(byPlayerNumber, true);
                    if (reciever != null)
                    {
                        BaseStats.StatusEffectSource enBuff = (BaseStats.StatusEffectSource)msg.ReadUInt16();
                        UInt16 ushDuration = msg.ReadUInt16();
                        if (!reciever.xEntity.xBaseStats.denxClientBuffTracker.ContainsKey(enBuff) || reciever.xEntity.xBaseStats.denxClientBuffTracker[enBuff].i < ushDuration)
                        {
                            reciever.xEntity.xBaseStats.denxClientBuffTracker[enBuff] = new HudRenderComponent.Cint(ushDuration);
                        }
                    }
                }
                else if(b == 86)
                {
                    // Routes the rest of the stream to an object's own OnAdvancedNetworkMessage: 0
                    // dynamic environment, 1 catch mode, 2 enemy behaviour, 3 bagman, 4 NPC
                    // behaviour.
                    byte byType = msg.ReadByte();
                    if(byType == 0)
                    {
                        ushort iNetworkedDynamicID = msg.ReadUInt16();
                        if (xEntityMaster.dixDynamicEnvironment.ContainsKey(iNetworkedDynamicID))
                        {
                            DynamicEnvironment d = (xEntityMaster.dixDynamicEnvironment[iNetworkedDynamicID]);
                            d.OnAdvancedNetworkMessage(msg);
                        }
                    }
                    else if(byType == 1)
                    {
                        long lnr = msg.ReadInt64();
                        if (!dixPlayers.ContainsKey(lnr))
                        {
                            return true;
                        }
                        dixPlayers[lnr].xEntity.xCatchMode.OnAdvancedNetworkMessage(msg);
                    }
                    else if (byType == 2)
                    {
                        ushort iNetworkedEnemyID = msg.ReadUInt16();
                        if (!dixEnemyList.ContainsKey(iNetworkedEnemyID))
                        {
                            return true;
                        }
                        dixEnemyList[iNetworkedEnemyID].xBehaviour.OnAdvancedNetworkMessage(msg);
                    }
                    else if (byType == 3)
                    {
                        byte byNetworkedBagmanID = msg.ReadByte();
                        if (!xEntityMaster.dbyxBagmen.ContainsKey(byNetworkedBagmanID))
                        {
                            return true;
                        }
                        xEntityMaster.dbyxBagmen[byNetworkedBagmanID].OnAdvancedNetworkMessage(msg);
                    }
                    else if (byType == 4)
                    {
                        ushort iNetworkedNPCID = msg.ReadUInt16();
                        if (!dixNPCList.ContainsKey(iNetworkedNPCID))
                        {
                            return true;
                        }
                        dixNPCList[iNetworkedNPCID].xBehaviour.OnAdvancedNetworkMessage(msg);
                    }
                }
                else if(b == 87)
                {
                    // An item-get watcher for another player. The local player's own case is
                    // skipped.
                    long lOwner = msg.ReadInt64();
                    if(!dixPlayers.ContainsKey(lOwner) || dixPlayers[lOwner] == xLocalPlayer)
                    {
                        return true;
                    }
                    byte byAmount = msg.ReadByte();
                    ItemCodex.ItemTypes enType = (ItemCodex.ItemTypes)msg.ReadInt32();
                    ushort hmStorage = msg.ReadUInt16();

                    this._Item_CreateItemGetWatcher(dixPlayers[lOwner], enType, hmStorage, byAmount);
                }
                else if(b == 88)
                {
                    long lPlayerNr = msg.ReadInt64();
                    // Ping reported for a player, stored on the view.
                    UInt16 ushPing = msg.ReadUInt16();
                    if (!dixPlayers.ContainsKey(lPlayerNr))
                    {
                        return true;
                    }
                    dixPlayers[lPlayerNr].iReportedPing = ushPing;
                }
                else if(b == 89)
                {
                    // Stun state for an enemy, mapped onto entering or leaving its locked state.
                    ushort iNetworkedEnemyID = msg.ReadUInt16();
                    if (!dixEnemyList.ContainsKey(iNetworkedEnemyID))
                    {
                        return true;
                    }
                    bool bStunState = msg.ReadBoolean();
                    if (bStunState)
                    {
                        dixEnemyList[iNetworkedEnemyID].EnterLockedState();
                    }
                    else
                    {
                        dixEnemyList[iNetworkedEnemyID].ExitLockedState();
                    }
                }
                else if(b==90)
                {
                    // Turns an enemy into a player's pet. The player and the enemy must both
                    // exist.
                    long lnr = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(lnr))
                    {
                        return true;
                    }
                    ushort ushEnr = msg.ReadUInt16();
                    if (!dixEnemyList.ContainsKey(ushEnr))
                    {
                        return true;
                    }
                    bool bx = msg.ReadBoolean();
                    _Enemy_TurnEnemyIntoPet(dixPlayers[lnr], dixEnemyList[ushEnr], bx);
                }
                else if(b == 91)
                {
                    // Pet messages, all read by _Pet_ParsePetMessage.
                    _Pet_ParsePetMessage(msg);
                }
                else if(b == 92)
                {
                    // Phase shift events for another player. The local player is skipped because
                    // it drives its own shift.
                    byte byType = msg.ReadByte();
                    long iLnr = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(iLnr) || dixPlayers[iLnr] == xLocalPlayer)
                    {
                        return true;
                    }
                    if (byType == 0)
                    {
                        UInt16 ushPlate = msg.ReadUInt16();
                        if (xEntityMaster.dixDynamicEnvironment.ContainsKey(ushPlate))
                        {
                            PlayerView shifter = dixPlayers[iLnr];
                            PhaseShiftPlate p = xEntityMaster.dixDynamicEnvironment[ushPlate] as PhaseShiftPlate;
                            shifter.xEntity.EnterLightShift(p);
                        }
                    }
                    else if(byType == 1)
                    {
                        // A direction change is applied only while the player is in teleport mode;
                        // otherwise the rest is left unread.
                        if (dixPlayers[iLnr].xEntity.bInTeleportMode)
                        {
                            Vector2 v2To = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                            dixPlayers[iLnr].xEntity.xTransform.SetBoth(v2To);
                            byte skinCol = msg.ReadByte();
                            // The byte named skinCol is passed on to ChangeLightShiftDir together
                            // with the speed vector.
                            Vector2 pxPerSecond = msg.ReadVector2();
                            dixPlayers[iLnr].xEntity.ChangeLightShiftDir(skinCol, pxPerSecond);
                        }
                    }
                    else if(byType == 2)
                    {
                        // Subtypes 2 and 3 set both position fields before crashing or leaving the
                        // shift, so the effect happens at the host's position.
                        Vector2 v2To = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        dixPlayers[iLnr].xEntity.xTransform.SetBoth(v2To);
                        dixPlayers[iLnr].xEntity.PhaseShiftCrash();
                    }
                    else if(byType == 3)
                    {
                        Vector2 v2To = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        dixPlayers[iLnr].xEntity.xTransform.SetBoth(v2To);
                        dixPlayers[iLnr].xEntity.ExitLightShift(false);
                    }
                    else if(byType == 4)
                    {
                        // Subtypes 4 and 5 hide and show the player by setting its alpha to 0 and
                        // 1.
                        dixPlayers[iLnr].xEntity.xRenderComponent.fAlpha = 0f;
                    }
                    else if(byType == 5)
                    {
                        dixPlayers[iLnr].xEntity.xRenderComponent.fAlpha = 1f;
                    }
                    else if(byType == 6)
                    {
                        UInt16 ushPlate = msg.ReadUInt16();
                        if (xEntityMaster.dixDynamicEnvironment.ContainsKey(ushPlate))
                        {
                            PhaseShiftPlate p = xEntityMaster.dixDynamicEnvironment[ushPlate] as PhaseShiftPlate;
                            dixPlayers[iLnr].xEntity.ForceChangePhaseShiftPlate(p);
                        }
                    }
                }
                else if(b == 93)
                {
                    byte byType = msg.ReadByte();
                    if (byType == 0)
                    {
                        // Subtype 0 creates a dynamic environment of object type 399 as a
                        // TeleportField. It points at the given zone and owner, or at no owner
                        // when the id is unknown.
                        UInt16 hm1 = msg.ReadUInt16();
                        long iChangeID = msg.ReadInt64();
                        Level.ZoneEnum enZone = (Level.ZoneEnum)msg.ReadInt32();
                        Vector2 v2Pos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        DynamicEnvironment dRef = this._EntityMaster_AddDynamicEnvironment(hm1, (DynamicEnvironmentCodex.ObjectTypes)399, 
                            v2Pos);
                        (dRef as TeleportField).SetInfo(enZone, 0, dixPlayers.ContainsKey(iChangeID) ? dixPlayers[iChangeID] : null);
                        (dRef as TeleportField).xDistortedRC.fVirtualHeight = msg.ReadSingle();
                    }
                }
                else if (b == 94)
                {
                    int iAmount = msg.ReadInt32();
                    // Money added to the local player's view.
                    this._Money_AddToView(this.xLocalPlayer, iAmount);
                }
                else if(b == 95)
                {
                    // Healing of an enemy by an int amount.
                    ushort iNr = msg.ReadUInt16();
                    int iAmount = msg.ReadInt32();
                    if (dixEnemyList.ContainsKey(iNr))
                    {
                        this._Enemy_Heal(dixEnemyList[iNr], iAmount);
                    }
                }
                else if(b == 96)
                {
                    // The byte is read and not used. When the local player has fewer arrows than
                    // the maximum, the client answers with 96 and 1 and passes 7 as an extra
                    // argument to _Network_SendMessage.
                    byte byDummy = msg.ReadByte();
                    if (xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._Bow_Arrows) < _Player_GetMaxArrows(xLocalPlayer))
                    {
                        OutMessage om = this._Network_CreateMessage();
                        om.Write((byte)96);
                        om.Write((byte)1);
                        this._Network_SendMessage(om, 7);
                    }
                }
                else if(b == 98)
                {
                    // Perks for another player. The local player's own perks are not overwritten.
                    long iChange = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(iChange))
                    {
                        return true;
                    }
                    PlayerView pChange = dixPlayers[iChange];
                    if(pChange == xLocalPlayer)
                    {
                        return true;
                    }
                    pChange.xViewStats.enPerk01 = (RogueLikeMode.Perks)msg.ReadUInt16();
                    pChange.xViewStats.enPerk02 = (RogueLikeMode.Perks)msg.ReadUInt16();
                    pChange.xViewStats.enPerk03 = (RogueLikeMode.Perks)msg.ReadUInt16();
                }
                else if(b == 99)
                {
                    // Subtypes 0 and 1 add a score reward item, and 2 adds a completed quest id to
                    // the world data.
                    byte byType = msg.ReadByte();
                    if (byType == 0)
                    {
                        ItemCodex.ItemTypes enForYelling = (ItemCodex.ItemTypes)msg.ReadInt32();
                        xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Add(enForYelling);
                    }
                    else if (byType == 1)
                    {
                        ItemCodex.ItemTypes enForYelling = (ItemCodex.ItemTypes)msg.ReadInt32();
                        xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Add(enForYelling);
                    }
                    else if (byType == 2)
                    {
                        Quests.QuestCodex.QuestID id = (Quests.QuestCodex.QuestID)msg.ReadUInt16();
                        xGlobalData.WorldRelevantData.lenCompletedQuests.Add(id);
                    }
                }
                else if(b == 100)
                {
                    // Type 0 hides the hat, 1 shows it, 2 hides facegear and any value of 3 or
                    // more shows facegear.
                    long lChange = msg.ReadInt64();
                    if (dixPlayers.ContainsKey(lChange))
                    {
                        byte byType = msg.ReadByte();
                        if (byType < 2)
                            dixPlayers[lChange].xEquipment.bHideHat = byType == 0;
                        else
                            dixPlayers[lChange].xEquipment.bHideFacegear = byType == 2;
                    }
                }
                else if(b == 101)
                {
                    // A standalone effect. Virtual height is sent as Int16, and position as two
                    // ushorts, so whole non-negative coordinates only.
                    SortedAnimated.SortedAnimatedEffects entAnimation = (SortedAnimated.SortedAnimatedEffects)msg.ReadInt16();
                    float ftVirtualHeight = msg.ReadInt16();
                    Vector2 v2_0 = new Vector2(msg.ReadUInt16(), msg.ReadUInt16());
                    UInt16 ushAnimationFrame = msg.ReadUInt16();
                    SortedAnimated s0 = this._EffectMaster_AddEffect(new SortedAnimated(v2_0, entAnimation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    s0.xRenderComponent.fVirtualHeight = ftVirtualHeight;
                    s0.xRenderComponent.AsAnimated().SwitchAnimation(ushAnimationFrame);
                }
                else if (b == 102)
                {
                    // A system chat line with its type byte.
                    byte bytype = msg.ReadByte();
                    string systemMessage = msg.ReadString();
                    this._Chat_DistributeSystemMessage(systemMessage, bytype);
                }
                else if(b == 103)
                {
                    // Freezes a player by creating a dynamic environment of object type 360 at the
                    // player's position and layer and attaching it as a FrozenPlayer.
                    ushort ishNET = msg.ReadUInt16();
                    long viewID = msg.ReadInt64();
                    if (dixPlayers.ContainsKey(viewID))
                    {
                        PlayerEntity pent = dixPlayers[viewID].xEntity;
                        FrozenPlayer fp = _EntityMaster_AddDynamicEnvironment(ishNET, (DynamicEnvironmentCodex.ObjectTypes)360, pent.xTransform.v2Pos,
                            pent.xRenderComponent.fVirtualHeight, pent.xCollisionComponent.ibitCurrentColliderLayer) as FrozenPlayer;
                        fp.SetPlayer(pent);
                    }
                }
                else if(b == 104)
                {
                    // Collider layer changes: 0 enemy, 1 NPC, 2 dynamic environment. The layer int
                    // is read only when the target exists.
                    byte byType = msg.ReadByte();
                    if(byType == 0)
                    {
                        ushort hm = msg.ReadUInt16();
                        if (dixEnemyList.ContainsKey(hm))
                        {
                            dixEnemyList[hm].xCollisionComponent.ChangeColliderLayer(msg.ReadInt32());
                        }
                    }
                    else if (byType == 1)
                    {
                        ushort hm = msg.ReadUInt16();
                        if (dixNPCList.ContainsKey(hm))
                        {
                            dixNPCList[hm].xCollisionComponent.ChangeColliderLayer(msg.ReadInt32());
                        }
                    }
                    else if (byType == 2)
                    {
                        ushort hm = msg.ReadUInt16();
                        if (xEntityMaster.dixDynamicEnvironment.ContainsKey(hm))
                        {
                            xEntityMaster.dixDynamicEnvironment[hm].xCollisionComponent.ChangeColliderLayer(msg.ReadInt32());
                        }
                    }
                }
                else if(b == 105)
                {
                    // Root and slime prison objects placed on a player, with the player's
                    // position, height and collider layer. Any other object type is read but
                    // ignored.
                    ushort ishNET = msg.ReadUInt16();
                    long viewID = msg.ReadInt64();
                    DynamicEnvironmentCodex.ObjectTypes dyobType = (DynamicEnvironmentCodex.ObjectTypes)msg.ReadUInt16();
                    if (dixPlayers.ContainsKey(viewID))
                    {
                        PlayerEntity pent = dixPlayers[viewID].xEntity;
                        if (dyobType == DynamicEnvironmentCodex.ObjectTypes.Debuff_Root_Teal)
                        {
                            RootedPlayer fp = _EntityMaster_AddDynamicEnvironment(ishNET, dyobType, pent.xTransform.v2Pos,
                            pent.xRenderComponent.fVirtualHeight, pent.xCollisionComponent.ibitCurrentColliderLayer) as RootedPlayer;
                            fp.SetPlayer(pent);
                        }
                        else if (dyobType == DynamicEnvironmentCodex.ObjectTypes.PapaSlime_GreenSlimePrison)
                        {
                            SlimePrison fp = _EntityMaster_AddDynamicEnvironment(ishNET, dyobType, pent.xTransform.v2Pos,
                            pent.xRenderComponent.fVirtualHeight, pent.xCollisionComponent.ibitCurrentColliderLayer) as SlimePrison;
                            fp.SetPlayer(pent);
                        }
                        else if (dyobType == DynamicEnvironmentCodex.ObjectTypes.PapaSlime_GreenSlimePrison_Red)
                        {
                            RedSlimePrison fp = _EntityMaster_AddDynamicEnvironment(ishNET, dyobType, pent.xTransform.v2Pos,
                            pent.xRenderComponent.fVirtualHeight, pent.xCollisionComponent.ibitCurrentColliderLayer) as RedSlimePrison;
                            fp.SetPlayer(pent);
                        }
                    }
                }
                else if(b == 107)
                {
                    // Blinding applies only when the id matches the local connection, and the two
                    // ushorts go to the PlayerBlinded watcher.
                    long idx = msg.ReadInt64();
                    if(idx != xLocalPlayer.iConnectionIdentifier)
                    {
                        return true;
                    }
                    UInt16 i1 = msg.ReadUInt16();
                    UInt16 i2 = msg.ReadUInt16();
                    this._EntityMaster_AddWatcher(new Watchers.PlayerBlinded(xLocalPlayer, i1, i2), true);
                }
                else if(b == 108)
                {
                    // Replace or add a dynamic environment. An object already using the id is
                    // destroyed first, so the new one does not clash with it.
                    ushort ishNET = msg.ReadUInt16();
                    DynamicEnvironmentCodex.ObjectTypes dyobType = (DynamicEnvironmentCodex.ObjectTypes)msg.ReadUInt16();
                    if (xEntityMaster.dixDynamicEnvironment.ContainsKey(ishNET))
                    {
                        xEntityMaster.dixDynamicEnvironment[ishNET].OnDestroy();
                        this._EntityMaster_DestroyDynamicEnvironment(ishNET);
                        if (CAS.DebugAssert(true))
                        {
                            CAS.AddChatMessage("DynamicEnvironment Duplicate Destroyed");
                        }
                    }
                    DynamicEnvironment dx = this._EntityMaster_AddDynamicEnvironment(ishNET, dyobType, new Vector2(msg.ReadSingle(), msg.ReadSingle()),
                        msg.ReadSingle(), msg.ReadInt32());
                    dx.ReadNetworkInstanceInfo(msg);
                }
                else if (b == iSaveFileIteration)
                {
                    ushort ishNET = msg.ReadUInt16();
                    if (dixEnemyList.ContainsKey(ishNET))
                    {
                        byte byPlayerNr = msg.ReadByte();
                        PlayerView pByKill = null;
                        // Player numbers 0–3 name the killer. Any higher number leaves no killer
                        // before the death is handled.
                        if (byPlayerNr <= 3)
                        {
                            pByKill = _Player_GetPlayerViewByNumber(byPlayerNr, true);
                        }
                        if (pByKill != null)
                        {
                            dixEnemyList[ishNET].xKilledByPlayer = pByKill.xEntity;
                        }
                        _Enemy_HandleDeath(dixEnemyList[ishNET], null, false);
                    }
                }
                else if(b == 111)
                {
                    // Emote from another player. The local player's own emotes are not played
                    // again.
                    long idx = msg.ReadInt64();
                    if (!dixPlayers.ContainsKey(idx))
                    {
                        return true;
                    }
                    PlayerView eFrom = dixPlayers[idx];
                    if (eFrom == xLocalPlayer)
                    {
                        return true;
                    }
                    ChatWindow.Emotes enEmote = (ChatWindow.Emotes)msg.ReadByte();
                    _Chat_DoEmote(enEmote, eFrom, false);
                }
                else if (b == 113)
                {
                    // Stuns an enemy for the given duration.
                    ushort hm = msg.ReadUInt16();
                    ushort duration = msg.ReadUInt16();
                    if (dixEnemyList.ContainsKey(hm))
                    {
                        _Enemy_Stun(dixEnemyList[hm], duration, false);
                    }
                }
                else if(b == 114)
                {
                    // Marked debuff effect attached to an enemy. It is raised above the enemy's
                    // middle by half its size plus its mid offset, plus 10. Size Y 30 and offset 5
                    // give -(15+5)-10 = -30.
                    ushort iFrom = msg.ReadUInt16();
                    ushort duration = msg.ReadUInt16();
                    if (dixEnemyList.ContainsKey(iFrom))
                    {
                        Enemy ev = dixEnemyList[iFrom];
                        int tarFrame = duration;
                        SortedAnimated sh = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingMarkedDebuff,
                            RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
                        sh.xRenderComponent.xTransform = ev.xTransform;
                        sh.xRenderComponent.v2OffsetRenderPos.Y = -(ev.xEnemyDescription.v2ApproximateSize.Y/2f + ev.xEnemyDescription.v2ApproximateOffsetToMid.Y);
                        sh.xRenderComponent.v2OffsetRenderPos.Y -= 10;
                        // One watcher fades the effect out and another keeps it attached to the
                        // enemy. The duration sets the fade-out frame.
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(sh.xRenderComponent, 15, tarFrame, sh, 1f, 0f), true);
                        Program.game._EntityMaster_AddWatcher(new Watchers.EnemyAttachedEffectWatcher(ev, sh), true);
                    }
                }
                else if(b == 115)
                {
                    // Smash particles. A count of 4 gives four particles, anything else two, with
                    // even indices using particle B and odd ones A.
                    Vector2 v2Local = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                    byte countR = msg.ReadByte();
                    int iIterations = 2;
                    if (countR == 4)
                        iIterations = 4;
                    for(int i = 0; i < iIterations; i++)
                    {
                        Vector2 v2Rand = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        SortedAnimated.SortedAnimatedEffects sae = SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleA;
                        if (i % 2 == 0)
                            sae = SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleB;
                        SortedAnimated sa = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Local, sae, 
                            v2Rand * 2f));
                    }
                    // Only a count of 4 adds a trail and reads the rotation and player number. For
                    // other counts those fields are not part of the message.
                    if (countR == 4)
                    {
                        SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Local, SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitTrailL4, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        float degRot = msg.ReadSingle();
                        byte byPNr = msg.ReadByte();
                        PlayerView pv = _Player_GetPlayerViewByNumber(byPNr, true);
                        if(pv != null)
                            Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(pv, sa.xRenderComponent.AsAnimated());
                        sa.xRenderComponent.fRotation = degRot;
                    }

                }
                else if(b == 116)
                {
                    ushort hm = msg.ReadUInt16();
                    // HP check against the host. A mismatch goes to chat when bUseDebugInRelease
                    // is set; otherwise it is noted once, using bHPDiscrepancyReported.
                    if(hm != xLocalPlayer.xEntity.xBaseStats.iHP)
                    {
                        if (bUseDebugInRelease)
                        {
                            CAS.AddChatMessage("Discrepant HP synced! Report if in error");
                        }
                        else if (!bHPDiscrepancyReported)
                        {
                            String s = "HP discepancy detected (" + hm + " vs " + xLocalPlayer.xEntity.xBaseStats.iHP + "! Perks: ";
                            s += xGlobalData.xLocalRoguelikeData.enPerkSlot01 + ",";
                            s += xGlobalData.xLocalRoguelikeData.enPerkSlot02 + ",";
                            s += xGlobalData.xLocalRoguelikeData.enPerkSlot03;
                            if (this.xLocalPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Tenacious) > 0)
                                s += " Endurance: " + xLocalPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Tenacious);

                            if(this.xLocalPlayer.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.Blomma))
                            {
                                s += " Bloomo Card Got";
                            }
                            this.iSilentSends--;
                            bHPDiscrepancyReported = true;
                        }
                    }
                    // HP is only raised by this message: local 80 against host 95 becomes 95, and
                    // local 100 against 95 stays 100.
                    if(xLocalPlayer.xEntity.xBaseStats.iHP < hm)
                    {
                        xLocalPlayer.xEntity.xBaseStats.iHP = hm;
                    }
                }
                else if(b == 117)
                {
                    // House data for another player. The local player's own number is ignored.
                    byte byPlayerNumber = msg.ReadByte();
                    if (byPlayerNumber == xLocalPlayer.xEntity.byPlayerNumberOnServer)
                    {
                        return true;
                    }
                    PlayerView reciever = this._Player_GetPlayerViewByNumber(byPlayerNumber, true);
                    if (reciever == null)
                    {
                        return true;
                    }

                    int iDataSize = msg.ReadInt32();
                    // A positive size is a bounds-checked byte blob stored as that player's house.
                    // Zero or less removes it. A housing bagman with id 100 plus the player number
                    // then reloads the house.
                    if (iDataSize > 0)
                    {
                        byte[] abyHouseData = __Network_ReadSizedBytes(msg, iDataSize);
                        MemoryStream memStream = new MemoryStream(abyHouseData.Length);
                        BinaryWriter writer = new BinaryWriter(memStream);
                        writer.Write(abyHouseData);
                        xGameSessionData.AddRemoteHouseConfig(reciever, memStream);
                    }
                    else
                    {
                        xGameSessionData.RemoveHouseConfig(byPlayerNumber);
                    }

                    Bagmen.HousingBagman hb = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100 + byPlayerNumber));
                    if (hb != null)
                    {
                        hb.LoadHouseOfPlayer(reciever);
                    }
                }
                else if (b == 118)
                {
                    byte byPlayerNumber = msg.ReadByte();
                    // Blink for another player. The target is two Int16 values, and the angle is
                    // an Int16 turned into a float.
                    PlayerView reciever = this._Player_GetPlayerViewByNumber(byPlayerNumber, true);
                    if (reciever == null || reciever == xLocalPlayer)
                    {
                        return true;
                    }
                    Vector2 v2To = new Vector2(msg.ReadInt16(), msg.ReadInt16());
                    int iTime = msg.ReadInt32();
                    float fAngle = msg.ReadInt16();
                    byte iAnimClose = msg.ReadByte();
                    this._Player_PerformBlink(reciever, v2To, iTime, fAngle, iAnimClose);
                }
                else if (b == 119)
                {
                    UInt16 iTarget = msg.ReadUInt16();
                    UInt16 iSpellNr = msg.ReadUInt16();
                    byte byPowerLevel = msg.ReadByte();
                    if (!dixEnemyList.ContainsKey(iTarget))
                    {
                        return true;
                    }
                    Enemy eTarget = dixEnemyList[iTarget];
                    // Stasis blade instance on an enemy. If a stasis instance owned by the local
                    // player exists, its state moves to the new one and the old one is removed.
                    // With several, the last one in the list is used.
                    _Spells_StasisInstance si = Program.game._EntityMaster_AddSpellInstance(iSpellNr, SpellCodex.SpellTypes._Special_StasisBlade, eTarget, eTarget.xTransform.v2Pos) as _Spells_StasisInstance;
                    si.xEnemy = eTarget;
                    si.iPowerLevel = byPowerLevel;
                    _Spells_StasisInstance carryOver = null;
                    foreach(ISpellInstance i in Program.game.xEntityMaster.lxTemporarySpellInstances)
                    {
                        if (i is _Spells_StasisInstance)
                        {
                            _Spells_StasisInstance s = i as _Spells_StasisInstance;
                            if (s.xSpellOwner == CAS.LocalPlayer.xEntity)
                            {
                                carryOver = s;
                            }
                        }
                    }
                    // With nothing to carry over the new instance spawns normally; otherwise it
                    // goes on from the old one's timers, damage and visuals.
                    if(carryOver == null)
                    {
                        si.Spawn();
                    }
                    else
                    {
                        si.iExistTimer = carryOver.iExistTimer;
                        si.fAccumulatedDamage = carryOver.fAccumulatedDamage;
                        si.iEnemyHPLastFrame = carryOver.iEnemyHPLastFrame;
                        si.iDetonationCounter = carryOver.iDetonationCounter;
                        si.fDownDistancePerTick = carryOver.fDownDistancePerTick;
                        si.fAddYOffset = carryOver.fAddYOffset;
                        si.xBlade = carryOver.xBlade;
                        si.iMaxAmount = carryOver.iMaxAmount;
                        si.iTimesHit = carryOver.iTimesHit;
                        si.iNextFlash = carryOver.iNextFlash;
                        si.bSetToDisappear = carryOver.bSetToDisappear;
                        si.fTrueColliderWeight = carryOver.fTrueColliderWeight;
                        si.lcolDisabledColliders = carryOver.lcolDisabledColliders;
                        si.rcStasisEnemyOverlay = carryOver.rcStasisEnemyOverlay;
                        si.lrcBonusStasisComponents = carryOver.lrcBonusStasisComponents;
                        si.xHitForwardFiesta = carryOver.xHitForwardFiesta;
                        carryOver.bToBeDestroyed = true;
                        Program.game.xEntityMaster.lxTemporarySpellInstances.Remove(carryOver);
                        carryOver.xRenderComponent.Unregister();
                    }

                }
                else if (b == 120)
                {
                    byte byPowerLevel = msg.ReadByte();
                    byte byPlayer = msg.ReadByte();
                    // Taunt for a target player. Unknown enemy ids are skipped, and the valid ones
                    // get spell numbers in sequence.
                    PlayerView pTarget = _Player_GetPlayerViewByNumber(byPlayer, true);
                    if (pTarget == null)
                    {
                        return true;
                    }
                    List<Enemy> eTarget = new List<Enemy>();
                    byte nr = msg.ReadByte();
                    for (int i = 0; i < nr; i++)
                    {
                        ushort eid = msg.ReadUInt16();
                        if (dixEnemyList.ContainsKey(eid))
                        {
                            eTarget.Add(dixEnemyList[eid]);
                        }
                    }

                    UInt16 firstSpellNr = msg.ReadUInt16();
                    foreach (Enemy e in eTarget)
                    {
                        _Spells_TauntInstance si = Program.game._EntityMaster_AddSpellInstance(firstSpellNr, SpellCodex.SpellTypes._GreyMistTaunt, 
                            pTarget.xEntity, e.xTransform.v2Pos) as _Spells_TauntInstance;
                        si.xPlayer = pTarget;
                        si.xEnemy = e;
                        si.iPowerLevel = byPowerLevel;
                        si.Spawn();
                        // Numbers increase by one per enemy found: a first number of 40 with three
                        // found enemies gives 40, 41 and 42.
                        firstSpellNr += 1;
                    }
                }
                else if (b == 121)
                {
                    ushort iEnemyID = msg.ReadUInt16();
                    ushort iSpellNr = msg.ReadUInt16();
                    ushort iDuration = msg.ReadUInt16();
                    if (!dixEnemyList.ContainsKey(iEnemyID))
                    {
                        return true;
                    }
                    Enemy eTarget = dixEnemyList[iEnemyID];
                    // Freeze instance on an enemy. It takes over from a local-owned freeze
                    // instance the same way as the stasis blade, using the last matching one.
                    _Spells_FreezeInstance si = Program.game._EntityMaster_AddSpellInstance(iSpellNr, SpellCodex.SpellTypes._Special_Ice, eTarget, eTarget.xTransform.v2Pos)
                        as _Spells_FreezeInstance;
                    si.xEnemy = eTarget;
                    si.iDuration = iDuration;
                    _Spells_FreezeInstance carryOver = null;
                    foreach (ISpellInstance i in Program.game.xEntityMaster.lxTemporarySpellInstances)
                    {
                        if (i is _Spells_FreezeInstance)
                        {
                            _Spells_FreezeInstance s = i as _Spells_FreezeInstance;
                            if (s.xSpellOwner == CAS.LocalPlayer.xEntity)
                            {
                                carryOver = s;
                            }
                        }
                    }
                    if (carryOver == null)
                    {
                        si.Spawn();
                    }
                    else
                    {
                        si.iExistTimer = carryOver.iExistTimer;
                        si.fAccumulatedDamage = carryOver.fAccumulatedDamage;
                        si.iEnemyHPLastFrame = carryOver.iEnemyHPLastFrame;
                        si.iDetonationCounter = carryOver.iDetonationCounter;
                        si.fDownDistancePerTick = carryOver.fDownDistancePerTick;
                        si.fAddYOffset = carryOver.fAddYOffset;
                        si.xBlade = carryOver.xBlade;
                        si.iMaxAmount = carryOver.iMaxAmount;
                        si.iTimesHit = carryOver.iTimesHit;
                        si.iNextFlash = carryOver.iNextFlash;
                        si.bSetToDisappear = carryOver.bSetToDisappear;
                        si.fTrueColliderWeight = carryOver.fTrueColliderWeight;
                        si.lcolDisabledColliders = carryOver.lcolDisabledColliders;
                        si.rcFreezeEnemyOverlay = carryOver.rcFreezeEnemyOverlay;
                        si.lrcBonusFreezeComponents = carryOver.lrcBonusFreezeComponents;

                        //change behaviours.
                        carryOver.xEnemy.lxOnHitByAttackDelegates.Remove(carryOver.OnHitByAttack);
                        carryOver.xEnemy.lxOnHitByAttackDelegates.Add(si.OnHitByAttack);
                        carryOver.bToBeDestroyed = true;
                        Program.game.xEntityMaster.lxTemporarySpellInstances.Remove(carryOver);
                        carryOver.xRenderComponent.Unregister();
                    }
                }
                else if (b == 123)
                {
                    Vector2 v2Dir = msg.ReadVector2();
                    // Flee direction for the local player, read as a Vector2.
                    xLocalPlayer.xEntity.v2ChickenFleeDirection = v2Dir;
                }
                else if (b == 124)
                {
                    ushort enemyID = msg.ReadUInt16();
                    byte type = msg.ReadByte();
                    // Loot flags for an enemy. dixEnemyList is indexed directly, so an unknown id
                    // throws. Type 2 also sets the enemy's level to 0.
                    Enemy e = dixEnemyList[enemyID];
                    if (type == 0)
                    {
                        e.bDropsAnyLoot = false;
                    }
                    else if (type == 1)
                    {
                        e.bDropsNoRegularLoot = true;
                    }
                    else if (type == 2)
                    {
                        e.bDropsNoRegularLoot = true;
                        e.xBaseStats.iLevel = 0;
                    }
                }
                else if(b ==125)
                {
                    // Twilight mode on (125) or off (126) for another player. Unknown and local
                    // players are ignored.
                    PlayerView reciever = this._Player_GetPlayerViewByNumber(msg.ReadByte(), true);
                    if (reciever == null || reciever == CAS.LocalPlayer)
                    {
                        return true;
                    }
                    EnterTwilightMode(reciever);
                }
                else if (b == 126)
                {
                    PlayerView reciever = this._Player_GetPlayerViewByNumber(msg.ReadByte(), true);
                    if (reciever == null || reciever == CAS.LocalPlayer)
                    {
                        return true;
                    }
                    ExitTwilightMode(reciever);
                }
                else if (b == 127)
                {
                    byte byPlayerID = msg.ReadByte();
                    Vector2 v2Pos = msg.ReadVector2();
                    // Ghost image at the old place of another player, then both position fields
                    // move to the new one.
                    PlayerView pView = Program.game._Player_GetPlayerViewByNumber(byPlayerID, true);
                    if (pView == null || pView == this.xLocalPlayer)
                    {
                        return true;
                    }
                    Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(pView, 0.1f));
                    pView.xEntity.xTransform.SetBoth(v2Pos);
                }
                else if(b == 128)
                {
                    byte byPlayerID = msg.ReadByte();
                    // Sets only the server position of a player, so type-0 drift checks pull the
                    // player over later.
                    PlayerView pView = _Player_GetPlayerViewByNumber(byPlayerID, true);
                    if (pView != null)
                    {
                        Vector2 v2Pos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        pView.xEntity.xTransform.v2ServerPos = v2Pos;
                    }
                }
                else if (b == 129)
                {
                    // Pin messages. Codes up to 2 and from 120 up carry a player number. An
                    // unknown player returns false, the only unpark-related false here besides
                    // filtering.
                    byte iCode = msg.ReadByte();
                    PlayerView reciever = null;

                    if (iCode <= 2 || iCode >= 120)
                    {
                        reciever = this._Player_GetPlayerViewByNumber(msg.ReadByte(), true);
                        if (reciever == null)
                        {
                            return false;
                        }
                    }

                    if(iCode == 0)
                    {
                        if (reciever != this.xLocalPlayer)//shouldn't be reported back.
                        {
                            reciever.xEquipment.lenEquippedPins = new List<PinCodex.PinType>() { (PinCodex.PinType)msg.ReadUInt16(),
                                (PinCodex.PinType)msg.ReadUInt16(), (PinCodex.PinType)msg.ReadUInt16(), (PinCodex.PinType)msg.ReadUInt16() };
                        }
                    }
                    else if(iCode == 1)
                    {
                        if(reciever != this.xLocalPlayer)
                        {
                            this._RogueLike_ActivatePin(reciever, (PinCodex.PinType)msg.ReadUInt16(), false);
                        }
                    }
                    else if(iCode == 2)
                    {
                        if(reciever != this.xLocalPlayer)
                        {
                            this._RogueLike_DeactivatePin(reciever, (PinCodex.PinType)msg.ReadUInt16(), false);
                        }
                    }
                    else if(iCode == 3)
                    {
                        PinCodex.PinType enPin = (PinCodex.PinType)msg.ReadUInt16();
                        // Codes 3–5 act on the local player's badge orbit effect: start it, set a
                        // value, or detonate it.
                        this._EntityMaster_AddWatcher(new Watchers.BadgeOrbitParticleEffectWatcher(CAS.LocalPlayer, enPin), true);
                    }
                    else if(iCode == 4)
                    {
                        PinCodex.PinType enPin = (PinCodex.PinType)msg.ReadUInt16();
                        Watchers.BadgeOrbitParticleEffectWatcher orbit = Watchers.BadgeOrbitParticleEffectWatcher.GetAssociated(CAS.LocalPlayer, enPin);
                        if (orbit != null)
                        {
                            orbit.Client_SetValue(msg.ReadSingle());
                        }
                    }
                    else if(iCode == 5)
                    {
                        PinCodex.PinType enPin = (PinCodex.PinType)msg.ReadUInt16();
                        Watchers.BadgeOrbitParticleEffectWatcher orbit = Watchers.BadgeOrbitParticleEffectWatcher.GetAssociated(CAS.LocalPlayer, enPin);
                        if (orbit != null)
                        {
                            orbit.Detonate();
                        }
                    }
                    else if(iCode == 120)
                    {
                        // Raises base max HP by the pin value and adds the rise in max HP to
                        // current HP and the HP check balance, as the host does.
                        int oldHP = reciever.xEntity.xBaseStats.iMaxHP;
                        reciever.xEntity.xBaseStats.iBaseMaxHP += SpellVariable.GetInt(SpellVariable.Handle.Pin_MaxHPIncreaseOnPerfectGuard_MaxHPIncrease);
                        // The difference is measured on the max HP after the base change. If max
                        // HP goes from 100 to 105, both current HP and the check balance rise by
                        // 5.
                        int dif = reciever.xEntity.xBaseStats.iMaxHP - oldHP;
                        reciever.xEntity.xBaseStats.iHP += dif;
                        reciever.xEntity.xBaseStats._ichkHPBalance += dif;
                        if(reciever == CAS.LocalPlayer)
                        {
                            this._EntityMaster_AddWatcher(new Watchers.BuffArrowsAppearFromGroundEffectWatcher(reciever, "MintGreen", 5), true);
                        }
                    }
                    else if (iCode == 121)
                    {
                        // The first full-heal sticky pin found is emptied. Any further copies of
                        // it stay.
                        for(int i = 0; i < reciever.xEquipment.lenEquippedPins.Count; i++)
                        {
                            if(reciever.xEquipment.lenEquippedPins[i] == PinCodex.PinType.FullHealAtCriticalHPAndVanishPinSticky)
                            {
                                reciever.xEquipment.lenEquippedPins[i] = PinCodex.PinType.EmptySlot;
                                break;
                            }
                        }
                    }
                    else if (iCode == 122)
                    {
                        // The first explode sticky pin found is replaced by its broken form. Any
                        // others stay.
                        for (int i = 0; i < reciever.xEquipment.lenEquippedPins.Count; i++)
                        {
                            if (reciever.xEquipment.lenEquippedPins[i] == PinCodex.PinType.ExplodeAtCriticalHPAndBreakPinSticky)
                            {
                                reciever.xEquipment.lenEquippedPins[i] = PinCodex.PinType.ExplodeAtCriticalHPAndBreakPinSticky_BROKEN; //BREAK
                                break;
                            }
                        }
                    }
                }
                else if (b == 130)
                {
                    // Summons a staff slime at a position with direction, staff id and the player
                    // found by number, which may be null.
                    Vector2 v2Pos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                    byte byDirection = msg.ReadByte();
                    UInt16 ushStaffID = msg.ReadUInt16();
                    byte byPlayerID = msg.ReadByte();
                    this._Player_SummonStaffSlime(v2Pos, byDirection, ushStaffID, this._Player_GetPlayerViewByNumber(byPlayerID, true));
                }
                else if(b == 131)
                {
                    // Arena values stored as floats on the local player: the encounter int and a
                    // scaling byte.
                    CAS.LocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaEncounter"] = msg.ReadInt32();
                    CAS.LocalPlayer.xEntity.dsfArbitraryTemporaryValues["ArenaScaling"] = msg.ReadByte();
                }
                else if(b == 132)
                {
                    byte byPlayerID = msg.ReadByte();
                    PlayerView pView = this._Player_GetPlayerViewByNumber(byPlayerID, true);
                    if(pView != null)
                    {
                        Vector2 v2Pos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                        Watchers.WearingThornManeWatcher.CreateThorn(v2Pos, pView);
                    }
                }
                else if(b == 252)
                {
                    // Miscellaneous events picked by a subtype byte. Unknown subtypes do nothing.
                    byte byMessageType = msg.ReadByte();
                    switch (byMessageType)
                    {
                        case 3:
                            int iLagSpikeFrames = msg.ReadInt32();
                            float fDecreasePerFrame = msg.ReadSingle();
                            float fMinimumLag = msg.ReadSingle();
                            this._EntityMaster_AddWatcher(new Watchers.LagSpikeSimulatorWatcher(iLagSpikeFrames, fDecreasePerFrame, fMinimumLag), true);
                            break;
                        case 4:
                            int iRandomSeed = msg.ReadInt32();
                            // A new seed replaces the random generator for roguelike player looks,
                            // so both sides get the same sequence.
                            RogueLikeMode.randPlayerAppearance = new System.Random(iRandomSeed);
                            break;
                        case 8:
                            if (this.xGameSessionData.xRogueLikeSession.xCurrentRunMetaData != null)
                            {
                                this.xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.bMultiplayerCheatMessageReceived = true;
                                if (bUseDebugInRelease)
                                {
                                    CAS.AddChatMessage("LOL");
                                }
                            }
                            break;
                        // Subtype 9 reports the cutscene end only when no cutscene is running on
                        // this client.
                        case 9:
                            if (!this.xCutsceneMaster.bInCutscene)
                            {
                                this._Cutscene_ClientReportEnd();
                            }
                            break;
                        case 10:
                            byte byType = msg.ReadByte();
                            if (byType == 0)
                            {
                                this._Trigger_HandleTriggerEvent(FlagCodex.FlagID._BagTips_OnlyOnePotion);
                            }
                            else if (byType == 1)
                            {
                                this._Trigger_HandleTriggerEvent(FlagCodex.FlagID._BagTips_OnlyOnePotionV2);
                            }
                            break;
                        case 11:
                            {
                                // The house owner opened the decoration screen. Every other player
                                // inside the house bounds is phased to the house's phase field,
                                // and a local player sent out this way sees a notice.
                                byte byNum = msg.ReadByte();
                                Bagmen.HousingBagman hb = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100 + byNum));
                                if (hb == null)
                                {
                                    break;
                                }
                                hb.bRemoteOwnerInGUI = true;
                                foreach (PlayerView pv in this.dixPlayers.Values)
                                {
                                    if (pv.xEntity.byPlayerNumberOnServer != hb.byOwner && hb.recFullBounds.Contains(Utility.Vector2ToPoint(pv.xEntity.xTransform.v2Pos)))
                                    {
                                        this._Level_CommencePhasing(pv, hb.xPhaseField);
                                        if (pv == CAS.LocalPlayer)
                                        {
                                            this._Dialogue_EnterCustomDialogueLine(CAS.GetLibraryText("NoticesAndTips", "MultiplayerHouseDecorationNotice_Kicked"), false);
                                        }
                                    }
                                }
                            }
                            break;
                        case 12:
                            IEffect eff = this._EffectMaster_AddEffect(new SortedAnimated(CAS.LocalPlayer.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PotionEffect_DefenseGlimmer, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            eff.xRenderComponent.xTransform = CAS.LocalPlayer.xEntity.xTransform;
                            break;
                        case 13:
                            // Subtype 13 clears the remote-owner-in-screen flag on the house's
                            // bagman.
                            byte byHouse = msg.ReadByte();
                            Bagmen.HousingBagman hb2 = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100 + byHouse));
                            if (hb2 != null)
                            {
                                hb2.bRemoteOwnerInGUI = false;
                            }
                            break;
                        case 14:
                            byte byPlayerNumber = msg.ReadByte();
                            byte byHouseOwnerNr = msg.ReadByte();
                            PlayerView eRef = this._Player_GetPlayerViewByNumber(byPlayerNumber, true);
                            if (eRef != null)
                            {
                                Bagmen.HousingBagman hb3 = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>((byte)(100 + byHouseOwnerNr));
                                if (hb3 == null)
                                {
                                    // This return leaves the whole method, not just the switch,
                                    // and still counts the message as handled.
                                    return true;
                                }
                                // The player is phased to the house entrance point through a new
                                // phasing field with empty bounds.
                                this._Level_CommencePhasing(eRef, new Level.PhasingField(Rectangle.Empty, hb3.xParentHouse.GetHouseEntrancePoint(), 1));
                            }
                            break;
                        case 15:
                            // Lowers the local utility flow count by one, but never below zero.
                            if (CAS.LocalPlayer.xEntity.iUtilityFlowCount > 0)
                            {
                                CAS.LocalPlayer.xEntity.iUtilityFlowCount -= 1;
                            }
                            break;
                        case 18:
                            // Stores the sign value and turns on a string flag for it.
                            byte byWS = msg.ReadByte();
                            xGameSessionData.dsfArbitraryPersistentValues["fanSign"] = byWS;
                            xGameSessionData.hsActiveStringFlags.Add("FannyMakingSign");
                            break;
                        case 19:
                            PlayerView pBloodShoes = xLocalPlayer;
                            // The start effect plays only when the cooldown is not already
                            // running. The cooldown is then reset to the drain time in seconds ×
                            // 60.
                            if (!pBloodShoes.xEntity.dsiArbitraryCooldowns.ContainsKey("BloodlustShoes"))
                            {
                                _Player_CreateBloodLustStartEffect();
                            }
                            pBloodShoes.xEntity.dsiArbitraryCooldowns["BloodlustShoes"] = new Utility.CInt((int)((float)SpellVariable.Get(SpellVariable.Handle.Equipment_BloodthirstShoes_HPDrainDurationInSeconds) * 60f));
                            break;
                        case 20:
                            // Mystery cube notice over a player. Each trigger adds 40 to
                            // iBuffNoticeMos, which raises the notice's virtual height by 4.
                            PlayerView playerMysteryCubed = _Player_GetPlayerViewByNumber(msg.ReadByte(), true);
                            if (playerMysteryCubed != null)
                            {
                                xSoundSystem.PlayCue("EndasilCubeTriggers", playerMysteryCubed.xEntity.xTransform);
                                Texture2D textureNotice = CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/mysterycube");
                                playerMysteryCubed.xEntity.iBuffNoticeMos += 40;
                                int iFadeFrame = 45;
                                float mosmodMod = 0f;
                                NoticeImage not = _EffectMaster_AddEffect(new NoticeImage(playerMysteryCubed.xEntity.xTransform.v2Pos, textureNotice, NoticeImage.ItemNoticeType.TreasureChest));
                                not.xRenderComponent.xTransform = playerMysteryCubed.xEntity.xTransform;
                                not.xRenderComponent.v2OffsetRenderPos.Y = -23 + mosmodMod;
                                not.xRenderComponent.v2OffsetRenderPos.X = 0;
                                not.xRenderComponent.fVirtualHeight = playerMysteryCubed.xEntity.xRenderComponent.fVirtualHeight + 100f + playerMysteryCubed.xEntity.iBuffNoticeMos/10f;
                                not.fMoveSpeed = -2f;
                                not.iFrameCount = 30;
                                not.iFadeFrame += iFadeFrame;
                                not.iFinishFrame += iFadeFrame;

                                // Result type 0 plays a heal cue and type 6 shakes the camera,
                                // both only for the local player.
                                byte type = msg.ReadByte();
                                if(type == 0)
                                {
                                    if(playerMysteryCubed == CAS.LocalPlayer)
                                    {
                                        xSoundSystem.PlayCue("Spells_Heal", playerMysteryCubed.xEntity.xTransform);
                                    }
                                }
                                else if(type == 6)
                                {
                                    if (playerMysteryCubed == this.xLocalPlayer)
                                    {
                                        CAS.Camera.SetShake(30);
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                else if (b == 255)
                {
                    // Special tactics messages, all read by _Network_ParseMessage_SpecialTactics.
                    this._Network_ParseMessage_SpecialTactics(msg);
                }
            }
            catch (Exception)
            {
                // Any exception ends the message, writes its type to the console, and is then
                // reported as consumed by the return below.
                Console.WriteLine("OSt: " + b);
            }
            return true;
        }

        /// <summary>
        /// Reads a byte blob whose length came from the message. It first checks that many bytes
        /// are really left.
        /// </summary>
        private static byte[] __Network_ReadSizedBytes(InMessage msg, int iCount)
        {
            // Remaining bytes are the stream length minus the current position, so earlier reads
            // count against the limit.
            long iRemaining = msg.BaseStream.Length - msg.BaseStream.Position;
            if (iCount > iRemaining)
            {
                // A length beyond the remaining bytes throws EndOfStreamException before any
                // allocation. In the parser this lands in its catch, and the message is dropped.
                throw new EndOfStreamException();
            }
            return msg.ReadBytes(iCount);
        }
    }
}
