/*
 * Drives a slime that fights for a player. A frame-counted state machine in OnUpdate moves it
 * between idle, walking and a spinning attack, and targets the closest suitable enemy near its
 * owner. Animation callbacks start and end the spin's hit phase and the saw sound, so the
 * animation data sets the attack's timing as much as the code does. The server or host sends
 * numbered client instructions (0 death, 1 attack start, 2 attack end, 3 attack interrupted) and
 * type 0/1 advanced messages, which clients replay to mirror its state. The server kills it when
 * it strays from its owner, fails to find a target ten times in a row, a cutscene runs, or the
 * owner stops giving input.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;


namespace Behaviours
{
    public class OrangeSlimeAI_Ally : EnemyBehaviour
    {
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack
        };

        /// <summary>
        /// Current state of the machine in OnUpdate, changed directly, through ChangeAction, or by
        /// server messages.
        /// </summary>
        public Action enCurrentAction = Action.Chillin;

        /// <summary>
        /// Frame counter advanced once per OnUpdate that each state reads as its timer. Negative
        /// values lengthen a wait: at −40 the idle state needs 120 frames to reach its decision
        /// point at 80.
        /// </summary>
        public int iCounter = 0;

        public float fTrueMoveSpeed;

        /// <summary>
        /// Set by Kill. After that, OnUpdate only advances iCounter and Kill returns at once.
        /// </summary>
        private bool bGonnaDie = false;

        /// <summary>
        /// Read only in the idle state, where a locked target farther than twice this value is
        /// dropped. Starts at 200, rises to at least 500 when hit and to 1000 by MakeAgressive or
        /// rogue-like mode.
        /// </summary>
        public float fAggroDistance = 200f;

        private int iCurrentSpeed = 0;

        /// <summary>
        /// Unit-length heading used both for walking and for the spin, where it is eased toward the
        /// target rather than replaced.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Counts idle decisions that found no target. It resets whenever one is found, and at 10
        /// the server kills the slime.
        /// </summary>
        private int iTimeWithoutTarget = 0;

        /// <summary>
        /// Looping saw sound started by animation event 3 and stopped by event 4 or by
        /// OnDestruction.
        /// </summary>
        private SoundSystem.CueWrapper cueSawLoop = null;



        /// <summary>
        /// Hit phase of the spin, created by animation event 0 on non-clients only. OnUpdate
        /// dereferences it while animation 11 plays.
        /// </summary>
        public SoG.AttackPhase xAP;

        public string sSubAction = "";

        /// <summary>
        /// Owner of this slime. It must be set before OnUpdate runs, because every update reads its
        /// entity for distance, input idle time and twilight mode.
        /// </summary>
        public SoG.PlayerView xPlayerOwner;

        


        public OrangeSlimeAI_Ally(SoG.Enemy xEnemy)
        {
            this.xOwner = xEnemy;

            // Rogue-like mode starts at the same raised aggro distance that MakeAgressive sets.
            if (Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                this.fAggroDistance = 1000f;
            }
        }

        public override void OnCreation()
        {
            // Keeps the unmodified base speed, since starting an attack overwrites fBaseMoveSpeed.
            this.fTrueMoveSpeed = this.xOwner.xBaseStats.fBaseMoveSpeed;
        }

        public override void MakeAgressive()
        {
            this.fAggroDistance = 1000f;
        }

        public override void WriteNetworkInstanceInfo(SoG.OutMessage om)
        {
            // Sends only the owner's player number on the server; ReadNetworkInstanceInfo reads
            // this single byte back.
            om.Write(this.xPlayerOwner.xEntity.byPlayerNumberOnServer);
        }

        public override void ReadNetworkInstanceInfo(SoG.InMessage msg)
        {
            byte byNum = msg.ReadByte();

            SoG.PlayerView pPlayer = SoG.Program.game._Player_GetPlayerViewByNumber(byNum, true);
            // If the number matches no player view, the local player becomes the owner so
            // xPlayerOwner is not left null.
            if (pPlayer == null) pPlayer = SoG.CAS.LocalPlayer;

            this.xPlayerOwner = pPlayer;
        }

        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            // Only the server or host runs the death. Clients learn of it through instruction 0,
            // which repeats the flagging and effect locally.
            if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            this.SendClientInstruction(0);


            this.xOwner.bToBeDestroyed = true;

            this.SpawnDeathEffect();

            if (this.xOwner.xAttackPhase != null)
            {
                this.xOwner.xAttackPhase.UnregisterCurrent();
            }

            if (SoG.CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                Program.game.xEntityMaster.lxToRecall.Add(xOwner);
            }
        }

        public void SpawnDeathEffect()
        {
            // Plays the orange slime death animation at the slime's position, half desaturated,
            // with the slime damage sound. Both the server death and client instruction 0 use it.
            SortedAnimated xDeathAnim = null;

            xDeathAnim = SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.SlimeDeathOrange, RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

            xDeathAnim.xRenderComponent.SetEffect(Program.game.dsxEffects["Desaturate"], 10);
            xDeathAnim.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.5f;

            CAS.SoundSystem.PlayCue("Slime_DamageSolo", xOwner.xTransform.v2Pos);
        }

        public override void Recall()
        {
            // Client instruction 0 flags the entity and queues it in lxToRecall, so this finishes
            // its removal; an unflagged entity is left alone.
            if (this.xOwner.bToBeDestroyed)
            {
                SoG.Program.game._EntityMaster_DestroyNPC(xOwner.iID, false, false);
            }
        }

        public override void OnDestruction(SoG.AttackPhase xKillingAP)
        {
            // Releases the spin's hit phase and the saw loop so neither outlives the entity.
            if (this.xAP != null)
            {
                this.xAP.UnregisterCurrent();
            }

            if (cueSawLoop != null)
            {
                if (cueSawLoop.IsPlaying)
                {
                    cueSawLoop.Stop();
                }

                this.cueSawLoop = null;
            }
        }

        public override void OnRemoval()
        {
            // Elite slimes leave fire bombs when removed, created only when this machine is not a
            // client.
            if (bIsElite)
            {
                if (SoG.CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The first bomb lands on the slime itself, dealing twice its ATK.
                    Program.game._Spells_CreateFireBomb(null, SoG.ISpellInstance.iIDPool++, this.xOwner.xTransform.v2Pos, this.xOwner.xTransform.v2Pos, 50, xOwner.xBaseStats.iATK * 2, true);

                    // When DifficultySetting is above 0, three more bombs follow.
                    if (SoG.CAS.DifficultySetting > 0)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            Vector2 v2TargetPos = this.xOwner.xTransform.v2Pos;

                            // Tries up to 41 random points 10 to 40 units away and stops at the
                            // first that a 5-unit check finds clear of static collision. If none
                            // is clear, the last point tried is used anyway.
                            for (int iTry = 0; iTry <= 40; iTry++)
                            {
                                v2TargetPos = this.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (10f + 30f * (float)CAS.RandomInLogic.NextDouble());

                                if (Program.game._CollisionMaster_CheckVsStatic(v2TargetPos, 5f, this.xOwner.xCollisionComponent.ibitCurrentColliderLayer) == false)
                                {
                                    break;
                                }
                            }

                            // Throws from the slime to the chosen point. The argument after the
                            // target grows by 10 per bomb (60, 70, 80), against 50 for the first
                            // bomb.
                            Program.game._Spells_CreateFireBomb(null, SoG.ISpellInstance.iIDPool++, this.xOwner.xTransform.v2Pos, v2TargetPos, 60 + 10 * i, xOwner.xBaseStats.iATK * 2, true);
                        }
                    }
                }

            }


            if (this.xAP != null)
            {
                this.xAP.UnregisterCurrent();
            }
        }

        public void Kill()
        {
            // Makes the slime inert ahead of removal: combat colliders off, movement collider
            // ghosted, attack phase cancelled, and animation and position sync stopped. Repeat
            // calls return at once.
            if (this.bGonnaDie == true)
            {
                return;
            }

            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            this.xOwner.xAttackPhase.CancelPhase();

            this.xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;


            this.bGonnaDie = true;
        }



        private void ChangeAction(Action enChangeTo)
        {
            // Switching state through here also clears sSubAction, so a pending Wait is dropped.
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        private void SendAction(bool bResetCounter)
        {
            // Builds a type 1 message that OnAdvancedNetworkMessage reads back as action,
            // sub-action and reset flag, in that order. Only the server sends it.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage om = this.CreateMessage(false);

                om.Write((byte)1);
                om.Write((int)this.enCurrentAction);
                om.Write(this.sSubAction);
                om.Write(bResetCounter);

                this.SendMessage(om);
            }
        }

        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            //Only react to players being hit
            if (xBaseStats.xOwner is PlayerEntity == false)
            {
                return;
            }

            // An unshielded hit shows an impact effect that follows the hit entity, lifted by the
            // slime's virtual height.
            if (xAtColData.bShielded == false)
            {
                if (SoG.Program.game.bEffectsOn)
                {
                    IEffect ePang = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
                        RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    ePang.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;

                    ePang.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    ePang.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }

                // 280 is past the spin's 150-frame limit, so while animation 11 plays the next
                // update ends the attack. In the idle state it is past 80, so a decision comes at
                // once.
                this.iCounter = 280;
            }
            else
            {
                if (xBaseStats.PerfectGuardDeflectionActive == true)
                {
                    // A perfect guard knocks the slime out of the attack into recovery animation
                    // 12 and the idle state, and tells clients with instruction 2.
                    this.xOwner.xRenderComponent.SwitchAnimation(12);
                    this.iCounter = -40;
                    this.enCurrentAction = Action.Chillin;
                    SendClientInstruction(2);
                }
                else
                {
                    // An ordinary block points the heading away from the guarding entity. During
                    // the spin, the heading then eases back toward the target at 7% per frame.
                    this.v2RandMoveDir = Utility.Normalize(this.xOwner.xTransform.v2Pos - xBaseStats.xOwner.xTransform.v2Pos);
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Only attacks with breaking power 0 or more interrupt the spin or raise aggro.
            if (xAtPhase.xStats.iBreakingPower < 0)
            {
                return;
            }

            // Interrupts the spin: the slime returns to idle, clients get instruction 3, and the
            // hit phase is released and nulled.
            if (this.enCurrentAction == Action.NormalAttack)
            {
                this.enCurrentAction = Action.Chillin;
                this.iCounter = 0;

                SendClientInstruction(3);

                if (this.xAP != null)
                {
                    this.xAP.UnregisterCurrent();
                    xAP = null;
                }
            }

            // Being hit raises aggro range to at least 500, keeping the 1000 set by
            // MakeAgressive or rogue-like mode.
            this.fAggroDistance = Math.Max(this.fAggroDistance, 500f);
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // Client side of server messages; the first byte picks the type.
            byte byType = msg.ReadByte();

            if (byType == 0)
            {
                // Type 0 replaces the lock target. Losing it sends the slime back to idle with a
                // fresh counter.
                this.xPlayerLockedOnto = SoG.Program.game._EntityMaster_ReadActor(msg);

                if (xPlayerLockedOnto == null)
                {
                    this.ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            //Server update that changes the action and resets the decider counter
            else if (byType == 1)
            {
                // Read order must match SendAction: action int, sub-action string, then reset
                // flag. ChangeAction clears sSubAction, so it is set again right after.
                Action enNewAction = (Action)msg.ReadInt32();
                this.ChangeAction(enNewAction);

                this.sSubAction = msg.ReadString();


                if (msg.ReadBoolean() == true)
                {
                    this.iCounter = 0;
                }
            }
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 flags the entity, queues it for recall and plays the death effect,
            // matching the server's OnDeathOverride.
            if (byInstructionID == 0)
            {
                this.xOwner.bToBeDestroyed = true;
                SoG.Program.game.xEntityMaster.lxToRecall.Add(xOwner);

                this.SpawnDeathEffect();

                return;
            }
            else if (byInstructionID == 1)
            {
                // Instruction 1 takes the server's move speed from afParams, stops following
                // server animation sync and starts wind-up animation 10 locally.
                this.xOwner.xBaseStats.fBaseMoveSpeed = afParams[0];

                this.xOwner.bSyncAnimationWithServer = false;
                this.xOwner.xRenderComponent.SwitchAnimation(10);

                enCurrentAction = Action.NormalAttack;

                this.iCounter = 0;

                return;
            }
            else if (byInstructionID == 2)
            {
                // Instruction 2 hands animation back to server sync as the spin ends with
                // animation 12.
                this.xOwner.bSyncAnimationWithServer = true;
                this.xOwner.xRenderComponent.SwitchAnimation(12);
                this.enCurrentAction = Action.Chillin;

                return;
            }
            else if (byInstructionID == 3)
            {
                // Instruction 3 is an interrupted spin. Only state and sync are reset, and
                // animation is left to server sync.
                this.enCurrentAction = Action.Chillin;
                this.xOwner.bSyncAnimationWithServer = true;

                return;
            }
        }

        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            // The event's first alterable value selects the step: 0 starts the spin, 1 does
            // nothing, 2 ends recovery, and 3 and 4 start and stop the saw loop.
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                // Event 0 ends the wind-up. The counter restarts so OnUpdate times the 150-frame
                // spin from here, and animation 11 starts on every machine.
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(11);

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;//Clients get attack phases in the update of the base enemy
                }

                // An older phase is unregistered before being replaced, so it does not stay
                // registered.
                if (xAP != null)
                {
                    this.xAP.UnregisterCurrent();
                }

                // The phase hits the Enemies and DynamicEnvironment layers with one 9-unit sphere
                // offset slightly up and left of the slime.
                this.xAP = new SoG.AttackPhase(this.xOwner);
                this.xAP.lenLayers.Add(Collider.ColliderLayers.Enemies);
                this.xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                Vector2 v2SwingOffset = new Vector2(-1, -2);

                SphereCollider hit = new SphereCollider(9f, v2SwingOffset, this.xOwner.xTransform, 10000f, this.xOwner);
                this.xAP.lxCurrentColliders.Add(hit);
                hit.xAttackPhase = this.xAP;
                hit.bIsLarge = false;
                hit.bIsFlying = false;
                hit.ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;

                this.xAP.xStats.fKnockBack = 10f;
                if (bIsElite)
                {
                    this.xAP.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.OnlyOnPerfectGuard;
                    this.xAP.xStats.fKnockBackOnPerfectGuard = 10f;
                }
                
                // Damage is the slime's base ATK as neutral physical. bNonDamaging is copied from
                // the slime, so a non-damaging slime spins harmlessly.
                this.xAP.xStats.iBaseDamage = this.xOwner.xBaseStats.iBaseATK;
                this.xAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                this.xAP.xStats.enAttackType = AttackStats.Type.Physical;

                this.xAP.xStats.bNonDamaging = this.xOwner.bNonDamaging;

                this.xAP.RegisterCurrent();

            }
            else if (xIns.xEvent.afAlterableValues[0] == 1f)
            {
                return;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2f)
            {
                // Event 2 ends recovery. A counter of 50 leaves 30 frames before the idle state
                // decides again.
                this.enCurrentAction = Action.Chillin;
                this.iCounter = 50;

                this.xOwner.xRenderComponent.SwitchAnimation(0);

                return;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3f)
            {
                // The cue is kept so event 4 or OnDestruction can stop it.
                cueSawLoop = Program.game.xSoundSystem.PlayCue("OrangeSlimeSawLoop", this.xOwner, true, false);
                return;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4f)
            {
                if (this.cueSawLoop != null)
                {
                    if (this.cueSawLoop.IsPlaying)
                    {
                        this.cueSawLoop.Stop();
                    }

                    this.cueSawLoop = null;
                }
            }

        }

        public override void OnClientUpdate()
        {
            // Clients run the same OnUpdate as the server; the server-only parts are guarded
            // inside it.
            this.OnUpdate();

            // The bInCatchUpUpdate flag stops the catch-up update from running again inside itself, and each
            // client frame works off at most one frame of the delay.
            if (this.iClientDelayToCover > 0 && bInCatchUpUpdate == false)
            {
                bInCatchUpUpdate = true;
                this.xOwner.xRenderComponent.Update();
                this.OnUpdate();
                this.iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        public override void OnUpdate()
        {
            if (this.bActive == false)
            {
                return;
            }

            // The counter advances before the death and Wait checks, so it keeps running while
            // dying or waiting.
            this.iCounter++;

            if (this.bGonnaDie == true)
            {
                return;
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                
                // Auto-kill conditions: too far from the owner, 10 decisions without a target, a
                // cutscene, or an owner without input for over 1800 frames.
                if (Vector2.Distance(xOwner.xTransform.v2Pos, this.xPlayerOwner.xEntity.xTransform.v2Pos) > SlimeAI_Ally.AutoKillDistance || iTimeWithoutTarget >= 10 || SoG.Program.game.xCutsceneMaster.bInCutscene || this.xPlayerOwner.xEntity.iFramesWithoutInput > 1800)
                {
                    this.OnDeathOverride(null);
                    return;
                }
            }

            // Collider layer bit 11 follows the owner's twilight mode every frame.
            if (this.xPlayerOwner.xEntity.bInTwilightMode == true)
            {
                this.xOwner.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(this.xOwner.xCollisionComponent.ibitCurrentColliderLayer, 11));
            }
            else
            {
                this.xOwner.xCollisionComponent.ChangeColliderLayer(Utility.RemoveIntFlag(this.xOwner.xCollisionComponent.ibitCurrentColliderLayer, 11));
            }

            // Dead targets are dropped before any state logic runs.
            if (this.xPlayerLockedOnto != null)
            {
                if (this.xPlayerLockedOnto.xBaseStats.iHP <= 0)
                {
                    this.xPlayerLockedOnto = null;
                }
            }

            // A Wait sub-action blocks all state logic while iCounter is negative and clears
            // itself once the counter reaches 0.
            if (this.sSubAction == "Wait")
            {
                if (iCounter >= 0)
                {
                    sSubAction = "";
                }
                else
                {
                    return;
                }
                
            }

            // The idle decision runs on every machine, including clients, once the counter reaches
            // 80.
            if (this.enCurrentAction == Action.Chillin)
            {
                if (iCounter >= 80)
                {
                    if (this.xPlayerLockedOnto != null)
                    {
                        if (Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) > fAggroDistance * 2f)
                        {
                            this.xPlayerLockedOnto = null;
                        }
                    }


                    WorldActor pTarget = null;

                    // The candidate is the closest enemy within 200 of the slime's movement
                    // hitbox. It is ignored if it is more than 300 from the owner or is a Chicken,
                    // which keeps the slime near its player.
                    WorldActor pETarget = Program.GetTheGame()._Enemies_GetClosestEnemyByDistanceToHitbox(this.xOwner.xTransform.v2Pos,
                        200f, this.xOwner.xCollisionComponent.xMovementCollider, null);
                    float fPDist = 9999;
                    if (pETarget != null)
                    {
                        fPDist = Vector2.Distance(pETarget.xTransform.v2Pos, xPlayerOwner.xEntity.xTransform.v2Pos);
                        if (fPDist > 300 || (pETarget as SoG.Enemy).enType == SoG.EnemyCodex.EnemyTypes.Chicken)
                        {
                            pETarget = null;
                        }
                    }

                    pTarget = pETarget;

                    // The lock is always replaced by the search result, even by null.
                    this.xPlayerLockedOnto = pTarget;

                    float fTDist = 9000;
                    if (this.xPlayerLockedOnto != null)
                    {
                        fTDist = Vector2.Distance(this.xPlayerLockedOnto.xTransform.v2Pos, this.xOwner.xTransform.v2Pos);

                        enCurrentAction = Action.Walkin;

                        this.v2RandMoveDir = Utility.Normalize(this.xPlayerLockedOnto.xTransform.v2Pos - this.xOwner.xTransform.v2Pos);

                        this.xOwner.xRenderComponent.SwitchAnimation(1);

                        iTimeWithoutTarget = 0;
                    }


                    // fTDist stays 9000 without a target, so only a target within 100 starts the
                    // wind-up. Walkin, set just above, is then replaced by NormalAttack.
                    if (fTDist < 100f)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(10);
                        this.enCurrentAction = Action.NormalAttack;

                        int iPhase = 0;
                        // With iPhase 0 this gives 1.6, which is sent to clients as instruction
                        // 1's parameter.
                        this.xOwner.xBaseStats.fBaseMoveSpeed = 1.6f - ((iPhase % 3) * 0.2f);
                        this.SendClientInstruction(1, this.xOwner.xBaseStats.fBaseMoveSpeed);
                    }

                    // With no target, one decision in three walks in a random direction. Otherwise
                    // the counter drops by 30, so the next decision comes 30 frames later.
                    if (this.xPlayerLockedOnto == null)
                    {
                        this.iTimeWithoutTarget++;

                        if (CAS.RandomInLogic.Next(3) == 0)
                        {
                            this.v2RandMoveDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                            this.enCurrentAction = Action.Walkin;
                            this.iCounter = 0;

                            this.xOwner.xRenderComponent.SwitchAnimation(1);
                        }
                        else
                        {
                            this.iCounter -= 30;
                        }
                    }

                }
            }

            if (this.enCurrentAction == Action.Walkin)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Walking lasts while animation 1 plays. Once another animation shows, the
                    // slime goes idle.
                    if (this.xOwner.xRenderComponent.GetCurrentAnimation().iID != 1)
                    {
                        this.enCurrentAction = Action.Chillin;
                        this.iCounter = 0;
                    }

                    int iFrame = this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

                    // Steps are taken only on rendered frames 2 to 6 of the walk animation, at
                    // full movement speed per update.
                    if (Utility.IsWithinRange(iFrame, 2, 6) == true)
                    {
                        this.xOwner.xTransform.v2Pos += v2RandMoveDir * this.xOwner.xBaseStats.fMovementSpeed;
                    }
                }
            }

            if (this.enCurrentAction == Action.NormalAttack)
            {
                // The spin speeds up its animation by 3% a frame until the time warp reaches 2.
                if (xOwner.xRenderComponent.fAnimationTimeWarp < 2f)
                {
                    xOwner.xRenderComponent.fAnimationTimeWarp *= 1.03f;
                }


                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                // Losing the target ends the spin with animation 12, and clients get instruction
                // 2.
                if (this.xPlayerLockedOnto == null)
                {
                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = 0;

                    this.xOwner.xRenderComponent.SwitchAnimation(12);

                    SendClientInstruction(2);

                    return;
                }


                // Steering runs only during animation 11, after event 0 has created xAP.
                if (this.xOwner.xRenderComponent.iActiveAnimation == 11)
                {

                    Vector2 v2Dir = Utility.Normalize(this.xPlayerLockedOnto.xTransform.v2Pos - this.xOwner.xTransform.v2Pos);
                    // The heading eases 7% toward the target per frame. Speed scales with time
                    // warp over 2, so it reaches full movement speed at warp 2.
                    this.v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, v2Dir, 0.07f);
                    this.xOwner.xTransform.v2Pos += v2RandMoveDir * this.xOwner.xBaseStats.fMovementSpeed * (xOwner.xRenderComponent.fAnimationTimeWarp / 2f);

                    // Clearing the hit list at 30, 60, 90 and 120 lets the same enemy be hit once
                    // in each of five 30-frame windows before the spin ends.
                    if (iCounter % 30 == 0)
                    {
                        this.xAP.lxHitEntities.Clear();
                    }

                    // After 150 frames the spin ends: the phase is unregistered, recovery
                    // animation 12 plays and clients get instruction 2.
                    if (iCounter >= 150)
                    {
                        this.xAP.UnregisterCurrent();

                        this.enCurrentAction = Action.Chillin;
                        this.iCounter = 0;

                        this.xOwner.xRenderComponent.SwitchAnimation(12);

                        this.SendClientInstruction(2);

                        return;
                    }
                }
            }
        }
    }
}
