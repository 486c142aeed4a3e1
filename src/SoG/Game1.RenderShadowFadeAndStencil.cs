/*
 * Draws the lighting overlays, the screen fade with its loading screen, and stencil masks for a
 * sprite-batch renderer that works on a 640x360 screen area. The Prerender methods draw
 * darkness-map sprites and dynamic lights into off-screen render targets and then switch back to
 * the back buffer. The Render methods are called while a sprite batch is open: they end it,
 * composite the prepared shadow map through the "ShadowOverlay" effect, and reopen a plain batch.
 * The BeginStencil variants save the device's blend and depth-stencil states in RenderMaster
 * statics, reset the stencil, draw a mask, and leave a batch open that EndStencil later replaces.
 */
using System;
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
        /// <summary>
        /// For each local darkness area, builds a light map in that area's own render target, with
        /// darkness sprites placed relative to the area's top-left corner.
        /// </summary>
        public void _RenderMaster_PrerenderShadowOverlayMk2_LocalDarkness()
        {
            // With LowEffects on, nothing is drawn or cleared, so each area's target keeps
            // whatever it last held.
            if (LowEffects)
            {
                return;
            }
            foreach (RenderMaster.LocalDarkness xDarkness in xRenderMaster.lxLocalDarknessAreas)
            {
                Rectangle recIntersection = xDarkness.GetModifiedRectangle();
                // An empty modified rectangle skips the area entirely; its target is not cleared
                // or redrawn this frame.
                if (recIntersection == Rectangle.Empty)
                {
                    continue;
                }
                GraphicsDevice.SetRenderTarget(xDarkness.rt2dDarknessMap);
                // Clearing to transparent means pixels that no sprite or light covers stay fully
                // transparent in the darkness map.
                GraphicsDevice.Clear(Color.Transparent);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone);
                foreach (Level.BackgroundSprites xSprite in xLevelMaster.xCurrentLevel.lxDarknessMaps)
                {
                    // Only the sprite's position point is tested, so a sprite whose position lies
                    // outside the area is skipped even if its scaled texture reaches into it.
                    if (xDarkness.recArea.Contains(Utility.Vector2ToPoint(xSprite.v2Pos)))
                    {
                        // Offset example: a sprite at (500,300) in an area whose rectangle starts
                        // at (400,200) is drawn at (100,100), at twice the texture size.
                        spriteBatch.Draw(xSprite.txTexture, xSprite.v2Pos - new Vector2(xDarkness.recArea.Left, xDarkness.recArea.Top), null, Color.White, 0f, Vector2.Zero, 2f, SpriteEffects.None, 0f);
                    }
                }
                for (int i = 0; i < xRenderMaster.lxDynamicLights.Count; i++)
                {
                    // Lights are filtered by their transform position, using the same
                    // point-in-rectangle test as the sprites.
                    if (!xDarkness.recArea.Contains(Utility.Vector2ToPoint(xRenderMaster.lxDynamicLights[i].xTransform.v2Pos)))
                        continue;
                    xRenderMaster.lxDynamicLights[i].Render(spriteBatch);
                }
                if (xDarkness.bUsePersonalLight)
                {
                    foreach (PlayerView xView in dixPlayers.Values)
                    {
                        // The personal light sits 5 pixels above each player and is placed
                        // relative to the camera, not to the area; origin (100,100) is the texture
                        // pixel that lands on that point.
                        spriteBatch.Draw(xRenderMaster.dstxLightSources["OmniLightRad100"], xView.xEntity.xTransform.v2Pos + new Vector2(0f, -5f) - xCamera.v2TopLeft, null, Color.White, 0f, new Vector2(100f, 100f), 1f, SpriteEffects.None, 0f);
                    }
                }

                spriteBatch.End();
            }
            // The back buffer is restored once after the loop, which also happens when there are
            // no darkness areas.
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Builds the full-screen light map in rt2dShadowMap, with every darkness sprite and every
        /// dynamic light drawn relative to the camera and no area filtering.
        /// </summary>
        public void _RenderMaster_PrerenderShadowOverlayMk2()
        {
            if (LowEffects)
            {
                return;
            }
            GraphicsDevice.SetRenderTarget(rt2dShadowMap);
            GraphicsDevice.Clear(Color.Transparent);
            // The trailing null leaves the batch on its default effect, so the shadow effect is
            // applied only when the map is composited.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null);
            foreach (Level.BackgroundSprites xSprite in xLevelMaster.xCurrentLevel.lxDarknessMaps)
            {
                spriteBatch.Draw(xSprite.txTexture, xSprite.v2Pos - xCamera.v2TopLeft, null, Color.White, 0f, Vector2.Zero, 2f, SpriteEffects.None, 0f);
            }
            for (int i = 0; i < xRenderMaster.lxDynamicLights.Count; i++)
            {
                xRenderMaster.lxDynamicLights[i].Render(spriteBatch);
            }
            spriteBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Must be called while spriteBatch is open, since its first step ends that batch;
        /// rt2dShadowMap should already have been filled this frame by the Mk2 prerender.
        /// </summary>
        public void _RenderMaster_RenderShadowOverlayMk2()
        {
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["ShadowOverlay"].xEffect);
            // The map is tinted with the level's cDark colour, so the level decides the colour and
            // strength of its darkness.
            spriteBatch.Draw(rt2dShadowMap, Vector2.Zero, null, xLevelMaster.xCurrentLevel.cDark);
            spriteBatch.End();
            // Reopens an AlphaBlend, PointClamp batch with the default depth state so the caller
            // can keep drawing.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
        }

        /// <summary>
        /// Applies the ShadowOverlay effect while drawing into the map, and also adds a light for
        /// every player.
        /// </summary>
        public void _RenderMaster_PrerenderShadowOverlay()
        {
            GraphicsDevice.SetRenderTarget(rt2dShadowMap);
            GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["ShadowOverlay"].xEffect);
            foreach (Level.BackgroundSprites xSprite in xLevelMaster.xCurrentLevel.lxDarknessMaps)
            {
                spriteBatch.Draw(xSprite.txTexture, xSprite.v2Pos - xCamera.v2TopLeft, null, Color.White, 0f, Vector2.Zero, 2f, SpriteEffects.None, 0f);
            }
            for (int i = 0; i < xRenderMaster.lxDynamicLights.Count; i++)
            {
                xRenderMaster.lxDynamicLights[i].Render(spriteBatch);
            }
            foreach (PlayerView xView in dixPlayers.Values)
            {
                // Player lights sit 20 pixels above the entity in world coordinates with no camera
                // offset, scaled 2.5 times about texture pixel (100,100).
                spriteBatch.Draw(xRenderMaster.dstxLightSources["OmniLightRad100"], xView.xEntity.xTransform.v2Pos + new Vector2(0f, -20f), null, Color.White, 0f, new Vector2(100f, 100f), 2.5f, SpriteEffects.None, 0f);
            }
            spriteBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        public void _RenderMaster_RenderShadowOverlay()
        {
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, Program.GetTheGame().dsxEffects["ShadowOverlay"].xEffect);
            // Drawn with plain white, unlike the Mk2 composite, which tints with the level's cDark
            // colour.
            spriteBatch.Draw(rt2dShadowMap, Vector2.Zero, null, Color.White);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
        }

        /// <summary>
        /// Draws inside the caller's open batch and returns at once when no fade is active.
        /// </summary>
        public void _RenderMaster_RenderFade()
        {
            if (xRenderMaster.xCurrentScreenFade == null)
                return;
            // The fade alpha scales opaque black, for example 0.5 gives half-transparent black
            // over the whole camera screen.
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, xCamera.iScreenWidth, xCamera.iScreenHeight), Color.Black * xRenderMaster.xCurrentScreenFade.fAlpha);

            if (xRenderMaster.xCurrentScreenFade.bUseLoadingText)
            {
                // Uses the first run component's alpha for the loading text, so a fade with
                // bUseLoadingText needs at least one entry in lxRunRCs.
                spriteBatch.Draw(RenderMaster.txLoading, new Vector2(225, 192), null, Color.White * xRenderMaster.xCurrentScreenFade.lxRunRCs[0].fAlpha);
                spriteBatch.End();
                // Ending and reopening the batch draws everything queued so far before the run
                // components render.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

                // Render the loading thingies and it's feet.
                for (int i = 0; i < xRenderMaster.xCurrentScreenFade.lxRunRCs.Count; i++)
                {
                    // Load progress is looked up by each owner's connection identifier; a value of
                    // 100 or more marks that player as loaded.
                    int iLoadProgress = xLevelMaster.xZoningHelper.GetLoadInPlayer(xRenderMaster.xCurrentScreenFade.lxRunRCs[i].xOwnerObject.Owner.iConnectionIdentifier);
                    // Runners step 40 pixels left per index at y 178, for example x 324, 284 and
                    // 244 for indices 0, 1 and 2.
                    xRenderMaster.xCurrentScreenFade.lxRunRCs[i].Render(spriteBatch, new Vector2(324 - (40 * i), 178));
                    // Render the loaded sprite against the feet.
                    if (iLoadProgress >= 100)
                    {
                        // The ok icon is drawn at the runner's position plus (5,-31) with origin
                        // (11,21); for index 0 that point is (329,147). It fades with that
                        // runner's alpha.
                        spriteBatch.Draw(RenderMaster.txLoadingOk, new Vector2(324 - (40 * i), 178) + new Vector2(5, -31), null, Color.White * xRenderMaster.xCurrentScreenFade.lxRunRCs[i].fAlpha, 0f, new Vector2(11, 21), 1f, SpriteEffects.None, 0f);
                    }
                }
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

                // Render the loading tips.
                float fTipAlpha = xRenderMaster.xCurrentScreenFade.lxRunRCs[0].fAlpha;
                // The defaults are the Reg7 font and 12-pixel lines; a translated tip switches to
                // the "InMenuDescription" category font with 18-pixel lines, but only when that
                // category exists.
                SpriteFont fontTip = FontManager.Reg7;
                int iHeight = 12;
                if (xLevelMaster.xZoningHelper.bCurrentLoadingTipTranslated)
                {
                    if (FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription"))
                    {
                        fontTip = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
                        iHeight = 18;
                    }
                }
                for (int i = 0; i < xLevelMaster.xZoningHelper.lsLoadingTips.Count; i++)
                {
                    // Each tip is centred on x 320 because its origin is half its measured size;
                    // lines go down from y 300, for example 300, 318 and 336 with 18-pixel lines.
                    // The teal outline is scaled by 0.35 and by the tip alpha.
                    _RenderMaster_RenderTextWithOutline(fontTip, xLevelMaster.xZoningHelper.lsLoadingTips[i], new Vector2(320, 300 + (iHeight * i)), Utility.Vector2_ToInts(fontTip.MeasureString(xLevelMaster.xZoningHelper.lsLoadingTips[i]) / 2f), 1f, Color.White * fTipAlpha, Color.Teal * 0.35f * fTipAlpha, false);
                }
            }
        }

        /// <summary>
        /// Masks later drawing with a screen-space rectangle. It must be paired with EndStencil
        /// before any other BeginStencil call, because a second call would save the stencil states
        /// it set as the "old" ones.
        /// </summary>
        public void _RenderMaster_BeginStencil(Rectangle recStencilArea)
        {
            spriteBatch.End();
            RenderMaster.oldBlendState = graphics.GraphicsDevice.BlendState;
            RenderMaster.oldStencilState = graphics.GraphicsDevice.DepthStencilState;
            graphics.GraphicsDevice.BlendState = RenderMaster.maskStencilBlendState;
            graphics.GraphicsDevice.DepthStencilState = RenderMaster.maskDepthState01;
            // A new state object is built on each call; it always passes and replaces with
            // reference 0, so the full 640x360 quad sets the stencil there to 0 and clears
            // leftovers from earlier masks.
            DepthStencilState yStencilMaskLow = new DepthStencilState();
            yStencilMaskLow.StencilFunction = CompareFunction.Always;
            yStencilMaskLow.StencilEnable = true;
            yStencilMaskLow.ReferenceStencil = 0;
            yStencilMaskLow.StencilPass = StencilOperation.Replace;
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp, yStencilMaskLow, null, Program.game.dsxEffects["OpaqueOnly"].xEffect);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), Color.White);
            spriteBatch.End();

            // The mask shape is then written with maskDepthState01; its stencil settings, defined
            // in RenderMaster, decide what the mask leaves in the buffer.
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp, RenderMaster.maskDepthState01, null);
            spriteBatch.Draw(RenderMaster.txNoTex, recStencilArea, Color.Black);
            spriteBatch.End();
            graphics.GraphicsDevice.BlendState = RenderMaster.oldBlendState;
            // Later draws use maskDepthState02, which tests against the mask just written, while
            // the blend state goes back to the saved one.
            graphics.GraphicsDevice.DepthStencilState = RenderMaster.maskDepthState02;
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.oldBlendState, SamplerState.PointClamp, RenderMaster.maskDepthState02, null);
        }

        /// <summary>
        /// With a zero camera offset, the texture position is taken as screen coordinates.
        /// </summary>
        public void _RenderMaster_BeginStencil(Texture2D txStencilTexture, Vector2 v2TopLeftPosition)
        {
            _RenderMaster_BeginStencil(txStencilTexture, v2TopLeftPosition, Vector2.Zero);
        }

        public void _RenderMaster_BeginStencil(Texture2D txStencilTexture, Vector2 v2TopLeftPosition, Vector2 v2CameraTopLeft)
        {
            spriteBatch.End();
            RenderMaster.oldBlendState = graphics.GraphicsDevice.BlendState;
            RenderMaster.oldStencilState = graphics.GraphicsDevice.DepthStencilState;
            graphics.GraphicsDevice.BlendState = RenderMaster.maskStencilBlendState;
            graphics.GraphicsDevice.DepthStencilState = RenderMaster.maskDepthState01;
            DepthStencilState yStencilMaskLow = new DepthStencilState();
            yStencilMaskLow.StencilFunction = CompareFunction.Always;
            yStencilMaskLow.StencilEnable = true;
            yStencilMaskLow.ReferenceStencil = 0;
            yStencilMaskLow.StencilPass = StencilOperation.Replace;
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp, yStencilMaskLow, null, Program.game.dsxEffects["OpaqueOnly"].xEffect);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), Color.White);
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp, RenderMaster.maskDepthState01, null, dsxEffects["OpaqueOnly"].xEffect);
            // The camera offset is subtracted before the integer conversion, for example (500,300)
            // with camera (400,200) places the mask texture at (100,100).
            spriteBatch.Draw(txStencilTexture, Utility.Vector2_ToInts(v2TopLeftPosition - v2CameraTopLeft), Color.Black);
            spriteBatch.End();
            graphics.GraphicsDevice.BlendState = RenderMaster.oldBlendState;
            graphics.GraphicsDevice.DepthStencilState = RenderMaster.maskDepthState02;
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.oldBlendState, SamplerState.PointClamp, RenderMaster.maskDepthState02, null);
        }

        public void _RenderMaster_BeginStencil(Vector2 v2CircleOrigin, float fCircleRadius)
        {
            spriteBatch.End();
            RenderMaster.oldBlendState = graphics.GraphicsDevice.BlendState;
            RenderMaster.oldStencilState = graphics.GraphicsDevice.DepthStencilState;
            graphics.GraphicsDevice.BlendState = RenderMaster.maskStencilBlendState;
            graphics.GraphicsDevice.DepthStencilState = RenderMaster.maskDepthState01;
            // Like the other overloads, this one resets the stencil over the full screen first,
            // so values left by earlier stencil draws do not stay in the buffer.
            DepthStencilState yStencilMaskLow = new DepthStencilState();
            yStencilMaskLow.StencilFunction = CompareFunction.Always;
            yStencilMaskLow.StencilEnable = true;
            yStencilMaskLow.ReferenceStencil = 0;
            yStencilMaskLow.StencilPass = StencilOperation.Replace;
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp, yStencilMaskLow, null, Program.game.dsxEffects["OpaqueOnly"].xEffect);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), Color.White);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp, RenderMaster.maskDepthState01, null, dsxEffects["OpaqueOnly"].xEffect);
            // txCircleRad150 is drawn about its (150,150) origin, so a radius of 75 gives scale
            // 0.5; the circle origin is used as given, with no camera offset.
            float fScale = fCircleRadius / 150f;
            spriteBatch.Draw(RenderMaster.txCircleRad150, v2CircleOrigin, null, Color.Black, 0f, new Vector2(150f, 150f), fScale, SpriteEffects.None, 0f);
            spriteBatch.End();
            graphics.GraphicsDevice.BlendState = RenderMaster.oldBlendState;
            graphics.GraphicsDevice.DepthStencilState = RenderMaster.maskDepthState02;
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.oldBlendState, SamplerState.PointClamp, RenderMaster.maskDepthState02, null);
        }

        /// <summary>
        /// Does the save and stencil-reset half of BeginStencil, then leaves a mask-writing batch
        /// open so the caller can draw any mask shapes before calling a CustomPartB method.
        /// </summary>
        public void _RenderMaster_BeginStencil_CustomPartA()
        {
            spriteBatch.End();
            RenderMaster.oldBlendState = graphics.GraphicsDevice.BlendState;
            RenderMaster.oldStencilState = graphics.GraphicsDevice.DepthStencilState;
            graphics.GraphicsDevice.BlendState = RenderMaster.maskStencilBlendState;
            graphics.GraphicsDevice.DepthStencilState = RenderMaster.maskDepthState01;
            DepthStencilState yStencilMaskLow = new DepthStencilState();
            yStencilMaskLow.StencilFunction = CompareFunction.Always;
            yStencilMaskLow.StencilEnable = true;
            yStencilMaskLow.ReferenceStencil = 0;
            yStencilMaskLow.StencilPass = StencilOperation.Replace;
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp, yStencilMaskLow, null, Program.game.dsxEffects["OpaqueOnly"].xEffect);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(0, 0, 640, 360), Color.White);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp, RenderMaster.maskDepthState01, null, dsxEffects["OpaqueOnly"].xEffect);
        }

        /// <summary>
        /// Ends the caller's mask batch and opens the content batch with maskDepthState02, the same
        /// final state the built-in BeginStencil overloads use.
        /// </summary>
        public void _RenderMaster_BeginStencil_CustomPartB(Effect xEffect = null)
        {
            spriteBatch.End();
            graphics.GraphicsDevice.BlendState = RenderMaster.oldBlendState;
            graphics.GraphicsDevice.DepthStencilState = RenderMaster.maskDepthState02;
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.oldBlendState, SamplerState.PointClamp, RenderMaster.maskDepthState02, null);
        }

        /// <summary>
        /// Same as CustomPartB, but uses maskDepthState03_InvertedStencil, whose stencil test in
        /// RenderMaster sets which side of the mask later draws pass on.
        /// </summary>
        public void _RenderMaster_BeginStencil_CustomPartB_Inverted(Effect xEffect = null)
        {
            spriteBatch.End();
            graphics.GraphicsDevice.BlendState = RenderMaster.oldBlendState;
            graphics.GraphicsDevice.DepthStencilState = RenderMaster.maskDepthState03_InvertedStencil;
            spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.oldBlendState, SamplerState.PointClamp, RenderMaster.maskDepthState03_InvertedStencil, null);
        }

        public void _RenderMaster_EndStencil()
        {
            spriteBatch.End();
            // Restores the depth-stencil state saved by the last BeginStencil, but reopens with
            // AlphaBlend rather than the saved blend state.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, RenderMaster.oldStencilState, null);
        }

        /// <summary>
        /// Gives the render component its own 36-entry colour-replacement palette taken from the
        /// player's clothing colours. It returns without changes when the player has no clothing
        /// colours.
        /// </summary>
        public void _RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent(PlayerView xView, AnimatedRenderComponent xRC)
        {
            if (xView.xEntity.xRenderComponent.av4ClothingColors == null)
                return;

            // A new array is made on each call, so the component does not share the entity's
            // palette array.
            xRC.av4ColorReplace = new Vector4[36];

            // Copy in the clothing palette
            if (xView.xEquipment.DisplayWeapon != null)
            {
                // When a weapon is shown, its first four palette colours overwrite slots 32 to 35
                // in the entity's own clothing array before the copy is made.
                xView.xEntity.xRenderComponent.av4ClothingColors[32] = xView.xEquipment.DisplayWeapon.av4WeaponPalette[0];
                xView.xEntity.xRenderComponent.av4ClothingColors[33] = xView.xEquipment.DisplayWeapon.av4WeaponPalette[1];
                xView.xEntity.xRenderComponent.av4ClothingColors[34] = xView.xEquipment.DisplayWeapon.av4WeaponPalette[2];
                xView.xEntity.xRenderComponent.av4ClothingColors[35] = xView.xEquipment.DisplayWeapon.av4WeaponPalette[3];
            }
            // The loop needs av4ClothingColors to hold at least 36 entries.
            for (int i = 0; i < 36; i++)
            {
                xRC.av4ColorReplace[i] = xView.xEntity.xRenderComponent.av4ClothingColors[i];
            }
        }

        public void _RenderMaster_SequenceOutput()
        {
        }
    }
}
