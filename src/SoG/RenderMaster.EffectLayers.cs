/*
 * Nested RenderMaster helpers that build off-screen layers for local darkness, heat-haze
 * distortion, reflections and shadows. Each class owns or shares render targets: a pre-render
 * method fills them earlier in the frame, and a later Render call (or the caller) composites the
 * result onto the active batch. Reflections and shadows use the same two-pass pattern: draw a
 * surface layer with maskStencilBlendState and maskDepthState01 through an "OpaqueOnly" effect,
 * then draw content with maskDepthState02. Those passes save device state into RenderMaster's
 * shared oldBlendState and oldStencilState fields, and the distortion pass reads oldStencilState,
 * so call order between the controls matters.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class RenderMaster
    {
        /// <summary>
        /// Pairs a world-space area and its colors with a camera-sized render target; the caller
        /// draws the darkness map and places it using GetModifiedRectangle.
        /// </summary>
        public class LocalDarkness
        {
            public Rectangle recArea;
            public Color cDarknessCol, cToDiscard;
            public RenderTarget2D rt2dDarknessMap;
            public bool bUsePersonalLight;


            public LocalDarkness(Rectangle recArea, Color cDarkness, Color cToDiscard)
            {
                this.recArea = recArea;
                this.cDarknessCol = cDarkness;
                this.cToDiscard = cToDiscard;

                // The target is camera-sized, not area-sized, so the same map size serves any
                // area; call Unload to release its GPU memory.
                this.rt2dDarknessMap = new RenderTarget2D(Program.game.GraphicsDevice, CameraWidth, CameraHeight, false,
                SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            }

            /// <summary>
            /// Converts recArea from world to camera space, then clips it to the screen. Example:
            /// camera top-left (100,50) and area (80,60,100,40) give (-20,10,100,40); the left
            /// overhang cuts the width to 80, giving (0,10,80,40).
            /// </summary>
            public Rectangle GetModifiedRectangle()
            {
                // The camera position is cast to int, so fractional scroll is truncated toward
                // zero.
                Rectangle modifiedDrawRec = new Rectangle(recArea.X - (int)Program.game.xCamera.v2TopLeft.X,
                    recArea.Y - (int)Program.game.xCamera.v2TopLeft.Y, recArea.Width, recArea.Height);

                // Areas fully off-screen return Rectangle.Empty; because the test is strict, an
                // area whose right or bottom edge is exactly 0 passes and clips to zero size.
                if (modifiedDrawRec.Right < 0 || modifiedDrawRec.Bottom < 0 || modifiedDrawRec.X >= CameraWidth ||
                    modifiedDrawRec.Y >= CameraHeight)
                {
                    return Rectangle.Empty;
                }

                // The width shrinks by the overhang before X moves to 0, so the right edge stays
                // put.
                if (modifiedDrawRec.X < 0)
                {
                    modifiedDrawRec.Width = modifiedDrawRec.Width + modifiedDrawRec.X;
                    modifiedDrawRec.X = 0;
                }
                if (modifiedDrawRec.Y < 0)
                {
                    modifiedDrawRec.Height = modifiedDrawRec.Height + modifiedDrawRec.Y;
                    modifiedDrawRec.Y = 0;
                }
                // These clamps run after the left and top shifts, so an area overhanging both
                // sides ends as exactly the screen width or height.
                if (modifiedDrawRec.Right > CameraWidth)
                {
                    modifiedDrawRec.Width = CameraWidth - modifiedDrawRec.X;
                }
                if (modifiedDrawRec.Bottom > CameraHeight)
                {
                    modifiedDrawRec.Height = CameraHeight - modifiedDrawRec.Y;
                }
                return modifiedDrawRec;
            }

            /// <summary>
            /// After this the instance's target is disposed and must not be drawn again.
            /// </summary>
            public void Unload()
            {
                rt2dDarknessMap.Dispose();
            }
        }

        /// <summary>
        /// The two targets are static and shared by every instance, so Init must run before any
        /// PreRenderHazeArea call; each instance contributes its own haze list, distortion texture
        /// and offset.
        /// </summary>
        public class DistortionControl
        {
            public bool bEffectOn;
            public List<RenderComponent> lxAreasOfHaze = new List<RenderComponent>();
            public float fDistortGrade = 0.05f;
            public static RenderTarget2D rt2dDistortionAreas, rt2dDistortionMap;
            Texture2D txDistortionMap;
            public float fDistortionOffset;
            public bool bAutoMoveOffset = true;

            public static void Init(GraphicsDevice gd)
            {
                rt2dDistortionAreas = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
                rt2dDistortionMap = new RenderTarget2D(gd, CameraWidth, CameraHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            }

            /// <summary>
            /// Loads the distortion texture by asset name from CAS.RegionContent.
            /// </summary>
            public DistortionControl(GraphicsDevice gd, string sSourceMap = "distortiontest")
            {
                this.txDistortionMap = CAS.RegionContent.Load<Texture2D>(sSourceMap);
                this.bAutoMoveOffset = true;
            }

            public void ChangeDistortionMap(Texture2D txNew)
            {
                this.txDistortionMap = txNew;
            }

            /// <summary>
            /// First draws every haze component into rt2dDistortionAreas, then runs that layer
            /// through the PreDistortion effect into rt2dDistortionMap. The device is left
            /// targeting rt2dDistortionMap, so the caller must switch targets afterwards.
            /// </summary>
            public void PreRenderHazeArea(GraphicsDevice graphics, SpriteBatch spriteBatch)
            {
                graphics.SetRenderTarget(rt2dDistortionAreas);
                graphics.Clear(Color.Transparent);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    oldStencilState, null);
                for (int i = 0; i < lxAreasOfHaze.Count; i++)
                {
                    lxAreasOfHaze[i].Render(spriteBatch);
                }
                spriteBatch.End();

                graphics.SetRenderTarget(rt2dDistortionMap);
                graphics.Clear(Color.Transparent);
                if (bAutoMoveOffset)
                {
                    // The offset cycles through 0 to 299/300 every 300 frame updates; frame 450
                    // gives 450 % 300 = 150, so 0.5.
                    int iFraction = (int)Program.game.xStateMaster.iInGameFrameUpdates % 300;
                    fDistortionOffset = iFraction / 300f;
                }
                // With bAutoMoveOffset off, whatever value the caller stored in fDistortionOffset
                // is sent instead.
                Program.game.dsxEffects["PreDistortion"].xEffect.Parameters["progress"].SetValue(fDistortionOffset);

                // Slot 1 is used because SpriteBatch binds the drawn texture to slot 0; PointWrap
                // lets the effect sample past the texture edges as the offset scrolls.
                graphics.Textures[1] = txDistortionMap;
                graphics.SamplerStates[1] = SamplerState.PointWrap;

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    oldStencilState, null, Program.game.dsxEffects["PreDistortion"].xEffect);
                spriteBatch.Draw(rt2dDistortionAreas, new Vector2(0, 0), Color.White);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// PreRender reads the static rt2dSurfacesMerged and rt2dSpritesMerged, so those must
        /// already hold this frame's merged surfaces and sprites.
        /// </summary>
        public class ReflectionControl
        {
            public List<RenderComponent> lxReflexiveSurfaces = new List<RenderComponent>();
            public float fAlpha = 0.35f;
            public RenderTarget2D rt2dReflections;
            public static RenderTarget2D rt2dSpritesFirstPass, rt2dSpritesSecondPass, rt2dSpritesMerged;
            public static RenderTarget2D rt2dSurfacesFirstPass, rt2dSurfacesSecondPass, rt2dSurfacesMerged;
            public bool bReflectWinterOnly, bBlurry;

            public ReflectionControl(params RenderComponent[] axReflexiveSurfaces)
            {
                this.lxReflexiveSurfaces = axReflexiveSurfaces.ToList();
                for (int i = 0; i < lxReflexiveSurfaces.Count; i++)
                {
                    // PreRender drops surfaces whose bRegistered is false, so the flag is set here
                    // to keep every constructor-supplied surface.
                    lxReflexiveSurfaces[i].bRegistered = true; // ensure no murphy's law to wipe out their registration
                }

                this.rt2dReflections = new RenderTarget2D(Program.game.GraphicsDevice, CameraWidth, CameraHeight, false,
                    SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            }

            /// <summary>
            /// Draws into whatever target and batch the caller has already begun.
            /// </summary>
            public void RenderStencilList(SpriteBatch spriteBatch)
            {
                for (int i = 0; i < lxReflexiveSurfaces.Count; i++)
                {
                    lxReflexiveSurfaces[i].Render(spriteBatch);
                }
            }

            public void PreRender(GraphicsDevice graphics, SpriteBatch spriteBatch)
            {
                // don't try to render null stencil masks!!
                for (int i = 0; i < lxReflexiveSurfaces.Count; i++)
                {
                    // Unregistered surfaces are pruned for good, not just skipped for this frame.
                    if (!lxReflexiveSurfaces[i].bRegistered)
                    {
                        // Decrementing i rechecks the element that shifts into the freed slot;
                        // with [A, B] both unregistered, both go.
                        lxReflexiveSurfaces.RemoveAt(i--);
                    }
                }

                graphics.SetRenderTarget(rt2dReflections);
                graphics.Clear(Color.Transparent);
                // These saved values are written to RenderMaster's shared fields, which later
                // passes and DistortionControl also read.
                RenderMaster.oldBlendState = graphics.BlendState;
                RenderMaster.oldStencilState = graphics.DepthStencilState;
                graphics.BlendState = RenderMaster.maskStencilBlendState;
                graphics.DepthStencilState = RenderMaster.maskDepthState01;

                // The surface pass draws with the mask states through the OpaqueOnlyNoB0 effect.
                spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp,
                    RenderMaster.maskDepthState01, null, Program.game.dsxEffects["OpaqueOnlyNoB0"].xEffect);
                spriteBatch.Draw(rt2dSurfacesMerged, new Vector2(0, 0), Color.White);
                spriteBatch.End();

                graphics.BlendState = RenderMaster.oldBlendState;
                graphics.DepthStencilState = RenderMaster.maskDepthState02;

                spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.oldBlendState, SamplerState.PointClamp,
                    RenderMaster.maskDepthState02, null);
                // The blur draws five copies at 0.2 alpha each (center plus four one-pixel
                // diagonal offsets), summing to full weight where all overlap.
                float fCurrentAlpha = 1f;
                if (bBlurry)
                    fCurrentAlpha = 0.2f;
                spriteBatch.Draw(rt2dSpritesMerged, new Vector2(0, 0), Color.White * fCurrentAlpha);
                if (bBlurry)
                {
                    spriteBatch.Draw(rt2dSpritesMerged, new Vector2(0, 0) + new Vector2(-1, -1), Color.White * fCurrentAlpha);
                    spriteBatch.Draw(rt2dSpritesMerged, new Vector2(0, 0) + new Vector2(1, -1), Color.White * fCurrentAlpha);
                    spriteBatch.Draw(rt2dSpritesMerged, new Vector2(0, 0) + new Vector2(-1, 1), Color.White * fCurrentAlpha);
                    spriteBatch.Draw(rt2dSpritesMerged, new Vector2(0, 0) + new Vector2(1, 1), Color.White * fCurrentAlpha);
                }
                spriteBatch.End();

                // then, restore, because we're finally done
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    RenderMaster.oldStencilState, null);
                // The device is left targeting rt2dReflections; the caller must set the next
                // target.
                spriteBatch.End();
            }

            /// <summary>
            /// Must follow PreRender in the same frame; fAlpha (0.35 by default) fades the
            /// reflections over the scene.
            /// </summary>
            public void Render(SpriteBatch spriteBatch)
            {
                spriteBatch.Draw(rt2dReflections, new Vector2(0, 0), Color.White * fAlpha);
            }
        }

        /// <summary>
        /// Targets are level-sized rather than camera-sized, so components draw in level
        /// coordinates and the finished layer covers the whole level.
        /// </summary>
        public class ShadowLayerControl
        {
            public List<RenderComponent> lxReflexiveSurfaces = new List<RenderComponent>();
            public float fAlpha = 1f;
            public RenderTarget2D rt2dAllowShadows, rt2dRenderedShadows;
            /// <summary>
            /// Starts true so Render draws nothing until a PreRender finds at least one shadow
            /// area; PreRender never sets it back to true.
            /// </summary>
            public bool bPreRenderObsolete = true;
            Vector2 v2TopLeft = Vector2.Zero;

            public ShadowLayerControl(int iLevelWidth, int iLevelHeight, params RenderComponent[] axWhereShadowsLive)
            {
                this.lxReflexiveSurfaces = axWhereShadowsLive.ToList();
                this.rt2dRenderedShadows = new RenderTarget2D(Program.game.GraphicsDevice, iLevelWidth, iLevelHeight, false,
                SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
                this.rt2dAllowShadows = new RenderTarget2D(Program.game.GraphicsDevice, iLevelWidth, iLevelHeight, false,
                 SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            }

            public void ChangeTopLeft(Vector2 v2NewTopLeft)
            {
                v2TopLeft = v2NewTopLeft;
            }

            /// <summary>
            /// Draws the shadow-allowed areas into rt2dAllowShadows, uses that as the mask layer,
            /// then draws every component from the dictionary into rt2dRenderedShadows.
            /// </summary>
            public void PreRender(GraphicsDevice graphics, SpriteBatch spriteBatch, SortedDictionary<int, List<RenderComponent>> dictionary)
            {
                graphics.SetRenderTarget(rt2dAllowShadows);
                graphics.Clear(Color.Transparent);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    oldStencilState, null);
                // An empty area list leaves the flag as it was, so an earlier result can still be
                // drawn.
                if (lxReflexiveSurfaces.Count > 0)
                    bPreRenderObsolete = false;
                for (int i = 0; i < lxReflexiveSurfaces.Count; i++)
                {
                    lxReflexiveSurfaces[i].Render(spriteBatch);
                }
                spriteBatch.End();



                graphics.SetRenderTarget(rt2dRenderedShadows);
                graphics.Clear(Color.Transparent);
                RenderMaster.oldBlendState = graphics.BlendState;
                RenderMaster.oldStencilState = graphics.DepthStencilState;
                graphics.BlendState = RenderMaster.maskStencilBlendState;
                graphics.DepthStencilState = RenderMaster.maskDepthState01;
                spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.maskStencilBlendState, SamplerState.PointClamp,
                    RenderMaster.maskDepthState01, null, Program.game.dsxEffects["OpaqueOnly"].xEffect);
                spriteBatch.Draw(rt2dAllowShadows, new Vector2(0, 0), Color.White);
                spriteBatch.End();

                graphics.BlendState = RenderMaster.oldBlendState;
                graphics.DepthStencilState = RenderMaster.maskDepthState02;
                spriteBatch.Begin(SpriteSortMode.Deferred, RenderMaster.oldBlendState, SamplerState.PointClamp,
                    RenderMaster.maskDepthState02, null);
                // SortedDictionary yields lists in ascending key order, so lower keys are drawn
                // first and end up underneath.
                foreach (List<RenderComponent> loCurr in dictionary.Values)
                {
                    for (int i = 0; i < loCurr.Count; i++)
                    {
                        loCurr[i].Render(spriteBatch);
                    }
                }

                spriteBatch.End();

                // then, restore, because we're finally done
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    oldStencilState, null);
                // The device is left targeting rt2dRenderedShadows.
                spriteBatch.End();
            }

            public void Render(SpriteBatch spriteBatch)
            {
                // Skips drawing until a PreRender has run with at least one shadow area, so an
                // empty target is never drawn.
                if (bPreRenderObsolete)
                    return;
                spriteBatch.Draw(rt2dRenderedShadows, new Vector2(0, 0), Color.White * fAlpha);
            }
        }
    }
}
