/*
 * Drives the per-frame motion of creatures in an aquarium tank, with one branch each for the crab,
 * octopus and squid item types and a shared branch for every other fish. Update uses iCounter as a
 * countdown: it is set to a negative number of frames, and a new decision is taken once it climbs
 * back to zero. OnAnimationCallback reacts to events carried by the animations. It shares
 * fVelocity, fTargetVelocity, v2Direction, fNewTargetYOffset and iCounter with Update, so a turn
 * started in one is carried on by the other. Horizontal position lives in xTransform, while height
 * in the water is mostly kept as a Y render offset, where more negative draws higher, clamped
 * against the owner aquarium's water and sand rectangles.
 */
namespace SoG
{
#region usings

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using SoG.Lighting;

#endregion

public partial class Aquarium : DynamicEnvironment
{
    #region Fish
    public partial class Fish : IEntity
    {
        /// <summary>
        /// Dispatches on the event code stored in the first alterable value of the animation event;
        /// each branch handles one kind of fish event.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            int i = 0;
            if (xIns.xEvent.afAlterableValues[i] == (int)AnimSeqCodex.AnimationEvents.ReachFishTarget) //Reset mobility
            {
				// Half the sprite width, so the look-ahead below measures from the fish's leading
				// edge rather than its centre.
				int iSizeX = xRenderComponent.dixAnimations[0].iCellWidth / 2;
				if (v2Direction.X > 0)
				{
					// Looks ahead as far as the fish could travel over a whole swim cycle at four
					// times its current speed. Example: half-width 16, fVelocity 1 and iEndFrame 5
					// give 16 + 20 = 36 px, so a fish at X 300 turns if the right water edge is
					// below 336.
					if (xTransform.v2Pos.X + iSizeX + fVelocity * xRenderComponent.dixAnimations[0].iEndFrame * 4 > xOwnerAquarium.recWaterBoundsInWorld.Right) //EVEN IF WE WERE TO GO ABOVE SPEED X4, TURN AROUND
					{
						xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.FISH_RightTurn, Animation.CancelOptions.IgnoreIfPlaying, xRenderComponent.fAnimationTimeWarp);
						// Stopping dead and pushing iCounter back 60 frames keeps Update from
						// taking another decision during the turn; fTargetVelocity stays 0 until a
						// WakeUpFishAfter event or a later decision picks a new speed.
						fTargetVelocity = 0;
						fVelocity = 0;
						iCounter -= 60;
						// The direction flips now, while the turn animation plays, so movement
						// resumes the new way once speed returns.
						v2Direction.X *= -1;
						return;
					}
				}
				else
				{
					// Mirror of the right-hand check, against the left water edge.
					if (xTransform.v2Pos.X - iSizeX - fVelocity * xRenderComponent.dixAnimations[0].iEndFrame * 4 < xOwnerAquarium.recWaterBoundsInWorld.Left) //EVEN IF WE WERE TO GO ABOVE SPEED X4, TURN AROUND
					{
						xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.FISH_LeftTurn, Animation.CancelOptions.IgnoreIfPlaying, xRenderComponent.fAnimationTimeWarp);
						fTargetVelocity = 0;
						fVelocity = 0;
						iCounter -= 60;
						v2Direction.X *= -1;
						return;
					}
				}

                float fTimeWarp = xRenderComponent.fAnimationTimeWarp;
                // No turn is needed, so the swim cycle restarts, keeping the current animation
                // family (index below 10 or the R set) and the current time warp.
                xRenderComponent.SwitchAnimation(xRenderComponent.iActiveAnimation < 10 ? (ushort)AnimSeqCodex.TheAnimSeq.FISH_Swim : (ushort)AnimSeqCodex.TheAnimSeq.FISH_R_Swim, Animation.CancelOptions.RestartIfPlaying, fTimeWarp);
                if (iCounter < 0)
                    return;
            }
            else if (xIns.xEvent.afAlterableValues[i] == (int)AnimSeqCodex.AnimationEvents.WakeUpFishAfter) //Reset mobility
            {
                // Next(120) yields 0 to 119, so the generic branch of Update waits 71 to 190
                // frames before its next decision.
                iCounter = -70 - xOwnerAquarium.rand.Next(120);
                float fRand = (float)xOwnerAquarium.rand.NextDouble();
                // Uniform speed in [fMinVelocity, fMaxVelocity); Update then eases fVelocity up
                // toward it at 0.04 per frame.
                fTargetVelocity = fRand * (fMaxVelocity - fMinVelocity) + fMinVelocity;
            }
            else if (xIns.xEvent.afAlterableValues[i] == (int)AnimSeqCodex.AnimationEvents.FishTakeBreath) //Breathe at top
            {
                // Chooses the swim-up variant from the active animation's index.
                if (xRenderComponent.iActiveAnimation < 10)
                    xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.FISH_R_SwimUp, Animation.CancelOptions.IgnoreIfPlaying, xRenderComponent.fAnimationTimeWarp);
                else
                    xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.FISH_SwimUp, Animation.CancelOptions.IgnoreIfPlaying, xRenderComponent.fAnimationTimeWarp);
            }
            else if (xIns.xEvent.afAlterableValues[i] == (int)AnimSeqCodex.AnimationEvents.FishCommitToDirection)
            {
                // Direction 1 maps to moving right (+X); any other value moves left.
                v2Direction.X = (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1 ? 1 : -1);
                fVelocity = fMinVelocity + ((fMaxVelocity - fMinVelocity) * (float)xOwnerAquarium.rand.NextDouble());

                // Gives a value between -3.5 and -1.5; Update's squid branch adds
                // fNewTargetYOffset to the render offset every frame, so this acts as an upward
                // push that then eases back.
                fNewTargetYOffset = -1.5f - 2 * (float)xOwnerAquarium.rand.NextDouble();
                // If the render offset is already more than half the water height up, the push is
                // weakened by 0.65, to between -2.85 and -0.85.
                if (xRenderComponent.v2OffsetRenderPos.Y < -xOwnerAquarium.recWaterBoundsInWorld.Height / 2)
                    fNewTargetYOffset += 0.65f;
            }
        }

		/// <summary>
		/// Moves an immobile bottom dweller until no other immobile fish sits too close, trying at
		/// most 20 times. The allowed gap shrinks each pass, from 19 px on the first to 0 on the
		/// twentieth, so a crowded tank ends up accepting a closer spot instead of failing.
		/// </summary>
		public void FindSpotForImmobileBottom()
		{
			int i = 0;
			while (i < 20) //Don't loop, just give up after a while
			{
				i++;
				bool bConflict = false;
				foreach(Aquarium.Fish xFish in xOwnerAquarium.lxFishesInTank)
				{
					if (xFish.bImmobile)
					{
						if (Vector2.Distance(xFish.xTransform.v2Pos, xTransform.v2Pos) < 20 - i)
						{
							bConflict = true;
						}
					}
				}

				if (!bConflict)
				{
					break;
				}
				else
				{
					// Retries at a random point inside the sand rectangle.
					xTransform.SetBoth(Utility.RandomizePositionInsideRectangle(xOwnerAquarium.recSandBoundsInWorld, xOwnerAquarium.rand));
				}
			}
		}

        public override void Update()
        {
            // The render component advances first; each branch below then reads its active
            // animation.
            xRenderComponent.Update();

            if (enFishType == ItemCodex.ItemTypes._Misc_Fish_Crabby)
            {
                iCounter++;
                // Crab cycle: idle until iCounter reaches 0, then walk for 24 or 48 frames in a
                // random direction whose vertical part is halved, then idle again for 30 to 149
                // frames.
                if (xRenderComponent.iActiveAnimation == (ushort)AnimSeqCodex.TheAnimSeq.CRABBY_Idle)
                {
                    if (iCounter >= 0)
                    {
                        iCounter = -24 - xOwnerAquarium.rand.Next(2) * 24;
                        xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.CRABBY_Walk);
                        v2Direction = Utility.RandomizeVector2Direction(xOwnerAquarium.rand);
                        v2Direction *= new Vector2(1, 0.5f);
                    }
                }
                else if (xRenderComponent.iActiveAnimation == (ushort)AnimSeqCodex.TheAnimSeq.CRABBY_Walk)
                {
                    // While walking, the crab is clamped 10 px inside the sand rectangle on every
                    // side.
                    xTransform.v2Pos += v2Direction * fVelocity;

                    xTransform.v2Pos.X = Math.Max(xTransform.v2Pos.X, xOwnerAquarium.recSandBoundsInWorld.Left + 10);
                    xTransform.v2Pos.X = Math.Min(xTransform.v2Pos.X, xOwnerAquarium.recSandBoundsInWorld.Right - 10);
                    xTransform.v2Pos.Y = Math.Max(xTransform.v2Pos.Y, xOwnerAquarium.recSandBoundsInWorld.Top + 10);
                    xTransform.v2Pos.Y = Math.Min(xTransform.v2Pos.Y, xOwnerAquarium.recSandBoundsInWorld.Bottom - 10);

                    if (iCounter >= 0)
                    {
                        xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.CRABBY_Idle);
                        iCounter = -30 - xOwnerAquarium.rand.Next(120);
                    }
                }
            }
            else if (enFishType == ItemCodex.ItemTypes._Misc_Fish_Octopus) // Aqua Octopi
            {
                // Octopus: every 50 to 169 frames it picks a new desired direction and target
                // speed, then glides toward them, closing 4% of the direction gap and 3% of the
                // speed gap each frame.
                iCounter++;
                if (iCounter >= 0)
                {
                    v2WantDirecton = Utility.RandomizeVector2Direction(xOwnerAquarium.rand);

                    fTargetVelocity = fMinVelocity + (fMaxVelocity - fMinVelocity) * (float)xOwnerAquarium.rand.NextDouble();

                    iCounter = -xOwnerAquarium.rand.Next(120) - 50;
                }

                v2Direction = Vector2.Lerp(v2Direction, v2WantDirecton, 0.04f);

                fVelocity = MathHelper.Lerp(fVelocity, fTargetVelocity, 0.03f);

                // Maps speed to an animation rate from 0.7 at fMinVelocity to 1.0 at fMaxVelocity;
                // for example min 1, max 3 and velocity 2 give 0.85.
                xRenderComponent.fAnimationTimeWarp = 0.7f + 0.3f * ((fVelocity - fMinVelocity) / (fMaxVelocity - fMinVelocity));

                // Horizontal motion moves the transform and stays 30 px inside the water; vertical
                // motion moves only the render offset, 1.25 times faster.
                xTransform.v2Pos.X += v2Direction.X * fVelocity;
                xTransform.v2Pos.X = Math.Max(xTransform.v2Pos.X, xOwnerAquarium.recWaterBoundsInWorld.Left + 30);
                xTransform.v2Pos.X = Math.Min(xTransform.v2Pos.X, xOwnerAquarium.recWaterBoundsInWorld.Right - 30);

                xRenderComponent.v2OffsetRenderPos.Y += v2Direction.Y * fVelocity * 1.25f;
                // The offset may rise no higher than 20 px short of the water height plus the gap
                // from water bottom to sand top, and stays at least 10 px up. Example: height 200
                // and gap 40 give a range of -220 to -10.
                xRenderComponent.v2OffsetRenderPos.Y = Math.Max(xRenderComponent.v2OffsetRenderPos.Y, -(xOwnerAquarium.recWaterBoundsInWorld.Height + (xOwnerAquarium.recSandBoundsInWorld.Top - xOwnerAquarium.recWaterBoundsInWorld.Bottom)) + 20);
                xRenderComponent.v2OffsetRenderPos.Y = Math.Min(xRenderComponent.v2OffsetRenderPos.Y, -10);
            }
            else if (enFishType == ItemCodex.ItemTypes._Misc_Fish_Squid) // Aqua Squids
            {
                iCounter++;
                // Squid: after a push, speed decays by 0.02 per frame down to fTargetVelocity, but
                // only while above fMinVelocity.
                if (fVelocity > fMinVelocity)
                {
                    fVelocity -= 0.02f;
                    if (fVelocity < fTargetVelocity)
                        fVelocity = fTargetVelocity;
                }

                // fUp is the resting vertical drift, where positive sinks; within 30 px of the
                // bottom it halves to 0.1.
                float fUp = 0.2f;
                if (xRenderComponent.v2OffsetRenderPos.Y > -30)
                    fUp = 0.10f;

                // fNewTargetYOffset is a per-frame vertical step easing toward fUp without
                // overshooting: from below it climbs 0.05 per frame, or 0.15 while still negative;
                // from above it falls 0.05. Example: from -2 it turns positive after 14 frames and
                // reaches 0.2 two frames later.
                if (fNewTargetYOffset < fUp)
                {
                    if (fNewTargetYOffset < 0)
                        fNewTargetYOffset += 0.1f;

                    fNewTargetYOffset += 0.05f;
                    if (fNewTargetYOffset > fUp)
                        fNewTargetYOffset = fUp;
                }
                else if (fNewTargetYOffset > fUp)
                {
                    fNewTargetYOffset -= 0.05f;
                    if (fNewTargetYOffset < fUp)
                        fNewTargetYOffset = fUp;
                }
                xRenderComponent.v2OffsetRenderPos.Y += fNewTargetYOffset;
                xRenderComponent.v2OffsetRenderPos.Y = Math.Max(xRenderComponent.v2OffsetRenderPos.Y, -(xOwnerAquarium.recWaterBoundsInWorld.Height + (xOwnerAquarium.recSandBoundsInWorld.Top - xOwnerAquarium.recWaterBoundsInWorld.Bottom)) + 20);
                xRenderComponent.v2OffsetRenderPos.Y = Math.Min(xRenderComponent.v2OffsetRenderPos.Y, -10);

                xTransform.v2Pos.X += v2Direction.X * fVelocity;
                xTransform.v2Pos.X = Math.Max(xTransform.v2Pos.X, xOwnerAquarium.recWaterBoundsInWorld.Left + 10);
                xTransform.v2Pos.X = Math.Min(xTransform.v2Pos.X, xOwnerAquarium.recWaterBoundsInWorld.Right - 10);

                // Once the wait has run out and the current stroke has finished, the squid may
                // turn or swim another stroke.
                if (iCounter >= 0 && xRenderComponent.GetCurrentAnimation().bAtEnd)
                {
                    // Facing direction 3, it turns right when within 50 px of the left wall or on
                    // a 1-in-5 chance, then waits 40 to 59 frames; the return skips the swim
                    // choice below.
                    if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
                    {
                        if (xTransform.v2Pos.X < xOwnerAquarium.recWaterBoundsInWorld.Left + 50 || xOwnerAquarium.rand.Next(5) == 0)
                        {
                            xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.SQUID_TurnRight, Animation.CancelOptions.RestartIfPlaying);
                            iCounter = -40 - xOwnerAquarium.rand.Next(20);
                            return;
                        }
                    }
                    // Same rule for direction 1, against the right wall.
                    if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                    {
                        if (xTransform.v2Pos.X > xOwnerAquarium.recWaterBoundsInWorld.Right - 50 || xOwnerAquarium.rand.Next(5) == 0)
                        {
                            xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.SQUID_TurnLeft, Animation.CancelOptions.RestartIfPlaying);
                            iCounter = -40 - xOwnerAquarium.rand.Next(20);
                            return;
                        }
                    }

                    // Otherwise another swim stroke is chosen from the current animation
                    // direction, followed by a wait of 40 to 99 frames.
                    if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                    {
                        xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.SQUID_SwimLeft, Animation.CancelOptions.RestartIfPlaying);
                    }
                    else
                    {
                        xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.SQUID_SwimRight, Animation.CancelOptions.RestartIfPlaying);
                    }
                    iCounter = -40 - xOwnerAquarium.rand.Next(60);
                }
            }
            else
            {
                // Immobile fish are not moved here.
                if (bImmobile)
                    return;

                // Floaters only bob, on a cosine with a 120-frame period and 3 px amplitude around
                // fBaseYOffset. Example: iCounter 30 is 0.25 of a cycle, and cos(π/2) = 0, so the
                // offset equals the base.
                if (bFloaterType)
                {
                    iCounter++;
                    int iTimeBetweenCosinesCycles = 120;
                    float fValue = (iCounter % iTimeBetweenCosinesCycles) / (float)iTimeBetweenCosinesCycles;
                    fValue *= MathHelper.TwoPi;
                    xRenderComponent.v2OffsetRenderPos.Y = fBaseYOffset + (float)Math.Cos(fValue) * 3;
                    return;
                }

                //Velocity
                if (fVelocity < fTargetVelocity)
                {
                    // Speeds up at 0.04 per frame but slows at 0.02, each clamped so it lands
                    // exactly on the target.
                    fVelocity += 0.04f;
                    if (fVelocity > fTargetVelocity)
                        fVelocity = fTargetVelocity;
                }
                else if (fVelocity > fTargetVelocity)
                {
                    fVelocity -= 0.02f;
                    if (fVelocity < fTargetVelocity)
                        fVelocity = fTargetVelocity;
                }

                //TimeWarp
                if (fTargetVelocity >= fMinVelocity)
                {
                    // Maps target speed to an animation rate from 0.5 at fMinVelocity to 1.1 at
                    // fMaxVelocity. A target of exactly 0, as a turn sets, matches neither branch
                    // and leaves the rate unchanged.
                    xRenderComponent.fAnimationTimeWarp = (((fTargetVelocity - fMinVelocity) / (fMaxVelocity - fMinVelocity)) * 0.6f + 0.5f);
                }
                else if (fTargetVelocity > 0)//limit case, target speed moving at slower than slowest typical fish.
                {
                    xRenderComponent.fAnimationTimeWarp = 0.5f;
                }

                // Yetish never animates slower than 0.8.
                if (enFishType == ItemCodex.ItemTypes._Misc_Fish_Yetish)// HARDCODE, DON'T COMPENSATE
                    if (xRenderComponent.fAnimationTimeWarp < 0.8f)
                        xRenderComponent.fAnimationTimeWarp = 0.8f;

                //Move
                xTransform.v2Pos += fVelocity * v2Direction;

                // Depth eases 4% per frame toward its target, only while moving, and snaps once
                // within 0.1 so the values become equal and easing stops.
                if (fNewTargetYOffset != fBaseYOffset && fVelocity > 0)
                {
                    fBaseYOffset = MathHelper.Lerp(fBaseYOffset, fNewTargetYOffset, 0.04f);
                    if (MathHelper.Distance(fBaseYOffset, fNewTargetYOffset) < 0.1f)
                        fBaseYOffset = fNewTargetYOffset;
                    xRenderComponent.v2OffsetRenderPos.Y = fBaseYOffset;
                }

                //Walls
                xTransform.v2Pos.X = Math.Max(xTransform.v2Pos.X, xOwnerAquarium.recSandBoundsInWorld.Left + xRenderComponent.dixAnimations[0].iCellWidth / 2);
                // Together with the line above, keeps half the sprite width inside the sides of
                // the sand rectangle.
                xTransform.v2Pos.X = Math.Min(xTransform.v2Pos.X, xOwnerAquarium.recSandBoundsInWorld.Right - xRenderComponent.dixAnimations[0].iCellWidth / 2);

                //Decisions
                iCounter++;
                // A decision fires every 71 to 190 frames. It makes two independent 1-in-4 rolls,
                // one for a new depth and one for a turn, and sets a new target speed whenever no
                // turn happens.
                if (iCounter > 0)
                {
                    iCounter = -70 - xOwnerAquarium.rand.Next(120);
                    if (xOwnerAquarium.rand.Next(4) == 0)
                    {
                        // Depth changes by up to one sprite height.
                        int iOffset = xOwnerAquarium.rand.Next(xRenderComponent.dixAnimations[0].iCellHeight);
                        int iSign = (xOwnerAquarium.rand.Next(2) == 0 ? 1 : -1);
                        // -fBaseYOffset is the height above the sand. Within 30 px of the water
                        // height plus the water-to-sand gap, the fish is forced down (+1); within
                        // 30 px of the gap itself, it is forced up (-1).
                        if (-fBaseYOffset > xOwnerAquarium.recSandBoundsInWorld.Top - xOwnerAquarium.recWaterBoundsInWorld.Bottom + xOwnerAquarium.recWaterBoundsInWorld.Height - 30)
                        {
                            iSign = 1;
                        }
                        else if (-fBaseYOffset < xOwnerAquarium.recSandBoundsInWorld.Top - xOwnerAquarium.recWaterBoundsInWorld.Bottom + 30)
                        {
                            iSign = -1;
                        }
                        fNewTargetYOffset = fBaseYOffset + iSign * iOffset;
                    }
                    if (xOwnerAquarium.rand.Next(4) == 0)
                    {
                        // Same turn as in OnAnimationCallback; the extra 60 frames stack on the
                        // fresh wait.
                        if (v2Direction.X > 0)
                        {
                            xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.FISH_RightTurn, Animation.CancelOptions.IgnoreIfPlaying, xRenderComponent.fAnimationTimeWarp);
                            fTargetVelocity = 0;
                            fVelocity = 0;
                            iCounter -= 60;
                            v2Direction.X *= -1;
                        }
                        else
                        {
                            xRenderComponent.SwitchAnimation((ushort)AnimSeqCodex.TheAnimSeq.FISH_LeftTurn, Animation.CancelOptions.IgnoreIfPlaying, xRenderComponent.fAnimationTimeWarp);
                            fTargetVelocity = 0;
                            fVelocity = 0;
                            iCounter -= 60;
                            v2Direction.X *= -1;
                        }
                    }
                    else //VELOCITY
                    {
                        float fRand = (float)xOwnerAquarium.rand.NextDouble();
                        fTargetVelocity = fRand * (fMaxVelocity - fMinVelocity) + fMinVelocity;
                    }
                }
            }
        }
    }
    #endregion
}
}
