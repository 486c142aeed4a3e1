/*
 * Breaks a sprite into flying pixels. When added, it reads the current image of a render component
 * and keeps each nearly opaque pixel with its position. It then spawns a moving particle for each
 * sampled pixel, flying out from the image's center and fading. Animated components use their
 * current animation frame and honour the tuning fields; static components use their whole texture
 * with fixed sampling. All work happens once in OnAdd, which then marks the watcher for removal,
 * so the public tuning fields must be set before the watcher is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class FadeAwayInPixelExplosion : Watcher
    {
        /// <summary>
        /// These field defaults are replaced by the constructors, whose own defaults are iFadeOutAt
        /// 5 and iFadeOutTime 15.
        /// </summary>
        public float fStartSpeed = 2f;
        public float fSpeedMod = 0.95f;
        public int iFadeOutAt = 20;
        public int iFadeOutTime = 5;
        public int iCurrentOffset;
        /// <summary>
        /// Pixel colors keyed by position relative to the sprite's offset. The Explode methods fill
        /// it and never clear it, and Dictionary.Add throws on a repeated key, so each instance
        /// explodes once.
        /// </summary>
        public Dictionary<Vector2, Color> dpcFoundColors = new Dictionary<Vector2, Color>();
        public bool bDesaturate;
        public int iOffsetY;
        /// <summary>
        /// When above 0, each pixel is kept with this probability instead of the default sampling.
        /// This applies to animated sources only.
        /// </summary>
        public float fOverrideAppearChance;
        /// <summary>
        /// If not zero, replaces the animation's position offset when computing flight direction;
        /// the pixel's own place is unchanged.
        /// </summary>
        public Vector2 v2OverrideOffset = Vector2.Zero;
        /// <summary>
        /// If not zero, every particle flies this way instead of outward from the center, and the
        /// value is not normalized here.
        /// </summary>
        public Vector2 v2OverrideDirection = Vector2.Zero;

        /// <summary>
        /// Effects picked at random for animated particles; when the list is empty, plain pixel
        /// particles are used.
        /// </summary>
        public List<SortedAnimated.SortedAnimatedEffects> lenEffects = new List<SortedAnimated.SortedAnimatedEffects>();

        public RenderComponent rc;
        public float fDisappearEffectRandomTimeWarp;
        /// <summary>
        /// The older pixel burst for animated sources: more pixels and no doubled scale.
        /// </summary>
        public bool bUseLegacy;
        public int iSpecialVersion;

        public FadeAwayInPixelExplosion(RenderComponent xRenderComponent, int iOffsetY = 0, float fStartSpeed = 2.0f, float fSpeedMod = 0.95f, int iFadeOutAt = 5, int iFadeOutTime = 15, bool bDesaturate = false) : this(xRenderComponent, Vector2.Zero, iOffsetY, fStartSpeed, fSpeedMod, iFadeOutAt, iFadeOutTime, bDesaturate)
        {
        }

        public FadeAwayInPixelExplosion(RenderComponent xRenderComponent, Vector2 v2OverrideOffsetPos, int iOffsetY = 0, float fStartSpeed = 2.0f, float fSpeedMod = 0.95f, int iFadeOutAt = 5, int iFadeOutTime = 15, bool bDesaturate = false)
        {
            this.bDesaturate = bDesaturate;
            this.fStartSpeed = fStartSpeed;
            this.fSpeedMod = fSpeedMod;
            this.iFadeOutAt = iFadeOutAt;
            this.iFadeOutTime = iFadeOutTime;
            v2OverrideOffset = v2OverrideOffsetPos;
            this.iOffsetY = iOffsetY;

            // A null component marks the watcher for removal and leaves rc null, so OnAdd matches
            // neither type and spawns nothing.
            if (xRenderComponent == null)
            {
                bToBeDestroyed = true;
                return;
            }

            rc = xRenderComponent;
        }

        public override void OnAdd()
        {
            // Component types other than animated or static produce no particles; the watcher is
            // removed either way.
            if (rc is AnimatedRenderComponent)
            {
                ExplodeAnimated(rc as AnimatedRenderComponent, iOffsetY);
            }
            else if (rc is StaticRenderComponent)
            {
                ExplodeStatic(rc as StaticRenderComponent, iOffsetY);
            }

            bToBeDestroyed = true;
        }

        public void ExplodeAnimated(AnimatedRenderComponent xRenderComponent, int iOffsetY)
        {
            // Refreshes the frame rectangle before reading it, so the pixels match the animation's
            // current frame.
            xRenderComponent.GetCurrentAnimation().UpdateRecCurrentFrame();
            Texture2D txToUse = xRenderComponent.GetCurrentAnimation().txTexture;
            Animation xSourceAnimation = xRenderComponent.GetCurrentAnimation();
            Rectangle recCurrentFrame = xSourceAnimation.recCurrentFrame;
            // Only the part of the frame inside its texture is read: a blank placeholder texture
            // (1 x 1, no art) is smaller than the frame, and reading past it threw.
            Rectangle recCell = Rectangle.Intersect(new Rectangle(recCurrentFrame.X, recCurrentFrame.Y, recCurrentFrame.Width, recCurrentFrame.Height), txToUse.Bounds);

            for (int i = 0; i < recCell.Height; i++)
            {
                for (int j = 0; j < recCell.Width; j++)
                {
                    Color cFoundColor = Utility.GetColorFromTexturePosition(new Point(recCell.X + j, recCell.Y + i), txToUse);

                    // Only pixels with alpha 225 or more are used, so soft edges are dropped.
                    if (cFoundColor.A >= 225)
                    {
                        if (bDesaturate)
                        {
                            Vector3 v3Color = cFoundColor.ToVector3();
                            // Gray uses the weights 0.3, 0.59 and 0.11 on red, green and blue. For
                            // example, pure red (1, 0, 0) becomes gray 0.3.
                            float gray = Vector3.Dot(v3Color, new Vector3(0.3f, 0.59f, 0.11f));
                            cFoundColor = new Color(gray, gray, gray);
                        }

                        int iXToUse = j;
                        if (xSourceAnimation.enSpriteEffect == SpriteEffects.FlipHorizontally)
                        {
                            // Mirrors the column for flipped sprites; with width 16, column 0 maps
                            // to 15 and column 15 to 0, so the mirrored range covers the same
                            // columns as the unflipped one.
                            iXToUse = recCurrentFrame.Width - 1 - j;
                        }

                        // Keys are the frame column and row minus the animation's position offset.
                        // Column and row differ for each pixel, so keys don't repeat within one
                        // frame.
                        dpcFoundColors.Add(new Vector2(-xSourceAnimation.v2PositionOffset.X + (iXToUse), -xSourceAnimation.v2PositionOffset.Y + i), cFoundColor);
                    }
                }
            }

            // Spirit particles (the default) skip two pixels in three and draw at double scale;
            // the legacy look skips one in five at normal scale.
            bool bIsSpirit = !bUseLegacy;
            foreach (KeyValuePair<Vector2, Color> kvPair in dpcFoundColors)
            {
                // With an override chance, a pixel is kept when a draw in [0, 1) is not above it,
                // so 0.25 keeps about a quarter. Otherwise spirit mode keeps a pixel only on a
                // draw of 2 from Next(3), and legacy mode drops it only on a draw of 0 from
                // Next(5).
                if (fOverrideAppearChance > 0)
                {
                    if (CAS.RandomInVisual.NextDouble() > fOverrideAppearChance)
                    {
                        continue;
                    }
                }
                else
                {
                    if (bIsSpirit)
                    {
                        if (CAS.RandomInVisual.Next(3) <= 1)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (CAS.RandomInVisual.Next(5) <= 0)
                        {
                            continue;
                        }
                    }
                }

                Vector2 v2CurrentPos = kvPair.Key;
                Color cCurrentColor = kvPair.Value;

                Vector2 v2Pos = xRenderComponent.xTransform.v2Pos;
                // Each particle starts at the source transform's position. The pixel's place goes
                // into the render offset, shifted by the source's own render offset.
                Vector2 v2OffsetPos = v2CurrentPos + xRenderComponent.v2OffsetRenderPos;

                Vector2 v2EffectPosOffset = xSourceAnimation.v2PositionOffset;
                if (v2OverrideOffset != Vector2.Zero)
                {
                    v2EffectPosOffset = v2OverrideOffset;
                }

                // Adding the offset back gives the pixel's place in the frame, so the direction
                // points away from the frame's center. Example: in a 32 x 32 frame with zero
                // offset, pixel (0, 0) gives (-16, -16), up and left.
                Vector2 v2MovementDirection = Utility.Normalize((v2CurrentPos + v2EffectPosOffset) - new Vector2(recCurrentFrame.Width, recCurrentFrame.Height) / 2f);
                if (v2OverrideDirection != Vector2.Zero)
                {
                    v2MovementDirection = v2OverrideDirection;
                }

                _Effect_MovingAnimated xEffect;
                if (lenEffects.Count == 0)
                {
                    // Speed is fStartSpeed times a factor in [0.5, 1). Lifetime is iFadeOutAt +
                    // iFadeOutTime frames, 20 with the constructor defaults, and iFadeOutTime is
                    // passed as the fade length. fSpeedMod is passed through as the speed
                    // modifier.
                    xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        v2Pos,
                        SortedAnimated.SortedAnimatedEffects.Particle_ArbitraryPixel,
                        v2MovementDirection * fStartSpeed * (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble()),
                        iFadeOutAt + iFadeOutTime, iFadeOutTime, fSpeedMod, RenderMaster.SubRenderLayer.Sorted));
                    xEffect.xRenderComponent.v2OffsetRenderPos = v2OffsetPos;
                    // Plain pixel particles take the source pixel's color, and in spirit mode they
                    // are drawn at double scale.
                    xEffect.xRenderComponent.cColor = cCurrentColor;
                    xEffect.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                    if (bIsSpirit)
                    {
                        xEffect.xRenderComponent.fScale = 2.0f;
                    }
                }
                else
                {
                    // A random effect from lenEffects is used as it is, with no tint and no
                    // scaling.
                    SortedAnimated.SortedAnimatedEffects enEffect = lenEffects[CAS.RandomInVisual.Next(lenEffects.Count)];

                    xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        v2Pos,
                        enEffect,
                        v2MovementDirection * fStartSpeed * (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble()),
                        iFadeOutAt + iFadeOutTime, iFadeOutTime, fSpeedMod, RenderMaster.SubRenderLayer.Sorted));
                    xEffect.xRenderComponent.v2OffsetRenderPos = v2OffsetPos;
                    xEffect.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                }
                xEffect.bMoveOffsetNotPosition = true;
            }

            // Marks removal here too, so a direct call also ends the watcher.
            bToBeDestroyed = true;
        }

        /// <summary>
        /// Static version: it reads the whole texture and uses v2Offset in place of an animation
        /// offset. It always keeps one pixel in three at double scale and ignores
        /// fOverrideAppearChance, lenEffects and v2OverrideOffset, while v2OverrideDirection still
        /// applies. It does not mark removal itself; OnAdd does.
        /// </summary>
        public void ExplodeStatic(StaticRenderComponent xRenderComponent, int iOffsetY)
        {
            iCurrentOffset = iOffsetY;

            Texture2D txToUse = xRenderComponent.txTexture;
            Rectangle recTexture = txToUse.Bounds;
            Rectangle recCell = new Rectangle(recTexture.X, recTexture.Y, recTexture.Width, recTexture.Height);

            for (int i = 0; i < recCell.Height; i++)
            {
                for (int j = 0; j < recCell.Width; j++)
                {
                    Color cFoundColor = Utility.GetColorFromTexturePosition(new Point(recCell.X + j, recCell.Y + i), txToUse);

                    if (cFoundColor.A >= 225)
                    {
                        // Keys are texture column and row minus v2Offset, relative to the sprite's
                        // offset as in the animated case.
                        dpcFoundColors.Add(new Vector2(-xRenderComponent.v2Offset.X + j, -xRenderComponent.v2Offset.Y + i), cFoundColor);
                    }
                }
            }

            bool bIsSpirit = true;
            foreach (KeyValuePair<Vector2, Color> kvPair in dpcFoundColors)
            {
                if (bIsSpirit)
                {
                    if (CAS.RandomInVisual.Next(3) <= 1)
                    {
                        continue;
                    }
                }
                else
                {
                    if (CAS.RandomInVisual.Next(5) <= 0)
                    {
                        continue;
                    }
                }

                Vector2 v2CurrentPos = kvPair.Key;
                Color cCurrentColor = kvPair.Value;

                Vector2 v2Pos = xRenderComponent.xTransform.v2Pos;
                Vector2 v2OffsetPos = v2CurrentPos + xRenderComponent.v2OffsetRenderPos;

                // v2Offset is added back, so the direction runs from the texture's center out to
                // the pixel.
                Vector2 v2MovementDirection = Utility.Normalize((v2CurrentPos + xRenderComponent.v2Offset) - new Vector2(recTexture.Width, recTexture.Height) / 2f);
                if (v2OverrideDirection != Vector2.Zero)
                {
                    v2MovementDirection = v2OverrideDirection;
                }

                _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                    v2Pos,
                    SortedAnimated.SortedAnimatedEffects.Particle_ArbitraryPixel,
                    v2MovementDirection * fStartSpeed * (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble()),
                    iFadeOutAt + iFadeOutTime, iFadeOutTime, fSpeedMod, RenderMaster.SubRenderLayer.Sorted));
                xEffect.xRenderComponent.v2OffsetRenderPos = v2OffsetPos;
                xEffect.xRenderComponent.cColor = cCurrentColor;
                xEffect.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                if (bIsSpirit)
                {
                    xEffect.xRenderComponent.fScale = 2.0f;
                }
                xEffect.bMoveOffsetNotPosition = true;
            }
        }

        /// <summary>
        /// Nothing to do per update, since the explosion is spawned once in OnAdd.
        /// </summary>
        public override void Update()
        {
        }
    }
}
