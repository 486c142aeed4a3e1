/*
 * Registers the boss's intro animation chain, copies its render animations onto a second figure,
 * and handles network delay compensation, phase defeat, shutdown on death, wait lengths and hit
 * reactions. The intro animations hand off to each other through PlayAnimation instructions,
 * ending either in a self-repeating loop or in the transform that leads to animation 1000. Defeat
 * handling keys off iCurrentPhase and one-time flags in xVariables, while Kill uses bGonnaDie so
 * its teardown runs only once. Several paths reset iCounter and change enCurrentAction.
 * Network-facing steps are skipped in local-only play, and some messages are sent only when acting
 * as server.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SoG;

namespace Behaviours {
    public partial class ElmevoAI : EnemyBehaviour {
        /// <summary>
        /// Registers the intro animations on the owner's render component under ids 4000 to 4030.
        /// Only variant 0 adds anything; any other value leaves the table untouched. Because the
        /// entries chain through PlayAnimation instructions, the id the caller starts with decides
        /// how much of the sequence runs. For example, starting 4016 runs 4016, then 4017, then
        /// 4020, which keeps repeating.
        /// </summary>
        public void InitIntroAnimations(int iVariant) {
            if (iVariant == 0) {
                // 4000 is the only Chilling entry without instructions. Each later Chilling entry
                // opens with a GoToFrame jump (2, 14, 24, 28, 36). Each jump target is one past
                // the previous entry's sixth constructor number (1, 13, 23, 27, 35), so one sheet
                // is split into back-to-back segments.
                xOwner.xRenderComponent.dixAnimations.Add(4000, new Animation(4000, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/Chilling"),
                    new Vector2(59, 49), 4, 1, 70, 51, 0, 0, 12, Animation.LoopSettings.Clamp,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xOwner.xRenderComponent.dixAnimations.Add(4001, new Animation(4001, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/Chilling"),
                    new Vector2(59, 49), 4, 13, 70, 51, 0, 0, 12,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2))
                    }));
                #region Apple Toss
                // The toss segment starts at frame 14 and sends the throw and catch server
                // messages at frames 16 and 21. Both of those frames lie inside the segment,
                // before its 23.
                xOwner.xRenderComponent.dixAnimations.Add(4002, new Animation(4002, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/Chilling"),
                    new Vector2(59, 49), 4, 23, 70, 51, 0, 0, 12,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 14)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 16),
                            new AnimInsEvent(AnimInsEvent.EventType.SendServer_MessageAtFrame, "Elmevo_Intro_AppleThrow", 0)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 21),
                            new AnimInsEvent(AnimInsEvent.EventType.SendServer_MessageAtFrame, "Elmevo_Intro_AppleCatch", 0)),
                    }));
                // Anim for turning the head once
                xOwner.xRenderComponent.dixAnimations.Add(4003, new Animation(4003, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/Chilling"),
                    new Vector2(59, 49), 4, 27, 70, 51, 0, 0, 12,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 24)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.SendServer_MessageAtFrame, "Elmevo_Intro_HeadTurn", 0)) }));
                // Like 4000 and 4001, this entry and the next only jump to their segment start (28
                // and 36) and carry no messages or follow-up animation.
                xOwner.xRenderComponent.dixAnimations.Add(4004, new Animation(4004, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/Chilling"),
                    new Vector2(59, 49), 4, 35, 70, 51, 0, 0, 12,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 28))
                    }));
                xOwner.xRenderComponent.dixAnimations.Add(4005, new Animation(4005, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/Chilling"),
                    new Vector2(59, 49), 4, 47, 70, 51, 0, 0, 12,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 36))
                    }));
                #endregion
                // Anim for laughing once
                xOwner.xRenderComponent.dixAnimations.Add(4009, new Animation(4009, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/Laugh"),
                    new Vector2(22, 67), 6, 6, 42, 70, 0, 0, 12,
                    Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerYTimesAtFrameX, 6,5),
                                    new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4010))
                    }));
                // The laugh above jumps back to frame 4 a limited number of times through
                // TriggerYTimesAtFrameX, and its end starts this entry. 4010 has no instructions,
                // so the SpearGrab sheet plays from its start and nothing in it moves on to
                // another animation.
                xOwner.xRenderComponent.dixAnimations.Add(4010, new Animation(4010, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/SpearGrab"),
                    new Vector2(20, 71), 4, 1, 43, 73, 0, 0, 19, Animation.LoopSettings.Clamp, 
                    Animation.CancelOptions.IgnoreIfPlaying, true, true));
                // End for Laughing
                #region SpearGrab
                xOwner.xRenderComponent.dixAnimations.Add(4011, new Animation(4011, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/SpearGrab"),
                    new Vector2(20, 71), 4, 6, 43, 73, 0, 0, 19, Animation.LoopSettings.Clamp, 
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)),
                    }));
                // A plain segment starting at frame 9 with no follow-up, like 4011 above and 4015
                // below.
                xOwner.xRenderComponent.dixAnimations.Add(4012, new Animation(4012, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/SpearGrab"),
                    new Vector2(20, 71), 4, 17, 43, 73, 0, 0, 19, Animation.LoopSettings.Clamp, 
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 9)),
                    }));
                // Starts at frame 18, freezes at frame 22 with a value of 20, and issues
                // CallBackAnimation 100 at frame 24. Its end hands over to the repeating 4020.
                xOwner.xRenderComponent.dixAnimations.Add(4013, new Animation(4013, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/SpearGrab"),
                    new Vector2(20, 71), 4, 30, 43, 73, 0, 0, 19, Animation.LoopSettings.Clamp, 
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 18)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX,22),
                            new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 20)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX,24),
                            new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 100)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4020))
                    }));
                // Uses the same constructor numbers as 4013 but starts earlier, at 12. It freezes
                // at 16, calls back at 18 and jumps forward to 20 at frame 19. Its end leads into
                // the transform 4030 instead of 4020.
                xOwner.xRenderComponent.dixAnimations.Add(4014, new Animation(4014, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/SpearGrab"),
                    new Vector2(20, 71), 4, 30, 43, 73, 0, 0, 19, Animation.LoopSettings.Clamp, 
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 12)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX,16),
                            new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 20)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX,18),
                            new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 100)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX,19),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 20)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4030))
                    }));
                // Short segment from frame 7 with no follow-up animation.
                xOwner.xRenderComponent.dixAnimations.Add(4015, new Animation(4015, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/SpearGrab"),
                    new Vector2(20, 71), 4, 8, 43, 73, 0, 0, 19, Animation.LoopSettings.Clamp, 
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 7)),
                    }));
                // Starts at 9 and freezes at frame 12 with a value of 6, then hands over to 4017
                // at its end.
                xOwner.xRenderComponent.dixAnimations.Add(4016, new Animation(4016, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/SpearGrab"),
                    new Vector2(20, 71), 4, 14, 43, 73, 0, 0, 19, Animation.LoopSettings.Clamp, 
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 9)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX,12),
                            new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 6)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4017))
                    }));
                // Jumps to 24 and issues CallBackAnimation 100 right at its start, then ends into
                // 4020. The 4016 to 4017 path therefore reaches the same callback and loop as 4013
                // by another route.
                xOwner.xRenderComponent.dixAnimations.Add(4017, new Animation(4017, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/SpearGrab"),
                    new Vector2(20, 71), 4, 30, 43, 73, 0, 0, 19, Animation.LoopSettings.Clamp, 
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 24)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 100)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4020))
                    }));
                // The end of 4020 plays 4020 again, so it keeps repeating from frame 31 until
                // something else switches the animation. It is the resting loop reached from 4013
                // and 4017.
                xOwner.xRenderComponent.dixAnimations.Add(4020, new Animation(4020, 0,
                    CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/SpearGrab"),
                    new Vector2(20, 71), 4, 38, 43, 73, 0, 0, 19, Animation.LoopSettings.Clamp, 
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction[]{
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 31)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 4020))
                    }));

                #endregion

                // Both instructions fire on the same end trigger and are listed with the position
                // change first. The owner is nudged by (2, -7) and then animation 1000 plays.
                xOwner.xRenderComponent.dixAnimations.Add(4030, new Animation(4030, 0,
                                                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Intro/Divan/Transform"),
                                                new Vector2(25, 125), 4, 11, 56, 132, 0, 0, 16,
                                                Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                                                new AnimationInstruction[]{
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                new AnimInsEvent(AnimInsEvent.EventType.AdjustPosition,2,-7)),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation,1000)),
                                                }));
            }
        }

        /// <summary>
        /// Builds a second NPC with a GoddessRenderComponent and fills its animation and
        /// hair-animation tables from the owner's, storing Clone() of each entry under the same
        /// key. The owner's render component must be a GoddessRenderComponent; otherwise the
        /// as-casts yield null and the loops throw.
        /// </summary>
        public void InitializeSecondGoddess()
        {
            this.xSecondGoddess = new NPC();
            this.xSecondGoddess.xRenderComponent = new GoddessRenderComponent(this.xSecondGoddess);
            // clone the animations
            foreach (var kv in (this.xOwner.xRenderComponent as GoddessRenderComponent).dixAnimations)
            {
                this.xSecondGoddess.xRenderComponent.dixAnimations[kv.Key] = kv.Value.Clone();
            }

            // The cast on the new NPC is needed because its xRenderComponent field's static type
            // does not expose dixHairAnimations, even though a GoddessRenderComponent was assigned
            // above.
            foreach (var kv in (this.xOwner.xRenderComponent as GoddessRenderComponent).dixHairAnimations)
            {
                (this.xSecondGoddess.xRenderComponent as GoddessRenderComponent).dixHairAnimations[kv.Key] = kv.Value.Clone();
            }
        }

        /// <summary>
        /// Stores the worst client delay, tells clients about it, and lengthens the four crash-down
        /// lock animations by freezing their frame 5 for that amount.
        /// </summary>
        public void SetWorstClientDelay(int iDelay)
        {
            // In single-player nothing happens: no stored value, no instruction, no freeze and no
            // chat message.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly) return;

            // This is only an upper bound. A value of 25 becomes 10, while 0 or negative values
            // pass through unchanged.
            if (iDelay > 10) iDelay = 10;

            this.iWorstNetworkDelay = iDelay;

            // Clients receive the clamped value, not the one passed in.
            SendClientInstruction((byte)SoG_Instructions.Permanent_DelayInfo, iDelay);

            // The four consecutive ids starting at SKYHIGH_CRASHDOWN_LOCK_AT; a base of N gives N
            // through N+3.
            List<ushort> lastAnims = new List<ushort> { 
                ElmevoAI.SKYHIGH_CRASHDOWN_LOCK_AT, 
                ElmevoAI.SKYHIGH_CRASHDOWN_LOCK_AT + 1, 
                ElmevoAI.SKYHIGH_CRASHDOWN_LOCK_AT + 2, 
                ElmevoAI.SKYHIGH_CRASHDOWN_LOCK_AT + 3 };

            // This appends, so each call adds another FreezeFrame at frame 5 on top of any added
            // by earlier calls. With iDelay 10, each of the four animations gains a freeze of 10
            // at that frame.
            foreach (var ush in lastAnims)
                this.xOwner.xRenderComponent.dixAnimations[ush].lxAnimationInstructions.Add(new AnimationInstruction(
                    new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5),
                    new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, iDelay)));

            // The applied delay is shown in chat only when CAS.DebugAssert(true) returns true.
            if (CAS.DebugAssert(true))
                CAS.AddChatMessage("Delay Compensation: " + iDelay);
        }

        /// <summary>
        /// Sets the aggro range to 1000 whatever it was before.
        /// </summary>
        public override void MakeAgressive() {
            this.fAggroDistance = 1000;
        }

        /// <summary>
        /// Runs the one-time defeat step for the current phase. The Phase1Done and Phase2Done flags
        /// in xVariables keep those phases from repeating if death is reported again.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP) {

            // While a RefillHP entry exists, death is ignored entirely.
            if (xVariables.ContainsKey("RefillHP")) return;

            if (iCurrentPhase == 1 && !xVariables.ContainsKey("Phase1Done")) {

                // Rectangle.Contains treats the right and bottom edges as outside. A position of
                // (640, 100) or (700, 100) is therefore moved to (320, 180), the centre of the
                // 640x360 area.
                if (!new Rectangle(0, 0, 640, 360).Contains(Utility.Vector2ToPoint(xOwner.xTransform.v2Pos))) {
                    this.xOwner.xTransform.SetBoth(new Vector2(320, 180));
                }

                // Phase1Done guards this branch. NowDie and the Meta_Global_Last action are set
                // alongside a game pause of 3 and a pausable stage-one death cue, and iCounter
                // restarts at 0.
                xVariables["Phase1Done"] = true;
                xVariables["NowDie"] = true;
                this.enCurrentAction = Action.Meta_Global_Last;
                Program.game.xStateMaster.iPauseFor = 3;
                CAS.SoundSystem.RegisterAsPausable(CAS.SoundSystem.PlayTrackableInterfaceCue("Elmevo_DeathStage1"));

                this.iCounter = 0;

            } else if (iCurrentPhase == 2 && !xVariables.ContainsKey("Phase2Done")) {
                // The flag is set before the prune call, so later calls skip this branch even if
                // the prune leads back here.
                xVariables["Phase2Done"] = true;
                this.PrunePhaseTwoAfterDefeat();
            } else if (iCurrentPhase == 3 && !xVariables.ContainsKey("Phase3Done")) {
                // This branch only checks Phase3Done and sets nothing itself before calling
                // DefeatPhaseThree.
                DefeatPhaseThree();
            }
        }

        /// <summary>
        /// Takes the owner out of combat: combat colliders are turned off, movement colliders
        /// become ghosts, the current attack is cancelled, and animation and position stop syncing
        /// with the server. bGonnaDie is set last and makes any later call return at once.
        /// </summary>
        public void Kill() {
            if (bGonnaDie) return;

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;


            bGonnaDie = true;
        }

        /// <summary>
        /// Maps a wait action to its length. The range check relies on the enum order from
        /// Meta_Global_Wait120 up to Meta_Global_Wait15. Actions outside that span, or inside it
        /// without a matching case, give 0. For example, Meta_Global_Wait30 returns 30, and a
        /// combat action returns 0.
        /// </summary>
        public int GetWaitTimeFromAction(Action enAction) {
            if (enAction < Action.Meta_Global_Wait120 || enAction > Action.Meta_Global_Wait15) return 0;

            if (enAction == Action.Meta_Global_Wait300) return 300;
            if (enAction == Action.Meta_Global_Wait120) return 120;
            if (enAction == Action.Meta_Global_Wait60) return 60;
            if (enAction == Action.Meta_Global_Wait30) return 30;
            if (enAction == Action.Meta_Global_Wait15) return 15;

            return 0;
        }

        /// <summary>
        /// Handles one of the owner's attacks connecting. An unblocked hit draws an impact effect.
        /// A perfect guard against the laughing-taunt counter-attack switches the boss into its
        /// perfect-guarded state.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {
            if (!xAtColData.bShielded) {
                // With effects turned off, an unblocked hit does nothing here.
                if (Program.game.bEffectsOn) {
                    // The effect spawns at the impact point and its height is raised by the
                    // owner's virtual height. Its transform is replaced by the hit target's, so it
                    // is drawn relative to that target with an offset of (0, -10).
                    var effect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    effect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                    effect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;                    
                    effect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);

                }
            } else {
                // All three conditions are required: the hit was shielded, the guard was perfect
                // this frame, and the boss is in Small_LaughingTaunt_CounterAttack. An ordinary
                // block does nothing.
                if (xAtColData.bShielded && xBaseStats.bPerfectGuardedThisFrame && enCurrentAction == Action.Small_LaughingTaunt_CounterAttack) {

                    if (enCurrentAction == Action.Small_LaughingTaunt_CounterAttack) {
                        // Tells clients to play the counter-attack effect for this event.
                        SendClientInstruction((byte)SoG_GFX.AnimElmevo_LaughingTaunt_CounterAttack);
                    }
                    // The animation id is 101 plus the facing direction, so direction 2 gives 103.
                    // iCounter restarts so the new action counts from 0.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(101 + xOwner.byAnimationDirection));
                    ChangeAction(Action.Small_LaughingTaunt_PerfectGuarded);
                    this.iCounter = 0;

                    // Send a Server Message for the client to replicate
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) {
                        // Only the server sends this. Clients receive the perfect-guarded action
                        // followed by 60 plus the facing direction, written as a ushort.
                        OutMessage oMessage = CreateMessage(false);
                        oMessage.Write((byte)SoG_EnemyAction.Small_LaughingTaunt_PerfectGuarded);
                        oMessage.Write((ushort)(60 + this.xOwner.byAnimationDirection));
                        SendMessage(oMessage);
                    }
                }
            }
        }
    }
}
