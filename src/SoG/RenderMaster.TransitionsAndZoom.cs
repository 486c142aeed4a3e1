/*
 * Screen transitions, zoom effects and a screenshot recorder that all live inside RenderMaster.
 * Each PlayfieldRenderPassTransition subclass keeps a frame counter that its Update advances.
 * Update returns true once the transition is done. MergePlayfields and RenderTransitionStencil
 * read that counter to blend two rendered playfield passes into a merge target. CoolZoomControls
 * and ZoomControls are stepped once per Update and only keep numbers, such as instance ages and a
 * scale. OutputScreenshotSequence copies frames into a list of render targets and writes them all
 * out as PNG files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class RenderMaster
    {
        public partial class OutputScreenshotSequence
        {
            /// <summary>
            /// The list starts empty, so targets have to be added before RenderToNext is called;
            /// iPassedShots is the index of the next target to fill.
            /// </summary>
            public List<RenderTarget2D> lxParallellTargets = new List<RenderTarget2D>();
            public int iPassedShots = 0;
            public bool bSave = false;

            /// <summary>
            /// Copies the whole `from` target into the target at iPassedShots and then moves the
            /// index on. No bounds check is made here, so the caller must stop once every target in
            /// the list is filled.
            /// </summary>
            public void RenderToNext(SpriteBatch spriteBatch, RenderTarget2D from, GraphicsDevice gd)
            {
                gd.SetRenderTarget(lxParallellTargets[iPassedShots]);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null);
                spriteBatch.Draw(from, Vector2.Zero, Color.White);
                spriteBatch.End();
                iPassedShots++;
            }

            /// <summary>
            /// Writes every target to disk and then resets the sequence: targets are disposed, the
            /// list is emptied, and the index and bSave flag go back to their start values.
            /// </summary>
            public void SaveAll()
            {
                for (int i = 0; i < lxParallellTargets.Count; i++)
                {
                    // Pads the index to three digits: i = 5 gets both zeros ("005"), i = 42 gets
                    // one ("042"), and i = 100 or more gets none.
                    string sIndexData = "";
                    if (i < 10)
                    {
                        sIndexData += "0";
                    }
                    if (i < 100)
                    {
                        sIndexData += "0";
                    }
                    OutputRendertarget(lxParallellTargets[i], "../Slashas", sIndexData + i + ".png");
                }
                // Disposal runs in a second loop, so it only starts after every file has been
                // written.
                for (int i = 0; i < lxParallellTargets.Count; i++)
                {
                    lxParallellTargets[i].Dispose();
                }
                lxParallellTargets.Clear();
                iPassedShots = 0;
                bSave = false;
            }
        }

        /// <summary>
        /// Static texture slots, so any code can reach these textures without an instance.
        /// </summary>
        public class LoadingScreenAssets
        {
            public static Texture2D txDalbedex;
            public static Texture2D txSplash;
            public static Texture2D txCloudA;
            public static Texture2D txCloudB;
            public static Texture2D txCloudC;
            public static Texture2D txCloudD;
            public static Texture2D txCloudE;
            public static Texture2D txCloudF;
            public static Texture2D txCloudG;
            public static Texture2D txCloudH;

            public static Texture2D txLogo_IxnoVia_Frame;
            public static Texture2D txLogo_IxnoVia_BotText;
            public static Texture2D txLogo_IxnoVia_FerretLogo;
            public static Texture2D txLogo_IxnoVia_TopText;
            public static Texture2D txLogo_IxnoVia_Complete;
            public static Texture2D txLogo_Dalrato;
            public static Texture2D txLogo_Quamerel;
            public static Texture2D txLogo_QuamerelEyes;
            public static Texture2D txLogo_Lorlevia;

            public static Texture2D txText_MusicBy;
            public static Texture2D txText_MainSoundBy;
            public static Texture2D txText_ExtraSoundBy;
            public static Texture2D txText_ThanksTo;
            public static Texture2D txText_Loading;
        }

        /// <summary>
        /// Base for transitions between two playfield render passes. Update is stepped once per
        /// frame and returns true when the transition has finished.
        /// </summary>
        public abstract class PlayfieldRenderPassTransition
        {
            /// <summary>
            /// Implementations set `merge` as the render target and compose pass1 and pass2 into
            /// it.
            /// </summary>
            public abstract void MergePlayfields(GraphicsDevice GraphicsDevice, SpriteBatch spriteBatch, RenderTarget2D pass1, RenderTarget2D pass2, RenderTarget2D merge);
            public abstract bool Update();
            /// <summary>
            /// Example use: Apply a pixelation using the source circle as a glowing part of it.
            /// </summary>
            public virtual void RenderTransitionStencil(SpriteBatch spriteBatch, int iPass)
            {
            }
            /// <summary>
            /// Example use: Have the new dimension rise up from the ground.
            /// </summary>
            public virtual void ApplySettingChanges()
            {
            }
            /// <summary>
            /// Reset those settings.
            /// </summary>
            public virtual void RevertSettingChanges()
            {
            }
        }

        /// <summary>
        /// Combines a camera shake, a distortion haze that rises and falls, and a fade of pass1
        /// over pass2. iFirstPart and iSecondPart are frame counts for the rising and falling
        /// halves.
        /// </summary>
        public class PixelationTransition_TimeChange : PlayfieldRenderPassTransition
        {
            public int iCounter = 0;
            public Vector2 v2Source;
            public int iMaxPixelSize;
            public int iFirstPart;
            public int iSecondPart;

            public int iMoveY;
            public int iStartCompareY;

            /// <summary>
            /// When set, the fade is linear over the whole transition and the distortion peak is
            /// lower (0.04 instead of 0.075).
            /// </summary>
            public bool bInstaFadeMix = false;

            /// <summary>
            /// Constructing this transition calls StartHaze straight away, which replaces the
            /// game's current DistortionControl.
            /// </summary>
            public PixelationTransition_TimeChange(int iMaxPixelSize, int iFirstPart, int iSecondPart, int iMoveY = 10000, int iStartCompareY = 0)
            {
                this.iMoveY = iMoveY;
                this.iStartCompareY = iStartCompareY;
                this.iMaxPixelSize = iMaxPixelSize;
                this.iFirstPart = iFirstPart;
                this.iSecondPart = iSecondPart;
                StartHaze();
            }

            public override void MergePlayfields(GraphicsDevice GraphicsDevice, SpriteBatch spriteBatch, RenderTarget2D pass1, RenderTarget2D pass2, RenderTarget2D merge)
            {
                int RenderTransitionEffect = 0;
                GraphicsDevice.SetRenderTarget(merge);
                GraphicsDevice.Clear(Color.Transparent);

                // Without insta-mix the fade only starts after iFirstPart and runs at double
                // speed. Example with first = 60 and second = 60: counter 75 gives 15/60·2 = 0.5,
                // and counter 90 or later is clamped to 1.
                float fFade = 0;
                if (iCounter > iFirstPart)
                {
                    fFade = (float)(iCounter - iFirstPart) / iSecondPart;
                    fFade *= 2.0f;
                }
                if (fFade > 1.0f) fFade = 1.0f;

                if (bInstaFadeMix) 
                {
                    fFade = iCounter / (float)(iFirstPart + iSecondPart);
                }

                float fPixel = 1f;
                // The pixel size rises one step every tenth of iFirstPart. The divisor is held at
                // a minimum of 1 so that a short first part does not divide by zero.
                int iPivotPoint5Seconds = (iFirstPart / 10);
                if (iPivotPoint5Seconds <= 0)
                {
                    iPivotPoint5Seconds = 1;
                }
                // Integer division happens before the float conversion. Example with pivot 6:
                // counter 30 gives 5, counter 60 gives 10, and counter 90 gives 15, which folds
                // back to |−20 + 15| = 5. The size therefore peaks at 10 and then shrinks.
                fPixel = iCounter / iPivotPoint5Seconds;
                if (fPixel > 10.0f)
                {
                    fPixel = Math.Abs(-20.0f + fPixel);
                }
                // The pixel size is turned into a fraction of a 640×360 frame for the shader
                // parameter. It is set even when the batch below begins without the pixelation
                // effect.
                Program.game.dsxEffects["Pixelation"].xEffect.Parameters["pixelSize"].SetValue(new Vector2(fPixel / 640, fPixel / 360));

                // RenderTransitionEffect is 0 here, so the batch begins with no custom effect.
                if (RenderTransitionEffect == 1)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                        DepthStencilState.Default, null, Program.game.dsxEffects["Pixelation"].xEffect);
                }
                else
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                        DepthStencilState.Default, null, null);
                }
                // pass2 is drawn as the opaque base and pass1 is laid over it at fFade alpha, so
                // pass1 fades in as fFade goes from 0 to 1.
                spriteBatch.Draw(pass2, Vector2.Zero, Color.White);
                spriteBatch.Draw(pass1, Vector2.Zero, Color.White * fFade);
                spriteBatch.End();
            }

            /// <summary>
            /// Starts distortion at grade 0 so that Update can ramp it. The haze area is a black
            /// overlay covering the full camera rectangle.
            /// </summary>
            private void StartHaze()
            {
                int RenderTransitionEffect = 0;
                Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
                Program.game.xRenderMaster.xDistortions.fDistortGrade = 0;
                if (RenderTransitionEffect != 1)
                {
                    Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
                }
                Program.game.xRenderMaster.xDistortions.bEffectOn = true;
                OverlayRenderComponent orc = new OverlayRenderComponent(new Rectangle(0, 0, Program.CameraWidth,
                            Program.CameraHeight), Color.Black);
                Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(orc);
            }
            /// <summary>
            /// Moves each player between the two worlds by toggling Y. Below iMoveY +
            /// iStartCompareY the player moves down by iMoveY, otherwise up. Example with the
            /// defaults: Y 500 becomes 10500, and a second call turns 10500 back into 500. That is
            /// why RevertSettingChanges just calls this again.
            /// </summary>
            public override void ApplySettingChanges()
            {
                foreach (PlayerView pv in Program.game.dixPlayers.Values)
                {                   

                    if (pv.xEntity.xTransform.v2Pos.Y < iMoveY + iStartCompareY)
                    {
                        pv.xEntity.xTransform.v2Pos.Y += iMoveY;

                        // After the move, the local player (if the camera viewport is not
                        // overridden) enters every level partition whose physical area contains
                        // the new position. The current bounds are set to that area first.
                        if (pv == CAS.LocalPlayer &&
                            !Program.game.xCamera.bEnableViewPortOverride)
                        {
                            //Quick fix: re-enter a new level partition as needed:
                            foreach (Level.LevelPartition lp in Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
                            {
                                if (lp.recPhysicalArea.Contains(Utility.Vector2ToPoint(pv.xEntity.xTransform.v2Pos)))
                                {
                                    Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = lp.recPhysicalArea;
                                    Program.game._Level_EnterPartition(lp);
                                }
                            }
                        }
                    }
                    else
                    {
                        pv.xEntity.xTransform.v2Pos.Y -= iMoveY;

                        if (pv == CAS.LocalPlayer &&
                            !Program.game.xCamera.bEnableViewPortOverride)
                        {
                            //Quick fix: re-enter a new level partition as needed:
                            foreach (Level.LevelPartition lp in Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions)
                            {
                                if (lp.recPhysicalArea.Contains(Utility.Vector2ToPoint(pv.xEntity.xTransform.v2Pos)))
                                {
                                    Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = lp.recPhysicalArea;
                                    Program.game._Level_EnterPartition(lp);
                                }
                            }
                        }
                    }
                }
                // The camera is updated once after all players have moved, so it follows the new
                // positions in the same frame.
                Program.game.xCamera.Update(); 



            }
            public override void RevertSettingChanges()
            {
                ApplySettingChanges();
            }
            public override bool Update()
            {
                // Returns finished when no distortion control is present. This includes every call
                // after this transition has set it to null.
                if (Program.game.xRenderMaster.xDistortions == null)
                {
                    return true;//Timing issues, just ignore.
                }

                iCounter++;
                int RenderTransitionEffect = 0;
                float fGrade = iCounter / 120.0f;
                if (RenderTransitionEffect != 1)
                {
                    if (iCounter < iFirstPart)
                    {
                        // Shake builds linearly during the first part, from 5 to 35. Example:
                        // counter 30 of 60 gives 15 + 5 = 20.
                        int iShie = (int)(((float)iCounter) / iFirstPart * 30.0f);
                        Program.game.xCamera.SetShake(iShie +5);
                    }
                }
                int iShiftTime = iFirstPart;
                int iWaitTime = iSecondPart;
                int iRollState = iShiftTime + iWaitTime;
                float fDamping = 0.075f;
                if (RenderTransitionEffect == 1)
                {
                    fDamping = 0.3f;
                }
                if(bInstaFadeMix)
                    fDamping = 0.04f;

                // The distortion grade ramps from 0 up to fDamping over the first part, then back
                // down to 0 over the second part.
                if (iCounter < iShiftTime)
                {
                    Program.game.xRenderMaster.xDistortions.fDistortGrade = (((float)(iCounter)) / iShiftTime) * fDamping;
                }
                else if (iCounter < iShiftTime + iWaitTime)
                {
                    Program.game.xRenderMaster.xDistortions.fDistortGrade = (1 - ((float)(iCounter - iShiftTime) / iWaitTime)) * fDamping;
                }
                else if (iCounter == iRollState)
                {
                    Program.game.xRenderMaster.xDistortions = null;
                }

                if (iCounter == iRollState)
                {
                    return true;
                }
                return false;
            }

            public override void RenderTransitionStencil(SpriteBatch spriteBatch, int iPass)
            {
                // Only pass 0 gets a stencil. The scale works out to iCounter/24, so the
                // 150-pixel-radius circle grows to scale 5 (radius 750) by counter 120.
                if (iPass == 0)
                {
                    float fGrade = iCounter / 120.0f;
                    fGrade = fGrade * 75.0f * 10.0f;
                    fGrade = fGrade / 150.0f;

                    spriteBatch.Draw(txCircleRad150,
                        v2Source - Program.game.xCamera.v2TopLeft, null, Color.LightCyan,
                        0, new Vector2(150, 150), (float)fGrade, SpriteEffects.None, 0.0f);
                }
            }
        }
        /// <summary>
        /// Reveals pass1 through a growing circle centred on v2Source over pass2. The circle's
        /// radius is iCounter·6.25 pixels, reaching 750 at the 120th and final frame.
        /// </summary>
        public class SourceCircleTransition : PlayfieldRenderPassTransition
        {
            public int iCounter = 0;
            public Vector2 v2Source;
            public SourceCircleTransition(Vector2 v2Source)
            {
                this.v2Source = v2Source;
            }

            public override void MergePlayfields(GraphicsDevice GraphicsDevice, SpriteBatch spriteBatch, RenderTarget2D pass1, RenderTarget2D pass2, RenderTarget2D merge)
            {
                GraphicsDevice.SetRenderTarget(merge);
                GraphicsDevice.Clear(Color.Transparent);
                float fGrade = iCounter / 120.0f;
                
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null, null);
                spriteBatch.Draw(pass2, Vector2.Zero, Color.White);
                // The source point is world-space, so it is converted to screen-space by
                // subtracting the camera's top-left. Only pixels inside that radius take pass1.
                Program.game._RenderMaster_BeginStencil(v2Source - Program.game.xCamera.v2TopLeft, fGrade * 75 * 10);
                spriteBatch.Draw(pass1, Vector2.Zero, Color.White);
                Program.game._RenderMaster_EndStencil();
                spriteBatch.End();


                // A second additive batch draws a glowing ring at the circle's edge. The ring's
                // scale relative to its 150-pixel radius matches the stencil.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.PointClamp,
                    DepthStencilState.Default, null, null);
                float fScale = fGrade * 75 * 10;
                Color c = Color.White * 0.7f;
                // The ring tint follows the season of pass one: light green for summer, orange-red
                // for fall, and white otherwise, all at 0.7 strength.
                if (enPlayfieldPassOne == PlayfieldRenderPass.Season_Summer)
                {
                    c = Color.LightGreen * 0.7f;
                }
                else if (enPlayfieldPassOne == PlayfieldRenderPass.Season_Fall)
                {
                    c = Color.OrangeRed * 0.7f;
                }
                // Two copies of the ring spin in opposite directions at 0.03 radians per frame.
                spriteBatch.Draw(txTransitionCircleRad150,
                        v2Source - Program.game.xCamera.v2TopLeft, null, c,
                        iCounter * 0.03f, new Vector2(150, 150), fScale / 150, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(txTransitionCircleRad150,
                        v2Source - Program.game.xCamera.v2TopLeft, null, c,
                        iCounter * -0.03f, new Vector2(150, 150), fScale / 150, SpriteEffects.None, 0.0f);
                spriteBatch.End();
            }

            public override bool Update()
            {
                iCounter++;
                float fGrade = iCounter / 120.0f;
                // The transition finishes on the 120th call.
                if (iCounter == 120)
                {
                    return true;
                }
                return false;
            }

            public override void RenderTransitionStencil(SpriteBatch spriteBatch, int iPass)
            {
                if (iPass == 0)
                {
                    float fGrade = iCounter / 120.0f;
                    fGrade = fGrade * 75.0f * 10.0f;
                    fGrade = fGrade / 150.0f;

                    spriteBatch.Draw(txCircleRad150, 
                        v2Source - Program.game.xCamera.v2TopLeft, null, Color.LightCyan,
                        0, new Vector2(150, 150), (float)fGrade, SpriteEffects.None, 0.0f);
                }
            }
        }
        /// <summary>
        /// Same circle reveal as SourceCircleTransition, but the edge ring fades out early while
        /// the reveal keeps growing for the full 120 frames.
        /// </summary>
        public class SourceCircleTransition_ShortDistance : PlayfieldRenderPassTransition
        {
            public int iCounter = 0;
            public Vector2 v2Source;
            public SourceCircleTransition_ShortDistance(Vector2 v2Source)
            {
                this.v2Source = v2Source;
            }

            public override void MergePlayfields(GraphicsDevice GraphicsDevice, SpriteBatch spriteBatch, RenderTarget2D pass1, RenderTarget2D pass2, RenderTarget2D merge)
            {
                GraphicsDevice.SetRenderTarget(merge);
                GraphicsDevice.Clear(Color.Transparent);
                float fGrade = iCounter / 120.0f;

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null, null);
                spriteBatch.Draw(pass2, Vector2.Zero, Color.White);
                Program.game._RenderMaster_BeginStencil(v2Source - Program.game.xCamera.v2TopLeft, fGrade * 75 * 10);
                spriteBatch.Draw(pass1, Vector2.Zero, Color.White);
                Program.game._RenderMaster_EndStencil();
                spriteBatch.End();


                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.PointClamp,
                    DepthStencilState.Default, null, null);
                float fScale = fGrade * 75 * 10;
                float fFlicker = 1.0f;
                // The ring dims once its radius passes 120 and reaches 0 at 150, which is counter
                // 24. Example: counter 20 gives radius 125 and flicker 1 − 5/30 ≈ 0.83. Below 0 it
                // is clamped.
                if (fScale > 120)
                {
                    fFlicker = 1.0f - (fScale - 120) / 30; 
                }
                if (fFlicker < 0)
                {
                    fFlicker = 0;
                }
                Color c = Color.White * 0.7f;
                if (enPlayfieldPassOne == PlayfieldRenderPass.Season_Summer)
                {
                    c = Color.LightGreen * 0.7f;
                }
                else if (enPlayfieldPassOne == PlayfieldRenderPass.Season_Fall)
                {
                    c = Color.OrangeRed * 0.7f;
                }
                c *= fFlicker;
                spriteBatch.Draw(txTransitionCircleRad150,
                        v2Source - Program.game.xCamera.v2TopLeft, null, c,
                        iCounter * 0.03f, new Vector2(150, 150), fScale / 150, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(txTransitionCircleRad150,
                        v2Source - Program.game.xCamera.v2TopLeft, null, c,
                        iCounter * -0.03f, new Vector2(150, 150), fScale / 150, SpriteEffects.None, 0.0f);
                spriteBatch.End();
            }

            public override bool Update()
            {
                iCounter++;
                float fGrade = iCounter / 120.0f;
                if (iCounter == 120)
                {
                    return true;
                }
                return false;
            }

            public override void RenderTransitionStencil(SpriteBatch spriteBatch, int iPass)
            {
                if (iPass == 0)
                {
                    float fGrade = iCounter / 120.0f;
                    fGrade = fGrade * 75.0f * 10.0f;
                    fGrade = fGrade / 150.0f;

                    spriteBatch.Draw(txCircleRad150,
                        v2Source - Program.game.xCamera.v2TopLeft, null, Color.LightCyan,
                        0, new Vector2(150, 150), (float)fGrade, SpriteEffects.None, 0.0f);
                }
            }
        }
        /// <summary>
        /// Cross-fades from pass2 to pass1 while a second copy of each spins one full turn around
        /// v2Source over iSpinTime frames.
        /// </summary>
        public class WorldSpinTransition : PlayfieldRenderPassTransition
        {
            public int iCounter = 0;
            public Vector2 v2Source;
            public int iSpinTime;
            public List<RenderComponent> lrcToExistInNewWorld = new List<RenderComponent>();

            public WorldSpinTransition(Vector2 v2Source, int iSpinTime, List<RenderComponent> lrcToExistInNewWorld)
            {
                this.v2Source = v2Source;
                this.iSpinTime = iSpinTime;
                this.lrcToExistInNewWorld = lrcToExistInNewWorld;
            }

            public override void MergePlayfields(GraphicsDevice GraphicsDevice, SpriteBatch spriteBatch, RenderTarget2D pass1, RenderTarget2D pass2, RenderTarget2D merge)
            {
                GraphicsDevice.SetRenderTarget(merge);
                // The merge target is only cleared on the first frame. Later frames draw over
                // whatever the target already holds.
                if (iCounter == 1)
                {
                    GraphicsDevice.Clear(Color.Transparent);
                }

                // Progress from 0 to 1. Because the position and the origin are both v2Source,
                // each draw pivots around that screen point without shifting.
                float fGrade = ((float)iCounter) / iSpinTime;

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null, null);
                // The first pair is unrotated and the second pair is rotated by 2π·fGrade. Both
                // pairs fade pass2 out and pass1 in.
                spriteBatch.Draw(pass2, v2Source, null, Color.White * (1 - fGrade), 0, v2Source, 1.0f, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(pass1, v2Source, null, Color.White * fGrade, 0, v2Source, 1.0f, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(pass2, v2Source, null, Color.White * (1 - fGrade), MathHelper.TwoPi * fGrade, v2Source, 1.0f, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(pass1, v2Source, null, Color.White * fGrade, MathHelper.TwoPi * fGrade, v2Source, 1.0f, SpriteEffects.None, 0.0f);

                spriteBatch.End();
            }

            /// <summary>
            /// Adds the given components to the sorted render list for the new world.
            /// RevertSettingChanges unregisters the same components.
            /// </summary>
            public override void ApplySettingChanges()
            {
                foreach (RenderComponent rc in lrcToExistInNewWorld)
                {
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(rc);
                }
            }

            public override bool Update()
            {
                iCounter++;
                float fGrade = iCounter / 120.0f;
                // Finishes when the counter reaches iSpinTime.
                if (iCounter == iSpinTime)
                {
                    return true;
                }
                return false;
            }
            public override void RevertSettingChanges()
            {
                foreach (RenderComponent rc in lrcToExistInNewWorld)
                {
                    rc.Unregister();
                }
            }

            public override void RenderTransitionStencil(SpriteBatch spriteBatch, int iPass)
            {

            }
        }
        /// <summary>
        /// Keeps a list of frame ages for zoom instances that are spawned at fixed intervals and
        /// expire at a set age, plus the parameters used to draw them.
        /// </summary>
        public class CoolZoomControls 
        {
            public List<float> lfCoolZoomInstances = new List<float>();
            public float fDesaturation = 0;
            public int iFadeOutAt = 30;
            public int iDelayBetween = 5;
            public int iSurvivePerThing = 50;
            public int iCounter = 0;
            public float fScaleLength = 0.3f;
            public float fMaxAlpha = 0.1f;
            public Vector2 v2OriginPoint = Vector2.Zero;
            public bool bInCoolZoom = false;

            /// <summary>
            /// Resets the state and pre-fills it with staggered ages so the effect starts looking
            /// full. Example with the defaults: 50/5 = 10 ages (0, 5, …, 45), added twice, giving
            /// 20 entries.
            /// </summary>
            public void Enter(Vector2 v2OriginPoint,int iFadeOutAt = 30, int iDelayBetween = 5, int iSurvivePerThing = 50, int iPreSpawn = 2, float fScaleLength = 0.3f, float fMaxAlpha = 0.1f, float fDesaturation = 0)
            {
                this.fDesaturation = fDesaturation;
                this.iFadeOutAt = iFadeOutAt;
                this.iDelayBetween = iDelayBetween;
                this.iSurvivePerThing = iSurvivePerThing;
                this.fScaleLength = fScaleLength;
                this.fMaxAlpha = fMaxAlpha;
                this.v2OriginPoint = v2OriginPoint;
                bInCoolZoom = true;
                lfCoolZoomInstances.Clear();
                for (int i = 0; i < iPreSpawn; i++)
                {
                    for (int j = 0; j < iSurvivePerThing / iDelayBetween; j++)
                    {                        
                        lfCoolZoomInstances.Add(j * iDelayBetween);
                    }
                }
                iCounter = 0;
            }

            public void Update()
            {
                // A new age-0 instance is added every iDelayBetween frames, but only while the
                // counter is below iFadeOutAt. With the defaults that is at counters 0, 5, …, 25.
                if (iCounter < iFadeOutAt && iCounter % iDelayBetween == 0)
                {
                    lfCoolZoomInstances.Add(0);
                }

                for (int i = 0; i < lfCoolZoomInstances.Count; i++)
                {
                    // Every age goes up by one. Entries that reach iSurvivePerThing are removed,
                    // and the index steps back so the next entry is not skipped.
                    lfCoolZoomInstances[i]++;
                    if (lfCoolZoomInstances[i] >= iSurvivePerThing)
                    {
                        lfCoolZoomInstances.RemoveAt(i--);
                    }
                }

                // The zoom ends once spawning has stopped and the last instance has expired. With
                // the defaults, the age-0 instance added at counter 25 reaches 50 at counter 74,
                // so the zoom turns off then.
                if (lfCoolZoomInstances.Count == 0 && iCounter > iFadeOutAt)
                {
                    bInCoolZoom = false;
                }

                iCounter++;
            }

        }

        /// <summary>
        /// Eases fScale linearly between 1 and fTarget. iZoomProgress is positive while zooming in
        /// or holding, negative while zooming out, and 0 when idle.
        /// </summary>
        public class ZoomControls
        {
            public float fTarget = 2.0f;
            public int iZoomProgress = 0;
            public int iZoomingTime = 30;
            public Vector2 v2ScreenPosition;
            public float fScale = 1.0f;
            public float fProgress = 0;
            /// <summary>
            /// Zooming starts at progress 1, so the first Update already gives 1 + (target −
            /// 1)/time rather than exactly 1.
            /// </summary>
            public void EnterZoom(Vector2 v2ScreenPosition, float fTargetZoomLevel, int iZoomingTime)
            {
                this.iZoomingTime = iZoomingTime;
                this.v2ScreenPosition = v2ScreenPosition;
                this.fTarget = fTargetZoomLevel;
                iZoomProgress = 1;
            }
            /// <summary>
            /// The exit can use its own duration, and the zoom-out keeps the last fTarget.
            /// </summary>
            public void ExitZoom(int iZoomTime)
            {
                this.iZoomingTime = iZoomTime;
                iZoomProgress = -1;
            }
            public void ExitZoomImmediately()
            {
                iZoomProgress = 0;
                fScale = 1.0f;                
            }
            public void Update()
            {
                if (iZoomProgress != 0)
                {
                    if (iZoomProgress > 0)
                    {
                        // Example with target 2 and time 30: progress 15 gives scale 1.5. Once
                        // progress reaches 30 it stops rising and the scale holds at 2 until an
                        // exit is called.
                        fScale = 1.0f + (fTarget - 1) * (iZoomProgress / (float)(iZoomingTime));
                        if (iZoomProgress < iZoomingTime)
                        {
                            iZoomProgress++;
                        }
                    }
                    else
                    {
                        // Example zooming out with target 2 and time 30: −1 gives 1.967 and −30
                        // gives 1.0. On the next update progress goes back to 0, leaving fScale at
                        // 1.
                        fScale = 1.0f + (fTarget - 1) * (1.0f - (-iZoomProgress / (float)(iZoomingTime)));
                        if (iZoomProgress > -iZoomingTime)
                        {
                            iZoomProgress--;
                        }
                        else
                        {
                            iZoomProgress = 0;
                        }
                    }
                }
            }
        }

    }

}
