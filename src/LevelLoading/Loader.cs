/*
 * Builds the hard-coded LevelBlueprint objects for test, debug and battle zones, plus helpers that
 * add colliders and bush pairs to lists. Each builder creates fresh static-object, dynamic-object
 * and invisible-wall lists, fills them, stores them on a new blueprint and returns it. Builders
 * share static state on Loader: lxCurrentSC (where AddAdvancedCollider puts colliders),
 * afCurrentHeightLayers and v2CurrentColliderOffset. Every builder first sets
 * afCurrentHeightLayers to null, so one level's heights do not carry into the next build.
 * AddAdvancedCollider depends on lxCurrentSC pointing at the current level's wall list, so a
 * builder must assign it before calling that helper.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Blueprint = SoG.LevelBlueprint;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        #region GEOMETRY TEST ZONES

        /// <summary>
        /// The collider list that AddAdvancedCollider appends to when no explicit list is given.
        /// The geometry, debug and map builders point it at their own invisible-wall list, which is
        /// also the list stored on the returned blueprint. It is static, so it keeps pointing at
        /// the last built level's list until another builder reassigns it.
        /// </summary>
        public static List<Collider> lxCurrentSC;
        /// <summary>
        /// Per-layer heights for the level being built, stored as floats. Each builder resets it to
        /// null. Some builders then fill it from their integer height table, for example {0, 40}
        /// becomes {0f, 40f}.
        /// </summary>
        public static float[] afCurrentHeightLayers;

        /// <summary>
        /// Adds a collider and performs all of its setup for both layers, outlines etc...
        /// </summary>
        private static void AddAdvancedCollider(Collider knarky, int iBitLayers, bool bIsFlat = false, bool bIsOutline = true, List<Collider> lxList = null)
        {
            // Changes the passed collider in place by shifting its local position by the shared
            // offset. With offset (10, 5), a position of (100, 100) becomes (110, 105). Passing
            // the same collider twice shifts it twice and adds it twice.
            knarky.xLocalTransform.v2Pos += Loader.v2CurrentColliderOffset;
            // This assignment replaces any layer bits the collider already had, so the flag
            // additions below must come after it or they would be lost.
            knarky.ibitLayers = Utility.CreateIntMask(iBitLayers);
            knarky.bIsFlatCollider = bIsFlat;
            // Flatness and size are tied together: a flat collider is never marked large, and a
            // non-flat one always is.
            knarky.bIsLarge = !bIsFlat;

            // Flag 30 is added only when bIsOutline is true, which is the default.
            if (bIsOutline)
                knarky.ibitLayers = Utility.AddIntFlag(knarky.ibitLayers, 30);

            // Flag 29 is added whatever the other arguments are.
            knarky.ibitLayers = Utility.AddIntFlag(knarky.ibitLayers, 29);

            // The static-outline special layer is added even when bIsOutline is false. That
            // setting only controls flag 30.
            knarky.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);

            // When lxList is null, lxCurrentSC must already be set. Otherwise the Add call throws
            // a NullReferenceException.
            if (lxList == null)
                lxCurrentSC.Add(knarky);
            else
                lxList.Add(knarky);
        }

        /// <summary>
        /// Fills the level with a given number of horizontal and vertical bushes.
        /// </summary>
        private static void AddBushRows(Vector2 v2TopLeftBush, int iColumns, int iRows, int iLayer, List<Blueprint.LevelObjectBlueprint> lxStaticObjects, List<Blueprint.LevelObjectBlueprint> lxDynamicObjects)
        {
            // Uses a fixed spacing of 20 units between neighbouring bushes.
            Loader.AddBushRows(v2TopLeftBush, 20, iColumns, iRows, iLayer, lxStaticObjects, lxDynamicObjects);
        }
        /// <summary>
        /// Lays out iColumns by iRows bushes on a grid with iDistance spacing. Each grid cell adds
        /// one static entry and one dynamic entry at the same point. Example: top-left (100, 50), 2
        /// columns, 3 rows, spacing 20 gives x = 100, 120 and y = 50, 70, 90. That is 6 points and
        /// 12 entries in total. Zero or negative counts skip the loop and add nothing.
        /// </summary>
        private static void AddBushRows(Vector2 v2TopLeftBush, int iDistance, int iColumns, int iRows, int iLayer, List<Blueprint.LevelObjectBlueprint> lxStaticObjects, List<Blueprint.LevelObjectBlueprint> lxDynamicObjects)
        {
            for (int ii = 0; ii < iColumns; ii++)
            {
                for (int jj = 0; jj < iRows; jj++)
                {
                    // Columns form the outer loop, so entries come out column by column: (100,50),
                    // (100,70), (100,90), then (120,50) and so on.
                    lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Forest_BushWhacked, new Vector2(v2TopLeftBush.X + iDistance * ii, v2TopLeftBush.Y + iDistance * jj), true, 0f, iLayer));
                    lxDynamicObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Dynamic_Bush, new Vector2(v2TopLeftBush.X + iDistance * ii, v2TopLeftBush.Y + iDistance * jj), true, 0f, iLayer));
                }
            }
        }
        /// <summary>
        /// Orange variant with a fixed spacing of 24 and no spacing overload. Top-left (0, 0) with
        /// 2 columns and 1 row places bushes at (0, 0) and (24, 0).
        /// </summary>
        private static void AddBushRows_Orange(Vector2 v2TopLeftBush, int iColumns, int iRows, int iLayer, List<Blueprint.LevelObjectBlueprint> lxStaticObjects, List<Blueprint.LevelObjectBlueprint> lxDynamicObjects)
        {
            for (int ii = 0; ii < iColumns; ii++)
            {
                for (int jj = 0; jj < iRows; jj++)
                {
                    lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Forest_BushWhackedOrange, new Vector2(v2TopLeftBush.X + 24 * ii, v2TopLeftBush.Y + 24 * jj), true, 0f, iLayer));
                    lxDynamicObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Dynamic_BushOrange, new Vector2(v2TopLeftBush.X + 24 * ii, v2TopLeftBush.Y + 24 * jj), true, 0f, iLayer));
                }
            }
        }
        /// <summary>
        /// Adds either static or dynamic bushes at the given positions.
        /// </summary>
        private static void AddLotsOfBushes(int iLayer, List<Blueprint.LevelObjectBlueprint> lxStaticObjects, List<Blueprint.LevelObjectBlueprint> lxDynamicObjects, params Vector2[] av2Pos)
        {
            // Each position adds one static and one dynamic entry, so three positions give six
            // entries. Calling it with no positions adds nothing.
            for (int ii = 0; ii < av2Pos.Length; ii++)
            {
                lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Forest_BushWhacked, av2Pos[ii], true, 0f, iLayer));
                lxDynamicObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Dynamic_Bush, av2Pos[ii], true, 0f, iLayer));
            }
        }

        /// <summary>
        /// Same pairing as AddLotsOfBushes, but both entries use the orange object types.
        /// </summary>
        private static void AddLotsOfBushes_Orange(int iLayer, List<Blueprint.LevelObjectBlueprint> lxStaticObjects, List<Blueprint.LevelObjectBlueprint> lxDynamicObjects, params Vector2[] av2Pos)
        {
            for (int ii = 0; ii < av2Pos.Length; ii++)
            {
                lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Forest_BushWhackedOrange, av2Pos[ii], true, 0f, iLayer));
                lxDynamicObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Dynamic_BushOrange, av2Pos[ii], true, 0f, iLayer));
            }
        }
    #endregion
        #region TEST LEVELS & ZONES

        public static LevelBlueprint GetTestLevel03()
        {
            // Clears heights left over from a previous build. This level never sets new ones, so
            // the field stays null.
            Loader.afCurrentHeightLayers = null;

            LevelBlueprint test3 = new LevelBlueprint();

            List<Blueprint.LevelObjectBlueprint> lxStaticObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Blueprint.LevelObjectBlueprint> lxDynamicObjects = new List<Blueprint.LevelObjectBlueprint>();
            // Nothing is added to this list, so the blueprint gets an empty wall list.
            List<Collider> lxInvisibleWalls = new List<Collider>(); //lol, I just realized that most of the zones are completely open in any direction, no collision to edges...

            test3.enRegion = Level.WorldRegion.PillarMountains;
            test3.sMenuBackground = "bg01_mountainvillage";
            test3.lxBackgroundSprites = new List<Blueprint.BackgroundSpriteBP>();
            test3.lxBackgroundSprites.Add(new Blueprint.BackgroundSpriteBP("Bkg/Zone001/grassbg", Vector2.Zero));
            test3.lxInvisibleWalls = lxInvisibleWalls;
            test3.sDialogueFiles = @"Data/Dialogue/StartVillage_Outside";
            test3.enZone = Level.ZoneEnum.TestZone03;
            // Level bounds are 1280 by 720 units starting at the origin.
            test3.recLevelBounds = new Rectangle(0, 0, 1280, 720);

            // The second zoning field leads to FirstVillageHouse01. That is the zone
            // GetTestLevel04 builds, and its own zoning field leads back to TestZone03.
            test3.lxZoningFields.Add(new Level.ZoningField(new Rectangle(226, 680, 656, 80), new Rectangle(390, 632, 432, 88), Level.ZoneEnum.TestZone01, 1));
            //THE HOUSE
            test3.lxZoningFields.Add(new Level.ZoningField(new Rectangle(594, 338, 84, 26), new Rectangle(594, 338, 84, 48), Level.ZoneEnum.FirstVillageHouse01, 0));

            // Two spawn points are defined. Index 0 is (323, 334) doubled, which is (646, 668).
            test3.av2SpawnPoint = new Vector2[2];
            test3.av2SpawnPoint[0] = new Vector2(323, 334) * 2f;
            test3.av2SpawnPoint[1] = new Vector2(639, 408);//test spawn to remain in zone.

            //Forest Tree Stuff
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Forest_Tree01, new Vector2(55, 180), true));
            // Tree positions are used as written, while the building below has its position
            // doubled.
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Forest_Tree02, new Vector2(140, 110), true));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Forest_Tree02, new Vector2(70, 645), true));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Forest_Tree04, new Vector2(1077, 130), true));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Forest_Tree01, new Vector2(1125, 72), true));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Forest_Tree02, new Vector2(1183, 105), true));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Forest_Tree01, new Vector2(1245, 131), true));
            // The doubled position puts the building front at (664, 298).
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Buildings_VillageBuildingFront01, new Vector2(332, 149)*2, true));
            // The blueprint stores references to these lists, not copies, so anything added to
            // them later would also show up in the level.
            test3.lxStaticLevelObjects = lxStaticObjects;
            test3.lxDynamicLevelObjects = lxDynamicObjects;

            return test3;
        }

        public static LevelBlueprint GetTestLevel04()
        {
            // Clears shared heights. This indoor level leaves them null.
            Loader.afCurrentHeightLayers = null;

            LevelBlueprint test4 = new LevelBlueprint();

            List<Blueprint.LevelObjectBlueprint> lxStaticObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Blueprint.LevelObjectBlueprint> lxDynamicObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>(); //lol, I just realized that most of the zones are completely open in any direction, no collision to edges...

            test4.sDialogueFiles = @"Data/Dialogue/StartVillage_House01";
            test4.enRegion = Level.WorldRegion.PillarMountains;
            test4.sMenuBackground = "bg03_indoor";
            test4.lxBackgroundSprites = new List<Blueprint.BackgroundSpriteBP>();
            test4.lxBackgroundSprites.Add(new Blueprint.BackgroundSpriteBP("Bkg/StartVillage/hus01", Vector2.Zero));
            test4.lxInvisibleWalls = lxInvisibleWalls;
            test4.enZone = Level.ZoneEnum.FirstVillageHouse01;
            // Same 1280 by 720 bounds as TestZone03.
            test4.recLevelBounds = new Rectangle(0, 0, 1280, 720);

            // The exit field's x range, 600 to 696, matches the gap left between the two bottom
            // walls below.
            test4.lxZoningFields.Add(new Level.ZoningField(new Rectangle(600, 634, 96, 26), new Rectangle(600, 598, 96, 60), Level.ZoneEnum.TestZone03, 1));
            test4.av2SpawnPoint = new Vector2[1];
            // Doubled, the spawn is (648, 620), which falls inside the 600 to 696 horizontal gap
            // between the bottom walls.
            test4.av2SpawnPoint[0] = new Vector2(324, 310)*2;

            //BOUNDARIES & WALLS
            lxInvisibleWalls.Add(new BoxCollider(new Rectangle(0, 0, 1280, 187)));
            // The left wall covers x 0 to 338, and the wall below covers x 950 to 1280. Together
            // with the top strip from y 0 to 187, they fence the room on three sides.
            lxInvisibleWalls.Add(new BoxCollider(new Rectangle(0, 0, 338, 720)));
            lxInvisibleWalls.Add(new BoxCollider(new Rectangle(950, 0, 330, 720)));
            // The two bottom walls span x 0 to 600 and x 696 to 1296 at y 612 to 717. This leaves
            // a 96-unit opening where the exit zoning field sits.
            lxInvisibleWalls.Add(new BoxCollider(new Rectangle(0, 612, 600, 105)));
            lxInvisibleWalls.Add(new BoxCollider(new Rectangle(696, 612, 600, 105)));

            // Covers x 563 to 724 and y 659 to 718, which is below the opening and wider than it.
            lxInvisibleWalls.Add(new BoxCollider(new Rectangle(563, 659, 161, 59)));        //MIDDLE Square for zone exit

            // Angles are given in degrees and converted with MathHelper.ToRadians. The two corner
            // boxes use 48° and −49.2°.
            lxInvisibleWalls.Add(new BoxCollider(new Rectangle(275, 585, 103, 42), MathHelper.ToRadians(48)));
            lxInvisibleWalls.Add(new BoxCollider(new Rectangle(896, 596, 103, 42), MathHelper.ToRadians(-49.2f))); 

            //The BEDS
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_Bed_small02, new Vector2(202, 100)*2, true));
            // Every furniture position is doubled, so (202, 120) becomes (404, 240).
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_Bed_small02, new Vector2(202, 120)*2, true));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_TDD_Table_small, new Vector2(225, 188)*2, true));

            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_TDD_DeskL01, new Vector2(468, 88)*2, true));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_TDD_Drawer_large, new Vector2(415, 96)*2, true));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_TDD_Workdesk, new Vector2(382, 96)*2, true));

            // These decorations pass false and a numeric fourth argument (15, 17, 25, 30 and 25
            // below) where the furniture uses a plain true.
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_Bordsdeko_Duk01, new Vector2(225, 179)*2, false, 15));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_Bordsdeko_Flower01, new Vector2(225, 190)*2, false, 17));

            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_SitStuff_Pall, new Vector2(200, 194)*2, true));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_SitStuff_Pall, new Vector2(250, 194)*2, true));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_SitStuff_Pall, new Vector2(380, 114) *2, true));

            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_Bordsdeko_Papper01, new Vector2(371, 88)*2, false, 25));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_Bordsdeko_Candle01, new Vector2(382, 82)*2, false, 30));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_Bordsdeko_Book01, new Vector2(393, 87)*2, false,25));

            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_Misc_Spis, new Vector2(305, 92)*2, true));
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._Indoors_Misc_Vedthingy, new Vector2(275, 96)*2, true));

            // The dynamic list stays empty in this level.
            test4.lxStaticLevelObjects = lxStaticObjects;
            test4.lxDynamicLevelObjects = lxDynamicObjects;

            return test4;
        }

        // ADVANCED GEOMETRY ZONES

        public static LevelBlueprint GetGeometryTestZone()
        {
            // Clears shared heights. This zone never sets new ones.
            Loader.afCurrentHeightLayers = null;

            LevelBlueprint lvlbp = new LevelBlueprint();

            List<Blueprint.LevelObjectBlueprint> lxStaticObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Blueprint.LevelObjectBlueprint> lxDynamicObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>(); //lol, I just realized that most of the zones are completely open in any direction, no collision to edges...
            // Points the shared collider target at this level's wall list, so AddAdvancedCollider
            // calls would add to the returned blueprint.
            Loader.lxCurrentSC = lxInvisibleWalls;

            lvlbp.sDialogueFiles = @"Data/Dialogue/StartVillage_House01";
            lvlbp.enRegion = Level.WorldRegion.NotLoaded;
            lvlbp.sMenuBackground = "bg01_mountainvillage";
            lvlbp.lxBackgroundSprites = new List<Blueprint.BackgroundSpriteBP>();
            lvlbp.lxBackgroundSprites.Add(new Blueprint.BackgroundSpriteBP(@"Bkg/Zone005_City/teststad", Vector2.Zero));
            // Reads lxCurrentSC, which was just set to lxInvisibleWalls, so both names refer to
            // the same list.
            lvlbp.lxInvisibleWalls = lxCurrentSC;
            lvlbp.enZone = Level.ZoneEnum.TestAdvancedGeometry;
            // Bounds are 1748 by 1240 units.
            lvlbp.recLevelBounds = new Rectangle(0, 0, 1748, 1240);
            
            lvlbp.av2SpawnPoint = new Vector2[1];
            // Doubled, the spawn is (648, 620).
            lvlbp.av2SpawnPoint[0] = new Vector2(324, 310) * 2;

            lvlbp.aiSpawnColliderLayer = new int[1];
            // Only this builder passes its spawn layer through Utility.CreateIntMask. The debug
            // and map builders store raw values of 1.
            lvlbp.aiSpawnColliderLayer[0] = Utility.CreateIntMask(2);//just a hill, spawning down there would be idiotic.

            // The single static object sits at (542, 420) after doubling.
            lxStaticObjects.Add(new Blueprint.LevelObjectBlueprint(Blueprint.StaticObject._UniqueShit_GeometryTestZone_Kukbro, new Vector2(271, 210) * 2, true));

            lvlbp.lxStaticLevelObjects = lxStaticObjects;
            lvlbp.lxDynamicLevelObjects = lxDynamicObjects;

            return lvlbp;
        }

        public static LevelBlueprint GetTheDebugZoneLOL()
        {
            Loader.afCurrentHeightLayers = null;
            // Zeroes the shared collider offset so colliders added for this level are not shifted
            // by a previous level's offset.
            Loader.v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lxLVL = new LevelBlueprint();

            List<Blueprint.LevelObjectBlueprint> lxStaticObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Blueprint.LevelObjectBlueprint> lxDynamicObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>(); //lol, I just realized that most of the zones are completely open in any direction, no collision to edges...
            // Makes this level's wall list the shared collider target before any colliders are
            // loaded.
            Loader.lxCurrentSC = lxInvisibleWalls;
            
            lxLVL.enZone = Level.ZoneEnum.TheDebugZone;
            lxLVL.sDialogueFiles = @"EvergrindFields";
            lxLVL.enRegion = Level.WorldRegion.PillarMountains;
            lxLVL.sMenuBackground = "bg01_mountainvillage";
            lxLVL.sDefaultMusic = "EvergrindCity";
            lxLVL.lxBackgroundSprites = new List<Blueprint.BackgroundSpriteBP>();
            lxLVL.lxBackgroundSprites.Add(new Blueprint.BackgroundSpriteBP(@"Bkg/Zone012_EvergrindWest/Ladan", new Vector2(0, 0)));
            // Same list as lxInvisibleWalls, through the shared field.
            lxLVL.lxInvisibleWalls = lxCurrentSC;
            lxLVL.recLevelBounds = new Rectangle(0, 0, 640, 434);
            // One partition covers the full 640 by 434 bounds.
            lxLVL.lxLevelPartitions.Add(new Level.LevelPartition(lxLVL.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            //SPAWN EASY
            lxLVL.av2SpawnPoint = new Vector2[1];
            lxLVL.av2SpawnPoint[0] = new Vector2(420, 217);

            lxLVL.av2SpawnPoint[0] = new Vector2(318, 356);
            // Three layer entries are set for the spawn colliders.
            lxLVL.aiSpawnColliderLayer = new int[3] { 1, 1, 1 };
            
            // Two height layers, at 0 and 40. The blueprint keeps a reference to this same int
            // array.
            int[] ai_theheights = new int[] { 0, 40 };
            lxLVL.aiLayerDefaultHeight = ai_theheights;
            // A separate float array is allocated and filled element by element, giving {0f, 40f}.
            // It is filled before the collider file loads, so during that load the shared field
            // holds this level's heights instead of null.
            Loader.afCurrentHeightLayers = new float[ai_theheights.Length];
            for (int i = 0; i < ai_theheights.Length; ++i)
            {
                Loader.afCurrentHeightLayers[i] = ai_theheights[i];
            }

            //Sprites
            lxLVL.dsv2ElmevoSpriteFiles[@"Bkg/Zone012_EvergrindWest/Ladan.gsf"] = Vector2.Zero;

            //Colliders
            LoadCollidersFromFile(@"Bkg/Zone012_EvergrindWest/Ladan.col", lxInvisibleWalls, Vector2.Zero);
            // The collider file fills lxInvisibleWalls, which the blueprint already references, so
            // only the object lists still need attaching.
            lxLVL.lxStaticLevelObjects = lxStaticObjects;
            lxLVL.lxDynamicLevelObjects = lxDynamicObjects;

            return lxLVL;
        }

        /// <summary>
        /// geometry, musi and stuff
        /// </summary>
        public static LevelBlueprint GetTheDebugHousingZoneLOL()
        {
            // Resets shared heights first, as every builder here does.
            Loader.afCurrentHeightLayers = null;
            // Zeroes the shared collider offset.
            Loader.v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lxLVL = new LevelBlueprint();

            List<Blueprint.LevelObjectBlueprint> lxStaticObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Blueprint.LevelObjectBlueprint> lxDynamicObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>(); //lol, I just realized that most of the zones are completely open in any direction, no collision to edges...
            // Makes this level's wall list the shared collider target.
            Loader.lxCurrentSC = lxInvisibleWalls;
            
            lxLVL.enZone = Level.ZoneEnum.TheDebugZone;
            lxLVL.sDialogueFiles = @"EvergrindCity";
            lxLVL.enRegion = Level.WorldRegion.PillarMountains;
            lxLVL.sMenuBackground = "bg01_mountainvillage";
            lxLVL.sDefaultMusic = "EvergrindCity";
            lxLVL.lxBackgroundSprites = new List<Blueprint.BackgroundSpriteBP>();
            lxLVL.lxBackgroundSprites.Add(new Blueprint.BackgroundSpriteBP(@"Bkg/debugbkg", new Vector2(0, 0)));
            lxLVL.lxInvisibleWalls = lxCurrentSC;
            // Bounds are 730 by 360 units.
            lxLVL.recLevelBounds = new Rectangle(0, 0, 730, 360);
            Color kk = new Color(29, 55, 237)*0.55f;
            kk = Color.White;
            // Every partition in this level is passed the same color value kk.
            lxLVL.lxLevelPartitions.Add(new Level.LevelPartition(lxLVL.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal, kk));
            // Four extra 4000 by 4000 partitions start at y 10000, 15000, 20000 and 25000. Each is
            // 5000 below the previous one, which leaves 1000-unit gaps. All of them lie outside
            // recLevelBounds, and they pass true where the main partition passes false.
            lxLVL.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0,10000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, kk));
            lxLVL.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0,15000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, kk));
            lxLVL.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0,20000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, kk));
            lxLVL.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(0,25000, 4000, 4000), true, Level.LevelPartition.ReverbSetting.Normal, kk));

            //SPAWN EASY
            lxLVL.av2SpawnPoint = new Vector2[1];
            // The sum is (1900, 12820). That lies inside the partition spanning x 0 to 4000 and y
            // 10000 to 14000, not inside recLevelBounds.
            lxLVL.av2SpawnPoint[0] = new Vector2(0, 220) + new Vector2(1900, 12600);

            lxLVL.aiSpawnColliderLayer = new int[3] { 1, 1, 1 };

            // Same two heights, 0 and 40, as the other debug and map builders.
            int[] ai_theheights = new int[] { 0, 40 };
            lxLVL.aiLayerDefaultHeight = ai_theheights;
            // Copies the heights into a new float array, giving {0f, 40f}.
            Loader.afCurrentHeightLayers = new float[ai_theheights.Length];
            for (int i = 0; i < ai_theheights.Length; ++i)
            {
                Loader.afCurrentHeightLayers[i] = ai_theheights[i];
            }
            
            lxLVL.lxStaticLevelObjects = lxStaticObjects;
            lxLVL.lxDynamicLevelObjects = lxDynamicObjects;

            return lxLVL;
        }
        #endregion

        #region Battle Stuff

        /// <summary>
        /// geometry, musi and stuff
        /// </summary>
        public static LevelBlueprint GetMapTest()
        {
            // Clears leftover heights before this battle map sets its own.
            Loader.afCurrentHeightLayers = null;
            // Zeroes the shared collider offset.
            Loader.v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lxLVL = new LevelBlueprint();

            List<Blueprint.LevelObjectBlueprint> lxStaticObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Blueprint.LevelObjectBlueprint> lxDynamicObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>(); //lol, I just realized that most of the zones are completely open in any direction, no collision to edges...
            // Makes this level's wall list the shared collider target.
            Loader.lxCurrentSC = lxInvisibleWalls;

            lxLVL.enZone = Level.ZoneEnum.TestZone01;
            lxLVL.sDialogueFiles = @"Data/Dialogue/CityArena";
            lxLVL.enRegion = Level.WorldRegion.PillarMountains;
            lxLVL.sMenuBackground = "bg01_mountainvillage";
            lxLVL.sDefaultMusic = "BossBattle01";
            lxLVL.lxBackgroundSprites = new List<Blueprint.BackgroundSpriteBP>();
            lxLVL.lxBackgroundSprites.Add(new Blueprint.BackgroundSpriteBP(@"Bkg/Zone018_GhostShip/Floor01_Room02BossRoom", new Vector2(0, 0)));
            lxLVL.lxInvisibleWalls = lxCurrentSC;
            // Bounds are 640 by 608 units, covered by the single partition below.
            lxLVL.recLevelBounds = new Rectangle(0, 0, 640, 608);
            lxLVL.lxLevelPartitions.Add(new Level.LevelPartition(lxLVL.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            //SPAWN EASY
            lxLVL.av2SpawnPoint = new Vector2[1];
            // A single spawn point at (222, 280), used as written without doubling.
            lxLVL.av2SpawnPoint[0] = new Vector2(222, 280);
            
            lxLVL.aiSpawnColliderLayer = new int[3] { 1, 1, 1 };

            int[] ai_theheights = new int[] { 0, 40 };
            lxLVL.aiLayerDefaultHeight = ai_theheights;
            // Fills the shared heights with {0f, 40f} before the collider file loads.
            Loader.afCurrentHeightLayers = new float[ai_theheights.Length];
            for (int i = 0; i < ai_theheights.Length; ++i)
            {
                Loader.afCurrentHeightLayers[i] = ai_theheights[i];
            }
            
            // Colliders come from a file and go into lxInvisibleWalls, which is the blueprint's
            // wall list, with no extra offset.
            LoadCollidersFromFile(@"Bkg/Zone018_GhostShip/bossproto.col", lxInvisibleWalls, Vector2.Zero);

            lxLVL.lxStaticLevelObjects = lxStaticObjects;
            lxLVL.lxDynamicLevelObjects = lxDynamicObjects;

            return lxLVL;
        }
        
        /// <summary>
        /// geometry, musi and stuff
        /// </summary>
        public static LevelBlueprint GetMapTest2()
        {
            // Clears leftover heights before this map sets its own.
            Loader.afCurrentHeightLayers = null;
            // Zeroes the shared collider offset.
            Loader.v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint lxLVL = new LevelBlueprint();

            List<Blueprint.LevelObjectBlueprint> lxStaticObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Blueprint.LevelObjectBlueprint> lxDynamicObjects = new List<Blueprint.LevelObjectBlueprint>();
            List<Collider> lxInvisibleWalls = new List<Collider>(); //lol, I just realized that most of the zones are completely open in any direction, no collision to edges...
            // Makes this level's wall list the shared collider target.
            Loader.lxCurrentSC = lxInvisibleWalls;
            
            lxLVL.enZone = Level.ZoneEnum.TestZone02;
            lxLVL.sDialogueFiles = @"Data/Dialogue/CityArena";
            lxLVL.enRegion = Level.WorldRegion.PillarMountains;
            lxLVL.sMenuBackground = "bg01_mountainvillage";
            lxLVL.sDefaultMusic = "EvergrindCity";
            lxLVL.lxBackgroundSprites = new List<Blueprint.BackgroundSpriteBP>();
            lxLVL.lxBackgroundSprites.Add(new Blueprint.BackgroundSpriteBP(@"Bkg/Zone018_GhostShip/trul", new Vector2(0, 0)));
            lxLVL.lxInvisibleWalls = lxCurrentSC;
            // Bounds are 640 by 360 units, covered by the single partition below.
            lxLVL.recLevelBounds = new Rectangle(0, 0, 640, 360);
            lxLVL.lxLevelPartitions.Add(new Level.LevelPartition(lxLVL.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
       
            //SPAWN EASY
            lxLVL.av2SpawnPoint = new Vector2[1];
            // A single spawn point at (269, 270), used as written.
            lxLVL.av2SpawnPoint[0] = new Vector2(269, 270);

            lxLVL.aiSpawnColliderLayer = new int[3] { 1, 1, 1 };

            int[] ai_theheights = new int[] { 0, 40 };
            lxLVL.aiLayerDefaultHeight = ai_theheights;
            // Copies {0, 40} into a fresh float array.
            Loader.afCurrentHeightLayers = new float[ai_theheights.Length];
            for (int i = 0; i < ai_theheights.Length; ++i)
            {
                Loader.afCurrentHeightLayers[i] = ai_theheights[i];
            }

            // Loads this map's colliders from a file straight into the blueprint's wall list.
            LoadCollidersFromFile(@"Bkg/Zone018_GhostShip/test.col", lxInvisibleWalls, Vector2.Zero);

            // Both object lists stay empty, so this level's content is the background sprite plus
            // the loaded colliders.
            lxLVL.lxStaticLevelObjects = lxStaticObjects;
            lxLVL.lxDynamicLevelObjects = lxDynamicObjects;

            return lxLVL;
        }
        #endregion
    }
}
