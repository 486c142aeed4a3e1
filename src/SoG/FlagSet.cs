/*
 * Interactive flag browser. It lists every FlagCodex.FlagID, filters the list by the chat window's
 * text, and moves a highlighted cursor. Enter toggles the highlighted flag in the session's active
 * set, and also in the world-relevant set in rogue-like mode. The constructor registers a GUI
 * render component that draws the list through Render. Input reaches ProcessInput while the game's
 * xStolenInput points here; the menu button unregisters rendering and releases that input. The
 * cursor and scroll positions are static, so they carry over into the next FlagSet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
namespace SoG
{
    public class FlagSet : ICanHazInput
    {
        /// <summary>
        /// All enum values in declaration order.
        /// </summary>
        private List<FlagCodex.FlagID> lenAllFlags = new List<FlagCodex.FlagID>();
        /// <summary>
        /// Entries whose name contains the filter text; a separate copy of the full list at first.
        /// </summary>
        private List<FlagCodex.FlagID> lenFiltered = new List<FlagCodex.FlagID>();
        /// <summary>
        /// Chat text the current filter was built from. Starting empty matches the unfiltered list,
        /// because every name contains the empty string.
        /// </summary>
        private string sLastCheck = "";
        public static int iScrollOffset = 0;
        /// <summary>
        /// Index into lenFiltered while the browser is open; on close it is turned into an index
        /// into the full list.
        /// </summary>
        public static int iCursorPosition = 0;
        private RenderComponent xRC;

        public FlagSet()
        {
            this.xRC = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(Render));
            Program.game.xRenderMaster.RegisterGUIRenderComponent(this.xRC);

            var allCases = from FlagCodex.FlagID flag in System.Enum.GetValues(typeof(FlagCodex.FlagID))
                           select flag;

            foreach (FlagCodex.FlagID flag in allCases)
            {
                this.lenAllFlags.Add(flag);
            }
            // A new list is made so that Clear during filtering never empties lenAllFlags.
            this.lenFiltered = this.lenAllFlags.ToArray().ToList();
        }  // End of Constructor

        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            string sChatText = Program.game.xTextInputMaster.lxActiveInputs["ChatWindow"].sInput;

            // Filtering runs only when the text changes. Matching is a case-insensitive substring
            // test, so "boss" keeps every flag whose name contains it in any case.
            if (sChatText != this.sLastCheck)
            {
                this.sLastCheck = sChatText;
                // Indices into the old filtered list no longer apply, so the view returns to the
                // top.
                iCursorPosition = 0;
                iScrollOffset = 0;

                this.lenFiltered.Clear();
                string sToCheck = this.sLastCheck.ToLower();
                foreach (FlagCodex.FlagID enCase in this.lenAllFlags)
                {
                    string sEnum = enCase.ToString().ToLower();
                    if (sEnum.Contains(sToCheck))
                        this.lenFiltered.Add(enCase);
                }
            }

            // The rest of ProcessInput still runs in this same call after the browser closes.
            if (xMenuInput.MenuButton.bPressed)
            {
                Program.game.xRenderMaster.UnregisterRenderComponenent(this.xRC);

                if (this.lenFiltered.Count > 0)
                {
                    FlagCodex.FlagID enFlagID = this.lenFiltered[iCursorPosition];
                    // Example: filtered list [C, F] with the cursor on F, which sits at index 5
                    // among all flags, gives a cursor of 5. A new FlagSet starts unfiltered, so
                    // the same flag is highlighted when reopened with empty chat text.
                    iCursorPosition = lenAllFlags.IndexOf(enFlagID);
                    this.UpdateScrollOffset();
                }

                if (Program.GetTheGame().xStolenInput == this)
                    Program.GetTheGame().xStolenInput = null;
            } // End of MenuButton check

            if (xMenuInput.Down.bPressed)
            {
                // Moving past the last entry wraps to the top.
                iCursorPosition++;
                if (iCursorPosition >= lenFiltered.Count)
                    iCursorPosition = 0;

                this.UpdateScrollOffset();
            }
            else if (xMenuInput.Up.bPressed)
            {
                iCursorPosition--;
                // With an empty list this gives -1; UpdateScrollOffset raises it to 0.
                if (iCursorPosition < 0)
                    iCursorPosition = lenFiltered.Count - 1;

                this.UpdateScrollOffset();
            }

            if (xMenuInput.KeyPressed(Microsoft.Xna.Framework.Input.Keys.PageDown))
            {
                // Paging stops at the ends instead of wrapping. With an empty list this gives -1,
                // which UpdateScrollOffset raises to 0.
                iCursorPosition += 10;
                if (iCursorPosition >= lenFiltered.Count)
                    iCursorPosition = lenFiltered.Count - 1;

                this.UpdateScrollOffset();
            }
            else if (xMenuInput.KeyPressed(Microsoft.Xna.Framework.Input.Keys.PageUp))
            {
                iCursorPosition -= 10;
                if (iCursorPosition < 0)
                    iCursorPosition = 0;

                this.UpdateScrollOffset();
            }

            // The count check keeps Enter from indexing into an empty list.
            if (xMenuInput.KeyPressed(Microsoft.Xna.Framework.Input.Keys.Enter) && lenFiltered.Count > 0)
            {
                FlagCodex.FlagID enFlagID = this.lenFiltered[iCursorPosition];
                // Add returning false means the flag was already set, so it is removed instead.
                // Each press flips the flag.
                if (!Program.game.xGameSessionData.henActiveFlags.Add(enFlagID))
                    Program.game.xGameSessionData.henActiveFlags.Remove(enFlagID);

                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                {
                    // Toggled by its own membership test, so if the two sets differ on this flag
                    // they each flip on their own.
                    if (!Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add(enFlagID))
                        Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Remove(enFlagID);
                }
            }
        }  // End of ProcessInput method

        /// <summary>
        /// Keeps the cursor inside a window of 21 rows starting at iScrollOffset. Example: cursor
        /// 25 with offset 0 moves the offset to 5; cursor 3 with offset 5 moves it to 3.
        /// </summary>
        private void UpdateScrollOffset()
        {
            if (iCursorPosition < 0)
                iCursorPosition = 0;
            if (iCursorPosition > iScrollOffset + 20)
                iScrollOffset = iCursorPosition - 20;
            if (iCursorPosition < iScrollOffset)
                iScrollOffset = iCursorPosition;
        }  // End of UpdateScrollOffset method

        public void Render(SpriteBatch spriteBatch)
        {
            // The backing panel is drawn even when nothing matches the filter.
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(100, 50, 440, 260), Color.Black * 0.9f);
            if (lenFiltered.Count == 0)
                return;

            int iLinesRendered = 0;
            for (int i = iScrollOffset; i < lenFiltered.Count; i++)
            {
                // Rows not under the cursor are dimmed to 60%: green if the flag is active, red if
                // not. The cursor row is drawn at full strength with a ">> " prefix.
                Color col = Color.Red * 0.6f;
                string sDesign = "";
                if (i == iCursorPosition)
                {
                    // Active
                    if (Program.game.xGameSessionData.henActiveFlags.Contains(lenFiltered[i]))
                        col = Color.Green;
                    else
                        col = Color.Red;
                    sDesign = ">> ";
                }
                else if (Program.game.xGameSessionData.henActiveFlags.Contains(lenFiltered[i]))
                    col = Color.Green * 0.6f;

                iLinesRendered++;
                // The first row is at y 70 and each later row sits 10 pixels lower.
                spriteBatch.DrawString(FontManager.GetFont(FontManager.FontType.Bold7Spacing1), sDesign + lenFiltered[i].ToString(), new Vector2(110.0f, 60 + 10 * iLinesRendered), col);

                // Stops after 21 rows, the same window size UpdateScrollOffset keeps the cursor
                // in.
                if (iLinesRendered == 21)
                    return;

            }
        }  // End of Render method

    }  // End of Class
}  // End of Namespace
