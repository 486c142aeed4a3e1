/*
 * A potted plant in a player's house that either yields an item or takes one to be planted, then
 * replaces itself with another housing item. The owner's interaction opens a world dialogue.
 * HarvestOrPlant destroys this object and puts enReplaceHousingItemWithThis in the same cell; on
 * the owner's machine it also changes the inventory, saves, and broadcasts message kind 0. Other
 * machines run HarvestOrPlant when that message arrives, and the server relays it. CreatePlant
 * builds the pot and animated plant visuals, which OnDestroy releases.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#region Aditional Using
using System.IO;
#endregion

namespace SoG
{
    public class Housing_HarvestablePlant : DynamicEnvironment
    {
        #region Members
        public HousingItem xOwnerItem;

        public DelegateInteractionTrigger xInteractTrigger;
        /// <summary>
        /// Dialogue id passed to the world dialogue when interaction succeeds.
        /// </summary>
        public String sDialogueToDisplayOnSuccess = "";

        /// <summary>
        /// True means harvesting gives one enRelatedItem; false means planting consumes one.
        /// </summary>
        public bool bHarvestable;
        public ItemCodex.ItemTypes enRelatedItem;
        /// <summary>
        /// Housing item type that takes this plant's cell in HarvestOrPlant.
        /// </summary>
        public ItemCodex.ItemTypes enReplaceHousingItemWithThis;

        public StaticRenderComponent rcBase;
        public SortedAnimated xPlant;

        public bool bAwaitingReply;
        public int iCounter;
        #endregion

        #region Methods
        public void OnInteractedWith(PlayerView xPlayer)
        {
            if (xOwnerItem.xOwnerHouse.xOwningPlayer != CAS.LocalPlayer) { return; }

            // Planting needs at least one enRelatedItem in the inventory. Otherwise interaction
            // does nothing.
            if (!bHarvestable)
            {
                if (CAS.LocalPlayer.xInventory.GetAmount(enRelatedItem) > 0)
                {
                    bAwaitingReply = true;
                    Program.game._Dialogue_EnterWorldDialogue(sDialogueToDisplayOnSuccess, false, "EvergrindCity");
                }
            }
            else
            {
                bAwaitingReply = true;
                Program.game._Dialogue_EnterWorldDialogue(sDialogueToDisplayOnSuccess, false, "EvergrindCity");
            }
        }

        public override void Setup()
        {
            base.Setup();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (xInteractTrigger != null) { xInteractTrigger.bToBeDestroyed = true; }
            if (xPlant != null) { xPlant.bToBeDestroyed = true; }
            // The base render component was registered by CreatePlant, so it is unregistered here.
            if (rcBase != null) { rcBase.Unregister(); }
        }

        public void CreatePlant()
        {
            // A non-null rcBase means the visuals already exist; this guard prevents a second
            // registration.
            if (rcBase != null) { return; }
            SortedAnimated sortedAnimated = null;

            Dictionary<ushort, Animation> animAnimations = new Dictionary<ushort, Animation>();
            // Only these two item types get visuals. Any other type leaves rcBase and xPlant null.
            if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_Decoration_CompletedPlant_OneHandWeaponPlant_Empty
                || xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_OneHandWeaponPlant)
            {
                rcBase = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/PotBladePlant"), xTransform);
                rcBase.v2Offset = new Vector2(0, 6);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(rcBase);

                // The empty pot gets only the base; the completed plant also gets the animated
                // blade sprite.
                if (xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_CompletedPlant_OneHandWeaponPlant)
                {
                    animAnimations[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/PlantBlade"), new Vector2(9, 21), 4, 10, 18, 22, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
                    sortedAnimated = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, animAnimations));
                    sortedAnimated.bDestroyAtEnd = false;
                    sortedAnimated.xRenderComponent.v2OffsetRenderPos += new Vector2(10, -1);
                    // Sharing this object's transform makes the sprite follow the plant.
                    sortedAnimated.xRenderComponent.xTransform = xTransform;
                    sortedAnimated.xRenderComponent.fVirtualHeight = 8;
                    // A random start tick keeps several plants from animating in step. The inner
                    // Next picks a frame below iEndFrame, which is multiplied by 4 ticks, and the
                    // outer Next picks a tick below that product.
                    sortedAnimated.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(4 * CAS.RandomInVisual.Next(animAnimations[0].iEndFrame));
                }
            }

            xPlant = sortedAnimated;
        }

        #region Network
        public void CreateAndSendMessage(byte byMain, int iSub)
        {
            // Clients other than the owner never send. The owner's client changes are forwarded by the server from
            // OnAdvancedNetworkMessage.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && xOwnerItem.xOwnerHouse.xOwningPlayer != CAS.LocalPlayer) { return; }
            OutMessage xOutMessage = CreateMessage();
            xOutMessage.Write(byMain);
            xOutMessage.Write(iSub);
            SendMessage(xOutMessage);
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // The owner already ran HarvestOrPlant, so a relayed copy is ignored.
            if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer) { return; }


            byte byMain = msg.ReadByte();
            int iSub = msg.ReadInt32();
            // Kind 0 is the only action, and iSub is not used.
            if (byMain == 0) { HarvestOrPlant(); }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                CreateAndSendMessage(byMain, iSub);
            }
        }
        #endregion

        /// <summary>
        /// Runs on every machine. Inventory changes land on CAS.LocalPlayer only on the owner's
        /// machine, and only the owner saves and sends.
        /// </summary>
        public void HarvestOrPlant()
        {
            // This object goes away because a new housing item replaces it in the same cell.
            bToBeDestroyed = true;

            ItemCodex.ItemTypes enRelatedItem_d = enReplaceHousingItemWithThis;

            xOwnerItem.xOwnerHouse.RemoveItem(xOwnerItem.pOwnerCell, false);
            HousingItem xNewItem = HousingItemCodex.GetBasicInstance(enRelatedItem_d);
            xNewItem.SetBasicInfo(xOwnerItem.xOwnerHouse, xOwnerItem.pOwnerCell);
            xNewItem.Create(true);
            xOwnerItem.xOwnerHouse.AddItem(xOwnerItem.pOwnerCell, xNewItem);
            // Only the owner persists the house change.
            if (xOwnerItem.xOwnerHouse.xOwningPlayer == CAS.LocalPlayer) { xOwnerItem.xOwnerHouse.xHouseBagman.SaveAndSendSoon(4); }

            if (bHarvestable && xOwnerItem.xOwnerHouse.xOwningPlayer == CAS.LocalPlayer)
            {
                // Harvest adds the related item to the owner's inventory and shows the item-get
                // notice.
                Program.game._Item_PickUp(enRelatedItem, CAS.LocalPlayer, true);
                Program.game._Item_CreateItemGetWatcher(CAS.LocalPlayer, enRelatedItem, 120, 0);
            }
            else if (xOwnerItem.xOwnerHouse.xOwningPlayer == CAS.LocalPlayer)
            {
                // Planting uses up one item. If that was the last copy and it is equipped, it is
                // unequipped so the player is not left with gear they no longer hold.
                CAS.LocalPlayer.xInventory.RemoveItem(enRelatedItem, 1);
                if (CAS.LocalPlayer.xInventory.GetAmount(enRelatedItem) == 0 && CAS.LocalPlayer.xEquipment.IsItemEquipped(enRelatedItem))
                {
                    Program.game.xShopMenu.UnequipItemByDescription(ItemCodex.GetItemDescription(enRelatedItem));
                }
            }

            if (xOwnerItem.xOwnerHouse.xOwningPlayer == CAS.LocalPlayer) { CreateAndSendMessage(0, 0); }
        }
        #endregion

        /// <summary>
        /// Nothing changes per frame; all work happens on interaction and messages.
        /// </summary>
        public override void Update()
        {

        }
    }
}
