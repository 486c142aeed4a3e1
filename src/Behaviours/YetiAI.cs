/*
 * Runs a yeti enemy as a per-tick state machine kept in enCurrentAction. In Chillin it looks for a
 * target, and in ClosingIn it walks to a spot just in front of that target. There it either starts
 * a melee attack or, once enough ticks have passed, an ice breath. The breath has two timed
 * phases: Breathe, then Blow, which grows a knockback collider and sprays snowflakes. The host
 * drives these changes and sends each action and target change to clients. Clients replay the
 * snowflakes in OnClientUpdate. iCounter is the shared tick clock, and it is reset or made
 * negative at each phase change.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class YetiAI : EnemyBehaviour
    {
        /// <summary>
        /// States of the AI. The numeric values go over the network as an int in SendAction, so
        /// their order must match on host and client.
        /// </summary>
        public enum Action : int
        {
            Chillin, ClosingIn, NormalAttack, TakingDamage,
            IceBreath_Breathe, IceBreath_Blow
        }

        /// <summary>
        /// Radius in which UpdateTarget looks for a target. It is raised to 1000 in RogueLike mode
        /// or by MakeAgressive, set to 500 by a taunt, and kept at 500 or more once hit. ClosingIn
        /// gives up past 1.6 times this value.
        /// </summary>
        public float fAggroDistance = 200;

        /// <summary>
        /// Tick clock for the current action. It is set to -60 together with the "Wait" sub action
        /// to make a 60-tick pause before OnUpdate goes on.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Counts down by one each host update. Kill sets it to 20000.
        /// </summary>
        private int iNextHardUpdate = 0;

        /// <summary>
        /// Unit step applied to the position each ClosingIn tick. Hits clear it while the yeti is
        /// alive.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;

        private Item xTargetItem;

        /// <summary>
        /// Sub state inside an action: "" (none), "Attacking" (melee animation playing) or "Wait"
        /// (pause until iCounter reaches 0). ChangeAction clears it.
        /// </summary>
        public string sSubAction = "";
        /// <summary>
        /// Set once by Kill. It stops OnUpdate and makes later Kill calls do nothing.
        /// </summary>
        private bool bGonnaDie = false;

        private int iCurrentSpeed;

        /// <summary>
        /// Ticks since the last breath. A breath needs at least 400, and starting a breath sets it
        /// to -120, so breaths are at least 520 ticks apart.
        /// </summary>
        private int iCounterSinceLastBreath = 0;
        /// <summary>
        /// When true, ClosingIn always picks the melee attack, and the breath animation callback
        /// skips the frost and ice cloud.
        /// </summary>
        public bool bNoBreathAttacks = false;

        public YetiAI.Action enCurrentAction;
        /// <summary>
        /// Collider set for the Blow phase. It is null outside that phase and is built by
        /// CreateBreathAP and cleared by RemoveBreathAP.
        /// </summary>
        private AttackPhase xBreathAttackPhase = null;

        /// <summary>
        /// Stores the owner and widens the aggro radius from 200 to 1000 in RogueLike game mode.
        /// </summary>
        public YetiAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// A taunt sets the aggro radius to 500 and locks onto the taunter at once, without waiting
        /// for UpdateTarget.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            fAggroDistance = 500;
            this.xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Only the host or a single-player game runs the death. It kills locally and then sends
        /// instruction 0, which InstructionsFromServer on each client turns into the same Kill
        /// call.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                this.Kill();
                this.SendClientInstruction(0, new float[0]);
            }
        }

        /// <summary>
        /// Puts the yeti in its dying state. It is guarded by bGonnaDie, so a second call from the
        /// host path or a network instruction has no effect.
        /// </summary>
        public void Kill()
        {
            if (this.bGonnaDie)
            {
                return;
            }
            this.iNextHardUpdate = 20000;
            // Death animations are numbered 28 plus the facing direction (0 to 3).
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + this.xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            Program.GetTheGame().xSoundSystem.PlayCue("Yeti_Death", this.xOwner, true, false);
            // Turns off combat colliders and makes the movement colliders ghosts, so the dying
            // body neither hits nor blocks.
            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            // Stops any melee attack phase and a breath collider in progress, so a yeti killed
            // mid-breath leaves no live hitbox.
            this.xOwner.xAttackPhase.CancelPhase();
            this.RemoveBreathAP();
            // Stops animation and position sync, so each machine plays the death on its own
            // without being overwritten by server state.
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
            this.bGonnaDie = true;
            this.xOwner.xBaseStats.UnlistStatusEffect(BaseStats.StatusEffectSource.Chilled);
            this.enCurrentAction = YetiAI.Action.Chillin;
        }

        /// <summary>
        /// Changes the action and always clears the sub action. Callers that need "Wait" or a
        /// received sub action must set it after this call.
        /// </summary>
        private void ChangeAction(YetiAI.Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            this.sSubAction = "";
        }

        /// <summary>
        /// Host only. Sends message tag 1: a byte 1, the action as int, the sub action string and
        /// whether clients reset iCounter. OnAdvancedNetworkMessage reads these in the same order.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = this.CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((int)this.enCurrentAction);
                msg.Write(this.sSubAction);
                msg.Write(bResetCounter);
                this.SendMessage(msg);
            }
        }

        /// <summary>
        /// Builds the Blow hitbox. It unregisters any earlier phase first, so only one breath phase
        /// is registered at a time. Two sphere colliders, of radius 6 and 9, sit ahead of the mouth
        /// on the facing side. The farther one grows and moves outward in OnUpdate.
        /// </summary>
        private void CreateBreathAP()
        {
            if (this.xBreathAttackPhase != null)
            {
                this.xBreathAttackPhase.UnregisterCurrent();
            }
            this.xBreathAttackPhase = new AttackPhase(this.xOwner);
            this.xBreathAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
            this.xBreathAttackPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            Vector2 v2Displ = Vector2.Zero;
            Vector2 v2Displ1 = Vector2.Zero;
            // Offsets per facing: 0 is up (negative Y), 1 is right, 2 is down, 3 is left. The
            // second collider always sits farther out than the first.
            if (xOwner.byAnimationDirection == 0)
            {
                v2Displ = new Vector2(0, -24);
                v2Displ1 = new Vector2(0, -38);
            }
            if (xOwner.byAnimationDirection == 1)
            {
                v2Displ = new Vector2(18, -8);
                v2Displ1 = new Vector2(26, -6);
            }
            if (xOwner.byAnimationDirection == 2)
            {
                v2Displ = new Vector2(0, 10);
                v2Displ1 = new Vector2(0, 16);
            }
            if (xOwner.byAnimationDirection == 3)
            {
                v2Displ = new Vector2(-18, -8);
                v2Displ1 = new Vector2(-26, -6);
            }
            SphereCollider xColA = new SphereCollider(6, v2Displ, this.xOwner.xTransform, 10000, xOwner);
            SphereCollider xColB = new SphereCollider(9, v2Displ1, this.xOwner.xTransform, 10000, xOwner);
            this.xBreathAttackPhase.lxCurrentColliders.Add(xColA);
            this.xBreathAttackPhase.lxCurrentColliders.Add(xColB);
            xColA.xAttackPhase = this.xBreathAttackPhase;
            xColB.xAttackPhase = this.xBreathAttackPhase;
            xColA.ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            xColB.ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            // The phase deals no damage. It only pushes with knockback 5 along the facing. The
            // freeze, chill and shield damage are applied in OnAttackHit while the action is
            // IceBreath_Blow.
            this.xBreathAttackPhase.xStats.iBreakingPower = 1;
            this.xBreathAttackPhase.xStats.fKnockBack = 5;
            this.xBreathAttackPhase.xStats.iBaseDamage = 0;
            this.xBreathAttackPhase.xStats.bDontTriggerPlayerInvincibility = true;
            this.xBreathAttackPhase.xStats.bNonDamaging = true;
            this.xBreathAttackPhase.xStats.enAttackElement = AttackStats.Element.Neutral;
            this.xBreathAttackPhase.xStats.enAttackType = AttackStats.Type.Physical;
            this.xBreathAttackPhase.xStats.bKnockbackShieldRedistribution = false;
            // The knockback direction is fixed to the facing vector instead of coming from where
            // the collider touched.
            if (xOwner.byAnimationDirection == 0)
            {
                xBreathAttackPhase.xStats.v2AttackDirectionOverride = new Vector2(0, -1f);
            }
            else if (xOwner.byAnimationDirection == 1)
            {
                xBreathAttackPhase.xStats.v2AttackDirectionOverride = new Vector2(1f, 0);
            }
            else if (xOwner.byAnimationDirection == 2)
            {
                xBreathAttackPhase.xStats.v2AttackDirectionOverride = new Vector2(0, 1f);
            }
            else if (xOwner.byAnimationDirection == 3)
            {
                xBreathAttackPhase.xStats.v2AttackDirectionOverride = new Vector2(-1f, 0);
            }
            this.xBreathAttackPhase.RegisterCurrent();
        }

        /// <summary>
        /// Unregisters and clears the breath phase. It can be called when no phase exists, as Kill
        /// does.
        /// </summary>
        private void RemoveBreathAP()
        {
            if (this.xBreathAttackPhase != null)
            {
                this.xBreathAttackPhase.UnregisterCurrent();
            }
            this.xBreathAttackPhase = null;
        }

        /// <summary>
        /// Hits made during Blow come from the breath phase. They affect only players and never
        /// show the hit spark. All other hits show the spark.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (this.enCurrentAction == YetiAI.Action.IceBreath_Blow)
            {
                if (xBaseStats.xOwner is PlayerEntity)
                {
                    PlayerEntity player = (xBaseStats.xOwner as PlayerEntity);

                    // A shielded player takes 3 + (1 + difficulty) damage, for example 6 at
                    // difficulty 2. An unshielded player is frozen unless its active animation is
                    // in 2600 to 2603.
                    if (xAtColData.bShielded)
                    {
                        Program.game._Player_TakeDamage(player.Owner, 3 + (1 + CAS.DifficultySetting), 1);
                    }
                    else if (!Utility.IsWithinRange(player.xRenderComponent.iActiveAnimation, 2600, 2603))
                    {
                        FrozenPlayer xPlayerEffect = (Program.game._EntityMaster_AddDynamicEnvironment(
                            DynamicEnvironmentCodex.ObjectTypes.FrozenPlayer,
                            player.xTransform.v2Pos) as FrozenPlayer);
                        xPlayerEffect.SetPlayer(player);
                    }

                    // Chill and slow last 300 ticks at a 0.7 speed modifier. A player holding the
                    // MtBloom_PoisonFlower card has the duration cut by the card's percentage, so
                    // 20 would give 300 * 0.8 = 240.
                    float fTimeToSet = 300;
                    float fSpeedModifier = 0.7f;

                    if (player.Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower))
                    {
                        fTimeToSet *= (1.0f - SpellVariable.Get(SpellVariable.Handle.Card_ToxicTulip_DebuffDurationReduction) / 100);
                    }

                    xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.Chilled, (int)fTimeToSet);
                    xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.StatusEffect_Slow, (int)fTimeToSet);
                    // The slow status is always added, but the actual move speed debuff is skipped
                    // for slow-immune targets.
                    if (!xBaseStats.bSlowImmunity)
                    {
                        xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat((int)fTimeToSet, fSpeedModifier), false);
                    }
                }
                return;
            }
            // The spark is spawned at the impact point, takes the transform of the hit actor and
            // its height is raised by the yeti's height, so it follows the target 10 units above.
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect xEffect = Program.game
                                          ._EffectMaster_AddEffect(
                                          new SortedAnimated(
                                          xAtColData.v2PointOfImpact,
                                          SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
                                          RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xEffect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        /// <summary>
        /// Instruction 0 is the death sent by OnDeathOverride on the host.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.Kill();
            }
        }

        /// <summary>
        /// Client side of the host messages. Tag 0 carries the new target from UpdateTarget, and
        /// tag 1 carries an action change from SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byInstruction = msg.ReadByte();

            if (byInstruction == 0)
            {
                this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                // Losing the target on a client drops it back to Chillin with a fresh counter,
                // matching the host.
                if (this.xPlayerLockedOnto == null)
                {
                    this.ChangeAction(YetiAI.Action.Chillin);
                    this.iCounter = 0;
                }
            }
            else if (byInstruction == 1)
            {
                // ChangeAction clears sSubAction, so the received string must be assigned after
                // it, or "Wait" would be lost.
                YetiAI.Action enNextAction = (YetiAI.Action)msg.ReadInt32();
                this.ChangeAction(enNextAction);
                this.sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    this.iCounter = 0;
                }
            }
        }

        /// <summary>
        /// Any hit cancels the walk step (unless dying) and raises the aggro radius to at least
        /// 500, so a yeti attacked from outside 200 notices.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (!this.bGonnaDie)
            {
                this.v2RandMoveDir = Vector2.Zero;
            }
            base.OnHitByAttack(xAtColData, xAtPhase);
            this.fAggroDistance = System.Math.Max(this.fAggroDistance, 500);
            // Switches the target to a non-enemy attacker when that attacker is nearer than the
            // current target's believed position. Attacks from other enemies never steal focus.
            if (this.xPlayerLockedOnto != null)
            {
                if (xAtPhase.xOwner != null)
                {
                    if (xAtPhase.xOwner is WorldActor)
                    {
                        if (!(xAtPhase.xOwner is Enemy))
                        {
                            if (Vector2.Distance(xAtPhase.xOwner.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) < Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(.4f), this.xOwner.xTransform.v2Pos))
                            {
                                this.xPlayerLockedOnto = (xAtPhase.xOwner as WorldActor);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Animation events pass their kind in afAlterableValues[0]. Kind 0 is the breath hitting
        /// the ground, and kind 1 makes elite yetis drop a crate.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                Program.game.xCamera.SetShake(30);
                if (!this.bNoBreathAttacks)
                {
                    // Frost sprites and the ice cloud share a lifetime of 300 ticks, so they
                    // vanish together.
                    int iEffectDeath = 300;

                    Vector2 v2Center = xOwner.xTransform.v2Pos;

                    // The centre is pushed 24 units ahead when facing sideways and 14 when facing
                    // up or down.
                    if (xOwner.byAnimationDirection == 1 || xOwner.byAnimationDirection == 3)
                    {
                        v2Center += Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 24;
                    }
                    else
                    {
                        v2Center += Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 14;
                    }

                    // Scatters 30 frost pairs, an above sprite and a below sprite at the same
                    // spot, at random points up to 24 units from the centre. Each gets a
                    // PeriodicalAnimationSwitch watcher using the shared lifetime.
                    for (int i = 0; i < 30; i++)
                    {
                        Vector2 v2Rand = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        Vector2 v2 = v2Rand * 24 * (float)CAS.RandomInVisual.NextDouble() + v2Center;

                        var xAnimatedA = Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(
                                v2,
                                SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Small,
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated();

                        Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(xAnimatedA, 2, iEffectDeath, new ushort[0]), true);

                        var xAnimatedB = Program.game._EffectMaster_AddEffect(
                            new SortedAnimated(
                                v2,
                                SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Small,
                                RenderMaster.SubRenderLayer.Unregistered,
                                Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated();

                        Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(xAnimatedB, 2, iEffectDeath, new ushort[0]), true);
                    }

                    // The slippery ice cloud gets its own radius 18 debuff collider on the yeti's
                    // collider layer, so it reaches the actors on that layer.
                    var crt = (SlipperySurface)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.CloudEffect_Ice, v2Center, 0, 1);
                    crt.colDebuffCollider = new SphereCollider(18, Vector2.Zero, crt.xTransform, 0, crt);
                    crt.colDebuffCollider.ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    crt.iDeath = iEffectDeath;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1 && this.bIsElite)
            {
                // Only the host spawns the crate, 15 units behind the yeti (the facing vector
                // negated). It lasts 300 ticks and deals 40 + 15 per difficulty level, for example
                // 70 at difficulty 2.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Vector2 v2Place = this.xOwner.xTransform.v2Pos + (-Utility.AnimationDirectionToVector2(this.xOwner.byAnimationDirection) * 15);
                    int iTimeToDie = (int)(5.0f * 60);
                    DamagingCrateArchetype xCrate = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DamagingCrate, v2Place, this.xOwner.xRenderComponent.fVirtualHeight, this.xOwner.xCollisionComponent.ibitCurrentColliderLayer) as DamagingCrateArchetype;
                    xCrate.iDestroyAt = iTimeToDie;
                    xCrate.xAttackPhase.xStats.iBaseDamage = 40 + CAS.DifficultySetting * 15;
                    // The crate's first attack collider is put on the crate's own layer, which the
                    // crate takes from the yeti's layer when it is created.
                    xCrate.xAttackPhase.lxCurrentColliders[0].ibitLayers = xCrate.xCollisionComponent.ibitCurrentColliderLayer;
                }
            }
        }

        /// <summary>
        /// Picks the closest target within fAggroDistance. A taunt source inside that radius
        /// overrides the choice. The host broadcasts the result with tag 0 only when it differs
        /// from the previous target, including a change to null.
        /// </summary>
        public void UpdateTarget()
        {
            WorldActor xOriginalTarget = this.xPlayerLockedOnto;

            float fDiscard;
            this.xPlayerLockedOnto = this.FindTarget(TargetSearchParameters.Closest, this.fAggroDistance, out fDiscard);
            if (this.xTauntSource != null && Vector2.Distance(this.xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < this.fAggroDistance)
            {
                this.xPlayerLockedOnto = this.xTauntSource;
            }

            if (this.xPlayerLockedOnto != xOriginalTarget
                && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = this.CreateMessage(false);
                msg.Write((byte)0);
                Program.game._EntityMaster_WriteActor(msg, this.xPlayerLockedOnto);
                this.SendMessage(msg);
            }
        }

        /// <summary>
        /// The client clock runs even though the host decides the actions. It spawns the same Blow
        /// snowflakes as the host's OnUpdate, so clients see the breath too. At tick 60 and later
        /// it switches to the animation numbered direction plus 24, as the host does when the
        /// breath ends.
        /// </summary>
        public override void OnClientUpdate()
        {
            ++iCounter;

            if (this.enCurrentAction == Action.IceBreath_Blow)
            {
                if (this.iCounter >= 12)
                {
                    Vector2 v2Pos = xOwner.xTransform.v2Pos;
                    if (xOwner.byAnimationDirection == 0)
                    {
                        v2Pos += new Vector2(0, -23);
                    }
                    else if (xOwner.byAnimationDirection == 1)
                    {
                        v2Pos += new Vector2(15, -16);
                    }
                    else if (xOwner.byAnimationDirection == 2)
                    {
                        v2Pos += new Vector2(0, -11);
                    }
                    else if (xOwner.byAnimationDirection == 3)
                    {
                        v2Pos += new Vector2(-15, -16);
                    }
                    if (iCounter % 2 == 0)
                    {
                        float fRotate = 0;
                        if (xOwner.byAnimationDirection == 0 || xOwner.byAnimationDirection == 2)
                        {
                            fRotate = -0.7f + 1.4f * (float)CAS.RandomInVisual.NextDouble();
                        }
                        else if (xOwner.byAnimationDirection == 1)
                        {
                            fRotate = -0.3f + 1f * (float)CAS.RandomInVisual.NextDouble();
                        }
                        else if (xOwner.byAnimationDirection == 3)
                        {
                            fRotate = 0.3f + -1f * (float)CAS.RandomInVisual.NextDouble();
                        }
                        Vector2 v2Dir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                        v2Dir = Utility.RotateDirectionVector(v2Dir, fRotate);
                        float fMod = 2 - 1f * (iCounter / ((float)60));

                        SortedAnimated.SortedAnimatedEffects enSnowflakeChange;

                        if(CAS.RandomInVisual.Next(2) == 0)
                        {
                            enSnowflakeChange = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA;
                        }
                        else
                        {
                            enSnowflakeChange = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeB;
                        }

                        _Effect_MovingAnimated xNew = Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(v2Pos, enSnowflakeChange, v2Dir * fMod, 60, 12, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
                        xNew.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 15;
                        xNew.fRotationMod = 0.1f * (float)CAS.RandomInVisual.NextDouble();
                        if (xOwner.byAnimationDirection == 3)
                        {
                            xNew.fRotationMod *= -1;
                        }
                    }
                }
                if (this.iCounter >= 60)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 24));
                }
            }
        }

        /// <summary>
        /// Host and single-player tick. A dying yeti does nothing. All three counters advance
        /// before the action logic, so a "Wait" set with iCounter = -60 ends after 60 calls.
        /// </summary>
        public override void OnUpdate()
        {
            if (this.bGonnaDie)
            {
                return;
            }

            this.iCounter++;
            --this.iNextHardUpdate;
            ++this.iCounterSinceLastBreath;

            if (sSubAction == "Wait")
            {
                if (this.iCounter >= 0)
                {
                    sSubAction = "";
                }
                else
                {
                    return;
                }
            }
            // Only the host looks for targets. Clients leave Chillin when the tag 1 message
            // arrives.
            if (this.enCurrentAction == Action.Chillin)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.UpdateTarget();
                    if (this.xPlayerLockedOnto != null)
                    {
                        this.ChangeAction(Action.ClosingIn);
                        SendAction(false);
                    }
                }
            }
            if (this.enCurrentAction == Action.ClosingIn)
            {
                // The target can become null through UpdateTarget on the host or a tag 0 message
                // on a client.
                if (this.xPlayerLockedOnto == null)
                {
                    this.ChangeAction(Action.Chillin);
                    return;
                }
                // While the melee animation (8 to 11 plus direction) plays, the yeti stands still.
                // Once it ends, a 60-tick wait follows.
                if (sSubAction == "Attacking")
                {
                    if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 8, 11))
                    {
                        sSubAction = "Wait";
                        iCounter = -60;
                    }
                    return;
                }

                // The goal is 10 units from the target's believed position, on the side facing the
                // yeti along the nearest of the four facings. This lines the yeti up in front of
                // the target rather than on top of it.
                Vector2 v2Direction = -Utility.AnimationDirectionToVector2(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos)));
                Vector2 v2Next = xPlayerLockedOnto.GetBelievedPosition(0.4f) + 10 * v2Direction;
                this.v2RandMoveDir = Utility.Normalize(v2Next - this.xOwner.xTransform.v2Pos);

                float fDistance = Vector2.Distance(this.xOwner.xTransform.v2Pos, v2Next);
                // Within 15 units of the goal it attacks: melee while the breath is cooling down
                // (under 400 ticks) or disabled, and the breath otherwise.
                if (fDistance < 15)
                {
                    if (this.iCounterSinceLastBreath < 400 || bNoBreathAttacks)
                    {
                        this.sSubAction = "Attacking";

                        // Melee animations are 8 plus the facing toward the target.
                        Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos)) + 8));
                    }
                    else
                    {
                        this.ChangeAction(Action.IceBreath_Breathe);
                        this.iCounter = 0;
                        this.iCounterSinceLastBreath = -120;

                        // The Breathe animation is 12 plus the facing toward the target. No
                        // SendAction is sent here, so clients learn of the breath only when Blow
                        // starts.
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos)) + 12));
                    }
                }
                else if (fDistance >= this.fAggroDistance * 1.6f)
                {
                    this.ChangeAction(Action.Chillin);
                    this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                }
                else
                {
                    // Moves one unit per tick. The walk animation, 4 plus the move facing, is
                    // refreshed only every sixth tick.
                    this.xOwner.xTransform.v2Pos += this.v2RandMoveDir;
                    if (iCounter % 6 == 0)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir) + 4));
                    }
                }
            }
            if (this.enCurrentAction == Action.IceBreath_Breathe)
            {
                // Breathe lasts 30 ticks, then switches to the Blow animation (20 plus facing) and
                // tells clients to reset their counters so both sides time Blow the same way.
                if (this.iCounter >= 30)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 20));
                    this.iCounter = 0;
                    ChangeAction(YetiAI.Action.IceBreath_Blow);
                    this.SendAction(true);
                    return;
                }
            }
            else if (this.enCurrentAction == YetiAI.Action.IceBreath_Blow)
            {
                // The hitbox appears only at tick 20 of Blow. Snowflakes start at tick 12.
                if (this.iCounter == 20)
                {
                    this.CreateBreathAP();
                }
                else if (this.iCounter > 20)
                {
                    // lxHitEntities is emptied every fourth tick, so actors already hit by the
                    // breath can be hit again while the breath lasts.
                    if (this.iCounter % 4 == 0)
                    {
                        this.xBreathAttackPhase.lxHitEntities.Clear();
                    }
                    if (this.xBreathAttackPhase != null)
                    {
                        if (this.xOwner.byAnimationDirection == 0)
                        {
                            // Each facing grows the colliders the same way. Collider 0 grows by
                            // 1.07 on ticks 21 to 31, from 6 to about 12.6. Collider 1 grows by
                            // 1.04 on ticks 21 to 40, from 9 to about 19.7, and moves one unit
                            // outward each of those ticks, 20 in all.
                            if (iCounter < 32)
                            {
                                (xBreathAttackPhase.lxCurrentColliders[0] as SphereCollider).fRadius *= 1.07f;
                            }
                            if (iCounter <= 40)
                            {
                                (xBreathAttackPhase.lxCurrentColliders[1] as SphereCollider).fRadius *= 1.04f;

                                xBreathAttackPhase.lxCurrentColliders[1].xLocalTransform.v2Pos.Y -= 1;
                            }
                        }
                        else if (this.xOwner.byAnimationDirection == 1)
                        {
                            if (iCounter < 32)
                            {
                                (xBreathAttackPhase.lxCurrentColliders[0] as SphereCollider).fRadius *= 1.07f;
                            }
                            if (iCounter <= 40)
                            {
                                (xBreathAttackPhase.lxCurrentColliders[1] as SphereCollider).fRadius *= 1.04f;

                                xBreathAttackPhase.lxCurrentColliders[1].xLocalTransform.v2Pos.X += 1;
                            }
                        }
                        else if (this.xOwner.byAnimationDirection == 2)
                        {
                            if (iCounter < 32)
                            {
                                (xBreathAttackPhase.lxCurrentColliders[0] as SphereCollider).fRadius *= 1.07f;
                            }
                            if (iCounter <= 40)
                            {
                                (xBreathAttackPhase.lxCurrentColliders[1] as SphereCollider).fRadius *= 1.04f;

                                xBreathAttackPhase.lxCurrentColliders[1].xLocalTransform.v2Pos.Y += 1;
                            }
                        }
                        else if (this.xOwner.byAnimationDirection == 3)
                        {
                            if (iCounter < 32)
                            {
                                (xBreathAttackPhase.lxCurrentColliders[0] as SphereCollider).fRadius *= 1.07f;
                            }
                            if (iCounter <= 40)
                            {
                                (xBreathAttackPhase.lxCurrentColliders[1] as SphereCollider).fRadius *= 1.04f;

                                xBreathAttackPhase.lxCurrentColliders[1].xLocalTransform.v2Pos.X -= 1;
                            }
                        }
                    }
                }
                if (this.iCounter >= 12)
                {
                    Vector2 v2Pos = xOwner.xTransform.v2Pos;
                    if (xOwner.byAnimationDirection == 0)
                    {
                        v2Pos += new Vector2(0, -23);
                    }
                    else if (xOwner.byAnimationDirection == 1)
                    {
                        v2Pos += new Vector2(15, -16);
                    }
                    else if (xOwner.byAnimationDirection == 2)
                    {
                        v2Pos += new Vector2(0, -11);
                    }
                    else if (xOwner.byAnimationDirection == 3)
                    {
                        v2Pos += new Vector2(-15, -16);
                    }
                    // On even ticks it launches a snowflake within a random angle of the facing.
                    // Facings 0 and 2 use -0.7 to 0.7, facing 1 uses -0.3 to 0.7, and facing 3
                    // uses -0.7 to 0.3. Facing 3 also spins the other way.
                    if (iCounter % 2 == 0)
                    {
                        float fRotate = 0;
                        if (xOwner.byAnimationDirection == 0 || xOwner.byAnimationDirection == 2)
                        {
                            fRotate = -0.7f + 1.4f * (float)CAS.RandomInVisual.NextDouble();
                        }
                        else if (xOwner.byAnimationDirection == 1)
                        {
                            fRotate = -0.3f + 1f * (float)CAS.RandomInVisual.NextDouble();
                        }
                        else if (xOwner.byAnimationDirection == 3)
                        {
                            fRotate = 0.3f + -1f * (float)CAS.RandomInVisual.NextDouble();
                        }
                        Vector2 v2Dir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                        v2Dir = Utility.RotateDirectionVector(v2Dir, fRotate);
                        // Snowflake speed falls as the breath goes on: 2 - 12/60 = 1.8 at tick 12,
                        // near 1.0 by tick 58.
                        float fMod = 2 - 1f * (iCounter / ((float)60));

                        SortedAnimated.SortedAnimatedEffects enSnowflakeChange;

                        if (CAS.RandomInVisual.Next(2) == 0)
                        {
                            enSnowflakeChange = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA;
                        }
                        else
                        {
                            enSnowflakeChange = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeB;
                        }

                        _Effect_MovingAnimated xNew = Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(v2Pos, enSnowflakeChange, v2Dir * fMod, 60, 12, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
                        xNew.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 15;
                        xNew.fRotationMod = 0.1f * (float)CAS.RandomInVisual.NextDouble();
                        if (xOwner.byAnimationDirection == 3)
                        {
                            xNew.fRotationMod *= -1;
                        }
                    }
                }
                // Blow ends at tick 60. The hitbox is removed, the yeti returns to Chillin with a
                // 60-tick wait, and the "Wait" is set after ChangeAction and sent with a counter
                // reset, so clients start the same pause.
                if (iCounter >= 60)
                {
                    RemoveBreathAP();
                    ChangeAction(Action.Chillin);
                    sSubAction = "Wait";
                    iCounter = -60;
                    SendAction(true);
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 24));
                }
            }
        }
    }
}
