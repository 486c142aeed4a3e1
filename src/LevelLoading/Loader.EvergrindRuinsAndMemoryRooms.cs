/*
 * Builds level blueprints for four zones: the Evergrind West ruins and barn, and two memory rooms
 * that reuse Flying Temple art. Each method resets the loader's shared static height-layer and
 * collider-offset state and creates a fresh blueprint. It points the shared static lxCurrentSC at
 * a new collider list that is also stored as the blueprint's invisible walls, so the colliders
 * LoadCollidersFromFile adds later end up in the returned blueprint. Zone identity, dialogue,
 * region, art, bounds, spawn points and exits are set by hand, and the object lists are attached
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;

using Microsoft.Xna.Framework;


namespace LevelLoading
{
    public partial class Loader
    {
// Code for loading Ancient Ruins
public static LevelBlueprint GetZone_EvergrindFields_Ruins()
{
    // Clears state left by whichever zone was loaded before; of the methods here, only the Gund4m
    // room sets afCurrentHeightLayers again, so the others load their colliders with it null.
    afCurrentHeightLayers = null;
    v2CurrentColliderOffset = Vector2.Zero;
    LevelBlueprint newBlueprint = new LevelBlueprint();
    List<LevelBlueprint.LevelObjectBlueprint> lxStatic = new List<LevelBlueprint.LevelObjectBlueprint>();
    List<LevelBlueprint.LevelObjectBlueprint> lxDynamic = new List<LevelBlueprint.LevelObjectBlueprint>();

    // Collider code
    List<Collider> lxNewColliders = new List<Collider>();
    // The same list object becomes lxInvisibleWalls below, so colliders added to it later by
    // LoadCollidersFromFile are part of the blueprint.
    lxCurrentSC = lxNewColliders;
    newBlueprint.enZone = Level.ZoneEnum.EvergrindFields_Ruins;
	newBlueprint.sDialogueFiles = "EvergrindFields";
	newBlueprint.enRegion = Level.WorldRegion.EvergrindWest;
	newBlueprint.sMenuBackground = "bg07_evergrindfields";
	newBlueprint.sDefaultMusic = "Stop";

	// Zone title is not stored in the zone file since it is dependent on progress, so override it here.
    if( !CAS.Flags.Contains( FlagCodex.FlagID.Tower ) )
    {
        // The Tower flag chooses both this title and the collider file further down; without the
        // flag the zone shows as the ancient ruins.
        newBlueprint.sZoneName = "Bkg/Zone012_EvergrindWest/Ruins/zontitle_ancientruins";
        newBlueprint.sZoneNameTranslationHandle = "zt_ar";
    }
    else // Forgotten Tower
    {
        newBlueprint.sZoneName = "Bkg/Zone012_EvergrindWest/Ruins/zontitle_forgottentower";
        newBlueprint.sZoneNameTranslationHandle = "zt_ft";
    }

	newBlueprint.dsv2ElmevoSpriteFiles.Add( "Bkg/Zone012_EvergrindWest/Ruins/RuinWest.gsf", Vector2.Zero );
	newBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
	newBlueprint.lxBackgroundSprites.Add( new LevelBlueprint.BackgroundSpriteBP( "Bkg/Zone012_EvergrindWest/Ruins/Ruins", new Vector2(0.0f,0.0f) ) );
	newBlueprint.lxInvisibleWalls = lxNewColliders;
	// The level is 1141 by 1162 pixels, and the single partition covers all of it.
	newBlueprint.recLevelBounds = new Rectangle( 0,0, 1141,1162);
	newBlueprint.lxLevelPartitions.Add( new Level.LevelPartition( newBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal ) );
	int[] aiTempHeights =  new int[]{ 0, 60, 120};
	newBlueprint.aiLayerDefaultHeight = aiTempHeights;
	newBlueprint.av2SpawnPoint = new Vector2[3];
	// Spawn 0 at (541, 1141) stands 15 pixels above the exit strip on the bottom edge and inside
	// its x range of 450 to 666.
	newBlueprint.av2SpawnPoint[0] = new Vector2(541.0f, 1141.0f);
	newBlueprint.av2SpawnPoint[1] = new Vector2(1750.0f, 300.0f);
	newBlueprint.av2SpawnPoint[2] = new Vector2(18.0f, 842.0f);
	// Sized from av2SpawnPoint so the two arrays line up by index; every spawn here uses collider
	// layer 1.
	newBlueprint.aiSpawnColliderLayer = new int[newBlueprint.av2SpawnPoint.Length];
	newBlueprint.aiSpawnColliderLayer[0] = 1;
	newBlueprint.aiSpawnColliderLayer[1] = 1;
	newBlueprint.aiSpawnColliderLayer[2] = 1;
	// The exit strip spans y 1156 to 1162, the last 6 pixels of the level, so touching the bottom
	// edge zones to EvergrindFields_West.
	newBlueprint.lxZoningFields.Add( new Level.ZoningField( new Rectangle( 450, 1156, 216, 6), new Rectangle( 450, 1156, 216, 6), Level.ZoneEnum.EvergrindFields_West , 1 ) );
    // Load colliders from the .col file.
    if( !CAS.Flags.Contains( FlagCodex.FlagID.Tower ) )
        LoadCollidersFromFile("Bkg/Zone012_EvergrindWest/Ruins/RuinWest.col", lxNewColliders, Vector2.Zero, 0);
    else // Forgotten Tower
        LoadCollidersFromFile("Bkg/Zone012_EvergrindWest/Ruins/RuinWest_WithTower.col", lxNewColliders, Vector2.Zero, 0);


	// Both object lists stay empty, so this zone places no static or dynamic objects.
	newBlueprint.lxStaticLevelObjects = lxStatic;
	newBlueprint.lxDynamicLevelObjects = lxDynamic;
    return newBlueprint;
}

// Code for loading the barn in Evergrind West
public static LevelBlueprint GetZone_EvergrindFields_Barn()
{
    // Same reset as the ruins, so nothing carries over from the previous zone.
    afCurrentHeightLayers = null;
    v2CurrentColliderOffset = Vector2.Zero;
    LevelBlueprint newBlueprint = new LevelBlueprint();
    List<LevelBlueprint.LevelObjectBlueprint> lxStatic = new List<LevelBlueprint.LevelObjectBlueprint>();
    List<LevelBlueprint.LevelObjectBlueprint> lxDynamic = new List<LevelBlueprint.LevelObjectBlueprint>();

    // Collider code
    List<Collider> lxNewColliders = new List<Collider>();
    lxCurrentSC = lxNewColliders;
    newBlueprint.enZone = Level.ZoneEnum.EvergrindFields_Barn;
	newBlueprint.sDialogueFiles = "EvergrindFields";
	newBlueprint.enRegion = Level.WorldRegion.EvergrindWest;
	newBlueprint.sMenuBackground = "bg07_evergrindfields";
	newBlueprint.sDefaultMusic = "WesternFields";
	newBlueprint.dsv2ElmevoSpriteFiles.Add( "Bkg/Zone012_EvergrindWest/Ladan.gsf", Vector2.Zero );
	newBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
	newBlueprint.lxBackgroundSprites.Add( new LevelBlueprint.BackgroundSpriteBP( "Bkg/Zone012_EvergrindWest/Ladan", new Vector2(0.0f,0.0f) ) );
	newBlueprint.lxInvisibleWalls = lxNewColliders;
	newBlueprint.recLevelBounds = new Rectangle( 0,0, 640,434);
	newBlueprint.lxLevelPartitions.Add( new Level.LevelPartition( newBlueprint.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal ) );
	int[] aiTempHeights =  new int[]{ 0, 60, 120};
	newBlueprint.aiLayerDefaultHeight = aiTempHeights;
	newBlueprint.av2SpawnPoint = new Vector2[3];
	// The barn is 640 by 434, and spawn 0 at (320, 352) stands 16 pixels above the exit strip,
	// which spans x 291 to 345 and y 368 to 376.
	newBlueprint.av2SpawnPoint[0] = new Vector2(320.0f, 352.0f);
	newBlueprint.av2SpawnPoint[1] = new Vector2(1750.0f, 300.0f);
	newBlueprint.av2SpawnPoint[2] = new Vector2(18.0f, 842.0f);
	newBlueprint.aiSpawnColliderLayer = new int[newBlueprint.av2SpawnPoint.Length];
	newBlueprint.aiSpawnColliderLayer[0] = 1;
	newBlueprint.aiSpawnColliderLayer[1] = 1;
	newBlueprint.aiSpawnColliderLayer[2] = 1;
	// Targets the same zone as the ruins' exit, but with 3 instead of 1 as the last argument.
	newBlueprint.lxZoningFields.Add( new Level.ZoningField( new Rectangle( 291, 368, 54, 8), new Rectangle( 291, 368, 54, 8), Level.ZoneEnum.EvergrindFields_West , 3 ) );
    // Load colliders from the .col file.
	LoadCollidersFromFile("Bkg/Zone012_EvergrindWest/Ladan.col", lxNewColliders, Vector2.Zero, 0);

	newBlueprint.lxStaticLevelObjects = lxStatic;
	newBlueprint.lxDynamicLevelObjects = lxDynamic;
    return newBlueprint;
}


// MEMORY ROOMS
// Code for loading MemoryRoom_Phaseman
public static LevelBlueprint GetZone_MemoryRoom_Phaseman()
{
    afCurrentHeightLayers = null;
    v2CurrentColliderOffset = Vector2.Zero;
    LevelBlueprint newBlueprint = new LevelBlueprint();
    List<LevelBlueprint.LevelObjectBlueprint> lxStatic = new List<LevelBlueprint.LevelObjectBlueprint>();
    List<LevelBlueprint.LevelObjectBlueprint> lxDynamic = new List<LevelBlueprint.LevelObjectBlueprint>();

    // Collider code
    List<Collider> lxNewColliders = new List<Collider>();
    lxCurrentSC = lxNewColliders;
    // Unlike the two field zones, this room sets no aiLayerDefaultHeight or aiSpawnColliderLayer,
    // and its colliders come from the Flying Temple's righthub_miniboss file.
    newBlueprint.enZone = Level.ZoneEnum.MemoryRoom_Phaseman ;
	newBlueprint.sDialogueFiles = "FlyingTemple";
	newBlueprint.enRegion = Level.WorldRegion.EvergrindHQ;
	newBlueprint.sMenuBackground = "bg06_flyingfortress";
	newBlueprint.sDefaultMusic = "FlyingFortress";
	newBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
	newBlueprint.lxBackgroundSprites.Add( new LevelBlueprint.BackgroundSpriteBP( "Bkg/Zone009_FlyingTemple/Inside/BG", new Vector2(0.0f,0.0f) , new Vector2(0.2f,0.2f) ) );
	// The battle box covers x 50 to 826 and y 134 to 412 inside the 1594 by 618 level.
	newBlueprint.lrecBattleBoxes.Add( new Rectangle(50, 134, 776, 278 ));
	newBlueprint.lxInvisibleWalls = lxNewColliders;
	newBlueprint.recLevelBounds = new Rectangle( 0,0, 1594,618);
	newBlueprint.av2SpawnPoint = new Vector2[2];
	// Spawn 0 lies right of the battle box, and spawn 1 at (25, 341) lies near the left edge.
	newBlueprint.av2SpawnPoint[0] = new Vector2(1015.0f, 358.0f);
	newBlueprint.av2SpawnPoint[1] = new Vector2(25.0f, 341.0f);
    // Load colliders from the .col file.
	LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/righthub_miniboss.col", lxNewColliders, Vector2.Zero, 0);


	newBlueprint.lxStaticLevelObjects = lxStatic;
	newBlueprint.lxDynamicLevelObjects = lxDynamic;
    return newBlueprint;
}



// MEMORY ROOMS
// Code for loading MemoryRoom_Gund4m
public static LevelBlueprint GetZone_MemoryRoom_Gund4m()
{
    afCurrentHeightLayers = null;
    v2CurrentColliderOffset = Vector2.Zero;
    LevelBlueprint newBlueprint = new LevelBlueprint();
    List<LevelBlueprint.LevelObjectBlueprint> lxStatic = new List<LevelBlueprint.LevelObjectBlueprint>();
    List<LevelBlueprint.LevelObjectBlueprint> lxDynamic = new List<LevelBlueprint.LevelObjectBlueprint>();

    // Collider code
    List<Collider> lxNewColliders = new List<Collider>();
    lxCurrentSC = lxNewColliders;
    newBlueprint.enZone = Level.ZoneEnum.MemoryRoom_Gund4m ;
	newBlueprint.sDialogueFiles = "FlyingTemple";
	newBlueprint.enRegion = Level.WorldRegion.EvergrindHQ;
	newBlueprint.sMenuBackground = "bg06_flyingfortress";
	newBlueprint.sDefaultMusic = "FlyingFortress";
	newBlueprint.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
	newBlueprint.lxBackgroundSprites.Add( new LevelBlueprint.BackgroundSpriteBP( "Bkg/Zone009_FlyingTemple/Inside/Bossrum", new Vector2(0.0f,0.0f) ) );
	// The battle box covers x 150 to 489 and y 113 to 307 of the 640 by 761 room; spawn 0 at (323,
	// 670) is below it.
	newBlueprint.lrecBattleBoxes.Add( new Rectangle(150, 113, 339, 194 ));
	newBlueprint.lxInvisibleWalls = lxNewColliders;
	newBlueprint.recLevelBounds = new Rectangle( 0,0, 640,761);
	// Two spawn slots exist, but only slot 0 is assigned; slot 1 keeps the default Vector2.Zero.
	newBlueprint.av2SpawnPoint = new Vector2[2];
	newBlueprint.av2SpawnPoint[0] = new Vector2(323.0f, 670.0f);
    // Load colliders from the .col file.
	LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/bossrum.col", lxNewColliders, Vector2.Zero, 0);
	// Layer heights 0 and 60 are stored twice: as ints on the blueprint, and converted one by one
	// to floats in the shared static afCurrentHeightLayers.
	int[] aiTemp =  new int[]{ 0, 60};
	newBlueprint.aiLayerDefaultHeight = aiTemp;
	float[] afNewTempLayerHeights = new float[aiTemp.Length];
	for( int iHgt=0; iHgt<aiTemp.Length; iHgt++ )
		afNewTempLayerHeights[iHgt] = aiTemp[iHgt];
    // This runs after LoadCollidersFromFile, so the collider load above still saw the null set at
    // the top; the value stays in the static until the next loader method resets it.
    LevelLoading.Loader.afCurrentHeightLayers = afNewTempLayerHeights;

	// Six entries, all set to layer 1, whatever the number of spawn slots.
	newBlueprint.aiSpawnColliderLayer = new int[6];
	newBlueprint.aiSpawnColliderLayer[0] = 1;
	newBlueprint.aiSpawnColliderLayer[1] = 1;
	newBlueprint.aiSpawnColliderLayer[2] = 1;
	newBlueprint.aiSpawnColliderLayer[3] = 1;
	newBlueprint.aiSpawnColliderLayer[4] = 1;
	newBlueprint.aiSpawnColliderLayer[5] = 1;

	// As in the other rooms, both object lists are attached empty.
	newBlueprint.lxStaticLevelObjects = lxStatic;
	newBlueprint.lxDynamicLevelObjects = lxDynamic;
    return newBlueprint;
}
    }
}
