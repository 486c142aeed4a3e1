/*
 * Flies a projectile in a straight line that a perfect guard can send back. Init splits a velocity
 * vector into a speed and a unit direction. Update moves the projectile, animates its scale,
 * leaves afterimages when it is fast and expires it at iDestroyAt. A shielded hit from an entity
 * with a perfect guard bonus reverses the shot, doubles its speed, triples its damage, retargets
 * it from players to dynamic environment and gives it a new owner. Instruction 0 tells clients to
 * mirror this reversal. Any other hit destroys the shot, and OnDestroy sends instruction 1 so
 * clients remove their copy too.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_PGTestGuardableProjectile : ISpellInstance
    {
        public Vector2 v2Direction = Vector2.Zero;
        private float fMaximumAllowedLocalDistance = 5f;
        public float fVelocity = 3f;
        public int iDestroyAt = 100;

        public AttackPhase xAttackPhasePlayer;
        public int iExistTimer;
        public float fCurDir;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // A velocity of (3, 4) gives speed 5 and direction (0.6, 0.8).
            Vector2 v2 = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
            this.fVelocity = v2.Length();
            this.v2Direction = Utility.Normalize(v2);
            this.iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.85f);
        }

        public int iDelayToCover;
        private bool bInDelayUpdate;
        /// <summary>
        /// Uses the same catch-up scheme as other spells: two updates per client tick while delay
        /// frames remain.
        /// </summary>
        public override void ClientUpdate()
        {
            if (this.iDelayToCover > 0 && !this.bInDelayUpdate)
            {
                this.bInDelayUpdate = true;
                this.iDelayToCover--;
                this.ClientUpdate();
                this.bInDelayUpdate = false;
            }

            Update();
        }

        public override void Update()
        {
            xTransform.v2Pos += v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;

            int iDifficulty = GameSessionData.iBaseDifficulty;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // From tick 16 onward, the shot also collides with static environment.
                if (iExistTimer > 15)
                    xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

                if (iExistTimer == iDestroyAt - 10)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                }
            }

            // With iDestroyAt 100, ticks 1–19 grow the scale as t / 20, ticks 70–89 take it from
            // 1.0 to 1.19, and ticks 90–99 take it from 1.2 to 0.12.
            if (iExistTimer >= (iDestroyAt - 10))
                xRenderComponent.fScale = 1.2f * (1f - ((iExistTimer - (float)(iDestroyAt - 10)) / 10f));
            else if (iExistTimer >= (iDestroyAt - 30))
                xRenderComponent.fScale = 1f + (((iExistTimer - (float)(iDestroyAt - 30)) / 20f) * 0.2f);
            else if (iExistTimer < 20)
                xRenderComponent.fScale = iExistTimer / 20f;

            // The default speed of 3 stays under this threshold. A reflected shot at 6 passes it
            // and leaves a ghost image every other tick.
            if (fVelocity >= 4.5f && (iExistTimer % 2) == 0)
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, this.xRenderComponent));

            if (iExistTimer >= iDestroyAt)
                bToBeDestroyed = true;
        }

        public override void UpdatePosition()
        {
            NetworkHelperInterface.NetworkRole enRole = Program.GetTheGame().xNetworkInfo.enCurrentRole;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Snaps to the host's position and direction at the moment of reflection, and
                // doubles speed just as the host did.
                xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                this.v2Direction = new Vector2(afParams[2], afParams[3]);
                this.fVelocity *= 2f;
                return;
            }

            if (byInstructionID == 1)
            {
                bToBeDestroyed = true;
                return;
            }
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

                // The shot goes straight back along its incoming path at double speed, now hitting
                // dynamic environment instead of players and neutrals.
                fVelocity *= 2f;
                xAttackPhasePlayer.xStats.sAttackHandle = "PGTest";
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                xAttackPhasePlayer.xStats.iBaseDamage *= 3;
                v2Direction *= -1f;

                // The guarding entity becomes the owner, so later hits are credited to it.
                xSpellOwner = xBaseStats.xOwner;
                SendClientInstruction(0, new float[] { xTransform.v2Pos.X, xTransform.v2Pos.Y, v2Direction.X, v2Direction.Y });
            }
            else
                bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            // Tells clients to destroy their copy, then spawns the impact effect at the rendered
            // position.
            SendClientInstruction(1);
            xAttackPhasePlayer.UnregisterCurrent();

            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanGreenShotImpact, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            base.OnDestroy();
        }
    }
}
