/*
 * Produces an expanding scream ring that reaches players once and adds a PlayerBlinded watcher to
 * each one. The constructor sets the ring's growth values. Setup spawns two rings of bat effects
 * and gives them those same speed and slowdown values. Update grows the radius each tick, resizes
 * colDebuffCollider to match and marks the object for destruction after iDeath ticks. Hit checks
 * run only on a non-client instance while bActivated is true. xHitviews makes sure each player is
 * affected once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class PumpkingScream : DynamicEnvironment
    {
        public int iDeath = 50;
        public bool bActivated = true;
        private bool bClient;
        public float fMoveSpeedDebuff = 0.6f;
        public Collider colDebuffCollider;
        

        private int iCounter;
        private float fRadius;

        private float fGrowRate = 3;
        private float fGrowRateSlowDown = .95f;
        private int iSlowDownGrowAt = 10;

        public bool bDisableCalled;

        private List<PlayerView> xHitviews = new List<PlayerView>();

        public PumpkingScream()
            : base()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                bClient = true;

            // These values override the field initializers; in particular, iDeath becomes 60
            // instead of 50.
            fRadius = 10;
            fGrowRate = 3;
            fGrowRateSlowDown = .95f;
            iSlowDownGrowAt = 10;
            iDeath = 60;
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
        }

        public override void Update()
        {
            iCounter++;
            // Counting starts at 1, so with iDeath 60 the object lives for 59 full updates and is
            // marked on the 60th.
            if (iCounter >= iDeath)
            {
                bToBeDestroyed = true;
                return;
            }

            fRadius += fGrowRate;
            
            // Trace: the radius grows by 3 on ticks 1–9, from 10 to 37. On tick 10 it reaches 40,
            // and then the rate drops to 2.85, then 2.7075, and so on.
            if (iCounter >= iSlowDownGrowAt)
                fGrowRate *= fGrowRateSlowDown;

            ((SphereCollider)colDebuffCollider).fRadius = fRadius+15;
            // The radius and the collider still grow on clients and while the object is
            // deactivated; only the hit checks are skipped.
            if (bClient || !bActivated)
                return;

            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                // if hit player
                if (!xHitviews.Contains(xView) && Program.GetTheGame().xCollisionMaster.TryCollision(colDebuffCollider, xView.xEntity.xCollisionComponent.xMovementCollider))
                {
                    // With difficulty 0 the watcher gets 400 and 125; with difficulty 1 it gets
                    // 460 and 110. The second value never drops below 80.
                    Program.game._EntityMaster_AddWatcher(new Watchers.PlayerBlinded(xView, 340 + (CAS.DifficultySetting +1) * 60, Math.Max(80, 140 - (CAS.DifficultySetting + 1) * 15)), true);
                    xHitviews.Add(xView);
                }
            }

            
        }

        public override void Setup()
        {
            Random r = CAS.RandomInVisual;
            int iCount = 100;
            // Divides the circle into 100 equal sectors and puts one bat at a random point inside
            // each sector.
            float fAngle = (float)(Math.PI * 2) / iCount;
            for (int i = 0; i < iCount; ++i)
            {
                float iRotation = fAngle * i + (float)r.NextDouble() * fAngle;
                Vector2 v2Rot = Utility.RadiansToVector2(iRotation);
                float f = (float)r.NextDouble();
                // The random f scales both speed and lifetime: lifetime runs from 40 (f = 0) up to
                // 60 (f = 1).
                _Effect_MovingAnimated xFx = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos + v2Rot * (float)(fRadius + r.Next(10)), SortedAnimated.SortedAnimatedEffects.HalloweenBat, v2Rot * fGrowRate * f, 60 - (int)(20f * (1f - f)), 10, fGrowRateSlowDown, RenderMaster.SubRenderLayer.Unregistered));
                // Uses the same tick at which the scream's own growth starts slowing.
                xFx.iDoNotModifyUntil = iSlowDownGrowAt;
                xFx.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                xFx.xRenderComponent.AsAnimated().fPassedTicks = r.Next(30);
                ((AnimatedRenderComponent)xFx.xRenderComponent).fAnimationTimeWarp = 1.3f; 
            }
            iCount = 64;
            fAngle = (float)(Math.PI * 2) / iCount;
            for (int i = 0; i < iCount; ++i)
            {
                float iRotation = fAngle * i + (float)r.NextDouble() * fAngle;
                Vector2 v2Rot = Utility.RadiansToVector2(iRotation);
                float f = (float)r.NextDouble();
                // The second ring of 64 bats moves at the full grow rate, and each bat lives 55
                // ticks.
                _Effect_MovingAnimated xFx = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos + v2Rot * (float)(fRadius + r.Next(10)), SortedAnimated.SortedAnimatedEffects.HalloweenBat, v2Rot * fGrowRate, 55, 10, fGrowRateSlowDown, RenderMaster.SubRenderLayer.Unregistered));
                xFx.iDoNotModifyUntil = iSlowDownGrowAt;
                xFx.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                xFx.xRenderComponent.AsAnimated().fPassedTicks = r.Next(30);
                ((AnimatedRenderComponent)xFx.xRenderComponent).fAnimationTimeWarp = 1.3f; 
            }
        }

    }
}
