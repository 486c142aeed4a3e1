/*
 * Moves a tiny spider that scatters away from nearby players and other spiders, keeps running for
 * a few updates after a scare, and wanders off on its own after sitting idle. Each update sums
 * pushes into one move vector and caps it at length 2. Several overrides can then replace it: an
 * escape direction when it is stuck, a momentum carry-over, a leash back to its owner, and a
 * random stroll. Spiders with an owner react at shorter range and with weaker pushes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class AmbientTinySpider : DynamicEnvironment
    {
        public List<AmbientTinySpider> lxOtherSpiders = new List<AmbientTinySpider>();

        public int iKeepRunning = 0;
        public int iRunButIsStill = 0;
        public int iChillCounter = 0;

        public Vector2 v2OverrideRun = Vector2.Zero;

        public Vector2 v2PrevDir = Vector2.Zero;
        public Vector2 v2PosAtPreviousFrame = Vector2.Zero;

        public PlayerView xOwnerView = null;
        public Vector2 v2PlayerMeasureOffset = Vector2.Zero;

        public override void Setup()
        {
            base.Setup();
            xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
        }

        /// <summary>
        /// Skips itself but not duplicates; a spider added twice pushes twice.
        /// </summary>
        public void AddSpider(AmbientTinySpider xAdd)
        {
            if (xAdd != this)
                this.lxOtherSpiders.Add(xAdd);
        }

        public override void Update()
        {
            Vector2 v2TotalMove = Vector2.Zero;

            foreach (AmbientTinySpider xSimilar in lxOtherSpiders)
            {
                if (Vector2.Distance(xSimilar.xTransform.v2Pos, xTransform.v2Pos) < 10f)
                {

                    // Each spider within 10 units adds a push of length 2 away from it.
                    v2TotalMove += Utility.Normalize(xTransform.v2Pos - xSimilar.xTransform.v2Pos) * 2;
                }

            }

            int iDistance = 25;
            float fSpeed = 6;

            int iRunAfterFleeingFor = 14;

            if (xOwnerView != null)
            {
                iDistance = 15;
                fSpeed = 3;
                iRunAfterFleeingFor = 8;
            }

            foreach (PlayerView xPlr in Program.game.dixPlayers.Values)
            {
                if (Vector2.Distance(xTransform.v2Pos, xPlr.xEntity.xTransform.v2Pos) < iDistance)
                {
                    v2TotalMove += Utility.Normalize(xTransform.v2Pos - xPlr.xEntity.xTransform.v2Pos) * fSpeed;
                    // Even a brief scare keeps the spider moving for this many updates.
                    iKeepRunning = iRunAfterFleeingFor;
                }
            }

            if (v2TotalMove.Length() > 2)
            {
                // One player at 20 units pushes with length 6, which is scaled back to 2 here.
                v2TotalMove = v2TotalMove.SafeNormalized() * 2;
            }

            if (v2OverrideRun != Vector2.Zero)
            {
                v2TotalMove = v2OverrideRun;
            }

            // v2PosAtPreviousFrame was taken before the last update's move, so this measures how
            // far that move actually got.
            if (v2TotalMove != Vector2.Zero && Vector2.Distance(v2PosAtPreviousFrame, xTransform.v2Pos) < 1)
            {
                iRunButIsStill++;

                if (iRunButIsStill >= 30)
                {
                    // After 30 stuck updates it runs roughly backwards, turned by a random angle
                    // between -90 and 90 degrees, for 20 updates.
                    v2OverrideRun = Utility.RotateDirectionVector(-v2TotalMove, (float)CAS.RandomInVisual.NextDouble() * MathHelper.Pi - MathHelper.PiOver2);
                    iKeepRunning = 20;
                    iRunButIsStill = 0;
                }
            }
            else
            {
                iRunButIsStill = 0;
            }

            v2PosAtPreviousFrame = xTransform.v2Pos;



            if (iKeepRunning > 0)
            {
                iKeepRunning--;
                if (v2OverrideRun != Vector2.Zero)
                {
                    v2TotalMove = v2OverrideRun;
                }
                else if (v2TotalMove == Vector2.Zero)
                {
                    // With no fresh push it repeats the last update's direction, which gives it
                    // momentum.
                    v2TotalMove = v2PrevDir;
                }

                if (iKeepRunning == 0)
                {
                    v2OverrideRun = Vector2.Zero;
                }
            }


            if (xOwnerView != null)
            {
                // Straying over 60 units from its owner's point replaces every other move with a
                // pull of 3 back toward it, kept up for 12 to 21 updates.
                if (Vector2.Distance(xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos + v2PlayerMeasureOffset) > 60)
                {
                    v2TotalMove = Utility.Normalize(xOwnerView.xEntity.xTransform.v2Pos + v2PlayerMeasureOffset - xTransform.v2Pos) * 3;
                    iKeepRunning = 12 + CAS.RandomInVisual.Next(10);
                }

            }
            // After 60 idle updates there is a 1 in 60 chance each update to stroll at 1.5 for 10
            // to 29 updates.
            if (iChillCounter >= 60)
            {
                if (CAS.RandomInVisual.Next(60) == 0)
                {
                    v2TotalMove = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 1.5f;
                    iKeepRunning = 10 + CAS.RandomInVisual.Next(20);
                }

            }




            // Stored for the momentum step above on the next update.
            v2PrevDir = v2TotalMove;

            if (v2TotalMove == Vector2.Zero)
            {
                xRenderComponent.SwitchAnimation(0);
                iChillCounter++;
            }
            else
            {
                xRenderComponent.SwitchAnimation(1);
                iChillCounter = 0;
            }

            xTransform.v2Pos += v2TotalMove;
        }




    }
}
