/*
 * Drives a desert bird enemy through a state machine. On the server or in single player, OnUpdate
 * moves it between idling, walking near a locked target, swooping, being downed and rising, and
 * laying eggs. Clients copy those transitions from server instructions and advanced network
 * messages. enCurrentAction and iCounter are the shared state: iCounter rises on every active
 * update and is reset at most transitions to time the next one. Egg laying has two steps:
 * EnterEggLaying stores the egg's ID and variant and starts an animation, and the egg itself
 * appears only when an animation callback with value 0 fires.
 */
namespace Behaviours
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SoG;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Each instance belongs to one Enemy, stored in base.xOwner. Every movement, effect and
    /// animation switch here acts on that owner.
    /// </summary>
    public class DesertBirdAI : EnemyBehaviour
    {
        /// <summary>
        /// This is the current state. OnUpdate mostly assigns it directly, while ChangeAction also
        /// clears sSubAction. Its int value is what gets sent over the network.
        /// </summary>
        public Action enCurrentAction;
        /// <summary>
        /// FindTarget searches within this radius, and a locked target is dropped once it is more
        /// than twice this far away. It starts at 200, becomes 1000 in RogueLike mode or through
        /// MakeAgressive, and becomes at least 500 after a hit.
        /// </summary>
        public float fAggroDistance = 200f;
        /// <summary>
        /// Kill sets this once. After that, Kill does nothing and OnUpdate skips all state logic,
        /// although iCounter still increments.
        /// </summary>
        private bool bGonnaDie;
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// This is the movement goal for walking and for the swoop approach. The Walkin state
        /// treats Vector2.Zero as "no goal yet" and picks a new one.
        /// </summary>
        private Vector2 v2WantPos = Vector2.Zero;
        private int iCurrentSpeed;
        /// <summary>
        /// Counts ticks since the last reset. Chillin re-targets at 40, a walk step ends at 40,
        /// PreparingForSwoop turns into Swooping at 24, and a finished swoop resets it to 20, so
        /// the next re-target comes after 20 more ticks.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Increases by one for each egg created in OnAnimationCallback.
        /// </summary>
        private int iEggsLayed;
        /// <summary>
        /// Raises the swoop odds: the roll is Next(max(5 - n, 1)) == 0. That gives 1 in 5 right
        /// after a swoop, 1 in 4 after one move, and a certain roll from four moves on. It is reset
        /// to 0 when a swoop begins.
        /// </summary>
        private int iMovesWithoutAttack;
        /// <summary>
        /// 0xffff means no egg is pending, so the animation callback creates an egg only when
        /// another ID has been stored here.
        /// </summary>
        public ushort iNextEggDynamicID = 0xffff;
        /// <summary>
        /// Egg variant. A value above 10 marks an elite egg, and the callback subtracts 10 before
        /// applying the variant.
        /// </summary>
        public int iNextEggType;
        private bool bInMoveBurstEnd;
        public bool bEggSpawnIsElite;
        /// <summary>
        /// Ticks of pushback left while downed. A hit sets it to 10, and each Downed tick subtracts
        /// the owner's facing vector from its position.
        /// </summary>
        private int iShieldKnockLol;
        /// <summary>
        /// Sent and received with action messages. OnUpdate clears the value "Wait" once iCounter
        /// is at least zero.
        /// </summary>
        public string sSubAction = "";
        /// <summary>
        /// Ticks left in the Downed state. The rise animation starts only on the tick this reaches
        /// exactly 0.
        /// </summary>
        private int iDowned;

        /// <summary>
        /// Binds the behaviour to its enemy. In RogueLike mode the aggro radius widens from 200 to
        /// 1000.
        /// </summary>
        public DesertBirdAI(SoG.Enemy xEnemy)
        {
            base.xOwner = xEnemy;
            if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                this.fAggroDistance = 1000f;
            }
        }

        /// <summary>
        /// The network handler uses this, so any received action starts with an empty sub-action
        /// until the sent one is applied.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            this.sSubAction = "";
        }

        /// <summary>
        /// Only the server sends this. Message type 1 writes the action as an int, then the
        /// sub-action string, then the reset flag. OnAdvancedNetworkMessage reads them back in that
        /// same order.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = base.CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((int)this.enCurrentAction);
                msg.Write(this.sSubAction);
                msg.Write(bResetCounter);
                base.SendMessage(msg);
            }
        }

        /// <summary>
        /// Spawns iAmount feather particles at the owner's position; zero or a negative amount
        /// spawns none. Each particle gets a random direction scaled by 0.5 to 2.5. One scalar in
        /// [0,1) sets both its lifetime (60 to 69, from 60 + (int)(10 * scalar)) and its animation
        /// speed (0.7 to 1.3).
        /// </summary>
        public void CreateFeathers(int iAmount)
        {
            for (int i = 0; i < iAmount; i++)
            {
                SortedAnimated.SortedAnimatedEffects _HitEffect_DesertBirdFeatherParticle = SortedAnimated.SortedAnimatedEffects._HitEffect_DesertBirdFeatherParticle;
                Vector2 move = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                float scalar = (float)CAS.RandomInVisual.NextDouble();
                SortedAnimated sortedAnimated = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(base.xOwner.xTransform.v2Pos, _HitEffect_DesertBirdFeatherParticle, move * (0.5f + (((float)Program.GetTheGame().randomInVisual.NextDouble()) * 2f)), 60 + ((int)(10f * scalar)), 15, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                // Adds the bird's own height so the feathers start where the bird is drawn rather
                // than at ground level.
                sortedAnimated.xRenderComponent.fVirtualHeight += base.xOwner.xRenderComponent.fVirtualHeight;
                (sortedAnimated.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (scalar * 0.6f);
                // Uses the same vertical offset as the poof effect in Kill, placing the feathers
                // at the bird's damage-number height.
                sortedAnimated.xRenderComponent.v2OffsetRenderPos.Y = (base.xOwner.v2DamageNumberPosOffset.Y - 30f) + base.xOwner.v2AnimationSpecificDamageNumberPosOffset.Y;
            }
        }

        /// <summary>
        /// Starts the egg-laying state. The egg is not created yet; OnAnimationCallback creates it
        /// later using the ID and variant stored here.
        /// </summary>
        public void EnterEggLaying(ushort iDynamicID, int iVariant)
        {
            // The server or a single player has already advanced the shared ID pool before this
            // call; clients take the ID the server sent and advance their pool here to stay in step.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                DynamicEnvironment.iIDPool = (ushort)(DynamicEnvironment.iIDPool + 1);
            }
            this.iNextEggDynamicID = iDynamicID;
            this.iNextEggType = iVariant;
            // Picks the animation from elite status and current facing. Elite birds use 14 or 15,
            // others use 16 or 17, and facing direction 1 takes the lower number of each pair.
            if (base.bIsElite)
            {
                if (base.xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                {
                    base.xOwner.xRenderComponent.SwitchAnimation(14);
                }
                else
                {
                    base.xOwner.xRenderComponent.SwitchAnimation(15);
                }
            }
            else if (base.xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
            {
                base.xOwner.xRenderComponent.SwitchAnimation(0x10);
            }
            else
            {
                base.xOwner.xRenderComponent.SwitchAnimation(0x11);
            }
            // Set directly instead of through ChangeAction, so sSubAction keeps its value.
            this.enCurrentAction = Action.LayingEgg;
            // Packs the ID, position and variant as floats for instruction 1. A ushort and a small
            // variant convert to float exactly, because float holds integers up to 2^24 without
            // loss.
            float[] values = new float[] { iDynamicID, base.xOwner.xTransform.v2Pos.X, base.xOwner.xTransform.v2Pos.Y, iVariant };
            this.SendClientInstruction(1, values);
        }

        /// <summary>
        /// Client side of SendClientInstruction. IDs: 0 kills, 1 lays an egg, 2 starts the swoop
        /// approach, 3 and 4 turn automatic hit animations off and on around the downed state, and
        /// 5 spawns feathers. Any other ID is ignored.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            switch (byInstructionID)
            {
                case 0:
                    this.Kill();
                    return;

                case 1:
                    // Moves the bird to the server's position before entering egg laying, so the
                    // egg later spawns at the same spot on every machine.
                    base.xOwner.xTransform.SetBoth(new Vector2(afParams[1], afParams[2]));
                    this.EnterEggLaying((ushort)afParams[0], (int)afParams[3]);
                    return;

                case 2:
                    this.v2WantPos = new Vector2(afParams[0], afParams[1]);
                    this.enCurrentAction = Action.PreparingForSwoop;
                    // Resets the counter so the client's PreparingForSwoop reaches 24 ticks in
                    // step with the server.
                    this.iCounter = 0;
                    return;

                case 3:
                    base.xOwner.bAutoSwitchToHitAnimation = false;
                    return;

                case 4:
                    base.xOwner.bAutoSwitchToHitAnimation = true;
                    return;

                case 5:
                    this.CreateFeathers((int)afParams[0]);
                    return;
            }
        }

        /// <summary>
        /// The bGonnaDie check makes repeat calls do nothing. On the first call it plays a poof and
        /// five feathers, marks the owner for destruction, turns off combat collision, makes
        /// movement collision a ghost, cancels any attack and stops syncing animation and position.
        /// </summary>
        public void Kill()
        {
            if (!this.bGonnaDie)
            {
                SortedAnimated animated = Program.game._EffectMaster_AddEffect(new SortedAnimated(base.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                animated.xRenderComponent.fVirtualHeight = base.xOwner.xRenderComponent.fVirtualHeight;
                animated.xRenderComponent.v2OffsetRenderPos.Y = (base.xOwner.v2DamageNumberPosOffset.Y - 30f) + base.xOwner.v2AnimationSpecificDamageNumberPosOffset.Y;
                this.CreateFeathers(5);
                base.xOwner.bToBeDestroyed = true;
                base.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                base.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                base.xOwner.xAttackPhase.CancelPhase();
                base.xOwner.bSyncAnimationWithServer = false;
                base.xOwner.bSyncNetworkPosition = false;
                this.bGonnaDie = true;
            }
        }

        /// <summary>
        /// Sets the aggro radius to 1000, the largest value this class uses.
        /// </summary>
        public override void MakeAgressive()
        {
            this.fAggroDistance = 1000f;
        }

        /// <summary>
        /// Type 0 carries the locked target; a null target sends the bird back to Chillin with its
        /// counter reset. Type 1 carries an action, a sub-action and a counter-reset flag, in the
        /// order SendAction writes them.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byMessageType = msg.ReadByte();
            if (byMessageType == 0)
            {
                base.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (base.xPlayerLockedOnto == null)
                {
                    this.ChangeAction(Action.Chillin);
                    this.iCounter = 0;
                }
            }
            else if (byMessageType == 1)
            {
                Action enChangeTo = (Action)msg.ReadInt32();
                this.ChangeAction(enChangeTo);
                // Overwrites the empty sub-action that ChangeAction just set with the one that was
                // sent.
                this.sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    this.iCounter = 0;
                }
            }
        }

        /// <summary>
        /// Animation events are chosen by their first alterable value. 0 creates the pending egg, 1
        /// plays break dust, 2 and 3 clear or set the flying flag on the first hitbox, and 4 turns
        /// animation sync back on.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                if (this.iNextEggDynamicID != 0xffff)
                {
                    DynamicEnvironmentCodex.bClientCreationEnabled = false;
                    // The egg takes the reserved ID, the bird's position, a height one unit above
                    // the bird and the bird's current collider layer.
                    DesertBirdEgg egg = (DesertBirdEgg)Program.game._EntityMaster_AddDynamicEnvironment(iNextEggDynamicID, DynamicEnvironmentCodex.ObjectTypes.DesertBirdEgg, base.xOwner.xTransform.v2Pos, base.xOwner.xRenderComponent.fVirtualHeight + 1f, base.xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                    SortedAnimated animated = Program.game._EffectMaster_AddEffect(new SortedAnimated(base.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_DesertBirdEggSpawnDust, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    animated.xRenderComponent.fVirtualHeight = base.xOwner.xRenderComponent.fVirtualHeight + 2f;
                    // Example: a stored type of 14 makes an elite egg of variant 4, while a stored
                    // 4 makes a normal egg of variant 4.
                    bool bElite = this.iNextEggType > 10;
                    if (bElite)
                    {
                        this.iNextEggType -= 10;
                    }
                    egg.iVariant = this.iNextEggType;
                    // Only variants 1 to 3 get a tint; any other variant keeps the egg's default
                    // colour.
                    if (this.iNextEggType == 1)
                    {
                        egg.xRenderComponent.cColor = Color.Blue;
                    }
                    else if (this.iNextEggType == 2)
                    {
                        egg.xRenderComponent.cColor = Color.Red;
                    }
                    else if (this.iNextEggType == 3)
                    {
                        egg.xRenderComponent.cColor = Color.Green;
                    }
                    egg.recHomeRectangle = this.recHomeRectangle;
                    if (bElite)
                    {
                        // Elite eggs take 4 hits. Their elite effect shares the egg's transform,
                        // so it follows the egg.
                        egg.iTimesToHitBeforeDestroy = 4;
                        egg.xEliteEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(base.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BuffEffectEliteEnemy, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        egg.xEliteEffect.xRenderComponent.fVirtualHeight = base.xOwner.xRenderComponent.fVirtualHeight;
                        egg.xEliteEffect.xRenderComponent.xTransform = egg.xTransform;
                    }
                    DynamicEnvironmentCodex.bClientCreationEnabled = true;
                    this.iEggsLayed++;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1f)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(base.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_DesertBirdEggSpawnBreak, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = base.xOwner.xRenderComponent.fVirtualHeight;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2f)
            {
                base.xOwner.xCollisionComponent.lxHitboxColliders[0].bIsFlying = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3f)
            {
                base.xOwner.xCollisionComponent.lxHitboxColliders[0].bIsFlying = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4f)
            {
                base.xOwner.bSyncAnimationWithServer = true;
            }
        }

        /// <summary>
        /// Runs when this bird's attack lands. An unshielded hit shows a spark at the impact point,
        /// attached to the victim's transform. A shielded hit knocks the bird down.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    SortedAnimated animated = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    animated.xRenderComponent.fVirtualHeight += base.xOwner.xRenderComponent.fVirtualHeight;
                    animated.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    animated.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
                }
            }
            else
            {
                ushort iDirectionOffset = 0;
                // Facing direction 3 adds 1, so the knockdown animation is 8 or 9.
                if (base.xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
                {
                    iDirectionOffset = 1;
                }
                base.xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirectionOffset + 8), Animation.CancelOptions.UseAnimationDefault);
                this.iShieldKnockLol = 10;
                // Downed time is 180 - 30 × difficulty. At difficulty 1 that is 150 ticks. A
                // perfect guard triples it to 450, and an elite bird then gets 0.7 of that, 315.
                this.iDowned = 180 - (0x1e * GameSessionData.iBaseDifficulty);
                if (xBaseStats.PerfectGuardDeflectionActive)
                {
                    this.iDowned *= 3;
                }
                if (base.bIsElite)
                {
                    this.iDowned = (int)(this.iDowned * 0.7f);
                }
                this.enCurrentAction = Action.Downed;
                base.xOwner.bAutoSwitchToHitAnimation = false;
                // Tells clients to stop switching to the hit animation while the bird is downed.
                this.SendClientInstruction(3, new float[0]);
            }
        }

        public override void OnClientUpdate()
        {
            // On a client, OnUpdate only advances iCounter and the swoop approach movement,
            // because the rest of its logic is limited to non-clients.
            this.OnUpdate();
            // The bInCatchUpUpdate flag prevents re-entry while a client runs one extra catch-up update per
            // frame until iClientDelayToCover reaches zero.
            if ((this.iClientDelayToCover > 0) && !base.bInCatchUpUpdate)
            {
                base.bInCatchUpUpdate = true;
                // Advances the animation one extra tick as well, so it keeps pace with the extra
                // logic tick.
                base.xOwner.xRenderComponent.Update();
                this.OnUpdate();
                this.iClientDelayToCover--;
                base.bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// Only the server or a single player decides death. It kills the bird locally and sends
        /// instruction 0 so that clients also call Kill.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2 = Utility.Normalize(base.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fDamageModifier = xKillingAP.xStats.fDamageModifier;
                if (fDamageModifier > 1.5f)
                {
                    fDamageModifier = 1.5f;
                }
                v2 *= fDamageModifier;
                this.Kill();
                this.SendClientInstruction(0, new float[0]);
            }
        }

        /// <summary>
        /// Raises aggro to at least 500 and spawns iBreakingPower / 3 + 1 feathers; for example, 7
        /// gives 3. The same count goes to clients with instruction 5.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            this.fAggroDistance = Math.Max(this.fAggroDistance, 500f);
            int amount = (xAtPhase.xStats.iBreakingPower / 3) + 1;
            this.CreateFeathers(amount);
            this.SendClientInstruction(5, new float[] { amount });
            // A swoop is interrupted only when the swoop animation is between frames 12 and 18, as
            // Utility.IsWithinRange judges it, and the hit has breaking power of 6 or more. The
            // downed time here has no perfect-guard or elite scaling.
            if ((this.enCurrentAction == Action.Swooping) && Utility.IsWithinRange(base.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame, 12, 0x12) && (xAtPhase.xStats.iBreakingPower >= 6))
            {
                ushort iDirectionOffset = 0;
                if (base.xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
                {
                    iDirectionOffset = 1;
                }
                base.xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirectionOffset + 8), Animation.CancelOptions.UseAnimationDefault);
                this.iShieldKnockLol = 10;
                this.iDowned = 180 - (0x1e * GameSessionData.iBaseDifficulty);
                this.enCurrentAction = Action.Downed;
                base.xOwner.bAutoSwitchToHitAnimation = false;
                // Mirrors the shield case: clients stop switching to the hit animation while the
                // bird is downed.
                this.SendClientInstruction(3, new float[0]);
            }
        }

        public override void OnUpdate()
        {
            if (base.bActive)
            {
                // Counts up even while dying, before any state is checked, so every threshold test
                // sees the already-incremented value.
                this.iCounter++;
                if (!this.bGonnaDie)
                {
                    if (this.enCurrentAction == Action.PreparingForSwoop)
                    {
                        // Approach speed is min(2 × movement speed, distance / 15), which slows
                        // the bird near the goal. Example: 90 units away with speed 3 gives min(6,
                        // 6) = 6.
                        float fSwoopSpeed = Math.Min((float)(base.xOwner.xBaseStats.fMovementSpeed * 2f), (float)(Vector2.Distance(this.v2WantPos, base.xOwner.xTransform.v2Pos) / 15f));
                        base.xOwner.xTransform.v2Pos += Utility.Normalize(this.v2WantPos - base.xOwner.xTransform.v2Pos) * fSwoopSpeed;
                        // The counter was reset on entry and increments before this check, so
                        // Swooping begins on the 24th update.
                        if (this.iCounter == 0x18)
                        {
                            this.iCounter = 0;
                            this.enCurrentAction = Action.Swooping;
                        }
                    }
                    // All state decisions below run only on the server or in single player;
                    // clients learn the results through instructions and messages.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // While idle, the bird re-evaluates its target every 40 ticks.
                        if ((this.enCurrentAction == Action.Chillin) && (this.iCounter >= 40))
                        {
                            this.iCounter = 0;
                            if ((base.xPlayerLockedOnto != null) && (Vector2.Distance(base.xPlayerLockedOnto.xTransform.v2Pos, base.xOwner.xTransform.v2Pos) > (this.fAggroDistance * 2f)))
                            {
                                base.xPlayerLockedOnto = null;
                            }
                            float fTargetDistance;
                            WorldActor xTarget = base.FindTarget(TargetSearchParameters.Closest, this.fAggroDistance, out fTargetDistance);
                            // A taunt source replaces the closest target if it is less than twice
                            // the aggro radius away.
                            if (((base.xTauntSource != null) && (xTarget != base.xTauntSource)) && (Vector2.Distance(base.xTauntSource.xTransform.v2Pos, base.xOwner.xTransform.v2Pos) < (this.fAggroDistance * 2f)))
                            {
                                xTarget = base.xTauntSource;
                            }
                            // If no new target is found, the previous lock is kept.
                            if (xTarget != null)
                            {
                                base.xPlayerLockedOnto = xTarget;
                            }
                            if (base.xPlayerLockedOnto != null)
                            {
                                this.enCurrentAction = Action.Walkin;
                            }
                        }
                        if (this.enCurrentAction == Action.Walkin)
                        {
                            if (base.xPlayerLockedOnto == null)
                            {
                                this.enCurrentAction = Action.Chillin;
                                this.iCounter = 0;
                                return;
                            }
                            // Returns while still in Walkin; the null check at the top sends the
                            // bird to Chillin on the next update.
                            if (Vector2.Distance(base.xPlayerLockedOnto.xTransform.v2Pos, base.xOwner.xTransform.v2Pos) > (this.fAggroDistance * 2f))
                            {
                                base.xPlayerLockedOnto = null;
                                return;
                            }
                            if (this.v2WantPos == Vector2.Zero)
                            {
                                // The goal is the target's believed position (argument 0.4) plus
                                // the randomized direction scaled by 25 to 54, because Next(30)
                                // returns 0 to 29 and 0x19 adds 25.
                                this.v2WantPos = base.xPlayerLockedOnto.GetBelievedPosition(0.4f) + ((Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (CAS.RandomInVisual.Next(30) + 0x19)));
                                this.iCounter = 0;
                            }
                            else
                            {
                                // Speed is min(movement speed, distance / 25), so the bird
                                // decelerates as it closes in on the goal.
                                float fSpeed = Math.Min(base.xOwner.xBaseStats.fMovementSpeed, (float)(Vector2.Distance(this.v2WantPos, base.xOwner.xTransform.v2Pos) / 25f));
                                base.xOwner.xTransform.v2Pos += Utility.Normalize(this.v2WantPos - base.xOwner.xTransform.v2Pos) * fSpeed;
                            }
                            // A walk step ends after 40 ticks, or once the goal is closer than one
                            // tick of movement speed.
                            if ((this.iCounter >= 40) || (Vector2.Distance(this.v2WantPos, base.xOwner.xTransform.v2Pos) < base.xOwner.xBaseStats.fMovementSpeed))
                            {
                                this.v2WantPos = Vector2.Zero;
                                // Both conditions must hold: the odds roll succeeds, and the bird
                                // is within 60 units of its target.
                                bool swoopDown = (CAS.RandomInLogic.Next(Math.Max(5 - this.iMovesWithoutAttack, 1)) == 0) && (Vector2.Distance(base.xOwner.xTransform.v2Pos, base.xPlayerLockedOnto.xTransform.v2Pos) < 60f);
                                if (swoopDown)
                                {
                                    // Swoop start points lie 70 units to either side of the
                                    // target. When the target has a smaller X than the bird, the
                                    // start at larger X is tried first.
                                    Vector2 v2RightOfTarget = base.xPlayerLockedOnto.xTransform.v2Pos + new Vector2(70f, 0f);
                                    Vector2 v2LeftOfTarget = base.xPlayerLockedOnto.xTransform.v2Pos + new Vector2(-70f, 0f);
                                    List<Vector2> lv2SwoopStarts = new List<Vector2>();
                                    if (base.xPlayerLockedOnto.xTransform.v2Pos.X < base.xOwner.xTransform.v2Pos.X)
                                    {
                                        lv2SwoopStarts.Add(v2RightOfTarget);
                                        lv2SwoopStarts.Add(v2LeftOfTarget);
                                    }
                                    else
                                    {
                                        lv2SwoopStarts.Add(v2LeftOfTarget);
                                        lv2SwoopStarts.Add(v2RightOfTarget);
                                    }
                                    for (int i = 0; i < lv2SwoopStarts.Count; i++)
                                    {
                                        Vector2 v2SwoopStart = lv2SwoopStarts[i];
                                        // A start point is accepted only if it is within 80 units
                                        // of the bird and the static-geometry ray cast from the
                                        // target to it reports no hit.
                                        if ((Vector2.Distance(v2SwoopStart, base.xOwner.xTransform.v2Pos) <= 80f) && !Program.game._CollisionMaster_RayCastVsStatic(base.xPlayerLockedOnto.xTransform.v2Pos, v2SwoopStart, 5f, 7, base.xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                                        {
                                            this.v2WantPos = v2SwoopStart;
                                            // Attack animation 2 is used when the start point lies
                                            // at smaller X than the target, and 3 otherwise.
                                            if (v2SwoopStart.X < base.xPlayerLockedOnto.xTransform.v2Pos.X)
                                            {
                                                Program.game._Enemy_EnterAttackAnimation(base.xOwner, 2);
                                            }
                                            else
                                            {
                                                Program.game._Enemy_EnterAttackAnimation(base.xOwner, 3);
                                            }
                                            this.iMovesWithoutAttack = 0;
                                            this.enCurrentAction = Action.PreparingForSwoop;
                                            this.iCounter = 0;
                                            // Sends the goal with instruction 2 so clients run the
                                            // same approach.
                                            this.SendClientInstruction(2, new float[] { this.v2WantPos.X, this.v2WantPos.Y });
                                            return;
                                        }
                                    }
                                }
                                // Reached when no swoop was rolled, or when a rolled swoop found
                                // no usable start point.
                                this.iMovesWithoutAttack++;
                                // The egg chance starts at 0.25 and drops by 0.075 for each
                                // existing egg or active bird-swarm spell. Two of them give 0.10,
                                // and four or more leave it at or below zero, so the roll can
                                // never pass.
                                double dEggChance = 0.25;
                                int iEggsAndSwarms = 0;
                                foreach (DynamicEnvironment environment in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                                {
                                    if (environment.enType == DynamicEnvironmentCodex.ObjectTypes.DesertBirdEgg)
                                    {
                                        iEggsAndSwarms++;
                                    }
                                }
                                foreach (ISpellInstance instance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                                {
                                    if (instance.enType == SpellCodex.SpellTypes._EnemySkill_BirdSwarm)
                                    {
                                        iEggsAndSwarms++;
                                    }
                                }
                                dEggChance -= iEggsAndSwarms * 0.075f;
                                if (swoopDown)
                                {
                                    dEggChance += 0.25;
                                }
                                // If a swoop was rolled but could not start, an egg is laid
                                // regardless of the roll.
                                if (swoopDown || CAS.RandomInLogic.NextDouble() <= dEggChance)
                                {
                                    int iEggType = CAS.RandomInLogic.Next(3) + 1;
                                    iEggType = 4;
                                    // Elite birds add 10 to the type; the animation callback reads
                                    // that back as the elite flag.
                                    if (base.bIsElite)
                                    {
                                        iEggType += 10;
                                    }
                                    // The postfix increment reserves the current pool value as the
                                    // egg's ID and then advances the pool. Clients advance their
                                    // own pool in EnterEggLaying.
                                    this.EnterEggLaying(DynamicEnvironment.iIDPool++, iEggType);
                                    return;
                                }
                            }
                            // Faces the target: direction 1 when the bird has a smaller X than the
                            // target, otherwise 3, using walk animation 0 or 1 to match.
                            byte byDirection = (base.xOwner.xTransform.v2Pos.X < base.xPlayerLockedOnto.xTransform.v2Pos.X) ? ((byte)1) : ((byte)3);
                            if (base.xOwner.byAnimationDirection != byDirection)
                            {
                                // Restores the elapsed ticks after switching, so turning around
                                // does not restart the walk cycle.
                                float fPassedTicks = base.xOwner.xRenderComponent.fPassedTicks;
                                base.xOwner.xRenderComponent.SwitchAnimation((byDirection == 1) ? ((ushort)0) : ((ushort)1));
                                base.xOwner.xRenderComponent.fPassedTicks = fPassedTicks;
                                base.xOwner.xRenderComponent.Update();
                            }
                        }
                        // The swoop ends when the active animation is back to 0 or 1. Setting the
                        // counter to 20 makes the next idle re-target come 20 ticks later.
                        if ((this.enCurrentAction == Action.Swooping) && (base.xOwner.xRenderComponent.iActiveAnimation <= 1))
                        {
                            this.enCurrentAction = Action.Chillin;
                            this.iCounter = 20;
                        }
                        if (this.enCurrentAction == Action.Downed)
                        {
                            // Pushes the bird back along its facing vector for the first 10 downed
                            // ticks.
                            if (this.iShieldKnockLol > 0)
                            {
                                this.iShieldKnockLol--;
                                Vector2 v2Knockback = Utility.AnimationDirectionToVector2(base.xOwner.byAnimationDirection);
                                base.xOwner.xTransform.v2Pos -= v2Knockback;
                            }
                            this.iDowned--;
                            ushort iRiseAnimation = 12;
                            if (base.xOwner.byAnimationDirection == 3)
                            {
                                iRiseAnimation = (ushort)(iRiseAnimation + 1);
                            }
                            if (this.iDowned == 0)
                            {
                                base.xOwner.xRenderComponent.SwitchAnimation(iRiseAnimation, Animation.CancelOptions.UseAnimationDefault);
                                // Turns clients' automatic hit animation back on as the rise
                                // begins.
                                this.SendClientInstruction(4, new float[0]);
                                this.enCurrentAction = Action.Rising;
                            }
                        }
                        // Rising and egg laying both end once the active animation has returned to
                        // 0 or 1.
                        if (((this.enCurrentAction == Action.Rising) || (this.enCurrentAction == Action.LayingEgg)) && (base.xOwner.xRenderComponent.iActiveAnimation <= 1))
                        {
                            this.enCurrentAction = Action.Chillin;
                            this.iCounter = 0;
                        }
                        if ((this.sSubAction == "Wait") && (this.iCounter >= 0))
                        {
                            this.sSubAction = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SendAction casts these values to int, so changing the declaration order changes the
        /// numbers that go over the network.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            PreparingForSwoop,
            Swooping,
            Downed,
            Rising,
            LayingEgg
        }
    }
}
