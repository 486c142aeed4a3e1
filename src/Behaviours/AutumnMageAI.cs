/*
 * Drives a ranged caster enemy frame by frame. OnUpdate locks onto the nearest reachable target
 * and circles it at a fixed radius. It backs away when the target gets too close, and after a
 * cooldown it starts a directional attack animation. Damage happens later, when that animation
 * calls OnAnimationCallback, which fires a projectile or, for the special animations, spawns
 * tornadoes. iCounter, iNextHardUpdate and iHoldYourHorses are shared by the methods as the clock,
 * the decision pacing and the stun timer. Projectiles, tornadoes and death are decided on the
 * host, and clients learn of the death through InstructionsFromServer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class AutumnMageAI : EnemyBehaviour
    {
        /// <summary>
        /// Largest distance at which an attack is started; MakeAgressive and rogue-like mode raise
        /// it to 1000.
        /// </summary>
        public float fFurthestAllowedDistance = 200;
        /// <summary>
        /// No attack is started while the target is closer than this.
        /// </summary>
        private float fMinAttackDistance = 20;
        /// <summary>
        /// Radius of the circle the mage orbits around its locked target while it is not attacking;
        /// the constructor sets it to 110.
        /// </summary>
        private float fTargetDistance;
        /// <summary>
        /// Inside this distance the mage moves straight away from its target instead of orbiting;
        /// the constructor sets it to 60.
        /// </summary>
        private float fFleeDistance;
        /// <summary>
        /// Either +1 or -1, picked at random whenever a new target is locked, so fCurrentRotation
        /// advances one way or the other.
        /// </summary>
        private int fRotDir = 1;

        /// <summary>
        /// Counts the updates that pass the death check and serves as the clock for every cooldown
        /// in this class.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Decremented every update. The decision block in OnUpdate runs only once it reaches zero,
        /// and each branch sets it to 5, 10, 45 or 70–109 frames to pace the next decision.
        /// </summary>
        private int iNextHardUpdate = 0;//every 10 frames

        /// <summary>
        /// Point on the orbit circle that the mage walks toward.
        /// </summary>
        private Vector2 v2TargetPos = Vector2.Zero;

        public float fCurrentRotation = 0; //the rotation the player has around the target(player)

        /// <summary>
        /// Starting at -300 keeps the check iLastOffensiveAction + cooldown &lt; iCounter from
        /// holding back the first attack. At difficulty 0 the cooldown is 225, giving -75, already
        /// below the 40-frame fade-in.
        /// </summary>
        public int iLastOffensiveAction = -300;
        /// <summary>
        /// Frames that must pass between tornado volleys; OnCreation sets it from the difficulty.
        /// </summary>
        public int iSpecialAttackCooldown = 0;

        /// <summary>
        /// Direction applied every frame, scaled by movement speed; zero means standing still.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;

        private bool bInited = false;

        /// <summary>
        /// Stun units. While it is above zero, OnUpdate skips all decisions and removes one unit
        /// per hard update, about every 10 frames.
        /// </summary>
        private int iHoldYourHorses = 0;

        /// <summary>
        /// Set only by Kill; it makes Kill run once and stops OnUpdate.
        /// </summary>
        private bool bGonnaDie = false;

        /// <summary>
        /// Frames the mage must keep circling before it may attack; it counts down once per update
        /// after the stun check.
        /// </summary>
        private int iWannaCircleBaby = 0;
        /// <summary>
        /// Starting at -180 makes the first special available once iCounter exceeds
        /// iSpecialAttackCooldown - 180, for example 270 at difficulty 0.
        /// </summary>
        private int iLastSpecialAttackAt = 0;
        /// <summary>
        /// Enemy that asked for a tornado through StartupTornado; the first tornado of the next
        /// volley is placed on it, and the field is then cleared.
        /// </summary>
        private Enemy xKnightRequestingTornado = null;

        public AutumnMageAI(Enemy xEnemy)
        {
            fTargetDistance = 110;
            fFleeDistance = 60;
            iLastSpecialAttackAt = -180;
            // Target search in OnUpdate ignores anything farther than this, and so does the taunt
            // override.
            fAggroDistance = 250;
            xOwner = xEnemy;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fFurthestAllowedDistance = 1000;
            }
        }

        /// <summary>
        /// Widens only the attack range; the aggro distance used to pick a target is unchanged.
        /// </summary>
        public override void MakeAgressive()
        {
            fFurthestAllowedDistance = 1000;
        }

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            // Locking the taunter directly matters because OnUpdate only replaces a lock that is
            // null.
            xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Steps by movement speed only while an animation with ID 7 or lower is playing and its
        /// rendered frame is within 1–5 as Utility.IsWithinRange judges it; higher animation IDs
        /// never move.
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

        public override void OnCreation()
        {
            // Cooldown is 500 - 50 × (difficulty + 1), e.g. 450 frames at difficulty 0 and 300 at
            // difficulty 3.
            iSpecialAttackCooldown = 500 - ((CAS.DifficultySetting + 1) * 50);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // An unshielded hit spawns a spark that takes over the struck actor's transform so it
            // follows that actor, raised by the mage's virtual height and drawn 10 units up. A
            // shielded hit plays the recoil animation at facing direction + 12.
            if (!xAtColData.bShielded)
            {
                if (Program.GetTheGame().bEffectsOn)
                {
                    IEffect xHitEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xHitEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                    xHitEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xHitEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else
            { 
                //blocked by shield!
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 12), Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// Sprays six slime particles from 3 units above the mage's position; it does nothing when
        /// effects are off.
        /// </summary>
        public void AddHitEffect()
        {
            if (!Program.GetTheGame().bEffectsOn)
            {
                return;
            }

            Random rand = Program.GetTheGame().randomInVisual;

            Vector2 v2PointOfImpact = xOwner.xTransform.v2Pos + new Vector2(0, -3);

            for (int x = 0; x < 6; x++)
            {
                // Each component is in the range -1 to 1 before normalizing.
                Vector2 v2ExtraVelocity = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);

                //bullshit
                if (v2ExtraVelocity == Vector2.Zero)
                {
                    // Normalizing a zero vector would divide by zero, so the fallback keeps the
                    // direction finite.
                    v2ExtraVelocity = new Vector2(1, 0);
                }
                v2ExtraVelocity.Normalize();

                // One random value drives both the lifespan (35–60) and the animation speed
                // (0.7–1.3), so longer-lived particles also animate faster; launch speed varies
                // separately from 0.5 to 2.5.
                float fRandom = (float)rand.NextDouble();
                SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, v2ExtraVelocity * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fRandom), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                ((AnimatedRenderComponent)xEffect.xRenderComponent).fAnimationTimeWarp = 0.7f + (fRandom * 0.6f);
            }
        }
      
        /// <summary>
        /// Instruction 0 replays the hit spray on a client. Instruction 2 is the one
        /// OnDeathOverride sends, and it runs Kill locally.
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

            NetworkHelperInterface.NetworkRole enRole = Program.GetTheGame().xNetworkInfo.enCurrentRole;

            // Any attack with breaking power 0 or more stuns for 5 - min(2, difficulty) units: 5
            // at difficulty 0 and 3 from difficulty 2 up, each lasting about 10 frames.
            if (xAtPhase.xStats.iBreakingPower >= 0)
            {
                iHoldYourHorses = 5 - Math.Min(2, CAS.DifficultySetting);
            }
        }

        public override void OnClientUpdate()
        {
        }

        /// <summary>
        /// Starts the special cast on demand with animations 4–7 (E 5, S 6, W 7, any other
        /// direction 4). The tornado event of those animations is handled in OnAnimationCallback,
        /// and the stored requestor receives the first tornado.
        /// </summary>
        public void StartupTornado(byte byDir, Enemy xRequestor = null)
        {
            //set this so we dont hae to do 3-euqal if for all dirs
            xKnightRequestingTornado = xRequestor;

            byte byRelativeDir = byDir;

            int iIDOffset = 0;

            if (byRelativeDir == (byte)Utility.Dir.E)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(5 + iIDOffset), Animation.CancelOptions.IgnoreIfPlaying);
                iLastOffensiveAction = iCounter;
                iHoldYourHorses = 1;
            }
            else if (byRelativeDir == (byte)Utility.Dir.W)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(7 + iIDOffset), Animation.CancelOptions.IgnoreIfPlaying);
                iLastOffensiveAction = iCounter;
                iHoldYourHorses = 1;
            }
            else if(byRelativeDir == (byte)Utility.Dir.S)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(6 + iIDOffset), Animation.CancelOptions.IgnoreIfPlaying);
                iLastOffensiveAction = iCounter;
                iHoldYourHorses = 1;
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + iIDOffset), Animation.CancelOptions.IgnoreIfPlaying);
                iLastOffensiveAction = iCounter;
                iHoldYourHorses = 1;
            }

            // Clearing movement and the decision timer keeps the mage still during the cast and
            // lets it re-decide as soon as the 1-unit stun runs out.
            v2RandMoveDir = Vector2.Zero;
            iNextHardUpdate = 0;
        }

        public void FireProjectile(Vector2 v2Dir, Vector2 v2Offset)
        {
            // Speed is 3.0 + 0.2 × (difficulty + 1): 3.2 at difficulty 0 and 3.8 at difficulty 3.
            // It is passed in the spawn parameters and also assigned to the spell afterwards.
            float fVelocity = 3.0f + ((CAS.DifficultySetting + 1) * 0.2f);
            float fAcceleration = 1.0f;

            // Muzzle offset by facing: E (6,0), S (0,4), W (-6,0), and (0,-8) for any other
            // direction. The caller's v2Offset is added on top.
            Vector2 v2DirOffset = new Vector2(0, -8);

            if (xOwner.byAnimationDirection == (byte)Utility.Dir.E)
            {
                v2DirOffset = new Vector2(6, 0);
            }
            else if (xOwner.byAnimationDirection == (byte)Utility.Dir.S)
            {
                v2DirOffset = new Vector2(0, 4);
            }
            else if (xOwner.byAnimationDirection == (byte)Utility.Dir.W)
            {
                v2DirOffset = new Vector2(-6, 0);
            }

            _EnemySpells_SeasonMageProjectile xProjectileSpell = (_EnemySpells_SeasonMageProjectile)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpell_SeasonMageProjectile, xOwner, xOwner.xTransform.v2Pos + v2DirOffset + v2Offset, true, new float[] { fVelocity, fAcceleration, v2Dir.X, v2Dir.Y });

            xProjectileSpell.xSpellOwner = xOwner;

            xProjectileSpell.fVelocity = fVelocity;
            xProjectileSpell.fAcceleration = fAcceleration;

            xProjectileSpell.v2Direction = v2Dir;

            ((SphereCollider)xProjectileSpell.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 8;

            // The player-hitting collider shares the mage's movement layers and targets Players
            // and Neutrals. It deals the mage's ATK with knockback 10 pushing along the shot
            // direction.
            xProjectileSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xProjectileSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xProjectileSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            xProjectileSpell.xAttackPhasePlayer.xStats.fKnockBack = 10;
            xProjectileSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xProjectileSpell.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xProjectileSpell.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xProjectileSpell.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Dir;

            // A separate environment phase checks static environment on the mage's current layer
            // and receives only static outline colliders.
            xProjectileSpell.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            xProjectileSpell.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            xProjectileSpell.xAttackPhaseEnvironment.lxCurrentColliders[0].bReceiveSpecialOnly = true;
            xProjectileSpell.xAttackPhaseEnvironment.lxCurrentColliders[0].AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);

            //dirty fix cause something weird like -4000 
            xProjectileSpell.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;


            xProjectileSpell.xRenderComponent.SwitchAnimation(0);
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            //dont kill on client or double death animations and particles will play throw
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Kill runs here on the host, and instruction 2 makes each client run Kill through
                // InstructionsFromServer.
                Kill();
                SendClientInstruction(2);
            }
        }

        /// <summary>
        /// Plays the death sound and animation 16 once; later calls return at once because of
        /// bGonnaDie.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie)
            {
                return;
            }
            //sound
            xOwner.ComboEnd(20);
            Program.GetTheGame().xSoundSystem.PlayCue("Wizard_Death", xOwner);
            xOwner.xRenderComponent.SwitchAnimation(16, Animation.CancelOptions.IgnoreIfPlaying);
            // The dying mage drops out of combat collisions, and its movement colliders become
            // ghosts.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();
            // With animation and position sync off, host and clients each play the death from
            // their own Kill call.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The first alterable value of the animation event selects the action: 2 for death, 0
            // for tornado, 1 for shot.
            if (xIns.xEvent.afAlterableValues[0] == 2)//death
            {
                iNextHardUpdate = 0;
            }

            if (xIns.xEvent.afAlterableValues[0] == 0)//tornado
            {
                //only spwan tornados on 
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                Bagmen.SeasonChangeBagman xBagman = null;
                // If the bagman under key 0 is a SeasonChangeBagman, every tornado spawned below
                // is registered with it.
                if (Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0))
                {
                    xBagman = Program.game.xEntityMaster.dbyxBagmen[0] as Bagmen.SeasonChangeBagman;
                }

                // Spawns 2 tornadoes at difficulty 0, rising to 4 at difficulty 2 and above.
                int iAmountToSpawn = 2 + Math.Min(2, CAS.DifficultySetting);

                List<_EnemySpells_Tornado> lxTornados = new List<_EnemySpells_Tornado>();
                int iAttempt = 0;
                // Rejected positions don't add a tornado, so the 150-attempt cap is what ends the
                // loop if no spot is found.
                while(lxTornados.Count < iAmountToSpawn  && iAttempt < 150)
                {
                    iAttempt++;
                    float fTornadoVelocity = 0.1f;
                    int fTornadoLifeSpan = 360;
                    Vector2 v2Target = Vector2.Zero;

                    // The first tornado goes onto the enemy that requested it, if there is one.
                    if (xKnightRequestingTornado != null && lxTornados.Count == 0)
                    {
                        v2Target = xKnightRequestingTornado.xTransform.v2Pos;
                    }
                    if (lxTornados.Count == 1)
                    {
                        // A second tornado needs the special cooldown to have elapsed, otherwise
                        // the volley stops at one. Example: cooldown 450, last volley at 100,
                        // counter 400 gives 100 > -50, so the loop breaks.
                        if (iLastSpecialAttackAt > iCounter - iSpecialAttackCooldown)
                        {
                            break;
                        }
                        PlayerView xView = Program.game._Players_GetRandomPlayer(false, CAS.RandomInLogic);
                        if (xView != null)
                        {
                            v2Target = xView.xEntity.xTransform.v2Pos;
                        }
                    }
                    // No target chosen yet: pick a random point in the home rectangle, or else a
                    // point along a ray cast through open space.
                    if (v2Target == Vector2.Zero)
                    {
                        if (recHomeRectangle != Rectangle.Empty)
                        {
                            v2Target = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
                        }
                        else
                        {
                            //a bit redundant but it works so fuck it
                            Vector2 v2RayDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                            Vector2 v2RaySource = xOwner.xTransform.v2Pos;

                            // Even attempts cast from a random player instead of the mage, so
                            // fallback tornadoes appear near both.
                            if (iAttempt % 2 == 0)
                            {
                                v2RaySource = Program.game._Players_GetRandomPlayer(true, CAS.RandomInLogic).xEntity.xTransform.v2Pos;
                            }

                            // The ray runs 150 units in a random direction and yields the last
                            // point before it hits static geometry.
                            Vector2 v2RandomEnvironmentBlockTarget = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2RaySource, v2RaySource + (v2RayDir * 150), 5, 10, xOwner.xCollisionComponent.ibitCurrentColliderLayer);

                            //if too close - bad
                            if (Vector2.Distance(v2RandomEnvironmentBlockTarget, v2RaySource) < 40)
                            {
                                continue;
                            }

                            // Placing the tornado 15–100% of the way along the free stretch keeps
                            // it off the wall itself.
                            v2RandomEnvironmentBlockTarget = Vector2.Lerp(v2RaySource, v2RandomEnvironmentBlockTarget, 0.15f + (float)(0.85f * CAS.RandomInLogic.NextDouble()));

                            v2Target = v2RandomEnvironmentBlockTarget;
                        }
                    }

                    //check that nothing is too close
                    bool bValidTornado = true;
                    // A candidate within 25 units of any tornado already placed in this volley is
                    // discarded and retried.
                    for (int i = 0; i < lxTornados.Count; i++)
                    {
                        if (Vector2.Distance(v2Target, lxTornados[i].xTransform.v2Pos) <= 25)
                        {
                            bValidTornado = false;
                        }
                    }

                    if (bValidTornado)
                    {
                        // Each tornado lives 360 frames and drifts at 0.1 in a random direction.
                        // Its environment collider uses a mask built from layer 30.
                        _EnemySpells_Tornado xTornadoSpell = (_EnemySpells_Tornado)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpell_Tornado, xOwner, v2Target, true, new float[] { fTornadoVelocity, fTornadoLifeSpan });
                        xTornadoSpell.iDestroyAt = fTornadoLifeSpan;
                        xTornadoSpell.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        xTornadoSpell.fCurrentRot = Utility.Vector2ToRadiansReverse(xTornadoSpell.v2Direction);

                        xTornadoSpell.fVelocity = fTornadoVelocity;

                        xTornadoSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                        xTornadoSpell.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = Utility.CreateIntMask(30);

                        SortedAnimated xUnderEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTornadoSpell.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Targeting_Circle_Red, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xUnderEffect.xRenderComponent, 12, 1.0f, false, 50));
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xUnderEffect.xRenderComponent, 12, 50, xUnderEffect, 1, 0));

                        lxTornados.Add(xTornadoSpell);
                        if (xBagman != null)
                        {
                            xBagman.AddAffectedEntity(xTornadoSpell);
                        }
                    }
                }

                // This is recorded even when only one tornado spawned, so the special cooldown
                // restarts every time this event fires.
                iLastSpecialAttackAt = iCounter;

                xKnightRequestingTornado = null;
            }

            if (xIns.xEvent.afAlterableValues[0] == 1)//shooting
            {
                if (xPlayerLockedOnto != null)
                {
                    if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Aim uses the target's believed position with 0.4 as the argument.
                        Vector2 v2ShotDir = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);

                        Vector2 v2Offset = Vector2.Zero;
                        byte byDirAfterDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2ShotDir);

                        //correct vector slightly if we are shooting diagonally
                        if (byDirAfterDir != xOwner.byAnimationDirection)
                        {
                            // If the aim falls in a different animation direction than the facing,
                            // the shot is bent halfway between the two. For example, facing E
                            // (1,0) with aim mapped to S (0,1) gives (0.71, 0.71).
                            v2ShotDir = Utility.Normalize(Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) + Utility.AnimationDirectionToVector2(byDirAfterDir));
                        }

                        //offset is shifted slightly to side if attacking heads on (depending on the origianl direction of
                        if (xOwner.byAnimationDirection != (byte)Utility.Dir.N)
                        {
                            // Sideways facing moves the muzzle 7 units outward and 4 units up;
                            // north and south keep a zero offset.
                            if (xOwner.byAnimationDirection == (byte)Utility.Dir.E)
                            {
                                v2Offset = new Vector2(7f, -4);
                            }
                            else if (xOwner.byAnimationDirection == (byte)Utility.Dir.W)
                            {
                                v2Offset = new Vector2(-7, -4);
                            }
                        }

                        FireProjectile(v2ShotDir, v2Offset);
                    }
                }
            }
        }

        /// <summary>
        /// Each update does the following in order: the death guard, a one-time switch to animation
        /// 2, drifting along v2RandMoveDir, advancing the counters, the 40-frame fade-in, stun
        /// handling, and then a decision whenever iNextHardUpdate has run out and the animation is
        /// move-cancellable.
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

            Random random = Program.GetTheGame().randomInLogic;


            //if has "move rand" -> move toward that direction slowly (doesnt not move out of bounds, randomness generator is smart)
            if (v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iHoldYourHorses <= 0)
            {
                // Drift is applied only while the animation is move-cancellable and the mage is
                // not stunned, so attacks and stuns root it in place.
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
            }

            iCounter++;
            iNextHardUpdate--;

            //do nothing for first 40 frames (fade in)
            if (iCounter < 40)
            {
                return;
            }

            if (iHoldYourHorses > 0)
            {
                // One stun unit is spent per 10-frame interval, for example 5 units freeze the
                // mage for about 50 frames.
                if (iNextHardUpdate <= 0)
                {
                    iHoldYourHorses--;
                    iNextHardUpdate = 10;
                }

                // The server position mirrors the local one even while stunned, as it does at the
                // end of every full update.
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                return;
            }

            iWannaCircleBaby--;

            //set anim to idle (wizard point)
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable
                && iNextHardUpdate <= 0)
            {
                //reset inactivity
                iNextHardUpdate = 10;

                //try to find the closest player
                Game1 xGame = Program.GetTheGame();

                Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                float fClosestDist = 50000;
                WorldActor xClosest = null;

                // Among the candidates, only those sharing a collider layer bit with the mage and
                // within aggro distance count, and the closest one wins.
                List<WorldActor> lxPossibleTargets = xGame._Enemy_GetTargetList(this, true);

                foreach (WorldActor xPotential in lxPossibleTargets)
                {
                    if (Utility.BitLayerOverlap(xOwner.xCollisionComponent.ibitCurrentColliderLayer, xPotential.xCollisionComponent.ibitCurrentColliderLayer))
                    {
                        float fDist = Vector2.Distance(xPotential.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        if (fDist < fAggroDistance && fDist < fClosestDist)
                        {
                            xClosest = xPotential;
                            fClosestDist = fDist;
                        }
                    }
                }

                // A taunt source within aggro distance overrides the nearest candidate.
                if (xTauntSource != null)
                {
                    if (Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                    {
                        xClosest = xTauntSource;
                    }
                }

                //if no closest, go back to middle

                if (xClosest == null)
                {
                    // Losing all targets also cancels any circling time left.
                    xPlayerLockedOnto = null;
                    iWannaCircleBaby = 0;
                }
                else
                {
                    // A lock is taken only when there is none, so an existing lock is kept even if
                    // another target is closer, until no target is in range.
                    if (xPlayerLockedOnto == null)
                    {
                        xPlayerLockedOnto = xClosest;

                        if (iWannaCircleBaby <= 0)
                        {
                            // Circling lasts 60–289 frames, unless time from an earlier lock is
                            // still running.
                            iWannaCircleBaby = 60 + random.Next(230);
                        }

                        fRotDir = 1;

                        if (random.Next(2) == 0)
                        {
                            fRotDir = -1;
                        }

                        Vector2 v2DirToPlayer = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;

                        v2DirToPlayer.Normalize();
                        // The angle is taken with Atan2(X, -Y) of the direction toward the target.
                        fCurrentRotation = (float)Math.Atan2(v2DirToPlayer.X, -v2DirToPlayer.Y);
                    }

                    bool bAttack = false;

                    //ATTACK
                    int iAttackCooldown = 250 - (25 * (CAS.DifficultySetting + 1));

                    float fDist = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);

                    // The attack cooldown is 250 - 25 × (difficulty + 1), i.e. 225 at difficulty 0
                    // and 150 at difficulty 3. An attack needs circling finished, a distance
                    // between fMinAttackDistance and fFurthestAllowedDistance, and that cooldown
                    // elapsed since the last offensive action.
                    if (iWannaCircleBaby <= 0
                        && fDist <= fFurthestAllowedDistance
                        && fDist >= fMinAttackDistance
                        && iLastOffensiveAction + iAttackCooldown < iCounter)
                    {
                        // dir to player
                        byte byNewDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos));


                        // Offset 4 selects the normal attack animations 8–11. Elites whose special
                        // cooldown has elapsed use 4–7, whose event spawns tornadoes.
                        int iIDOffset = 4;

                        //use the special attack animations if ready for special attack

                        if (bIsElite && iLastSpecialAttackAt < iCounter - iSpecialAttackCooldown)
                        {
                            iIDOffset = 0;
                        }

                        // Direction mapping adds 1 for E, 3 for W, 2 for S and 0 for any other
                        // direction.
                        if (byNewDir == (byte)Utility.Dir.E)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(5+ iIDOffset), Animation.CancelOptions.IgnoreIfPlaying);
                            iLastOffensiveAction = iCounter;
                            iHoldYourHorses = 1;
                        }
                        else if (byNewDir == (byte)Utility.Dir.W)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(7+ iIDOffset), Animation.CancelOptions.IgnoreIfPlaying);
                            iLastOffensiveAction = iCounter;
                            iHoldYourHorses = 1;
                        }
                        else if (byNewDir == (byte)Utility.Dir.S)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(6 + iIDOffset), Animation.CancelOptions.IgnoreIfPlaying);
                            iLastOffensiveAction = iCounter;
                            iHoldYourHorses = 1;
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + iIDOffset), Animation.CancelOptions.IgnoreIfPlaying);
                            iLastOffensiveAction = iCounter;
                            iHoldYourHorses = 1;
                        }

                        bAttack = true;

                        //reset movement
                        v2RandMoveDir = Vector2.Zero;
                        iNextHardUpdate = 0;
                    }

                    if (!bAttack)
                    {
                        // The orbit angle advances 0.15 radians per decision, and decisions come
                        // every 5 frames while circling.
                        fCurrentRotation += (fRotDir) * 0.15f;

                        //high rate of move randomization
                        iNextHardUpdate = 5;
                        Vector2 v2Dir = xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos;

                        v2Dir.Normalize();

                        byte byNewDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir);

                        // The direction byte itself is used as the animation ID to face the
                        // target.
                        xOwner.xRenderComponent.SwitchAnimation(byNewDir, Animation.CancelOptions.UseAnimationDefault);

                        float fTargetX = (float)Math.Cos(fCurrentRotation);
                        float fTargetY = (float)Math.Sin(fCurrentRotation);

                        // Orbit point: fTargetDistance (110) from the target's believed position,
                        // at angle fCurrentRotation.
                        v2TargetPos = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(fTargetX * fTargetDistance, fTargetY * fTargetDistance);

                        if (fDist < fFleeDistance)
                        {
                            // Closer than fFleeDistance (60), the mage moves straight away from
                            // the target, and the orbit angle is reset to that heading.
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

                if (xClosest == null)//no players active at the moment
                {
                    // Outside the level bounds, the mage heads for their center for 70–109 frames.
                    if (!recBounds.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
                    {
                        //try to move toward the middle of the house
                        iNextHardUpdate = 70 + random.Next(40);

                        v2RandMoveDir = new Vector2(recBounds.Center.X, recBounds.Center.Y) - xOwner.xTransform.v2Pos;
                        v2RandMoveDir.Normalize();

                        byte byNewDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);

                        xOwner.xRenderComponent.SwitchAnimation(byNewDir, Animation.CancelOptions.UseAnimationDefault);
                    }
                    else
                    {
                        //sometimes to expose
                        //resets aggro to home
                        if (random.Next(20) == 1)
                        {
                            // A 1-in-20 roll makes the mage wander in a random direction for 45
                            // frames.
                            iNextHardUpdate = 45;
                            v2RandMoveDir = new Vector2(-1 + (float)random.NextDouble() * 2, -1 + (float)random.NextDouble() * 2);
                            v2RandMoveDir.Normalize();

                            byte byNewDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);

                            xOwner.xRenderComponent.SwitchAnimation(byNewDir, Animation.CancelOptions.UseAnimationDefault);
                        }
                        else
                        {
                            // Of the remaining cases, 9 in 10 stop and re-face for 10 frames.
                            // Otherwise nothing changes, and the previous direction continues
                            // under the 10-frame timer set at the start of the decision.
                            if (random.Next(10) != 1)
                            {
                                iNextHardUpdate = 10;
                                v2RandMoveDir = Vector2.Zero;

                                xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, Animation.CancelOptions.UseAnimationDefault);
                            }
                        }
                    }
                }
            }

            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}
