using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Microsoft.Xna.Framework.Input;


namespace Behaviours
{
    /// <summary>
    /// BirdieAI:
    /// Minor Boss.
    /// -> Will move his feet, gaze around,
    /// -> Will pause and move his neck around with a momentum
    /// -> Pecks with the head at the end of the neck, which follows the neck offsets of the body animation
    /// </summary>
    public class BirdieAI : EnemyBehaviour
    {

        /// <summary>
        /// bCanStasisDespiteUntargetable is raised once here for the enemy's whole life; flight and
        /// flying spawn later set bUntargetable on these same stats.
        /// </summary>
        public BirdieAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            xOwner.xBaseStats.bCanStasisDespiteUntargetable = true;
        }
        public override void MakeAgressive()
        {
            // Raises the range cap from its default of 400 to 1000. GetNewTarget only accepts a
            // candidate whose distance, plus 50 when the candidate is behind the bird, is below
            // this value.
            fFurthestAllowedDistance = 1000;
        }
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            // Locking on at once means the next update already aims at the taunt source;
            // GetNewTarget also returns xTauntSource whenever it is within fAggroDistance, so a
            // later retarget keeps it.
            xPlayerLockedOnto = xTauntSource;
        }
        /// <summary>
        /// Builds a new list with the neck balls in list order followed by the head; the shadow is
        /// not part of it. Callers may change the returned list without touching lxBallz.
        /// </summary>
        public override List<RenderComponent> GetAttachedRendercomponents()
        {
            List<RenderComponent> lxReturn = new List<RenderComponent>();
            for (int i = 0; i < lxBallz.Count; i++)
            {
                lxReturn.Add(lxBallz[i]);
            }
            lxReturn.Add(xRCHead);
            return lxReturn;
        }


        /// <summary>
        /// A flag of 1 in afValues[0] starts a flying spawn toward (afValues[1], afValues[2]); any
        /// other value leaves the normal spawn as it is. In the flying case the array must hold at
        /// least three values.
        /// </summary>
        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            if (afValues[0] == 1)
            {
                FlyingSpawn(new Vector2(afValues[1], afValues[2]));
            }
        }

        /// <summary>
        /// Stores one neck anchor per body animation frame, replacing any list already kept for
        /// that animation number. The update loops index this list with the body's rendered frame,
        /// so it needs an entry for every frame of that animation, and v2GetHeadDif also reads
        /// entry 0.
        /// </summary>
        public void AttachNeckOffsets(ushort iAnimationNumber, params Vector2[] av2OffsetFrames)
        {
            dilv2NeckOffsets[iAnimationNumber] = new List<Vector2>();
            for (int i = 0; i < av2OffsetFrames.Length; i++)
            {
                dilv2NeckOffsets[iAnimationNumber].Add(av2OffsetFrames[i]);
            }
        }

        /// <summary>
        /// Spawns eight pairs of small sand clouds, sixteen effects in all, at the bird's position.
        /// Each pair shares one direction: v2MidPoint plus a random unit vector scaled by 0.3, then
        /// normalized. For example (-0.6, -0.4) throws the clouds toward smaller X and more
        /// negative Y, with a little random spread.
        /// </summary>
        private void CreateSandEffect(Vector2 v2MidPoint)
        {
            Random rand = Program.GetTheGame().randomInVisual;
            float fRand = 0;

            for (int i = 0; i < 8; i++)
            {
                Vector2 v2RandomOffset = (v2MidPoint + Utility.RandomizeVector2Direction(rand) * 0.3f) / 2;
                v2RandomOffset.Normalize();
                // fRand is shared by both clouds of a pair, so they live equally long: 25 +
                // (int)(10 * fRand) gives 25 to 34 ticks, while each cloud draws its own speed
                // between 1.5 and 5.5.
                fRand = (float)rand.NextDouble();
                _Effect_MovingAnimated effx = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                                       xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_SandCloudSmall01, v2RandomOffset * (1.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 4), 25 + (int)(10 * fRand), 10, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                // Adds the owner's virtual height so the cloud starts at the same height as the
                // body.
                effx.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                (effx.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                // Random spin between -0.25 and 0.25.
                effx.fRotationMod = (float)rand.NextDouble() * 0.5f - 0.25f;

                effx = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                                       xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_SandCloudSmall02, v2RandomOffset * (1.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 4), 25 + (int)(10 * fRand), 10, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                effx.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                (effx.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                effx.fRotationMod = (float)rand.NextDouble() * 0.5f - 0.25f;
            }
        }

        /// <summary>
        /// Returns whether the bird faces the side its aim point is on. With no target it returns
        /// true, so callers treat having no target as already facing. byAnimationDirection 1 faces
        /// larger X and 3 faces smaller X; an equal X, or any other direction value, returns false.
        /// </summary>
        public bool FacingTarget()
        {
            if (xPlayerLockedOnto == null)
                return true;
            Vector2 v2Target = xPlayerLockedOnto.GetBelievedPosition(0.4f);
            // While a walking path exists its first node replaces the target as the aim point, so
            // a path that leads back behind the bird reads as not facing even when the player is
            // ahead.
            if (lxPath != null)
                if (lxPath.Count > 0)
                {
                    v2Target = lxPath[0].v2Position;
                }
            if ((xOwner.byAnimationDirection == 1 && v2Target.X > xOwner.xTransform.v2Pos.X ||
               xOwner.byAnimationDirection == 3 && v2Target.X < xOwner.xTransform.v2Pos.X))

                return true;


            return false;
        }
        /// <summary>
        /// Starts the drop-in entrance: every collider group is switched off, the bird is
        /// untargetable and it flies at speed 2 toward v2TargetLocation. OnUpdate's
        /// Flying/FlyingSpawn branch steers it there, switches the movement colliders back on when
        /// landing begins, and lands through body animations 16 and 17.
        /// </summary>
        public void FlyingSpawn(Vector2 v2TargetLocation)
        {
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            enCurrentAction = BirdieAction.FlyingSpawn;
            v2FlyToPosition = v2TargetLocation;
            // Body animation 14 with head 2 is used when the destination lies at larger X,
            // otherwise 15 with head 6; the landing later switches to the animation numbered two
            // higher.
            if (xOwner.xTransform.v2Pos.X < v2TargetLocation.X)
            { xOwner.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.IgnoreIfPlaying); xRCHead.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying); }
            else
            { xOwner.xRenderComponent.SwitchAnimation(15, Animation.CancelOptions.IgnoreIfPlaying); xRCHead.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying); }

            xOwner.xBaseStats.bUntargetable = true;


            // While airborne, OnUpdate lifts the body by iFlyHeightMeister/8 and counts it down
            // each tick, so 22 gives 22/8 + 21/8 + ... + 1/8 = 31.625 pixels of rise over 22
            // ticks.
            iFlyHeightMeister = 22;
            bPrepareLand = false;

            xOwner.xBaseStats.fMovementSpeed = 2.0f;
            // The fade-in works on the body's render component; OnUpdate copies that alpha to the
            // head and neck balls every tick, so the whole bird fades in together.
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xOwner.xRenderComponent, 60, 1, 0, 0), true);


        }
        /// <summary>
        /// Starts the death sequence. Setting iKillCounter to 1 makes OnUpdate and OnClientUpdate
        /// skip all behaviour and run the timed removal of head, neck and body instead. The body
        /// animation is frozen with a time warp of 0, colliders are switched off and any live peck
        /// or sand-kick hitbox is unregistered.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            Program.game.xRenderMaster.UnregisterRenderComponenent(xRCShadow);
            // Head death animation 100 is used when facing larger X and 102 otherwise; numbers of
            // 100 and above are what the peck-ending code checks for before it swaps the head to a
            // relaxed pose.
            if (xOwner.byAnimationDirection == 1)
            { SwitchHeadAnimation(100); }
            else
            { SwitchHeadAnimation(102); }
            xOwner.xRenderComponent.fAnimationTimeWarp = 0;
            Program.GetTheGame().xSoundSystem.PlayCue("Pecco_Death", xOwner, true, false);
            iKillCounter = 1;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            if (xPeckAttackPhase != null)
            {
                xPeckAttackPhase.UnregisterCurrent();
            }
        }
        /// <summary>
        /// If the locked target leaves while a peck is in progress, the peck is cut short the same
        /// way a finished combo ends: ChillinSoon for 60 ticks, no further sub-pecks, a chilling
        /// notice to clients and the head sent back. Any other state is left alone before the base
        /// call.
        /// </summary>
        public override void PlayerRemovedFromPlay(WorldActor xActor)
        {
            if (this.xPlayerLockedOnto == xActor)
                if (enCurrentAction == BirdieAction.InPeck)
                {
                    enCurrentAction = BirdieAction.ChillinSoon;
                    this.iNextHardUpdate = 60;
                    this.iSubPecks = 0;
                    this.SendClientInstruction((byte)BirdieInstr.EnemyToChilling);
                    // Head animations 16 plus the head's direction are the relaxed poses; a head
                    // already in a death animation (100 and above) is not replaced.
                    if (xRCHead.iActiveAnimation < 100)
                        SwitchHeadAnimation((ushort)(16 + xRCHead.GetCurrentAnimation().byAnimationDirection));
                    // The head is pushed at step 6 toward (-v2RelaxedHeadOffset.X,
                    // v2RelaxedHeadOffset.Y), which is (-32, -32) with the default offset.
                    v2HeadMoveDir = Vector2.Normalize(new Vector2(-v2RelaxedHeadOffset.X, v2RelaxedHeadOffset.Y) - xRCHead.v2OffsetRenderPos) * 6;
                }
            base.PlayerRemovedFromPlay(xActor);
        }
        /// <summary>
        /// Moves the body by v2MoveDir times movement speed, but only while the body plays an
        /// animation numbered 7 or lower and its rendered frame is within 1 to 5 as
        /// Utility.IsWithinRange defines it, so movement happens only on those frames.
        /// </summary>
        public void Move(Vector2 v2MoveDir)
        {
            if (xOwner.xRenderComponent.GetCurrentAnimation().iID > 7)
                return;
            int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

            if (Utility.IsWithinRange(iFrame, 1, 5))
                xOwner.xTransform.v2Pos += v2MoveDir * xOwner.xBaseStats.fMovementSpeed;
        }

        /// <summary>
        /// Reacts to this bird's own attacks landing. An unshielded hit shows an impact spark; a
        /// shielded hit with a perfect-guard bonus stops any peck combo and delays the next idle
        /// decision by 120 - 15 per player, for example 90 ticks with two players.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!(xAtColData.bShielded))
            {
                if (Program.GetTheGame().bEffectsOn)
                {
                    IEffect xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    // The spark takes the victim's transform with a 10-pixel upward render offset,
                    // so it is drawn relative to the victim.
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else
            {
                if (xBaseStats.iPerfectGuardBonus > 0)
                {
                    enCurrentAction = BirdieAction.Chillin;
                    iSubPecks = 0;
                    this.iNextHardUpdate = 120 - 15 * Program.GetTheGame().dixPlayers.Count;
                }
            }
        }

        /// <summary>
        /// Bursts iFeathers brown feathers from a world position. Each gets a random direction from
        /// the square -1..1 (an exact zero falls back to (1, 0) before normalizing), a speed of 1.5
        /// to 3.5, and from one shared draw a life of 35 to 59 ticks and an animation speed of 0.7
        /// to 1.3. Unlike the overload without arguments it does not check bEffectsOn.
        /// </summary>
        public void AddHitEffect(Vector2 v2Origin, int iFeathers)
        {
            Random rand = Program.GetTheGame().randomInVisual;
            for (int i = 0; i < iFeathers; i++)
            {
                Vector2 v2RandomOffset = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);
                if (v2RandomOffset == Vector2.Zero)
                    v2RandomOffset = new Vector2(1, 0);
                v2RandomOffset.Normalize();
                SortedAnimated.SortedAnimatedEffects soef;
                soef = SortedAnimated.SortedAnimatedEffects._HitEffect_BrownFeatherParticle;

                float fRandom = (float)rand.NextDouble();
                SortedAnimated effx = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                                       v2Origin, soef, v2RandomOffset * (1.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fRandom), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                effx.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                (effx.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fRandom * 0.6f;
            }
        }
        /// <summary>
        /// Throws three slower feathers (speed 0.5 to 2.5) from 3 pixels above the bird's position
        /// on each hit taken; nothing is spawned when effects are turned off.
        /// </summary>
        public void AddHitEffect()
        {
            if (!(Program.GetTheGame().bEffectsOn))
                return;
            Random rand = Program.GetTheGame().randomInVisual;
            Vector2 v2Origin = xOwner.xTransform.v2Pos + new Vector2(0, -3);
            for (int i = 0; i < 3; i++)
            {

                Vector2 v2RandomOffset = new Vector2(-1 + (float)rand.NextDouble() * 2, -1 + (float)rand.NextDouble() * 2);
                if (v2RandomOffset == Vector2.Zero)
                    v2RandomOffset = new Vector2(1, 0);
                v2RandomOffset.Normalize();
                SortedAnimated.SortedAnimatedEffects soef;
                soef = SortedAnimated.SortedAnimatedEffects._HitEffect_BrownFeatherParticle;

                float fRandom = (float)rand.NextDouble();
                SortedAnimated effx = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                                        v2Origin, soef, v2RandomOffset * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fRandom), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                effx.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                (effx.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fRandom * 0.6f;
            }
        }

        /// <summary>
        /// Replays the transitions that the AI announces through SendClientInstruction. The byte is
        /// cast back to BirdieInstr, so both sides rely on the enum's declared order. afParams
        /// holds a head animation for SwitchHead, a head step for EnemyToGenericAtt_StartPeckAnim,
        /// an owner-relative target for StartPeck, 0 or 1 for Turn and a destination for
        /// FlyingSpawn.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            BirdieInstr enInstruction = (BirdieInstr)byInstructionID;
            if (enInstruction == BirdieInstr.SwitchHead)
            {
                xRCHead.SwitchAnimation((ushort)afParams[0], Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (enInstruction == BirdieInstr.EnemyToGenericAtt_StartPeckAnim)
            {
                // The head step arrives already computed by GoPeck, so the receiving side does not
                // derive it from its own view of the target.
                v2HeadMoveDir = new Vector2(afParams[0], afParams[1]);
                enCurrentAction = BirdieAction.GoingForNormalAttack;
            }
            else if (enInstruction == BirdieInstr.StartPeck)
            {
                // Runs the same Peck overload the sender ran, which sets the head step, head
                // animation and peck target; OnClientUpdate's InPeck branch then finishes the
                // strike.
                Peck(new Vector2(afParams[0], afParams[1]));
            }
            else if (enInstruction == BirdieInstr.Turn)
            {
                // Movement speed becomes 1 + 0.2 per base difficulty, for example 1.4 at
                // difficulty 2, the same value End Flight sets. Turn value 0 plays animation 4,
                // the turn from larger-X facing, and 1 plays animation 5.
                this.xOwner.xBaseStats.fMovementSpeed = 1 + 0.2f * GameSessionData.iBaseDifficulty;
                if (afParams[0] == 0)
                {
                    enCurrentAction = BirdieAction.Turning;
                    xOwner.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (afParams[0] == 1)
                {
                    enCurrentAction = BirdieAction.Turning;
                    xOwner.xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (enInstruction == BirdieInstr.EnemyToChilling)
            {
                // Ends with the same speed End Flight sets, 1 + 0.2 per difficulty, and sends the
                // head back toward (-32, -32) with the default relaxed offset at step 6.
                xOwner.xBaseStats.fMovementSpeed = 2;
                v2HeadMoveDir = Vector2.Normalize(new Vector2(-v2RelaxedHeadOffset.X, v2RelaxedHeadOffset.Y) - xRCHead.v2OffsetRenderPos) * 6;
                enCurrentAction = BirdieAction.Chillin;
                xOwner.xBaseStats.fMovementSpeed = 1 + 0.2f * GameSessionData.iBaseDifficulty;
            }
            else if (enInstruction == BirdieInstr.PrepareFlight)
            {
                // Mirrors Start Flight: speed 2 and a 22-step lift counter that OnClientUpdate
                // spends while body animation 14 or 15 plays.
                xOwner.xBaseStats.fMovementSpeed = 2;
                iFlyHeightMeister = 22;
                enCurrentAction = BirdieAction.Flying;

            }
            else if (enInstruction == BirdieInstr.StartFlightLand)
            {
                // 60 only needs to be above zero: OnClientUpdate's landing branch for animations
                // 16 and 17 runs while the counter is positive and lowers the body 1.2 pixels per
                // tick until it is back at 0.
                iFlyHeightMeister = 60;

            }
            else if (enInstruction == BirdieInstr.FlyingSpawn)
            {
                FlyingSpawn(new Vector2(afParams[0], afParams[1]));
            }

        }

        /// <summary>
        /// Changes the head animation locally and sends the same number as SwitchHead, so every
        /// head change made through this method reaches the other side.
        /// </summary>
        public void SwitchHeadAnimation(ushort iAnim)
        {
            xRCHead.SwitchAnimation(iAnim, Animation.CancelOptions.IgnoreIfPlaying);
            SendClientInstruction((byte)BirdieInstr.SwitchHead, iAnim);
        }
        /// <summary>
        /// Each hit adds 60 aggression and throws three feathers. Outside flight, the non-client
        /// side with a target may launch a flight toward it: aggression above 300, the target more
        /// than 120 away and FacingTarget true. With no target, an attack whose true owner is a
        /// player makes that player the target.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            this.iAgressionCounter += 60;

            AddHitEffect();
            base.OnHitByAttack(xAtColData, xAtPhase);
            if (enCurrentAction == BirdieAction.Flying)
                return;

            // Clients stop after the feathers and base handling; flight and target choice are
            // decided only on the other side.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (xPlayerLockedOnto != null)
                {
                    // Aggression climbs by 1 per tick and 60 per hit, and each GoPeck takes 60
                    // back; five quick hits from 0 reach exactly 300, which does not yet pass this
                    // test.
                    if (iAgressionCounter > 300 && Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos) > 120 && FacingTarget())
                    { 
                        v2FlyToPosition = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                        // The landing spot is 20 pixels toward smaller Y from the target's
                        // believed position.
                        v2FlyToPosition.Y -= 20;
                        
                        
                        // FacingTarget may have compared against a path node, so when facing
                        // larger X the destination itself must also lie at larger X; the other
                        // facing takes off without this check. Animation 12 or 13 is the take-off,
                        // and animation callback 2 later applies the untargetable and collider
                        // changes.
                        if (xOwner.byAnimationDirection == 1)
                        {
                            if (v2FlyToPosition.X > xOwner.xTransform.v2Pos.X)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                                SwitchHeadAnimation(2);
                                enCurrentAction = BirdieAction.Flying;
                                return;
                            }
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                            SwitchHeadAnimation(6);
                            enCurrentAction = BirdieAction.Flying;
                            return;
                        }
                    }
                }
                else
                {
                    // Only a player true owner is taken; hits traced back to other entity types
                    // leave the bird without a target.
                    if (xAtPhase.xOwner.GetTrueOwner().enEntityType == IEntity.EntityType.Player)
                        xPlayerLockedOnto = xAtPhase.xOwner.GetTrueOwner() as WorldActor;
                }
            }
        }
        private void GoFly()
        {

        }

        /// <summary>
        /// Animation events carry a code in afAlterableValues[0]: 0 aims and fires a peck, 1 starts
        /// a wind-up, 2 starts flight, 3 ends flight, 4 marks touchdown and 5 drives the sand kick,
        /// where afAlterableValues[1] picks the first kick (0), the second (1) or the end (2).
        /// Clients play only the sounds, sand, shadow and height reset, then return before any
        /// decision or hitbox code.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (xIns.xEvent.afAlterableValues[0] == 5)
                {
                    float fAtt = xIns.xEvent.afAlterableValues[1];
                    // On clients any local attack phase is dropped for every kick value.
                    if (xPeckAttackPhase != null)
                    {
                        xPeckAttackPhase.UnregisterCurrent();
                        xPeckAttackPhase = null;
                    }


                    if (fAtt == 0)
                    {

                        Program.game.xSoundSystem.PlayCue("Pecco_BackAttackFirst", xOwner);
                        Vector2 v2Spawn = new Vector2(-12, -7);
                        Vector2 v2Spawn2 = new Vector2(-22, -3);
                        // Facing smaller X (direction 3) throws the sand toward larger X; the
                        // first kick throws it toward negative Y, the second toward positive Y.
                        if (xOwner.byAnimationDirection == 3)
                        {
                            v2Spawn.X *= -1;
                            v2Spawn2.X *= -1;
                            CreateSandEffect(new Vector2(0.6f, -0.4f));
                            CreateSandEffect(new Vector2(0.8f, -0.2f));
                        }
                        else
                        {
                            CreateSandEffect(new Vector2(-0.6f, -0.4f));
                            CreateSandEffect(new Vector2(-0.8f, -0.2f));
                        }

                    }
                    else if (fAtt == 1)
                    {
                        Program.game.xSoundSystem.PlayCue("Pecco_BackAttackSecond", xOwner);
                        Vector2 v2Spawn = new Vector2(-12, 7);
                        Vector2 v2Spawn2 = new Vector2(-22, 3);
                        if (xOwner.byAnimationDirection == 3)
                        {
                            v2Spawn.X *= -1;
                            v2Spawn2.X *= -1;
                            CreateSandEffect(new Vector2(0.6f, 0.4f));
                            CreateSandEffect(new Vector2(0.8f, 0.2f));
                        }
                        else
                        {
                            CreateSandEffect(new Vector2(-0.6f, 0.4f));
                            CreateSandEffect(new Vector2(-0.8f, 0.2f));
                        }
                    }
                }
                else
                {
                    // Touchdown removes the shadow and puts the body back at ground height; code 2
                    // shows the shadow when flight begins.
                    if (xIns.xEvent.afAlterableValues[0] == 4)
                    {
                        Program.game.xRenderMaster.UnregisterRenderComponenent(xRCShadow);
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    }
                    else if (xIns.xEvent.afAlterableValues[0] == 2)
                    {
                        Program.game.xRenderMaster.RegisterBelowSorted(xRCShadow);
                    }
                }
                return;
            }

            if (xIns.xEvent.afAlterableValues[0] == 0) // Peck Callback
            {
                // Peck() is the aiming half of the strike; it ends by calling Peck(Vector2), which
                // also tells clients.
                Peck();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1) //BirdPeckcallback
            {
                GoPeck();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2) //Start Flight
            {
                // Start Flight makes the bird untargetable, lets it pass through movement
                // colliders and removes its combat colliders. Pending sub-pecks are cleared, the
                // next idle decision is pushed 300 ticks away, and the lift counter and speed
                // match FlyingSpawn before clients are told with PrepareFlight.
                xOwner.xBaseStats.bUntargetable = true;
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                enCurrentAction = BirdieAction.Flying;
                iSubPecks = 0;
                this.iNextHardUpdate = 300;
                iFlyHeightMeister = 22;
                bPrepareLand = false;
                xOwner.xBaseStats.fMovementSpeed = 2.0f;
                SendClientInstruction((byte)BirdieInstr.PrepareFlight, 0);
                Program.game.xRenderMaster.RegisterBelowSorted(xRCShadow);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3) //End Flight
            {
                // End Flight restores targeting, solid movement, combat colliders and walking
                // speed 1 + 0.2 per difficulty. A bird that lands facing away starts turning
                // (animation 4 or 5, sent as Turn 0 or 1); otherwise it returns to idle animation
                // 0 or 1 and clients get EnemyToChilling.
                xOwner.xBaseStats.bUntargetable = false;
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                enCurrentAction = BirdieAction.Chillin;
                xOwner.xBaseStats.fMovementSpeed = 1 + 0.2f * GameSessionData.iBaseDifficulty;
                if (!FacingTarget())
                {
                    if (xOwner.byAnimationDirection == 1)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                        enCurrentAction = BirdieAction.Turning;
                        SendClientInstruction((byte)BirdieInstr.Turn, 0);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
                        enCurrentAction = BirdieAction.Turning;
                        SendClientInstruction((byte)BirdieInstr.Turn, 1);
                    }
                }
                else
                {
                    if (xOwner.byAnimationDirection == 1)
                        xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                    else
                        xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    SendClientInstruction((byte)BirdieInstr.EnemyToChilling);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                // Touchdown stops the flight drift, which OnUpdate keeps applying every tick while
                // it is non-zero, and resets the height offset.
                v2RandMoveDir = Vector2.Zero;
                xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                Program.game.xRenderMaster.UnregisterRenderComponenent(xRCShadow);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                // Kick value 2 ends the kick by dropping its hitbox; the state cleanup in OnUpdate
                // also drops it once the state leaves SandKick and InPeck.
                float fAtt = xIns.xEvent.afAlterableValues[1];
                if (fAtt == 2 && xPeckAttackPhase != null)
                {
                    xPeckAttackPhase.UnregisterCurrent();
                    xPeckAttackPhase = null;
                }
                if (fAtt == 0)
                {
                    Program.game.xSoundSystem.PlayCue("Pecco_BackAttackFirst", xOwner);
                    // The first kick uses two 12-pixel spheres at (-12, -7) and (-22, -3) from the
                    // body, behind it and toward negative Y when facing larger X; direction 3
                    // flips X so they stay behind. While in SandKick, OnUpdate slides both outward
                    // each tick.
                    Vector2 v2Spawn = new Vector2(-12, -7);
                    Vector2 v2Spawn2 = new Vector2(-22, -3);
                    if (xOwner.byAnimationDirection == 3)
                    {
                        v2Spawn.X *= -1; v2Spawn2.X *= -1;
                        CreateSandEffect(new Vector2(0.6f, -0.4f));
                        CreateSandEffect(new Vector2(0.8f, -0.2f));
                    }
                    else
                    {
                        CreateSandEffect(new Vector2(-0.6f, -0.4f));
                        CreateSandEffect(new Vector2(-0.8f, -0.2f));
                    }
                    // The phase hits players and dynamic environment for 15 plus the owner's base
                    // attack, with knockback 15 and breaking power 5. It is stored in
                    // xPeckAttackPhase, the same field the beak hitbox uses.
                    xPeckAttackPhase = new SoG.AttackPhase(xOwner);
                    xPeckAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                    xPeckAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                    SphereCollider xSPC = new SphereCollider(12f, v2Spawn, xOwner.xTransform, 10000, xOwner);
                    xPeckAttackPhase.lxCurrentColliders.Add(xSPC);
                    xSPC = new SphereCollider(12f, v2Spawn2, xOwner.xTransform, 10000, xOwner);
                    xPeckAttackPhase.lxCurrentColliders.Add(xSPC);
                    xSPC.xAttackPhase = xPeckAttackPhase;
                    xPeckAttackPhase.xStats.iBreakingPower = 5;
                    xPeckAttackPhase.xStats.fKnockBack = 15;
                    xPeckAttackPhase.xStats.iBaseDamage = 15 + xOwner.xBaseStats.iBaseATK;
                    xPeckAttackPhase.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
                    xPeckAttackPhase.xStats.enAttackType = AttackStats.Type.Physical;
                    xPeckAttackPhase.xStats.bKnockbackShieldRedistribution = false;
                    xPeckAttackPhase.RegisterCurrent();
                }
                else if (fAtt == 1)
                {
                    Program.game.xSoundSystem.PlayCue("Pecco_BackAttackSecond", xOwner);
                    // The second kick has the same layout with Y flipped, (-12, 7) and (-22, 3),
                    // so it reaches behind and toward positive Y.
                    Vector2 v2Spawn = new Vector2(-12, 7);
                    Vector2 v2Spawn2 = new Vector2(-22, 3);
                    if (xOwner.byAnimationDirection == 3)
                    {
                        v2Spawn.X *= -1; v2Spawn2.X *= -1;
                        CreateSandEffect(new Vector2(0.6f, 0.4f));
                        CreateSandEffect(new Vector2(0.8f, 0.2f));
                    }
                    else
                    {
                        CreateSandEffect(new Vector2(-0.6f, 0.4f));
                        CreateSandEffect(new Vector2(-0.8f, 0.2f));
                    }
                    xPeckAttackPhase = new SoG.AttackPhase(xOwner);
                    xPeckAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                    xPeckAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                    SphereCollider xSPC = new SphereCollider(12f, v2Spawn, xOwner.xTransform, 10000, xOwner);
                    xPeckAttackPhase.lxCurrentColliders.Add(xSPC);
                    xSPC = new SphereCollider(12f, v2Spawn2, xOwner.xTransform, 10000, xOwner);
                    xPeckAttackPhase.lxCurrentColliders.Add(xSPC);
                    xSPC.xAttackPhase = xPeckAttackPhase;
                    xPeckAttackPhase.xStats.iBreakingPower = 5;
                    xPeckAttackPhase.xStats.fKnockBack = 15;
                    xPeckAttackPhase.xStats.iBaseDamage = 15 + xOwner.xBaseStats.iBaseATK;
                    xPeckAttackPhase.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
                    xPeckAttackPhase.xStats.enAttackType = AttackStats.Type.Physical;
                    xPeckAttackPhase.xStats.bKnockbackShieldRedistribution = false;
                    xPeckAttackPhase.RegisterCurrent();
                }
            }
        }

        /// <summary>
        /// Chooses where the strike lands once the wind-up ends; only the non-client side decides.
        /// The default aim is 60 pixels straight ahead. A chase aim is used when the target is
        /// still ahead and on the same vertical side (above or not) as at wind-up. If the target is
        /// now behind, the peck is cancelled into ChillinSoon for 20 ticks.
        /// </summary>
        public void Peck()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            bool bChase = false;
            Vector2 v2ChaseOffset = new Vector2(60 * LookingDirMod(), 0);
            if (xPlayerLockedOnto != null)
            {
                // bPickUp is true when the target is more than 15 pixels toward smaller Y, or
                // toward smaller Y at all within 30 pixels horizontally; GoPeck stored the same
                // test in bPickUpNext at wind-up.
                bool bPickUp = xPlayerLockedOnto.GetBelievedPosition(0.4f).Y < xOwner.xTransform.v2Pos.Y - 15 ||
                           MathHelper.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f).X, xOwner.xTransform.v2Pos.X) < 30 && xPlayerLockedOnto.GetBelievedPosition(0.4f).Y < xOwner.xTransform.v2Pos.Y;
                bool bCanSee = (xOwner.byAnimationDirection == 1 && xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X ||
                               xOwner.byAnimationDirection == 3 && xOwner.xTransform.v2Pos.X > xPlayerLockedOnto.GetBelievedPosition(0.4f).X);
                if (xPlayerLockedOnto != null)
                {
                    if (bPickUpNext == bPickUp && bCanSee)
                    {
                        if (Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos) < 100)
                        {
                            // Within 100 pixels the aim is halfway between the wind-up position
                            // and the current one, relative to the body: a wind-up aim 30 ahead
                            // and a target now at (40, 10) give (35, 5). Farther away it is 75
                            // pixels toward the target.
                            v2ChaseOffset = (v2AimAtPeckBuildUp + xPlayerLockedOnto.GetBelievedPosition(0.4f)) / 2 - xOwner.xTransform.v2Pos;
                        }
                        else
                        {
                            v2ChaseOffset = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos) * 75;
                        }
                        bChase = true;
                    }
                }
                // A target behind cancels the peck: body animation 6 or 7, the head back to a
                // relaxed pose if it was in a peck pose (above 7), and no further sub-pecks.
                if (!bCanSee)
                {
                    if (xOwner.byAnimationDirection == 1)
                    {
                        enCurrentAction = BirdieAction.ChillinSoon;
                        xOwner.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
                        if (xRCHead.iActiveAnimation > 7)
                            SwitchHeadAnimation((ushort)(xRCHead.GetCurrentAnimation().byAnimationDirection + 16));
                        this.iNextHardUpdate = 20;
                        iSubPecks = 0;
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                        enCurrentAction = BirdieAction.ChillinSoon;
                        if (xRCHead.iActiveAnimation > 7)
                            SwitchHeadAnimation((ushort)(xRCHead.GetCurrentAnimation().byAnimationDirection + 16));
                        this.iNextHardUpdate = 20;
                        iSubPecks = 0;
                    }
                    SendClientInstruction((byte)BirdieInstr.EnemyToChilling);
                    return;
                }
            }
            // Without a chase aim this strike is the last of the combo.
            if (!bChase)
            {
                iSubPecks = 0;
            }

            // The look index picks v2Left, the head-to-beak offset subtracted from the aim so the
            // beak tip rather than the head origin reaches it. Index 2 keeps the default (14, 20):
            // continuing the example, (35, 5) - (14, 20) = (21, -15).
            byte byLook = byGetLookAt(v2ChaseOffset);
            Vector2 v2Left = new Vector2(14, 20);
            this.iPeckCountdown = 1;
            // Index 0 only occurs with a locked target, because byGetLookAt returns 2 or 6 without
            // one. If the aim is not at least 50 pixels toward negative Y after the offset, it is
            // replaced by 55 pixels toward the target.
            if (byLook == 0)
            {
                v2Left = new Vector2(0, -3);
                if ((v2ChaseOffset - v2Left).Y > -50)
                {
                    v2ChaseOffset = Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos) * 55;
                    this.iPeckCountdown = 1;
                }
            }
            else if (byLook == 1)
            {
                v2Left = new Vector2(16, 15);
            }
            else if (byLook == 3)
            {
                v2Left = new Vector2(11, 16);
            }
            else if (byLook == 4)
            {
                v2Left = new Vector2(0, 17);
            }
            else if (byLook == 5)
            {
                v2Left = new Vector2(-11, 16);
            }
            else if (byLook == 6)
            {
                v2Left = new Vector2(-14, 20);
            }
            else if (byLook == 7)
            {
                v2Left = new Vector2(-16, 15);
            }
            Peck(v2ChaseOffset - v2Left);
        }
        /// <summary>
        /// Starts the strike toward v2Target, an offset from the bird's position in the same space
        /// as the head's render offset. The head step is 12 units, times fHeadSpeed 0.6 gives 7.2
        /// pixels per tick, and the head plays peck pose 8 plus the look index. Clients run this
        /// same method from StartPeck with a step 1.075 times larger, 7.74 pixels.
        /// </summary>
        public void Peck(Vector2 v2Target)
        {
            // Announced first, so clients receive the same target this method then uses.
            SendClientInstruction((byte)BirdieInstr.StartPeck, v2Target.X, v2Target.Y);
            enCurrentAction = BirdieAction.InPeck;
            byte byLook = byGetLookAt(v2Target);
            // v2RelaxedPos is here the vector from the head's current offset to the target; when
            // it is zero the previous head step is kept.
            Vector2 v2RelaxedPos = v2Target - this.xRCHead.v2OffsetRenderPos;
            float fDist = v2RelaxedPos.Length();
            if (v2RelaxedPos != Vector2.Zero)
            {
                v2RelaxedPos.Normalize();
                v2HeadMoveDir = v2RelaxedPos * 12;
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    v2HeadMoveDir *= 1.075f;
                }
            }
            xRCHead.SwitchAnimation((ushort)(byLook + 8), Animation.CancelOptions.IgnoreIfPlaying);
            v2PeckTarget = v2Target;
        }
        /// <summary>
        /// Returns the beak tip's offset from the head origin for the head animation's direction;
        /// directions not listed, including 2, use (14, 20). The update loops add it to the head
        /// position to place xBeakTransform, where the peck hitbox and the peck and hole effects
        /// appear.
        /// </summary>
        public Vector2 BeakOffset()
        {


            byte byAnimationDir = xRCHead.GetCurrentAnimation().byAnimationDirection;
            Vector2 v2Left = new Vector2(14, 20);
            if (byAnimationDir == 0)
            {
                v2Left = new Vector2(0, 6);
            }
            else if (byAnimationDir == 1)
            {
                v2Left = new Vector2(16, 7);
            }
            else if (byAnimationDir == 3)
            {
                v2Left = new Vector2(11, 16);
            }
            else if (byAnimationDir == 4)
            {
                v2Left = new Vector2(0, 17);
            }
            else if (byAnimationDir == 5)
            {
                v2Left = new Vector2(-11, 16);
            }
            else if (byAnimationDir == 6)
            {
                v2Left = new Vector2(-14, 20);
            }
            else if (byAnimationDir == 7)
            {
                v2Left = new Vector2(-16, 7);
            }
            return v2Left;
        }
        public static float fCrystalBeamAlpha = 1;

        /// <summary>
        /// Per-tick visual update for clients: copies the body alpha to head and neck, runs the
        /// same death timeline as OnUpdate, places head and neck as BallUpdate does, applies the
        /// idle sway and follows turn, wind-up, peck and flight poses. It makes no targeting or
        /// attack decisions.
        /// </summary>
        public override void OnClientUpdate()
        {
            // During death the head keeps animating before the death branch returns, so its death
            // animation plays on.
            if (iKillCounter > 0)
                xRCHead.Update();
            foreach (RenderComponent rc in lxBallz)
            {
                rc.fAlpha = xOwner.xRenderComponent.fAlpha;
            }
            if (xRCHead != null)
                xRCHead.fAlpha = xOwner.xRenderComponent.fAlpha;
            if (!bInited)
            {
                bInited = true;
                v2CoreHeadPos = v2RelaxedHeadOffset;
            }

            if (iKillCounter > 0)
            {
                iKillCounter++;
                if (iKillCounter == 40)
                {
                    Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xRCHead);
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + xRCHead.v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    AddHitEffect(xOwner.xTransform.v2Pos + xRCHead.v2OffsetRenderPos, 5);
                }
                // Neck balls vanish from the head end: ball 4 at tick 48, then one every 8 ticks
                // down to ball 0 at 80, as 48 + 8 * (4 - iBall) gives.
                for (int iBall = 4; iBall >= 0; iBall--)
                {
                    if (iKillCounter == 48 + 8 * (4 - iBall))
                    {
                        Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(lxBallz[iBall]);
                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + lxBallz[iBall].v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        AddHitEffect(xOwner.xTransform.v2Pos + lxBallz[iBall].v2OffsetRenderPos, 3);
                    }
                }
                if (iKillCounter == 120)
                {
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(-5, -5), SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(5, -5), SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -15), SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xOwner.iDeathCountdown = 1;
                    AddHitEffect(xOwner.xTransform.v2Pos + new Vector2(0, -10), 10);
                }
                return;
            }

            // Same head movement, neck placement and beak placement as BallUpdate, where the
            // numbers are traced.
            if (v2HeadMoveDir != Vector2.Zero)
                v2CoreHeadPos += v2HeadMoveDir * fHeadSpeed;
            xRCHead.Update();

            if (this.dilv2NeckOffsets.ContainsKey(xOwner.xRenderComponent.iActiveAnimation) && xOwner.xRenderComponent.fPassedTicks > 0)
                v2CurrentSourceOffset = this.dilv2NeckOffsets[xOwner.xRenderComponent.iActiveAnimation][xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame] +
                                        xOwner.xRenderComponent.v2OffsetRenderPos;
            xRCHead.v2OffsetRenderPos = this.v2CoreHeadPos + xOwner.xRenderComponent.v2OffsetRenderPos / 2;
            Vector2 v2Sou = v2CurrentSourceOffset;
            Vector2 v2Hea = xRCHead.v2OffsetRenderPos + new Vector2(-4 * LookingDirMod(), 1);
            lxBallz[0].v2OffsetRenderPos = Vector2.Lerp(v2Sou, v2Hea, 0.05f);
            for (int i = 1; i < 5; i++)
            {
                lxBallz[i].v2OffsetRenderPos = Vector2.Lerp(v2Sou, v2Hea, 0.05f + 0.2f * i);
            }
            lxBallz[4].v2OffsetRenderPos = Vector2.Lerp(v2Sou, v2Hea, 0.87f);

            float fCorr = 1;
            if (fCorr > 0)
            {
                Vector2 v2Down = new Vector2(-4 * LookingDirMod(), -3);
                float fDown = 1 - Vector2.Distance(v2Sou, v2Hea) / 50;
                v2Down *= fDown;
                if (fDown > 0)
                {
                    lxBallz[4].v2OffsetRenderPos += v2Down * fCorr * 0.6f;
                    lxBallz[3].v2OffsetRenderPos += v2Down * fCorr * 0.85f;
                    lxBallz[2].v2OffsetRenderPos += v2Down * fCorr * 0.9f;
                    lxBallz[1].v2OffsetRenderPos += v2Down * fCorr * 0.7f;
                }
                if (v2Sou.X > v2Hea.X)
                {
                    Vector2 v2Out = new Vector2(-4 * LookingDirMod(), 1);
                    fDown = (v2Sou.X - v2Hea.X) / 10;
                    if (fDown > 1)
                        fDown = 1;
                    v2Out *= fDown;
                    if (fDown > 0)
                    {
                        lxBallz[4].v2OffsetRenderPos += v2Out * fCorr * 0.5f;
                        lxBallz[3].v2OffsetRenderPos += v2Out * fCorr * 0.7f;
                        lxBallz[2].v2OffsetRenderPos += v2Out * fCorr * 0.6f;
                        lxBallz[1].v2OffsetRenderPos += v2Out * fCorr * 0.4f;
                    }
                }
            }
            xBeakTransform.v2Pos = xOwner.xTransform.v2Pos + xRCHead.v2OffsetRenderPos + BeakOffset();

            // Idle sway runs in ChillinSoon, Chillin, Walkin and Flying; unlike BallUpdate it
            // leaves out SandKick and never turns the head toward the target.
            if (enCurrentAction == BirdieAction.ChillinSoon || enCurrentAction == BirdieAction.Chillin || enCurrentAction == BirdieAction.Walkin ||
                enCurrentAction == BirdieAction.Flying)
            {
                Vector2 v2Acc = Vector2.Zero;
                Vector2 v2Delta = v2CurrentSourceOffset - v2PreviousHeadOffset;
                if (v2CurrentSourceOffset != Vector2.Zero && v2Delta != Vector2.Zero)
                    v2Acc = Vector2.Normalize(v2Delta);
                if (v2CoreHeadPos.Y > -20)
                    v2Acc.Y = -3;
                else if (v2CoreHeadPos.Y > -32)
                    v2Acc.Y = -0.5f;
                else if (v2CoreHeadPos.Y < -49)
                    v2Acc.Y = 0.45f;
                if (xOwner.byAnimationDirection == 1)
                {
                    if (v2CoreHeadPos.X > 48)
                        v2Acc.X = -((float)Program.GetTheGame().randomInVisual.NextDouble() * 0.5f + 2);
                    else if (v2CoreHeadPos.X > 42)
                        v2Acc.X = -((float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 0.15f);
                    else if (v2CoreHeadPos.X < 30)
                        v2Acc.X = (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 0.5f;
                    else if (v2CoreHeadPos.X < 10)
                        v2Acc.X = (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 2;
                }
                else
                {
                    if (v2CoreHeadPos.X < -48)
                        v2Acc.X = (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.5f + 2;
                    else if (v2CoreHeadPos.X > -30)
                        v2Acc.X = -((float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 0.5f);
                    else if (v2CoreHeadPos.X > -10)
                        v2Acc.X = -((float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 2);
                    else if (v2CoreHeadPos.X < -40)
                        v2Acc.X = (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 0.15f;
                }
                if (v2Acc != Vector2.Zero)
                    v2HeadMoveDir = Vector2.Lerp(v2HeadMoveDir, v2Acc, 0.2f);
                else
                    v2HeadMoveDir = Vector2.Lerp(v2HeadMoveDir, v2Acc, 0.03f);
            }
            Program.GetTheGame().v2DebufV2lolo = v2HeadMoveDir;

            // Turn animations 4 and 5 steer the head at step 4 through one look point per rendered
            // frame; fSide mirrors X for animation 5, giving the same points as the TurnLook
            // tables in OnUpdate, and the head animation steps at frames 1, 2 and 3.
            int iBodyAnim = xOwner.xRenderComponent.iActiveAnimation;
            if (iBodyAnim == 4 || iBodyAnim == 5)
            {
                float fMod = 4;
                int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                float fSide = iBodyAnim == 4 ? 1 : -1;
                float[] afLookX = new float[] { 12, 8, 2, -8, -12, -16 };
                float[] afLookY = new float[] { -36, -32, -28, -28, -32, -36 };
                if (iFrame >= 0 && iFrame < 6)
                {
                    Vector2 v2L = new Vector2(afLookX[iFrame] * fSide, afLookY[iFrame]);
                    v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                }
                if (iFrame == 1)
                {
                    if (iBodyAnim == 4 && xRCHead.iActiveAnimation < 4)
                        SwitchHeadAnimation(3);
                    else if (iBodyAnim == 5 && xRCHead.iActiveAnimation > 4)
                        SwitchHeadAnimation(5);
                }
                else if (iFrame == 2)
                {
                    SwitchHeadAnimation(4);
                }
                else if (iFrame == 3)
                {
                    SwitchHeadAnimation(iBodyAnim == 4 ? (ushort)5 : (ushort)3);
                }
            }
            else if (enCurrentAction == BirdieAction.GoingForNormalAttack)
            {
                // Same wind-up braking as OnUpdate, so both sides end the wind-up at about the
                // same head offset.
                v2HeadMoveDir *= 0.95f;
                if (bIsElite)
                {
                    v2HeadMoveDir *= 0.95f;
                }
            }
            else if (enCurrentAction == BirdieAction.InPeck)
            {
                // A strike ends on the tick when one more step would take the head farther from
                // v2PeckTarget, that is when it is about to pass the target; the peck and hole
                // effects appear at the beak and the head heads back.
                if (v2HeadMoveDir != Vector2.Zero && Vector2.Distance(xRCHead.v2OffsetRenderPos + v2HeadMoveDir, v2PeckTarget) > Vector2.Distance(xRCHead.v2OffsetRenderPos, v2PeckTarget))
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated
                        (xBeakTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Pecko_Peck, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.game._EffectMaster_AddEffect(new SortedAnimated
                        (xBeakTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Pecko_Hole, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    enCurrentAction = BirdieAction.Chillin;
                    v2HeadMoveDir = Vector2.Normalize(new Vector2(-v2RelaxedHeadOffset.X, v2RelaxedHeadOffset.Y) - xRCHead.v2OffsetRenderPos) * 6;
                }
            }
            else if (enCurrentAction == BirdieAction.Flying)
            {
                // Flight visuals follow the body animation: 14 and 15 rise with the same counter
                // as OnUpdate, 12 and 13 hold still, and 16 and 17 descend 1.2 pixels per tick
                // (OnUpdate uses 1) and return to Chillin at ground level.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 14, 15))
                {
                    if (iFlyHeightMeister > 0)
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y -= iFlyHeightMeister-- / 8f;
                }
                else if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 12, 13))
                {
                    v2RandMoveDir = Vector2.Zero;
                }
                else if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 17) && iFlyHeightMeister > 0)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += 1.2f;
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        this.iFlyHeightMeister = 0;
                        this.enCurrentAction = BirdieAction.Chillin;
                    }
                }
            }

            // Saves the neck anchor only on a frame change; the sway uses the difference, as
            // explained in OnUpdate.
            if (iPrevRegFrame != xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame)
            {
                v2PreviousHeadOffset = v2CurrentSourceOffset;
                iPrevRegFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            }
        }

        /// <summary>
        /// Moves the head, rebuilds the neck chain and sways the head for the AI side, once per
        /// OnUpdate. v2CoreHeadPos advances by v2HeadMoveDir times fHeadSpeed, the neck anchor is
        /// read from dilv2NeckOffsets for the body's animation and frame, the balls are spread
        /// between anchor and head, and in idle states the head is nudged back into a band and may
        /// turn toward the target.
        /// </summary>
        public void BallUpdate()
        {

            if (v2HeadMoveDir != Vector2.Zero)
                v2CoreHeadPos += v2HeadMoveDir * fHeadSpeed;
            xRCHead.Update();

            // The anchor is resampled only when the body animation has a table and fPassedTicks is
            // above 0; otherwise the previous anchor stays. The body's render offset is added so
            // the anchor follows the body's lift in flight.
            if (this.dilv2NeckOffsets.ContainsKey(xOwner.xRenderComponent.iActiveAnimation))
                if (xOwner.xRenderComponent.fPassedTicks > 0)
                    v2CurrentSourceOffset = this.dilv2NeckOffsets[xOwner.xRenderComponent.iActiveAnimation][xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame] +
                                            xOwner.xRenderComponent.v2OffsetRenderPos;
            // The head follows only half of the body's render offset, so while the body lifts
            // 31.625 pixels in flight the head offset moves about 15.8.
            xRCHead.v2OffsetRenderPos = this.v2CoreHeadPos + xOwner.xRenderComponent.v2OffsetRenderPos / 2;
            Vector2 v2Sou = v2CurrentSourceOffset;
            // The head end of the neck sits 4 pixels behind and 1 toward positive Y from the head
            // origin; LookingDirMod flips the 4 with facing.
            Vector2 v2Hea = xRCHead.v2OffsetRenderPos + new Vector2(-4 * LookingDirMod(), 1);
            // Balls sit on the line from anchor to head at fractions 0.05, 0.25, 0.45, 0.65 and
            // 0.87; the loop puts ball 4 at 0.85 and the next line moves it to 0.87.
            lxBallz[0].v2OffsetRenderPos = Vector2.Lerp(v2Sou, v2Hea, 0.05f);
            int i;
            for (i = 1; i < 5; i++)
            {
                lxBallz[i].v2OffsetRenderPos = Vector2.Lerp(v2Sou, v2Hea, 0.05f + 0.2f * i);
            }
            lxBallz[4].v2OffsetRenderPos = Vector2.Lerp(v2Sou, v2Hea, 0.87f);

            float fCorr = 1;
            if (fCorr > 0)
            {
                Vector2 v2Down = new Vector2(-4 * LookingDirMod(), -3);
                // Sag: when head and anchor are closer than 50 pixels, balls 1 to 4 are pushed by
                // (-4 * facing, -3) scaled by 1 - distance/50 and a per-ball weight; ball 0 stays
                // on the line. At distance 30 facing larger X the push is (-1.6, -1.2), and ball 2
                // moves by (-1.44, -1.08).
                float fDown = 1 - Vector2.Distance(v2Sou, v2Hea) / 50;
                v2Down *= fDown;

                if (fDown > 0)
                {
                    lxBallz[4].v2OffsetRenderPos = lxBallz[4].v2OffsetRenderPos + v2Down * fCorr * 0.6f;

                    lxBallz[3].v2OffsetRenderPos = lxBallz[3].v2OffsetRenderPos + v2Down * fCorr * 0.85f;

                    lxBallz[2].v2OffsetRenderPos = lxBallz[2].v2OffsetRenderPos + v2Down * fCorr * 0.9f;

                    lxBallz[1].v2OffsetRenderPos = lxBallz[1].v2OffsetRenderPos + v2Down * fCorr * 0.7f;
                }
                // When the head is at smaller X than the anchor, balls 1 to 4 also bow by (-4 *
                // facing, 1) scaled by the X gap over 10, capped at 1; a 5-pixel gap gives half of
                // that vector before the per-ball weights.
                if (v2Sou.X > v2Hea.X)
                {

                    Vector2 v2Out = new Vector2(-4 * LookingDirMod(), 1);
                    fDown = (v2Sou.X - v2Hea.X) / 10;
                    if (fDown > 1)
                        fDown = 1;
                    v2Out *= fDown;
                    if (fDown > 0)
                    {
                        lxBallz[4].v2OffsetRenderPos = lxBallz[4].v2OffsetRenderPos + v2Out * fCorr * 0.5f;
                        lxBallz[3].v2OffsetRenderPos = lxBallz[3].v2OffsetRenderPos + v2Out * fCorr * 0.7f;
                        lxBallz[2].v2OffsetRenderPos = lxBallz[2].v2OffsetRenderPos + v2Out * fCorr * 0.6f;
                        lxBallz[1].v2OffsetRenderPos = lxBallz[1].v2OffsetRenderPos + v2Out * fCorr * 0.4f;
                    }

                }
            }
            xBeakTransform.v2Pos = xOwner.xTransform.v2Pos + xRCHead.v2OffsetRenderPos + BeakOffset();

            if (enCurrentAction == BirdieAction.ChillinSoon || enCurrentAction == BirdieAction.Chillin || enCurrentAction == BirdieAction.Walkin ||
                enCurrentAction == BirdieAction.Flying || enCurrentAction == BirdieAction.SandKick)
            {

                // While idling with the head in a plain look pose (7 or lower) and the target
                // ahead, the head switches to the look index from byGetLookAt, which
                // SwitchHeadAnimation also sends to clients.
                if (xPlayerLockedOnto != null && xRCHead.iActiveAnimation <= 7 && enCurrentAction != BirdieAction.Flying && enCurrentAction != BirdieAction.SandKick)
                {
                    if ((xOwner.byAnimationDirection == 1 && xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X ||
                        xOwner.byAnimationDirection == 3 && xOwner.xTransform.v2Pos.X > xPlayerLockedOnto.GetBelievedPosition(0.4f).X))
                    {
                        byte byLook = byGetLookAt(xPlayerLockedOnto.GetBelievedPosition(0.4f));
                        SwitchHeadAnimation(byLook);
                    }
                }
                // v2Delta is the anchor's movement since the last saved frame, so a new body frame
                // gives the head a unit push in the neck's direction of travel; the bands below
                // replace either component when the head is out of range.
                Vector2 v2Acc = Vector2.Zero;
                Vector2 v2Delta = v2CurrentSourceOffset - v2PreviousHeadOffset;
                if (v2CurrentSourceOffset != Vector2.Zero)
                    if (v2Delta != Vector2.Zero)
                        v2Acc = Vector2.Normalize(v2Delta);
                // Vertical band: Y greater than -20 gets -3, between -32 and -20 gets -0.5, below
                // -49 gets +0.45, and from -49 to -32 the frame push is kept.
                if (v2CoreHeadPos.Y > -20)
                    v2Acc.Y = -3;
                else if (v2CoreHeadPos.Y > -32)
                    v2Acc.Y = -0.5f;
                else if (v2CoreHeadPos.Y < -49)
                    v2Acc.Y = 0.45f;
                // Horizontal band when facing larger X: beyond 48 the head is pulled back by 2 to
                // 2.5, from 42 to 48 by 0.15 to 0.25, and below 30 pushed forward by 0.5 to 0.6;
                // the random parts come from randomInVisual.
                if (xOwner.byAnimationDirection == 1)
                {
                    if (v2CoreHeadPos.X > 48)
                        v2Acc.X = -((float)Program.GetTheGame().randomInVisual.NextDouble() * 0.5f + 2);
                    else if (v2CoreHeadPos.X > 42)
                        v2Acc.X = -((float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 0.15f);
                    else if (v2CoreHeadPos.X < 30)
                        v2Acc.X = (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 0.5f;
                    else if (v2CoreHeadPos.X < 10)
                        v2Acc.X = (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 2;
                }
                else
                {
                    // Mirrored band for the other facing: below -48 pushes toward larger X by 2 to
                    // 2.5, above -30 toward smaller X by 0.5 to 0.6, and from -48 to -40 toward
                    // larger X by 0.15 to 0.25.
                    if (v2CoreHeadPos.X < -48)
                        v2Acc.X = (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.5f + 2;
                    else if (v2CoreHeadPos.X > -30)
                        v2Acc.X = -((float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 0.5f);
                    else if (v2CoreHeadPos.X > -10)
                        v2Acc.X = -((float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 2);
                    else if (v2CoreHeadPos.X < -40)
                        v2Acc.X = (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f + 0.15f;
                }

                // A non-zero push is blended in at 20% per tick; with no push the head step
                // shrinks by 3% per tick, so the head coasts to a stop.
                if (v2Acc != Vector2.Zero)
                {
                    v2HeadMoveDir = Vector2.Lerp(v2HeadMoveDir, v2Acc, 0.2f);
                }
                else
                    v2HeadMoveDir = Vector2.Lerp(v2HeadMoveDir, v2Acc, 0.03f);
            }
            Program.GetTheGame().v2DebufV2lolo = v2HeadMoveDir;
        }

        /// <summary>
        /// Per-tick AI: after death handling and BallUpdate it applies the body drift, advances
        /// counters, drops stale hitboxes and runs one branch of the BirdieAction state machine.
        /// Transitions clients must see are sent through SendClientInstruction or
        /// SwitchHeadAnimation.
        /// </summary>
        public override void OnUpdate()
        {
            if (xOwner.bToBeDestroyed)
                return;
            /////Cascading Alpha
            foreach (RenderComponent rc in lxBallz)
            {
                // Copying the body alpha each tick lets fades on the body, such as the FlyingSpawn
                // fade-in, cover head and neck.
                rc.fAlpha = xOwner.xRenderComponent.fAlpha;
            }
            if (xRCHead != null)
                xRCHead.fAlpha = xOwner.xRenderComponent.fAlpha;

            #region DeathStuff 60/32
            // Death timeline, one step per tick: the head vanishes at 40, neck balls 4 down to 0
            // at 48, 56, 64, 72 and 80, and at 120 the body gets four poofs and ten feathers and
            // iDeathCountdown is set to 1. The return skips all AI while dying.
            if (iKillCounter > 0)
            {
                iKillCounter++;

                if (iKillCounter == 40)
                {
                    Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xRCHead);
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + xRCHead.v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    AddHitEffect(xOwner.xTransform.v2Pos + xRCHead.v2OffsetRenderPos, 5);
                }

                if (iKillCounter == 48)
                {
                    Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(lxBallz[4]);
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + lxBallz[4].v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    AddHitEffect(xOwner.xTransform.v2Pos + lxBallz[4].v2OffsetRenderPos, 3);
                }
                if (iKillCounter == 56)
                {
                    Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(lxBallz[3]);
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + lxBallz[3].v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    AddHitEffect(xOwner.xTransform.v2Pos + lxBallz[3].v2OffsetRenderPos, 3);
                }
                if (iKillCounter == 64)
                {
                    Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(lxBallz[2]);
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + lxBallz[2].v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    AddHitEffect(xOwner.xTransform.v2Pos + lxBallz[2].v2OffsetRenderPos, 3);
                }
                if (iKillCounter == 72)
                {
                    Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(lxBallz[1]);
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + lxBallz[1].v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    AddHitEffect(xOwner.xTransform.v2Pos + lxBallz[1].v2OffsetRenderPos, 3);
                }
                if (iKillCounter == 80)
                {
                    Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(lxBallz[0]);
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + lxBallz[0].v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    AddHitEffect(xOwner.xTransform.v2Pos + lxBallz[0].v2OffsetRenderPos, 3);
                }
                if (iKillCounter == 120)
                {
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(-5, -5), SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(5, -5), SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -15), SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xOwner.iDeathCountdown = 1;
                    AddHitEffect(xOwner.xTransform.v2Pos + new Vector2(0, -10), 10);
                }
                return;
            }
            #endregion


            #region Balls
            // In this method randomInLogic is drawn only for the one-in-three peck roll; effects
            // use randomInVisual.
            Random rand = Program.GetTheGame().randomInLogic;
            // On the first update the head starts at v2RelaxedHeadOffset, (32, -32) by default.
            if (!bInited)
            {
                bInited = true;
                v2CoreHeadPos = v2RelaxedHeadOffset;
            }
            BallUpdate();
            // Aggression grows by one per tick up to 520 + 20 per difficulty setting, 580 at
            // setting 3; above 300 it skips the random roll in the idle peck decision and allows
            // flights in OnHitByAttack.
            if (iAgressionCounter < 520 + 20 * CAS.DifficultySetting)
                iAgressionCounter++;
            #endregion

            // v2RandMoveDir is the body drift set by walking and flight, scaled here by movement
            // speed.
            if (v2RandMoveDir != Vector2.Zero)
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
            iNextHardUpdate--;
            iCounter++;

            // A hitbox may only live in InPeck or SandKick; any other state drops it here, so
            // leaving an attack by any route also ends its damage.
            if (enCurrentAction != BirdieAction.InPeck && enCurrentAction != BirdieAction.SandKick && xPeckAttackPhase != null)
            {
                xPeckAttackPhase.UnregisterCurrent();
                xPeckAttackPhase = null;
            }
            // ChillinSoon is a wait that becomes Chillin once iNextHardUpdate runs out.
            if (enCurrentAction == BirdieAction.ChillinSoon)
            {
                if (iNextHardUpdate <= 0)
                {
                    enCurrentAction = BirdieAction.Chillin;
                }
            }
            else if (enCurrentAction == BirdieAction.Turning)
            {
                // During turn animation 4 (from larger-X facing) the head is steered at step 4
                // through one look point per rendered frame, from (12, -36) to (-16, -36), while
                // the head animation steps 3, 4, 5; animation 5 runs the mirrored points and steps
                // 5, 4, 3.
                float fMod = 4;
                int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                #region TurnLook
                if (xOwner.xRenderComponent.iActiveAnimation == 4)
                {
                    if (iFrame == 0)
                    {
                        Vector2 v2L = new Vector2(12, -36);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                    }
                    else if (iFrame == 1)
                    {
                        Vector2 v2L = new Vector2(8, -32);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                        if (xRCHead.iActiveAnimation < 4)
                            SwitchHeadAnimation(3);
                    }
                    else if (iFrame == 2)
                    {
                        Vector2 v2L = new Vector2(2, -28);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                        SwitchHeadAnimation(4);
                    }
                    else if (iFrame == 3)
                    {
                        Vector2 v2L = new Vector2(-8, -28);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                        SwitchHeadAnimation(5);
                    }
                    else if (iFrame == 4)
                    {
                        Vector2 v2L = new Vector2(-12, -32);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                    }
                    else if (iFrame == 5)
                    {
                        Vector2 v2L = new Vector2(-16, -36);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                    }
                }
                else if (xOwner.xRenderComponent.iActiveAnimation == 5)
                {
                    if (iFrame == 0)
                    {
                        Vector2 v2L = new Vector2(-12, -36);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                    }
                    else if (iFrame == 1)
                    {
                        Vector2 v2L = new Vector2(-8, -32);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                        if (xRCHead.iActiveAnimation > 4)
                            SwitchHeadAnimation(5);
                    }
                    else if (iFrame == 2)
                    {
                        Vector2 v2L = new Vector2(-2, -28);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                        SwitchHeadAnimation(4);
                    }
                    else if (iFrame == 3)
                    {
                        Vector2 v2L = new Vector2(8, -28);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                        SwitchHeadAnimation(3);
                    }
                    else if (iFrame == 4)
                    {
                        Vector2 v2L = new Vector2(12, -32);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                    }
                    else if (iFrame == 5)
                    {
                        Vector2 v2L = new Vector2(16, -36);
                        v2HeadMoveDir = Vector2.Normalize(v2L - xRCHead.v2OffsetRenderPos) * fMod;
                    }
                }
                #endregion
                else
                    if (bFlyAfterTurn)
                {
                    if (xOwner.byAnimationDirection == 1)
                    {
                        if (v2FlyToPosition.X > xOwner.xTransform.v2Pos.X)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                            SwitchHeadAnimation(2);
                            enCurrentAction = BirdieAction.Flying;
                        }
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                        SwitchHeadAnimation(6);
                        enCurrentAction = BirdieAction.Flying;
                    }
                    bFlyAfterTurn = false;
                }
                else
                {
                    enCurrentAction = BirdieAction.Chillin;
                    SendClientInstruction((byte)BirdieInstr.EnemyToChilling);
                }
            }
            else if (enCurrentAction == BirdieAction.Chillin)
            {
                // The walking path is cleared so FacingTarget compares against the target itself.
                float fLastDist = -1;
                lxPath = null;
                if (xPlayerLockedOnto != null)
                {
                    fLastDist = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);
                    bool bHit = false;
                    // Sand kick check: any target, or only the taunt source while taunted, within
                    // 20 pixels of a point 15 behind the bird. Facing larger X at (100, 100) the
                    // point is (85, 100), and a player at (70, 105) is about 15.8 away, so the
                    // kick starts.
                    List<WorldActor> lxTargets = Program.GetTheGame()._Enemy_GetTargetList(this, true);
                    foreach (WorldActor xwa in lxTargets)
                    {
                        if (IsTaunted)
                            if (xTauntSource != xwa)
                                continue;
                        if (Vector2.Distance(xwa.xTransform.v2Pos, xOwner.xTransform.v2Pos + new Vector2(-15 * LookingDirMod(), 0)) < 20)
                            bHit = true;                       
                    }
                    if (bHit)
                    {
                        enCurrentAction = BirdieAction.SandKick;
                        if (xOwner.byAnimationDirection == 1)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(18, Animation.CancelOptions.IgnoreIfPlaying);
                            SwitchHeadAnimation(5);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(19, Animation.CancelOptions.IgnoreIfPlaying);
                            SwitchHeadAnimation(3);
                        }
                        return;
                    }
                    // Turns only from idle animation 0 or 1, with no sub-pecks pending, and only
                    // when the target is strictly behind; Turn 0 or 1 tells clients which turn
                    // animation to play.
                    if (!FacingTarget() && xOwner.xRenderComponent.iActiveAnimation < 2 && iSubPecks == 0)
                    {

                        if (xOwner.byAnimationDirection == 1)
                        {
                            if (xOwner.xTransform.v2Pos.X > xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
                            {
                                enCurrentAction = BirdieAction.Turning;

                                xOwner.xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
                                SendClientInstruction((byte)BirdieInstr.Turn, 0);
                            }
                        }
                        else
                        {
                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
                            {
                                enCurrentAction = BirdieAction.Turning;
                                xOwner.xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.IgnoreIfPlaying);
                                SendClientInstruction((byte)BirdieInstr.Turn, 1);
                            }
                        }
                    }
                    else
                        if (FacingTarget() && fLastDist > 75)
                        {
                            enCurrentAction = BirdieAction.Walkin;
                            return;
                        }
                }
                else
                {
                    // Without a target, a walking animation (8 to 11) is replaced by the idle one
                    // and drift stops.
                    if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11))
                    {
                        if (xOwner.byAnimationDirection == 1)
                            xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        v2RandMoveDir = Vector2.Zero;
                    }
                }
                // Every 40 ticks a target preference of 0 or 1 triggers GetNewTarget, then a combo
                // starts if the target is within fFurthestPeckDistance and faced, fLastDist is
                // under 100, and aggression is above 300, a one-in-three roll hits or bDojoVersion
                // is set. fLastDist was measured before retargeting, and is -1 when there was no
                // target.
                if (iNextHardUpdate <= 0)
                {
                    int iNewPref = GetCurrentTargetPreference();
                    if (iNewPref <= 1)
                        GetNewTarget();
                    iNextHardUpdate = 40;
                    if (xPlayerLockedOnto != null && Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos) < fFurthestPeckDistance &&
                        FacingTarget() && (iAgressionCounter > 300 || rand.Next(3) == 0 || bDojoVersion) && fLastDist < 100)
                    {
                        // iSubPecks 2 allows up to three strikes: each finished strike with
                        // sub-pecks left decrements the count and a new wind-up follows, and
                        // Peck() resets it to 0 when it cannot chase.
                        iSubPecks = 2;
                        GoPeck();
                    }
                }
            }
            else if (enCurrentAction == BirdieAction.SandKick)
            {
                // The two kick spheres slide outward 1.5 pixels per tick along their own offset;
                // (-12, -7) moves by about (-1.30, -0.76) each tick.
                if (xPeckAttackPhase != null)
                    if (xPeckAttackPhase.lxCurrentColliders.Count > 1)
                    {
                        xPeckAttackPhase.lxCurrentColliders[0].xLocalTransform.v2Pos += Vector2.Normalize(xPeckAttackPhase.lxCurrentColliders[0].xLocalTransform.v2Pos) * 1.5f;
                        xPeckAttackPhase.lxCurrentColliders[1].xLocalTransform.v2Pos += Vector2.Normalize(xPeckAttackPhase.lxCurrentColliders[1].xLocalTransform.v2Pos) * 1.5f;
                    }
                // The kick state ends once the body leaves animations 18 and 19.
                if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 18, 19))
                {
                    enCurrentAction = BirdieAction.Chillin;
                }
            }
            else if (enCurrentAction == BirdieAction.Walkin)
            {
                float fLastDist = -1;
                if (xPlayerLockedOnto != null)
                {


                    fLastDist = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);
                    // A target more than 150 away and ahead triggers a flight toward 20 pixels
                    // above it, at most once per 600 ticks of iCounter.
                    if (fLastDist > 150 && FacingTarget() && iFliedAt + 600 < iCounter)
                    {
                        iFliedAt = iCounter;
                        v2FlyToPosition = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                        v2FlyToPosition.Y -= 20;
                        // Same take-off rule as in OnHitByAttack.
                        if (xOwner.byAnimationDirection == 1)
                        {                            
                            if (v2FlyToPosition.X > xOwner.xTransform.v2Pos.X)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(12, Animation.CancelOptions.IgnoreIfPlaying);
                                SwitchHeadAnimation(2);
                                enCurrentAction = BirdieAction.Flying;
                            }
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                            SwitchHeadAnimation(6);
                            enCurrentAction = BirdieAction.Flying;
                        }
                        
                        return;
                    }
                }
                else
                {
                    enCurrentAction = BirdieAction.Chillin;
                    return;
                }

                // Every 20 ticks a ray from 15 pixels toward the target is cast against static
                // geometry; when it reports a hit a path is found, otherwise the bird walks
                // straight and any path is dropped.
                if (iCounter % 20 == 0)
                {
                    if (Program.GetTheGame()._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos + Vector2.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos) * 15, xPlayerLockedOnto.GetBelievedPosition(0.4f), 5f, 3, Utility.CreateIntMask(30)))
                    {
                        lxPath = Program.game.xLevelMaster.xPathFinding.FindPath(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                    }
                    else
                    {
                        lxPath = null;
                    }
                }

                if (lxPath == null)
                {
                    // Straight walking aims 37 pixels short of the target on the bird's side: a
                    // bird at (0, 0) and a target at (100, 20) give the point (63, 20).
                    Vector2 v2Target = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                    if (xPlayerLockedOnto.GetBelievedPosition(0.4f).X > xOwner.xTransform.v2Pos.X)
                        v2Target.X -= 37;
                    else
                        v2Target.X += 37;
                    Vector2 v2Direction = Vector2.Normalize(v2Target - xOwner.xTransform.v2Pos);
                    v2RandMoveDir = v2Direction;
                }
                else
                {

                    // On a path the drift turns 10% per tick toward the first node, which is
                    // removed once within one step (fMovementSpeed); an emptied path becomes null.
                    v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, Vector2.Normalize(lxPath[0].v2Position - xOwner.xTransform.v2Pos), 0.1f);
                    if (Vector2.Distance(lxPath[0].v2Position, xOwner.xTransform.v2Pos) <= xOwner.xBaseStats.fMovementSpeed)
                    {
                        lxPath.RemoveAt(0);
                        if (lxPath.Count == 0)
                            lxPath = null;
                    }
                }

                // Walking stops inside 60 pixels, or beyond 40 when the aim point is behind, using
                // the distance from the start of the tick. Otherwise the animation follows the
                // drift: facing larger X, 8 moving forward and 10 backward; the other facing, 9
                // forward and 11 backward.
                if (fLastDist < 60 || !FacingTarget() && fLastDist > 40)
                {
                    enCurrentAction = BirdieAction.Chillin;
                    if (xOwner.byAnimationDirection == 1)
                        xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                    else
                        xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    v2RandMoveDir = Vector2.Zero;
                }
                else
                {
                    if (xOwner.byAnimationDirection == 1)
                    {
                        if (v2RandMoveDir.X > 0)
                            xOwner.xRenderComponent.SwitchAnimation(8, Animation.CancelOptions.IgnoreIfPlaying);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        if (v2RandMoveDir.X < 0)
                            xOwner.xRenderComponent.SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
            }
            else if (enCurrentAction == BirdieAction.Flying || enCurrentAction == BirdieAction.FlyingSpawn)
            {
                // Airborne animations 14 and 15 steer straight at v2FlyToPosition until landing is
                // decided, which happens within 15 pixels or, in Flying, on a movement collision.
                // Landing then fades the drift by 8% per tick and at rendered frame 4 switches to
                // the landing animation.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 14, 15))
                {
                    if (v2FlyToPosition != xOwner.xTransform.v2Pos && !bPrepareLand)
                        v2RandMoveDir = Vector2.Normalize(v2FlyToPosition - xOwner.xTransform.v2Pos);
                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2FlyToPosition) < 15)
                        bPrepareLand = true;
                    // Same lift as FlyingSpawn describes, counted down here.
                    if (iFlyHeightMeister > 0)
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y -= iFlyHeightMeister-- / 8f;
                    if(bPrepareLand)
                    {
                        if(enCurrentAction == BirdieAction.FlyingSpawn)
                        {
                            // A flying spawn began with every collider group off; movement
                            // colliders return here as it lands.
                            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                        }
                        v2RandMoveDir *= 0.92f;
                        if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 4)
                        {
                            // +2 maps 14 to 16 and 15 to 17; the counter of 60 only gates the
                            // descent below.
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.iActiveAnimation + 2), Animation.CancelOptions.IgnoreIfPlaying);
                            this.iFlyHeightMeister = 60;
                            SendClientInstruction((byte)BirdieInstr.StartFlightLand);
                        }
                    }
                }
                else
                    if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 12, 13))
                {
                    // Take-off animations 12 and 13 hold the body still.
                    v2RandMoveDir = Vector2.Zero;
                }
                else
                    if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 17))
                {
                    // Landing fades the drift by 5% per tick and lowers the body 1 pixel per tick,
                    // about 32 ticks from a full 31.625-pixel rise. Leaving the flight states
                    // happens in animation callback 3.
                    v2RandMoveDir *= 0.95f;
                    if (iFlyHeightMeister > 0)
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y += 1f;
                        if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                        {
                            xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                            this.iFlyHeightMeister = 0;
                        }
                    }
                }
            }
            else if (enCurrentAction == BirdieAction.GoingForNormalAttack)
            {
                // Wind-up braking: the head step shrinks by 5% per tick, about 9.75% for elites;
                // GoPeck traces the resulting head travel.
                v2HeadMoveDir *= 0.95f;
                if (bIsElite)
                {
                    v2HeadMoveDir *= 0.95f;
                }
            }
            else if (enCurrentAction == BirdieAction.InPeck)
            {
                // Peck() sets the countdown to 1, so the beak hitbox appears on the first InPeck
                // tick: an 11-pixel sphere on xBeakTransform, which BallUpdate moves to the beak
                // tip every tick.
                iPeckCountdown--;
                if (iPeckCountdown == 0)
                {
                    if (xPeckAttackPhase != null)
                    {
                        xPeckAttackPhase.UnregisterCurrent();
                    }
                    xPeckAttackPhase = new SoG.AttackPhase(xOwner);
                    xPeckAttackPhase.xTransformOverride = xBeakTransform;
                    xPeckAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                    xPeckAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                    SphereCollider xSPC = new SphereCollider(11f, Vector2.Zero, xBeakTransform, 10000, xOwner);
                    xPeckAttackPhase.lxCurrentColliders.Add(xSPC);
                    xSPC.xAttackPhase = xPeckAttackPhase;
                    xPeckAttackPhase.xStats.iBreakingPower = 5;
                    xPeckAttackPhase.xStats.fKnockBack = 15;
                    xPeckAttackPhase.xStats.iBaseDamage = 15 + xOwner.xBaseStats.iBaseATK;
                    xPeckAttackPhase.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
                    xPeckAttackPhase.xStats.enAttackType = AttackStats.Type.Physical;
                    xPeckAttackPhase.xStats.bKnockbackShieldRedistribution = false;
                    xPeckAttackPhase.RegisterCurrent();
                }
                if (v2HeadMoveDir != Vector2.Zero)
                {
                    // The attack direction follows the head's motion along the strike.
                    if (xPeckAttackPhase != null)
                        xPeckAttackPhase.xStats.v2AttackDirectionOverride = v2HeadMoveDir;
                    if (Vector2.Distance(xRCHead.v2OffsetRenderPos + v2HeadMoveDir, v2PeckTarget) > Vector2.Distance(xRCHead.v2OffsetRenderPos, v2PeckTarget))
                    {
                        Program.game._EffectMaster_AddEffect(new SortedAnimated
                            (xBeakTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Pecko_Peck, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        Program.game._EffectMaster_AddEffect(new SortedAnimated
                            (xBeakTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Pecko_Hole, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        v2HeadMoveDir = Vector2.Zero;
                        if (xPeckAttackPhase != null)
                        {
                            xPeckAttackPhase.UnregisterCurrent();
                            xPeckAttackPhase = null;
                        }
                        // With sub-pecks left the count drops, and the zeroed head step sends the
                        // following ticks to the else branch below, which starts another wind-up
                        // once the body is out of animations 2 to 5.
                        if (iSubPecks > 0)
                        {
                            iSubPecks--;
                        }
                        else
                        {
                            // Last strike done: ChillinSoon for 60 ticks, clients told, the head
                            // set to its relaxed pose unless in a death animation, and sent back
                            // toward (-32, -32) with the default offset.
                            enCurrentAction = BirdieAction.ChillinSoon;
                            this.iNextHardUpdate = 60;
                            this.SendClientInstruction((byte)BirdieInstr.EnemyToChilling);
                            if (xRCHead.iActiveAnimation < 100)
                                SwitchHeadAnimation((ushort)(16 + xRCHead.GetCurrentAnimation().byAnimationDirection));
                            v2HeadMoveDir = Vector2.Normalize(new Vector2(-v2RelaxedHeadOffset.X, v2RelaxedHeadOffset.Y) - xRCHead.v2OffsetRenderPos) * 6;
                        }
                    }
                }
                else
                    if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 2, 5))
                    GoPeck();
            }

            // The anchor is saved only when the rendered frame changes. BallUpdate already read
            // the new frame's anchor this tick, so the sway's v2Delta is the jump between frames
            // on that tick and stays zero until the next change while the body offset holds still.
            // The start value 500 makes the first tick count as a change.
            if (iPrevRegFrame != xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame)
            {
                v2PreviousHeadOffset = v2CurrentSourceOffset;
                iPrevRegFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            }
            // v2ServerPos receives the position reached at the end of the tick.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
        /// <summary>
        /// Only in Flying, touching static geometry (no entity) or an EntityShell makes the bird
        /// start landing where it is.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            if (enCurrentAction == BirdieAction.Flying)
            {
                if (xCollisionData.xOtherEntity == null || xCollisionData.xOtherEntity.enEntityType == IEntity.EntityType.EntityShell)
                {
                    bPrepareLand = true;
                }
            }
        }
        /// <summary>
        /// Rates the current target: 0 for none or 175 or more away, 1 when behind the bird and
        /// over 100 away, 2 otherwise. Chillin retargets on 0 or 1. Facing larger X at x = 0, a
        /// target at (-120, 0) rates 1 and one at (-80, 0) rates 2.
        /// </summary>
        public int GetCurrentTargetPreference()
        {
            if (xPlayerLockedOnto == null)
                return 0;
            float fDistanceBird = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);
            if (fDistanceBird < 175)
            {
                if (xOwner.byAnimationDirection == 1)
                {
                    if (xOwner.xTransform.v2Pos.X > xPlayerLockedOnto.GetBelievedPosition(0.4f).X && fDistanceBird > 100)
                        return 1;
                    else
                        return 2;
                }
                else
                {
                    if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X && fDistanceBird > 100)
                        return 1;
                    else
                        return 2;
                }
            }
            return 0;
        }
        /// <summary>
        /// Picks the nearest target in view, adding 50 to the distance of any target behind the
        /// bird and accepting only scores below fFurthestAllowedDistance. Facing larger X, a target
        /// 80 behind scores 130 and one 110 ahead scores 110, so the one ahead wins. A taunt source
        /// within fAggroDistance overrides the choice; when nothing qualifies the target becomes
        /// null.
        /// </summary>
        public void GetNewTarget()
        {
            Game1 xGame = Program.GetTheGame();
            Random rand = Program.GetTheGame().randomInLogic;
            Rectangle recLevelbounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;
            float fDist = 50000;
            WorldActor xNewTarget = null;
            List<WorldActor> lxTargets = xGame._Enemy_GetTargetList(this, true);
            foreach (WorldActor xTarget in lxTargets)
            {
                float fDistance = Vector2.Distance(xTarget.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                if (xOwner.byAnimationDirection == 1 && xOwner.xTransform.v2Pos.X > xTarget.xTransform.v2Pos.X)
                {
                    fDistance += 50;
                }
                else
                if (xOwner.byAnimationDirection == 3 && xOwner.xTransform.v2Pos.X < xTarget.xTransform.v2Pos.X)
                {
                    fDistance += 50;
                }
                // The ray starts 15 pixels toward the candidate and is tested against the bird's
                // own collider layers; the candidate is accepted only when the cast returns false.
                if (fDistance < fFurthestAllowedDistance && fDistance < fDist)
                    if (!(Program.GetTheGame()._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos + Vector2.Normalize(xTarget.xTransform.v2Pos - xOwner.xTransform.v2Pos) * 15, xTarget.xTransform.v2Pos, 5f, 3,
                        xOwner.xCollisionComponent.ibitCurrentColliderLayer)))
                    {
                        xNewTarget = xTarget;
                        fDist = fDistance;
                    }
            }
            if (xTauntSource != null)
                if (Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                    xNewTarget = xTauntSource;
            xPlayerLockedOnto = xNewTarget;
        }

        /// <summary>
        /// +1 when facing larger X (direction 1), -1 otherwise; used to mirror X offsets.
        /// </summary>
        private int LookingDirMod()
        {
            return xOwner.byAnimationDirection == 1 ? 1 : -1;
        }
        /// <summary>
        /// Returns a head look index 0 to 7 from the locked target's believed position: twice the
        /// facing (2 or 6) by default and without a target. Above the bird (more than 15 toward
        /// smaller Y, or at all within 30 horizontally) it is 0 within 30 pixels horizontally, else
        /// 1; below it is 4 within 30 pixels, else 3. Facing smaller X, a target 20 above and 50
        /// aside gives 7.
        /// </summary>
        private byte byGetLookAt(Vector2 v2PosToLook)
        {
            byte byReturn = (byte)(xOwner.byAnimationDirection * 2);
            if (xPlayerLockedOnto != null)
            {

                if (xPlayerLockedOnto.GetBelievedPosition(0.4f).Y < xOwner.xTransform.v2Pos.Y - 15 ||
                   MathHelper.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f).X, xOwner.xTransform.v2Pos.X) < 30 && xPlayerLockedOnto.GetBelievedPosition(0.4f).Y < xOwner.xTransform.v2Pos.Y)
                {
                    if (MathHelper.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f).X, xOwner.xTransform.v2Pos.X) < 30)
                    {
                        byReturn = 0;
                    }
                    else
                    {
                        byReturn = 1;
                    }
                }
                else
                    if (xPlayerLockedOnto.GetBelievedPosition(0.4f).Y > xOwner.xTransform.v2Pos.Y + 15 ||
                    MathHelper.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f).X, xOwner.xTransform.v2Pos.X) < 30 && xPlayerLockedOnto.GetBelievedPosition(0.4f).Y > xOwner.xTransform.v2Pos.Y)
                {
                    if (MathHelper.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f).X, xOwner.xTransform.v2Pos.X) < 30)
                    {
                        byReturn = 4;
                    }
                    else
                    {
                        byReturn = 3;
                    }
                }
                // Indices 1 and 3 lean toward larger X; facing smaller X uses their mirrors 7 and
                // 5.
                if (byReturn == 1 && xOwner.byAnimationDirection == 3)
                    byReturn = 7;
                if (byReturn == 3 && xOwner.byAnimationDirection == 3)
                    byReturn = 5;
            }
            return byReturn;
        }
        /// <summary>
        /// Starts a peck wind-up toward the locked target and does nothing without one. It records
        /// whether the target is above (bPickUpNext) and where it is (v2AimAtPeckBuildUp) for
        /// Peck() to compare later, spends 60 aggression (not below 0) and sends the head toward
        /// (3, -48) from the bird, or (3, -8) when the target is above.
        /// </summary>
        private void GoPeck()
        {
            bPickUpNext = false;
            byte byLookDir = 0;
            if (xOwner.byAnimationDirection == 3)
                byLookDir = 1;
            if (xPlayerLockedOnto != null)
            {

                bPickUpNext = xPlayerLockedOnto.GetBelievedPosition(0.4f).Y < xOwner.xTransform.v2Pos.Y - 15 ||
                   MathHelper.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f).X, xOwner.xTransform.v2Pos.X) < 30 && xPlayerLockedOnto.GetBelievedPosition(0.4f).Y < xOwner.xTransform.v2Pos.Y;
                v2AimAtPeckBuildUp = xPlayerLockedOnto.GetBelievedPosition(0.4f);
            }
            else
                return;

            iAgressionCounter -= 60;
            if (iAgressionCounter < 0)
                iAgressionCounter = 0;
            enCurrentAction = BirdieAction.GoingForNormalAttack;
            Vector2 v2RelaxedPos = new Vector2(3, -48) - xRCHead.v2OffsetRenderPos;
            // Body animation 2 when facing larger X, 3 otherwise.
            xOwner.xRenderComponent.SwitchAnimation((ushort)(2 + byLookDir), Animation.CancelOptions.IgnoreIfPlaying);
            
            if (bPickUpNext)
            {
                v2RelaxedPos.Y += 40;
            }
            // The head step scales with distance, 3 * (length / 30). With the head at (32, -32)
            // the offset is (-29, -16), length about 33.1, step about 3.3. As the wind-up branch
            // shrinks the step 5% per tick and fHeadSpeed is 0.6, the head travels about 0.6 *
            // step / 0.05, 1.2 times the distance; elites double the step.
            float fMod = v2RelaxedPos.Length();
            if (v2RelaxedPos != Vector2.Zero)
            {
                v2RelaxedPos.Normalize();
                v2HeadMoveDir = v2RelaxedPos * 3 * (fMod / 30);
                if (bIsElite)
                {
                    v2HeadMoveDir *= 2;
                }
            }
            // Clients receive the computed step and switch to GoingForNormalAttack, where
            // OnClientUpdate applies the same braking.
            SendClientInstruction((byte)BirdieInstr.EnemyToGenericAtt_StartPeckAnim, v2HeadMoveDir.X, v2HeadMoveDir.Y);
        }

        /// <summary>
        /// Target's believed position at wind-up; Peck() averages it with the current position to
        /// aim.
        /// </summary>
        Vector2 v2AimAtPeckBuildUp = Vector2.Zero;

        /// <summary>
        /// Offset of the current frame's neck anchor from frame 0 of the same body animation, or
        /// zero when the animation has no table.
        /// </summary>
        Vector2 v2GetHeadDif()
        {
            if (!this.dilv2NeckOffsets.ContainsKey(xOwner.xRenderComponent.iActiveAnimation))
                return Vector2.Zero;
            return this.dilv2NeckOffsets[xOwner.xRenderComponent.iActiveAnimation][xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame] -
                this.dilv2NeckOffsets[xOwner.xRenderComponent.iActiveAnimation][0];
        }

        Vector2 v2CurrentSourceOffset = new Vector2(12, -23); //How far from his middle point the head shoots
        /// <summary>
        /// Start position of the head offset; the return after a strike aims at its X mirrored.
        /// </summary>
        Vector2 v2RelaxedHeadOffset = new Vector2(32, -32);
        /// <summary>
        /// Scales v2HeadMoveDir into pixels per tick.
        /// </summary>
        float fHeadSpeed = 0.6f;
        /// <summary>
        /// Body drift per tick before multiplying by movement speed.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        public List<Vector2> lv2RelaxBallPositions = new List<Vector2>();
        /// <summary>
        /// Neck sprites ordered from the body end (0) to the head end (4); the update code indexes
        /// 0 to 4 directly, so at least five are needed.
        /// </summary>
        public List<StaticRenderComponent> lxBallz = new List<StaticRenderComponent>();
        /// <summary>
        /// Current behaviour state; OnUpdate runs one branch for it each tick.
        /// </summary>
        public enum BirdieAction { Chillin, ChillinSoon, Walkin, GoingForNormalAttack, InPeck, PeckReturn, Turning, Flying, SandKick, FlyingSpawn }
        /// <summary>
        /// Codes sent as a byte by SendClientInstruction and decoded in InstructionsFromServer;
        /// their order is the numbering both sides share.
        /// </summary>
        enum BirdieInstr { SwitchHead, EnemyToGenericAtt_StartPeckAnim, StartPeck, Turn, EnemyToChilling, PrepareFlight, StartFlightLand, FlyingSpawn }
        public BirdieAction enCurrentAction;
        /// <summary>
        /// World position of the beak tip, rebuilt every update; the beak hitbox and its collider
        /// hold this transform, so the hitbox moves with the head.
        /// </summary>
        TransformComponent xBeakTransform = new TransformComponent(Vector2.Zero);
        /// <summary>
        /// Head offset from the body before half of the body's render offset is added.
        /// </summary>
        Vector2 v2CoreHeadPos = Vector2.Zero;

        /// <summary>
        /// Range cap used by GetNewTarget; MakeAgressive raises it to 1000.
        /// </summary>
        public float fFurthestAllowedDistance = 400;
        /// <summary>
        /// Maximum target distance for starting a combo from Chillin.
        /// </summary>
        public float fFurthestPeckDistance = 100;
        float fMinAttackDistance = 20;
        Vector2 v2TargetPos = Vector2.Zero;
        /// <summary>
        /// Destination of the current flight, set before take-off.
        /// </summary>
        Vector2 v2FlyToPosition = Vector2.Zero;

        /// <summary>
        /// Strikes left after the current one in a combo.
        /// </summary>
        int iSubPecks = 0;
        /// <summary>
        /// Whether the target was above at wind-up; Peck() chases only when this still holds.
        /// </summary>
        bool bPickUpNext = false;
        /// <summary>
        /// Ticks until the beak hitbox is created in InPeck.
        /// </summary>
        int iPeckCountdown = 0;

        /// <summary>
        /// Head motion per tick before fHeadSpeed; set by pecks, wind-ups, turns and the idle sway.
        /// </summary>
        Vector2 v2HeadMoveDir = Vector2.Zero;
        /// <summary>
        /// Neck anchor saved at the last frame change, used for the sway push.
        /// </summary>
        Vector2 v2PreviousHeadOffset = Vector2.Zero;
        int iHeadVertical = 1;
        /// <summary>
        /// Neck anchors keyed by body animation number, one per rendered frame, filled by
        /// AttachNeckOffsets.
        /// </summary>
        public Dictionary<ushort, List<Vector2>> dilv2NeckOffsets = new Dictionary<ushort, List<Vector2>>();
        /// <summary>
        /// Single field for the active beak or sand-kick hitbox.
        /// </summary>
        private SoG.AttackPhase xPeckAttackPhase;
        /// <summary>
        /// Ticks counted by OnUpdate, used for the 20-tick path checks and the 600-tick flight
        /// spacing.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Countdown to the next idle decision, or to the end of ChillinSoon.
        /// </summary>
        private int iNextHardUpdate = 0;
        private bool bInited = false;
        /// <summary>
        /// Last rendered body frame seen; 500 makes the first check count as a change.
        /// </summary>
        private int iPrevRegFrame = 500;
        private byte byLookDir = 1;
        /// <summary>
        /// iCounter value at the last flight started from Walkin.
        /// </summary>
        private int iFliedAt = 0;
        /// <summary>
        /// 0 while alive; from 1 it counts the death timeline.
        /// </summary>
        private int iKillCounter = 0;

        private bool bGonnaDie = false;
        /// <summary>
        /// Raised by time and hits, lowered by each wind-up.
        /// </summary>
        private int iAgressionCounter = 0;

        /// <summary>
        /// Separately drawn head, placed each tick at v2CoreHeadPos plus half the body's render
        /// offset.
        /// </summary>
        public SoG.AnimatedRenderComponent xRCHead;
        /// <summary>
        /// Shadow registered when flight starts and removed on touchdown and death.
        /// </summary>
        public SoG.StaticRenderComponent xRCShadow;
        /// <summary>
        /// When set, every idle peck check passes the aggression-or-roll test.
        /// </summary>
        public bool bDojoVersion;

        /// <summary>
        /// Flight height counter: while positive it lifts the body during 14 and 15 and allows the
        /// descent during 16 and 17.
        /// </summary>
        int iFlyHeightMeister = 0;
        /// <summary>
        /// Set when the flight should start landing; cleared by each take-off.
        /// </summary>
        bool bPrepareLand = false;
        bool bFlyAfterTurn = false;
        /// <summary>
        /// Owner-relative point the head strikes toward; being about to pass it ends the strike.
        /// </summary>
        Vector2 v2PeckTarget = Vector2.Zero;

    }
}
