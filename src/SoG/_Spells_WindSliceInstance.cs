/*
 * Drives a wind slice projectile that slows each tick and vanishes after a short, fixed active
 * window. Init unpacks speed, height, heading, power level and rotation from the float array;
 * Update moves the slice, mirrors its position into v2ServerPos, registers both attack phases on
 * tick 2 and removes them on tick 21 while telling clients to play the vanish animation. Clients
 * advance through UpdatePosition and react to server instructions 0 to 2. A perfect-guard hit
 * reflects it toward enemies with higher damage and a new owner.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_WindSliceInstance : ISpellInstance
    {
        public AttackPhase xAttackPhaseEnemy;
        public AttackPhase xAttackPhaseEnvironment;
        public int iExistTimer;

        /// <summary>
        /// Float order is fixed: speed, height bonus, heading X and Y, power level, rotation; the
        /// sprite is turned half a circle from the sent angle, and the slice starts two ticks of
        /// travel ahead of its spawn point.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            fVelocity = p_afInitFloats[0];
            xRenderComponent.fVirtualHeight += p_afInitFloats[1];
            v2Direction = new Vector2(p_afInitFloats[2], p_afInitFloats[3]);
            iPowerLevel = (int)p_afInitFloats[4];
            xRenderComponent.fRotation = p_afInitFloats[5] + MathHelper.Pi;
            xTransform.v2Pos += v2Direction * fVelocity * 2f;
        }

        /// <summary>
        /// Clients only age the timer here; movement comes from UpdatePosition and timed events
        /// from server instructions.
        /// </summary>
        public override void ClientUpdate()
        {
            iExistTimer++;
        }

        public Vector2 v2Direction = Vector2.Zero;

        private float fMaximumAllowedLocalDistance = 5.0f;

        public override void Update()
        {
            // Tick 21 (iVanishTiming - 4) ends the hit window and starts the vanish.
            int iVanishTiming = 25;
            fVelocity *= fAcceleration;

            // Speed below 0.2 snaps to 0 so decay ends in a full stop.
            if (fVelocity < 0.2f)
            {
                fVelocity = 0;
            }

            xTransform.v2Pos += v2Direction * fVelocity;
            // Refreshed every tick so clients can correct toward it.
            xTransform.v2ServerPos = xTransform.v2Pos;
            iExistTimer++;

            if (iExistTimer == 2)
            {
                // Attack phases are live from tick 2 until tick 21, or until OnDestroy unregisters
                // them.
                xAttackPhaseEnvironment.RegisterCurrent();
                xAttackPhaseEnemy.RegisterCurrent();
            }

            // From tick 16 the environment phase also collides with static environment.
            if (iExistTimer > 15)
            {
                xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            }
            if (iExistTimer == iVanishTiming - 4)
            {
                // Decay switches from 2% to 15% per tick; destruction itself waits for the
                // animation callback.
                fAcceleration = 0.85f;
                xRenderComponent.SwitchAnimation(1);
                SendClientInstruction(1);
                xAttackPhaseEnemy.UnregisterCurrent();
                xAttackPhaseEnvironment.UnregisterCurrent();
            }
        }

        public override void UpdatePosition()
        {
            // Only clients predict motion here; other roles move in Update.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            xTransform.v2Pos += v2Direction * fVelocity;

            // If prediction drifts further than one tick of travel, a quarter of the gap is
            // closed; e.g. speed 3 and a 6-unit gap leaves 4.5 units.
            if (Vector2.Distance(xTransform.v2Pos, xTransform.v2ServerPos) > fVelocity)
            {
                xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, 0.25f);
            }
        }

        private void Reflect(Vector2 v2NewDir)
        {
            v2Direction = v2NewDir;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Destruction is triggered by an animation instruction whose first alterable value is
            // 0.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                bToBeDestroyed = true;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 carries the reflected heading, 1 starts the vanish animation, 2 stops
            // and removes the slice.
            if (byInstructionID == 0)
            {
                Reflect(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 1)
            {
                xRenderComponent.SwitchAnimation(1);
            }
            else if (byInstructionID == 2)
            {
                bToBeDestroyed = true;
                v2Direction = Vector2.Zero;
            }
        }

        public bool bReflectableOnPerfectGuard = true;

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Any hit on something with stats marks the spell as having hit a monster.
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
            // Reflection needs a shielded hit with a positive perfect-guard bonus; the new heading
            // goes to clients before the local change.
            if (bReflectableOnPerfectGuard && xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                Vector2 v2NewDir = v2Direction * -1;
                v2NewDir.Normalize();
                SendClientInstruction(0, v2NewDir.X, v2NewDir.Y);
                // The enemy phase now hits enemies and dynamic environment instead of players and
                // neutrals, with base damage times 5, e.g. 10 becomes 50 before any ReflectBoost
                // modifier.
                xAttackPhaseEnemy.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhaseEnemy.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                xAttackPhaseEnemy.xStats.iBaseDamage *= 5;
                if (xBaseStats.xOwner.enEntityType == SoG.IEntity.EntityType.Player)
                {
                    if ((xBaseStats.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.ReflectBoost))
                    {
                        xAttackPhaseEnemy.xStats.iBaseDamage = (int)(xAttackPhaseEnemy.xStats.iBaseDamage * SpellVariable.Get(SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier));
                    }
                }
                v2Direction = v2NewDir;
                xSpellOwner = xBaseStats.xOwner;
            }
        }

        public override void OnDestroy()
        {
            // Unregistering here covers slices destroyed before tick 21.
            xAttackPhaseEnemy.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();
            base.OnDestroy();
        }

        public float fVelocity = 3f;

        public float fAcceleration = 0.98f;
    }
}
