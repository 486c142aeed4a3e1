/*
 * Assigns every cutscene a numeric ID in a nested enum, and supplies one static helper that picks
 * where each player should stand when a cutscene moves the party. The IDs come in blocks: a few
 * small values from zero, explicit 5000- and 7000-series entries, a RogueLike run from 9000, and
 * one long implicitly numbered run from 10000. That last run covers the main story, side quests,
 * flashbacks, miscellaneous scenes and the tower. The helper reads the live player table and the
 * main character from the global game object and matches players to caller-supplied spots by
 * nearest distance. It returns a map keyed by the four player NPC types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using System.Xml.Serialization;



namespace SoG
{
    /// <summary>
    /// Just a series of function and enum Cutscene calls. Different implementations
    /// of the Cutscene class would mean calling different functions in the class.
    /// 
    /// What Cutscenes Are:
    /// * One-time events that the player sees and is cinematic in nature
    /// * You cannot move, but you can sometimes delay until you're ready
    /// * They are sequential - 'do this first, then this'.
    /// * Change one guy's emotions
    /// * One time conversations that are cinematic need to take camera into account pan to person speaking
    /// 
    /// What Cutscenes Aren't:
    /// * Intersections - Huge events happening around player ::- you can move around
    /// 
    /// Assumptions:
    /// * Single path of progression
    /// * 1 player at the home area at a time
    /// * => 1 party
    /// * Player can't move
    /// * Camera can make small movements and to characters, but cannot move
    /// 
    /// Different implementations:
    /// * Semi-cinematic e.g. mini-cutscene
    /// * Cinematic opening scene w/ full anim control like mini-scenes on mt. bloom
    /// * Points of interaction triggered by the player pressing (x) to continue conversation
    /// * Fade-to-blacks / etc. Testimony.
    /// * Automatic vines conversations.
    /// 
    /// Each one of these should have the capability to be run with both a network and non-network mode.
    /// </summary>
    public partial class CutsceneLibrary
    {
        #region enumeration of cutscene ID's

        /// <summary>
        /// A member without an explicit value takes the previous value plus one. Inserting or
        /// deleting a member therefore shifts every implicit value after it, up to the next
        /// explicit assignment; adding at the very end, or giving an explicit value, leaves
        /// existing numbers alone. Region comments only group the source text: the tower entries at
        /// the bottom carry the _MainStory_ prefix but are numbered after all side quests.
        /// </summary>
        public enum CutsceneID
        {
            // Testing crap:
            FirstTest,
            /// <summary>
            /// FirstTest is 0 and each following member counts up, so DaddyBoii is 1 and
            /// _Delay_Unskippable4SecondsWait ends this group at 8, leaving 9 through 4999 unused.
            /// </summary>
            DaddyBoii,
            FirstMrBag,
            TeleportCut,
            _NPC_MainStory_GrampaMoves,
            _NPC_MainStory_QuintonGivesSkyTempleQuest,
            _SideQuest_Evergrind_Bella_RingQuestStarted,
            _Delay_Unskippable1SecondWait,
            _Delay_Unskippable4SecondsWait,

            #region Colosseum levels

            // In game:
            _SideQuest_Trials_Challenge01 =                         5000,
            /// <summary>
            /// Every entry in this block has an explicit value, so reordering or inserting lines
            /// here changes no number. A repeated literal would give two names the same value,
            /// which C# accepts without any error.
            /// </summary>
            _SideQuest_Trials_Challenge01_Completed =               5001,
            _SideQuest_Trials_Challenge01_PapaEnter =               5002,
            _SideQuest_Trials_Challenge01_PapaDefeated =            5003,
            _SideQuest_Trials_ChallengeX_ArbitraryArenaCompleted =  5004,
            /// <summary>
            /// The jump from 5004 to 7000 starts a separate series, and the two memory room entries
            /// are fixed at 7000 and 7001.
            /// </summary>
            _MemoryRoom_PapaDefeated =                              7000,
            _MemoryRoom_GundamDefeated =                            7001,
            
            #endregion Colosseum levels

            #region RogueLike

            // Rogue start stuff
            _RogueLike_PapaDefeated = 9000,
            /// <summary>
            /// Follows the explicit 9000 above, so this is 9001 and _RogueLike_ChallengeBegin is
            /// 9002.
            /// </summary>
            _RogueLike_FightBegin,
            _RogueLike_ChallengeBegin,


            /// <summary>
            /// The three floor-transfer IDs count on implicitly as 9003, 9004 and 9005.
            /// </summary>
            _RogueLike_FloorTransferRun,
            _RogueLike_FloorTransferTeleport,
            _RogueLike_FloorTransferFall,

            /// <summary>
            /// Still holds 9006; removing it would lower every later RogueLike value by one, for
            /// example _RogueLike_NewFirstArcadiaCutscene from 9013 to 9012.
            /// </summary>
            _RogueLike_OLD_OBSOLETE_FirstArcadiaCutscene,      // old rogue thing
            _RogueLike_RogueGundamDeath,
            _RogueLike_RogueJumpDownYo,
            _RogueLike_RogueLandInWinterHey,
            _RogueLike_ToyMachineDefeated,
            _RogueLike_SummerAndAutumnFightBegin,
            _RogueLike_ReturnCamera,

            _RogueLike_NewFirstArcadiaCutscene,
            _RogueLike_FirstReturnToArcadia,

            _RogueLike_TalkToMuffinFirstTime,
            _RogueLike_TalkToPottFirstTime,
            _RogueLike_TalkToCandyFirstTime,
            _RogueLike_TalkToArenaReceptionistFirstTime,
            _RogueLike_TalkToOakFirstTime,
            
            _RogueLike_MeetPinTraveller,

            /// <summary>
            /// This is 9021. The seventeen building entries after it run from 9022 for the aquarium
            /// to 9038 for the park.
            /// </summary>
            _RogueLike_BuildFadeToBlack,

            // Each different cutscene when you build a new building.
            _RogueLike_BuildingBuilt_Aquarium,
            _RogueLike_BuildingBuilt_Alchemist,
            _RogueLike_BuildingBuilt_Tavern,
            _RogueLike_BuildingBuilt_Well,
            _RogueLike_BuildingBuilt_PlayerHouse,
            _RogueLike_BuildingBuilt_ClockTower,
            _RogueLike_BuildingBuilt_Arena,
            _RogueLike_BuildingBuilt_Cinema,
            _RogueLike_BuildingBuilt_Bank,
            _RogueLike_BuildingBuilt_Farm,
            _RogueLike_BuildingBuilt_ClearTreesRight,
            _RogueLike_BuildingBuilt_ClearTreesBot,
            _RogueLike_BuildingBuilt_Bridge,
            _RogueLike_BuildingBuilt_Statue,
            _RogueLike_BuildingBuilt_FaeTree,
            _RogueLike_BuildingBuilt_Dojo,
            _RogueLike_BuildingBuilt_Park,

            // Catalyst cutscenes
            _RogueLike_GetCatalyst_First,
            _RogueLike_GetCatalyst_Second,
            _RogueLike_GetCatalyst_Third,
            _RogueLike_GetCatalyst_OnArcadiaReturn,
            /// <summary>
            /// Ends the RogueLike run at 9043 (the catalyst entries are 9039 to 9043). Values 9044
            /// through 9999 are free, so up to 956 members can be appended here before they would
            /// reach the explicit 10000 below and silently share values with main story IDs.
            /// </summary>
            _RogueLike_GetCatalyst_TalkingToBishop,

            #endregion RogueLike

            #region Main Story

            #region Body Of Game

            // Big time heavy scripting
            _MainStory_FirstCutsceneInHouse = 10000,  
            /// <summary>
            /// Counts on from the explicit 10000 above, so this is 10001 and the Mr Bag intro is
            /// 10002. Every member from here to the end of the enum numbers on from this run with
            /// no further explicit value.
            /// </summary>
            _MainStory_FirstCutsceneInHouse_Clients,
            _MainStory_GetToCity_MrBagIntro,
            _MainStory_GetToCity_EncounterTeddyFreddy,
            _MainStory_GetToCity_EncounterTeddyFreddy_Beaten,
            _MainStory_GetToCity_EncounterTeddyFreddy_VilyaBossName,
            _MainStory_GetToCity_EncounterTeddyFreddy_VilyaBeat,

            // Trials of Gravirock
            _MainStory_Trials_WelcomeToEvergrind,
            /// <summary>
            /// The Gravirock trial entries start at 10007 with the Evergrind welcome, so this is
            /// 10008, and _MainStory_Trials_YouAreCollector closes the group at 10021.
            /// </summary>
            _MainStory_Trials_EnterReception,
            _MainStory_Trials_FirstPuzzleBegin,
            _MainStory_Trials_FirstPuzzleCompleted,
            _MainStory_Trials_DiggingBegin,
            _MainStory_Trials_DiggingCompleted,
            _MainStory_Trials_WaitingRoomAfterDigging,
            _MainStory_Trials_SecondPuzzleCompleted,
            _MainStory_Trials_ThirdPuzzleCompleted,
            _MainStory_Trials_WaitingRoomAfterPuzzle,
            _MainStory_Trials_FightingBegin,
            _MainStory_Trials_PapaSlimeDefeated,
            _MainStory_Trials_TimeForPapaSlime,
            _MainStory_Trials_PapaSlimeBossNamePause,
            _MainStory_Trials_YouAreCollector,
            
            
            // Trials of Pumpkin Woods
            _MainStory_PumpkinWoods_CurseStart,
            /// <summary>
            /// The curse pair sits at 10022 and 10023.
            /// </summary>
            _MainStory_PumpkinWoods_CurseEnd,

            // Sky Temple
            _MainStory_SkyTemple_DropThePlate,
            /// <summary>
            /// Sky Temple entries start at 10024 with the plate drop, making this 10025; the group
            /// ends with _MainStory_SkyTemple_GundamDead at 10037.
            /// </summary>
            _MainStory_SkyTemple_StartGeneratorA,
            _MainStory_SkyTemple_StartGeneratorB,
            _MainStory_SkyTemple_StartGeneratorC,
            _MainStory_SkyTemple_PhaseManIntro,
            _MainStory_SkyTemple_PhaseManBossName,
            _MainStory_SkyTemple_PhaseManOutro,
            _MainStory_SkyTemple_CrystalChallenge,
            _MainStory_SkyTemple_TakeArtifact,
            _MainStory_SkyTemple_ItsFlying,
            _MainStory_SkyTemple_GetPhaseShift,
            _MainStory_SkyTemple_AwakenGundam,
            _MainStory_SkyTemple_GundamBossName,
            _MainStory_SkyTemple_GundamDead,

            // Trials of Evergrind
            _MainStory_PostSkyTemple_MarinoStealAmalet,
            _MainStory_PostSkyTemple_ConfrontMarino,
            _MainStory_PostSkyTemple_MarinoBossName,
            _MainStory_PostSkyTemple_MarinoDefeated,

            // In The Familia
            _MainStory_PostSkyTemple_TalkToDadInLab,
            _MainStory_PostSkyTemple_CommotionInHallway,
            _MainStory_PostSkyTemple_InsideTheGrandMasterOffice,
            _MainStory_PostSkyTemple_TalkingWithDadAndNaniva,

            // Winterland
            _MainStory_Winterland_CantEnterSantaFae,
            /// <summary>
            /// Winterland begins one line above at 10046, so this is 10047.
            /// </summary>
            _MainStory_Winterland_MeetDalbedex,
            _MainStory_Winterland_DalbedexSmash,
            _MainStory_Winterland_DalbedexComeForPuzzle,
            _MainStory_Winterland_DalbedexMidPuzzle,
            _MainStory_Winterland_DalbedexEndPuzzle,
            _MainStory_Winterland_DalbedexEnterBossFight,
            _MainStory_Winterland_ToyMachineFightBegin,
            _MainStory_Winterland_ToyMachineBossName,
            _MainStory_Winterland_ToyMachineDefeated,
            _MainStory_Winterland_ToyFactoryQuestDone,
            _MainStory_Winterland_MoveTrees,
            _MainStory_Winterland_WinterElderCreezi,

            // Season Temple
            _MainStory_SeasonTemple_EnterLobby,
            _MainStory_SeasonTemple_PreFaeBattle,
            _MainStory_SeasonTemple_FaeBossName,
            _MainStory_SeasonTemple_PostFaeBattle,
            _MainStory_SeasonTemple_EnterF02Battle01,
            _MainStory_SeasonTemple_EnterF02Battle02,
            _MainStory_SeasonTemple_PreHydraBattle,
            _MainStory_SeasonTemple_HydraBossName,
            _MainStory_SeasonTemple_PostHydraBattle,
            _MainStory_SeasonTemple_PostObstacleBattle,
            _MainStory_SeasonTemple_EnterF03Battle01,
            _MainStory_SeasonTemple_EnterF03Battle02,
            _MainStory_SeasonTemple_EnterObstacleCourse,
            _MainStory_SeasonTemple_PreWinterBossBattle,
            _MainStory_SeasonTemple_WinterBossName,
            _MainStory_SeasonTemple_PostWinterBossBattle,

            // Winnsville
            _MainStory_PostSeasonTemple_BackInSantaFae,
            _MainStory_PostSeasonTemple_GiveGauntletToDad,
            _MainStory_PostSeasonTemple_CharlotteAndTheDragon,
            _MainStory_PostSeasonTemple_AfterTheDragon,
            _MainStory_PostSeasonTemple_FestivalPreparation,
            _MainStory_PostSeasonTemple_OkayLetsGoFestival,

            // Festival
            _MainStory_Festival_FestivalHasStarted,
            _MainStory_Festival_StrengthGame,
            _MainStory_Festival_FishingGame_Preparation,
            _MainStory_Festival_FishingGame_ActualGame,
            _MainStory_Festival_FishingGame_Rematch_Preparation,
            _MainStory_Festival_FishingGame_Rematch_ActualGame,
            _MainStory_Festival_RunningGame_Preparation,
            _MainStory_Festival_RunningGame_ActualGame,             
            _MainStory_Festival_RunningGame_Rematch_Preparation,
            _MainStory_Festival_RunningGame_Rematch_ActualGame,
            _MainStory_Festival_DadGivesBakingSodaObjective,
            _MainStory_Festival_IvyAndTheArtifacts,
            _MainStory_Festival_BlackFerretsReturn,
            _MainStory_Festival_BlackFerretsBossName,
            _MainStory_Festival_BlackFerretsDefeated,
            _MainStory_Festival_EnterIvysRoom,
            _MainStory_Festival_FoundTheDocument,
            _MainStory_Festival_ReturnToFather,
            _MainStory_Festival_FestivalOver,
            _MainStory_Festival_GetTimeTempleQuest,

            // Mount Bloom
            _MainStory_MtBloom_PowerFlowerBossName,
            _MainStory_MtBloom_LurifixGetQuest,
            _MainStory_MtBloom_LurifixGiveFirstThing,
            _MainStory_MtBloom_LurifixGiveSecondThing,
            _MainStory_MtBloom_LurifixGiveLastThing,
            _MainStory_MtBloom_HaggloxHaggle,
            _MainStory_MtBloom_EnterSpinsectChallenge,
            _MainStory_MtBloom_DecoRoomDoor,

            // Tai Ming
            _MainStory_TaiMing_CursedPriestessAwakens,
            _MainStory_TaiMing_CursedPriestessBossIntro,
            _MainStory_TaiMing_CursedPriestessDefeated,
            _MainStory_TaiMing_FirstBack,
            _MainStory_TaiMing_InsideSizousHouse,
            _MainStory_TaiMing_OutsideSizousHouse,
            _MainStory_TaiMing_BackThroughPortal,
            /// <summary>
            /// Keeps its own value between the Back Through Portal entry and
            /// _MainStory_TaiMing_Flashback01, so both flashback IDs exist side by side.
            /// </summary>
            _MainStory_TaiMing_Flashback01_Old,
            _MainStory_TaiMing_Flashback01, 
            _MainStory_TaiMing_Flashback02,
            _MainStory_TaiMing_CaughtByBarrackGuardPart1,
            _MainStory_TaiMing_CaughtByBarrackGuardPart2,
            _MainStory_TaiMing_LeaveFirstZone,
            _MainStory_TaiMing_OpenMonkeyChest,
            _MainStory_TaiMing_FirstBackZone02_TessenIntro,
            _MainStory_TaiMing_TheDoorIsClosed,
            _MainStory_TaiMing_TalkToTessenAboutDoor,
            _MainStory_TaiMing_LetMonkeysOut,
            _MainStory_TaiMing_BranDiWakeUpOrStartQuest,
            _MainStory_TaiMing_BranDiGiveAle,
            _MainStory_TaiMing_TalkToQuestMasterAboutQuests,
            _MainStory_TaiMing_ReturnToQuestMasterAfterFinishedQuest,
            _MainStory_TaiMing_TheGiantWormAppears,
            _MainStory_TaiMing_TheOTHERGiantWormAppears,
            _MainStory_TaiMing_GiantWormsDefeatedAndZhamlaAppears,
            _MainStory_TaiMing_SizouGivesQuest,
            _MainStory_TaiMing_SizouQuestFinished,
            _MainStory_TaiMing_ManaQuestCutsceneAboutBridge,
            _MainStory_TaiMing_ManaQuestInspectGrave,
            _MainStory_TaiMing_TessenAndZhamlaArgues,
            _MainStory_TaiMing_MonyplixMoves,
            _MainStory_TaiMing_GiveMikiBallBack,
            _MainStory_TaiMing_DigUpZhamlaCrown,
            _MainStory_TaiMing_GiveTessenTheCrown,
            _MainStory_TaiMing_ZhamlaLeaves,
            _MainStory_TaiMing_InsertEmblems,
            _MainStory_TaiMing_PickUpLoyaltyEmblem,
            _MainStory_TaiMing_Flashback03_ZhamlaReading,
            _MainStory_TaiMing_Flashback04_ZhamlaInBar,
            _MainStory_TaiMing_LeaveSecondZone,
            _MainStory_TaiMing_ZhamlaKillsSizou,
            _MainStory_TaiMing_Flashback05_PriestsTalkingInShrine,
            _MainStory_TaiMing_Flashback06_TalkingWithPine,
            _MainStory_TaiMing_Flashback07_RoundTable,
            _MainStory_TaiMing_TalkToShiidu,
            _MainStory_TaiMing_BeforeZhamlaFight,
            _MainStory_TaiMing_ZhamlaBossPortrait,
            _MainStory_TaiMing_AfterZhamlaFight,
            _MainStory_TaiMing_OpenMimic,
            _MainStory_TaiMing_MimicSleep01,
            _MainStory_TaiMing_MimicSleep02,
            _MainStory_TaiMing_MimicDefeated,
            _MainStory_TaiMing_MimicDefeated_OpenChest,
            _MainStory_TaiMing_FinalCutscene,
            /// <summary>
            /// An ordinary member that takes the value after _MainStory_TaiMing_FinalCutscene.
            /// Every Tai Ming entry above it compares lower, and the first desert entry is exactly
            /// one higher.
            /// </summary>
            _MainStory_TaiMing_LAST,

            // Big Desert
            _MainStory_Desert_GiveCrownToDad,
            _MainStory_Desert_EnterMathCave,
            _MainStory_Desert_MeetMarino,       
            _MainStory_Desert_MarinoBossNamePause, 
            _MainStory_Desert_DefeatMarino,
            _MainStory_Desert_EnterPortMonnaie,
            _MainStory_Desert_MorganMoves,
            _MainStory_Desert_TalkToBlackFerrets,
            _MainStory_Desert_TakeTheRedSun,
            _MainStory_Desert_SolGemAppears,
            _MainStory_Desert_SolGemBossNamePause, 
            _MainStory_Desert_TakeTheRedSunForRealsies,
            _MainStory_Desert_ReturnToBlackFerrets,
            _MainStory_Desert_GetAutographFromPenn,
            _MainStory_Desert_FadeToGhostShip,
            /// <summary>
            /// Like the other _LAST members, it only marks numerically where the desert entries
            /// stop and the ghost ship entries start.
            /// </summary>
            _MainStory_Desert_LAST,

            // Ghost Ship
            _MainStory_GhostShip_ArrivePt1,
            _MainStory_GhostShip_ArrivePt2,
            _MainStory_GhostShip_GetTwilightShift,
            _MainStory_GhostShip_CaptainBonesIntro,   
            _MainStory_GhostShip_CaptainBonesPortrait, 
            _MainStory_GhostShip_CaptainBonesDefeated,
            _MainStory_GhostShip_GetGunpowder,
            _MainStory_GhostShip_BlowDoorOpen,
            _MainStory_GhostShip_F3Intro,
            _MainStory_GhostShip_GetMixeQuest,
            _MainStory_GhostShip_GiveThingToPianist,   
            _MainStory_GhostShip_GiveThingToBouncer,   
            _MainStory_GhostShip_GiveThingToBarback,
            _MainStory_GhostShip_FinishMixeQuest,
            _MainStory_GhostShip_CursedByBones,
            _MainStory_GhostShip_EyeBossIntroP1,   
            _MainStory_GhostShip_EyeBossIntroP2, 
            _MainStory_GhostShip_EyeBossIntro_ShortVersion,
            _MainStory_GhostShip_EyeBossIntro_ShortVersion_Roguelike,
            _MainStory_GhostShip_EyeBossPortrait,    
            _MainStory_GhostShip_ShieldTraining,
            _MainStory_GhostShip_BagMonologue,
            _MainStory_GhostShip_TouchMoonPt1, 
            _MainStory_GhostShip_TouchMoonPt2,
            _MainStory_GhostShip_MeetDalbedex,      
            _MainStory_GhostShip_DalbedexBossPortrait,    
            _MainStory_GhostShip_DalbedexPreBerserkBreak,  
            _MainStory_GhostShip_DalbedexPreBerserkBreak_ArcadeMode,
            _MainStory_GhostShip_DalbedexDefeated,
            _MainStory_GhostShip_CaptainsQuarters,
            _MainStory_GhostShip_LAST,

            // End Game
            _MainStory_EndGame_MeetMarino,
            _MainStory_EndGame_DadIsEvil,
            _MainStory_EndGame_BishopBattleStart,
            _MainStory_EndGame_BishopBattleStart_BossPortrait,
            _MainStory_EndGame_BishopBattleVictory,
            _MainStory_EndGame_GetCardCatalyst_Awakening,
            _MainStory_EndGame_LAST,


            #endregion Body Of Game

            #region Side Quests

            #region Winterland

            /// <summary>
            /// No explicit value here either: side-quest IDs continue directly from
            /// _MainStory_EndGame_LAST, so main story and side quests share one unbroken run above
            /// 10000.
            /// </summary>
            _SideQuest_Winterland_SantaSplits,
            _SideQuest_Winterland_SplitTheBillFinished,
            _SideQuest_Winterland_MesidoFollow,

            #endregion Winterland

            #region Mt. Bloom
            
            _SideQuest_MtBloom_PetDetectiveFinished,
            _SideQuest_MtBloom_CrystalClearFinished,
            
            #endregion Mt. Bloom

            #region Evergrind

            _SideQuest_Evergrind_PumpkinInspectionStart,
            _SideQuest_Evergrind_PumpkinInspectionFinished,
            _SideQuest_Evergrind_AlchemistApprenticeStart,
            _SideQuest_Evergrind_AlchemistApprenticeFinishedPartA,
            _SideQuest_Evergrind_AlchemistApprenticeFinishedPartB,
            _SideQuest_Evergrind_MirarGivesMirror,
            _SideQuest_Evergrind_GetButterQuest,
            _SideQuest_Evergrind_FinishButterQuest,
            _SideQuest_Evergrind_AllButterReleased,

            #endregion Evergrind

            #region Marino Mansion

            _SideQuest_MarinoMansion_GetSlimeQuest,
            _SideQuest_MarinoMansion_SlimeAppear,
            _SideQuest_MarinoMansion_SlimeAppear_Bossname,
            _SideQuest_MarinoMansion_SlimeDefeated,
            _SideQuest_MarinoMansion_CompleteSlimeQuest,
            _SideQuest_MarinoMansion_TalkToMissBizBeforeArena,
            _SideQuest_MarinoMansion_IntroInArena,
            _SideQuest_MarinoMansion_DefeatedBoarsInArena,
            _SideQuest_MarinoMansion_LAST,
         
            
            #endregion Marino Mansion

            #region Tannie

            _SideQuest_Tannie_MeetInGraveyard,
            _SideQuest_Tannie_MeetOutsideOfFlying,
            _SideQuest_Tannie_IntroduceCourse,
            _SideQuest_Tannie_FirstVictory,
            _SideQuest_Tannie_SecondVictory,
            _SideQuest_Tannie_ThirdVictory,

            #endregion Tannie

            #region Tai Ming

            _SideQuest_TaiMing_AlkisBranDiDrinkRum,
            _SideQuest_TaiMing_MundiSeesShiidu,
            _SideQuest_TaiMing_LAST,
            
            #endregion Tai Ming

            #region Big Desert

            _SideQuest_Desert_JumpDownToFarma_START,
            _SideQuest_Desert_JumpDownToFarma,
            _SideQuest_Desert_JumpDownToFarmaEMPTYCAVE,
            _SideQuest_Desert_FarmaBossPortrait,
            _SideQuest_Desert_FarmaDefeated,
            _SideQuest_Desert_FarmaGetReward,

            _SideQuest_Desert_TheMuseumIsClosed_GetQuest,
            _SideQuest_Desert_TheMuseumIsClosed_FinishCandyObjective,
            _SideQuest_Desert_TheMuseumIsClosed_FinishQuestP1,
            _SideQuest_Desert_TheMuseumIsClosed_FinishQuestP2,

            _SideQuest_Desert_BridgeRepair_GetQuest,
            _SideQuest_Desert_BridgeRepair_StartIceCreamBuy_Milk,
            _SideQuest_Desert_BridgeRepair_StartIceCreamBuy_Dairy,
            _SideQuest_Desert_BridgeRepair_StartIceCreamBuy_Finished,
            _SideQuest_Desert_BridgeRepair_FinishQuest_Fail,
            _SideQuest_Desert_BridgeRepair_FinishQuestP1,
            _SideQuest_Desert_BridgeRepair_FinishQuestP2,

            _SideQuest_Desert_EnterOptionalMathPuzzles,
            _SideQuest_Desert_OpenEndlessMath,

            _SideQuest_Desert_Cammy_GetFirstQuest,
            _SideQuest_Desert_Finder_GetQuest,
            _SideQuest_Desert_Finder_GiveItem,
            _SideQuest_Desert_Job_GetQuest,
            _SideQuest_Desert_Job_FinishQuest,
            _SideQuest_Desert_PennWryte_EndingRequest,

            /// <summary>
            /// Marks the end of the desert side quests in the same running count; inserting a
            /// desert entry above it moves it and every ID below it up by one.
            /// </summary>
            _SideQuest_Desert_LAST,
         
            #endregion Big Desert

            #region Ghost Ship
         
            _SideQuest_GhostShip_ReuniteOldCoupleOnF1,
            _SideQuest_GhostShip_ReuniteOldCoupleOnF2,
            _SideQuest_GhostShip_GiveFaeHoney,
            _SideQuest_GhostShip_ShowSeamstressKimono,
            _SideQuest_GhostShip_GiveBorisBook,
            _SideQuest_GhostShip_GiveDivaMirror,
            _SideQuest_GhostShip_GivePineTicket,
            _SideQuest_GhostShip_ShowKailanResequencer,
            _SideQuest_GhostShip_GiveBruleTomato,
            _SideQuest_GhostShip_PickUpBrulesHead,
            _SideQuest_GhostShip_GiveRibbBrulesHead,
            _SideQuest_GhostShip_GetMixeItem_DeadFish,
            _SideQuest_GhostShip_GetMixeItem_SpiderCharm,
            _SideQuest_GhostShip_GetMixeItem_WoodenLeg,
            _SideQuest_GhostShip_GetMixeItem_Catalyst,
            _SideQuest_GhostShip_CaptainBonesJoinParty,
            _SideQuest_GhostShip_CaptainBonesGiveHead,
            _SideQuest_GhostShip_ShowAncelottePendant,
            _SideQuest_GhostShip_LAST,

            #endregion Ghost Ship

            #region End Game Quests

            _SideQuest_EndGame_BlackFerretsBackOnTrack,
            _SideQuest_EndGame_TheRemedy_GetQuest,
            _SideQuest_EndGame_TheRemedy_TryToBuyDesertRose,
            _SideQuest_EndGame_TheRemedy_GiveFarmaIceCream,
            _SideQuest_EndGame_TheRemedy_GiveStuff,
            _SideQuest_EndGame_TheRemedy_FightRemedi,
            _SideQuest_EndGame_TheRemedy_FightRemedi_BossPortrait,
            _SideQuest_EndGame_TheRemedy_RemediDefeated,
            _SideQuest_EndGame_TheRemedy_Complete,

            _SideQuest_EndGame_TheBarn_BossSpawn,
            _SideQuest_EndGame_TheBarn_BossSpawnPortrait,

            _SideQuest_EndGame_PineTannie_GetTrap,
            _SideQuest_EndGame_PineTannie_TrapPine,
            _SideQuest_EndGame_PineTannie_Reunite,

            _SideQuest_EndGame_MamaCharlotteLetter_GetFromJoe,
            _SideQuest_EndGame_MamaCharlotteLetter_ReadingIt,

            _SideQuest_EndGame_LAST,
            
            #endregion End Game Quests

            #region Optional Flashbacks

            /// <summary>
            /// The optional flashbacks continue from _SideQuest_EndGame_LAST rather than starting a
            /// new range.
            /// </summary>
            _OptionalFlashback_01OutsideHQ,
            _OptionalFlashback_02SantaFae,
            _OptionalFlashback_03ZhamlaCard,
            _OptionalFlashback_04BlackFerrets,
            _OptionalFlashback_05PineAndTannie,

            #endregion Optional Flashbacks
            
            #region Miscellaneous Cutscenes

            /// <summary>
            /// The miscellaneous entries follow the optional flashbacks in the same run.
            /// </summary>
            _Misc_WailingWoodsBloodlustCutscene,
            _Misc_WailingWoodsGetTreeSpirit,
            _Misc_WailingWoodsGiveKobeBone,
            _Misc_DesertPutTreeSpiritInTree,
            _Misc_FlyingFortressFindDeviousToaster,
            _Misc_GiveDabiTheThree,
            _Misc_GiveScarecrowTheGarland,

            #endregion Miscellaneous Cutscenes

            #region End Game Tower

            /// <summary>
            /// Named as main story but numbered after the last miscellaneous entry. A numeric range
            /// between 10000 and _MainStory_EndGame_LAST therefore does not contain these tower
            /// IDs.
            /// </summary>
            _MainStory_EndGame_Tower_TouchMirror,
            _MainStory_EndGame_Tower_StartPuzzlePause,
            _MainStory_EndGame_Tower_LeavePuzzlePause,
            _MainStory_EndGame_Tower_Puzzle_DestroyLeftDoor,
            _MainStory_EndGame_Tower_Puzzle_DestroyRightDoor,
            _MainStory_EndGame_Tower_Puzzle_DestroyTopDoor,
            _MainStory_EndGame_Tower_SummonDalbedex,
            _MainStory_EndGame_Tower_SummonLastBattle,
            /// <summary>
            /// The highest value in the enum. Appending after it is the one place an implicit
            /// member can be added without renumbering anything.
            /// </summary>
            _MainStory_EndGame_Tower_DefeatDad,

            #endregion End Game Tower

            #endregion Side Quests

            #endregion Main Story
        }

        #endregion enumeration of cutscene ID's



        #region Useful functions for Cutscene triggers

        /// <summary>
        /// Returns a target position for each of the four player slots. A non-zero
        /// v2Player01Positin pins the main character there; every other player, and the main
        /// character too when Vector2.Zero is passed, takes the nearest still-free spot from
        /// av2AllowedPositions. Keys are _PlayerNone01 plus the player's byPlayerNumberOnServer, so
        /// player number 2 maps to the type two after _PlayerNone01.
        /// </summary>
        public static Dictionary<NPCCodex.NPCTypes, Vector2> FindPlayerRunPositions(Vector2 v2Player01Positin, params Vector2[] av2AllowedPositions)
        {
            // The copy lets chosen spots be removed without touching the caller's array, and each
            // removal keeps two players from receiving the same spot.
            List<Vector2> lv2AllowedPositions = av2AllowedPositions.ToList();

            Dictionary<NPCCodex.NPCTypes, Vector2> dixPositions = new Dictionary<NPCCodex.NPCTypes, Vector2>();
            
            // Players are matched greedily in the dictionary's enumeration order, so an earlier
            // player can take a spot that suits a later one better. Example: with spots (0,0) and
            // (100,0) and players at (90,0) then (95,0), the first takes (100,0) at distance 10,
            // leaving (0,0) to the second at distance 95.
            foreach( PlayerView xView in Program.game.dixPlayers.Values)
            {
                // Vector2.Zero doubles as "no fixed position", so the main character cannot be
                // pinned to the origin through this parameter; passing zero sends it through the
                // nearest-spot search. The pinned position is not taken out of the list, so
                // another player may still be given an allowed spot equal to it.
                if( v2Player01Positin != Vector2.Zero && xView == Program.game.xGameSessionData.xMainCharacter )
                {
                    // Dictionary.Add throws ArgumentException if two views share a player number,
                    // since both would map to the same key.
                    dixPositions.Add((NPCCodex.NPCTypes)((int)NPCCodex.NPCTypes._PlayerNone01 + xView.xEntity.byPlayerNumberOnServer), v2Player01Positin);
                }
                else
                {
                
                    // Works as the search cutoff: a spot 100000 units or more from the player is
                    // never chosen.
                    float fMinShortestDist = 100000.0f;
                    int iPosClosest = -1;
                    Vector2 v2ClosestPosition = Vector2.Zero;
                    // Precondition: each player handled here needs at least one remaining spot
                    // closer than the cutoff. If the list is empty or every spot is too far,
                    // iPosClosest stays -1 and the RemoveAt below throws
                    // ArgumentOutOfRangeException.
                    for( int i = 0; i < lv2AllowedPositions.Count; i++ )
                    {

                        // Distance is measured from where the player's entity stands at the moment
                        // of the call.
                        float fDistToCamLord = Vector2.Distance(lv2AllowedPositions[i], xView.xEntity.xTransform.v2Pos);

                        // Strict less-than keeps the earlier index when two spots are equally
                        // close.
                        if( fDistToCamLord < fMinShortestDist )
                        {
                            v2ClosestPosition = lv2AllowedPositions[i];
                            iPosClosest = i;
                            fMinShortestDist = fDistToCamLord;
                        }
                    }
                    // erase

                    lv2AllowedPositions.RemoveAt( iPosClosest );
                    dixPositions.Add((NPCCodex.NPCTypes)((int)NPCCodex.NPCTypes._PlayerNone01 + xView.xEntity.byPlayerNumberOnServer), v2ClosestPosition);
                }
            }

            // Now make sure all players have a position
            for( int i = 0; i < 4; i++ )
            {
                // Fills in any of slots 0 to 3 that got no player, so callers can look up all four
                // player types without a missing-key exception. Vector2.Zero here marks an empty
                // slot, although a player whose nearest allowed spot is the origin also gets
                // Vector2.Zero. Keys added above for player numbers outside 0 to 3 stay as they
                // are.
                if (!dixPositions.ContainsKey((NPCCodex.NPCTypes)((int)NPCCodex.NPCTypes._PlayerNone01 + i)))
                {
                    dixPositions[(NPCCodex.NPCTypes)((int)NPCCodex.NPCTypes._PlayerNone01 + i)] = Vector2.Zero; 
                }
            }
            return dixPositions;
        }
        #endregion
    }
}
