/*
 * Builds the roguelike endgame bazaar scene, with every placement taken relative to one world
 * offset. The constructor only stores that offset; OnAdd does all the loading and spawning. OnAdd
 * loads four ending text lines and their font, adds the background statics, parallax pieces and
 * three drifting cloud layers, and then, outside arena practice, spawns birds, stands, NPCs, a
 * transmute bagman, health pickups, a blessing chest and a ground trigger. A Random seeded with
 * the run seed makes the bird spots and the chest drop repeat for the same seed. The remaining
 * fields hold cutscene, cloud and elevator state, and OnAdd leaves them at their starting values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;
using Watchers;

using Color = Microsoft.Xna.Framework.Color;
using SoundEffect = Microsoft.Xna.Framework.Audio.SoundEffect;
using SoundEffectInstance = Microsoft.Xna.Framework.Audio.SoundEffectInstance;

namespace Bagmen
{
    public partial class RogueLikeElmevoBazaarBagman : Bagman
    {
        #region FIELDS
        /// <summary>
        /// Both statics are loaded by OnAdd at depth -2000. The elevator sits at offset + (367,
        /// 125), the same corner used by the scene trigger's box.
        /// </summary>
        public StaticEnvironment xBKG,
                                 xElevator;

        /// <summary>
        /// World position of the bazaar's top-left corner. Every position in OnAdd is a local
        /// vector added to it.
        /// </summary>
        public Vector2 v2BazaarOffset;

        /// <summary>
        /// State fields start at -1 and counters at 0, and OnAdd does not change them.
        /// </summary>
        public int iElevatorState = -1,
                   iElevatorCounter = 0;

        public List<StaticRenderComponent> lxClouds = new List<StaticRenderComponent>();
        /// <summary>
        /// iNextCloud has no initializer, so it starts at 0 like the counter, while the state
        /// starts at -1.
        /// </summary>
        public int iCloudCounter = 0,
                   iCloudState = -1,
                   iNextCloud;
        int iCo = 0;

        /// <summary>
        /// The cutscene state and version start at -1 and the counter at 0, and OnAdd assigns none
        /// of them.
        /// </summary>
        public int iElmevoCutsceneState = -1,
                   iElmevoCutsceneCounter = 0,
                   iElmevoCutsceneVersion = -1;
        /// <summary>
        /// No list is created for this field here, so it stays null until assigned elsewhere.
        /// </summary>
        List<_Effect_MovingAnimated> lxElmevoPieces;
        SortedAnimated xElmevoSpawnBall,
                       xElmevoBlastHole;
        int iElmevoEndParticleStartNum;

        int iElmevoEndHandBobbing = 0;
        SortedAnimated xElmevoEndHand,
                       xElmevoEndBody;

        SortedAnimated xZhamlaBebe,
                       xZhamlaBebeNoShadow;
        SortedAnimated xSizou;
        SortedAnimated xTaiMingGuardA,
                       xTaiMingGuardB;

        SortedAnimated xFallingSparkBackLight;
        OutlineTextRenderComponent xTextRC_AndHisNameShallBe,
                                   xTextRC_ZhamlaMeer;

        RectangleRenderComponent rcEndBlinkTop,
                                 rcEndBlinkBot;

        /// <summary>
        /// Both string-keyed maps start empty, and OnAdd adds no keys.
        /// </summary>
        Dictionary<String, StateAndCount> dsxArbitraryCounters = new Dictionary<string, StateAndCount>();
        public Dictionary<String, float> dsfArbitraryValues = new Dictionary<string, float>();

        public SoundSystem.CueWrapper cueElmevoReassemble;
        SpriteFont fontEndingTexts;

        List<RenderComponent> lrcFinalFadeout = new List<RenderComponent>();
        /// <summary>
        /// A black rectangle covering 640 by 360 from the origin, created along with the object.
        /// </summary>
        RectangleRenderComponent rcDarkness = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);

        List<List<Vector2>> llv2CrackSmokeParticlePlaces = new List<List<Vector2>>();

        List<SortedAnimated> lxCracksAndPieces = new List<SortedAnimated>();

        List<SortedAnimated> lxExtraElmevoHands = new List<SortedAnimated>();
        /// <summary>
        /// After OnAdd this list always holds at least four entries, whether from the text,
        /// "Error!" or "..." padding.
        /// </summary>
        List<String> lsEndingTexts = new List<string>();
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Creates nothing in the world. The scene is built only when OnAdd runs.
        /// </summary>
        public RogueLikeElmevoBazaarBagman(Vector2 v2BazaarOffset)
        {
            this.v2BazaarOffset = v2BazaarOffset;
        }

        public override void OnAdd()
        {
            // When the library entry is empty, the reader is skipped entirely and the padding loop
            // below supplies all four lines.
            String s = CAS.GetLibraryText("DialogueSnippets", "ArcadeModeEndingText01");
            if (s != "")
            {
                System.IO.StringReader sr = new System.IO.StringReader(s);
                // Takes up to four lines. If a read throws, "Error!" is added in that line's
                // place, so the list still grows by one on every pass.
                for (int i = 0; i < 4; i++)
                {
                    try
                    {
                        String s2 = sr.ReadLine();
                        lsEndingTexts.Add(s2);
                    }
                    catch
                    {
                        lsEndingTexts.Add("Error!");
                    }
                }
                sr.Close();
            }
            // Pads to four entries. For example, an empty library text ends up as four "..."
            // lines.
            while (lsEndingTexts.Count < 4)
                lsEndingTexts.Add("...");

            // The font is looked up for the same library entry as the text, so both come from one
            // source.
            fontEndingTexts = CAS.GetAppropriateFont("DialogueSnippets", "ArcadeModeEndingText01", FontManager.FontType.Bold10);

            // Draws happen in a fixed order: eight for the birds, then one for the chest. The same
            // run seed therefore gives the same spots and drop, as long as that order is kept.
            Random rand = new Random(CAS.RogueLikeSession.iRunSeed);

            //Preload clouds
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeA");
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeB");
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeC");
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeD");
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeE");
            CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeF");

            #region BACKGROUND OBJECTS AND SUCH
            #region BASE THINGS
            // The elevator and the bazaar background share depth -2000 and a zero origin. The
            // stairs below use depth 0 with their own origin.
            xElevator = Program.game._LoadObject_LoadArbitraryStatic(
                "Bkg/ZoneX_RogueLike/Endgame/Bazaar/elevator",
                v2BazaarOffset + new Vector2(367, 125),
                Vector2.Zero, -2000);

            xBKG = Program.game._LoadObject_LoadArbitraryStatic(
               "Bkg/ZoneX_RogueLike/Endgame/Bazaar/Bazaar",
               v2BazaarOffset,
               Vector2.Zero, -2000);

            Program.game._LoadObject_LoadArbitraryStatic(
               "Bkg/ZoneX_RogueLike/Endgame/Bazaar/stairs",
               v2BazaarOffset + new Vector2(396, 181),
               new Vector2(21, 6), 0);

            #region Clouds

            // Snapshot of the player's health as a fraction, compared against 1.0 below. It is
            // raised by each health orb spawned, so it works as an estimate of health after
            // pickups.
            float fStartHealthPCT = CAS.LocalPlayer.xEntity.xBaseStats.HPAsPercentage;
            float fHealValuePerOrb = SpellVariable.Get(SpellVariable.Handle.Misc_HealthOrbHealingBase_Roguelike);
            // The better-healing treat adds a flat increase to the heal credited for each orb.
            if (CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Treat_BetterHealing))
                fHealValuePerOrb += SpellVariable.Get(SpellVariable.Handle.Misc_HealthOrbHealingFlatPCTIncrease_Treat);

            // Three floating pieces are registered as backgrounds. The first two share camera
            // origin offset (11, 111); the third uses 0.4 instead of 0.3 and its own origin (191,
            // 319).
            ParallaxRenderComponent xPRC = new ParallaxRenderComponent(
                CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/floatingC"),
                v2BazaarOffset + new Vector2(120, 261), new Vector2(0.3f, 0.3f));
            xPRC.v2CameraOriginOffset = v2BazaarOffset + new Vector2(11, 111);
            Program.game.xRenderMaster.RegisterBackground(xPRC);

            xPRC = new ParallaxRenderComponent(
                   CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/floatingB"),
                   v2BazaarOffset + new Vector2(58, 390), new Vector2(0.3f, 0.3f));
            xPRC.v2CameraOriginOffset = v2BazaarOffset + new Vector2(11, 111); ;
            Program.game.xRenderMaster.RegisterBackground(xPRC);

            xPRC = new ParallaxRenderComponent(
                CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/Chestfloor/floatingA"),
                v2BazaarOffset + new Vector2(666, 436), new Vector2(0.4f, 0.4f));
            xPRC.v2CameraOriginOffset = v2BazaarOffset + new Vector2(191, 319);
            Program.game.xRenderMaster.RegisterBackground(xPRC);

            // Eight close cloud textures, A to H, for the layer drawn in front.
            List<Texture2D> lxTextures = new List<Texture2D>();
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeA"));
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeB"));
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeC"));
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeD"));
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeE"));
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeF"));
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeG"));
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Close/TypeH"));

            // The close layer drifts at -0.4 in X within a 1450-wide band starting 718 below the
            // offset. It is registered above sorted objects, and an UpdateRenderComponent watcher
            // is added so it is updated as well as drawn.
            RenderComponent rc = new RC_ParallaxCloud(
                           lxTextures, new Vector2(1.0f),
                           10, 150, 1200, 600, new Vector2(-0.4f, 0),
                           new Rectangle((int)v2BazaarOffset.X, (int)(v2BazaarOffset.Y + 718), 1450, 224));
            Program.game.xRenderMaster.RegisterAboveSorted(rc);
            Program.game._EntityMaster_AddWatcher(new UpdateRenderComponent(rc), true);

            // A fresh list is built for each layer instead of clearing the one the previous layer
            // was given.
            lxTextures = new List<Texture2D>();

            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeA"));
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeB"));
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeE"));

            // The two far layers are registered as backgrounds and drift slower, at -0.25 and
            // -0.125. Their bands begin 326 and 9 below the offset, so the three layers stack from
            // the top down to the close layer.
            rc = new RC_ParallaxCloud(
                lxTextures, new Vector2(1.0f),
                10, 150, 1200, 600, new Vector2(-0.25f, 0),
                new Rectangle((int)v2BazaarOffset.X, (int)(v2BazaarOffset.Y + 326), 1450, 387));
            Program.game.xRenderMaster.RegisterBackground(rc);
            Program.game._EntityMaster_AddWatcher(new UpdateRenderComponent(rc), true);

            lxTextures = new List<Texture2D>();

            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeA"));
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeB"));
            lxTextures.Add(CAS.RegionContent.Load<Texture2D>("Effects/Ambient/Clouds/Far/TypeE"));

            rc = new RC_ParallaxCloud(
                lxTextures, new Vector2(1.0f),
                10, 150, 1200, 600, new Vector2(-0.125f, 0),
                new Rectangle((int)v2BazaarOffset.X, (int)(v2BazaarOffset.Y + 9), 1450, 399));
            Program.game.xRenderMaster.RegisterBackground(rc);
            Program.game._EntityMaster_AddWatcher(new UpdateRenderComponent(rc), true);

            #endregion Clouds

            #endregion BASE THINGS

            // Arena practice gets only the base scenery; every spawn below, including the trigger,
            // is skipped.
            if (CAS.RogueLikeSession.bInArenaPractice == false)
            {
                #region HAPPY BIRDS
                // Fifteen candidate bird spots in bazaar-local coordinates.
                List<Vector2> lv2 = new List<Vector2>();
                lv2.Add(new Vector2(332, 559));
                lv2.Add(new Vector2(224, 688));
                lv2.Add(new Vector2(574, 690));
                lv2.Add(new Vector2(577, 561));
                lv2.Add(new Vector2(434, 445));
                lv2.Add(new Vector2(287, 429));
                lv2.Add(new Vector2(266, 415));
                lv2.Add(new Vector2(556, 438));
                lv2.Add(new Vector2(444, 333));
                lv2.Add(new Vector2(502, 295));
                lv2.Add(new Vector2(320, 275));
                lv2.Add(new Vector2(499, 256));
                lv2.Add(new Vector2(292, 273));
                lv2.Add(new Vector2(406, 201));
                lv2.Add(new Vector2(442, 195));

                int iBirdCount = 8;

                // Each pick removes its spot from the list, so the eight birds never share a spot
                // and the fifteen candidates never run out.
                for (int i = 0, l = iBirdCount; i < l; i++)
                {
                    int iSpot = rand.Next(lv2.Count);
                    Vector2 v2 = lv2[iSpot];
                    lv2.RemoveAt(iSpot);

                    Program.game._SpecialConditions_AddRandomHappyBird(v2 + v2BazaarOffset, 0, 1);
                }
                #endregion HAPPY BIRDS

                #region BENCHES AND SHINES

                // Four stand statics at depth 0, each with its own origin vector.
                Program.game._LoadObject_LoadArbitraryStatic(
                    "Bkg/ZoneX_RogueLike/Endgame/Bazaar/stand_archery",
                    v2BazaarOffset + new Vector2(265, 547),
                    new Vector2(10, 75), 0);

                Program.game._LoadObject_LoadArbitraryStatic(
                    "Bkg/ZoneX_RogueLike/Endgame/Bazaar/stand_maracus",
                    v2BazaarOffset + new Vector2(521, 531),
                    new Vector2(23, 76), 0);

                Program.game._LoadObject_LoadArbitraryStatic(
                    "Bkg/ZoneX_RogueLike/Endgame/Bazaar/stand_shop",
                    v2BazaarOffset + new Vector2(495, 407),
                    new Vector2(22, 76), 0);

                Program.game._LoadObject_LoadArbitraryStatic(
                    "Bkg/ZoneX_RogueLike/Endgame/Bazaar/stand_potions",
                    v2BazaarOffset + new Vector2(284, 375),
                    new Vector2(23, 76), 0);

                #endregion BENCHES AND SHINES

                #region NURSE

                NPC xNurse = Program.game._EntityMaster_AddNPC(
                    NPCCodex.NPCTypes.RogueLike_Nurse,
                    v2BazaarOffset + new Vector2(361, 261));
                // A held timeshift crystal is swapped for a health potion dropped 14 pixels below
                // the nurse. The session flag is cleared, the inventory count is set to 0 and a
                // chat message is posted.
                if (CAS.RogueLikeSession.bHasTimeShiftCrystal == true)
                {
                    Program.game._EntityMaster_AddItem(
                        ItemCodex.ItemTypes._Consumable_HealthPotion,
                        v2BazaarOffset + new Vector2(361, 275),
                        0, 1, Vector2.Zero);

                    CAS.RogueLikeSession.bHasTimeShiftCrystal = false;
                    CAS.LocalPlayer.xInventory.SetItemAmount(
                        ItemCodex.ItemTypes._KeyItem_TimeshiftCrystal,
                        0);

                    CAS.AddChatMessage("'Nurse' turned your timeshift crystal into a health pot!");
                }
                #endregion NURSE

                #region BAGMEN NPCS

                // xNPC is reused for each NPC. Only the Maracus reference is kept, because it is
                // handed to the bagman.
                NPC xNPC = Program.game._EntityMaster_AddNPC(
                    NPCCodex.NPCTypes.Evergrind_MysteryDude,
                    v2BazaarOffset + new Vector2(519, 391));

                xNPC = Program.game._EntityMaster_AddNPC(
                    NPCCodex.NPCTypes.TaiMing_Tonique,
                    v2BazaarOffset + new Vector2(309, 355));

                xNPC = Program.game._EntityMaster_AddNPC(
                    NPCCodex.NPCTypes.Evergrind_Maracus,
                    v2BazaarOffset + new Vector2(544, 516));
                // Shifts only this NPC's drawn position down 6 pixels and turns off both of its
                // network sync flags.
                xNPC.xRenderComponent.v2OffsetRenderPos.Y += 6;

                xNPC.bSyncAnimationWithServer = false;
                xNPC.bSyncNetworkPosition = false;

                // The bagman gets the spot 28 pixels below the Maracus NPC and a reference to that
                // NPC.
                MaracasSkillTalentTransmuteBagman xBag = (MaracasSkillTalentTransmuteBagman)Program.game._EntityMaster_AddBagman(new MaracasSkillTalentTransmuteBagman(), 79);
                xBag.v2PlayerRunToSpot = v2BazaarOffset + new Vector2(545, 544);
                xBag.xMaracas = xNPC;

                xNPC = Program.game._EntityMaster_AddNPC(
                    NPCCodex.NPCTypes.Fields_LittleJohn,
                    v2BazaarOffset + new Vector2(300, 533));
                xNPC.xRenderComponent.v2OffsetRenderPos.Y += 8;

                #endregion

                #region MINI ELMEVOS AND SUCH

                Program.game._LoadObject_LoadArbitraryStatic(
                    "Bkg/ZoneX_RogueLike/minielmevo01",
                    v2BazaarOffset + new Vector2(358, 671),
                    new Vector2(19, 47), 0);

                Program.game._LoadObject_LoadArbitraryStatic(
                    "Bkg/ZoneX_RogueLike/minielmevo01",
                    v2BazaarOffset + new Vector2(473, 671),
                    new Vector2(19, 47), 0);

                // The no-health-orbs curse skips the two pickups here entirely, and the chest's
                // heal option is removed further down.
                if (CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs) == false)
                {
                    for (int iHealthOrb = 0; iHealthOrb < 2; iHealthOrb++)
                    {
                        // The orb and potion spots sit 5 pixels below the two mini Elmevo statues
                        // placed at the same X.
                        Vector2 v2 = iHealthOrb == 0 ? new Vector2(358, 676) : new Vector2(473, 676);

                        // An orb is spawned while the running estimate is below full, and a potion
                        // otherwise. For example, starting at 0.9 with 0.25 per orb, the first
                        // spot gets an orb that lifts the estimate to 1.15, so the second spot
                        // gets a potion.
                        if (fStartHealthPCT < 1.0f)
                        {
                            fStartHealthPCT += fHealValuePerOrb;
                            Program.game._EntityMaster_AddItem(
                                ItemCodex.ItemTypes._Orb_Health_Medium,
                                v2 + v2BazaarOffset,
                                0, 1, Vector2.Zero);
                        }
                        else
                        {
                            Program.game._EntityMaster_AddItem(
                                ItemCodex.ItemTypes._Consumable_HealthPotion,
                                v2 + v2BazaarOffset,
                                0, 1, Vector2.Zero);
                        }
                    }
                }
                #region CHESTS

                ElmevoStatueChest xArcadiaItem = Program.game._EntityMaster_AddDynamicEnvironment(
                    DynamicEnvironmentCodex.ObjectTypes._Elmevo_BigChest,
                    v2BazaarOffset + new Vector2(416, 616)) as ElmevoStatueChest;
                // The chest grants its drop locally and opens by itself within a distance of 40.
                xArcadiaItem.bGrantLocally = true;
                xArcadiaItem.fAutoOpenDistance = 40;
                // Five blessing options. Under the no-health-orbs curse the heal entry is removed,
                // leaving four.
                List<ItemCodex.ItemTypes> len = new List<ItemCodex.ItemTypes>();
                len.Add(ItemCodex.ItemTypes._ArcadiaBlessings_TonsOfGold);

                len.Add(ItemCodex.ItemTypes._ArcadiaBlessings_ThreeTalents);

                len.Add(ItemCodex.ItemTypes._ArcadiaBlessings_Level);
                len.Add(ItemCodex.ItemTypes._ArcadiaBlessings_Heal);
                len.Add(ItemCodex.ItemTypes._ArcadiaBlessings_GoldSkillPoint);

                if (CAS.WorldRogueLikeData.IsTreatCurseEquipped(RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs) == true)
                    len.Remove(ItemCodex.ItemTypes._ArcadiaBlessings_Heal);

                // A single seeded draw, made after the eight bird draws.
                xArcadiaItem.enMainDrop = len[rand.Next(len.Count)];

                // The estimate here already includes any orbs spawned above. For example, starting
                // at 0.8 with 0.25 per orb gives 1.05, so a heal blessing would be replaced by a
                // potion.
                if (xArcadiaItem.enMainDrop == ItemCodex.ItemTypes._ArcadiaBlessings_Heal &&
                    fStartHealthPCT >= 1.0f)
                {
                    xArcadiaItem.enMainDrop = ItemCodex.ItemTypes._Consumable_HealthPotion;
                }

                #endregion CHESTS

                #endregion MINI ELMEVOS AND SUCH

                #region SCENE TRIGGER
                // The trigger is added only when no replay is playing. Its 105 by 64 box matches
                // the elevator's corner, and it checks against players and runs on clients.
                GroundFlagTrigger xGFT = null;
                if (CAS.PlayingReplay == null)
                {
                    xGFT = new GroundFlagTrigger(
                        FlagCodex.FlagID._RogueBazaarTrigger_AKA_ElmevoIntroTrigger,
                        new BoxCollider((int)v2BazaarOffset.X + 367, (int)v2BazaarOffset.Y + 125, 105, 64),
                        new List<Collider>(), false);
                    xGFT.bCheckVsPlayers = true;
                    xGFT.bRunOnClients = true;
                    xGFT.bGatherFriends = true;
                    xGFT.bDisregardFlagOnClients = true;
                    Program.game.xLevelMaster.lxSceneTriggers.Add(xGFT);
                }
                #endregion SCENE TRIGGER
            }
            #endregion BACKGROUND OBJECTS AND SUCH
        }
        #endregion CONSTRUCTOR

    }
}
