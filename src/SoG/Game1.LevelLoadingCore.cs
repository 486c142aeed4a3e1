using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Level loading state and helpers of Game1: the per-object load fields, asset folder lookup,
    /// loading tips and the start of the asset preloading thread.
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public int __iColliderLayerInObjectLoad = int.MaxValue;
        public float __iHeightModInObjectLoad = 0f;

        /// <summary>
        /// Asset names (Content-relative, without extension) of the .xnb files in a Content subfolder.
        /// </summary>
        public List<string> __LevelLoading_FindAssetsInSubfolder(string sSubfolder)
        {
            List<string> lsPaths = new List<string>();
            string sDir = Path.Combine(Directory.GetCurrentDirectory(), Content.RootDirectory, sSubfolder);
            if (!Directory.Exists(sDir))
                return lsPaths;

            foreach (string sFile in Directory.GetFiles(sDir, "*.xnb"))
                lsPaths.Add(sSubfolder.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(sFile));
            return lsPaths;
        }

        /// <summary>
        /// Picks a random loading tip from the text library and splits it into the lines shown on
        /// the loading screen.
        /// </summary>
        public void __LevelLoading_GetRandomStringTip()
        {
            LevelMaster.ZoningHelper xHelper = xLevelMaster.xZoningHelper;
            xHelper.lsLoadingTips.Clear();
            xHelper.bCurrentLoadingTipTranslated = false;
            if (xMiscTextGod_Default == null || !xMiscTextGod_Default.dsxTextCollections.ContainsKey("NoticesAndTips"))
                return;

            List<string> lsIDs = xMiscTextGod_Default.dsxTextCollections["NoticesAndTips"].dsxTexts.Keys.Where(s => s.StartsWith("LoadingTip")).ToList();
            if (lsIDs.Count == 0)
                return;

            string sID = lsIDs[randomInVisual.Next(lsIDs.Count)];
            xHelper.lsLoadingTips.AddRange(MiscTextLibrary_GetText("NoticesAndTips", sID).Split('\n'));
            xHelper.bCurrentLoadingTipTranslated = CAS.TranslationExists("NoticesAndTips", sID);
        }

        /// <summary>
        /// Starts preloading the assets of a zone and region on the preloader thread.
        /// </summary>
        public void _LevelLoading_PrePreLoadAssets(Level.ZoneEnum enZone, Level.WorldRegion enRegion)
        {
            xLevelMaster.enRegionPreloading = enRegion;
            xLevelMaster.bPleaseExitPreContentLoading = false;
            xThreadManager.CreateNewThread("PreLoad", () => __LevelLoading_StartPrePreAssetLoading_Thread(enZone, enRegion)).Start();
        }

        /// <summary>
        /// Preloads the assets of the level about to be loaded, unless a preload is already running.
        /// </summary>
        public void _LevelLoading_PreLoadAssets(Level.WorldRegion enRegion)
        {
            if (!xLevelMaster.bInPreContentLoad)
                _LevelLoading_PrePreLoadAssets(xLevelMaster.xLevelToLoad.enZone, enRegion);
        }

        /// <summary>
        /// An arena gauntlet's boss, waiting for its bagman to bring it in (which moves it to its
        /// gate, wakes it and fades it in): still, unseen and out of the field (the spot is picked,
        /// as the end game's phasemen wait at it); the puzzle block also disabled until then.
        /// </summary>
        private Enemy _LevelLoading_AddWaitingArenaEnemy(EnemyCodex.EnemyTypes enType, params float[] afBehaviourVariables)
        {
            Enemy xEnemy = _EntityMaster_AddEnemy(enType, new Vector2(-500, 0), 1, 0, false, Enemy.SpawnEffectType.Normal, afBehaviourVariables);
            xEnemy.xBehaviour.bActive = false;
            xEnemy.xRenderComponent.fAlpha = 0f;
            xEnemy.bCompleteDisable = enType == EnemyCodex.EnemyTypes.LivingPuzzleBlock;
            return xEnemy;
        }

        /// <summary>
        /// Builds the current level from a blueprint on the level load thread: geometry, backgrounds,
        /// level objects, map files, puzzles and zone set-up, then places the players.
        /// </summary>
        public void _Level_Load(LevelBlueprint xBP, bool bStaticOnly = false)
        {
            xLevelMaster.bInContentLoad = true;

            Level xLevel = new Level(xBP.recLevelBounds, xBP.enZone);
            xLevel.enRegion = xBP.enRegion;
            xLevel.av2SpawnPoint = xBP.av2SpawnPoint;
            xLevel.aiLayerDefaultHeight = xBP.aiLayerDefaultHeight;
            xLevel.lxLevelPartitions = xBP.lxLevelPartitions;
            xLevel.lxZoningFields = xBP.lxZoningFields;
            xLevel.lxPhasingFields = xBP.lxPhasingFields;
            xLevel.lrecBattleBoxes = xBP.lrecBattleBoxes;
            xLevel.bUseDarknessMaps = xBP.bUseDarknessMaps;
            xLevel.lxDarknessMaps = new List<Level.BackgroundSprites>();
            xLevel.byUsedEntryPoint = (byte)xLevelMaster.xZoningHelper.iEntryPoint;
            xLevel.byUsedSpecial = xLevelMaster.xZoningHelper.bySpecial;
            xLevelMaster.xCurrentLevel = xLevel;
            xCamera.xCurLevel = xLevel;

            ContentManager contRegion = xLevelMaster.contRegionContent;
            xInGameMenu.txCharBackground = contRegion.Load<Texture2D>("GUI/InGameMenu/CharBackground/" + xBP.sMenuBackground);

            foreach (Collider xWall in xBP.lxInvisibleWalls)
                xCollisionMaster.RegisterStaticCollider(xWall);

            if (xBP.lxBackgroundSprites != null)
            {
                foreach (LevelBlueprint.BackgroundSpriteBP xSprite in xBP.lxBackgroundSprites)
                {
                    ParallaxRenderComponent xRC = new ParallaxRenderComponent(contRegion.Load<Texture2D>(xSprite.sAssetToLoad), xSprite.v2Pos, xSprite.v2Parallax);
                    if (xSprite.v2Parallax == Vector2.One)
                        xRenderMaster.RegisterBackground(xRC);
                    else
                        xRenderMaster.RegisterParallax(xRC);
                    xLevel.lxBackgroundRenderComponents.Add(xRC);
                }
            }
            foreach (LevelBlueprint.BackgroundSpriteBP xSprite in xBP.lxDarknessMaps)
                xLevel.lxDarknessMaps.Add(new Level.BackgroundSprites(contRegion.Load<Texture2D>(xSprite.sAssetToLoad), xSprite.v2Pos, xSprite.v2Parallax));

            foreach (LevelBlueprint.LevelObjectBlueprint xObject in xBP.lxStaticLevelObjects)
                _LevelLoading_LoadObject(xObject);
            if (!bStaticOnly)
            {
                foreach (LevelBlueprint.LevelObjectBlueprint xObject in xBP.lxDynamicLevelObjects)
                    _LevelLoading_LoadObject(xObject);
            }

            int iAddDynamic;
            foreach (KeyValuePair<string, Vector2> kvFile in xBP.dsv2ElmevoSpriteFiles)
                _LevelLoading_LoadElmevoSpriteFile(kvFile.Key, bStaticOnly, kvFile.Value, out iAddDynamic);
            foreach (KeyValuePair<string, Vector2> kvFile in xBP.dsv2ElmevoWaypointFiles)
                _LevelLoading_LoadElmevoWaypointFile(kvFile.Key, kvFile.Value);
            foreach (IPuzzle.PuzzleID enPuzzle in xBP.lenPuzzles)
                _LevelLoading_LoadPuzzle(enPuzzle, bStaticOnly);

            // A view not yet in the world gets its colliders (and kept items) first: the zone's
            // set-up below takes them (Arcadia's house door mat, the local movement collider).
            foreach (PlayerView xView in dixPlayers.Values)
            {
                if (!xView.bSpawnedInWorld)
                    _Player_RefreshView(xView);
            }
            _LevelLoading_DoStuff_Arcadia(xBP.enZone, bStaticOnly);
            _LevelLoading_DoStuff_EndGame(xBP.enZone, bStaticOnly);
            _LevelLoading_DoStuff_MarinoMansion(xBP.enZone, bStaticOnly);
            _LevelLoading_DoStuff_Winterland(xBP.enZone, bStaticOnly);
            if (xBP.enZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                _LevelLoading_DoStuff_BossRefight(bStaticOnly);
            // A story arena challenge (ChallengeMenu.StartChallange) loads the arena with the
            // special of its gauntlet (Challenge01 the first, Challenge04_Gauntlet02 the second...),
            // whose bagman brings its enemies; the first two take their bosses, which wait unseen.
            if (xBP.enZone == Level.ZoneEnum.EvergrindArena01 && xLevel.byUsedSpecial == 1)
                _EntityMaster_AddBagman(new Bagmen.ArenaChallengeBagman_Gauntlet1(_LevelLoading_AddWaitingArenaEnemy(EnemyCodex.EnemyTypes.PapaSlime) as Boss, _LevelLoading_AddWaitingArenaEnemy(EnemyCodex.EnemyTypes.Vilya) as Boss), 0);
            else if (xBP.enZone == Level.ZoneEnum.EvergrindArena01 && xLevel.byUsedSpecial == 6)
                _EntityMaster_AddBagman(new Bagmen.ArenaChallengeBagman_Gauntlet2(_LevelLoading_AddWaitingArenaEnemy(EnemyCodex.EnemyTypes.PhaseMan) as Boss, _LevelLoading_AddWaitingArenaEnemy(EnemyCodex.EnemyTypes.LivingPuzzleBlock, 1f)), 0);
            else if (xBP.enZone == Level.ZoneEnum.EvergrindArena01 && xLevel.byUsedSpecial == 7)
                _EntityMaster_AddBagman(new Bagmen.ArenaChallengeBagman_Gauntlet3(), 0);
            else if (xBP.enZone == Level.ZoneEnum.EvergrindArena01 && xLevel.byUsedSpecial == 8)
                _EntityMaster_AddBagman(new Bagmen.ArenaChallengeBagman_Gauntlet4(), 0);
            _Level_LoadLocalMaps(xLevel);

            int iEntry = xLevel.byUsedEntryPoint;
            int iLayer = xBP.aiSpawnColliderLayer != null ? xBP.aiSpawnColliderLayer[iEntry] : 1;
            foreach (PlayerView xView in dixPlayers.Values)
            {
                Vector2 v2Spawn = xLevel.av2SpawnPoint[iEntry] + xView.xEntity.v2ZoningOffset;
                if (xView == xLocalPlayer && xLevelMaster.v2ForceLocalSpawnPosition != Vector2.Zero)
                    v2Spawn = xLevelMaster.v2ForceLocalSpawnPosition;
                xView.xEntity.xTransform.v2Pos = v2Spawn;
                xView.xEntity.v2ZoningOffset = Vector2.Zero;
                xView.xEntity.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(iLayer));
                // A living player is hit again in the new level: a cleared room (its gates'
                // bagman) switches its players' combat colliders off for the rest of its stay.
                if (!xView.xViewStats.bIsDead)
                    xView.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                if (xLevel.aiLayerDefaultHeight != null)
                    xView.xEntity.xRenderComponent.fVirtualHeight = xLevel.aiLayerDefaultHeight[iLayer - 1];
                // The unload took the pet with every NPC; it comes out again beside its owner.
                _Pet_InstantiatePlayerPet(xView);
            }
            if (xBP.enZone == Level.ZoneEnum.RogueLike_TestMoset && !bStaticOnly)
                _RogueLike_SetupRoom();
            // A floor's transfer zone (RogueLike_Transfer resolves to one of the MidPath zones)
            // shows the floor's results and then takes the players on to the next floor.
            if (xBP.enZone >= Level.ZoneEnum.RogueLike_MidPathPillarToPillar && xBP.enZone <= Level.ZoneEnum.RogueLike_MidPathFinalToFinal)
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = CutsceneLibrary.GetCutscene(CutsceneLibrary.CutsceneID._RogueLike_FloorTransferRun);

            Vector2 v2Local = xLocalPlayer.xEntity.xTransform.v2Pos;
            foreach (Level.LevelPartition xPart in xLevel.lxLevelPartitions)
            {
                if (xPart.recPhysicalArea.Contains((int)v2Local.X, (int)v2Local.Y))
                {
                    xLevel.recCurrentBounds = xPart.recPhysicalArea;
                    _Level_EnterPartition(xPart);
                    break;
                }
            }
            xCamera.SnapToMount();

            // The thread raises no load progress (iInThreadLoadProgress): a client's report of 100
            // counts as done on the host, whose go-ahead could then reach the client before its
            // state 3 sees the thread end, and a rise reported in the frame of its done message
            // would set the host's count of it back below 100.
            xLevelMaster.bInContentLoad = false;
        }

        /// <summary>
        /// Runs the phasing checks, then (off the client) zones when the whole party stands in an
        /// active zoning field and at least one player is in its leader area; until then the
        /// field shows how many are waiting.
        /// </summary>
        public void _Level_CheckZoningAndPhasing()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                _Level_CheckLocalPhasing();
                return;
            }
            _Level_CheckServerPhasing();

            if (xLevelMaster.xZoningHelper.IsZoning || xLevelMaster.xZoningHelper.bDisallowZoning || xCutsceneMaster.bInCutscene)
                return;

            foreach (Level.ZoningField xField in xLevelMaster.xCurrentLevel.lxZoningFields)
            {
                if (!xField.bActive)
                    continue;

                bool bLeaderIn = false;
                int iPlayersIn = 0;
                PlayerView xShowman = null;
                foreach (PlayerView xView in dixPlayers.Values)
                {
                    Point pPos = new Point((int)xView.xEntity.xTransform.v2Pos.X, (int)xView.xEntity.xTransform.v2Pos.Y);
                    if (xField.recAreaLeaderBounds.Contains(pPos))
                        bLeaderIn = true;
                    if (xField.recAreaTeamBounds.Contains(pPos))
                    {
                        iPlayersIn++;
                        if (xShowman == null || xView == xLocalPlayer)
                            xShowman = xView;
                    }
                }

                if (!bLeaderIn)
                {
                    xField.SetNewShowman(null, 0);
                    continue;
                }
                if (iPlayersIn == dixPlayers.Count)
                {
                    xField.SetNewShowman(null, 0);
                    // The field's own zone goes to clients and the replay: a rogue-like exit's direction
                    // moves their current room too, where the built blueprint's zone would not.
                    _Level_PrepareSwitch(LevelBlueprint.GetBlueprint(xField.enZoneToLoad), xField.iTargetSpawnPoint, xField.bySpecial, -1, xField.enZoneToLoad);
                    return;
                }
                xField.SetNewShowman(xShowman, iPlayersIn);
            }
        }

        /// <summary>
        /// Adds an examine icon at v2IconPos that shows while the local player stands in the area
        /// on the given collider layer.
        /// </summary>
        public ShowExamineIconTrigger _SpecialConditions_AddExamineIcon(Vector2 v2IconPos, Rectangle recArea, int iLayer = 1)
        {
            BoxCollider colArea = new BoxCollider(recArea);
            colArea.ibitLayers = Utility.CreateIntMask(iLayer);
            ShowExamineIconTrigger xTrig = new ShowExamineIconTrigger(v2IconPos, colArea);
            xLevelMaster.lxSceneTriggers.Add(xTrig);
            return xTrig;
        }
    }
}
