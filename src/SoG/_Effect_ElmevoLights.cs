/*
 * Draws rotating light beams that radiate from the owning player's entity as an additive screen
 * overlay. The constructor creates two camera-sized render targets and registers one delegate
 * render component both for sorted drawing and in the prerender queue, so PreRender fills target
 * P2 and Render then composites P2 onto the screen. PreRender clears P1 to white and draws it five
 * times through the "RotatingBeams" shader, each time with its own rotation, falloff and
 * intensity, while the player's sprite sets a stencil mask. iElmevoRotatingBeams switches the
 * beams: 0 is off, 1 is steady, and 2 or more fades them out. Destroy disposes both targets.
 */
using System;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SoG
{
    public class _Effect_ElmevoLights : IEffect
    {
        RenderTarget2D rt2dElmevoCompositeP1;
        RenderTarget2D rt2dElmevoCompositeP2;

        public void PrepareRendertargets()
        {
            // Both targets match the camera size, so drawing them at Vector2.Zero with scale 1
            // covers the whole view.
            rt2dElmevoCompositeP1 =
                new RenderTarget2D(Program.game.GraphicsDevice,
                RenderMaster.CameraWidth, RenderMaster.CameraHeight,
                false, SurfaceFormat.Color, DepthFormat.Depth24);

            rt2dElmevoCompositeP2 =
                new RenderTarget2D(Program.game.GraphicsDevice,
                RenderMaster.CameraWidth, RenderMaster.CameraHeight,
                false, SurfaceFormat.Color, DepthFormat.Depth24);
        }

        /// <summary>
        /// Only valid after PrepareRendertargets has assigned both targets.
        /// </summary>
        public void ReleaseRendertargets()
        {
            rt2dElmevoCompositeP1.Dispose();
            rt2dElmevoCompositeP2.Dispose();
        }

        FreezeRenderComponent rcFreeze;
        RectangleRenderComponent rcOverlay;

        public PlayerView xOwnerView;
        /// <summary>
        /// 0 skips all beam drawing in PreRender, 1 draws at full strength, and values from 2
        /// upward fade the beams over 300 frames until 302 sets this back to 0.
        /// </summary>
        public int iElmevoRotatingBeams;


        /// <summary>
        /// Update raises this by one on each call made before the effect is flagged for
        /// destruction.
        /// </summary>
        int iElmevoLuminosityCounter;
        int iElmevoLuminosityState = 1;
        int iStage;

        /// <summary>
        /// The target size follows RenderMaster.CameraWidth and CameraHeight at construction time.
        /// </summary>
        public _Effect_ElmevoLights(PlayerView xOwnerView)
        {
            this.xOwnerView = xOwnerView;
            PrepareRendertargets();
            iElmevoRotatingBeams = 1;

            xRenderComponent = new DelegateRenderComponent(Render, PreRender);

            // The same component is queued for prerendering, so PreRender can fill P2 before
            // Render draws it.
            Program.game.xRenderMaster.RegisterAboveSorted(xRenderComponent);
            Program.game.xRenderMaster.AddToPrerenderQueue(xRenderComponent as DelegateRenderComponent);
        }

        public void Render(SpriteBatch spriteBatch)
        {
            // The caller's batch is ended and then begun again, so the caller can keep drawing
            // afterwards.
            if (bToBeDestroyed) return;
            // map target 2 to the screen. additively.
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, SamplerState.PointClamp,
            null, null, null);

            // The beam layer is drawn at 0.6 times the component's alpha.
            spriteBatch.Draw(rt2dElmevoCompositeP2, Vector2.Zero, null,
                Color.White * 0.6f * xRenderComponent.fAlpha,
                0, Vector2.Zero, 1f, SpriteEffects.None, 0);

            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp,
                null, null, null);
                
        }

        public void PreRender(SpriteBatch spriteBatch, GraphicsDevice graphics)
        {
            if (bToBeDestroyed) return;

            GraphicsDevice device = Program.game.GraphicsDevice;
            // P1 is filled with plain white and then serves as the source texture for every beam
            // draw; the shader turns it into beam shapes.
            device.SetRenderTarget(rt2dElmevoCompositeP1);
            device.Clear(Color.White);

            Effect effect;

            Vector2 v2LightSource = xOwnerView.xEntity.xTransform.v2Pos + new Vector2(0, -15);
            float fRotPercent = 0;

            int iTime = (int)(Program.game.xStateMaster.iInGameFrameUpdates % 600);

            // P2 is cleared to transparent so that areas without beams add nothing when Render
            // blends it additively.
            device.SetRenderTarget(rt2dElmevoCompositeP2);
            device.Clear(Color.Transparent);

            if (iElmevoRotatingBeams > 0)
            {
                float fGlobalAlpha = 1f;


                if (iElmevoRotatingBeams >= 2)
                {
                    int iFramePlay = 300;
                    fGlobalAlpha = 1f - (float)(iElmevoRotatingBeams - 2) / iFramePlay;
                    if (iElmevoRotatingBeams >= iFramePlay + 2)
                    {
                        // Reaching 302 turns the beams off for later frames, but this frame still
                        // draws them with alpha 0.
                        iElmevoRotatingBeams = 0;
                        fGlobalAlpha = 0f;
                    }
                }

                fGlobalAlpha *= .6f;

                effect = Program.game.dsxEffects["RotatingBeams"].xEffect;

                spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp,
                    null, null, effect);

                // The entity's own sprite is rendered between the two stencil calls, so it sets
                // the mask that the inverted stencil test then applies to the beam draws.
                Program.game._RenderMaster_BeginStencil_CustomPartA();

                xOwnerView.xEntity.xRenderComponent.Render(spriteBatch);

                Program.game._RenderMaster_BeginStencil_CustomPartB_Inverted(effect);

                // Gives (1, 0.5625), the height-to-width ratio of a 640x360 view.
                Vector2 aspectRatio = new Vector2(640f, 360f) / 640f;

                //animated

                int iTimeMax = 900;

                // The first set of beams completes one turn every 900 frames; for example, frame
                // 450 gives 0.5, which is a rotation of π.
                iTime = (int)(Program.game.xStateMaster.iInGameFrameUpdates);
                iTime %= iTimeMax;

                float fAnimatedPercent = iTime / (float)iTimeMax;
                fRotPercent = fAnimatedPercent;
                effect.Parameters["width"].SetValue((float)(0.1f * Math.PI));
                effect.Parameters["aspectRatio"].SetValue(aspectRatio);
                // The light source, 15 units above the entity, is given to the shader as a 0 to 1
                // screen fraction relative to the camera's top-left corner.
                effect.Parameters["center"].SetValue(
                    (v2LightSource - CAS.Camera.v2TopLeft) / new Vector2(640f, 360f));
                effect.Parameters["fallOff"].SetValue(0.3f * fGlobalAlpha);
                effect.Parameters["rotation"].SetValue(fRotPercent * MathHelper.TwoPi);

                effect.Parameters["lightIntensity"].SetValue(
                    1.5f + 0.5f * Utility.Percent_GetPendulum(fRotPercent));
              
                spriteBatch.Draw(rt2dElmevoCompositeP1, Vector2.Zero, null,
                   Color.White * fGlobalAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                // Offsets of 0.33 and 0.66 turn place the three beams of this set about a third of
                // a turn apart.
                fRotPercent = (fAnimatedPercent + 0.33f) % 1f;
                effect.Parameters["fallOff"].SetValue(0.31f * fGlobalAlpha);
                effect.Parameters["rotation"].SetValue((fRotPercent) * MathHelper.TwoPi);
                effect.Parameters["lightIntensity"].SetValue(1.5f + 0.5f * Utility.Percent_GetPendulum((fRotPercent + 0.4f) % 1));

                spriteBatch.Draw(rt2dElmevoCompositeP1, Vector2.Zero, null,
                   Color.White * fGlobalAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);


                fRotPercent = (fAnimatedPercent + 0.66f) % 1f;
                effect.Parameters["fallOff"].SetValue(0.35f * fGlobalAlpha);
                effect.Parameters["rotation"].SetValue((fRotPercent) * MathHelper.TwoPi);
                effect.Parameters["lightIntensity"].SetValue(1.5f +
                   0.5f * Utility.Percent_GetPendulum((fRotPercent + 0.4f) % 1));
                spriteBatch.Draw(rt2dElmevoCompositeP1, Vector2.Zero, null,
                   Color.White * fGlobalAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);


                ///////other light source



                iTimeMax = 1600;

                // The second set of beams completes a turn every 1600 frames and uses a wider
                // beam.
                iTime = (int)(Program.game.xStateMaster.iInGameFrameUpdates);
                iTime %= iTimeMax;
                fAnimatedPercent = iTime / (float)iTimeMax;

                effect.Parameters["width"].SetValue(
                     (float)(0.1375f * Math.PI));
                fRotPercent = (fAnimatedPercent + 0.5f) % 1f;
                effect.Parameters["fallOff"].SetValue(0.4f * fGlobalAlpha);
                // Using (1 - percent) makes this set rotate in the opposite direction to the first
                // set.
                effect.Parameters["rotation"].SetValue((1 - fRotPercent) * MathHelper.TwoPi);
                effect.Parameters["lightIntensity"].SetValue(1f + 1f *
                    Utility.Percent_GetPendulum((fRotPercent + 0.4f) % 1f));
                spriteBatch.Draw(rt2dElmevoCompositeP1, Vector2.Zero, null,
                   Color.White * fGlobalAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);


                fRotPercent = (fAnimatedPercent + 0.0f) % 1f;
                effect.Parameters["fallOff"].SetValue(0.3f * fGlobalAlpha);
                effect.Parameters["rotation"].SetValue((1 - fRotPercent) * MathHelper.TwoPi);
                effect.Parameters["lightIntensity"].SetValue(
                    1f + 1f * Utility.Percent_GetPendulum((fRotPercent + 0.8f) % 1));
                spriteBatch.Draw(rt2dElmevoCompositeP1, Vector2.Zero, null,
                   Color.White * fGlobalAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);

                // Closed inside the branch, where the stencil and the batch were begun; with the
                // beams off nothing is open to end.
                Program.game._RenderMaster_EndStencil();

                // The batch was begun with the shader effect, so ending it here ends shader
                // drawing into P2.
                spriteBatch.End();
            }


        }
        public override void Update()
        {
            if (bToBeDestroyed) return;


            iElmevoLuminosityCounter++;
        }

        public override void Destroy()
        {
            // The render targets are disposed before the base Destroy runs.
            ReleaseRendertargets();
            base.Destroy();
           
        }

        public override void Recall()
        {
        }
    }
}
