/*
 * Builds the full description of the FirstPillarMountainTop zone in one static method and returns
 * it as a new LevelBlueprint. It covers zone metadata and music, background sprites, a waypoint
 * file, three zoning fields, bounds, four spawn points with their collider layers, two height
 * layers, a collider file, and long hand-placed lists of static and dynamic objects. Before
 * loading colliders, the method writes to static fields of the partial Loader class:
 * afCurrentHeightLayers, v2CurrentColliderOffset and lxCurrentSC. Those shared values therefore
 * hold this zone's data once the method has run. Collider data flows through one list that is at
 * the same time lxCurrentSC, the blueprint's invisible walls and the target of
 * LoadCollidersFromFile. The static and dynamic object lists are filled locally and attached to
 * the blueprint just before it is returned.
 */
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;

namespace LevelLoading {
    public partial class Loader {
        /// <summary>
        /// Each call starts from a new blueprint and new lists, so nothing from an earlier call
        /// leaks into the result except through the static fields, which this method resets or
        /// overwrites. The steps run in a fixed order. Shared state is reset first. Metadata and
        /// layout come next. The layer heights are computed and published, then colliders are
        /// loaded into the shared list. The object lists are filled and attached last.
        /// </summary>
        public static LevelBlueprint GetZone_PillarMountainZone01() {
            // Cleared first and set again only once the layer heights are built further down.
            // Between the two assignments the shared field holds no heights left over from an
            // earlier build.
            afCurrentHeightLayers = null;
            // Reset to zero along with the other shared state. The collider load further down also
            // passes Vector2.Zero as its own offset argument.
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint lbpTemp = new LevelBlueprint();
            // Static objects, filled in the order they are added below and handed to
            // lbpTemp.lxStaticLevelObjects at the end.
            List<LevelBlueprint.LevelObjectBlueprint> lxSOTemp = new List<LevelBlueprint.LevelObjectBlueprint>();
            // Dynamic objects. Every bush added below appears here and, at the same position, in
            // the static list. Crates and a barrel appear only here.
            List<LevelBlueprint.LevelObjectBlueprint> lxDOTemp = new List<LevelBlueprint.LevelObjectBlueprint>();
            // One list object with three owners: the shared lxCurrentSC, lbpTemp.lxInvisibleWalls
            // and the later LoadCollidersFromFile call. List is a reference type, so colliders
            // added by that call are visible through all three without another assignment.
            List<Collider> lxColliderTemp = new List<Collider>();
            lxCurrentSC = lxColliderTemp;
            //Level info
            lbpTemp.enZone = Level.ZoneEnum.FirstPillarMountainTop;
            // Content paths in this method are verbatim strings with forward slashes. The zone
            // name is one such path, set next to a short translation handle on the following line.
            lbpTemp.sZoneName = @"Bkg/PathDown/Zonetitle_PillarMountains";
            lbpTemp.sZoneNameTranslationHandle = "zt_pm";
            lbpTemp.sDialogueFiles = "PillarMountains";
            // The region and dialogue file name are both set to the Pillar Mountains. Music and
            // menu background are given as plain asset names without folders.
            lbpTemp.enRegion = Level.WorldRegion.PillarMountains;
            lbpTemp.sMenuBackground = "bg01_mountainvillage";
            lbpTemp.sDefaultMusic = "PillarMountains";
            //bkg
            lbpTemp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // The first background is drawn from the StartVillage folder at y -160. It is the only
            // sprite given a third Vector2 argument, (0.2, 0.2). The two PathDown/Top pieces use
            // the two-argument constructor.
            lbpTemp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/StartVillage/Paralaxie", new Vector2(0, -160), new Vector2(0.2f, 0.2f)));
            // Left is placed at the origin with no offset.
            lbpTemp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/PathDown/Top/Left", Vector2.Zero));
            // Right starts at x 1536, so the two Top pieces sit side by side along x. The level
            // bounds below are 2610 wide and 1038 high.
            lbpTemp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP(@"Bkg/PathDown/Top/Right", new Vector2(1536, 0)));
            //Elmevo
            lbpTemp.dsv2ElmevoWaypointFiles[@"Bkg/PathDown/Top/top.wpt"] = Vector2.Zero;
            //invisible wall
            lbpTemp.lxInvisibleWalls = lxColliderTemp;

            // Top-edge exit to FirstVillage_Outside. The first rectangle spans y 0 to 7 and the
            // second y 0 to 14, both around x 641 to 717. It is the only zoning field whose last
            // argument is 1 rather than 0.
            lbpTemp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(646, 0, 69, 7),
                                                             new Rectangle(641, 0, 76, 14), Level.ZoneEnum.FirstVillage_Outside, 1));
            // Bottom-edge exit to FirstPillarMountainMid. 1027 + 11 and 1008 + 30 both end at y
            // 1038, which is exactly the bottom of recLevelBounds. Changing the bounds height
            // would detach this field from the edge unless both rectangles move with it.
            lbpTemp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1952, 1027, 73, 11), 
                                                             new Rectangle(1952, 1008, 73, 30),
                                                              Level.ZoneEnum.FirstPillarMountainMid, 0));
            // The only zoning field built with a single rectangle. It sits inside the level at
            // (2056, 442), 34 by 7, rather than on an edge, and leads to
            // PillarMountains_BonusPillarTopHalf.
            lbpTemp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(2056, 442, 34, 7), Level.ZoneEnum.PillarMountains_BonusPillarTopHalf, 0));

            //Bounds
            lbpTemp.recLevelBounds = new Rectangle(0, 0, 2610, 1038);



            //Spawn
            lbpTemp.av2SpawnPoint = new Vector2[4];
            // av2SpawnPoint and aiSpawnColliderLayer are parallel arrays of length 4. Index i in
            // one pairs with index i in the other, so both must grow or shrink together. Point 0
            // at x 677 lies within the top exit's span of 646 to 715.
            lbpTemp.av2SpawnPoint[0] = new Vector2(677, 21);
            // Point 1 at (1986, 990) lies within the bottom exit's x span of 1952 to 2025 and just
            // above its rectangles, which start at y 1008.
            lbpTemp.av2SpawnPoint[1] = new Vector2(1986, 990);
            // Point 2 at (790, 240) lines up with none of the three zoning fields. It sits in the
            // upper-left area where most objects take layer argument 2.
            lbpTemp.av2SpawnPoint[2] = new Vector2(790, 240);
            // Point 3 at (2072, 453) lies within the bonus exit's x span of 2056 to 2090, 4 below
            // the bottom of its rectangle at y 449.
            lbpTemp.av2SpawnPoint[3] = new Vector2(2072, 453);
            // Filled index by index to match the spawn points above.
            lbpTemp.aiSpawnColliderLayer = new int[4];
            // Points 0 to 3 get layers 2, 1, 2, 1. Points 0 and 2 are the two spawn points near
            // the top-left area.
            lbpTemp.aiSpawnColliderLayer[0] = 2;
            // Points 1 and 3, at the bottom exit and the bonus exit, both use layer 1.
            lbpTemp.aiSpawnColliderLayer[1] = 1;
            lbpTemp.aiSpawnColliderLayer[2] = 2;
            lbpTemp.aiSpawnColliderLayer[3] = 1;
            //Layers available
            int[] aiLayersTemp = new int[2] { 0, 70 };
            // The blueprint keeps this int array itself, so aiLayerDefaultHeight and aiLayersTemp
            // are the same object. The loop below builds a separate float copy for the shared
            // field.
            lbpTemp.aiLayerDefaultHeight = aiLayersTemp;
            // Sized from aiLayersTemp, so adding a layer to the int list above grows the float
            // copy with it.
            float[] afTemp = new float[aiLayersTemp.Length];
            // Copied element by element because an int[] cannot be assigned to a float[]. With {0,
            // 70} the loop yields afTemp = {0f, 70f}.
            for (int i = 0; i < aiLayersTemp.Length; i++) {
                // Each int converts implicitly to float. Values of this size convert exactly.
                afTemp[i] = aiLayersTemp[i];
            }
            // Published only after the copy is complete and before the collider file is loaded
            // just below. That load gets lxColliderTemp, a zero offset and a final 0, and by then
            // every shared field set in this method already holds this zone's values.
            afCurrentHeightLayers = afTemp;
            //Colliders
            LoadCollidersFromFile(@"Bkg/PathDown/Top/PMT.col", lxColliderTemp, Vector2.Zero, 0);
            //Static objects
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_TopMid_BridgeRope,
                                                                                new Vector2(1172, 675), true, 0, 1));
            // The bridge rope above and the water pieces here use the five-argument constructor
            // with 0 and 1. Together with the waterfall, every object passing 0, 1 lies between x
            // 318 and 1172 and between y 573 and 957.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_WaterLeft,
                                                                                new Vector2(318, 602), true, 0, 1));
            // Right water piece at (648, 601), 330 to the right of the left piece at (318, 602).
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_WaterRight,
                                                                                new Vector2(648, 601), true, 0, 1));        
            // Cave water at (591, 573) is the highest of the 0, 1 water pieces.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_CaveWater,
                                                                                new Vector2(591, 573), true, 0, 1));
            // Ten stacked waterfall segments at x 719. For i = 0 to 9, y = 768 + 21 * i gives 768,
            // 789, 810 and so on up to 957. They are the only objects here given -1000 instead of
            // 0 as the fourth argument.
            for (int i = 0; i < 10; i++) {
                lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterFallMid,
                                                                              new Vector2(719, 768 + 21 * i), true, -1000, 1));
            }
            // The start piece at y 766 sits 2 above the first mid segment at 768. Moving the
            // loop's base y or spacing means moving this piece and the rocks with it.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterFallStart,
                                                                              new Vector2(719, 766), true, 0, 1));
            // Rocks at (711, 770) overlap the top of the waterfall column, 8 to the left of its x
            // of 719.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_WaterfallRocks,
                                                                              new Vector2(711, 770), true, 0, 1));
            // Water details use the three-argument constructor, as do most objects from here on.
            // Only entries passing 0, 1 or 0, 2 set the last two arguments.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail01,
                                                                              new Vector2(622, 611), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail02,
                                                                              new Vector2(744, 683), true));
            // _Effects_WaterDetail03 is placed three times, here and at (566, 635) and (493, 723).
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail03,
                                                                              new Vector2(686, 721), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail03,
                                                                              new Vector2(566, 635), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail03,
                                                                              new Vector2(493, 723), true));

            // Every object passing 0, 2 lies in the upper-left area, within x 449 to 919 and y 199
            // to 500. This covers this sign plus several birches, stumps, logs and stones, the
            // first bush group and three dynamic objects. Layer 2 is also the spawn collider layer
            // of points 0 and 2.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Sign,
                                                                              new Vector2(731, 205), true, 0, 2));
            // Birches with 0, 2 are grouped near the sign and around x 450 to 631, y 382 to 487.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch01,
                                                                              new Vector2(863, 229), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch02,
                                                                              new Vector2(631, 466), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch03,
                                                                              new Vector2(518, 487), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch02,
                                                                              new Vector2(473, 420), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch02,
                                                                              new Vector2(450, 382), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch03,
                                                                              new Vector2(504, 386), true, 0, 2));

            // Birches from here on take the three-argument form and are spread over the rest of
            // the map, x 923 to 2251.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch01,
                                                                              new Vector2(923, 568), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch03,
                                                                              new Vector2(1428, 525), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch02,
                                                                              new Vector2(1690, 773), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch01,
                                                                              new Vector2(1761, 853), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch02,
                                                                              new Vector2(2191, 581), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch01,
                                                                              new Vector2(2235, 609), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch03,
                                                                              new Vector2(2251, 776), true));

            // Two stumps in the upper-left area take 0, 2. The remaining five, from x 972 to 2002,
            // use the three-argument form.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                                                                              new Vector2(558, 446), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                                                                              new Vector2(666, 482), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                                                                              new Vector2(972, 535), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                                                                              new Vector2(1001, 579), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                                                                              new Vector2(1529, 450), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                                                                              new Vector2(1776, 612), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01,
                                                                              new Vector2(2002, 740), true));

            // All seven big stones use the three-argument form. Most sit on the right side,
            // between x 1685 and 2191, with one at (846, 720) near the waterfall.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone01,
                                                                              new Vector2(1685, 479), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone01,
                                                                              new Vector2(2139, 855), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone04,
                                                                              new Vector2(2043, 691), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone04,
                                                                              new Vector2(2191, 825), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone04,
                                                                              new Vector2(846, 720), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone03,
                                                                              new Vector2(1716, 664), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone03,
                                                                              new Vector2(2181, 674), true));

            // Two fence pieces at the same y of 918, 132 apart in x (1922 and 2054). They bracket
            // the bottom exit's x span of 1952 to 2025, above its rectangles that start at y 1008.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_FenceHorizontal4PieceLightBrown,
                                                                              new Vector2(1922, 918), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_FenceHorizontal4PieceLightBrown,
                                                                              new Vector2(2054, 918), true));
            // The bucket at (1710, 331) belongs to the group of objects around the tent further
            // down.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Bucket_Water,
                                                                              new Vector2(1710, 331), true));

            // Two single logs in the upper-left area carry 0, 2. The others below use the
            // three-argument form.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_OneLonely,
                                                                              new Vector2(588, 456), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_OneLonely,
                                                                              new Vector2(608, 497), true, 0, 2));

            // Single log at (1100, 670), near the bridge rope at (1172, 675).
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_OneLonely,
                                                                              new Vector2(1100, 670), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_OneLonely,
                                                                              new Vector2(1502, 533), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_OneLonely,
                                                                              new Vector2(1502, 533), true));
            // The only branch-log pile with 0, 2, at (579, 500), next to the two single logs at
            // (588, 456) and (608, 497).
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch,
                                                                              new Vector2(579, 500), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch,
                                                                              new Vector2(1044, 553), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch,
                                                                              new Vector2(1542, 528), true));
            // Branch logs at (1689, 352) sit beside the bucket and the tent group.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch,
                                                                              new Vector2(1689, 352), true));

            // Five small stones with 0, 2 in the upper-left area, one of each variant 01 to 05.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone03,
                                                                              new Vector2(565, 215), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone04,
                                                                              new Vector2(792, 199), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone01,
                                                                              new Vector2(897, 395), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone05,
                                                                              new Vector2(919, 290), true, 0, 2));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone02,
                                                                              new Vector2(449, 383), true, 0, 2));


            // Small stones without layer arguments across the rest of the map. The first two share
            // x 805 and are 14 apart in y (697 and 711).
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone03,
                                                                              new Vector2(805, 697), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone01,
                                                                              new Vector2(805, 711), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone02,
                                                                              new Vector2(341, 651), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone05,
                                                                              new Vector2(957, 750), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone04,
                                                                              new Vector2(982, 740), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone02,
                                                                              new Vector2(975, 625), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone01,
                                                                              new Vector2(1053, 627), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone03,
                                                                              new Vector2(1115, 548), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone05,
                                                                              new Vector2(1651, 461), true));
            // Stones around x 1718 to 1726 at y 790 and 850, near the birch at (1761, 853).
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone03,
                                                                              new Vector2(1726, 790), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone02,
                                                                              new Vector2(1718, 850), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone01,
                                                                              new Vector2(2175, 899), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone04,
                                                                              new Vector2(2245, 839), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone03,
                                                                              new Vector2(2157, 704), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone05,
                                                                              new Vector2(2075, 717), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone04,
                                                                              new Vector2(2049, 721), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Stone02,
                                                                              new Vector2(2139, 534), true));

            // Tent at (1760, 369) and campfire at (1759, 404) share nearly the same x, with the
            // campfire 35 lower. The bucket, branch logs and crates at x 1818 are placed around
            // the same spot.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Buildings_VillageBuildingTent01,
                                                                              new Vector2(1760, 369), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Misc_Campfire,
                                                                              new Vector2(1759, 404), true));

            // Every bush is entered twice at the same position: a _Forest_BushWhacked static
            // object and a _Dynamic_Bush dynamic object. Moving or removing one means editing both
            // lists. This loop makes two rows of four at x 470, 493, 517 and 542, with base y 218,
            // 224, 224 and 217 plus 22 * i. For example, the first column gets y 218 and 240.
            for (int i = 0; i < 2; i++) {
                lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(470, 218 + 22 * i), true, 0, 2));
                // Same coordinates and the same 0, 2 arguments as the static twin just above.
                lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(470, 218 + 22 * i), true, 0, 2));
                lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(493, 224 + 22 * i), true, 0, 2));
                lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(493, 224 + 22 * i), true, 0, 2));
                lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(517, 224 + 22 * i), true, 0, 2));
                lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(517, 224 + 22 * i), true, 0, 2));
                lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(542, 217 + 22 * i), true, 0, 2));
                lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(542, 217 + 22 * i), true, 0, 2));
            }

            // A 3 by 2 grid. x = 732 + 23 * i gives 732, 755 and 778, and y = 521 + 22 * j gives
            // 521 and 543. That makes six pairs without layer arguments.
            for (int i = 0; i < 3; i++) {
                for (int j = 0; j < 2; j++) {
                    lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                                  new Vector2(732 + 23 * i, 521 + 22 * j), true));
                    // Dynamic twin at the grid position computed for the static bush above.
                    lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                                  new Vector2(732 + 23 * i, 521 + 22 * j), true));
                }
            }
            // Eight hand-placed pairs ring an area around x 1539 to 1601 and y 622 to 676. Bushes
            // at x 1556 and 1581 sit at y 622 and 676, and bushes at x 1539 and 1601 sit at y 639
            // and 659.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(1556, 622), true));
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(1556, 622), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(1581, 622), true));
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(1581, 622), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(1581, 676), true));
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(1581, 676), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(1556, 676), true));
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(1556, 676), true));
            // Left side of the ring, at x 1539, 17 to the left of the top and bottom rows.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(1539, 639), true));
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(1539, 639), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(1539, 659), true));
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(1539, 659), true));
            // Right side of the ring at x 1601, 20 to the right of the 1581 column.
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(1601, 659), true));
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(1601, 659), true));
            lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                                              new Vector2(1601, 639), true));
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                                              new Vector2(1601, 639), true));

            // A 3 by 4 grid. x = 1853 + 25 * i gives 1853, 1878 and 1903, and y = 792 + 20 * j
            // gives 792, 812, 832 and 852, so twelve pairs. Across the four bush groups there are
            // 8 + 6 + 8 + 12 = 34 bushes in each list.
            for(int i = 0; i < 3; i ++){
                for (int j = 0; j < 4; j++) {
                    lxSOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked,
                                                  new Vector2(1853 + 25 * i, 792 + 20 * j), true));
                    // Dynamic twin at the same grid point, with the same three-argument form as
                    // its static entry.
                    lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush,
                                                  new Vector2(1853 + 25 * i, 792 + 20 * j), true));
                }
            }

            // Dynamic-only entries with no static twin. This crate, the barrel and the next crate
            // sit in the upper-left area at x 584, 597 and 611 with 0, 2.
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,
                                                          new Vector2(584, 204), true, 0, 2));
            // The barrel at (597, 217) lies between the two crates and 13 lower.
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel,
                                                          new Vector2(597, 217), true, 0, 2));
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,
                                                          new Vector2(611, 204), true, 0, 2));
            // Three crates in one column at x 1818, 12 apart in y (340, 352, 364), next to the
            // tent group.
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,
                                                          new Vector2(1818, 340), true));
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,
                                                          new Vector2(1818, 352), true));
            lxDOTemp.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,
                                                          new Vector2(1818, 364), true));

            // Both lists are attached by reference, in the order their entries were added. Nothing
            // here copies or sorts them.
            lbpTemp.lxStaticLevelObjects = lxSOTemp;
            lbpTemp.lxDynamicLevelObjects = lxDOTemp;

            // The returned blueprint owns the lists built above. The static fields set earlier in
            // this method still hold this zone's height layers, collider list and zero offset
            // after the method returns.
            return lbpTemp;
        }
    }
}
