using System;
using Microsoft.Xna.Framework;
using SoG;
using System.Collections.Generic;

namespace CutsceneEvents
{
    /// <summary>
    /// Sets an item to have a certain amount in the player's inventory
    /// </summary>
    public class SetItemAmount : CutsceneEvent
    {
        private ItemCodex.ItemTypes enItem;
        private int iAmount;
        private bool bServerOnly;

        public SetItemAmount(ItemCodex.ItemTypes enItem, int iAmount, bool bServerOnly)
        {
            this.enItem = enItem;
            this.iAmount = iAmount;
            this.bServerOnly = bServerOnly;
        }

        public override void OnEnter()
        {
            // With bServerOnly set, clients skip the change so only the host or server applies it.
            if (bServerOnly && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                //don't do anything
            }
            else
            {
                // Sets an absolute amount, not an increment.
                CAS.LocalPlayer.xInventory.SetItemAmount(enItem, iAmount);
            }
            bToBeDestroyed = true;
        }
    }

    /// <summary>
    /// When called, adds an item pickup display on top of the player's head
    /// </summary>
    public class ShowItemPickedUp : CutsceneEvent
    {
        private ItemCodex.ItemTypes enItem;
        private int iAmount;

        public ShowItemPickedUp(ItemCodex.ItemTypes enItem, int iAmount = 1)
        {
            this.enItem = enItem;
            this.iAmount = iAmount;
        }

        public override void OnEnter()
        {
            ItemDescription iDesc = ItemCodex.GetItemDescription(enItem);
            // The translation check tells the display whether the item name has a translation.
            ItemPickupInfoDisplay iToAdd = new ItemPickupInfoDisplay(iDesc.txDisplayImage, iDesc.sFullName, iAmount, 1, CAS.TranslationExists("Items", iDesc.sNameLibraryHandle));

            CAS.LocalPlayer.xGUIStuff.lxPickedUpItems.Add(iToAdd);

            bToBeDestroyed = true;
        }
    }

    /// <summary>
    /// This gives a specific item to the player.
    /// </summary>
    public class GiveItemEvent : CutsceneEvent
    {
        private ItemCodex.ItemTypes enItem;
        public GiveItemEvent(ItemCodex.ItemTypes enItem)
        {
            this.enItem = enItem;
        }

        public override void OnEnter()
        {
            // Only items in the cutscene's grant-on-skip list may be given, and each is removed
            // once given, so a listed item is given once.
            bool bAvailableToGrant = Program.GetTheGame().xCutsceneMaster.xActiveCutscene.lenItemGrantOnSkip.Contains(enItem);
            if (bAvailableToGrant)
            {
                bToBeDestroyed = true;

                Program.GetTheGame()._Item_PickUp(enItem, Program.GetTheGame().xLocalPlayer, true);
                Program.GetTheGame().xCutsceneMaster.xActiveCutscene.lenItemGrantOnSkip.Remove(enItem);
            }
            else
            {
                // A refused item leaves the event undestroyed, so it is not retried.
                Program.GetTheGame().Log("Woopsiedoopsie! Tried to add " + enItem.ToString() + " in a cutscene, but it wasn't in that scene's approved list! Shame on you (or me)!");
            }
        }
    }

    /// <summary>
    /// This event lets the game know that the currently playing cutscene is allowed to be skipped.
    /// </summary>
    public class AllowCutsceneSkipEvent : EntityEvent
    {
        public override void OnEnter()
        {
            bToBeDestroyed = true;
            // Takes effect on the active cutscene, whatever event in it comes next.
            SoG.Program.GetTheGame().xCutsceneMaster.xActiveCutscene.bUnskippable = false;
        }
    }
}
