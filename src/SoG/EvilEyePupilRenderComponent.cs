/*
 * Draws a pupil inside an eye sprite, turning it to follow a target transform. Update eases an
 * angle toward the target, turns it into a look vector and smooths a vertical offset. Render reads
 * that state, places the pupil inside the parent's bounds, squeezes it near the sides and clips it
 * to a stencil texture. Render opens a stencil and closes it on every call, and rcParent must be
 * set because both methods read its transform.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class EvilEyePupilRenderComponent : RenderComponent
	{
		public Texture2D txTexture;
		private Texture2D txToUse;
        public Texture2D txTwilightRender;
        public Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D> dentxAlternateTextures = new Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D>();
		public Vector2 v2CurrentLookDir = new Vector2( 0,1 );
		public float fCurrentLookDir = (float)Math.PI;
        public Vector2 v2LastRenderPosition;
		public Vector2 v2CenterAdjustmentForTrackingPurposes = Vector2.Zero;
		public Vector2 v2EyeCenterOffset;
		public float fHalfWidth = 34;
		public float fYBaseOffset = -16;
		public float fYMaxAdjust = 8;
		public Vector2 v2IrisOffset = new Vector2( 10, 10 );
        public TransformComponent xToFollow;
		public float fMaxRotationSpeed = 0.05f;
        public float fTargetYMod;
        public float fCurrentYMod;
        public RenderComponent rcParent;
        public Texture2D txStencilTexture;
		public Vector2 v2OffsetToTopleftStencil;
        public float fAdjustDownWhenTargetClose;
        public Boolean bRenderedLastFrame;
		public EvilEyePupilRenderComponent( Texture2D p_txTextre, Texture2D p_txStencilTextre, Vector2 v2OffsetToStencilTopLeft, RenderComponent rcParent )
		{
            this.rcParent = rcParent;
            // The normal texture is the force-render null texture. The pupil image passed in shows
            // only in the twilight pass, unless an alternate texture is set for the current pass.
            txTexture = RenderMaster.txNullTex_ForceRender;
            txTwilightRender = p_txTextre;
            txStencilTexture = p_txStencilTextre;
            v2OffsetToTopleftStencil = v2OffsetToStencilTopLeft;
		}
		public override void Render( SpriteBatch spriteBatch )
		{
            // Priority is twilight image, then the per-pass alternate, then txTexture.
            txToUse = txTexture;
            if (dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                txToUse = dentxAlternateTextures[RenderMaster.enCurrentPass];
            }
            if (RenderMaster.NowRenderingTwilight && txTwilightRender != null)
            {
                txToUse = txTwilightRender;
            }

            // The stencil sits at the parent's position plus both offsets, relative to the camera.
            // The EndStencil call at the end closes it even when the pupil is hidden.
            Program.game._RenderMaster_BeginStencil( txStencilTexture, rcParent.xTransform.v2Pos + v2OffsetToTopleftStencil + rcParent.v2OffsetRenderPos, CAS.Camera.v2TopLeft );
            Boolean bLeave = true;
            Vector2 v2Dest = new Vector2( v2CurrentLookDir.X * fHalfWidth, fYBaseOffset );
            // X spans plus or minus fHalfWidth with the look vector's X. Y moves by up to
            // fYMaxAdjust around the eye centre.
            v2Dest = new Vector2( v2CurrentLookDir.X * fHalfWidth*1, v2CurrentLookDir.Y * fYMaxAdjust +v2EyeCenterOffset.Y);
            // Looking up past -0.4 hides the pupil for this frame.
            if( v2CurrentLookDir.Y < -0.4f )
            {
                bLeave = false;
                v2Dest.X = v2CurrentLookDir.X * fHalfWidth;
            }
            else if( v2CurrentLookDir.Y < 0.1f )
            {
                // Near-horizontal looks pin X to the edge, then pull it inward as Y falls below
                // 0.1. For a look of (-1, 0), fAdj is 0.1 and X = -34 + 0.1 × 27.2 = -31.28.
                float fAdj = 0.1f - v2CurrentLookDir.Y;
                v2Dest.X = ( v2CurrentLookDir.X < 0 ? -fHalfWidth : fHalfWidth );
                v2Dest.X += ( fAdj *( fHalfWidth*0.8f ) * ( v2CurrentLookDir.X < 0 ? 1 : -1 ) );
            }

            v2Dest += rcParent.xTransform.v2Pos;
            // Beyond 0.6 × fHalfWidth from the centre, the width shrinks linearly toward half at
            // 1.1 × fHalfWidth. At 31.28 the scale is 1 - 0.5 × (10.88 / 17) = 0.68. Since X never
            // exceeds fHalfWidth, the scale stays at or above 0.6 with the defaults.
            float fScaleDownClose = 0.5f;
            float fScaleDownDistanceStart = fHalfWidth * 0.6f;
            float fScaleDownDistanceEnd = fHalfWidth * 1.1f;
            float fDistance = MathHelper.Distance(v2Dest.X, rcParent.xTransform.v2Pos.X);
            float fScaleDownX = 1;
            if (fDistance > fScaleDownDistanceStart)
            {
                fDistance -= fScaleDownDistanceStart;
                fScaleDownX = fDistance / (fScaleDownDistanceEnd - fScaleDownDistanceStart);
                fScaleDownX = 1 - ((1 - fScaleDownClose) * fScaleDownX);
            }

            // The integer screen position, including the smoothed Y offset, is kept in a public
            // field together with bRenderedLastFrame.
            v2LastRenderPosition = Utility.Vector2_ToInts(v2Dest - xCamera.v2TopLeft + rcParent.v2OffsetRenderPos * 1 + new Vector2(0, fCurrentYMod));
            bRenderedLastFrame = bLeave;
            if ( bLeave )
            {
                spriteBatch.Draw(txToUse, v2LastRenderPosition, null, cColor * fAlpha, 0, v2IrisOffset, new Vector2(fScaleDownX, 1), SpriteEffects.None, 0);
            }


            Program.game._RenderMaster_EndStencil();
		}

        public override void Update()
        {
            if( xToFollow != null )
            {
                float fMinRotationSpeed = 0.01f;
                // Direction from the eye centre, shifted by both offsets, to the followed target.
                Vector2 v2Diff = Utility.Normalize( xToFollow.v2Pos - (rcParent.xTransform.v2Pos + v2EyeCenterOffset + v2CenterAdjustmentForTrackingPurposes ) );
                Single fTargetRot = Utility.Vector2ToRadiansReverse( v2Diff );
                float fRotationDifference = 0;
                Int32 iRotationDirection = Utility.Radian_GetClosestDirectionToTargetRadian( fCurrentLookDir, fTargetRot, out fRotationDifference );
                float fNormalizedDiff = (float)fRotationDifference / (float)Math.PI;
                // Turn speed rises linearly from 0.01 to fMaxRotationSpeed with the gap divided by
                // π. A gap of π/2 with the default 0.05 turns 0.01 + 0.04 × 0.5 = 0.03 rad per
                // update.
                fCurrentLookDir += iRotationDirection * ( fMinRotationSpeed + ( fMaxRotationSpeed - fMinRotationSpeed ) * fNormalizedDiff);

                // If the closest direction has flipped, the step overshot the target, so the angle
                // snaps onto it.
                if( Utility.Radian_GetClosestDirectionToTargetRadian(fCurrentLookDir, fTargetRot ) != iRotationDirection )
                {
                    fCurrentLookDir = fTargetRot;
                }
                v2CurrentLookDir = Utility.RadiansToVector2( fCurrentLookDir );
            }
            float fYAdjust = 0;
            if (fAdjustDownWhenTargetClose > 0 && xToFollow != null)
            {
                Vector2 v2Diff = xToFollow.v2Pos - rcParent.xTransform.v2Pos;
                // Within 80 units the pupil sinks by up to fAdjustDownWhenTargetClose. At 40 units
                // with a value of 6 it sinks 3; beyond 80 units it does not sink.
                fYAdjust = (1 - (v2Diff.Length() / 80)) * fAdjustDownWhenTargetClose;
                if (fYAdjust < 0)
                {
                    fYAdjust = 0;
                }
            }
            // Each update closes 7% of the remaining gap to the target offset.
            fCurrentYMod = MathHelper.Lerp(fCurrentYMod, fTargetYMod + fYAdjust, 0.07f);
        }
	}
}
