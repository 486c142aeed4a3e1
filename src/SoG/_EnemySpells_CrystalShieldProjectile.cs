/*
 * Moves an enemy's homing shield projectile through a timed launch: it waits, slows, then speeds
 * up and steers onto its target. Each phase boundary moves 10 frames earlier per point of
 * GameSessionData.iBaseDifficulty. Update does the motion, cancellation and hit checks and reports
 * back to the owner's CrystalAI behaviour. ClientUpdate replays only the speed and effect
 * timeline, and UpdatePosition walks the client copy toward the server position. Any attack hit or
 * destruction just flags the instance for removal.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_CrystalShieldProjectile : ISpellInstance
    {
        public Vector2 v2Direction = Vector2.Zero;
        /// <summary>
        /// Client-side gap in UpdatePosition that divides stepping at normal speed from catching up
        /// at 1.25 times speed.
        /// </summary>
        private float fMaximumAllowedLocalDistance = 5f;
        public float fVelocity = 3f;
        public WorldActor xTargetActor;
        /// <summary>
        /// Frame count after which Update destroys the projectile wherever it is.
        /// </summary>
        public int iDestroyAt = 1000;
        public int iExistTimer = 0;
        public float fCurDir = 0;

        public override void Init(InMessage msg, params float[] p_afInitFloats) //Client and Server
        {
            // Only the starting speed comes from the init floats.
            this.fVelocity = p_afInitFloats[0];
        }

        public override void ClientUpdate()
        {
            base.ClientUpdate();

            iExistTimer++;

            // Timeline at difficulty 0: frames below 60 do nothing, frames 60 to 89 slow by 0.2
            // per frame while above 0.5, frame 90 plays the launch cue, and after 90 speed grows
            // by 0.75 per frame until it is at least 10, leaving ghost images. At difficulty 2 the
            // same steps start at 40 and 70.
            if (iExistTimer < 60 - GameSessionData.iBaseDifficulty * 10)
            {
                return;
            }
            else if (iExistTimer < 90 - GameSessionData.iBaseDifficulty * 10)
            {
                if (fVelocity > 0.5f)
                {
                    fVelocity -= 0.2f;
                }
            }
            else if (iExistTimer == 90 - GameSessionData.iBaseDifficulty * 10)
            {
                // On this side the cue plays on the projectile itself; Update plays it on the
                // owner.
                Program.game.xSoundSystem.PlayCue("Guardian_ShieldLaunchEnd", this, false, false);
            }


            if (iExistTimer > 90 - GameSessionData.iBaseDifficulty * 10)
            {
                if (fVelocity < 10.0f)
                {
                    fVelocity += 0.75f;
                }

                Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xTransform.v2Pos, this.xRenderComponent, 0.06f, 0.5f, 0));
            }
        }

        public override void Update()
        {
            // The projectile cancels itself and calls ShieldProjectileCanceled on the owner's
            // CrystalAI when the target has died, the owner is being destroyed or the owner's HP
            // is gone. The owner must be an Enemy with that behaviour.
            if ((xTargetActor != null && xTargetActor.xBaseStats.iHP <= 0) || xSpellOwner.bToBeDestroyed || (xSpellOwner as Enemy).xBaseStats.iHP <= 0)
            {
                ((xSpellOwner as Enemy).xBehaviour as Behaviours.CrystalAI).ShieldProjectileCanceled();
                this.bToBeDestroyed = true;
                return;
            }
            iExistTimer++;

            if (iExistTimer < 60 - GameSessionData.iBaseDifficulty * 10)
            {
                // Returning here keeps the projectile still and unsteered during the opening wait.
                return;
            }
            else if (iExistTimer < 90 - GameSessionData.iBaseDifficulty * 10)
            {
                if (fVelocity > 0.5f)
                {
                    fVelocity -= 0.2f;
                }
            }
            else if (iExistTimer == 90 - GameSessionData.iBaseDifficulty * 10)
            {
                Program.game.xSoundSystem.PlayCue("Guardian_ShieldLaunchEnd", this.xSpellOwner, false, false);
            }


            if (iExistTimer > 90 - GameSessionData.iBaseDifficulty * 10)
            {
                if (fVelocity < 10.0f)
                {
                    fVelocity += 0.75f;
                }

                Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xTransform.v2Pos, this.xRenderComponent, 0.06f, 0.5f, 0));
            }

            this.xTransform.v2Pos += this.v2Direction * this.fVelocity;
            // Copying to v2ServerPos keeps the server position in step with the local one.
            this.xTransform.v2ServerPos = this.xTransform.v2Pos;

            // Steering strength grows with age from a fixed frame 60: at frame 60 fRatio is 0.05
            // and the lerp weight is 0.025, and at frame 90 fRatio is 0.15 and the weight is
            // 0.075.
            float fRatio = 0.2f * ((iExistTimer - 60) / 60f) + 0.05f;

            Vector2 v2TargetDir = Vector2.Normalize(xTargetActor.xTransform.v2Pos - this.xTransform.v2Pos);
            v2Direction = Vector2.Lerp(v2Direction, v2TargetDir, 0.5f * fRatio);

            // After frame 90, which is not scaled by difficulty, the projectile aims straight at
            // the target every frame.
            if (iExistTimer > 90)
            {
                
                v2Direction = v2TargetDir;
            }

            // Coming within 7 units of the target counts as a hit: the projectile is flagged and
            // the owner's CrystalAI is told through ProjectileHit.
            if (Vector2.Distance(xTransform.v2Pos, xTargetActor.xTransform.v2Pos) < 7)
            {
                this.bToBeDestroyed = true;
                (((xSpellOwner as Enemy).xBehaviour) as Behaviours.CrystalAI).ProjectileHit();
            }

            if (iExistTimer >= iDestroyAt)
            {
                this.bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            // Only clients get here. The direction points at the server position. When the two
            // positions differ and no smooth push is active, the copy snaps if within 1.05 times
            // its speed, steps at its speed if under fMaximumAllowedLocalDistance, and otherwise
            // steps 1.25 times faster. At speed 4, a gap of 4.1 snaps and a gap of 6 moves 5.
            this.v2Direction = Vector2.Normalize(this.xTransform.v2ServerPos - this.xTransform.v2Pos);
            if (this.xTransform.v2ServerPos != this.xTransform.v2Pos && this.xTransform.v2SmoothPush == Vector2.Zero)
            {
                float fDistance = Vector2.Distance(this.xTransform.v2ServerPos, this.xTransform.v2Pos);
                if (fDistance <= this.fVelocity * 1.05f)
                {
                    this.xTransform.v2Pos = this.xTransform.v2ServerPos;
                }
                else if (fDistance < fMaximumAllowedLocalDistance)
                {
                    this.xTransform.v2Pos += this.v2Direction * this.fVelocity;
                }
                else
                {
                    this.xTransform.v2Pos += this.v2Direction * this.fVelocity * 1.25f; //in client just faster to save server update resources
                }
            }

            this.xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            this.bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            this.bToBeDestroyed = true;
            base.OnDestroy();
        }
    }
}
