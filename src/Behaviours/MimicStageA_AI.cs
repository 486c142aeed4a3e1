/*
 * Runs a boss enemy as a frame-counted state machine keyed on an Action value and the iCounter
 * tick, keeping hosts and clients in step. OnUpdate advances the counter and acts on the current
 * state, while animation events arriving in OnAnimationCallback pick the next jump, start the
 * flying phase, spawn shockwaves and bite effects. Hit callbacks can stagger it, enrage it or
 * start the chained super jump. The non-client side makes the decisions and sends numbered
 * instructions with SendClientInstruction, which InstructionsFromServer replays on clients. Below
 * the fShockwaveAt HP fraction the boss hops across a list of targets and ends with a ring of
 * shockwaves and a timed finish sequence.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Uses the inherited xOwner, xPlayerLockedOnto, xTauntSource, recHomeRectangle, bActive and
    /// iClientDelayToCover. Most transitions set enCurrentAction directly and reset iCounter so
    /// that each state measures time from its own start.
    /// </summary>
    public class MimicStageA_AI : EnemyBehaviour
    {
        #region Enums

        /// <summary>
        /// States checked in OnUpdate. The values are sent as an Int32 in SendAction, so reordering
        /// them changes what peers decode.
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// Idle. When iCounter reaches 0 or more, it picks a target and jumps; a negative
            /// counter acts as a delay.
            /// </summary>
            Chillin,
            /// <summary>
            /// A single jump, lerped from v2JumpOrigin to the target over 20 frames.
            /// </summary>
            Walkin,
            NormalAttack,
            TakingDamage,
            /// <summary>
            /// Held on animation 32 with the overlay hidden, until animation event 5 returns the
            /// boss to Chillin.
            /// </summary>
            GettingEnraged,
            SuperAttackPrepare,
            /// <summary>
            /// Moves between v2ThisSuperJumpOrigin and the first entry of lv2SuperJumpTargets.
            /// </summary>
            SuperAttackFlying,
            /// <summary>
            /// Left when animation events 2 and 3 remove the reached target and switch to the next
            /// hop.
            /// </summary>
            SuperAttackBash,
            /// <summary>
            /// Reached only after the last target. It replays the landing animation at fixed frames
            /// before the last bash.
            /// </summary>
            WaitingFinalBash,
            /// <summary>
            /// Counts the closing frames: HP bar closed at 10, defeat reported at 90, behaviour
            /// deactivated at 100.
            /// </summary>
            Finish,
        }

        #endregion

        #region Fields and Properties

        
        #region Tweakable Parameters

        /// <summary>
        /// Radius within which a taunting actor overrides the closest-target choice. It is raised
        /// to 1000 in RogueLike mode and to at least 500 once the boss is hit.
        /// </summary>
        public float fAggroDistance = 300.0f;

        #endregion

        /// <summary>
        /// Frame counter for the current state. It is incremented at the top of every active
        /// OnUpdate, so setting it negative delays the next Chillin decision by that many frames;
        /// for example, -90 gives 90 idle frames.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Set once by Kill. OnUpdate then still ticks iCounter but returns before any state logic.
        /// </summary>
        bool bGonnaDie;

        int iCurrentSpeed;

        /// <summary>
        /// The origin of the jump
        /// </summary>
        public Vector2 v2JumpOrigin;
        /// <summary>
        /// The position that the boss will be at when he lands
        /// </summary>
        public Vector2 v2TargetJumpSpot;

        /// <summary>
        /// Client-side local guess of the landing spot. It is used alone until the server's
        /// v2TargetJumpSpot arrives through instruction 4, and then blended toward it.
        /// </summary>
        public Vector2 v2TargetJumpSpot_ClientPredict;

        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// A value of "Wait" makes OnUpdate stop early until iCounter reaches 0. ChangeAction
        /// clears it.
        /// </summary>
        public string sSubAction = "";

        public Action enCurrentAction;

        /// <summary>
        /// Enraged tint drawn over the boss. OnUpdate copies the owner's animation, tick and colour
        /// to it each frame; its alpha shows the enrage state.
        /// </summary>
        public SortedAnimated xEnragedOverlay;
        /// <summary>
        /// Counts frames only while no enrage time is left. OnHitByAttack lets a second enrage
        /// happen only after this passes 500.
        /// </summary>
        public int iTimeSinceEnrage;
        /// <summary>
        /// Stays true after the first enrage. The animation-callback path enrages only if this is
        /// still false, while OnHitByAttack can enrage again later.
        /// </summary>
        public bool bHaseBeenEnragedSometime;
        public bool bEnraged;
        /// <summary>
        /// Frames of enrage left. Animation event 5 sets it to 300, and starting the super jump
        /// cuts it to at most 20.
        /// </summary>
        public int iEnrageTimeLeft;
        /// <summary>
        /// HP fraction at or below which the boss enrages. Each Enrage lowers it by 0.3, so 0.85
        /// becomes 0.55 and then 0.25.
        /// </summary>
        public float fRageAt = 0.85f;

        /// <summary>
        /// Pending super-jump landing points. Index 0 is the current target; animation event 3
        /// removes it once it is reached.
        /// </summary>
        public List<Vector2> lv2SuperJumpTargets = new List<Vector2>();
        /// <summary>
        /// Start point for the current hop's lerp. It is reset to the current position before each
        /// hop.
        /// </summary>
        public Vector2 v2ThisSuperJumpOrigin;
        /// <summary>
        /// HP fraction at or below which the boss switches to the super jump and stops taking
        /// damage.
        /// </summary>
        public float fShockwaveAt = 0.3f;
        /// <summary>
        /// Landing shadow sharing the owner's transform. It is shown while flying and hidden on the
        /// crash.
        /// </summary>
        public StaticRenderComponent xShadow;

        /// <summary>
        /// This ID is dynamic on the server and passed to the clients to ensure they have the same IDs on both sides.
        /// </summary>
        public ushort iShockwaveSpellID;

        /// <summary>
        /// Last bite sound started by animation event 6. It is kept so a stagger can stop it
        /// mid-play.
        /// </summary>
        SoundSystem.CueWrapper cueBiteSound;

        /// <summary>
        /// Counts jumps and idle decisions since the last retarget. At 4 the jump event chooses a
        /// new closest target.
        /// </summary>
        public int iJumpsSinceTargetChange;
        #endregion


        public MimicStageA_AI(SoG.Enemy xEnemy)
        {            
            xOwner = xEnemy;

            // RogueLike mode raises the aggro range from 300 to 1000.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000.0f;
            }
        }

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);

            // Taunting switches the lock at once, without waiting for the periodic retarget.
            xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Called when this instance of behaviour is created.
        /// </summary>
        public override void OnCreation()
        {
            // The overlay starts at Vector2.Zero, but it shares the owner's transform on the next
            // line, so it is drawn wherever the boss is.
            xEnragedOverlay = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicA_EnragedOverlay, RenderMaster.SubRenderLayer.Unregistered, 
                Level.WorldRegion.NotLoaded));
            xEnragedOverlay.xRenderComponent.xTransform = xOwner.xTransform;
            
            // One unit of virtual height above the boss keeps the overlay sorted in front of its
            // sprite. It stays invisible until enraged.
            xEnragedOverlay.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1.0f;
            xEnragedOverlay.xRenderComponent.fAlpha = 0.0f;

            // The shadow is bound to the owner's transform and registered on the shadow layer with
            // alpha 0. It only becomes visible when animation event 1 starts flight.
            xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Ancient Mimic/Stage 1/SuperJump/Shadow"), xOwner.xTransform);
            Program.game.xRenderMaster.RegisterShadowLayer(xShadow, 60);
            xShadow.fAlpha = 0.0f;

            //Set to -60 to enable the boss to wait one sec before attacking. This way the joy of aggroing the mimic surprises more.
            iCounter = -60;

            
        }

        /// <summary>
        /// Is called when the enemy gets killed.
        /// </summary>
        /// <param name="xKillingAP">The attack phase that was active when the owner
        /// went down.</param>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only the deciding side runs the death, and it then tells clients to run Kill through
            // instruction 0.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Knock = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fKnockMult = xKillingAP.xStats.fDamageModifier; if (fKnockMult > 1.5f) fKnockMult = 1.5f;
                v2Knock *= (float)fKnockMult;

                Kill();

                SendClientInstruction(0);
            }
        }

        #region Networking

        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
        }

        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
        }

        #endregion

        #region General

        public override void OnStasisEnter()
        {
            // A frozen owner is skipped, so the overlay's warp and alpha are left as they are.
            if (xOwner.bFrozen)
                return;

            // Zeroing both time warps stops the overlay animating, and alpha 0 hides it during
            // stasis.
            if (xEnragedOverlay != null)
            {
                (xEnragedOverlay.xRenderComponent).AsAnimated().fAnimationTimeWarp = 0;
                (xEnragedOverlay.xRenderComponent).AsAnimated().fPersistentTimeWarp = 0;
                xEnragedOverlay.xRenderComponent.fAlpha = 0.0f;
            }
        }

        public override void OnStasisExit()
        {
            if (xOwner.bFrozen)
                return;

            if (xEnragedOverlay != null)
            {
                (xEnragedOverlay.xRenderComponent).AsAnimated().fAnimationTimeWarp = 1;
                (xEnragedOverlay.xRenderComponent).AsAnimated().fPersistentTimeWarp = 1;
                // On exit the warps return to normal speed, but the overlay is shown again only if
                // the enrage is still running.
                if(bEnraged)
                    xEnragedOverlay.xRenderComponent.fAlpha = 1.0f;
            }
        }

        public void Kill()
        {
            // Repeated calls, for example from OnDeathOverride and then instruction 0, do nothing
            // after the first.
            if (bGonnaDie)
                return;

            // Removing combat colliders and turning movement colliders into ghosts stops the dying
            // boss from hitting anything or blocking others; its current attack is cancelled too.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();

            // Stops network syncing so clients keep their own death animation and position.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            bGonnaDie = true;
        }

        /// <summary>
        /// Clearing sSubAction prevents a pending "Wait" from carrying into the new action.
        /// </summary>
        void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Sent only by the server. The layout is byte 1, Int32 action, string sub-action and bool
        /// reset flag, which OnAdvancedNetworkMessage status 1 reads in the same order.
        /// </summary>
        void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage om = CreateMessage(false);
                om.Write((byte)1);
                om.Write((int)enCurrentAction);
                om.Write(sSubAction);
                om.Write(bResetCounter);
                SendMessage(om);
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // An unshielded hit spawns an impact effect at the contact point. It follows the
            // transform of the actor that was hit, is raised by the boss's virtual height and is
            // drawn 10 units up.
            if (xAtColData.bShielded == false)
            {
                if (Program.game.bEffectsOn == true)
                {
                    IEffect effShield = (Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    effShield.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    effShield.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    effShield.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else
            {
                // A perfect guard forces Chillin with a 90-frame delay and mirrors the stagger to
                // clients through instruction 2, which applies the same counter and animation.
                if (xBaseStats.PerfectGuardDeflectionActive == true)
                {
                    this.enCurrentAction = MimicStageA_AI.Action.Chillin;
                    this.iCounter = -90;
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection));
                    SendClientInstruction(2, xOwner.byAnimationDirection);
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Being hit widens the aggro range to at least 500, and never shrinks a larger one
            // such as RogueLike's 1000.
            fAggroDistance = Math.Max(fAggroDistance, 500);

            if (this.enCurrentAction == Action.Walkin || this.enCurrentAction == Action.Chillin)
            {
                // If we are moving around arbitrarily, Perfect guarding is a majorly oppurtunistic strat
                if (bEnraged == false)
                {
                    if (xAtPhase.xStats.iBreakingPower >= 0) // Perfect Guards have negative breaking power
                    {
                        // A non-negative breaking-power hit during Walkin or Chillin staggers the
                        // boss: 30 frames, or 45 for the "2HBasic" handle.
                        this.enCurrentAction = MimicStageA_AI.Action.Chillin;
                        this.iCounter = -30;
                        if (xAtPhase.xStats.sAttackHandle == "2HBasic")
                            this.iCounter -= 15;
                        // Priority order: enrage first, when eligible and HP is at or below
                        // fRageAt; otherwise the super jump at or below fShockwaveAt; otherwise a
                        // plain stagger. With HP at 0.5, fRageAt 0.55 and no enrage yet, it
                        // enrages.
                        if ((bHaseBeenEnragedSometime == false || iTimeSinceEnrage > 500) && xOwner.xBaseStats.HPAsPercentage <= fRageAt)
                        {
                            this.Enrage();
                        }
                        else if (xOwner.xBaseStats.HPAsPercentage <= fShockwaveAt)
                        {
                            // Shockwave time!!
                            iShockwaveSpellID = ISpellInstance.iIDPool;
                            // Reserves a block of 400 spell IDs starting at the old pool value.
                            // Each non-final crash uses 8 of them and the final crash 120, and the
                            // block start is sent to clients so both sides spawn matching IDs.
                            ISpellInstance.iIDPool += 400;

                            PrepareUltraJumpFiesta();
                        }
                        else
                        {
                            // Plain stagger: face in the current direction, drop the target so
                            // Chillin retargets, and send instruction 6 so clients snap to this
                            // position and counter. Any bite sound is then stopped.
                            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection));
                            xPlayerLockedOnto = null;
                            SendClientInstruction(6, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, iCounter);
						if (cueBiteSound != null && cueBiteSound.IsPlaying)
						{
							cueBiteSound.Stop();
						}
                        }
                    }
                }
            }

            // Runs for every hit, whatever the state. Once HP is at or below the shockwave
            // fraction, the boss ignores damage and any enrage is cut to at most 20 frames.
            if (xOwner.xBaseStats.HPAsPercentage <= fShockwaveAt)
            {
                xOwner.xBaseStats.bDamageIneffective = true;
                if(this.iEnrageTimeLeft > 20)
                    this.iEnrageTimeLeft = 20;
            }
        }

        /// <summary>
        /// Reads information sent by a client that contains direct player/server interactions.
        /// </summary>
        /// <param name="msg">The incoming message to be read.</param>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // Status 0 carries a new target actor; status 1 carries an action change written by
            // SendAction.
            byte byStatus = msg.ReadByte();

            if(byStatus == 0)
            {
                // An unresolved actor drops the boss to Chillin with the counter at 0, so it
                // retargets on the next update.
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    this.iCounter = 0;
                }
            }
            else if (byStatus == 1)
            {
                // Is Instruction
                Action enNew = (Action)msg.ReadInt32();
                // ChangeAction empties sSubAction, and the next line then sets it to the value
                // that was sent.
                ChangeAction(enNew);
                sSubAction = msg.ReadString();
                bool bResetCounter = msg.ReadBoolean();
                if (bResetCounter == true)
                {
                    this.iCounter = 0;
                }
            }
        }

        /// <summary>
        /// Replays the non-client decisions. The IDs are 0 Kill, 1 Enrage, 2 guard stagger, 3
        /// super-jump targets, 4 jump, 5 final bash wait, 6 stagger snap, 7 player target and 8 NPC
        /// target.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
            else if (byInstructionID == 1)
            {
                this.Enrage();
            }
            else if(byInstructionID == 2)
            {
                this.enCurrentAction = MimicStageA_AI.Action.Chillin;
                this.iCounter = -90;
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + xOwner.byAnimationDirection));
            }
            else if(byInstructionID == 3)
            {
                // Same layout as PrepareUltraJumpFiesta packs: [spell ID, count, x0, y0, x1, y1,
                // ...]. For 9 targets that is 20 floats, with target k at indices 2+2k and 3+2k.
                iShockwaveSpellID = (ushort)afParams[0];
                int iPositions = (int)afParams[1];
                lv2SuperJumpTargets.Clear();
                for (int pos = 0; pos < iPositions; pos++)
                {
                    lv2SuperJumpTargets.Add(new Vector2(afParams[pos * 2 + 2], afParams[pos * 2 + 3]));
                }

                // Gives up to 12 catch-up frames in OnClientUpdate so the client starts the jump
                // chain close to the host.
                this.iClientDelayToCover = System.Math.Min(12, CAS.ClientDelayInFrames);
                PrepareUltraJumpFiesta();
            }
            else if(byInstructionID == 4)
            {
                enCurrentAction = Action.Walkin;
                // Overwrites the client's prediction inputs with the server's origin and landing
                // spot. Walkin then blends from the local guess toward this target.
                v2JumpOrigin = new Vector2(afParams[0], afParams[1]);
                v2TargetJumpSpot = new Vector2(afParams[2], afParams[3]);
                ushort iFrame = (ushort)afParams[4];

                if (enCurrentAction == Action.Walkin)
                {
                    // The animation is switched only when it differs, and the old tick count is
                    // kept so the jump animation does not restart out of step.
                    if (iFrame != xOwner.xRenderComponent.iActiveAnimation)
                    {
                        float fPassedTicks = xOwner.xRenderComponent.fPassedTicks;
                        this.xOwner.xRenderComponent.SwitchAnimation(iFrame);
                        this.xOwner.xRenderComponent.fPassedTicks = fPassedTicks;
                    }
                }
                else
                {
                    iCounter = 0;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, iFrame);
                    this.iClientDelayToCover = System.Math.Min(8, CAS.ClientDelayInFrames);
                }
            }
            else if (byInstructionID == 5)
            {
                // Clients wait for this message before the final bash, with a full client delay of
                // catch-up frames.
                enCurrentAction = Action.WaitingFinalBash;
                iCounter = 0;
                this.iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == 6)
            {
                xPlayerLockedOnto = null;
                enCurrentAction = Action.Chillin;
                // Snaps the client to the server's stagger position and copies the stagger
                // counter; catch-up is cancelled so the delay stays exact.
                xOwner.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 8), Animation.CancelOptions.RestartIfPlaying);
                this.iClientDelayToCover = 0;
                this.iCounter = (int)afParams[2];
			if (cueBiteSound != null && cueBiteSound.IsPlaying)
			{
				cueBiteSound.Stop();
			}
            }
            else if(byInstructionID == 7)
            {
                // A player target is sent as the server's player number and an NPC as its ID,
                // because actor references cannot be sent.
                PlayerView pvView = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                if (pvView != null)
                {
                    this.xPlayerLockedOnto = pvView.xEntity;
                }
            }
            else if(byInstructionID == 8)
            {
                // An NPC ID that is not in the list leaves the current target unchanged.
                ushort iID = (ushort)afParams[0];

                if (Program.game.dixNPCList.ContainsKey(iID))
                {
                    NPC xNPC = Program.game.dixNPCList[iID];
                    xPlayerLockedOnto = xNPC;
                }
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The first value of the animation event selects the handler. Event 0 fires during the
            // jump animation and decides the next move.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // The first enrage happens here on the non-client side. Clients return without
                // jumping as well, and wait for instruction 1.
                if (!bHaseBeenEnragedSometime)
                {
                    if (xOwner.xBaseStats.HPAsPercentage <= fRageAt)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            // First rage
                            this.Enrage();
                        }
                        return;
                    }
                }

                // At or below the shockwave fraction no further jump is made. The non-client side
                // reserves IDs and starts the super jump, which reaches clients through
                // instruction 3.
                if (xOwner.xBaseStats.HPAsPercentage <= fShockwaveAt)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        this.xOwner.xBaseStats.bDamageIneffective = true;

                        // Shockwave time!!
                        iShockwaveSpellID = ISpellInstance.iIDPool;
                        ISpellInstance.iIDPool += 400;

                        PrepareUltraJumpFiesta();
                    }
                    return;
                }

                // The target is kept for up to four jumps. On the fourth jump, or when there is no
                // target, the closest target is chosen again; a taunter within aggro range
                // overrides it.
                iJumpsSinceTargetChange++;
                if (xPlayerLockedOnto == null || iJumpsSinceTargetChange >= 4)
                {
                    xPlayerLockedOnto = Program.game._Enemy_GetClosestTarget(this);
                    if (xTauntSource != null)
                    {
                        if(Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                            xPlayerLockedOnto = xTauntSource;
                    }

                    // Send the new target off to the clients
                    if (this.xPlayerLockedOnto is PlayerEntity)
                    {
                        SendClientInstruction(7, ((PlayerEntity)this.xPlayerLockedOnto).byPlayerNumberOnServer);
                    }
                    else if (this.xPlayerLockedOnto is NPC)
                    {
                        SendClientInstruction(8, ((NPC)this.xPlayerLockedOnto).iID);
                    }
                    // Resetting here makes the next retarget four jumps later.
                    iJumpsSinceTargetChange = 0;
                }

                // Computes and starts the next jump toward the locked target.
                CalculateJump();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Event 1 starts flight. The counter is reset so the 20- or 15-frame lerp in
                // OnUpdate starts from frame 0, and the shadow marks the landing.
                enCurrentAction = Action.SuperAttackFlying;
                this.iCounter = 0;

                this.xShadow.fAlpha = 1.0f;
            }
            else if(xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Event 2 is the crash: an effect drawn one unit below the boss, and the shadow
                // hidden.
                IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicA_SuperJumpCrash, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 1;
                this.xShadow.fAlpha = 0.0f; // hopefully no other-mimic-in-area error

                // With more targets pending, 8 shockwaves go out and the ID moves past them. On
                // the last target the 120-shockwave ring fires and the Finish countdown starts.
                if (lv2SuperJumpTargets.Count > 1)
                {
                    CreateShockwaves(iShockwaveSpellID, 8, false);
                    iShockwaveSpellID += 8;
                }
                else
                {
                    // Final shockwave!!
                    CreateFinalShockwaves(iShockwaveSpellID);

                    enCurrentAction = Action.Finish;
                    this.iCounter = 0;
                }
            }
            else if(xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Event 3 drops the target just reached. When exactly three remain, the bagman for
                // this boss phase gets instruction 0.
                lv2SuperJumpTargets.RemoveAt(0);
                if (lv2SuperJumpTargets.Count == 3)
                {
                    Program.game.xEntityMaster.dbyxBagmen[(byte)PhaseBagman.PhaseBagmen.Boss_A_B_Tests].OnInstruction(0);
                }

                if (lv2SuperJumpTargets.Count > 0)
                {
                    Vector2 v2NextTargetPos = lv2SuperJumpTargets[0];
                    // Direction 1 is chosen when the next target is level with or to the right of
                    // the boss, 3 when it is to the left. It selects the hop animation at offset
                    // 24.
                    byte xDirection = 1;
                    if(v2NextTargetPos.X < xOwner.xTransform.v2Pos.X)
                        xDirection = 3;
                    v2ThisSuperJumpOrigin = xOwner.xTransform.v2Pos;

                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(24 + xDirection));
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                // Event 4 spawns a bite effect, tinted for enrage and shifted by facing: 1 to the
                // right and slightly up, 2 down, 3 to the left, anything else 10 up.
                SortedAnimated.SortedAnimatedEffects xType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicA_BiteEffect;
                if (bEnraged == true)
                    xType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicA_BiteEffectEnraged;

                Vector2 v2Offset = new Vector2(0, -10);
                if(xOwner.byAnimationDirection == 1)
                    v2Offset = new Vector2(10, -4);
                else if(xOwner.byAnimationDirection == 2)
                    v2Offset = new Vector2(0, 4);
                else if (xOwner.byAnimationDirection == 3)
                    v2Offset = new Vector2(-10, -4);

                SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + v2Offset, xType,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xEffect.xRenderComponent.AsAnimated().SwitchAnimation(xOwner.byAnimationDirection);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                // Event 5 ends the enrage animation, shows the overlay and starts 300 frames of
                // enrage. The defence bonus of 4 then drops by 0.01 a frame and reaches 1 at about
                // the same time.
                this.xEnragedOverlay.xRenderComponent.fAlpha = 1.0f;
                enCurrentAction = Action.Chillin;
                iEnrageTimeLeft = 300;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 6)
            {
			if (bEnraged == false)
			{
			    // Event 6 plays the bite cue, with the enraged version when enraged. The handle is
			    // kept so a stagger can stop it.
			    cueBiteSound = Program.game.xSoundSystem.PlayCue("MimicMini_AttackJumpNormal", xOwner.xTransform);
			}
			else
			{
			    cueBiteSound = Program.game.xSoundSystem.PlayCue("MimicMini_AttackJumpEnraged", xOwner.xTransform);
			}
            }
        }

        public void Enrage()
        {
            // Knockback, knock-up and automatic hit animations are turned off so hits cannot
            // interrupt the enrage animation; OnUpdate turns them back on when the enrage ends.
            bHaseBeenEnragedSometime = bEnraged = true;

            xOwner.bAutoSwitchToHitAnimation = false;

            this.xOwner.xRenderComponent.SwitchAnimation(32);
            enCurrentAction = Action.GettingEnraged;

            xOwner.xBaseStats.bAllowKnockback = false;
            xOwner.xBaseStats.bCanBeKnockedUp = false;

            iTimeSinceEnrage = 0;

            // Moves the next enrage threshold down by 0.3, so each enrage needs a further 30% of
            // HP lost.
            fRageAt -= 0.3f;
            // Defence ×4 and +2.5 move speed last until OnUpdate's countdown reaches 0.
            xOwner.xBaseStats.fBaseDEFMultiplier = 4;
            xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 2.5f;

            SendClientInstruction(1);
        }

        public void CalculateJump()
        {
            if(xPlayerLockedOnto != null)
            {
                // Jump reach is movement speed × 20; at a speed of 3 that is 60 units.
                float targetDistance = xOwner.xBaseStats.fMovementSpeed * 5.0f * 4.0f;

                float distance = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);
                // Within reach, the boss lands 14 units short of the target's predicted position,
                // on the line from the boss. Out of reach, it covers the full 60 units toward it.
                // A target 40 units away at a speed of 3 gives a landing 26 units out.
                if (distance <= targetDistance)
                {
                    // Land at feet
                    v2TargetJumpSpot = xPlayerLockedOnto.GetBelievedPosition(0.4f) + Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos) * -14.0f;
                }
                else
                {
                    // No offset, let him rush forward
                    v2TargetJumpSpot = xOwner.xTransform.v2Pos + targetDistance * Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                }

                // When enraged, a moving player target shifts the landing 12 units along the
                // player's direction of travel.
                if(bEnraged == true && this.xPlayerLockedOnto is PlayerEntity)
                {
                    PlayerEntity xPlayer = this.xPlayerLockedOnto as PlayerEntity;
                    Vector2 v2TargetMovement = xPlayer.v2MovingDirectionSpeed;
                    if (v2TargetMovement != Vector2.Zero)
                    {
                        v2TargetJumpSpot += Utility.Normalize(v2TargetMovement) * 12.0f;
                    }
                }

                this.JumpTo(v2TargetJumpSpot);
            }
            else
            {                
                // With no target, the boss idles for 60 frames before Chillin tries again.
                enCurrentAction = Action.Chillin;
                iCounter = -60;
            }
        }

        public void JumpTo(Vector2 v2Position)
        {
            // Starts Walkin at frame 0. Callers must have a locked target, because the facing
            // below is taken from it.
            iCounter = 0;

            enCurrentAction = Action.Walkin;

            v2JumpOrigin = xOwner.xTransform.v2Pos;
            // The non-client side commits the landing at once. A client only predicts it and
            // zeroes the server target, because Vector2.Zero marks that instruction 4 has not
            // arrived yet.
            if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                v2TargetJumpSpot = v2Position;
            }
            else
            {
                // We would be hella predictable without this one.
                v2TargetJumpSpot_ClientPredict = v2Position;
                v2TargetJumpSpot = Vector2.Zero;
            }

            // The attack animation is 4 plus the direction index closest to the target's predicted
            // position.
            ushort iFrame = (ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(
                Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos) ));
            Program.game._Enemy_EnterAttackAnimation(xOwner, iFrame);

            // Clients receive origin, landing spot and animation so they can fix their prediction.
            SendClientInstruction(4, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2Position.X, v2Position.Y, iFrame);
        }

        public void FillJumpTargets()
        {
            // Nine targets: eight random points inside the home rectangle from the logic RNG, then
            // a fixed last point where the final crash happens.
            lv2SuperJumpTargets.Clear();
            for (int i = 0; i < 8; i++)
            {
                Vector2 v2Target = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
                lv2SuperJumpTargets.Add( v2Target);
            }
            lv2SuperJumpTargets.Add(new Vector2(320, 144));
        }

        public void PrepareUltraJumpFiesta()
        {
            // Only the non-client side rolls targets. Clients must already have the list from
            // instruction 3 before this runs.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                FillJumpTargets();
            }

            // Hits must not interrupt the super-jump animations.
            xOwner.bAutoSwitchToHitAnimation = false;

            // The wind-up faces right (1) or left (3) according to the first target's X.
            byte bDirection = 1;
            if (lv2SuperJumpTargets[0].X < xOwner.xTransform.v2Pos.X)
                bDirection = 3;
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + bDirection));
            enCurrentAction = Action.SuperAttackPrepare;
            this.iCounter = 0;
            this.xOwner.xBaseStats.bDamageIneffective = true;
            // Cuts a running enrage to at most 20 frames so it ends soon after the attack starts.
            if (this.iEnrageTimeLeft > 20)
                this.iEnrageTimeLeft = 20;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Packs the spell ID block, the target count and every target's X and Y for
                // instruction 3. Float holds every ushort ID exactly.
                float[] afPositions = new float[lv2SuperJumpTargets.Count * 2 + 2];
                afPositions[0] = iShockwaveSpellID;
                afPositions[1] = lv2SuperJumpTargets.Count;

                for (int i = 0; i < lv2SuperJumpTargets.Count; i++)
                {
                    afPositions[2 + i * 2] = lv2SuperJumpTargets[i].X;
                    afPositions[3 + i * 2] = lv2SuperJumpTargets[i].Y;
                }

                SendClientInstruction(3, afPositions);
            }
        }

        public void CreateShockwaves(ushort iSpellIDStart, int iAmountMos, bool bUseClientDelay = true)
        {
            Program.game.xSoundSystem.PlayCue("MimicMini_Shockwave", xOwner.xTransform.v2Pos);

            // One shockwave per index: four along the axes and four along the diagonals. Any count
            // above 8 repeats the last diagonal, and spell IDs run from iSpellIDStart upward.
            for (int i = 0; i < iAmountMos; i++)
            {
                // Speed is 3, or 4 when DifficultySetting is above 1.
                float fAddition = CAS.DifficultySetting > 1 ? 1 : 0;
                float fSpeed = 3 + fAddition;
                Vector2 v2Direction = new Vector2(-1, 0);

                if (i == 0)
                    v2Direction = new Vector2(0, -1);
                else if (i == 1)
                    v2Direction = new Vector2(1, 0);
                else if (i == 2)
                    v2Direction = new Vector2(0, 1);
                else if (i == 3)
                    v2Direction = new Vector2(-1, 0);
                else if (i == 4)
                    v2Direction = Utility.Normalize(new Vector2(0.5f, 0.5f));
                else if (i == 5)
                    v2Direction = Utility.Normalize(new Vector2(-0.5f, 0.5f));
                else if (i == 6)
                    v2Direction = Utility.Normalize(new Vector2(0.5f, -0.5f));
                else
                    v2Direction = Utility.Normalize(new Vector2(-0.5f, -0.5f));

                _EnemySpells_LinearShockwave xSpell;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xSpell = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + i),
                        SpellCodex.SpellTypes.LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, fSpeed, v2Direction.X, v2Direction.Y);
                }
                else
                {
                    xSpell = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((ushort)(iSpellIDStart + i),
                        SpellCodex.SpellTypes.LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, fSpeed, v2Direction.X, v2Direction.Y);
                }

                if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // With the delay flag set, clients skip ahead by 80% of their delay; a
                    // 10-frame delay gives 8 frames. The crash call passes false.
                    if (bUseClientDelay)
                        xSpell.iClientCompensationFrames = (int)(CAS.ClientDelayInFrames * 0.8f);
                }
                // Each side spawns and moves these shockwaves itself rather than syncing them.
                // They collide with flat terrain and hit players and neutral actors using the
                // boss's attack, ×1.5 damage and 30 knockback.
                xSpell.bSendNetworkUpdates = false;
                xSpell.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xSpell.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iBaseATK;
                xSpell.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                xSpell.xAttackPhasePlayer.xStats.fKnockBack = 30;
                xSpell.v2Direction = v2Direction;
                xSpell.fVelocity = fSpeed;
            }
        }

        public void CreateFinalShockwaves(ushort iSpellIDStart)
        {
            for (int i = 0; i < 60; i++)
            {
                // Sixty angles start at -0.5 radians and step by 4.141593/60, about 0.069, ending
                // near 3.57 radians.
                Vector2 v2Direction = Utility.RadiansToVector2((float)(-0.5f + 4.141593f * i / 60.0f));
                float fSpeed = 1.7f;
                // Y is pulled toward 1 by 1 - |X|. For X 0.6 and Y -0.8, Y becomes -0.8 + 1.8×0.4
                // = -0.08, so waves with little sideways speed are bent toward positive Y; the
                // vector is no longer unit length.
                v2Direction.Y = MathHelper.Lerp(v2Direction.Y, 1.0f, 1.0f - Math.Abs(v2Direction.X));

                _EnemySpells_LinearShockwave xSpell;
                
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Two shockwaves share each angle, and iSpellIDStart++ gives each its own ID,
                    // so the ring uses 120 IDs.
                    xSpell = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance(iSpellIDStart++,
                        SpellCodex.SpellTypes.LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, fSpeed, v2Direction.X, v2Direction.Y);
                }
                else
                {
                    xSpell = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance(iSpellIDStart++,
                        SpellCodex.SpellTypes.LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, fSpeed, v2Direction.X, v2Direction.Y);
                }

                xSpell.bSendNetworkUpdates = false;
                xSpell.iDestroyAt = 1000;
                // On the first wave of each pair, effect spawning is staggered: none for i%3 == 0,
                // 25 frames for 1, and 40 frames for 2.
                if (i % 3 == 1)
                    xSpell.iDontSpawnEffectsFor = 25;
                if (i % 3 == 2)
                    xSpell.iDontSpawnEffectsFor = 40;
                
                xSpell.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xSpell.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iBaseATK;
                xSpell.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                xSpell.xAttackPhasePlayer.xStats.fKnockBack = 30;
                // Only the first wave of each pair breaks every guard except a perfect one and
                // cannot be reflected by it.
                xSpell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                xSpell.bReflectableOnPerfectGuard = false;
                xSpell.v2Direction = v2Direction;
                xSpell.fVelocity = fSpeed;

                // The second wave of each pair follows the same path with effects hidden for 180
                // frames and the default guard rules.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xSpell = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance(iSpellIDStart++,
                        SpellCodex.SpellTypes.LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, fSpeed, v2Direction.X, v2Direction.Y);
                }
                else
                {
                    xSpell = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance(iSpellIDStart++,
                        SpellCodex.SpellTypes.LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, fSpeed, v2Direction.X, v2Direction.Y);
                }

                xSpell.bSendNetworkUpdates = false;
                xSpell.iDestroyAt = 1000;
                xSpell.iDontSpawnEffectsFor = 180;
                xSpell.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xSpell.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iBaseATK;
                xSpell.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                xSpell.xAttackPhasePlayer.xStats.fKnockBack = 30;
                xSpell.v2Direction = v2Direction;
                xSpell.fVelocity = fSpeed;
            }
        }

        public void SpawnIndicatorAt(Vector2 v2Pos, int iTiming)
        {
            // Shows a yellow landing marker that scales out over iTiming frames using a watcher.
            var xType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_MeteorLargeTargetFade;
            SortedAnimated effPersText = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, xType,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            effPersText.xRenderComponent.cColor = Color.Yellow;

            Watchers.ScaleOutRenderComponent xWatcherToCut = new Watchers.ScaleOutRenderComponent(effPersText.xRenderComponent, iTiming, 1.0f, false);
            Program.game._EntityMaster_AddWatcher(xWatcherToCut, false);
        }
        #endregion

        #region Updating

        /// <summary>
        /// Update the Enemy to fit the current network instance.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();

            // Runs one extra update per frame while delay remains, letting clients catch up with
            // the host; bInCatchUpUpdate prevents the extra pass from recursing.
            if (iClientDelayToCover > 0)
            {
                if (bInCatchUpUpdate == false)
                {
                    bInCatchUpUpdate = true;
                    this.xOwner.xRenderComponent.Update();
                    OnUpdate();
                    iClientDelayToCover--;
                    bInCatchUpUpdate = false;
                }
            }
        }

        /// <summary>
        /// runs the state machine for ai behaviour
        /// </summary>
        public override void OnUpdate()
        {
            // An inactive behaviour does nothing, and the counter stops too.
            if (!bActive)
            {
                return;
            }       

            // The counter advances before the death check, so it keeps counting after Kill.
            iCounter++;

            if (bGonnaDie)
                return;

            // Below 70% HP the server adds the "bossphase" connect guard every frame. Finish
            // removes it at frame 100.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && xOwner.xBaseStats.HPAsPercentage < 0.7f)
            { // This boss has combat-music exceptions
                Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("bossphase");
            }

            // Are we enraged? Calculate how long we are suppose to remain so.
            if (iEnrageTimeLeft > 0)
            {
                iEnrageTimeLeft--;

                // Each frame of enrage lowers the defence multiplier by 0.01 until it reaches 1.
                if (xOwner.xBaseStats.fBaseDEFMultiplier > 1)
                    xOwner.xBaseStats.fBaseDEFMultiplier -= 0.01f;
                else
                    xOwner.xBaseStats.fBaseDEFMultiplier = 1;

                if (iEnrageTimeLeft < 40)
                {
                    // The overlay fades over the last 40 frames; 20 frames left gives alpha 0.5.
                    float fAlpha = iEnrageTimeLeft / 40.0f;
                    this.xEnragedOverlay.xRenderComponent.fAlpha = fAlpha;

                    if (iEnrageTimeLeft == 0)
                    {
                        bEnraged = false;
                        xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0;
                        xOwner.xBaseStats.fBaseDEFMultiplier = 1;

                        // When enrage ends during the super jump, where damage is ignored,
                        // knockback and hit animations stay off.
                        if (xOwner.xBaseStats.bDamageIneffective == false)
                        {
                            xOwner.xBaseStats.bAllowKnockback = true;
                            xOwner.bAutoSwitchToHitAnimation = true;
                        }
                    }
                }
            }
            else
            {
                iTimeSinceEnrage++;
            }

            // A "Wait" sub-action skips the state logic until the counter reaches 0.
            if (sSubAction == "Wait")
            {
                if (iCounter >= 0)
                    sSubAction = "";
                else
                    return;
            }

            if (enCurrentAction == Action.Chillin)
            {
                if (iCounter >= 0)
                {
                    // Each idle decision also counts toward the four-step retarget.
                    iJumpsSinceTargetChange++;
                    if (xPlayerLockedOnto == null)
                    {
                        xPlayerLockedOnto = Program.game._Enemy_GetClosestTarget(this);
                        if (xTauntSource != null)
                        {
                            if(Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                                xPlayerLockedOnto = xTauntSource;
                        }

                        // Send the new target off to the clients
                        if (this.xPlayerLockedOnto is PlayerEntity)
                        {
                            SendClientInstruction(7, ((PlayerEntity)this.xPlayerLockedOnto).byPlayerNumberOnServer);
                        }
                        else if(this.xPlayerLockedOnto is NPC)
                        {
                            SendClientInstruction(8, ((NPC)this.xPlayerLockedOnto).iID);
                        }
                        iJumpsSinceTargetChange = 0;
                    }

                    if (xPlayerLockedOnto == null)
                    {
                        // With no target found, the boss waits 120 frames before looking again.
                        iCounter = -120;
                    }
                    else
                    {
                        enCurrentAction = Action.Walkin;

                        CalculateJump();
                        // Clients get up to 8 catch-up frames for the jump that starts here.
                        this.iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
                    }                  
                }
            }
            else if(enCurrentAction == Action.Walkin)
            {
                // A jump lasts 20 frames: frame 10 is halfway. After frame 20 the boss stays at
                // the landing point until the next event.
                int iJumpTime = 20;
                if (iCounter <= iJumpTime)
                {
                    float fPerc = (iCounter / (float)iJumpTime);

                    // The non-client side moves on a straight line to the committed target.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot, fPerc);
                    }
                    else if(v2TargetJumpSpot != Vector2.Zero)
                    {
                        // A client blends its prediction into the server target with the same
                        // weight: all prediction at 0, all server target at 1, and at 0.5 the
                        // average of the two halfway points.
                        xOwner.xTransform.v2Pos = Vector2.Lerp(
                            Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot_ClientPredict, fPerc), 
                            Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot, fPerc),
                            fPerc);
                    }
                    else
                    {
                        // Until instruction 4 delivers the server target, the client follows its
                        // own prediction alone.
                        xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot_ClientPredict, fPerc);
                    }
                }
            }
            else if (enCurrentAction == Action.GettingEnraged)
            {
                // Keeps the enrage animation playing and the overlay hidden until event 5 ends
                // this state.
                if (xOwner.xRenderComponent.iActiveAnimation != 32)
                {
                    xOwner.xRenderComponent.SwitchAnimation(32);
                    xEnragedOverlay.xRenderComponent.fAlpha = 0;
                }
            }
            else if(enCurrentAction == Action.SuperAttackPrepare)
            {
                // At frame 100 of the wind-up the boss becomes untargetable and ignores movement
                // collisions. It records the hop origin and marks the first target for 30 frames.
                if (iCounter == 100)
                {
                    xOwner.xBaseStats.bUntargetable = true;
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + xOwner.byAnimationDirection));
                    v2ThisSuperJumpOrigin = xOwner.xTransform.v2Pos;
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);

                    SpawnIndicatorAt(lv2SuperJumpTargets[0], 30);
                }
            }
            else if(enCurrentAction == Action.SuperAttackFlying)
            {
                int iJumpTime = 20;
                // The flight takes 20 frames, or 15 when DifficultySetting is 3.
                if (CAS.DifficultySetting == 3)
                {
                    iJumpTime = 15;
                }

                int iBlink = 1;

                // Once the flight has arrived (frame 21, or 16), another target sends the boss to
                // bash and marks the next target for 33 or 28 frames. The last target makes the
                // non-client side wait and tell clients with instruction 5.
                if (iCounter <= iJumpTime)
                {
                    float fPerc = (iCounter / (float)iJumpTime);

                    xOwner.xTransform.v2Pos = Vector2.Lerp(v2ThisSuperJumpOrigin, lv2SuperJumpTargets[0], fPerc);
                }
                else if (iCounter == iJumpTime + iBlink)
                {
                    if (lv2SuperJumpTargets.Count > 1)
                    {
                        enCurrentAction = Action.SuperAttackBash;
                        this.iCounter = 0;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + xOwner.byAnimationDirection));
                        SpawnIndicatorAt(lv2SuperJumpTargets[1], iJumpTime + iBlink + 12);
                    }
                    else
                    {
                        // Clients enter WaitingFinalBash only when instruction 5 arrives.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            enCurrentAction = Action.WaitingFinalBash;
                            iCounter = 0;
                            this.SendClientInstruction(5);
                        }
                    }
                }
            }
            else if(enCurrentAction == Action.WaitingFinalBash)
            {
                // Restarts the landing animation at frames 4, 20, 50 and 62: 102 when facing
                // direction 1, 103 otherwise. At 66 the final bash starts.
                if (iCounter == 4)
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 102 : 103), Animation.CancelOptions.RestartIfPlaying);
                else if(iCounter == 20)
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 102 : 103), Animation.CancelOptions.RestartIfPlaying);
                else if (iCounter == 50)
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 102 : 103), Animation.CancelOptions.RestartIfPlaying);
                else if (iCounter == 62)
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 102 : 103), Animation.CancelOptions.RestartIfPlaying);
                else if (iCounter == 66)
                {
                    enCurrentAction = Action.SuperAttackBash;
                    this.iCounter = 0;
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + xOwner.byAnimationDirection));
                }
            }
            else if (enCurrentAction == Action.Finish)
            {
                // Frame 10 closes the boss HP bar. The owner must be a Boss with a
                // MiniBossHPRenderComponent.
                if(iCounter == 10)
                    (((Boss)xOwner).xHPRenderComponent as MiniBossHPRenderComponent).bForceClose = true;

                // Frame 90 marks the boss defeated and sends BossOver to this phase's bagman.
                if (iCounter == 90)
                {
                    xOwner.bDefeated = true;
                    Program.game.xEntityMaster.dbyxBagmen[(byte) PhaseBagman.PhaseBagmen.Boss_A_B_Tests].OnInstruction(
                        (byte) PhaseBagman.BagmanMessages.BossOver);
                }

                // Frame 100 deactivates the behaviour, and OnUpdate returns at once after that.
                if (iCounter == 100)
                {
                    bActive = false;
                    if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("bossphase");
                }
            }

            // Every active frame the overlay copies the owner's animation, tick count (one tick
            // behind) and colour, so the tint matches the body sprite.
            xEnragedOverlay.xRenderComponent.AsAnimated().SwitchAnimation(xOwner.xRenderComponent.iActiveAnimation);
            xEnragedOverlay.xRenderComponent.AsAnimated().fPassedTicks = xOwner.xRenderComponent.fPassedTicks - 1;
            xEnragedOverlay.xRenderComponent.cColor = xOwner.xRenderComponent.cColor;
        }

        #endregion
    }
}
