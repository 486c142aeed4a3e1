/*
 * A projectile spell that flies along v2Direction, leaves a trail of big and small particle
 * effects, scales or fades in at the start and scales out over its last 30 frames before being
 * destroyed at iDestroyAt. The server runs Update and tells clients when to start the ending
 * (instruction 1), when it is gone (2) and when it was reflected (0). Clients keep their own timer
 * in ClientUpdate for the visuals and extrapolate movement in UpdatePosition, pulled toward the
 * server position. A perfect guard reflects it with much higher damage and speed instead of
 * destroying it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization.Formatters.Binary;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _EnemySpells_SeasonMageProjectile : ISpellInstance
    {
        /// <summary>
        /// Attack phase for hitting players; a reflect retargets it at enemies and dynamic
        /// environment.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;
        /// <summary>
        /// Attack phase for the environment; Update adds the StaticEnvironment layer to it from
        /// frame 16 on.
        /// </summary>
        public AttackPhase xAttackPhaseEnvironment;

        /// <summary>
        /// In this class only OnDestroy checks it, skipping the destroy instruction to clients.
        /// </summary>
        public bool bDisableAllNetworking = false;

        public Vector2 v2Direction = Vector2.Zero;

        public float fVelocity = 3f;
        public int iDestroyAt = 100;
        public bool bScaleOut = true;
        public bool bScaleIn = true;
        public bool bFadeIn = false;
        public float fAcceleration = 1f;
        /// <summary>
        /// On by default: a perfect guard reflects the projectile instead of destroying it.
        /// </summary>
        public bool bReflectableOnPerfectGuard = true;
        private float fMaximumAllowedLocalDistance = 5f;
        public int iExistTimer;
        public float fCurDir;

        /// <summary>
        /// When set, a reflect aims at the spell's true owner if that is an enemy, instead of
        /// straight back.
        /// </summary>
        public bool bHomeInOnReflect = false;

        /// <summary>
        /// Set once reflected; afterwards hits without stats or on dynamic environment owners are
        /// ignored.
        /// </summary>
        private bool bReflected = false;

        /// <summary>
        /// Frame counter for trail spawning, advanced by both ClientUpdate and Update.
        /// </summary>
        private int iEffectCounter = 0;

        /// <summary>
        /// Trail and destroy effect types default to blue fire and can be replaced per instance.
        /// </summary>
        public SortedAnimated.SortedAnimatedEffects enBigParticleTail =
            SortedAnimated.SortedAnimatedEffects._EnemyEffects_FinalBoss_BlueFire_Big;

        public SortedAnimated.SortedAnimatedEffects enSmallParticleTrail =
            SortedAnimated.SortedAnimatedEffects._EnemyEffects_FinalBoss_BlueFire_Small;

        public SortedAnimated.SortedAnimatedEffects enDestroyEffect =
            SortedAnimated.SortedAnimatedEffects._EnemyEffects_FinalBoss_BlueFireExplode;

        /// <summary>
        /// Floats: 0 velocity, 1 acceleration, 2 and 3 direction; indices 2 and 3 are read
        /// unconditionally, so four floats are needed. The start is pushed two steps along the
        /// path: velocity 3 toward (1, 0) moves it 6 units right.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            fVelocity = p_afInitFloats[0];
            if (p_afInitFloats.Length > 1)
                fAcceleration = p_afInitFloats[1];

            v2Direction = new Vector2(p_afInitFloats[2], p_afInitFloats[3]);
            xTransform.v2Pos += v2Direction * fVelocity * 2;
        }

        /// <summary>
        /// Both trail helpers spawn a moving effect at the drawn position plus a random jitter,
        /// drifting at 0.2 (small) or 0.3 (big) times the direction vector regardless of speed.
        /// </summary>
        private void CreateSmallEffect()
        {
            Program.game._EffectMaster_AddEffect(
                new _Effect_MovingAnimated(
                    xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos + Utility.RandomizeVector2Direction(CAS.RandomInVisual), enSmallParticleTrail, v2Direction * 0.2f, 100));
        }

        private void CreateBigEffect()
        {
            Program.game._EffectMaster_AddEffect(
                new _Effect_MovingAnimated(
                    xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos + Utility.RandomizeVector2Direction(CAS.RandomInVisual), enBigParticleTail, v2Direction * 0.3f, 100));
        }

        public override void ClientUpdate()
        {
            iEffectCounter++;
            // Clients spawn a big puff every 10 frames and a small one every 4; the server's
            // Update uses 12 and 4.
            if (iEffectCounter % 10 == 0)
            {
                CreateBigEffect();
            }
            if (iEffectCounter % 4 == 0)
            {
                CreateSmallEffect();
            }

            // A non-negative timer means the normal phase; instruction 1 sets it to -1 and from
            // there it counts down as the ending phase.
            if (iExistTimer >= 0)
            {
                iExistTimer++;

                if (iExistTimer <= 14)
                {
                    if (bScaleIn)
                    {
                        // Scale goes from about 0.54 to 1.0 over frames 1 to 14; frame 7 gives
                        // 0.75.
                        xRenderComponent.fScale = iExistTimer / 14f * 0.5f + 0.5f;
                    }
                    if (bFadeIn)
                    {
                        xRenderComponent.fAlpha = (iExistTimer / 14f * 1.0f) + 0f;
                    }
                }
            }
            else
            {
                iExistTimer--;
                // iTemp counts ending frames and is 2 on the first call after instruction 1, since
                // -1 is decremented first.
                int iTemp = iExistTimer * -1;

                // The ending mirrors the server's last 30 frames: a swell to 1.19 while iTemp is
                // under 20, then 1.2 * (1 - (iTemp - 20) / 10), giving 0.6 at 25 and 0 at 30, when
                // the projectile is destroyed.
                if (iTemp < 20)
                {
                    float fInter = iTemp / 20f;

                    if (bScaleOut)
                    {
                        xRenderComponent.fScale = 1f + (fInter * 0.2f);
                    }
                }
                else
                {
                    float fInter = 1 - ((iTemp - 20) / 10f);

                    if (bScaleOut)
                    {
                        xRenderComponent.fScale = 1.2f * fInter;
                    }

                    if (iTemp == 30)
                    {
                        bToBeDestroyed = true;
                    }
                }
            }
        }

        public override void Update()
        {
            iEffectCounter++;
            if (iEffectCounter % 12 == 0)
            {
                CreateBigEffect();
            }
            if (iEffectCounter % 4 == 0)
            {
                CreateSmallEffect();
            }
            // Friction Lol
            fVelocity *= fAcceleration;
            // Speeds under 0.2 snap to 0; at acceleration 1 the speed never changes.
            if (fVelocity < 0.2f)
                fVelocity = 0f;

            // Local
            xTransform.v2Pos += v2Direction * fVelocity;
            // Server position follows the simulated one.
            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;

            if (iExistTimer > 15)
            { // Once it has a fair chance at being spawned inside of player at least
                // Added on every Update call from frame 16 on.
                xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            }

            // Thirty frames before the end, clients are told to start their own ending countdown,
            // lining their scale animation up with the server's.
            if (iExistTimer == iDestroyAt - 30)
                SendClientInstruction(1);

            if (iExistTimer == iDestroyAt - 10)
            { // Unregister the attack at last 10 frames
                xAttackPhasePlayer.UnregisterCurrent();
            }

            // Server scale timeline for iDestroyAt 100: frames 70-89 swell from 1.0 to 1.19,
            // frames 90-100 shrink from 1.2 to 0; each step applies only when bScaleOut is set.
            if (iExistTimer >= iDestroyAt - 10)
            {
                float p = 1f - (iExistTimer - (iDestroyAt - 10)) / 10f;
                if (bScaleOut)
                {
                    xRenderComponent.fScale = 1.2f * p;
                }
            }
            else if (iExistTimer >= iDestroyAt - 30)
            {
                float p = (iExistTimer - (iDestroyAt - 30)) / 20f;
                if (bScaleOut)
                {
                    xRenderComponent.fScale = 1f + p * 0.2f;
                }
            }
            else
            {
                // Scale-in here runs for frames 1-13, one frame shorter than the client's 14.
                if (iExistTimer < 14)
                {
                    if (bScaleIn) xRenderComponent.fScale = (iExistTimer / 14f) * 0.5f + 0.5f;
                    if (bFadeIn) xRenderComponent.fAlpha = ((iExistTimer / 14f) * 1.0f) + 0f;
                }
            }

            if (iExistTimer >= iDestroyAt)
            { // Destroy
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            // Clients only: extrapolate one step, then, if still more than one step from the
            // server position, move a quarter of the gap toward it. Local (0, 0), server (10, 0),
            // velocity 3: extrapolates to (3, 0), gap 7 exceeds 3, lerps to (4.75, 0).
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.v2Pos += v2Direction * fVelocity;

            if (Vector2.Distance(xTransform.v2Pos, xTransform.v2ServerPos) > fVelocity)
            { // Not exactly the best implementation of this but lets nudge our local towards that point somewhat
                xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, 0.25f);
            }
        }

        /// <summary>
        /// Client mirror of the server's reflect: the same 1.5 speed boost and the normalized
        /// direction sent in instruction 0.
        /// </summary>
        private void Reflect(Vector2 v2NewDir)
        {
            fVelocity *= 1.5f;
            v2Direction = v2NewDir;
        }

        /// <summary>
        /// Instruction IDs: 0 reflects with direction X and Y, 1 starts the client ending
        /// countdown, 2 destroys.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Reflect(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 1)
            {
                iExistTimer = -1;
            }
            else if (byInstructionID == 2)
            {
                bToBeDestroyed = true;
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Once reflected, hits on dynamic environment owners and hits with no stats return
            // here, before any reflect or destroy logic runs.
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
                if (bReflected)
                {
                    // Dont allow magic to bounce back at itself and do weird stuff
                    if (xBaseStats.xOwner is DynamicEnvironment)
                        return;
                }
            }
            else
            {
                // Weird, bounced off a map mark, lets ignore it
                if (bReflected)
                    return;
            }

            if (bReflectableOnPerfectGuard && xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                // A perfect guard strips the caster's ultimate guard when the caster's stats ask
                // for that.
                if (xSpellOwner != null && ((WorldActor)xSpellOwner).xBaseStats.bDisableUltimateGuardOnPerfectGuard)
                    ((WorldActor)xSpellOwner).xBaseStats.bUltimateGuard = false;

                Vector2 v2NewDir = Vector2.Zero;
                // Re-Aim towards enemy automatically
                if (bHomeInOnReflect && (xSpellOwner.GetTrueOwner().enEntityType == IEntity.EntityType.Enemy))
                {
                    v2NewDir = (xSpellOwner.GetTrueOwner().xTransform.v2Pos - xTransform.v2Pos);
                }
                else
                {
                    v2NewDir = v2Direction * -1f;
                }

                // Normalizing gives homing and reversal the same unit length before speed applies.
                v2NewDir.Normalize();

                // Clients get only the direction; they apply the speed boost themselves in
                // Reflect.
                SendClientInstruction(0, new float[] { v2NewDir.X, v2NewDir.Y });

                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                // Reflected damage is 18 times base, so 10 becomes 180, and breaking power is set
                // to 5.
                xAttackPhasePlayer.xStats.iBaseDamage *= 18;
                xAttackPhasePlayer.xStats.iBreakingPower = 5;

                // Buff up if equipment
                if( xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player )
                {
                    // A guarding player with the WispShield effect scales that damage again by a
                    // spell variable, truncated to int.
                    if ( ((PlayerEntity)xBaseStats.xOwner).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.WispShield) )
                        xAttackPhasePlayer.xStats.iBaseDamage = (int)( xAttackPhasePlayer.xStats.iBaseDamage * SpellVariable.Get(SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier) );
                }

                bReflected = true;
                fVelocity *= 1.5f;
                v2Direction = v2NewDir;

                // Ownership moves to the guarding entity.
                xSpellOwner = xBaseStats.xOwner;

                // Only the winter mage variant relabels its attack handle as Reflected.
                if (enType == SpellCodex.SpellTypes._EnemySkill_WinterMageProjectile)
                {
                    xAttackPhasePlayer.xStats.sAttackHandle = "Reflected";
                }
            }
            else // Gets destroyed
            {
                // Any other hit destroys it and plays enDestroyEffect at its drawn position.
                bToBeDestroyed = true;
                Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos, enDestroyEffect,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
        }

        public override void OnDestroy()
        {
            // Clients learn of the destroy unless networking is disabled; both attack phases are
            // then unregistered before the base teardown.
            if (!bDisableAllNetworking)
                SendClientInstruction(2);

            xAttackPhasePlayer.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}
