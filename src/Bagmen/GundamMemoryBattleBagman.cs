/*
 * Runs a scripted boss room whose intro, end and loot are driven by numbered cutscene
 * instructions. OnAdd loads the floor, and Init builds the overlays, the text and the barrier
 * collider; Init must run before the first Update, because Update reads the black overlay every
 * frame. OnInstruction mostly sets iState, iBlackState or iLaserState and resets iCounter. Update
 * advances every running effect each frame: the hands' colour lerp, the fence animations, the
 * overlay fades and the state machine. Several states hand control back by setting the cutscene's
 * bBreak to false. Loot is rolled by the server or a single player, sent to clients as message 0,
 * and rebuilt in OnAdvancedNetworkMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SoG;
using Nuclex.UserInterface.Controls.Desktop;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;
using Nuclex.UserInterface.Controls;
using Behaviours;

namespace Bagmen
{
    public class GundamMemoryBattleBagman : Bagman
    {
        /// <summary> The arcade mode's scripted steps of this fight; OnInstruction has no branch for them. </summary>
        public enum GundamBoyScript
        {
            RogueLike_Intro_Part1 = 150, RogueLike_Intro_Part2, HandsOnlyExpectYouDead, YouGonnaBePunchedUpHard3Times,
        }

        Collider colPillar;
        Collider colPathBarrierMos;
        List<SortedAnimated> lxLaserFence = new List<SortedAnimated>();
        List<PreSeededLoot> lxLoot = new List<PreSeededLoot>();
        /// <summary>
        /// The white overlay is a flash that fades out, the black one dims the room,
        /// xRenderFunction draws Render above everything, and xNiceOverlay is a background texture
        /// that fades as the hands gain colour.
        /// </summary>
        RenderComponent xColorOverlayWhite;
        RenderComponent xColorOverlayBlack;
        RenderComponent xRenderFunction;
        StaticRenderComponent xNiceOverlay;

        bool bDroppedLoot;

        public GundamHeadAI xHead;
        public GundamHandAI xLeftHand;
        public GundamHandAI xRightHand;

        public FlagInteractionTrigger xTrig;

        /// <summary>
        /// 0 is off, 1 is RGB.
        /// </summary>
        int iLaserState;
        /// <summary>
        /// Frames since the fence sequence began. The part at index iLaserCounter / 5 is switched
        /// on every fifth frame.
        /// </summary>
        int iLaserCounter;

        /// <summary>
        /// Frames since the last state change. It is incremented at the top of Update, so a test
        /// such as `iCounter == 20` fires on the 20th frame after a reset to 0.
        /// </summary>
        int iCounter;
        /// <summary>
        /// Values 1 to 15 run the colour lerp, and 16 is where it rests. Values 30 to 139 are a
        /// delay, after which it wraps to 1 and the lerp runs once.
        /// </summary>
        int iLerpColorCounter;

        /// <summary>
        /// Scripted phase. 1 fades the white flash, 2 to 4 handle the boot text, 5 to 9 cover
        /// startup, the rising hands and their landing, 10 waits, and 11 is the amulet glitter.
        /// Other values fall through to no branch.
        /// </summary>
        int iState;
        int iPillarDisappearCounter;
        int iTextCounter;

        int iBlackState;

        TextBatch xFunMessageTextBatch;

        StaticEnvironment xFloor;
        public override void OnAdd()
        {
            // Instruction 100 later moves this floor's render component below the sorted layer,
            // and instruction 101 lowers its virtual height.
            xFloor = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone009_FlyingTemple/Inside/BossRoom/floor",
                new Vector2(138, 277), Vector2.Zero, 0f);
        }
        public override void Update()
        {
            iCounter++;

            // // // // // // // // // // 
            // Turn Color On / Off //
            if (iLerpColorCounter > 0 && iLerpColorCounter <= 15)
            {
                // With iLerpColorCounter at 8, t = 8/15 ≈ 0.53. The grey 55 rises to about 162 per
                // channel, and the overlay alpha falls to 0.9 × 0.47 ≈ 0.42.
                Color colLerp = Color.Lerp(new Color(55,55,55), Color.White, iLerpColorCounter / 15f);
                xLeftHand.xOwner.xRenderComponent.cColor = colLerp;
                xRightHand.xOwner.xRenderComponent.cColor = colLerp;
                xNiceOverlay.fAlpha = 0.9f * (1f - (iLerpColorCounter / 15f));
                iLerpColorCounter++;
            }

            // Pause between
            if (iLerpColorCounter >= 30)
            {
                // This block only counts; the lerp block above does not run here because the value
                // is above 15.
                iLerpColorCounter++;
                if (iLerpColorCounter == 140)
                    iLerpColorCounter = 1;
            }

            // // // // // // // // // 
            // Drop Laser Fence //
            if (iLaserState == 1)
            {
                // Trace for six parts: counter 0 lights part 0, 5 lights part 1, and 25 lights
                // part 5. At 30 the index is 6, which is past the list, so the sequence stops.
                if (iLaserCounter % 5 == 0)
                {
                    int iIndex = iLaserCounter / 5;
                    if (iIndex < lxLaserFence.Count)
                    {
                        (lxLaserFence[iIndex].xRenderComponent as AnimatedRenderComponent)
                            .SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        iLaserState = 0;
                    }
                }
                iLaserCounter++;
            }
            else if (iLaserState == -1)
            {
                if (iLaserCounter % 5 == 0)
                {
                    int iIndex = iLaserCounter / 5;
                    if (iIndex < lxLaserFence.Count)
                    {
                        (lxLaserFence[iIndex].xRenderComponent as AnimatedRenderComponent)
                            .SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        iLaserState = 0;
                    }
                }
                iLaserCounter++;
            }

            // // // // // // // // // 
            // Switch Black State //
            if (iBlackState == 1)
            {
                // Dimming climbs 0.007 per frame to 0.7, about 100 frames. Every other value of
                // iBlackState, including -1, fades out at 0.02 per frame, about 35 frames from
                // 0.7.
                if (xColorOverlayBlack.fAlpha < 0.7f)
                    xColorOverlayBlack.fAlpha += 0.007f;
            }
            else
            {
                if (xColorOverlayBlack.fAlpha > 0)
                    xColorOverlayBlack.fAlpha -= 0.02f;
            }

            // // // // // // // // // 
            // Fade White Overlay //
            if (iState >= 1 && xColorOverlayWhite.fAlpha > 0)
            {
                // From instruction 2's 0.8, the flash is gone after 16 frames. It keeps fading in
                // any later state.
                xColorOverlayWhite.fAlpha -= 0.05f;
            }

            // // // // // // // // // 
            // Head Boots Up //
            if (iState >= 2 && iState <= 4)
            {
                if (iState == 3)
                {
                    iTextCounter++;
                    // The reveal position is a quarter of the counter, so by default one character
                    // appears every four frames.
                    xFunMessageTextBatch.OverridePosition(iTextCounter / 4);

                    // Holding Action adds 2 more per frame, making the reveal three times as fast.
                    if (!xFunMessageTextBatch.IsPositionAtEnd() && Program.game.xInput_Menu.Action.bDown)
                        iTextCounter += 2;

                    // Toggle to go
                    if (xFunMessageTextBatch.IsPositionAtEnd() && Program.game.xInput_Menu.Action.bPressed)
                    {
                        // Action is accepted only once the whole text is shown; it then lets the
                        // cutscene go on.
                        Program.game.xCutsceneMaster.bBreak = false;
                        return;
                    }
                }
                else if (iState == 4)
                {
                    iTextCounter++;
                    // Over these 60 frames Render fades the text alpha from 1 to 0. After that the
                    // black overlay starts fading out and the startup state begins.
                    if (iTextCounter > 60)
                    {
                        iState = 5;
                        iBlackState = 0;
                        iCounter = 0;
                    }
                }
            }
            else if (iState == 5)
            {
                if (iCounter == 20)
                    Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_Startup");

                if (iCounter == 60)
                {
                    iCounter = 0; iState = 6;
                }
            }
            else if (iState == 6)
            {

            }
            else if (iState == 7)
            {
                // The background overlay starts fading 20 frames in, at 0.01 per frame.
                if (iCounter > 20 && xNiceOverlay.fAlpha > 0)
                    xNiceOverlay.fAlpha -= 0.01f;

                if (iCounter == 40)
                {
                    xHead.xMidScreen.xRenderComponent.AsAnimated()
                        .SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter == 50)
                {
                    xHead.xRightScreen.xRenderComponent.AsAnimated()
                        .SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    xHead.xLeftScreen.xRenderComponent.AsAnimated()
                        .SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter > 50)
                {
                    // Each frame the hands rise 3 × (1 − (c − 50)/70) pixels. That is about 2.96
                    // at frame 51 and 0 at frame 120, about 103.5 pixels in total.
                    xLeftHand.xOwner.xTransform.v2Pos.Y -= (1f - ((iCounter - 50) / 70f)) * 3;
                    xRightHand.xOwner.xTransform.v2Pos.Y -= (1f - ((iCounter - 50) / 70f)) * 3;

                    if (iCounter == 70)
                    {
                        xLeftHand.xOwner.xRenderComponent.SwitchAnimation(33,
                            Animation.CancelOptions.IgnoreIfPlaying);
                        xRightHand.xOwner.xRenderComponent.SwitchAnimation(32,
                            Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    if (iCounter == 110)
                    {
                        // Starts the colour lerp, so the hands brighten over frames 110 to 125
                        // while this state ends at 120.
                        iLerpColorCounter = 1;
                    }
                    if (iCounter == 120)
                    {
                        iState = 8; iCounter = 0;
                        xLeftHand.xOwner.xRenderComponent.fVirtualHeight = 0; // hide sorted
                        xRightHand.xOwner.xRenderComponent.fVirtualHeight = 0; // hide sorted
                        xLeftHand.xOwner.xRenderComponent.SwitchAnimation(35,
                            Animation.CancelOptions.IgnoreIfPlaying);
                        xRightHand.xOwner.xRenderComponent.SwitchAnimation(34,
                            Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }            
            }
            // falling down
            else if (iState == 8)
            {
                xLeftHand.xOwner.xTransform.v2Pos.Y += 10;
                xRightHand.xOwner.xTransform.v2Pos.Y += 10;
                // The left hand's height decides the landing, and both hands are snapped to the
                // same Y so they land together.
                if (xLeftHand.xOwner.xTransform.v2Pos.Y >= xLeftHand.v2StartPos.Y)
                {
                    xLeftHand.xOwner.xTransform.v2Pos.Y = xLeftHand.v2StartPos.Y;
                    xRightHand.xOwner.xTransform.v2Pos.Y = xLeftHand.v2StartPos.Y;
                    iState = 9; iCounter = 0;

                    Program.game.xCamera.SetShake(60);
                }
            }
            // landing
            else if (iState == 9)
            {
                if (iCounter < 60)
                {
                    if (iCounter % 10 == 0)
                    {
                        // The shake restarts every 10 frames with a smaller amount: 60, 50, 40,
                        // 30, 20, 10.
                        Program.game.xCamera.SetShake(60 - iCounter);
                    }

                    if (iCounter % 2 == 0)
                    {
                        // `Next(360)` and `Next(75)` give x from 140 to 499 and y from 100 to 174.
                        // The rocks fall at 3 to 4 pixels per frame.
                        Vector2 v2Pos = new Vector2(140 + Program.game.randomInVisual.Next(360), 100 + Program.game.randomInVisual.Next(75));
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos,
                            SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini,
                            new Vector2(0, 3f + (float)CAS.RandomInVisual.NextDouble() * 1))).SetFadeIn(15);
                    }

                    if (iCounter % 12 == 0)
                    {
                        Vector2 v2Pos = new Vector2(140 + Program.game.randomInVisual.Next(360), 100 + Program.game.randomInVisual.Next(75));
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos,
                            SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockSmall,
                            new Vector2(0, 3f + (float)CAS.RandomInVisual.NextDouble() * 1))).SetFadeIn(20);
                    }
                }
                if (iCounter == 70)
                {
                    // Control returns to the cutscene 10 frames after the last rock spawns.
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            // falling down after fight
            else if (iState == 10)
            {
                if (iCounter == 120)
                {
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            // deactivate amulet
            else if (iState == 11)
            {
                // The spawn interval shrinks with time: every 6 frames during frames 0–19, 5
                // during 20–39, down to 1 at frame 100. From frame 120 the value would be 0 or
                // less, so it is held at 1, which avoids a modulo by zero.
                int iPerc = 6 - iCounter / 20;
                if (iPerc <= 0)
                    iPerc = 1;

                if (iCounter % iPerc == 0)
                {
                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    // Each burst sends three glitter kinds out from just below the amulet,
                    // starting 5 pixels along a random direction and moving at 0.6, 0.8 and 1.2.
                    Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(xHead.xEndAmulet.xRenderComponent.xTransform.v2Pos 
                            + new Vector2(0, 10) + (v2Dir * 5),
                        SortedAnimated.SortedAnimatedEffects.Card_GlitterA, v2Dir * 0.6f, 30));

                    v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(xHead.xEndAmulet.xRenderComponent.xTransform.v2Pos
                            + new Vector2(0, 10) + (v2Dir * 5),
                        SortedAnimated.SortedAnimatedEffects.Card_GlitterB, v2Dir * 0.8f, 30));

                    v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(xHead.xEndAmulet.xRenderComponent.xTransform.v2Pos
                            + new Vector2(0, 10) + (v2Dir * 5),
                        SortedAnimated.SortedAnimatedEffects.Card_GlitterC, v2Dir * 1.2f, 30));
                }
            }
        }

        public void Render(SpriteBatch spriteBatch)
        {
            if (iState == 3)
            {
                // The centre (320, 180) is the middle of the 640×360 area the overlays cover.
                xFunMessageTextBatch.Render(spriteBatch, new Vector2(320, 180), 1f, TextBatch.TextAlignment.Center, 2f);
            }
            else if (iState == 4)
            {
                float fAlpha = 1f - (iTextCounter / 60f);
                xFunMessageTextBatch.Render(spriteBatch, new Vector2(320, 180), 1f, TextBatch.TextAlignment.Center, 2f, Color.White * fAlpha);
            } 
        }

        public void InitFenceParts()
        {
            // Six parts form a shallow arch, x from 295 to 345 and y rising from 407 to 401 and
            // back. All of them lie inside the barrier rectangle set in Init.
            AddFencePart(new Vector2(295, 407));
            AddFencePart(new Vector2(305, 404));
            AddFencePart(new Vector2(315, 401));
            AddFencePart(new Vector2(325, 401));
            AddFencePart(new Vector2(335, 404));
            AddFencePart(new Vector2(345, 407));
        }

        public void Init()
        {
            xNiceOverlay = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/BossRoom/overlay"),
                new TransformComponent(Vector2.Zero));
            // The overlay is added at 0.9 alpha. The colour lerp in Update and state 7 fade it out
            // later.
            xNiceOverlay.v2Offset = Vector2.Zero;
            Program.game.xRenderMaster.RegisterBackground(xNiceOverlay);
            xNiceOverlay.fAlpha = 0.9f;

            xRenderFunction = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xRenderFunction);

            colPathBarrierMos = new BoxCollider(new Rectangle(279, 400, 84, 18));

            // The null checks keep a repeat call from registering a second coloured overlay.
            if (xColorOverlayWhite == null)
            {
                xColorOverlayWhite = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.White);
                xColorOverlayWhite.fAlpha = 0;
                Program.game.xRenderMaster.RegisterAboveSorted(xColorOverlayWhite);
            }

            if (xColorOverlayBlack == null)
            {
                xColorOverlayBlack = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                xColorOverlayBlack.fAlpha = 0;
                Program.game.xRenderMaster.RegisterAboveSorted(xColorOverlayBlack);
            }

            string sMsg = "";
            sMsg = CAS.GetLibraryText("DialogueSnippets", "AmaletAwakens");
            SpriteFont xFontDialogue = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Bold10);
            
            xFunMessageTextBatch = new TextBatch(xFontDialogue, sMsg, Color.White);
            xFunMessageTextBatch.MakeTextCentered(240);
            // Position 0 hides the text, so the reveal in state 3 starts from nothing.
            xFunMessageTextBatch.OverridePosition(0);
        }

        public void AddFencePart(Vector2 v2Pos)
        {
            // The part is created with no layer and no region and handed to the effect master;
            // Update drives its animation through lxLaserFence.
            SortedAnimated xLaser = new SortedAnimated(v2Pos, 
                SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_LaserFenceGreen,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);

            lxLaserFence.Add(xLaser);
            Program.game._EffectMaster_AddEffect(xLaser);
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Drop path barrier
                Program.game.xCollisionMaster.RegisterStaticCollider(colPathBarrierMos);

                // Starts the fence sequence in Update. The barrier collider registered just above
                // is what actually blocks the path.
                iLaserState = 1;

                iState = 6;
                return;
            }
            else if (byInstructionID == 1)
            {

            }
            else if (byInstructionID == 2)
            {
                iState = 1;
                iCounter = 0;
                // The white flash is set to 0.8 here, and Update fades it while iState is at least
                // 1.
                xColorOverlayWhite.fAlpha = 0.8f;
                return;
            }
            else if (byInstructionID == 3)
            {
                iState = 2;
                iCounter = 0;
                return;
            }
            // Mos black overlay
            else if (byInstructionID == 4)
            {
                iBlackState = 1;
                return;
            }
            else if (byInstructionID == 5)
            {
                iState = 3;
                return;
            }
            else if (byInstructionID == 6)
            {
                iState = 4;
                iTextCounter = 0;
                return;
            }
            else if (byInstructionID == 10)
            {
            }
            // // Falling Down
            else if (byInstructionID == 11)
            {
                iState = 10;
                iCounter = 0;
                return;
            }
            // Head Close Mouth
            else if (byInstructionID == 12)
            {
                xHead.xOwner.bUpdateInCutscene = true;
                // The head's own counter is pulled back to 20 whenever it is past 21.
                if (xHead.iCounter > 21)
                    xHead.iCounter = 20;
            }
            // Fade Overlays Then Amulet Glow
            else if (byInstructionID == 13)
            {
                iState = 11;
                iCounter = 0;
                iBlackState = 1;
                // The amulet is moved to the GUI render pass while the black overlay dims and
                // glitter spawns around it.
                Program.game.xRenderMaster.UnregisterRenderComponenent(xHead.xEndAmulet.xRenderComponent);
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xHead.xEndAmulet.xRenderComponent);
            }
            else if (byInstructionID == 14)
            {
                xHead.xEndAmulet.bToBeDestroyed = true;
                iState = 12;
                iCounter = 0;
                // -1 makes Update fade the black overlay out. State 12 has no branch there.
                iBlackState = -1;
            }
            else if (byInstructionID == 100)
            {
                Program.game.xRenderMaster.UnregisterRenderComponenent(xFloor.xRenderComponent);
                Program.game.xRenderMaster.RegisterBelowSorted(xFloor.xRenderComponent);
                // Until this instruction the hands neither collide nor can be targeted.
                xLeftHand.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                xRightHand.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);


                xLeftHand.xOwner.xBaseStats.bUntargetable = false;
                xRightHand.xOwner.xBaseStats.bUntargetable = false;
            }
            // End Boss / Undo Reset Situation (Lazy Ass)
            else if (byInstructionID == 101)
            {
                // Head is invisible at this point so just set the position to be here
                xLeftHand.xOwner.xTransform.v2Pos = xLeftHand.v2StartPos;
                xRightHand.xOwner.xTransform.v2Pos = xRightHand.v2StartPos;

                // If head is not active, we have to fix the color because cutscene is being setup
                if (xHead.xBody.xRenderComponent.AsAnimated().iActiveAnimation == 12)
                {
                    xHead.xBody.xRenderComponent.AsAnimated()
                        .SwitchAnimation(13, Animation.CancelOptions.IgnoreIfPlaying);
                    iLerpColorCounter = 30;
                }
                else
                {
                    xLeftHand.xOwner.xRenderComponent.cColor = Color.White;
                    xRightHand.xOwner.xRenderComponent.cColor = Color.White;
                }

                xLeftHand.xOwner.xRenderComponent.fVirtualHeight = 0; 
                xRightHand.xOwner.xRenderComponent.fVirtualHeight = 0; 
                xHead.xRightScreen.xRenderComponent.AsAnimated()
                    .SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                xHead.xLeftScreen.xRenderComponent.AsAnimated()
                    .SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                xHead.xMidScreen.xRenderComponent.AsAnimated()
                    .SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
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
                Program.game.xCollisionMaster.UnregisterCollider(colPillar);

                Program.game.xRenderMaster.UnregisterRenderComponenent(xRenderFunction);

                // 1000 matches no branch in Update, so the state machine idles. Effects driven by
                // the other counters keep running.
                iState = 1000; // hacky

                xFloor.xRenderComponent.fVirtualHeight -= 1000;
            }
            // Fade Overlay Again and Remove Boots
            else if (byInstructionID == 102)
            {
                DropLoot();
                iBlackState = -1;
                iState = 15;
                iCounter = 0;

                xHead.xBody.xRenderComponent.AsAnimated().SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
                xHead.xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                xHead.xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                xHead.xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                Program.game.xRenderMaster.UnregisterRenderComponenent(xHead.xScreenCountDown);

                xHead.xOwner.xRenderComponent.SwitchAnimation(17,
                    Animation.CancelOptions.IgnoreIfPlaying);
                // Animation 17 starts with 10000 ticks already passed instead of from zero.
                xHead.xOwner.xRenderComponent.fPassedTicks = 10000f;
            }
            // Add Teleport
            else if (byInstructionID == 103)
            {
                // Registers a static box collider at (270, 278), 101×48 in size, before
                // OpenTeleport marks the head defeated.
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(270, 278, 101, 48)));
                OpenTeleport();
            }
            // Sometimes, a boss is already dead when the player enters, so we have to undo most of this.
            else if (byInstructionID == 104)
            {
                xHead.bActive = true;
                xLeftHand.bActive = true;
                xRightHand.bActive = true;
            }
            // // // // // // // // // // 
            // Respawn Loot Establish //
            else if (byInstructionID == 200)
            {
                // The server, or a game with no network, rolls the loot; a client waits for the
                // server's message 0.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    lxLoot = PreSeededLoot.GenerateListFromDropTable(xHead.xOwner.xEnemyDescription.lxLootTable, CAS.RandomInLogic, 200);

                    // force the items to fall above the player
                    for (int i = 0; i < lxLoot.Count; i++)
                    {
                        // A negative Y direction is flipped; a direction of exactly 0 stays 0.
                        if (lxLoot[i].v2Direction.Y <= 0)
                            lxLoot[i].v2Direction.Y *= -1;
                    }

                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        OutMessage xMessage = CreateMessage(true);
                        // The layout is a type byte of 0, a count byte, then for each item its id,
                        // item type as int, and direction X and Y. OnAdvancedNetworkMessage reads
                        // them back in this exact order.
                        xMessage.Write((byte)0);
                        xMessage.Write((byte)lxLoot.Count);
                        for (int i = 0; i < lxLoot.Count; i++)
                        {
                            xMessage.Write(lxLoot[i].iID);
                            xMessage.Write((int)lxLoot[i].enItem);
                            xMessage.Write(lxLoot[i].v2Direction.X);
                            xMessage.Write(lxLoot[i].v2Direction.Y);
                        }
                        SendMessage(xMessage);
                    }
                }
            }
            // // // // // // // // // // 
            // Respawn Loot Drop //
            else if (byInstructionID == 201)
            {
                DropLoot();
            }
        }

        public void OpenTeleport()
        {
            // Marks the head's owner as defeated; instruction 103 calls this right after adding
            // its collider.
            xHead.xOwner.bDefeated = true;
        }
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byMessageType = msg.ReadByte();
            // // // // // // // // // // 
            // Respawn Loot Establish //
            if (byMessageType == 0)
            {
                // The list is replaced rather than appended to. C# evaluates arguments left to
                // right, so the two ReadSingle calls give X and then Y, as they were written.
                lxLoot = new List<PreSeededLoot>();
                byte byLootCount = msg.ReadByte();
                for (int i = 0; i < byLootCount; i++)
                {
                    lxLoot.Add(new PreSeededLoot(msg.ReadUInt16(),
                        (ItemCodex.ItemTypes)msg.ReadInt32(),
                        new Vector2(msg.ReadSingle(), msg.ReadSingle())));
                }
            }
        }

        public void DropLoot()
        {
        }
    }
}
