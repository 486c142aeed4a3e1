/*
 * Builds level blueprints for five Winterland zones, one static method per zone, each returning a
 * new SoG.LevelBlueprint. Every method runs the same sequence: it clears the shared static height
 * and collider-offset state, creates an empty collider list and publishes it through lxCurrentSC,
 * and fills in zone data, backgrounds, partitions and triggers. It then loads colliders into that
 * list and sets afCurrentHeightLayers last. Extra rooms of a zone share one coordinate space at x
 * offsets of 2000, 4000 or 6000, and each room uses the same offset for its background sprite,
 * collider file and partition. Phasing fields link those rooms; each zoning field's trailing
 * number lines up with a spawn point in the target zone.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Level = SoG.Level;

namespace LevelLoading
{
	public partial class Loader
	{
		/// <summary>
		/// Builds the top Winterland zone: a 1825x1078 main area plus side rooms at x 4000 and x
		/// 6000, each linked to the main area by a pair of phasing fields.
		/// </summary>
		public static SoG.LevelBlueprint GetZone_Winterland_Top()
		{
			// Both statics are reset before anything else, so values left by the previously built
			// zone are not in place while this one loads. afCurrentHeightLayers stays null until
			// after the collider files are read.
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			SoG.LevelBlueprint LoadingScreenData = new SoG.LevelBlueprint();
			List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStatics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
			List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

			List<SoG.Collider> _lxCollider = new List<SoG.Collider>();
			// The same list instance is stored here, assigned to lxInvisibleWalls below and filled
			// by LoadCollidersFromFile, so all three hold the same colliders.
			lxCurrentSC = _lxCollider;

			LoadingScreenData.enZone = Level.ZoneEnum.WinterLand_Top;
			LoadingScreenData.sDialogueFiles = "Winterland";
			LoadingScreenData.enRegion = Level.WorldRegion.Winterland;
			LoadingScreenData.sMenuBackground = "bg08_snow";
			LoadingScreenData.sDefaultMusic = "WinterTheme";

			LoadingScreenData.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			// Only this background entry passes a third vector, (0.4, 0.4); every other entry in
			// this file gives just a path and a position.
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/parallax", new Vector2(0, 0), new Vector2(0.4f, 0.4f)));
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Julhus", new Vector2(4000, 0)));
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/ClockCave", new Vector2(6000, 0)));

			LoadingScreenData.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
			// Sprite and waypoint files are keyed by path with the offset of their room;
			// Julhus.gsf uses the same (4000, 0) as the Julhus background.
			LoadingScreenData.dsv2ElmevoSpriteFiles["Bkg/Zone013_Winterland/Winter02.gsf"] = Vector2.Zero;
			LoadingScreenData.dsv2ElmevoSpriteFiles["Bkg/Zone013_Winterland/Julhus.gsf"] = new Vector2(4000, 0);
			LoadingScreenData.dsv2ElmevoWaypointFiles["Bkg/Zone013_Winterland/Map02.wpt"] = Vector2.Zero;

			// The list is still empty when assigned here. The colliders loaded further down still
			// reach the blueprint because List is a reference type and this line stores the
			// reference, not a copy.
			LoadingScreenData.lxInvisibleWalls = _lxCollider;

			// The side rooms at x 4000 and 6000 lie outside this rectangle, so the bounds cover
			// only the main area.
			LoadingScreenData.recLevelBounds = new Rectangle(0, 0, 1825, 1078);

			//Partition
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(LoadingScreenData.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
			// Each side room gets its own 640x360 partition at the offset used for its background
			// and colliders. Only the main-area partition passes false for the boolean.
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
			// The ClockCave room is the only partition in this file with Cave reverb; all others
			// use Normal.
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(6000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Cave));

            //Phasing Trigger
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(308, 565, 36, 6), new Vector2(4000, 0) + new Vector2(244, 294), 1));
            // Room links come in pairs. The main-area field at (308, 565) targets (4244, 294) in
            // the Julhus room. This return field at (4219, 303) targets (325, 586), which is below
            // the first field's y range of 565 to 571, so the arrival point lies outside that
            // trigger.
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4219, 303, 50, 10), new Vector2(325, 586), 3));
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(159, 795, 27, 10), new Vector2(6000, 0) + new Vector2(306, 296), 1));
            // Second pair, for the ClockCave room: the field at (159, 795) targets (6306, 296),
            // and this return field at (6273, 306) targets (173, 815), below the first field's y
            // range of 795 to 805.
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6273, 306, 65, 17), new Vector2(173, 815), 2));

			//Zoning Trigger
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1156, 1068, 84, 10), Level.ZoneEnum.WinterLand_Right, 1));
			// This exit passes 1, and Left's av2SpawnPoint[1] is (1190, 19), beside Left's trigger
			// back to Top. That trigger also passes 1, which here is (417, 1060), just above this
			// field spanning x 365 to 464.
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(365, 1068, 99, 10), Level.ZoneEnum.WinterLand_Left, 1));
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(173, 414, 24, 8), Level.ZoneEnum.WinterLand_ToyFactory_Entrance, 0));

			//PlayerSpawn
			LoadingScreenData.av2SpawnPoint = new Vector2[4];
			// The spawn order follows the triggers that lead here. Index 0 is by the Right exit at
			// (1156, 1068), index 1 by the Left exit, index 2 at (186, 430) by the toy factory
			// trigger at (173, 414), and index 3 inside the Julhus room at 4000 plus 281.
			LoadingScreenData.av2SpawnPoint[0] = new Vector2(1200, 1060);
			LoadingScreenData.av2SpawnPoint[1] = new Vector2(417, 1060);
			LoadingScreenData.av2SpawnPoint[2] = new Vector2(186, 430);
			LoadingScreenData.av2SpawnPoint[3] = new Vector2(4281, 202);

			//---------------LOADING COLLIDERS-----------------

			LoadCollidersFromFile("Bkg/Zone013_Winterland/Winter02.col", _lxCollider, Vector2.Zero, 0);
			// Each collider file is loaded with its room's offset, so Julhus and ClockCave
			// collision sits at x 4000 and 6000 with their sprites and partitions.
			LoadCollidersFromFile("Bkg/Zone013_Winterland/Julhus.col", _lxCollider, new Vector2(4000, 0), 0);
			LoadCollidersFromFile("Bkg/Zone013_Winterland/ClockCave.col", _lxCollider, new Vector2(6000, 0), 0);

			// Default height per collider layer, rising by 60 per index; this zone has three
			// layers.
			int[] aiLayerHeight = { 0, 60, 120 };
			LoadingScreenData.aiLayerDefaultHeight = aiLayerHeight;

			// The blueprint keeps the int array itself, while the static field gets a float copy
			// built element by element.
			float[] h = new float[aiLayerHeight.Length];
			for (int i = 0; i < aiLayerHeight.Length; i++) { h[i] = aiLayerHeight[i]; }
			afCurrentHeightLayers = h;

			// One entry per spawn index: spawn 0 uses layer 2, spawn 2 uses layer 3, and the rest
			// use layer 1.
			LoadingScreenData.aiSpawnColliderLayer = new int[6] { 2, 1, 3, 1, 1, 1 };

			//Object Load
			LoadingScreenData.lxStaticLevelObjects = lxStatics;
			// Both object lists are assigned as created; nothing in this method adds to them.
			LoadingScreenData.lxDynamicLevelObjects = lxDynamicObjects;

			return LoadingScreenData;
		}
		/// <summary>
		/// Builds the left Winterland zone: a 1477x749 main area with a cupcake house room at x
		/// 4000. It holds exits to Top, Right, the fae village and both ice caves.
		/// </summary>
		public static SoG.LevelBlueprint GetZone_Winterland_Left()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			SoG.LevelBlueprint LoadingScreenData = new SoG.LevelBlueprint();
			List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStatics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
			List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

			List<SoG.Collider> _lxCollider = new List<SoG.Collider>();
			lxCurrentSC = _lxCollider;

			LoadingScreenData.enZone = Level.ZoneEnum.WinterLand_Left;
			LoadingScreenData.sDialogueFiles = "Winterland";
			LoadingScreenData.enRegion = Level.WorldRegion.Winterland;
			LoadingScreenData.sMenuBackground = "bg08_snow";
			LoadingScreenData.sDefaultMusic = "WinterTheme";

			LoadingScreenData.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			// Neither sprite passes the third vector used by the first Top background.
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Map03", new Vector2(0, 0)));
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/CupcakeHouse_bkg", new Vector2(4000, 0)));

			LoadingScreenData.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
			LoadingScreenData.dsv2ElmevoSpriteFiles["Bkg/Zone013_Winterland/Winter03.gsf"] = Vector2.Zero;

			LoadingScreenData.lxInvisibleWalls = _lxCollider;

			LoadingScreenData.recLevelBounds = new Rectangle(0, 0, 1477, 749);

			//Partition
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(LoadingScreenData.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));

            //Phasing Trigger
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(380, 522, 39, 7), new Vector2(4000, 0) + new Vector2(320, 296), 1));
            // Return from the room at (4293, 305) to (399, 537), which is below the outbound field
            // at (380, 522), whose rectangle ends at y 529.
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4293, 305, 55, 7), new Vector2(399, 537), 1));

			//Zoning Trigger
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1142, 0, 84, 12), Level.ZoneEnum.WinterLand_Top, 1));
			// This right-edge strip is 13 wide at x 1464, ending exactly at the 1477 bound width.
			// This zone's spawn 0 at (1453, 406) falls within the strip's y range of 377 to 438.
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1464, 377, 13, 61), Level.ZoneEnum.WinterLand_Right, 2));
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(105, 0, 73, 12), Level.ZoneEnum.WinterLand_FaeVillage, 0));
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(293, 366, 35, 12), Level.ZoneEnum.WinterLand_IceCaveBot, 0));
			// Two exits lead to the upper ice cave, passing 0 here and 1 on the next line. The ice
			// cave's triggers back here pass 4 and 5, which are this zone's spawns (323, 200) and
			// (651, 200), beside these two fields.
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(306, 178, 35, 12), Level.ZoneEnum.WinterLand_IceCaveTop, 0));
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(633, 186, 33, 7), Level.ZoneEnum.WinterLand_IceCaveTop, 1));

			//PlayerSpawn
			LoadingScreenData.av2SpawnPoint = new Vector2[6];
			// Six spawn points: 0 is by the Right exit, 1 by the Top exit, 2 by the fae village
			// exit, 3 by the lower ice cave exit, and 4 and 5 by the two upper ice cave exits.
			LoadingScreenData.av2SpawnPoint[0] = new Vector2(1453, 406);
			LoadingScreenData.av2SpawnPoint[1] = new Vector2(1190, 19);
			LoadingScreenData.av2SpawnPoint[2] = new Vector2(143, 21);
			LoadingScreenData.av2SpawnPoint[3] = new Vector2(310, 387);
			LoadingScreenData.av2SpawnPoint[4] = new Vector2(323, 200);
			LoadingScreenData.av2SpawnPoint[5] = new Vector2(651, 200);

			//---------------LOADING COLLIDERS-----------------

			LoadCollidersFromFile("Bkg/Zone013_Winterland/Winter03.col", _lxCollider, Vector2.Zero, 0);
			LoadCollidersFromFile("Bkg/Zone013_Winterland/CupcakeHouse.col", _lxCollider, new Vector2(4000, 0), 0);

			// Only two heights, 0 and 60, so this zone defines fewer layers than Top and the ice
			// caves.
			int[] aiLayerHeight = { 0, 60 };
			LoadingScreenData.aiLayerDefaultHeight = aiLayerHeight;

			float[] h = new float[aiLayerHeight.Length];
			for (int i = 0; i < aiLayerHeight.Length; i++) { h[i] = aiLayerHeight[i]; }
			afCurrentHeightLayers = h;

			// Spawns 4 and 5, the two beside the upper ice cave exits, use layer 2; the others use
			// layer 1.
			LoadingScreenData.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 2, 2 };

			//Object Load
			LoadingScreenData.lxStaticLevelObjects = lxStatics;
			LoadingScreenData.lxDynamicLevelObjects = lxDynamicObjects;

			return LoadingScreenData;
		}
		/// <summary>
		/// Builds the lower ice cave: a 640x360 room plus a second room at x 4000, with a single
		/// exit back to Left.
		/// </summary>
		public static SoG.LevelBlueprint GetZone_Winterland_IceCaveBot()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			SoG.LevelBlueprint LoadingScreenData = new SoG.LevelBlueprint();
			List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStatics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
			List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

			List<SoG.Collider> _lxCollider = new List<SoG.Collider>();
			lxCurrentSC = _lxCollider;

			LoadingScreenData.enZone = Level.ZoneEnum.WinterLand_IceCaveBot;
			LoadingScreenData.sDialogueFiles = "Winterland";
			LoadingScreenData.enRegion = Level.WorldRegion.Winterland;
			LoadingScreenData.sMenuBackground = "bg08_snow";
			LoadingScreenData.sDefaultMusic = "WinterTheme";

			LoadingScreenData.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Isgrotta_Pussel", new Vector2(0, 0)));
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Isgrotta_Kistrum", new Vector2(4000, 0)));


			LoadingScreenData.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));

			LoadingScreenData.lxInvisibleWalls = _lxCollider;

			// The bounds equal the 640x360 size used for every side-room partition in this file.
			LoadingScreenData.recLevelBounds = new Rectangle(0, 0, 640, 360);

			//Partition
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(LoadingScreenData.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));

            //Phasing Trigger
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(200, 67, 31, 12), new Vector2(4000, 0) + new Vector2(320, 318), 1));
            // The field at (200, 67) targets (4320, 318). This return field at (4296, 333) targets
            // (215, 93), below the outbound field's rectangle, which ends at y 79.
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4296, 333, 52, 12), new Vector2(215, 93), 1));

			//Zoning Trigger
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(296, 333, 52, 12), Level.ZoneEnum.WinterLand_Left, 3));

			//PlayerSpawn
			LoadingScreenData.av2SpawnPoint = new Vector2[3];
			// Only index 0 is assigned. It is the spawn Left's trigger into this cave asks for
			// with 0, and it sits just above this zone's exit at y 333. That exit's number, 3, is
			// Left's spawn at (310, 387), beside Left's trigger into this cave at (293, 366).
			LoadingScreenData.av2SpawnPoint[0] = new Vector2(320, 317);

			//---------------LOADING COLLIDERS-----------------

			LoadCollidersFromFile("Bkg/Zone013_Winterland/Isgrotta_Pusselgrotta.col", _lxCollider, Vector2.Zero, 0);
			// The collider file names differ from the background names; each file is paired with
			// its room only by the offset argument.
			LoadCollidersFromFile("Bkg/Zone013_Winterland/Isgrotta_Kistgrotta.col", _lxCollider, new Vector2(4000, 0), 0);

			// Three layer heights are defined, while every spawn layer entry below is 1.
			int[] aiLayerHeight = { 0, 60, 120 };
			LoadingScreenData.aiLayerDefaultHeight = aiLayerHeight;

			float[] h = new float[aiLayerHeight.Length];
			for (int i = 0; i < aiLayerHeight.Length; i++) { h[i] = aiLayerHeight[i]; }
			afCurrentHeightLayers = h;

			LoadingScreenData.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

			//Object Load
			LoadingScreenData.lxStaticLevelObjects = lxStatics;
			LoadingScreenData.lxDynamicLevelObjects = lxDynamicObjects;

			return LoadingScreenData;
		}
		/// <summary>
		/// Builds the upper ice cave: four 640x360 rooms at x 0, 2000, 4000 and 6000, chained by
		/// phasing fields, with exits back to Left from the first two rooms.
		/// </summary>
		public static SoG.LevelBlueprint GetZone_Winterland_IceCaveTop()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			SoG.LevelBlueprint LoadingScreenData = new SoG.LevelBlueprint();
			List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStatics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
			List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

			List<SoG.Collider> _lxCollider = new List<SoG.Collider>();
			lxCurrentSC = _lxCollider;

			LoadingScreenData.enZone = Level.ZoneEnum.WinterLand_IceCaveTop;
			LoadingScreenData.sDialogueFiles = "Winterland";
			LoadingScreenData.enRegion = Level.WorldRegion.Winterland;
			LoadingScreenData.sMenuBackground = "bg08_snow";
			LoadingScreenData.sDefaultMusic = "WinterTheme";

			LoadingScreenData.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Isgrotta_BlockFight", new Vector2(0, 0)));
			// Rooms here are spaced 2000 apart, unlike the 4000 step used by the other zones.
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Vintergrotta01", new Vector2(2000, 0)));
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Vintergrotta02", new Vector2(4000, 0)));
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Vintergrotta03", new Vector2(6000, 0)));

			LoadingScreenData.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));

			LoadingScreenData.lxInvisibleWalls = _lxCollider;

			LoadingScreenData.recLevelBounds = new Rectangle(0, 0, 640, 360);

			//Partition
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(LoadingScreenData.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(2000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(6000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));

            //Phasing Trigger
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(574, 207, 8, 41), new Vector2(2000, 0) + new Vector2(143, 221), 1));
            // Rooms 0 and 2000 connect through vertical strips on their side walls. The field at
            // (574, 207) targets (2143, 221), and this return at (2123, 199) targets (563, 222),
            // just left of the outbound strip, which starts at x 574.
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2123, 199, 8, 44), new Vector2(563, 222), 1));

            // From room 2000 to room 4000, this field targets (4320, 288). The return on the next
            // line lands at (2320, 112), below this field's rectangle, which ends at y 104.
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(2305, 96, 31, 8), new Vector2(4000, 0) + new Vector2(320, 288), 1));
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4287, 297, 58, 7), new Vector2(2000, 0) + new Vector2(320, 112), 1));

            // From room 4000 to room 6000, this field targets (6313, 280). The return lands at
            // (4315, 162), below y 154 where this field ends. No other field in this zone targets
            // the 6000 room.
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4302, 147, 25, 7), new Vector2(6000, 0) + new Vector2(313, 280), 1));
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6288, 297, 56, 7), new Vector2(4000, 0) + new Vector2(315, 162), 1));

			//Zoning Trigger
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(296, 344, 55, 12), Level.ZoneEnum.WinterLand_Left, 4));
			// The two exits pass 4 and 5, which are Left's spawns beside its two triggers into
			// this cave.
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(2296, 340, 54, 8), Level.ZoneEnum.WinterLand_Left, 5));

			//PlayerSpawn
			LoadingScreenData.av2SpawnPoint = new Vector2[3];
			LoadingScreenData.av2SpawnPoint[0] = new Vector2(322, 324);
			// Spawn 1 is written as a room-local point plus the room offset, giving (2321, 327).
			// That is just above the second exit at (2296, 340), and Left's trigger passing 1
			// leads here.
			LoadingScreenData.av2SpawnPoint[1] = new Vector2(321, 327) + new Vector2(2000, 0);

			//---------------LOADING COLLIDERS-----------------

			LoadCollidersFromFile("Bkg/Zone013_Winterland/Isgrotta_Blockfight.col", _lxCollider, Vector2.Zero, 0);
			// Each collider file uses the same offset as its background sprite and partition.
			LoadCollidersFromFile("Bkg/Zone013_Winterland/Vintergrotta01.col", _lxCollider, new Vector2(2000, 0), 0);
			LoadCollidersFromFile("Bkg/Zone013_Winterland/Vintergrotta02.col", _lxCollider, new Vector2(4000, 0), 0);
			LoadCollidersFromFile("Bkg/Zone013_Winterland/Vintergrotta03.col", _lxCollider, new Vector2(6000, 0), 0);

			int[] aiLayerHeight = { 0, 60, 120 };
			LoadingScreenData.aiLayerDefaultHeight = aiLayerHeight;

			float[] h = new float[aiLayerHeight.Length];
			for (int i = 0; i < aiLayerHeight.Length; i++) { h[i] = aiLayerHeight[i]; }
			afCurrentHeightLayers = h;

			LoadingScreenData.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

			//Object Load
			LoadingScreenData.lxStaticLevelObjects = lxStatics;
			LoadingScreenData.lxDynamicLevelObjects = lxDynamicObjects;

			return LoadingScreenData;
		}
		/// <summary>
		/// Builds the fae village: a 719x1101 main area with a tree stump room at x 4000, one exit
		/// back to Left and one to SeasonChange_F1_Entrance.
		/// </summary>
		public static SoG.LevelBlueprint GetZone_Winterland_FaeVillage()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			SoG.LevelBlueprint LoadingScreenData = new SoG.LevelBlueprint();
			List<SoG.LevelBlueprint.LevelObjectBlueprint> lxStatics = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();
			List<SoG.LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<SoG.LevelBlueprint.LevelObjectBlueprint>();

			List<SoG.Collider> _lxCollider = new List<SoG.Collider>();
			lxCurrentSC = _lxCollider;

			LoadingScreenData.enZone = Level.ZoneEnum.WinterLand_FaeVillage;
			LoadingScreenData.sDialogueFiles = "Winterland";
			LoadingScreenData.enRegion = Level.WorldRegion.Winterland;
			LoadingScreenData.sMenuBackground = "bg08_snow";
			// This is the only zone in this file whose default music is not WinterTheme.
			LoadingScreenData.sDefaultMusic = "SantaFae";

			LoadingScreenData.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Map04", new Vector2(0, 0)));
			LoadingScreenData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Map04_TreeStump", new Vector2(4000, 0)));

			LoadingScreenData.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
			LoadingScreenData.dsv2ElmevoSpriteFiles["Bkg/Zone013_Winterland/Winter04.gsf"] = Vector2.Zero;

			LoadingScreenData.lxInvisibleWalls = _lxCollider;

			LoadingScreenData.recLevelBounds = new Rectangle(0, 0, 719, 1101);

			//Partition
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(LoadingScreenData.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));
			LoadingScreenData.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));

            //Phasing Trigger
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(420, 957, 39, 9), new Vector2(4000, 0) + new Vector2(325, 273), 1));
            // Return from the tree stump room at (4304, 285) to (438, 979), below the outbound
            // field at (420, 957), whose rectangle ends at y 966.
            LoadingScreenData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4304, 285, 47, 10), new Vector2(438, 979), 1));

			//Zoning Trigger
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(265, 1093, 63, 8), Level.ZoneEnum.WinterLand_Left, 2));
			// This exit passes 0, and this zone's spawn 1 at (365, 259) sits just below it.
			LoadingScreenData.lxZoningFields.Add(new Level.ZoningField(new Rectangle(344, 243, 43, 8), Level.ZoneEnum.SeasonChange_F1_Entrance, 0));

			//PlayerSpawn
			LoadingScreenData.av2SpawnPoint = new Vector2[3];
			// Spawn 0 at (292, 1075) is where Left's trigger into this zone, passing 0, leads,
			// just above the Left exit. That exit's own number, 2, is Left's spawn at (143, 21),
			// beside Left's trigger at (105, 0).
			LoadingScreenData.av2SpawnPoint[0] = new Vector2(292, 1075);
			LoadingScreenData.av2SpawnPoint[1] = new Vector2(365, 259);
			LoadingScreenData.av2SpawnPoint[2] = new Vector2(357, 763);

			//---------------LOADING COLLIDERS-----------------

			LoadCollidersFromFile("Bkg/Zone013_Winterland/Winter04.col", _lxCollider, Vector2.Zero, 0);
			LoadCollidersFromFile("Bkg/Zone013_Winterland/Winter04_Treestump.col", _lxCollider, new Vector2(4000, 0), 0);

			// Two heights, the same as Left; all six spawn layer entries below are 1.
			int[] aiLayerHeight = { 0, 60};
			LoadingScreenData.aiLayerDefaultHeight = aiLayerHeight;

			float[] h = new float[aiLayerHeight.Length];
			for (int i = 0; i < aiLayerHeight.Length; i++) { h[i] = aiLayerHeight[i]; }
			afCurrentHeightLayers = h;

			LoadingScreenData.aiSpawnColliderLayer = new int[6] { 1, 1, 1, 1, 1, 1 };

			//Object Load
			LoadingScreenData.lxStaticLevelObjects = lxStatics;
			LoadingScreenData.lxDynamicLevelObjects = lxDynamicObjects;

			return LoadingScreenData;
		}
	}
}
