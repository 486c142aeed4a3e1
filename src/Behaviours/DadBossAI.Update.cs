/*
 * Runs the boss's per-frame update as one long method: shared timers first, then two early
 * branches, then the main state machine. The first branch is the intro, which ends once HP falls
 * below a threshold that rises over time. The second is the sword-spin cutscene, which steps the
 * sword arc animation and the charge effects. In the main part iMainState picks the active stage
 * and iCounter counts frames inside it, and states hand over by setting both. dsoVariables is a
 * shared keyed table for flags and objects that must outlive a frame or a state, such as
 * CrownVersion, SwordAP, MirrorSwing and the throw aims. The server or an offline game rolls
 * actions and aims and sends client instructions, clients hold at fixed frames until the matching
 * data has arrived, and the sword, amulet and gauntlet updates run last.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;
using Behaviours;
using Watchers;
using Bagmen;

namespace Behaviours
{
    public partial class DadBossAI : EnemyBehaviour
    {
        /// <summary>
        /// Runs once per frame. Early phases (intro, sword-spin cutscene) return before the main
        /// state machine; otherwise iMainState selects the active attack, wait or death stage and
        /// iCounter counts frames within that stage.
        /// </summary>
        public override void OnUpdate()
        {
            // The delay only counts down to zero and stops there. The intro and idle facing code
            // set it back to 30 each time they re-face, so together they allow at most one re-face
            // per 30 frames.
            if (iAnimationSwitchDelay > 0)
            {
                iAnimationSwitchDelay--;
            }
            // Unlike the delay above, this cooldown is decremented on every call with no floor.
            // That includes intro and cutscene frames, because it runs before any of the early
            // returns.
            iGetHitGruntCooldown--;
            // A positive counter counts up to 5, then spawns a cast effect and resets to 0; at 0
            // it stays idle.
            if (iSpellCastEffectCounter > 0)
            {
                // Worked count: anything that sets the counter to 1 sees it become 2, 3, 4 and
                // then 5 on the next four updates, and the effect spawns on the fourth of them.
                // This block runs before the early returns, so it also fires during the intro and
                // the sword-spin cutscene.
                iSpellCastEffectCounter++;
                if (iSpellCastEffectCounter >= 5)
                {
                    iSpellCastEffectCounter = 0;
                    CreateSpellCastEffect(2);
                }
            }

            // Server-only, once: at frame 20 the worst client delay is recorded; the "init" key
            // stops a repeat.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && iCounter == 20 && !dsoVariables.ContainsKey("init"))
            {
                SetWorstClientDelay(CAS.FrameDelayOfWorstClient);
                // Only the presence of the key is checked; its stored value is never read in this
                // method. iCounter is reset often, so the key is what stops this from running
                // again the next time a state reaches frame 20.
                dsoVariables["init"] = true;
            }


            #region IntroDialogue
            // The intro branch runs while the action is Empty. It ends only when the server or an
            // offline game sees HP at or below the moving threshold and switches to Chillin. The
            // return at its end means nothing below runs during the intro.
            if (enCurrentAction == Action.Empty)
            {
                iCounter++;
                // iIntroHitCooldown falls by one per intro frame, so whatever raises it produces a
                // shake that shrinks steadily. Example: a cooldown of 10 after the decrement gives
                // each artifact an offset of 10 × 0.12 = 1.2 times a random direction, and 0.12
                // less on each later frame.
                iIntroHitCooldown--;
                if (iIntroHitCooldown > 0)
                {
                    float p = 0.12f;
                    // Each artifact draws its own direction from the visual random stream, so the
                    // five artifacts shake independently rather than as a group.
                    xCrownFlyW.v2ShakeAdd = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * iIntroHitCooldown * p;
                    xBraazletFlyW.v2ShakeAdd = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * iIntroHitCooldown * p;
                    xBrandFlyW.v2ShakeAdd = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * iIntroHitCooldown * p;
                    xGaantletFlyW.v2ShakeAdd = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * iIntroHitCooldown * p;
                    xAmaletFlyW.v2ShakeAdd = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * iIntroHitCooldown * p;
                }
                // Burning is removed on every intro frame it shows up, so the burn status never
                // lasts past a single intro frame.
                if (xOwner.xBaseStats.denxActiveEffects.ContainsKey(BaseStats.StatusEffectSource.OnFire))
                {
                    xOwner.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.OnFire);
                }

                // While HP is effectively full the intro timer keeps resetting, so the threshold
                // below does not drift before the first hit lands.
                if (xOwner.xBaseStats.HPAsPercentage >=0.995f)
                {
                    iCounter = 0;
                }

                // Only server or offline play decides when the intro ends; clients follow the
                // trigger event.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // HP threshold that ends the intro rises with time and intro hits and is
                    // capped at 0.98. Example: counter 150 and 2 hits gives 0.65 + 0.3*190/300 =
                    // 0.84.
                    float f = Math.Min(0.98f, 0.65f + 0.3f * (iCounter + iHitsDuringIntro * 20) / 300f);

                    // The comparison is inclusive. With no time and no hits the threshold is 0.65,
                    // so HP at exactly 65% ends the intro. At counter 300 with no hits it is 0.95,
                    // and the 0.98 cap is reached once counter plus 20 per hit gets to 330.
                    if (xOwner.xBaseStats.HPAsPercentage <= f)
                    {
                        // The trigger event is raised before the action changes. ClearEffects then
                        // clears the boss's status effects, so the main phase starts without
                        // anything picked up during the intro.
                        Program.game._Trigger_HandleTriggerEvent((FlagCodex.FlagID)827, 0);
                        enCurrentAction = Action.Chillin;
                        xOwner.xBaseStats.ClearEffects();
                    }
                }

                // Get nearby player to turn to face
                if (iAnimationSwitchDelay <= 0)
                {
                    // Re-faces the closest player at most once every 30 frames.
                    iAnimationSwitchDelay = 30;
                    // The search reaches 500 units. If no player is within that range, the facing
                    // stays as it is, and the 30-frame delay still applies before the next try.
                    WorldActor wa = this.FindTarget(DadBossAI.TargetSearchParameters.Closest, 500f, out float f2);
                    if (wa != null)
                    {
                        // The direction to the player is normalised, mapped to the closest
                        // animation direction and passed straight to SwitchAnimation. The facing
                        // animations therefore share the direction's small numbers, which is why
                        // the idle re-facing later only runs while the active animation is 3 or
                        // lower.
                        xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(wa.xTransform.v2Pos - xOwner.xTransform.v2Pos)));
                    }
                }

                // Returning here keeps the main state machine and the artifact updates from
                // running during the intro.
                return;
            }
            #endregion
            #region SpinSwordDance
            else if (enCurrentAction == Action.Cutscene_SwordSwing)
            {
                // The counter is incremented before any check, so the first frame of a spin sees
                // 1. The one-time actions keyed on 1, the facing-2 animation switch and the slash
                // streak, therefore run on that first frame.
                iSwordSpinCounter++;
                // Only spin state 20 drives the arc and the charge effects in this branch; state
                // 21, checked further down, winds the arc back after the spin.
                if (iSwordSpinState == 20)
                {
                    float MAX_ANIMATION_STEPS_IN_SWORDSPIN = 16f;
                    // Fraction of a full turn for this step; 16 steps complete one revolution, so
                    // counter 4 gives 0.25 (a quarter turn).
                    float f = (iSwordSpinCounter % 16) / MAX_ANIMATION_STEPS_IN_SWORDSPIN;
                    // The modulo makes the last step of the spin land on a full turn. At counter
                    // 16 the fraction is 0, so end_angle starts from 0 again rather than from 2π.
                    float end_angle = MathHelper.TwoPi * f;
                    bool reverse = false;

                    // Without "MirrorSwing" the arc runs one way per facing; with it the same
                    // facings use the mirrored angle formulas and mostly the reversed animation
                    // set.
                    if (!dsoVariables.ContainsKey("MirrorSwing"))
                    {
                        // Facing 3 has no case in this branch, so its arc uses the base angle
                        // unchanged together with the forward animation set.
                        if (xOwner.byAnimationDirection == 0)
                        {
                            end_angle += MathHelper.PiOver2;
                        }
                        else if (xOwner.byAnimationDirection == 1)
                        {
                            end_angle = MathHelper.Pi - end_angle;
                            reverse = true;
                        }
                        else if (xOwner.byAnimationDirection == 2)
                        {
                            // Facing 2 switches the boss to animation 51 on the first spin frame
                            // only; the mirrored branch uses 50 for the same facing.
                            if (iSwordSpinCounter == 1)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(51);
                            }
                            end_angle -= MathHelper.PiOver2;
                        }
                    }
                    else
                    {
                        if (xOwner.byAnimationDirection == 0)
                        {
                            end_angle = MathHelper.PiOver2 - end_angle;
                            reverse = true;
                        }
                        else if (xOwner.byAnimationDirection == 1)
                        {
                            end_angle = MathHelper.Pi + end_angle;
                        }
                        else if (xOwner.byAnimationDirection == 2)
                        {
                            end_angle = -MathHelper.PiOver2 - end_angle;
                            reverse = true;
                            if (iSwordSpinCounter == 1)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(50);
                            }
                        }
                        else if (xOwner.byAnimationDirection == 3)
                        {
                            end_angle = -end_angle;
                            reverse = true;
                        }
                    }

                    // Turns the adjusted angle back into a fraction of a full turn so it can be
                    // mapped onto one of the 12 arc frames.
                    float f2 = end_angle / MathHelper.TwoPi;
                    // Wraps f2 into [0, 1] so negative or over-full angles map onto the same
                    // 12-frame arc strip.
                    for (; f2 < 0; f2 += 1f) ;
                    for (; f2 > 1; f2 -= 1f) ;
                    // Shifts by half a frame (1/24 of a turn) so each of the 12 frames is centred
                    // on its angle; anything below zero clamps to frame 0.
                    f2 -= 1f / 24f;
                    // Example: f2 = 0.5 after the shift gives frame 6; f2 of 11/12 or above clamps
                    // to frame 11.
                    int iFrame = (int)((f2) * 12f);
                    // Worked traces. Facing 1 at counter 4 gives end_angle π − π/2 = π/2, so f2 is
                    // 0.25, then 0.2083 after the shift, and ×12 gives 2.5, which is frame 2;
                    // reverse is set, so animation 42 plays. Facing 2 at counter 4 gives π/2 − π/2
                    // = 0, which goes negative after the shift and clamps to frame 0.
                    if (f2 < 0f)
                    {
                        iFrame = 0;
                    }
                    else if (f2 >= (11f / 12f))
                    {
                        iFrame = 11;
                    }


                    // Reversed spins use the mirrored arc animation set starting at 40 instead of
                    // 10, with the same 12-frame layout.
                    if (!reverse)
                    {
                        // Forward frames map to animations 10 to 21 and reversed ones to 40 to 51.
                        // The wind-back in state 21 relies on these two ranges.
                        xBrandFlyW.xArc.SwitchAnimation((ushort)(10 + iFrame));
                    }
                    else
                    {
                        xBrandFlyW.xArc.SwitchAnimation((ushort)(40 + iFrame));
                    }


                    // First Effect
                    Color col = new Color(122, 243, 69);
                    if (iSwordSpinCounter % 1 == 0)
                    {
                        // The previous blade position is read back from the shared variable table.
                        // The three in-between ghosts are drawn only once a position has been
                        // stored.
                        if (dsoVariables.ContainsKey("PrevPosSword"))
                        {
                            Vector2 v = (Vector2)dsoVariables["PrevPosSword"];
                            int iNumberOfGhostFrames = 3;
                            for (int i = 0; i < iNumberOfGhostFrames; i++)
                            {
                                // Places ghosts at 1/4, 2/4 and 3/4 of the way between the
                                // previous and current blade positions to fill gaps in fast
                                // motion.
                                float f3 = (float)(i + 1) / (iNumberOfGhostFrames + 1);
                                // All ghosts in one frame use the same arc render component and
                                // colour; only their positions differ.
                                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(Vector2.Lerp(v, xBrandFlyW.xArc.xTransform.v2Pos, f3), xBrandFlyW.xArc, col, 0.03f, 0.38f));
                            }
                        }
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, xBrandFlyW.xArc, col, 0.03f, 0.38f));
                    }

                    // Stored after the ghost images so the next frame interpolates from this
                    // frame's blade position; the first frame has no entry and draws a single
                    // ghost.
                    dsoVariables["PrevPosSword"] = xBrandFlyW.xArc.xTransform.v2Pos;

                    float radius = 40f;
                    // The Y factor of 0.65 flattens the circle into an ellipse for the top-down
                    // perspective. This offset is overwritten below once the charge radius is
                    // known.
                    xBrandFlyW.v2CurrentOffsetFromDad = Utility.RadiansToVector2(end_angle) * radius * new Vector2(1f, 0.65f);
                    if (xOwner.byAnimationDirection == 0)
                    {
                        xBrandFlyW.v2CurrentOffsetFromDad.Y += 5f;
                    }

                    // CHARGE!!!
                    float fPercent = Utility.Percent_RealAndragrad(f);
                    float fScaleFactor = 2f;
                    xArtifact_Sword.xRenderComponent.fScale = 1f + fPercent * fScaleFactor;
                    xArtifact_Sword.xRenderComponent.cColor = Color.Lerp(Color.White, Color.Red, fPercent);
                    // Radius grows from 40 up to 80 as the charge percent rises, and the fire
                    // particle count grows from 12 up to 36.
                    radius += 40f * fPercent;
                    int iCount = 12 + (int)(24 * fPercent);
                    // At fPercent 0.5 this spawns 12 + 12 = 24 fire particles this frame. Each is
                    // placed a whole number of pixels, 0 to 19, from the sword's drawn position in
                    // a random direction.
                    for (int i = 0; i < iCount; i++)
                    {
                        Vector2 v2 = xArtifact_Sword.xRenderComponent.xTransform.v2Pos + xArtifact_Sword.xRenderComponent.v2OffsetRenderPos;
                        Vector2 v2_2 = v2 + CAS.RandomInVisual.Next(20) * Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2_2, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_FireImpact, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        sa.xRenderComponent.fVirtualHeight = -100;
                    }


                    // Recomputed with the charged radius; the earlier assignment only seeds the
                    // value used in between.
                    xBrandFlyW.v2CurrentOffsetFromDad = Utility.RadiansToVector2(end_angle) * radius * new Vector2(1f, 0.65f);

                    // Add sword streak
                    if (iSwordSpinCounter == 1)
                    {
                        // The slash streak is built only on the first spin frame. It uses a
                        // texture loaded through the region content manager and the Clamp loop
                        // setting.
                        Animation a = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Sword/MegaSlashEffect"), new Vector2(94f, 162f), 4, 8, 188, 162, 0, 0, 4, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, a));
                        // Shares the boss transform so the slash effect follows the boss while it
                        // plays.
                        sa.xRenderComponent.xTransform = xOwner.xTransform;
                        // Facing 0 gets no rotation; instead it is drawn 20 px lower with a
                        // virtual height of −20.
                        if (xOwner.byAnimationDirection == 0)
                        {
                            sa.xRenderComponent.fVirtualHeight = -20f;
                            sa.xRenderComponent.v2OffsetRenderPos = new Vector2(0, 20);
                        }
                        else
                        {
                            // Rotates the streak a quarter turn per facing index; facing 0 is
                            // handled above with a height and offset instead.
                            sa.xRenderComponent.fRotation = MathHelper.PiOver2 * xOwner.byAnimationDirection;
                            if (xOwner.byAnimationDirection == 1)
                            {
                                sa.xRenderComponent.v2OffsetRenderPos = new Vector2(-20, -16);
                            }
                            else if (xOwner.byAnimationDirection == 2)
                            {
                                sa.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -60);
                            }
                            else if (xOwner.byAnimationDirection == 3)
                            {
                                sa.xRenderComponent.v2OffsetRenderPos = new Vector2(20, -16);
                            }
                        }
                    }


                    // A small lunge forward on step 4, skipped while a passive move target is
                    // already driving the boss.
                    if (iSwordSpinCounter == 4 && v2PassiveTargetPos == Vector2.Zero)
                    {
                        // The push is the unit facing vector times 8. It is applied once, on step
                        // 4, through v2SmoothPush rather than by moving the position directly.
                        xOwner.xTransform.v2SmoothPush = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 8;
                    }

                    // After 16 steps the spin ends: the movement target and speed are reset, the
                    // sword attack phase is dropped and state 21 starts winding the arc back.
                    if (iSwordSpinCounter == MAX_ANIMATION_STEPS_IN_SWORDSPIN)
                    {
                        // Clearing the passive target stops any move still under way. Resetting
                        // the speed modifier undoes the value 3 that Flurry states 12 and 13 set
                        // for their repositioning.
                        v2PassiveTargetPos = Vector2.Zero;
                        fPassiveSpeedMod = 1f;
                        iSwordSpinState = 21;
                        iSwordSpinCounter = 0;
                        dsoVariables.Remove("SwordAP");
                    }
                }

                // State 21 waits 20 frames, then steps the arc animation by one every 3 frames
                // until it reaches 11, which returns the boss to Chillin.
                if (iSwordSpinState == 21 && iSwordSpinCounter > 20)
                {
                    // Stepping starts only after 20 frames in state 21; from then on the arc moves
                    // one step every third frame.
                    if (iSwordSpinCounter % 3 == 0)
                    {
                        // Worked trace from forward frame 17: 18, 19, 20, 21, then 10, then 11,
                        // which ends the spin; from 14 it counts down through 13 and 12 to 11. A
                        // reversed frame such as 46 climbs through 47 and 48 to 49, is switched to
                        // 19, and then follows the forward path through 20, 21, 10 and 11.
                        if (xBrandFlyW.xArc.iActiveAnimation == 10)
                        {
                            xBrandFlyW.xArc.SwitchAnimation(11);
                        }
                        else if (xBrandFlyW.xArc.iActiveAnimation == 21)
                        {
                            xBrandFlyW.xArc.SwitchAnimation(10);
                        }
                        else if (xBrandFlyW.xArc.iActiveAnimation >= 16)
                        {
                            xBrandFlyW.xArc.SwitchAnimation((ushort)(xBrandFlyW.xArc.iActiveAnimation + 1));
                        }
                        else
                        {
                            xBrandFlyW.xArc.SwitchAnimation((ushort)(xBrandFlyW.xArc.iActiveAnimation - 1));
                        }

                        // Animation 49 wraps to 19, moving a reversed arc back into the forward
                        // range so it can count down to 11.
                        if (xBrandFlyW.xArc.iActiveAnimation == 49)
                        {
                            xBrandFlyW.xArc.SwitchAnimation(19);
                        }

                        if (xBrandFlyW.xArc.iActiveAnimation == 11)
                        {
                            // Chillin hands control back to the main state machine on the next
                            // frame. Resetting iCounter makes the idle wait before the next choice
                            // start from zero.
                            enCurrentAction = Action.Chillin;
                            iSwordSpinState = 0;
                            iSwordSpinCounter = 0;
                            iCounter = 0;
                        }
                    }
                }


                // During the cutscene this return skips the main state machine, the idle movement
                // and the artifact updates at the end of the method.
                return;
            }
            #endregion
            #region Main Behaviour
            // An inactive boss still runs the timers, the intro and the cutscene above, but
            // nothing below, including the artifact updates.
            if (!bActive)
            {
                return;
            }
            iTimeSinceLastBubble++;
            if (xPlayerLockedOnto == null)
            {
                // Until a choice locks onto a random player, attacks aim at the local player's
                // entity.
                xPlayerLockedOnto = CAS.LocalPlayer.xEntity;
            }
            if (iBlockChangeInPassiveTargetForClient > 0)
            {
                // Counts down to zero and stops there.
                iBlockChangeInPassiveTargetForClient--;
            }

            // Primarily server might see a difference in that some EffectCenters might have disappeared... good idea to remove those from this list too
            for (int i = 0; i < this.lxActiveIces.Count; i++)
            {
                if (this.lxActiveIces[i].xTopIce.bToBeDestroyed)
                {
                    // RemoveAt(i--) steps the index back, so the element that slides into the
                    // freed slot is checked on the next pass instead of being skipped.
                    this.lxActiveIces.RemoveAt(i--);
                }
            }
            for (int i = 0; i < this.lxActiveFires.Count; i++)
            {
                // Fire entries with no cloud are kept; only a cloud flagged for destruction
                // removes its entry.
                if (this.lxActiveFires[i].xCloud != null)
                {
                    if (this.lxActiveFires[i].xCloud.bToBeDestroyed)
                    {
                        this.lxActiveFires.RemoveAt(i--);
                    }
                }
            }

            // iCounter is advanced once per active frame before any state reads it. A state that
            // set iCounter to 0 on one frame therefore sees 1 on the next, and state 18 and the
            // crown appearance rely on this for their frame-1 actions.
            iCounter++;

            // Move Dad
            #region Movement
            if (v2PassiveTargetPos != Vector2.Zero)
            {
                // Clients that still have delay compensation left take one extra movement step per
                // frame to catch up with the server.
                int iNumberOfIterations = 1;
                // Example: a client with 3 frames of compensation left takes two steps per frame
                // for the next 3 frames, then one step per frame again.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    if (iClientDelayCompensation_MovementOnly > 0)
                    {
                        iClientDelayCompensation_MovementOnly--;
                        iNumberOfIterations += 1;
                    }
                }

                for (int iMovementCount = 0; iMovementCount < iNumberOfIterations; iMovementCount++)
                {
                    Vector2 v = Utility.Normalize(v2PassiveTargetPos - xOwner.xTransform.v2Pos);
                    // Snaps onto the target once within one speed unit and clears it; Vector2.Zero
                    // means "no target".
                    if (Vector2.Distance(v2PassiveTargetPos, xOwner.xTransform.v2Pos) <= 1f * fPassiveSpeedMod)
                    {
                        // With fPassiveSpeedMod at 3, as the Flurry repositioning sets it, the
                        // boss snaps once it is within 3 px; at the default of 1 it snaps within 1
                        // px.
                        xOwner.xTransform.v2Pos = v2PassiveTargetPos;
                        v2PassiveTargetPos = Vector2.Zero;
                    }
                    else
                    {
                        // Speed is 2.5% of the remaining distance scaled by the speed modifier,
                        // but never less than the modifier. Example: 200 px at mod 1 moves 5 px.
                        float f = Math.Max(fPassiveSpeedMod, Vector2.Distance(v2PassiveTargetPos, xOwner.xTransform.v2Pos) * 0.025f * fPassiveSpeedMod);
                        // The step is a fixed share of the remaining distance, so the glide slows
                        // as it closes in. At modifier 3, 200 px away gives a 15 px step, and 40
                        // px away gives max(3, 3) = 3 px.
                        xOwner.xTransform.v2Pos += v * f;
                    }
                }
            }
            else if (iMainState == 0)
            {
                // Idle drift runs only in state 0 while no passive target is set. It uses its own
                // counter rather than iCounter, which many states reset.
                iSubtleMovementCounter++;
                // Different X and Y periods (180 and 170 frames) give a slow drifting idle wander
                // instead of a closed circle.
                float period = 180;
                float x_pos = iSubtleMovementCounter / period;
                float x = (float)Math.Sin(Math.PI * 2 * x_pos);
                period = 170;
                x_pos = iSubtleMovementCounter / period;
                float y = (float)Math.Cos(Math.PI * 2 * x_pos);
                // Each frame adds at most 0.125 px on each axis.
                xOwner.xTransform.v2Pos += new Vector2(x, y) * 0.125f;
            }
            #endregion
            #region Effect Handling

            if (dsoVariables.ContainsKey("CrownVersion"))
            {
                if (!xOwner.bDefeated)
                {
                    // While crowned and not defeated, one particle is spawned every 8 frames, up
                    // to 15 px from the boss in a random direction. It gets the upward vector (0,
                    // −2), is scaled to 0.7 and moves its offset rather than its position. The
                    // crown appearance uses the same recipe for frames 170 to 240.
                    if (iCounter % 8 == 0)
                    {
                        _Effect_MovingAnimated em = Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(
                                xOwner.xTransform.v2Pos
                                    + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 15f,
                                SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall,
                                new Vector2(0, -2),
                                20,
                                4,
                                0.99f
                            ));
                        em.xRenderComponent.fScale = 0.7f;
                        em.bMoveOffsetNotPosition = true;
                    }
                }
            }

            #endregion
            #region Flags
            // Countdown stored in the shared variable table; the movement collider is enabled on
            // the frame it reaches zero.
            if (dsoVariables.ContainsKey("RegisterMoveColliderIn"))
            {
                // The value is unboxed as an int, so it must be stored as one. Example: a stored 3
                // becomes 2, then 1, and the collider is enabled on the third frame, when it
                // reaches 0; a stored 1 enables it on the first frame.
                int i = (int)dsoVariables["RegisterMoveColliderIn"];
                i -= 1;
                if (i == 0)
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                    dsoVariables.Remove("RegisterMoveColliderIn");
                }
                else
                {
                    dsoVariables["RegisterMoveColliderIn"] = i;
                }
            }
            if (dsoVariables.ContainsKey("UntilFireballLeave"))
            {
                // Both keys are read together, so FireballVolleysFired must already be stored as
                // an int whenever UntilFireballLeave is set.
                int iFireball = (int)dsoVariables["FireballVolleysFired"];
                int i = (int)dsoVariables["UntilFireballLeave"];
                // The countdown is decremented before the checks, so a stored value of 29 reaches
                // the charge effect on this same frame.
                dsoVariables["UntilFireballLeave"] = --i;
                // Charge effect plays only before the first volley, 28 frames before the swing.
                if (iFireball == 0 && i == 28)
                {
                    Animation a = new Animation(0, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/FireSwing/Charge"), new Vector2(11f, 11f), 4, 7, 23, 23, 0, 0, 7);
                    SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, a));
                    sa.xRenderComponent.xTransform = xOwner.xTransform;
                    sa.xRenderComponent.v2OffsetRenderPos = new Vector2(-4f, -20f);
                    sa.xRenderComponent.fVirtualHeight = 6f;
                }
                // When the countdown reaches 0 or below, its key is removed, so the swing below
                // runs only once per countdown.
                if (i <= 0)
                {
                    dsoVariables.Remove("UntilFireballLeave");
                    // Alternates between animations 41 and 43 so consecutive volleys swing from
                    // opposite sides; even volleys also flip the swing effect vertically.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.iActiveAnimation != 41 ? 41 : 43));
                    Animation a = new Animation(0, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/FireSwing/Swing"), new Vector2(0, 19f), 4, 6, 46, 39, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    // Example for the line above: from any animation other than 41 the boss
                    // switches to 41, and from 41 it switches to 43. Volleys 0, 2, 4 and so on
                    // draw the swing flipped vertically, and odd volleys draw it unflipped.
                    if (iFireball % 2 == 0)
                    {
                        a.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically;
                    }
                    // The swing effect shares the boss transform, so it follows the boss while it
                    // plays, and it is drawn at the same offset as the charge effect.
                    SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, a));
                    sa.xRenderComponent.xTransform = xOwner.xTransform;
                    sa.xRenderComponent.fVirtualHeight = -4f;
                    sa.xRenderComponent.v2OffsetRenderPos = new Vector2(-4f, -20f);
                }
            }
            #endregion
            #region Miscellaneous
            // Initialize extended variables we use
            if (!dsoVariables.ContainsKey("LastChoices"))
            {
                // The list is stored once and then changed in place through liLastChoices below.
                // Insert and RemoveAt therefore persist across frames without the key being
                // written back.
                dsoVariables["LastChoices"] = new List<int>();
            }
            List<int> liLastChoices = (List<int>)dsoVariables["LastChoices"];
            // A choice made in the last 4 picks cannot be drawn again.
            int iRemember = 4;
            // Choices not allowed while the sword has been thrown; 8 is added to the same list.
            List<int> liInvalidChoicesAfterSwordThrow = new List<int> { 0, 1, 7, 10, 11, 12 };
            liInvalidChoicesAfterSwordThrow.Add(8);
            #endregion

            if (iMainState == 0)
            {
                // Both counters drop by one on every idle frame, not once per choice. While either
                // is positive, the reroll loop below rejects choice 3 or choice 11 respectively.
                iChoicesSinceFireBlade--;
                iChoicesSinceMeteor--;
                // A pending kill waits until the gauntlet, sword spin and amulet bullet are all
                // idle.
                if (bKillWhenIdle)
                {
                    // A pending kill blocks all action choice. The boss keeps idling until the
                    // three artifact states read zero; then Kill runs once and the flag is
                    // cleared.
                    if (iGauntletState == 0 && iSwordSpinState == 0 && iAmuletBulletState == 0)
                    {
                        Kill();
                        bKillWhenIdle = false;
                    }
                }
                else
                {
                    // Only the server or offline game picks actions; clients get the results
                    // through client instructions.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {

                        // Pick animation to correctly face a player
                        #region Animation Direction Switch
                        if (iCounter >= 20 && iAnimationSwitchDelay <= 0 && xOwner.xRenderComponent.iActiveAnimation <= 3)
                        {
                            iAnimationSwitchDelay = 30;
                            WorldActor wa = this.FindTarget(DadBossAI.TargetSearchParameters.Closest, 500f, out float f);
                            if (wa != null)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(wa.xTransform.v2Pos - xOwner.xTransform.v2Pos)));
                            }
                        }
                        #endregion
                        #region Teleports Out From Fires
                        foreach (_EnemySpells_ZhamlaMeteorInstance.Dependencies d in this.lxActiveFires)
                        {
                            // Entries without a cloud are ignored, both in this closeness test and
                            // in the safe-spot check below.
                            if (d.xCloud != null && Vector2.Distance(xOwner.xTransform.v2Pos, d.xCloud.xTransform.v2Pos) <= 20f)
                            {
                                // Tries 30 directions spaced by the given angle at increasing
                                // distances (4 px times the index) and stops at the first spot
                                // inside the arena that is at least 20 px from every fire.
                                int iDir = 30;
                                float radPerDir = 0.77565926f;
                                float iStep = 4f;
                                // Worked distances: i = 0 tests the current position itself, i =
                                // 10 lies 40 px away, and the last try, i = 29, lies 116 px away.
                                // Each try also turns by the fixed angle, so the candidates spiral
                                // outward.
                                for (int i = 0; i < iDir; i++)
                                {
                                    Vector2 v2_dir = Utility.RadiansToVector2(radPerDir * i);
                                    Vector2 v2_target = xOwner.xTransform.v2Pos + v2_dir * iStep * i;
                                    // Check inside arena
                                    if (this.recHomeRectangle.Contains(Utility.Vector2ToPoint(v2_target)))
                                    {
                                        // Check no fire effects
                                        bool bNo = false;
                                        foreach (_EnemySpells_ZhamlaMeteorInstance.Dependencies d2 in this.lxActiveFires)
                                        {
                                            if (d2.xCloud != null)
                                            {
                                                if (Vector2.Distance(v2_target, d2.xCloud.xTransform.v2Pos) < 20f)
                                                {
                                                    bNo = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (!bNo)
                                        {
                                            // The movement code above glides the boss to this
                                            // target, and instruction 23 sends its X and Y to
                                            // clients. If none of the 30 spots passes, the boss
                                            // stays where he is and the check runs again on the
                                            // next frame.
                                            this.v2PassiveTargetPos = v2_target;
                                            SendClientInstruction(23, new float[] { v2_target.X, v2_target.Y });
                                            break;
                                        }
                                    }
                                }

                                // Only the first nearby fire is handled per frame.
                                break;
                            }
                        }
                        #endregion

                        // Choose swings
                        List<int> li = new List<int>();
                        // This list is read only by the debug sequence in the reroll loop, which
                        // walks it in order. Random play ignores it and draws from 0 to 13
                        // directly.
                        li.Add(1);
                        li.Add(4);
                        li.Add(3);
                        li.Add(4);
                        li.Add(8);
                        li.Add(10);
                        li.Add(9);
                        li.Add(11);
                        li.Add(13);
                        li.Add(12);
                        li.Add(2);
                        li.Add(2);
                        li.Add(2);
                        li.Add(2);
                        if (dsoVariables.ContainsKey("CrownVersion"))
                        {
                            li.Remove(100);
                        }

                        // Generic calculation
                        int iCrownAdd = dsoVariables.ContainsKey("CrownVersion") ? 30 : 0;
                        // Wait between actions shrinks with difficulty and in the crowned phase
                        // but never drops below 70 frames. Example: difficulty 2 with the crown
                        // gives 110-20-30 = 60, raised to 70.
                        int iDifficultyFactor = 110 - CAS.DifficultySetting * 10 - iCrownAdd;
                        iDifficultyFactor = Math.Max(70, iDifficultyFactor);
                        // Difficulty 0 adds an opening every 3rd choice and any higher difficulty
                        // every 4th. A choice count of 0 also qualifies.
                        int iOpeningInterval = CAS.DifficultySetting > 0 ? 4 : 3;
                        // Every 3rd choice (4th on higher difficulty) adds a 40-frame opening; the
                        // hook runs only if the boss just came back from an action.
                        if (iNumberOfChoicesDone % iOpeningInterval == 0)
                        {
                            // Example: at difficulty 0 without the crown, the wait is 110 frames
                            // normally and 150 on an opening turn.
                            iDifficultyFactor += 40;
                            if (bBackFromAction)
                            {
                                this.OpeningHook();
                            }
                        }
                        // The flag is cleared on every idle frame. OpeningHook therefore runs at
                        // most once per return from an action, and only if that first idle frame
                        // falls on an opening turn.
                        bBackFromAction = false;

                        // States that leave with iCounter at −60 add 60 frames to this wait. A
                        // quicker reset, which starts the counter at 60, shortens it by 60.
                        if (iCounter >= iDifficultyFactor)
                        {
                            // Important hook, at the exact moment we're terminating boss
                            if (Program.game.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen)
                            {
                                // Switching to state −1 stops all action choice, and the return
                                // also skips the artifact updates on this frame.
                                iMainState = -1;
                                iCounter = 0;
                                SendClientInstruction(24);
                                return;
                            }

                            // Pick Action
                            int iChoiceCount = 14;
                            int iChosen = 0;
                            // Rerolls until a choice passes every rule. With at most 4 remembered
                            // choices and 14 options, some choice always remains available.
                            while (true)
                            {
                                if (CAS.IsDebugFlagSet("papadebug"))
                                {
                                    // The debug index lives in the shared variable table and wraps
                                    // to 0 at the end of the list. A rejected debug pick still
                                    // advances the index, so the loop moves on to the next entry
                                    // instead of retrying the same one.
                                    int debugSeqIndex = 0;
                                    if (dsoVariables.ContainsKey("DebugSequenceIndex"))
                                    {
                                        debugSeqIndex = (int)dsoVariables["DebugSequenceIndex"];
                                    }

                                    if (debugSeqIndex >= li.Count)
                                    {
                                        debugSeqIndex = 0;
                                    }

                                    iChosen = li[debugSeqIndex];
                                    debugSeqIndex += 1;

                                    dsoVariables["DebugSequenceIndex"] = debugSeqIndex;
                                }
                                else
                                {
                                    // The action roll uses the logic random stream, not the visual
                                    // stream used for effects.
                                    iChosen = CAS.RandomInLogic.Next(iChoiceCount);
                                }

                                // Reroll if this choice was made recently
                                if (liLastChoices.Contains(iChosen))
                                {
                                    continue;
                                }

                                // After a sword throw, some choices are not allowed
                                if (bSwordThrown)
                                {
                                    // With the sword thrown, 7 of the 14 choices are blocked: 0,
                                    // 1, 7, 8, 10, 11 and 12.
                                    if (liInvalidChoicesAfterSwordThrow.Contains(iChosen))
                                        continue;
                                }

                                if (iChoicesSinceMeteor > 0)
                                {
                                    if (iChosen == 11)
                                    {
                                        continue;
                                    }
                                }

                                // Acceptance Conditions
                                if (iChoicesSinceFireBlade > 0 && iChosen == 3)
                                {
                                    continue;
                                }

                                break;
                            }

                            // Falls back to the main character when no random player is returned.
                            PlayerView pv = Program.game._Players_GetRandomPlayer(false, CAS.RandomInLogic);
                            if (pv == null)
                            {
                                pv = Program.game.xGameSessionData.xMainCharacter;
                            }

                            this.xPlayerLockedOnto = pv.xEntity;
                            // The chosen player's number on the server is sent as a float in
                            // instruction 8, so clients lock onto the same player.
                            SendClientInstruction(8, new float[] { pv.xEntity.byPlayerNumberOnServer });
                            // LastChoice holds the rolled number, before any substitution by 100
                            // below.
                            dsoVariables["LastChoice"] = iChosen;

                            // Newest choice goes first; the oldest is dropped beyond the memory
                            // size.
                            liLastChoices.Insert(0, iChosen);
                            // Example: with [5, 2, 9, 0] remembered, a new pick of 7 gives [7, 5,
                            // 2, 9], and 0 can be drawn again.
                            if (liLastChoices.Count > iRemember)
                            {
                                liLastChoices.RemoveAt(liLastChoices.Count - 1);
                            }
                            if (!dsoVariables.ContainsKey("CrownVersion"))
                            {
                                // Below half HP (55% on higher difficulty) before the crown phase,
                                // the roll is replaced by action 100; the roll still counts in the
                                // memory list.
                                if (xOwner.xBaseStats.HPAsPercentage <= 0.5f + (CAS.DifficultySetting > 0 ? 0.05f : 0f))
                                {
                                    // ExecuteChoice then receives 100, while LastChoices keeps the
                                    // rolled number. The check runs on every choice, so the
                                    // substitution repeats until CrownVersion is set.
                                    iChosen = 100;
                                }
                            }

                            this.ExecuteChoice(iChosen);
                        }
                    }
                }
            }
            #region General Move Wait
            else if (iMainState == -1)
            {
                // Nothing in this branch leaves state −1; it shows one chat bubble at frame 60 and
                // then idles.
                if (iCounter == 60)
                {
                    this.CreateChatBubbleV2("FinalTower_DadFight_DadGameOver01", false, 70);
                }
            }
            #endregion
            #region Crown Intro
            else if (iMainState == 1)
            {
                // State 1 holds until the sword spin state is back at 0, then drops to idle with a
                // fresh wait.
                if (iSwordSpinState == 0)
                {
                    iMainState = 0;
                    iCounter = 0;
                }
            }
            #endregion
            #region Flurry A
            else if (iMainState == 10)
            {
                // Flurry A timeline: pose at 10 and charge cue at 30. The sword, crown and amulet
                // vanish at 40, 50 and 60, each with a white ghost one frame earlier. The boss
                // leaves a ghost at 69 and moves off-screen at 70, and the snap comes at 100, or
                // at 86 on the second teleport swing.
                int iAddOffset = 0;
                if (dsoVariables.ContainsKey("SecondTeleSwing"))
                {
                    // The second teleport swing fires the snap 14 frames earlier and skips the
                    // miniball windup.
                    iAddOffset = -14;
                }
                

                // A fading ghost of the sword arc is left on each frame from 11 to 39, ending just
                // before the sword vanishes.
                if (iCounter > 10 && iCounter < 40)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, xBrandFlyW.xArc, 0.03f, 0.7f, 0.01f));
                }

                if (iCounter == 10)
                {
                    xOwner.xRenderComponent.SwitchAnimation(10);
                    xArtifact_Gauntlet.xRenderComponent.AsAnimated().SwitchAnimation(10);
                    // Trails, bobbing and speed are switched off so the gauntlet holds still
                    // through the charge. The snap at frame 100 turns trails back on.
                    xGaantletFlyW.bAutoCreateTrails = false;
                    xGaantletFlyW.bBobbing = false;
                    xGaantletFlyW.fSpeedFactor = 0f;
                }

                if (iCounter == 30)
                {
                    CAS.SoundSystem.PlayCue("Dad_QuickTeleportCharge", xOwner.xTransform.v2Pos);
                    Animation a = new Animation(0, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SnapEffect/ChargeTriangle"), new Vector2(25f, 32f), 4, 15, 51, 52, 0, 0, 5);
                    Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xGaantletFlyW.RenderedPosition, a));
                }

                if (iCounter == 39)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, xBrandFlyW.xArc, Color.White, 0.03f, 1f));
                }
                if (iCounter == 40)
                {
                    // Setting alpha to 0 hides the sword. Seven particles burst from it, scaled
                    // 1.0, 0.85 and so on down to 0.1 for the last.
                    xBrandFlyW.xArc.fAlpha = 0f;
                    for (int i = 0; i < 7; i++)
                    {
                        Vector2 vdir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xBrandFlyW.RenderedPosition + vdir * 4, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle, vdir)).xRenderComponent.fScale = 1f - i * 0.15f;
                    }
                }
                if (iCounter == 49)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xCrownFlyW.xArc.xTransform.v2Pos, xCrownFlyW.xArc, Color.White, 0.03f, 1f));
                }
                if (iCounter == 50)
                {
                    xCrownFlyW.xArc.fAlpha = 0f;
                    // The crown burst uses five particles scaled from 1.0 down to 0.4; the amulet
                    // at frame 60 does the same.
                    for (int i = 0; i < 5; i++)
                    {
                        Vector2 vdir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xCrownFlyW.RenderedPosition + vdir * 4, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle, vdir)).xRenderComponent.fScale = 1f - i * 0.15f;
                    }
                }
                if (iCounter == 59)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xAmaletFlyW.xArc.xTransform.v2Pos, xAmaletFlyW.xArc, Color.White, 0.03f, 1f));
                }
                if (iCounter == 60)
                {
                    xAmaletFlyW.xArc.fAlpha = 0f;
                    for (int i = 0; i < 5; i++)
                    {
                        Vector2 vdir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xAmaletFlyW.RenderedPosition + vdir * 4, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle, vdir)).xRenderComponent.fScale = 1f - i * 0.15f;
                    }
                }
                if (iCounter == 69)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 1f));
                }
                if (iCounter == 70)
                {
                    // Artifacts set to match the boss exactly travel with him through the jump
                    // off-screen. Flurry B frees them again at its frame 4.
                    this.xBrandFlyW.bMatchDadMovementsPerfectly = true;
                    this.xAmaletFlyW.bMatchDadMovementsPerfectly = true;
                    this.xCrownFlyW.bMatchDadMovementsPerfectly = true;

                    // Moves the boss off-screen while hidden; the artifacts that match his
                    // movement go with him.
                    xOwner.xTransform.v2Pos = new Vector2(-200, -200);
                    // Clearing the passive target keeps the movement code from pulling the boss
                    // back toward an old target while he is hidden.
                    v2PassiveTargetPos = Vector2.Zero;
                }


                if (iAddOffset == 0)
                {
                    if (iCounter == 86)
                    {
                        // The miniball and the 1 px jitter from 86 to 99 play only on the first
                        // teleport swing; the second one snaps at frame 86 and skips both.
                        Animation a = new Animation(0, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SnapEffect/Miniball"), new Vector2(10f, 10f), 4, 3, 21, 21, 0, 0, 5);
                        Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xGaantletFlyW.RenderedPosition, a));
                    }
                    if (iCounter >= 86 && iCounter < 100)
                    {
                        // Jitters the gauntlet by 1 px, switching side every 4 frames.
                        xArtifact_Gauntlet.xRenderComponent.v2OffsetRenderPos.X = ((iCounter / 4) % 2 == 0) ? -1f : 1f;
                    }
                }

                if (iCounter == 100 + iAddOffset)
                {
                    xOwner.xRenderComponent.SwitchAnimation(11);
                    xArtifact_Gauntlet.xRenderComponent.AsAnimated().SwitchAnimation(11);
                    // The jitter offset is reset to 0 here, so the gauntlet ends centred whichever
                    // jitter frame came last.
                    xArtifact_Gauntlet.xRenderComponent.v2OffsetRenderPos.X = 0;
                    xGaantletFlyW.bAutoCreateTrails = true;

                    Animation a2 = new Animation(0, 0, CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Gauntlet/SnapEffect/Blast"), new Vector2(56, 30), 4, 10, 113, 61, 0, 0, 5);
                    Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xGaantletFlyW.RenderedPosition, a2));

                    // Gauntlet state 1 starts from counter 0. The teleport kind and the target
                    // player are left in the shared table under TeleType and TeleTarget, with kind
                    // 2 here and 3 in Lightning Sword Pierce.
                    iGauntletState = 1;
                    iGauntletCounter = 0;
                    dsoVariables["TeleType"] = 2;
                    dsoVariables["TeleTarget"] = xPlayerLockedOnto;
                }
            }
            #endregion
            #region Flurry B
            else if (iMainState == 11)
            {
                if (iCounter == 4)
                {
                    // Four frames into Flurry B, the artifacts that Flurry A tied to the boss are
                    // freed.
                    xBrandFlyW.bMatchDadMovementsPerfectly = false;
                    xAmaletFlyW.bMatchDadMovementsPerfectly = false;
                    xCrownFlyW.bMatchDadMovementsPerfectly = false;
                }

                // Swing start is delayed by the worst client network delay so clients see the
                // windup; the crown phase and the second teleport swing each take off 10 frames.
                int iForerunner = 40 + this.iWorstNetworkDelay;
                if (dsoVariables.ContainsKey("CrownVersion"))
                {
                    iForerunner -= 10;
                }
                if (dsoVariables.ContainsKey("SecondTeleSwing"))
                {
                    iForerunner -= 10;
                }

                // Example: a worst delay of 6 in the crowned phase on the second teleport swing
                // gives 40 + 6 − 10 − 10 = 26.
                if (iCounter == iForerunner)
                {
                    xGaantletFlyW.bAutoCreateTrails = true;
                    iSwordSpinState = 20;
                    iSwordSpinCounter = 0;
                    // Removing MirrorSwing makes this first swing use the plain arc. State 12 sets
                    // the flag and state 13 removes it again, so the three swings alternate
                    // direction.
                    dsoVariables.Remove("MirrorSwing");

                    xBrandFlyW.fSpeedFactor = 0.5f;
                    AttackPhase ap = new AttackPhase(xArtifact_Sword);
                    // Sword hitbox follows the sword transform; the same attack phase is reused by
                    // states 12 and 13.
                    SphereCollider sc = new SphereCollider(21f, new Vector2(0, 4f) + xArtifact_Sword.xRenderComponent.v2OffsetRenderPos, xArtifact_Sword.xRenderComponent.xTransform, 0, xArtifact_Sword);
                    // The collider points back to the attack phase and the phase lists the
                    // collider, so the two are linked both ways before registration.
                    sc.xAttackPhase = ap;
                    ap.lxCurrentColliders.Add(sc);
                    // The attack and knockback directions are fixed from the facing at this
                    // moment. States 12 and 13 re-register the same phase without changing them.
                    ap.xStats.v2AttackDirectionOverride = ap.xStats.v2KnockbackDirectionOverride = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                    // Damage is copied from the boss's ATK when the phase is created, so later ATK
                    // changes do not reach this phase while it is reused.
                    ap.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    ap.xStats.fKnockBack = 20f;
                    ap.xStats.fKnockBackOnPerfectGuard = 6f;
                    ap.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                    ap.xStats.bDontTriggerPlayerInvincibility = true;
                    ap.xStats.bForceShortStunTime = true;
                    // The Players and Neutrals layers are added to the layers this phase can hit.
                    ap.lenLayers.Add(Collider.ColliderLayers.Players);
                    ap.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    ap.RegisterCurrent();
                    this.dsoVariables["SwordAP"] = ap;
                }
            }
            else if (iMainState == 12)
            {
                int iAddOffset = 12;
                if (dsoVariables.ContainsKey("SecondTeleSwing"))
                {
                    iAddOffset = 4;
                }

                if (iCounter == iAddOffset)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2SmoothPush, xOwner.xRenderComponent));
                    Vector2 v2_temp = -Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                    // Lands 44 px behind the target player along the facing, flattened to 0.6
                    // vertically; the move is skipped if it would be within 30 px.
                    Vector2 v2_target = xPlayerLockedOnto.xTransform.v2Pos + v2_temp * 44f * new Vector2(1f, 0.6f);
                    // Example: facing right, the landing point is 44 px left of the player; facing
                    // down, it is 26.4 px above the player, since the vertical part is scaled by
                    // 0.6. If that point is 30 px or less from the boss, he stays put but still
                    // swings.
                    if (Vector2.Distance(v2_target, xOwner.xTransform.v2Pos) > 30f)
                    {
                        this.SetPassiveTargetPos(v2_target, true, false);
                        // Speed modifier 3 triples both the glide speed and the snap range; the
                        // end of the spin resets it to 1.
                        fPassiveSpeedMod = 3;
                    }

                    AttackPhase ap = (AttackPhase)this.dsoVariables["SwordAP"];
                    // Clearing the hit list lets the reused attack phase hit the same players
                    // again on this swing.
                    ap.lxHitEntities.Clear();
                    ap.RegisterCurrent();

                    // Restarting spin state 20 at counter 0 begins a full 16-step swing, this time
                    // on the mirrored arc.
                    iSwordSpinState = 20;
                    iSwordSpinCounter = 0;
                    dsoVariables["MirrorSwing"] = true;
                }
            }
            else if (iMainState == 13)
            {
                // State 13 always waits 12 frames; unlike state 12, it has no shorter timing for
                // the second teleport swing.
                int iAddOffset = 12;

                if (iCounter == iAddOffset)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2SmoothPush, xOwner.xRenderComponent));
                    Vector2 v2_temp = -Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                    Vector2 v2_target = xPlayerLockedOnto.xTransform.v2Pos + v2_temp * 44f * new Vector2(1f, 0.6f);
                    if (Vector2.Distance(v2_target, xOwner.xTransform.v2Pos) > 30f)
                    {
                        this.SetPassiveTargetPos(v2_target, true, false);
                        fPassiveSpeedMod = 3;
                    }

                    AttackPhase ap = (AttackPhase)this.dsoVariables["SwordAP"];
                    ap.lxHitEntities.Clear();
                    ap.RegisterCurrent();

                    iSwordSpinState = 20;
                    iSwordSpinCounter = 0;
                    // Removing MirrorSwing returns this third swing to the plain arc.
                    dsoVariables.Remove("MirrorSwing");
                }
            }
            #endregion
            #region Bonus Move Wait
            else if (iMainState == 18)
            {
                // On its first frame, state 18 freezes the gauntlet in the same way Flurry A's
                // frame 10 does before handing over.
                if (iCounter == 1)
                {
                    xArtifact_Gauntlet.xRenderComponent.AsAnimated().SwitchAnimation(10);
                    xGaantletFlyW.bAutoCreateTrails = false;
                    xGaantletFlyW.bBobbing = false;
                    xGaantletFlyW.fSpeedFactor = 0f;
                    iMainState = 10;
                    // Jumps into Flurry A at frame 29, skipping its opening and any effects before
                    // frame 30.
                    iCounter = 29;
                }
            }
            #endregion
            #region Back to Idle Wait
            else if (iMainState == 19)
            {
                // Back-to-idle timeline: return animation at 30, artifacts released at 50, idle at
                // 70.
                if (iCounter == 30)
                {
                    xBrandFlyW.v2CurrentOffsetFromDad = new Vector2(20f, 0f);
                    xBrandFlyW.fSpeedFactor = 0.065f;
                    // The ones digit of the current animation picks which return animation plays.
                    int i = (xOwner.xRenderComponent.iActiveAnimation % 10) == 1 ? 1 : 3;
                    // Example: facing 2 with active animation 21 has a ones digit of 1 and
                    // switches to 30 + 20 + 6 = 56; any other ones digit would give 55.
                    if (i == 1)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(30 + 10 * xOwner.byAnimationDirection + 6));
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(30 + 10 * xOwner.byAnimationDirection + 5));
                    }
                }
                if (iCounter == 50)
                {
                    this.SetStickinessInAllFlyWatchers(false);
                }
                if (iCounter == 70)
                {
                    // The sword's follow speed rises from 0.065 back to 0.45 as idle resumes.
                    xBrandFlyW.fSpeedFactor = 0.45f;
                    iMainState = 0;
                    iCounter = 0;
                    if (dsoVariables.ContainsKey("QuickerReset"))
                    {
                        dsoVariables.Remove("QuickerReset");
                        // A quicker reset starts the idle timer at 60 so the next action comes
                        // sooner.
                        iCounter = 60;
                    }
                }
            }
            #endregion
            #region Flame Sword Thrust
            else if (iMainState == 20)
            {
            }
            #endregion
            #region Lightning Sword Pierce
            else if (iMainState == 25)
            {
                // Lightning Sword Pierce timeline: pose at 10, charge cue at 30, orb particles on
                // every frame from 30 on, and at 70 the gauntlet starts with teleport kind 3 aimed
                // at the locked player.
                if (iCounter == 10)
                {
                    xOwner.xRenderComponent.SwitchAnimation(10);
                    xArtifact_Gauntlet.xRenderComponent.AsAnimated().SwitchAnimation(10);
                }

                if (iCounter == 30)
                {
                    CAS.SoundSystem.PlayCue("Dad_IceNovaCharge", xGaantletFlyW.RenderedPosition);
                }

                // Nothing in this branch leaves state 25, so these particles keep coming for as
                // long as the state lasts.
                if (iCounter >= 30)
                {
                    Vector2 vdir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xGaantletFlyW.RenderedPosition - vdir * 20, SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, vdir));
                }

                if (iCounter == 70)
                {
                    xOwner.xRenderComponent.SwitchAnimation(11);
                    xArtifact_Gauntlet.xRenderComponent.AsAnimated().SwitchAnimation(11);
                    iGauntletState = 1;
                    iGauntletCounter = 0;
                    dsoVariables["TeleType"] = 3;
                    dsoVariables["TeleTarget"] = this.xPlayerLockedOnto;
                }
            }
            #endregion
            #region Action Enter: Ice Nova Part 1
            else if (iMainState == 26)
            {
                if (iCounter == 4)
                {
                    // At frame 4 a red warning circle of radius 75 is placed at the boss's current
                    // position.
                    SphereCollider sc2 = new SphereCollider(75f, xOwner.xTransform.v2Pos, 0, xOwner);
                    Program.game._EntityMaster_AddWatcher(new ArbitraryHitboxWarningIndicatorEffectWatcher(sc2, Color.Red, 0, 4f, 0.4f, 8f, 5, 0.15f, 8f, RenderMaster.SubRenderLayer.ShadowLayer), true);
                }
                if (iCounter == 14)
                {
                    // At 14 the gauntlet moves 30 px to the side at half speed. At 28 the Ice Nova
                    // charge begins and every artifact is released from the boss.
                    xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(30, 0);
                    xGaantletFlyW.fSpeedFactor = 0.5f;
                }
                else if (iCounter == 28)
                {
                    dsoVariables["MagicChoice"] = "IceNova";
                    iGauntletState = 40; // Start charging Ice Nova from this frame
                    iGauntletCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(21);
                    SetStickinessInAllFlyWatchers(false);
                }

                if (dsoVariables.ContainsKey("CrownVersion"))
                {
                    // In the crowned phase, frame 10 draws eight throw indicators just above the
                    // boss and stores their directions under SpikeDirs.
                    if (iCounter == 10)
                    {
                        List<Vector2> li = new List<Vector2>();
                        float radMax = 8f;
                        float radEach = MathHelper.TwoPi / (float)radMax;
                        // Requires "NovaSpikeStartDir" to be set before the crown phase enters
                        // this state; 8 spikes are spread 45 degrees apart.
                        Vector2 v2_start_dir = (Vector2)dsoVariables["NovaSpikeStartDir"];
                        for (int i = 0; i < (int)radMax; i++)
                        {
                            CreateThrowIndicatorEffect(xOwner.xTransform.v2Pos - new Vector2(0, 15f), v2_start_dir);
                            li.Add(v2_start_dir);
                            // Each direction is a quarter of π from the previous one, so the eight
                            // spikes cover a full circle.
                            v2_start_dir = Utility.RotateDirectionVector(v2_start_dir, radEach);
                        }
                        dsoVariables["SpikeDirs"] = li;
                    }
                }
            }
            #region Action Sub: Ice Nova Part 2
            else if (iMainState == 27)
            {
                // Part 2 replays the charge: the cue on frame 1, then particles on each frame up
                // to 30.
                if (iCounter == 1)
                {
                    CAS.SoundSystem.PlayCue("Dad_IceNovaCharge", xGaantletFlyW.RenderedPosition);
                }

                if (iCounter <= 30)
                {
                    Vector2 vdir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xGaantletFlyW.RenderedPosition - vdir * 20, SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, vdir));
                }

                if (iCounter == 50)
                {
                    // Loops back into Ice Nova part 1 at frame 0.
                    iMainState = 26;
                    iCounter = 0;
                }
            }
            #endregion
            #endregion
            #region Action Eff: Fire Sword Thrust
            else if (iMainState >= 30 && iMainState <= 39)
            {
            }
            #endregion
            #region Action Eff: Ice Nova
            else if (iMainState == 40)
            {
            }
            else if (iMainState == 50)
            {
                // First stage of the lightning blade throw. Charge cue at 1, yellow ghosts of the
                // gauntlet and sword through frame 8, and sword animation 128 at 8. The sword is
                // hidden at 20, the gauntlet plays 41 and 42 at 20 and 40, and air particles run
                // from 30 until the aim at 100.
                if (iCounter == 1)
                {
                    CAS.SoundSystem.PlayCue("Dad_LightningBladeCharge", xBrandFlyW.RenderedPosition);
                }
                if (iCounter <= 8)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xGaantletFlyW.xArc.xTransform.v2Pos, 
                        xGaantletFlyW.xArc, Color.Yellow, 0.03f, 0.7f));
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, 
                        xBrandFlyW.xArc, Color.Yellow, 0.03f, 0.7f));
                }
                if (iCounter >= 30)
                {
                    Vector2 vdir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xGaantletFlyW.RenderedPosition - vdir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Air, vdir));
                }

                if (iCounter == 8)
                {
                    xBrandFlyW.xArc.SwitchAnimation(128);
                }
                if (iCounter == 20)
                {
                    xBrandFlyW.xArc.fAlpha = 0f;
                    xGaantletFlyW.xArc.SwitchAnimation(41);
                }
                if (iCounter == 40)
                {
                    xBrandFlyW.xArc.fAlpha = 0f;
                    xGaantletFlyW.xArc.SwitchAnimation(42);
                }
                // Server picks the throw aim and tells clients; clients follow through instruction
                // 11.
                if (iCounter == 100 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The aim is taken on the server or offline, and state 55 starts counting from
                    // 0 on the next frame.
                    iMainState = 55;
                    iCounter = 0;

                    // New ideology: Direction supposed to diverge towards player
                    Vector2 v2_brand_pos = xBrandFlyW.xArc.xTransform.v2Pos + xBrandFlyW.xArc.v2OffsetRenderPos;
                    Vector2 v2_temp2 = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - v2_brand_pos);

                    // Bends the aim halfway toward the diagonal of the quadrant holding the
                    // player, so the throw always goes roughly diagonally.
                    if (v2_temp2.X >= 0 && v2_temp2.Y >= 0)
                    {
                        v2_temp2 = (Utility.Normalize(new Vector2(1f, 1f)) + v2_temp2) / 2f;
                    }
                    else if (v2_temp2.X >= 0 && v2_temp2.Y < 0)
                    {
                        v2_temp2 = (Utility.Normalize(new Vector2(1f, -1f)) + v2_temp2) / 2f;
                    }
                    else if (v2_temp2.X < 0 && v2_temp2.Y < 0)
                    {
                        v2_temp2 = (Utility.Normalize(new Vector2(-1f, -1f)) + v2_temp2) / 2f;
                    }
                    else
                    {
                        v2_temp2 = (Utility.Normalize(new Vector2(-1f, 1f)) + v2_temp2) / 2f;
                    }

                    // Example: a player straight to the right gives (1, 0), which falls in the X ≥
                    // 0, Y ≥ 0 case and becomes ((0.707, 0.707) + (1, 0)) / 2 = (0.854, 0.354).
                    // The average is not normalised again, so its length is about 0.92.
                    CreateThrowIndicatorEffect(v2_brand_pos, v2_temp2);

                    xOwner.xRenderComponent.SwitchAnimation(21);
                    xGaantletFlyW.xArc.SwitchAnimation(43);
                    xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-20f, 0);
                    xGaantletFlyW.fSpeedFactor = 0.1f;
                    xBrandFlyW.xArc.fAlpha = 1f;
                    // The sword is shown again with animation 125, while the gauntlet switches to
                    // 43 and moves to the other side at a slow follow speed.
                    xBrandFlyW.xArc.SwitchAnimation(125);

                    dsoVariables["BrandAim"] = v2_temp2;
                    // Instruction 11 carries four floats: the aim and the sword's transform
                    // position.
                    SendClientInstruction(11, new float[] { v2_temp2.X, v2_temp2.Y, xBrandFlyW.xArc.xTransform.v2Pos.X, xBrandFlyW.xArc.xTransform.v2Pos.Y});
                }
            }
            else if (iMainState == 51)
            {
                // States 51, 81 and 91 share one recovery timeline. The gauntlet goes back to its
                // default offset at frame 40, and at 120 the boss returns to idle with the extra
                // 60-frame wait.
                if (iCounter == 40)
                {
                    xGaantletFlyW.fSpeedFactor = 0.05f;
                    xGaantletFlyW.v2CurrentOffsetFromDad = xGaantletFlyW.v2DefaultOffset;
                    xGaantletFlyW.xArc.SwitchAnimation(44);
                }
                if (iCounter == 120)
                {
                    iMainState = 0;
                    // A negative counter adds 60 extra idle frames before the next choice.
                    iCounter = -60;
                }
            }
            else if (iMainState == 55)
            {
                if (iCounter == 10)
                {
                    // After 10 frames the throw starts: spin state 30 and bSwordThrown set, which
                    // blocks seven choices for as long as it stays set.
                    iMainState = 51;
                    iCounter = 0;
                    iSwordSpinState = 30;
                    iSwordSpinCounter = 0;
                    bSwordThrown = true;

                    // Compensate with matching client frame delay
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Client skips up to 8 frames of its delay to line the throw up with the
                        // server.
                        iClientDelayToCover_Sword = Math.Min(CAS.ClientDelayInFrames, 8);
                    }
                }
            }
            #endregion
            #region Action Eff: Blade Flash Freeze
            else if (iMainState == 60 || iMainState == 70)
            {
            }
            else if (iMainState == 80)
            {
                // Same stage as state 50 with ice colouring and sword animation 118. Here, though,
                // the server aims straight at the player, and the client waits for the direction
                // before going on.
                if (iCounter == 1)
                {
                    CAS.SoundSystem.PlayCue("Dad_LightningBladeCharge", xBrandFlyW.RenderedPosition);
                }
                if (iCounter <= 8)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xGaantletFlyW.xArc.xTransform.v2Pos, 
                        xGaantletFlyW.xArc, Color.LightBlue, 0.03f, 0.7f));
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, 
                        xBrandFlyW.xArc, Color.LightBlue, 0.03f, 0.7f));
                }
                if (iCounter >= 30)
                {
                    Vector2 vdir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xGaantletFlyW.RenderedPosition - vdir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice, vdir));
                }

                if (iCounter == 8)
                {
                    xBrandFlyW.xArc.SwitchAnimation(118);
                }
                if (iCounter == 20)
                {
                    xBrandFlyW.xArc.fAlpha = 0f;
                    xGaantletFlyW.xArc.SwitchAnimation(41);
                }
                if (iCounter == 40)
                {
                    xBrandFlyW.xArc.fAlpha = 0f;
                    xGaantletFlyW.xArc.SwitchAnimation(42);
                }
                if (iCounter == 100 && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // Client holds at frame 99 until the server's throw direction arrives.
                    if (!dsoVariables.ContainsKey("GotSwordThrowDir"))
                    {
                        // The decrement is undone by the next frame's increment, so the counter
                        // stays at 100 and both the aim and the frame-110 throw wait. The cue at
                        // 92 has already played by then.
                        iCounter--;
                    }
                }
                if (iCounter == 100 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Vector2 v2_a = xBrandFlyW.xArc.xTransform.v2Pos;
                    Vector2 v2_b = xPlayerLockedOnto.xTransform.v2Pos;
                    Vector2 v2_dir = Utility.Normalize(v2_b - v2_a);
                    float f_max_distance = 120f;
                    // Example: a player 50 px from the boss gives a ray reaching up to 70 px past
                    // the player along the throw direction, stopping before any static obstacle.
                    // For a player 120 px or more away, the player's position is the endpoint
                    // unchanged.
                    float f_min_distance = Vector2.Distance(xOwner.xTransform.v2Pos, v2_b);
                    // When the player is closer to the boss than 120 px, the endpoint is extended
                    // past the player up to the first static obstacle.
                    if (f_min_distance < f_max_distance)
                    {
                        v2_b = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2_b, v2_b + v2_dir * (f_max_distance - f_min_distance));
                    }

                    // Keep inside wellknown content width
                    Rectangle r = recHomeRectangle;
                    // Shrinks the arena by 80 px on each side horizontally and 60 px vertically,
                    // then clamps the endpoint inside.
                    r.Inflate(-80, -60);
                    // Example: an arena 640 px wide becomes 480 px wide after the inflate. An
                    // endpoint outside it is pulled to the nearest edge of that inner box on each
                    // axis.
                    if (!r.Contains(Utility.Vector2ToPoint(v2_b)))
                    {
                        v2_b.X = MathHelper.Clamp(v2_b.X, r.Left, r.Right);
                        v2_b.Y = MathHelper.Clamp(v2_b.Y, r.Top, r.Bottom);
                    }

                    // The indicator is drawn from the sword's rendered position along the
                    // direction computed before the clamp.
                    CreateThrowIndicatorEffect(xBrandFlyW.RenderedPosition, v2_dir);

                    {
                        // Update Flash Freeze
                        xOwner.xRenderComponent.SwitchAnimation(21);
                        xGaantletFlyW.xArc.SwitchAnimation(43);
                        xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-20f, 0);
                        xGaantletFlyW.fSpeedFactor = 0.1f;
                        xBrandFlyW.xArc.fAlpha = 1f;
                        xBrandFlyW.xArc.SwitchAnimation(115);

                        // Flash Freeze Aim
                        dsoVariables["BrandAim"] = v2_dir;
                        dsoVariables["BrandOrigin"] = v2_a;
                        dsoVariables["BrandTarget"] = v2_b;
                        // Instruction 16 sends four floats: the sword origin and the clamped
                        // endpoint.
                        SendClientInstruction(16, new float[] { v2_a.X, v2_a.Y, v2_b.X, v2_b.Y });
                    }

                }
                // The throw cue plays at frame 92, before the aim at 100, as an interface cue with
                // no position.
                if (iCounter == 92)
                {
                    CAS.SoundSystem.PlayInterfaceCue("Dad_IceBladeThrow");
                }
                if (iCounter == 110)
                {
                    // At 110 the throw starts with spin state 40 and bSwordThrown set. On a
                    // client, frame 110 is reached only after the direction has arrived.
                    iMainState = 81;
                    iCounter = 0;
                    iSwordSpinState = 40;
                    iSwordSpinCounter = 0;
                    bSwordThrown = true;
                }
            }
            else if (iMainState == 81)
            {

                if (iCounter == 40)
                {
                    xGaantletFlyW.fSpeedFactor = 0.05f;
                    xGaantletFlyW.v2CurrentOffsetFromDad = xGaantletFlyW.v2DefaultOffset;
                    xGaantletFlyW.xArc.SwitchAnimation(44);
                }
                if (iCounter == 120)
                {
                    iMainState = 0;
                    iCounter = -60;
                }
            }
            else if (iMainState == 90)
            {
                // Fire version of the throw: red ghosts, fire particles from 30, and a charge cue
                // at frame 8 tied to the sword transform along with sword animation 108. The aim
                // comes at 100 with instruction 17, and spin state 50 starts at 110.
                if (iCounter <= 8)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xGaantletFlyW.xArc.xTransform.v2Pos, 
                        xGaantletFlyW.xArc, Color.Red, 0.03f, 0.7f));
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBrandFlyW.xArc.xTransform.v2Pos, 
                        xBrandFlyW.xArc, Color.Red, 0.03f, 0.7f));
                }
                if (iCounter >= 30)
                {
                    Vector2 vdir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xGaantletFlyW.RenderedPosition - vdir * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire, vdir));
                }

                if (iCounter == 8)
                {
                    CAS.SoundSystem.PlayCue("Dad_FireBladeCharge", xBrandFlyW.xArc.xTransform);
                    xBrandFlyW.xArc.SwitchAnimation(108);
                }
                if (iCounter == 20)
                {
                    xBrandFlyW.xArc.fAlpha = 0f;
                    xGaantletFlyW.xArc.SwitchAnimation(41);
                }
                if (iCounter == 40)
                {
                    xBrandFlyW.xArc.fAlpha = 0f;
                    xGaantletFlyW.xArc.SwitchAnimation(42);
                }
                if (iCounter == 100 && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // Same client hold as the ice throw: frame 100 repeats until GotSwordThrowDir
                    // is set.
                    if (!dsoVariables.ContainsKey("GotSwordThrowDir"))
                    {
                        iCounter--;
                    }
                }
                if (iCounter == 100 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Vector2 v2_a = xBrandFlyW.xArc.xTransform.v2Pos;
                    Vector2 v2_b = xPlayerLockedOnto.xTransform.v2Pos;
                    Vector2 v2_dir = Utility.Normalize(v2_b - v2_a);
                    float f_max_distance = 120f;
                    float f_min_distance = Vector2.Distance(xOwner.xTransform.v2Pos, v2_b);
                    if (f_min_distance < f_max_distance)
                    {
                        v2_b = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2_b, v2_b + v2_dir * (f_max_distance - f_min_distance));
                    }

                    // Keep inside wellknown content width
                    Rectangle r = recHomeRectangle;
                    r.Inflate(-80, -60);
                    if (!r.Contains(Utility.Vector2ToPoint(v2_b)))
                    {
                        v2_b.X = MathHelper.Clamp(v2_b.X, r.Left, r.Right);
                        v2_b.Y = MathHelper.Clamp(v2_b.Y, r.Top, r.Bottom);
                    }

                    CreateThrowIndicatorEffect(xBrandFlyW.RenderedPosition, v2_dir);

                    {
                        xOwner.xRenderComponent.SwitchAnimation(21);
                        xGaantletFlyW.xArc.SwitchAnimation(43);
                        xGaantletFlyW.v2CurrentOffsetFromDad = new Vector2(-20f, 0);
                        xGaantletFlyW.fSpeedFactor = 0.1f;
                        xBrandFlyW.xArc.fAlpha = 1f;
                        xBrandFlyW.xArc.SwitchAnimation(105);

                        dsoVariables["BrandAim"] = v2_dir;
                        dsoVariables["BrandOrigin"] = v2_a;
                        dsoVariables["BrandTarget"] = v2_b;
                        SendClientInstruction(17, new float[] { v2_a.X, v2_a.Y, v2_b.X, v2_b.Y });
                    }
                }
                if (iCounter == 110)
                {
                    iMainState = 91;
                    iCounter = 0;
                    iSwordSpinState = 50;
                    iSwordSpinCounter = 0;
                    bSwordThrown = true;
                }
            }
            else if (iMainState == 91)
            {
                if (iCounter == 40)
                {
                    xGaantletFlyW.fSpeedFactor = 0.05f;
                    xGaantletFlyW.v2CurrentOffsetFromDad = xGaantletFlyW.v2DefaultOffset;
                    xGaantletFlyW.xArc.SwitchAnimation(44);
                }
                if (iCounter == 120)
                {
                    iMainState = 0;
                    iCounter = -60;
                }
            }
            else if (iMainState == 100)
            {
                // Choice 100 draws green ghosts of the gauntlet for frames 1 to 10. At 60 the
                // blade loop cue starts and the server takes its aim.
                if (iCounter <= 10)
                {
                    Color col = new Color(122, 243, 69);
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xGaantletFlyW.xArc.xTransform.v2Pos, 
                        xGaantletFlyW.xArc, col, 0.03f, 0.7f));
                }
                int iSet = 60;
                if (iCounter == iSet)
                {
                    xBrandFlyW.xArc.SwitchAnimation(5);
                    cueNormalBladeLoop = CAS.SoundSystem.PlayCue("Dad_SwordSpinLoop", xBrandFlyW.xArc.xTransform);

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Vector2 v2_a = xBrandFlyW.xArc.xTransform.v2Pos;
                        Vector2 v2_b = xPlayerLockedOnto.xTransform.v2Pos;
                        Vector2 v2_dir = Utility.Normalize(v2_b - v2_a);
                        // The reach here is 150 px instead of 120, and the endpoint is not clamped
                        // to the arena.
                        float f_max_distance = 150f;
                        float f_min_distance = Vector2.Distance(xOwner.xTransform.v2Pos, v2_b);
                        if (f_min_distance < f_max_distance)
                        {
                            v2_b = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2_b, v2_b + v2_dir * (f_max_distance - f_min_distance));
                        }

                        CreateThrowIndicatorEffect(xBrandFlyW.RenderedPosition, v2_dir);

                        dsoVariables["BrandAim"] = v2_dir;
                        dsoVariables["BrandOrigin"] = v2_a;
                        dsoVariables["BrandTarget"] = v2_b;
                        // Instruction 6 sends the origin and endpoint plus a fifth value of 1.
                        SendClientInstruction(6, new float[] { v2_a.X, v2_a.Y, v2_b.X, v2_b.Y, 1f });
                    }
                }
                int iThrow = 110;
                // Client waits at frame 109 until the brand aim is received.
                if (iCounter == iThrow && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && !dsoVariables.ContainsKey("GotBrandAim"))
                {
                    iCounter--;
                }
                // The >= test lets the server move on at 110, while a client without GotBrandAim
                // is held back to 109 by the step above.
                if (iCounter >= iThrow)
                {
                    iMainState = 101;
                    iCounter = 0;
                    iSwordSpinState = 60;
                    iSwordSpinCounter = 0;
                    bSwordThrown = true;
                }
            }
            else if (iMainState == 101)
            {
                // State 101 returns to idle after 60 frames with iCounter at 0, so no extra wait
                // is added.
                if (iCounter == 60)
                {
                    iMainState = 0;
                    iCounter = 0;
                }
            }
            #endregion
            #region Action Eff: Papa Crown Appearance
            else if (iMainState == 110)
            {
                // Crown appearance timeline: crown animation 1 at 1, boss animation 71 at 40,
                // elemental particles from 30 to 110 and crown jitter from 30 to 150. Then bagman
                // instruction 11 and animations 72 and 2 at 150, the spin effect at 162, the spin
                // speed-up from 180, the darkness fade and crowned flag at 240, and the settle at
                // 270.
                if (iCounter < 27)
                {
                    // Raises damage numbers 1 px per frame for 27 frames; state 111 lowers them by
                    // the same 27 px.
                    xOwner.v2DamageNumberPosOffset.Y -= 1;
                }
                if (iCounter == 1)
                {
                    xCrownFlyW.xArc.SwitchAnimation(1);
                }
                if (iCounter == 40)
                {
                    xOwner.xRenderComponent.SwitchAnimation(71);
                }
                if (iCounter >= 30 && iCounter <= 150)
                {
                    if (iCounter <= 110)
                    {
                        Vector2 vdir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        Vector2 vOffsetEff = new Vector2(0, -4);
                        // Even frames spawn fire and ice particles and odd frames air and earth;
                        // each pair starts 20 and 30 px out.
                        if (iCounter % 2 == 0)
                        {
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xCrownFlyW.RenderedPosition + vOffsetEff - vdir * 20f, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire, vdir));
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xCrownFlyW.RenderedPosition + vOffsetEff - vdir * 30f, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice, vdir));
                        }
                        else
                        {
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xCrownFlyW.RenderedPosition + vOffsetEff - vdir * 20f, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Air, vdir));
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xCrownFlyW.RenderedPosition + vOffsetEff - vdir * 30f, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Earth, vdir));
                        }
                    }

                    // The jitter keeps running until frame 150, where the offset is reset to 0.
                    xCrownFlyW.xArc.v2OffsetRenderPos.X = ((iCounter / 4) % 2 == 0) ? -1f : 1f;
                }

                if (iCounter == 150)
                {
                    EndGame_ZhamlaTombBagman xBman = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaTombBagman>();
                    if (xBman != null)
                    {
                        // The bagman is looked up each time and is only instructed if one exists.
                        xBman.OnInstruction(11, new float[0]);
                    }
                    xCrownFlyW.xArc.v2OffsetRenderPos.X = 0;
                    xOwner.xRenderComponent.SwitchAnimation(72);
                    xCrownFlyW.xArc.SwitchAnimation(2);
                }
                else if (iCounter == 162)
                {
                    Animation a = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/StartingTon/Papa New/Boss/Crown/Spin"), new Vector2(24f, 40f), 4, 26, 48, 55, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetAfterImage, 22f))
                        );
                    Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xCrownFlyW.RenderedPosition, a));
                }
                float y = 3f;
                if (iCounter == 180)
                {
                    xCrownFlyW.xArc.SwitchAnimation(3);
                }
                else if (iCounter >= 180 && iCounter <= 240)
                {
                    int ix = iCounter - 180;
                    int it = 60;
                    // Crown spin speeds up from 1x to 3x over 60 frames, then eases back to 1x
                    // over 30 frames.
                    xCrownFlyW.xArc.fAnimationTimeWarp = MathHelper.Lerp(1f, y, ix / (float)it);
                }
                else if (iCounter >= 240 && iCounter <= 270)
                {
                    int ix = iCounter - 240;
                    int it = 30;
                    // Example: at frame 255, ix is 15 and the warp is Lerp(3, 1, 0.5) = 2. Frame
                    // 240 itself falls in the range above and gets the peak of 3.
                    xCrownFlyW.xArc.fAnimationTimeWarp = MathHelper.Lerp(y, 1f, ix / (float)it);
                }

                if (iCounter >= 170 && iCounter <= 240)
                {
                    _Effect_MovingAnimated em = Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(
                                xOwner.xTransform.v2Pos
                                    + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 15f,
                                SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall,
                                new Vector2(0, -2),
                                20,
                                4,
                                0.99f
                            ));
                    em.xRenderComponent.fScale = 0.7f;
                    em.bMoveOffsetNotPosition = true;
                }

                if (iCounter == 240)
                {
                    xOwner.xRenderComponent.SwitchAnimation(75);
                    // CrownDarkness must already hold a RectangleRenderComponent. It fades from
                    // its current alpha to 0 over 30 frames and is unregistered at 270.
                    RectangleRenderComponent rec = (RectangleRenderComponent)dsoVariables["CrownDarkness"];
                    Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rec, 30, rec.fAlpha, 0f));
                    // From here the crown phase flag changes action choice, timings and effects.
                    dsoVariables["CrownVersion"] = true;
                }
                if (iCounter == 270)
                {
                    xAmaletFlyW.v2CurrentOffsetFromDad = xAmaletFlyW.v2DefaultOffset;

                    xCrownFlyW.v2CurrentOffsetFromDad = xCrownFlyW.v2DefaultOffset;
                    // The crown's follow speed is halved and it starts bobbing again.
                    xCrownFlyW.fSpeedFactor /= 2f;
                    xCrownFlyW.bBobbing = true;

                    RectangleRenderComponent rec = (RectangleRenderComponent)dsoVariables["CrownDarkness"];
                    rec.Unregister();

                    // Death immunity is lifted here, together with a DEF multiplier of 4.5 and,
                    // further down, an ATK multiplier of 1.15.
                    xOwner.xBaseStats.bDeathImmune = false;
                    xOwner.xBaseStats.fBaseDEFMultiplier = 4.5f;
                    // Lowers the virtual height of the crown, the boss and every player by 1000;
                    // this is a layering shift for the scene, not a position change.
                    xCrownFlyW.xArc.fVirtualHeight -= 1000;
                    xOwner.xRenderComponent.fVirtualHeight -= 1000;
                    foreach (PlayerView pv in Program.game.dixPlayers.Values)
                    {
                        pv.xEntity.xRenderComponent.fVirtualHeight -= 1000;
                    }

                    iMainState = 111;
                    iCounter = 0;

                    xOwner.xBaseStats.SetATKMultiplierByFloat(1.15f);
                }
            }
            else if (iMainState == 111)
            {
                // Once the crown's spin animation shows frame 7, it switches to animation 5.
                if (xCrownFlyW.xArc.iActiveAnimation == 3 && xCrownFlyW.xArc.GetCurrentAnimation().iRenderedFrame == 7)
                {
                    xCrownFlyW.xArc.SwitchAnimation(5);
                }
                if (iCounter < 27)
                {
                    xOwner.v2DamageNumberPosOffset.Y += 1;
                }
                if (iCounter == 30)
                {
                    iMainState = 0;
                    iCounter = 0;
                }
            }
            #endregion

            if (iMainState == 1001 || iMainState == 1002)
            {
                if (iCounter % 4 == 0)
                {
                    // Every 4 frames each artifact gets a small random tilt. −0.1 × 0.2 × r for r
                    // in [0, 1) lies between −0.02 and 0 radians, and the sword gets half of that.
                    xArtifact_Amulet.xRenderComponent.fRotation = -0.1f * (0.2f * (float)CAS.RandomInVisual.NextDouble());
                    xArtifact_Crown.xRenderComponent.fRotation = -0.1f * (0.2f * (float)CAS.RandomInVisual.NextDouble());
                    xArtifact_Gauntlet.xRenderComponent.fRotation = -0.1f * (0.2f * (float)CAS.RandomInVisual.NextDouble());
                    xArtifact_Sword.xRenderComponent.fRotation = -0.1f * (0.2f * (float)CAS.RandomInVisual.NextDouble()) * 0.5f;
                }
            }

            #region Action Eff: Idle -> Death
            if (iMainState == 1000)
            {
                // The random shake fades to zero over the first 30 frames.
                float fShake = Math.Min(1f, iCounter / 30f);
                // Example: at frame 15 fShake is 0.5, so the boss moves 1.5 × v2RandMoveDir that
                // frame; from frame 30 on he no longer moves this way.
                xOwner.xTransform.v2Pos += v2RandMoveDir * 3f * (1f - fShake);
                if (iCounter == 1)
                {
                    EndGame_ZhamlaTombBagman xBman = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaTombBagman>();
                    if (xBman != null)
                    {
                        xBman.OnInstruction(11, new float[0]);
                    }

                    xDadFloatW.bMoveOffset = false;

                    // Reset animations
                    xOwner.xRenderComponent.SwitchAnimation(1020);

                    // The artifacts are pulled in to 80% of their default offsets, slowed to a
                    // follow speed of 0.06, and stop bobbing.
                    xAmaletFlyW.v2CurrentOffsetFromDad = xAmaletFlyW.v2DefaultOffset * 0.8f;
                    xBrandFlyW.v2CurrentOffsetFromDad = xBrandFlyW.v2DefaultOffset * 0.8f;
                    xCrownFlyW.v2CurrentOffsetFromDad = xCrownFlyW.v2DefaultOffset * 0.8f;
                    xGaantletFlyW.v2CurrentOffsetFromDad = xGaantletFlyW.v2DefaultOffset * 0.8f;
                    xGaantletFlyW.fSpeedFactor = xCrownFlyW.fSpeedFactor = xBrandFlyW.fSpeedFactor = xAmaletFlyW.fSpeedFactor = 0.06f;
                    xGaantletFlyW.bBobbing = xCrownFlyW.bBobbing = xBrandFlyW.bBobbing = xAmaletFlyW.bBobbing = false;

                    CreateChatBubbleV2("FinalTower_DadFight_DadDefeated01", false, 0);
                    SoundSystem.CueWrapper cw = CAS.SoundSystem.PlayTrackableInterfaceCue("DadDefeated");
                    // The defeat cue is made pausable only if the sound system returned one.
                    if (cw != null)
                    {
                        CAS.SoundSystem.RegisterAsPausable(cw);
                    }
                }
                if (xOwner.xRenderComponent.v2OffsetRenderPos.Y < 0f)
                {
                    // The boss's float offset rises toward 0 by 0.25 px per frame and stops once
                    // it is no longer negative.
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += 0.25f;
                }

                // Lightning interval shrinks from 20 frames by one every 10 frames; at frame 200
                // the interval would reach zero and the modulo would divide by zero.
                int iStep = 20 - (iCounter / 10);
                // State 1000 ends at frame 80, when the step is 20 − 8 = 12. Traced through frames
                // 1 to 80, the condition holds only at 19, 34, 48 and 78.
                if (iCounter % iStep == 0)
                {
                    float length = 0.25f + iGauntletCounter / 200f;
                    bool fromAnywhere = false;
                    // Each lightning runs from the boss to the gauntlet's rendered position.
                    _Spells_ChainLightningInstance.SimulateEffect(
                        xOwner.xTransform.v2Pos, xGaantletFlyW.RenderedPosition,
                        false, false, 0f, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent
                    );
                }

                // From frame 20, a death-lightning effect appears every 20 frames, up to 10 px
                // from the boss at 70% alpha.
                if (iCounter >= 20 && iCounter % 20 == 0)
                {
                    SortedAnimated sa = Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(
                            xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) *
                                (float)(CAS.RandomInVisual.NextDouble() * 10), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Dad_DeathLightning,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded
                        )
                    );
                    sa.xRenderComponent.fAlpha = 0.7f;
                }

                if (iCounter == 80)
                {
                    if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                    {
                        // The boss is marked defeated here only in the refight zone.
                        xOwner.bDefeated = true;
                    }

                    CAS.Camera.OverrideViewPort(new Vector2(320f, 290f), 0.5f);

                    // The blast reuses an enemy spell instance cast from the boss's position and
                    // is reconfigured below.
                    _EnemySpells_ArbitraryCircularExplosion xExplosion = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_OrbitBullet_Fat, xOwner, xOwner.xTransform.v2Pos, false, new float[0]);
                    // Explosion collides with the boss's own layers plus flag 15; it deals no
                    // damage but knocks back with hit stun.
                    xExplosion.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    xExplosion.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(xExplosion.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 15);
                    // The reconfigured blast has breaking power 100 and ignores shields. It no
                    // longer targets the dynamic environment layer, deals no damage but keeps hit
                    // stun, does not push the boss himself, knocks back by 70 and has a 50 px
                    // radius.
                    xExplosion.xAttackPhasePlayer.xStats.iBreakingPower = 100;
                    xExplosion.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
                    xExplosion.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                    xExplosion.xAttackPhasePlayer.xStats.enNonDamaging = AttackStats.NonDamaging.True_WithHitStun;
                    xExplosion.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                    xExplosion.xAttackPhasePlayer.xStats.fKnockBack = 70f;
                    (xExplosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 50f;

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Server kills all moss enemies so only it sends the result.
                        foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
                        {
                            if (xEnemy.enType == EnemyCodex.EnemyTypes.TimeTemple_Moss)
                            {
                                Program.game._Enemy_TakeArbitraryDamage(xEnemy, 99999, 0, null);
                            }
                        }
                    }

                    // The zoom centre is the boss's position minus the camera's top-left corner,
                    // so it is given in screen space.
                    Program.game.xRenderMaster.xCoolZoomControls.Enter(xOwner.xTransform.v2Pos - CAS.Camera.v2TopLeft, 30, 5, 50, 2, 0.3f, 0.1f, 0f);

                    iMainState = 1001;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(1021);
                    float f22 = 1.5f;
                    xAmaletFlyW.v2CurrentOffsetFromDad = xAmaletFlyW.v2DefaultOffset * f22;
                    xBrandFlyW.v2CurrentOffsetFromDad = xBrandFlyW.v2DefaultOffset * f22;
                    xCrownFlyW.v2CurrentOffsetFromDad = xCrownFlyW.v2DefaultOffset * f22;
                    xGaantletFlyW.v2CurrentOffsetFromDad = xGaantletFlyW.v2DefaultOffset * f22;

                    // A white 640 × 360 rectangle drawn with the static camera covers the screen
                    // at 70% alpha and fades out over 4 frames.
                    RectangleRenderComponent rec = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.White);
                    rec.fAlpha = 0.7f;
                    rec.xCamera = CAS.StaticCamera;
                    Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rec);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rec, 4, rec.fAlpha, 0f));
                    Program.game._EntityMaster_DestroyAllSpellInstances("Cutscene");

                    List<IEntity> liEffects = new List<IEntity>();
                    List<RenderComponent> liRc = new List<RenderComponent>();
                    foreach (_EnemySpells_ZhamlaMeteorInstance.Dependencies fd in this.lxActiveFires)
                    {
                        foreach (SortedAnimated sa in fd.lxEffects)
                        {
                            liEffects.Add(sa);
                            liRc.Add(sa.xRenderComponent);
                        }
                    }
                    // The scale-out starts from the first effect's scale. It runs only when at
                    // least one fire effect exists, since liRc[0] is read.
                    if (liEffects.Count > 0)
                    {
                        Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent_Multiple(liRc, 20, liRc[0].fScale, false, 0, liEffects));
                    }

                    foreach (DadBossAI.IceDependency ice in this.lxActiveIces)
                    {
                        // Every active ice switches both halves to animation 2; the switch is
                        // ignored if that animation is already playing.
                        ice.xBottomIce.xRenderComponent.AsAnimated().SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                        ice.xTopIce.xRenderComponent.AsAnimated().SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
            }
            else if (iMainState == 1001)
            {
                CAS.Camera.SetShake(24);
                float scale = iCounter / 30f;
                if (scale >= 1)
                {
                    scale = 1;
                }
                // The boss rises each frame by 3 − 3 × scale px: 3 at frame 0, 1.5 at frame 15 and
                // 0 from frame 30. Summed over frames 1 to 29, that is 43.5 px.
                xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 3f - scale * 3f;

                if (iCounter % 8 == 0)
                {
                    // Every 8 frames a black ghost of the boss drifts off with a random motion of
                    // length 0.75. It is drawn 20 below the boss's virtual height.
                    VFX_GenericGhostImage vfx_ggi = Program.game._EffectMaster_AddEffect(
                        new VFX_GenericGhostImage(
                            xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.Black, 0.03f, 0.7f
                            ));
                    Program.game._EffectMaster_AddEffect(new _Effect_GenericMoving(vfx_ggi.xRenderComponent, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 0.75f));
                    vfx_ggi.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight - 20;
                }

                if (iCounter % 20 == 0)
                {
                    SortedAnimated sa = Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(
                            xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) *
                                (float)(CAS.RandomInVisual.NextDouble() * 10), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Dad_DeathLightning,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded
                        )
                    );
                    sa.xRenderComponent.fAlpha = 0.7f;
                }

                if (iCounter == 60)
                {
                    iMainState = 1002;
                    iCounter = 0;
                    // State 1002 starts with the artifacts stuck to the boss again.
                    SetStickinessInAllFlyWatchers(true);
                }
            }
            else if (iMainState == 1002)
            {
                CAS.Camera.SetShake(40);

                // Teleports every 10 frames, then every 7 after frame 100; from frame 130 the boss
                // lands on the fixed death spot and state 1003 begins.
                int iFrequency = iCounter < 100 ? 10 : 7;
                if (iCounter % iFrequency == 0)
                {
                    // The result is not used; the call only advances the visual random stream.
                    CAS.RandomInVisual.Next(2);
                    // Traced: teleports fall on frames 10, 20 and so on up to 90, then 105, 112,
                    // 119 and 126. Frame 100 is skipped because 100 % 7 = 2, and the landing
                    // happens at 133, the first multiple of 7 at or above 130.
                    if (iCounter < 130)
                    {
                        Vector2 v2_2 = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInVisual);
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.01f, 0.7f));
                        xOwner.xTransform.v2Pos = v2_2;
                        // Each jump also makes all four artifacts fully visible again.
                        xBrandFlyW.xArc.fAlpha = xGaantletFlyW.xArc.fAlpha = xCrownFlyW.xArc.fAlpha = xAmaletFlyW.xArc.fAlpha = 1f;

                        Vector2 v2_effortless = xOwner.xTransform.v2Pos + xOwner.xRenderComponent.v2OffsetRenderPos + new Vector2(0f, -20f);
                        // Two rounds of four elemental particles, eight in all, burst from 20 px
                        // above the boss's drawn position; the final landing uses four rounds,
                        // sixteen particles.
                        for (int i = 0; i < 2; i++)
                        {
                            Vector2 vec = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2_effortless + vec * 4, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice, vec * (2f + (float)CAS.RandomInVisual.NextDouble() * 2), 40, 8, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
                            vec = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2_effortless + vec * 4, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Earth, vec * (2f + (float)CAS.RandomInVisual.NextDouble() * 2), 40, 8, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
                            vec = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2_effortless + vec * 4, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire, vec * (2f + (float)CAS.RandomInVisual.NextDouble() * 2), 40, 8, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
                            vec = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2_effortless + vec * 4, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Air, vec * (2f + (float)CAS.RandomInVisual.NextDouble() * 2), 40, 8, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
                        }
                    }
                    else
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.01f, 0.7f));
                        xOwner.xTransform.v2Pos = v2DeathTeleportLandPosition;
                        Vector2 v2_effortless = xOwner.xTransform.v2Pos + xOwner.xRenderComponent.v2OffsetRenderPos + new Vector2(0f, -20f);
                        for (int i = 0; i < 4; i++)
                        {
                            Vector2 vec = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2_effortless + vec * 4, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice, vec * (2f + (float)CAS.RandomInVisual.NextDouble() * 2), 40, 8, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
                            vec = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2_effortless + vec * 4, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Earth, vec * (2f + (float)CAS.RandomInVisual.NextDouble() * 2), 40, 8, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
                            vec = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2_effortless + vec * 4, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire, vec * (2f + (float)CAS.RandomInVisual.NextDouble() * 2), 40, 8, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
                            vec = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2_effortless + vec * 4, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Air, vec * (2f + (float)CAS.RandomInVisual.NextDouble() * 2), 40, 8, 0.96f, RenderMaster.SubRenderLayer.AboveSorted));
                        }

                        iMainState = 1003;
                        iCounter = 0;
                        // The four fly watchers are flagged for destruction, frozen for 2,
                        // switched to animation 60 and placed at fixed offsets around the landing
                        // spot.
                        xAmaletFlyW.bToBeDestroyed = xBrandFlyW.bToBeDestroyed = xCrownFlyW.bToBeDestroyed = xGaantletFlyW.bToBeDestroyed = true;
                        xAmaletFlyW.iFreezeFor = xBrandFlyW.iFreezeFor = xCrownFlyW.iFreezeFor = xGaantletFlyW.iFreezeFor = 2;
                        xAmaletFlyW.xArc.SwitchAnimation(60);
                        xBrandFlyW.xArc.SwitchAnimation(60);
                        xCrownFlyW.xArc.SwitchAnimation(60);
                        xGaantletFlyW.xArc.SwitchAnimation(60);
                        xCrownFlyW.xArc.v2OffsetRenderPos = xBrandFlyW.xArc.v2OffsetRenderPos = xAmaletFlyW.xArc.v2OffsetRenderPos = xGaantletFlyW.xArc.v2OffsetRenderPos = Vector2.Zero;
                        xCrownFlyW.xArc.xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(20f, 0f);
                        xBrandFlyW.xArc.xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(31f, 0f);
                        xAmaletFlyW.xArc.xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(-26f, -27f);
                        xGaantletFlyW.xArc.xTransform.v2Pos = xOwner.xTransform.v2Pos + new Vector2(-38f, 0);
                        List<Watchers.AttachedShadow> li2 = new List<Watchers.AttachedShadow>();
                        // Each artifact gets an attached shadow, all four with the same two
                        // values.
                        li2.Add((Watchers.AttachedShadow)Program.game._EntityMaster_AddWatcher(new Watchers.AttachedShadow(xArtifact_Amulet, xArtifact_Amulet.xRenderComponent, 0.3f, 0.5f)));
                        li2.Add((Watchers.AttachedShadow)Program.game._EntityMaster_AddWatcher(new Watchers.AttachedShadow(xArtifact_Crown, xArtifact_Crown.xRenderComponent, 0.3f, 0.5f)));
                        li2.Add((Watchers.AttachedShadow)Program.game._EntityMaster_AddWatcher(new Watchers.AttachedShadow(xArtifact_Gauntlet, xArtifact_Gauntlet.xRenderComponent, 0.3f, 0.5f)));
                        li2.Add((Watchers.AttachedShadow)Program.game._EntityMaster_AddWatcher(new Watchers.AttachedShadow(xArtifact_Sword, xArtifact_Sword.xRenderComponent, 0.3f, 0.5f)));
                        // The sword shadow is stored by name so it can be found later.
                        Program.game.xLevelMaster.dsxNamedEntities["BrandSW"] = li2[3];

                        float falow = 0.85f;
                        // Each artifact is pushed outward by its own vector times 0.85; for the
                        // amulet that comes to (−0.85, −0.64).
                        _Effect_GenericMoving em = new _Effect_GenericMoving(xArtifact_Amulet.xRenderComponent, new Vector2(-1f, -0.75f) * falow);
                        em.SetSlowDown(2, 0.95f);
                        Program.game._EffectMaster_AddEffect(em);

                        em = new _Effect_GenericMoving(xArtifact_Crown.xRenderComponent, new Vector2(1f, -0.75f) * falow);
                        em.SetSlowDown(2, 0.95f);
                        Program.game._EffectMaster_AddEffect(em);

                        em = new _Effect_GenericMoving(xArtifact_Gauntlet.xRenderComponent, new Vector2(-2.7f, -1.8f) * falow);
                        em.SetSlowDown(2, 0.95f);
                        Program.game._EffectMaster_AddEffect(em);

                        em = new _Effect_GenericMoving(xArtifact_Sword.xRenderComponent, new Vector2(0.5f, 0.15f) * falow);
                        em.SetSlowDown(2, 0.95f);
                        Program.game._EffectMaster_AddEffect(em);

                        // Resetting rotation clears the random tilt applied in states 1001 and
                        // 1002.
                        xArtifact_Amulet.xRenderComponent.fRotation = xArtifact_Crown.xRenderComponent.fRotation = xArtifact_Gauntlet.xRenderComponent.fRotation = xArtifact_Sword.xRenderComponent.fRotation = 0f;
                    }
                }

                // In this state death lightning spawns every 4 frames, five times as often as in
                // states 1000 and 1001.
                if (iCounter % 4 == 0)
                {
                    SortedAnimated sa = Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(
                            xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) *
                                (float)(CAS.RandomInVisual.NextDouble() * 10), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Dad_DeathLightning,
                            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded
                        )
                    );
                    sa.xRenderComponent.fAlpha = 0.7f;
                }
            }
            else if (iMainState == 1003)
            {
                // State 1003 plays animation 1023 at 30. At 70 the camera shifts, animation 1024
                // plays and state 1004 begins.
                if (iCounter == 30)
                {
                    xOwner.xRenderComponent.SwitchAnimation(1023);
                }
                if (iCounter == 70)
                {
                    CAS.Camera.OverrideViewPort(new Vector2(320f, 307f), 0.5f);
                    xOwner.xRenderComponent.SwitchAnimation(1024);

                    iMainState = 1004;
                    iCounter = 0;
                }
            }
            else if (iMainState == 1004)
            {
                // The fall speeds up each frame: 0.6 px at frame 1 and 1.5 px at frame 10. On the
                // frame the offset reaches or passes 0 it is pinned to 0, the float shadow is
                // unregistered and the landing animation 1026 starts.
                float f = iCounter / 10f + 0.5f;
                if (xOwner.xRenderComponent.v2OffsetRenderPos.Y < 0)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += f;
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
                    {
                        this.xDadFloatW.rcShadow.Unregister();
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0f;
                        xOwner.xRenderComponent.SwitchAnimation(1026);
                    }
                }

                // Artifacts fade one by one 10 frames apart starting at frame 20; the bagman gets
                // instruction 20 at frame 60.
                int w2 = 10;
                int w1 = 10;
                int wt = w2 + w1;
                if (iCounter == wt)
                {
                    xAmaletFlyW.xArc.SwitchAnimation(61);
                }
                wt = w2 + w1 * 2;
                if (iCounter == wt)
                {
                    xBrandFlyW.xArc.SwitchAnimation(61);
                }
                wt = w2 + w1 * 3;
                if (iCounter == wt)
                {
                    xCrownFlyW.xArc.SwitchAnimation(61);
                }
                wt = w2 + w1 * 4;
                if (iCounter == wt)
                {
                    xGaantletFlyW.xArc.SwitchAnimation(61);
                }
                if (iCounter == w2 + w1 * 4 + 10)
                {
                    EndGame_ZhamlaTombBagman xBman = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaTombBagman>();
                    if (xBman != null)
                    {
                        xBman.OnInstruction(20, new float[0]);
                    }
                }
            }
            #endregion

            // Artifact updates run after the state machine so they see this frame's state changes.
            if (!bInCatchUpUpdate)
            {
                // When bInCatchUpUpdate is set, the states above still advance but the sword,
                // amulet and gauntlet are not updated on this frame.
                this.UpdateSword();
                this.UpdateAmalet();
                this.UpdateGauntlet();
            }

            // A negative iCounter, as left by states 51, 81 and 91, keeps the Wait sub-action
            // until the counter climbs back to 0.
            if (this.sSubAction == "Wait" && iCounter >= 0)
            {
                this.sSubAction = "";
            }
            #endregion
        }
    }
}
