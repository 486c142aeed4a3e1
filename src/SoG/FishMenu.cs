/*
 * Runs a menu that shows the local player's fish from the inventory in a grid five items wide,
 * with a dialogue box underneath. EnterMenu builds the fish list, registers a
 * FishMenuRenderComponent that reads this object's public fields every frame, and sets the opening
 * line. Interface is then called once per frame to step the fade and move the selection.
 * iAppearCounter drives both the fade-in and the fade-out; while it is negative, Interface reads
 * no input until the count reaches -10 and calls OnTrueExit. bInDetails switches between browsing
 * the grid and a details view.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG

{
    public class FishMenu : GenericMenu
    {
        public static Texture2D txBackgroundBrowsing;
        public static Texture2D txBackgroundDetails;
        public static Texture2D txNew;

        /// <summary>
        /// Stepped by one per Up or Down press, only while the details view is open.
        /// </summary>
        public int iSelectedDialogueOption;
        public bool bInDetails;
        /// <summary>
        /// Index into lxDisplayItems; its row is iListSelection / 5 and its column iListSelection %
        /// 5, so 7 is row 1, column 2.
        /// </summary>
        public int iListSelection;
        /// <summary>
        /// First grid row drawn; the renderer shows three rows starting here.
        /// </summary>
        public int iScrollOffset;
        /// <summary>
        /// Positive (1 to 9) while fading in, negative (-1 to -9) while fading out, and 0 when
        /// fully shown. Interface steps it once per call, and the renderer turns it into alpha and
        /// scale.
        /// </summary>
        public int iAppearCounter;

        /// <summary>
        /// Filled by CheckForFishies; grid navigation and the renderer both index into it.
        /// </summary>
        public List<Inventory.DisplayItem> lxDisplayItems = new List<Inventory.DisplayItem>();
        /// <summary>
        /// When non-empty it is used as a key into xCharData.dstxExpressions. When empty, the
        /// dialogue box draws no portrait or nameplate.
        /// </summary>
        public string sPortraitMood = "";
        public DialogueCharacterData xCharData;
        public TextBatch xTextBatch;

        /// <summary>
        /// Must run before the menu is first rendered, because the renderer draws these static
        /// textures directly.
        /// </summary>
        public static void Init(ContentManager Content)
        {
            txBackgroundBrowsing = Content.Load<Texture2D>("GUI/Menus/FishingGramps/bg01");
            txBackgroundDetails = Content.Load<Texture2D>("GUI/Menus/FishingGramps/bg02");
            txNew = Content.Load<Texture2D>("GUI/Menus/FishingGramps/new");
        }

        /// <summary>
        /// Rebuilds lxDisplayItems from the local player's inventory. It keeps entries with a
        /// positive amount whose category list contains Fish, ordered by full name. The selection
        /// and scroll fields are not touched.
        /// </summary>
        public void CheckForFishies()
        {
            IEnumerable<KeyValuePair<ItemCodex.ItemTypes, Inventory.DisplayItem>> iEnum = Program.
                GetTheGame().xLocalPlayer.xInventory.denxInventory.Select(entry => entry);

            iEnum = iEnum
                    .Where(entry => entry.Value.iAmount > 0)
                    .Where(entry => entry.Value.xItemDescription.lenCategory.
                        Contains(ItemCodex.ItemCategories.Fish))
                    .OrderBy(entry => entry.Value.xItemDescription.sFullName);

            lxDisplayItems = iEnum.ToDictionary(pair => pair.Key, pair => pair.Value).Values.ToList();

        }

        public override void EnterMenu()
        {
            base.EnterMenu();
            // Starting at 1 begins the fade-in that Interface advances each frame.
            iAppearCounter = 0 + 1;
            // A new component is made on each entry; GenericMenu.OnTrueExit unregisters it again
            // when the fade-out ends.
            xRenderComponent = new FishMenuRenderComponent(this);
            master.xRenderMaster.RegisterGUIRenderComponent(xRenderComponent);

            // Supplies the portrait expressions and the display name that the renderer draws when
            // sPortraitMood is non-empty.
            xCharData = DialogueCharacterLoading.GetCharacterData("Haddock", Level.WorldRegion.NotLoaded);
          
           // Runs before the first frame so the grid and the scrollbar have their item count.
           CheckForFishies();

            // "neutral" becomes sPortraitMood, so it must be a key of the loaded character's
            // dstxExpressions, which the renderer indexes with it.
            SetDialogue("neutral", 
                "Mosmannen fan tjena jaaa eee en liten BOV! Hej hej! {c=blue}BLUE!{/}");
        }
        /// <summary>
        /// Variables and button tokens are expanded before the text is cut to a width of 225 using
        /// DialogueSystem.fontDefault, so the cut is measured on the text as it will be shown. The
        /// result is stored in a new TextBatch drawn white in Bold10.
        /// </summary>
        public void SetDialogue(string sPortrait, string sText)
        {
            string sFilteredText = sText;

            sPortraitMood = sPortrait;
            sFilteredText = master.Dialogue_ParseVariables(sFilteredText);
            sFilteredText = master.String_ParseButtons(sFilteredText);
            sFilteredText = Utility.String_CutToSize
                (sFilteredText, 225, DialogueSystem.fontDefault);

            xTextBatch = new TextBatch(FontManager.Bold10, sFilteredText, Color.White);
        }
        /// <summary>
        /// Only starts the fade-out; the menu stays registered until Interface counts down to -10
        /// and calls OnTrueExit.
        /// </summary>
        public override void ExitMenu()
        {
            iAppearCounter = -1;
        }
        public override void OnTrueExit()
        {
            base.OnTrueExit();
        }
        public override void Interface(LocalInputHelper xInputMenu)
        {
            SoundSystem xSystem = master.xSoundSystem;

            // Fade-in counts from 1 up to 10 and then settles at 0, which takes nine calls. Input
            // is still handled on these frames.
            if (iAppearCounter > 0)
            {
                iAppearCounter++;
                if (iAppearCounter == 10)
                {
                    iAppearCounter = 0;
                }
            }
            else if (iAppearCounter < 0)
            {
                // Fade-out counts down from -1. On reaching -10 it resets to 0 and closes the
                // menu. The return below means no input is read while fading out.
                iAppearCounter--;
                if (iAppearCounter == -10)
                {
                    iAppearCounter = 0;
                    OnTrueExit();
                }

                return;
            }

            // MenuButton starts the exit from either view.
            if (xInputMenu.MenuButton.bPressed)
            {
                ExitMenu();
                master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                return;
            }

            if (!bInDetails)
            {

                if (xInputMenu.Down.bPressed)
                {
                    xSystem.PlayInterfaceCue("Menu_Move");

                    // Down moves one row (five items). Past the end, it clamps to the last item if
                    // the target would still be in the last row; otherwise it wraps to the same
                    // column of the first row. With 12 items, 7 becomes 12, which is in row 2 like
                    // item 11, so it clamps to 11. From 11 it becomes 16, which is row 3, so it
                    // wraps to 16 - 15 = 1.
                    iListSelection += 5;
                    if (iListSelection >= lxDisplayItems.Count)
                    {
                        if (iListSelection / 5 == (lxDisplayItems.Count - 1) / 5)
                        {
                            iListSelection = lxDisplayItems.Count - 1;
                        }
                        else
                        {
                            iListSelection -= ((lxDisplayItems.Count - 1) / 5 + 1) * 5;
                        }
                    }

                    // Keeps the selected row among the three visible rows. A row more than two
                    // below the top scrolls until it is the third visible row; a row above the top
                    // becomes the top. With 20 items, selecting 16 (row 3) from offset 0 sets the
                    // offset to 1.
                    if ((iListSelection / 5) - 2 > iScrollOffset)
                    {
                        iScrollOffset = (iListSelection / 5) - 2;
                        if (iScrollOffset < 0)
                        {
                            iScrollOffset = 0;
                        }
                    }
                    else if (iListSelection / 5 < iScrollOffset)
                    {
                        iScrollOffset = iListSelection / 5;
                    }
                }
                if (xInputMenu.Up.bPressed)
                {
                    xSystem.PlayInterfaceCue("Menu_Move");

                    // Up moves one row. From the top row it adds the row count times five, landing
                    // in the same column of the last row, clamped to the last item. With 12 items,
                    // 1 goes to -4 and then 11; 3 goes to -2, then 13, then clamps to 11.
                    iListSelection -= 5;
                    if (iListSelection < 0)
                    {
                        iListSelection += ((lxDisplayItems.Count - 1) / 5 + 1) * 5;
                        if (iListSelection >= lxDisplayItems.Count)
                        {
                            iListSelection = lxDisplayItems.Count - 1;
                        }
                    }

                    if ((iListSelection / 5) - 2 > iScrollOffset)
                    {
                        iScrollOffset = (iListSelection / 5) - 2;
                        if (iScrollOffset < 0)
                        {
                            iScrollOffset = 0;
                        }
                    }
                    else if (iListSelection / 5 < iScrollOffset)
                    {
                        iScrollOffset = iListSelection / 5;
                    }
                }

                if (xInputMenu.Right.bPressed)
                {
                    xSystem.PlayInterfaceCue("Menu_Move");

                    // From the last item, Right jumps to the first item of the last row, so with
                    // 12 items 11 goes to 10. Otherwise it moves one column and wraps from column
                    // 4 back to column 0 of the same row.
                    if (iListSelection + 1 >= lxDisplayItems.Count)
                    {
                        iListSelection = ((lxDisplayItems.Count - 1) / 5) * 5;
                    }
                    else
                    {
                        if (iListSelection % 5 < 4)
                        {
                            iListSelection++;
                        }
                        else
                        {
                            iListSelection -= 4;
                        }
                    }
                }
                if (xInputMenu.Left.bPressed)
                {
                    xSystem.PlayInterfaceCue("Menu_Move");

                    // Left wraps from column 0 to column 4 of the same row, clamped to the last
                    // item when that row is short. With 12 items, 10 goes to 14 and clamps to 11.
                    if (iListSelection % 5 > 0)
                    {
                        iListSelection--;
                    }
                    else
                    {
                        iListSelection += 4;
                        if (iListSelection + 1 >= lxDisplayItems.Count)
                        {
                            iListSelection = lxDisplayItems.Count - 1;
                        }
                    }
                }

                // MenuBack in the grid view also starts the fade-out.
                if (xInputMenu.MenuBack.bPressed)
                {
                    ExitMenu();
                    master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                }

                // Action opens the details view; the renderer then draws the details background in
                // place of the grid.
                if (xInputMenu.Action.bPressed)
                {
                    bInDetails = true;
                    master.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    return;
                }
            }
            else
            {


                // In the details view, Up and Down only change iSelectedDialogueOption, and the
                // move cue plays once per press.
                bool bMoved = false;
                if (xInputMenu.Up.bPressed)
                {
                    iSelectedDialogueOption--;   
                    bMoved = true;
                }
                else if (xInputMenu.Down.bPressed)
                {
                    iSelectedDialogueOption++;
                    bMoved = true;
                }
                if (bMoved == true)
                {
                    master.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }

                if (xInputMenu.MenuBack.bPressed)
                {
                    // Returns to the grid with iListSelection unchanged.
                    bInDetails = false;
                    master.xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    return;
                }

                // Action returns without changing any state.
                if (xInputMenu.Action.bPressed)
                {
                    return;
                }
            }
        }
    }
}
