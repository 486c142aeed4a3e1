/*
 * Stages an ending cutscene scene on top of the current zone. OnAdd starts a wind loop and builds
 * three catalyst icons (index 0 red, 1 blue, 2 green), a shine pulse for each, a triangle effect
 * and a bishop NPC, all moved into the absolute GUI layer. It also lays an opaque full-screen
 * rectangle over everything and fades it out over 420 frames. OnInstruction only sets state fields
 * and starts camera or sound changes by ID. Update advances them every frame: bird chirps, a
 * bishop state machine with fixed frame timelines, random cloud spawning, and a ramp that brings
 * the rectangle back. Which catalysts are owned is read from flags once in OnAdd, and that decides
 * which pulses ever show and the order in which icons are credited.
 */
#region Using Statements
using SoG;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Watchers;
#endregion

namespace Bagmen
{
    public class EndGame_DadFuneralBagman : Bagman
    {
        /// <summary>
        /// Full-screen 640x360 cover drawn above everything else. It starts at alpha 1, a watcher
        /// fades it out, and the iFadeOutCounter ramp in Update raises it back to 1.
        /// </summary>
        public RectangleRenderComponent rcRec;
        /// <summary>
        /// Zero means idle. Values 1 to 130 step the cover's alpha up one 130th per frame, and the
        /// counter stops at 131.
        /// </summary>
        private int iFadeOutCounter = 0;
        /// <summary>
        /// Cloud spawning is off at 0, drifts toward negative Y at 1 and toward positive Y at 2.
        /// The counter delays the first spawn until it reaches 180.
        /// </summary>
        private int iCloudSpawnState = 0, iCloudSpawnCounter = 0;
        /// <summary>
        /// Bishop sequence states: 0 idle, 1 wait, 2 colour return, 3 main timeline, 10 release, 11
        /// quit. The counter is reset on each transition except into state 1, which starts from the
        /// value left by the previous run.
        /// </summary>
        private int iBishopState = 0, iBishopCounter = 0;
        private NPC xBishop;
        private SortedAnimated xCatalystTriangle;
        private SoundSystem.CueWrapper xCueWind;
        private List<Texture2D> lxCloudTextures = new List<Texture2D>();
        private List<Texture2D> lxCloudTexturesFar = new List<Texture2D>();
        /// <summary>
        /// Every spawned cloud is kept here so later instructions can change its speed. Clouds are
        /// flagged not to destroy at end, and nothing in the shown code removes them from the list.
        /// </summary>
        private List<_Effect_MovingAnimated> lxMov = new List<_Effect_MovingAnimated>();
        /// <summary>
        /// Icons and pulses are indexed by catalyst number 0 to 2, matching the flag order in OnAdd
        /// and the fixed indices used in Update.
        /// </summary>
        private List<SortedAnimated> lxCatalysts = new List<SortedAnimated>();
        private List<SortedAnimated> lxCatalystPulses = new List<SortedAnimated>();
        /// <summary>
        /// Owned catalysts are added in ascending order, 0 then 1 then 2. Owned ones are removed
        /// from the missing list, so together the two lists hold each of 0, 1 and 2 exactly once.
        /// The credit order in Update follows the order of these lists.
        /// </summary>
        private List<int> liOwnedCatalysts = new List<int>();
        private List<int> liMissingCatalysts = new List<int>() { 0, 1, 2 };
        /// <summary>
        /// At 1, a bird cue plays every 300 in-game frames. Instruction 0x07 sets it to 0 and the
        /// shown code never turns it back on.
        /// </summary>
        private int iAmbientSoundState = 1;
        public override void OnAdd()
        {
            // The wind cue is kept so instruction 0x07 can stop it. Both places check for null, so
            // a cue that fails to start is simply skipped.
            xCueWind = CAS.SoundSystem.PlayTrackableInterfaceCue("AmBox_Wind");
            if (xCueWind != null)
                xCueWind.xCue.SetVariable("Volume", 32.5f);
            Dictionary<ushort, Animation> dicAnims = new Dictionary<ushort, Animation>();
            // Flags are read only here. A catalyst flag gained or lost after the scene is added
            // does not change which icons or pulses show.
            if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_CatalystOfAwakening)) liOwnedCatalysts.Add(0);
            if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_CatalystOfMortality)) liOwnedCatalysts.Add(1);
            if (CAS.Flags.Contains(FlagCodex.FlagID._MainStory_EndGame_CatalystOfPower)) liOwnedCatalysts.Add(2);
            SortedAnimated saTmp;
            foreach (int i in liOwnedCatalysts) liMissingCatalysts.Remove(i);
            for (int i = 0; i < 3; i++)
            {
                String pre = "";
                Vector2 v2 = Vector2.Zero;
                if (i == 0)
                {
                    pre = "Red";
                    v2 = new Vector2(322, 292);
                }
                else if (i == 1)
                {
                    pre = "Blue";
                    v2 = new Vector2(370, 373);
                }
                else
                {
                    pre = "Green";
                    v2 = new Vector2(273, 373);
                }

                dicAnims = new Dictionary<ushort, Animation>();
                // Animation 0 uses the null texture, so each icon stays invisible until Update
                // switches it to 10. Animation 10 uses the Found or Missing texture, and animation
                // 11 is the looping blink used for the credits.
                dicAnims.Add(0, new Animation(0, 2, RenderMaster.txNullTex, new Vector2(11, 14), 4, 13, 23, 28, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
                if (liOwnedCatalysts.Contains(i))
                    dicAnims.Add(10, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/BishopCredit/" + pre + "Found"), new Vector2(11, 14), 4, 9, 23, 28, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
                else
                    dicAnims.Add(10, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/BishopCredit/" + pre + "Missing"), new Vector2(11, 14), 4, 7, 23, 28, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
                dicAnims.Add(11, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/BishopCredit/Blink" + pre),
                    new Vector2(17, 21), 4, 9, 35, 41, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]{ new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.LoopForward, 0)) }));

                // Each effect is first added to the effect master and then re-registered from its
                // default layer into the absolute GUI layer. Icons pass false and pulses and the
                // triangle pass true to that registration.
                saTmp = SortedAnimated.CreateChameleon(Vector2.Zero, 0, dicAnims);
                saTmp.bDestroyAtEnd = false;
                Program.game._EffectMaster_AddEffect(saTmp);
                saTmp.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(saTmp.xRenderComponent, false);
                lxCatalysts.Add(saTmp);

                saTmp = SortedAnimated.CreateChameleon(Vector2.Zero, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/Catalyst/" + pre + "Shine"), new Vector2(11, 14), 4, 8, 23, 28, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
                Program.game._EffectMaster_AddEffect(saTmp);
                saTmp.xRenderComponent.Unregister();
                // Owned pulses keep their starting alpha and position until Update moves them onto
                // the triangle and runs a fade-in watcher.
                Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(saTmp.xRenderComponent, true);
                // A missing catalyst's pulse is never faded in, so it must start hidden.
                if (!liOwnedCatalysts.Contains(i)) saTmp.xRenderComponent.fAlpha = 0f;
                lxCatalystPulses.Add(saTmp);
            }

            // The triangle is built the same way: invisible at animation 0, then the
            // TriangleEffect sheet at 10, whose end trigger resets the animation.
            dicAnims = new Dictionary<ushort, Animation>();
            dicAnims.Add(0, new Animation(0, 2, RenderMaster.txNullTex, new Vector2(11, 14), 4, 13, 23, 28, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
            dicAnims.Add(10, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/EndingScene/SummonElmevo/BishopCredit/TriangleEffect"),
                    new Vector2(88, 87), 4, 12, 175, 160, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]{
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                    new AnimInsEvent(AnimInsEvent.EventType.ResetAnimation, 0))}));
            saTmp = SortedAnimated.CreateChameleon(Vector2.Zero, 0, dicAnims);
            saTmp.bDestroyAtEnd = false;
            Program.game._EffectMaster_AddEffect(saTmp);
            saTmp.xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(saTmp.xRenderComponent, true);
            xCatalystTriangle = saTmp;

            // The bishop is created at the origin and set to animation 125 in the GUI layer. It is
            // only placed at the camera viewport at frame 20 of state 3.
            xBishop = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Halloween_Bishop, Vector2.Zero);
            xBishop.xRenderComponent.Unregister();
            xBishop.xRenderComponent.SwitchAnimation(125);
            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xBishop.xRenderComponent, false);

            // Eight close and three far cloud textures. The spawn picks a close one with odds of 8
            // in 11.
            lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeA"));
            lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeB"));
            lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeC"));
            lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeD"));
            lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeE"));
            lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeF"));
            lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeG"));
            lxCloudTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeH"));

            lxCloudTexturesFar = new List<Texture2D>();
            lxCloudTexturesFar.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeA"));
            lxCloudTexturesFar.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeB"));
            lxCloudTexturesFar.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeE"));

            // Dark cover with its own new Camera and full alpha, registered above all. The watcher
            // below fades it over 420 frames to reveal the scene.
            rcRec = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), new Color(22, 22, 10));
            rcRec.xCamera = new Camera();
            rcRec.fAlpha = 1.0f;
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcRec);
            
            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcRec, 420), true);
        }

        public override void Update()
        {
            // Uses the global in-game frame count, so the first chirp lands on the next multiple
            // of 300 rather than 300 frames after OnAdd.
            if (Program.game.xStateMaster.iInGameFrameUpdates % 300 == 0 && iAmbientSoundState == 1)
            {
                SoundSystem.CueWrapper cwTmp = CAS.SoundSystem.PlayTrackableInterfaceCue("AmBox_Bird");
                if (cwTmp != null)
                    cwTmp.xCue.SetVariable("Volume", 20f);
            }

            if (iBishopState > 0)
            {
                // The counter is incremented before the state checks, so the first frame in any
                // state sees 1 and a check for 60 fires on the 60th frame.
                iBishopCounter++;

                if (iBishopState == 1)
                {
                    if (iBishopCounter == 60)
                    {
                        // After 60 frames in state 1 the song stops and every existing cloud gets
                        // a 0.94 speed modifier.
                        CAS.SoundSystem.StopSong(true);
                        iBishopCounter = 0;
                        iBishopState = 2;
                        foreach (_Effect_MovingAnimated meTmp in lxMov)
                        {
                            meTmp.SetNewSpeedMod(new Vector2(0.94f));
                        }
                    }
                }
                else if (iBishopState == 2)
                {
                    // Desaturation drops linearly: counter 1 gives about 0.983, 30 gives 0.5, and
                    // 60 gives 0, when the state moves on to 3.
                    Program.game.xRenderMaster.fDesaturatePostProcess = 1f - iBishopCounter / 60f;
                    if (iBishopCounter == 60)
                    {
                        iBishopState = 3;
                        iBishopCounter = 0;
                    }
                }
                else if (iBishopState == 3)
                {
                    // Frame marks in state 3: smoke at 20, red icon at 80, blue at 88, triangle at
                    // 92, green at 96. Len sets a 150-frame bob: the sine times 2 moves the bishop
                    // by up to 2 pixels, peaking near frame 37 and crossing zero at 75.
                    int CatalystSpawn = 20, Bishop = CatalystSpawn + 60, Catalysts = Bishop + 8, Shines = Catalysts + 8, Len = 150;
                    xBishop.xRenderComponent.v2OffsetRenderPos.Y = (float)Math.Sin((iBishopCounter % Len / (float)Len) * MathHelper.TwoPi) * 2f;

                    #region Spawn stuff
                    // At frame 20 the camera shakes and a pale flash fades from 0.275 to 0 over 4
                    // frames. The bishop is placed at the camera viewport and appearance smoke
                    // spawns there in the GUI layer.
                    if (iBishopCounter == CatalystSpawn)
                    {
                        CAS.Camera.SetShake(32);

                        RectangleRenderComponent rcTmpFlicker = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), new Color(222, 200, 200));
                        rcTmpFlicker.xCamera = new Camera();
                        Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcTmpFlicker);
                        Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcTmpFlicker, 4, 0.275f, 0f), true);

                        xBishop.xTransform.v2Pos = CAS.Camera.v2ViewPort;

                        SortedAnimated saTmp = Program.game._EffectMaster_AddEffect(new SortedAnimated(xBishop.xTransform.v2Pos,
                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.Unregistered));
                        saTmp.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(saTmp.xRenderComponent, false);
                    }

                    if (iBishopCounter == Bishop)
                    {
                        // The three icons form a triangle around the bishop: red 66 above, blue 48
                        // right and 16 below, green 48 left and 16 below. The triangle effect sits
                        // 17 above the bishop at frame 92.
                        Vector2 v2TrianglePos = xBishop.xTransform.v2Pos + new Vector2(0, -66);
                        lxCatalysts[0].xTransform.v2Pos = v2TrianglePos;
                        lxCatalysts[0].xRenderComponent.AsAnimated().SwitchAnimation(10);
                        // The pulse is only moved onto the triangle and faded in for owned
                        // catalysts, so a missing catalyst's pulse is never shown.
                        if (liOwnedCatalysts.Contains(0))
                        {
                            lxCatalystPulses[0].xTransform.v2Pos = v2TrianglePos;
                            Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(lxCatalystPulses[0].xRenderComponent, 16, 0.5f, 0f, 12), true);
                        }
                    }

                    if (iBishopCounter == Catalysts)
                    {
                        Vector2 v2TrianglePos = xBishop.xTransform.v2Pos + new Vector2(48, 16);
                        lxCatalysts[1].xTransform.v2Pos = v2TrianglePos;
                        lxCatalysts[1].xRenderComponent.AsAnimated().SwitchAnimation(10);
                        if (liOwnedCatalysts.Contains(1))
                        {
                            lxCatalystPulses[1].xTransform.v2Pos = v2TrianglePos;
                            Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(lxCatalystPulses[1].xRenderComponent, 16, 0.5f, 0f, 12), true);
                        }
                    }

                    if (iBishopCounter == Catalysts + 4)
                    {
                        xCatalystTriangle.xTransform.v2Pos = xBishop.xTransform.v2Pos + new Vector2(0, -17);
                        xCatalystTriangle.xRenderComponent.AsAnimated().SwitchAnimation(10);
                    }

                    if (iBishopCounter == Shines)
                    {
                        Vector2 v2TrianglePos = xBishop.xTransform.v2Pos + new Vector2(-48, 16);
                        lxCatalysts[2].xTransform.v2Pos = v2TrianglePos;
                        lxCatalysts[2].xRenderComponent.AsAnimated().SwitchAnimation(10);
                        if (liOwnedCatalysts.Contains(2))
                        {
                            lxCatalystPulses[2].xTransform.v2Pos = v2TrianglePos;
                            Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(lxCatalystPulses[2].xRenderComponent, 16, 0.5f, 0f, 12), true);
                        }
                    }

                    // Starts the cover ramp, so the cover reaches full alpha at frame 310 of state
                    // 3.
                    if (iBishopCounter == 180)
                    {
                        iFadeOutCounter = 1;
                    }
                    #endregion

                    #region Final removal of Bishop and "credits" for catalysts
                    // Credits timeline: the bishop fades over 45 frames from 360, then owned icons
                    // are credited every 20 frames from 450. Missing icons start 60 frames plus 12
                    // per owned catalyst after 450. With catalysts 0 and 2 owned, credits fall at
                    // 450 and 470, missing catalyst 1 at 534, and the state ends at 534 + 20 + 60
                    // = 614.
                    int iBishopLeave = 360;
                    int iCatalystsCredited = iBishopLeave + 90;
                    int iMissingCatalystsCredited = iCatalystsCredited + liOwnedCatalysts.Count * 12 + 60;
                    if (iBishopCounter == iBishopLeave)
                        Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xBishop.xRenderComponent, 45), true);

                    for (int i = 0; i < liOwnedCatalysts.Count; i++)
                    {
                        if (iBishopCounter == iCatalystsCredited + (i * 20))
                        {
                            int iTmp = liOwnedCatalysts[i];
                            lxCatalysts[iTmp].xRenderComponent.AsAnimated().SwitchAnimation(11);
                            // An owned pulse fades out over 8 frames from its current alpha, so a
                            // fade-in still running does not cause a jump.
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(lxCatalystPulses[iTmp].xRenderComponent, 8, lxCatalystPulses[iTmp].xRenderComponent.fAlpha), true);
                        }
                    }
                    for (int i = 0; i < liMissingCatalysts.Count; i++)
                    {
                        if (iBishopCounter == iMissingCatalystsCredited + (i * 20))
                        {
                            int iTmp = liMissingCatalysts[i];
                            lxCatalysts[iTmp].xRenderComponent.AsAnimated().SwitchAnimation(11);
                        }
                    }

                    // With all three owned, nothing is missing and this fires at 450 + 36 + 60 =
                    // 606. With none owned it fires at 510 + 60 + 60 = 630.
                    if (iBishopCounter == iMissingCatalystsCredited + (liMissingCatalysts.Count * 20) + 60)
                    {
                        iBishopState = 10;
                        iBishopCounter = 0;
                    }
                    #endregion
                }
                else if (iBishopState == 10)
                {
                    // The counter keeps rising in state 10, but only frame 60 acts, clearing the
                    // cutscene master's break flag once.
                    if (iBishopCounter == 60)
                        Program.game.xCutsceneMaster.bBreak = false;
                }
                else if (iBishopState == 11)
                {
                    // Quits the session 60 frames after instruction 0x08, or 90 frames when the
                    // counter was started at -30.
                    if (iBishopCounter == 60)
                    {
                        Program.game._State_QuitSession(180);
                    }
                }
            }

            #region Cloud stuff
            // Once the counter passes 180, each frame has a 1 in 180 chance to spawn a cloud, so
            // about one per 180 frames on average.
            if (iCloudSpawnState > 0)
            {
                iCloudSpawnCounter += 1;
                if (iCloudSpawnCounter >= 180)
                {
                    if (CAS.RandomInVisual.Next(180) == 0)
                    {
                        // Clouds move left at 0.3 if close or 0.12 if far. The Y speed is -0.3 in
                        // state 1. In state 2 it is 1.15 times the X speed, giving 0.345 for close
                        // clouds and 0.138 for far ones.
                        Texture2D txTmp; float fXSpeedMod = 0.3f;
                        float fYSpeedMod = iCloudSpawnState == 2 ? 1.15f : 0;
                        if (iCloudSpawnState == 1) fYSpeedMod = -0.3f;
                        Vector2 v2Pos;
                        if (CAS.RandomInVisual.Next(lxCloudTextures.Count + lxCloudTexturesFar.Count) < lxCloudTextures.Count)
                            txTmp = lxCloudTextures[CAS.RandomInVisual.Next(lxCloudTextures.Count)];
                        else
                        {
                            txTmp = lxCloudTexturesFar[CAS.RandomInVisual.Next(lxCloudTexturesFar.Count)];
                            fXSpeedMod = 0.12f;
                        }
                        if (iCloudSpawnState == 2) fYSpeedMod *= fXSpeedMod;
                        // Half of the spawns in states below 3 enter along the top edge at y -10,
                        // with x from minus half the texture width across 640 pixels. The rest
                        // enter at x 650 on the right edge with y from 0 to 409. Both are offset
                        // by the camera's top-left.
                        if (iCloudSpawnState < 3 && CAS.RandomInVisual.Next(2) == 0)
                            v2Pos = new Vector2(-txTmp.Width / 2 + CAS.RandomInVisual.Next(640), -10) + CAS.Camera.v2TopLeft;
                        else
                            v2Pos = new Vector2(650, CAS.RandomInVisual.Next(410)) + CAS.Camera.v2TopLeft;

                        Animation animTmp = new Animation(0, 0, txTmp, new Vector2(0, txTmp.Height));
                        _Effect_MovingAnimated meTmp = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, animTmp,
                            new Vector2(-fXSpeedMod, fYSpeedMod), 10000, 0, new Vector2(1, 1), RenderMaster.SubRenderLayer.BelowSorted));
                        // Kept alive and listed in lxMov so instructions 0x04 and 0x06 can
                        // retarget the speed of clouds already on screen.
                        meTmp.bDestroyAtEnd = false;
                        lxMov.Add(meTmp);
                    }
                }
            }
            #endregion

            int iFadeOutDuration = 130;
            // Counter 1 gives alpha 0.0077 and 130 gives 1. Sending 0x00 again restarts the ramp
            // from near zero.
            if (iFadeOutCounter > 0 && iFadeOutCounter <= iFadeOutDuration)
            {
                rcRec.fAlpha = iFadeOutCounter / (float)iFadeOutDuration;
                iFadeOutCounter++;
            }
        }
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0x00)
            {
                // Only arms the ramp. Update performs it and does not touch the watcher that faded
                // the cover out in OnAdd.
                iFadeOutCounter = 1;
            }
            else if (byInstructionID == 0x01)
            {
                // Sets alpha once. If the ramp is still running, the next Update overwrites this
                // value.
                rcRec.fAlpha = 0.0f;
            }
            else if (byInstructionID == 0x02)
            {
            }
            else if (byInstructionID == 0x03)
            {
                iCloudSpawnState = 1;
            }
            else if (byInstructionID == 0x04)
            {
                // Stops new clouds but leaves the existing ones moving. State 1 of the bishop
                // sequence slows them 60 frames later.
                iBishopState = 1;
                iCloudSpawnState = 0;
            }
            else if (byInstructionID == 0x05) //Camera pan
            {
                CAS.Camera.OverrideViewPort(new Vector2(982, -2212), 0.5f);
            }
            else if (byInstructionID == 0x06)
            {
                // Pins the viewport where the pan left it and switches clouds to state 2. Existing
                // clouds get a Y speed of half their X speed: 0.15 for close and 0.06 for far.
                CAS.Camera.OverrideViewPort(CAS.Camera.v2ViewPort, -1f);
                iCloudSpawnState = 2;
                foreach (_Effect_MovingAnimated meTmp in lxMov)
                {
                    meTmp.v2TravelDirSpeed.Y = 0.5f * (float)Math.Abs(meTmp.v2TravelDirSpeed.X);
                }
            }
            else if (byInstructionID == 0x07)
            {
                iAmbientSoundState = 0;
                if (xCueWind != null)
                    xCueWind.Stop();
            }
            else if (byInstructionID == 0x08)
            {
                // Ends the scene: input is blocked until a zone change, the CompleteGame flag is
                // removed, the normal-ending trophy is awarded and an autosave runs, all before
                // the quit countdown in state 11 starts.
                Program.game.xStolenInput = new BlockInputUntilZoneWatcher();
                CAS.Flags.Remove(FlagCodex.FlagID.CompleteGame);
                Program.game._Trophies_AwardSteamTrophy(Trophies.TrophyTypes.NormalEnding);
                Program.game._Saving_DoTheAutoSaveBoom();
                iBishopState = 11;
                iBishopCounter = 0;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    iBishopCounter = -30; //Relatively low duration required to warm up the destination zone to load in time.
            }
        }
    }
}
