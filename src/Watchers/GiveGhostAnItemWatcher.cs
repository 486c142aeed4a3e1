/*
 * Shows a 7-column grid of the local player's giftable items so the player can hand one to a ghost
 * NPC during dialogue, and reports whether the wanted item was given. OnAdd builds and trims the
 * item list, registers Render as a GUI render component and claims the game's stolen-input slot.
 * ProcessInput moves the selection and checks the chosen item, and Update runs the fade-in, the
 * wrong-item dialogue pause and the fade-out. The integer counters iAppearCounter, iClosingCounter
 * and iSelectionCounter are the shared state that gates input and drives alpha and slide offset.
 * When the menu closes with success, the triggering flag is raised locally or sent to the server.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Watchers
{
    /// <summary>
    /// Acts as the game's xStolenInput while open, and is removed by setting bToBeDestroyed once
    /// the close fade completes.
    /// </summary>
    public class GiveGhostAnItemWatcher : Watcher, SoG.ICanHazInput
    {
        // Render and animate counters
        public SoG.DelegateRenderComponent delRender; 
        /// <summary>
        /// Zero before OnAdd, counts from 1 to 10 during the fade-in, then stays at -1 or below;
        /// ProcessInput only reacts once it is -1 or less.
        /// </summary>
        private int iAppearCounter; // Used to animate appearance
        /// <summary>
        /// Zero while open; set to 1 to start closing, then counted up to 10 in Update, at which
        /// point the watcher is destroyed.
        /// </summary>
        private int iClosingCounter; // Used to animate closing

        // Inventory data
        public List<SoG.Inventory.DisplayItem> lxItems;
        /// <summary>
        /// Index into lxItems; its grid position is row iSelection / 7, column iSelection % 7.
        /// </summary>
        public int iSelection;
        /// <summary>
        /// First visible row; five rows of seven are shown, so ProcessInput keeps it within four
        /// rows of the selected row.
        /// </summary>
        public int iScrollOffset;

        // The flag that opened this menu.
        public SoG.FlagCodex.FlagID enFlagThatTriggered;

        // Indicates what the NPC is asking for.
        public SoG.ItemCodex.ItemTypes enItemTheyWant;

        // Some NPCs handle a success on the client instead of sending the flag to the server.
        public bool bHandleSuccessLocally;

        // Reminds us that the user handed over an item at the end.
        public bool bSuccess;

        // Reminds us that the user selected an invalid item at the end.
        public int iSelectionCounter;

        // Constructor.
        public GiveGhostAnItemWatcher(SoG.FlagCodex.FlagID enFlagThatTriggered)
        {
            // Each listed ghost flag maps to one wanted item type; any other flag leaves
            // enItemTheyWant at the enum's default value and bHandleSuccessLocally false.
            this.enFlagThatTriggered = enFlagThatTriggered;

            if(enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost01_PianistKiy)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._KeyItem_SheetMusic;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost02_BouncerMac)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._KeyItem_BouncerTShirt;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost03_BarbackShaik)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._KeyItem_BarbackCleaningRag;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost09_Fae)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._Misc_Honey;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost10_SeamstressWove)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._Armor_PurpleKimono;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost11_DoctorBoris)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._KeyItem_DrBorisBook;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost12_DivaAna)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._KeyItem_DivaMirror;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost13_Kailan)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._Usable_PhaseReSequencer;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost18_Ancelotte)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._KeyItem_CharlottesPendant;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost04_Pine)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._KeyItem_TanniesTicket;
            else if(enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost06_ChefBrule)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._Misc_Desert_Tomato;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost14_HeadlessGhost)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._KeyItem_BrulesHead;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost15_BranDiAlkis)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._KeyItem_AgedRum;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost16_Dabi)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._Accessory_GoldenThree;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost17_Scarecrow)
                enItemTheyWant = SoG.ItemCodex.ItemTypes._Hat_Garland_PurplePetals;
            else if (enFlagThatTriggered == SoG.FlagCodex.FlagID._SideQuest_GhostShip_ConfusedGhost19_Bokus)
            {
                enItemTheyWant = SoG.ItemCodex.ItemTypes._KeyItem_PennAutograph;
                // Only this flag makes Update raise the flag on a client rather than sending it to
                // the server.
                this.bHandleSuccessLocally = true;
            }
        }

        /// <summary>
        /// Loaded in OnAdd; Render also reuses it, tinted black, as the dimming overlay.
        /// </summary>
        public Texture2D txBkg;
        public void Render(SpriteBatch spriteBatch)
        {
            // Place for the UI.
            Vector2 vec_Offset = new Vector2(0.0F, 0.0F);
            if (iAppearCounter > 0)
            {
                // Slides the panel in from below: counter 1 gives 20 pixels, 2 gives 10, 9 gives
                // 2; the -1 it holds after appearing fails the test and leaves no offset.
                vec_Offset.Y = (int)(1.0F / iAppearCounter * 20);
            }

            if(iClosingCounter > 0)
            {
                // The division and multiplication by ten cancel, so the panel drops one pixel per
                // closing frame, e.g. 5 pixels at counter 5.
                vec_Offset.Y = (int)(iClosingCounter / 10.0F * 10.0F);
            }


            Vector2 vec_Anchor = new Vector2(247.0F, 51.0F) + vec_Offset;
            spriteBatch.Draw(txBkg, vec_Anchor, null, Color.White * delRender.fAlpha, 0.0F, Vector2.Zero, 1.0F, SpriteEffects.None, 0.0F);
            // Row count rounds up: 15 items give 15 / 7 = 2 plus 1 for the remainder, so 3 rows,
            // with 5 visible and iScrollOffset as the position.
            SoG.Program.game._InGameMenu_RenderGenericScrollbar(vec_Anchor + new Vector2(230.0F, 4.0F), 1.0F, Color.White, delRender.fAlpha, 165, lxItems.Count / 7 + ((lxItems.Count % 7) > 0 ? 1 : 0), 5, iScrollOffset);

            // How many items deep in the scroll view we are !
            int iScrollIndex = iScrollOffset * 7;
            // Exclusive end index of the visible window of five rows of seven; with iScrollOffset
            // 1 it covers items 7 to 41.
            int iZwei = iScrollIndex + 5 * 7;

            // Left vector helps lead the way
            Vector2 vec_ItemMenuAnchor = vec_Anchor + new Vector2(6, 9);
            // Counts drawn cells from zero so each cell is placed relative to the visible window,
            // not the whole list.
            int iTursie = 0;

            for (int i = iScrollIndex; i < iZwei && i < lxItems.Count; i++)
            {
                SoG.Inventory.DisplayItem xItem = lxItems[i];

                // Cells are 32 pixels wide and 31 tall; the eighth drawn item (iTursie 7) goes to
                // the start of the second visible row.
                Vector2 vec_DrawItemPosition = vec_ItemMenuAnchor + new Vector2((iTursie % 7) * 32, (iTursie / 7) * 31);
                Texture2D frame = i == iSelection ? SoG.InGameMenu.txItemFrame_Selected : SoG.InGameMenu.txItemFrame_NotSelected;
                Texture2D display = xItem.xItemDescription.txDisplayImage;

                spriteBatch.Draw(frame, vec_DrawItemPosition, null, Color.White * delRender.fAlpha, 0.0F, Vector2.Zero, 1.0F, SpriteEffects.None, 0.0F);

                if (iSelection == i)
                {
                    // Draw selected frame to let us know it's definitely selected
                    spriteBatch.Draw(SoG.InGameMenu.txItemFrame_SelectedFrame, vec_DrawItemPosition, null, Color.White * delRender.fAlpha, 0.0F, Vector2.Zero, 1.0F, SpriteEffects.None, 0.0F);
                }

                spriteBatch.Draw(display, vec_DrawItemPosition + new Vector2(15, 15), null, Color.White * delRender.fAlpha, 0.0F, SoG.Utility.PointToVector2(display), 1.0F, SpriteEffects.None, 0.0F);

                iTursie++;
            }



            // Text

            if (lxItems.Count == 0)
                return;
            // The empty check above protects this index for an empty list; otherwise it relies on
            // ProcessInput's bounds checks keeping iSelection inside lxItems.
            SoG.Inventory.DisplayItem xItemSelected = lxItems[iSelection];

            SpriteFont font = SoG.CAS.GetAppropriateFont("Items", xItemSelected.xItemDescription.sNameLibraryHandle, SoG.FontManager.FontType.Bold10);
            string s_ItemNameText = xItemSelected.xItemDescription.sFullName;
            Vector2 desc_pos = vec_Anchor + new Vector2(57, 193);
            // A missing name is drawn as empty text so MeasureString below still gets a string.
            if (s_ItemNameText == null) s_ItemNameText = "";
            // The origin is half the measured text height, so the name is vertically centred on
            // desc_pos.
            SoG.Program.game._RenderMaster_RenderTextWithOutline(font, s_ItemNameText, desc_pos, new Vector2(0, (int)(font.MeasureString(s_ItemNameText).Y / 2.0f)), 1.0F, Color.White * delRender.fAlpha, Color.Black * delRender.fAlpha * 0.5F, false);


            // Display
            spriteBatch.Draw(xItemSelected.xItemDescription.txDisplayImage, vec_Anchor + new Vector2(27, 193), null, Color.White * delRender.fAlpha, 0.0F, SoG.Utility.PointToVector2(xItemSelected.xItemDescription.txDisplayImage), 1.0F, SpriteEffects.None, 0.0F);

            // Item selected wrongly, darken screen
            if(iSelectionCounter > 0)
            {
                // Dims only the 242 by 167 top region of the background, covering the grid but not
                // the name row at y 193, while the wrong-item response runs.
                spriteBatch.Draw(txBkg, vec_Anchor, new Rectangle(0, 0, 242, 167), Color.Black * delRender.fAlpha * 0.45F, 0.0F, Vector2.Zero, 1.0F, SpriteEffects.None, 0.0F);
            }
        }

        /// <summary>
        /// Code executed when the Watcher is added to the Watchers list.
        /// </summary>
        public override void OnAdd()
        {
            txBkg = SoG.CAS.RegionContent.Load<Texture2D>("GUI/HUD/GhostItemUI/Bkg");

            // The render component lives until Update unregisters it at the end of the close fade.
            this.delRender = new SoG.DelegateRenderComponent(this.Render);
            SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(this.delRender);
            delRender.fAlpha = 0.0F;
            // Alpha starts at zero, and iAppearCounter 1 starts the fade-in that Update advances.
            iAppearCounter = 1;
            // Update and OnRemove clear this slot only if this watcher still holds it.
            SoG.Program.game.xStolenInput = this;
            SoG.Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");

            // Initialize local list on add

            var pairs = from entry in SoG.CAS.LocalPlayer.xInventory.denxInventory where entry.Value.iAmount > 0 select entry;
            // && binds tighter than ||, so an item passes when it is none of NoDrop, NoDropNoTrade
            // and KeyItem, or when it is a GhostGift whatever its other categories; the amount
            // filter above still applies to both.
            pairs = from entry in pairs
                    where !(entry.Value.xItemDescription.lenCategory.Contains(SoG.ItemCodex.ItemCategories.NoDrop))
                            && !(entry.Value.xItemDescription.lenCategory.Contains(SoG.ItemCodex.ItemCategories.NoDropNoTrade))
                            && !(entry.Value.xItemDescription.lenCategory.Contains(SoG.ItemCodex.ItemCategories.KeyItem))
                            || (entry.Value.xItemDescription.lenCategory.Contains(SoG.ItemCodex.ItemCategories.GhostGift))
                    select entry;

            // Only the DisplayItem values are kept, in the query's enumeration order, before the
            // shuffle below.
            this.lxItems = pairs.ToDictionary(pair => pair.Key, pair => pair.Value).Values.ToList<SoG.Inventory.DisplayItem>();

            // A fixed seed of zero makes the trimming and shuffling repeat identically for the
            // same starting list.
            Random rand = new Random(0x0);

            // Caps the list at 98 items, fourteen rows of seven, by removing random entries; an
            // entry of the wanted type is never removed, and picking one just draws again.
            while(lxItems.Count > 98)
            {
                int rint = rand.Next(lxItems.Count);
                var item = lxItems[rint];
                if (item.xItemDescription.enType != this.enItemTheyWant)
                {
                    lxItems.RemoveAt(rint);
                }
            }

            // Randomized for consistency
            lxItems = SoG.Utility.RandomizeList(lxItems, rand);
        }

        #region ICanHazInput members

        /// <summary>
        /// This Watcher grabs player input, so that player actions can't be used while it's up.
        /// </summary>
        public void ProcessInput(SoG.LocalInputHelper xGameInput, SoG.LocalInputHelper xMenuInput)
        {
            // Check if a cutscene started during a dialogue
            if (this.iClosingCounter <= 0 && this.iAppearCounter <= -1 && iSelectionCounter <= 0)
            {
                // Input is handled only after the fade-in, while not closing and outside a
                // wrong-item response; a cutscene starting now closes the menu and counts as a
                // success, so the flag is still raised after the fade.
                if (SoG.Program.game.xCutsceneMaster.bInCutscene)
                {
                    iClosingCounter = 1;
                    this.bSuccess = true;
                }

                // No dialogue happening
                if (!SoG.Program.game.xDialogueSystem.bInDialogue)
                {
                    // Dialogue ending by other means closes the menu without setting bSuccess
                    // here.
                    iClosingCounter = 1;
                }

                if (xMenuInput.Action.bPressed)
                {
                    // Are we offering the right item ?
                    if (this.lxItems[iSelection].xItemDescription.enType == this.enItemTheyWant)
                    {
                        // Success is not reported here; Update raises or sends the flag when the
                        // close fade ends.
                        SoG.Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                        iClosingCounter = 1;
                        this.bSuccess = true;
                    }
                    
                    // Wrong item
                    else
                    {
                        // The response jumps dialogue to line (1, 1), and iSelectionCounter 1
                        // blocks input until Update returns the dialogue to line (0, 0).
                        SoG.Program.game.xSoundSystem.PlayInterfaceCue("EquipGear");

                        // set iSelectionCounter to 1, character's response will update it to 60 when it's over and to 0 afterwards.
                        this.iSelectionCounter = 1;
                        SoG.Program.game.xDialogueSystem.SetCurrentDialogueToLine(1, 1);
                    }
                }

                else
                {

                    // Kept so a changed selection can be detected below for the move sound and
                    // scrolling.
                    int iBackup = iSelection;
                    if (xMenuInput.Up.bPressed)
                    {
                        // Moving up from the top row undoes the move, e.g. 3 becomes -4 and is
                        // restored to 3.
                        iSelection -= 7;
                        if (iSelection < 0) // No round ups.
                            iSelection += 7;
                    }
                    else if (xMenuInput.Down.bPressed)
                    {
                        // Moving down past the end lands on the last item: with 15 items, 10
                        // becomes 17 and is clamped to 14.
                        iSelection += 7;
                        if (iSelection >= this.lxItems.Count) // No round bottom sides.
                            iSelection = this.lxItems.Count - 1;
                    }

                    if (xMenuInput.Right.bPressed)
                    {
                        // Right wraps within the row, so column 6 goes back to column 0: 13
                        // becomes 7.
                        if ((iSelection % 7) < 6)
                        {
                            iSelection++;
                        }
                        else
                            iSelection -= 6;

                        // On a partial last row the step can pass the end; with 15 items, 14
                        // becomes 15 and is clamped back to 14.
                        if (iSelection >= this.lxItems.Count) // No round bottom sides.
                            iSelection = this.lxItems.Count - 1;

                    }
                    else if (xMenuInput.Left.bPressed)
                    {
                        // Left from column 0 wraps to column 6 of the same row: 7 becomes 13.
                        if ((iSelection % 7) > 0)
                        {
                            iSelection--;
                        }
                        else
                            iSelection += 6;

                        // With 15 items, left from 14 gives 20, which is clamped to 14, so the
                        // selection stays put.
                        if (iSelection >= this.lxItems.Count) // No round bottom sides.
                            iSelection = this.lxItems.Count - 1;


                    }



                    // Sound cue and such
                    if (iSelection != iBackup)
                    {
                        SoG.Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                        // Keeps the selected row among the five visible ones: selecting 38 (row 5)
                        // with offset 0 sets the offset to 1.
                        int iTween = iSelection / 7;
                        if (iTween > iScrollOffset + 4)
                            iScrollOffset = iTween - 4;
                        else if (iTween < iScrollOffset)
                            iScrollOffset = iTween;
                    }

                    // That's it!
                    if (xMenuInput.MenuButton.bPressed || xMenuInput.MenuBack.bPressed)
                    {
                        // Cancelling closes without setting bSuccess, so no flag is raised.
                        SoG.Program.game.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                        iClosingCounter = 1;
                    }
                }
            }

            // Not the room's UI.
            xMenuInput.Action.bPressed = false;
            // These presses are cleared on every call, including during fades and the wrong-item
            // response, so they are consumed even when the handling above is skipped.
            xMenuInput.MenuButton.bPressed = false;
            xMenuInput.MenuBack.bPressed = false;
        }
        #endregion

        #region Updates

        /// <summary>
        /// Called every frame to animate the menu and close it when it's done.
        /// Setting bToBeDestroyed causes the watcher to be removed from the WatcherList.
        /// </summary>
        public override void Update()
        {
            // Wrong-item response phase, started by ProcessInput.
            if (iSelectionCounter > 0)
            {
                // Count frames once the response line has finished
                if (SoG.Program.game.xDialogueSystem.bCurrentLineOnEnd)
                {
                    // Counts frames only once the response line has finished, so reaching 60 from
                    // 1 takes 59 such frames.
                    iSelectionCounter++;
                }
                if (!SoG.Program.game.xDialogueSystem.bInDialogue)
                {
                    // If the dialogue was closed, the response is abandoned and the rest of Update
                    // is skipped for this frame.
                    this.iSelectionCounter = 0;
                    return;
                }

                // We're done here, back to the question
                if(this.iSelectionCounter >= 60)
                {
                    iSelectionCounter = 0;
                    // Returning to line (0, 0) with the counter cleared lets ProcessInput accept
                    // input again.
                    SoG.Program.game.xDialogueSystem.SetCurrentDialogueToLine(0, 0);
                }
            }

            if (iClosingCounter > 0)
            {
                iClosingCounter++;
                // Alpha falls by 0.1 per frame, from 0.8 at counter 2 to 0 at counter 10.
                delRender.fAlpha = 1.0F - (iClosingCounter / 10.0F);

                if (iClosingCounter >= 10.0F)
                {
                    // At counter 10 the watcher drops its rendering and input hold and ends the
                    // dialogue before reporting success.
                    this.bToBeDestroyed = true;
                    delRender.Unregister();

                    if (SoG.Program.game.xStolenInput == this)
                        SoG.Program.game.xStolenInput = null;
                        
                    // Close dialogue, it refuses to die easily !
                    SoG.Program.game.xDialogueSystem.EndDialogue();

                    // Handle success and pass over.
                    if (this.bSuccess)
                    {
                        // When the network role is not Client, or bHandleSuccessLocally is set,
                        // the flag is raised here with value 1; otherwise it is sent to the
                        // server.
                        if(SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client || bHandleSuccessLocally)
                            SoG.Program.game._Trigger_HandleTriggerEvent(this.enFlagThatTriggered, 0x1);
                        else
                            SoG.Program.game._Trigger_SendFlagToServer(this.enFlagThatTriggered, 0x1);
                    }
                }
            }

            // Animate bkg opacity towards 1
            if (iAppearCounter > 0)
            {
                iAppearCounter++;
                // Alpha climbs by 0.1 per frame, from 0.2 at counter 2 to 1.0 at counter 10.
                delRender.fAlpha = (iAppearCounter / 10.0F);
                if (iAppearCounter >= 10)
                {
                    // -1 marks the fade-in as finished and opens ProcessInput's gate.
                    iAppearCounter = -1;
                }
            }
            else if (iAppearCounter < 0)
            {
                // Counting down keeps the value negative, so neither the appear branch nor the
                // slide offset in Render runs again.
                iAppearCounter--;
            }
        }
        #endregion

        /// <summary>
        /// Called when a Watcher is deleted
        /// </summary>
        public override void OnRemove()
        {
            // Releases the input slot if the watcher is removed while still holding it.
            if (SoG.Program.game.xStolenInput == this)
                SoG.Program.game.xStolenInput = null;
        }
    }
}
