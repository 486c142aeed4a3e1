/*
 * Holds the state of one game session and, inside it, the state of an arcade run, plus per-floor
 * snapshots that can be written to and read from a binary stream. A run starts with
 * RogueLikeSession.NewSession, which resets counters and pools and, unless a seed is forced, draws
 * 25 floor seeds. Each NextFloor call then advances the floor, stores a FloorSnapshot of the
 * session and of every player in Program.game.dixPlayers, builds the floor from its seed, and
 * refreshes the normal and nice treasure pools that the random treasure methods draw from.
 * RestoreSnapshot and InsertPlayerSnapshotIntoView copy a snapshot back, and the stream reader
 * checks a version number kept in static fields so that older streams still load. The outer class
 * also owns house configuration streams keyed by byte and keeps a rolling record of spell charge
 * levels that decides when a tip is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.IO;

namespace SoG
{
    /// <summary>
    /// Session-wide state for the running game: world name, save slot, active flags, the arcade run
    /// in xRogueLikeSession, house configuration streams and the charge-level record. Most of it is
    /// public fields that other code reads and writes directly, so the methods here do not control
    /// every change to it.
    /// </summary>
    public class GameSessionData
    {
        /// <summary>
        /// Grades are written to replay streams as single bytes, so the declared order fixes their
        /// stored values: D is 0, C is 1, B is 2, A is 3, S is 4 and None is 5.
        /// </summary>
        public enum ArcadeGrade : byte
        {
            D,
            C,
            B,
            A,
            S,
            /// <summary>
            /// None comes after S in value, so a numeric comparison such as grade &gt;=
            /// ArcadeGrade.S is also true for None.
            /// </summary>
            None
        }

        #region Arcade Replays
        /// <summary>
        /// State for one arcade run. NewSession resets it and seeds the run, and NextFloor must
        /// then be called to enter each floor, starting with floor 1. The outer class creates one
        /// instance in its field initializer, so if that instance is reused, anything NewSession
        /// leaves untouched (for example xSnapShots, fScoreMultiplierInRun and dxdPetsInTown)
        /// carries over into the next run.
        /// </summary>
        public class RogueLikeSession
        {
            /// <summary>
            /// Byte-backed enum. The active value is held in enBishopChallengeActive, which
            /// NewSession sets back to None.
            /// </summary>
            public enum BishopRunChallenges : byte
            {
                None,
                NoLevels,
                AllElites,
                NoLevelsAllElites,
                AlwaysBlind,
                SRankOrDie,
                Eyes,
                Blackout,
                EnemyHP,
                GoodCurses,
                GoodPerks,
            }

            /// <summary>
            /// NewSession reads this only when bForceSeed is set. It then seeds randNonSynched and
            /// iRunSeed from this value and keeps whatever liFloorSeeds already holds, instead of
            /// generating new floor seeds.
            /// </summary>
            public ushort iSeedToForce;
            public bool bForceSeed;
            public bool bRandomizeCharacter;
            public bool bDiedThroughMenu;
            public bool bChaosMode;

            /// <summary>
            /// One seed per floor index. NewSession fills indices 0 to 24 unless the seed is
            /// forced, and NextFloor seeds floor n from liFloorSeeds[n], so floor 1 uses index 1.
            /// Index 0 is the value a later NewSession reuses as its run seed.
            /// </summary>
            public List<int> liFloorSeeds = new List<int>();

            public RogueLikeMode.Room xCurrentRoom;
            public RogueLikeMode.Floor xCurrentFloor;
            public bool bFlaggedForCheating;
            /// <summary>
            /// Starts at 1 on construction, but NewSession sets it to 0 and NextFloor increments it
            /// before using it, so the first floor entered after NewSession is floor 1.
            /// </summary>
            public int iCurrentFloor = 1;
            public bool bTreatsChanged;
            public bool bVavaniHasFled;

            /// <summary>
            /// When set, IsRoamingPetsAtMaximum uses the replay pet counters and InReplayOrPractice
            /// returns true. NewSession clears it.
            /// </summary>
            public bool bInReplay;
            public bool bLocalPlayerStartedReplay;
            public bool bQuestCompletedDuringRun;
            /// <summary>How the run ended (1 to 5, set by the portal or final fight that ends it).</summary>
            public byte byRunFinishCode;

            public bool bInArenaPractice;

            public bool bTemporaryHighScoreBlock;
            public bool bInRun;
            /// <summary>
            /// Holds one byte per player. NewSession clears it at the start of each run.
            /// </summary>
            public HashSet<byte> hbyPlayersWannaQuitReplay = new HashSet<byte>();
            /// <summary>
            /// Private so that additions made through AddRunFlag are also sent to the replay
            /// recorder. FloorSnapshot is nested inside this class, so it reads and replaces this
            /// set directly when taking and restoring snapshots, and those changes are not
            /// recorded.
            /// </summary>
            private HashSet<FlagCodex.FlagID> henRunFlags = new HashSet<FlagCodex.FlagID>();

            public bool bProtectedQuest;

            public bool bDisconnectedDuringReplay;

            /// <summary>
            /// In a replay, IsRoamingPetsAtMaximum compares these two counters instead of counting
            /// dxdPetsInTown. With 3 owned and 3 max it reports the maximum as reached.
            /// </summary>
            public int iReplayMaxPets = 0;
            public int iReplayOwnedPets = 0;

            public int iEssenceEarnedFromScoreThisRun = 0;

            public long iSavedHashBeforeTimeCrystal;
            public long iCurrentFloorHash;
            public Replay xLastRunReplay;

            public float fMultiplayerOstron;
            public BishopRunChallenges enBishopChallengeActive;
            public Quests.Quest xSavedQuest;

            public List<long> liClientsAnsweredSkipRequest = new List<long>();
            /// <summary>
            /// Maps a connection identifier to a pet amount level. When a player has no entry,
            /// IsRoamingPetsAtMaximum uses level 1.
            /// </summary>
            public Dictionary<long, byte> dibyPetAmountLevel = new Dictionary<long, byte>();

            /// <summary>
            /// Written together with the category and cooldown by SetTrunkTalkOnRoomClear.
            /// NewSession empties only this text and sMakeTrunkSayTips; the category and cooldown
            /// keep their last values.
            /// </summary>
            public string sTryTrunkTalkOnRoomClear = "";
            public string sTryTrunkTalkOnRoomClear_Category = "";
            public string sMakeTrunkSayTips = "";

            /// <summary>
            /// NextFloor stores one FloorSnapshot here per floor, keyed by floor number. NewSession
            /// does not clear it, so entries from an earlier run stay until the same floor number
            /// is entered again and overwrites them.
            /// </summary>
            public ArcadeModeRunSnapshot xSnapShots = new ArcadeModeRunSnapshot();

            /// <summary>
            /// Fills the per-floor treasure sources for floors 1 to 8, one normal list and one nice
            /// list per floor. FillTreasureListAtFloor pulls from these as each floor is entered,
            /// and the Get*FromFloors methods and GetAssociatedFloorOfItem read them. An item can
            /// appear on more than one floor: _Accessory_Ring01Red is a nice treasure on floor 1
            /// and a normal treasure on floor 2.
            /// </summary>
            public RogueLikeSession()
            {
                // Each floor has both a normal and a nice entry. FillTreasureListAtFloor only
                // checks for the normal key before it reads the nice list, so any floor added to
                // dilenSourceNormalTreasure also needs an entry in dilenSourceNiceTreasure, or the
                // lookup throws.
                this.dilenSourceNormalTreasure[1] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Shoes_Socks, ItemCodex.ItemTypes._Armor_AdventureShirt, ItemCodex.ItemTypes._Armor_AdventureVest, ItemCodex.ItemTypes._Accessory_Gloves, ItemCodex.ItemTypes._Hat_LeatherCap, ItemCodex.ItemTypes._Accessory_RabbitsFoot, ItemCodex.ItemTypes._Facegear_Blindfold, ItemCodex.ItemTypes._Hat_Mossa, ItemCodex.ItemTypes._Shoes_MountainBoots, ItemCodex.ItemTypes._Hat_Strawboater, ItemCodex.ItemTypes._Hat_SlimeHat };
                this.dilenSourceNiceTreasure[1] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._TwoHanded_Staff, ItemCodex.ItemTypes._OneHanded_IronSword, ItemCodex.ItemTypes._TwoHanded_Claymore, ItemCodex.ItemTypes._Shield_Iron, ItemCodex.ItemTypes._Accessory_Amulet01Blue, ItemCodex.ItemTypes._Hat_IronCap, ItemCodex.ItemTypes._Accessory_Ring01Red, ItemCodex.ItemTypes._Accessory_Ring01Blue, ItemCodex.ItemTypes._Accessory_Ring01Yellow };
                this.dilenSourceNormalTreasure[2] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Hat_ChickenHat, ItemCodex.ItemTypes._Accessory_VoodooDoll, ItemCodex.ItemTypes._Hat_Bandana, ItemCodex.ItemTypes._Hat_SlimeHat_Red, ItemCodex.ItemTypes._Hat_Eggshell, ItemCodex.ItemTypes._Accessory_SlimeRing, ItemCodex.ItemTypes._Hat_Ushanka, ItemCodex.ItemTypes._OneHanded_Morningstar, ItemCodex.ItemTypes._Armor_Vest, ItemCodex.ItemTypes._Accessory_Ring01Red, ItemCodex.ItemTypes._Accessory_Ring01Blue, ItemCodex.ItemTypes._Accessory_Ring01Yellow, ItemCodex.ItemTypes._Hat_Rosett_Blue, ItemCodex.ItemTypes._Hat_Rosett_Green, ItemCodex.ItemTypes._Hat_Rosett_Pink, ItemCodex.ItemTypes._Hat_Rosett_Red, ItemCodex.ItemTypes._Hat_ArchersApple };
                this.dilenSourceNiceTreasure[2] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Hat_Halo, ItemCodex.ItemTypes._Facegear_Glasses, ItemCodex.ItemTypes._Armor_ChainMail, ItemCodex.ItemTypes._Armor_RobeOfEnergy, ItemCodex.ItemTypes._OneHanded_CarrotSword, ItemCodex.ItemTypes._OneHanded_Rod, ItemCodex.ItemTypes._TwoHanded_Club, ItemCodex.ItemTypes._Shield_Barrel, ItemCodex.ItemTypes._Armor_ApprenticeRobe, ItemCodex.ItemTypes._OneHanded_Stinger, ItemCodex.ItemTypes._TwoHanded_SlimeHammer, ItemCodex.ItemTypes._Hat_Garland_BluePetals };
                this.dilenSourceNormalTreasure[3] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Shield_Crystal, ItemCodex.ItemTypes._Hat_WitchHat, ItemCodex.ItemTypes._Hat_BabyDevilHorns, ItemCodex.ItemTypes._Armor_RobeOfFocus, ItemCodex.ItemTypes._Armor_SlimeArmor, ItemCodex.ItemTypes._Accessory_Scarf, ItemCodex.ItemTypes._Facegear_Blindfold, ItemCodex.ItemTypes._Hat_PumpkinMask };
                this.dilenSourceNiceTreasure[3] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Accessory_PlasmaBracelet, ItemCodex.ItemTypes._Hat_Crown, ItemCodex.ItemTypes._Armor_Shawl, ItemCodex.ItemTypes._Hat_Garland_PurplePetals, ItemCodex.ItemTypes._TwoHanded_Lantern };
                this.dilenSourceNormalTreasure[4] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Shoes_BirdFeet, ItemCodex.ItemTypes._Shield_Crystal, ItemCodex.ItemTypes._Shoes_PhasemanBoots, ItemCodex.ItemTypes._Hat_Phaseface };
                this.dilenSourceNiceTreasure[4] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Armor_BrawlerPlate, ItemCodex.ItemTypes._Shield_Wisp, ItemCodex.ItemTypes._Accessory_PlasmaBracelet, ItemCodex.ItemTypes._OneHanded_SteelSword, ItemCodex.ItemTypes._TwoHanded_Club, ItemCodex.ItemTypes._OneHanded_LaserSword };
                this.dilenSourceNormalTreasure[5] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Armor_GoblinJacket, ItemCodex.ItemTypes._Hat_SlimeHat_Blue, ItemCodex.ItemTypes._Hat_GoblinHat, ItemCodex.ItemTypes._Shoes_Rollerblades, ItemCodex.ItemTypes._Hat_Helmet };
                this.dilenSourceNiceTreasure[5] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._TwoHanded_Icicle, ItemCodex.ItemTypes._Shield_GiftBoxShield, ItemCodex.ItemTypes._Shoes_GoblinShoes, ItemCodex.ItemTypes._TwoHanded_RedSlimeHammer };
                this.dilenSourceNormalTreasure[6] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Armor_ArmorOfAutumn, ItemCodex.ItemTypes._Accessory_IceCrystalPendant, ItemCodex.ItemTypes._Shield_WintersGuard, ItemCodex.ItemTypes._Hat_SeasonMage_Winter, ItemCodex.ItemTypes._Hat_SeasonMage_Autumn, ItemCodex.ItemTypes._Hat_SeasonMage_Summer, ItemCodex.ItemTypes._OneHanded_Scimitar, ItemCodex.ItemTypes._TwoHanded_Broadsword, ItemCodex.ItemTypes._TwoHanded_BirchBranch, ItemCodex.ItemTypes._Accessory_MagicBattery, ItemCodex.ItemTypes._Armor_BarbarianStrap };
                this.dilenSourceNiceTreasure[6] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._OneHanded_RedFlowerWhip, ItemCodex.ItemTypes._Accessory_EarringsOfBalance, ItemCodex.ItemTypes._OneHanded_AutumnSword, ItemCodex.ItemTypes._TwoHanded_WinterSpear, ItemCodex.ItemTypes._TwoHanded_SummerHammer, ItemCodex.ItemTypes._Armor_Breastplate, ItemCodex.ItemTypes._Hat_OrnateHelmet, ItemCodex.ItemTypes._Shield_Polished, ItemCodex.ItemTypes._Accessory_Ring02Blue, ItemCodex.ItemTypes._Accessory_Ring02Yellow, ItemCodex.ItemTypes._Accessory_Ring02Red, ItemCodex.ItemTypes._Accessory_RibbonBroochBlue, ItemCodex.ItemTypes._Accessory_RibbonBroochRed };
                this.dilenSourceNormalTreasure[7] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Shield_MushroomShield, ItemCodex.ItemTypes._Hat_AnglerFish, ItemCodex.ItemTypes._Hat_Mushroom, ItemCodex.ItemTypes._Facegear_SpinsectFeelers };
                this.dilenSourceNiceTreasure[7] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Shoes_CrystalPumps, ItemCodex.ItemTypes._Accessory_LarvaArmband, ItemCodex.ItemTypes._Armor_SpinsectArmor, ItemCodex.ItemTypes._Armor_LabCoat, ItemCodex.ItemTypes._OneHanded_RedLaserSword, ItemCodex.ItemTypes._Accessory_LightningGlove, ItemCodex.ItemTypes._TwoHanded_Mushroom, ItemCodex.ItemTypes._TwoHanded_LumberAxe };
                this.dilenSourceNormalTreasure[8] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._Armor_PurpleKimono, ItemCodex.ItemTypes._Hat_BananaHat, ItemCodex.ItemTypes._TwoHanded_BladeOfEchoes };
                this.dilenSourceNiceTreasure[8] = new List<ItemCodex.ItemTypes>() { ItemCodex.ItemTypes._TwoHanded_SpikedClub, ItemCodex.ItemTypes._OneHanded_AncientFan, ItemCodex.ItemTypes._OneHanded_RubyRod, ItemCodex.ItemTypes._OneHanded_BambooSword, ItemCodex.ItemTypes._TwoHanded_AngelsThirst };
            }

            /// <summary>
            /// Stores a text ID, its category and the category cooldown as one unit. This method
            /// only records them.
            /// </summary>
            public void SetTrunkTalkOnRoomClear(string sTextID, string sCategory, int iCategoryCooldown)
            {
                this.sTryTrunkTalkOnRoomClear = sTextID;
                this.sTryTrunkTalkOnRoomClear_Category = sCategory;
                this.iTryTrunkTalkOnRoomClear_CategoryCooldown = iCategoryCooldown;
            }

            /// <summary>
            /// TrophiesDisabled compares this value against a threshold from SpellVariable. It
            /// starts at 1 and NewSession does not reset it.
            /// </summary>
            public float fScoreMultiplierInRun = 1f;
            public int iTryTrunkTalkOnRoomClear_CategoryCooldown = 0;
            /// <summary>
            /// Keyed by PlayerView reference, so a lookup only matches the same view object, not an
            /// equal copy such as the PlayerView that GetPlayerSnapShot creates.
            /// </summary>
            public Dictionary<PlayerView, GameSessionData.RogueLikeSession.SavedAppearance> dxxSavedAppearances = new Dictionary<PlayerView, SavedAppearance>();
            /// <summary>
            /// Plain holder for a player's look. Every constructor argument is optional: the gender
            /// flag defaults to true, the clothing set to null and the three style items to
            /// ItemCodex.ItemTypes.Null.
            /// </summary>
            public class SavedAppearance
            {
                public SavedAppearance(bool bIsMale = true, PlayerPalette.ClothingSet xSavedClothingSet = null, ItemCodex.ItemTypes enSavedHatStyle = ItemCodex.ItemTypes.Null,
                    ItemCodex.ItemTypes enSavedFacegearStyle = ItemCodex.ItemTypes.Null, ItemCodex.ItemTypes enSavedHairStyle = ItemCodex.ItemTypes.Null)
                {
                    this.bIsMale = bIsMale;
                    this.xSavedClothingSet = xSavedClothingSet;
                    this.enSavedFacegearStyle = enSavedFacegearStyle;
                    this.enSavedHatStyle = enSavedHatStyle;
                    this.enSavedHairStyle = enSavedHairStyle;
                }
                public bool bIsMale;
                public PlayerPalette.ClothingSet xSavedClothingSet;
                public ItemCodex.ItemTypes enSavedHatStyle = ItemCodex.ItemTypes.Null;
                public ItemCodex.ItemTypes enSavedFacegearStyle = ItemCodex.ItemTypes.Null;
                public ItemCodex.ItemTypes enSavedHairStyle = ItemCodex.ItemTypes.Null;
            }

            /// <summary>
            /// NewSession empties this list at the start of each run.
            /// </summary>
            public List<FlagCodex.FlagID> lenFlagsToAddAtRunEnd = new List<FlagCodex.FlagID>();
            public HashSet<PlayerView> lxViewsConfirmedForTimeshift = new HashSet<PlayerView>();

            public FlagCodex.FlagID enBuildingInProgress;
            public Quests.QuestCodex.QuestID enQuestSavedForQuery;

            /// <summary>
            /// NewSession sets the shop and event counters to 0 and the double-gauntlet counter to
            /// 1. NextFloor adds one to the shop counter on every floor, so after the first
            /// NextFloor call iFloorsWithoutShop is 1.
            /// </summary>
            public int iFloorsWithoutShop = 1;
            public int iFloorsWithoutEvents = 1;
            public int iFloorsWithoutDoubleGauntlets = 1;

            public EnemyCodex.EnemyTypes enLatestLood = EnemyCodex.EnemyTypes.Null;

            /// <summary>
            /// NextFloor sets this from CAS.NumberOfPlayers when it reaches floor 1, unless a
            /// time-shift crystal was just used.
            /// </summary>
            public int iPlayersInRun = 1;

            public GlobalData.RogueLikePersistentData.HighScoreMetaData xCurrentRunMetaData = new GlobalData.RogueLikePersistentData.HighScoreMetaData();

            /// <summary>
            /// Outside a replay, sums this player's pets across all NPC types and compares the
            /// total with the allowed count. The allowed count is the per-level SpellVariable times
            /// the player's amount level, which defaults to 1. For example, with 3 allowed per
            /// level and level 2 the limit is 6, so 6 pets returns true. A player with no entry in
            /// dxdPetsInTown returns false.
            /// </summary>
            public bool IsRoamingPetsAtMaximum(PlayerView xView)
            {
                if (this.bInReplay)
                    return this.iReplayOwnedPets >= this.iReplayMaxPets;
                if (!this.dxdPetsInTown.ContainsKey(xView))
                    return false;
                int iPetCount = 0;
                foreach (ushort iAmount in this.dxdPetsInTown[xView].Values)
                    iPetCount += iAmount;
                byte byAmountLevel = 1;
                if (this.dibyPetAmountLevel.ContainsKey(xView.iConnectionIdentifier))
                    byAmountLevel = this.dibyPetAmountLevel[xView.iConnectionIdentifier];
                return iPetCount >= SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_AllowedPetsPerLevel) * byAmountLevel;
            }

            /// <summary>
            /// Returns 0 when the player has no pet entry at all or has none of the given type, so
            /// callers never have to check for missing keys.
            /// </summary>
            public ushort GetPetAmountOfType(PlayerView xView, NPCCodex.NPCTypes enType)
            {
                if (!this.dxdPetsInTown.ContainsKey(xView))
                    return 0;
                if (!this.dxdPetsInTown[xView].ContainsKey(enType))
                    return 0;
                return this.dxdPetsInTown[xView][enType];
            }

            /// <summary>
            /// Adding a flag that is already set leaves the set unchanged, but a recording replay
            /// is still told about the addition each time.
            /// </summary>
            public void AddRunFlag(FlagCodex.FlagID enFlag)
            {
                this.henRunFlags.Add(enFlag);
                if (CAS.RecordingReplay != null)
                    CAS.RecordingReplay.RecordRunFlagAdded(enFlag);
            }

            public bool CheckRunFlag(FlagCodex.FlagID enFlag)
            {
                return this.henRunFlags.Contains(enFlag);
            }

            /// <summary>
            /// Returns the live set, not a copy, so changes made through it bypass AddRunFlag and
            /// are not recorded in a replay.
            /// </summary>
            public HashSet<FlagCodex.FlagID> GetAllRunFlags()
            {
                return this.henRunFlags;
            }

            public bool InReplayOrPractice
            {
                get { return bInArenaPractice || bInReplay; }
            }

            /// <summary>
            /// The comparison is strict: a multiplier exactly equal to the threshold leaves
            /// trophies enabled.
            /// </summary>
            public bool TrophiesDisabled
            {
                get { return fScoreMultiplierInRun < SpellVariable.Get(SpellVariable.Handle.Misc_Treat_AchievementDisabledThreshold); }
            }

            /// <summary>
            /// Refreshes the pools for a newly entered floor. The oldest third of the normal pool
            /// is dropped and the floor's normal items are added. Then the oldest third of the nice
            /// pool is moved into the normal pool and the floor's nice items are added. Example:
            /// with 9 normal and 6 nice, 3 normal items are removed, the floor's normal items are
            /// appended, and 2 nice items move to the normal pool. Floors with no normal source
            /// list are skipped.
            /// </summary>
            public void FillTreasureListAtFloor(int iFloor)
            {
                if (!this.dilenSourceNormalTreasure.ContainsKey(iFloor))
                    return;
                List<ItemCodex.ItemTypes> lenFloorTreasure = this.dilenSourceNormalTreasure[iFloor];
                List<ItemCodex.ItemTypes> lenFloorNiceTreasure = this.dilenSourceNiceTreasure[iFloor];

                // Integer division: a pool of 9 loses 3 items and a pool of 2 loses none. Items
                // are taken from the front, where the oldest additions sit.
                int iToRemove = this.lenRandomNormalTreasure.Count / 3;
                for (int i = 0; i < iToRemove; i++)
                    this.lenRandomNormalTreasure.RemoveAt(0);

                for (int i = 0; i < lenFloorTreasure.Count; i++)
                    this.AddTreasureToList(this.lenRandomNormalTreasure, lenFloorTreasure[i]);

                // Moved items are added to the normal pool directly, not through
                // AddTreasureToList, so they are not checked against lenFoundTreasure.
                iToRemove = this.lenRandomNiceTreasure.Count / 3;
                for (int i = 0; i < iToRemove; i++)
                {
                    this.lenRandomNormalTreasure.Add(this.lenRandomNiceTreasure[0]);
                    this.lenRandomNiceTreasure.RemoveAt(0);
                }

                for (int i = 0; i < lenFloorNiceTreasure.Count; i++)
                    this.AddTreasureToList(this.lenRandomNiceTreasure, lenFloorNiceTreasure[i]);
            }

            /// <summary>
            /// Collects the normal sources for the inclusive floor range into a new list. Floors
            /// without an entry are skipped, a start floor above the end floor gives an empty list,
            /// and items listed on several floors appear once for each floor.
            /// </summary>
            public List<ItemCodex.ItemTypes> GetNormalTreasuresFromFloors(int iStartFloor, int iEndFloor)
            {
                List<ItemCodex.ItemTypes> lenTreasures = new List<ItemCodex.ItemTypes>();
                for (int j = iStartFloor; j <= iEndFloor; j++)
                {
                    if (this.dilenSourceNormalTreasure.ContainsKey(j))
                    {
                        for (int i = 0; i < this.dilenSourceNormalTreasure[j].Count; i++)
                            lenTreasures.Add(this.dilenSourceNormalTreasure[j][i]);
                    }
                }
                return lenTreasures;
            }

            /// <summary>
            /// Works the same way as GetNormalTreasuresFromFloors, but reads the nice sources.
            /// </summary>
            public List<ItemCodex.ItemTypes> GetNiceTreasuresFromFloors(int iStartFloor, int iEndFloor)
            {
                List<ItemCodex.ItemTypes> lenTreasures = new List<ItemCodex.ItemTypes>();
                for (int j = iStartFloor; j <= iEndFloor; j++)
                {
                    if (this.dilenSourceNiceTreasure.ContainsKey(j))
                    {
                        for (int i = 0; i < this.dilenSourceNiceTreasure[j].Count; i++)
                            lenTreasures.Add(this.dilenSourceNiceTreasure[j][i]);
                    }
                }
                return lenTreasures;
            }
            /// <summary>
            /// Lists the nice items before the normal ones. Duplicates are kept: for floors 1 to 2,
            /// _Accessory_Ring01Red appears twice, once from floor 1 nice and once from floor 2
            /// normal.
            /// </summary>
            public List<ItemCodex.ItemTypes> GetAllTreasuresFromFloors(int iStartFloor, int iEndFloor)
            {
                List<ItemCodex.ItemTypes> lenTreasures = new List<ItemCodex.ItemTypes>();
                List<ItemCodex.ItemTypes> lenNiceTreasures = this.GetNiceTreasuresFromFloors(iStartFloor, iEndFloor);
                List<ItemCodex.ItemTypes> lenNormalTreasures = this.GetNormalTreasuresFromFloors(iStartFloor, iEndFloor);
                foreach (ItemCodex.ItemTypes item in lenNiceTreasures)
                    lenTreasures.Add(item);
                foreach (ItemCodex.ItemTypes item in lenNormalTreasures)
                    lenTreasures.Add(item);
                return lenTreasures;
            }

            /// <summary>The treasures of the floors whose equipment raises enStat.</summary>
            public List<ItemCodex.ItemTypes> GetAllTreasuresFromFloors(int iStartFloor, int iEndFloor, EquipmentInfo.StatEnum enStat)
            {
                // Looks the item up as a weapon, then as armor, accessory, shield and shoes, and
                // uses the first info it finds. An item with no info from any of these lookups, or
                // with a change of zero or less for the stat, is dropped.
                return this.GetAllTreasuresFromFloors(iStartFloor, iEndFloor).FindAll(enItem =>
                {
                    EquipmentInfo xInfo = WeaponCodex.GetWeaponInfo(enItem) ?? EquipmentCodex.GetArmorInfo(enItem) ?? EquipmentCodex.GetAccessoryInfo(enItem) ?? EquipmentCodex.GetShieldInfo(enItem) ?? EquipmentCodex.GetShoesInfo(enItem);
                    return xInfo != null && xInfo.GetStatChange(enStat) > 0;
                });
            }

            /// <summary>
            /// Scans floors from low to high and, on each floor, checks the nice list before the
            /// normal list, so the lowest floor that lists the item wins. _Accessory_Ring01Red
            /// returns 1, not 2. Returns 0 when the item is on no floor in the range. The
            /// constructor fills only floors 1 to 8.
            /// </summary>
            public int GetAssociatedFloorOfItem(ItemCodex.ItemTypes enItem, int iStartFloor = 1, int iEndFloor = 12)
            {
                for (int i = iStartFloor; i <= iEndFloor; i++)
                {
                    if (dilenSourceNiceTreasure.ContainsKey(i))
                    {
                        for (int j = 0; j < this.dilenSourceNiceTreasure[i].Count; j++)
                        {
                            if (enItem == dilenSourceNiceTreasure[i][j])
                                return i;
                        }
                    }
                    if (dilenSourceNormalTreasure.ContainsKey(i))
                    {
                        for (int j = 0; j < this.dilenSourceNormalTreasure[i].Count; j++)
                        {
                            if (enItem == dilenSourceNormalTreasure[i][j])
                                return i;
                        }
                    }
                }

                return 0;
            }

            /// <summary>
            /// In chaos mode, returns a random chaos upgrade item and leaves the pools untouched.
            /// Otherwise it takes a random item from the normal pool, records it in
            /// lenFoundTreasure and removes it from the pool. When the pool is empty, it returns
            /// _KeyItem_RoguelikeEssence.
            /// </summary>
            public ItemCodex.ItemTypes GetRandomNormalTreasure()
            {
                if (this.bChaosMode)
                    return RogueLikeMode.Chaos_UpgradePlate.GetRandom_AsItem(RogueLikeMode.randNonSynched, 0);
                else
                {
                    if (lenRandomNormalTreasure.Count > 0)
                    {
                        // randNonSynched is seeded per player in NewSession (run seed plus the
                        // local player number), so different players can draw different items from
                        // the same pool.
                        ItemCodex.ItemTypes enItem = this.lenRandomNormalTreasure[RogueLikeMode.randNonSynched.Next(this.lenRandomNormalTreasure.Count)];
                        this.lenFoundTreasure.Add(enItem);
                        // List.Remove deletes only the first matching entry, so when the pool
                        // holds the item twice, one copy stays.
                        this.lenRandomNormalTreasure.Remove(enItem);
                        return enItem;
                    }
                }
                return ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            }

            /// <summary>
            /// Mirrors GetRandomNormalTreasure for the nice pool. In chaos mode the second argument
            /// passed to GetRandom_AsItem is 0.05 here instead of 0.
            /// </summary>
            public ItemCodex.ItemTypes GetRandomNiceTreasure()
            {
                if (this.bChaosMode)
                    return RogueLikeMode.Chaos_UpgradePlate.GetRandom_AsItem(RogueLikeMode.randNonSynched, 0.05f);
                else
                {
                    
                    if (lenRandomNiceTreasure.Count > 0)
                    {
                        ItemCodex.ItemTypes enItem = this.lenRandomNiceTreasure[RogueLikeMode.randNonSynched.Next(this.lenRandomNiceTreasure.Count)];
                        this.lenFoundTreasure.Add(enItem);
                        this.lenRandomNiceTreasure.Remove(enItem);
                        return enItem;
                    }
                }

                return ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            }

            /// <summary>
            /// Removes up to iToRemove items from the front of the list and stops early when the
            /// list runs out. Asking for 5 from a list of 2 empties it without throwing.
            /// </summary>
            private void RemoveFromList(List<ItemCodex.ItemTypes> lenList, int iToRemove)
            {
                for (int i = 0; i < iToRemove && lenList.Count > 0; i++)
                {
                    lenList.RemoveAt(0);
                }
            }

            /// <summary>
            /// Skips items that were already found this run. When an item is added to the normal
            /// pool, it is first removed from the nice pool, so the item is not left in both pools.
            /// </summary>
            private void AddTreasureToList(List<ItemCodex.ItemTypes> lenList, ItemCodex.ItemTypes enItem)
            {
                if (this.lenFoundTreasure.Contains(enItem))
                    return;
                if (lenList == this.lenRandomNormalTreasure)
                    this.lenRandomNiceTreasure.Remove(enItem);
                lenList.Add(enItem);
            }

            /// <summary>
            /// Per-floor source lists, set up by the constructor. The run pools below are filled
            /// from these.
            /// </summary>
            public Dictionary<int, List<ItemCodex.ItemTypes>> dilenSourceNormalTreasure = new Dictionary<int, List<ItemCodex.ItemTypes>>();
            public Dictionary<int, List<ItemCodex.ItemTypes>> dilenSourceNiceTreasure = new Dictionary<int, List<ItemCodex.ItemTypes>>();
            public List<PinCodex.PinType> lenFoundBadges = new List<PinCodex.PinType>();
            /// <summary>
            /// Everything drawn from either pool this run. AddTreasureToList checks this list so
            /// that a found item does not come back into a pool.
            /// </summary>
            public List<ItemCodex.ItemTypes> lenFoundTreasure = new List<ItemCodex.ItemTypes>();
            /// <summary>
            /// The run's current draw pool for normal treasures. NewSession clears it, and
            /// FillTreasureListAtFloor and PruneTreasures maintain it.
            /// </summary>
            public List<ItemCodex.ItemTypes> lenRandomNormalTreasure = new List<ItemCodex.ItemTypes>();
            public List<ItemCodex.ItemTypes> lenRandomNiceTreasure = new List<ItemCodex.ItemTypes>();
            public List<RogueLikeMode.Room.BossEncounters> lenEncounteredBosses = new List<RogueLikeMode.Room.BossEncounters>();
            public List<RogueLikeMode.Room.ChallengeRooms> lenEncounteredChallenges = new List<RogueLikeMode.Room.ChallengeRooms>();
            public List<GameSessionData.ArcadeGrade> lenFloorGrades = new List<ArcadeGrade>();

            public Quests.QuestCodex.QuestID enQuestAtRunStart;
            public int iHighScoreOnRunStart;
            public bool bHighScoreBeatMessageSaid;

            public bool bNewNPCWillAppearAfterRun;
            public int iRoomsToBeatBeforeOrganicNewNPCSpawn;
            /// <summary>
            /// NewSession clears this set at the start of each run.
            /// </summary>
            public HashSet<ItemCodex.ItemTypes> henItemsGottenDuringRun = new HashSet<ItemCodex.ItemTypes>();
            public ushort iRunSeed;

            public bool bHasTimeShiftCrystal;
            public bool bJustUsedTimeShiftCrystal;
            public bool bUsedTimeShiftCrystalOnThisFloor;

            public int iScore;
            public int iDamageTakenOnFloor;
            public float fHitsTakenOnFloor;
            public int iTotalGoldRewardFromRun;
            public int iActiveTimeForGoldBonus;
            public bool bMetBossOnFloor;

            //terrain
            public Level.WorldRegion enCurrentRegion;
            /// <summary>
            /// A fixed 20 by 20 grid. Indexes outside 0 to 19 throw.
            /// </summary>
            public RenderMaster.PlayfieldRenderPass[,] aenSeasonsOnFloor = new RenderMaster.PlayfieldRenderPass[20, 20];
            public bool bJustEnteredNewFloor;

            //House configurations
            public Dictionary<PlayerView, HashSet<ItemCodex.ItemTypes>> dxhenFishesInAquarium = new Dictionary<PlayerView, HashSet<ItemCodex.ItemTypes>>();
            /// <summary>
            /// Pet counts for each player, by NPC type. IsRoamingPetsAtMaximum and
            /// GetPetAmountOfType read it. NewSession does not clear it.
            /// </summary>
            public Dictionary<PlayerView, Dictionary<NPCCodex.NPCTypes, ushort>> dxdPetsInTown = new Dictionary<PlayerView, Dictionary<NPCCodex.NPCTypes, ushort>>();
            public List<PetEgg> lxCurrentlyHatchingEggs = new List<PetEgg>();
            public List<PetEgg> lxEggsInServerQueue = new List<PetEgg>();
            public int iLastFloorWithNurse;
            public int iRoomsWithoutNurse;
            public int iRoomsWithoutLood;
            public int iHealedFromNurse;

            public bool bJustEnteredRun;
            public List<Vector3> lv3OpenedChests = new List<Vector3>();

            public PlayerView xSavedPlayer;

            /// <summary>
            /// Enters the next floor. It increments the floor number, picks the region, snapshots
            /// the run, builds the floor from that floor's seed, resets the per-floor counters and
            /// refreshes the treasure pools. NewSession must run first so that liFloorSeeds holds a
            /// seed for the new index.
            /// </summary>
            public void NextFloor()
            {
                this.iCurrentFloor++;

                // On the first floor of a fresh run, the player count is taken and the
                // just-entered flag is set. A time-shift crystal use skips this step, so the
                // original iPlayersInRun is kept.
                if (this.iCurrentFloor == 1 && !bJustUsedTimeShiftCrystal)
                {
                    this.iPlayersInRun = CAS.NumberOfPlayers;
                    this.bJustEnteredRun = true;
                }

                // Floors 1 to 10 each map to one region. Any other floor keeps whatever region was
                // set before.
                if (this.iCurrentFloor == 1)
                    this.enCurrentRegion = Level.WorldRegion.PillarMountains;
                else if (this.iCurrentFloor == 2)
                    this.enCurrentRegion = Level.WorldRegion.EverelmeVost;
                else if (this.iCurrentFloor == 3)
                    this.enCurrentRegion = Level.WorldRegion.HalloweenForest;
                else if (this.iCurrentFloor == 4)
                    this.enCurrentRegion = Level.WorldRegion.FlyingFortress;
                else if (this.iCurrentFloor == 5)
                    this.enCurrentRegion = Level.WorldRegion.Winterland;
                else if (this.iCurrentFloor == 6)
                    this.enCurrentRegion = Level.WorldRegion.SeasonTemple;
                else if (this.iCurrentFloor == 7)
                    this.enCurrentRegion = Level.WorldRegion.MtBloom;
                else if (this.iCurrentFloor == 8)
                    this.enCurrentRegion = Level.WorldRegion.TimeTemple;
                else if (this.iCurrentFloor == 9)
                    this.enCurrentRegion = Level.WorldRegion.Desert;
                else if (this.iCurrentFloor == 10)
                    this.enCurrentRegion = Level.WorldRegion.GhostShip;

                // The snapshot is taken before the floor is generated and before the pools are
                // refilled, so it holds the state on arrival at the floor, keyed by the new floor
                // number.
                if (this.iCurrentFloor >= 1)
                {
                    this.xSnapShots.AddFloorSnapshot(this.iCurrentFloor, new ArcadeModeRunSnapshot.FloorSnapshot(this, 
                        Program.game.dixPlayers.Values.ToArray<PlayerView>()));
                }
                // A Random seeded with the same value produces the same sequence, so a floor built
                // from liFloorSeeds[n] repeats for the same run seed. The index must be below
                // liFloorSeeds.Count; with the 25 seeds NewSession makes, floor 25 would throw.
                RogueLikeMode.randLevelLoadStuff = new Random(this.liFloorSeeds[this.iCurrentFloor]);
                this.xCurrentFloor = new RogueLikeMode.Floor();
                this.xCurrentFloor.rand = RogueLikeMode.randLevelLoadStuff;
                this.xCurrentFloor.TestGeneration(10, 10, this);
                // The player starts in the first room of the generated floor's room list.
                this.xCurrentRoom = this.xCurrentFloor.lxRooms[0];
                this.bJustEnteredNewFloor = true;
                this.iDamageTakenOnFloor = 0;
                this.fHitsTakenOnFloor = 0;
                this.bMetBossOnFloor = false;
                this.iFloorsWithoutShop++;

                // Pruning runs after filling, so new floor items that the local player already
                // holds are removed straight away.
                this.FillTreasureListAtFloor(this.iCurrentFloor);
                this.PruneTreasures();
            }


            /// <summary>
            /// Removes from both pools every item type already present in the local player's
            /// inventory. RemoveAt(i--) steps the index back so the item that shifts into slot i is
            /// still checked. Only CAS.LocalPlayer's inventory is checked.
            /// </summary>
            public void PruneTreasures()
            {
                for (int i = 0; i < this.lenRandomNormalTreasure.Count; i++)
                {
                    if (CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(this.lenRandomNormalTreasure[i]))
                        this.lenRandomNormalTreasure.RemoveAt(i--);
                }
                for (int i = 0; i < this.lenRandomNiceTreasure.Count; i++)
                {
                    if (CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(this.lenRandomNiceTreasure[i]))
                        this.lenRandomNiceTreasure.RemoveAt(i--);
                }
            }

            /// <summary>
            /// Resets the run for a new start and seeds it. Besides this object, it changes shared
            /// state: the recent-skill and recent-talent lists in CAS.LocalRogueLikeData, the
            /// string flags on Program.game.xGameSessionData and the game-over reward list.
            /// </summary>
            public void NewSession()
            {
                this.henItemsGottenDuringRun.Clear();
                this.deniChaosModeUpgradesGot.Clear();
                this.lenLeveledSpellsInChaosMode.Clear();
                this.sTryTrunkTalkOnRoomClear = "";
                this.sMakeTrunkSayTips = "";

                // Moves each recently maxed skill to the front of the recent list, with later
                // entries ending up first. Example: maxed [A, B] and recent [C, A] give [A, C]
                // after A and [B, A, C] after B. The talent loop below does the same.
                for (int i = 0; i < CAS.LocalRogueLikeData.lenRecentMaxedSkills.Count; i++)
                {
                    CAS.LocalRogueLikeData.lenRecentSkills.Remove(CAS.LocalRogueLikeData.lenRecentMaxedSkills[i]);
                    CAS.LocalRogueLikeData.lenRecentSkills.Insert(0, CAS.LocalRogueLikeData.lenRecentMaxedSkills[i]);
                }
                for (int i = 0; i < CAS.LocalRogueLikeData.lenRecentMaxedTalents.Count; i++)
                {
                    CAS.LocalRogueLikeData.lenRecentTalents.Remove(CAS.LocalRogueLikeData.lenRecentMaxedTalents[i]);
                    CAS.LocalRogueLikeData.lenRecentTalents.Insert(0, CAS.LocalRogueLikeData.lenRecentMaxedTalents[i]);
                }
                CAS.LocalRogueLikeData.lenRecentMaxedSkills.Clear();
                CAS.LocalRogueLikeData.lenRecentMaxedTalents.Clear();
                SteamworksMan.xSteamData.bSearchForBannedUsers = true;

                bool bHadPreviousSeeds = false;
                ushort iPreviousSeed = 0;
                // The current high score is stored before the run, and the beat-message flag is
                // cleared.
                this.iHighScoreOnRunStart = CAS.LocalRogueLikeData.GetHighScore();
                this.bHighScoreBeatMessageSaid = false;
                // If seeds already exist, their first entry is kept so that the next run can reuse
                // it as its seed.
                if (this.liFloorSeeds.Count > 0)
                {
                    bHadPreviousSeeds = true;
                    iPreviousSeed = (ushort)this.liFloorSeeds[0];
                }

                this.xCurrentRunMetaData = new GlobalData.RogueLikePersistentData.HighScoreMetaData();
                Program.game.xGameSessionData.hsActiveStringFlags.Clear();
                Program.game.xStateMaster.xGameOverControl.lxRewardsOnGameOver.Clear();
                this.iEssenceEarnedFromScoreThisRun = 0;
                this.iFloorsWithoutEvents = 0;
                this.iFloorsWithoutShop = 0;
                this.iFloorsWithoutDoubleGauntlets = 1;
                this.iHealedFromNurse = 0;
                this.iRoomsWithoutNurse = 0;
                this.iRoomsWithoutLood = 0;
                this.enLatestLood = EnemyCodex.EnemyTypes.Null;
                this.iLastFloorWithNurse = 0;
                // Set to 0 so that the first NextFloor call produces floor 1.
                this.iCurrentFloor = 0;
                this.enCurrentRegion = Level.WorldRegion.PillarMountains;
                this.lenRandomNiceTreasure.Clear();
                this.lenRandomNormalTreasure.Clear();
                this.lenEncounteredBosses.Clear();
                this.lenEncounteredChallenges.Clear();
                this.lenFoundBadges.Clear();
                this.henRunFlags.Clear();
                this.bJustEnteredNewFloor = true;
                this.lenFoundTreasure.Clear();
                this.iScore = 0;
                this.iActiveTimeForGoldBonus = 0;
                this.iTotalGoldRewardFromRun = 0;
                this.lv3OpenedChests.Clear();
                this.lenFloorGrades.Clear();
                this.bQuestCompletedDuringRun = false;
                this.hbyPlayersWannaQuitReplay.Clear();
                this.bInArenaPractice = false;
                this.bDiedThroughMenu = false;
                this.enBishopChallengeActive = BishopRunChallenges.None;
                this.lenFlagsToAddAtRunEnd.Clear();
                this.bNewNPCWillAppearAfterRun = false;
                this.bInReplay = false;

                // Without a forced seed, the floor seeds are rebuilt from a ushort run seed. With
                // a forced seed, the existing floor seeds are kept and only the non-synced
                // generator and iRunSeed change.
                if (!this.bForceSeed)
                {
                    this.liFloorSeeds.Clear();
                    // Next(65535) gives a value from 0 to 65534. The draw always happens, which
                    // advances CAS.RandomInLogic, even when the previous seed then replaces it.
                    ushort iSeed = (ushort)CAS.RandomInLogic.Next(65535);
                    if (bHadPreviousSeeds)
                        iSeed = iPreviousSeed;
                    Random randFloorSeeds = new Random(iSeed);
                    // Adding the player number gives each player a different non-synced stream.
                    // The floor seeds come from iSeed alone, so they are the same for every
                    // player.
                    RogueLikeMode.randNonSynched = new Random(iSeed + CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                    this.iRunSeed = iSeed;
                    // 25 seeds, indices 0 to 24, limit how many floors NextFloor can enter before
                    // the index runs past the list.
                    for (int i = 0; i < 25; i++)
                        this.liFloorSeeds.Add(randFloorSeeds.Next());
                }
                else
                {
                    // In this branch the player number is not added, so every player's non-synced
                    // stream starts from the same seed.
                    RogueLikeMode.randNonSynched = new Random(this.iSeedToForce);
                    this.iRunSeed = this.iSeedToForce;
                }
            }

            /// <summary>
            /// True while rooms still have to be beaten before a new NPC can appear, or while a new
            /// NPC is already queued for after the run.
            /// </summary>
            public bool NPCSpawnOnCooldown
            {
                get { return iRoomsToBeatBeforeOrganicNewNPCSpawn > 0 || bNewNPCWillAppearAfterRun; }
            }

            /// <summary>
            /// How many of each chaos upgrade the run has collected. NewSession clears it.
            /// </summary>
            public Dictionary<RogueLikeMode.Chaos_UpgradeType, int> deniChaosModeUpgradesGot = new Dictionary<RogueLikeMode.Chaos_UpgradeType, int>();

            public List<SpellCodex.SpellTypes> lenLeveledSpellsInChaosMode = new List<SpellCodex.SpellTypes>();

            /// <summary>
            /// Returns 0 for an upgrade type that was never collected, instead of throwing.
            /// </summary>
            public int GetChaosModeUpgradeAmount(RogueLikeMode.Chaos_UpgradeType enType)
            {
                if (this.deniChaosModeUpgradesGot.ContainsKey(enType))
                    return this.deniChaosModeUpgradesGot[enType];
                return 0;
            }


            /// <summary>
            /// Holds the run's floor seeds and one FloorSnapshot per floor number, and writes them
            /// to and reads them from a binary stream. The stream starts with a version number.
            /// Readers store it in the static LoadingIteration, and the FloorSnapshot reader checks
            /// it to skip fields that older streams lack.
            /// </summary>
            public class ArcadeModeRunSnapshot
            {
                /// <summary>
                /// Static, so every instance shares it, and each read overwrites it: ReadCollection
                /// sets it, and so does each ReadPlayerSnapshot call. Readers that check it
                /// afterwards see the most recently read version.
                /// </summary>
                public static int LoadingIteration = 0;
                /// <summary>
                /// The version written at the start of each collection and each player snapshot.
                /// Readers compare LoadingIteration with 1 through 6 to decide which fields are
                /// present.
                /// </summary>
                public static int SaveFileIteration = 6;

                /// <summary>
                /// Stores the caller's list itself, not a copy, so later changes to that list show
                /// up here.
                /// </summary>
                public void SetFloorSeeds(List<int> liSeeds)
                {
                    this.liFloorSeeds = liSeeds;
                }
                public List<int> liFloorSeeds = new List<int>();
                public Dictionary<int, FloorSnapshot> dixFloorSnapshots = new Dictionary<int, FloorSnapshot>();
                /// <summary>
                /// One snapshot per floor number: a second snapshot for the same floor replaces the
                /// first.
                /// </summary>
                public void AddFloorSnapshot(int iFloor, FloorSnapshot xFloor)
                {
                    this.dixFloorSnapshots[iFloor] = xFloor;
                }

                /// <summary>
                /// Layout: int version, a byte count of seeds, each seed as an int, a byte count of
                /// snapshots, then each floor number as an int followed by its snapshot. Counts are
                /// cast to byte, so the seed and snapshot counts must stay at 255 or below to read
                /// back correctly.
                /// </summary>
                public void WriteCollection(BinaryWriter bw)
                {
                    bw.Write(SaveFileIteration);
                    bw.Write((byte)this.liFloorSeeds.Count);
                    for (int i = 0; i < this.liFloorSeeds.Count; i++)
                        bw.Write(this.liFloorSeeds[i]);

                    bw.Write((byte)this.dixFloorSnapshots.Count);
                    foreach (KeyValuePair<int, FloorSnapshot> kvPair in this.dixFloorSnapshots)
                    {
                        bw.Write(kvPair.Key);
                        kvPair.Value.WriteSnapshot(bw);
                    }
                }

                /// <summary>
                /// Reads the layout written by WriteCollection. Seeds are replaced, but existing
                /// floor snapshots are not cleared. Floors present in the stream overwrite their
                /// entries, and other floors stay as they were.
                /// </summary>
                public void ReadCollection(BinaryReader br)
                {
                    LoadingIteration = br.ReadInt32();
                    this.liFloorSeeds.Clear();
                    byte byCount = br.ReadByte();
                    for (int i = 0; i < byCount; i++)
                        this.liFloorSeeds.Add(br.ReadInt32());

                    byCount = br.ReadByte();
                    for (int i = 0; i < byCount; i++)
                    {
                        int iFloor = br.ReadInt32();
                        this.dixFloorSnapshots[iFloor] = new FloorSnapshot(br);
                    }
                }

                /// <summary>
                /// A copy of the run and of every player at the moment a floor is entered. It can
                /// be built from a live session or from a stream, written back to a stream, and
                /// restored into the session and the player views.
                /// </summary>
                public class FloorSnapshot
                {
                    public int iFloorNumber;
                    public int iScore;
                    /// <summary>
                    /// Copied from the run metadata and restored into it by RestoreSnapshot.
                    /// </summary>
                    public int iScoreChecksum;
                    public List<PlayerView> lxSavedPlayers = new List<PlayerView>();

                    public List<ItemCodex.ItemTypes> lenFoundTreasure = new List<ItemCodex.ItemTypes>();
                    public List<ItemCodex.ItemTypes> lenRandomNormalTreasure = new List<ItemCodex.ItemTypes>();
                    public List<ItemCodex.ItemTypes> lenRandomNiceTreasure = new List<ItemCodex.ItemTypes>();

                    public List<RogueLikeMode.Room.BossEncounters> lenEncounteredBosses = new List<RogueLikeMode.Room.BossEncounters>();
                    public List<RogueLikeMode.Room.ChallengeRooms> lenEncounteredChallenges = new List<RogueLikeMode.Room.ChallengeRooms>();
                    public List<GameSessionData.ArcadeGrade> lenFloorGrades = new List<ArcadeGrade>();
                    public List<FlagCodex.FlagID> lenRunFlags = new List<FlagCodex.FlagID>();

                    public int iFloorsWithoutShop = 1;
                    public int iFloorsWithoutEvents = 1;
                    public int iFloorsWithoutDoubleGauntlet = 1;

                    public int iHealedFromNurse;
                    public int iLastFloorWithNurse;
                    public int iRoomsWithoutNurse;
                    public int iRoomsWithoutLood;

                    public EnemyCodex.EnemyTypes enLatestLood = EnemyCodex.EnemyTypes.Null;

                    public List<PinCodex.PinType> lenFoundBadges = new List<PinCodex.PinType>();

                    /// <summary>
                    /// Reads the fields in the order WriteSnapshot writes them. Fields added in
                    /// later versions are read only when LoadingIteration is high enough, and
                    /// otherwise keep their defaults.
                    /// </summary>
                    public FloorSnapshot(BinaryReader br)
                    {
                        // Stored as a single byte, so floor numbers range from 0 to 255.
                        this.iFloorNumber = br.ReadByte();
                        // Version 0 streams carry no score, checksum or grades, so such a snapshot
                        // gets a single C grade and a score of 0.
                        if (LoadingIteration >= 1)
                        {
                            this.iScore = br.ReadInt32();
                            this.iScoreChecksum = br.ReadInt32();
                            
                            byte byCount = br.ReadByte();
                            for (int i = 0; i < byCount; i++)
                                this.lenFloorGrades.Add((ArcadeGrade)br.ReadByte());
                        }
                        else
                            this.lenFloorGrades.Add(ArcadeGrade.C);

                        // Each ReadPlayerSnapshot call overwrites LoadingIteration with that
                        // player's version, so the version checks below use the last player's
                        // version. They use the collection's version only when the count is 0.
                        byte byPlayers = br.ReadByte();
                        for (int i = 0; i < byPlayers; i++)
                            this.lxSavedPlayers.Add(ReadPlayerSnapshot(br));

                        byte byItemCount = br.ReadByte();
                        for (int i = 0; i < byItemCount; i++)
                            this.lenFoundTreasure.Add((ItemCodex.ItemTypes)br.ReadInt32());

                        byItemCount = br.ReadByte();
                        for (int i = 0; i < byItemCount; i++)
                            this.lenRandomNormalTreasure.Add((ItemCodex.ItemTypes)br.ReadInt32());

                        byItemCount = br.ReadByte();
                        for (int i = 0; i < byItemCount; i++)
                            this.lenRandomNiceTreasure.Add((ItemCodex.ItemTypes)br.ReadInt32());

                        byItemCount = br.ReadByte();
                        for (int i = 0; i < byItemCount; i++)
                            this.lenEncounteredBosses.Add((RogueLikeMode.Room.BossEncounters)br.ReadUInt16());

                        byItemCount = br.ReadByte();
                        for (int i = 0; i < byItemCount; i++)
                            this.lenEncounteredChallenges.Add((RogueLikeMode.Room.ChallengeRooms)br.ReadUInt16());

                        byItemCount = br.ReadByte();
                        for (int i = 0; i < byItemCount; i++)
                            this.lenRunFlags.Add((FlagCodex.FlagID)br.ReadUInt16());

                        // These counters were written as bytes, so values above 255 will have
                        // wrapped when they were saved.
                        this.iFloorsWithoutShop = br.ReadByte();
                        this.iFloorsWithoutEvents = br.ReadByte();
                        this.iHealedFromNurse = br.ReadInt32();
                        this.iLastFloorWithNurse = br.ReadByte();
                        this.iRoomsWithoutNurse = br.ReadByte();

                        // Versions 3, 4 and 5 each added one field at the end, so an older stream
                        // stops before them and the defaults stay.
                        if (LoadingIteration >= 3)
                            this.iRoomsWithoutLood = br.ReadByte();

                        if (LoadingIteration >= 4)
                            this.enLatestLood = (EnemyCodex.EnemyTypes)br.ReadInt32();

                        if (LoadingIteration >= 5)
                        {
                            byItemCount = br.ReadByte();
                            for (int i = 0; i < byItemCount; i++)
                                this.lenFoundBadges.Add((PinCodex.PinType)br.ReadUInt16());
                        }

                        
                    }

                    /// <summary>
                    /// Copies the session's score, grades, treasure pools, encounters, flags,
                    /// badges and counters, plus a detached PlayerView for each player passed in.
                    /// List fields are copied into new lists, so later changes to the session do
                    /// not alter the snapshot.
                    /// </summary>
                    public FloorSnapshot(RogueLikeSession xSession, params PlayerView[] axPlayers)
                    {

                        this.iFloorNumber = xSession.iCurrentFloor;
                        this.iScore = xSession.iScore;
                        this.iScoreChecksum = xSession.xCurrentRunMetaData.chk_scoreChecksum;
                        this.lenFloorGrades = xSession.lenFloorGrades.ToList<ArcadeGrade>();

                        for (int i = 0; i < axPlayers.Length; i++)
                            this.lxSavedPlayers.Add(GetPlayerSnapShot(axPlayers[i]));


                        for (int i = 0; i < xSession.lenFoundTreasure.Count; i++)
                            this.lenFoundTreasure.Add(xSession.lenFoundTreasure[i]);
                        for (int i = 0; i < xSession.lenRandomNormalTreasure.Count; i++)
                            this.lenRandomNormalTreasure.Add(xSession.lenRandomNormalTreasure[i]);
                        for (int i = 0; i < xSession.lenRandomNiceTreasure.Count; i++)
                            this.lenRandomNiceTreasure.Add(xSession.lenRandomNiceTreasure[i]);

                        for (int i = 0; i < xSession.lenEncounteredBosses.Count - 1; i++)
                            this.lenEncounteredBosses.Add(xSession.lenEncounteredBosses[i]);
                        for (int i = 0; i < xSession.lenEncounteredChallenges.Count - 1; i++)
                            this.lenEncounteredChallenges.Add(xSession.lenEncounteredChallenges[i]);

                        // The flag set becomes a list in the set's enumeration order. Only
                        // membership matters when RestoreSnapshot puts it back.
                        this.lenRunFlags = xSession.henRunFlags.ToList<FlagCodex.FlagID>();
                        this.lenFoundBadges = xSession.lenFoundBadges.ToList<PinCodex.PinType>();

                        this.iFloorsWithoutEvents = xSession.iFloorsWithoutEvents;
                        this.iFloorsWithoutShop = xSession.iFloorsWithoutShop;
                        this.iFloorsWithoutDoubleGauntlet = xSession.iFloorsWithoutDoubleGauntlets;

                        this.iHealedFromNurse = xSession.iHealedFromNurse;
                        this.iLastFloorWithNurse = xSession.iLastFloorWithNurse;
                        this.iRoomsWithoutNurse = xSession.iRoomsWithoutNurse;
                        this.iRoomsWithoutLood = xSession.iRoomsWithoutLood;

                        this.enLatestLood = xSession.enLatestLood;
                    }

                    /// <summary>
                    /// Builds a new PlayerView that holds only the data a floor snapshot needs.
                    /// Equipment is rebuilt from item types as new info objects, and lists and
                    /// quick slots are copied, so the snapshot shares no equipment or list objects
                    /// with the source.
                    /// </summary>
                    public static PlayerView GetPlayerSnapShot(PlayerView xSource)
                    {
                        PlayerView xSnapShot = new PlayerView();

                        xSnapShot.xViewStats.iLevel = xSource.xViewStats.iLevel;
                        xSnapShot.sNetworkNickname = xSource.sNetworkNickname;
                        xSnapShot.xEntity.byPlayerNumberOnServer = xSource.xEntity.byPlayerNumberOnServer;
                        xSnapShot.xEquipment.xClothingSet = new PlayerPalette.ClothingSet(xSource.xEquipment.xClothingSet);
                        xSnapShot.xEquipment.xHairdo = new HairdoInfo(xSource.xEquipment.xHairdo.enItemType);
                        xSnapShot.xEntity.xBaseStats.iHP = xSource.xEntity.xBaseStats.iHP;

                        xSnapShot.xViewStats.iSkillPointsSilver = xSource.xViewStats.iSkillPointsSilver;
                        xSnapShot.xViewStats.iSkillPointsGold = xSource.xViewStats.iSkillPointsGold;
                        xSnapShot.xViewStats.iTalentPoints = xSource.xViewStats.iTalentPoints;
                        xSnapShot.xViewStats.iEXP = xSource.xViewStats.iEXP;
                        xSnapShot.xViewStats.iEXPForNext = xSource.xViewStats.iEXPForNext;
                        xSnapShot.xViewStats.iEXPForPrevious = xSource.xViewStats.iEXPForPrevious;
                        // Skill levels are rebuilt by calling AddSkillLevel once per level, so a
                        // skill at level 3 gets three calls.
                        foreach (KeyValuePair<SpellCodex.SpellTypes, byte> kvPair in xSource.xViewStats._denbySkills)
                        {
                            for (int i = 0; i < kvPair.Value; i++)
                                xSnapShot.xViewStats.AddSkillLevel(kvPair.Key);
                        }
                        xSnapShot.xInventory.SetMoney(xSource.xInventory.GetMoney());
                        foreach (KeyValuePair<ItemCodex.ItemTypes, Inventory.DisplayItem> kvPair in xSource.xInventory.denxInventory)
                        {
                            xSnapShot.xInventory.SetItemAmount(kvPair.Key, kvPair.Value.iAmount);
                        }

                        //Equipment stuff
                        if (xSource.xEquipment.xAccessoryA != null)
                            xSnapShot.xEquipment.xAccessoryA = new EquipmentInfo("", xSource.xEquipment.xAccessoryA.enItemType);
                        if (xSource.xEquipment.xAccessoryB != null)
                            xSnapShot.xEquipment.xAccessoryB = new EquipmentInfo("", xSource.xEquipment.xAccessoryB.enItemType);
                        if (xSource.xEquipment.xArmor != null)
                            xSnapShot.xEquipment.xArmor = new EquipmentInfo("", xSource.xEquipment.xArmor.enItemType);
                        if (xSource.xEquipment.xFacegear != null)
                            xSnapShot.xEquipment.xFacegear = new FacegearInfo(xSource.xEquipment.xFacegear.enItemType);
                        if (xSource.xEquipment.xFacegearStyle != null)
                            xSnapShot.xEquipment.xFacegearStyle = new FacegearInfo(xSource.xEquipment.xFacegearStyle.enItemType);
                        if (xSource.xEquipment.xHat != null)
                            xSnapShot.xEquipment.xHat = new HatInfo(xSource.xEquipment.xHat.enItemType);
                        if (xSource.xEquipment.xHatStyle != null)
                            xSnapShot.xEquipment.xHatStyle = new HatInfo(xSource.xEquipment.xHatStyle.enItemType);
                        if (xSource.xEquipment.xShield != null)
                            xSnapShot.xEquipment.xShield = new EquipmentInfo("", xSource.xEquipment.xShield.enItemType);
                        if (xSource.xEquipment.xShieldStyle != null)
                            xSnapShot.xEquipment.xShieldStyle = new EquipmentInfo("", xSource.xEquipment.xShieldStyle.enItemType);
                        if (xSource.xEquipment.xShoes != null)
                            xSnapShot.xEquipment.xShoes = new EquipmentInfo("", xSource.xEquipment.xShoes.enItemType);
                        // The source's buffered weapon fills both weapon slots of the snapshot.
                        // Each one is created with the fixed OneHanded category and "blueish"
                        // argument.
                        if (xSource.xEquipment.xBufferWeapon != null)
                        {
                            xSnapShot.xEquipment.xWeapon = new WeaponInfo("", xSource.xEquipment.xBufferWeapon.enItemType, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                            xSnapShot.xEquipment.xBufferWeapon = new WeaponInfo("", xSource.xEquipment.xBufferWeapon.enItemType, WeaponInfo.WeaponCategory.OneHanded, "blueish");
                        }
                        if (xSource.xEquipment.xWeaponStyle != null)
                            xSnapShot.xEquipment.xWeaponStyle = new WeaponInfo("", xSource.xEquipment.xWeaponStyle.enItemType, WeaponInfo.WeaponCategory.OneHanded, "blueish");

                        xSnapShot.xEquipment.lenEquippedPins = xSource.xEquipment.lenEquippedPins.ToList<PinCodex.PinType>();

                        foreach (EnemyCodex.EnemyTypes enType in xSource.xJournalInfo.henCardAlbum)
                        {
                            xSnapShot.xJournalInfo.henCardAlbum.Add(enType);
                        }
                        foreach (KeyValuePair<PinCodex.PinType, float> kvPair in xSource.xEntity.denfPinVariables)
                            xSnapShot.xEntity.denfPinVariables[kvPair.Key] = kvPair.Value;

                        // Each quick slot is copied with Copy, so the snapshot gets its own slot
                        // objects.
                        xSnapShot.xEquipment.xQuickSlot1 = xSource.xEquipment.xQuickSlot1.Copy();
                        xSnapShot.xEquipment.xQuickSlot2 = xSource.xEquipment.xQuickSlot2.Copy();
                        xSnapShot.xEquipment.xQuickSlot3 = xSource.xEquipment.xQuickSlot3.Copy();
                        xSnapShot.xEquipment.xQuickSlot4 = xSource.xEquipment.xQuickSlot4.Copy();
                        xSnapShot.xEquipment.xQuickSlot5 = xSource.xEquipment.xQuickSlot5.Copy();
                        xSnapShot.xEquipment.xQuickSlot6 = xSource.xEquipment.xQuickSlot6.Copy();
                        xSnapShot.xEquipment.xQuickSlot7 = xSource.xEquipment.xQuickSlot7.Copy();
                        xSnapShot.xEquipment.xQuickSlot8 = xSource.xEquipment.xQuickSlot8.Copy();
                        xSnapShot.xEquipment.xQuickSlot9 = xSource.xEquipment.xQuickSlot9.Copy();
                        xSnapShot.xEquipment.xQuickSlot10 = xSource.xEquipment.xQuickSlot10.Copy();

                        xSnapShot.xViewStats.enPerk01 = xSource.xViewStats.enPerk01;
                        xSnapShot.xViewStats.enPerk02 = xSource.xViewStats.enPerk02;
                        xSnapShot.xViewStats.enPerk03 = xSource.xViewStats.enPerk03;

                        foreach (FlagCodex.FlagID enFlag in xSource.xJournalInfo.henPersonalFlags)
                            xSnapShot.xJournalInfo.henPersonalFlags.Add(enFlag);

                        return xSnapShot;
                    }


                    /// <summary>
                    /// Rebuilds a live player from a snapshot. It resets stats to level 1 and
                    /// reapplies each level-up, clears the equipment slots, then reapplies perks,
                    /// skills, inventory, equipment, spells, cards, flags and pin bonuses through
                    /// the game's own methods so their effects apply. HP is set last.
                    /// </summary>
                    public static void InsertPlayerSnapshotIntoView(PlayerView xSnapShot, PlayerView xView)
                    {
                        xView.xViewStats.iLevel = 1;
                        xView.xEntity.xBaseStats = new BaseStats(xView.xEntity);
                        xView.xEntity.SetBaseStats();
                        xView.xEquipment.lenActiveEquipmentEffects.Clear();
                        // Reapplies one level-up bonus per level above 1. A snapshot at level 5
                        // gets 4 calls on top of freshly created base stats.
                        for (int i = 1; i < xSnapShot.xViewStats.iLevel; i++)
                            Program.game._Player_ApplyLvUpBonus(xView);

                        // These slots are emptied before re-equipping so that leftover items do
                        // not stay in them. The style slots are not emptied here.
                        xView.xEquipment.xArmor = xView.xEquipment.xAccessoryA = xView.xEquipment.xAccessoryB = xView.xEquipment.xShoes = null;
                        xView.xEquipment.xBufferWeapon = xView.xEquipment.xWeapon = xView.xEquipment.xWeaponStyle = null;
                        xView.xEquipment.xShield = null;
                        xView.xEquipment.xHat = null;
                        xView.xEquipment.xFacegear = null;

                        xView.sNetworkNickname = xSnapShot.sNetworkNickname;
                        xView.xEquipment.xClothingSet = new PlayerPalette.ClothingSet(xSnapShot.xEquipment.xClothingSet);
                        xView.xEntity.xRenderComponent.RefreshColorShader(xView.xEquipment.xClothingSet);
                        xView.xEquipment.xHairdo = HairdoCodex.GetHairdoInfo(xSnapShot.xEquipment.xHairdo.enItemType);

                        xView.xViewStats.iSkillPointsSilver = xSnapShot.xViewStats.iSkillPointsSilver;
                        xView.xViewStats.iSkillPointsGold = xSnapShot.xViewStats.iSkillPointsGold;
                        xView.xViewStats.iTalentPoints = xSnapShot.xViewStats.iTalentPoints;
                        xView.xViewStats.iEXP = xSnapShot.xViewStats.iEXP;
                        xView.xViewStats.iEXPForNext = xSnapShot.xViewStats.iEXPForNext;
                        xView.xViewStats.iEXPForPrevious = xSnapShot.xViewStats.iEXPForPrevious;

                        xView.xViewStats.enPerk01 = xSnapShot.xViewStats.enPerk01;
                        xView.xViewStats.enPerk02 = xSnapShot.xViewStats.enPerk02;
                        xView.xViewStats.enPerk03 = xSnapShot.xViewStats.enPerk03;
                        // The three perks are activated together after they are stored.
                        Program.game._RogueLike_ActivatePerks(xView, new List<RogueLikeMode.Perks>() { xView.xViewStats.enPerk01, xView.xViewStats.enPerk02, xView.xViewStats.enPerk03 });

                        // Skills are cleared and then raised one level at a time through
                        // _Skill_LevelUp, so each level applies its effect as it would in normal
                        // play.
                        xView.xViewStats._denbySkills.Clear();
                        foreach (KeyValuePair<SpellCodex.SpellTypes, byte> kvPair in xSnapShot.xViewStats._denbySkills)
                        {
                            for (int i = 0; i < kvPair.Value; i++)
                                Program.game._Skill_LevelUp(xView, kvPair.Key, false, 1);
                        }
                        xView.xInventory.SetMoney(xSnapShot.xInventory.GetMoney());
                        // The inventory is emptied before the snapshot amounts are set, so items
                        // the player picked up after the snapshot are removed.
                        xView.xInventory.denxInventory.Clear();
                        foreach (KeyValuePair<ItemCodex.ItemTypes, Inventory.DisplayItem> kvPair in xSnapShot.xInventory.denxInventory)
                        {
                            xView.xInventory.SetItemAmount(kvPair.Key, kvPair.Value.iAmount);
                        }

                        //Equipment stuff
                        if (xSnapShot.xEquipment.xAccessoryA != null)
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xAccessoryA.enItemType, Equipment.EquipSlot.AccessoryA, xView, false);
                        if (xSnapShot.xEquipment.xAccessoryB != null)
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xAccessoryB.enItemType, Equipment.EquipSlot.AccessoryB, xView, false);
                        if (xSnapShot.xEquipment.xArmor != null)
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xArmor.enItemType, Equipment.EquipSlot.Armor, xView, false);
                        if (xSnapShot.xEquipment.xFacegear != null)
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xFacegear.enItemType, Equipment.EquipSlot.Facegear, xView, false);
                        if (xSnapShot.xEquipment.xFacegearStyle != null)
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xFacegearStyle.enItemType, Equipment.EquipSlot.FacegearStyle, xView, false);
                        if (xSnapShot.xEquipment.xHat != null)
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xHat.enItemType, Equipment.EquipSlot.Hat, xView, false);
                        if (xSnapShot.xEquipment.xHatStyle != null)
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xHatStyle.enItemType, Equipment.EquipSlot.HatStyle, xView, false);
                        if (xSnapShot.xEquipment.xShield != null)
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xShield.enItemType, Equipment.EquipSlot.Shield, xView, false);
                        if (xSnapShot.xEquipment.xShieldStyle != null)
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xShieldStyle.enItemType, Equipment.EquipSlot.ShieldStyle, xView, false);
                        if (xSnapShot.xEquipment.xShoes != null)
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xShoes.enItemType, Equipment.EquipSlot.Shoes, xView, false);
                        // The weapon is equipped from the buffered weapon slot, the same slot
                        // GetPlayerSnapShot and WritePlayerSnapshot read.
                        if (xSnapShot.xEquipment.xBufferWeapon != null)
                        {
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xBufferWeapon.enItemType, Equipment.EquipSlot.Weapon, xView, false);
                        }
                        if (xSnapShot.xEquipment.xWeaponStyle != null)
                            Program.game._Item_Equipped(xSnapShot.xEquipment.xWeaponStyle.enItemType, Equipment.EquipSlot.WeaponStyle, xView, false);

                        xView.xEquipment.lenEquippedPins = xSnapShot.xEquipment.lenEquippedPins.ToList<PinCodex.PinType>();

                        xView.xEquipment.xQuickSlot1 = xSnapShot.xEquipment.xQuickSlot1.Copy();
                        xView.xEquipment.xQuickSlot2 = xSnapShot.xEquipment.xQuickSlot2.Copy();
                        xView.xEquipment.xQuickSlot3 = xSnapShot.xEquipment.xQuickSlot3.Copy();
                        xView.xEquipment.xQuickSlot4 = xSnapShot.xEquipment.xQuickSlot4.Copy();
                        xView.xEquipment.xQuickSlot5 = xSnapShot.xEquipment.xQuickSlot5.Copy();
                        xView.xEquipment.xQuickSlot6 = xSnapShot.xEquipment.xQuickSlot6.Copy();
                        xView.xEquipment.xQuickSlot7 = xSnapShot.xEquipment.xQuickSlot7.Copy();
                        xView.xEquipment.xQuickSlot8 = xSnapShot.xEquipment.xQuickSlot8.Copy();
                        xView.xEquipment.xQuickSlot9 = xSnapShot.xEquipment.xQuickSlot9.Copy();
                        xView.xEquipment.xQuickSlot10 = xSnapShot.xEquipment.xQuickSlot10.Copy();

                        // The quick slots are assigned first, and then every slot holding a spell
                        // is equipped through _Spell_Equipped so that the spell takes effect in
                        // that slot.
                        if (xView.xEquipment.xQuickSlot1 is Equipment.SpellSlot)
                            Program.game._Spell_Equipped((xView.xEquipment.xQuickSlot1 as Equipment.SpellSlot).enSpellType, Equipment.EquipSlot.QuickSlot1, xView);
                        if (xView.xEquipment.xQuickSlot2 is Equipment.SpellSlot)
                            Program.game._Spell_Equipped((xView.xEquipment.xQuickSlot2 as Equipment.SpellSlot).enSpellType, Equipment.EquipSlot.QuickSlot2, xView);
                        if (xView.xEquipment.xQuickSlot3 is Equipment.SpellSlot)
                            Program.game._Spell_Equipped((xView.xEquipment.xQuickSlot3 as Equipment.SpellSlot).enSpellType, Equipment.EquipSlot.QuickSlot3, xView);
                        if (xView.xEquipment.xQuickSlot4 is Equipment.SpellSlot)
                            Program.game._Spell_Equipped((xView.xEquipment.xQuickSlot4 as Equipment.SpellSlot).enSpellType, Equipment.EquipSlot.QuickSlot4, xView);
                        if (xView.xEquipment.xQuickSlot5 is Equipment.SpellSlot)
                            Program.game._Spell_Equipped((xView.xEquipment.xQuickSlot5 as Equipment.SpellSlot).enSpellType, Equipment.EquipSlot.QuickSlot5, xView);
                        if (xView.xEquipment.xQuickSlot6 is Equipment.SpellSlot)
                            Program.game._Spell_Equipped((xView.xEquipment.xQuickSlot6 as Equipment.SpellSlot).enSpellType, Equipment.EquipSlot.QuickSlot6, xView);
                        if (xView.xEquipment.xQuickSlot7 is Equipment.SpellSlot)
                            Program.game._Spell_Equipped((xView.xEquipment.xQuickSlot7 as Equipment.SpellSlot).enSpellType, Equipment.EquipSlot.QuickSlot7, xView);
                        if (xView.xEquipment.xQuickSlot8 is Equipment.SpellSlot)
                            Program.game._Spell_Equipped((xView.xEquipment.xQuickSlot8 as Equipment.SpellSlot).enSpellType, Equipment.EquipSlot.QuickSlot8, xView);
                        if (xView.xEquipment.xQuickSlot9 is Equipment.SpellSlot)
                            Program.game._Spell_Equipped((xView.xEquipment.xQuickSlot9 as Equipment.SpellSlot).enSpellType, Equipment.EquipSlot.QuickSlot9, xView);
                        if (xView.xEquipment.xQuickSlot10 is Equipment.SpellSlot)
                            Program.game._Spell_Equipped((xView.xEquipment.xQuickSlot10 as Equipment.SpellSlot).enSpellType, Equipment.EquipSlot.QuickSlot10, xView);

                        // The card album is cleared, then each card goes through
                        // _Cards_AddCardBonusToPlayer so that its bonus applies again.
                        xView.xJournalInfo.henCardAlbum.Clear();
                        foreach (EnemyCodex.EnemyTypes enType in xSnapShot.xJournalInfo.henCardAlbum)
                        {
                            Program.game._Cards_AddCardBonusToPlayer(xView, enType);
                        }

                        xView.xJournalInfo.henPersonalFlags.Clear();
                        foreach (FlagCodex.FlagID enFlag in xSnapShot.xJournalInfo.henPersonalFlags)
                            xView.xJournalInfo.henPersonalFlags.Add(enFlag);

                        // Pin variables are copied, and the growth-type pins also add their stored
                        // value to the matching base stat, because the rebuilt stats do not
                        // include them.
                        xView.xEntity.denfPinVariables.Clear();
                        foreach (KeyValuePair<PinCodex.PinType, float> kvPair in xSnapShot.xEntity.denfPinVariables)
                        {
                            xView.xEntity.denfPinVariables[kvPair.Key] = kvPair.Value;

                            if (kvPair.Key == PinCodex.PinType.GrowthBadge_ATK)
                                xView.xEntity.xBaseStats.fBaseATKMultiplier += kvPair.Value;
                            else if (kvPair.Key == PinCodex.PinType.GrowthBadge_MATK)
                                xView.xEntity.xBaseStats.fBaseMATKMultiplier += kvPair.Value;
                            else if (kvPair.Key == PinCodex.PinType.GrowthBadge_MaxEP)
                            {
                                xView.xEntity.xBaseStats.iMaxEP += (int)kvPair.Value;
                                // The _ichk field grows by twice the stat's change. A stored value
                                // of 4 raises iMaxEP by 4 and _ichkBaseMaxEP by 8; the ATK and
                                // MATK pair below follows the same rule.
                                xView.xEntity.xBaseStats._ichkBaseMaxEP += (int)kvPair.Value * 2; 
                            }
                            else if (kvPair.Key == PinCodex.PinType.GrowthBadge_MaxHP)
                                xView.xEntity.xBaseStats.iBaseMaxHP += (int)kvPair.Value;
                            else if (kvPair.Key == PinCodex.PinType.ElitesIncreaseATKMATKPermanentlyButAlsoStronger)
                            {
                                xView.xEntity.xBaseStats.iBaseATK += (int)kvPair.Value;
                                xView.xEntity.xBaseStats.iBaseMATK += (int)kvPair.Value; 
                                xView.xEntity.xBaseStats._ichkBaseATK += (int)kvPair.Value * 2;
                                xView.xEntity.xBaseStats._ichkBaseMATK += (int)kvPair.Value * 2;
                            }
                            else if (kvPair.Key == PinCodex.PinType.FirstPGEachRoomRaisesMaxHP)
                                xView.xEntity.xBaseStats.iBaseMaxHP += (int)kvPair.Value;
                        }

                        // HP is set after every stat change above, and _ichkHPBalance is
                        // recomputed from it plus its random offset so that the two stay
                        // consistent.
                        xView.xEntity.xBaseStats.iHP = xSnapShot.xEntity.xBaseStats.iHP;
                        xView.xEntity.xBaseStats._ichkHPBalance = xView.xEntity.xBaseStats.iHP + xView.xEntity.xBaseStats._ichkHPBalanceRandomAdd;
                    }
                    /// <summary>
                    /// Copies the snapshot back into the run and into the matching live players.
                    /// Lists are assigned as new copies, so the snapshot stays unchanged and can be
                    /// restored again. The score checksum is written to
                    /// Program.game.xGameSessionData.xRogueLikeSession, not to xSession.
                    /// </summary>
                    public void RestoreSnapshot(RogueLikeSession xSession)
                    {
                        xSession.iScore = this.iScore;
                        Program.game.xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.chk_scoreChecksum = this.iScoreChecksum;

                        CAS.LocalPlayer.xGUIStuff.iDisplayScore = xSession.iScore;
                        xSession.lenFloorGrades = this.lenFloorGrades.ToList<ArcadeGrade>();
                        for (int i = 0; i < this.lxSavedPlayers.Count; i++)
                        {
                            // Saved players are matched to live views by player number. A saved
                            // player with no live view is skipped.
                            PlayerView xView = Program.game._Player_GetPlayerViewByNumber(this.lxSavedPlayers[i].xEntity.byPlayerNumberOnServer, true);
                            if (xView != null)
                                FloorSnapshot.InsertPlayerSnapshotIntoView(this.lxSavedPlayers[i], xView);
                        }

                        // ToList gives the session its own lists, so drawing treasure after a
                        // restore does not change the snapshot.
                        xSession.lenFoundTreasure = this.lenFoundTreasure.ToList<ItemCodex.ItemTypes>();
                        xSession.lenRandomNormalTreasure = this.lenRandomNormalTreasure.ToList<ItemCodex.ItemTypes>();
                        xSession.lenRandomNiceTreasure = this.lenRandomNiceTreasure.ToList<ItemCodex.ItemTypes>();

                        xSession.lenEncounteredBosses = this.lenEncounteredBosses.ToList<RogueLikeMode.Room.BossEncounters>();
                        xSession.lenEncounteredChallenges = this.lenEncounteredChallenges.ToList<RogueLikeMode.Room.ChallengeRooms>();

                        xSession.lenFoundBadges = this.lenFoundBadges.ToList<PinCodex.PinType>();

                        xSession.henRunFlags.Clear();
                        foreach (FlagCodex.FlagID enFlags in this.lenRunFlags)
                        {
                            xSession.henRunFlags.Add(enFlags);
                        }
                        xSession.iHealedFromNurse = this.iHealedFromNurse;
                        xSession.iLastFloorWithNurse = this.iLastFloorWithNurse;


                        xSession.iFloorsWithoutShop = this.iFloorsWithoutShop;
                        xSession.iFloorsWithoutEvents = this.iFloorsWithoutEvents;
                        xSession.iFloorsWithoutDoubleGauntlets = this.iFloorsWithoutDoubleGauntlet;

                        xSession.iRoomsWithoutNurse = this.iRoomsWithoutNurse;
                        xSession.iRoomsWithoutLood = this.iRoomsWithoutLood;
                        xSession.enLatestLood = this.enLatestLood;
                    }
                    /// <summary>
                    /// Writes the fields in the order the stream constructor reads them. Each list
                    /// is prefixed by its count as a byte.
                    /// </summary>
                    public void WriteSnapshot(BinaryWriter bw)
                    {
                        byte byFloor = (byte)this.iFloorNumber;
                        bw.Write(byFloor);
                        bw.Write(this.iScore);
                        // The stored checksum has a random value from 1 to 1000 added to it, drawn
                        // from CAS.RandomInVisual.
                        bw.Write(this.iScoreChecksum + (CAS.RandomInVisual.Next(1000) + 1));

                        bw.Write((byte)this.lenFloorGrades.Count);

                        for (int i = 0; i < this.lenFloorGrades.Count; i++)
                            bw.Write((byte)this.lenFloorGrades[i]);

                        byte byCount = (byte)lxSavedPlayers.Count;
                        bw.Write(byCount);
                        // Looping up to the byte count keeps the count and the entries consistent:
                        // a list of 300 would write a count of 44 and 44 entries.
                        for (int i = 0; i < byCount; i++)
                            FloorSnapshot.WritePlayerSnapshot(lxSavedPlayers[i], bw);

                        byCount = (byte)this.lenFoundTreasure.Count;
                        bw.Write(byCount);
                        for (int i = 0; i < byCount; i++)
                            bw.Write((int)this.lenFoundTreasure[i]);

                        byCount = (byte)this.lenRandomNormalTreasure.Count;
                        bw.Write(byCount);
                        for (int i = 0; i < byCount; i++)
                            bw.Write((int)this.lenRandomNormalTreasure[i]);

                        byCount = (byte)this.lenRandomNiceTreasure.Count;
                        bw.Write(byCount);
                        for (int i = 0; i < byCount; i++)
                            bw.Write((int)this.lenRandomNiceTreasure[i]);

                        byCount = (byte)this.lenEncounteredBosses.Count;
                        bw.Write(byCount);
                        for (int i = 0; i < byCount; i++)
                            bw.Write((ushort)this.lenEncounteredBosses[i]);

                        byCount = (byte)this.lenEncounteredChallenges.Count;
                        bw.Write(byCount);
                        for (int i = 0; i < byCount; i++)
                            bw.Write((ushort)this.lenEncounteredChallenges[i]);

                        byCount = (byte)this.lenRunFlags.Count;
                        bw.Write(byCount);
                        for (int i = 0; i < byCount; i++)
                            bw.Write((ushort)this.lenRunFlags[i]);

                        // The counters are written as bytes, so values above 255 wrap, while
                        // iHealedFromNurse and enLatestLood keep their full int width.
                        bw.Write((byte)this.iFloorsWithoutShop);
                        bw.Write((byte)this.iFloorsWithoutEvents);

                        bw.Write(this.iHealedFromNurse);
                        bw.Write((byte)this.iLastFloorWithNurse);
                        bw.Write((byte)this.iRoomsWithoutNurse);
                        bw.Write((byte)this.iRoomsWithoutLood);
                        bw.Write((int)this.enLatestLood);

                        byCount = (byte)this.lenFoundBadges.Count;
                        bw.Write(byCount);
                        for (int i = 0; i < byCount; i++)
                            bw.Write((ushort)this.lenFoundBadges[i]);
                    }

                    /// <summary>
                    /// Writes one player in the order ReadPlayerSnapshot reads it. Each player
                    /// begins with its own version number, which the reader uses to decide whether
                    /// the trailing sections are present.
                    /// </summary>
                    public static void WritePlayerSnapshot(PlayerView xSource, BinaryWriter bw)
                    {
                        bw.Write(SaveFileIteration);

                        bw.Write(xSource.xViewStats.iLevel);
                        bw.Write(xSource.sNetworkNickname);
                        bw.Write(xSource.xEntity.byPlayerNumberOnServer);
                        xSource.xEquipment.xClothingSet.Write(bw);
                        bw.Write((int)xSource.xEquipment.xHairdo.enItemType);
                        bw.Write(xSource.xEntity.xBaseStats.iHP);

                        bw.Write(xSource.xViewStats.iSkillPointsSilver);
                        bw.Write(xSource.xViewStats.iSkillPointsGold);
                        bw.Write(xSource.xViewStats.iTalentPoints);
                        bw.Write(xSource.xViewStats.iEXP);
                        bw.Write(xSource.xViewStats.iEXPForNext);
                        bw.Write(xSource.xViewStats.iEXPForPrevious);
                        // Skill, inventory, card, flag, pin and pin-variable counts are written as
                        // ushort, unlike the byte counts used for the floor snapshot lists.
                        bw.Write((ushort)xSource.xViewStats._denbySkills.Count);
                        foreach (KeyValuePair<SpellCodex.SpellTypes, byte> kvPair in xSource.xViewStats._denbySkills)
                        {
                            bw.Write((ushort)kvPair.Key);
                            bw.Write(kvPair.Value);
                        }
                        bw.Write(xSource.xInventory.GetMoney());
                        bw.Write((ushort)xSource.xInventory.denxInventory.Count);

                        foreach (KeyValuePair<ItemCodex.ItemTypes, Inventory.DisplayItem> kvPair in xSource.xInventory.denxInventory)
                        {
                            bw.Write((int)kvPair.Key);
                            bw.Write(kvPair.Value.iAmount);
                        }

                        //Equipment stuff
                        if (xSource.xEquipment.xAccessoryA != null)
                            bw.Write((int)xSource.xEquipment.xAccessoryA.enItemType);
                        else
                            bw.Write(-1);
                        // An empty equipment slot, here and in the slot above, writes -1 in place
                        // of an item type, so each of the twelve slots takes one int and the
                        // reader can read them in a fixed order.
                        if (xSource.xEquipment.xAccessoryB != null)
                            bw.Write((int)xSource.xEquipment.xAccessoryB.enItemType);
                        else
                            bw.Write(-1);
                        if (xSource.xEquipment.xArmor != null)
                            bw.Write((int)xSource.xEquipment.xArmor.enItemType);
                        else
                            bw.Write(-1);
                        if (xSource.xEquipment.xFacegear != null)
                            bw.Write((int)xSource.xEquipment.xFacegear.enItemType);
                        else
                            bw.Write(-1);
                        if (xSource.xEquipment.xFacegearStyle != null)
                            bw.Write((int)xSource.xEquipment.xFacegearStyle.enItemType);
                        else
                            bw.Write(-1);
                        if (xSource.xEquipment.xHat != null)
                            bw.Write((int)xSource.xEquipment.xHat.enItemType);
                        else
                            bw.Write(-1);
                        if (xSource.xEquipment.xHatStyle != null)
                            bw.Write((int)xSource.xEquipment.xHatStyle.enItemType);
                        else
                            bw.Write(-1);
                        if (xSource.xEquipment.xShield != null)
                            bw.Write((int)xSource.xEquipment.xShield.enItemType);
                        else
                            bw.Write(-1);
                        if (xSource.xEquipment.xShieldStyle != null)
                            bw.Write((int)xSource.xEquipment.xShieldStyle.enItemType);
                        else
                            bw.Write(-1);
                        if (xSource.xEquipment.xShoes != null)
                            bw.Write((int)xSource.xEquipment.xShoes.enItemType);
                        else
                            bw.Write(-1);
                        if (xSource.xEquipment.xBufferWeapon != null)
                            bw.Write((int)xSource.xEquipment.xBufferWeapon.enItemType);
                        else
                            bw.Write(-1);
                        if (xSource.xEquipment.xWeaponStyle != null)
                            bw.Write((int)xSource.xEquipment.xWeaponStyle.enItemType);
                        else
                            bw.Write(-1);
                        // The quick slots are written through the game's save helper in order 1 to
                        // 10, and the reader loads them back in that same order.
                        Program.game.__Saving_WriteQuickslot(bw, xSource.xEquipment.xQuickSlot1);
                        Program.game.__Saving_WriteQuickslot(bw, xSource.xEquipment.xQuickSlot2);
                        Program.game.__Saving_WriteQuickslot(bw, xSource.xEquipment.xQuickSlot3);
                        Program.game.__Saving_WriteQuickslot(bw, xSource.xEquipment.xQuickSlot4);
                        Program.game.__Saving_WriteQuickslot(bw, xSource.xEquipment.xQuickSlot5);
                        Program.game.__Saving_WriteQuickslot(bw, xSource.xEquipment.xQuickSlot6);
                        Program.game.__Saving_WriteQuickslot(bw, xSource.xEquipment.xQuickSlot7);
                        Program.game.__Saving_WriteQuickslot(bw, xSource.xEquipment.xQuickSlot8);
                        Program.game.__Saving_WriteQuickslot(bw, xSource.xEquipment.xQuickSlot9);
                        Program.game.__Saving_WriteQuickslot(bw, xSource.xEquipment.xQuickSlot10);

                        // Each perk is stored as a ushort, and the reader casts each one back to
                        // RogueLikeMode.Perks.
                        bw.Write((ushort)xSource.xViewStats.enPerk01);
                        bw.Write((ushort)xSource.xViewStats.enPerk02);
                        bw.Write((ushort)xSource.xViewStats.enPerk03);

                        bw.Write((ushort)xSource.xJournalInfo.henCardAlbum.Count);
                        foreach (EnemyCodex.EnemyTypes enType in xSource.xJournalInfo.henCardAlbum)
                            bw.Write((int)enType);

                        bw.Write((ushort)xSource.xJournalInfo.henPersonalFlags.Count);
                        foreach (FlagCodex.FlagID enFlag in xSource.xJournalInfo.henPersonalFlags)
                            bw.Write((ushort)enFlag);

                        bw.Write((ushort)xSource.xEquipment.lenEquippedPins.Count);
                        for (int i = 0; i < xSource.xEquipment.lenEquippedPins.Count; i++)
                            bw.Write((ushort)xSource.xEquipment.lenEquippedPins[i]);

                        bw.Write((ushort)xSource.xEntity.denfPinVariables.Count);
                        foreach (KeyValuePair<PinCodex.PinType, float> kvPair in xSource.xEntity.denfPinVariables)
                        {
                            bw.Write((ushort)kvPair.Key);
                            bw.Write(kvPair.Value);
                        }
                    }
                    /// <summary>
                    /// Reads a player written by WritePlayerSnapshot into a new, detached
                    /// PlayerView. Sections added in versions 2, 5 and 6 are read only when the
                    /// player's version reaches them.
                    /// </summary>
                    public static PlayerView ReadPlayerSnapshot(BinaryReader br)
                    {
                        // Overwrites the shared LoadingIteration, which the FloorSnapshot reader
                        // then uses for its own remaining fields.
                        LoadingIteration = br.ReadInt32();
                        PlayerView xSnapShot = new PlayerView();
                        xSnapShot.xViewStats.iLevel = br.ReadUInt16();
                        xSnapShot.sNetworkNickname = br.ReadString();
                        xSnapShot.xEntity.byPlayerNumberOnServer = br.ReadByte();
                        xSnapShot.xEquipment.xClothingSet = new PlayerPalette.ClothingSet(br);
                        xSnapShot.xEquipment.xHairdo = new HairdoInfo((ItemCodex.ItemTypes)br.ReadInt32());
                        // HP is read at its place in the stream but assigned to the view only at
                        // the end, after all other fields are set.
                        int iHP = br.ReadInt32();

                        xSnapShot.xViewStats.iSkillPointsSilver = br.ReadUInt16();
                        xSnapShot.xViewStats.iSkillPointsGold = br.ReadUInt16();
                        xSnapShot.xViewStats.iTalentPoints = br.ReadUInt16();
                        xSnapShot.xViewStats.iEXP = br.ReadUInt32();
                        xSnapShot.xViewStats.iEXPForNext = br.ReadUInt32();
                        xSnapShot.xViewStats.iEXPForPrevious = br.ReadUInt32();
                        // Despite its name, this holds a ushort count, matching the ushort counts
                        // that the writer uses.
                        ushort byCount = br.ReadUInt16();
                        for (int i = 0; i < byCount; i++)
                            xSnapShot.xViewStats.SetSkillLevel((SpellCodex.SpellTypes)br.ReadUInt16(), br.ReadByte());

                        xSnapShot.xInventory.SetMoney(br.ReadInt32());
                        byCount = br.ReadUInt16();

                        for (int i = 0; i < byCount; i++)
                        {
                            ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)br.ReadInt32();
                            int itemAmount = br.ReadInt32();
                            xSnapShot.xInventory.SetItemAmount(enItem, itemAmount);
                        }

                        // The twelve equipment values are read in the same order
                        // WritePlayerSnapshot wrote them, and every slot is given an info object.
                        xSnapShot.xEquipment.xAccessoryA = new EquipmentInfo("", (ItemCodex.ItemTypes)br.ReadInt32());
                        xSnapShot.xEquipment.xAccessoryB = new EquipmentInfo("", (ItemCodex.ItemTypes)br.ReadInt32());
                        xSnapShot.xEquipment.xArmor = new EquipmentInfo("", (ItemCodex.ItemTypes)br.ReadInt32());
                        xSnapShot.xEquipment.xFacegear = new FacegearInfo((ItemCodex.ItemTypes)br.ReadInt32());
                        xSnapShot.xEquipment.xFacegearStyle = new FacegearInfo((ItemCodex.ItemTypes)br.ReadInt32());
                        xSnapShot.xEquipment.xHat = new HatInfo((ItemCodex.ItemTypes)br.ReadInt32());
                        xSnapShot.xEquipment.xHatStyle = new HatInfo((ItemCodex.ItemTypes)br.ReadInt32());
                        xSnapShot.xEquipment.xShield = new EquipmentInfo("", (ItemCodex.ItemTypes)br.ReadInt32());
                        xSnapShot.xEquipment.xShieldStyle = new EquipmentInfo("", (ItemCodex.ItemTypes)br.ReadInt32());
                        xSnapShot.xEquipment.xShoes = new EquipmentInfo("", (ItemCodex.ItemTypes)br.ReadInt32());
                        xSnapShot.xEquipment.xBufferWeapon = new WeaponInfo("", (ItemCodex.ItemTypes)br.ReadInt32(), WeaponInfo.WeaponCategory.OneHanded, "blueish");
                        xSnapShot.xEquipment.xWeaponStyle = new WeaponInfo("", (ItemCodex.ItemTypes)br.ReadInt32(), WeaponInfo.WeaponCategory.OneHanded, "blueish");

                        xSnapShot.xEquipment.xQuickSlot1 = Program.game.__Loading_LoadQuickslot(br);
                        xSnapShot.xEquipment.xQuickSlot2 = Program.game.__Loading_LoadQuickslot(br);
                        xSnapShot.xEquipment.xQuickSlot3 = Program.game.__Loading_LoadQuickslot(br);
                        xSnapShot.xEquipment.xQuickSlot4 = Program.game.__Loading_LoadQuickslot(br);
                        xSnapShot.xEquipment.xQuickSlot5 = Program.game.__Loading_LoadQuickslot(br);
                        xSnapShot.xEquipment.xQuickSlot6 = Program.game.__Loading_LoadQuickslot(br);
                        xSnapShot.xEquipment.xQuickSlot7 = Program.game.__Loading_LoadQuickslot(br);
                        xSnapShot.xEquipment.xQuickSlot8 = Program.game.__Loading_LoadQuickslot(br);
                        xSnapShot.xEquipment.xQuickSlot9 = Program.game.__Loading_LoadQuickslot(br);
                        xSnapShot.xEquipment.xQuickSlot10 = Program.game.__Loading_LoadQuickslot(br);

                        xSnapShot.xViewStats.enPerk01 = (RogueLikeMode.Perks)br.ReadUInt16();
                        xSnapShot.xViewStats.enPerk02 = (RogueLikeMode.Perks)br.ReadUInt16();
                        xSnapShot.xViewStats.enPerk03 = (RogueLikeMode.Perks)br.ReadUInt16();

                        byCount = br.ReadUInt16();

                        for (int i = 0; i < byCount; i++)
                        {
                            EnemyCodex.EnemyTypes enType = (EnemyCodex.EnemyTypes)br.ReadInt32();
                            xSnapShot.xJournalInfo.henCardAlbum.Add(enType);
                        }

                        // Personal flags arrived in version 2, so older streams leave the set
                        // empty.
                        if (LoadingIteration >= 2)
                        {
                            byCount = br.ReadUInt16();
                            for (int i = 0; i < byCount; i++)
                            {
                                FlagCodex.FlagID enFlag = (FlagCodex.FlagID)br.ReadUInt16();
                                xSnapShot.xJournalInfo.henPersonalFlags.Add(enFlag);
                            }
                        }
                        if (LoadingIteration >= 5)
                        {
                            byCount = br.ReadUInt16();
                            // From version 5 a new pin list replaces the default one. Older
                            // streams keep whatever list a new PlayerView starts with.
                            xSnapShot.xEquipment.lenEquippedPins = new List<PinCodex.PinType>();
                            for (int i = 0; i < byCount; i++)
                            {
                                PinCodex.PinType enPin = (PinCodex.PinType)br.ReadUInt16();
                                xSnapShot.xEquipment.lenEquippedPins.Add(enPin);
                            }
                        }

                        // Pin variables arrived in version 6. Each one is a ushort pin type
                        // followed by a float value.
                        if (LoadingIteration >= 6)
                        {
                            byCount = br.ReadUInt16();
                            for (int i = 0; i < byCount; i++)
                            {
                                PinCodex.PinType enType = (PinCodex.PinType)br.ReadUInt16();
                                xSnapShot.xEntity.denfPinVariables[enType] = br.ReadSingle();
                            }
                        }

                        // The HP read earlier is applied here, after the rest of the snapshot is
                        // built.
                        xSnapShot.xEntity.xBaseStats.iHP = iHP;
                        return xSnapShot;
                    }
                }
            }
        }
        #endregion

        public string sWorldName = "Kaktusen";
        public int iSaveSlot = 50;

        public bool bPvPEnabled;

        /// <summary>
        /// The set of flags active in this session.
        /// </summary>
        public HashSet<FlagCodex.FlagID> henActiveFlags = new HashSet<FlagCodex.FlagID>();        
        public List<Vector2> lv2SeasonChangeWaterPuzzlePositions = new List<Vector2>();
        public Level.ZoneEnum enOverrideRespawn = Level.ZoneEnum.None;
        public PlayerView xMainCharacter;

        public RogueLikeSession xRogueLikeSession = new RogueLikeSession();

        /// <summary>
        /// Both dictionaries own their streams: replacing, removing or clearing an entry closes the
        /// old stream, so callers must not keep using a stream after it has been replaced.
        /// </summary>
        public Dictionary<byte, MemoryStream> dbyxLocalHousingConfiguration = new Dictionary<byte, MemoryStream>();
        public Dictionary<byte, MemoryStream> dbyxActiveHouseConfigurationsByPlayerNumber = new Dictionary<byte, MemoryStream>();

        /// <summary>
        /// Closes every stored stream in both dictionaries and then empties them.
        /// </summary>
        public void ClearHouseConfigs()
        {
            foreach (MemoryStream xStream in this.dbyxLocalHousingConfiguration.Values)
                xStream.Close();
            foreach (MemoryStream xStream in this.dbyxActiveHouseConfigurationsByPlayerNumber.Values)
                xStream.Close();
            this.dbyxActiveHouseConfigurationsByPlayerNumber.Clear();
            this.dbyxLocalHousingConfiguration.Clear();
        }
        /// <summary>
        /// Keyed by the player's server number. A previous stream for that number is closed before
        /// the new one replaces it.
        /// </summary>
        public void AddRemoteHouseConfig(PlayerView xView, MemoryStream xStream)
        {
            byte byIndex = xView.xEntity.byPlayerNumberOnServer;
            if (this.dbyxActiveHouseConfigurationsByPlayerNumber.ContainsKey(byIndex))
                this.dbyxActiveHouseConfigurationsByPlayerNumber[byIndex].Close();
            this.dbyxActiveHouseConfigurationsByPlayerNumber[byIndex] = xStream;
        }
        /// <summary>
        /// The local player's configuration always comes from the local dictionary under key 0.
        /// Other players are looked up by server number, and null is returned when none is stored.
        /// </summary>
        public MemoryStream GetActiveHouseConfig(PlayerView xView)
        {
            byte byIndex = xView.xEntity.byPlayerNumberOnServer;

            // This is a reference comparison, so only the exact CAS.LocalPlayer object takes this
            // branch.
            if (xView == CAS.LocalPlayer)
                return this.GetHouseConfiguration(0);
            if (this.dbyxActiveHouseConfigurationsByPlayerNumber.ContainsKey(byIndex))
                return this.dbyxActiveHouseConfigurationsByPlayerNumber[byIndex];
            return null;
        }
        /// <summary>
        /// Closes and removes the stream for the player number. An unknown number does nothing.
        /// </summary>
        public void RemoveHouseConfig(byte byPlayerID)
        {
            if (this.dbyxActiveHouseConfigurationsByPlayerNumber.ContainsKey(byPlayerID))
                this.dbyxActiveHouseConfigurationsByPlayerNumber[byPlayerID].Close();
            this.dbyxActiveHouseConfigurationsByPlayerNumber.Remove(byPlayerID);
        }
        /// <summary>
        /// Closes any stream already stored under the key, then stores the new one.
        /// </summary>
        public void SaveHouseConfiguration(byte byKey, MemoryStream xStream)
        {
            if (this.dbyxLocalHousingConfiguration.ContainsKey(byKey))
                this.dbyxLocalHousingConfiguration[byKey].Close();
            dbyxLocalHousingConfiguration[byKey] = xStream;
        }
        /// <summary>
        /// Returns null when nothing is stored under the key.
        /// </summary>
        public MemoryStream GetHouseConfiguration(byte byKey)
        {
            if (this.dbyxLocalHousingConfiguration.ContainsKey(byKey))
                return this.dbyxLocalHousingConfiguration[byKey];
            return null;
        }

        /// <summary>
        /// The most recent charge levels, oldest first. RegisterSpellCastChargeLevel keeps at most
        /// 15 entries.
        /// </summary>
        private List<byte> lbyChargeLevelsUsed = new List<byte>();
        /// <summary>
        /// True only when at least 10 charge levels are recorded, the local player has a
        /// non-persistent skill at level 5 or higher, and every recorded charge level is below 3.
        /// Example: 12 casts all at levels 0 to 2 with such a skill gives true, and a single cast
        /// at level 3 in the window gives false.
        /// </summary>
        public bool ShouldDisplayChargeTip()
        {
            if (this.lbyChargeLevelsUsed.Count >= 10)
            {
                bool bAreThereNotables = false;
                foreach (KeyValuePair<SpellCodex.SpellTypes, byte> kvPair in CAS.LocalPlayer.xViewStats._denbySkills)
                {
                    if (kvPair.Value >= 5 && !SpellCodex.GetSpellDescription(kvPair.Key).IsPersistent())
                    {
                        bAreThereNotables = true;
                        break;
                    }
                }

                if (bAreThereNotables)
                {
                    foreach (byte byChargeLevel in this.lbyChargeLevelsUsed)
                    {
                        if (byChargeLevel >= 3)
                            return false;
                    }
                    return true;
                }
               
            }
            return false;
        }

        /// <summary>
        /// Appends the level and drops the oldest entry once the list passes 15, so
        /// ShouldDisplayChargeTip always looks at the latest 15 casts or fewer.
        /// </summary>
        public void RegisterSpellCastChargeLevel(byte byChargeLevel)
        {
            this.lbyChargeLevelsUsed.Add(byChargeLevel);
            if (this.lbyChargeLevelsUsed.Count > 15)
                this.lbyChargeLevelsUsed.RemoveAt(0);
        }

        public bool bDisplayCompletionTip10;
        public bool bDisplayFullCompletionTip;

        public byte byOverrideRespawnPoint;

        public int iTrySpellRecastIn = 0;
        public bool bBeastMode = false;
        public uint iShieldedLastTime = 0;

        public SavePoint.SavePointID enSavePoint;

        /// <summary>
        /// Static, so its value is shared by every GameSessionData instance.
        /// </summary>
        public static int iBaseDifficulty = 0;

        /// <summary>
        /// RogueLikeSession.NewSession clears this set on Program.game.xGameSessionData when a run
        /// starts.
        /// </summary>
        public HashSet<string> hsActiveStringFlags = new HashSet<string>();

        public Dictionary<string, float> dsfArbitraryPersistentValues = new Dictionary<string, float>();

        /// <summary>
        /// One render pass per zone. A later assignment for the same zone replaces the earlier one.
        /// </summary>
        public Dictionary<Level.ZoneEnum, RenderMaster.PlayfieldRenderPass> dSeasons = new Dictionary<Level.ZoneEnum, RenderMaster.PlayfieldRenderPass>();
    }
}
