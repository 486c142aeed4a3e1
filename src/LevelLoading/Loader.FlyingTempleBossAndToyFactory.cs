/*
 * Builds level blueprints for the flying temple boss room, the five toy factory rooms and the
 * right-hand Winterland map. Each public static method resets the shared static height-layer and
 * collider-offset fields, fills a fresh LevelBlueprint with zone identity, background art, battle
 * boxes, bounds, zoning fields, spawn points, collision data, layer heights and empty object
 * lists, and returns it. The shared static lxCurrentSC is pointed at the new collider list before
 * colliders load, and afCurrentHeightLayers is set only at the end, after loading. Rooms link to
 * each other through zoning fields whose last argument matches a spawn index in the target room.
 */
using System.Linq;

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace LevelLoading
{
    public partial class Loader
    {
#region Maps
        /// <summary>
        /// Builds the flying temple boss room with one background, one battle box, one exit to the
        /// main generator and one collision file. No flags are read, so every call yields the same
        /// layout.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_FlyingTemple_BossRoom()
        {
            // Resets shared static state left by whichever zone was built last.
            // afCurrentHeightLayers stays null until the end of the method, so it is null while
            // the collision file below is loaded.
            afCurrentHeightLayers = null;
            // Every collision file in these methods is loaded with its own explicit offset
            // argument. This static is reset to zero and is not changed again here.
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint lvlRetVal = new SoG.LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxZoneSpecificColliders = new List<SoG.Collider>();
            // lxCurrentSC and the blueprint's lxInvisibleWalls, which is set below, refer to the
            // same list object. Colliders added through either reference end up in the one list
            // returned with the blueprint.
            lxCurrentSC = lxZoneSpecificColliders;

            lvlRetVal.enZone = SoG.Level.ZoneEnum.FlyingTemple_BossRoom;
            lvlRetVal.sDialogueFiles = "FlyingTemple";
            lvlRetVal.enRegion = SoG.Level.WorldRegion.FlyingFortress;
            lvlRetVal.sMenuBackground = "bg06_flyingfortress";
            lvlRetVal.sDefaultMusic = "FlyingFortress";

            lvlRetVal.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lvlRetVal.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone009_FlyingTemple/Inside/Bossrum", new Vector2(0, 0)));

            // Battle box spans x 150..489 and y 113..307, since 150+339 = 489 and 113+194 = 307,
            // well inside the 640x761 bounds.
            lvlRetVal.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));

            lvlRetVal.lxInvisibleWalls = lxZoneSpecificColliders;
            lvlRetVal.recLevelBounds = new Rectangle(0, 0, 640, 761);


            // The exit strip spans x 242..399 and y 685..702. The trailing 1 follows the pattern
            // of the toy factory links below, where this argument names the spawn index used in
            // the target room.
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(242, 685, 157, 17), SoG.Level.ZoneEnum.FlyingTemple_MainGenerator, 1));//Exit


            lvlRetVal.av2SpawnPoint = new Vector2[2]; //Spawns
            // At (323, 670) this spawn sits 15 px above the exit strip's top edge at y 685, close
            // to the strip's middle x of about 320.
            lvlRetVal.av2SpawnPoint[0] = new Vector2(323, 670);


            
            // Fills lxZoneSpecificColliders with the room's static collision shapes at zero
            // offset.
            Loader.LoadCollidersFromFile("Bkg/Zone009_FlyingTemple/Inside/bossrum.col", lxZoneSpecificColliders, Vector2.Zero, 0); //Static Collisiondata


            // Two height layers, 0 and 60. The int array goes to the blueprint, and a float copy
            // becomes the shared afCurrentHeightLayers.
            int[] aiDefaultLayerHeights = new int[] { 0, 60 };
            lvlRetVal.aiLayerDefaultHeight = aiDefaultLayerHeights; //Heightmetadata
            // Converts element by element, so {0, 60} becomes {0f, 60f}. The float array is a
            // separate array, so a later change to one does not affect the other.
            float[] afLayerHeights = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
            {
                afLayerHeights[i] = aiDefaultLayerHeights[i];
            }
            // Set only now, after the collider load, so that when the method returns the static
            // holds this zone's heights.
            afCurrentHeightLayers = afLayerHeights;

            // Six spawn-collider layer entries, each set to 1 in this room.
            lvlRetVal.aiSpawnColliderLayer = new int[6]; //Spawncolliderheights
            
           
            lvlRetVal.aiSpawnColliderLayer[0] = 1;
            lvlRetVal.aiSpawnColliderLayer[1] = 1;
            lvlRetVal.aiSpawnColliderLayer[2] = 1;
            lvlRetVal.aiSpawnColliderLayer[3] = 1;
            lvlRetVal.aiSpawnColliderLayer[4] = 1;
            lvlRetVal.aiSpawnColliderLayer[5] = 1;


            // Both object lists are attached empty. None of the methods here add level objects.
            lvlRetVal.lxStaticLevelObjects = lxStaticLevelObjects; //Objects
            lvlRetVal.lxDynamicLevelObjects = lxDynamicLevelObjects;


            return lvlRetVal;
        }


        /// <summary>
        /// Builds the toy factory entrance, which links to the Winterland top map, the battle room
        /// and the puzzle room. Its collision and background art depend on a session flag.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_Winterland_ToyFactory_Entrance()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint lvlRetVal = new SoG.LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxZoneSpecificColliders = new List<SoG.Collider>();
            lxCurrentSC = lxZoneSpecificColliders;

            lvlRetVal.enZone = SoG.Level.ZoneEnum.WinterLand_ToyFactory_Entrance;
            lvlRetVal.sDialogueFiles = "Winterland";
            lvlRetVal.enRegion = SoG.Level.WorldRegion.Winterland;
            lvlRetVal.sMenuBackground = "bg09_toyfactory";
            lvlRetVal.sDefaultMusic = "ToyFactory";


            // Created empty here. The single sprite is added later, inside the flag branch,
            // together with its matching collision file.
            lvlRetVal.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();

            // Box spans x 132..491 and y 154..407. The battle room and danger room reuse this
            // exact rectangle.
            lvlRetVal.lrecBattleBoxes.Add(new Rectangle(132, 154, 359, 253));

            lvlRetVal.lxInvisibleWalls = lxZoneSpecificColliders;
            lvlRetVal.recLevelBounds = new Rectangle(0, 0, 640, 360);


            // The exit to the Winterland top map spans x 294..346 and y 314..324. Spawn 0 at (318,
            // 292) sits 22 px above it.
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(294, 314, 52, 10), SoG.Level.ZoneEnum.WinterLand_Top, 2)); //Zoning
            // The 0 matches the battle room's spawn 0, which is commented there as the factory
            // entrance. The battle room's door back here passes 1, which matches spawn 1 at (320,
            // 164), 10 px below this strip at y 144..154.
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(294, 144, 52, 10), SoG.Level.ZoneEnum.WinterLand_ToyFactory_BattleRoom, 0));
            // The puzzle room's spawn 2 is commented as Entrance. The puzzle room's door back here
            // passes 2, landing at spawn 2 (199, 231), which is 17 px right of this strip at x
            // 172..182 and within its y 212..248.
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(172, 212, 10, 36), SoG.Level.ZoneEnum.WinterLand_ToyFactory_PuzzleRoom, 2));//Puzzleroom


            
            lvlRetVal.av2SpawnPoint = new Vector2[3];
            lvlRetVal.av2SpawnPoint[0] = new Vector2(318, 292);
            lvlRetVal.av2SpawnPoint[1] = new Vector2(320, 164);
            lvlRetVal.av2SpawnPoint[2] = new Vector2(199, 231);


            // The session flag is read once, while the blueprint is built, so the pipes state is
            // fixed for this blueprint. The collision file and the background sprite are chosen
            // together and must stay paired so that walls match what is drawn.
            if(Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.WinterlandFactoryPipesOpen))
            {
                Loader.LoadCollidersFromFile("Bkg/Zone013_Winterland/Toy Factory/ToyFactory01_alternate.col", lxZoneSpecificColliders, Vector2.Zero, 0); //Static Collisiondata
                lvlRetVal.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Toy Factory/rum01_alternate", new Vector2(0, 0)));
            }
            else
            {
                Loader.LoadCollidersFromFile("Bkg/Zone013_Winterland/Toy Factory/ToyFactory01.col", lxZoneSpecificColliders, Vector2.Zero, 0); //Static Collisiondata
                lvlRetVal.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Toy Factory/rum01", new Vector2(0, 0)));
            }


            // Same two-layer setup as the other toy factory rooms, heights 0 and 60.
            int[] aiDefaultLayerHeights = new int[] { 0, 60 };
            lvlRetVal.aiLayerDefaultHeight = aiDefaultLayerHeights; //Heightmetadata
            float[] afLayerHeights = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
            {
                afLayerHeights[i] = aiDefaultLayerHeights[i];
            }
            afCurrentHeightLayers = afLayerHeights;
            
            
            // All six entries are 1, matching the other two-height rooms.
            lvlRetVal.aiSpawnColliderLayer = new int[6]; //Spawncolliderheights
            
           
            lvlRetVal.aiSpawnColliderLayer[0] = 1;
            lvlRetVal.aiSpawnColliderLayer[1] = 1;
            lvlRetVal.aiSpawnColliderLayer[2] = 1;
            lvlRetVal.aiSpawnColliderLayer[3] = 1;
            lvlRetVal.aiSpawnColliderLayer[4] = 1;
            lvlRetVal.aiSpawnColliderLayer[5] = 1;


            lvlRetVal.lxStaticLevelObjects = lxStaticLevelObjects; //Objects
            lvlRetVal.lxDynamicLevelObjects = lxDynamicLevelObjects;


            return lvlRetVal;
        }

        /// <summary>
        /// Builds the room whose zone is WinterLand_ToyFactory_BattleRoom. It sits between the
        /// entrance at the bottom and the danger room at the top.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_Winterland_ToyFactory_GiftBoxBattleRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint lvlRetVal = new SoG.LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxZoneSpecificColliders = new List<SoG.Collider>();
            lxCurrentSC = lxZoneSpecificColliders;

            lvlRetVal.enZone = SoG.Level.ZoneEnum.WinterLand_ToyFactory_BattleRoom;
            lvlRetVal.sDialogueFiles = "Winterland";
            lvlRetVal.enRegion = SoG.Level.WorldRegion.Winterland;
            lvlRetVal.sMenuBackground = "bg09_toyfactory";
            lvlRetVal.sDefaultMusic = "ToyFactory";


            lvlRetVal.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lvlRetVal.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Toy Factory/rum02", new Vector2(0, 0)));

            lvlRetVal.lrecBattleBoxes.Add(new Rectangle(132, 154, 359, 253));

            lvlRetVal.lxInvisibleWalls = lxZoneSpecificColliders;
            // Bounds are 640 wide and 463 tall, so the bottom exit strip at y 433..443 lies inside
            // them.
            lvlRetVal.recLevelBounds = new Rectangle(0, 0, 640, 463);


            // Passing 1 lands at the entrance's spawn 1 at (320, 164), just below the entrance's
            // door to this room.
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(294, 433, 52, 10), SoG.Level.ZoneEnum.WinterLand_ToyFactory_Entrance, 1)); //Zoning
            // Passing 0 lands at the danger room's spawn 0 at (1174, 309), which lies within that
            // room's door at x 1153..1203 and 26 px above its top edge at y 335. The danger room's
            // door back passes 1, reaching spawn 1 here at (333, 155), 9 px below this strip at y
            // 136..146.
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(295, 136, 49, 10), SoG.Level.ZoneEnum.WinterLand_ToyFactory_DangerRoom, 0));


            
            lvlRetVal.av2SpawnPoint = new Vector2[3];
            lvlRetVal.av2SpawnPoint[0] = new Vector2(344, 418);//Toyfactory entrance
            lvlRetVal.av2SpawnPoint[1] = new Vector2(333, 155);//Dangerroom



            // Only one collision file is used. No flag changes this room's layout.
            Loader.LoadCollidersFromFile("Bkg/Zone013_Winterland/Toy Factory/ToyFactory02.col", lxZoneSpecificColliders, Vector2.Zero, 0); //Static Collisiondata


            int[] aiDefaultLayerHeights = new int[] { 0, 60 };
            lvlRetVal.aiLayerDefaultHeight = aiDefaultLayerHeights; //Heightmetadata
            float[] afLayerHeights = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
            {
                afLayerHeights[i] = aiDefaultLayerHeights[i];
            }
            afCurrentHeightLayers = afLayerHeights;
            
            
            lvlRetVal.aiSpawnColliderLayer = new int[6]; //Spawncolliderheights
            
           
            lvlRetVal.aiSpawnColliderLayer[0] = 1;
            lvlRetVal.aiSpawnColliderLayer[1] = 1;
            lvlRetVal.aiSpawnColliderLayer[2] = 1;
            lvlRetVal.aiSpawnColliderLayer[3] = 1;
            lvlRetVal.aiSpawnColliderLayer[4] = 1;
            lvlRetVal.aiSpawnColliderLayer[5] = 1;


            lvlRetVal.lxStaticLevelObjects = lxStaticLevelObjects; //Objects
            lvlRetVal.lxDynamicLevelObjects = lxDynamicLevelObjects;


            return lvlRetVal;
        }

        /// <summary>
        /// Builds a wide room, 1360 by 360, with doors at opposite ends: x 146..196 leads to the
        /// puzzle room and x 1153..1203 leads to the battle room.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_Winterland_ToyFactory_DangerRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint lvlRetVal = new SoG.LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxZoneSpecificColliders = new List<SoG.Collider>();
            lxCurrentSC = lxZoneSpecificColliders;

            lvlRetVal.enZone = SoG.Level.ZoneEnum.WinterLand_ToyFactory_DangerRoom;
            lvlRetVal.sDialogueFiles = "Winterland";
            lvlRetVal.enRegion = SoG.Level.WorldRegion.Winterland;
            lvlRetVal.sMenuBackground = "bg09_toyfactory";
            lvlRetVal.sDefaultMusic = "ToyFactory";


            lvlRetVal.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lvlRetVal.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Toy Factory/rum03", new Vector2(0, 0)));

            lvlRetVal.lrecBattleBoxes.Add(new Rectangle(132, 154, 359, 253));

            lvlRetVal.lxInvisibleWalls = lxZoneSpecificColliders;
            lvlRetVal.recLevelBounds = new Rectangle(0, 0, 1360, 360);


            // Passing 0 lands at the puzzle room's spawn 0 at (530, 134), 7 px below that room's
            // door at y 114..127 and within its x 504..554. The puzzle room's door back passes 1,
            // reaching spawn 1 here at (168, 309), 26 px above this strip.
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(146, 335, 50, 10), SoG.Level.ZoneEnum.WinterLand_ToyFactory_PuzzleRoom, 0)); //Zoning
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(1153, 335, 50, 10), SoG.Level.ZoneEnum.WinterLand_ToyFactory_BattleRoom, 1));


            
            lvlRetVal.av2SpawnPoint = new Vector2[3];
            lvlRetVal.av2SpawnPoint[0] = new Vector2(1174, 309);//battleroom
            lvlRetVal.av2SpawnPoint[1] = new Vector2(168, 309);  //puzzleroom



            // Collision file for this room, loaded at zero offset like the other toy factory
            // rooms.
            Loader.LoadCollidersFromFile("Bkg/Zone013_Winterland/Toy Factory/ToyFactory03.col", lxZoneSpecificColliders, Vector2.Zero, 0); //Static Collisiondata


            // Heights 0 and 60 again; afCurrentHeightLayers receives the float copy at the end.
            int[] aiDefaultLayerHeights = new int[] { 0, 60 };
            lvlRetVal.aiLayerDefaultHeight = aiDefaultLayerHeights; //Heightmetadata
            float[] afLayerHeights = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
            {
                afLayerHeights[i] = aiDefaultLayerHeights[i];
            }
            afCurrentHeightLayers = afLayerHeights;
            
            
            lvlRetVal.aiSpawnColliderLayer = new int[6]; //Spawncolliderheights
            
           
            lvlRetVal.aiSpawnColliderLayer[0] = 1;
            lvlRetVal.aiSpawnColliderLayer[1] = 1;
            lvlRetVal.aiSpawnColliderLayer[2] = 1;
            lvlRetVal.aiSpawnColliderLayer[3] = 1;
            lvlRetVal.aiSpawnColliderLayer[4] = 1;
            lvlRetVal.aiSpawnColliderLayer[5] = 1;


            lvlRetVal.lxStaticLevelObjects = lxStaticLevelObjects; //Objects
            lvlRetVal.lxDynamicLevelObjects = lxDynamicLevelObjects;


            return lvlRetVal;
        }

        /// <summary>
        /// Builds the puzzle room. No battle box is added here, and it has three doors: to the
        /// danger room, to the boss room and back to the entrance.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_Winterland_ToyFactory_PuzzleRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint lvlRetVal = new SoG.LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxZoneSpecificColliders = new List<SoG.Collider>();
            lxCurrentSC = lxZoneSpecificColliders;

            lvlRetVal.enZone = SoG.Level.ZoneEnum.WinterLand_ToyFactory_PuzzleRoom;
            lvlRetVal.sDialogueFiles = "Winterland";
            lvlRetVal.enRegion = SoG.Level.WorldRegion.Winterland;
            lvlRetVal.sMenuBackground = "bg09_toyfactory";
            lvlRetVal.sDefaultMusic = "ToyFactory";


            lvlRetVal.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lvlRetVal.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Toy Factory/rum04", new Vector2(0, 0)));


            lvlRetVal.lxInvisibleWalls = lxZoneSpecificColliders;
            // Bounds 640 by 600 contain all three door strips, the lowest of which ends at y 310.
            lvlRetVal.recLevelBounds = new Rectangle(0, 0, 640, 600);


            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(504, 114, 50, 13), SoG.Level.ZoneEnum.WinterLand_ToyFactory_DangerRoom, 1)); //Zoning
            // Passing 0 lands at the boss room's spawn 0 at (320, 320), 22 px above that room's
            // door at y 342 and within its x 294..346. The boss room's door back passes 1,
            // reaching spawn 1 here at (226, 137), 10 px below this strip at y 114..127.
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(200, 114, 50, 13), SoG.Level.ZoneEnum.WinterLand_ToyFactory_BossRoom, 0));
            // Passing 2 lands at the entrance's spawn 2. The entrance's door here passes 2 as
            // well, reaching spawn 2 (565, 297), which is 9 px left of this strip at x 574..590
            // and within its y 284..310.
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(574, 284, 16, 26), SoG.Level.ZoneEnum.WinterLand_ToyFactory_Entrance, 2));



            lvlRetVal.av2SpawnPoint = new Vector2[3];
            lvlRetVal.av2SpawnPoint[0] = new Vector2(530, 134);//Dangerroom
            lvlRetVal.av2SpawnPoint[1] = new Vector2(226, 137);  //bossroom
            lvlRetVal.av2SpawnPoint[2] = new Vector2(565, 297);//Entrance



            // Fills the shared collider list for this room before afCurrentHeightLayers is set.
            Loader.LoadCollidersFromFile("Bkg/Zone013_Winterland/Toy Factory/ToyFactory04.col", lxZoneSpecificColliders, Vector2.Zero, 0); //Static Collisiondata


            int[] aiDefaultLayerHeights = new int[] { 0, 60 };
            lvlRetVal.aiLayerDefaultHeight = aiDefaultLayerHeights; //Heightmetadata
            float[] afLayerHeights = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
            {
                afLayerHeights[i] = aiDefaultLayerHeights[i];
            }
            afCurrentHeightLayers = afLayerHeights;
            
            
            lvlRetVal.aiSpawnColliderLayer = new int[6]; //Spawncolliderheights
            
           
            lvlRetVal.aiSpawnColliderLayer[0] = 1;
            lvlRetVal.aiSpawnColliderLayer[1] = 1;
            lvlRetVal.aiSpawnColliderLayer[2] = 1;
            lvlRetVal.aiSpawnColliderLayer[3] = 1;
            lvlRetVal.aiSpawnColliderLayer[4] = 1;
            lvlRetVal.aiSpawnColliderLayer[5] = 1;


            lvlRetVal.lxStaticLevelObjects = lxStaticLevelObjects; //Objects
            lvlRetVal.lxDynamicLevelObjects = lxDynamicLevelObjects;


            return lvlRetVal;
        }

        /// <summary>
        /// Builds the toy factory boss room, whose only zoning field leads back to the puzzle room.
        /// No battle box is added.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_Winterland_ToyFactory_BossRoom()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint lvlRetVal = new SoG.LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxZoneSpecificColliders = new List<SoG.Collider>();
            lxCurrentSC = lxZoneSpecificColliders;

            lvlRetVal.enZone = SoG.Level.ZoneEnum.WinterLand_ToyFactory_BossRoom;
            lvlRetVal.sDialogueFiles = "Winterland";
            lvlRetVal.enRegion = SoG.Level.WorldRegion.Winterland;
            lvlRetVal.sMenuBackground = "bg09_toyfactory";
            lvlRetVal.sDefaultMusic = "ToyFactory";


            lvlRetVal.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lvlRetVal.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Toy Factory/rum05", new Vector2(0, 0)));

            lvlRetVal.lxInvisibleWalls = lxZoneSpecificColliders;
            lvlRetVal.recLevelBounds = new Rectangle(0, 0, 640, 360);


            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(294, 342, 52, 11), SoG.Level.ZoneEnum.WinterLand_ToyFactory_PuzzleRoom, 1)); //Zoning


            lvlRetVal.av2SpawnPoint = new Vector2[3];
            lvlRetVal.av2SpawnPoint[0] = new Vector2(320, 320); //puzzle
            // A second spawn 26 px above spawn 0. No zoning field in these methods passes index 1
            // into this room.
            lvlRetVal.av2SpawnPoint[1] = new Vector2(319, 294);



            // Loads this room's collision file into the list that lxCurrentSC points to.
            Loader.LoadCollidersFromFile("Bkg/Zone013_Winterland/Toy Factory/ToyFactory05.col", lxZoneSpecificColliders, Vector2.Zero, 0); //Static Collisiondata


            int[] aiDefaultLayerHeights = new int[] { 0, 60 };
            lvlRetVal.aiLayerDefaultHeight = aiDefaultLayerHeights; //Heightmetadata
            float[] afLayerHeights = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
            {
                afLayerHeights[i] = aiDefaultLayerHeights[i];
            }
            afCurrentHeightLayers = afLayerHeights;
            
            
            // All six entries are 1, as in every toy factory room.
            lvlRetVal.aiSpawnColliderLayer = new int[6]; //Spawncolliderheights
            
           
            lvlRetVal.aiSpawnColliderLayer[0] = 1;
            lvlRetVal.aiSpawnColliderLayer[1] = 1;
            lvlRetVal.aiSpawnColliderLayer[2] = 1;
            lvlRetVal.aiSpawnColliderLayer[3] = 1;
            lvlRetVal.aiSpawnColliderLayer[4] = 1;
            lvlRetVal.aiSpawnColliderLayer[5] = 1;


            lvlRetVal.lxStaticLevelObjects = lxStaticLevelObjects; //Objects
            lvlRetVal.lxDynamicLevelObjects = lxDynamicLevelObjects;


            return lvlRetVal;
        }


        /// <summary>
        /// Builds the main right-hand Winterland map, 1592 by 814, plus two interior areas placed
        /// far to the right at x 4000 and x 5000. Each interior is 640 by 360 and is linked to the
        /// main map by a pair of phasing fields.
        /// </summary>
        public static SoG.LevelBlueprint GetZone_Winterland_Right()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            SoG.LevelBlueprint lvlRetVal = new SoG.LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxStaticLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxDynamicLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<SoG.Collider> lxZoneSpecificColliders = new List<SoG.Collider>();
            lxCurrentSC = lxZoneSpecificColliders;

            lvlRetVal.enZone = SoG.Level.ZoneEnum.WinterLand_Right;
            lvlRetVal.sDialogueFiles = "Winterland";
            lvlRetVal.enRegion = SoG.Level.WorldRegion.Winterland;
            lvlRetVal.sMenuBackground = "bg08_snow";
            lvlRetVal.sDefaultMusic = "WinterTheme";


            lvlRetVal.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            lvlRetVal.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Map01", new Vector2(0, 0)));
            // Sprite offsets (4000, 0) and (5000, 0) match the collider offsets and partitions
            // further down, so art, walls and partitions line up.
            lvlRetVal.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/Fattighus_fattigt", new Vector2(4000, 0)));
            lvlRetVal.lxBackgroundSprites.Add(new SoG.LevelBlueprint.BackgroundSpriteBP("Bkg/Zone013_Winterland/TreestumpSecret", new Vector2(5000, 0)));


            lvlRetVal.lrecBattleBoxes.Add(new Rectangle(150, 113, 339, 194));

            // Entries are keyed by file path and placed at the same origins as their areas: the
            // main map at zero and the first interior at (4000, 0). The stump area at (5000, 0)
            // gets no entry here.
            lvlRetVal.dsv2ElmevoSpriteFiles["Bkg/Zone013_Winterland/Winter01c.gsf"] = Vector2.Zero;
            lvlRetVal.dsv2ElmevoSpriteFiles["Bkg/Zone013_Winterland/Fattighus_fattigt.gsf"] = new Vector2(4000, 0);

            lvlRetVal.lxInvisibleWalls = lxZoneSpecificColliders;
            lvlRetVal.recLevelBounds = new Rectangle(0, 0, 1592, 814);
            // The first partition reuses the bounds rectangle with false. The other two cover the
            // 640x360 interiors at x 4000 and x 5000, beyond the 1592-wide bounds, and pass true.
            lvlRetVal.lxLevelPartitions.Add(new Level.LevelPartition(lvlRetVal.recLevelBounds, false, SoG.Level.LevelPartition.ReverbSetting.Normal));
            lvlRetVal.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(4000, 0, 640, 360), true, SoG.Level.LevelPartition.ReverbSetting.Normal));
            lvlRetVal.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(5000, 0, 640, 360), true, SoG.Level.LevelPartition.ReverbSetting.Normal));

            // Each target is written as the area origin plus a local point, for example (4000, 0)
            // + (257, 279) = (4257, 279). That lands 12 px above the return strip's y 291..300 and
            // inside its x 4230..4285. The return target (632, 303) lies 7 px below the entry
            // strip's y 288..296. Neither destination lies inside the opposite field.
            lvlRetVal.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(615, 288, 38, 8), new Vector2(4000, 0) + new Vector2(257, 279), 1));
            lvlRetVal.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(4230, 291, 55, 9), new Vector2(632, 303), 2));

            // Same pattern for the stump area: (5000, 0) + (328, 280) = (5328, 280), 7 px above
            // the return strip's y 287..294. The return target (1055, 525) lies 9 px below the
            // entry strip's y 510..516 and within its x 1035..1077.
            lvlRetVal.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(1035, 510, 42, 6), new Vector2(5000, 0) + new Vector2(328, 280), 1));
            lvlRetVal.lxPhasingFields.Add(new SoG.Level.PhasingField(new Rectangle(5302, 287, 53, 7), new Vector2(1055, 525), 2));


            // The top exit spans x 244..331, and spawn 1 at (287, 16) lies 6 px below it. The left
            // exit spans y 404..462, beside spawns 2 and 3 at (20, 435). The right exit at x
            // 1579..1592 leads to Evergrind Fields, and spawn 0 at (1564, 378) sits 15 px left of
            // it.
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(244, 0, 87, 10), SoG.Level.ZoneEnum.WinterLand_Top, 0)); //Zoning
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(0, 404, 11, 58), SoG.Level.ZoneEnum.WinterLand_Left, 0));
            lvlRetVal.lxZoningFields.Add(new SoG.Level.ZoningField(new Rectangle(1579, 352, 13, 61), SoG.Level.ZoneEnum.EvergrindFields_West, 2));

            // Five spawn slots. Slots 2 and 3 share one position, and slot 4 at (916, 234) has no
            // zoning field next to it here.
            lvlRetVal.av2SpawnPoint = new Vector2[5];
            lvlRetVal.av2SpawnPoint[0] = new Vector2(1564, 378);
            lvlRetVal.av2SpawnPoint[1] = new Vector2(287, 16);
            lvlRetVal.av2SpawnPoint[2] = new Vector2(20, 435);//win left
            lvlRetVal.av2SpawnPoint[3] = new Vector2(20, 435);
            lvlRetVal.av2SpawnPoint[4] = new Vector2(916, 234);


            // Three collision files go into the single shared list, each shifted by its area's
            // origin so that the walls match the sprites placed at zero, 4000 and 5000.
            Loader.LoadCollidersFromFile("Bkg/Zone013_Winterland/Winter01.col", lxZoneSpecificColliders, Vector2.Zero, 0); //Static Collisiondata
            Loader.LoadCollidersFromFile("Bkg/Zone013_Winterland/Fattighus_fattigt.col", lxZoneSpecificColliders, new Vector2(4000, 0), 0); //Static Collisiondata
            Loader.LoadCollidersFromFile("Bkg/Zone013_Winterland/Winter01_treestump.col", lxZoneSpecificColliders, new Vector2(5000, 0), 0); //Static Collisiondata


            // Three heights, 0, 60 and 120, become {0f, 60f, 120f}. The spawn-collider layer
            // values below range from 1 to 3, whereas the two-height rooms use only 1.
            int[] aiDefaultLayerHeights = new int[] { 0, 60, 120 };
            lvlRetVal.aiLayerDefaultHeight = aiDefaultLayerHeights; //Heightmetadata
            float[] afLayerHeights = new float[aiDefaultLayerHeights.Length];
            for (int i = 0; i < aiDefaultLayerHeights.Length; ++i)
            {
                afLayerHeights[i] = aiDefaultLayerHeights[i];
            }
            afCurrentHeightLayers = afLayerHeights;
            
            
            lvlRetVal.aiSpawnColliderLayer = new int[6]; //Spawncolliderheights
            
           
            lvlRetVal.aiSpawnColliderLayer[0] = 2;
            lvlRetVal.aiSpawnColliderLayer[1] = 3;
            lvlRetVal.aiSpawnColliderLayer[2] = 2;
            lvlRetVal.aiSpawnColliderLayer[3] = 1;
            lvlRetVal.aiSpawnColliderLayer[4] = 3;
            lvlRetVal.aiSpawnColliderLayer[5] = 1;


            lvlRetVal.lxStaticLevelObjects = lxStaticLevelObjects; //Objects
            lvlRetVal.lxDynamicLevelObjects = lxDynamicLevelObjects;


            return lvlRetVal;
        }
#endregion
    }
}
