/*
 * Draws the title and main menus, and also holds two player helpers: one rebuilds a max-HP penalty
 * out of hidden skill levels, and one pops a chat bubble over the local player. _Menu_Render is
 * the per-frame entry. It restarts the sprite batch with anisotropic sampling and calls
 * _Menu_RenderBackground. Then it sends drawing to one renderer chosen by
 * xGlobalData.xMainMenuData.enMenuLevel. Finally it restarts the batch with point sampling. The
 * background routine reads the same menu level and iPreMenuCounter to decide whether the logo and
 * the bottom key-help row appear.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG {
public partial class Game1 : Microsoft.Xna.Framework.Game {
    /// <summary>
    /// Clears both hidden penalty skills, then rebuilds the total in tens and ones. Each removal
    /// lowers _denbySkills by one and calls _Skill_DeLeveled, so every removed level is undone one
    /// at a time. Example: a penalty of 23 gives two levels of _Hidden_MaxHPPenalty10 and three of
    /// _Hidden_MaxHPPenalty1. A penalty of zero or less skips both rebuild loops and simply clears
    /// the penalty.
    /// </summary>
    public void _Player_SetCurrentMaxHPPenalty(PlayerView xView, int iNewPenalty) {
            while (xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Hidden_MaxHPPenalty1) > 0) {
                xView.xViewStats._denbySkills[SpellCodex.SpellTypes._Hidden_MaxHPPenalty1] -= 1;      _Skill_DeLeveled(xView, SpellCodex.SpellTypes._Hidden_MaxHPPenalty1, true);      }
            while (xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Hidden_MaxHPPenalty10) > 0) {
                xView.xViewStats._denbySkills[SpellCodex.SpellTypes._Hidden_MaxHPPenalty10] -= 1;      _Skill_DeLeveled(xView, SpellCodex.SpellTypes._Hidden_MaxHPPenalty10, true);      }
            // Tens are granted first, so the ones loop only ever sees a remainder from 0 to 9.
            while (iNewPenalty >= 10) {
                _Skill_LevelUp(xView, SpellCodex.SpellTypes._Hidden_MaxHPPenalty10, false);
                iNewPenalty -= 10;
            }
            while (iNewPenalty > 0) {
                _Skill_LevelUp(xView, SpellCodex.SpellTypes._Hidden_MaxHPPenalty1, false);
                iNewPenalty--;
            }
        }
        /// <summary>
        /// The bubble starts at Vector2.Zero and follows the local player's transform through
        /// xAttachToThis, so its screen position comes from the player and not from this call.
        /// </summary>
        public void _BagChat_ShowBubble(string sChoice, int iDelayFor = 0, int iDisplayTimeOverride = -1, int iMaxWidth = 120, bool bRenderAsGUI = true) {
            Watchers.ArbitraryChatBubble xChatBubble = new Watchers.ArbitraryChatBubble(Vector2.Zero, sChoice, true, iMaxWidth, iDisplayTimeOverride, false, bRenderAsGUI, ChatbubbleRendercomponent.ChatTileSet.Bag, "DialogueSnippets");
            xChatBubble.xAttachToThis = xLocalPlayer.xEntity.xTransform;
            Program.game._EntityMaster_AddWatcher(xChatBubble);
            // The check comes after registering with the entity master, so a bubble already
            // flagged for destruction by then is left untouched.
            if (!xChatBubble.bToBeDestroyed) {
                xChatBubble.fAlpha = 0.85f;
                xChatBubble.xChatRC.fAlpha = 0.85f;
                // The (9, 6) nudge is added to whatever offset the render component already holds,
                // so it shifts the bubble rather than placing it.
                xChatBubble.xChatRC.v2OffsetRenderPos += new Vector2(9, 6);
                xChatBubble.DelayFor(iDelayFor);
            }
        }
        /// <summary>
        /// The caller's batch must be open on entry, because it is ended at once. A batch is left
        /// open on exit, so the caller's later End still pairs up.
        /// </summary>
        public void _Menu_Render(SpriteBatch spriteBatch) {
            spriteBatch.End();
            // Anisotropic clamp sampling applies only to menu drawing. The restart at the end of
            // the method puts point sampling back.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.AnisotropicClamp, DepthStencilState.Default, null);

            _Menu_RenderBackground(spriteBatch);

            if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.CharacterSelect) {
                _Menu_CharacterSelect_Render(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.TopMenu) {
                _Menu_Render_TopMenu(spriteBatch, xGlobalData.xMainMenuData.fCurrentMenuAlpha);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle) {
                    // This menu level is shared by both game modes, so the renderer is chosen by
                    // xStateMaster.enGameMode. Any other mode draws only the background here.
                    if (xStateMaster.enGameMode == StateMaster.GameModes.Story) {
                        _Menu_Render_StoryModeRender(spriteBatch);
                    } else if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike) {
                        _Menu_Render_ArcadeModeRender(spriteBatch);
                    }
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom) {
                _Menu_Render_ArcadeModeCreateOrRandomRender(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.Highscore) {
                _Menu_Render_HighScoreRender(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.CharacterCreation) {
                _Menu_CharacterCreation_Render(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.EnterName) {
                _Menu_EnterName_Render(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.Multiplayer) {
                _Menu_MultiplayerRoot_Render(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.FindSteamGameToJoin) {
                _Menu_MultiplayerJoinSteamGame_Render(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.BrowseTranslations) {
                _Menu_LanguageBrowser_Render(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.ClientEnterIP) {
                _Menu_MultiplayerClientEnterIP_Render(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.Lobby) {
                _Menu_MultiplayerLobby_Render(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.OptionsTop) {
                _Menu_OptionsTop_Render(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.Options) {
                _Menu_Options_Render(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.SelectDifficulty) {
                _Menu_SelectDifficulty_Render(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.PreMenu) {
                // With all three thresholds at zero, a counter of 0 draws nothing, and any
                // positive counter skips the first two phases. It goes straight to the looping
                // pulse of the prompt.
                int iPushStartFadeInFrameStart = 0;
                int iPushStartFadeInFrameEnd = 0;
                int iPushStartFlashStopAt = 0;
                if (xGlobalData.xMainMenuData.iPreMenuCounter < iPushStartFadeInFrameStart) {
                    float fPushStartFadeFactor = 1.0f - xGlobalData.xMainMenuData.iPreMenuCounter / ((float)iPushStartFadeInFrameStart);
                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), Color.Black * fPushStartFadeFactor);
                } else if (xGlobalData.xMainMenuData.iPreMenuCounter > iPushStartFlashStopAt) {
                    float fPushStartFadeFactor = (xGlobalData.xMainMenuData.iPreMenuCounter - iPushStartFlashStopAt) / (float)(iPushStartFadeInFrameEnd - iPushStartFlashStopAt);
                    if (xGlobalData.xMainMenuData.iPreMenuCounter > iPushStartFadeInFrameEnd) {
                        // The pulse repeats every 120 frames, counted from the fade-in end.
                        int iAnimFramesUnder = (xGlobalData.xMainMenuData.iPreMenuCounter - iPushStartFadeInFrameEnd) % 120;
                        fPushStartFadeFactor = 1.0f;
                        // The first 60 frames fade from 1 down to 0, and the next 60 climb back
                        // toward 1. Example: frame 30 of the cycle gives 1 - 30/60 = 0.5, and
                        // frame 90 gives (90 - 60)/60 = 0.5.
                        const int iHalfAnimTime = 60; if (iAnimFramesUnder <= iHalfAnimTime) fPushStartFadeFactor = 1.0f - (iAnimFramesUnder / ((float)(iHalfAnimTime))) * 1.0f; else fPushStartFadeFactor = 0.0f + ((iAnimFramesUnder - iHalfAnimTime) / ((float)iHalfAnimTime)) * 1.0f;
                    }
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txPressAnyKey, new Vector2(241, 219), null, Color.White * fPushStartFadeFactor);
                }
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.PushStart) {
                // The top menu is hidden for the first 30 frames of this level, then fades in over
                // the next 30. Example: a counter of 45 gives (45 - 30)/30 = 0.5 alpha.
                if (xGlobalData.xMainMenuData.iPreMenuCounter >= 30) {
                    float fFadeInToMenu = ((xGlobalData.xMainMenuData.iPreMenuCounter - 30) / 30.0f);
                    _Menu_Render_TopMenu(spriteBatch, fFadeInToMenu);
                }
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.PatchNotes) {
                _Menu_Render_PatchNotesRender(spriteBatch);
            } else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.UpdateSettings) {
                _Menu_Render_BuildVersionInfoRender(spriteBatch);
            }

            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
        }
        /// <summary>
        /// Draws in layers: a flat sky fill over the 640x360 screen, then clouds 0 to 5, then the
        /// logo when the level allows it. Cloud 6 comes after the logo, so it passes in front of
        /// it. Last comes the centered key-help row.
        /// </summary>
        public void _Menu_RenderBackground(SpriteBatch spriteBatch) {
            Color cBG = new Color(140, 229, 232);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), cBG);
            for (int i = 0; i < 6; i++) {
                spriteBatch.Draw(xGlobalData.xMainMenuData.axClouds[i].txCloud, xGlobalData.xMainMenuData.axClouds[i].v2Position, null, Color.White);
            }
            const int iPreMenuFadeToBlackStart = 90;
            const int iPreMenuFadeToBlackEnd = 180;
            // The && binds tighter than ||, so the client-join limit applies only to the
            // Multiplayer level. The other listed levels always show the logo.
            if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.TopMenu || xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.PushStart || xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.OptionsTop || xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.SelectMultiOrSingle || xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.SelectCreateOrRandom || xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.Multiplayer && xGlobalData.xMainMenuData.enClientJoinLevel <= Const.ClientJoin.CollectingConnectionMethodSelection) {
                spriteBatch.Draw(xGlobalData.xMainMenuData.txSecretsOfElmevoLogo, new Vector2(122, 101), null, Color.White * xGlobalData.xMainMenuData.fCurrentMenuAlpha);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txBetaText, new Vector2(482, 165), null, Color.White * xGlobalData.xMainMenuData.fCurrentMenuAlpha, 0.0f, Utility.PointToVector2(xGlobalData.xMainMenuData.txDemoText), 1.0f, SpriteEffects.None, 0.0f);
            }
            else if (xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.PreMenu) {
                float fCurrentMenuAlpha = (xGlobalData.xMainMenuData.iPreMenuCounter - iPreMenuFadeToBlackStart) / (float)(iPreMenuFadeToBlackEnd - iPreMenuFadeToBlackStart);
                fCurrentMenuAlpha = 1f;
                // PreMenu draws the logo and beta text at full opacity, independent of the
                // fCurrentMenuAlpha kept in the menu data.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txSecretsOfElmevoLogo, new Vector2(122, 101), null, Color.White * fCurrentMenuAlpha);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txBetaText, new Vector2(482, 165), null, Color.White * fCurrentMenuAlpha, 0.0f, Utility.PointToVector2(xGlobalData.xMainMenuData.txDemoText), 1.0f, SpriteEffects.None, 0.0f);
            }
            spriteBatch.Draw(xGlobalData.xMainMenuData.axClouds[6].txCloud, xGlobalData.xMainMenuData.axClouds[6].v2Position, null, Color.White);

            // This test depends on where SelectDifficulty sits in the MenuLevel enum order. Every
            // level at or after it, except Lobby, gets the help row.
            if (xGlobalData.xMainMenuData.enMenuLevel >= GlobalData.MainMenu.MenuLevel.SelectDifficulty && xGlobalData.xMainMenuData.enMenuLevel != GlobalData.MainMenu.MenuLevel.Lobby) {
                float fCurrentMenuAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;
                float fWidth = 0;
                float fScale = 1.0f;
                SpriteFont xMenuKeyRowTextFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                // Widths are measured with the same gamepad flag that picks the glyph, so the
                // measured width matches what is drawn.
                bool bShowXboxStuff = xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360;
                // First pass: add up every entry's width, so the row can be centered before
                // anything is drawn. Translated entries use the SmallTitle font, both here and
                // when drawing.
                for (int i = 0; i < xInGameMenu.axEntriesBot.Length; i++) {
                    xMenuKeyRowTextFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    if (xInGameMenu.axEntriesBot[i].bIsTranslated) {
                        xMenuKeyRowTextFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                    }
                    fWidth += xInGameMenu.axEntriesBot[i].MeasureWidth(bShowXboxStuff, xMenuKeyRowTextFont);
                }
                float fWidthOffset = 0;
                // Second pass: each entry is drawn at 331 - total/2 plus the running offset, which
                // centers the row on x 331. Example: a total of 200 starts the row at x 231.
                for (int i = 0; i < xInGameMenu.axEntriesBot.Length; i++) {
                    Vector2 v2DrawAt = Utility.Vector2_ToInts(new Vector2(331, 335) - new Vector2(fWidth / 2, 0) + new Vector2(fWidthOffset, 0));
                    if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard) {
                        // A keyboard key cap is built from three pieces. The left end sits at 0,
                        // and the middle starts at 4 and is stretched to the key text width plus
                        // 2. The right end sits at 6 plus that width. Example: key text 10 wide
                        // puts the right end at 16 and the action label at 23.
                        float fWidthOfKiey = (int)FontManager.Reg7.MeasureString(xInGameMenu.axEntriesBot[i].sKeyString).X;

                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyLeft, v2DrawAt + new Vector2(0, 1), null, Color.White * fCurrentMenuAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyMid, v2DrawAt + new Vector2(4, 1), new Rectangle(0, 0, (int)fWidthOfKiey + 2, 14), Color.White * fCurrentMenuAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyRight, v2DrawAt + new Vector2(6 + fWidthOfKiey, 1), null, Color.White * fCurrentMenuAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
                        spriteBatch.DrawString(FontManager.Reg7, xInGameMenu.axEntriesBot[i].sKeyString, v2DrawAt + new Vector2(5, 0), Color.Black * fCurrentMenuAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);

                        // The font is chosen again here with the same rule as the measuring pass.
                        // If the two differed, the running offsets would drift away from the width
                        // used for centering.
                        xMenuKeyRowTextFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                        if (xInGameMenu.axEntriesBot[i].bIsTranslated) {
                            xMenuKeyRowTextFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                        }
                        _RenderMaster_RenderTextWithOutline(xMenuKeyRowTextFont, xInGameMenu.axEntriesBot[i].sAction, Utility.Vector2_ToInts(v2DrawAt + new Vector2(13 + fWidthOfKiey, 0)), Vector2.Zero, 1.0f, Color.LightBlue * fCurrentMenuAlpha, Color.Black * fCurrentMenuAlpha * 0.65f);
                        // The offset advances by MeasureWidth, not by the drawn pixels, so the
                        // spacing stays in step with the centering total.
                        fWidthOffset += xInGameMenu.axEntriesBot[i].MeasureWidth(bShowXboxStuff, xMenuKeyRowTextFont);
                    } else if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360) {
                        // Maps the bound button to one of ten glyphs: A, B, X, Y, Start, Back,
                        // both shoulders and both triggers.
                        Texture2D txButtonGraphic = null;

                        if (xInGameMenu.axEntriesBot[i].xButton.Button == Buttons.A) txButtonGraphic = InGameMenu.txWindow_HelpBarBot_Xbox_A;
                        else if (xInGameMenu.axEntriesBot[i].xButton.Button == Buttons.B) txButtonGraphic = InGameMenu.txWindow_HelpBarBot_Xbox_B;
                        else if (xInGameMenu.axEntriesBot[i].xButton.Button == Buttons.X) txButtonGraphic = InGameMenu.txWindow_HelpBarBot_Xbox_X;
                        else if (xInGameMenu.axEntriesBot[i].xButton.Button == Buttons.Y) txButtonGraphic = InGameMenu.txWindow_HelpBarBot_Xbox_Y;
                        else if (xInGameMenu.axEntriesBot[i].xButton.Button == Buttons.Start) txButtonGraphic = InGameMenu.txWindow_HelpBarBot_Xbox_Start;
                        else if (xInGameMenu.axEntriesBot[i].xButton.Button == Buttons.Back) txButtonGraphic = InGameMenu.txWindow_HelpBarBot_Xbox_Back;
                        else if (xInGameMenu.axEntriesBot[i].xButton.Button == Buttons.RightShoulder) txButtonGraphic = InGameMenu.txWindow_HelpBarBot_Xbox_RB;
                        else if (xInGameMenu.axEntriesBot[i].xButton.Button == Buttons.LeftShoulder) txButtonGraphic = InGameMenu.txWindow_HelpBarBot_Xbox_LB;
                        else if (xInGameMenu.axEntriesBot[i].xButton.Button == Buttons.RightTrigger) txButtonGraphic = InGameMenu.txWindow_HelpBarBot_Xbox_RT;
                        else if (xInGameMenu.axEntriesBot[i].xButton.Button == Buttons.LeftTrigger) txButtonGraphic = InGameMenu.txWindow_HelpBarBot_Xbox_LT;

                        float fWidthOfXboxGraphic = txButtonGraphic.Width;

                        spriteBatch.Draw(txButtonGraphic, v2DrawAt + new Vector2(0, 1), null, Color.White * fCurrentMenuAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0);

                        xMenuKeyRowTextFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                        if (xInGameMenu.axEntriesBot[i].bIsTranslated) {
                            xMenuKeyRowTextFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                        }
                        // The action label starts 7 pixels past the glyph's own width. It is white
                        // with a 70% outline, while keyboard labels are light blue with a 65%
                        // outline.
                        _RenderMaster_RenderTextWithOutline(xMenuKeyRowTextFont, xInGameMenu.axEntriesBot[i].sAction, v2DrawAt + new Vector2(7 + fWidthOfXboxGraphic, 0), Vector2.Zero, 1.0f, Color.White * fCurrentMenuAlpha, Color.Black * fCurrentMenuAlpha * 0.7f);
                        // In control modes other than keyboard or Gamepad360, entries are still
                        // measured in the first pass, but nothing is drawn for them.
                        fWidthOffset += xInGameMenu.axEntriesBot[i].MeasureWidth(bShowXboxStuff, xMenuKeyRowTextFont);
                    }
                }
            }
        }
    }
}
