using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Holds every registered collider by role; hitbox and armorbox lists are kept per layer and
    /// made on first use.
    /// </summary>
    public class CollisionMaster
    {
        public List<Collider> lxStaticColliders = new List<Collider>();
        public List<Collider> lxMovementColliders = new List<Collider>();
        public List<Collider> lxGhostColliders = new List<Collider>();
        public List<Collider> lxOutlineColliders = new List<Collider>();
        public List<Collider> lxAttackboxColliders = new List<Collider>();
        public Dictionary<Collider.ColliderLayers, List<Collider>> dexHitboxColliders = new Dictionary<Collider.ColliderLayers, List<Collider>>();
        public Dictionary<Collider.ColliderLayers, List<Collider>> dexArmorboxColliders = new Dictionary<Collider.ColliderLayers, List<Collider>>();
        public static int ForceAddColliderLayerToStatic;

        /// <summary>
        /// The outline list is not cleared here.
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
        public void RegisterAttackboxCollider(Collider xCol)
        {
            // Colliders made on the preloader thread are never registered in these lists.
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
                // High-priority hitboxes go to the front of their layer list.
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
            // Every static collider gains the layer bits set in ForceAddColliderLayerToStatic.
            xCol.ibitLayers |= CollisionMaster.ForceAddColliderLayerToStatic;
            this.lxStaticColliders.Add(xCol);
            xCol.bIsRegistered = true;
        }
        public void RegisterStaticCollider_Outline(Collider xCol)
        {
            this.RegisterStaticCollider(xCol);
            xCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
        }
        public void UnregisterCollider(Collider xCol)
        {
            if (xCol == null)
            {
                return;
            }
            xCol.bIsRegistered = false;
            bool flag = false;
            flag |= this.lxStaticColliders.Remove(xCol);
            flag |= this.lxMovementColliders.Remove(xCol);
            flag |= this.lxGhostColliders.Remove(xCol);
            flag |= this.lxAttackboxColliders.Remove(xCol);
            // Dictionary lists are searched only if no flat list held the collider; in each
            // dictionary only the first list holding it is cleared.
            if (!flag)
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
        public void UnregisterCombatCollider(Collider xCol)
        {
            if (xCol == null)
            {
                return;
            }
            bool flag = false;
            flag |= this.lxAttackboxColliders.Remove(xCol);
            if (!flag)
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
        /// Returns false when either world X is NaN, before any other test.
        /// </summary>
        public bool TryCollision(Collider col1, Collider col2)
        {
            if (float.IsNaN(col1.WorldPosition.X) || float.IsNaN(col2.WorldPosition.X))
            {
                return false;
            }
            Vector2 vector;
            return this.TryCollision(col1, col2, out vector);
        }
        /// <summary>
        /// Filters run before geometry: inactive, special-layer mismatch, heavy-ignore at weight
        /// 1000 or more, flying versus non-flying non-large, flat rules, then layer bits. Box-box
        /// gives no normal.
        /// </summary>
        public bool TryCollision(Collider col1, Collider col2, out Vector2 v2Normal)
        {
            v2Normal = Vector2.Zero;
            if (!col1.bIsActive || !col2.bIsActive)
            {
                return false;
            }
            // If either side takes special layers only, both need at least one special layer in
            // common.
            if (col1.bReceiveSpecialOnly || col2.bReceiveSpecialOnly)
            {
                if (col1.hsSpecialLayers != null)
                {
                    if (col2.hsSpecialLayers != null)
                    {
                        bool flag = false;
                        foreach (Collider.SpecialLayer current in col1.hsSpecialLayers)
                        {
                            if (col2.hsSpecialLayers.Contains(current))
                            {
                                flag = true;
                            }
                        }
                        if (!flag)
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
            if ((col1.bIgnoreHeavyColliders && col2.fWeight >= 1000f) || (col2.bIgnoreHeavyColliders && col1.fWeight >= 1000f))
            {
                return false;
            }
            if (col1.bIsFlying && !col2.bIsFlying && !col2.bIsLarge)
            {
                return false;
            }
            if (col2.bIsFlying && !col1.bIsFlying && !col1.bIsLarge)
            {
                return false;
            }
            if ((col1.bIsFlatCollider && !col2.bCollideWithFlat) || (col2.bIsFlatCollider && !col1.bCollideWithFlat))
            {
                return false;
            }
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
                    if (col2.enColliderType == Collider.ColliderType.Sphere)
                    {
                        if (Collider.CheckSphereVsBoxCollision((SphereCollider)col2, (BoxCollider)col1, out v2Normal))
                        {
                            // The sphere-box test reports its normal from the sphere's side, so it
                            // is flipped for box-first order.
                            v2Normal *= -1f;
                            return true;
                        }
                    }
                    else
                    {
                        if (col2.enColliderType == Collider.ColliderType.Box)
                        {
                            if (!(col1 as BoxCollider).bIgnoreOtherBoxes && !(col2 as BoxCollider).bIgnoreOtherBoxes && Collider.CheckBoxVsBoxCollision((BoxCollider)col1, (BoxCollider)col2))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the push for col1 away from col2; box-sphere reuses sphere-box and negates it.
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
        /// Coincident centers fall back to a down normal with distance 1. Push = sum of radii minus
        /// distance, e.g. radii 5 and 5 at distance 7 give 3.
        /// </summary>
        private Vector2 ResolveMovementCollision(SphereCollider col1, SphereCollider col2)
        {
            Vector2 vector = default(Vector2);
            float num = Vector2.Distance(col1.v2Center, col2.v2Center);
            if (num == 0f)
            {
                num = 1f;
                vector = new Vector2(0f, 1f);
            }
            else
            {
                vector = col1.v2Center - col2.v2Center;
                vector.Normalize();
                if (float.IsNaN(vector.X))
                {
                    num = 1f;
                    vector = new Vector2(0f, 1f);
                }
            }
            // An override push direction on either collider replaces the geometric normal; col1's
            // is negated.
            if (col1.v2OverridePushDirection != Vector2.Zero)
            {
                vector = -col1.v2OverridePushDirection;
            }
            else
            {
                if (col2.v2OverridePushDirection != Vector2.Zero)
                {
                    vector = col2.v2OverridePushDirection;
                }
            }
            float num2 = col2.fRadius + col1.fRadius - num;
            return vector * num2;
        }
        /// <summary>
        /// Works in the box's unrotated frame and rotates the result back. If the center is inside,
        /// it pushes out past the nearest edge by radius plus depth.
        /// </summary>
        private Vector2 ResolveMovementCollision(SphereCollider col1, BoxCollider col2)
        {
            Vector2 vector = col1.WorldPosition;
            if (col2.fRotation != 0f)
            {
                vector = Utility.RotateVector2AroundPoint(col2.WorldPosition, vector, -col2.fRotation);
            }
            Vector2 vector2 = default(Vector2);
            Vector2 vector3 = new Vector2(MathHelper.Clamp(vector.X, col2.Left, col2.Right), MathHelper.Clamp(vector.Y, col2.Top, col2.Bottom));
            bool flag = false;
            if (vector.X >= col2.Left && vector.X <= col2.Right && vector.Y >= col2.Top && vector.Y <= col2.Bottom)
            {
                float num = vector.Y - col2.Top;
                // Nearest edge index: 0 top, 1 right, 2 bottom, 3 left, fed to
                // AnimationDirectionToVector2.
                byte b = 0;
                if (col2.Bottom - vector.Y < num)
                {
                    num = col2.Bottom - vector.Y;
                    b = 2;
                }
                if (vector.X - col2.Left < num)
                {
                    num = vector.X - col2.Left;
                    b = 3;
                }
                if (col2.Right - vector.X < num)
                {
                    b = 1;
                }
                vector2 = Utility.AnimationDirectionToVector2(b);
                if (b == 1)
                {
                    vector3.X = col2.Right;
                }
                else
                {
                    if (b == 2)
                    {
                        vector3.Y = col2.Bottom;
                    }
                    else
                    {
                        if (b == 3)
                        {
                            vector3.X = col2.Left;
                        }
                        else
                        {
                            vector3.Y = col2.Top;
                        }
                    }
                }
                flag = true;
            }
            else
            {
                if (col2.fRotation == 0f)
                {
                    vector2 = col1.xMountTransform.v2Pos - vector3;
                }
                else
                {
                    vector2 = Utility.RotateVector2AroundPoint(col2.WorldPosition, col1.xMountTransform.v2Pos, -col2.fRotation) - vector3;
                }
                vector2.Normalize();
                if (float.IsNaN(vector2.X))
                {
                    vector2 = new Vector2(0f, 1f);
                }
            }
            if (col2.fRotation != 0f)
            {
                vector2 = Utility.RotateDirectionVector(vector2, col2.fRotation);
            }
            if (col1.v2OverridePushDirection != Vector2.Zero)
            {
                vector2 = -col1.v2OverridePushDirection;
            }
            else
            {
                if (col2.v2OverridePushDirection != Vector2.Zero)
                {
                    vector2 = col2.v2OverridePushDirection;
                }
            }
            if (!flag)
            {
                vector2 *= col1.fRadius - Vector2.Distance(vector, vector3);
            }
            else
            {
                vector2 *= col1.fRadius + Vector2.Distance(vector, vector3);
            }
            return vector2;
        }
        /// <summary>
        /// If col1 is rotated, mode 1 is used, which yields zero. Otherwise an unrotated pair uses
        /// the smallest edge gap; with col2 rotated, the first col1 corner inside col2 decides the
        /// push.
        /// </summary>
        private Vector2 ResolveMovementCollision(BoxCollider col1, BoxCollider col2)
        {
            int num = 0;
            Vector2 vector = new Vector2(col1.Left, col1.Top);
            Vector2 v2TopRight = new Vector2(col1.Right, col1.Top);
            Vector2 v2BottomLeft = new Vector2(col1.Left, col1.Bottom);
            Vector2 v2BottomRight = new Vector2(col1.Right, col1.Bottom);
            if (col1.fRotation != 0f)
            {
                num = 1;
                vector = new Vector2(col2.Left, col2.Top);
                v2TopRight = new Vector2(col2.Right, col2.Top);
                v2BottomLeft = new Vector2(col2.Left, col2.Bottom);
                v2BottomRight = new Vector2(col2.Right, col2.Bottom);
                vector = Utility.RotateVector2AroundPoint(col1.WorldPosition, vector, -col1.fRotation);
                v2TopRight = Utility.RotateVector2AroundPoint(col1.WorldPosition, v2TopRight, -col1.fRotation);
                v2BottomLeft = Utility.RotateVector2AroundPoint(col1.WorldPosition, v2BottomLeft, -col1.fRotation);
                v2BottomRight = Utility.RotateVector2AroundPoint(col1.WorldPosition, v2BottomRight, -col1.fRotation);
            }
            else
            {
                if (col2.fRotation != 0f)
                {
                    num = 2;
                    vector = Utility.RotateVector2AroundPoint(col2.WorldPosition, vector, -col2.fRotation);
                    v2TopRight = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2TopRight, -col2.fRotation);
                    v2BottomLeft = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2BottomLeft, -col2.fRotation);
                    v2BottomRight = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2BottomRight, -col2.fRotation);
                }
            }
            Vector2 vector2 = Vector2.Zero;
            if (num == 0)
            {
                Rectangle rectangle = new Rectangle((int)col1.Left, (int)col1.Top, col1.iWidth, col1.iHeight);
                Rectangle rectangle2 = new Rectangle((int)col2.Left, (int)col2.Top, col2.iWidth, col2.iHeight);
                byte b = 0;
                int num2 = Math.Abs(rectangle.Top - rectangle2.Bottom);
                int num3 = Math.Abs(rectangle.Right - rectangle2.Left);
                int num4 = Math.Abs(rectangle.Bottom - rectangle2.Top);
                int num5 = Math.Abs(rectangle.Left - rectangle2.Right);
                int num6 = num2;
                if (num6 > num3)
                {
                    b = 1;
                    num6 = num3;
                }
                if (num6 > num4)
                {
                    b = 2;
                    num6 = num4;
                }
                if (num6 > num5)
                {
                    b = 3;
                    num6 = num5;
                }
                // Picks the smallest gap between facing edges and pushes col1 the opposite way by
                // that many units.
                vector2 = -Utility.AnimationDirectionToVector2(b) * (float)num6;
            }
            else
            {
                if (num != 1)
                {
                    if (col2.IsPointInside(vector))
                    {
                        vector2 = col2.GetDistanceToClosestEdge(vector);
                    }
                    else
                    {
                        if (col2.IsPointInside(v2TopRight))
                        {
                            vector2 = col2.GetDistanceToClosestEdge(v2TopRight);
                        }
                        else
                        {
                            if (col2.IsPointInside(v2BottomLeft))
                            {
                                vector2 = col2.GetDistanceToClosestEdge(v2BottomLeft);
                            }
                            else
                            {
                                if (col2.IsPointInside(v2BottomRight))
                                {
                                    vector2 = col2.GetDistanceToClosestEdge(v2BottomRight);
                                }
                            }
                        }
                    }
                }
            }
            return vector2;
        }
    }
}
