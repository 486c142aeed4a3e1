namespace SoG
{
    /// <summary>
    /// Holds the catalogue of progress-marker IDs. The class has no state of its own; the nested
    /// enum carries every ID.
    /// </summary>
    public class FlagCodex
    {
        #region Flag enum
        /// <summary>
        /// The underlying type is ushort, so every value must lie between 0 and 65535. The highest
        /// explicit value here is 40001, which leaves room for new blocks above it.
        /// </summary>
        public enum FlagID : ushort
        {
            /// <summary>
            /// Zero is kept as the "no flag" value. Since default(FlagID) is Null, a field that was
            /// never set reads as no flag rather than as a real event.
            /// </summary>
            Null = 0,

            /// <summary>
            /// Value 1 is fixed explicitly, so later members cannot shift it.
            /// </summary>
            _Testshit_Housecutscene = 1,

            _MainStory_Bagcutscene = 2,
            _MainStory_FirstCutscene = 3,
            _MainStory_FirstWakingUp = 4,
            _MainStory_FirstVillage_GrampaMoved = 5,
            _MainStory_FirstVillage_TalkedToJonathanForSword = 6,
            _MainStory_FirstVillage_GotSwordFromJonathansMom = 7,
            _MainStory_FirstVillage_WalkedIntoStorageCave_NoSword = 8,
            _MainStory_FirstVillage_WalkedIntoStorageCave_HaveSword = 9,
            _MainStory_PillarMountain_FirstJalneLinBattle = 10,
            _MainStory_Trials_Player01DugUp = 11,
            _MainStory_Trials_Player02DugUp = 12,
            _MainStory_Trials_Player03DugUp = 13,
            _MainStory_Trials_Player04DugUp = 14,
            _MainStory_Trials_DiggingComplete = 15,
            _MainStory_Trials_PuzzleComplete = 16,
            _MainStory_Trials_PapaSlimeDefeated = 17,
            _MainStory_Trials_AllComplete = 18,
            _MainStory_Trials_EnterEvergrind = 19,
            _MainStory_Trials_EnterReception = 20,
            _MainStory_Trials_BecomeACollector = 21,
            _MainStory_FlyingTemple_GotTheQuestFromQuintus = 22,
            _MainStory_FlyingTemple_PukeUpTheThang = 23,
            _MainStory_Trials_WavesBeforePapaDefeated = 24,
            _MainStory_FlyingTemple_PerfectGuardRoomCompleted = 25,
            _MainStory_FlyingTemple_WalkIntoRightBridgeTrap = 26,
            _MainStory_FlyingTemple_PhaseShiftObtained = 27,
            _MainStory_FlyingTemple_StartedGeneratorA = 28,
            _MainStory_FlyingTemple_StartedGeneratorB = 29,
            _MainStory_FlyingTemple_StartedGeneratorC = 30,
            _MainStory_FlyingTemple_BrawlBotsWoken = 31,
            _MainStory_FlyingTemple_EnterPhasemanCutscene = 32,
            _MainStory_FlyingTemple_obsolete01 = 33,
            _MainStory_FlyingTemple_LeftBridgeChallengeCompleted = 34,
            _MainStory_FlyingTemple_PeckoInLeftLobbySeen = 35,
            _MainStory_FlyingTemple_CrystalChallengeCompleted = 36,
            _MainStory_FlyingTemple_TriggerGundam = 37,
            _MainStory_FlyingTemple_TempleCleared = 38,
            _MainStory_PumpkinWoods_ElitesDiscovered = 39,
            _MainStory_PumpkinWoods_ExitedEast = 40,
            _MainStory_PumpkinWoods_GhostHunt_TalkToReverend = 41,

            #region Marino
            _MainStory_PostFlyingTemple_TalkedToQuintus = 100,
            _MainStory_PostFlyingTemple_MarinoStealTriggered = 101,
            _MainStory_PostFlyingTemple_MarinoChase = 102,
            _MainStory_PostFlyingTemple_MarinoDefeated = 103,
            _MainStory_PostFlyingTemple_TalkWithDad = 104,
            _MainStory_PostFlyingTemple_TalkedWithLeader = 105,
            _MainStory_PostFlyingTemple_TalkedWithNanivaAndDad = 106,
            _MainStory_PostFlyingTemple_NanivaIsFollowing = 107,
            #endregion

            #region Winterland
            _MainStory_Winterland_CantEnterSantaFae = 108,
            _MainStory_Winterland_TalkToSantaMom = 109,
            _MainStory_Winterland_TalkToDalbedex = 110,
            _MainStory_Winterland_ToyFactoryBattleRoom = 111,
            _MainStory_Winterland_ToyFactoryEntranceDalbedexFightSeen = 112,
            _MainStory_Winterland_ToyFactoryTriggerTrainChallenge = 113,
            _MainStory_Winterland_ToyFactoryDalbedexSolverMaster = 114,
            _MainStory_Winterland_MovedTrees = 115,
            _MainStory_Winterland_EnterSantaFae = 116,
            _MainStory_Winterland_ToyFactoryBeatToyMachine = 117,
            #endregion

            #region Season
            _MainStory_SeasonChange_SeasonChangedTrigger = 150,
            _MainStory_SeasonChange_DefeatedSummerAndAutumn = 151,
            _MainStory_SeasonChange_HydraAwoken = 152,
            _MainStory_SeasonChange_HydraDefeated = 153,
            _MainStory_SeasonChange_Switch01Flipped = 154,
            _MainStory_SeasonChange_Switch02Flipped = 155,
            _MainStory_SeasonChange_F02Battle01Beaten = 156,
            _MainStory_SeasonChange_F02Battle02Beaten = 157,
            _MainStory_SeasonChange_EnterTempleLobby = 158,
            _MainStory_SeasonChange_ObstacleChallenge = 159,
            _MainStory_SeasonChange_ObstacleChallenge_Battle = 160,
            _MainStory_SeasonChange_PuzzleBlockBridgeInWater = 161,
            _MainStory_SeasonChange_F03Puzzle03Beaten = 162,
            _MainStory_SeasonChange_F03Battle01Beaten = 163,
            _MainStory_SeasonChange_ObstacleCourseCutsceneWatched = 164,
            _MainStory_SeasonChange_ObstacleCourseBeaten = 165,
            _MainStory_SeasonChange_WinterBossCutscene = 166,
            _MainStory_SeasonChange_TempleBeaten = 167,

            #endregion
            #region Post S.C. + Mt. Bloom
            _MainStory_PostSeasonChange_ReturnToSantaFae = 168,
            _MainStory_PostSeasonChange_TalkWithFather = 169,
            _MainStory_PostSeasonChange_QuintonFestivalPreparations = 170,
            _MainStory_PostSeasonChange_FestivalOver = 171,
            _MainStory_PostSeasonChange_PickUpHoney = 172,
            _MainStory_PostSeasonChange_BeeQueenSpawned = 173,
            _MainStory_PostSeasonChange_BeginFestival = 174,
            _MainStory_PostSeasonChange_RunningComplete = 175,
            _MainStory_PostSeasonChange_FishingComplete = 176,
            _MainStory_PostSeasonChange_StrengthComplete = 177,
            _MainStory_PostSeasonChange_JustDidRunning = 178,
            _MainStory_PostSeasonChange_JustDidFishing = 179,
            _MainStory_PostSeasonChange_JustDidStrength = 180,
            _MainStory_PostSeasonChange_AllClearAndTalkedToDad = 181,
            _MainStory_PostSeasonChange_IvyAndTheArtifacts = 182,
            _MainStory_PostSeasonChange_FerretCutsceneTriggered = 183,
            _MainStory_PostSeasonChange_FerretsDefeated = 184,
            _MainStory_PostSeasonChange_TakePhoto = 185,
            _MainStory_PostSeasonChange_SpawnIntoBlackFerretBattle = 186,
            _MainStory_PostSeasonChange_GivenBakingSodaToDad = 187,
            _MainStory_PostSeasonChange_JalneLinsDefeated = 188,
            _MainStory_PostSeasonChange_IvyInspectionFlag = 189,
            _MainStory_PostSeasonChange_FatherGiveTimeTempleQuest = 190,
            _MainStory_PostSeasonChange_TalkedToFestivalTrader = 191,

            _MainStory_MountBloom_SpinsectChallengeCompleted = 250,
            _MainStory_MountBloom_FlowerChallengeCompleted = 251,
            _MainStory_MountBloom_PoisonChallengeCompleted = 252,
            _MainStory_MountBloom_PoisonFightTriggers = 253,
            _MainStory_MountBloom_OpenedMountBloom = 254,
            _MainStory_MountBloom_MushroomMinerRanAway = 255,
            _MainStory_MountBloom_HaggloxRanAway = 256,
            _MainStory_MountBloom_LurifixQuestline = 257,
            _MainStory_MountBloom_StartedPhaseShiftChallenge = 258,
            _MainStory_MountBloom_Poison02Fight = 259,
            _MainStory_MountBloom_Poison03Fights = 260,
            _MainStory_MountBloom_OpenedDoorInDecoRoom = 261,
            _MainStory_MountBloom_BonusPhasing_Opened = 262,

            #endregion
            #region Time

            _MainStory_TimeTemple_GuardianDefeated = 350,
            _MainStory_TimeTemple_EnterExitSizousHouse = 351,
            _MainStory_TimeTemple_GoneBackFirstTime = 352,
            _MainStory_TimeTemple_FlashbackOrb01 = 353,
            _MainStory_TimeTemple_FlashbackOrb02 = 354,
            _MainStory_TimeTemple_FlashbackOrb03 = 355,
            _MainStory_TimeTemple_FlashbackOrb04 = 356,
            _MainStory_TimeTemple_FlashbackOrb05 = 357,
            _MainStory_TimeTemple_FlashbackOrb06 = 358,
            _MainStory_TimeTemple_FlashbackOrb07 = 359,
            _MainStory_TimeTemple_FlashbackOrb08 = 360,
            _MainStory_TimeTemple_ExitedFirstZone = 361,
            _MainStory_TimeTemple_EnterBarrackBasement = 362,
            _MainStory_TimeTemple_GotResidenceKey = 363,
            _MainStory_TimeTemple_TalkedToVermentOrVernorInZone01 = 364,
            _MainStory_TimeTemple_ZhamlaIsWearingCrown = 365,
            _MainStory_TimeTemple_ResidenceOpened = 366,
            _MainStory_TimeTemple_ZhamlaLostCrown = 367,

            _MainStory_TimeTemple_Zone01Battle_Garden01 = 368,
            _MainStory_TimeTemple_Zone01Battle_Garden02 = 369,
            _MainStory_TimeTemple_Zone01Battle_InsideBarracks = 370,
            _MainStory_TimeTemple_Zone01Battle_GardenAlternativePath = 371,
            _MainStory_TimeTemple_Zone01StatuePos02 = 372,
            _MainStory_TimeTemple_Zone01StatuePos03 = 373,
            _MainStory_TimeTemple_ChangeWaterLevels = 374,
            _MainStory_TimeTemple_OpenMonkeyChest = 375,

            _MainStory_TimeTemple_Zone02FirstBackTessenCutscene = 376,
            _MainStory_TimeTemple_Zone02InspectDoor = 377,
            _MainStory_TimeTemple_Zone02TalkToTessenAgain = 378,
            _MainStory_TimeTemple_Zone02TalkToVernor = 379,
            _MainStory_TimeTemple_Zone02TalkToKvinton = 380,
            _MainStory_TimeTemple_Zone02TalkToFeith = 381,
            _MainStory_TimeTemple_Zone02FightOnFirstIsland = 382,
            _MainStory_TimeTemple_Zone02FightOutsideHQPresent = 383,
            _MainStory_TimeTemple_Zone02FightInsideInnPresent = 384,
            _MainStory_TimeTemple_Zone02MonkeysFreed = 385,
            _MainStory_TimeTemple_Zone02WaterHigh = 386,
            _MainStory_TimeTemple_Zone02AleBarrelPositionedCorrectly = 387,
            _MainStory_TimeTemple_Zone02GotEmblemOfFaith = 388,
            _MainStory_TimeTemple_Zone02GotEmblemOfValor = 389,
            _MainStory_TimeTemple_Zone02GotEmblemOfLoyalty = 390,
            _MainStory_TimeTemple_Zone02TalkToBranDi = 391,
            _MainStory_TimeTemple_Zone02HasUsedDamControls = 392,
            _MainStory_TimeTemple_Zone02GottenHQQuests = 393,
            _MainStory_TimeTemple_Zone02TurnedInHQQuests = 394,
            _MainStory_TimeTemple_Zone02DefeatedGiantWorm = 395,
            _MainStory_TimeTemple_Zone02InspectBarrel = 396,
            _MainStory_TimeTemple_Zone02InspectBottle = 397,
            _MainStory_TimeTemple_Zone02AcquiredAle = 398,
            _MainStory_TimeTemple_Zone02ManaBridgeComplete = 399,
            _MainStory_TimeTemple_Zone02TalkedToSizou = 400,
            _MainStory_TimeTemple_Zone02TalkedToManaFirst = 401,
            _MainStory_TimeTemple_Zone02TalkedToManaAboutQuest = 402,
            _MainStory_TimeTemple_Zone02InWormFight = 403,
            _MainStory_TimeTemple_Zone02HQRuined = 404,
            _MainStory_TimeTemple_Zone02EmbassyPuzzleMoved = 405,
            _MainStory_TimeTemple_Zone02CurrentlyLookingForCrown = 406,
            _MainStory_TimeTemple_Zone02MikiLostBall = 407,
            _MainStory_TimeTemple_Zone02MikiGotBallBack = 408,
            _MainStory_TimeTemple_Zone02MikiBallPickedUpByPlayer = 409,
            _MainStory_TimeTemple_Zone02ZhamlaLeftTown = 410,
            _MainStory_TimeTemple_Zone02MonyplixMoved = 411,
            _MainStory_TimeTemple_Zone02PuzzleWorld_StatueRoomSolved = 412,
            _MainStory_TimeTemple_Zone02PuzzleWorld_MonkeyKeyPickedUp = 413,
            _MainStory_TimeTemple_Zone02PuzzleWorld_MonkeyDoorOpened = 414,
            _MainStory_TimeTemple_Zone02PuzzleWorld_FallingPuzzleSolved_StatueOnUpper = 415,
            _MainStory_TimeTemple_Zone02PuzzleWorld_FallingPuzzleSolved_StatueOnLower = 416,
            _MainStory_TimeTemple_Zone02PuzzleWorld_PickedUpCrown = 417,
            _MainStory_TimeTemple_Zone02EliteEchoAlive = 418,
            _MainStory_TimeTemple_Zone02EliteEchoDefeated = 419,
            _MainStory_TimeTemple_Zone02PuzzleWorld_BattleRoomDefeated = 420,
            _MainStory_TimeTemple_Zone02GiveCrownToTessen = 421,
            _MainStory_TimeTemple_Zone02EmblemOfFaithPlacedOnDoor = 422,
            _MainStory_TimeTemple_Zone02EmblemOfLoyaltyPlacedOnDoor = 423,
            _MainStory_TimeTemple_Zone02EmblemOfValorPlacedOnDoor = 424,
            _MainStory_TimeTemple_Zone02InnerShrineGateOpened = 425,
            _MainStory_TimeTemple_Zone02PuzzleWorld_PhaseShiftSolved = 426,

            _MainStory_TimeTemple_Zone03SeenBishop = 427,
            _MainStory_TimeTemple_Zone03ShiiduMonterBroken = 428,
            _MainStory_TimeTemple_Zone03TalkToShiidu = 429,
            _MainStory_TimeTemple_Zone03FirstFightBeaten = 430,
            _MainStory_TimeTemple_Zone03SecondFightBeaten = 431,
            _MainStory_TimeTemple_Zone03ZhamlaBeaten = 432,
            _MainStory_TimeTemple_Zone03OpenMimicBeforeBattle = 433,
            _MainStory_TimeTemple_Zone03OpenMimicAfterBattle = 434,
            _MainStory_TimeTemple_Zone03WatchedFinalCutsceneInCourtyard = 435,
            _MainStory_TimeTemple_Zone02ExitedSecondZone = 436,
            _MainStory_TimeTemple_Zone03ZhamlaKillsSizou = 437,
            _MainStory_TimeTemple_Zone03MimicCavePuzzleSolved = 438,
            _MainStory_TimeTemple_Zone03StepOnShiidu = 439,
            _MainStory_TimeTemple_Zone03ShiiduAwake = 440,
            _MainStory_TimeTemple_Zone03ShiiduOnFloor = 441,

            #endregion
            #region Desert

            _MainStory_Desert_CactusFrozen = 500,
            _MainStory_Desert_MathPuzzle01Solved = 501,
            _MainStory_Desert_MathPuzzle02Solved = 502,
            _MainStory_Desert_MathPuzzle03Solved = 503,
            _MainStory_Desert_CartMoved = 504,
            _MainStory_Desert_StatuePuzzleSolved = 505,
            _MainStory_Desert_BoulderTrigger = 506,
            _MainStory_Desert_ReadRuinsStory = 507,
            _MainStory_Desert_FoundTranslations = 508,
            _MainStory_Desert_DadGaveBoatQuest = 509,
            _MainStory_Desert_MarinoDefeated = 510,
            _MainStory_Desert_MathPuzzleCutsceneWatched = 511,
            _MainStory_Desert_MeetMarino = 512,
            _MainStory_Desert_EnterPortMonnaieCutsceneWatched = 513,
            _MainStory_Desert_JustTalkedToSailor = 514,
            _MainStory_Desert_TalkedToAlthea = 515,
            _MainStory_Desert_TalkedToRoppe = 516,
            _MainStory_Desert_TalkedToSpengler = 517,
            _MainStory_Desert_GotQuestFromBlackFerrets = 518,
            _MainStory_Desert_MorganMoved = 519,
            _MainStory_Desert_Tome_TalkedToArcha = 520,
            _MainStory_Desert_Tome_TalkedToFinder = 521,
            _MainStory_Desert_Tome_TalkedToDee = 522,
            _MainStory_Desert_Tome_TalkedToFidget = 523,
            _MainStory_Desert_KnowTranslationIsNeeded = 524,
            _MainStory_Desert_IsREALLYLookingForTranslations = 525,
            _MainStory_Desert_FoundMainRuinTreasure = 526,
            _MainStory_Desert_Map1RopeLadderKickedDown = 527,
            _MainStory_Desert_Map1CaveEncounterDefeated = 528,
            _MainStory_Desert_FinishedBlackFerretMainQuest = 529,
            _MainStory_Desert_UNUSED1 = 530,
            _MainStory_Desert_MarinoSwordPickup = 531,

            #endregion
            #region Port Monnaie + Ghost Ship

            _MainStory_GhostShip_Arrived = 650,
            _MainStory_GhostShip_GotTwilightShift = 651,
            _MainStory_GhostShip_PushedPlatformInMessHallIntoPlace = 652,
            _MainStory_GhostShip_StartShieldTraining = 653,
            _MainStory_GhostShip_KillOwnGhostImage = 654,
            _MainStory_GhostShip_DefeatedF1BattleRoomRoundOne = 655,
            _MainStory_GhostShip_DefeatedF1BattleRoomRoundTwo = 656,
            _MainStory_GhostShip_StartFirstCaptainBonesCutscene = 657,
            _MainStory_GhostShip_DefeatedFirstCaptainBones = 658,
            _MainStory_GhostShip_DefeatedF2BunkRoomGauntlet = 659,
            _MainStory_GhostShip_DefeatedF2BattleRoomRight = 660,
            _MainStory_GhostShip_DefeatedF2BattleRoomLeft = 661,
            _MainStory_GhostShip_GotGunpowder = 662,
            _MainStory_GhostShip_BlewDoorOpen = 663,
            _MainStory_GhostShip_SolveF1Puzzle = 664,
            _MainStory_GhostShip_SpenglerJumpOut = 665,
            _MainStory_GhostShip_Kitchen_EverythingInspected = 666,
            _MainStory_GhostShip_Kitchen_GotCloseToFridge = 667,
            _MainStory_GhostShip_Kitchen_GetKey = 668,
            _MainStory_GhostShip_Kitchen_InspectSomething = 669,
            _MainStory_GhostShip_TryOpenLockedDoor = 670,
            _MainStory_GhostShip_CorridorStairsPositionB = 671,
            _MainStory_GhostShip_CorridorStairsPositionC = 672,
            _MainStory_GhostShip_EnterF3Cutscene = 673,
            _MainStory_GhostShip_GetMixeQuest = 674,
            _MainStory_GhostShip_FinishedMixeQuest = 675,
            _MainStory_GhostShip_SawLockedF3Door = 676,
            _MainStory_GhostShip_MixeExplainedOptionalGhostQuest = 677,
            _MainStory_GhostShip_DefeatedF3BattleRoomA = 678,
            _MainStory_GhostShip_DefeatedF3BattleRoomB = 679,
            _MainStory_GhostShip_FinishedTorchPuzzle = 680,
            _MainStory_GhostShip_EyeCutsceneForceStart = 681,
            _MainStory_GhostShip_DefeatedEvilEye = 682,
            _MainStory_GhostShip_OpenedLockedDoorF1 = 683,
            _MainStory_GhostShip_OpenedLockedDoorF3 = 684,
            _MainStory_GhostShip_WatchedBonesCursedCutscene = 685,
            _MainStory_GhostShip_ReturnedFromSpookington = 686,
            _MainStory_GhostShip_KickedDownRopeLadderInCabin = 687,
            _MainStory_GhostShip_RanAwayFromMixeAfterQuestFinish = 688,
            _MainStory_GhostShip_InPsychosis = 689,
            _MainStory_GhostShip_SpookingtonGotSword = 690,
            _MainStory_GhostShip_SpookingtonGotShield = 691,
            _MainStory_GhostShip_SpookingtonGotCard = 692,
            _MainStory_GhostShip_SpookingtonSolveDeceitPuzzle = 693,
            _MainStory_GhostShip_TalkToBishop = 694,
            _MainStory_GhostShip_EnterBagMonologue = 695,
            _MainStory_GhostShip_TouchTheMoon = 696,
            _MainStory_GhostShip_TalkToSlimeMom = 697,
            _MainStory_GhostShip_DalbedexBerserkBreak = 698,
            _MainStory_GhostShip_DalbedexDefeated = 699,
            _MainStory_GhostShip_WatchedBonesCaptainQuartersCutscene = 700,
            _MainStory_GhostShip_MeetDalbedex = 701,
            _MainStory_GhostShip_KickDownLadderInMessHall = 702,
            _MainStory_GhostShip_HasEnteredTwilightAtLeastOnce = 703,

            #endregion
            #region End

            _MainStory_EndGame_MeetMarino = 800,
            _MainStory_EndGame_TowerAppeared = 801,
            _MainStory_EndGame_IvyBandaged = 802,
            _MainStory_EndGame_CharlottesLetterRead = 803,
            _MainStory_EndGame_CatalystOfPower = 804,
            _MainStory_EndGame_CatalystOfAwakening = 805,
            _MainStory_EndGame_CatalystOfMortality = 806,
            _MainStory_EndGame_TalkedToPapaAboutCharlotteLetter = 807,
            _MainStory_EndGame_ElmevoStatueOpened = 808,
            _MainStory_EndGame_BishopDefeated = 809,

            #endregion


            /// <summary>
            /// Side quests start at 8000. Every member after
            /// _SideQuest_Evergrind_Bella_SlimeRingFound takes the previous value plus one, so
            /// _SideQuest_Halloween_Witch_GatherStuffStart is 8003. Inserting a member mid-list
            /// renumbers everything after it. Only append new members before the chest block.
            /// </summary>
            _SideQuest_Evergrind_Bella_SlimeRingStarted = 8000,
            _SideQuest_Evergrind_Bella_SlimeRingCompleted = 8001,
            _SideQuest_Evergrind_Bella_SlimeRingFound = 8002,
            _SideQuest_Halloween_Witch_GatherStuffStart,
            _SideQuest_Halloween_Witch_GatherStuffComplete,
            _SideQuest_Evergrind_Pidgy_Joe01Started,
            _SideQuest_Evergrind_Pidgy_Joe01TalkToJoe,
            _SideQuest_Evergrind_Pidgy_Joe01Finished,
            _SideQuest_Evergrind_Alchemist_PumpkinStarted,
            _SideQuest_Evergrind_Alchemist_PumpkinTalkToAlchy,
            _SideQuest_Evergrind_Alchemist_PumpkinFailedOnce,
            _SideQuest_Evergrind_Alchemist_InteractOutsideShop,
            _SideQuest_Startington_Girl_ChickenCatchStart,
            _SideQuest_Startington_Girl_ChickenCatchFinished,
            _SideQuest_EvergrindFields_CarrotSwordStart,
            _SideQuest_EvergrindFields_CarrotSwordFinished,
            _SideQuest_EvergrindFields_CarrotSwordOnGoing,
            _SideQuest_EvergrindFields_ChickenSaveStart,
            _SideQuest_EvergrindFIelds_ChickenSaveFinished,
            _SideQuest_Winterland_TurkeyQuestStart,
            _SideQuest_Winterland_TurkeyQuestFinished,
            _SideQuest_Winterland_FaerlyBraveStart,
            _SideQuest_Winterland_FaerlyBraveFinished,
            _SideQuest_Winterland_FaerlyBrave_MesidoIsFollowing,
            _SideQuest_Winterland_GrinchQuestStart,
            _SideQuest_Winterland_GrinchQuestPickUpPresents,
            _SideQuest_Winterland_GrinchQuestFinished,
            _SideQuest_Winterland_SantaCookieQuestStart,
            _SideQuest_Winterland_SantaCookieQuestTalkToAndProgress,
            _SideQuest_Winterland_SantaCookieQuestFinished,
            _SideQuest_Winterland_SantaCookieQuest_MiniSanta01Caught,
            _SideQuest_Winterland_SantaCookieQuest_MiniSanta02Caught,
            _SideQuest_Winterland_SantaCookieQuest_MiniSanta03Caught,
            _SideQuest_Winterland_SantaCookieQuest_MiniSanta04Caught,
            _SideQuest_Winterland_SantaCookieQuest_MiniSanta05Caught,
            _SideQuest_MountBloom_ChickenBotLeft,
            _SideQuest_MountBloom_ChickenBotRight,
            _SideQuest_MountBloom_ChickenTopRight,
            _SideQuest_MountBloom_ChickenTopRight_FromLeft,
            _SideQuest_MountBloom_ChickenTopRight_FromRight,
            _SideQuest_MountBloom_ChickenReward,
            _SideQuest_MountBloom_SteveGetsFired,
            _SideQuest_MountBloom_StevesPickaxeFound,
            _SideQuest_MountBloom_CrystalClearJones,
            _SideQuest_MountBloom_MakeQuintonPayKatarina,
            _SideQuest_MountBloom_TalkToDalbedex,
            _SideQuest_TaiMing_PickUpAngelsThirst,
            _SideQuest_Evergrind_GetPlayerHouse,
            _SideQuest_Evergrind_FirstVisitToHouse,
            _SideQuest_Evergrind_GetAlchemistApprenticeQuest,
            _SideQuest_Evergrind_FinishAlchemistApprenticeQuest,
            _SideQuest_Arcadia_CarpenterFirstHuntingQuestFinished,
            _SideQuest_Arcadia_PineDistressSignalQuestFinished,
            _SideQuest_Desert_GotAutographFromPenn,
            _SideQuest_Desert_GetGoneWithWindQuest,
            _SideQuest_Desert_FaeTreeStep01,
            _SideQuest_Desert_FaeTreeStep02,
            _SideQuest_Desert_FaeTreeStep03,
            _SideQuest_Desert_FaeTreeStep04,
            _SideQuest_Desert_FaeTreeStep05,
            _SideQuest_Desert_JumpDownToFarmaLol,
            _SideQuest_Desert_FarmaReleased,
            _SideQuest_Desert_FarmaRewardClaimed,
            _SideQuest_Desert_MidBotCaveBEnemiesDefeated,
            _SideQuest_Desert_SailorHatDropped,
            _SideQuest_Desert_SailorHatPickup,
            _SideQuest_Desert_FinishGoneWithTheWind,
            _SideQuest_Desert_GetMuseumIsClosed,
            _SideQuest_Desert_MuseumIsClosed_TalkToKatarina,
            _SideQuest_Desert_MuseumIsClosed_TalkToCandy,
            _SideQuest_Desert_MuseumIsClosed_PickedUpHairOrnament,
            _SideQuest_Desert_IceCreamRun_GetQuest,
            _SideQuest_Desert_IceCreamRun_FinishQuest,
            _SideQuest_Desert_IceCreamRun_GotWrongIceCream,
            _SideQuest_Desert_IceCreamRun_TalkToMilk,
            _SideQuest_Desert_IceCreamRun_TalkToDairy,
            _SideQuest_Desert_BridgeRepaired,
            _SideQuest_Desert_IceCreamRun_CantAffordIceCream,
            _SideQuest_Desert_IceCreamRun_SelectFlavor,
            _SideQuest_Desert_OptionalMath01,
            _SideQuest_Desert_OptionalMath02,
            _SideQuest_Desert_OptionalMath03,
            _SideQuest_Desert_OptionalMath04,
            _SideQuest_Desert_OptionalMath05,
            _SideQuest_Desert_OptionalMath06,
            _SideQuest_Desert_OptionalMath_EndlessOpened,
            _SideQuest_Desert_OptionalMath_EnterCutsceneWatched,
            _SideQuest_Desert_LostCatPic_GetQuest,
            _SideQuest_Desert_LostCatPic_FinishQuest,
            _SideQuest_Desert_Vanjie_GetQuest,
            _SideQuest_Desert_Vanjie_FinishQuest,
            _SideQuest_Desert_Vanjie_CatFoundSandie,
            _SideQuest_Desert_Cammy_GetQuestA,
            _SideQuest_Desert_Cammy_GetQuestB,
            _SideQuest_Desert_Cammy_GetQuestC,
            _SideQuest_Desert_Cammy_FinishQuestA,
            _SideQuest_Desert_Cammy_FinishQuestB,
            _SideQuest_Desert_Cammy_FinishQuestC,
            _SideQuest_Desert_Finder_GetQuest,
            _SideQuest_Desert_Finder_UpdateQuest,
            _SideQuest_Desert_FinderDigUp,
            _SideQuest_Desert_PennGroceries_GetQuest,
            _SideQuest_Desert_PennGroceries_FinishQuest,
            _SideQuest_GhostShip_ConfusedGhost01_PianistKiy,
            _SideQuest_GhostShip_ConfusedGhost02_BouncerMac,
            _SideQuest_GhostShip_ConfusedGhost03_BarbackShaik,
            _SideQuest_GhostShip_ConfusedGhost04_Pine,
            _SideQuest_GhostShip_ConfusedGhost05_OldMan,
            _SideQuest_GhostShip_ConfusedGhost06_ChefBrule,
            _SideQuest_GhostShip_ConfusedGhost07_OldWoman,
            _SideQuest_GhostShip_ConfusedGhost08_OldCoupleSaved,
            _SideQuest_GhostShip_ConfusedGhost09_Fae,
            _SideQuest_GhostShip_ConfusedGhost10_SeamstressWove,
            _SideQuest_GhostShip_ConfusedGhost11_DoctorBoris,
            _SideQuest_GhostShip_ConfusedGhost12_DivaAna,
            _SideQuest_GhostShip_ConfusedGhost13_Kailan,
            _SideQuest_GhostShip_ConfusedGhost14_HeadlessGhost,
            _SideQuest_GhostShip_ConfusedGhost15_BranDiAlkis,
            _SideQuest_GhostShip_ConfusedGhost16_Dabi,
            _SideQuest_GhostShip_ConfusedGhost17_Scarecrow,
            _SideQuest_GhostShip_ConfusedGhost18_Ancelotte,
            _SideQuest_GhostShip_ConfusedGhost19_Bokus,
            /// <summary>
            /// These trailing-underscore ghost slots still take consecutive numbers. Removing or
            /// renaming one renumbers the following side-quest flags.
            /// </summary>
            _SideQuest_GhostShip_ConfusedGhost20_,
            _SideQuest_GhostShip_ConfusedGhost21_,
            _SideQuest_GhostShip_ConfusedGhost22_,
            _SideQuest_GhostShip_ConfusedGhost23_,
            _SideQuest_GhostShip_ConfusedGhost24_,
            _SideQuest_GhostShip_ConfusedGhost25_,
            _SideQuest_GhostShip_ConfusedGhost26_,
            _SideQuest_GhostShip_ConfusedGhost27_,
            _SideQuest_GhostShip_ConfusedGhost28_,
            _SideQuest_GhostShip_ConfusedGhost29_,
            _SideQuest_GhostShip_MaidWispMoved01,
            _SideQuest_GhostShip_MaidWispMoved02,
            _SideQuest_GhostShip_MaidWispMoved03,
            _SideQuest_GhostShip_MaidWispMovedToF3,
            _SideQuest_GhostShip_PickUpDrBorisLibraryBook,
            _SideQuest_GhostShip_PickUpBrulesHead,
            _SideQuest_GhostShip_CheckMixeQuestProgress,
            _SideQuest_GhostShip_GotBonesIntoParty,
            _SideQuest_GhostShip_BonesGiveHead,
            _SideQuest_FlyingFortress_TalkToTannieInGraveyard,
            _SideQuest_FlyingFortress_OpenTanniesCourse,
            _SideQuest_FlyingFortress_BeatTanniesCourseOnce,
            _SideQuest_FlyingFortress_BeatTanniesCourseTwice,
            _SideQuest_FlyingFortress_BeatTanniesCourseThrice,
            _SideQuest_FlyingFortress_BlastOffInTanniesCourse,
            _SideQuest_ButterflyQuest_Blue_Caught,
            _SideQuest_ButterflyQuest_Blue_Released,
            _SideQuest_ButterflyQuest_Red_Caught,
            _SideQuest_ButterflyQuest_Red_Released,
            _SideQuest_ButterflyQuest_Green_Caught,
            _SideQuest_ButterflyQuest_Green_Released,
            _SideQuest_ButterflyQuest_Pink_Caught,
            _SideQuest_ButterflyQuest_Pink_Released,
            _SideQuest_ButterflyQuest_Magenta_Caught,
            _SideQuest_ButterflyQuest_Magenta_Released,
            _SideQuest_ButterflyQuest_Purple_Caught,
            _SideQuest_ButterflyQuest_Purple_Released,
            _SideQuest_ButterflyQuest_Yellow_Caught,
            _SideQuest_ButterflyQuest_Yellow_Released,
            _SideQuest_ButterflyQuest_Teal_Caught,
            _SideQuest_ButterflyQuest_Teal_Released,
            _SideQuest_ButterflyQuest_CheckForRelease,
            _SideQuest_ButterflyQuest_AllFoundAndReleased,
            _SideQuest_ButterflyQuest_TalkToLuigi,
            _SideQuest_MarinoMansionRedSlime_TalkToMimi,
            _SideQuest_MarinoMansionRedSlime_GoDownToCellar,
            _SideQuest_MarinoMansionRedSlime_RedSlimeDefeated,
            _SideQuest_MarinoMansionRedSlime_PickUpRedSlimeCube,
            _SideQuest_MarinoMansionSponsors_TalkToMladimir,
            _SideQuest_MarinoMansionSponsors_TalkToMissBiz,
            _SideQuest_MarinoMansionSponsors_WinArena,
            _SideQuest_BloomyBarnBrawl_GetQuestFromClint,
            _SideQuest_BloomyBarnBrawl_GetQuestFromWeiv,
            _SideQuest_BloomyBarnBrawl_FinishQuest,
            _SideQuest_TheRemedy_TalkToPott,
            _SideQuest_TheRemedy_GoInsideAlchemyHouse,
            _SideQuest_TheRemedy_RemediBeaten,
            _SideQuest_TheRemedy_GetEacorn,
            _SideQuest_TheRemedy_FarmaIsGrowingDesertRose,
            _SideQuest_TheRemedy_GotDesertRoseFromFarma,
            _SideQuest_TheRemedy_HasWrongIceCream,
            _SideQuest_TheRemedy_HasWrongIceCream_Order,
            _SideQuest_TheRemedy_HasRightIceCream,
            _SideQuest_TheRemedy_GetSuperSalad,
            _SideQuest_TheRemedy_LightningPotionUnlocked,
            _SideQuest_Desert_CareerChange_GetQuest,
            _SideQuest_Desert_CareerChange_TalkToSteve,
            _SideQuest_Desert_CareerChange_FinishQuest,
            _SideQuest_PineTannie_TalkedToPine,
            _SideQuest_PineTannie_GotGhostTrap,
            _SideQuest_PineTannie_TrappedPine,
            _SideQuest_PineTannie_Reunited,
            _SideQuest_PineTannie_TalkedToSpenglerAfter,


            #region Chests
            /// <summary>
            /// Chests restart at 10000, which caps the auto-numbered side-quest run at 1999 members
            /// before values would collide with this block. C# does not reject duplicate enum
            /// values, so an overflow would silently alias chest flags.
            /// </summary>
            _Chest_00001_WoodenShield = 10000,
            _Chest_00002_Socks,
            _Chest_00003_ToyWand,
            _Chest_00004_Staff,
            _Chest_00005_PillarMountainBot,
            _Chest_00006_HalloweenChestWest,
            _Chest_00007_HalloweenCaveChest01,
            _Chest_00008_HalloweenCaveChest02,
            _Chest_00009_HalloweenCaveChest03,
            _Chest_00010_IronSwordInWaitingRoom,
            _Chest_00011_ClaymoreInWaitingRoom, 
            _Chest_00012_AppleOfArcherInSouthCave,
            _Chest_00013_SouthFieldsWestChest,         
            /// <summary>
            /// This member breaks the numeric-name pattern but still takes 10013 + 1 = 10014. The
            /// next member's name _Chest_00015 matches its value 10015 only because of that.
            /// </summary>
            _Chest_EvergrindSouth_BeyondFrozenBridge,

            /// <summary>
            /// The digits in these names match the value minus 10000 only while nothing is inserted
            /// above. For example, _Chest_00033 is 10033.
            /// </summary>
            _Chest_00015_FlyingFortressRightBridge01,
            _Chest_00016_FlyingFortressRightBridge02,
            _Chest_00017_FlyingFortressLeftBridge01,
            _Chest_00018_FlyingFortressTreasureRoom01,
            _Chest_00019_FlyingFortressTreasureRoom02,
            _Chest_00020_FlyingFortressTreasureRoom03,
            _Chest_00021_FlyingFortressTreasureRoom04,

            _Chest_00022_SeasonTemple_IceChest01,
            _Chest_00023_SeasonTemple_WaterPuzzleChest,
            _Chest_00024_SeasonTemple_ClimbChest,
            _Chest_00025_SeasonTemple_RootBridgeChest,
            _Chest_00026_SeasonTemple_SpringRoomChest,
            _Chest_00027_Winterland_GlockenspielChest,
            _Chest_00028_Winterland_PuzzleChest01,
            _Chest_00029_Winterland_PuzzleChest02,
            _Chest_00030_FlyingFortress_PinesOffice01,
            _Chest_00031_FlyingFortress_TanniesCourse01,
            _Chest_00032_FlyingFortress_TanniesCourse02,
            _Chest_00033_FlyingFortress_TanniesCourse03,

            /// <summary>
            /// This is explicitly reset to 10050, so the earlier run of chest IDs must stay at or
            /// below 10049.
            /// </summary>
            _Chest_00050_MtBloom_SpinsectChallenge = 10050,
            _Chest_00051_MtBloom_FlowerChallenge,
            _Chest_00052_MtBloom_PoisonChallenge,
            _Chest_00053_MtBloom_PhasingChallenge_BonusChest01,
            _Chest_00054_MtBloom_PhasingChallenge_BonusChest02,
            _Chest_00055_MtBloom_PhasingChallenge_BonusChest03,
            _Chest_00056_MtBloom_PhasingBonus_LeftPuzzleChest,
            _Chest_00057_MtBloom_PhasingBonus_RightPuzzleChest,
            _Chest_00058_MtBloom_PhasingBonus_SparkPuzzleChest,
            _Chest_00059_MtBloom_PoisonObstacleRewardChest,
            _Chest_00060_MtBloom_PhasingBonus_LeftBONUSChest,
            _Chest_00061_MtBloom_PhasingBonus_RightBONUSChest,
            _Chest_00062_MtBloom_PhasingBonus_SparkBONUSChest,

            /// <summary>
            /// The explicit 10100 caps the Mt. Bloom chest run at 10099.
            /// </summary>
            _Chest_00100_TaiMing_Zone01BarracksChestA = 10100,
            _Chest_00101_TaiMing_Zone01BarracksChestB,
            _Chest_00102_TaiMing_Zone01BarracksChestC,
            _Chest_00103_TaiMing_Zone01BarrackBasementChestA,
            _Chest_00104_TaiMing_Zone01BarrackBasementChestB,
            _Chest_00105_TaiMing_Zone01TopLeftF2A,
            _Chest_00106_TaiMing_Zone01TopLeftF2B,
            _Chest_00107_TaiMing_Zone01TopLeftF2C,
            _Chest_00108_TaiMing_Zone01TopLeftF2D,
            _Chest_00109_TaiMing_Zone02Floating,
            _Chest_00110_TaiMing_Zone02FallingPuzzle,
            _Chest_00111_TaiMing_Zone03OutsideShrine,

            /// <summary>
            /// The explicit 10200 caps the Tai Ming chest run at 10199. Desert and later chests
            /// keep counting up from here, up to the key block at 14000.
            /// </summary>
            _Chest_Desert_Map01TopLeft = 10200,
            _Chest_Desert_PortMayorHouse,
            _Chest_Desert_WareHouseRealTreasure,
            _Chest_Desert_WareHouseTrollChest01,
            _Chest_Desert_WareHouseTrollChest02,
            _Chest_Desert_WareHouseTrollChest03,
            _Chest_Desert_WareHouseTrollChest04,
            _Chest_Desert_WareHouseTrollChest05,
            _Chest_Desert_OptionalMathChest01,
            _Chest_Desert_OptionalMathChest02,
            _Chest_Desert_OptionalMathChest03,
            _Chest_Pillars_BeyondFrozenBridge,

            _Chest_GhostShip_F1KeyChest,
            _Chest_GhostShip_F1HiddenRoomChest,
            _Chest_GhostShip_F2MessHallChest,
            _Chest_GhostShip_F3CorridorChest,
            _Chest_GhostShip_F3PhaseShiftChest,
            _Chest_GhostShip_F3CaptainQuarterChest,
            _Chest_Pillars_AfterConnector01,
            _Chest_EvergrindSouth_AfterWailingWoods01,
            _Chest_FlyingFortress_SproutChest01_Toaster,
            _Chest_MarinoMansion_FertilizerMapChest,
            _Chest_Winterland_MathChest,
            _Chest_Desert_NinjaClothesChest,
            #endregion

            #region Keys
            /// <summary>
            /// Keys start at 14000, gates at 14500, puzzles at 15000, maps at 15500 and teleporters
            /// at 15600. Each block is bounded by the next explicit start value.
            /// </summary>
            _Key_001_FlyingFortressBulletHell = 14000,
            _Key_002_FlyingFortressMirrorPuzzle,

            /// <summary>
            /// This is explicitly 14010, leaving 14002 to 14009 unassigned between the key numbers.
            /// </summary>
            _Key_010_SeasonTempleAfterWaterPuzzle = 14010,
            #endregion

            #region Gates
            _Gate_001_FlyingFortressFirstDoor = 14500,
            _Gate_002_FlyingFortressSecondDoor,
            _Gate_003_SeasonChangeFirstDoor,
            #endregion

            #region Puzzles
            /// <summary>
            /// _Puzzle_001 is 15000, so _Puzzle_005_FAKE lands on 15004, as its trailing comment
            /// says. Names and values are off by one in this block.
            /// </summary>
            _Puzzle_001 = 15000,
            _Puzzle_002_TrialPuzzles,

            _Puzzle_003_ArrowCaveOpened,
            _Puzzle_004_DestroyBulletHellCrystal,

            /// <summary>
            /// This member is a placeholder that keeps the following puzzle values in place.
            /// Removing it would shift _Puzzle_006 and later members down by one.
            /// </summary>
            _Puzzle_005_FAKE, // 15004
            _Puzzle_006_WinterlandGlockenspiel,
            _Puzzle_007_WinterlandBlockpuzzle01,
            _Puzzle_008_WinterlandLivingBlockDefeated,

            _Puzzle_PillarMountainsSprout,
            _Puzzle_HalloweenSprout,
            _Puzzle_WinterlandSprout,
            _Puzzle_FlyingFortressSprout,
            #endregion

            #region Maps
            /// <summary>
            /// There are 19 auto-numbered maps from 15500, reaching 15518. More than 100 maps would
            /// collide with the teleporter block at 15600.
            /// </summary>
            _Map_EvergrindSouth = 15500,
            _Map_EvergrindCity,
            _Map_EverelmeVost,
            _Map_EvergrindWest,
            _Map_PumpkinWoods,
            _Map_MountBloom,
            _Map_Winterland,
            _Map_SantaFae,
            _Map_SeasonChange,
            _Map_FlyingTemple,
            _Map_ZhamlaRuins,
            _Map_EvilTower,
            _Map_Swamp,
            _Map_PortTown,
            _Map_GhostShip,
            _Map_PillarMountains,
            _Map_TaiMing,
            _Map_Desert,
            _Map_DesertShort,

            #endregion

            #region Teleporters
            /// <summary>
            /// Teleporters run from 15600 to 15610.
            /// </summary>
            _Teleport_Startington = 15600,
            _Teleport_Evergrind,
            _Teleport_Pumpkin,
            _Teleport_Mountbloom,
            _Teleport_FlyingTemple,
            _Teleport_SantaFae,
            _Teleport_TaiMing,
            _Teleport_Desert,
            _Teleport_PortMonnaie,
            _Teleport_GhostShip,
            _Teleport_Winterland
            #endregion

            #region Bag banter
            , _BagTips_BlockedBee = 20000,
            _BagTips_LevelUpBagTips,
            _BagTips_ChargeSkill,
            _BagTips_NoGoToHalloBallo,
            _BagTips_ShieldCrush,
            _BagTips_ManaBlock,
            _BagTips_HowToDig,
            _BagTips_CardIsGood,
            _BagTips_DontLeaveEvergrind,
            _BagTips_ResInMultiplayer,
            _BagTips_RestartChallenge,
            _BagTips_TrackQuest,
            _BagTips_CaughtAFish,
            _BagTips_NoGoNorthofWest,
            _BagTips_NoGoSouthofSouth,
            _BagTips_HowToTeleport,
            _BagTips_HowToFindMap,
            _BagTips_Naniva1,
            _BagTips_Naniva2,
            _BagTips_Naniva3,
            _BagTips_Naniva4,
            _BagTips_NoKeepGoingInSeason,
            _BagTips_NoSeasonInMultiplayer,
            _BagTips_OnlyOnePotion,
            _BagTips_OnlyOnePotionV2,
            _BagTips_TeleportationPlate,
            _BagTips_RecastPersistentSpells,
            _BagTips_TwilightUseIt,
            #endregion

            #region Events and spontanious reactions 
            /// <summary>
            /// Events start at 20200. The tips block from 20000 therefore must stay under 200
            /// members.
            /// </summary>
            _Event_GetFishingRod = 20200,
            _Event_ShowNextFish,
            _Event_RefillArrows,
            _Event_GetBow,
            _Event_FirstCutsceneEnd,
            _Event_FindTreasureMap08,
            _Event_ShowFarmameraNotice,
            _Event_ShadyMerchantStep01,
            _Event_ShadyMerchantStep02,
            _Event_ShadyMerchantStep03,
            _Event_ShadyMerchantStep04,
            _Event_ShadyMerchantStep05,
            _Event_TalkToShiiduAboutTaiMing,
            _Event_TryToEnterPlayerHouse,
            _Event_ReleaseViewport,
            _Event_OnEnterPlayerHouse,
            _Event_OnExitPlayerHouse,
            _Event_GetPotionFlaskFromRemedi,
            _Event_AssignedPotionForFirstTime,
            _Event_GetSecondPotionFlask,
            _Event_GetThirdPotionFlask,
            _Event_ShowRemediQuestNotice,
            _Event_UnlockedOakPetShop,
            _Event_SuccessfulPhoto,
            _Event_PortTownAlchemistDialogueBranch,
            _Event_TalkedToHelmit,
            _Event_FlashBackOrb01_OutsideHQ,
            _Event_FlashBackOrb02_CharlotteAndFae,
            _Event_FlashBackOrb03_ZhamlaFindsCard,
            _Event_FlashBackOrb04_BlackFerretsMeet,
            _Event_FlashBackOrb05_PineAndTannie,
            /// <summary>
            /// The empty-suffixed flashback slots hold values so that the members after them keep
            /// their numbers.
            /// </summary>
            _Event_FlashBackOrb06_,
            _Event_FlashBackOrb07_,
            _Event_FlashBackOrb08_,
            _Event_FlashBackOrb09_,
            _Event_WatchedFirstOpenWorldFlashbackOrb,
            _Event_PillarMountainsWaterFrozen,
            _Event_EvergrindSouthWaterFrozen,
            
            _Event_WatchedOrb01FirstTime,
            _Event_TalkToMarinoWithRapier,
            _Event_TalkToSteveWithPickaxe,
            /// <summary>
            /// This member lacks the leading underscore the others use, yet it sits in the
            /// auto-numbered run and takes the next value like any other. Renaming it keeps the
            /// value; moving it does not.
            /// </summary>
            StopSong_FadeTimeIs4TimesSubFlag,
            _Event_GotMirrorFromMirar,
            _Event_UnlockedPinesOffice,
            _Event_TalkedToPinesGhostAboutMemory,
            _Event_PickedUpEmptyRumBottle,
            _Event_PickedUpRestlessSpirit,
            _Event_MundisGhostDisappeared,
            _Event_MikisGhostSummoned,
            _Event_ShowForgottenTowerZoneTitle,
            _Event_BlackFerretsReturnToForm,
            _Event_TryToTakeIvysTreasure,
            _Event_GetSlimeCubeFromDalbedex,
            _Event_SproutPlantExamineAsClient,
            _Event_TalkedToFannyAfterBecomingPlayerFan,
            _Event_FannyCheer,
            _Event_BoughtFertilizerFromTrip,
            _Event_BoughtDesertRose,
            _Event_BeatBloodlustPuzzle,
            _Event_GotKobesTag,
            _Event_TalkToLeafcifer,
            _Event_UseFertilizer,
            _Event_CompletedWinterlandMathPuzzle,
            /// <summary>
            /// The trailing comment records 20263 for this member. That number holds only while the
            /// count of members above it in this block is unchanged.
            /// </summary>
            _Event_GotTriskele, // 20263,
            _Event_FindUgrasMap,
            _Event_GetPromotionalBalloon,
            _Event_TalkToCandyAfterEazsunSave,
            _Event_StartQuamerelMinigame,
            _Event_PlayerHasTalkedToQuamerelForFirstTime,
            _Event_PlayerHasWonQuamerelGame,
            _Event_SlimeAltar_PlacedGreenSlime,
            _Event_SlimeAltar_PlacedRedSlime,
            _Event_SlimeAltar_PlacedBlueSlime,
            _Event_SlimeAltar_PlacedOrangeSlime,
            _Event_SlimeAltar_WeaponSpawned,
            _Event_SlimeAltar_WeaponTaken,
            _Event_Mandarin_SmashedPumpkins,
            _Event_Mandarin_TalkedAfterSmashedPumpkins,
            _Event_Bark_TalkFirstTime,
            _Event_Bark_BoughtPot,
            _Event_GotFinalBookFromPenn,
            _Event_GotFinalBookFromPenn_ChoseLove,
            _Event_GotFinalBookFromPenn_ChosePower,
            _Event_GotFinalBookFromPenn_ChoseDuty,
            _Event_TalkedToSimonAfter_FlyingFortress,
            _Event_TalkedToSimonAfter_Season,
            _Event_TalkedToSimonAfter_TaiMing,
            _Event_TalkedToSimonAfter_GhostShip_NOTUSED,
            _Event_DigUpLizard,
            #endregion

            #region HeyListen
            /// <summary>
            /// HeyListen flags start at 20600, which caps the events block at 400 members.
            /// </summary>
            _HeyListen_Jar = 20600,
            _HeyListen_Crate,
            _HeyListen_Barrel,
            _HeyListen_Bush,
            _HeyListen_NPC,
            _HeyListen_Enemy,
            _HeyListen_EXP,
            _HeyListen_Energy,
            _HeyListen_LevelUp,
            _HeyListen_Loot,
            _HeyListen_Fishing,
            _HeyListen_Shield,
            _HeyListen_Introduction,
            _HeyListen_Introduction2,
            _HeyListen_BagBanter01,
            _HeyListen_Final,
            _HeyListen_NoGoWinter,
            _HeyListen_ShutUp,
            #endregion

            #region Readbook flags
            /// <summary>
            /// Book flags start at 20700.
            /// </summary>
            _ReadBook_OnGhosts = 20700,
            _ReadBook_OnTwilight,
            _ReadBook_Ugras,
            _ReadBook_TipsForAspiringCollectors,
            _ReadBook_ACaseAgainstMonsters,
            _ReadBook_EvolutionOfFaith,			
            _ReadBook_InTheRuinsOfADream,
            _ReadBook_TheCardAndTheGoddess,
            _ReadBook_TheDivineTrials,
            _ReadBook_CardsAndIllustration,
            /// <summary>
            /// This is 20700 + 10 = 20710, as its comment notes.
            /// </summary>
            _ReadBook_PennWryte_SummoningBook01,    // 20710
            _ReadBook_PennWryte_SummoningBook02,
            _ReadBook_PennWryte_SummoningBook03,
            _ReadBook_PennWryte_SummoningBook04,
            _ReadBook_PennWryte_SummoningBook05,
            _ReadBook_PennWryte_SummoningBook06a_Love,
            _ReadBook_PennWryte_SummoningBook06b_Duty,
            _ReadBook_PennWryte_SummoningBook06c_Power,

            /// <summary>
            /// This is the fixed upper end of the book range. Keeping it at 20999 lets a read-book
            /// check treat everything from 20700 up to this member as one span, however many books
            /// are added before it.
            /// </summary>
            _ReadBook_Last = 20999,
            #endregion

            #region Challenges

            /// <summary>
            /// Challenges start at 21000, directly after the book range's upper end.
            /// </summary>
            _Challenges_01_PapaEnter = 21000,
            _Challenges_01_PapaDefeated,
            _Challenges_RewardTrigger,
            _Challenges_ArbitraryCompletedArenaGauntlet,

            

            #endregion

            #region Roguelike
            /// <summary>
            /// Roguelike flags start at 22000. This first run must end before the explicit 22800
            /// below.
            /// </summary>
            _Roguelike_GigaSlimeDefeatedCutscene = 22000,
            _Roguelike_ChickenCoop01Clear,
            _Roguelike_ArbitraryChallengeClear,
            _Roguelike_ActivateGundamAlternateZoning,
            _Roguelike_BetmanAccept,
            _Roguelike_BetmanPunish,
            _Roguelike_BetmanReward,
            _Roguelike_BetmanTellBet,
            _Roguelike_NurseGetMedicine,
            _Roguelike_RedFishCaught,
            _Roguelike_ToyMachineDefeatedCutscene,
            _Roguelike_StartRunFromArcadia,
            _Roguelike_EnteredNewArcadiaForFirstTime,
            _Roguelike_AcceptedOrDeclinedGoldTransfer,
            _Roguelike_IsNightInArcadia,
            _Roguelike_ReturnedAfterFirstRun,
            _Roguelike_ReturnedAfter2ndRun,
            _Roguelike_ReturnedAfter3rdRun,
            _Roguelike_ReturnedAfter4thRun,

            _Roguelike_TalkedToMuffinTheFirstTime,
            _Roguelike_Seen_WorkmanCavelings,
            _Roguelike_ArriveNextTurn_WorkmanCavelings,
            _Roguelike_HasTalkedTo_Pine,
            _Roguelike_TalkedToCandyTheFirstTime,
            _Roguelike_Seen_TannieSaved,
            _Roguelike_TalkedToArenaReceptionistTheFirstTime,
            _Roguelike_ReturnToDojoGUI,
            _Roguelike_FarmGateClosed,
            _Roguelike_TalkedToOakForFirstTime,

            _Roguelike_FarmReturnAfterFirstCatch,
            _Roguelike_TalkedToChikaForFirstTime,

            _Roguelike_TalkedToAstrid,
            _Roguelike_CaughtARedSlime,
            _Roguelike_WorldOwnerBoughtDragonEgg,
            _Roguelike_HasSeenDragonEggHatched,
            _Roguelike_TalkedToOakAboutFirstExpansion,
            _Roguelike_EggInspect,
            _Roguelike_CheckForMoreNPCIntros,
            _Roguelike_TalkedToWeivForTheFirstTime,

            _Roguelike_RobinHasComeToTown,
            _Roguelike_BoughtEggFromChix,
            _Roguelike_GotSecondFlaskFromPott,
            _Roguelike_Seen_PottSaved,

            _Roguelike_LuigiHasComeToTown,
            _Roguelike_OldmanHasComeToTown,
            _Roguelike_Seen_BloomoReward,
            _Roguelike_LittleJHasBeenRescued,
            _Roguelike_LittleJIsReadyForBusiness,
            _Roguelike_BishopHasExplainedEssence,
            _Roguelike_HasSeenLood,
            _Roguelike_Seen_PapaGuard,
            _Roguelike_PapaGuardHasComeToTown,
            _Roguelike_LoodHasHatched,

            _Roguelike_PineGonnaGiveDistressSignalQuest,
            _Roguelike_TalkToRichieForTheFirstTime,
            _Roguelike_TalkToVavaniAndBilineInRun,
            _Roguelike_CammyHasComeToTown,
            _Roguelike_BossFightStarted,
            _Roguelike_ArenaHasExplainedPins,
            /// <summary>
            /// This is explicitly 22800, so town improvements are numbered independently of how
            /// many roguelike story flags precede them.
            /// </summary>
            _Roguelike_Improvement_Muffin = 22800,
            _Roguelike_Improvement_Candy,
            _Roguelike_Improvement_PlayerHouse,
            _Roguelike_Improvement_Tavern,
            _Roguelike_Improvement_Well,
            _Roguelike_Improvement_Cinema,
            _Roguelike_Improvement_Alchemist,
            _Roguelike_Improvement_Aquarium,
            _Roguelike_Improvement_Bank,
            _Roguelike_Improvement_Arena,

            _Roguelike_Improvement_FaeTree,
            _Roguelike_Improvement_Park,
            _Roguelike_Improvement_Dojo,
            _Roguelike_Improvement_Statue,
            _Roguelike_Improvement_ClockTower,
            _Roguelike_Improvement_Farm,
            _Roguelike_Improvement_RightTreesCleared,
            _Roguelike_Improvement_BottomTreesCleared,
            _Roguelike_Improvement_BridgeBuilt,
            _Roguelike_NPCSaved_Tannie,
            /// <summary>
            /// This is 22800 + 20 = 22820, as its trailing comment says. The comment only stays
            /// true while the 20 members before it, from Muffin to Tannie, are unchanged.
            /// </summary>
            _Roguelike_NPCSaved_Pott, // 22820
            /// <summary>
            /// The numbered NPC slots reserve values so that later members stay fixed.
            /// </summary>
            _Roguelike_NPCSaved_3,
            _Roguelike_NPCSaved_Winato,
            _Roguelike_NPCSaved_Mesido,
            _Roguelike_NPCSaved_6,

            _Roguelike_NPCSaved_7,
            _Roguelike_NPCSaved_8,
            _Roguelike_BankImprovement_LifeInsuranceLevel1_LoodEgg,
            _Roguelike_BankImprovement_LifeInsuranceLevel2_BuyIt,
            _Roguelike_BankImprovement_LifeInsuranceLevel3,
            /// <summary>
            /// This is 22830, ten after _Roguelike_NPCSaved_Pott.
            /// </summary>
            _Roguelike_PinsUnlocked,  // 22830

            _Roguelike_FirstCatalystUnlocked,
            _Roguelike_SecondCatalystUnlocked,
            _Roguelike_ThirdCatalystUnlocked,
            _Roguelike_FirstCatalystUnlocked_Returned,
            _Roguelike_SecondCatalystUnlocked_Returned,
            _Roguelike_ThirdCatalystUnlocked_Returned,
            /// <summary>
            /// This is 22837, the last member of the roguelike block. Appending here pushes values
            /// toward the bow block at 23000.
            /// </summary>
            _Roguelike_TalkedToBishopAboutCatalysts,  // 22837
            #endregion

            #region Bow levels
            /// <summary>
            /// Bow levels begin at level 2 because the flags mark upgrades. They run from 23000 to
            /// 23004.
            /// </summary>
            _Bow_Level2 = 23000,
            _Bow_Level3,
            _Bow_Level4,
            _Bow_Level5,
            _Bow_Level6,
            #endregion

            #region Roguelike RUN specific
            /// <summary>
            /// The First and Last members frame the per-run range 23100 to 23999. Run-specific
            /// flags must sit between them so a range test over those two values covers them all.
            /// </summary>
            _RoguelikeRUN_First = 23100,
            _RoguelikeRUN_TalkedToAstridRedApple, // 23101
            _RoguelikeRUN_TalkedToChixDragonEgg,
            _RoguelikeRUN_ShadierMerchant_LookItem,
            /// <summary>
            /// This is fixed at 23999 so that adding run flags above it never moves the range end.
            /// </summary>
            _RoguelikeRUN_Last = 23999,
            #endregion

            #region Roguelike ARENA specific
            /// <summary>
            /// The countdown range is 24000 to 24999, framed the same way as the run range above.
            /// </summary>
            _RoguelikeCOUNTDOWN_First = 24000,
            _RoguelikeCOUNTDOWN_Osro,
            _RoguelikeCOUNTDOWN_Last = 24999,
            #endregion
            #region Debug
            /// <summary>
            /// Debug flags sit at 40000, far above every gameplay block.
            /// </summary>
            _Debug_PhasingPrototypeRezone = 40000,
            _Debug_PhasingPrototypeFlipSwitched = 40001,

            #endregion
        }
        #endregion


        /// <summary>
        /// This constructor does nothing. The class exists to hold the nested enum.
        /// </summary>
        public FlagCodex()
        {
        }
    }
}
