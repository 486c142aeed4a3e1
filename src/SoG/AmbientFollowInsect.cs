/*
 * Moves a small insect around a followed render component, inside a box placed relative to that
 * component. It steers by a random wander direction, by separation from flock mates and by a pull
 * back into the box. Follow has to run before Update, because Update reads the followed
 * component's height and position on every call. Flock members share one list object, so the
 * separation check in any member sees every insect added through AddToFlock. Each Update adds the
 * travel vector to the position and then blends that vector a little toward the wanted direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace SoG
{
    #region Interface

    #endregion
    public class AmbientFollowInsect : DynamicEnvironment
    {
        public Rectangle recFlyBox = new Rectangle( 0, 0, 26, 26 );
        public RenderComponent xFollowThis;
        public List<AmbientFollowInsect> lxFlock = new List<AmbientFollowInsect>();

        public Vector2 v2TravelDirection = new Vector2(0, 0);
        public Vector2 v2WantDirection = new Vector2( 0, 0 );
        /// <summary>
        /// Position in fly-box coordinates: with the default 26x26 box at the origin, an insect
        /// standing exactly on the followed position maps to (13, 13), the box centre.
        /// </summary>
        public Vector2 v2InBoxPosition
        {
            get { return xTransform.v2Pos - xFollowThis.xTransform.v2Pos + Utility.PointToVector2( recFlyBox.Center ) - new Vector2(0, recFlyBox.Top); }
        }
        public float fMaxSpeed;
        public float fSpeed = 0.15f;

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
        }
        public void SetFlyBox(Rectangle recSize)
        {
            recFlyBox = recSize;
        }
        #region Start
        public override void Setup()
        {
            base.Setup();
        }

        public void Follow(RenderComponent xRCToFollow, float fAtHeight)
        {
            xFollowThis = xRCToFollow;
            xRenderComponent.fVirtualHeight = xRCToFollow.fVirtualHeight;
            xRenderComponent.v2OffsetRenderPos.Y = -fAtHeight;
        }

        /// <summary>
        /// Gives x the same list instance before adding it, so the whole flock shares one list; the
        /// insect this method is called on is not added by this call.
        /// </summary>
        public void AddToFlock(AmbientFollowInsect x)
        {
            x.lxFlock = this.lxFlock;
            lxFlock.Add(x);
        }
        #endregion
        int iHardUpdate = 0;
        public bool bStayPut = false;
        public override void Update()
        {
            Random rnd = Program.GetTheGame().randomInVisual;
            // True on the first call and then every 120 calls, each time giving a new random unit
            // wander direction.
            if (iHardUpdate % 120 == 0)
            {
                v2WantDirection = new Vector2((float)(rnd.NextDouble() * 2f - 1f), (float)(rnd.NextDouble() * 2f - 1f));
                v2WantDirection = Utility.Normalize(v2WantDirection);
            }
            iHardUpdate++;
            xRenderComponent.fVirtualHeight = xFollowThis.fVirtualHeight;

            float fFleeDistance = 5f;
            if (enType == DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level3)
            {
                fFleeDistance = 12f;
            }

            bool bFleeing = false;

            bool bInBoxFlee = false;
            // Once the insect is outside the box, travel is replaced by the vector toward the box
            // centre, which the speed clamp below then shortens.
            if (!recFlyBox.Contains( Utility.Vector2ToPoint( v2InBoxPosition ) ) )
            {
                bInBoxFlee = true;
                v2TravelDirection = Utility.PointToVector2( recFlyBox.Center ) - v2InBoxPosition;
            }

            if (v2TravelDirection.Length() > fMaxSpeed)
            {
                v2TravelDirection = Utility.Normalize(v2TravelDirection) * fMaxSpeed;
            }
            for (int i = 0; i < lxFlock.Count; i++)
            {
                if (lxFlock[i] == this)
                    continue;
                if (Vector2.Distance(xTransform.v2Pos, lxFlock[i].xTransform.v2Pos) < fFleeDistance)
                {
                    bFleeing = true;
                    // Pushes away from the neighbour; the unit vector also replaces the wander
                    // direction, so the blend at the end keeps steering away.
                    v2WantDirection = -Vector2.Normalize(lxFlock[i].xTransform.v2Pos - xTransform.v2Pos);
                    // Two insects on the same spot give a zero difference, and normalising it
                    // yields NaN, so a random direction is used instead.
                    if (float.IsNaN(v2WantDirection.X))
                    {
                        v2WantDirection = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    }
                    v2TravelDirection = v2TravelDirection + v2WantDirection * 0.4f;
                }
            }


            if (enType == DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level3)
            {
                // Level3 and Level4 types lose 10% of their travel per update while told to stay
                // put, or while separating from a neighbour inside the box.
                if (bStayPut || (bFleeing == true && bInBoxFlee == false))
                {
                    v2TravelDirection *= 0.9f;
                }
            }

            if (enType == DynamicEnvironmentCodex.ObjectTypes.AmbientFollowInsect_Level4)
            {
                if (bStayPut || (bFleeing == true && bInBoxFlee == false))
                {
                    v2TravelDirection *= 0.9f;
                }
            }

            xTransform.v2Pos = xTransform.v2Pos + v2TravelDirection;
            // Blends 3% toward the wanted direction each update; for example travel (0, 0) with
            // want (1, 0) becomes (0.03, 0).
            v2TravelDirection = Vector2.Lerp(v2TravelDirection, v2WantDirection, 0.03f);
           
        }
    }
}
