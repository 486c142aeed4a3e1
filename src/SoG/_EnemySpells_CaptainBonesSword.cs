/*
 * Moves an enemy-spell hitbox along a winding trail. The trail is kept as a queue of upcoming
 * positions. Each Update pops the front position into the transform and appends one new point,
 * after first topping the queue up to 60. AddNewQueueLoc extends the trail from v2LeadTrailPos. It
 * probes ahead for static collisions and turns away when something is hit; otherwise it lets the
 * turn rate decay. It also leaves a fading red glitter at each new point. The attack's hit list is
 * cleared every 10 ticks so entities can be hit repeatedly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_CaptainBonesSword : ISpellInstance
    {
        /// <summary>
        /// Upcoming positions. Update tops this up to 60 before popping, then appends one, so it
        /// holds 60 after each Update.
        /// </summary>
        public List<Vector2> lv2QueuedLocations = new List<Vector2>();
        /// <summary>
        /// Head of the trail, equal to the newest queued point.
        /// </summary>
        public Vector2 v2LeadTrailPos;
        public Vector2 v2CurrentDirection = new Vector2(1,0);
        public float fVelocity = 2f;
        /// <summary>
        /// Turn angle per step in radians, added to v2CurrentDirection each time a point is
        /// generated.
        /// </summary>
        public float fCurrentDerivate;
        public int ibitLayerCheckAgainst = 1;
        public int iCounter;

        public AttackPhase xAttackPhasePlayer;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }

            // The first tick resets turning and registers the attack phase.
            if (iCounter == 0)
            {
                fCurrentDerivate = 0;
                xAttackPhasePlayer.RegisterCurrent();
            }
            // Clearing every 10 ticks (ticks 0, 10, 20, …) lets the same entity be hit again.
            if (iCounter % 10 == 0)
            {
                xAttackPhasePlayer.lxHitEntities.Clear();
            }

            while (lv2QueuedLocations.Count < 60)
            {
                AddNewQueueLoc();
            }

            iCounter++;

            xTransform.v2Pos = lv2QueuedLocations[0];
            lv2QueuedLocations.RemoveAt(0);
            AddNewQueueLoc();
        }

        public void AddNewQueueLoc()
        {
            Vector2 v2Temp = v2LeadTrailPos;

            // A probe of radius 10 starts at the trail head. It advances fVelocity × 4 per step,
            // up to five steps: with velocity 2 that is 8 units per step and at most 40 ahead.
            Collider xTemp = new SphereCollider(10f, v2Temp, new TransformComponent(Vector2.Zero), 0f, null);
            Vector2 v2MoveOut;
            bool bSetFirst = false;
            for (int i = 0; i < 5; i++)
            {
                xTemp.xLocalTransform.v2Pos += v2CurrentDirection * fVelocity * 4f;
                Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(xTemp, out v2MoveOut);
                if (v2MoveOut != Vector2.Zero)
                {
                    Vector2 v2Left = Utility.RotateDirectionVector(v2CurrentDirection, MathHelper.PiOver2);
                    Vector2 v2Right = Utility.RotateDirectionVector(v2CurrentDirection, -MathHelper.PiOver2);
                    // The trail turns by 0.1 × fVelocity radians (0.2 at velocity 2) toward
                    // whichever side the collision push-out vector lies closer to. The probe stops
                    // at the first hit.
                    if (Vector2.Distance(v2MoveOut, v2Left) < Vector2.Distance(v2MoveOut, v2Right))
                    {
                        fCurrentDerivate = 0.1f * fVelocity;
                    }
                    else
                    {
                        fCurrentDerivate = -0.1f * fVelocity;
                    }
                    bSetFirst = true;
                    break;
                }
            }

            if (!bSetFirst)
            {
                int i = CAS.RandomInLogic.Next(5);
                // With no obstacle, the turn rate fades: ×0.92 during the first 100 ticks of each
                // 200-tick cycle, and ×0.8 during the rest.
                if (iCounter % 200 < 100)
                {
                    fCurrentDerivate *= 0.92f;
                }
                else
                {
                    fCurrentDerivate *= 0.8f;
                }
            }

            v2CurrentDirection = Utility.Normalize(Utility.RotateDirectionVector(v2CurrentDirection, fCurrentDerivate));

            // Each new point lies fVelocity units past the previous one.
            v2LeadTrailPos += v2CurrentDirection * fVelocity;

            lv2QueuedLocations.Add(v2LeadTrailPos);

            SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2LeadTrailPos, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            sa.xRenderComponent.cColor = Color.Red;
        
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(sa.xRenderComponent, 10, lv2QueuedLocations.Count, sa, 1f, 0f), true);

        }

        public override void UpdatePosition()
        {
            // Only clients apply the push to the transform.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
