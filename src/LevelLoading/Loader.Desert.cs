#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using SoG;
#endregion

namespace LevelLoading
{
	public partial class Loader
	{
		public static LevelBlueprint GetZone_Desert_MidBot()
		{
			//Reset static variables (in case of having generated other levels during this same session)
			afCurrentHeightLayers = null;
			// The offset is cleared so a value left from another zone is not added to this zone's
			// colliders.
			v2CurrentColliderOffset = Vector2.Zero;
			//Create a new level blueprint, where this file's data will be collated.
			LevelBlueprint ZoneData = new LevelBlueprint();

			//Create the data structures for the enemies/interactables and the colliders.
			List<LevelBlueprint.LevelObjectBlueprint> lxLevelStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxLevelDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxLevelColliders = new List<Collider>();
			// The blueprint's invisible walls, this static field and the loader calls all refer to
			// one list. Colliders loaded later still appear in lxInvisibleWalls.
			lxCurrentSC = lxLevelColliders;

			//Set up variables that should apply to the whole level.
			ZoneData.enZone = SoG.Level.ZoneEnum.Desert_MidBot;
			ZoneData.sDialogueFiles = "Desert";
			ZoneData.enRegion = SoG.Level.WorldRegion.Desert;
			ZoneData.sMenuBackground = "bg13_desert";
			ZoneData.sDefaultMusic = "Desert";
			ZoneData.sZoneName = "Bkg/Zone017_Desert/title_dragonbonedunes";
			ZoneData.sZoneNameTranslationHandle = "zt_db";

			//Place the background sprites.
			ZoneData.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
		ZoneData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/Map02", new Vector2(0, 0)));
		ZoneData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/inside_deserthouse", new Vector2(3000, 3000)));
		ZoneData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/cave02a", new Vector2(4000, 4000)));
		ZoneData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/cave02b", new Vector2(5000, 5000)));
		ZoneData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/cave02c", new Vector2(6000, 6000)));

			// This list is filled by the LoadCollidersFromFile calls further down, after it has
			// been assigned here.
			ZoneData.lxInvisibleWalls = lxLevelColliders;

			//Set up the level bounds.
			ZoneData.recLevelBounds = new Rectangle(0, 0, 1498, 861);

			// The first partition reuses the level bounds, so the whole main map is one area with
			// normal reverb and no tint.
			ZoneData.lxLevelPartitions.Add(new Level.LevelPartition(ZoneData.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

			//Now create a special tint
			Color stTint = new Color(7, 18, 53) * 0.95f;
			// The flag is read once, while the blueprint is built, so the cave tint only changes
			// the next time this zone is generated.
			if (CAS.Flags.Contains(FlagCodex.FlagID.Entered_Temporal_Halls))
			{
				stTint = Color.White;
			}
			// Each interior room has its own partition at the same offset as its background and
			// colliders. These offsets lie outside recLevelBounds, so the rooms never overlap the
			// main map.
			ZoneData.lxLevelPartitions.Add(new SoG.Level.LevelPartition(new Rectangle(3000, 3000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));
			// Only this partition takes the tint. It covers the room placed at 4000,4000, which
			// shares its offset with the cave02a background and colliders.
			ZoneData.lxLevelPartitions.Add(new SoG.Level.LevelPartition(new Rectangle(4000, 4000, 640, 483), false, Level.LevelPartition.ReverbSetting.Normal, stTint));
			ZoneData.lxLevelPartitions.Add(new SoG.Level.LevelPartition(new Rectangle(5000, 5000, 640, 719), false, Level.LevelPartition.ReverbSetting.Normal));
			ZoneData.lxLevelPartitions.Add(new SoG.Level.LevelPartition(new Rectangle(6000, 6000, 640, 360), false, Level.LevelPartition.ReverbSetting.Normal));

			// Each door target is the room offset plus a local position. For example, 3000 + 320
			// gives 3320, which lands next to the return door at 3294..3346 on the line below.
			// Moving a room means changing both the offset here and the door rectangles that point
			// into it.
			ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(822, 685, 27, 5), new Vector2(3000, 3000) + new Vector2(320.0f, 261.00f), 1));
		// A target written as a bare absolute position leads back onto the main map, just below
		// the door rectangle at 822,685.
		ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3294, 3267, 52, 6), new Vector2(836.0f, 697.00f), 1));
		ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(4302, 4100, 31, 6), new Vector2(5000, 5000) + new Vector2(422.00f, 689.0f), 3));
		ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5381, 5701, 78, 9), new Vector2(4000, 4000) + new Vector2(317.00f, 111.0f), 1));
		ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5123, 5314, 70, 10), new Vector2(0, 0) + new Vector2(763.00f, 406.00f), 1));
		ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(750, 396, 27, 8), new Vector2(5000, 5000) + new Vector2(159.00f, 295.0f), 1));
		// Changing the last arguments of one door in a pair means checking its counterpart on the
		// line below.
		ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6296, 6112, 33, 7), new Vector2(5000, 5000) + new Vector2(149.00f, 93.00f), 1, 2));
		ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5133, 5080, 33, 7), new Vector2(6000, 6000) + new Vector2(312.00f, 125.00f), 1, 2));
		ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(6276, 6315, 69, 9), new Vector2(0, 0) + new Vector2(788.00f, 165.00f), 2));
		ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(773, 155, 30, 6), new Vector2(6000, 6000) + new Vector2(310.00f, 300.00f), 1));

			//Create the zoning fields for the level
			ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(1489, 700, 9, 49), Level.ZoneEnum.Desert_Right, 1));
		ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(1136, 0, 112, 10), Level.ZoneEnum.Desert_MidTop, 1));
		ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(0, 651, 8, 120), Level.ZoneEnum.Desert_PortTown, 1));
		ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(578, 118, 31, 7), Level.ZoneEnum.Desert_MagicNumberCaveMain, 0));

			//For each possible entrance to the level, define a spawnpoint the player can be teleported to.
			ZoneData.av2SpawnPoint = new Vector2[6];
			// Each spawn point sits just inside a matching exit. For example, 1474 is inside the
			// right-edge strip that starts at 1489, so the player does not re-trigger that exit on
			// arrival.
			ZoneData.av2SpawnPoint[0] = new Vector2(1474, 719);
			ZoneData.av2SpawnPoint[1] = new Vector2(1192, 22);
			ZoneData.av2SpawnPoint[2] = new Vector2(21, 701);
			ZoneData.av2SpawnPoint[3] = new Vector2(582, 439);
			ZoneData.av2SpawnPoint[4] = new Vector2(593, 135);

			//Load the Colliders
			LoadCollidersFromFile("Bkg/Zone017_Desert/Map02.col", lxLevelColliders, Vector2.Zero, 0);

			ZoneData.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/Map02.gsf"] = new Vector2(0, 0);
		LoadCollidersFromFile("Bkg/Zone017_Desert/inside_deserthouse.col", lxLevelColliders, new Vector2(3000, 3000), 0);
		LoadCollidersFromFile("Bkg/Zone017_Desert/cave02a.col", lxLevelColliders, new Vector2(4000, 4000), 0);
		LoadCollidersFromFile("Bkg/Zone017_Desert/cave02b.col", lxLevelColliders, new Vector2(5000, 5000), 0);
		LoadCollidersFromFile("Bkg/Zone017_Desert/cave02c.col", lxLevelColliders, new Vector2(6000, 6000), 0);

			// Only the maps with a .gsf entry get sprite files, and each one is placed at its
			// background's offset.
			ZoneData.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/cave02b.gsf"] = new Vector2(5000, 5000);
		ZoneData.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/cave02c.gsf"] = new Vector2(6000, 6000);

			//Set the heights for each height layer on this level
			int[] aiHeights = new int[]{0, 45, 60}; ZoneData.aiLayerDefaultHeight = aiHeights;
			float[] afHeights = new float[aiHeights.Length];
			// The float array carries the same values as the int array, so the two stay the same
			// length and order.
			for (int i = 0; i < aiHeights.Length; ++i) { afHeights[i] = aiHeights[i]; }
			afCurrentHeightLayers = afHeights;
			//Set the default collider layers of the spawn points
			ZoneData.aiSpawnColliderLayer = new int[]{1, 1, 1, 1, 1, 1};

			//Write the data to the LevelBlueprint
			ZoneData.lxStaticLevelObjects = lxLevelStaticObjects;
			// Both object lists are empty in these zones, but they are still assigned so the
			// blueprint never holds unset object lists.
			ZoneData.lxDynamicLevelObjects = lxLevelDynamicObjects;

			return ZoneData;
		}
		/// <summary>
		/// This zone sets no level partitions and no phasing fields. It has only the outdoor map.
		/// </summary>
		public static LevelBlueprint GetZone_Desert_MidTop()
		{
			//Reset static variables (in case of having generated other levels during this same session)
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;
			//Create a new level blueprint, where this file's data will be collated.
			LevelBlueprint ZoneData = new LevelBlueprint();

			//Create the data structures for the enemies/interactables and the colliders.
			List<LevelBlueprint.LevelObjectBlueprint> lxLevelStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxLevelDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxLevelColliders = new List<Collider>();
			lxCurrentSC = lxLevelColliders;

			//Set up variables that should apply to the whole level.
			ZoneData.enZone = SoG.Level.ZoneEnum.Desert_MidTop;
			ZoneData.sDialogueFiles = "Desert";
			ZoneData.enRegion = SoG.Level.WorldRegion.Desert;
			ZoneData.sMenuBackground = "bg13_desert";
			ZoneData.sDefaultMusic = "Desert";
			ZoneData.sZoneName = "Bkg/Zone017_Desert/title_dragonbonedunes";
			ZoneData.sZoneNameTranslationHandle = "zt_db";

			//Place the background sprites.
			ZoneData.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
		ZoneData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/Map03", new Vector2(0, 0)));

			ZoneData.lxInvisibleWalls = lxLevelColliders;

			//Set up the level bounds.
			ZoneData.recLevelBounds = new Rectangle(0, 0, 1222, 840);

			//Create the zoning fields for the level
			ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(1212, 690, 10, 48), Level.ZoneEnum.Desert_Right, 2));
		// This strip on the bottom edge, at x 810..898, leads to Desert_MidBot. The MidBot strip
		// on the top edge, at x 1136..1248, leads back here.
		ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(810, 831, 88, 9), Level.ZoneEnum.Desert_MidBot, 1));
		ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(0, 457, 9, 98), Level.ZoneEnum.Desert_Left, 0));
		ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(95, 831, 58, 9), Level.ZoneEnum.Desert_MagicNumberCaveMain, 1));
		ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(1022, 244, 27, 6), Level.ZoneEnum.Desert_MainRuins01, 0));

			//For each possible entrance to the level, define a spawnpoint the player can be teleported to.
			ZoneData.av2SpawnPoint = new Vector2[5];
			ZoneData.av2SpawnPoint[0] = new Vector2(1204, 712);
			ZoneData.av2SpawnPoint[1] = new Vector2(853, 825);
			ZoneData.av2SpawnPoint[2] = new Vector2(124, 816);
			ZoneData.av2SpawnPoint[3] = new Vector2(27, 508);
			ZoneData.av2SpawnPoint[4] = new Vector2(1036, 257);

			//Load the Colliders
			LoadCollidersFromFile("Bkg/Zone017_Desert/Map03.col", lxLevelColliders, Vector2.Zero, 0);

			ZoneData.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/Map03.gsf"] = new Vector2(0, 0);

			//Set the heights for each height layer on this level
			int[] aiHeights = new int[]{0, 45}; ZoneData.aiLayerDefaultHeight = aiHeights;
			float[] afHeights = new float[aiHeights.Length];
			for (int i = 0; i < aiHeights.Length; ++i) { afHeights[i] = aiHeights[i]; }
			afCurrentHeightLayers = afHeights;
			//Set the default collider layers of the spawn points
			ZoneData.aiSpawnColliderLayer = new int[]{1, 1, 1, 1, 1, 1};

			//Write the data to the LevelBlueprint
			ZoneData.lxStaticLevelObjects = lxLevelStaticObjects;
			ZoneData.lxDynamicLevelObjects = lxLevelDynamicObjects;

			return ZoneData;
		}
		public static LevelBlueprint GetZone_Desert_Left()
		{
			//Reset static variables (in case of having generated other levels during this same session)
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;
			//Create a new level blueprint, where this file's data will be collated.
			LevelBlueprint ZoneData = new LevelBlueprint();

			//Create the data structures for the enemies/interactables and the colliders.
			List<LevelBlueprint.LevelObjectBlueprint> lxLevelStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxLevelDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxLevelColliders = new List<Collider>();
			lxCurrentSC = lxLevelColliders;

			//Set up variables that should apply to the whole level.
			ZoneData.enZone = SoG.Level.ZoneEnum.Desert_Left;
			ZoneData.sDialogueFiles = "Desert";
			ZoneData.enRegion = SoG.Level.WorldRegion.Desert;
			ZoneData.sMenuBackground = "bg13_desert";
			ZoneData.sDefaultMusic = "Desert";
			ZoneData.sZoneName = "Bkg/Zone017_Desert/title_dragonbonedunes";
			ZoneData.sZoneNameTranslationHandle = "zt_db";

			//Place the background sprites.
			ZoneData.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
		ZoneData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/Map04", new Vector2(0, 0)));
		ZoneData.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone017_Desert/inside_saloon", new Vector2(3000, 3000)));

			ZoneData.lxInvisibleWalls = lxLevelColliders;

			//Set up the level bounds.
			ZoneData.recLevelBounds = new Rectangle(0, 0, 1184, 1286);

			ZoneData.lxLevelPartitions.Add(new Level.LevelPartition(ZoneData.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

			// The saloon room is 463 tall. Its return door at y 3418 and spawn point 3 at
			// 3100,3100 both fall inside it.
			ZoneData.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(3000, 3000, 640, 463), false, Level.LevelPartition.ReverbSetting.Normal));

			ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(1174, 194, 10, 129), Level.ZoneEnum.Desert_MidTop, 3));
		ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(333, 1279, 150, 7), Level.ZoneEnum.Desert_PortTown, 0));
		ZoneData.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(568, 675, 27, 8), Level.ZoneEnum.Desert_MathOptional01, 0));

		ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(311, 182, 59, 6), new Vector2(3000, 3000) + new Vector2(323.00f, 411.00f), 1));
		// The music change is set on the door that was just added, so it must follow that Add call
		// directly. Entering the saloon switches the music to "Saloon".
		ZoneData.lxPhasingFields[ZoneData.lxPhasingFields.Count-1].sMusicChange = "Saloon";
		ZoneData.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(3296, 3418, 52, 5), new Vector2(341.00f, 193.00f), 1));
		// The return door switches back to the zone's default "Desert" music.
		ZoneData.lxPhasingFields[ZoneData.lxPhasingFields.Count-1].sMusicChange = "Desert";

			//For each possible entrance to the level, define a spawnpoint the player can be teleported to.
			ZoneData.av2SpawnPoint = new Vector2[5];
			ZoneData.av2SpawnPoint[0] = new Vector2(1156, 258);
			ZoneData.av2SpawnPoint[1] = new Vector2(580, 701);
			ZoneData.av2SpawnPoint[2] = new Vector2(406, 1273);
			ZoneData.av2SpawnPoint[3] = new Vector2(3100, 3100);

			//Load the Colliders
			LoadCollidersFromFile("Bkg/Zone017_Desert/Map04.col", lxLevelColliders, Vector2.Zero, 0);

			ZoneData.dsv2ElmevoSpriteFiles["Bkg/Zone017_Desert/Map04.gsf"] = new Vector2(0, 0);
		LoadCollidersFromFile("Bkg/Zone017_Desert/inside_saloon.col", lxLevelColliders, new Vector2(3000, 3000), 0);

			//Set the heights for each height layer on this level
			int[] aiHeights = new int[]{0, 45}; ZoneData.aiLayerDefaultHeight = aiHeights;
			float[] afHeights = new float[aiHeights.Length];
			for (int i = 0; i < aiHeights.Length; ++i) { afHeights[i] = aiHeights[i]; }
			afCurrentHeightLayers = afHeights;
			//Set the default collider layers of the spawn points
			ZoneData.aiSpawnColliderLayer = new int[]{1, 1, 1, 1, 1, 1};

			//Write the data to the LevelBlueprint
			ZoneData.lxStaticLevelObjects = lxLevelStaticObjects;
			ZoneData.lxDynamicLevelObjects = lxLevelDynamicObjects;

			return ZoneData;
		}
	}
}
