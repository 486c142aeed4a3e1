/*
 * Runs an in-game tutorial as a step-by-step state machine. TutorialBoss holds at most one active
 * Tutorial and updates it each time its own Update is called. EquipmentTutorial moves through
 * numbered steps by reading menu input and the in-game menu's views, and it sets a label text and
 * position for each step. It steps back when the player backs out and finishes once the menu is
 * closed at the last step.
 */
using Microsoft.Xna.Framework;
using ProjectMercury;

namespace SoG
{
    public class TutorialBoss
    {
        public Tutorial xActiveTutorial;

        /// <summary>
        /// bTutorialFinished is read right after the tutorial's Update, so a tutorial that finishes
        /// is cleared in the same call and never updated again.
        /// </summary>
        public void Update()
        {
            if (xActiveTutorial != null)
            {
                xActiveTutorial.Update();
                if (xActiveTutorial.bTutorialFinished)
                    xActiveTutorial = null;
            }
        }
    }

    public class Tutorial
    {
        public Game1 Master;
        public bool bTutorialFinished = false;
        /// <summary>
        /// Current step; EquipmentTutorial uses 0 to 3 and 5 to 11, and has no step 4.
        /// </summary>
        public int iTutorialProgress = 0;
        public string sTutorialLabelText = "";
        public Vector2 v2TutorialLabelPosition = Vector2.Zero;
        public Vector2 v2TutorialPointTo = Vector2.Zero;

        public Tutorial()
        {
            this.Master = Program.GetTheGame();
        }

        public virtual void Update() { }
    }

    public class EquipmentTutorial : Tutorial
    {
        /// <summary>
        /// Each call runs only the branch for the current step: it sets that step's label, then at
        /// most one transition fires, and the earlier check wins when several apply (in step 1 a
        /// menu press beats reaching Equip). The label of the new step is set only on the next
        /// call.
        /// </summary>
        public override void Update()
        {

            if (this.iTutorialProgress == 0)
            {
                this.sTutorialLabelText = "Ja, hej. Kalle stör!";

                this.v2TutorialLabelPosition = new Vector2(100, 100);
                if (Master.xInput_Menu.MenuButton.bPressed)
                {
                    iTutorialProgress++;
                    // Enter opens the in-game menu whose views the later steps read.
                    Master.xInGameMenu.Enter();
                }
            }
            else if (this.iTutorialProgress == 1)
            {
                this.sTutorialLabelText = "Bra!! Menyn är fin!";
                this.v2TutorialLabelPosition = new Vector2(200, 200);
                if (Master.xInput_Menu.MenuButton.bPressed)
                {
                    // Pressing the menu button again returns to step 0, where the next press calls
                    // Enter again.
                    iTutorialProgress = 0;
                }
                else if (Master.xInGameMenu.xTopView.enSelectedMainView == InGameMenu.BaseView.Equip)
                    iTutorialProgress = 2;

            }
            else if (this.iTutorialProgress == 2)
            {
                this.sTutorialLabelText = "Snyggt jobbat! Du är duktig du Kalle!";
                this.v2TutorialLabelPosition = new Vector2(300, 300);
                if (Master.xInput_Menu.Attack.bPressed)
                    iTutorialProgress = 3;
                else if (Master.xInGameMenu.xTopView.enSelectedMainView != InGameMenu.BaseView.Equip)
                    iTutorialProgress = 1;
            }
            else if (this.iTutorialProgress == 3)
            {
                this.sTutorialLabelText = "Ojoj! Ända inne i equip! Duktigt!!\nSpring till svärdsikonen nu din n00b!";

                this.v2TutorialLabelPosition = new Vector2(200, 400);
                // MenuBack is checked first and returns to step 2; otherwise a cursor at position
                // 0 jumps straight to step 5.
                if (Master.xInput_Menu.MenuBack.bPressed)
                {
                    iTutorialProgress = 2;
                }
                else if (Master.xInGameMenu.xEquipmentView.iCursorPosition == 0)

                    this.iTutorialProgress = 5;
            }
            else if (this.iTutorialProgress == 5)
            {
                this.sTutorialLabelText = "Tryck på Z så blir alla glada mannen!";
                this.v2TutorialLabelPosition = new Vector2(200, 400);

                // Moving the cursor off position 0 drops back to step 3 unless Attack was pressed
                // in the same call.
                if (Master.xInput_Menu.Attack.bPressed)
                {
                    iTutorialProgress = 6;
                }
                else if (Master.xInGameMenu.xEquipmentView.iCursorPosition != 0)
                    this.iTutorialProgress = 3;

            }
            else if (this.iTutorialProgress == 6)
            {
                this.sTutorialLabelText = "Lol!!! Välj enhandssvärd kanske?!";
                this.v2TutorialLabelPosition = new Vector2(200, 400);

                // Advances once the inventory view's category is OneHanded; MenuBack is checked
                // first and returns to step 5.
                if (Master.xInput_Menu.MenuBack.bPressed)
                {
                    iTutorialProgress = 5;
                }
                else if (Master.xInGameMenu.xInventoryView.enSelectedCategory == InGameMenu.InventoryView.CategorySorting.OneHanded)
                    this.iTutorialProgress = 7;

            }
            else if (this.iTutorialProgress == 7)
            {
                this.sTutorialLabelText = "TRYCK!";
                this.v2TutorialLabelPosition = new Vector2(200, 400);

                // Steps 7 and 8 only count Attack presses, and each is undone by one MenuBack.
                if (Master.xInput_Menu.Attack.bPressed)
                {
                    iTutorialProgress = 8;
                }
                else if (Master.xInput_Menu.MenuBack.bPressed)
                {
                    iTutorialProgress = 6;
                }
            }
            else if (this.iTutorialProgress == 8)
            {
                this.sTutorialLabelText = "TRYCK IGEN!";
                this.v2TutorialLabelPosition = new Vector2(200, 400);

                if (Master.xInput_Menu.Attack.bPressed)
                {
                    iTutorialProgress = 9;
                }
                else if (Master.xInput_Menu.MenuBack.bPressed)
                {
                    iTutorialProgress = 7;
                }

            }
            else if (this.iTutorialProgress == 9)
            {
                this.sTutorialLabelText = "Gå till träsvärdet!!";
                this.v2TutorialLabelPosition = new Vector2(200, 400);

                // Reads the item under the inventory cursor, so lxSortedInventoryView must hold an
                // entry at iInventoryPosition or the indexer throws. This check runs before
                // MenuBack, so a back press while the wooden sword is selected is ignored.
                if (Master.xInGameMenu.xInventoryView.lxSortedInventoryView[
                            Master.xInGameMenu.xInventoryView.iInventoryPosition].xItemDescription.enType ==
                            ItemCodex.ItemTypes._OneHanded_WoodenSword)
                {
                    this.iTutorialProgress = 10;
                }

                else if (Master.xInput_Menu.MenuBack.bPressed)
                {
                    iTutorialProgress = 8;
                }
            }
            else if (this.iTutorialProgress == 10)
            {
                this.sTutorialLabelText = "Tryck på det!! Nära nu bögjävel!!";
                this.v2TutorialLabelPosition = new Vector2(200, 400);

                if (Master.xInput_Menu.Attack.bPressed)
                {
                    iTutorialProgress = 11;
                }
                else if (Master.xInput_Menu.MenuBack.bPressed)
                {
                    // MenuBack from step 10 returns to step 8, skipping step 9.
                    iTutorialProgress = 8;
                }
                else if (Master.xInGameMenu.xInventoryView.lxSortedInventoryView[
                            Master.xInGameMenu.xInventoryView.iInventoryPosition].xItemDescription.enType !=
                            ItemCodex.ItemTypes._OneHanded_WoodenSword)
                {
                    iTutorialProgress = 9;
                }
            }
            else if (this.iTutorialProgress == 11)
            {
                this.sTutorialLabelText = "GRATTIS! Ut ur menyn med ESC, sen kan du använda svärdet med ZZ!!!";
                this.v2TutorialLabelPosition = new Vector2(300, 300);

                // Finishing depends only on the menu being closed, not on any further input.
                if (Master.xInGameMenu.bInGameMenu == false)
                    this.bTutorialFinished = true;
            }
        }
    }

}
