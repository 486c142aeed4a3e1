/*
 * Controls an arrow projectile that flies straight along v2Direction at fVelocity units per
 * update. Update moves it, keeps the server position in step, and ends it after 600 updates.
 * UpdatePosition reads the direction from the animation and eases the local position toward the
 * server position. A hit ends the arrow; a miss also spawns a breaking-arrow effect in OnDestroy,
 * which then unregisters both attack phases.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _Skills_SplittingArrowInstance : ISpellInstance
    {
        public Vector2 v2Direction = Vector2.Zero;
        /// <summary>
        /// Gap to the server position beyond which UpdatePosition catches up at 1.25 times speed.
        /// </summary>
        float fMaximumAllowedLocalDistance = 10f;
        public int iExistTimer = 0;
        public float fVelocity = 3f;
        public AttackPhase xAttackPhaseEnemy;
        public AttackPhase xAttackPhaseEnvironment;

        /// <summary>
        /// Needs at least one float; the first one sets the speed.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            fVelocity = p_afInitFloats[0];
        }

        /// <summary>
        /// spell logic here
        /// </summary>
        public override void Update()
        {
            xTransform.v2Pos += v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;
            iExistTimer++;

            // The arrow ends after 600 updates if nothing destroys it sooner.
            if (iExistTimer >= 10 * 60)
            {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// With fVelocity 3: a gap of 3.15 or less snaps to the server position, a gap under 10
        /// moves 3, and a larger gap moves 3.75. Nothing changes while a smooth push is active.
        /// </summary>
        public override void UpdatePosition()
        {
            v2Direction = Utility.AnimationDirectionToVector2(xRenderComponent.GetCurrentAnimation().byAnimationDirection);

            if (xTransform.v2ServerPos != xTransform.v2Pos)
            {
                if (xTransform.v2SmoothPush == Vector2.Zero)
                {
                    float fDistance = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);
                    if (fDistance <= fVelocity * 1.05f)
                        xTransform.v2Pos = xTransform.v2ServerPos;
                    else
                    {
                        //Wait till server goes over iSpeed
                        if (fDistance < fMaximumAllowedLocalDistance)
                        {
                            xTransform.v2Pos += v2Direction * fVelocity;
                        }
                        else //go beyond 100%
                        {
                            xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                        }
                    }
                }
            }

            xTransform.DoPush(1f);
        }

        public bool bDidHitMonster = false;
        /// <summary>
        /// Any hit ends the arrow, but only a hit with stats attached counts as hitting a monster,
        /// which suppresses the break effect.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if(xBaseStats != null)
            {
                bDidHitMonster = true;
            }
            
            bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            if (!bDidHitMonster)
            {
                byte byDir = xRenderComponent.GetCurrentAnimation().byAnimationDirection;
                // Direction 1 sends the pieces toward -X, 2 toward -Y, 3 toward +X, and anything
                // else toward +Y. The other axis gets a random spread from -0.5 to 0.5 before
                // normalizing, and the pieces move at 3 units per frame.
                Vector2 v2Dir = new Vector2((float)(-0.5f + Program.GetTheGame().randomInVisual.NextDouble()), 1f);
                if (byDir == 1)
                {
                    v2Dir = new Vector2(-1f, (float)(-0.5f + Program.GetTheGame().randomInVisual.NextDouble()));
                }
                else if (byDir == 2)
                {
                    v2Dir = new Vector2((float)(-0.5f + Program.GetTheGame().randomInVisual.NextDouble()), -1f);
                }
                else if (byDir == 3)
                {
                    v2Dir = new Vector2(1f, (float)(-0.5f + Program.GetTheGame().randomInVisual.NextDouble()));
                }
                v2Dir.Normalize();
                _Effect_MovingAnimated v1 =
                    Program.GetTheGame()._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(xTransform.v2Pos + new Vector2(0, -10),
                    SortedAnimated.SortedAnimatedEffects._SkillEffects_Bow_ArrowBreak, v2Dir * 3f, 10));
                v1.iFadeBeforeEnd = 10;
            }

            // Both attack phases have to be set before the arrow is destroyed, since they are used
            // without null checks.
            xAttackPhaseEnemy.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }

    }
}
