/*
 * Shows a paused debug overlay for DebugKing's shared float dictionary, and lets menu input move a
 * cursor through its keys and nudge the selected value up or down. The constructor registers
 * Render as a GUI render component, takes a snapshot of the keys into lsKeys and forces the game
 * to pause. ProcessInput then handles scrolling, editing, dumping every value to a log file, and
 * closing. Closing unregisters the renderer, unpauses, rebuilds the enemy codex and hands input
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SoG
{
    public class AlterableValueChanger : ICanHazInput
    {
        /// <summary>
        /// Index of the first row drawn. It is static, so reopening the overlay keeps the last
        /// scroll position, along with the cursor below.
        /// </summary>
        public static int iScrollOffset = 0;
        public static int iCursorPosition = 0;
        RenderComponent xRC;
        /// <summary>
        /// Key order is fixed when the overlay is built, so keys added to the dictionary later are
        /// not listed until a new instance is made.
        /// </summary>
        public List<DebugKing.DebugValueKeys> lsKeys = new List<DebugKing.DebugValueKeys>();
        public Dictionary<DebugKing.DebugValueKeys, float> dsfAlterableDebugFloats = new Dictionary<DebugKing.DebugValueKeys, float>();
        public AlterableValueChanger()
        {
            xRC = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(xRC);
            // This is the same dictionary object as DebugKing's static field, so edits made here
            // are what DebugKing.GetDebugFloat returns afterwards.
            dsfAlterableDebugFloats = DebugKing.dsfAlterableDebugFloats;
            foreach (DebugKing.DebugValueKeys k in dsfAlterableDebugFloats.Keys)
            {
                lsKeys.Add(k);
            }
            Program.game.bForcePause = true;
        }

        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            if (xMenuInput.MenuButton.bPressed)
            {
                Program.game.xRenderMaster.UnregisterRenderComponenent(xRC);
                Program.game.bForcePause = false;
                DebugKing.ResetAsAppropriate();
                // Input is only released if this overlay is the current holder, so another
                // component that has taken input keeps it.
                if (Program.GetTheGame().xStolenInput == this)
                {
                    Program.GetTheGame().xStolenInput = null;
                }
            }

            // Single steps wrap around: Down past the last key goes to index 0, and Up from 0 goes
            // to the last key.
            if (xMenuInput.Down.bPressed)
            {
                iCursorPosition++;
                if (iCursorPosition >= lsKeys.Count)
                {
                    iCursorPosition = 0;
                }
                UpdateScrollOffset();
            }
            else if (xMenuInput.Up.bPressed)
            {
                iCursorPosition--;
                if (iCursorPosition < 0)
                {
                    iCursorPosition = lsKeys.Count - 1;
                }
                UpdateScrollOffset();
            }
            // Page jumps clamp instead of wrapping. For example, with 25 keys and the cursor at
            // 20, PageDown gives 30, which is clamped to 24.
            if (xMenuInput.KeyPressed(Keys.PageDown))
            {
                iCursorPosition += 10;
                if (iCursorPosition >= lsKeys.Count)
                {
                    iCursorPosition = lsKeys.Count - 1;
                }
                UpdateScrollOffset();
            }
            else if (xMenuInput.KeyPressed(Keys.PageUp))
            {
                iCursorPosition -= 10;
                if (iCursorPosition < 0)
                {
                    iCursorPosition = 0;
                }
                UpdateScrollOffset();
            }
            if (xMenuInput.Right.bPressed)
            {
                DebugKing.DebugValueKeys key = lsKeys[iCursorPosition];
                // The step is the value divided by 50, truncated, and at least 1. A value of 80
                // gives 1.6, which becomes 1; 300 gives 6, or 30 with Left Control held. Zero and
                // negative values step by 1.
                int iAmount = (int)(dsfAlterableDebugFloats [key] / 50);
                if (iAmount < 1)
                {
                    iAmount = 1;
                }
                // The Left Control modifier applies whenever the key is held down on this frame.
                if(xMenuInput.KeyDown(Keys.LeftControl))
                {
                    iAmount *= 5;
                }
                dsfAlterableDebugFloats [key] += iAmount;
            }
            // Same step rule as Right. It is based on the current value, so stepping down from 300
            // subtracts 6.
            if (xMenuInput.Left.bPressed)
            {
                DebugKing.DebugValueKeys key = lsKeys[iCursorPosition];
                int iAmount = (int)(dsfAlterableDebugFloats[key] / 50);
                if (iAmount < 1)
                {
                    iAmount = 1;
                }
                if (xMenuInput.KeyDown(Keys.LeftControl))
                {
                    iAmount *= 5;
                }
                dsfAlterableDebugFloats[key] -= iAmount;
            }
            // F10 writes one "Key: value" line per entry, then outputs the log to variables.txt.
            if (xMenuInput.KeyPressed(Keys.F10))
            {
                foreach (KeyValuePair<DebugKing.DebugValueKeys, float> kvp in dsfAlterableDebugFloats)
                {
                    Log.AddLine(kvp.Key + ": " + kvp.Value);
                }
                Log.Output("variables.txt", true, false);
            }
        }
        /// <summary>
        /// Keeps the cursor inside a 21-row window from iScrollOffset to iScrollOffset + 20, which
        /// matches the row limit in Render. For example, cursor 25 with offset 0 moves the offset
        /// to 5.
        /// </summary>
        void UpdateScrollOffset()
        {
            if (iCursorPosition > iScrollOffset + 20)
            {
                iScrollOffset = iCursorPosition - 20;
            }
            if (iCursorPosition < iScrollOffset)
            {
                iScrollOffset = iCursorPosition;
            }
            
        }

        /// <summary>
        /// Draws a translucent black panel, then one row per key from the scroll offset onward. The
        /// first row is at y = 70 and each row is 10 pixels lower. The value column starts at x =
        /// 110 plus the name's width, with a minimum of 200.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(100, 50, 440, 260), Color.Black * 0.9f);
            int iCount = 0;
            for (int i = iScrollOffset; i < lsKeys.Count; i++)
            {
                Color xColor = Color.White * 0.6f;
                string sCursor = "";
                // The selected row is drawn at full opacity with a ">> " prefix; other rows are
                // drawn at 60% white.
                if (i == iCursorPosition)
                {
                    xColor = Color.White;
                    sCursor = ">> ";
                }
                iCount ++;
                spriteBatch.DrawString(FontManager.GetFont(FontManager.FontType.Bold7Spacing1), sCursor + lsKeys[i], new Vector2(110, 60 + 10 * iCount), xColor);
                int iSize = (int)FontManager.GetFont(FontManager.FontType.Bold7Spacing1).MeasureString(sCursor + lsKeys[i]).X;
                if (iSize < 200)
                {
                    iSize = 200;
                }
                string sHej = dsfAlterableDebugFloats[lsKeys[i]].ToString();
                spriteBatch.DrawString(FontManager.GetFont(FontManager.FontType.Bold7Spacing1), sHej, new Vector2(110 + iSize, 60 + 10 * iCount), xColor);
                // Stops after 21 rows, the same window size UpdateScrollOffset keeps the cursor
                // within.
                if(iCount == 21)
                {
                    return;
                }
            }
        }
    }
}
