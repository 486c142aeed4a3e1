/*
 * Holds the static table of enemy types and turns it into journal descriptions and live enemies.
 * Each type's entry gives a level, a category, a behaviour factory and, optionally, another type
 * whose card and journal entry it shares. Init must run before any lookup: it builds one
 * EnemyDescription per entry and derives its health, size, card chance and default name from
 * level, category and type name, then fills the level-sorted journal and card lists.
 * GetEnemyInstance reads a description and builds an Enemy, Boss or SlimeBoss with stats,
 * colliders and render components. It then calls the entry's behaviour factory and adds the extra
 * parts some behaviours expect. The icon and drop helpers load textures by building asset paths
 * from enum names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Behaviours;

namespace SoG
{
    /// <summary>
    /// Every enemy type: its description (names, level, category, card) and how to build an Enemy
    /// of it with stats, colliders, its behaviour and that behaviour's animations.
    /// </summary>
    public partial class EnemyCodex
    {
        /// <summary>
        /// Member names are used directly as asset names ("Sprites/Monster/" + name) and as the
        /// source of default display names, so renaming a member changes which texture is loaded
        /// and what the journal shows. Values are implicit and follow declaration order, so
        /// inserting or reordering members shifts the number of each later member.
        /// </summary>
        public enum EnemyTypes
        {
            /// <summary>
            /// Stands for "no type". Init leaves it out of the journal and card lists and gives it
            /// no card chance, GetEnemyDisplayIcon returns null or a blank texture for it, and
            /// EnemyEntry uses it as the "no shared card" default.
            /// </summary>
            Null,
            Rabbi,
            GreenSlime,
            Bee,
            Boar,
            RedSlime,
            BlueSlime,
            Blomma,
            BeeHive,
            QueenBee,
            BeeDiGuard,
            /// <summary>
            /// The "Boss_" prefix is removed from the display name, so this type shows as "Mother
            /// Plant".
            /// </summary>
            Boss_MotherPlant,
            Special_ElderBoar,
            Chicken,
            Chicken_Mariusz,
            RabbyWhite,
            /// <summary>
            /// PapaSlime, RedPapaSlime and Boss_ShadowSlime are the only types built as SlimeBoss,
            /// which also gets a spinner attack and a shadow sprite.
            /// </summary>
            PapaSlime,
            RedPapaSlime,
            Guardian,
            LivingPuzzleBlock,
            RiftCrystal,
            FlyingTempleChallengeCrystal,
            Pumpkin,
            PyroPumpkin,
            Scarecrow,
            Halloweed,
            Ghosty,
            Pumpking,
            TerrorWeed,
            Yeti,
            Frostling,
            FrostlingRogue,
            FrostlingScoundrel,
            FrostlingBoss,
            GiftBoxMelee,
            GiftBoxRanged,
            EnragedToyMachine,
            BrawlerBot,
            Teddy,
            Freddy,
            Vilya,
            /// <summary>
            /// The leading "_Winterland_" is one of the stripped prefixes, so the default name
            /// becomes "Grinch Man".
            /// </summary>
            _Winterland_GrinchMan,
            AutumnFae,
            SummerFae,
            WinterFae,
            SeasonKnight_Autumn,
            SeasonKnight_Summer,
            SeasonKnight_Winter,
            SeasonMage_Autumn,
            SeasonMage_Summer,
            SeasonMage_Winter,
            /// <summary>
            /// SeasonKnight_CardEntry, SeasonMage_CardEntry, SeasonHydra_CodexEntry and
            /// Desert_VegetableCardEntry are targets of enCardTypeOverride. They have no override
            /// themselves, so they are the types that appear in the journal for their groups.
            /// </summary>
            SeasonKnight_CardEntry,
            SeasonMage_CardEntry,
            SeasonHydra_Summer,
            SeasonHydra_Autumn,
            SeasonHydra_Winter,
            SeasonHydra_Spring,
            SeasonHydra_CodexEntry,
            SoloHydra_Summer,
            SoloHydra_Autumn,
            SoloHydra_Winter,
            Wisp,
            AutumnSlime,
            AutumnSlime2,
            MtBloom_Larva,
            MtBloom_Shroom,
            MtBloom_FireShroom,
            MtBloom_PoisonFlower,
            MtBloom_PoisonFlower_Huge,
            MtBloom_CrystalBeetle,
            MtBloom_CrystalBeetleRed,
            BossTroll,
            TimeTemple_Moss,
            TimeTemple_Worm,
            TimeTemple_Statue,
            TimeTemple_Echo,
            TimeTemple_Monkey,
            Pecko,
            TimeTemple_GiantWorm,
            TimeTemple_GiantWorm_Recolor,
            TimeTemple_MimicStage1,
            TimeTemple_MimicStage2,
            TimeTemple_MimicStage3,
            TimeTemple_TempleGuardianBoss,
            /// <summary>
            /// Gets its own HP bar component in GetEnemyInstance instead of the mini boss bar.
            /// </summary>
            TimeTemple_Zhamla,
            PhaseMan,
            Marino,
            MarinoV2,
            MarinoShadowClone,
            Desert_Bird,
            Desert_Cacute,
            Desert_OrangeSlime,
            Desert_Solem,
            Desert_SolemBossSolgem,
            Desert_Wasp,
            Desert_VegetableCarrot,
            Desert_VegetableLettuce,
            Desert_VegetableOnion,
            Desert_VegetableTomato,
            ChiliPepper,
            Desert_Carrot,
            Desert_VegetableCardEntry,
            Ostrich,
            GhostShip_Hauntie,
            GhostShip_Skeleton,
            GhostShip_Crabby,
            GhostShip_Wizard,
            GhostShip_LivingSkull,
            GhostShip_Fridge,
            GhostShip_MiniEye,
            GhostShip_MiniEyeLaserVersion,
            GhostShip_MiniEyeRollingExplodingVersion,
            GhostShip_EvilEye,
            GhostShip_FloorEyeDarkness,
            GhostShip_CaptainBones,
            /// <summary>
            /// Like TimeTemple_Zhamla, gets a dedicated HP bar component rather than the shared
            /// mini boss bar.
            /// </summary>
            GhostShip_Dalbedex,
            GhostShip_GrumpyBeard,
            GhostShip_Obsession,
            GhostShipRowdy,
            GhostPirate_SpearbonePistol,
            Skeleton_Small,
            Skeleton_Mini,
            Warrior_Skelefrog,
            Skelefrog_MuckyCancer,
            HornedSkull,
            GundamMain,
            /// <summary>
            /// GundamHand has its movement collider marked as flying, and its hitbox resized and
            /// moved, after the shared collider setup.
            /// </summary>
            GundamHand,
            Boss_ElmevoHAND,
            Boss_ElmevoHAND_GundamVer,
            Boss_Bishop,
            Boss_ShadowSlime,
            ShadowSlime,
            BlackBlob,
            Boss_Zhamla_RangedPlant,
            Lood_Gold,
            Lood_Health,
            Lood_Item,
            Lood_Pin,
            Lood_TalentOrb,
            Special_SuperSalad,
            /// <summary>
            /// Default name keeps the capital run together: "PC_BeachSlime" gives "PC Beach Slime".
            /// </summary>
            PC_BeachSlime,
            Entry_LostSoul,
            Generic_MustacheSeeker1,
            Generic_MustacheSeeker4,
            Generic_Turtle1,
            Generic_Turtle4,
            Prime_vs_Forsaken_AttOff_Turret,
            Prime_vs_Slicer_DefOn,
            /// <summary>
            /// Types whose names end in "_DisplayOnly" get no card chance and are skipped by both
            /// journal lists, though they still get descriptions and can still be built.
            /// </summary>
            BlackFerrets01_DisplayOnly,
            BlackFerrets02_DisplayOnly,
            SmashieBashie_DisplayOnly,
            TheZoo_DisplayOnly
        }

        /// <summary>
        /// Backed by byte, so the members take values 0 to 18 in declaration order, and the enum
        /// can hold at most 256 distinct values.
        /// </summary>
        public enum EnemyInstructionTypes : byte
        {
            Boss_Slime3Bomb,
            _Slime_BeginDialogue,
            Boss_Roguelike_Phaseman_Intro,
            Boss_Roguelike_Phaseman_ApproachStage2,
            Boss_Roguelike_Phaseman_GotHitp2,
            Boss_Roguelike_Phaseman_StartP2,
            Boss_Roguelike_Phaseman_Phase2Prep,
            Boss_Roguelike_Phaseman_GotHitp3,
            Boss_Roguelike_Phaseman_Phase3Prep,
            Boss_Roguelike_Phaseman_OrbGetSparkles,
            Boss_Roguelike_Phaseman_AfterOrbGet,
            Boss_Roguelike_Phaseman_KillDrop,
            Boss_Roguelike_Phaseman_ReviveDead,
            Boss_Roguelike_Phaseman_Restart,
            RoguelikeCrystalTrap_Set,
            RoguelikeCrystalTrap_Effect,
            RoguelikeCrystalTrap_Free,
            RoguelikeCrystalTrap_FreeUs,
            RoguelikeCrystalTrap_SynchCrystalState
        }

        /// <summary>
        /// Filled by Init and keyed by type. Init assigns by key without clearing, so each call
        /// replaces the stored description objects. An Enemy built earlier keeps a reference to its
        /// old description.
        /// </summary>
        public static Dictionary<EnemyTypes, EnemyDescription> denxDescriptionDict = new Dictionary<EnemyTypes, EnemyDescription>();
        /// <summary>
        /// Journal entries, by level.
        /// </summary>
        public static List<EnemyDescription> lxSortedDescriptions = new List<EnemyDescription>();
        /// <summary>
        /// Journal entries that have a card, by level.
        /// </summary>
        public static List<EnemyDescription> lxSortedCardEntries = new List<EnemyDescription>();

        /// <summary>
        /// Static data per type from which Init derives a description and GetEnemyInstance picks a
        /// behaviour.
        /// </summary>
        private class EnemyEntry
        {
            /// <summary>
            /// Drives derived health (20 + 15 per level), ATK (3 + 3 per level), DEF (equal to
            /// level) and the order of the journal lists.
            /// </summary>
            public int iLevel;
            /// <summary>
            /// Chooses the health multiplier, approximate size, card chance, whether a Boss is
            /// built, body size and knockback resistance.
            /// </summary>
            public EnemyDescription.Category enCategory;
            /// <summary>
            /// Called once per built enemy in GetEnemyInstance. It receives the enemy after stats,
            /// colliders and HP bars are in place, but before the behaviour's own animations are
            /// added.
            /// </summary>
            public Func<Enemy, EnemyBehaviour> delBehaviour;
            /// <summary>
            /// Null means the type has its own journal entry. Any other value removes the type from
            /// both sorted lists, so it is represented by the named type instead.
            /// </summary>
            public EnemyTypes enCardTypeOverride;

            /// <summary>
            /// The override defaults to Null, so most entries only pass level, category and
            /// behaviour.
            /// </summary>
            public EnemyEntry(int iLevel, EnemyDescription.Category enCategory, Func<Enemy, EnemyBehaviour> delBehaviour, EnemyTypes enCardTypeOverride = EnemyTypes.Null)
            {
                this.iLevel = iLevel;
                this.enCategory = enCategory;
                this.delBehaviour = delBehaviour;
                this.enCardTypeOverride = enCardTypeOverride;
            }
        }

        /// <summary>
        /// Level, category, behaviour and shared card entry of each type.
        /// </summary>
        private static readonly Dictionary<EnemyTypes, EnemyEntry> denxEntries = new Dictionary<EnemyTypes, EnemyEntry>
        {
            { EnemyTypes.Null, new EnemyEntry(0, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.Rabbi, new EnemyEntry(1, EnemyDescription.Category.Normal, e => new BunnyAI(e)) },
            { EnemyTypes.GreenSlime, new EnemyEntry(1, EnemyDescription.Category.Normal, e => new SlimeAI(e)) },
            { EnemyTypes.Bee, new EnemyEntry(2, EnemyDescription.Category.Normal, e => new BeeAI(e)) },
            { EnemyTypes.Boar, new EnemyEntry(3, EnemyDescription.Category.Normal, e => new BoarAI(e)) },
            { EnemyTypes.RedSlime, new EnemyEntry(2, EnemyDescription.Category.Normal, e => new SlimeAI(e)) },
            { EnemyTypes.BlueSlime, new EnemyEntry(3, EnemyDescription.Category.Normal, e => new SlimeAI(e)) },
            { EnemyTypes.Blomma, new EnemyEntry(3, EnemyDescription.Category.Normal, e => new BlommaAI(e)) },
            { EnemyTypes.BeeHive, new EnemyEntry(4, EnemyDescription.Category.Normal, e => new BeeHiveAI(e)) },
            { EnemyTypes.QueenBee, new EnemyEntry(5, EnemyDescription.Category.Miniboss, e => new QueenBeeAI(e)) },
            { EnemyTypes.BeeDiGuard, new EnemyEntry(4, EnemyDescription.Category.Normal, e => new BeeAI(e)) },
            { EnemyTypes.Boss_MotherPlant, new EnemyEntry(6, EnemyDescription.Category.Boss, e => new MotherPlantAI(e)) },
            { EnemyTypes.Special_ElderBoar, new EnemyEntry(5, EnemyDescription.Category.Miniboss, e => new BoarAI(e)) },
            { EnemyTypes.Chicken, new EnemyEntry(1, EnemyDescription.Category.Normal, e => new ChickenAI(e)) },
            { EnemyTypes.Chicken_Mariusz, new EnemyEntry(1, EnemyDescription.Category.Normal, e => new ChickenAI(e)) },
            { EnemyTypes.RabbyWhite, new EnemyEntry(4, EnemyDescription.Category.Normal, e => new WhiteBunnyAI(e)) },
            { EnemyTypes.PapaSlime, new EnemyEntry(5, EnemyDescription.Category.Boss, e => new PapaSlime(e)) },
            { EnemyTypes.RedPapaSlime, new EnemyEntry(7, EnemyDescription.Category.Boss, e => new RedPapaSlime(e)) },
            { EnemyTypes.Guardian, new EnemyEntry(6, EnemyDescription.Category.Normal, e => new CrystalAI(e)) },
            { EnemyTypes.LivingPuzzleBlock, new EnemyEntry(6, EnemyDescription.Category.Normal, e => new LivingPuzzleBlockAI(e)) },
            { EnemyTypes.RiftCrystal, new EnemyEntry(6, EnemyDescription.Category.Normal, e => new RiftCrystalAI(e)) },
            { EnemyTypes.FlyingTempleChallengeCrystal, new EnemyEntry(8, EnemyDescription.Category.Miniboss, e => new ChallengeCrystalAI(e)) },
            { EnemyTypes.Pumpkin, new EnemyEntry(8, EnemyDescription.Category.Normal, e => new PumpkinAI(e)) },
            { EnemyTypes.PyroPumpkin, new EnemyEntry(9, EnemyDescription.Category.Normal, e => new JackLanternAI(e)) },
            { EnemyTypes.Scarecrow, new EnemyEntry(9, EnemyDescription.Category.Normal, e => new ScarecrowAI(e)) },
            { EnemyTypes.Halloweed, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new HalloweedAI(e)) },
            { EnemyTypes.Ghosty, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new HauntieAI(e)) },
            { EnemyTypes.Pumpking, new EnemyEntry(12, EnemyDescription.Category.Boss, e => new PumpkingAI(e)) },
            { EnemyTypes.TerrorWeed, new EnemyEntry(12, EnemyDescription.Category.Miniboss, e => new TerrorweedAI(e)) },
            { EnemyTypes.Yeti, new EnemyEntry(14, EnemyDescription.Category.Miniboss, e => new YetiAI(e)) },
            { EnemyTypes.Frostling, new EnemyEntry(13, EnemyDescription.Category.Normal, e => new FrostlingRogueAI(e)) },
            { EnemyTypes.FrostlingRogue, new EnemyEntry(13, EnemyDescription.Category.Normal, e => new FrostlingRogueAI(e)) },
            { EnemyTypes.FrostlingScoundrel, new EnemyEntry(13, EnemyDescription.Category.Normal, e => new FrostlingScoundrelAI(e)) },
            { EnemyTypes.FrostlingBoss, new EnemyEntry(15, EnemyDescription.Category.Boss, e => new FrostlingBossAI(e)) },
            { EnemyTypes.GiftBoxMelee, new EnemyEntry(14, EnemyDescription.Category.Normal, e => new GiftBoxMeleeAI(e)) },
            { EnemyTypes.GiftBoxRanged, new EnemyEntry(14, EnemyDescription.Category.Normal, e => new GiftBoxRangedAI(e)) },
            { EnemyTypes.EnragedToyMachine, new EnemyEntry(16, EnemyDescription.Category.Boss, e => new EnragedToyMachineAI(e)) },
            { EnemyTypes.BrawlerBot, new EnemyEntry(15, EnemyDescription.Category.Normal, e => new BrawlerBotAI(e)) },
            { EnemyTypes.Teddy, new EnemyEntry(16, EnemyDescription.Category.Miniboss, e => new TediBrawler_MK2(e)) },
            { EnemyTypes.Freddy, new EnemyEntry(16, EnemyDescription.Category.Miniboss, e => new TediBrawler_MK2(e)) },
            { EnemyTypes.Vilya, new EnemyEntry(16, EnemyDescription.Category.Miniboss, e => new VilyaTheFirst(e)) },
            { EnemyTypes._Winterland_GrinchMan, new EnemyEntry(16, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.AutumnFae, new EnemyEntry(20, EnemyDescription.Category.Boss, e => new AutumnFaeAI(e)) },
            { EnemyTypes.SummerFae, new EnemyEntry(20, EnemyDescription.Category.Boss, e => new SummerFaeAI(e)) },
            { EnemyTypes.WinterFae, new EnemyEntry(20, EnemyDescription.Category.Boss, e => new WinterFaeAI(e)) },
            { EnemyTypes.SeasonKnight_Autumn, new EnemyEntry(19, EnemyDescription.Category.Normal, e => new AutumnKnightAI(e), EnemyTypes.SeasonKnight_CardEntry) },
            { EnemyTypes.SeasonKnight_Summer, new EnemyEntry(19, EnemyDescription.Category.Normal, e => new SummerKnightAI(e), EnemyTypes.SeasonKnight_CardEntry) },
            { EnemyTypes.SeasonKnight_Winter, new EnemyEntry(19, EnemyDescription.Category.Normal, e => new WinterKnightAI(e), EnemyTypes.SeasonKnight_CardEntry) },
            { EnemyTypes.SeasonMage_Autumn, new EnemyEntry(19, EnemyDescription.Category.Normal, e => new AutumnMageAI(e), EnemyTypes.SeasonMage_CardEntry) },
            { EnemyTypes.SeasonMage_Summer, new EnemyEntry(19, EnemyDescription.Category.Normal, e => new SummerMageAI(e), EnemyTypes.SeasonMage_CardEntry) },
            { EnemyTypes.SeasonMage_Winter, new EnemyEntry(19, EnemyDescription.Category.Normal, e => new WinterMageAI(e), EnemyTypes.SeasonMage_CardEntry) },
            { EnemyTypes.SeasonKnight_CardEntry, new EnemyEntry(19, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.SeasonMage_CardEntry, new EnemyEntry(19, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.SeasonHydra_Summer, new EnemyEntry(22, EnemyDescription.Category.Boss, e => new SeasonHydraAI(e), EnemyTypes.SeasonHydra_CodexEntry) },
            { EnemyTypes.SeasonHydra_Autumn, new EnemyEntry(22, EnemyDescription.Category.Boss, e => new SeasonHydraAI(e), EnemyTypes.SeasonHydra_CodexEntry) },
            { EnemyTypes.SeasonHydra_Winter, new EnemyEntry(22, EnemyDescription.Category.Boss, e => new SeasonHydraAI(e), EnemyTypes.SeasonHydra_CodexEntry) },
            { EnemyTypes.SeasonHydra_Spring, new EnemyEntry(22, EnemyDescription.Category.Boss, e => new SeasonHydraAI(e), EnemyTypes.SeasonHydra_CodexEntry) },
            { EnemyTypes.SeasonHydra_CodexEntry, new EnemyEntry(22, EnemyDescription.Category.Boss, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.SoloHydra_Summer, new EnemyEntry(21, EnemyDescription.Category.Miniboss, e => new SoloHydraAI(e)) },
            { EnemyTypes.SoloHydra_Autumn, new EnemyEntry(21, EnemyDescription.Category.Miniboss, e => new SoloHydraAI(e)) },
            { EnemyTypes.SoloHydra_Winter, new EnemyEntry(21, EnemyDescription.Category.Miniboss, e => new SoloHydraAI(e)) },
            { EnemyTypes.Wisp, new EnemyEntry(18, EnemyDescription.Category.Normal, e => new BallSparkAI(e)) },
            { EnemyTypes.AutumnSlime, new EnemyEntry(18, EnemyDescription.Category.Normal, e => new SlimeAI(e)) },
            { EnemyTypes.AutumnSlime2, new EnemyEntry(18, EnemyDescription.Category.Normal, e => new SlimeAI(e)) },
            { EnemyTypes.MtBloom_Larva, new EnemyEntry(24, EnemyDescription.Category.Normal, e => new MtBloomLarvaAI(e)) },
            { EnemyTypes.MtBloom_Shroom, new EnemyEntry(24, EnemyDescription.Category.Normal, e => new ShroomAI(e)) },
            { EnemyTypes.MtBloom_FireShroom, new EnemyEntry(25, EnemyDescription.Category.Normal, e => new ShroomAI(e)) },
            { EnemyTypes.MtBloom_PoisonFlower, new EnemyEntry(25, EnemyDescription.Category.Normal, e => new PoisonFlowerAI(e)) },
            { EnemyTypes.MtBloom_PoisonFlower_Huge, new EnemyEntry(27, EnemyDescription.Category.Miniboss, e => new PoisonFlowerAI(e)) },
            { EnemyTypes.MtBloom_CrystalBeetle, new EnemyEntry(26, EnemyDescription.Category.Normal, e => new CrystalBeetleAI(e)) },
            { EnemyTypes.MtBloom_CrystalBeetleRed, new EnemyEntry(27, EnemyDescription.Category.Normal, e => new RedCrystalBeetleAI(e)) },
            { EnemyTypes.BossTroll, new EnemyEntry(28, EnemyDescription.Category.Boss, e => new TrollBossAI(e)) },
            { EnemyTypes.TimeTemple_Moss, new EnemyEntry(30, EnemyDescription.Category.Normal, e => new MossClumpAI(e)) },
            { EnemyTypes.TimeTemple_Worm, new EnemyEntry(30, EnemyDescription.Category.Normal, e => new BurroWormAI(e)) },
            { EnemyTypes.TimeTemple_Statue, new EnemyEntry(31, EnemyDescription.Category.Normal, e => new BasicStatueAI(e)) },
            { EnemyTypes.TimeTemple_Echo, new EnemyEntry(31, EnemyDescription.Category.Normal, e => new EchoOfMadnessAI(e)) },
            { EnemyTypes.TimeTemple_Monkey, new EnemyEntry(32, EnemyDescription.Category.Normal, e => new MonkeyAI(e)) },
            { EnemyTypes.Pecko, new EnemyEntry(30, EnemyDescription.Category.Normal, e => new BirdieAI(e)) },
            { EnemyTypes.TimeTemple_GiantWorm, new EnemyEntry(33, EnemyDescription.Category.Boss, e => new GiantThornWormAI(e)) },
            { EnemyTypes.TimeTemple_GiantWorm_Recolor, new EnemyEntry(33, EnemyDescription.Category.Boss, e => new GiantThornWormAI(e)) },
            { EnemyTypes.TimeTemple_MimicStage1, new EnemyEntry(34, EnemyDescription.Category.Boss, e => new MimicStageA_AI(e)) },
            { EnemyTypes.TimeTemple_MimicStage2, new EnemyEntry(34, EnemyDescription.Category.Boss, e => new MimicStageB_AI(e)) },
            { EnemyTypes.TimeTemple_MimicStage3, new EnemyEntry(34, EnemyDescription.Category.Boss, e => new MimicStageC_AI(e)) },
            { EnemyTypes.TimeTemple_TempleGuardianBoss, new EnemyEntry(35, EnemyDescription.Category.Boss, e => new TempleGuardianAI(e)) },
            { EnemyTypes.TimeTemple_Zhamla, new EnemyEntry(36, EnemyDescription.Category.Boss, e => new ZhamlaTaiMingAI(e)) },
            { EnemyTypes.PhaseMan, new EnemyEntry(35, EnemyDescription.Category.Boss, e => new PhasemanAI(e)) },
            { EnemyTypes.Marino, new EnemyEntry(30, EnemyDescription.Category.Boss, e => new MarinoOneAI(e)) },
            { EnemyTypes.MarinoV2, new EnemyEntry(38, EnemyDescription.Category.Boss, e => new MarinoOneAI(e)) },
            { EnemyTypes.MarinoShadowClone, new EnemyEntry(38, EnemyDescription.Category.Normal, e => new MarinoOneAI(e)) },
            { EnemyTypes.Desert_Bird, new EnemyEntry(36, EnemyDescription.Category.Normal, e => new DesertBirdAI(e)) },
            { EnemyTypes.Desert_Cacute, new EnemyEntry(36, EnemyDescription.Category.Normal, e => new CacuteAI(e)) },
            { EnemyTypes.Desert_OrangeSlime, new EnemyEntry(37, EnemyDescription.Category.Normal, e => new OrangeSlimeAI(e)) },
            { EnemyTypes.Desert_Solem, new EnemyEntry(38, EnemyDescription.Category.Normal, e => new SolemAI(e)) },
            { EnemyTypes.Desert_SolemBossSolgem, new EnemyEntry(40, EnemyDescription.Category.Boss, e => new SolemAI(e)) },
            { EnemyTypes.Desert_Wasp, new EnemyEntry(36, EnemyDescription.Category.Normal, e => new BeeAI(e), EnemyTypes.Desert_VegetableCardEntry) },
            { EnemyTypes.Desert_VegetableCarrot, new EnemyEntry(37, EnemyDescription.Category.Normal, e => new VegetableAI(e), EnemyTypes.Desert_VegetableCardEntry) },
            { EnemyTypes.Desert_VegetableLettuce, new EnemyEntry(37, EnemyDescription.Category.Normal, e => new VegetableAI(e), EnemyTypes.Desert_VegetableCardEntry) },
            { EnemyTypes.Desert_VegetableOnion, new EnemyEntry(37, EnemyDescription.Category.Normal, e => new VegetableAI(e), EnemyTypes.Desert_VegetableCardEntry) },
            { EnemyTypes.Desert_VegetableTomato, new EnemyEntry(37, EnemyDescription.Category.Normal, e => new VegetableAI(e), EnemyTypes.Desert_VegetableCardEntry) },
            { EnemyTypes.ChiliPepper, new EnemyEntry(37, EnemyDescription.Category.Normal, e => new VegetableAI(e), EnemyTypes.Desert_VegetableCardEntry) },
            { EnemyTypes.Desert_Carrot, new EnemyEntry(37, EnemyDescription.Category.Normal, e => new VegetableAI(e), EnemyTypes.Desert_VegetableCardEntry) },
            { EnemyTypes.Desert_VegetableCardEntry, new EnemyEntry(37, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.Ostrich, new EnemyEntry(36, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.GhostShip_Hauntie, new EnemyEntry(40, EnemyDescription.Category.Normal, e => new HauntieAI(e)) },
            { EnemyTypes.GhostShip_Skeleton, new EnemyEntry(40, EnemyDescription.Category.Normal, e => new SkeletonAI(e)) },
            { EnemyTypes.GhostShip_Crabby, new EnemyEntry(40, EnemyDescription.Category.Normal, e => new CrabbyAI(e)) },
            { EnemyTypes.GhostShip_Wizard, new EnemyEntry(41, EnemyDescription.Category.Normal, e => new WizardAI(e)) },
            { EnemyTypes.GhostShip_LivingSkull, new EnemyEntry(41, EnemyDescription.Category.Normal, e => new LivingSkullAI(e)) },
            { EnemyTypes.GhostShip_Fridge, new EnemyEntry(42, EnemyDescription.Category.Miniboss, e => new LivingFridgeAI(e)) },
            { EnemyTypes.GhostShip_MiniEye, new EnemyEntry(41, EnemyDescription.Category.Normal, e => new MiniBounceEyeV2AI(e)) },
            { EnemyTypes.GhostShip_MiniEyeLaserVersion, new EnemyEntry(42, EnemyDescription.Category.Normal, e => new MiniBounceEyeLaserpartyAI(e)) },
            { EnemyTypes.GhostShip_MiniEyeRollingExplodingVersion, new EnemyEntry(42, EnemyDescription.Category.Normal, e => new MiniEyeRollingAI(e)) },
            { EnemyTypes.GhostShip_EvilEye, new EnemyEntry(44, EnemyDescription.Category.Boss, e => new EvilEyeAI(e)) },
            { EnemyTypes.GhostShip_FloorEyeDarkness, new EnemyEntry(43, EnemyDescription.Category.Normal, e => new FloorEyeDarknessAI(e)) },
            { EnemyTypes.GhostShip_CaptainBones, new EnemyEntry(43, EnemyDescription.Category.Boss, e => new CaptainBonesAI(e)) },
            { EnemyTypes.GhostShip_Dalbedex, new EnemyEntry(45, EnemyDescription.Category.Boss, e => new DalbedexBattleAI(e)) },
            { EnemyTypes.GhostShip_GrumpyBeard, new EnemyEntry(42, EnemyDescription.Category.Normal, e => new SkeletonAI(e)) },
            { EnemyTypes.GhostShip_Obsession, new EnemyEntry(42, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.GhostShipRowdy, new EnemyEntry(41, EnemyDescription.Category.Normal, e => new SkeletonAI(e)) },
            { EnemyTypes.GhostPirate_SpearbonePistol, new EnemyEntry(41, EnemyDescription.Category.Normal, e => new SkeletonAI(e)) },
            { EnemyTypes.Skeleton_Small, new EnemyEntry(40, EnemyDescription.Category.Normal, e => new SkeletonAI(e)) },
            { EnemyTypes.Skeleton_Mini, new EnemyEntry(40, EnemyDescription.Category.Normal, e => new SkeletonAI(e)) },
            { EnemyTypes.Warrior_Skelefrog, new EnemyEntry(42, EnemyDescription.Category.Normal, e => new SkeletonAI(e)) },
            { EnemyTypes.Skelefrog_MuckyCancer, new EnemyEntry(42, EnemyDescription.Category.Normal, e => new SkeletonAI(e)) },
            { EnemyTypes.HornedSkull, new EnemyEntry(42, EnemyDescription.Category.Normal, e => new LivingSkullAI(e)) },
            { EnemyTypes.GundamMain, new EnemyEntry(46, EnemyDescription.Category.Boss, e => new GundamHeadAI(e)) },
            { EnemyTypes.GundamHand, new EnemyEntry(46, EnemyDescription.Category.Boss, e => new GundamHandAI(e)) },
            { EnemyTypes.Boss_ElmevoHAND, new EnemyEntry(47, EnemyDescription.Category.Boss, e => new ElmevoHandAI(e)) },
            { EnemyTypes.Boss_ElmevoHAND_GundamVer, new EnemyEntry(47, EnemyDescription.Category.Boss, e => new ElmevoHandAI(e)) },
            { EnemyTypes.Boss_Bishop, new EnemyEntry(48, EnemyDescription.Category.Boss, e => new BishopAI(e)) },
            { EnemyTypes.Boss_ShadowSlime, new EnemyEntry(48, EnemyDescription.Category.Boss, e => new FinalSlime(e)) },
            { EnemyTypes.ShadowSlime, new EnemyEntry(45, EnemyDescription.Category.Normal, e => new SmallShadowSlimeAI(e)) },
            { EnemyTypes.BlackBlob, new EnemyEntry(45, EnemyDescription.Category.Normal, e => new SmallShadowSlimeAI(e)) },
            { EnemyTypes.Boss_Zhamla_RangedPlant, new EnemyEntry(49, EnemyDescription.Category.Miniboss, e => new ZhamlaRangedPlantAI(e)) },
            { EnemyTypes.Lood_Gold, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new LoodAI(e)) },
            { EnemyTypes.Lood_Health, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new LoodAI(e)) },
            { EnemyTypes.Lood_Item, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new LoodAI(e)) },
            { EnemyTypes.Lood_Pin, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new LoodAI(e)) },
            { EnemyTypes.Lood_TalentOrb, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new LoodAI(e)) },
            { EnemyTypes.Special_SuperSalad, new EnemyEntry(10, EnemyDescription.Category.Miniboss, e => new PumpkinAI(e)) },
            { EnemyTypes.PC_BeachSlime, new EnemyEntry(5, EnemyDescription.Category.Normal, e => new SlimeAI(e)) },
            { EnemyTypes.Entry_LostSoul, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.Generic_MustacheSeeker1, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.Generic_MustacheSeeker4, new EnemyEntry(40, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.Generic_Turtle1, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.Generic_Turtle4, new EnemyEntry(40, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.Prime_vs_Forsaken_AttOff_Turret, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.Prime_vs_Slicer_DefOn, new EnemyEntry(10, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.BlackFerrets01_DisplayOnly, new EnemyEntry(16, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.BlackFerrets02_DisplayOnly, new EnemyEntry(16, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.SmashieBashie_DisplayOnly, new EnemyEntry(16, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
            { EnemyTypes.TheZoo_DisplayOnly, new EnemyEntry(16, EnemyDescription.Category.Normal, e => new StaticBehaviour { xOwner = e }) },
        };

        /// <summary>
        /// Checked in order and only at the start of the name. The first match is removed and the
        /// rest are ignored, so a name keeps any second prefix it carries.
        /// </summary>
        private static readonly string[] asNamePrefixes = { "TimeTemple_", "MtBloom_", "GhostShip_", "Desert_", "Boss_", "Special_", "Generic_", "_Winterland_" };

        /// <summary>
        /// Display name from the type name: area prefix dropped, words split ("MtBloom_PoisonFlower_Huge" gives "Poison Flower Huge").
        /// </summary>
        private static string GetDefaultName(EnemyTypes enType)
        {
            // ToString on an enum member gives its declared name, which is the text being
            // reshaped.
            string sName = enType.ToString();
            // The break means at most one prefix is removed: "Boss_Zhamla_RangedPlant" loses
            // "Boss_" only, and its remaining underscore later becomes a space, giving "Zhamla
            // Ranged Plant".
            foreach (string sPrefix in asNamePrefixes)
            {
                if (sName.StartsWith(sPrefix))
                {
                    sName = sName.Substring(sPrefix.Length);
                    break;
                }
            }
            // Built one character at a time. Each underscore becomes a space, and a space is
            // inserted before an uppercase letter that starts a new word.
            string sResult = "";
            for (int i = 0; i < sName.Length; i++)
            {
                char c = sName[i];
                if (c == '_')
                {
                    // Each underscore maps to exactly one space, and the continue skips the
                    // capital test for it.
                    sResult += " ";
                    continue;
                }
                // A space goes before an uppercase letter only when the previous character is
                // neither an underscore nor uppercase. Runs of capitals therefore stay together:
                // "ElmevoHAND" gives "Elmevo HAND". Digits count as not uppercase, so
                // "MustacheSeeker1" gives "Mustache Seeker1", with no space before the digit.
                if (i > 0 && char.IsUpper(c) && sName[i - 1] != '_' && !char.IsUpper(sName[i - 1]))
                {
                    sResult += " ";
                }
                sResult += c;
            }
            // An empty remainder would give an empty string, but every prefix listed here is
            // followed by more text in the shown type names.
            return sResult;
        }

        /// <summary>
        /// Fills (or refills, e.g. after a language change) the description dictionary and the
        /// sorted journal and card lists.
        /// </summary>
        public static void Init()
        {
            // Clearing the lists lets Init run again without duplicating journal rows. The
            // dictionary is not cleared, because each key is overwritten below.
            lxSortedDescriptions.Clear();
            lxSortedCardEntries.Clear();
            // Dictionary enumeration order is unspecified. Only the later OrderBy fixes the list
            // order, and ties within a level keep this enumeration order because OrderBy is a
            // stable sort.
            foreach (KeyValuePair<EnemyTypes, EnemyEntry> kv in denxEntries)
            {
                EnemyEntry xEntry = kv.Value;
                // Health grows with level: a normal enemy of level 10 has 170, a miniboss 8 times
                // and a boss 20 times that.
                int iHealth = 20 + 15 * xEntry.iLevel;
                // Worked values: a level 5 miniboss gets (20 + 75) × 8 = 760, and a level 22 boss
                // gets (20 + 330) × 20 = 7000.
                if (xEntry.enCategory == EnemyDescription.Category.Miniboss)
                {
                    iHealth *= 8;
                }
                else if (xEntry.enCategory == EnemyDescription.Category.Boss)
                {
                    iHealth *= 20;
                }
                // The default name comes from the type name alone.
                EnemyDescription xDesc = new EnemyDescription(kv.Key, GetDefaultName(kv.Key), xEntry.iLevel, iHealth);
                xDesc.enCategory = xEntry.enCategory;
                xDesc.enCardTypeOverride = xEntry.enCardTypeOverride;
                // Normal enemies are 16 units across, minibosses 32 and bosses 48.
                // GetEnemyInstance derives collider radii and animation cell size from this value.
                float fSize = xEntry.enCategory == EnemyDescription.Category.Normal ? 16f : (xEntry.enCategory == EnemyDescription.Category.Miniboss ? 32f : 48f);
                xDesc.v2ApproximateSize = new Vector2(fSize, fSize);
                // The midpoint sits half the size above the position: 8 up for a normal enemy, 24
                // up for a boss. The hitbox is centred there.
                xDesc.v2ApproximateOffsetToMid = new Vector2(0f, -fSize / 2f);
                // Normal enemies give their card on average after 100 kills; bosses give none.
                if (xEntry.enCategory == EnemyDescription.Category.Normal && kv.Key != EnemyTypes.Null && !kv.Key.ToString().EndsWith("_DisplayOnly"))
                {
                    // Minibosses also keep the constructor's card chance. Types with a card
                    // override still get 100 here, but they are dropped from the lists below, so
                    // only their shared entry shows.
                    xDesc.iCardDropChance = 100;
                }
                if (kv.Key == EnemyTypes.Desert_SolemBossSolgem)
                {
                    // The arcade's SolGem room takes the first entry off this boss's table
                    // (_RogueLike_InitBossRoom). No file gives the tables; this one drop is a pick.
                    xDesc.lxLootTable.Add(new DropChance(100000, ItemCodex.ItemTypes._Shield_SolemShield, 1));
                }
                // Indexer assignment adds a new key or replaces an existing one, so repeated Init
                // calls do not throw on duplicate keys.
                denxDescriptionDict[kv.Key] = xDesc;
            }
            // Ascending level. For example, the level 1 Rabbi, GreenSlime and Chicken come before
            // the level 2 Bee and RedSlime.
            foreach (EnemyDescription xDesc in denxDescriptionDict.Values.OrderBy(x => x.iLevel))
            {
                // The three seasonal knights point to SeasonKnight_CardEntry, so the journal shows
                // one level 19 knight row rather than three.
                if (xDesc.enType == EnemyTypes.Null || xDesc.enCardTypeOverride != EnemyTypes.Null || xDesc.enType.ToString().EndsWith("_DisplayOnly"))
                {
                    continue;
                }
                lxSortedDescriptions.Add(xDesc);
                // The card list is a subset of the journal list. SeasonHydra_CodexEntry is a boss
                // and has no card chance, so it is listed in the journal but not among cards.
                if (xDesc.iCardDropChance > 0)
                {
                    lxSortedCardEntries.Add(xDesc);
                }
            }
        }

        /// <summary>
        /// Looks up the description Init built. It cannot return null for a known key.
        /// </summary>
        public static EnemyDescription GetEnemyDescription(EnemyTypes enType)
        {
            if (denxDescriptionDict.ContainsKey(enType))
            {
                return denxDescriptionDict[enType];
            }
            // Thrown for any type without a stored description, including every type if Init has
            // not run yet.
            throw new Exception("Tried to fetch an enemy description that didn't exist! Name: " + enType.ToString());
        }

        /// <summary>
        /// Builds an enemy of the given type, loading its art into the region's content (the
        /// current region for NotLoaded). Bosses and minibosses get a Boss with a health bar.
        /// </summary>
        public static Enemy GetEnemyInstance(EnemyTypes enType, Level.WorldRegion enRegion)
        {
            // Throws through GetEnemyDescription if the type is unknown or Init has not run.
            EnemyDescription xDesc = GetEnemyDescription(enType);
            // NotLoaded falls back to the current region's content manager. Any other region must
            // already be a key of denxRegionContent, or the dictionary indexer throws
            // KeyNotFoundException. All textures below load into this manager.
            ContentManager Content = enRegion == Level.WorldRegion.NotLoaded ? Program.game.xLevelMaster.contRegionContent : Program.game.xLevelMaster.denxRegionContent[enRegion];

            Enemy xEnemy;
            // These three slime types get SlimeBoss whatever their category. Every other boss or
            // miniboss gets Boss, and normal enemies get plain Enemy.
            if (enType == EnemyTypes.PapaSlime || enType == EnemyTypes.RedPapaSlime || enType == EnemyTypes.Boss_ShadowSlime)
            {
                xEnemy = new SlimeBoss();
            }
            else if (xDesc.enCategory != EnemyDescription.Category.Normal)
            {
                xEnemy = new Boss();
            }
            else
            {
                xEnemy = new Enemy();
            }
            // The type and description are set first, because the later steps and the behaviour
            // factory read them from the enemy.
            xEnemy.enType = enType;
            xEnemy.xEnemyDescription = xDesc;

            #region Stats
            // Worked values: a level 10 normal enemy gets HP 170, ATK 33 and DEF 10, while a level
            // 22 boss gets HP 7000, ATK 69 and DEF 22.
            xEnemy.xBaseStats.iLevel = xDesc.iLevel;
            // The chained assignment starts the enemy at full health.
            xEnemy.xBaseStats.iBaseMaxHP = xEnemy.xBaseStats.iHP = xDesc.iMaxHealth;
            xEnemy.xBaseStats.iBaseATK = 3 + 3 * xDesc.iLevel;
            xEnemy.xBaseStats.iBaseDEF = xDesc.iLevel;
            if (xDesc.enCategory != EnemyDescription.Category.Normal)
            {
                // Bosses are Huge and minibosses Large. Normal enemies keep the BaseStats default.
                xEnemy.xBaseStats.enSize = xDesc.enCategory == EnemyDescription.Category.Boss ? BaseStats.BodySize.Huge : BaseStats.BodySize.Large;
                // Bosses are not knocked back or thrown into their hit animations by ordinary
                // blows: 10 (a pick) is above the breaking power of the players' swings (1 to 4).
                xEnemy.xBaseStats.SetDefaulKnockbackResistance(10);
            }
            // Appends the description's drops to the instance's list. PreLoadDrops reads this
            // list.
            xEnemy.lxLootTable.AddRange(xDesc.lxLootTable);
            #endregion

            // The component is replaced before the still animation is stored and the render
            // component registered below. Both steps therefore land on the distort component, and
            // replacing it afterwards would lose them.
            if (enType == EnemyTypes.TimeTemple_Echo)
            {
                // EchoOfMadnessAI sets the distortion pulses of its body (a PeriodicalDistortRC) as it spawns.
                xEnemy.xRenderComponent = new PeriodicalDistortRC(xEnemy) { xTransform = xEnemy.xTransform };
            }

            #region Animations
            // One still animation while the behaviour is made (a constructor may read the current
            // animation); AddAnimations then gives the behaviour's own set.
            Texture2D txSprite = Content.Load<Texture2D>("Sprites/Monster/" + enType.ToString());
            // The animation cell is twice the approximate size: 32 for normal enemies, 64 for
            // minibosses and 96 for bosses.
            int iCell = (int)xDesc.v2ApproximateSize.X * 2;
            // The pivot is centred horizontally and 4 above the bottom of the cell, which is (16,
            // 28) for a 32 cell. This id 0 animation faces down.
            xEnemy.xRenderComponent.dixAnimations[0] = new Animation(0, AnimationDirection.Down, txSprite, new Vector2(iCell / 2, iCell - 4), 6, 1, iCell, iCell);
            xEnemy.xRenderComponent.iActiveAnimation = 0;
            // The body is registered once, here. Later animation changes go into the same
            // component.
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xEnemy.xRenderComponent);
            #endregion

            #region Colliders
            // Half the approximate size: 8 for normal enemies, 16 for minibosses and 24 for
            // bosses.
            float fRadius = xDesc.v2ApproximateSize.X / 2f;
            if (enType == EnemyTypes.GhostShip_Fridge)
            {
                // LivingFridgeAI widens its box as it falls over.
                xEnemy.xCollisionComponent.xMovementCollider = new BoxCollider((int)(fRadius * 1.2f), (int)(fRadius * 0.6f), 0f, Vector2.Zero, xEnemy.xTransform, 10f, xEnemy);
            }
            else
            {
                // The movement sphere is 60% of the hitbox radius: 4.8 for a normal enemy and 14.4
                // for a boss. Enemies therefore overlap a little before they push each other.
                xEnemy.xCollisionComponent.xMovementCollider = new SphereCollider(fRadius * 0.6f, Vector2.Zero, xEnemy.xTransform, 10f, xEnemy);
            }
            // The hitbox uses the full radius at the raised midpoint, so it covers the body rather
            // than the feet.
            xEnemy.xCollisionComponent.AddHitboxCollider(new SphereCollider(fRadius, xDesc.v2ApproximateOffsetToMid, xEnemy.xTransform, 10f, xEnemy), Collider.ColliderLayers.Enemies);
            if (enType == EnemyTypes.GundamHand)
            {
                // The gundam's fists are placed by their code alone (GundamHandAI starts the smash
                // only with both resting exactly on their points), so they fly over walkers, who
                // shoved them off it; and they are hit where their punch hits (radius 21, 10 below
                // their point): the boss's sphere reached, as they rose to aim, into the arcade
                // room's door boxes, whose layer (2) their punch took, and it passed the players.
                xEnemy.xCollisionComponent.xMovementCollider.bIsFlying = true;
                ((SphereCollider)xEnemy.xCollisionComponent.lxHitboxColliders[0]).fRadius = 21f;
                // Index 0 is assumed to be the sphere added just above; the cast to SphereCollider
                // on the line before relies on that.
                xEnemy.xCollisionComponent.lxHitboxColliders[0].xLocalTransform.SetBoth(new Vector2(0f, 10f));
            }
            else if (enType == EnemyTypes.TimeTemple_TempleGuardianBoss)
            {
                // TempleGuardianAI glides its body to fixed spots and waits (Chillin) until it is
                // on them; some lie in boxes no mover passes (the arcade room's gate box reaches
                // GoTo_Top's spot; in the story it rises in its statue's box): only its code moves it.
                xEnemy.xCollisionComponent.xMovementCollider.bIsActive = false;
            }
            #endregion

            // Zhamla and Dalbedex are Boss category, so the as-casts here give a Boss instance.
            if (enType == EnemyTypes.TimeTemple_Zhamla)
            {
                // ZhamlaTaiMingAI fills the spell gauge of its own bar.
                (xEnemy as Boss).xHPRenderComponent = new ZhamlaTaiMingHPRenderComponent(xEnemy, Content, 211);
            }
            else if (enType == EnemyTypes.GhostShip_Dalbedex)
            {
                // Dalbedex's behaviour and bagmen crack and break his own bar.
                (xEnemy as Boss).xHPRenderComponent = new DalbedexBossHPRenderComponent(xEnemy, Content, 211);
            }
            else if (xEnemy is Boss)
            {
                (xEnemy as Boss).xHPRenderComponent = new MiniBossHPRenderComponent(xEnemy, Content, 211);
            }
            // The small health bar over an enemy, which some behaviours and bagmen take off
            // (ChickenAI, LoodAI, the mother plant's).
            xEnemy.rcRegularHPRenderComponent = new RegularEnemyHPRenderComponent(xEnemy);
            // Every enemy, boss or not, also gets the small overhead bar registered with the GUI
            // renderer.
            Program.game.xRenderMaster.RegisterGUIRenderComponent(xEnemy.rcRegularHPRenderComponent);
            // The spin collider has the same radius and offset as the hitbox. It is held only by
            // the spinner attack phase, which targets the Players layer, and is not added to the
            // collision component.
            if (xEnemy is SlimeBoss)
            {
                SlimeBoss xSlime = xEnemy as SlimeBoss;
                xSlime.xSpinnerAttackPhase = new AttackPhase(xEnemy);
                xSlime.xSpinnerAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                SphereCollider colSpin = new SphereCollider(fRadius, xDesc.v2ApproximateOffsetToMid, xEnemy.xTransform, 0f, xEnemy);
                colSpin.xAttackPhase = xSlime.xSpinnerAttackPhase;
                xSlime.xSpinnerAttackPhase.lxCurrentColliders.Add(colSpin);
                // Shadow textures follow the type name plus "Shadow", for example
                // "Sprites/Monster/PapaSlimeShadow".
                xSlime.xShadowSlaveRenderComp = new StaticRenderComponent(Content.Load<Texture2D>("Sprites/Monster/" + enType.ToString() + "Shadow"), xEnemy.xTransform);
            }

            // The behaviour is built only after stats, colliders, HP bars and the single still
            // animation exist, so its constructor can read them. The type-specific parts below are
            // attached to it after it exists.
            xEnemy.xBehaviour = denxEntries[enType].delBehaviour(xEnemy);
            if (xEnemy.xBehaviour is BirdieAI)
            {
                // Pecko's head, the five balls of its neck (BirdieAI.BallUpdate places them each
                // frame from the neck's base offsets of the body's animation) and its flight
                // shadow. Head looks 0 to 7 go clockwise from up, pecks (8 to 15) and rests after
                // a peck (16 to 23) in the same order; 100 and 102 are its dead head, facing right
                // and left. Like the bosses, ordinary blows do not throw it out of a peck.
                BirdieAI xBirdie = xEnemy.xBehaviour as BirdieAI;
                // Pecko's head, neck ball and shadow load from a "Pecko" folder rather than from
                // paths built from the type name.
                Texture2D txHead = Content.Load<Texture2D>("Sprites/Monster/Pecko/Head");
                xBirdie.xRCHead = new AnimatedRenderComponent(xEnemy) { xTransform = xEnemy.xTransform };
                // Head animations are kept by id. The ids run 0 to 23, then skip to 100 and 102.
                foreach (ushort iID in new ushort[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 100, 102 })
                {
                    // The facing byte is the id modulo 8, so id 13 faces direction 5, id 8 wraps
                    // to 0, and the dead heads 100 and 102 give 4 and 6.
                    xBirdie.xRCHead.dixAnimations[iID] = new Animation(iID, (byte)(iID % 8), txHead, new Vector2(12, 20), 4, 1, 24, 24, 0, 0, 1, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                }
                // The head starts on look 2 until BirdieAI changes it.
                xBirdie.xRCHead.iActiveAnimation = 2;
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xBirdie.xRCHead);
                Texture2D txBall = Content.Load<Texture2D>("Sprites/Monster/Pecko/NeckBall");
                // Five neck balls, indices 0 to 4 in lxBallz. Each is registered for sorted
                // drawing as it is added.
                for (int i = 0; i < 5; i++)
                {
                    xBirdie.lxBallz.Add(new StaticRenderComponent(txBall, xEnemy.xTransform));
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(xBirdie.lxBallz[i]);
                }
                xBirdie.xRCShadow = new StaticRenderComponent(Content.Load<Texture2D>("Sprites/Monster/Pecko/Shadow"), xEnemy.xTransform);
                // The two offset sets for keys 0 and 1 are mirror images, differing only in the
                // sign of X (12 against -12).
                xBirdie.AttachNeckOffsets(0, new Vector2(12, -23), new Vector2(12, -24), new Vector2(12, -24), new Vector2(12, -23));
                xBirdie.AttachNeckOffsets(1, new Vector2(-12, -23), new Vector2(-12, -24), new Vector2(-12, -24), new Vector2(-12, -23));
                xEnemy.xBaseStats.SetDefaulKnockbackResistance(10);
            }
            else if (xEnemy.xBehaviour is EchoOfMadnessAI)
            {
                // The echo's sword, which EchoOfMadnessAI.UpdateSword registers and moves with the
                // body: the body's animation ids (0 to 11), its flourish when idle (50 right, 51
                // left) and its spawn (100 right, 101 left, whose frames 13 and 14 light the
                // flames). Like the bosses, ordinary blows do not throw it out of a swing.
                AnimatedRenderComponent xSword = new AnimatedRenderComponent(xEnemy) { xTransform = xEnemy.xTransform };
                // The sword texture comes from a fixed folder, not from the type name.
                Texture2D txSword = Content.Load<Texture2D>("Sprites/Monster/Tai Ming/Echo Spirit/Sword");
                // Ids 8 and 9 are not created, so the sword has no animation for those body ids.
                foreach (ushort iID in new ushort[] { 0, 1, 2, 3, 4, 5, 6, 7, 10, 11, 50, 51, 100, 101 })
                {
                    // Frame counts: spawn ids (100 and above) have 19 frames; ids 6, 7, 10 and 11
                    // have 8; ids 0 to 5, 50 and 51 have 4.
                    int iFrames = iID >= 100 ? 19 : (iID >= 6 && iID < 50 ? 8 : 4);
                    // Even ids face right and odd ids face left. The spawn animations clamp on
                    // their last frame, and the others loop.
                    xSword.dixAnimations[iID] = new Animation(iID, iID % 2 == 0 ? AnimationDirection.Right : AnimationDirection.Left, txSword, new Vector2(iCell / 2, iCell - 4), 4, iFrames, iCell, iCell, 0, 0, iFrames, iID >= 100 ? Animation.LoopSettings.Clamp : Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                }
                // The sword is not registered here; it is only handed to the behaviour with its
                // first animation active.
                xSword.iActiveAnimation = 0;
                (xEnemy.xBehaviour as EchoOfMadnessAI).xSwordARC = xSword;
                xEnemy.xBaseStats.SetDefaulKnockbackResistance(10);
            }
            // Runs after the behaviour exists and before the skeleton swords below. Those swords
            // copy their ids and facings from the body animations this call leaves behind.
            AddAnimations(xEnemy, txSprite, iCell);
            if (xEnemy.xBehaviour is SkeletonAI || xEnemy.xBehaviour is CaptainBonesAI)
            {
                // The sword (seen in twilight) and its handle (seen outside it), which the
                // behaviour switches with the body's animations and fades by mode: each has the
                // body's animation ids and facings.
                AnimatedRenderComponent[] axSword = new AnimatedRenderComponent[2];
                // Part 0 loads "<type>Sword" and part 1 loads "<type>SwordHandle", for example
                // "Sprites/Monster/GhostShip_SkeletonSword".
                for (int i = 0; i < 2; i++)
                {
                    Texture2D txPart = Content.Load<Texture2D>("Sprites/Monster/" + enType.ToString() + (i == 0 ? "Sword" : "SwordHandle"));
                    axSword[i] = new AnimatedRenderComponent(xEnemy) { xTransform = xEnemy.xTransform };
                    // Mirrors each body animation by id and direction, so the behaviour can switch
                    // the body and both sword parts with the same id.
                    foreach (Animation xBody in xEnemy.xRenderComponent.dixAnimations.Values)
                    {
                        axSword[i].dixAnimations[xBody.iID] = new Animation(xBody.iID, xBody.byAnimationDirection, txPart, new Vector2(iCell / 2, iCell - 4), 6, 3, iCell, iCell, 0, 0, 4, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    }
                    // Both parts are registered for sorted drawing, whatever mode the behaviour
                    // starts in.
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(axSword[i]);
                }
                // Part 0 becomes the weapon and part 1 the handle, in both branches.
                if (xEnemy.xBehaviour is SkeletonAI)
                {
                    (xEnemy.xBehaviour as SkeletonAI).xWeapon = axSword[0];
                    (xEnemy.xBehaviour as SkeletonAI).xWeaponHandle = axSword[1];
                }
                else
                {
                    (xEnemy.xBehaviour as CaptainBonesAI).xWeapon = axSword[0];
                    (xEnemy.xBehaviour as CaptainBonesAI).xWeaponHandle = axSword[1];
                }
            }
            else if (xEnemy.xBehaviour is BrawlerBotAI)
            {
                // The shadow that BrawlerBotAI shows and moves at its landing spot while it jumps.
                (xEnemy.xBehaviour as BrawlerBotAI).xShadowRC = new StaticRenderComponent(Content.Load<Texture2D>("Sprites/Monster/" + enType.ToString() + "Shadow"), new TransformComponent(xEnemy.xTransform.v2Pos));
            }
            // The returned enemy is already registered with the render master (body, overhead bar
            // and any extra parts), and its textures are loaded into the region's content manager.
            return xEnemy;
        }

        /// <summary>
        /// The journal icon of an enemy type. With bNullIfNone, the Null type gives null instead of
        /// a blank texture.
        /// </summary>
        public static Texture2D GetEnemyDisplayIcon(EnemyTypes enType, ContentManager Content, bool bNullIfNone = true)
        {
            // Null has no icon asset. Callers choose between null and the shared blank texture.
            if (enType == EnemyTypes.Null)
            {
                return bNullIfNone ? null : RenderMaster.txNullTex;
            }
            // Icons follow the type name, for example "GUI/InGameMenu/Journal/EnemyIcons/Bee".
            // ContentManager.Load throws if that asset does not exist.
            return Content.Load<Texture2D>("GUI/InGameMenu/Journal/EnemyIcons/" + enType.ToString());
        }

        /// <summary>
        /// Loads the drop sprites of the enemy's loot table into the given content.
        /// </summary>
        public static void PreLoadDrops(Enemy xEnemy, ContentManager Content)
        {
            // An empty loot table loads nothing.
            foreach (DropChance xDrop in xEnemy.lxLootTable)
            {
                // The loaded texture is discarded. Because ContentManager caches assets by name,
                // later loads of the same drop return the cached texture, for example
                // "Items/DropAppearance/_Shield_SolemShield" for the SolGem boss.
                Content.Load<Texture2D>("Items/DropAppearance/" + xDrop.enItemToDrop.ToString());
            }
        }
    }
}
