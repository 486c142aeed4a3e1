/*
 * Runs an enemy projectile that flies in a straight line, turns its sprite to the nearest of four
 * directions and expires after 100 frames, fading over the last 20. Clients run the same Update
 * and, in their first frames, take extra steps to make up part of the network delay. The server
 * drives changes through numbered instructions. A perfect shield guard reflects it: it reverses,
 * hits enemies, gains damage and passes to the guarding entity, while other hits destroy it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;


namespace SoG
{
    public class _EnemySpells_JackLanternProjectile : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;
        public int iExistTimer = 0;
        public int iDelayToCover = 0;
        bool bInDelayUpdate = false;
        public Vector2 v2Direction = Vector2.Zero;
        float fMaximumAllowedLocalDistance = 5f;
        public float fVelocity = 3;
        bool bReflected = false;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Three quarters of the client delay: e.g. 8 frames gives 6 catch-up steps.
            iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.75f);
            fVelocity = p_afInitFloats[0];
            v2Direction = Utility.RadiansToVector2(p_afInitFloats[1]);
            bSendNetworkUpdates = false;
        }
        public override void ClientUpdate()
        {
            Update();
        }
        public override void Update()
        {
            float fRot = 0;
            // Any direction other than 3, 0 or 1 keeps rotation 0.
            byte byRoughDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction);
            if (byRoughDir == 3)
            {
                fRot = MathHelper.PiOver2;
            }
            else if (byRoughDir == 0)
            {
                fRot = (float)Math.PI;
            }
            else if (byRoughDir == 1)
            {
                fRot = (float)(Math.PI + (Math.PI / 2));
            }

            xRenderComponent.fRotation = fRot;

            xTransform.v2Pos += v2Direction * fVelocity;

            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;
            // Only a non-client registers the environment attack phase, 40 frames in.
            if (iExistTimer == 40 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xAttackPhaseEnvironment.RegisterCurrent();
            }
            if (iExistTimer >= 80)
            {
                // Alpha falls 0.05 per frame: 1 at frame 80, 0.5 at 90 and 0 at 100, when the
                // projectile is destroyed.
                float fAlpha = (1f - (iExistTimer - 80) / 20f);
                xRenderComponent.fAlpha = fAlpha;

            }
            if (iExistTimer >= 100)
            {
                bToBeDestroyed = true;
            }

            // Runs one extra nested step per frame while catch-up steps remain; the flag stops the
            // nested call from recursing again.
            if (iDelayToCover > 0 && !bInDelayUpdate)
            {
                bInDelayUpdate = true;
                iDelayToCover--;
                Update();
                bInDelayUpdate = false;
            }
        }

        public override void UpdatePosition()
        {
            NetworkHelperInterface.NetworkRole enNetworkRole = Program.GetTheGame().xNetworkInfo.enCurrentRole;
        }

        private void Reflect(Vector2 v2NewDir)
        {
            v2Direction = v2NewDir;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                if (afParams.Length >= 4)
                {
                    xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                    Reflect(new Vector2(afParams[2], afParams[3]));
                }
            }
            else if (byInstructionID == 1)
            {
                // Restarts the lifetime: the next Update raises the timer to 0, so the fade and
                // destruction timing begin again.
                iExistTimer = -1;
            }
            else if (byInstructionID == 2)
            {
                bToBeDestroyed = true;
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {

                bDidHitMonster = true;

                // After a reflection, hits on environment objects and hits without stats are
                // ignored.
                if (bReflected)
                {
                    if (xBaseStats.xOwner is DynamicEnvironment)
                    {
                        return;
                    }
                }
            }
            else
            {
                if (bReflected)
                {
                    return;
                }
            }

            if (xAtColData.bShielded && xBaseStats.bPerfectGuardedThisFrame)
            {
                // Read before xSpellOwner is reassigned below, so the original owner's stats are
                // the ones changed.
                if ((xSpellOwner as WorldActor).xBaseStats.bDisableUltimateGuardOnPerfectGuard)
                {
                    (xSpellOwner as WorldActor).xBaseStats.bUltimateGuard = false;
                }
                // Moving from the player and neutral layers to the enemy layer lets the reflected
                // shot hit enemies.
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);

                v2Direction *= -1;
                xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Direction;
                xAttackPhasePlayer.xStats.iBaseDamage *= 5;
                xSpellOwner = xBaseStats.xOwner;
                xAttackPhasePlayer.xStats.iBreakingPower = 5;
                bReflected = true;

                // Instruction 0 carries position and new direction, so clients match the
                // reflection.
                SendClientInstruction(0, new float[] { xTransform.v2Pos.X, xTransform.v2Pos.Y, v2Direction.X, v2Direction.Y });

                if (xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player && (xBaseStats.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.B_WispShield))
                {
                    // Applied after the times-5 boost: base 4 becomes 20, then is scaled by the
                    // Wisp Shield modifier.
                    xAttackPhasePlayer.xStats.iBaseDamage = (int)(xAttackPhasePlayer.xStats.iBaseDamage * SpellVariable.Get(SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier));
                }
            }
            else
            {
                bToBeDestroyed = true;
            }
        }

        public override void OnDestroy()
        {
            // Tells clients with instruction 2 to destroy their copies before both attack phases
            // are unregistered.
            SendClientInstruction(2);

            xAttackPhasePlayer.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}
