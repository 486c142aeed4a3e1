/*
 * Represents objectives identified by a UniqueID value instead of a count, with text keys passed
 * in directly and, through the second constructor, a set of other objectives they rely on. The
 * class overrides nothing, so descriptions are plain library lookups of the stored keys, and
 * progress is 0 or 1 from bFinished. Neither constructor adds entries to liAlterableValues. The
 * only difference between the two constructors is whether the relied-on objectives are stored.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;

namespace Quests
{
    public class Objective_SpecialObjective : QuestObjective
    {
        /// <summary>
        /// Stays null when the three-argument constructor is used. The params constructor stores
        /// the caller's array reference, so later changes to that array show here.
        /// </summary>
        public QuestObjective[] axReliedObjectives;
        /// <summary>
        /// Identifies which special task this objective is; it is assigned once in either
        /// constructor.
        /// </summary>
        public UniqueID enUniqueID;

        /// <summary>
        /// Every member has an explicit value, running from -1 to 139 without gaps. Renumbering a
        /// member changes the integer behind that name, while adding one at the end with the next
        /// number leaves the existing values unchanged.
        /// </summary>
        public enum UniqueID
        {
            /// <summary>
            /// -1 sits outside the zero-based range, so None never equals a real task value.
            /// </summary>
            None = -1,
            /// <summary>
            /// Member names begin with a prefix for the kind of task, such as _TalkTo_, _GetTo_,
            /// _Find_, _Arcade_ or _DoStuff_, followed by the specific target.
            /// </summary>
            _TalkTo_GrandPaJoe = 0,
            _BeatBoss_FirstDugTrio = 1,
            _GetTo_GetToTheCity = 2,
            _GetTo_PumpkinWoods = 3,
            _DoStuff_PlaceTheTeleport = 4,
            _DoStuff_SaveChicken = 5,
            _TalkTo_Bella = 6,
            _TalkTo_Candy = 7,
            _TalkTo_MrsPidgy = 8,
            _TalkTo_Alchemist = 9,
            _TalkTo_StartingtonGirl = 10,
            _TalkTo_FarmerGirl = 11,
            _Pumpkin_AlchemistSample01 = 12,
            _Pumpkin_AlchemistSample02 = 13,
            _Pumpkin_AlchemistSample03 = 14,
            _Arcade_ReachThirdFloor = 15,
            _Arcade_ReachFifthFloor = 16,
            _DoStuff_ActivateFlyingFortress = 17,
            _DoStuff_OpenFlyingFortressBossDoor = 18,
            _DoStuff_DefeatGundam = 19,
            _TalkTo_Quinton = 20,
            _Arcade_RedFish = 21,
            _Arcade_NurseFluShot = 22,
            _Arcade_RedGigaSlimeDefeated = 23,
            _TalkTo_HoodedManPumpkinWoods = 24,
            _DoStuff_ChaseMarinoEvergrind = 25,
            _DoStuff_ChaseMarinoSouth = 26,
            _DoStuff_DefeatMarino = 27,
            _DoStuff_FindSantaFaeEntrance = 28,
            _DoStuff_FindEssenceOfSpring = 29,
            _DoStuff_OpenSantaFaePath = 30,
            _DoStuff_GetIntoSantaFae = 31,
            _DoStuff_DefeatAutumnElder = 32,
            _DoStuff_DefeatSeasonArtifact = 33,
            _TalkTo_Father = 34,
            _DoStuff_ChaseFrostlingsOutOfToyFactory = 35,
            _TalkTo_MrsClaus = 36,
            _TalkTo_PoorMom = 37,
            _TalkTo_Anne = 38,
            _TalkTo_Scarecrow = 39,
            _TalkTo_LabGuy = 40,
            _DoStuff_FindSantaPresents = 41,
            _TalkTo_Santa = 42,
            _TalkTo_Muffin = 43,
            _TalkTo_Mesido = 44,
            _TalkTo_Winato = 45,
            _GetTo_SantaFae = 46,
            _Find_ThousandHoney = 47,
            _DoStuff_TryTheRunningGame = 48,
            _DoStuff_TryTheStrengthGame = 49,
            _DoStuff_TryTheFishingGame = 50,
            _DoStuff_GetChemicals = 51,
            _DoStuff_LookAroundIvysOffice = 52,
            _TalkTo_Lurifix = 53,
            _DoStuff_ExploreTaiMing = 54,
            _DoStuff_DefeatMimic = 55,
            _TalkTo_Chix = 56,
            _DoStuff_HerdChickenToChix = 57,
            _TalkTo_Steve = 58,
            _DoStuff_FindStevesPickaxe = 59,
            _TalkTo_Rock = 60,
            _TalkTo_Katarina = 61,
            _TalkTo_Belmont = 62,
            _DoStuff_FindEmblemOfValor = 63,
            _DoStuff_FindEmblemOfFaith = 64,
            _DoStuff_FindEmblemOfLoyalty = 65,
            _TalkTo_BranDi = 66,
            _DoStuff_ManasFood = 67,
            _DoStuff_ManasFlowers = 68,
            _DoStuff_ManasHobby = 69,
            _TalkTo_Sizou = 70,
            _DoStuff_EnterPuzzleWorld = 71,
            _DoStuff_FindCrown = 72,
            _TalkTo_Tessen = 73,
            _DoStuff_BeatFirstTrial = 74,
            _DoStuff_BeatSecondTrial = 75,
            _DoStuff_BeatThirdTrial = 76,
            _DoStuff_DefeatGigaSlime = 77,
            _DoStuff_AttendCeremony = 78,
            _TalkTo_Pott = 79,
            _Watch_RemediTurnIntoTroll = 80,
            _TalkTo_Carpenter = 81,
            _TalkTo_Pine = 82,
            _DoStuff_SaveTannie = 83,
            _DoStuff_TameRabby = 84,
            _DoStuff_FindBiline = 85,
            _DoStuff_NotGetHit = 86,
            _DoStuff_SaveWinato = 87,
            _DoStuff_SaveMesido = 88,
            _TakePhoto_ArcadeMode = 89,
            _DoStuff_FindBoat = 90,
            _DoStuff_FindBlackFerrets = 91,
            _DoStuff_FinishVilyaRequest = 92,
            _TalkTo_Vilya = 93,
            _DoStuff_SolveDesertPuzzle = 94,
            _DoStuff_GetRedSun = 95,
            _DoStuff_FindFourthArtifact = 96,
            _Find_KnotsHat = 97,
            _TalkTo_Knot = 98,
            _Find_HairOrnament = 99,
            _Find_MalletIceCream = 100,
            _TalkTo_Mallet = 101,
            _TalkTo_Bummir = 102,
            _DoStuff_BringVanjie = 103,
            _TalkTo_Sandie = 104,
            _DoStuff_TakePhotoA = 105,
            _DoStuff_TakePhotoB = 106,
            _DoStuff_TakePhotoC = 107,
            _TalkTo_Cammy = 108,
            _TalkTo_Finder = 109,
            _Find_FinderMapTreasure = 110,
            _TalkTo_Penn = 111,
            _DoStuff_FindPianist = 112,
            _DoStuff_FindBouncer = 113,
            _DoStuff_FindBarback = 114,
            _TalkTo_Mixe = 115,
            _DoStuff_FindGhostsForBall = 116,
            _DoStuff_BeatTanniesCourse = 117,
            _DoStuff_EnterForgottenTower = 118,
            _DoStuff_ReachForgottenTowerTop = 119,
            _DoStuff_ConfrontDad = 120,
            _TalkTo_Luigi = 121,
            _DoStuff_DefeatRedGiga = 122,
            _TalkTo_Mimi = 123,
            _TalkTo_MissBiz = 124,
            _DoStuff_FightInArena = 125,
            _TalkTo_Clint = 126,
            _DoStuff_ClearTheBarn = 127,
            _Find_Eacorn = 128,
            _Find_DesertRose = 129,
            _Find_SuperSalad = 130,
            _DoStuff_DefeatRemedi = 131,
            _DoStuff_FindBigTree = 132,
            _TalkTo_Katarina_MuseumClosed = 133,
            _DoStuff_FindSteve = 134,
            _TalkTo_Job = 135,
            _DoStuff_AscendTheTower = 136,
            _DoStuff_SolveTheLeftPuzzle = 137,
            _DoStuff_SolveTheRightPuzzle = 138,
            _DoStuff_SolveTheTopPuzzle = 139,
        }



        /// <summary>
        /// Leaves axReliedObjectives null. The inherited SetToCompleted sets only bFinished, which
        /// is the only progress state this class uses.
        /// </summary>
        public Objective_SpecialObjective(UniqueID enID, string p_sDescription, string p_sShortDescription)
        {
            this.enObjectiveType = ObjectiveTypes.Special;
            this.enUniqueID = enID;
            this.sObjectiveDescriptionTemplateReference = p_sDescription;
            this.sShortObjectiveDescriptionTemplateReference = p_sShortDescription;
        }

        /// <summary>
        /// Same setup as the first constructor, plus storing the relied-on objectives. With three
        /// arguments, C# overload resolution picks the constructor above, not this one with an
        /// empty array.
        /// </summary>
        public Objective_SpecialObjective(UniqueID enID, string p_sDescription, string p_sShortDescription, params QuestObjective[] p_axObjectivesRequired)
        {
            this.enObjectiveType = ObjectiveTypes.Special;
            this.enUniqueID = enID;
            this.sObjectiveDescriptionTemplateReference = p_sDescription;
            this.sShortObjectiveDescriptionTemplateReference = p_sShortDescription;
            this.axReliedObjectives = p_axObjectivesRequired;
        }
    }
}
