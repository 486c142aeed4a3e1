/*
 * Builds display data for pins shown on a codex screen. GetInfo takes a PinType and returns a new
 * PinInfo holding description text from a library, a symbol, a color-shape name, a texture name, a
 * hardmode flag, a broken flag and two fonts. On the first call, GetInfo fills three static tables
 * keyed by PinType (symbol, color-shape index and library text key) and a broken list, guarded by
 * the static bInited flag. Every call then reads those tables, works out color and texture from
 * the stored index and the symbol, fills bracketed placeholders in the text with SpellVariable
 * numbers or area names, and picks fonts based on whether translations exist. SortedPinEntries is
 * a separate ordering list that GetInfo never reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoG
{
    /// <summary>
    /// Holds only static members, so the tables below are shared by every caller for the life of
    /// the process. They are filled once and then reused until bInited is reset.
    /// </summary>
    public class PinCodex
    {
        /// <summary>
        /// Stored as ushort, so every value fits in 0..65535, including the entries at 20000 and
        /// above. Several names below are aliases that share a value with another name. Aliases are
        /// interchangeable as dictionary keys, and Enum.ToString or Enum.GetName may return any one
        /// of the names that share a value.
        /// </summary>
        public enum PinType : ushort
        {
            /// <summary>
            /// EmptySlot is the one value GetInfo skips when it sets title, description, symbol and
            /// textures. Its PinInfo is therefore built from the initial empty strings and a false
            /// hardmode flag.
            /// </summary>
            EmptySlot                                              = 0,
            SpellsAndSkillsShootArrows                             = 1,
            ArrowsCastIceNovaOnHit                                 = 2,
            ArrowsCastMeteorOnHit                                  = 3,
            ArrowsCastSpiritSlashOnHit                             = 4,
            GetXArrowsEveryRoom                                    = 5,
            FiringArrowIncreasesNextBasicAttackDamage              = 6,
            ArrowsFillReapersBladeQuickly                          = 7,
            FirstSpellEachRoomGuaranteedCrit                       = 8,
            EveryFifthSpellDealsExtraDamage                        = 9,
            EveryThirdSpellIsGuaranteedCrit                        = 10,
            CastingSpellIncreaseASPDAndCSPD                        = 11,
            SummonFireBallFae                                      = 12,
            RandomEnemyStartsWithDeathMark                         = 13,
            FreeShadowClone                                        = 14,
            BasicAttacksCreateSpiritSlashesEveryXHits              = 15,
            BasicAttacksAddArcheryCharges                          = 16,
            BasicAttacksAndWandProjectilesAddSpellCharges          = 17,
            FirstPGEachRoomRaisesMaxHP                             = 18,
            PGCastsDeathMark                                       = 19,
            CritSpawnsLightningConduit                             = 20,
            AllWeaponsFireWandProjectiles                          = 21,
            IncreaseCritDMGPerBasicAttackForRestOfRoom             = 22,
            IncreaseASPDPerBasicAttackForRestOfRoom                = 23,
            SRankHeal                                              = 24,
            PriestessFan_Far                                       = 25,
            PriestessFan_Close                                     = 26,
            RandomEnemyStartsWithStasis                            = 27, 
            IceNovaAtShieldBreak                                   = 28,
            ShieldRecoversTwiceAsFast                              = 29,
            /// <summary>
            /// GrowthBadge_ATK through GrowthBadge_MaxEP take color-shape indices 0 to 3 in the
            /// UpArrow group, which adds no shape offset. They come out as Circle, Square, Plus and
            /// Tablet, all with Test1.
            /// </summary>
            GrowthBadge_ATK                                        = 30,
            GrowthBadge_MATK                                       = 31,
            GrowthBadge_MaxHP                                      = 32,
            GrowthBadge_MaxEP                                      = 33,
            EPBlockIsHalved                                        = 34,
            SpellCostAndDamageDoubled                              = 35,
            BasicAttacksAddWindupChargesThatDetonate               = 36,
            SupportBuffsHasDoubledDuration                         = 37,
            PotionEffectsHaveDoubledDuration                       = 38,
            ShieldDamageGiveKineticCharges                         = 39,
            GoldEqualsMATKATKBonus                                 = 40,
            GoldEqualsASPDCSPDBonus                                = 41,
            BombOnBlinkAway                                        = 42,
            FrostNovaOnBlinkArrive                                 = 43,
            BasicAttacksAddSwiftChargesActivatedByMobilitySkills   = 44,
            DrinkingAPotionGrantsLightningConduits                 = 45,
            CastingSpellOnFullEPDealExtraDamage                    = 46,
            BarrierOnCriticalHP                                    = 47,
            FullBuffedOnCriticalHP                                 = 48,
            HyperElites                                            = 49,
            ElitesSpawnAlreadyDamaged                              = 50,
            ElitesIncreaseATKMATKPermanentlyButAlsoStronger        = 51,
            KillingAnEnemyCastsReapersBladeOnAnother               = 52,
            RandomEnhancementBuffEveryBattleRoom                   = 53,
            AllEnhancementBuffsOnEnteringBossRoom                  = 54,
            
            /// <summary>
            /// Every Sticky-named entry gets a color-shape index of 100 or more in GetInfo's
            /// tables. So do the GainPowerIn entries. That index is what makes GetInfo set the
            /// hardmode flag and swap the texture to TestLight for them.
            /// </summary>
            GainLotsOfGoldSticky                                   = 55,
            GainHPAndHealSticky                                    = 56,
            GainSkillPointsAndTalentOrbsSticky                     = 57,
            ExplodeAtCriticalHPAndBreakPinSticky                   = 58,
            /// <summary>
            /// Values 59 and 61 are the two entries GetInfo adds to its broken list, which becomes
            /// the broken flag on the returned PinInfo. Neither of them appears in
            /// SortedPinEntries.
            /// </summary>
            ExplodeAtCriticalHPAndBreakPinSticky_BROKEN            = 59,
            FullHealAtCriticalHPAndVanishPinSticky                 = 60,
            FullHealAtCriticalHPAndBreakPinSticky_BROKEN           = 61,
            IncreasedCritDMG                                       = 62,
            StandInCirclesToGainGuaranteedCrit                     = 63,
            WandProjectilesCountAsMeleeAttacks                     = 64,
            ManyWandProjectilesInRowCauseDeathMark                 = 65,
            WandProjectilesEmpowered                               = 66,
            SpellCastInPerfectStanceCostsHalfEP                    = 67,
            PerfectGuardIncreasesATKAndMATKForRestOfRoom           = 68,
            ShieldTakesReducedDamageAndNoDamageOnPerfectGuard      = 69,
            PinInsteadOfHealthAtNewFloor                           = 70,
            FaeThatDuplicatesWandProjectiles                       = 71,
            UnChargedSpellsCostLessEP                              = 72,
            ArrowsDeathMarkFullHPEnemies                           = 73,
            EveryOtherSpellIncreasedOtherDecreasedDamage           = 74,
            ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell      = 75,
            SpellsInstaChargeSilverButCantGetToGold                = 76,
            StartEveryRoomWithFullFocusCharge                      = 77,
            CritsRestoreEP                                         = 78,
            OverChargeSpellsOnMax                                  = 79,
            TrailOfFireBehindPlayer                                = 80,
            DeathMarkTriggerSpawnsLightningConduit_ExecuteSpawnsMore = 81,
            /// <summary>
            /// The nine GainPowerIn area values must stay contiguous from 82 to 90. GetInfo tests
            /// membership with enType &gt;= GainPowerIn_EvergrindFields &amp;&amp; enType &lt;=
            /// GainPowerIn_LostShip. A new value inserted inside that span would be treated as an
            /// area pin, and a value moved out would lose its [NEXT] text and its display redirect.
            /// </summary>
            GainPowerIn_EvergrindFields                            = 82,
            GainPowerIn_PumpkinWoods                               = 83,
            GainPowerIn_FlyingFortress                             = 84,
            GainPowerIn_Seasonne                                   = 85,
            GainPowerIn_SeasonTemple                               = 86,
            GainPowerIn_MtBloom                                    = 87,
            GainPowerIn_TaiMing                                    = 88,
            GainPowerIn_Desert                                     = 89,
            /// <summary>
            /// GainPowerIn_LostShip is the upper bound of that range test, so it has to remain the
            /// highest of the nine area values.
            /// </summary>
            GainPowerIn_LostShip                                   = 90,
            ShieldBlocksInAllDirections                            = 91,
            DrinkingPotionGuaranteesCritNextSpell                  = 92,
            DrinkingPotionSpawnsArrows                             = 93,
            PotionsRechargeFaster                                  = 94,
            RefillAPotionAtStartEveryRoom                          = 95,
            CirclesAppear_GivesFocus                               = 96,
            CirclesAppear_RepairsShield                            = 97,
            CirclesAppear_IncreasedDamageForEverySuccessive        = 98,
            GetThreeRandomCardsSticky                              = 99,
            ShieldBreakStasisEnemies                               = 100,
            DecoyChicken                                           = 101,
            MoreDamageWhileFocused                                 = 102,
            MoreASPDCSPDWhileFocused                               = 103,
            MoreMaxEPButNoNaturalRecharge                          = 104,
            PotionDrinkFreezesClosestEnemy                         = 105,
            DoubleLoods_LoodsHaveMoreHealth                        = 106,
            CastingSpellDoublesNextBasicAttackDamage               = 107,
            VoodooDoll                                             = 108,
            ThreeRedSmashBallsAutoSpawn                            = 109,
            ExtraCloud                                             = 110,
            MagicSack                                              = 111,
            WarriorBelt                                            = 112,
            /// <summary>
            /// NovusCubeCenter (113) is the highest value in the main block. It is not listed in
            /// SortedPinEntries and has no entries in GetInfo's tables.
            /// </summary>
            NovusCubeCenter                                        = 113,

            /// <summary>
            /// Null and No_Pin equal EmptySlot, so passing either to GetInfo takes the same empty
            /// path.
            /// </summary>
            Null = EmptySlot,
            No_Pin = EmptySlot,
            /// <summary>
            /// DeactivateToRetainCharges is the same value as BasicAttacksAddArcheryCharges (16).
            /// It resolves to the Sword symbol and index 1, giving color 1 (Square) and shape 0 + 1
            /// = 1 (Test2).
            /// </summary>
            DeactivateToRetainCharges = BasicAttacksAddArcheryCharges,
            /// <summary>
            /// FireWillEmpowerNextAADamage is value 6. That is the Bow pin at index 5, giving color
            /// 5 % 5 = 0 (Circle) and shape 5 / 5 = 1 (Test2).
            /// </summary>
            FireWillEmpowerNextAADamage = FiringArrowIncreasesNextBasicAttackDamage,
            /// <summary>
            /// Sleipnir is value 44, the Sword pin at index 8. That gives color 8 % 5 = 3 (Tablet)
            /// and shape 8 / 5 = 1, plus the Sword offset, = 2 (Test3).
            /// </summary>
            Sleipnir = BasicAttacksAddSwiftChargesActivatedByMobilitySkills,

            /// <summary>
            /// SLASK_START and the three values after it sit at 20000 and up, well above the 0..113
            /// block, so the GainPowerIn range test never includes them. SLASK_START has no table
            /// entries and takes GetInfo's final else branch.
            /// </summary>
            SLASK_START                                                  = 20000,
            /// <summary>
            /// Shares the symbol, index 103 and description key of GetThreeRandomCardsSticky. Both
            /// therefore render as Tablet with TestLight and hardmode set, and GetInfo fills [NUM]
            /// for either.
            /// </summary>
            GetThreeRandomCardsSticky_ACTIVATED                    = 20001,
            /// <summary>
            /// GainPowerIn_DISPLAY is the single codex entry standing for all nine area pins.
            /// SortedPinEntries lists it in their place, and GetInfo points each area pin's
            /// enLibraryDisplay at it. Because 20002 lies outside 82..90, it gets no [NEXT] value
            /// and uses its own description key.
            /// </summary>
            GainPowerIn_DISPLAY                                    = 20002,
            /// <summary>
            /// Shares index 101 and its description key with GainSkillPointsAndTalentOrbsSticky.
            /// The two results differ only in the PinType stored on the PinInfo.
            /// </summary>
            GainSkillPointsAndTalentOrbsSticky_ACTIVATED           = 20003,

        };

        /// <summary>
        /// The Pin order in the codex screen
        /// </summary>
        public static List<PinType> SortedPinEntries = new List<PinType>()
        {
            PinType.SpellsAndSkillsShootArrows,
            PinType.ArrowsCastIceNovaOnHit,
            PinType.ArrowsCastMeteorOnHit,
            PinType.ArrowsCastSpiritSlashOnHit,
            PinType.GetXArrowsEveryRoom,
            PinType.FiringArrowIncreasesNextBasicAttackDamage,
            PinType.ArrowsFillReapersBladeQuickly,
            PinType.FirstSpellEachRoomGuaranteedCrit,
            PinType.EveryFifthSpellDealsExtraDamage,
            PinType.EveryThirdSpellIsGuaranteedCrit,
            PinType.CastingSpellIncreaseASPDAndCSPD,
            PinType.SummonFireBallFae,
            PinType.RandomEnemyStartsWithDeathMark,
            PinType.FreeShadowClone,
            PinType.BasicAttacksCreateSpiritSlashesEveryXHits,
            PinType.BasicAttacksAddArcheryCharges,
            PinType.BasicAttacksAndWandProjectilesAddSpellCharges,
            PinType.FirstPGEachRoomRaisesMaxHP,
            PinType.PGCastsDeathMark,
            PinType.CritSpawnsLightningConduit,
            PinType.AllWeaponsFireWandProjectiles,
            PinType.IncreaseCritDMGPerBasicAttackForRestOfRoom,
            PinType.IncreaseASPDPerBasicAttackForRestOfRoom,
            PinType.SRankHeal,
            PinType.PriestessFan_Far,
            PinType.PriestessFan_Close,
            PinType.RandomEnemyStartsWithStasis,
            PinType.IceNovaAtShieldBreak,
            PinType.ShieldRecoversTwiceAsFast,
            PinType.GrowthBadge_ATK,
            PinType.GrowthBadge_MATK,
            PinType.GrowthBadge_MaxHP,
            PinType.GrowthBadge_MaxEP,
            PinType.EPBlockIsHalved,
            PinType.SpellCostAndDamageDoubled,
            PinType.BasicAttacksAddWindupChargesThatDetonate,
            PinType.SupportBuffsHasDoubledDuration,
            PinType.PotionEffectsHaveDoubledDuration,
            PinType.ShieldDamageGiveKineticCharges,
            PinType.GoldEqualsMATKATKBonus,
            PinType.GoldEqualsASPDCSPDBonus,
            PinType.BombOnBlinkAway,
            PinType.FrostNovaOnBlinkArrive,
            PinType.BasicAttacksAddSwiftChargesActivatedByMobilitySkills,
            PinType.DrinkingAPotionGrantsLightningConduits,
            PinType.CastingSpellOnFullEPDealExtraDamage,
            PinType.BarrierOnCriticalHP,
            PinType.FullBuffedOnCriticalHP,
            PinType.HyperElites,
            PinType.ElitesSpawnAlreadyDamaged,
            PinType.ElitesIncreaseATKMATKPermanentlyButAlsoStronger,
            PinType.KillingAnEnemyCastsReapersBladeOnAnother,
            PinType.RandomEnhancementBuffEveryBattleRoom,
            PinType.AllEnhancementBuffsOnEnteringBossRoom,
            PinType.GainLotsOfGoldSticky,
            PinType.GainHPAndHealSticky,
            PinType.GainSkillPointsAndTalentOrbsSticky,
            PinType.ExplodeAtCriticalHPAndBreakPinSticky,
            PinType.FullHealAtCriticalHPAndVanishPinSticky,
            PinType.IncreasedCritDMG,
            PinType.StandInCirclesToGainGuaranteedCrit,
            PinType.WandProjectilesCountAsMeleeAttacks,
            PinType.ManyWandProjectilesInRowCauseDeathMark,
            PinType.WandProjectilesEmpowered,
            PinType.SpellCastInPerfectStanceCostsHalfEP,
            PinType.PerfectGuardIncreasesATKAndMATKForRestOfRoom,
            PinType.ShieldTakesReducedDamageAndNoDamageOnPerfectGuard,
            PinType.PinInsteadOfHealthAtNewFloor,
            PinType.FaeThatDuplicatesWandProjectiles,
            PinType.UnChargedSpellsCostLessEP,
            PinType.ArrowsDeathMarkFullHPEnemies,
            PinType.EveryOtherSpellIncreasedOtherDecreasedDamage,
            PinType.ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell,
            PinType.SpellsInstaChargeSilverButCantGetToGold,
            PinType.StartEveryRoomWithFullFocusCharge,
            PinType.CritsRestoreEP,
            PinType.OverChargeSpellsOnMax,
            PinType.TrailOfFireBehindPlayer,
            PinType.DeathMarkTriggerSpawnsLightningConduit_ExecuteSpawnsMore,
            PinType.GainPowerIn_DISPLAY,
            PinType.ShieldBlocksInAllDirections,
            PinType.DrinkingPotionGuaranteesCritNextSpell,
            PinType.DrinkingPotionSpawnsArrows,
            PinType.PotionsRechargeFaster,
            PinType.RefillAPotionAtStartEveryRoom,
            PinType.CirclesAppear_GivesFocus,
            PinType.CirclesAppear_RepairsShield,
            PinType.CirclesAppear_IncreasedDamageForEverySuccessive,
            PinType.GetThreeRandomCardsSticky,
            PinType.ShieldBreakStasisEnemies,
            PinType.DecoyChicken,
            PinType.MoreDamageWhileFocused,
            PinType.MoreASPDCSPDWhileFocused,
            PinType.MoreMaxEPButNoNaturalRecharge,
            PinType.PotionDrinkFreezesClosestEnemy,
            PinType.DoubleLoods_LoodsHaveMoreHealth,
            PinType.CastingSpellDoublesNextBasicAttackDamage,
            PinType.VoodooDoll,
            PinType.ThreeRedSmashBallsAutoSpawn,
            PinType.ExtraCloud,
        };
        

        /// <summary>
        /// Public, so outside code can read it or reset it. Setting it back to false makes the next
        /// GetInfo call re-run the whole table fill. The dictionary indexer assignments simply
        /// overwrite, but each rerun appends the two broken pins to lenBroken again, which the
        /// Contains test tolerates.
        /// </summary>
        public static bool bInited = false;

        /// <summary>
        /// Maps a pin to one of Bow, Sword, Star, Shield, UpArrow, Potion or Exclamation. GetInfo
        /// passes this string to PinInfo and also uses it to offset the texture index, so changing
        /// a pin's symbol changes its texture too.
        /// </summary>
        private static Dictionary<PinType, string> densSymbol = new Dictionary<PinType, string>();
        /// <summary>
        /// Holds a per-symbol index. Values below 100 are numbered from 0 within each symbol group
        /// and split into color (index % 5) and shape (index / 5). Values of 100 or more mark
        /// hardmode pins. GetInfo reads this table with the indexer, so every pin with a
        /// description key needs an entry here or the lookup throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<PinType, int> deniColorShapeCombos = new Dictionary<PinType, int>();
        /// <summary>
        /// Maps a pin to the key passed to CAS.GetLibraryText under the "Pins" category. It is the
        /// only table GetInfo checks with ContainsKey, so it alone decides whether a pin takes the
        /// table-driven path. The symbol and index tables are then read unconditionally.
        /// </summary>
        private static Dictionary<PinType, string> densDescs = new Dictionary<PinType, string>();
        /// <summary>
        /// Lists the pins whose PinInfo gets its broken flag set. GetInfo tests membership with a
        /// linear Contains on every call.
        /// </summary>
        private static List<PinType> lenBroken = new List<PinType>();

        // Retrieve codex data about a given pin
        public static PinInfo GetInfo(PinType enType)
        {
            // data holders
            string sTitle = "";
            // Ends up holding the library key, not the final text. The text is fetched with this
            // key and its placeholders are filled further down.
            string sDesc = "";
            string sSymbol = "";
            // Receives one of five names chosen from the color part of the index, or a fixed name
            // in the override branches.
            string sColorShape = "";
            // Gets Test1 to Test5 from the shape part of the index, or TestLight for hardmode
            // pins.
            string sTex = "";
            // Stays false unless the pin's index in deniColorShapeCombos is 100 or more.
            bool bHardmode = false;

            // for converting [XXX] style text inserts
            Dictionary<string, string> entries = new Dictionary<string, string>();

            // init
            if (bInited == false)
            {
                // The flag is set before the tables are filled, and everything below fills in this
                // single pass. The private tables are written only inside this block and only read
                // afterwards.
                bInited = true;

                // arrow pin symbols
                densSymbol[PinType.SpellsAndSkillsShootArrows]                = "Bow";
                // Within a group, every pin gets the same symbol string. Apart from being passed
                // on, that string is what GetInfo branches on to shift the texture.
                densSymbol[PinType.ArrowsCastIceNovaOnHit]                    = "Bow";
                densSymbol[PinType.ArrowsCastMeteorOnHit]                     = "Bow";
                densSymbol[PinType.ArrowsCastSpiritSlashOnHit]                = "Bow";
                densSymbol[PinType.GetXArrowsEveryRoom]                       = "Bow";
                densSymbol[PinType.FiringArrowIncreasesNextBasicAttackDamage] = "Bow";
                densSymbol[PinType.ArrowsFillReapersBladeQuickly]             = "Bow";
                densSymbol[PinType.ArrowsDeathMarkFullHPEnemies]              = "Bow";

                // The eight Bow pins take indices 0 to 7 with no shape offset. For example,
                // ArrowsDeathMarkFullHPEnemies at 7 gets color 7 % 5 = 2 (Plus) and shape 7 / 5 =
                // 1 (Test2).
                deniColorShapeCombos[PinType.SpellsAndSkillsShootArrows]                = 0;
                deniColorShapeCombos[PinType.ArrowsCastIceNovaOnHit]                    = 1;
                deniColorShapeCombos[PinType.ArrowsCastMeteorOnHit]                     = 2;
                deniColorShapeCombos[PinType.ArrowsCastSpiritSlashOnHit]                = 3;
                deniColorShapeCombos[PinType.GetXArrowsEveryRoom]                       = 4;
                deniColorShapeCombos[PinType.FiringArrowIncreasesNextBasicAttackDamage] = 5;
                deniColorShapeCombos[PinType.ArrowsFillReapersBladeQuickly]             = 6;
                deniColorShapeCombos[PinType.ArrowsDeathMarkFullHPEnemies]              = 7;

                // Each description key carries a numeric prefix that is part of the key itself.
                // GetInfo passes keys unchanged to CAS.GetLibraryText, so a renamed key here must
                // match a key in the text library.
                densDescs[PinType.SpellsAndSkillsShootArrows]                = "01_SkillsShootsArrows";
                densDescs[PinType.ArrowsCastIceNovaOnHit]                    = "02_ArrowsCastIceNova";
                densDescs[PinType.ArrowsCastMeteorOnHit]                     = "03_ArrowsCastMeteor";
                densDescs[PinType.ArrowsCastSpiritSlashOnHit]                = "04_ArrowsCastSpiritSlash";
                densDescs[PinType.GetXArrowsEveryRoom]                       = "05_BonusArrowsEveryRoom";
                densDescs[PinType.FiringArrowIncreasesNextBasicAttackDamage] = "06_ArrowsEmpowerBasicAttacks";
                densDescs[PinType.ArrowsFillReapersBladeQuickly]             = "07_ArrowsFillReapersBlade";
                densDescs[PinType.ArrowsDeathMarkFullHPEnemies]              = "08_ArrowsCastReapersBladeOnFullHPTargets";

                // Sword basic attack pins
                densSymbol[PinType.BasicAttacksCreateSpiritSlashesEveryXHits]  = "Sword";
                densSymbol[PinType.BasicAttacksAddArcheryCharges]              = "Sword";
                densSymbol[PinType.BasicAttacksAndWandProjectilesAddSpellCharges] = "Sword";
                densSymbol[PinType.AllWeaponsFireWandProjectiles]              = "Sword";
                densSymbol[PinType.IncreaseCritDMGPerBasicAttackForRestOfRoom] = "Sword";
                densSymbol[PinType.IncreaseASPDPerBasicAttackForRestOfRoom]    = "Sword";
                densSymbol[PinType.BasicAttacksAddWindupChargesThatDetonate]   = "Sword";
                densSymbol[PinType.FreeShadowClone]                            = "Sword";
                densSymbol[PinType.BasicAttacksAddSwiftChargesActivatedByMobilitySkills] = "Sword";
                densSymbol[PinType.CastingSpellDoublesNextBasicAttackDamage]   = "Sword";

                // Sword indices run 0 to 9, each shifted one texture.
                // BasicAttacksCreateSpiritSlashesEveryXHits at 0 gives Circle with Test2.
                // CastingSpellDoublesNextBasicAttackDamage at 9 gives color 4 (Diamond) and shape
                // 1 + 1 = 2 (Test3).
                deniColorShapeCombos[PinType.BasicAttacksCreateSpiritSlashesEveryXHits]    = 0;
                deniColorShapeCombos[PinType.BasicAttacksAddArcheryCharges]                = 1;
                deniColorShapeCombos[PinType.BasicAttacksAndWandProjectilesAddSpellCharges] = 2;
                deniColorShapeCombos[PinType.AllWeaponsFireWandProjectiles]                = 3;
                deniColorShapeCombos[PinType.IncreaseCritDMGPerBasicAttackForRestOfRoom]   = 4;
                deniColorShapeCombos[PinType.IncreaseASPDPerBasicAttackForRestOfRoom]      = 5;
                deniColorShapeCombos[PinType.BasicAttacksAddWindupChargesThatDetonate]     = 6;
                deniColorShapeCombos[PinType.FreeShadowClone]                              = 7;
                deniColorShapeCombos[PinType.BasicAttacksAddSwiftChargesActivatedByMobilitySkills]   = 8;
                deniColorShapeCombos[PinType.CastingSpellDoublesNextBasicAttackDamage]     = 9;

                // This pin and BasicAttacksAndWandProjectilesAddSpellCharges are among those whose
                // text gets [NUM] or [PWR] filled later from SpellVariable.
                densDescs[PinType.BasicAttacksCreateSpiritSlashesEveryXHits]    = "09_BasicAttacksCastSpiritSlash";
                densDescs[PinType.BasicAttacksAddArcheryCharges]                = "10_BasicAttacksAddsArcheryCharges";
                densDescs[PinType.BasicAttacksAndWandProjectilesAddSpellCharges] = "11_BasicAttacksIncreaseSpellDamage";
                densDescs[PinType.AllWeaponsFireWandProjectiles]                = "12_AllWeaponsFireWandProjectiles";
                densDescs[PinType.IncreaseCritDMGPerBasicAttackForRestOfRoom]   = "13_BasicAttacksIncreaseCritDMG";
                densDescs[PinType.IncreaseASPDPerBasicAttackForRestOfRoom]      = "14_BasicAttacksIncreaseASPD";
                densDescs[PinType.BasicAttacksAddWindupChargesThatDetonate]     = "15_BasicAttacksChargesAttackWithShield";
                densDescs[PinType.FreeShadowClone]                              = "16_FreeShadowClone";
                densDescs[PinType.BasicAttacksAddSwiftChargesActivatedByMobilitySkills]   = "17_BasicAttackAddsSwiftCharges";
                densDescs[PinType.CastingSpellDoublesNextBasicAttackDamage]   = "18_CastingSkillBuffsNextAttack";

                // Skill pins
                densSymbol[PinType.FirstSpellEachRoomGuaranteedCrit]     = "Star";
                // Star is the largest group at 24 pins. Its indices run up to 23, so its shape
                // values reach 4 before the offset is added.
                densSymbol[PinType.EveryFifthSpellDealsExtraDamage]      = "Star";
                densSymbol[PinType.EveryThirdSpellIsGuaranteedCrit]      = "Star";
                densSymbol[PinType.CastingSpellIncreaseASPDAndCSPD]      = "Star";
                densSymbol[PinType.EPBlockIsHalved]                      = "Star";
                densSymbol[PinType.SpellCostAndDamageDoubled]            = "Star";
                densSymbol[PinType.SupportBuffsHasDoubledDuration]       = "Star";
                densSymbol[PinType.BombOnBlinkAway]                      = "Star";
                densSymbol[PinType.FrostNovaOnBlinkArrive]               = "Star";
                densSymbol[PinType.CastingSpellOnFullEPDealExtraDamage]  = "Star";
                densSymbol[PinType.KillingAnEnemyCastsReapersBladeOnAnother] = "Star";
                densSymbol[PinType.WandProjectilesCountAsMeleeAttacks]   = "Star";
                densSymbol[PinType.ManyWandProjectilesInRowCauseDeathMark] = "Star";
                densSymbol[PinType.WandProjectilesEmpowered]             = "Star";
                densSymbol[PinType.EveryOtherSpellIncreasedOtherDecreasedDamage] = "Star";
                densSymbol[PinType.ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell] = "Star";
                densSymbol[PinType.SpellsInstaChargeSilverButCantGetToGold] = "Star";
                densSymbol[PinType.UnChargedSpellsCostLessEP]            = "Star";
                densSymbol[PinType.StartEveryRoomWithFullFocusCharge]    = "Star";
                densSymbol[PinType.OverChargeSpellsOnMax]                = "Star";
                densSymbol[PinType.MoreDamageWhileFocused]               = "Star";
                densSymbol[PinType.MoreASPDCSPDWhileFocused]             = "Star";
                densSymbol[PinType.MoreMaxEPButNoNaturalRecharge]        = "Star";
                densSymbol[PinType.ThreeRedSmashBallsAutoSpawn]          = "Star";

                // Star adds 2 to the shape before wrapping by 5. ThreeRedSmashBallsAutoSpawn at 23
                // has color 23 % 5 = 3 (Tablet) and shape 23 / 5 = 4, then 4 + 2 = 6 and 6 % 5 = 1
                // (Test2). ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell at 15 wraps as well:
                // shape 3 + 2 = 5, 5 % 5 = 0 (Test1), with color 0 (Circle).
                deniColorShapeCombos[PinType.FirstSpellEachRoomGuaranteedCrit]     = 0;
                deniColorShapeCombos[PinType.EveryFifthSpellDealsExtraDamage]      = 1;
                deniColorShapeCombos[PinType.EveryThirdSpellIsGuaranteedCrit]      = 2;
                deniColorShapeCombos[PinType.CastingSpellIncreaseASPDAndCSPD]      = 3;
                deniColorShapeCombos[PinType.EPBlockIsHalved]                      = 4;
                deniColorShapeCombos[PinType.SpellCostAndDamageDoubled]            = 5;
                deniColorShapeCombos[PinType.SupportBuffsHasDoubledDuration]       = 6;
                deniColorShapeCombos[PinType.BombOnBlinkAway]                      = 7;
                deniColorShapeCombos[PinType.FrostNovaOnBlinkArrive]               = 8;
                deniColorShapeCombos[PinType.CastingSpellOnFullEPDealExtraDamage]  = 9;
                deniColorShapeCombos[PinType.KillingAnEnemyCastsReapersBladeOnAnother] = 10;
                deniColorShapeCombos[PinType.WandProjectilesCountAsMeleeAttacks]   = 11;
                deniColorShapeCombos[PinType.ManyWandProjectilesInRowCauseDeathMark] = 12;
                deniColorShapeCombos[PinType.WandProjectilesEmpowered]             = 13;
                deniColorShapeCombos[PinType.EveryOtherSpellIncreasedOtherDecreasedDamage] = 14;
                deniColorShapeCombos[PinType.ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell] = 15;
                deniColorShapeCombos[PinType.SpellsInstaChargeSilverButCantGetToGold] = 16;
                deniColorShapeCombos[PinType.UnChargedSpellsCostLessEP]            = 17;
                deniColorShapeCombos[PinType.StartEveryRoomWithFullFocusCharge]    = 18;
                deniColorShapeCombos[PinType.OverChargeSpellsOnMax]                = 19;
                deniColorShapeCombos[PinType.MoreDamageWhileFocused]               = 20;
                deniColorShapeCombos[PinType.MoreASPDCSPDWhileFocused]             = 21;
                deniColorShapeCombos[PinType.MoreMaxEPButNoNaturalRecharge]        = 22;
                deniColorShapeCombos[PinType.ThreeRedSmashBallsAutoSpawn]          = 23;

                // The Star keys are numbered 19 to 42 in the same order as the Star combo indices
                // above. Each pin is still tied to its key only through the dictionary.
                densDescs[PinType.FirstSpellEachRoomGuaranteedCrit]    = "19_FirstSkillEachRoomIsACrit";
                // EveryFifthSpellDealsExtraDamage is the one pin that gets two placeholders
                // filled, [NUM] and [DMG].
                densDescs[PinType.EveryFifthSpellDealsExtraDamage]     = "20_EveryXSkillDealsBonusDamage";
                densDescs[PinType.EveryThirdSpellIsGuaranteedCrit]     = "21_EveryXSkillGuaranteedCrit";
                densDescs[PinType.CastingSpellIncreaseASPDAndCSPD]     = "22_UsingSkillsBuffsASPD";
                densDescs[PinType.EPBlockIsHalved]                     = "23_EPReserveSkillsCostLess";
                densDescs[PinType.SpellCostAndDamageDoubled]           = "24_SpellCostsAndSpellDamageDoubled";
                densDescs[PinType.SupportBuffsHasDoubledDuration]      = "25_UtilityBuffsHaveDoubleDuration";
                densDescs[PinType.BombOnBlinkAway]                     = "26_BombOnBlinkAway";
                densDescs[PinType.FrostNovaOnBlinkArrive]              = "27_BombOnBlinkAway";
                densDescs[PinType.CastingSpellOnFullEPDealExtraDamage] = "28_SkillsOnFullEPDealBonusDamage";
                densDescs[PinType.KillingAnEnemyCastsReapersBladeOnAnother] = "29_KillingAnEnemyCastsReapersBlade";
                densDescs[PinType.WandProjectilesCountAsMeleeAttacks]  = "30_WandProjectilesCountAsMeleeHits";
                densDescs[PinType.ManyWandProjectilesInRowCauseDeathMark] = "31_WandProjectilesCastReapersBlade";
                densDescs[PinType.WandProjectilesEmpowered]            = "32_WandProjectilesImproved";
                densDescs[PinType.EveryOtherSpellIncreasedOtherDecreasedDamage] = "33_EveryOtherSpellIncreaseOrDecreasedDamage";
                densDescs[PinType.ForEveryUniqueSpellInRowIncreaseDamageOfNextSpell] = "34_EveryUniqueSkillIncreasesDamage";
                densDescs[PinType.SpellsInstaChargeSilverButCantGetToGold]     = "35_SpellsInstaChargeSilverButCantGetToGold";
                densDescs[PinType.UnChargedSpellsCostLessEP]     = "36_UnchargedSkillsUseLessEP";
                densDescs[PinType.StartEveryRoomWithFullFocusCharge]     = "37_BeginEveryRoomFocused";
                densDescs[PinType.OverChargeSpellsOnMax]     = "38_OverChargeSpells";
                densDescs[PinType.MoreDamageWhileFocused]     = "39_DamageGainWhileFocused";
                densDescs[PinType.MoreASPDCSPDWhileFocused]     = "40_ASPDGainWhileFocused";
                // The [EP] figure in this pin's text comes from a SpellVariable handle at call
                // time, not from anything stored in this file.
                densDescs[PinType.MoreMaxEPButNoNaturalRecharge]     = "41_GainMaxEPButNoRecharge";
                densDescs[PinType.ThreeRedSmashBallsAutoSpawn]     = "42_SpawnRedSmashBalls";

                // Shield pins
                densSymbol[PinType.FirstPGEachRoomRaisesMaxHP]          = "Shield";
                // Shield pins, like Bow, get no shape offset.
                densSymbol[PinType.PGCastsDeathMark]                    = "Shield";
                densSymbol[PinType.IceNovaAtShieldBreak]                = "Shield";
                densSymbol[PinType.ShieldRecoversTwiceAsFast]           = "Shield";
                densSymbol[PinType.ShieldDamageGiveKineticCharges]      = "Shield";
                densSymbol[PinType.SpellCastInPerfectStanceCostsHalfEP] = "Shield";
                densSymbol[PinType.ShieldTakesReducedDamageAndNoDamageOnPerfectGuard] = "Shield";
                densSymbol[PinType.PerfectGuardIncreasesATKAndMATKForRestOfRoom] = "Shield";
                densSymbol[PinType.ShieldBlocksInAllDirections]         = "Shield";
                densSymbol[PinType.CirclesAppear_RepairsShield]         = "Shield";
                densSymbol[PinType.ShieldBreakStasisEnemies]            = "Shield";

                // Bow, Shield, UpArrow and Potion all have a zero offset, so equal indices in
                // those groups get equal color and texture and differ only by symbol. For example,
                // FirstPGEachRoomRaisesMaxHP and SpellsAndSkillsShootArrows are both index 0,
                // giving Circle and Test1. ShieldBreakStasisEnemies at 10 gives color 0 (Circle)
                // and shape 2 (Test3).
                deniColorShapeCombos[PinType.FirstPGEachRoomRaisesMaxHP]         = 0;
                deniColorShapeCombos[PinType.PGCastsDeathMark]                   = 1;
                deniColorShapeCombos[PinType.IceNovaAtShieldBreak]               = 2;
                deniColorShapeCombos[PinType.ShieldRecoversTwiceAsFast]          = 3;
                deniColorShapeCombos[PinType.ShieldDamageGiveKineticCharges]     = 4;
                deniColorShapeCombos[PinType.SpellCastInPerfectStanceCostsHalfEP] = 5;
                deniColorShapeCombos[PinType.ShieldTakesReducedDamageAndNoDamageOnPerfectGuard] = 6;
                deniColorShapeCombos[PinType.PerfectGuardIncreasesATKAndMATKForRestOfRoom] = 7;
                deniColorShapeCombos[PinType.ShieldBlocksInAllDirections]        = 8;
                deniColorShapeCombos[PinType.CirclesAppear_RepairsShield]        = 9;
                deniColorShapeCombos[PinType.ShieldBreakStasisEnemies]           = 10;

                // The text behind 53_ShieldBreakCastsStasis is later given [NUM] from the
                // number-of-enemies handle for this pin.
                densDescs[PinType.FirstPGEachRoomRaisesMaxHP]          = "43_PGIncreasesMaxHP";
                densDescs[PinType.PGCastsDeathMark]                    = "44_PGCastsReapersBlade";
                densDescs[PinType.IceNovaAtShieldBreak]                = "45_IceNovaOnShieldBreak";
                densDescs[PinType.ShieldRecoversTwiceAsFast]           = "46_FasterShieldRecharge";
                densDescs[PinType.ShieldDamageGiveKineticCharges]      = "47_ShieldDamageChargesUnleashedOnBreak";
                densDescs[PinType.SpellCastInPerfectStanceCostsHalfEP] = "48_SpellsAfterPerfectGuardsReduceEPCost";
                densDescs[PinType.ShieldTakesReducedDamageAndNoDamageOnPerfectGuard] = "49_BetterShields";
                densDescs[PinType.PerfectGuardIncreasesATKAndMATKForRestOfRoom] = "50_PGRaisesDamageForRoom";
                densDescs[PinType.ShieldBlocksInAllDirections] = "51_ShieldBlocksAllAround";
                densDescs[PinType.CirclesAppear_RepairsShield]   = "52_ShieldBreakRepairCircle";
                densDescs[PinType.ShieldBreakStasisEnemies]   = "53_ShieldBreakCastsStasis";
                

                // MULTI RISE pins
                densSymbol[PinType.GrowthBadge_ATK]           = "UpArrow";
                // UpArrow mixes ordinary pins at indices 0 to 9 with hardmode ones at 100 to 103.
                // Pins sharing an index there show identical color and texture.
                densSymbol[PinType.GrowthBadge_MATK]          = "UpArrow";
                densSymbol[PinType.GrowthBadge_MaxHP]         = "UpArrow";
                densSymbol[PinType.GrowthBadge_MaxEP]         = "UpArrow";
                densSymbol[PinType.GoldEqualsASPDCSPDBonus]   = "UpArrow";
                densSymbol[PinType.GoldEqualsMATKATKBonus]    = "UpArrow";
                densSymbol[PinType.ElitesIncreaseATKMATKPermanentlyButAlsoStronger] = "UpArrow";
                densSymbol[PinType.RandomEnhancementBuffEveryBattleRoom] = "UpArrow";
                densSymbol[PinType.AllEnhancementBuffsOnEnteringBossRoom] = "UpArrow";
                densSymbol[PinType.IncreasedCritDMG]                      = "UpArrow";
                densSymbol[PinType.GainHPAndHealSticky]                   = "UpArrow";
                densSymbol[PinType.GainSkillPointsAndTalentOrbsSticky]        = "UpArrow";
                densSymbol[PinType.GainSkillPointsAndTalentOrbsSticky_ACTIVATED]        = "UpArrow";
                densSymbol[PinType.GainPowerIn_EvergrindFields]  = "UpArrow";
                densSymbol[PinType.GainPowerIn_PumpkinWoods]     = "UpArrow";
                densSymbol[PinType.GainPowerIn_FlyingFortress]   = "UpArrow";
                densSymbol[PinType.GainPowerIn_Seasonne]         = "UpArrow";
                densSymbol[PinType.GainPowerIn_SeasonTemple]     = "UpArrow";
                densSymbol[PinType.GainPowerIn_MtBloom]          = "UpArrow";
                densSymbol[PinType.GainPowerIn_TaiMing]          = "UpArrow";
                densSymbol[PinType.GainPowerIn_Desert]           = "UpArrow";
                densSymbol[PinType.GainPowerIn_LostShip]         = "UpArrow";
                densSymbol[PinType.GainPowerIn_DISPLAY]          = "UpArrow";
                densSymbol[PinType.GetThreeRandomCardsSticky]             = "UpArrow";
                densSymbol[PinType.GetThreeRandomCardsSticky_ACTIVATED]   = "UpArrow";


                // Indices of 100 or more still go through the color formula: 100 % 5 = 0 (Circle),
                // 101 Square, 102 Plus, 103 Tablet. Their shape result is then overwritten by
                // TestLight, and bHardmode is set.
                deniColorShapeCombos[PinType.GrowthBadge_ATK]           = 0;
                deniColorShapeCombos[PinType.GrowthBadge_MATK]          = 1;
                deniColorShapeCombos[PinType.GrowthBadge_MaxHP]         = 2;
                deniColorShapeCombos[PinType.GrowthBadge_MaxEP]         = 3;
                deniColorShapeCombos[PinType.GoldEqualsASPDCSPDBonus]   = 4;
                deniColorShapeCombos[PinType.GoldEqualsMATKATKBonus]    = 5;
                deniColorShapeCombos[PinType.ElitesIncreaseATKMATKPermanentlyButAlsoStronger] = 6;
                deniColorShapeCombos[PinType.RandomEnhancementBuffEveryBattleRoom] = 7;
                deniColorShapeCombos[PinType.AllEnhancementBuffsOnEnteringBossRoom] = 8;
                deniColorShapeCombos[PinType.IncreasedCritDMG]                     = 9;
                // GainHPAndHealSticky here and GainLotsOfGoldSticky in the Exclamation group are
                // both index 100. Both get Circle with TestLight and differ only by symbol.
                deniColorShapeCombos[PinType.GainHPAndHealSticky]                          = 100;
                deniColorShapeCombos[PinType.GainSkillPointsAndTalentOrbsSticky]           = 101;
                deniColorShapeCombos[PinType.GainSkillPointsAndTalentOrbsSticky_ACTIVATED] = 101;
                // All nine area pins and GainPowerIn_DISPLAY share 102, giving Plus and TestLight.
                // They look alike apart from the [NEXT] area name placed in the area pins' text.
                deniColorShapeCombos[PinType.GainPowerIn_EvergrindFields]                  = 102;
                deniColorShapeCombos[PinType.GainPowerIn_PumpkinWoods]                     = 102;
                deniColorShapeCombos[PinType.GainPowerIn_FlyingFortress]                   = 102;
                deniColorShapeCombos[PinType.GainPowerIn_Seasonne]                         = 102;
                deniColorShapeCombos[PinType.GainPowerIn_SeasonTemple]                     = 102;
                deniColorShapeCombos[PinType.GainPowerIn_MtBloom]                          = 102;
                deniColorShapeCombos[PinType.GainPowerIn_TaiMing]                          = 102;
                deniColorShapeCombos[PinType.GainPowerIn_Desert]                           = 102;
                deniColorShapeCombos[PinType.GainPowerIn_LostShip]                         = 102;
                deniColorShapeCombos[PinType.GainPowerIn_DISPLAY]                          = 102;
                deniColorShapeCombos[PinType.GetThreeRandomCardsSticky]                    = 103;
                deniColorShapeCombos[PinType.GetThreeRandomCardsSticky_ACTIVATED]          = 103;

                densDescs[PinType.GrowthBadge_ATK]            = "54_GrowthBadgeATK";
                densDescs[PinType.GrowthBadge_MATK]           = "55_GrowthBadgeMATK";
                densDescs[PinType.GrowthBadge_MaxHP]          = "56_GrowthBadgeMaxHP";
                densDescs[PinType.GrowthBadge_MaxEP]          = "57_GrowthBadgeMaxEP";
                densDescs[PinType.GoldEqualsASPDCSPDBonus]    = "58_GainASPDFromGold";
                densDescs[PinType.GoldEqualsMATKATKBonus]     = "59_GainATKFromGold";
                densDescs[PinType.ElitesIncreaseATKMATKPermanentlyButAlsoStronger] = "60_GainPowerFromElites";
                densDescs[PinType.RandomEnhancementBuffEveryBattleRoom] = "61_GainRandomBuffEveryRoom";
                densDescs[PinType.AllEnhancementBuffsOnEnteringBossRoom] = "62_GainAllBuffsWhenEncounteringABoss";
                densDescs[PinType.IncreasedCritDMG]                      = "63_CritDMGIncreasedALot";
                densDescs[PinType.GainHPAndHealSticky]                  = "64_GainMaxHPAndHeal";
                densDescs[PinType.GainSkillPointsAndTalentOrbsSticky]   = "65_GainSkillAndTalentPoints";
                densDescs[PinType.GainSkillPointsAndTalentOrbsSticky_ACTIVATED]   = "65_GainSkillAndTalentPoints";
                // All nine area pins use one description key. The area-specific part comes only
                // from the [NEXT] substitution GetInfo performs for values 82 to 90.
                densDescs[PinType.GainPowerIn_EvergrindFields] = "66_StrongerNextFloor";
                densDescs[PinType.GainPowerIn_PumpkinWoods] = "66_StrongerNextFloor";
                densDescs[PinType.GainPowerIn_FlyingFortress] = "66_StrongerNextFloor";
                densDescs[PinType.GainPowerIn_Seasonne] = "66_StrongerNextFloor";
                densDescs[PinType.GainPowerIn_SeasonTemple] = "66_StrongerNextFloor";
                densDescs[PinType.GainPowerIn_MtBloom] = "66_StrongerNextFloor";
                densDescs[PinType.GainPowerIn_TaiMing] = "66_StrongerNextFloor";
                densDescs[PinType.GainPowerIn_Desert] = "66_StrongerNextFloor";
                densDescs[PinType.GainPowerIn_LostShip] = "66_StrongerNextFloor";
                // The display entry has its own key. Since 20002 lies outside the range test, it
                // gets no [NEXT] substitution.
                densDescs[PinType.GainPowerIn_DISPLAY] = "66_StrongerNextFloor_CollectionDisplay";
                densDescs[PinType.GetThreeRandomCardsSticky]            = "67_GainCards";
                densDescs[PinType.GetThreeRandomCardsSticky_ACTIVATED]  = "67_GainCards";

                // The seven Potion pins use indices 0 to 6 with no shape offset.
                densSymbol[PinType.PotionEffectsHaveDoubledDuration] = "Potion";
                densSymbol[PinType.DrinkingAPotionGrantsLightningConduits] = "Potion";
                densSymbol[PinType.DrinkingPotionGuaranteesCritNextSpell] = "Potion";
                densSymbol[PinType.DrinkingPotionSpawnsArrows] = "Potion";
                densSymbol[PinType.PotionsRechargeFaster] = "Potion";
                densSymbol[PinType.RefillAPotionAtStartEveryRoom] = "Potion";
                densSymbol[PinType.PotionDrinkFreezesClosestEnemy] = "Potion";

                // PotionDrinkFreezesClosestEnemy at 6 gives color 6 % 5 = 1 (Square) and shape 6 /
                // 5 = 1 (Test2).
                deniColorShapeCombos[PinType.PotionEffectsHaveDoubledDuration] = 0;
                deniColorShapeCombos[PinType.DrinkingAPotionGrantsLightningConduits] = 1;
                deniColorShapeCombos[PinType.DrinkingPotionGuaranteesCritNextSpell] = 2;
                deniColorShapeCombos[PinType.DrinkingPotionSpawnsArrows] = 3;
                deniColorShapeCombos[PinType.PotionsRechargeFaster] = 4;
                deniColorShapeCombos[PinType.RefillAPotionAtStartEveryRoom] = 5;
                deniColorShapeCombos[PinType.PotionDrinkFreezesClosestEnemy] = 6;

                // The Potion keys are numbered 68 to 74 but not in the order of the combo indices
                // above. Each pin is bound to its key by dictionary key, so the order of these
                // assignments does not matter.
                densDescs[PinType.PotionEffectsHaveDoubledDuration]     = "68_PotionsLastTwiceAsLong";
                densDescs[PinType.DrinkingAPotionGrantsLightningConduits] = "69_PotionsSpawnThunderOrbs";
                densDescs[PinType.RefillAPotionAtStartEveryRoom] = "70_PotionRefilledUponEnteringRoom";
                densDescs[PinType.PotionsRechargeFaster] = "71_PotionsRechargeQuicker";
                densDescs[PinType.DrinkingPotionSpawnsArrows] = "72_PotionsCreateArrows";
                densDescs[PinType.DrinkingPotionGuaranteesCritNextSpell] = "73_PotionsGuaranteesCrit";
                densDescs[PinType.PotionDrinkFreezesClosestEnemy] = "74_PotionsFreezeClosestEnemy";

                // Broken / removed
                densSymbol[PinType.SummonFireBallFae]                 = "Exclamation";
                // Exclamation pins get a shape offset of +3, the largest of any symbol.
                densSymbol[PinType.RandomEnemyStartsWithDeathMark]    = "Exclamation";
                densSymbol[PinType.CritSpawnsLightningConduit]        = "Exclamation";
                densSymbol[PinType.SRankHeal]                         = "Exclamation";
                densSymbol[PinType.PriestessFan_Far]                  = "Exclamation";
                densSymbol[PinType.PriestessFan_Close]                = "Exclamation";
                densSymbol[PinType.RandomEnemyStartsWithStasis]       = "Exclamation";
                densSymbol[PinType.PinInsteadOfHealthAtNewFloor]      = "Exclamation";
                densSymbol[PinType.FaeThatDuplicatesWandProjectiles]  = "Exclamation";
                densSymbol[PinType.BarrierOnCriticalHP]               = "Exclamation";
                densSymbol[PinType.FullBuffedOnCriticalHP]            = "Exclamation";
                densSymbol[PinType.HyperElites]                       = "Exclamation";
                densSymbol[PinType.ElitesSpawnAlreadyDamaged]         = "Exclamation";
                densSymbol[PinType.StandInCirclesToGainGuaranteedCrit] = "Exclamation";
                densSymbol[PinType.CritsRestoreEP]                    = "Exclamation";
                densSymbol[PinType.TrailOfFireBehindPlayer]           = "Exclamation";
                densSymbol[PinType.DeathMarkTriggerSpawnsLightningConduit_ExecuteSpawnsMore] = "Exclamation";
                densSymbol[PinType.CirclesAppear_IncreasedDamageForEverySuccessive] = "Exclamation";
                densSymbol[PinType.CirclesAppear_GivesFocus]          = "Exclamation";
                densSymbol[PinType.DecoyChicken]                      = "Exclamation";
                densSymbol[PinType.DoubleLoods_LoodsHaveMoreHealth]   = "Exclamation";
                densSymbol[PinType.VoodooDoll]                        = "Exclamation";
                densSymbol[PinType.ExtraCloud]                        = "Exclamation";
                densSymbol[PinType.GainLotsOfGoldSticky]              = "Exclamation";
                densSymbol[PinType.ExplodeAtCriticalHPAndBreakPinSticky] = "Exclamation";
                densSymbol[PinType.ExplodeAtCriticalHPAndBreakPinSticky_BROKEN] = "Exclamation";
                densSymbol[PinType.FullHealAtCriticalHPAndVanishPinSticky] = "Exclamation";
                densSymbol[PinType.FullHealAtCriticalHPAndBreakPinSticky_BROKEN] = "Exclamation";

                // ExtraCloud at 22 gives color 22 % 5 = 2 (Plus) and shape 22 / 5 = 4, then 4 + 3
                // = 7 and 7 % 5 = 2 (Test3). SummonFireBallFae at 0 gives Circle with shape 0 + 3
                // = 3 (Test4).
                deniColorShapeCombos[PinType.SummonFireBallFae]                  = 0;
                deniColorShapeCombos[PinType.RandomEnemyStartsWithDeathMark]     = 1;
                deniColorShapeCombos[PinType.CritSpawnsLightningConduit]         = 2;
                deniColorShapeCombos[PinType.SRankHeal]                          = 3;
                deniColorShapeCombos[PinType.PriestessFan_Far]                   = 4;
                deniColorShapeCombos[PinType.PriestessFan_Close]                 = 5;
                deniColorShapeCombos[PinType.RandomEnemyStartsWithStasis]        = 6;
                deniColorShapeCombos[PinType.PinInsteadOfHealthAtNewFloor]       = 7;
                deniColorShapeCombos[PinType.FaeThatDuplicatesWandProjectiles]   = 8;
                deniColorShapeCombos[PinType.BarrierOnCriticalHP]                = 9;
                deniColorShapeCombos[PinType.FullBuffedOnCriticalHP]             = 10;
                deniColorShapeCombos[PinType.HyperElites]                        = 11;
                deniColorShapeCombos[PinType.ElitesSpawnAlreadyDamaged]          = 12;
                deniColorShapeCombos[PinType.StandInCirclesToGainGuaranteedCrit] = 13;
                deniColorShapeCombos[PinType.CritsRestoreEP]                     = 14;
                deniColorShapeCombos[PinType.TrailOfFireBehindPlayer]            = 15;
                deniColorShapeCombos[PinType.DeathMarkTriggerSpawnsLightningConduit_ExecuteSpawnsMore] = 16;
                deniColorShapeCombos[PinType.CirclesAppear_IncreasedDamageForEverySuccessive] = 17;
                deniColorShapeCombos[PinType.CirclesAppear_GivesFocus] = 18;
                deniColorShapeCombos[PinType.DecoyChicken] = 19;
                deniColorShapeCombos[PinType.DoubleLoods_LoodsHaveMoreHealth] = 20;
                deniColorShapeCombos[PinType.VoodooDoll] = 21;
                deniColorShapeCombos[PinType.ExtraCloud] = 22;
                // The sticky Exclamation pins sit at 100 to 102. Each _BROKEN variant shares the
                // index of the pin it is paired with, and so also its color and TestLight texture.
                deniColorShapeCombos[PinType.GainLotsOfGoldSticky] = 100;
                deniColorShapeCombos[PinType.ExplodeAtCriticalHPAndBreakPinSticky] = 101;
                deniColorShapeCombos[PinType.ExplodeAtCriticalHPAndBreakPinSticky_BROKEN] = 101;
                deniColorShapeCombos[PinType.FullHealAtCriticalHPAndVanishPinSticky] = 102;
                deniColorShapeCombos[PinType.FullHealAtCriticalHPAndBreakPinSticky_BROKEN] = 102;
                

                densDescs[PinType.SummonFireBallFae]                  = "75_FireBallFae";
                densDescs[PinType.RandomEnemyStartsWithDeathMark]     = "76_EnemySpawnWithReapersBlade";
                densDescs[PinType.CritSpawnsLightningConduit]         = "77_CritsSpawnThunderOrbs";
                densDescs[PinType.SRankHeal]                          = "78_SRankHeal";
                densDescs[PinType.PriestessFan_Far]                   = "79_RotatingFanFar";
                densDescs[PinType.PriestessFan_Close]                 = "80_RotatingFanClose";
                densDescs[PinType.RandomEnemyStartsWithStasis]        = "81_EnemyStartsStasised";
                densDescs[PinType.FaeThatDuplicatesWandProjectiles]   = "82_WandProjectileFae";
                densDescs[PinType.PinInsteadOfHealthAtNewFloor]              = "83_PinNotHealth";
                densDescs[PinType.BarrierOnCriticalHP]                = "84_CriticalHPCastsBarrierAndStasis";
                densDescs[PinType.FullBuffedOnCriticalHP]             = "85_CriticalHPUtilityBuffs";
                densDescs[PinType.HyperElites]                        = "86_HyperElites";
                densDescs[PinType.ElitesSpawnAlreadyDamaged]          = "87_ElitesSpawnDamaged";
                densDescs[PinType.StandInCirclesToGainGuaranteedCrit] = "88_CirclesGuaranteesCrits";
                densDescs[PinType.CritsRestoreEP]                     = "89_CriticalHitsRestoreEP";
                densDescs[PinType.TrailOfFireBehindPlayer]            = "90_TrailOfFire";
                densDescs[PinType.DeathMarkTriggerSpawnsLightningConduit_ExecuteSpawnsMore] = "91_ReapersBladeSpawnThunderOrbs";
                densDescs[PinType.CirclesAppear_GivesFocus] = "92_CirclesGiveFocus";
                densDescs[PinType.CirclesAppear_IncreasedDamageForEverySuccessive] = "93_CirclesIncreaseDamageThatStacks";
                densDescs[PinType.DecoyChicken] = "94_ChickenDecoy";
                densDescs[PinType.ExtraCloud] = "95_BabyCloud";
                densDescs[PinType.VoodooDoll] = "96_VoodooDoll";
                densDescs[PinType.DoubleLoods_LoodsHaveMoreHealth] = "97_LoodsSpawnOftenButAreSturdier";
                densDescs[PinType.GainLotsOfGoldSticky] = "98_GainGold";
                densDescs[PinType.ExplodeAtCriticalHPAndBreakPinSticky] = "99_CriticalHPKillAllEnemies";
                // The two _BROKEN pins get their own description keys and are both added to
                // lenBroken below. PinInfo can therefore tell them apart from the pins sharing
                // their index by the broken flag as well as by text.
                densDescs[PinType.ExplodeAtCriticalHPAndBreakPinSticky_BROKEN] = "99_CriticalHPKillAllEnemies_Broken";
                densDescs[PinType.FullHealAtCriticalHPAndVanishPinSticky] = "100_CriticalHPFullHeal";
                densDescs[PinType.FullHealAtCriticalHPAndBreakPinSticky_BROKEN] = "(removed)";

                // These Add calls are the only place the broken list is built. Adding a pin here
                // is the way GetInfo marks it broken.
                lenBroken.Add(PinType.ExplodeAtCriticalHPAndBreakPinSticky_BROKEN);
                lenBroken.Add(PinType.FullHealAtCriticalHPAndBreakPinSticky_BROKEN);

            }



            // exceptions ==============

            // entries
            if (enType == PinType.BasicAttacksCreateSpiritSlashesEveryXHits)
            {
                // Each placeholder value is the integer from SpellVariable.GetInt converted with
                // ToString, read on every call rather than cached, so a changed variable shows up
                // the next time GetInfo runs. If this handle returned 4, each [NUM] in this pin's
                // text would become 4.
                entries["[NUM]"] = SpellVariable.GetInt(SpellVariable.Handle.Pin_CastSpiritSlashAfterXBasicAttacks_AttacksNeeded).ToString();
            }
            else if (enType == PinType.BasicAttacksAndWandProjectilesAddSpellCharges)
            {
                // [PWR] is filled only for this pin. Any other pin whose text contains [PWR] keeps
                // it literally, because the replace loop runs only over keys present in entries.
                entries["[PWR]"] = SpellVariable.GetInt(SpellVariable.Handle.Pin_BasicAttacksAndWandProjectilesAddSpellCharges_PWRPerAttackInPCT).ToString();
            }
            else if (enType == PinType.EveryFifthSpellDealsExtraDamage)
            {
                // Two keys are filled here. Each pass of the replace loop handles one key, so both
                // are substituted whatever order the dictionary yields them in.
                entries["[NUM]"] = SpellVariable.GetInt(SpellVariable.Handle.Pin_IncreasedSkillDamageAfterFiveSkills_NumberOfAttacksBetween).ToString();
                entries["[DMG]"] = SpellVariable.GetInt(SpellVariable.Handle.Pin_IncreasedSkillDamageAfterFiveSkills_DMGIncreaseInPCT).ToString();
            }
            else if (enType == PinType.ManyWandProjectilesInRowCauseDeathMark)
            {
                // The number of hits is read fresh on each call, like every other placeholder
                // value.
                entries["[NUM]"] = SpellVariable.GetInt(SpellVariable.Handle.Pin_WandProjectilesInRowCastsReapersBlade_NumberOfHits).ToString();
            }
            else if (enType == PinType.MoreMaxEPButNoNaturalRecharge)
            {
                entries["[EP]"] = SpellVariable.GetInt(SpellVariable.Handle.Pin_MoreMaxEPButNoNaturalRegen_MaxEPBoost).ToString();
            }
            else if (enType == PinType.ShieldBreakStasisEnemies)
            {
                entries["[NUM]"] = SpellVariable.GetInt(SpellVariable.Handle.Pin_ShieldBreakCastsStasis_NumberOfEnemiesAffected).ToString();
            }
            else if (enType == PinType.GainHPAndHealSticky)
            {
                // [HP] is filled only for GainHPAndHealSticky, the one pin given an HP
                // placeholder.
                entries["[HP]"] = SpellVariable.GetInt(SpellVariable.Handle.Pin_GainMaxHPAndHeal_MaxHPGain).ToString();
            }
            else if (enType >= PinType.GainPowerIn_EvergrindFields && enType <= PinType.GainPowerIn_LostShip)
            {
                // sName starts with a fixed string that is overwritten by whichever of the nine
                // branches below matches enType.
                string sName = "yeehaw";
                if (enType == PinType.GainPowerIn_EvergrindFields){
                    // Each area name comes from CAS.GetLibraryText under the "Menus" category. The
                    // library keys do not all follow the enum names: Desert reads
                    // Location_DragonboneDunesName, SeasonTemple reads Location_SeasonChangeName
                    // and MtBloom reads Location_MountBloomName.
                    sName = CAS.GetLibraryText("Menus","Location_EvergrindFieldsName");
                }
                else if (enType == PinType.GainPowerIn_PumpkinWoods){
                    sName = CAS.GetLibraryText("Menus","Location_PumpkinWoodsName");
                }
                else if (enType == PinType.GainPowerIn_FlyingFortress){
                    sName = CAS.GetLibraryText("Menus","Location_FlyingFortressName");
                }
                else if (enType == PinType.GainPowerIn_LostShip){
                    sName = CAS.GetLibraryText("Menus","Location_LostShipName");
                }
                else if (enType == PinType.GainPowerIn_MtBloom){
                    sName = CAS.GetLibraryText("Menus","Location_MountBloomName");
                }
                else if (enType == PinType.GainPowerIn_Desert){
                    sName = CAS.GetLibraryText("Menus","Location_DragonboneDunesName");
                }
                else if (enType == PinType.GainPowerIn_Seasonne){
                    sName = CAS.GetLibraryText("Menus","Location_SeasonneName");
                }
                else if (enType == PinType.GainPowerIn_SeasonTemple){
                    sName = CAS.GetLibraryText("Menus","Location_SeasonChangeName");
                }
                else if (enType == PinType.GainPowerIn_TaiMing){
                    sName = CAS.GetLibraryText("Menus","Location_TaiMingName");
                }
                // The chosen name becomes the [NEXT] value in this pin's description text.
                entries["[NEXT]"] = sName;
            }
            else if (enType == PinType.GetThreeRandomCardsSticky || enType == PinType.GetThreeRandomCardsSticky_ACTIVATED)
            {
                // The sticky card pin and its _ACTIVATED form read the same card amount, so their
                // text shows the same number.
                entries["[NUM]"] = SpellVariable.GetInt(SpellVariable.Handle.Pin_InstantGetCards_CardAmount).ToString();
            }
            else if (enType == PinType.BarrierOnCriticalHP)
            {
                entries["[NUM]"] = SpellVariable.GetInt(SpellVariable.Handle.Pin_BarrierAndStasisOnCriticalHP_EnemiesStasised).ToString();
            }
            else if (enType == PinType.GainLotsOfGoldSticky)
            {
                // This is the last entry branch. Pins matched by no branch leave entries empty,
                // and their text is used as the library returns it.
                entries["[AMOUNT]"] = SpellVariable.GetInt(SpellVariable.Handle.Pin_GainGoldPin_GoldAmount).ToString();
            }

            // standard data
            if (enType != PinType.EmptySlot)
            {
                // Only presence in densDescs is tested here. Once it passes, densSymbol and
                // deniColorShapeCombos are indexed directly, so all three tables must be kept in
                // step when a pin is added.
                if (densDescs.ContainsKey(enType))
                {
                    // sTitle is not passed to PinInfo. Its only use is the TranslationExists check
                    // further down that picks fontTopo.
                    sTitle = "Soto";
                    sDesc = densDescs[enType];
                    sSymbol = densSymbol[enType];
                    // iCS holds two base-5 digits: the color in the remainder and the shape in the
                    // quotient.
                    int iCS = deniColorShapeCombos[enType];

                    // Five colors and five shapes give 25 combinations. Indices below 100 in one
                    // symbol group that differ by a multiple of 25 map to the same color and
                    // texture, since 25 % 5 = 0 and 25 / 5 = 5 wraps away.
                    int colors = 5;
                    int shapes = 5;
                    int color = iCS % colors;
                    int shape = iCS / colors;

                    // The offset depends only on the symbol: Sword +1, Star +2, Exclamation +3,
                    // and +0 for Bow, Shield, UpArrow and Potion. Groups with these different
                    // offsets get different textures at the same index.
                    if (sSymbol == "Sword")
                        shape += 1;
                    else if (sSymbol == "Star")
                        shape += 2;
                    else if (sSymbol == "Exclamation")
                        shape += 3;

                    // The wrap keeps shape in 0..4 after the offset. Without it, Star index 23
                    // would reach shape 6, no texture branch would match, and sTex would stay
                    // empty.
                    shape = shape % shapes;

                    // Although sColorShape holds a shape name, it is chosen from the color digit;
                    // the shape digit chooses the texture.
                    if (color == 0)
                        sColorShape = "Circle";
                    else if (color == 1)
                        sColorShape = "Square";
                    else if (color == 2)
                        sColorShape = "Plus";
                    else if (color == 3)
                        sColorShape = "Tablet";
                    else if( color == 4)
                        sColorShape = "Diamond";

                    // Test1 to Test5 follow shape values 0 to 4 in order.
                    if( shape == 0 )
                        sTex = "Test1";
                    else if( shape == 1 )
                        sTex = "Test2";
                    else if( shape == 2 )
                        sTex = "Test3";
                    else if( shape == 3 )
                        sTex = "Test4";
                    else if( shape == 4 )
                        sTex = "Test5";


                    // Hardmode is decided only by the raw index, after the texture was chosen.
                    // TestLight replaces whatever the shape digit gave, while the color name from
                    // the remainder is kept.
                    if (iCS >= 100)
                    {
                        bHardmode = true;
                        sTex = "TestLight";
                    }

                }
                // override for shoot arrows
                else if (enType == PinType.SpellsAndSkillsShootArrows)
                {
                    // Sets the same four fields as the table path, but with fixed values instead
                    // of the index arithmetic.
                    sTitle = "Soto";
                    sDesc = densDescs[enType];
                    sSymbol = "Bow";
                    sColorShape = "Circle";
                    sTex = "Test1";
                }
                else if (enType == PinType.ArrowsCastIceNovaOnHit)
                {
                    sTitle = "Soto";
                    sDesc = densDescs[enType];
                    sSymbol = "Bow";
                    sColorShape = "Square";
                    sTex = "Test2";

                }
                else
                {
                    // Pins with no description key, such as MagicSack, WarriorBelt,
                    // NovusCubeCenter or SLASK_START, land here. They get a fixed description key
                    // with Bow, Circle and Test1, and hardmode stays false.
                    sTitle = "Soto";
                    sDesc = "Osto";
                    sSymbol = "Bow";
                    sColorShape = "Circle";
                    sTex = "Test1";
                }
            }


            // Fonts default to the fixed Bold8Spacing1 and Reg7 faces. Each is swapped for a
            // category-based font only when the Pins library has a translation for the matching
            // key.
            Microsoft.Xna.Framework.Graphics.SpriteFont fontTopo = FontManager.Bold8Spacing1;
            Microsoft.Xna.Framework.Graphics.SpriteFont fontDesc = FontManager.GetFont(FontManager.FontType.Reg7);

            // The title check uses sTitle, which is the same fixed string for every pin other than
            // EmptySlot, so all those pins get the same title font.
            if (CAS.TranslationExists("Pins", sTitle))
                fontTopo = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);

            // The description check uses the key held in sDesc, so pins that resolve to the same
            // key always get the same description font.
            if (CAS.TranslationExists("Pins", sDesc))
                fontDesc = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
            



            // override: text remaining
            string sRemainingDescText = CAS.GetLibraryText("Pins", sDesc);

            // Replace substitutes every occurrence of a placeholder, so a text that repeats [NUM]
            // gets the value in each spot. Placeholders with no entry stay in the text as written.
            foreach (KeyValuePair<string, string> kvp in entries)
            {
                sRemainingDescText = sRemainingDescText.Replace(kvp.Key, kvp.Value);
            }


            // The broken flag is computed here from lenBroken, so a pin becomes broken only
            // through that list, never through its symbol or index.
            PinInfo res = new PinInfo(enType, "None", sRemainingDescText, sColorShape, sSymbol, sTex, bHardmode,
                lenBroken.Contains(enType), fontTopo, fontDesc);

            // Uses the same contiguous range as the [NEXT] branch. The redirect is set after
            // construction, so area pins keep their own enType while pointing the codex at the
            // shared display entry listed in SortedPinEntries.
            if (enType >= PinType.GainPowerIn_EvergrindFields && enType <= PinType.GainPowerIn_LostShip)
            {
                res.enLibraryDisplay = PinType.GainPowerIn_DISPLAY;
            }

            // A new PinInfo is built on every call. The tables are reused, but no result is
            // cached.
            return res;
        }

    }
}
