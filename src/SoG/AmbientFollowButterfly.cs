/*
 * Keeps a decorative butterfly hovering around a followed render component by flying it inside a
 * 26 by 26 local box whose centre is pinned to that component. Its drift is stored as
 * v2VirtualPosition in box space and turned into a world position every update, so it moves with
 * its target without any homing. Follow must be called before the first Update, which reads
 * xFollowThis without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class AmbientFollowButterfly : DynamicEnvironment
    {
        public Rectangle recFlyBox = new Rectangle(0, 0, 26, 26);
        public List<AmbientFollowButterfly> lxFlock = new List<AmbientFollowButterfly>();

        public RenderComponent xFollowThis = null;
        public Vector2 v2VirtualPosition;

        public Vector2 v2TravelDirection = new Vector2(0f, 0f);
        public Vector2 v2WantDirection = new Vector2(0f, 0f);
        public float fSpeed = 0.15f;

        private int iHardUpdate = 0;
        private bool bGoHome = false;

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
        }

        public override void Setup()
        {
            base.Setup();
            // Centre of the box, (13, 13) at the default size; the first Update replaces it with a
            // random spot inside the box.
            v2VirtualPosition = new Vector2(recFlyBox.Width / 2, recFlyBox.Height / 2);
        }

        public void Follow(RenderComponent xRCToFollow, float fAtHeight)
        {
            xFollowThis = xRCToFollow;
            xRenderComponent.fVirtualHeight = xRCToFollow.fVirtualHeight;
            xRenderComponent.v2OffsetRenderPos.Y = -fAtHeight;
        }

        public void AddToFlock(AmbientFollowButterfly x)
        {
            x.lxFlock = lxFlock;
            lxFlock.Add(x);
        }

        public override void Update()
        {
            Game1 g = Program.GetTheGame();
            if (iHardUpdate == 0)
            {
                v2VirtualPosition = new Vector2(CAS.RandomInVisual.Next(recFlyBox.Width), CAS.RandomInVisual.Next(recFlyBox.Height));
            }
            // Checked before the increment, so the first random heading is chosen on the very
            // first call and then every 120 calls.
            if (iHardUpdate % 120 == 0)
            {
                Random r = Program.GetTheGame().randomInVisual;
                v2WantDirection = new Vector2((float)r.NextDouble() * 2f - 1f,
                    (float)r.NextDouble() * 2f - 1f);
                v2WantDirection.Normalize();
            }
            iHardUpdate++;

            float fSpeedNow = fSpeed;
            
            // Outside the box the wanted direction points back at its centre, eased in through the
            // 3% lerp below.
            if (!recFlyBox.Contains(Utility.Vector2ToPoint(v2VirtualPosition)))
            {
                v2WantDirection = Utility.PointToVector2(recFlyBox.Center) - v2VirtualPosition;
                if (v2WantDirection.Length() > 1)
                {
                    v2WantDirection.Normalize();
                }
            }
            
            xRenderComponent.fVirtualHeight = xFollowThis.fVirtualHeight;
            v2VirtualPosition += v2TravelDirection * fSpeedNow;

            // Subtracting half the box size centres the box on the target: a virtual position of
            // (13, 13) lands exactly on the followed position.
            xTransform.SetBoth(xFollowThis.xTransform.v2Pos + v2VirtualPosition - new Vector2(recFlyBox.Width / 2, recFlyBox.Height / 2));

            v2TravelDirection = Vector2.Lerp(v2TravelDirection, v2WantDirection, 0.03f);
        }
    }
}
