/*
 * Runs a boss-room encounter as a set of counters and state fields that OnInstruction sets and
 * Update advances once per tick. Init must run first: it builds the overlays, colliders, pillar,
 * amulet, fence segments and message text that Update, Render and most instructions use. OnAdd
 * loads the floor, and the head and hand AI fields must be assigned before the instructions and
 * Update states that use them. Several Update states set the cutscene master's bBreak to false
 * once their timing or input condition is met. Loot is generated only on a non-client (instruction
 * 200), sent by a server to clients through OnAdvancedNetworkMessage, and dropped at most once by
 * DropLoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class GundamBossBagman : Bagman
    {
        /// <summary>
        /// Fence segments in the order AddFencePart created them; the fence sweep in Update
        /// switches them by index, one every 5 ticks, so list order is sweep order.
        /// </summary>
        private List<SortedAnimated> lxLaserFence = new List<SortedAnimated>();
        /// <summary>
        /// Registered as a static collider in Init and unregistered either when state 6 ends or by
        /// instruction 101.
        /// </summary>
        private Collider colPillar;
        /// <summary>
        /// Created in Init but registered only by instruction 0; instruction 10 deactivates it
        /// instead of unregistering it.
        /// </summary>
        private Collider colPathBarrierMos;
        private SortedAnimated xPillar;
        private SortedAnimated xAmulet;
        private RenderComponent xColorOverlayWhite; // initialized in Init
        private RenderComponent xColorOverlayBlack;
        private RenderComponent xRenderFunction;
        /// <summary>
        /// Background texture shown at alpha 0.9 from Init; state 7 fades it and instruction 101
        /// removes it.
        /// </summary>
        private StaticRenderComponent xNiceOverlay;
        /// <summary>
        /// Guard that makes DropLoot run its body only once, however many of instructions 102 and
        /// 201 arrive.
        /// </summary>
        private bool bDroppedLoot = false;

        /// <summary>
        /// 1 sweeps the fence to animation 1, -1 sweeps it to animation 3, 0 leaves it alone; both
        /// sweeps set it back to 0 once every segment is done.
        /// </summary>
        private int iLaserState = 0;
        private int iLaserCounter = 0;
        /// <summary>
        /// Shared tick timer: Update increments it first on every call, and each state change
        /// resets it to 0, so state timings count from 1.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// 1 to 15 fades the hands from grey to white, one step per tick, then stops at 16; 30 to
        /// 139 is a wait that wraps to 1; 0 and 16 to 29 do nothing.
        /// </summary>
        private int iLerpColorCounter = 0;

        /// <summary>
        /// Cutscene phase driving the big branch in Update; phases 12, 15 and 1000 have no branch
        /// of their own and only get the white-overlay fade applied to every phase from 1 up.
        /// </summary>
        private int iState = 0;

        private int iPillarDisappearCounter = 0;

        /// <summary>
        /// In phase 3 it sets how far the message text is revealed, and in phase 4 it counts the
        /// fade-out ticks.
        /// </summary>
        private int iTextCounter = 0;

        /// <summary>
        /// Must be assigned before instruction 0, which marks it for destruction.
        /// </summary>
        public FlagInteractionTrigger xTrig = null;

        /// <summary>
        /// 1 fades the black overlay in up to 0.7; any other value fades it out.
        /// </summary>
        private int iBlackState = 0;

        private TextBatch xFunMessageTextBatch;

        /// <summary>
        /// The head and both hands are assigned outside this class and used without null checks by
        /// the instructions and Update states that reference them.
        /// </summary>
        public Behaviours.GundamHeadAI xHead = null;
        public Behaviours.GundamHandAI xLeftHand = null;
        public Behaviours.GundamHandAI xRightHand = null;
        /// <summary>
        /// Loaded in OnAdd; instruction 100 moves its render component into the below-sorted layer.
        /// </summary>
        private StaticEnvironment xFloor = null;

        private List<PreSeededLoot> lxLoot = new List<PreSeededLoot>();

        /// <summary>
        /// Instructions
        /// ID 0 -> Start Boss battle
        /// ID 1 -> Stop pillar from shining
        /// ID 2 -> Make amulet awake
        /// ID 3 -> Show amulet and make it float
        /// ID 4 -> Black out
        /// ID 5 -> Show the fun message
        /// ID 6 -> Fade out fun message
        /// ID 10 -> Make fence disappear
        /// ID 11 -> Show emote over the end amulet
        /// ID 12 -> Let the head update in the cutscene
        /// ID 13 -> Black out and move the end amulet above everything
        /// ID 14 -> Destroy the end amulet
        /// ID 100 -> Show clean floor and make hands targetable
        /// ID 101 -> Bring forth the hands
        /// ID 102 -> Drop loot and make bossfight not loop
        /// ID 103 -> Block the path, lock the camera and set the boss flag
        /// ID 104 -> Activate head and hands
        /// 
        /// PreSeeded ID 200 -> Generate loot
        /// PreSeeded ID 201 -> Drop loot
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 starts the fence sweep at iLaserCounter's current value, which is 0
            // unless an earlier sweep has run.
            if (byInstructionID == 0)
            {
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colPathBarrierMos);
                iLaserState = 1;
                xTrig.bToBeDestroyed = true;
                xPillar.xRenderComponent.fVirtualHeight = -1000f;
            }
            else if (byInstructionID == 1)
            {
                xPillar.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            else if (byInstructionID == 2)
            {
                // The white overlay jumps to 0.8 and Update takes 0.05 off per tick while iState
                // is at least 1, so the flash fades in about 16 ticks.
                iState = 1;
                iCounter = 0;
                xColorOverlayWhite.fAlpha = 0.8f;
            }
            else if (byInstructionID == 3)
            {
                xAmulet.xRenderComponent.fAlpha = 1;

                xAmulet.xRenderComponent.AsAnimated().SwitchAnimation(1);
                // Moves the amulet's render component from its current list into the GUI list;
                // instruction 101 later unregisters it again.
                Program.game.xRenderMaster.UnregisterRenderComponenent(xAmulet.xRenderComponent);
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xAmulet.xRenderComponent);
                // Phase 2 starts the amulet's rise with iCounter at 0; instructions 5 and 6 leave
                // iCounter alone, so the float motion carries on through phases 3 and 4.
                iState = 2;
                iCounter = 0;
            }
            else if (byInstructionID == 4)
            {
                iBlackState = 1;
            }
            else if (byInstructionID == 5)
            {
                // In phase 3 Update reveals the message text and sets bBreak to false only when
                // the text is fully shown and the action button is pressed.
                iState = 3;
            }
            else if (byInstructionID == 6)
            {
                // Phase 4 fades the text over 60 ticks and then moves on to phase 5 by itself.
                iState = 4;
                iTextCounter = 0;
            }
            else if (byInstructionID == 10)
            {
                // Reverse sweep: each segment switches to animation 3 in the same index order and
                // timing as the sweep from instruction 0.
                iLaserState = -1;
                iLaserCounter = 0;
                colPathBarrierMos.bIsActive = false;
            }
            else if (byInstructionID == 11)
            {
                iState = 10;
                iCounter = 0;
            }
            else if (byInstructionID == 12)
            {
                // Lets the head's own update run during the cutscene; its iCounter is pulled back
                // to 20 only when it is above 21, so 35 becomes 20 while 21 stays 21.
                xHead.xOwner.bUpdateInCutscene = true;
                if (xHead.iCounter > 21)
                {
                    xHead.iCounter = 20;
                }
            }
            else if (byInstructionID == 13)
            {
                // Phase 11 starts the glitter around the end amulet, the black overlay fades in,
                // and the end amulet's render component moves to the GUI list as instruction 3
                // does for the first amulet.
                iState = 11;
                iCounter = 0;
                iBlackState = 1;
                Program.game.xRenderMaster.UnregisterRenderComponenent(xHead.xEndAmulet.xRenderComponent);
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xHead.xEndAmulet.xRenderComponent);
            }
            else if (byInstructionID == 14)
            {
                xHead.xEndAmulet.bToBeDestroyed = true;
                iState = 12;
                iCounter = 0;
                // -1 is not 1, so Update fades the black overlay out.
                iBlackState = -1;
            }
            else if (byInstructionID == 100)
            {
                // Moves the floor into the below-sorted layer, then turns on every collider group
                // of both hands and makes them targetable.
                Program.game.xRenderMaster.UnregisterRenderComponenent(xFloor.xRenderComponent);
                Program.game.xRenderMaster.RegisterBelowSorted(xFloor.xRenderComponent);
                xLeftHand.xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                xRightHand.xOwner.xCollisionComponent.ActivateGroup(SoG.CollisionComponent.ColliderGroup.All);
                xLeftHand.xOwner.xBaseStats.bUntargetable = false;
                xRightHand.xOwner.xBaseStats.bUntargetable = false;
            }
            else if (byInstructionID == 101)
            {
                // Sets directly what phases 6 to 9 reach tick by tick: hands at their start
                // positions, pillar on animation 2 with its collider gone, screens on animation 1,
                // overlays cleared; phase 1000 then leaves Update's phase branch idle.
                Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_Startup_Short");
                xLeftHand.xOwner.xTransform.v2Pos = xLeftHand.v2StartPos;
                xRightHand.xOwner.xTransform.v2Pos = xRightHand.v2StartPos;

                Program.game.xRenderMaster.UnregisterRenderComponenent(xAmulet.xRenderComponent); // so just unregister we don't add to sorted again
                // Switching only below 2 keeps a pillar animation that is already at 2 or higher
                // from being restarted.
                if (xPillar.xRenderComponent.AsAnimated().iActiveAnimation < 2)
                {
                    xPillar.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }

                // When the head body is on animation 12, the hands keep their color and
                // iLerpColorCounter is set to 30, so Update waits 110 ticks and then fades them to
                // white over 15 ticks; otherwise they turn white at once.
                if (xHead.xBody.xRenderComponent.AsAnimated().iActiveAnimation == 12)
                {
                    xHead.xBody.xRenderComponent.AsAnimated().SwitchAnimation(13);
                    iLerpColorCounter = 30;
                }
                else
                {
                    xLeftHand.xOwner.xRenderComponent.cColor = Color.White;
                    xRightHand.xOwner.xRenderComponent.cColor = Color.White;
                }


                xLeftHand.xOwner.xRenderComponent.fVirtualHeight = 0f;
                xRightHand.xOwner.xRenderComponent.fVirtualHeight = 0f;

                xHead.xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(1);
                xHead.xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(1);
                xHead.xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(1);
                iBlackState = 0;
                // The overlays are null until Init has run, so each reset is guarded.
                if (xColorOverlayBlack != null)
                {
                    xColorOverlayBlack.fAlpha = 0f;
                }
                if (xColorOverlayWhite != null)
                {
                    xColorOverlayWhite.fAlpha = 0f;
                }
                if (xNiceOverlay != null)
                {
                    xNiceOverlay.fAlpha = 0f;
                    Program.game.xRenderMaster.UnregisterRenderComponenent(xNiceOverlay);
                }
                Program.game.xCollisionMaster.UnregisterCollider(colPillar);
                // Removing the delegate stops Render from being called, so the message text is no
                // longer drawn.
                Program.game.xRenderMaster.UnregisterRenderComponenent(xRenderFunction);
                iState = 1000;
            }
            else if (byInstructionID == 102)
            {
                // DropLoot does nothing after its first call; the black overlay then fades out and
                // the end amulet, if still present, is destroyed.
                DropLoot();
                iBlackState = -1;
                iState = 15;
                iCounter = 0;
                if (xHead.xEndAmulet != null)
                {
                    xHead.xEndAmulet.bToBeDestroyed = true;
                }
                xHead.xBody.xRenderComponent.AsAnimated().SwitchAnimation(11);
                xHead.xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(9);
                xHead.xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(9);
                xHead.xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(9);
                Program.game.xRenderMaster.UnregisterRenderComponenent(xHead.xScreenCountDown);

                xHead.xOwner.xRenderComponent.SwitchAnimation(17);
                xHead.xOwner.xRenderComponent.fPassedTicks = 10000f;
            }
            else if (byInstructionID == 103)
            {
                // This barrier is not kept in any field, so nothing in this class can later remove
                // it.
                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(new SoG.BoxCollider(new Rectangle(270, 278, 101, 48)));
                Program.game.xCamera.OverrideViewPort(new Vector2(325f, 348f));
                Program.GetTheGame().xCamera.bBeABanana = true;
                // Records the boss flag in the session's active flags.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.FlyingTemple_GundamBoss);
            }
            else if (byInstructionID == 104)
            {
                xHead.bActive = true;
                xLeftHand.bActive = true;
                xRightHand.bActive = true;
            }
            else if (byInstructionID == 200)
            {
                // Clients skip generation and receive the list from the server through
                // OnAdvancedNetworkMessage instead.
                if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    lxLoot = PreSeededLoot.GenerateListFromDropTable(xHead.xOwner.xEnemyDescription.lxLootTable, CAS.RandomInLogic, 200);
                    for (int i = 0; i < lxLoot.Count; i++)
                    {
                        // Makes every Y component non-negative: (0.5, -1) becomes (0.5, 1), and a
                        // Y of 0 stays zero.
                        if (lxLoot[i].v2Direction.Y <= 0f)
                        {
                            lxLoot[i].v2Direction.Y *= -1f;
                        }
                    }
                    if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                    {
                        // Layout: function byte 0, a count byte, then per item its ID, item type
                        // as Int32 and the X and Y direction; OnAdvancedNetworkMessage reads the
                        // ID as UInt16, so the types and order must match on both sides.
                        SoG.OutMessage outMsg = CreateMessage(true);
                        outMsg.Write((byte)0);
                        // The byte cast keeps only the low 8 bits of the count, so the list is
                        // sent in full only while it has at most 255 entries.
                        outMsg.Write((byte)lxLoot.Count);
                        for (int i = 0; i < lxLoot.Count; i++)
                        {
                            outMsg.Write(lxLoot[i].iID);
                            outMsg.Write((int)lxLoot[i].enItem);
                            outMsg.Write(lxLoot[i].v2Direction.X);
                            outMsg.Write(lxLoot[i].v2Direction.Y);
                        }
                        SendMessage(outMsg);
                    }
                }
            }
            else if (byInstructionID == 201)
            {
                DropLoot();
            }
        }

        /// <summary>
        /// Spawns each pre-seeded item: the first half of the list from (282, 307) and the rest
        /// from (363, 307), each with its Y direction cut to a third; it also turns off the head's
        /// own bDropsAnyLoot.
        /// </summary>
        public void DropLoot()
        {
            if (!bDroppedLoot)
            {
                bDroppedLoot = true;
                xHead.xOwner.bDropsAnyLoot = false;

                for (int i = 0; i < lxLoot.Count; i++)
                {
                    // Integer division: with 5 items Count / 2 is 2, so indices 0 and 1 use the
                    // left point and indices 2 to 4 use the right point.
                    if (i < lxLoot.Count / 2)
                    {
                        lxLoot[i].v2Direction.Y /= 3f;
                        // A non-negative X is flipped and doubled (0.4 becomes -0.8), while a
                        // negative X is kept as it is.
                        if (lxLoot[i].v2Direction.X >= 0f)
                        {
                            lxLoot[i].v2Direction.X *= -2f;
                        }
                        Program.game._EntityMaster_AddItem(lxLoot[i].iID, lxLoot[i].enItem, new Vector2(282, 307f), 0f, 1, lxLoot[i].v2Direction, true);
                    }
                    else
                    {
                        lxLoot[i].v2Direction.Y /= 3f;
                        // Mirror of the left side: a negative X is flipped and doubled (-0.3
                        // becomes 0.6), while a non-negative X is kept as it is.
                        if (lxLoot[i].v2Direction.X < 0f)
                        {
                            lxLoot[i].v2Direction.X *= -2f;
                        }
                        Program.game._EntityMaster_AddItem(lxLoot[i].iID, lxLoot[i].enItem, new Vector2(363, 307f), 0f, 1, lxLoot[i].v2Direction, true);
                    }
                    
                }
            }
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // The first byte selects the function; only 0 (loot list) is handled and any other
            // value is ignored.
            byte byFunction = msg.ReadByte();
            if (byFunction == 0)
            {
                //(0) Receive loot
                lxLoot = new List<PreSeededLoot>();
                byte byLength = msg.ReadByte();
                for (int i = 0; i < byLength; i++)
                {
                    // C# evaluates arguments left to right, so the fields are read in the order
                    // the server wrote them: ID, item type, then X and Y.
                    lxLoot.Add(new PreSeededLoot(msg.ReadUInt16(), (ItemCodex.ItemTypes)msg.ReadInt32(), new Vector2(msg.ReadSingle(), msg.ReadSingle())));
                }
            }
        }

        public override void OnAdd()
        {
            // Loads the floor at (138, 277); instruction 100 later moves its render component into
            // the below-sorted layer.
            xFloor = SoG.Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone009_FlyingTemple/Inside/BossRoom/floor", new Vector2(138, 277));
        }

        /// <summary>
        /// Runs once per tick in this order: the hand color fade, the fence sweep, the black
        /// overlay, the white overlay fade, then the branch for the current iState.
        /// </summary>
        public override void Update()
        {
            iCounter++;
            // Trace: counter 1 gives 1/15 of the way from grey (55, 55, 55) to white, counter 15
            // gives white, and the increment to 16 ends the fade.
            if (iLerpColorCounter > 0 && iLerpColorCounter <= 15)
            {
                Color c = Color.Lerp(new Color(55, 55, 55), Color.White, (iLerpColorCounter / 15f));
                xLeftHand.xOwner.xRenderComponent.cColor = c;
                xRightHand.xOwner.xRenderComponent.cColor = c;
                iLerpColorCounter++;
            }
            // Entered at 30 by instruction 101: the counter climbs to 140 and wraps to 1, so the
            // fade starts 110 ticks later.
            if (iLerpColorCounter >= 30)
            {
                iLerpColorCounter++;
                if (iLerpColorCounter == 140)
                {
                    iLerpColorCounter = 1;
                }
            }
            if (iLaserState == 1)
            {
                // Segment j switches on every fifth tick: with 6 segments they switch at counters
                // 0, 5 and so on up to 25, and at 30 j is 6, which ends the sweep.
                if (iLaserCounter % 5 == 0)
                {
                    int j = iLaserCounter / 5;
                    if (j < lxLaserFence.Count)
                    {
                        ((lxLaserFence[j].xRenderComponent) as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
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
                // Same timing as the forward sweep; IgnoreIfPlaying leaves a segment that is
                // already playing animation 3 as it is.
                if (iLaserCounter % 5 == 0)
                {
                    int j = iLaserCounter / 5;
                    if (j < lxLaserFence.Count)
                    {
                        ((lxLaserFence[j].xRenderComponent) as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        iLaserState = 0;
                    }
                }
                iLaserCounter++;
            }
            if (iBlackState == 1)
            {
                // Fading in from 0 to 0.7 takes about 100 ticks at 0.007 per tick; fading out from
                // 0.7 takes about 35 ticks at 0.02 per tick.
                if (xColorOverlayBlack.fAlpha < 0.7f)
                {
                    xColorOverlayBlack.fAlpha += 0.007f;
                }
            }
            else
            {
                if (xColorOverlayBlack.fAlpha > 0.0f)
                {
                    xColorOverlayBlack.fAlpha -= 0.02f;
                }
            }
            if (iState >= 1)
            {
                // Applies to every phase from 1 up, so any white flash set later, such as the 0.5
                // at the start of phase 7, fades the same way.
                if (xColorOverlayWhite.fAlpha > 0)
                {
                    xColorOverlayWhite.fAlpha -= 0.05f;
                }
            }
            if (iState >= 2 && iState <= 4)
            {
                // Decreasing Y raises the amulet: 1.2 per tick for 19 ticks, then a step that
                // shrinks from 1.2 at counter 20 to about 0.32 at counter 79, because the ramp
                // divides by 80 over a 60-tick span.
                if (iCounter < 20)
                {
                    xAmulet.xRenderComponent.xTransform.v2Pos.Y -= 1.2f;
                }
                else if (iCounter < 20 + 60)
                {
                    xAmulet.xRenderComponent.xTransform.v2Pos.Y -= 1.2f - ((iCounter - 20) / 80f) * 1.2f;
                }
                else
                {
                    // After counter 80 the per-tick step follows a sine with a 120-tick period and
                    // an amplitude of 0.4, so the amulet bobs around where the rise ended.
                    int j = (iCounter - 80) % 120;
                    float fCurrentNum = j / 120f; //  [0,1]
                    float fSin = (float)Math.Sin(6.28318548f * fCurrentNum);
                    xAmulet.xRenderComponent.xTransform.v2Pos.Y += fSin * 0.4f;
                }
                if (iState == 3)
                {
                    iTextCounter++;
                    // The reveal position is iTextCounter / 4, one step every 4 ticks; holding
                    // action before the end adds 2 more per tick, so the text then advances 0.75
                    // steps per tick.
                    xFunMessageTextBatch.OverridePosition(iTextCounter / 4);
                    if (!xFunMessageTextBatch.IsPositionAtEnd() && Program.game.xInput_Menu.Action.bDown)
                    {
                        iTextCounter += 2;
                    }
                    if (xFunMessageTextBatch.IsPositionAtEnd() && Program.game.xInput_Menu.Action.bPressed)
                    {
                        Program.game.xCutsceneMaster.bBreak = false;
                    }
                }
                else if (iState == 4)
                {
                    iTextCounter++;
                    // The fade lasts until iTextCounter passes 60; Render uses the same counter
                    // for its alpha, which reaches 0 at 60.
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
                // Phase 5 lasts counters 1 to 60: the sink speed falls from 0.5 to 0 per tick, and
                // glitter spawns every 6 ticks at first, every 5 ticks from counter 10, and so on
                // down to every tick from counter 50.
                float fLoadingAlpha = 1 - (iCounter / 60f);
                int frequency = 6 - iCounter / 10;
                if (frequency <= 0)
                {
                    // At counter 60, 6 - 60 / 10 is 0, so the interval is raised to 1 to keep the
                    // modulo below from dividing by zero.
                    frequency = 1;
                }

                if (iCounter % frequency == 0)
                {
                    Vector2 v2Dir = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual);
                    // Each burst spawns three glitter kinds 10 pixels below the amulet and 5
                    // pixels out along a random direction, with the speed rising from 0.6 to 1.2.
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0, 10) + (5f * v2Dir), SortedAnimated.SortedAnimatedEffects.Card_GlitterA, v2Dir * 0.6f, 30));
                    v2Dir = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0, 10) + (5f * v2Dir), SortedAnimated.SortedAnimatedEffects.Card_GlitterB, v2Dir * 0.8f, 30));
                    v2Dir = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0, 10) + (5f * v2Dir), SortedAnimated.SortedAnimatedEffects.Card_GlitterC, v2Dir * 1.2f, 30));
                }
                xAmulet.xRenderComponent.xTransform.v2Pos.Y += 0.5f * fLoadingAlpha;

                if (iCounter == 20)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Gund4m_Startup");
                }

                if (iCounter == 60)
                {
                    iCounter = 0;
                    iState = 6;
                }
            }
            else if (iState == 6)
            {
                // Phase 6 raises the amulet 6 per tick, with three glitters per tick aimed along Y
                // = 1 and a random X in [-0.6, 0.6), until Y drops below 190.
                xAmulet.xRenderComponent.xTransform.v2Pos.Y -= 6f;

                Vector2 v2Dir = new Vector2((float)CAS.RandomInVisual.NextDouble() * 1.2f - 0.6f, 1);
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0, 10) + (5f * v2Dir), SortedAnimated.SortedAnimatedEffects.Card_GlitterA, v2Dir * 1.6f, 30));
                v2Dir = new Vector2((float)CAS.RandomInVisual.NextDouble() * 1.2f - 0.6f, 1);
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0, 10) + (5f * v2Dir), SortedAnimated.SortedAnimatedEffects.Card_GlitterB, v2Dir * 1.8f, 30));
                v2Dir = new Vector2((float)CAS.RandomInVisual.NextDouble() * 1.2f - 0.6f, 1);
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0, 10) + (5f * v2Dir), SortedAnimated.SortedAnimatedEffects.Card_GlitterC, v2Dir * 2.2f, 30));

                if (xAmulet.xRenderComponent.xTransform.v2Pos.Y < 190)
                {
                    // End of the rise: the amulet is hidden, a 0.5 white flash starts, the pillar
                    // switches to animation 2 and loses its collider, a flash effect spawns at
                    // (320, 191), and both hands return to their start X.
                    xAmulet.xRenderComponent.fAlpha = 0f;
                    xHead.xBody.xRenderComponent.AsAnimated().SwitchAnimation(13);
                    xColorOverlayWhite.fAlpha = 0.5f;
                    iState = 7;
                    iCounter = 0;
                    xPillar.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    Program.game.xCollisionMaster.UnregisterCollider(colPillar);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(320, 191), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamAmuletFlash, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xLeftHand.xOwner.xTransform.v2Pos.X = xLeftHand.v2StartPos.X;
                    xRightHand.xOwner.xTransform.v2Pos.X = xRightHand.v2StartPos.X;
                }
            }
            else if (iState == 7)
            {
                // From counter 21 the overlay loses 0.01 per tick, so its 0.9 is gone within the
                // 100 ticks left before phase 8.
                if (iCounter > 20 && xNiceOverlay.fAlpha > 0)
                {
                    xNiceOverlay.fAlpha -= 0.01f;
                }
                if (iCounter == 40)
                {
                    xHead.xMidScreen.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                else if (iCounter == 50)
                {
                    xHead.xRightScreen.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    xHead.xLeftScreen.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                else if (iCounter > 50)
                {
                    xLeftHand.xOwner.xTransform.v2Pos.Y -= (1f - (iCounter - 50) / 70f) * 3f;
                    xRightHand.xOwner.xTransform.v2Pos.Y -= (1f - (iCounter - 50) / 70f) * 3f;
                    if (iCounter == 70)
                    {
                        xLeftHand.xOwner.xRenderComponent.SwitchAnimation(33);
                        xRightHand.xOwner.xRenderComponent.SwitchAnimation(32);
                    }
                    if (iCounter == 110)
                    {
                        // Starts the grey-to-white fade, which runs for 15 ticks and so finishes
                        // during phase 8.
                        iLerpColorCounter = 1;
                    }
                    if (iCounter == 120)
                    {
                        iState = 8;
                        iCounter = 0;
                        xLeftHand.xOwner.xRenderComponent.fVirtualHeight = 0f;
                        xRightHand.xOwner.xRenderComponent.fVirtualHeight = 0f;
                        xLeftHand.xOwner.xRenderComponent.SwitchAnimation(35);
                        xRightHand.xOwner.xRenderComponent.SwitchAnimation(34);
                    }
                }
            }
            else if (iState == 8)
            {
                // Drops both hands 10 per tick; only the left hand's Y is tested, and both hands
                // then stop on the left hand's start Y.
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
            }
            else if (iState == 9) //Smash
            {
                // The shake set on entering phase 9 is 60; it is then renewed at counters 10, 20,
                // 30, 40 and 50 with 50, 40, 30, 20 and 10.
                if (iCounter < 60)
                {
                    if (iCounter % 10 == 0)
                    {
                        Program.game.xCamera.SetShake(60-iCounter);
                    }
                    if (iCounter % 2 == 0)
                    {
                        // Rocks spawn at X 140 to 499 and Y 100 to 174 and fall at 3 to 4 per
                        // tick: small mini rocks every 2 ticks and larger ones every 12 ticks.
                        Vector2 v2Pos = new Vector2(140 + Program.game.randomInVisual.Next(360), 100 + Program.game.randomInVisual.Next(75));
                        _Effect_MovingAnimated anim = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini, new Vector2(0, 3f + (float)CAS.RandomInVisual.NextDouble() * 1f), 55, 15, 1f, RenderMaster.SubRenderLayer.Unregistered));
                        anim.SetFadeIn(15);
                    }
                    if (iCounter % 12 == 0)
                    {
                        Vector2 v2Pos = new Vector2(140 + Program.game.randomInVisual.Next(360), 100 + Program.game.randomInVisual.Next(75));
                        _Effect_MovingAnimated anim = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockSmall, new Vector2(0, 3f + (float)CAS.RandomInVisual.NextDouble() * 1f), 55, 15, 1f, RenderMaster.SubRenderLayer.Unregistered));
                        anim.SetFadeIn(20);
                    }
                }
                // Ten ticks after the last rocks spawn, the cutscene is let go.
                if (iCounter == 70)
                {
                    Program.game.xCutsceneMaster.bBreak = false; //Go to pt2
                }
            }
            else if (iState == 10)
            {
                // The dots emote appears at counter 10 over the end amulet, offset by (5, -10),
                // and the cutscene resumes at counter 120.
                if (iCounter == 10)
                {
                    SortedAnimated emote = Program.game._EffectMaster_AddEffect(new SortedAnimated(xHead.xEndAmulet.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    emote.xRenderComponent.v2OffsetRenderPos = new Vector2(5, -10);
                }
                if (iCounter == 120)
                {
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if (iState == 11)
            {
                // The interval drops by 1 every 20 ticks, from every 6 ticks at counters 1 to 19
                // to every tick from counter 100; from then on it stays at 1 until an instruction
                // changes the phase.
                int frequency = 6 - iCounter / 20;
                if (frequency <= 0)
                {
                    frequency = 1;
                }

                if (iCounter % frequency == 0)
                {
                    Vector2 v2Dir = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xHead.xEndAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0, 10) + (5f * v2Dir), SortedAnimated.SortedAnimatedEffects.Card_GlitterA, v2Dir * 0.6f, 30));
                    v2Dir = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xHead.xEndAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0, 10) + (5f * v2Dir), SortedAnimated.SortedAnimatedEffects.Card_GlitterB, v2Dir * 0.8f, 30));
                    v2Dir = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xHead.xEndAmulet.xRenderComponent.xTransform.v2Pos + new Vector2(0, 10) + (5f * v2Dir), SortedAnimated.SortedAnimatedEffects.Card_GlitterC, v2Dir * 1.2f, 30));
                }
            }
        }

        /// <summary>
        /// Called through the delegate component that Init registers above everything; it draws the
        /// message centred at (320, 180) only in phases 3 and 4.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            // The sub-scale is 1 when the font manager has a "Dialogue" category and 2 otherwise.
            float subScale = 2f;
            if (FontManager.dsxCategoryFonts.ContainsKey("Dialogue"))
            {
                subScale = 1f;
            }
            if (iState == 3)
            {
                xFunMessageTextBatch.Render(spriteBatch, new Vector2(320, 180), 1f, TextBatch.TextAlignment.Center, subScale);
            }
            else if (iState == 4)
            {
                // At iTextCounter 30 the text is drawn at half alpha, and at 60 it is fully
                // transparent.
                float fAlpha = 1f - iTextCounter / 60f;
                xFunMessageTextBatch.Render(spriteBatch, new Vector2(320, 180), 1f, TextBatch.TextAlignment.Center, subScale, Color.White * fAlpha);
            }
        }

        /// <summary>
        /// Six segments from X 295 to 345 in steps of 10, higher at the ends than in the middle;
        /// the order of these calls is the order of both sweeps.
        /// </summary>
        public void InitFenceParts()
        {
            AddFencePart(new Vector2(295, 407));
            AddFencePart(new Vector2(305, 404));
            AddFencePart(new Vector2(315, 401));
            AddFencePart(new Vector2(325, 401));
            AddFencePart(new Vector2(335, 404));
            AddFencePart(new Vector2(345, 407));
        }

        /// <summary>
        /// Must run before Update or Render, both of which use the components created here without
        /// null checks.
        /// </summary>
        public void Init()
        {
            InitFenceParts();

            xNiceOverlay = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/BossRoom/overlay"), new SoG.TransformComponent(Microsoft.Xna.Framework.Vector2.Zero));
            xNiceOverlay.v2Offset = Vector2.Zero;
            Program.game.xRenderMaster.RegisterBackground(xNiceOverlay);
            xNiceOverlay.fAlpha = 0.9f;
            // Update leaves drawing to Render, which this delegate calls from the above-all layer
            // until instruction 101 unregisters it.
            xRenderFunction = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(Render));
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xRenderFunction);

            // The pillar collider is active at once, but the path barrier is only created here;
            // instruction 0 registers it.
            colPillar = new BoxCollider(new Rectangle(309, 327, 23, 15));
            Program.game.xCollisionMaster.RegisterStaticCollider(colPillar);
            colPathBarrierMos = new BoxCollider(new Rectangle(279, 400, 84, 18));

            xPillar = new SortedAnimated(new Vector2(321, 334), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BossAmuletPillar, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
            Program.game._EffectMaster_AddEffect(xPillar);
            xAmulet = new SortedAnimated(new Vector2(321, 318), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BossAmulet, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
            Program.game._EffectMaster_AddEffect(xAmulet);

            // The amulet stays invisible until instruction 3 sets its alpha to 1.
            xAmulet.xRenderComponent.fAlpha = 0f;

            // The null checks let a second call to Init keep the existing overlays instead of
            // registering another pair.
            if (xColorOverlayWhite == null)
            {
                xColorOverlayWhite = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.White);
                xColorOverlayWhite.fAlpha = 0f;
                Program.game.xRenderMaster.RegisterAboveSorted(xColorOverlayWhite);
            }
            if (xColorOverlayBlack == null)
            {
                xColorOverlayBlack = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                xColorOverlayBlack.fAlpha = 0f;
                Program.game.xRenderMaster.RegisterAboveSorted(xColorOverlayBlack);
            }

            string sText = "";

            sText = CAS.GetLibraryText("DialogueSnippets", "AmaletAwakens");
            SpriteFont xFont = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Reg7);
            xFunMessageTextBatch = new TextBatch(xFont, sText, Color.White);
            xFunMessageTextBatch.MakeTextCentered(240);
            // Starting the reveal position at 0 keeps the text hidden until phase 3 advances it.
            xFunMessageTextBatch.OverridePosition(0);
        }

        /// <summary>
        /// Appends the segment to lxLaserFence, so call order sets the sweep order, and hands it to
        /// the effect master, which drives its animation.
        /// </summary>
        public void AddFencePart(Vector2 v2Pos)
        {
            SortedAnimated anim = new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_LaserFenceGreen, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
            lxLaserFence.Add(anim);
            Program.game._EffectMaster_AddEffect(anim);
        }
    }
}
