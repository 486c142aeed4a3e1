/*
 * Draws three main menu screens: the arcade create-or-randomize chooser, the patch notes viewer
 * and the build channel info page. Each reads shared state from xGlobalData.xMainMenuData, such as
 * the selection index, page, scroll offset and current menu alpha, and multiplies its colors by
 * that alpha so the whole screen fades together. The patch notes screen lays its sections out top
 * to bottom with a running offset and writes bReachedEnd back into the shared state each frame.
 * Both scrolling screens draw part of their content between paired _RenderMaster_BeginStencil and
 * _RenderMaster_EndStencil calls. Their animated arrows take their sprite frame from
 * iTrueFrameUpdates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Steamworks;

namespace SoG
{
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
            /// <summary>
            /// Renders the create-or-randomize box for arcade mode.
            /// iCreateOrRandomizeRogueSelection chooses the highlighted entry: 0 is design hero, 1
            /// is randomize and 2 is back. The highlighted entry is drawn in white and the others
            /// in the dim tint. Only a highlighted 0 or 1 entry also gets a side notice holding its
            /// localized description.
            /// </summary>
            public void _Menu_Render_ArcadeModeCreateOrRandomRender(SpriteBatch spriteBatch)
            {
                float fUIAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;

                _Menu_RenderContentBox(spriteBatch, fUIAlpha, new Rectangle(235, 189, 173, 138));

                Vector2 vMenuPosition = new Vector2(250f, 209f + 28f * xGlobalData.xMainMenuData.iTopMenuSelection);

                // Dim tint for entries that are not selected; it is multiplied by fUIAlpha at each
                // draw, so it still fades with the menu.
                Color c = Color.Gray * 0.8f;

                if(xGlobalData.xMainMenuData.iCreateOrRandomizeRogueSelection == 0)
                {
                    // Drawn at (274,217)+(48,7) = (322,224). The description notice below is
                    // centered vertically on that same y of 224.
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_DesignHero, new Vector2(274, 217) + new Vector2(48, 7), null, Color.White * fUIAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_DesignHero), 1, SpriteEffects.None, 0);

                    string sInfoText = MiscTextLibrary_GetText("Menus", "MainMenu_CreateCharacter_Description");
                    SpriteFont xFont = FontManager.GetFont(FontManager.FontType.Reg7);

                    // When a translation exists, the font comes from the category named by that
                    // translation, with Reg7 passed as the type within the category. Otherwise the
                    // plain Reg7 font set just above is kept.
                    if (CAS.TranslationExists("Menus", "MainMenu_CreateCharacter_Description"))
                    {
                        xFont = FontManager.GetFontByCategory(CAS.GetMiscTextFontName("Menus", "MainMenu_CreateCharacter_Description"), FontManager.FontType.Reg7);
                    }

                    // Wrapped to 130 pixels, which matches the 130-pixel width of the notice
                    // rectangle.
                    sInfoText = Utility.String_CutToSize(sInfoText, 130, xFont);

                    // The measured height of the wrapped text centers the notice on y 224.
                    int iFontHeight = (int)xFont.MeasureString(sInfoText).Y;

                    // Example: with a text height of 20, the notice starts at y 224-10-3 = 211 and
                    // is 26 tall, leaving 3 pixels above and below. The text itself starts at 214,
                    // and x 415 insets it 3 pixels from the notice's left edge at 412.
                    _Menu_RenderNotice(spriteBatch, 1.0f, new Rectangle(412, 224 - iFontHeight / 2 - 3, 130, iFontHeight + 6), true);
                    _RenderMaster_RenderTextWithOutline(xFont, sInfoText, new Vector2(415, 224 - iFontHeight / 2), Vector2.Zero, 1f, Color.White * fUIAlpha, new Color(16, 86, 117), false);

                }
                else
                {
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_DesignHero, new Vector2(274, 217) + new Vector2(48, 7), null, c * fUIAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_DesignHero), 1, SpriteEffects.None, 0);
                }

                // A separate check rather than an else-if of the block above, so each entry is
                // drawn exactly once whatever the selection is. The randomize icon lands at
                // (321,249), and its notice is centered on y 250.
                if (xGlobalData.xMainMenuData.iCreateOrRandomizeRogueSelection == 1)
                {
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Randomize, new Vector2(276, 242) + new Vector2(45, 7), null, Color.White * fUIAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Randomize), 1, SpriteEffects.None, 0);

                    string sInfoText = MiscTextLibrary_GetText("Menus", "MainMenu_Randomize_Description");
                    SpriteFont xFont = FontManager.GetFont(FontManager.FontType.Reg7);

                    if (CAS.TranslationExists("Menus", "MainMenu_Randomize_Description"))
                    {
                        xFont = FontManager.GetFontByCategory(CAS.GetMiscTextFontName("Menus", "MainMenu_Randomize_Description"), FontManager.FontType.Reg7);
                    }

                    sInfoText = Utility.String_CutToSize(sInfoText, 130, xFont);

                    int iFontHeight = (int)xFont.MeasureString(sInfoText).Y;

                    _Menu_RenderNotice(spriteBatch, 1.0f, new Rectangle(412, 250 - iFontHeight / 2 - 3, 130, iFontHeight + 6), true);
                    _RenderMaster_RenderTextWithOutline(xFont, sInfoText, new Vector2(415, 250 - iFontHeight / 2), Vector2.Zero, 1f, Color.White * fUIAlpha, new Color(16, 86, 117), false);
                }
                else
                {
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_Randomize, new Vector2(276, 242) + new Vector2(45, 7), null, c * fUIAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_Randomize), 1, SpriteEffects.None, 0);
                }

                Color cBack;

                // The back button is white only for selection 2. Any other value, including
                // out-of-range ones, dims it.
                if(xGlobalData.xMainMenuData.iCreateOrRandomizeRogueSelection == 2)
                {
                    cBack = Color.White;
                }
                else
                {
                    cBack = c;
                }

                _Menu_RenderButton(spriteBatch, new Vector2(321, 291), cBack * fUIAlpha, RenderMaster.xLocalizedTextures.txMainMenu_Back);
            }

            /// <summary>
            /// Renders the patch notes page. It shows either the note at iCurrentPatchNoteIndex or,
            /// when bShowAggregate is set, a note merged from several entries. Below the header,
            /// the sections Additions, Changes and Bug Fixes are stacked with a running offset
            /// fBuffer that the scroll offset shifts up.
            /// </summary>
            public void _Menu_Render_PatchNotesRender(SpriteBatch spriteBatch)
            {
                // Grab Current Menu Alpha
                float fUIAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;

                // Pseudo Variables for Current and Last Menu Rendering Positions
                Vector2 vNewMenuPosition = new Vector2(250f, 209f + 28f * xGlobalData.xMainMenuData.iTopMenuSelection);

                // Render Notice, Title
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_PatchNotesDoubleSize, new Vector2(328, 34), null, Color.White * fUIAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_PatchNotesDoubleSize), 1, SpriteEffects.None, 0);

                // Render Content Box
                _Menu_RenderContentBox(spriteBatch, fUIAlpha, new Rectangle(138, 46, 368, 283));
                _Menu_RenderContentBox(spriteBatch, fUIAlpha, new Rectangle(138, 46, 368, 283));
                _Menu_RenderContentBox(spriteBatch, fUIAlpha, new Rectangle(138, 46, 368, 283));

                // Render Chosen Patch Note Title
                Color cTitle = new Color(226, 228, 240) * fUIAlpha;
                Color cOutline = Color.Black * fUIAlpha;

                // Grab Patch Note Data
                GlobalData.MainMenu.PatchNoteMenu.PatchNotes xNote = GlobalData.MainMenu.PatchNoteMenu.lxNotes[xGlobalData.xMainMenuData.xPatchNoteMenu.iCurrentPatchNoteIndex];

                // Filled in only in aggregate mode, where it ends up holding the name of the last
                // note merged. It forms the lower end of the title's version range.
                string sOldPatch = "";

                // The lookup above runs before this check, so iCurrentPatchNoteIndex must be a
                // valid index even in aggregate mode. The merged note is rebuilt on every frame
                // from the first min(Count, iAggregateNumber) entries, taken in index order.
                // Example: with 5 notes and iAggregateNumber 3, indices 0, 1 and 2 are merged and
                // sOldPatch becomes lxNotes[2].sPatchName. With iAggregateNumber 0 the loop does
                // not run, the note stays empty and sOldPatch stays "".
                if (xGlobalData.xMainMenuData.xPatchNoteMenu.bShowAggregate == true)
                {
                    // The Add calls below need a new PatchNotes to start with all three of its
                    // lists created.
                    xNote = new GlobalData.MainMenu.PatchNoteMenu.PatchNotes();
                    for (int i = 0; (i < GlobalData.MainMenu.PatchNoteMenu.lxNotes.Count) && (i < GlobalData.MainMenu.PatchNoteMenu.iAggregateNumber); i++)
                    {
                        GlobalData.MainMenu.PatchNoteMenu.PatchNotes xAddition = GlobalData.MainMenu.PatchNoteMenu.lxNotes[i];
                        sOldPatch = xAddition.sPatchName;

                        // Index 0 names the merged note. The same value is assigned on every pass,
                        // and it also forms the upper end of the title range.
                        xNote.sPatchName = GlobalData.MainMenu.PatchNoteMenu.lxNotes[0].sPatchName;
                        xNote.sShortDescription = "";
                        for (int x = 0; x < xAddition.lsAdditions.Count; x++)
                        {
                            xNote.lsAdditions.Add(xAddition.lsAdditions[x]);
                        }
                        for (int x = 0; x < xAddition.lsBugFixes.Count; x++)
                        {
                            xNote.lsBugFixes.Add(xAddition.lsBugFixes[x]);
                        }
                        for (int x = 0; x < xAddition.lsChanges.Count; x++)
                        {
                            xNote.lsChanges.Add(xAddition.lsChanges[x]);
                        }
                    }
                }

                // Begin Stencil
                _RenderMaster_BeginStencil(new Rectangle(147, 57, 349, 261));

                // Pseudo Scroll Variable
                float fScroll = xGlobalData.xMainMenuData.xPatchNoteMenu.iScrollOffset;
                // Running vertical offset of the content below the header. Each item adds its
                // height plus 5, and each finished section adds 17.
                float fBuffer = 0;

                // Render Title
                string sPatchTitle = "Version " + xNote.sPatchName;
                // Example title in aggregate mode: "Versions " + lxNotes[2] name + " - " +
                // lxNotes[0] name.
                if(xGlobalData.xMainMenuData.xPatchNoteMenu.bShowAggregate == true)
                {
                    sPatchTitle = "Versions " + sOldPatch + " - " + GlobalData.MainMenu.PatchNoteMenu.lxNotes[0].sPatchName;
                }

                // The origin is half of the measured size rounded to ints, so the title is
                // centered on x 320, and it moves up as fScroll grows.
                _RenderMaster_RenderTextWithOutline(FontManager.Bold10, sPatchTitle, new Vector2(320, 70f - fScroll), Utility.Vector2_ToInts(FontManager.Bold10.MeasureString(sPatchTitle) / 2), 1, cTitle, cOutline, false);
                Utility.String_CutToSize(xNote.sShortDescription, 300, FontManager.Bold8Spacing1);

                string sLastPlayed = "";
				Color cAddCol = Color.White;
				// Base y for the first section heading. It becomes 105 when the aggregate prompt
				// takes the line at y 95.
				int iOffsetY = 95;
				if(xGlobalData.xMainMenuData.xPatchNoteMenu.bShowAggregate == false)
                {
                    // Compared with sLastRead by string equality. Any other value produces the
                    // "last played version" wording.
                    if(GlobalData.MainMenu.PatchNoteMenu.sLastRead == xNote.sPatchName)
                    {
                        sLastPlayed = "You last played this version";
                    }
                    else
                    {
                        sLastPlayed = "You last played version " + GlobalData.MainMenu.PatchNoteMenu.sLastRead;
                    }
					// When more than one patch is pending, the message is forced to name sLastRead
					// even if it equals this note. A prompt is also added whose button placeholder
					// is replaced by String_ParseButtons.
					if(GlobalData.MainMenu.PatchNoteMenu.iAggregateNumber > 1)
					{
						cAddCol = Color.White;
						sLastPlayed = "You last played version " + GlobalData.MainMenu.PatchNoteMenu.sLastRead;
						string sAdd = "Press " + String_ParseButtons("[R1BUTTON]") + " to aggregate all " + GlobalData.MainMenu.PatchNoteMenu.iAggregateNumber + " patches!";
						_RenderMaster_RenderTextWithOutline(FontManager.Bold7Spacing1, sAdd, new Vector2(320, 95f - fScroll), Utility.Vector2_ToInts(FontManager.Bold7Spacing1.MeasureString(sAdd) / 2), 1, cAddCol * fUIAlpha, cOutline, false);
						iOffsetY = 105;
					}
                }
                else
                {
                    // In aggregate mode there is no prompt, so iOffsetY stays 95.
                    sLastPlayed = "(Showing aggregate of all patches you've missed)";
                }

				// Drawn on y 83 between the title at 70 and the sections that start at iOffsetY,
				// and centered on x 320 like the title.
				_RenderMaster_RenderTextWithOutline(FontManager.Bold7Spacing1, sLastPlayed, new Vector2(320, 83f - fScroll), Utility.Vector2_ToInts(FontManager.Bold7Spacing1.MeasureString(sLastPlayed) / 2), 1, cAddCol * fUIAlpha, cOutline, false);

                float fYFinal = 0;

                // A heading is placed at iOffsetY + fBuffer - fScroll, and each item 18 below it.
                // Example with no scroll: Additions at y 95 and its first item at 113. After two
                // items 10 pixels tall, fBuffer is 15+15+17 = 47, so Changes goes at y 142.
                if (xNote.lsAdditions.Count > 0)
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Bold10, "Additions", new Vector2(166, iOffsetY - fScroll + fBuffer), Vector2.Zero, 1, new Color(111, 255, 111) * fUIAlpha, cOutline, false);

                    for (int i = 0; i < xNote.lsAdditions.Count; i++)
                    {
                        fYFinal = iOffsetY + 18 + fBuffer - fScroll;
                        // Each entry is wrapped to 280 pixels and measured after wrapping, so an
                        // entry spanning several lines pushes everything below it further down.
                        string s = Utility.String_CutToSize(xNote.lsAdditions[i], 280, FontManager.Bold7Spacing1, false);

                        // Items outside y 0 to 360 are not drawn but still add to fBuffer, so the
                        // layout below them stays the same. Headings are drawn without this check.
                        if ((fYFinal > 0) && (fYFinal < 360))
                        {
                            spriteBatch.Draw(xGlobalData.xMainMenuData.txPatchNote_Dot, new Vector2(170, fYFinal + 3), null, Color.White * fUIAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);


                            _RenderMaster_RenderTextWithOutline(FontManager.Bold7Spacing1, s, new Vector2(182, fYFinal), Vector2.Zero, 1, cTitle, cOutline, false);
                        }

                        fBuffer += 5 + (int)(FontManager.Bold7Spacing1.MeasureString(s).Y);
                    }

                    fBuffer += 17;
                }

                // Same layout as Additions, continuing from the fBuffer that earlier sections
                // left. When a section has no items it adds no space.
                if (xNote.lsChanges.Count > 0)
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Bold10, "Changes", new Vector2(166, iOffsetY - fScroll + fBuffer), Vector2.Zero, 1, new Color(255, 255, 111) * fUIAlpha, cOutline, false);

                    for (int i = 0; i < xNote.lsChanges.Count; i++)
                    {
                        fYFinal = iOffsetY + 18 + fBuffer - fScroll;
                        string s = Utility.String_CutToSize(xNote.lsChanges[i], 280, FontManager.Bold7Spacing1, false);

                        if ((fYFinal > 0) && (fYFinal < 360))
                        {
                            spriteBatch.Draw(xGlobalData.xMainMenuData.txPatchNote_Dot, new Vector2(170, fYFinal + 3), null, Color.White * fUIAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);


                            _RenderMaster_RenderTextWithOutline(FontManager.Bold7Spacing1, s, new Vector2(182, fYFinal), Vector2.Zero, 1, cTitle, cOutline, false);
                        }

                        fBuffer += 5 + (int)(FontManager.Bold7Spacing1.MeasureString(s).Y);
                    }
                    fBuffer += 17;
                }

                // Bug Fixes always comes last, whatever order the merged lists were built in.
                if (xNote.lsBugFixes.Count > 0)
                {
                    _RenderMaster_RenderTextWithOutline(FontManager.Bold10, "Bug Fixes", new Vector2(166, iOffsetY - fScroll + fBuffer), Vector2.Zero, 1, new Color(246, 56, 56) * fUIAlpha, cOutline, false);

                    for (int i = 0; i < xNote.lsBugFixes.Count; i++)
                    {
                        fYFinal = iOffsetY + 18 + fBuffer - fScroll;
                        string s = Utility.String_CutToSize(xNote.lsBugFixes[i], 280, FontManager.Bold7Spacing1, false);

                        if ((fYFinal > 0) && (fYFinal < 360))
                        {
                            spriteBatch.Draw(xGlobalData.xMainMenuData.txPatchNote_Dot, new Vector2(170, fYFinal + 3), null, Color.White * fUIAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);


                            _RenderMaster_RenderTextWithOutline(FontManager.Bold7Spacing1, s, new Vector2(182, fYFinal), Vector2.Zero, 1, cTitle, cOutline, false);
                        }

                        fBuffer += 5 + (int)(FontManager.Bold7Spacing1.MeasureString(s).Y);
                    }
                    fBuffer += 17;
                }

                // The end counts as reached once the content's bottom, fBuffer + 135 - fScroll, is
                // above 316. Example: with fBuffer 250 and scroll 0 this gives 385, so the end is
                // not reached; at scroll 70 it gives 315, so it is. The flag is stored in shared
                // menu state and also decides the down arrows below.
                xGlobalData.xMainMenuData.xPatchNoteMenu.bReachedEnd = ((fBuffer + 135 - fScroll) < 316);

                // Render Arrows

                int iIntervalScrollFrame = iTrueFrameUpdates / 4 % 22;

                // The arrow sheet holds 22 frames of 19x23 side by side, and the frame advances
                // every 4 updates. Example: iTrueFrameUpdates 100 gives 25 % 22 = 3, so the source
                // x is 57.
                int iTexWidth = 19;
                int iTexHeight = 23;
                Rectangle xArrowTexRect = new Rectangle(iTexWidth * iIntervalScrollFrame, 0, iTexWidth, iTexHeight);

                // Flipped arrows appear at the top corners once any scroll offset exists.
                if (fScroll > 0)
                {
                    spriteBatch.Draw(InGameMenu.txScrollArrowEnforcer, new Vector2(147 + 9, 59 + 9), new Rectangle?(xArrowTexRect), Color.White * fUIAlpha, 0, new Vector2(9, 11), 1, SpriteEffects.FlipVertically, 0);
                    spriteBatch.Draw(InGameMenu.txScrollArrowEnforcer, new Vector2(484, 59 + 9), new Rectangle?(xArrowTexRect), Color.White * fUIAlpha, 0, new Vector2(9, 11), 1, SpriteEffects.FlipVertically, 0);
                }

                // Unflipped arrows appear at the bottom corners while content remains below the
                // area.
                if (!xGlobalData.xMainMenuData.xPatchNoteMenu.bReachedEnd)
                {
                    spriteBatch.Draw(InGameMenu.txScrollArrowEnforcer, new Vector2(156, 305), new Rectangle?(xArrowTexRect), Color.White * fUIAlpha, 0, new Vector2(9, 11), 1, SpriteEffects.None, 0);
                    spriteBatch.Draw(InGameMenu.txScrollArrowEnforcer, new Vector2(484, 305), new Rectangle?(xArrowTexRect), Color.White * fUIAlpha, 0, new Vector2(9, 11), 1, SpriteEffects.None, 0);
                }

                // The stencil is closed before the side arrows at x 141 and 503, which lie outside
                // the stencil rectangle from x 147 to 496.
                _RenderMaster_EndStencil();

                // The merged view is not tied to one index, so the early return leaves out the
                // next and previous arrows.
                if (xGlobalData.xMainMenuData.xPatchNoteMenu.bShowAggregate)
                {
                    return;
                }

                // Render Next / Prev..

                if (xGlobalData.xMainMenuData.xPatchNoteMenu.iCurrentPatchNoteIndex < (GlobalData.MainMenu.PatchNoteMenu.lxNotes.Count - 1))
                {
                    // Rotated +90° on the left side, shown while a higher index exists. The arrow
                    // rotated -90° on the right is shown while the index is above 0.
                    spriteBatch.Draw(InGameMenu.txScrollArrowEnforcer, new Vector2(141, 194), new Rectangle?(xArrowTexRect), Color.White * fUIAlpha, MathHelper.Pi * 0.5f, new Vector2(9, 11), 1, SpriteEffects.None, 0);
                }
                if (xGlobalData.xMainMenuData.xPatchNoteMenu.iCurrentPatchNoteIndex > 0)
                {
                    spriteBatch.Draw(InGameMenu.txScrollArrowEnforcer, new Vector2(503, 194), new Rectangle?(xArrowTexRect), Color.White * fUIAlpha, -MathHelper.Pi * 0.5f, new Vector2(9, 11), 1, SpriteEffects.None, 0);
                }
            }

            // Render Build Version Info
            public void _Menu_Render_BuildVersionInfoRender(SpriteBatch spriteBatch)
            {
                // Works out a channel label and blurb from the Steam beta branch and renders two
                // info pages chosen by xUpdateSettingMenu.iCurrentPage. The defaults below cover a
                // build that is not running through Steam.
                float fUIAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;
                string sBetaName = "default";
                string sPrintName = "DRM Free";
                string sPrintInfo = "A stable build version, updated less often";
                bool bStable = true;

                // The Steam query runs only when bUsingSteam is set, because && stops early
                // otherwise. The call writes the branch name through the out parameter within a
                // 64-character limit and returns true when a beta branch is active. A false
                // return, or no Steam at all, leads to the "Stable" name.
                if(SteamworksMan.bUsingSteam && SteamApps.GetCurrentBetaName(out sBetaName, 64))
                {
                    // Any beta branch gets the Frontline label and blurb first. The known branch
                    // names below then replace the label, and most of them the blurb too.
                    sPrintName = "Frontline";
                    sPrintInfo = "A build for fast updates and helping us bug hunt";

                    if(sBetaName == "inhouse")
                    {
                        sPrintName = "Inhouse";
                    }
                    else if(sBetaName == "meatshield")
                    {
                        sPrintName = "Meat Shield aka Bugfest";
                        sPrintInfo = "A build for people who just friggin loves them bugs";
                    }
                    else if(sBetaName == "specops1")
                    {
                        sPrintName = "Specops";
                        sPrintInfo = "A build for special bug hunting scenarios";
                    }
                    else if(sBetaName.Contains("v0."))
                    {
                        // Any branch whose name contains "v0." is labeled Old Stable but keeps the
                        // Frontline blurb.
                        sPrintName = "Old Stable";
                    }
                }
                else
                {
                    sBetaName = "Stable";
                }

                // True only after the else branch, or if a beta branch were itself named "Stable".
                // Every other beta, Old Stable included, takes the frontline pages below.
                bStable = (sBetaName == "Stable");

                // Example: the Specops branch gives "Specops Beta Version " followed by
                // sVersionNumberOnly.
                string sFinalBuildName = (sPrintName + " Beta Version " + sVersionNumberOnly);

                // How many menus are there
                int iMenus = 2;

                // Pseudo Variables for Current and Last Menu Rendering Positions
                Vector2 vNewMenuPosition = new Vector2(250f, 209f + 28f * xGlobalData.xMainMenuData.iTopMenuSelection);

                // Render Notice, Title
                spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_UpdateSettingsDoubleSize, new Vector2(328, 34), null, Color.White * fUIAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_UpdateSettingsDoubleSize), 1, SpriteEffects.None, 0);

                // Render Content Box
                _Menu_RenderContentBox(spriteBatch, fUIAlpha, new Rectangle(138, 46, 368, 283));

                Color cTitle = Color.White * fUIAlpha;
                Color cOutline = Color.Black * fUIAlpha;


                // Begin Stencil
                _RenderMaster_BeginStencil(new Rectangle(147, 57, 349, 261));

                // The title and blurb use fixed y values 70 and 83 with no scroll, because this
                // page does not scroll.
                _RenderMaster_RenderTextWithOutline(FontManager.Bold10, sFinalBuildName, new Vector2(320, 70), Utility.Vector2_ToInts(FontManager.Bold10.MeasureString(sFinalBuildName) / 2), 1, cTitle, cOutline, false);

                Color cSubTitle = Color.White;

                _RenderMaster_RenderTextWithOutline(FontManager.Bold7Spacing1, sPrintInfo, new Vector2(320, 83), Utility.Vector2_ToInts(FontManager.Bold7Spacing1.MeasureString(sPrintInfo) / 2), 1, cSubTitle * fUIAlpha, cOutline, false);

                string sClaim;

                // The stencil covers only the title and blurb. The page body below is drawn after
                // it is closed.
                _RenderMaster_EndStencil();

                // Each channel has two pages: page 0 describes the current channel and page 1
                // explains how to switch. A page value other than 0 or 1 draws no body text.
                if(bStable)
                {
                    if(xGlobalData.xMainMenuData.xUpdateSettingMenu.iCurrentPage == 0)
                    {
                        // Wrapped to 280 pixels and drawn from (172,116). Page 1 uses the same
                        // position.
                        sClaim = Utility.String_CutToSize("This is a \"stable\" release, meaning it's only updated when a large feature is to be added, and other users have already done some testing.\n\nPress right for more info on joining the Frontline version, where you'll get faster updates while helping us iron out the bugs.", 280, FontManager.Bold7Spacing1);
                        _RenderMaster_RenderTextWithOutline(FontManager.Bold7Spacing1, sClaim, new Vector2(172, 116), Vector2.Zero, 1, cTitle, cOutline, false);
                    }
                    else if(xGlobalData.xMainMenuData.xUpdateSettingMenu.iCurrentPage == 1)
                    {
                        string sSteam = Utility.String_CutToSize("The Frontline version is only available on Steam. To join it, follow these instructions:\n\n1) Go to your Steam Library of games, and right click on Secrets of Elmevo.\n\n2) Click on the last alternative: Properties.\n\n3) Go to the tab named Betas.\n\n4) Change the setting to opt into Frontline\n\n5) Restart Steam", 280, FontManager.Bold7Spacing1);
                        _RenderMaster_RenderTextWithOutline(FontManager.Bold7Spacing1, sSteam, new Vector2(172, 116), Vector2.Zero, 1, cTitle, cOutline, false);
                    }
                }
                else
                {
                    if(xGlobalData.xMainMenuData.xUpdateSettingMenu.iCurrentPage == 0)
                    {
                        // Wrapped to 280 pixels like the stable text. Its extra length only pushes
                        // the lines further down, since nothing here scrolls.
                        sClaim = Utility.String_CutToSize("This is a \"frontline\" release, meaning it's updated as soon as we want to test a feature. This means it can be unstable and you may run into bugs more frequently, but you'll get faster access to new features. It's not suited if you need a stable version to, for example, make videos.\n\nPress right for more info on joining the Stable version, where updates are much less frequent, but stability is greater.", 280, FontManager.Bold7Spacing1);
                        _RenderMaster_RenderTextWithOutline(FontManager.Bold7Spacing1, sClaim, new Vector2(172, 116), Vector2.Zero, 1, cTitle, cOutline, false);
                    }
                    else if(xGlobalData.xMainMenuData.xUpdateSettingMenu.iCurrentPage == 1)
                    {
                        string sSteam = Utility.String_CutToSize("All non-Steam versions of the game are Stable. To return your Steam build to stable as well, follow these instructions:\n\n1) Go to your Steam Library of games, and right click on Secrets of Elmevo.\n\n2) Click on the last alternative: Properties.\n\n3) Go to the tab named Betas.\n\n4) Change the setting to opt into NONE\n\n5) Restart Steam", 280, FontManager.Bold7Spacing1);
                        _RenderMaster_RenderTextWithOutline(FontManager.Bold7Spacing1, sSteam, new Vector2(172, 116), Vector2.Zero, 1, cTitle, cOutline, false);
                    }
                }

                // Render Arrows

                int iIntervalScrollFrame = iTrueFrameUpdates / 4 % 22;

                // These are the same animated sprite frames as the patch notes arrows.
                int iTexWidth = 19;
                int iTexHeight = 23;
                Rectangle xArrowTexRect = new Rectangle(iTexWidth * iIntervalScrollFrame, 0, iTexWidth, iTexHeight);

                // Render Next / Prev..

                if (xGlobalData.xMainMenuData.xUpdateSettingMenu.iCurrentPage > 0)
                {
                    // Unlike the patch notes screen, the arrow rotated +90° on the left here means
                    // a lower page exists.
                    spriteBatch.Draw(InGameMenu.txScrollArrowEnforcer, new Vector2(141, 194), new Rectangle?(xArrowTexRect), Color.White * fUIAlpha, MathHelper.Pi * 0.5f, new Vector2(9, 11), 1, SpriteEffects.None, 0);

                }
                // iMenus is 2, so the right arrow shows only on page 0.
                if (xGlobalData.xMainMenuData.xUpdateSettingMenu.iCurrentPage < (iMenus - 1))
                {
                    spriteBatch.Draw(InGameMenu.txScrollArrowEnforcer, new Vector2(503, 194), new Rectangle?(xArrowTexRect), Color.White * fUIAlpha, -MathHelper.Pi * 0.5f, new Vector2(9, 11), 1, SpriteEffects.None, 0);
                }
            }
	}
}
