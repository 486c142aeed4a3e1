/*
 * Draws the journal page of the in-game menu for one frame, as part of the game class. The page's
 * state comes from xInGameMenu.xJournalView: the selected category, the menu level, the scroll
 * offsets, the content position and the sub-position. That state decides whether a category list
 * or a single entry's details are drawn. Entries come from the local player's journal info and
 * inventory, and from the static enemy, card and trophy tables. All drawing goes through the
 * shared spriteBatch, which is ended and restarted whenever an effect, a mask state or a clip area
 * has to change. The method also writes the left info box text IDs, and in the Maps category it
 * reorders the player's own treasure map list in place.
 */
#define GAME1_CONTENT

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using System.Collections.Generic;

namespace SoG
{
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{

        /// <summary>
        /// Called with the menu's current scale and fade. Every draw multiplies its tint by fAlpha
        /// and passes fScale, so the whole page fades and scales together. The body branches first
        /// on the selected category and then on the menu level. At Content level or shallower it
        /// draws the category's scrolling list; at a deeper level it draws the entry at
        /// iInContentPosition in detail. The sprite batch must already be open on entry, because
        /// the first Draw call comes before any Begin.
        /// </summary>
        public void _InGameMenu_RenderJournal(float fScale, float fAlpha)
        {
            // borderColor is the dimmed tint for inactive parts. bC is the working tint: it is
            // reassigned per section and per row, so any draw uses whatever value the most recent
            // branch left in it.
            Color borderColor = Color.Gray;
            Color bC = Color.White;

            // The right-hand window is lit once the cursor has entered the content (Content level
            // or deeper). While the player is still choosing a category, it is drawn gray.
            if (xInGameMenu.xJournalView.enMenuLevel >= InGameMenu.JournalView.MenuLevel.Content)
            {
                bC = Color.White;
            }
            else
            {
                bC = borderColor;
            }

            // The window is centred on (413, 203) because its origin is the centre of its own
            // bounds.
            spriteBatch.Draw(InGameMenu.txWindow_MainContent, new Vector2(413, 203), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txWindow_MainContent.Bounds.Center), fScale, SpriteEffects.None, 0f);

            // && binds tighter than ||, so the short scroll background is skipped only when the
            // category is Maps or CardAlbum and the level is Details. Quest and enemy detail views
            // still get this background and then draw the long one over it.
            if (xInGameMenu.xJournalView.enSelectedCategory != InGameMenu.JournalView.Categories.Maps && xInGameMenu.xJournalView.enSelectedCategory != InGameMenu.JournalView.Categories.CardAlbum || xInGameMenu.xJournalView.enMenuLevel != InGameMenu.JournalView.MenuLevel.Details)
            {
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Background, new Vector2(571, 79), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            }

            // Active and completed quests share one code path. They differ only in which quest log
            // list feeds it.
            if ((xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.ActiveQuests) || (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CompletedQuests))
            {
                // Every level up to and including Content shows the list, so the list is also
                // visible, dimmed, while the cursor is on the category column. Only a deeper level
                // falls through to the single-quest details view.
                if (xInGameMenu.xJournalView.enMenuLevel <= InGameMenu.JournalView.MenuLevel.Content)
                {
                    // The local is a reference to the player's own quest log list. This branch
                    // only reads it and never modifies it.
                    List<Quests.Quest> lxQuestsToDraw = xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests;
                    if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CompletedQuests)
                    {
                        lxQuestsToDraw = xLocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests;
                    }

                    // Draws the lower information window. It is centred on (413, 306) and is
                    // shared with the details panel drawn for the selected row.
                    spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(413, 306), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txWindow_ItemInformation.Bounds.Center), fScale, SpriteEffects.None, 0f);
                    // Four rows are visible at once. iScrollLength is the number of steps the
                    // window can move: 10 quests give 10 - 1 - 3 = 6, while 4 or fewer give zero
                    // or less, which means everything fits.
                    int iScrollLength = lxQuestsToDraw.Count - 1 - 3;
                    // When everything fits, the scrollbar thumb fills the whole 172-pixel track.
                    // It is built from a top cap, a mid strip cropped to 172 pixels, and a bottom
                    // cap at y 261.
                    if (iScrollLength <= 0)
                    {
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 00000087), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 00000089), new Rectangle(0, 0, 9, 172), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 00000261), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }
                    else
                    {
                        // The track is split evenly across all entries. With 10 quests, each entry
                        // gets 172 / 10 = 17.2 pixels, so the four-row thumb is 68.8 pixels, drawn
                        // 68 tall. A scroll offset of 2 moves the thumb down 34.4 pixels. The
                        // bottom cap sits after the truncated length, so the thumb's caps stay
                        // joined.
                        float fYSpritePerLine = 172f / (iScrollLength + 4);
                        float fYLengthScrollTop = fYSpritePerLine * 4;
                        float fYOffsetScroll = fYSpritePerLine * xInGameMenu.xJournalView.iScrollOffsetTopContent;
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 87 + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 89 + fYOffsetScroll), new Rectangle(0, 0, 9, (int)fYLengthScrollTop), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 89 + (int)fYLengthScrollTop + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }

                    // Draws the header bar above the rows. The rows are then drawn in list order.
                    spriteBatch.Draw(InGameMenu.txJournal_Quests_Namebar, new Vector2(283, 78), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    int iYInMenuContentOffset = 0;
                    // Draws at most four rows, starting at the top scroll offset. The loop also
                    // stops at the end of the list, so an empty log leaves only the window, the
                    // scrollbar and the header.
                    for (int i = xInGameMenu.xJournalView.iScrollOffsetTopContent; i < lxQuestsToDraw.Count && i < (4 + xInGameMenu.xJournalView.iScrollOffsetTopContent) ; i++)
                    {
                        // This holds the absolute list index. Subtracting the scroll offset in the
                        // position below turns it into a visible row number from 0 to 3.
                        iYInMenuContentOffset = i;
                        // A row is lit only when the cursor is inside the content and on that row.
                        // At Category level, the row under iInContentPosition still gets the
                        // selected bar and the details panel, but stays gray.
                        if (xInGameMenu.xJournalView.enMenuLevel >= InGameMenu.JournalView.MenuLevel.Content && xInGameMenu.xJournalView.iInContentPosition == i)
                        {
                            bC = Color.White;
                        }
                        else
                        {
                            bC = borderColor;
                        }

                        Quests.Quest qDraw = lxQuestsToDraw[i];
                        Quests.QuestDescription qDescription = lxQuestsToDraw[i].xDescription;
                        // Rows are 44 pixels apart, starting at y 99. For example, index 5 with
                        // scroll offset 3 is visible row 2, at y 99 + 88 = 187.
                        Vector2 v2BaseLocation = new Vector2(283, 99 + 44 * (iYInMenuContentOffset - xInGameMenu.xJournalView.iScrollOffsetTopContent));

                        // The selected row fills the shared details panel at the bottom with the
                        // quest's localized name and summary. The other rows draw only the plain
                        // bar.
                        if (xInGameMenu.xJournalView.iInContentPosition == i)
                        {
                            spriteBatch.Draw(InGameMenu.txJournal_Quests_Infobar_selected, v2BaseLocation, null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                            // This is the font pattern used throughout the file. A default font is
                            // picked first, and it is swapped for the named category font
                            // ("SmallTitle", "InMenuDescription", "LongDescription") only when CAS
                            // reports a translation for that text key. GetFontByCategory is also
                            // handed the default font type.
                            SpriteFont txtSmallTitleFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1), txtINMenuDescriptionFont = FontManager.GetFont(FontManager.FontType.Reg7);

                            if (CAS.TranslationExists("Quests", qDescription.sQuestNameReference))
                                txtSmallTitleFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                            if (CAS.TranslationExists("Quests", qDescription.sSummaryReference))
                                txtINMenuDescriptionFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                            // The last two arguments give the title and body fonts. The zero
                            // vector is passed as the panel's position offset argument.
                            _InGameMenu_RenderGenericDetails(fScale, fAlpha, bC, CAS.GetLibraryText("Quests", qDescription.sQuestNameReference), CAS.GetLibraryText("Quests", qDescription.sSummaryReference),
                                new Vector2(0, 0), txtSmallTitleFont, txtINMenuDescriptionFont);
                        }
                        else
                        {
                            // Unselected rows use the plain info bar at the same base location.
                            spriteBatch.Draw(InGameMenu.txJournal_Quests_Infobar, v2BaseLocation, null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        }

                        // The name is fetched again from the "Quests" library. It is shortened
                        // with String_CutToSize against the chosen font at a limit of 85, so a
                        // long translated name is trimmed rather than overlapping the stars.
                        string sRenderedQuestName = CAS.GetLibraryText("Quests", qDraw.xDescription.sQuestNameReference);

                        SpriteFont xFontToUse = FontManager.GetFont(FontManager.FontType.Reg7);
                        if (CAS.TranslationExists("Quests", qDraw.xDescription.sQuestNameReference))
                            xFontToUse = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                        sRenderedQuestName = Utility.String_CutToSize(sRenderedQuestName, 85, xFontToUse);
                        // The origin is half the measured text height, rounded to whole pixels.
                        // This keeps the name vertically centred on y + 21 whatever the font
                        // height. The outline is black at 40% opacity.
                        _RenderMaster_RenderTextWithOutline(xFontToUse, sRenderedQuestName, v2BaseLocation + new Vector2(47, 21), Utility.Vector2_ToInts(new Vector2(0, (xFontToUse.MeasureString(sRenderedQuestName)).Y / 2)), fScale, bC * fAlpha, Color.Black * 0.4f);

                        // Collect, Kill, KillMany and Deliver quests each get their own small
                        // icon. Every other quest type falls back to the Main icon. The icon is
                        // centred on (25, 21) inside the row.
                        Texture2D txQuestTypeIcon;
                        if (qDescription.enType == Quests.QuestDescription.QuestType.Collect)
                        {
                            txQuestTypeIcon = InGameMenu.txJournal_Quests_IconsSmall_Collect;
                        }
                        else if (qDescription.enType == Quests.QuestDescription.QuestType.Kill)
                        {
                            txQuestTypeIcon = InGameMenu.txJournal_Quests_IconsSmall_Bounty;
                        }
                        else if (qDescription.enType == Quests.QuestDescription.QuestType.KillMany)
                        {
                            txQuestTypeIcon = InGameMenu.txJournal_Quests_IconsSmall_Hunting;
                        }
                        else if (qDescription.enType == Quests.QuestDescription.QuestType.Deliver)
                        {
                            txQuestTypeIcon = InGameMenu.txJournal_Quests_IconsSmall_Delivery;
                        }
                        else
                        {
                            txQuestTypeIcon = InGameMenu.txJournal_Quests_IconsSmall_Main;
                        }
                        spriteBatch.Draw(txQuestTypeIcon, v2BaseLocation + new Vector2(25, 21), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txQuestTypeIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);

                        // Difficulty stars start at 3. The value then moves by one for every full
                        // 3 levels between the quest's intended level and the player's current
                        // level.
                        int iStarAmount = 3;
                        // Integer division truncates toward zero. Intended level 10 at player
                        // level 4 gives 3 + 6 / 3 = 5. Level 4 at player level 10 gives 3 + (-6) /
                        // 3 = 1. Level 5 at player level 6 gives 3 + (-1) / 3 = 3.
                        iStarAmount += (qDescription.iIntendedLevel - xLocalPlayer.xViewStats.iLevel) / 3;
                        // The floor of 1 keeps at least one star, even for quests far below the
                        // player's level.
                        if (iStarAmount < 1)
                        {
                            iStarAmount = 1;
                        }

                        // All five star slots are drawn, 13 pixels apart, and the first
                        // iStarAmount of them are filled. A computed value above 5 fills all five,
                        // so no upper clamp is needed.
                        for (int i2 = 0; i2 < 5; i2++)
                        {
                            if (iStarAmount > i2)
                            {
                                spriteBatch.Draw(InGameMenu.txJournal_Quests_Star, v2BaseLocation + new Vector2(136 + 13 * i2, 15), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                            }
                            else
                            {
                                spriteBatch.Draw(InGameMenu.txJournal_Quests_Star_empty, v2BaseLocation + new Vector2(136 + 13 * i2, 15), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                            }
                        }

                        // v # ---- v # ---- v # ----
                        // Progressbar and tracking icon
                        // The progress bar shows the average progress over all objectives
                        float fTotalQuestProgress = 0f;
                        // For example, objectives reporting 1, 0.5 and 0 sum to 1.5, and divided
                        // by 3 that is 0.5.
                        float fProgressSum = 0f;
                        for (int i3 = 0; i3 < qDraw.lxObjectives.Count; i3++)
                        {
                            fProgressSum += qDraw.lxObjectives[i3].GetFinishPercentage();
                        }
                        fTotalQuestProgress = fProgressSum / qDraw.lxObjectives.Count;

                        // The average is scaled to a 43-pixel bar and truncated. An average of 0.5
                        // gives 21.5, which is drawn 21 pixels wide.
                        int iProgressBarLen = (int)((float)fTotalQuestProgress * 43);
                        // The green strip's visible length comes from the width of the source
                        // rectangle. The origin (0, 4) lifts the 7-pixel-tall strip so it sits
                        // around y + 21. The frame is drawn next, so it covers the strip's edges.
                        spriteBatch.Draw(InGameMenu.txCrafting_ConfirmBox_ProgressBar1px_Green, v2BaseLocation + new Vector2(219, 21), new Rectangle(0, 0, iProgressBarLen, 7), bC * fAlpha, 0.0f, new Vector2(0, 4), fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txJournal_Quests_Progressbar, v2BaseLocation + new Vector2(216, 14), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                        // This is a reference comparison with the quest the HUD is tracking. Only
                        // a row holding that same quest object gets the tracked marker.
                        if (xHUD.xTrackedQuest == qDraw)
                        {
                            spriteBatch.Draw(InGameMenu.txJournal_Quests_Tracked, v2BaseLocation + new Vector2(271, 27), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        }

                    }
                }
                else
                {
                    // In the details view, the quest is taken from the active or completed list at
                    // iInContentPosition. That index must be within the list's count, or the List
                    // indexer throws ArgumentOutOfRangeException.
                    Quests.Quest qDraw;
                    if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.ActiveQuests)
                    {
                        qDraw = xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[xInGameMenu.xJournalView.iInContentPosition];
                    }
                    else
                    {
                        qDraw = xLocalPlayer.xJournalInfo.xQuestLog.lxCompletedQuests[xInGameMenu.xJournalView.iInContentPosition];
                    }

                    // The long scroll background is drawn over the short one from the top of the
                    // method. It is the track used by the detail scrollbar below.
                    spriteBatch.Draw(InGameMenu.txMainContentScroll_BackgroundLong, new Vector2(571, 79), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                    // Identify how many objectives to render (selected quest only)
                    int iObjectiveCountToRender = qDraw.lxObjectives.Count;
                    // This is the box height before any objective rows are added. The header, icon
                    // and reward area above the objectives account for it.
                    int iMaxHeightOfBox = 120;

                    // Hiding later objective groups applies only in the active list. Completed
                    // quests always show every objective.
                    if (qDraw.bHideNextObjectiveGroups)
                    {
                        if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.ActiveQuests)
                        {
                            // Show only currently active objectives
                            iObjectiveCountToRender = qDraw.GetStartOfCurrentGroup() + qDraw.liObjectiveGroups[qDraw.byCurrentObjectiveGroup];
                        }
                    }



                    // 1. Get height of text
                    int iHeightOfOneText = 44;
                    // Each objective row is 44 pixels tall, less 8 for the last row's missing gap.
                    // Three objectives give 44 * 3 - 8 = 124, so the box is 244.
                    int iTextHeightInMenuTotal = iHeightOfOneText * iObjectiveCountToRender - 8;
                    iMaxHeightOfBox += iTextHeightInMenuTotal;
                    // Up/Down scroll at most to the content's end below the 255 px view.
                    xInGameMenu.xJournalView.iScrollOffsetDetailContent = System.Math.Max(0, System.Math.Min(xInGameMenu.xJournalView.iScrollOffsetDetailContent, iMaxHeightOfBox - 255));
                    // A box of 244 fits within the 255-pixel view, so the thumb fills the full
                    // 225-pixel track and the clamp above has already forced the offset to 0.
                    if(iMaxHeightOfBox <= 255)
                    {
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 87), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 89), new Rectangle(0, 0, 9, 225), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 314), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }
                    else
                    {

                        // With four objectives the box is 120 + 168 = 288, and the offset is
                        // clamped to at most 33. Each content pixel maps to 225 / 288 = 0.78125
                        // track pixels, so the thumb is 199.2 long (drawn 199) and moves down by
                        // up to 25.8 pixels.
                        float fYSpritePerLine = 225f / iMaxHeightOfBox;
                        float fYLengthScrollTop = fYSpritePerLine * 255;
                        float fYOffsetScroll = fYSpritePerLine * xInGameMenu.xJournalView.iScrollOffsetDetailContent;
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 87 + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 89 + fYOffsetScroll), new Rectangle(0, 0, 9, (int)fYLengthScrollTop), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 89 + (int)fYLengthScrollTop + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }

                    // The batch is ended so the device blend and depth-stencil states can be
                    // replaced. The current states are saved first so they can be restored around
                    // the masked drawing.
                    spriteBatch.End();
                    BlendState bsBefore = graphics.GraphicsDevice.BlendState;
                    DepthStencilState dsBefore = graphics.GraphicsDevice.DepthStencilState;

                    // The device states are set directly as well as being passed to Begin below,
                    // so the mask pass runs with the mask blend state and the first depth-stencil
                    // state.
                    graphics.GraphicsDevice.BlendState = RenderMaster.maskStencilBlendState;
                    graphics.GraphicsDevice.DepthStencilState = RenderMaster.maskDepthState01;

                    spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp, RenderMaster.maskDepthState01, null);

                    // Draws a solid rectangle over the detail area at (246, 74), 324 by 258. This
                    // pass is the mask for the scrolled content drawn next.
                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(246, 000074, 324, 258), Color.Black);

                    spriteBatch.End();

                    // Restores the saved blend state and switches to the second depth-stencil
                    // state. Everything drawn until the End further down is drawn under that
                    // state, against the rectangle written by the mask pass.
                    graphics.GraphicsDevice.BlendState = bsBefore;
                    graphics.GraphicsDevice.DepthStencilState = RenderMaster.maskDepthState02;

                    spriteBatch.Begin(SpriteSortMode.Deferred, bsBefore, SamplerState.PointClamp, RenderMaster.maskDepthState02, null);

                    // Content moves up as the scroll offset grows, so every y coordinate in this
                    // view adds the negated offset.
                    float fScrollPos = -xInGameMenu.xJournalView.iScrollOffsetDetailContent;

                    // The name bar sits at the top of the scrolled content. The title is centred
                    // on (424, 91) because its origin is half its measured size.
                    spriteBatch.Draw(InGameMenu.txJournal_Enemycontent_Namebar, new Vector2(286, 79 + fScrollPos), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    SpriteFont txQuestNameFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    if (CAS.TranslationExists("Quests", qDraw.xDescription.sQuestNameReference))
                        txQuestNameFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);

                    string sQuestNameToRender = CAS.GetLibraryText("Quests", qDraw.xDescription.sQuestNameReference);
                    _RenderMaster_RenderTextWithOutline(txQuestNameFont, sQuestNameToRender, new Vector2(424, 91 + fScrollPos), Utility.Vector2_ToInts(txQuestNameFont.MeasureString(sQuestNameToRender) / 2.0f), fScale, bC * fAlpha,
                        Color.Black * 0.4f);

                    // Uses the same type-to-icon mapping as the list rows, but with the large
                    // icons and no centring origin.
                    Texture2D txTypeIcon;
                    if (qDraw.xDescription.enType == Quests.QuestDescription.QuestType.Collect)
                    {
                        txTypeIcon = InGameMenu.txJournal_Quests_Icons_Collect;
                    }
                    else if (qDraw.xDescription.enType == Quests.QuestDescription.QuestType.Kill)
                    {
                        txTypeIcon = InGameMenu.txJournal_Quests_Icons_Bounty;
                    }
                    else if (qDraw.xDescription.enType == Quests.QuestDescription.QuestType.KillMany)
                    {
                        txTypeIcon = InGameMenu.txJournal_Quests_Icons_Hunting;
                    }
                    else if (qDraw.xDescription.enType == Quests.QuestDescription.QuestType.Deliver)
                    {
                        txTypeIcon = InGameMenu.txJournal_Quests_Icons_Delivery;
                    }
                    else
                    {
                        txTypeIcon = InGameMenu.txJournal_Quests_Icons_Main;
                    }
                    spriteBatch.Draw(txTypeIcon, new Vector2(307, 110 + fScrollPos), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                    spriteBatch.Draw(InGameMenu.txJournal_Quests_Content_RewardBox, new Vector2(383, 110 + fScrollPos), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    // The quest's reward renders itself inside the reward box. It receives the
                    // current tint and both the local scale and the global fUniversalScale.
                    qDraw.xReward.Render(spriteBatch, new Vector2(384, 119 + fScrollPos), Vector2.Zero, fAlpha, fScale, fUniversalScale, bC );

                    // Builds the objective box from a top piece, a mid piece stretched to
                    // iTextHeightInMenuTotal, and a bottom piece placed directly after that
                    // height. The box therefore grows with the number of rows shown.
                    spriteBatch.Draw(InGameMenu.txJournal_Quests_Content_ObjectiveboxTop, new Vector2(307, 172 + fScrollPos), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    spriteBatch.Draw(InGameMenu.txJournal_Enemycontent_DescriptionBoxMid, new Vector2(307, 184 + fScrollPos), new Rectangle(0, 0, 235, iTextHeightInMenuTotal), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    spriteBatch.Draw(InGameMenu.txJournal_Enemycontent_DescriptionBoxBot, new Vector2(307, 184 + iTextHeightInMenuTotal + fScrollPos), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                    // Draws one 44-pixel row per shown objective. Row i's icon and text sit at y
                    // 199 to 202 plus 44 * i, shifted by the scroll position.
                    for (int i = 0; i < iObjectiveCountToRender; i++)
                    {
                        // A divider is drawn under every objective except the last one shown.
                        // When later groups are hidden, the last shown row gets none either.
                        if (i < iObjectiveCountToRender - 1)
                        {
                            spriteBatch.Draw(InGameMenu.txJournal_Quests_Content_HorizontalDivider, new Vector2(310, 222 + iHeightOfOneText * i + fScrollPos), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        }

                        // Objective text uses the spaced Reg7 font. It switches to the
                        // "InMenuDescription" category font when the objective's template key is
                        // translated.
                        SpriteFont txInquestDescriptionFont = FontManager.GetFont(FontManager.FontType.Reg7Spacing1);
                        if (CAS.TranslationExists("Quests", qDraw.lxObjectives[i].sObjectiveDescriptionTemplateReference))
                            txInquestDescriptionFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7Spacing1);

                        // GetDescription produces the objective's text. That text is shortened
                        // against the chosen font at a limit of 180 and wrapped in a TextBatch so
                        // it can be drawn mid-left aligned at the row.
                        string sShortenedDescription = Utility.String_CutToSize(qDraw.lxObjectives[i].GetDescription() , 180, txInquestDescriptionFont);
                        TextBatch xDescriptionBatch = new TextBatch(txInquestDescriptionFont, sShortenedDescription);

                        // An objective counts as completed if it lies before the start of the
                        // current group, or if its own bFinished is set. Everything in earlier
                        // groups is shown green even when its flag is clear.
                        if (i < qDraw.GetStartOfCurrentGroup() || qDraw.lxObjectives[i].bFinished)
                        {
                            spriteBatch.Draw(InGameMenu.txJournal_Quests_Content_CompletedObjective, new Vector2(327, 199 + iHeightOfOneText * i + fScrollPos), null, bC * fAlpha, 0.0f,
                                Utility.Vector2_ToInts(Utility.PointToVector2(InGameMenu.txJournal_Quests_Content_CompletedObjective.Bounds.Center)), fScale, SpriteEffects.None, 0f);
                            xDescriptionBatch.Render(spriteBatch, new Vector2(349, 202 + iHeightOfOneText * i + fScrollPos), 1f, TextBatch.TextAlignment.MidLeft, fScale, new Color(79,239,75));
                        }
                        else if (i < qDraw.GetStartOfCurrentGroup() + qDraw.liObjectiveGroups[qDraw.byCurrentObjectiveGroup])
                        {
                            // Objectives in the current group, from its start up to its start plus
                            // its size, get the active marker. Their text is drawn in the
                            // TextBatch's default color.
                            spriteBatch.Draw(InGameMenu.txJournal_Quests_Content_ActiveObjective, new Vector2(325, 201 + iHeightOfOneText * i + fScrollPos), null, bC * fAlpha, 0.0f,
                                Utility.Vector2_ToInts(Utility.PointToVector2(InGameMenu.txJournal_Quests_Content_ActiveObjective.Bounds.Center)), fScale, SpriteEffects.None, 0f);
                            xDescriptionBatch.Render(spriteBatch, new Vector2(349, 202 + iHeightOfOneText * i + fScrollPos), 1f, TextBatch.TextAlignment.MidLeft, fScale);
                        }
                        else
                        {
                            // Objectives in later groups are drawn gray with the locked marker.
                            // When later groups are hidden for an active quest, the row count
                            // stops at the end of the current group, so this branch is never
                            // reached.
                            spriteBatch.Draw(InGameMenu.txJournal_Quests_Content_LockedObjective, new Vector2(325, 201 + iHeightOfOneText * i + fScrollPos), null, bC * fAlpha, 0.0f,
                                Utility.Vector2_ToInts(Utility.PointToVector2(InGameMenu.txJournal_Quests_Content_LockedObjective.Bounds.Center)), fScale, SpriteEffects.None, 0f);
                            xDescriptionBatch.Render(spriteBatch, new Vector2(349, 202 + iHeightOfOneText * i + fScrollPos), 1f, TextBatch.TextAlignment.MidLeft, fScale, Color.Gray);
                        }
                    }

                    // The vertical line runs beside all objective rows. It starts at y 181 and is
                    // 6 pixels longer than the text area.
                    spriteBatch.Draw(InGameMenu.txJournal_Quests_Content_VerticalDivider1px, new Vector2(340, 181 + fScrollPos), new Rectangle(0, 0, 3, iTextHeightInMenuTotal + 6), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                    // Closes the masked batch and reopens a plain alpha-blend batch with the
                    // depth-stencil state saved before the mask. Drawing after this branch then
                    // continues unmasked.
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, dsBefore, null);
                }
            }
            else if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CodexEnemies)
            {
                // The enemy codex list is drawn at Content level and shallower. The details view
                // is in the else branch.
                if (xInGameMenu.xJournalView.enMenuLevel <= InGameMenu.JournalView.MenuLevel.Content)
                {
                    // The sorted description table holds every enemy entry, whether or not the
                    // player has met it. Unknown ones are drawn with hidden names and darkened
                    // icons.
                    List<EnemyDescription> lxDescrlptionsToDraw = EnemyCodex.lxSortedDescriptions;

                    spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(413, 306), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txWindow_ItemInformation.Bounds.Center), fScale, SpriteEffects.None, 0f);
                    // Uses the same four-row scrollbar arithmetic as the quest list, based on the
                    // number of enemy entries.
                    int iScrollLength = lxDescrlptionsToDraw.Count - 1 - 3;
                    if (iScrollLength <= 0)
                    {
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 00000087), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 00000089), new Rectangle(0, 0, 9, 172), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 00000261), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }
                    else
                    {
                        float fYSpritePerLine = 172f / (iScrollLength + 4);
                        float fYLengthScrollTop = fYSpritePerLine * 4;
                        float fYOffsetScroll = fYSpritePerLine * xInGameMenu.xJournalView.iScrollOffsetTopContent;
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 87 + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 89 + fYOffsetScroll), new Rectangle(0, 0, 9, (int)fYLengthScrollTop), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 89 + (int)fYLengthScrollTop + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }

                    int iYInMenuContentOffset = 0;
                    // Enemy rows are 49 pixels apart and start at (281, 80), unlike the 44-pixel
                    // quest rows. As in the quest list, at most four rows are drawn.
                    for (int i = xInGameMenu.xJournalView.iScrollOffsetTopContent; i < lxDescrlptionsToDraw.Count && i < (4 + xInGameMenu.xJournalView.iScrollOffsetTopContent); i++)
                    {
                        iYInMenuContentOffset = i;
                        if (xInGameMenu.xJournalView.enMenuLevel >= InGameMenu.JournalView.MenuLevel.Content && xInGameMenu.xJournalView.iInContentPosition == i)
                        {
                            bC = Color.White;
                        }
                        else
                        {
                            bC = borderColor;
                        }

                        EnemyDescription qDescrlption = lxDescrlptionsToDraw[i];
                        // The enemy counts as known once its type is in the player's
                        // henKnownEnemies set. That decides whether its name, icon and details are
                        // revealed.
                        bool bKnownEnemy = xLocalPlayer.xJournalInfo.henKnownEnemies.Contains(qDescrlption.enType);
                        Vector2 v2BaseLocation = new Vector2(281, 80 + 49 * (iYInMenuContentOffset - xInGameMenu.xJournalView.iScrollOffsetTopContent));
                        
                        // The display icon is loaded through the codex with the menu's temporary
                        // asset manager. It is fetched for every visible row, including unknown
                        // enemies, whose icon is still drawn darkened.
                        Texture2D txEnemyIcon = EnemyCodex.GetEnemyDisplayIcon(qDescrlption.enType, InGameMenu.contTempAssetManager);
                        if (xInGameMenu.xJournalView.iInContentPosition == i)
                        {
                            spriteBatch.Draw(InGameMenu.txJournal_Enemy_Infobar_selected, v2BaseLocation, null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                            // Sub-position 0 means the enemy entry itself is selected. Values 1 to
                            // 4 select a loot slot in the loop further down, and then the item
                            // details replace the enemy details.
                            if (xInGameMenu.xJournalView.iInContentSubPosition == 0)
                            {
                                // Render entry big

                                SpriteFont txtSmallTitleFont = null, txtINMenuDescriptionFont = null;
                                // Both fonts stay null unless the matching text key is translated,
                                // and _InGameMenu_RenderGenericDetails then receives null for
                                // them.
                                if (bKnownEnemy)
                                {
                                    // Render normally
                                    if (CAS.TranslationExists("Enemies", qDescrlption.sNameLibraryHandle))
                                        txtSmallTitleFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                                    if (CAS.TranslationExists("Enemies", qDescrlption.sFlavorLibraryHandle))
                                        txtINMenuDescriptionFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                                    _InGameMenu_RenderGenericDetails(fScale, fAlpha, bC, qDescrlption.sFullName, qDescrlption.sFlavorText,
                                        Vector2.Zero, txtSmallTitleFont, txtINMenuDescriptionFont);

                                    spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackgroundFancy, new Vector2(271, 307), null, bC * fAlpha, 0.0f,  Utility.PointToVector2(InGameMenu.txJournal_Character_IconBackgroundFancy.Bounds.Center), fScale, SpriteEffects.None, 0f);
                                    spriteBatch.Draw(txEnemyIcon, new Vector2(271, 307), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txEnemyIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);
                                }
                                else
                                {
                                    // For an unknown enemy, only the description font can change.
                                    // The title stays null, and the title text is the fixed
                                    // "??????".
                                    if (CAS.TranslationExists("Menus", "InGameMenu_Journal_UnknownEnemyDescription"))
                                        txtINMenuDescriptionFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                                    // Unknown enemies show placeholder text from the "Menus"
                                    // library instead of their own name and flavor text.
                                    _InGameMenu_RenderGenericDetails(fScale, fAlpha, bC, "??????", MiscTextLibrary_GetText("Menus", "InGameMenu_Journal_UnknownEnemyDescription"),
                                        Vector2.Zero, txtSmallTitleFont, txtINMenuDescriptionFont);

                                    spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackgroundFancy, new Vector2(271, 307), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txJournal_Character_IconBackgroundFancy.Bounds.Center), fScale, SpriteEffects.None, 0f);

                                    // An effect can only be applied when the batch begins. The
                                    // batch is therefore ended, restarted with the "RenderAsBlack"
                                    // effect for the single icon draw, and then restarted again
                                    // without an effect.
                                    spriteBatch.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone,
                                        dsxEffects["RenderAsBlack"].xEffect);
                                    spriteBatch.Draw(txEnemyIcon, new Vector2(271, 307), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txEnemyIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);
                                    spriteBatch.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                                }

                            }
                        }
                        else
                        {
                            spriteBatch.Draw(InGameMenu.txJournal_Enemy_Infobar, v2BaseLocation, null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        }

                        // The icon background is highlighted only when this row is selected and
                        // sub-position is 0. Selecting a loot slot leaves the enemy icon
                        // unhighlighted. Both variants are centred using the unselected texture's
                        // bounds.
                        spriteBatch.Draw(xInGameMenu.xJournalView.iInContentPosition == i && xInGameMenu.xJournalView.iInContentSubPosition == 0 ? InGameMenu.txJournal_Enemy_IconBackground_ListSelected : InGameMenu.txJournal_Enemy_IconBackground_ListUnselected,
                            v2BaseLocation + new Vector2( 29, 22), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txJournal_Enemy_IconBackground_ListUnselected.Bounds.Center), fScale, SpriteEffects.None, 0f);

                        // Known enemies draw their icon normally. Unknown ones get the same batch
                        // restart with "RenderAsBlack" used in the details panel.
                        if (bKnownEnemy)
                        {
                            spriteBatch.Draw(txEnemyIcon, v2BaseLocation + new Vector2( 29, 22) , null, bC * fAlpha, 0.0f, Utility.PointToVector2(txEnemyIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);
                        }
                        else
                        {
                            spriteBatch.End();
                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone,
                                dsxEffects["RenderAsBlack"].xEffect);
                            spriteBatch.Draw(txEnemyIcon, v2BaseLocation + new Vector2(29, 22), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txEnemyIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);
                            spriteBatch.End();
                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                        }

                        // Enemies whose description has bDropsSeed get a small marker drawn over
                        // the icon at (21, 32).
                        if (qDescrlption.bDropsSeed)
                        {
                            spriteBatch.Draw(InGameMenu.txJournal_Enemy_SeedIcon, v2BaseLocation + new Vector2(21, 32), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        }

                        string sNameToRender = CAS.GetLibraryText("Enemies", qDescrlption.sNameLibraryHandle);

                        // The translated category font is used only for known enemies. The
                        // "??????" placeholder always uses the default Reg7 font.
                        SpriteFont txFontToUse = FontManager.GetFont(FontManager.FontType.Reg7);
                        if (bKnownEnemy && CAS.TranslationExists("Enemies", qDescrlption.sNameLibraryHandle))
                            txFontToUse = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                        // The real name is shortened before the placeholder check. For unknown
                        // enemies that result is then thrown away, so the shortening has no
                        // visible effect for them.
                        sNameToRender = Utility.String_CutToSize(sNameToRender, 85, txFontToUse);

                        if(!bKnownEnemy)
                        {
                            sNameToRender = "??????";
                        }

                        // The name sits at (63, 23), vertically centred on its measured height.
                        // The outline fades with fAlpha as well as the text.
                        _RenderMaster_RenderTextWithOutline(txFontToUse, sNameToRender, v2BaseLocation + new Vector2(63, 23), Utility.Vector2_ToInts(new Vector2(0, (txFontToUse.MeasureString(sNameToRender)).Y / 2)), fScale, bC * fAlpha, Color.Black * 0.6f * fAlpha);

                        // Always draws four loot slots, 33 pixels apart from x 168. Slots past the
                        // end of lxLootTable show the empty frame at 65% of the row tint.
                        for (int i2 = 0; i2 < 4; i2++ )
                        {
                            if (i2 >= qDescrlption.lxLootTable.Count)
                            {
                                spriteBatch.Draw(InGameMenu.txJournal_Enemy_EmptyItem, v2BaseLocation + new Vector2(168 + 33 * i2, 21), null, bC * fAlpha * 0.65f, 0.0f,Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
                            }
                            else
                            {
                                // Each loot entry is resolved to its item description, which
                                // supplies the display image and type.
                                ItemDescription xItemDescription = ItemCodex.GetItemDescription(qDescrlption.lxLootTable[i2].enItemToDrop);
                                // The player has the item when its type is a key in the inventory
                                // dictionary. An item not held is drawn through "RenderAsBlack",
                                // using the same batch restart as unknown enemies.
                                bool bHasItem = xLocalPlayer.xInventory.denxInventory.ContainsKey(xItemDescription.enType);

                                // Sub-position k selects loot slot k - 1. For example,
                                // sub-position 2 highlights slot 1 at x 168 + 33 = 201 and shows
                                // that item's details in the lower panel.
                                if (xInGameMenu.xJournalView.iInContentPosition == i && xInGameMenu.xJournalView.iInContentSubPosition - 1 == i2)
                                {
                                    spriteBatch.Draw(InGameMenu.txItemFrame2_Selected, v2BaseLocation + new Vector2(169 + 33 * i2, 21), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected.Bounds.Center), fScale, SpriteEffects.None, 0f);
                                    _InGameMenu_RenderItemDetails(fScale, fAlpha, bC, xItemDescription.enType, Vector2.Zero, bHasItem);
                                }
                                else
                                {
                                    spriteBatch.Draw(InGameMenu.txItemFrame2_NotSelected, v2BaseLocation + new Vector2(168 + 33 * i2, 21), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txItemFrame_NotSelected.Bounds.Center), fScale, SpriteEffects.None, 0f);
                                }

                                if (!bHasItem)
                                {
                                    spriteBatch.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone,
                                        dsxEffects["RenderAsBlack"].xEffect);
                                    spriteBatch.Draw(xItemDescription.txDisplayImage, v2BaseLocation + new Vector2(168 + 33 * i2, 22), null, bC * fAlpha, 0.0f,
                                        Utility.Vector2_ToInts(Utility.PointToVector2(xItemDescription.txDisplayImage.Bounds.Center)), fScale, SpriteEffects.None, 0f);

                                    spriteBatch.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                                }
                                else
                                {
                                    spriteBatch.Draw(xItemDescription.txDisplayImage, v2BaseLocation + new Vector2(168 + 33 * i2, 22), null, bC * fAlpha, 0.0f,
                                    Utility.Vector2_ToInts(Utility.PointToVector2(xItemDescription.txDisplayImage.Bounds.Center)), fScale, SpriteEffects.None, 0f);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // In the details view, the sorted entry at the cursor is looked up again by
                    // its type, so the full description object comes from GetEnemyDescription.
                    EnemyDescription qToRender = EnemyCodex.GetEnemyDescription(EnemyCodex.lxSortedDescriptions[xInGameMenu.xJournalView.iInContentPosition].enType);

                    // The long description uses the "LongDescription" category font when the
                    // detailed-description key is translated. It is shortened against that font at
                    // a limit of 220.
                    SpriteFont txFontToUse = FontManager.GetFont(FontManager.FontType.Reg7);
                    if (CAS.TranslationExists("Enemies", qToRender.sDetailedDescriptionLibraryHandle))
                        txFontToUse = FontManager.GetFontByCategory("LongDescription", FontManager.FontType.Reg7);

                    string sDescriptionToRender = Utility.String_CutToSize(qToRender.sDetailedDescription, 220, txFontToUse);

                    spriteBatch.Draw(InGameMenu.txMainContentScroll_BackgroundLong, new Vector2(571, 79), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    // The box height is 126 plus the measured text height. Text 80 pixels tall
                    // gives 206, which fits in the 255-pixel view without scrolling. Text 200 tall
                    // gives 326, which allows a scroll offset of up to 71.
                    int iYDescriptionLength = (int)txFontToUse.MeasureString(sDescriptionToRender).Y;
                    int iMaxHeightOfBox = 126 + iYDescriptionLength;
                    // Up/Down scroll at most to the content's end below the 255 px view.
                    xInGameMenu.xJournalView.iScrollOffsetDetailContent = System.Math.Max(0, System.Math.Min(xInGameMenu.xJournalView.iScrollOffsetDetailContent, iMaxHeightOfBox - 255));
                    if (iMaxHeightOfBox <= 255)
                    {
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 87), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 89), new Rectangle(0, 0, 9, 225), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 314), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }
                    else
                    {

                        // Uses the same proportional thumb arithmetic as the quest details. The
                        // track is 225 pixels spread over iMaxHeightOfBox pixels of content.
                        float fYSpritePerLine = 225f / iMaxHeightOfBox;
                        float fYLengthScrollTop = fYSpritePerLine * 255;
                        float fYOffsetScroll = fYSpritePerLine * xInGameMenu.xJournalView.iScrollOffsetDetailContent;
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 87 + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 89 + fYOffsetScroll), new Rectangle(0, 0, 9, (int)fYLengthScrollTop), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 89 + (int)fYLengthScrollTop + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }

                    // Begin stencil for overhanging body render

                    _RenderMaster_BeginStencil(new Rectangle(246, 000075, 324, 257));

                    // Every element drawn between BeginStencil and EndStencil is shifted up by the
                    // scroll offset.
                    float fScrollPos = -xInGameMenu.xJournalView.iScrollOffsetDetailContent;

                    // Draw sprite header
                    spriteBatch.Draw(xInGameMenu.xJournalView.xEnemyCharBackground, new Vector2(354, 142 + fScrollPos), null, bC * fAlpha, 0.0f, Utility.Vector2_ToInts(Utility.PointToVector2(xInGameMenu.xJournalView.xEnemyCharBackground.Bounds.Center)), fScale, SpriteEffects.None, 0f);
                    // The sprite's position is overwritten every frame before it renders, so it
                    // scrolls with the header. The sprite object itself is held by the journal
                    // view state.
                    xInGameMenu.xJournalView.xEnemyCharSprite.xTransform.v2Pos = new Vector2(355, 160 + fScrollPos);
                    xInGameMenu.xJournalView.xEnemyCharSprite.Render(spriteBatch);

                    spriteBatch.Draw(InGameMenu.txJournal_Enemycontent_Namebar, new Vector2(286, 79 + fScrollPos), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    SpriteFont txEntryNameFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    if (CAS.TranslationExists("Enemies", qToRender.sNameLibraryHandle))
                        txEntryNameFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);

                    string sQuestNameToRender = CAS.GetLibraryText("Enemies", qToRender.sNameLibraryHandle);
                    _RenderMaster_RenderTextWithOutline(txEntryNameFont, sQuestNameToRender, new Vector2(424, 91 + fScrollPos), Utility.Vector2_ToInts(txEntryNameFont.MeasureString(sQuestNameToRender) / 2.0f), fScale, bC * fAlpha,
                        Color.Black * 0.6f * fAlpha);

                    spriteBatch.Draw(InGameMenu.txJournal_Enemycontent_Quickinfo, new Vector2(407, 110 + fScrollPos), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    spriteBatch.Draw(InGameMenu.txJournal_Enemycontent_Quickinfo_text, new Vector2(412, 117 + fScrollPos), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                    // The kill count shown comes from the player's journal. The overrides below
                    // change only this displayed number, not the stored count.
                    int iKilledNum = xLocalPlayer.xJournalInfo.GetKillCount(qToRender.enType);
                    if (iKilledNum == 0)
                    {
                        // For these listed enemy types, a stored count of zero is shown as 1.
                        if (qToRender.enType == EnemyCodex.EnemyTypes.WinterFae ||
                            qToRender.enType == EnemyCodex.EnemyTypes.GundamMain ||
                            qToRender.enType == EnemyCodex.EnemyTypes.PapaSlime ||
                            qToRender.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge ||
                            qToRender.enType == EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss ||
                            qToRender.enType == EnemyCodex.EnemyTypes.TimeTemple_MimicStage1)
                        {
                            iKilledNum = 1;
                        }
                    }
                    // Forcing amount of kills of this enemy to at least 3 to unlock all entries using seasons
                    if (iKilledNum < 3 && qToRender.enType == EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry)
                    {
                        iKilledNum = 3;
                    }
                    // The giant worm entry always shows at least 2 kills.
                    if(iKilledNum < 2 && qToRender.enType == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm)
                    {
                        iKilledNum = 2;
                    }

                    // Max health, level and kill count are drawn as plain numbers. Each is placed
                    // at a fixed offset inside the quick-info panel.
                    _RenderMaster_RenderTextWithOutline(InGameMenu.fontItemDescription, "" + qToRender.iMaxHealth, new Vector2(451, 115 + fScrollPos), Vector2.Zero, fScale, bC * fAlpha, Color.Black * 0.6f * fAlpha);
                    _RenderMaster_RenderTextWithOutline(InGameMenu.fontItemDescription, "" + qToRender.iLevel, new Vector2(436, 129 + fScrollPos), Vector2.Zero, fScale, bC * fAlpha, Color.Black * 0.6f * fAlpha);
                    _RenderMaster_RenderTextWithOutline(InGameMenu.fontItemDescription, "" + iKilledNum, new Vector2(444, 144 + fScrollPos), Vector2.Zero, fScale, bC * fAlpha, Color.Black * 0.6f * fAlpha);

                    // The description box's mid piece is stretched to the measured text height.
                    // The bottom piece is placed right after it, so the box fits the text exactly.
                    spriteBatch.Draw(InGameMenu.txJournal_Enemycontent_DescriptionBoxTop, new Vector2(307, 184 + fScrollPos), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    spriteBatch.Draw(InGameMenu.txJournal_Enemycontent_DescriptionBoxMid, new Vector2(307, 190 + fScrollPos), new Rectangle(0, 0, 235, iYDescriptionLength), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    spriteBatch.Draw(InGameMenu.txJournal_Enemycontent_DescriptionBoxBot, new Vector2(307, 190 + iYDescriptionLength + fScrollPos), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                    // The description is drawn top-left aligned from (314, 190) inside the box.
                    TextBatch xDescriptionBatch = new TextBatch(txFontToUse, sDescriptionToRender);
                    xDescriptionBatch.Render(spriteBatch, new Vector2(314, 190 + fScrollPos), 1f, TextBatch.TextAlignment.TopLeft, fScale);

                    // Closes the clipped region once all scrolled enemy content has been drawn.
                    _RenderMaster_EndStencil();
                }
            }
            else if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CardAlbum)
            {
                // The card album list is drawn at Content level and shallower. The single-card
                // view is in the else branch.
                if(xInGameMenu.xJournalView.enMenuLevel <= InGameMenu.JournalView.MenuLevel.Content)
                {
                    List<EnemyDescription> lxDescrlptionsToDraw = EnemyCodex.lxSortedCardEntries;
                    // Cards sit two per row, so the scroll range is counted in rows. 20 cards give
                    // 19 / 2 - 3 = 6. 8 cards give 3 - 3 = 0, which fits without scrolling. 9
                    // cards give 1 step.
                    int iScrollLength = (lxDescrlptionsToDraw.Count - 1) / 2 - 3;

                    spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(413, 306), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txWindow_ItemInformation.Bounds.Center), fScale, SpriteEffects.None, 0f);
                    if (iScrollLength <= 0)
                    {
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 00000087), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 00000089), new Rectangle(0, 0, 9, 172), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 00000261), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }
                    else
                    {
                        float fYSpritePerLine = 172f / (iScrollLength + 4);
                        float fYLengthScrollTop = fYSpritePerLine * 4;
                        float fYOffsetScroll = fYSpritePerLine * xInGameMenu.xJournalView.iScrollOffsetTopContent;
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 87 + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 89 + fYOffsetScroll), new Rectangle(0, 0, 9, (int)fYLengthScrollTop), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 89 + (int)fYLengthScrollTop + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }

                    spriteBatch.Draw(InGameMenu.txJournal_Cards_Albumheader, new Vector2(283, 78), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    // The scroll offset counts rows, so the first drawn entry is offset * 2. At
                    // most 8 cards (four rows of two) are drawn.
                    for (int i = xInGameMenu.xJournalView.iScrollOffsetTopContent * 2; i < lxDescrlptionsToDraw.Count && i < (8 + xInGameMenu.xJournalView.iScrollOffsetTopContent * 2); i++)
                    {
                        if (xInGameMenu.xJournalView.enMenuLevel >= InGameMenu.JournalView.MenuLevel.Content && xInGameMenu.xJournalView.iInContentPosition == i)
                        {
                            bC = Color.White;
                        }
                        else
                        {
                            bC = borderColor;
                        }

                        // Even indices go in the left column and odd indices in the right. For
                        // example, i = 5 with scroll offset 1 is column 1 at x 426, row 2 - 1 = 1
                        // at y 143.
                        int iListLoc = i % 2;
                        int iYInMenuContentOffset = i / 2;

                        EnemyDescription eCardToDraw = lxDescrlptionsToDraw[i];
                        Vector2 v2BaseLocation = new Vector2(283 + iListLoc * 143, 99 + 44 * (iYInMenuContentOffset - xInGameMenu.xJournalView.iScrollOffsetTopContent));
                        // Every card starts as the unknown icon with the "??????" name. The checks
                        // below upgrade it.
                        Texture2D txCardIcon = InGameMenu.txJournal_Cards_IconUnknown;
                        string sRenderedEnemyName = "??????";
                        // In this branch, bKnownEnemy means the enemy has been seen but its card
                        // is not yet collected. A collected card leaves it false.
                        bool bMustDrawLocked = false, bKnownEnemy = false;
                        // The two season card entries also count as seen once the
                        // CastleKeeperAwakened flag is set, even if the player never met them.
                        if (eCardToDraw.enType == EnemyCodex.EnemyTypes.SeasonKnight_CardEntry || eCardToDraw.enType == EnemyCodex.EnemyTypes.SeasonMage_CardEntry)
                        {
                            if (CAS.Flags.Contains(FlagCodex.FlagID.CastleKeeperAwakened))
                            {
                                bMustDrawLocked = true;
                            }
                        }

                        // A collected card shows the real icon and name. The name is shortened
                        // against the Reg7 font at a limit of 85.
                        if (xLocalPlayer.xJournalInfo.henCardAlbum.Contains(eCardToDraw.enType))
                        {
                            txCardIcon = EnemyCodex.GetEnemyDisplayIcon(eCardToDraw.enType, InGameMenu.contTempAssetManager);
                            sRenderedEnemyName = Utility.String_CutToSize(eCardToDraw.sFullName, 85, FontManager.Reg7);
                        }
                        else if (xLocalPlayer.xJournalInfo.henKnownEnemies.Contains(eCardToDraw.enType) || bMustDrawLocked)
                        {
                            // A seen but uncollected card also shows the real icon and name. The
                            // flag set here later desaturates the icon and adds a lock.
                            bKnownEnemy = true;
                            txCardIcon = EnemyCodex.GetEnemyDisplayIcon(eCardToDraw.enType, InGameMenu.contTempAssetManager);
                            sRenderedEnemyName = Utility.String_CutToSize(eCardToDraw.sFullName, 85, FontManager.Reg7);
                        }

                        // The selected card gets the highlighted bar. When sub-position is 0, it
                        // also gets the details panel and a large icon.
                        if (xInGameMenu.xJournalView.iInContentPosition == i)
                        {
                            spriteBatch.Draw(InGameMenu.txJournal_Character_Infobar_selected, v2BaseLocation, null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                            if (xInGameMenu.xJournalView.iInContentSubPosition == 0)
                            {
                                SpriteFont txtSmallTitleFont = null, txtINMenuDescriptionFont = null;

                                if (xLocalPlayer.xJournalInfo.henCardAlbum.Contains(eCardToDraw.enType))
                                {
                                    // List opened

                                    if (CAS.TranslationExists("Enemies", eCardToDraw.sNameLibraryHandle))
                                        txtSmallTitleFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                                    if (CAS.TranslationExists("Enemies", eCardToDraw.sCardDescriptionLibraryHandle))
                                        txtINMenuDescriptionFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                                    // The card title comes from the "InGameMenu_Journal_CardName"
                                    // text, with its "(0)" placeholder replaced by the enemy's
                                    // full name.
                                    string sCardTitle = MiscTextLibrary_GetText("Menus", "InGameMenu_Journal_CardName");
                                    sCardTitle = sCardTitle.Replace("(0)", eCardToDraw.sFullName);

                                    _InGameMenu_RenderGenericDetails(fScale, fAlpha, bC, sCardTitle, eCardToDraw.sCardDescription,
                                        Vector2.Zero, txtSmallTitleFont, txtINMenuDescriptionFont);
                                }
                                else
                                {
                                    // List locked
                                    string sTranslatedCarDescription = "";
                                    // A card never seen gets the unknown-card title. A seen card
                                    // gets the formatted card name. Both use the unknown-card
                                    // description, because the card itself is not collected.
                                    if (!bKnownEnemy)
                                    {
                                        if (CAS.TranslationExists("Menus", "InGameMenu_Journal_UnknownCard"))
                                            txtSmallTitleFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                                    }
                                    else
                                    {
                                        // Translate title down here

                                        if (CAS.TranslationExists("Enemies", eCardToDraw.sNameLibraryHandle))
                                            txtSmallTitleFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);

                                        sTranslatedCarDescription = MiscTextLibrary_GetText("Menus", "InGameMenu_Journal_CardName");
                                        sTranslatedCarDescription = sTranslatedCarDescription.Replace("(0)", eCardToDraw.sFullName);
                                    }

                                    if (CAS.TranslationExists("Menus", "InGameMenu_Journal_UnknownCardDescription"))
                                        txtINMenuDescriptionFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                                    _InGameMenu_RenderGenericDetails(fScale, fAlpha, bC, bKnownEnemy ? sTranslatedCarDescription : MiscTextLibrary_GetText("Menus", "InGameMenu_Journal_UnknownCard"),
                                        MiscTextLibrary_GetText("Menus", "InGameMenu_Journal_UnknownCardDescription"), Vector2.Zero, txtSmallTitleFont, txtINMenuDescriptionFont);
                                }

                                // The large icon is drawn at (271, 307) over its fancy background.
                                // For cards seen but not collected, the batch is restarted with
                                // the "Desaturate" effect at full desaturation.
                                spriteBatch.Draw(InGameMenu.txJournal_Character_IconBackgroundFancy, new Vector2(271, 307), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txJournal_Character_IconBackgroundFancy.Bounds.Center), fScale, SpriteEffects.None, 0f);
                                if (bKnownEnemy)
                                {
                                    spriteBatch.End();
                                    dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(1);
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone,
                                        dsxEffects["Desaturate"].xEffect);
                                }
                                
                                spriteBatch.Draw(txCardIcon, new Vector2(271, 307), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txCardIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);
                                // Ends the desaturated batch and reopens a plain one, so the
                                // following draws are in full color again.
                                if (bKnownEnemy)
                                {
                                    spriteBatch.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                                }
                            }
                        }
                        else
                        {
                            spriteBatch.Draw(InGameMenu.txJournal_Character_Infobar, v2BaseLocation, null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        }

                        // Each row's small icon is centred at (28, 20) over the icon background.
                        // It is desaturated the same way for seen but uncollected cards.
                        spriteBatch.Draw(InGameMenu.txJournal_Character_IconBackground, v2BaseLocation + new Vector2(28, 20), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txJournal_Enemy_IconBackground.Bounds.Center), fScale, SpriteEffects.None, 0f);
                        if (bKnownEnemy)
                        {
                            spriteBatch.End();
                            dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(1);
                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone,
                                dsxEffects["Desaturate"].xEffect);
                        }

                        spriteBatch.Draw(txCardIcon, v2BaseLocation + new Vector2(28, 20), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txCardIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);
                        // The lock is drawn while the desaturating batch is still active, so it is
                        // desaturated too. The batch is then reset to plain alpha blending.
                        if (bKnownEnemy)
                        {
                            spriteBatch.Draw(InGameMenu.txJournal_Trophies_Lock, v2BaseLocation + new Vector2(28, 20) + new Vector2(21, 11), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txJournal_Trophies_Lock), fScale, SpriteEffects.None, 0f);
                            spriteBatch.End();
                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                        }
                        

                        // The name font follows only whether the name key is translated, whatever
                        // the card's collected state. The "??????" placeholder may therefore use a
                        // translated font.
                        SpriteFont txFontToUse = FontManager.GetFont(FontManager.FontType.Reg7);
                        if (CAS.TranslationExists("Enemies", eCardToDraw.sNameLibraryHandle))
                            txFontToUse = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                        _RenderMaster_RenderTextWithOutline(txFontToUse, sRenderedEnemyName, v2BaseLocation + new Vector2( 55, 21), Utility.Vector2_ToInts(new Vector2(0, (txFontToUse.MeasureString(sRenderedEnemyName)).Y / 2)), fScale, bC * fAlpha, Color.Black * 0.6f * fAlpha);
                    }
                }
                else
                {
                    // The single-card view reads the card at the cursor from lxSortedCardEntries.
                    // It shows the full title and description without checking whether the card is
                    // collected.
                    EnemyDescription eCardToDraw = EnemyCodex.lxSortedCardEntries[xInGameMenu.xJournalView.iInContentPosition];

                    spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(413, 306), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txWindow_ItemInformation.Bounds.Center), fScale, SpriteEffects.None, 0f);

                    // Unlike the list, the title font here starts as Bold8Spacing1 rather than
                    // null, because it is measured directly for centring below.
                    SpriteFont txtSmallTitleFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1), txtINMenuDescriptionFont = null;
                    if (CAS.TranslationExists("Enemies", eCardToDraw.sNameLibraryHandle))
                        txtSmallTitleFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                    if (CAS.TranslationExists("Enemies", eCardToDraw.sCardDescriptionLibraryHandle))
                        txtINMenuDescriptionFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                    string sTranslatedCarDescription = MiscTextLibrary_GetText("Menus", "InGameMenu_Journal_CardName");
                    sTranslatedCarDescription = sTranslatedCarDescription.Replace("(0)", eCardToDraw.sFullName);

                    // List details view ( OPENED )
                    spriteBatch.Draw(InGameMenu.txJournal_Enemycontent_Namebar, new Vector2(286, 79), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    _RenderMaster_RenderTextWithOutline(txtSmallTitleFont, sTranslatedCarDescription, new Vector2(425, 90), Utility.Vector2_ToInts(txtSmallTitleFont.MeasureString(sTranslatedCarDescription) / 2.0f), fScale, bC * fAlpha,
                        Color.Black * 0.6f * fAlpha);

                    // The illustration path comes from CardCodex and is loaded through the menu's
                    // content queue. When GetTextureOrLoad returns null, the illustration is
                    // skipped for this frame.
                    Texture2D txToDraw = InGameMenu.xQueueContent.GetTextureOrLoad(CardCodex.GetIllustrationPath(eCardToDraw.enType));
                    if(txToDraw != null)
                        spriteBatch.Draw(txToDraw, new Vector2(355, 108), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    Texture2D txEnemyIcon = EnemyCodex.GetEnemyDisplayIcon(eCardToDraw.enType, InGameMenu.contTempAssetManager);
                    _InGameMenu_RenderGenericDetails(fScale, fAlpha, bC, sTranslatedCarDescription, eCardToDraw.sCardDescription, Vector2.Zero,
                        txtSmallTitleFont, txtINMenuDescriptionFont);

                    // The lower panel repeats the title and description and shows the enemy's
                    // full-color icon on the fancy background.
                    spriteBatch.Draw(InGameMenu.txJournal_Character_IconBackgroundFancy, new Vector2(271, 307), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txJournal_Character_IconBackgroundFancy.Bounds.Center), fScale, SpriteEffects.None, 0f);
                    spriteBatch.Draw(txEnemyIcon, new Vector2(271, 307), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txEnemyIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);
                }
            }
            else
            {

                if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CodexAchievements)
                {
                    if (xInGameMenu.xJournalView.enMenuLevel <= InGameMenu.JournalView.MenuLevel.Content)
                    {
                        // In RogueLike game mode, the arcade trophy list is used instead of the
                        // normal sorted list. Indices and scrolling then refer to that list.
                        List<Trophies.Trophy> lxTrophiesToDraw = Trophies.lxSortedTrophies;
                        if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                        {
                            lxTrophiesToDraw = Trophies.lxSortedTrophies_ArcadeMode;
                        }

                        spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(413, 306), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txWindow_ItemInformation.Bounds.Center), fScale, SpriteEffects.None, 0f);
                        // Uses the same four-row scrollbar arithmetic as the quest list, based on
                        // the number of trophies.
                        int iScrollLength = lxTrophiesToDraw.Count - 1 - 3;
                        if (iScrollLength <= 0)
                        {
                            spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 00000087), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                            spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 00000089), new Rectangle(0, 0, 9, 172), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                            spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 00000261), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        }
                        else
                        {
                            float fYSpritePerLine = 172f / (iScrollLength + 4);
                            float fYLengthScrollTop = fYSpritePerLine * 4;
                            float fYOffsetScroll = fYSpritePerLine * xInGameMenu.xJournalView.iScrollOffsetTopContent;
                            spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 87 + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                            spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 89 + fYOffsetScroll), new Rectangle(0, 0, 9, (int)fYLengthScrollTop), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                            spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 89 + (int)fYLengthScrollTop + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        }

                        spriteBatch.Draw(InGameMenu.txJournal_Trophies_Namebar, new Vector2(283, 78), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        int iYInMenuContentOffset = 0;
                        for (int i = xInGameMenu.xJournalView.iScrollOffsetTopContent; i < lxTrophiesToDraw.Count && i < (4 + xInGameMenu.xJournalView.iScrollOffsetTopContent); i++)
                        {
                            iYInMenuContentOffset = i;
                            if (xInGameMenu.xJournalView.enMenuLevel >= InGameMenu.JournalView.MenuLevel.Content && xInGameMenu.xJournalView.iInContentPosition == i)
                            {
                                bC = Color.White;
                            }
                            else
                            {
                                bC = borderColor;
                            }

                            Trophies.Trophy tToDraw = lxTrophiesToDraw[i];

                            // A trophy counts as awarded when its type is in the player's
                            // henAwardedTrophies set. Unawarded ones get a desaturated icon and a
                            // lock.
                            bool bAwarded = xLocalPlayer.xJournalInfo.henAwardedTrophies.Contains(tToDraw.enType);

                            Vector2 v2BaseLocation = new Vector2(283, 99 + 44 * (iYInMenuContentOffset - xInGameMenu.xJournalView.iScrollOffsetTopContent));

                            Texture2D txTrophyIcon = lxTrophiesToDraw[i].txIcon;
                            // For the selected trophy, sub-position 1 means its reward button is
                            // selected. This swaps the lower panel from trophy details to the
                            // reward's item details.
                            bool bCurrentButtonSelected = false;

                            SpriteFont txtSmallTitleFont = null, txtINMenuDescriptionFont = null;
                            if (xInGameMenu.xJournalView.iInContentPosition == i)
                            {
                                if (xInGameMenu.xJournalView.iInContentSubPosition == 1)
                                {
                                    bCurrentButtonSelected = true;
                                }

                                spriteBatch.Draw(InGameMenu.txJournal_Trophies_EntryBox_Selected, v2BaseLocation, null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                                // With the entry itself selected, the panel shows the trophy's
                                // localized name and description plus its icon at (271, 307).
                                if (!bCurrentButtonSelected)
                                {

                                    if (CAS.TranslationExists("Achievements", tToDraw.sNameLibraryHandle))
                                        txtSmallTitleFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                                    if (CAS.TranslationExists("Achievements", tToDraw.sDescriptionLibraryHandle))
                                        txtINMenuDescriptionFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                                    _InGameMenu_RenderGenericDetails(fScale, fAlpha, bC, CAS.GetLibraryText("Achievements", tToDraw.sNameLibraryHandle), CAS.GetLibraryText("Achievements", tToDraw.sDescriptionLibraryHandle),
                                        Vector2.Zero, txtSmallTitleFont, txtINMenuDescriptionFont);


                                    spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackgroundFancy, new Vector2(271, 307), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txJournal_Character_IconBackgroundFancy.Bounds.Center), fScale, SpriteEffects.None, 0f);
                                    spriteBatch.Draw(txTrophyIcon, new Vector2(271, 307), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txTrophyIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);
                                }
                                else
                                {
                                    // Only item and transferrable item rewards produce a details
                                    // panel. Other reward types leave the lower panel empty while
                                    // the button is selected.
                                    if (tToDraw.xReward is Trophies.ItemReward)
                                    {
                                        _InGameMenu_RenderItemDetails(fScale, fAlpha, bC, (tToDraw.xReward as Trophies.ItemReward).enType, true, false);
                                    }
                                    else if (tToDraw.xReward is Trophies.TransferrableItemReward)
                                    {
                                        _InGameMenu_RenderItemDetails(fScale, fAlpha, bC, (tToDraw.xReward as Trophies.TransferrableItemReward).enItemType, true, false);
                                    }
                                }
                            }
                            else
                            {
                                spriteBatch.Draw(InGameMenu.txJournal_Trophies_EntryBox, v2BaseLocation, null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                            }

                            spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackground, v2BaseLocation + new Vector2(28, 20), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txJournal_Enemy_IconBackground.Bounds.Center), fScale, SpriteEffects.None, 0f);
                            // An unawarded icon is drawn in a batch restarted with the
                            // "Desaturate" effect at full desaturation. An awarded icon is drawn
                            // normally.
                            if (!bAwarded)
                            {
                                spriteBatch.End();
                                dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(1);
                                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone,
                                    dsxEffects["Desaturate"].xEffect);
                                spriteBatch.Draw(txTrophyIcon, v2BaseLocation + new Vector2(28, 20), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txTrophyIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);
                            }
                            else
                            {
                                spriteBatch.Draw(txTrophyIcon, v2BaseLocation + new Vector2(28, 20), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txTrophyIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);
                            }

                            // The batch is reset before the lock is drawn, so the lock keeps its
                            // color even though the icon beneath it is gray.
                            if (!bAwarded)
                            {
                                spriteBatch.End();
                                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);

                                spriteBatch.Draw(InGameMenu.txJournal_Trophies_Lock, v2BaseLocation + new Vector2(28, 20) + new Vector2(21,11), null, bC * fAlpha, 0.0f, 
                                    Utility.PointToVector2(InGameMenu.txJournal_Trophies_Lock), fScale, SpriteEffects.None, 0f);
                            }

                            // The title font variable is reused for the list name, with Reg7 or
                            // the translated "InMenuDescription" font. The name is shortened at a
                            // limit of 140, which leaves room for the reward button.
                            txtSmallTitleFont = FontManager.GetFont(FontManager.FontType.Reg7);
                            if (CAS.TranslationExists("Achievements", tToDraw.sNameLibraryHandle))
                                txtSmallTitleFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                            string sTrophyNameToRender = Utility.String_CutToSize(CAS.GetLibraryText("Achievements", tToDraw.sNameLibraryHandle), 140, txtSmallTitleFont);
                            _RenderMaster_RenderTextWithOutline(txtSmallTitleFont, sTrophyNameToRender, v2BaseLocation + new Vector2(55, 21), Utility.Vector2_ToInts(new Vector2(0, (txtSmallTitleFont.MeasureString(sTrophyNameToRender)).Y / 2)), fScale, bC * fAlpha, Color.Black * 0.6f * fAlpha);

                            // The reward button's state is packed into a byte mask from three
                            // flags: selected, a false dim flag, and awarded. The reward's Render
                            // reads that mask.
                            byte byMask = Utility.CreateByteMask(bCurrentButtonSelected, false, bAwarded);
                            tToDraw.xReward.Render(spriteBatch, v2BaseLocation, bC, fAlpha, fScale, byMask );
                        }
                    }
                }
                else if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.Maps)
                {
                    // Draw differently for details view
                    bool bDetailsView = xInGameMenu.xJournalView.enMenuLevel > InGameMenu.JournalView.MenuLevel.Content;
                    // In the maps details view, the whole list is dimmed behind the single map
                    // drawn at the end.
                    if (bDetailsView)
                    {
                        bC = borderColor;
                    }

                    // This is the player's own treasure map list, not a copy. The reordering below
                    // therefore changes it permanently, and it is repeated every frame.
                    List<TreasureMapEntry> lxMapRewardsToDraw = xLocalPlayer.xJournalInfo.lxTreasureMaps;

                    // Move found entries to the bottom of the list
                    List<TreasureMapEntry> entriesAlreadyFound = new List<TreasureMapEntry>();
                    // For example, IDs [5 found, 2, 9 found, 3 found] produce the found list [3,
                    // 5, 9] and the final list [2, 3, 5, 9]. Unfound maps keep their order at the
                    // front.
                    for (int i = 0; i < lxMapRewardsToDraw.Count; i++)
                    {
                        if (xLocalPlayer.xJournalInfo.lenFoundTreasures.Contains(lxMapRewardsToDraw[i].enMapID))
                        {
                            // Save in temp list, remove from draw list
                            int index = 0;
                            // This is an insertion sort by enMapID. A new entry goes before the
                            // first entry with a larger ID, so equal IDs keep their encounter
                            // order.
                            for (int j = 0; j < entriesAlreadyFound.Count; j++)
                            {
                                if (lxMapRewardsToDraw[i].enMapID < entriesAlreadyFound[j].enMapID)
                                {
                                    break;
                                }
                                index++;
                            }
                            entriesAlreadyFound.Insert(index, lxMapRewardsToDraw[i]);

                            // The post-decrement makes the loop recheck the same index, which now
                            // holds the entry that shifted down after the removal.
                            lxMapRewardsToDraw.RemoveAt(i--);
                        }
                    }
                    for (int i = 0; i < entriesAlreadyFound.Count; i++)
                    {
                        lxMapRewardsToDraw.Add(entriesAlreadyFound[i]);
                    }

                    spriteBatch.Draw(InGameMenu.txWindow_ItemInformation, new Vector2(413, 306), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txWindow_ItemInformation.Bounds.Center), fScale, SpriteEffects.None, 0f);
                    // The scrollbar arithmetic matches the other four-row lists and counts the
                    // reordered map list.
                    int iScrollLength = lxMapRewardsToDraw.Count - 1 - 3;
                    if (iScrollLength <= 0)
                    {
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 00000087), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 00000089), new Rectangle(0, 0, 9, 172), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 00000261), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }
                    else
                    {
                        float fYSpritePerLine = 172f / (iScrollLength + 4);
                        float fYLengthScrollTop = fYSpritePerLine * 4;
                        float fYOffsetScroll = fYSpritePerLine * xInGameMenu.xJournalView.iScrollOffsetTopContent;
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, new Vector2(571, 87 + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, new Vector2(571, 89 + fYOffsetScroll), new Rectangle(0, 0, 9, (int)fYLengthScrollTop), bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, new Vector2(571, 89 + (int)fYLengthScrollTop + fYOffsetScroll), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    }

                    spriteBatch.Draw(InGameMenu.txJournal_Trophies_Namebar, new Vector2(283, 78), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                    int iYInMenuContentOffset = 0;
                    for (int i = xInGameMenu.xJournalView.iScrollOffsetTopContent; i < lxMapRewardsToDraw.Count && i < (4 + xInGameMenu.xJournalView.iScrollOffsetTopContent); i++)
                    {
                        iYInMenuContentOffset = i;
                        // Rows are never lit in the details view, even the one under the cursor.
                        if (xInGameMenu.xJournalView.enMenuLevel >= InGameMenu.JournalView.MenuLevel.Content && xInGameMenu.xJournalView.iInContentPosition == i && !bDetailsView)
                        {
                            bC = Color.White;
                        }
                        else
                        {
                            bC = borderColor;
                        }

                        TreasureMapEntry tmeToDraw = lxMapRewardsToDraw[i];

                        // The same found check used for sorting now picks the "Done" icon and
                        // feeds the reward mask.
                        bool bFound = xLocalPlayer.xJournalInfo.lenFoundTreasures.Contains(tmeToDraw.enMapID);

                        Vector2 v2BaseLocation = new Vector2(283, 99 + 44 * (iYInMenuContentOffset - xInGameMenu.xJournalView.iScrollOffsetTopContent));

                        // Text maps get the red scroll, riddle or drawing maps get the green one,
                        // and any other category gets the blue one. Found maps switch to the
                        // matching "Done" icon.
                        Texture2D txMapIcon = InGameMenu.txJournal_Maps_BlueScroll;
                        if (tmeToDraw.enCategory == TreasureMapEntry.TreasureMapCategory.Text)
                        {
                            txMapIcon = InGameMenu.txJournal_Maps_RedScroll;
                        }
                        else if (tmeToDraw.enCategory == TreasureMapEntry.TreasureMapCategory.RiddleOrDrawing)
                        {
                            txMapIcon = InGameMenu.txJournal_Maps_GreenScroll;
                        }
                        if (bFound)
                        {
                            txMapIcon = InGameMenu.txJournal_Maps_BlueDone;
                            if (tmeToDraw.enCategory == TreasureMapEntry.TreasureMapCategory.Text)
                            {
                                txMapIcon = InGameMenu.txJournal_Maps_RedDone;
                            }
                            else if (tmeToDraw.enCategory == TreasureMapEntry.TreasureMapCategory.RiddleOrDrawing)
                            {
                                txMapIcon = InGameMenu.txJournal_Maps_GreenDone;
                            }
                        }

                        // bHasTrackingReward stays true for reward types other than the two
                        // checked below, so those rewards are never dimmed.
                        bool bCurrentButtonSelected = false;
                        bool bHasTrackingReward = true;
                        byte byDimOption = 0;
                        // For an item reward, the row is dimmed (option 10) when the player's
                        // inventory lacks the reward item.
                        if(tmeToDraw.xReward is Trophies.ItemReward)
                        {
                            ItemDescription xRewardDescription = ItemCodex.GetItemDescription((tmeToDraw.xReward as Trophies.ItemReward).enType);
                            bHasTrackingReward = xLocalPlayer.xInventory.denxInventory.ContainsKey(xRewardDescription.enType);
                            if (!bHasTrackingReward)
                            {
                                byDimOption = 10;
                            }
                        }
                        else if (tmeToDraw.xReward is Trophies.FakeItemReward)
                        {
                            // A fake item reward checks the fake item until the map is found, and
                            // the real item afterwards.
                            ItemCodex.ItemTypes itemToCheck = bFound ? (tmeToDraw.xReward as Trophies.FakeItemReward).enReal : (tmeToDraw.xReward as Trophies.FakeItemReward).enFake;
                            bHasTrackingReward = xLocalPlayer.xInventory.denxInventory.ContainsKey(itemToCheck);
                            if (!bHasTrackingReward)
                            {
                                byDimOption = 10;
                            }
                        }

                        // Both fonts are chosen for every row, but they are used only when the row
                        // is selected. The title font is then reassigned for the list name.
                        SpriteFont txtSmallTitleFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1), txtINMenuDescriptionFont = FontManager.GetFont(FontManager.FontType.Reg7);
                        if (CAS.TranslationExists("Quests", "Maps_TreasureMapTitle"))
                            txtSmallTitleFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                        if (CAS.TranslationExists("Menus", "InGameMenu_Journal_GenericMapDescription"))
                            txtINMenuDescriptionFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                        // The selected row shows either the map's details (sub-position 0) or its
                        // reward's item details (sub-position 1).
                        if (xInGameMenu.xJournalView.iInContentPosition == i)
                        {
                            if (xInGameMenu.xJournalView.iInContentSubPosition == 1)
                            {
                                bCurrentButtonSelected = true;
                            }

                            spriteBatch.Draw(InGameMenu.txJournal_Trophies_EntryBox_Selected, v2BaseLocation, null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);

                            // The map's name is shown with the generic map description, and its
                            // icon is drawn large at (271, 307).
                            if (!bCurrentButtonSelected)
                            {
                                _InGameMenu_RenderGenericDetails(fScale, fAlpha, bC, tmeToDraw.sName, CAS.GetLibraryText("Menus", "InGameMenu_Journal_GenericMapDescription"),
                                    Vector2.Zero, txtSmallTitleFont, txtINMenuDescriptionFont);
                                spriteBatch.Draw(txMapIcon, new Vector2(271, 307), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txMapIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);
                            }
                            else
                            {
                                // The item details receive whether the player holds the reward
                                // item. A fake reward shows the real item once the map is found,
                                // and the fake one before that.
                                if (tmeToDraw.xReward is Trophies.ItemReward)
                                {
                                    ItemDescription xRewardDescription = ItemCodex.GetItemDescription((tmeToDraw.xReward as Trophies.ItemReward).enType);
                                    _InGameMenu_RenderItemDetails(fScale, fAlpha, bC, xRewardDescription.enType, bHasTrackingReward);

                                }
                                else if (tmeToDraw.xReward is Trophies.FakeItemReward)
                                {
                                    ItemCodex.ItemTypes itemToCheck = bFound ? (tmeToDraw.xReward as Trophies.FakeItemReward).enReal : (tmeToDraw.xReward as Trophies.FakeItemReward).enFake;
                                    ItemDescription xRewardDescription = ItemCodex.GetItemDescription(itemToCheck);
                                    _InGameMenu_RenderItemDetails(fScale, fAlpha, bC, xRewardDescription.enType, bHasTrackingReward);
                                }
                            }
                        }
                        else
                        {
                            spriteBatch.Draw(InGameMenu.txJournal_Trophies_EntryBox, v2BaseLocation, null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
                        }

                        // The map icon is centred at (28, 20) in every row, whether or not the row
                        // is selected.
                        spriteBatch.Draw(txMapIcon, v2BaseLocation + new Vector2(28, 20), null, bC * fAlpha, 0.0f, Utility.PointToVector2(txMapIcon.Bounds.Center), fScale, SpriteEffects.None, 0f);

                        txtSmallTitleFont = FontManager.GetFont(FontManager.FontType.Reg7);
                        if (CAS.TranslationExists("Quests", "Maps_TreasureMapTitle"))
                            txtSmallTitleFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                        // The map name is shortened at a limit of 140 against Reg7, or against the
                        // translated font when the title key is translated.
                        string sTrophyNameToRender = Utility.String_CutToSize(tmeToDraw.sName, 140, txtSmallTitleFont);
                        _RenderMaster_RenderTextWithOutline(txtSmallTitleFont, sTrophyNameToRender, v2BaseLocation + new Vector2(55, 21), Utility.Vector2_ToInts(new Vector2(0, (txtSmallTitleFont.MeasureString(sTrophyNameToRender)).Y / 2)), fScale, bC * fAlpha, Color.Black * 0.6f * fAlpha);

                        
                        // The mask combines three flags: selected, dimmed when the reward is not
                        // held, and found. The reward renders its button from that mask.
                        byte byMask = Utility.CreateByteMask(bCurrentButtonSelected, byDimOption == 10, bFound);
                        tmeToDraw.xReward.Render(spriteBatch, v2BaseLocation, bC, fAlpha, fScale, byMask);
                    }

                    // Drawn only at Details level and after the list, so the single map appears
                    // over the dimmed rows. The entry is read from the reordered list at the
                    // cursor.
                    if(xInGameMenu.xJournalView.enMenuLevel == InGameMenu.JournalView.MenuLevel.Details)
                    {
                        // Back on details, draw single map
                        TreasureMapEntry tmeToDraw = lxMapRewardsToDraw[xInGameMenu.xJournalView.iInContentPosition];

                        // Image maps load their texture through the content queue and fall back to
                        // RenderMaster.txNoTex. Only text maps leave txToDraw null and reach the
                        // text branch.
                        Texture2D txToDraw = null;
                        bC = Color.White;
                        if (!tmeToDraw.bIsText)
                        {
                            txToDraw = InGameMenu.xQueueContent.GetTextureOrLoad(tmeToDraw.sAssetPath);
                            if (txToDraw == null)
                            {
                                txToDraw = RenderMaster.txNoTex;
                            }
                        }

                        if (txToDraw != null)
                        {
                            int iBorder = 11;

                            Vector2 v2Position = new Vector2(425, 180);
                            int iWidth = txToDraw.Bounds.Width, iHeight = txToDraw.Bounds.Height;
                            // The paper grows by only half of any shortfall below 170 by 110. For
                            // example, a 100 by 60 image gets 35 and 25 extra and becomes 135 by
                            // 85.
                            int iWidthExtra = System.Math.Max(0, 170 - iWidth), iHeightExtra = System.Math.Max(0, 110 - iHeight);
                            iWidthExtra /= 2;
                            iHeightExtra /= 2;
                            iWidth += iWidthExtra; iHeight += iHeightExtra;
                            // Adding the 11-pixel border on every side centres the paper on (425,
                            // 180). For the 135 by 85 case, the paper is at (347, 127) with size
                            // 157 by 107.
                            Rectangle rPaperRect = new Rectangle((int)v2Position.X - iWidth / 2 - iBorder, (int)v2Position.Y - iHeight / 2 - iBorder, iWidth + 2 * iBorder, iHeight + 2 * iBorder);
                            GUI.RenderBoxTypeF_PaperMAP(spriteBatch, 1.0f, rPaperRect);
                            // The map image is drawn at the paper's centre, after the paper, so it
                            // appears on top.
                            spriteBatch.Draw(txToDraw, v2Position, null, bC * fAlpha, 0.0f, Utility.PointToVector2(txToDraw), fScale, SpriteEffects.None, 0f);
                        }
                        else if (tmeToDraw.bIsText)
                        {
                            // Text maps use the translated font only when the entry's
                            // bTranslatedText is set.
                            SpriteFont txtINMenuDescriptionFont = FontManager.GetFont(FontManager.FontType.Reg7);
                            if (tmeToDraw.bTranslatedText)
                                txtINMenuDescriptionFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);

                            string sText = tmeToDraw.sText;
                            // The text is shortened at a limit of 165, then measured to size the
                            // paper with a 24-pixel border.
                            string sShortenedDescription = Utility.String_CutToSize(sText, 165, txtINMenuDescriptionFont);
                            int iMidX = 432, iMidY = 180, iBorder = 24;
                            int iWidth = (int)txtINMenuDescriptionFont.MeasureString(sShortenedDescription).X + iBorder * 2, iHeight = (int)txtINMenuDescriptionFont.MeasureString(sShortenedDescription).Y + iBorder * 2;
                            // Measured text of 100 by 30 gives a 148 by 78 paper at (358, 141).
                            // The text starts at (382, 165).
                            Rectangle rPaperRect = new Rectangle(iMidX - iWidth / 2, iMidY - iHeight / 2, iWidth, iHeight);
                            GUI.RenderBoxTypeF_PaperMAP(spriteBatch, 1.0f, rPaperRect);
                            // The text is drawn with DrawString in a fixed brown at 90% opacity.
                            // This ignores the page tint and fAlpha.
                            spriteBatch.DrawString(txtINMenuDescriptionFont, sShortenedDescription, new Vector2(iMidX - iWidth / 2 + iBorder, iMidY - iHeight / 2 + iBorder), new Color(97, 84, 75) *0.9f);
                        }
                    }
                }
            }

            // Update current infobox
            if (xInGameMenu.xJournalView.enMenuLevel < InGameMenu.JournalView.MenuLevel.Category)
            {
                // These are text keys, not text. The left info box reads them elsewhere. Above
                // Category level, the journal's general title and info are shown.
                xInGameMenu.sLeftInfoTitleID = "InGameMenu_JournalTitle";
                xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_JournalInfo";
            }
            else if (xInGameMenu.xJournalView.enMenuLevel == InGameMenu.JournalView.MenuLevel.Category)
            {
                // At Category level, each known category gets its own title and info keys. Any
                // other category falls to the not-implemented keys.
                if(xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.ActiveQuests)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_ActiveQuestsTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_ActiveQuestsInfo";
                }
                else if(xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CompletedQuests)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_CompletedQuestsTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_CompletedQuestsInfo";
                }
                else if(xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CodexEnemies)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_EnemyCodexTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_EnemyCodexInfo";
                }
                else if(xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CardAlbum)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_CardAlbumTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_CardAlbumInfo";
                }
                else if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CodexAchievements)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_Journal_CategoryTrophies";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_TrophiesInfo";
                }
                else if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.Maps)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_MapsTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_MapsInfo";
                }
                else
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_NotImplementedTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_NotImplementedInfo";
                }
            }
            else if (xInGameMenu.xJournalView.enMenuLevel == InGameMenu.JournalView.MenuLevel.Content)
            {
                // At Content level, card, enemy, trophy and map categories get their own keys.
                // Both quest lists fall to the select-quest keys.
                if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CardAlbum)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_SelectCardTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_SelectCardInfo";
                }
                else if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CodexEnemies)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_SelectEnemyTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_SelectEnemyInfo";
                }
                else if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CodexAchievements)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_Journal_CategoryTrophies";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_TrophiesInfo";
                }
                else if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.Maps)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_MapsTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_MapsInfo";
                }
                else
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_SelectQuestTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_SelectQuestInfo";
                }
            }
            else if (xInGameMenu.xJournalView.enMenuLevel == InGameMenu.JournalView.MenuLevel.Details)
            {
                // At Details level, only cards, enemies and maps have their own keys. Every other
                // category, including both quest lists, gets the quest details keys.
                if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CardAlbum)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_CardViewTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_CardViewInfo";
                }
                else if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.CodexEnemies)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_EnemyDetailsTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_EnemyDetailsInfo";
                }
                else if (xInGameMenu.xJournalView.enSelectedCategory == InGameMenu.JournalView.Categories.Maps)
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_MapsTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_MapsInfo";
                }
                else
                {
                    xInGameMenu.sLeftInfoTitleID = "InGameMenu_LeftInfo_QuestDetailsTitle";
                    xInGameMenu.sLeftInfoTextID = "InGameMenu_LeftInfo_QuestDetailsInfo";
                }
            }

            // The category column is lit only while the cursor is choosing a category, and dimmed
            // at every other level.
            if (xInGameMenu.xJournalView.enMenuLevel == InGameMenu.JournalView.MenuLevel.Category)
            {
                bC = Color.White;
            }
            else
            {
                bC = borderColor;
            }
            // The category window is centred on (242, 175). The localized section headers and the
            // entries are drawn on top of it.
            spriteBatch.Draw(InGameMenu.txWindow_CategorySelect, new Vector2(242, 175), null, bC * fAlpha, 0.0f, Utility.PointToVector2(InGameMenu.txWindow_CategorySelect.Bounds.Center), fScale, SpriteEffects.None, 0f);

            // These three localized headers group the entries below by y position: quests near the
            // top, codex in the middle, cards at the bottom.
            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Journal_Quests, new Vector2(216, 85), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Journal_Codex, new Vector2(216, 131), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txInGameMenu_Journal_Cards, new Vector2(216, 186), null, bC * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);


            // Each entry gets its localized label, the y position to draw at, the category it
            // stands for, and the column tint. Only the trophies label call passes an extra flag,
            // which depends on whether a "SmallTitle" category font exists.
            _InGameMenu_RenderJournalCategorySelect(fScale, fAlpha, 00000106, MiscTextLibrary_GetText("Menus","InGameMenu_Journal_CategoryActive"), InGameMenu.JournalView.Categories.ActiveQuests, bC);
            _InGameMenu_RenderJournalCategorySelect(fScale, fAlpha, 00000115, MiscTextLibrary_GetText("Menus", "InGameMenu_Journal_CategoryCompleted"), InGameMenu.JournalView.Categories.CompletedQuests, bC);
            _InGameMenu_RenderJournalCategorySelect(fScale, fAlpha, 00000124, MiscTextLibrary_GetText("Menus", "InGameMenu_Journal_CategoryMaps"), InGameMenu.JournalView.Categories.Maps, bC);
            _InGameMenu_RenderJournalCategorySelect(fScale, fAlpha, 00000152, MiscTextLibrary_GetText("Menus", "InGameMenu_Journal_CategoryTrophies", FontManager.dsxCategoryFonts.ContainsKey("SmallTitle")), InGameMenu.JournalView.Categories.CodexAchievements, bC);
            _InGameMenu_RenderJournalCategorySelect(fScale, fAlpha, 00000161, MiscTextLibrary_GetText("Menus", "InGameMenu_Journal_CategoryEnemies"), InGameMenu.JournalView.Categories.CodexEnemies, bC);
            _InGameMenu_RenderJournalCategorySelect(fScale, fAlpha, 00000207, MiscTextLibrary_GetText("Menus", "InGameMenu_Journal_CategoryAlbum"), InGameMenu.JournalView.Categories.CardAlbum, bC);

            // The equipped-cycle popup is drawn last, on top of the whole journal, whenever
            // iEquippedCycle is above zero.
            if (xInGameMenu.iEquippedCycle > 0)
            {
                _InGameMenu_RenderPopupCycle(fScale);
            }
        }
	}
}
