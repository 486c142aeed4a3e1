/*
 * Turns animation events of the Dalbedex boss into gameplay. Each callback carries an event code
 * in its first alterable value, and one else-if branch per code spawns effects, builds melee or
 * spin hitboxes, places shockwave bolts, smash balls, a thrown weapon or cutscene props, and moves
 * the AI's state machine on. The branches read and write shared fields of the behaviour.
 * enCurrentAction and enFromAction decide what comes next, iActionState and iActionLoopCounter
 * count repeats across successive callbacks, and iCounter is zeroed in several branches that
 * switch action. xAxeAP holds the live attack phase, and every branch that builds a new one
 * unregisters the old one first. Some codes depend on earlier ones: code 4 fixes v2SpinTarget, and
 * codes 1 and 8 then aim the spin along it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Behaviours
{
    public partial class DalbedexBattleAI : EnemyBehaviour
    {
        /// <summary>
        /// Reads xIns.xEvent.afAlterableValues[0] as an event code and compares it by float
        /// equality against whole numbers, so exactly one branch of the else-if chain runs per
        /// callback. Codes 11, 12 and 18 also read afAlterableValues[1] as an argument, so the
        /// animations that raise those codes must supply at least two values. A code that matches
        /// no branch does nothing.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Code 0 ends an overhead swing. It can chain a swing in the opposite direction, then
            // always leaves a directional flavour effect and a ghost image, and finally hands over
            // to the next action unless a chain was started.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Starts true and is cleared only by the two opposite-direction families below,
                // because those replace the next action with another swing. Without clearing it,
                // EnterNextAction would run while the chained swing animation is already playing.
                bool bTransitionIntoNextAction = true;

                if (bAddCooldownToCurrentAttack)
                {
                    // This runs before the variant checks, so the indicator fades for any cooldown
                    // overhead, whether or not a chained swing follows.
                    FadeOutTargetIndicator();
                }

                // Insta variant, one extra swing. (byAnimationDirection + 2) % 4 flips the facing,
                // so facing 1 gives 3 and the animation becomes 64 + 3 = 67, or 162 + 3 = 165 in
                // the cooldown case. Only the cooldown case also changes enCurrentAction.
                if (enFromAction == Action.Overhead_InstaOppositeDirection || enFromAction == Action.Overhead_InstaOppositeDirection_WithCooldown)
                {
                    bTransitionIntoNextAction = false;

                    if (!bAddCooldownToCurrentAttack)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(64 + (xOwner.byAnimationDirection + 2) % 4));
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(162 + (xOwner.byAnimationDirection + 2) % 4));
                        this.enCurrentAction = Action.Overhead_RegularWithCooldown;
                    }

                    // Resetting enFromAction to Chillin stops the chained swing's own code-0
                    // callback from matching this branch again. That callback instead falls
                    // through with bTransitionIntoNextAction still true and calls EnterNextAction.
                    enFromAction = Action.Chillin;
                }
                else if (enFromAction == Action.Overhead_QuadrupleOppositeDirection_DONTUSE || enFromAction == Action.Overhead_QuadrupleOppositeDirection_WithCooldown_DONTUSE)
                {
                    bTransitionIntoNextAction = false;

                    // The pre-increment counts chained swings in iActionState. Starting from 0,
                    // the first two callbacks give 1 and 2 and play the plain swing, and the third
                    // gives 3, plays the cooldown swing and ends the chain. Code 13 increments the
                    // same counter for this family, and code 5 reads it for ring offsets and its
                    // own end check.
                    if (++iActionState < 3)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(64 + (xOwner.byAnimationDirection + 2) % 4));
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(162 + (xOwner.byAnimationDirection + 2) % 4));
                        this.enCurrentAction = Action.Overhead_RegularWithCooldown;

                        enFromAction = Action.Chillin;
                    }
                }

                // Facing 0 uses the Up sheet, 1 uses Right, 2 uses Down, and any other value uses
                // the Right sheet mirrored. The effect is created at the owner's position at the
                // moment of the event.
                if (xOwner.byAnimationDirection == 0)
                {
                    Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Overhead/Up"), 
                        new Vector2(15f, 71), 4, 1, 58, 84, 5510, 0, 18, Animation.LoopSettings.Clamp,
                        Animation.CancelOptions.IgnoreIfPlaying, false, false);

                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation);
                    SoG.Program.game._EffectMaster_AddEffect(xEffect);
                }
                else if (xOwner.byAnimationDirection == 1)
                {
                    Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Overhead/Right"),
                        new Vector2(40f, 66), 4, 1, 95, 80, 1520, 0, 18, Animation.LoopSettings.Clamp,
                        Animation.CancelOptions.IgnoreIfPlaying, false, false);

                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation);
                    SoG.Program.game._EffectMaster_AddEffect(xEffect);
                }
                else if (xOwner.byAnimationDirection == 2)
                {
                    Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Overhead/Down"),
                        new Vector2(25f, 68), 4, 1, 68, 102, 6460, 0, 18, Animation.LoopSettings.Clamp,
                        Animation.CancelOptions.IgnoreIfPlaying, false, false);

                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation);
                    SoG.Program.game._EffectMaster_AddEffect(xEffect);
                }
                else
                {
                    // The mirrored origin X of 55 is the frame width minus the unmirrored origin,
                    // 95 - 40 = 55, so the flipped frame pivots on the same point as the
                    // right-facing one.
                    Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Overhead/Right"),
                        new Vector2(55f, 66), 4, 1, 95, 80, 1520, 0, 18, Animation.LoopSettings.Clamp,
                        Animation.CancelOptions.IgnoreIfPlaying, false, false);
                    xAnimation.enSpriteEffect = SpriteEffects.FlipHorizontally;

                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation);
                    SoG.Program.game._EffectMaster_AddEffect(xEffect);
                }

                // Adds an after-image built from the owner's render component at its current
                // position, on every code-0 event whatever the variant.
                SoG.Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));

                if (bTransitionIntoNextAction)
                {
                    // Runs only when neither opposite-direction family chained a swing in this
                    // call.
                    this.EnterNextAction();
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Code 1 starts a free spin. A network client cannot choose its own spin target;
                // that happens only off-client in code 4, which then sends instruction 30 with the
                // coordinates. While v2SpinTarget is still Vector2.Zero during Whirlslash, the
                // client subtracts one tick of warped time from fPassedTicks and returns before
                // creating any effect or hitbox, so this frame is not passed yet.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client &&
                    v2SpinTarget == Vector2.Zero && enCurrentAction == Action.Whirlslash)
                {
                    //Alter timing
                    xOwner.xRenderComponent.fPassedTicks -= xOwner.xRenderComponent.fPersistentTimeWarp * xOwner.xRenderComponent.fAnimationTimeWarp;
                    return;
                }

                // Three stages of the spin sprite. Stage 0 (3 frames) plays stage 1 when it ends.
                // Stage 1 (5 frames) jumps to frame 4 on start and plays stage 1 again when it
                // ends, so it repeats itself. Stage 2 (8 frames) jumps to frame 6 on start. No
                // instruction in this dictionary leads to stage 2; code 8 builds the same set with
                // stage 1 ending in stage 2 instead.
                Dictionary<ushort, Animation> dxAnimationDict = new Dictionary<ushort, Animation>();
                dxAnimationDict[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Whirlwind/SpinEffect"),
                    new Vector2(107f, 69), 4, 3, 234, 130, 0, 0, 9, Animation.LoopSettings.Clamp,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 1f })));
                dxAnimationDict[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Whirlwind/SpinEffect"),
                    new Vector2(107f, 69), 4, 5, 234, 130, 0, 0, 9, Animation.LoopSettings.Clamp,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[1] { 4 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 1f })));
                dxAnimationDict[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Whirlwind/SpinEffect"),
                    new Vector2(107f, 69), 4, 8, 234, 130, 0, 0, 9, Animation.LoopSettings.Clamp,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[1] { 6 })));

                // Resets the pattern spin counter to 1 for every free spin that reaches this
                // point, including on clients once the target is known.
                this.iPatternSpinCounter = 1;
                Vector2 v2SpinPos = xOwner.xTransform.v2Pos;

                // Unit vector from the boss toward the locked target, stored in v2RandMoveDir.
                v2RandMoveDir = Utility.Normalize(v2SpinTarget - xOwner.xTransform.v2Pos);

                // The added effect is kept in xSpinEffect so other code in the class can reach the
                // spin visual after this callback returns.
                xSpinEffect = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2SpinPos, 0, dxAnimationDict));
                xSpinEffect.xRenderComponent.fVirtualHeight = 60f;
                xSpinEffect.xRenderComponent.xTransform = xOwner.xTransform;
                // The scale is set before the collider below is built, because the collider radius
                // is computed from this same fScale.
                xSpinEffect.xRenderComponent.fScale = 0.7f;

                xSpinEffect.xRenderComponent.v2OffsetRenderPos.X = -10f;
                xSpinEffect.xRenderComponent.v2OffsetRenderPos.Y = -9f;

                // Only one axe attack phase is held at a time. The old one is unregistered before
                // the field is overwritten, because after the assignment this code no longer has a
                // handle to it.
                if (xAxeAP != null)
                {
                    xAxeAP.UnregisterCurrent();
                }

                xAxeAP = new AttackPhase(xOwner);
                // The hitbox is given the Players and Neutrals layers only.
                xAxeAP.lenLayers.Add(Collider.ColliderLayers.Players);
                xAxeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);

                // Radius is 100 times the effect's scale, so 100 * 0.7 = 70 here, against 100 *
                // 0.5 = 50 in the patterned spin of code 8. The warp (1, 0.56) keeps the
                // horizontal axis and shortens the vertical one.
                SphereCollider xC = new SphereCollider(100 * xSpinEffect.xRenderComponent.fScale * 1f, new Vector2(-3, -6f), xOwner.xTransform, 0f, xOwner);
                xC.SetWarp(new Vector2(1f, 0.56f));
                xAxeAP.AddCollider(xC);

                xAxeAP.xStats.iBaseDamage = 150;
                xAxeAP.xStats.fKnockBack = 30f;
                // Knockback on a perfect guard is 4 * 3.5 = 14, the same figure used by the
                // overhead stats of code 11 and by the thrown axe.
                xAxeAP.xStats.fKnockBackOnPerfectGuard = 4f * 3.5f;
                xAxeAP.xStats.fStrengthVersusShields = 0.7f;
                xAxeAP.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                xAxeAP.xStats.bKnockBackOwner = false;
                // Of the two spin codes, only this free spin sets a shield crush mode; code 8
                // leaves it at whatever AttackPhase starts with.
                xAxeAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

                // The new phase is not registered here, unlike code 11, which calls
                // RegisterCurrent at once; the value 4 in iRegisterAPIn is set instead. No removal
                // delay is set for this spin, while code 8 also sets iRemoveAPIn.
                this.iRegisterAPIn = 4;

                // The cue depends on which pattern led into the spin. Plain pattern variants play
                // the whirlwind cue, electric variants play the berserk cue once berserk mode is
                // active and the super whirlwind cue before that, and any other source plays the
                // basic spin cue.
                if (enFromAction == Action.Whirlslash_Pattern_RandomFromRightMid ||
                    enFromAction == Action.Whirlslash_Pattern_RandomFromRightMidWithCooldown)
                {
                    SoG.Program.game.xSoundSystem.PlayCue("Dalbedex_WhirlwindAttack", xOwner.xTransform);
                }
                else if (enFromAction == Action.Whirlslash_Pattern_RandomFromRightMidElectric ||
                        enFromAction == Action.Whirlslash_Pattern_RandomFromRightMidElectricWithCooldown)
                {
                    if (bBerserkActivated)
                    {
                        SoG.Program.game.xSoundSystem.PlayCue("Dalbedex_BerserkSpinAttack", xOwner.xTransform);
                    }
                    else
                    {
                        SoG.Program.game.xSoundSystem.PlayCue("Dalbedex_SuperWhirlwindAttack", xOwner.xTransform);
                    }
                }
                else
                {
                    SoG.Program.game.xSoundSystem.PlayCue("Dalbedex_SpinAttack", xOwner.xTransform);
                }
            } //spin
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Code 2 ends the spin with a fling effect and drops the action to Chillin. Facing
                // 1 uses the Right sheet as drawn, and every other facing, including 0 and 2, uses
                // it mirrored.
                if (xOwner.byAnimationDirection == 1)
                {
                    Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Whirlwind/Right"),
                        new Vector2(50f, 42f), 4, 28, 76, 58, 0, 0, 14, Animation.LoopSettings.Clamp,
                        Animation.CancelOptions.IgnoreIfPlaying, false, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                        new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 28 })));

                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation);
                    SoG.Program.game._EffectMaster_AddEffect(xEffect);
                }
                else
                {
                    // Mirrored origin X is the frame width minus the right-facing origin, 76 - 50
                    // = 26. The effect jumps to frame 28 as it starts.
                    Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Whirlwind/Right"),
                        new Vector2(26f, 42f), 4, 28, 76, 58, 0, 0, 14, Animation.LoopSettings.Clamp,
                        Animation.CancelOptions.IgnoreIfPlaying, false, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                        new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 28 })));
                    xAnimation.enSpriteEffect = SpriteEffects.FlipHorizontally;

                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation);
                    SoG.Program.game._EffectMaster_AddEffect(xEffect);
                }

                // The action is set to Chillin directly, without EnterNextAction or any cooldown,
                // and a ghost image is left at the boss's position.
                this.enCurrentAction = Action.Chillin;
                SoG.Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
            } //fling
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Code 3 only rewinds the overhead jump progress to 0, so a new jump starts from
                // the beginning.
                this.iOverheadJumpProgress = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                // Code 4 has two jobs. During Whirlslash_Pattern it shows the pattern indicator 17
                // px above the boss for the current sSubAction on every peer. For any other action
                // it fixes the spin target, but only off-client.
                if (enCurrentAction == Action.Whirlslash_Pattern)
                {
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.DalbedexWhirlslashPatternIndicator(xOwner.xTransform.v2Pos + new Vector2(0f, -17f), this.sSubAction), true);
                    SoG.Program.game.xSoundSystem.PlayCue("Dalbedex_WhirlwindPlotting", xOwner.xTransform.v2Pos);
                }
                else
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Needs xPlayerLockedOnto to be set. The target is read once here and does
                        // not follow the player afterwards, so the spin of code 1 aims at where
                        // the player stood at this moment.
                        v2SpinTarget = xPlayerLockedOnto.xTransform.v2Pos;

                        // Ten particles share one unit direction toward the target, and the third
                        // argument grows as v2Diff * i. With i from 0 to 9 it runs from zero up to
                        // nine times the unit vector, which spreads the hearts along a line toward
                        // the target.
                        Vector2 v2Diff = Utility.Normalize(v2SpinTarget - xOwner.xTransform.v2Pos);
                        for (int i = 0; i < 10; i++)
                        {
                            _Effect_MovingAnimated xEffect = SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(0f, -17f),
                                SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2Diff * i, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                            xEffect.xRenderComponent.fScale = 0.4f;
                        }

                        byte yInstruction = 30;
                        // Instruction 30 carries the target's X and Y. This is how clients, which
                        // skip this block, get a non-zero v2SpinTarget and stop waiting in code 1.
                        SendClientInstruction(yInstruction, v2SpinTarget.X, v2SpinTarget.Y);
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                int iCrackVersion = (Idoodd % 3) + 1;
                Idoodd++;
                iCrackVersion = 2;

                // Code 5 is the overhead impact. A supercharged overhead uses crack version 3, and
                // with a cooldown it also moves to OverheadDuringCooldown with iCounter reset.
                // Version 3 skips the big crack sprite, fires ten rings in a full circle, and
                // passes 2 instead of 1 as iDalbedexVersion.
                if (enFromAction == Action.Overhead_SuperCharged)
                {
                    if (bAddCooldownToCurrentAttack)
                    {
                        this.enCurrentAction = Action.OverheadDuringCooldown;
                        iCounter = 0;
                    }
                    iCrackVersion = 3;
                }

                //Shake
                CAS.Camera.SetShake(35);

                if (iCrackVersion == 2 || iCrackVersion == 3)
                {
                    if (iCrackVersion == 2)
                    {
                        // Only version 2 draws the big crack. For facing 3 the sheet is mirrored,
                        // and the offset X becomes width minus origin, 237 - 12 = 225, so the
                        // crack extends to the left from the same pivot.
                        Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Shockwave/BigCrack"),
                            new Vector2(12f, 95f), 4, 6, 237, 182, 0, 0, 3, Animation.LoopSettings.Clamp,
                            Animation.CancelOptions.IgnoreIfPlaying, false, false);

                        if (xOwner.byAnimationDirection == 3)
                        {
                            xAnimation.v2PositionOffset = new Vector2(237 - 12, 95);
                            xAnimation.enSpriteEffect = SpriteEffects.FlipHorizontally;
                        }

                        // The crack is kept in xOverheadCrackBoi. It is moved 37 px to the side
                        // for facings 1 and 3, and for facing 0 it is rotated -90 degrees and
                        // lifted 20 px, while facing 2 rotates it +90 degrees and lowers it 30 px,
                        // so a crack drawn horizontally lines up with vertical swings.
                        xOverheadCrackBoi = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation);

                        if (xOwner.byAnimationDirection == 1)
                        {
                            xOverheadCrackBoi.xTransform.v2Pos += new Vector2(37f, 3f);
                        }
                        else if (xOwner.byAnimationDirection == 3)
                        {
                            xOverheadCrackBoi.xTransform.v2Pos += new Vector2(-37f, 3f);
                        }
                        else if (xOwner.byAnimationDirection == 0)
                        {
                            xOverheadCrackBoi.xRenderComponent.fRotation = (float)-Math.PI / 2f;
                            xOverheadCrackBoi.xTransform.v2Pos += new Vector2(0f, -20f);
                        }
                        else if (xOwner.byAnimationDirection == 2)
                        {
                            xOverheadCrackBoi.xRenderComponent.fRotation = (float)Math.PI / 2f;
                            xOverheadCrackBoi.xTransform.v2Pos += new Vector2(0f, 30f);
                        }

                        //Particles
                        xOverheadCrackBoi.xRenderComponent.Unregister();
                        SoG.Program.game.xRenderMaster.RegisterShadowLayer(xOverheadCrackBoi.xRenderComponent, 50);

                        // Five debris pieces come from the crack's shifted position, not from the
                        // boss's position.
                        for (int i = 0; i < 5; i++)
                        {
                            CreateDebris(xOverheadCrackBoi.xTransform.v2Pos, -1);
                        }

                        // With bDestroyAtEnd false the crack stays after its clamped animation
                        // finishes. The FadeOutRenderComponent watcher added below, which is given
                        // both the render component and the effect, is what fades it afterwards.
                        xOverheadCrackBoi.bDestroyAtEnd = false;
                        xOverheadCrackBoi.xRenderComponent.Unregister();
                        SoG.Program.game.xRenderMaster.RegisterShadowLayer(xOverheadCrackBoi.xRenderComponent, 60);
                        SoG.Program.game._EffectMaster_AddEffect(xOverheadCrackBoi);

                        //Timer, that works also in PP
                        SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xOverheadCrackBoi.xRenderComponent, 8, 3000, xOverheadCrackBoi, 1f, 0f), true);
                    }

                    // The bolt pattern's centre sits 38 px ahead of the boss along its facing. It
                    // is then moved 20 px down when facing up and 10 px up when facing down.
                    // Facing down, (0, 1) * 38 - 10 puts the centre 28 px below the boss.
                    Vector2 v2Dir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);

                    Vector2 v2BasePos = xOwner.xTransform.v2Pos + v2Dir * 38f;
                    if (v2Dir.Y < 0)
                        v2BasePos.Y += 20;
                    else if (v2Dir.Y > 0)
                        v2BasePos.Y -= 10; 

                    // Ring count. Version 2 uses 5 + AngerLevel, so AngerLevel 2 gives 7, and the
                    // loop below draws rings 1 to 6 around the separate centre bolt. Version 3
                    // always uses 10.
                    int iShockwaves = iCrackVersion == 2 ? 5 + AngerLevel : 10;

                    List<int> dContainingIndices = new List<int>();

                    // Adjacent rings are fSpacing apart, and fStarter shifts every ring's radius
                    // by the same amount.
                    float fSpacing = 40;
                    float fStarter = 0;

                    // fHalfPI is the half-width of the cone that version-2 bolts may occupy. It
                    // starts at 90 degrees either side of the facing, a half circle ahead.
                    float fHalfPI = (float)Math.PI / 2;

                    // In the quadruple chain the rings are 44 apart and the cone widens to 135
                    // degrees either side. From the second chained swing on (iActionState of 2 or
                    // more) every ring is pulled in by 22 px, so ring 1 sits at 44 - 22 = 22 and
                    // ring 2 at 66.
                    if (enFromAction == Action.Overhead_QuadrupleOppositeDirection_DONTUSE || enFromAction == Action.Overhead_QuadrupleOppositeDirection_WithCooldown_DONTUSE)
                    {
                        fSpacing = 44;
                        fHalfPI *= 1.5f;
                        if (iActionState >= 2)
                        {
                            fStarter = -fSpacing / 2; //half offset
                        }
                    }

                    // The centre bolt has no creation delay. It is the only bolt here given the
                    // explosion cue, marked as an interface sound.
                    _EnemySpells_ZhamlaDelayedLightningBolt xCenterBolt = (_EnemySpells_ZhamlaDelayedLightningBolt)SoG.Program.game._EntityMaster_AddNonReferentialSpellInstance(
                        SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, xOwner, v2BasePos);

                    // Crack version 2 or 3 becomes iDalbedexVersion 1 or 2.
                    xCenterBolt.iDalbedexVersion = iCrackVersion - 1;

                    xCenterBolt.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                    xCenterBolt.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                    xCenterBolt.xAttackPhasePlayer.xStats.fKnockBack = 14f;
                    xCenterBolt.iDelayBeforeCreation = 0;
                    xCenterBolt.iDelayBeforeGo = 42;
                    xCenterBolt.sSoundOnBlow = "Dalbedex_Explosions";
                    xCenterBolt.bSoundIsInterface = true;

                    for (int i = 1; i < iShockwaves; i++)
                    {
                        // Ring i has radius i * fSpacing + fStarter. With the default spacing,
                        // ring 1 is 40 px out and ring 6 is 240 px out.
                        float fRadius = i * fSpacing + fStarter;

                        float fAccuracy = 20;

                        float fAngleToScan = Utility.Vector2ToRadiansReverse(v2Dir);

                        // Points per ring are the circumference divided by 20 px, truncated.
                        // Radius 40 gives 2 * 3.1416 * 40 / 20 = 12.57, so 12 bolts; radius 80
                        // gives 25. Bolts therefore stay about 20 px apart however large the ring.
                        int iPoints = (int)((fRadius * 2 * (float)Math.PI) / fAccuracy);

                        for (int j = 0; j < iPoints; j++)
                        {
                            if (!dContainingIndices.Contains(j))
                            {
                                // Points are spread evenly from angle 0 around the full circle.
                                // The cone test below then drops points behind the facing.
                                float fAngle = j * (2 * (float)Math.PI / iPoints);

                                // Version 3 keeps every point of the circle. Version 2 keeps a
                                // point only if its angle lies within fHalfPI of the facing angle.
                                if (iCrackVersion != 2 || !(Utility.Radian_GetDistanceBetweenRadians(fAngle, fAngleToScan) > fHalfPI)) //90 only for cracka
                                {
                                    Vector2 v2Positie = v2BasePos + Utility.RadiansToVector2(fAngle) * fRadius;

                                    // Points whose 5 px circle hits static collision are skipped,
                                    // so bolts do not appear inside level geometry.
                                    if (!SoG.Program.game._CollisionMaster_CheckVsStatic(v2Positie, 5f, 1))
                                    {
                                        _EnemySpells_ZhamlaDelayedLightningBolt xINS = (_EnemySpells_ZhamlaDelayedLightningBolt)SoG.Program.game._EntityMaster_AddNonReferentialSpellInstance(
                                            SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, xOwner, v2Positie);

                                        xINS.iDalbedexVersion = iCrackVersion - 1;

                                        xINS.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                                        xINS.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                                        xINS.xAttackPhasePlayer.xStats.fKnockBack = 14f;
                                        // The delay grows by 4 per ring, from 4 for ring 1 to 24
                                        // for ring 6, so the bolts appear ring by ring outward
                                        // from the impact.
                                        xINS.iDelayBeforeCreation = i * 4;
                                        xINS.iDelayBeforeGo = 42;
                                    }
                                }
                            }
                        }
                    }
                }

                // Ends the quadruple chain once the counter has reached 3: a cooldown overhead
                // follows, and enFromAction returns to Chillin so later callbacks no longer treat
                // the boss as chaining.
                if (((enFromAction == Action.Overhead_QuadrupleOppositeDirection_DONTUSE || enFromAction == Action.Overhead_QuadrupleOppositeDirection_WithCooldown_DONTUSE)) && (iActionState >= 3))
                {
                    this.enCurrentAction = Action.Overhead_RegularWithCooldown;
                    enFromAction = Action.Chillin;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 6)
            {
                // Code 6 detonates every primed smash ball. The list is cleared afterwards so the
                // same balls are not smashed again by a later code 6.
                for (int i = 0; i < lxSmashBallsWaiting.Count; i++)
                {
                    lxSmashBallsWaiting[i].Smash();
                }

                lxSmashBallsWaiting.Clear();

                if (enFromAction == Action.SmashBall_Impromptu_Fire)
                {
                    // Only fire smash balls get the dash cue, and it plays as an interface sound,
                    // not at the boss's position.
                    CAS.SoundSystem.PlayInterfaceCue("EvilMask_Dash");
                }

                // The current action is copied into enFromAction before any change, so the
                // cooldown that may follow still knows which smash attack led into it.
                this.enFromAction = this.enCurrentAction;

                // Whirlslash cooldown and the first electric smash keep their action. Every other
                // action switches to SmashBall_Cooldown with its counter at 0.
                if (enCurrentAction != Action.WhirlslashCooldown && enCurrentAction != Action.SmashBall_Electric_A)
                {
                    this.enCurrentAction = Action.SmashBall_Cooldown;
                    iCounter = 0;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 7) //smash ball release
            {
                // The generator is rebuilt from iRandSmashSeed on every release. Each release with
                // the same seed therefore yields the same angles.
                randSmash = new Random(iRandSmashSeed);

                // There are 8 + AngerLevel dots, each placed at a random point within its own
                // equal slice of the circle, so no two fall in the same slice. At AngerLevel 0
                // each slice is 45 degrees, and dot 3 lands between 135 and 180 degrees, 23 px
                // from the boss.
                int iDots = 8 + AngerLevel;
                float fStep = (float)(Math.PI * 2) / iDots;
                for (int i = 0; i < iDots; i++)
                {
                    float fAngle = fStep * i + (float)randSmash.NextDouble() * fStep;

                    Vector2 v2Distance = Utility.RadiansToVector2(fAngle);

                    PrimeSmashBall(xOwner.xTransform.v2Pos + v2Distance * 23f);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 8) //patterned spin
            {
                // Code 8 is the patterned spin. Its stage 1 ends by playing stage 2 instead of
                // repeating itself, so the sprite runs 0, 1, 2 once.
                Dictionary<ushort, Animation> dxAnimationDict = new Dictionary<ushort, Animation>();
                dxAnimationDict[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Whirlwind/SpinEffect"),
                    new Vector2(107f, 69), 4, 3, 234, 130, 0, 0, 9, Animation.LoopSettings.Clamp,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 1f })));
                dxAnimationDict[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Whirlwind/SpinEffect"),
                    new Vector2(107f, 69), 4, 5, 234, 130, 0, 0, 9, Animation.LoopSettings.Clamp,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[1] { 4 })),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[] { 2f })));
                dxAnimationDict[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Whirlwind/SpinEffect"),
                    new Vector2(107f, 69), 4, 8, 234, 130, 0, 0, 9, Animation.LoopSettings.Clamp,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[1] { 6 })));

                Vector2 v2SpinPos = xOwner.xTransform.v2Pos;

                // As in code 1, the move direction points at v2SpinTarget. This code, though, does
                // not wait on clients for the target to arrive.
                v2RandMoveDir = Utility.Normalize(v2SpinTarget - xOwner.xTransform.v2Pos);

                xSpinEffect = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2SpinPos, 0, dxAnimationDict));
                xSpinEffect.xRenderComponent.fVirtualHeight = 60f;
                xSpinEffect.xRenderComponent.v2OffsetRenderPos.Y = -4f;
                xSpinEffect.xRenderComponent.xTransform = xOwner.xTransform;
                // Scale 0.5 makes the collider below 100 * 0.5 = 50 in radius, smaller than the
                // free spin's 70, and its centre offset is (5, 0) instead of (-3, -6).
                xSpinEffect.xRenderComponent.fScale = 0.5f;

                // Same single-phase rule as the free spin: the old axe phase is unregistered
                // before being replaced.
                if (xAxeAP != null)
                {
                    xAxeAP.UnregisterCurrent();
                }

                xAxeAP = new AttackPhase(xOwner);
                xAxeAP.lenLayers.Add(Collider.ColliderLayers.Players);
                xAxeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);

                SphereCollider xC = new SphereCollider(100 * xSpinEffect.xRenderComponent.fScale * 1f, new Vector2(5, 0f), xOwner.xTransform, 0f, xOwner);
                xC.SetWarp(new Vector2(1f, 0.56f));
                xAxeAP.AddCollider(xC);

                xAxeAP.xStats.iBaseDamage = 150;
                xAxeAP.xStats.fKnockBack = 30f;
                xAxeAP.xStats.fKnockBackOnPerfectGuard = 4f * 3.5f;
                xAxeAP.xStats.fStrengthVersusShields = 0.7f;
                xAxeAP.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                xAxeAP.xStats.bKnockBackOwner = false;

                // Unlike code 1, a removal delay of 24 is set along with the register delay, and
                // no shield crush mode or sound is set.
                this.iRegisterAPIn = 4;
                this.iRemoveAPIn = 24;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 9) //Throw axe
            {
                Vector2 v2DistanceNormalized = Utility.Normalize(v2TargetForWeaponThrow - xOwner.xTransform.v2Pos);

                // The axe spawns 10 px above the boss and 15 px ahead along its facing, and
                // v2Source records that actual spawn point rather than the boss's centre.
                xThrownWeapon = (DalbedexWeaponThrow_Straight)SoG.Program.game._EntityMaster_AddNonReferentialSpellInstance(
                    SpellCodex.SpellTypes._EnemySkill_DalbedexWeaponThrow_Straight, xOwner, xOwner.xTransform.v2Pos + new Vector2(0, -10) + Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 15f);

                xThrownWeapon.v2Source = xThrownWeapon.xTransform.v2Pos;
                xThrownWeapon.v2TargetPos = v2TargetForWeaponThrow;
                // The shockwave generator is seeded from iThrownWeaponRandSeed. Its first draw,
                // Next(2) below, decides whether smash balls spawn when the axe lands, so that
                // choice follows from the seed.
                xThrownWeapon.randShockwavesRand = new Random(iThrownWeaponRandSeed);
                xThrownWeapon.iNumberOfShockwavesOnLand = 6;
                // Gives the thrown weapon a reference back to this AI.
                xThrownWeapon.xDalbedexAI = this;
                SoG.Program.game.xSoundSystem.PlayCue("Dalbedex_ThrowAxe_InAir", xThrownWeapon.xTransform);

                xThrownWeapon.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                xThrownWeapon.xAttackPhasePlayer.xStats.fKnockBack = 30f;
                xThrownWeapon.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 4f * 3.5f;
                xThrownWeapon.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                xThrownWeapon.bSpawnSmashBallsAtEnd = (xThrownWeapon.randShockwavesRand.Next(2) == 0);
                xThrownWeapon.fVelocity = 9f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10) //Huge Shockwave.DONTUSE
            {
            }
            else if (xIns.xEvent.afAlterableValues[0] == 11) //Attackphase for las
            {
                // Code 11 builds one short melee hitbox. A swing can raise it twice:
                // afAlterableValues[1] is 0 for the first collider and anything else for the
                // second.
                List<IEntity> xPreviousHits = new List<IEntity>();

                if (xAxeAP != null)
                {
                    xAxeAP.UnregisterCurrent();
                    // The old phase's hit list is kept before the phase is replaced. Second
                    // colliders reuse it, so an entity struck by the first half of a swing stays
                    // in the same hit list for the second half.
                    xPreviousHits = xAxeAP.lxHitEntities;
                }

                xAxeAP = new AttackPhase(xOwner);
                int iCol = (int)xIns.xEvent.afAlterableValues[1];
                xAxeAP.lenLayers.Add(Collider.ColliderLayers.Players);
                xAxeAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);

                // Damage stats follow the action: both overhead actions use the heavier overhead
                // stats, and every other action uses the AttackA stats. The collider itself is
                // chosen by the current animation ID below, not by the action.
                Action eWhichActionIsThis = Action.AttackA;
                if (enCurrentAction == Action.Overhead || enCurrentAction == Action.Overhead_RegularWithCooldown)
                {
                    eWhichActionIsThis = Action.Overhead;
                }

                Animation xCurrentAnimation = xOwner.xRenderComponent.GetCurrentAnimation();

                // Each ID group places a 20 px sphere 20 px out along one axis, and the two calls
                // for a swing differ by 6 or 4 px across it. ID 29, for example, gives (20, 4)
                // then (20, -4), while ID 49 gives the same two points in reverse order. An ID
                // that matches no group adds no collider.
                if (xCurrentAnimation.iID == 28 ||
                    xCurrentAnimation.iID == 504)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(+6, -20), xOwner.xTransform, 0f, xOwner));
                    }
                    else
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(-6, -20), xOwner.xTransform, 0f, xOwner));
                        xAxeAP.lxHitEntities = xPreviousHits;
                    }
                }
                else if (xCurrentAnimation.iID == 29 ||
                    xCurrentAnimation.iID == 105 ||
                    xCurrentAnimation.iID == 505)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(20, +4), xOwner.xTransform, 0f, xOwner));
                    }
                    else
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(20, -4), xOwner.xTransform, 0f, xOwner));
                        xAxeAP.lxHitEntities = xPreviousHits;
                    }
                }
                else if (xCurrentAnimation.iID == 30 ||
                    xCurrentAnimation.iID == 506)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(+6, +20), xOwner.xTransform, 0f, xOwner));
                    }
                    else
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(-6, +20), xOwner.xTransform, 0f, xOwner));
                        xAxeAP.lxHitEntities = xPreviousHits;
                    }
                }
                else if (xCurrentAnimation.iID == 31 ||
                    xCurrentAnimation.iID == 107 ||
                    xCurrentAnimation.iID == 507)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(-20, +4), xOwner.xTransform, 0f, xOwner));
                    }
                    else
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(-20, -4), xOwner.xTransform, 0f, xOwner));
                        xAxeAP.lxHitEntities = xPreviousHits;
                    }
                }
                else if (xCurrentAnimation.iID == 48 ||
                    xCurrentAnimation.iID == 516)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(-6, -20), xOwner.xTransform, 0f, xOwner));
                    }
                    else
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(6, -20), xOwner.xTransform, 0f, xOwner));
                        xAxeAP.lxHitEntities = xPreviousHits;
                    }
                }
                else if (xCurrentAnimation.iID == 49 ||
                    xCurrentAnimation.iID == 109 ||
                    xCurrentAnimation.iID == 517)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(20, -4), xOwner.xTransform, 0f, xOwner));
                    }
                    else
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(20, 4), xOwner.xTransform, 0f, xOwner));
                        xAxeAP.lxHitEntities = xPreviousHits;
                    }
                }
                else if (xCurrentAnimation.iID == 50 ||
                    xCurrentAnimation.iID == 518)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(-6, +20), xOwner.xTransform, 0f, xOwner));
                    }
                    else
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(6, +20), xOwner.xTransform, 0f, xOwner));
                        xAxeAP.lxHitEntities = xPreviousHits;
                    }
                }
                else if (xCurrentAnimation.iID == 51 ||
                    xCurrentAnimation.iID == 111 ||
                    xCurrentAnimation.iID == 519)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(-20, -4), xOwner.xTransform, 0f, xOwner));
                    }
                    else
                    {
                        xAxeAP.AddCollider(new SphereCollider(20, new Vector2(-20, 4), xOwner.xTransform, 0f, xOwner));
                        xAxeAP.lxHitEntities = xPreviousHits;
                    }
                }
                else if (xCurrentAnimation.iID == 64 ||
                    xCurrentAnimation.iID == 162)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new BoxCollider(20, 40, 0f, new Vector2(0, -20), xOwner.xTransform, 0f, xOwner));
                    }
                }
                else if (xCurrentAnimation.iID == 65 ||
                    xCurrentAnimation.iID == 155 ||
                    xCurrentAnimation.iID == 163)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new BoxCollider(48, 20, 0f, new Vector2(+24, 0), xOwner.xTransform, 0f, xOwner));
                    }
                }
                else if (xCurrentAnimation.iID == 66 ||
                    xCurrentAnimation.iID == 164)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new BoxCollider(20, 40, 0f, new Vector2(0, +20), xOwner.xTransform, 0f, xOwner));
                    }
                }
                else if (xCurrentAnimation.iID == 67 ||
                    xCurrentAnimation.iID == 157 ||
                    xCurrentAnimation.iID == 165)
                {
                    if (iCol == 0)
                    {
                        xAxeAP.AddCollider(new BoxCollider(48, 20, 0f, new Vector2(-24f, 0), xOwner.xTransform, 0f, xOwner));
                    }
                }

                // This hitbox is removed after a delay of 2, far shorter than the spin's 24.
                this.iRemoveAPIn = 2;

                // Hits are pushed along the boss's facing.
                xAxeAP.xStats.v2AttackDirectionOverride = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);

                if (eWhichActionIsThis == Action.AttackA)
                {
                    xAxeAP.xStats.iBaseDamage = 100;
                    xAxeAP.xStats.fKnockBack = 20f;
                    xAxeAP.xStats.fKnockBackOnPerfectGuard = 10f;
                    xAxeAP.xStats.fStrengthVersusShields = 0.7f;
                    xAxeAP.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                    xAxeAP.xStats.bKnockBackOwner = false;
                }
                else if (eWhichActionIsThis == Action.Overhead)
                {
                    xAxeAP.xStats.iBaseDamage = 150;
                    xAxeAP.xStats.fKnockBack = 30f;
                    xAxeAP.xStats.fKnockBackOnPerfectGuard = 4f * 3.5f;
                    xAxeAP.xStats.fStrengthVersusShields = 0.7f;
                    xAxeAP.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                    xAxeAP.xStats.bKnockBackOwner = false;
                }

                // Registered immediately, so this hitbox is live from this frame.
                xAxeAP.RegisterCurrent();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 12) //Debris overhead
            {
                // Code 12 spawns debris at the weapon's impact point for the current facing: 20 px
                // up, 38 px to either side, or 34 px down.
                Vector2 v2DebrisSpawnOffset = Vector2.Zero;
                if (xOwner.byAnimationDirection == 0)
                    v2DebrisSpawnOffset = new Vector2(0, -20);
                else if (xOwner.byAnimationDirection == 1)
                    v2DebrisSpawnOffset = new Vector2(38f, +5);
                else if (xOwner.byAnimationDirection == 2)
                    v2DebrisSpawnOffset = new Vector2(0, +34);
                else
                    v2DebrisSpawnOffset = new Vector2(-38f, +5);

                CAS.Camera.SetShake(25);
                // afAlterableValues[1] gives the piece count and is truncated to int. Zero or a
                // negative value spawns none, though the shake above still happens.
                for (int i = 0; i < (int)xIns.xEvent.afAlterableValues[1]; i++)
                {
                    CreateDebris(xOwner.xTransform.v2Pos + v2DebrisSpawnOffset, -1);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 13) //come out of j&s of crackawave animation
            {
                // Because && short-circuits, iActionState is incremented only while the quadruple
                // family is active. While the new value is below 3 another plain swing in the
                // opposite direction plays, and once it reaches 3 the cooldown swing plays.
                // Neither action field is changed here; code 5 does that once the count reaches 3.
                if ((enFromAction == Action.Overhead_QuadrupleOppositeDirection_DONTUSE ||
                enFromAction == Action.Overhead_QuadrupleOppositeDirection_WithCooldown_DONTUSE) && (++iActionState < 3))
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(64 + (xOwner.byAnimationDirection + 2) % 4));
                }
                else if (enFromAction == Action.Overhead_QuadrupleOppositeDirection_DONTUSE ||
                    enFromAction == Action.Overhead_QuadrupleOppositeDirection_WithCooldown_DONTUSE)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(162 + (xOwner.byAnimationDirection + 2) % 4));
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 14) //Lightning strike
            {
                // Code 14 marks the strike by setting iActionState to 1 and restarting iCounter,
                // then adds the strike visual and cue at the boss's position.
                this.iActionState = 1;
                this.iCounter = 0;

                SortedAnimated xLightningVFX = new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GauntletLightningStrike,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
                SoG.Program.game._EffectMaster_AddEffect(xLightningVFX);
                SoG.Program.game.xSoundSystem.PlayCue("Dalbedex_LightningStrike", xOwner.xTransform.v2Pos);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 15) //Update to level 1337
            {
                iActionState = 1337;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 16) //Needs the action group primed
            {
                // A new action group is prepared first, and the AI then idles in Chillin.
                PrimeNewActionGroup();
                this.enCurrentAction = Action.Chillin;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 17) //berserk GO
            {
                // Code 17 starts berserk. The effect is kept in xBerserkEffect and drawn at a
                // virtual height of -10, and the action becomes BerserkGO with its counter reset.
                Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Berserker/Effect"),
                    new Vector2(48f, 110f), 4, 48, 116, 99, 0, 0, 8, Animation.LoopSettings.Clamp,
                    Animation.CancelOptions.IgnoreIfPlaying, false, false);

                SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation);
                SoG.Program.game._EffectMaster_AddEffect(xEffect);
                xBerserkEffect = xEffect;
                xBerserkEffect.xRenderComponent.fVirtualHeight = -10f;
                this.enCurrentAction = Action.BerserkGO;
                this.iCounter = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 18) //Berserk loop
            {
                // iActionLoopCounter is tested before it is incremented, so values 0, 1 and 2
                // replay the attack, with second and third yells on 1 and 2. At 3 the boss moves
                // into WhirlslashQuickSmall. The counter grows on every call, including the exit
                // one, and is not reset here.
                int fAnimationLoops = 3;
                if (iActionLoopCounter < fAnimationLoops)
                {
                    if (iActionLoopCounter == 1)
                    {
                        SoG.Program.game.xSoundSystem.PlayCue("Dalbedex_BerserkAttack_SecondYell", xOwner, true, false);
                    }
                    else if (iActionLoopCounter == 2)
                    {
                        SoG.Program.game.xSoundSystem.PlayCue("Dalbedex_BerserkAttack_ThirdYell", xOwner, true, false);
                    }

                    // afAlterableValues[1] selects the replayed animation: 0 gives 516 plus the
                    // facing, 1 gives 504 plus the facing. Any other value switches nothing, but
                    // iCounter is still reset.
                    if (xIns.xEvent.afAlterableValues[1] == 0)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 516));
                    }
                    else if (xIns.xEvent.afAlterableValues[1] == 1)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 504));
                    }

                    this.iCounter = 0;
                }
                else
                {
                    this.enFromAction = this.enCurrentAction;
                    this.enCurrentAction = Action.WhirlslashQuickSmall;
                    this.iCounter = 0;
                }

                iActionLoopCounter++;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 19) //Releasing the arrow at berserk
            {
                // Code 19 adds a flavour effect for the facing that jumps to frame 35 on start.
                // Facing 0 uses the FlavorUp sheet and facing 2 uses FlavorDown. Facings 1 and 3
                // share FlavorRight, and facing 3 mirrors it.
                if (xOwner.byAnimationDirection == 0)
                {
                    Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Overhead/FlavorUp"),
                        new Vector2(11f, 42), 3, 36, 50, 55, 0, 0, 9, Animation.LoopSettings.Clamp,
                        Animation.CancelOptions.IgnoreIfPlaying, false, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), 
                        new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 35 })));

                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation);
                    SoG.Program.game._EffectMaster_AddEffect(xEffect);
                }
                else if (xOwner.byAnimationDirection == 2)
                {
                    Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Overhead/FlavorDown"),
                        new Vector2(11f, 30), 3, 36, 52, 64, 0, 0, 9, Animation.LoopSettings.Clamp,
                        Animation.CancelOptions.IgnoreIfPlaying, false, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                        new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 35 })));

                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation);
                    SoG.Program.game._EffectMaster_AddEffect(xEffect);
                }
                else
                {
                    Animation xAnimation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Overhead/FlavorRight"),
                        new Vector2(36, 35), 3, 36, 87, 49, 0, 0, 9, Animation.LoopSettings.Clamp,
                        Animation.CancelOptions.IgnoreIfPlaying, false, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                        new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 35 })));

                    if (xOwner.byAnimationDirection == 3)
                    {
                        xAnimation.enSpriteEffect = SpriteEffects.FlipHorizontally;
                        // Mirrored offset X is the frame width minus the origin, 87 - 36 = 51.
                        xAnimation.v2PositionOffset = new Vector2(87 - 36, 35);
                    }

                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation);
                    SoG.Program.game._EffectMaster_AddEffect(xEffect);
                }

                xOwner.xRenderComponent.xTransform = xOwner.xTransform;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 20) //Berserk gib the axe
            {
                // Code 20 tosses the axe. Stage 0 is the looping spin sprite, mirrored, and stage
                // 1 uses RenderMaster.txNullTex.
                Dictionary<ushort, Animation> dx = new Dictionary<ushort, Animation>();
                dx[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/IntroScene/AxeSpin"),
                    new Vector2(23f, 35f), 2, 4, 46, 50, 0, 0, 20, Animation.LoopSettings.Looping,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
                dx[0].enSpriteEffect = SpriteEffects.FlipHorizontally;

                dx[1] = new Animation(1, 0, RenderMaster.txNullTex,
                    new Vector2(23f, 25f), 2, 4, 46, 50, 0, 0, 20, Animation.LoopSettings.Looping,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);

                xBerserkTossedAxe = SoG.Program.game._EffectMaster_AddEffect(
                    SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos + new Vector2(0f, 0f), 0, dx));
                // The axe is kept in xBerserkTossedAxe and not destroyed when its animation ends.
                // The watcher below is given the effect to move.
                xBerserkTossedAxe.bDestroyAtEnd = false;
                xBerserkTossedAxe.xRenderComponent.fVirtualHeight = 10f;

                // The arc's start and end are both the boss's current position, so the axe comes
                // back down where it was thrown from.
                Watchers.WhateverFlyingInArcWatcher xWatcher = new Watchers.WhateverFlyingInArcWatcher(xBerserkTossedAxe, xOwner.xTransform.v2Pos,
                    xOwner.xTransform.v2Pos + new Vector2(0f, 0f), 120f, 100, 1, 1f, 10f);

                SoG.Program.game._EntityMaster_AddWatcher(xWatcher, true);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 21) //Axe on the ground
            {
                Dictionary<ushort, Animation> dx = new Dictionary<ushort, Animation>();
                // Code 21 places the grounded axe for the death cutscene, 38 px left of and 4 px
                // below the boss. It stays after its animation ends and is kept in
                // xAxeInGround_DeathCutscene.
                dx[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Dead/Axe"),
                    new Vector2(11, 20), 4, 1, 38, 24, 0, 0, 20, Animation.LoopSettings.Looping,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);

                dx[1] = new Animation(1, 0, RenderMaster.txNullTex,
                    new Vector2(23f, 25f), 2, 4, 46, 50, 0, 0, 20, Animation.LoopSettings.Looping,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);

                xAxeInGround_DeathCutscene = SoG.Program.game._EffectMaster_AddEffect(
                    SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos + new Vector2(-38f, 4f), 0, dx));
                xAxeInGround_DeathCutscene.bDestroyAtEnd = false;
                xAxeInGround_DeathCutscene.xRenderComponent.fVirtualHeight = -10f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 22) //Bagmen
            {
                // Needs a bagman stored at key 0; it receives instruction 6 with an empty argument
                // array.
                SoG.Program.game.xEntityMaster.dbyxBagmen[0].OnInstruction(6, new float[0]);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 23) //Continue coroutine
            {
                // Only the cutscene master's break flag is cleared; nothing else in the cutscene
                // is touched here.
                SoG.Program.game.xCutsceneMaster.bBreak = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 24) //Shake
            {
                // Code 24 shakes the camera and throws four debris pieces around 40 px left of the
                // boss, close to where code 21 places the grounded axe.
                CAS.Camera.SetShake(40);
                CreateDebris(xOwner.xTransform.v2Pos + new Vector2(-40f, 7), -1);
                CreateDebris(xOwner.xTransform.v2Pos + new Vector2(-37f, 6), -1);
                CreateDebris(xOwner.xTransform.v2Pos + new Vector2(-42f, 6), -1);
                CreateDebris(xOwner.xTransform.v2Pos + new Vector2(-44f, 5), -1);

                // Music changes are made only while the sound system is active: volume 80 and
                // pitch adjustment -7 on the background cue.
                if (CAS.SoundSystem.bSystemActive)
                {
                    CAS.SoundSystem.cueBackgroundMusic.SetVariable("Volume", 80f);
                    CAS.SoundSystem.cueBackgroundMusic.SetVariable("PitchAdjustment", -7f);
                }
            }
        }
    }
}
