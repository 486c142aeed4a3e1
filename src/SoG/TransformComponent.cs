/*
 * Holds an entity's local and server positions and a pending smooth push. DoPush or
 * DoPushWithCollision drains that push into v2Pos a piece per call. The constructor, Both and
 * SetBoth set both positions to the same value.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
	public class TransformComponent
	{
		public Vector2 Both
		{
			set
			{
				this.v2Pos = (this.v2ServerPos = value);
			}
		}

		public Vector2 v2SmoothPush
		{
			get
			{
				return this._v2SmoothPush;
			}
			set
			{
				this._v2SmoothPush = value;
			}
		}

		public TransformComponent(Vector2 p_v2Pos)
		{
			this.v2Pos = (this.v2ServerPos = p_v2Pos);
		}

		public void SetBoth(Vector2 p_v2Pos)
		{
			this.v2Pos = (this.v2ServerPos = p_v2Pos);
		}

		public void DoPushWithCollision(float fMod, float fMaxDistancePerCheck, Collider colColliderToCheck)
		{
			if (this._v2SmoothPush == Vector2.Zero)
			{
				return;
			}
			Vector2 v2Right;
			float fTotLengthLeft = this._v2SmoothPush.Length();
			fTotLengthLeft *= fMod;
			// A whole push shorter than 0.85 after scaling is moved in one step, while a longer
			// one moves a fifth of the push times fMod. For example, push length 10 with fMod 1
			// moves 2 and leaves 8, and push length 0.5 moves all 0.5.
			if (fTotLengthLeft < 0.85f)
			{
				v2Right = this._v2SmoothPush;
				fMod = 1f;
			}
			else
			{
				v2Right = this._v2SmoothPush * 0.2f * fMod;
			}
			// When a large fMod makes the step at least as long as the push, the step is capped to
			// the remaining push and the push is zeroed.
			if (this._v2SmoothPush.Length() > v2Right.Length())
			{
				this._v2SmoothPush -= v2Right;
			}
			else
			{
				v2Right = this._v2SmoothPush;
				this._v2SmoothPush = Vector2.Zero;
			}
			// The step is moved in slices no longer than fMaxDistancePerCheck, and static
			// collisions for the collider are resolved after each slice. A remainder of 0.1 or
			// less is dropped, so a step of 5 with a maximum of 2 moves 2, 2 and 1.
			while (v2Right.Length() > 0.1f)
			{
				Vector2 v2RightToMove = v2Right;
				float fRightLength = v2Right.Length();
				if (fRightLength > fMaxDistancePerCheck)
				{
					v2RightToMove = Utility.Normalize(v2Right) * fMaxDistancePerCheck;
				}
				this.v2Pos += v2RightToMove;
				v2Right -= v2RightToMove;
				Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(colColliderToCheck);
			}
			// Leftover push under 0.25 is cleared so it does not linger as tiny moves.
			if (this._v2SmoothPush.Length() < 0.25f)
			{
				this._v2SmoothPush = Vector2.Zero;
			}
		}

		public void DoPush(float fMod = 1f)
		{
			if (this._v2SmoothPush == Vector2.Zero)
			{
				return;
			}
			Vector2 v2Right;
			float fTotLengthLeft = this._v2SmoothPush.Length();
			fTotLengthLeft *= fMod;
			if (fTotLengthLeft < 0.85f)
			{
				v2Right = this._v2SmoothPush;
				fMod = 1f;
			}
			else
			{
				v2Right = this._v2SmoothPush * 0.2f * fMod;
			}
			if (this._v2SmoothPush.Length() > v2Right.Length())
			{
				this._v2SmoothPush -= v2Right;
			}
			else
			{
				v2Right = this._v2SmoothPush;
				this._v2SmoothPush = Vector2.Zero;
			}
			this.v2Pos += v2Right;
			if (this._v2SmoothPush.Length() < 0.25f)
			{
				this._v2SmoothPush = Vector2.Zero;
			}
		}

		public Vector2 v2Pos;

		public Vector2 v2ServerPos;

		private Vector2 _v2SmoothPush = Vector2.Zero;

		public bool bInSynchUp;

		public byte iHeightLevel = 1;
	}
}
