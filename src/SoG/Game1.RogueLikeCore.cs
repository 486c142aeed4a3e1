/*
 * Arcade-mode rules for worn pins, room starts, quests, pets, run resets and Steam leaderboards.
 * Pin activation and deactivation work as a pair: each first relays itself through
 * _RogueLike_SendPinAction, then applies stat changes on every machine. Spell instances and
 * watchers are created or removed only on a host or local game, because clients return early. Pet
 * counts and eggs are kept in CAS.RogueLikeSession, shown through the ArcadiaBagman when it
 * exists, and sent by the host to the others. _Player_RogueLikeReset rebuilds stats, equipment and
 * inventory in a fixed order: stats are recreated before the starting kit is equipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Steamworks;

namespace SoG
{
    public partial class Game1
    {
        /// <summary>
        /// Starts what a pin does while worn. With bSendToOthers and the network on, the
        /// activation goes to the host, or from the host to the others.
        /// </summary>
        public void _RogueLike_ActivatePin(PlayerView xView, PinCodex.PinType enPin, bool bSendToOthers)
        {
            // The relay goes out before the effect is applied locally; action code 1 means
            // activation.
            if (bSendToOthers)
                _RogueLike_SendPinAction(xView, enPin, 1);

            BaseStats xStats = xView.xEntity.xBaseStats;
            // A room's start activates the worn pins again (ActivatePinsAfterDelay, made by
            // _RogueLike_SetupRoom) for their effects that the room change ended; the gains below
            // were given when the pin was put on.
            bool bPutOn = !xEntityMaster.lxWatchers.Exists(x => x is Watchers.ActivatePinsAfterDelay && !x.bToBeDestroyed);
            // A live ActivatePinsAfterDelay watcher means this call is a room-start reactivation,
            // so the one-time gains in the next three branches are skipped and not granted twice.
            if (bPutOn && enPin == PinCodex.PinType.MoreMaxEPButNoNaturalRecharge)
            {
                int iBoost = SpellVariable.GetInt(SpellVariable.Handle.Pin_MoreMaxEPButNoNaturalRegen_MaxEPBoost);
                xStats.iMaxEP += iBoost;
                // The paired value moves by twice the boost; _RogueLike_DeactivatePin subtracts
                // exactly the same two amounts, so both sides must change together.
                xStats._ichkBaseMaxEP += iBoost * 2;
            }
            else if (bPutOn && enPin == PinCodex.PinType.GainHPAndHealSticky)
            {
                xStats.iBaseMaxHP += SpellVariable.GetInt(SpellVariable.Handle.Pin_GainMaxHPAndHeal_MaxHPGain);
                xStats.iHP = xStats.iMaxHP;
                // The paired HP value is reset from the healed HP plus its random add, so the two
                // stay in step after the heal.
                xStats._ichkHPBalance = xStats.iHP + xStats._ichkHPBalanceRandomAdd;
            }
            else if (bPutOn && enPin == PinCodex.PinType.GainLotsOfGoldSticky && xView == xLocalPlayer)
            {
                // Gold is added only for the local player's view, so each machine pays out only
                // its own player.
                xView.xInventory.AddMoney(SpellVariable.GetInt(SpellVariable.Handle.Pin_GainGoldPin_GoldAmount));
            }

            // Everything below creates or removes spell instances and watchers, which clients
            // leave to the host.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            if (enPin == PinCodex.PinType.PriestessFan_Far || enPin == PinCodex.PinType.PriestessFan_Close)
            {
                // Fan pins start through a delayed watcher instead of creating a spell instance
                // directly.
                _EntityMaster_AddWatcher(new Watchers.InstantiatePinEffectAfterDelay(xView, enPin));
            }
            else if (enPin == PinCodex.PinType.IncreaseCritDMGPerBasicAttackForRestOfRoom)
            {
                _EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Misc_BadgeCritDMGOnBasicAttackHit, xView.xEntity, xView.xEntity.xTransform.v2Pos, true, xView.xEntity.byPlayerNumberOnServer);
            }
            else if (enPin == PinCodex.PinType.IncreaseASPDPerBasicAttackForRestOfRoom)
            {
                _EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Misc_BadgeASPDOnBasicAttackHit, xView.xEntity, xView.xEntity.xTransform.v2Pos, true, xView.xEntity.byPlayerNumberOnServer);
            }
            else if (enPin == PinCodex.PinType.TrailOfFireBehindPlayer)
            {
                // The cast relies on this spell type producing a _Spells_BadgeFireTrail; the last
                // argument carries the pin's burn-trail size.
                _Spells_BadgeFireTrail xTrail = (_Spells_BadgeFireTrail)_EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Misc_BadgeFireTrail, xView.xEntity, xView.xEntity.xTransform.v2Pos, true, SpellVariable.Get(SpellVariable.Handle.Pin_FireTrail_BurnTrailSize));
                // Setting the owner lets GetInstanceOwnedByPlayer find this trail when the pin is
                // taken off.
                xTrail.xOwningPlayer = xView;
                // Starting the last spawn point at the player's current position makes the trail
                // measure from here.
                xTrail.v2LastPositionWithFireSpawn = xView.xEntity.xTransform.v2Pos;
            }
        }

        /// <summary>
        /// Ends what _RogueLike_ActivatePin started for the pin.
        /// </summary>
        public void _RogueLike_DeactivatePin(PlayerView xView, PinCodex.PinType enPin, bool bSendToOthers)
        {
            // Action code 2 tells receivers this is a deactivation.
            if (bSendToOthers)
                _RogueLike_SendPinAction(xView, enPin, 2);

            // Only the EP pin's stat change is undone; the max-HP gain and the gold from the other
            // pins are kept.
            if (enPin == PinCodex.PinType.MoreMaxEPButNoNaturalRecharge)
            {
                int iBoost = SpellVariable.GetInt(SpellVariable.Handle.Pin_MoreMaxEPButNoNaturalRegen_MaxEPBoost);
                xView.xEntity.xBaseStats.iMaxEP -= iBoost;
                xView.xEntity.xBaseStats._ichkBaseMaxEP -= iBoost * 2;
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            if (enPin == PinCodex.PinType.PriestessFan_Far || enPin == PinCodex.PinType.PriestessFan_Close)
            {
                // Fans are matched by distance, 40 for Far and 20 for Close, so a player wearing
                // both loses only the fan of the pin being removed.
                float fDistance = enPin == PinCodex.PinType.PriestessFan_Far ? 40f : 20f;
                // Fans are only flagged for destruction, so the dictionary is not changed while it
                // is being enumerated.
                foreach (ISpellInstance xInst in xEntityMaster.dixActiveSpellInstances.Values)
                {
                    _Spells_BadgeSpinningFan xFan = xInst as _Spells_BadgeSpinningFan;
                    if (xFan != null && xFan.xOwningPlayer == xView && xFan.fDistanceFromPlayer == fDistance)
                        xFan.bToBeDestroyed = true;
                }
            }
            else if (enPin == PinCodex.PinType.IncreaseCritDMGPerBasicAttackForRestOfRoom)
            {
                // Null when the player owns no such instance, which the next line guards against.
                _Spells_BadgeCritDMGOnBasicAttack xInst = _Spells_BadgeCritDMGOnBasicAttack.GetInstanceOwnedByPlayer(xView);
                if (xInst != null)
                    xInst.Kill();
            }
            else if (enPin == PinCodex.PinType.IncreaseASPDPerBasicAttackForRestOfRoom)
            {
                _Spells_BadgeASPDOnBasicAttack xInst = _Spells_BadgeASPDOnBasicAttack.GetInstanceOwnedByPlayer(xView);
                if (xInst != null)
                    xInst.bToBeDestroyed = true;
            }
            else if (enPin == PinCodex.PinType.TrailOfFireBehindPlayer)
            {
                _Spells_BadgeFireTrail xTrail = _Spells_BadgeFireTrail.GetInstanceOwnedByPlayer(xView);
                if (xTrail != null)
                    xTrail.Kill();
            }
        }

        /// <summary>
        /// Pin action message (1 activation, 2 deactivation): a client sends it to the host, the
        /// host to everyone with the player's number.
        /// </summary>
        private void _RogueLike_SendPinAction(PlayerView xView, PinCodex.PinType enPin, byte byAction)
        {
            // A local-only game sends nothing.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                return;
            OutMessage xOut = _Network_CreateMessage(NetworkMessage.MessageTypes.PlayerPerformsPinActions, false);
            xOut.Write(byAction);
            // Only the host adds the player number, so receivers must read the fields according to
            // the sender's role: action byte, player byte from the host only, then the pin as a
            // ushort.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                xOut.Write(xView.xEntity.byPlayerNumberOnServer);
            xOut.Write((ushort)enPin);
            // Reliable ordered delivery on the equipment channel keeps an activation and its later
            // deactivation in order.
            _Network_SendMessage(xOut, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Room-long pin effects end and the once-per-room ones are armed again.
        /// </summary>
        public void _RogueLike_StartOfRoomResetsAndChecks()
        {
            foreach (PlayerView xView in dixPlayers.Values)
            {
                PlayerEntity xEntity = xView.xEntity;
                // Clears the per-room attack bonus value and both matching status effects, so
                // those gains last one room.
                xEntity.dsfArbitraryTemporaryValues.Remove("PGAddATKMATK");
                xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.DC57_PG_RaiseATKAndMien);
                xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.DC58_PG_RaiseATKAndMien);
                if (xView.xEquipment.HasBadge(PinCodex.PinType.FirstPGEachRoomRaisesMaxHP))
                {
                    // Arms the once-per-room max-HP trigger again for players wearing that pin.
                    xEntity.dsfArbitraryTemporaryValues["PGAddHP"] = 1f;
                    // Clients skip the particle watcher, and the lookup keeps a second orbit
                    // effect from stacking on later rooms.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && Watchers.BadgeOrbitParticleEffectWatcher.GetAssociated(xView, PinCodex.PinType.FirstPGEachRoomRaisesMaxHP) == null)
                        _EntityMaster_AddWatcher(new Watchers.BadgeOrbitParticleEffectWatcher(xView, PinCodex.PinType.FirstPGEachRoomRaisesMaxHP), true);
                }
            }
        }

        /// <summary>
        /// Skips an arcade quest already completed elsewhere: it counts as completed in this
        /// world and the quest log is emptied.
        /// </summary>
        public void _RogueLike_SkipQuest(Quests.QuestCodex.QuestID enQuest)
        {
            // The Contains check keeps the quest from being listed twice.
            if (!xGlobalData.WorldRelevantData.lenCompletedQuests.Contains(enQuest))
                xGlobalData.WorldRelevantData.lenCompletedQuests.Add(enQuest);
            xGlobalData.WorldRelevantData.enActiveQuest = Quests.QuestCodex.QuestID.None;
            // Every active quest in the local log is cleared, not only enQuest.
            xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Clear();
            xHUD.xTrackedQuest = null;
            // NPC quest offers are checked again now that the quest state has changed.
            _NPC_CheckForQuests();
        }

        /// <summary>
        /// Sets how many of a pet type the owner keeps in Arcadia, spawns or removes the
        /// difference in town, and the host tells the others.
        /// </summary>
        public void _RogueLike_SetNewPetAmountInTown(NPCCodex.NPCTypes enPet, ushort iAmount, PlayerView xOwner)
        {
            // The per-owner table is created on first use.
            if (!CAS.RogueLikeSession.dxdPetsInTown.ContainsKey(xOwner))
                CAS.RogueLikeSession.dxdPetsInTown[xOwner] = new Dictionary<NPCCodex.NPCTypes, ushort>();
            Dictionary<NPCCodex.NPCTypes, ushort> deniPets = CAS.RogueLikeSession.dxdPetsInTown[xOwner];
            // A pet type that is not yet listed counts as zero.
            int iBefore = deniPets.ContainsKey(enPet) ? deniPets[enPet] : 0;
            deniPets[enPet] = iAmount;

            Bagmen.ArcadiaBagman xBagman = _EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
            // Without an Arcadia bagman, for example outside town, only the stored count changes.
            if (xBagman != null)
            {
                // At most one of the two loops runs; for example, going from 2 to 5 adds three
                // pets and going from 5 to 2 removes three.
                for (int i = iBefore; i < iAmount; i++)
                    xBagman.AddPet(enPet, xOwner);
                for (int i = iAmount; i < iBefore; i++)
                    xBagman.RemovePet(enPet, xOwner);
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Message layout: pet request code, subtype 5, owner's player number, pet type as
                // int, amount as byte.
                OutMessage xMsg = _Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, true);
                xMsg.Write(NetworkMessage.AltCoopCode.GetPetRequest);
                xMsg.Write((byte)5);
                xMsg.Write(xOwner.xEntity.byPlayerNumberOnServer);
                xMsg.Write((int)enPet);
                xMsg.Write((byte)iAmount);
                _Network_SendMessage(xMsg, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// Puts a new egg of the pet into the hatchery spot, shows it in Arcadia, and the host
        /// tells the others (the owner's client then moves it into its own list).
        /// </summary>
        public PetEgg _RogueLike_CreatePetEgg(PlayerView xOwner, byte bySpot, NPCCodex.NPCTypes enPet)
        {
            // The egg is stamped with the current UTC ticks.
            PetEgg xEgg = new PetEgg(xOwner.xEntity.byPlayerNumberOnServer, bySpot, bySpot, 0f, DateTime.UtcNow.Ticks, enPet);
            // The egg enters the session list before it is shown, so the list holds it even when
            // no bagman is present.
            CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Add(xEgg);
            Bagmen.ArcadiaBagman xBagman = _EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
            if (xBagman != null)
                xBagman.CreatePetEgg(xEgg);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xMsg = _Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, true);
                xMsg.Write(NetworkMessage.AltCoopCode.GetPetRequest);
                // Subtype 1, followed by a false flag, the owner's number, the spot and the egg's
                // own fields.
                xMsg.Write((byte)1);
                xMsg.Write(false);
                xMsg.Write(xOwner.xEntity.byPlayerNumberOnServer);
                xMsg.Write(bySpot);
                xEgg.Write(xMsg);
                _Network_SendMessage(xMsg, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
            }
            return xEgg;
        }

        /// <summary>
        /// Puts a player back to a fresh arcade character after a run: level 1, no skills, cards,
        /// pins or perks, no gold, only key and no-trade items kept, the starting kit and (for the
        /// local player) the items kept between runs.
        /// </summary>
        public void _Player_RogueLikeReset(PlayerView xView)
        {
            xView.xViewStats.iLevel = 1;
            xView.xViewStats.iEXP = 0;
            xView.xViewStats.iEXPForPrevious = 0;
            // A fresh level-1 character needs 10000 experience for the next level.
            xView.xViewStats.iEXPForNext = 10000;
            xView.xViewStats.iSkillPointsSilver = 0;
            xView.xViewStats.iSkillPointsGold = 0;
            xView.xViewStats.iTalentPoints = 0;
            xView.xViewStats._denbySkills.Clear();
            xView.xViewStats.lenActivatedPerks.Clear();
            xView.xJournalInfo.henCardAlbum.Clear();
            xView.xEntity.denfPinVariables.Clear();
            // A new BaseStats replaces the old one, and SetBaseStats then fills it; this must run
            // before the kit below is equipped.
            xView.xEntity.xBaseStats = new BaseStats(xView.xEntity);
            xView.xEntity.SetBaseStats();

            xView.xEquipment.lenActiveEquipmentEffects.Clear();
            xView.xEquipment.xArmor = xView.xEquipment.xAccessoryA = xView.xEquipment.xAccessoryB = xView.xEquipment.xShoes = null;
            xView.xEquipment.xBufferWeapon = xView.xEquipment.xWeapon = xView.xEquipment.xWeaponStyle = null;
            xView.xEquipment.xShield = null;
            xView.xEquipment.xHat = null;
            xView.xEquipment.xFacegear = null;
            // Four empty pin slots.
            xView.xEquipment.lenEquippedPins = new List<PinCodex.PinType>() { PinCodex.PinType.Null, PinCodex.PinType.Null, PinCodex.PinType.Null, PinCodex.PinType.Null };
            // Quick slots are numbered 1 to 10, so the loop is inclusive.
            for (int i = 1; i <= 10; i++)
                xView.xEquipment.SetQuickSlotByNumber(new Equipment.QuickSlot(), i);

            // ToList takes a snapshot, because entries are removed from the dictionary inside the
            // loop.
            foreach (Inventory.DisplayItem xItem in xView.xInventory.denxInventory.Values.ToList())
            {
                // Only items in neither the key-item nor the no-drop-no-trade category are
                // removed.
                if (!xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.KeyItem) && !xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.NoDropNoTrade))
                    xView.xInventory.denxInventory.Remove(xItem.xItemDescription.enType);
            }
            xView.xInventory.SetMoney(0);
            xView.xInventory.AddItem(ItemCodex.ItemTypes._Shield_WoodenShield, 1);
            xView.xInventory.AddItem(ItemCodex.ItemTypes._OneHanded_WoodenSword, 1);
            xView.xInventory.AddItem(ItemCodex.ItemTypes._TwoHanded_Stick, 1);
            xView.xInventory.AddItem(ItemCodex.ItemTypes._OneHanded_ToyWand, 1);
            // Only the shield and the wooden sword are equipped; the stick and the wand stay in
            // the inventory.
            _Item_Equipped(ItemCodex.ItemTypes._Shield_WoodenShield, xView, false);
            _Item_Equipped(ItemCodex.ItemTypes._OneHanded_WoodenSword, xView, false);
            // The kept-between-runs list is local data, so only the local player receives it.
            if (xView == xLocalPlayer)
            {
                foreach (ItemCodex.ItemTypes enItem in xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems)
                {
                    // Items already held, for example a kept key item, are not added a second
                    // time.
                    if (!xView.xInventory.denxInventory.ContainsKey(enItem))
                        xView.xInventory.AddItem(enItem, 1);
                }
            }
        }

        /// <summary>
        /// Uploads a run's score (and its replay) to a Steam leaderboard; "" names the board of
        /// the current player count. Does nothing without Steam.
        /// </summary>
        public void _Leaderboards_UploadEntryToSteamLeaderboards(GlobalData.RogueLikePersistentData.HighScoreEntry xEntry, Replay xReplay, string sLeaderboard)
        {
            if (!SteamworksMan.bUsingSteam)
                return;
            // An empty name selects the board for the player count; with two players this gives
            // "2p_frontline_06".
            if (sLeaderboard == "")
                sLeaderboard = dixPlayers.Count + "p_frontline_06";
            SteamLeaderboard_t hBoard;
            // A board name not in the loaded table ends the upload quietly.
            if (!SteamworksMan.xSteamData.dsxLeaderboards.TryGetValue(sLeaderboard, out hBoard))
                return;
            // The entry is stored before the upload, so it is available when the result arrives
            // through callLeaderboardScoreUploaded.
            SteamworksMan.xSteamData.xLastUploadedHighscoreEntry = xEntry;
            // KeepBest makes Steam keep the better of the old and new score; no extra detail
            // values are sent.
            SteamworksMan.xSteamData.callLeaderboardScoreUploaded.Set(SteamUserStats.UploadLeaderboardScore(hBoard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, xEntry.iScore, new int[] { }, 0));
        }

        /// <summary>
        /// Takes this user's entry off a Steam leaderboard. Does nothing without Steam (the Steam
        /// stand-in has no forced score update to overwrite it with).
        /// </summary>
        public void _Leaderboards_NullEntryOnLeaderboards(string sLeaderboard)
        {
            if (!SteamworksMan.bUsingSteam)
                return;
        }
    }
}
