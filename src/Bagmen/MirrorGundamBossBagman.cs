/*
 * Runs a scripted boss room as a frame-counted state machine. Init needs xHead, xLeftHand and
 * xRightHand assigned, and it ends by calling OnInstruction(100) and OnInstruction(104). Once
 * bActive is true, Update advances shared counters every frame. It bobs or drops the head's three
 * screens, keeps the rock emitters under them, fades the overlays, pulses the hands' colour and
 * runs the branch for the current iState. OnInstruction, keyed by byte IDs, moves between states
 * and resets counters. Several states clear xCutsceneMaster.bBreak to release the cutscene, and
 * Render, registered as a delegate component, draws the message text in states 3 and 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Behaviours;

namespace Bagmen
{
    /// <summary>
    /// Most state changes reset iCounter to 0, and Update increments it before any branch runs, so
    /// the first frame of a state sees iCounter == 1 and each per-state timing is a frame count
    /// from entry.
    /// </summary>
    public class MirrorGundamBossBagman : Bagman
    {
        /// <summary>
        /// Full-screen 640x360 overlays created once in Init; instruction 2 sets the white one to
        /// 0.8 alpha and Update then lowers it by 0.05 per frame, about 16 frames, while iState is
        /// at least 1.
        /// </summary>
        SoG.RenderComponent xColorOverlayWhite;
        /// <summary>
        /// Rises by 0.007 per frame toward 0.7 (about 100 frames) while iBlackState is 1, and falls
        /// by 0.02 per frame otherwise.
        /// </summary>
        SoG.RenderComponent xColorOverlayBlack;
        /// <summary>
        /// Delegate wrapper that lets the render master call Render.
        /// </summary>
        SoG.RenderComponent xRenderFunction;
        /// <summary>
        /// Background component created in Init at 0.9 alpha; state 7 fades it by 0.01 per frame
        /// once iCounter passes 20.
        /// </summary>
        SoG.StaticRenderComponent xNiceOverlay;

        /// <summary>
        /// Flagged for destruction by instruction 0, which dereferences it without a null check.
        /// </summary>
        public FlagInteractionTrigger xTrig;

        /// <summary>
        /// Update, Init and most instructions dereference the head and both hands without null
        /// checks, so all three must be set before bActive turns true or Init runs.
        /// </summary>
        public GundamHeadAI xHead;

        public GundamHandAI xLeftHand;
        public GundamHandAI xRightHand;

        /// <summary>
        /// Created and added to the level's scene triggers in Init; instruction 105 removes both.
        /// </summary>
        SetCameraPositionTrigger xCameraGroundTrigger;
        SetCameraPositionTrigger xCameraShouldersTrigger;

        /// <summary>
        /// Set to 1 by instruction 0 or -1 by instruction 10; it returns to 0 on the first frame
        /// iLaserCounter is a multiple of 5. Because instruction 10 resets the counter to 0, that
        /// happens on the very next frame.
        /// </summary>
        int iLaserState;
        int iLaserCounter;
        int iCounter;

        /// <summary>
        /// 0 is idle. Values 1 to 15 lerp both hands from dark grey to white and stop at 16. Values
        /// 30 to 139 are a wait that wraps to 1. Example: setting 30 gives 110 idle frames, then a
        /// 15-frame brighten.
        /// </summary>
        int iLerpColorCounter = 0;
        /// <summary>
        /// States 1, 12, 15 and 1000 have no branch in Update, so they only affect overlay fading
        /// and Render; 1000 is the idle value Init and instruction 101 leave behind.
        /// </summary>
        int iState = 0;
        int iPillarDisappearCounter = 0;

        /// <summary>
        /// In state 3 it drives the text reveal position at a quarter per frame; in state 4 it
        /// counts the 60 fade frames.
        /// </summary>
        int iTextCounter = 0;

        /// <summary>
        /// 1 fades the black overlay in; 0 and -1 both fade it out.
        /// </summary>
        int iBlackState = 0;

        /// <summary>
        /// Update returns immediately while this is false, so the emitters do not follow the
        /// screens either.
        /// </summary>
        public bool bActive = false;

        /// <summary>
        /// 1 is the rising entry, 0 is the bobbing loop and any other value drops the screens with
        /// growing speed.
        /// </summary>
        public int iScreenFlyCounter = 0;
        public int iScreenFlyState = 1;
        /// <summary>
        /// Per-frame Y change of the three screens while bobbing or falling; OnAdd starts it at
        /// -0.25, so bobbing begins upward.
        /// </summary>
        float fScreenFloatSpeed = -1f;

        TextBatch xFunMessageTextBatch;

        StaticEnvironment xFloor;

        EffectEmitter xLeftScreenEmitter1;
        EffectEmitter xMidScreenEmitter1;
        EffectEmitter xRightScreenEmitter1;

        public override void OnAdd()
        {
            // Loads the room background at x = 10000.
            xFloor = Program.game._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/FlyingFortress/GundamRoom", new Vector2(10000, 0), Vector2.Zero, 0f);

            fScreenFloatSpeed = -0.25f;

            // The `as` cast yields null if the created object is not an EffectEmitter, and the
            // next line would then throw. The three emitters are set up identically; only the
            // rectangles Update assigns them differ.
            xLeftScreenEmitter1 = Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)356, Vector2.Zero, 0f, 0) as EffectEmitter;
            xLeftScreenEmitter1.xEffect = new _Effect_FallingAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockMedium, new Vector2(0f, 1.6f), 300, 60, 0.96f);
            xLeftScreenEmitter1.bDoSubSpawn = false;
            xLeftScreenEmitter1.SetInfo(60, 30);

            xMidScreenEmitter1 = Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)356, Vector2.Zero, 0f, 0) as EffectEmitter;
            xMidScreenEmitter1.xEffect = new _Effect_FallingAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockMedium, new Vector2(0f, 1.6f), 300, 60, 0.96f);
            xMidScreenEmitter1.bDoSubSpawn = false;
            xMidScreenEmitter1.SetInfo(60, 30);

            xRightScreenEmitter1 = Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)356, Vector2.Zero, 0f, 0) as EffectEmitter;
            xRightScreenEmitter1.xEffect = new _Effect_FallingAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockMedium, new Vector2(0f, 1.6f), 300, 60, 0.96f);
            xRightScreenEmitter1.bDoSubSpawn = false;
            xRightScreenEmitter1.SetInfo(60, 30);
        }

        public override void Update()
        {
            if (!bActive)
                return;

            iCounter++;

            #region ScreenFly
            // Entry: the first frame pushes the screens 150 down, then they rise 1 per frame while
            // the counter runs 1 to 119. That is 119 up in total, so they settle 31 below where
            // they began before bobbing starts.
            if (iScreenFlyState == 1)
            {
                if (iScreenFlyCounter == 0)
                {
                    xHead.xLeftScreen.xTransform.v2Pos.Y += 150;
                    xHead.xMidScreen.xTransform.v2Pos.Y += 150;
                    xHead.xRightScreen.xTransform.v2Pos.Y += 150;
                }
                iScreenFlyCounter++;
                if (iScreenFlyCounter < 120)
                {
                    xHead.xLeftScreen.xTransform.v2Pos.Y -= 1;
                    xHead.xMidScreen.xTransform.v2Pos.Y -= 1;
                    xHead.xRightScreen.xTransform.v2Pos.Y -= 1;
                }
                else
                {
                    iScreenFlyCounter = 0;
                    iScreenFlyState = 0;
                }
            }
            else if (iScreenFlyState == 0)
            {
                iScreenFlyCounter++;
                // Speed rises by 1/240 per frame for about 120 frames, then falls for 120. 120 x
                // 0.004166667 = 0.5 takes it from -0.25 to +0.25 and back, so the screens
                // oscillate around a fixed height.
                if (iScreenFlyCounter % 240 < 120)
                    fScreenFloatSpeed += 0.004166667f;
                else
                    fScreenFloatSpeed -= 0.004166667f;
                xHead.xLeftScreen.xTransform.v2Pos.Y += fScreenFloatSpeed;
                xHead.xMidScreen.xTransform.v2Pos.Y += fScreenFloatSpeed;
                xHead.xRightScreen.xTransform.v2Pos.Y += fScreenFloatSpeed;

                // Instruction 102 switches the head owner to animation 17, which moves the screens
                // into the falling state here.
                if (xHead.xOwner.xRenderComponent.iActiveAnimation == 17)
                {
                    iScreenFlyState = -1;
                }
            }
            else
            {
                // Falling: speed grows by 1/60 per frame with no stop condition.
                fScreenFloatSpeed += 0.016666668f;
                xHead.xLeftScreen.xTransform.v2Pos.Y += fScreenFloatSpeed;
                xHead.xMidScreen.xTransform.v2Pos.Y += fScreenFloatSpeed;
                xHead.xRightScreen.xTransform.v2Pos.Y += fScreenFloatSpeed;
            }

            // Each emitter spawns inside a 100x10 strip 30 below its screen's position, so the
            // rocks track the moving screens.
            xLeftScreenEmitter1.SetRandomRec(new Rectangle((int)xHead.xLeftScreen.xTransform.v2Pos.X, (int)xHead.xLeftScreen.xTransform.v2Pos.Y + 30, 100, 10));

            xMidScreenEmitter1.SetRandomRec(new Rectangle((int)xHead.xMidScreen.xTransform.v2Pos.X, (int)xHead.xMidScreen.xTransform.v2Pos.Y + 30, 100, 10));

            xRightScreenEmitter1.SetRandomRec(new Rectangle((int)xHead.xRightScreen.xTransform.v2Pos.X, (int)xHead.xRightScreen.xTransform.v2Pos.Y + 30, 100, 10));
            #endregion ScreenFly

            #region RenderLerp

            // Example: at counter 5 the colour is a third of the way from (55,55,55) to white,
            // about (122,122,122); at 15 it is pure white and the counter moves on to 16, where
            // neither block applies.
            if (iLerpColorCounter > 0 && iLerpColorCounter <= 15)
            {
                Color cLerped = Color.Lerp(new Color(55, 55, 55), Color.White, iLerpColorCounter / 15f);
                xLeftHand.xOwner.xRenderComponent.cColor = cLerped;
                xRightHand.xOwner.xRenderComponent.cColor = cLerped;
                iLerpColorCounter++;
            }

            // Wait phase: after 110 increments from 30 the counter hits 140 and wraps to 1,
            // starting the lerp above on the next frame.
            if (iLerpColorCounter >= 30)
            {
                iLerpColorCounter++;
                if (iLerpColorCounter == 140)
                {
                    iLerpColorCounter = 1;
                }
            }

            #endregion RenderLerp

            #region LaserGates

            // Both nonzero values behave the same here; only the return to 0 on a multiple of 5 is
            // handled.
            if (iLaserState == 1)
            {
                if (iLaserCounter % 5 == 0)
                {
                    iLaserState = 0;
                }

                iLaserCounter++;
            }
            else if (iLaserState == -1)
            {
                if (iLaserCounter % 5 == 0)
                {
                    iLaserState = 0;
                }

                iLaserCounter++;
            }

            #endregion

            #region BG Assignements

            if (iBlackState == 1)
            {
                if (xColorOverlayBlack.fAlpha < 0.7f)
                    xColorOverlayBlack.fAlpha += 0.007f;
            }
            else
            {
                if (xColorOverlayBlack.fAlpha > 0f)
                    xColorOverlayBlack.fAlpha -= 0.02f;
            }

            if (iState >= 1)
            {
                if (xColorOverlayWhite.fAlpha > 0f)
                    xColorOverlayWhite.fAlpha -= 0.05f;
            }
            #endregion BG assignements

            // State 2 falls in this range but does nothing, so it just waits for instruction 5.
            if (iState >= 2 && iState <= 4)
            {
                #region Specific States
                if (iState == 3)
                {
                    iTextCounter++;

                    // One reveal step per 4 frames; holding Action adds 2 more per frame, three
                    // times faster, until the text reaches its end.
                    xFunMessageTextBatch.OverridePosition(iTextCounter / 4);
                    if (!xFunMessageTextBatch.IsPositionAtEnd() && Program.game.xInput_Menu.Action.bDown)
                    {
                        iTextCounter += 2;
                    }

                    // The message stays in state 3 after this; only instruction 6 moves on to the
                    // fade. The early return skips nothing else, since this branch is last.
                    if (xFunMessageTextBatch.IsPositionAtEnd() && Program.game.xInput_Menu.Action.bPressed)
                    {
                        Program.game.xCutsceneMaster.bBreak = false;
                        return;
                    }
                }
                else if (iState == 4)
                {
                    iTextCounter++;
                    // On the 61st frame the fade is over: black overlay fades out and iCounter
                    // restarts for state 5.
                    if (iTextCounter > 60)
                    {
                        iState = 5;
                        iBlackState = 0;
                        iCounter = 0;
                    }
                }
                #endregion specific states
            }

            else if (iState == 5)
            {
                #region Stomping Droid
                // State 5 plays the startup cue at frame 20 and hands over to state 6 at frame 60.
                if (iCounter == 20)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_Startup");
                }

                if (iCounter == 60)
                {
                    iCounter = 0;
                    iState = 6;
                }
                #endregion stomping droid
            }
            else if (iState == 6)
            {
                //Nothing during this phase

            }
            else if (iState == 7)
            {
                #region State 7

                // Overlay fade starts after frame 20; the middle screen switches to animation 1 at
                // frame 40, the side screens at 50.
                if (iCounter > 20)
                {
                    if (xNiceOverlay.fAlpha > 0)
                    {
                        xNiceOverlay.fAlpha -= 0.01f;
                    }
                }

                if (iCounter == 40)
                {
                    xHead.xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (iCounter == 50)
                {
                    xHead.xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    xHead.xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                }

                //Move those hands now, aight?
                if (iCounter > 50)
                {
                    // The lift per frame shrinks linearly: about 2.96 at frame 51 and 0 at frame
                    // 120. Over frames 51 to 120 that is 3 x (70 - 35.5) = 103.5 upward.
                    xLeftHand.xOwner.xTransform.v2Pos.Y -= (1f - (iCounter - 50f) / 70f) * 3f;
                    xRightHand.xOwner.xTransform.v2Pos.Y -= (1f - (iCounter - 50f) / 70f) * 3f;

                    if (iCounter == 70)
                    {
                        xLeftHand.xOwner.xRenderComponent.SwitchAnimation(33, Animation.CancelOptions.IgnoreIfPlaying);
                        xRightHand.xOwner.xRenderComponent.SwitchAnimation(32, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iCounter == 110)
                    {
                        // The colour lerp runs independently of iState, so starting it at frame
                        // 110 means it finishes at about frame 125, after the switch to state 8.
                        iLerpColorCounter = 1;
                    }
                    if (iCounter == 120)
                    {
                        iState = 8;
                        iCounter = 0;
                        xLeftHand.xOwner.xRenderComponent.fVirtualHeight = 0f;
                        xRightHand.xOwner.xRenderComponent.fVirtualHeight = 0f;
                        xLeftHand.xOwner.xRenderComponent.SwitchAnimation(35, Animation.CancelOptions.IgnoreIfPlaying);
                        xRightHand.xOwner.xRenderComponent.SwitchAnimation(34, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
                #endregion State 7
            }
            else if (iState == 8)
            {
                #region State 8
                // Hands drop 10 per frame; only the left hand's Y is tested, and both are snapped
                // to the left hand's start Y when it is reached.
                xLeftHand.xOwner.xTransform.v2Pos.Y += 10f;
                xRightHand.xOwner.xTransform.v2Pos.Y += 10f;
                if (xLeftHand.xOwner.xTransform.v2Pos.Y >= xLeftHand.v2StartPos.Y)
                {
                    xLeftHand.xOwner.xTransform.v2Pos.Y = xLeftHand.v2StartPos.Y;
                    xRightHand.xOwner.xTransform.v2Pos.Y = xLeftHand.v2StartPos.Y;
                    iState = 9;
                    iCounter = 0;

                    Program.game.xCamera.SetShake(60);
                }
                #endregion State 8
            }
            else if (iState == 9)
            {
                #region State9
                // The shake is renewed every 10 frames with a shrinking value. Since iCounter is
                // never 0 here, the renewals at frames 10 to 50 pass 50, 40, 30, 20, 10.
                if (iCounter < 60)
                {
                    if (iCounter % 10 == 0)
                    {
                        Program.game.xCamera.SetShake(60 - iCounter);
                    }

                    if (iCounter % 2 == 0)
                    {
                        // Spawn points span x 140 to 499 and y 100 to 174. Mini rocks spawn every
                        // 2 frames and small rocks every 12, each falling at 3 to 4 per frame.
                        Vector2 v2Pos = new Vector2(140 + Program.game.randomInVisual.Next(360), 100 + Program.game.randomInVisual.Next(75));
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini, new Vector2(0, 3f + (float)CAS.RandomInVisual.NextDouble() * 1f), 55, 15, 1f, RenderMaster.SubRenderLayer.Unregistered)).SetFadeIn(15);

                    }
                    if (iCounter % 12 == 0)
                    {
                        Vector2 v2Pos = new Vector2(140 + Program.game.randomInVisual.Next(360), 100 + Program.game.randomInVisual.Next(75));
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockSmall, new Vector2(0, 3f + (float)CAS.RandomInVisual.NextDouble() * 1f), 55, 15, 1f, RenderMaster.SubRenderLayer.Unregistered)).SetFadeIn(20);
                    }
                }

                // At frame 70 the cutscene is released, well after the shakes and rock spawns have
                // ended at frame 60.
                if (iCounter == 70)
                {
                    Program.game.xCutsceneMaster.bBreak = false;
                }
                #endregion StateEnd
            }
            else if (iState == 10)
            {
                // State 10 (instruction 11) waits 120 frames and then releases the cutscene.
                if (iCounter == 120)
                {
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if (iState == 11)
            {
                // Spawn interval tightens over time: every 6 frames for frames 1 to 19, every 5
                // from 20, down to every frame from 100; the clamp keeps it at 1 after that, so
                // the modulo never divides by zero.
                int iMod = 6 - iCounter / 20;
                if (iMod <= 0)
                    iMod = 1;
                if (iCounter % iMod == 0)
                {
                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    // Three glitter effects per spawn start 10 below the amulet, offset 5 along a
                    // fresh random direction, and move outward at 0.6, 0.8 and 1.2.
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xHead.xEndAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0f, 10f) + v2Dir * 5f, SortedAnimated.SortedAnimatedEffects.Card_GlitterA, v2Dir * 0.6f, 30));
                    v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xHead.xEndAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0f, 10f) + v2Dir * 5f, SortedAnimated.SortedAnimatedEffects.Card_GlitterB, v2Dir * 0.8f, 30));
                    v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xHead.xEndAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0f, 10f) + v2Dir * 5f, SortedAnimated.SortedAnimatedEffects.Card_GlitterC, v2Dir * 1.2f, 30));
                }
            }
        }

        public void Render(SpriteBatch spriteBatch)
        {
            // Draws nothing outside states 3 and 4.
            if (iState == 3)
            {
                xFunMessageTextBatch.Render(spriteBatch, new Vector2(320, 180), 1f, TextBatch.TextAlignment.Center, 2f);
            }
            else if (iState == 4)
            {
                // Example: at iTextCounter 30 the text draws at half alpha; Update leaves state 4
                // at 61, so the fade ends near zero.
                float fAlpha = 1f - (iTextCounter / 60f);
                xFunMessageTextBatch.Render(spriteBatch, new Vector2(320, 180), 1f, TextBatch.TextAlignment.Center, 2f, (Color.White * fAlpha));
            }
        }

        public void InitFenceParts()
        {
            // Six fence pieces at x 295 to 345 in steps of 10, forming a shallow arch: y 407, 404
            // and 401 twice, then back down.
            AddFencePart(new Vector2(295, 407));
            AddFencePart(new Vector2(305, 404));
            AddFencePart(new Vector2(315, 401));
            AddFencePart(new Vector2(325, 401));
            AddFencePart(new Vector2(335, 404));
            AddFencePart(new Vector2(345, 407));
        }

        public void Init()
        {
            xNiceOverlay = new StaticRenderComponent(RenderMaster.txNullTex, new TransformComponent(Vector2.Zero));
            xNiceOverlay.v2Offset = Vector2.Zero;
            Program.game.xRenderMaster.RegisterBackground(xNiceOverlay);
            xNiceOverlay.fAlpha = 0.9f;

            xRenderFunction = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xRenderFunction);

            // Overlays are only created when absent, so repeated Init calls reuse the existing,
            // still-registered components.
            if (xColorOverlayWhite == null)
            {
                xColorOverlayWhite = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.White * 0f);
                xColorOverlayWhite.fAlpha = 0;
                Program.game.xRenderMaster.RegisterAboveSorted(xColorOverlayWhite);
            }
            if (xColorOverlayBlack == null)
            {
                xColorOverlayBlack = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black * 0f);
                xColorOverlayBlack.fAlpha = 0;
                Program.game.xRenderMaster.RegisterAboveSorted(xColorOverlayBlack);
            }

            // Starts by activating the head's two jump-down objects.
            xHead.xLeftJumpDown.bActive = true;
            xHead.xRightJumpDown.bActive = true;

            // Both camera targets and trigger boxes are offsets from
            // EndGame_TowerBaseBagman.FirstBattlesOffset. The ground trigger (410x50) targets
            // +(320,150); the shoulder trigger (247x79, higher up) targets +(320,110).
            xCameraGroundTrigger = new SetCameraPositionTrigger(EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2(320, 150), false, new BoxCollider(new Rectangle((int)EndGame_TowerBaseBagman.FirstBattlesOffset.X + 127, (int)EndGame_TowerBaseBagman.FirstBattlesOffset.Y + 150, 410, 50)), 0, 0.5f);
            xCameraShouldersTrigger = new SetCameraPositionTrigger(EndGame_TowerBaseBagman.FirstBattlesOffset + new Vector2(320, 110), false, new BoxCollider(new Rectangle((int)EndGame_TowerBaseBagman.FirstBattlesOffset.X + 196, (int)EndGame_TowerBaseBagman.FirstBattlesOffset.Y + 23, 247, 79)), 0, 0.5f);
            Program.game.xLevelMaster.lxSceneTriggers.Add(xCameraShouldersTrigger);
            Program.game.xLevelMaster.lxSceneTriggers.Add(xCameraGroundTrigger);

            string sString = "";

            sString = "During my thousand years of captivity \nnot once did I doubt \nmy saviour would be the greed of humans.\n  \n  \nAt last, the time is nigh \nfor artifacts to rule mankind.";

            xFunMessageTextBatch = new TextBatch(FontManager.GetFont(FontManager.FontType.Reg7), sString, Color.White, -1);
            xFunMessageTextBatch.MakeTextCentered(240);
            // Reset to position 0, the start that state 3 advances from.
            xFunMessageTextBatch.OverridePosition(0);

            xHead.xOwner.bUpdateInCutscene = true;
            // Same head setup as instruction 12: it updates during cutscenes and its counter is
            // capped back to 20 when above 21.
            if (xHead.iCounter > 21)
            {
                xHead.iCounter = 20;
            }

            // Each hand keeps its own X, but its start Y becomes 100 below the head; both are told
            // to return there.
            xLeftHand.v2StartPos = new Vector2(xLeftHand.xOwner.xTransform.v2Pos.X, xHead.xOwner.xTransform.v2Pos.Y + 100);
            xRightHand.v2StartPos = new Vector2(xRightHand.xOwner.xTransform.v2Pos.X, xHead.xOwner.xTransform.v2Pos.Y + 100);
            xLeftHand.enCurrentAction = GundamHandAI.GundamHandAction.ReturnToStartPos;
            xRightHand.enCurrentAction = GundamHandAI.GundamHandAction.ReturnToStartPos;


            // Starts the 110-frame wait and 15-frame brighten, which only plays once bActive is
            // true.
            iLerpColorCounter = 30;
            xHead.xOwner.xRenderComponent.cColor = Color.White;
            xLeftHand.xOwner.xRenderComponent.fVirtualHeight = 0f;
            xRightHand.xOwner.xRenderComponent.fVirtualHeight = 0f;
            xHead.xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            xHead.xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            xHead.xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);


            // Same reset as instruction 101: overlays go to zero alpha, and the background overlay
            // and Render delegate registered above are taken off the render master again.
            iBlackState = 0;
            if (xColorOverlayBlack != null)
                xColorOverlayBlack.fAlpha = 0f;
            if (xColorOverlayWhite != null)
                xColorOverlayWhite.fAlpha = 0f;

            if (xNiceOverlay != null)
            {
                xNiceOverlay.fAlpha = 0f;
                Program.game.xRenderMaster.UnregisterRenderComponenent(xNiceOverlay);
            }
            Program.game.xRenderMaster.UnregisterRenderComponenent(xRenderFunction);

            // 1000 matches no Update branch, so nothing scripted runs and Render draws nothing
            // until an instruction sets a new state.
            iState = 1000;

            // Enables the hands' colliders and targeting, then activates the head and hand AIs.
            OnInstruction(100);
            OnInstruction(104);
        }

        public void AddFencePart(Vector2 v2Pos)
        {
            // Each piece is a green laser fence animation handed straight to the effect master.
            SortedAnimated xNewAnim = new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_LaserFenceGreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
            Program.game._EffectMaster_AddEffect(xNewAnim);
        }

        /// <summary>
        /// IDs not listed, and ID 1, have no effect.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0) // -- CutsceneInstruction -> To Clear
            {
                iLaserState = 1;

                xTrig.bToBeDestroyed = true;
            }
            else if (byInstructionID == 1) // -- Grand Final Blast
            {
            }
            else if (byInstructionID == 2) // -- White Flash
            {
                // State 1 has no Update branch; it only starts the white decay from 0.8.
                iState = 1;
                iCounter = 0;
                xColorOverlayWhite.fAlpha = 0.8f;
            }
            else if (byInstructionID == 3)
            {
                iState = 2;
                iCounter = 0;
            }
            else if (byInstructionID == 4)
            {
                // Fade to black
                iBlackState = 1;
            }
            else if (byInstructionID == 5) // Do message
            {
                // iTextCounter is not reset here, so the reveal continues from its current value,
                // 0 on a fresh instance.
                iState = 3;
            }
            else if (byInstructionID == 6) // End message
            {
                iState = 4; // fade of message
                iTextCounter = 0;
            }
            else if (byInstructionID == 10)
            {
                iLaserState = -1;
                iLaserCounter = 0;
            }
            else if (byInstructionID == 11) // Camera Ascension
            {
                iState = 10;
                iCounter = 0;
            }
            else if (byInstructionID == 12) // Button Cannon Activate
            {
                xHead.xOwner.bUpdateInCutscene = true;
                if (xHead.iCounter > 21)
                {
                    xHead.iCounter = 20;
                }
            }
            else if (byInstructionID == 13) // Break into battle
            {
                // Glitter starts around the amulet while the screen darkens; its render component
                // moves from its current layer to the GUI layer.
                iState = 11;
                iCounter = 0;
                iBlackState = 1;

                Program.game.xRenderMaster.UnregisterRenderComponenent(xHead.xEndAmulet.xRenderComponent);
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xHead.xEndAmulet.xRenderComponent);
            }
            else if (byInstructionID == 14) // Agyolt Drop Anim
            {
                // State 12 has no Update branch; the black overlay fades out.
                xHead.xEndAmulet.bToBeDestroyed = true;
                iState = 12;
                iCounter = 0;
                iBlackState = -1;
            }
            else if (byInstructionID == 100)
            {
                xLeftHand.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                xRightHand.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                xLeftHand.xOwner.xBaseStats.bUntargetable = false;
                xRightHand.xOwner.xBaseStats.bUntargetable = false;
            }
            else if (byInstructionID == 101)
            {
                // Puts both hands back on their start positions. If the body shows animation 12 it
                // switches to 13 and restarts the colour wait and brighten; otherwise the hands
                // turn white at once.
                xLeftHand.xOwner.xTransform.v2Pos = xLeftHand.v2StartPos;
                xRightHand.xOwner.xTransform.v2Pos = xRightHand.v2StartPos;

                if (xHead.xBody.xRenderComponent.AsAnimated().iActiveAnimation == 12)
                {
                    xHead.xBody.xRenderComponent.AsAnimated().SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                    iLerpColorCounter = 30;
                }
                else
                {
                    xLeftHand.xOwner.xRenderComponent.cColor = Color.White;
                    xRightHand.xOwner.xRenderComponent.cColor = Color.White;
                }

                xLeftHand.xOwner.xRenderComponent.fVirtualHeight = 0f;
                xRightHand.xOwner.xRenderComponent.fVirtualHeight = 0f;
                xHead.xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                xHead.xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                xHead.xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);


                iBlackState = 0;
                if (xColorOverlayBlack != null)
                    xColorOverlayBlack.fAlpha = 0f;
                if (xColorOverlayWhite != null)
                    xColorOverlayWhite.fAlpha = 0f;

                if (xNiceOverlay != null)
                {
                    xNiceOverlay.fAlpha = 0f;
                    Program.game.xRenderMaster.UnregisterRenderComponenent(xNiceOverlay);
                }
                Program.game.xRenderMaster.UnregisterRenderComponenent(xRenderFunction);

                iState = 1000;
            }
            else if (byInstructionID == 102) // defeat
            {
                // Defeat: black fades out, the amulet is destroyed if present and the body and
                // screens switch animations. Head animation 17 also makes Update start the
                // screens' fall.
                iBlackState = -1;
                iState = 15;
                iCounter = 0;
                if (xHead.xEndAmulet != null)
                    xHead.xEndAmulet.bToBeDestroyed = true;

                xHead.xBody.xRenderComponent.AsAnimated().SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
                xHead.xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                xHead.xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                xHead.xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);

                Program.game.xRenderMaster.UnregisterRenderComponenent(xHead.xScreenCountDown);
                xHead.xOwner.xRenderComponent.SwitchAnimation(17, Animation.CancelOptions.IgnoreIfPlaying);
                xHead.xOwner.xRenderComponent.fPassedTicks = 10000f;
            }
            else if (byInstructionID == 103) // RegisterGroundCollider
            {
                // Adds a fixed 101x48 collider and marks the head owner defeated. Outside arena
                // practice it also adds a 31x6 ground flag trigger that checks players and runs on
                // clients.
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(270, 278, 101, 48)));
                xHead.xOwner.bDefeated = true;

                if (!CAS.RogueLikeSession.bInArenaPractice)
                {
                    GroundFlagTrigger xGround = new GroundFlagTrigger(FlagCodex.FlagID._Roguelike_ActivateGundamAlternateZoning, new BoxCollider(new Rectangle(165, 403, 31, 6)), new List<Collider>(), true);
                    xGround.bCheckVsPlayers = true;
                    xGround.bGatherFriends = true;
                    xGround.bRunOnClients = true;
                    xGround.bDisregardFlagOnClients = true;
                    Program.game.xLevelMaster.lxSceneTriggers.Add(xGround);
                }
            }
            else if (byInstructionID == 104)
            {
                // Turns on the head and both hand AIs; Init runs this last.
                xHead.bActive = true;
                xLeftHand.bActive = true;
                xRightHand.bActive = true;
            }
            else if (byInstructionID == 105)
            {
                // Removes the two camera triggers Init added.
                Program.game.xLevelMaster.lxSceneTriggers.Remove(xCameraGroundTrigger);
                Program.game.xLevelMaster.lxSceneTriggers.Remove(xCameraShouldersTrigger);
            }
        }
    }
}
