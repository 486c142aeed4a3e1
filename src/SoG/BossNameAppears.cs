/*
 * Plays a boss introduction in two phases. First a portrait and name plate slide in over a greyed
 * scene. Then either a two-half Fight banner closes, flashes, holds and splits while the portrait
 * and plate slide out, or, for portrait-only bosses, the portrait and plate just slide out. The
 * static PreLoadIt loads a boss's textures into a content manager ahead of time, and the
 * constructor loads the same paths, sets layout offsets and flags, and plays one sound cue. After
 * that, Update must run once per frame to advance iCounter and raise bAtFight, bAtEnd, the
 * optional heal and the camera shake. PreRender reads the same iCounter, iGTFO and iTrueEnd to
 * draw the current frame into a dedicated render target and to set the global desaturation value;
 * for portrait-only intros it also raises bAtEnd itself.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    /// <summary>
    /// One instance drives one intro. Its state lives in public fields, and nothing here sets
    /// bAtFight or bAtEnd back to false, so each intro needs a new instance.
    /// </summary>
    public class BossNameAppears
    {
        /// <summary>
        /// Frame on which the intro ends and the Fight stage begins.
        /// </summary>
        private int iGTFO = 150;
        /// <summary>
        /// The end frame used by Update; the intro finishes 30 frames after it.
        /// </summary>
        private int iTrueEnd = 250;

        /// <summary>
        /// The portrait, name and flavour-text textures are set by the boss-specific branch of the
        /// constructor and stay null for EnemyTypes.Null. The plate pieces are loaded for every
        /// type.
        /// </summary>
        public Texture2D txPicture, txName, txFlavourText, txWholeBit,
                         txLeftBit, txMidBit, txRightBit;
        /// <summary>
        /// Compared in PreRender to draw the MarinoV2 clone sprites and the
        /// Desert_VegetableCardEntry tomato overlay.
        /// </summary>
        public EnemyCodex.EnemyTypes enType;
        /// <summary>
        /// Drawn only from iGTFO on, and only when bJustPortrait is false. Its height is split in
        /// half so the top and bottom can animate separately.
        /// </summary>
        public Texture2D txFight;
        /// <summary>
        /// Added to the fixed anchor (159, 238) in PreRender to place the portrait's top-left
        /// corner. An X below 90 also lengthens the slide-out distance.
        /// </summary>
        public Vector2 v2PortraitOffset;
        /// <summary>
        /// Extra downward shift for the plate, and for the name and flavour text that hang off it.
        /// Only EnragedToyMachine sets it, to 35.
        /// </summary>
        float fNameTagOffsetY = 0;
        /// <summary>
        /// Frames elapsed, incremented first thing in Update. It starts at 0, or at iGTFO for
        /// EnemyTypes.Null.
        /// </summary>
        public int iCounter = 0;
        /// <summary>
        /// The initializer applies only to bJustPortrait; the other flags default to false anyway.
        /// bAtFight and bAtEnd only ever change from false to true, so callers can poll them as
        /// one-way latches.
        /// </summary>
        public bool bHealOnFightSplit, bAtEnd, bAtFight, bNoPortrait, bFreezeFrame, bJustPortrait = false;

        /// <summary>
        /// Warms the content cache with this boss's textures so the constructor's loads later find
        /// them already loaded. An override region sends them to that region's content manager
        /// instead of the current one. Bosses not listed here only get the shared plate and banner
        /// textures.
        /// </summary>
        public static void PreLoadIt(EnemyCodex.EnemyTypes enType, Level.WorldRegion enOverrideRegion = Level.WorldRegion.NotLoaded)
        {
            // By default this is the current region's manager, the same one the constructor loads
            // from. A later constructor call in that region therefore gets these assets from the
            // manager's cache.
            ContentManager content = Program.GetTheGame().xLevelMaster.contRegionContent;
            // NotLoaded, the default, means no override. Any other region selects the manager
            // stored for it in denxRegionContent.
            if (enOverrideRegion != Level.WorldRegion.NotLoaded)
                content = Program.game.xLevelMaster.denxRegionContent[enOverrideRegion];

            // The five shared plate and banner textures are loaded for every type, before the
            // per-boss chain, including types the chain does not match.
            content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BossName_Whole");
            content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BossName_left");
            content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BossName_Mid");
            content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BossName_Right");
            content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Fight");

            // Each branch loads the same paths as the matching constructor branch. Unlike the
            // constructor, an unmatched type is not an error here; it just loads nothing more.
            if (enType == EnemyCodex.EnemyTypes.PapaSlime)
            {
                // The return values are discarded; only the caching side effect matters, so the
                // load order within a branch has no effect.
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GigaSlime_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GigaSlime");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GigaSlime02");
            }
            else if (enType == EnemyCodex.EnemyTypes.RedPapaSlime)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/FuriousGigaSlime_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/FuriousGigaSlime");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/FuriousGigaSlime02");
            }
            else if (enType == EnemyCodex.EnemyTypes.Vilya)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Vilya_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Vilya");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Vilya02");
            }
            else if (enType == EnemyCodex.EnemyTypes.GundamMain)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GUN-D4M_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GUN-D4M");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GUN-D4M02");
            }
            else if (enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/PowerFlower_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/PowerFlower");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/PowerFlower02");
            }
            else if (enType == EnemyCodex.EnemyTypes.Freddy)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BlackFerrets_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BlackFerrets");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BlackFerrets02");
            }
            else if (enType == EnemyCodex.EnemyTypes.PhaseMan)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Phaseman_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Phaseman");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Phaseman02");
            }
            else if (enType == EnemyCodex.EnemyTypes.Marino)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino02");
            }
            else if (enType == EnemyCodex.EnemyTypes.EnragedToyMachine)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/ToyFactory_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/ToyFactory");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/ToyFactory02");
            }
            else if (enType == EnemyCodex.EnemyTypes.AutumnFae)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Fae_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Fae");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Fae02");
            }
            else if (enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Hydras_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Hydras");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Hydras02");
            }
            else if (enType == EnemyCodex.EnemyTypes.WinterFae)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Winter_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Winter");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Winter02");
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Tessen_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Tessen");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Tessen02");
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm02");
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm_Recolor)
            {
                // The recolor shares the name texture with TimeTemple_GiantWorm but has its own
                // portrait and flavour text.
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm_Portrait2");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm02B");
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_MimicStage1)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Mimic_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Mimic");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Mimic02");
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_MimicStage2)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicElder_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicElder");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicElder02");
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_MimicStage3)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicAncient_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicAncient");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicAncient02");
            }
            else if (enType == EnemyCodex.EnemyTypes.MarinoV2)
            {
                // MarinoV2 needs five textures: the two clone sprites drawn around the portrait,
                // its own portrait and flavour text, and the name texture it shares with Marino.
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneBack");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneFrontB");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_PortraitB");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/marino02b");
            }
            else if (enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Sol-Gem_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/sol-gem");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/sol-gem02");
            }
            else if (enType == EnemyCodex.EnemyTypes.GhostShip_CaptainBones)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Bones_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Bones");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Bones02");
            }
            else if (enType == EnemyCodex.EnemyTypes.Desert_VegetableCardEntry)
            {
                // Four textures, including the tomato overlay that PreRender draws in front of the
                // plate.
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Farmamera_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Farmamera_PortraitTomato");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Farmamera02");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Farmamera");
            }
            else if (enType == EnemyCodex.EnemyTypes.GhostShip_EvilEye)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/EvilEye_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/EvilEye");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/EvilEye02");
            }
            else if (enType == EnemyCodex.EnemyTypes.BossTroll)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Remedi_Portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Remedi");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Remedi02");
            }
            else if (enType == EnemyCodex.EnemyTypes.Boss_Bishop)
            {
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/bishop_portrait");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/bishop");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/bishop02");
            }
        }

        /// <summary>
        /// Loads the textures and layout for one boss and starts its sound cue. iCounter then
        /// drives the whole sequence: intro until iGTFO, then either the Fight banner or a
        /// portrait-only slide-out.
        /// </summary>
        public BossNameAppears(EnemyCodex.EnemyTypes enType, bool bHealOnFightSplit = false)
        {
            // Consumed once by Update at iGTFO + 4, which clears the flag before healing.
            this.bHealOnFightSplit = bHealOnFightSplit;

            // Always the current region's manager. PreLoadIt's override region has no counterpart
            // here.
            ContentManager content = Program.GetTheGame().xLevelMaster.contRegionContent;

            // Loaded for every type, including Null, because the Fight banner and its half height
            // are needed even when there is no portrait.
            txWholeBit = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BossName_Whole");
            txLeftBit = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BossName_left");
            txMidBit = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BossName_Mid");
            txRightBit = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BossName_Right");
            txFight = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Fight");

            // Stored before the branch chain. PreRender compares it for the MarinoV2 clones and
            // the tomato overlay.
            this.enType = enType;
            // Exactly one branch runs. Each sets the three portrait textures and v2PortraitOffset,
            // and some also set the portrait-only or freeze flags or shift the timing.
            if (enType == EnemyCodex.EnemyTypes.GundamMain)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GUN-D4M_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GUN-D4M");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GUN-D4M02");

                // The resting portrait sits at (159 - 45, 238 - 224) = (114, 14).
                v2PortraitOffset = new Vector2(-45, -224);
            }
            else if (enType == EnemyCodex.EnemyTypes.PapaSlime)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GigaSlime_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GigaSlime");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/GigaSlime02");

                v2PortraitOffset = new Vector2(186, -179);
            }
            else if (enType == EnemyCodex.EnemyTypes.RedPapaSlime)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/FuriousGigaSlime_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/FuriousGigaSlime");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/FuriousGigaSlime02");

                v2PortraitOffset = new Vector2(186, -179);
                bJustPortrait = false;
            }
            else if (enType == EnemyCodex.EnemyTypes.Vilya)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Vilya_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Vilya");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Vilya02");

                v2PortraitOffset = new Vector2(110, -203);
            }
            else if (enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/PowerFlower_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/PowerFlower");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/PowerFlower02");

                v2PortraitOffset = new Vector2(154, -170);
            }
            else if (enType == EnemyCodex.EnemyTypes.Freddy)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BlackFerrets_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BlackFerrets");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/BlackFerrets02");

                v2PortraitOffset = new Vector2(110, -203);
            }
            else if (enType == EnemyCodex.EnemyTypes.PhaseMan)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Phaseman_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Phaseman");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Phaseman02");

                v2PortraitOffset = new Vector2(125, -234);
            }
            else if (enType == EnemyCodex.EnemyTypes.Marino)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino02");

                v2PortraitOffset = new Vector2(175, -184);
            }
            else if (enType == EnemyCodex.EnemyTypes.EnragedToyMachine)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/ToyFactory_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/ToyFactory");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/ToyFactory02");

                // An X of 0 puts the portrait at x = 159 at rest, and the 35 below pushes the
                // plate group down to y = 273.
                v2PortraitOffset = new Vector2(0, -270);
                fNameTagOffsetY = 35;
            }
            else if (enType == EnemyCodex.EnemyTypes.AutumnFae)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Fae_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Fae");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Fae02");

                v2PortraitOffset = new Vector2(110, -203);
            }
            else if (enType == EnemyCodex.EnemyTypes.SeasonHydra_Summer)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Hydras_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Hydras");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Hydras02");

                v2PortraitOffset = new Vector2(0, -235);
            }
            else if (enType == EnemyCodex.EnemyTypes.WinterFae)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Winter_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Winter");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Winter02");

                v2PortraitOffset = new Vector2(60, -227);
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_TempleGuardianBoss)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Tessen_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Tessen");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Tessen02");

                v2PortraitOffset = new Vector2(0, -210);
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm02");

                v2PortraitOffset = new Vector2(40, -200);
                // Portrait-only means three things. After iGTFO, PreRender takes the slide-out
                // branch with no Fight banner. Update skips the camera shake. The constructor
                // plays the portrait-only cue.
                bJustPortrait = true;
                bFreezeFrame = true;

            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_GiantWorm_Recolor)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm_Portrait2");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Thorn-Worm02B");

                // Same name texture as the plain worm, but the portrait rests 100 pixels further
                // right.
                v2PortraitOffset = new Vector2(140, -200);
                bJustPortrait = true;
                bFreezeFrame = true;
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_Zhamla)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Zhamla_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Zhamla");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Zhamla02");

                v2PortraitOffset = new Vector2(-50, -266);
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_MimicStage1)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Mimic_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Mimic");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Mimic02");

                // Because this boss is portrait-only, PreRender normally ends it at frame 230,
                // which is iGTFO 210 plus 20. Update's fallback end moves to frame 341.
                v2PortraitOffset = new Vector2(250, -134);
                bJustPortrait = true;
                bFreezeFrame = true;
                // Mimic stage 1 holds its portrait 60 frames longer. Both limits move together so
                // the gap between the Fight stage and the end stays the same.
                iGTFO += 60;
                iTrueEnd += 60;
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_MimicStage2)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicElder_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicElder");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicElder02");

                v2PortraitOffset = new Vector2(140, -200);
                // Stage 2 is not portrait-only, so it gets the Fight banner and the shake.
                bFreezeFrame = true;
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_MimicStage3)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicAncient_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicAncient");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/MimicAncient02");

                v2PortraitOffset = new Vector2(15, -236);
                bFreezeFrame = true;
            }
            else if (enType == EnemyCodex.EnemyTypes.MarinoV2)
            {
                // The portrait is Marino_PortraitB, while the name texture is the plain Marino
                // one.
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_PortraitB");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/marino02b");
                // The extra textures loaded here are not stored; they are fetched again by path
                // while drawing. Loading them here keeps that later load from hitting the disk
                // mid-animation.
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneFrontB");
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneBack");

                // Same offset as Marino, so the clones spread around the same resting point.
                v2PortraitOffset = new Vector2(175, -184);
            }
            else if (enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Sol-Gem_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/sol-gem");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/sol-gem02");

                v2PortraitOffset = new Vector2(0, -210);
            }
            else if (enType == EnemyCodex.EnemyTypes.Desert_VegetableCardEntry)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Farmamera_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Farmamera");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Farmamera02");
                // The tomato overlay is loaded ahead of time so the by-path load during drawing
                // finds it already cached.
                content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Farmamera_PortraitTomato");

                v2PortraitOffset = new Vector2(73, -238);
            }
            else if (enType == EnemyCodex.EnemyTypes.GhostShip_CaptainBones)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Bones_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Bones");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Bones02");

                v2PortraitOffset = new Vector2(120, -230);
            }
            else if (enType == EnemyCodex.EnemyTypes.GhostShip_EvilEye)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/EvilEye_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/EvilEye");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/EvilEye02");

                v2PortraitOffset = new Vector2(198, -170);
                // Portrait-only, but without bFreezeFrame.
                bJustPortrait = true;
            }
            else if (enType == EnemyCodex.EnemyTypes.Boss_Bishop)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/bishop_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/bishop");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/bishop02");

                v2PortraitOffset = new Vector2(48, -230);
                bJustPortrait = true;
            }
            else if (enType == EnemyCodex.EnemyTypes.GhostShip_Dalbedex)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Dalbedex_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Dalbedex");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Dalbedex02");

                v2PortraitOffset = new Vector2(120, -209);
            }
            else if (enType == EnemyCodex.EnemyTypes.BossTroll)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Remedi_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Remedi");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Remedi02");

                // An X of 0 is below 90, so the slide-out distance becomes 400 + 90 = 490 pixels.
                v2PortraitOffset = new Vector2(0, -248);
            }
            else if (enType == EnemyCodex.EnemyTypes.Boss_MotherPlant)
            {
                txPicture = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Shruboss_Portrait");
                txName = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Shruboss");
                txFlavourText = content.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Shruboss02");

                v2PortraitOffset = new Vector2(195, -235);
                bJustPortrait = true; bFreezeFrame = false;
            }
            else if (enType == EnemyCodex.EnemyTypes.Null)
            {
                // With no boss, the counter starts at the Fight frame, so only the banner, its cue
                // and the optional heal play. bNoPortrait keeps the empty portrait textures from
                // being drawn.
                iCounter = iGTFO;
                bNoPortrait = true;
                // Set here because Update checks iCounter == iGTFO only after incrementing, so a
                // counter that starts at iGTFO never hits that frame. The heal at iGTFO + 4 and
                // the shake at iGTFO + 10 still fire.
                bAtFight = true;
            }
            else throw new Exception("Tried bossname no boss is not yes? " + enType.ToString());

            // Exactly one of three cues plays. bJustPortrait takes precedence, and Null can only
            // reach the Fight cue because it never sets bJustPortrait.
            if (bJustPortrait)
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue(@"BossIntroduction_Portraitonly");
            else if(enType != EnemyCodex.EnemyTypes.Null)
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue(@"BossIntroduction");
            else
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue(@"BossIntroduction_Fight");
        }

        /// <summary>
        /// Call once per frame. All timings in this class count frames, not seconds.
        /// </summary>
        public void Update()
        {
            // The counter is incremented before any check, so the first call tests frame 1. With
            // the defaults, bAtEnd first becomes true at frame 281, or at frame 341 for Mimic
            // stage 1.
            iCounter++;
            // The intro reports finished 30 frames after iTrueEnd, giving the Fight banner time to
            // split apart and leave.
            if (iCounter > iTrueEnd + 30)
                bAtEnd = true;

            // bAtFight is set on exactly this frame. Any code that changes iCounter must not skip
            // over iGTFO, or the Fight stage never starts.
            if (iCounter == iGTFO)
                bAtFight = true;
            else if (iCounter == iGTFO + 4)
            {
                // Healing happens once, 4 frames into the Fight stage. The flag is cleared first
                // so a repeated frame cannot heal twice.
                if (bHealOnFightSplit)
                {
                    bHealOnFightSplit = false;
                    Program.game._Players_RefreshHPAndReusables(true);
                }
            }
            // The camera shake lines up with the banner halves meeting at i = 10. Portrait-only
            // intros have no banner, so they get no shake.
            if (iCounter == iGTFO + 10 && !bJustPortrait)
                Program.GetTheGame().xCamera.SetShake(50);
        }

        /// <summary>
        /// Draws the intro into its own render target, cleared to transparent each frame. It also
        /// sets the scene desaturation amount each frame.
        /// </summary>
        public void PreRender(SpriteBatch spriteBatch)
        {
            // Drawing into this target replaces the current render target. The caller must set the
            // back buffer again afterwards.
            Program.game.GraphicsDevice.SetRenderTarget(RenderMaster.rt2dBossNameTarget);
            // The transparent clear keeps areas without sprites see-through in the target, and it
            // also wipes the previous frame's drawing.
            Program.game.GraphicsDevice.Clear(Color.Transparent);

            // Fixed anchor for both phases. Its Y plus fNameTagOffsetY is the plate's Y
            // throughout, and its X is where the plate starts its slide-out.
            Vector2 v2Offset = new Vector2(159, 238);
            // Intro phase, frames 0 to iGTFO - 1. Every effect window below ends by frame 59, so
            // from frame 60 until iGTFO the image is static.
            if (iCounter < iGTFO)
            {
                // Frame limits: iI ends the linear slide, iII ends the eased slide and starts the
                // MarinoV2 clones, and iIIIA to iIII is the gleam window.
                int iI = 10, iII = 25, iIIIA = 20, iIII = 40;
                // These defaults hold after the slide. A width grade of 1 puts the plate at rest,
                // and a desaturation value of 0 keeps the scene grey from frame 10 until iGTFO.
                float fWidthGrade = 1f, fDesatAmt = 0f, fDesatBase = 0.09f;

                if (iCounter < iI)
                {
                    // For the first iI frames the plate slides in linearly to 91% of its travel,
                    // and the scene desaturation ramps from 0 to 1, then holds until the Fight
                    // stage. fDesaturatePostProcess is the colour kept (1 is full colour), so it
                    // falls from 1 to 0. For example, frame 5 gives a width grade of 0.455 and
                    // desaturation of 0.5.
                    fWidthGrade = iCounter / (float)iI * (1f - fDesatBase);
                    fDesatAmt = 1f - iCounter / (float)iI;
                }
                else if (iCounter < iII)
                {
                    // The Hermite curve runs from 0 to 1 with tangents 0.9 and 0.1, so the plate
                    // starts fast and settles gently. It covers the last fDesatBase (9%) of the
                    // width, after the linear part reached 0.91 at frame 10.
                    float f = MathHelper.Hermite(0, 0.9f, 1, 0.1f, (iCounter - iI) / (float)(iII - iI));
                    // Frame 10 gives exactly 0.91, joining the linear part, and frame 24 stays
                    // just short of 1. From frame 25 the default of 1 takes over.
                    fWidthGrade = 1f - fDesatBase + fDesatBase * f;
                }

                // Stays null outside frames 20 to 39. The drawing code below uses that null to
                // skip restarting the batch for the plate.
                Effect ef = null;
                if (iCounter >= iIIIA && iCounter < iIII)
                {
                    ef = Program.GetTheGame().dsxEffects["ShaderGleam"].xEffect;
                    // Frames into the gleam window, 0 to 19, over a span of 20.
                    int i = iCounter - iIIIA;
                    float iMax = iIII - iIIIA;
                    // Band width, in the same units as the sweep position passed as foo.
                    float widthA = 0.08f;
                    // The gleam position sweeps from -2*width to 1 over frames 20 to 39, so the
                    // band starts fully off the left edge and ends past the right. For example,
                    // frame 30 gives -0.16 + 0.5 * 1.16 = 0.42.
                    float fl = (-widthA * 2) + (i / iMax) * (1 + (widthA * 2));
                    ef.Parameters["foo"].SetValue(fl);
                    ef.Parameters["gleamWidth"].SetValue(widthA);
                }

                // Null outside frames 20 to 59. When set, only the name texture is drawn through
                // the flash shader.
                Effect ef2 = null;
                int i2 = 20, iII2 = 60;
                // The white flash rises linearly to 1 over the first half of frames 20 to 59 and
                // falls back over the second half. The half-length is 20 frames, so frame 30 gives
                // 0.5 and frame 40 gives 1.
                float fFlashWhiteMax = (iII2 - i2) / 2;
                if ((iCounter >= i2 && iCounter < iII2))
                {
                    ef2 = Program.GetTheGame().dsxEffects["FlashWhite"].xEffect;

                    float f2 = 1f;
                    // At frame 40 the rising case no longer applies and the falling formula gives
                    // 1. Frame 59 gives 1 - 19 / 20 = 0.05.
                    if ((iCounter - i2) < fFlashWhiteMax)
                        f2 = ((iCounter - i2)) / fFlashWhiteMax;
                    else
                        f2 = 1f - ((iCounter - i2 - fFlashWhiteMax)) / fFlashWhiteMax;
                    ef2.Parameters["WhiteGrade"].SetValue(f2);
                }

                // Written on every intro frame. From frame 10 on it is always 0.
                Program.GetTheGame().xRenderMaster.fDesaturatePostProcess = fDesatAmt;

                // The name plate's left edge moves from x = 640 (offscreen) to 162 as fWidthGrade
                // goes from 0 to 1. It is snapped to whole pixels so point sampling does not
                // shimmer.
                Vector2 v2B = Utility.Vector2_ToInts(new Vector2(640f - 478f * fWidthGrade, v2Offset.Y + fNameTagOffsetY));

                // Point sampling with clamping keeps the pixel art sharp. Deferred mode draws in
                // call order, so each later Draw lands on top.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                float thingy = 0f;
                // Portraits wider than 400 pixels get their extra width added before scaling by
                // fWidthGrade and removed after it. This keeps wide portraits starting further off
                // the left edge.
                if (txPicture.Width > 400)
                    thingy = txPicture.Width - 400;
                // The clones are drawn before the portrait so the portrait covers their overlap.
                // They appear only from frame 26, the first frame after iII.
                if (enType == EnemyCodex.EnemyTypes.MarinoV2)
                {
                    if (iCounter > iII)
                    {
                        // Frame 26 gives 0.25 and frame 29 reaches 1, after which the clamp holds
                        // the full spread.
                        float f = (iCounter - iII) / 4f;
                        f = Math.Min(1f, f);
                        
                        // The clone sprites spread outward symmetrically from the portrait origin
                        // over 4 frames after iII. The negative origin values shift them up
                        // slightly, by 12 pixels for the back clones and 6 for the front ones.
                        spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneBack"), Utility.Vector2_ToInts(new Vector2(((v2Offset + v2PortraitOffset).X + thingy) * fWidthGrade - thingy, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * 87, -f * 12), 1f, SpriteEffects.None, 0);
                        spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneBack"), Utility.Vector2_ToInts(new Vector2(((v2Offset + v2PortraitOffset).X + thingy) * fWidthGrade - thingy, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * -87, -f * 12), 1f, SpriteEffects.None, 0);
                        spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneFrontB"), Utility.Vector2_ToInts(new Vector2(((v2Offset + v2PortraitOffset).X + thingy) * fWidthGrade - thingy, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * 52, -f * 6), 1f, SpriteEffects.None, 0);
                        spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneFrontB"), Utility.Vector2_ToInts(new Vector2(((v2Offset + v2PortraitOffset).X + thingy) * fWidthGrade - thingy, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * -52, -f * 6), 1f, SpriteEffects.None, 0);
                    }
                }
                // Example for PapaSlime, whose anchor X is 159 + 186 = 345. With a portrait 400
                // wide or narrower, thingy is 0, so x runs from 0 at frame 0 to 345 at rest. A
                // 500-wide portrait gives thingy 100 and starts at -100.
                spriteBatch.Draw(txPicture, Utility.Vector2_ToInts(new Vector2(((v2Offset + v2PortraitOffset).X + thingy) * fWidthGrade - thingy, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White);
                // Each shader only applies to a whole SpriteBatch, so the batch is ended and
                // restarted around the single sprite that needs it. The batch is then restarted
                // without the effect so later sprites draw normally.
                if (ef != null)
                {
                    // Ending here flushes the portrait, and any clones, without the effect before
                    // the gleam batch begins.
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, ef);
                }
                // The plate is the only sprite drawn with the gleam shader.
                spriteBatch.Draw(txWholeBit, v2B, null, Color.White);
                if (ef != null)
                {
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                }
                // The tomato overlay is drawn after the plate, so it sits in front of it, and it
                // slides with the portrait at a fixed offset of (302, 239).
                if (enType == EnemyCodex.EnemyTypes.Desert_VegetableCardEntry)
                {
                    spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Farmamera_PortraitTomato"), Utility.Vector2_ToInts(new Vector2(302, 239) + new Vector2(((v2Offset + v2PortraitOffset).X + thingy) * fWidthGrade - thingy, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White);
                }

                if (ef2 != null)
                {
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, ef2);
                }

                // The origin is the texture centre, so the name's middle lands 267 pixels right of
                // and 27 below the plate's top-left corner.
                spriteBatch.Draw(txName, v2B + new Vector2(267, 27), null, Color.White, 0, Utility.PointToVector2(txName.Bounds.Center), 1f, SpriteEffects.None, 0);
                if (ef2 != null)
                {
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                }
                // Top-centre origin: the flavour text is centred on plate x + 116 with its top
                // edge 11 pixels above the plate. It is drawn last, so it sits over everything
                // else.
                spriteBatch.Draw(txFlavourText, v2B + new Vector2(116, -11), null, Color.White, 0, new Vector2(txFlavourText.Bounds.Center.X, 0), 1f, SpriteEffects.None, 0);

                // Each Begin above is matched by exactly one End, including this last one, since
                // SpriteBatch does not allow a new Begin while a batch is still open.
                spriteBatch.End();
            }
            else
            {
                // From iGTFO on, the Fight banner plays along with the slide-out, unless the intro
                // is portrait-only.
                if (!bJustPortrait)
                {
                    // Frames since the Fight stage began.
                    int i = iCounter - iGTFO;
                    float fWidePart = 1f, fPortraitFadePt = 1f;
                    // Half the banner height, rounded down. It splits the source into top and
                    // bottom rectangles and sets how far off-screen the top half starts.
                    int iHeightPart = txFight.Height / 2;

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                    // Over i = 0 to 19, fWidePart goes from 0 to 0.95. From i = 20 both values are
                    // 1, leaving the plate at x = -841 and the portrait at its resting X plus the
                    // full slide distance.
                    if (i < 20)
                    {
                        fWidePart = i / 20f;
                        fPortraitFadePt = fWidePart;
                    }
                    if (i < 10)
                    {
                        // The banner's top and bottom halves slide in from above and below and
                        // meet at y = 117 when i reaches 10, since fWidePart * 2 is then 1.
                        spriteBatch.Draw(txFight, new Vector2(189, -iHeightPart + (int)((iHeightPart + 117) * fWidePart * 2)), new Rectangle(0, 0, txFight.Width, iHeightPart), Color.White);
                        // The bottom half starts at y = 360 and rises. At i = 10 it reaches 117 +
                        // iHeightPart, directly under the top half.
                        spriteBatch.Draw(txFight, new Vector2(189, (360) - (int)((360 - 117 - iHeightPart) * fWidePart * 2)), new Rectangle(0, iHeightPart, txFight.Width, iHeightPart), Color.White);
                    }
                    else if (i < 40)
                    {
                        // The whole banner is drawn through the flash shader over i = 10 to 39.
                        Effect ef = Program.GetTheGame().dsxEffects["FlashWhite"].xEffect;

                        float f2 = 1f;
                        int blahMin = 10;
                        int blahMax = 30;
                        // This is the same rise-and-fall flash as the intro, but over i = 10 to 29
                        // with a 10-frame half, so the flash peaks at i = 20.
                        float fFlashWhiteMax = (blahMax - blahMin) / 2;
                        // i = 15 gives 0.5 and i = 20 gives 1. Past i = 30 the falling formula
                        // would go negative, so Math.Max holds it at 0 until the branch ends at
                        // 39.
                        if ((i - blahMin) < fFlashWhiteMax)
                            f2 = (i - blahMin) / fFlashWhiteMax;
                        else
                            f2 = Math.Max(0f, 1f - ((i - blahMin - fFlashWhiteMax)) / fFlashWhiteMax);
                        ef.Parameters["WhiteGrade"].SetValue(f2);
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, ef);

                        // The whole banner is drawn at (189, 117), where the two halves met.
                        spriteBatch.Draw(txFight, new Vector2(189, 117), null, Color.White);

                        spriteBatch.End();
                        // Reopens a plain batch so the portrait and plate drawn below skip the
                        // flash.
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                    }
                    else if (i < 60)
                        spriteBatch.Draw(txFight, new Vector2(189, 117), null, Color.White);
                    else if (i < 80)
                    {
                        // After holding, the halves slide apart horizontally by 500 pixels over 20
                        // frames. Nothing is drawn from i = 80 on.
                        float f = (i - 60) / 20f;
                        // At i = 70, f = 0.5, so the top half sits at x = 439 and the bottom half
                        // at x = -61.
                        spriteBatch.Draw(txFight, new Vector2(189 + 500f * f, 117), new Rectangle(0, 0, txFight.Width, iHeightPart), Color.White);
                        spriteBatch.Draw(txFight, new Vector2(189 - 500f * f, 117 + iHeightPart), new Rectangle(0, iHeightPart, txFight.Width, iHeightPart), Color.White);
                    }
                    // Desaturation fades back from 1 to 0 as the portrait and plate slide out, so
                    // fDesaturatePostProcess returns from 0 to full colour, 1.
                    // fWidePart goes from 0 to 1, and the plate moves left by 1000 * fWidePart.
                    Program.GetTheGame().xRenderMaster.fDesaturatePostProcess = fPortraitFadePt;
                    
                    // At i = 10, fWidePart is 0.5, which puts the plate at x = 159 - 500 = -341.
                    Vector2 v2B = Utility.Vector2_ToInts(new Vector2(v2Offset.X - 1000f * fWidePart, v2Offset.Y + fNameTagOffsetY));

                    int thingy = 400;
                    // When the portrait offset X is below 90, the slide distance grows by the
                    // shortfall, so portraits placed further left still leave the screen. For
                    // example, offset -45 gives 400 - (-45 - 90) = 535 pixels.
                    if (v2PortraitOffset.X < 90)
                        thingy -= (int)v2PortraitOffset.X - 90;
                    // Only EnemyTypes.Null sets bNoPortrait, so this skips its null portrait
                    // textures and leaves just the banner.
                    if (!bNoPortrait)
                    {
                        if (enType == EnemyCodex.EnemyTypes.MarinoV2)
                        {
                            // The clones stay fully spread while sliding out, the same pose they
                            // reached by the end of the intro.
                            float f = 1f;
                            spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneBack"), Utility.Vector2_ToInts(new Vector2((v2Offset + v2PortraitOffset).X + thingy * fWidePart, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * 87, -f * 12), 1f, SpriteEffects.None, 0);
                            spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneBack"), Utility.Vector2_ToInts(new Vector2((v2Offset + v2PortraitOffset).X + thingy * fWidePart, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * -87, -f * 12), 1f, SpriteEffects.None, 0);
                            spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneFrontB"), Utility.Vector2_ToInts(new Vector2((v2Offset + v2PortraitOffset).X + thingy * fWidePart, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * 52, -f * 6), 1f, SpriteEffects.None, 0);
                            spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneFrontB"), Utility.Vector2_ToInts(new Vector2((v2Offset + v2PortraitOffset).X + thingy * fWidePart, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * -52, -f * 6), 1f, SpriteEffects.None, 0);
                        }
                        // The portrait slides right by thingy * fWidePart. For PapaSlime it moves
                        // from x = 345 to x = 745.
                        spriteBatch.Draw(txPicture, Utility.Vector2_ToInts(new Vector2((v2Offset + v2PortraitOffset).X + thingy * fWidePart, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White);
                        spriteBatch.Draw(txWholeBit, v2B, null, Color.White);
                        spriteBatch.Draw(txName, v2B + new Vector2(267, 27), null, Color.White, 0, Utility.PointToVector2(txName.Bounds.Center), 1f, SpriteEffects.None, 0);

                        spriteBatch.Draw(txFlavourText, v2B + new Vector2(116, -11), null, Color.White, 0, new Vector2(txFlavourText.Bounds.Center.X, 0), 1f, SpriteEffects.None, 0);
                    }

                    spriteBatch.End();
                }
                else
                {
                    // Frames since iGTFO. As in the Fight branch, the slide-out and the return to
                    // colour take 20 frames, but no banner is drawn.
                    int i = iCounter - iGTFO;
                    float fWidePart = 1f, fPortraitFadePt = 1f;
                    int iHeightPart = txFight.Height / 2;

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                    // This uses <= where the Fight branch uses <, so i = 20 still gives exactly 1
                    // for the slide and desaturation, matching the frame that sets bAtEnd.
                    if (i <= 20)
                    {
                        fWidePart = i / 20f;
                        fPortraitFadePt = fWidePart;
                    }
                    // bAtEnd is raised here in drawing code, and only if PreRender runs on the
                    // exact frame where i == 20. If that frame is not drawn, Update's iTrueEnd +
                    // 30 check ends the intro instead.
                    if (i == 20)
                    {
                        bAtEnd = true;
                    }
                    // At i = 10 the value is 0.5, halfway back to full colour.
                    Program.GetTheGame().xRenderMaster.fDesaturatePostProcess = fPortraitFadePt;

                    // Same plate and portrait slide formula as the Fight branch, so a
                    // portrait-only intro leaves along the same path.
                    Vector2 v2B = Utility.Vector2_ToInts(new Vector2(v2Offset.X - 1000f * fWidePart, v2Offset.Y + fNameTagOffsetY));

                    int thingy = 400;
                    if (v2PortraitOffset.X < 90)
                        thingy -= (int)v2PortraitOffset.X - 90;
                    if (!bNoPortrait)
                    {
                        if (enType == EnemyCodex.EnemyTypes.MarinoV2)
                        {
                            float f = 1f;
                            spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneBack"), Utility.Vector2_ToInts(new Vector2((v2Offset + v2PortraitOffset).X + thingy * fWidePart, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * 87, -f * 12), 1f, SpriteEffects.None, 0);
                            spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneBack"), Utility.Vector2_ToInts(new Vector2((v2Offset + v2PortraitOffset).X + thingy * fWidePart, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * -87, -f * 12), 1f, SpriteEffects.None, 0);
                            spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneFrontB"), Utility.Vector2_ToInts(new Vector2((v2Offset + v2PortraitOffset).X + thingy * fWidePart, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * 52, -f * 6), 1f, SpriteEffects.None, 0);
                            spriteBatch.Draw(CAS.RegionContent.Load<Texture2D>(@"GUI/HUD/Boss Introductions/Marino_Portrait_CloneFrontB"), Utility.Vector2_ToInts(new Vector2((v2Offset + v2PortraitOffset).X + thingy * fWidePart, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White, 0, new Vector2(f * -52, -f * 6), 1f, SpriteEffects.None, 0);
                        }
                        // After i = 20 the values stay at 1, so the portrait and plate keep
                        // drawing at their end positions on every later call.
                        spriteBatch.Draw(txPicture, Utility.Vector2_ToInts(new Vector2((v2Offset + v2PortraitOffset).X + thingy * fWidePart, v2Offset.Y + v2PortraitOffset.Y)), null, Color.White);
                        spriteBatch.Draw(txWholeBit, v2B, null, Color.White);
                        spriteBatch.Draw(txName, v2B + new Vector2(267, 27), null, Color.White, 0, Utility.PointToVector2(txName.Bounds.Center), 1f, SpriteEffects.None, 0);

                        spriteBatch.Draw(txFlavourText, v2B + new Vector2(116, -11), null, Color.White, 0, new Vector2(txFlavourText.Bounds.Center.X, 0), 1f, SpriteEffects.None, 0);
                    }

                    spriteBatch.End();
                }
            }
        }
    }
}
