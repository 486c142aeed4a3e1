/*
 * Draws the per-frame screen overlays for Game1, the debug drawings, and a prerendered character
 * preview for the main menu. The overlays are the GUI render components, player ping or name tags,
 * "gather your friends" prompts, a level-up flash and a pulsing waiting-for-players notice. The
 * debug drawings show colliders, pathfinding nodes and the positions of named NPCs. The GUI and
 * debug methods only issue Draw calls on the shared spriteBatch, so the caller must already have
 * begun it. The preview method instead sets its own render target and begins and ends its own
 * batches. Several GUI paths also step counters stored on player views and the HUD, so each call
 * advances those fades by one frame; world positions become screen positions by subtracting the
 * camera's top-left corner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Lidgren.Network;

using Steamworks;

namespace SoG
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Rendering_functions - Ideally everything render releated goes in here.
        /// <summary>
        /// Draws the registered GUI components first, then the per-player overlays and notices on
        /// top of them, updating the fade counters those overlays read as it goes.
        /// </summary>
        public void _RenderMaster_RenderGUI()
        {
            // Components draw in list order, so later entries appear over earlier ones.
            for (int i = 0; i < xRenderMaster.lxGUIRenderComponents.Count; i++)
            {
                xRenderMaster.lxGUIRenderComponents[i].Render(spriteBatch);
            }


            // Player tags and prompts are skipped while a zone transition is running or when the
            // game is not in the InGame state.
            if (!xLevelMaster.xZoningHelper.IsZoning && xStateMaster.enGameState == StateMaster.GameStates.InGame)
            {
                foreach (PlayerView pvCurr in dixPlayers.Values)
                {
                    // With only one player, no ping or name tags are drawn.
                    if (dixPlayers.Count != 1)
                    {
                        // On a server with ping display turned on, each remote player shows a ping
                        // instead of a name. Because of the else-if, that player's name timer is
                        // not counted down in this mode.
                        if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server && xNetworkInfo.xServerHelper.bShowPing && pvCurr != xLocalPlayer)
                        {
                            // The anchor is 5 px below the entity's position, rounded to whole
                            // pixels to keep text sharp.
                            Vector2 v2Pos = Utility.Vector2_ToInts(pvCurr.xEntity.xTransform.v2Pos - xCamera.v2TopLeft + new Vector2(0, 5));
                            string sPingMessage;
                            if (enNetworkType == NetworkType.Lidgren)
                            {
                                // Lidgren reports the round trip in seconds, so it is scaled to
                                // milliseconds and truncated; 0.0834 becomes "83".
                                sPingMessage = "" + (int)(pvCurr.netConnection.AverageRoundtripTime * 1000);
                            }
                            else
                            {
                                // Other network types show the ping value the player reported
                                // rather than one measured here.
                                sPingMessage = "" + (int)pvCurr.iReportedPing;
                            }
                            float fTextWidth = HudRenderComponent.fontItemPickup.MeasureString(sPingMessage).X;

                            // Shifting left by half the text width plus 5 centres the box (text
                            // width + 10) on the entity; a 30 px text gives a 40 px box starting
                            // 20 px to the left.
                            v2Pos.X -= (fTextWidth / 2 + 5);
                            // The blank texture with a source rectangle makes a 15 px tall backing
                            // box at 70% black.
                            spriteBatch.Draw(RenderMaster.txNoTex, Utility.Vector2_ToInts(v2Pos), new Rectangle(0, 0, (int)(fTextWidth + 10), 15), Color.Black * 0.7f * (1f), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                            spriteBatch.DrawString(HudRenderComponent.fontItemPickup, sPingMessage, Utility.Vector2_ToInts(v2Pos + new Vector2(5, 1)), Color.White * (1f), 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                        }
                        else if (pvCurr.xGUIStuff.iDisplayScreenName > 0)
                        {
                            // The name timer counts down once per call, so it holds the remaining
                            // frames of display.
                            pvCurr.xGUIStuff.iDisplayScreenName--;
                            float fOpacity = 1f;
                            // The last 60 frames fade out linearly; a timer of 30 gives half
                            // opacity, and the final draw at 0 is fully transparent.
                            if (pvCurr.xGUIStuff.iDisplayScreenName < 60)
                            {
                                fOpacity = pvCurr.xGUIStuff.iDisplayScreenName / 60f;
                            }
                            Vector2 v2Pos = Utility.Vector2_ToInts(pvCurr.xEntity.xTransform.v2Pos - xCamera.v2TopLeft + new Vector2(0, 5));
                            string sMessage = pvCurr.sNetworkNickname;
                            float fTextWidth = HudRenderComponent.fontItemPickup.MeasureString(sMessage).X;
                            v2Pos.X -= (fTextWidth / 2 + 5);
                            Color cColor = Color.White;
                            // The entity with server player number 0 gets a lime name instead of
                            // white.
                            if (pvCurr.xEntity.byPlayerNumberOnServer == 0)
                            {
                                cColor = Color.Lime;
                            }
                            spriteBatch.Draw(RenderMaster.txNoTex, Utility.Vector2_ToInts(v2Pos), new Rectangle(0, 0, (int)(fTextWidth + 10), 15), Color.Black * 0.7f * fOpacity, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                            spriteBatch.DrawString(HudRenderComponent.fontItemPickup, sMessage, Utility.Vector2_ToInts(v2Pos + new Vector2(5, 1)), cColor * fOpacity, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

                        }
                    }
                }
                // This second pass draws the prompts after every tag, so the prompts sit on top of
                // the tags.
                foreach (PlayerView pvCurr in dixPlayers.Values)
                {
                    // Drawing continues while players are still awaited, or while the display
                    // counter is still fading back down after the wait ended.
                    if (pvCurr.xGUIStuff.iWaitingForPlayers > 0 || pvCurr.xGUIStuff.iWaitingForPlayersDisplay > 0)
                    {
                        float fFadeOutInfluence = 1f;
                        float fFadeOut = 1f;
                        // The display counter climbs toward 6 while waiting and falls by one per
                        // frame afterwards, stopping at 0 because the outer condition then fails.
                        if (pvCurr.xGUIStuff.iWaitingForPlayers > 0)
                        {
                            if (pvCurr.xGUIStuff.iWaitingForPlayersDisplay < 6)
                                pvCurr.xGUIStuff.iWaitingForPlayersDisplay++;
                        }
                        else
                        {
                            pvCurr.xGUIStuff.iWaitingForPlayersDisplay--;
                        }
                        // The counter maps to a scale from 0.9 to 1.0 and an opacity from 0 to 1;
                        // at 3 that is scale 0.95 and opacity 0.5.
                        fFadeOutInfluence = 0.9f + 0.1f * (pvCurr.xGUIStuff.iWaitingForPlayersDisplay / 6f);
                        fFadeOut = pvCurr.xGUIStuff.iWaitingForPlayersDisplay / 6f;

                        // A player within 40 px of the level's right edge gets the left-facing
                        // variant, and one near the top gets the downward variant. The right-edge
                        // test runs first, so it wins in the top-right corner.
                        if (pvCurr.xEntity.xTransform.v2Pos.X > xCamera.xCurLevel.recCurrentBounds.Right - 40)
                        {
                            Vector2 v2Pos = Utility.Vector2_ToInts(pvCurr.xEntity.xTransform.v2Pos - xCamera.v2TopLeft + new Vector2(-9, -27));
                            // The sprite origin anchors scaling at a fixed point of the bubble,
                            // and the text offsets below are relative to that same anchor.
                            spriteBatch.Draw(HudRenderComponent.txWaitingGatherFriendsLeft, v2Pos, null, Color.White * fFadeOut, 0f, new Vector2(123, 27), fFadeOutInfluence, SpriteEffects.None, 0f);

                            spriteBatch.DrawString(HudRenderComponent.fontItemPickup, "Gather your friends" , v2Pos + new Vector2(-116, -23), Color.White * fFadeOut, 0f, Vector2.Zero, fFadeOutInfluence, SpriteEffects.None, 0f);
                            // The counter reads as waiting count over total players, for example
                            // "2/4".
                            spriteBatch.DrawString(HudRenderComponent.fontItemPickup, pvCurr.xGUIStuff.iWaitingForPlayers + "/" + Program.GetTheGame().dixPlayers.Count, v2Pos + new Vector2(-12, -23), Color.White * fFadeOut, 0f, Vector2.Zero, fFadeOutInfluence, SpriteEffects.None, 0f);
                        }
                        else if (pvCurr.xEntity.xTransform.v2Pos.Y < xCamera.xCurLevel.recCurrentBounds.Top + 40)
                        {
                            Vector2 v2Pos = Utility.Vector2_ToInts(pvCurr.xEntity.xTransform.v2Pos - xCamera.v2TopLeft + new Vector2(4, 4));
                            spriteBatch.Draw(HudRenderComponent.txWaitingGatherFriendsDown, v2Pos, null, Color.White * fFadeOut, 0f, new Vector2(12, 0f), fFadeOutInfluence, SpriteEffects.None, 0f);

                            spriteBatch.DrawString(HudRenderComponent.fontItemPickup, "Gather your friends", v2Pos + new Vector2(-6, 9), Color.White * fFadeOut, 0f, Vector2.Zero, fFadeOutInfluence, SpriteEffects.None, 0f);
                            spriteBatch.DrawString(HudRenderComponent.fontItemPickup, pvCurr.xGUIStuff.iWaitingForPlayers + "/" + Program.GetTheGame().dixPlayers.Count, v2Pos + new Vector2(99, 9), Color.White * fFadeOut, 0f, Vector2.Zero, fFadeOutInfluence, SpriteEffects.None, 0f);
                        }
                        else
                        {
                            Vector2 v2Pos = Utility.Vector2_ToInts(pvCurr.xEntity.xTransform.v2Pos - xCamera.v2TopLeft + new Vector2(9, -27));
                            spriteBatch.Draw(HudRenderComponent.txWaitingGatherFriends, v2Pos, null, Color.White * fFadeOut, 0f, new Vector2(15, 27), fFadeOutInfluence, SpriteEffects.None, 0f);

                            spriteBatch.DrawString(HudRenderComponent.fontItemPickup, "Gather your friends", v2Pos + new Vector2(-10, -23), Color.White * fFadeOut, 0f, Vector2.Zero, fFadeOutInfluence, SpriteEffects.None, 0f);
                            spriteBatch.DrawString(HudRenderComponent.fontItemPickup, pvCurr.xGUIStuff.iWaitingForPlayers + "/" + Program.GetTheGame().dixPlayers.Count, v2Pos + new Vector2(97, -23), Color.White * fFadeOut, 0f, Vector2.Zero, fFadeOutInfluence, SpriteEffects.None, 0f);

                        }
                    }

                }
            }

            #region Damp Notices
            // The level-up flash overlay is drawn only when bUseDampLevel is set.
            if (bUseDampLevel)
            {
                // The local player's level-up loop counter drives the flash's opacity.
                int iCurrentLevelFreeze = xLocalPlayer.xEntity.iLevelUpEffectLoop;
                if (iCurrentLevelFreeze > 0)
                {
                    float fAlpha = 1;
                    // Opacity ramps on both ends: 10 gives 0.5, anything from 20 to 40 gives 1, 45
                    // gives 0.5 and 50 gives 0. The result is then scaled by 0.75 when drawn.
                    if (iCurrentLevelFreeze < 20)
                    {
                        fAlpha = iCurrentLevelFreeze / 20f;
                    }
                    else if (iCurrentLevelFreeze > 40)
                    {
                        fAlpha = 1 - (iCurrentLevelFreeze - 40) / 10f;
                    }
                    spriteBatch.Draw(HudRenderComponent.txSuperLevelEffect, Vector2.Zero, null, Color.White * fAlpha * 0.75f, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);
                }
            }
            #endregion

            #region Notices
            // The HUD may not exist yet, so the notice is skipped until it does.
            if (xHUD != null)
            {
                // The notice pulses while waiting and then fades out from its last pulse value
                // once waiting ends.
                if (xHUD.bWaitingForPlayers || xHUD.fWaitingForPlayersAlpha > 0f)
                {
                    float fAlpha = 1f;
                    int iRelevantGlobalCycle = 120;
                    // The pulse repeats every 120 true frame updates.
                    int iModifiedGlobalCycle = iTrueFrameUpdates % iRelevantGlobalCycle;
                    if (xHUD.bWaitingForPlayers)
                    {
                        // This forms a triangle wave between 0.6 and 1.0: cycle frame 30 gives
                        // 0.8, 60 gives 1.0 and 90 gives 0.8.
                        if (iModifiedGlobalCycle < iRelevantGlobalCycle / 2)
                        {
                            fAlpha = 0.6f + 0.4f * (iModifiedGlobalCycle / (iRelevantGlobalCycle / 2f));
                        }
                        else
                        {
                            fAlpha = 1 - 0.4f * ((iModifiedGlobalCycle - (iRelevantGlobalCycle / 2)) / (iRelevantGlobalCycle / 2f));
                        }
                        // The current alpha is stored so that the fade-out starts from wherever
                        // the pulse was when waiting stopped.
                        xHUD.fWaitingForPlayersAlpha = fAlpha;
                    }
                    else
                    {
                        fAlpha = xHUD.fWaitingForPlayersAlpha;
                        // Alpha drops by 0.05 per call; from 0.8 it takes about 16 frames to reach
                        // zero, which ends this block.
                        xHUD.fWaitingForPlayersAlpha -= 0.05f;
                    }
                    // The notice is centred horizontally, 50 px above the bottom of the screen.
                    Vector2 v2Pos = new Vector2(Program.GetTheGame().xCamera.iScreenWidth * 0.5f, Program.GetTheGame().xCamera.iScreenHeight - 50);
                    // The backing sprite and the localized text both use centre origins at the
                    // same point, so they overlap exactly.
                    spriteBatch.Draw(HudRenderComponent.txWaitingForPlayers, v2Pos, null, Color.White * fAlpha, 0f, Utility.PointToVector2(HudRenderComponent.txWaitingForPlayers.Bounds.Center), 1f, SpriteEffects.None, 0);
                    spriteBatch.Draw(RenderMaster.xLocalizedTextures.txNotices_WaitingForPlayers, v2Pos, null, Color.White * fAlpha, 0f, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txNotices_WaitingForPlayers), 1f, SpriteEffects.None, 0);
                }
            }



            #endregion
        }

        /// <summary>
        /// Draws collision and pathfinding debug shapes in world space, but only while
        /// bRenderHitboxesInDebug is set.
        /// </summary>
        public void _RenderMaster_DebugRender()
        {
            #region Debug Room

            // Collider drawing also requires the local player to be initialized to the server and
            // no zone transition to be running.
            if (bRenderHitboxesInDebug && xLocalPlayer.bInitializedToServer && !xLevelMaster.xZoningHelper.IsZoning)
            {
                foreach (Collider xEnv in xCollisionMaster.lxStaticColliders)
                {
                    // Static colliders with bit 9 set are skipped. Of the rest, only those sharing
                    // a layer bit with the local player's current collider layer are drawn.
                    const int iNOT_BACK = 1 << 9;
                    if ((iNOT_BACK & xEnv.ibitLayers) == 0 && (xEnv.ibitLayers & xLocalPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer) != 0)
                    {
                        xEnv.Render(spriteBatch);
                    }
                }
                foreach (Collider xEnv in xCollisionMaster.lxAttackboxColliders)
                {
                    xEnv.Render(spriteBatch);
                }
                // The Players entry may be absent from the hitbox dictionary, so it is checked
                // before indexing.
                if (xCollisionMaster.dexHitboxColliders.ContainsKey(Collider.ColliderLayers.Players))
                {
                    foreach (Collider xEnv in xCollisionMaster.dexHitboxColliders[Collider.ColliderLayers.Players])
                    {
                        xEnv.Render(spriteBatch);
                    }
                }
            }
            {
                // Unlike the collider block, this one still draws during zone transitions.
                if (bRenderHitboxesInDebug && xLocalPlayer.bInitializedToServer)
                {
                    // Vector2.Zero means "unset" here, so a point lying exactly at the world
                    // origin is never marked.
                    if (v2PathFindStart != Vector2.Zero)
                    {
                        // The radius-25 circle drawn at half scale with a centre origin gives a
                        // 12.5 px marker centred on the point. Start is green and end is blue.
                        spriteBatch.Draw(RenderMaster.txCircleRad25, v2PathFindStart - xCamera.v2TopLeft, null, Color.Green, 0f, new Vector2(25, 25), 0.5f, SpriteEffects.None, 0f);
                    }
                    if (v2PathFindEnd != Vector2.Zero)
                    {
                        spriteBatch.Draw(RenderMaster.txCircleRad25, v2PathFindEnd - xCamera.v2TopLeft, null, Color.Blue, 0f, new Vector2(25, 25), 0.5f, SpriteEffects.None, 0f);
                    }

                    foreach (PathFindingSystem.PFNode xDebugNode in xLevelMaster.xPathFinding.lxNodes)
                    {
                        spriteBatch.Draw(RenderMaster.txCircleRad25, xDebugNode.v2Position - xCamera.v2TopLeft, null, Color.White, 0f, new Vector2(25, 25), 0.5f, SpriteEffects.None, 0f);
                    }
                    if (lxDebugNodes != null)
                    {
                        for (int i = 0; i < lxDebugNodes.Count; i++)
                        {
                            // Each debug node is labelled in red with its list index.
                            spriteBatch.DrawString(fontBase, "" + i, lxDebugNodes[i].v2Position - xCamera.v2TopLeft, Color.Red);
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Writes the positions of named entities and a followed value as screen-space text lines.
        /// </summary>
        public void _RenderMaster_DebugRenderFinalPass()
        {
            // Nothing is drawn until the player is initialized to the server and the "LevelLoad"
            // thread has finished.
            if (!xLocalPlayer.bInitializedToServer || !xThreadManager.IsThreadFinished("LevelLoad"))
            {
                return;
            }
            if (!bRenderHitboxesInDebug)
            {
                return;
            }
            KeyboardState kbCur = Keyboard.GetState();
            // Holding F10 hides this text for as long as the key is down.
            if (kbCur.IsKeyDown(Keys.F10))
            {
                return;
            }

            // Lines start at y = 200 and step down by 20 px each.
            float fHeight = 200f;

            int iNPCCount = 0;
            if (xLevelMaster.denxNamedEntities.Count > 6)
            {
                // With more than 6 entries, the number of skipped entries cycles over time,
                // advancing every 20 frames; % binds before the subtraction. With 10 entries at
                // frame 160: 8 % 10 - 5 = 3, so the first 3 are skipped. A result of zero or less
                // skips nothing.
                iNPCCount = ((iTrueFrameUpdates / 20) % xLevelMaster.denxNamedEntities.Count - 5);
            }

            // Entries are listed in the dictionary's enumeration order.
            foreach (KeyValuePair<NPCCodex.NPCTypes, IEntity> xNPC in xLevelMaster.denxNamedEntities)
            {
                if (iNPCCount > 0)
                {
                    iNPCCount--;
                    continue;
                }
                spriteBatch.DrawString(fontBase, xNPC.Key + ": " + xNPC.Value.xTransform.v2Pos, new Vector2(10, fHeight), cDebugTextColor);
                fHeight += 20;
            }
            // This line and the one below both draw at the y just after the last entity line.
            if (v2DebufV2lolo != Vector2.Zero)
            {
                spriteBatch.DrawString(fontBase, "Followed:" + v2DebufV2lolo, new Vector2(10, fHeight), cDebugTextColor);
            }

            if (xTranformToFollow != null)
            {
                spriteBatch.DrawString(fontBase, "Followed:" + xTranformToFollow.v2SmoothPush, new Vector2(10, fHeight), cDebugTextColor);
            }
        }

        /// <summary>
        /// Builds the character-creation preview in the display's render target. Layers go in
        /// order: body, under-hair facegear, under-hair hat, recoloured hair, over-hair facegear,
        /// then over-hair hat. The render target is left set to the display's target when this
        /// returns.
        /// </summary>
        public void _RenderMaster_PrerenderDisplayView(GlobalData.MainMenu.CharacterDisplay xDisplay)
        {
            GraphicsDevice.SetRenderTarget(xDisplay.rt2dPreRender);
            // Clearing to transparent lets the preview be composited over other art later.
            GraphicsDevice.Clear(Color.Transparent);
            // The clothing palette is loaded into the ColorReplace effect before the batch that
            // uses it begins.
            RenderMaster.ChangeClothingSetInShader(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, xDisplay.av4ShaderFeed);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

            if (xDisplay.bIsMale)
            {
                // The body texture is chosen by facing index and placed so its (12, 30) origin
                // lands at (75, 75).
                spriteBatch.Draw(xDisplay.txBaseMaleTextures[xDisplay.byCharCreationFacing], new Vector2(75, 75), null, Color.White, 0, new Vector2(12, 30), 1f, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(xDisplay.txBaseFemaleTextures[xDisplay.byCharCreationFacing], new Vector2(75, 75), null, Color.White, 0, new Vector2(12, 30), 1f, SpriteEffects.None, 0);
            }

            spriteBatch.End();

            // Render hat over char.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            // Facegear that is not marked over-hair for this facing is drawn first, so the hair
            // covers it.
            if (xDisplay.xFacegear != null && !xDisplay.xFacegear.abOverHair[xDisplay.byCharCreationFacing])
            {
                // Each overlay sits at (75, 75), plus the first-frame hat offset for this facing,
                // minus the body origin. The layer's own render offset is then applied as the
                // sprite origin.
                Vector2 v2Pos = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] - new Vector2(12, 30);
                spriteBatch.Draw(xDisplay.xFacegear.atxTextures[xDisplay.byCharCreationFacing], Utility.Vector2_ToInts(v2Pos), null, Color.White, 0f, xDisplay.xFacegear.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0);
            }
            // The hat's texture set is selected by the hairdo's item type. Sets marked under-hair
            // for this facing are drawn before the hair.
            if (xDisplay.xHat != null && xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).abUnderHair[xDisplay.byCharCreationFacing])
            {
                Vector2 v2Pos = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] - new Vector2(12, 30);
                spriteBatch.Draw(xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).atxTextures[xDisplay.byCharCreationFacing], Utility.Vector2_ToInts(v2Pos), null, Color.White, 0f, xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0);
            }
            if (xDisplay.xHairdo != null && xDisplay.av4ShaderHairColorFeed != null)
            {
                // A double-slot hat suppresses hair drawing entirely.
                if (xDisplay.xHat == null || !xDisplay.xHat.bDoubleSlot)
                {
                    Vector2 v2Pos = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] - new Vector2(12, 30);
                    // In deferred mode the effect is applied when the batch ends, so the batch is
                    // closed before the palette changes. Otherwise the earlier layers would take
                    // the hair colours.
                    spriteBatch.End();
                    Program.GetTheGame().dsxEffects["ColorReplace"].xEffect.Parameters["ReplacementPalette"].SetValue(xDisplay.av4ShaderHairColorFeed);
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);
                    // When the hat covers the top of the head and the hairdo has an alternate
                    // texture for this facing, that obstructed version is drawn instead.
                    if (xDisplay.xHat != null && xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).bObstructsTop && xDisplay.xHairdo.atxObstructedAlternatesTopSides[xDisplay.byCharCreationFacing] != null)
                    {
                        spriteBatch.Draw(xDisplay.xHairdo.atxObstructedAlternatesTopSides[xDisplay.byCharCreationFacing], Utility.Vector2_ToInts(v2Pos), null, Color.White, 0f, xDisplay.xHairdo.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(xDisplay.xHairdo.atxTextures[xDisplay.byCharCreationFacing], Utility.Vector2_ToInts(v2Pos), null, Color.White, 0f, xDisplay.xHairdo.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0);
                    }
                    spriteBatch.End();
                    // The batch reopens without the effect, so the remaining layers keep their own
                    // colours.
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                }
            }
            // Over-hair facegear is drawn after the hair so that it covers it.
            if (xDisplay.xFacegear != null && xDisplay.xFacegear.abOverHair[xDisplay.byCharCreationFacing])
            {
                Vector2 v2Pos = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] - new Vector2(12, 30);
                spriteBatch.Draw(xDisplay.xFacegear.atxTextures[xDisplay.byCharCreationFacing], Utility.Vector2_ToInts(v2Pos), null, Color.White, 0f, xDisplay.xFacegear.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0);
            }
            // Hats not marked under-hair are drawn last, on top of every other layer.
            if (xDisplay.xHat != null && !xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).abUnderHair[xDisplay.byCharCreationFacing])
            {
                Vector2 v2Pos = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] - new Vector2(12, 30);
                spriteBatch.Draw(xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).atxTextures[xDisplay.byCharCreationFacing], Utility.Vector2_ToInts(v2Pos), null, Color.White, 0f, xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0);
            }

            // This closes the last open batch; the next spriteBatch.Begin elsewhere depends on it.
            spriteBatch.End();
        }
        #endregion
    }
}
