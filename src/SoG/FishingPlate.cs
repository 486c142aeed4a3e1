/*
 * Runs a fishing spot as a tick-driven state machine held in iPhase: the cast, the float's flight
 * and drift, a random bite, a minigame in which the player steers a zone to keep a wandering fish
 * position inside it, and the landing that hands over the item. Update steps the local fisher's
 * phases, and ProcessInput makes the jumps that wait on input. WatcherUpdate replays the visuals
 * when another player fishes here. Phase changes travel as one-byte message types that the server
 * checks and relays and clients apply. EnterGame and ExitGame bracket each session: they lock the
 * fisher, take input, register the GUI component and create the float.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Fishing spot placed in a level. It implements ProcessInput and sets itself as
    /// Game1.xStolenInput while the local player fishes, so menu and game input reach it instead of
    /// normal play.
    /// </summary>
    public class FishingPlate : DynamicEnvironment, ICanHazInput
    {
        #region New Variables

        /// <summary>
        /// Width of the steerable zone on the phase 5 bar. SetDifficulty overwrites it for each
        /// fish at the bite, and ResetGame then centres the zone on 75 using it.
        /// </summary>
        public int iGreenZoneWidth = 40;
        /// <summary>
        /// Ticks left before the fish position picks a new speed in phase 5. After each pick it is
        /// set to 40 to 79 ticks. Nothing resets it between sessions, so the first change of a new
        /// reel comes after whatever was left over.
        /// </summary>
        public int iNextMovespeedChange = 30;
        /// <summary>
        /// Ticks allowed after the 20-tick float dip in phase 4 before an unanswered bite is lost.
        /// SetDifficulty sets it at every bite, so the 180 default only stands until the first one.
        /// </summary>
        public int iDropFishAt = 180;
        /// <summary>
        /// When set, it receives LocalBite, LocalHookedFish, LocalGetFish and LocalLoseFish at the
        /// matching steps. Its caught-fish count for the fisher sets festival difficulty.
        /// </summary>
        public Bagmen.FestivalFishingGameBagman xFestivalFishingBagman;
        /// <summary>
        /// Reel-in sound started when reeling begins. EndFishing stops it, but the stolen-input
        /// exit in Update goes straight to ExitGame and leaves it playing.
        /// </summary>
        public SoundSystem.CueWrapper xReelInCue;

        /// <summary>
        /// Position of the float. EnterGame binds the float effect's render transform to this
        /// object, so changing v2Pos moves the float that is drawn.
        /// </summary>
        public TransformComponent xFloatTransform = new TransformComponent(Vector2.Zero);
        /// <summary>
        /// Per-tick velocity of the float while it flies in phase 2. Its starting value is chosen
        /// by facing at the end of phase 1.
        /// </summary>
        private Vector2 v2ThrowDir = Vector2.Zero;
        /// <summary>
        /// Item given to the player on a catch. It is rolled at the bite and, on remote machines,
        /// read from message 2. enCurrentFish_DisplayIcon is the matching item used in notices, for
        /// the festival bagman and in message 4.
        /// </summary>
        public ItemCodex.ItemTypes enCurrentFish = ItemCodex.ItemTypes.Null;
        private ItemCodex.ItemTypes enCurrentFish_DisplayIcon = ItemCodex.ItemTypes.Null;

        /// <summary>
        /// Splash effect played when the float is pulled out in phase 7. SetDifficulty picks A or B
        /// from the fish.
        /// </summary>
        private SortedAnimated.SortedAnimatedEffects enSplashEffect = SortedAnimated.SortedAnimatedEffects.FishingSplashA;
        /// <summary>
        /// Source of the bite time, the fish roll and the phase 5 speed changes. SetInfo reseeds it
        /// from the room seed in RogueLike mode, so a given seed gives the same sequence.
        /// </summary>
        public Random rand = new Random();

        public bool bInFestivalGame = true;
        #endregion

        #region Inherited Variables
        /// <summary>
        /// The local player's position must be inside this area, and their facing must equal
        /// byDirToLook, for them to count as standing on the plate.
        /// </summary>
        public Rectangle recCollider;
        public PlayerView xFishingPlayer;
        /// <summary>
        /// True while the local player is on the plate and no session runs. Update copies the claim
        /// into the entity's xOnFishplate and clears it on the tick they leave.
        /// </summary>
        public bool bIsOnThisPlate;
        public byte byDirToLook;
        /// <summary>
        /// Step of the state machine: 0 idle, 1 wind-up, 2 float flying, 3 waiting for a bite, 4
        /// bite to answer, 5 reeling, 7 float pulled out, 8 showing the catch, 10 waiting for the
        /// first left or right press. Phase 6 ends the session after 180 ticks or moves to 7 on
        /// Action. Watchers park in 1337, which has no branch.
        /// </summary>
        public int iPhase;
        /// <summary>
        /// Ticks spent in the current phase. Every phase change sets it back to 0.
        /// </summary>
        public int iCounter;
        public FishingRenderCompontent xGUIComp;
        /// <summary>
        /// Left edge of the steerable zone on the bar. ProcessInput keeps it between 0 and 139
        /// minus iGreenZoneWidth.
        /// </summary>
        public int iGreenZoneXPos;
        /// <summary>
        /// Fish position on the same bar. ResetGame sets it to 70. Phase 5 reverses its speed
        /// whenever it leaves 0 to 124.
        /// </summary>
        public float fFishPos;
        /// <summary>
        /// Tick within the 240-tick drift loop of the resting float. When the float lands it starts
        /// at a random point below 200.
        /// </summary>
        public int iAmbientFloatCounter;
        /// <summary>
        /// Change to fFishPos per tick in phase 5. New values have a size of .25 to .5, and their
        /// sign is flipped at the bar's ends.
        /// </summary>
        public float fMoveSpeed;
        /// <summary>
        /// Float effect created by EnterGame. It is marked for destruction when the float is pulled
        /// out and again in ExitGame.
        /// </summary>
        public SortedAnimated xFloatEffect;
        /// <summary>
        /// Emote pinned to the local player's transform. SetInfo starts it at animation 3, and
        /// Update and EnterGame switch it as the player steps on or off the plate or starts
        /// fishing.
        /// </summary>
        public SortedAnimated xEmote;
        /// <summary>
        /// Exclamation emote from the latest local bite. It is destroyed when that fish gets away.
        /// </summary>
        public SortedAnimated xReactionEmote;
        /// <summary>
        /// True from EnterGame until ExitGame or message 100. All per-tick phase work in Update and
        /// WatcherUpdate runs only while it is set.
        /// </summary>
        public bool bInFishing;
        /// <summary>
        /// Weighted fish table from SetInfo. An entry is rolled in proportion to its iChance
        /// against iTotalDropChance.
        /// </summary>
        public FishChance[] axFishProbs;
        /// <summary>
        /// Sum of every iChance in the table. It is the exclusive upper bound for the fish rolls,
        /// so 0 makes every roll match nothing.
        /// </summary>
        public int iTotalDropChance;
        /// <summary>
        /// Tick in phase 3 at which the fish bites, rolled by EnterGame for each session.
        /// </summary>
        private int iNappAt;
        /// <summary>
        /// Normal or Festival. Festival skips the cast animation, the MenuBack exit and incoming
        /// network messages, ends lost fish without the reel-back animation, and sets its own
        /// difficulty and timing.
        /// </summary>
        public FishingType enGameType;
        #endregion

        #region New Methods
        /// <summary>
        /// Rolls a number below iTotalDropChance and walks the table, adding each iChance until the
        /// running sum passes the roll. With chances 3 and 1 the total is 4: rolls 0 to 2 return
        /// the first entry and 3 returns the second. It draws from the game's randomInVisual, not
        /// from rand, so it does not follow the RogueLike room seed.
        /// </summary>
        public ItemCodex.ItemTypes GetRandomDrop()
        {
            int iRand = Program.GetTheGame().randomInVisual.Next(iTotalDropChance);
            int iCur = 0;

            for(int i = 0; i < axFishProbs.Length; i++)
            {
                iCur += axFishProbs[i].iChance;
                if(iRand < iCur)
                {
                    return axFishProbs[i].enItemToDrop;
                }
            }
            // Reached only when no running sum passes the roll, as when every chance is 0. An
            // empty table throws here instead.
            return axFishProbs[0].enItemToDrop;
        }
        #endregion

        #region Custom Code
        /// <summary>
        /// Fills the shared ddiv2LineOffset table with a list of Vector2 points for each key. Many
        /// keys are animation numbers this class passes to SwitchAnimation (2000, 2012, 2020, 2028,
        /// 2032 and 2036 plus facing 0 to 3). 2008 to 2011 get no entry, and list lengths differ
        /// from key to key. Calling it again replaces the stored lists.
        /// </summary>
        public static void Init()
        {
            ddiv2LineOffset[2000] = new List<Vector2>() { new Vector2(6, -35), new Vector2(6, -35), new Vector2(6, -35), new Vector2(6, -35), new Vector2(6, -35), new Vector2(6, -35), new Vector2(6, -35), new Vector2(6, -35), new Vector2(6, -35), new Vector2(-4, -33), new Vector2(3, -34), new Vector2(0, -34) };
            ddiv2LineOffset[2001] = new List<Vector2>() { new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34), new Vector2(16, -34) };
            ddiv2LineOffset[2002] = new List<Vector2>() { new Vector2(6, 0), new Vector2(6, 0), new Vector2(6, 0), new Vector2(6, 0), new Vector2(6, 0), new Vector2(6, 0), new Vector2(6, 0), new Vector2(6, 0), new Vector2(5, -29), new Vector2(-3, -27), new Vector2(4, -25), new Vector2(-3, -26), new Vector2(1, -26) };
            ddiv2LineOffset[2003] = new List<Vector2>() { new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34), new Vector2(-16, -34) };
            ddiv2LineOffset[2004] = new List<Vector2>() { new Vector2(1, -36) };
            ddiv2LineOffset[2005] = new List<Vector2>() { new Vector2(16, -34) };
            ddiv2LineOffset[2006] = new List<Vector2>() { new Vector2(1, -26) };
            ddiv2LineOffset[2007] = new List<Vector2>() { new Vector2(-16, -34) };
            ddiv2LineOffset[2012] = new List<Vector2>() { new Vector2(1, -35), new Vector2(1, -33) };
            ddiv2LineOffset[2013] = new List<Vector2>() { new Vector2(19, -32), new Vector2(20, -30) };
            ddiv2LineOffset[2014] = new List<Vector2>() { new Vector2(1, -22), new Vector2(1, -22) };
            ddiv2LineOffset[2015] = new List<Vector2>() { new Vector2(-19, -32), new Vector2(-20, -30) };
            ddiv2LineOffset[2016] = new List<Vector2>() { new Vector2(1, -33), new Vector2(1, -34) };
            ddiv2LineOffset[2017] = new List<Vector2>() { new Vector2(21, -28), new Vector2(20, -30) };
            ddiv2LineOffset[2018] = new List<Vector2>() { new Vector2(1, -22), new Vector2(1, -21) };
            ddiv2LineOffset[2019] = new List<Vector2>() { new Vector2(-21, -28), new Vector2(-20, -30) };
            ddiv2LineOffset[2020] = new List<Vector2>() { new Vector2(3, -34), new Vector2(5, -33), new Vector2(5, -32) };
            ddiv2LineOffset[2021] = new List<Vector2>() { new Vector2(14, -34), new Vector2(10, -36), new Vector2(2, -40) };
            ddiv2LineOffset[2022] = new List<Vector2>() { new Vector2(1, -15), new Vector2(2, -28), new Vector2(3, -34) };
            ddiv2LineOffset[2023] = new List<Vector2>() { new Vector2(-14, -34), new Vector2(-10, -36), new Vector2(-2, -40) };
            ddiv2LineOffset[2024] = new List<Vector2>() { new Vector2(5, -31), new Vector2(5, -30), new Vector2(6, -31), new Vector2(6, -31), new Vector2(5, -32), new Vector2(5, -31), new Vector2(5, -30), new Vector2(6, -31), new Vector2(5, -30), new Vector2(5, -31) };
            ddiv2LineOffset[2025] = new List<Vector2>() { new Vector2(1, -40), new Vector2(2, -39), new Vector2(3, -38), new Vector2(3, -38), new Vector2(2, -40), new Vector2(1, -40), new Vector2(2, -39), new Vector2(3, -39), new Vector2(3, -38), new Vector2(3, -39), };
            ddiv2LineOffset[2026] = new List<Vector2>() { new Vector2(8, -34), new Vector2(8, -33), new Vector2(8, -31), new Vector2(8, -31), new Vector2(8, -34), new Vector2(8, -33), new Vector2(8, -32), new Vector2(8, -31), new Vector2(8, -32), new Vector2(8, -34), };
            ddiv2LineOffset[2027] = new List<Vector2>() { new Vector2(-1, -40), new Vector2(-2, -39), new Vector2(-3, -38), new Vector2(-3, -38), new Vector2(-2, -40), new Vector2(-1, -40), new Vector2(-2, -39), new Vector2(-3, -39), new Vector2(-3, -38), new Vector2(-3, -39), };
            ddiv2LineOffset[2028] = new List<Vector2>() { new Vector2(7, -31), new Vector2(6, -32), new Vector2(3, -34), new Vector2(5, -33), new Vector2(5, -32) };
            ddiv2LineOffset[2029] = new List<Vector2>() { new Vector2(5, -38), new Vector2(11, -36), new Vector2(14, -34), new Vector2(10, -36), new Vector2(2, -40) };
            ddiv2LineOffset[2030] = new List<Vector2>() { new Vector2(4, -35), new Vector2(3, -28), new Vector2(1, -15), new Vector2(2, -28), new Vector2(3, -34) };
            ddiv2LineOffset[2031] = new List<Vector2>() { new Vector2(-5, -38), new Vector2(-11, -36), new Vector2(-14, -34), new Vector2(-10, -36), new Vector2(-2, -40) };
            ddiv2LineOffset[2032] = new List<Vector2>() { new Vector2(3, -35), new Vector2(3, -33), new Vector2(3, -35) };
            ddiv2LineOffset[2033] = new List<Vector2>() { new Vector2(17, -34), new Vector2(18, -32), new Vector2(17, -33) };
            ddiv2LineOffset[2034] = new List<Vector2>() { new Vector2(1, -21), new Vector2(1, -21), new Vector2(1, -21) };
            ddiv2LineOffset[2035] = new List<Vector2>() { new Vector2(-17, -34), new Vector2(-18, -32), new Vector2(-17, -33) };
            ddiv2LineOffset[2036] = new List<Vector2>() { new Vector2(8, -33), new Vector2(9, -32), new Vector2(2, -35), new Vector2(2, -35), new Vector2(4, -37), };
            ddiv2LineOffset[2037] = new List<Vector2>() { new Vector2(8, -36), new Vector2(15, -29), new Vector2(18, -25), new Vector2(18, -24), new Vector2(9, -33), };
            ddiv2LineOffset[2038] = new List<Vector2>() { new Vector2(8, -36), new Vector2(4, -33), new Vector2(2, -15), new Vector2(1, -15), new Vector2(4, -31) };
            ddiv2LineOffset[2039] = new List<Vector2>() { new Vector2(-8, -36), new Vector2(-15, -29), new Vector2(-18, -25), new Vector2(-18, -24), new Vector2(-9, -33), };
        }
        /// <summary>
        /// Static, so every plate reads one table. Init fills it.
        /// </summary>
        public static Dictionary<ushort, List<Vector2>> ddiv2LineOffset = new Dictionary<ushort, List<Vector2>>();
        /// <summary>
        /// Prepares the plate, and must run before the first Update, which reads xEmote at once. In
        /// RogueLike mode rand is reseeded from the current room's seed. A new GUI component is
        /// made for this plate, and the emote is created at animation 3, bound to the local
        /// player's transform. The chances are then summed, and ResetGame sets the bar's starting
        /// values from the current width.
        /// </summary>
        public void SetInfo(Rectangle recCol, byte byDirToLook, params FishChance[] axFishProbs)
        {
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                rand = new Random(CAS.CurrentRoom.iRandSeed);
            }

            this.recCollider = recCol;
            this.byDirToLook = byDirToLook;
            xGUIComp = new FishingRenderCompontent(this);

            xEmote = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(new Vector2(-1000, -1000), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Fish, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            (xEmote.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
            xEmote.xRenderComponent.xTransform = Program.GetTheGame().xLocalPlayer.xEntity.xTransform;

            this.axFishProbs = axFishProbs;
            // Recomputed from scratch, so calling SetInfo again with a new table gives a correct
            // total.
            iTotalDropChance = 0;
            for (int i = 0; i < axFishProbs.Length; i++)
            {
                iTotalDropChance += axFishProbs[i].iChance;
            }
            ResetGame();
        }
        /// <summary>
        /// Sets zone width, loss delay and splash from enCurrentFish, and smaller numbers make the
        /// fish harder to keep: the first group gets 23 and 25, red fatty 17 and 20, and unlisted
        /// fish 35 and 60. In festival games the width and delay are then both replaced by a value
        /// that falls 5 per fish this player has caught, from 40 at none to 20 at four or more. The
        /// splash choice is kept. It runs at the local bite and on receipt of message 2 elsewhere.
        /// </summary>
        private void SetDifficulty()
        {
            if (enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Yetish || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Anglerfish || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Stingray)
            {
                iGreenZoneWidth = 23;
                iDropFishAt = 25;
                enSplashEffect = SortedAnimated.SortedAnimatedEffects.FishingSplashB;
            }
            else if (enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Penguish || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_SandShark || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Eel || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_FrankenFish || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Fatty)
            {
                iGreenZoneWidth = 25;
                iDropFishAt = 30;
                enSplashEffect = SortedAnimated.SortedAnimatedEffects.FishingSplashB;
            }
            else if (enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Goldfish || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Crystalfish || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Cactish)
            {
                iGreenZoneWidth = 30;
                iDropFishAt = 45;
                enSplashEffect = SortedAnimated.SortedAnimatedEffects.FishingSplashA;
            }
            else if (enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Icefish || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Mossfish)
            {
                iGreenZoneWidth = 40;
                iDropFishAt = 45;
                enSplashEffect = SortedAnimated.SortedAnimatedEffects.FishingSplashA;
            }
            else if (enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Mes || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_DeadFish || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_Crabby)
            {
                iGreenZoneWidth = 50;
                iDropFishAt = 100;
                enSplashEffect = SortedAnimated.SortedAnimatedEffects.FishingSplashA;
            }
            else if (enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_RedFatty || enCurrentFish == ItemCodex.ItemTypes._Misc_Fish_RedFatty_Token)
            {
                iGreenZoneWidth = 17;
                iDropFishAt = 20;
                enSplashEffect = SortedAnimated.SortedAnimatedEffects.FishingSplashB;
            }
            else
            {
                iGreenZoneWidth = 35;
                iDropFishAt = 60;
                enSplashEffect = SortedAnimated.SortedAnimatedEffects.FishingSplashA;
            }
            if (enGameType == FishingType.Festival)
            {
                int iTotalFishCaught = 0;
                // With no bagman or no fisher the count stays 0, which gives the widest festival
                // zone and longest delay.
                if (xFestivalFishingBagman != null && xFishingPlayer != null)
                {
                    iTotalFishCaught = xFestivalFishingBagman.dxiCaughtFishies[xFishingPlayer.xEntity];
                }
                if (iTotalFishCaught >= 4)
                {
                    iGreenZoneWidth = 20;
                    iDropFishAt = 20;
                    return;
                }
                else if (iTotalFishCaught == 3)
                {
                    iGreenZoneWidth = 25;
                    iDropFishAt = 25;
                    return;
                }
                else if (iTotalFishCaught == 2)
                {
                    iGreenZoneWidth = 30;
                    iDropFishAt = 30;
                    return;
                }
                else if (iTotalFishCaught == 1)
                {
                    iGreenZoneWidth = 35;
                    iDropFishAt = 35;
                    return;
                }
                else
                {
                    iGreenZoneWidth = 40;
                    iDropFishAt = 40;
                }
            }
        }
        /// <summary>
        /// Centres the zone on 75 and puts the fish at 70. Integer division floors half the width:
        /// width 23 gives 75 - 11 = 64, so the fish at 70 sits inside the zone's 64 to 87. It must
        /// run after SetDifficulty has set the width, as ProcessInput does when reeling starts.
        /// </summary>
        private void ResetGame()
        {
            iGreenZoneXPos = 75 - iGreenZoneWidth / 2;
            fFishPos = 70.0f;
        }
        /// <summary>
        /// Replays another player's session on this machine. It uses the same wind-up, throw arc,
        /// drift and reel-in motion as Update, but it rolls no bite, reads no input and checks no
        /// loss; those phase changes arrive through OnAdvancedNetworkMessage. It ends the session
        /// without animation when the fisher's connection leaves dixPlayers.
        /// </summary>
        public void WatcherUpdate()
        {
            if (bInFishing)
            {
                if (iPhase == 1)
                {
                    iCounter++;
                    // After 24 ticks of wind-up the float appears at a fixed offset from the
                    // fisher, snapped to whole pixels. Its launch velocity depends on the fisher's
                    // facing.
                    if (iCounter == 24)
                    {
                        (xFloatEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                        xFloatTransform.v2Pos = xFishingPlayer.xEntity.xTransform.v2Pos + new Vector2(2, -34);
                        xFloatTransform.v2Pos = Utility.Vector2_ToInts(xFloatTransform.v2Pos);
                        iPhase = 2;
                        iCounter = 0;
                        // Facings 3 and 1 throw sideways with a small -Y lift, and facing 0 throws
                        // straight along -Y. Facing 2 starts from a lower offset with a slight +Y
                        // drift and is drawn above sorted sprites until tick 50 of the flight.
                        if (xFishingPlayer.xEntity.byAnimationDirection == 3)
                        {
                            v2ThrowDir = new Vector2(-4, -1.5f);
                        }
                        else if (xFishingPlayer.xEntity.byAnimationDirection == 0)
                        {
                            v2ThrowDir = new Vector2(0, -4);
                        }
                        else if (xFishingPlayer.xEntity.byAnimationDirection == 1)
                        {
                            v2ThrowDir = new Vector2(4, -1.5f);
                        }
                        else if (xFishingPlayer.xEntity.byAnimationDirection == 2)
                        {
                            xFloatTransform.v2Pos = xFishingPlayer.xEntity.xTransform.v2Pos + new Vector2(5, -33);
                            xFloatTransform.v2Pos = Utility.Vector2_ToInts(xFloatTransform.v2Pos);
                            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xFloatEffect.xRenderComponent);
                            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xFloatEffect.xRenderComponent);
                            v2ThrowDir = new Vector2(-.1f, .5f);
                        }
                    }
                }
                else if (iPhase == 2)
                {
                    iCounter++;
                    // Side throws lose 2 percent of their X speed each tick. All throws add .035
                    // plus .001 per tick to Y, and another .065 per tick after tick 30. Starting
                    // from -1.5, Y gains 1.515 over the first 30 ticks, so the float tops out near
                    // tick 30 and then falls faster.
                    if (xFishingPlayer.xEntity.byAnimationDirection == 3 || xFishingPlayer.xEntity.byAnimationDirection == 1)
                    {
                        v2ThrowDir.X *= .98f;
                        if (iCounter > 30)
                        {
                            v2ThrowDir.Y += .065f;
                        }
                        v2ThrowDir.Y += .035f + .001f * iCounter;
                        xFloatTransform.v2Pos += v2ThrowDir;
                    }
                    else if (xFishingPlayer.xEntity.byAnimationDirection == 0)
                    {
                        // Facing 0 damps its Y speed before the pull is added, because its whole
                        // launch is along Y.
                        v2ThrowDir.Y *= .98f;
                        if (iCounter > 30)
                        {
                            v2ThrowDir.Y += .065f;
                        }
                        v2ThrowDir.Y += .035f + .001f * iCounter;
                        xFloatTransform.v2Pos += v2ThrowDir;
                    }
                    else if (xFishingPlayer.xEntity.byAnimationDirection == 2)
                    {
                        v2ThrowDir.Y *= .98f;
                        // At tick 50 the float is re-registered below sorted sprites for the rest
                        // of its drop.
                        if (iCounter == 50)
                        {
                            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xFloatEffect.xRenderComponent);
                            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xFloatEffect.xRenderComponent);
                        }
                        if (iCounter > 30)
                        {
                            v2ThrowDir.Y += .065f;
                        }
                        v2ThrowDir.Y += .035f + .001f * iCounter;
                        xFloatTransform.v2Pos += v2ThrowDir;
                    }
                    // The flight lasts exactly 60 ticks for every facing. The landing animation, a
                    // random drift start and the splash sound then begin phase 3.
                    if (iCounter == 60)
                    {
                        iCounter = 0;
                        iPhase = 3;
                        (xFloatEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                        iAmbientFloatCounter = Program.GetTheGame().randomInVisual.Next(200);
                        Program.game.xSoundSystem.PlayCue("Fishing_FloatHitsWater", xFloatTransform.v2Pos);
                    }
                }
                else if (iPhase == 3)
                {
                    // Only drift happens here. A watcher never rolls the bite and waits for
                    // message 1 to enter phase 4.
                    iCounter++;
                    iAmbientFloatCounter++;

                    // f scales the step sizes and g the loop lengths. At .5 and 1 the steps are
                    // halved and the loop boundaries stay at 70, 120, 190 and 240.
                    float f = .5f;
                    float g = 1f;
                    // The loop runs 70 ticks of X -.025, then 50 of X -.01 and Y +.01, then 70 of
                    // X +.025, then 50 of X +.01 and Y -.01. The X and Y steps cancel over the
                    // loop, so the float circles back to where it landed.
                    if (iAmbientFloatCounter < 70 * g)
                    {
                        xFloatTransform.v2Pos.X -= .05f * f;
                    }
                    else if (iAmbientFloatCounter < 120 * g)
                    {
                        xFloatTransform.v2Pos.X -= .02f * f;
                        xFloatTransform.v2Pos.Y += .02f * f;
                    }
                    else if (iAmbientFloatCounter < 190 * g)
                    {
                        xFloatTransform.v2Pos.X += .05f * f;
                    }
                    else if (iAmbientFloatCounter < 240 * g)
                    {
                        xFloatTransform.v2Pos.X += .02f * f;
                        xFloatTransform.v2Pos.Y -= .02f * f;
                    }
                    else
                    {
                        // The reset tick moves nothing.
                        iAmbientFloatCounter = 0;
                    }
                }
                else if (iPhase == 5)
                {
                    iCounter++;
                    // A ring effect appears at the float every 10 ticks while reeling.
                    if (iCounter % 10 == 0)
                    {
                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xFloatTransform.v2Pos + new Vector2(2, -2), SortedAnimated.SortedAnimatedEffects.WaterLeafRings, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                    // The float creeps back toward the fisher: .25 a tick on side facings, and .15
                    // or .13 along Y for the other two.
                    if (xFishingPlayer.xEntity.byAnimationDirection == 3)
                    {
                        xFloatTransform.v2Pos.X += .25f;
                    }
                    else if (xFishingPlayer.xEntity.byAnimationDirection == 1)
                    {
                        xFloatTransform.v2Pos.X -= .25f;
                    }
                    else if (xFishingPlayer.xEntity.byAnimationDirection == 0)
                    {
                        xFloatTransform.v2Pos.Y += .15f;
                    }
                    else
                    {
                        xFloatTransform.v2Pos.Y -= .13f;
                    }
                    // Facing 0 needs the float within 20 units instead of 35 before the reel
                    // counts as finished.
                    float fMaxDistanceToReel = 35;
                    if (xFishingPlayer.xEntity.byAnimationDirection == 0)
                    {
                        fMaxDistanceToReel = 20;
                    }
                    if (Vector2.Distance(xFloatTransform.v2Pos, xFishingPlayer.xEntity.xTransform.v2Pos) < fMaxDistanceToReel)
                    {
                        // No branch handles 1337, so the watcher stops moving the float and waits
                        // for message 3 or 100.
                        iPhase = 1337;
                        iCounter = 0;
                        return;
                    }
                    else
                    {
                        // Only the server replays the reeling animation, every 300 ticks.
                        if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server && iCounter % 300 == 0)
                        {
                            xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2028 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                        }
                    }
                }
                else if (iPhase == 7)
                {
                    iCounter++;
                    // The splash appears 24 ticks after the pull-out, matching the local phase 7.
                    if (iCounter == 24)
                    {
                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xFloatTransform.v2Pos + new Vector2(2, -2), enSplashEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                }
                else if (iPhase == 8)
                {
                    // Only the server counts through this phase. At tick 120 it puts the fisher on
                    // animation 82, like the local phase 8, and clients wait for message 100.
                    if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        iCounter++;
                        if (iCounter == 120)
                        {
                            xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation(82, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                }
                // Checked on every tick of a session, after the phase work. Ending here clears
                // xFishingPlayer, so the plate accepts a new fisher after a disconnect.
                if (!Program.GetTheGame().dixPlayers.ContainsKey(xFishingPlayer.iConnectionIdentifier))
                {
                    EndFishing(false);
                }
            }
        }
        /// <summary>
        /// Entry point for each tick. When another player fishes here it hands off to WatcherUpdate
        /// and stops. Otherwise it tracks whether the local player stands on the plate, then steps
        /// the local session through its phases. The session ends if anything else takes the stolen
        /// input.
        /// </summary>
        public override void Update()
        {
            AnimatedRenderComponent xEmoteR = (xEmote.xRenderComponent as AnimatedRenderComponent);
            // A null fisher falls through as well, so the on-plate tracking below runs whenever
            // nobody is fishing.
            if (xFishingPlayer != null && xFishingPlayer != Program.GetTheGame().xLocalPlayer)
            {
                WatcherUpdate();
                if (xEmoteR.iActiveAnimation == 1)
                {
                    (xEmote.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                return;
            }
            PlayerView hostViewPlayer = Program.GetTheGame().xLocalPlayer;
            // Proceed normally
            if (hostViewPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_FishingRod) == 0 && Program.GetTheGame().xLevelMaster.xCurrentLevel.enZone != Level.ZoneEnum.EvergrindArena01 && enGameType != FishingType.Festival)
            {
                // Without the rod, outside EvergrindArena01 and in a normal game, the tick ends
                // here, before both the on-plate tracking and any phase work.
                return;
            }
            // Standing on the plate means: position inside recCollider, facing byDirToLook, an
            // active animation no higher than 7, and no session running.
            if (recCollider.Contains(Utility.Vector2ToPoint(hostViewPlayer.xEntity.xTransform.v2Pos)) && byDirToLook == hostViewPlayer.xEntity.byAnimationDirection && hostViewPlayer.xEntity.xRenderComponent.iActiveAnimation <= 7 && iPhase == 0)
            {
                // On the first tick on the plate the emote switches from 3 to 0, or from any other
                // non-zero animation to 1. An emote already at 0 is left alone.
                if (!bIsOnThisPlate)
                {
                    if (xEmoteR.iActiveAnimation == 3)
                    {
                        xEmoteR.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else if (xEmoteR.iActiveAnimation != 0)
                    {
                        xEmoteR.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
                bIsOnThisPlate = true;
                hostViewPlayer.xEntity.xOnFishplate = this;
            }
            else
            {
                // Only a plate that claimed the player on its last tick clears xOnFishplate, so
                // passing near this plate does not drop a claim it never made.
                if (bIsOnThisPlate)
                {
                    bIsOnThisPlate = false;
                    hostViewPlayer.xEntity.xOnFishplate = null;
                }
            }
            // An emote still on 1 once the player is off the plate moves on to 2.
            if (!bIsOnThisPlate && xEmoteR.iActiveAnimation == 1)
            {
                (xEmote.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
            }
            if (bInFishing)
            {
                if (iPhase == 1)
                {
                    // Festival games return here without counting. Phases 1 and 2 are then not
                    // stepped by this method, and the stolen-input check at the end is skipped as
                    // well.
                    if (enGameType == FishingType.Festival)
                    {
                        return;
                    }
                    iCounter++;
                    // The same launch as WatcherUpdate: after 24 ticks the float is placed at the
                    // fisher and given its facing's velocity.
                    if (iCounter == 24)
                    {
                        (xFloatEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                        xFloatTransform.v2Pos = xFishingPlayer.xEntity.xTransform.v2Pos + new Vector2(2, -34);
                        xFloatTransform.v2Pos = Utility.Vector2_ToInts(xFloatTransform.v2Pos);
                        iPhase = 2;
                        iCounter = 0;
                        if (xFishingPlayer.xEntity.byAnimationDirection == 3)
                        {
                            v2ThrowDir = new Vector2(-4, -1.5f);
                        }
                        else if (xFishingPlayer.xEntity.byAnimationDirection == 0)
                        {
                            v2ThrowDir = new Vector2(0, -4);
                        }
                        else if (xFishingPlayer.xEntity.byAnimationDirection == 1)
                        {
                            v2ThrowDir = new Vector2(4, -1.5f);
                        }
                        else if (xFishingPlayer.xEntity.byAnimationDirection == 2)
                        {
                            xFloatTransform.v2Pos = xFishingPlayer.xEntity.xTransform.v2Pos + new Vector2(5, -33);
                            xFloatTransform.v2Pos = Utility.Vector2_ToInts(xFloatTransform.v2Pos);
                            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xFloatEffect.xRenderComponent);
                            Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xFloatEffect.xRenderComponent);
                            v2ThrowDir = new Vector2(-.1f, .5f);
                        }
                        if (enGameType == FishingType.Festival)
                        {
                            xFloatEffect.xRenderComponent.fAlpha = 0;
                        }
                    }
                }
                else if (iPhase == 2)
                {
                    if (enGameType == FishingType.Festival)
                    {
                        return;
                    }
                    iCounter++;
                    // Facings 3 and 1 damp X, and facing 0 damps Y. Facing 2 damps Y and moves the
                    // float below sorted sprites at tick 50. All four share the growing Y pull.
                    if (xFishingPlayer.xEntity.byAnimationDirection == 3)
                    {
                        v2ThrowDir.X *= .98f;
                        if (iCounter > 30)
                        {
                            v2ThrowDir.Y += .065f;
                        }
                        v2ThrowDir.Y += .035f + .001f * iCounter;
                        xFloatTransform.v2Pos += v2ThrowDir;
                    }
                    else if (xFishingPlayer.xEntity.byAnimationDirection == 0)
                    {
                        v2ThrowDir.Y *= .98f;
                        if (iCounter > 30)
                        {
                            v2ThrowDir.Y += .065f;
                        }
                        v2ThrowDir.Y += .035f + .001f * iCounter;
                        xFloatTransform.v2Pos += v2ThrowDir;
                    }
                    else if (xFishingPlayer.xEntity.byAnimationDirection == 1)
                    {
                        v2ThrowDir.X *= .98f;
                        if (iCounter > 30)
                        {
                            v2ThrowDir.Y += .065f;
                        }
                        v2ThrowDir.Y += .035f + .001f * iCounter;
                        xFloatTransform.v2Pos += v2ThrowDir;
                    }
                    else if (xFishingPlayer.xEntity.byAnimationDirection == 2)
                    {
                        v2ThrowDir.Y *= .98f;
                        if (iCounter == 50)
                        {
                            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xFloatEffect.xRenderComponent);
                            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xFloatEffect.xRenderComponent);
                        }
                        if (iCounter > 30)
                        {
                            v2ThrowDir.Y += .065f;
                        }
                        v2ThrowDir.Y += .035f + .001f * iCounter;
                        xFloatTransform.v2Pos += v2ThrowDir;
                    }
                    // Phase 3 begins after 60 ticks of flight, with the float's landing animation
                    // and splash sound.
                    if (iCounter == 60)
                    {
                        iCounter = 0;
                        iPhase = 3;
                        (xFloatEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                        iAmbientFloatCounter = Program.GetTheGame().randomInVisual.Next(200);
                        Program.game.xSoundSystem.PlayCue("Fishing_FloatHitsWater", xFloatTransform.v2Pos);
                    }
                }
                else if (iPhase == 3)
                {
                    iCounter++;
                    // A fake nibble. From tick 51 until 50 ticks before the bite, each tick has a
                    // 1 in 100 chance to flip the float from animation 1 to 2 and play the
                    // fisher's 2032-plus-facing animation. With iNappAt at 101 or less the window
                    // is empty, so RogueLike (30) and festival (30 to 59) sessions never nibble.
                    if (iCounter > 50 && iCounter < iNappAt - 50 && Program.GetTheGame().randomInVisual.Next(100) == 0 && (xFloatEffect.xRenderComponent as AnimatedRenderComponent).iActiveAnimation == 1)
                    {
                        (xFloatEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                        xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2032 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    // The bite. The fisher and float switch animation, phase 4 begins, and the
                    // fish is rolled from rand with the same running-sum walk as GetRandomDrop. If
                    // the roll matches no entry, the previous fish and icon stay.
                    if (iCounter == iNappAt)
                    {
                        iCounter = 0;
                        iPhase = 4;
                        xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2012 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                        (xFloatEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

                        int chosen = rand.Next(iTotalDropChance);
                        int curChance = 0;
                        for (int i = 0; i < axFishProbs.Length; i++)
                        {
                            curChance += axFishProbs[i].iChance;
                            if (chosen < curChance)
                            {
                                enCurrentFish = axFishProbs[i].enItemToDrop;
                                enCurrentFish_DisplayIcon = axFishProbs[i].enToDisplay;
                                break;
                            }
                        }
                        // Must follow the roll, since width, loss delay and splash all depend on
                        // enCurrentFish.
                        SetDifficulty();
                        if (xFestivalFishingBagman != null)
                        {
                            xFestivalFishingBagman.LocalBite();
                        }
                        // Exclamation emote pinned to the local player above its head offset. It
                        // is kept in xReactionEmote so a lost fish can remove it.
                        SortedAnimated bitten = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(new Vector2(-1000, -1000), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        bitten.xRenderComponent.xTransform = Program.GetTheGame().xLocalPlayer.xEntity.xTransform;
                        bitten.xRenderComponent.v2OffsetRenderPos = new Vector2(4, -30);
                        xReactionEmote = bitten;
                        // Message 1 sends the bite on without the fish. Other machines learn the
                        // fish only from message 2 if the bite is answered.
                        if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                        {
                            OutMessage xOut = CreateMessage();
                            xOut.Write((byte)1);
                            SendMessage(xOut);
                        }
                    }
                    // The drift keeps running on the tick of the bite, until phase 4 takes over.
                    iAmbientFloatCounter++;

                    float f = .5f;
                    float g = 1f;
                    if (iAmbientFloatCounter < 70 * g)
                    {
                        xFloatTransform.v2Pos.X -= .05f * f;
                    }
                    else if (iAmbientFloatCounter < 120 * g)
                    {
                        xFloatTransform.v2Pos.X -= .02f * f;
                        xFloatTransform.v2Pos.Y += .02f * f;
                    }
                    else if (iAmbientFloatCounter < 190 * g)
                    {
                        xFloatTransform.v2Pos.X += .05f * f;
                    }
                    else if (iAmbientFloatCounter < 240 * g)
                    {
                        xFloatTransform.v2Pos.X += .02f * f;
                        xFloatTransform.v2Pos.Y -= .02f * f;
                    }
                    else
                    {
                        iAmbientFloatCounter = 0;
                    }
                }
                else if (iPhase == 4)
                {
                    // The float dips: +Y .25 for ticks 1 to 19, and from tick 8 also +X .25. After
                    // that it holds still.
                    iCounter++;
                    if (iCounter < 20)
                    {
                        xFloatTransform.v2Pos.Y += .25f;
                        if (iCounter >= 8)
                        {
                            xFloatTransform.v2Pos.X += .25f;
                        }
                    }
                    // Left unanswered for 20 + iDropFishAt ticks, the fish escapes: after 80 ticks
                    // for an unlisted fish (60), or 40 for a red fatty (20). Festival games end
                    // without the reel-back animation.
                    if (iCounter == 20 + iDropFishAt)
                    {
                        if (xReactionEmote != null)
                        {
                            xReactionEmote.bToBeDestroyed = true;
                        }
                        SortedAnimated angry = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(new Vector2(-1000, -1000), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Angry, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        angry.xRenderComponent.xTransform = Program.GetTheGame().xLocalPlayer.xEntity.xTransform;
                        angry.xRenderComponent.v2OffsetRenderPos = new Vector2(4, -30);

                        if (enGameType == FishingType.Festival)
                        {
                            EndFishing(false);
                        }
                        else
                        {
                            EndFishing(true);
                        }
                        
                        Program.game.xSoundSystem.PlayInterfaceCue("Character_Deleted");

                        if (xFestivalFishingBagman != null)
                        {
                            xFestivalFishingBagman.LocalLoseFish();
                        }
                    
                    }
                }
                else if (iPhase == 5)
                {
                    iCounter++;

                    // Speed changes come every 40 to 79 ticks. The first comes after the count
                    // left over from the last session.
                    iNextMovespeedChange--;
                    if (iNextMovespeedChange <= 0)
                    {
                        // Draws a speed from -1 to 1, doubles it while its size is under .5, then
                        // halves it. For example .1 becomes .2, .4 and .8, then ends at .4. A
                        // nonzero draw therefore ends with a size from .25 up to .5.
                        fMoveSpeed = (float)rand.NextDouble() * 2 - 1;
                        while (fMoveSpeed > -.5f && fMoveSpeed < .5f)
                        {
                            fMoveSpeed *= 2;
                        }
                        fMoveSpeed/= 2;
                        // Near the ends of the bar the new speed is turned inward: above 100 it
                        // must not rise, and below 30 it must not fall.
                        if (fFishPos > 100 && fMoveSpeed > 0 || fFishPos < 30 && fMoveSpeed < 0)
                        {
                            fMoveSpeed *= -1;
                        }
                        iNextMovespeedChange = rand.Next(40) + 40;
                    }
                    fFishPos += fMoveSpeed;
                    // Past 0 or 124 the speed reverses, but the position is not clamped, so the
                    // fish steps back inside over the following ticks.
                    if (fFishPos < 0 || fFishPos > 124)
                    {
                        fMoveSpeed *= -1;
                    }

                    if (iCounter % 10 == 0)
                    {
                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xFloatTransform.v2Pos + new Vector2(2, -2), SortedAnimated.SortedAnimatedEffects.WaterLeafRings, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                    if (xFishingPlayer.xEntity.byAnimationDirection == 3)
                    {
                        xFloatTransform.v2Pos.X += .25f;
                    }
                    else if (xFishingPlayer.xEntity.byAnimationDirection == 1)
                    {
                        xFloatTransform.v2Pos.X -= .25f;
                    }
                    else if (xFishingPlayer.xEntity.byAnimationDirection == 0)
                    {
                        xFloatTransform.v2Pos.Y += .15f;
                    }
                    else
                    {
                        xFloatTransform.v2Pos.Y -= .13f;
                    }
                    float fMaxDistanceToReel = 35;
                    if (xFishingPlayer.xEntity.byAnimationDirection == 0)
                    {
                        fMaxDistanceToReel = 20;
                    }
                    // The catch lands when the float is close enough to the fisher, or at tick 200
                    // of a festival reel whatever the distance.
                    if (Vector2.Distance(xFloatTransform.v2Pos, xFishingPlayer.xEntity.xTransform.v2Pos) < fMaxDistanceToReel || enGameType == FishingType.Festival && iCounter == 200)
                    {
                        iPhase = 7;
                        iCounter = 0;
                        // The float is destroyed and phase 7 waits for the pull-out animation.
                        // With a festival bagman the session ends right here, so phase 7 never
                        // runs. Message 3 is still sent, after ExitGame's message 100.
                        xFloatEffect.bToBeDestroyed = true;
                        if (enGameType != FishingType.Festival)
                        {
                            xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2036 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        if (xFestivalFishingBagman != null)
                        {
                            xFestivalFishingBagman.LocalGetFish(enCurrentFish_DisplayIcon);
                            EndFishing(false);
                        }
                        if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                        {
                            OutMessage xOut = CreateMessage();
                            xOut.Write((byte)3);
                            SendMessage(xOut);
                        }
                        return;
                    }
                    else
                    {
                        // The fish escapes once it is more than 10 units left of the zone's left
                        // edge, or anywhere right of its right edge. A zone at 55 with width 40
                        // keeps it from 45 to 95.
                        if (fFishPos < iGreenZoneXPos - 10 || fFishPos > iGreenZoneXPos + iGreenZoneWidth)
                        {
                            if (xReactionEmote != null)
                            {
                                xReactionEmote.bToBeDestroyed = true;
                            }
                            SortedAnimated angry = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(new Vector2(-1000, -1000), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Angry, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            angry.xRenderComponent.xTransform = Program.GetTheGame().xLocalPlayer.xEntity.xTransform;
                            angry.xRenderComponent.v2OffsetRenderPos = new Vector2(4, -30);

                            if (xFestivalFishingBagman != null)
                            {
                                xFestivalFishingBagman.LocalLoseFish();
                            }

                            if (enGameType == FishingType.Festival)
                            {
                                EndFishing(false);
                            }
                            else
                            {
                                EndFishing(true);
                            }
                            Program.game.xSoundSystem.PlayInterfaceCue("Character_Deleted");
                            return;
                        }
                        // The reeling animation is replayed every 300 ticks.
                        if (iCounter % 300 == 0)
                        {
                            xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2028 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                }
                else if (iPhase == 6)
                {
                    // After 180 ticks, phase 6 ends the session with the reel-back animation,
                    // unless ProcessInput's Action has already moved it to 7.
                    iCounter++;
                    if (iCounter > 180)
                    {
                        EndFishing(true);
                    }
                }
                else if (iPhase == 7)
                {
                    // The splash appears at the float's last position 24 ticks after the pull-out.
                    iCounter++;
                    if (iCounter == 24)
                    {
                        Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xFloatTransform.v2Pos + new Vector2(2, -2), enSplashEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                    // The item is handed over once the fisher is back on an animation below 4, or
                    // after 120 ticks, whichever comes first.
                    if (xFishingPlayer.xEntity.xRenderComponent.iActiveAnimation < 4 || iCounter > 120)
                    {
                        // The player receives enCurrentFish, and the same item is sent to
                        // FishCaughtEvent listeners, any replay being recorded and the journal's
                        // unique-fish set. The notice below shows the display item instead.
                        Program.GetTheGame()._Item_PickUp(enCurrentFish, xFishingPlayer, true);
                        if (FishCaughtEvent != null)
                        {
                            FishCaughtEvent(this, e);
                        }
                        if (CAS.RecordingReplay != null)
                        {
                            CAS.RecordingReplay.RecordFishCaughtEvent(enCurrentFish);
                        }
                        xFishingPlayer.xJournalInfo.henUniqueFishies.Add(enCurrentFish);
                        // This flag makes later bites go straight to reeling in ProcessInput,
                        // skipping phase 10 and its tip.
                        Program.GetTheGame().xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._BagTips_CaughtAFish);
                        Program.GetTheGame()._Trophies_CheckTrophy(Trophies.TrophyTypes.Fishing_Evergrind);
                        Program.GetTheGame()._Trophies_CheckTrophy(Trophies.TrophyTypes.Fishing_Hallow);
                        Program.GetTheGame()._Trophies_CheckTrophy(Trophies.TrophyTypes.Fishing_Pillars);
                        Program.GetTheGame()._Trophies_CheckTrophy(Trophies.TrophyTypes.Fishing_Winter);
                        Program.GetTheGame()._Trophies_CheckTrophy(Trophies.TrophyTypes.Fishing_MtBloom);
                        Program.GetTheGame()._Trophies_CheckTrophy(Trophies.TrophyTypes.Fishing_Desert);
                        // The notice follows the fisher's render component, starts at the fisher's
                        // height and starts fully transparent.
                        NoticeImage xItemNotice = Program.GetTheGame()._EffectMaster_AddEffect(new NoticeImage(xFishingPlayer.xEntity.xRenderComponent, enCurrentFish_DisplayIcon, NoticeImage.ItemNoticeType.Immediate));
                        xItemNotice.xRenderComponent.fVirtualHeight = xFishingPlayer.xEntity.xRenderComponent.fVirtualHeight;
                        xItemNotice.xRenderComponent.fAlpha = 0;
                        xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation(81, Animation.CancelOptions.IgnoreIfPlaying);
                        iPhase = 8;
                        iCounter = 0;
                        // Message 4 carries the display item so other machines show the same
                        // notice.
                        if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                        {
                            OutMessage xOut = CreateMessage();
                            xOut.Write((byte)4);
                            xOut.Write((int)enCurrentFish_DisplayIcon);
                            SendMessage(xOut);
                        }
                        // In EvergrindArena01 a host or local game raises the first player's
                        // dug-up trigger. The server raises the other players' triggers when it
                        // receives message 4.
                        if (Program.GetTheGame().xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindArena01 && Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Program.GetTheGame()._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_Trials_Player01DugUp, 0);
                        }
                    }
                }
                else if (iPhase == 8)
                {
                    iCounter++;
                    // After 120 ticks the fisher plays animation 82 and is set to turn toward
                    // byDirToLook, then the session ends.
                    if (iCounter == 120)
                    {
                        xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation(82, Animation.CancelOptions.IgnoreIfPlaying);
                        xFishingPlayer.xEntity.xRenderComponent.byWantedNextDirection = byDirToLook;
                        EndFishing(false);
                        iPhase = 0;
                    }
                }
                // If anything else has taken the game's stolen input, the session ends through
                // ExitGame, without EndFishing's animation or sound stop. An exit earlier in this
                // tick has already nulled xFishingPlayer, so this does not fire twice.
                if (xFishingPlayer == Program.GetTheGame().xLocalPlayer && Program.GetTheGame().xStolenInput != this)
                {
                    ExitGame();
                }
            }
        }
        /// <summary>
        /// Handles the steps that wait for the local fisher's input. MenuBack without Action quits
        /// a normal game with the reel-back animation. That path does not return, but iPhase is 0
        /// afterwards, so no phase branch runs.
        /// </summary>
        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            if (enGameType != FishingType.Festival && xMenuInput.MenuBack.bPressed && !xMenuInput.Action.bPressed)
            {
                xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2008 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                EndFishing(false);
            }
            // Pressing Action before the bite pulls in an empty line and ends the attempt.
            if (iPhase == 3)
            {
                if (xMenuInput.Action.bPressed)
                {
                    if (xFestivalFishingBagman != null)
                    {
                        xFestivalFishingBagman.LocalLoseFish();
                    }
                    if (enGameType == FishingType.Festival)
                    {
                        EndFishing(false);
                    }
                    else
                    {
                        EndFishing(true);
                    }
                }
            }
            else if (iPhase == 4)
            {
                // Answering the bite. A player who has caught a fish before goes straight to
                // reeling. A first-timer gets phase 10 and a tip, and reeling starts on the first
                // left or right press.
                if (xMenuInput.Action.bPressed)
                {
                    if (Program.GetTheGame().xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._BagTips_CaughtAFish))
                    {
                        iPhase = 5;
                        iCounter = 0;
                        xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2020 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                        // Recentres the zone and the fish, using the width SetDifficulty set at
                        // the bite.
                        ResetGame();
                        if (xFestivalFishingBagman != null)
                        {
                            xFestivalFishingBagman.LocalHookedFish();
                        }
                        xReelInCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("Fishing_ReelIn");

                        // Message 2 carries the fish so other machines can run SetDifficulty for
                        // it.
                        if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                        {
                            OutMessage xOut = CreateMessage();
                            xOut.Write((byte)2);
                            xOut.Write((int)enCurrentFish);
                            SendMessage(xOut);
                        }
                    }
                    else
                    {
                        // Update has no phase 10 branch, so the phase 4 escape timer stops and the
                        // float holds still until the press.
                        iPhase = 10;
                        if (Program.GetTheGame().xLocalPlayer.xGUIStuff.xBag != null)
                        {
                            Program.GetTheGame().xLocalPlayer.xGUIStuff.xBag.iDisplayTimeLeft = 1;
                        }
                        Program.GetTheGame().xLocalPlayer.xGUIStuff.SetBagOfTricks(CAS.GetLibraryText("NoticesAndTips", "BagTips_FishPressLeftRight"), CAS.TranslationExists("NoticesAndTips", "BagTips_FishPressLeftRight"));
                        ResetGame();
                    }
                }
            }
            else if (iPhase == 10)
            {
                // Held keys count, not only new presses. This path does not call LocalHookedFish,
                // and it keeps the zone from the ResetGame call made when phase 10 began.
                if (xMenuInput.Left.bDown || xMenuInput.Right.bDown)
                {
                    iPhase = 5;
                    iCounter = 0;
                    xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2020 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    xReelInCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("Fishing_ReelIn");
                    if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                    {
                        OutMessage xOut = CreateMessage();
                        xOut.Write((byte)2);
                        xOut.Write((int)enCurrentFish);
                        SendMessage(xOut);
                    }
                }
            }
            else if (iPhase == 5)
            {
                // The zone moves 2 units per tick while held, and left wins if both are down. It
                // is clamped to 0 and to 139 minus its width, so a 40-wide zone stops at 99.
                if (xMenuInput.Left.bDown)
                {
                    iGreenZoneXPos -= 2;
                    if (iGreenZoneXPos < 0)
                    {
                        iGreenZoneXPos = 0;
                        return;
                    }
                }
                else if (xMenuInput.Right.bDown)
                {
                    iGreenZoneXPos += 2;
                    if (iGreenZoneXPos > 139 - iGreenZoneWidth)
                    {
                        iGreenZoneXPos = 139 - iGreenZoneWidth;
                        return;
                    }
                }
            }
            else if (iPhase == 6)
            {
                // Action pulls the float out with the reel-back animation, and phase 7 then hands
                // over enCurrentFish.
                if (xMenuInput.Action.bPressed)
                {
                    iPhase = 7;
                    iCounter = 0;
                    xFloatEffect.bToBeDestroyed = true;
                    xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2008 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
        }
        #endregion

        #region Copypasta
        /// <summary>
        /// Starts fishing here for the local player, and does nothing while anyone is already
        /// fishing on this plate. Hosts and local games enter at once. A client sends message 0 and
        /// waits for the server to check its position and announce the start.
        /// </summary>
        public void PlayerAction()
        {
            if (xFishingPlayer != null)
            {
                return;
            }

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                EnterGame(Program.GetTheGame().xLocalPlayer);
            }
            else
            {
                OutMessage xOut = CreateMessage();
                xOut.Write((byte)0);
                SendMessage(xOut);
            }
        }
        /// <summary>
        /// Enters directly for the local player without PlayerAction's busy check. The festival
        /// type stays set for this plate's later sessions.
        /// </summary>
        public void EnterFestivalGame()
        {
            enGameType = FishingType.Festival;
            EnterGame(Program.game.xLocalPlayer);
        }
        /// <summary>
        /// Begins a session for the given player. During replay playback it clears the session
        /// state and returns, so nothing starts. Otherwise it raises LineThrownOutEvent, locks the
        /// fisher, lowers the shield, rolls the bite tick, takes input and shows the bite tip for
        /// the local player, registers the GUI and creates the float. On a server, normal games
        /// announce the fisher with message 0 and their connection id.
        /// </summary>
        private void EnterGame(PlayerView xView)
        {
            if (CAS.PlayingReplay != null)
            {
                bInFishing = false;
                xFishingPlayer = null;
                iPhase = 0;
                return;
            }
            if (LineThrownOutEvent != null)
            {
                LineThrownOutEvent(this, e);
            }
            Game1 hostGame = Program.GetTheGame();
            xFishingPlayer = xView;
            iPhase = 1;
            iCounter = 0;
            // The bite comes 160 to 559 ticks after the cast. RogueLike fixes it at 30, and
            // festival games roll 30 to 59; RogueLike is checked first and wins.
            iNappAt = rand.Next(400) + 160;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                iNappAt = 30;
            }
            else if (enGameType == FishingType.Festival)
            {
                iNappAt = 30 + rand.Next(30);
            }
            bInFishing = true;
            xFishingPlayer.xEntity.EnterLockedState();
            if (enGameType != FishingType.Festival)
            {
                xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2000 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            }
            xFishingPlayer.xEntity.bShieldUp = false;
            if (xView == hostGame.xLocalPlayer)
            {
                hostGame.xStolenInput = this;
                if (enGameType != FishingType.Festival)
                {
                    (xEmote.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                // The bite tip appears until the player has caught their first fish.
                if (!hostGame.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._BagTips_CaughtAFish))
                {
                    hostGame.xLocalPlayer.xGUIStuff.SetBagOfTricks(CAS.GetLibraryText("NoticesAndTips", "BagTips_FishBite"), CAS.TranslationExists("NoticesAndTips", "BagTips_FishBite"));
                }
            }
            else if (Program.GetTheGame().xLocalPlayer.xEntity.xOnFishplate == this)
            {
                // When another player starts here, the local player's claim on this plate is
                // dropped.
                Program.GetTheGame().xLocalPlayer.xEntity.xOnFishplate = null;
            }
            hostGame.xRenderMaster.RegisterGUIRenderComponent(xGUIComp);

            // The float is created off-screen at -1000, -1000 and then bound to xFloatTransform,
            // which phase 1 moves to the fisher at tick 24.
            xFloatEffect = hostGame._EffectMaster_AddEffect(new SortedAnimated(new Vector2(-1000, -1000), SortedAnimated.SortedAnimatedEffects.FishingFloat, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            (xFloatEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(4, Animation.CancelOptions.IgnoreIfPlaying);
            xFloatEffect.xRenderComponent.xTransform = xFloatTransform;

            // Only the server announces a start. A client's own start reaches everyone through its
            // message 0 to the server and this announcement back.
            if (enGameType != FishingType.Festival && Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut = CreateMessage();
                xOut.Write((byte)0);
                xOut.Write(xView.iConnectionIdentifier);
                SendMessage(xOut);
            }
        }
        /// <summary>
        /// Ends the session, with the reel-back animation if asked, stops the reel-in sound and
        /// then runs ExitGame. A current fisher is required, since the animation and ExitGame both
        /// use xFishingPlayer.
        /// </summary>
        public void EndFishing(bool bWithAnimation)
        {
            if (bWithAnimation)
            {
                xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2008 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            }
            if (xReelInCue != null)
            {
                xReelInCue.Stop();
            }
            ExitGame();
        }
        /// <summary>
        /// Raises ExitEvent, unlocks the fisher, releases stolen input if this plate holds it,
        /// removes the GUI component, destroys the float and clears the fisher and phase. Any
        /// networked game then sends message 100 so the other side ends its copy. It expects
        /// xFishingPlayer and xFloatEffect as EnterGame set them.
        /// </summary>
        public void ExitGame()
        {
            if (ExitEvent != null)
            {
                ExitEvent(this, e);
            }
            xFishingPlayer.xEntity.ExitLockedState();
            if (Program.GetTheGame().xStolenInput == this)
            {
                Program.GetTheGame().xStolenInput = null;
            }
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xGUIComp);
            bInFishing = false;
            xFloatEffect.bToBeDestroyed = true;
            // Clearing the fisher lets PlayerAction, and the server's handling of message 0, start
            // a new session.
            xFishingPlayer = null;
            iPhase = 0;
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.LocalOnly)
            {
                OutMessage xOut = CreateMessage();
                xOut.Write((byte)100);
                SendMessage(xOut);
            }
        }

        #region Client/Host
        /// <summary>
        /// Handles the one-byte message types: 0 start, 1 bite, 2 hooked with the fish, 3 reeled
        /// in, 4 caught with the display item, and 100 ended. Festival plates ignore them all. The
        /// server checks each one against the sender and relays it with its payload. Clients apply
        /// the server's messages to a remote fisher.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            if (enGameType == FishingType.Festival)
            {
                return;
            }
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // The type byte is read before the sender check, and the reply starts with the
                // same byte.
                byte byType = msg.ReadByte();
                if (!Program.GetTheGame().dixPlayers.ContainsKey(msg.iConnectionIdentifier))
                {
                    return;
                }
                PlayerView xView = Program.GetTheGame().dixPlayers[msg.iConnectionIdentifier];

                OutMessage xOut = CreateMessage();
                xOut.Write(byType);
                // A start is accepted only if the sender stands in recCollider, faces byDirToLook
                // and nobody is fishing here. EnterGame then sends its own message 0 with the
                // sender's id, so type 0 is never relayed through xOut.
                if (byType == 0 && recCollider.Contains(Utility.Vector2ToPoint(xView.xEntity.xTransform.v2Pos)) && byDirToLook == xView.xEntity.byAnimationDirection && xFishingPlayer == null)
                {
                    EnterGame(xView);
                }
                // Every type except a successful start needs an active fisher, so stale or
                // out-of-order messages after the game ended are dropped here, as are messages
                // from anyone other than the fisher.
                if (xFishingPlayer == null || xFishingPlayer != xView)
                {
                    return;
                }
                // Type 1 mirrors the bite without a fish. The fish arrives with message 2.
                if (byType == 1)
                {
                    xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2012 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    (xFloatEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    iCounter = 0;
                    iPhase = 4;
                }
                else if (byType == 2)
                {
                    iPhase = 5;
                    iCounter = 0;
                    xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2020 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    // The fish is read, written into the relay and passed to SetDifficulty, so
                    // this plate uses the fisher's zone width and delay.
                    enCurrentFish = (ItemCodex.ItemTypes)msg.ReadInt32();
                    xOut.Write((int)enCurrentFish);
                    SetDifficulty();
                }
                else if (byType == 3)
                {
                    iPhase = 7;
                    iCounter = 0;
                    xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2036 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    xFloatEffect.bToBeDestroyed = true;
                }
                else if (byType == 4)
                {
                    // Shows the display item above the fisher, plays animation 81 and moves to
                    // phase 8. In EvergrindArena01 it raises the dug-up trigger for server player
                    // numbers 1 to 3 as players 2 to 4.
                    Game1 hostGame = Program.GetTheGame();
                    ItemCodex.ItemTypes enFish = (ItemCodex.ItemTypes)msg.ReadInt32();
                    xOut.Write((int)enFish);
                    NoticeImage xItemNotice = hostGame._EffectMaster_AddEffect(new NoticeImage(xFishingPlayer.xEntity.xRenderComponent, enFish, NoticeImage.ItemNoticeType.Immediate));
                    xItemNotice.xRenderComponent.fVirtualHeight = xFishingPlayer.xEntity.xRenderComponent.fVirtualHeight;
                    xItemNotice.xRenderComponent.fAlpha = 0;

                    xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation(81, Animation.CancelOptions.IgnoreIfPlaying);

                    if (hostGame.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindArena01 && hostGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        PlayerView pShooter = xFishingPlayer;
                        if (pShooter.xEntity.byPlayerNumberOnServer == 1)
                        {
                            hostGame._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_Trials_Player02DugUp, 0);
                        }
                        else if (pShooter.xEntity.byPlayerNumberOnServer == 2)
                        {
                            hostGame._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_Trials_Player03DugUp, 0);
                        }
                        else if (pShooter.xEntity.byPlayerNumberOnServer == 3)
                        {
                            hostGame._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_Trials_Player04DugUp, 0);
                        }
                    }
                    iPhase = 8;
                    iCounter = 0;
                }
                else if (byType == 100)
                {
                    // Chooses the fisher's closing animation. From catch animation 81 they go to
                    // 82 and turn toward the plate. From any animation at or below 82 they go to
                    // their facing's own animation. Otherwise they get 2008 plus facing.
                    bInFishing = false;
                    if (xFishingPlayer.xEntity.xRenderComponent.iActiveAnimation == 81)
                    {
                        xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation(82, Animation.CancelOptions.IgnoreIfPlaying);
                        xFishingPlayer.xEntity.xRenderComponent.byWantedNextDirection = byDirToLook;
                    }
                    else if (xFishingPlayer.xEntity.xRenderComponent.iActiveAnimation <= 82)
                    {
                        xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation(xFishingPlayer.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else if (Utility.IsWithinRange(xFishingPlayer.xEntity.xRenderComponent.iActiveAnimation, 2024, 2031))
                    {
                        xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2008 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2008 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    // ExitGame sends its own message 100 as well, before the relay below.
                    ExitGame();
                }
                // Every accepted type except 0 is relayed.
                if (byType > 0)
                {
                    SendMessage(xOut);
                }
            }
            else
            {
                // Client side. A type 0 carries the fisher's connection id as an Int64, and an id
                // missing from dixPlayers is ignored.
                byte byType = msg.ReadByte();

                if (byType == 0)
                {
                    long iSender = msg.ReadInt64();
                    if (!Program.GetTheGame().dixPlayers.ContainsKey(iSender))
                    {
                        return;
                    }
                    EnterGame(Program.GetTheGame().dixPlayers[iSender]);
                }
                // Messages about the local player's own session stop here, because Update already
                // drives it.
                if (xFishingPlayer == Program.GetTheGame().xLocalPlayer)
                {
                    return;
                }
                // Each later type needs a known fisher and copies the server's phase change for
                // the watcher.
                if (byType == 1)
                {
                    if (xFishingPlayer == null)
                    {
                        return;
                    }
                    xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2012 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    (xFloatEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    iCounter = 0;
                    iPhase = 4;
                }
                else if (byType == 2)
                {
                    if (xFishingPlayer == null)
                    {
                        return;
                    }
                    // The fish comes from the message, so SetDifficulty gives the same width,
                    // delay and splash as on the fisher's machine.
                    enCurrentFish = (ItemCodex.ItemTypes)msg.ReadInt32();
                    SetDifficulty();
                    iPhase = 5;
                    iCounter = 0;
                    xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2020 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (byType == 3)
                {
                    if (xFishingPlayer == null)
                    {
                        return;
                    }
                    iPhase = 7;
                    iCounter = 0;
                    xFishingPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(2036 + xFishingPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    xFloatEffect.bToBeDestroyed = true;
                }
                else if (byType == 4)
                {
                    if (xFishingPlayer == null)
                    {
                        return;
                    }
                    // Only the notice is shown. The watcher stays in phase 7 until message 100
                    // arrives.
                    ItemCodex.ItemTypes enFish = (ItemCodex.ItemTypes)msg.ReadInt32();
                    NoticeImage xItemNotice = Program.GetTheGame()._EffectMaster_AddEffect(new NoticeImage(xFishingPlayer.xEntity.xRenderComponent, enFish, NoticeImage.ItemNoticeType.Immediate));
                    xItemNotice.xRenderComponent.fVirtualHeight = xFishingPlayer.xEntity.xRenderComponent.fVirtualHeight;
                    xItemNotice.xRenderComponent.fAlpha = 0;
                }
                else if (byType == 100)
                {
                    // bInFishing is cleared even when no fisher is known. ExitGame runs only when
                    // there is one.
                    bInFishing = false;
                    if (xFishingPlayer == null)
                    {
                        return;
                    }
                    ExitGame();
                }
            }
        }
        
        #endregion
        
        #endregion

        /// <summary>
        /// If this state is evicted during a session, the session ends without animation.
        /// </summary>
        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            if (byInterruptType == StateMaster.StateInterruptReason.Evicted && bInFishing)
            {
                EndFishing(false);
            }
        }

        #region Refactored Variables
        private bool bCutInit;

        /// <summary>
        /// Fish table entry. It passes a weight and the item to give to DropChance, with the third
        /// base argument fixed at 1, and adds a separate item to display.
        /// </summary>
        public class FishChance : DropChance
        {
            /// <summary>
            /// Item shown in the catch notice, passed to the festival bagman and sent in message 4.
            /// enItemToDrop is the item the player actually receives.
            /// </summary>
            public ItemCodex.ItemTypes enToDisplay;

            public FishChance(int p_iChance, ItemCodex.ItemTypes p_enItemToDrop, ItemCodex.ItemTypes p_enItemToDisplay)
                : base(p_iChance, p_enItemToDrop, 1)
            {
                enToDisplay = p_enItemToDisplay;
            }
        }

        /// <summary>
        /// Signature for the plate's three events. Each is raised with the plate and the shared e
        /// field.
        /// </summary>
        public delegate void FishingPlateEvent(FishingPlate x, EventArgs e);
        /// <summary>
        /// Raised by EnterGame after the replay check and before any session state is set, for
        /// remote fishers on this machine as well as the local one.
        /// </summary>
        public event FishingPlateEvent LineThrownOutEvent;
        /// <summary>
        /// Raised in phase 7, when the local fisher is handed the item.
        /// </summary>
        public event FishingPlateEvent FishCaughtEvent;
        /// <summary>
        /// Raised at the start of every ExitGame, local or remote.
        /// </summary>
        public event FishingPlateEvent ExitEvent;
        public EventArgs e;

        /// <summary>
        /// Selects normal or festival rules for the plate; EnterFestivalGame sets Festival.
        /// </summary>
        public enum FishingType
        {
            Normal = 0,
            Festival = 1,
        }

        #endregion
    }
}
