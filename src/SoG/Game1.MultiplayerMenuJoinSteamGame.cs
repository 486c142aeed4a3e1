/*
 * Draws the menu screen that lists Steam friends whose games can be joined, reading all of its
 * state from xGlobalData.xMainMenuData and changing none of it. After the panel background, it
 * takes one of two paths. If lxFoundSteamGamesToJoin has entries, it draws a scrollbar sized to a
 * window of four rows, then up to four rows starting at iInviteScreenScrollOffset, each with a
 * name pill, a status pill, an avatar and a dimming overlay unless the row is
 * iInviteScreenSelection. If the list is empty, it draws a centred message and a full-length
 * scrollbar. Every draw is multiplied by the menu's current fade alpha, so the whole screen fades
 * with the menu.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Steamworks;
#endregion

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Call this between the SpriteBatch's Begin and End, since it only issues Draw calls and
        /// outline-text calls on the batch it is given.
        /// </summary>
        public void _Menu_MultiplayerJoinSteamGame_Render(SpriteBatch spriteBatch)
        {
            // Every colour below is scaled by this alpha, so a value of 0 hides the whole screen
            // and 1 shows it fully opaque.
            float fBaseAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;
            // This value is passed as the Draw scale of the background, not as an alpha, so 1
            // keeps the texture at its native size.
            float fImageAlpha = 1f;
            float fUseAlpha = fBaseAlpha;

            // Shifts the whole panel down; everything else is positioned relative to vOrigin.
            float fCurrentPosY = 40;

            // Anchor point for the panel; each later position is an offset from here.
            Vector2 vOrigin = new Vector2(181, 29 + fCurrentPosY);

            spriteBatch.Draw(
                xGlobalData.xMainMenuData.txMP_LobbyInvites_MainBkg,
                vOrigin,
                null,
                Color.White * fUseAlpha,
                0,
                Vector2.Zero,
                fImageAlpha,
                SpriteEffects.None, 0
                );

            // The list is read directly each frame, and its order sets row order and the meaning
            // of the scroll and selection indices.
            List<CSteamID> lxGames = xGlobalData.xMainMenuData.lxFoundSteamGamesToJoin;
            if (lxGames.Count > 0)
            {
                // With four or fewer entries everything fits in the window, so the thumb fills the
                // track: top cap at 14, a 165-pixel middle from 17 to 182, and the bottom cap at
                // 182.
                if (lxGames.Count <= 4)
                {
                    // top
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyScrollTop,
                        vOrigin + new Vector2(259, 14),
                        null,
                        Color.White * fUseAlpha,
                        0,
                        Vector2.Zero,
                        1f,
                        SpriteEffects.None, 0
                        );
                    // mid
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyScrollMid,
                        vOrigin + new Vector2(259, 17),
                        new Rectangle(0, 0, 9, 165),
                        Color.White * fUseAlpha,
                        0,
                        Vector2.Zero,
                        1f,
                        SpriteEffects.None, 0
                        );
                    // bot
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyScrollBot,
                        vOrigin + new Vector2(259, 182),
                        null,
                        Color.White * fUseAlpha,
                        0,
                        Vector2.Zero,
                        1f,
                        SpriteEffects.None, 0
                        );
                }
                else
                {
                    float fMiniBarHeight = 0;
                    float fMiniBarOffset = 0;

                    // Pixel length of the scrollbar track used to scale the thumb.
                    float fMaxBarSize = 171f;

                    // The thumb's length is the visible share of the track, truncated to whole
                    // pixels; for 8 entries this is (int)(0.5 * 171) = 85.
                    fMiniBarHeight = (int)((4 / (float)lxGames.Count) * fMaxBarSize);
                    // Pixels the thumb moves per row of scroll, truncated; for 8 entries this is
                    // (int)(171 / 8) = 21.
                    fMiniBarOffset = (int)(fMaxBarSize / lxGames.Count);

                    // Thumb position is the scroll offset times the per-row step; with offset 2
                    // and 8 entries this gives 42.
                    fMiniBarOffset = (int)(xGlobalData.xMainMenuData.iInviteScreenScrollOffset * fMiniBarOffset);

                    // top
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyScrollTop,
                        vOrigin + new Vector2(259, 14 + fMiniBarOffset),
                        null,
                        Color.White * fUseAlpha,
                        0,
                        Vector2.Zero,
                        1f,
                        SpriteEffects.None, 0
                        );

                    // mid
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyScrollMid,
                        vOrigin + new Vector2(259, 17 + fMiniBarOffset),
                        new Rectangle(0, 0, 9, (int)fMiniBarHeight - 4),
                        Color.White * fUseAlpha,
                        0,
                        Vector2.Zero,
                        1f,
                        SpriteEffects.None, 0
                        );

                    // bot
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyScrollBot,
                        vOrigin + new Vector2(259, 17 + fMiniBarOffset + fMiniBarHeight - 4),
                        null,
                        Color.White * fUseAlpha,
                        0,
                        Vector2.Zero,
                        1f,
                        SpriteEffects.None, 0
                        );
                }

                // First row's top-left corner inside the panel.
                Vector2 vListPosition = new Vector2(13, 6) + vOrigin;
                // Vertical step between rows; four rows span 188 pixels.
                float fYPadding = 47f;
                // Row i shows the entry at scroll offset + i, so this must stay within the list
                // for all visible rows.
                int iStart = xGlobalData.xMainMenuData.iInviteScreenScrollOffset;
                for (int i = 0; i < 4; ++i)
                {
                    // Stops early when the list holds fewer than four entries; the check compares
                    // the row number i, not the list index iUse, against the count.
                    if (i >= lxGames.Count)
                    {
                        break;
                    }
                    // List index of this row, also compared with iInviteScreenSelection to decide
                    // highlighting.
                    int iUse = iStart + i;

                    // The entry background is drawn first, so the name, status and avatar layers
                    // sit on top of it.
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyInvites_EntryBkg,
                        vListPosition,
                        null,
                        Color.White * fUseAlpha
                        );

                    SpriteFont xFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    
                    CSteamID csThisPlayer = lxGames[iUse];
                    // The persona name is fetched from Steam each frame, not cached here.
                    string sPlayerName = SteamFriends.GetFriendPersonaName(csThisPlayer);

                    float fNameWidth = xFont.MeasureString(sPlayerName).X;
                    bool bShortened = false;
                    // Trims three characters per pass until the name measures at most 160 pixels
                    // or drops under five characters, then adds an ellipsis; the final text can
                    // end up a little wider than 160 once "..." is added.
                    while (fNameWidth > 160)
                    {
                        bShortened = true;

                        sPlayerName = sPlayerName.Substring(0, sPlayerName.Length - 3);
                        fNameWidth = xFont.MeasureString(sPlayerName).X;
                        if (sPlayerName.Length < 5)
                            break;
                    }
                    if (bShortened)
                    {
                        sPlayerName += "...";
                    }

                    // Re-measures after the ellipsis is added so the pill matches the text
                    // actually drawn, plus 4 pixels of padding.
                    fNameWidth = xFont.MeasureString(sPlayerName).X;
                    fNameWidth += 4;

                    // Origin of the name pill, drawn from left cap, stretched middle and right
                    // cap.
                    Vector2 vNamePosition = vListPosition + new Vector2(47, 7);
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyInvites_NameBkg_Left,
                        vNamePosition,
                        null,
                        Color.White * fUseAlpha
                        );
                    // The middle piece is drawn as a source rectangle as wide as the measured
                    // text, so the pill grows with the name.
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyInvites_NameBkg_Mid,
                        vNamePosition + new Vector2(3, -1),
                        new Rectangle(0, 0, (int)fNameWidth, 18),
                        Color.White * fUseAlpha
                        );
                    // The right cap is placed just past the stretched middle, at 3 + width.
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyInvites_NameBkg_Right,
                        vNamePosition + new Vector2(3 + fNameWidth, 0),
                        null,
                        Color.White * fUseAlpha
                        );
                    // The name text is drawn in a light blue with a black outline, offset into the
                    // pill.
                    _RenderMaster_RenderTextWithOutline(
                        xFont,
                        sPlayerName,
                        vNamePosition + new Vector2(5, 1),
                        Vector2.Zero,
                        1f,
                        new Color(180, 220, 238) * fUseAlpha,
                        Color.Black * fUseAlpha,
                        false
                        );

                    FriendGameInfo_t pFriendGameInfo;
                    // Returns whether the friend is in any game and fills pFriendGameInfo, which
                    // is read only inside the branch below.
                    bool bIsPlayingSomething = SteamFriends.GetFriendGamePlayed(csThisPlayer, out pFriendGameInfo);

                    // Stays empty when the friend is not in a game; it is only shown if one of the
                    // playing branches below picks it.
                    string sPresence = "";
                    bool bDifferentVersion = false;
                    if (bIsPlayingSomething)
                    {
                        // A localised template with "[playing]" and "[game]" placeholders, filled
                        // in below.
                        string sPlaying = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_PlayingStructure");
                        string sPlayingNum = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_PlayingText");
                        // The friend's "status" rich-presence value is the source for both the
                        // mode text and the version check.
                        string sPlayingPresence = SteamFriends.GetFriendRichPresence( csThisPlayer, "status" );

                        // Picks a label by comparing the friend's app ID with a fixed ID.
                        if (pFriendGameInfo.m_gameID.AppID().m_AppId == 269770u)
                        {
                            sPresence = "Secrets of Elmevo";
                        }
                        else
                        {
                            sPresence = "Another Game";
                        }


                        // The mode checks always assign sPresence, so whichever of these three
                        // texts matches replaces the label chosen above.
                        if (sPlayingPresence.Contains("Story"))
                        {
                            sPresence = "Story Mode";
                        }
                        else if (sPlayingPresence.Contains("Arcade"))
                        {
                            sPresence = "Arcade Mode";
                        }
                        else
                        {
                            sPresence = "...the banjo?";
                        }

                        // A status string that lacks this build's version text counts as a
                        // mismatch; this flag later takes priority over every other status.
                        if (!sPlayingPresence.Contains(sVersionNumberOnly))
                        {
                            sPresence = "a different version";
                            bDifferentVersion = true;
                        }

                        // Fills the template's placeholders in order, e.g. "[playing] [game]"
                        // becomes the playing text followed by the mode or version text.
                        string sFinalPlaying = sPlaying.Replace( "[playing]", sPlayingNum );
                        sFinalPlaying = sFinalPlaying.Replace( "[game]", sPresence );
                        sPresence = sFinalPlaying;
                    }
                    
                    EPersonaState eFriendState = SteamFriends.GetFriendPersonaState(csThisPlayer);

                    // Defaults for an online friend: online icon, online text and green colours,
                    // kept unless a case below overrides them.
                    Texture2D txStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Online;
                    string sPresenceStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_Online");
                    Color cStatusBkg = new Color(161, 242, 69);
                    Color cStatusOutline = new Color(28, 62, 2);

                    // Order of checks sets priority: version mismatch, then in-game, then away,
                    // busy, looking-to-play and snooze persona states.
                    if (bDifferentVersion)
                    {
                        txStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Busy;
                        sPresenceStatus = sPresence;

                        cStatusBkg = new Color(253, 101, 90);
                        cStatusOutline = new Color(51, 5, 2);
                    }
                    else if (bIsPlayingSomething)
                    {
                        txStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Playing;
                        sPresenceStatus = sPresence;

                        cStatusBkg = new Color(128, 213, 251);
                        cStatusOutline = new Color(3, 49, 109);
                    }
                    else if (eFriendState == EPersonaState.k_EPersonaStateAway)
                    {
                        txStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Away;
                        sPresenceStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_Away");

                        cStatusBkg = new Color(254, 225, 110);
                        cStatusOutline = new Color(122, 35, 1);
                    }
                    else if (eFriendState == EPersonaState.k_EPersonaStateBusy)
                    {
                        txStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Busy;
                        sPresenceStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_Busy");

                        cStatusBkg = new Color(253, 101, 90);
                        cStatusOutline = new Color(51, 5, 2);
                    }
                    else if (eFriendState == EPersonaState.k_EPersonaStateLookingToPlay)
                    {
                        // Looking-to-play swaps only the text and keeps the green online colours.
                        txStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Online;
                        sPresenceStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_LookingToPlay");
                    }
                    else if (eFriendState == EPersonaState.k_EPersonaStateSnooze)
                    {
                        txStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Away;
                        sPresenceStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_Snooze");

                        cStatusBkg = new Color(254, 225, 110);
                        cStatusOutline = new Color(122, 35, 1);
                    }

                    // A pending invite to this friend replaces the status text but leaves the icon
                    // and colours picked above.
                    if (xGlobalData.xMainMenuData.diiInviteDelayTimer.ContainsKey(csThisPlayer.m_SteamID)) 
                    {
                        sPresenceStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_Invited");
                    }

                    SpriteFont xStatusFont = FontManager.GetFont(FontManager.FontType.Bold7Spacing1);
                    fNameWidth = xStatusFont.MeasureString(sPresenceStatus).X;
                    bShortened = false;
                    // Same trimming as for the name: three characters per pass, capped at 160
                    // pixels or under five characters, then an ellipsis.
                    while (fNameWidth > 160)
                    {
                        bShortened = true;

                        sPresenceStatus = sPresenceStatus.Substring(0, sPresenceStatus.Length - 3);
                        fNameWidth = xStatusFont.MeasureString(sPresenceStatus).X;
                        if (sPresenceStatus.Length < 5)
                            break;
                    }
                    if (bShortened)
                    {
                        sPresenceStatus += "...";
                    }

                    fNameWidth = xStatusFont.MeasureString(sPresenceStatus).X;
                    // The extra 14 pixels leave room for the status icon drawn inside the pill's
                    // left end.
                    fNameWidth += 14;

                    // The status pill sits under the name pill, offset from the row origin.
                    Vector2 vStatusPosition = new Vector2(48, 28) + vListPosition;
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyInvites_StatusBkg_Left,
                        vStatusPosition,
                        null,
                        Color.White * fUseAlpha
                        );
                    // Middle piece width tracks the measured status text, as with the name pill.
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyInvites_StatusBkg_Mid,
                        vStatusPosition + new Vector2(3, -1),
                        new Rectangle(0, 0, (int)fNameWidth, 14),
                        Color.White * fUseAlpha
                        );
                    // The right cap closes the pill at 3 + width from its left edge.
                    spriteBatch.Draw(
                        xGlobalData.xMainMenuData.txMP_LobbyInvites_StatusBkg_Right,
                        vStatusPosition + new Vector2(3 + fNameWidth, 0),
                        null,
                        Color.White * fUseAlpha
                        );

                    // The status icon is drawn over the left end of the pill; the text starts at
                    // +15 to clear it.
                    spriteBatch.Draw(
                        txStatus,
                        vStatusPosition + new Vector2(3, 2),
                        null,
                        Color.White * fUseAlpha
                        );

                    // Fill and outline colours come from whichever status case was chosen above.
                    _RenderMaster_RenderTextWithOutline(
                        xStatusFont,
                        sPresenceStatus,
                        vStatusPosition + new Vector2(15, 0),
                        Vector2.Zero,
                        1f,
                        cStatusBkg * fUseAlpha,
                        cStatusOutline * fUseAlpha,
                        false
                        );

                    // The avatar may not be loaded yet; when it is null, a black 32x32 square
                    // fills the same spot.
                    Texture2D pTexture = SteamworksMan.xSteamData.GetDisplayPicture(csThisPlayer);
                    if (pTexture != null)
                    {
                        spriteBatch.Draw(
                            pTexture,
                            vListPosition + new Vector2(10, 7),
                            null,
                            Color.White * fUseAlpha
                            );
                    }
                    else
                    {
                        spriteBatch.Draw(
                            RenderMaster.txNoTex,
                            new Rectangle(
                                (int)vListPosition.X + 10,
                                (int)vListPosition.Y + 7,
                                32,
                                32
                                ),
                            Color.Black * fUseAlpha
                            );
                    }

                    // Rows other than the current selection get a 60% black overlay of the entry
                    // background, so the selected row stands out.
                    if (iUse != xGlobalData.xMainMenuData.iInviteScreenSelection)
                    {
                        spriteBatch.Draw(
                            xGlobalData.xMainMenuData.txMP_LobbyInvites_EntryBkg,
                            vListPosition,
                            null,
                            Color.Black * 0.6f * fUseAlpha
                            );
                    }

                    // Advances to the next row slot.
                    vListPosition.Y += fYPadding;
                }
            }
            else
            {
                // no one is playing

                SpriteFont xNoOnesPlaying = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                // A separate font is used only when a translation for the message exists;
                // otherwise the bold default stays.
                if (CAS.TranslationExists("Menus", "MainMenu_SteamInvites_NoFriendsPlayingElmevo"))
                {
                    xNoOnesPlaying = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                }

                string sNone = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_NoFriendsPlayingElmevo");
                // The origin is half the text's size rounded to whole pixels, so the message is
                // centred on the panel point rather than starting there.
                _RenderMaster_RenderTextWithOutline(
                    xNoOnesPlaying,
                    sNone,
                    vOrigin + new Vector2(139, 101),
                    Utility.Vector2_ToInts(xNoOnesPlaying.MeasureString(sNone) / 2f),
                    1f,
                    Color.White * fUseAlpha,
                    Color.Black * fUseAlpha,
                    false
                    );

                // top
                spriteBatch.Draw(
                    xGlobalData.xMainMenuData.txMP_LobbyScrollTop,
                    vOrigin + new Vector2(259, 14),
                    null,
                    Color.White * fUseAlpha,
                    0,
                    Vector2.Zero,
                    1f,
                    SpriteEffects.None, 0
                    );

                // mid
                spriteBatch.Draw(
                    xGlobalData.xMainMenuData.txMP_LobbyScrollMid,
                    vOrigin + new Vector2(259, 17),
                    new Rectangle(0, 0, 9, 165),
                    Color.White * fUseAlpha,
                    0,
                    Vector2.Zero,
                    1f,
                    SpriteEffects.None, 0
                    );

                // bot
                spriteBatch.Draw(
                    xGlobalData.xMainMenuData.txMP_LobbyScrollBot,
                    vOrigin + new Vector2(259, 182),
                    null,
                    Color.White * fUseAlpha,
                    0,
                    Vector2.Zero,
                    1f,
                    SpriteEffects.None, 0
                    );
            }
        }
    }
}
