/*
 * Runs one frame of a boss enemy's behaviour as a state machine on enCurrentAction, with iCounter
 * counting frames inside the current action. Each call first ticks the attack-phase register and
 * unregister delays, which run even while inactive. Once active, it makes sure a target exists,
 * moves the target indicator, and spawns passive lightning on the non-client side, then returns
 * early while dying or while iWaitCounter or a "Wait" sub-action holds it. The action branches
 * advance animations, movement and spawned effects at fixed frames and chain actions by rewriting
 * enCurrentAction, enFromAction and iCounter. Several random or targeting decisions are made only
 * when the role is not Client and are forwarded with SendClientInstruction, while clients stall
 * iCounter until that data arrives; Run and RunFast movement runs last and hands over to the
 * queued action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoG;
using Watchers;
using Steamworks;

namespace Behaviours
{
    public partial class DalbedexBattleAI : EnemyBehaviour
    {
        /// <summary>
        /// Instruction numbers handled by InstructionsFromServer.
        /// </summary>
        public enum DalbedexBattleClientInstruction : byte
        {
            /// <summary>
            /// Each value is cast to byte and passed as the first argument of SendClientInstruction
            /// in this method, so changing a number changes what is sent and the receiving handler
            /// must change with it.
            /// </summary>
            PreWhirlslashQuickSmall = 21,
            LightningStrike = 31,
            WeaponThrow = 32,
            RunToWeaponCallback = 33,
            Berserk = 34
        }

        /// <summary>
        /// Called once per frame. Most action branches compare iCounter with ==, so a frame number
        /// that is skipped by resetting iCounter never fires its step.
        /// </summary>
        public override void OnUpdate()
        {
            // iRemoveAPIn counts down and unregisters the axe attack phase exactly on the call
            // where it reaches zero; 0 means nothing is pending. For example, a value of 3
            // unregisters on the third call from now.
            if (iRemoveAPIn > 0) //doesn't get skipped by activebehaviour. on purpose.
            {
                iRemoveAPIn--;
                if (iRemoveAPIn == 0 && xAxeAP != null)
                {
                    xAxeAP.UnregisterCurrent();
                }
            }
            // Registration uses the same countdown. WhirlslashQuickSmall sets it to 4, so a newly
            // built spin hitbox goes live on the fourth call after it was created, not on the same
            // frame.
            if (iRegisterAPIn > 0)
            {
                iRegisterAPIn--;
                if (iRegisterAPIn == 0 && xAxeAP != null)
                {
                    xAxeAP.RegisterCurrent();
                }
            }

            // Everything below runs only while active; the two countdowns above keep ticking even
            // when it is not.
            if (!bActive)
            {
                return;
            }

            // With no locked target, a placeholder actor is placed 20 units ahead of the boss in
            // its facing direction, so later reads of xPlayerLockedOnto.xTransform never see null,
            // and a real target is requested for the next Chillin frame.
            if (xPlayerLockedOnto == null)
            {
                xPlayerLockedOnto = new WorldActor();
                xPlayerLockedOnto.xTransform = new TransformComponent(xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 20f);
                bSwitchTargetAtNextOpportunity = true;
            }

            //Bobber the target indicator
            int iDuration = 40;
            // The in-game frame count modulo 40, divided by 40, gives a phase from 0 to just under
            // 1 that Utility.Percent_RealAndragrad turns into a Y offset scaled by 10. For
            // example, frame 1010 gives 10/40 = 0.25.
            xTargetIndicator.xRenderComponent.v2OffsetRenderPos.Y = Utility.Percent_RealAndragrad((float)(Program.game.xStateMaster.iInGameFrameUpdates % iDuration) / iDuration) * 10f;
            // Sharing the target's transform makes the indicator follow whatever is locked on,
            // including the placeholder.
            xTargetIndicator.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;

            // This countdown only advances while active. It clears freeze immunity on the owner's
            // base stats when it reaches zero.
            if (iEndFreezeImmunityIn > 0)
            {
                iEndFreezeImmunityIn--;
                if (iEndFreezeImmunityIn == 0)
                {
                    xOwner.xBaseStats.bFreezeImmunity = false;
                }
            }

            // iCounter advances before the early returns below, so a negative start value such as
            // -30 keeps counting up toward zero during waits.
            iCounter++;
            

            //Lightning strikes
            if (iPassiveLightningStrikes > 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) //Do this outside of bGonnaDie, and don't restrain it to full aggression
            {
                // One strike is used up per frame. Clients skip this block and get each bolt
                // through the LightningStrike instruction sent below.
                iPassiveLightningStrikes--;

                int iBoltCount = 1;
                // At a difficulty above 0, each frame whose remaining count is even spawns two
                // bolts. For example, 60 strikes leave counts 59 down to 0, which gives 30 single
                // frames and 30 double frames, or 90 bolts in total.
                if (CAS.DifficultySetting > 0 && iPassiveLightningStrikes % 2 == 0)
                {
                    iBoltCount = 2;
                }

                for (int i = 0; i < iBoltCount; i++)
                {
                    // Targets come from the logic random stream inside a fixed rectangle that
                    // spans X 664 to 1180 and Y 182 to 374.
                    Vector2 v2Target = Utility.RandomizePositionInsideRectangle(new Rectangle(664, 182, 516, 192), CAS.RandomInLogic);

                    _EnemySpells_ZhamlaDelayedLightningBolt xSpell = (_EnemySpells_ZhamlaDelayedLightningBolt)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, xOwner, v2Target);
                    // The spell's attack stats are overwritten after creation: 150 base damage,
                    // shields ignored and knockback 14.
                    xSpell.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                    xSpell.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                    xSpell.xAttackPhasePlayer.xStats.fKnockBack = 14;
                    // The storm sound is attached only when the count of non-referential spell
                    // instances is a multiple of three, so not every bolt carries it.
                    if (Program.game.xEntityMaster.lxNonReferentialSpellInstances.Count % 3 == 0)
                    {
                        xSpell.sSoundOnBlow = "ZhamlaBattle_LightningStorm";
                    }
                    xSpell.iDelayBeforeCreation = 1; //One frame delay since this is usually being run inside a render cycle
                    // The fuse is 90 frames plus iWorstNetworkDelay. The same total is sent to
                    // clients, so every side uses one fuse length.
                    xSpell.iDelayBeforeGo = 90 + iWorstNetworkDelay;

                    // The payload is the target X, the target Y and the fuse length, in that
                    // order.
                    SendClientInstruction((byte)DalbedexBattleClientInstruction.LightningStrike, [v2Target.X, v2Target.Y, xSpell.iDelayBeforeGo]);
                }
            }

            // While bGonnaDie is set, only the timers, the indicator and the passive lightning
            // above keep running, and no action branch advances.
            if (bGonnaDie)
            {
                return;
            }

            // iWaitCounter blocks all actions while it is still positive after its decrement. For
            // example, setting it to 5 blocks four frames and lets the fifth through.
            iWaitCounter--;
            if (iWaitCounter > 0)
            {
                return;
            }
            // A "Wait" sub-action holds until iCounter has counted up to 0, so setting iCounter
            // negative alongside it picks the wait length. The sub-action is cleared once the wait
            // is over.
            if (sSubAction == "Wait")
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


            // Chillin is the idle state, and only non-client roles pick the next action from it.
            // The switch flag is cleared whether or not it was used, so a requested target switch
            // is tried only once.
            if (enCurrentAction == Action.Chillin && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (bSwitchTargetAtNextOpportunity)
                {
                    UpdateTarget();
                }
                bSwitchTargetAtNextOpportunity = false;

                EnterNextAction();
            }







            // AttackA steps twice the length of v2RandMoveDir, but only when a single step of that
            // vector would bring the boss closer to the target. The vector shrinks by 10% each
            // frame and is zeroed from rendered animation frame 4 onward.
            if (enCurrentAction == Action.AttackA)
            {
                if (Vector2.DistanceSquared(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) > Vector2.DistanceSquared(xOwner.xTransform.v2Pos + v2RandMoveDir, xPlayerLockedOnto.xTransform.v2Pos))
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir * 2;
                }
                v2RandMoveDir *= 0.9f;
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 4)
                {
                    v2RandMoveDir = Vector2.Zero;
                }

                // The attack ends when its animation reports bAtEnd, and the next action is picked
                // right here, the same way as from Chillin.
                if (xOwner.xRenderComponent.GetCurrentAnimation().bAtEnd)
                {
                    EnterNextAction();
                }
            }







            else if (enCurrentAction == Action.AttackB)
            {
                // This approach step matches AttackA but moves one step per frame and decays 4%
                // per frame. For example, a length of 5 becomes 4.8 and then about 4.61.
                if (Vector2.DistanceSquared(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) > Vector2.DistanceSquared(xOwner.xTransform.v2Pos + v2RandMoveDir, xPlayerLockedOnto.xTransform.v2Pos))
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir;
                }
                v2RandMoveDir *= 0.96f;
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 4)
                {
                    v2RandMoveDir = Vector2.Zero;
                }

                if (xOwner.xRenderComponent.GetCurrentAnimation().bAtEnd)
                {
                    EnterNextAction();
                }
            }






            else if (enCurrentAction == Action.AttackC)
            {
                // AttackC uses the same approach step and decay as AttackB.
                if (Vector2.DistanceSquared(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) > Vector2.DistanceSquared(xOwner.xTransform.v2Pos + v2RandMoveDir, xPlayerLockedOnto.xTransform.v2Pos))
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir;
                }
                v2RandMoveDir *= 0.96f;
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 4)
                {
                    v2RandMoveDir = Vector2.Zero;
                }

                // When iActionLoopCounter is positive and iCounter is below 8, the boss is also
                // pushed along its facing direction by 3 units, or by 2 at iCounter 6 and 1 at
                // iCounter 7. From frame 1 that adds 5 × 3 + 2 + 1 = 18 units.
                if (iActionLoopCounter > 0 && iCounter < 8)
                {
                    float fCurrentMod = 3;
                    if (iCounter == 6) { fCurrentMod = 2; }
                    if (iCounter == 7) { fCurrentMod = 1; }
                    xOwner.xTransform.v2Pos += Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * fCurrentMod;
                }
            }
            






            else if (enCurrentAction == Action.Overhead || enCurrentAction == Action.Overhead_RegularWithCooldown)
            {
                // A positive iOverheadJumpEnd means a jump is underway. Position is interpolated
                // from v2OverheadStart to v2RunTarget by progress divided by end, so with an end
                // of 20 the boss is halfway at progress 10. Reaching the end sets it back to 0,
                // which the checks below read as landed.
                if (iOverheadJumpEnd > 0)
                {
                    iOverheadJumpProgress++;
                    xOwner.xTransform.v2Pos = Vector2.Lerp(v2OverheadStart, v2RunTarget, (float)iOverheadJumpProgress / iOverheadJumpEnd);
                    if (iOverheadJumpProgress == iOverheadJumpEnd)
                    {
                        iOverheadJumpEnd = 0;
                    }
                }

                // After a supercharged start, once iCounter reaches 40 and the jump has landed, a
                // facing-based animation plays and the boss enters the long or the short cooldown.
                // Both restart iCounter at -30.
                if (enFromAction == Action.Overhead_SuperCharged)
                {
                    if (iCounter >= 40 && iOverheadJumpEnd == 0)
                    {
                        if (xOwner.byAnimationDirection == 1)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(155);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(157);
                        }

                        if (bAddCooldownToCurrentAttack)
                        {
                            enCurrentAction = Action.OverheadDuringCooldown;
                            iCounter = -30;
                        }
                        else
                        {
                            enCurrentAction = Action.OverheadDuringCooldown_Short;
                            iCounter = -30;
                        }
                    }
                }
                else if (bAddCooldownToCurrentAttack && enFromAction != Action.Overhead_InstaOppositeDirection && iOverheadJumpEnd == 0)
                {
                    // A regular overhead with an added cooldown enters the long cooldown as soon
                    // as it lands, unless it came from Overhead_InstaOppositeDirection.
                    // enFromAction is rewritten to the cooldown variant.
                    enCurrentAction = Action.OverheadDuringCooldown;
                    enFromAction = Action.Overhead_RegularWithCooldown;
                    iCounter = -30;
                }
            }
            else if(enCurrentAction == Action.OverheadDuringCooldown)
            {
                // The long cooldown runs from -30: its animation changes at 20, at 80 and at 230 -
                // 60 = 170, and at 230 the boss returns to Chillin with a ghost image. That is 260
                // frames in all.
                int iComeBackAtFrame = 230;
                if (iCounter == 20)
                {
                    // Animation IDs in these cooldown branches are a base value plus
                    // byAnimationDirection.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(350 + xOwner.byAnimationDirection));
                }
                if (iCounter == 80)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(358 + xOwner.byAnimationDirection));
                }
                if (iCounter == iComeBackAtFrame - 60)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(366 + xOwner.byAnimationDirection));
                }
                if (iCounter == iComeBackAtFrame)
                {
                    enCurrentAction = Action.Chillin;
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                }
            }
            else if (enCurrentAction == Action.OverheadDuringCooldown_Short)
            {
                // The short cooldown changes animation at 30 - 24 = 6 and returns to Chillin at
                // 30, which is 60 frames after the -30 start.
                int iComeBackAtFrame = 30;
                if (iCounter == iComeBackAtFrame - 24)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(370 + xOwner.byAnimationDirection));
                }
                if (iCounter == iComeBackAtFrame)
                {
                    enCurrentAction = Action.Chillin;
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                }
            }




            else if (enCurrentAction == Action.Whirlslash)
            {
                // While v2RandMoveDir is non-zero the boss moves 7 times that vector per frame.
                // Once it comes within 100 units of v2SpinTarget, the slowdown flag stays set and
                // the vector loses 5% per frame until its length drops below 0.2. A unit vector
                // needs 32 such frames.
                if (v2RandMoveDir != Vector2.Zero)
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir * 7;
                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2SpinTarget) < 100)
                    {
                        bSpinSlowingDown = true;
                    }
                    if (bSpinSlowingDown)
                    {
                        v2RandMoveDir *= 0.95f;
                    }
                    if (v2RandMoveDir.Length() < 0.2f)
                    {
                        // Stopping switches to a facing-based animation and key 2 of the spin
                        // effect, enters WhirlslashCooldown at iCounter 0 and removes the axe
                        // hitbox. iCooldownVariants is bumped, and the cooldown branch reads its
                        // parity.
                        v2RandMoveDir = Vector2.Zero;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(92 + xOwner.byAnimationDirection));
                        xSpinEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
                        enCurrentAction = Action.WhirlslashCooldown;
                        iCounter = 0;
                        iCooldownVariants++;

                        if (xAxeAP != null) 
                        {
                            xAxeAP.UnregisterCurrent();
                        }
                    }
                    else
                    {
                        // In berserk mode fire is left at the boss's position on every moving
                        // frame except the one where it stops.
                        if (bBerserkActivated)
                        {
                            CreateFire(xOwner.xTransform.v2Pos);
                        }
                    }
                }
            }








            else if (enCurrentAction == Action.WhirlslashQuickSmall)
            {
                // At frame 8 the non-client side fixes v2SpinTarget at the target's current
                // position, spawns ten particles with velocities 0 to 9 times the unit direction
                // toward it, and sends that position to clients.
                if (iCounter == 8 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    v2SpinTarget = xPlayerLockedOnto.xTransform.v2Pos; //Phases are never open in this action
                    Vector2 v2MoveDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    for (int i = 0; i < 10; i += 1)
                    {
                        _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -17),
                            SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2MoveDir * i, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered)
                            );

                        xEffect.xRenderComponent.fScale = 0.4f;
                    }

                    SendClientInstruction((byte)DalbedexBattleClientInstruction.PreWhirlslashQuickSmall, [v2SpinTarget.X, v2SpinTarget.Y]);
                    Program.game.xSoundSystem.PlayCue("DalbedexPlotting", xOwner.xTransform.v2Pos);
                }
                // iSpinCounter is the frame where the spin is built; four frames later control
                // passes to Whirlslash.
                int iSpinCounter = 28;
                // A client whose v2SpinTarget is still zero undoes this frame's increment, so
                // iCounter hovers just below 28 and the spin is not built until the target has
                // arrived.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && iCounter == iSpinCounter && v2SpinTarget == Vector2.Zero)
                {
                    iCounter--;
                }


                if (iCounter == iSpinCounter)
                {
                    bSpinSlowingDown = false;
                    // Three animations for the spin effect are built from one texture under keys
                    // 0, 1 and 2. Key 2 is the one switched to when a spin stops.
                    Dictionary<ushort, Animation> chameleons = new Dictionary<ushort, Animation>();
                    chameleons[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Whirlwind/SpinEffect"),
                       new Vector2(107, 69), 4, 3, 234, 130, 0, 0, 9, Animation.LoopSettings.Deactivate, Animation.CancelOptions.CancelImmediately, true, true,
                    [new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.RunsAtLoopDL, 1f))]);
                    chameleons[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Whirlwind/SpinEffect"),
                       new Vector2(107, 69), 4, 5, 234, 130, 0, 0, 9, Animation.LoopSettings.Deactivate, Animation.CancelOptions.CancelImmediately, true, true,
                    [new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, 4f)),
                     new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.RunsAtLoopDL, 1f))]);
                    chameleons[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Whirlwind/SpinEffect"),
                       new Vector2(107, 69), 4, 8, 234, 130, 0, 0, 9, Animation.LoopSettings.Deactivate, Animation.CancelOptions.CancelImmediately, true, true,
                    [new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, 6f))]);
                    // Any non-zero iPatternSpinCounter is what the Whirlslash_Pattern branch waits
                    // for before advancing.
                    iPatternSpinCounter = 1;

                    Vector2 v2Current = xOwner.xTransform.v2Pos;

                    // The spin direction is fixed here as the unit vector toward v2SpinTarget, and
                    // Whirlslash moves along it without aiming again.
                    v2RandMoveDir = Utility.Normalize(v2SpinTarget - xOwner.xTransform.v2Pos);
                    xSpinEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Current, 0, chameleons));
                    xSpinEffect.xRenderComponent.fVirtualHeight = 60;
                    // Sharing the owner's transform makes the spin effect follow the boss.
                    xSpinEffect.xRenderComponent.xTransform = xOwner.xTransform;
                    xSpinEffect.xRenderComponent.fScale = 0.6f;
                    xSpinEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(-10, -9);

                    // The previous axe phase is unregistered before being replaced, so its hitbox
                    // does not stay live alongside the new one.
                    if (xAxeAP != null) { xAxeAP.UnregisterCurrent(); }
                    xAxeAP = new AttackPhase(xOwner);
                    xAxeAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    xAxeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    // The radius scales with the effect's scale, 100 × 0.6 = 60 units, and the
                    // collider is then warped by (1, 0.56).
                    SphereCollider xCollider = new SphereCollider(100 * xSpinEffect.xRenderComponent.fScale * 1f, new Vector2(-3, -6), xOwner.xTransform, 0, xOwner);
                    xCollider.SetWarp(new Vector2(1, 0.56f));
                    xAxeAP.AddCollider(xCollider);
                    xAxeAP.xStats.iBaseDamage = 150;
                    xAxeAP.xStats.fKnockBack = 30;
                    xAxeAP.xStats.fKnockBackOnPerfectGuard = 14;
                    xAxeAP.xStats.fStrengthVersusShields = 0.7f;
                    xAxeAP.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                    xAxeAP.xStats.bKnockBackOwner = false;
                    xAxeAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                    // The phase is only registered by the countdown at the top of OnUpdate, four
                    // calls later.
                    iRegisterAPIn = 4;
                    Program.game.xSoundSystem.PlayCue("Dalbedex_SpinAttack", xOwner.xTransform.v2Pos);
                }

                // At this frame the body animation switches and Whirlslash takes over the
                // movement.
                if (iCounter == iSpinCounter + 4)
                {
                    xOwner.xRenderComponent.SwitchAnimation(89);
                    enCurrentAction = Action.Whirlslash;
                }
            }








            else if (enCurrentAction == Action.Whirlslash_Pattern)
            {
                // Nothing happens until iPatternSpinCounter is non-zero. iSpinProgress trails it
                // by 8, so the path only starts once the counter passes 8, and the frames before
                // that only keep collision off and drop ghost images on even frames.
                if (iPatternSpinCounter != 0)
                {
                    iPatternSpinCounter++;
                    int iSpinProgress = iPatternSpinCounter - 8;
                    // Movement colliders are deactivated on every pattern frame and switched back
                    // on only when the pattern finishes.
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);

                    if (iCounter % 2 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 0.4f, 0f));
                    }

                    if (iSpinProgress > 0)
                    {
                        Vector2 v2SmokeDir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2SmokeDir * 4, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, v2SmokeDir * (1 + 2 * (float)CAS.RandomInVisual.NextDouble()), 30, 4, 0.98f, RenderMaster.SubRenderLayer.Unregistered));

                        // Only the two zig-zag sub-actions have a path in this branch.
                        if (sSubAction == "ZigZagUp" || sSubAction == "ZigZagDown")
                        {
                            int iPatternDuration = 80;
                            // The electric variant takes 60 frames instead of 80, starts a passive
                            // storm of 60 + 8 × difficulty strikes at progress 12 (76 at
                            // difficulty 2), and calls CreateFire at the boss's position.
                            if (enFromAction == Action.Whirlslash_Pattern_RandomFromRightMidElectric)
                            {
                                iPatternDuration = 60;
                                if (iSpinProgress == 12)
                                {
                                    iPassiveLightningStrikes = 60 + CAS.DifficultySetting * 8;
                                }
                                if (iSpinProgress % 1 == 0)
                                {
                                    CreateFire(xOwner.xTransform.v2Pos);
                                }
                            }

                            // fSide sets which way the sideways offset points: the direction to
                            // the target is rotated by -π/2 for ZigZagUp and by +π/2 for
                            // ZigZagDown.
                            float fSide = sSubAction == "ZigZagUp" ? 1 : -1;
                            // The path is a base point moving linearly from source to target plus
                            // a sideways offset. The base's travelled distance, measured in
                            // wavelengths with 2.5 waves over the span, is the phase, and
                            // cos(phase·π + π/2) scales an 89-unit amplitude. Halfway gives phase
                            // 1.25 and an offset of about 63; the end gives phase 2.5 and a full
                            // 89 units to the side of v2PatternSpinTarget.
                            Vector2 v2Base = Vector2.Lerp(v2PatternSpinSource, v2PatternSpinTarget, (float)iSpinProgress / iPatternDuration);
                            float fWaves = 2.5f;
                            float fAmplitude = 89f;
                            float fWaveLength = Vector2.Distance(v2PatternSpinSource, v2PatternSpinTarget) / fWaves;
                            float fWave = Vector2.Distance(v2PatternSpinSource, v2Base) / fWaveLength;
                            fWave = (float)Math.Cos(fWave * MathHelper.Pi + MathHelper.PiOver2);
                            Vector2 v2Sideways = Utility.RotateDirectionVector(Utility.Normalize(v2PatternSpinTarget - v2PatternSpinSource), -MathHelper.PiOver2 * fSide);
                            xOwner.xTransform.v2Pos = v2Base + v2Sideways * fWave * fAmplitude;

                            // Finishing switches movement colliders back on, plays the stop
                            // animation and spin effect key 2, enters WhirlslashCooldown at 0 and
                            // removes the axe hitbox. WhirlslashWithCooldown is recorded only when
                            // a cooldown is added.
                            if (iSpinProgress >= iPatternDuration)
                            {
                                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                                v2RandMoveDir = Vector2.Zero;
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(92 + xOwner.byAnimationDirection));
                                xSpinEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                if (bAddCooldownToCurrentAttack)
                                {
                                    enFromAction = Action.WhirlslashWithCooldown;
                                }
                                enCurrentAction = Action.WhirlslashCooldown;
                                iCounter = 0;

                                if (xAxeAP != null)
                                {
                                    xAxeAP.UnregisterCurrent();
                                }
                            }
                        }
                    }
                }
            }








            else if (enCurrentAction == Action.WhirlslashCooldown)
            {
                // With an added cooldown the boss stays in this state for 224 frames. An even
                // iCooldownVariants, or any berserk cooldown, steps through animations at 16, 70,
                // 160 and 200; an odd one pants with sound from 16 to 200. Both fade the indicator
                // at 16 and return to Chillin at 224.
                if (bAddCooldownToCurrentAttack)
                {
                    int iGetUpAtFrame = 200;
                    if (iCooldownVariants % 2 == 0 || bBerserkActivated)
                    {
                        if (iCounter == 16)
                        {
                            FadeOutTargetIndicator();
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(300 + xOwner.byAnimationDirection));
                        }
                        if (iCounter == 70)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(308 + xOwner.byAnimationDirection));
                        }
                        if (iCounter == 160)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(316 + xOwner.byAnimationDirection));
                        }
                        if (iCounter == iGetUpAtFrame)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(320 + xOwner.byAnimationDirection));
                        }
                    }
                    else if (iCooldownVariants % 2 == 1)
                    {
                        // Panting has two animations, and direction 3 picks the second.
                        byte byPantingDirection = (byte)(xOwner.byAnimationDirection == 3 ? 1 : 0);
                        if (iCounter == 16)
                        {
                            FadeOutTargetIndicator();
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(324 + byPantingDirection));
                            Program.game.xSoundSystem.PlayCue("Dalbedex_Panting", xOwner, true, false);
                        }
                        if (iCounter == iGetUpAtFrame)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(326 + byPantingDirection));
                        }
                    }

                    if (iCounter == iGetUpAtFrame + 24)
                    {
                        enCurrentAction = Action.Chillin;
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                    }
                }
                else if (iCounter == 18)
                {
                    // Without an added cooldown, this branch only starts a facing-based animation
                    // at frame 18.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(96 + xOwner.byAnimationDirection));
                }
            }








            else if (enCurrentAction == Action.SmashBall_SideFiesta)
            {
                // At frame 4 of each round ten balls are primed. Four are spread from π - π/4 -
                // 0.2 in slices of π/8 at radius 23, four more start π/16 later with the same
                // slice width at radius 28, and two sit at fixed positions. Each angle is random
                // within its own slice.
                if (iCounter == 4)
                {
                    float fArc = MathHelper.PiOver2;
                    float fStartAngle = MathHelper.Pi - fArc / 2 - 0.2f;
                    int iBallCount = 4;
                    float fSlice = fArc / iBallCount;
                    CAS.SoundSystem.PlayInterfaceCue("DalbedexPlotting");
                    for (int i = 0; i < iBallCount; i++)
                    {
                        float fAngle = fStartAngle + fSlice * i + (float)randSmash.NextDouble() * fSlice;
                        Vector2 v2Dir = Utility.RadiansToVector2(fAngle);
                        PrimeSmashBall(xOwner.xTransform.v2Pos + v2Dir * 23);
                    }

                    fArc /= 2;
                    fStartAngle += fArc / 4;
                    for (int i = 0; i < iBallCount; i++)
                    {
                        float fAngle = fStartAngle + fSlice * i + (float)randSmash.NextDouble() * fSlice;
                        Vector2 v2Dir = Utility.RadiansToVector2(fAngle);
                        PrimeSmashBall(xOwner.xTransform.v2Pos + v2Dir * 28);
                    }

                    PrimeSmashBall(new Vector2(1146, 261));
                    PrimeSmashBall(new Vector2(1151, 297));
                }

                // Round 0 switches animation at frame 30. Later rounds switch at 40 and alternate
                // between two animations by the parity of iActionState.
                if (iActionState == 0)
                {
                    if (iCounter == 30)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(103);
                    }
                }
                else if (iCounter == 40)
                {
                    if (iActionState % 2 == 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(107);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(111);
                    }
                }
            }
            else if (enCurrentAction == Action.SmashBall_Electric_A)
            {
                // iActionState 0 plays a facing-based startup. State 1 primes eight balls, one
                // randomly placed in each 45° slice of a full circle, and at frame 18 starts a
                // storm of 50 + 5 × difficulty strikes. State 2 waits 60 frames and then returns
                // to state 1.
                if (iActionState == 0)
                {
                    if (iCounter == 4)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 140 : 141));
                    }
                }
                else if (iActionState == 1)
                {
                    if (iCounter == 4)
                    {
                        int iBallCount = 8;
                        float fSlice = MathHelper.TwoPi / iBallCount;
                        CAS.SoundSystem.PlayInterfaceCue("DalbedexPlotting");
                        for (int i = 0; i < iBallCount; i++)
                        {
                            float fAngle = fSlice * i + (float)randSmash.NextDouble() * fSlice;
                            Vector2 v2Dir = Utility.RadiansToVector2(fAngle);
                            PrimeSmashBall(xOwner.xTransform.v2Pos + v2Dir * 23);
                        }
                    }
                    if (iCounter == 18)
                    {
                        iPassiveLightningStrikes = 50 + CAS.DifficultySetting * 5;
                    }
                    // At frame 64 the round ends, iActionLoopCounter counts it, and state 2 begins
                    // at 0.
                    if (iCounter == 64)
                    {
                        iActionState = 2;
                        iCounter = 0;
                        iActionLoopCounter++;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 144 : 145));
                    }
                }
                else if (iActionState == 2)
                {
                    // The chuckle at counter 3 marks the last round, because the next increment
                    // makes 4 and sends the action to its exit.
                    if (iActionLoopCounter < 4)
                    {
                        if (iCounter == 60)
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 148 : 149));
                            iActionState = 1;
                            iCounter = 0;
                            if (iActionLoopCounter == 3)
                            {
                                Program.game.xSoundSystem.PlayCue("Dalbedex_Chuckle", xOwner.xTransform);
                            }
                        }
                    }
                    else if (iCounter == 60)
                    {
                        // The exit goes to WhirlslashCooldown at iCounter 0 with enFromAction
                        // Chillin.
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 137 : 139));
                        enCurrentAction = Action.WhirlslashCooldown;
                        enFromAction = Action.Chillin;
                        iCounter = 0;
                        bPassiveLightningActive = false;
                    }
                }
            }
            else if (enCurrentAction == Action.SmashBall_Cooldown)
            {
                // The route depends on context. With an added cooldown the boss enters the long
                // WhirlslashCooldown at 18; after an impromptu smash it returns to Chillin at 18;
                // after a side fiesta it goes back into SmashBall_SideFiesta for another round.
                if (bAddCooldownToCurrentAttack)
                {
                    if (iCounter == 18)
                    {
                        enCurrentAction = Action.WhirlslashCooldown;
                        enFromAction = Action.WhirlslashWithCooldown;
                        iCounter = 0;
                    }
                }
                else if (enFromAction == Action.SmashBall_Impromptu)
                {
                    if (iCounter == 18)
                    {
                        enCurrentAction = Action.Chillin;
                    }
                }
                else if (enFromAction == Action.SmashBall_SideFiesta)
                {
                    // iActionState counts side-fiesta rounds. States 0, 1 and 2 each lead to
                    // another round, the chuckle plays as state 3 begins, and after that fourth
                    // round the boss returns to Chillin at frame 22.
                    int iRounds = 3;
                    if (iActionState < iRounds)
                    {
                        if (iCounter == 18)
                        {
                            iActionState++;
                            iCounter = 0;
                            enCurrentAction = Action.SmashBall_SideFiesta;
                            if (iActionState == iRounds)
                            {
                                Program.game.xSoundSystem.PlayCue("Dalbedex_Chuckle", xOwner.xTransform);
                            }
                        }
                    }
                    else if (iCounter == 22)
                    {
                        enCurrentAction = Action.Chillin;
                    }
                }
            }






            else if (enCurrentAction == Action.WeaponThrow_Startup)
            {
                // The host picks the landing point at 20, the throw animation starts at 30 +
                // iWorstNetworkDelay, and 30 frames after that the fallback below may send the
                // boss to the weapon. For example, a delay of 6 gives release at 36 and the end of
                // waiting at 66.
                int iPrepareThrow = 20;
                int iReleaseThrow = iPrepareThrow + 10 + iWorstNetworkDelay;
                int iEndWaitingForCallback = iReleaseThrow + 30;


                //Very brief wait before throwing
                if (iCounter == iPrepareThrow && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Next(1000) yields 0 to 999, never the -1 that clients check below as meaning
                    // not yet received.
                    iThrownWeaponRandSeed = CAS.RandomInLogic.Next(1000);

                    Vector2 v2ThrowDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);

                    float fMinDist = 100f;
                    // The throw aims 75 units past the target along the throw direction, but at
                    // least 100 units from the boss, and the raycast against static collision
                    // along that segment gives the final point. For example, a target 40 away
                    // gives max(100, 115) = 115.
                    float fMaxDist = Math.Max(fMinDist, Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos + v2ThrowDir * 75));
                    v2TargetForWeaponThrow = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(xOwner.xTransform.v2Pos, xOwner.xTransform.v2Pos + v2ThrowDir * fMaxDist, 16f, 8, 1);

                    CreateThrowTargetIndicator(v2TargetForWeaponThrow); // will be moved if the weapon doesn't arrive on the ground

                    // randSmash, which the smash-ball branches draw angles from, is seeded with
                    // the same value that goes to clients in the WeaponThrow instruction.
                    randSmash = new Random(iThrownWeaponRandSeed);

                    SendClientInstruction((byte)DalbedexBattleClientInstruction.WeaponThrow, [v2TargetForWeaponThrow.X, v2TargetForWeaponThrow.Y, iThrownWeaponRandSeed]);
                }

                // A client without the seed at release time undoes the increment, so its throw
                // animation waits for the host's data.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && iThrownWeaponRandSeed == -1 && iCounter == iReleaseThrow)
                {
                    iCounter--;
                    if (CAS.DebugAssert(true)) { CAS.AddChatMessage("Forced weapon seed wait delay!"); }
                }

                //Release command animation
                if (iCounter == iReleaseThrow)
                {
                    // The throw animation depends on whether the landing point is to the right of
                    // the boss.
                    if (v2TargetForWeaponThrow.X > xOwner.xTransform.v2Pos.X)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(205);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(207);
                    }
                }

                // Once the weapon reports iState 1 and the wait has run out, the boss runs fast to
                // pick it up if it will spawn smash balls. Otherwise the non-client side sends it
                // to a callback point.
                if (xThrownWeapon != null && xThrownWeapon.iState == 1)
                {
                    if (iCounter >= iEndWaitingForCallback) //Backup if the player doesn't make it fast enough and it clears off
                    {
                        if (xThrownWeapon.bSpawnSmashBallsAtEnd)
                        {
                            bRunHasLocked = true;
                            enCurrentAction = Action.RunFast;
                            enQueuedAction = Action.WeaponThrow_WeaponThrown_GoingForPickup;
                            v2RunTarget = xThrownWeapon.xTransform.v2Pos;
                        }
                        else
                        {
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                // The callback point lies on Y = 280 at the target's X clamped to
                                // 727 to 1084. If that point is within 80 units of the weapon, one
                                // of three fixed points further than 80 from it is picked at
                                // random.
                                float fMinX = 727;
                                float fMaxX = 1084;
                                bRunHasLocked = true;
                                enCurrentAction = Action.RunFast;
                                enQueuedAction = Action.WeaponThrow_WeaponThrown_GoingForCallback;
                                v2RunTarget = new Vector2(Math.Max(Math.Min(fMaxX, xPlayerLockedOnto.xTransform.v2Pos.X), fMinX), 280);
                                if (Vector2.Distance(v2RunTarget, xThrownWeapon.xTransform.v2Pos) < 80)
                                {
                                    List<Vector2> v2Viable = new List<Vector2>{ new Vector2(741, 277), new Vector2(876, 277), new Vector2(1034, 277) };
                                    for(int i = 0; i < v2Viable.Count; i++)
                                    {
                                        if(Vector2.Distance(xThrownWeapon.xTransform.v2Pos, v2Viable[i]) < 80)
                                        {
                                            // Removing at i-- checks again the entry that shifted
                                            // into the removed slot.
                                            v2Viable.RemoveAt(i--);
                                        }
                                    }
                                    v2RunTarget = v2Viable[CAS.RandomInLogic.Next(v2Viable.Count)];
                                }

                                // Clients receive the chosen point rather than computing it
                                // themselves.
                                SendClientInstruction((byte)DalbedexBattleClientInstruction.RunToWeaponCallback, [v2RunTarget.X, v2RunTarget.Y]);
                            }
                        }
                    }
                }
            }








            else if (enCurrentAction == Action.WeaponThrow_WeaponThrown_GoingForCallback)
            {
                // While the weapon sits in state 1 it jitters one pixel left and right on
                // alternate frames and leaves a pink ghost every third frame.
                if (xThrownWeapon != null && xThrownWeapon.iState == 1)
                {
                    xThrownWeapon.xRenderComponent.v2OffsetRenderPos.X = iCounter % 2 == 0 ? -1 : 1;
                    if (iCounter % 3 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xThrownWeapon.xTransform.v2Pos, xThrownWeapon.xRenderComponent, Color.Pink, 0.03f, 0.4f, 0.1f));
                    }
                }
                // At frame 34 the weapon flies back toward the boss's position at that moment.
                // Once it is marked for destruction, the boss goes on through EnterQueued with the
                // pickup action queued.
                if (iCounter == 34)
                {
                    xThrownWeapon.FlyBack(xOwner.xTransform.v2Pos);
                }
                if (xThrownWeapon != null && xThrownWeapon.bToBeDestroyed)
                {
                    enQueuedAction = Action.WeaponThrow_WeaponThrown_GoingForPickup;
                    EnterQueued();
                }
            }







            else if (enCurrentAction == Action.Overhead_SuperCharged)
            {
                // At frame 20 the jump target becomes the midpoint between the boss and (870,
                // 283), so a boss at (730, 283) aims for (800, 283). Control then moves to
                // Overhead with a supercharged origin, and iCounter restarts so its 40-frame
                // landing check counts from here.
                if (iCounter == 20)
                {
                    v2OverheadStart = xOwner.xTransform.v2Pos;
                    v2RunTarget = (new Vector2(870, 283) + v2OverheadStart) / 2;
                    enCurrentAction = Action.Overhead;
                    enFromAction = Action.Overhead_SuperCharged;
                    iCounter = 0;

                    if (v2RunTarget.X > xOwner.xTransform.v2Pos.X)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(151);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(153);
                    }
                }
            }
            else if (enCurrentAction == Action.Overhead_SuperCharged_DoneInPlace)
            {
                // The in-place variant sets no new jump target and enters the same supercharged
                // Overhead at frame 4. It picks the animation from facing rather than from which
                // side the target is on.
                if (iCounter == 4)
                {
                    v2OverheadStart = xOwner.xTransform.v2Pos;
                    enCurrentAction = Action.Overhead;
                    enFromAction = Action.Overhead_SuperCharged;
                    iCounter = 0;
                    if (xOwner.byAnimationDirection == 1)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(151);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(153);
                    }
                }
            }








            else if (enCurrentAction == Action.Overhead_SuperChargedRecovery)
            {
                // Recovery only waits 240 frames and then returns to Chillin.
                if (iCounter >= 240)
                {
                    enCurrentAction = Action.Chillin;
                }
            }







            else if (enCurrentAction == Action.GameOverSequence)
            {
                // In RogueLike mode or the refight zone the game-over dialogue does not run.
                if (CAS.GameMode == StateMaster.GameModes.RogueLike || CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    return;
                }
                // iCounter is held while the game-over counter is below 110, so the bubble timings
                // count from that point onward.
                if (Program.game.xStateMaster.xGameOverControl.iGameOverCounter < 110)
                {
                    iCounter--;
                }
                // Bubbles appear at 25, at 205 and at 25 + 180 + 180 + 70 = 455, the last lasting
                // 40 frames longer. Their boolean argument comes from whether the boss's X exceeds
                // 800.
                int iDur = 180;
                int iStart = 25;
                if (iCounter == iStart)
                {
                    Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(xOwner.xTransform.v2Pos + new Vector2(3, 0), "DalbedexBattle_GameOver01", xOwner.xTransform.v2Pos.X > 800, 120, iDur, false), true);
                }
                if (iCounter == iStart + iDur)
                {
                    Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(xOwner.xTransform.v2Pos + new Vector2(3, 0), "DalbedexBattle_GameOver02", xOwner.xTransform.v2Pos.X > 800, 120, iDur, false), true);
                }
                if (iCounter == iStart + iDur + iDur + 70)
                {
                    Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(xOwner.xTransform.v2Pos + new Vector2(3, 0), "DalbedexBattle_GameOver03", xOwner.xTransform.v2Pos.X > 800, 120, iDur + 40, false), true);
                }
            }

            //Berserk mode, BERSERRK BERSERK MODE
            else if (enCurrentAction == Action.BerserkGO)
            {
                // The berserk timeline: an animation at 80, a red glow watcher at 112, and at 148
                // the berserk animation, the HP bar flag, bBerserkActivated and the Berserk
                // instruction to clients.
                if (iCounter == 80)
                {
                    xOwner.xRenderComponent.SwitchAnimation(1102, Animation.CancelOptions.IgnoreIfPlaying);
                }

                if (iCounter == 112)
                {
                    xGlowWatcher = (ArbitraryGlowWatcher)Program.game._EntityMaster_AddWatcher(new ArbitraryGlowWatcher(xOwner.xRenderComponent, Color.Red, new Vector2(75, 75), 150, 150, 1f, 0.25f, 0.5f, 60), true);
                }

                if (iCounter == 148)
                {
                    xOwner.xRenderComponent.SwitchAnimation(1104, Animation.CancelOptions.IgnoreIfPlaying);
                    ((xOwner as Boss).xHPRenderComponent as DalbedexBossHPRenderComponent).bInBerserk = true;
                    bBerserkActivated = true;
                    SendClientInstruction((byte)DalbedexBattleClientInstruction.Berserk, []);
                }
            }






            else if (enCurrentAction == Action.DeadSmash)
            {
                // This runs only in story mode outside the refight zone: a pattern indicator at
                // 10, a chat bubble attached to the main character at 30, and the story trigger on
                // the non-client side at 70.
                if (CAS.GameMode == StateMaster.GameModes.Story && CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    if (iCounter == 10)
                    {
                        Program.game._EntityMaster_AddWatcher(new DalbedexWhirlslashPatternIndicator(xOwner.xTransform.v2Pos + new Vector2(0, -17), "ZigZagUp"), true);
                    }
                    if (iCounter == 30)
                    {
                        int iDur = 120;
                        Watchers.ArbitraryChatBubble awChat = new Watchers.ArbitraryChatBubble(new Vector2(5, -10), "DalbedexBattle_BagYell01", true, 120, iDur, false, true, ChatbubbleRendercomponent.ChatTileSet.Bag);
                        awChat.xAttachToThis = Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform;
                        Program.game._EntityMaster_AddWatcher(awChat, true);
                    }
                    if (iCounter == 70 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_GhostShip_DalbedexDefeated, 0);
                    }
                }
            }

            else if (enCurrentAction == Action.DeadSmashPartTwo)
            {
                if (iCounter == 1)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Dalbedex_End_Collapses");
                }
                float fBreathingLiesHere = 80f;
                if (iCounter < fBreathingLiesHere)
                {
                    // For the first 80 frames the boss slides left by 3 - 2 × (iCounter / 80)
                    // units per frame, for example 2.5 at frame 20 and about 1.03 at frame 79.
                    // Smoke and ghosts appear every fourth frame only while the slide is above 2,
                    // which is before frame 40.
                    float fMove = 3 - 2 * (iCounter / 80f);
                    xOwner.xTransform.v2Pos.X -= fMove;
                    if (fMove > 2 && iCounter % 4 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 0.5f, 0f));
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3,
                            SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }

                    // While animation 15 plays and the boss has passed the axe's X, the axe prop
                    // is destroyed and animation 7 is started.
                    if (xOwner.xRenderComponent.iActiveAnimation == 15 && xOwner.xTransform.v2Pos.X < xAxeInGround_DeathCutscene.xTransform.v2Pos.X)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.03f, 0.5f, 0f));
                        xAxeInGround_DeathCutscene.bToBeDestroyed = true;
                        xOwner.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
                // At frame 80 animation 1221 starts, and during its first 25 rendered frames the
                // boss drifts a further 0.25 units left per frame.
                if (iCounter == fBreathingLiesHere)
                {
                    xOwner.xRenderComponent.SwitchAnimation(1221);
                }
                if (iCounter >= fBreathingLiesHere && xOwner.xRenderComponent.iActiveAnimation == 1221 && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 25)
                {
                    xOwner.xTransform.v2Pos.X -= 0.25f;
                }
            }







            //@Movement - Run is collision-less movement. Do that after everything.
            if (enCurrentAction == Action.Run ||
                enCurrentAction == Action.RunFast)
            {
                // A positive iForceActionIn caps the run length: on the frame it reaches zero, the
                // queued action starts even if the target has not been reached.
                if(iForceActionIn > 0)
                {
                    if(--iForceActionIn == 0)
                    {
                        EnterQueuedActionFromRun();
                        return;
                    }
                }

                Vector2 v2CurrentTarget = v2RunTarget;

                // Speed is 3 for Run and 6 for RunFast, doubled in berserk to 6 or 12. The charge
                // sound plays once, guarded by bPlayedFastRunBerserkSound.
                float fSpeed = 3 + (enCurrentAction == Action.RunFast ? 3 : 0);
                if (bBerserkActivated)
                {
                    fSpeed *= 2;
                    if (!bPlayedFastRunBerserkSound)
                    {
                        Program.game.xSoundSystem.PlayCue("Dalbedex_ChargeRun", xOwner.xTransform);
                        bPlayedFastRunBerserkSound = true;
                    }
                }

                //Default run vec:
                if (v2CurrentTarget == Vector2.Zero)
                {
                    // A zero v2RunTarget means chase the locked target. For the three melee
                    // attacks, the approach point sits 36 units off vertically or 40 off
                    // horizontally on the side from GetApproachDirection. When the boss is far
                    // beyond that side, the point moves halfway toward the boss's row or column;
                    // for example, side 0 with the target at (500, 200) and the boss at (450, 320)
                    // gives (500, 278).
                    v2CurrentTarget = xPlayerLockedOnto.xTransform.v2Pos;
                    if (enQueuedAction == Action.AttackA || enQueuedAction == Action.AttackB || enQueuedAction == Action.AttackC)
                    {
                        byte yType = GetApproachDirection();
                        if(yType == 0)
                        {
                            if(xOwner.xTransform.v2Pos.Y > xPlayerLockedOnto.xTransform.v2Pos.Y + 55)
                            {
                                v2CurrentTarget = Vector2.Lerp(xPlayerLockedOnto.xTransform.v2Pos + new Vector2(0, 36), new Vector2(xPlayerLockedOnto.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y), 0.5f);
                            }
                            else
                            {
                                v2CurrentTarget = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(0, 36);
                            }
                        }
                        else if (yType == 1)
                        {
                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X - 60)
                            {
                                v2CurrentTarget = Vector2.Lerp(xPlayerLockedOnto.xTransform.v2Pos + new Vector2(-40, 0), new Vector2(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.xTransform.v2Pos.Y), 0.5f);
                            }
                            else
                            {
                                v2CurrentTarget = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(-40, 0);
                            }
                        }
                        else if (yType == 2)
                        {
                            if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.xTransform.v2Pos.Y - 55)
                            {
                                v2CurrentTarget = Vector2.Lerp(xPlayerLockedOnto.xTransform.v2Pos + new Vector2(0, -36), new Vector2(xPlayerLockedOnto.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y), 0.5f);
                            }
                            else
                            {
                                v2CurrentTarget = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(0, -36);
                            }
                        }
                        else
                        {
                            if (xOwner.xTransform.v2Pos.X > xPlayerLockedOnto.xTransform.v2Pos.X + 60)
                            {
                                v2CurrentTarget = Vector2.Lerp(xPlayerLockedOnto.xTransform.v2Pos + new Vector2(40, 0), new Vector2(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.xTransform.v2Pos.Y), 0.5f);
                            }
                            else
                            {
                                v2CurrentTarget = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(40, 0);
                            }
                        }
                        
                        // If the approach point is inside static collision, the point becomes 2
                        // units toward the target. That is within fSpeed, so the run ends this
                        // frame and the attack starts where the boss stands.
                        if(Program.game._CollisionMaster_CheckVsStatic(v2CurrentTarget, 6, 1))
                        {
                            v2CurrentTarget = xOwner.xTransform.v2Pos + Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos) * 2;
                        }
                    }
                }

                //Animation
                if (v2CurrentTarget.X < xOwner.xTransform.v2Pos.X)
                {
                    // Each side has three movement animations: one while xThrownWeapon is set, one
                    // for Run and one for RunFast.
                    if (xThrownWeapon != null)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(15);
                    }
                    else if (enCurrentAction == Action.Run)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(7);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(11);
                    }
                }
                else
                {
                    if (xThrownWeapon != null)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(13);
                    }
                    else if (enCurrentAction ==  Action.Run)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(5);
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation(9);
                    }
                }

                //Ghost afterimages
                if (enCurrentAction == Action.RunFast)
                {
                    // RunFast leaves a ghost every second frame, dark red in berserk, and a smoke
                    // puff every frame.
                    if (iCounter % 2 == 0)
                    {
                        if (!bBerserkActivated)
                            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 0.4f, 0f));
                        else
                            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.DarkRed, 0.03f, 0.4f, 0f));
                    }

                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2Dir * 4, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, v2Dir * (1 + 2 * (float)CAS.RandomInVisual.NextDouble()), 30, 4, 0.98f, RenderMaster.SubRenderLayer.Unregistered));
                }


                //Swifty movement
                if (Vector2.Distance(v2CurrentTarget, xOwner.xTransform.v2Pos) < fForceActionAtDistance)
                {
                    // Within fForceActionAtDistance the queued action starts without snapping.
                    // Within one step the boss first snaps onto the target, so it never moves past
                    // it.
                    EnterQueuedActionFromRun();
                    return;
                }
                if (Vector2.Distance(v2CurrentTarget, xOwner.xTransform.v2Pos) <= fSpeed)
                {
                    xOwner.xTransform.v2Pos = v2CurrentTarget;
                    EnterQueuedActionFromRun();
                    return;
                }

                // Otherwise the boss takes one fSpeed step toward the target. v2RandMoveDir keeps
                // the last run direction, the same field the attack and spin branches above move
                // along.
                Vector2 v2Move = Utility.Normalize(v2CurrentTarget - xOwner.xTransform.v2Pos);
                xOwner.xTransform.v2Pos += v2Move * fSpeed;
                v2RandMoveDir = v2Move;
            }
        }
    }
}
