/*
 * Draws one frame of the game-over screen. Nearly every element is timed off
 * xStateMaster.xGameOverControl.iGameOverCounter, which this method only reads; elements appear at
 * fixed counter thresholds and fade in linearly, mostly over 30 counts. The layers are drawn in
 * this order: a full-screen tint, then the title and corner frames, then a mode-specific part.
 * Story mode shows a tip, the bag's speech text, a Continue/Quit window and per-player markers.
 * RogueLike mode shows the run and accumulated scores, and then either a score-upload prompt or a
 * reward panel. One SpriteBatch is opened at the top and closed at the bottom. The only state this
 * method changes is iSpecialTipCounter and the text batch's position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {


        /// <summary>
        /// Renders the black bar that appears on gameover, along with the Game Over message itself
        /// </summary>
        public void _State_RenderGameover()
        {


            // The tint's fade factor starts at 1 (no tint) and shrinks toward 0 (full tint) as the
            // counter rises.
            float fOpacityFactor = 1f;
            // Up to and including a counter of 60, the factor stays at 1, so the darkness drawn
            // below is fully transparent.
            if (xStateMaster.xGameOverControl.iGameOverCounter > 60)
            {
                if (xStateMaster.xGameOverControl.iGameOverCounter < 180)
                {
                    // Between 60 and 180 the factor falls by 1/60 per count. At 90 it is 0.5, at
                    // 120 it is 0, and at 150 it would be -0.5 if the clamp below did not catch
                    // it.
                    fOpacityFactor = 1.0f - (xStateMaster.xGameOverControl.iGameOverCounter - 60f) / 60f;
                }
                else
                {
                    // From 180 on, the factor is pinned at 0, so the tint stays at full strength
                    // for the rest of the screen.
                    fOpacityFactor = 0f;
                }
            }

            //render the black bar
            spriteBatch.Begin(SpriteSortMode.Deferred,
                                BlendState.AlphaBlend,
                                SamplerState.PointClamp,
                                DepthStencilState.Default,
                                null);

            // The clamp keeps the factor within 0..1. Without it, the negative values produced
            // between counts 121 and 179 would push the tint multiplier (1 - factor) above 1.
            if (fOpacityFactor > 1f)
                fOpacityFactor = 1f;
            else if (fOpacityFactor < 0f)
                fOpacityFactor = 0f;

            //render darkness
            if (!xStateMaster.xGameOverControl.bDoNotTintNextGameOver)
            {
                // The tint covers the whole 640x360 screen by stretching RenderMaster.txNoTex. Its
                // alpha is 0.65 * (1 - factor), so it goes from 0 at count 60 to 0.65 at count 120
                // and stays there. Setting bDoNotTintNextGameOver skips this draw entirely.
                spriteBatch.Draw(RenderMaster.txNoTex,
                                new Rectangle(0, 0, 640, 360), 
                                new Color(102, 62, 36) * 0.65f * (1f-fOpacityFactor));
            }


            // After count 120, the title and the two frame corners are drawn. They share one
            // fade-in alpha.
            if (xStateMaster.xGameOverControl.iGameOverCounter > 120)
            {
                
                // Once the counter reaches 150, this alpha stays at 1.
                float fFadeInAlpha = 1f;
                if (xStateMaster.xGameOverControl.iGameOverCounter < 150)
                {
                    // Between counts 121 and 149, the alpha ramps linearly from 0 toward 1. For
                    // example, at count 135 it is (135 - 120) / 30 = 0.5.
                    fFadeInAlpha = (xStateMaster.xGameOverControl.iGameOverCounter - 120f) / 30f;
                }

                //render game over
                if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                {
                    // In RogueLike mode the title is drawn with its top-left corner at (205, 20),
                    // still inside the plain batch opened above.
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Gameover_Title,
                                        new Vector2(205,
                                                    20),
                                    null,
                                    Color.White * fFadeInAlpha,
                                    0f,
                                    Vector2.Zero,
                                    1f,
                                    SpriteEffects.None,
                                    0f);
                    // The batch is ended here because the next draw needs the gradient shader. A
                    // SpriteBatch takes its effect only at Begin, so the shader cannot be switched
                    // in the middle of a batch.
                    spriteBatch.End();

                    // The four HorizontalGradient parameters are set before the Begin below. They
                    // are applied when that batch draws, so the order of these steps matters.
                    dsxEffects["HorizontalGradient"].xEffect.Parameters["FirstColor"].SetValue(new Color(251, 243, 127).ToVector4());
                    dsxEffects["HorizontalGradient"].xEffect.Parameters["SecondColor"].SetValue(new Color(206, 153, 21).ToVector4());
                    dsxEffects["HorizontalGradient"].xEffect.Parameters["StartGradient"].SetValue(0.55f);
                    dsxEffects["HorizontalGradient"].xEffect.Parameters["GradientWidth"].SetValue(0.1f);

                    // This batch uses the same states as the plain one, with the
                    // HorizontalGradient effect added. Only the floor text is drawn with it.
                    spriteBatch.Begin(SpriteSortMode.Deferred,
                                        BlendState.AlphaBlend,
                                        SamplerState.PointClamp,
                                        DepthStencilState.Default,
                                        null,
                                        dsxEffects["HorizontalGradient"].xEffect);
                    
                    // Its origin is the centre of the text render target's bounds, so the text is
                    // centred on (319, 71) whatever its width. The 71 is the title's y of 20 plus
                    // 51.
                    spriteBatch.Draw(xStateMaster.xGameOverControl.xFloorTextTexture.rt2dText,
                                        new Vector2(319,
                                                    20 + 51),
                                    null,
                                    Color.White * fFadeInAlpha,
                                    0f,
                                    Utility.PointToVector2(xStateMaster.xGameOverControl.xFloorTextTexture.rt2dText.Bounds.Center),
                                    1f,
                                    SpriteEffects.None,
                                    0f);
                    // The gradient batch is closed right after the single floor-text draw, so
                    // nothing else picks up the shader.
                    spriteBatch.End();

                    // A plain batch is reopened here. Everything drawn after this point is
                    // unshaded, and the End at the bottom of the method has an open batch to
                    // close.
                    spriteBatch.Begin(SpriteSortMode.Deferred,
                                        BlendState.AlphaBlend,
                                        SamplerState.PointClamp,
                                        DepthStencilState.Default,
                                        null);
                }
                else
                {
                    // In non-RogueLike modes, the title is a single texture with its top-left
                    // corner at (215, 78).
                    spriteBatch.Draw(InGameMenu.txGameOver_GameOver,
                                        new Vector2(215,
                                                    78),
                                    null,
                                    Color.White * fFadeInAlpha,
                                    0f,
                                    Vector2.Zero,
                                    1f,
                                    SpriteEffects.None,
                                    0f);
                }


                // The top-left frame piece is drawn at the screen origin with no offset.
                spriteBatch.Draw(InGameMenu.txGameOver_Frame_topleft,
                                    Vector2.Zero,
                                null,
                                Color.White * fFadeInAlpha,
                                0f,
                                Vector2.Zero,
                                1f,
                                SpriteEffects.None,
                                0f);

                // The bottom-right piece uses its own width and height as the origin, placed at
                // (640, 360). Its bottom-right corner therefore sits on the screen corner,
                // whatever the texture size.
                spriteBatch.Draw(InGameMenu.txGameOver_Frame_botright,
                                    new Vector2(640,
                                                360),
                                null,
                                Color.White * fFadeInAlpha,
                                0f,
                                new Vector2(InGameMenu.txGameOver_Frame_botright.Width,
                                            InGameMenu.txGameOver_Frame_botright.Height),
                                1f,
                                SpriteEffects.None,
                                0f);
            }

            // The Story branch draws the tip, the bag text and the choice window. The RogueLike
            // branch further down draws scores and rewards. Any other game mode draws nothing past
            // the title and frame.
            if (xStateMaster.enGameMode == StateMaster.GameModes.Story)
            {
                // The bag, the tip and the talk text only start once the counter reaches 150,
                // right after the title has finished fading in.
                if (xStateMaster.xGameOverControl.iGameOverCounter >= 150)
                {
                    // This flag decides both whether the tip is drawn and whether the bag text is
                    // held back while it shows.
                    bool bRenderSpecialTip = false;

                    #region Render "Good question!" or "Listen up!" tip

                    // The tip lives within a window of 100 special-tip counts. The fade-out points
                    // at 80 (tip) and 90 (bag text) below are derived from this value.
                    int iSpecialTipRenderDelay = 100;

                    // The tip is only considered when preferred tips exist and the tip handle
                    // currently shown is not in lsPreferredTipsSeen.
                    if (xStateMaster.xGameOverControl.lsPreferredTips.Count > 0 &&
                        !xStateMaster.xGameOverControl.lsPreferredTipsSeen.Contains(xStateMaster.xGameOverControl.sCurrentlyDisplayedTipHandle))
                    {
                        // The tip is visible only while iSpecialTipCounter is below 100. After
                        // that, the flag stays false and the bag text renders normally.
                        if (xStateMaster.xGameOverControl.iSpecialTipCounter < iSpecialTipRenderDelay)
                        {
                            bRenderSpecialTip = true;
                        }

                        // The counter advances on every call where the condition above holds,
                        // including calls past 100. The tip's timing therefore depends on how
                        // often this render runs, not on iGameOverCounter. Because the increment
                        // comes before the uses below, the first visible frame already sees a
                        // counter of 1.
                        xStateMaster.xGameOverControl.iSpecialTipCounter++;
                    }

                    #endregion

                    // Every element in the bag section shares this fade-in alpha, which goes from
                    // 0 at count 150 to 1 at 180.
                    float fFadeInAlpha = 1f;
                    // iFadeInDelay is the number of game-over counts per revealed text position.
                    // Long texts (more than 30 in GetTotalLength) reveal one step faster, with 3
                    // counts per step instead of 4.
                    int iFadeInDelay = 4;
                    if (xStateMaster.xGameOverControl.xBagTalkTextBatch.GetTotalLength() > 30)
                        iFadeInDelay = 3;

                    // The reveal position is derived from the counter. For example, at count 210
                    // with a delay of 4 it is (210 - 150) / 4 = 15, using integer division.
                    int iTextPosition = (xStateMaster.xGameOverControl.iGameOverCounter - 150) / iFadeInDelay;
                    if(xStateMaster.xGameOverControl.lsPreferredTips.Count > 0)
                    {
                        // When preferred tips exist, the timed reveal is replaced by a fixed
                        // position of 1000, far beyond the value the counter would give.
                        iTextPosition = 1000;
                    }

                    if (xStateMaster.xGameOverControl.iGameOverCounter < 180)
                    {
                        // Between counts 150 and 179 the alpha ramps up. At 165 it is 0.5. From
                        // 180 on it stays at 1.
                        fFadeInAlpha = (xStateMaster.xGameOverControl.iGameOverCounter -
                            150f) / 30f;
                    }

                    //render good question?
                    spriteBatch.Draw(InGameMenu.txGameOver_GoodQuestion,
                                        new Vector2(228,
                                                    244),
                                    null,
                                    Color.White * fFadeInAlpha,
                                    0f,
                                    new Vector2(0, InGameMenu.txGameOver_GoodQuestion.Height),
                                    1f,
                                    SpriteEffects.None,
                                    0f);

                    // The tip text is drawn only while the special-tip flag set above is true.
                    if (bRenderSpecialTip)
                    {
                        // This value sets how far the tip text shakes. It is 1 at tip count 0 and
                        // 0.5 at 20, and from 40 on it is clamped to 0, where the shaking stops.
                        float fTipControlOpacity = 1.0f - xStateMaster.xGameOverControl.iSpecialTipCounter / 40f;
                        if (fTipControlOpacity < 0f)
                            fTipControlOpacity = 0f;


                        // The localized ListenUp text is fetched every frame. The bold 8 font is
                        // the default.
                        string sTipText = CAS.GetLibraryText("NoticesAndTips", "GameOverHint_ListenUp");
                        SpriteFont toMeasureWith = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                        // When a translation exists for this key, the font is instead looked up by
                        // the SmallTitle category, with Bold8Spacing1 as the fallback type. The
                        // same font is used both to measure and to draw the text.
                        if (CAS.TranslationExists("NoticesAndTips", "GameOverHint_ListenUp"))
                        {
                            toMeasureWith = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                        }


                        // The tip's own opacity stays at 1 until tip count 80. After that it fades
                        // over 10 counts: it is 0.5 at 85 and 0 from 90 until the tip stops at
                        // 100.
                        float opacity = 1f;
                        if (xStateMaster.xGameOverControl.iSpecialTipCounter > (iSpecialTipRenderDelay - 20))
                        {
                            opacity = 1.0f - (xStateMaster.xGameOverControl.iSpecialTipCounter - (iSpecialTipRenderDelay - 20)) / 10f;
                            if (opacity < 0f)
                                opacity = 0f;
                        }

                        // The text is centred on (328, 193) by using half its measured size,
                        // rounded to ints, as the origin. A random direction scaled by up to 3
                        // pixels makes it shake. Its scale grows from 0.5 to 1 with the fade-in
                        // alpha, so at count 165 it is drawn at 0.75 size.
                        spriteBatch.DrawString(toMeasureWith, sTipText,
                                                new Vector2(328, 193) +
                                                    Utility.RandomizeVector2Direction(CAS.RandomInVisual) * fTipControlOpacity * 3f,
                                                Color.Black * fFadeInAlpha * opacity,
                                                0f,
                                                Utility.Vector2_ToInts(toMeasureWith.MeasureString(sTipText) / 2f),
                                                0.5f + 0.5f * fFadeInAlpha, 
                                                SpriteEffects.None,
                                                0f);
                    }

                    // The bag animation has 8 frames, each held for 5 counts, giving a 40-count
                    // cycle. For example, count 173 gives 173 / 5 = 34, and 34 % 8 = 2, which
                    // selects the source rectangle starting at x 52.
                    int bagyFrames = (xStateMaster.xGameOverControl.iGameOverCounter / 5) % 8;

                    // The reveal position must be pushed into the text batch before
                    // IsPositionAtEnd is checked and before Render is called. Otherwise both would
                    // use the previous frame's position.
                    xStateMaster.xGameOverControl.xBagTalkTextBatch.OverridePosition(iTextPosition);
                    Vector2 vBagTalkAnimatedPosition = new Vector2(320 - 77,
                                        233);
                    // Once the whole text has been revealed, the bag shows its first 26x19 frame
                    // and stops animating. While text is still appearing, it cycles through the
                    // frames.
                    if (xStateMaster.xGameOverControl.xBagTalkTextBatch.IsPositionAtEnd())
                    {
                        // Both draws anchor the bag at (13, 16) inside the frame, so switching
                        // between the still frame and the animated frames does not shift it.
                        spriteBatch.Draw(InGameMenu.txGameOver_Bag,
                                            vBagTalkAnimatedPosition,
                                        new Rectangle(0, 0, 26, 19),
                                        Color.White * fFadeInAlpha,
                                        0f,
                                        new Vector2(13, 16),
                                        1f,
                                        SpriteEffects.None,
                                        0f);
                    }
                    else
                    {
                        spriteBatch.Draw(InGameMenu.txGameOver_Bag,
                                            vBagTalkAnimatedPosition,
                                        new Rectangle(26 * bagyFrames, 0, 26, 19),
                                        Color.White * fFadeInAlpha,
                                        0f,
                                        new Vector2(13, 16),
                                        1f,
                                        SpriteEffects.None,
                                        0f);
                    }

                    // Outside the tip window the bag text keeps full opacity. Inside it, the text
                    // is hidden and only fades back in after the tip has faded out.
                    float fOverstayOpacity = 1f;
                    if (bRenderSpecialTip)
                    {
                        if (xStateMaster.xGameOverControl.iSpecialTipCounter > (iSpecialTipRenderDelay - 10))
                        {
                            // From tip count 91 the text fades in over 10 counts, with 95 giving
                            // 0.5. The tip itself is fully transparent from 90, so the two never
                            // overlap visibly.
                            fOverstayOpacity = ((float)xStateMaster.xGameOverControl.iSpecialTipCounter - (iSpecialTipRenderDelay - 10)) / 10f;
                        }
                        else
                        {
                            // At tip counts up to 90 the bag text is fully hidden while the
                            // ListenUp tip is on screen.
                            fOverstayOpacity = 0f;
                        }
                    }

                    // The talk text is centred on (331, 193), three pixels right of the tip's
                    // anchor. Its alpha is the product of the shared fade-in and the overstay
                    // factor.
                    xStateMaster.xGameOverControl.xBagTalkTextBatch.Render(spriteBatch,
                                                                            new Vector2(331,
                                                                                193),
                                                                            fFadeInAlpha * fOverstayOpacity,
                                                                        TextBatch.TextAlignment.Center,
                                                                        1f);
                                    
                }


                // The Continue/Quit window starts at count 180, once the bag section has fully
                // faded in. It is still drawn inside the Story branch.
                if (xStateMaster.xGameOverControl.iGameOverCounter >= 180)
                {
                    float fWindowFadeInAlpha = 1f;
                    // The window fades from 0 at count 180 to 1 at 210. For example, it is 0.5 at
                    // 195.
                    if (xStateMaster.xGameOverControl.iGameOverCounter < 210)
                    {
                        fWindowFadeInAlpha = (xStateMaster.xGameOverControl.iGameOverCounter - 180f) / 30f;
                    }

                    //render window
                    spriteBatch.Draw(InGameMenu.txGameOver_Window,
                                        new Vector2(320 - 52,
                                            230),
                                    null,
                                    Color.White * fWindowFadeInAlpha,
                                    0f,
                                    Vector2.Zero,
                                    1f,
                                    SpriteEffects.None,
                                    0f);

                    // Both options start from the same dimmed grey. The one matching iSelection is
                    // then raised to white.
                    Color colorSelected = Color.Gray * 0.85f;
                    Color colorUnselected = colorSelected;

                    if (xStateMaster.xGameOverControl.iSelection == 0)
                    {
                        colorSelected = Color.White;
                    }
                    else
                    {
                        colorSelected = colorUnselected;
                    }
                    // The selected option blinks while iPostPressDelay is running. It is hidden
                    // when the delay modulo 6 is 3, 4 or 5, and shown when it is 0, 1 or 2. At a
                    // delay of 4 it is hidden; at 7 it is visible. The other option never blinks.
                    float fFlickerEnabled = (xStateMaster.xGameOverControl.iSelection == 0 && 
                                            xStateMaster.xGameOverControl.iPostPressDelay % 6 >= 3) ? 0 : 1;
                    // Continue is placed at (295, 246), 24 pixels above Quit. Both use the
                    // window's fade alpha.
                    spriteBatch.Draw(InGameMenu.txGameOver_Continue,
                                        new Vector2(320 - 25,
                                            240 + 6),
                                    null,
                                    colorSelected * fWindowFadeInAlpha * fFlickerEnabled,
                                    0f,
                                    Vector2.Zero,
                                    1f,
                                    SpriteEffects.None,
                                    0f);

                    if (xStateMaster.xGameOverControl.iSelection == 1)
                    {
                        colorSelected = Color.White;
                    }
                    else
                    {
                        colorSelected = colorUnselected;
                    }
                    // This test mirrors the Continue one for selection 1, so only the option
                    // currently chosen can blink.
                    fFlickerEnabled = (xStateMaster.xGameOverControl.iSelection == 1 && 
                                        xStateMaster.xGameOverControl.iPostPressDelay % 6 >= 3) ? 0 : 1;
                    // Quit is placed at (314, 270), using its own highlight and flicker values
                    // computed just above.
                    spriteBatch.Draw(InGameMenu.txGameOver_Quit,
                                        new Vector2(320 - 6,
                                            240 + 30),
                                    null,
                                    colorSelected * fWindowFadeInAlpha * fFlickerEnabled,
                                    0f,
                                    Vector2.Zero,
                                    1f,
                                    SpriteEffects.None,
                                    0f);

                    // Player markers are drawn only with more than one player, so a single player
                    // sees just the highlighted options.
                    if (dixPlayers.Count > 1)
                    {
                        // Players are taken in the order returned by
                        // _Players_GetPlayersSortedByNumber. Each index i gets a fixed column 20
                        // pixels wide.
                        List<PlayerView> lxPlayers = _Players_GetPlayersSortedByNumber();
                        for (int i = 0; i < lxPlayers.Count; i++)
                        { 
                            Texture2D txToRender;
                            // The marker texture follows the player's server number: 0, 1 and 2
                            // get P1 to P3. Any other number, not just 3, gets the P4 marker.
                            if (lxPlayers[i].xEntity.byPlayerNumberOnServer == 0)
                            {
                                txToRender = InGameMenu.txGameOver_P1Marker;
                            }
                            else if (lxPlayers[i].xEntity.byPlayerNumberOnServer == 1)
                            {
                                txToRender = InGameMenu.txGameOver_P2Marker;
                            }
                            else if (lxPlayers[i].xEntity.byPlayerNumberOnServer == 2)
                            {
                                txToRender = InGameMenu.txGameOver_P3Marker;
                            }
                            else
                            {
                                txToRender = InGameMenu.txGameOver_P4Marker;
                            }

                            // Each listed player's connection identifier must have an entry in
                            // dixPlayerSelections, or the dictionary indexer throws. The player's
                            // selection times 22 moves the marker down one row per option, so
                            // selection 1 puts it 22 pixels lower.
                            int yRender = xStateMaster.xGameOverControl.dixPlayerSelections[lxPlayers[i].iConnectionIdentifier].bySelection * 22;

                            // A player whose connection identifier is in liPlayersHasPressed is
                            // tinted light green. Everyone else stays white.
                            if (xStateMaster.xGameOverControl.liPlayersHasPressed.Contains(lxPlayers[i].iConnectionIdentifier))
                            {
                                colorSelected = Color.LightGreen;
                            }
                            else
                            {
                                colorSelected = Color.White;
                            }

                            // The first player's marker sits at (400, 247). A player on the second
                            // option in column 1 lands at (420, 269).
                            Vector2 vPosToRender = new Vector2(400 + 20 * i, 247 + yRender);

                            spriteBatch.Draw(txToRender,
                                                            vPosToRender,
                                                        null,
                                                        colorSelected * fWindowFadeInAlpha,
                                                        0f,
                                                        Vector2.Zero,
                                                        1f,
                                                        SpriteEffects.None,
                                                        0f);

                            // iTimeSinceSelect drives a short heart effect over the marker. It
                            // only appears for players on the Continue row (yRender 0).
                            int timeSinceSelect = xStateMaster.xGameOverControl.dixPlayerSelections[lxPlayers[i].iConnectionIdentifier].iTimeSinceSelect;
                            if (yRender == 0 &&
                                timeSinceSelect > 0 && timeSinceSelect < 60)
                            {
                                // The heart fades and grows in over the first 10 counts, holds,
                                // then shrinks out between 50 and 60. At both 5 and 55 the value
                                // is 0.5. At 0 and at 60 or above the heart is not drawn.
                                float fOpacity = 1f;
                                if (timeSinceSelect < 10)
                                {
                                    fOpacity = timeSinceSelect / 10f;
                                }
                                else if (timeSinceSelect > 50)
                                {
                                    fOpacity = 1f - (timeSinceSelect - 50) / 10f;
                                }

                                // The same value is used as both alpha and scale. The origin (11,
                                // 22) keeps the point 11 right and 22 down in the texture fixed at
                                // the marker plus (11, -2), so the heart grows and shrinks around
                                // that point.
                                spriteBatch.Draw(InGameMenu.txGameOver_ContinueHeart,
                                                                vPosToRender + new Vector2(11, -2),
                                                            null,
                                                            Color.White * fWindowFadeInAlpha * fOpacity,
                                                            0f,
                                                            new Vector2(11f, 11f * 2f),
                                                            fOpacity,
                                                            SpriteEffects.None,
                                                            0f);
                            }
                        }
                        
                    }
                }
            }
            else if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {

                #region Rogue Like Gameover

                // Every element in the score box shares this opacity. It is 1 after count 170 and
                // is not used before count 141.
                float fOpacityFinal = 1f;

                // The score box appears after count 140, earlier than any element in the Story
                // branch.
                if (xStateMaster.xGameOverControl.iGameOverCounter > 140)
                {
                    //render score box

                    Vector2 vScoreToRender = new Vector2(243, 128);

                    if (xStateMaster.xGameOverControl.iGameOverCounter < 170)
                    {
                        // The box fades in between counts 141 and 169. At 155 it is 0.5.
                        fOpacityFinal = (xStateMaster.xGameOverControl.iGameOverCounter - 140f) / 30f;
                    }

                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Gameover_Scorebox,
                                        new Vector2(221, 113),
                                    null,
                                    Color.White * fOpacityFinal,
                                    0f,
                                    Vector2.Zero,
                                    1f,
                                    SpriteEffects.None,
                                    0f);

                    // The run score is turned into text and drawn one digit texture per character.
                    string sScoreToWrite = xLocalPlayer.xGUIStuff.iDisplayScore.ToString();

                    // The score is left-padded to nine digits, so 1234 becomes 000001234. PadLeft
                    // never shortens a string, so a score longer than nine digits simply draws
                    // more digits, extending to the right.
                    sScoreToWrite = sScoreToWrite.PadLeft(9, '0');

                    // Digit i is drawn at x = 243 + 15 + 14 * i and y 141. The ninth digit (i = 8)
                    // therefore sits at x 370.
                    for (int i = 0; i < sScoreToWrite.Length; i++)
                    {
                        // Each character selects the texture at its own digit index. The default
                        // case uses index 9, which is how a '9' is drawn.
                        switch (sScoreToWrite[i])
                        {
                            case '0':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[0],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '1':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[1],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '2':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[2],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '3':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[3],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '4':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[4],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '5':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[5],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '6':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[6],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '7':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[7],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '8':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[8],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            default:
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[9],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                        }
                    }

                    // The accumulated score box is anchored at (229, 181). That is 14 pixels
                    // further left than the run score, making room for its two extra digits.
                    vScoreToRender = new Vector2(229, 181);

                    sScoreToWrite = xGlobalData.xLocalRoguelikeData.iAccumulatedScore.ToString();

                    // The accumulated total is padded to eleven digits using the same 14-pixel
                    // spacing, so its last digit (i = 10) lands at x 229 + 15 + 140 = 384.
                    sScoreToWrite = sScoreToWrite.PadLeft(11, '0');

                    for (int i = 0; i < sScoreToWrite.Length; i++)
                    {
                        // The digit mapping is the same as for the run score. '0' to '8' map to
                        // their own indices, and every other character goes to index 9.
                        switch (sScoreToWrite[i])
                        {
                            case '0':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[0],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '1':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[1],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '2':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[2],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '3':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[3],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '4':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[4],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '5':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[5],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '6':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[6],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '7':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[7],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            case '8':
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[8],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                            default:
                                spriteBatch.Draw(HudRenderComponent.txRogueLike_ScoreBox_Score[9],
                                                    vScoreToRender + new Vector2(15 + 14 * i, 13),
                                                null,
                                                Color.White * fOpacityFinal,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                                break;
                        }
                    }

                    // The score still needed for the next reward is drawn as plain outlined text,
                    // not with digit textures. Its top-left corner is at (292, 222).
                    string sScoreToNext = "" + xGlobalData.xLocalRoguelikeData.GetScoreToNextReward();

                    _RenderMaster_RenderTextWithOutline(FontManager.Bold7Spacing1,
                                                        sScoreToNext,
                                                        new Vector2(292, 222), Vector2.Zero,
                                                        1f, Color.White * fOpacityFinal, Color.Black * fOpacityFinal * 0.6f, false);

                    // The next reward's image is placed at (377, 228). Its origin comes from
                    // Utility.PointToVector2 applied to the texture.
                    spriteBatch.Draw(xStateMaster.xGameOverControl.xRoguelike_NextReward.txDisplayImage,
                                                        new Vector2(377, 228),
                                                    null,
                                                    Color.White * fOpacityFinal,
                                        0f,
                                        Utility.PointToVector2(xStateMaster.xGameOverControl.xRoguelike_NextReward.txDisplayImage),
                                                    1f,
                                                    SpriteEffects.None,
                                                    0f);

                    //If best score, display "New Best!"
                    if (xStateMaster.xGameOverControl.bBeatHighScoreThisRun)
                    {
                        // The localized New Best texture is placed at (390, 127), only when
                        // bBeatHighScoreThisRun is set, and uses the same box opacity.
                        spriteBatch.Draw(RenderMaster.xLocalizedTextures.txArcadeMode_NewBest,
                                                            new Vector2(390, 127),
                                                        null,
                                                        Color.White * fOpacityFinal,
                                            0f,
                                            Utility.PointToVector2(RenderMaster.xLocalizedTextures.txArcadeMode_NewBest),
                                                        1f,
                                                        SpriteEffects.None,
                                                        0f);
                    }
                }

                // This opacity is shared by the upload panel, the reward panel and the roguelike
                // player markers. It stays at 0 until count 161.
                float fSubmitPanelOpacity = 0f;
                //render steam upload
                if (xStateMaster.xGameOverControl.xCurrentUploadingEntry != null)
                {
                    // The upload prompt waits until after count 160, 20 counts after the score
                    // box, so the two appear one after the other.
                    if (xStateMaster.xGameOverControl.iGameOverCounter > 160)
                    {
                        if (xStateMaster.xGameOverControl.iGameOverCounter < 190)
                        {
                            // Between counts 161 and 189 the panel fades in. At 175 it is 0.5.
                            fSubmitPanelOpacity = (xStateMaster.xGameOverControl.iGameOverCounter - 160f) / 30f;
                        }
                        else
                        {
                            fSubmitPanelOpacity = 1f;
                        }

                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Gameover_SteamSubmitBox,
                                                            new Vector2(243, 260),
                                                        null,
                                                        Color.White * fSubmitPanelOpacity,
                                            0f,
                                            Vector2.Zero,
                                                        1f,
                                                        SpriteEffects.None,
                                                        0f);

                        // The font is chosen the same way as for the Story tip. The chosen font is
                        // used both to measure the prompt and to draw it, so the centring stays
                        // correct.
                        SpriteFont toMeasureWith = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                        if (CAS.TranslationExists("NoticesAndTips", "GameOverSubmitScore"))
                        {
                            toMeasureWith = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                        }

                        // The prompt is fetched twice from the text library: once to draw and once
                        // to measure. It is centred on (320, 288) using half its rounded size,
                        // with a dark outline colour that fades along with the panel.
                        _RenderMaster_RenderTextWithOutline(toMeasureWith,
                                        CAS.GetLibraryText("NoticesAndTips", "GameOverSubmitScore"),
                                        new Vector2(320, 288),
                                        Utility.Vector2_ToInts(toMeasureWith.MeasureString(CAS.GetLibraryText("NoticesAndTips", "GameOverSubmitScore")) / 2f),
                                        1f,
                                        Color.White * fSubmitPanelOpacity,
                                        new Color(48, 27, 9) * fSubmitPanelOpacity,
                                        false);

                        Color toRender;
                        // Yes is highlighted only when iScoreUploadSelection is -1, and No only
                        // when it is 1. With any other value, such as 0, both options are drawn in
                        // grey.
                        if (xStateMaster.xGameOverControl.iScoreUploadSelection == -1)
                        {
                            toRender = Color.White;
                        }
                        else
                        {
                            toRender = Color.Gray;
                        }

                        // The Yes button is at (271, 299) and the No button at (324, 299). Both
                        // are multiplied by the panel opacity.
                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Gameover_SteamSubmitYes,
                                                new Vector2(271, 299),
                                                null,
                                                toRender * fSubmitPanelOpacity,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);

                        if (xStateMaster.xGameOverControl.iScoreUploadSelection == 1)
                        {
                            toRender = Color.White;
                        }
                        else
                        {
                            toRender = Color.Gray;
                        }

                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Gameover_SteamSubmitNo,
                                                new Vector2(324, 299),
                                                null,
                                                toRender * fSubmitPanelOpacity,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);

                        // The notice is shown whenever byMemoryEditSuspected is anything other
                        // than 0.
                        if (xStateMaster.xGameOverControl.xCurrentUploadingEntry.xMetaData.byMemoryEditSuspected != 0)
                        {
                            //Render warning that high score is suspected as cheat attempt

                            float yOffset = 5;

                            string s = CAS.GetLibraryText("NoticesAndTips", "GameOverHintCheatingHighScore");
                            // The hint is cut to a width of 180 using Reg7, and its measured size
                            // then sizes the notice box. The box's width and height follow the
                            // text, with 20 and 6 pixels of padding.
                            s = Utility.String_CutToSize(s, 180, FontManager.Reg7);
                            Vector2 realSize = FontManager.Reg7.MeasureString(s);
                            // The box is vertically centred near y 289 and then moved 5 pixels
                            // down. For example, text 20 pixels tall gives y = 289 - 10 + 5 = 284.
                            int y = (289 - ((int)realSize.Y) / 2 + (int)yOffset);
                            // The notice box starts at x 405. Its outer and inner colours both
                            // fade with the panel.
                            _Menu_RenderNotice(spriteBatch,
                                                1f,
                                                new Rectangle(405,
                                                                y,
                                                                (int)realSize.X + 20,
                                                                (int)realSize.Y + 6),
                                                new Color(82, 51, 17) * fSubmitPanelOpacity,
                                                new Color(113, 88, 47) * 0.95f * fSubmitPanelOpacity,
                                                false);
                            // A 35% black copy of the text is drawn first, one pixel to the right
                            // of the white copy drawn next. It acts as a drop shadow.
                            spriteBatch.DrawString(FontManager.Reg7,
                                s,
                                new Vector2(415, y + 2),
                                Color.Black * 0.35f * fSubmitPanelOpacity);
                            spriteBatch.DrawString(FontManager.Reg7,
                                s,
                                new Vector2(414, y + 2),
                                Color.White * fSubmitPanelOpacity);
                        }
                    }
                }
                else
                {
                    //render reward
                    if (xStateMaster.xGameOverControl.iGameOverCounter > 160)
                    {
                        // When there is no upload entry, the reward panel follows the same 160 to
                        // 190 fade as the upload prompt it replaces.
                        if (xStateMaster.xGameOverControl.iGameOverCounter < 190)
                        {
                            fSubmitPanelOpacity = (xStateMaster.xGameOverControl.iGameOverCounter - 160f) / 30f;
                        }
                        else
                        {
                            fSubmitPanelOpacity = 1f;
                        }

                        // The reward panel sits at (243, 270), 10 pixels below where the upload
                        // box would have been.
                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Gameover_Reward,
                                                            new Vector2(243, 270),
                                                        null,
                                                        Color.White * fSubmitPanelOpacity,
                                            0f,
                                            Vector2.Zero,
                                                        1f,
                                                        SpriteEffects.None,
                                                        0f);

                        // The gold display is anchored at (277, 319). The plus sign goes at offset
                        // (29, 9), and the digits start 10 pixels further right.
                        Vector2 vGoldPanelPosition = new Vector2(320 - 43, 319);
                        spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore_Plus,
                                                vGoldPanelPosition + new Vector2(29, 9),
                                                null,
                                                Color.White * fSubmitPanelOpacity,
                                                0f,
                                                Vector2.Zero,
                                                1f,
                                                SpriteEffects.None,
                                                0f);
                        // The game-over gold is drawn without padding, so it uses only as many
                        // digits as it has. Each digit is 10 pixels apart.
                        string sScoreToWrite = xLocalPlayer.xGUIStuff.iDisplayGameOverGold.ToString();

                        for (int i = 0; i < sScoreToWrite.Length; i++)
                        {
                            // The same mapping as the score boxes applies, but with the smaller
                            // orange digit textures. The default case uses index 9.
                            switch (sScoreToWrite[i])
                            {
                                case '0':
                                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[0],
                                                        vGoldPanelPosition + new Vector2(39 + 10 * i, 9),
                                                    null,
                                                    Color.White * fSubmitPanelOpacity,
                                                    0f,
                                                    Vector2.Zero,
                                                    1f,
                                                    SpriteEffects.None,
                                                    0f);
                                    break;
                                case '1':
                                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[1],
                                                        vGoldPanelPosition + new Vector2(39 + 10 * i, 9),
                                                    null,
                                                    Color.White * fSubmitPanelOpacity,
                                                    0f,
                                                    Vector2.Zero,
                                                    1f,
                                                    SpriteEffects.None,
                                                    0f);
                                    break;
                                case '2':
                                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[2],
                                                        vGoldPanelPosition + new Vector2(39 + 10 * i, 9),
                                                    null,
                                                    Color.White * fSubmitPanelOpacity,
                                                    0f,
                                                    Vector2.Zero,
                                                    1f,
                                                    SpriteEffects.None,
                                                    0f);
                                    break;
                                case '3':
                                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[3],
                                                        vGoldPanelPosition + new Vector2(39 + 10 * i, 9),
                                                    null,
                                                    Color.White * fSubmitPanelOpacity,
                                                    0f,
                                                    Vector2.Zero,
                                                    1f,
                                                    SpriteEffects.None,
                                                    0f);
                                    break;
                                case '4':
                                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[4],
                                                        vGoldPanelPosition + new Vector2(39 + 10 * i, 9),
                                                    null,
                                                    Color.White * fSubmitPanelOpacity,
                                                    0f,
                                                    Vector2.Zero,
                                                    1f,
                                                    SpriteEffects.None,
                                                    0f);
                                    break;
                                case '5':
                                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[5],
                                                        vGoldPanelPosition + new Vector2(39 + 10 * i, 9),
                                                    null,
                                                    Color.White * fSubmitPanelOpacity,
                                                    0f,
                                                    Vector2.Zero,
                                                    1f,
                                                    SpriteEffects.None,
                                                    0f);
                                    break;
                                case '6':
                                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[6],
                                                        vGoldPanelPosition + new Vector2(39 + 10 * i, 9),
                                                    null,
                                                    Color.White * fSubmitPanelOpacity,
                                                    0f,
                                                    Vector2.Zero,
                                                    1f,
                                                    SpriteEffects.None,
                                                    0f);
                                    break;
                                case '7':
                                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[7],
                                                        vGoldPanelPosition + new Vector2(39 + 10 * i, 9),
                                                    null,
                                                    Color.White * fSubmitPanelOpacity,
                                                    0f,
                                                    Vector2.Zero,
                                                    1f,
                                                    SpriteEffects.None,
                                                    0f);
                                    break;
                                case '8':
                                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[8],
                                                        vGoldPanelPosition + new Vector2(39 + 10 * i, 9),
                                                    null,
                                                    Color.White * fSubmitPanelOpacity,
                                                    0f,
                                                    Vector2.Zero,
                                                    1f,
                                                    SpriteEffects.None,
                                                    0f);
                                    break;
                                default:
                                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ScoreMini_OrangeScore[9],
                                                        vGoldPanelPosition + new Vector2(39 + 10 * i, 9),
                                                    null,
                                                    Color.White * fSubmitPanelOpacity,
                                                    0f,
                                                    Vector2.Zero,
                                                    1f,
                                                    SpriteEffects.None,
                                                    0f);
                                    break;
                            }
                        }
                    }

                    // From count 190, when the reward panel is fully visible, each reward in
                    // lxRewardsOnGameOver is drawn. After the rewards, the player markers are
                    // drawn.
                    if (xStateMaster.xGameOverControl.iGameOverCounter >= 190)
                    {
                        // Rewards are grouped in sizes 1, 2, 4, 8 and so on. iLogicGroupCount is
                        // the index within the current group. All rewards share y 306; only x
                        // changes.
                        int iGroupRenderLogic = 1;
                        int iLogicGroupCount = 0;
                        for (int i = 0; i < xStateMaster.xGameOverControl.lxRewardsOnGameOver.Count; i++)
                        {
                            Vector2 vPosToRender = new Vector2(320, 306);

                            int rewardOffset = 62;

                            if (iGroupRenderLogic > 1)
                            {
                                // For groups larger than one, the group's start is moved left by
                                // 62 - 62 / size, using integer division. A group of 2 starts at
                                // 320 - 31 = 289, and a group of 4 at 320 - 47 = 273.
                                vPosToRender.X -= rewardOffset - (rewardOffset / iGroupRenderLogic);
                                // Within a group, step = 124 / size in integer division, so 62 for
                                // a pair and 31 for four. Rewards 1 and 2 land at x 289 and 351,
                                // and rewards 3 to 6 at 273, 304, 335 and 366.
                                vPosToRender.X += rewardOffset * 2 / iGroupRenderLogic * iLogicGroupCount;
                            }

                            // Each reward is drawn by _State_RenderGameoverAward at the computed
                            // position. The positions follow the list order of
                            // lxRewardsOnGameOver.
                            _State_RenderGameoverAward(xStateMaster.xGameOverControl.lxRewardsOnGameOver[i], vPosToRender);

                            iLogicGroupCount++;

                            // When a group is full, the next group is twice as large and its index
                            // restarts at 0. That is why reward 0 sits alone at x 320.
                            if (iLogicGroupCount >= iGroupRenderLogic)
                            {
                                iGroupRenderLogic *= 2;
                                iLogicGroupCount = 0;
                            }
                        }

                        if (dixPlayers.Count > 1)
                        {
                            // The sorted player list gives each player a fixed column, exactly as
                            // in the Story window.
                            List<PlayerView> lxPlayers = _Players_GetPlayersSortedByNumber();

                            Color toRender = Color.White;

                            for (int i = 0; i < lxPlayers.Count; i++)
                            {
                                Texture2D txToRender;
                                // Server numbers 0 to 2 get the P1 to P3 markers. Any other number
                                // gets P4.
                                if (lxPlayers[i].xEntity.byPlayerNumberOnServer == 0)
                                {
                                    txToRender = InGameMenu.txGameOver_P1Marker;
                                }
                                else if (lxPlayers[i].xEntity.byPlayerNumberOnServer == 1)
                                {
                                    txToRender = InGameMenu.txGameOver_P2Marker;
                                }
                                else if (lxPlayers[i].xEntity.byPlayerNumberOnServer == 2)
                                {
                                    txToRender = InGameMenu.txGameOver_P3Marker;
                                }
                                else
                                {
                                    txToRender = InGameMenu.txGameOver_P4Marker;
                                }

                                // The dictionary lookup still runs before yRender is overwritten.
                                // Every listed player therefore still needs an entry in
                                // dixPlayerSelections, or the indexer throws.
                                int yRender = xStateMaster.xGameOverControl.dixPlayerSelections[lxPlayers[i].iConnectionIdentifier].bySelection * 22;
                                
                                //no shifting for this - one option only
                                yRender = 0;

                                // The light green tint marks players whose connection identifier
                                // is in liPlayersHasPressed.
                                if (xStateMaster.xGameOverControl.liPlayersHasPressed.Contains(lxPlayers[i].iConnectionIdentifier))
                                {
                                    toRender = Color.LightGreen;
                                }
                                else
                                {
                                    toRender = Color.White;
                                }

                                // Markers start at (410, 295) and step 20 pixels right per player.
                                // They stay on one row because yRender is 0.
                                Vector2 vPosToRender = new Vector2(410 + 20 * i, 295 + yRender);

                                spriteBatch.Draw(txToRender,
                                                                vPosToRender,
                                                            null,
                                                            toRender * fSubmitPanelOpacity,
                                                            0f,
                                                            Vector2.Zero,
                                                            1f,
                                                            SpriteEffects.None,
                                                            0f);

                                int timeSinceSelect = xStateMaster.xGameOverControl.dixPlayerSelections[lxPlayers[i].iConnectionIdentifier].iTimeSinceSelect;
                                // The yRender == 0 test is always true in this branch, so only the
                                // 0 to 60 window of iTimeSinceSelect decides whether the heart is
                                // drawn.
                                if (yRender == 0 &&
                                    timeSinceSelect > 0 && timeSinceSelect < 60)
                                {
                                    // The curve matches the Story heart: it rises over the first
                                    // 10 counts, holds, and falls between 50 and 60. At t = 8 it
                                    // is 0.8.
                                    float fOpacity = 1f;
                                    if (timeSinceSelect < 10)
                                    {
                                        fOpacity = timeSinceSelect / 10f;
                                    }
                                    else if (timeSinceSelect > 50)
                                    {
                                        fOpacity = 1f - (timeSinceSelect - 50) / 10f;
                                    }
                                    // Unlike in the Story window, the heart is multiplied by the
                                    // reward panel opacity rather than a window fade. It is
                                    // anchored at (11, 22), above the marker.
                                    spriteBatch.Draw(InGameMenu.txGameOver_ContinueHeart,
                                                                    vPosToRender + new Vector2(11, -2),
                                                                null,
                                                                Color.White * fSubmitPanelOpacity * fOpacity,
                                                                0f,
                                                                new Vector2(11f, 11f * 2f),
                                                                fOpacity,
                                                                SpriteEffects.None,
                                                                0f);
                                }
                            }
                        }
                    }
                }
                #endregion
            }

            // This End closes whichever plain batch is open: the one begun at the top, or the one
            // reopened after the RogueLike gradient pass. SpriteBatch.Begin throws if a batch is
            // already active, so this method must be called with no batch open.
            spriteBatch.End();

        }

    }
}
