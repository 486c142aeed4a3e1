/*
 * Models an axis-aligned collision box whose edges are derived around WorldPosition as its centre,
 * placed by a local transform that may follow a mount. The constructors take either a size plus a
 * mount and an owner, or a Rectangle whose centre becomes the local position. A box built with an
 * owner also copies that owner's attack phase and base stats. The point, closest-point and
 * closest-edge queries all read Left/Right/Top/Bottom, which ignore fRotation; only Render draws
 * the rotation.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SoG
{
    public class BoxCollider : Collider
    {
        public int iWidth;
        public int iHeight;
        public float fRotation;
        public bool bIgnoreOtherBoxes = false;

        /// <summary>
        /// Half-sizes are taken with 2f, so fractions are kept: a width of 5 at X = 10 gives Left
        /// 7.5 and Right 12.5.
        /// </summary>
        public float Left
        {
            get { return WorldPosition.X - iWidth / 2f; }
        }
        public float Right
        {
            get { return WorldPosition.X + iWidth / 2f; }
        }
        public float Top
        {
            get { return WorldPosition.Y - iHeight / 2f; }
        }
        public float Bottom
        {
            get { return WorldPosition.Y + iHeight / 2f; }
        }

        #region Constructors

        /// <summary>
        /// A null mount leaves the mount transform unset and bFollowMount unchanged; the local
        /// position always gets a new TransformComponent.
        /// </summary>
        public BoxCollider(int p_iWidth, int p_iHeight, float p_fRotation,
            Vector2 p_v2LocalPosition,
            TransformComponent p_xMount, float p_fWeight = 10f,
            IEntity p_xOwner = null)
        {
            this.enColliderType = Collider.ColliderType.Box;
            this.fRotation = p_fRotation;
            if (p_xMount != null)
            {
                this.xMountTransform = p_xMount;
                this.bFollowMount = true;
            }
            this.xLocalTransform = new TransformComponent(p_v2LocalPosition);
            this.fWeight = p_fWeight;
            this.xOwnerObject = p_xOwner;
            this.iWidth = p_iWidth;
            this.iHeight = p_iHeight;

            // DynamicEnvironment owners give base stats but no attack phase, NPC owners are cast
            // to Enemy just like Enemy owners, and any other owner type copies nothing.
            if (p_xOwner != null)
            {
                if (p_xOwner.enEntityType == IEntity.EntityType.Player)
                {
                    PlayerEntity xPlayer = (PlayerEntity)p_xOwner;
                    this.xAttackPhase = xPlayer.xAttackPhase;
                    this.xBaseStats = xPlayer.xBaseStats;
                }
                else if (p_xOwner.enEntityType == IEntity.EntityType.DynamicEnvironment)
                {
                    DynamicEnvironment p_xDynEnviron = (DynamicEnvironment)p_xOwner;
                    this.xBaseStats = p_xDynEnviron.xBaseStats;
                }
                else if (p_xOwner.enEntityType == IEntity.EntityType.NPC)
                {
                    Enemy p_xEnemy = (Enemy)p_xOwner;
                    this.xAttackPhase = p_xEnemy.xAttackPhase;
                    this.xBaseStats = p_xEnemy.xBaseStats;
                }
                else if (p_xOwner.enEntityType == IEntity.EntityType.Enemy)
                {
                    Enemy p_xEnemy = (Enemy)p_xOwner;
                    this.xAttackPhase = p_xEnemy.xAttackPhase;
                    this.xBaseStats = p_xEnemy.xBaseStats;
                }
            }
        }

        /// <summary>
        /// Mounted box with default weight and the given owner.
        /// </summary>
        public BoxCollider(int p_iWidth, int p_iHeight, float p_fRotation, Vector2 p_v2LocalPosition, TransformComponent p_xMount, IEntity xParent)
            : this(p_iWidth, p_iHeight, p_fRotation, p_v2LocalPosition, p_xMount, 10f, xParent)
        {
        }

        /// <summary>
        /// Rectangle(10, 20, 30, 40) gives local position (25, 40); Center is an integer Point, so
        /// a width of 31 still gives X 25.
        /// </summary>
        public BoxCollider(Rectangle p_rec, float p_fRotation)
        {
            this.enColliderType = Collider.ColliderType.Box;
            this.iWidth = p_rec.Width;
            this.iHeight = p_rec.Height;
            this.xLocalTransform = new TransformComponent(new Vector2(p_rec.Center.X, p_rec.Center.Y));
            this.fRotation = p_fRotation;
        }

        public BoxCollider(Rectangle p_rec)
        {
            this.enColliderType = Collider.ColliderType.Box;
            this.iWidth = p_rec.Width;
            this.iHeight = p_rec.Height;
            this.xLocalTransform = new TransformComponent(new Vector2(p_rec.Center.X, p_rec.Center.Y));
        }

        public BoxCollider(int iX, int iY, int iWidth, int iHeight)
            : this(new Rectangle(iX, iY, iWidth, iHeight))
        {
        }

        #endregion

        /// <summary>
        /// Reshapes the box in place with a fresh local transform at the rectangle's centre; mount,
        /// owner and rotation are kept.
        /// </summary>
        public void SetAsRectangle(Rectangle p_rec)
        {
            this.iWidth = p_rec.Width;
            this.iHeight = p_rec.Height;
            this.xLocalTransform = new TransformComponent(new Vector2(p_rec.Center.X, p_rec.Center.Y));
        }

        #region Functions

        /// <summary>
        /// True for points strictly inside or on an edge, but false on the four corners: with Left
        /// 0, Right 10, Top 0 and Bottom 10, (5, 5) and (5, 0) return true while (0, 0) and (10,
        /// 10) return false.
        /// </summary>
        public bool IsPointInside(Vector2 p_v2Point)
        {
            if ((p_v2Point.X > Left && p_v2Point.X < Right &&
                     p_v2Point.Y > Top && p_v2Point.Y < Bottom) || //Center

                     (p_v2Point.X > Left && p_v2Point.X < Right &&
                     (p_v2Point.Y == Top || p_v2Point.Y == Bottom)) || //Top or bottom edge.

                     ((p_v2Point.X == Left || p_v2Point.X == Right) &&
                     p_v2Point.Y > Top && p_v2Point.Y < Bottom)) //Left or right edge.
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clamping each axis on its own gives the nearest point in or on the box; a point already
        /// inside comes back unchanged, and (15, 5) against a 0..10 box gives (10, 5).
        /// </summary>
        public override Vector2 GetClosestPoint(Vector2 v2Target)
        {
            return new Vector2(MathHelper.Clamp(v2Target.X, Left, Right),
                               MathHelper.Clamp(v2Target.Y, Top, Bottom));
        }

        /// <summary>
        /// Measures the point's distance to each edge as an infinite line, keeps the smallest
        /// positive one and returns it as a vector along that edge's outward axis. The checks run
        /// Top, Bottom, Left, Right, and on a tie the earlier edge stays. Example: box 0..10 by
        /// 0..20 and point (3, 8): Top 8 gives (0, -8), Bottom 12 is skipped, Left 3 gives (-3, 0),
        /// Right 7 is skipped, so (-3, 0) is returned.
        /// </summary>
        public Vector2 GetDistanceToClosestEdge(Vector2 p_v2PointToMeasureFrom)
        {
            // Get closest edge:
            float fLowestDistance = MathHelper.Distance(p_v2PointToMeasureFrom.Y, Top);

            Vector2 v2EdgeVector = new Vector2(0, -fLowestDistance);

            // A zero distance to Top keeps a zero vector for now but raises the bound, so any
            // positive distance to another edge replaces it; the other edges skip zero distances
            // through their > 0 tests.
            if (fLowestDistance == 0)
                fLowestDistance = 1000000; // Arbitrary big number.

            float fEdgeTest = MathHelper.Distance(p_v2PointToMeasureFrom.Y, Bottom);

            if (fEdgeTest > 0 && fEdgeTest < fLowestDistance)
            {
                fLowestDistance = fEdgeTest;
                v2EdgeVector = new Vector2(0, fLowestDistance);
            }

            fEdgeTest = MathHelper.Distance(p_v2PointToMeasureFrom.X, Left);
            if (fEdgeTest > 0 && fEdgeTest < fLowestDistance)
            {
                fLowestDistance = fEdgeTest;
                v2EdgeVector = new Vector2(-fLowestDistance, 0);
            }

            fEdgeTest = MathHelper.Distance(p_v2PointToMeasureFrom.X, Right);
            if (fEdgeTest > 0 && fEdgeTest < fLowestDistance)
            {
                fLowestDistance = fEdgeTest;
                v2EdgeVector = new Vector2(fLowestDistance, 0);
            }

            return v2EdgeVector; // Must be normalized if this value's going to be used as a direction vector.
        }

        #endregion

        public override void Render(SpriteBatch spriteBatch)
        {
            if (!this.bIsActive)
                return;

            Vector2 v2UL = new Vector2((Left), (Top)) - Program.GetTheGame().xCamera.v2TopLeft;

            // Unrotated boxes are drawn from the camera-relative top-left corner into a
            // destination rectangle; rotated ones are drawn at the centre with the origin at half
            // the size, so they turn about their centre.
            if (fRotation == 0)
                spriteBatch.Draw(RenderMaster.txNoTex,
                                 new Rectangle((int)v2UL.X, (int)v2UL.Y, iWidth, iHeight),
                                 Color.Red * 0.5f);
            else
                spriteBatch.Draw(RenderMaster.txNoTex,
                                 (WorldPosition - Program.GetTheGame().xCamera.v2TopLeft),
                                 new Rectangle(0, 0, iWidth, iHeight),
                                 Color.Red * 0.5f, fRotation,
                                 new Vector2(iWidth, iHeight) / 2, 1f, SpriteEffects.None, 0); //Rotation
        }

        /// <summary>
        /// Building through the main constructor re-reads the owner's stats and follows the new
        /// mount; CopyDetails runs only after the copy exists.
        /// </summary>
        public override Collider Clone(TransformComponent p_xMount)
        {
            BoxCollider xClone = new BoxCollider(this.iWidth, this.iHeight, this.fRotation,
                                            this.xLocalTransform.v2Pos,
                                            p_xMount, this.fWeight, this.xOwnerObject);

            CopyDetails(xClone);
            return xClone;
        }

        public override Collider EmptyInit(TransformComponent p_xMount, IEntity p_xOwner)
        {
            return null;
        }

        /// <summary>
        /// Copies from this box onto xIn, which must be a BoxCollider: any other type makes the
        /// as-cast yield null and the first assignment throw. The position is written into xIn's
        /// existing local transform, not into a new one.
        /// </summary>
        public override void CopyTransform(Collider xIn)
        {
            BoxCollider xBox = xIn as BoxCollider;
            xBox.xLocalTransform.v2Pos = this.xLocalTransform.v2Pos;
            xBox.iWidth = this.iWidth;
            xBox.iHeight = this.iHeight;
            xBox.bIsFlying = this.bIsFlying;
            xBox.bIsLarge = this.bIsLarge;
            xBox.fRotation = this.fRotation;
        }
    }

    /// <summary>
    /// A box given in absolute world coordinates, from its top-left corner and size.
    /// </summary>
    public class MapIndependantBoxCollider : BoxCollider
    {
        /// <summary>
        /// Builds exactly as BoxCollider(iX, iY, iWidth, iHeight) does and adds no state of its
        /// own.
        /// </summary>
        public MapIndependantBoxCollider(int iX, int iY, int iWidth, int iHeight)
            : base(iX, iY, iWidth, iHeight)
        {
        }
    }
}
