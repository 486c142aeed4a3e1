/*
 * Drives one enemy caster. OnUpdate runs each frame: it finds the nearest target in range, circles
 * it at a fixed radius, backs straight away when the target is too close, and on a cooldown starts
 * a directional attack animation. With no target it wanders or walks back into the level bounds.
 * Animation events reaching OnAnimationCallback do the actual casting: one event fires a
 * projectile through FireProjectile, another shields a random nearby enemy through
 * CheckForUnshieldedAllies and CastShield. The counters iCounter, iNextHardUpdate and
 * iHoldYourHorses gate every decision. On the host, death calls Kill and sends instruction 2 so
 * that clients run Kill as well.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;
using System.Collections.Generic;
using Bagmen;

namespace Behaviours
{
    public class WinterMageAI : EnemyBehaviour
    {
        /// <summary>
        /// Frame counter, incremented once per OnUpdate. iLastOffensiveAction and
        /// iLastSpecialAttackAt store values of it, and cooldowns compare against it;
        /// SetHardUpdateDelay can make it negative.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Countdown in frames until the next decision, decremented every update; a decision runs
        /// once it is zero or below.
        /// </summary>
        private int iNextHardUpdate;
        /// <summary>
        /// Angle in radians around the locked target that sets the orbit point; each circling
        /// decision moves it by 0.15 in the direction fRotDir.
        /// </summary>
        public float fCurrentRotation;
        /// <summary>
        /// An attack may only start when the target is at most this far away; MakeAgressive and
        /// RogueLike mode raise it to 1000.
        /// </summary>
        public float fFurthestAllowedDistance = 200f;
        /// <summary>
        /// Targets farther than this are ignored when choosing whom to lock onto.
        /// </summary>
        public float fAggroDistance = 250f;
        private float fMinAttackDistance = 20f;
        private bool bInited;
        private float fTargetDistance;
        private float fFleeDistance;
        /// <summary>
        /// Orbit direction, +1 or -1, picked at random each time a new target is locked.
        /// </summary>
        private int fRotDir = 1;
        /// <summary>
        /// The negative start lets the first attack happen without a cooldown: with difficulty 0
        /// the delay is 225, and -300 + 225 = -75 is below any counter value that reaches the
        /// decision code.
        /// </summary>
        public int iLastOffensiveAction = -300;

        private Vector2 v2TargetPos = Vector2.Zero;
        /// <summary>
        /// Unit direction added, scaled by movement speed, every frame while the animation is
        /// move-cancellable and no stagger is active; zero means standing still.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// When set, a hit whose attack handle is "Reflected" clears this flag and the ultimate
        /// guard, then deals 9999 damage, on the host only.
        /// </summary>
        public bool bPerfectGuardedProjectileOnly;

        /// <summary>
        /// Stagger counter. While it is above zero, movement and decisions pause, and it drops by
        /// one every 10 frames. Hits set it to 5 - min(2, difficulty); starting an attack sets it
        /// to 1.
        /// </summary>
        private int iHoldYourHorses;

        /// <summary>
        /// Set by Kill. It makes Kill run only once and stops OnUpdate entirely.
        /// </summary>
        private bool bGonnaDie;

        /// <summary>
        /// Frames of circling still required before an attack is allowed. It is counted down on
        /// every frame that gets past the start-up and stagger gates.
        /// </summary>
        private int iWannaCircleBaby;

        /// <summary>
        /// iCounter value when the shield event last fired; it feeds the special cooldown check in
        /// OnUpdate.
        /// </summary>
        private int iLastSpecialAttackAt;

        public WinterMageAI(Enemy xEnemy)
        {
            // The mage tries to orbit 110 units from its target and runs straight away when closer
            // than 60.
            fTargetDistance = 110f;
            fFleeDistance = 60f;
            xOwner = xEnemy;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fFurthestAllowedDistance = 1000f;
            }
        }

        public override void MakeAgressive()
        {
            fFurthestAllowedDistance = 1000f;
        }

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// The parameter shadows the field and only iCounter is changed. A value n therefore makes
        /// OnUpdate wait 40 + n frames before its first decision.
        /// </summary>
        public void SetHardUpdateDelay(int iNextHardUpdate)
        {
            iCounter = -iNextHardUpdate;
        }

        /// <summary>
        /// Moves only while the current animation id is 7 or lower and the rendered frame is within
        /// 1 to 5, as Utility.IsWithinRange judges it.
        /// </summary>
        public void Move(Vector2 v2MoveDir)
        {
            if (xOwner.xRenderComponent.GetCurrentAnimation().iID > 7)
            {
                return;
            }
            int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (Utility.IsWithinRange(iFrame, 1, 5))
            {
                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // An unshielded hit spawns an impact effect at the point of impact. The effect is tied
            // to the victim's transform, lifted by the owner's height and drawn 10 units higher. A
            // shielded hit instead plays animation 12 + facing direction.
            if (!xAtColData.bShielded)
            {
                if (Program.GetTheGame().bEffectsOn)
                {
                    IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
                }
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 12), Animation.CancelOptions.IgnoreIfPlaying);
            }
        }


        /// <summary>
        /// Spawns six particles from 3 units above the owner. Speeds range from 0.5 to 2.5. One
        /// shared random value r sets both lifetime (35 + 25r frames) and animation warp (0.7 +
        /// 0.6r), so r = 0.5 gives 47 frames at warp 1.0.
        /// </summary>
        public void AddHitEffect()
        {
            if (!Program.GetTheGame().bEffectsOn)
            {
                return;
            }
            var randomInVisual = Program.GetTheGame().randomInVisual;
            var v2Origin = xOwner.xTransform.v2Pos + new Vector2(0f, -3f);
            for (int i = 0; i < 6; i++)
            {
                var v2Dir = new Vector2(-1f + (float)randomInVisual.NextDouble() * 2f, -1f + (float)randomInVisual.NextDouble() * 2f);
                // Normalize on a zero vector would produce NaN components, so an exact zero roll
                // is replaced with a fixed direction.
                if (v2Dir == Vector2.Zero)
                {
                    v2Dir = new Vector2(1f, 0f);
                }
                v2Dir.Normalize();
                float fRandom = (float)randomInVisual.NextDouble();
                var sortedAnimated = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Origin, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), 35 + (int)(25f * fRandom), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered)) as SortedAnimated;
                sortedAnimated.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                ((AnimatedRenderComponent)sortedAnimated.xRenderComponent).fAnimationTimeWarp = 0.7f + fRandom * 0.6f;
            }
        }
        /// <summary>
        /// Client side of host messages: id 0 plays the hit particles, and id 2 runs Kill and
        /// enables client updates. Any other id is ignored.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                AddHitEffect();
            }
            else if (byInstructionID == 2)
            {
                Kill();
                bRunClientUpdate = true;
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Only the host applies the reflected-projectile kill; clients see the death through
            // instruction 2.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && bPerfectGuardedProjectileOnly && xAtPhase.xStats.sAttackHandle == "Reflected")
            {
                bPerfectGuardedProjectileOnly = false;
                xOwner.xBaseStats.bUltimateGuard = false;
                Program.game._Enemy_TakeArbitraryDamage(xOwner, 9999, 0, xAtPhase);
            }
            // Any attack with breaking power of zero or more staggers the mage: difficulty 0 gives
            // 5 ticks, 1 gives 4, and 2 or higher gives 3. At 10 frames per tick that is roughly
            // 50, 40 or 30 frames.
            if (xAtPhase.xStats.iBreakingPower >= 0)
            {
                iHoldYourHorses = 5 - Math.Min(2, CAS.DifficultySetting);
            }
        }

        public override void OnClientUpdate()
        {
        }

        /// <summary>
        /// First gathers the owners of every active spinning-shield spell. It then keeps living
        /// enemies that are within 550 units and not in that set. Returns one of them at random
        /// through the logic RNG, or null when none qualify.
        /// </summary>
        public WorldActor CheckForUnshieldedAllies()
        {
            var hsShieldedActors = new HashSet<WorldActor>();
            foreach (var iSpellInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (iSpellInstance.enType == SpellCodex.SpellTypes._EnemySkill_SpinningShieldThing)
                {
                    hsShieldedActors.Add(iSpellInstance.xSpellOwner as WorldActor);
                }
            }
            var lxCandidates = new List<WorldActor>();
            foreach (var enemy in Program.game.dixEnemyList.Values)
            {
                if (enemy.xBaseStats.iHP > 0 && !hsShieldedActors.Contains(enemy) && Vector2.Distance(xOwner.xTransform.v2Pos, enemy.xTransform.v2Pos) < 550f)
                {
                    lxCandidates.Add(enemy);
                }
            }
            if (lxCandidates.Count > 0)
            {
                return lxCandidates[CAS.RandomInLogic.Next(lxCandidates.Count)];
            }
            return null;
        }

        /// <summary>
        /// Creates five shield spells orbiting the ally, spaced 2π/5 ≈ 1.2566 rad apart, with speed
        /// 0.1 and radius 20. The same values go both into the creation parameters and onto the
        /// fields afterwards.
        /// </summary>
        public void CastShield(WorldActor xAllyToShield)
        {
            int iShieldCount = 5;
            SeasonChangeBagman seasonChangeBagman = null;
            if (Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0))
            {
                seasonChangeBagman = (Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman);
            }
            for (int i = 0; i < iShieldCount; i++)
            {
                float orbitOffset = 6.28318548f / iShieldCount * i;
                float orbitSpeed = 0.1f;
                float distance = 20f;
                _EnemySpells_SpinningShieldThings spinningShield = (_EnemySpells_SpinningShieldThings)(Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_SpinningShieldThing, xAllyToShield, Vector2.Zero, true, new float[]
                {
                    orbitOffset,
                    orbitSpeed,
                    distance
                }));
                spinningShield.SetInfo(new SphereCollider(5f, Vector2.Zero, spinningShield.xTransform, 0f, xAllyToShield), 10, xAllyToShield);
                spinningShield.fOrbitOffset = orbitOffset;
                spinningShield.fRotationVelocity = orbitSpeed;
                spinningShield.fDistanceFromCenter = distance;
                // Damage scales with difficulty; for example, modifier 0 and setting 1 give 30 + 0
                // + 5 = 35.
                spinningShield.xAttackPhase.xStats.iBaseDamage = 30 + CAS.DifficultyModifier * 5 + CAS.DifficultySetting * 5;
                spinningShield.xAttackPhase.xStats.fStrengthVersusShields = 0.5f;
                spinningShield.xAttackPhase.xStats.bRememberHitEntities = false;
                // Shields are registered with the bagman in slot 0 only if that slot exists and
                // holds a SeasonChangeBagman.
                if (seasonChangeBagman != null)
                {
                    seasonChangeBagman.AddAffectedEntity(spinningShield);
                }
            }
        }

        public void FireProjectile(Vector2 v2Dir, Vector2 v2Offset)
        {
            // Speed rises with difficulty: setting 0 gives 3.2 and setting 2 gives 3.6.
            float fVelocity = 3f + (CAS.DifficultySetting + 1) * 0.2f;
            Vector2 v2DirectionOffset = new Vector2(0f, -8f);
            // The spawn point shifts by facing: direction 1 gives +6 x, 2 gives +4 y, 3 gives -6
            // x, and anything else -8 y. The caller's offset is added on top.
            if (xOwner.byAnimationDirection == 1)
            {
                v2DirectionOffset = new Vector2(6f, 0f);
            }
            else if (xOwner.byAnimationDirection == 2)
            {
                v2DirectionOffset = new Vector2(0f, 4f);
            }
            else if (xOwner.byAnimationDirection == 3)
            {
                v2DirectionOffset = new Vector2(-6f, 0f);
            }
            float fAcceleration = 1f;
            _EnemySpells_SeasonMageProjectile xProjectile = (_EnemySpells_SeasonMageProjectile)(Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_WinterMageProjectile, xOwner, xOwner.xTransform.v2Pos + v2DirectionOffset + v2Offset, true, new float[]
            {
                fVelocity,
                fAcceleration,
                v2Dir.X,
                v2Dir.Y
            }));
            xProjectile.xSpellOwner = xOwner;
            xProjectile.fVelocity = fVelocity;
            xProjectile.fAcceleration = fAcceleration;
            xProjectile.v2Direction = v2Dir;
            ((SphereCollider)xProjectile.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 8f;
            // The player-facing phase shares the owner's movement collider layers and hits the
            // Players and Neutrals layers, dealing the owner's ATK.
            xProjectile.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xProjectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xProjectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xProjectile.xAttackPhasePlayer.xStats.fKnockBack = 10f;
            xProjectile.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xProjectile.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xProjectile.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xProjectile.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Dir;
            // The environment phase reacts only to special static-outline colliders, which is what
            // stops the shot against level geometry.
            xProjectile.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            xProjectile.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            xProjectile.xAttackPhaseEnvironment.lxCurrentColliders[0].bReceiveSpecialOnly = true;
            xProjectile.xAttackPhaseEnvironment.lxCurrentColliders[0].AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
            xProjectile.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
            xProjectile.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Clients do nothing here and wait for instruction 2 from the host.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Kill();
                SendClientInstruction(2, new float[0]);
            }
        }

        /// <summary>
        /// Puts the enemy into its death state. The guard at the top makes repeated calls from the
        /// host path and the instruction path harmless.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie)
            {
                return;
            }
            xOwner.ComboEnd(20);
            Program.GetTheGame().xSoundSystem.PlayCue("Wizard_Death", xOwner, true, false);
            xOwner.xRenderComponent.SwitchAnimation(16, Animation.CancelOptions.IgnoreIfPlaying);
            // Combat colliders go off and movement becomes ghost, so the body neither takes hits
            // nor blocks movement while animation 16 plays.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();
            // Animation and position syncing with the server stop from this point on.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
        }

        /// <summary>
        /// The first alterable value of the event picks the action: 2 forces an immediate decision,
        /// 0 casts the shield, and 1 fires a projectile. Casting and firing happen only off the
        /// client.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 2f)
            {
                iNextHardUpdate = 0;
            }
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }
                // Records the cast time even when no ally qualifies, so the special cooldown
                // restarts either way.
                iLastSpecialAttackAt = iCounter;
                WorldActor xAllyToShield = CheckForUnshieldedAllies();
                if (xAllyToShield != null)
                {
                    CastShield(xAllyToShield);
                }
            }
            if (xIns.xEvent.afAlterableValues[0] == 1f && xPlayerLockedOnto != null && Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Aims at where the target is believed to be, using a lookahead of 0.4.
                Vector2 v2Dir = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                Vector2 v2Offset = Vector2.Zero;
                byte byTargetDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir);
                byte byFacingDirection = xOwner.byAnimationDirection;
                // When the target lies outside the facing direction, the shot uses the normalized
                // sum of the facing and target direction vectors. The projectile leaves between
                // the two instead of turning fully.
                if (byTargetDirection != byFacingDirection)
                {
                    v2Dir = Utility.Normalize(Utility.AnimationDirectionToVector2(byFacingDirection) + Utility.AnimationDirectionToVector2(byTargetDirection));
                }
                // Hand offset by facing: 1 gives (7, -4), 0 and 2 give none, and every other
                // value, including 3, gives (-7, -4).
                if (xOwner.byAnimationDirection != 0)
                {
                    if (xOwner.byAnimationDirection == 1)
                    {
                        v2Offset = new Vector2(7f, -4f);
                    }
                    else if (xOwner.byAnimationDirection != 2)
                    {
                        v2Offset = new Vector2(-7f, -4f);
                    }
                }
                FireProjectile(v2Dir, v2Offset);
            }
        }

        /// <summary>
        /// Each frame runs these steps in order: movement, counters, the 40-frame start-up wait,
        /// stagger, then a decision gated by iNextHardUpdate and a move-cancellable animation.
        /// Every path that reaches the end or the stagger return copies the position to the server
        /// position.
        /// </summary>
        public override void OnUpdate()
        {
            if (bGonnaDie)
            {
                return;
            }
            if (!bInited)
            {
                xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.UseAnimationDefault);
                bInited = true;
            }
            var randomInLogic = Program.GetTheGame().randomInLogic;
            // Movement runs before any counter check, so the mage keeps drifting between decisions
            // but freezes during a stagger.
            if (v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iHoldYourHorses <= 0)
            {
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
            }
            iCounter++;
            iNextHardUpdate--;
            // No decisions happen during the first 40 frames, or longer after SetHardUpdateDelay.
            if (iCounter < 40)
            {
                return;
            }
            // An attack sets the stagger to 1 with iNextHardUpdate at 0. The next frame counts it
            // down to -1, clears the stagger and sets 10, so the next decision waits about 10
            // frames and for the attack animation to finish.
            if (iHoldYourHorses > 0)
            {
                if (iNextHardUpdate <= 0)
                {
                    iHoldYourHorses--;
                    iNextHardUpdate = 10;
                }
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                return;
            }
            iWannaCircleBaby--;
            // An attack animation that is not move-cancellable blocks all decisions until it ends.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0)
            {
                iNextHardUpdate = 10;
                var xGame = Program.GetTheGame();
                Rectangle recCurrentBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
                float fClosestDistance = 50000f;
                WorldActor xPlayer = null;
                var lxTargets = xGame._Enemy_GetTargetList(this, true);
                foreach (var xTarget in lxTargets)
                {
                    // Only targets sharing a collider layer with the mage and closer than
                    // fAggroDistance count; the nearest of them wins.
                    if (Utility.BitLayerOverlap(xOwner.xCollisionComponent.ibitCurrentColliderLayer, xTarget.xCollisionComponent.ibitCurrentColliderLayer))
                    {
                        float fDistance = Vector2.Distance(xTarget.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        if (fDistance < fAggroDistance && fDistance < fClosestDistance)
                        {
                            xPlayer = xTarget;
                            fClosestDistance = fDistance;
                        }
                    }
                }
                // A taunt source within aggro range overrides the nearest target.
                if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                {
                    xPlayer = xTauntSource;
                }
                // Losing all targets drops the lock and clears the circling timer, so the next
                // lock rolls a fresh one.
                if (xPlayer == null)
                {
                    xPlayerLockedOnto = null;
                    iWannaCircleBaby = 0;
                }
                if (xPlayer != null)
                {
                    if (xPlayerLockedOnto == null)
                    {
                        xPlayerLockedOnto = xPlayer;
                        if (iWannaCircleBaby <= 0)
                        {
                            // Next(230) returns 0 to 229, so circling lasts 60 to 289 frames. A
                            // timer still running is kept.
                            iWannaCircleBaby = 60 + randomInLogic.Next(230);
                        }
                        fRotDir = 1;
                        if (randomInLogic.Next(2) == 0)
                        {
                            fRotDir = -1;
                        }
                        Vector2 v2ToTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
                        v2ToTarget.Normalize();
                        fCurrentRotation = (float)Math.Atan2(v2ToTarget.X, -v2ToTarget.Y);
                    }
                    bool bAttacked = false;
                    // Attack cooldown in frames: difficulty 0 gives 225 and difficulty 2 gives
                    // 175.
                    int iFollowingUpDelay = 250 - 25 * (CAS.DifficultySetting + 1);
                    float fDistanceToTarget = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);
                    if (iWannaCircleBaby <= 0 && fDistanceToTarget <= fFurthestAllowedDistance && fDistanceToTarget >= fMinAttackDistance && iLastOffensiveAction + iFollowingUpDelay < iCounter)
                    {
                        byte byAttackDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos));
                        // Special cooldown: difficulty 0 gives 450 frames. Offset 0 chooses
                        // animations 4–7 only for elites past the cooldown with an unshielded ally
                        // available. Otherwise it chooses 8–11.
                        int iSpecialCooldown = 500 - (CAS.DifficultySetting + 1) * 50;
                        int iAnimationOffset = (bIsElite && iLastSpecialAttackAt < iCounter - iSpecialCooldown && CheckForUnshieldedAllies() != null) ? 0 : 4;
                        // The attack animation is 4 plus the facing (0 to 3) plus the offset, and
                        // direction 0 falls to the final else branch.
                        if (byAttackDirection == 1)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(5 + iAnimationOffset), Animation.CancelOptions.IgnoreIfPlaying);
                            iLastOffensiveAction = iCounter;
                            iHoldYourHorses = 1;
                        }
                        else if (byAttackDirection == 3)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(7 + iAnimationOffset), Animation.CancelOptions.IgnoreIfPlaying);
                            iLastOffensiveAction = iCounter;
                            iHoldYourHorses = 1;
                        }
                        else if (byAttackDirection == 2)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(6 + iAnimationOffset), Animation.CancelOptions.IgnoreIfPlaying);
                            iLastOffensiveAction = iCounter;
                            iHoldYourHorses = 1;
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + iAnimationOffset), Animation.CancelOptions.IgnoreIfPlaying);
                            iLastOffensiveAction = iCounter;
                            iHoldYourHorses = 1;
                        }
                        bAttacked = true;
                        // Stops drifting during the attack and sets the decision counter to zero
                        // so the stagger clears on the next frame.
                        v2RandMoveDir = Vector2.Zero;
                        iNextHardUpdate = 0;
                    }
                    if (!bAttacked)
                    {
                        // Circling decisions repeat every 5 frames, so the orbit angle advances
                        // about 0.03 rad per frame.
                        fCurrentRotation += fRotDir * 0.15f;
                        iNextHardUpdate = 5;
                        Vector2 v2ToTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;
                        v2ToTarget.Normalize();
                        byte byFacing = Utility.ConvertV2DirectionToClosestAnimationDirection(v2ToTarget);
                        xOwner.xRenderComponent.SwitchAnimation(byFacing, Animation.CancelOptions.UseAnimationDefault);
                        float fCos = (float)Math.Cos(fCurrentRotation);
                        float fSin = (float)Math.Sin(fCurrentRotation);
                        // The orbit point is the target's believed position plus 110 units at
                        // angle fCurrentRotation.
                        v2TargetPos = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(fCos * fTargetDistance, fSin * fTargetDistance);
                        // Inside 60 units the mage moves straight away. It resets its angle to
                        // that heading so circling resumes from the side it fled to.
                        if (fDistanceToTarget < fFleeDistance)
                        {
                            v2RandMoveDir = -Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                            fCurrentRotation = Utility.Vector2ToRadians(v2RandMoveDir);
                        }
                        else
                        {
                            v2RandMoveDir = v2TargetPos - xOwner.xTransform.v2Pos;
                            v2RandMoveDir.Normalize();
                        }
                    }
                }
                else
                {
                    // Without a target: if outside the level bounds it heads for their center for
                    // 70–109 frames. Otherwise a 1-in-20 roll wanders for 45 frames, and 9 of 10
                    // remaining rolls stand still for 10 frames. Any other outcome keeps the
                    // previous direction for another 10 frames.
                    if (!recCurrentBounds.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
                    {
                        iNextHardUpdate = 70 + randomInLogic.Next(40);
                        v2RandMoveDir = new Vector2(recCurrentBounds.Center.X, recCurrentBounds.Center.Y) - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();
                        byte byReturnDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                        xOwner.xRenderComponent.SwitchAnimation(byReturnDirection, Animation.CancelOptions.UseAnimationDefault);
                    }
                    else if (randomInLogic.Next(20) == 1)
                    {
                        iNextHardUpdate = 45;
                        v2RandMoveDir = new Vector2(-1f + (float)randomInLogic.NextDouble() * 2f, -1f + (float)randomInLogic.NextDouble() * 2f);
                        v2RandMoveDir.Normalize();
                        byte byWanderDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                        xOwner.xRenderComponent.SwitchAnimation(byWanderDirection, Animation.CancelOptions.UseAnimationDefault);
                    }
                    else if (randomInLogic.Next(10) != 1)
                    {
                        iNextHardUpdate = 10;
                        v2RandMoveDir = Vector2.Zero;
                        xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, Animation.CancelOptions.UseAnimationDefault);
                    }
                }
            }
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}
