/*
 * A projectile that moves in dashes between two states. In state 0 it flies toward
 * v2CurrentTarget, slower on the first leg, and on arrival it either snaps there and starts
 * pausing or explodes. In state 1 it waits iPauseAtTarget frames, then aims at xViewToTargetNext,
 * pushes its target point out along that line past recKeepWithin and sprays particles. After
 * iPauseBeforeGo more frames it flies again. Clients run the same Update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_KitchenHomingCup : ISpellInstance
    {
        // Server set
        public PlayerView xViewToTargetNext;
        public float fFirstVelocity = 3f;
        public float fSecondVelocity = 6f;
        public int iPauseAtTarget = 40;
        public int iPauseBeforeGo = 16;
        public int iDestroyAfterXDashes = 3;


        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;
        public Vector2 v2CurrentTarget;
        public int iCounter = 0;

        public int iTargetsAimedAt = 0;

        public Rectangle recKeepWithin =  Rectangle.Empty;

        public int iState = 0; // 0 = flying towards target, 1 = aiming at target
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

            this.iCounter++;

            if (iState == 0)
            {
                // flying to target;
                if (Vector2.Distance(xTransform.v2Pos, this.v2CurrentTarget) > fFirstVelocity)
                {
                    // The first leg moves 3 units per frame and every later dash moves 6 with the
                    // defaults. Arrival is tested against fFirstVelocity in both cases.
                    xTransform.v2Pos += Utility.Normalize(v2CurrentTarget - xTransform.v2Pos) * ((this.iTargetsAimedAt == 0) ? fFirstVelocity : this.fSecondVelocity);
                }
                else
                {
                    // With iDestroyAfterXDashes at 3, the count reaches 1, 2 and 3 at the next
                    // three pauses. The flight that ends with the count at 3 explodes instead of
                    // pausing.
                    if(iTargetsAimedAt == this.iDestroyAfterXDashes)
                    {
                        bToBeDestroyed = true;
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionGreen, RenderMaster.SubRenderLayer.Unregistered));
                    }
                    else
                    {
                        xTransform.v2Pos = v2CurrentTarget;
                        iState = 1;
                        iCounter = 0;
                    }
                }
            }
            else if (iState == 1)
            {
                // pausing at a location
                if(iCounter == iPauseAtTarget)
                {
                    iTargetsAimedAt++;

                    // xViewToTargetNext must be set before the first pause ends, because it is
                    // dereferenced here.
                    Vector2 v = Utility.Normalize(xViewToTargetNext.xEntity.xTransform.v2Pos - xTransform.v2Pos);

                    v2CurrentTarget = xTransform.v2Pos;

                    // The target steps outward by fSecondVelocity until it leaves the rectangle.
                    // Starting at x 100, moving right, with the rectangle's right edge at 120, it
                    // passes 106, 112 and 118 and stops at 124. With an empty rectangle the target
                    // stays at the current position.
                    while (recKeepWithin != Rectangle.Empty)
                    {
                        v2CurrentTarget += v * this.fSecondVelocity;
                        if(!recKeepWithin.Contains(Utility.Vector2ToPoint(v2CurrentTarget)))
                        {
                            break;
                        }
                    }

                    // The ten particles share the same direction, with speeds from 0 to 9 times
                    // the unit aim vector.
                    for (int i = 0; i < 10; i++)
                    {
                        var eff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos + v * 5f, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v * i, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                        eff.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos + new Vector2(0, -4f);
                        eff.xRenderComponent.fScale = 0.6f;
                    }
                }

                // With the defaults the whole pause lasts 40 + 16 = 56 frames before the next
                // dash.
                if (iCounter >= iPauseAtTarget + iPauseBeforeGo)
                {

                    iState = 0;
                    iCounter = 0;
                }
            }
        }

        public override void UpdatePosition()
        {
            // The self-push runs only on clients; every other role returns here.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            xTransform.DoPush(1f);  // pushing itself
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                // Any hit that reports non-null stats sets bDidHitMonster.
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

    }
}
