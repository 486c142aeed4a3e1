/*
 * Runs a timed train-and-switch challenge on top of the inherited train bagman, together with a
 * scripted walk by one NPC who pushes puzzle boxes. OnAdd places the switches, the warning lamps,
 * a column of ten fence blocks, a gate and a blockade collider, and looks up the NPC.
 * OnInstruction is called locally or relayed over the network and moves the shared state fields.
 * Instruction 3 sets iState to 2 and iPState to 1, which starts both the walk in PuzzleUpdate and
 * train spawning in Update. Each Update advances the walk one frame while gameplay is Playing and
 * steps the fence animation by iLaserState. On non-clients with iState 2, it also spawns trains on
 * a 130-frame cycle and randomly throws switches every 120 frames.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using SoG;
using Behaviours;

namespace Bagmen
{
    public class ToyFactoryTrainChallengeBagman : ToyFactoryTrainStuffBagman
    {
        /// <summary>
        /// Frame clock for train spawning and switch throwing. It only advances on non-clients
        /// while iState is 2, and its remainders mod 130 and mod 120 pick the frames that act.
        /// </summary>
        private int iCounter;  // Can roll over, careful
        /// <summary>
        /// Counts spawn calls, relayed ones included. On difficulty 0, Update reads it mod 4 to
        /// skip some spawns.
        /// </summary>
        private int iTrainLoops;

        /// <summary>
        /// Frame clock for the fence sweep. Dividing it by 8 selects which of the ten fence parts
        /// changes next.
        /// </summary>
        private int iOffCounter;
        /// <summary>
        /// Ten block effects stacked at x 385 from y 134 to 233, in steps of 11. Update indexes
        /// them 0 to 9 during a sweep.
        /// </summary>
        private List<SortedAnimated> lxFenceParts = new List<SortedAnimated>();
        /// <summary>
        /// Spans x 378 to 392 and y 123 to 243, so it covers the whole fence column. Instruction 0
        /// registers it and instruction 7 unregisters it.
        /// </summary>
        private Collider colRightBlockade = new BoxCollider(new Rectangle(378, 123, 14, 120));
        /// <summary>
        /// Spans y 275 to 336 under the four fixed blocks at y 296 to 329. It is registered once in
        /// OnAdd and never removed here.
        /// </summary>
        private Collider colRightBottomBlockade = new BoxCollider(new Rectangle(379, 275, 12, 61));
        /// <summary>
        /// Frames spent in the current iPState. Every state change resets it to 0, and PuzzleUpdate
        /// increments it before branching, so the first frame of a state sees 1.
        /// </summary>
        private int iPCounter;

        /// <summary>
        /// Beyond the values listed, state 12 hands off to 13, which only fires instruction 7 once
        /// 50 frames have passed.
        /// </summary>
        private int iPState;  // 0 - idle, 1 - in lab, 2 - in lab, push, 3 - back in lab, push to 0, 4 - return to 0, push, 5 - back in lab 6 - leave into mid, 7 - loop, 8 - explained everything, 10 - final puzzle 1, 11 - final puzzle 1 push, 12 - final puzzle 1 push
        /// <summary>
        /// Update spawns trains and throws switches only while this is 2. Instructions 3 and 6 set
        /// it to 2, and the script sets it to 3 to stop the trains.
        /// </summary>
        private int iState;
        /// <summary>
        /// 0 leaves the fence alone, 1 sweeps the parts to animation 0, and 2 sweeps them to
        /// animation 2.
        /// </summary>
        private int iLaserState;
 
        /// <summary>
        /// PuzzleUpdate indexes lxBoxes 0 to 3. On non-clients this must be set, with at least four
        /// boxes, before the script reaches its first push frame.
        /// </summary>
        private BoxPuzzle xBlockPuzzle;

        /// <summary>
        /// Passed unchanged to every engine and cart the two spawners create.
        /// </summary>
        private float fTrainSpeed = 4f;
        /// <summary>
        /// Added at (199, 78) in OnAdd. Instruction 0 closes it and the end of state 12 opens it.
        /// </summary>
        private Gate xTopGate;
        /// <summary>
        /// Holds the looped cue started by instruction 10. It is stopped and cleared before a new
        /// cue starts, and by instruction 3.
        /// </summary>
        private SoundSystem.CueWrapper xAlarmCue;

        /// <summary>
        /// Taken from the named entities under the Main_Polarn key. While it is null, PuzzleUpdate
        /// returns at once and the script never advances.
        /// </summary>
        public NPC xDalbedexMan;

        /// <summary>
        /// Set by instruction 1 once that NPC's behaviour has been replaced with a StaticBehaviour.
        /// </summary>
        public NPC xNaniva;

        /// <summary>
        /// GFX
        /// </summary>
        private SortedAnimated xLeftSaftBlander;
        /// <summary>
        /// The two lamps sit at x 176 and 272, the same x values the top spawner uses. Instruction
        /// 2 switches both to animation 1 and instruction 5 switches them back to 0.
        /// </summary>
        private SortedAnimated xRightSaftBlander;
        /// <summary>
        /// Also stored in the named entities under GuestOrSign01, so it can be found by that key.
        /// </summary>
        private SortedAnimated xCollapsedDoor;                    

        /// <summary>
        /// Must be called before the script's first push on a non-client, since every push indexes
        /// this puzzle's boxes.
        /// </summary>
        public void SetBoxPuzzle(BoxPuzzle xBlockPuzzle)
        {
            this.xBlockPuzzle = xBlockPuzzle;
        }

        /// <summary>
        /// Builds the static scenery for the challenge once. Nothing here starts trains or the
        /// script; that waits for OnInstruction.
        /// </summary>
        public override void OnAdd()
        {
            // Kill off graphics
            Train cart = new ToyFactoryTrainStuffBagman.Train(Vector2.Zero, Vector2.Zero, 0, Train.GraphicType.Cart01); cart.xRenderComponent.Unregister();
            // Both trains live only in locals and are never added to lxTrains, so Update's
            // spawning and switch checks never see them.
            Train engine = new ToyFactoryTrainStuffBagman.Train(Vector2.Zero, Vector2.Zero, 0, Train.GraphicType.Engine01); engine.xRenderComponent.Unregister();

            // Default tile state
            lxSwitches.Add(new SwitchRail(new Vector2(361, 183), 1));
            // The second argument differs per switch (1, 2, 2, 3). The loop below marks all four
            // static, yet Update still throws them through Switch().
            lxSwitches.Add(new SwitchRail(new Vector2(361, 248), 2));
            lxSwitches.Add(new SwitchRail(new Vector2(265, 314), 2));
            lxSwitches.Add(new SwitchRail(new Vector2(170, 315), 3));

            // The lamps get a virtual height of 50. Instructions 2 and 5 later change only their
            // animation.
            xLeftSaftBlander = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(176, 90), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_WarningLamp, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xLeftSaftBlander.xRenderComponent.fVirtualHeight = 50;
            xRightSaftBlander = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(272, 90), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_WarningLamp, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xRightSaftBlander.xRenderComponent.fVirtualHeight = 50;

            xCollapsedDoor = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(590, 310), SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_FallingDoor, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // Registering the door under this key replaces any entity already stored there.
            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = xCollapsedDoor;

            for (int i = 0; i < lxSwitches.Count; i++)
            {
                lxSwitches[i].bIsStatic = true;
            }

            // With i from 0 to 9, y = 134 + 11 * i gives 134, 145, ..., 233. Each part starts on
            // animation 3 until a sweep changes it.
            for (int i = 0; i < 10; i++)
            {
                SortedAnimated xPart = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(385, 134 + 11 * i), SortedAnimated.SortedAnimatedEffects._Blocks_Polka, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xPart.xRenderComponent.AsAnimated().SwitchAnimation(3);
                lxFenceParts.Add(xPart);
            }

            // Gate
            xTopGate = (Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ToyFactory_Gate01, new Vector2(199, 78)) as Gate);
            // With one player, only the gate's animation is switched to its open frame; Open() is
            // not called. With more players the gate keeps its default animation.
            if (CAS.NumberOfPlayers == 1)
            {
                xTopGate.xRenderComponent.SwitchAnimation(2);  // Open
            }

            // Four fixed blocks at y 296, 307, 318 and 329 on animation 1. They are not kept in
            // any field, and colRightBottomBlockade below covers them.
            Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(385, 296), SortedAnimated.SortedAnimatedEffects._Blocks_Polka, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated().SwitchAnimation(1);
            Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(385, 307), SortedAnimated.SortedAnimatedEffects._Blocks_Polka, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated().SwitchAnimation(1);
            Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(385, 318), SortedAnimated.SortedAnimatedEffects._Blocks_Polka, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated().SwitchAnimation(1);
            Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(385, 329), SortedAnimated.SortedAnimatedEffects._Blocks_Polka, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated().SwitchAnimation(1);

            SoG.Program.game.xCollisionMaster.RegisterStaticCollider(colRightBottomBlockade);

            // The key check leaves xDalbedexMan null when the NPC is absent, which disables
            // PuzzleUpdate entirely.
            if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Main_Polarn))
            {
                xDalbedexMan = (NPC)Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn];
            }
        }

        /// <summary>
        /// Update for the cutscene
        /// </summary>
        public void PuzzleUpdate()
        {
            // Neither early return touches iPCounter, so the script stays frozen at its current
            // frame.
            if (xDalbedexMan == null) { return; }
            if (iPState == 0) { return; }
            // Because the increment comes first, a branch guarded by "< N" runs for frames 1 to
            // N-1.
            iPCounter++;

            bool bInstantSkip = false;

            // X drops by 1 on every frame of this state, including the push and hand-off frames,
            // so the NPC moves 180 px left by frame 180. Animation 7 plays for frames 1 to 9 and
            // 11 from frame 10; box 3 is pushed left at frame 60.
            if (iPState == 1)
            {
                // Walk left
                xDalbedexMan.xTransform.v2Pos.X -= 1;
                if (iPCounter < 10)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(7);
                }
                else if (iPCounter < 60)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(11);
                }
                else if (iPCounter == 60)
                {
                    // Push box 3
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) { xBlockPuzzle.lxBoxes[3].StartPush(new Vector2(-1, 0), false); }
                }
                else if (iPCounter == 180)
                {
                    iPState = 2;
                    iPCounter = 0;
                }
            }
            else if (iPState == 2)
            {
                // Walk up
                if (iPCounter < 32)
                {
                    // Frames 1 to 31 move the NPC up 31 px.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(4);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }
                else if (iPCounter == 32)
                {
                    // The 1000-offset ids come in pairs throughout the script: +6 when a pause
                    // starts and +8 a short while before it ends. Here they fall at frames 32 and
                    // 300, and state 3 follows at 360.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 6);  // Fix
                }
                else if (iPCounter == 300)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 8);  // Fix
                }
                else if (iPCounter == 360 || (bInstantSkip && iPCounter == 60))
                {
                    iPState = 3;
                    iPCounter = 0;
                }
            }
            else if (iPState == 3)
            {
                // Walk down
                if (iPCounter < 18)
                {
                    // Frames 1 to 17 move the NPC down 17 px.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(6);
                    xDalbedexMan.xTransform.v2Pos.Y += 1;
                }
                // Idle
                else if (iPCounter < 30)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(7);
                    xDalbedexMan.xTransform.v2Pos.X -= 1;
                }
                else if (iPCounter < 80)
                {
                    // Frames 18 to 29 and 30 to 79 move the NPC left 12 and 50 px. Frame 80 pushes
                    // box 0 left without moving him, and frames 81 to 119 add 39 px more, 101 px
                    // in all.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(11);
                    xDalbedexMan.xTransform.v2Pos.X -= 1;
                }
                else if (iPCounter == 80)
                {
                    // Push 1
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) { xBlockPuzzle.lxBoxes[0].StartPush(new Vector2(-1, 0), false); }
                }
                else if (iPCounter < 120)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(11);
                    xDalbedexMan.xTransform.v2Pos.X -= 1;
                }
                else if (iPCounter == 120)
                {
                    iPState = 4;
                    iPCounter = 0;
                }
            }
            else if (iPState == 4)
            {
                if (iPCounter < 18)
                {
                    // Moves up 17 px, left 22 px, then down 30 px with animation 10. Box 0 is
                    // pushed down at frame 70, followed by 49 px more down.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(4);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }
                else if (iPCounter < 40)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(7);
                    xDalbedexMan.xTransform.v2Pos.X -= 1;
                }
                else if (iPCounter < 70)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(10);
                    xDalbedexMan.xTransform.v2Pos.Y += 1;
                }
                else if (iPCounter == 70)
                {
                    // Push ↓
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) { xBlockPuzzle.lxBoxes[0].StartPush(new Vector2(0, 1), false); }
                }
                else if (iPCounter < 120)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(10);
                    xDalbedexMan.xTransform.v2Pos.Y += 1;
                }
                else if (iPCounter == 120)
                {
                    iPState = 5;
                    iPCounter = 0;
                    // The pause animation begins on the hand-off frame, so state 5 opens already
                    // paused.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 6);  // Fix
                }
            }
            else if (iPState == 5)
            {
                // Idle and hope that the players run back
                int iPWait1 = 600;
                // On difficulty 0 the wait is 600 frames: the +8 animation plays at frame 600 and
                // state 6 starts at 660. Above difficulty 0 those become 900 and 960.
                if (CAS.DifficultySetting > 0) { iPWait1 = 900; }
                
                if (iPCounter == iPWait1)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 8);  // Fix
                }
                if (iPCounter == iPWait1 + 60 || (bInstantSkip && iPCounter == 60))
                {
                    iPState = 6;
                    iPCounter = 0;
                }
            }
            else if (iPState == 6)
            {
                // Return to bottom partly
                if (iPCounter < 22)
                {
                    // Walks left 21 px, down 28 px, then right 20 px with animation 5 and 10 px
                    // with animation 9.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(7);
                    xDalbedexMan.xTransform.v2Pos.X -= 1;
                }
                else if (iPCounter < 50)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(6);
                    xDalbedexMan.xTransform.v2Pos.Y += 1;
                }
                else if (iPCounter < 70)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(5);
                    xDalbedexMan.xTransform.v2Pos.X += 1;
                }
                else if (iPCounter < 80)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(9);
                    xDalbedexMan.xTransform.v2Pos.X += 1;
                }
                else if (iPCounter == 80)
                {
                    // Push box →
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) { xBlockPuzzle.lxBoxes[2].StartPush(new Vector2(1, 0), false); }
                }
                else if (iPCounter < 120)
                {
                    // Box 2 is pushed right twice, at frames 80 and 120, and the NPC keeps walking
                    // right in between. A pause runs from frame 160 to 380, and state 7 starts at
                    // 400.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(9);
                    xDalbedexMan.xTransform.v2Pos.X += 1;
                }
                else if (iPCounter == 120)
                {
                    // Push box →
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) { xBlockPuzzle.lxBoxes[2].StartPush(new Vector2(1, 0), false); }
                }
                else if (iPCounter < 160)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(9);
                    xDalbedexMan.xTransform.v2Pos.X += 1;
                }
                else if (iPCounter == 160)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 6);  // Fix
                }
                else if (iPCounter == 380)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 8);  // Fix
                }
                else if (iPCounter == 400)
                {
                    iPState = 7;
                    iPCounter = 0;
                }
            }
            else if (iPState == 7)
            {
                // Finish walking - loop edition
                if (iPCounter < 22)
                {
                    // Walks down 21 px, right 28 px, then up 30 px, switching to animation 8 for
                    // the last 10. Box 2 is pushed up at frame 80, then he moves up 19 px and
                    // right 20 px.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(6);
                    xDalbedexMan.xTransform.v2Pos.Y += 1;
                }
                else if (iPCounter < 50)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(5);
                    xDalbedexMan.xTransform.v2Pos.X += 1;
                }
                else if (iPCounter < 70)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(4);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }
                else if (iPCounter < 80)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(8);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }
                else if (iPCounter == 80)
                {
                    // Push box ↑
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) { xBlockPuzzle.lxBoxes[2].StartPush(new Vector2(0, -1), false); }
                }
                else if (iPCounter < 100)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(8);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }
                else if (iPCounter < 120)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(5);
                    xDalbedexMan.xTransform.v2Pos.X += 1;
                }
                else if (iPCounter == 120)
                {
                    // Entering state 8 also stops the bombs and sets iState to 3, which stops new
                    // trains in Update.
                    iPState = 8;
                    iPCounter = 0;
                    xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 6);  // Fix

                    // Assumes the bagman under key 1 is a ToyFactoryFallingBombsBagman. The
                    // as-cast yields null for any other type, and the next line would then throw.
                    ToyFactoryFallingBombsBagman xBombs = Program.game.xEntityMaster.dbyxBagmen[1] as ToyFactoryFallingBombsBagman;
                    xBombs.bActive = false;
                    iState = 3;
                }
            }
            else if (iPState == 8)
            {
                // Idle - wait for Ecorc to talk
                if (bInstantSkip)
                {
                    iPState = 10;
                    iPCounter = 0;
                    return;
                }
                // At frame 180, non-clients run instruction 4, which loads the mid-puzzle cutscene
                // and relays it. Past that frame, leaving state 8 relies on instruction 6, which
                // sets iPState to 10 and resets the counter.
                if (iPCounter == (180) && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) { OnInstruction(4); }
                
            }
            else if (iPState == 10)
            {
                // Finishing puzzle
                int iPWait1 = 600;
                // On difficulty 0 the pause runs from frame 250 to 600 and state 11 starts at 640.
                // Above difficulty 0 those become 1200 and 1240.
                if (CAS.DifficultySetting > 0) { iPWait1 = 1200; }
                
                if (iPCounter < 90)
                {
                    // Walks left 89 px, then up 20 px. Box 0 is pushed up at frame 110.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(7);
                    xDalbedexMan.xTransform.v2Pos.X -= 1;
                }
                else if (iPCounter < 110)  // toward ↑
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(8);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }
                else if (iPCounter == 110)
                {
                    // Push box ↑
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) { xBlockPuzzle.lxBoxes[0].StartPush(new Vector2(0, -1), false); }
                }
                else if (iPCounter < 150)
                {
                    // Continues up 39 px, comes back down 20 px, steps right 20 px, then goes up
                    // 15 px. Box 1 is pushed up at frame 205.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(8);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }
                else if (iPCounter < 170)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(6);
                    xDalbedexMan.xTransform.v2Pos.Y += 1;
                }
                else if (iPCounter < 190)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(5);
                    xDalbedexMan.xTransform.v2Pos.X += 1;
                }
                else if (iPCounter < 205)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(8);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }
                else if (iPCounter == 205)
                {
                    // Push box ↑
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) { xBlockPuzzle.lxBoxes[1].StartPush(new Vector2(0, -1), false); }
                }
                else if (iPCounter < 250)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(8);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }
                else if (iPCounter == 250)
                {
                    // Frames 251 up to iPWait1 match no branch, so the NPC stands still on the
                    // pause animation.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 6);  // Fix
                }
                else if (iPCounter == iPWait1)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 8);  // Fix
                }
                else if (iPCounter == iPWait1 + 40 || (bInstantSkip && iCounter == (260)))
                {
                    iPState = 11;
                    iPCounter = 0;
                }
            }
            else if (iPState == 11)
            {
                // With iPWait2 at 300, the +8 animation plays at frame 500, the second walk covers
                // frames 501 to 619, and state 12 starts at frame 960.
                int iPWait2 = 300;
                if (bInstantSkip) { iPWait2 = 20; }
                // Finishing puzzle
                // Leaving the lab (second part)
                if (iPCounter < 20)
                {
                    // Walks down 19 px, right 65 px, up 20 px, then left 95 px with animation 11
                    // before pausing at frame 200.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(6);
                    xDalbedexMan.xTransform.v2Pos.Y += 1;
                }
                else if (iPCounter < 85)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(5);
                    xDalbedexMan.xTransform.v2Pos.X += 1;
                }
                else if (iPCounter < 105)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(4);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }
                else if (iPCounter < 200)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(11);
                    xDalbedexMan.xTransform.v2Pos.X -= 1;
                }
                else if (iPCounter == 200)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 6);  // Fix
                }
                else if (iPCounter == 200 + iPWait2)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 8);  // Fix
                }
                else if (iPCounter > 200 + iPWait2)
                {
                    // This nested block only runs after the first pause ends. It walks left again
                    // until 320 + iPWait2, pauses, plays the +8 animation at 640 + iPWait2, and
                    // hands off 20 frames later.
                    if (iPCounter < 320 + iPWait2)
                    {
                        xDalbedexMan.xRenderComponent.SwitchAnimation(11);
                        xDalbedexMan.xTransform.v2Pos.X -= 1;
                    }
                    else if (iPCounter == 320 + iPWait2)
                    {
                        xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 6);  // Fix
                    }
                    else if (iPCounter == 640 + iPWait2)
                    {
                        xDalbedexMan.xRenderComponent.SwitchAnimation(1000 + 8);  // Fix
                    }
                    else if (iPCounter == 660 + iPWait2)
                    {
                        iPState = 12;
                        iPCounter = 0;
                    }
                }
            }
            else if (iPState == 12)
            {
                // Finishing puzzle
                // Leaving the lab (third part)
                if (iPCounter < 20)
                {
                    // Walks down 19 px, left 20 px, then up 30 px. Box 2 is pushed up at frame 70,
                    // followed by 39 px more up.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(6);
                    xDalbedexMan.xTransform.v2Pos.Y += 1;
                }
                else if (iPCounter < 40)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(7);
                    xDalbedexMan.xTransform.v2Pos.X -= 1;
                }
                else if (iPCounter < 70)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(8);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }
                else if (iPCounter == 70)
                {
                    // Push box ↑
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) { xBlockPuzzle.lxBoxes[2].StartPush(new Vector2(0, -1), false); }
                }
                else if (iPCounter < 110)
                {
                    xDalbedexMan.xRenderComponent.SwitchAnimation(8);
                    xDalbedexMan.xTransform.v2Pos.Y -= 1;
                }

                else if (iPCounter < 140 + 80)
                {
                    // Frames 110 to 219 move the NPC 110 px left.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(11);
                    xDalbedexMan.xTransform.v2Pos.X -= 1;
                    // The checks at frames 140 and 180 sit inside the walking branch, so the NPC
                    // keeps moving while box 3 is pushed left twice.
                    if (iPCounter == 140)
                    {
                        // Push 3
                        if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) { xBlockPuzzle.lxBoxes[3].StartPush(new Vector2(-1, 0), false); }
                        // Stop the bombs
                        iState = 3;
                        // Same cast assumption as in state 7. Stopping the bombs here pairs with
                        // iState 3 just above, which stops new trains.
                        ToyFactoryFallingBombsBagman xBombs = Program.game.xEntityMaster.dbyxBagmen[1] as ToyFactoryFallingBombsBagman;
                        xBombs.bActive = false;
                    }
                    if (iPCounter == 180)
                    {
                        // Push 3
                        if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client) { xBlockPuzzle.lxBoxes[3].StartPush(new Vector2(-1, 0), false); }
                    }
                }
                else if (iPCounter == 220)
                {
                    // Frame 220 sets animation 3. Fifty frames later, at 270, the gate opens and
                    // state 13 begins.
                    xDalbedexMan.xRenderComponent.SwitchAnimation(3);
                }
                else if (iPCounter == 220 + 50)
                {
                    iPState = 13;
                    iPCounter = 0;
                    xTopGate.Open();
                    // Zoning stays disallowed until instruction 11 sets this back to false.
                    Program.game.xLevelMaster.xZoningHelper.bDisallowZoning = true;
                }
            }
            else if (iPState == 13)
            {
                // Fires once at frame 50. After that, state 13 only keeps counting.
                if (iPCounter == 50)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) { OnInstruction(7); }
                }
            }

            // Runs every frame that passes the early returns, keeping v2ServerPos equal to the
            // scripted position.
            xDalbedexMan.xTransform.v2ServerPos = xDalbedexMan.xTransform.v2Pos;
        }

        /// <summary>
        /// The base update runs first, then the script, the fence sweep and, on non-clients only,
        /// the train logic.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // The script only advances while gameplay is Playing, so it holds its frame in any
            // other gameplay state.
            if (Program.game.xStateMaster.enPlayingState == StateMaster.GameplayStates.Playing)
            {
                PuzzleUpdate();
            }

            if (iLaserState == 1)
            {
                // Part iOffCounter / 8 changes whenever the counter is a multiple of 8. For
                // example, 24 selects part 3, and all ten are done by 72. The iPart < 10 guard
                // keeps the index in range as the counter keeps rising.
                int iPart = iOffCounter / 8;
                if ((iOffCounter % 8 == 0) && (iPart < 10))
                {
                    lxFenceParts[iPart].xRenderComponent.AsAnimated().SwitchAnimation(0);
                }
                iOffCounter++;
            }
            else if (iLaserState == 2)
            {
                // Same sweep toward animation 2. Instruction 7 resets iOffCounter, so this sweep
                // restarts at part 0.
                int iPart = iOffCounter / 8;
                if ((iOffCounter % 8 == 0) && (iPart < 10))
                {
                    lxFenceParts[iPart].xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
                iOffCounter++;
            }

            // Clients stop here, so they never spawn trains or throw switches on their own. Their
            // trains arrive through instructions 8 and 9.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) { return; }

            if (iState != 2) { return; }
            iCounter++;

            int iTrainVariant = iTrainLoops % 2;
            // The variant passed to both spawners is 0, so left trains enter at y 255 and top
            // trains at x 176.
            iTrainVariant = 0;

            // Spawn trains
            if (iCounter % 130 == 1)
            {
                // Top trains spawn on cycle frame 1 (iCounter 1, 131, 261, ...) and left trains on
                // frame 85. On difficulty 0 with no earlier skips, the spawns at 1, 85 and 131
                // raise iTrainLoops to 3, so the left spawn at 215 is skipped while the top spawn
                // at 261 goes ahead.
                if (CAS.DifficultySetting != 0 || (iTrainLoops % 4 != 1))
                {
                    SpawnTopTrain(iTrainVariant);
                }
            }
            if (iCounter % 130 == 85)
            {
                // Any difficulty above 0 short-circuits the check, so on those settings every
                // scheduled left spawn happens.
                if (CAS.DifficultySetting != 0 || (iTrainLoops % 4 != 3))
                {
                    SpawnLeftTrain(iTrainVariant);
                }
            }

            // Throw switches
            if (iCounter % 120 == 0)
            {
                // Every 120 frames, each switch flips with a one-in-two chance, because Next(2)
                // returns 0 or 1.
                for (int i = 0; i < lxSwitches.Count; i++)
                {
                    // Sometimes throw
                    if (CAS.RandomInLogic.Next(2) == 0)
                    {
                        // Check if there are trains nearby
                        bool bCollidingWithTrain = false;
                        for (int j = 0; j < lxTrains.Count; j++)
                        {
                            // Every engine and cart in lxTrains counts. Any piece within 35 units
                            // of the switch cancels that switch's flip this round.
                            if (Vector2.Distance(lxTrains[j].xTransform.v2Pos, lxSwitches[i].xTransform.v2Pos) < 35)
                            {
                                bCollidingWithTrain = true;
                                break;
                            }
                        }

                        if (!bCollidingWithTrain)
                        {
                            lxSwitches[i].Switch();
                        }    
                    }
                }
            }
        }

        /// <summary>
        /// Spawns an engine heading +x with four carts trailing at 20, 40, 60 and 80 units behind
        /// it. Variant 0 uses y 255; any other variant uses y 189.
        /// </summary>
        public void SpawnLeftTrain(int iVariant)
        {
            Vector2 v2SpawnPos = new Vector2(0, 189);
            if (iVariant == 0)
            {
                v2SpawnPos.Y = 255;
            }
            lxTrains.Add(new Train(v2SpawnPos, new Vector2(1, 0), fTrainSpeed, Train.GraphicType.Engine01));
            for (int i = 1; i < 5; i++)
            {
                lxTrains.Add(new Train(v2SpawnPos + new Vector2(-20 * i, 0), new Vector2(1, 0), fTrainSpeed, Train.GraphicType.Cart01));
            }
            // Relayed spawns also pass through here, so clients advance iTrainLoops too.
            iTrainLoops++;

            // Relay information to clones
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Only the server relays the spawn. A client replaying instruction 8 reaches this
                // method but does not send it on.
                SendNetworkInstruction(8, new float[] { iVariant });
            }
        }

        /// <summary>
        /// Spawns an engine heading +y at y 40 with four carts above it at y 20, 0, -20 and -40.
        /// Variant 0 uses x 176; any other variant uses x 272.
        /// </summary>
        public void SpawnTopTrain(int iVariant)
        {
            Vector2 v2SpawnPos = new Vector2(272, 40);
            if (iVariant == 0)
            {
                v2SpawnPos.X = 176;
            }
            lxTrains.Add(new Train(v2SpawnPos, new Vector2(0, 1), fTrainSpeed, Train.GraphicType.Engine01));
            for (int i = 1; i < 5; i++)
            {
                lxTrains.Add(new Train(v2SpawnPos + new Vector2(0, -20 * i), new Vector2(0, 1), fTrainSpeed, Train.GraphicType.Cart01));
            }
            iTrainLoops++;

            // Relay information to clones
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Mirrors the left spawner, relaying as instruction 9 only from the server.
                SendNetworkInstruction(9, new float[] { iVariant });
            }
        }

        /// <summary>
        /// Dispatches on ids 0 to 11; any other id does nothing. Only ids 4 and 7 relay themselves
        /// here, while 8 and 9 are relayed by the spawners.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Close gate
                Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("Event");
                // The "Event" entry added just above is removed again by instruction 7.
                xTopGate.Close();
                // The sweep starts from the current iOffCounter value, which only instruction 7
                // resets.
                iLaserState = 1;

                // Registering the blockade blocks the fence column while the fence is up.
                Program.game.xCollisionMaster.RegisterStaticCollider(colRightBlockade);
            }
            else if (byInstructionID == 1)
            {
                // Naniva
                NPC xNewNaniva = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva] as NPC;
                // The as-cast assumes the Fae_Naniva entry is an NPC. An NPC_Naniva behaviour gets
                // its OnLevelUnload call before being replaced.
                if (xNewNaniva.xBehaviour is NPC_Naniva)
                {
                    (xNewNaniva.xBehaviour as NPC_Naniva).OnLevelUnload();
                }
                xNewNaniva.xBehaviour = new StaticBehaviour();

                xNaniva = xNewNaniva;
            }
            else if (byInstructionID == 2)
            {
                // Lights
                xLeftSaftBlander.xRenderComponent.AsAnimated().SwitchAnimation(1);
                xRightSaftBlander.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            else if (byInstructionID == 3)
            {
                // Start cutscene
                iState = 2;
                // iPState 1 starts the scripted walk, and iState 2 lets non-clients spawn trains.
                iPState = 1;

                // Spawn Dash's bombs
                ToyFactoryFallingBombsBagman xBombs = Program.game.xEntityMaster.dbyxBagmen[1] as ToyFactoryFallingBombsBagman;
                xBombs.bActive = true;

                // Starting the challenge stops any running alarm cue and clears the field.
                if (xAlarmCue != null)
                {
                    xAlarmCue.Stop();
                    xAlarmCue = null;
                }
            }
            else if (byInstructionID == 4)
            {
                // Instruction to start Dalbedex's talking
                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_Winterland_DalbedexMidPuzzle);
                // Only the server relays this, so a client running it does not echo it back.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) { SendNetworkInstruction(4); }
            }
            else if (byInstructionID == 5)
            {
                // Lights
                xLeftSaftBlander.xRenderComponent.AsAnimated().SwitchAnimation(0);
                xRightSaftBlander.xRenderComponent.AsAnimated().SwitchAnimation(0);
            }
            else if (byInstructionID == 6)
            {
                // Restart
                ToyFactoryFallingBombsBagman xBombs = Program.game.xEntityMaster.dbyxBagmen[1] as ToyFactoryFallingBombsBagman;
                // Resumes with bombs and trains active and restarts the script at state 10, frame
                // 0. This is the step out of state 8's wait.
                xBombs.bActive = true;

                iState = 2;
                iPState = 10;
                iPCounter = 0;
            }
            else if (byInstructionID == 7)
            {
                // End puzzle
                iLaserState = 2;
                // Resetting the counter makes the sweep toward animation 2 begin with part 0.
                iOffCounter = 0;

                Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("Event");
                // This matches the registration done by instruction 0.
                Program.game.xCollisionMaster.UnregisterCollider(colRightBlockade);

                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_Winterland_DalbedexEndPuzzle);

                // Ending the puzzle adds one flag and removes another from the session's active
                // flags.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._SwitchPuzzle1Complete);
                Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._AccessToisCaveInside);


                // Relayed only from the server, like instruction 4.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) { SendNetworkInstruction(7); }
            }
            else if (byInstructionID == 8)
            {
                // Left train
                SpawnLeftTrain((int)afParams[0]);
            }
            else if (byInstructionID == 9)
            {
                // Top train
                SpawnTopTrain((int)afParams[0]);
            }
            else if (byInstructionID == 10)
            {
                // Missile incoming
                if (xAlarmCue != null)
                {
                    // Stopping and clearing the old cue first means at most one looped alarm is
                    // tracked at a time.
                    xAlarmCue.Stop();
                    xAlarmCue = null;
                }
                xAlarmCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("TrainAlarmLooped");
            }
            else if (byInstructionID == 11)
            {
                // Undoes the zoning lock set when state 12 ends.
                Program.game.xLevelMaster.xZoningHelper.bDisallowZoning = false;
            }
        }
    }
}
