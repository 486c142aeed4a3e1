/*
 * Keeps a static table of per-frame offsets, keyed by animation number, and reads it with bounds
 * handling. The table must be filled, by Init or by other code, before GetOffsetSafely finds
 * anything. The constructors take frames as given, shift them by (-1, 2), or mirror another
 * animation's X around a pivot, and RightToLeft mirrors an existing set in place.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
namespace SoG
{
	public class HatAnimation
	{
		/// <summary>
		/// Init clears this first, so calling it again drops any entries added since the last call.
		/// </summary>
		public static Dictionary<ushort, HatAnimation> dixLibrary = new Dictionary<ushort, HatAnimation>();
		/// <summary>
		/// May be the same array a caller passed to a params constructor, so changes here show up
		/// in that array too.
		/// </summary>
		public Vector2[] av2Offsets;
		/// <summary>
		/// Fills the library for the player's standing (0-3, one frame) and walking (4-7, ten
		/// frames) animations with the same head point for every frame.
		/// </summary>
		public static void Init()
		{
			dixLibrary.Clear();
			for (ushort i = 0; i < 8; i++)
				dixLibrary[i] = new HatAnimation(Enumerable.Repeat(new Vector2(12f, 12f), i < 4 ? 1 : 10).ToArray());
		}
		/// <summary>
		/// Mirrors every frame's X in place as left.X + right.X - old X - 10, then moves the frame
		/// by (-1, 2). For example, right 20, left 10 and old X 12 give 8, then 7, and Y grows by
		/// 2.
		/// </summary>
		public void RightToLeft(Vector2 v2RightOffset, Vector2 v2LeftOffset)
		{
			for (int i = 0; i < this.av2Offsets.Length; i++)
			{
				this.av2Offsets[i].X = v2LeftOffset.X + (v2RightOffset.X - this.av2Offsets[i].X) - 10f;
				this.av2Offsets[i] += new Vector2(-1f, 2f);
			}
		}
		/// <summary>
		/// Negative frames clamp to 0, and frames past the end fall back to the last frame, so
		/// frame 15 of a ten-frame animation gives frame 9. An unknown animation or an empty array
		/// gives Vector2.Zero.
		/// </summary>
		public static Vector2 GetOffsetSafely(ushort iAnimation, int iRenderedFrame)
		{
			Vector2 result = Vector2.Zero;
			if (iRenderedFrame < 0)
			{
				iRenderedFrame = 0;
			}
			// These entries record how far the lookup got. All are removed before returning, so
			// they remain only if something before the removals throws.
			DebugKing.dssExtraErrorInfo["playerprerender_x1"] = "1";
			DebugKing.dssExtraErrorInfo["playerprerender_renderedframeA"] = iRenderedFrame + "";
			DebugKing.dssExtraErrorInfo["playerprerender_animationA"] = iAnimation + "";
			if (HatAnimation.dixLibrary.ContainsKey(iAnimation))
			{
				DebugKing.dssExtraErrorInfo["playerprerender_animationLength"] = HatAnimation.dixLibrary[iAnimation].av2Offsets.Length + "";
				DebugKing.dssExtraErrorInfo["playerprerender_x1"] = "2";
				DebugKing.dssExtraErrorInfo["playerprerender_renderedframeB"] = iRenderedFrame + "";
				DebugKing.dssExtraErrorInfo["playerprerender_animationB"] = iAnimation + "";
				if (HatAnimation.dixLibrary[iAnimation].av2Offsets.Length > iRenderedFrame)
				{
					DebugKing.dssExtraErrorInfo["playerprerender_renderedframeC"] = iRenderedFrame + "";
					DebugKing.dssExtraErrorInfo["playerprerender_animationC"] = iAnimation + "";
					DebugKing.dssExtraErrorInfo["playerprerender_animationLength"] = HatAnimation.dixLibrary[iAnimation].av2Offsets.Length + "";
					DebugKing.dssExtraErrorInfo["playerprerender_x1"] = "3";
					result = HatAnimation.dixLibrary[iAnimation].av2Offsets[iRenderedFrame];
				}
				else if (HatAnimation.dixLibrary[iAnimation].av2Offsets.Length > 0)
				{
					DebugKing.dssExtraErrorInfo["playerprerender_renderedframeD"] = iRenderedFrame + "";
					DebugKing.dssExtraErrorInfo["playerprerender_animationD"] = iAnimation + "";
					DebugKing.dssExtraErrorInfo["playerprerender_animationLength"] = HatAnimation.dixLibrary[iAnimation].av2Offsets.Length + "";
					DebugKing.dssExtraErrorInfo["playerprerender_x1"] = "4";
					result = HatAnimation.dixLibrary[iAnimation].av2Offsets[HatAnimation.dixLibrary[iAnimation].av2Offsets.Length - 1];
				}
				DebugKing.dssExtraErrorInfo["playerprerender_x1"] = "5";
			}
			DebugKing.dssExtraErrorInfo["playerprerender_x1"] = "6";
			DebugKing.dssExtraErrorInfo.Remove("playerprerender_x1");
			DebugKing.dssExtraErrorInfo.Remove("playerprerender_renderedframeA");
			DebugKing.dssExtraErrorInfo.Remove("playerprerender_animationA");
			DebugKing.dssExtraErrorInfo.Remove("playerprerender_renderedframeB");
			DebugKing.dssExtraErrorInfo.Remove("playerprerender_animationB");
			DebugKing.dssExtraErrorInfo.Remove("playerprerender_renderedframeC");
			DebugKing.dssExtraErrorInfo.Remove("playerprerender_animationC");
			DebugKing.dssExtraErrorInfo.Remove("playerprerender_renderedframeD");
			DebugKing.dssExtraErrorInfo.Remove("playerprerender_animationD");
			DebugKing.dssExtraErrorInfo.Remove("playerprerender_animationLength");
			return result;
		}
		public HatAnimation(params Vector2[] Positions)
		{
			this.av2Offsets = Positions;
		}
		/// <summary>
		/// With bAdjusted, the (-1, 2) shift is written into the given array, so a caller's own
		/// array changes as well.
		/// </summary>
		public HatAnimation(bool bAdjusted, params Vector2[] Positions)
		{
			this.av2Offsets = Positions;
			if (bAdjusted)
			{
				for (int i = 0; i < this.av2Offsets.Length; i++)
				{
					this.av2Offsets[i] += new Vector2(-1f, 2f);
				}
			}
		}
		/// <summary>
		/// Builds a new array with each X mirrored around iOffsetX as 2*iOffsetX - X and Y kept,
		/// leaving the source unchanged. For example, a pivot of 12 turns X 15 into 9.
		/// </summary>
		public HatAnimation(HatAnimation xSource, int iOffsetX)
		{
			int num = iOffsetX;
			this.av2Offsets = new Vector2[xSource.av2Offsets.Length];
			for (int i = 0; i < xSource.av2Offsets.Length; i++)
			{
				this.av2Offsets[i] = new Vector2(num - (xSource.av2Offsets[i].X - num), xSource.av2Offsets[i].Y);
			}
		}
	}
}
