/*
 * Drives one tail segment of a worm enemy as a spell instance. SetInfo builds its hitbox, movement
 * and environment colliders and an attack phase aimed at players, and the animation callbacks then
 * use the event's first value to pick an action: slam, loop idle, sink, tear down, resize
 * colliders, retarget or recall. The server picks a facing during the action-5 retarget, rebuilds
 * the attack collider in ChangeDirectionForColliders and sends the direction byte, which clients
 * replay through InstructionsFromServer. A slam stores a list of smoke offsets for its direction,
 * and Update sweeps over that list in later frames; Update also spawns digging dust, closes the
 * short attack window and mirrors the parent worm's chill and hit tints. Stasis calls from the
 * parent freeze the animation and sound, and OnDestroy releases the three colliders, the attack
 * registration and the linked enemy part.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace SoG
{
    /// <summary>
    /// SetInfo must run before the first animation callback or destruction, because the callbacks
    /// and OnDestroy use the colliders and attack phase it creates without null checks.
    /// </summary>
    public class _EnemySpells_GiantWormTail : ISpellInstance
    {
        /// <summary>
        /// Worm that owns every collider made here; its ATK sets the attack's base damage, and its
        /// chill and hit state drive the tint in Update.
        /// </summary>
        public Enemy xParentWorm;

        /// <summary>
        /// Box that receives damage, registered on the worm's collision component so hits on the
        /// tail reach the worm; it stays inactive until action 4 sizes and enables it.
        /// </summary>
        public BoxCollider colHitBox;
        /// <summary>
        /// Destroyed by action 3 and again in OnDestroy whenever it is not null.
        /// </summary>
        public Enemy.EnemyPart xPartThatIsThis; //Will be set from outside
        /// <summary>
        /// Read without a null check in action 5, so it must be set before that callback; it is
        /// replaced only by a candidate that lines up with the tail.
        /// </summary>
        public WorldActor xPriorityTarget; //Wherever it will turn

        /// <summary>
        /// Static collider on the worm's own layers; action 4 reshapes and enables it, and action 3
        /// disables it.
        /// </summary>
        public BoxCollider colMovementCollider;
        /// <summary>
        /// Static collider on the unpassable-environment layer only, kept at the 50 by 23 setup
        /// box; it is never reshaped, and action 3 disables it.
        /// </summary>
        public BoxCollider colProvisoryCollider;

        /// <summary>
        /// Attack dealt to players and dynamic environment; ChangeDirectionForColliders replaces
        /// its collider list, and the slam, action 4 with value 5 and the smoke sweep read index 0
        /// of that list.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;
        /// <summary>
        /// Composite damage-number watcher reused across hits while it lives, and recreated once it
        /// is flagged for destruction.
        /// </summary>
        public Watchers.FakeCompositeDamageNumber xDamageNumbers;

        //Animation progression
        private int iCounter = 0;

        //Other
        private bool bChillRecolorActive = false; //Used update of color change from chill to remove it

        /// <summary>
        /// Counts action-1 callbacks: the first restarts the current animation, and every later one
        /// switches to the exit animation.
        /// </summary>
        private int iIdleLoops = 0;

        public bool bArcadeModeTrapVersion = false; //If true, does not spawn the ground crack effect.
        /// <summary>
        /// Frames left before the slam's attack registration is withdrawn; a slam sets it to 2 and
        /// Update counts it down.
        /// </summary>
        private int iAttackPhaseRegisterCounter = 0;

        //Network
        private int iClientDelay = 0;

        /// <summary>
        /// Smoke offsets stored by the last slam, already mirrored for Left, which Update matches
        /// against iSmokeSpawnCounter.
        /// </summary>
        private List<Vector2> lv2SavedSmokePositions;
        /// <summary>
        /// Position of the smoke wave; 0 means no sweep, a slam sets it to 1, and each Update
        /// advances it by 10.
        /// </summary>
        private int iSmokeSpawnCounter;
        /// <summary>
        /// True while the parent worm is in stasis; Update and ClientUpdate return at once, and the
        /// enter and exit calls do nothing when the flag already matches.
        /// </summary>
        private bool bOwnerInStasis;

        private int GetDebugVersion() { return 1; }

        /// <summary>
        /// Needs xTransform to exist, because all three boxes attach to it. byDirection is not read
        /// here; the facing is applied later through ChangeDirectionForColliders.
        /// </summary>
        public void SetInfo(Enemy xParentWorm, byte byDirection)
        {
            this.xParentWorm = xParentWorm;
            int initialHeightPos = 0;

            // All three boxes start as 50 by 23 at the tail origin; action 4 later resizes the
            // hitbox and the movement box.
            this.colHitBox = new BoxCollider(50, 23, 0.0f, new Vector2(initialHeightPos, 0f), this.xTransform, 0.0f, xParentWorm);

            this.colHitBox.ibitLayers = Utility.AddIntFlag(xParentWorm.xCollisionComponent.ibitCurrentColliderLayer, (int)Collider.ColliderLayers.EnemyCombat); //Has Enemy Combat but not PC insurance
            // Registered through the worm's collision component; OnDestroy undoes this by
            // unregistering it as a combat collider and also removing it from the worm's hitbox
            // list.
            this.xParentWorm.xCollisionComponent.AddHitboxCollider(this.colHitBox, Collider.ColliderLayers.Enemies);

            //MUST DEACTIVATE ON START
            this.colHitBox.bIsActive = false;
            
            // Registered as a static collider but kept inactive until action 4 gives it a size for
            // the current pose.
            this.colMovementCollider = new BoxCollider(50, 23 , 0.0f, new Vector2(initialHeightPos, 0f), this.xTransform, 10000.0f, xParentWorm);
            Program.game.xCollisionMaster.RegisterStaticCollider(this.colMovementCollider);
            this.colMovementCollider.bIsActive = false;
            this.colMovementCollider.ibitLayers = xParentWorm.xCollisionComponent.ibitCurrentColliderLayer; //Same as Worm Body

            this.colProvisoryCollider = new BoxCollider(50, 23, 0.0f, new Vector2(initialHeightPos, 0f), this.xTransform, 10000.0f, xParentWorm);
            // The mask holds only the unpassable-environment layer, unlike the hitbox and movement
            // box, which copy the worm's layers.
            this.colProvisoryCollider.ibitLayers = Utility.CreateIntMask((int)Collider.ColliderLayers.UnpassableEnvironment);
            Program.game.xCollisionMaster.RegisterStaticCollider(this.colProvisoryCollider);


            // No attack collider is added here; ChangeDirectionForColliders supplies it, so it
            // must run before the first slam reads index 0.
            this.xAttackPhasePlayer = new AttackPhase(this);
            this.xAttackPhasePlayer.xStats.fKnockBack = 40.0f;
            // Copies the worm's ATK once at setup, so later changes to ATK do not reach the tail;
            // Recall's explosion copies this value in turn.
            this.xAttackPhasePlayer.xStats.iBaseDamage = xParentWorm.xBaseStats.iATK;
            this.xAttackPhasePlayer.xStats.fDamageModifier = 1.35f;
            this.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
            this.xAttackPhasePlayer.xStats.iBreakingPower = 5;
            this.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            this.xAttackPhasePlayer.xStats.bKnockbackShieldRedistribution = false;
            this.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            this.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment); //So fire interacts with the tail
        }

        /// <summary>
        /// Server only: spawns a circular explosion at the tail's current position with radius 11,
        /// the tail's combat layers and its base damage, but with knockback 50 instead of the
        /// tail's 40.
        /// </summary>
        public override void Recall()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            _EnemySpells_ArbitraryCircularExplosion xBigCircularAttack = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularDamage, this, this.xTransform.v2Pos, false);
            (xBigCircularAttack.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 11f;
            xBigCircularAttack.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(xParentWorm.xCollisionComponent.ibitCurrentColliderLayer, (int)Collider.ColliderLayers.EnemyCombat);

            xBigCircularAttack.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
            xBigCircularAttack.xAttackPhasePlayer.xStats.iBaseDamage = this.xAttackPhasePlayer.xStats.iBaseDamage;
            xBigCircularAttack.xAttackPhasePlayer.xStats.fKnockBack = 50.0f;
        }

        /// <summary>
        /// Uses the event's first value, compared exactly, as the action code: 0 slam, 1 idle loop,
        /// 2 sink, 3 tear down the part and colliders, 4 resize colliders, 5 dust and server
        /// retarget, 6 queue for recall. Any other value does nothing.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0.0f)
            {
                // The attack counts only during a short window: Update withdraws it when
                // iAttackPhaseRegisterCounter reaches 0, on the second Update after this call.
                this.xAttackPhasePlayer.RegisterCurrent();
                this.iAttackPhaseRegisterCounter = 2; //To unregister
                // Calls this method again as action 4 with value 5, which copies the attack box
                // into the movement box and the hitbox and enables both, so the slam's footprint
                // blocks movement and takes hits.
                this.OnAnimationCallback(new AnimationInstruction(null, new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, new float[] { 4, 5 })));

                Program.game.xCamera.SetShake(35);

                //Draw Smoke
                Vector2 v2ColliderPosiiton = this.xAttackPhasePlayer.lxCurrentColliders[0].WorldPosition; //Good approx. for circle room, will still hit the end before treshold really
                List<Vector2> lv2SmokePositions = null;
                byte byDir = this.xRenderComponent.GetCurrentAnimation().byAnimationDirection;
                // Each stored offset is made relative to the tail by subtracting this threshold;
                // for Right, (55, 60) minus (50, 68) lands at (5, -8) from the tail.
                Vector2 v2Treshold = new Vector2(50, 68); //Treshold
                // Where the ground crack sits relative to the tail; Up keeps this default, and the
                // other directions replace it.
                Vector2 v2EffectOffsets = new Vector2(-2, -30); //Effect Owner Offset
                // A direction other than these four leaves the smoke list null, which skips both
                // the immediate dirt and the later sweep.
                if (byDir == (byte)FacingDirection.Up)
                {
                    lv2SmokePositions = new List<Vector2>()
                    {
                        new Vector2(28, 57),
                        new Vector2(28, 54),
                        new Vector2(29, 50),
                        new Vector2(32, 44),
                        new Vector2(34, 38),
                        new Vector2(36, 32),
                        new Vector2(39, 26),
                        new Vector2(44, 20),
                        new Vector2(49, 17),
                        new Vector2(53, 18),
                        new Vector2(58, 24),
                        new Vector2(61, 29),
                        new Vector2(63, 35),
                        new Vector2(65, 41),
                        new Vector2(67, 46),
                        new Vector2(69, 51),
                        new Vector2(70, 57)
                    };
                }
                else if (byDir == (byte)FacingDirection.Right)
                {
                    v2EffectOffsets = new Vector2(50, 2); //Effect Owner Offset
                    lv2SmokePositions = new List<Vector2>()
                    {
                        new Vector2(55, 60),
                        new Vector2(62, 60),
                        new Vector2(67, 60),
                        new Vector2(72, 60),
                        new Vector2(81, 60),
                        new Vector2(88, 60),
                        new Vector2(99, 60),
                        new Vector2(109, 61),
                        new Vector2(118, 62),
                        new Vector2(125, 64),
                        new Vector2(120, 70),
                        new Vector2(113, 72),
                        new Vector2(107, 73),
                        new Vector2(101, 73),
                        new Vector2(93, 73),
                        new Vector2(85, 73),
                        new Vector2(79, 73),
                        new Vector2(73, 73),
                        new Vector2(63, 73)
                    };
                }
                else if (byDir == (byte)FacingDirection.Down)
                {
                    v2EffectOffsets = new Vector2(-3, 30); //Effect Owner Offset
                    lv2SmokePositions = new List<Vector2>()
                    {
                        new Vector2(34, 81),
                        new Vector2(34, 86),
                        new Vector2(34, 91),
                        new Vector2(35, 99),
                        new Vector2(36, 107),
                        new Vector2(38, 113),
                        new Vector2(42, 119),
                        new Vector2(47, 124),
                        new Vector2(51, 124),
                        new Vector2(53, 121),
                        new Vector2(56, 115),
                        new Vector2(59, 110),
                        new Vector2(60, 104),
                        new Vector2(61, 98),
                        new Vector2(62, 91),
                        new Vector2(63, 83),
                        new Vector2(64, 78)
                    };
                }
                else if (byDir == (byte)FacingDirection.Left)
                {
                    v2EffectOffsets = new Vector2(-50, 2); //Effect Owner Offset
                    lv2SmokePositions = new List<Vector2>()
                    {
                        new Vector2(55, 60),
                        new Vector2(62, 60),
                        new Vector2(67, 60),
                        new Vector2(72, 60),
                        new Vector2(81, 60),
                        new Vector2(88, 60),
                        new Vector2(99, 60),
                        new Vector2(109, 61),
                        new Vector2(118, 62),
                        new Vector2(125, 64),
                        new Vector2(120, 70),
                        new Vector2(113, 72),
                        new Vector2(107, 73),
                        new Vector2(101, 73),
                        new Vector2(93, 73),
                        new Vector2(85, 73),
                        new Vector2(79, 73),
                        new Vector2(73, 73),
                        new Vector2(63, 73)
                    };
                    // Left reuses the Right offsets mirrored on X, and the threshold's X is
                    // negated as well, so (55, 60) becomes (-55, 60) minus (-50, 68), which is
                    // (-5, -8) and mirrors Right's point.
                    for (int i = 0; i < lv2SmokePositions.Count; i++)
                    {
                        lv2SmokePositions[i] = new Vector2(lv2SmokePositions[i].X * -1, lv2SmokePositions[i].Y);
                    }
                    v2Treshold.X = v2Treshold.X * -1;
                }

                if (!this.bArcadeModeTrapVersion)
                {
                    //Flat ground animation
                    SortedAnimated xEffectA = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos + v2EffectOffsets,
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_TailWhipGroundcrack));
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xEffectA.xRenderComponent, 30, 80, xEffectA, 1.0f, 0f));
                }

                if (lv2SmokePositions != null) //Do last because the first sometimes kills the tail and lower nodes are lost
                {
                    // Storing the list and setting the counter to 1 starts the sweep that Update
                    // runs over the following frames.
                    this.lv2SavedSmokePositions = lv2SmokePositions;
                    this.iSmokeSpawnCounter = 1;

                    foreach (Vector2 smokeOffset in lv2SmokePositions)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            Vector2 v2EP = (smokeOffset - v2Treshold + this.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);
                            Vector2 v2Mod = Utility.Normalize(v2EP - v2ColliderPosiiton);
                        }

                        // Spawns one dirt particle per offset, jittered by a random direction
                        // scaled by 5, which flies away from the attack collider's world position
                        // at 2.4 times the normalized direction.
                        Vector2 v2EffectPos = (smokeOffset - v2Treshold + this.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);
                        Vector2 v2Mod2 = Utility.Normalize(v2EffectPos - v2ColliderPosiiton);

                        _Effect_MovingAnimated testEffect3 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2EffectPos,
                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid, v2Mod2 * 2.4f, 35 + (int)(25 * CAS.RandomInVisual.NextDouble()), 10, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1.0f)
            {
                // Post-increment: the first call sees 0 and restarts the current animation once,
                // while the second and later calls see 1 or more and switch away.
                if (iIdleLoops++ < 1)
                {
                    xRenderComponent.SwitchAnimation(xRenderComponent.iActiveAnimation, Animation.CancelOptions.RestartIfPlaying); //Idle loop after total circle
                }
                else
                {
                    // The exit animation's index is 12 plus the current direction byte.
                    xRenderComponent.SwitchAnimation((ushort)(12 + xRenderComponent.GetCurrentAnimation().byAnimationDirection));
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2.0f)
            {
                // Flags the tail for destruction and leaves a hole effect at its position.
                bToBeDestroyed = true;
                //Hole opening effect
                SortedAnimated xEffectC = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos,
                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_TailHole));
                // Only Left switches the hole effect to its animation 1; the other directions keep
                // the default.
                if (this.xRenderComponent.GetCurrentAnimation().byAnimationDirection == (byte)FacingDirection.Left)
                {
                    xEffectC.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3.0f)
            {
                // Tears down the linked part and deactivates all three colliders without
                // unregistering them; OnDestroy does the unregistering.
                if (xPartThatIsThis != null)
                {
                    xPartThatIsThis.Destroy();
                }
                this.colHitBox.bIsActive = false;
                this.colProvisoryCollider.bIsActive = false;
                this.colMovementCollider.bIsActive = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4.0f)
            {
                // The second value picks a pose: 0 gives a 45 by 39 box raised 20, 2 gives 40 by
                // 50 lowered 18, 4 restores the 50 by 23 setup box, and 5 copies attack collider
                // 0. Any other value keeps the current size.
                float fDir = xIns.xEvent.afAlterableValues[1];
                //Size and position depending on direction
                if (fDir == 0f)
                {
                    this.colMovementCollider.iWidth = 45;
                    this.colMovementCollider.iHeight = 39;
                    this.colMovementCollider.xLocalTransform.v2Pos = new Vector2(0, -20);
                }
                else if (fDir == 2f)
                {
                    this.colMovementCollider.iWidth = 40;
                    this.colMovementCollider.iHeight = 50;
                    this.colMovementCollider.xLocalTransform.v2Pos = new Vector2(0, 18);
                }
                else if (fDir == 4f)
                {
                    this.colMovementCollider.iWidth=50;
                    this.colMovementCollider.iHeight=23;
                    this.colMovementCollider.xLocalTransform.v2Pos=new Vector2(0, 0);
                }
                else if (fDir == 5f)
                {
                    // Casts attack collider 0 to BoxCollider; ChangeDirectionForColliders puts a
                    // BoxCollider there.
                    this.colMovementCollider.iWidth = (this.xAttackPhasePlayer.lxCurrentColliders[0] as BoxCollider).iWidth;
                    this.colMovementCollider.iHeight = (this.xAttackPhasePlayer.lxCurrentColliders[0] as BoxCollider).iHeight;
                    this.colMovementCollider.xLocalTransform.v2Pos = (this.xAttackPhasePlayer.lxCurrentColliders[0] as BoxCollider).xLocalTransform.v2Pos;
                }

                //Same also hitbox
                this.colHitBox.iWidth = this.colMovementCollider.iWidth;
                this.colHitBox.iHeight = this.colMovementCollider.iHeight;
                this.colHitBox.xLocalTransform.v2Pos = this.colMovementCollider.xLocalTransform.v2Pos;

                // Both colliders are enabled here even when the value matched no pose.
                this.colMovementCollider.bIsActive = true;
                this.colHitBox.bIsActive = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5.0f)
            {
                //Spawn dust
                for (int i = 0; i < 30; i++)
                {
                    // Next(5) returns 0 to 4, so fade and big particles each come up one time in
                    // five, and mid particles three times in five.
                    SortedAnimated.SortedAnimatedEffects particleEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                    switch (CAS.RandomInVisual.Next(5))
                    {
                        case 0:
                            particleEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                            break;
                        case 1:
                            particleEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big;
                            break;
                        default:
                            particleEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid;
                            break;
                    }

                    // A random direction scaled by a random factor in [0, 1); the same vector sets
                    // both the spawn spread of 15 and the launch speed, which is 1 to 4 times the
                    // vector.
                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();

                    Vector2 v2ShovelPos = this.xTransform.v2Pos + (v2Dir * 15);
                    float rndD = (float)CAS.RandomInVisual.NextDouble();

                    SortedAnimated xEffectD = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2ShovelPos,
                        particleEffect, v2Dir * (1f + ((float)Program.GetTheGame().randomInVisual.NextDouble() * 3f)),
                        35 + (int)(25f * rndD), 10, 0.93f, RenderMaster.SubRenderLayer.BelowSorted));
                    // Particles inherit the tail's virtual height and get an animation speed from
                    // 0.7 to 1.3, tied to the same rndD that sets the 35 to 59 value passed to the
                    // effect.
                    xEffectD.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                    xEffectD.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f + rndD * 0.6f;
                }

                //Do this in last update, only server performs logic
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                // The default facing points at the priority target, and it stands if no candidate
                // passes the test below.
                byte byNewDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPriorityTarget.xTransform.v2Pos - this.xTransform.v2Pos));
                List<WorldActor> lxPossibleTargets = Program.game._Enemy_GetTargetList(xParentWorm.xBehaviour);
                // The priority target is tested first, so it is taken out of the candidate list.
                lxPossibleTargets.Remove(xPriorityTarget);

                //Find target closest on the tail axis
                bool bChoseNewTarget = false;
                Vector2 v2Compare = Utility.Normalize(xPriorityTarget.xTransform.v2Pos - this.xTransform.v2Pos);
                float fError;
                // A target qualifies when FindClosestStraightLine reports an error under 20 and
                // the target is closer than 40 units.
                Utility.FindClosestStraightLine(xPriorityTarget.xTransform.v2Pos, this.xTransform.v2Pos, out fError);
                if (fError < 20 && Vector2.Distance(this.xTransform.v2Pos, xPriorityTarget.xTransform.v2Pos) < 40.0f)
                {
                    bChoseNewTarget = true;
                    // v2Compare is the same direction used for the default, so keeping the
                    // priority target gives the same facing.
                    byNewDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Compare);
                }
                if (!bChoseNewTarget)
                {
                    for (int lis = 0; lis < lxPossibleTargets.Count; lis++)
                    {
                        // The priority target is replaced only by a candidate that passes the
                        // test; after a failed search it is kept.
                        WorldActor xCandidate = lxPossibleTargets[lis];
                        Vector2 v2Compare2 = Utility.Normalize(xCandidate.xTransform.v2Pos - this.xTransform.v2Pos);
                        float fError2;
                        Utility.FindClosestStraightLine(xCandidate.xTransform.v2Pos, this.xTransform.v2Pos, out fError2);
                        if (fError2 < 20 && Vector2.Distance(this.xTransform.v2Pos, xCandidate.xTransform.v2Pos) < 40.0f)
                        {
                            xPriorityTarget = xCandidate;
                            bChoseNewTarget = true;
                            byNewDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Compare2);
                            break;
                        }
                    }
                }

                // Replaces the attack collider with one for the new direction; later code reads
                // index 0.
                ChangeDirectionForColliders(byNewDirection); //NEW Rotational dir.
                // Sends the direction byte so that clients run the same
                // ChangeDirectionForColliders through InstructionsFromServer.
                SendClientInstruction(byNewDirection);
            }
            else if(xIns.xEvent.afAlterableValues[0] == 6.0f)
            {
                // Queues this instance on the entity master's recall list.
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }
        }

        /// <summary>
        /// Rebuilds the single attack box for a facing. Left and Right get a 75 by 28 box placed 40
        /// units to that side and 4 up; Up gets 31 by 50 placed 25 up. Any other byte takes the
        /// vertical branch and is placed 25 down like Down. The animation then switches to 4 plus
        /// the direction.
        /// </summary>
        private void ChangeDirectionForColliders(byte byChosenDir)
        {
            int iWidth, iHeight;
            Vector2 v2PositionOffset;
            if (byChosenDir == (byte)FacingDirection.Right || byChosenDir == (byte)FacingDirection.Left)
            {
                if (byChosenDir == (byte)FacingDirection.Right)
                {
                    v2PositionOffset = new Vector2(40, 4 * -1); //Vertical and horizontal
                }
                else
                {
                    v2PositionOffset = new Vector2(-40, 4 * -1); //Vertical and horizontal
                }
                iWidth = 75; iHeight = 28;
            }
            else
            {
                if (byChosenDir == (byte)FacingDirection.Up)
                {
                    v2PositionOffset = new Vector2(0, -25); //Vertical and horizontal
                }
                else
                {
                    v2PositionOffset = new Vector2(0, 25); //Vertical and horizontal
                }
                iWidth = 31; iHeight = 50;
            }


            // Built on the tail's transform so the box follows the tail, with the same layers as
            // the hitbox.
            BoxCollider colTailNode9 = new BoxCollider(iWidth, iHeight, 0.0f, v2PositionOffset, xTransform, 0.0f, xParentWorm);
            colTailNode9.xOwnerObject = this;
            colTailNode9.xAttackPhase = this.xAttackPhasePlayer;
            colTailNode9.ibitLayers = Utility.AddIntFlag(xParentWorm.xCollisionComponent.ibitCurrentColliderLayer, (int)Collider.ColliderLayers.EnemyCombat); //Has Enemy Combat but not PC insurance
            // Clearing before adding keeps exactly one attack collider, which the readers of index
            // 0 rely on.
            this.xAttackPhasePlayer.lxCurrentColliders.Clear();
            this.xAttackPhasePlayer.lxCurrentColliders.Add(colTailNode9);

            //Change Tail Animation for Up
            xRenderComponent.SwitchAnimation((ushort)(4 + byChosenDir));
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        //Called by parent when in stasis or leaves stasis
        public void OwnerEntersStasis()
        {
            // Repeat calls return early, so sound cues are paused only once.
            if (bOwnerInStasis)
            {
                return;
            }

            Program.game.xSoundSystem.PauseCuesOfEntity(this);
            this.bOwnerInStasis = true;
            // Both render warps go to 0 here and back to 1 on exit.
            this.xRenderComponent.fPersistentTimeWarp = 0.0f;
            this.xRenderComponent.fAnimationTimeWarp = 0.0f;
        }

        /// <summary>
        /// Mirrors OwnerEntersStasis. Restoring the persistent warp to 1 also drops any 0.8 chill
        /// slow until Update applies it again.
        /// </summary>
        public void OwnerExitsStasis()
        {
            if (!bOwnerInStasis)
            {
                return;
            }

            Program.game.xSoundSystem.ResumeCuesOfEntity(this);
            this.bOwnerInStasis = false;
            this.xRenderComponent.fPersistentTimeWarp = 1.0f;
            this.xRenderComponent.fAnimationTimeWarp = 1.0f;
        }

        /// <summary>
        /// Shows a hit on the tail. byDamageNumbers 0 or 2 feeds one composite watcher placed 65
        /// above the tail; 1 spawns a separate gray or crit number for each hit at a random X
        /// offset of -6 to 5 and 12 up; any other value shows nothing. In every case instruction 10
        /// is then sent with the damage and a crit flag of 1 or 0.
        /// </summary>
        public void DealDamage(int iDamage, bool bCrit)
        {
            if (Program.game.xOptions.byDamageNumbers == 0 || Program.game.xOptions.byDamageNumbers == 2)
            {
                if (this.xDamageNumbers == null || this.xDamageNumbers.bToBeDestroyed)
                {
                    this.xDamageNumbers = Program.game._EntityMaster_AddWatcher(new Watchers.FakeCompositeDamageNumber(this.xTransform, this.xRenderComponent)) as Watchers.FakeCompositeDamageNumber;
                }
                this.xDamageNumbers.DamageDealt((byte)(bCrit ? 5 : 0), iDamage);
                this.xDamageNumbers.v2DamageNumberPosOffset = new Vector2(0, -65);
            }
            else if (Program.game.xOptions.byDamageNumbers == 1)
            {
                if (bCrit)
                {
                    Program.game._EffectMaster_AddEffect(new DamageNumbers(this.xTransform.v2Pos + new Vector2(-6 + CAS.RandomInVisual.Next(12), -12), iDamage, false, NoticeNumbers.NumberTileset.OldCritNumbers));
                }
                else
                {
                    Program.game._EffectMaster_AddEffect(new DamageNumbers(this.xTransform.v2Pos + new Vector2(-6 + CAS.RandomInVisual.Next(12), -12), iDamage, false, NoticeNumbers.NumberTileset.OldGrayNumbers));
                }
            }

            SendClientInstruction(10, iDamage, bCrit ? 1 : 0);
        }

        /// <summary>
        /// Instruction 10 replays DealDamage with the sent damage and crit flag, and returns before
        /// the delay is touched. For other IDs a client sets a catch-up delay of 85% of its frame
        /// delay, capped at 10, so 8 frames gives 6. IDs up to 3 are direction bytes and go to
        /// ChangeDirectionForColliders.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 10)
            {
                DealDamage((int)afParams[0], afParams[1] > 0.0f);
                return;
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                this.iClientDelay = Math.Min(10, (int)(CAS.ClientDelayInFrames * 0.85f));
            }

            if (byInstructionID <= 3) //Change Direction
            {
                ChangeDirectionForColliders(byInstructionID);
            }
        }

        /// <summary>
        /// While iClientDelay is positive, each client frame runs an extra render update and a
        /// second Update, so the tail gains one frame per frame; a delay of 6 gains 6 frames over 6
        /// frames.
        /// </summary>
        public override void ClientUpdate()
        {
            if (this.bOwnerInStasis)
            {
                return;
            }

            this.Update();
            if (this.iClientDelay > 0)
            {
                this.iClientDelay -= 1; //Reduce by one each frame.
                this.xRenderComponent.Update();
                this.Update();
            }
        }

        public override void Update()
        {
            if (this.bOwnerInStasis)
            {
                return;
            }

            // iCounter only paces the digging dust to every third tick.
            this.iCounter += 1;

            // Smoke sweep: each call tests 10 counter steps against every stored offset, so the
            // wave advances 10 units per frame.
            if (this.iSmokeSpawnCounter > 0)
            {
                Vector2 v2ColliderPosiiton = this.xAttackPhasePlayer.lxCurrentColliders[0].WorldPosition; //Good approx. for circle room, will still hit the end before treshold really
                byte byDir = this.xRenderComponent.GetCurrentAnimation().byAnimationDirection;
                Vector2 v2Treshold = new Vector2(50, 68); //Treshold
                if (byDir == (byte)FacingDirection.Left)
                {
                    v2Treshold.X = v2Treshold.X * -1;
                }
                // iB sets where the sweep starts. Right and Left match an offset's X (negated for
                // Left) against counter plus 54, Down matches Y against counter plus 80, and Up
                // matches Y against 60 minus counter, so Up's wave moves toward smaller Y.
                int iB = 54;
                if (byDir == (byte)FacingDirection.Up)
                {
                    iB = 60;
                }
                else if (byDir == (byte)FacingDirection.Down)
                {
                    iB = 80;
                }
                // Worked for Right: the first call tries counter values 1 to 10, so X 55 to 64,
                // and fires at the offsets with X 55, 62 and 63; the next call covers 65 to 74.
                // Once the counter passes every stored offset nothing matches, and no smoke
                // spawns.
                for (int i = 0; i < 10; i++)
                {
                    foreach (Vector2 v2SmokeIndexOffset in this.lv2SavedSmokePositions)
                    {
                        bool bSmokeNow = false;
                        if (byDir == (byte)FacingDirection.Right && v2SmokeIndexOffset.X == this.iSmokeSpawnCounter + iB)
                        {
                            bSmokeNow = true;
                        }
                        if (byDir == (byte)FacingDirection.Left && -v2SmokeIndexOffset.X == this.iSmokeSpawnCounter + iB)
                        {
                            bSmokeNow = true;
                        }
                        if (byDir == (byte)FacingDirection.Up && v2SmokeIndexOffset.Y == iB - this.iSmokeSpawnCounter)
                        {
                            bSmokeNow = true;
                        }
                        if (byDir == (byte)FacingDirection.Down && v2SmokeIndexOffset.Y == this.iSmokeSpawnCounter + iB)
                        {
                            bSmokeNow = true;
                        }
                        if (bSmokeNow)
                        {
                            // Each matching offset emits two smoke puffs, jittered by a random
                            // direction scaled by 5, that drift away from the attack collider at
                            // twice the normalized direction with a random spin, and then one
                            // splash.
                            for (int j = 0; j < 2; j++)
                            {
                                Vector2 v2EP = (v2SmokeIndexOffset - v2Treshold + this.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f);
                                Vector2 v2Mod = Utility.Normalize(v2EP - v2ColliderPosiiton);
                                
                                _Effect_MovingAnimated smokeEffect1 = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2EP,
                                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_TailWhipSmoke, v2Mod * 2f, 25, 15, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                                smokeEffect1.fRotationMod = 0.1f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                            }

                            Vector2 v2EffectPos = (v2SmokeIndexOffset - v2Treshold + this.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 1f);
                            Vector2 v2Mod2 = Utility.Normalize(v2EffectPos - v2ColliderPosiiton);

                            int iVerticalPush = 4;
                            if (byDir == (byte)FacingDirection.Up) //Fix intersection
                            {
                                iVerticalPush = 2;
                            }

                            // The splash is pushed 4 units away from the attack collider, or 2 for
                            // Up.
                            v2EffectPos = v2EffectPos + v2Mod2 * iVerticalPush;
                            
                            SortedAnimated secondEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos,
                                SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_TailWhipSplash));

                            if (byDir == (byte)FacingDirection.Left || byDir == (byte)FacingDirection.Right)
                            {
                                // For horizontal slams, a splash above the tail (smaller Y) is
                                // tinted light gray.
                                if (secondEffect.xTransform.v2Pos.Y < this.xTransform.v2Pos.Y)
                                {
                                    secondEffect.xRenderComponent.cColor = Color.LightGray;
                                }
                            }
                        }
                    }
                    this.iSmokeSpawnCounter += 1;
                }
            }

            //Effect Spawn, Direct Owner action frame update
            if (this.xRenderComponent.iActiveAnimation == 0 && this.iCounter % 3 == 0)
            {
                // Every third iCounter tick during animation 0, while the rendered frame is below
                // 7, one dirt particle spawns 5 below the tail within a random spread of 15.
                if (this.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 7) //To end of hole digging animation
                {
                    SortedAnimated.SortedAnimatedEffects particleEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                    switch (CAS.RandomInVisual.Next(2))
                    {
                        case 0:
                            particleEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid;
                            break;
                        case 1:
                            particleEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                            break;
                        default:
                            particleEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big;
                            break;
                    }
                    
                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();

                    Vector2 v2ShovelPos = this.xTransform.v2Pos + new Vector2(0, 5) + (v2Dir * 15);
                    float rndD = (float)CAS.RandomInVisual.NextDouble();

                    SortedAnimated xEffectE = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2ShovelPos,
                        particleEffect, v2Dir * (0.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble() * 1f)),
                        35 + (int)(25f * rndD), 10, 0.93f, RenderMaster.SubRenderLayer.BelowSorted));
                    xEffectE.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;

                    xEffectE.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f + rndD * 0.6f;
                }
            }


            // Counts down the slam's window: from 2, the first Update leaves 1 and the second
            // reaches 0 and unregisters the attack.
            if (iAttackPhaseRegisterCounter > 0)
            {
                if (--iAttackPhaseRegisterCounter == 0)
                {
                    this.xAttackPhasePlayer.UnregisterCurrent();
                }
            }

            // Runs before the chill block, so once chill ends the warp, effect and color are reset
            // only if this tail had applied the chill tint.
            if (this.bChillRecolorActive && !this.xParentWorm.xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Chilled)) //Remove chill recolor effects
            {
                this.bChillRecolorActive = false;
                this.xRenderComponent.fPersistentTimeWarp = 1.0f;
                this.xRenderComponent.ClearEffect();
                this.xRenderComponent.cColor = Color.White;
            }

            if (Program.GetTheGame().bEffectsOn && this.xParentWorm.xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.Chilled))
            {
                Color c2 = new Color(135, 230, 236); 
                float fThreshold = 0.35f;

                // The overlay shader is set only when no effect is present, so a hit flash already
                // in place is kept.
                if (this.xRenderComponent.xEffectWrapper == null)
                {
                    this.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["ColorOverlay_IgnoreShadows"], 3);
                    this.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fThreshold;
                }

                // Hit tint while chilled: iHitEffect over 10 lerps the color toward red and,
                // clamped to 0.35..0.75, sets WhiteGrade. For example 10 gives full red and 0.75,
                // and 2 gives 0.2, which clamps up to 0.35.
                if (this.xParentWorm.iHitEffect > 0)
                {
                    float fGr = this.xParentWorm.iHitEffect / (float)10.0;
                    this.xRenderComponent.cColor = Color.Lerp(c2, Color.Red, fGr);

                    if (fGr > 0.75f)
                    {
                        fGr = 0.75f;
                    }
                    if (fGr < fThreshold)
                    {
                        fGr = fThreshold;
                    }

                    this.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fGr;
                }
                else
                {
                    this.xRenderComponent.cColor = c2;
                }
                this.bChillRecolorActive = true;

                this.xRenderComponent.iEffectTimer = 3;
                // Slows the tail's animation to 0.8 unless the worm has slow immunity; the
                // exit-chill branch above restores 1.
                if (!this.xParentWorm.xBaseStats.bSlowImmunity)
                {
                    this.xRenderComponent.fPersistentTimeWarp = 0.8f;
                }

                // Snowflakes follow the worm's frame count, one every 20 worm updates, spawned
                // inside a 40 by 45 box above the tail.
                if (this.xParentWorm.iFrameUpdates % 20 == 0)
                {
                    Rectangle r1 = new Rectangle((int)(this.xTransform.v2Pos.X - 20), (int)this.xTransform.v2Pos.Y - 45, 40, 45);
                    _Effect_SnowFlakeAnimated snowflakeEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_SnowFlakeAnimated(this.xTransform.v2Pos + Utility.RandomizePositionInsideRectangle(r1, CAS.RandomInVisual),
                        SortedAnimated.SortedAnimatedEffects._StatusEffects_Chilled_SnowFlake, -20f, 0.25f, 75, 0.2f, 30));
                    snowflakeEffect.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                    snowflakeEffect.iFadeBeforeEnd = 25;
                }
            }
            else if (this.xParentWorm.iHitEffect > 0)
            {
                // Normal hits flash: the FlashWhite effect and red color are set once, then
                // WhiteGrade is iHitEffect over 12 capped at 0.75, so 12 gives 0.75 and 6 gives
                // 0.5.
                if (this.xParentWorm.enHitEffectType == Enemy.HitEffectType.Normal)
                {
                    if (this.xRenderComponent.xEffectWrapper == null)
                    {
                        this.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                        this.xRenderComponent.cColor = Color.Red;
                    }
                    float fC = this.xParentWorm.iHitEffect / (float)12.0;
                    if (fC > 0.75f)
                    {
                        fC = 0.75f;
                    }
                    this.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fC;
                }
                else if (this.xParentWorm.enHitEffectType == Enemy.HitEffectType.Electro)
                {
                    // Electro alternates black and white every two steps of iHitEffect: values of
                    // 0 and 1 mod 4 show black, and 2 and 3 show white.
                    if (this.xParentWorm.iHitEffect % 4 < 2)
                    {
                        this.xRenderComponent.cColor = Color.Black;
                    }
                    else
                    {
                        this.xRenderComponent.cColor = Color.White;
                    }
                }
            }
            else
            {
                // With no chill and no hit, the tint and effect are reset every frame.
                this.xRenderComponent.cColor = Color.White;
                this.xRenderComponent.ClearEffect();
            }
        }

        /// <summary>
        /// Only clients apply the transform push; the server returns before it.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            this.xTransform.DoPush(1f);
        }

        /// <summary>
        /// Marks that the tail hit something that has stats; hits without stats leave the flag
        /// unchanged.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                this.bDidHitMonster = true;
            }
        }

        /// <summary>
        /// Releases what SetInfo registered: the hitbox from both the collision master and the
        /// worm's list, the two static colliders and the attack registration, then destroys the
        /// linked part before the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            Program.game.xCollisionMaster.UnregisterCombatCollider(this.colHitBox);
            this.xParentWorm.xCollisionComponent.lxHitboxColliders.Remove(this.colHitBox);

            Program.game.xCollisionMaster.UnregisterCollider(this.colMovementCollider);
            Program.game.xCollisionMaster.UnregisterCollider(this.colProvisoryCollider);

            this.xAttackPhasePlayer.UnregisterCurrent();

            if (xPartThatIsThis != null)
            {
                xPartThatIsThis.Destroy();
            }

            base.OnDestroy();
        }

        public int iDespawnAt = 60;
    }
}
