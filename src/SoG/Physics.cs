/*
 * Collision shapes for game entities and the tests between them. Collider holds what the shapes
 * share: a local transform added to a mount transform to give the world position, a layer bit
 * mask, and flags that ComparePrerequisites checks before any shape test, plus weight and
 * knockback settings. SphereCollider and BoxCollider add the geometry, and the static Check
 * methods compare a pair, returning a contact normal where the shape allows it. WriteBasic and
 * ReadBasic move a box or sphere through a network message in one fixed field order and rebuild it
 * unmounted at its world position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Ids are becoming deprecated, move away from people needing to say what the colliders are
    /// </summary>
    public class Collider
    { 
        /// <summary>
        /// WriteBasic treats only Box specially; any other value takes the sphere branch.
        /// </summary>
        public enum ColliderType
        { 
            Sphere,
            Box,
            Oval
        }
     
        public IEntity xOwnerObject;
        public TransformComponent xLocalTransform; //better to think of this as local position, since it could be combined with its parent to get permanent global position
        /// <summary>
        /// Defaults to a zero-position transform, so a collider with no mount has a world position
        /// equal to its local one.
        /// </summary>
        public TransformComponent xMountTransform = new TransformComponent(Vector2.Zero);
        public Vector2 v2OverridePushDirection = Vector2.Zero;
        public bool bIsActive = true;
        public string sDebugID = "";
        public bool bIsRegistered; //"In the game world", needs to happen when it becomes active. Its expensive to search for, so keep track.

        /// <summary>
        /// Layer membership is kept as bits and starts as a mask of the Players layer alone. Two
        /// colliders can only interact when their masks share at least one bit.
        /// </summary>
        public int ibitLayers = Utility.CreateIntMask(new int[] { (int)ColliderLayers.Players });
        /// <summary>
        /// Created lazily by AddSpecialLayer, so it stays null on colliders that never get a
        /// special layer.
        /// </summary>
        public HashSet<SpecialLayer> hsSpecialLayers;
        /// <summary>
        /// A non-flying collider with this cleared never meets a flying one in
        /// ComparePrerequisites.
        /// </summary>
        public bool bIsLarge = true;
        public bool bReceiveSpecialOnly;
        public bool bAllowOnlyExactLayer = false;
        public bool bCollideWithFlat = true;
        public bool bIsFlying = false;
        public bool bIsFlatCollider = false;
        public bool bIgnoreHeavyColliders;
        public bool bTriggerPushAnimation;

        public AttackPhase xAttackPhase;
        public BaseStats xBaseStats;

        public ColliderType enColliderType;

        public bool bStaticKnockback = true;
        public float fWeight = 10;
        public bool bFollowMount = false;

        /// <summary>
        /// Protected, so plain base instances come only from CreateEmptyShell inside this class or
        /// through subclass constructors.
        /// </summary>
        protected Collider()
        {
        }

        /// <summary>
        /// The HashSet absorbs duplicate layers.
        /// </summary>
        public void AddSpecialLayer(SpecialLayer enLayer)
        {
            if (hsSpecialLayers == null)
                hsSpecialLayers = new HashSet<SpecialLayer>();
            hsSpecialLayers.Add(enLayer);
        }

        /// <summary>
        /// The base shape has no geometry and answers Vector2.Zero; SphereCollider overrides this
        /// with a real nearest point.
        /// </summary>
        public virtual Vector2 GetClosestPoint(Vector2 v2Target)
        {
            return Vector2.Zero;
        }

        /// <summary>
        /// For example, a local offset of (4,-2) on a mount at (100,50) gives (104,48).
        /// </summary>
        public Vector2 WorldPosition 
        { 
            get 
            {
                return xLocalTransform.v2Pos + xMountTransform.v2Pos;
            }
        }

        /// <summary>
        /// Same sum, built from the two transforms' server-side positions.
        /// </summary>
        public Vector2 ServerWorldPosition
        {
            get
            {
                return xLocalTransform.v2ServerPos + xMountTransform.v2ServerPos;
            }
        }

        public virtual void Update()
        { 
            //When this collider is mounted to an entity, we need to adjust it
            if (bFollowMount)
            {
                // When following a mount, the local position stays an offset from the mount,
                // and WorldPosition adds the mount position to it.
            }
        }

        /// <summary>
        /// Copies the flying, large and flat flags, the collide-with-flat flag and the layer mask
        /// from this collider onto col. Weight and special layers are not copied.
        /// </summary>
        public void CopyDetails(Collider col)
        {
            col.bIsFlatCollider = bIsFlatCollider;
            col.bIsFlying = bIsFlying;
            col.bIsLarge = bIsLarge;
            col.ibitLayers = ibitLayers;
            col.bCollideWithFlat = bCollideWithFlat;
        }

        /// <summary>
        /// The base returns null; subclasses build a copy, mounted on p_xMount when one is given.
        /// </summary>
        public virtual Collider Clone(TransformComponent p_xMount)
        { 
            return null;
        }

        public virtual void Render(SpriteBatch spriteBatch) { }

        /// <summary>
        /// Members number from 0 in declaration order, and Player is an alias holding the same
        /// value as Players.
        /// </summary>
        public enum ColliderLayers
        { 
            Enemies,
            Players,
            Players_Priority,
            Neutrals,
            EnivonmentalHazards,
            DynamicEnvironment,
            StaticEnvironment,
            //Special layers
            HeighDifferenceIntercept,
            BlockFlying,
            BlockPlayerEnemyProjectile,
            DamageDealers,
            DynamicEnvironmentGhosts,
            EnemyCombat,
            Entrances,
            FakeObjects,
            IgnoreProvisoryEnemies,
            LargeLevelUnpassables,
            Layer_Impassable,
            PlayersPlayerAttacks,
            Twilight,
            UnpassableEnvironment,
            NPCProjectile,
            Magic_Spells,
            Player = Players,
        }

        /// <summary>
        /// Whole masks for ibitLayers. BoxArea holds every layer bit, like an object loaded with no
        /// single layer.
        /// </summary>
        public enum BitMasks
        {
            /// <summary>
            /// All 31 non-sign bits are set, so this mask shares a bit with any non-zero mask.
            /// </summary>
            BoxArea = int.MaxValue,
            ICS_PLAYER = 1 << 2,
            Thrown = 1 << ColliderLayer.BlockAll,
        }

        /// <summary>
        /// Stored in 16 bits, with NULL as the zero value.
        /// </summary>
        public enum SpecialLayer : ushort
        { 
            NULL,
            Height01,
            Height02,
            Height03,
            Height04,
            Height05,
            Height06,
            Height07,
            Height08,
            Height09,            
            ProjectileOrProjectileWard,
            StaticOutlineCollider,
            StopMovement,
            BossFlyingZone,
            TimeTemplePuzzleTarget,
        }

        public virtual Collider EmptyInit(TransformComponent p_xMount, IEntity p_xOwner)
        { 
            //This is a shell in order to use the static methods for assistance
            return null;
        }

        /// <summary>
        /// Wire layout: a type byte, then for a box its int width and height, rotation, world X and
        /// Y and layer mask; for anything else its radius, world X and Y and layer mask. ReadBasic
        /// must read the fields in exactly this order.
        /// </summary>
        public static void WriteBasic(OutMessage om, Collider col)
        { 
            if(col.enColliderType == ColliderType.Box)
            { 
                om.Write((byte)0);
                BoxCollider box = col as BoxCollider;
                om.Write(box.iWidth);
                om.Write(box.iHeight);
                om.Write(box.fRotation);
                // World rather than local position is sent, so the receiver needs no mount to
                // place the shape.
                om.Write(box.WorldPosition.X);
                om.Write(box.WorldPosition.Y);
                om.Write(box.ibitLayers);
            }
            else
            { 
                om.Write((byte)1);
                SphereCollider sphere = col as SphereCollider;
                om.Write(sphere.fRadius);
                om.Write(sphere.WorldPosition.X);
                om.Write(sphere.WorldPosition.Y);
                om.Write(sphere.ibitLayers);
            }
        }

        /// <summary>
        /// Mirror of WriteBasic: byte 0 rebuilds a box and any other byte a sphere. The result has
        /// no owner or mount, its local position is the sent world position, and flags other than
        /// the layer mask keep their defaults.
        /// </summary>
        public static Collider ReadBasic(InMessage msg)
        {
            Collider xThis = null;
            byte byType = msg.ReadByte();
            if (byType == 0)
            {
                int iWidth = msg.ReadInt32();
                int iHeight = msg.ReadInt32();
                float fRotation = msg.ReadSingle();
                float fX = msg.ReadSingle();
                float fY = msg.ReadSingle();
                xThis = new BoxCollider(iWidth, iHeight, fRotation, new Vector2(fX, fY), null, 0, null);
                xThis.ibitLayers = msg.ReadInt32();
            }
            else
            {
                float fRadius = msg.ReadSingle();
                float fX = msg.ReadSingle();
                float fY = msg.ReadSingle();
                xThis = new SphereCollider(fRadius, new Vector2(fX, fY), 0, null);
                xThis.ibitLayers = msg.ReadInt32();
            }
            return xThis;
        }

        /// <summary>
        /// Builds a bare base Collider with the given transforms and owner. Its shape tag keeps the
        /// enum default, Sphere, and shape queries on it use the base versions.
        /// </summary>
        public static Collider CreateEmptyShell(Vector2 p_v2LocalPos, TransformComponent p_xMountTransform, IEntity p_xOwner)
        { 
            return new Collider()
            { 
                xLocalTransform = new TransformComponent(p_v2LocalPos),
                xMountTransform = p_xMountTransform,
                xOwnerObject = p_xOwner,
            };
        }

        /// <summary>
        /// The base does nothing; SphereCollider copies its geometry into the argument.
        /// </summary>
        public virtual void CopyTransform(Collider xIn) { }

        /// <summary>
        /// Cheap filters that run before the shape tests. A flying collider meets a non-flying one
        /// only if the ground one is large. A flat collider meets another only if that one collides
        /// with flat. The two layer masks must also share a bit: masks 0b0010 and 0b0110 share
        /// 0b0010 and pass, while 0b0001 and 0b0110 give 0 and fail.
        /// </summary>
        public bool ComparePrerequisites(Collider xOtherCol)
        {
            if (this.bIsFlying && !xOtherCol.bIsFlying && !xOtherCol.bIsLarge)
                return false;
                // Mirror of the check above with the roles swapped, so the result does not depend
                // on argument order.
                if (xOtherCol.bIsFlying && !this.bIsFlying && !this.bIsLarge)
                    return false;

            if ((this.bIsFlatCollider && !xOtherCol.bCollideWithFlat || xOtherCol.bIsFlatCollider && !this.bCollideWithFlat))
                return false;

            if ((this.ibitLayers & xOtherCol.ibitLayers) == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Warped spheres go to the oval test, which also handles the plain one of the pair.
        /// Otherwise the squared distance is compared with the squared radius sum, which avoids a
        /// square root. For example, centres (0,0) and (3,4) with radii 2 and 4 give 25 &lt; 36, a
        /// hit. At exactly the radius-sum distance, the strict comparison reports no hit.
        /// </summary>
        public static bool CheckSphereVsSphereCollision(SphereCollider col1, SphereCollider col2, out Vector2 v2Normal)
        {
            if (col1.bUseWarp || col2.bUseWarp)
            { 
                return CheckOvalVsOvalCollision(col1, col2, out v2Normal);
            }

            v2Normal = Vector2.Zero;
            if (!col1.bIsActive || !col2.bIsActive)
                return false;
            Vector2 v2Col1 = col1.WorldPosition;
            Vector2 v2Col2 = col2.WorldPosition;
            float fDeltaX = v2Col1.X - v2Col2.X;
            float fDeltaY = v2Col1.Y - v2Col2.Y;
            float fRadSum = col1.fRadius + col2.fRadius;
            if ((fDeltaX * fDeltaX) + (fDeltaY * fDeltaY) < (fRadSum * fRadSum))
            {
                // Points from col2 toward col1; if both centres coincide, the normal stays zero.
                if (v2Col1 != v2Col2)
                    v2Normal = Vector2.Normalize(v2Col1 - v2Col2);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each warped sphere gets a direction-dependent radius: its warp components are weighted
        /// by the squared components of the unit direction between the centres, then scaled by
        /// fRadius. For example, with warp (2,1) and radius 10, the x axis gives weights (1,0) and
        /// a radius of 20, while a diagonal gives (0.5,0.5) and (1+0.5)*10 = 15. An unwarped sphere
        /// keeps its plain radius, and the sum is tested as for two circles.
        /// </summary>
        public static bool CheckOvalVsOvalCollision(SphereCollider col1, SphereCollider col2, out Vector2 v2Normal)
        {
            v2Normal = Vector2.Zero;
            if (!col1.bIsActive || !col2.bIsActive)
                return false;
            Vector2 v2Col1 = col1.WorldPosition;
            Vector2 v2Col2 = col2.WorldPosition;
            float fScalarX1 = col1.fRadius;
            float fScalarX2 = col2.fRadius;
            
            
            Vector2 v2Direction = Utility.Normalize(v2Col1 - v2Col2);
            v2Direction = new Vector2(Math.Abs(v2Direction.X), Math.Abs(v2Direction.Y));
            if (col1.bUseWarp)
            {
                Vector2 v2Warp = col1.v2Warp * v2Direction * v2Direction;
                fScalarX1 = (v2Warp.X + v2Warp.Y) * col1.fRadius;
            }
            if (col2.bUseWarp)
            { 
                Vector2 v2Warp = col2.v2Warp * v2Direction * v2Direction;
                fScalarX2 = (v2Warp.X + v2Warp.Y) * col2.fRadius;
            }
            
            float fDeltaX = v2Col1.X - v2Col2.X;
            float fDeltaY = v2Col1.Y - v2Col2.Y;
            float fSubscalarX = fScalarX1 + fScalarX2;
            if ((fDeltaX * fDeltaX) + (fDeltaY * fDeltaY) < (fSubscalarX * fSubscalarX))
            {
                v2Normal = Vector2.Normalize(v2Col1 - v2Col2);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Scratch storage for the box edges of the latest sphere-vs-box test. The fields are
        /// static, so each call overwrites them.
        /// </summary>
        public static float __TempSphereVsBoxColLeft;
        public static float __TempSphereVsBoxColRight;
        public static float __TempSphereVsBoxColTop;
        public static float __TempSphereVsBoxColBottom;
        /// <summary>
        /// A rotated box is handled by rotating the sphere centre by the negative box rotation
        /// about the box centre, so the test runs against the box's unrotated edges. Clamping the
        /// centre to those edges gives the nearest box point. A centre inside the box clamps to
        /// itself at distance zero and hits for any positive radius.
        /// </summary>
        public static bool CheckSphereVsBoxCollision(SphereCollider col1, BoxCollider col2, out Vector2 v2Normal)
        {
            v2Normal = Vector2.Zero;
            if (!col1.bIsActive || !col2.bIsActive)
                return false;

            Vector2 v2Col1Pos = col1.WorldPosition;
            Vector2 v2Col2Pos = col2.WorldPosition;
            if (col2.fRotation != 0)
            {
                v2Col1Pos = Utility.RotateVector2AroundPoint(v2Col2Pos, v2Col1Pos, -col2.fRotation);
            }

            __TempSphereVsBoxColLeft = col2.Left;
            __TempSphereVsBoxColRight = col2.Right;
            __TempSphereVsBoxColTop = col2.Top;
            __TempSphereVsBoxColBottom = col2.Bottom;

            float fClampedX = MathHelper.Clamp(v2Col1Pos.X, __TempSphereVsBoxColLeft, __TempSphereVsBoxColRight);
            float fClampedY = MathHelper.Clamp(v2Col1Pos.Y, __TempSphereVsBoxColTop, __TempSphereVsBoxColBottom);

            float fDX = v2Col1Pos.X - fClampedX;
            float fDY = v2Col1Pos.Y - fClampedY;
            float fDistanceSq = (fDX * fDX) + (fDY * fDY);
            if (fDistanceSq < col1.fRadius * col1.fRadius)
            {
                Vector2 v2TopLeft = new Vector2(__TempSphereVsBoxColLeft, __TempSphereVsBoxColTop);
                Vector2 v2TopRight = new Vector2(__TempSphereVsBoxColRight, __TempSphereVsBoxColTop);
                Vector2 v2BotLeft = new Vector2(__TempSphereVsBoxColLeft, __TempSphereVsBoxColBottom);
                Vector2 v2BotRight = new Vector2(__TempSphereVsBoxColRight, __TempSphereVsBoxColBottom);
                
                // Angles from the box centre to each corner, shifted by Pi, bound four sectors.
                // The sector holding the sphere centre's angle picks which face normal is
                // returned.
                float fTopLeftAngle = Utility.Vector2ToRadians(Vector2.Normalize(v2TopLeft - v2Col2Pos)) + MathHelper.Pi;
                float fTopRightAngle = Utility.Vector2ToRadians(Vector2.Normalize(v2TopRight - v2Col2Pos)) + MathHelper.Pi;
                float fBotLeftAngle = Utility.Vector2ToRadians(Vector2.Normalize(v2BotLeft - v2Col2Pos)) + MathHelper.Pi;
                float fBotRightAngle = Utility.Vector2ToRadians(Vector2.Normalize(v2BotRight - v2Col2Pos)) + MathHelper.Pi;

                float fPointAngle = Utility.Vector2ToRadians(Vector2.Normalize(v2Col1Pos - v2Col2Pos)) + MathHelper.Pi;

                // The top sector is tested with or, since it is the one lying outside the interval
                // between the two top-corner angles.
                if (fPointAngle >= fTopRightAngle || fPointAngle <= fTopLeftAngle)
                {
                    v2Normal = new Vector2(0, -1);
                }
                else if (fPointAngle < fTopRightAngle && fPointAngle >= fBotRightAngle)
                {
                    v2Normal = new Vector2(1, 0);
                }
                else if (fPointAngle < fBotRightAngle && fPointAngle >= fBotLeftAngle)
                {
                    v2Normal = new Vector2(0, 1);
                }
                else
                {
                    v2Normal = new Vector2(-1, 0);
                }
                
                // The face normal was found in the box's unrotated frame and is turned back by the
                // box rotation into world space.
                v2Normal = Utility.RotateDirectionVector(v2Normal, col2.fRotation);
                return true;
            }            
            return false;
        }

        /// <summary>
        /// With neither box rotated, overlap comes from Rectangle.Intersect on edges truncated to
        /// ints. For example, 10 by 10 boxes at (0,0) and (5,5) intersect in a 5 by 5 area and hit.
        /// </summary>
        public static bool CheckBoxVsBoxCollision(BoxCollider col1, BoxCollider col2)
        {

            if (!col1.bIsActive || !col2.bIsActive)
                return false;

            if (col1.fRotation != 0 && col2.fRotation != 0)
            { 
                return false; //Haven't figured this out yet
            }
            

            Vector2 v2TopLeft =  new Vector2(col1.Left, col1.Top);
            Vector2 v2TopRight = new Vector2(col1.Right, col1.Top);
            Vector2 v2BotLeft =  new Vector2(col1.Left, col1.Bottom);
            Vector2 v2BotRight = new Vector2(col1.Right, col1.Bottom);
            BoxCollider xTestCol = col2;
            // With one box rotated, the other box's corners are rotated by the negative rotation
            // about the rotated box's centre and tested against it with IsPointInside. xTestCol
            // names the rotated box.
            if (col1.fRotation != 0)
            {
                v2TopLeft = new Vector2(col2.Left, col2.Top);
                v2TopRight = new Vector2(col2.Right, col2.Top);
                v2BotLeft = new Vector2(col2.Left, col2.Bottom);
                v2BotRight = new Vector2(col2.Right, col2.Bottom);
                v2TopLeft = Utility.RotateVector2AroundPoint(col1.WorldPosition, v2TopLeft, -col1.fRotation);
                v2TopRight = Utility.RotateVector2AroundPoint(col1.WorldPosition, v2TopRight, -col1.fRotation);
                v2BotLeft = Utility.RotateVector2AroundPoint(col1.WorldPosition, v2BotLeft, -col1.fRotation);
                v2BotRight = Utility.RotateVector2AroundPoint(col1.WorldPosition, v2BotRight, -col1.fRotation);
                xTestCol = col1;
            }
            else if (col2.fRotation != 0)
            {
                v2TopLeft = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2TopLeft, -col2.fRotation);
                v2TopRight = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2TopRight, -col2.fRotation);
                v2BotLeft = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2BotLeft, -col2.fRotation);
                v2BotRight = Utility.RotateVector2AroundPoint(col2.WorldPosition, v2BotRight, -col2.fRotation);
            }

            bool bCollided = false;
            if (col1.fRotation != 0 || col2.fRotation != 0)
            {
                //We can't use the more standard version below, so we just see if any of the nodes touch.
                bCollided = xTestCol.IsPointInside(v2TopLeft) || xTestCol.IsPointInside(v2TopRight) || xTestCol.IsPointInside(v2BotLeft) || xTestCol.IsPointInside(v2BotRight);
            }
            else
            {
                // A non-empty intersection rectangle means the two boxes overlap.
                bCollided = Rectangle.Intersect(new Rectangle((int)col1.Left, (int)col1.Top, col1.iWidth, col1.iHeight), new Rectangle((int)col2.Left, (int)col2.Top, col2.iWidth, col2.iHeight)) != Rectangle.Empty;
            }

            return bCollided;
        }
    }

    /// <summary>
    /// A circle collider that v2Warp can stretch per axis into an oval for collision and drawing.
    /// </summary>
    public class SphereCollider : Collider
    {
        /// <summary>
        /// Set through SetWarp; while it is true, sphere-vs-sphere tests take the oval path.
        /// </summary>
        public bool bUseWarp = false;
        /// <summary>
        /// Per-axis radius multipliers; (1,1) leaves the circle unchanged.
        /// </summary>
        public Vector2 v2Warp = new Vector2(1, 1);
        public float fRadius;
        
        /// <summary>
        /// An unmounted sphere: the mount stays the base zero transform and bFollowMount stays
        /// false. A player owner also shares its attack phase with the collider.
        /// </summary>
        public SphereCollider(float p_fRadius, Vector2 p_v2Position = default, float p_fWeight = 10f, IEntity p_xOwner = null)
        {
            enColliderType = ColliderType.Sphere;
            fRadius = p_fRadius;
            this.xLocalTransform = new TransformComponent(p_v2Position);
            fWeight = p_fWeight;
            xOwnerObject = p_xOwner;
            if (p_xOwner != null && p_xOwner.enEntityType == IEntity.EntityType.Player)
            {
                xAttackPhase = (p_xOwner as PlayerEntity).xAttackPhase;
            }
        }

        public void SetWarp(Vector2 v2Warp)
        {
            this.v2Warp = v2Warp;
            bUseWarp = true;
        }

        /// <summary>
        /// A mounted sphere: p_v2LocalPosition is an offset from the mount, and bFollowMount is
        /// set. The owner's entity type decides where the attack phase and base stats come from.
        /// Dynamic environment owners supply stats only, and other types supply neither.
        /// </summary>
        public SphereCollider(float p_fRadius, Vector2 p_v2LocalPosition, TransformComponent p_xMount, float p_fWeight = 10f, IEntity p_xOwner = null)
        {
            enColliderType = ColliderType.Sphere;
            fRadius = p_fRadius;
            xMountTransform = p_xMount;
            bFollowMount = true;
            xLocalTransform = new TransformComponent(p_v2LocalPosition);
            //this can shadow the world position if its not assigned
            fWeight = p_fWeight;
            xOwnerObject = p_xOwner;
            if (p_xOwner != null)
            {
                if (p_xOwner.enEntityType == IEntity.EntityType.Player)
                {
                    xAttackPhase = (p_xOwner as PlayerEntity).xAttackPhase;
                    xBaseStats = (p_xOwner as PlayerEntity).xBaseStats;
                }
                else if (p_xOwner.enEntityType == IEntity.EntityType.Enemy)
                {
                    xAttackPhase = (p_xOwner as Enemy).xAttackPhase;
                    xBaseStats = (p_xOwner as Enemy).xBaseStats;
                }
                else if (p_xOwner.enEntityType == IEntity.EntityType.NPC)
                {
                    xAttackPhase = (p_xOwner as Enemy).xAttackPhase;
                    xBaseStats = (p_xOwner as Enemy).xBaseStats;
                }
                else if (p_xOwner.enEntityType == IEntity.EntityType.DynamicEnvironment)
                {
                    xBaseStats = (p_xOwner as DynamicEnvironment).xBaseStats;
                }
            }
        }

        /// <summary>
        /// Unlike WorldPosition, a mounted sphere reports the mount position alone and drops its
        /// local offset. For example, an offset of (4,0) on a mount at (10,10) gives (10,10) here
        /// but (14,10) from WorldPosition.
        /// </summary>
        public Vector2 v2TruePosition
        {
            get
            {
                if (xMountTransform != null && bFollowMount)
                {
                    return xMountTransform.v2Pos;
                }
                else
                {
                    return xLocalTransform.v2Pos;
                }
            }
        }
        /// <summary>
        /// A target inside or on the circle is its own closest point; otherwise the target is
        /// projected onto the rim. For example, with centre (0,0) and radius 5, target (3,0)
        /// returns (3,0) and target (10,0) returns (5,0).
        /// </summary>
        public override Vector2 GetClosestPoint(Vector2 v2Target)
        {
            if (Vector2.Distance(v2Target, v2Center) <= fRadius)
            {
                return v2Target;
            }
            else
            {
                return v2Center + (Vector2.Normalize(v2Target - v2Center) * fRadius);
            }
        }
        /// <summary>
        /// Same sum as WorldPosition.
        /// </summary>
        public Vector2 v2Center
        {
            get
            {
                return xLocalTransform.v2Pos + xMountTransform.v2Pos;
            }
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            if (!bIsActive)
                return;
            // The texture is drawn around origin (25,25) and scaled by v2Warp * fRadius / 25, so
            // radius 50 gives scale 2. Subtracting the camera top-left turns world coordinates
            // into screen coordinates.
            spriteBatch.Draw(RenderMaster.txCircleRad25, xLocalTransform.v2Pos + xMountTransform.v2Pos - Program.GetTheGame().xCamera.v2TopLeft, null, Color.Red * (.5f), 0, new Vector2(25, 25), v2Warp * fRadius / 25, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Without p_xMount the clone is unmounted; with it, the clone follows that mount. Radius,
        /// local position, weight and owner are passed through, then the layer and flag copies run
        /// in both cases.
        /// </summary>
        public override Collider Clone(TransformComponent p_xMount)
        {
            SphereCollider xClone = null;
            if (p_xMount == null)
                xClone = new SphereCollider(this.fRadius, this.xLocalTransform.v2Pos, fWeight, this.xOwnerObject);
            else
                xClone = new SphereCollider(this.fRadius, this.xLocalTransform.v2Pos, p_xMount, fWeight, this.xOwnerObject);
                xClone.bCollideWithFlat = this.bCollideWithFlat;
                xClone.ibitLayers = this.ibitLayers;
            CopyDetails(xClone);
            return xClone;
        }

        /// <summary>
        /// Returns a blank sphere with zero radius, position and weight, the given owner and the
        /// optional mount.
        /// </summary>
        public override Collider EmptyInit(TransformComponent p_xMount, IEntity p_xOwner)
        {
            SphereCollider xClone = null;
            if (p_xMount == null)
                xClone = new SphereCollider(0, Vector2.Zero, 0, p_xOwner);
            else
                xClone = new SphereCollider(0, Vector2.Zero, p_xMount, 0, p_xOwner);
            
            return xClone;
        }

        /// <summary>
        /// Copies from this collider into the argument, not the other way round: position, radius,
        /// and the flying and large flags. xIn must be a SphereCollider.
        /// </summary>
        public override void CopyTransform(Collider xIn)
        {
            SphereCollider xSphereIn = xIn as SphereCollider;
            xSphereIn.xLocalTransform.v2Pos = this.xLocalTransform.v2Pos;
            xSphereIn.fRadius = this.fRadius;
            xSphereIn.bIsFlying = this.bIsFlying;
            xSphereIn.bIsLarge = this.bIsLarge;
        }

        /// <summary>
        /// Creates a shell of a collider used for processing small shapes under very special conditions. Could use improvements
        /// </summary>
        public static SphereCollider CreateShell(Vector2 v2LocalPosition, float fRadius)
        {
            // With bIsLarge false, the shell never meets flying colliders unless it is flying
            // itself. It has no owner, no mount and zero weight.
            return new SphereCollider(fRadius, v2LocalPosition, 0, null) { bIsLarge = false };
        }

    }
}
