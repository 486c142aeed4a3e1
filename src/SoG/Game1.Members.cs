using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Triggers

        /// <summary>
        /// Raises a flag event: the flag becomes active in the session, and a host passes the event
        /// on to its clients (message 34). Returns true when the event was handled.
        /// </summary>
        public bool _Trigger_HandleTriggerEvent(FlagCodex.FlagID enFlag, byte bySubTrigger = 0)
        {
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
        public void _Trigger_SendFlagToServer(FlagCodex.FlagID enFlag, byte bySubTrigger)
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

        #endregion

        #region Equipment

        /// <summary>
        /// Equips the item in the slot its category names (accessories go to the first free one).
        /// </summary>
        public void _Item_Equipped(ItemCodex.ItemTypes enItem, PlayerView xView, bool bSend)
        {
            Equipment.EquipSlot enSlot = Equipment.EquipSlot.Auto;
            if (enItem != ItemCodex.ItemTypes.Null)
            {
                HashSet<ItemCodex.ItemCategories> lenCat = ItemCodex.GetItemDescription(enItem).lenCategory;
                if (lenCat.Contains(ItemCodex.ItemCategories.Weapon)) enSlot = Equipment.EquipSlot.Weapon;
                else if (lenCat.Contains(ItemCodex.ItemCategories.Shield)) enSlot = Equipment.EquipSlot.Shield;
                else if (lenCat.Contains(ItemCodex.ItemCategories.Hat)) enSlot = Equipment.EquipSlot.Hat;
                else if (lenCat.Contains(ItemCodex.ItemCategories.Facegear)) enSlot = Equipment.EquipSlot.Facegear;
                else if (lenCat.Contains(ItemCodex.ItemCategories.Armor)) enSlot = Equipment.EquipSlot.Armor;
                else if (lenCat.Contains(ItemCodex.ItemCategories.Shoes)) enSlot = Equipment.EquipSlot.Shoes;
                else if (lenCat.Contains(ItemCodex.ItemCategories.Accessory))
                    enSlot = xView.xEquipment.xAccessoryA == null || xView.xEquipment.xAccessoryB != null ? Equipment.EquipSlot.AccessoryA : Equipment.EquipSlot.AccessoryB;
            }
            if (enSlot == Equipment.EquipSlot.Auto)
            {
                return;
            }
            _Item_Equipped(enItem, enSlot, xView, bSend);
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
                xWeaponAssetLibrary.SetPRCWeapon(xView.xEntity.xRenderComponent, xEq.DisplayWeapon.enItemType);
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
