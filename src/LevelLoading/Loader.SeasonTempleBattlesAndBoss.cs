/*
 * Builds LevelBlueprint descriptions for six Season Temple rooms on floors three and four and one
 * Mount Bloom interior. Each static method returns a freshly built blueprint and follows the same
 * sequence: reset the shared static loader state, point lxCurrentSC at a new collider list, fill
 * in zone identity, music, backgrounds, bounds, zoning fields and spawn points, load collider
 * files into that list, then publish the layer heights to afCurrentHeightLayers. The collider list
 * is the same object as the blueprint's lxInvisibleWalls, so whatever the load calls put into it
 * ends up in the blueprint. afCurrentHeightLayers and lxCurrentSC are static and stay set on
 * return, so after a call they hold the last room built, and two builds running at once would
 * share them.
 */
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;

namespace LevelLoading
{
	public partial class Loader
	{
		/// <summary>
		/// Battle room with four zoning fields, each leading to a different room. Spawn indexes 0
		/// to 3 sit beside those fields in the same order, and index 4 is a Vector2.Zero slot.
		/// </summary>
		public static LevelBlueprint GetZone_SeasonTemple_F3_Battle01()
		{
			// Static state left by the previous build is cleared first. afCurrentHeightLayers
			// stays null until the height block near the end, so the collider load below runs with
			// no height layers set. The collider offset is zero for this room.
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			LevelBlueprint lbBlueprint = new LevelBlueprint();

			// Both object lists are attached to the blueprint unchanged at the end, so this room
			// has no static or dynamic level objects.
			List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxScratchColliders = new List<Collider>();
			// lxCurrentSC must point at this room's list before any collider load; otherwise it
			// would still reference the list of whichever room was built before.
			lxCurrentSC = lxScratchColliders;

			lbBlueprint.enZone = Level.ZoneEnum.SeasonChange_F3_Battle01;
			lbBlueprint.sDialogueFiles = "SeasonTemple";
			lbBlueprint.enRegion = Level.WorldRegion.SeasonTemple;
			lbBlueprint.sMenuBackground = "bg10_seasonchange";
			lbBlueprint.sDefaultMusic = "TempleofSeasons";
			lbBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			// The battle box starts at x 150, y 113 and is 339 by 194, so it spans 150–489
			// horizontally and 113–307 vertically. The same rectangle is used in all six Season
			// Temple rooms here.
			lbBlueprint.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
			// No background sprite is added for this room; its art is registered only through this
			// .gsf entry, keyed by path and placed at offset zero.
			lbBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone014_SeasonChange/F3 Battle 1.gsf"] = Vector2.Zero;
			// This is assigned before the colliders are loaded, but it is the same list object, so
			// the later loads still show up in the blueprint's invisible walls.
			lbBlueprint.lxInvisibleWalls = lxScratchColliders;


			// A single partition covers the full 640 by 522 bounds with normal reverb.
			lbBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 522);
			lbBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(lbBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));



			// The last argument travels with the destination zone, and in the rooms shown it
			// matches a spawn index there. For example, the water-puzzle field below passes 0, and
			// the water-puzzle room's spawn 0 at (39, 391) sits beside its own field back to this
			// room.
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(289, 477, 52, 12), Level.ZoneEnum.SeasonChange_F1_Lobby, 9));
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(512, 370, 12, 32), Level.ZoneEnum.SeasonChange_F3_WaterPuzzle, 0));
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(106, 370, 12, 32), Level.ZoneEnum.SeasonChange_F1_FightRoom, 3));
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(106, 180, 12, 32), Level.ZoneEnum.SeasonChange_F1_Chestroom, 2));

			// Spawn index 0 at (316, 466) is centred on the lobby field, whose middle is 289 +
			// 52/2 = 315. It lies 11 pixels above that field's top edge at 477, so the point is
			// outside the field.
			lbBlueprint.av2SpawnPoint = new Vector2[] { new Vector2(316,466), new Vector2(484,383), new Vector2(143,386), new Vector2(143,196), Vector2.Zero };


			// Colliders are read from the .col file into the scratch list with no offset and a
			// final argument of 0.
			LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F3 Battle 1.col", lxScratchColliders, Vector2.Zero, 0);
			{
				// There are three layer heights: 0, 60 and 120. The same int array object is kept
				// as aiLayerDefaultHeight, so changing one changes the other.
				int[] aiLayerHeight = new int[] { 0, 60, 120 };
				lbBlueprint.aiLayerDefaultHeight = aiLayerHeight;
				// A separate float copy is built element by element because afCurrentHeightLayers
				// is a float array; converting these small ints to float is exact.
				float[] afLayerHeight = new float[aiLayerHeight.Length];
				for (int i = 0; i < aiLayerHeight.Length; ++i)
				{
					afLayerHeight[i] = aiLayerHeight[i];
				}
				// This is published only after LoadCollidersFromFile has run and stays set on
				// return. Later readers of afCurrentHeightLayers see this room's heights until the
				// next build resets it to null.
				afCurrentHeightLayers = afLayerHeight;
			}

			// Every entry is 1, so all spawn points in this room use collider layer 1.
			lbBlueprint.aiSpawnColliderLayer = new int[]{  1,1,1,1,1,1 };

			lbBlueprint.lxStaticLevelObjects = lxStaticObjects;
			lbBlueprint.lxDynamicLevelObjects = lxDynamicObjects;


			return lbBlueprint;
		}


		/// <summary>
		/// Water puzzle room entered from Battle 01 on the left and leading to Puzzle04 at the
		/// bottom right. Only spawns 0 and 1 are set; the other three slots are Vector2.Zero.
		/// </summary>
		public static LevelBlueprint GetZone_SeasonTemple_F3_WaterPuzzle()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			LevelBlueprint lbBlueprint = new LevelBlueprint();

			List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxScratchColliders = new List<Collider>();
			lxCurrentSC = lxScratchColliders;

			lbBlueprint.enZone = Level.ZoneEnum.SeasonChange_F3_WaterPuzzle;
			lbBlueprint.sDialogueFiles = "SeasonTemple";
			lbBlueprint.enRegion = Level.WorldRegion.SeasonTemple;
			lbBlueprint.sMenuBackground = "bg10_seasonchange";
			lbBlueprint.sDefaultMusic = "TempleofSeasons";
			lbBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			// Unlike Battle 01, this room has both a background sprite at the origin and a .gsf
			// sprite file.
			lbBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone014_SeasonChange/F3 - Water Puzzle", new Vector2(0, 0)));
			lbBlueprint.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
			lbBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone014_SeasonChange/F3 Water Puzzle.gsf"] = Vector2.Zero;
			lbBlueprint.lxInvisibleWalls = lxScratchColliders;


			lbBlueprint.recLevelBounds = new Rectangle(0, 0, 940, 518);
			lbBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(lbBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));


			// This field passes 1, and Battle 01's spawn 1 at (484, 383) sits just left of its
			// field to this room at x 512.
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(10, 375, 12, 33), Level.ZoneEnum.SeasonChange_F3_Battle01, 1));
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(796, 473, 52, 12), Level.ZoneEnum.SeasonChange_F3_Puzzle04, 3));

			lbBlueprint.av2SpawnPoint = new Vector2[] { new Vector2(39, 391), new Vector2(821, 461), Vector2.Zero, Vector2.Zero, Vector2.Zero };


			LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F3 Water Puzzle.col", lxScratchColliders, Vector2.Zero, 0);
			{
				int[] aiLayerHeight = new int[] { 0, 60, 120 };
				lbBlueprint.aiLayerDefaultHeight = aiLayerHeight;
				float[] afLayerHeight = new float[aiLayerHeight.Length];
				for (int i = 0; i < aiLayerHeight.Length; ++i)
				{
					afLayerHeight[i] = aiLayerHeight[i];
				}
				afCurrentHeightLayers = afLayerHeight;
			}

			lbBlueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

			lbBlueprint.lxStaticLevelObjects = lxStaticObjects;
			lbBlueprint.lxDynamicLevelObjects = lxDynamicObjects;


			return lbBlueprint;
		}

		/// <summary>
		/// Corridor between the floor-one chest room on the right and the obstacle challenge above.
		/// Spawn 0 at (580, 242) sits left of the chest-room field at x 608. Spawn 1 at (310, 181)
		/// sits below the obstacle field, which ends at 155 + 12 = 167.
		/// </summary>
		public static LevelBlueprint GetZone_SeasonTemple_F3_PortraitCorridor()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			LevelBlueprint lbBlueprint = new LevelBlueprint();

			List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxScratchColliders = new List<Collider>();
			lxCurrentSC = lxScratchColliders;

			lbBlueprint.enZone = Level.ZoneEnum.SeasonChange_F3_PortraitCorridor;
			lbBlueprint.sDialogueFiles = "SeasonTemple";
			lbBlueprint.enRegion = Level.WorldRegion.SeasonTemple;
			lbBlueprint.sMenuBackground = "bg10_seasonchange";
			lbBlueprint.sDefaultMusic = "TempleofSeasons";
			lbBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			lbBlueprint.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
			// As in Battle 01, there is no background sprite, only this .gsf file.
			lbBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone014_SeasonChange/F3 PortraitRoom.gsf"] = Vector2.Zero;
			lbBlueprint.lxInvisibleWalls = lxScratchColliders;


			lbBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
			lbBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(lbBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));


			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(608, 226, 12, 33), Level.ZoneEnum.SeasonChange_F1_Chestroom, 3));
			// This field passes 0, matching the obstacle challenge's spawn 0 at (318, 1925) beside
			// its own field back to this corridor.
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(284, 155, 52, 12), Level.ZoneEnum.SeasonChange_F3_ObstacleChallenge, 0));

			lbBlueprint.av2SpawnPoint = new Vector2[] { new Vector2(580, 242), new Vector2(310, 181), Vector2.Zero, Vector2.Zero, Vector2.Zero };


			LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F3 PortraitRoom.col", lxScratchColliders, Vector2.Zero, 0);
			{
				int[] aiLayerHeight = new int[] { 0, 60, 120 };
				lbBlueprint.aiLayerDefaultHeight = aiLayerHeight;
				float[] afLayerHeight = new float[aiLayerHeight.Length];
				for (int i = 0; i < aiLayerHeight.Length; ++i)
				{
					afLayerHeight[i] = aiLayerHeight[i];
				}
				afCurrentHeightLayers = afLayerHeight;
			}

			lbBlueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

			lbBlueprint.lxStaticLevelObjects = lxStaticObjects;
			lbBlueprint.lxDynamicLevelObjects = lxDynamicObjects;


			return lbBlueprint;
		}
		/// <summary>
		/// Tall room, 2000 pixels high, entered from the portrait corridor at the bottom and
		/// exiting to the root corridor near the top. Only a background sprite is registered; there
		/// is no .gsf file.
		/// </summary>
		public static LevelBlueprint GetZone_SeasonTemple_F3_ObstacleChallenge()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			LevelBlueprint lbBlueprint = new LevelBlueprint();

			List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxScratchColliders = new List<Collider>();
			lxCurrentSC = lxScratchColliders;

			lbBlueprint.enZone = Level.ZoneEnum.SeasonChange_F3_ObstacleChallenge;
			lbBlueprint.sDialogueFiles = "SeasonTemple";
			lbBlueprint.enRegion = Level.WorldRegion.SeasonTemple;
			lbBlueprint.sMenuBackground = "bg10_seasonchange";
			lbBlueprint.sDefaultMusic = "TempleofSeasons";
			lbBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			lbBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone014_SeasonChange/F3 - ObstacleChallenge", new Vector2(0, 0)));
			lbBlueprint.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
			lbBlueprint.lxInvisibleWalls = lxScratchColliders;


			lbBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 2000);
			lbBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(lbBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));


			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 279, 51, 11), Level.ZoneEnum.SeasonChange_F3_RootCorridor, 0));
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(292, 1939, 52, 12), Level.ZoneEnum.SeasonChange_F3_PortraitCorridor, 1));

			// Spawn 0 at (318, 1925) is 14 pixels above the bottom field at y 1939. Spawn 1 at
			// (320, 302) is 12 pixels below the top field, which ends at 279 + 11 = 290.
			lbBlueprint.av2SpawnPoint = new Vector2[] { new Vector2(318, 1925), new Vector2(320, 302), Vector2.Zero, Vector2.Zero, Vector2.Zero };


			// The collider file name differs from the room and sprite names, so renaming the room
			// or its art does not change this path.
			LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F3 Hinderbana.col", lxScratchColliders, Vector2.Zero, 0);
			{
				int[] aiLayerHeight = new int[] { 0, 60, 120 };
				lbBlueprint.aiLayerDefaultHeight = aiLayerHeight;
				float[] afLayerHeight = new float[aiLayerHeight.Length];
				for (int i = 0; i < aiLayerHeight.Length; ++i)
				{
					afLayerHeight[i] = aiLayerHeight[i];
				}
				afCurrentHeightLayers = afLayerHeight;
			}

			lbBlueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

			lbBlueprint.lxStaticLevelObjects = lxStaticObjects;
			lbBlueprint.lxDynamicLevelObjects = lxDynamicObjects;


			return lbBlueprint;
		}

		/// <summary>
		/// Battle room between the obstacle challenge below and the floor-one fae mini boss to the
		/// right. Only spawns 0 and 1 are set.
		/// </summary>
		public static LevelBlueprint GetZone_SeasonTemple_F3_Battle02()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			LevelBlueprint lbBlueprint = new LevelBlueprint();

			List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxScratchColliders = new List<Collider>();
			lxCurrentSC = lxScratchColliders;

			lbBlueprint.enZone = Level.ZoneEnum.SeasonChange_F3_Battle02;
			lbBlueprint.sDialogueFiles = "SeasonTemple";
			lbBlueprint.enRegion = Level.WorldRegion.SeasonTemple;
			lbBlueprint.sMenuBackground = "bg10_seasonchange";
			lbBlueprint.sDefaultMusic = "TempleofSeasons";
			lbBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			lbBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone014_SeasonChange/F3 - Battle 2", new Vector2(0, 0)));
			lbBlueprint.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
			lbBlueprint.lxInvisibleWalls = lxScratchColliders;


			lbBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 360);
			lbBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(lbBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));


			// This field spans x 273–361 and y 332–352. Spawn 0 at (318, 311) is centred above it,
			// since 273 + 88/2 = 317.
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(273, 332, 88, 20), Level.ZoneEnum.SeasonChange_F3_ObstacleChallenge, 1));
			// A tall 24 by 64 field on the right wall; spawn 1 at (463, 228) stands left of it,
			// clear of x 492.
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(492, 189, 24, 64), Level.ZoneEnum.SeasonChange_F1_FaeMiniBoss, 1));

			lbBlueprint.av2SpawnPoint = new Vector2[] { new Vector2(318, 311), new Vector2(463, 228), Vector2.Zero, Vector2.Zero, Vector2.Zero };


			LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F3 Battle 2.col", lxScratchColliders, Vector2.Zero, 0);
			{
				int[] aiLayerHeight = new int[] { 0, 60, 120 };
				lbBlueprint.aiLayerDefaultHeight = aiLayerHeight;
				float[] afLayerHeight = new float[aiLayerHeight.Length];
				for (int i = 0; i < aiLayerHeight.Length; ++i)
				{
					afLayerHeight[i] = aiLayerHeight[i];
				}
				afCurrentHeightLayers = afLayerHeight;
			}

			lbBlueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

			lbBlueprint.lxStaticLevelObjects = lxStaticObjects;
			lbBlueprint.lxDynamicLevelObjects = lxDynamicObjects;


			return lbBlueprint;
		}

		/// <summary>
		/// Boss room with a single zoning field back to the fae mini boss room, so only spawn 0 is
		/// set.
		/// </summary>
		public static LevelBlueprint GetZone_SeasonTemple_F4_BossRoom()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			LevelBlueprint lbBlueprint = new LevelBlueprint();

			List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxScratchColliders = new List<Collider>();
			lxCurrentSC = lxScratchColliders;

			lbBlueprint.enZone = Level.ZoneEnum.SeasonChange_F4_BossRoom;
			lbBlueprint.sDialogueFiles = "SeasonTemple";
			lbBlueprint.enRegion = Level.WorldRegion.SeasonTemple;
			lbBlueprint.sMenuBackground = "bg10_seasonchange";
			lbBlueprint.sDefaultMusic = "";
			lbBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			lbBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone014_SeasonChange/F4 - Boss Room", new Vector2(0, 0)));
			lbBlueprint.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));
			lbBlueprint.lxInvisibleWalls = lxScratchColliders;


			lbBlueprint.recLevelBounds = new Rectangle(0, 0, 640, 743);
			lbBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(lbBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));


			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(294, 676, 52, 12), Level.ZoneEnum.SeasonChange_F1_FaeMiniBoss, 2));

			// Spawn 0 at (320, 658) is 18 pixels above the only field, which starts at y 676.
			lbBlueprint.av2SpawnPoint = new Vector2[] { new Vector2(320, 658), Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero };


			// Two collider files are loaded into the same scratch list, both with zero offset.
			// Both reach lxInvisibleWalls through that shared list, and afCurrentHeightLayers is
			// still null during both calls.
			LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F4 BossRoom.col", lxScratchColliders, Vector2.Zero, 0);
			LoadCollidersFromFile("Bkg/Zone014_SeasonChange/F4 BossRoom_plattor.col", lxScratchColliders, Vector2.Zero, 0);
			{
				int[] aiLayerHeight = new int[] { 0, 60, 120 };
				lbBlueprint.aiLayerDefaultHeight = aiLayerHeight;
				float[] afLayerHeight = new float[aiLayerHeight.Length];
				for (int i = 0; i < aiLayerHeight.Length; ++i)
				{
					afLayerHeight[i] = aiLayerHeight[i];
				}
				afCurrentHeightLayers = afLayerHeight;
			}

			lbBlueprint.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };

			lbBlueprint.lxStaticLevelObjects = lxStaticObjects;
			lbBlueprint.lxDynamicLevelObjects = lxDynamicObjects;


			return lbBlueprint;
		}

		/// <summary>
		/// Mount Bloom interior with seven zoning fields and seven spawn points. Unlike the temple
		/// rooms, it also sets a zone title and a waypoint file, uses only two height layers and
		/// adds no battle box.
		/// </summary>
		public static LevelBlueprint GetZone_MountBloom_BotLeft()
		{
			afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;

			LevelBlueprint lbBlueprint = new LevelBlueprint();

			List<LevelBlueprint.LevelObjectBlueprint> lxStaticObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxDynamicObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxScratchColliders = new List<Collider>();
			lxCurrentSC = lxScratchColliders;

			lbBlueprint.enZone = Level.ZoneEnum.MountBloom_BotLeft;
			lbBlueprint.sDialogueFiles = "MtBloom";
			lbBlueprint.enRegion = Level.WorldRegion.MtBloom;
			lbBlueprint.sMenuBackground = "bg11_mtbloom";
			lbBlueprint.sDefaultMusic = "MountBloom";
			// Among the rooms here, only this one sets a zone title, given as a sprite path plus a
			// translation handle.
			lbBlueprint.sZoneName = "Bkg/Zone015_MountBloom/zonetitle";
			lbBlueprint.sZoneNameTranslationHandle = "zt_mb";
			lbBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
			lbBlueprint.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/Zone015_MountBloom/Inside01", new Vector2(0, 0)));
			lbBlueprint.lxInvisibleWalls = lxScratchColliders;


			lbBlueprint.recLevelBounds = new Rectangle(0, 0, 1620, 1585);
			// XNA's Color multiplied by 0f scales all four channels, including alpha, so col is
			// fully transparent black whatever RGB values are written. It is passed as the
			// partition's extra colour argument.
			Color col = new Color(29, 55, 237) * 0f;
			lbBlueprint.lxLevelPartitions.Add(new Level.LevelPartition(lbBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal, col));


			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1494, 1393, 12, 37), Level.ZoneEnum.MountBloom_BotRight, 0));
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1439, 959, 12, 37), Level.ZoneEnum.MountBloom_TopRight, 0));
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(737, 1509, 56, 15), Level.ZoneEnum.MountBloom_OutsideLeft, 1));
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1242, 845, 33, 13), Level.ZoneEnum.MountBloom_SpinsectChallenge, 0));
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(1050, 313, 12, 32), Level.ZoneEnum.MountBloom_DecorativeRoom, 1));
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(202, 929, 32, 10), Level.ZoneEnum.MountBloom_BonusPhasing_Lobby, 0));
			lbBlueprint.lxZoningFields.Add(new Level.ZoningField(new Rectangle(745, 163, 50, 6), Level.ZoneEnum.TimeTown_Map01, 0));

			// Spawn order differs from field order. Spawn 0 at (763, 1489) is beside the third
			// field, to MountBloom_OutsideLeft, and spawns 1 to 6 follow the other fields in turn.
			// For example, spawn 1 at (1479, 1413) is just left of the BotRight field at x 1494.
			lbBlueprint.av2SpawnPoint = new Vector2[] { new Vector2(763, 1489), new Vector2(1479, 1413), new Vector2(1427, 979), new Vector2(1258, 866), new Vector2(1040, 328), new Vector2(218, 947), new Vector2(769, 178) };


			LoadCollidersFromFile("Bkg/Zone015_MountBloom/Inside01.col", lxScratchColliders, Vector2.Zero, 0);
			// The .gsf and .wpt entries are registered after the collider load here, and both are
			// keyed by path at offset zero.
			lbBlueprint.dsv2ElmevoSpriteFiles["Bkg/Zone015_MountBloom/Inside01.gsf"] = Vector2.Zero;
			lbBlueprint.dsv2ElmevoWaypointFiles["Bkg/Zone015_MountBloom/Inside01.wpt"] = Vector2.Zero;
			{
				// With only two heights, 0 and 60, afCurrentHeightLayers holds two entries after
				// this build instead of three.
				int[] aiLayerHeight = new int[] { 0, 60 };
				lbBlueprint.aiLayerDefaultHeight = aiLayerHeight;
				float[] afLayerHeight = new float[aiLayerHeight.Length];
				for (int i = 0; i < aiLayerHeight.Length; ++i)
				{
					afLayerHeight[i] = aiLayerHeight[i];
				}
				afCurrentHeightLayers = afLayerHeight;
			}

			// One entry per spawn point, in order: spawns 2, 3, 4 and 6 use layer 2, while spawns
			// 0, 1 and 5 use layer 1.
			lbBlueprint.aiSpawnColliderLayer = new int[] { 1, 1, 2, 2, 2, 1, 2 };

			lbBlueprint.lxStaticLevelObjects = lxStaticObjects;
			lbBlueprint.lxDynamicLevelObjects = lxDynamicObjects;


			return lbBlueprint;
		}

	}
}
