/*
 * Shows a typewriter-style monologue over a black screen and holds the running cutscene until the
 * text has been read. OnInstruction chooses the text from how many of three story flags are set,
 * or from the instruction id. It strips "[pN]" pause tags into diiPauses, builds the TextBatch and
 * registers the background and a delegate renderer. After a 45-frame delay, Update reveals one
 * character per four frames and honours the pauses. Once the text is fully shown, a 120-frame hold
 * and fade follows before Update clears the cutscene's bBreak and bWaitAtEnd flags, and Render
 * draws the text at the alpha this hold produces. Holding the action button speeds up both phases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class Ghostship_FX_BagMonologueBagman : Bagman
    {
        public override void OnAdd()
        {
            
        }

        private DelegateRenderComponent delRender;

        public void Render(SpriteBatch xSpriteBatch)
        {
            // Uses scale 1 when a "Dialogue" font category exists; otherwise the text is drawn at
            // double size.
            float fTextScale = 2f;
            if (FontManager.dsxCategoryFonts.ContainsKey("Dialogue"))
            {
                fTextScale = 1f;
            }

            if (iBagMonoState == 0) return;
            float fAlpha = 1f;
            // The text stays fully opaque for 60 frames after it ends, then fades linearly: frame
            // 90 gives 0.5 and frame 120 gives 0, the frame on which Update ends the monologue.
            if (iBagMonoAppearDisappearCounter > 60)
            {
                int iFadeCounter = iBagMonoAppearDisappearCounter - 60;
                fAlpha = 1f - iFadeCounter / 60f;
            }
            // (320, 180) is the middle of the 640 by 360 background, and the text is drawn with
            // centred alignment.
            xBagMonologue1.Render(xSpriteBatch, new Vector2(320, 180), fAlpha, TextBatch.TextAlignment.Center, fTextScale);
        }

        private TextBatch xBagMonologue1;
        /// <summary>
        /// Non-zero while a monologue runs; it holds the number of flags found, but Update and
        /// Render only test whether it is zero.
        /// </summary>
        private int iBagMonoState;
        private int iBagMonoCounter;
        private int iBagMonoAppearDisappearCounter;
        private int iCompleted;
        /// <summary>
        /// Maps a character position in the tag-free text to the number of frames the reveal stops
        /// there.
        /// </summary>
        Dictionary<int, int> diiPauses = new Dictionary<int, int>();
        RectangleRenderComponent rcMonologueBkg;
        /// <summary>
        /// Set by instruction 100 and cleared by 101. While it is set, the black background is not
        /// faded at the end and is not replaced by the next monologue, so one background can span
        /// several monologues.
        /// </summary>
        bool bKeepBackground;

        public override void Update()
        {
            if (iBagMonoState > 0)
            {
                // Holding action adds 2 more each frame, so the reveal runs three times as fast.
                iBagMonoCounter++;
                if (Program.game.xInput_Menu.Action.bDown)
                {
                    iBagMonoCounter += 2;
                }
                int iTimeToTextMove = 45;
                if (iBagMonoCounter >= iTimeToTextMove)
                {
                    int iTextMoveRequirement = 4;
                    // After the 45-frame delay, the number of visible characters is the logical
                    // counter / 4, less any pauses.
                    int iTextMoveLogicalCounter = iBagMonoCounter - iTimeToTextMove;

                    // Each pause already reached subtracts its length, clamped so the count can't
                    // fall back before that pause's position, which holds the reveal there for
                    // that many frames. For example, a 20-frame pause at position 10 turns logical
                    // 40–60 into 40, so 10 characters show for 20 frames, and 64 becomes 44, which
                    // is 11 characters. Later pauses are tested against the already reduced count.
                    foreach (KeyValuePair<int, int> p in diiPauses)
                    {
                        if (iTextMoveLogicalCounter / iTextMoveRequirement >= p.Key)
                        {
                            iTextMoveLogicalCounter -= p.Value;
                            if (iTextMoveLogicalCounter < p.Key * iTextMoveRequirement)
                            {
                                iTextMoveLogicalCounter = p.Key * iTextMoveRequirement;
                            }
                        }
                    }

                    xBagMonologue1.OverridePosition(iTextMoveLogicalCounter / iTextMoveRequirement);
                }

                if (xBagMonologue1.IsPositionAtEnd())
                {
                    // Drives the hold and fade; holding action doubles its speed.
                    iBagMonoAppearDisappearCounter++;
                    if (Program.game.xInput_Menu.Action.bDown)
                    {
                        iBagMonoAppearDisappearCounter++;
                    }

                    if (iBagMonoAppearDisappearCounter >= 120)
                    {
                        // On a network client outside the F3 locked-room zone, this branch returns
                        // on every later frame, so the state stays non-zero and the text remains.
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client &&
                          Program.game.xLevelMaster.xCurrentLevel.enZone != Level.ZoneEnum.GhostShip_F3LockedRoom)
                        {
                            return;
                        }

                        if (!bKeepBackground)
                        {
                            Program.game._EntityMaster_AddWatcher(
                        new Watchers.FadeOutRenderComponent(
                            rcMonologueBkg, 30, 1f, 0f), true);
                        }

                        // Clears the cutscene's bBreak and bWaitAtEnd flags; setting the state to
                        // 0 stops Update and hides the text in Render.
                        Program.game.xCutsceneMaster.bBreak = false;
                        Program.game.xCutsceneMaster.xActiveCutscene.bWaitAtEnd = false;
                        iBagMonoState = 0;
                    }
                }

            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 100)
            {
                bKeepBackground = true;
                return;
            }

            if (byInstructionID == 101)
            {
                bKeepBackground = false;
                return;
            }

            // A byte is never negative, so every id other than 100 and 101 starts a monologue.
            if (byInstructionID >= 0)
            {
                // When the arrival bagman's ship ambient cue exists, a watcher changes its volume
                // gradually.
                if (GhostShip_F0_ArrivalBagman.cueShipAmbient != null)
                {
                    Program.game._EntityMaster_AddWatcher(
                        new Watchers.GraduallyChangeVolumeInCueWatcher(GhostShip_F0_ArrivalBagman.cueShipAmbient, 70f, 0.03f), true);
                }
                // Counts the sword, shield and card flags, giving 0 to 3. This count becomes the
                // state, so with no flag set Update and Render do nothing for this monologue.
                iCompleted = 0;
                if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotSword))
                {
                    iCompleted++;
                }

                if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotShield))
                {
                    iCompleted++;
                }

                if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_GhostShip_SpookingtonGotCard))
                {
                    iCompleted++;
                }

                
                // Creates a fresh black GUI background with its own Camera unless one is being
                // kept; if bKeepBackground is set but none exists yet, one is still created.
                if (!bKeepBackground|| rcMonologueBkg==null)
                {
                    rcMonologueBkg = new RectangleRenderComponent(
                     new Rectangle(0, 0, 640, 360), Color.Black);
                    rcMonologueBkg.xCamera = new Camera();
                    Program.game.xRenderMaster.RegisterGUIRenderComponent(rcMonologueBkg);
                }

                
                iBagMonoState = iCompleted;
                iBagMonoCounter = 0;
                iBagMonoAppearDisappearCounter = 0;
                // The delegate renderer is registered only once per instance, and later monologues
                // reuse it.
                if (delRender == null)
                {
                    delRender = new DelegateRenderComponent(Render);
                    Program.game.xRenderMaster.RegisterAboveAllRenderComponent(delRender);
                }
                SpriteFont sf = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Reg7);
                // The default is Bag01, which also covers 0 or 1 flags; 2 flags give Bag02 and 3
                // give Bag03. Ids 1 to 7 then override this with the matching snippet whatever the
                // flags.
                string sText = CAS.GetLibraryText(
                    "DialogueSnippets", "Spookington_Bag01");
             

                if (iCompleted == 2)
                {
                    sText = CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag02");
                }
                else if (iCompleted == 3)
                {
                    sText = CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag03");
                }

                if (byInstructionID == 1)
                {
                    sText = CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag01");
                }
                else if (byInstructionID == 2)
                {
                    sText = CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag02");
                }
                else if (byInstructionID == 3)
                {
                    sText = CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag03");
               }
                
                else if (byInstructionID == 4)
                {
                    sText = CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag04");
                }
                else if (byInstructionID == 5)
                {
                    sText = CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag05");
                }
                else if (byInstructionID == 6)
                {
                    sText = CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag06");
                }
                else if (byInstructionID == 7)
                {
                    sText = CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag07");
                }
               
                // Pulls each "[pN]" tag out of the text. For example, "Hi[p30] there" finds the
                // tag at 2 and the "]" at 6, reads "30", stores diiPauses[3] = 30 and removes 5
                // characters to leave "Hi there". Because earlier tags are removed first, each key
                // is a position in the final text, and two tags at the same spot keep only the
                // later length. A length that fails to parse stops the loop, leaving that tag and
                // any later ones in the text.
                diiPauses.Clear();
                int iNextBreakLocation;
                do
                {
                    iNextBreakLocation = sText.IndexOf("[p");
                    int iClosingBracketPos = sText.IndexOf("]", iNextBreakLocation + 1);
                    if (iNextBreakLocation >= 0)
                    {
                        string sBreakLength = sText.Substring(iNextBreakLocation + 2, iClosingBracketPos - (iNextBreakLocation + 2));
                        int iBreakLength = 0;
                        if (!Int32.TryParse(sBreakLength, out iBreakLength))
                        {
                            break;
                        }
                        diiPauses[iNextBreakLocation + 1] = iBreakLength;
                        sText = sText.Remove(iNextBreakLocation, iClosingBracketPos - iNextBreakLocation + 1);
                    }
                }
                while (iNextBreakLocation >= 0);


                xBagMonologue1 = new TextBatch(sf, sText, Color.White);
                // Puts the reveal at position 0; Update moves it forward from frame 45.
                xBagMonologue1.MakeTextCentered(240);
                xBagMonologue1.OverridePosition(0);

            }
        }
    }
}
