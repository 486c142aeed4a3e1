/*
 * Builds a glowing, warped look around the character held in xElmevo, using two render targets
 * each frame. PrerenderDistortion draws the post-processed playfield into rt2dElmevoCompositeP1,
 * then draws it again through a point-distortion shader driven by the luminosity and glow
 * counters, and adds an edge-tint pass when fEdgeEffectAlpha is visible. It then copies P1 plus
 * the character sprite into rt2dElmevoCompositeP2 and layers up to five rotating beams onto P2.
 * RenderDistortion only draws P2, so it shows whatever PrerenderDistortion last produced.
 */
using System;
using System.Linq;

using SoG;
using CAS_Extensions;
using CoreAnimation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public partial class EndGame_ZhamlaTombBagman : Bagman
    {
        /// <summary>
        /// Returns with the device's render target still set to rt2dElmevoCompositeP2, and it may
        /// reset iElmevoRotatingBeams to 0.
        /// </summary>
        private void PrerenderDistortion(SpriteBatch spriteBatch,GraphicsDevice gd)
        {
            gd.SetRenderTarget(rt2dElmevoCompositeP1);
            gd.Clear(Color.Transparent);

            Effect effectToUse = Program.game.dsxEffects["DistortToPoint_ElmevoVer"].xEffect;

            //Grab the background
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp);
            // Gives P1 an undistorted copy of the playfield beneath the shader pass that follows.
            spriteBatch.Draw(RenderMaster.rt2dPlayfieldPostProcess, Vector2.Zero, Color.White);
            spriteBatch.End();

            //Distortion
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, effectToUse);
            
            // In Immediate mode the batch draws at each Draw call, so texture slot 1 set after
            // Begin is still used. The wrap sampler lets the scrolling offset below tile the
            // texture.
            Program.game.GraphicsDevice.Textures[1] = CAS.GlobalContent.Load<Texture2D>("distortiontest");
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointWrap;

            // Starts 15 px above the character's position and may be raised further below.
            Vector2 v2Center = xElmevo.xTransform.v2Pos + new Vector2(0,-15);
            float effectSpread = 0.1f;
            float percentFull = 0f;
            // In state 3 the counter ramps percentFull from 0 to 1 over 40 counts. For example,
            // counter 20 gives 0.5, a radius of lerp(0.17, 0.11, 0.5) = 0.14, and a center 20 px
            // higher.
            if (iElmevoLuminosityState == 3)
            {
                v2Center.Y -= 20;
                percentFull = (float)Math.Min(1f, iElmevoLuminosityCounter *1f / 40f);
                effectSpread = MathHelper.Lerp(0.17f, 0.11f, percentFull);
            }
            else if (iElmevoGlowSizeIncrease > 0)
            {
                // No clamp here, so values above 20 push percentFull past 1. For example, 10 gives
                // 0.5, raises the center 10 px and gives a radius of 0.135.
                percentFull = iElmevoGlowSizeIncrease / 20f;
                v2Center.Y -= 20*percentFull;
                effectSpread = MathHelper.Lerp(0.1f, 0.17f, percentFull);
            }
            // Turns the world position into screen space and then into 0..1 coordinates of a
            // 640x360 view. For example, camera top-left + (320,180) becomes (0.5,0.5).
            effectToUse.Parameters["distortionCenter"].SetValue((v2Center - CAS.Camera.v2TopLeft) / new Vector2(640f, 360f));
            effectToUse.Parameters["distortionRadius"].SetValue(effectSpread);
            effectToUse.Parameters["distortionAmount"].SetValue(new Vector2(-0.075f, -0.05f));

            // The base level is 3. State 1 climbs to 5 over 12 counts (counter 6 gives 4). State 2
            // falls from 5 back to 3 over 40 counts (counter 20 gives 4). Any other state stays at
            // 3.
            float originalLum = 3f;
            float deltaLum = 2f;
            if (iElmevoLuminosityState == 1)
            {
                originalLum = 3f + (float)Math.Min(deltaLum, deltaLum * iElmevoLuminosityCounter / 12f);
            }
            else if (iElmevoLuminosityState == 2)
            {
                originalLum = 3f + deltaLum * (1 - (float)Math.Min(1f, iElmevoLuminosityCounter / 40f));
            }
            effectToUse.Parameters["luminationGrade"].SetValue(originalLum);
            
            effectToUse.Parameters["textureDistortionGrade"].SetValue(1f);
            // The frame count modulo 600 gives an offset that repeats from 0 to 1; frame 1500
            // gives 300/600 = 0.5.
            int iFrameCounter = (int)(Program.game.xStateMaster.iInGameFrameUpdates % (10*60));
            effectToUse.Parameters["textureDistortionOffset"].SetValue(new Vector2(iFrameCounter / (10 * 60f)));

            spriteBatch.Draw(RenderMaster.rt2dPlayfieldPostProcess, Vector2.Zero, Color.White);
            spriteBatch.End();

            // Each call moves the alpha 5% of the way toward 1 while X is above 0, and toward 0
            // otherwise. This means it fades rather than switching.
            if (xElmevo.xTransform.v2Pos.X > 0)
            {
                fEdgeEffectAlpha = MathHelper.Lerp(fEdgeEffectAlpha, 1f, .05f);
            }
            else
            {
                fEdgeEffectAlpha = MathHelper.Lerp(fEdgeEffectAlpha, 0, .05f);
            }

            // Skips the pass once the fade has left it nearly invisible.
            if (fEdgeEffectAlpha > 0.01f)
            {
                effectToUse = Program.game.dsxEffects["ElmevoEffectAtEdges"].xEffect;
                spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, effectToUse);


                Program.game.GraphicsDevice.Textures[1] = CAS.GlobalContent.Load<Texture2D>("distortiontest");
                Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointWrap;

                // 0.5625 is 360/640, the screen's height-to-width ratio.
                effectToUse.Parameters["v2TextureRatio"].SetValue(new Vector2(1f, 0.5625f));

                effectToUse.Parameters["colorA"].SetValue(new Color(82, 240, 238, 1).ToVector4());
                effectToUse.Parameters["colorB"].SetValue(new Color(220, 254, 250, 1).ToVector4());
                // Three texels of a 256-wide texture.
                effectToUse.Parameters["effectLength"].SetValue((1f / 256f) * 3);

                iFrameCounter = (int)(Program.game.xStateMaster.iInGameFrameUpdates);
                effectToUse.Parameters["textureOffset"].SetValue(iFrameCounter / 1200f);
                // Tinted to 25% times the fade alpha, so it never exceeds 0.25.
                spriteBatch.Draw(RenderMaster.rt2dPlayfieldPostProcess, Vector2.Zero, Color.White * 0.25f * fEdgeEffectAlpha);

                spriteBatch.End();
            }

            // The sprite is drawn after P1, so it sits on top of the warped background and is not
            // itself distorted.
            gd.SetRenderTarget(rt2dElmevoCompositeP2);
            gd.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp);
            spriteBatch.Draw(rt2dElmevoCompositeP1, Vector2.Zero, Color.White);
            xElmevo.xRenderComponent.Render(spriteBatch);
            spriteBatch.End();

            float fullness;
            // A value of 1 keeps the beams at full strength. From 2 upward the beams fade over 300
            // counts; 152 gives 1 - 150/300 = 0.5. At 302 the field is reset to 0 and the passes
            // below draw with zero tint.
            if (iElmevoRotatingBeams > 0)
            {
                fullness = 1f;

                if (iElmevoRotatingBeams >= 2)
                {
                    int iTCounter = 300;
                    fullness = 1 - ((iElmevoRotatingBeams - 2) / (float)iTCounter); 
                    if (iElmevoRotatingBeams >= iTCounter + 2)
                    {
                        iElmevoRotatingBeams = 0;
                        fullness = 0f;
                    }
                }

                effectToUse = Program.game.dsxEffects["RotatingBeams"].xEffect;
                spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null, effectToUse);

                // Gives (1, 0.5625), so the shader can correct for the non-square screen.
                Vector2 v2Ratio = new Vector2(640f, 360f) / 640f;

                // The first three beams share a 900-frame cycle, offset by thirds of a turn. At
                // frame 450, fPercent 0.5 gives rotations of 0.5, 0.83 and 0.16 turns.
                int iTestCounter = 60 * 15;
                iFrameCounter = (int)Program.game.xStateMaster.iInGameFrameUpdates % iTestCounter;
                float fPercent = iFrameCounter / (float)iTestCounter;
                float fRotationWer = fPercent;
                effectToUse.Parameters["width"].SetValue((float)(Math.PI / 10));
                effectToUse.Parameters["aspectRatio"].SetValue(v2Ratio);
                effectToUse.Parameters["center"].SetValue((v2Center - CAS.Camera.v2TopLeft) / new Vector2(640f, 360f));
                effectToUse.Parameters["fallOff"].SetValue(0.3f * fullness);
                effectToUse.Parameters["rotation"].SetValue(fRotationWer * (float)(2 * Math.PI));
                effectToUse.Parameters["lightIntensity"].SetValue(1.5f + .5f*SoG.Utility.Percent_GetPendulum(fRotationWer));
                // Samples P1, not P2, so the beams are built from the distorted background without
                // the sprite, and they blend onto P2.
                spriteBatch.Draw(rt2dElmevoCompositeP1, Vector2.Zero, Color.White * fullness);

                fRotationWer = (fPercent + 0.33f) % 1f;
                effectToUse.Parameters["fallOff"].SetValue(0.31f * fullness);
                effectToUse.Parameters["rotation"].SetValue(fRotationWer * (float)(2 * Math.PI));
                effectToUse.Parameters["lightIntensity"].SetValue(1.5f + .5f * SoG.Utility.Percent_GetPendulum((fRotationWer + 0.4f) % 1f));
                spriteBatch.Draw(rt2dElmevoCompositeP1, Vector2.Zero, Color.White * fullness);


                fRotationWer = (fPercent + 0.66f) % 1f;
                effectToUse.Parameters["fallOff"].SetValue(0.35f * fullness);
                effectToUse.Parameters["rotation"].SetValue(fRotationWer * (float)(2*Math.PI));
                effectToUse.Parameters["lightIntensity"].SetValue(1.5f + .5f * SoG.Utility.Percent_GetPendulum((fRotationWer + 0.4f) % 1f));
                spriteBatch.Draw(rt2dElmevoCompositeP1, Vector2.Zero, Color.White * fullness);

                // The two wider beams turn on a 1600-frame cycle and use 1 - fraction, so they
                // rotate the opposite way.
                iTestCounter =  1600;
                iFrameCounter = (int)Program.game.xStateMaster.iInGameFrameUpdates % iTestCounter;
                fPercent = iFrameCounter / (float)iTestCounter;

                effectToUse.Parameters["width"].SetValue(0.43196902f);

                fRotationWer = (fPercent + 0.5f) % 1f;
                effectToUse.Parameters["fallOff"].SetValue(0.4f* fullness);
                effectToUse.Parameters["rotation"].SetValue((1 - fRotationWer) * (float)(2 * Math.PI));
                effectToUse.Parameters["lightIntensity"].SetValue(1f + 1f * SoG.Utility.Percent_GetPendulum((fRotationWer + 0.4f) % 1f));
                spriteBatch.Draw(rt2dElmevoCompositeP1, Vector2.Zero, Color.White * fullness);

                fRotationWer = (fPercent + 0f) % 1f;
                effectToUse.Parameters["fallOff"].SetValue(0.3f* fullness);
                effectToUse.Parameters["rotation"].SetValue((1-fRotationWer) * (float)(2 * Math.PI));
                effectToUse.Parameters["lightIntensity"].SetValue(1f + 1f * SoG.Utility.Percent_GetPendulum((fRotationWer + 0.8f) % 1f));
                spriteBatch.Draw(rt2dElmevoCompositeP1, Vector2.Zero, Color.White * fullness);

                spriteBatch.End();
            }
        }

        private void RenderDistortion(SpriteBatch spriteBatch)
        {
            // Draws into a batch the caller has already begun and adds no state of its own.
            spriteBatch.Draw(rt2dElmevoCompositeP2, Vector2.Zero, Color.White);
        }
    }
}
