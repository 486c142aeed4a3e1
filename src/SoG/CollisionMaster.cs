/*
 * Keeps every registered collider in a category list (static, movement, ghost or attackbox), or in
 * a per-layer list for hitboxes and armorboxes, and marks it with bIsRegistered. Registering
 * static, movement, ghost and attackbox colliders does nothing on the preloader thread.
 * TryCollision runs a series of cheap filters on two colliders before calling the shape test for
 * their sphere/box pairing. ResolveMovementCollision turns an overlap into a push vector for the
 * first collider. Both solve a box-sphere pair as sphere-box and negate the result, so the sign
 * stays as seen from col1.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class CollisionMaster
    {
        public List<Collider> lxStaticColliders = new List<Collider>();
        public List<Collider> lxMovementColliders = new List<Collider>();
        public List<Collider> lxGhostColliders = new List<Collider>();
        public List<Collider> lxOutlineColliders = new List<Collider>();
        public List<Collider> lxAttackboxColliders = new List<Collider>();
        /// <summary>
        /// Hitbox colliders grouped by layer. A layer's list is created the first time something
        /// registers on that layer.
        /// </summary>
        public Dictionary<Collider.ColliderLayers, List<Collider>> dexHitboxColliders = new Dictionary<Collider.ColliderLayers, List<Collider>>();
        public Dictionary<Collider.ColliderLayers, List<Collider>> dexArmorboxColliders = new Dictionary<Collider.ColliderLayers, List<Collider>>();
        /// <summary>
        /// Layer bits OR-ed into each static collider when it is registered. Later changes do not
        /// reach colliders that are already registered.
        /// </summary>
        public static int ForceAddColliderLayerToStatic;

        /// <summary>
        /// Both dictionaries lose their per-layer lists, which are recreated on the next
        /// registration to each layer.
        /// </summary>
        public void Clear()
        {
            this.lxStaticColliders.Clear();
            this.lxMovementColliders.Clear();
            this.lxGhostColliders.Clear();
            this.lxAttackboxColliders.Clear();
            this.dexHitboxColliders.Clear();
            this.dexArmorboxColliders.Clear();
        }
        /// <summary>
        /// Registration adds without checking for duplicates, so registering a collider twice puts
        /// it in the list twice, and each List.Remove later takes out only one copy.
        /// </summary>
        public void RegisterAttackboxCollider(Collider xCol)
        {
            if (LevelMaster.IsPreLoaderThread)
            {
                return;
            }
            if (xCol == null)
            {
                return;
            }
            this.lxAttackboxColliders.Add(xCol);
            xCol.bIsRegistered = true;
        }
        /// <summary>
        /// Unlike attackbox, ghost, static and movement registration, this method and hitbox
        /// registration are not skipped on the preloader thread.
        /// </summary>
        public void RegisterArmorboxCollider(Collider xCol, Collider.ColliderLayers enLayer)
        {
            if (xCol == null)
            {
                return;
            }
            if (!this.dexArmorboxColliders.ContainsKey(enLayer))
            {
                this.dexArmorboxColliders[enLayer] = new List<Collider>();
            }
            this.dexArmorboxColliders[enLayer].Add(xCol);
            xCol.bIsRegistered = true;
        }
        public void RegisterHitboxCollider(Collider xCol, Collider.ColliderLayers enLayer, bool bHighPriority = false)
        {
            if (xCol == null)
            {
                return;
            }
            if (!this.dexHitboxColliders.ContainsKey(enLayer))
            {
                this.dexHitboxColliders[enLayer] = new List<Collider>();
            }
            if (!bHighPriority)
            {
                this.dexHitboxColliders[enLayer].Add(xCol);
            }
            else
            {
                // High-priority hitboxes go to index 0, ahead of every entry already in that
                // layer's list.
                this.dexHitboxColliders[enLayer].Insert(0, xCol);
            }
            xCol.bIsRegistered = true;
        }
        public void RegisterGhostCollider(Collider xCol)
        {
            if (LevelMaster.IsPreLoaderThread)
            {
                return;
            }
            if (xCol == null)
            {
                return;
            }
            this.lxGhostColliders.Add(xCol);
            xCol.bIsRegistered = true;
        }
        public void RegisterStaticCollider(Collider xCol)
        {
            if (LevelMaster.IsPreLoaderThread)
            {
                return;
            }
            if (xCol == null)
            {
                return;
            }
            // Adds the forced layer bits before storing, so the layer-mask test in TryCollision
            // also matches colliders on those layers.
            xCol.ibitLayers |= CollisionMaster.ForceAddColliderLayerToStatic;
            this.lxStaticColliders.Add(xCol);
            xCol.bIsRegistered = true;
        }
        /// <summary>
        /// Precondition: xCol is not null, since the special layer is added to it after
        /// RegisterStaticCollider returns.
        /// </summary>
        public void RegisterStaticCollider_Outline(Collider xCol)
        {
            this.RegisterStaticCollider(xCol);
            xCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
        }
        /// <summary>
        /// Clears bIsRegistered first, then removes one copy from each of the four category lists.
        /// The per-layer dictionaries are searched only when none of those lists held the collider.
        /// </summary>
        public void UnregisterCollider(Collider xCol)
        {
            if (xCol == null)
            {
                return;
            }
            xCol.bIsRegistered = false;
            bool bRemoved = false;
            bRemoved |= this.lxStaticColliders.Remove(xCol);
            bRemoved |= this.lxMovementColliders.Remove(xCol);
            bRemoved |= this.lxGhostColliders.Remove(xCol);
            bRemoved |= this.lxAttackboxColliders.Remove(xCol);
            if (!bRemoved)
            {
                // The break ends only this loop, after the first armorbox layer list that held the
                // collider; the hitbox lists are searched either way.
                foreach (List<Collider> current in this.dexArmorboxColliders.Values)
                {
                    if (current.Remove(xCol))
                    {
                        break;
                    }
                }
                foreach (List<Collider> current2 in this.dexHitboxColliders.Values)
                {
                    if (current2.Remove(xCol))
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Removes combat colliders without changing bIsRegistered and without looking at the
        /// static, movement or ghost lists.
        /// </summary>
        public void UnregisterCombatCollider(Collider xCol)
        {
            if (xCol == null)
            {
                return;
            }
            bool bRemoved = false;
            bRemoved |= this.lxAttackboxColliders.Remove(xCol);
            if (!bRemoved)
            {
                foreach (List<Collider> current in this.dexArmorboxColliders.Values)
                {
                    if (current.Remove(xCol))
                    {
                        break;
                    }
                }
                foreach (List<Collider> current2 in this.dexHitboxColliders.Values)
                {
                    if (current2.Remove(xCol))
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Removes the collider from the static list only, but clears bIsRegistered in every case.
        /// </summary>
        public void UnregisterStaticCollider(Collider xCol)
        {
            if (xCol == null)
            {
                return;
            }
            this.lxStaticColliders.Remove(xCol);
            xCol.bIsRegistered = false;
        }
        public void RegisterMovementCollider(Collider xCol)
        {
            if (LevelMaster.IsPreLoaderThread)
            {
                return;
            }
            if (xCol == null)
            {
                return;
            }
            this.lxMovementColliders.Add(xCol);
            xCol.bIsRegistered = true;
        }
        /// <summary>
        /// Also removes the collider from the static and ghost lists.
        /// </summary>
        public void UnregisterMovementCollider(Collider xCol)
        {
            if (xCol == null)
            {
                return;
            }
            this.lxMovementColliders.Remove(xCol);
            this.lxStaticColliders.Remove(xCol);
            this.lxGhostColliders.Remove(xCol);
            xCol.bIsRegistered = false;
        }
        /// <summary>
        /// A NaN X position on either collider counts as no collision before any other test runs.
        /// The normal is discarded.
        /// </summary>
        public bool TryCollision(Collider col1, Collider col2)
        {
            if (float.IsNaN(col1.WorldPosition.X) || float.IsNaN(col2.WorldPosition.X))
            {
                return false;
            }
            Vector2 v2Push;
            return this.TryCollision(col1, col2, out v2Push);
        }
        /// <summary>
        /// Each filter below can only rule a collision out; the shape test at the end decides.
        /// v2Normal stays zero when false is returned before a shape test, and also for box pairs.
        /// </summary>
        public bool TryCollision(Collider col1, Collider col2, out Vector2 v2Normal)
        {
            v2Normal = Vector2.Zero;
            if (!col1.bIsActive || !col2.bIsActive)
            {
                return false;
            }
            // If either collider accepts only special-layer contacts, both must have a special
            // layer set, and the two sets must share at least one entry.
            if (col1.bReceiveSpecialOnly || col2.bReceiveSpecialOnly)
            {
                if (col1.hsSpecialLayers != null)
                {
                    if (col2.hsSpecialLayers != null)
                    {
                        bool bSharedLayer = false;
                        foreach (Collider.SpecialLayer current in col1.hsSpecialLayers)
                        {
                            if (col2.hsSpecialLayers.Contains(current))
                            {
                                bSharedLayer = true;
                            }
                        }
                        if (!bSharedLayer)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            // A collider flagged to ignore heavy colliders passes through anything with a weight
            // of 1000 or more.
            if ((col1.bIgnoreHeavyColliders && col2.fWeight >= 1000f) || (col2.bIgnoreHeavyColliders && col1.fWeight >= 1000f))
            {
                return false;
            }
            // A flying collider only meets colliders that are also flying or are large, whichever
            // order the pair is given in.
            if (col1.bIsFlying && !col2.bIsFlying && !col2.bIsLarge)
            {
                return false;
            }
            if (col2.bIsFlying && !col1.bIsFlying && !col1.bIsLarge)
            {
                return false;
            }
            // Flat colliders only meet colliders that opt in with bCollideWithFlat.
            if ((col1.bIsFlatCollider && !col2.bCollideWithFlat) || (col2.bIsFlatCollider && !col1.bCollideWithFlat))
            {
                return false;
            }
            // The layer masks must share a bit, and if either side asks for an exact layer, the
            // masks must be equal: 0b011 and 0b010 pass the first test but fail the second.
            if ((col1.ibitLayers & col2.ibitLayers) == 0 || ((col1.bAllowOnlyExactLayer || col2.bAllowOnlyExactLayer) && col1.ibitLayers != col2.ibitLayers))
            {
                return false;
            }
            if (col1.enColliderType == Collider.ColliderType.Sphere)
            {
                if (col2.enColliderType == Collider.ColliderType.Sphere)
                {
                    return Collider.CheckSphereVsSphereCollision((SphereCollider)col1, (SphereCollider)col2, out v2Normal);
                }
                if (col2.enColliderType == Collider.ColliderType.Box && Collider.CheckSphereVsBoxCollision((SphereCollider)col1, (BoxCollider)col2, out v2Normal))
                {
                    return true;
                }
            }
            else
            {
                if (col1.enColliderType == Collider.ColliderType.Box)
                {
                    // Box against sphere reuses the sphere-box test with the arguments swapped and
                    // flips the normal, so its sign matches the col1-first order.
                    if (col2.enColliderType == Collider.ColliderType.Sphere)
                    {
                        if (Collider.CheckSphereVsBoxCollision((SphereCollider)col2, (BoxCollider)col1, out v2Normal))
                        {
                            v2Normal *= -1f;
                            return true;
                        }
                    }
                    else
                    {
                        if (col2.enColliderType == Collider.ColliderType.Box)
                        {
                            // Box pairs collide only when neither box opts out of box contacts.
                            // This test gives no normal.
                            if (!(col1 as BoxCollider).bIgnoreOtherBoxes && !(col2 as BoxCollider).bIgnoreOtherBoxes && Collider.CheckBoxVsBoxCollision((BoxCollider)col1, (BoxCollider)col2))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            // Reached when a shape test fails or when the type pairing has no test.
            return false;
        }
        /// <summary>
        /// Dispatch mirrors TryCollision: a box-sphere pair is solved as sphere-box and negated,
        /// and any unhandled type pair gives no push.
        /// </summary>
        public Vector2 ResolveMovementCollision(Collider col1, Collider col2)
        {
            if (col1.enColliderType == Collider.ColliderType.Sphere)
            {
                if (col2.enColliderType == Collider.ColliderType.Sphere)
                {
                    return this.ResolveMovementCollision((SphereCollider)col1, (SphereCollider)col2);
                }
                if (col2.enColliderType == Collider.ColliderType.Box)
                {
                    return this.ResolveMovementCollision((SphereCollider)col1, (BoxCollider)col2);
                }
            }
            else
            {
                if (col1.enColliderType == Collider.ColliderType.Box)
                {
                    if (col2.enColliderType == Collider.ColliderType.Sphere)
                    {
                        return -this.ResolveMovementCollision((SphereCollider)col2, (BoxCollider)col1);
                    }
                    if (col2.enColliderType == Collider.ColliderType.Box)
                    {
                        return this.ResolveMovementCollision((BoxCollider)col1, (BoxCollider)col2);
                    }
                }
            }
            return Vector2.Zero;
        }
        /// <summary>
        /// The push runs from col2's centre toward col1's centre, scaled by the overlap r1 + r2 -
        /// d. Radii 10 and 10 with centres 15 apart give a push of length 5.
        /// </summary>
        private Vector2 ResolveMovementCollision(SphereCollider col1, SphereCollider col2)
        {
            Vector2 v2Normal = default(Vector2);
            float fDistance = Vector2.Distance(col1.v2Center, col2.v2Center);
            // Coincident centres have no direction, so +Y is used with distance 1, giving a push
            // of r1 + r2 - 1.
            if (fDistance == 0f)
            {
                fDistance = 1f;
                v2Normal = new Vector2(0f, 1f);
            }
            else
            {
                v2Normal = col1.v2Center - col2.v2Center;
                v2Normal.Normalize();
                // A NaN result from Normalize falls back in the same way.
                if (float.IsNaN(v2Normal.X))
                {
                    fDistance = 1f;
                    v2Normal = new Vector2(0f, 1f);
                }
            }
            // A push direction override on col1 wins and is negated; col2's override is used as it
            // is. Either one is then scaled by the overlap.
            if (col1.v2OverridePushDirection != Vector2.Zero)
            {
                v2Normal = -col1.v2OverridePushDirection;
            }
            else
            {
                if (col2.v2OverridePushDirection != Vector2.Zero)
                {
                    v2Normal = col2.v2OverridePushDirection;
                }
            }
            float fOverlap = col2.fRadius + col1.fRadius - fDistance;
            return v2Normal * fOverlap;
        }
        /// <summary>
        /// Works in the box's unrotated frame: the sphere centre is rotated about the box position
        /// by minus the box's rotation, so the box can be treated as axis-aligned.
        /// </summary>
        private Vector2 ResolveMovementCollision(SphereCollider col1, BoxCollider col2)
        {
            Vector2 v2Center = col1.WorldPosition;
            if (col2.fRotation != 0f)
            {
                v2Center = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2Center, -col2.fRotation);
            }
            Vector2 v2Push = default(Vector2);
            // The point of the box nearest the centre; it equals the centre when the centre lies
            // inside the box.
            Vector2 v2Closest = new Vector2(MathHelper.Clamp(v2Center.X, col2.Left, col2.Right), MathHelper.Clamp(v2Center.Y, col2.Top, col2.Bottom));
            bool bCenterInside = false;
            // When the centre is inside, the sphere is pushed out through the nearest edge. b
            // indexes that edge (0 top, 1 right, 2 bottom, 3 left), ties go to the edge checked
            // first, and Utility.AnimationDirectionToVector2 turns b into the direction.
            if (v2Center.X >= col2.Left && v2Center.X <= col2.Right && v2Center.Y >= col2.Top && v2Center.Y <= col2.Bottom)
            {
                float fEdgeGap = v2Center.Y - col2.Top;
                byte b = 0;
                if (col2.Bottom - v2Center.Y < fEdgeGap)
                {
                    fEdgeGap = col2.Bottom - v2Center.Y;
                    b = 2;
                }
                if (v2Center.X - col2.Left < fEdgeGap)
                {
                    fEdgeGap = v2Center.X - col2.Left;
                    b = 3;
                }
                if (col2.Right - v2Center.X < fEdgeGap)
                {
                    b = 1;
                }
                // The closest point is then moved onto that edge, so its distance to the centre
                // equals the edge gap.
                v2Push = Utility.AnimationDirectionToVector2(b);
                if (b == 1)
                {
                    v2Closest.X = col2.Right;
                }
                else
                {
                    if (b == 2)
                    {
                        v2Closest.Y = col2.Bottom;
                    }
                    else
                    {
                        if (b == 3)
                        {
                            v2Closest.X = col2.Left;
                        }
                        else
                        {
                            v2Closest.Y = col2.Top;
                        }
                    }
                }
                bCenterInside = true;
            }
            else
            {
                // When the centre is outside, the direction runs from the closest point toward the
                // sphere's mount position, rotated into the box frame when the box is rotated.
                if (col2.fRotation == 0f)
                {
                    v2Push = col1.xMountTransform.v2Pos - v2Closest;
                }
                else
                {
                    v2Push = Utility.RotateVector2AroundPoint(col2.WorldPosition, col1.xMountTransform.v2Pos, -col2.fRotation) - v2Closest;
                }
                v2Push.Normalize();
                // A mount position lying on the closest point leaves a zero vector, whose
                // normalisation gives NaN, so +Y is used instead.
                if (float.IsNaN(v2Push.X))
                {
                    v2Push = new Vector2(0f, 1f);
                }
            }
            // The direction is taken back to world space through the box rotation. The overrides
            // below are applied after that, in world space.
            if (col2.fRotation != 0f)
            {
                v2Push = Utility.RotateDirectionVector(v2Push, col2.fRotation);
            }
            if (col1.v2OverridePushDirection != Vector2.Zero)
            {
                v2Push = -col1.v2OverridePushDirection;
            }
            else
            {
                if (col2.v2OverridePushDirection != Vector2.Zero)
                {
                    v2Push = col2.v2OverridePushDirection;
                }
            }
            // Outside, the push length is the radius minus the centre's distance to the box:
            // radius 8 at distance 5 gives 3. Inside, the centre must also cross the edge, so the
            // gap is added: radius 8 with 3 to the nearest edge gives 11.
            if (!bCenterInside)
            {
                v2Push *= col1.fRadius - Vector2.Distance(v2Center, v2Closest);
            }
            else
            {
                v2Push *= col1.fRadius + Vector2.Distance(v2Center, v2Closest);
            }
            return v2Push;
        }
        /// <summary>
        /// iMode 0 means neither box is rotated, 2 means only col2 is rotated, and 1 means col1 is
        /// rotated. For mode 2, col1's corners are rotated about col2's position into col2's frame.
        /// </summary>
        private Vector2 ResolveMovementCollision(BoxCollider col1, BoxCollider col2)
        {
            int iMode = 0;
            Vector2 v2TopLeft = new Vector2(col1.Left, col1.Top);
            Vector2 v2TopRight = new Vector2(col1.Right, col1.Top);
            Vector2 v2BottomLeft = new Vector2(col1.Left, col1.Bottom);
            Vector2 v2BottomRight = new Vector2(col1.Right, col1.Bottom);
            if (col1.fRotation != 0f)
            {
                iMode = 1;
                v2TopLeft = new Vector2(col2.Left, col2.Top);
                v2TopRight = new Vector2(col2.Right, col2.Top);
                v2BottomLeft = new Vector2(col2.Left, col2.Bottom);
                v2BottomRight = new Vector2(col2.Right, col2.Bottom);
                v2TopLeft = Utility.RotateVector2AroundPoint(col1.WorldPosition, v2TopLeft, -col1.fRotation);
                v2TopRight = Utility.RotateVector2AroundPoint(col1.WorldPosition, v2TopRight, -col1.fRotation);
                v2BottomLeft = Utility.RotateVector2AroundPoint(col1.WorldPosition, v2BottomLeft, -col1.fRotation);
                v2BottomRight = Utility.RotateVector2AroundPoint(col1.WorldPosition, v2BottomRight, -col1.fRotation);
            }
            else
            {
                if (col2.fRotation != 0f)
                {
                    iMode = 2;
                    v2TopLeft = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2TopLeft, -col2.fRotation);
                    v2TopRight = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2TopRight, -col2.fRotation);
                    v2BottomLeft = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2BottomLeft, -col2.fRotation);
                    v2BottomRight = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2BottomRight, -col2.fRotation);
                }
            }
            Vector2 v2Push = Vector2.Zero;
            if (iMode == 0)
            {
                // Both boxes become integer rectangles, with Left and Top truncated.
                Rectangle rectangle = new Rectangle((int)col1.Left, (int)col1.Top, col1.iWidth, col1.iHeight);
                Rectangle rectangle2 = new Rectangle((int)col2.Left, (int)col2.Top, col2.iWidth, col2.iHeight);
                byte b = 0;
                // Each gap pairs one side of col1 with the opposite side of col2. The smallest gap
                // wins, with ties going to the earlier of top, right, bottom and left. The push is
                // that side's direction from Utility.AnimationDirectionToVector2, negated and
                // scaled by the gap: if col1's top is at 100 and col2's bottom at 104, with the
                // other gaps larger, the push has length 4.
                int iGapTop = Math.Abs(rectangle.Top - rectangle2.Bottom);
                int iGapRight = Math.Abs(rectangle.Right - rectangle2.Left);
                int iGapBottom = Math.Abs(rectangle.Bottom - rectangle2.Top);
                int iGapLeft = Math.Abs(rectangle.Left - rectangle2.Right);
                int iSmallestGap = iGapTop;
                if (iSmallestGap > iGapRight)
                {
                    b = 1;
                    iSmallestGap = iGapRight;
                }
                if (iSmallestGap > iGapBottom)
                {
                    b = 2;
                    iSmallestGap = iGapBottom;
                }
                if (iSmallestGap > iGapLeft)
                {
                    b = 3;
                    iSmallestGap = iGapLeft;
                }
                v2Push = -Utility.AnimationDirectionToVector2(b) * iSmallestGap;
            }
            else
            {
                // For mode 2, the first col1 corner found inside col2, checked in the order
                // top-left, top-right, bottom-left, bottom-right, gives the push from
                // col2.GetDistanceToClosestEdge. If no corner is inside, the push stays zero.
                if (iMode != 1)
                {
                    if (col2.IsPointInside(v2TopLeft))
                    {
                        v2Push = col2.GetDistanceToClosestEdge(v2TopLeft);
                    }
                    else
                    {
                        if (col2.IsPointInside(v2TopRight))
                        {
                            v2Push = col2.GetDistanceToClosestEdge(v2TopRight);
                        }
                        else
                        {
                            if (col2.IsPointInside(v2BottomLeft))
                            {
                                v2Push = col2.GetDistanceToClosestEdge(v2BottomLeft);
                            }
                            else
                            {
                                if (col2.IsPointInside(v2BottomRight))
                                {
                                    v2Push = col2.GetDistanceToClosestEdge(v2BottomRight);
                                }
                            }
                        }
                    }
                }
            }
            return v2Push;
        }
    }
}
