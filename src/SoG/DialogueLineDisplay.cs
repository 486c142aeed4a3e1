/*
 * Reveals a parsed dialogue line one character at a time, with pauses at chosen positions.
 * SetNewLine or SetNewLineNoSpeaker first parses the raw text: library strings, variables and
 * buttons are filled in, the text is wrapped to a width of 237 or 342, and the pause markup is
 * stripped by Dialogue_Diamosasa. They then build a TextBatch. After that, Update runs once per
 * tick to advance iLinePosition and keep the TextBatch override position and sDisplayLine in step.
 * diiPauses is keyed by visible character position: values of 100 or more hold the reveal until
 * JumpToEnd is called, and smaller values hold it for that many reveal steps. JumpToEnd skips
 * ahead to the next hard pause or to the end of the line.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class DialogueLineDisplay
    {
        private string sParsedLine = "";
        public TextBatch xTextBatch;
        public string sDisplayLine = "";

        public int iFrameDelay = 3;
        public int iFrameCount = 0;
        public int iDelayOverride = -1; // -1 means no override, anything else replaces iFrameDelay

        public string sNameOverride = "";

        public Dictionary<int, int> diiPauses = new Dictionary<int, int>();
        public bool bPaused = false;
        public bool bSilhouette = false;
        public SpriteFont font;

        /// <summary>
        /// Number of characters revealed so far; both new-line methods reset it to 0.
        /// </summary>
        public int iLinePosition = 0;

        public void Update()
        {
            int iDelay = iFrameDelay;
            if (iDelayOverride != -1)
            {
                iDelay = iDelayOverride;
            }

            // Chomp the whole section immediately
            if (iDelay == 0)
            {
                // With a delay of 0 the line is skipped through at once; while paused it stays put
                // unless nothing has been revealed yet.
                if (!bPaused || iLinePosition == 0)
                {
                    JumpToEnd();
                }
            }

            // IsAtEnd reads xTextBatch, so a new line has to be set before the first Update.
            if (!IsAtEnd())
            {
                iFrameCount++;
                if (iFrameCount >= iDelay)
                {
                    iFrameCount = 0;

                    // A pause at the current position uses up the reveal step instead of
                    // advancing. A value of 4 holds four steps, which is 12 ticks at delay 3, and
                    // then its entry is removed.
                    if (diiPauses.ContainsKey(iLinePosition))
                    {
                        // A hard pause sets bPaused and keeps its entry, so the position stays
                        // until JumpToEnd moves past it.
                        if (diiPauses[iLinePosition] >= 100)
                        {
                            bPaused = true;
                        }
                        else
                        {
                            diiPauses[iLinePosition]--;
                            if (diiPauses[iLinePosition] <= 0)
                            {
                                diiPauses.Remove(iLinePosition);
                            }
                        }
                    }
                    else
                    {
                        iLinePosition++;
                        xTextBatch.OverridePosition(iLinePosition);

                        string sMode = xTextBatch.GetLastString__();
                        char cFirst = sMode[sMode.Length - 1];
                        switch (cFirst)
                        {
                            case ' ':
                                break;
                            case '.':
                                break;
                        }

                        // Once the position runs past the parsed length, the whole line is shown.
                        if (iLinePosition < sParsedLine.Length)
                        {
                            sDisplayLine = sParsedLine.Substring(0, iLinePosition);
                        }
                        else
                        {
                            sDisplayLine = sParsedLine;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Jumps the reveal straight to iPos and restarts the frame count; pauses and bPaused are
        /// left unchanged.
        /// </summary>
        public void SetPosition (int iPos)
        {
            iLinePosition = iPos;
            iFrameCount = 0;
            xTextBatch.OverridePosition(iPos);

            if (iLinePosition < sParsedLine.Length)
                sDisplayLine = sParsedLine.Substring(0, iLinePosition);
            else
                sDisplayLine = sParsedLine;
        }

        public string ParseString(string s, int iLength)
        {
            s = Program.GetTheGame().String_ParseLibraryStrings(s);
            s = Program.GetTheGame().Dialogue_ParseVariables(s);
            s = Program.GetTheGame().String_ParseButtons(s);
            // Wrapping is applied while the [p...] tags are still in the text; they are removed
            // only in the next step.
            s = Utility.String_CutToSize(s, iLength, font);

            s = Dialogue_Diamosasa(s);

            return s;
        }
        public string Dialogue_Diamosasa(string sOriginal)
        {
            // Pauses left over from the previous line are dropped before the new ones are
            // collected.
            diiPauses.Clear();

            bool bKeepGoing = true;
            int iIndex = 0;
            while (bKeepGoing)
            {
                int i2 = sOriginal.IndexOf("[p",iIndex);
                int i3 = sOriginal.IndexOf("]", i2 + 1);
                if (i2 == -1 || i3 == -1) break;

                // The tag body lies between "[p" and "]": "[p12]" gives "12", and "[pp]" gives
                // "p".
                string sPause = sOriginal.Substring(i2+2, i3-i2-2);
                int iPos = i2;


                // Auto-internalize the pause by taking into consideration the
                //  brackets, which are "hidden" by the <167> stuff already.
                bool bStilHasBracket = true;
                string sSearch = sOriginal;
                while (bStilHasBracket)
                {
                    // Brace groups between iIndex and the tag are subtracted so the key counts
                    // only visible characters. In "{ab}cd[p5]" the tag sits at 6, the group is 4
                    // long, and the key becomes 2.
                    int iOpenBracket = sSearch.IndexOf("{", iIndex, iPos-iIndex);
                    if (iOpenBracket == -1) break;
                    int iCloseBracket = sSearch.IndexOf("}", iOpenBracket, iPos - iOpenBracket);
                    if (iCloseBracket == -1) break;

                    iPos -= (iCloseBracket - iOpenBracket + 1);
                    sSearch = sSearch.Remove(iOpenBracket, iCloseBracket - iOpenBracket + 1);
                }

                if (sPause.Length > 0 && sPause[0] == 'p')
                {
                    // A body starting with 'p' becomes a hard pause of 100.
                    diiPauses[iPos] = 100;
                }
                else
                {
                    int iPauseAmount = 0;
                    bool bCanConvert =(sPause.Length > 0 && int.TryParse(sPause, out iPauseAmount));
                    // A tag with an empty or non-numeric body stays in the text, and the search
                    // resumes after its "]"; removed tags need no skip because the text closes up
                    // behind them.
                    if (!bCanConvert)
                    {
                        iIndex = i3 + 1;
                        continue;
                    }
                    else diiPauses[iPos] = iPauseAmount;
                }

                // Now cut the weird darn string.
                sOriginal = sOriginal.Remove(i2, i3 - i2 + 1);
            }

            

            // Automatic pauses go after sentence punctuation followed by a space. They run after
            // the manual tags, and AddAutoPause never overwrites a key, so a manual tag at the
            // same position wins.
            AddAutoPause(sOriginal, ". ", 4);
            AddAutoPause(sOriginal, "! ", 4);
            AddAutoPause(sOriginal, "? ", 4);
            AddAutoPause(sOriginal, ", ", 2);
            
            return sOriginal;
        }
        private void AddAutoPause(string sOriginal, string sLookFor, int iPauseAmount)
        {
            bool bKeepGoing = true;
            int iIndex = 0;
            while (bKeepGoing)
            {
                int i2 = sOriginal.IndexOf(sLookFor, iIndex);
                if (i2 == -1) return;

                int iPos = i2; // Save the original pos    
                

                // Auto-internalize the pause by taking into consideration the
                //  brackets, which are "hidden" by the <167> stuff already.
                bool bStilHasBracket = true;
                string sSearch = sOriginal;
                while (bStilHasBracket)
                {
                    int iOpenBracket = sSearch.IndexOf("{", iIndex, iPos - iIndex);
                    if (iOpenBracket == -1) break;
                    int iCloseBracket = sSearch.IndexOf("}", iOpenBracket, iPos - iOpenBracket);
                    if (iCloseBracket == -1) break;

                    iPos -= (iCloseBracket - iOpenBracket + 1);
                    sSearch = sSearch.Remove(iOpenBracket, iCloseBracket - iOpenBracket + 1);
                }

                iIndex = i2 + sLookFor.Length;

                // The key sits just past the punctuation and space: in "Hi. You", ". " is at 2, so
                // the pause is at 4, after "Hi. " is shown.
                if (diiPauses.ContainsKey(iPos + sLookFor.Length) == false)
                {
                    diiPauses[iPos + sLookFor.Length] = iPauseAmount;
                }
            }
        }

        public void JumpToEnd()
        {
            bool bEvenTheLastOne = false;
            if (!bPaused)
            {
                // We only jump to the next pause, IF THERE IS ONE.
                int iMin = 1000000;
                foreach (KeyValuePair<int,int> kvp in diiPauses)
                {
                    // Looks for the nearest hard pause, one of 100 or more, at or after the
                    // current position.
                    if (kvp.Key >= iLinePosition && kvp.Value >= 100 && kvp.Key < iMin)
                        iMin = kvp.Key;
                }

                if (iMin >= 1000000)
                {
                    if (xTextBatch != null)
                    {
                        bEvenTheLastOne = true;
                        
                    }
                }
                else
                {
                    // Stops one short of the hard pause and sets bPaused; with a pause at 12, the
                    // position becomes 11.
                    iLinePosition = iMin - 1;
                    bPaused = true;
                }
            }
            else
            {
                // A call made while paused releases the pause and steps past its key, so Update
                // does not stop there again.
                bPaused = false;
                iLinePosition++;
            }


            // With no hard pause ahead, the reveal finishes: the TextBatch override is cancelled,
            // the position is set to the full length and every pause is cleared.
            if (bEvenTheLastOne)
            {
                bPaused = false;
                xTextBatch.CancelOverride();
                iFrameCount = iFrameDelay;
                iLinePosition = sParsedLine.Length;
                diiPauses.Clear();
            }
        }

        public void SetNewLine(string s, SpriteFont p_font)
        {
            bPaused = false;
            font = p_font;
            // Width 237 is used with a speaker; SetNewLineNoSpeaker wraps at 342 instead.
            this.sParsedLine = this.ParseString(s, 237);
            xTextBatch = new TextBatch(p_font, this.sParsedLine, Microsoft.Xna.Framework.Color.White, -1);
            xTextBatch.OverridePosition(0); // This will cache the results
            this.sDisplayLine = "";
            this.sNameOverride = "";
            this.iLinePosition = 0;
        }

        public void SetNewLineNoSpeaker(string s, SpriteFont p_font)
        {
            font = p_font;
            this.sParsedLine = this.ParseString(s, 342);
            xTextBatch = new TextBatch(p_font, this.sParsedLine, Microsoft.Xna.Framework.Color.White, -1);
            xTextBatch.OverridePosition(0); // This will cache the results
            this.sDisplayLine = "";
            this.sNameOverride = "";
            this.iLinePosition = 0;
        }

        public bool IsAtEnd()
        {
            // Whether the reveal is finished is decided by the TextBatch position, not by
            // comparing iLinePosition with the line length.
            return xTextBatch.IsPositionAtEnd();
        }
    }
}
