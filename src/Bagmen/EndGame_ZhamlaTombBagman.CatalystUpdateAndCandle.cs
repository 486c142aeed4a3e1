/*
 * Runs a per-tick state machine for a catalyst visual in an ending sequence, and defines a small
 * candle helper. Update increments iCounter and then, by iState (1 to 4), jitters the effect and
 * its pulse, shakes the camera, spawns colour-specific blast, beam, shine and flame animations,
 * and finally fades and sinks the effect. Each spawned piece is unregistered from its default
 * render registration, re-registered as an absolute GUI render component and added to
 * lxForcedUpdateList. xLine, xPulse and xLineFlames are shared across states: state 1 with
 * bGoodEnding creates xLine and xPulse, and state 2 later switches xLine's animation and attaches
 * flames to it, so state 2 needs that good-ending branch of state 1 to have run first.
 * CandlePrefab pairs a holder sprite with its flame sprites and switches their animations to blow
 * the flames out or topple the holder.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SoG;

#region Using Statements
using Color = Microsoft.Xna.Framework.Color;
#endregion

namespace Bagmen
{
    #region EndGame_ZhamlaTombBagman
    public partial class EndGame_ZhamlaTombBagman : Bagman
    {
        #region CatalystVisuals
        private partial class CatalystVisuals
        {
            /// <summary>
            /// Every check below is an exact tick test or a tick window against iCounter, so
            /// whatever sets iState must also reset iCounter for the timings to line up, as state 3
            /// does when it hands over to state 4.
            /// </summary>
            public void Update()
            {
                // The increment comes first, so a counter reset to 0 is seen as 1 on the next
                // call, and every threshold below is compared against the increased value.
                iCounter++;

                // State 1 has three jobs: a fading jitter from tick 12 to tick 50, a camera shake
                // at tick 8, and spawning by colour at ticks 4 and 8.
                if (iState == 1)
                {
                    // Declared as float so that iCounter / fTime below is float division rather
                    // than integer division, which would be 0 for every tick in the window.
                    float fTime = 50;

                    // The window is inclusive at both ends. With the modulo-4 test below, a new
                    // offset is picked on ticks 12, 16, ..., 48 and held between them.
                    if (iCounter >= 12 && iCounter <= fTime)
                    {
                        if (iCounter % 4 == 0)
                        {
                            // Scales the jitter down in a straight line as the window runs out:
                            // tick 12 gives 1 - 12/50 = 0.76, and tick 48 gives 0.04.
                            float fPercent = 1 - (iCounter / fTime);
                            // A random direction is scaled by 2 + 2 × NextDouble, then by
                            // fPercent. For example, at tick 12 with NextDouble returning 0.5, the
                            // factor is 3 × 0.76 = 2.28.
                            Vector2 v2Offset = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (2 + 2 * (float)CAS.RandomInVisual.NextDouble()) * fPercent;

                            // The pulse gets the same offset so the shine moves with the catalyst.
                            // It is null-checked because xPulse only exists once the good-ending
                            // spawn at tick 8 has run.
                            xEffect.xRenderComponent.v2OffsetRenderPos = v2Offset;
                            if (xPulse != null)
                                xPulse.xRenderComponent.v2OffsetRenderPos = v2Offset;
                        }
                    }
                    else if (iCounter == fTime + 1)
                    {
                        // Runs once, on tick 51, because the test is an exact match. It returns
                        // both sprites to their rest position after the last jitter.
                        xEffect.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                        if (xPulse != null)
                            xPulse.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                    }

                    if (iCounter == 8)
                        CAS.Camera.SetShake(38);

                    // Tick 4 spawns a one-shot blast at the catalyst's position. iColor 0, 1 and 2
                    // pick the red, blue and green textures, and any other value spawns nothing.
                    // Red uses a different origin and frame size from blue and green.
                    if (iCounter == 4)
                    {
                        if (iColor == 0)
                        {
                            // The same sequence is used for every spawned piece in this method:
                            // add it to the effect master, unregister its render component,
                            // register it again through RegisterAbsoluteGUIRenderComponent, then
                            // append it to lxForcedUpdateList.
                            SortedAnimated xNova = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Blast/Red"), new Vector2(106, 37), 4, 7, 213, 73, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                            Program.game._EffectMaster_AddEffect(xNova);
                            xNova.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xNova.xRenderComponent, true);
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xNova);
                        }
                        else if (iColor == 1)
                        {
                            SortedAnimated xNova = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Blast/Blue"), new Vector2(52, 90), 4, 7, 106, 183, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                            Program.game._EffectMaster_AddEffect(xNova);
                            xNova.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xNova.xRenderComponent, true);
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xNova);
                        }
                        else if (iColor == 2)
                        {
                            SortedAnimated xNova = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Blast/Green"), new Vector2(52, 90), 4, 7, 106, 183, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                            Program.game._EffectMaster_AddEffect(xNova);
                            xNova.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xNova.xRenderComponent, true);
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xNova);
                        }
                    }
                    else if (iCounter == 8 && bGoodEnding)
                    {
                        // This is an else-if of the tick-4 check, so it runs once, on tick 8, and
                        // only when bGoodEnding is set. That is the same tick as the camera shake.
                        // It creates the persistent beam (xLine) and the looping shine (xPulse) in
                        // the chosen colour.
                        if (iColor == 0)
                        {
                            // The beam has two entries. Animation 0 plays once and, at its end,
                            // starts animation 1. Animation 1 jumps to frame 3 when it starts and
                            // replays itself when it ends, so after the intro it keeps cycling
                            // from frame 3.
                            Dictionary<ushort, Animation> dAnimLine = new Dictionary<ushort, Animation>();
                            dAnimLine.Add(0, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/Red"), new Vector2(0, -1), 4, 2, 53, 86, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))));
                            dAnimLine.Add(1, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/Red"), new Vector2(0, -1), 4, 5, 53, 86, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 3)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))));
                            SortedAnimated xLineOut = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, 0, dAnimLine);
                            // With bDestroyAtEnd cleared, the beam object is kept after its
                            // clamped animations finish. State 2 still uses it through xLine.
                            xLineOut.bDestroyAtEnd = false;
                            Program.game._EffectMaster_AddEffect(xLineOut);
                            // Stored so that state 2 can switch its animation and so that flames
                            // can be registered against its render component.
                            xLine = xLineOut;
                            xLineOut.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xLineOut.xRenderComponent, true);
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xLine);


                            // Unlike the beam, the shine uses LoopSettings.Looping with a single
                            // animation.
                            SortedAnimated xPulseOut = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Catalyst/RedShine"), new Vector2(11, 14), 4, 8, 23, 28, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                            Program.game._EffectMaster_AddEffect(xPulseOut);
                            xPulseOut.xRenderComponent.fVirtualHeight = RenderMaster.fGUIVirtualHeight;
                            xPulse = xPulseOut;
                            xPulseOut.xRenderComponent.Unregister();
                            // The shine is registered against xEffect's render component rather
                            // than with the boolean overload the beam uses, which ties its GUI
                            // drawing to the catalyst's own component.
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xPulseOut.xRenderComponent, xEffect.xRenderComponent, 0);
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xPulse);
                        }
                        else if (iColor == 1)
                        {
                            // Blue follows the red sequence with its own beam texture, origin and
                            // frame size.
                            Dictionary<ushort, Animation> dAnimLine = new Dictionary<ushort, Animation>();
                            dAnimLine.Add(0, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/Blue"), new Vector2(95, 13), 4, 2, 95, 18, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))));
                            dAnimLine.Add(1, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/Blue"), new Vector2(95, 13), 4, 5, 95, 18, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 3)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))));
                            SortedAnimated xLineOut = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, 0, dAnimLine);
                            xLineOut.bDestroyAtEnd = false;
                            Program.game._EffectMaster_AddEffect(xLineOut);
                            xLine = xLineOut;
                            xLineOut.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xLineOut.xRenderComponent, true);
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xLine);

                            SortedAnimated xPulseOut = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Catalyst/BlueShine"), new Vector2(11, 14), 4, 8, 23, 28, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                            Program.game._EffectMaster_AddEffect(xPulseOut);
                            xPulseOut.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xPulseOut.xRenderComponent, xEffect.xRenderComponent, 0);
                            xPulse = xPulseOut;
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xPulse);
                        }
                        else if (iColor == 2)
                        {
                            // Green follows the same sequence, and it is the only colour that also
                            // spawns its flames here in state 1 rather than in state 2.
                            Dictionary<ushort, Animation> dAnimLine = new Dictionary<ushort, Animation>();
                            dAnimLine.Add(0, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/Green"), new Vector2(1, 83), 4, 2, 53, 86, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))));
                            dAnimLine.Add(1, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/Green"), new Vector2(1, 83), 4, 5, 53, 86, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 3)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))));
                            SortedAnimated xLineOut = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, 0, dAnimLine);
                            xLineOut.bDestroyAtEnd = false;
                            Program.game._EffectMaster_AddEffect(xLineOut);
                            xLine = xLineOut;
                            xLineOut.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xLineOut.xRenderComponent, true);
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xLine);


                            SortedAnimated xPulseOut = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Catalyst/GreenShine"), new Vector2(11, 14), 4, 8, 23, 28, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                            Program.game._EffectMaster_AddEffect(xPulseOut);
                            xPulseOut.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xPulseOut.xRenderComponent, xEffect.xRenderComponent, 0);
                            xPulse = xPulseOut;
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xPulse);

                            //StartFlames
                            Dictionary<ushort, Animation> dAnimLineFlames = new Dictionary<ushort, Animation>
                            {
                                { 0, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/GreenFlames"), new Vector2(1, 83), 4, 2, 53, 86, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))) }
                            };

                            // The local xPulseOut is reused for the flames. xPulse was already
                            // assigned the shine, so reassigning the local leaves xPulse
                            // unchanged.
                            xPulseOut = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, 0, dAnimLineFlames);
                            xPulseOut.bDestroyAtEnd = false;
                            Program.game._EffectMaster_AddEffect(xPulseOut);
                            xLineFlames = xPulseOut;
                            xPulseOut.xRenderComponent.Unregister();
                            // The flames are registered against the beam's render component, so
                            // xLine must already be set. It is, a few lines above in this branch.
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xPulseOut.xRenderComponent, xLine.xRenderComponent, 0);
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xLineFlames);
                        }
                    }
                }
                else if (iState == 2)
                {
                    // On tick 8 of state 2, xLine is switched to animation 10 with
                    // RestartIfPlaying. xLine is dereferenced without a check, so entering state 2
                    // requires state 1's good-ending branch to have run.
                    if (iCounter == 8)
                        xLine.xRenderComponent.AsAnimated().SwitchAnimation(10, Animation.CancelOptions.RestartIfPlaying);
                    // Tick 12 adds beam flames for red and blue only. Green's flames were already
                    // created in state 1, so nothing happens here for iColor 2.
                    if (iCounter == 12)
                    {
                        if (iColor == 0)
                        {
                            // The red flames use origin (-2, -1) rather than the red beam's (0,
                            // -1).
                            Dictionary<ushort, Animation> dAnimLineFlames = new Dictionary<ushort, Animation>
                            {
                                { 0, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/RedFlames"), new Vector2(-2, -1), 4, 5, 53, 86, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))) }
                            };
                            SortedAnimated xPulseOut = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, 0, dAnimLineFlames);
                            xPulseOut.bDestroyAtEnd = false;
                            Program.game._EffectMaster_AddEffect(xPulseOut);
                            xLineFlames = xPulseOut;
                            xPulseOut.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xPulseOut.xRenderComponent, xLine.xRenderComponent, 0);
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xLineFlames);
                        }
                        else if (iColor == 1)
                        {
                            // Blue flames keep the blue beam's origin and frame size.
                            Dictionary<ushort, Animation> dAnimLineFlames = new Dictionary<ushort, Animation>
                            {
                                { 0, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Beams/BlueFlames"), new Vector2(95, 13), 4, 5, 95, 18, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))) }
                            };
                            SortedAnimated xPulseOut = SortedAnimated.CreateChameleon(xEffect.xTransform.v2Pos, 0, dAnimLineFlames);
                            xPulseOut.bDestroyAtEnd = false;
                            Program.game._EffectMaster_AddEffect(xPulseOut);
                            xLineFlames = xPulseOut;
                            xPulseOut.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xPulseOut.xRenderComponent, xLine.xRenderComponent, 0);
                            Program.game.xEntityMaster.lxForcedUpdateList.Add(xLineFlames);
                        }
                    }
                }
                else if (iState == 3)
                {
                    // State 3 is a second, shorter jitter. Offsets change on ticks 4, 8, ..., 28,
                    // with fPercent falling from 1 - 4/30 ≈ 0.87 to 1 - 28/30 ≈ 0.07.
                    float fTime = 30;

                    if (iCounter >= 4 && iCounter <= fTime)
                    {
                        if (iCounter % 4 == 0)
                        {
                            float fPercent = 1 - (iCounter / fTime);
                            Vector2 v2Offset = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (2 + 2 * (float)CAS.RandomInVisual.NextDouble()) * fPercent;

                            xEffect.xRenderComponent.v2OffsetRenderPos = v2Offset;
                            if (xPulse != null)
                                xPulse.xRenderComponent.v2OffsetRenderPos = v2Offset;
                        }
                    }
                    else if (iCounter == fTime + 1)
                    {
                        // On tick 31 the offsets are cleared and the machine moves to state 4.
                        xEffect.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                        if (xPulse != null)
                            xPulse.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;

                        iState = 4;
                        // Because of the increment at the top, state 4's first call sees iCounter
                        // as 1.
                        iCounter = 0;
                    }
                }
                else if(iState == 4)
                {
                    // A negative counter holds state 4 idle, without fading or moving, until the
                    // increments bring it back up.
                    if (iCounter < 0)
                        return;

                    // The colour fade is started only on the tick where the counter equals 0 after
                    // the increment, so only when it was -1 before this call.
                    if(iCounter==0)
                    {
                        // Hands the fade of the catalyst's render component toward black to a
                        // LerpToColor watcher, rather than stepping the colour here.
                        Program.game._EntityMaster_AddWatcher(new Watchers.LerpToColor(xEffect.xRenderComponent, Color.Black, 30), true);
                    }

                    // The effect sinks faster each tick, since the step is iCounter / 30. Tick 1
                    // moves it 1/30, tick 30 moves it 1, and after 30 ticks it has moved 465/30 =
                    // 15.5 in total. State 4 has no exit in this method, so the drift continues
                    // for as long as Update is called.
                    xEffect.xTransform.v2Pos.Y += iCounter / 30f;
                }
            }
        }
        #endregion

        #region CandlePrefab
        /// <summary>
        /// Groups one candle's holder sprite with its flame sprites so that they can be animated
        /// together.
        /// </summary>
        public class CandlePrefab
        {
            public SortedAnimated xHolder;
            /// <summary>
            /// Initialised empty, so BlowOut does nothing for a candle with no flames.
            /// </summary>
            public List<SortedAnimated> lxFlames = new List<SortedAnimated>();
            public int iVersion;

            /// <summary>
            /// Switches every flame to animation 2 when iDirection is 1, and to animation 1 for any
            /// other value, including 0 and negative values.
            /// </summary>
            public void BlowOut(int iDirection)
            {
                for (int iIndex = 0; iIndex < lxFlames.Count; iIndex++)
                {
                    lxFlames[iIndex].xRenderComponent.AsAnimated().SwitchAnimation((ushort)(iDirection == 1 ? 2 : 1));
                    // Gives each flame its own time warp between 0.85 and 1.15, so the flames in
                    // one candle do not move in lockstep. For example, NextDouble returning 0.5
                    // gives 1.0.
                    lxFlames[iIndex].xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.85f + 0.3f * (float)CAS.RandomInVisual.NextDouble();
                }
            }

            /// <summary>
            /// Switches the holder to animation 1. xHolder is used without a null check, so it must
            /// be assigned before Fall is called.
            /// </summary>
            public void Fall()
            {
                xHolder.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
        }
        #endregion
    }
    #endregion
}
