/*
 * Builds the level blueprint for the old Arcadia rogue-like village and reads binary collider
 * files into Collider lists. GetZone_RogueLike_OLDArcadia first resets shared static state
 * (afCurrentHeightLayers, v2CurrentColliderOffset, lxCurrentSC). It then picks background sprites,
 * sprite files, interiors and collider files by checking which Arcadia score rewards are in the
 * global world data. It calls LoadCollidersFromFile several times with the same list, and that
 * list becomes bp.lxInvisibleWalls. LoadCollidersFromFile opens the file under Content, reads a
 * version and a count, and hands each record to LoadCollider, which decodes one shape and passes
 * it to AddAdvancedCollider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;

using SoG;

using Microsoft.Xna.Framework.Graphics;

namespace LevelLoading
{
    public partial class Loader
    {
        public static int iOverrideColliderCreationInLevelFileLoading = 0;

        #region Read Collider File

        /// <summary>
        /// Shared static collider offset; the zone builder sets it back to zero before loading, so
        /// an offset left by an earlier load does not carry into this one.
        /// </summary>
        private static Vector2 v2CurrentColliderOffset = Vector2.Zero;

        /// <summary>
        /// Builds a fresh blueprint on each call and reads the reward list each time, so the result
        /// reflects the rewards owned at the moment of the call.
        /// </summary>
        public static LevelBlueprint GetZone_RogueLike_OLDArcadia()
        {
            afCurrentHeightLayers = null;
            v2CurrentColliderOffset = Vector2.Zero;

            LevelBlueprint bp = new LevelBlueprint();
            List<LevelBlueprint.LevelObjectBlueprint> lxLevelObjects = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<LevelBlueprint.LevelObjectBlueprint> lxLevelObjects2 = new List<LevelBlueprint.LevelObjectBlueprint>();
            List<Collider> lxSC = new List<Collider>();
            // lxCurrentSC and lxSC refer to the same list, so every collider added through lxSC
            // below can also be reached through the shared static field.
            lxCurrentSC = lxSC;

            bp.enZone = Level.ZoneEnum.RogueLike_OldArcadia;
            bp.sDialogueFiles = "RogueLike";
            bp.enRegion = Level.WorldRegion.PillarMountains;
            bp.sMenuBackground = "bg01_mountainvillage";
            bp.sDefaultMusic = "StartingtonArcadia";
            bp.sZoneName = "Bkg/ZoneX_RogueLike/Village/arcadia";

            //  v_ Background Sprites v_
            bp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
            bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Paralaxie", new Vector2(0, -130), new Vector2(0.2f)));

            // Roads chain: no Roads gives stage 01-02, Roads without PavedRoads gives 03-08, and
            // both give 09-13. The else-if picks the first missing reward, so a player with
            // PavedRoads but not Roads still gets 01-02.
            if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_Roads))
            {
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Village/Steg01-02bg", new Vector2(0, 0)));
            }
            else if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_PavedRoads))
            {
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Village/Steg03-08bg", new Vector2(0, 0)));
            }
            else
            {
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Village/Steg09-13bg", new Vector2(0, 0)));
            }

            // Same first-missing-reward pattern, adding exactly one village sprite file at zero
            // offset. For example, owning TavernTent and FarmField but not StartingtonHouses
            // selects Steg05.gsf.
            if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_TavernTent))
            {
                bp.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Village/Steg01.gsf"] = Vector2.Zero;
            }
            else if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_FarmField))
            {
                bp.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Village/Steg02-04.gsf"] = Vector2.Zero;
            }
            else if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_StartingtonHouses))
            {
                bp.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Village/Steg05.gsf"] = Vector2.Zero;
            }
            else if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_ChickenCoop))
            {
                bp.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Village/Steg06.gsf"] = Vector2.Zero;
            }
            else if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_PavedRoads))
            {
                bp.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Village/Steg07-08.gsf"] = Vector2.Zero;
            }
            else
            {
                bp.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Village/Steg09.gsf"] = Vector2.Zero;
            }


            // Interiors sit at x=5000 and x=7500, far outside the 640-wide village bounds, each
            // with its own 640x360 partition. EvergrindHouses is tested first, so it wins when
            // both house rewards are owned; with neither, no interiors, partitions or phasing
            // fields are added.
            if (Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_EvergrindHouses))
            {
                bp.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Village/Insides/evergrind_tavern.gsf"] = new Vector2(5000, 0);
                // The collider file uses the same offset as its sprite file, so the interior walls
                // line up with the interior art.
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Village/Insides/evergrind_tavern.col", lxSC, new Vector2(5000, 0), 0);
                bp.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Village/Insides/mayor.gsf"] = new Vector2(7500, 0);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Village/Insides/randomhouse.col", lxSC, new Vector2(7500, 0), 0);

                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Village/Insides/Tavern_Evergrind", new Vector2(5000f, 0f)));
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Village/Insides/Mayor", new Vector2(7500f, 0f)));
                // Interior partitions pass true where the village partition below passes false.
                bp.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(5000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
                // Each interior has a pair of fields. Here the target is written as interior
                // origin plus a local point: (5000,0)+(399,269) = (5399,269), inside the 5000
                // partition. The return field's rectangle starts at x=5378, also inside it, and
                // its target (453,413) lies within the village bounds.
                bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(436, 395, 34, 9), new Vector2(5000f, 0f) + new Vector2(399, 269), 1));
                bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5378, 285, 48, 12), new Vector2(453, 413), 1));

                bp.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(7500, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
                bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(281, 406, 14, 29), new Vector2(7500f, 0f) + new Vector2(409, 210), 1));
                bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(7924, 194, 9, 36), new Vector2(295, 425), 1));
            }
            else if (Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_StartingtonHouses))
            {
                bp.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Village/Insides/startington_tavern.gsf"] = new Vector2(5000, 0);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Village/Insides/startington_tavern.col", lxSC, new Vector2(5000, 0), 0);
                bp.dsv2ElmevoSpriteFiles["Bkg/ZoneX_RogueLike/Village/Insides/mayor.gsf"] = new Vector2(7500, 0);
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Village/Insides/randomhouse.col", lxSC, new Vector2(7500, 0), 0);

                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Village/Insides/Tavern_Startington", new Vector2(5000f, 0f)));
                bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/ZoneX_RogueLike/Village/Insides/Mayor", new Vector2(7500f, 0f)));
                bp.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(5000, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
                bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(440, 401, 31, 8), new Vector2(5000f, 0f) + new Vector2(387, 276), 1));
                bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(5362, 287, 49, 11), new Vector2(456, 415), 1));

                bp.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(7500, 0, 640, 360), true, Level.LevelPartition.ReverbSetting.Normal));
                bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(293, 406, 10, 34), new Vector2(7500f, 0f) + new Vector2(409, 210), 1));
                bp.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(7924, 194, 9, 36), new Vector2(308, 421), 1));
            }

            // Only the list reference is stored here. Colliders that LoadCollidersFromFile adds to
            // lxSC afterwards are still seen through bp.lxInvisibleWalls, because both names refer
            // to the same list.
            bp.lxInvisibleWalls = lxSC;

            // The village area is 640x519, taller than the 360-high interior partitions.
            bp.recLevelBounds = new Rectangle(0, 0, 640, 519);
            bp.lxLevelPartitions.Add(new Level.LevelPartition(bp.recLevelBounds, false, Level.LevelPartition.ReverbSetting.Normal));

            // Five spawn slots are allocated, but only index 0 is set; the others keep the default
            // Vector2.Zero.
            bp.av2SpawnPoint = new Vector2[5];
            bp.av2SpawnPoint[0] = new Vector2(341, 170);

            // This collider chain includes ElmevoRenewed, which the sprite chain above does not.
            // The collider stages therefore do not match the sprite stages one to one.
            if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_TavernTent))
            {
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Village/step01.col", lxSC, Vector2.Zero, 0);
            }
            else if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_FarmField))
            {
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Village/step02-04.col", lxSC, Vector2.Zero, 0);
            }
            else if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_StartingtonHouses))
            {
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Village/step05.col", lxSC, Vector2.Zero, 0);
            }
            else if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_ChickenCoop))
            {
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Village/step06.col", lxSC, Vector2.Zero, 0);
            }
            else if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_ElmevoRenewed))
            {
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Village/step07.col", lxSC, Vector2.Zero, 0);
            }
            else if (!Program.game.xGlobalData.WorldRelevantData.lenAquiredScoreRewards.Contains(ItemCodex.ItemTypes._RogueLikeArcadiaReward_PavedRoads))
            {
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Village/step08-12.col", lxSC, Vector2.Zero, 0);
            }
            else
            {
                LoadCollidersFromFile("Bkg/ZoneX_RogueLike/Village/step13.col", lxSC, Vector2.Zero, 0);
            }


            // Two height layers, 0 and 60. They are stored as ints on the blueprint and copied
            // element by element into a float array for the shared static afCurrentHeightLayers.
            int[] aiLayers = new int[] { 0, 60 };
            bp.aiLayerDefaultHeight = aiLayers;

            {
                float[] af = new float[aiLayers.Length];
                for (int i = 0; i < aiLayers.Length; i++)
                {
                    af[i] = aiLayers[i];
                }
                afCurrentHeightLayers = af;
            }

            // Six entries, each set to layer 1.
            bp.aiSpawnColliderLayer = new int[] { 1, 1, 1, 1, 1, 1 };
            bp.lxStaticLevelObjects = lxLevelObjects;
            bp.lxDynamicLevelObjects = lxLevelObjects2;

            return bp;
        }


        public static bool LoadCollidersFromFile(String sFileName, List<Collider> lxSC, Vector2 v2Offset = default(Vector2), int iForceColliderLayer = 0)
        {
            // The path is built from the current working directory plus "/Content/". A missing
            // file returns false without throwing and leaves the list untouched.
            sFileName = Directory.GetCurrentDirectory() + "/Content/" + sFileName;
            if (!File.Exists(sFileName)) return false;

            FileStream fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);

            // The version comes first and is passed to every LoadCollider call, because it decides
            // the layout of each record.
            int iLoadedIteration = br.ReadInt32(); // -> the loaded file iteration

            // A count of zero reads no records and still returns true.
            int iCount = br.ReadInt32();
            for (int i = 0; i < iCount; i++)
            {
                Collider xC = LoadCollider(br, lxSC, v2Offset, iLoadedIteration);

                // Only a positive value overrides the layer. The default 0, which every call in
                // this file passes, keeps the layers read from the file. The override is applied
                // after AddAdvancedCollider has already received the original layers.
                if (iForceColliderLayer > 0)
                {
                    xC.ibitLayers = iForceColliderLayer;
                }
            }
            // Closing the BinaryReader also closes the FileStream it wraps.
            br.Close();

            return true;
        }

        /// <summary>
        /// Record layout: int type, two floats for position, int layers, bool to-be-killed, an
        /// extra bool from version 30 on, then the shape fields. Each read advances br, so this
        /// order must match the file exactly.
        /// </summary>
        public static Collider LoadCollider(BinaryReader br, List<Collider> lxSC, Vector2 v2Offset, int iLoadedIteration)
        {
            Collider xC;

            int iType = br.ReadInt32();
            // The offset is added before either shape is built, so boxes and spheres are both
            // shifted.
            Vector2 v2Pos = new Vector2(br.ReadSingle(), br.ReadSingle()) + v2Offset;
            int iLayers = br.ReadInt32();
            bool bToBeKilled = br.ReadBoolean();
            bool bEnabledAtStart = true;
            // Files below version 30 lack the enabled flag, so their colliders start enabled.
            if (iLoadedIteration >= 30)
                bEnabledAtStart = br.ReadBoolean();

            // Only type 0 is a box; any other value is read as a sphere.
            if (iType == 0) // -- Box Collider
            {
                int iWidth = br.ReadInt32();
                int iHeight = br.ReadInt32();
                float fAngle = br.ReadSingle();

                // The stored position is the centre. Top-left is centre minus half size with
                // integer division, e.g. position (100.7, 50), width 15, height 10 gives X = 100 -
                // 7 = 93 and Y = 50 - 5 = 45.
                xC = new BoxCollider(new Rectangle((int)v2Pos.X - iWidth / 2, (int)v2Pos.Y - iHeight / 2, iWidth, iHeight), fAngle);
            }
            else // -- Sphere Collider
            {
                float fRadius = br.ReadSingle();

                xC = SphereCollider.CreateShell(v2Pos, fRadius);
            }

            // Hands over the layers, the kill and enabled flags, and the target list together with
            // the shape.
            AddAdvancedCollider(xC, iLayers, bToBeKilled, bEnabledAtStart, lxSC);

            return xC;
        }

        #endregion
    }

}
