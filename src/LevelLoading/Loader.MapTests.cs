/*
 * Builds a LevelBlueprint for a test map: a fixed zone, region, dialogue file, menu background,
 * music, one background sprite, one partition covering the level bounds, one spawn point and two
 * height layers, with empty object lists. Each method also sets static state shared across the
 * Loader partial class. It first clears afCurrentHeightLayers and resets v2CurrentColliderOffset,
 * then points lxCurrentSC at the list later stored as invisible walls, and finally stores float
 * copies of the layer heights. GetMapTest3 uses fixed 640x360 bounds, while GetAutoMapTest takes
 * its bounds and spawn point from the pixel size of auto.png.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using static SoG.LevelBlueprint;
using static SoG.Level;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
        public static LevelBlueprint GetMapTest3()
		{
		    // Shared static state is cleared first, so values left by an earlier load cannot
		    // survive into this one. The closing assignment then sets the heights again.
		    afCurrentHeightLayers = null;
			v2CurrentColliderOffset = Vector2.Zero;
			
            LevelBlueprint curBluePrint = new LevelBlueprint();
            List<LevelObjectBlueprint> backgroundObjs = new List<LevelObjectBlueprint>();
            List<LevelObjectBlueprint> foregroundObjs = new List<LevelObjectBlueprint>();
            // lxCurrentSC and lxInvisibleWalls end up referencing this same list object, so a
            // collider added through either reference appears in both.
            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            curBluePrint.enZone = ZoneEnum.TestZone03;
            curBluePrint.sDialogueFiles = "Data/Dialogue/CityArena";

            curBluePrint.enRegion = WorldRegion.PillarMountains;
            curBluePrint.sMenuBackground = "bg01_mountainvillage";
            curBluePrint.sDefaultMusic = "EvergrindCity";

            curBluePrint.lxBackgroundSprites = new List<BackgroundSpriteBP>();
            curBluePrint.lxBackgroundSprites.Add(new BackgroundSpriteBP(
                "Bkg/Zone018_GhostShip/Floor03_Room02Hytt02", new Vector2(0.0f, 0.0f)));

            curBluePrint.lxInvisibleWalls = lxSC;
			curBluePrint.recLevelBounds = new Rectangle(0, 0, 640, 360);
			// The single partition spans exactly recLevelBounds, so the whole map uses one reverb
			// setting.
			curBluePrint.lxLevelPartitions.Add(new LevelPartition(curBluePrint.recLevelBounds, false, LevelPartition.ReverbSetting.Normal));

			curBluePrint.av2SpawnPoint = new Vector2[1];
			// The spawn point (269,270) lies inside the 640x360 bounds.
			curBluePrint.av2SpawnPoint[0] = new Vector2(269,270);

            // Three entries are allocated, each set to Layer1.
            curBluePrint.aiSpawnColliderLayer = new int[3];
            curBluePrint.aiSpawnColliderLayer[0] = (int)ColliderLayer.Layer1;
            curBluePrint.aiSpawnColliderLayer[1] = (int)ColliderLayer.Layer1;
            curBluePrint.aiSpawnColliderLayer[2] = (int)ColliderLayer.Layer1;
            // Layer 0 sits at height 0 and layer 1 at height 40. The blueprint keeps this array by
            // reference, not a copy.
            int[] INT_LAYER_HEIGHTS = new int[] { 0, 40 };
            curBluePrint.aiLayerDefaultHeight = INT_LAYER_HEIGHTS;
            float[] FLOAT_LAYER_HEIGHTS = new float[INT_LAYER_HEIGHTS.Length];
            // Converts element-wise, so {0, 40} becomes {0f, 40f}. This float array is separate
            // from the int array stored on the blueprint.
            for (int hl = 0; hl < INT_LAYER_HEIGHTS.Length; hl++)
            {
                FLOAT_LAYER_HEIGHTS[hl] = INT_LAYER_HEIGHTS[hl];
            }
            afCurrentHeightLayers = FLOAT_LAYER_HEIGHTS;

            // Both object lists are still empty here, so the map has no static or dynamic objects.
            curBluePrint.lxStaticLevelObjects = backgroundObjs;
            curBluePrint.lxDynamicLevelObjects = foregroundObjs;
            return curBluePrint;
        }

        /// <summary>
        /// Same setup as GetMapTest3, but uses AutoLoadZone and derives the map size from auto.png
        /// in the working directory.
        /// </summary>
        public static LevelBlueprint GetAutoMapTest()
		{
		    afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;
            LevelBlueprint curBluePrint = new LevelBlueprint();
            List<LevelObjectBlueprint> backgroundObjs = new List<LevelObjectBlueprint>();
            List<LevelObjectBlueprint> foregroundObjs = new List<LevelObjectBlueprint>();
            List<Collider> lxSC = new List<Collider>();
            lxCurrentSC = lxSC;

            curBluePrint.enZone = ZoneEnum.AutoLoadZone;
            curBluePrint.sDialogueFiles = "Data/Dialogue/CityArena";

            curBluePrint.enRegion = WorldRegion.PillarMountains;
            curBluePrint.sMenuBackground = "bg01_mountainvillage";
            curBluePrint.sDefaultMusic = "EvergrindCity";

            curBluePrint.lxBackgroundSprites = new List<BackgroundSpriteBP>();
            curBluePrint.lxBackgroundSprites.Add(new BackgroundSpriteBP(
                "Bkg" + Filepaths.zoneArtOffset + "Zone018_GhostShip/Floor03_Room02Hytt02", new Vector2(0.0f, 0.0f)));
            // FileMode.Open throws if auto.png is missing from the working directory. The stream
            // is disposed when the block ends, and the loaded texture once its size has been read.
            using (System.IO.FileStream fileStream = new System.IO.FileStream("auto.png", System.IO.FileMode.Open))
            {
                Microsoft.Xna.Framework.Graphics.Texture2D text = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(Program.game.GraphicsDevice, fileStream);

                curBluePrint.lxInvisibleWalls = lxSC;
                // Bounds match the image size. An 800x600 image gives a rectangle from (0,0) to
                // (800,600).
                curBluePrint.recLevelBounds = new Rectangle(0, 0, text.Width, text.Height);
                curBluePrint.lxLevelPartitions.Add(new LevelPartition(curBluePrint.recLevelBounds, false, LevelPartition.ReverbSetting.Normal));

                curBluePrint.av2SpawnPoint = new Vector2[1];
                // Integer division centres the spawn point. 800x600 gives (400,300), and an odd
                // width such as 801 rounds down to 400.
                curBluePrint.av2SpawnPoint[0] = new Vector2(text.Width / 2, text.Height / 2);
                // The texture is disposed once its width and height have been read, because only
                // its size is used.
                text.Dispose();

                curBluePrint.aiSpawnColliderLayer = new int[3];
                curBluePrint.aiSpawnColliderLayer[0] = (int)ColliderLayer.Layer1;
                curBluePrint.aiSpawnColliderLayer[1] = (int)ColliderLayer.Layer1;
                curBluePrint.aiSpawnColliderLayer[2] = (int)ColliderLayer.Layer1;
                int[] INT_LAYER_HEIGHTS = new int[] { 0, 40 };
                curBluePrint.aiLayerDefaultHeight = INT_LAYER_HEIGHTS;
                float[] FLOAT_LAYER_HEIGHTS = new float[INT_LAYER_HEIGHTS.Length];
                for (int hl = 0; hl < INT_LAYER_HEIGHTS.Length; hl++)
                {
                    FLOAT_LAYER_HEIGHTS[hl] = INT_LAYER_HEIGHTS[hl];
                }
                afCurrentHeightLayers = FLOAT_LAYER_HEIGHTS;

                curBluePrint.lxStaticLevelObjects = backgroundObjs;
                curBluePrint.lxDynamicLevelObjects = foregroundObjs;
            }
            // The blueprint is returned after the using block has closed the file stream.
            return curBluePrint;
        }
    }
}
