/*
 * Moves a small decorative butterfly each frame by easing a travel direction toward a wanted
 * direction. The wanted direction is re-rolled at random every 120 updates. It is then overridden
 * by homing toward a followed render component or back toward the fly box, and by pushing away
 * from close flockmates. Butterflies linked with AddToFlock share one list object, so each sees
 * the others' positions during its own Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class AmbientButterfly : DynamicEnvironment
    {
        public Rectangle recFlyBox = new Rectangle(0, 0, 0, 0);
        public List<AmbientButterfly> lxFlock = new List<AmbientButterfly>();

        /// <summary>
        /// When set, the fly box is ignored and the butterfly hovers near this component's position
        /// instead.
        /// </summary>
        public RenderComponent xFollowThis = null;

        public Vector2 v2TravelDirection = new Vector2(0f, 0f);
        public Vector2 v2WantDirection = new Vector2(0f, 0f);
        public float fSpeed = 0.15f;

        private int iHardUpdate = 0;
        private bool bGoHome = false;

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
        }

        /// <summary>
        /// Copies the target's draw height once and lifts the sprite by fAtHeight; Update keeps the
        /// height in sync afterwards.
        /// </summary>
        public void Follow(RenderComponent xRCToFollow, float fAtHeight)
        {
            xFollowThis = xRCToFollow;
            xRenderComponent.fVirtualHeight = xRCToFollow.fVirtualHeight;
            xRenderComponent.v2OffsetRenderPos.Y = -fAtHeight;
        }

        /// <summary>
        /// Replaces x's list with this one so both share a single flock; the caller itself is not
        /// added by this call.
        /// </summary>
        public void AddToFlock(AmbientButterfly x)
        {
            x.lxFlock = lxFlock;
            lxFlock.Add(x);
        }

        public override void Update()
        {
            Game1 g = Program.GetTheGame();
            iHardUpdate++;
            // The counter is incremented first, so the first random heading comes on the 120th
            // call; until then the wanted direction stays zero unless homing sets it.
            if (iHardUpdate % 120 == 0)
            {
                Random r = Program.GetTheGame().randomInVisual;
                v2WantDirection = new Vector2((float)r.NextDouble() * 2f - 1f,
                    (float)r.NextDouble() * 2f - 1f);
                v2WantDirection.Normalize();
            }

            float fSpeedNow = fSpeed;

            if (xFollowThis != null)
            {
                Vector2 v2FollowThisPos = xFollowThis.xTransform.v2Pos;
                // The goal sits 10 units from the target along the wanted direction, so it shifts
                // each time that direction is re-rolled.
                v2FollowThisPos += v2WantDirection * 10;
                xRenderComponent.fVirtualHeight = xFollowThis.fVirtualHeight;
                float fDistToGoal = Vector2.Distance(xTransform.v2Pos, v2FollowThisPos);
                if (bGoHome)
                    fSpeedNow = fSpeed * 2;
                if (fDistToGoal > 25)
                {
                    v2WantDirection = v2TravelDirection = Vector2.Normalize(v2FollowThisPos - xTransform.v2Pos);
                    // Speed grows with the gap: at 35 units away it is 0.15 * 4 * (1 + 10/10) =
                    // 1.2 per frame. The travel direction is snapped rather than eased, so it
                    // turns at once.
                    fSpeedNow = fSpeed * 4 * (1 + (fDistToGoal - 25f) / 10);
                    bGoHome = true;
                }
                else if (fDistToGoal > 15)
                {
                    v2WantDirection = Vector2.Normalize(v2FollowThisPos - xTransform.v2Pos);
                    fSpeedNow = fSpeed * 2;
                    if (bGoHome)
                        fSpeedNow *= 2;
                }
                // bGoHome keeps the doubled speeds until the butterfly is within 4 units of the
                // goal.
                if (bGoHome && fDistToGoal < 4)
                {
                    bGoHome = false;
                }
            }
            else if (!recFlyBox.Contains(Utility.Vector2ToPoint(xTransform.v2Pos)))
            {
                v2WantDirection = Utility.PointToVector2(recFlyBox.Center) - xTransform.v2Pos;
                // Normalised only beyond length 1, so the pull weakens right at the centre.
                if (v2WantDirection.Length() > 1)
                {
                    v2WantDirection.Normalize();
                }
            }

            for (int i = 0; i < lxFlock.Count; i++)
            {
                if (lxFlock[i] != this)
                {
                    if (Vector2.Distance(xTransform.v2Pos, lxFlock[i].xTransform.v2Pos) < 8f)
                    {
                        v2WantDirection = -Vector2.Normalize(lxFlock[i].xTransform.v2Pos - xTransform.v2Pos);
                        // Two butterflies on the same spot give a zero difference whose
                        // normalisation is NaN, so a random direction replaces it.
                        if (float.IsNaN(v2WantDirection.X))
                        {
                            v2WantDirection = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        }
                        // Each close neighbour pulls travel 20% toward the escape direction at
                        // once, far faster than the 3% ease below.
                        v2TravelDirection = Vector2.Lerp(v2TravelDirection, v2WantDirection, 0.2f);
                    }
                }
            }

            xTransform.v2Pos += v2TravelDirection * fSpeedNow;

            v2TravelDirection = Vector2.Lerp(v2TravelDirection, v2WantDirection, 0.03f);
        }
    }
}
