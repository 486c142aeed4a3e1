using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The published workshop file of the last item created in debug.
        /// </summary>
        public Steamworks.PublishedFileId_t xDebugSteamFileID;

        /// <summary>
        /// State of the HP check against the host (message 116).
        /// </summary>
        public bool bHPDiscrepancyReported;
        public int iSilentSends;

        /// <summary>
        /// Listeners of OnEnemyKilledEvent and OnEnemyDamagedEvent.
        /// </summary>
        private GenericEnemyEvent delEnemyKilled;
        private EnemyDamageRecall delEnemyDamaged;

        #region Triggers

        /// <summary>
        /// Raises a flag event: the flag becomes active in the session, and a host passes the event
        /// on to its clients (message 34). Returns true when the event was handled.
        /// </summary>
        public bool _Trigger_HandleTriggerEvent(FlagCodex.FlagID enFlag, byte bySubTrigger = 0)
        {
            // Arcadia's gate: the town's bagman starts the run (it is not kept as a flag).
            if (enFlag == FlagCodex.FlagID._Roguelike_StartRunFromArcadia)
            {
                _EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>().InitiateRun();
                return true;
            }
            // The player house's door mat asks which house to enter (the "WhichHouse" question,
            // whose answer _Dialogue_AnswerQuery enters); the town's house cooldown, which runs
            // down outside dialogue, keeps a player still on the mat from being asked again at
            // once. No dialogue file gives the question's line, so it is blank; 60 frames is picked.
            if (enFlag == FlagCodex.FlagID._RogueLike_PlayerHouse_EnterMat)
            {
                Bagmen.ArcadiaBagman xArcadiaBagman = _EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                if (xArcadiaBagman.iEnterHouseCooldown == 0 && !xDialogueSystem.bInDialogue)
                {
                    xArcadiaBagman.iEnterHouseCooldown = 60;
                    _Dialogue_EnterCustomDialogueLine("");
                    xDialogueSystem.xCurrentDialogue.lxDialogueLines[0].lsOnScripts.Add("Query WhichHouse");
                }
                return true;
            }
            // A shadier merchant's item stepped on (its trigger's byte is the item's index) is offered for max HP (the
            // "AMAcceptShadierOffer" question, whose Yes buys the item at the merchant's current index); no dialogue
            // file gives the offer's line, so it is blank.
            if (enFlag == FlagCodex.FlagID._RoguelikeRUN_ShadierMerchant_LookItem)
            {
                _EntityMaster_GetBagmanOfType<Bagmen.ShadierMerchantInRoguelikeBagman>().byCurrentIndex = bySubTrigger;
                _Dialogue_EnterCustomDialogueLine("");
                xDialogueSystem.xCurrentDialogue.lxDialogueLines[0].lsOnScripts.Add("Query AMAcceptShadierOffer");
                return true;
            }
            // The arcade's chest challenge (MtBloomOpenChest01) is won when its chest, opened,
            // raises this flag: nothing else tells the room's timed challenge.
            if (enFlag == FlagCodex.FlagID._Roguelike_ArbitraryChallengeClear)
            {
                _EntityMaster_GetBagmanOfType<Bagmen.ArbitraryTimedRoguelikeChallenge>().Victory();
                return true;
            }
            // The arcade toy machine's fall (its room's bagman raises this 60 frames after the
            // victory) plays the machine's defeat scene.
            if (enFlag == FlagCodex.FlagID.RogueToyFactoryBossVictory)
            {
                xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._RogueLike_ToyMachineDefeated);
                return true;
            }
            // Dalbedex's feigned death (his behaviour raises this as he falls) in the arcade and the
            // arena refight plays his scene before the berserk, whose bagman step lets him be hurt.
            if (enFlag == FlagCodex.FlagID.Dalbedex_Battle_End && (CAS.GameMode == StateMaster.GameModes.RogueLike || CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel))
            {
                xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_GhostShip_DalbedexPreBerserkBreak_ArcadeMode);
                return true;
            }
            // An Arcadia build sign offers its building: the popup builds it once accepted and paid.
            if (enFlag >= FlagCodex.FlagID._Roguelike_Improvement_PlayerHouse && enFlag <= FlagCodex.FlagID._Roguelike_Improvement_BridgeBuilt)
            {
                _Input_StopAllMovement();
                _EntityMaster_AddWatcher(new Watchers.BuildInArcadiaPopupWatcher(enFlag));
                return true;
            }
            xGameSessionData.henActiveFlags.Add(enFlag);
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                xGlobalData.WorldRelevantData.henActiveFlags.Add(enFlag);
            }
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        xOut.Write((byte)34);
                        xOut.Write((int)enFlag);
                        xOut.Write(bySubTrigger);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A client asks the server to raise the flag event (coop code 19); elsewhere the event is
        /// raised here.
        /// </summary>
        public void _Trigger_SendFlagToServer(FlagCodex.FlagID enFlag, byte bySubTrigger = 0)
        {
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                _Trigger_HandleTriggerEvent(enFlag, bySubTrigger);
                return;
            }
            OutMessage xOut = _Network_CreateMessage();
            xOut.Write(NetworkMessage.MessageTypes.CoopCode);
            xOut.Write((byte)19);
            xOut.Write((ushort)enFlag);
            xOut.Write(bySubTrigger);
            _Network_SendMessage(xOut, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Updates the level's scene triggers; a client runs only those marked to run on clients.
        /// </summary>
        public void _Trigger_UpdateTriggers()
        {
            List<ITrigger> lxTriggers = new List<ITrigger>(xLevelMaster.lxSceneTriggers);
            foreach (ITrigger xTrigger in lxTriggers)
            {
                if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client || xTrigger.bRunOnClients)
                {
                    xTrigger.Update();
                }
            }
        }

        /// <summary>
        /// Turns the flag on or off in the session (and in the world flags in RogueLike); the host
        /// tells the clients to do the same (255, 34).
        /// </summary>
        public void _ToggleFlagOnClient(FlagCodex.FlagID enFlag, bool bOn)
        {
            if (bOn)
            {
                xGameSessionData.henActiveFlags.Add(enFlag);
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    xGlobalData.WorldRelevantData.henActiveFlags.Add(enFlag);
            }
            else
            {
                xGameSessionData.henActiveFlags.Remove(enFlag);
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    xGlobalData.WorldRelevantData.henActiveFlags.Remove(enFlag);
            }
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut = _Network_CreateMessage();
                xOut.Write((byte)255);
                xOut.Write((byte)34);
                xOut.Write((ushort)enFlag);
                xOut.Write(bOn);
                _Network_SendMessage(xOut, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered);
            }
        }

        #endregion

        #region Equipment

        /// <summary>
        /// Equips the item in the slot its category names (accessories go to the first free one).
        /// </summary>
        public void _Item_Equipped(ItemCodex.ItemTypes enItem, PlayerView xView, bool bSend)
        {
            Equipment.EquipSlot enSlot = __Item_GetSlotForItem(enItem, xView);
            if (enSlot == Equipment.EquipSlot.Auto)
            {
                return;
            }
            _Item_Equipped(enItem, enSlot, xView, bSend);
        }

        /// <summary>
        /// The slot the item's category names; accessories take the first free one. Auto when the
        /// item is no equipment.
        /// </summary>
        private Equipment.EquipSlot __Item_GetSlotForItem(ItemCodex.ItemTypes enItem, PlayerView xView)
        {
            if (enItem == ItemCodex.ItemTypes.Null)
            {
                return Equipment.EquipSlot.Auto;
            }
            HashSet<ItemCodex.ItemCategories> lenCat = ItemCodex.GetItemDescription(enItem).lenCategory;
            if (lenCat.Contains(ItemCodex.ItemCategories.Weapon)) return Equipment.EquipSlot.Weapon;
            if (lenCat.Contains(ItemCodex.ItemCategories.Shield)) return Equipment.EquipSlot.Shield;
            if (lenCat.Contains(ItemCodex.ItemCategories.Hat)) return Equipment.EquipSlot.Hat;
            if (lenCat.Contains(ItemCodex.ItemCategories.Facegear)) return Equipment.EquipSlot.Facegear;
            if (lenCat.Contains(ItemCodex.ItemCategories.Armor)) return Equipment.EquipSlot.Armor;
            if (lenCat.Contains(ItemCodex.ItemCategories.Shoes)) return Equipment.EquipSlot.Shoes;
            if (lenCat.Contains(ItemCodex.ItemCategories.Accessory))
                return xView.xEquipment.xAccessoryA == null || xView.xEquipment.xAccessoryB != null ? Equipment.EquipSlot.AccessoryA : Equipment.EquipSlot.AccessoryB;
            return Equipment.EquipSlot.Auto;
        }

        /// <summary>
        /// Equips new gear at once when its slot is empty (showing the auto-equip notice). False when
        /// the item is no equipment or its slot is taken.
        /// </summary>
        public bool _Item_AutoEquip(ItemCodex.ItemTypes enItem, PlayerView xView, bool bSend)
        {
            Equipment.EquipSlot enSlot = __Item_GetSlotForItem(enItem, xView);
            if (enSlot == Equipment.EquipSlot.Auto || xView.xEquipment.GetItemDescriptionBySlot(enSlot) != null)
            {
                return false;
            }
            _Item_Equipped(enItem, enSlot, xView, bSend);
            xView.xGUIStuff.SetAutoEquippedNotice(enItem, enSlot);
            return true;
        }

        /// <summary>
        /// Puts on hat and facegear together; a hat covering both slots leaves the facegear off.
        /// </summary>
        public void _Item_EquipHatAndFacegear(ItemCodex.ItemTypes enHat, ItemCodex.ItemTypes enFacegear, PlayerView xView)
        {
            _Item_Equipped(enHat, Equipment.EquipSlot.Hat, xView, false);
            if (xView.xEquipment.xHat == null || !xView.xEquipment.xHat.bDoubleSlot)
            {
                _Item_Equipped(enFacegear, Equipment.EquipSlot.Facegear, xView, false);
            }
        }

        /// <summary>
        /// Puts the item (Null empties the slot) into enSlot: real gear swaps its stat bonuses and
        /// special effects, styles only change the look, quick slots take the item. With bSend the
        /// change goes to the server, or from the host to every other player.
        /// </summary>
        public void _Item_Equipped(ItemCodex.ItemTypes enItem, Equipment.EquipSlot enSlot, PlayerView xView, bool bSend)
        {
            Equipment xEq = xView.xEquipment;
            if (enSlot >= Equipment.EquipSlot.QuickSlot1 && enSlot <= Equipment.EquipSlot.QuickSlot10)
            {
                _Item_QuickItemEquip(enItem, enSlot, xView);
            }
            else if (enSlot == Equipment.EquipSlot.Hairdo)
            {
                xEq.xHairdo = HairdoCodex.GetHairdoInfo(enItem);
            }
            else if (enSlot == Equipment.EquipSlot.HatStyle)
            {
                xEq.xHatStyle = HatCodex.GetHatInfo(enItem);
            }
            else if (enSlot == Equipment.EquipSlot.FacegearStyle)
            {
                xEq.xFacegearStyle = FacegearCodex.GetHatInfo(enItem);
            }
            else if (enSlot == Equipment.EquipSlot.ShieldStyle)
            {
                xEq.xShieldStyle = enItem == ItemCodex.ItemTypes.Null ? null : EquipmentCodex.GetShieldInfo(enItem);
            }
            else if (enSlot == Equipment.EquipSlot.WeaponStyle)
            {
                xEq.xWeaponStyle = WeaponCodex.GetWeaponInfo(enItem);
            }
            else
            {
                EquipmentInfo xOld = null;
                EquipmentInfo xNew = null;
                if (enSlot == Equipment.EquipSlot.Weapon)
                {
                    xOld = xEq.xBufferWeapon;
                    WeaponInfo xWeapon = WeaponCodex.GetWeaponInfo(enItem);
                    xEq.xWeapon = xEq.xBufferWeapon = xWeapon;
                    xNew = xWeapon;
                    if (xWeapon != null)
                    {
                        if (xWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.OneHanded) xEq.enLastOneHand = enItem;
                        else if (xWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.TwoHanded) xEq.enLastTwoHand = enItem;
                        else if (xWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.Bow) xEq.enLastBow = enItem;
                    }
                }
                else if (enSlot == Equipment.EquipSlot.Shield)
                {
                    xOld = xEq.xShield;
                    xEq.xShield = xNew = enItem == ItemCodex.ItemTypes.Null ? null : EquipmentCodex.GetShieldInfo(enItem);
                }
                else if (enSlot == Equipment.EquipSlot.Hat)
                {
                    xOld = xEq.xHat;
                    HatInfo xHat = HatCodex.GetHatInfo(enItem);
                    xEq.xHat = xHat;
                    xNew = xHat;
                    if (xHat != null && xHat.bDoubleSlot && xEq.xFacegear != null)
                    {
                        _Item_Equipped(ItemCodex.ItemTypes.Null, Equipment.EquipSlot.Facegear, xView, false);
                    }
                }
                else if (enSlot == Equipment.EquipSlot.Facegear)
                {
                    xOld = xEq.xFacegear;
                    FacegearInfo xFacegear = FacegearCodex.GetHatInfo(enItem);
                    xEq.xFacegear = xFacegear;
                    xNew = xFacegear;
                }
                else if (enSlot == Equipment.EquipSlot.Armor)
                {
                    xOld = xEq.xArmor;
                    xEq.xArmor = xNew = enItem == ItemCodex.ItemTypes.Null ? null : EquipmentCodex.GetArmorInfo(enItem);
                }
                else if (enSlot == Equipment.EquipSlot.Shoes)
                {
                    xOld = xEq.xShoes;
                    xEq.xShoes = xNew = enItem == ItemCodex.ItemTypes.Null ? null : EquipmentCodex.GetShoesInfo(enItem);
                }
                else if (enSlot == Equipment.EquipSlot.AccessoryA)
                {
                    xOld = xEq.xAccessoryA;
                    xEq.xAccessoryA = xNew = enItem == ItemCodex.ItemTypes.Null ? null : EquipmentCodex.GetAccessoryInfo(enItem);
                }
                else if (enSlot == Equipment.EquipSlot.AccessoryB)
                {
                    xOld = xEq.xAccessoryB;
                    xEq.xAccessoryB = xNew = enItem == ItemCodex.ItemTypes.Null ? null : EquipmentCodex.GetAccessoryInfo(enItem);
                }
                else
                {
                    return;
                }
                if (xOld != null)
                {
                    xView.xEntity.xBaseStats.RemoveEquipmentBonus(xOld);
                    foreach (EquipmentInfo.SpecialEffect enEffect in xOld.lenSpecialEffects)
                        xEq.lenActiveEquipmentEffects.Remove(enEffect);
                }
                if (xNew != null)
                {
                    xView.xEntity.xBaseStats.AddEquipmentBonus(xNew);
                    xEq.lenActiveEquipmentEffects.AddRange(xNew.lenSpecialEffects);
                }
            }

            if ((enSlot == Equipment.EquipSlot.Weapon || enSlot == Equipment.EquipSlot.WeaponStyle) && xEq.DisplayWeapon != null)
            {
                xWeaponAssetLibrary.LoadAssets(xEq.DisplayWeapon.enItemType);
                // A character read from its file has no view yet; its weapon is drawn once the
                // view is built (_Player_LoadAllRequiredAssets). Else its pictures go in once loaded.
                if (xView.xEntity.xRenderComponent != null)
                    System.Threading.ThreadPool.QueueUserWorkItem(_Animations_FillWeaponAnimations_Thread, xView);
            }

            if (bSend && xView == xLocalPlayer)
            {
                if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    OutMessage xOut = _Network_CreateMessage();
                    xOut.Write(NetworkMessage.MessageTypes.EquipStuffMessage);
                    xOut.Write((int)enItem);
                    xOut.Write((byte)enSlot);
                    _Network_SendMessage(xOut, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
                }
                else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    foreach (PlayerView xPlayer in dixPlayers.Values)
                    {
                        if (xPlayer != xLocalPlayer)
                        {
                            OutMessage xOut = _Network_CreateMessage();
                            xOut.Write(NetworkMessage.MessageTypes.EquipStuffMessage);
                            xOut.Write((int)enItem);
                            xOut.Write((byte)enSlot);
                            xOut.Write(xLocalPlayer.iConnectionIdentifier);
                            _Network_SendMessage(xOut, xPlayer, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the "item get" pose for the player for iDuration frames (byType picks the pose).
        /// With bSend a client tells the server, and the host tells the other players.
        /// </summary>
        public void _Item_CreateItemGetWatcher(PlayerView xView, ItemCodex.ItemTypes enItem, int iDuration = 60, byte byType = 0, bool bSend = true)
        {
            _EntityMaster_AddWatcher(new Watchers.SpecialItemGetWatcher(xView, iDuration, enItem, byType));
            if (!bSend)
            {
                return;
            }
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client && xView == xLocalPlayer)
            {
                OutMessage xOut = _Network_CreateMessage();
                xOut.Write(NetworkMessage.MessageTypes.PlayerGetsItem);
                xOut.Write(byType);
                xOut.Write((int)enItem);
                xOut.Write((ushort)iDuration);
                _Network_SendMessage(xOut, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
            }
            else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer && xPlayer != xView)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        xOut.Write((byte)87);
                        xOut.Write(xView.iConnectionIdentifier);
                        xOut.Write(byType);
                        xOut.Write((int)enItem);
                        xOut.Write((ushort)iDuration);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        #endregion

        #region Player health and money

        /// <summary>
        /// Heals the player; the host tells the clients (message 51).
        /// </summary>
        public void _Player_Heal(PlayerView xView, ushort iAmount)
        {
            if (xView.xViewStats.bIsDead)
            {
                return;
            }
            xView.xEntity.xBaseStats.HealBaseDamage(iAmount);
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        xOut.Write((byte)51);
                        xOut.Write(xView.iConnectionIdentifier);
                        xOut.Write(iAmount);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        /// <summary>
        /// Gives money to the player: the local player's purse directly, a remote player's through
        /// the host (message 94).
        /// </summary>
        public void _Money_AddToView(PlayerView xView, int iAmount)
        {
            if (xView == xLocalPlayer)
            {
                xView.xInventory.AddMoney(iAmount);
            }
            else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut = _Network_CreateMessage();
                xOut.Write((byte)94);
                xOut.Write(iAmount);
                _Network_SendMessage(xOut, xView, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
            }
        }

        #endregion

        /// <summary>
        /// Adds the bagman under key 0, the key of the level's own bagman.
        /// </summary>
        public Bagmen.Bagman _EntityMaster_AddBagman(Bagmen.Bagman xBagman)
        {
            return _EntityMaster_AddBagman(xBagman, 0);
        }

        #region Input

        /// <summary>
        /// Holds back every button of the given inputs for iDelay frames, or until it is seen up.
        /// </summary>
        public void _Input_AddDelayToButtons(LocalInputHelper xInputA, LocalInputHelper xInputB, int iDelay)
        {
            foreach (GameButton xButton in xInputA.lxAllButtons)
                xButton.iMenuExitLock = iDelay;
            foreach (GameButton xButton in xInputB.lxAllButtons)
                xButton.iMenuExitLock = iDelay;
        }

        /// <summary>
        /// Stops the local player walking: the direction buttons are let go and the entity's
        /// movement input is cleared.
        /// </summary>
        public void _Input_StopAllMovement()
        {
            xInput_Game.Up.Reset();
            xInput_Game.Right.Reset();
            xInput_Game.Down.Reset();
            xInput_Game.Left.Reset();
            InputComponent xInput = xLocalPlayer.xEntity.xInput;
            xInput.bMoveUp = xInput.bMoveRight = xInput.bMoveDown = xInput.bMoveLeft = false;
        }

        /// <summary>
        /// Whether the direction (0 up, 1 right, 2 down, 3 left) is still held on xInput.
        /// </summary>
        public bool _Input_IsDirectionStillPressed(byte byDirection, LocalInputHelper xInput)
        {
            return (byDirection == Animation.DIRECTION_UP && xInput.Up.bDown)
                || (byDirection == Animation.DIRECTION_RIGHT && xInput.Right.bDown)
                || (byDirection == Animation.DIRECTION_DOWN && xInput.Down.bDown)
                || (byDirection == Animation.DIRECTION_LEFT && xInput.Left.bDown);
        }

        /// <summary>
        /// Turns the raised shield (animations 16 to 19) to the new direction; a client tells the
        /// host (252, 5).
        /// </summary>
        public void _Input_ShieldDirChange(byte byDirection, PlayerEntity xEntity)
        {
            xEntity.byAnimationDirection = byDirection;
            xEntity.xRenderComponent.SwitchAnimation((ushort)(16 + byDirection), Animation.CancelOptions.IgnoreIfPlaying);
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                OutMessage xOut = _Network_CreateMessage();
                xOut.Write((byte)252);
                xOut.Write((byte)5);
                xOut.Write(byDirection);
                _Network_SendMessage(xOut, 7, NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// A client sends one input code of the local player to the host as a movement message.
        /// </summary>
        public void _Input_SendInput(byte bySubMessage)
        {
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            _Network_SendMessage(__Input_CreateSpellInputMessage(xLocalPlayer.xEntity, bySubMessage), SequenceChannel.Input_2, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// A client sends the host the state of its four direction buttons again (held or let go,
        /// with its position), so the host's copy of the local player catches up.
        /// </summary>
        public void _Input_ResendClientMovementView()
        {
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            GameButton[] axDirections = { xInput_Game.Up, xInput_Game.Right, xInput_Game.Down, xInput_Game.Left };
            for (int i = 0; i < axDirections.Length; i++)
            {
                byte bySubMessage = (byte)(i * 2 + (axDirections[i].bDown ? 0 : 1));
                _Network_SendMessage(__Input_CreateSpellInputMessage(xLocalPlayer.xEntity, bySubMessage), SequenceChannel.Input_2, NetDeliveryMethod.ReliableOrdered);
            }
        }

        #endregion

        #region Twilight

        /// <summary>
        /// Moves the player into twilight. For the local player a block, a level override or a
        /// place where twilight can't be entered stops it; the world is told of the shift, and the
        /// change goes to the host (or from the host to the others).
        /// </summary>
        public void EnterTwilightMode(PlayerView xView)
        {
            _Twilight_Shift(xView, true);
        }

        /// <summary>
        /// Takes the player out of twilight, like EnterTwilightMode the other way.
        /// </summary>
        public void ExitTwilightMode(PlayerView xView)
        {
            _Twilight_Shift(xView, false);
        }

        private void _Twilight_Shift(PlayerView xView, bool bEnter)
        {
            TwilightControl xTwilight = xEntityMaster.xTwilightControl;
            if (xView.xEntity.bInTwilightMode == bEnter)
            {
                return;
            }
            if (xView == xLocalPlayer)
            {
                if (xView.xEntity.iBlockTwilightTransitionsFor > 0)
                {
                    return;
                }
                if (bEnter && xTwilight.funcRunInsteadOfEnter != null)
                {
                    xTwilight.funcRunInsteadOfEnter();
                    return;
                }
                Vector2 v2Pos = xView.xEntity.xTransform.v2Pos;
                if (!xTwilight.TryShift(new Point((int)v2Pos.X, (int)v2Pos.Y), bEnter))
                {
                    return;
                }
            }
            if (bEnter)
                xView.xEntity.EnterTwilightMode();
            else
                xView.xEntity.ExitTwilightMode();
            if (xView == xLocalPlayer)
            {
                RenderMaster.TwilightTransition = bEnter ? 1 : -1;
                if (bEnter)
                    xTwilight.FadeOutRenderComponents();
                else
                    xTwilight.FadeInRenderComponents();
                foreach (IEntity xThing in new List<IEntity>(xTwilight.lxAffectedThings))
                    xThing.OnTwilightShift(bEnter);
                foreach (Enemy xEnemy in new List<Enemy>(dixEnemyList.Values))
                    xEnemy.xBehaviour.OnTwilightShift(bEnter);
                if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    OutMessage xOut = _Network_CreateMessage();
                    xOut.Write(bEnter ? NetworkMessage.MessageTypes.PlayerMovesToTwilight : NetworkMessage.MessageTypes.PlayerMovesFromTwilight);
                    _Network_SendMessage(xOut, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
                }
            }
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer && xPlayer != xView)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        xOut.Write(bEnter ? (byte)125 : (byte)126);
                        xOut.Write(xView.xEntity.byPlayerNumberOnServer);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        #endregion

        #region Player stats, cards, pets, revive

        /// <summary>
        /// Lasting stat bonuses per player (from food and the like), kept as one bonus block so they
        /// go through the same stat rules as equipment.
        /// </summary>
        public Dictionary<PlayerView, EquipmentInfo> dxPermanentStatBonuses = new Dictionary<PlayerView, EquipmentInfo>();

        public int _Player_GetCurrentPermanentStatBonus(PlayerView xView, EquipmentInfo.StatEnum enStat)
        {
            EquipmentInfo xBonus;
            int iValue;
            if (dxPermanentStatBonuses.TryGetValue(xView, out xBonus) && xBonus.deniStatChanges.TryGetValue(enStat, out iValue))
            {
                return iValue;
            }
            return 0;
        }

        /// <summary>
        /// Sets the player's lasting bonus to enStat to iValue, changing the stats by the difference.
        /// </summary>
        public void _Player_SetPermanentStatBonus(PlayerView xView, EquipmentInfo.StatEnum enStat, int iValue)
        {
            EquipmentInfo xBonus;
            if (!dxPermanentStatBonuses.TryGetValue(xView, out xBonus))
            {
                xBonus = new EquipmentInfo();
                dxPermanentStatBonuses[xView] = xBonus;
            }
            xView.xEntity.xBaseStats.RemoveEquipmentBonus(xBonus);
            xBonus.deniStatChanges[enStat] = iValue;
            xView.xEntity.xBaseStats.AddEquipmentBonus(xBonus);
        }

        /// <summary>
        /// Puts the enemy's card in the player's album; the cards that raise a stat outright give
        /// their bonus once.
        /// </summary>
        public void _Cards_AddCardBonusToPlayer(PlayerView xView, EnemyCodex.EnemyTypes enType)
        {
            if (!xView.xJournalInfo.henCardAlbum.Add(enType))
            {
                return;
            }
            EquipmentInfo xBonus = new EquipmentInfo();
            if (enType == EnemyCodex.EnemyTypes.SeasonKnight_CardEntry)
            {
                xBonus.deniStatChanges[EquipmentInfo.StatEnum.ATK] = SpellVariable.GetInt(SpellVariable.Handle.Card_SeasonKnights_ATKBonus);
                xBonus.deniStatChanges[EquipmentInfo.StatEnum.ASPD] = SpellVariable.GetInt(SpellVariable.Handle.Card_SeasonKnights_ASPDBonus);
                xBonus.deniStatChanges[EquipmentInfo.StatEnum.DEF] = SpellVariable.GetInt(SpellVariable.Handle.Card_SeasonKnights_DEFBonus);
            }
            else if (enType == EnemyCodex.EnemyTypes.SeasonMage_CardEntry)
            {
                xBonus.deniStatChanges[EquipmentInfo.StatEnum.MATK] = SpellVariable.GetInt(SpellVariable.Handle.Card_SeasonMages_MATKBonus);
                xBonus.deniStatChanges[EquipmentInfo.StatEnum.CSPD] = SpellVariable.GetInt(SpellVariable.Handle.Card_SeasonMages_CSPDBonus);
                xBonus.deniStatChanges[EquipmentInfo.StatEnum.EP] = SpellVariable.GetInt(SpellVariable.Handle.Card_SeasonMages_EPBonus);
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_Moss)
                xBonus.deniStatChanges[EquipmentInfo.StatEnum.EP] = SpellVariable.GetInt(SpellVariable.Handle.Card_Moss_MaxEPBonus);
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_Statue)
                xBonus.deniStatChanges[EquipmentInfo.StatEnum.DEF] = SpellVariable.GetInt(SpellVariable.Handle.Card_Statue_DEFBonus);
            else if (enType == EnemyCodex.EnemyTypes.GhostShip_Crabby)
                xBonus.deniStatChanges[EquipmentInfo.StatEnum.DEF] = SpellVariable.GetInt(SpellVariable.Handle.Card_Crabby_DEFIncrease);
            xView.xEntity.xBaseStats.AddEquipmentBonus(xBonus);
        }

        /// <summary>
        /// The equipped pet following the player, or null.
        /// </summary>
        public NPC _Pet_FindPetInstanceOfOwner(PlayerView xView)
        {
            foreach (NPC xNPC in dixNPCList.Values)
            {
                Behaviours.PetAI xPetAI = xNPC.xBehaviour as Behaviours.PetAI;
                if (xPetAI != null && xPetAI.bEquipped && xPetAI.xPlayerOwner == xView.xEntity)
                    return xNPC;
            }
            return null;
        }

        /// <summary>
        /// The player's pet of the given type (equipped or not), or null.
        /// </summary>
        public NPC _Pet_FindPetInstanceOfTypeAndOwner(NPCCodex.NPCTypes enType, PlayerView xView)
        {
            foreach (NPC xNPC in dixNPCList.Values)
            {
                Behaviours.PetAI xPetAI = xNPC.xBehaviour as Behaviours.PetAI;
                if (xPetAI != null && xNPC.enType == enType && xPetAI.xPlayerOwner == xView.xEntity)
                    return xNPC;
            }
            return null;
        }

        /// <summary>
        /// The first NPC of the given type in the level, or null.
        /// </summary>
        public NPC _NPC_FindByType(NPCCodex.NPCTypes enType)
        {
            foreach (NPC xNPC in dixNPCList.Values)
            {
                if (xNPC.enType == enType)
                    return xNPC;
            }
            return null;
        }

        /// <summary>
        /// Brings a fallen player back in the fight at half health, standing and with colliders
        /// restored.
        /// </summary>
        public void _Player_CombatRevivePlayer(PlayerView xView)
        {
            if (xView.xViewStats.bIsDead)
            {
                __Player_Revive(xView, 0.5f);
            }
        }

        /// <summary>
        /// Brings the player back at full health after a game over (or a time crystal).
        /// </summary>
        public void _Player_GameoverRevivePlayer(PlayerView xView)
        {
            __Player_Revive(xView, 1f);
        }

        private void __Player_Revive(PlayerView xView, float fHPPercentage)
        {
            xView.xViewStats.bIsDead = false;
            xView.xEntity.xBaseStats.Revive(fHPPercentage);
            xView.xEntity.iDeathLoop = 0;
            // Undoes what death did to the colliders, so the player blocks and is hit again.
            xView.xEntity.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
            xView.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
            _Player_RefreshView(xView);
            xView.xEntity.xRenderComponent.SwitchAnimation(xView.xEntity.byAnimationDirection, Animation.CancelOptions.RestartIfPlaying);
        }

        /// <summary>
        /// The host revives the player and tells the clients who was revived by whom (message 56).
        /// </summary>
        public void __Player_CombatRevivePlayerServerLogic(PlayerView xRevived, PlayerView xReviver)
        {
            _Player_CombatRevivePlayer(xRevived);
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    if (xPlayer != xLocalPlayer)
                    {
                        OutMessage xOut = _Network_CreateMessage();
                        xOut.Write((byte)56);
                        xOut.Write(xRevived.iConnectionIdentifier);
                        xOut.Write(xReviver.iConnectionIdentifier);
                        _Network_SendMessage(xOut, xPlayer, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        public PlayerView _Player_GetPlayerViewBySteamID(ulong ulSteamID, bool bNullAllowed = false)
        {
            foreach (PlayerView xView in dixPlayers.Values)
                if (xView.SteamID.m_SteamID == ulSteamID)
                    return xView;
            return null;
        }

        /// <summary>
        /// Every player gets the experience of defeating an enemy of that level and category.
        /// </summary>
        public void _Player_GrantEXPToAll(int iLevelOfEnemy, EnemyDescription.Category enEnemyCategory)
        {
            foreach (PlayerView xView in dixPlayers.Values)
                _Player_GrantEXPToPlayer(xView, iLevelOfEnemy, enEnemyCategory);
        }

        public bool _Player_AllPlayersHaveCard(EnemyCodex.EnemyTypes enCard)
        {
            foreach (PlayerView xView in dixPlayers.Values)
                if (!xView.xJournalInfo.henCardAlbum.Contains(enCard))
                    return false;
            return true;
        }

        /// <summary>
        /// Sets the player's phase shift shape (its colour set).
        /// </summary>
        public void _Player_ChangePhaseShiftShape(PlayerView xView, byte byShape)
        {
            xView.xEntity.byCurrentPhaseShiftShape = byShape;
        }

        /// <summary>
        /// Raises the player's bow to iLevel (mastery flag; a bow in hand is swapped for the new
        /// one). With bSend a client tells the host (coop 27), the host tells the others.
        /// </summary>
        public void _Player_SwitchBow(PlayerView xView, int iLevel, bool bSend)
        {
            FlagCodex.FlagID[] aenMastery = { FlagCodex.FlagID.BowMasteryLevel_2, FlagCodex.FlagID.BowMasteryLevel_3, FlagCodex.FlagID.BowMasteryLevel_4, FlagCodex.FlagID.BowMasteryLevel_5, FlagCodex.FlagID.BowMasteryLevel_6 };
            for (int i = 2; i <= iLevel && i <= 6; i++)
                xView.xJournalInfo.henPersonalFlags.Add(aenMastery[i - 2]);
            ItemCodex.ItemTypes enBow = iLevel <= 1 ? ItemCodex.ItemTypes._Bow_WoodenBow : (ItemCodex.ItemTypes)((int)ItemCodex.ItemTypes._Bow_WoodenBow + System.Math.Min(iLevel, 6) - 1);
            if (xView.xEquipment.xBufferWeapon != null && xView.xEquipment.xBufferWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.Bow)
                _Item_Equipped(enBow, Equipment.EquipSlot.Weapon, xView, false);
            else if (xView.xEquipment.enLastBow != ItemCodex.ItemTypes.Null)
                xView.xEquipment.enLastBow = enBow;
            if (!bSend)
            {
                return;
            }
            OutMessage xOut = _Network_CreateMessage(NetworkMessage.MessageTypes.CoopCode, false);
            xOut.Write((byte)27);
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                xOut.Write((byte)iLevel);
                _Network_SendMessage(xOut, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
            }
            else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                xOut.Write(xView.xEntity.byPlayerNumberOnServer);
                xOut.Write((byte)iLevel);
                _Network_SendMessage(xOut, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// The host plays the sound on the clients too (message 75); with no position it is an
        /// interface sound.
        /// </summary>
        public void _SoundSystem_SendSoundToClients(SoundSystem.SendableSound enSound)
        {
            _SoundSystem_SendSoundToClients(enSound, new Vector2(-20000, -20000));
        }

        public void _SoundSystem_SendSoundToClients(SoundSystem.SendableSound enSound, Vector2 v2Pos)
        {
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
            {
                return;
            }
            OutMessage xOut = _Network_CreateMessage();
            xOut.Write((byte)75);
            xOut.Write((ushort)enSound);
            xOut.Write((short)v2Pos.X);
            xOut.Write((short)v2Pos.Y);
            _Network_SendMessage(xOut, SequenceChannel.SpawnedEffects_9, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Takes items from the player: from the local inventory directly, from a remote player's
        /// through the host (message 81).
        /// </summary>
        public void _Item_Remove(ItemCodex.ItemTypes enType, PlayerView xView, ushort iAmount)
        {
            if (xView == xLocalPlayer)
            {
                xView.xInventory.RemoveItem(enType, iAmount);
            }
            else
            {
                _Inventory_RemotelyRemoveItemOnClient(xView, enType, iAmount);
            }
        }

        /// <summary>
        /// The host takes items out of a client's inventory (message 81).
        /// </summary>
        public void _Inventory_RemotelyRemoveItemOnClient(PlayerView xView, ItemCodex.ItemTypes enType, ushort iAmount)
        {
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server || xView == xLocalPlayer)
            {
                return;
            }
            OutMessage xOut = _Network_CreateMessage();
            xOut.Write((byte)81);
            xOut.Write((int)enType);
            xOut.Write(iAmount);
            _Network_SendMessage(xOut, xView, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// A challenge timer where more time is better, adjusted by perks and difficulty.
        /// </summary>
        public int _RogueLike_CalculateChallengeTimeBasedOnPerks(int iTime)
        {
            return _RogueLike_CalculateChallengeTimeBasedOnPerks(iTime, false);
        }

        /// <summary>
        /// A pin of the codex not found yet this run (broken pins left out), now counted as found;
        /// EmptySlot once all are found.
        /// </summary>
        public PinCodex.PinType _RogueLike_GetRandomPin()
        {
            List<PinCodex.PinType> lenFound = xGameSessionData.xRogueLikeSession.lenFoundBadges;
            List<PinCodex.PinType> lenLeft = PinCodex.SortedPinEntries.FindAll(enPin => !lenFound.Contains(enPin) && !PinCodex.GetInfo(enPin).bBroken);
            if (lenLeft.Count == 0)
            {
                return PinCodex.PinType.EmptySlot;
            }
            PinCodex.PinType enChosen = lenLeft[RogueLikeMode.randNonSynched.Next(lenLeft.Count)];
            lenFound.Add(enChosen);
            return enChosen;
        }

        /// <summary>
        /// Puts the pin into the player's pin place iSlot (0 to 3); with the network on, the new
        /// set of pins goes to the host, or from the host to the others.
        /// </summary>
        public void _RogueLike_EquipPin(PlayerView xView, PinCodex.PinType enPin, int iSlot)
        {
            xView.xEquipment.lenEquippedPins[iSlot] = enPin;
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.LocalOnly)
            {
                return;
            }
            OutMessage xOut = _Network_CreateMessage(NetworkMessage.MessageTypes.PlayerPerformsPinActions, false);
            xOut.Write((byte)0);
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                xOut.Write(xView.xEntity.byPlayerNumberOnServer);
            }
            for (int i = 0; i < 4; i++)
            {
                xOut.Write((ushort)xView.xEquipment.lenEquippedPins[i]);
            }
            _Network_SendMessage(xOut, SequenceChannel.EquipmentChangesOrItemUse_3, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Seals a Pillar Mountain room: every exit that the room's layout (variant 0 to 3, laid
        /// out by _RogueLike_SetupPillarMountainScene before this) opened as a zoning field gets a
        /// solid collider over it and a row of rock blockades, both held by the room's gate bag so
        /// that it opens them at the room's clear, and zoning is switched off until then.
        /// </summary>
        public void _RogueLike_PillarMountainRocks(int iVariant, Bagmen.OpenGatesAtRoomClear xBagToUse = null)
        {
            Bagmen.OpenGatesAtRoomClear xBag = xBagToUse ?? _EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtRoomClear>();
            foreach (Level.ZoningField xField in xLevelMaster.xCurrentLevel.lxZoningFields)
            {
                Rectangle recDoor = xField.recAreaLeaderBounds;
                // Picked: the collider reaches 4 pixels beyond the field, and five rocks stand
                // evenly along the field's long side.
                recDoor.Inflate(4, 4);
                xBag.AddCollider(new BoxCollider(recDoor));
                for (int i = 0; i < 5; i++)
                {
                    Vector2 v2Rock = recDoor.Width > recDoor.Height ? new Vector2(recDoor.X + recDoor.Width * (i * 2 + 1) / 10, recDoor.Center.Y) : new Vector2(recDoor.Center.X, recDoor.Y + recDoor.Height * (i * 2 + 1) / 10);
                    xBag.AddBlockadeEffect(_EffectMaster_AddEffect(new SortedAnimated(v2Rock, RogueLikeMode.GetBlockadeEffect(xGameSessionData.xRogueLikeSession.enCurrentRegion), RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }
            }
            xLevelMaster.xZoningHelper.bDisallowZoning = true;
        }

        #endregion

        /// <summary>
        /// An achievement that exists only on Steam: granted there when Steam is in use.
        /// </summary>
        public void _Trophies_AwardSteamTrophy(Trophies.TrophyTypes enType)
        {
            if (SteamworksMan.bUsingSteam)
            {
                SteamworksMan.Achieve(enType);
            }
        }

        #region Replays

        public Replay _RogueLike_Replays_LoadReplayFromFile(string sPath)
        {
            using (System.IO.BinaryReader xReader = new System.IO.BinaryReader(System.IO.File.OpenRead(sPath)))
            {
                return new Replay(xReader, false);
            }
        }

        /// <summary>
        /// One cinema entry per replay file (.are) in the folder, newest first; only the headers are
        /// read. A missing folder gives an empty list.
        /// </summary>
        public List<ShopMenu.CinemaMenu.CinemaMenuEntry> _RogueLike_Replays_CreateCinemaMenuEntriesFromDirectory(string sDirectory)
        {
            List<ShopMenu.CinemaMenu.CinemaMenuEntry> lxEntries = new List<ShopMenu.CinemaMenu.CinemaMenuEntry>();
            if (!System.IO.Directory.Exists(sDirectory))
            {
                return lxEntries;
            }
            foreach (string sFile in System.IO.Directory.GetFiles(sDirectory, "*.are"))
            {
                Replay xShell;
                using (System.IO.BinaryReader xReader = new System.IO.BinaryReader(System.IO.File.OpenRead(sFile)))
                {
                    xShell = new Replay(xReader, true);
                }
                ShopMenu.CinemaMenu.CinemaMenuEntry xEntry = new ShopMenu.CinemaMenu.CinemaMenuEntry(xShell);
                xEntry.sFullPathToReplay = sFile;
                xEntry.timeOfCreation = System.IO.File.GetCreationTime(sFile);
                lxEntries.Add(xEntry);
            }
            lxEntries.Sort((xA, xB) => xB.timeOfCreation.CompareTo(xA.timeOfCreation));
            return lxEntries;
        }

        /// <summary>
        /// Saves the replay in the favourites folder (under its file name, given one if it has
        /// none) and lists it among the cinema favourites.
        /// </summary>
        public void _RogueLike_Replays_AddToFavorites(Replay xReplay)
        {
            string sDirectory = sAppData + "Replays/Favorites/";
            System.IO.Directory.CreateDirectory(sDirectory);
            if (xReplay.sFileNameIfAny == "")
            {
                xReplay.sFileNameIfAny = System.DateTime.Now.Ticks.ToString();
            }
            string sPath = sDirectory + xReplay.sFileNameIfAny + ".are";
            using (System.IO.BinaryWriter xWriter = new System.IO.BinaryWriter(System.IO.File.Create(sPath)))
            {
                xReplay.Write(xWriter);
            }
            ShopMenu.CinemaMenu.CinemaMenuEntry xEntry = new ShopMenu.CinemaMenu.CinemaMenuEntry(xReplay);
            xEntry.sFullPathToReplay = sPath;
            xEntry.timeOfCreation = System.IO.File.GetCreationTime(sPath);
            xShopMenu.xCinemaMenu.lxFavorites.Insert(0, xEntry);
        }

        /// <summary>
        /// Starts recording the local player's run (called where a run from Arcadia starts, after
        /// the switch to its first floor, which the playback makes itself): the file's header
        /// takes what _RogueLike_Replays_PlayWaitingReplay puts back (the run's seed, perks,
        /// treats and curses, challenge, quest, pets) and the hero's looks.
        /// </summary>
        public void _RogueLike_Replays_StartRecording()
        {
            Replay xReplay = new Replay();
            Replay.ArcadeRunData xRun = xReplay.xArcadeRunData;
            GameSessionData.RogueLikeSession xSession = xGameSessionData.xRogueLikeSession;
            Equipment xEquipment = xLocalPlayer.xEquipment;
            xRun.enStartingControlMode = xInput_Game.enControlMode;
            xRun.iBaseSeed = xSession.iRunSeed;
            xRun.lenActivePerks.AddRange(new RogueLikeMode.Perks[] { xLocalPlayer.xViewStats.enPerk01, xLocalPlayer.xViewStats.enPerk02, xLocalPlayer.xViewStats.enPerk03 });
            xRun.lenCursesTreats.AddRange(new RogueLikeMode.TreatsCurses[] { CAS.WorldRogueLikeData.enCurseTreatSlot01, CAS.WorldRogueLikeData.enCurseTreatSlot02, CAS.WorldRogueLikeData.enCurseTreatSlot03 });
            xRun.enBishopChallenge = xSession.enBishopChallengeActive;
            foreach (Inventory.EquippedPotion xPotion in xLocalPlayer.xInventory.lxEquippedPotions)
            {
                xRun.lenStartingPotions.Add(xPotion.enType);
            }
            xRun.henActiveFlags = new HashSet<FlagCodex.FlagID>(CAS.WorldRogueLikeData.henActiveFlags);
            xRun.enActiveQuest = CAS.WorldRogueLikeData.enActiveQuest;
            xRun.lenCompletedQuests = new List<Quests.QuestCodex.QuestID>(CAS.WorldRogueLikeData.lenCompletedQuests);
            xRun.enHair = xEquipment.xHairdo.enItemType;
            xRun.enStyleHat = xEquipment.xHatStyle != null ? xEquipment.xHatStyle.enItemType : ItemCodex.ItemTypes.Null;
            xRun.enStyleFacegear = xEquipment.xFacegearStyle != null ? xEquipment.xFacegearStyle.enItemType : ItemCodex.ItemTypes.Null;
            xRun.xClothingSet = new PlayerPalette.ClothingSet(xEquipment.xClothingSet);
            // The pet counts are those IsRoamingPetsAtMaximum reads outside a replay.
            byte byAmountLevel = 1;
            xSession.dibyPetAmountLevel.TryGetValue(xLocalPlayer.iConnectionIdentifier, out byAmountLevel);
            xRun.iMaxPets = (ushort)(SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_AllowedPetsPerLevel) * System.Math.Max((int)byAmountLevel, 1));
            if (xSession.dxdPetsInTown.ContainsKey(xLocalPlayer))
            {
                foreach (ushort iAmount in xSession.dxdPetsInTown[xLocalPlayer].Values)
                {
                    xRun.iPetsAtStart += iAmount;
                }
            }
            xRun.iOrganicNPCSpawnCooldown = (ushort)xSession.iRoomsToBeatBeforeOrganicNewNPCSpawn;
            xReplay.sCharacterName = xLocalPlayer.sNetworkNickname;
            xInput_Game.xRecordingReplay = xReplay;
        }

        /// <summary>
        /// Ends the recording where the run ends (its game over) and writes it where the cinema
        /// reads replays: Replays/Recent, and Replays/Highscore too when the run beat the high
        /// score; it becomes the session's last run replay.
        /// </summary>
        public void _RogueLike_Replays_EndRecording(bool bBeatHighScore)
        {
            Replay xReplay = xInput_Game.xRecordingReplay;
            xInput_Game.xRecordingReplay = null;
            if (xReplay.xCurrentFrameRecording.HasInput)
            {
                xReplay.ForceRecord();
            }
            Replay.ArcadeRunData xRun = xReplay.xArcadeRunData;
            xRun.enEndOfRecord_VisibleHat = xLocalPlayer.xEquipment.DisplayHat != null ? xLocalPlayer.xEquipment.DisplayHat.enItemType : ItemCodex.ItemTypes.Null;
            xRun.enEndOfRecord_VisibleFacegear = xLocalPlayer.xEquipment.DisplayFacegear != null ? xLocalPlayer.xEquipment.DisplayFacegear.enItemType : ItemCodex.ItemTypes.Null;
            xRun.iEndOfRecord_Score = xGameSessionData.xRogueLikeSession.iScore;
            xRun.byEndOfRecord_Floor = (byte)xGameSessionData.xRogueLikeSession.iCurrentFloor;
            xReplay.sFileNameIfAny = System.DateTime.Now.Ticks.ToString();
            List<string> lsFolders = new List<string> { "Replays/Recent/" };
            if (bBeatHighScore)
            {
                lsFolders.Add("Replays/Highscore/");
            }
            foreach (string sFolder in lsFolders)
            {
                System.IO.Directory.CreateDirectory(sAppData + sFolder);
                using (System.IO.BinaryWriter xWriter = new System.IO.BinaryWriter(System.IO.File.Create(sAppData + sFolder + xReplay.sFileNameIfAny + ".are")))
                {
                    xReplay.Write(xWriter);
                }
            }
            xReplay.sFullPathIfAny = sAppData + lsFolders[0] + xReplay.sFileNameIfAny + ".are";
            xGameSessionData.xRogueLikeSession.xLastRunReplay = xReplay;
        }

        /// <summary>
        /// Deletes the replay's file from the favourites folder and takes it off the favourites list.
        /// </summary>
        public void _RogueLike_Replays_RemoveFromFavorites(Replay xReplay)
        {
            string sPath = sAppData + "Replays/Favorites/" + xReplay.sFileNameIfAny + ".are";
            if (System.IO.File.Exists(sPath))
            {
                System.IO.File.Delete(sPath);
            }
            xShopMenu.xCinemaMenu.lxFavorites.RemoveAll(xEntry => xEntry.xAssociatedReplay != null && xEntry.xAssociatedReplay.sFileNameIfAny == xReplay.sFileNameIfAny);
        }

        #endregion

        #region Interaction

        /// <summary>
        /// The action button used on what the player stands at: the fishing plate that marks the
        /// player (xOnFishplate) casts, else an interactable (not a plate) whose interaction area
        /// the player touches, else an interactable NPC's (not while the NPC interaction cooldown
        /// runs). Clients ask the host, and a client's talk opens its own dialogue, as no message
        /// brings one from the host. True when something took the press.
        /// </summary>
        public bool _Interaction_CheckActionOverrides(PlayerView xView)
        {
            if (xView.xViewStats.bIsDead)
            {
                return false;
            }
            if (xView.xEntity.xOnFishplate != null)
            {
                xView.xEntity.xOnFishplate.PlayerAction();
                return true;
            }
            Collider colPlayer = xView.xEntity.xCollisionComponent.xMovementCollider;
            foreach (DynamicEnvironment xDyn in new List<DynamicEnvironment>(xEntityMaster.dixDynamicEnvironment.Values))
            {
                InteractableDynamic xInteractable = xDyn as InteractableDynamic;
                if (xInteractable == null || xInteractable.bIsPlate || xInteractable.colInteractCollider == null || !xCollisionMaster.TryCollision(xInteractable.colInteractCollider, colPlayer))
                {
                    continue;
                }
                if (xInteractable.bEnforceDirection && Utility.ConvertV2DirectionToClosestAnimationDirection(xInteractable.xTransform.v2Pos - xView.xEntity.xTransform.v2Pos) != xView.xEntity.byAnimationDirection)
                {
                    continue;
                }
                _Interaction_InteractWith(xView, xInteractable);
                return true;
            }
            foreach (NPC xNPC in new List<NPC>(dixNPCList.Values))
            {
                if (NPC.GlobalNPCInteractionCooldown > 0 || !xNPC.bIsInteractable || xNPC.colInteractCollider == null || !xCollisionMaster.TryCollision(xNPC.colInteractCollider, colPlayer))
                {
                    continue;
                }
                if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    OutMessage xOut = _Network_CreateMessage();
                    xOut.Write(NetworkMessage.MessageTypes.TalkRequest);
                    xOut.Write(xNPC.iID);
                    _Network_SendMessage(xOut, SequenceChannel.NPC_6, NetDeliveryMethod.ReliableOrdered);
                }
                _NPC_Interact(xView, xNPC);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The player uses the interactable: a client asks the host, which uses it and tells its
        /// clients (43).
        /// </summary>
        public void _Interaction_InteractWith(PlayerView xView, InteractableDynamic xInteractable)
        {
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                OutMessage xOut = _Network_CreateMessage();
                xOut.Write(NetworkMessage.MessageTypes.DynamicInteractedWith);
                xOut.Write(xInteractable.iID);
                _Network_SendMessage(xOut, SequenceChannel.DynamicAdvanced_13, NetDeliveryMethod.ReliableOrdered);
                return;
            }
            xInteractable.InteractedWith(xView);
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut = _Network_CreateMessage();
                xOut.Write((byte)43);
                xOut.Write(xInteractable.iID);
                xOut.Write(xView.iConnectionIdentifier);
                _Network_SendMessage(xOut, SequenceChannel.DynamicAdvanced_13, NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// The plates the local player has set off and not yet stepped off.
        /// </summary>
        private List<InteractableDynamic> lxPlatesStoodOn = new List<InteractableDynamic>();

        /// <summary>
        /// A plate works by standing on it: a living player who steps into a plate's area (facing
        /// it, where the plate enforces a direction) uses it once, and again only after stepping off.
        /// </summary>
        public void _Interaction_CheckPlates(PlayerView xView)
        {
            if (xView.xViewStats.bIsDead)
            {
                return;
            }
            Collider colPlayer = xView.xEntity.xCollisionComponent.xMovementCollider;
            List<InteractableDynamic> lxStillOn = new List<InteractableDynamic>();
            foreach (DynamicEnvironment xDyn in new List<DynamicEnvironment>(xEntityMaster.dixDynamicEnvironment.Values))
            {
                InteractableDynamic xPlate = xDyn as InteractableDynamic;
                if (xPlate == null || !xPlate.bIsPlate || xPlate.colInteractCollider == null || !xCollisionMaster.TryCollision(xPlate.colInteractCollider, colPlayer))
                {
                    continue;
                }
                if (!lxPlatesStoodOn.Contains(xPlate))
                {
                    if (xPlate.bEnforceDirection && Utility.ConvertV2DirectionToClosestAnimationDirection(xPlate.xTransform.v2Pos - xView.xEntity.xTransform.v2Pos) != xView.xEntity.byAnimationDirection)
                    {
                        continue;
                    }
                    _Interaction_InteractWith(xView, xPlate);
                }
                lxStillOn.Add(xPlate);
            }
            lxPlatesStoodOn = lxStillOn;
        }

        /// <summary>
        /// Sends away every summon the entity has out.
        /// </summary>
        public void _Player_UnsummonAll(PlayerEntity xOwner)
        {
            foreach (ISpellInstance xSpell in xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xSpell.xSpellOwner == xOwner && xSpell.enSubType == ISpellInstance.SubType.Summon)
                {
                    xSpell.bToBeDestroyed = true;
                }
            }
        }

        /// <summary>
        /// True when every player stands within fRange of v2Pos, or at most iAllowedAbsent do not.
        /// </summary>
        public bool _Interaction_CheckIfEveryoneIsHere(Vector2 v2Pos, float fRange, int iAllowedAbsent)
        {
            int iAbsent = 0;
            foreach (PlayerView xView in dixPlayers.Values)
            {
                if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, v2Pos) > fRange)
                {
                    iAbsent++;
                }
            }
            return iAbsent <= iAllowedAbsent;
        }

        /// <summary>
        /// The player talks to the NPC: it turns to the player (its standing animation for that
        /// direction) if it should, its behaviour answers (on the host or an offline game, which a
        /// client asks with TalkRequest), and the local player's talk opens the
        /// NPC's dialogue: a run's bet man (the bishop a room places as NPC 50000) proposes the
        /// floor's bet; an Arcadia NPC with a service opens it; no file names what the others say,
        /// so their dialogue is the one named by their type.
        /// </summary>
        public void _NPC_Interact(PlayerView xView, NPC xNPC)
        {
            if (xNPC.bLookAtPlayerAtInteraction)
            {
                byte byDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(xView.xEntity.xTransform.v2Pos - xNPC.xTransform.v2Pos);
                xNPC.xRenderComponent.SwitchAnimation((ushort)(xNPC.iIdleStandAnimationQuadStart + byDirection), Animation.CancelOptions.IgnoreIfPlaying);
            }
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                xNPC.xBehaviour.OnNPCInteraction(xView);
            if (xView != xLocalPlayer)
            {
                return;
            }
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && xNPC.iID == 50000)
            {
                _NPCInteraction_EnterBetmanDialogue();
            }
            // The run's nurse (NPC 50001) asks whether to buy medicine or be healed (the "MedicineOrHealing" question,
            // whose answers _Dialogue_AnswerQuery takes); no dialogue file gives the question's line, so it is blank. The
            // press that talked is not taken again as the answer, as a world dialogue's opening press is not.
            else if (CAS.GameMode == StateMaster.GameModes.RogueLike && xNPC.enType == NPCCodex.NPCTypes.RogueLike_Nurse)
            {
                _Dialogue_EnterCustomDialogueLine("");
                xDialogueSystem.xCurrentDialogue.lxDialogueLines[0].lsOnScripts.Add("Query MedicineOrHealing");
                xInput_Menu.Action.bPressed = false;
            }
            else if (!_NPCInteraction_OpenArcadiaService(xNPC))
            {
                _Dialogue_EnterWorldDialogue(xNPC.enType.ToString(), false, "");
            }
        }

        #endregion

        #region Special conditions

        /// <summary>
        /// Draws the texture at sTexture (from the region's content) on top of the render component,
        /// following its transform, pivoted at v2Origin.
        /// </summary>
        public void _SpecialConditions_AttachSprite(RenderComponent xRenderComponent, string sTexture, Vector2 v2Origin)
        {
            StaticRenderComponent xSprite = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(sTexture), xRenderComponent.xTransform);
            xSprite.v2Offset = v2Origin;
            xSprite.bRegistered = true;
            xRenderComponent.lxChainRender.Add(xSprite);
        }

        /// <summary>
        /// Shows the icon effect at v2IconPos while the local player stands in recArea (on collider
        /// layer iLayer); standing in recSuperArea keeps it showing for a while.
        /// </summary>
        public ShowArbitraryIconTrigger _SpecialConditions_AddArbitraryIndicatorIcon(Vector2 v2IconPos, Rectangle recArea, SortedAnimated.SortedAnimatedEffects enIcon, int iLayer, Rectangle recSuperArea)
        {
            BoxCollider colArea = new BoxCollider(recArea);
            colArea.ibitLayers = Utility.CreateIntMask(iLayer);
            ShowArbitraryIconTrigger xTrig = new ShowArbitraryIconTrigger(v2IconPos, colArea, enIcon);
            xTrig.AddSuperTriggerCollider(new BoxCollider(recSuperArea));
            xLevelMaster.lxSceneTriggers.Add(xTrig);
            return xTrig;
        }

        /// <summary>
        /// An ambient bird of a random colour (black, brown or white) at v2Pos.
        /// </summary>
        public DynamicEnvironment _SpecialConditions_AddRandomHappyBird(Vector2 v2Pos, float fHeightBonus, int iCollisionLayer)
        {
            DynamicEnvironmentCodex.ObjectTypes[] aenBirds = { DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Black, DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Brown, DynamicEnvironmentCodex.ObjectTypes.AmbientBird_White };
            return _EntityMaster_AddNonReferentialDynamicEnvironment(aenBirds[randomInVisual.Next(aenBirds.Length)], v2Pos, fHeightBonus, iCollisionLayer);
        }

        /// <summary>
        /// Puts a small school of ambient fish swimming around v2Pos (variant 0 small fish, else big).
        /// </summary>
        public void _SpecialConditions_AddFiskeStim(Vector2 v2Pos, int iVariant)
        {
            DynamicEnvironmentCodex.ObjectTypes enFish = iVariant == 0 ? DynamicEnvironmentCodex.ObjectTypes.AmbientFish_Small : DynamicEnvironmentCodex.ObjectTypes.AmbientFish_Big;
            for (int i = 0; i < 3; i++)
            {
                Vector2 v2Offset = new Vector2(randomInVisual.Next(-8, 9), randomInVisual.Next(-6, 7));
                AmbientFish xFish = _EntityMaster_AddDynamicEnvironment(enFish, v2Pos + v2Offset) as AmbientFish;
                xFish.SetInfo(60 + randomInVisual.Next(40), randomInVisual.Next(2) == 0, 0.15f);
            }
        }

        #endregion
    }
}
