/*
 * Generates the grid layout of each roguelike floor and holds the data types the mode shares.
 * Floor.TestGeneration reads pity counters from a RogueLikeSession, grows a random tree of Normal
 * rooms on a local grid, and hangs boss, challenge, event, treasure and shop rooms off Normal
 * rooms. It then applies region passes for seeds, flags, sizes, seasons and traps, and writes the
 * counters, the encountered boss and challenge, and a floor hash back to the session. Many choices
 * nudge Room.iRandSeed to fixed remainders; the Pillar Mountains size table at the end of
 * generation reads iRandSeed % 4 that way. Room constructors, tree pickers and encounter pickers
 * all draw from the static randLevelLoadStuff, so the order of those calls decides every later
 * value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoG
{
    public class RogueLikeMode
    {
        /// <summary>
        /// The seed counts equal moduli that TestGeneration applies to iRandSeed: 3 for Season
        /// Temple challenge and gauntlet rooms, 8 for Flying Fortress rooms, and 12 for Mt Bloom
        /// rooms and the Ghost Ship starting room. The Desert starting room is checked modulo 5,
        /// the value of DesertSeedsInside.
        /// </summary>
        public const int SeasonTempleSeeds = 3;
        public const int FlyingFortressSeeds = 8;
        public const int FlyingFortressOutsideSeeds = 5;
        public const int MtBloomSeeds = 12;
        public const int DesertSeeds = 8;
        public const int DesertSeedsInside = 5;
        public const int GhostShipSeeds = 12;
        public const int MaxEggs = 3;
        public const int PointPerEssence = 100000;

        #region PUBLIC VARS

        public static bool LockedOutDueToHigherVersionSaveFile = false;

        /// <summary>
        /// Static and shared across floors. Room constructors, GetRandomTree,
        /// FillRectangleWithTrees, GetBossEncounter, GetChallengeEncounter and several rolls inside
        /// TestGeneration all draw from this one generator. Adding or removing a single draw
        /// anywhere on that path therefore shifts every later room size, seed and encounter pick.
        /// </summary>
        public static Random randLevelLoadStuff = new Random();
        /// <summary>
        /// Used by the chaos-mode pickers for their stat and spell draws. These draws leave
        /// randLevelLoadStuff and the caller's generator untouched, so they cannot change a floor
        /// layout.
        /// </summary>
        public static Random randNonSynched = new Random();
        public static Random randPlayerAppearance = new Random();
        /// <summary>
        /// Thresholds ascend from 70000 to 5000000. They are ulong to match
        /// TotalScoreReward.iScoreToReach, so totals beyond the int range still compare correctly.
        /// </summary>
        public static List<TotalScoreReward> lxPossibleRewards = new List<TotalScoreReward>
        {
            new TotalScoreReward(70000, ItemCodex.ItemTypes._Hat_Paperbag),
            new TotalScoreReward(200000, ItemCodex.ItemTypes._RogueLikeArcadiaReward_NPC_RobinHood),
            new TotalScoreReward(400000, ItemCodex.ItemTypes._Facegear_EyebrowsAngry),
            new TotalScoreReward(800000, ItemCodex.ItemTypes._RogueLikeArcadiaReward_NPC_PapaGuard),
            new TotalScoreReward(2000000, ItemCodex.ItemTypes._Hat_CatEars),
            new TotalScoreReward(3500000, ItemCodex.ItemTypes._Facegear_FancyBeard),
            new TotalScoreReward(5000000, ItemCodex.ItemTypes._Hat_Turban),
        };
        #endregion SYNCHED WITH USERS

        /// <summary>
        /// Plain holder of one enemy type's spawn tuning numbers, filled only through the
        /// constructor. When the optional arguments are left out, the defaults are an elite limit
        /// of 1, no acceptable replacement (EnemyTypes.Null) and a maximum break chance of 0.05.
        /// </summary>
        public class EnemyThreatAndMax
        {
            public int iThreat;
            public int iMax;
            public EnemyCodex.EnemyTypes enAcceptableReplacement;
            public int iEliteLimit;
            public float fMaxBreakChance;

            public List<EnemyCodex.EnemyTypes> lenSharesEliteLimitWith = new List<EnemyCodex.EnemyTypes>();
            public List<EnemyCodex.EnemyTypes> lenEliteSuppressesSpawnOfAndSpawnSuppressesElite = new List<EnemyCodex.EnemyTypes>();

            

            public EnemyThreatAndMax(int iThreat, int iMax, int iEliteLimit=1, EnemyCodex.EnemyTypes enAcceptableReplacement=EnemyCodex.EnemyTypes.Null, float fMaxBreakChance=0.05f, List<EnemyCodex.EnemyTypes> lenSharesEliteLimitWith = null, List<EnemyCodex.EnemyTypes> lenEliteSuppressesSpawnOfAndSpawnSuppressesElite=null)
            {
                this.iThreat = iThreat;
                this.iMax = iMax;
                this.iEliteLimit = iEliteLimit;
                // The empty-list field initializers run before this constructor body, which then
                // assigns the arguments directly. When either list argument is omitted, its field
                // therefore ends up null rather than empty, and code reading
                // lenSharesEliteLimitWith or lenEliteSuppressesSpawnOfAndSpawnSuppressesElite has
                // to allow for null.
                this.lenSharesEliteLimitWith = lenSharesEliteLimitWith;
                this.enAcceptableReplacement = enAcceptableReplacement;
                this.fMaxBreakChance = fMaxBreakChance;
                this.lenEliteSuppressesSpawnOfAndSpawnSuppressesElite = lenEliteSuppressesSpawnOfAndSpawnSuppressesElite;
            }
        }

        /// <summary>
        /// Pairs a cumulative score threshold with the item it grants. The instances in
        /// lxPossibleRewards are declared in ascending order of threshold.
        /// </summary>
        public class TotalScoreReward
        {
            public ulong iScoreToReach;
            public ItemCodex.ItemTypes enReward;

            public TotalScoreReward(ulong iScore, ItemCodex.ItemTypes enItem)
            {
                iScoreToReach = iScore;
                enReward = enItem;
            }
        }
       

        /// <summary>
        /// Maps a region to the animated effect used as a blockade. Regions without a branch,
        /// Winterland among them, fall through to the big root. Pillar Mountains is the only random
        /// case, and it draws from CAS.RandomInVisual rather than randLevelLoadStuff, so choosing a
        /// blockade never shifts level-load draws.
        /// </summary>
        public static SortedAnimated.SortedAnimatedEffects GetBlockadeEffect(Level.WorldRegion enRegion)
        {
            SortedAnimated.SortedAnimatedEffects enBlockadeUsed = SortedAnimated.SortedAnimatedEffects._Blocks_RootBig;
            if (enRegion == Level.WorldRegion.EverelmeVost)
            {
                enBlockadeUsed = SortedAnimated.SortedAnimatedEffects._Blocks_BushA;
            }
            else if (enRegion == Level.WorldRegion.HalloweenForest)
            {
                enBlockadeUsed = SortedAnimated.SortedAnimatedEffects._Blocks_BushAHalloween;
            }
            else if (enRegion == Level.WorldRegion.PillarMountains)
            {
                // Adds 0, 1 or 2 to _Blocks_RockA, so the three rock effects must stay consecutive
                // in SortedAnimatedEffects.
                enBlockadeUsed = (SortedAnimated.SortedAnimatedEffects)((int)SortedAnimated.SortedAnimatedEffects._Blocks_RockA + (CAS.RandomInVisual.Next(3)));
            }
            else if (enRegion == Level.WorldRegion.FlyingFortress)
            {
                enBlockadeUsed = SortedAnimated.SortedAnimatedEffects._Blocks_ArcadeModeLaserfence;
            }
            else if (enRegion == Level.WorldRegion.SeasonTemple)
            {
                enBlockadeUsed = SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence;
            }
            else if (enRegion == Level.WorldRegion.MtBloom)
            {
                enBlockadeUsed = SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small;
            }
            else if (enRegion == Level.WorldRegion.TimeTemple)
            {
                enBlockadeUsed = SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence;
            }
            else if (enRegion == Level.WorldRegion.Desert)
            {
                enBlockadeUsed = SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small;
            }
            else if (enRegion == Level.WorldRegion.GhostShip)
            {
                enBlockadeUsed = SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small;
            }
            return enBlockadeUsed;
        }

        /// <summary>
        /// Scatters trees over a grid that covers rec. Rows are 25 apart starting 10 above the top,
        /// and columns are 30 apart starting 5 left of the left edge. Every other row is shifted
        /// right by 8 (25 / 3). Each tree is jittered by 0 to 7 on both axes, clamped into rec, and
        /// placed through _LevelLoading_LoadLevelItem. About half of the points lying more than 25
        /// inside every edge are skipped, so the border stays dense and the interior sparse.
        /// </summary>
        public static void FillRectangleWithTrees(Rectangle rec, string sType, bool bWithColliders = false)
        {
            int iTreeDist = 25;
            int iPosBias = 1;

            bool bAltRowAlignment = false;

            // The last row may start just past the bottom, because the loop runs while iY < Height
            // + 6 (25 / 4). Example: a rectangle 60 high gets rows at -10, 15, 40 and 65; the last
            // one is clamped to the bottom edge.
            for (int iY = -10; iY < rec.Height + iTreeDist / 4; iY += iTreeDist)
            {
                // Columns stop once iX reaches Width + 5. For a width of 100, plain rows use -5,
                // 25, 55 and 85, and shifted rows use 3, 33, 63 and 93.
                for (int iX = -5 + (bAltRowAlignment ? iTreeDist / 3 : 0); iX < rec.Width + iTreeDist / 5; iX += iTreeDist + 5)
                {
                    // Horizontal jitter always pushes right. Vertical jitter is multiplied by
                    // iPosBias, which flips between 1 and -1 after each placed tree, so successive
                    // trees lean down, then up.
                    Vector2 v2Pos = new Vector2(rec.Left + iX + randLevelLoadStuff.Next(iTreeDist / 3), rec.Top + iY + randLevelLoadStuff.Next(iTreeDist / 3) * iPosBias);
                    if (v2Pos.X > rec.Right) v2Pos.X = rec.Right;
                    if (v2Pos.X < rec.Left) v2Pos.X = rec.Left;
                    if (v2Pos.Y > rec.Bottom) v2Pos.Y = rec.Bottom;
                    // A point above rec is pulled to the top and then lifted by 0 to 4 more. Trees
                    // may therefore sit slightly above the rectangle but never beyond its other
                    // three edges.
                    if (v2Pos.Y < rec.Top) v2Pos.Y = rec.Top - randLevelLoadStuff.Next(5);

                    // Only interior points, more than 25 inside every edge, can be dropped, each
                    // at 50 percent. A dropped point skips the iPosBias flip, because continue
                    // jumps past it.
                    if (randLevelLoadStuff.Next(2) == 0)
                    {
                        if (v2Pos.X > rec.Left + 25 && v2Pos.X < rec.Right - 25 && v2Pos.Y > rec.Top + 25 && v2Pos.Y < rec.Bottom - 25)
                        {
                            continue;
                        }
                    }
                    // Arguments are evaluated left to right: the tree type is drawn first, then
                    // the 50 percent horizontal flip, both from randLevelLoadStuff. Reordering
                    // them would change which values later level-load draws produce.
                    Program.game._LevelLoading_LoadLevelItem(GetRandomTree(sType), v2Pos, randLevelLoadStuff.Next(2) == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, bWithColliders, 1,0,true);
                    iPosBias *= -1;
                }
                bAltRowAlignment = !bAltRowAlignment;
            }
        }

        /// <summary>
        /// Returns a level item for the named set by adding a random offset to the first member of
        /// a run, so each run must stay consecutive in LevelItem.ItemType. The names are matched
        /// exactly, case included. Any other string returns EvergrindFields_Tree_01 without drawing
        /// a number.
        /// </summary>
        public static LevelItem.ItemType GetRandomTree(string sType)
        {
            if (sType == "EvergrindFields")
            {
                int iRand = randLevelLoadStuff.Next(5);
                // Offsets 0 to 4 select one of five Evergrind trees.
                return (LevelItem.ItemType)((int)LevelItem.ItemType.EvergrindFields_Tree_01 + iRand);
            }
            else if (sType == "Halloween")
            {
                // The base pick of Halloween_Tree_01 to 03 uses Program.game.randomInVisual. A
                // one-in-five roll on randLevelLoadStuff then replaces it with one of the six
                // items starting at Halloween_Tree_04. The base draw is made even when it is
                // replaced.
                int iRand = (int)LevelItem.ItemType.Halloween_Tree_01 + Program.game.randomInVisual.Next(3);
                if (randLevelLoadStuff.Next(5) == 0) iRand = (int)LevelItem.ItemType.Halloween_Tree_04 + randLevelLoadStuff.Next(6);
                return (LevelItem.ItemType)iRand;
            }
            else if (sType == "PillarMountains")
            {
                // PillarMountains spans nine items from GeneralTreeAndRock01. The Tree variant
                // below takes the first five of that run, and the Rock variant takes three
                // starting at GeneralTreeAndRock06.
                int iRand = (int)LevelItem.ItemType.PillarMountains_GeneralTreeAndRock01 + randLevelLoadStuff.Next(9);
                return (LevelItem.ItemType)iRand;
            }
            else if (sType == "PillarMountainsTree")
            {
                int iRand = (int)LevelItem.ItemType.PillarMountains_GeneralTreeAndRock01 + randLevelLoadStuff.Next(5);
                return (LevelItem.ItemType)iRand;
            }
            else if (sType == "PillarMountainsRock")
            {
                int iRand = (int)LevelItem.ItemType.PillarMountains_GeneralTreeAndRock06 + randLevelLoadStuff.Next(3);
                return (LevelItem.ItemType)iRand;
            }
            else if (sType == "Winterland")
            {
                // Four consecutive pines starting at Winterland_Pine_01.
                int iRand = (int)LevelItem.ItemType.Winterland_Pine_01 + randLevelLoadStuff.Next(4);
                return (LevelItem.ItemType)iRand;
            }

            return LevelItem.ItemType.EvergrindFields_Tree_01;
        }

        /// <summary>
        /// Builds an elite display name from sRegularName and a localised affix. GreenSlime picks
        /// from four library entries and every other type from twelve. The affix goes in front of
        /// the name when the TranslationOptions entry UsePrefixForElites is anything other than
        /// "0", and after it otherwise.
        /// </summary>
        public static string GetSuperSuffix(string sRegularName, EnemyCodex.EnemyTypes enType)
        {
            List<string> lsSuffixes = new List<string>();
            if (enType == EnemyCodex.EnemyTypes.GreenSlime)
            {
                for (int iX = 1; iX <= 4; iX++)
                {
                    // Keys use two-digit numbering, EliteSuffix_GreenSlime01 to
                    // EliteSuffix_GreenSlime04; the general branch builds EliteSuffix_General01 to
                    // 12 the same way.
                    lsSuffixes.Add(CAS.GetLibraryText("Enemies", "EliteSuffix_GreenSlime" + iX.ToString("00")));
                }
            }
            else
            {
                for (int iX = 1; iX <= 12; iX++)
                {
                    lsSuffixes.Add(CAS.GetLibraryText("Enemies", "EliteSuffix_General" + iX.ToString("00")));
                }
            }

            // The pick uses Program.game.randomInVisual, so naming an elite consumes no
            // randLevelLoadStuff draws. Affix and name are joined with nothing between them, so
            // any spacing has to be part of the library text.
            string sSuffix = lsSuffixes[Program.game.randomInVisual.Next(lsSuffixes.Count)];
            string sFullName = sRegularName;
            if (CAS.GetLibraryText("TranslationOptions", "UsePrefixForElites") != "0")
            {
                sFullName = sSuffix + sFullName;
            }
            else
            {
                sFullName += sSuffix;
            }
            return sFullName;
        }
        
        /// <summary>
        /// One generated floor: its room list, boss room, grid size, flags, bet state and the
        /// walking heading used while building. Each Floor owns its own unseeded Random for layout
        /// rolls. Room construction and the boss and challenge picks use the static
        /// randLevelLoadStuff instead.
        /// </summary>
        public class Floor
        {
            #region PUBLIC VARS
            public Level.WorldRegion enRegion = Level.WorldRegion.PillarMountains;
            /// <summary>
            /// Created without a seed, so it is independent of randLevelLoadStuff. TestGeneration
            /// uses it for the walk turns, parent picks, the shop and event rolls, directions of
            /// attached rooms, seasons and trap rolls.
            /// </summary>
            public Random rand = new Random();
            /// <summary>
            /// Filled by TestGeneration in creation order. The starting room is always index 0,
            /// followed by the Normal rooms, then the boss and challenge rooms, then event,
            /// treasure and shop rooms when they are placed. The Mt Bloom pass relies on index 0
            /// being the starting room.
            /// </summary>
            public List<Room> lxRooms = new List<Room>();
            /// <summary>
            /// Set when the boss room is placed. A restarted generation places a new boss room and
            /// overwrites this field.
            /// </summary>
            public Room xBossRoom;
            public int iFloorWidth;
            public int iFloorHeight;
            public HashSet<string> lsFloorFlags = new HashSet<string>();

            //Roguelike Bets
            public bool bBetHasBeenProposed = false;
            public RoomBaseBets enActiveBet = RoomBaseBets.None;
            public FloorBaseBets enActiveFloorBet = FloorBaseBets.None;
            public RoomBaseBets enProposedBet = RoomBaseBets.None;

            /// <summary>
            /// Current walking heading during generation: 0 up, 1 right, 2 down, 3 left, the same
            /// codes DirToPoint uses.
            /// </summary>
            public int iHeadDir;
            #endregion PUBLIC VARS

            /// <summary>
            /// The boss encounters a floor of the given region can draw from.
            /// </summary>
            public static List<Room.BossEncounters> GetPossibleBossesOfRegion(Level.WorldRegion enRegion)
            {
                // Returns a new list on every call, so callers may change it freely. Regions
                // without a case yield an empty list. Unlike GetBossEncounter, it applies no quest
                // filter and does not remove bosses already met this run.
                switch (enRegion)
                {
                    case Level.WorldRegion.PillarMountains: return new List<Room.BossEncounters> { Room.BossEncounters.BeeHive, Room.BossEncounters.Halloweed, Room.BossEncounters.VilyaSolo };
                    case Level.WorldRegion.EverelmeVost: return new List<Room.BossEncounters> { Room.BossEncounters.VilyaElite, Room.BossEncounters.RegularGigaSlime, Room.BossEncounters.WhiteRabbyAndFriends };
                    case Level.WorldRegion.HalloweenForest: return new List<Room.BossEncounters> { Room.BossEncounters.TerrorWeed, Room.BossEncounters.PumpKing };
                    case Level.WorldRegion.FlyingFortress: return new List<Room.BossEncounters> { Room.BossEncounters.CrystalChallenge, Room.BossEncounters.Phaseman, Room.BossEncounters.Gund4m };
                    case Level.WorldRegion.Winterland: return new List<Room.BossEncounters> { Room.BossEncounters.FrostlingYeti, Room.BossEncounters.Marino, Room.BossEncounters.ToyMachine };
                    case Level.WorldRegion.SeasonTemple: return new List<Room.BossEncounters> { Room.BossEncounters.SummerAndAutumn, Room.BossEncounters.SeasonHydras, Room.BossEncounters.WinterElder };
                    case Level.WorldRegion.MtBloom: return new List<Room.BossEncounters> { Room.BossEncounters.QueenBee, Room.BossEncounters.BlackFerrets, Room.BossEncounters.PowerFlower };
                    case Level.WorldRegion.TimeTemple: return new List<Room.BossEncounters> { Room.BossEncounters.CursedPriestess, Room.BossEncounters.GiantThornWorm, Room.BossEncounters.AncientMimic };
                    case Level.WorldRegion.Desert: return new List<Room.BossEncounters> { Room.BossEncounters.MarinoV2, Room.BossEncounters.SolGem, Room.BossEncounters.Remedi };
                    case Level.WorldRegion.GhostShip: return new List<Room.BossEncounters> { Room.BossEncounters.CptBones, Room.BossEncounters.EvilEye, Room.BossEncounters.Dalbedex };
                }
                return new List<Room.BossEncounters>();
            }

            /// <summary>
            /// Constructing a Floor only empties the room list through Mos. The layout itself is
            /// built by a separate call to TestGeneration.
            /// </summary>
            public Floor()
            {
                Mos();
            }

            /// <summary>
            /// Only lxRooms is cleared here; the boss room, grid size, flags and bet fields keep
            /// their values.
            /// </summary>
            public void Mos()
            {
                lxRooms.Clear();
            }

            /// <summary>
            /// Builds the floor into lxRooms and the neighbour links in fixed phases. A random walk
            /// places the Normal rooms, and boss, challenge, event, treasure and shop rooms are
            /// each hung off a random Normal room. Region and reward passes follow. When any phase
            /// fails 100 times, the method calls itself with the same arguments and returns. The
            /// counters are written back only at the very end, so a restart begins from the same
            /// counters while the random sequences keep advancing.
            /// </summary>
            public void TestGeneration(int iWidth, int iHeight, GameSessionData.RogueLikeSession xSession)
            {
                // Local copies of the session's pity counters. They are changed below and stored
                // back into xSession only after every phase has succeeded, so abandoned attempts
                // leave no trace in the session.
                int iFloorsWithoutShop = xSession.iFloorsWithoutShop;
                int iFloorsWithoutEvents = xSession.iFloorsWithoutEvents;
                int iFloorsWithoutDoubleGauntlets = xSession.iFloorsWithoutDoubleGauntlets;

                enRegion = xSession.enCurrentRegion;

                // Room IDs restart at 0 for every floor, including recursive restarts, so iLocalID
                // counts rooms in creation order within the current floor.
                Room.iLocalIDPool = 0;
                iFloorHeight = iHeight;
                iFloorWidth = iWidth;
                lxRooms.Clear();
                // The starting room draws its size and seed from randLevelLoadStuff like every
                // other room, and it is marked completed from the start.
                Room xStartingRoom = new Room(rand);
                xStartingRoom.enRoomType = Room.RoomTypes.StartingRoom;
                xStartingRoom.bCompleted = true;
                if (enRegion == Level.WorldRegion.FlyingFortress)
                {
                    xStartingRoom.enPropertyFlags |= Room.RoomProperties.RoomVarianceA; //Body exterior
                    if (xSession.iCurrentFloor == 4)
                    {
                        // On floor 4 of Flying Fortress the seed is raised to the next multiple of
                        // 8. For example, 37 becomes 40.
                        while (xStartingRoom.iRandSeed % 8 != 0) //Level layout - pairs with boss selector
                        {
                            xStartingRoom.iRandSeed++;
                        }
                    }
                }
                else if (enRegion == Level.WorldRegion.Desert)
                {
                    xStartingRoom.enPropertyFlags |= Room.RoomProperties.RoomVarianceA; //Body exterior
                    // Adding 2 cycles the remainder mod 5 through 0, 2, 4, 1, 3, so the loop
                    // always ends on remainder 3 or 4. Example: seed 10 (remainder 0) goes to 12
                    // (2) and stops at 14 (4); seed 11 stops at 13 (3).
                    while (xStartingRoom.iRandSeed % 5 <= 2) //Level layout - pairs with boss selector
                    {
                        xStartingRoom.iRandSeed += 2;
                    }
                }
                else if (enRegion == Level.WorldRegion.GhostShip)
                {
                    // Adding 3 keeps the seed's remainder mod 3 and walks the remainder mod 12
                    // until it is 0 to 3. Example: 17 (remainder 5) goes to 20 (8), then 23 (11),
                    // and stops at 26 (2).
                    while (xStartingRoom.iRandSeed % 12 > 3) //Level layout - pairs with boss selector
                    {
                        xStartingRoom.iRandSeed+=3;
                    }
                }
                lxRooms.Add(xStartingRoom);
                // Occupancy grid indexed [x, y]. It exists only during this call and drives every
                // placement check. Only the rooms and their neighbour links outlive it.
                Room[,] aiFloor = new Room[iFloorWidth, iFloorHeight];

                int iStartingPointInArray = iFloorWidth / 2;
                
                
                // The starting room sits at column iFloorWidth / 2, on row 7, or on the bottom row
                // in Time Temple. Other regions therefore need iHeight of at least 8 for this
                // index to exist.
                int iStartingY = 7;
                if (enRegion == Level.WorldRegion.TimeTemple)
                {
                    iStartingY = iHeight - 1;
                }

                aiFloor[iStartingPointInArray, iStartingY] = xStartingRoom;
                xStartingRoom.v2Pos = new Point(iStartingPointInArray, iStartingY);
                

                // Floors 1 and 2 start at 3 and 4 rooms, and later floors at 4 + (floor - 2) / 2.
                // The count is capped at 8 on odd floors and 9 on even floors, then raised to at
                // least 5. Examples: floors 1 and 2 give 5, floor 6 gives 6, floor 12 gives 9, and
                // floor 13 gives 8.
                int iNormalRooms = 2 + xSession.iCurrentFloor;
                if (xSession.iCurrentFloor > 2)
                {
                    iNormalRooms = 4 + (xSession.iCurrentFloor - 2) / 2;
                }
                if (iNormalRooms > 8 + (xSession.iCurrentFloor + 1) % 2)
                {
                    iNormalRooms = 8 + (xSession.iCurrentFloor + 1) % 2;
                }
                iNormalRooms = Math.Max(5, iNormalRooms);

                // Time Temple builds one Normal room fewer, so it gets between 4 and 8.
                if (xSession.enCurrentRegion == Level.WorldRegion.TimeTemple)
                {
                    iNormalRooms--;
                }


                // iAdded counts the Normal rooms placed so far. v2StartingPointInLevel is the
                // parent cell the walk currently grows from; it is reused later as the parent of
                // each attached room.
                int iAdded = 0;
                Point v2StartingPointInLevel = new Point(iStartingPointInArray, iStartingY);
                iHeadDir = 0;
                // iForceRandomizer is a turn relative to iHeadDir: -1 left, 0 straight, 1 right.
                // The walk never turns back on itself. iForceTry counts jumps to another parent,
                // both forced ones and voluntary ones.
                int iForceRandomizer = 0;
                int iForceTry = 0;
                List<int> lDirsTried = new List<int>();

                bool bNextRoomIsShop = false;
                bool bNextRoomIsNurse = false;
                bool bNextRoomIsEvent = false;
                bool bNextRoomIsChallenge = false;
                // The later phases test only the shop and event flags. A treasure room and a
                // challenge room are placed on every floor; the treasure flag is forced true again
                // below, and the challenge phase runs on every floor.
                bool bNextRoomIsTreasure = true;

                // Budget of Normal rooms that may receive AllowDifficultEnemy. It stays 0 in Mt
                // Bloom, Desert and Ghost Ship, which have no branch below.
                int iPlayersDivedInCombatRoom = 0;
                int iSimultaneousGauntlets = 0;

                iSimultaneousGauntlets = 1;
                // The double-gauntlet chance grows with the floors since the last double: counter
                // 0 gives 1 in 3, 1 gives 1 in 2, and 2 makes Next(1) return 0 every time. A
                // double sets the counter to -1, which fails the >= 0 test on the next floor and
                // climbs back to 0. Two double floors are therefore never consecutive, and the
                // counter stays between -1 and 2.
                if (iFloorsWithoutDoubleGauntlets >= 0 && RogueLikeMode.randLevelLoadStuff.Next(3 - iFloorsWithoutDoubleGauntlets) == 0)
                {
                    iSimultaneousGauntlets = 2;
                    iFloorsWithoutDoubleGauntlets = -1;
                }
                else
                {
                    iFloorsWithoutDoubleGauntlets++;
                }

                
                
                // Difficulty 0 limits the floor to one gauntlet, but the double-gauntlet counter
                // above has already been updated as if the roll had stood.
                if (CAS.DifficultySetting == 0)
                {
                    iSimultaneousGauntlets = 1;
                }
                

                // Difficult-enemy budget by party size. Pillar Mountains gives 1 + players / 2 (1
                // player: 1, 4 players: 3). The next five regions give players + 1. Time Temple
                // gives 1 + (players - 1) / 2 (4 players: 2).
                if (xSession.enCurrentRegion == Level.WorldRegion.PillarMountains)
                {
                    iPlayersDivedInCombatRoom = 1 + Program.game.dixPlayers.Count/2;
                }
                else if (xSession.enCurrentRegion == Level.WorldRegion.EverelmeVost)
                {
                    iPlayersDivedInCombatRoom = 2 + Program.game.dixPlayers.Count - 1;
                }
                else if (xSession.enCurrentRegion == Level.WorldRegion.HalloweenForest)
                {
                    iPlayersDivedInCombatRoom = 2 + Program.game.dixPlayers.Count - 1;
                }
                else if (xSession.enCurrentRegion == Level.WorldRegion.FlyingFortress)
                {
                    iPlayersDivedInCombatRoom = 2 + Program.game.dixPlayers.Count - 1;
                }
                else if (xSession.enCurrentRegion == Level.WorldRegion.Winterland)
                {
                    iPlayersDivedInCombatRoom = 2 + Program.game.dixPlayers.Count - 1;
                }
                else if (xSession.enCurrentRegion == Level.WorldRegion.SeasonTemple)
                {
                    iPlayersDivedInCombatRoom = 2 + Program.game.dixPlayers.Count - 1;
                }
                else if (xSession.enCurrentRegion == Level.WorldRegion.TimeTemple)
                {
                    iPlayersDivedInCombatRoom = 1 + (Program.game.dixPlayers.Count-1)/2;
                }
                
                    
                
                //===============SHOP TOGGLE
                if (iFloorsWithoutShop >= 3)
                {
                    bNextRoomIsShop = true;
                }
                else if (rand.Next(3 - iFloorsWithoutShop) == 0)
                {
                    bNextRoomIsShop = true;
                }

                // Floor 1 never gets a shop from the roll. The debug flag "shops" is checked
                // afterwards and can still force one.
                if (xSession.iCurrentFloor == 1)
                {
                    bNextRoomIsChallenge = false;
                    bNextRoomIsNurse = true;
                    bNextRoomIsShop = false;
                }
                if (CAS.IsDebugFlagSet("shops"))
                {
                    bNextRoomIsShop = true;
                }

                //===============EVENT TOGGLE
                if ((xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest && xSession.iCurrentFloor == 2) ||
                    (xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_FindCandyForMuffinQuest && xSession.iCurrentFloor == 3)
                    || (xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_BlindChase && xSession.iCurrentFloor == 3)
                    || (xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_DistressSignal && xSession.iCurrentFloor == 2)
                    || (xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_FindTheFinder && xSession.iCurrentFloor == 4)
                    || (xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_HomeAwayFromHome && xSession.iCurrentFloor == 6))
                {
                    bNextRoomIsEvent = true;
                }
                else
                {
                    // rand.Next(100) <= iEventChance accepts 0 through iEventChance, so the
                    // thresholds 25, 66 and 100 give 26, 67 and 100 percent. The counter resets to
                    // 0 on an event and grows by one otherwise.
                    int iEventChance = 25;
                    if (iFloorsWithoutEvents == 1)
                    {
                        iEventChance = 66;
                    }
                    else if (iFloorsWithoutEvents >= 2)
                    {
                        iEventChance = 100;
                    }
                    bNextRoomIsEvent = rand.Next(100) <= iEventChance;

                    if (!bNextRoomIsEvent)
                    {
                        iFloorsWithoutEvents++;
                    }
                    else
                    {
                        iFloorsWithoutEvents = 0;
                    }
                }
                if (CAS.IsDebugFlagSet("eventrooms"))
                {
                    bNextRoomIsEvent = true;
                }


                // Both counters are bumped once more for every floor, whatever happened above. A
                // floor with a shop or an event therefore stores 1. A floor without one stores the
                // old value plus one for shops, and plus two for events. Example: an event-less
                // floor starting from 0 leaves 2, which forces an event on the next floor.
                if (bNextRoomIsShop) iFloorsWithoutShop = 0;
                bNextRoomIsTreasure = true;
                bNextRoomIsChallenge = true;
                iFloorsWithoutEvents++;

                iFloorsWithoutShop++;
                // Grows the Normal rooms one at a time from the current parent. Each pass either
                // places a room or jumps to another parent and tries again.
                while (iAdded < iNormalRooms)
                {
                    lDirsTried.Clear();
                    // The first turn is random; any turns not yet tried follow in the order
                    // straight, right, left. At most three directions are therefore tested from
                    // one parent before jumping.
                    iForceRandomizer = rand.Next(3) - 1;
                    lDirsTried.Add(iForceRandomizer);

                    bool bConfirmedGoodRoom = true;
                    // The candidate cell is one step in direction (iHeadDir + turn + 4) % 4. The +
                    // 4 keeps the value non-negative when the heading is 0 and the turn is -1,
                    // giving 3 (left).
                    while (!ValidNewPosition(AddPoint(v2StartingPointInLevel, DirToPoint((iHeadDir + iForceRandomizer + 4) % 4)), v2StartingPointInLevel, aiFloor))
                    {
                        //try next dir
                        if (!lDirsTried.Contains(0))
                        {
                            iForceRandomizer = 0;
                            lDirsTried.Add(0);
                        }
                        else if (!lDirsTried.Contains(1))
                        {
                            iForceRandomizer = 1;
                            lDirsTried.Add(1);
                        }
                        else if (!lDirsTried.Contains(-1))
                        {
                            iForceRandomizer = -1;
                            lDirsTried.Add(-1);
                        }
                        else //Try another parent
                        {
                            // All three turns failed, so another random Normal room becomes the
                            // parent. The starting room is never chosen, because its type is
                            // StartingRoom. Failing from the start before any Normal room exists
                            // would leave nothing to pick.
                            Room xParentTest = lxRooms[rand.Next(lxRooms.Count)];
                            while (xParentTest.enRoomType != Room.RoomTypes.Normal)
                            {
                                xParentTest = lxRooms[rand.Next(lxRooms.Count)];
                            }
                            v2StartingPointInLevel = xParentTest.v2Pos;
                            iForceTry++;
                            bConfirmedGoodRoom = false;
                            // After 100 jumps the layout is abandoned and generation starts over.
                            // The return stops this call from carrying on with a half-built floor
                            // after the recursive call has rebuilt everything.
                            if (iForceTry >= 100)
                            { 
                                TestGeneration(iWidth, iHeight, xSession);
                                return;
                            }
                            break;
                        }
                    }
                    if (bConfirmedGoodRoom)
                    {
                        // The accepted turn becomes the new heading, so the next room continues in
                        // that direction unless a jump intervenes.
                        iHeadDir = (iHeadDir + iForceRandomizer + 4) % 4;


                        // The parent is read before the position moves. The child's distance is
                        // the parent's distance plus one, and the starting room keeps distance 0.
                        Room xParentRoom = aiFloor[v2StartingPointInLevel.X, v2StartingPointInLevel.Y];
                        v2StartingPointInLevel = AddPoint(v2StartingPointInLevel, DirToPoint(iHeadDir));
                        Room xRoom = new Room(rand, v2StartingPointInLevel.X, v2StartingPointInLevel.Y);
                        // In Flying Fortress and Desert each new Normal room gets RoomVarianceA at
                        // 50 percent, drawn from randLevelLoadStuff.
                        if (enRegion == Level.WorldRegion.FlyingFortress)
                        {
                            if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0)
                            {
                                xRoom.enPropertyFlags |= Room.RoomProperties.RoomVarianceA;
                            }
                        }
                        else if (enRegion == Level.WorldRegion.Desert)
                        {
                            if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0)
                            {
                                xRoom.enPropertyFlags |= Room.RoomProperties.RoomVarianceA;
                            }
                        }
                        xRoom.iDistanceFromStartRoom = xParentRoom.iDistanceFromStartRoom + 1;

                        // Each new room has a 1 in 4 chance to take one unit of the
                        // difficult-enemy budget while any is left. The budget is an upper bound,
                        // not a guaranteed count.
                        if (iPlayersDivedInCombatRoom > 0)
                        {
                            if (RogueLikeMode.randLevelLoadStuff.Next(4)==0)
                            {
                                xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.AllowDifficultEnemy;
                                iPlayersDivedInCombatRoom--;
                            }
                        }
                        // Gauntlets start from the second Normal room. A 1 in 4 roll places one,
                        // and the test iAdded >= iNormalRooms - iSimultaneousGauntlets forces any
                        // remaining ones into the last rooms. Example: with 5 rooms, 2 gauntlets
                        // and no lucky rolls, index 3 (3 >= 5 - 2) and index 4 (4 >= 5 - 1) both
                        // get one.
                        if (iAdded >0 && iSimultaneousGauntlets > 0)
                        {
                            if (RogueLikeMode.randLevelLoadStuff.Next(4) == 0 || iAdded >= iNormalRooms - iSimultaneousGauntlets)
                            {
                                iSimultaneousGauntlets--;
                                // Each gauntlet is continuous or wave-based at 50 percent. The
                                // "OnlyContinuous" debug flag forces continuous.
                                if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0 || CAS.IsDebugFlagSet("OnlyContinuous"))
                                {
                                    xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.GauntletContinuous;
                                }
                                else
                                {
                                    xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.GauntletWaves;
                                }
            
                            }
                        }
                        
                        

                        lxRooms.Add(xRoom);
                        aiFloor[v2StartingPointInLevel.X, v2StartingPointInLevel.Y] = xRoom;
                        iAdded++;

                        // The walk restarts from a random Normal parent with a random heading in
                        // two cases. One is reaching the outer ring. The other is passing 65
                        // percent of the rooms while no jump has happened yet; since any jump
                        // raises iForceTry, this rule fires at most once. Example: 5 rooms give
                        // (int)3.25 = 3, so the jump follows the 4th room.
                        if (PositionAtEdge(v2StartingPointInLevel) || (iForceTry == 0 && iAdded > (int)(iNormalRooms*0.65f)))
                        {
                            //Start again from a random existing parent
                            iHeadDir = rand.Next(4);
                            Room xParentTest = null;

                            while (xParentTest == null)
                            {
                                xParentTest = lxRooms[rand.Next(lxRooms.Count)];
                                if (xParentTest.enRoomType != Room.RoomTypes.Normal) xParentTest = null;
                            }
                            v2StartingPointInLevel = xParentTest.v2Pos;
                            iForceTry++;
                        }
                    }
                }

                // Boss placement takes up to 100 attempts. Each attempt picks a boss and a random
                // room, then tries the cell directly above that room, or to its east for CptBones.
                // A 100th failure restarts the whole floor.
                int iTriesTooMany = 0;
                
                RogueLikeMode.Room.BossEncounters enBossEncounter = RogueLikeMode.Room.BossEncounters.None;
                while (true)
                {
                    iTriesTooMany++;
                    if (iTriesTooMany >= 100)
                    {
                        TestGeneration(iWidth, iHeight, xSession);
                        if (CAS.DebugAssert(true))
                        {
                            CAS.AddChatMessage("Extra floor generation forced!");
                        }
                        return;
                    }
                    // GetBossEncounter is called on every attempt, so each attempt consumes
                    // randLevelLoadStuff draws and may change the boss. Debug flags and the quest
                    // checks below then override its choice.
                    enBossEncounter = GetBossEncounter(xSession);
                    if (CAS.IsDebugFlagSet("blackferrets")) enBossEncounter = RogueLikeMode.Room.BossEncounters.BlackFerrets;
                    else if (CAS.IsDebugFlagSet("pumpking")) enBossEncounter = RogueLikeMode.Room.BossEncounters.PumpKing;
                    else if (CAS.IsDebugFlagSet("gund4m")) enBossEncounter = RogueLikeMode.Room.BossEncounters.Gund4m;
                    else if (CAS.IsDebugFlagSet("marinov2")) enBossEncounter = RogueLikeMode.Room.BossEncounters.MarinoV2;
                    else if (CAS.IsDebugFlagSet("solgem")) enBossEncounter = RogueLikeMode.Room.BossEncounters.SolGem;
                    else if (CAS.IsDebugFlagSet("remedi")) enBossEncounter = RogueLikeMode.Room.BossEncounters.Remedi;
                    else if (CAS.IsDebugFlagSet("bones") || CAS.IsDebugFlagSet("captain")) enBossEncounter = RogueLikeMode.Room.BossEncounters.CptBones;
                    else if (CAS.IsDebugFlagSet("evileye")) enBossEncounter = RogueLikeMode.Room.BossEncounters.EvilEye;
                    else if (CAS.IsDebugFlagSet("dalbedex")) enBossEncounter = RogueLikeMode.Room.BossEncounters.Dalbedex;
                    


                    // Quest overrides apply only on floors 1 and 2. They read the active quest
                    // from the global world data, not xSession.enQuestAtRunStart. When several
                    // checks match, the last one wins.
                    if (xSession.iCurrentFloor == 1 && Program.game.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_FindCarpenterHammer)
                        enBossEncounter = RogueLikeMode.Room.BossEncounters.VilyaSolo;

                    if (xSession.iCurrentFloor == 1 && Program.game.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_HalloweedPollenForGardener)
                        enBossEncounter = RogueLikeMode.Room.BossEncounters.Halloweed;

                    if (xSession.iCurrentFloor == 2 && Program.game.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_FindStonecutterMaterials)
                        enBossEncounter = RogueLikeMode.Room.BossEncounters.VilyaElite;

                    if (xSession.iCurrentFloor == 2 && Program.game.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_GiantsEssenceForPlott)
                        enBossEncounter = RogueLikeMode.Room.BossEncounters.RegularGigaSlime;

                    // A Smashing Photo forces the giga slime only if RegularGigaSlime is not yet
                    // in this run's encountered bosses.
                    if (xSession.iCurrentFloor == 2 && Program.game.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_ASmashingPhoto && !xSession.lenEncounteredBosses.Contains(RogueLikeMode.Room.BossEncounters.RegularGigaSlime))
                        enBossEncounter = RogueLikeMode.Room.BossEncounters.RegularGigaSlime;

                    if (xSession.iCurrentFloor == 2 && Program.game.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_BoringTheElder)
                        enBossEncounter = RogueLikeMode.Room.BossEncounters.WhiteRabbyAndFriends;

                    if (Program.game.xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_OldmanRedGigaSlime && xSession.iCurrentFloor == 2)
                    {
                        enBossEncounter = RogueLikeMode.Room.BossEncounters.RedGigaSlime;
                    }

                    Room xBossSpawnerCandidate = lxRooms[rand.Next(lxRooms.Count)];
                    v2StartingPointInLevel = xBossSpawnerCandidate.v2Pos;

                    bool bValidPos = false;
                    Point v2BossRoomPos;

                    if (enBossEncounter != RogueLikeMode.Room.BossEncounters.CptBones)
                    {
                        // The cell above must exist and be empty. A row-0 room is rejected before
                        // the array is indexed at Y - 1, which keeps the index in range.
                        if (v2StartingPointInLevel.Y == 0 || aiFloor[v2StartingPointInLevel.X, v2StartingPointInLevel.Y - 1] != null)
                        {
                            continue;
                        }
                        if (xBossSpawnerCandidate.enRoomType != Room.RoomTypes.Normal) continue;
                        // The parent must be a Normal room at least min(1 + floor, 5) steps from
                        // the start: 2 on floor 1, 3 on floor 2, and 5 from floor 4 on. If no room
                        // is that deep, the attempts run out and the floor is regenerated.
                        if (xBossSpawnerCandidate.iDistanceFromStartRoom < Math.Min(1+xSession.iCurrentFloor,5)) continue;

                        v2BossRoomPos = AddPoint(v2StartingPointInLevel, DirToPoint(0));
                        bValidPos = ValidNewPosition(v2BossRoomPos, v2StartingPointInLevel, aiFloor);
                    }
                    else
                    {
                        // CptBones is placed east of its parent with the same type and depth
                        // rules. The last column is rejected before indexing at X + 1.
                        if (v2StartingPointInLevel.X == iFloorWidth - 1 || aiFloor[v2StartingPointInLevel.X + 1, v2StartingPointInLevel.Y] != null)
                        {
                            continue;
                        }
                        if (xBossSpawnerCandidate.enRoomType != Room.RoomTypes.Normal) continue;
                        if (xBossSpawnerCandidate.iDistanceFromStartRoom < Math.Min(1 + xSession.iCurrentFloor, 5)) continue;

                        v2BossRoomPos = AddPoint(v2StartingPointInLevel, DirToPoint(1));
                        bValidPos = ValidNewPosition(v2BossRoomPos, v2StartingPointInLevel, aiFloor);
                    }



                    if (bValidPos)
                    {

                        // The boss room gets its type, distance and encounter before it is added.
                        // Later phases therefore never pick it as a Normal parent.
                        Room xBossRoom = new Room(rand, v2BossRoomPos.X, v2BossRoomPos.Y);
                        xBossRoom.iDistanceFromStartRoom = xBossSpawnerCandidate.iDistanceFromStartRoom + 1;
                        xBossRoom.enRoomType = Room.RoomTypes.Boss;
                        if (enRegion == Level.WorldRegion.FlyingFortress)
                        {
                            xBossRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceA; //Body exterior
                        }

                        // Some bosses get fixed room sizes, replacing the random 300 to 399 by 140
                        // to 204 from the Room constructor.
                        if (enBossEncounter == RogueLikeMode.Room.BossEncounters.RegularGigaSlime || enBossEncounter == RogueLikeMode.Room.BossEncounters.RedGigaSlime)
                        {
                            xBossRoom.iRoomHeight = 200;
                            xBossRoom.iRoomWidth = 400;
                        }
                        else if (enBossEncounter == RogueLikeMode.Room.BossEncounters.VilyaElite)
                        {
                            xBossRoom.iRoomHeight = 160;
                            xBossRoom.iRoomWidth = 360;
                        }
                        else if (enBossEncounter == RogueLikeMode.Room.BossEncounters.WhiteRabbyAndFriends)
                        {
                            xBossRoom.iRoomHeight = 180;
                            xBossRoom.iRoomWidth = 360;
                        }
                        else if (enBossEncounter == RogueLikeMode.Room.BossEncounters.TerrorWeed)
                        {
                            xBossRoom.iRoomHeight = 200;
                            xBossRoom.iRoomWidth = 400;
                        }
                        else if (enBossEncounter == RogueLikeMode.Room.BossEncounters.PumpKing)
                        {
                            xBossRoom.iRoomHeight = 180;
                            xBossRoom.iRoomWidth = 370;
                        }
                        else if (enBossEncounter == RogueLikeMode.Room.BossEncounters.Halloweed)
                        {
                            // These bosses move their seed to a fixed remainder mod 4. In Pillar
                            // Mountains the size table at the end of generation reads that
                            // remainder: Halloweed (0) and BeeHive (1) get 268 by 135, and
                            // VilyaSolo (2) gets 264 by 106.
                            while (xBossRoom.iRandSeed % 4 != 0)
                            {
                                xBossRoom.iRandSeed++;
                            }
                        }
                        else if (enBossEncounter == RogueLikeMode.Room.BossEncounters.VilyaSolo)
                        {
                            while (xBossRoom.iRandSeed % 4 != 2)
                            {
                                xBossRoom.iRandSeed++;
                            }
                        }
                        else if (enBossEncounter == RogueLikeMode.Room.BossEncounters.BeeHive)
                        {
                            while (xBossRoom.iRandSeed % 4 != 1)
                            {
                                xBossRoom.iRandSeed++;
                            }
                        }
                        else if (enBossEncounter == RogueLikeMode.Room.BossEncounters.Marino)
                        {
                            xBossRoom.iRoomHeight = 180;
                            xBossRoom.iRoomWidth = 360;
                        }
                        else if (enBossEncounter == RogueLikeMode.Room.BossEncounters.FrostlingYeti)
                        {
                            xBossRoom.iRoomHeight = 200;
                            xBossRoom.iRoomWidth = 360;
                        }

                        xBossRoom.enBossEncounter = enBossEncounter;
                        // The room is stored on the floor and in the grid before break. Later
                        // phases therefore see its cell as occupied.
                        this.xBossRoom = xBossRoom;
                        lxRooms.Add(xBossRoom);
                        aiFloor[xBossRoom.v2Pos.X, xBossRoom.v2Pos.Y] = xBossRoom;
                        break;
                    }
                }

                // Challenge placement uses the same 100-attempt scheme. The parent must be Normal,
                // and the new cell lies in any direction, except that Flying Fortress, Season
                // Temple, Mt Bloom and Time Temple never place it below the parent.
                iTriesTooMany = 0;

                RogueLikeMode.Room.ChallengeRooms enChallengeEncounter = RogueLikeMode.Room.ChallengeRooms.MK2_ChickenHerderF1;
                while (true)
                {
                    iTriesTooMany++;
                    if (iTriesTooMany >= 100)
                    {
                        TestGeneration(iWidth, iHeight, xSession);
                        if (CAS.DebugAssert(true))
                        {
                            CAS.AddChatMessage("Extra floor generation forced!");
                        }
                        return;
                    }
                    Room xChallengePortalSpawnerCandidate = lxRooms[rand.Next(lxRooms.Count)];
                    v2StartingPointInLevel = xChallengePortalSpawnerCandidate.v2Pos;

                    // RanDir() is drawn even when the restricted direction replaces it. Each
                    // attempt therefore consumes one or two draws from rand.
                    Point v2ChallengeRoomPos = AddPoint(v2StartingPointInLevel, RanDir());
                    if (xSession.enCurrentRegion == Level.WorldRegion.FlyingFortress || xSession.enCurrentRegion == Level.WorldRegion.SeasonTemple 
                        || xSession.enCurrentRegion == Level.WorldRegion.MtBloom || xSession.enCurrentRegion == Level.WorldRegion.TimeTemple)
                    {
                        v2ChallengeRoomPos = AddPoint(v2StartingPointInLevel, RanDir(0, 1, 3));
                    }
                    if (ValidNewPosition(v2ChallengeRoomPos, v2StartingPointInLevel, aiFloor) && aiFloor[v2ChallengeRoomPos.X, v2ChallengeRoomPos.Y] == null)
                    {
                        // The type check comes after the position test, so a non-Normal parent
                        // still uses up one of the 100 attempts.
                        if (xChallengePortalSpawnerCandidate.enRoomType != Room.RoomTypes.Normal) continue;

                        Room xChallengeRoom = new Room(rand, v2ChallengeRoomPos.X, v2ChallengeRoomPos.Y);
                        xChallengeRoom.iDistanceFromStartRoom = xChallengePortalSpawnerCandidate.iDistanceFromStartRoom + 1;
                        xChallengeRoom.enRoomType = Room.RoomTypes.Challenge;
                        // The encounter is chosen only once a position is accepted. The
                        // "challenge" debug flag replaces it on floors 1 to 3.
                        enChallengeEncounter = GetChallengeEncounter(xSession);
                        if (CAS.IsDebugFlagSet("challenge"))
                        {
                            if (xSession.iCurrentFloor == 1) enChallengeEncounter = RogueLikeMode.Room.ChallengeRooms.MK2_ArcheryGame;
                            else if (xSession.iCurrentFloor == 2) enChallengeEncounter = RogueLikeMode.Room.ChallengeRooms.MK2_DontGetHitBoar;
                            else if (xSession.iCurrentFloor == 3) enChallengeEncounter = RogueLikeMode.Room.ChallengeRooms.MK2_PerfectGuardJackoLantern; 
                        }

                        xChallengeRoom.enChallengeEncounter = enChallengeEncounter;

                        //Keep the RNG stable
                        if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar01)
                        {
                            while (xChallengeRoom.iRandSeed % 4 != 0)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar02)
                        {
                            while (xChallengeRoom.iRandSeed % 4 != 1)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar03)
                        {
                            while (xChallengeRoom.iRandSeed % 4 != 2)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar04)
                        {
                            while (xChallengeRoom.iRandSeed % 4 != 0)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar05)
                        {
                            while (xChallengeRoom.iRandSeed % 4 != 1)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_SimonSaysGame)
                        {
                            // Simon Says hides the challenge timer everywhere but pins its seed
                            // only in Pillar Mountains. There remainder 0 yields 268 by 135 from
                            // the size table.
                            xChallengeRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.DontShowChallengeTimer;
                            if (enRegion == Level.WorldRegion.PillarMountains)
                            {
                                while (xChallengeRoom.iRandSeed % 4 != 0)
                                {
                                    xChallengeRoom.iRandSeed++;
                                }
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_ArcheryGame)
                        {
                            xChallengeRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.DontShowChallengeTimer;
                            while (xChallengeRoom.iRandSeed % 4 != 1)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderPillar01)
                        {
                            while (xChallengeRoom.iRandSeed % 4 != 2)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderPillar02)
                        {
                            while (xChallengeRoom.iRandSeed % 4 != 3)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_PerfectGuardBee)
                        {
                            xChallengeRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.DontShowChallengeTimer;
                            while (xChallengeRoom.iRandSeed % 4 != 3)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_DontGetHitPillar)
                        {
                            
                            while (xChallengeRoom.iRandSeed % 4 != 3)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BlockPuzzle01)
                        {
                            while (xChallengeRoom.iRandSeed % 4 != 0)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                            // In Everelme Vost the block puzzles use a fixed 400 by 200 room; 400
                            // equals iMaxRoomWidth.
                            if (enRegion == Level.WorldRegion.EverelmeVost)
                            {
                                xChallengeRoom.iRoomHeight = 200;
                                xChallengeRoom.iRoomWidth = 400;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BlockPuzzle02)
                        {
                            while (xChallengeRoom.iRandSeed % 4 != 1)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                            if (enRegion == Level.WorldRegion.EverelmeVost)
                            {
                                xChallengeRoom.iRoomHeight = 200;
                                xChallengeRoom.iRoomWidth = 400;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BlockPuzzle03)
                        {
                            while (xChallengeRoom.iRandSeed % 4 != 1)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                            if (enRegion == Level.WorldRegion.EverelmeVost)
                            {
                                xChallengeRoom.iRoomHeight = 200;
                                xChallengeRoom.iRoomWidth = 400;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_ChickenHerderF1) {
                            while (xChallengeRoom.iRandSeed % 4 != 2) {
                                xChallengeRoom.iRandSeed++;
                            }
                        }

                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseEG01)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 380;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseEG02)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 360;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseEG03)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 380;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_ChickenHerderF2)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 380;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BoarDodging01)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 340;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.BoarDodging02)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 340;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_DontGetHitBoar)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 340;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_PerfectGuardBoar)
                        {
                            xChallengeRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.DontShowChallengeTimer;
                            xChallengeRoom.iRoomHeight = 180;
                            xChallengeRoom.iRoomWidth = 300;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderEG01)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 310;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderEG02)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 320;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderHalloween01)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 320;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderHalloween02)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 320;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.HalloweenSurvival02_Bats)
                        {
                            xChallengeRoom.iRoomHeight = 180;
                            xChallengeRoom.iRoomWidth = 300;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.HalloweenSurvival03_BatsAndThorns)
                        {
                            xChallengeRoom.iRoomHeight = 180;
                            xChallengeRoom.iRoomWidth = 300;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MK2_PerfectGuardJackoLantern)
                        {
                            xChallengeRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.DontShowChallengeTimer;
                            xChallengeRoom.iRoomHeight = 180;
                            xChallengeRoom.iRoomWidth = 300;
                        }
                        else if (enChallengeEncounter >= RogueLikeMode.Room.ChallengeRooms.BulletHell01 && enChallengeEncounter <= RogueLikeMode.Room.ChallengeRooms.BulletHell03)
                        {
                            while (xChallengeRoom.iRandSeed % 8 != 0)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                            xChallengeRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceA;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.PerfectGuardFlying01)
                        {
                            while (xChallengeRoom.iRandSeed % 8 != 3)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderFF01)
                        {
                            while (xChallengeRoom.iRandSeed % 8 != 1)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderFF02)
                        {
                            while (xChallengeRoom.iRandSeed % 8 != 0)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseWinter01)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 380;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseWinter02)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 380;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.WinterSurvival03_BombsAndTrains)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 314;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.SeasonSurvival01_IceMaze || enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.SeasonSurvival02_GreenThornsAndWind || enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.SeasonSurvival03_SummerHydraFireAndThorns
                            || enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseSeason01 || enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseSeason02)
                        {
                            // Season challenges pin the seed to remainder 2 mod 3 and default to
                            // winter. SeasonSurvival03 and ChickenChaseSeason01 get summer, and
                            // ChickenChaseSeason02 gets fall. Every one except
                            // ChickenChaseSeason01 also gets RoomVarianceB. The final pass keeps
                            // these seasons, because it only rerolls rooms still at Standard.
                            while (xChallengeRoom.iRandSeed % 3 != 2)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                            xChallengeRoom.enSeason = RenderMaster.PlayfieldRenderPass.Season_Winter;
                            if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.SeasonSurvival03_SummerHydraFireAndThorns || enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseSeason01)
                                xChallengeRoom.enSeason = RenderMaster.PlayfieldRenderPass.Season_Summer;
                            if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseSeason02)
                                xChallengeRoom.enSeason = RenderMaster.PlayfieldRenderPass.Season_Fall;

                            if (enChallengeEncounter != RogueLikeMode.Room.ChallengeRooms.ChickenChaseSeason01)
                                xChallengeRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceB;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.TaiMingPerfectGuard01_MonkeyThrows)
                        {
                            while (xChallengeRoom.iRandSeed % 3 != 1)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                            xChallengeRoom.enSeason = RenderMaster.PlayfieldRenderPass.Season_Summer;
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival01_RedSpinsectsAndMushroom || enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomOpenChest01_SpinBarrels
                            || enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderMtBloom01|| enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseMtBloom01
                            || enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival02_SurviveInTheElectricBarrel)
                        {
                            // In Mt Bloom, survival 01 and the chicken chase take remainder 10 mod
                            // 12, and kill-in-order takes 5. The other two Mt Bloom challenges
                            // keep their random seed. The Mt Bloom pass later skips every room
                            // that has a challenge, so these seeds are final.
                            if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival01_RedSpinsectsAndMushroom || enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.ChickenChaseMtBloom01)
                            {
                                while (xChallengeRoom.iRandSeed % 12 != 10)
                                {
                                    xChallengeRoom.iRandSeed++;
                                }
                            }
                            else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.KillInOrderMtBloom01)
                            {
                                while (xChallengeRoom.iRandSeed % 12 != 5)
                                {
                                    xChallengeRoom.iRandSeed++;
                                }
                            }
                            else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.REMOVEDDestroyRock01_DestroyRock)
                            {
                                while (xChallengeRoom.iRandSeed % 12 != 1)
                                {
                                    xChallengeRoom.iRandSeed++;
                                }
                            }
                        }
                        else if (enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.TaiMingPerfectGuard01_MonkeyThrows)
                        {
                            while (xChallengeRoom.iRandSeed % 3 != 1)
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                            xChallengeRoom.enSeason = RenderMaster.PlayfieldRenderPass.Season_Summer;
                        }

                        // The room joins the list and the grid before break, so the event,
                        // treasure and shop phases cannot reuse its cell.
                        lxRooms.Add(xChallengeRoom);
                        aiFloor[xChallengeRoom.v2Pos.X, xChallengeRoom.v2Pos.Y] = xChallengeRoom;
                        break;
                    }
                }

                iTriesTooMany = 0;
                RogueLikeMode.Room.EventTypes enEventType = RogueLikeMode.Room.EventTypes.None;
                // Runs only on event floors. Every attempt re-decides the event type, so each
                // random part of that choice is rolled again on every failed attempt.
                while (bNextRoomIsEvent)
                {
                    iTriesTooMany++;
                    if (iTriesTooMany >= 100)
                    {
                        TestGeneration(iWidth, iHeight, xSession);
                        if (CAS.DebugAssert(true))
                        {
                            CAS.AddChatMessage("Extra floor generation forced!");
                        }
                        return;
                    }
                    Room xEventPortalSpawnerCandidate = lxRooms[rand.Next(lxRooms.Count)];
                    v2StartingPointInLevel = xEventPortalSpawnerCandidate.v2Pos;

                    enEventType = RogueLikeMode.Room.EventTypes.None;
                    // Quest events come first in an else-if chain. Two further cases depend on
                    // world flags, the floor number and rand rolls.
                    if (xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_FindCandyForMuffinQuest && xSession.iCurrentFloor == 3)
                    {
                        enEventType = RogueLikeMode.Room.EventTypes.FindCandy;
                    }
                    else if (xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_DistressSignal && xSession.iCurrentFloor == 2)
                    {
                        enEventType = RogueLikeMode.Room.EventTypes.SaveNPC_Tannie;
                    }
                    else if (xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_HaddockRedFishQuest && xSession.iCurrentFloor == 2)
                    {
                        enEventType = RogueLikeMode.Room.EventTypes.Fishing;
                    }
                    else if (xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_BlindChase && xSession.iCurrentFloor == 3)
                    {
                        enEventType = RogueLikeMode.Room.EventTypes.FindBiline;
                    }
                    else if (xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_FindTheFinder && xSession.iCurrentFloor == 4)
                    {
                        enEventType = RogueLikeMode.Room.EventTypes.SaveNPC_Winato;
                    }
                    else if (xSession.enQuestAtRunStart == Quests.QuestCodex.QuestID._RogueLikeQuest_HomeAwayFromHome && xSession.iCurrentFloor == 6)
                    {
                        enEventType = RogueLikeMode.Room.EventTypes.SaveNPC_Mesido;
                    }
                    else if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLikeMk2_GetDragonia) && !CAS.RogueLikeSession.IsRoamingPetsAtMaximum(Program.game.xGameSessionData.xMainCharacter) && xSession.iCurrentFloor == 2 && rand.Next(3) == 0
                        && !CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLikeMk2_DragoniaSpawn))
                    {
                        // Reached on floor 2 when the GetDragonia flag is set, DragoniaSpawn is
                        // not, roaming pets are below their maximum, and a 1 in 3 roll succeeds.
                        enEventType = RogueLikeMode.Room.EventTypes.Astrid_RedApple;
                    }
                    else if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLikeMk2_GetDragonia) && !CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLikeMk2_BuyDragonPet) && xSession.iCurrentFloor == 7)
                    {
                        // Chix on floor 7 has a base chance of 1 in 4. In local-only play it
                        // becomes 1 in 2 when the local player can afford the dragon-egg cost, and
                        // 1 in 6 otherwise.
                        int iChance = 4;
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                        {
                            iChance = CAS.LocalPlayer.xInventory.GetMoney() >= SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_DragonEggCost) ? 2 : 6;
                        }
                        if (rand.Next(iChance) == 0)
                        {
                            enEventType = RogueLikeMode.Room.EventTypes.Chix;
                        }
                    }

                    // The Pott and LittleJ checks are plain ifs, so when they pass they overwrite
                    // any event chosen above, quest events included. Each is skipped while playing
                    // a replay whose LoadedVersion is below 3 or 4 respectively. The rand roll
                    // comes last in each condition, so a skipped or failed earlier clause makes no
                    // draw.
                    if (CAS.PlayingReplay == null || Replay.LoadedVersion >= 3)
                    {
                        if (!CAS.RogueLikeSession.NPCSpawnOnCooldown && CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLikeMk2_GetPotsAndJiills) && xSession.iCurrentFloor == 2
                        && !CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLikeMk2_JillEventTriggered) && rand.Next(3) == 0)
                        {
                            enEventType = RogueLikeMode.Room.EventTypes.SaveNPC_Pott;
                        }
                    }
                    if (CAS.PlayingReplay == null || Replay.LoadedVersion >= 4)
                    {
                        if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLikeMk2_GetLittlej) && xSession.iCurrentFloor == 2
                        && !CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLikeMk2_LittleJEventTriggered) && rand.Next(2) == 0)
                        {
                            enEventType = RogueLikeMode.Room.EventTypes.SaveNPC_LittleJ;
                        }
                    }
                    

                    // Fallback pool: ShadierMerchant and the two shrines, plus Fishing outside
                    // Flying Fortress, Season Temple and Time Temple. Replays older than version 4
                    // still draw from the pool, keeping the sequence, but then get Fishing.
                    if (enEventType == RogueLikeMode.Room.EventTypes.None)
                    {
                        List<RogueLikeMode.Room.EventTypes> lenTypes = new List<RogueLikeMode.Room.EventTypes> {
                        RogueLikeMode.Room.EventTypes.ShadierMerchant,
                        RogueLikeMode.Room.EventTypes.BuffShrine,
                        RogueLikeMode.Room.EventTypes.BlessingShrine,
                        };
                        if (enRegion != Level.WorldRegion.FlyingFortress && enRegion != Level.WorldRegion.SeasonTemple && enRegion != Level.WorldRegion.TimeTemple)
                        {
                            lenTypes.Add(RogueLikeMode.Room.EventTypes.Fishing);
                        }
                            
                        enEventType = lenTypes[rand.Next(lenTypes.Count)];

                        if (CAS.PlayingReplay != null && Replay.LoadedVersion < 4)
                        {
                            enEventType = RogueLikeMode.Room.EventTypes.Fishing;
                        }
                    }

                    if (CAS.IsDebugFlagSet("eventrooms"))
                    {
                        enEventType = RogueLikeMode.Room.EventTypes.SaveNPC_Winato;
                    }

                    // Direction by event type: most types avoid downward (codes 0, 1, 3),
                    // FindCandy only goes up, and SaveNPC_Mesido only goes left. The unrestricted
                    // RanDir() is drawn first in every case.
                    Point v2EventRoomPos = AddPoint(v2StartingPointInLevel, RanDir());
                    if (xSession.enCurrentRegion == Level.WorldRegion.FlyingFortress)
                    {
                        v2EventRoomPos = AddPoint(v2StartingPointInLevel, RanDir(0, 1, 3));
                    }
                    if (enEventType == RogueLikeMode.Room.EventTypes.SaveNPC_Tannie)
                    {
                        v2EventRoomPos = AddPoint(v2StartingPointInLevel, RanDir(0, 1, 3));
                    }
                    else if (enEventType == RogueLikeMode.Room.EventTypes.FindBiline)
                    {
                        v2EventRoomPos = AddPoint(v2StartingPointInLevel, RanDir(0, 1, 3));
                    }
                    else if (enEventType == RogueLikeMode.Room.EventTypes.SaveNPC_Pott)
                    {
                        v2EventRoomPos = AddPoint(v2StartingPointInLevel, RanDir(0, 1, 3));
                    }
                    else if (enEventType == RogueLikeMode.Room.EventTypes.FindCandy)
                    {
                        v2EventRoomPos = AddPoint(v2StartingPointInLevel, RanDir(0));
                    }
                    else if (enEventType == RogueLikeMode.Room.EventTypes.SaveNPC_Mesido)
                    {
                        v2EventRoomPos = AddPoint(v2StartingPointInLevel, RanDir(3));
                    }
                    else if (enEventType == RogueLikeMode.Room.EventTypes.BlessingShrine || enEventType == RogueLikeMode.Room.EventTypes.BuffShrine)
                    {
                        v2EventRoomPos = AddPoint(v2StartingPointInLevel, RanDir(0, 1, 3));
                    }

                    if (ValidNewPosition(v2EventRoomPos, v2StartingPointInLevel, aiFloor) && aiFloor[v2EventRoomPos.X, v2EventRoomPos.Y] == null)
                    {
                        // As in the challenge phase, the parent type is checked after the
                        // position. A non-Normal parent uses an attempt, and the next attempt
                        // re-picks both the parent and the event.
                        if (xEventPortalSpawnerCandidate.enRoomType != Room.RoomTypes.Normal) continue;

                        Room xChallengeRoom = new Room(rand, v2EventRoomPos.X, v2EventRoomPos.Y);
                        xChallengeRoom.iDistanceFromStartRoom = xEventPortalSpawnerCandidate.iDistanceFromStartRoom + 1;
                        xChallengeRoom.enRoomType = Room.RoomTypes.EventRoom;
                        xChallengeRoom.enEvent = enEventType;

                        // In Flying Fortress a seed with remainder 0 mod 8 is moved to remainder
                        // 1, so no event room there keeps remainder 0.
                        if (enRegion == Level.WorldRegion.FlyingFortress)
                        {
                            if (xChallengeRoom.iRandSeed % 8 == 0)
                                xChallengeRoom.iRandSeed++;
                        }

                        if (enEventType == RogueLikeMode.Room.EventTypes.Fishing)
                        {
                            if (enRegion == Level.WorldRegion.PillarMountains)
                            {
                                while (xChallengeRoom.iRandSeed % 4 != 0)
                                {
                                    xChallengeRoom.iRandSeed++;
                                }
                            }
                            else if (enRegion == Level.WorldRegion.MtBloom)
                            {
                                while (xChallengeRoom.iRandSeed % 12 != 1)
                                {
                                    xChallengeRoom.iRandSeed++;
                                }
                            }
                            else
                            {
                                Bagmen.RogueLikeFishingMaster.iBaitUsed = 0; //While in Floor generation, make sure to reset the free bait variable.
                                // Fishing outside Pillar Mountains and Mt Bloom gets a fixed 380
                                // by 200 room. In those two regions the seed remainder is pinned
                                // instead.
                                xChallengeRoom.iRoomHeight = 200;
                                xChallengeRoom.iRoomWidth = 380;
                            }
                        }
                        else if (enEventType == RogueLikeMode.Room.EventTypes.SaveNPC_Tannie)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 380;
                        }
                        else if (enEventType == RogueLikeMode.Room.EventTypes.FindBiline)
                        {
                            // FindBiline replaces the random seed with a constant. This room's
                            // seed is therefore identical on every run and every retry.
                            xChallengeRoom.iRandSeed = 1105062053;
                            xChallengeRoom.iRoomHeight = 170;
                            xChallengeRoom.iRoomWidth = 340;
                        }
                        else if (enEventType == RogueLikeMode.Room.EventTypes.SaveNPC_Pott)
                        {
                            xChallengeRoom.iRoomHeight = 200;
                            xChallengeRoom.iRoomWidth = 380;
                        }
                        else if (enEventType == RogueLikeMode.Room.EventTypes.SaveNPC_LittleJ)
                        {
                            while (xChallengeRoom.iRandSeed % 4 != 1) //Intentional, don't change
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                        }
                        else if (enEventType == RogueLikeMode.Room.EventTypes.SaveNPC_Winato)
                        {
                            while (xChallengeRoom.iRandSeed % 8 != 4) //Intentional, don't change
                            {
                                xChallengeRoom.iRandSeed++;
                            }
                            xChallengeRoom.enPropertyFlags = RogueLikeMode.Room.RoomProperties.None;
                        }

                        lxRooms.Add(xChallengeRoom);
                        aiFloor[xChallengeRoom.v2Pos.X, xChallengeRoom.v2Pos.Y] = xChallengeRoom;
                        break;
                    }
                }

                iTriesTooMany = 0;
                // A treasure room is placed on every floor, since its flag was forced true. It is
                // completed on creation, and in Flying Fortress a remainder of 0 mod 8 is moved to
                // 1, as for event rooms.
                while (bNextRoomIsTreasure)
                {
                    iTriesTooMany++;
                    if (iTriesTooMany >= 100)
                    {
                        TestGeneration(iWidth, iHeight, xSession);
                        if (CAS.DebugAssert(true))
                        {
                            CAS.AddChatMessage("Extra floor generation forced!");
                        }
                        return;
                    }
                    Room xTreasurePortalSpawnerCandidate = lxRooms[rand.Next(lxRooms.Count)];
                    v2StartingPointInLevel = xTreasurePortalSpawnerCandidate.v2Pos;

                    Point v2TreasureRoomPos = AddPoint(v2StartingPointInLevel, RanDir());
                    if (ValidNewPosition(v2TreasureRoomPos, v2StartingPointInLevel, aiFloor) && aiFloor[v2TreasureRoomPos.X, v2TreasureRoomPos.Y] == null)
                    {
                        if (xTreasurePortalSpawnerCandidate.enRoomType != Room.RoomTypes.Normal) continue;

                        Room xTreasureRoom = new Room(rand, v2TreasureRoomPos.X, v2TreasureRoomPos.Y);
                        xTreasureRoom.bCompleted = true;
                        xTreasureRoom.iDistanceFromStartRoom = xTreasurePortalSpawnerCandidate.iDistanceFromStartRoom + 1;
                        xTreasureRoom.enRoomType = Room.RoomTypes.TreasureRoom;

                        if (enRegion == Level.WorldRegion.FlyingFortress)
                        {
                            if (xTreasureRoom.iRandSeed % 8 == 0)
                                xTreasureRoom.iRandSeed++;
                        }

                        lxRooms.Add(xTreasureRoom);
                        aiFloor[xTreasureRoom.v2Pos.X, xTreasureRoom.v2Pos.Y] = xTreasureRoom;
                        break;
                    }
                }

                iTriesTooMany = 0;
                // Runs only on shop floors. The shop is completed on creation, so it does not need
                // clearing.
                while (bNextRoomIsShop)
                {
                    iTriesTooMany++;
                    if (iTriesTooMany >= 100)
                    {
                        TestGeneration(iWidth, iHeight, xSession);
                        if (CAS.DebugAssert(true))
                        {
                            CAS.AddChatMessage("Extra floor generation forced!");
                        }
                        return;
                    }
                    Room xShopPortalSpawnerCandidate = lxRooms[rand.Next(lxRooms.Count)];
                    v2StartingPointInLevel = xShopPortalSpawnerCandidate.v2Pos;

                    Point v2ShopRoomPos = AddPoint(v2StartingPointInLevel, RanDir());
                    if (ValidNewPosition(v2ShopRoomPos, v2StartingPointInLevel, aiFloor) && aiFloor[v2ShopRoomPos.X, v2ShopRoomPos.Y] == null)
                    {
                        if (xShopPortalSpawnerCandidate.enRoomType != Room.RoomTypes.Normal) continue;


                        Room xShopRoom = new Room(rand, v2ShopRoomPos.X, v2ShopRoomPos.Y);
                        xShopRoom.iDistanceFromStartRoom = xShopPortalSpawnerCandidate.iDistanceFromStartRoom + 1;
                        xShopRoom.enRoomType = Room.RoomTypes.Shop;
                        xShopRoom.bCompleted = true;


                        if (xSession.enCurrentRegion == Level.WorldRegion.PillarMountains)
                        {
                            // Pillar Mountains shops take remainder 3 mod 4, which the size table
                            // turns into a 240 by 80 room.
                            while (xShopRoom.iRandSeed % 4 != 3)
                            {
                                xShopRoom.iRandSeed++;
                            }
                        }
                        else if (xSession.enCurrentRegion == Level.WorldRegion.FlyingFortress)
                        {
                            // Flying Fortress shops drop RoomVarianceA and take remainder 1 mod 8.
                            xShopRoom.enPropertyFlags &= ~Room.RoomProperties.RoomVarianceA;
                            while (xShopRoom.iRandSeed % 8 != 1)
                            {
                                xShopRoom.iRandSeed++;
                            }
                        }

                        lxRooms.Add(xShopRoom);
                        aiFloor[xShopRoom.v2Pos.X, xShopRoom.v2Pos.Y] = xShopRoom;
                        break;
                    }
                }


                // Final pass over every room: Season Temple seasons, neighbour links from the
                // grid, and Pillar Mountains sizes from iRandSeed % 4.
                foreach (Room xRoom in lxRooms)
                {
                    if (enRegion == Level.WorldRegion.SeasonTemple)
                    {
                        // A third of Season Temple Normal rooms get RoomVarianceA, half of those
                        // with winter. Any room still at Standard then gets summer, winter or fall
                        // with equal odds, so boss, start, treasure and shop rooms receive a
                        // season too.
                        if (xRoom.enRoomType == Room.RoomTypes.Normal && rand.Next(3) == 0)
                        {
                            xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceA;
                            if (rand.Next(2) == 0) xRoom.enSeason = RenderMaster.PlayfieldRenderPass.Season_Winter;
                        }

                        if (xRoom.enSeason == RenderMaster.PlayfieldRenderPass.Standard)
                        {
                            int iSeason = rand.Next(3);
                            if (iSeason == 0)
                            {
                                xRoom.enSeason = RenderMaster.PlayfieldRenderPass.Season_Summer;
                            }
                            else if (iSeason == 1)
                            {
                                xRoom.enSeason = RenderMaster.PlayfieldRenderPass.Season_Winter;
                            }
                            else
                            {
                                xRoom.enSeason = RenderMaster.PlayfieldRenderPass.Season_Fall;
                            }
                        }

                        // Season Temple gauntlet rooms are forced back to Standard, with remainder
                        // 2 mod 3 and variants B and C. This overrides whatever season was just
                        // chosen.
                        if (xRoom.enPropertyFlags.HasFlag(Room.RoomProperties.GauntletContinuous)
                           || xRoom.enPropertyFlags.HasFlag(Room.RoomProperties.GauntletWaves))
                        {
                            while (xRoom.iRandSeed % 3 != 2)
                            {
                                xRoom.iRandSeed++;
                            }
                            xRoom.enSeason = RenderMaster.PlayfieldRenderPass.Standard;

                            xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceB;
                            xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceC;
                        }
                    }

                    // Links come straight from grid adjacency. ValidNewPosition only accepts cells
                    // whose sole occupied neighbour is the parent, so every link joins a room to
                    // its parent or a child, and the rooms form a tree with no loops.
                    if (xRoom.v2Pos.X > 0 && aiFloor[xRoom.v2Pos.X - 1, xRoom.v2Pos.Y] != null)
                        xRoom.xWest = aiFloor[xRoom.v2Pos.X - 1, xRoom.v2Pos.Y];
                    if (xRoom.v2Pos.X < iFloorWidth - 1 && aiFloor[xRoom.v2Pos.X + 1, xRoom.v2Pos.Y] != null)
                        xRoom.xEast = aiFloor[xRoom.v2Pos.X + 1, xRoom.v2Pos.Y];
                    if (xRoom.v2Pos.Y > 0 && aiFloor[xRoom.v2Pos.X, xRoom.v2Pos.Y - 1] != null)
                        xRoom.xNorth = aiFloor[xRoom.v2Pos.X, xRoom.v2Pos.Y - 1];
                    if (xRoom.v2Pos.Y < iFloorHeight - 1 && aiFloor[xRoom.v2Pos.X, xRoom.v2Pos.Y + 1] != null)
                        xRoom.xSouth = aiFloor[xRoom.v2Pos.X, xRoom.v2Pos.Y + 1];

                    if (xSession.enCurrentRegion == Level.WorldRegion.PillarMountains)
                    {
                        // Pillar Mountains sizes by remainder mod 4: 0 and 1 give 268 by 135, 2
                        // gives 264 by 106, and 3 gives 240 by 80. They replace any fixed or
                        // random size set earlier, boss and shop rooms included.
                        int iVary = xRoom.iRandSeed % 4;
                        if (iVary == 0)
                        {
                            xRoom.iRoomWidth = 268;
                            xRoom.iRoomHeight = 135;
                        }
                        else if (iVary == 1)
                        {
                            xRoom.iRoomWidth = 268;
                            xRoom.iRoomHeight = 135;
                        }
                        else if (iVary == 2)
                        {
                            xRoom.iRoomWidth = 264;
                            xRoom.iRoomHeight = 106;
                        }
                        else if (iVary == 3)
                        {
                            xRoom.iRoomWidth = 240;
                            xRoom.iRoomHeight = 80;
                        }
                    }
                }




                //Reward times!

                List<RogueLikeMode.Room> lxActiveRooms = new List<Room>();
                // iAdded is reused here as the length of the current run of trapped Normal rooms,
                // starting at 1.
                iAdded = 1;
                if (xSession.iCurrentFloor > 1)
                {
                    int iOverRun = 0;
                    foreach (Room xActiveRoom in lxRooms)
                    {
                        if (xActiveRoom.enRoomType == Room.RoomTypes.Normal)
                        {
                            lxActiveRooms.Add(xActiveRoom);

                            // The first Normal room always gets traps. With the counter at n, each
                            // following room gets traps with chance 1 in n and raises n; otherwise
                            // n resets to 1. A trap-free room is therefore always followed by a
                            // trapped one. Example: trapped, then 1 in 2, then 1 in 3 while the
                            // run continues.
                            bool bAlloc = iAdded == 1;
                            if (!bAlloc) bAlloc = rand.Next(iAdded) == 0;

                            if (bAlloc)
                            {
                                xActiveRoom.bHasTraps = true;
                                iAdded++;
                            }
                            else
                            {
                                iAdded = 1;
                            }

                            // Flying Fortress replaces that roll with a chance of 1 in
                            // (iLikelyhood - iOverRun), where iLikelyhood is 5, 4 or 3 by
                            // difficulty. Each miss raises iOverRun until Next(1) makes traps
                            // certain. On difficulty 0 that gives 1 in 5, 4, 3 and 2, then a
                            // certainty.
                            if (enRegion == Level.WorldRegion.FlyingFortress)
                            {
                                int iLikelyhood = 5;
                                if (CAS.DifficultySetting == 1) iLikelyhood = 4;
                                else if (CAS.DifficultySetting > 1) iLikelyhood = 3;

                                xActiveRoom.bHasTraps = rand.Next(iLikelyhood - iOverRun) == 0;
                                iOverRun++;
                                if (xActiveRoom.bHasTraps)
                                {
                                    iOverRun = 0;
                                }
                            }
                            else if (enRegion == Level.WorldRegion.TimeTemple)
                            {
                                // Time Temple ignores the run roll. Every third Normal room on
                                // difficulty 0, or every second otherwise, gets traps.
                                iOverRun++;
                                if (iOverRun == (CAS.DifficultySetting == 0 ? 3 : 2))
                                {
                                    xActiveRoom.bHasTraps = true;
                                    iOverRun = 0;
                                }
                                else
                                {
                                    xActiveRoom.bHasTraps = false;
                                }
                            }
                            else if (enRegion == Level.WorldRegion.Winterland)
                            {
                                // Winterland traps every Normal room, except that every third one
                                // goes without on difficulty 0.
                                xActiveRoom.bHasTraps = true;
                                if (CAS.DifficultySetting == 0)
                                {
                                    iOverRun++;
                                    if (iOverRun % 3 == 0)
                                    {
                                        xActiveRoom.bHasTraps = false;
                                    }
                                }
                            }
                            else if (enRegion == Level.WorldRegion.MtBloom)
                            {
                                // Mt Bloom Normal rooms lose traps here. The electric pass below
                                // re-adds them to one room.
                                xActiveRoom.bHasTraps = false;
                            }

                            //Wide rooms
                            if (xSession.enCurrentRegion == Level.WorldRegion.EverelmeVost || xSession.enCurrentRegion == Level.WorldRegion.HalloweenForest)
                            {
                                // Everelme Vost and Halloween Forest widen Normal rooms by 20 and
                                // heighten them by 10 for each player beyond the first, capped at
                                // 400 by 220. Example: with 3 players a 380 by 170 room becomes
                                // 400 by 190.
                                xActiveRoom.iRoomWidth = Math.Min(Room.iMaxRoomWidth, xActiveRoom.iRoomWidth + 20 * (CAS.NumberOfPlayers - 1));
                                xActiveRoom.iRoomHeight = Math.Min(Room.iMaxRoomHeight, xActiveRoom.iRoomHeight + 10 * (CAS.NumberOfPlayers - 1));
                            }
                            else if (xSession.enCurrentRegion == Level.WorldRegion.FlyingFortress)
                            {
                                // Flying Fortress moves seeds to allowed remainders mod 8 by
                                // player count. Without RoomVarianceA: 1 player 0 to 4, 2 players
                                // 0, 1 or 5, 3 players 0, 1 or 5 to 7, 4 or more 5 to 7. With it:
                                // 1 player 0 to 2, 2 players 0 or 3 to 7, 3 or more 3 to 7.
                                // Incrementing wraps, so 7 becomes 0.
                                if (!xActiveRoom.enPropertyFlags.HasFlag(Room.RoomProperties.RoomVarianceA)) //Body exterior
                                {
                                    //Obstructions
                                    if (Program.game.dixPlayers.Count == 1)
                                    {
                                        while (xActiveRoom.iRandSeed % 8 > 4)
                                        {
                                            xActiveRoom.iRandSeed++;
                                        }
                                    }
                                    else if (Program.game.dixPlayers.Count == 2)
                                    {
                                        while (xActiveRoom.iRandSeed % 8 > 5 || (xActiveRoom.iRandSeed % 8 >= 2 && xActiveRoom.iRandSeed % 8 <= 4))
                                        {
                                            xActiveRoom.iRandSeed++;
                                        }
                                    }
                                    else if (Program.game.dixPlayers.Count == 3)
                                    {
                                        while (xActiveRoom.iRandSeed % 8 >= 2 && xActiveRoom.iRandSeed % 8 <= 4)
                                        {
                                            xActiveRoom.iRandSeed++;
                                        }
                                    }
                                    else
                                    {
                                        while (xActiveRoom.iRandSeed % 8 <= 4)
                                        {
                                            xActiveRoom.iRandSeed++;
                                        }
                                    }
                                }
                                else
                                {
                                    //Player spawns

                                    if (Program.game.dixPlayers.Count == 1)
                                    {
                                        while (xActiveRoom.iRandSeed % 8 > 2)
                                        {
                                            xActiveRoom.iRandSeed++;
                                        }
                                    }
                                    else if (Program.game.dixPlayers.Count == 2)
                                    {
                                        while (xActiveRoom.iRandSeed % 8 >= 1 && xActiveRoom.iRandSeed % 8 <= 2)
                                        {
                                            xActiveRoom.iRandSeed++;
                                        }
                                    }
                                    else
                                    {
                                        while (xActiveRoom.iRandSeed % 8 <= 2)
                                        {
                                            xActiveRoom.iRandSeed++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Floor 1 sets no traps in this block. It reshapes treasure and Normal seeds
                    // instead, and may mark one room as described below.
                    bool bBoonsAndLaddersApplied = false;

                    // The marking applies only while the _TheIshTreat flag is absent and the world
                    // stats show at least 15 floors cleared, 25 rounds played, or a highest floor
                    // of 4.
                    if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._TheIshTreat) == false)
                    {
                        if (CAS.WorldRogueLikeData.xStats.iFloorsCleared >= 15 || CAS.WorldRogueLikeData.xStats.iRoundsPlayed >= 25 || CAS.WorldRogueLikeData.iHighestFloor >= 4)
                        {
                            bBoonsAndLaddersApplied = true;
                        }
                    }

                    for (iAdded = 0; iAdded < lxRooms.Count; iAdded++)
                    {
                        Room xRoom = lxRooms[iAdded];
                        if (xRoom.enRoomType == Room.RoomTypes.TreasureRoom)
                        {
                            // Treasure rooms with remainder 0 or 1 mod 4 are moved to 2 or 3.
                            // Remainder 0 gains 2 or 3, and remainder 1 gains 1 or 2.
                            if (xRoom.iRandSeed%4 <= 1) //Boonless
                            {
                                xRoom.iRandSeed += rand.Next(2) + (2 - xRoom.iRandSeed % 4);
                            }
                        }
                        if (xRoom.enRoomType == Room.RoomTypes.Normal)
                        {
                            // With fewer than 3 players, remainder 0 gains 1 to 3. With 3 players,
                            // remainder 3 drops to 2. With 4 or more the two checks run in
                            // sequence, so 3 drops to 2 and then to 1. Resulting remainders: 1 to
                            // 3 for 1 or 2 players, 0 to 2 for 3, and 0 or 1 for 4 or more.
                            if (xRoom.iRandSeed % 4 == 0 && Program.game.dixPlayers.Count < 3) //Laddered
                            {
                                xRoom.iRandSeed += rand.Next(3) + 1;
                            }
                            if (Program.game.dixPlayers.Count >= 3 && xRoom.iRandSeed % 4 == 3)
                            {
                                xRoom.iRandSeed--;
                            }
                            if (Program.game.dixPlayers.Count >= 4 && xRoom.iRandSeed % 4 == 2)
                            {
                                xRoom.iRandSeed--;
                            }


                            // The first Normal room in list order that has no west neighbour and
                            // no starting room to its south gets seed 3 and only RoomVarianceG.
                            // Clearing bBoonsAndLaddersApplied limits this to one room. The Pillar
                            // size pass above already ran on the old seed and is not redone.
                            if (bBoonsAndLaddersApplied)
                            {
                                if (xRoom.xSouth == null || xRoom.xSouth.enRoomType != Room.RoomTypes.StartingRoom)
                                {
                                    if (xRoom.xWest == null)
                                    {
                                        bBoonsAndLaddersApplied = false;
                                        xRoom.iRandSeed = 3;
                                        xRoom.enPropertyFlags = Room.RoomProperties.None;
                                        xRoom.enPropertyFlags |= Room.RoomProperties.RoomVarianceG; //Pink!
                                    }
                                }
                            }
                        }
                    }
                }

                // Marks two Normal rooms that lack RoomVarianceA as electric. Indices are drawn
                // from 1 to Count - 1, so the starting room at index 0 is never picked. An
                // unsuitable pick steps x back and draws again.
                if (enRegion == Level.WorldRegion.MtBloom)
                {
                    int timesToMakeElectric = 2;
                    int trapsInstead = 1;
                    for (int x = 0; x < timesToMakeElectric; x++)
                    {
                        Room r = lxRooms[rand.Next(lxRooms.Count - 1)+1];
                        if (r.enRoomType != Room.RoomTypes.Normal || r.enPropertyFlags.HasFlag(Room.RoomProperties.RoomVarianceA))
                        {
                            x--;
                            continue;
                        }

                        // trapsInstead starts at 1, so only the first electric room gets traps;
                        // both rooms receive RoomVarianceA.
                        if (trapsInstead-- > 0)
                        {
                            r.bHasTraps = true;
                        }

                        r.enPropertyFlags |= Room.RoomProperties.RoomVarianceA; //Electric
                    }

                    foreach (Room xRoom in lxRooms)
                    {
                        // Rooms with an event, challenge or boss keep their seeds. Every other
                        // room is checked, start, treasure and shop included.
                        if (xRoom.enEvent != RogueLikeMode.Room.EventTypes.None || xRoom.enChallengeEncounter != RogueLikeMode.Room.ChallengeRooms.None || xRoom.enBossEncounter != RogueLikeMode.Room.BossEncounters.None)
                        {
                            continue;
                        }

                        if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA)) //Electric
                        {
                            // An electric room whose remainder mod 12 is above 1 gets fresh seeds
                            // from rand.Next(12) until the value is 0 or 1. A seed already fitting
                            // is kept unchanged, however large.
                            while (xRoom.iRandSeed % 12 > 1) //8.3% spawn rate
                            {
                                xRoom.iRandSeed = rand.Next(12);
                            }
                            continue;
                        }
                        else
                        {

                            // A non-electric room whose remainder is 0 or 1 is rerolled until it
                            // is 2 to 11, so only seeds outside the range are replaced.
                            while (xRoom.iRandSeed % 12 <= 1) //16.6% spawn rate
                            {
                                xRoom.iRandSeed = rand.Next(12);
                            }
                        }
                    }

                }

                // Time Temple floors below 9 get a corridor pair at index 4 to 7. With equal
                // chance it runs along columns, compared with X, or along rows, compared with Y.
                if (enRegion == Level.WorldRegion.TimeTemple && xSession.iCurrentFloor < 9)
                {
                    int corridorY = RogueLikeMode.randLevelLoadStuff.Next(4) + 4;

                    //Lock on boss room being isolated in corridor.
                    if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0)
                    {
                        foreach (RogueLikeMode.Room xRoom in lxRooms)
                        {
                            if (xRoom.enBossEncounter != RogueLikeMode.Room.BossEncounters.None)
                            {
                                // Column form: a boss in either corridor column shifts the pair
                                // one column away from it. Rooms in column corridorY then get
                                // RoomVarianceB, and rooms in corridorY + 1 get RoomVarianceD.
                                if (xRoom.v2Pos.X == corridorY) corridorY++;
                                else if (xRoom.v2Pos.X == corridorY + 1) corridorY--;
                            }
                        }
                        foreach (RogueLikeMode.Room xRoom in lxRooms)
                        {
                            if (xRoom.v2Pos.X == corridorY)
                            {
                                xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceB;
                            }
                            if (xRoom.v2Pos.X == corridorY+1)
                            {
                                xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceD;
                            }
                        }
                    }
                    else
                    {
                        foreach (RogueLikeMode.Room xRoom in lxRooms)
                        {
                            if (xRoom.enBossEncounter != RogueLikeMode.Room.BossEncounters.None)
                            {
                                // Row form: a boss on row corridorY + 1 pushes the pair one row
                                // further down, or two for AncientMimic. Rooms on row corridorY
                                // get RoomVarianceC, and rooms on corridorY + 1 get RoomVarianceA.
                                if (xRoom.v2Pos.Y == corridorY + 1)
                                {
                                    corridorY++;
                                    if (xRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.AncientMimic)
                                    {
                                        corridorY++;
                                    }
                                }
                            }
                        }

                        foreach (RogueLikeMode.Room xRoom in lxRooms)
                        {
                            if (xRoom.v2Pos.Y == corridorY)
                            {
                                xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceC;
                            }
                            if (xRoom.v2Pos.Y == corridorY + 1)
                            {
                                xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceA;
                            }
                        }
                    }

                    foreach (RogueLikeMode.Room xRoom in lxRooms)
                    {
                        // Each room has an even chance of RoomVarianceK. CursedPriestess then
                        // loses it, GiantThornWorm always has it, and AncientMimic has it along
                        // with its south neighbour.
                        if (RogueLikeMode.randLevelLoadStuff.Next(2) == 0)
                        {
                            xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceK; //Some abyss
                        }
                    }

                    foreach (RogueLikeMode.Room xRoom in lxRooms)
                    {
                        if (xRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.CursedPriestess)
                        {
                            xRoom.enPropertyFlags &= ~RogueLikeMode.Room.RoomProperties.RoomVarianceK;
                        }
                        else if (xRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.GiantThornWorm)
                        {
                            xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceK;
                        }
                        else if (xRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.AncientMimic) //Add a few abyss on the bottom
                        {
                            xRoom.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceK;
                            if (xRoom.xSouth != null)
                            {
                                xRoom.xSouth.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceK;
                            }
                        }
                    }

                    // At most two straight-through rooms are converted. Vertical and horizontal
                    // ones share the single counter iSkewVerticalCorridors, and the loop stops
                    // once it reaches iBonusMax.
                    int iBonusMax = 2;
                    int iSkewVerticalCorridors = 0;
                    //Required at least 2 of the Alts
                    foreach (RogueLikeMode.Room xRoom in lxRooms)
                    {
                        // A room linked only north and south, whose flags hold none of A, C, E or
                        // G, becomes RoomVarianceL and loses its traps. Its north neighbour gains
                        // G, its south neighbour gains E, and both take on or lose RoomVarianceK
                        // to match the room's former flags.
                        if (xRoom.xNorth != null && xRoom.xSouth != null && xRoom.xWest == null && xRoom.xEast == null)
                        {
                            if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceA)
                                || xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceC)
                                || xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceE)
                                || xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceG))
                            {
                                continue; //Don't want to make a colliding L shape
                            }
                            bool bConserveAbyss = xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.AllowDifficultEnemy);
                            bool bHadAbyss = xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK);
                            // The whole flag set is replaced, so gauntlet, timer and variance
                            // flags on this room are dropped. Only AllowDifficultEnemy is carried
                            // over, through bConserveAbyss.
                            xRoom.enPropertyFlags = Room.RoomProperties.RoomVarianceL; //Alt vert
                            if (bConserveAbyss)
                            {
                                xRoom.enPropertyFlags |= Room.RoomProperties.AllowDifficultEnemy;
                            }
                            xRoom.bHasTraps = false;
                            xRoom.xNorth.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceG;
                            xRoom.xSouth.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceE;

                            if (bHadAbyss)
                            {
                                xRoom.xNorth.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceK; //Some abyss
                                xRoom.xSouth.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceK; //Some abyss
                            }
                            else
                            {
                                xRoom.xNorth.enPropertyFlags &= ~RogueLikeMode.Room.RoomProperties.RoomVarianceK; //Some abyss
                                xRoom.xSouth.enPropertyFlags &= ~RogueLikeMode.Room.RoomProperties.RoomVarianceK; //Some abyss
                            }
                            iSkewVerticalCorridors++;
                        }
                        else if (xRoom.xEast != null && xRoom.xWest != null && xRoom.xNorth == null && xRoom.xSouth == null)
                        {
                            // The east-west case mirrors the vertical one with flags B, D, F and
                            // H: the west neighbour gains F and the east neighbour gains H.
                            if (xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceD)
                                || xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceB)
                                || xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceF)
                                || xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceH))
                            {
                                continue; //Don't want to make a colliding L shape
                            }
                            bool bConserveAbyss = xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.AllowDifficultEnemy);
                            bool bHadAbyss = xRoom.enPropertyFlags.HasFlag(RogueLikeMode.Room.RoomProperties.RoomVarianceK);
                            xRoom.enPropertyFlags = Room.RoomProperties.RoomVarianceL; //Alt horiz
                            if (bConserveAbyss)
                            {
                                xRoom.enPropertyFlags |= Room.RoomProperties.AllowDifficultEnemy;
                            }
                            xRoom.bHasTraps = false;
                            xRoom.xWest.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceF;
                            xRoom.xEast.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceH;
                            if (bHadAbyss)
                            {
                                xRoom.xWest.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceK; //Some abyss
                                xRoom.xEast.enPropertyFlags |= RogueLikeMode.Room.RoomProperties.RoomVarianceK; //Some abyss
                            }
                            else
                            {
                                xRoom.xWest.enPropertyFlags &= ~RogueLikeMode.Room.RoomProperties.RoomVarianceK; //Some abyss
                                xRoom.xEast.enPropertyFlags &= ~RogueLikeMode.Room.RoomProperties.RoomVarianceK; //Some abyss
                            }
                            iSkewVerticalCorridors++;
                        }

                        if (iSkewVerticalCorridors >= iBonusMax)
                        {
                            break;
                        }
                    }
                }

                
                // Recorded only after every phase has succeeded, so restarts never record an
                // encounter twice. GetBossEncounter and GetChallengeEncounter exclude these on
                // later floors. The event type is not recorded.
                xSession.lenEncounteredBosses.Add(enBossEncounter);
                xSession.lenEncounteredChallenges.Add(enChallengeEncounter);
                xSession.iFloorsWithoutShop = iFloorsWithoutShop;
                xSession.iFloorsWithoutEvents = iFloorsWithoutEvents;
                xSession.iFloorsWithoutDoubleGauntlets = iFloorsWithoutDoubleGauntlets;

                
                // Order-independent sum over all rooms of X * 27, Y * 31, seed % 10000000, and the
                // event, challenge and boss enum values times 1012, 4287 and 8870. Example: a room
                // at (5, 7) with seed 12345678 and no encounters adds 135 + 217 + 2345678 =
                // 2346030. Any change to positions, seeds or enum numbering changes the hash.
                long iCurFloorHash = 0;
                for (int iX = 0; iX < lxRooms.Count; iX++)
                {
                    iCurFloorHash += lxRooms[iX].v2Pos.X * 27;
                    iCurFloorHash += lxRooms[iX].v2Pos.Y * 31;
                    iCurFloorHash += lxRooms[iX].iRandSeed%10000000;
                    iCurFloorHash += (int)lxRooms[iX].enEvent * 1012;
                    iCurFloorHash += (int)lxRooms[iX].enChallengeEncounter * 4287;
                    iCurFloorHash += (int)lxRooms[iX].enBossEncounter * 8870;
                }
                xSession.iCurrentFloorHash = iCurFloorHash;

                if (Program.game.bUseDebugInRelease && enEventType != RogueLikeMode.Room.EventTypes.None)
                {
                    CAS.AddChatMessage("Event Room: " + enEventType);
                }
            }


            /// <summary>
            /// Picks a boss from the region's fixed pool, minus every boss already in
            /// xSession.lenEncounteredBosses, drawing with randLevelLoadStuff. An empty pool, or a
            /// region without a branch, returns VilyaElite. Example: in Halloween Forest after
            /// TerrorWeed, it returns PumpKing but still uses one draw, Next(1).
            /// </summary>
            private RogueLikeMode.Room.BossEncounters GetBossEncounter(GameSessionData.RogueLikeSession xSession)
            {
                RogueLikeMode.Room.BossEncounters enBossReturned = RogueLikeMode.Room.BossEncounters.VilyaElite;

                if (enRegion == Level.WorldRegion.PillarMountains)
                {
                    List<RogueLikeMode.Room.BossEncounters> lenValidBosses = new List<RogueLikeMode.Room.BossEncounters>();
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.BeeHive);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.Halloweed);
                    // VilyaSolo is left out of the Pillar Mountains pool while the
                    // stonecutter-materials quest is active.
                    if (Program.game.xGlobalData.WorldRelevantData.enActiveQuest != Quests.QuestCodex.QuestID._RogueLikeQuest_FindStonecutterMaterials)
                    {
                        lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.VilyaSolo);
                    }

                    foreach (RogueLikeMode.Room.BossEncounters enEncountered in xSession.lenEncounteredBosses)
                    {
                        // List.Remove drops the first match and ignores absent values. Bosses from
                        // other regions, and repeated entries in the encountered list, do no harm.
                        lenValidBosses.Remove(enEncountered);
                    }
                    if (lenValidBosses.Count > 0)
                    {
                        return lenValidBosses[randLevelLoadStuff.Next(lenValidBosses.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.EverelmeVost)
                {
                    List<RogueLikeMode.Room.BossEncounters> lenValidBosses = new List<RogueLikeMode.Room.BossEncounters>();
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.VilyaElite);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.RegularGigaSlime);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.WhiteRabbyAndFriends);

                    foreach (RogueLikeMode.Room.BossEncounters enEncountered in xSession.lenEncounteredBosses)
                    {
                        lenValidBosses.Remove(enEncountered);
                    }
                    if (lenValidBosses.Count > 0)
                    {
                        return lenValidBosses[randLevelLoadStuff.Next(lenValidBosses.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.HalloweenForest)
                {
                    List<RogueLikeMode.Room.BossEncounters> lenValidBosses = new List<RogueLikeMode.Room.BossEncounters>();
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.TerrorWeed);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.PumpKing);

                    foreach (RogueLikeMode.Room.BossEncounters enEncountered in xSession.lenEncounteredBosses)
                    {
                        lenValidBosses.Remove(enEncountered);
                    }
                    if (lenValidBosses.Count > 0)
                    {
                        return lenValidBosses[randLevelLoadStuff.Next(lenValidBosses.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.FlyingFortress)
                {
                    List<RogueLikeMode.Room.BossEncounters> lenValidBosses = new List<RogueLikeMode.Room.BossEncounters>();
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.CrystalChallenge);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.Phaseman);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.Gund4m);

                    foreach (RogueLikeMode.Room.BossEncounters enEncountered in xSession.lenEncounteredBosses)
                    {
                        lenValidBosses.Remove(enEncountered);
                    }
                    if (lenValidBosses.Count > 0)
                    {
                        return lenValidBosses[randLevelLoadStuff.Next(lenValidBosses.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.Winterland)
                {
                    List<RogueLikeMode.Room.BossEncounters> lenValidBosses = new List<RogueLikeMode.Room.BossEncounters>();
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.FrostlingYeti);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.Marino);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.ToyMachine);

                    foreach (RogueLikeMode.Room.BossEncounters enEncountered in xSession.lenEncounteredBosses)
                    {
                        lenValidBosses.Remove(enEncountered);
                    }
                    if (lenValidBosses.Count > 0)
                    {
                        return lenValidBosses[randLevelLoadStuff.Next(lenValidBosses.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.SeasonTemple)
                {
                    List<RogueLikeMode.Room.BossEncounters> lenValidBosses = new List<RogueLikeMode.Room.BossEncounters>();
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.SummerAndAutumn);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.SeasonHydras);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.WinterElder);

                    foreach (RogueLikeMode.Room.BossEncounters enEncountered in xSession.lenEncounteredBosses)
                    {
                        lenValidBosses.Remove(enEncountered);
                    }
                    if (lenValidBosses.Count > 0)
                    {
                        return lenValidBosses[randLevelLoadStuff.Next(lenValidBosses.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.MtBloom)
                {
                    List<RogueLikeMode.Room.BossEncounters> lenValidBosses = new List<RogueLikeMode.Room.BossEncounters>();
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.QueenBee);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.BlackFerrets);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.PowerFlower);

                    foreach (RogueLikeMode.Room.BossEncounters enEncountered in xSession.lenEncounteredBosses)
                    {
                        lenValidBosses.Remove(enEncountered);
                    }
                    if (lenValidBosses.Count > 0)
                    {
                        return lenValidBosses[randLevelLoadStuff.Next(lenValidBosses.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.TimeTemple)
                {
                    List<RogueLikeMode.Room.BossEncounters> lenValidBosses = new List<RogueLikeMode.Room.BossEncounters>();
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.CursedPriestess);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.GiantThornWorm);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.AncientMimic);

                    foreach (RogueLikeMode.Room.BossEncounters enEncountered in xSession.lenEncounteredBosses)
                    {
                        lenValidBosses.Remove(enEncountered);
                    }
                    if (lenValidBosses.Count > 0)
                    {
                        return lenValidBosses[randLevelLoadStuff.Next(lenValidBosses.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.Desert)
                {
                    List<RogueLikeMode.Room.BossEncounters> lenValidBosses = new List<RogueLikeMode.Room.BossEncounters>();
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.MarinoV2);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.SolGem);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.Remedi);

                    foreach (RogueLikeMode.Room.BossEncounters enEncountered in xSession.lenEncounteredBosses)
                    {
                        lenValidBosses.Remove(enEncountered);
                    }
                    if (lenValidBosses.Count > 0)
                    {
                        return lenValidBosses[randLevelLoadStuff.Next(lenValidBosses.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.GhostShip)
                {
                    List<RogueLikeMode.Room.BossEncounters> lenValidBosses = new List<RogueLikeMode.Room.BossEncounters>();
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.CptBones);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.EvilEye);
                    lenValidBosses.Add(RogueLikeMode.Room.BossEncounters.Dalbedex);

                    foreach (RogueLikeMode.Room.BossEncounters enEncountered in xSession.lenEncounteredBosses)
                    {
                        lenValidBosses.Remove(enEncountered);
                    }
                    if (lenValidBosses.Count > 0)
                    {
                        return lenValidBosses[randLevelLoadStuff.Next(lenValidBosses.Count)];
                    }
                }


                return enBossReturned;
            }

            /// <summary>
            /// Same scheme for challenges: a region pool minus xSession.lenEncounteredChallenges,
            /// picked with randLevelLoadStuff. An empty pool, or a region with no branch such as
            /// Desert or Ghost Ship, returns BlockPuzzle01.
            /// </summary>
            RogueLikeMode.Room.ChallengeRooms GetChallengeEncounter(GameSessionData.RogueLikeSession xSession)
            {
                RogueLikeMode.Room.ChallengeRooms enChallengeReturned = RogueLikeMode.Room.ChallengeRooms.BlockPuzzle01;

                if (enRegion == Level.WorldRegion.PillarMountains)
                {
                    List<RogueLikeMode.Room.ChallengeRooms> lenValidChallenges = new List<RogueLikeMode.Room.ChallengeRooms>();
                    // With Program.game.bUseDebugInRelease set, Pillar Mountains, Everelme Vost
                    // and Halloween Forest use their MK2 pools instead of the regular ones.
                    if (!Program.game.bUseDebugInRelease)
                    {
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar02);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar01);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar03);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar04);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChasePillar05);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.BlockPuzzle01);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderPillar01);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderPillar02);
                    }
                    else
                    {
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MK2_ChickenHerderF1);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MK2_PerfectGuardBee);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MK2_DontGetHitPillar);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MK2_SimonSaysGame);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MK2_ArcheryGame);
                    }

                    foreach (RogueLikeMode.Room.ChallengeRooms enEncountered in xSession.lenEncounteredChallenges)
                    {
                        lenValidChallenges.Remove(enEncountered);
                    }
                    if (lenValidChallenges.Count > 0)
                    {
                        return lenValidChallenges[randLevelLoadStuff.Next(lenValidChallenges.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.EverelmeVost)
                {
                    List<RogueLikeMode.Room.ChallengeRooms> lenValidChallenges = new List<RogueLikeMode.Room.ChallengeRooms>();
                    if (!Program.game.bUseDebugInRelease)
                    {
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderEG01);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderEG02);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.BlockPuzzle02);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.BlockPuzzle03);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseEG01);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseEG02);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.BoarDodging01);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.BoarDodging02);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseEG03);
                    }
                    else
                    {
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MK2_ChickenHerderF2);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MK2_DontGetHitBoar);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MK2_PerfectGuardBoar);
                    }

                    foreach (RogueLikeMode.Room.ChallengeRooms enEncountered in xSession.lenEncounteredChallenges)
                    {
                        lenValidChallenges.Remove(enEncountered);
                    }
                    if (lenValidChallenges.Count > 0)
                    {
                        return lenValidChallenges[randLevelLoadStuff.Next(lenValidChallenges.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.HalloweenForest)
                {
                    List<RogueLikeMode.Room.ChallengeRooms> lenValidChallenges = new List<RogueLikeMode.Room.ChallengeRooms>();
                    if (!Program.game.bUseDebugInRelease)
                    {
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.HalloweenSurvival01_GhostyAndThorns);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.HalloweenSurvival02_Bats);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.HalloweenSurvival03_BatsAndThorns);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderHalloween01);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderHalloween02);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseHalloween01);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseHalloween02);
                    }
                    else
                    {
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MK2_ChickenHerderF3);
                        lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MK2_PerfectGuardJackoLantern);
                    }

                    foreach (RogueLikeMode.Room.ChallengeRooms enEncountered in xSession.lenEncounteredChallenges)
                    {
                        lenValidChallenges.Remove(enEncountered);
                    }
                    if (lenValidChallenges.Count > 0)
                    {
                        return lenValidChallenges[randLevelLoadStuff.Next(lenValidChallenges.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.FlyingFortress)
                {
                    List<RogueLikeMode.Room.ChallengeRooms> lenValidChallenges = new List<RogueLikeMode.Room.ChallengeRooms>();
                    // PerfectGuardFlying01 is offered only when CAS.NumberOfPlayers is 1.
                    if (CAS.NumberOfPlayers == 1) lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.PerfectGuardFlying01);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.BulletHell01);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.BulletHell02);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.BulletHell03);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderFF01);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderFF02);

                    foreach (RogueLikeMode.Room.ChallengeRooms enEncountered in xSession.lenEncounteredChallenges)
                    {
                        lenValidChallenges.Remove(enEncountered);
                    }
                    if (lenValidChallenges.Count > 0)
                    {
                        return lenValidChallenges[randLevelLoadStuff.Next(lenValidChallenges.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.Winterland)
                {
                    List<RogueLikeMode.Room.ChallengeRooms> lenValidChallenges = new List<RogueLikeMode.Room.ChallengeRooms>();
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.WinterSurvival03_BombsAndTrains);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.WinterSurvival02_IceAndIceThorns);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.WinterSurvival01_IceAndWinds);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseWinter01);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseWinter02);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderWinter01);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderWinter02);

                    foreach (RogueLikeMode.Room.ChallengeRooms enEncountered in xSession.lenEncounteredChallenges)
                    {
                        lenValidChallenges.Remove(enEncountered);
                    }
                    if (lenValidChallenges.Count > 0)
                    {
                        return lenValidChallenges[randLevelLoadStuff.Next(lenValidChallenges.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.SeasonTemple)
                {
                    List<RogueLikeMode.Room.ChallengeRooms> lenValidChallenges = new List<RogueLikeMode.Room.ChallengeRooms>();
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.SeasonSurvival01_IceMaze);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.SeasonSurvival02_GreenThornsAndWind);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.SeasonSurvival03_SummerHydraFireAndThorns);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.PerfectGuardSeason01);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseSeason01);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseSeason02);

                    foreach (RogueLikeMode.Room.ChallengeRooms enEncountered in xSession.lenEncounteredChallenges)
                    {
                        lenValidChallenges.Remove(enEncountered);
                    }
                    if (lenValidChallenges.Count > 0)
                    {
                        return lenValidChallenges[randLevelLoadStuff.Next(lenValidChallenges.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.MtBloom)
                {
                    List<RogueLikeMode.Room.ChallengeRooms> lenValidChallenges = new List<RogueLikeMode.Room.ChallengeRooms>();
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival01_RedSpinsectsAndMushroom);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseMtBloom01);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MtBloomOpenChest01_SpinBarrels);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.KillInOrderMtBloom01);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival02_SurviveInTheElectricBarrel);

                    foreach (RogueLikeMode.Room.ChallengeRooms enEncountered in xSession.lenEncounteredChallenges)
                    {
                        lenValidChallenges.Remove(enEncountered);
                    }
                    if (lenValidChallenges.Count > 0)
                    {
                        return lenValidChallenges[randLevelLoadStuff.Next(lenValidChallenges.Count)];
                    }
                }
                else if (enRegion == Level.WorldRegion.TimeTemple)
                {
                    List<RogueLikeMode.Room.ChallengeRooms> lenValidChallenges = new List<RogueLikeMode.Room.ChallengeRooms>();
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.TaiMingKillAtSameTime01_Statues);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.ChickenChaseTaiMing01);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.TaiMingPerfectGuard01_MonkeyThrows);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.TaiMingSurvival02_BarrelsAndFireSpit);
                    lenValidChallenges.Add(RogueLikeMode.Room.ChallengeRooms.TaiMingSurvival01_MimicShockwaveDontGetHit);

                    foreach (RogueLikeMode.Room.ChallengeRooms enEncountered in xSession.lenEncounteredChallenges)
                    {
                        lenValidChallenges.Remove(enEncountered);
                    }
                    if (lenValidChallenges.Count > 0)
                    {
                        return lenValidChallenges[randLevelLoadStuff.Next(lenValidChallenges.Count)];
                    }
                }

                return enChallengeReturned;
            }

            /// <summary>
            /// True for the outer ring of the grid: column 0, row 0, the last column or the last
            /// row. The walk uses it to stop growing along the border.
            /// </summary>
            private bool PositionAtEdge(Point v2Pos)
            {
                if (v2Pos.X < 1 || v2Pos.Y < 1 || v2Pos.X >= iFloorWidth - 1 || v2Pos.Y >= iFloorHeight - 1)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Accepts a cell only if it lies on the grid, is empty, and has no occupied side
            /// neighbour other than v2SourcePos. Rejecting every other neighbour keeps rooms from
            /// touching, which makes the layout a tree. Example: with the parent at (4, 7), cell
            /// (4, 6) fails if (3, 6) is occupied.
            /// </summary>
            private bool ValidNewPosition(Point v2Pos, Point v2SourcePos, Room[,] aiFloor)
            {
                if (v2Pos.X < 0 || v2Pos.Y < 0 || v2Pos.X >= iFloorWidth || v2Pos.Y >= iFloorHeight)
                {
                    return false;
                }

                if (aiFloor[v2Pos.X, v2Pos.Y] != null)
                {
                    return false;
                }

                Point v2UpRoom = new Point(v2Pos.X, v2Pos.Y - 1);
                Point v2DownRoom = new Point(v2Pos.X, v2Pos.Y + 1);
                Point v2RightRoom = new Point(v2Pos.X + 1, v2Pos.Y);
                Point v2LeftRoom = new Point(v2Pos.X - 1, v2Pos.Y);

                // Only the coordinate that moved needs a range check here. The other one is in
                // range because v2Pos passed the bounds test above.
                if (v2SourcePos != v2UpRoom && v2UpRoom.Y >= 0 && aiFloor[v2UpRoom.X, v2UpRoom.Y] != null)
                {
                    return false;
                }
                if (v2SourcePos != v2DownRoom && v2DownRoom.Y < iFloorHeight && aiFloor[v2DownRoom.X, v2DownRoom.Y] != null)
                {
                    return false;
                }
                if (v2SourcePos != v2RightRoom && v2RightRoom.X < iFloorWidth && aiFloor[v2RightRoom.X, v2RightRoom.Y] != null)
                {
                    return false;
                }
                if (v2SourcePos != v2LeftRoom && v2LeftRoom.X >= 0 && aiFloor[v2LeftRoom.X, v2LeftRoom.Y] != null)
                {
                    return false;
                }

                return true;
            }

            private Point AddPoint(Point a, Point b)
            {
                return new Point(a.X + b.X, a.Y + b.Y);
            }

            /// <summary>
            /// Codes 0 to 3 map to up, right, down and left, with Y growing downward. Any other
            /// value is treated as left.
            /// </summary>
            private Point DirToPoint(int iDir)
            {
                if (iDir == 0) return new Point(0, -1);
                if (iDir == 1) return new Point(1, 0);
                if (iDir == 2) return new Point(0, 1);
                return new Point(-1, 0);
            }

            /// <summary>
            /// Uniform over the four directions using the floor's rand, not randLevelLoadStuff.
            /// </summary>
            private Point RanDir()
            {
                int iRandir = rand.Next(4);
                if (iRandir == 0) return new Point(0, -1);
                if (iRandir == 1) return new Point(1, 0);
                if (iRandir == 2) return new Point(0, 1);
                return new Point(-1, 0);
            }

            /// <summary>
            /// Picks uniformly among the given codes. With no codes it returns Point.Zero; added to
            /// the parent that gives the parent's own cell, which always fails ValidNewPosition.
            /// </summary>
            private Point RanDir(params int[] allowed)
            {
                if (allowed.Length == 0) return Point.Zero;
                int iRandir = allowed[rand.Next(allowed.Length)];
                if (iRandir == 0) return new Point(0, -1);
                if (iRandir == 1) return new Point(1, 0);
                if (iRandir == 2) return new Point(0, 1);
                return new Point(-1, 0);
            }
        }
        /// <summary>
        /// One grid cell of a floor: type, position, seed, size, flags, encounter and neighbour
        /// links, plus per-room state such as completion, grades, score and time spent.
        /// TestGeneration fills the layout fields; the visit and score fields are not touched by
        /// generation.
        /// </summary>
        public class Room
        {
            //=====Statics

            //Because deserializing Vector2s is stupid and might be sketchy between platforms?
            public class DimensionHolder
            {
                public int iMidX;
                public int iMidY;
                public int iBottom;
                public int iTop;
                public int iLeft;
                public int iRight;

                public DimensionHolder(int iMidX, int iMidY, int iBottom, int iTop, int iLeft, int iRight)
                {
                    this.iMidX = iMidX;
                    this.iMidY = iMidY;
                    this.iBottom = iBottom;
                    this.iTop = iTop;
                    this.iLeft = iLeft;
                    this.iRight = iRight;
                }
            }

            /// <summary>
            /// Reset to 0 by TestGeneration and advanced by each Room constructor, giving each room
            /// of a floor a distinct iLocalID in creation order.
            /// </summary>
            public static int iLocalIDPool = 0;

            /// <summary>
            /// Upper bounds for the per-player widening of Everelme Vost and Halloween Forest
            /// rooms.
            /// </summary>
            static public int iMaxRoomHeight = 220;
            static public int iMaxRoomWidth = 400;

            //=====

            public int iLocalID;

            public Point v2Pos;
            public RoomTypes enRoomType;

            /// <summary>
            /// Stays at its default unless Season Temple generation, a season challenge or the
            /// TaiMing monkey challenge sets it.
            /// </summary>
            public RenderMaster.PlayfieldRenderPass enSeason;

            /// <summary>
            /// Steps from the starting room, which has distance 0, along the generation tree. A
            /// boss room's parent needs at least min(1 + floor, 5).
            /// </summary>
            public int iDistanceFromStartRoom;
            public bool bCompleted;
            public bool bVisited;
            public bool bSeen;
            /// <summary>
            /// Starts as randLevelLoadStuff.Next(), between 0 and int.MaxValue - 1. Generation then
            /// moves it to specific remainders, or replaces it outright in Mt Bloom, on floor 1 and
            /// for FindBiline.
            /// </summary>
            public int iRandSeed;
            
            /// <summary>
            /// Random 300 to 399 by 140 to 204 from the constructor, unless generation sets fixed
            /// values or a region size table.
            /// </summary>
            public int iRoomWidth;
            public int iRoomHeight;

            /// <summary>
            /// Shows a timer for challenge rooms and fishing events. Under the SRankOrDie bishop
            /// challenge, Normal and Boss rooms also show one while not zoning and the
            /// OpenGatesAtEnemyClear bagman is unopened, once iParTime - iActiveTimeInRoom is under
            /// 360 and under half the par. Example: par 1000 with 700 spent leaves 300, so it
            /// shows; par 600 with 300 spent leaves 300, which is not under 300.
            /// </summary>
            public bool ShowChallengeTimer()
            {
                bool bTimed = enRoomType == Room.RoomTypes.Challenge || enEvent == Room.EventTypes.Fishing;
                if (CAS.RogueLikeSession.enBishopChallengeActive == GameSessionData.RogueLikeSession.BishopRunChallenges.SRankOrDie)
                {
                    if (enRoomType == RoomTypes.Normal || enRoomType == RoomTypes.Boss)
                    {
                        if (!Program.game.xLevelMaster.xZoningHelper.IsZoning)
                        {
                            Bagmen.OpenGatesAtEnemyClear xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>();
                            if (xBagman != null && !xBagman.bOpened)
                            {
                                int iTimeLeft = xBagman.iParTime - iActiveTimeInRoom;
                                if (iTimeLeft < 360 && iTimeLeft < xBagman.iParTime / 2)
                                {
                                    bTimed = true;
                                }
                            }
                        }
                    }
                }
                // PerfectGuardFlying01 and the DontShowChallengeTimer flag hide the timer even
                // when one of the cases above asked for it.
                if (!bTimed || this.enChallengeEncounter == ChallengeRooms.PerfectGuardFlying01 || this.enPropertyFlags.HasFlag(RoomProperties.DontShowChallengeTimer))
                {
                    return false;
                }
                return true;
            }

            public int iReservedScore;
            public GameSessionData.ArcadeGrade enRoomGrade = GameSessionData.ArcadeGrade.C;
            public GameSessionData.ArcadeGrade enArenaDamageGrade = GameSessionData.ArcadeGrade.C;
            public GameSessionData.ArcadeGrade enArenaTotalGrade = GameSessionData.ArcadeGrade.C;
            /// <summary>
            /// Compared by ShowChallengeTimer against the bagman's par time.
            /// </summary>
            public int iActiveTimeInRoom = 0;

            /// <summary>
            /// Set by the trap passes in TestGeneration. On floor 1 only the Mt Bloom electric pass
            /// sets it.
            /// </summary>
            public bool bHasTraps;


            public RogueLikeMode.Room.ChallengeRooms enChallengeEncounter;
            public RogueLikeMode.Room.BossEncounters enBossEncounter;
            public RogueLikeMode.Room.EventTypes enEvent;
            public RogueLikeMode.Room.RoomConfiguration enRoomConfiguration;

            public bool bLoodSpawned = false;

            public Rectangle recSpawnRectangle = Rectangle.Empty;
            public Rectangle recBounds = Rectangle.Empty;


            /// <summary>
            /// Bit flags from RoomProperties, added with |= and removed with &amp;= ~. Several
            /// generation steps assign the whole value instead, discarding earlier flags.
            /// </summary>
            public RoomProperties enPropertyFlags;

            /// <summary>
            /// Set in TestGeneration's final pass from the grid; null where no room is adjacent.
            /// Each link joins a room to its parent or a child.
            /// </summary>
            public Room xNorth;
            public Room xEast;
            public Room xSouth;
            public Room xWest;

            /// <summary>
            /// Draws width, height and seed, in that order, from the static randLevelLoadStuff,
            /// then takes the next local ID. Every room created shifts those draws for all later
            /// rooms.
            /// </summary>
            public Room(Random floorRan)
            {
                iRoomWidth = 300 + RogueLikeMode.randLevelLoadStuff.Next(100);
                iRoomHeight = 140 + RogueLikeMode.randLevelLoadStuff.Next(65);
                iRandSeed = RogueLikeMode.randLevelLoadStuff.Next();
                this.iLocalID = Room.iLocalIDPool++;
            }

            /// <summary>
            /// Same draws as the other constructor, also storing the grid position.
            /// </summary>
            public Room(Random floorRan, int iX, int iY)
            {
                v2Pos = new Point(iX, iY);
                iRoomWidth = 300 + RogueLikeMode.randLevelLoadStuff.Next(100);
                iRoomHeight = 140 + RogueLikeMode.randLevelLoadStuff.Next(65);
                iRandSeed = RogueLikeMode.randLevelLoadStuff.Next();
                this.iLocalID = Room.iLocalIDPool++;
            }

            /// <summary>
            /// Refuses a bet when any neighbour is a special room, that is neither Normal nor
            /// StartingRoom. Otherwise it allows one only when some neighbour is a Normal room not
            /// yet completed. bAllowed records that a special neighbour was found, and then makes
            /// the method return false.
            /// </summary>
            public bool RogueBetAllowed()
            {
                bool bAllowed = false;
                if (xNorth != null && xNorth.enRoomType != RoomTypes.Normal && xNorth.enRoomType != RoomTypes.StartingRoom)
                {
                    bAllowed = true;
                }
                if (xSouth != null && xSouth.enRoomType != RoomTypes.Normal && xSouth.enRoomType != RoomTypes.StartingRoom)
                {
                    bAllowed = true;
                }
                if (xEast != null && xEast.enRoomType != RoomTypes.Normal && xEast.enRoomType != RoomTypes.StartingRoom)
                {
                    bAllowed = true;
                }
                if (xWest != null && xWest.enRoomType != RoomTypes.Normal && xWest.enRoomType != RoomTypes.StartingRoom)
                {
                    bAllowed = true;
                }
                if (bAllowed) return false;

                //Is there an unfinished combat room to hang and propose a bet?
                if (xNorth != null && xNorth.enRoomType == RoomTypes.Normal && !xNorth.bCompleted)
                {
                    return true;
                }
                if (xSouth != null && xSouth.enRoomType == RoomTypes.Normal && !xSouth.bCompleted)
                {
                    return true;
                }
                if (xEast != null && xEast.enRoomType == RoomTypes.Normal && !xEast.bCompleted)
                {
                    return true;
                }
                if (xWest != null && xWest.enRoomType == RoomTypes.Normal && !xWest.bCompleted)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Stored as ushort. The values enter the floor hash times 8870, so renumbering changes
            /// iCurrentFloorHash. NONE and the Monkey_ names are aliases sharing existing values.
            /// </summary>
            public enum BossEncounters : ushort
            {
                None =0,

                VilyaElite = 1,
                RegularGigaSlime =2,
                WhiteRabbyAndFriends =3,

                VilyaSolo = 4,
                Halloweed = 5,
                BeeHive = 6,

                TerrorWeed =7,
                PumpKing = 8,

                LastHalloween = 9,

                CrystalChallenge = 10,
                Gund4m = 11,
                Phaseman = 12,

                Marino = 13,
                FrostlingYeti = 14,

                ToyMachine = 15,

                SummerAndAutumn = 16,
                SeasonHydras = 17,
                WinterElder = 18,

                BlackFerrets = 19,
                QueenBee = 20,
                PowerFlower =21,

                CursedPriestess = 22,
                GiantThornWorm =23,
                AncientMimic =24,

                RedGigaSlime = 25,
                MarinoV2 = 26,
                SolGem = 27,

                Remedi = 28,
                CptBones = 29,
                EvilEye = 30,
                Dalbedex = 31,
                ElmevoP2 = 32,
                ElmevoP3 = 33,

                NONE = None,
                Monkey_Priestess = CursedPriestess,
                Monkey_GiantWorms = GiantThornWorm,
            }
            /// <summary>
            /// Grouped in numeric blocks, each closed by a Last marker. Range tests such as the
            /// BulletHell01 to BulletHell03 check in TestGeneration rely on members of a block
            /// staying in order. The values also enter the floor hash times 4287.
            /// </summary>
            public enum ChallengeRooms : ushort
            {
                None = 0,

                WhiteRabby          = 1,
                ChickenChasePillar01 = 2,
                ChickenChasePillar02 = 3,
                ChickenChasePillar03 = 4,
                ChickenChasePillar04 = 5,
                ChickenChasePillar05 = 6,
                ChickenChaseEG01     = 7,
                ChickenChaseEG02 = 8,
                ChickenChaseEG03 = 9,
                ChickenChaseHalloween01 = 10,
                ChickenChaseHalloween02 = 11,
                ChickenChaseWinter01 = 12,
                ChickenChaseWinter02 = 13,
                ChickenChaseSeason01 = 14,
                ChickenChaseSeason02 = 15,
                ChickenChaseMtBloom01 = 16,
                ChickenChaseTaiMing01 = 17,

                MK2_ChickenHerderF1 = 18,
                MK2_ChickenHerderF2 = 19,
                MK2_ChickenHerderF3 = 20,

                LastChickenChase = 21,

                BlockPuzzle01        = 200,
                BlockPuzzle02       = 201,
                BlockPuzzle03       = 202,

                KillInOrderPillar01  = 400,
                KillInOrderPillar02  = 401,
                KillInOrderEG01 = 402,
                KillInOrderEG02 = 403,
                KillInOrderHalloween01 = 404,
                KillInOrderHalloween02 = 405,
                KillInOrderFF01 = 406,
                KillInOrderFF02 = 407,
                KillInOrderWinter01 = 408,
                KillInOrderWinter02 = 409,
                KillInOrderSeason01UNUSED = 410,
                KillInOrderMtBloom01 = 411,
                LastKillInOrder = 412,

                BoarDodging01        = 600,
                BoarDodging02       = 601,
                BulletHell01         = 602,
                BulletHell02         = 603,
                BulletHell03         = 604,
                HalloweenSurvival01_GhostyAndThorns = 605,
                HalloweenSurvival02_Bats = 606,
                HalloweenSurvival03_BatsAndThorns = 607,
                WinterSurvival01_IceAndWinds = 608,
                WinterSurvival02_IceAndIceThorns = 609,
                WinterSurvival03_BombsAndTrains = 610,
                SeasonSurvival01_IceMaze = 611,
                SeasonSurvival02_GreenThornsAndWind = 612,
                SeasonSurvival03_SummerHydraFireAndThorns = 613,
                MtBloomSurvival01_RedSpinsectsAndMushroom = 614,
                MtBloomSurvival02_SurviveInTheElectricBarrel = 615,
                TaiMingSurvival01_MimicShockwaveDontGetHit = 616,
                TaiMingSurvival02_BarrelsAndFireSpit = 617,

                MK2_DontGetHitBoar = 618,
                MK2_DontGetHitPillar = 619,

                LastSurvival         = 620,

                PerfectGuardFlying01 = 800,
                PerfectGuardFlying02 = 801,
                PerfectGuardSeason01 = 802,
                TaiMingPerfectGuard01_MonkeyThrows = 803,

                MK2_PerfectGuardBee         = 804,
                MK2_PerfectGuardBoar         = 805,
                MK2_PerfectGuardJackoLantern = 806,

                LastPerfectGuard     = 807,

                REMOVEDDestroyRock01_DestroyRock = 1000,

                LastDestroyRock = 1001,

                MtBloomOpenChest01_SpinBarrels = 1200,

                LastOpenChest = 1201,

                TaiMingKillAtSameTime01_Statues = 1400,

                LastKillAtSameTime = 1401,

                MK2_QuamerelSound = 1500,

                MK2_QuestionGame_WhatDropsThis = 1600,

                MK2_SimonSaysGame = 1700,

                MK2_ArcheryGame = 1800,

                Pillar_OfferingGuardians = 2000,
                Pillar_SmashTime = 2001,
                EscapeSeq = 2002,
                Julius_AndMoreJulius = 2003,
                Julius_AndJulius = 2004,
                Julius = 2005,
                Julius_Scram = 2006,
                Julius_Prisoner = 2007,
                Evergrind_Lava = 2008,
                Evergrind_SlimeJail = 2009,
                Chicken_Dinner = 2010,
                Chicken_Hop = 2011,
                MotherBrainBrigade = 2012,
                ShieldBro = 2013,
                Evergrind_DoubleTrouble = 2014,
                KeyToverGuardians = 2015,
                ForestQuest = 2016,
                BoringBossSequence = 2017,
                BoricTrials = 2018,
                BoringVsBobbery = 2019,
                CarmenSan = 2020,
                Chicken_Interrogation = 2021,
                Chicken_Kitchen = 2022,
                BogLand = 2023,
                SharpAndNasty = 2024,
                MithosisForYou = 2025,
                HoarfrostFactory = 2026,
                MantisTower = 2027,
                Chicken_Wood = 2028,
                Chicken_Whoop = 2029,
                SnailTrail = 2030,
                SnailOnASlide = 2031,
                EnclavesNest = 2032,
                Alpha = 2033,
                Gus = 2034,
                Chicken_McAwful = 2035,
                Chicken_Somehow = 2036,
                Gallery = 2037,
                Temple_MegaSeziureGoblin = 2038,
                GulanikaWins = 2039,
                PathologicalKnight = 2040,
                BigBallsToKick = 2041,
                LunaticCore = 2042,
                Lich_Capteran = 2043,
                RogersRats = 2044,
                ResonantCore = 2045,
                Taiming_Alghazanth = 2046,
                BoringBalls = 2047,
                JovianCore = 2048,
                ResonantCascade = 2049,
                Chicken_Trio = 2050,
            }
            /// <summary>
            /// Values enter the floor hash times 1012. None marks rooms without an event, which the
            /// Mt Bloom pass relies on when choosing seeds to reroll.
            /// </summary>
            public enum EventTypes : ushort
            {
                None = 0,
                Fishing = 1,
                FindCandy = 2,
                AlchemistTransmute =3,
                ShadierMerchant =4,
                BuffShrine = 5,

                //Saveble NPCs
                SaveNPC_Tannie = 6,
                SaveNPC_Pott = 7,
                SaveNPC_LittleJ = 8,
                SaveNPC_Winato = 9,
                SaveNPC_Mesido = 10,
                SaveNPC_6 = 11,
                SaveNPC_7 = 12,
                SaveNPC_8 = 13,

                Astrid_RedApple = 14,
                Chix = 15,
                BlessingShrine = 16,
                FindBiline = 17,
            }
            public enum RoomConfiguration: int
            {
                Random = 0,
            }
            /// <summary>
            /// Each member is a distinct power of two from 1 to 32768, so values combine freely,
            /// and None (0) clears all. HasFlag(None) is true for every value.
            /// </summary>
            [System.Flags]
            public enum RoomProperties : int
            {
                None = 0,
                AllowDifficultEnemy =1,
                RoomVarianceA = 2,
                RoomVarianceB = 4,
                RoomVarianceC = 8,
                RoomVarianceD = 16,
                RoomVarianceE = 32,
                RoomVarianceF = 64,
                RoomVarianceG = 128,
                RoomVarianceH = 256,
                RoomVarianceI = 512,
                RoomVarianceJ = 1024,
                RoomVarianceK = 2048,
                RoomVarianceL = 4096,
                GauntletWaves = 8192,
                GauntletContinuous = 16384,
                DontShowChallengeTimer = 32768,
            }
            /// <summary>
            /// OverWorld and OpenGatesAtEnemyClear equal Normal, so any comparison against them
            /// matches Normal rooms. The underlying type is short, which allows None to be -1.
            /// </summary>
            public enum RoomTypes : short
            {
                None = -1,
                Normal = 0,
                Boss = 1,
                Challenge =2,
                TreasureRoom =3,
                Shop =4,
                StartingRoom =5,
                Nurse =6,
                EventRoom =7,

                OverWorld = Normal,
                OpenGatesAtEnemyClear = Normal,
            }
        }

        #region CHAOS MODE
        /// <summary>
        /// One chaos-mode reward: a stat upgrade type, or Spell together with the spell it levels.
        /// Static helpers pick random plates, convert items to types and icons, and Activate
        /// applies a plate to the local player.
        /// </summary>
        public class Chaos_UpgradePlate
        {
            public Chaos_UpgradeType enType;
            public SpellCodex.SpellTypes enSpellType;
            public Chaos_UpgradePlate(Chaos_UpgradeType enType)
            {
                this.enType = enType;
            }
            public Chaos_UpgradePlate(SpellCodex.SpellTypes enSpellType)
            {
                this.enType = Chaos_UpgradeType.Spell;
                this.enSpellType = enSpellType;
            }

            /// <summary>
            /// With probability dSpellChance it returns the item at _ChaosModeUpgrade_Spell plus
            /// the spell's ushort value. Because NextDouble() is below 1, a chance of 0 never gives
            /// a spell and 1 always does. Otherwise it returns one of the six items from
            /// _ChaosModeUpgrade_HPUp, picked with randNonSynched rather than rand.
            /// </summary>
            public static ItemCodex.ItemTypes GetRandom_AsItem(Random rand, double dSpellChance)
            {
                ItemCodex.ItemTypes enPotentialReward = ItemCodex.ItemTypes._ChaosModeUpgrade_HPUp;

                if (dSpellChance > 0 && rand.NextDouble() <= dSpellChance)
                {
                    SpellCodex.SpellTypes enPlate = GetRandomSpell();

                    // The offset needs the spell items to follow SpellTypes values one to one from
                    // the _ChaosModeUpgrade_Spell base.
                    enPotentialReward = (ItemCodex.ItemTypes)((int)ItemCodex.ItemTypes._ChaosModeUpgrade_Spell + ((ushort)enPlate));
                }
                else
                {
                    enPotentialReward = (ItemCodex.ItemTypes)((int)ItemCodex.ItemTypes._ChaosModeUpgrade_HPUp + randNonSynched.Next(6));
                }

                return enPotentialReward;
            }

            /// <summary>
            /// Returns a new plate: a spell with probability dSpellChance, otherwise one of six
            /// stat types with equal odds. Here both rolls use the caller's rand.
            /// </summary>
            public static Chaos_UpgradePlate GetRandom(Random rand, double dSpellChance)
            {

                Chaos_UpgradePlate xPlate = null;

                if (dSpellChance > 0 && rand.NextDouble() <= dSpellChance)
                {
                    xPlate = new Chaos_UpgradePlate(GetRandomSpell());
                }
                else
                {
                    List<Chaos_UpgradeType> lType = new List<Chaos_UpgradeType>()
                    {
                        Chaos_UpgradeType.TalentPoints,
                        Chaos_UpgradeType.DamageUp,
                        Chaos_UpgradeType.SpeedUp,
                        Chaos_UpgradeType.EPRegUp,
                        Chaos_UpgradeType.MaxEPUp,
                        Chaos_UpgradeType.HPUp
                    };
                    xPlate = new Chaos_UpgradePlate(lType[rand.Next(lType.Count)]);
                }
                return xPlate;
            }

            /// <summary>
            /// Maps the six stat upgrade items back to their types. Any other item, spell items
            /// included, yields HPUp.
            /// </summary>
            public static Chaos_UpgradeType ItemTypeToChaosType(ItemCodex.ItemTypes enType)
            {
                Chaos_UpgradeType enChaosType = Chaos_UpgradeType.HPUp;
                if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_HPUp)
                {
                    enChaosType = Chaos_UpgradeType.HPUp;
                }
                else if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_ATKUp)
                {
                    enChaosType = Chaos_UpgradeType.DamageUp;
                }
                else if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_CSPDUp)
                {
                    enChaosType = Chaos_UpgradeType.SpeedUp;
                }
                else if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_EPRegUp)
                {
                    enChaosType = Chaos_UpgradeType.EPRegUp;
                }
                else if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_MaxEPUp)
                {
                    enChaosType = Chaos_UpgradeType.MaxEPUp;
                }
                else if (enType == ItemCodex.ItemTypes._ChaosModeUpgrade_TalentPoints)
                {
                    enChaosType = Chaos_UpgradeType.TalentPoints;
                }
                return enChaosType;
            }
            /// <summary>
            /// Loads a stat type's icon through CAS.GlobalContent. Spell and any unlisted value
            /// return null, so spell icons come from the spell description, as in Activate.
            /// </summary>
            public static Texture2D GetDisplayIcon(Chaos_UpgradeType enType)
            {
                Texture2D txDisp = null;
                if (enType == Chaos_UpgradeType.HPUp)
                {
                    txDisp = CAS.GlobalContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_tenacious");
                }
                else if (enType == Chaos_UpgradeType.DamageUp)
                {
                    txDisp = CAS.GlobalContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_adaptable");
                }
                else if (enType == Chaos_UpgradeType.SpeedUp)
                {
                    txDisp = CAS.GlobalContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/melee_fencer");
                }
                else if (enType == Chaos_UpgradeType.EPRegUp)
                {
                    txDisp = CAS.GlobalContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/general_metabolism");
                }
                else if (enType == Chaos_UpgradeType.MaxEPUp)
                {
                    txDisp = CAS.GlobalContent.Load<Texture2D>("GUI/InGameMenu/Skills/Talents/Icons/magic_intelligence");
                }
                else if (enType == Chaos_UpgradeType.TalentPoints)
                {
                    txDisp = CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/talentorb");
                }
                return txDisp;
            }
            /// <summary>
            /// Builds four candidates: the first two melee-or-magic and the first two utility
            /// spells from the session's leveled list. A group with fewer than two is topped up
            /// with distinct random spells from randNonSynched. Maxed spells are removed and one
            /// survivor is picked at random, or _Magic_Fire_Flamethrower if all four are maxed.
            /// Example: with one leveled melee spell, one random melee spell joins it.
            /// </summary>
            public static SpellCodex.SpellTypes GetRandomSpell()
            {
                // ToList copies the session list, so clearing lenPossibleSpells below leaves the
                // session data intact.
                List<SpellCodex.SpellTypes> lenPossibleSpells = Program.game.xGameSessionData.xRogueLikeSession.lenLeveledSpellsInChaosMode.ToList();
                List<SpellCodex.SpellTypes> lenMelDesired = new List<SpellCodex.SpellTypes>();
                List<SpellCodex.SpellTypes> lenUtilDesired = new List<SpellCodex.SpellTypes>();

                //Categorize
                foreach (SpellCodex.SpellTypes enType in lenPossibleSpells)
                {
                    if (SpellCodex.IsMagicSkill(enType) || SpellCodex.IsMeleeSkill(enType))
                    {
                        lenMelDesired.Add(enType);
                    }
                    else
                    {
                        lenUtilDesired.Add(enType);
                    }
                }

                // Each top-up loop repeats until a new distinct spell turns up, so it depends on
                // SpellCodex offering at least two spells of each kind.
                while (lenMelDesired.Count < 2)
                {
                    SpellCodex.SpellTypes enAdd = SpellCodex.GetRandomMeleeOrMagicSpell(randNonSynched);
                    if (lenMelDesired.Contains(enAdd) == false)
                        lenMelDesired.Add(enAdd);
                }
                while (lenUtilDesired.Count < 2)
                {
                    SpellCodex.SpellTypes enAdd = SpellCodex.GetRandomUtilitySpell(randNonSynched);
                    if (lenUtilDesired.Contains(enAdd) == false)
                        lenUtilDesired.Add(enAdd);
                }

                lenPossibleSpells.Clear();
                for (int iX = 0; iX < 2; iX++)
                {
                    lenPossibleSpells.Add(lenMelDesired[iX]);
                    lenPossibleSpells.Add(lenUtilDesired[iX]);
                }

                // iX-- after RemoveAt keeps the index on the element that slid into the removed
                // slot.
                for (int iX = 0; iX < lenPossibleSpells.Count; iX++)
                {
                    SpellDescription xSpell = SpellCodex.GetSpellDescription(lenPossibleSpells[iX]);

                    if (xSpell.IsMaxed(CAS.LocalPlayer))
                    {
                        lenPossibleSpells.RemoveAt(iX--);
                    }
                }

                if (lenPossibleSpells.Count == 0)
                {
                    return SpellCodex.SpellTypes._Magic_Fire_Flamethrower;
                }


                return lenPossibleSpells[randNonSynched.Next(lenPossibleSpells.Count)];
            }

            /// <summary>
            /// Applies a plate to CAS.LocalPlayer. It counts the plate in deniChaosModeUpgradesGot
            /// and shows an icon and label above the player with a sound and glitter. It then
            /// raises stats or levels the spell.
            /// </summary>
            public static void Activate(RogueLikeMode.Chaos_UpgradePlate xPlate, PlayerView xView)
            {
                //Track Received Upgrades
                if(CAS.RogueLikeSession.deniChaosModeUpgradesGot.ContainsKey(xPlate.enType))
                {
                    // The count is raised before the label below calls GetChaosModeUpgradeAmount.
                    CAS.RogueLikeSession.deniChaosModeUpgradesGot[xPlate.enType]++;
                }
                else
                {
                    CAS.RogueLikeSession.deniChaosModeUpgradesGot[xPlate.enType] = 1;
                }

                Texture2D txSpellSymbol;
                String s = "";
                if (xPlate.enType != RogueLikeMode.Chaos_UpgradeType.Spell)
                {
                    txSpellSymbol = RogueLikeMode.Chaos_UpgradePlate.GetDisplayIcon(xPlate.enType);

                    s = xPlate.enType.ToString();
                    if (xPlate.enType != RogueLikeMode.Chaos_UpgradeType.TalentPoints)
                    {
                        s += " Lv" + (CAS.RogueLikeSession.GetChaosModeUpgradeAmount(xPlate.enType));
                    }
                }
                else
                {
                    SpellDescription xSpell = SpellCodex.GetSpellDescription(xPlate.enSpellType);

                    txSpellSymbol = xSpell.txSmallIcon;
                    s = xSpell.sFullName;

                    // The label shows the level after this plate: current level 1 shows Lv5, level
                    // 5 shows Lv10, and anything else shows Lv1. It is read before any level-up
                    // calls at the end of the method run.
                    int iSpellLevel = 1;
                    if(CAS.LocalPlayer.xViewStats.GetSkillLevel(xPlate.enSpellType) == 1)
                    {
                        iSpellLevel = 5;
                    }
                    else if (CAS.LocalPlayer.xViewStats.GetSkillLevel(xPlate.enSpellType) == 5)
                    {
                        iSpellLevel = 10;
                    }
                    s += " Lv" + iSpellLevel;
                }

                NoticeImage xImage = Program.game._EffectMaster_AddEffect(new NoticeImage(CAS.LocalPlayer.xEntity.xTransform.v2Pos, txSpellSymbol, NoticeImage.ItemNoticeType.Immediate));
                // The icon is bound to the player's transform, so it follows the player, drawn 53
                // units above it. Its fade and finish frames are pushed 20 frames later.
                xImage.xRenderComponent.xTransform = CAS.LocalPlayer.xEntity.xTransform;
                xImage.xRenderComponent.v2OffsetRenderPos.Y = -53f;
                xImage.iFadeFrame += 20;
                xImage.iFinishFrame += 20;

                // The label text is bound to the same transform, 33 units above the player.
                Program.game._EntityMaster_AddWatcher(new Watchers.NoticeTextWatcher(
                    new StaticTextAsTexture(
                    FontManager.FontType.Bold8Spacing1,
                    Program.game.Content.Load<Texture2D>("Fonts/gradients/arcadiagoldie_bold8"),
                    s,
                    StaticTextAsTexture.TextType.Outlined,
                    new Color(84, 43, 1),
                    1,
                    1,
                    -100

                    ), CAS.LocalPlayer.xEntity.xTransform, new Vector2(0, -33)), true);
                Program.game.xSoundSystem.PlayCue("LevelUp", CAS.LocalPlayer.xEntity, false, false);
                Program.game._EffectMaster_CreateParticleExplosion(CAS.LocalPlayer.xEntity.xTransform.v2Pos + new Vector2(0, -12),
                    new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn },
                    30, 0f, 0f, 1, 2, 0.95f, 45, 8, RenderMaster.SubRenderLayer.AboveSorted);
                // Stat gains: +10 ATK and MATK, +8 attack and cast speed, +22 percent EP
                // regeneration, +15 max EP, +50 max and current HP, or +2 talent points.
                if (xPlate.enType == RogueLikeMode.Chaos_UpgradeType.DamageUp)
                {
                    CAS.LocalPlayer.xEntity.xBaseStats.iBaseATK += 10;
                    CAS.LocalPlayer.xEntity.xBaseStats.iBaseMATK += 10;
                }
                else if (xPlate.enType == RogueLikeMode.Chaos_UpgradeType.SpeedUp)
                {
                    CAS.LocalPlayer.xEntity.xBaseStats.iAttackSPD += 8;
                    CAS.LocalPlayer.xEntity.xBaseStats.iCastSPD += 8;
                }
                else if (xPlate.enType == RogueLikeMode.Chaos_UpgradeType.EPRegUp)
                {
                    CAS.LocalPlayer.xEntity.xBaseStats.iEPRegenMultiplierInPCT += 22;
                }
                else if (xPlate.enType == RogueLikeMode.Chaos_UpgradeType.MaxEPUp)
                {
                    CAS.LocalPlayer.xEntity.xBaseStats.iMaxEP += 15;
                }
                else if (xPlate.enType == RogueLikeMode.Chaos_UpgradeType.HPUp)
                {
                    CAS.LocalPlayer.xEntity.xBaseStats.iBaseMaxHP += 50;
                    CAS.LocalPlayer.xEntity.xBaseStats.iHP += 50;
                }
                else if (xPlate.enType == RogueLikeMode.Chaos_UpgradeType.TalentPoints)
                {
                    CAS.LocalPlayer.xViewStats.iTalentPoints += 2;
                }
                else if (xPlate.enType == RogueLikeMode.Chaos_UpgradeType.Spell)
                {
                    int iSkillLevel = CAS.LocalPlayer.xViewStats.GetSkillLevel(xPlate.enSpellType);
                    // Adding the spell to lenLeveledSpellsInChaosMode feeds GetRandomSpell, so a
                    // spell once received leads the candidates of later spell draws.
                    Program.game.xGameSessionData.xRogueLikeSession.lenLeveledSpellsInChaosMode.Add(xPlate.enSpellType);

                    SpellDescription xSpell = SpellCodex.GetSpellDescription(xPlate.enSpellType);

                    // At level 0 the spell is learned with one _Skill_LevelUp call and equipped in
                    // an empty quick slot if one is found. At level 1 it gets four more calls, or
                    // two for utility spells. At level 5 it gets five more. Any other current
                    // level gets no level-ups from the plate.
                    if (iSkillLevel == 0)
                    {
                        Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                        Equipment.EquipSlot enEquipPos = Program.game._Skill_LevelUp_TryFindEmptyQuickSlot();
                        if (enEquipPos != Equipment.EquipSlot.Null)
                        {
                            Program.game._Spell_Equipped(xPlate.enSpellType, enEquipPos, CAS.LocalPlayer);
                        }
                    }
                    else if (iSkillLevel == 1)
                    {
                        if (!xSpell.lenDescriptionTags.Contains(SpellDescription.DescriptionTag.Utility))
                        {
                            Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                            Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                            Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                            Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                        }
                        else
                        {
                            Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                            Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                        }
                    }
                    else if (iSkillLevel == 5)
                    {
                        Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                        Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                        Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                        Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                        Program.game._Skill_LevelUp(CAS.LocalPlayer, xPlate.enSpellType, false);
                    }
                }
            }
        }
        /// <summary>
        /// Implicit values 0 to 6 in declaration order. Spell is the only type that needs a spell
        /// alongside it.
        /// </summary>
        public enum Chaos_UpgradeType : ushort
        {
            HPUp = 0,
            DamageUp,
            SpeedUp,
            MaxEPUp,
            EPRegUp,
            TalentPoints,
            Spell
        }
        #endregion


        #region PERKS
        /// <summary>
        /// Describes a purchasable perk: its enum value, a name handle and an essence cost.
        /// lxAllPerks is the standard catalogue, rebuilt by Init. denxMoldables is a separate table
        /// filled only through AddMoldable.
        /// </summary>
        public class PerkInfo
        {
            public static List<PerkInfo> lxAllPerks = new List<PerkInfo>();
            public static Dictionary<Perks, PerkInfo> denxMoldables = new Dictionary<Perks, PerkInfo>();


            public Perks enPerk;
            public string sNameHandle;
            public int iEssenceCost;

            /// <summary>
            /// Clears and rebuilds lxAllPerks in a fixed order, ending with the two perk-slot
            /// entries. PetWhisperer appears only if its unlock flag is already set when Init runs.
            /// Init must run again after that flag changes for the list to include it.
            /// </summary>
            public static void Init()
            {
                lxAllPerks.Clear();
                lxAllPerks.Add(new PerkInfo(Perks.FiveMoreHP,5,"FiveMoreHP"));
                lxAllPerks.Add(new PerkInfo(Perks.IronSword, 10, "IronSword"));
                lxAllPerks.Add(new PerkInfo(Perks.Claymore, 10, "Claymore"));
                lxAllPerks.Add(new PerkInfo(Perks.ApprenticeRod, 10, "Wand"));
                lxAllPerks.Add(new PerkInfo(Perks.IronShield, 10, "IronShield"));
                lxAllPerks.Add(new PerkInfo(Perks.FivePcntMoreHP, 25, "FivePcntHP"));
                lxAllPerks.Add(new PerkInfo(Perks.MoreArrowDrops, 20, "MoreArrowDrops"));
                lxAllPerks.Add(new PerkInfo(Perks.MoreMaxArrows, 15, "MoreMaxArrows"));
                lxAllPerks.Add(new PerkInfo(Perks.LongerChallengeTimers, 50, "LongerChallengeTimers"));

                if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID._RogueLikeMk2_UnlockPetWhisperer))
                {
                    lxAllPerks.Add(new PerkInfo(Perks.PetWhisperer, 20, "PetWhisperer"));
                }

                lxAllPerks.Add(new PerkInfo(Perks.PerkSlot02, 50, "PerkSlot2"));
                lxAllPerks.Add(new PerkInfo(Perks.PerkSlot03, 150, "PerkSlot3"));
            }

            public PerkInfo(Perks enType, int iCost, string sNameHandle)
            {
                this.enPerk = enType;
                this.sNameHandle = sNameHandle;
                this.iEssenceCost = iCost;
            }
            /// <summary>
            /// Dictionary.Add throws ArgumentException for a perk already present, and Init does
            /// not clear this dictionary. Each perk can therefore be added only once.
            /// </summary>
            public static void AddMoldable(Perks enPerk, int iCost, string sHandle)
            {
                denxMoldables.Add(enPerk, new PerkInfo(enPerk,iCost, sHandle));
            }
        }
        /// <summary>
        /// ArrowDrops and _MaxArrows are aliases of MoreArrowDrops and MoreMaxArrows. The slot
        /// perks sit apart at 1000 and 1001.
        /// </summary>
        public enum Perks : ushort
        {
            None = 0,

            // Primary Row 1
            IronSword = 1,
            Claymore = 2,
            IronShield = 3,

            FiveMoreHP = 4,
            FivePcntMoreHP = 5,
            MoreNormalItems = 6,

            // Primary Row 2
            StartAtLvlTwo = 7,
            LongerChallengeTimers = 8,
            MoreArrowDrops = 9,
            MoreMaxArrows = 10,

            RegenAfterRooms= 11,
            MoreRegenAfterFloors= 12,

            ApprenticeRod = 13,
            PetWhisperer = 14,
            Restocker = 15,
            Sand = 16,

            ArrowDrops = MoreArrowDrops,
            _MaxArrows = MoreMaxArrows,

            PerkSlot02 = 1000,
            PerkSlot03 = 1001,
        }
        #endregion


        #region BETS
        #region RANDOM STUFF
        /// <summary>
        /// Null and Nothing are aliases of None. Floor.enActiveBet and Floor.enProposedBet hold
        /// this type.
        /// </summary>
        public enum RoomBaseBets : ushort
        {
            None = 0,

            ThirtySecClear = 1,
            NoDamageClear = 2,

            SlowPlayers = 3,

            DoubleMonsters = 4,
            DoubleDamage = 5,
            MonstersRegenerate = 6,

            Null = None,
            Nothing = None,
        }

        public enum FloorBaseBets : ushort
        {
            None = 0,

            OneExtraEliteEveryRoom = 1,
            EnemiesHaveMoreLife = 2,
            ExtraEnemiesFromAboveFloor = 3,
            TemporaryCatalystIncrease = 4,
        }

        /// <summary>
        /// One command so far, stored in a byte.
        /// </summary>
        public enum HostCommands : byte
        {
            _NewFishForAquarium = 0,
        }

        /// <summary>
        /// Special zoning codes carried in a byte alongside a zone change.
        /// </summary>
        public static class RogueLikeZoningSpecial
        {
            public const byte TicketConsumeArenaPractice = 1;
        }
        #endregion

        #region BET MODIFIERS
        /// <summary>
        /// Treats start at 100 and count up implicitly to SupportEssence at 107. Curses start at
        /// 200 and run to Curse_Hard at 209. UNDEFINED is an alias of None.
        /// </summary>
        public enum TreatsCurses : ushort
        {
            //===PLAYER BUFF
            None = 0,
            Treat_MoreTreasureRooms = 100,
            Treat_NoElites,
            Treat_BetterHealing,
            Treat_FreeTimeCrystal,
            Treat_Easy, //Always choose this difficulty
            Treat_MoreLoods,

            Treat_CheaperStores,
            SupportEssence,
            //===PLAYER DEBUFF
            Curse_MoreElites = 200,
            Curse_NoHealthOrbs,
            Curse_IceyFloors,
            Curse_DefeatedEnemiesLeaveShit,
            Curse_FireAtEdges,
            Curse_StartRoomBlind,
            Curse_RandomMushroomPatches,
            Curse_EnemiesFromHigherFloors,
            Curse_TakeDoubleDamage,
            Curse_Hard, //Always choose this difficulty

            UNDEFINED = None,
        }
        #endregion
        #endregion BETS
    }
}
