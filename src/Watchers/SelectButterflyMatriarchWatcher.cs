/*
 * Shows a 3 by 3 grid of item icons, eight butterfly key items and one invisible item, and passes
 * the chosen index on to the butterfly pheromone effect. OnAdd fills the item list, registers
 * Render for GUI drawing and takes over menu input. Update fades the panel in and out over ten
 * steps each, and ProcessInput accepts input only between the two fades. On confirm, the choice is
 * applied directly for the local player, or sent as a remote request when this game is a network
 * client. Confirming, cancelling or a running cutscene all start the fade-out, which ends the
 * current dialogue when it finishes.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Watchers
{
    public class SelectButterflyMatriarchWatcher : Watcher, ICanHazInput
    {
        private int iAppearCounter;
        private int iClosingCounter;

        public DelegateRenderComponent delRender;

        /// <summary>
        /// Grid index from 0 to 8, read row by row; the column is iSelection % 3 and the row is
        /// iSelection / 3.
        /// </summary>
        public int iSelection;

        /// <summary>
        /// Filled by OnAdd in grid order; Render reads exactly nine entries.
        /// </summary>
        public List<ItemDescription> lxDescs = new List<ItemDescription>();

        public SelectButterflyMatriarchWatcher()
        {
        }

        public void Render(SpriteBatch spriteBatch)
        {
            Vector2 v2 = new Vector2(0, 0);
            if (iAppearCounter > 0)
                v2.Y = (int)(1f / iAppearCounter * 20f);
            if (iClosingCounter > 0)
                v2.Y = (int)(iClosingCounter / 10f * 10f);

            Vector2 v2Pos = new Vector2(247, 51) + v2;

            Vector2 v2ItemsStart = new Vector2(263, 139);
            Rectangle rect = new Rectangle(238, 117, 163, 135);
            GUI.RenderBoxTypeA(spriteBatch, delRender.fAlpha, rect);

            for (int i = 0; i < 9; i++)
            {
                ItemDescription desc = lxDescs[i];
                // Cells are 56 pixels apart across and 45 pixels down. For example, index 5 is
                // column 2, row 1, drawn at (263 + 112, 139 + 45) = (375, 184).
                Vector2 v2Render = v2ItemsStart + new Vector2((i % 3) * 56, (i / 3) * 45);
                Texture2D tx = i == iSelection ? InGameMenu.txItemFrame_Selected : InGameMenu.txItemFrame_NotSelected;
                Texture2D txItem = desc.txDisplayImage;

                spriteBatch.Draw(tx, v2Render, null, Color.White * delRender.fAlpha, 0, Utility.PointToVector2(tx), delRender.fScale, SpriteEffects.None, 0f);
                // the frame around items

                if (iSelection == i)
                {
                    spriteBatch.Draw(InGameMenu.txItemFrame_SelectedFrame, v2Render, null, Color.White * delRender.fAlpha, 0, Utility.PointToVector2(InGameMenu.txItemFrame_SelectedFrame), delRender.fScale, SpriteEffects.None, 0f);
                }
                spriteBatch.Draw(txItem, v2Render, null, Color.White * delRender.fAlpha, 0, Utility.PointToVector2(txItem), delRender.fScale, SpriteEffects.None, 0f);
            }
        }

        public override void OnAdd()
        {
            // The list is filled before the render delegate is registered, so the first Render
            // call already finds all nine entries. This order decides each butterfly's grid cell
            // and the index sent on confirm.
            lxDescs.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._KeyItem_BigButterfly_Blue));
            lxDescs.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._KeyItem_BigButterfly_Green));
            lxDescs.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._KeyItem_BigButterfly_Magenta));
            lxDescs.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._KeyItem_BigButterfly_Pink));
            lxDescs.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._KeyItem_BigButterfly_Purple));
            lxDescs.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._KeyItem_BigButterfly_Red));
            lxDescs.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._KeyItem_BigButterfly_Teal));
            lxDescs.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes._KeyItem_BigButterfly_Yellow));
            lxDescs.Add(ItemCodex.GetItemDescription(ItemCodex.ItemTypes.INVISIBLE));

            delRender = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);

            delRender.fAlpha = 0;
            iAppearCounter = 1;
            Program.game.xStolenInput = this;
            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
        }

        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            if (iClosingCounter <= 0 && iAppearCounter <= -1)
            {
                // A running cutscene starts the fade-out.
                if (Program.game.xCutsceneMaster.bInCutscene)
                    iClosingCounter = 1;

                if (xMenuInput.Action.bPressed)
                {
                    // On a host or in single player the selected index goes straight to the local
                    // player. A client instead sends a request-type byte and then the index,
                    // reliably and in order.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        _Ridiculon_ButterflyPheromones.ChangeOrCreate(CAS.LocalPlayer, (byte)iSelection);
                    }
                    else
                    {
                        OutMessage outMessage1 = Program.game._Network_CreateMessage(NetworkMessageType.RemoteRequest, true);
                        outMessage1.Write((byte)RequestType.ButterflyMatriarch);
                        outMessage1.Write((byte)iSelection);
                        Program.game._Network_SendMessage(outMessage1, SequenceChannel.Spells_14, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                    iClosingCounter = 1;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                }
                else
                {
                    int iSel = iSelection;
                    if (xMenuInput.Up.bPressed)
                    {
                        // A move up from the top row, or down from the bottom row, is undone, so
                        // the selection stays put instead of wrapping. For example, index 1 moved
                        // up gives -2, which is restored to 1.
                        iSelection -= 3;
                        if (iSelection < 0)
                            iSelection += 3;
                    }
                    else if (xMenuInput.Down.bPressed)
                    {
                        iSelection += 3;
                        if (iSelection >= 9)
                            iSelection -= 3;
                    }

                    // Left and right stop at the row's edges in the same way, by checking the
                    // column before moving.
                    if (xMenuInput.Right.bPressed)
                    {
                        if (iSelection % 3 < 2)
                            iSelection += 1;
                    }
                    else if (xMenuInput.Left.bPressed)
                    {
                        if (iSelection % 3 > 0)
                            iSelection -= 1;
                    }
                    // Compared with the index saved before the moves, so the cue plays only when
                    // the selection actually changed.
                    if (iSelection != iSel)
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    if (xMenuInput.MenuButton.bPressed || xMenuInput.MenuBack.bPressed)
                    {
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        iClosingCounter = 1;
                    }

                }
            }
            // Cleared on every call so these presses do not reach other code reading the same
            // input helper.
            xMenuInput.Action.bPressed = false;
            xMenuInput.MenuButton.bPressed = false;
            xMenuInput.MenuBack.bPressed = false;
        }

        /// <summary>
        /// The same ten-step fade as when opening, run in reverse. When the fade-out completes, the
        /// watcher is destroyed, input is released and the current dialogue is ended.
        /// </summary>
        public override void Update()
        {
            if (iClosingCounter > 0)
            {
                iClosingCounter++;
                delRender.fAlpha = 1 - (iClosingCounter / 10f);
                if (iClosingCounter >= 10)
                {
                    bToBeDestroyed = true;
                    delRender.Unregister();
                    if (Program.game.xStolenInput == this)
                        Program.game.xStolenInput = null;

                    Program.game.xDialogueSystem.EndDialogue();
                }
            }

            if (iAppearCounter > 0)
            {
                iAppearCounter++;
                delRender.fAlpha = iAppearCounter / 10f;
                if (iAppearCounter >= 10)
                {
                    iAppearCounter = -1;
                }
            }
            else if (iAppearCounter < 0)
            {
                iAppearCounter--;
            }
        }

        /// <summary>
        /// Releases input if still held, which covers a removal before the fade-out finishes.
        /// </summary>
        public override void OnRemove()
        {
            if (Program.game.xStolenInput == this)
                Program.game.xStolenInput = null;
        }
    }
}
