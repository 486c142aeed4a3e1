/*
 * Drives a rock that a monkey throws in a straight line at a target while it visually drops to the
 * ground. It hurts players on the way and breaks when it lands, or when it hits something after
 * travelling far enough. Setup builds the attack and hitbox, Monkey_Throw arms them and sets
 * speed, height and distance, and Update moves the rock each frame until the height offset reaches
 * zero and OnLand breaks it. A perfect guard sends it back at enemies, faster and harder, and
 * network instructions keep peers in step.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class MonkeyThrowThing_Rock : MonkeyThrowThing
    {
        #region Refs
        public SortedAnimated.SortedAnimatedEffects enBreakEffect;
        public AttackPhase xAttackPhasePlayer;
        #endregion

        #region Stats
        public float fVelocity = 3;
        private bool bDeathThrow;
        #endregion

        #region Throncost~^^
        private bool bPassedTarget;
        private int iEstimatedTime;
        public float fMinimumTravelDistance;
        public float fDistanceTraveled;
        public bool bPerfectGuarded;
        #endregion

        #region Overrides
        /// <summary>
        /// On a perfect guard the rock reverses and goes 1.5 times faster, so 10 becomes 15. It now
        /// hits enemies instead of players and neutrals. Damage is multiplied by five, so 100
        /// becomes 500, and is then replaced by the challenge room value or scaled by the wisp
        /// shield modifier. Instruction 2 sends the full state so peers match the deflected flight.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats.PerfectGuardDeflectionActive)
            {
                bPerfectGuarded = true;
                v2FlyDir *= -1;
                fVelocity *= 1.5f;
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xAttackPhasePlayer.xStats.iBaseDamage *= 5;
                if (CAS.GameMode == StateMaster.GameModes.RogueLike
                    && Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter
                    == RogueLikeMode.Room.ChallengeRooms.TaiMingPerfectGuard01_MonkeyThrows)
                {
                    xAttackPhasePlayer.xStats.iBaseDamage = 5000 * 5;
                }
                if (xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player 
                    && (xBaseStats.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.WispShield))
                {
                    xAttackPhasePlayer.xStats.iBaseDamage = (int)(xAttackPhasePlayer.xStats.iBaseDamage * SpellVariable.Get(SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier));
                }
                SendNetworkInstruction(2, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2FlyDir.X, v2FlyDir.Y,fVelocity, xRenderComponent.v2OffsetRenderPos.Y, iCounter);
            }
        }

        /// <summary>
        /// The hitbox is a sphere collider of size 12 that follows the rock's transform. Base
        /// damage grows by 25 per difficulty step, so 50 + 2 * 25 = 100. In the monkey-throw
        /// perfect guard challenge room it is fixed at 25.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            xAttackPhasePlayer = new AttackPhase(this);
            SphereCollider xPS = new SphereCollider(12, new Vector2(0), xTransform, 0, this);
            xPS.xAttackPhase = xAttackPhasePlayer;
            xPS.bIsLarge = false;
            xAttackPhasePlayer.lxCurrentColliders.Add(xPS);
            xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            xAttackPhasePlayer.xStats.sAttackHandle = "MonkeyRock";
            xAttackPhasePlayer.xStats.bIsProjectile = true;
            xAttackPhasePlayer.xStats.fKnockBack = 30f;
            xAttackPhasePlayer.xStats.iBaseDamage = 50 + CAS.DifficultySetting * 25;
            xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.OnlyOnPerfectGuard;

            if (CAS.GameMode == StateMaster.GameModes.RogueLike
                && Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter
                == RogueLikeMode.Room.ChallengeRooms.TaiMingPerfectGuard01_MonkeyThrows)
            {
                xAttackPhasePlayer.xStats.iBaseDamage = 25;
            }
        }

        /// <summary>
        /// Marks the rock for destruction and copies its height offset to the break effect, so the
        /// effect appears where the rock was drawn. The shadow and the attack are unregistered so
        /// neither outlives the rock.
        /// </summary>
        public void Break()
        {
            bToBeDestroyed = true;
            SortedAnimated xSr = Program.game._EffectMaster_AddEffect(
                                new SortedAnimated(xTransform.v2Pos, enBreakEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xSr.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;
            if (xThrowShadowRC != null) xThrowShadowRC.Unregister();
            if (xAttackPhasePlayer != null) xAttackPhasePlayer.UnregisterCurrent();
        }

        /// <summary>
        /// Only the server reports the landing spot, as instruction 1, and peers use it to place
        /// the rock.
        /// </summary>
        public override void OnLand()
        {
            Break();
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(1, xTransform.v2Pos.X, xTransform.v2Pos.Y);
            }
        }

        /// <summary>
        /// A throw aimed at the monkey's own position is handed to the base class and flagged as a
        /// death throw. From then on, Update only runs the base logic.
        /// </summary>
        public override void Monkey_Throw(Vector2 v2TargetPos)
        {
            if (v2TargetPos == xMonkeyForThrow.xOwner.xTransform.v2Pos)
            {
                base.Monkey_Throw(v2TargetPos);
                bDeathThrow = true;
                return;
            }
            xAttackPhasePlayer.RegisterCurrent();
            xAttackPhasePlayer.lxHitEntities.Clear();

            fVelocity = 10f;
            fDistanceTraveled = 0;
            xRenderComponent.v2OffsetRenderPos = new Vector2(0, 0f - 15);
            // Frames to reach the target plus two. For example, 95 units at 10 per frame gives 9 +
            // 2 = 11. This count limits the ghost trail in Update.
            iEstimatedTime = (int)(Vector2.Distance(v2TargetPos, xTransform.v2Pos) / fVelocity) + 2;
            // Movement collision stays ghosted until the rock has covered fMinimumTravelDistance,
            // which keeps it from breaking on obstacles beside the thrower.
            xCollisionComponent.SetPropertyInGroup(
                     CollisionComponent.ColliderGroup.Movement,
                     CollisionComponent.ColliderProperty.Ghost);
            enCurrentAction = Action.MonkeyPickup_Thrown;
            v2ThrowTarget = v2TargetPos;
            v2FlyDir = Utility.Normalize(v2ThrowTarget - xTransform.v2Pos);
            fMinimumTravelDistance = Vector2.Distance(v2ThrowTarget, xTransform.v2Pos);
            xAttackPhasePlayer.xStats.v2SideKnockbackOverride = v2FlyDir;
            iCounter = 0;
            xThrowShadowRC.fAlpha = 1f;
        }

        /// <summary>
        /// Breaks on a movement collision only after the minimum distance, the same point at which
        /// Update reactivates the movement group.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            if (enCurrentAction == Action.MonkeyPickup_Thrown
                && fDistanceTraveled >= fMinimumTravelDistance)
            {
                Break();
            }
        }
        #endregion

        #region Network
        /// <summary>
        /// Instruction 0 destroys the rock and instruction 1 places it at the landing spot.
        /// Instruction 2 applies the deflection state in the order OnAttackHit sends it: position,
        /// direction, speed, height offset, counter.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                bToBeDestroyed = true;
            }
            else if (p_af[0] == 1)
            {
                Vector2 v2Pos = new Vector2(p_af[1], p_af[2]);
                xTransform.SetBoth(v2Pos);
            }
            else if (p_af[0] == 2)
            {
                xTransform.SetBoth(new Vector2(p_af[1], p_af[2]));
                v2FlyDir = new Vector2(p_af[3], p_af[4]);
                fVelocity = p_af[5];
                xRenderComponent.v2OffsetRenderPos.Y = p_af[6];
                iCounter = (int)p_af[7];
            }
        }
        #endregion

        public override void Update()
        {
            if (bDeathThrow)
            {
                base.Update();
            }
            else
            {
                iCounter++;
                if (enCurrentAction == Action.MonkeyPickup_Thrown)
                {
                    // fDistanceTraveled grows by the same fVelocity step, so it measures the real
                    // path length against fMinimumTravelDistance.
                    xTransform.v2Pos += v2FlyDir * fVelocity;
                    fDistanceTraveled += this.fVelocity;
                    if (fDistanceTraveled >= fMinimumTravelDistance)
                    {
                        xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                    }
                    // The height offset starts at -15 and rises 0.2 per frame, so an undeflected
                    // throw lands after 75 frames whatever the target distance. The rock keeps
                    // flying past its target until then.
                    xRenderComponent.v2OffsetRenderPos.Y += 0.2f;
                    if (xRenderComponent.v2OffsetRenderPos.Y >= 0)
                    {
                        xRenderComponent.v2OffsetRenderPos.Y = 0;
                        xThrowShadowRC.fAlpha = 0;
                        xAttackPhasePlayer.UnregisterCurrent();
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4 * (float)CAS.RandomInVisual.NextDouble(),
                            SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        // Lands as soon as it touches the ground, with its hitbox already off.
                        OnLand();
                    }

                    // A ghost-image trail is added each frame while the counter is below the
                    // estimated arrival time, and for the rest of the flight once the rock has
                    // been perfect guarded.
                    if (iCounter < iEstimatedTime
                        || bPerfectGuarded)
                    {
                        if (iCounter % 1 == 0)
                        {
                            Program.game._EffectMaster_AddEffect(
                                new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, Color.White * 0.5f, 0.03f, 0.7f, 0));
                        }
                    }
                }
            }
            // Landed returns to Chillin once the counter has reached at least one.
            if (enCurrentAction == Action.MonkeyPickup_Landed)
            {
                if (iCounter >= 1) enCurrentAction = Action.Chillin;
            }
        }
    }
}
