/*
 * Dissolves an animated effect into rising pixels one row at a time from the top. The constructor
 * first trims iOffsetY rows off the current animation frame. Each Update then reads the top
 * remaining row, shrinks the frame by that row and spawns drifting particles for a share of its
 * opaque pixels. This repeats until the frame height reaches zero and the watcher marks itself for
 * removal. The particles join the source effect's chain render list, and the frame changes are
 * made directly on the current Animation object.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;

namespace Watchers
{
    public class FadeAwayInPixelSmoke : Watcher
    {
        public SortedAnimated xEffect;
        public int iCurrentOffset;

        /// <summary>
        /// Rows peeled per update; with 1, a 24-row frame ends after 24 updates.
        /// </summary>
        public int iDisappearSpeed = 1;

        public FadeAwayInPixelSmoke(SortedAnimated xEffect, int iOffsetY = 0)
        {
            this.xEffect = xEffect;

            iCurrentOffset = iOffsetY;
            // Trims the top: render height drops, and the Y override and position offset move by
            // iOffsetY. The frame rectangle is then recomputed from them; with iOffsetY 0, only
            // the recompute has an effect.
            xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().iOffsetYOverride = iOffsetY;
            xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().iCellRenderHeight -= iOffsetY;
            xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().v2PositionOffset.Y -= iOffsetY;
            xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().UpdateRecCurrentFrame();
        }

        public override void Update()
        {
            Texture2D txSelected = xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().txTexture;
            Animation xSourceAnimation = xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation();


            Dictionary<Vector2, Color> dpcFoundColors = new Dictionary<Vector2, Color>();
            for (int k = 0; k < iDisappearSpeed; k++)
            {
                Rectangle recTemp = xSourceAnimation.recCurrentFrame;
                // A one-row rectangle at the current top of the frame.
                Rectangle recCurrentCell = new Rectangle(recTemp.X, recTemp.Y, recTemp.Width, 1);


                for (int j = 0; j < recCurrentCell.Width; j++)
                {
                    Color cFoundColor = Utility.GetColorFromTexturePosition(new Point(recCurrentCell.X + j, recCurrentCell.Y), txSelected);

                    if (cFoundColor.A >= 225)
                    {
                        // The key's Y is minus the position offset's Y, which rises by 1 per
                        // peeled row, so rows read in one update get different keys.
                        dpcFoundColors.Add(new Vector2(-xSourceAnimation.v2PositionOffset.X + (j), -xSourceAnimation.v2PositionOffset.Y), cFoundColor);
                    }
                }

                // Removes the row just read: the frame starts one row lower and is one row
                // shorter, with render height, override and position offset kept in step.
                xSourceAnimation.iCellRenderHeight--;
                xSourceAnimation.iOffsetYOverride++;
                xSourceAnimation.recCurrentFrame.Y += 1;
                xSourceAnimation.recCurrentFrame.Height -= 1;
                xSourceAnimation.v2PositionOffset.Y -= 1f;

                // Stops at zero height even partway through the loop, and rows already read still
                // spawn particles this update.
                if (xSourceAnimation.recCurrentFrame.Height == 0)
                {
                    bToBeDestroyed = true;
                    break;
                }
            }

            foreach (KeyValuePair<Vector2, Color> kvPair in dpcFoundColors)
            {
                // With the debug flag "Small", four pixels in five are kept at normal scale.
                // Otherwise one in three is kept, drawn at double scale below.
                if (CAS.IsDebugFlagSet("Small"))
                {
                    if (CAS.RandomInVisual.Next(5) <= 0)
                    {
                        continue;
                    }
                }
                else
                {
                    if (CAS.RandomInVisual.Next(3) <= 1)
                    {
                        continue;
                    }
                }

                Vector2 v2CurrentPos = kvPair.Key;
                Color cCurrentColor = kvPair.Value;


                Vector2 v2Pos = xEffect.xRenderComponent.xTransform.v2Pos;
                Vector2 v2OffsetPos = v2CurrentPos + xEffect.xRenderComponent.v2OffsetRenderPos;


                // Particles drift right at 0.2 and up at 0.2 to 1.2, live 30 frames with a
                // 10-frame fade, and use the speed modifier (1.1, 1.0).
                _Effect_MovingAnimated xEffect2 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                    v2Pos,
                    SortedAnimated.SortedAnimatedEffects.Particle_ArbitraryPixel,
                    new Vector2(0.2f, -0.2f - 1.0f * (float)CAS.RandomInVisual.NextDouble()),
                    30, 10,
                    new Vector2(1.1f, 1.0f), RenderMaster.SubRenderLayer.DoNotRegister));

                xEffect2.xRenderComponent.v2OffsetRenderPos = v2OffsetPos;
                xEffect2.xRenderComponent.cColor = cCurrentColor;
                if (!CAS.IsDebugFlagSet("Small"))
                {
                    xEffect2.xRenderComponent.fScale = 2f;
                }
                xEffect2.bMoveOffsetNotPosition = true;
                // Each particle waits 0 to 9 updates before moving, or 0 to 14 with the debug flag
                // "Quick".
                xEffect2.iCountDownUntilMove = CAS.RandomInVisual.Next(10);
                if (CAS.IsDebugFlagSet("Quick"))
                {
                    xEffect2.iCountDownUntilMove = CAS.RandomInVisual.Next(15);
                }

                // The particle's render component is added to the source's chain render list and
                // flagged registered, so it is carried by the source's render component rather
                // than registered on its own.
                xEffect.xRenderComponent.lxChainRender.Add(xEffect2.xRenderComponent);
                xEffect2.xRenderComponent.bRegistered = true;
            }
        }
    }

}
