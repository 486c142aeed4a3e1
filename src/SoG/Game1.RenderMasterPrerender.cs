/*
 * Fills off-screen render targets that later drawing in the frame samples. It runs in a fixed
 * order: loading-screen run animations, then the shared pre-render queue, then main-menu and shop
 * character previews, the boss presentation, player sprites and their glow silhouettes, the potion
 * HUD icon, queued texture snatchers, and finally the reflection, shadow and haze passes. Much of
 * the work goes through state shared on xRenderMaster: removal and snatcher lists are drained
 * here, and RenderMaster.iCurrentPass is switched between passes and left at 0. The
 * ItemDescription.ReRenderPotionIcon flag makes the potion icon a one-shot rebuild per request.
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

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Draw

        /// <summary>
        /// Returns early in three cases: the device is not Normal, a zone transition is running, or
        /// the game is in the main menu at any level other than Lobby. Each early return skips
        /// every later step of that call, including the potion icon and the reflection passes.
        /// </summary>
        public void _RenderMaster_Prerender()
        {
            // Setting render targets or drawing while the device is lost or waiting for a reset
            // does not work in XNA, so the whole prerender is skipped for this call and simply
            // runs again on the next one.
            if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
            {
                //Nothing. Hope the GPU is just lagging
                return;
            }
            // This step comes before the zoning check, so the loading-screen run animations keep
            // being drawn while a zone transition is in progress.
            if (xRenderMaster.xCurrentScreenFade != null && xRenderMaster.xCurrentScreenFade.bUseLoadingText)
            {
                foreach( PlayerLoadingRunRenderComponent xRC in xRenderMaster.xCurrentScreenFade.lxRunRCs )
                {
                    // Each run component owns its own frame target. It is cleared to transparent
                    // first so pixels from the previous frame do not show through the new drawing.
                    GraphicsDevice.SetRenderTarget(xRC.rt2dCurrentFrame);
                    GraphicsDevice.Clear(Color.Transparent);

                    xRC.PreRender(spriteBatch);

                }
            }

            // While zoning, nothing below runs. The pre-render queue is neither pruned nor drawn,
            // and requested removals wait until zoning ends.
            if (xLevelMaster.xZoningHelper.IsZoning) return;

            // Removals requested since the last call are applied before the loop, so a component
            // that asked to leave the queue gets no further PreRender call.
            foreach (IPreRenderable xComp in xRenderMaster.lxRemoveFromPrerender)
            {
                xRenderMaster.lxPreRenderQueue.Remove(xComp);
            }
            xRenderMaster.lxRemoveFromPrerender.Clear();

            // Count is read again on every pass, so entries appended during the loop are also
            // drawn this call. Null entries are skipped but stay in the list.
            for (int i = 0; i < xRenderMaster.lxPreRenderQueue.Count; i++)
            {
                if (xRenderMaster.lxPreRenderQueue[i] != null)
                {
                    xRenderMaster.lxPreRenderQueue[i].PreRender(spriteBatch, GraphicsDevice);
                }
            }
            // A second prune applies removals that the PreRender calls just made have requested,
            // so the queue starts the next call already cleaned.
            foreach (IPreRenderable xComp in xRenderMaster.lxRemoveFromPrerender)
            {
                xRenderMaster.lxPreRenderQueue.Remove(xComp);
            }
            xRenderMaster.lxRemoveFromPrerender.Clear();

            // On the main menu, every character slot display is redrawn into its own rt2dPreRender
            // target on every call.
            if (xStateMaster.enGameState == StateMaster.GameStates.MainMenu)
            {
                foreach (GlobalData.MainMenu.CharacterDisplay xDisplay in xGlobalData.xMainMenuData.lxCharacterDisplay)
                {
                    // The creation display is left out here. It is drawn further down through
                    // _RenderMaster_PrerenderDisplayView, and only when its av4ShaderFeed is set.
                    if (xDisplay != xGlobalData.xMainMenuData.xCreationDisplay)
                    {
                        GraphicsDevice.SetRenderTarget(xDisplay.rt2dPreRender);
                        GraphicsDevice.Clear(Color.Transparent);

                        // A display without a clothing palette keeps its just-cleared, transparent
                        // target, because no layer is drawn for it.
                        if (xDisplay.av4ShaderFeed != null)
                        {
                            // Loads this display's clothing palette into the shared ColorReplace
                            // effect. The batch that uses the effect begins afterwards, so the
                            // body draw picks up this palette.
                            RenderMaster.ChangeClothingSetInShader(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, xDisplay.av4ShaderFeed);

                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

                            if (xDisplay.bIsMale)
                            {
                                // The body texture is chosen by byCharCreationFacing and drawn at
                                // (75,75) with origin (12,30). Its top-left corner therefore lands
                                // at (63,45) in the target.
                                spriteBatch.Draw(xDisplay.txBaseMaleTextures[xDisplay.byCharCreationFacing], new Vector2(75, 75),
                                    null, Color.White, 0f, new Vector2(12, 30), 1f, SpriteEffects.None, 0f);
                            }
                            else
                            {
                                spriteBatch.Draw(xDisplay.txBaseFemaleTextures[xDisplay.byCharCreationFacing], new Vector2(75, 75),
                                    null, Color.White, 0f, new Vector2(12, 30), 1f, SpriteEffects.None, 0f);
                            }

                            // The palette batch is flushed here and a plain batch is opened.
                            // Facegear and hat layers then draw in their own colours rather than
                            // through the clothing palette.
                            spriteBatch.End();
                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

                            //Draw the back facegear
                            if (xDisplay.xFacegear != null && !xDisplay.xFacegear.abOverHair[xDisplay.byCharCreationFacing])
                            {
                                // v2Final is (75,75) plus the first head offset for this facing in
                                // HatAnimation.dixLibrary, minus (12,30). For an offset of (0,-2)
                                // that gives (63,43). It is passed through Utility.Vector2_ToInts
                                // before drawing.
                                Vector2 v2Final = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] -
                                    new Vector2(12, 30);
                                spriteBatch.Draw(xDisplay.xFacegear.atxTextures[xDisplay.byCharCreationFacing],
                                    Utility.Vector2_ToInts(v2Final),
                                    null, Color.White, 0f, xDisplay.xFacegear.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                            }

                            //Draw the hat, if it's under the hair
                            if (xDisplay.xHat != null && xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).abUnderHair[xDisplay.byCharCreationFacing])
                            {
                                Vector2 v2Final = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] -
                                    new Vector2(12, 30);
                                spriteBatch.Draw(xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).atxTextures[xDisplay.byCharCreationFacing],
                                    Utility.Vector2_ToInts(v2Final),
                                    null, Color.White, 0f, xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                            }

                            //Draw the hair, if it's not double-layered
                            if (xDisplay.xHairdo != null && xDisplay.av4ShaderHairColorFeed != null)
                            {
                                if (xDisplay.xHat == null || !xDisplay.xHat.bDoubleSlot)
                                {
                                    Vector2 v2Final = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] -
                                        new Vector2(12, 30);

                                    // The body was already flushed in its own batch. Overwriting
                                    // the shared effect's ReplacementPalette with the hair colours
                                    // here therefore does not recolour the body.
                                    spriteBatch.End();
                                    Program.GetTheGame().dsxEffects["ColorReplace"].xEffect.Parameters["ReplacementPalette"].SetValue(xDisplay.av4ShaderHairColorFeed);
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

                                    // When the hat obstructs the top and the hairdo has an
                                    // alternate texture for this facing, that alternate is drawn.
                                    // A null alternate falls back to the normal hair texture.
                                    if(xDisplay.xHat == null || !xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).bObstructsTop || xDisplay.xHairdo.atxObstructedAlternatesTopSides[xDisplay.byCharCreationFacing] == null)
                                    {
                                        spriteBatch.Draw(xDisplay.xHairdo.atxTextures[xDisplay.byCharCreationFacing],
                                            Utility.Vector2_ToInts(v2Final),
                                            null, Color.White, 0f, xDisplay.xHairdo.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(xDisplay.xHairdo.atxObstructedAlternatesTopSides[xDisplay.byCharCreationFacing],
                                            Utility.Vector2_ToInts(v2Final),
                                            null, Color.White, 0f, xDisplay.xHairdo.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                                    }

                                    // The hair-palette batch is closed and a plain batch is
                                    // reopened for the remaining layers, which keeps exactly one
                                    // batch open on every path.
                                    spriteBatch.End();
                                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                                }
                            }

                            //Draw the facegear, if it's over the hair
                            if (xDisplay.xFacegear != null && xDisplay.xFacegear.abOverHair[xDisplay.byCharCreationFacing])
                            {
                                Vector2 v2Final = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] -
                                    new Vector2(12, 30);
                                spriteBatch.Draw(xDisplay.xFacegear.atxTextures[xDisplay.byCharCreationFacing], Utility.Vector2_ToInts(v2Final),
                                    null, Color.White, 0f, xDisplay.xFacegear.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                            }

                            //Draw the hat, if it's over the hair
                            if (xDisplay.xHat != null && !xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).abUnderHair[xDisplay.byCharCreationFacing])
                            {
                                Vector2 v2Final = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] -
                                    new Vector2(12, 30);
                                spriteBatch.Draw(xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).atxTextures[xDisplay.byCharCreationFacing],
                                    Utility.Vector2_ToInts(v2Final),
                                    null, Color.White, 0f, xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                            }

                            // Closes the one plain batch that every branch above leaves open.
                            spriteBatch.End();
                        }
                    }
                }

                // Each character badge is prerendered through the helper, which is given only its
                // index in lxCharacterBadges.
                for (int i = 0; i < xGlobalData.xMainMenuData.lxCharacterBadges.Count; i++)
                {
                    _Menu_CharacterSelect_PreRenderCharacterBadge(spriteBatch, i);
                }

                // High-score entries from local roguelike data and from the menu's pending list go
                // through the shared display-view helper. Entries without a display are skipped.
                for (int i = 0; i < xGlobalData.xLocalRoguelikeData.lxHighScoreEntries.Count; i++)
                {
                    if (xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].xDisplay != null)
                    {
                        _RenderMaster_PrerenderDisplayView(xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].xDisplay);
                    }
                }

                for (int i = 0; i < xGlobalData.xMainMenuData.lxHighScoreEntriesToPrerender.Count; i++)
                {
                    if (xGlobalData.xMainMenuData.lxHighScoreEntriesToPrerender[i].xDisplay != null)
                    {
                        _RenderMaster_PrerenderDisplayView(xGlobalData.xMainMenuData.lxHighScoreEntriesToPrerender[i].xDisplay);
                    }
                }

                // The creation display is drawn only when it has a clothing palette, which matches
                // the rule the slot displays follow above.
                if (xGlobalData.xMainMenuData.xCreationDisplay != null && xGlobalData.xMainMenuData.xCreationDisplay.av4ShaderFeed != null)
                {
                    _RenderMaster_PrerenderDisplayView(xGlobalData.xMainMenuData.xCreationDisplay);
                }

                // At any menu level other than Lobby, the method ends here. It first draws the
                // loading-run components a second time in this call, and it skips the shop,
                // players, potion icon, snatchers, reflections, shadows and haze.
                if (xGlobalData.xMainMenuData.enMenuLevel != GlobalData.MainMenu.MenuLevel.Lobby)
                {
                    if (xRenderMaster.xCurrentScreenFade != null && xRenderMaster.xCurrentScreenFade.bUseLoadingText)
                    {
                        foreach (PlayerLoadingRunRenderComponent xRC in xRenderMaster.xCurrentScreenFade.lxRunRCs)
                        {
                            GraphicsDevice.SetRenderTarget(xRC.rt2dCurrentFrame);
                            GraphicsDevice.Clear(Color.Transparent);

                            xRC.PreRender(spriteBatch);

                        }
                    }

                    return;
                }
            }

            // In roguelike mode, the local high-score displays are prerendered outside the menu as
            // well.
            if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike )
            {
                for (int i = 0; i < xGlobalData.xLocalRoguelikeData.lxHighScoreEntries.Count; i++)
                {
                    if (xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].xDisplay != null)
                    {
                        _RenderMaster_PrerenderDisplayView(xGlobalData.xLocalRoguelikeData.lxHighScoreEntries[i].xDisplay);
                    }
                }
            }


            // The hair stylist's preview display is drawn with the same layer sequence as the menu
            // character displays. The clothing palette is applied here without the av4ShaderFeed
            // check that the menu path makes.
            if (xShopMenu.bInMenu)
            {
                // The preview display is dereferenced directly, so it must already exist while the
                // shop menu is open.
                GlobalData.MainMenu.CharacterDisplay xDisplay = xShopMenu.xHairStylistView.xPreviewDisplay;
                GraphicsDevice.SetRenderTarget(xDisplay.rt2dPreRender);
                GraphicsDevice.Clear(Color.Transparent);

                RenderMaster.ChangeClothingSetInShader(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, xDisplay.av4ShaderFeed);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

                if (xDisplay.bIsMale)
                {
                    spriteBatch.Draw(xDisplay.txBaseMaleTextures[xDisplay.byCharCreationFacing], new Vector2(75, 75),
                        null, Color.White, 0f, new Vector2(12, 30), 1f, SpriteEffects.None, 0f);
                }
                else
                {
                    spriteBatch.Draw(xDisplay.txBaseFemaleTextures[xDisplay.byCharCreationFacing], new Vector2(75, 75),
                        null, Color.White, 0f, new Vector2(12, 30), 1f, SpriteEffects.None, 0f);
                }

                // Same split as the menu path: the body batch uses the clothing palette, and the
                // following layers draw without an effect.
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

                //Draw the back facegear
                if (xDisplay.xFacegear != null && !xDisplay.xFacegear.abOverHair[xDisplay.byCharCreationFacing])
                {
                    // Same placement as the menu displays: (63,45) plus the first head offset for
                    // this facing, converted with Vector2_ToInts.
                    Vector2 v2Final = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] -
                        new Vector2(12, 30);
                    spriteBatch.Draw(xDisplay.xFacegear.atxTextures[xDisplay.byCharCreationFacing],
                        Utility.Vector2_ToInts(v2Final),
                        null, Color.White, 0f, xDisplay.xFacegear.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                }

                //Draw the hat, if it's under the hair
                if (xDisplay.xHat != null && xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).abUnderHair[xDisplay.byCharCreationFacing])
                {
                    Vector2 v2Final = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] -
                        new Vector2(12, 30);
                    spriteBatch.Draw(xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).atxTextures[xDisplay.byCharCreationFacing],
                        Utility.Vector2_ToInts(v2Final),
                        null, Color.White, 0f, xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                }

                //Draw the hair, if it's not double-layered
                if (xDisplay.xHairdo != null && xDisplay.av4ShaderHairColorFeed != null)
                {
                    // Hair is skipped under a bDoubleSlot hat, and it needs both a hairdo and a
                    // hair palette.
                    if (xDisplay.xHat == null || !xDisplay.xHat.bDoubleSlot)
                    {
                        Vector2 v2Final = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] -
                            new Vector2(12, 30);

                        // Flushes the plain batch so the hair palette can be set on the shared
                        // effect before a new effect batch begins.
                        spriteBatch.End();
                        Program.GetTheGame().dsxEffects["ColorReplace"].xEffect.Parameters["ReplacementPalette"].SetValue(xDisplay.av4ShaderHairColorFeed);
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

                        // Uses the obstructed top alternate only when the hat obstructs the top
                        // and an alternate exists for this facing.
                        if (xDisplay.xHat == null || !xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).bObstructsTop || xDisplay.xHairdo.atxObstructedAlternatesTopSides[xDisplay.byCharCreationFacing] == null)
                        {
                            spriteBatch.Draw(xDisplay.xHairdo.atxTextures[xDisplay.byCharCreationFacing],
                                Utility.Vector2_ToInts(v2Final),
                                null, Color.White, 0f, xDisplay.xHairdo.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                        }
                        else
                        {
                            spriteBatch.Draw(xDisplay.xHairdo.atxObstructedAlternatesTopSides[xDisplay.byCharCreationFacing],
                                Utility.Vector2_ToInts(v2Final),
                                null, Color.White, 0f, xDisplay.xHairdo.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                        }

                        // Reopens a plain batch so the front facegear and over-hair hat draw
                        // without the palette.
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                    }
                }

                //Draw the facegear, if it's over the hair
                if (xDisplay.xFacegear != null && xDisplay.xFacegear.abOverHair[xDisplay.byCharCreationFacing])
                {
                    Vector2 v2Final = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] -
                        new Vector2(12, 30);
                    spriteBatch.Draw(xDisplay.xFacegear.atxTextures[xDisplay.byCharCreationFacing], Utility.Vector2_ToInts(v2Final),
                        null, Color.White, 0f, xDisplay.xFacegear.av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                }

                //Draw the hat, if it's over the hair
                if (xDisplay.xHat != null && !xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).abUnderHair[xDisplay.byCharCreationFacing])
                {
                    Vector2 v2Final = new Vector2(75, 75) + HatAnimation.dixLibrary[xDisplay.byCharCreationFacing].av2Offsets[0] -
                        new Vector2(12, 30);
                    spriteBatch.Draw(xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).atxTextures[xDisplay.byCharCreationFacing],
                        Utility.Vector2_ToInts(v2Final),
                        null, Color.White, 0f, xDisplay.xHat.GetCurrentSet(xDisplay.xHairdo.enItemType).av2RenderOffsets[xDisplay.byCharCreationFacing], 1f, SpriteEffects.None, 0f);
                }

                // Closes the single plain batch left open by the hair step or by the batch opened
                // after the body.
                spriteBatch.End();

                
            }

            // The boss presentation is given only the sprite batch and handles its own target
            // setup.
            if (xRenderMaster.xBossPresentation != null)
            {
                xRenderMaster.xBossPresentation.PreRender(spriteBatch);
            }
            
            // Each player's render component is reset with SetSupposedFinalTarget(null) before
            // PreRender. Players without a render component are skipped.
            foreach (PlayerView xPlayer in dixPlayers.Values)
            {
                if (xPlayer.xEntity.xRenderComponent != null)
                {
                    xPlayer.xEntity.xRenderComponent.SetSupposedFinalTarget(null);
                    xPlayer.xEntity.xRenderComponent.PreRender(spriteBatch);

                    // For glow, the player's silhouette is drawn into a separate opaque-shape
                    // target. The player glow passes Blue then Red scaled by fThreshold, and the
                    // weapon glow swaps the two. With fThreshold 0.5, Color.Red * 0.5 is about
                    // (127,0,0,127), because the multiply scales alpha as well.
                    if (xPlayer.xEntity.xRenderComponent.xGlow.bIsActive)
                    {
                        GraphicsDevice.SetRenderTarget(xPlayer.xEntity.xRenderComponent.rt2dCurrentFrameOpaquePlayerShape);
                        GraphicsDevice.Clear(Color.Transparent);

                        xPlayer.xEntity.xRenderComponent.PreGlowRender(spriteBatch, Color.Blue, Color.Red * xPlayer.xEntity.xRenderComponent.xGlow.fThreshold);
                    }

                    if (xPlayer.xEntity.xRenderComponent.xWeaponGlow.bIsActive)
                    {
                        // The weapon silhouette has its own target,
                        // rt2dCurrentFrameOpaqueWeaponShape, so player and weapon glows can both
                        // be active without overwriting each other.
                        GraphicsDevice.SetRenderTarget(xPlayer.xEntity.xRenderComponent.rt2dCurrentFrameOpaqueWeaponShape);
                        GraphicsDevice.Clear(Color.Transparent);

                        xPlayer.xEntity.xRenderComponent.PreGlowRender(spriteBatch, Color.Red * xPlayer.xEntity.xRenderComponent.xWeaponGlow.fThreshold, Color.Blue);
                    }
                }
            }

            // Entries in DebugKing.lxFakePlayers get the same reset and PreRender, with no null
            // check on the render component and no glow silhouettes.
            foreach(PlayerView xPlayer in DebugKing.lxFakePlayers)
            {
                xPlayer.xEntity.xRenderComponent.SetSupposedFinalTarget(null);
                xPlayer.xEntity.xRenderComponent.PreRender(spriteBatch);
            }

            // The in-game menu's player preview is prerendered only while it exists.
            if (xInGameMenu.xPlayerPreview != null)
            {
                xInGameMenu.xPlayerPreview.SetSupposedFinalTarget(null);
                xInGameMenu.xPlayerPreview.PreRender(spriteBatch);
            }

            // The potion icon is rebuilt only on request. The flag is cleared at the end, so one
            // request causes one rebuild.
            if (ItemDescription.ReRenderPotionIcon)
            {
                // A 22x22 target is created once and then reused. All three potion item
                // descriptions point their display image at it, so drawing into it updates those
                // icons everywhere they are shown.
                if (ItemDescription.rt2dPotionIcon == null)
                {
                    ItemDescription.rt2dPotionIcon = new RenderTarget2D(Program.game.GraphicsDevice, 22, 22);
                }

                ItemCodex.GetItemDescription(ItemCodex.ItemTypes._Usable_PotionSingle).txDisplayImage = ItemDescription.rt2dPotionIcon;
                ItemCodex.GetItemDescription(ItemCodex.ItemTypes._Usable_PotionDuo).txDisplayImage = ItemDescription.rt2dPotionIcon;
                ItemCodex.GetItemDescription(ItemCodex.ItemTypes._Usable_PotionTrio).txDisplayImage = ItemDescription.rt2dPotionIcon;

                GraphicsDevice.SetRenderTarget(ItemDescription.rt2dPotionIcon);
                GraphicsDevice.Clear(Color.Transparent);
                // The stencil with txPotionIconMask is begun inside the batch and ended before the
                // batch closes, which clips every potion draw to the mask.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,
                    null, null);

                _RenderMaster_BeginStencil(RenderMaster.txPotionIconMask, Vector2.Zero);

                // One slot is drawn per iMaxPotions. lxEquippedPotions is indexed directly, so it
                // must hold at least that many entries.
                for (int i = 0; i < CAS.LocalPlayer.xInventory.iMaxPotions; i++)
                {
                    Inventory.EquippedPotion xPot = CAS.LocalPlayer.xInventory.lxEquippedPotions[i];
                    Texture2D txGlassShader = HudRenderComponent.txPotion_FillIndicator;
                    // Owning the gilded flasks key item swaps the glass overlay for the golden
                    // version.
                    if (CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_GildedFlasks))
                    {
                        txGlassShader = HudRenderComponent.txPotion_FillIndicator_Golden;
                    }

                    Texture2D txFillShader = HudRenderComponent.txPotion_FillIndicator_Fill;
                    if (xPot.enType == ItemCodex.ItemTypes.Null)
                    {
                        txFillShader = ItemCodex.GetItemDescription(xPot.enType).txDisplayImage;
                    }

                    Vector2 v2Coord;
                    // Slot positions depend on the potion count. With three potions, slot 0 is
                    // (11,11)+(2,0)+(-9,-11)=(4,0), slot 1 is (0,3) and slot 2 is (8,4). With one
                    // potion, slot 0 is (5,2). With two, the slots are (6,0) and (2,3).
                    if (i == 0)
                    {
                        v2Coord = new Vector2(11, 11);
                        if (CAS.LocalPlayer.xInventory.iMaxPotions == 1)
                        {
                            v2Coord += new Vector2(3, 2);
                        }
                        else if (CAS.LocalPlayer.xInventory.iMaxPotions == 2)
                        {
                            v2Coord += new Vector2(4, 0);
                        }
                        else if (CAS.LocalPlayer.xInventory.iMaxPotions == 3)
                        {
                            v2Coord += new Vector2(2, 0);
                        }
                    }
                    else if (i == 1)
                    {
                        v2Coord = new Vector2(7, 14);
                        if (CAS.LocalPlayer.xInventory.iMaxPotions == 2)
                        {
                            v2Coord += new Vector2(4, 0);
                        }
                        else if (CAS.LocalPlayer.xInventory.iMaxPotions == 3)
                        {
                            v2Coord += new Vector2(2, 0);
                        }
                    }
                    else
                    {
                        v2Coord = new Vector2(15, 15);
                        v2Coord += new Vector2(2, 0);
                    }

                    // This shift applies to every slot and moves the layout into the 22x22
                    // target's coordinates.
                    v2Coord += new Vector2(-9, -11);

                    // Fluid is drawn only for equipped slots. The glass is drawn for every slot,
                    // so an empty slot shows only the glass.
                    if (xPot.enType != ItemCodex.ItemTypes.Null)
                    {
                        // The colour defaults to the red that health potions also use, which
                        // covers any type not matched below. The recharging check comes first, so
                        // a recharging potion is shown as faint grey whatever its type.
                        Color clrFluid = new Color(236, 39, 39);

                        if (xLocalPlayer.xInventory.lxPotionsRecharging.Contains(xPot))
                        {
                            clrFluid = Color.LightGray * 0.4f;
                        }
                        else if (xPot.enType == ItemCodex.ItemTypes._PotionType_Damage)
                        {
                            clrFluid = new Color(83, 151, 255);
                        }
                        else if (xPot.enType == ItemCodex.ItemTypes._PotionType_Arrow)
                        {
                            clrFluid = new Color(202, 108, 75);
                        }
                        else if (xPot.enType == ItemCodex.ItemTypes._PotionType_Spirit)
                        {
                            clrFluid = new Color(154, 131, 255);
                        }
                        else if (xPot.enType == ItemCodex.ItemTypes._PotionType_Wealth)
                        {
                            clrFluid = new Color(255, 171, 22);
                        }
                        else if (xPot.enType == ItemCodex.ItemTypes._PotionType_Speed)
                        {
                            clrFluid = new Color(129, 247, 84);
                        }
                        else if (xPot.enType == ItemCodex.ItemTypes._PotionType_Chicken)
                        {
                            clrFluid = new Color(242, 242, 242);
                        }
                        else if (xPot.enType == ItemCodex.ItemTypes._PotionType_Crit)
                        {
                            clrFluid = new Color(255, 114, 24);
                        }
                        else if (xPot.enType == ItemCodex.ItemTypes._PotionType_Loot)
                        {
                            clrFluid = new Color(134, 70, 56);
                        }
                        else if (xPot.enType == ItemCodex.ItemTypes._PotionType_Health)
                        {
                            clrFluid = new Color(236, 39, 39);
                        }
                        else if (xPot.enType == ItemCodex.ItemTypes._PotionType_Lightning)
                        {
                            clrFluid = new Color(179, 244, 254);
                        }
                        else if (xPot.enType == ItemCodex.ItemTypes.Null)
                        {
                            clrFluid = Color.Transparent;
                        }
                        spriteBatch.Draw(txFillShader, v2Coord, null, clrFluid);
                    }

                    // The glass is drawn after the fluid so that it overlays it.
                    spriteBatch.Draw(txGlassShader, v2Coord, null, Color.White);
                }

                // The stencil is closed before the batch ends, matching the order in which they
                // were opened.
                _RenderMaster_EndStencil();

                spriteBatch.End();

                // Clearing the flag stops the icon from being rebuilt every call until another
                // request sets it.
                ItemDescription.ReRenderPotionIcon = false;
            }

            // Snatchers are handled first-in first-out, and each is removed after its
            // SnatchRender. Because Count is checked on every pass, snatchers added during
            // SnatchRender are also handled in this call.
            while (xRenderMaster.lxTextureSnatchers.Count > 0)
            {
                xRenderMaster.lxTextureSnatchers[0].xParentComponent.SnatchRender(xRenderMaster.lxTextureSnatchers[0],
                    GraphicsDevice, spriteBatch);

                xRenderMaster.lxTextureSnatchers.RemoveAt(0);
            }

            // Reflections are built in two stages: a surface mask, cleared to red and drawn
            // through RenderAsColor, then reflected sprites. During a playfield pass transition,
            // each stage is drawn twice, with iCurrentPass set to 0 and then 1, into separate
            // first and second targets that MergePlayfields combines into the merged target.
            if (!_bLowEffects && xRenderMaster.xReflections != null)
            {
                // RenderMaster.iCurrentPass is set before each pass and reset to 0 afterwards, so
                // it reads 0 outside this block.
                RenderMaster.iCurrentPass = 0;

                if (xRenderMaster.xPlayfieldPassTransition == null)
                {
                    GraphicsDevice.SetRenderTarget(RenderMaster.ReflectionControl.rt2dSurfacesMerged);
                }
                else
                {
                    GraphicsDevice.SetRenderTarget(RenderMaster.ReflectionControl.rt2dSurfacesFirstPass);
                }
                GraphicsDevice.Clear(Color.Red);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,
                    null, dsxEffects["RenderAsColor"].xEffect);
                xRenderMaster.xReflections.RenderStencilList(spriteBatch);
                spriteBatch.End();

                // The second surface pass goes into its own target, and the merged result lands in
                // rt2dSurfacesMerged, the same target the single-pass path fills.
                if (xRenderMaster.xPlayfieldPassTransition != null)
                {
                    GraphicsDevice.SetRenderTarget(RenderMaster.ReflectionControl.rt2dSurfacesSecondPass);
                    GraphicsDevice.Clear(Color.Red);

                    RenderMaster.iCurrentPass = 1;
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,
                        null, dsxEffects["RenderAsColor"].xEffect);
                    xRenderMaster.xReflections.RenderStencilList(spriteBatch);
                    spriteBatch.End();

                    xRenderMaster.xPlayfieldPassTransition.MergePlayfields(GraphicsDevice, spriteBatch, RenderMaster.ReflectionControl.rt2dSurfacesFirstPass, RenderMaster.ReflectionControl.rt2dSurfacesSecondPass, RenderMaster.ReflectionControl.rt2dSurfacesMerged);

                    RenderMaster.iCurrentPass = 0;
                }

                // The allowed-shadows target is drawn in red through DiscardOpaque onto whichever
                // target is bound after the surface passes.
                if (!_bLowEffects && xRenderMaster.xShadowLayerControl != null && xRenderMaster.xShadowLayerControl.rt2dAllowShadows != null)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,
                       null, dsxEffects["DiscardOpaque"].xEffect);

                    spriteBatch.Draw(xRenderMaster.xShadowLayerControl.rt2dAllowShadows, Vector2.Zero, null, Color.Red);

                    spriteBatch.End();
                }

                RenderMaster.iCurrentPass = 0;

                // The sprite stage follows the same single-pass or two-pass pattern as the
                // surfaces, but each of its targets is cleared to transparent instead of red.
                if (xRenderMaster.xPlayfieldPassTransition == null)
                {
                    GraphicsDevice.SetRenderTarget(RenderMaster.ReflectionControl.rt2dSpritesMerged);
                }
                else
                {
                    GraphicsDevice.SetRenderTarget(RenderMaster.ReflectionControl.rt2dSpritesFirstPass);
                }
                GraphicsDevice.Clear(Color.Transparent);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,
                    null);

                // Every sorted render component gets ReflectionRender, in the list's existing
                // order.
                for (int i = 0; i < xRenderMaster.lxSortedRenderComponents.Count; i++)
                {
                    xRenderMaster.lxSortedRenderComponents[i].ReflectionRender(spriteBatch);
                }

                spriteBatch.End();

                if (xRenderMaster.xPlayfieldPassTransition != null)
                {
                    GraphicsDevice.SetRenderTarget(RenderMaster.ReflectionControl.rt2dSpritesSecondPass);
                    GraphicsDevice.Clear(Color.Transparent);

                    RenderMaster.iCurrentPass = 1;
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,
                        null);

                    for (int i = 0; i < xRenderMaster.lxSortedRenderComponents.Count; i++)
                    {
                        xRenderMaster.lxSortedRenderComponents[i].ReflectionRender(spriteBatch);
                    }

                    spriteBatch.End();

                    // Merges the two sprite passes into rt2dSpritesMerged, so later code sees one
                    // merged target in both cases.
                    xRenderMaster.xPlayfieldPassTransition.MergePlayfields(GraphicsDevice, spriteBatch, RenderMaster.ReflectionControl.rt2dSpritesFirstPass, RenderMaster.ReflectionControl.rt2dSpritesSecondPass, RenderMaster.ReflectionControl.rt2dSpritesMerged);

                    RenderMaster.iCurrentPass = 0;
                }

                // Runs last, after both the merged surface target and the merged sprite target
                // have been filled for this call.
                xRenderMaster.xReflections.PreRender(GraphicsDevice, spriteBatch);
            }

            // Shadow layers are prerendered only when effects are not reduced, a shadow layer
            // controller exists, and at least one layer is registered.
            if (!_bLowEffects && xRenderMaster.xShadowLayerControl != null && xRenderMaster.dilxShadowLayers.Count > 0)
            {
                xRenderMaster.xShadowLayerControl.PreRender(GraphicsDevice, spriteBatch, xRenderMaster.dilxShadowLayers);
            }

            // The haze distortion prerender is skipped when no haze areas are registered.
            if (!_bLowEffects && xRenderMaster.xDistortions != null && xRenderMaster.xDistortions.lxAreasOfHaze.Count>0)
            {
                xRenderMaster.xDistortions.PreRenderHazeArea(GraphicsDevice, spriteBatch);
            }
        }

        #endregion
    }
}
