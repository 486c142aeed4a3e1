/*
 * Builds dynamic environment objects from their type numbers. GetObjectInstance picks a class for
 * each ObjectTypes value in one switch. Values that no case names reach the default branch: the
 * InGroup ranges there turn the gaps near the breakables, mushrooms and pushable blocks into those
 * classes, and anything else becomes a bare DynamicEnvironment. After the switch it stamps the
 * type and gives any object still without animations a single look, loaded from the region's
 * content under the type's enum name. Then, by the object's runtime class, it adds the colliders,
 * extra looks and settings that those classes read. The extra looks are cut from that first look's
 * sheet by OfLook and chained with AtEnd, so those steps must run after the default look exists.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class DynamicEnvironmentCodex
    {
        /// <summary>When false, the server does not announce newly created objects to its clients.</summary>
        public static bool bClientCreationEnabled = true;

        /// <summary>
        /// The switch cases and the InGroup ranges compare these numbers, not the order of the
        /// names. The name itself is the sprite file GetObjectInstance loads. Renumbering a type
        /// can move it into or out of a range, and renaming it changes which texture it asks for. A
        /// few names share a value (ElderTrapRoot, _EnvironmentObject_RootedPlayer, _Chestholder),
        /// and C# allows each shared value only one case label.
        /// </summary>
        public enum ObjectTypes
        {
            /// <summary>
            /// Null (0) has no case and sits below the breakable range, which starts at 1. It
            /// becomes a bare DynamicEnvironment that loads the sprite named Null.
            /// </summary>
            Null = 0,
            /// <summary>
            /// The bushes take 1 to 3, but InGroup(Bush, 5) spans 1 to 5, so the unnamed values 4
            /// and 5 also become breakables.
            /// </summary>
            Bush = 1,
            BushOrange = 2,
            Bush_Winter = 3,
            /// <summary>
            /// The jars take 6 to 9 of the range 6 to 11 that the default branch treats as
            /// breakables. 10 and 11 have no names here.
            /// </summary>
            Jar = 6,
            Jar_TaiMingPast = 7,
            Jar_TaiMingPresent = 8,
            CyberJar = 9,
            /// <summary>
            /// The crates span 12 to 22 of the breakable range 12 to 24. The TaiMing old crates (18
            /// to 21) lie inside it but have their own case, and a case label is matched before the
            /// default branch is reached.
            /// </summary>
            Crate_Single = 12,
            Crate = 13,
            CrateIcy = 14,
            Crate_GhostShip = 15,
            Crate_GhostShipB = 16,
            Crate_TaiMingWhole = 17,
            Crate_TaiMing_OldA = 18,
            Crate_TaiMing_OldB = 19,
            Crate_TaiMing_OldC = 20,
            Crate_TaiMing_OldD = 21,
            _Misc_CrateOne = 22,
            /// <summary>
            /// Barrels use 25 to 30 of the range 25 to 35. The TaiMing old barrels (28 to 30) are
            /// caught by their own case, so they build TaiMingPresentBarrel and not NewBreakable.
            /// </summary>
            Barrel = 25,
            Barrel_GhostShip = 26,
            Barrel_TaiMingWhole = 27,
            Barrel_TaiMing_OldA = 28,
            Barrel_TaiMing_OldB = 29,
            Barrel_TaiMing_OldC = 30,
            SummerFaeThorns = 40,
            // The mushrooms: 60 to 64 (the spinsect challenges', the kill-in-order room's, the autumn
            // hydra's) and 65 to 69 (the Mt Bloom shrooms'), as their makers number them.
            BlindingMushroom01 = 60,
            DamagingThorn_Ice_Delayed = 48,
            DamagingThorn_IceMice_NoCollider = 49,
            /// <summary>
            /// 50 opens the pushable range 50 to 53 (InGroup width 4). The unnamed 51 to 53 become
            /// GenericPushableThing through it and so also get its box collider and PuzzleBlock
            /// category.
            /// </summary>
            _Puzzle_World_Dragon = 50,
            /// <summary>
            /// Bomb and InvariantHugeRock1 (58, 59) sit just below the mushroom range 60 to 69,
            /// outside it, and each has its own case.
            /// </summary>
            Bomb = 58,
            InvariantHugeRock1 = 59,
            // The green slimes (SlowSlime reads them as one range) past the last number.
            GreenSlimeParticle_01 = 449,
            SlowSlime = 450,
            EnvSlowSlime = 451,
            DYNAMIC__SLOW_PUDDLE = 452,
            EnemyRelated_SlowSlime = 453,
            _AttackDeco_SlowSlime = 454,
            CloudEffect_BossPapaSlime_SlowSlimeLarge = 455,
            CloudEffect_BossPapaSlime_SlowSlimeMedium = 456,
            CloudEffect_BossPapaSlime_SlowSlimeSpintrail = 457,
            PapaRainOfDoom_Green = 458,
            /// <summary>
            /// The red slimes restart at 70, the first value past the mushroom range (60 + 10).
            /// They have their own case to SlowSlime, so the range never sees them.
            /// </summary>
            RedSlimeParticle_01 = 70,
            CloudEffect_BossPapaSlime_SlowSlimeLarge_Red = 71,
            CloudEffect_BossPapaSlime_SlowSlimeMedium_Red = 72,
            CloudEffect_BossPapaSlime_SlowSlimeSpintrail_Red = 73,
            CloudEffect_CarpetSlowSlime_Red = 74,
            PapaRainOfDoom_RedInsta = 75,
            PapaRainOfDoom_Red = 76,
            AboardMainShip = 77,
            AmbientBird_Black = 78,
            AmbientBird_Brown = 79,
            AmbientBird_Owl = 80,
            AmbientBounceCrap_CrateBlackA = 81,
            AmbientBounceCrap_CrateBlackB = 82,
            AmbientBounceCrap_CrateRedA = 83,
            AmbientBounceCrap_CrateRedB = 84,
            AmbientBounceCrap_CrateRedC = 85,
            AmbientBounceCrap_CrateRedD = 86,
            AmbientBounceCrap_CrateRedE = 87,
            AmbientBounceCrap_CrateRedF = 88,
            AmbientBounceCrap_CrateYellowB = 89,
            AmbientBounceCrap_CrateYellowC = 90,
            AmbientBounceCrap_CrateYellowD = 91,
            AmbientBounceCrap_DollPartA = 92,
            AmbientBounceCrap_DollPartB = 93,
            AmbientBounceCrap_DollPartC = 94,
            AmbientBounceCrap_DollPartD = 95,
            AmbientBounceCrap_DollPartE = 96,
            AmbientBounceCrap_DollPartF = 97,
            AmbientBounceCrap_DollPartG = 98,
            AmbientButterfly_Blue = 99,
            AmbientButterfly_Green = 100,
            AmbientButterfly_Pink = 101,
            AmbientButterfly_Purple = 102,
            AmbientButterfly_White = 103,
            AmbientButterfly_Yellow = 104,
            AmbientDuck_Yellow = 105,
            AmbientFish_Big = 106,
            AmbientFish_Small = 107,
            AmbientFollowButterfly_Blue = 108,
            AmbientFollowButterfly_Green = 109,
            AmbientFollowButterfly_Pink = 110,
            AmbientFollowButterfly_Purple = 111,
            AmbientFollowButterfly_White = 112,
            AmbientFollowButterfly_Yellow = 113,
            AmbientFollowInsect_Level1 = 114,
            AmbientFollowInsect_Level3 = 115,
            AmbientFollowInsect_Level4 = 116,
            AmbientFollowInsect_PooHatFly = 117,
            AmbientLizard_Red = 118,
            AmbientTinySpider = 119,
            AmbientTumbleWeed = 120,
            ArcadeModeFinalChest = 121,
            BackToArenaReception = 122,
            BambooMiki = 123,
            BambooSmall = 124,
            BambooTall = 125,
            BarrelOpenChest = 126,
            BarrelOpenChestLinear = 127,
            BigButterfly_Blue = 128,
            BigButterfly_Green = 129,
            BigButterfly_Magenta = 130,
            BigButterfly_Pink = 131,
            BigButterfly_Purple = 132,
            BigButterfly_Red = 133,
            BigButterfly_Teal = 134,
            BigButterfly_Yellow = 135,
            BigCactusHealth1 = 136,
            BigCactusHealth3 = 137,
            BigCactusHealth4 = 138,
            BigCactusHealth6 = 139,
            BigCactusHealth7 = 140,
            BigCactusHealth9 = 141,
            BlueSlime = 142,
            BombA = 143,
            BossBedFire = 144,
            Boulder = 145,
            BoulderPushable = 146,
            BowgameTarget = 147,
            BrinicleSliding = 148,
            BurnableEnvironment = 149,
            CHQMainAtriumToMemIslands = 150,
            CactusPotHeavy = 151,
            AmbientBird_White = 152,
            Chest_Generic_BrassKey = 153,
            ClothPile_Colored = 154,
            CloudEffect_Ice = 155,
            /// <summary>
            /// This name carries 377 and Tomato carries 156, out of the running order of their
            /// neighbours. Lookup goes by value alone, so where a name sits in the list changes
            /// nothing.
            /// </summary>
            CloudEffect_QueenBee_HoneySlow = 377,
            AmbientLizard_Yellow = 157,
            Coop_Roaming = 158,
            Crate_Damaging_WindsweptDiscus = 159,
            DEO_SporeBall_Poison = 160,
            DE_Lostwood_PlaygroundGeanFasVid = 161,
            DamagingCrate = 162,
            DamagingCrateA = 163,
            DamagingCrateH = 164,
            DamagingThorn = 165,
            DamagingThorn_ArenaVersion = 166,
            DamagingThorn_AutoDelayed = 167,
            DamagingThorn_AutoDelayed_SeasonChangeSpecal = 168,
            DamagingThorn_Delayed = 169,
            DamagingThorn_Electric_Auto = 170,
            DamagingThorn_Halloween_AutoDelayed = 171,
            DamagingThorn_Halloween_Delayed = 172,
            DamagingThorn_IceMice = 173,
            DamagingThorn_IceMice_AutoDelayed = 174,
            DamagingThorn_IceMice_Delayed = 175,
            DamagingThorn_NormalWFlashEffect = 176,
            DamagingThorn_Spawner = 177,
            DebuffSporeBall = 178,
            Debuff_Root_Teal = 179,
            DelayedThornAttack = 180,
            DelegateInteractionTrigger = 181,
            DesertBirdEgg = 182,
            DialogInteractionTrigger = 183,
            DialogueInteractionTrigger_EvergrindMarketRing = 184,
            DialoguePopUp = 185,
            DialogueTriggerPlate = 186,
            Dummy01 = 187,
            Dummy02 = 188,
            DynamicTrigger = 189,
            /// <summary>
            /// An alias of Debuff_Root_Teal (179). Being the same value, it builds a RootedPlayer
            /// with that case's 300 HP and loads the same sprite file.
            /// </summary>
            ElderTrapRoot = Debuff_Root_Teal,
            ElmevoBlessingChest = 191,
            Emitter_ChimneySmoke = 192,
            EnemyDisplayGoblet = 193,
            EvilEyeballExplosion = 194,
            FaeElderGrassThorn = 195,
            FencebarrierFlLongYel = 196,
            FireTreeStump = 197,
            FishingPlate = 198,
            Fishing_Plate = 199,
            FlagTriggerPlate = 200,
            FlowerBush1 = 201,
            FlowerBush2 = 202,
            FlowerBush3 = 203,
            FlyingFortress_Chest = 204,
            FortressElevatorHead = 205,
            FrostPatch = 206,
            FrozenPlayer = 207,
            FutureThorn = 208,
            Gate_Desert_MathGate = 209,
            GhostShipCaptainGate = 210,
            Aquarium = 211,
            GhostShipTorch = 448,
            GhostShip_CaptainBones_BigBubble = 212,
            GhostShip_CaptainBones_Bridge = 213,
            GhostShip_CaptainBones_RandomThing = 214,
            GhostShip_CaptainBones_RandomThingPlatform = 215,
            GhostShip_CaptainBones_WaterPit = 216,
            GhostShip_LivingPainting = 217,
            GhostSpawningCrateArchetype = 218,
            GhostUltimateSlimeSpawnerA = 219,
            Ghostship_FinalKitchenBruleHead = 220,
            GiantCactus_BigArmsOrange = 221,
            GiantCactus_BigArmsRed = 222,
            GiantCactus_BigOrange = 223,
            GiantCactus_BigRed = 224,
            GiantCactus_BigYellow = 225,
            GiantCactus_SmallOrange = 226,
            GiantCactus_SmallRed = 227,
            GiantCactus_SmallYellow = 228,
            GundamCrewDoor = 229,
            GundamHoles = 230,
            GundamJumpdownStuff = 231,
            HealthCrystal = 232,
            HoneySlow_Hydra = 233,
            Housing_Cutout_Chicken = 234,
            Housing_Cutout_Snowbacca = 235,
            Housing_Cutout_Wedding = 236,
            IceDebuffArea = 237,
            InteractiveMessageTrigger = 238,
            JornalKitchen = 239,
            JumpDown = 240,
            KingweedCrate = 241,
            KitchenMisc04 = 242,
            LODesertFlyingTempleAnchor = 243,
            Landmine_Rockets = 244,
            LargeRecom_Documents = 245,
            Level_WaterSlippery = 246,
            LockedChest = 247,
            LoodBall_Gold = 248,
            LoodBall_Health = 249,
            LoodBall_Pin = 250,
            LoodBall_Talent = 251,
            LoodBall_Treasure = 252,
            Machine_Jumpy = 253,
            MathPressurePlate = 254,
            MegamanOrb = 255,
            MemoryBattle_Gate = 256,
            Monkeys_Barrel = 257,
            Monkeys_Sword = 258,
            MonsterSpawn_PapaSlimePrisonRain = 259,
            MonsterSpawn_PapaSlimePrisonRain_Red = 260,
            MonsterSpawn_PapaSlimeRain = 261,
            MonsterSpawn_PapaSlimeRain_Red = 262,
            MountainRock_Smaller = 263,
            MtBloomBigCrystal01 = 264,
            MtBloomBigCrystal02 = 265,
            MtBloomBigCrystal03 = 266,
            MtBloomBigCrystal04 = 267,
            MtBloomBigCrystal05 = 268,
            MtBloomCrystal01 = 269,
            MtBloomCrystal02 = 270,
            MtBloomCrystal03 = 271,
            MtBloomCrystal04 = 272,
            MtBloomCrystal05 = 273,
            MtBloomSignA = 274,
            MultiplayerChest = 275,
            MultiplayerChest_ArcadeModeFinishElmevoChest = 276,
            MultiplayerChest_GhostShip_GhostChest = 277,
            MultiplayerChest_TaiMingPast = 278,
            MysteryChest_SpinBarrel = 279,
            NeutralPuzzleBox = 280,
            OverlandDestructibleMediumCrate_Physical = 281,
            PapaPrison_Rain = 282,
            PapaSlimeGoesRain = 283,
            PapaSlimeGroundSplash = 284,
            PapaSlimePrison = 285,
            PapaSlimePrisonExplode = 286,
            PapaSlimePrisonS = 287,
            PapaSlime_GreenSlimePrison = 288,
            PapaSlime_GreenSlimePrisonFloor = 289,
            PapaSlime_GreenSlimePrison_Red = 290,
            PapaSlime_RedSlimePrisonFloor = 291,
            PhasePlate = 292,
            PhaseShiftPlate = 293,
            PillarHighEmpty = 294,
            Puddle = 295,
            PumpkinA = 296,
            PumpkinB = 297,
            PumpkinBig = 298,
            PumpkinC = 299,
            PumpkinD = 300,
            PumpkinE = 301,
            PushableImmovableBagman32 = 302,
            PushableImmovableBagman33 = 303,
            PuzzleRuneBlock01 = 304,
            PuzzleRuneBlock01_GhostShip = 305,
            PuzzleStopBlock01 = 306,
            PuzzleThingy_Sprout = 307,
            Puzzlish_Desert_LaserBlockingRock_Large = 308,
            Puzzlish_Desert_LaserBlockingRock_Medium = 309,
            Puzzlish_Desert_LaserBlockingRock_Small = 310,
            Puzzlish_SeasonChangeOrb_Autumn = 311,
            Puzzlish_SeasonChangeOrb_Dead = 312,
            Puzzlish_SeasonChangeOrb_Summer = 313,
            Puzzlish_SeasonChangeOrb_Winter = 314,
            Puzzlish_TaiMing_MonkeyThrowPile_BotLeft = 315,
            Ghostship_CorridorStairs = 316,
            GhostShip_TelekineticThing_SplittingBubble = 317,
            GhostShip_TelekineticThing_Bridge = 318,
            GhostShip_TelekineticThing_Cannonball = 319,
            GhostShip_TelekineticThing_RandomThingy = 320,
            GhostShip_TelekineticThing_LivingSkull = 321,
            GhostShip_TelekineticThing_SailorHat = 322,
            GhostShip_TelekineticThing_OilLampMolotov = 323,
            Puzzlish_TaiMing_MonkeyThrowPile_Right = 324,
            Puzzlish_TaiMing_MonkeyThrowThing_Barrel = 325,
            Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel = 326,
            Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel_Metal = 327,
            Puzzlish_TaiMing_PushableBeerKeg = 328,
            Puzzlish_TaiMing_PushableFloatingBlock = 329,
            Puzzlish_TaiMing_PushableFloatingBlock_Present = 330,
            Quest_SuperChickenCoop = 331,
            GhostEye_VerticalBulletHellSpawner = 332,
            RedSlime_WaveSpawner = 333,
            ReplicatingThorn = 334,
            Rock = 335,
            RogueLike_EmptyTimeRift = 336,
            RogueLike_SCClimbUpBottomTest = 337,
            RogueLike_SCClimbUpLeftTest = 338,
            RogueLike_SCClimbUpRightTest = 339,
            RogueLike_SCLilyPad = 340,
            RogueLike_SCWarpTriggerTop = 341,
            Roguelike_Cow = 342,
            RoseThorn_Basic = 343,
            SchoolBell = 344,
            SeasonChangeOrb = 345,
            ShadowSlimePrisonPapa = 346,
            SkeletonHat = 347,
            SlimeExplosionLateDangerous = 348,
            SlimeExplosionLateDefensive = 349,
            SlimeHammerRegular = 350,
            SlimeHealRain = 351,
            SlimyControl = 352,
            SlipperyArea = 353,
            SlipperySurface = 354,
            SmashBall = 355,
            EffectEmitter = 356,
            Special_FlagInteractionTrigger = 357,
            Special_TimeRift = 358,
            _TornadoedPlayer = 359,
            _FrozenPlayer = 360,
            Spikeball = 361,
            SpinCrystal = 362,
            SummerElderGrowingThorn = 363,
            SwitchLever = 364,
            TaiMingShakeDummy = 365,
            Teleport_1 = 366,
            Teleporter_SkyTemple = 367,
            TheCrownTriggerCrate = 368,
            ThornPlant = 369,
            ThrowThing_BouncingBarrelA = 370,
            ThrowThing_BouncingBarrelB = 371,
            ThrowThing_Rock = 372,
            ThrowingPile_Grass = 373,
            ThrowingPile_Rock = 374,
            ThrowingPile_RockAlt = 375,
            TimeRift = 376,
            Tomato = 156,
            CrystalForceField = 378,
            ToyFactory_Gate01 = 379,
            TrainSwitchLever2 = 380,
            TriggerDialogue = 381,
            Trigger_PhaseBurst = 382,
            VaseGroup1_CameraVases = 383,
            VaseGroup2_CameraVases = 384,
            VaseGroup3_CameraVases = 385,
            VaseGroup4_CameraVases = 386,
            WaterLeaf01 = 387,
            WaterLeaf02 = 388,
            WaterLeaf03 = 389,
            Watermelon = 390,
            Zhamla_EarthThorn = 391,
            Zhamla_SlipperySurface = 396,
            _000340_Chest_Main = 393,
            _AmbientFish = 394,
            FlagInteractionTrigger = 395,
            _AttackDeco_PapaSlimeBossBladeSpin = 392,
            DialogueInteractionTrigger = 397,
            _AttackDeco_RedSlimeHammerDown = 398,
            TeleportField = 399,
            _Boss_Zhamla_IceSpikes = 400,
            _BowgameTargetShort = 401,
            _Chest_MarinoMansion_FertilizerMapChest = 402,
            _Chest_NotDoneCode_TimeTemple_FallingPuzzleRoom = 403,
            // The blessing shrine's chest: the room makes it by this name, ElmevoStatueChest knows it by the other.
            _Chestholder = ElmevoBlessingChest,
            _Elmevo_BigChest = 405,
            _EnemyInteractableTypes_Winter_Ice_CoverAreaSlippery = 406,
            _Enemy_PapaBossPrison = 407,
            _EnvironmentDamagePlayer = 408,
            /// <summary>
            /// Another alias of Debuff_Root_Teal. Everything the 179 case and the later steps do
            /// applies to it unchanged.
            /// </summary>
            _EnvironmentObject_RootedPlayer = Debuff_Root_Teal,
            _Farm_ComposterWithSolution = 410,
            _Farm_FarmaFieldGrass = 411,
            _Farm_PilableStrawBundle = 412,
            _Gate_Desert_DragonPuzzle = 413,
            _Housing_CatFoodBowlInteractionBox = 414,
            _Telefield_OneWay = 415,
            _IceBlizzard_SlipperyAura = 416,
            _Interactable_Calendar_Teleport_ToArcadia = 417,
            _MainStory_SkyTemple_FloorBreak1 = 418,
            _MainStory_SkyTemple_OrbOfMos = 419,
            _Marker_NotDoneCode_TimeTemple_Zone02PuzzleRoom_FallingStatueButtonPlate_HeadStatue = 420,
            _Misc_BigQuestion_Map15 = 421,
            _Misc_BigQuestion_Map15_Red = 422,
            _MuffinSign = 423,
            _PhaseShiftPlate = 424,
            _PhaseShiftPlate_GundamHand = 425,
            _Puzzle_FishingPlate = 426,
            _Puzzle_Winterland_GlockenSpiel = 427,
            _Puzzle_Winterland_Sprout = 428,
            _Regular_Unique_OutdoorsSlime2_BrokenPrison = 429,
            _RogueLike_ArcadiaFlagSign = 430,
            _Special_BasicChest = 431,
            _Special_DialogueInteractionTrigger = 432,
            _Special_FlagTriggerPlate = 433,
            _Special_Gate = 434,
            _Special_JumpDown = 435,
            _Special_PhaseShiftPlate = 436,
            _Special_SteamCannon = 437,
            _Special_TeleportPlate = 438,
            _Special_Winterland_BigSummerlandButterfly = 439,
            _Special_Winterland_ClockCaveBridge = 440,
            _Spell_Bomb_Bounce = 441,
            _Spiker01 = 442,
            _TimeShiftBell = 443,
            _Unique_Damistrum_BIGWALLPAPER = 444,
            _Unique_FlyingTemple_KeyPuzzleRoomReceiver = 445,
            _Unique_TaiMing_Zone03_TalkToShiiduTrigger = 447,
            __DialogueInteractionTrigger = 446,
        }

        /// <summary>
        /// GetObjectInstance sets PuzzleBlock for GenericPushableThing and Interactable for
        /// InteractableDynamic objects. It never assigns General itself.
        /// </summary>
        public enum ObjectCategories
        {
            General,
            Interactable,
            PuzzleBlock,
        }

        /// <summary>
        /// Backed by ushort and numbered from 0 in declaration order, so _Idle is 0 and
        /// _Winato_Idle is 12. Inserting a name shifts every value after it.
        /// </summary>
        public enum AnimationStates : ushort
        {
            _Idle,
            _Open,
            Sleeping,
            Angry_Idle,
            Angry_LockOn,
            _CityWitch_Idle,
            _HalloweenCandyWitch_Idle,
            _LittleJohnHeal_Idle,
            _MesidoChild_Idle,
            _MesidoShrineAKG_Off_Closed,
            _MesidoShrineAKG_Off_Opened,
            _PottSteeringRat_Idle,
            _Winato_Idle,
        }

        /// <summary>
        /// A half-open range test on the enum's numbers: enFirst + iWidth is the first value past
        /// the group. Example: for value 64, InGroup(64, BlindingMushroom01, 10) checks 64 &gt;= 60
        /// and 64 &lt; 70, which is true. 70 (RedSlimeParticle_01) fails the same test.
        /// </summary>
        private static bool InGroup(ObjectTypes enType, ObjectTypes enFirst, int iWidth)
        {
            return enType >= enFirst && enType < enFirst + iWidth;
        }

        /// <summary>
        /// An animation of an object's one look (the sheet of its first animation): iFrames frames
        /// of iTicks ticks each, the given instructions at its end.
        /// </summary>
        private static Animation OfLook(Animation xLook, ushort iID, byte byDirection, int iTicks, int iFrames, Animation.LoopSettings enLoop, params AnimationInstruction[] axAtEnd)
        {
            // The texture, position offset and cell size all come from xLook, so every derived
            // animation draws from the same sheet with the same centre. iFrames is passed twice,
            // once after iTicks and once after the two zeroes. Example: OfLook(xLook, 1, 0, 4, 7,
            // Clamp) gives 7 frames of 4 ticks, 28 ticks in all.
            return new Animation(iID, byDirection, xLook.txTexture, xLook.v2PositionOffset, iTicks, iFrames, xLook.iCellWidth, xLook.iCellHeight, 0, 0, iFrames, enLoop,
                Animation.CancelOptions.IgnoreIfPlaying, false, false, axAtEnd);
        }

        private static AnimationInstruction AtEnd(AnimInsEvent.EventType enEvent, float fValue)
        {
            // Wraps one event in the TriggerAtEnd criterion. Callers pass several of these to a
            // single clip, for example callbacks followed by a SwitchAnimation, and all of them
            // belong to that clip's end.
            return new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(enEvent, fValue));
        }

        /// <summary>
        /// A plain breakable (jar, crate, bush, barrel...): it blocks movement, attacks on the
        /// DynamicEnvironment layer hit it, and the first hit breaks it (CrateArchetype.Destroy:
        /// loot, removal). No file pins its sizes or loot; plain picks: a sphere of radius 8
        /// blocks, one of radius 10 takes hits, and it always drops one small silver coin.
        /// </summary>
        private static CrateArchetype NewBreakable()
        {
            // Movement sphere of radius 8 and weight 20. The hitbox below has radius 10, so it
            // reaches 2 pixels beyond the body that blocks movement.
            CrateArchetype xCrate = new CrateArchetype(1);
            xCrate.xCollisionComponent.xMovementCollider = new SphereCollider(8f, Vector2.Zero, xCrate.xTransform, 20f, xCrate);
            xCrate.xCollisionComponent.AddHitboxCollider(new SphereCollider(10f, Vector2.Zero, xCrate.xTransform, 10f, xCrate), Collider.ColliderLayers.DynamicEnvironment);
            xCrate.bDestroyOnHit = true;
            // A chance of 100000 out of 100000 is a sure drop: Next(100000) returns 0 to 99999,
            // which is always below the chance. With one roll, each break yields exactly one coin.
            xCrate.lxLootTable.Add(new DropChance(100000, ItemCodex.ItemTypes._Coin_SmallSilver, 1));
            return xCrate;
        }

        /// <summary>Creates the DynamicEnvironment subclass that stands for enType.</summary>
        public static DynamicEnvironment GetObjectInstance(ObjectTypes enType, Level.WorldRegion enRegion)
        {
            DynamicEnvironment xDE;
            // Each case only constructs the object. The shared steps after the switch (type,
            // default look, colliders and looks by class) apply to whatever ends up in xDE.
            // Routing a type to a class here therefore also gives it that class's later setup.
            switch (enType)
            {
                // Plain breakables. Each gets NewBreakable's colliders and sure coin here, and
                // later the one-frame default look from the sprite named after its own type.
                case ObjectTypes.Bush: case ObjectTypes.BushOrange: case ObjectTypes.Bush_Winter: case ObjectTypes.Jar:
                case ObjectTypes.Jar_TaiMingPast: case ObjectTypes.Jar_TaiMingPresent: case ObjectTypes.CyberJar: case ObjectTypes.Crate_Single:
                case ObjectTypes.Crate: case ObjectTypes.Crate_GhostShip: case ObjectTypes.Crate_GhostShipB: case ObjectTypes.Crate_TaiMingWhole:
                case ObjectTypes._Misc_CrateOne: case ObjectTypes.Barrel: case ObjectTypes.Barrel_GhostShip:
                case ObjectTypes.Barrel_TaiMingWhole:
                case ObjectTypes.BigCactusHealth1: case ObjectTypes.BigCactusHealth3:
                case ObjectTypes.BigCactusHealth4: case ObjectTypes.BigCactusHealth6: case ObjectTypes.BigCactusHealth7:
                case ObjectTypes.BigCactusHealth9: case ObjectTypes.CactusPotHeavy: case ObjectTypes.ClothPile_Colored: case ObjectTypes.Dummy01:
                case ObjectTypes.Dummy02: case ObjectTypes.EvilEyeballExplosion: case ObjectTypes.HealthCrystal: case ObjectTypes.KitchenMisc04:
                case ObjectTypes.OverlandDestructibleMediumCrate_Physical: case ObjectTypes.PumpkinA: case ObjectTypes.PumpkinB:
                case ObjectTypes.PumpkinC: case ObjectTypes.PumpkinD: case ObjectTypes.PumpkinE: case ObjectTypes.TaiMingShakeDummy:
                case ObjectTypes.Tomato: case ObjectTypes.Watermelon: case ObjectTypes.Zhamla_EarthThorn:
                case ObjectTypes._Farm_ComposterWithSolution: case ObjectTypes._Farm_FarmaFieldGrass: case ObjectTypes._Farm_PilableStrawBundle:
                    xDE = NewBreakable();
                    break;
                // These five share PhaseBlockingRock_BackAndForth despite their different names.
                // Only enType and the sprite file differ between them.
                case ObjectTypes.CrateIcy: case ObjectTypes.BarrelOpenChest: case ObjectTypes.BarrelOpenChestLinear: case ObjectTypes.BoulderPushable:
                case ObjectTypes.Spikeball:
                    xDE = new PhaseBlockingRock_BackAndForth();
                    break;
                // Thorns and damaging crates. After the switch each one also gets the radius 10
                // ThornDamage attack phase and bDestroyOnHit.
                case ObjectTypes.SummerFaeThorns: case ObjectTypes.DamagingThorn_Ice_Delayed: case ObjectTypes.DamagingThorn_IceMice_NoCollider:
                case ObjectTypes.Crate_Damaging_WindsweptDiscus: case ObjectTypes.DamagingCrate: case ObjectTypes.DamagingCrateA:
                case ObjectTypes.DamagingCrateH: case ObjectTypes.DamagingThorn: case ObjectTypes.DamagingThorn_ArenaVersion:
                case ObjectTypes.DamagingThorn_AutoDelayed_SeasonChangeSpecal: case ObjectTypes.DamagingThorn_Delayed:
                case ObjectTypes.DamagingThorn_Electric_Auto: case ObjectTypes.DamagingThorn_Halloween_AutoDelayed:
                case ObjectTypes.DamagingThorn_Halloween_Delayed: case ObjectTypes.DamagingThorn_IceMice:
                case ObjectTypes.DamagingThorn_IceMice_AutoDelayed: case ObjectTypes.DamagingThorn_IceMice_Delayed:
                case ObjectTypes.DamagingThorn_NormalWFlashEffect: case ObjectTypes.DelayedThornAttack: case ObjectTypes.FaeElderGrassThorn:
                case ObjectTypes.KingweedCrate: case ObjectTypes.RoseThorn_Basic: case ObjectTypes.ThornPlant:
                case ObjectTypes._EnvironmentDamagePlayer: case ObjectTypes._Spiker01:
                    xDE = new DamagingCrateArchetype(1);
                    break;
                // Only 60 has a name. 61 to 69 reach the same class through the mushroom range in
                // the default branch.
                case ObjectTypes.BlindingMushroom01:
                    xDE = new BlindingMushroom();
                    break;
                // Every type here becomes GenericPushableThing. After the switch it gets the 16 by
                // 16 box movement collider and the PuzzleBlock category.
                case ObjectTypes._Puzzle_World_Dragon: case ObjectTypes.Boulder: case ObjectTypes.FortressElevatorHead:
                case ObjectTypes.MountainRock_Smaller: case ObjectTypes.PushableImmovableBagman32: case ObjectTypes.PushableImmovableBagman33:
                case ObjectTypes.PuzzleStopBlock01:
                case ObjectTypes.Ghostship_CorridorStairs: case ObjectTypes.Puzzlish_TaiMing_PushableBeerKeg:
                case ObjectTypes.Puzzlish_TaiMing_PushableFloatingBlock: case ObjectTypes.Puzzlish_TaiMing_PushableFloatingBlock_Present:
                case ObjectTypes.Rock:
                    xDE = new GenericPushableThing();
                    break;
                // DynamicTrigger and the bounce spell's bomb build the same Bomb as Bomb and
                // BombA. They therefore receive the eight bomb looks and bDestroyOnHit below.
                case ObjectTypes.Bomb: case ObjectTypes.BombA: case ObjectTypes.DynamicTrigger: case ObjectTypes._Spell_Bomb_Bounce:
                    xDE = new Bomb(1);
                    break;
                case ObjectTypes.InvariantHugeRock1:
                    xDE = new FallingRock();
                    break;
                // Every slime here, BlueSlime included, becomes a SlowSlime. Each later gets the
                // radius 20 debuff collider.
                case ObjectTypes.GreenSlimeParticle_01: case ObjectTypes.SlowSlime: case ObjectTypes.EnvSlowSlime:
                case ObjectTypes.DYNAMIC__SLOW_PUDDLE: case ObjectTypes.EnemyRelated_SlowSlime: case ObjectTypes._AttackDeco_SlowSlime:
                case ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeLarge: case ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeMedium:
                case ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeSpintrail: case ObjectTypes.PapaRainOfDoom_Green:
                case ObjectTypes.RedSlimeParticle_01: case ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeLarge_Red:
                case ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeMedium_Red: case ObjectTypes.CloudEffect_BossPapaSlime_SlowSlimeSpintrail_Red:
                case ObjectTypes.CloudEffect_CarpetSlowSlime_Red: case ObjectTypes.PapaRainOfDoom_RedInsta: case ObjectTypes.PapaRainOfDoom_Red:
                case ObjectTypes.BlueSlime:
                    xDE = new SlowSlime();
                    break;
                case ObjectTypes.AmbientBird_Black: case ObjectTypes.AmbientBird_Brown: case ObjectTypes.AmbientBird_Owl:
                case ObjectTypes.AmbientBird_White:
                    xDE = new AmbientBird();
                    break;
                case ObjectTypes.AmbientBounceCrap_CrateBlackA: case ObjectTypes.AmbientBounceCrap_CrateBlackB:
                case ObjectTypes.AmbientBounceCrap_CrateRedA: case ObjectTypes.AmbientBounceCrap_CrateRedB:
                case ObjectTypes.AmbientBounceCrap_CrateRedC: case ObjectTypes.AmbientBounceCrap_CrateRedD:
                case ObjectTypes.AmbientBounceCrap_CrateRedE: case ObjectTypes.AmbientBounceCrap_CrateRedF:
                case ObjectTypes.AmbientBounceCrap_CrateYellowB: case ObjectTypes.AmbientBounceCrap_CrateYellowC:
                case ObjectTypes.AmbientBounceCrap_CrateYellowD: case ObjectTypes.AmbientBounceCrap_DollPartA:
                case ObjectTypes.AmbientBounceCrap_DollPartB: case ObjectTypes.AmbientBounceCrap_DollPartC:
                case ObjectTypes.AmbientBounceCrap_DollPartD: case ObjectTypes.AmbientBounceCrap_DollPartE:
                case ObjectTypes.AmbientBounceCrap_DollPartF: case ObjectTypes.AmbientBounceCrap_DollPartG:
                    // Its Setup puts its movement collider (a ghost, on only while knocked up) and its
                    // first hitbox on their layers (no file pins the sizes): radius 8, weight 10, as the
                    // barrel's.
                    xDE = new BouncyAmbientThing();
                    // Unlike NewBreakable, the movement sphere and the hitbox are the same size
                    // here (radius 8, weight 10). Both share the object's transform, so they
                    // follow it.
                    xDE.xCollisionComponent.xMovementCollider = new SphereCollider(8f, Vector2.Zero, xDE.xTransform, 10f, xDE);
                    xDE.xCollisionComponent.AddHitboxCollider(new SphereCollider(8f, Vector2.Zero, xDE.xTransform, 10f, xDE), Collider.ColliderLayers.DynamicEnvironment);
                    break;
                case ObjectTypes.AmbientButterfly_Blue: case ObjectTypes.AmbientButterfly_Green: case ObjectTypes.AmbientButterfly_Pink:
                case ObjectTypes.AmbientButterfly_Purple: case ObjectTypes.AmbientButterfly_White: case ObjectTypes.AmbientButterfly_Yellow:
                    xDE = new AmbientButterfly();
                    break;
                case ObjectTypes.AmbientDuck_Yellow:
                    xDE = new AmbientDuck();
                    break;
                case ObjectTypes.AmbientFish_Big: case ObjectTypes.AmbientFish_Small: case ObjectTypes._AmbientFish:
                    xDE = new AmbientFish();
                    break;
                case ObjectTypes.AmbientFollowButterfly_Blue: case ObjectTypes.AmbientFollowButterfly_Green:
                case ObjectTypes.AmbientFollowButterfly_Pink: case ObjectTypes.AmbientFollowButterfly_Purple:
                case ObjectTypes.AmbientFollowButterfly_White: case ObjectTypes.AmbientFollowButterfly_Yellow:
                case ObjectTypes.AmbientFollowInsect_PooHatFly:
                    xDE = new AmbientFollowButterfly();
                    break;
                case ObjectTypes.AmbientFollowInsect_Level1: case ObjectTypes.AmbientFollowInsect_Level3: case ObjectTypes.AmbientFollowInsect_Level4:
                    xDE = new AmbientFollowInsect();
                    break;
                case ObjectTypes.AmbientLizard_Red: case ObjectTypes.AmbientLizard_Yellow:
                    xDE = new AmbientLizard();
                    break;
                case ObjectTypes.AmbientTinySpider:
                    xDE = new AmbientTinySpider();
                    break;
                case ObjectTypes.AmbientTumbleWeed:
                    xDE = new Tumbleweed();
                    break;
                case ObjectTypes.ArcadeModeFinalChest:
                    xDE = new ArcadeModeFinalChest();
                    break;
                // Teleports of every spelling, the calendar's included, share TeleportField.
                // Nothing here sets where they lead.
                case ObjectTypes.BackToArenaReception: case ObjectTypes.CHQMainAtriumToMemIslands: case ObjectTypes.Teleport_1:
                case ObjectTypes.Teleporter_SkyTemple: case ObjectTypes.TeleportField: case ObjectTypes._Telefield_OneWay:
                case ObjectTypes._Interactable_Calendar_Teleport_ToArcadia:
                    xDE = new TeleportField();
                    break;
                case ObjectTypes.BambooMiki: case ObjectTypes.BambooSmall: case ObjectTypes.BambooTall:
                    xDE = new BambooPlant();
                    break;
                case ObjectTypes.BigButterfly_Blue: case ObjectTypes.BigButterfly_Green: case ObjectTypes.BigButterfly_Magenta:
                case ObjectTypes.BigButterfly_Pink: case ObjectTypes.BigButterfly_Purple: case ObjectTypes.BigButterfly_Red:
                case ObjectTypes.BigButterfly_Teal: case ObjectTypes.BigButterfly_Yellow: case ObjectTypes._Special_Winterland_BigSummerlandButterfly:
                    xDE = new BigButterfly();
                    break;
                case ObjectTypes.BowgameTarget: case ObjectTypes._BowgameTargetShort:
                    xDE = new Bagmen.DE_BowgameTarget();
                    break;
                // Ice, water and slippery floors from every source share SlipperySurface. Unlike
                // SlowSlime, no collider is added for them after the switch.
                case ObjectTypes.BrinicleSliding: case ObjectTypes.CloudEffect_Ice: case ObjectTypes.FrostPatch: case ObjectTypes.IceDebuffArea:
                case ObjectTypes.Level_WaterSlippery: case ObjectTypes.Puddle: case ObjectTypes.SlipperyArea: case ObjectTypes.SlipperySurface:
                case ObjectTypes.Zhamla_SlipperySurface: case ObjectTypes._Boss_Zhamla_IceSpikes:
                case ObjectTypes._EnemyInteractableTypes_Winter_Ice_CoverAreaSlippery: case ObjectTypes._IceBlizzard_SlipperyAura:
                    xDE = new SlipperySurface();
                    break;
                case ObjectTypes.BurnableEnvironment: case ObjectTypes.FireTreeStump:
                    xDE = new BurnableEnvironment();
                    break;
                // These chests become BasicChest, so at the end they get the 30 by 25 interaction
                // box and the Interactable category.
                case ObjectTypes.Chest_Generic_BrassKey: case ObjectTypes.FlyingFortress_Chest:
                case ObjectTypes.MultiplayerChest:
                case ObjectTypes.MultiplayerChest_GhostShip_GhostChest: case ObjectTypes.MultiplayerChest_TaiMingPast:
                case ObjectTypes.MysteryChest_SpinBarrel: case ObjectTypes._000340_Chest_Main:
                case ObjectTypes._Chest_MarinoMansion_FertilizerMapChest: case ObjectTypes._Chest_NotDoneCode_TimeTemple_FallingPuzzleRoom:
                case ObjectTypes._Special_BasicChest:
                    xDE = new BasicChest();
                    break;
                case ObjectTypes.CloudEffect_QueenBee_HoneySlow: case ObjectTypes.HoneySlow_Hydra:
                    xDE = new GenericSlowingThing();
                    break;
                case ObjectTypes.Coop_Roaming: case ObjectTypes.Quest_SuperChickenCoop:
                    xDE = new SuperChickenCoop();
                    break;
                case ObjectTypes.DEO_SporeBall_Poison: case ObjectTypes.DebuffSporeBall:
                    xDE = new DebuffSporeBall();
                    break;
                case ObjectTypes.DE_Lostwood_PlaygroundGeanFasVid:
                    xDE = new Puzzle_ArcadeModeGlockenSpiel();
                    break;
                // These thorns are ReplicatingThorn objects. After the default look is loaded,
                // keys 1 to 7 are pointed at it.
                case ObjectTypes.DamagingThorn_AutoDelayed: case ObjectTypes.DamagingThorn_Spawner: case ObjectTypes.FutureThorn:
                case ObjectTypes.ReplicatingThorn: case ObjectTypes.SummerElderGrowingThorn:
                    xDE = new ReplicatingThorn(1);
                    break;
                case ObjectTypes.DelegateInteractionTrigger: case ObjectTypes._Housing_CatFoodBowlInteractionBox:
                    xDE = new DelegateInteractionTrigger();
                    break;
                case ObjectTypes.DesertBirdEgg:
                    xDE = new DesertBirdEgg(1);
                    break;
                // Dialogue triggers and signs of every spelling share DialogueInteractionTrigger.
                // Nothing here picks what they say.
                case ObjectTypes.DialogInteractionTrigger: case ObjectTypes.DialogueInteractionTrigger_EvergrindMarketRing:
                case ObjectTypes.DialoguePopUp: case ObjectTypes.DialogueTriggerPlate: case ObjectTypes.LargeRecom_Documents:
                case ObjectTypes.TriggerDialogue: case ObjectTypes.DialogueInteractionTrigger: case ObjectTypes._Misc_BigQuestion_Map15:
                case ObjectTypes._MuffinSign: case ObjectTypes._Special_DialogueInteractionTrigger:
                case ObjectTypes._Unique_FlyingTemple_KeyPuzzleRoomReceiver: case ObjectTypes.__DialogueInteractionTrigger:
                    xDE = new DialogueInteractionTrigger();
                    break;
                // Debuff_Root_Teal is one value with two more names (ElderTrapRoot,
                // _EnvironmentObject_RootedPlayer). A value may have only one case label, so this
                // case serves all three.
                case ObjectTypes.Debuff_Root_Teal:
                    // A root loses one HP a frame and 15 a shake, and ends at none; its spell frees
                    // it sooner (Free). No file gives its HP: 300, a plain pick (five seconds).
                    xDE = new RootedPlayer();
                    xDE.xBaseStats.iHP = 300;
                    break;
                case ObjectTypes.Emitter_ChimneySmoke: case ObjectTypes.EffectEmitter:
                    xDE = new EffectEmitter(null, 60, 30);
                    break;
                case ObjectTypes.EnemyDisplayGoblet:
                    xDE = new EnemyDisplayGoblet();
                    break;
                case ObjectTypes.FencebarrierFlLongYel: case ObjectTypes.Gate_Desert_MathGate: case ObjectTypes.GhostShipCaptainGate:
                case ObjectTypes.GundamCrewDoor: case ObjectTypes.MemoryBattle_Gate: case ObjectTypes.ToyFactory_Gate01:
                case ObjectTypes._Gate_Desert_DragonPuzzle: case ObjectTypes._MainStory_SkyTemple_FloorBreak1: case ObjectTypes._Special_Gate:
                    xDE = new Gate();
                    break;
                case ObjectTypes.FishingPlate: case ObjectTypes.Fishing_Plate: case ObjectTypes._Puzzle_FishingPlate:
                    xDE = new FishingPlate();
                    break;
                case ObjectTypes.FlagTriggerPlate: case ObjectTypes.Ghostship_FinalKitchenBruleHead: case ObjectTypes.InteractiveMessageTrigger:
                case ObjectTypes.LODesertFlyingTempleAnchor: case ObjectTypes.Special_FlagInteractionTrigger: case ObjectTypes.Trigger_PhaseBurst:
                case ObjectTypes.FlagInteractionTrigger: case ObjectTypes._Misc_BigQuestion_Map15_Red: case ObjectTypes._RogueLike_ArcadiaFlagSign:
                case ObjectTypes._Special_FlagTriggerPlate: case ObjectTypes._Unique_Damistrum_BIGWALLPAPER: case ObjectTypes._Unique_TaiMing_Zone03_TalkToShiiduTrigger:
                    xDE = new FlagInteractionTrigger();
                    break;
                case ObjectTypes.FlowerBush1: case ObjectTypes.FlowerBush2: case ObjectTypes.FlowerBush3: case ObjectTypes.WaterLeaf01:
                case ObjectTypes.WaterLeaf02: case ObjectTypes.WaterLeaf03:
                    xDE = new FloatingThingy();
                    break;
                // FrozenPlayer (207) and _FrozenPlayer (360) are distinct values that build the
                // same class with the same HP.
                case ObjectTypes.FrozenPlayer: case ObjectTypes._FrozenPlayer:
                    // Ice loses one HP a frame, 15 a shake and 30 a hit, and ends at none. No file
                    // gives its HP: 120, a plain pick (two seconds unshaken).
                    xDE = new FrozenPlayer();
                    xDE.xBaseStats.iHP = 120;
                    break;
                case ObjectTypes.GhostShipTorch:
                    xDE = new GhostShipTorch();
                    break;
                case ObjectTypes.Aquarium:
                    xDE = new Aquarium();
                    break;
                case ObjectTypes.GhostShip_CaptainBones_BigBubble: case ObjectTypes.GhostShip_CaptainBones_Bridge:
                case ObjectTypes.GhostShip_CaptainBones_RandomThing: case ObjectTypes.GhostShip_CaptainBones_RandomThingPlatform:
                case ObjectTypes.GhostShip_CaptainBones_WaterPit: case ObjectTypes.GhostShip_TelekineticThing_SplittingBubble:
                case ObjectTypes.GhostShip_TelekineticThing_Bridge: case ObjectTypes.GhostShip_TelekineticThing_Cannonball:
                case ObjectTypes.GhostShip_TelekineticThing_RandomThingy: case ObjectTypes.GhostShip_TelekineticThing_LivingSkull:
                case ObjectTypes.GhostShip_TelekineticThing_SailorHat: case ObjectTypes.GhostShip_TelekineticThing_OilLampMolotov:
                case ObjectTypes.SkeletonHat:
                    xDE = new TelekineticThing();
                    break;
                case ObjectTypes.GhostShip_LivingPainting:
                    xDE = new LivingPainting();
                    break;
                case ObjectTypes.GhostSpawningCrateArchetype:
                    xDE = new GhostSpawningCrateArchetype(1);
                    break;
                // Only the green rain and the ghost slime spawner build PapaSlimeRain here. The
                // red rain builds RedPapaSlimeRain further down. Both get the falling shadow after
                // the switch.
                case ObjectTypes.GhostUltimateSlimeSpawnerA: case ObjectTypes.MonsterSpawn_PapaSlimeRain:
                    xDE = new PapaSlimeRain();
                    break;
                case ObjectTypes.GiantCactus_BigArmsOrange: case ObjectTypes.GiantCactus_BigArmsRed: case ObjectTypes.GiantCactus_BigOrange:
                case ObjectTypes.GiantCactus_BigRed: case ObjectTypes.GiantCactus_BigYellow: case ObjectTypes.GiantCactus_SmallOrange:
                case ObjectTypes.GiantCactus_SmallRed: case ObjectTypes.GiantCactus_SmallYellow:
                    xDE = new GiantCactus();
                    break;
                case ObjectTypes.GundamJumpdownStuff: case ObjectTypes.JumpDown: case ObjectTypes.RogueLike_SCWarpTriggerTop:
                case ObjectTypes._Special_JumpDown:
                    xDE = new JumpDown();
                    break;
                case ObjectTypes.Housing_Cutout_Chicken: case ObjectTypes.Housing_Cutout_Snowbacca: case ObjectTypes.Housing_Cutout_Wedding:
                    xDE = new Housing_CutOut();
                    break;
                case ObjectTypes.Landmine_Rockets:
                    xDE = new RocketLauncher();
                    break;
                case ObjectTypes.LockedChest:
                    xDE = new LockedChest();
                    break;
                case ObjectTypes.LoodBall_Gold: case ObjectTypes.LoodBall_Health: case ObjectTypes.LoodBall_Pin: case ObjectTypes.LoodBall_Talent:
                case ObjectTypes.LoodBall_Treasure:
                    xDE = new LoodBall();
                    break;
                // Machine_Jumpy builds the perfect guard challenge machine. Its box collider and
                // on, fire and off looks are added after the switch.
                case ObjectTypes.Machine_Jumpy:
                    xDE = new Unique_PerfectGuardRoguelikeChallenge();
                    break;
                case ObjectTypes.MathPressurePlate:
                    xDE = new MathPressurePlate();
                    break;
                // Bouncing barrels thrown by monkeys, both TaiMing and plain. Each is a
                // MonkeyThrowThing_BouncingBarrel with its movement sphere set in this case.
                case ObjectTypes.Monkeys_Barrel: case ObjectTypes.Monkeys_Sword: case ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel:
                case ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel_Metal: case ObjectTypes.ThrowThing_BouncingBarrelA:
                case ObjectTypes.ThrowThing_BouncingBarrelB:
                    // The barrel rolls and bounces on its movement collider, which its Setup
                    // registers and its OnLand sets on the ground (no file pins the size): radius
                    // 8, weight 10, as the smash ball's.
                    xDE = new MonkeyThrowThing_BouncingBarrel();
                    xDE.xCollisionComponent.xMovementCollider = new SphereCollider(8f, Vector2.Zero, xDE.xTransform, 10f, xDE);
                    break;
                case ObjectTypes.MonsterSpawn_PapaSlimePrisonRain: case ObjectTypes.PapaPrison_Rain: case ObjectTypes.PapaSlimeGoesRain:
                case ObjectTypes.PapaSlimePrisonExplode: case ObjectTypes._Enemy_PapaBossPrison:
                    xDE = new PapaSlimePrisonRain();
                    break;
                case ObjectTypes.MonsterSpawn_PapaSlimeRain_Red:
                    xDE = new RedPapaSlimeRain();
                    break;
                // The second argument counts 0 to 4 for the names 01 to 05, so MtBloomBigCrystal03
                // passes 2. The small crystals below follow the same pattern.
                case ObjectTypes.MtBloomBigCrystal01:
                    xDE = new MtBloomBigCrystal(1, 0);
                    break;
                case ObjectTypes.MtBloomBigCrystal02:
                    xDE = new MtBloomBigCrystal(1, 1);
                    break;
                case ObjectTypes.MtBloomBigCrystal03:
                    xDE = new MtBloomBigCrystal(1, 2);
                    break;
                case ObjectTypes.MtBloomBigCrystal04:
                    xDE = new MtBloomBigCrystal(1, 3);
                    break;
                case ObjectTypes.MtBloomBigCrystal05:
                    xDE = new MtBloomBigCrystal(1, 4);
                    break;
                case ObjectTypes.MtBloomCrystal01:
                    xDE = new MtBloomCrystal(1, 0);
                    break;
                case ObjectTypes.MtBloomCrystal02:
                    xDE = new MtBloomCrystal(1, 1);
                    break;
                case ObjectTypes.MtBloomCrystal03:
                    xDE = new MtBloomCrystal(1, 2);
                    break;
                case ObjectTypes.MtBloomCrystal04:
                    xDE = new MtBloomCrystal(1, 3);
                    break;
                case ObjectTypes.MtBloomCrystal05:
                    xDE = new MtBloomCrystal(1, 4);
                    break;
                case ObjectTypes.MtBloomSignA:
                    xDE = new Sign();
                    break;
                case ObjectTypes.NeutralPuzzleBox:
                    xDE = new PuzzleBox();
                    break;
                case ObjectTypes.PapaSlimePrison: case ObjectTypes.PapaSlimePrisonS: case ObjectTypes.PapaSlime_GreenSlimePrison:
                    xDE = new SlimePrison();
                    break;
                case ObjectTypes.PapaSlime_GreenSlimePrison_Red:
                    xDE = new RedSlimePrison();
                    break;
                // Every phase-shift plate spelling becomes PhaseShiftPlate. At the end it gets the
                // same interaction box as the chests.
                case ObjectTypes.PhasePlate: case ObjectTypes.PhaseShiftPlate: case ObjectTypes._PhaseShiftPlate:
                case ObjectTypes._PhaseShiftPlate_GundamHand: case ObjectTypes._Special_PhaseShiftPlate:
                    xDE = new PhaseShiftPlate();
                    break;
                // Only the big pumpkin has its own class. PumpkinA to E are plain breakables.
                case ObjectTypes.PumpkinBig:
                    xDE = new PumpkingScream();
                    break;
                case ObjectTypes.PuzzleThingy_Sprout: case ObjectTypes._Puzzle_Winterland_Sprout:
                    xDE = new PuzzleSprout();
                    break;
                case ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Large: case ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Medium:
                case ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Small:
                    // The rock that the SolGem drops blocks movement and, on layer 15 (which
                    // LaserBlockingRock.Setup adds), the ultra laser's ray; the laser breaks it
                    // through a hitbox on the DynamicEnvironment layer. No caller builds them and no
                    // file pins their sizes: radius 20, 14 and 9 (large, medium, small), picks.
                    xDE = new LaserBlockingRock();
                    // A nested choice: Large gives 20, Medium 14, and any other type reaching this
                    // case (only Small can) gives 9. Both spheres share the radius. The movement
                    // sphere weighs 100 against the hitbox's 10.
                    float fRockRadius = enType == ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Large ? 20f : enType == ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Medium ? 14f : 9f;
                    xDE.xCollisionComponent.xMovementCollider = new SphereCollider(fRockRadius, Vector2.Zero, xDE.xTransform, 100f, xDE);
                    xDE.xCollisionComponent.AddHitboxCollider(new SphereCollider(fRockRadius, Vector2.Zero, xDE.xTransform, 10f, xDE), Collider.ColliderLayers.DynamicEnvironment);
                    break;
                case ObjectTypes.Puzzlish_SeasonChangeOrb_Autumn: case ObjectTypes.Puzzlish_SeasonChangeOrb_Dead:
                case ObjectTypes.Puzzlish_SeasonChangeOrb_Summer: case ObjectTypes.Puzzlish_SeasonChangeOrb_Winter: case ObjectTypes.SeasonChangeOrb:
                case ObjectTypes.MegamanOrb:
                    xDE = new SeasonChangeOrb();
                    // The looks SeasonChangeOrb.ChangeOrbColor takes 0 to 2 from (a season's 10 to
                    // 12, 20 to 22, 30 to 32 or 40 to 42) after its change (13, 23, 33, 43 to 45),
                    // its wobble on a hit (1) and, shattered, 50. Lengths are picks: 4 frames.
                    Texture2D txOrb = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/DynamicEnvironment/" + enType.ToString());
                    // Each key gets a 4-frame clip of 4 ticks a frame over the whole texture. Keys
                    // ending in 1, and keys ending in 3 or more below 50, clamp and switch back to
                    // 0 at their end; && binds tighter than ||. The rest (0, 2, 10, 12, 20, 22,
                    // 30, 32, 40, 42, 50) loop. Example: 43 ends in 3 and is below 50, so it
                    // clamps and returns to 0; 50 ends in 0 and loops.
                    foreach (ushort iID in new ushort[] { 0, 1, 2, 10, 11, 12, 13, 20, 21, 22, 23, 30, 31, 32, 33, 40, 41, 42, 43, 44, 45, 50 })
                        xDE.xRenderComponent.dixAnimations[iID] = new Animation(iID, 0, txOrb, Utility.PointToVector2(txOrb.Bounds.Center), 4, 4, txOrb.Width, txOrb.Height, 0, 0, 4, iID % 10 == 1 || iID % 10 >= 3 && iID < 50 ? Animation.LoopSettings.Clamp : Animation.LoopSettings.Looping,
                            iID % 10 == 1 || iID % 10 >= 3 && iID < 50 ? new[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SwitchAnimation, 0)) } : new AnimationInstruction[0]);
                    // Starts the orb on its resting key 0, which loops.
                    xDE.xRenderComponent.SwitchAnimation(0);
                    break;
                case ObjectTypes.Puzzlish_TaiMing_MonkeyThrowPile_BotLeft: case ObjectTypes.Puzzlish_TaiMing_MonkeyThrowPile_Right:
                case ObjectTypes.ThrowingPile_Grass: case ObjectTypes.ThrowingPile_Rock: case ObjectTypes.ThrowingPile_RockAlt:
                    xDE = new MonkeyThrowPile();
                    break;
                case ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_Barrel:
                    xDE = new MonkeyThrowThing_Barrel();
                    break;
                case ObjectTypes.GhostEye_VerticalBulletHellSpawner:
                    xDE = new GhostEye_VerticalBulletHellSpawner();
                    break;
                case ObjectTypes.RogueLike_EmptyTimeRift: case ObjectTypes.Special_TimeRift: case ObjectTypes.TimeRift:
                    xDE = new TimeRift();
                    break;
                case ObjectTypes.RogueLike_SCClimbUpBottomTest: case ObjectTypes.RogueLike_SCClimbUpLeftTest:
                case ObjectTypes.RogueLike_SCClimbUpRightTest:
                    xDE = new ClimbUp();
                    break;
                case ObjectTypes.SchoolBell: case ObjectTypes._TimeShiftBell:
                    xDE = new TimeShiftBellInArcadia();
                    break;
                case ObjectTypes.ShadowSlimePrisonPapa:
                    xDE = new ShadowSlimePrison();
                    break;
                case ObjectTypes.SlimeHammerRegular: case ObjectTypes._AttackDeco_PapaSlimeBossBladeSpin:
                case ObjectTypes._AttackDeco_RedSlimeHammerDown:
                    xDE = new HitStuff();
                    break;
                case ObjectTypes.SmashBall:
                    // The ball's own movement collider, which SmashBall.Setup registers and its
                    // update moves once the ball no longer deals damage; as its smash collider (no
                    // file pins the size): radius 8, weight 10.
                    xDE = new SmashBall();
                    xDE.xCollisionComponent.xMovementCollider = new SphereCollider(8f, Vector2.Zero, xDE.xTransform, 10f, xDE);
                    break;
                case ObjectTypes._TornadoedPlayer:
                    xDE = new TornadoedPlayer();
                    break;
                case ObjectTypes.SpinCrystal:
                    xDE = new SpinsectChallengeCrystal();
                    break;
                // Both lever names build TrainSwitchLever. After the switch it gets a hitbox and
                // ten looks.
                case ObjectTypes.SwitchLever: case ObjectTypes.TrainSwitchLever2:
                    xDE = new TrainSwitchLever(1);
                    break;
                case ObjectTypes.TheCrownTriggerCrate:
                    xDE = new TriggerCrateArchetype(1);
                    break;
                case ObjectTypes.ThrowThing_Rock:
                    xDE = new MonkeyThrowThing_Rock();
                    break;
                case ObjectTypes.CrystalForceField:
                    // The field slows and pulls whoever stands in its debuff collider
                    // (CrystalForceField.Update), which its only caller (CrystalAI.CreateSlow) does
                    // not build. No file pins its size: radius 30, where its suck particles spawn.
                    xDE = new CrystalForceField();
                    (xDE as CrystalForceField).colDebuffCollider = new SphereCollider(30f, Vector2.Zero, xDE.xTransform, 0f, xDE);
                    break;
                case ObjectTypes.VaseGroup1_CameraVases: case ObjectTypes.VaseGroup2_CameraVases: case ObjectTypes.VaseGroup3_CameraVases:
                case ObjectTypes.VaseGroup4_CameraVases:
                    xDE = new MultiDestructi();
                    break;
                // _Chestholder is ElmevoBlessingChest's value, so this one case serves both of
                // those names and _Elmevo_BigChest. All three build ElmevoStatueChest.
                case ObjectTypes._Chestholder: case ObjectTypes._Elmevo_BigChest:
                    xDE = new ElmevoStatueChest();
                    break;
                case ObjectTypes._MainStory_SkyTemple_OrbOfMos:
                    xDE = new FlagTriggerItem();
                    break;
                case ObjectTypes._Marker_NotDoneCode_TimeTemple_Zone02PuzzleRoom_FallingStatueButtonPlate_HeadStatue:
                    xDE = new TaiMingPressurePlate();
                    break;
                case ObjectTypes._Puzzle_Winterland_GlockenSpiel:
                    xDE = new Puzzle_WinterlandGlockenSpiel();
                    break;
                case ObjectTypes._Special_SteamCannon:
                    xDE = new SteamCannon();
                    break;
                case ObjectTypes._Special_TeleportPlate:
                    xDE = new TeleportPlate();
                    break;
                // The old TaiMing barrels and crates fall inside the breakable ranges but get
                // their own classes here. A matching case label always wins, and the default
                // branch only runs when none matches.
                case ObjectTypes.Barrel_TaiMing_OldA: case ObjectTypes.Barrel_TaiMing_OldB: case ObjectTypes.Barrel_TaiMing_OldC:
                    xDE = new TaiMingPresentBarrel(1);
                    break;
                case ObjectTypes.Crate_TaiMing_OldA: case ObjectTypes.Crate_TaiMing_OldB: case ObjectTypes.Crate_TaiMing_OldC: case ObjectTypes.Crate_TaiMing_OldD:
                    xDE = new TaiMingPresentCrate(1);
                    break;
                // Same class as ArcadeModeFinalChest above.
                case ObjectTypes.MultiplayerChest_ArcadeModeFinishElmevoChest:
                    xDE = new ArcadeModeFinalChest();
                    break;
                // The red prison rain builds the same class as the green prison rain. This differs
                // from the red slime rain, which has a class of its own.
                case ObjectTypes.MonsterSpawn_PapaSlimePrisonRain_Red:
                    xDE = new PapaSlimePrisonRain();
                    break;
                // Both rune blocks build the same PuzzleBox as NeutralPuzzleBox.
                case ObjectTypes.PuzzleRuneBlock01_GhostShip: case ObjectTypes.PuzzleRuneBlock01:
                    xDE = new PuzzleBox();
                    break;
                // Slime prison floors are SlowSlime, so they too get the radius 20 debuff collider
                // after the switch.
                case ObjectTypes.PapaSlime_GreenSlimePrisonFloor: case ObjectTypes.PapaSlime_RedSlimePrisonFloor:
                    xDE = new SlowSlime();
                    break;
                default:
                    // Reached only by values that no case names: cast numbers that fall in a gap,
                    // and named types without a case. The ranges are 1–5, 6–11, 12–24 and 25–35
                    // for breakables, then 60–69 for mushrooms and 50–53 for pushables. Example:
                    // (ObjectTypes)23 gives 12 <= 23 < 25, so it becomes a breakable.
                    if (InGroup(enType, ObjectTypes.Bush, 5) || InGroup(enType, ObjectTypes.Jar, 6) || InGroup(enType, ObjectTypes.Crate_Single, 13) || InGroup(enType, ObjectTypes.Barrel, 11))
                        xDE = NewBreakable();
                    else if (InGroup(enType, ObjectTypes.BlindingMushroom01, 10))
                        xDE = new BlindingMushroom();
                    else if (InGroup(enType, ObjectTypes._Puzzle_World_Dragon, 4))
                        xDE = new GenericPushableThing();
                    else
                        xDE = new DynamicEnvironment();
                    break;
            }
            // Set once for every path, after construction. The texture lookup below uses this
            // value, so aliases that share a number load one file whichever name the caller
            // passed.
            xDE.enType = enType;
            // A damaging crate's callers (a replicating thorn's among them) read its attack phase
            // (SetDelay, the ice tremor's, the winter and summer fae's damage), which none of them
            // builds: the thorns' damage, on a sphere of radius 10 (a pick, as the breakables'
            // hitbox); and its Destroy (iDestroyAt's end, a hit) removes it, as a breakable's does.
            if (xDE is DamagingCrateArchetype)
            {
                (xDE as DamagingCrateArchetype).SetAttackPhase(new SphereCollider(10f, Vector2.Zero, xDE.xTransform, 0f, xDE), DamagingCrateArchetype.ThornDamage);
                xDE.bDestroyOnHit = true;
            }
            // Only objects whose class or case left no animations get this. The season orbs filled
            // theirs in their case and keep them.
            if (xDE.xRenderComponent.dixAnimations.Count == 0)
            {
                // An unnamed value formats as its number. Example: a mushroom built through the
                // range from 64 asks for Sprites/Environment/DynamicEnvironment/64.
                Texture2D txLook = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/DynamicEnvironment/" + enType.ToString());
                // One animation keyed 0 with direction 0, centred on the texture's middle. Every
                // look derived below takes its texture, offset and cell size from this one through
                // OfLook.
                xDE.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, txLook, Utility.PointToVector2(txLook.Bounds.Center)));
                xDE.xRenderComponent.SwitchAnimation(0);
            }
            // A replicating thorn (the summer fae's) takes its plain looks as it replicates
            // (BecomeNormal: ids 4 to 7), which the single look above lacked: its recall threw a
            // KeyNotFoundException every frame. Each is that one look.
            if (xDE is ReplicatingThorn)
                for (ushort i = 1; i < 8; i++)
                    xDE.xRenderComponent.dixAnimations[i] = xDE.xRenderComponent.dixAnimations[0];
            // The Guardian's slow field gathers (0), holds (1: its Guardian waits for this one to
            // start its slow, CrystalAI) and fades once disabled (2). Lengths are picks: the
            // gathering 36 ticks, as long as its gathering particles spawn (35).
            if (xDE is CrystalForceField)
            {
                // Read before key 0 is replaced. OfLook keeps only the sheet, so the new clip can
                // overwrite key 0 on the next line.
                Animation xLook = xDE.xRenderComponent.dixAnimations[0];
                // 9 frames of 4 ticks make 36 ticks, then it switches to the looping hold 1. Look
                // 2 clamps on the last of its 8 frames and switches nowhere.
                xDE.xRenderComponent.dixAnimations[0] = OfLook(xLook, 0, 0, 4, 9, Animation.LoopSettings.Clamp, AtEnd(AnimInsEvent.EventType.SwitchAnimation, 1));
                xDE.xRenderComponent.dixAnimations[1] = OfLook(xLook, 1, 0, 4, 4, Animation.LoopSettings.Looping);
                xDE.xRenderComponent.dixAnimations[2] = OfLook(xLook, 2, 0, 4, 8, Animation.LoopSettings.Clamp);
                // A restart is asked for because the single loaded look was already switched to at
                // key 0 above, and the new clip replaces it under the same key.
                xDE.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            }
            // A chicken coop stands (0, one frame) and shakes as it takes a chicken (7 frames,
            // then back), and carries its spinner (xMossan), which its Update moves by the frame
            // it shows; none of its callers builds the two. The spinner's look and the shaking's
            // speed are picks.
            if (xDE is SuperChickenCoop)
            {
                Animation xLook = xDE.xRenderComponent.dixAnimations[0];
                // 7 frames of 4 ticks, 28 ticks, then back to 0. Key 0 stays the single loaded
                // look.
                xDE.xRenderComponent.dixAnimations[1] = OfLook(xLook, 1, 0, 4, 7, Animation.LoopSettings.Clamp, AtEnd(AnimInsEvent.EventType.SwitchAnimation, 0));
                // The spinner is added to the effect master first and then bound. Its transform
                // and its render component's transform become the coop's own, so moving the coop
                // moves the spinner with it.
                SortedAnimated xSpinner = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_Egg_Chicken));
                xSpinner.xTransform = xSpinner.xRenderComponent.xTransform = xDE.xTransform;
                (xDE as SuperChickenCoop).xMossan = xSpinner;
            }
            // A bomb slides to a stop (0, 1 by its direction; Bomb.Update halts it by its 52nd
            // tick), then burns (2, 3), flashes before it blows (the burning look's direction + 4)
            // and flies in an arc (6, 7). Its Update counts to the blast only in the looks above 1,
            // which no caller builds: with the single look above no bomb ever fell or blew (the
            // winter challenge room's bombs hung unseen). Each is that one look; lengths are picks.
            // Its blast (Destroy) removes it, as a breakable's does.
            if (xDE is Bomb)
            {
                // Set before the looks and independent of them.
                xDE.bDestroyOnHit = true;
                Animation xLook = xDE.xRenderComponent.dixAnimations[0];
                // Keys 0 to 7, each with direction i % 2. Keys 0 and 1 clamp for 52 ticks on one
                // frame and then switch to 2 and 3; keys 2 to 7 loop. Example: key 1 has direction
                // 1, and after 52 ticks it becomes 3, the burning look with direction 1.
                for (ushort i = 0; i < 8; i++)
                    xDE.xRenderComponent.dixAnimations[i] = OfLook(xLook, i, (byte)(i % 2), 52, 1, i < 2 ? Animation.LoopSettings.Clamp : Animation.LoopSettings.Looping,
                        i < 2 ? new[] { AtEnd(AnimInsEvent.EventType.SwitchAnimation, i + 2) } : new AnimationInstruction[0]);
                // Restarts key 0 so the replaced slide clip plays, not the single look that was
                // switched to earlier.
                xDE.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            }
            // The perfect guard machine (its challenge room's) turns on (1, then on: 2) while its
            // plate is pressed, fires a shot at the call back of 3 (value 0, then on again), ends
            // at the call back of 5 (value 2, then done: 6) and turns off (7, then idle 0, from
            // which alone it turns on). No caller builds these: it never left idle and never fired.
            // Each is its one look; lengths are picks. Its shots take the layers of its movement
            // collider, which none builds either (no file pins its size: a pick, 16 by 16).
            if (xDE is Unique_PerfectGuardRoguelikeChallenge)
            {
                // A box with a float of 0 on the machine's own transform. The machine gets no
                // hitbox here.
                xDE.xCollisionComponent.xMovementCollider = new BoxCollider(16, 16, 0f, Vector2.Zero, xDE.xTransform, xDE);
                Animation xLook = xDE.xRenderComponent.dixAnimations[0];
                // Each look is one frame of 20 ticks. 1 clamps and then goes to 2, which loops. 3
                // fires callback 0 and returns to 2. 5 fires callback 2 and goes to 6, which
                // loops. 7 goes back to 0. No key 4 is added.
                xDE.xRenderComponent.dixAnimations[1] = OfLook(xLook, 1, 0, 20, 1, Animation.LoopSettings.Clamp, AtEnd(AnimInsEvent.EventType.SwitchAnimation, 2));
                xDE.xRenderComponent.dixAnimations[2] = OfLook(xLook, 2, 0, 20, 1, Animation.LoopSettings.Looping);
                xDE.xRenderComponent.dixAnimations[3] = OfLook(xLook, 3, 0, 20, 1, Animation.LoopSettings.Clamp, AtEnd(AnimInsEvent.EventType.CallBackAnimation, 0), AtEnd(AnimInsEvent.EventType.SwitchAnimation, 2));
                xDE.xRenderComponent.dixAnimations[5] = OfLook(xLook, 5, 0, 20, 1, Animation.LoopSettings.Clamp, AtEnd(AnimInsEvent.EventType.CallBackAnimation, 2), AtEnd(AnimInsEvent.EventType.SwitchAnimation, 6));
                xDE.xRenderComponent.dixAnimations[6] = OfLook(xLook, 6, 0, 20, 1, Animation.LoopSettings.Looping);
                xDE.xRenderComponent.dixAnimations[7] = OfLook(xLook, 7, 0, 20, 1, Animation.LoopSettings.Clamp, AtEnd(AnimInsEvent.EventType.SwitchAnimation, 0));
            }
            // A slime pool slows whoever stands in its debuff collider (SlowSlime.Update), which
            // none of the callers that drop one builds (the ectoplasm drop only sets its layers).
            // No file pins its size: a plain pick, a sphere of radius 20 on the pool.
            if (xDE is SlowSlime)
                (xDE as SlowSlime).colDebuffCollider = new SphereCollider(20f, Vector2.Zero, xDE.xTransform, 0f, xDE);
            // A train switch lever is hit by the players (OnHitByAttack), which needs a hitbox,
            // and has two sides (its animations' direction, 0 and 1): stands (0, 2), is thrown
            // (1 ends in 2, 3 in 0; hits are refused while they play), is shown (4, 5: ending
            // in 0, 2), hidden (6, 7: ending in 8, 9) and lies hidden (8, 9). None of its
            // callers builds them: the toy machine's levers could not be hit. The hitbox is the
            // breakables' (radius 10); lengths are picks.
            if (xDE is TrainSwitchLever)
            {
                // A hitbox only, with the breakables' radius 10 and weight 10 on the
                // DynamicEnvironment layer. The lever gets no movement collider here.
                xDE.xCollisionComponent.AddHitboxCollider(new SphereCollider(10f, Vector2.Zero, xDE.xTransform, 10f, xDE), Collider.ColliderLayers.DynamicEnvironment);
                Animation xLook = xDE.xRenderComponent.dixAnimations[0];
                // aiThen[i] is the look that key i ends in. A key that ends in itself (0, 2, 8, 9)
                // gets no instruction and rests clamped. The direction is 1 when the end look is 2
                // or 9, otherwise 0. Example: key 5 ends in 2, so it gets direction 1 and switches
                // to 2 after 4 frames of 4 ticks. Key 6 ends in 8 with direction 0.
                ushort[] aiThen = { 0, 2, 2, 0, 0, 2, 8, 9, 8, 9 };
                for (ushort i = 0; i < 10; i++)
                    xDE.xRenderComponent.dixAnimations[i] = OfLook(xLook, i, (byte)(aiThen[i] == 2 || aiThen[i] == 9 ? 1 : 0), 4, 4, Animation.LoopSettings.Clamp,
                        aiThen[i] == i ? new AnimationInstruction[0] : new[] { AtEnd(AnimInsEvent.EventType.SwitchAnimation, aiThen[i]) });
            }
            // A thing thrown by telekinesis (Captain Bones's, the skeleton wizards') rests (0), from
            // which its lift (Update, state 1) starts at once, and rises out of the water as a
            // telekinesis orb reaches it (1, WizardTelekineticPoltergeistEffect), which the lift
            // waits out: a ring where it leaves the water (call back 0), drops from it (2, 3), then
            // rest. It flies (11: bubble, skull), the bridge hits a wall (2) and lies landed (4), and
            // the bubble bursts (3: call back 1 fires its ring of bullets and removes it). Its flight
            // turns its movement collider on and off and crashes on what that touches. None of its
            // callers builds either: the lift never began, and hundreds of things piled up, unthrown.
            // Each is its one look; lengths and the collider (the breakables') are picks.
            if (xDE is TelekineticThing)
            {
                // Radius 8 and weight 20, the same as NewBreakable's movement sphere.
                xDE.xCollisionComponent.xMovementCollider = new SphereCollider(8f, Vector2.Zero, xDE.xTransform, 20f, xDE);
                Animation xLook = xDE.xRenderComponent.dixAnimations[0];
                // Rest (0) and flight (11) loop, while the wall hit (2) and the landing (4) clamp.
                // All are one frame of 20 ticks.
                foreach (ushort i in new ushort[] { 0, 2, 4, 11 })
                    xDE.xRenderComponent.dixAnimations[i] = OfLook(xLook, i, 0, 20, 1, i == 0 || i == 11 ? Animation.LoopSettings.Looping : Animation.LoopSettings.Clamp);
                // Only key 0 gets the move-cancellable flag. The clips built after it leave that
                // flag as their constructor sets it.
                xDE.xRenderComponent.dixAnimations[0].bIsMoveCancellable = true;
                // One frame of 30 ticks. At its end it carries callbacks 0, 2 and 3, listed in
                // that order, and then a switch back to rest 0.
                xDE.xRenderComponent.dixAnimations[1] = OfLook(xLook, 1, 0, 30, 1, Animation.LoopSettings.Clamp, AtEnd(AnimInsEvent.EventType.CallBackAnimation, 0),
                    AtEnd(AnimInsEvent.EventType.CallBackAnimation, 2), AtEnd(AnimInsEvent.EventType.CallBackAnimation, 3), AtEnd(AnimInsEvent.EventType.SwitchAnimation, 0));
                // 20 ticks, clamped, and it carries callback 1 with no switch after it.
                xDE.xRenderComponent.dixAnimations[3] = OfLook(xLook, 3, 0, 20, 1, Animation.LoopSettings.Clamp, AtEnd(AnimInsEvent.EventType.CallBackAnimation, 1));
                // Restarts key 0 so the new looping rest clip replaces the single look that was
                // already switched to.
                xDE.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            }
            // A felled Lood's ball drops (101, 103 by the Lood's facing, LoodAI), then lies (0), and
            // hatches at its room's clear (110, TurnToChest), whose call back 0 at its end opens it
            // for the local player. None of its callers builds these: no ball ever opened. Each is
            // its one look; lengths are picks.
            if (xDE is LoodBall)
            {
                Animation xLook = xDE.xRenderComponent.dixAnimations[0];
                // Keys 101 and 103: 6 frames of 4 ticks, 24 ticks, then rest 0. Key 0 stays the
                // single loaded look.
                foreach (ushort i in new ushort[] { 101, 103 })
                    xDE.xRenderComponent.dixAnimations[i] = OfLook(xLook, i, 0, 4, 6, Animation.LoopSettings.Clamp, AtEnd(AnimInsEvent.EventType.SwitchAnimation, 0));
                // Key 110: 8 frames of 4 ticks, 32 ticks, clamped. Callback 0 is its only end
                // event, and no switch follows.
                xDE.xRenderComponent.dixAnimations[110] = OfLook(xLook, 110, 0, 4, 8, Animation.LoopSettings.Clamp, AtEnd(AnimInsEvent.EventType.CallBackAnimation, 0));
            }
            // A giga slime's rain falls 5 pixels a tick over its 100 ticks (500 in all) onto its
            // shadow, which fades in as it falls (PapaSlimeRain.Update); none of its callers
            // builds the shadow or lifts the drop. The shadow is the look the slime spawns'
            // watchers give theirs.
            if (xDE is PapaSlimeRain || xDE is RedPapaSlimeRain)
            {
                // Loaded from the game's own content, not the region's content like the looks
                // above, and registered with RegisterBelowSorted. It shares the drop's transform,
                // so it marks the landing spot while only the drop's drawing is offset.
                StaticRenderComponent xShadow = new StaticRenderComponent(Program.GetTheGame().Content.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Spawn/smallshadow"), xDE.xTransform);
                // Starts fully transparent, so nothing shows until the update raises fAlpha.
                xShadow.fAlpha = 0f;
                Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xShadow);
                // The drop is drawn 500 pixels above its transform. At 5 pixels a tick for 100
                // ticks the offset reaches 0 just as it lands.
                xDE.xRenderComponent.v2OffsetRenderPos.Y = -500f;
                // Each class keeps its own xShadowRC field, so the cast picks the right one. A
                // RedPapaSlimeRain takes the else branch.
                if (xDE is PapaSlimeRain)
                    (xDE as PapaSlimeRain).xShadowRC = xShadow;
                else
                    (xDE as RedPapaSlimeRain).xShadowRC = xShadow;
            }
            // A pushable block is pushed by its box movement collider, which its Setup gives its
            // layers and its SetInfo sizes its buffer collider from; none of its callers builds
            // it. No file pins its size: a plain pick, 16 by 16.
            if (xDE is GenericPushableThing)
            {
                // GenericPushableThing is tested before InteractableDynamic. Because the second
                // test is an else-if, a pushable block always ends with PuzzleBlock.
                xDE.enCategory = ObjectCategories.PuzzleBlock;
                xDE.xCollisionComponent.xMovementCollider = new BoxCollider(16, 16, 0f, Vector2.Zero, xDE.xTransform, xDE);
            }
            else if (xDE is InteractableDynamic)
                xDE.enCategory = ObjectCategories.Interactable;
            // A chest is opened, and a phase-shift plate entered, where the player touches its
            // interaction box, which their callers only switch on or off or give layers (the
            // mimic's chest in its arena, WinterLand_Right's plates); none builds it. No file pins
            // its size: the box the NPCs get.
            if (xDE is BasicChest || xDE is PhaseShiftPlate)
                (xDE as InteractableDynamic).colInteractCollider = new BoxCollider(30, 25, 0f, Vector2.Zero, xDE.xTransform, 0f, xDE);
            // At this point enType is set, the object has at least one look, and the
            // class-specific colliders above are attached.
            return xDE;
        }
    }
}
