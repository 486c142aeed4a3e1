/*
 * Runs a timed course in a level. OnAdd builds the timer screen, three warp pads, three hatches
 * and three hidden chests. Update then checks the local player's position each tick against fixed
 * rectangles to steer the ghost guide, time the run and end it. A run moves iCourseState from 0
 * (idle, timer winding down) to 1 (Blastoff through instruction 0, timer counting up) to 2
 * (Finished on reaching the end zone). A qualifying run is reported through instruction 6, which
 * grants the next of three clear flags in order, while instructions 10 to 12 and 2 open hatches
 * and, 84 ticks later, make the matching chest visible and usable. The same OnInstruction switch
 * also drives a timer fly-in, a teleport, a ghost fade-out played by UpdateTannieDisappear, and a
 * scene with xPine and a trap effect that exists only while the scene flag is set but its finished
 * flag is not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    /// <summary>
    /// Keeps course, UI and scene state in public fields. OnAdd sets them up once, Update advances
    /// them every tick, and OnInstruction changes them on numbered requests, some of which are also
    /// sent over the network.
    /// </summary>
    public class TanniesPhaseShiftCourse : Bagman
    {
        // Course
        public SortedAnimated xTimerDisplay;
        /// <summary>
        /// Run time in update ticks. It counts up by one per tick while iCourseState is 1 and winds
        /// down while it is 0. It is shown through xScreenNumbers and kept as the best time in
        /// Finished.
        /// </summary>
        public int iTimerCounter;
        /// <summary>
        /// Digit renderer built on xTimerDisplay's transform, so the digits follow the screen
        /// wherever Update moves it.
        /// </summary>
        public GundamScreenNumbersRC xScreenNumbers;
        /// <summary>
        /// 0 means hidden with negative virtual heights, 1 is the 300-tick fly-in, and 2 follows
        /// the camera. OnAdd overwrites this initializer.
        /// </summary>
        public int iTimerMovementState = 2;
        public int iTimerMovementCounter;
        /// <summary>
        /// One lift counter per chest, indexed 0 left, 1 mid, 2 right. A value of 0 means idle;
        /// instruction 2 starts a counter at 1, and it is then counted up to 85 in Update.
        /// </summary>
        public List<int> liTreasureLiftCounters = new List<int>() { 0, 0, 0 };
        /// <summary>
        /// Filled in OnAdd in the order of the positions chosen there. Update only reads their
        /// bounds and switches their animations.
        /// </summary>
        public List<SortedAnimated> lxWarpPads = new List<SortedAnimated>();
        /// <summary>
        /// Indexed like liTreasureLiftCounters. Animation 0 is closed, 1 is opening, and 2 jumps
        /// straight to the open frame.
        /// </summary>
        public List<SortedAnimated> lxChestHatches = new List<SortedAnimated>();
        /// <summary>
        /// Ghost guide behaviour. It is dereferenced on every Update tick, so it must be assigned
        /// before the first tick.
        /// </summary>
        public Behaviours.NPC_GhostTannie xTannie;
        /// <summary>
        /// 0 idle, 1 running, 2 finished. Finished is only called from state 1 and moves to 2, so
        /// it fires once per run.
        /// </summary>
        public int iCourseState = 0;
        public BasicChest xLeftChest;
        public BasicChest xMidChest;
        public BasicChest xRightChest;
        /// <summary>
        /// Set by Finished when the run earns the next clear flag. Update reports it once, when the
        /// player enters the chest area, and clears it there.
        /// </summary>
        public bool bSucceededWithChallenge = false;
        /// <summary>
        /// 0 means idle. Instruction 1 sets it to 1, after which Update raises it every tick and
        /// opens the catch prompt only at exactly 60.
        /// </summary>
        public int iWispCatchCounter = 0;

        // Scene
        public NPC xPine;
        /// <summary>
        /// Trap effect for the scene. It is only created in OnAdd while the scene has started and
        /// not finished, yet it is read by PineAppear, Update state 1 and instructions 30, 31, 36
        /// and 37.
        /// </summary>
        public SortedAnimated xPineTrapBehind;
        /// <summary>
        /// 0 idle, 1 trap sliding out, 2 waiting for xPine's frame 3, 3 waiting for the ghost's
        /// frame 10.
        /// </summary>
        public int iPineSceneState = 0;
        public int iPineSceneCounter = 0;

        /// <summary>
        /// Builds every course object once, in this order: the optional scene trap, the timer
        /// screen, the pads, the hatches and the chests. It then puts every player's catch mode
        /// into its victory state. Chest visibility comes from the clear flags at load time, so a
        /// chest earned earlier appears at once under an open hatch.
        /// </summary>
        public override void OnAdd()
        {
            Dictionary<ushort, Animation> dicAnims;
            // The trap only exists between the started and finished scene flags; otherwise
            // xPineTrapBehind stays null.
            if (!CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_PineSceneFinished) && CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_PineSceneStarted))
            {
                dicAnims = new Dictionary<ushort, Animation>();
                dicAnims[0] = new Animation(0, 0, RenderMaster.txNullTex, new Vector2(3f, 3f), 4, 9, 7, 7, 0, 0, 16, Animation.LoopSettings.Clamp);
                dicAnims[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Ghost Ship/Pine/TannieScene/Trap"), new Vector2(8, 13), 4, 9, 15, 18, 0, 0, 16, Animation.LoopSettings.Clamp);
                dicAnims[1].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                // Animation 2 plays to its end and chains into 3. Animation 3 jumps to frame 19 at
                // start and replays itself at its end, so it keeps looping its later frames until
                // something switches to 4.
                dicAnims[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Ghost Ship/Pine/TannieScene/SpitOut/Right"), new Vector2(20, 47), 4, 18, 39, 53, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)));
                dicAnims[2].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                dicAnims[3] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Ghost Ship/Pine/TannieScene/SpitOut/Right"), new Vector2(20, 47), 4, 22, 39, 53, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 19)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)));
                dicAnims[3].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                // Animation 4 starts at frame 23 and calls PineAppear when frame 37 begins, which
                // is how xPine is placed into the scene.
                dicAnims[4] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Ghost Ship/Pine/TannieScene/SpitOut/Right"), new Vector2(20, 47), 4, 37, 39, 53, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 23)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.GivenFrameStart, 37), new AnimInsEvent(new AnimInsEvent.DelegateFunction(PineAppear))));
                dicAnims[4].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                xPineTrapBehind = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dicAnims));
                // Kept alive after an animation ends, since the scene steps keep switching its
                // animations.
                xPineTrapBehind.bDestroyAtEnd = false;
                xPineTrapBehind.xRenderComponent.fVirtualHeight = -5;
            }

            // UI
            iTimerMovementState = 0;
            if (CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared01))
            {
                iTimerMovementState = 2;
            }
            dicAnims = new Dictionary<ushort, Animation>();
            // Animation 0 is the green screen used while idle or running. Animation 1 is the red
            // one, switched to once iTimerCounter reaches iMaxTime.
            dicAnims[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/TanniesCourse/TimerScreenGreen"), Vector2.Zero, 4, 4, 51, 50, 0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dicAnims[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/TanniesCourse/TimerScreenRed"), Vector2.Zero, 4, 4, 51, 50, 0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            xTimerDisplay = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(600, 636), 0, dicAnims));
            // The numbers share xTimerDisplay.xTransform, so moving the screen in Update moves the
            // digits too.
            xScreenNumbers = new GundamScreenNumbersRC(Program.game.xLevelMaster.contRegionContent, xTimerDisplay.xTransform);
            xScreenNumbers.iCountDown = 0;
            // Four digits of iCountDown are drawn; Update copies iTimerCounter into iCountDown
            // every tick while the state is 0 or 1.
            xScreenNumbers.iNumbersToRender = 4;
            xScreenNumbers.v2OffsetRenderPos += new Vector2(-24f, -20f);
            xScreenNumbers.fVirtualHeight = 10f;
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xScreenNumbers);

            // In the hidden state both get negative virtual heights, keeping the digits 10 above
            // the screen as in the visible pair 0 and 10. The fly-in in Update restores 0 and 10
            // after its first 59 ticks.
            if (iTimerMovementState == 0)
            {
                xTimerDisplay.xRenderComponent.fVirtualHeight = -200f;
                xScreenNumbers.fVirtualHeight = -190f;
            }

            // Put respective warp pads below hatches
            for (int i = 0; i < 3; i++)
            {
                dicAnims = new Dictionary<ushort, Animation>();
                // Animation 0 is the rest frame. Animation 1 starts from frame 2 while the player
                // stands on the pad. Animation 2 starts from frame 7 and returns to frame 0 when
                // it ends.
                dicAnims[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/TanniesCourse/WarpPad"), Vector2.Zero, 4, 1, 30, 29, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                dicAnims[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/TanniesCourse/WarpPad"), Vector2.Zero, 4, 6, 30, 29, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 2)));
                dicAnims[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/TanniesCourse/WarpPad"), Vector2.Zero, 4, 9, 30, 29, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 7)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 0)));

                // Pad 0 uses this position; pads 1 and 2 get their own below.
                Vector2 v2Warp = new Vector2(131, 1360);
                if (i == 1)
                {
                    v2Warp = new Vector2(263, 1182);
                }
                else if (i == 2)
                {
                    v2Warp = new Vector2(199, 660);
                }
                lxWarpPads.Add(Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Warp, 0, dicAnims)));
                // Pads must persist, because Update switches their animations on every tick.
                lxWarpPads[i].bDestroyAtEnd = false;
            }

            // Add chest hatches to each of the three chests, initially ignored though
            for (int i = 0; i < 3; i++)
            {
                dicAnims = new Dictionary<ushort, Animation>();
                // Animation 0 is closed and animation 1 opens, started by instruction 2. Animation
                // 2 goes straight to frame 22 and is used for hatches already open at load.
                dicAnims[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/TanniesCourse/ChestHatch/Hatch"), new Vector2(0, 0), 4, 1, 31, 33, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                dicAnims[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/TanniesCourse/ChestHatch/Hatch"), new Vector2(0, 0), 4, 22, 31, 33, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                dicAnims[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone009_FlyingTemple/Inside/TanniesCourse/ChestHatch/Hatch"), new Vector2(0, 0), 4, 22, 31, 33, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 22)));

                // Hatches sit 43 apart at x = 204, 247 and 290 for i = 0, 1, 2. Each is 16 left of
                // its chest at 220, 263 and 306.
                lxChestHatches.Add(Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(204 + 43 * i, 584), 0, dicAnims)));
                lxChestHatches[i].bDestroyAtEnd = false;
            }

            // Add chests
            xLeftChest = Program.game._EntityMaster_AddDynamicEnvironment(1000, DynamicEnvironmentCodex.ObjectTypes.FlyingFortress_Chest, new Vector2(220, 605)) as BasicChest;
            xLeftChest.enMainDrop = ItemCodex.ItemTypes._Hat_RoboticEars;
            xLeftChest.enFlagID = FlagCodex.FlagID._Chest_00031_FlyingFortress_TanniesCourse01;
            xLeftChest.CheckAgainstFlag(FlagCodex.FlagID._Chest_00031_FlyingFortress_TanniesCourse01);
            // Until the matching clear flag exists, the chest is invisible, has interact layer 0
            // and no active colliders. The lift in Update later reverses all three.
            if (!CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared01))
            {
                xLeftChest.xRenderComponent.fAlpha = 0f;
                xLeftChest.colInteractCollider.ibitLayers = 0;
                xLeftChest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            }
            else
            {
                // Already earned, so the hatch is shown open at once instead of replaying the
                // lift.
                lxChestHatches[0].xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            xMidChest = Program.game._EntityMaster_AddDynamicEnvironment(1001, DynamicEnvironmentCodex.ObjectTypes.FlyingFortress_Chest, new Vector2(263, 605)) as BasicChest;
            xMidChest.enMainDrop = ItemCodex.ItemTypes._TwoHanded_LaserClaymore;
            xMidChest.enFlagID = FlagCodex.FlagID._Chest_00032_FlyingFortress_TanniesCourse02;
            xMidChest.CheckAgainstFlag(FlagCodex.FlagID._Chest_00032_FlyingFortress_TanniesCourse02);
            if (!CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared03))
            {
                xMidChest.xRenderComponent.fAlpha = 0f;
                xMidChest.colInteractCollider.ibitLayers = 0;
                xMidChest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            }
            else
            {
                lxChestHatches[1].xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            xRightChest = Program.game._EntityMaster_AddDynamicEnvironment(1002, DynamicEnvironmentCodex.ObjectTypes.FlyingFortress_Chest, new Vector2(306, 605)) as BasicChest;
            // Unlike the other two chests, this one has no main drop and sets bGrantLocally.
            xRightChest.enMainDrop = ItemCodex.ItemTypes.Null;
            xRightChest.bGrantLocally = true;
            xRightChest.enFlagID = FlagCodex.FlagID._Chest_00033_FlyingFortress_TanniesCourse03;
            xRightChest.CheckAgainstFlag(FlagCodex.FlagID._Chest_00033_FlyingFortress_TanniesCourse03);
            if (!CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared02))
            {
                xRightChest.xRenderComponent.fAlpha = 0f;
                xRightChest.colInteractCollider.ibitLayers = 0;
                xRightChest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            }
            else
            {
                lxChestHatches[2].xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            // Dress guests
            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
            {
                Enemy xSign = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as Enemy;
                if (xPlayer.xEntity.byPlayerNumberOnServer == 1)
                {
                    xSign = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] as Enemy;
                }
                else if (xPlayer.xEntity.byPlayerNumberOnServer == 2)
                {
                    xSign = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03] as Enemy;
                }
                else if (xPlayer.xEntity.byPlayerNumberOnServer == 3)
                {
                    xSign = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign04] as Enemy;
                }

                // Calling Win and forcing the VictoryPrompt phase with a zeroed win timer leaves
                // the catch mode in its victory state. Update later hands input to the local
                // player's catch mode when the wisp counter hits 60.
                xPlayer.xEntity.xCatchMode.bCatchAnimationOverride = true;
                xPlayer.xEntity.xCatchMode.xBehaviour = xSign.xBehaviour;

                xPlayer.xEntity.xCatchMode.Win();
                xPlayer.xEntity.xCatchMode.enPhase = CatchMode.Phase.VictoryPrompt;
                xPlayer.xEntity.xCatchMode.iTimeSinceWinOrLose = 0;
            }
        }

        /// <summary>
        /// Called by trap animation 4 at frame 37. It places xPine 2 right and 1 down of the trap
        /// and starts its animation 3. It copies the ghost's fPassedTicks and updates the animation
        /// with that value, so the two start in the same animation phase.
        /// </summary>
        public void PineAppear()
        {
            xPine.xTransform.SetBoth(xPineTrapBehind.xTransform.v2Pos + new Vector2(2, 1));
            xPine.xRenderComponent.SwitchAnimation(3);
            xPine.xRenderComponent.fPassedTicks = xTannie.xOwner.xRenderComponent.fPassedTicks;
            xPine.xRenderComponent.GetCurrentAnimation().Update(xPine.xRenderComponent.fPassedTicks);
        }

        /// <summary>
        /// Time limit in ticks. Blastoff recomputes it from the clear flags, so the 10000
        /// initializer only holds before the first Blastoff.
        /// </summary>
        public int iMaxTime = 10000;
        /// <summary>
        /// 0 idle, 10 to 15 pulse sub-states, 1 fade-out, 3 and 4 timed waits, 2 waits for frame 0.
        /// UpdateTannieDisappear advances it.
        /// </summary>
        private int iGhostBranDiState = 0;
        private int iGhostBranDiCounter = 0;

        /// <summary>
        /// Runs once per tick for the local player. In order, it lifts chests, handles the wisp
        /// prompt and matches the player against zones. It then animates the pads, reports a
        /// success, sets camera speed, advances the timer and moves its screen, and finally steps
        /// the ghost and scene state machines.
        /// </summary>
        public override void Update()
        {
            // Every zone test below uses this local player's position; other players do not
            // trigger them here.
            PlayerView xPlayer = CAS.LocalPlayer;

            // This is checked on every tick, so Say_CrashComment is called each tick while
            // byLightShiftDir is 6.
            if (xPlayer.xEntity.byLightShiftDir == 6)
            {
                xTannie.Say_CrashComment();
            }

            // Update chest treasure lifts, allow player to catch them
            for (int i = 0; i < liTreasureLiftCounters.Count; i++)
            {
                if (liTreasureLiftCounters[i] != 0)
                {
                    liTreasureLiftCounters[i] += 1;
                    if (liTreasureLiftCounters[i] == 85)
                    {
                        liTreasureLiftCounters[i] = 0;
                        BasicChest xChest;
                        // Index to chest: 0 is left, 1 is mid, and any other index (2) is right.
                        if (i == 0)
                        {
                            xChest = xLeftChest;
                        }
                        else if (i == 1)
                        {
                            xChest = xMidChest;
                        }
                        else
                        {
                            xChest = xRightChest;
                        }

                        // Reverses the hiding done in OnAdd: alpha back to 1, all colliders on and
                        // interact layer 1.
                        xChest.xRenderComponent.fAlpha = 1f;
                        xChest.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                        xChest.colInteractCollider.ibitLayers = 1;
                    }
                }
            }

            if (iWispCatchCounter > 0)
            {
                iWispCatchCounter += 1;
                // The equality test fires only once, because the counter keeps rising past 60. A
                // player who already owns the wisp gets no prompt.
                if (iWispCatchCounter == 60 && !xPlayer.xJournalInfo.denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Wisp))
                {
                    // Input is taken over by the catch mode, and its render component is
                    // registered so the prompt is drawn.
                    Program.game.xStolenInput = xPlayer.xEntity.xCatchMode;
                    Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xPlayer.xEntity.xCatchMode.xRC);
                }
            }

            // Update any checkpoint bubbles
            if (new Rectangle(243, 1627, 48, 40).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                // Start zone: unless the player is light shifting, the run returns to idle, the
                // guide leaves the course and becomes interactable again, so a new run can be
                // started from it.
                if (!CAS.LocalPlayer.xEntity.InLightShift)
                {
                    xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(218, 1645);
                    Reset();
                    xTannie.bOnCourse = false;
                    (xTannie.xOwner as NPC).bIsInteractable = true;
                }
            }
            else if (new Rectangle(427, 1659, 34, 27).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                // This zone abandons the run without Reset. Setting state 0 makes the timer wind
                // down further down in Update.
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(218, 1645);
                xTannie.bOnCourse = false;
                iCourseState = 0;
                (xTannie.xOwner as NPC).bIsInteractable = true;
            }
            else if (new Rectangle(246, 1515, 45, 101).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(224, 1531);
            }
            else if (new Rectangle(307, 1399, 19, 104).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(124, 1557);
            }
            else if (new Rectangle(73, 1467, 191, 30).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(61, 1462);
            }
            else if (new Rectangle(123, 1355, 94, 45).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                // Say_FirstCheckpoint is called on every tick the player stands inside this
                // rectangle; Say_SecondCheckpoint below works the same way.
                xTannie.Say_FirstCheckpoint();
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(87, 1322);
            }
            else if (new Rectangle(249, 1361, 29, 40).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(137, 1290);
            }
            else if (new Rectangle(226, 1309, 21, 62).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(137, 1290);
            }
            else if (new Rectangle(257, 1180, 97, 33).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                xTannie.Say_SecondCheckpoint();
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(144, 1047);
            }
            else if (new Rectangle(72, 865, 39, 55).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(320, 956);
            }
            else if (new Rectangle(216, 833, 69, 148).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(342, 816);
            }
            else if (new Rectangle(218, 710, 86, 34).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                // End zone: Finished only runs from state 1 and moves to state 2, so staying here
                // does not finish twice. The guide is released in every state.
                if (iCourseState == 1)
                {
                    Finished();
                }
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(336, 670);
                xTannie.bOnCourse = false;
                (xTannie.xOwner as NPC).bIsInteractable = true;
            }

            // Update zone effects for shortcuts
            if (new Rectangle(252, 1347, 26, 15).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)) && iTimerCounter < 600)
            {
                // The shortcut comment at this zone only plays while the timer is under 600 ticks;
                // the next zone has no such limit.
                xTannie.Say_ShortcutComment();
            }
            else if (new Rectangle(324, 1144, 26, 36).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                xTannie.Say_ShortcutComment();
            }

            // Update warp pads
            foreach (SortedAnimated xWarp in lxWarpPads)
            {
                // A pad's trigger area is the render bounds of the pad effect itself.
                Rectangle rec = xWarp.xRenderComponent.GetBounds();
                if (rec.Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
                {
                    // Standing on a pad requests animation 1 on every tick.
                    xWarp.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                else if (xWarp.xRenderComponent.AsAnimated().iActiveAnimation == 1)
                {
                    // Only a pad that was playing animation 1 switches to the closing animation,
                    // so untouched pads stay on animation 0.
                    xWarp.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
            }

            // Success is reported only once the player is inside this wide rectangle, and the flag
            // is cleared first so the report goes out once. A client sends instruction 6 with its
            // time; any other role applies it directly.
            if (bSucceededWithChallenge)
            {
                if (new Rectangle(33, 558, 571, 150).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
                {
                    bSucceededWithChallenge = false;
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        SendNetworkInstruction(6, iTimerCounter);
                    }
                    else
                    {
                        OnInstruction(6, iTimerCounter);
                    }
                }
            }

            // Handle camera behaviour
            if (new Rectangle(0, 1182, 640, 86).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
            {
                // Speed is changed only when the first scene trigger is a
                // SetCameraPositionTrigger. It is 7 inside this band, 3 in either of the two lower
                // zones, and left unchanged elsewhere.
                if (Program.game.xLevelMaster.lxSceneTriggers[0] is SetCameraPositionTrigger)
                {
                    (Program.game.xLevelMaster.lxSceneTriggers[0] as SetCameraPositionTrigger).fMoveSpeed = 7f;
                }
            }
            else if (xPlayer.xEntity.byLightShiftDir != 6)
            {
                // The lower zones are skipped while byLightShiftDir is 6, leaving the speed as it
                // was.
                if (new Rectangle(0, 1509, 640, 86).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)) ||
                    new Rectangle(151, 1653, 451, 61).Contains(Utility.Vector2ToPoint(xPlayer.xEntity.xTransform.v2Pos)))
                {
                    if (Program.game.xLevelMaster.lxSceneTriggers[0] is SetCameraPositionTrigger)
                    {
                        (Program.game.xLevelMaster.lxSceneTriggers[0] as SetCameraPositionTrigger).fMoveSpeed = 3f;
                    }
                }
            }

            // Update timer
            if (iCourseState == 1)
            {
                // The counter stops at iMaxTime. Reaching it turns the screen red and the digits
                // black and shows the times-up bubble, once.
                if (iTimerCounter < iMaxTime)
                {
                    if (++iTimerCounter == iMaxTime)
                    {
                        xTimerDisplay.xRenderComponent.AsAnimated().SwitchAnimation(1);
                        xScreenNumbers.cColor = Color.Black;
                        xTannie.SetBubble("TannieBubbleTimesUp01");
                    }
                }
                // Hurry-up fires at five sixths of the limit, with integer division rounding the
                // sixth down. For example, 5940 - 990 = 4950 ticks, or 5400 - 900 = 4500.
                if (iTimerCounter == iMaxTime - (iMaxTime / 6))
                {
                    xTannie.SetBubble("TannieBubbleHurryUp01");
                }
                xScreenNumbers.iCountDown = iTimerCounter;
            }
            else if (iCourseState == 0)
            {
                // While idle the counter winds down fast. Above 60 it keeps 90% each tick,
                // truncated (1000, 900, 810 and so on); at 60 or less it drops by 3 (60, 57 … 3,
                // 0, then -3).
                if (iTimerCounter > 60)
                {
                    iTimerCounter = (int)(iTimerCounter * 0.9f);
                }
                else
                {
                    iTimerCounter -= 3;
                }
                // The clamp also resets the screen to green with white digits. Once at 0, this
                // runs on every idle tick, since 0 - 3 is negative.
                if (iTimerCounter < 0)
                {
                    iTimerCounter = 0;
                    xTimerDisplay.xRenderComponent.AsAnimated().SwitchAnimation(0);
                    xScreenNumbers.cColor = Color.White;
                }
                xScreenNumbers.iCountDown = iTimerCounter;
            }

            // Timer round trip
            if (iTimerMovementState == 1)
            {
                // The fly-in lasts 300 ticks. For ticks 1 to 59 the screen eases 2% of the
                // remaining way per tick toward (480, 624). From tick 60 it restores the visible
                // heights and eases 1.5% per tick toward x 562, 180 below the camera's top edge.
                iTimerMovementCounter += 1;
                Vector2 v2Dest = new Vector2(480, 624);
                if (iTimerMovementCounter < 60)
                {
                    xTimerDisplay.xTransform.v2Pos = Vector2.Lerp(xTimerDisplay.xTransform.v2Pos, v2Dest, 0.02f);
                }
                else
                {
                    xTimerDisplay.xRenderComponent.fVirtualHeight = 0f;
                    xScreenNumbers.fVirtualHeight = 10f;
                    v2Dest = new Vector2(562, CAS.Camera.v2TopLeft.Y + 180);
                    xTimerDisplay.xTransform.v2Pos = Vector2.Lerp(xTimerDisplay.xTransform.v2Pos, v2Dest, 0.015f);
                }
                // After 300 ticks the screen moves to state 2, which follows the same camera point
                // faster.
                if (iTimerMovementCounter == 300)
                {
                    iTimerMovementState = 2;
                }
            }
            else if (iTimerMovementState == 2)
            {
                Vector2 v2Dest = new Vector2(562, CAS.Camera.v2TopLeft.Y + 180);
                // Eases 6% of the remaining distance per tick toward the camera point, so the
                // screen trails slightly as the camera scrolls.
                xTimerDisplay.xTransform.v2Pos = Vector2.Lerp(xTimerDisplay.xTransform.v2Pos, v2Dest, 0.06f);
            }

            // Update ghost tannies
            UpdateTannieDisappear();

            // Scene
            // Scene 1: Bren comes out
            if (iPineSceneState == 1)
            {
                // The trap slides left 1.5 per tick while its rendered frame is below 4, then 0.5
                // per tick. The state ends when the animation reports its end.
                if (xPineTrapBehind.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame < 4)
                {
                    xPineTrapBehind.xTransform.v2Pos.X -= 1.5f;
                }
                else
                {
                    xPineTrapBehind.xTransform.v2Pos.X -= 0.5f;
                }

                if (xPineTrapBehind.xRenderComponent.AsAnimated().GetCurrentAnimation().bAtEnd)
                {
                    iPineSceneState = 0;
                }
            }
            else if (iPineSceneState == 2)
            {
                // Bren gets lifted
                if (xPine.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 3)
                {
                    // On xPine's rendered frame 3 the ghost is hidden, xPine switches to animation
                    // 100 and xCutsceneMaster.bBreak is cleared. This happens only once, since the
                    // state returns to 0.
                    xTannie.xOwner.xRenderComponent.fAlpha = 0;
                    xPine.xRenderComponent.SwitchAnimation(100);
                    iPineSceneState = 0;
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            else if (iPineSceneState == 3)
            {
                // Ghost already gone
                if (xTannie.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 10)
                {
                    // On the ghost's rendered frame 10 the trap plays animation 4, which later
                    // calls PineAppear at its frame 37. bBreak is then cleared.
                    xPineTrapBehind.xRenderComponent.AsAnimated().SwitchAnimation(4);
                    Program.game.xCutsceneMaster.bBreak = false;
                    iPineSceneState = 0;
                }
            }
        }

        /// <summary>
        /// Ends a run: it sets state 2, decides whether the run earns the next clear flag, picks
        /// the guide's comment and stores a new best time. Without Cleared01, any finish qualifies.
        /// After Cleared01, a finish qualifies only under iMaxTime and only until Cleared03 exists.
        /// </summary>
        public void Finished()
        {
            iCourseState = 2;
            if (!CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared01))
            {
                bSucceededWithChallenge = true;
            } 
            else if (!CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared03) && iTimerCounter < iMaxTime)
            {
                bSucceededWithChallenge = true;
            }

            // Once Cleared03 exists, every finish gets a comment. The high-score comment needs a
            // stored "tpsc" value that this run beats; otherwise the finished comment plays.
            if (bSucceededWithChallenge || CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared03))
            {
                if (CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared03) && 
                    CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues.ContainsKey("tpsc") &&
                    iTimerCounter < CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["tpsc"])
                {
                    xTannie.Say_BeatHighscoreComment();
                }
                else
                {
                    xTannie.Say_FinishedComment();
                }
            }
            // "tpsc" keeps the lowest iTimerCounter this character has finished with, including
            // runs over the limit and runs that earned nothing. For example, with 4200 stored, a
            // finish at 4100 replaces it and 4300 does not.
            if (!CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues.ContainsKey("tpsc") ||
                iTimerCounter < CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["tpsc"])
            {
                CAS.LocalPlayer.dsfArbitraryPersistentCharacterValues["tpsc"] = iTimerCounter;
            }
        }

        /// <summary>
        /// Only returns to idle; the timer then winds down in Update.
        /// </summary>
        public void Reset()
        {
            iCourseState = 0;
        }

        /// <summary>
        /// Starts a run, called from instruction 0. It clears any unreported success, zeroes the
        /// timer, resets the screen to green with white digits, then sets the limit from the
        /// highest clear flag held.
        /// </summary>
        public void Blastoff()
        {
            bSucceededWithChallenge = false;
            iCourseState = 1;
            iTimerCounter = 0;
            xTimerDisplay.xRenderComponent.AsAnimated().SwitchAnimation(0);
            xScreenNumbers.cColor = Color.White;
            // With Cleared03, or with no flags, the limit is 99 × 60 = 5940 ticks. With Cleared02
            // but not Cleared03, it is 60 times the SpellVariable value. With only Cleared01, it
            // is 90 × 60 = 5400.
            if (CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared03))
            {
                iMaxTime = 99 * 60 + 0;
            }
            else if (CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared02))
            {
                iMaxTime = 60 * SpellVariable.GetInt(SpellVariable.Handle.Misc_TannieCourseFastTime);
            }
            else if (CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared01))
            {
                iMaxTime = 90 * 60 + 0;
            }
            else
            {
                iMaxTime = 99 * 60 + 0;
            }
        }

        // = = = = = = = = = = = = = = = =
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Blastoff only runs if the guide is not already on course, so a repeated 0 during
                // a run does not restart the timer.
                if (!xTannie.bOnCourse)
                {
                    xTannie.Say_BlastOffComment();
                    Blastoff();
                }
                xTannie.bOnCourse = true;
                (xTannie.xOwner as NPC).bIsInteractable = false;
            }
            else if (byInstructionID == 1)
            {
                // Already owning the wisp leaves the counter at 0, so no prompt ever appears.
                if (!CAS.LocalPlayer.xJournalInfo.denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Wisp))
                {
                    iWispCatchCounter = 1;
                }
            }
            else if (byInstructionID == 2)
            {
                // afParams[0] is the chest index 0 to 2 sent as a float and truncated; any other
                // index makes the list indexers throw.
                int iIdx = (int)afParams[0];
                liTreasureLiftCounters[iIdx] = 1;
                lxChestHatches[iIdx].xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            else if (byInstructionID == 3)
            {
                // Starts the fly-in only from the hidden state, so repeated requests, or a
                // character who already has Cleared01, change nothing.
                if (iTimerMovementState == 0)
                {
                    iTimerMovementState = 1;
                }
            }
            else if (byInstructionID == 4)
            {
                // afParams[0] carries the player number, and an unknown player is ignored. The
                // player gets a VFX_PlayerGhostImage_Grow effect, is moved to (444, 1672) and gets
                // a white fade-in watcher.
                PlayerView xPlayer = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                if (xPlayer != null)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage_Grow(xPlayer, -0.01f));
                    xPlayer.xEntity.xTransform.SetBoth(new Vector2(444, 1672));
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xPlayer.xEntity.xRenderComponent, 8), true);
                }
            }
            else if (byInstructionID == 5)
            {
                // Sends instruction 4 with the same player number and also runs it here, so the
                // teleport also happens on this machine.
                SendNetworkInstruction(4, afParams[0]);
                OnInstruction(4, afParams[0]);
            }
            else if (byInstructionID == 6)
            {
                // Applies a reported result: it takes the sent time, ends the run, clears the
                // pending flag and releases the guide at the end spot. A server sends 6 on with
                // the same time. Then only the first missing flag of Cleared01, 02, 03 is
                // triggered, so each report earns one step.
                iTimerCounter = (int)afParams[0];
                iCourseState = 2;
                bSucceededWithChallenge = false;
                xScreenNumbers.iCountDown = iTimerCounter;
                xTannie.xOverrideFlyTo.xTransform.v2Pos = new Vector2(336, 670);
                xTannie.bOnCourse = false;
                (xTannie.xOwner as NPC).bIsInteractable = true;

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    SendNetworkInstruction(6, iTimerCounter);
                }

                if (!CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared01))
                {
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared01);
                }
                else if (!CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared02))
                {
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared02);
                }
                else if (!CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared03))
                {
                    Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared03);
                }
            }
            else if (byInstructionID == 7)
            {
                // fPassedTicks is kept across the switch to 200 (for 0) or 201 (for 1), and the
                // component is updated at once, so the new animation continues at the same point.
                // Other values do nothing.
                float f = xTannie.xOwner.xRenderComponent.fPassedTicks;
                if (afParams[0] == 0f)
                {
                    xTannie.xOwner.xRenderComponent.SwitchAnimation(200);
                    xTannie.xOwner.xRenderComponent.fPassedTicks = f;
                    xTannie.xOwner.xRenderComponent.Update();
                }
                else if (afParams[0] == 1f)
                {
                    xTannie.xOwner.xRenderComponent.SwitchAnimation(201);
                    xTannie.xOwner.xRenderComponent.fPassedTicks = f;
                    xTannie.xOwner.xRenderComponent.Update();
                }
            }
            else if (byInstructionID == 8)
            {
                // Starts the fade at sub-state 0, which is state 10, with a fresh counter.
                iGhostBranDiState = 10;
                iGhostBranDiCounter = 0;
            }
            else if (byInstructionID == 9)
            {
                // Undoes what fade state 1 changed: crop override, render offset and alpha. It
                // then adds fade and scale watchers, bursts three particle sets 22 above the
                // ghost's position, shakes the camera and shows a bubble.
                xTannie.xOwner.xRenderComponent.GetCurrentAnimation().iOffsetYOverride = 0;
                xTannie.xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                xTannie.xOwner.xRenderComponent.fAlpha = 1f;

                Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xTannie.xOwner.xRenderComponent, 8), false);
                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xTannie.xOwner.xRenderComponent, 8), false);

                Program.game._EffectMaster_CreateParticleExplosion(xTannie.xOwner.xTransform.v2Pos + new Vector2(0, -22),
                        new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects.Death_PlayerDeathGlitterA_NoLoop },
                        20, 0, 0, 3, 5, 0.95f, 45, 8, RenderMaster.SubRenderLayer.Unregistered);
                Program.game._EffectMaster_CreateParticleExplosion(xTannie.xOwner.xTransform.v2Pos + new Vector2(0, -22),
                        new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium },
                        30, 0, 0, 1.5f, 3, 0.95f, 45, 8, RenderMaster.SubRenderLayer.Unregistered);
                Program.game._EffectMaster_CreateParticleExplosion(xTannie.xOwner.xTransform.v2Pos + new Vector2(0, -22),
                       new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig },
                       15, 0, 0, 2, 4, 0.95f, 45, 8, RenderMaster.SubRenderLayer.Unregistered);

                CAS.Camera.SetShake(34);

                xTannie.SetBubble("TannieBubblePsyche01");
            }
            else if (byInstructionID == 10)
            {
                if (iTimerMovementState == 0)
                {
                    iTimerMovementState = 1;
                }

                // Reveals every earned chest that is still hidden: the left one always, the right
                // one with Cleared02 and the mid one with Cleared03. Alpha 0 means not yet
                // revealed, so chests already lifted are skipped.
                if (xLeftChest.xRenderComponent.fAlpha == 0)
                {
                    OnInstruction(2, 0f);
                }
                if (CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared02) && xRightChest.xRenderComponent.fAlpha == 0)
                {
                    OnInstruction(2, 2f);
                }
                if (CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared03) && xMidChest.xRenderComponent.fAlpha == 0)
                {
                    OnInstruction(2, 1f);
                }
            }
            else if (byInstructionID == 11)
            {
                // Same as 10 without the fly-in or the left chest: the right chest, then the mid
                // chest if Cleared03 exists.
                if (xRightChest.xRenderComponent.fAlpha == 0)
                {
                    OnInstruction(2, 2f);
                }
                if (CAS.Flags.Contains(FlagCodex.FlagID._FlyingFortress_TanniesCourse_Cleared03) && xMidChest.xRenderComponent.fAlpha == 0)
                {
                    OnInstruction(2, 1f);
                }
            }
            else if (byInstructionID == 12)
            {
                // Lifts only the mid chest, if it is still hidden.
                if (xMidChest.xRenderComponent.fAlpha == 0)
                {
                    OnInstruction(2, 1f);
                }
            }
            else if (byInstructionID == 30)
            {
                // Scene step: the trap starts animation 1 at (308, 1640), and Update state 1
                // slides it left until that animation ends.
                iPineSceneState = 1;
                xPineTrapBehind.xRenderComponent.AsAnimated().SwitchAnimation(1);
                xPineTrapBehind.xTransform.v2Pos = new Vector2(308, 1640);
            }
            else if (byInstructionID == 31)
            {
                // Animation 2 chains into the looping animation 3 on its own.
                xPineTrapBehind.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            else if (byInstructionID == 32)
            {
                // fPassedTicks is kept across the switch. A value of 1f picks animation 1; any
                // other value picks 3.
                float f = xPine.xRenderComponent.fPassedTicks;
                if (afParams[0] == 1f)
                {
                    xPine.xRenderComponent.SwitchAnimation(1);
                }
                else
                {
                    xPine.xRenderComponent.SwitchAnimation(3);
                }
                xPine.xRenderComponent.fPassedTicks = f;
            }
            else if (byInstructionID == 33)
            {
                // Hands over to scene state 2 in Update, which waits for xPine's frame 3.
                iPineSceneState = 2;
                iPineSceneCounter = 0;
            }
            else if (byInstructionID == 34)
            {
                // The ghost reappears with animation 200 restarted, placed 24 left and 1 up of
                // xPine.
                xTannie.xOwner.xRenderComponent.fAlpha = 1;
                xTannie.xOwner.xRenderComponent.SwitchAnimation(200, Animation.CancelOptions.RestartIfPlaying);
                xTannie.xOwner.xTransform.SetBoth(xPine.xTransform.v2Pos + new Vector2(-24, -1));
            }
            else if (byInstructionID == 35)
            {
                // Hands over to scene state 3, which waits for the ghost's frame 10.
                iPineSceneState = 3;
                iPineSceneCounter = 0;
            }
            else if (byInstructionID == 36)
            {
                // Marks the trap effect for removal; instruction 37 instead hands it to a
                // FadeOutRenderComponent watcher.
                xPineTrapBehind.bToBeDestroyed = true;
            }
            else if (byInstructionID == 37)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xPineTrapBehind.xRenderComponent, 12, 1f), true);
            }
        }

        // = = = = = = = = = = = = = = = =
        public void UpdateTannieDisappear()
        {
            // Ghost fade state machine, stepped once per tick from Update. Blocks are tested in
            // the order 4, 3, 2, 10 and above, then 1. So the step from sub-state 5 into 1 runs
            // its first fade tick at once, while 1 to 3 and 3 to 4 wait for the next tick. From
            // instruction 8 it runs the pulses, a 200-tick fade, a 40-tick wait, then a 30-tick
            // wait that clears bBreak.
            NPC xTannieNPC = xTannie.xOwner as NPC;
            if (iGhostBranDiState == 4)
            {
                iGhostBranDiCounter += 1;
                // After 30 ticks in state 4, bBreak is cleared and the machine stops at 0.
                if (iGhostBranDiCounter == 30)
                {
                    Program.game.xCutsceneMaster.bBreak = false;
                    iGhostBranDiState = 0;
                }
            }
            if (iGhostBranDiState == 3)
            {
                iGhostBranDiCounter += 1;
                if (iGhostBranDiCounter == 40)
                {
                    iGhostBranDiState = 4;
                    iGhostBranDiCounter = 0;
                }
            }
            if (iGhostBranDiState == 2)
            {
                // State 2 waits until the ghost animation's rendered frame is 0 or lower, then
                // switches to 210 and stops.
                if (xTannieNPC.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 0)
                {
                    xTannieNPC.xRenderComponent.SwitchAnimation(210);
                    iGhostBranDiState = 0;
                }
            }
            if (iGhostBranDiState >= 10)
            {
                iGhostBranDiCounter += 1;
                // For sub-state s from 0 to 5: the spawn period is 30 - 3s (30, 27 … 15 ticks),
                // the length is 30 - 2s (30, 28 … 20 ticks), and the white grade rises from s ×
                // 0.1 to 0.3 + s × 0.1. For example, s = 2 spawns at tick 24, lasts 26 ticks and
                // grades from 0.2 to 0.5.
                int iSubState = iGhostBranDiState - 10;
                int iAlphaModulo = 30 - (iSubState * 3);
                float fAppearTime = 30 - (iSubState * 2);

                float fMaxAlpha = .3f + (iSubState * .1f);

                // Each sub-state lasts at least one period but less than two, so this fires
                // exactly once per sub-state, at ticks 30, 27, 24, 21, 18 and 15.
                if (iGhostBranDiCounter % iAlphaModulo == 0)
                {
                    Vector2 v2Rand = new Vector2(xTannieNPC.xTransform.v2Pos.X - 10 + CAS.RandomInVisual.Next(20), xTannieNPC.xTransform.v2Pos.Y - 25 + CAS.RandomInVisual.Next(25));

                    for (int i = 0; i < 1; i++)
                    {
                        _Effect_MovingAnimated xParticleMover = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Rand, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter,
                                                                        new Vector2(.1f + (float)(CAS.RandomInVisual.NextDouble()) * .1f, -1), 30, 20, new Vector2(1.07f, .93f)));
                        xParticleMover.bMoveOffsetNotPosition = true;
                        xParticleMover.xRenderComponent.fAlpha = .5f + (float)(CAS.RandomInVisual.NextDouble()) * .3f;
                        xParticleMover.xRenderComponent.fVirtualHeight = 200f;
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Rand, SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
                    }

                    Vector2 v2RandB = new Vector2(xTannieNPC.xTransform.v2Pos.X - 10 + CAS.RandomInVisual.Next(20), xTannieNPC.xTransform.v2Pos.Y - 25 + CAS.RandomInVisual.Next(25));
                    _Effect_MovingAnimated xParticleDot = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2RandB + new Vector2(0, -6), SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall,
                                                                    new Vector2(0, -.5f), 100, 0, .94f, RenderMaster.SubRenderLayer.AboveSorted));
                    // The rising dot's alpha is 0.2 of the ghost's current alpha.
                    xParticleDot.xRenderComponent.fAlpha = .2f * xTannieNPC.xRenderComponent.fAlpha;
                }

                float fMinAlpha = (iSubState * .1f);
                // The grade eases from fMinAlpha toward fMaxAlpha through
                // Utility.Percent_RealAndragrad as the counter runs over fAppearTime ticks.
                float fAlpha = Utility.Percent_RealAndragrad(iGhostBranDiCounter / fAppearTime) * (fMaxAlpha - fMinAlpha) + fMinAlpha;
                // The effect is requested every tick, and WhiteGrade is only written when the
                // FlashWhite wrapper is actually the active one.
                xTannieNPC.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 2);
                if (xTannieNPC.xRenderComponent.xEffectWrapper == Program.game.dsxEffects["FlashWhite"])
                {
                    xTannieNPC.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fAlpha;
                }
                // After sub-state 5, fade-out state 1 begins; earlier sub-states move to the next
                // one with a fresh counter.
                if (iGhostBranDiCounter >= fAppearTime)
                {
                    if (iSubState >= 5)
                    {
                        iGhostBranDiState = 1;
                        iGhostBranDiCounter = 0;
                    }
                    else
                    {
                        iGhostBranDiState += 1;
                        iGhostBranDiCounter = 0;
                    }
                }
            }
            if (iGhostBranDiState == 1)
            {
                // Fade-out over 200 ticks: alpha is 1 - counter / 200, for example 0.5 at tick
                // 100, and the visible height shrinks by the same fraction. At 200 the machine
                // moves to state 3.
                float fCounterGoal = 200;
                iGhostBranDiCounter += 1;
                if (iGhostBranDiCounter >= fCounterGoal)
                {
                    iGhostBranDiState = 3;
                    iGhostBranDiCounter = 0;
                }
                else
                {
                    float fHide = iGhostBranDiCounter / fCounterGoal;
                    xTannieNPC.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 2);
                    if (xTannieNPC.xRenderComponent.xEffectWrapper == Program.game.dsxEffects["FlashWhite"])
                    {
                        float fWhiteGrade = 1;
                        int iFlashCounter = iGhostBranDiCounter % 20;
                        // The flash repeats every 20 ticks. The eased value is capped at 1, then
                        // halved and raised by 0.5, so the grade never exceeds 1.
                        fWhiteGrade = Math.Min(1f, Utility.Percent_RealAndragrad(iFlashCounter / 20f)) * .5f + .5f;
                        xTannieNPC.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fWhiteGrade;
                    }
                    xTannieNPC.xRenderComponent.fAlpha = 1f - fHide;

                    // Every 12 ticks, a trail particle appears up to 16 away from the ghost in a
                    // random direction.
                    if (iGhostBranDiCounter % 12 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xTannieNPC.xTransform.v2Pos + (Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(CAS.RandomInVisual.NextDouble()) * 16),
                                                SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }

                    // Crops the sprite from the top. For example, with a 48-row cell at fHide 0.5,
                    // 24 rows remain, the Y override becomes iCellRenderHeight - 24, and the
                    // render offset becomes 45 - 24 + 4 = 25.
                    int iHeight = (int)(xTannieNPC.xRenderComponent.GetCurrentAnimation().iCellHeight * (1 - fHide));
                    xTannieNPC.xRenderComponent.GetCurrentAnimation().iOffsetYOverride = xTannieNPC.xRenderComponent.GetCurrentAnimation().iCellRenderHeight - iHeight;
                    xTannieNPC.xRenderComponent.v2OffsetRenderPos.Y = 45 - iHeight + 4;

                    // Particles at the cut line appear only while more than 10 rows remain;
                    // fPieceY follows the shrinking top edge.
                    if (iHeight > 10)
                    {
                        float fPieceY = xTannieNPC.xTransform.v2Pos.Y - iHeight + 11;
                        // Every 12 ticks a rising glitter, a trail and a faint orb are added
                        // together at one random x along the cut line.
                        if (iGhostBranDiCounter % 12 == 0)
                        {
                            Vector2 v2Rand = new Vector2(xTannieNPC.xTransform.v2Pos.X - 10 + CAS.RandomInVisual.Next(20), xTannieNPC.xTransform.v2Pos.Y - 25 + CAS.RandomInVisual.Next(25));
                            v2Rand = new Vector2(xTannieNPC.xTransform.v2Pos.X - 10 + CAS.RandomInVisual.Next(20), fPieceY);
                            _Effect_MovingAnimated xParticleMover = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Rand, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter,
                                                                            new Vector2(.1f + (float)(CAS.RandomInVisual.NextDouble()) * .1f, -1), 30, 20, new Vector2(1.07f, .93f)));
                            xParticleMover.bMoveOffsetNotPosition = true;
                            xParticleMover.xRenderComponent.fAlpha = .5f + (float)(CAS.RandomInVisual.NextDouble()) * .3f;
                            xParticleMover.xRenderComponent.fVirtualHeight = 200f;
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Rand, SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));

                            SortedAnimated xParticleDot = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Rand + new Vector2(0, -6), SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall,
                                                                            RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
                            xParticleDot.xRenderComponent.fAlpha = .2f;
                        }

                        // Adds one rising dot per tick at the cut line, with alpha scaled by the
                        // ghost's fading alpha.
                        for (int i = 0; i < 1; i++)
                        {
                            Vector2 v2RandB = new Vector2(xTannieNPC.xTransform.v2Pos.X - 10 + CAS.RandomInVisual.Next(20), fPieceY);
                            _Effect_MovingAnimated xParticleDot = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2RandB + new Vector2(0, -6), SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall,
                                                                            new Vector2(0, -.5f), 100, 0, .94f, RenderMaster.SubRenderLayer.AboveSorted));
                            xParticleDot.xRenderComponent.fAlpha = .2f * xTannieNPC.xRenderComponent.fAlpha;
                        }
                    }

                    // Refreshes the current frame rectangle after iOffsetYOverride has changed
                    // this tick.
                    xTannieNPC.xRenderComponent.GetCurrentAnimation().UpdateRecCurrentFrame();
                }
            }
        }
    }
}
