/*
 * Runs the perfect-guard challenge shot: a straight-line projectile that reports each guard or
 * failure to the challenge object. Init only reads the speed, and v2Direction is a public field
 * that Init does not set. A shielded hit from an entity with a perfect guard bonus reverses the
 * shot, triples its damage, retargets it to dynamic environment, shrinks and tints it, and reports
 * ShotGuarded. Any other hit destroys the shot and reports Fail unless the shot had already been
 * reflected. Clients steer toward the server position in UpdatePosition; the class has no delay
 * catch-up.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_PGTestGuardableProjectileRoguelike : ISpellInstance
    {
        public Vector2 v2Direction = Vector2.Zero;
        private float fMaximumAllowedLocalDistance = 5f;
        public float fVelocity = 3f;
        public int iDestroyAt = 100;

        public AttackPhase xAttackPhasePlayer;
        public Unique_PerfectGuardRoguelikeChallenge xChallengePG;
        public int iExistTimer;
        public float fCurDir;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            fVelocity = p_afInitFloats[0];
        }

        public override void Update()
        {
            xTransform.v2Pos += v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;

            int iDifficulty = GameSessionData.iBaseDifficulty;

            // From tick 16 onward, the shot also collides with static environment.
            if (iExistTimer > 15)
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            if (iExistTimer == iDestroyAt - 10)
                xAttackPhasePlayer.UnregisterCurrent();

            // With iDestroyAt 100: the scale grows as t / 20 over ticks 1–19, rises from 1.0 to
            // 1.19 over ticks 70–89, and shrinks from 1.2 to 0.12 over ticks 90–99.
            if (iExistTimer >= (iDestroyAt - 10))
                xRenderComponent.fScale = 1.2f * (1f - ((iExistTimer - (float)(iDestroyAt - 10)) / 10f));
            else if (iExistTimer >= (iDestroyAt - 30))
                xRenderComponent.fScale = 1f + (((iExistTimer - (float)(iDestroyAt - 30)) / 20f) * 0.2f);
            else if (iExistTimer < 20)
                xRenderComponent.fScale = iExistTimer / 20f;

            if (iExistTimer >= iDestroyAt)
                bToBeDestroyed = true;
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            // On clients, the direction is redirected each tick toward the position the server
            // reports.
            v2Direction = Vector2.Normalize(xTransform.v2ServerPos - xTransform.v2Pos);

            // Corrects only while no smooth push is active.
            if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero)
            {
                float fDistance = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);

                // With speed 3, a gap of up to 3.15 snaps into place. A gap under 5 closes at 3
                // per tick, and a larger gap closes at 3.75 per tick.
                if (fDistance <= fVelocity * 1.05f)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else if (fDistance < fMaximumAllowedLocalDistance)
                {
                    xTransform.v2Pos += v2Direction * fVelocity;
                }
                else
                {
                    xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                }
            }

            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
                bDidHitMonster = true;

            if (xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                Vector2 v2Normal = Utility.AnimationDirectionToVector2(((PlayerEntity)xBaseStats.xOwner).byAnimationDirection);

                Vector2 v2Result;
                v2Result = v2Direction - (2 * Vector2.Dot(v2Direction, v2Normal) * v2Normal);
                v2Result.Normalize();

                // The "PGTest" handle marks the shot as reflected. The failure branch below checks
                // this handle, so later misses do not count against the player.
                xAttackPhasePlayer.xStats.sAttackHandle = "PGTest";
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                xAttackPhasePlayer.xStats.iBaseDamage *= 3;
                v2Direction *= -1f;
                xSpellOwner = xBaseStats.xOwner;

                // Speed is unchanged; instead the reflected shot shrinks to 0.2 and turns into a
                // half-transparent aqua tint.
                xRenderComponent.fScale = 0.2f;
                xRenderComponent.cColor = Color.Aqua;
                xRenderComponent.fAlpha = 0.5f;

                xChallengePG.ShotGuarded();
            }
            else
            {
                bToBeDestroyed = true;

                // Only an unreflected shot that hits something other than a perfect guard fails
                // the challenge.
                if (xAttackPhasePlayer.xStats.sAttackHandle != "PGTest")
                    xChallengePG.Fail();
            }
        }

        public override void OnDestroy()
        {
            xAttackPhasePlayer.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}
