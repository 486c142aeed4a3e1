/*
 * Draws the multiplayer lobby screen for one frame, in layers from back to front. It draws two
 * side panels and the chat box. The right panel gets one card per player with name, level and
 * ping. The chat history is clipped to the chat box by a stencil, with a scroll bar sized from the
 * total chat length. The left panel holds the room settings and the invite, start and back
 * buttons. The invite overlay comes last so it sits on top. Highlighting throughout comes from the
 * index in iMultiplayerLobbySelection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Lidgren.Network;
using System.Xml.Linq;
using SoG.Modding;
using System.Runtime;
using Steamworks;


namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Everything except the invite overlay is multiplied by the menu alpha so it fades with
        /// the main menu. The method returns early while a friend search is running, after drawing
        /// the searching message.
        /// </summary>
        public void _Menu_MultiplayerLobby_Render(SpriteBatch spriteBatch)
        {
            float menuColor = xGlobalData.xMainMenuData.fCurrentMenuAlpha;

            // Left (settings) and right (players) panels, each 162 by 294 pixels, mirrored around
            // the chat box that starts at x 193.
            _Menu_RenderContentBox(spriteBatch, menuColor, new Rectangle(14, 12, 162, 294));
            _Menu_RenderContentBox(spriteBatch, menuColor, new Rectangle(464, 12, 162, 294));
            spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyChatBox, new Vector2(193, 45), null, Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            // The notice strip under the chat box is only drawn for Lidgren sessions.
            if (enNetworkType == NetworkType.Lidgren)
            {
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_Notice, new Vector2(193, 284), null, Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            string sStatusString = "";

            // The IP status line only appears for a Lidgren host. F5 toggles bShowIpAsHost, and
            // the line's text depends on that option and on whether the server helper has an
            // address yet.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && enNetworkType == NetworkType.Lidgren)
            {
                if (!xOptions.bShowIpAsHost)
                {
                    sStatusString = "Press F5 to show IP";
                }
                else
                {
                    // Until the server helper has filled in sIpRetrieved, a placeholder is shown
                    // instead of the address.
                    if (xNetworkInfo.xServerHelper.sIpRetrieved == "")
                    {
                        sStatusString = "Retrieving Ip...";
                    }
                    else
                    {
                        sStatusString = "External IP: " + xNetworkInfo.xServerHelper.sIpRetrieved;

                        string sMessage = "Streamers: press F5 to hide your IP";
                        // The hint is centred on x 320 by passing half its measured size as the
                        // origin, rounded to whole pixels.
                        _RenderMaster_RenderTextWithOutline(FontManager.Reg7, sMessage, new Vector2(320, 15), Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sMessage) / 2), 1f, Color.White, Color.Black * 0.6f);
                    }
                }
                // Drawn for all three states, so the status text always sits centred just below
                // the hint row.
                _RenderMaster_RenderTextWithOutline(FontManager.Bold10, sStatusString, new Vector2(320, 30), Utility.Vector2_ToInts(FontManager.Bold10.MeasureString(sStatusString) / 2), 1f, Color.White, Color.Black);
            }



            // Gray at 80% is the shared "not focused" tint. Later code compares against
            // cDimChatDesc to tell whether a row is highlighted.
            Color cDimChatDesc = Color.Gray * 0.8f;
            Color cDimPullDowns = cDimChatDesc;

            SpriteFont sfChatInput = FontManager.Reg7;

            // Each player's card is placed by byPlayerNumberOnServer, 66 pixels per slot. Slot 0
            // puts the portrait at y 34 and slot 1 at y 100, so the order of dixPlayers does not
            // affect layout.
            foreach (PlayerView pvToDraw in dixPlayers.Values)
            {
                spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_PortraitBkg, new Vector2(482, 34 + 66 * pvToDraw.xEntity.byPlayerNumberOnServer), null, Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                // The entity's final render frame is drawn with origin (75,75), so its centre
                // lands at (504, 76 + 66n), over the portrait background.
                spriteBatch.Draw(pvToDraw.xEntity.xRenderComponent.rt2dCurrentFrameFinal, new Vector2(504, 76 + 66 * pvToDraw.xEntity.byPlayerNumberOnServer), null, Color.White * menuColor, 0, new Vector2(75, 75), 1, SpriteEffects.None, 0);

                Color cNameColor = new Color(40, 72, 120);

                string sPlayerName = pvToDraw.sNetworkNickname;
                string sPlayerLv = "Lv. " + pvToDraw.xViewStats.iLevel;

                SpriteFont sfToUse = fontBase;
                // Text widths are measured once here and reused for both the plate sizes and the
                // text placement.
                int iNamePixelWidth = (int)sfToUse.MeasureString(sPlayerName).X;
                int iLvPixelWidth = (int)sfToUse.MeasureString(sPlayerLv).X;

                int iNameOffsetX = 1;
                int iNameOffsetY = 1;

                Vector2 vNameBkgPos = new Vector2(527, 40 + 66 * pvToDraw.xEntity.byPlayerNumberOnServer);
                // The name plate sits 15 pixels below the level plate, although the level plate
                // uses vNameBkgPos.
                Vector2 vPlayerNamePos = new Vector2(527, 55 + 66 * pvToDraw.xEntity.byPlayerNumberOnServer);

                // Each plate is three pieces: a left cap, a middle strip cropped to text width
                // plus 12, and a right cap placed right after the strip. A 40-pixel name gives a
                // 52-pixel strip at +5 and the right cap at +57.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txCharname_Left, vPlayerNamePos + new Vector2(0, 0), null, Color.White * menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txCharname_Mid, vPlayerNamePos + new Vector2(5, 0), new Rectangle(0, 0, iNamePixelWidth + 12, 11), Color.White * menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txCharname_Right, vPlayerNamePos + new Vector2(5 + iNamePixelWidth + 12, 0), null, Color.White * menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                spriteBatch.Draw(xGlobalData.xMainMenuData.txCharname_Left, vNameBkgPos + new Vector2(0, 0), null, Color.White * menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txCharname_Mid, vNameBkgPos + new Vector2(5, 0), new Rectangle(0, 0, iLvPixelWidth + 12, 11), Color.White * menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txCharname_Right, vNameBkgPos + new Vector2(5 + iLvPixelWidth + 12, 0), null, Color.White * menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                // Each label is drawn twice: full colour, then a 35% copy offset by (1,1) as a
                // soft drop shadow.
                spriteBatch.DrawString(fontBase, sPlayerName, vPlayerNamePos + new Vector2(10, -1), cNameColor * menuColor);
                spriteBatch.DrawString(fontBase, sPlayerName, vPlayerNamePos + new Vector2(10 + iNameOffsetX, -1 + iNameOffsetY), cNameColor * menuColor * 0.35f);
                spriteBatch.DrawString(fontBase, sPlayerLv, vNameBkgPos + new Vector2(10, -1), cNameColor * menuColor);
                spriteBatch.DrawString(fontBase, sPlayerLv, vNameBkgPos + new Vector2(10 + iNameOffsetX, -1 + iNameOffsetY), cNameColor * menuColor * 0.35f);


                // The local main character keeps "Ping:Host". Every other player shows a
                // round-trip figure.
                string sPing = "Ping:Host";

                if (pvToDraw != xGameSessionData.xMainCharacter)
                {
                    // Only the server has a direct connection per player. On Lidgren,
                    // AverageRoundtripTime is in seconds and is scaled to milliseconds, so 0.0456
                    // becomes "Ping:45". Otherwise the value the player reported is shown.
                    if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        if (CAS.NetworkType == NetworkType.Lidgren)
                        {
                            sPing = "Ping:" + ((int)(pvToDraw.netConnection.AverageRoundtripTime * 1000));
                        }
                        else
                        {
                            sPing = "Ping:" + ((int)pvToDraw.iReportedPing);
                        }
                    }
                    else
                    {
                        sPing = "Ping:" + pvToDraw.iReportedPing;
                    }
                }

                // The ping plate width comes from the fixed sample "Ping: 100" rather than the
                // actual text, so every ping plate is the same width whatever the number.
                int iNamePingPixelWidth = (int)sfToUse.MeasureString("Ping: 100").X;

                Vector2 vPingBkgPos = new Vector2(527, 70 + 66 * pvToDraw.xEntity.byPlayerNumberOnServer);

                spriteBatch.Draw(xGlobalData.xMainMenuData.txCharname_Left, vPingBkgPos + new Vector2(0, 0), null, Color.White * menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txCharname_Mid, vPingBkgPos + new Vector2(5, 0), new Rectangle(0, 0, iNamePingPixelWidth + 12, 11), Color.White * menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txCharname_Right, vPingBkgPos + new Vector2(5 + iNamePingPixelWidth + 12, 0), null, Color.White * menuColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                spriteBatch.DrawString(fontBase, sPing, vPingBkgPos + new Vector2(10, -1), cNameColor * menuColor);
                spriteBatch.DrawString(fontBase, sPing, vPingBkgPos + new Vector2(10 + iNameOffsetX, -1 + iNameOffsetY), cNameColor * menuColor * 0.35f);
            }

            // Three divider lines at y 94, 160 and 226, 66 pixels apart like the card slots,
            // separate the four player rows.
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(473, 94, 144, 1), new Color(43, 117, 150) * menuColor);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(473, 160, 144, 1), new Color(43, 117, 150) * menuColor);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(473, 226, 144, 1), new Color(43, 117, 150) * menuColor);

            //draw player chat
            string sPlayerChat = xTextInputMaster.lxActiveInputs["LobbyChat"].sInput;

            // Chat input text starts two pixels inside the input box drawn at (193,261).
            Vector2 vTextToDrawAt = new Vector2(195f, 263);


            //draw player chat in the chatbox
            Vector2 vCursorPos = vTextToDrawAt;
            // Selection 4 is the chat input. Only then is the box drawn at full brightness and the
            // blinking marker rendered. The typed text is drawn in both cases.
            if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 4)
            {
                vCursorPos = vTextToDrawAt;
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyChatInput, new Vector2(193, 261), null, Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(sfChatInput, sPlayerChat, vTextToDrawAt, Color.Black * menuColor);
                // RenderMarker draws the text cursor for the LobbyChat input from the same origin
                // and font as the text, so it lines up with the typed characters.
                xTextInputMaster.lxActiveInputs["LobbyChat"].RenderMarker(spriteBatch, vCursorPos, sfChatInput, Color.Black * menuColor, 30u);
            }
            else
            {
                // Unfocused, only the box is dimmed. The typed text stays black.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyChatInput, new Vector2(193, 261), null, cDimChatDesc * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(sfChatInput, sPlayerChat, vTextToDrawAt, Color.Black * menuColor);
            }

            // Clip region is the chat box's inner area (x 194, y 46, 252 by 208). Message lines
            // and the chat scroll bar drawn until _RenderMaster_EndStencil are clipped to it.
            _RenderMaster_BeginStencil(new Rectangle(193 + 1, 45 + 1, 252, 208));




            // The running y offset starts at minus the scroll amount and grows by each line's
            // height, so scrolling shifts every message up together.
            int iCurrentScroll = -xGlobalData.xMainMenuData.xLobbyChat.iCurrentScroll;

            for (int i = 0; i < xGlobalData.xMainMenuData.xLobbyChat.lsMessages.Count; i++)
            {
                string sToRender = xGlobalData.xMainMenuData.xLobbyChat.lsMessages[i];
                // Each message is cut to 230 pixels wide before measuring, so its height matches
                // what is actually drawn.
                sToRender = Utility.String_CutToSize(sToRender, 230, sfChatInput, false);
                int iHeight = (int)sfChatInput.MeasureString(sToRender).Y;

                // A message is skipped (but still advances the offset) when its bottom lies well
                // above the box. With scroll 30 and 10-pixel lines, the first two give 32 and 42,
                // below 46, and are skipped. The third gives 52 and is drawn at y 36, partly
                // clipped by the stencil.
                int iOffset = 52 + iCurrentScroll + iHeight;
                if (iOffset < 46)
                {
                    iCurrentScroll += iHeight;
                    continue;
                }


                spriteBatch.DrawString(sfChatInput, sToRender, new Vector2(200, 46 + iCurrentScroll), Color.Black * menuColor, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);

                iCurrentScroll += iHeight;
            }


            // When all chat fits in the 208-pixel box, the scroll thumb fills the whole track at
            // fixed positions.
            if (xGlobalData.xMainMenuData.xLobbyChat.iTotalLength <= 208)
            {
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollBkg, new Vector2(436f, 47f), null, Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollTop, new Vector2(436f, 55f), null, Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollMid, new Vector2(436f, 58f), new Rectangle(0, 0, 9, 184), Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollBot, new Vector2(436f, 242f), null, Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollBkg, new Vector2(436f, 47f), null, Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0f);

                // The thumb height is the visible fraction of 190 track pixels. The offset maps
                // the scroll range onto the free track. Total 416 gives height 95. Scroll 104
                // gives offset 104/208 × 95 = 47.
                int iModdedScrollBarHeight = (int)((float)208 / xGlobalData.xMainMenuData.xLobbyChat.iTotalLength * 190);
                int iModdedBarOffset = (int)((float)xGlobalData.xMainMenuData.xLobbyChat.iCurrentScroll / (xGlobalData.xMainMenuData.xLobbyChat.iTotalLength - 208) * (190 - iModdedScrollBarHeight));

                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollTop, new Vector2(436, 55 + iModdedBarOffset), null, Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0f);
                // The middle strip is the thumb height minus both 3-pixel caps ((9/3)*2 = 6). The
                // bottom cap is placed 3 pixels above the thumb's end.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollMid, new Vector2(436, 55 + 3 + iModdedBarOffset), new Rectangle(0, 0, 9, iModdedScrollBarHeight - ((9 / 3) * 2)), Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0f);
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollBot, new Vector2(436f, 55 + iModdedBarOffset + iModdedScrollBarHeight - (9 / 3)), null, Color.White * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0f);

            }

            // Closes the stencil opened for the chat box. Nothing drawn after this is clipped.
            _RenderMaster_EndStencil();


            // Divider in the left panel between the upper settings and the lower buttons.
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(24, 45 + 143, 142, 1), new Color(43, 117, 150) * menuColor);






            // fButtonYOffset and fElementsYOffset shift the rows and their notices together.
            // Changing one moves the arrows, labels and description boxes as a group.
            float fButtonYOffset = 3;

            float fElementsYOffset = 5;

            Texture2D txRoomSettingsTitle = RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_ItemShare;

            spriteBatch.Draw(txRoomSettingsTitle, new Vector2(95, 77 - 40 + fElementsYOffset), null, Color.White * menuColor, 0.0f, Utility.PointToVector2(txRoomSettingsTitle), 1.0f, SpriteEffects.None, 0);

            // Selection 0 is the item-share row. cDimPullDowns is reused and reassigned for each
            // row and button below, so each must set it before use.
            if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 0) cDimPullDowns = Color.White;
            else cDimPullDowns = Color.Gray * 0.8f;
            // Double left and double right arrows frame the option label on each side.
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(33, 50 + fElementsYOffset + fButtonYOffset), null, cDimPullDowns * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(42, 50 + fElementsYOffset + fButtonYOffset), null, cDimPullDowns * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(138, 50 + fElementsYOffset + fButtonYOffset), null, cDimPullDowns * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(147, 50 + fElementsYOffset + fButtonYOffset), null, cDimPullDowns * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            Color cButtonShadow = new Color(16, 86, 117) * menuColor;
            Color cButtonFill = new Color(21, 62, 81) * menuColor;

            // iItemShareSelection picks which mode label and description to show. Any value other
            // than 0 or 1 draws no label.
            if (xGlobalData.xMainMenuData.iItemShareSelection == 0)
            {
                if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 0)
                {
                    // While the row is focused, its description is cut to 136 pixels, centred in
                    // 140, and boxed with 8 pixels of padding. The box's top is 63 minus half its
                    // height, so it stays centred on y 63 at any text height.
                    string sMessage = Utility.String_CutToSize(CAS.GetLibraryText("Menus", "MainMenu_EachTake"), 136, FontManager.Reg7);
                    TextBatch tTextEntry = new TextBatch(FontManager.Reg7, sMessage, Color.White);
                    tTextEntry.MakeTextCentered(140);
                    int iHeight = tTextEntry.iTextHeight + 8;

                    _Menu_RenderNotice(spriteBatch, menuColor, new Rectangle(168, 28 - iHeight / 2 + 27 + (int)fElementsYOffset + (int)fButtonYOffset, 140, iHeight), new Color(16, 86, 117), new Color(89, 170, 206) * 1f, true);
                    tTextEntry.Render(spriteBatch, new Vector2(240, 56 + fElementsYOffset + fButtonYOffset), menuColor, TextBatch.TextAlignment.Center, 1f);
                }

                // Focused rows (White) get the blue shadow outline. Unfocused rows, whose tint
                // equals cDimChatDesc, get the darker fill colour.
                _RenderMaster_RenderTextWithOutline(FontManager.Bold10, CAS.GetLibraryText("Menus", "MainMenu_EachTakeTitle"), new Vector2(95, 55 + fElementsYOffset + fButtonYOffset), Utility.Vector2_ToInts(FontManager.Bold10.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_EachTakeTitle")) / 2.0f), 1.0f, cDimPullDowns, cDimPullDowns != cDimChatDesc ? cButtonShadow : cButtonFill);
            }
            else if (xGlobalData.xMainMenuData.iItemShareSelection == 1)
            {
                if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 0)
                {
                    string sMessage = Utility.String_CutToSize(CAS.GetLibraryText("Menus", "MainMenu_RoundRobin"), 136, FontManager.Reg7);
                    TextBatch tTextEntry = new TextBatch(FontManager.Reg7, sMessage, Color.White);
                    tTextEntry.MakeTextCentered(140);
                    int iHeight = tTextEntry.iTextHeight + 8;

                    _Menu_RenderNotice(spriteBatch, menuColor, new Rectangle(168, 28 - iHeight / 2 + 27 + (int)fElementsYOffset + (int)fButtonYOffset, 140, iHeight), new Color(16, 86, 117), new Color(89, 170, 206) * 1f, true);
                    tTextEntry.Render(spriteBatch, new Vector2(240, 56 + fElementsYOffset + fButtonYOffset), menuColor, TextBatch.TextAlignment.Center, 1f);
                }

                _RenderMaster_RenderTextWithOutline(FontManager.Bold10, CAS.GetLibraryText("Menus", "MainMenu_RoundRobinTitle"), new Vector2(95, 55 + fElementsYOffset + fButtonYOffset), Utility.Vector2_ToInts(FontManager.Bold10.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_RoundRobinTitle")) / 2.0f), 1.0f, cDimPullDowns, cDimPullDowns != cDimChatDesc ? cButtonShadow : cButtonFill);
            }

            // Second row, selection 1, offset by its own fSecondSetOffset.
            float fSecondSetOffset = 7;

            Texture2D txMentorshipTitle = RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_Mentorship;
            spriteBatch.Draw(txMentorshipTitle, new Vector2(95, 93 + fSecondSetOffset), null, Color.White * menuColor, 0.0f, Utility.PointToVector2(txMentorshipTitle), 1.0f, SpriteEffects.None, 0);
            if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 1) cDimPullDowns = Color.White;
            else cDimPullDowns = Color.Gray * 0.8f;
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(49, 106 + fSecondSetOffset + fButtonYOffset), null, cDimPullDowns * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(58, 106 + fSecondSetOffset + fButtonYOffset), null, cDimPullDowns * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(121, 106 + fSecondSetOffset + fButtonYOffset), null, cDimPullDowns * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(130, 106 + fSecondSetOffset + fButtonYOffset), null, cDimPullDowns * menuColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            SpriteFont sfMentorshipToUse = FontManager.Bold10;
            // When a translation for the Yes label exists, the yes/no labels switch to the font
            // for the "SmallTitle" category. The drop-in row below reuses the same font.
            if (CAS.TranslationExists("Menus", "MainMenu_Options_Yes"))
            {
                sfMentorshipToUse = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold10);
            }

            if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 1)
            {
                string sMessage = Utility.String_CutToSize(CAS.GetLibraryText("Menus", "MainMenu_Mentorship"), 136, FontManager.Reg7);
                TextBatch tTextEntry = new TextBatch(FontManager.Reg7, sMessage, Color.White);
                tTextEntry.MakeTextCentered(140);
                int iHeight = tTextEntry.iTextHeight + 8;

                // Same centred notice as above, anchored on y 82 + 27 + offsets, so it sits beside
                // the mentorship row.
                _Menu_RenderNotice(spriteBatch, menuColor, new Rectangle(168, 82 - iHeight / 2 + 27 + (int)fSecondSetOffset + (int)fButtonYOffset, 140, iHeight), new Color(16, 86, 117), new Color(89, 170, 206) * 1f, true);
                tTextEntry.Render(spriteBatch, new Vector2(240, 108 + fSecondSetOffset + fButtonYOffset), menuColor, TextBatch.TextAlignment.Center, 1f);
            }

            // iMentorshipSelection 0 shows No and 1 shows Yes. Other values leave the label blank.
            if (xGlobalData.xMainMenuData.iMentorshipSelection == 0)
            {
                _RenderMaster_RenderTextWithOutline(sfMentorshipToUse, CAS.GetLibraryText("Menus", "MainMenu_Options_No"), new Vector2(95, 111 + fSecondSetOffset + fButtonYOffset), Utility.Vector2_ToInts(sfMentorshipToUse.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_No")) / 2.0f), 1.0f, cDimPullDowns, cDimPullDowns != cDimChatDesc ? cButtonShadow : cButtonFill);
            }
            else if (xGlobalData.xMainMenuData.iMentorshipSelection == 1)
            {
                _RenderMaster_RenderTextWithOutline(sfMentorshipToUse, CAS.GetLibraryText("Menus", "MainMenu_Options_Yes"), new Vector2(95, 111 + fSecondSetOffset + fButtonYOffset), Utility.Vector2_ToInts(sfMentorshipToUse.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_Yes")) / 2.0f), 1.0f, cDimPullDowns, cDimPullDowns != cDimChatDesc ? cButtonShadow : cButtonFill);
            }


            // Third row (selection 5) uses fThirdSetOffset for its own vertical spacing.
            float fThirdSetOffset = 5;

            Texture2D txDropMessage = RenderMaster.xLocalizedTextures.txMainMenu_Multiplayer_DropIn;

            Vector2 vThirdTextToDraw = new Vector2(95, 147 + fThirdSetOffset);

            // Despite its name, this factor is 1 only for Steam sessions. On other networks the
            // drop-in row and the invite button are still drawn, but at zero alpha.
            float fMentorshipVisible = enNetworkType == NetworkType.Steam ? 1f : 0f;

            spriteBatch.Draw(txDropMessage, vThirdTextToDraw, null, Color.White * menuColor * fMentorshipVisible, 0.0f, Utility.PointToVector2(txDropMessage), 1.0f, SpriteEffects.None, 0);
            if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 5) cDimPullDowns = Color.White;
            else cDimPullDowns = Color.Gray * 0.8f;
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(49, 159 + fThirdSetOffset + fButtonYOffset), null, cDimPullDowns * menuColor * fMentorshipVisible, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowLeft, new Vector2(58, 159 + fThirdSetOffset + fButtonYOffset), null, cDimPullDowns * menuColor * fMentorshipVisible, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(121, 159 + fThirdSetOffset + fButtonYOffset), null, cDimPullDowns * menuColor * fMentorshipVisible, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txArrowRight, new Vector2(130, 159 + fThirdSetOffset + fButtonYOffset), null, cDimPullDowns * menuColor * fMentorshipVisible, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 5)
            {
                string sMessage = Utility.String_CutToSize(CAS.GetLibraryText("Menus", "MainMenu_DropIn_Enabled"), 136, FontManager.Reg7);
                TextBatch tTextEntry = new TextBatch(FontManager.Reg7, sMessage, Color.White);
                tTextEntry.MakeTextCentered(140);
                int iHeight = tTextEntry.iTextHeight + 8;

                // Unlike the first two rows, this notice is centred on y 164 plus offsets, with no
                // extra 27.
                _Menu_RenderNotice(spriteBatch, menuColor, new Rectangle(168, 164 - (iHeight / 2) + (int)fThirdSetOffset + (int)fButtonYOffset, 140, iHeight), new Color(16, 86, 117), new Color(89, 170, 206) * 1f, true);
                tTextEntry.Render(spriteBatch, new Vector2(240, 163 + fThirdSetOffset + fButtonYOffset), menuColor, TextBatch.TextAlignment.Center, 1f);
            }

            if (xGlobalData.xMainMenuData.iDropInSelection == 0)
            {
                // The ternary binds the multiply to its second branch only. When highlighted, the
                // outline is cButtonShadow; otherwise it is cButtonFill times the visibility
                // factor.
                _RenderMaster_RenderTextWithOutline(sfMentorshipToUse, CAS.GetLibraryText("Menus", "MainMenu_Options_No"), new Vector2(95, 164 + fThirdSetOffset + fButtonYOffset), Utility.Vector2_ToInts(sfMentorshipToUse.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_No")) / 2.0f), 1.0f, cDimPullDowns * fMentorshipVisible, cDimPullDowns != cDimChatDesc ? cButtonShadow : cButtonFill * fMentorshipVisible);
            }
            else if (xGlobalData.xMainMenuData.iDropInSelection == 1)
            {
                _RenderMaster_RenderTextWithOutline(sfMentorshipToUse, CAS.GetLibraryText("Menus", "MainMenu_Options_Yes"), new Vector2(95, 164 + fThirdSetOffset + fButtonYOffset), Utility.Vector2_ToInts(sfMentorshipToUse.MeasureString(CAS.GetLibraryText("Menus", "MainMenu_Options_Yes")) / 2.0f), 1.0f, cDimPullDowns * fMentorshipVisible, cDimPullDowns != cDimChatDesc ? cButtonShadow : cButtonFill * fMentorshipVisible);
            }

            // Selection 6 is the invite button, 2 is start game and 3 is back. Each button reads
            // its own highlight tint from cDimPullDowns.
            if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 6) cDimPullDowns = Color.White;
            else cDimPullDowns = Color.Gray * 0.8f;
            _Menu_RenderButton(spriteBatch, new Vector2(95, 219), cDimPullDowns * menuColor * fMentorshipVisible, RenderMaster.xLocalizedTextures.txMainMenu_Invite);

            if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 2) cDimPullDowns = Color.White;
            else cDimPullDowns = Color.Gray * 0.8f;
            _Menu_RenderButton(spriteBatch, new Vector2(95, 267), cDimPullDowns * menuColor, RenderMaster.xLocalizedTextures.txMainMenu_StartGame);

            if (xGlobalData.xMainMenuData.iMultiplayerLobbySelection == 3) cDimPullDowns = Color.White;
            else cDimPullDowns = Color.Gray * 0.8f;
            _Menu_RenderButton(spriteBatch, new Vector2(95, 329), cDimPullDowns * menuColor, RenderMaster.xLocalizedTextures.txMainMenu_Back);


            // The invite overlay is drawn after all lobby elements so it covers them. Its alpha
            // and scale are fixed at 1 and ignore the menu fade.
            if (xGlobalData.xMainMenuData.bInviteScreenUp)
            {
                float fScale = 1f;
                float fAlpha = 1f;
                float fOffset = 0;
                // Slide offset from the appear/disappear counter. Positive values run from about
                // -215 at 1 to 0 at 15. Negative values give -15 at -1 and -230 at -15. Zero
                // leaves the panel at rest.
                if (xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear > 0)
                {
                    fOffset = -230 + 230 * (xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear / 15f);
                }
                else if (xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear < 0)
                {
                    fOffset = -230 * (-xGlobalData.xMainMenuData.iInviteScreenAppearOrDisappear / 15f);
                }

                Vector2 vInvitesTopLeft = new Vector2(181, 29 + fOffset);




                //base render
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyInvites_MainBkg, vInvitesTopLeft, null, Color.White * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);


                //PlayerName
                Vector2 vPlayerNameEntry = new Vector2(13, 6) + vInvitesTopLeft;





                // While the friend search runs, only an empty scroll track and an animated
                // searching message are drawn, then the method returns.
                if (bInNetSearch)
                {
                    //scrollbar
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollTop, vInvitesTopLeft + new Vector2(259, 14), null, Color.White * fAlpha);
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollMid, vInvitesTopLeft + new Vector2(259, 17), new Rectangle(0, 0, 9, 165), Color.White * fAlpha);
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollBot, vInvitesTopLeft + new Vector2(259, 182), null, Color.White * fAlpha);

                    string sSearchInProgress = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_CheckingFriends");
                    // The width is measured with three dots already added, so the text's position
                    // stays fixed as dots appear. Its left edge is 139 minus half that width from
                    // the panel's left edge.
                    float fSearchPixelWidth = FontManager.GetFont(FontManager.FontType.Bold8Spacing1).MeasureString(sSearchInProgress + "...").X;
                    Vector2 vSearchPos = new Vector2(259 - 120 - (fSearchPixelWidth / 2), 94) + vInvitesTopLeft;

                    // Adds 0 to 3 dots, one more every 20 frames, repeating every 80 frames.
                    for (int i = (iTrueFrameUpdates / 20) % 4; i > 0; i--)
                    {
                        sSearchInProgress += ".";
                    }

                    _RenderMaster_RenderTextWithOutline(FontManager.GetFont(FontManager.FontType.Bold8Spacing1), sSearchInProgress,
                        vSearchPos, Vector2.Zero, 1f, Color.White * fAlpha, Color.Black * fAlpha);
                    return;
                }



                // Uses the filtered web-search results when culling succeeded. Otherwise it falls
                // back to the full list of IDs sent to the search.
                List<CSteamID> friendIDs = xNetworkInfo.lxSteamIDWebSearchResults;
                if (!xNetworkInfo.bWebResultsSuccessfullyCulled) friendIDs = xNetworkInfo.lxSteamIDsUsedForWebSearch;

                if (friendIDs.Count > 0)
                {
                    // Four or fewer friends fit on one page, so the thumb fills the whole track.
                    if (friendIDs.Count <= 4)
                    {
                        //scrollbar
                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollTop, vInvitesTopLeft + new Vector2(259, 14), null, Color.White * fAlpha);
                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollMid, vInvitesTopLeft + new Vector2(259, 17), new Rectangle(0, 0, 9, 165), Color.White * fAlpha);
                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollBot, vInvitesTopLeft + new Vector2(259, 182), null, Color.White * fAlpha);
                    }
                    else
                    {
                        //scrollbar, only relevant when there are more entries than fit on one page
                        float fScrollSpaceMax = 171;

                        // The thumb covers four entries' share of 171 pixels and moves a
                        // whole-pixel step per scrolled entry. With 8 friends, it is 85 pixels
                        // tall and a step is 21, so scroll offset 2 moves it 42 down.
                        float fEachEntrySpace = (int)((4f / friendIDs.Count) * fScrollSpaceMax);
                        float fOffsetEachScroll = ((int)(fScrollSpaceMax / friendIDs.Count));
                        float fOffsetAmount = (xGlobalData.xMainMenuData.iInviteScreenScrollOffset) * fOffsetEachScroll;

                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollTop, vInvitesTopLeft + new Vector2(259, 14 + fOffsetAmount), null, Color.White * fAlpha);
                        // The middle strip is shortened by 4 so the caps fit within the computed
                        // thumb length.
                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollMid, vInvitesTopLeft + new Vector2(259, 17 + fOffsetAmount), new Rectangle(0, 0, 9, (int)fEachEntrySpace - 4), Color.White * fAlpha);
                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollBot, vInvitesTopLeft + new Vector2(259, 17 + fOffsetAmount + fEachEntrySpace - 4), null, Color.White * fAlpha);

                    }




                    //Entries (4 per screen)
                    for (int i = 0, index = xGlobalData.xMainMenuData.iInviteScreenScrollOffset; i < 4; i++)
                    {
                        // Shows at most four entries starting at the scroll offset, stopping early
                        // at the end of the list. Each entry moves vPlayerNameEntry down 47
                        // pixels.
                        if (i + index >= friendIDs.Count) break;
                        float fHeightPerEntry = 47;



                        int tempIndex = index + i;
                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyInvites_EntryBkg, vPlayerNameEntry, null, Color.White * fAlpha);

                        SpriteFont sfPlayerName = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);

                        CSteamID thisPlayer = friendIDs[tempIndex];
                        string sPlayerToWriteName = SteamFriends.GetFriendPersonaName(thisPlayer);

                        float fPlayerNameLength = sfPlayerName.MeasureString(sPlayerToWriteName).X;

                        bool bPlayerNameLimitFail = false;

                        // Long names lose three characters at a time until they fit 160 pixels,
                        // then get "...". The loop also stops once fewer than 5 characters remain,
                        // even if still too wide.
                        while (fPlayerNameLength > 160)
                        {
                            bPlayerNameLimitFail = true;
                            sPlayerToWriteName = sPlayerToWriteName.Substring(0, sPlayerToWriteName.Length - 3);
                            fPlayerNameLength = sfPlayerName.MeasureString(sPlayerToWriteName).X;

                            if (sPlayerToWriteName.Length < 5) break;
                        }

                        if (bPlayerNameLimitFail)
                        {
                            sPlayerToWriteName = sPlayerToWriteName + "...";
                        }

                        // Re-measured after adding the ellipsis so the name plate fits the final
                        // text, plus 4 pixels of padding.
                        fPlayerNameLength = sfPlayerName.MeasureString(sPlayerToWriteName).X;
                        fPlayerNameLength += 4;

                        Vector2 vNameLabelPos = vPlayerNameEntry + new Vector2(47, 7);

                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyInvites_NameBkg_Left, vNameLabelPos, null, Color.White * fAlpha);
                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyInvites_NameBkg_Mid, vNameLabelPos + new Vector2(3, -1), new Rectangle(0, 0, (int)fPlayerNameLength, 18), Color.White * fAlpha);
                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyInvites_NameBkg_Right, vNameLabelPos + new Vector2(3 + fPlayerNameLength, 0), null, Color.White * fAlpha);

                        _RenderMaster_RenderTextWithOutline(sfPlayerName, sPlayerToWriteName,
                            vNameLabelPos + new Vector2(5, 1), Vector2.Zero, 1f, new Color(180, 220, 238) * fAlpha, Color.Black * fAlpha);

                        FriendGameInfo_t plrPlaying;
                        // When the friend is in a game, the status becomes a localized template.
                        // "[playing]" and "[game]" are replaced with the playing text and a game
                        // name chosen by comparing the game's app id with a fixed value.
                        bool bPlayingGame = SteamFriends.GetFriendGamePlayed(thisPlayer, out plrPlaying);
                        string sGameName = "";
                        if (bPlayingGame)
                        {
                            string sTextStructure = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_PlayingStructure");
                            string sPlaying = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_PlayingText");

                            if (plrPlaying.m_gameID.AppID().m_AppId == 269770u)
                            {
                                sGameName = "Secrets of Elmevo";
                            }
                            else
                            {
                                sGameName = "Another Game";
                            }

                            string sCreatePlayingStatus = sTextStructure.Replace("[playing]", sPlaying);
                            sCreatePlayingStatus = sCreatePlayingStatus.Replace("[game]", sGameName);
                            sGameName = sCreatePlayingStatus;

                        }



                        EPersonaState eOnlineStatus = SteamFriends.GetFriendPersonaState(thisPlayer);

                        Texture2D txOnlineStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Online;
                        string sOnlineStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_Online");

                        Color cOnlineShadow = new Color(161, 242, 69);
                        Color cOnlineBkg = new Color(28, 62, 2);


                        // Being in a game takes precedence over the persona state. Unmatched
                        // states keep the Online icon, text and green colours. LookingToPlay
                        // changes only the text.
                        if (bPlayingGame)
                        {
                            txOnlineStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Playing;
                            sOnlineStatus = sGameName;
                            cOnlineShadow = new Color(128, 213, 251);
                            cOnlineBkg = new Color(3, 49, iSaveFileIteration);
                        }
                        else if (eOnlineStatus == EPersonaState.k_EPersonaStateAway)
                        {
                            txOnlineStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Away;
                            sOnlineStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_Away");

                            cOnlineShadow = new Color(254, 225, 110);
                            cOnlineBkg = new Color(122, 35, 1);
                        }
                        else if (eOnlineStatus == EPersonaState.k_EPersonaStateBusy)
                        {
                            txOnlineStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Busy;
                            sOnlineStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_Busy");

                            cOnlineShadow = new Color(253, 101, 90);
                            cOnlineBkg = new Color(51, 5, 2);
                        }
                        else if (eOnlineStatus == EPersonaState.k_EPersonaStateLookingToPlay)
                        {
                            txOnlineStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Online;
                            sOnlineStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_LookingToPlay");

                        }
                        else if (eOnlineStatus == EPersonaState.k_EPersonaStateSnooze)
                        {
                            txOnlineStatus = xGlobalData.xMainMenuData.txMP_LobbyInvites_Status_Away;
                            sOnlineStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_Snooze");

                            cOnlineShadow = new Color(254, 225, 110);
                            cOnlineBkg = new Color(122, 35, 1);
                        }

                        // A pending invite timer for this friend replaces the status text with the
                        // invited label. The icon and colours stay as chosen above.
                        if (xGlobalData.xMainMenuData.diiInviteDelayTimer.ContainsKey(thisPlayer.m_SteamID))
                        {
                            sOnlineStatus = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_Invited");
                        }


                        SpriteFont sfOnline = FontManager.GetFont(FontManager.FontType.Bold7Spacing1);

                        float fStatusLength = sfOnline.MeasureString(sOnlineStatus).X;

                        bPlayerNameLimitFail = false;
                        // Same three-characters-at-a-time shortening as the name, against the
                        // smaller status font.
                        while (fStatusLength > 160)
                        {
                            bPlayerNameLimitFail = true;
                            sOnlineStatus = sOnlineStatus.Substring(0, sOnlineStatus.Length - 3);
                            fStatusLength = sfOnline.MeasureString(sOnlineStatus).X;

                            if (sOnlineStatus.Length < 5) break;
                        }

                        if (bPlayerNameLimitFail)
                        {
                            sOnlineStatus = sOnlineStatus + "...";
                        }

                        fStatusLength = sfOnline.MeasureString(sOnlineStatus).X;
                        // The extra 14 pixels leave room for the status icon drawn at +3 before
                        // the text at +15.
                        fStatusLength += 14;

                        Vector2 vStatusLabelPosition = new Vector2(48, 28) + vPlayerNameEntry;

                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyInvites_StatusBkg_Left, vStatusLabelPosition, null, Color.White * fAlpha);
                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyInvites_StatusBkg_Mid, vStatusLabelPosition + new Vector2(3, -1), new Rectangle(0, 0, (int)fStatusLength, 14), Color.White * fAlpha);
                        spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyInvites_StatusBkg_Right, vStatusLabelPosition + new Vector2(3 + fStatusLength, 0), null, Color.White * fAlpha);
                        spriteBatch.Draw(txOnlineStatus, vStatusLabelPosition + new Vector2(3, 2), null, Color.White * fAlpha);

                        _RenderMaster_RenderTextWithOutline(sfOnline, sOnlineStatus,
                            vStatusLabelPosition + new Vector2(15, 0), Vector2.Zero, 1f, cOnlineShadow * fAlpha, cOnlineBkg * fAlpha);


                        // Falls back to a black 32 by 32 square when no display picture is
                        // available, so the layout does not change.
                        Texture2D txPlayerDisplayPicture = SteamworksMan.xSteamData.GetDisplayPicture(thisPlayer);
                        if (txPlayerDisplayPicture != null)
                        {
                            spriteBatch.Draw(txPlayerDisplayPicture, vPlayerNameEntry + new Vector2(10, 7), null, Color.White * fAlpha);
                        }
                        else
                        {
                            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)vPlayerNameEntry.X + 10, (int)vPlayerNameEntry.Y + 7, 32, 32), Color.Black * fAlpha);
                        }

                        // Every entry except the selected one is darkened with a 60% black copy of
                        // its background, which makes the selection stand out.
                        if (tempIndex != xGlobalData.xMainMenuData.iInviteScreenSelection)
                        {
                            spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyInvites_EntryBkg, vPlayerNameEntry, null, Color.Black * 0.6f * fAlpha);
                        }


                        vPlayerNameEntry.Y += fHeightPerEntry;
                    }
                }
                else
                {
                    //no name entries

                    SpriteFont sfNoFriendsMessage = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    // Switches to the "SmallTitle" category font when a translation of the message
                    // exists.
                    if (CAS.TranslationExists("Menus", "MainMenu_SteamInvites_NoFriendsWithElmevo"))
                    {
                        sfNoFriendsMessage = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                    }



                    string sNoPlayerFriendsMessage = CAS.GetLibraryText("Menus", "MainMenu_SteamInvites_NoFriendsWithElmevo");

                    // The empty-list message is centred on the panel at (139,101) by using half
                    // its measured size as the origin.
                    _RenderMaster_RenderTextWithOutline(sfNoFriendsMessage, sNoPlayerFriendsMessage,
                    vInvitesTopLeft + new Vector2(139, 101), Utility.Vector2_ToInts(sfNoFriendsMessage.MeasureString(sNoPlayerFriendsMessage) / 2f), 1f, Color.White * fAlpha, Color.Black * fAlpha);


                    spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollTop, vInvitesTopLeft + new Vector2(259, 14), null, Color.White * fAlpha);
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollMid, vInvitesTopLeft + new Vector2(259, 17), new Rectangle(0, 0, 9, 165), Color.White * fAlpha);
                    spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_LobbyScrollBot, vInvitesTopLeft + new Vector2(259, 182), null, Color.White * fAlpha);
                }






            }

        }
    }
}
