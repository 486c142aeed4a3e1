/*
 * Drives a jumping mushroom enemy as a frame-counter state machine. OnUpdate advances iCounter
 * every active frame. When a resting (Chillin) phase reaches zero, it picks a target and calls
 * CalculateJump, which chooses a landing spot and hands it to JumpTo; OnUpdate then interpolates
 * the owner from v2JumpOrigin to that spot while Walkin. Animation callbacks retarget and chain
 * the next jump, and for elite or special variants they spawn gas clouds, ground-burn effects or
 * mushroom-growing watchers. Negative iCounter values serve as delays before the next decision.
 * State changes go out as numbered SendClientInstruction calls that InstructionsFromServer replays
 * on clients, where a predicted landing spot is blended toward the server's and OnClientUpdate
 * runs extra steps to cover network delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using SoG;

namespace Behaviours
{
        /// <summary>
        /// xOwner, xPlayerLockedOnto, xTauntSource, bIsElite, bActive, iClientDelayToCover and
        /// bInCatchUpUpdate are used here but declared in EnemyBehaviour, so this class shares them
        /// with the base class's own handlers such as OnTaunted and OnHitByAttack.
        /// </summary>
        public class ShroomAI : EnemyBehaviour
        {
            /// <summary>
            /// The integer value of each member is written to and read from network messages
            /// (SendAction and OnAdvancedNetworkMessage), so server and client must agree on this
            /// member order. Chillin is the resting state in which iCounter counts up to zero
            /// before a decision; Walkin covers a jump in progress.
            /// </summary>
            public enum Action
            {
                Chillin,
                Walkin,
                NormalAttack,
                TakingDamage
            }

            /// <summary>
            /// v2JumpOrigin is where the current jump started. On the server, v2TargetJumpSpot is
            /// the landing spot. On a client, Vector2.Zero there means the server's spot has not
            /// arrived yet, and the client's own guess sits in v2TargetJumpSpot_ClientPredict.
            /// v2SupposedToBe is the position OnUpdate last wrote, with Zero meaning none, and is
            /// used to detect outside displacement between frames.
            /// </summary>
            public Vector2 v2JumpOrigin,
                           v2TargetJumpSpot,
                           v2TargetJumpSpot_ClientPredict,
                           v2SupposedToBe;

            public Action enCurrentAction;
            /// <summary>
            /// Incremented on each jump callback and on each Chillin decision frame; a jump
            /// callback retargets once it reaches 4 and then resets it to 0.
            /// </summary>
            public int iJumpsSinceTargetChange;
            /// <summary>
            /// Search radius for _Enemy_GetClosestTarget and for accepting a taunt source. It is
            /// 140 by default, 1000 in RogueLike or after MakeAgressive, set to 500 by OnTaunted
            /// (which can lower it from 1000), and raised to at least 500 when hit.
            /// </summary>
            public float fFurthestAllowedDistance;
            /// <summary>
            /// Frame counter. It is reset to 0 when a jump starts and set negative to impose a
            /// wait. For example, from -60 the Chillin branch acts on the 60th update, when the
            /// pre-incremented value first reaches 0.
            /// </summary>
            public int iCounter;
            private Vector2 v2RandMoveDir;
            /// <summary>
            /// Once set by Kill, OnUpdate stops after counting, and InstructionsFromServer and jump
            /// callbacks return early, so a dying shroom neither moves nor re-kills.
            /// </summary>
            private bool bGonnaDie;

            private int iCurrentSpeed;

            /// <summary>
            /// When this equals "Wait", OnUpdate holds every action until iCounter reaches 0. It
            /// travels with the action in SendAction messages, and ChangeAction clears it.
            /// </summary>
            public string sSubAction;

            /// <summary>
            /// Starts with the short 140 search radius, widened to 1000 in RogueLike mode.
            /// </summary>
            public ShroomAI(SoG.Enemy xEnemy)
            {
                this.xOwner = xEnemy;
                this.v2RandMoveDir = Vector2.Zero;
                this.fFurthestAllowedDistance = 140f;
                if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                {
                    this.fFurthestAllowedDistance = 1000f;
                }
                this.sSubAction = "";
            }

            /// <summary>
            /// Only widens the search radius; the new radius takes effect at the next retarget in
            /// OnUpdate or OnAnimationCallback.
            /// </summary>
            public override void MakeAgressive()
            {
                this.fFurthestAllowedDistance = 1000f;
            }

            /// <summary>
            /// Locks onto the taunting actor at once rather than waiting for the next retarget. It
            /// fixes the radius at 500, which also decides whether a later retarget keeps the taunt
            /// source.
            /// </summary>
            public override void OnTaunted(WorldActor xTauntSource)
            {
                base.OnTaunted(xTauntSource);

                this.xPlayerLockedOnto = xTauntSource;
                this.fFurthestAllowedDistance = 500f;
            }

            /// <summary>
            /// The -60 counter gives one second of rest at 60 updates per second before the first
            /// Chillin decision. The starting animation is a random index 0–3 from RandomInVisual.
            /// </summary>
            public override void OnCreation()
            {
                this.iCounter = -60;
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)CAS.RandomInVisual.Next(4));
            }

            /// <summary>
            /// Sends instruction 0 before running Kill locally, so clients run the same Kill
            /// through InstructionsFromServer.
            /// </summary>
            public override void OnDeathOverride(AttackPhase xKillingAP)
            {
                SendClientInstruction(0);

                Kill();
            }

            /// <summary>
            /// Shared by the local death path and instruction 0. It turns off the Combat collider
            /// group and marks the Movement group as Ghost, so the body no longer takes part in
            /// combat collision while the death animation plays.
            /// </summary>
            public void Kill()
            {
                this.bGonnaDie = true;

                Program.GetTheGame().xSoundSystem.PlayCue("Shroom_Death", xOwner, true);

                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                xOwner.xRenderComponent.SwitchAnimation((ushort)Shroom.Animations.Death);
            }

            /// <summary>
            /// Clearing sSubAction here prevents a leftover "Wait" from carrying into the new
            /// action. Other code assigns enCurrentAction directly and so keeps sSubAction.
            /// </summary>
            private void ChangeAction(Action enChangeTo)
            {
                this.enCurrentAction = enChangeTo;
                this.sSubAction = "";
            }

            /// <summary>
            /// Runs only on the server. It writes type byte 1, then the action as int, the
            /// sub-action string and the reset flag. OnAdvancedNetworkMessage reads these fields
            /// back in the same order, so the layout must change on both sides together.
            /// </summary>
            private void SendAction(bool bResetCounter)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage om = CreateMessage(false);
                    om.Write((byte)1);
                    om.Write((int)this.enCurrentAction);
                    om.Write(this.sSubAction);
                    om.Write(bResetCounter);

                    SendMessage(om);
                }
            }


            /// <summary>
            /// Called when this shroom's attack lands. An unshielded hit spawns an impact effect. A
            /// shielded hit stuns the shroom in the Attack_Down pose for the owner's facing and
            /// sends instruction 2 or 3 so clients mirror the stun.
            /// </summary>
            public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
            {
                if (!xAtColData.bShielded)
                {
                    if (Program.game.bEffectsOn)
                    {
                        // The effect starts at the impact point, sits on top of the shroom's own
                        // virtual height, and takes xBaseStats.xOwner's transform with a 10-unit
                        // upward render offset.
                        IEffect xDudeOhHi = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered));
                        xDudeOhHi.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                        xDudeOhHi.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                        xDudeOhHi.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
                    }
                }
                else
                {
                    // A perfect guard always stuns, elites included, for 90 frames (instruction
                    // 2).
                    if (xBaseStats.PerfectGuardDeflectionActive)
                    {
                        this.enCurrentAction = Action.Chillin;
                        this.iCounter = -90;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(Shroom.Animations.Attack_Down + this.xOwner.byAnimationDirection));
                        SendClientInstruction(2, this.xOwner.byAnimationDirection);
                    }
                    else
                    {
                        // A normal block stuns only non-elites, for 30 frames or 20 when
                        // DifficultySetting is above 0 (instruction 3). Elites keep their current
                        // action.
                        if (!bIsElite)
                        {
                            this.enCurrentAction = Action.Chillin;
                            this.iCounter = -30;
                            if (CAS.DifficultySetting > 0)
                            {
                                this.iCounter = -20;
                            }
                            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(Shroom.Animations.Attack_Down + this.xOwner.byAnimationDirection));
                            SendClientInstruction(3, this.xOwner.byAnimationDirection);
                        }
                    }
                }
            }

            /// <summary>
            /// After the base handling, this staggers a living shroom that is resting or mid-jump
            /// if the attack's breaking power meets its knockback resistance. A jump in progress is
            /// cut off by switching to Chillin, the target is dropped so the next decision
            /// retargets, and instruction 6 carries the position and -65 counter so clients snap to
            /// the same state.
            /// </summary>
            public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
            {
                base.OnHitByAttack(xAtColData, xAtPhase);

                this.fFurthestAllowedDistance = Math.Max(this.fFurthestAllowedDistance, 500f);
                if (this.xOwner.xBaseStats.iHP > 0)
                {
                    if (this.enCurrentAction == Action.Chillin || this.enCurrentAction == Action.Walkin)
                    {
                        if (xAtPhase.xStats.iBreakingPower >= this.xOwner.xBaseStats.iKnockbackResistance)
                        {
                            this.enCurrentAction = Action.Chillin;
                            this.iCounter = -65;
                            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(Shroom.Animations.Attack_Down + this.xOwner.byAnimationDirection));
                            this.xPlayerLockedOnto = null;

                            this.SendClientInstruction(6, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, this.iCounter);
                        }
                    }
                }
            }

            /// <summary>
            /// Type 0 carries the locked target. A null target puts the client in Chillin at
            /// counter 0, so its next OnUpdate makes a fresh decision. Type 1 mirrors SendAction's
            /// layout.
            /// </summary>
            public override void OnAdvancedNetworkMessage(InMessage msg)
            {
                byte byType = msg.ReadByte();

                if (byType == 0)
                {
                    this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                    if(this.xPlayerLockedOnto == null)
                    {
                        this.ChangeAction(Action.Chillin);
                        this.iCounter = 0;
                    }
                }
                else if (byType == 1)
                {
                    Action enNewAction = (Action)msg.ReadInt32();
                    // ChangeAction clears sSubAction before the received value is stored, so the
                    // sent sub-action is the one that survives.
                    this.ChangeAction(enNewAction);
                    this.sSubAction = msg.ReadString();
                    bool bResetCounter = msg.ReadBoolean();
                    if (bResetCounter == true)
                    {
                        this.iCounter = 0;
                    }
                }
            }

            /// <summary>
            /// Client-side replay of the server's SendClientInstruction calls. afParams layouts
            /// differ per ID and must match the sending call.
            /// </summary>
            public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
            {
                // After death every instruction is dropped, including a repeated 0, so Kill runs
                // once.
                if (this.bGonnaDie == true)
                {
                    return;
                }

                if (byInstructionID == 0)
                {
                    this.Kill();
                }
                else if (byInstructionID == 2)
                {
                    // Instruction 2: the perfect-guard stun from OnAttackHit, 90 frames.
                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = -90;
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(Shroom.Animations.Attack_Down + this.xOwner.byAnimationDirection));
                }
                else if (byInstructionID == 3)
                {
                    // Instruction 3: the normal-block stun from OnAttackHit, 30 frames or 20 on
                    // raised difficulty.
                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = -30;
                    if (CAS.DifficultySetting > 0)
                    {
                        this.iCounter = -20;
                    }
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(Shroom.Animations.Attack_Down + this.xOwner.byAnimationDirection));
                }
                else if (byInstructionID == 4)
                {
                    // Instruction 4: a targeted jump. BeQuick sets the same speed the server used.
                    // afParams holds origin X/Y, server target X/Y and the animation ID.
                    this.BeQuick();
                    v2JumpOrigin = new Vector2(afParams[0], afParams[1]);
                    v2TargetJumpSpot = new Vector2(afParams[2], afParams[3]);
                    ushort usAnimationDir = (ushort)afParams[4];
                    // If the client is already jumping on its own prediction, only the facing is
                    // corrected, and fPassedTicks is restored so the animation continues instead
                    // of restarting. Otherwise a fresh jump starts with the server's spot as the
                    // prediction.
                    if (enCurrentAction == Action.Walkin)
                    {
                        if(usAnimationDir != xOwner.xRenderComponent.iActiveAnimation)
                        {
                            float fTicks = xOwner.xRenderComponent.fPassedTicks;
                            xOwner.xRenderComponent.SwitchAnimation(usAnimationDir);
                            xOwner.xRenderComponent.fPassedTicks = fTicks;
                        }
                    }
                    else
                    {
                        v2TargetJumpSpot_ClientPredict = v2TargetJumpSpot;
                        iCounter = 0;
                        Program.game._Enemy_EnterAttackAnimation(xOwner, usAnimationDir);
                        // Catch-up frames are capped at 8. For example, a 12-frame client delay
                        // yields 8 extra OnUpdate steps spread over the next 8 OnClientUpdate
                        // calls.
                        this.iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
                    }
                    enCurrentAction = Action.Walkin;
                    // Clearing this stops OnUpdate's drift correction from shifting the new
                    // targets by an offset left over from the previous jump.
                    this.v2SupposedToBe = Vector2.Zero;
                }
                else if (byInstructionID == 5)
                {
                    // Instruction 5: an untargeted wander jump, at slow speed and with the lock
                    // cleared; otherwise handled as instruction 4. The prediction is always
                    // overwritten with the server's spot here.
                    this.xPlayerLockedOnto = null;
                    this.BeSlow();
                    v2JumpOrigin = new Vector2(afParams[0], afParams[1]);
                    v2TargetJumpSpot = new Vector2(afParams[2], afParams[3]);
                    this.v2TargetJumpSpot_ClientPredict = this.v2TargetJumpSpot;
                    ushort usAnimationDir = (ushort)afParams[4];
                    if (enCurrentAction == Action.Walkin)
                    {
                        if (usAnimationDir != xOwner.xRenderComponent.iActiveAnimation)
                        {
                            float fTicks = xOwner.xRenderComponent.fPassedTicks;
                            xOwner.xRenderComponent.SwitchAnimation(usAnimationDir);
                            xOwner.xRenderComponent.fPassedTicks = fTicks;
                        }
                    }
                    else
                    {
                        iCounter = 0;
                        Program.game._Enemy_EnterAttackAnimation(xOwner, usAnimationDir);
                        this.iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
                    }
                    enCurrentAction = Action.Walkin;
                    this.v2SupposedToBe = Vector2.Zero;
                }
                else if (byInstructionID == 6)
                {
                    // Instruction 6: the stagger from OnHitByAttack. The client snaps to the
                    // server position, restarts animation byAnimationDirection + 8, drops any
                    // pending catch-up and takes the server's counter.
                    this.xPlayerLockedOnto = null;

                    this.enCurrentAction = Action.Chillin;
                    this.xOwner.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection + 8), Animation.CancelOptions.RestartIfPlaying);
                    this.iClientDelayToCover = 0;

                    this.iCounter = (int)afParams[2];
                }
                else if (byInstructionID == 7)
                {
                    // Instruction 7: target by player number. If no PlayerView is found, the
                    // previous lock is kept.
                    PlayerView xView = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                    if (xView != null)
                    {
                        this.xPlayerLockedOnto = xView.xEntity;
                    }
                }
                else if (byInstructionID == 8)
                {
                    // Instruction 8: target by NPC ID. Unknown IDs are ignored and keep the
                    // previous lock.
                    ushort ushortID = (ushort)afParams[0];
                    if (Program.game.dixNPCList.ContainsKey(ushortID) == true)
                    {
                        NPC xNPC = Program.game.dixNPCList[ushortID];
                        this.xPlayerLockedOnto = xNPC;
                    }
                }
                else if (byInstructionID == 9)
                {
                    // Instruction 9: the server found no target at a jump callback and sent its
                    // own position. A resting client ignores it. A jumping client starts a slow
                    // jump from where it is to the server's position, which pulls it back into
                    // line.
                    if (this.enCurrentAction == Action.Chillin)
                    {
                        return;
                    }

                    this.xPlayerLockedOnto = null;
                    this.BeSlow();

                    this.v2JumpOrigin = this.xOwner.xTransform.v2Pos;
                    this.v2TargetJumpSpot = new Vector2(afParams[0], afParams[1]);
                    this.v2TargetJumpSpot_ClientPredict = this.v2TargetJumpSpot;
                    ushort usAnimationDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(this.v2TargetJumpSpot_ClientPredict - this.v2JumpOrigin));
                    iCounter = 0;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, usAnimationDir);
                    this.iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
                    enCurrentAction = Action.Walkin;
                    this.v2SupposedToBe = Vector2.Zero;
                }
            }

            /// <summary>
            /// afAlterableValues[0] on the animation event selects the branch; other values do
            /// nothing.
            /// </summary>
            public override void OnAnimationCallback(AnimationInstruction xIns)
            {
                if (xIns.xEvent.afAlterableValues[0] == 0) //Jump, predict spot for next jump.
                {
                    // A staggered or stunned shroom (Chillin) or a dying one does not chain
                    // another jump from a late animation event.
                    if(this.enCurrentAction == Action.Chillin)
                    {
                        return;
                    }
                    if (this.bGonnaDie == true)
                    {
                        return;
                    }

                    this.iJumpsSinceTargetChange++;

                    // Retargets when there is no lock or on every fourth jump. For example, the
                    // counter reads 1, 2, 3 on kept jumps and 4 on the jump that searches and
                    // resets it to 0.
                    if (this.xPlayerLockedOnto == null || this.iJumpsSinceTargetChange >= 4)
                    {
                        this.xPlayerLockedOnto = Program.game._Enemy_GetClosestTarget(this, true, fFurthestAllowedDistance);

                        // A taunt source within the radius overrides the closest target.
                        if (this.xTauntSource != null)
                        {
                            if (Vector2.Distance(this.xTauntSource.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) < this.fFurthestAllowedDistance)
                            {
                                this.xPlayerLockedOnto = this.xTauntSource;
                            }
                        }

                        if (this.xPlayerLockedOnto != null)
                        {
                            // When Raycast toward the target's believed position returns true,
                            // both the lock and the taunt source are cleared, so the taunt is not
                            // retried.
                            if (this.Raycast(this.xPlayerLockedOnto.GetBelievedPosition()) == true)
                            {
                                this.xPlayerLockedOnto = null;
                                this.xTauntSource = null;
                            }
                        }

                        // Clients learn the new target as a player number (7) or NPC ID (8); a
                        // null result sends neither.
                        if (this.xPlayerLockedOnto is PlayerEntity)
                        {
                            SendClientInstruction(7, (this.xPlayerLockedOnto as PlayerEntity).byPlayerNumberOnServer);
                        }
                        else if (this.xPlayerLockedOnto is NPC)
                        {
                            SendClientInstruction(8, (this.xPlayerLockedOnto as NPC).iID);
                        }
                        this.iJumpsSinceTargetChange = 0;
                    }

                    if (this.xPlayerLockedOnto != null)
                    {
                        // CalculateJump runs on every network role here. On clients, JumpTo stores
                        // only a prediction until instruction 4 or 5 arrives.
                        this.CalculateJump();

                        if (this.bIsElite == true)
                        {
                            // Elite fire shrooms leave a burning gas cloud at each landing; other
                            // elites grow mushrooms around themselves.
                            if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_FireShroom)
                            {
                                // Cloud lifetime is 300 frames, and the cloud collider and burn
                                // scatter radius is 12. For example, with ATK 10 the damage is 40,
                                // or 20 in RogueLike, and afCloudParameters[0] gets 10 or 5 after
                                // the integer division by 4.
                                int iSmokeCloudLife = 300;

                                float fRadius = 12f;

                                int iDamage = xOwner.xBaseStats.iATK * 4;
                                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                                {
                                    iDamage /= 2;
                                }

                                // Only non-clients create the cloud; its network sync is disabled.
                                // Zero velocity and multiplier keep it in place, and its collider
                                // uses the owner's layer bits so it hits what the owner's attacks
                                // hit.
                                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                {
                                    _EnemySpells_GasCloud xGasCloud = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_GasCloud,
                                                                                                                                         xOwner,
                                                                                                                                         xOwner.xTransform.v2Pos,
                                                                                                                                         true,
                                                                                                                                         iSmokeCloudLife);

                                    xGasCloud.DisableNetwork();
                                    xGasCloud.fVelocity = 0f;
                                    xGasCloud.fVelocityMultiplier = 0f;
                                    xGasCloud.iDestroyAt = iSmokeCloudLife;
                                    (xGasCloud.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fRadius;
                                    (xGasCloud.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                                    xGasCloud.afCloudParameters = new float[2] { iDamage / 4, 120 };
                                    xGasCloud.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                                }

                                // The 12 burn effects use RandomInVisual and run on every role.
                                // Each picks A, B or C with a one-in-three chance and lands at a
                                // random fraction of fRadius from the owner. Each fades through
                                // FadeOutRenderComponent given the cloud lifetime plus 0–19 random
                                // frames.
                                for (int i = 0; i < 12; i++)
                                {
                                    SortedAnimated.SortedAnimatedEffects enAnimFX = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnA;
                                    int iCalc = CAS.RandomInVisual.Next(3);
                                    if (iCalc == 2)
                                    {
                                        enAnimFX = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnB;
                                    }
                                    else if (iCalc == 1)
                                    {
                                        enAnimFX = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnC;
                                    }

                                    Vector2 v2Pos = xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * fRadius;

                                    SortedAnimated xAnimFX = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, enAnimFX, RenderMaster.SubRenderLayer.Unregistered));
                                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xAnimFX.xRenderComponent, 15, iSmokeCloudLife + CAS.RandomInVisual.Next(20), xAnimFX, 1f, 0f), false);
                                    xAnimFX.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                                }
                            }
                            else
                            {
                                // Mushroom placement uses RandomInLogic and is left to the server;
                                // the client returns here.
                                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                                {
                                    return;
                                }
                                else
                                {
                                    // Picks up to 4 spots, with up to 8 tries each, at 5 to 15
                                    // units from the owner. A try is rejected if it is within 12
                                    // units of an accepted spot or overlaps static collision at
                                    // radius 5. A spot that fails all tries is skipped, so the
                                    // list may hold fewer than 4 entries or none.
                                    List<Vector2> liPositions = new List<Vector2>();
                                    int iMask = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                                    for (int iCurrentSpot = 0; iCurrentSpot < 4; iCurrentSpot++)
                                    {
                                        int iTry = 0;
                                        Vector2 v2FinalSpot = Vector2.Zero;
                                        while (iTry < 8)
                                        {
                                            Vector2 v2PossibleSpot = xOwner.xTransform.v2Pos + new Vector2(0, 0) + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (5f + 10f * (float)CAS.RandomInLogic.NextDouble());

                                            bool bTooClose = false;
                                            for (int i = 0; i < liPositions.Count; i++)
                                            {
                                                bTooClose = bTooClose || Vector2.Distance(liPositions[i], v2PossibleSpot) < 12;
                                            }

                                            if (bTooClose == false)
                                            {
                                                if (Program.game._CollisionMaster_CheckVsStatic(v2PossibleSpot, 5f, iMask) == false)
                                                {
                                                    v2FinalSpot = v2PossibleSpot;
                                                    break;
                                                }
                                            }

                                            iTry++;
                                        }

                                        if (v2FinalSpot != Vector2.Zero)
                                        {
                                            liPositions.Add(v2FinalSpot);
                                        }
                                    }

                                    // The watcher receives the origin, the chosen spots, the
                                    // owner's collider layer and its virtual height, plus the
                                    // values 400 and 20.
                                    Program.game._EntityMaster_AddWatcher(new Watchers.GrowSomeDamnMushrooms_MtBloom(xOwner.xTransform.v2Pos, liPositions,
                                                                                                                     this.xOwner.xCollisionComponent.ibitCurrentColliderLayer,
                                                                                                                     this.xOwner.xRenderComponent.fVirtualHeight, 400, 20), true);
                                }
                            }
                        }
                    }
                    else
                    {
                        // No target after retargeting: the shroom rests for 0–7 frames (Next(8)
                        // negated), then OnUpdate's Chillin branch searches again. Instruction 9
                        // sends the current position so clients settle there.
                        enCurrentAction = Action.Chillin;
                        this.iCounter = -CAS.RandomInLogic.Next(8);
                        SendClientInstruction(9, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == 1) //Special Attack, spawn local mushrooms.
                {
                    // The spore sound plays on every role, but mushroom spots come from
                    // RandomInLogic and are only chosen off-client.
                    if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_Shroom)
                    {
                        Program.game.xSoundSystem.PlayCue("Hydra_SporeCloudExplodes", xOwner.xTransform.v2Pos);

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            return;
                        }

                        List<Vector2> liPositions = new List<Vector2>();
                        int iMask = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        // Same placement as the elite landing, but up to 6 spots at 5 to 20 units
                        // from the owner.
                        for (int iCurrentSpot = 0; iCurrentSpot < 6; iCurrentSpot++)
                        {
                            int iTry = 0;
                            Vector2 v2FinalSpot = Vector2.Zero;
                            while (iTry < 8)
                            {
                                Vector2 v2PossibleSpot = xOwner.xTransform.v2Pos + new Vector2(0, 0) + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (5f + 15f * (float)CAS.RandomInLogic.NextDouble());

                                bool bTooClose = false;
                                for (int i = 0; i < liPositions.Count; i++)
                                {
                                    bTooClose = bTooClose || Vector2.Distance(liPositions[i], v2PossibleSpot) < 12;
                                }

                                if (bTooClose == false)
                                {
                                    if (Program.game._CollisionMaster_CheckVsStatic(v2PossibleSpot, 5f, iMask) == false)
                                    {
                                        v2FinalSpot = v2PossibleSpot;
                                        break;
                                    }
                                }

                                iTry++;
                            }

                            if (v2FinalSpot != Vector2.Zero)
                            {
                                liPositions.Add(v2FinalSpot);
                            }
                        }

                        Program.game._EntityMaster_AddWatcher(new Watchers.GrowSomeDamnMushrooms_MtBloom(xOwner.xTransform.v2Pos, liPositions, 
                                                                                                         this.xOwner.xCollisionComponent.ibitCurrentColliderLayer, 
                                                                                                         this.xOwner.xRenderComponent.fVirtualHeight, 400, 20), true);
                    }
                    else if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_FireShroom)
                    {
                        // In the RogueLike_NewArcadia zone, the fire shroom's special attack
                        // produces nothing.
                        if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
                        {
                                return;
                        }

                        // Same cloud and burn setup as the elite fire shroom landing, with the
                        // same damage, for example ATK 10 giving 40, or 20 in RogueLike.
                        int iSmokeCloudLife = 300;

                        float fRadius = 12f;

                        int iDamage = xOwner.xBaseStats.iATK * 4;
                        if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                        {
                            iDamage /= 2;
                        }

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            _EnemySpells_GasCloud xGasCloud = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_GasCloud,
                                                                                                                                 xOwner,
                                                                                                                                 xOwner.xTransform.v2Pos,
                                                                                                                                 true,
                                                                                                                                 iSmokeCloudLife);

                            xGasCloud.DisableNetwork();
                            xGasCloud.fVelocity = 0f;
                            xGasCloud.fVelocityMultiplier = 0f;
                            xGasCloud.iDestroyAt = iSmokeCloudLife;
                            (xGasCloud.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fRadius;
                            (xGasCloud.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                            xGasCloud.afCloudParameters = new float[2] { iDamage / 4, 120 };
                            xGasCloud.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic); 
                        }

                        for (int i = 0; i < 12; i++)
                        {
                            SortedAnimated.SortedAnimatedEffects enAnimFX = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnA;
                            int iCalc = CAS.RandomInVisual.Next(3);
                            if (iCalc == 2)
                            {
                                enAnimFX = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnB;
                            }
                            else if (iCalc == 1)
                            {
                                enAnimFX = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnC;
                            }

                            Vector2 v2Pos = xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * fRadius;

                            SortedAnimated xAnimFX = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, enAnimFX, RenderMaster.SubRenderLayer.Unregistered));
                            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xAnimFX.xRenderComponent, 15, iSmokeCloudLife + CAS.RandomInVisual.Next(20), xAnimFX, 1f, 0f), false);
                            xAnimFX.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                        }
                    }
                }
            }

            /// <summary>
            /// Wander speed. It also sets the reach for the next CalculateJump, 0.5 × 20 = 10
            /// units.
            /// </summary>
            private void BeSlow()
            {
                this.xOwner.xBaseStats.fMovementSpeed = 0.5f;
            }
            /// <summary>
            /// Chase speed. For example, DifficultySetting 2 on an elite gives 1.5 + 0.5 + 1 = 3.0,
            /// so the next jump can reach 60 units.
            /// </summary>
            private void BeQuick()
            {
                this.xOwner.xBaseStats.fMovementSpeed = 1.5f + 0.25f * CAS.DifficultySetting + (bIsElite == true ? 1f : 0);
            }

            /// <summary>
            /// fPower is read before BeQuick or BeSlow below, so the reach reflects the speed set
            /// for the previous jump.
            /// </summary>
            public void CalculateJump()
            {
                float fPower = this.xOwner.xBaseStats.fMovementSpeed * 5f * 4f;

                if (this.xPlayerLockedOnto != null)
                {
                    float fDistance = Vector2.Distance(this.xPlayerLockedOnto.GetBelievedPosition(), this.xOwner.xTransform.v2Pos);

                    // A target within reach is approached to 10 units short, on the shroom's side.
                    // For example, a shroom at (80,0) with target (100,0) and reach 40 lands at
                    // (90,0). A farther target gets a full-reach hop toward it: from (0,0) with
                    // target (100,0), the landing is (40,0).
                    if (fDistance <= fPower)
                    {
                        this.v2TargetJumpSpot = this.xPlayerLockedOnto.GetBelievedPosition() + Utility.Normalize(this.xPlayerLockedOnto.GetBelievedPosition() - this.xOwner.xTransform.v2Pos) * -10;
                    }
                    else
                    {
                        this.v2TargetJumpSpot = this.xOwner.xTransform.v2Pos + fPower * Utility.Normalize(this.xPlayerLockedOnto.GetBelievedPosition() - this.xOwner.xTransform.v2Pos);
                    }

                    BeQuick();
                    this.JumpTo(v2TargetJumpSpot);
                }
                else
                {
                    // With no target, the shroom slows and rests 60 frames. Off-client, JumpTo
                    // immediately overrides this with a random wander hop of up to 1.25 × reach,
                    // and it then becomes Walkin at counter 0. On a client it simply stays
                    // Chillin.
                    BeSlow();

                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = -60;

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        this.JumpTo(this.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * fPower * 1.25f * (float)CAS.RandomInLogic.NextDouble());
                    }
                }

                // Clearing this keeps OnUpdate's drift correction from shifting the freshly chosen
                // spot.
                this.v2SupposedToBe = Vector2.Zero;

            }

            /// <summary>
            /// Starts a jump from the current position. The server stores the spot as
            /// authoritative. A client stores it only as the prediction and leaves v2TargetJumpSpot
            /// at Zero, so OnUpdate follows the prediction until instruction 4 or 5 supplies the
            /// server's spot.
            /// </summary>
            public void JumpTo(Vector2 v2Position)
            {
                this.iCounter = 0;

                this.enCurrentAction = Action.Walkin;
                this.v2JumpOrigin = this.xOwner.xTransform.v2Pos;
                this.v2TargetJumpSpot = Vector2.Zero;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.v2TargetJumpSpot = v2Position;
                }
                else
                {
                    this.v2TargetJumpSpot_ClientPredict = v2Position;
                    this.v2TargetJumpSpot = Vector2.Zero;
                }

                ushort usAnimationDir;
                
                // With a target, the facing points at the target and is offset from Move_Down.
                // Without one, it uses the raw direction toward the hop destination with no
                // offset.
                if(xPlayerLockedOnto != null)
                {
                    usAnimationDir = (ushort)(Shroom.Animations.Move_Down + Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition() - xOwner.xTransform.v2Pos)));
                }
                else
                {
                    usAnimationDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(v2Position - this.xOwner.xTransform.v2Pos));
                }

                Program.game._Enemy_EnterAttackAnimation(this.xOwner, usAnimationDir);

                // In the MtBloomSurvival01_RedSpinsectsAndMushroom challenge room of RogueLike
                // mode, outside New Arcadia, the jump attack crushes any guard except a perfect
                // one.
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                {
                    if (Program.game.xLevelMaster.xCurrentLevel.enZone != Level.ZoneEnum.RogueLike_NewArcadia)
                    {
                        if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival01_RedSpinsectsAndMushroom)
                        {
                            this.xOwner.xAttackPhase.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                        }
                    }
                }

                // Instruction 4 (targeted, fast) or 5 (wander, slow) tells clients which speed to
                // set and whether to drop their lock.
                if (this.xPlayerLockedOnto != null)
                {
                    this.SendClientInstruction(4, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2Position.X, v2Position.Y, usAnimationDir);
                }
                else
                {
                    this.SendClientInstruction(5, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2Position.X, v2Position.Y, usAnimationDir);
                }
            }

            /// <summary>
            /// Runs the normal update, then one catch-up step per call while iClientDelayToCover is
            /// positive. Each step advances the animation, resolves static collisions for the
            /// movement collider and runs OnUpdate again, so 8 pending frames are absorbed over 8
            /// client frames at double pace.
            /// </summary>
            public override void OnClientUpdate()
            {
                this.OnUpdate();
                if (this.iClientDelayToCover > 0)
                {
                    // The bInCatchUpUpdate flag stops the nested OnUpdate from recursing into another catch-up
                    // step.
                    if (this.bInCatchUpUpdate == false)
                    {
                        this.bInCatchUpUpdate = true;
                        this.xOwner.xRenderComponent.Update();
                        Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(this.xOwner.xCollisionComponent.xMovementCollider);
                        OnUpdate();
                        this.iClientDelayToCover--;

                        this.bInCatchUpUpdate = false;
                    }
                }
            }

            /// <summary>
            /// Shared by server and client, and called a second time per frame during client
            /// catch-up.
            /// </summary>
            public override void OnUpdate()
            {
                if (this.bActive == false)
                {
                    return;
                }

                // The counter advances before the death check, so the counter keeps running while
                // dying even though nothing else happens.
                this.iCounter++;

                if (this.bGonnaDie == true)
                {
                    return;
                }

                if (this.sSubAction == "Wait")
                {
                    if (this.iCounter >= 0)
                    {
                        this.sSubAction = "";
                    }
                    else
                    {
                        return;
                    }
                }

                switch (this.enCurrentAction)
                {
                    // Acts only once the wait has run out. Unlike the jump callback, this branch
                    // searches only when no lock is held, which keeps an existing lock.
                    case Action.Chillin:
                        if (this.iCounter >= 0)
                        {
                            this.iJumpsSinceTargetChange++;

                            if (this.xPlayerLockedOnto == null)
                            {
                                this.xPlayerLockedOnto = Program.game._Enemy_GetClosestTarget(this, true, fFurthestAllowedDistance);

                                if (this.xTauntSource != null)
                                {
                                    if (Vector2.Distance(this.xTauntSource.xTransform.v2Pos, this.xOwner.xTransform.v2Pos) < this.fFurthestAllowedDistance)
                                    {
                                        this.xPlayerLockedOnto = this.xTauntSource;
                                    }
                                }

                                if (this.xPlayerLockedOnto != null)
                                {
                                    if (this.Raycast(this.xPlayerLockedOnto.GetBelievedPosition()) == true)
                                    {
                                        this.xPlayerLockedOnto = null;
                                        this.xTauntSource = null;
                                    }
                                }

                                if (this.xPlayerLockedOnto is PlayerEntity)
                                {
                                    SendClientInstruction(7, (this.xPlayerLockedOnto as PlayerEntity).byPlayerNumberOnServer);
                                }
                                else if (this.xPlayerLockedOnto is NPC)
                                {
                                    SendClientInstruction(8, (this.xPlayerLockedOnto as NPC).iID);
                                }

                                this.iJumpsSinceTargetChange = 0;
                            }

                            // With no target, the server wanders through CalculateJump. A client
                            // instead waits 120 frames for instructions from the server and does
                            // nothing on its own.
                            if (this.xPlayerLockedOnto == null)
                            {
                                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                {
                                    this.CalculateJump();
                                }
                                else
                                {
                                    iCounter = -120;
                                    return;
                                }

                            }
                            else
                            {
                                // With a target, the shroom jumps at it; the catch-up frames let a
                                // client's prediction get ahead by its network delay, capped at 8.
                                this.enCurrentAction = Action.Walkin;
                                this.CalculateJump();
                                this.iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
                            }
                        }
                        break;
                    case Action.Walkin:
                        // If something moved the owner since OnUpdate last placed it, both targets
                        // are shifted by the same displacement. For example, placed at (50,0) but
                        // pushed to (48,0) gives a difference of (2,0), so a target of (100,0)
                        // becomes (98,0). The authoritative spot is shifted only when set, which
                        // keeps the Zero sentinel.
                        if (this.v2SupposedToBe != Vector2.Zero)
                        {
                            this.v2TargetJumpSpot_ClientPredict -= this.v2SupposedToBe - xOwner.xTransform.v2Pos;
                            if (this.v2TargetJumpSpot != Vector2.Zero)
                            {
                                this.v2TargetJumpSpot -= this.v2SupposedToBe - xOwner.xTransform.v2Pos;
                            }
                            this.v2SupposedToBe = Vector2.Zero;
                        }

                        // Jump travel takes 20 frames, or 25 when the active animation index is
                        // below 4.
                        int iCounterMax = 20;
                        if (xOwner.xRenderComponent.iActiveAnimation < 4)
                        {
                            iCounterMax += 5;
                        }

                        // Movement runs from counter 4 to iCounterMax + 4, so frames 0–3 hold
                        // still. For example, with iCounterMax 20, counter 4 gives r = 0, 14 gives
                        // 0.5 and 24 gives 1; after that the owner stays put until a callback or
                        // decision starts the next jump.
                        if (this.iCounter >= 4 && this.iCounter <= iCounterMax + 4)
                        {
                            float r = (float)(this.iCounter - 4) / iCounterMax;
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                // The server follows a straight lerp. v2SupposedToBe records the
                                // written position for the next frame's drift check.
                                this.xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot, r);
                                this.v2SupposedToBe = this.xOwner.xTransform.v2Pos;
                            }
                            else
                            {
                                if (this.v2TargetJumpSpot != Vector2.Zero)
                                {
                                    // Once the server spot is known, the client blends its
                                    // predicted path into the server path by r as well. Early
                                    // frames stay close to the prediction, and r = 1 lands exactly
                                    // on the server spot.
                                    this.xOwner.xTransform.v2Pos = Vector2.Lerp(Vector2.Lerp(v2JumpOrigin, this.v2TargetJumpSpot_ClientPredict, r), Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot, r), r);
                                    this.v2SupposedToBe = this.xOwner.xTransform.v2Pos;
                                }
                                else
                                {
                                    // Before the server spot arrives, the client follows its
                                    // prediction alone.
                                    this.xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, this.v2TargetJumpSpot_ClientPredict, r);
                                    this.v2SupposedToBe = this.xOwner.xTransform.v2Pos;
                                }
                            }
                        }
                        break;
                    case Action.NormalAttack:
                        break;
                    default:
                        break;
                }
            }
        }
    }
