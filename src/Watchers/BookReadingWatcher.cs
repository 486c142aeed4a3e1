/*
 * Shows a paged book overlay: pages are string IDs whose text is fetched and wrapped into text
 * batches, drawn centered on screen with a slide between pages and fades on opening and closing.
 * OnAdd loads the cover texture, registers Render as a GUI render component and takes over input.
 * AddPage must be called at least once, because the first call builds the first batch and Render
 * does nothing while the list is empty. ProcessInput turns pages or starts closing, and Update
 * advances the appear, page-slide and closing counters that Render reads.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace Watchers
{
    public class BookReadingWatcher : Watcher, ICanHazInput
    {
        /// <summary>
        /// Library string IDs under the "Books" category, one per page; index 0 is the title page
        /// drawn on the cover.
        /// </summary>
        public List<string> lsStringIDs = new List<string>();

        /// <summary>
        /// 1 to 9 while fading in, then -1 and counting down once fully shown; input is ignored
        /// until it reaches -1.
        /// </summary>
        private int iAppearCounter;

        /// <summary>
        /// 0 while open; 1 to 10 while fading out, and reaching 10 ends the book.
        /// </summary>
        private int iClosingCounter;

        public DelegateRenderComponent delRender;

        public FlagCodex.FlagID enRunAtFinish;

        private int iPage;

        private int iTextWidth = 300;

        private int iTitlePageWidth = 200;

        private int iPaddingX = 20;

        private int iPaddingY = 20;

        public Texture2D txBkg;

        public TextBatch xCurrentBatch;

        public TextBatch xPreviousBatch;

        /// <summary>
        /// 1 slides forward, -1 slides back, 0 means no slide and arrows are shown.
        /// </summary>
        private int iPageTransitionState;

        private int iPageTransitionDuration = 10;

        private int iPageTransitionCounter;

        /// <summary>
        /// Whether xPreviousBatch holds the title page, so it keeps the cover look while sliding
        /// away.
        /// </summary>
        private bool bPreviousPageWasCover;

        public string sCover = "cover07";

        public BookReadingWatcher()
        {
            // Input is claimed here and again in OnAdd.
            Program.game.xStolenInput = this;

            iPaddingX = 30;
        }

        public void Render(SpriteBatch spriteBatch)
        {
            if (lsStringIDs.Count == 0)
            {
                return;
            }

            Vector2 v2Bob = new Vector2(0, 0);

            // Drops the book in from below while appearing: counter 1 gives 20 px, 2 gives 10, 5
            // gives 4.
            if (iAppearCounter > 0)
            {
                v2Bob.Y = (int)((1f / iAppearCounter) * 20f);
            }

            if (iClosingCounter > 0)
            {
                // Sinks the book while closing, one pixel per step: counter 5 gives 5 px.
                v2Bob.Y = (int)((iClosingCounter / 10f) * 10f);
            }

            Vector2 v2Draw = new Vector2(247, 51) + v2Bob;

            int iFinalWidth = iTextWidth;

            if (iPage == 0)
            {
                iFinalWidth = iTitlePageWidth;
            }

            // Strip only used to place the arrows, centered on x 320 using the title width on page
            // 0.
            Rectangle r = new Rectangle(320 - (iFinalWidth + iPaddingX) / 2, 179, iFinalWidth + iPaddingX, 2);

            Vector2 v2PrevOffset = Vector2.Zero;
            Vector2 v2CurrentOffset = Vector2.Zero;

            // Runs 0 to 1 over the slide; at counter 5 of 10 it is 0.5, so a forward slide has the
            // new page 160 px to the right.
            float fProgress = iPageTransitionCounter / (float)iPageTransitionDuration;

            if (iPageTransitionState == 1)
            {
                v2CurrentOffset = new Vector2(320 * (1f - fProgress), 0);
                v2PrevOffset = new Vector2(-320 * fProgress);
            }
            else if (iPageTransitionState == -1)
            {
                v2CurrentOffset = new Vector2(-320 * (1f - fProgress), 0);
                v2PrevOffset = new Vector2(320 * fProgress, -320 * fProgress);
            }

            RenderTextbatch(spriteBatch, xCurrentBatch, v2CurrentOffset, iPage == 0);

            // Only present during a slide; Update clears it when the slide ends.
            if (xPreviousBatch != null)
            {
                RenderTextbatch(spriteBatch, xPreviousBatch, v2PrevOffset, bPreviousPageWasCover);
            }

            // Steps through 22 frames of 14 by 20 pixels in one strip, advancing every 4 frame
            // updates.
            int iFrame = Program.game.iTrueFrameUpdates / 4 % 22;

            int iFrameWidth = 14;
            int iFrameHeight = 20;

            Rectangle rSource = new Rectangle(iFrameWidth * iFrame, 0, iFrameWidth, iFrameHeight);

            // Arrows are hidden mid-slide and only shown where a neighbouring page exists.
            if (iPageTransitionState == 0)
            { 
                // Arrows

                if (iPage > 0)
                {
                    spriteBatch.Draw(House.txArrow, new Vector2(r.Left - 30, r.Center.Y), new Rectangle?(rSource), Color.White * delRender.fAlpha, (float)(Math.PI / 2f), new Vector2(7, 10), 1f, SpriteEffects.None, 0f);
                }
                if (iPage < lsStringIDs.Count - 1)
                {
                    spriteBatch.Draw(House.txArrow, new Vector2(r.Right + 30, r.Center.Y), new Rectangle?(rSource), Color.White * delRender.fAlpha, (float)(-Math.PI / 2f), new Vector2(7, 10), 1f, SpriteEffects.None, 0f);
                }
            }
        }

        /// <summary>
        /// Draws one page box centered at 320, 180 plus the slide offset, sized from the batch's
        /// measured text plus padding.
        /// </summary>
        public void RenderTextbatch(SpriteBatch spriteBatch, TextBatch xBatch, Vector2 v2Offset, bool bCover)
        {
            int iFinalWidth = iTextWidth;
            // Non-cover text is shifted 5 px right of the box center.
            int iTextPerWord = 5;

            if (bCover)
            {
                iFinalWidth = xBatch.iTextWidth;
                iTextPerWord = 0;
            }
            else
            {
                iFinalWidth = xBatch.iTextWidth;
            }

            int iBoxWidth = iFinalWidth + iPaddingX;
            int iBoxHeight = xBatch.iTextHeight + iPaddingY;

            Rectangle rBox = new Rectangle(320 - iBoxWidth / 2 + (int)v2Offset.X, 180 - iBoxHeight / 2 + (int)v2Offset.Y, iBoxWidth, iBoxHeight);

            if (bCover)
            {
                // The cover art sits 4 px left of and 36 px above the box.
                Vector2 v2Corner = new Vector2(rBox.Left - 4, rBox.Top - 36);

                spriteBatch.Draw(txBkg, v2Corner, new Rectangle?(new Rectangle(0, 0, 100, 205)), Color.White * delRender.fAlpha);
                // The cover art is drawn as a fixed 100 px left slice plus the texture's
                // right-hand part, so its width follows the box: a 230 px box draws the last 130
                // px of the texture after the first 100.
                int iClipFromRight = txBkg.Bounds.Right - (rBox.Width - 100);
                spriteBatch.Draw(txBkg, v2Corner + new Vector2(100, 0), new Rectangle?(new Rectangle(iClipFromRight, 0, txBkg.Width - iClipFromRight, 205)), Color.White * delRender.fAlpha);
            }
            else
            {
                GUI.RenderBoxTypeF_Paper(spriteBatch, delRender.fAlpha, rBox);
            }
            
            xBatch.Render(spriteBatch, new Vector2(rBox.Center.X, rBox.Top) + new Vector2(iTextPerWord, iPaddingY / 2), delRender.fAlpha, TextBatch.TextAlignment.TopMid, 1f);
        }

        /// <summary>
        /// Starts fully transparent with the appear counter at 1 so Update fades it in over the
        /// next frames.
        /// </summary>
        public override void OnAdd()
        {
            // Loads the cover named by sCover, so sCover must be set before the watcher is added.
            txBkg = SoG.CAS.RegionContent.Load<Texture2D>("GUI/HUD/Books/" + sCover);

            delRender = new DelegateRenderComponent(Render);
            
            Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);

            delRender.fAlpha = 0f;
            iAppearCounter = 1;

            Program.game._Input_StopAllMovement();
            Program.game.xStolenInput = this;

            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
        }

        public void AddPage(string sID)
        {
            lsStringIDs.Add(sID);

            // Only the first page triggers a build; later pages are built when turned to.
            if (lsStringIDs.Count == 1)
            {
                ChangePage(0);
            }
        }

        public void ChangePage(int iIndex)
        {
            bool bTitlePage = false;
            bool bCover = false;

            if (iIndex == 0)
            {
                bTitlePage = true;
            }

            if (bTitlePage)
            {
                bCover = true;
            }

            // Read before iPage is overwritten, so it describes the page being left.
            if (iPage == 0)
            {
                bPreviousPageWasCover = true;
            }
            else
            {
                bPreviousPageWasCover = false;
            }

            iPage = iIndex;

            // Retrieve our string.
            String sPageText = SoG.CAS.GetLibraryText("Books", lsStringIDs[iPage]);

            SpriteFont fntDefaultFont = SoG.CAS.GetAppropriateFont("Books", lsStringIDs[iPage], FontManager.FontType.Reg7);

            // Translations may override the book font through this string resource.
            string sOverride = SoG.CAS.GetLibraryText("TranslationOptions", "OverrideBookFont");

            // When the override string is not a FontType name, it is used as a font category name
            // instead.
            if (sOverride != "Reg7")
            {
                FontManager.FontType ftYeah = FontManager.FontType.Reg7;

                bool bIsTrue = Enum.TryParse<FontManager.FontType>(sOverride, out ftYeah);

                if (!bIsTrue)
                {
                    fntDefaultFont = SoG.FontManager.GetFontByCategory(sOverride, FontManager.FontType.Reg7);
                }
            }

            // The title page always uses the bold font, overriding any translation choice.
            if (bTitlePage)
            {
                fntDefaultFont = SoG.CAS.GetAppropriateFont("Books", lsStringIDs[iPage], FontManager.FontType.Bold8Spacing1);
            }

            // Retain the max width of our text.
            sPageText = Utility.String_CutToSize(sPageText, iTextWidth, fntDefaultFont);

            // Create a text batch for it.
            xPreviousBatch = xCurrentBatch;

            // The title page gets width -1 and white text, other pages brown text wrapped at
            // iTextWidth.
            xCurrentBatch = new TextBatch(fntDefaultFont, sPageText, bCover ? Color.White : new Color(97, 84, 75), iIndex == 0 ? -1 : iTextWidth, new float[1] { !bTitlePage ? 1f : 0f });

            if (!bCover)
            {
                xCurrentBatch.cShadow = Color.White * 0f;
            }
            else
            {
                if (!bTitlePage)
                {
                    xCurrentBatch.cShadow = Color.White * 0f;
                    xCurrentBatch.cOutline = Color.Black;
                }
            }

            if (iIndex == 0)
            {
                // Centers title lines within at least 135 px.
                xCurrentBatch.MakeTextCentered(Math.Max(135, xCurrentBatch.iTextWidth));
            }

            Program.game.xSoundSystem.PlayInterfaceCue("TurningPage");
        }

        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            // Input is acted on only when fully shown, not closing, and not mid-slide.
            if (iClosingCounter <= 0 && iAppearCounter <= -1 && iPageTransitionState == 0)
            {
                if (xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
                {
                    iClosingCounter = 1;
                }
                else
                {
                    if (xMenuInput.Right.bPressed || xMenuInput.Down.bPressed || xMenuInput.Action.bPressed)
                    {
                        if (iPage < lsStringIDs.Count - 1)
                        {
                            // ChangePage runs first so the new batch exists before the slide state
                            // is set.
                            ChangePage(iPage + 1);
                            iPageTransitionState = 1;
                        }
                    }
                    else if (xMenuInput.Left.bPressed || xMenuInput.Up.bPressed)
                    {
                        if (iPage > 0)
                        {
                            ChangePage(iPage - 1);
                            iPageTransitionState = -1;
                        }
                    }
                }
            }

            // These presses are cleared on every call, whether or not the book acted on them.
            xMenuInput.Action.bPressed = false;

            xMenuInput.MenuButton.bPressed = false;
            xMenuInput.MenuBack.bPressed = false;
        }

        public override void Update()
        {
            if (iPageTransitionState != 0)
            {
                iPageTransitionCounter++;

                // With duration 10, a slide lasts 10 updates, after which the previous page is
                // dropped.
                if (iPageTransitionCounter == iPageTransitionDuration)
                {
                    iPageTransitionCounter = 0;
                    iPageTransitionState = 0;

                    xPreviousBatch = null;
                }
            }

            if (iClosingCounter > 0)
            {
                iClosingCounter++;

                // Alpha falls by 0.1 per update: counter 4 gives 0.6, counter 10 gives 0.
                delRender.fAlpha = 1f - (iClosingCounter / 10f);

                if (iClosingCounter >= 10)
                {
                    // A zero flag means no trigger is fired at the end.
                    if (enRunAtFinish > 0)
                    {
                        Program.game._Trigger_HandleTriggerEvent(enRunAtFinish);
                    }

                    bToBeDestroyed = true;
                    delRender.Unregister();

                    // Input is only released if no other handler has taken it since.
                    if (Program.game.xStolenInput == this)
                    {
                        Program.game.xStolenInput = null;
                    }
                }
            }

            if (iAppearCounter > 0)
            {
                iAppearCounter++;

                // Alpha rises by 0.1 per update until counter 10, then the counter switches to -1.
                delRender.fAlpha = (iAppearCounter / 10f);

                if (iAppearCounter >= 10)
                {
                    iAppearCounter = -1;
                }
            }
            else if (iAppearCounter < 0)
            {
                // Counts down without limit once shown; only its sign matters to ProcessInput and
                // Render.
                iAppearCounter--;
            }
        }

        /// <summary>
        /// Releases input if the book is removed before finishing its closing fade.
        /// </summary>
        public override void OnRemove()
        {
            if (Program.game.xStolenInput == this)
            {
                Program.game.xStolenInput = null;
            }
        }
    }
}
