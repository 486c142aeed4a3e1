/*
 * Draws a placement box for a held housing item: a translucent filled rectangle of v2Size at
 * v2TopLeftPosition, green when bAllowedPosition is set and red otherwise, with a corner piece at
 * each of its four corners. Render reads the current frame of the hand animation in xHandRC to
 * pulse the box. Frame 5 draws it one pixel larger on each side, frame 6 pushes the corner pieces
 * outward, and frames 5 to 7 use a stronger alpha. RenderReal then caps the alpha at
 * rcFollowAlpha's, so the box fades together with that component.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Security.Cryptography;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lidgren.Network;

namespace SoG
{
    /// <summary>
    /// Render component which is to be attached to the entity being held by the player
    /// But which will not render at the same scale. A green or red box will be displayed instead, representing the final size and position.
    /// </summary>
    public class HousingItemSelectionRenderComponent : RenderComponent
    {
        /// <summary>
        /// When set, the box's alpha never exceeds this component's fAlpha.
        /// </summary>
        public RenderComponent rcFollowAlpha = null;
        public AnimatedRenderComponent xHandRC;
        public Vector2 v2Size = Vector2.One;
        /// <summary>
        /// World coordinates; RenderReal converts them to screen space by subtracting the camera's
        /// top-left.
        /// </summary>
        public Vector2 v2TopLeftPosition = Vector2.One;
        public bool bAllowedPosition = true;

        public HousingItemSelectionRenderComponent(AnimatedRenderComponent xHandRC)
        {
            this.xHandRC = xHandRC;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            int _iAnimFrame = xHandRC.GetCurrentAnimation().iRenderedFrame;
            
            // Color and alpha are reset on each call because RenderReal may have lowered fAlpha to
            // rcFollowAlpha's value in the previous frame; without the reset, it would stay
            // lowered.
            cColor = new Color(24, 145, 32);
            fAlpha = 0.35f;

            if (!bAllowedPosition)
            {
                cColor = new Color(255, 0, 0);
            }

            if (_iAnimFrame == 5)
            {
                fAlpha = 0.5f;
                // Example: a 32x16 box at (10,10) is drawn at (9,9) with size 34x18.
                RenderReal(spriteBatch, v2TopLeftPosition - new Vector2(1, 1), v2Size + new Vector2(2, 2),0);
            }
            else if (_iAnimFrame == 6)
            {
                fAlpha = 0.45f;
                RenderReal(spriteBatch, v2TopLeftPosition, v2Size, 1);
            }
            else if (_iAnimFrame == 7)
            {
                fAlpha = 0.4f;
                RenderReal(spriteBatch, v2TopLeftPosition, v2Size,0);
            }
            else
            {
                RenderReal(spriteBatch, v2TopLeftPosition, v2Size, 0);
            }
        }

        private void RenderReal(SpriteBatch spriteBatch, Vector2 v2TL, Vector2 v2S, int iExtraEdgeOffset = 0)
        {
            if (rcFollowAlpha != null && rcFollowAlpha.fAlpha < fAlpha)
            {
                fAlpha = rcFollowAlpha.fAlpha;
            }

            Vector2 _v2SIDim = Utility.Vector2_ToInts(v2TL - xCamera.v2TopLeft);
            // The size is truncated to whole pixels.
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)_v2SIDim.X, (int)_v2SIDim.Y, (int)v2S.X, (int)v2S.Y), cColor * fAlpha);

            Color _cTemp = Color.White;
            if (!bAllowedPosition)
            {
                _cTemp = Color.Red;
            }

            // The corners stay fully opaque at any nonzero alpha and are hidden only when alpha is
            // exactly 0.
            if (fAlpha == 0)
            {
                _cTemp *= fAlpha;
            }

            //Edge
            spriteBatch.Draw(House.txSelectorEdge, _v2SIDim + new Vector2(-1, -1) * iExtraEdgeOffset + v2OffsetRenderPos, null, _cTemp);
            // Each corner piece is turned a further quarter turn, going clockwise from the
            // top-left, so one texture serves all four corners; iExtraEdgeOffset moves each piece
            // diagonally outward by one pixel. v2OffsetRenderPos shifts the corners but not the
            // filled rectangle.
            spriteBatch.Draw(House.txSelectorEdge, _v2SIDim + new Vector2(v2S.X, 0) + new Vector2(1, -1) * iExtraEdgeOffset + v2OffsetRenderPos, null, _cTemp, (float)Math.PI * 0.5f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(House.txSelectorEdge, _v2SIDim + new Vector2(v2S.X, v2S.Y) + new Vector2(1, 1) * iExtraEdgeOffset + v2OffsetRenderPos, null, _cTemp, (float)Math.PI, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(House.txSelectorEdge, _v2SIDim + new Vector2(0, v2S.Y) + new Vector2(-1, 1) * iExtraEdgeOffset + v2OffsetRenderPos, null, _cTemp, ((float)Math.PI * 1.5f), Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }
    }
}
