/*
 * Runs a scripted boss fight in which Vilya gives orders and the two brawlers, Teddy and Freddy,
 * jump to the sides of the arena and pass thrown weapons to each other in set patterns, while
 * server and clients are kept in step. Update drives two frame-counted state machines. iState
 * times Vilya's order and picks the pattern. iTediFrediState walks the brawlers through each
 * throw, waits until both are in the right action, and sends them back into the fight.
 * StartSequence must run first, and each pattern starts from TeddyFreddySideJump, which reseeds
 * randSidePos and resets the throw count. The server mirrors its steps to clients through numbered
 * instructions that OnInstruction replays, and it counts throws through instruction 6 so a client
 * never throws ahead of the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    public class MirrorBattleBlackFerretsBagman : Bagman
    {
        /// <summary>
        /// StartSequence sets this to 0 and instruction 103 sets it back to -1. While it is -1,
        /// Update returns at once, so neither state machine advances.
        /// </summary>
        public int iEncounterState = -1;   // -1 = not do, 0 = pre fight
        public Behaviours.TediBrawler_MK2 xTeddyAI;
        public Behaviours.TediBrawler_MK2 xFreddyAI;
        public Behaviours.VilyaTheSecond xVilyaAI;
        /// <summary>
        /// Set to -1 by instruction 105 once the barricade colliders are unregistered; the check
        /// there makes a repeated instruction do nothing.
        /// </summary>
        public int iStoneState = 0;
        /// <summary>
        /// Order cycle: 0 counts down to Vilya's next order, 1 waits for the order animation to
        /// start a pattern, 3 revives downed brawlers, 4 waits to launch the super throw. A
        /// finished pattern sets it back to 0.
        /// </summary>
        public int iState = 0;
        public int iCounter = 0;
        /// <summary>
        /// Throw-pattern stage. 10-11 are straight passes, 12-15 and 100-101 the super throw, 16 a
        /// shortcut back into 11, 17-19 run and throw, 20-22 and 150-154 the zigzag, 25-27 the
        /// special zigzag. 0 means no pattern is running.
        /// </summary>
        public int iTediFrediState = 0;
        public int iTediFrediCounter = 0;

        /// <summary>
        /// Throws started in the current pattern. TeddyFreddySideJump resets it to 0, and it is
        /// compared against iClientReportedThrowsFromServer to gate client throws. States 16 and
        /// 101 set it to 100 so that any later count check reads the pattern as finished.
        /// </summary>
        public int iThrowsHappened;

        /// <summary>
        /// 0 to 4 pick the pass, line, zigzag, super throw and special zigzag orders; 1337 shows
        /// the revive order. Clients take the value from instruction 3.
        /// </summary>
        public int iThrowPatternToUse = 0;
        /// <summary>
        /// Counts issued orders. While it is still 0, the first order is forced to pattern 3.
        /// </summary>
        public int iFunnyStuffDone = 0;

        /// <summary>
        /// Side positions received through instruction 7 for the next run-and-throw leg.
        /// Vector2.Zero means nothing has arrived, so state 19 uses its own positions, and it
        /// clears both after use.
        /// </summary>
        public Vector2 v2LeftSidePosPass = Vector2.Zero;
        public Vector2 v2RightSidePosPass = Vector2.Zero;

        public Random randShuffle;
        /// <summary>
        /// Reseeded in TeddyFreddySideJump with the seed the server also sends in instruction 0.
        /// Server and clients that draw from it the same number of times get the same side
        /// positions.
        /// </summary>
        public Random randSidePos;

        public bool bClientInitRequestSent = false;
        public bool bClientInited = true;

        /// <summary>
        /// Raised by one for each instruction 6. A client starts throw number n+1 only when this
        /// count exceeds iThrowsHappened, that is, after the server has reported that throw.
        /// </summary>
        public int iClientReportedThrowsFromServer = 0;

        public ushort iLocalSpellIDPool = 0;

        // Barricades
        public SoG.Collider colLeft;
        public SoG.Collider colBot;
        public SoG.Collider colRight;
        public int iLosses = 0;
        private List<SortedAnimated> lxBarricadeStuff = new List<SortedAnimated>();

        /// <summary>
        /// Instruction 106 sets this without spawning anything, and instruction 107 spawns the two
        /// loot effects only while it is still false, so the loot appears at most once.
        /// </summary>
        bool bTeddyFreddyLootDropped = false;

        public override void OnAdd()
        {
        }

        /// <summary>
        /// Switches Vilya to animation 70, the animation iState 1 and 3 watch for. It also sets the
        /// order bubble and shout cue that match iThrowPatternToUse. Any other pattern value leaves
        /// the bubble type as it was and plays no cue. Both server and clients call this, the
        /// clients from instruction 3.
        /// </summary>
        public void VilyaOrderAnimation()
        {
            xVilyaAI.xOwner.xRenderComponent.SwitchAnimation(70);
            xVilyaAI.enAction = Behaviours.VilyaTheSecond.Action.GiveOrder;
            if (iThrowPatternToUse == 0)
            {
                xVilyaAI.enBubbleType = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Pass;
                Program.game.xSoundSystem.PlayCue("Shout_LineThrow", xVilyaAI.xOwner.xTransform);
            }
            else if (iThrowPatternToUse == 1)
            {
                xVilyaAI.enBubbleType = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Line;
                Program.game.xSoundSystem.PlayCue("Shout_RunAndThrow", xVilyaAI.xOwner.xTransform);
            }
            else if (iThrowPatternToUse == 2)
            {
                xVilyaAI.enBubbleType = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Zigzag;
                Program.game.xSoundSystem.PlayCue("Shout_ThrowZigZag", xVilyaAI.xOwner.xTransform);
            }
            else if (iThrowPatternToUse == 3)
            {
                xVilyaAI.enBubbleType = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Sheepman;
                Program.game.xSoundSystem.PlayCue("Shout_SuperScrew", xVilyaAI.xOwner.xTransform);
            }
            else if (iThrowPatternToUse == 4)
            {
                xVilyaAI.enBubbleType = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_ZigzagSpecial;
                Program.game.xSoundSystem.PlayCue("Shout_ThrowZigZagB", xVilyaAI.xOwner.xTransform);
            }
            else if (iThrowPatternToUse == 1337)
            {
                xVilyaAI.enBubbleType = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Vilya_Order_Revive;
                Program.game.xSoundSystem.PlayCue("Shout_Resurrect", xVilyaAI.xOwner.xTransform);
            }
        }
        /// <summary>
        /// Runs once per frame. The iState chain comes first, then the independent if-chains for
        /// the throw stages, so in one frame an order step and a throw step can both advance. Each
        /// stage waits on the brawlers' enAction values, which their own behaviours change as
        /// throws finish.
        /// </summary>
        public override void Update()
        {
            if (iEncounterState == -1)
            {
                return;
            }

            // Peers whose role is not Client run this countdown, and only while Vilya is up.
            // Clients hear of the order through instruction 3 instead.
            if(iState == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && !xVilyaAI.xOwner.bDefeated)
            {
                ++iCounter;
                int iDelay = 20;
                // The order waits until at least 20 frames have passed and Vilya's
                // iMeriGoRoundLogic is 0. Since the check uses >=, a counter that goes past 20
                // while Vilya is busy fires on the first frame she is free.
                if(iCounter >= iDelay && xVilyaAI.iMeriGoRoundLogic == 0)
                {
                    if(iFunnyStuffDone == 0)
                    {
                        // The first order of the fight always uses pattern 3, the super throw.
                        // Later orders keep whatever value iThrowPatternToUse already holds.
                        iThrowPatternToUse = 3;
                    }
                    iState = 1;
                    iCounter = 0;
                    VilyaOrderAnimation();
                    // Instruction 3 carries the pattern so that clients show the same bubble and
                    // shout.
                    SendNetworkInstruction(3, new float[1] {iThrowPatternToUse});
                    ++iFunnyStuffDone;
                }
            }
            else if(iState == 1)
            {
                ++iCounter;
                // The pattern starts exactly 30 frames into the order animation, and only if all
                // three enemies have HP above 0. If one is down on that frame, this order starts
                // no pattern.
                if(iCounter == 30 && GetLivingEnemies() == 3)
                {
                    // The seed is drawn before the side positions, so it is the same seed
                    // TeddyFreddySideJump puts in instruction 0 for clients to reseed randSidePos
                    // with.
                    int iSeed = CAS.RandomInLogic.Next(10000);
                    if (iThrowPatternToUse == 0)
                    {
                        // Next(100) gives 0 to 99, so each side's Y falls between 135 and 234. X
                        // is fixed at 195 for the left side and 580 for the right.
                        TeddyFreddySideJump(new Vector2(195, 135 + CAS.RandomInLogic.Next(100)), new Vector2(580, 135 + CAS.RandomInLogic.Next(100)), 10, iSeed);
                    }
                    else if(iThrowPatternToUse == 1)
                    {
                        TeddyFreddySideJump(new Vector2(195, 135 + CAS.RandomInLogic.Next(100)), new Vector2(580, 135 + CAS.RandomInLogic.Next(100)), 17, iSeed);
                    }
                    else if (iThrowPatternToUse == 2)
                    {
                        Vector2 v2Left = new Vector2(195, 135);
                        Vector2 v2Right = new Vector2(580, 135);
                        TeddyFreddySideJump(v2Left, v2Right, 20, iSeed);
                    }
                    else if (iThrowPatternToUse == 3)
                    {
                        // The super throw skips the side jump. State 4 calls
                        // TeddyFreddySuperThrow_QuickSetup 30 frames later.
                        iState = 4;
                        iCounter = 0;
                    }
                    else if(iThrowPatternToUse == 4)
                    {
                        // Sides 100 apart in Y. UltraSpeed is called on both brawlers before the
                        // jump into state 25.
                        Vector2 v2Left = new Vector2(195, 135);
                        Vector2 v2Right = new Vector2(580, 235);

                        xFreddyAI.UltraSpeed();
                        xTeddyAI.UltraSpeed();
                        TeddyFreddySideJump(v2Left, v2Right, 25, iSeed);
                    }
                }

                // While Vilya shows anything other than the order animation, the counter is held
                // at 0. The frame-30 trigger therefore only counts frames of animation 70.
                if (xVilyaAI.xOwner.xRenderComponent.iActiveAnimation != 70)
                {
                    iCounter = 0;
                }
            }
            else if(iState == 2)
            {
            }
            else if(iState == 3) // Bring back after throng now
            {
                // Revives any downed brawler 30 frames in, then returns to the countdown once the
                // order animation ends.
                ++iCounter;
                if(iCounter == 30)
                {
                    if(xFreddyAI.xOwner.bDefeated)
                    {
                        xFreddyAI.Revive();
                    }
                    if(xTeddyAI.xOwner.bDefeated)
                    {
                        xTeddyAI.Revive();
                    }
                }
                if (xVilyaAI.xOwner.xRenderComponent.iActiveAnimation != 70)
                {
                    iState = 0;
                    // Starting at -120 with a delay of 20 makes the next order wait at least 140
                    // frames.
                    iCounter = -120;
                }
                
            }
            else if(iState == 4)
            {
                ++iCounter;
                if(iCounter == 30)
                {
                   TeddyFreddySuperThrow_QuickSetup();
                }
            }

            // Straight passes and the super throw
            if (iTediFrediState == 10)
            {
                // Both brawlers must be waiting for the go-ahead. A client must also have heard of
                // more server throws than it has made itself.
                if (xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened))
                {
                    ++iThrowsHappened;
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        SendNetworkInstruction(6, new float[0]);
                    }
                    iTediFrediState = 11;
                    iTediFrediCounter = 0;
                    // Each brawler throws at the other's current position, so the two weapons
                    // cross.
                    xFreddyAI.PrepareThrowWeapon(xTeddyAI.xOwner.xTransform.v2Pos, xTeddyAI.xOwner, 0f, 0);
                    xTeddyAI.PrepareThrowWeapon(xFreddyAI.xOwner.xTransform.v2Pos, xFreddyAI.xOwner, 0f, 0);
                }
            }
            else if (iTediFrediState == 11)
            {
                // The pass count grows with difficulty; at difficulty 2, six passes are made
                // before both go back into the fight.
                int iMaxThrows = 4 + CAS.DifficultySetting;
                if (xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack)
                {
                    ++iTediFrediCounter;
                    // The pause after both catch is 50 - 15 × difficulty frames, but never less
                    // than 20: 50 at 0, 35 at 1, 20 at 2 and above. The check uses ==, so it fires
                    // once per catch.
                    if (iTediFrediCounter == Math.Max(50 - CAS.DifficultySetting * 15, 20))
                    {
                        if (iMaxThrows > iThrowsHappened)
                        {
                            TeddyFreddyNewThrow();
                            iTediFrediState = 10;
                            iTediFrediCounter = 0;
                        }
                        else
                        {
                            iState = 0;
                            iCounter = 0;
                            iTediFrediState = 0;
                            xFreddyAI.GoBackIntoFight();
                            xTeddyAI.GoBackIntoFight();
                        }
                    }
                }
            }
            else if (iTediFrediState == 12)
            {
                // Only the right-hand brawler throws here. When Freddy's X is not greater than
                // Teddy's, Teddy counts as the right one.
                if (xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened))
                {
                    ++iThrowsHappened;
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        SendNetworkInstruction(6, new float[0]);
                    }
                    iTediFrediState = 13;
                    iTediFrediCounter = 0;

                    Behaviours.TediBrawler_MK2 BrothaRight;
                    if (xFreddyAI.xOwner.xTransform.v2Pos.X > xTeddyAI.xOwner.xTransform.v2Pos.X)
                    {
                        BrothaRight = xFreddyAI;
                    }
                    else
                    {
                        BrothaRight = xTeddyAI;
                    }
                    Behaviours.TediBrawler_MK2 BrothaLeft = GetTheOtherBrother(BrothaRight);
                    BrothaRight.PrepareThrowWeapon(BrothaLeft.xOwner.xTransform.v2Pos, BrothaLeft.xOwner, 0f, 0);
                }
            }
            else if (iTediFrediState == 13)
            {
                // The catcher is the left brawler. Fifty frames after the catch, both jump to new
                // sides at Y 185.
                Behaviours.TediBrawler_MK2 BrothaRight;
                if (xFreddyAI.xOwner.xTransform.v2Pos.X > xTeddyAI.xOwner.xTransform.v2Pos.X)
                {
                    BrothaRight = xFreddyAI;
                }
                else
                {
                    BrothaRight = xTeddyAI;
                }
                Behaviours.TediBrawler_MK2 BrothaLeft = GetTheOtherBrother(BrothaRight);
                if (BrothaLeft.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack)
                {
                    ++iTediFrediCounter;
                    if (iTediFrediCounter == 50)
                    {
                        TeddyFreddyNewThrow(new Vector2(195, 185), new Vector2(580, 185));
                        iTediFrediState = 14;
                    }
                }
            }
            else if (iTediFrediState == 14)
            {
                // Once both are waiting again, the left brawler makes the super throw at the right
                // one. No network gate is checked at this stage.
                if (xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead)
                {
                    iTediFrediState = 15;
                    iTediFrediCounter = 0;

                    Behaviours.TediBrawler_MK2 BrothaLeft;
                    if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                    {
                        BrothaLeft = xFreddyAI;
                    }
                    else
                    {
                        BrothaLeft = xTeddyAI;
                    }
                    Behaviours.TediBrawler_MK2 BrothaRight = GetTheOtherBrother(BrothaLeft);
                    BrothaLeft.PrepareSUPERThrowWeapon(BrothaRight.xOwner.xTransform.v2Pos, BrothaRight.xOwner);
                }
            }
            else if (iTediFrediState == 15)
            {
                // Also the entry point from TeddyFreddySuperThrow_QuickSetup. After the right
                // brawler catches and 50 frames pass, he super-throws back.
                Behaviours.TediBrawler_MK2 BrothaLeft;
                if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                {
                    BrothaLeft = xFreddyAI;
                }
                else
                {
                    BrothaLeft = xTeddyAI;
                }
                Behaviours.TediBrawler_MK2 BrothaRight = GetTheOtherBrother(BrothaLeft);
                if (BrothaRight.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack)
                {
                    ++iTediFrediCounter;
                    if (iTediFrediCounter == 50)
                    {
                        BrothaRight.PrepareSUPERThrowWeapon(BrothaLeft.xOwner.xTransform.v2Pos, BrothaLeft.xOwner);
                        iTediFrediState = 100;
                        iTediFrediCounter = 0;
                    }
                }
            }
            else if (iTediFrediState == 16)
            {
                // When the left brawler has caught, the right one is forced into GotWeaponBack
                // too. State 11 then sees 100 throws, above any limit of 4 + difficulty, and ends
                // the pattern after its pause.
                Behaviours.TediBrawler_MK2 BrothaLeft;
                if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                {
                    BrothaLeft = xFreddyAI;
                }
                else
                {
                    BrothaLeft = xTeddyAI;
                }
                Behaviours.TediBrawler_MK2 BrothaRight = GetTheOtherBrother(BrothaLeft);
                if (BrothaLeft.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack)
                {
                    BrothaRight.enAction = Behaviours.TediBrawler_MK2.Action.GotWeaponBack;
                    iTediFrediCounter = 0;
                    iTediFrediState = 11;
                    iThrowsHappened = 100;
                }
            }
            else if (iTediFrediState == 100)
            {
                // Fifty frames after the left brawler catches the super throw, he makes one
                // ordinary throw to the right. The tower bagman, if present, is told that the last
                // sword was thrown.
                Behaviours.TediBrawler_MK2 BrothaLeft;
                if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                {
                    BrothaLeft = xFreddyAI;
                }
                else
                {
                    BrothaLeft = xTeddyAI;
                }
                Behaviours.TediBrawler_MK2 BrothaRight = GetTheOtherBrother(BrothaLeft);
                if (BrothaLeft.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack)
                {
                    ++iTediFrediCounter;
                    if (iTediFrediCounter == 50)
                    {
                        BrothaLeft.PrepareThrowWeapon(BrothaRight.xOwner.xTransform.v2Pos, BrothaRight.xOwner, 0f, 0);
                        iTediFrediState = 101;
                        EndGame_TowerBaseBagman xTowerBagman = Program.game._EntityMaster_GetBagmanOfType<EndGame_TowerBaseBagman>();
                        if (xTowerBagman != null)
                        {
                            xTowerBagman.TeddyFreddyThrownLastSword();
                        }
                    }
                }
            }
            else if (iTediFrediState == 101)
            {
                Behaviours.TediBrawler_MK2 BrothaLeft;
                if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                {
                    BrothaLeft = xFreddyAI;
                }
                else
                {
                    BrothaLeft = xTeddyAI;
                }
                Behaviours.TediBrawler_MK2 BrothaRight = GetTheOtherBrother(BrothaLeft);
                // When the right brawler catches, the left is set to GotWeaponBack so both read as
                // holding. State 200 has no handler in Update, so the pattern stays there.
                if (BrothaRight.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack)
                {
                    BrothaLeft.enAction = Behaviours.TediBrawler_MK2.Action.GotWeaponBack;
                    iTediFrediCounter = 0;
                    iTediFrediState = 200;
                    iThrowsHappened = 100;
                }
            }

            // Run and throw
            if (iTediFrediState == 17)
            {
                // Both speed up, and each aims at the partner's X but at his own Y. The throws fly
                // level and the catchers must come to meet them.
                if (xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened))
                {
                    ++iThrowsHappened;
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        SendNetworkInstruction(6, new float[0]);
                    }
                    iTediFrediState = 18;
                    iTediFrediCounter = 0;
                    xFreddyAI.UltraSpeed();
                    xTeddyAI.UltraSpeed();
                    // Freddy's target is (Teddy's X, Freddy's Y); Teddy's is the mirror of it.
                    xFreddyAI.PrepareThrowWeapon(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y), xTeddyAI.xOwner, 0f, 0);
                    xTeddyAI.PrepareThrowWeapon(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y), xFreddyAI.xOwner, 0f, 0);
                }
            }
            else if (iTediFrediState == 18)
            {
                ++iTediFrediCounter;
                // The catch point is moved after 60 frames at difficulty 0, or after 36 at any
                // higher difficulty.
                int iCatchDelay = 60;
                if (CAS.DifficultySetting > 0)
                {
                    iCatchDelay = 36;
                }
                if (iTediFrediCounter >= iCatchDelay)
                {
                    // Each catch point becomes the catcher's own X at the thrower's Y, where the
                    // level throw from the other side arrives.
                    xTeddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y));
                    xFreddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y));
                    iTediFrediCounter = 0;
                    iTediFrediState = 19;
                }
            }
            else if (iTediFrediState == 19)
            {
                int iMaxThrows = 4 + CAS.DifficultySetting;
                if (xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack)
                {
                    ++iTediFrediCounter;
                    // Unlike state 11, this check uses >=, so the counter keeps rising while a
                    // client waits for positions below.
                    if (iTediFrediCounter >= 50)
                    {
                        if (iMaxThrows > iThrowsHappened)
                        {
                            // Clients wait a while for the server's side positions
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && v2RightSidePosPass == Vector2.Zero && iTediFrediCounter < 200)
                            {
                                // This returns from Update, skipping the rest of the frame. After
                                // 200 frames the client stops waiting and uses its own positions.
                                return;
                            }
                            // Both draws happen even when the values are replaced below, so every
                            // peer advances randSidePos by two per leg.
                            Vector2 v2Left = new Vector2(195, 135 + randSidePos.Next(100));
                            Vector2 v2Right = new Vector2(580, 135 + randSidePos.Next(100));
                            // The side Ys follow the first two entries of the target list, when
                            // present. This lines each brawler up with a target's height.
                            List<WorldActor> lxTargets = Program.game._Enemy_GetTargetList(xFreddyAI, true);
                            if (lxTargets.Count > 0)
                            {
                                v2Left.Y = lxTargets[0].xTransform.v2Pos.Y;
                            }
                            if (lxTargets.Count > 1)
                            {
                                v2Right.Y = lxTargets[1].xTransform.v2Pos.Y;
                            }
                            // Positions that came from the server win over the local ones, so a
                            // client lands where the server put the brawlers.
                            if (v2RightSidePosPass != Vector2.Zero)
                            {
                                v2Right = v2RightSidePosPass;
                            }
                            if (v2LeftSidePosPass != Vector2.Zero)
                            {
                                v2Left = v2LeftSidePosPass;
                            }
                            TeddyFreddyNewThrow(v2Left, v2Right);
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            {
                                // Instruction 7 carries the left and right positions as four
                                // floats for the clients' next state 19.
                                SendNetworkInstruction(7, new float[4] { v2Left.X, v2Left.Y, v2Right.X, v2Right.Y });
                            }
                            iTediFrediState = 17;
                            iTediFrediCounter = 0;
                            v2RightSidePosPass = Vector2.Zero;
                            v2LeftSidePosPass = Vector2.Zero;
                        }
                        else
                        {
                            iState = 0;
                            iCounter = 0;
                            iTediFrediState = 0;
                            xFreddyAI.GoBackIntoFight();
                            xTeddyAI.GoBackIntoFight();
                        }
                    }
                }
            }

            // Zigzag
            if (iTediFrediState >= 20 && iTediFrediState <= 24)
            {
                int iZigZagThrows = 4;
                int iZigZagStep = 102 / iZigZagThrows;
                if (iTediFrediState == 20)
                {
                    if (xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened))
                    {
                        ++iThrowsHappened;
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            SendNetworkInstruction(6, new float[0]);
                        }
                        iTediFrediState = 21;
                        iTediFrediCounter = 0;
                        // The first throw of the pattern leaves at once; each later one waits 6.
                        int iThrowDelay = 6;
                        if (iThrowsHappened == 1)
                        {
                            iThrowDelay = 0;
                        }
                        // Throw speed is 7 at difficulty 0 and rises by one per difficulty level.
                        float fThrowSpeed = 7 + CAS.DifficultySetting;
                        xFreddyAI.PrepareThrowWeapon(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y + iZigZagStep), xTeddyAI.xOwner, fThrowSpeed, iThrowDelay);
                        xTeddyAI.PrepareThrowWeapon(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y + iZigZagStep), xFreddyAI.xOwner, fThrowSpeed, iThrowDelay);
                    }
                }
                else if (iTediFrediState == 21)
                {
                    ++iTediFrediCounter;
                    int iCatchDelay = 14;
                    if (iThrowsHappened == 1)
                    {
                        // The first catch waits 60 frames minus the client delay, but at least 14.
                        // With a delay of 10 it waits 50; with 46 or more it waits 14.
                        iCatchDelay = Math.Max(14, 60 - CAS.ClientDelayInFrames);
                    }
                    if (iTediFrediCounter >= iCatchDelay)
                    {
                        xTeddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y + iZigZagStep));
                        xFreddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y + iZigZagStep));
                        iTediFrediCounter = 0;
                        iTediFrediState = 22;
                    }
                }
                else if (iTediFrediState == 22 && xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack)
                {
                    // Four throws are made. The brawlers are put back into WaitingForThrowGoAhead
                    // here, so state 20 can fire again.
                    if (iThrowsHappened < iZigZagThrows)
                    {
                        xFreddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                        xTeddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                        iTediFrediState = 20;
                        iTediFrediCounter = 0;
                    }
                    else if (CAS.DifficultySetting >= 1)
                    {
                        // At difficulty 1 or higher the zigzag goes on in the 150 range. Both
                        // throw counts are reset so the network gate starts again from 0.
                        iTediFrediState = 153;
                        iTediFrediCounter = 0;
                        iThrowsHappened = 0;
                        iClientReportedThrowsFromServer = 0;
                        xFreddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                        xTeddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                    }
                    else
                    {
                        iState = 0;
                        iCounter = 0;
                        iTediFrediState = 0;
                        xFreddyAI.GoBackIntoFight();
                        xTeddyAI.GoBackIntoFight();
                    }
                }
            }
            else if (iTediFrediState >= 150 && iTediFrediState <= 154)
            {
                int iZigZagThrows = 4;
                int iZigZagStep = 102 / iZigZagThrows;
                if (iTediFrediState == 150)
                {
                    if (xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened))
                    {
                        // Same go-ahead gate as state 20, but the throws step by -25, back the way
                        // the first run went.
                        ++iThrowsHappened;
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            SendNetworkInstruction(6, new float[0]);
                        }
                        iTediFrediState = 151;
                        iTediFrediCounter = 0;
                        int iThrowDelay = 6;
                        float fThrowSpeed = 7 + CAS.DifficultySetting;
                        xFreddyAI.PrepareThrowWeapon(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y - iZigZagStep), xTeddyAI.xOwner, fThrowSpeed, iThrowDelay);
                        xTeddyAI.PrepareThrowWeapon(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y - iZigZagStep), xFreddyAI.xOwner, fThrowSpeed, iThrowDelay);
                    }
                }
                else if (iTediFrediState == 151)
                {
                    ++iTediFrediCounter;
                    int iCatchDelay = 14;
                    if (iTediFrediCounter >= iCatchDelay)
                    {
                        xTeddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y - iZigZagStep));
                        xFreddyAI.AdjustThrowWeaponCatchPosition(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y - iZigZagStep));
                        iTediFrediCounter = 0;
                        iTediFrediState = 152;
                    }
                }
                else if (iTediFrediState == 152)
                {
                    if (xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack)
                    {
                        if (iThrowsHappened < iZigZagThrows)
                        {
                            xFreddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                            xTeddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                            iTediFrediState = 150;
                            iTediFrediCounter = 0;
                        }
                        else if (CAS.DifficultySetting >= 100)
                        {
                            iTediFrediState = 150;
                            iTediFrediCounter = 0;
                        }
                        else
                        {
                            iState = 0;
                            iCounter = 0;
                            iTediFrediState = 0;
                            xFreddyAI.GoBackIntoFight();
                            xTeddyAI.GoBackIntoFight();
                        }
                    }
                }
                else if (iTediFrediState == 153)
                {
                    // A single level pass between the two zigzag runs. It does not count as a
                    // throw and skips the network gate, so the count is still 0 when state 150
                    // starts.
                    if (xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead)
                    {
                        iTediFrediState = 154;
                        iTediFrediCounter = 0;
                        int iThrowDelay = 6;
                        float fThrowSpeed = 7 + CAS.DifficultySetting;
                        xFreddyAI.PrepareThrowWeapon(new Vector2(xTeddyAI.xOwner.xTransform.v2Pos.X, xFreddyAI.xOwner.xTransform.v2Pos.Y), xTeddyAI.xOwner, fThrowSpeed, iThrowDelay);
                        xTeddyAI.PrepareThrowWeapon(new Vector2(xFreddyAI.xOwner.xTransform.v2Pos.X, xTeddyAI.xOwner.xTransform.v2Pos.Y), xFreddyAI.xOwner, fThrowSpeed, iThrowDelay);
                    }
                }
                else if (iTediFrediState == 154 && xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack)
                {
                    // After the level pass, both wait again and the four -25 throws begin.
                    xFreddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                    xTeddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                    iTediFrediState = 150;
                    iTediFrediCounter = 0;
                }
            }

            // Special zigzag
            if (iTediFrediState >= 25 && iTediFrediState <= 29)
            {
                // Six throws with a step of 102 / 6 = 17.
                int iZigZagThrows = 6;
                int iZigZagStep = 102 / iZigZagThrows;
                if (iTediFrediState == 25)
                {
                    if (xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || iClientReportedThrowsFromServer > iThrowsHappened))
                    {
                        ++iThrowsHappened;
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            SendNetworkInstruction(6, new float[0]);
                        }
                        // Odd throw counts give +1 and even ones -1, so the offsets flip on each
                        // throw.
                        int iDirection = iThrowsHappened % 2 == 0 ? -1 : 1;
                        iTediFrediState = 26;
                        iTediFrediCounter = 0;

                        Behaviours.TediBrawler_MK2 BrothaLeft;
                        if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                        {
                            BrothaLeft = xFreddyAI;
                        }
                        else
                        {
                            BrothaLeft = xTeddyAI;
                        }
                        Behaviours.TediBrawler_MK2 BrothaRight = GetTheOtherBrother(BrothaLeft);
                        int iThrowDelay = 6;
                        float fThrowSpeed = 7 + CAS.DifficultySetting;
                        // On throw 1 (direction +1), the right brawler aims 17 below his own Y and
                        // the left one 17 above his; on throw 2 the signs swap.
                        BrothaRight.PrepareThrowWeapon(new Vector2(BrothaLeft.xOwner.xTransform.v2Pos.X, BrothaRight.xOwner.xTransform.v2Pos.Y - iZigZagStep * iDirection), BrothaLeft.xOwner, fThrowSpeed, iThrowDelay);
                        BrothaLeft.PrepareThrowWeapon(new Vector2(BrothaRight.xOwner.xTransform.v2Pos.X, BrothaLeft.xOwner.xTransform.v2Pos.Y + iZigZagStep * iDirection), BrothaRight.xOwner, fThrowSpeed, iThrowDelay);
                    }
                }
                else if (iTediFrediState == 26)
                {
                    ++iTediFrediCounter;
                    int iCatchDelay = 14;
                    if (iTediFrediCounter >= iCatchDelay)
                    {
                        int iDirection = iThrowsHappened % 2 == 0 ? -1 : 1;

                        Behaviours.TediBrawler_MK2 BrothaLeft;
                        if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
                        {
                            BrothaLeft = xFreddyAI;
                        }
                        else
                        {
                            BrothaLeft = xTeddyAI;
                        }
                        Behaviours.TediBrawler_MK2 BrothaRight = GetTheOtherBrother(BrothaLeft);
                        // Each catch point is the catcher's X at the thrower's Y shifted by the
                        // same ±17 the thrower aimed with, so it matches that throw.
                        BrothaLeft.AdjustThrowWeaponCatchPosition(new Vector2(BrothaLeft.xOwner.xTransform.v2Pos.X, BrothaRight.xOwner.xTransform.v2Pos.Y - iZigZagStep * iDirection));
                        BrothaRight.AdjustThrowWeaponCatchPosition(new Vector2(BrothaRight.xOwner.xTransform.v2Pos.X, BrothaLeft.xOwner.xTransform.v2Pos.Y + iZigZagStep * iDirection));
                        iTediFrediCounter = 0;
                        iTediFrediState = 27;
                    }
                }
                else if (iTediFrediState == 27 && xFreddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack && xTeddyAI.enAction == Behaviours.TediBrawler_MK2.Action.GotWeaponBack)
                {
                    // After the sixth throw both go back into the fight and the countdown starts
                    // over.
                    if (iThrowsHappened < iZigZagThrows)
                    {
                        xFreddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                        xTeddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
                        iTediFrediState = 25;
                        iTediFrediCounter = 0;
                    }
                    else
                    {
                        iState = 0;
                        iCounter = 0;
                        iTediFrediState = 0;
                        xFreddyAI.GoBackIntoFight();
                        xTeddyAI.GoBackIntoFight();
                    }
                }
            }
        }
        /// <summary>
        /// Must run before Update does anything. It switches both brawlers on in the waiting state
        /// that the throw stages expect.
        /// </summary>
        public void StartSequence()
        {
            iEncounterState = 0; xTeddyAI.bActive = true; xFreddyAI.bActive = true;
            xTeddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
            xFreddyAI.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
        }
        /// <summary>
        /// While Vilya is between orders, the countdown restarts, which puts off her next order.
        /// </summary>
        public void TeddyOrFreddyDied()
        {
            if(iState == 0)
            {
                iCounter = 0;
            }
        }
        /// <summary>
        /// Any argument other than xTeddyAI, including null, returns xTeddyAI.
        /// </summary>
        public Behaviours.TediBrawler_MK2 GetTheOtherBrother(Behaviours.TediBrawler_MK2 xTeddyOrFreddy)
        {
            if (xTeddyOrFreddy == xTeddyAI) { return xFreddyAI; } return xTeddyAI;
        }
        /// <summary>
        /// Counts the three enemies with HP above 0, so the result is between 0 and 3.
        /// </summary>
        public int GetLivingEnemies()
        {
            int iReturn = 0;
            if (xTeddyAI.xOwner.xBaseStats.iHP > 0) { ++iReturn; }
            if (xFreddyAI.xOwner.xBaseStats.iHP > 0) { ++iReturn; }
            if (xVilyaAI.xOwner.xBaseStats.iHP > 0) { ++iReturn; }
            return iReturn;
        }

        /// <summary>
        /// Starts the super-throw run at state 12, with the left side fixed at Y 185 and the right
        /// side at a random Y from 135 to 234.
        /// </summary>
        public void TeddyFreddySuperThrowSetup()
        {
            int iSeed = CAS.RandomInLogic.Next(10000);
            TeddyFreddySideJump(new Vector2(195, 185), new Vector2(580, 135 + CAS.RandomInLogic.Next(100)), 12, iSeed);
        }
        /// <summary>
        /// Starts mid-sequence at state 15. Freddy is marked without a weapon and Teddy with one,
        /// then the left brawler super-throws at the right. The server sends instruction 5 so
        /// clients run the same setup, then 6 so they count the throw.
        /// </summary>
        public void TeddyFreddySuperThrow_QuickSetup()
        {
            iTediFrediState = 15;
            iTediFrediCounter = 0;
            xFreddyAI.bHasWeapon = false;
            xTeddyAI.bHasWeapon = true;

            // This is the brawler with the smaller X, the same one state 15 treats as the left
            // brawler.
            Behaviours.TediBrawler_MK2 BrothaTop;
            if (xFreddyAI.xOwner.xTransform.v2Pos.X < xTeddyAI.xOwner.xTransform.v2Pos.X)
            {
                BrothaTop = xFreddyAI;
            }
            else
            {
                BrothaTop = xTeddyAI;
            }
            Behaviours.TediBrawler_MK2 BrothaBot = GetTheOtherBrother(BrothaTop);
            BrothaBot.enAction = Behaviours.TediBrawler_MK2.Action.WaitingForThrowGoAhead;
            BrothaTop.PrepareSUPERThrowWeapon(BrothaBot.xOwner.xTransform.v2Pos, BrothaBot.xOwner);
            if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(5, new float[0]);
                SendNetworkInstruction(6, new float[0]);
            }
        }

        /// <summary>
        /// Y values come from the seeded randSidePos, so peers with the same seed and draw count
        /// get the same positions.
        /// </summary>
        public void TeddyFreddyNewThrow()
        {
            TeddyFreddyNewThrow(new Vector2(195, 135 + randSidePos.Next(100)), new Vector2(580, 135 + randSidePos.Next(100)));
        }
        public void TeddyFreddyNewThrow(Vector2 v2Left, Vector2 v2Right)
        {
            Behaviours.TediBrawler_MK2 Left, Right;
            // When their X values are equal, Freddy is taken as the left brawler.
            if (xFreddyAI.xOwner.xTransform.v2Pos.X <= xTeddyAI.xOwner.xTransform.v2Pos.X)
            {
                Left = xFreddyAI; Right = xTeddyAI;
            }
            else
            {
                Right = xFreddyAI; Left = xTeddyAI;
            }

            Left.SetNewSidePosition(v2Left);
            Right.SetNewSidePosition(v2Right);
        }

        /// <summary>
        /// Begins a pattern. It reseeds the shared random stream, sets the throw stage, clears
        /// passed positions and resets the throw count, then sends both brawlers to their side
        /// spots.
        /// </summary>
        public void TeddyFreddySideJump(Vector2 v2Left, Vector2 v2Right, int iSetTediFrediState, int iRandSeed, int iForceTediSpot = 0)
        {
            randSidePos = new Random(iRandSeed);
            iTediFrediState = iSetTediFrediState;

            v2RightSidePosPass = Vector2.Zero;
            v2LeftSidePosPass = Vector2.Zero;

            iThrowsHappened = 0;

            if(CAS.DebugAssert(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client))
            {
                CAS.AddChatMessage("Tedispot: " + iForceTediSpot);
            }

            Behaviours.TediBrawler_MK2 Left, Right;
            // An iForceTediSpot of 1 puts Freddy on the left. The local call passes 0, so on the
            // server Freddy goes left only if he already stands left of Teddy. The resulting 1 or
            // -1 is what clients receive.
            if (iForceTediSpot == 1 || (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xFreddyAI.xOwner.xTransform.v2Pos.X <= xTeddyAI.xOwner.xTransform.v2Pos.X))
            {
                Left = xFreddyAI; Right = xTeddyAI; iForceTediSpot = 1;
            }
            else
            {
                Right = xFreddyAI; Left = xTeddyAI; iForceTediSpot = -1;
            }

            Left.bHasWeapon = true; Right.bHasWeapon = true;

            Left.PrepareSideParty(v2Left);
            Right.PrepareSideParty(v2Right);

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Each brawler gets a block of 25 IDs from the shared spell ID pool. The starts
                // are sent to clients, so spells created on both sides can use the same IDs.
                xTeddyAI.iLocalSpellIDPool = ISpellInstance.iIDPool; ISpellInstance.iIDPool += 25;
                xFreddyAI.iLocalSpellIDPool = ISpellInstance.iIDPool; ISpellInstance.iIDPool += 25;
                
                if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // Nine floats: left and right positions, stage, seed, both spell ID starts and
                    // the side flag. Each is an integer far below 2^24, so a float holds it
                    // exactly and the casts on the client give back the same values.
                    this.SendNetworkInstruction(0, new float[9] { v2Left.X, v2Left.Y, v2Right.X, v2Right.Y, iSetTediFrediState, iRandSeed, xTeddyAI.iLocalSpellIDPool, xFreddyAI.iLocalSpellIDPool, iForceTediSpot });
                }
            }
        }

        /// <summary>
        /// Replays server steps on clients and handles encounter events. The afParams layout for
        /// each ID must match what the sender packed.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if(byInstructionID == 0) // TediFredi Side Jump
            {
                Vector2 v2Left = new Vector2(afParams[0], afParams[1]);
                Vector2 v2Right = new Vector2(afParams[2], afParams[3]);

                ushort iTedi = (ushort)afParams[6];
                ushort iFredi = (ushort)afParams[7];

                xTeddyAI.iLocalSpellIDPool = iTedi;
                xFreddyAI.iLocalSpellIDPool = iFredi;
                // The side jump resets iThrowsHappened to 0, so the server's count is reset too,
                // keeping the throw gate in step.
                iClientReportedThrowsFromServer = 0;
                TeddyFreddySideJump(v2Left, v2Right, (int)afParams[4], (int)afParams[5], (int)afParams[8]);
            }
            else if(byInstructionID == 1)
            {
            }
            else if(byInstructionID == 2) // New throws for brothers
            {
                Vector2 v2Left = new Vector2(afParams[0], afParams[1]);
                Vector2 v2Right = new Vector2(afParams[2], afParams[3]);

                TeddyFreddyNewThrow(v2Left, v2Right);
            }
            else if(byInstructionID == 3) // Vilya Order
            {
                iThrowPatternToUse = (int)afParams[0];
                VilyaOrderAnimation();
                // The client plays the order animation itself instead of taking it from the
                // server.
                xVilyaAI.xOwner.bSyncAnimationWithServer = false;
            }
            else if(byInstructionID == 4)
            {
            }
            else if (byInstructionID == 5)
            {
                TeddyFreddySuperThrow_QuickSetup();
            }
            else if(byInstructionID == 6)
            {
                // Counts one server throw; the gated stages compare this with iThrowsHappened.
                ++iClientReportedThrowsFromServer;
            }
            else if (byInstructionID == 7)
            {
                // Used once by the next state 19, which then clears both.
                v2LeftSidePosPass = new Vector2(afParams[0], afParams[1]);
                v2RightSidePosPass = new Vector2(afParams[2], afParams[3]);
            }
            else if(byInstructionID == 100)
            {
            }
            else if(byInstructionID == 101)
            {
            }
            else if(byInstructionID == 102)
            {
            }
            else if(byInstructionID == 103) // finish encounter
            {
                iEncounterState = -1;

                // Ends the fight; the story cutscene plays everywhere except the refight arena
                // zone.
                if(CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_Festival_BlackFerretsDefeated);
                }
            }
            else if (byInstructionID == 104) // Victory animation.
            {
                xFreddyAI.xOwner.xRenderComponent.SwitchAnimation(32);
                xTeddyAI.xOwner.xRenderComponent.SwitchAnimation(32);
                xVilyaAI.xOwner.xRenderComponent.SwitchAnimation(54);
            }
            else if(byInstructionID == 105) // stone door killed, remove everything
            {
                // Guards against running twice, so each collider is unregistered only once.
                if(iStoneState == -1)
                {
                    return;
                }
                iStoneState = -1;
                Program.game.xCollisionMaster.UnregisterCollider(colBot);
                Program.game.xCollisionMaster.UnregisterCollider(colLeft);
                Program.game.xCollisionMaster.UnregisterCollider(colRight);
            }
            else if(byInstructionID == 106)
            {
                bTeddyFreddyLootDropped = true;
            }
            else if(byInstructionID == 107)
            {
                // The Teddy and Freddy loot effects appear at fixed points 40 apart in X, each
                // switched to animation 1.
                if(!bTeddyFreddyLootDropped)
                {
                    bTeddyFreddyLootDropped = true;
                    SortedAnimated asP = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(406, 259), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_TeddyDropLoot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
		            asP.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    asP = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(366, 259), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TeddyFreddy_FreddyDropLoot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
		            asP.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
            }
            else if(byInstructionID == 108)
            {
                // Nine smoke puffs on a ring, all moved by (12, -17), the same offset
                // SmokeParticle adds to its center.
                SmokeParticle(new Vector2(378, 165) + new Vector2(12, -17));
                SmokeParticle(new Vector2(379, 174) + new Vector2(12, -17));
                SmokeParticle(new Vector2(381, 179) + new Vector2(12, -17));
                SmokeParticle(new Vector2(388, 186) + new Vector2(12, -17));
                SmokeParticle(new Vector2(404, 184) + new Vector2(12, -17));
                SmokeParticle(new Vector2(413, 178) + new Vector2(12, -17));
                SmokeParticle(new Vector2(415, 170) + new Vector2(12, -17));
                SmokeParticle(new Vector2(412, 164) + new Vector2(12, -17));
                SmokeParticle(new Vector2(395, 186) + new Vector2(12, -17));
            }
            else if(byInstructionID == 200) // server side, pos requested
            {
                // Only the server answers. It writes the requester's player number, then the X and
                // Y of Freddy, Teddy and Vilya, in that order.
                if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    byte byRequestee = (byte)afParams[0];

                    OutMessage xOut = this.CreateMessage(true);
                    xOut.Write(byRequestee);
                    xOut.Write(xFreddyAI.xOwner.xTransform.v2Pos.X);
                    xOut.Write(xFreddyAI.xOwner.xTransform.v2Pos.Y);
                    xOut.Write(xTeddyAI.xOwner.xTransform.v2Pos.X);
                    xOut.Write(xTeddyAI.xOwner.xTransform.v2Pos.Y);
                    xOut.Write(xVilyaAI.xOwner.xTransform.v2Pos.X);
                    xOut.Write(xVilyaAI.xOwner.xTransform.v2Pos.Y);
                }
            }
        }

        /// <summary>
        /// Asks the server for the three enemy positions; the reply is handled in
        /// OnAdvancedNetworkMessage.
        /// </summary>
        public void ClientRequestState()
        {
            SendNetworkInstruction(200, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
        }
        
        /// <summary>
        /// Reads the reply in the order instruction 200 wrote it: requester byte, then Freddy,
        /// Teddy and Vilya positions.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byRequestee = msg.ReadByte();
            // A reply meant for another player is dropped before any position is read.
            if (byRequestee != CAS.LocalPlayer.xEntity.byPlayerNumberOnServer) { return; }
            Vector2 v2Freddy = new Vector2(msg.ReadSingle(), msg.ReadSingle());
            Vector2 v2Teddy = new Vector2(msg.ReadSingle(), msg.ReadSingle());
            Vector2 v2Vilya = new Vector2(msg.ReadSingle(), msg.ReadSingle());
            xFreddyAI.xOwner.xTransform.SetBoth(v2Freddy);
            xTeddyAI.xOwner.xTransform.SetBoth(v2Teddy);
            xVilyaAI.xOwner.xTransform.SetBoth(v2Vilya);
        }


        /// <summary>
        /// Spawns one moving smoke puff that drifts away from the ring center at 2.4 units per
        /// step.
        /// </summary>
        private void SmokeParticle(Vector2 v2Pos)
        {
            // The center is (394, 159) + (12, -17) = (406, 142). The first puff, at (390, 148),
            // gets the direction (-16, 6) normalized, about (-0.94, 0.35), or about (-2.25, 0.84)
            // after scaling by 2.4.
            Vector2 v2Dir = new Vector2(394, 159) + new Vector2(12, -17);
            Vector2 v2Speed = Utility.Normalize(v2Pos - v2Dir);
            _Effect_MovingAnimated temp = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01, v2Speed * 2.4f, 25, 15, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
            // The spin rate is between 0.1 and 0.3. It uses the visual random source, so the logic
            // random sequence is left untouched.
            temp.fRotationMod = 0.1f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
        }
    }
}
