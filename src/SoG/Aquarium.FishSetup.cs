/*
 * Builds one aquarium creature from an item type, using the item's display image for every
 * animation. Position, swim height and speed are all drawn from the owning tank's seeded random,
 * so SetInfo must have run first or rand is still null. Crabs get looping idle and walk animations
 * on the sand. Squid and ordinary fish get clamped one-picture animations whose callback
 * instructions raise AnimSeqCodex.AnimationEvents values back to the fish. The finished render
 * component is registered for drawing, and Aquarium.RemoveFish and ClearAquarium later unregister
 * it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Aquarium : DynamicEnvironment
    {
        public partial class Fish : IEntity
        {
            /// <summary>
            /// A creature of the tank, drawn with the item's own picture. Crabs walk on the sand;
            /// the others swim at a random height above it, with the animations Update expects.
            /// </summary>
            public Fish(Aquarium xOwner, ItemCodex.ItemTypes enType)
            {
                xOwnerAquarium = xOwner;
                enFishType = enType;
                System.Random r = xOwner.rand;
                Texture2D tx = ItemCodex.GetItemDescription(enType).txDisplayImage;
                xRenderComponent = new AnimatedRenderComponent(this);
                // The renderer shares the fish's transform, so moving the fish moves what is
                // drawn.
                xRenderComponent.xTransform = xTransform;
                fMinVelocity = 0.3f;
                fMaxVelocity = 1f;
                AnimSeqCodex.TheAnimSeq enStart;

                if (enType == ItemCodex.ItemTypes._Misc_Fish_Crabby)
                {
                    AddAnimation(tx, AnimSeqCodex.TheAnimSeq.CRABBY_Idle, 3, Animation.LoopSettings.Looping);
                    AddAnimation(tx, AnimSeqCodex.TheAnimSeq.CRABBY_Walk, 3, Animation.LoopSettings.Looping);
                    // The crab's start point is picked at random inside the sand rectangle.
                    xTransform.SetBoth(xOwner.recSandBoundsInWorld.RandomizePositionInsideRectangle(r));
                    fVelocity = 0.3f;
                    enStart = AnimSeqCodex.TheAnimSeq.CRABBY_Idle;
                }
                else
                {
                    // X keeps a 20-pixel margin on each side of the water; a width of 200 gives
                    // r.Next(160), so X runs from Left+20 to Left+179. Math.Max(1, …) stops r.Next
                    // from getting a negative bound, which would throw, when the water is narrower
                    // than 40. Y is set 10 pixels below the sand's top edge.
                    xTransform.SetBoth(new Vector2(xOwner.recWaterBoundsInWorld.Left + 20 + r.Next(System.Math.Max(1, xOwner.recWaterBoundsInWorld.Width - 40)), xOwner.recSandBoundsInWorld.Top + 10));
                    // The swim height is a negative draw offset, not a position: a water height of
                    // 100 gives r.Next(80), so the offset runs from -10 to -89.
                    fBaseYOffset = fNewTargetYOffset = -10 - r.Next(System.Math.Max(1, xOwner.recWaterBoundsInWorld.Height - 20));
                    xRenderComponent.v2OffsetRenderPos.Y = fBaseYOffset;
                    // Commit triggers at frame 0, while Reach and Wake fire when their clamped
                    // animation ends.
                    AnimationInstruction Commit() => Callback(AnimSeqCodex.AnimationEvents.FishCommitToDirection, AnimInsCriteria.Criteria.TriggerAtFrameX);
                    AnimationInstruction Reach() => Callback(AnimSeqCodex.AnimationEvents.ReachFishTarget, AnimInsCriteria.Criteria.TriggerAtEnd);
                    AnimationInstruction Wake() => Callback(AnimSeqCodex.AnimationEvents.WakeUpFishAfter, AnimInsCriteria.Criteria.TriggerAtEnd);
                    if (enType == ItemCodex.ItemTypes._Misc_Fish_Squid)
                    {
                        AddAnimation(tx, AnimSeqCodex.TheAnimSeq.SQUID_SwimLeft, 1, Animation.LoopSettings.Clamp, Commit());
                        AddAnimation(tx, AnimSeqCodex.TheAnimSeq.SQUID_SwimRight, 3, Animation.LoopSettings.Clamp, Commit());
                        AddAnimation(tx, AnimSeqCodex.TheAnimSeq.SQUID_TurnLeft, 3, Animation.LoopSettings.Clamp);
                        AddAnimation(tx, AnimSeqCodex.TheAnimSeq.SQUID_TurnRight, 1, Animation.LoopSettings.Clamp);
                        enStart = AnimSeqCodex.TheAnimSeq.SQUID_SwimLeft;
                    }
                    else if (enType == ItemCodex.ItemTypes._Misc_Fish_Octopus)
                    {
                        // The octopus has one looping animation under id 0 and no callbacks, so it
                        // raises no events.
                        AddAnimation(tx, 0, 1, Animation.LoopSettings.Looping);
                        enStart = 0;
                    }
                    else
                    {
                        // Ids 0 to 2 face left (direction 3), and ids 10 to 12 face right
                        // (direction 1), which AddAnimation mirrors.
                        AddAnimation(tx, AnimSeqCodex.TheAnimSeq.FISH_Swim, 3, Animation.LoopSettings.Clamp, Reach());
                        AddAnimation(tx, AnimSeqCodex.TheAnimSeq.FISH_SwimUp, 3, Animation.LoopSettings.Clamp, Commit(), Reach());
                        AddAnimation(tx, AnimSeqCodex.TheAnimSeq.FISH_RightTurn, 3, Animation.LoopSettings.Clamp, Wake(), Reach());
                        AddAnimation(tx, AnimSeqCodex.TheAnimSeq.FISH_R_Swim, 1, Animation.LoopSettings.Clamp, Reach());
                        AddAnimation(tx, AnimSeqCodex.TheAnimSeq.FISH_R_SwimUp, 1, Animation.LoopSettings.Clamp, Commit(), Reach());
                        AddAnimation(tx, AnimSeqCodex.TheAnimSeq.FISH_LeftTurn, 1, Animation.LoopSettings.Clamp, Wake(), Reach());
                        enStart = r.Next(2) == 0 ? AnimSeqCodex.TheAnimSeq.FISH_Swim : AnimSeqCodex.TheAnimSeq.FISH_R_Swim;
                    }
                }

                // The target speed is uniform in [0.3, 1.0); a NextDouble of 0.5 gives 0.65.
                fTargetVelocity = fMinVelocity + (fMaxVelocity - fMinVelocity) * (float)r.NextDouble();
                xRenderComponent.SwitchAnimation((ushort)enStart, Animation.CancelOptions.RestartIfPlaying);
                // The start animation's facing sets the move direction: direction 1 gives (1, 0),
                // and any other direction gives (-1, 0).
                v2Direction = new Vector2(xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1 ? 1 : -1, 0);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
            }

            /// <summary>A one-picture animation facing byDirection (1 right, 3 left; right faces are mirrored).</summary>
            private void AddAnimation(Texture2D tx, AnimSeqCodex.TheAnimSeq enID, byte byDirection, Animation.LoopSettings enLoop, params AnimationInstruction[] axInstructions)
            {
                Animation xAnim = new Animation((ushort)enID, byDirection, tx, new Vector2(tx.Width / 2, tx.Height / 2), 60, 1, tx.Width, tx.Height, 0, 0, 1, enLoop, Animation.CancelOptions.IgnoreIfPlaying, true, true, axInstructions);
                if (byDirection == 1)
                    xAnim.enSpriteEffect = SpriteEffects.FlipHorizontally;
                // Assigning through the indexer replaces any animation already stored under the
                // same id.
                xRenderComponent.dixAnimations[(ushort)enID] = xAnim;
            }

            private static AnimationInstruction Callback(AnimSeqCodex.AnimationEvents enEvent, AnimInsCriteria.Criteria enWhen)
            {
                // The event carries the AnimationEvents member as its float value, so
                // ReachFishTarget is sent as 0.
                return new AnimationInstruction(new AnimInsCriteria(enWhen, 0), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, (float)enEvent));
            }
        }
    }
}
