/*
 * Builds and returns the LevelBlueprint for the middle Pillar Mountain zone. It fills in the
 * zone's identity, background sprites, exits, two phasing links between the main map and a cave
 * area placed to its right from x = 2468, spawn points, collision shapes, and static and dynamic
 * objects. Loader's static fields lxCurrentSC, afCurrentHeightLayers and v2CurrentColliderOffset
 * are reset or assigned before any collider or cave object is added. That order matters, because
 * the collider helpers take no list, height or offset arguments of their own. The blueprint's
 * lists are local lists, filled in place and attached by reference.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        /// <summary>
        /// Takes no input and returns a new blueprint on each call. It writes Loader's static
        /// fields as it goes, so calls are not independent. They leave lxCurrentSC pointing at this
        /// blueprint's collider list, afCurrentHeightLayers at this zone's heights, and
        /// v2CurrentColliderOffset at the cave origin.
        /// </summary>
        public static LevelBlueprint GetZone_PillarMountainZone02()
        {
            // Clears the static state shared by Loader's zone builders so values left by an
            // earlier build cannot leak into this one. afCurrentHeightLayers gets this zone's
            // array just before any collider is loaded or added.
            afCurrentHeightLayers = null;
            // The main map is laid out in absolute coordinates, so the offset starts at zero. It
            // is moved to the cave origin (2468, 0) only before the cave wall objects.
            v2CurrentColliderOffset = Vector2.Zero;

            // Only lxBackgroundSprites is assigned a new list below. lxZoningFields,
            // lxPhasingFields, lxLevelPartitions and dsv2ElmevoWaypointFiles are used straight
            // away, so this method relies on the LevelBlueprint constructor having created them.
            // If any were null, the first Add or indexer call on it would throw.
            LevelBlueprint toOut = new LevelBlueprint();

            // Static and dynamic objects collect into separate local lists, which are attached to
            // the blueprint only at the very end. Anything added to them before the return is part
            // of the result.
            List<LevelBlueprint.LevelObjectBlueprint> toStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> toDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            // A single collider list receives both the colliders read from the cave file and,
            // through lxCurrentSC, the shared collider state used by the AddAdvancedCollider
            // calls.
            List<Collider> toColliders = new List<Collider>();
            // lxCurrentSC now refers to the same List object as toColliders; it is not a copy. It
            // stays set after this method returns, until another builder reassigns it.
            lxCurrentSC = toColliders;

            // Zone identity: the enum value, dialogue file set, world region, menu background and
            // default music all refer to the Pillar Mountains group.
            toOut.enZone = Level.ZoneEnum.FirstPillarMountainMid;
            toOut.sDialogueFiles = "PillarMountains";
            toOut.enRegion = Level.WorldRegion.PillarMountains;
            toOut.sMenuBackground = "bg01_mountainvillage";
            toOut.sDefaultMusic = "PillarMountains";

            // The zone title is given as a texture path plus a separate translation handle, so the
            // displayed title and its localisation key are set independently.
            toOut.sZoneName = "Bkg/PathDown/Zonetitle_PillarMountains";
            toOut.sZoneNameTranslationHandle = "zt_pm";

            // Background sprites are drawn from this list. This is the only blueprint collection
            // this method creates itself rather than appending to.
            toOut.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            // The first three sprites take a second Vector2. Its scale rises from 0.4 to 0.5 to
            // 0.65 as the sprite's y position moves from 0 to 250 to 520.
            toOut.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Mid/Paralaxie03", new Vector2(000f, 000f), new Vector2(0.4f, 0.4f)));
            toOut.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Mid/Paralaxie02", new Vector2(000f, 250f), new Vector2(0.5f, 0.5f)));
            toOut.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Mid/Paralaxie01", new Vector2(000f, 520f), new Vector2(0.65f, 0.65f)));
            // Left, Right and the cave backdrop use the position-only overload. The cave backdrop
            // sits at x = 2468, the same x where the level bounds end and the cave partition
            // begins.
            toOut.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Mid/Left", new Vector2(311f, 162f)));
            toOut.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Mid/Right", new Vector2(1024f, 0f)));
            toOut.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/PathDown/Mid/Cave/BG", new Vector2(2468f, 000f)));

            // A single waypoint file is registered at offset (0, 0), so its coordinates are used
            // as they are, in map space.
            toOut.dsv2ElmevoWaypointFiles["Bkg/PathDown/Mid/mid.wpt"] = new Vector2(0, 0);

            // Assigns the same list object as toColliders. Colliders appended later by
            // LoadCollidersFromFile therefore show up in lxInvisibleWalls without a second
            // assignment.
            toOut.lxInvisibleWalls = toColliders;

            // Top exit. The first rectangle spans x 1922–1998 and y 0–7. The second spans x
            // 1919–2000 and y 0–14, so it encloses the first. Spawn point 0 at (1958, 26) lies
            // inside this x range, 12 px below the larger rectangle.
            toOut.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1922, 000, 76, 007), new Rectangle(1919, 000, 81, 014), Level.ZoneEnum.FirstPillarMountainTop, 1));
            // Bottom exit. The first rectangle reaches y 1383 (1343 + 40) and the second reaches y
            // 1380, both below the level bounds' height of 1348. Spawn point 1 at (438, 1315) lies
            // 15 px above the second rectangle's top edge at y 1330.
            toOut.lxZoningFields.Add(new Level.ZoningField(new Rectangle(405, 1343, 73, 040), new Rectangle(405, 1330, 73, 050), Level.ZoneEnum.FirstPillarMountainBot, 0));
            // This exit uses the single-rectangle overload and lies inside the cave area (x
            // 2749–2780, y 78–85). Spawn point 2 at (2764, 97) is 12 px below it.
            toOut.lxZoningFields.Add(new Level.ZoningField(new Rectangle(2749, 78, 31, 7), Level.ZoneEnum.PillarMountains_BonusPillarJumpdown, 1));

            // The trigger spans x 1432–1464 and y 103–114 on the main map. Its destination works
            // out to (2468 + 298, 0 + 322) = (2766, 322), inside the cave partition. That point is
            // 20 px above the top edge of the return trigger added next.
            toOut.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(1432, 103, 32, 11), new Vector2(2468f, 000f) + new Vector2(298f, 322f), 1));
            // The return trigger spans x 2734–2796 and y 342–362 in the cave. Its destination
            // (1446, 121) is inside the first trigger's x range and 7 px below that trigger's
            // bottom edge at y 114. The two links form a pair, so moving one rectangle means
            // checking the other's destination.
            toOut.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2734, 342, 62, 20), new Vector2(1446f, 121f), 1));

            // The bounds cover only the main map, 2468 by 1348. The whole cave area, including the
            // cave spawn point, exit and phasing trigger, lies at x ≥ 2468, outside this
            // rectangle.
            toOut.recLevelBounds = new Rectangle(0, 0, 2468, 1348);
            // The first partition reuses the bounds rectangle itself, so changing recLevelBounds
            // also moves this partition. It is created with false and Normal reverb.
            toOut.lxLevelPartitions.Add(new Level.LevelPartition(toOut.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
            // The cave partition covers x 2468–3108 and y 0–360. It is the only one created with
            // true, and it uses Cave reverb.
            toOut.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(2468, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Cave));

            // Three spawn points. Each one sits next to one of the three exits: the top exit, the
            // bottom exit and the cave's bonus exit.
            toOut.av2SpawnPoint = new Vector2[3];
            toOut.av2SpawnPoint[0] = new Vector2(1958f, 26f);
            toOut.av2SpawnPoint[1] = new Vector2(438f, 1315f);
            // Written as the cave origin plus a local offset, which works out to (2764, 97). The
            // same origin is repeated in the phasing destination, the collider file offset and the
            // cave wall objects.
            toOut.av2SpawnPoint[2] = new Vector2(2468f, 000f) + new Vector2(296f, 097f);

            // This array has the same length, 3, as av2SpawnPoint. Every entry is 1, the same
            // value passed to Utility.CreateIntMask for every collider added in this method.
            toOut.aiSpawnColliderLayer = new int[3];
            toOut.aiSpawnColliderLayer[0] = 1;
            toOut.aiSpawnColliderLayer[1] = 1;
            toOut.aiSpawnColliderLayer[2] = 1;

            // A single layer with default height 0. The blueprint keeps the int array and Loader
            // keeps a float copy.
            int[] aiLayerDefaultHeight = new int[] { 0 };
            toOut.aiLayerDefaultHeight = aiLayerDefaultHeight;
            // Copies each int height into a float array of the same length. Here the input is {0},
            // so af becomes {0f}.
            float[] af = new float[aiLayerDefaultHeight.Length];
            for (int i = 0; i < aiLayerDefaultHeight.Length; i++)
            {
                af[i] = aiLayerDefaultHeight[i];
            }
            // The float heights are published to the static field before the collider loads below,
            // so they run with this zone's single height layer rather than null.
            afCurrentHeightLayers = af;

            // Reads the cave collision from a file straight into toColliders, shifted by the cave
            // origin (2468, 0). The shapes are presumably stored relative to that origin, so
            // moving the cave means changing this offset together with the backdrop, partition and
            // phasing coordinates.
            LoadCollidersFromFile("Bkg/PathDown/Mid/MidCave.col", toColliders, new Vector2(2468f, 000f), 0);

            // This box covers x 1921–2002 and y −15 to 0. That places it entirely above the top
            // edge of the map, directly over the top exit's rectangles.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1921, -15, 81, 015)), Utility.CreateIntMask(1), true);
            // Axis-aligned boxes around the top exit and the upper middle of the map. Apart from
            // the first box, all but the last three are passed false; those three are passed true.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1836, 000, 92, 118)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1845, 130, 93, 55)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1991, 000, 91, 048)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1988, 110, 189, 74)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1637, 107, 213, 73)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1719, 168, 43, 28)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1462, 051, 91, 60)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1414, 054, 74, 50)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1369, 042, 65, 72)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1314, 225, 41, 66)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1514, 650, 311, 64)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1249, 672, 135, 53)), Utility.CreateIntMask(1), true);

            // Rotated boxes: each angle is given in degrees and converted with
            // MathHelper.ToRadians, so 45f becomes about 0.785 radians. Boxes in the upper area
            // near the top exit are passed false, and those from x 1272 downward are passed true.
            AddAdvancedCollider(new BoxCollider(new Rectangle(1886, 107, 43, 43), MathHelper.ToRadians(45f)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1987, 30, 34, 35), MathHelper.ToRadians(45f)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1987, 42, 48, 93), MathHelper.ToRadians(-10f)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1526, 89, 137, 59), MathHelper.ToRadians(31f)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1272, 125, 126, 53), MathHelper.ToRadians(-64f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1277, 274, 064, 80), MathHelper.ToRadians(55f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1151, 327, 143, 49), MathHelper.ToRadians(-12f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1110, 367, 97, 49), MathHelper.ToRadians(-42f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1126, 412, 45, 73), MathHelper.ToRadians(-21f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1027, 455, 111, 50), MathHelper.ToRadians(-14f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(2128, 181, 064, 32), MathHelper.ToRadians(70f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(2094, 237, 098, 41), MathHelper.ToRadians(-37f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(2098, 267, 059, 108), MathHelper.ToRadians(-5f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(2038, 387, 071, 31), MathHelper.ToRadians(-29f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(2034, 418, 047, 61), MathHelper.ToRadians(17f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1935, 532, 076, 33), MathHelper.ToRadians(-32f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1783, 613, 197, 42), MathHelper.ToRadians(-30f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1458, 643, 096, 38), MathHelper.ToRadians(7f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1427, 640, 038, 44), MathHelper.ToRadians(-5f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1354, 658, 089, 53), MathHelper.ToRadians(-28f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1199, 651, 082, 26), MathHelper.ToRadians(34f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1161, 599, 083, 28), MathHelper.ToRadians(37f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1133, 541, 062, 74), MathHelper.ToRadians(-19f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1033, 565, 101, 37), MathHelper.ToRadians(-16f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(956, 567, 109, 030), MathHelper.ToRadians(4f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(932, 493, 108, 16), MathHelper.ToRadians(8f)), Utility.CreateIntMask(1), true);

            // Sphere shells are built from a centre and a radius. The first, at (1795, 139) with
            // radius 72, is the largest in this group and the only one passed false.
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1795f, 139f), 072f), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1346f, 215f), 023f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1343f, 302f), 025f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(2146f, 232f), 016f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(2097f, 374f), 022f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(2028f, 494f), 037f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1999f, 522f), 023f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1606f, 656f), 023f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(954f, 572f), 010f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(988f, 474f), 023f), Utility.CreateIntMask(1), true);

            // Boxes along the lower-left path. The box at (390, 1361, 101, 20) spans y 1361–1381,
            // below the level bounds and underneath the bottom exit's rectangles.
            AddAdvancedCollider(new BoxCollider(new Rectangle(808, 1194, 59, 030)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(729, 1198, 82, 37)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(480, 1222, 250, 052)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(390, 1361, 101, 20)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(345, 1224, 069, 150)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(302, 912, 046, 97)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(398, 799, 018, 31)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(298, 536, 035, 124)), Utility.CreateIntMask(1), true);
            // These boxes, from (430, 345) through the two at (954, 180), are passed false. The
            // two at (954, 180, 18, 105) have the same rectangle and differ only in that flag.
            AddAdvancedCollider(new BoxCollider(new Rectangle(430, 345, 032, 21)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(457, 348, 070, 30)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(512, 297, 435, 84)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(928, 173, 032, 172)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(954, 180, 018, 105)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(954, 180, 018, 105)), Utility.CreateIntMask(1), true);

            // Rotated boxes that trace the left edge of the route running down towards the bottom
            // exit, with angles from −65° to 26°.
            AddAdvancedCollider(new BoxCollider(new Rectangle(921, 560, 55, 15), MathHelper.ToRadians(21f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(959, 581, 36, 147), MathHelper.ToRadians(-2f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(928, 687, 084, 43), MathHelper.ToRadians(-60f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(929, 735, 074, 108), MathHelper.ToRadians(2f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(872, 851, 082, 44), MathHelper.ToRadians(-35f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(852, 898, 059, 34), MathHelper.ToRadians(-37f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(898, 909, 091, 177), MathHelper.ToRadians(-40f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(936, 1056, 077, 101), MathHelper.ToRadians(6f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(836, 1170, 128, 38), MathHelper.ToRadians(-34f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(678, 1218, 072, 36), MathHelper.ToRadians(-37f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(469, 1278, 059, 78), MathHelper.ToRadians(-4f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(331, 1176, 056, 091), MathHelper.ToRadians(-54f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(322, 1148, 043, 65), MathHelper.ToRadians(-53f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(275, 1069, 056, 103), MathHelper.ToRadians(-18f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(289, 993, 044, 88), MathHelper.ToRadians(25f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(328, 807, 055, 162), MathHelper.ToRadians(26f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(323, 641, 040, 100), MathHelper.ToRadians(-55f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(321, 498, 024, 78), MathHelper.ToRadians(22f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(320, 493, 062, 29), MathHelper.ToRadians(-48f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(322, 402, 153, 33), MathHelper.ToRadians(-65f)), Utility.CreateIntMask(1), true);

            // Shells along the same downward route, with radii from 8 to 57. The largest is
            // centred at (373, 774).
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1186f, 532f), 08f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(930f, 842f), 18f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(876f, 937f), 33f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(919f, 1018f), 24f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(938f, 1138f), 19f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(740f, 1190f), 16f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(478f, 1277f), 15f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(373f, 774f), 57f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(334f, 665f), 18f), Utility.CreateIntMask(1), true);

            // Boxes around the right pond. Their x span of 1547–1843 covers the RightPond and
            // RightPondEdge objects placed at (1550, 276) and (1719, 280).
            AddAdvancedCollider(new BoxCollider(new Rectangle(1719, 295, 61, 36)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1800, 329, 41, 16)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1692, 354, 93, 38)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1768, 345, 75, 37), MathHelper.ToRadians(-23f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1654, 354, 050, 29), MathHelper.ToRadians(23f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1547, 313, 109, 25), MathHelper.ToRadians(21f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1626, 258, 072, 26), MathHelper.ToRadians(-1f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1585, 264, 046, 21), MathHelper.ToRadians(-13f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(1549, 278, 043, 21), MathHelper.ToRadians(-28f)), Utility.CreateIntMask(1), true);

            // Shells for the right pond's rim. The shell at (1694, 293) with radius 36 is added
            // twice with identical arguments.
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1788f, 323f), 30f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1694f, 293f), 36f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1694f, 293f), 36f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1838f, 348f), 19f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1649f, 343f), 34f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1559f, 305f), 18f), Utility.CreateIntMask(1), true);

            // Boxes around the left pond and waterfall. The two 14-px-wide boxes at x 677–691 and
            // 726–740, y 440–508, are passed false. The waterfall column at x 685 falls inside the
            // first one's x range.
            AddAdvancedCollider(new BoxCollider(new Rectangle(677, 440, 014, 68)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(726, 440, 014, 68)), Utility.CreateIntMask(1), false);
            AddAdvancedCollider(new BoxCollider(new Rectangle(436, 430, 042, 69)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(554, 394, 067, 44)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(650, 417, 031, 76)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(669, 424, 077, 29)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(873, 372, 28, 62)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(924, 356, 56, 25)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(413, 468, 53, 24), MathHelper.ToRadians(-44f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(452, 388, 101, 27), MathHelper.ToRadians(-17f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(408, 515, 35, 28), MathHelper.ToRadians(37f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(431, 531, 32, 23), MathHelper.ToRadians(9f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(450, 521, 52, 22), MathHelper.ToRadians(-35f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(473, 491, 48, 20), MathHelper.ToRadians(-80f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(489, 481, 38, 21), MathHelper.ToRadians(-25f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(494, 440, 66, 33), MathHelper.ToRadians(-68f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(531, 413, 76, 27), MathHelper.ToRadians(-28f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(593, 427, 075, 35), MathHelper.ToRadians(50f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(731, 458, 139, 24), MathHelper.ToRadians(-11f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(846, 418, 48, 40), MathHelper.ToRadians(-50f)), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(new BoxCollider(new Rectangle(963, 332, 070, 131), MathHelper.ToRadians(-23f)), Utility.CreateIntMask(1), true);

            // The first three shells finish the left pond's rim. The rest are small shells of
            // radius 5 or 6, spread over the whole map.
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(423f, 508f), 29f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(465f, 429f), 29f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(654f, 472f), 17f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(496f, 1165f), 6f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(837f, 1144f), 6f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(865f, 1137f), 5f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(682f, 745f), 5f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(929f, 645f), 5f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(900f, 652f), 6f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(585f, 615f), 6f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(904f, 462f), 6f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1297f, 494f), 6f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1272f, 629f), 5f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1599f, 345f), 5f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1766f, 613f), 6f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1793f, 604f), 5f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(1956f, 481f), 5f), Utility.CreateIntMask(1), true);
            AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(2079f, 239f), 5f), Utility.CreateIntMask(1), true);


            // Water details and a sign use the overload with extra arguments true, 0f and 1. The
            // first three sit inside the pond areas at (1691, 332), (643, 432) and (796, 418).
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(1691f, 332f), true, 0f, 1));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail02, new Vector2(643f, 432f), true, 0f, 1));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterDetail03, new Vector2(796f, 418f), true, 0f, 1));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_Sign, new Vector2(1679f, 483f), true, 0f, 1));

            // From here on, the static offset is the cave origin. It is not reset before the
            // method returns; only an opening reset like this method's own clears it for the next
            // build.
            v2CurrentColliderOffset = new Vector2(2468f, 000f);
            // The cave walls are placed at absolute positions (2536, 368), (2536, 172) and (2973,
            // 248), and each is passed false. The bottom wall's y of 368 is just below the cave
            // partition's lower edge at 360.
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_CaveBotWall, new Vector2(2468f, 000f) + new Vector2(68f, 368f), false));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_CaveLeftWall, new Vector2(2468f, 000f) + new Vector2(68f, 172f), false));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_CaveRightWall, new Vector2(2468f, 000f) + new Vector2(505f, 248f), false));

            // The bridge rope and pond pieces use the position-only overload. Each pond edge is
            // placed a few pixels from its pond, for example LeftPond at (395, 400) and
            // LeftPondEdge01 at (384, 387).
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_TopMid_BridgeRope, new Vector2(923f, 566f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_LeftPond, new Vector2(395f, 400f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_RightPond, new Vector2(1550f, 276f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_LeftPondEdge01, new Vector2(384f, 387f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_LeftPondEdge02, new Vector2(873f, 375f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_PillarMountain_Mid_RightPondEdge, new Vector2(1719f, 280f)));
            // Stacks 12 waterfall segments in a column at x = 685, 21 px apart. Their y runs from
            // 157 to 157 + 21 × 11 = 388, and each segment is passed true and −1000.
            for (int i = 0; i < 12; i++)
            {
                toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterFallMid, new Vector2(685, 157 + 21 * i), true, -1000));
            }
            // The end piece at y 404 sits 16 px below the last segment at 388. The rings sit just
            // below and to the left of it, at (676, 411).
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterFallEnd, new Vector2(684f, 404f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Effects_WaterFallEndRings, new Vector2(676f, 411f)));


            // Birch trees in three variants, placed individually along the route from the
            // top-right area down to the lower left.
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch01, new Vector2(2108f, 212f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch02, new Vector2(2052f, 358f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch02, new Vector2(1751f, 217f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch03, new Vector2(1577f, 178f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch02, new Vector2(1554f, 253f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch03, new Vector2(1536f, 341f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch01, new Vector2(1497f, 212f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch02, new Vector2(1430f, 216f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch02, new Vector2(1413f, 256f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch01, new Vector2(1249f, 383f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch03, new Vector2(586f, 469f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch03, new Vector2(362f, 571f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch01, new Vector2(376f, 958f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch02, new Vector2(893f, 1041f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch03, new Vector2(928f, 1078f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeBirch01, new Vector2(901f, 1119f)));

            // Birch stumps in a single variant, nine placements.
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01, new Vector2(1889f, 263f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01, new Vector2(1752f, 421f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01, new Vector2(1703f, 575f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01, new Vector2(1320f, 632f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01, new Vector2(1247f, 579f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01, new Vector2(904f, 629f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01, new Vector2(414f, 587f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01, new Vector2(599f, 732f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_TreeStumpBirch01, new Vector2(532f, 838f)));


            // Big stones in four variants, grouped here by variant rather than by map position.
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone04, new Vector2(1345f, 526f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone04, new Vector2(735f, 704f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone04, new Vector2(795f, 1097f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone03, new Vector2(1553f, 610f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone03, new Vector2(1409f, 370f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone03, new Vector2(674f, 1024f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone02, new Vector2(555f, 1159f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone02, new Vector2(448f, 905f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone02, new Vector2(434f, 711f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone02, new Vector2(1264f, 545f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone02, new Vector2(1422f, 536f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone02, new Vector2(845f, 787f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone01, new Vector2(1707f, 443f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone01, new Vector2(673f, 1174f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone01, new Vector2(414f, 1044f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BigStone01, new Vector2(400f, 644f)));

            // Four log-pile placements, one in each of the main areas of the map.
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch, new Vector2(598f, 1081f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch, new Vector2(551f, 493f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch, new Vector2(1230f, 441f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_FiveStapleBranch, new Vector2(1822f, 456f)));

            // The first two single logs are 21 px apart at nearly the same y, (1649, 578) and
            // (1628, 579).
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_OneLonely, new Vector2(1649f, 578f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_OneLonely, new Vector2(1628f, 579f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Village_Logs_OneLonely, new Vector2(1373f, 241f)));


            // A 3 × 4 bush grid: x 751, 776 and 801, y 914, 934, 954 and 974, giving 12 positions.
            // Each position gets two entries.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(751 + 25 * i, 914 + 20 * j)));
                    // Every bush is added twice at the same point: a whacked-bush sprite in the
                    // static list and a bush in the dynamic list. A bush moved or removed in one
                    // list must be changed in the other as well.
                    toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(751 + 25 * i, 914 + 20 * j)));
                }
            }
            // A 2 × 3 grid at x 487 and 510 and y 981, 1003 and 1025: 6 bushes.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(487 + 23 * i, 981 + 22 * j)));
                    toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(487 + 23 * i, 981 + 22 * j)));
                }
            }
            // A 4 × 2 grid at x 1566, 1589, 1612 and 1635 and y 461 and 483: 8 bushes.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(1566 + 23 * i, 461 + 22 * j)));
                    toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(1566 + 23 * i, 461 + 22 * j)));
                }
            }
            // Two 2 × 2 blocks that share the rows y 614 and 636. One sits at x 665 and 688, the
            // other at x 759 and 782, 94 px to the right: 8 bushes in all.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(665 + 23 * i, 614 + 22 * j)));
                    toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(665 + 23 * i, 614 + 22 * j)));
                    toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(759 + 23 * i, 614 + 22 * j)));
                    toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(759 + 23 * i, 614 + 22 * j)));
                }
            }
            // Eight bushes set by hand in a ring around (843.5, 785) with an empty centre. This
            // brings the total to 42 bush pairs.
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(832f, 758f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(832f, 758f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(856f, 758f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(856f, 758f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(876f, 774f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(876f, 774f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(876f, 794f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(876f, 794f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(832f, 812f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(832f, 812f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(856f, 812f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(856f, 812f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(811f, 794f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(811f, 794f)));
            toStaticObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Forest_BushWhacked, new Vector2(811f, 774f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Bush, new Vector2(811f, 774f)));

            // Barrels and crates go only into the dynamic list, with no static counterpart. That
            // gives 42 + 4 + 3 = 49 dynamic entries.
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(555f, 853f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(531f, 865f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(1475f, 453f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel, new Vector2(1445f, 433f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(1489f, 563f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(1456f, 563f)));
            toDynamicObjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate, new Vector2(1472f, 546f)));

            // Attaches the local lists by reference, so the blueprint holds exactly the objects
            // added above, in that order.
            toOut.lxStaticLevelObjects = toStaticObjects;
            toOut.lxDynamicLevelObjects = toDynamicObjects;

            // The blueprint is returned while Loader's static fields still hold this zone's
            // collider list, heights and cave offset.
            return toOut;
        }
    }
}
