/*
 * Builds quest data on request from a numeric quest ID. GetQuestDescription maps each handled ID
 * to a newly built QuestDescription holding text lookup keys, an intended level, a quest type and
 * a reward object. GetQuestInstance wraps that description in a new Quest, then fills its ordered
 * objective list and the group sizes that split that list into stages. Nothing is cached, so each
 * call returns new objects and reads the session flags at that moment; for several quests those
 * flags choose between alternative text keys. GetQuestInstance needs GetQuestDescription to return
 * a description for the same ID, because its last step copies that description's reward onto the
 * quest.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SoG;
using Quests;

namespace Quests
{
    /// <summary>
    /// Has only static members and keeps no state of its own, so the two lookup methods can be
    /// called in any order and as often as needed.
    /// </summary>
    public class QuestCodex
    {
        #region Definitions
        /// <summary>
        /// GetQuestDescription also reads this constant as a flag ID in the sky temple case and as
        /// the intended level and experience value of several side quests, so changing it changes
        /// those quests as well.
        /// </summary>
        public const int NumberOfQuests = 23;

        /// <summary>
        /// Every member has an explicit value, so adding or reordering members shifts no existing
        /// number. The ushort base caps values at 65535, which leaves room for None at 44000. The
        /// range comments below split IDs into main, side and roguelike blocks, but nothing in this
        /// class checks those ranges.
        /// </summary>
        public enum QuestID : ushort
        {
            //MAIN QUESTS: 0000-9999
            _MainQuest_FirstVillage_FindApples = 0000,
            _MainQuest_FirstVillage_GearUp = 0001,
            _MainQuest_SkyTemple_GetToSkyTemple= 0002,
            _MainQuest_PumpkinWoods_GhostHunt= 0003,
            _MainQuest_PostSkyTemple_MarinoAmulet = 0004,
            _MainQuest_SeasonTemple_MainArc = 0005,
            _MainQuest_SeasonTemple_ToyFactoryQuest = 0006,
            _MainQuest_PostSeasonTemple_FestivalPreparations = 0007,
            _MainQuest_TimeTemple_MainArc_OldVersion = 0008,
            _MainQuest_MtBloom_FirstRequest= 0009,
            /// <summary>
            /// C# has no octal literals, so 010 is decimal ten and continues the sequence after
            /// 0009.
            /// </summary>
            _MainQuest_MtBloom_SecondRequest= 010,
            _MainQuest_TaiMing_TheThousandYearAle= 0011,
            _MainQuest_TaiMing_TheSecretsOfMana= 0012,
            _MainQuest_TimeTemple_MainArc= 0013,
            _MainQuest_TaiMing_TreasureForAKing = 0014,
            _MainQuest_EvergrindCity_TheCollectorsExam = 0015,
            _MainQuest_Desert_WhatFloatsYourBoat = 0016,
            _MainQuest_Desert_AFarePrice = 0017,
            _MainQuest_GhostShip_AGhastlyGathering = 0018,
            _MainQuest_EndGame_AscentIntoMadness = 0019,
            /// <summary>
            /// Neither switch below has a case for these two IDs, so GetQuestDescription returns
            /// null for them.
            /// </summary>
            _MainLogLevel0_EnterTheGorge = 0020,
            _MainLogLevel0_TreasureMap10 = 0021,

            //SIDE QUESTS: 10000-19999
            _SideQuest_Knark = 10000,
            _SideQuest_SlimeAndRing = 10001,
            _SideQuest_CookingWitchCandy = 10002,
            _SideQuest_ForOldTimes = 10003,
            _SideQuest_PumpkinInspection = 10004,
            _SideQuest_StartingtonChickenCatcher= 10005,
            _SideQuest_EvergrindFieldsCarrotSword= 10006,
            _SideQuest_ChickenSavior= 10007,
            _SideQuest_PoorThanksgiving= 10008,
            _SideQuest_BeatsByWyl= 10009,
            _SideQuest_TheLonelyScarecrow= 10010,
            _SideQuest_TheGoblinGrinch= 10011,
            _SideQuest_SplitTheBill= 10012,
            _SideQuest_FaerlyBrave= 10013,
            _SideQuest_PetDetective= 10014,
            _SideQuest_SteveGetsFired= 10015,
            _SideQuest_CrystalClear = 10016,
            _SideQuest_TheAlchemistsApprentice = 10017,
            _SideQuest_GoneWithTheWind = 10018,
            _SideQuest_TheMuseumIsClosed = 10019,
            _SideQuest_IceCreamRun = 10020,
            _SideQuest_TheLostCatPic = 10021,
            _SideQuest_Vanjie = 10022,
            _SideQuest_ForExposure = 10023,
            _SideQuest_ForMoreExposure = 10024,
            _SideQuest_ForMostExposure = 10025,
            _SideQuest_FinderKeepsHers = 10026,
            _SideQuest_GroceryRun = 10027,
            /// <summary>
            /// Both of these IDs still have full cases in both methods, so they still produce
            /// complete quests.
            /// </summary>
            _SideQuest_TheSpectralBall_OBSOLETE = 10028,
            _SideQuest_TheSpectralBall_MK2_OBSOLETE = 10029,
            _SideQuest_PhaseOff = 10030,
            _SideQuest_Butterflown = 10031,
            _SideQuest_OneMeaslySlime = 10032,
            _SideQuest_AWordFromOurSponsors = 10033,
            _SideQuest_BloomyBarnBrawl = 10034,
            _SideQuest_TheRemedy = 10035,
            _SideQuest_LeafingHome = 10036,
            _SideQuest_CareerChange = 10037,
            _SideQuest_TheSpectralBall_MK3 = 10038,
            _SideQuest_AmalgamatedHypnotisQuest = 10039,
            _SideQuest_DeadlyToxin = 10040,
            _SideQuest_Loremaster = 10041,
            _SideQuest_MrsNorth_HisLetter = 10042,
            _SideQuest_NPC_OrbForDrBoris = 10043,
            _SideQuest_RecipesForEveryone = 10044,


            //ROGUE-LIKE MODE QUESTS: 20000-29999
            _RogueLikeQuest_FindCarpenterHammer= 20000,
            _RogueLikeQuest_FindStonecutterMaterials= 20001,
            _RogueLikeQuest_HalloweedPollenForGardener= 20002,
            _RogueLikeQuest_GiantsEssenceForPlott= 20003,
            _RogueLikeQuest_ElmevoChallenge01= 20004,
            _RogueLikeQuest_ElmevoChallenge02= 20005,
            _RogueLikeQuest_ButterflyCatcher = 20006,
            _RogueLikeQuest_BartenderFluQuest= 20007,
            _RogueLikeQuest_HaddockRedFishQuest= 20008,
            _RogueLikeQuest_OldmanRedGigaSlime= 20009,
            _RogueLikeQuest_CarpenterFirstHuntingQuest = 20010,
            _RogueLikeQuest_FindCandyForMuffinQuest = 20011,
            _RogueLikeQuest_DistressSignal = 20012,
            _RogueLikeQuest_TameARabby = 20013,
            _RogueLikeQuest_RobinHuntingQuest = 20014,
            _RogueLikeQuest_LoodHunt = 20015,
            _RogueLikeQuest_ElmevoChallenge03 = 20016,
            _RogueLikeQuest_ElmevoChallenge04 = 20017,
            _RogueLikeQuest_WhereAreTheBirds = 20018,
            _RogueLikeQuest_BlindChase = 20019,
            _RogueLikeQuest_FindTheFinder = 20020,
            _RogueLikeQuest_HomeAwayFromHome = 20021,
            _RogueLikeQuest_ASmashingPhoto = 20022,
            _RogueLikeQuest_PumpkinMixer = 20023,
            _RogueLikeQuest_BoringTheElder = 20024,
            _RogueLikeQuest_ArcadeMode = 20025,
            _RogueLikeQuest_BigLovesHuts = 20026,
            _RogueLikeQuest_ConfrontMayorInBunker = 20027,
            _RogueLikeQuest_DanceOffTunic = 20028,
            _RogueLikeQuest_FirstPlantBlackWidow = 20029,
            _RogueLikeQuest_FirstThaiChar = 20030,
            _RogueLikeQuest_GetYumaNecklace = 20031,
            _RogueLikeQuest_GlassMainDossier = 20032,
            _RogueLikeQuest_KakamoraKabal = 20033,
            _RogueLikeQuest_LastMinuteParty = 20034,
            _RogueLikeQuest_ParrotInWishingWell = 20035,
            _RogueLikeQuest_RockYourBody = 20036,
            _RogueLikeQuest_SolOP = 20037,
            /// <summary>
            /// These last three members sit in the 20000 block but have no case in either switch.
            /// </summary>
            ChessGames_TestByChrono = 20038,
            ChessGames_TestByMusic = 20039,
            _005_Fish = 20040,
            /// <summary>
            /// None lies outside all three blocks and has no case, so GetQuestDescription returns
            /// null for it.
            /// </summary>
            None = 44000,
        };


        #endregion


        #region Quest Descriptions


        /// <summary>
        /// Returns a new QuestDescription for the given ID, or null when the switch has no case for
        /// it. Each case creates the object, fills in its text keys, intended level, type and
        /// reward, then breaks. A few cases pick their keys from session flags at call time, so two
        /// calls made in different game states can return different text for the same ID.
        /// </summary>
        public static QuestDescription GetQuestDescription(QuestID p_enID)
        {
            //Set Description (texts and stuff)
            QuestDescription xExistingQuestDescription = null;

            // All switch sections share one declaration space in C#, so every local declared in a
            // case must have a name unique across the whole switch. This is why the rewards are
            // numbered xReward1, xReward2 and so on, and why the festival case uses sDescKey9
            // instead of reusing sDescriptionKey.
            switch (p_enID)
            {
                case QuestID._MainQuest_FirstVillage_FindApples:
                    xExistingQuestDescription = new QuestDescription();

                    // Unlike most cases, this one stores literal English text instead of a lookup
                    // key, and it sets no description key.
                    xExistingQuestDescription.sQuestNameReference = "Fighting for Freedom"; // Find apples quest name
                    xExistingQuestDescription.sSummaryReference = "The old fart in your village wants you to kill some monsters in the mountains.";// Objective of FindApples Quest
                    xExistingQuestDescription.iIntendedLevel = 10;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.KillMany;
                    // The reward is 1000 experience plus 100 apples and 45 carrots. The KillMany
                    // type matches the four kill objectives that GetQuestInstance adds for this
                    // ID.
                    ExpItemReward xReward1 = new ExpItemReward(1000);
                    xReward1.AddItem(ItemCodex.ItemTypes.Apple, 100);
                    xReward1.AddItem(ItemCodex.ItemTypes.Carrot, 45);
                    xExistingQuestDescription.xReward = xReward1;
                    break;

                case QuestID._MainQuest_FirstVillage_GearUp:
                    xExistingQuestDescription = new QuestDescription();

                    // Most cases follow the naming pattern used here, with one base name plus the
                    // suffixes Name, Summary and Description.
                    xExistingQuestDescription.sQuestNameReference = "RoadToTheCityName";
                    xExistingQuestDescription.sSummaryReference = "RoadToTheCitySummary";
                    xExistingQuestDescription.sDescriptionReference = "RoadToTheCityDescription";
                    xExistingQuestDescription.iIntendedLevel = 3;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    ExpItemReward xReward2 = new ExpItemReward(4);
                    xExistingQuestDescription.xReward = xReward2;
                    break;

                case QuestID._MainQuest_EvergrindCity_TheCollectorsExam:
                    xExistingQuestDescription = new QuestDescription();

                    xExistingQuestDescription.sQuestNameReference = "TheCollectorsExamName";
                    xExistingQuestDescription.sSummaryReference = "TheCollectorsExamSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheCollectorsExamDescription";
                    xExistingQuestDescription.iIntendedLevel = 5;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    // The skill point reward takes only a point type, with no amount. Talent is
                    // the only type used anywhere in this method.
                    SkillPointReward xReward3 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward3;
                    break;

                case QuestID._MainQuest_SkyTemple_GetToSkyTemple:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheAncientTempleName";
                    string sSummaryKey = "TheAncientTempleSummary";
                    string sDescriptionKey = "TheAncientTempleDescription";
                    // The flag check runs at call time. When the flag is set, the summary and
                    // description switch to the keys ending in _Update, while the name key stays
                    // the same.
                    if (Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)NumberOfQuests))
                    {
                        sSummaryKey = "TheAncientTempleSummary_Update";
                        sDescriptionKey = "TheAncientTempleDescription_Update";
                    }
                    xExistingQuestDescription.sSummaryReference = sSummaryKey;
                    xExistingQuestDescription.sDescriptionReference = sDescriptionKey;
                    xExistingQuestDescription.iIntendedLevel = 6;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    SkillPointReward xReward4 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward4;
                    break;

                case QuestID._MainQuest_PumpkinWoods_GhostHunt:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "GhostHuntName";
                    xExistingQuestDescription.sSummaryReference = "GhostHuntSummary";
                    xExistingQuestDescription.sDescriptionReference = "GhostHuntDescription";
                    xExistingQuestDescription.iIntendedLevel = 8;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    SkillPointReward xReward5 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward5;
                    break;

                case QuestID._MainQuest_PostSkyTemple_MarinoAmulet:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "MarinoAmuletName";
                    xExistingQuestDescription.sSummaryReference = "MarinoAmuletSummary";
                    xExistingQuestDescription.sDescriptionReference = "MarinoAmuletDescription";
                    xExistingQuestDescription.iIntendedLevel = 10;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    ExpItemReward xReward6 = new ExpItemReward(12);
                    xExistingQuestDescription.xReward = xReward6;
                    break;

                case QuestID._MainQuest_SeasonTemple_MainArc:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheFrozenFairytaleName";
                    xExistingQuestDescription.sSummaryReference = "TheFrozenFairytaleSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheFrozenFairytaleDescription";
                    xExistingQuestDescription.iIntendedLevel = 12;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    SkillPointReward xReward7 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward7;
                    break;

                case QuestID._MainQuest_SeasonTemple_ToyFactoryQuest:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "DangerouslyFunName";
                    xExistingQuestDescription.sSummaryReference = "DangerouslyFunSummary";
                    xExistingQuestDescription.sDescriptionReference = "DangerouslyFunDescription";
                    xExistingQuestDescription.iIntendedLevel = 14;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    ExpItemReward xReward8 = new ExpItemReward(20);
                    xExistingQuestDescription.xReward = xReward8;
                    break;

                case QuestID._MainQuest_PostSeasonTemple_FestivalPreparations:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "FestivalQuestName";
                    xExistingQuestDescription.sSummaryReference = "FestivalQuestSummary";
                    // This case sets no summary key. Only the description key varies: when the
                    // session holds the string flag "festskip", the key becomes
                    // "FestivalQuestDescription_OnSkip".
                    string sDescKey9 = "FestivalQuestDescription";
                    if (Program.game.xGameSessionData.hsActiveStringFlags.Contains("festskip"))
                    {
                        sDescKey9 += "_OnSkip";
                    }
                    xExistingQuestDescription.sDescriptionReference = sDescKey9;
                    xExistingQuestDescription.iIntendedLevel = 16;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    ExpItemReward xReward9 = new ExpItemReward(20);
                    xExistingQuestDescription.xReward = xReward9;
                    break;

                // The old and current time temple IDs build identical descriptions. They differ
                // only in the objectives that GetQuestInstance gives them.
                case QuestID._MainQuest_TimeTemple_MainArc_OldVersion:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "AMatterOfTimeName";
                    xExistingQuestDescription.sSummaryReference = "AMatterOfTimeSummary";
                    xExistingQuestDescription.sDescriptionReference = "AMatterOfTimeDescription";
                    xExistingQuestDescription.iIntendedLevel = 22;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    ExpItemReward xReward10 = new ExpItemReward(30);
                    xExistingQuestDescription.xReward = xReward10;
                    break;

                case QuestID._MainQuest_TimeTemple_MainArc:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "AMatterOfTimeName";
                    xExistingQuestDescription.sSummaryReference = "AMatterOfTimeSummary";
                    xExistingQuestDescription.sDescriptionReference = "AMatterOfTimeDescription";
                    xExistingQuestDescription.iIntendedLevel = 22;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    ExpItemReward xReward11 = new ExpItemReward(30);
                    xExistingQuestDescription.xReward = xReward11;
                    break;

                case QuestID._MainQuest_MtBloom_FirstRequest:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "FirstCavelingQuestName";
                    xExistingQuestDescription.sSummaryReference = "FirstCavelingQuestSummary";
                    xExistingQuestDescription.sDescriptionReference = "FirstCavelingQuestDescription";
                    xExistingQuestDescription.iIntendedLevel = 20;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    ExpItemReward xReward12 = new ExpItemReward(20);
                    xExistingQuestDescription.xReward = xReward12;
                    break;

                case QuestID._MainQuest_MtBloom_SecondRequest:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "SecondCavelingQuestName";
                    xExistingQuestDescription.sSummaryReference = "SecondCavelingQuestSummary";
                    xExistingQuestDescription.sDescriptionReference = "SecondCavelingQuestDescription";
                    xExistingQuestDescription.iIntendedLevel = 20;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    ExpItemReward xReward13 = new ExpItemReward(10);
                    xReward13.AddItem(ItemCodex.ItemTypes._KeyItem_CavelingKey, 1);
                    // This flag is set here, on the tower-of-a-king reward below, and explicitly
                    // cleared on the alchemist's apprentice reward. The other rewards leave it
                    // untouched.
                    xReward13.bGiveOnlyToServer = true;
                    xExistingQuestDescription.xReward = xReward13; 
                    break;

                case QuestID._MainQuest_TaiMing_TheThousandYearAle:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheThousandYearAleName";
                    xExistingQuestDescription.sSummaryReference = "TheThousandYearAleSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheThousandYearAleDescription";
                    xExistingQuestDescription.iIntendedLevel = 22;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    SkillPointReward xReward14 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward14;
                    break;

                case QuestID._MainQuest_TaiMing_TheSecretsOfMana:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheSecretsOfManaName";
                    xExistingQuestDescription.sSummaryReference = "TheSecretsOfManaSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheSecretsOfManaDescription";
                    xExistingQuestDescription.iIntendedLevel = 22;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    SkillPointReward xReward15 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward15;
                    break;

                case QuestID._MainQuest_TaiMing_TreasureForAKing:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TreasureForAKingName";
                    xExistingQuestDescription.sSummaryReference = "TreasureForAKingSummary";
                    xExistingQuestDescription.sDescriptionReference = "TreasureForAKingDescription";
                    xExistingQuestDescription.iIntendedLevel = 24;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    // This reward type lists its item with AddFakeItem rather than AddItem.
                    // Several later cases also give it a flag to trigger and a sub-trigger value.
                    ExpFakeItemFlagReward xReward16 = new ExpFakeItemFlagReward(10);
                    xReward16.AddFakeItem(ItemCodex.ItemTypes._Special_EmblemOfFaith, 1);
                    xReward16.bGiveOnlyToServer = true;
                    xExistingQuestDescription.xReward = xReward16; 
                    break;

                case QuestID._MainQuest_Desert_WhatFloatsYourBoat:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "WhatFloatsYourBoatName";
                    xExistingQuestDescription.sSummaryReference = "WhatFloatsYourBoatSummary";
                    xExistingQuestDescription.sDescriptionReference = "WhatFloatsYourBoatDescription";
                    xExistingQuestDescription.iIntendedLevel = 26;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    ExpItemReward xReward17 = new ExpItemReward(40);
                    xExistingQuestDescription.xReward = xReward17;
                    break;

                case QuestID._MainQuest_Desert_AFarePrice:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "AFarePriceName";
                    xExistingQuestDescription.sSummaryReference = "AFarePriceSummary";
                    xExistingQuestDescription.sDescriptionReference = "AFarePriceDescription";
                    xExistingQuestDescription.iIntendedLevel = 26;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    SkillPointReward xReward18 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward18;
                    break;

                case QuestID._MainQuest_GhostShip_AGhastlyGathering:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "AGhastlyGatheringName";
                    xExistingQuestDescription.sSummaryReference = "AGhastlyGatheringSummary";
                    xExistingQuestDescription.sDescriptionReference = "AGhastlyGatheringDescription";
                    xExistingQuestDescription.iIntendedLevel = 30;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    SkillPointReward xReward19 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward19;
                    break;

                case QuestID._MainQuest_EndGame_AscentIntoMadness:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "AscentIntoMadnessName";
                    xExistingQuestDescription.sSummaryReference = "AscentIntoMadnessSummary";
                    xExistingQuestDescription.sDescriptionReference = "AscentIntoMadnessDescription";
                    xExistingQuestDescription.iIntendedLevel = 26;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Main;
                    ExpItemReward xReward20 = new ExpItemReward(40);
                    xExistingQuestDescription.xReward = xReward20;
                    break;



                // Side quest cases start here. Their types are Collect, Deliver, Kill or KillMany.
                case QuestID._SideQuest_SlimeAndRing:
                    xExistingQuestDescription = new QuestDescription();

                    xExistingQuestDescription.sQuestNameReference = "SlimeAndRingName";
                    xExistingQuestDescription.sSummaryReference = "SlimeAndRingSummary";
                    xExistingQuestDescription.sDescriptionReference = "SlimeAndRingDescription";
                    xExistingQuestDescription.iIntendedLevel = 5;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    ExpItemReward xReward21 = new ExpItemReward(6);
                    xReward21.AddItem(ItemCodex.ItemTypes._Accessory_SlimeRing, 1);
                    xExistingQuestDescription.xReward = xReward21;
                    break;

                case QuestID._SideQuest_CookingWitchCandy:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "CookingWitchCandyName";
                    xExistingQuestDescription.sSummaryReference = "CookingWitchCandySummary";
                    xExistingQuestDescription.sDescriptionReference = "CookingWitchCandyDescription";
                    xExistingQuestDescription.iIntendedLevel = 6;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    SkillPointReward xReward22 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward22;
                    break;

                case QuestID._SideQuest_ForOldTimes:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ForOldTimesName";
                    xExistingQuestDescription.sSummaryReference = "ForOldTimesSummary";
                    xExistingQuestDescription.sDescriptionReference = "ForOldTimesDescription";
                    xExistingQuestDescription.iIntendedLevel = 6;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpItemReward xReward23 = new ExpItemReward(6);
                    xReward23.AddItem(ItemCodex.ItemTypes._Armor_KnittedShirt, 1);
                    xExistingQuestDescription.xReward = xReward23;
                    break;

                case QuestID._SideQuest_PumpkinInspection:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "PumpkinInspectionName";
                    xExistingQuestDescription.sSummaryReference = "PumpkinInspectionSummary";
                    xExistingQuestDescription.sDescriptionReference = "PumpkinInspectionDescription";
                    xExistingQuestDescription.iIntendedLevel = 12;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.KillMany;
                    // Besides experience and a displayed potion item, this reward names a flag to
                    // trigger, with sub-trigger 0. The alchemist's apprentice case repeats this
                    // pattern with a different flag.
                    ExpFakeItemFlagReward xReward24 = new ExpFakeItemFlagReward(12);
                    xReward24.AddFakeItem(ItemCodex.ItemTypes._Usable_PotionSingleDISPLAY, 1);
                    xReward24.enFlagToTrigger = FlagCodex.FlagID._Event_GetSecondPotionFlask;
                    xReward24.bySubTrigger = 0;
                    xExistingQuestDescription.xReward = xReward24;
                    break;

                case QuestID._SideQuest_TheAlchemistsApprentice:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheAlchemistsApprenticeName";
                    xExistingQuestDescription.sSummaryReference = "TheAlchemistsApprenticeSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheAlchemistsApprenticeDescription";
                    xExistingQuestDescription.iIntendedLevel = 18;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.KillMany;
                    ExpFakeItemFlagReward xReward25 = new ExpFakeItemFlagReward(18);
                    xReward25.AddFakeItem(ItemCodex.ItemTypes._Usable_PotionSingleDISPLAY, 1);
                    xReward25.enFlagToTrigger = FlagCodex.FlagID._Event_GetThirdPotionFlask;
                    xReward25.bySubTrigger = 0;
                    // False is assigned explicitly here; the other cases in this block leave the
                    // field untouched.
                    xReward25.bGiveOnlyToServer = false;
                    xExistingQuestDescription.xReward = xReward25;
                    break;

                case QuestID._SideQuest_StartingtonChickenCatcher:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ChickenChaserName";
                    xExistingQuestDescription.sSummaryReference = "ChickenChaserSummary";
                    xExistingQuestDescription.sDescriptionReference = "ChickenChaserDescription";
                    xExistingQuestDescription.iIntendedLevel = 7;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpItemReward xReward26 = new ExpItemReward(6);
                    xReward26.AddItem(ItemCodex.ItemTypes._Hat_ChickenHat, 1);
                    xExistingQuestDescription.xReward = xReward26;
                    break;

                case QuestID._SideQuest_EvergrindFieldsCarrotSword:
                    xExistingQuestDescription = new QuestDescription();
                    // Like the first main quest, this case stores literal text. The description
                    // uses {c=...}…{/} markup spans around names, locations and items.
                    // GetQuestInstance has no case for this ID, so its quest gets this description
                    // and reward but no objectives.
                    xExistingQuestDescription.sQuestNameReference = "Sword in the Stump";
                    xExistingQuestDescription.sSummaryReference = "A weird impulse is compelling you to gather carrots and place them on a stump.";
                    xExistingQuestDescription.sDescriptionReference = "The {c=name}tree stump{/} in the middle of the {c=location}eastern Evergrind Fields{/} looks like it could fit {c=item}twenty carrots{/} perfectly! You're not sure exactly why it's such a good idea, but it really seems like one!";
                    xExistingQuestDescription.iIntendedLevel = 10;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    ExpItemReward xReward27 = new ExpItemReward(10);
                    xReward27.AddItem(ItemCodex.ItemTypes._OneHanded_CarrotSword, 1);
                    xExistingQuestDescription.xReward = xReward27;
                    break;

                case QuestID._SideQuest_ChickenSavior:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ChickenSaviorName";
                    xExistingQuestDescription.sSummaryReference = "ChickenSaviorSummary";
                    xExistingQuestDescription.sDescriptionReference = "ChickenSaviorDescription";
                    xExistingQuestDescription.iIntendedLevel = 6;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    SkillPointReward xReward28 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward28;
                    break;

                case QuestID._SideQuest_PoorThanksgiving:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "BirthdayDinnerName";
                    xExistingQuestDescription.sSummaryReference = "BirthdayDinnerSummary";
                    xExistingQuestDescription.sDescriptionReference = "BirthdayDinnerDescription";
                    xExistingQuestDescription.iIntendedLevel = 6;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    ExpItemReward xReward29 = new ExpItemReward(10);
                    xReward29.AddItem(ItemCodex.ItemTypes._Shoes_Rollerblades, 1);
                    xExistingQuestDescription.xReward = xReward29;
                    break;

                // This case and the next one reuse the ChickenSavior keys, level, type and reward,
                // so they show that quest's text.
                case QuestID._SideQuest_BeatsByWyl:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ChickenSaviorName";
                    xExistingQuestDescription.sSummaryReference = "ChickenSaviorSummary";
                    xExistingQuestDescription.sDescriptionReference = "ChickenSaviorDescription";
                    xExistingQuestDescription.iIntendedLevel = 6;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    SkillPointReward xReward30 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward30;
                    break;

                case QuestID._SideQuest_TheLonelyScarecrow:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ChickenSaviorName";
                    xExistingQuestDescription.sSummaryReference = "ChickenSaviorSummary";
                    xExistingQuestDescription.sDescriptionReference = "ChickenSaviorDescription";
                    xExistingQuestDescription.iIntendedLevel = 6;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    SkillPointReward xReward31 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward31;
                    break;

                case QuestID._SideQuest_TheGoblinGrinch:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheGoblinGrinchName";
                    xExistingQuestDescription.sSummaryReference = "TheGoblinGrinchSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheGoblinGrinchDescription";
                    xExistingQuestDescription.iIntendedLevel = 13;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    SkillPointReward xReward32 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward32;
                    break;

                case QuestID._SideQuest_SplitTheBill:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "SplitTheBillName";
                    xExistingQuestDescription.sSummaryReference = "SplitTheBillSummary";
                    xExistingQuestDescription.sDescriptionReference = "SplitTheBillDescription";
                    xExistingQuestDescription.iIntendedLevel = 12;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpItemReward xReward33 = new ExpItemReward(15);
                    xReward33.AddItem(ItemCodex.ItemTypes._Hat_SantaHat, 1);
                    xExistingQuestDescription.xReward = xReward33;
                    break;

                case QuestID._SideQuest_FaerlyBrave:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "FaerlyBraveName";
                    xExistingQuestDescription.sSummaryReference = "FaerlyBraveSummary";
                    xExistingQuestDescription.sDescriptionReference = "FaerlyBraveDescription";
                    xExistingQuestDescription.iIntendedLevel = 15;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpItemReward xReward34 = new ExpItemReward(17);
                    xReward34.AddItem(ItemCodex.ItemTypes._Accessory_IceCrystalPendant, 1);
                    xExistingQuestDescription.xReward = xReward34;
                    break;

                case QuestID._SideQuest_PetDetective:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "PetDetectiveName";
                    xExistingQuestDescription.sSummaryReference = "PetDetectiveSummary";
                    xExistingQuestDescription.sDescriptionReference = "PetDetectiveDescription";
                    xExistingQuestDescription.iIntendedLevel = 18;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    // Uses both AddItem and AddFakeItem on the same reward, so it carries one real
                    // item and one fake item.
                    ExpFakeItemFlagReward xReward35 = new ExpFakeItemFlagReward(19);
                    xReward35.AddItem(ItemCodex.ItemTypes._Special_Chicken, 1);
                    xReward35.AddFakeItem(ItemCodex.ItemTypes._Special_TimekeeperCrown, 1);
                    xExistingQuestDescription.xReward = xReward35;
                    break;

                case QuestID._SideQuest_SteveGetsFired:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "SteveGetsFiredName";
                    xExistingQuestDescription.sSummaryReference = "SteveGetsFiredSummary";
                    xExistingQuestDescription.sDescriptionReference = "SteveGetsFiredDescription";
                    xExistingQuestDescription.iIntendedLevel = 18;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpFakeItemFlagReward xReward36 = new ExpFakeItemFlagReward(19);
                    xReward36.AddItem(ItemCodex.ItemTypes._OneHanded_Pickaxe, 1);
                    // Sub-trigger 10 here and 15 in the next case go with the named flags. This
                    // class does not read them.
                    xReward36.enFlagToTrigger = FlagCodex.FlagID._SideQuest_MountBloom_SteveGetsFired;
                    xReward36.bySubTrigger = 10;
                    xExistingQuestDescription.xReward = xReward36;
                    break;

                case QuestID._SideQuest_CrystalClear:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "CrystalClearName";
                    xExistingQuestDescription.sSummaryReference = "CrystalClearSummary";
                    xExistingQuestDescription.sDescriptionReference = "CrystalClearDescription";
                    xExistingQuestDescription.iIntendedLevel = 18;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpFakeItemFlagReward xReward37 = new ExpFakeItemFlagReward(19);
                    xReward37.AddItem(ItemCodex.ItemTypes._Shoes_CrystalPumps, 1);
                    xReward37.enFlagToTrigger = FlagCodex.FlagID._SideQuest_MountBloom_CrystalClearJones;
                    xReward37.bySubTrigger = 15;
                    xExistingQuestDescription.xReward = xReward37;
                    break;

                case QuestID._SideQuest_GoneWithTheWind:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "GoneWithTheWindName";
                    xExistingQuestDescription.sSummaryReference = "GoneWithTheWindSummary";
                    xExistingQuestDescription.sDescriptionReference = "GoneWithTheWindDescription";
                    // NumberOfQuests supplies both the intended level and the experience amount
                    // here. bActuallyGive is set to true only in this case.
                    xExistingQuestDescription.iIntendedLevel = NumberOfQuests;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpFakeItemFlagReward xReward38 = new ExpFakeItemFlagReward(NumberOfQuests);
                    xReward38.AddItem(ItemCodex.ItemTypes._Hat_SailorHat, 1);
                    xReward38.bActuallyGive = true;
                    xExistingQuestDescription.xReward = xReward38;
                    break;

                case QuestID._SideQuest_TheMuseumIsClosed:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheMuseumIsClosedName";
                    xExistingQuestDescription.sSummaryReference = "TheMuseumIsClosedSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheMuseumIsClosedDescription";
                    xExistingQuestDescription.iIntendedLevel = 24;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpItemReward xReward39 = new ExpItemReward(24);
                    xReward39.AddItem(ItemCodex.ItemTypes._Accessory_AncientPendant, 1);
                    xExistingQuestDescription.xReward = xReward39;
                    break;

                case QuestID._SideQuest_IceCreamRun:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "IceCreamRunName";
                    xExistingQuestDescription.sSummaryReference = "IceCreamRunSummary";
                    xExistingQuestDescription.sDescriptionReference = "IceCreamRunDescription";
                    xExistingQuestDescription.iIntendedLevel = 13;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    SkillPointReward xReward40 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward40;
                    break;

                case QuestID._SideQuest_TheLostCatPic:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheLostCatPicName";
                    xExistingQuestDescription.sSummaryReference = "TheLostCatPicSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheLostCatPicDescription";
                    xExistingQuestDescription.iIntendedLevel = 27;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    ExpItemReward xReward41 = new ExpItemReward(26);
                    xReward41.AddItem(ItemCodex.ItemTypes._Armor_WornCropTop, 1);
                    xExistingQuestDescription.xReward = xReward41;
                    break;

                case QuestID._SideQuest_Vanjie:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "VanjieName";
                    xExistingQuestDescription.sSummaryReference = "VanjieSummary";
                    xExistingQuestDescription.sDescriptionReference = "VanjieDescription";
                    // This case and the following exposure and finder cases take their intended
                    // level from NumberOfQuests but use a literal experience amount.
                    xExistingQuestDescription.iIntendedLevel = NumberOfQuests;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpItemReward xReward42 = new ExpItemReward(20);
                    xReward42.AddItem(ItemCodex.ItemTypes._Furniture_Decoration_CatFoodBowl, 1);
                    xExistingQuestDescription.xReward = xReward42;
                    break;

                case QuestID._SideQuest_ForExposure:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ForExposureName";
                    xExistingQuestDescription.sSummaryReference = "ForExposureSummary";
                    xExistingQuestDescription.sDescriptionReference = "ForExposureDescription";
                    xExistingQuestDescription.iIntendedLevel = NumberOfQuests;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpItemReward xReward43 = new ExpItemReward(20);
                    xReward43.AddItem(ItemCodex.ItemTypes._Accessory_CameraLens, 1);
                    xExistingQuestDescription.xReward = xReward43;
                    break;

                case QuestID._SideQuest_ForMoreExposure:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ForMoreExposureName";
                    xExistingQuestDescription.sSummaryReference = "ForMoreExposureSummary";
                    xExistingQuestDescription.sDescriptionReference = "ForMoreExposureDescription";
                    xExistingQuestDescription.iIntendedLevel = NumberOfQuests;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpItemReward xReward44 = new ExpItemReward(20);
                    xReward44.AddItem(ItemCodex.ItemTypes._Furniture_BigStuff_Cutout_Chicken, 1);
                    // One reward can hold several AddItem entries; this one lists three furniture
                    // items.
                    xReward44.AddItem(ItemCodex.ItemTypes._Furniture_BigStuff_Cutout_Snowbacca, 1);
                    xReward44.AddItem(ItemCodex.ItemTypes._Furniture_BigStuff_Cutout_WeddingPair, 1);
                    xExistingQuestDescription.xReward = xReward44;
                    break;

                case QuestID._SideQuest_ForMostExposure:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ForMostExposureName";
                    xExistingQuestDescription.sSummaryReference = "ForMostExposureSummary";
                    xExistingQuestDescription.sDescriptionReference = "ForMostExposureDescription";
                    xExistingQuestDescription.iIntendedLevel = NumberOfQuests;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpItemReward xReward45 = new ExpItemReward(20);
                    xReward45.AddItem(ItemCodex.ItemTypes._Shield_CameraShield, 1);
                    xExistingQuestDescription.xReward = xReward45;
                    break;

                case QuestID._SideQuest_FinderKeepsHers:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "FinderKeepsHersName";
                    xExistingQuestDescription.sSummaryReference = "FinderKeepsHersSummary";
                    xExistingQuestDescription.sDescriptionReference = "FinderKeepsHersDescription";
                    xExistingQuestDescription.iIntendedLevel = NumberOfQuests;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpItemReward xReward46 = new ExpItemReward(20);
                    xReward46.AddItem(ItemCodex.ItemTypes._Facegear_HybridGlasses, 1);
                    xExistingQuestDescription.xReward = xReward46;
                    break;

                case QuestID._SideQuest_GroceryRun:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "GroceryRunName";
                    xExistingQuestDescription.sSummaryReference = "GroceryRunSummary";
                    xExistingQuestDescription.sDescriptionReference = "GroceryRunDescription";
                    xExistingQuestDescription.iIntendedLevel = NumberOfQuests;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    ExpItemReward xReward47 = new ExpItemReward(25);
                    xReward47.AddItem(ItemCodex.ItemTypes._OneHanded_TheQuill, 1);
                    xExistingQuestDescription.xReward = xReward47;
                    break;

                // All three spectral ball IDs share the same text keys and level. The first gives
                // 35 experience and the other two give a talent point. Their objective lists
                // differ in GetQuestInstance.
                case QuestID._SideQuest_TheSpectralBall_OBSOLETE:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheSpectralBallName";
                    xExistingQuestDescription.sSummaryReference = "TheSpectralBallSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheSpectralBallDescription";
                    xExistingQuestDescription.iIntendedLevel = 35;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    ExpItemReward xReward48 = new ExpItemReward(35);
                    xExistingQuestDescription.xReward = xReward48;
                    break;

                case QuestID._SideQuest_TheSpectralBall_MK2_OBSOLETE:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheSpectralBallName";
                    xExistingQuestDescription.sSummaryReference = "TheSpectralBallSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheSpectralBallDescription";
                    xExistingQuestDescription.iIntendedLevel = 35;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    SkillPointReward xReward49 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward49;
                    break;

                case QuestID._SideQuest_TheSpectralBall_MK3:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheSpectralBallName";
                    xExistingQuestDescription.sSummaryReference = "TheSpectralBallSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheSpectralBallDescription";
                    xExistingQuestDescription.iIntendedLevel = 35;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    SkillPointReward xReward50 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward50;
                    break;

                case QuestID._SideQuest_PhaseOff:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "PhaseOffName";
                    xExistingQuestDescription.sSummaryReference = "PhaseOffSummary";
                    xExistingQuestDescription.sDescriptionReference = "PhaseOffDescription";
                    xExistingQuestDescription.iIntendedLevel = 35;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    // The reward's flag is explicitly set to FlagID.Null. The roguelike rabby case
                    // below builds the same reward type without assigning a flag.
                    SymbolicItemFlagReward xReward51 = new SymbolicItemFlagReward();
                    xReward51.enFlagToTrigger = FlagCodex.FlagID.Null;
                    xReward51.AddItem(ItemCodex.ItemTypes._Special_ChestIcon_FlyingFortress, 1);
                    xExistingQuestDescription.xReward = xReward51;
                    break;

                case QuestID._SideQuest_Butterflown:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ButterflownName";
                    xExistingQuestDescription.sSummaryReference = "ButterflownSummary";
                    xExistingQuestDescription.sDescriptionReference = "ButterflownDescription";
                    xExistingQuestDescription.iIntendedLevel = 10;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    // bSkippable is assigned only in this case.
                    xExistingQuestDescription.bSkippable = false;
                    ExpItemReward xReward52 = new ExpItemReward(15);
                    xReward52.AddItem(ItemCodex.ItemTypes._KeyItem_Fertilizer, 1);
                    xExistingQuestDescription.xReward = xReward52;
                    break;

                case QuestID._SideQuest_OneMeaslySlime:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "OneMeaslySlimeName";
                    xExistingQuestDescription.sSummaryReference = "OneMeaslySlimeSummary";
                    xExistingQuestDescription.sDescriptionReference = "OneMeaslySlimeDescription";
                    xExistingQuestDescription.iIntendedLevel = 18;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    SkillPointReward xReward53 = new SkillPointReward(SkillPointReward.SkillPointType.Talent);
                    xExistingQuestDescription.xReward = xReward53;
                    break;

                case QuestID._SideQuest_AWordFromOurSponsors:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "AWordFromOurSponsorsName";
                    xExistingQuestDescription.sSummaryReference = "AWordFromOurSponsorsSummary";
                    xExistingQuestDescription.sDescriptionReference = "AWordFromOurSponsorsDescription";
                    xExistingQuestDescription.iIntendedLevel = 25;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    ExpItemReward xReward54 = new ExpItemReward(24);
                    xReward54.AddItem(ItemCodex.ItemTypes._OneHanded_Promo, 1);
                    xReward54.AddItem(ItemCodex.ItemTypes._TwoHanded_Promo, 1);
                    xReward54.AddItem(ItemCodex.ItemTypes._Shield_Promo, 1);
                    xReward54.AddItem(ItemCodex.ItemTypes._Hat_Promo, 1);
                    xReward54.AddItem(ItemCodex.ItemTypes._Facegear_Promo, 1);
                    xExistingQuestDescription.xReward = xReward54;
                    break;

                case QuestID._SideQuest_BloomyBarnBrawl:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "BloomyBarnBrawlName";
                    xExistingQuestDescription.sSummaryReference = "BloomyBarnBrawlSummary";
                    xExistingQuestDescription.sDescriptionReference = "BloomyBarnBrawlDescription";
                    xExistingQuestDescription.iIntendedLevel = 20;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    ExpItemReward xReward55 = new ExpItemReward(20);
                    xReward55.AddItem(ItemCodex.ItemTypes._KeyItem_Fertilizer, 1);
                    xExistingQuestDescription.xReward = xReward55;
                    break;

                case QuestID._SideQuest_TheRemedy:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheRemedyName";
                    xExistingQuestDescription.sSummaryReference = "TheRemedySummary";
                    xExistingQuestDescription.sDescriptionReference = "TheRemedyDescription";
                    xExistingQuestDescription.iIntendedLevel = 28;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    ExpFakeItemFlagReward xReward56 = new ExpFakeItemFlagReward(28);
                    // Here the flag reward type holds three items through AddItem, with no fake
                    // item and no flag assigned.
                    xReward56.AddItem(ItemCodex.ItemTypes._KeyItem_GildedFlasks, 3);
                    xExistingQuestDescription.xReward = xReward56;
                    break;

                case QuestID._SideQuest_LeafingHome:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "LeafingHomeName";
                    xExistingQuestDescription.sSummaryReference = "LeafingHomeSummary";
                    xExistingQuestDescription.sDescriptionReference = "LeafingHomeDescription";
                    xExistingQuestDescription.iIntendedLevel = 20;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpItemReward xReward57 = new ExpItemReward(20);
                    xReward57.AddItem(ItemCodex.ItemTypes._Armor_DaisyArmor, 1);
                    xExistingQuestDescription.xReward = xReward57;
                    break;

                case QuestID._SideQuest_CareerChange:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "CareerChangeName";
                    xExistingQuestDescription.sSummaryReference = "CareerChangeSummary";
                    xExistingQuestDescription.sDescriptionReference = "CareerChangeDescription";
                    xExistingQuestDescription.iIntendedLevel = 25;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    ExpFakeItemFlagReward xReward58 = new ExpFakeItemFlagReward(20);
                    xReward58.AddFakeItem(ItemCodex.ItemTypes._Shoes_MushroomSlippers, 1);
                    xExistingQuestDescription.xReward = xReward58;
                    break;

                // Roguelike quests start here. ElmevoChallenge03 and 04 have no case, so they
                // return null.
                case QuestID._RogueLikeQuest_FindCarpenterHammer:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ToolsForTheJobName";
                    xExistingQuestDescription.sSummaryReference = "ToolsForTheJobSummary";
                    xExistingQuestDescription.sDescriptionReference = "ToolsForTheJobDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    // Town upgrade rewards take a single item type in the constructor and need no
                    // further setup.
                    TownUpgradeReward xReward59 = new TownUpgradeReward(ItemCodex.ItemTypes._RogueLikeArcadiaReward_NoticeBoard);
                    xExistingQuestDescription.xReward = xReward59;
                    break;

                case QuestID._RogueLikeQuest_FindStonecutterMaterials:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ByTheStonesName";
                    xExistingQuestDescription.sSummaryReference = "ByTheStonesSummary";
                    xExistingQuestDescription.sDescriptionReference = "ByTheStonesDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    TownUpgradeReward xReward60 = new TownUpgradeReward(ItemCodex.ItemTypes._RogueLikeArcadiaReward_StatueObtained);
                    xExistingQuestDescription.xReward = xReward60;
                    break;

                case QuestID._RogueLikeQuest_GiantsEssenceForPlott:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "GiantForTheTrialName";
                    xExistingQuestDescription.sSummaryReference = "GiantForTheTrialSummary";
                    xExistingQuestDescription.sDescriptionReference = "GiantForTheTrialDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    // Transferrable rewards start empty and get their items through AddItem. Every
                    // roguelike case here uses intended level 4.
                    TransferrableItemReward xReward61 = new TransferrableItemReward();
                    xReward61.AddItem(ItemCodex.ItemTypes._Furniture_Chair_SlimeBeanBag, 1);
                    xExistingQuestDescription.xReward = xReward61;
                    break;

                case QuestID._RogueLikeQuest_HalloweedPollenForGardener:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "SeedyBusinessName";
                    xExistingQuestDescription.sSummaryReference = "SeedyBusinessSummary";
                    xExistingQuestDescription.sDescriptionReference = "SeedyBusinessDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    TownUpgradeReward xReward62 = new TownUpgradeReward(ItemCodex.ItemTypes._RogueLikeArcadiaReward_BloomoFound);
                    xExistingQuestDescription.xReward = xReward62;
                    break;

                case QuestID._RogueLikeQuest_ElmevoChallenge01:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "WithEvenOddsName";
                    xExistingQuestDescription.sSummaryReference = "WithEvenOddsSummary";
                    xExistingQuestDescription.sDescriptionReference = "WithEvenOddsDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    TransferrableItemReward xReward63 = new TransferrableItemReward();
                    // The two challenge quests differ only in keys and reward size: 10 essence
                    // here and 25 in the next case.
                    xReward63.AddItem(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 10);
                    xExistingQuestDescription.xReward = xReward63;
                    break;

                case QuestID._RogueLikeQuest_ElmevoChallenge02:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "WhatYouveGotName";
                    xExistingQuestDescription.sSummaryReference = "WhatYouveGotSummary";
                    xExistingQuestDescription.sDescriptionReference = "WhatYouveGotDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    TransferrableItemReward xReward64 = new TransferrableItemReward();
                    xReward64.AddItem(ItemCodex.ItemTypes._KeyItem_RoguelikeEssence, 25);
                    xExistingQuestDescription.xReward = xReward64;
                    break;

                case QuestID._RogueLikeQuest_ButterflyCatcher:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "FlyYouFoolName";
                    xExistingQuestDescription.sSummaryReference = "FlyYouFoolSummary";
                    xExistingQuestDescription.sDescriptionReference = "FlyYouFoolDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    TransferrableItemReward xReward65 = new TransferrableItemReward();
                    xReward65.AddItem(ItemCodex.ItemTypes._Usable_ButterflySummoner, 1);
                    xExistingQuestDescription.xReward = xReward65;
                    break;

                case QuestID._RogueLikeQuest_OldmanRedGigaSlime:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "TheRedKingName";
                    xExistingQuestDescription.sSummaryReference = "TheRedKingSummary";
                    xExistingQuestDescription.sDescriptionReference = "TheRedKingDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    TransferrableItemReward xReward66 = new TransferrableItemReward();
                    xReward66.AddItem(ItemCodex.ItemTypes._Furniture_Carpet_RedGigaSlimeCarpet, 1);
                    xExistingQuestDescription.xReward = xReward66;
                    break;
                case QuestID._RogueLikeQuest_HaddockRedFishQuest:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "FishingArcadeName";
                    xExistingQuestDescription.sSummaryReference = "FishingArcadeSummary";
                    xExistingQuestDescription.sDescriptionReference = "FishingArcadeDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    TransferrableItemReward xReward67 = new TransferrableItemReward();
                    xReward67.AddItem(ItemCodex.ItemTypes._Furniture_WallDecor_Decor_RedFish, 1);
                    xExistingQuestDescription.xReward = xReward67;
                    break;

                case QuestID._RogueLikeQuest_BartenderFluQuest:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "SickOnTheJobName";
                    xExistingQuestDescription.sSummaryReference = "SickOnTheJobSummary";
                    xExistingQuestDescription.sDescriptionReference = "SickOnTheJobDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    TransferrableItemReward xReward68 = new TransferrableItemReward();
                    xReward68.AddItem(ItemCodex.ItemTypes._Furniture_BigStuff_BeerBarrel, 1);
                    xExistingQuestDescription.xReward = xReward68;
                    break;

                case QuestID._RogueLikeQuest_CarpenterFirstHuntingQuest:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ASafeVillageName";
                    xExistingQuestDescription.sSummaryReference = "ASafeVillageSummary";
                    xExistingQuestDescription.sDescriptionReference = "ASafeVillageDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.KillMany;
                    // Gold rewards take only an amount, 25000 here and 30000 for the bounty hunt.
                    ArcadiaGoldReward xReward69 = new ArcadiaGoldReward(25000);
                    xExistingQuestDescription.xReward = xReward69;
                    break;

                case QuestID._RogueLikeQuest_RobinHuntingQuest:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "BountyHuntName";
                    xExistingQuestDescription.sSummaryReference = "BountyHuntSummary";
                    xExistingQuestDescription.sDescriptionReference = "BountyHuntDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    ArcadiaGoldReward xReward70 = new ArcadiaGoldReward(30000);
                    xExistingQuestDescription.xReward = xReward70;
                    break;

                case QuestID._RogueLikeQuest_WhereAreTheBirds:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "WhereAreTheBirdsName";
                    xExistingQuestDescription.sSummaryReference = "WhereAreTheBirdsSummary";
                    xExistingQuestDescription.sDescriptionReference = "WhereAreTheBirdsDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    TownUpgradeReward xReward71 = new TownUpgradeReward(ItemCodex.ItemTypes._RogueLikeArcadiaReward_PidgysBirds);
                    xExistingQuestDescription.xReward = xReward71;
                    break;

                case QuestID._RogueLikeQuest_BlindChase:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "FlyingBlindName";
                    xExistingQuestDescription.sSummaryReference = "FlyingBlindSummary";
                    xExistingQuestDescription.sDescriptionReference = "FlyingBlindDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Collect;
                    TransferrableItemReward xReward72 = new TransferrableItemReward();
                    xReward72.AddItem(ItemCodex.ItemTypes._Facegear_BlindfoldWhite, 1);
                    xExistingQuestDescription.xReward = xReward72;
                    break;


                case QuestID._RogueLikeQuest_LoodHunt:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "LoodHuntName";
                    xExistingQuestDescription.sSummaryReference = "LoodHuntSummary";
                    xExistingQuestDescription.sDescriptionReference = "LoodHuntDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Kill;
                    ArcadiaItemReward xReward73 = new ArcadiaItemReward();
                    xReward73.AddItem(ItemCodex.ItemTypes._Egg_TalentLood, 1);
                    xExistingQuestDescription.xReward = xReward73;
                    break;

                case QuestID._RogueLikeQuest_FindCandyForMuffinQuest:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "MissingSisName";
                    xExistingQuestDescription.sSummaryReference = "MissingSisSummary";
                    xExistingQuestDescription.sDescriptionReference = "MissingSisDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    // This reward pairs an NPC type with a flag. It is the only NPC reward in this
                    // method.
                    ArcadiaNPCReward xReward74 = new ArcadiaNPCReward(NPCCodex.NPCTypes.Halloween_CandyWitch, FlagCodex.FlagID._Roguelike_Improvement_Candy);
                    xExistingQuestDescription.xReward = xReward74;
                    break;

                case QuestID._RogueLikeQuest_DistressSignal:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "DistressSignalName";
                    xExistingQuestDescription.sSummaryReference = "DistressSignalSummary";
                    xExistingQuestDescription.sDescriptionReference = "DistressSignalDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    TransferrableItemReward xReward75 = new TransferrableItemReward();
                    xReward75.AddItem(ItemCodex.ItemTypes._Furniture_Decoration_PhasePlate, 2);
                    xExistingQuestDescription.xReward = xReward75;
                    break;

                case QuestID._RogueLikeQuest_TameARabby:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "CallOfTheWildName";
                    xExistingQuestDescription.sSummaryReference = "CallOfTheWildSummary";
                    xExistingQuestDescription.sDescriptionReference = "CallOfTheWildDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    SymbolicItemFlagReward xReward76 = new SymbolicItemFlagReward();
                    xReward76.AddItem(ItemCodex.ItemTypes._Special_RabbyDisplay, 1);
                    xExistingQuestDescription.xReward = xReward76;
                    break;

                case QuestID._RogueLikeQuest_FindTheFinder:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "FindTheFinderName";
                    xExistingQuestDescription.sSummaryReference = "FindTheFinderSummary";
                    xExistingQuestDescription.sDescriptionReference = "FindTheFinderDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    TransferrableItemReward xReward78 = new TransferrableItemReward();
                    xReward78.AddItem(ItemCodex.ItemTypes._Hat_FaeWings_Autumn, 1);
                    xExistingQuestDescription.xReward = xReward78;
                    break;

                case QuestID._RogueLikeQuest_HomeAwayFromHome:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "HomeAwayFromHomeName";
                    xExistingQuestDescription.sSummaryReference = "HomeAwayFromHomeSummary";
                    xExistingQuestDescription.sDescriptionReference = "HomeAwayFromHomeDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    TransferrableItemReward xReward79 = new TransferrableItemReward();
                    xReward79.AddItem(ItemCodex.ItemTypes._Hat_FaeWings_Winter, 1);
                    xExistingQuestDescription.xReward = xReward79;
                    break;

                case QuestID._RogueLikeQuest_ASmashingPhoto:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "ASmashingPhotoName";
                    xExistingQuestDescription.sSummaryReference = "ASmashingPhotoSummary";
                    xExistingQuestDescription.sDescriptionReference = "ASmashingPhotoDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    TransferrableItemReward xReward80 = new TransferrableItemReward();
                    xReward80.AddItem(ItemCodex.ItemTypes._Furniture_WallDecor_Decor_PhotoPainting_SmashingGiga, 1);
                    xExistingQuestDescription.xReward = xReward80;
                    break;

                case QuestID._RogueLikeQuest_PumpkinMixer:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "PumpkinMixerName";
                    xExistingQuestDescription.sSummaryReference = "PumpkinMixerSummary";
                    xExistingQuestDescription.sDescriptionReference = "PumpkinMixerDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    TransferrableItemReward xReward81 = new TransferrableItemReward();
                    xReward81.AddItem(ItemCodex.ItemTypes._Furniture_WallDecor_Decor_PhotoPainting_PumpkinMixer, 1);
                    xExistingQuestDescription.xReward = xReward81;
                    break;

                case QuestID._RogueLikeQuest_BoringTheElder:
                    xExistingQuestDescription = new QuestDescription();
                    xExistingQuestDescription.sQuestNameReference = "BoringTheElderName";
                    xExistingQuestDescription.sSummaryReference = "BoringTheElderSummary";
                    xExistingQuestDescription.sDescriptionReference = "BoringTheElderDescription";
                    xExistingQuestDescription.iIntendedLevel = 4;
                    xExistingQuestDescription.enType = QuestDescription.QuestType.Deliver;
                    TransferrableItemReward xReward82 = new TransferrableItemReward();
                    xReward82.AddItem(ItemCodex.ItemTypes._Furniture_WallDecor_Decor_PhotoPainting_BoarKillWhiteRabby, 1);
                    xExistingQuestDescription.xReward = xReward82;
                    break;
            }


            // When no case matched, this returns null.
            return xExistingQuestDescription;
        }
        #endregion


        #region Quest Instances

        /// <summary>
        /// Returns a new Quest for the ID: its description, its ID, the objectives in the order
        /// they must be done, and the group sizes that split that list into stages. A few cases
        /// read session flags to choose objective text. Callers must pass an ID that
        /// GetQuestDescription handles, because the final reward copy reads xDescription.xReward.
        /// </summary>
        public static Quest GetQuestInstance(QuestID p_enID)
        {
            Quest xExistingQuest = new Quest();
            // The description is fetched before the switch because the last step copies its reward
            // onto the quest. A null description makes that step fail.
            xExistingQuest.xDescription = GetQuestDescription(p_enID);

            xExistingQuest.enQuestID = p_enID;

            // In every case below, the group sizes add up to the number of objectives. An ID with
            // a description but no case here, such as the carrot sword quest, gets a quest with
            // empty objective and group lists.
            switch (p_enID)
            {
                case QuestID._MainQuest_FirstVillage_FindApples:
                    // In these templates, {1} marks the spot where the kill count is shown and {0}
                    // stands beside it in the progress pair. This case and the carpenter hunt are
                    // the only ones that use kill objectives.
                    xExistingQuest.lxObjectives.Add(new Objective_KillEnemies(EnemyCodex.EnemyTypes.GreenSlime, 15, "Kill {1} {c=enemy}Green Slimes{/} around {c=location}The Mountains{/}. {c=enemy}({0}/{1}){/}"));
                    xExistingQuest.lxObjectives.Add(new Objective_KillEnemies(EnemyCodex.EnemyTypes.Rabbi, 10, "Kill {1} {c=enemy}Rabbis{/} around {c=location}The Mountains{/}. {c=enemy}({0}/{1}){/}"));
                    xExistingQuest.lxObjectives.Add(new Objective_KillEnemies(EnemyCodex.EnemyTypes.Bee, 5, "Kill {1} {c=enemy}Mr. Bees{/} around {c=location}The Mountains{/}. {c=enemy}({0}/{1}){/}"));
                    xExistingQuest.lxObjectives.Add(new Objective_KillEnemies(EnemyCodex.EnemyTypes.Blomma, 1, "Kill {1} {c=enemy}Bloomi{/} around {c=location}The Mountains{/}. {c=enemy}({0}/{1}){/}"));
                    // Special objectives take a unique ID plus a long and a short text. Here both
                    // texts are literal strings, while later cases pass lookup keys.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_GrandPaJoe, "Report back to {c=name}Grandpa Joe{/} outside {c=location}your house{/}.", "Talk to {c=name}Grandpa Joe{/}"));
                    // Groups are read in order over the objective list. The first group covers the
                    // four kill objectives and the second the final report, so 4 + 1 = 5
                    // objectives.
                    xExistingQuest.liObjectiveGroups.Add(4);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._MainQuest_FirstVillage_GearUp:
                    // The last argument of Objective_FindItems is false for these two starting
                    // items. Most later quests pass true.
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._OneHanded_WoodenSword, 1, "RoadToTheCityObjective01", false));
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Shield_WoodenShield, 1, "RoadToTheCityObjective02", false));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_GrandPaJoe, "RoadToTheCityObjective03", "RoadToTheCityObjective03Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_VisitPlace(Level.ZoneEnum.EvergrindFields_East, "RoadToTheCityObjective04", "RoadToTheCityObjective04Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._GetTo_GetToTheCity, "RoadToTheCityObjective05", "RoadToTheCityObjective05Short"));
                    // The sword and shield form one stage of 2, followed by three single steps: 2
                    // + 1 + 1 + 1 = 5.
                    xExistingQuest.liObjectiveGroups.Add(2);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._MainQuest_EvergrindCity_TheCollectorsExam:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_BeatFirstTrial, "TheCollectorsExamObjective01", "TheCollectorsExamObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_BeatSecondTrial, "TheCollectorsExamObjective02", "TheCollectorsExamObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_BeatThirdTrial, "TheCollectorsExamObjective03", "TheCollectorsExamObjective03"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_DefeatGigaSlime, "TheCollectorsExamObjective04", "TheCollectorsExamObjective04"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_AttendCeremony, "TheCollectorsExamObjective05", "TheCollectorsExamObjective05"));
                    // The three trials are one stage, followed by the giant slime fight and the
                    // ceremony: 3 + 1 + 1 = 5.
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._MainQuest_SkyTemple_GetToSkyTemple:
                    // The first three objectives form one stage: 3 + 1 + 1 + 1 + 1 = 7.
                    xExistingQuest.lxObjectives.Add(new Objective_VisitPlace(Level.ZoneEnum.HalloweenForestWest, "TheAncientTempleObjective01", "TheAncientTempleObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_VisitPlace(Level.ZoneEnum.FlyingTempleEntrance, "TheAncientTempleObjective02", "TheAncientTempleObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_PlaceTheTeleport, "TheAncientTempleObjective03", "TheAncientTempleObjective03Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ActivateFlyingFortress, "TheAncientTempleObjective04", "TheAncientTempleObjective04"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_OpenFlyingFortressBossDoor, "TheAncientTempleObjective05", "TheAncientTempleObjective05Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_DefeatGundam, "TheAncientTempleObjective06", "TheAncientTempleObjective06"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Quinton, "TheAncientTempleObjective07", "TheAncientTempleObjective07"));
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    // This flag is set true for most multi-stage main quests. Some cases set it
                    // false explicitly and some leave it unset.
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_PumpkinWoods_GhostHunt:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_HoodedManPumpkinWoods, "GhostHuntObjective01", "GhostHuntObjective01"));
                    // The four special items form the second group of 4, between two single talk
                    // steps: 1 + 4 + 1 + 1 + 1 = 8.
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_EternalFlame, 1, "GhostHuntObjective02", true));
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_GhastlyVeil, 1, "GhostHuntObjective03", true));
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_LastStraw, 1, "GhostHuntObjective04", true));
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_SeedOfDoubt, 1, "GhostHuntObjective05", true));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_HoodedManPumpkinWoods, "GhostHuntObjective06", "GhostHuntObjective06"));
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_RootOfEvil, 1, "GhostHuntObjective07", true));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_HoodedManPumpkinWoods, "GhostHuntObjective08", "GhostHuntObjective08"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(4);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_PostSkyTemple_MarinoAmulet:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ChaseMarinoEvergrind, "MarinoAmuletObjective01", "MarinoAmuletObjective01Short"));
                    // The second chase reuses the short text key of the first.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ChaseMarinoSouth, "MarinoAmuletObjective02", "MarinoAmuletObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_DefeatMarino, "MarinoAmuletObjective03", "MarinoAmuletObjective03Short"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_SeasonTemple_MainArc:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindSantaFaeEntrance, "TheFrozenFairytaleObjective01", "TheFrozenFairytaleObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindEssenceOfSpring, "TheFrozenFairytaleObjective02", "TheFrozenFairytaleObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_OpenSantaFaePath, "TheFrozenFairytaleObjective03", "TheFrozenFairytaleObjective03"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_GetIntoSantaFae, "TheFrozenFairytaleObjective04", "TheFrozenFairytaleObjective04"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_DefeatAutumnElder, "TheFrozenFairytaleObjective05", "TheFrozenFairytaleObjective05"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_DefeatSeasonArtifact, "TheFrozenFairytaleObjective06", "TheFrozenFairytaleObjective06"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Father, "TheFrozenFairytaleObjective07", "TheFrozenFairytaleObjective07"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_SeasonTemple_ToyFactoryQuest:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ChaseFrostlingsOutOfToyFactory, "DangerouslyFunObjective01", "DangerouslyFunObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_MrsClaus, "DangerouslyFunObjective02", "DangerouslyFunObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    // False is assigned explicitly even though only two single-objective groups
                    // exist.
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._MainQuest_PostSeasonTemple_FestivalPreparations:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_ThousandHoney, "FestivalQuestObjective01", "FestivalQuestObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_RoyalJelly, 1, "FestivalQuestObjective02", true));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Quinton, "FestivalQuestObjective03", "FestivalQuestObjective03"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TryTheRunningGame, "FestivalQuestObjective04", "FestivalQuestObjective04"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TryTheStrengthGame, "FestivalQuestObjective05", "FestivalQuestObjective05"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TryTheFishingGame, "FestivalQuestObjective06", "FestivalQuestObjective06"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Father, "FestivalQuestObjective07", "FestivalQuestObjective07"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_GetChemicals, "FestivalQuestObjective08", "FestivalQuestObjective08"));

                    //quest objective dynamic
                    string sSummaryKey = "FestivalQuestObjective07";
                    if (Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)187))
                    {
                        sSummaryKey = "FestivalQuestObjective09";
                    }

                    // The chosen key serves as both the long and the short text.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_LookAroundIvysOffice, sSummaryKey, sSummaryKey));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Father, "FestivalQuestObjective07", "FestivalQuestObjective07"));
                    // 2 (honey, royal jelly) + 1 (talk) + 3 (three festival games) + 1 + 1 + 1 + 1
                    // = 10 objectives.
                    xExistingQuest.liObjectiveGroups.Add(2);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_TimeTemple_MainArc_OldVersion:
                    xExistingQuest.lxObjectives.Add(new Objective_VisitPlace(Level.ZoneEnum.MountBloom_BotLeft, "AMatterOfTimeObjective01", "AMatterOfTimeObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_VisitPlace(Level.ZoneEnum.TimeTown_Map01, "AMatterOfTimeObjective02", "AMatterOfTimeObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ExploreTaiMing, "AMatterOfTimeObjective03", "AMatterOfTimeObjective03Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_DefeatMimic, "AMatterOfTimeObjective04", "AMatterOfTimeObjective04"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Father, "AMatterOfTimeObjective05", "AMatterOfTimeObjective05"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_TimeTemple_MainArc:
                    xExistingQuest.lxObjectives.Add(new Objective_VisitPlace(Level.ZoneEnum.MountBloom_BotLeft, "AMatterOfTimeObjective01", "AMatterOfTimeObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_VisitPlace(Level.ZoneEnum.TimeTown_Map01, "AMatterOfTimeObjective02", "AMatterOfTimeObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ExploreTaiMing, "AMatterOfTimeObjective03", "AMatterOfTimeObjective03Short"));

                    // The valor objective text becomes the A2 variant only when flag 393 is set
                    // and flag 389 is not; otherwise it stays A.
                    if (Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)393) && !Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)389))
                    {
                        xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindEmblemOfValor, "AMatterOfTimeObjective03A2", "AMatterOfTimeObjective03A2Short"));
                    }
                    else
                    {
                        xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindEmblemOfValor, "AMatterOfTimeObjective03A", "AMatterOfTimeObjective03A"));
                    }

                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindEmblemOfLoyalty, "AMatterOfTimeObjective03B", "AMatterOfTimeObjective03B"));

                    // The faith objective has three text variants. It uses C3 when flag 417 is set
                    // and 410 is not; otherwise C when 406 is not set; otherwise C2. For example,
                    // with 417 unset and 406 set, the text is C2.
                    if (Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)417) && !Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)410))
                    {
                        xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindEmblemOfFaith, "AMatterOfTimeObjective03C3", "AMatterOfTimeObjective03C3"));
                    }
                    else
                        if (!Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)406))
                    {
                        xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindEmblemOfFaith, "AMatterOfTimeObjective03C", "AMatterOfTimeObjective03C"));
                    }
                    else
                    {
                        xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindEmblemOfFaith, "AMatterOfTimeObjective03C2", "AMatterOfTimeObjective03C2"));
                    }
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ExploreTaiMing, "AMatterOfTimeObjective03D", "AMatterOfTimeObjective03D"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_DefeatMimic, "AMatterOfTimeObjective04", "AMatterOfTimeObjective04"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Father, "AMatterOfTimeObjective05", "AMatterOfTimeObjective05"));

                    // The three emblem objectives form the group of 3: 1 + 1 + 1 + 3 + 1 + 1 + 1 =
                    // 9.
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_MtBloom_FirstRequest:
                    // This five-argument FindItems form adds an explicit short text key as its
                    // fifth argument.
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_CavelingRelic01, 1, "FirstCavelingQuestObjective01", true, "FirstCavelingQuestObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Lurifix, "FirstCavelingQuestObjective02", "FirstCavelingQuestObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_CavelingRelic02, 1, "FirstCavelingQuestObjective03", true, "FirstCavelingQuestObjective03"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Lurifix, "FirstCavelingQuestObjective02", "FirstCavelingQuestObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_MtBloom_SecondRequest:
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_CavelingRelic03, 1, "SecondCavelingQuestObjective01", true, "SecondCavelingQuestObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Lurifix, "FirstCavelingQuestObjective02", "FirstCavelingQuestObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_TaiMing_TheThousandYearAle:
                    // The ale objective uses the 01b text only when flag 396 is set and flag 397
                    // is not.
                    if (Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)396) && !Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)397))
                        xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_ThousandYearAle, 1, "TheThousandYearAleObjective01b", true, "TheThousandYearAleObjective01b"));
                    else
                        xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_ThousandYearAle, 1, "TheThousandYearAleObjective01", true, "TheThousandYearAleObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_BranDi, "TheThousandYearAleObjective02", "TheThousandYearAleObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_TaiMing_TheSecretsOfMana:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ManasFood, "TheSecretsOfManaObjective01", "TheSecretsOfManaObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ManasFlowers, "TheSecretsOfManaObjective02", "TheSecretsOfManaObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ManasHobby, "TheSecretsOfManaObjective03", "TheSecretsOfManaObjective03"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Sizou, "TheSecretsOfManaObjective04", "TheSecretsOfManaObjective04"));
                    // The three tasks form one group of 3, followed by the final talk step.
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._MainQuest_TaiMing_TreasureForAKing:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_EnterPuzzleWorld, "TreasureForAKingObjective01", "TreasureForAKingObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindCrown, "TreasureForAKingObjective02", "TreasureForAKingObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Tessen, "TreasureForAKingObjective03", "TreasureForAKingObjective03"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_Desert_WhatFloatsYourBoat:
                    xExistingQuest.lxObjectives.Add(new Objective_VisitPlace(Level.ZoneEnum.Desert_Right, "WhatFloatsYourBoatObjective01", "WhatFloatsYourBoatObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_VisitPlace(Level.ZoneEnum.Desert_PortTown, "WhatFloatsYourBoatObjective02", "WhatFloatsYourBoatObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindBoat, "WhatFloatsYourBoatObjective03", "WhatFloatsYourBoatObjective03Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindBlackFerrets, "WhatFloatsYourBoatObjective04", "WhatFloatsYourBoatObjective04Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FinishVilyaRequest, "WhatFloatsYourBoatObjective05", "WhatFloatsYourBoatObjective05"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindBoat, "WhatFloatsYourBoatObjective06", "WhatFloatsYourBoatObjective06"));
                    // Flag 699 switches the last objective between text key 08 and key 07; the
                    // objective ID stays the same.
                    if (Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)699))
                    {
                        xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindFourthArtifact, "WhatFloatsYourBoatObjective08", "WhatFloatsYourBoatObjective08"));
                    }
                    else
                    {
                        xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindFourthArtifact, "WhatFloatsYourBoatObjective07", "WhatFloatsYourBoatObjective07"));
                    }
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_Desert_AFarePrice:
                    xExistingQuest.lxObjectives.Add(new Objective_VisitPlace(Level.ZoneEnum.Desert_MainRuins01, "AFarePriceObjective01", "AFarePriceObjective01Short"));

                    // Without braces, the first else binds to the inner if, and the second else
                    // binds to the outer one. So 02b appears only when flag 524 or 525 is set and
                    // neither 508 nor 505 is set; every other combination gives 02.
                    if (Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)524) || Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)525))
                        if (!Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)508) && !Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)505))
                            xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_SolveDesertPuzzle, "AFarePriceObjective02b", "AFarePriceObjective02b"));
                        else
                            xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_SolveDesertPuzzle, "AFarePriceObjective02", "AFarePriceObjective02"));
                    else
                        xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_SolveDesertPuzzle, "AFarePriceObjective02", "AFarePriceObjective02"));

                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_GetRedSun, "AFarePriceObjective03", "AFarePriceObjective03"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Vilya, "AFarePriceObjective04", "AFarePriceObjective04"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._MainQuest_GhostShip_AGhastlyGathering:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindPianist, "AGhastlyGatheringObjective01", "AGhastlyGatheringObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindBouncer, "AGhastlyGatheringObjective02", "AGhastlyGatheringObjective02Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindBarback, "AGhastlyGatheringObjective03", "AGhastlyGatheringObjective03Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mixe, "AGhastlyGatheringObjective04", "AGhastlyGatheringObjective04"));
                    // The three searches form one stage, followed by the final talk step.
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._MainQuest_EndGame_AscentIntoMadness:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_EnterForgottenTower, "AscentIntoMadnessObjective01", "AscentIntoMadnessObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ReachForgottenTowerTop, "AscentIntoMadnessObjective02", "AscentIntoMadnessObjective02Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ConfrontDad, "AscentIntoMadnessObjective03", "AscentIntoMadnessObjective03"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;



                // Side quest objectives start here.
                case QuestID._SideQuest_SlimeAndRing:
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_SlimeRing, 1, "SlimeAndRingObjective01", true));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Bella, "SlimeAndRingObjective02", "SlimeAndRingObjective02Short"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._SideQuest_CookingWitchCandy:
                    // lenRelevantZones is filled only in this case, with three zones.
                    xExistingQuest.lenRelevantZones.Add(Level.ZoneEnum.HalloweenForestWest);
                    xExistingQuest.lenRelevantZones.Add(Level.ZoneEnum.HalloweenForestEast);
                    xExistingQuest.lenRelevantZones.Add(Level.ZoneEnum.FirstPillarMountainMid);
                    // OwnItems objectives here take an empty short text.
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_PumpkinMeat, 25, "CookingWitchCandyObjective01", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Honey, 5, "CookingWitchCandyObjective02", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Ectoplasm, 2, "CookingWitchCandyObjective03", ""));
                    // The extra arguments pass the three item objectives already in the list at
                    // indices 0 to 2, so those objectives must be added first. Inserting an
                    // objective earlier in the list would shift these indices.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Candy, "CookingWitchCandyObjective04", "CookingWitchCandyObjective04Short", xExistingQuest.lxObjectives[0], xExistingQuest.lxObjectives[1], xExistingQuest.lxObjectives[2]));
                    // A single group of 4 puts all three item counts and the talk step in one
                    // stage.
                    xExistingQuest.liObjectiveGroups.Add(4);
                    break;

                case QuestID._SideQuest_ForOldTimes:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_GrandPaJoe, "ForOldTimesObjective01", "ForOldTimesObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_MrsPidgy, "ForOldTimesObjective02", "ForOldTimesObjective02Short"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._SideQuest_PumpkinInspection:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Alchemist, "PumpkinInspectionObjective01", "PumpkinInspectionObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Pumpkin_AlchemistSample01, "PumpkinInspectionObjective02", "PumpkinInspectionObjective02Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Pumpkin_AlchemistSample02, "PumpkinInspectionObjective03", "PumpkinInspectionObjective03Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Alchemist, "PumpkinInspectionObjective04", "PumpkinInspectionObjective04Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Pumpkin_AlchemistSample03, "PumpkinInspectionObjective05", "PumpkinInspectionObjective05Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Alchemist, "PumpkinInspectionObjective06", "PumpkinInspectionObjective06Short"));
                    // 3 + 2 + 1 = 6, matching the six objectives in order.
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(2);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._SideQuest_TheAlchemistsApprentice:
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_MtBloom_MagmaSpore, 40, "TheAlchemistsApprenticeObjective01", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_MtBloom_LarvaAcid, 2, "TheAlchemistsApprenticeObjective02", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_MtBloom_SpinsectLeg, 4, "TheAlchemistsApprenticeObjective03", ""));
                    // The talk step refers to indices 0 to 2, the three item objectives, and
                    // groups with them as the first stage of 4.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Pott, "TheAlchemistsApprenticeObjective04", "TheAlchemistsApprenticeObjective04", xExistingQuest.lxObjectives[0], xExistingQuest.lxObjectives[1], xExistingQuest.lxObjectives[2]));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Watch_RemediTurnIntoTroll, "TheAlchemistsApprenticeObjective05", "TheAlchemistsApprenticeObjective05"));
                    xExistingQuest.liObjectiveGroups.Add(4);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_StartingtonChickenCatcher:
                    // The first constructor argument of GenericCounting is the target count, 5
                    // here. The second argument varies between cases, from 0 to 4.
                    xExistingQuest.lxObjectives.Add(new Objective_GenericCounting(5, 0, "ChickenChaserObjective01", "ChickenChaserObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_StartingtonGirl, "ChickenChaserObjective02", "ChickenChaserObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._SideQuest_ChickenSavior:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_SaveChicken, "ChickenSaviorObjective01", "ChickenSaviorObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_FarmerGirl, "ChickenSaviorObjective02", "ChickenSaviorObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._SideQuest_PoorThanksgiving:
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Turkey, 2, "BirthdayDinnerObjective01", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_PoorMom, "BirthdayDinnerObjective02", "BirthdayDinnerObjective02"));
                    // The turkey count and the talk step share one group of 2.
                    xExistingQuest.liObjectiveGroups.Add(2);
                    break;

                case QuestID._SideQuest_BeatsByWyl:
                    // Uses the ChickenSavior text keys for both objectives.
                    xExistingQuest.lxObjectives.Add(new Objective_GenericCounting(100, 1, "ChickenSaviorObjective02", "ChickenSaviorObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Anne, "ChickenSaviorObjective02", "ChickenSaviorObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._SideQuest_TheLonelyScarecrow:
                    // This case lists 17 objectives that reuse ChickenSavior and CookingWitchCandy
                    // text keys.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Alchemist, "ChickenSaviorObjective02", "ChickenSaviorObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Tusk, 5, "CookingWitchCandyObjective01", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes.Carrot, 10, "CookingWitchCandyObjective01", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Alchemist, "ChickenSaviorObjective02", "ChickenSaviorObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Scarecrow, "ChickenSaviorObjective01", "ChickenSaviorObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Candy, "ChickenSaviorObjective01", "ChickenSaviorObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Hay, 4, "CookingWitchCandyObjective01", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Root, 2, "CookingWitchCandyObjective01", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_PumpkinSeeds, 5, "CookingWitchCandyObjective01", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Candy, "ChickenSaviorObjective01", "ChickenSaviorObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Scarecrow, "ChickenSaviorObjective01", "ChickenSaviorObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_LabGuy, "ChickenSaviorObjective02", "ChickenSaviorObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_IcyGoo, 10, "CookingWitchCandyObjective01", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Pinecone, 10, "CookingWitchCandyObjective01", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_YetiFur, 4, "CookingWitchCandyObjective01", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_LabGuy, "ChickenSaviorObjective02", "ChickenSaviorObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Scarecrow, "ChickenSaviorObjective01", "ChickenSaviorObjective01Short"));
                    // The flag is set before the groups are added. The order does not matter,
                    // because the assignments are independent.
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    // 1 + 2 + 1 + 1 + 1 + 3 + 1 + 1 + 1 + 3 + 1 + 1 = 17. The groups of 3 cover
                    // the hay, root and seed counts, and the goo, pinecone and fur counts.
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(2);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._SideQuest_TheGoblinGrinch:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindSantaPresents, "TheGoblinGrinchObjective01", "TheGoblinGrinchObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Santa, "TheGoblinGrinchObjective02", "TheGoblinGrinchObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_SplitTheBill:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Muffin, "SplitTheBillObjective01", "SplitTheBillObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Santa, "SplitTheBillObjective02", "SplitTheBillObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Muffin, "SplitTheBillObjective03", "SplitTheBillObjective03Short"));
                    // A counting objective with target 5 and second argument 2 forms the fourth
                    // single stage.
                    xExistingQuest.lxObjectives.Add(new Objective_GenericCounting(5, 2, "SplitTheBillObjective04", "SplitTheBillObjective04Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Santa, "SplitTheBillObjective05", "SplitTheBillObjective05"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_FaerlyBrave:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mesido, "FaerlyBraveObjective01", "FaerlyBraveObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Winato, "FaerlyBraveObjective03", "FaerlyBraveObjective03"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_PetDetective:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_HerdChickenToChix, "PetDetectiveObjective01", "PetDetectiveObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Chix, "PetDetectiveObjective02", "PetDetectiveObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_SteveGetsFired:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Steve, "SteveGetsFiredObjective01", "SteveGetsFiredObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._KeyItem_StevesFathersPickaxe, 1, "SteveGetsFiredObjective02", true, "SteveGetsFiredObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Steve, "SteveGetsFiredObjective03", "SteveGetsFiredObjective03"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Rock, "SteveGetsFiredObjective04", "SteveGetsFiredObjective04"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_CrystalClear:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Katarina, "CrystalClearObjective01", "CrystalClearObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Belmont, "CrystalClearObjective02", "CrystalClearObjective02Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Katarina, "CrystalClearObjective03", "CrystalClearObjective03"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Katarina, "CrystalClearObjective04", "CrystalClearObjective04"));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._KeyItem_CrystalChisel, 1, "CrystalClearObjective05", "CrystalClearObjective05"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Katarina, "CrystalClearObjective06", "CrystalClearObjective06"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Katarina, "CrystalClearObjective07", "CrystalClearObjective07"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_GoneWithTheWind:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_KnotsHat, "GoneWithTheWindObjective01", "GoneWithTheWindObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Knot, "GoneWithTheWindObjective02", "GoneWithTheWindObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._SideQuest_TheMuseumIsClosed:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Katarina_MuseumClosed, "TheMuseumIsClosedObjective01", "TheMuseumIsClosedObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Candy, "TheMuseumIsClosedObjective02", "TheMuseumIsClosedObjective02Short"));
                    // These item objectives have empty long and short texts.
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_PumpkinMeat, 30, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Ectoplasm, 1, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._KeyItem_KingweedRoot, 1, "", ""));
                    // Indices 2 to 4 are the three item objectives just added. The group of 4
                    // below puts them in one stage with this talk step.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Candy, "TheMuseumIsClosedObjective03", "CookingWitchCandyObjective04Short", xExistingQuest.lxObjectives[2], xExistingQuest.lxObjectives[3], xExistingQuest.lxObjectives[4]));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Katarina_MuseumClosed, "TheMuseumIsClosedObjective04", "TheMuseumIsClosedObjective04"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Katarina_MuseumClosed, "TheMuseumIsClosedObjective05", "TheMuseumIsClosedObjective05"));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_TaiMing_AncientRocks, 15, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_HairOrnament, "TheMuseumIsClosedObjective06", "TheMuseumIsClosedObjective06"));
                    // Indices 8 and 9 are the rocks count and the hair ornament search. With this
                    // step they form the final group of 3: 1 + 1 + 4 + 1 + 1 + 3 = 11.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Katarina_MuseumClosed, "TheMuseumIsClosedObjective04", "TheMuseumIsClosedObjective04", xExistingQuest.lxObjectives[8], xExistingQuest.lxObjectives[9]));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(4);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(3);


                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_IceCreamRun:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_MalletIceCream, "IceCreamRunObjective01", "IceCreamRunObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mallet, "IceCreamRunObjective02", "IceCreamRunObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._SideQuest_TheLostCatPic:
                    // The next line sets bDontRemoveOnComplete on the locket objective through an
                    // as-cast. Index 0 is the Objective_OwnItems just added, so the cast cannot
                    // yield null here.
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._KeyItem_CatLocket, 1, "TheLostCatPicObjective01", "TheLostCatPicObjective01Short"));
                    (xExistingQuest.lxObjectives[0] as Objective_OwnItems).bDontRemoveOnComplete = true;
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Bummir, "TheLostCatPicObjective02", "TheLostCatPicObjective02Short"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_Vanjie:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_BringVanjie, "VanjieObjective01", "VanjieObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Sandie, "VanjieObjective02", "VanjieObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._SideQuest_ForExposure:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoA, "ForExposureObjective01", "ForExposureObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoB, "ForExposureObjective02", "ForExposureObjective02Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoC, "ForExposureObjective03", "ForExposureObjective03Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Cammy, "ForExposureObjective04", "ForExposureObjective04"));
                    // All three exposure quests use the same three photo objectives with different
                    // long texts, grouped 3 + 1.
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._SideQuest_ForMoreExposure:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoA, "ForMoreExposureObjective01", "ForExposureObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoB, "ForMoreExposureObjective02", "ForExposureObjective02Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoC, "ForMoreExposureObjective03", "ForExposureObjective03Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Cammy, "ForExposureObjective04", "ForExposureObjective04"));
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._SideQuest_ForMostExposure:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoA, "ForMostExposureObjective01", "ForExposureObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoB, "ForMostExposureObjective02", "ForExposureObjective02Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TakePhotoC, "ForMostExposureObjective03", "ForExposureObjective03Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Cammy, "ForExposureObjective04", "ForExposureObjective04"));
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._SideQuest_FinderKeepsHers:
                    // The same find and talk pair is repeated three times with identical keys, as
                    // six single stages.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_FinderMapTreasure, "FinderKeepsHersObjective01", "FinderKeepsHersObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Finder, "FinderKeepsHersObjective02", "FinderKeepsHersObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_FinderMapTreasure, "FinderKeepsHersObjective01", "FinderKeepsHersObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Finder, "FinderKeepsHersObjective02", "FinderKeepsHersObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_FinderMapTreasure, "FinderKeepsHersObjective01", "FinderKeepsHersObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Finder, "FinderKeepsHersObjective02", "FinderKeepsHersObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_GroceryRun:
                    // Eleven item counts and the talk step form one group of 12, so the quest has
                    // a single stage.
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes.Carrot, 150, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_TaiMing_Lettuce, 150, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Desert_Onion, 150, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Desert_Tomato, 150, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes.Apple, 35, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_PumpkinMeat, 30, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Desert_Orange, 20, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Honey, 10, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_TaiMing_Banana, 5, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Season_MagicalSeasoning, 2, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_OwnItems(ItemCodex.ItemTypes._Misc_Turkey, 1, "", ""));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Penn, "GroceryRunObjective0X", "GroceryRunObjective0X"));
                    xExistingQuest.liObjectiveGroups.Add(12);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._SideQuest_TheSpectralBall_OBSOLETE:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindGhostsForBall, "TheSpectralBallObjectiveX", "TheSpectralBallObjectiveXShort"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mixe, "TheSpectralBallObjectiveXX", "TheSpectralBallObjectiveXX"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_TheSpectralBall_MK2_OBSOLETE:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindGhostsForBall, "TheSpectralBallObjectiveX", "TheSpectralBallObjectiveXShort"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mixe, "TheSpectralBallObjectiveXX", "TheSpectralBallObjectiveXX"));
                    // MK2 repeats the find and talk pair three times. MK3 below adds a fourth pair
                    // that reuses the 2Short key.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindGhostsForBall, "TheSpectralBallObjective2Short", "TheSpectralBallObjective2Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mixe, "TheSpectralBallObjectiveXX", "TheSpectralBallObjectiveXX"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindGhostsForBall, "TheSpectralBallObjective3Short", "TheSpectralBallObjective3Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mixe, "TheSpectralBallObjectiveXX", "TheSpectralBallObjectiveXX"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_TheSpectralBall_MK3:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindGhostsForBall, "TheSpectralBallObjectiveX", "TheSpectralBallObjectiveXShort"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mixe, "TheSpectralBallObjectiveXX", "TheSpectralBallObjectiveXX"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindGhostsForBall, "TheSpectralBallObjective2Short", "TheSpectralBallObjective2Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mixe, "TheSpectralBallObjectiveXX", "TheSpectralBallObjectiveXX"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindGhostsForBall, "TheSpectralBallObjective2Short", "TheSpectralBallObjective2Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mixe, "TheSpectralBallObjectiveXX", "TheSpectralBallObjectiveXX"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindGhostsForBall, "TheSpectralBallObjective3Short", "TheSpectralBallObjective3Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mixe, "TheSpectralBallObjectiveXX", "TheSpectralBallObjectiveXX"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_PhaseOff:
                    // Reaching the zone and beating the course are two single stages.
                    xExistingQuest.lxObjectives.Add(new Objective_VisitPlace(Level.ZoneEnum.FlyingTemple_TanniesCourse, "PhaseOffObjective01", "PhaseOffObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_BeatTanniesCourse, "PhaseOffObjective02", "PhaseOffObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._SideQuest_Butterflown:
                    // Target count 4 with second argument 0.
                    xExistingQuest.lxObjectives.Add(new Objective_GenericCounting(4, 0, "ButterflownObjective01", "ButterflownObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Luigi, "ButterflownObjective02", "ButterflownObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._SideQuest_OneMeaslySlime:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_DefeatRedGiga, "OneMeaslySlimeObjective01", "OneMeaslySlimeObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Mimi, "OneMeaslySlimeObjective02", "OneMeaslySlimeObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._SideQuest_AWordFromOurSponsors:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_MissBiz, "AWordFromOurSponsorsObjective01", "AWordFromOurSponsorsObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FightInArena, "AWordFromOurSponsorsObjective02", "AWordFromOurSponsorsObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_MissBiz, "AWordFromOurSponsorsObjective03", "AWordFromOurSponsorsObjective03"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_BloomyBarnBrawl:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Clint, "BloomyBarnBrawlObjective01", "BloomyBarnBrawlObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_ClearTheBarn, "BloomyBarnBrawlObjective02", "BloomyBarnBrawlObjective02"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Clint, "BloomyBarnBrawlObjective01", "BloomyBarnBrawlObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_TheRemedy:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_Eacorn, "TheRemedyObjective01", "TheRemedyObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_SuperSalad, "TheRemedyObjective02", "TheRemedyObjective02Short"));
                    // This is the only check in the class that reads CAS.Flags rather than the
                    // session's henActiveFlags; the else-if branch reads the session flags. Text
                    // 03 is used when CAS.Flags lacks 8180. Otherwise 03b is used when none of
                    // 8182, 8183 or 8184 is set, and 03c when any of them is.
                    if (!CAS.Flags.Contains((SoG.FlagCodex.FlagID)(ushort)8180))
                    {
                        xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_DesertRose, "TheRemedyObjective03", "TheRemedyObjective03Short"));
                    }
                    else if (!Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)8184) && !Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)8183) && !Program.game.xGameSessionData.henActiveFlags.Contains((SoG.FlagCodex.FlagID)(ushort)8182))
                    {
                        xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_DesertRose, "TheRemedyObjective03b", "TheRemedyObjective03bShort"));
                    }
                    else
                    {
                        xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Find_DesertRose, "TheRemedyObjective03c", "TheRemedyObjective03cShort"));
                    }
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Pott, "TheRemedyObjective04", "TheRemedyObjective04"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_DefeatRemedi, "TheRemedyObjective05", "TheRemedyObjective05"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Pott, "TheRemedyObjective04", "TheRemedyObjective04"));
                    // The first three finds form the first stage: 3 + 1 + 1 + 1 = 6.
                    xExistingQuest.liObjectiveGroups.Add(3);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;

                case QuestID._SideQuest_LeafingHome:
                    // One objective in one group.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindBigTree, "LeafingHomeObjective01", "LeafingHomeObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = false;
                    break;

                case QuestID._SideQuest_CareerChange:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindSteve, "CareerChangeObjective01", "CareerChangeObjective01Short"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Job, "CareerChangeObjective02", "CareerChangeObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bHideNextObjectiveGroups = true;
                    break;



                // Roguelike objectives start here.
                case QuestID._RogueLikeQuest_CarpenterFirstHuntingQuest:
                    // This three-argument KillEnemies form takes only a long template, so the next
                    // line sets the short template on the same object.
                    xExistingQuest.lxObjectives.Add(new Objective_KillEnemies(EnemyCodex.EnemyTypes.Null, 50, "ASafeVillageObjective01"));
                    xExistingQuest.lxObjectives[0].sShortObjectiveDescriptionTemplateReference = "ASafeVillageObjective01";
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Carpenter, "ASafeVillageObjective02", "ASafeVillageObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    // bResetInArcadia is set false in several roguelike cases and true only for
                    // the blind chase. The other cases leave it unset.
                    xExistingQuest.bResetInArcadia = false;
                    break;

                case QuestID._RogueLikeQuest_RobinHuntingQuest:
                    // Target 7 with second argument 3. The counting objective is the whole quest,
                    // with no talk step.
                    xExistingQuest.lxObjectives.Add(new Objective_GenericCounting(7, 3, "BountyHuntObjective01", "BountyHuntObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bResetInArcadia = false;
                    break;

                case QuestID._RogueLikeQuest_LoodHunt:
                    xExistingQuest.lxObjectives.Add(new Objective_GenericCounting(5, 4, "LoodHuntObjective01", "LoodHuntObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bResetInArcadia = false;
                    break;

                case QuestID._RogueLikeQuest_WhereAreTheBirds:
                    xExistingQuest.lxObjectives.Add(new Objective_GenericCounting(50, 0, "WhereAreTheBirdsObjective01", "WhereAreTheBirdsObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bResetInArcadia = false;
                    break;

                case QuestID._RogueLikeQuest_BlindChase:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_FindBiline, "FlyingBlindObjective01", "FlyingBlindObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_GenericCounting(5, 0, "FlyingBlindObjective02", "FlyingBlindObjective02"));
                    // After construction, the first entry of liAlterableValues is overwritten with
                    // 5. The constructor must have created at least one entry, or this indexing
                    // throws.
                    xExistingQuest.lxObjectives[1].liAlterableValues[0] = 5;
                    // The find and count objectives share one group of 2.
                    xExistingQuest.liObjectiveGroups.Add(2);
                    xExistingQuest.bResetInArcadia = true;
                    break;

                case QuestID._RogueLikeQuest_DistressSignal:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_SaveTannie, "DistressSignalObjective01", "DistressSignalObjective01"));
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Pine, "DistressSignalObjective02", "DistressSignalObjective02"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.liObjectiveGroups.Add(1);
                    xExistingQuest.bResetInArcadia = false;
                    break;

                case QuestID._RogueLikeQuest_FindTheFinder:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_SaveWinato, "FindTheFinderObjective01", "FindTheFinderObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    // From here on, the cases set neither bResetInArcadia nor
                    // bHideNextObjectiveGroups.
                    break;
                case QuestID._RogueLikeQuest_HomeAwayFromHome:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_SaveMesido, "HomeAwayFromHomeObjective01", "HomeAwayFromHomeObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_FindCandyForMuffinQuest:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TalkTo_Candy, "MissingSisObjective01", "MissingSisObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_FindCarpenterHammer:
                    // These four roguelike find objectives pass false as the last argument, like
                    // the starting gear quest.
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_CarpenterHammer, 1, "ToolsForTheJobObjective01", false));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_FindStonecutterMaterials:
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_StonecutterMaterials, 1, "ByTheStonesObjective01", false));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_GiantsEssenceForPlott:
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_GiantSlimeEssence, 1, "GiantForTheTrialObjective01", false));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_HalloweedPollenForGardener:
                    xExistingQuest.lxObjectives.Add(new Objective_FindItems(ItemCodex.ItemTypes._Special_BloomoSeed, 1, "SeedyBusinessObjective01", false));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_ElmevoChallenge01:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Arcade_ReachThirdFloor, "WithEvenOddsObjective01", "WithEvenOddsObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_ElmevoChallenge02:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Arcade_ReachFifthFloor, "WhatYouveGotObjective01", "WhatYouveGotObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_ButterflyCatcher:
                    // The timer objective takes a value of 10800 and two extra text keys that end
                    // in Failed.
                    xExistingQuest.lxObjectives.Add(new Objective_RogueLikeTimer(10800, "FlyYouFoolObjective01", "FlyYouFoolObjective01", "FlyYouFoolObjective01Failed", "FlyYouFoolObjective01Failed"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_OldmanRedGigaSlime:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Arcade_RedGigaSlimeDefeated, "TheRedKingObjective01", "TheRedKingObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_HaddockRedFishQuest:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Arcade_RedFish, "FishingArcadeObjective01", "FishingArcadeObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_BartenderFluQuest:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._Arcade_NurseFluShot, "SickOnTheJobObjective01", "SickOnTheJobObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_TameARabby:
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._DoStuff_TameRabby, "CallOfTheWildObjective01", "CallOfTheWildObjective01"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_ASmashingPhoto:
                    SoG.CAS.GlobalContent.Load<Texture2D>(@"GUI/HUD/Roguelike/photoframe");// We load it up to not slow down the first time the notification wants to display it.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TakePhoto_ArcadeMode, "ASmashingPhotoObjective01", "ASmashingPhotoObjective01Short"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_BoringTheElder:
                    SoG.CAS.GlobalContent.Load<Texture2D>(@"GUI/HUD/Roguelike/photoframe");// We load it up to not slow down the first time the notification wants to display it.
                    // The three photo quests share the arcade photo objective and short key, and
                    // differ only in the long text key.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TakePhoto_ArcadeMode, "BoringTheElderObjective01", "ASmashingPhotoObjective01Short"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;

                case QuestID._RogueLikeQuest_PumpkinMixer:
                    SoG.CAS.GlobalContent.Load<Texture2D>(@"GUI/HUD/Roguelike/photoframe");// We load it up to not slow down the first time the notification wants to display it.
                    xExistingQuest.lxObjectives.Add(new Objective_SpecialObjective(Objective_SpecialObjective.UniqueID._TakePhoto_ArcadeMode, "PumpkinMixerObjective01", "ASmashingPhotoObjective01Short"));
                    xExistingQuest.liObjectiveGroups.Add(1);
                    break;
            }
            // Copies the description's reward onto the quest. This fails when GetQuestDescription
            // returned null for the ID.
            xExistingQuest.xReward = xExistingQuest.xDescription.xReward;
            // The quest is returned with its objectives but no progress set here.
            return xExistingQuest;
        }


        #endregion
    }
}
