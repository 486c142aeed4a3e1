/*
 * Holds the data for one loaded game zone: its bounds and zone id, spawn points, audio and overlay
 * partitions, trigger areas for zoning and phasing, battle boxes, darkness and background render
 * data, treasure-map render components, and pixel surface maps. Most of the class is public fields
 * that other code fills in after construction. Its lookups scan their lists in order:
 * FindCurrentBattleBox returns the rectangle that holds a position, and
 * EnvironmentSurfaceMap.GetPoint reads one texel from whichever surface texture covers a position.
 * Which surface set GetPoint reads is chosen by the static RenderMaster.enPlayfieldPassOne, so its
 * result can change with that render state. ZoningField writes waiting-for-players counts into the
 * GUI state of the PlayerView it holds as showman.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using SoG;

namespace SoG
{
    /// <summary>
    /// Only recCurrentBounds and enZone are set by the constructor. The field initializers create
    /// lrecBattleBoxes, lxBackgroundRenderComponents, dxxTreasureMapRCs and xSurfaceMap, but
    /// lxLevelPartitions, lxZoningFields, lxPhasingFields, lxDarknessMaps, av2SpawnPoint and
    /// aiLayerDefaultHeight stay null until a caller assigns them.
    /// </summary>
    public class Level
    {
        #region Level Loading
        //**Level Content and Creation**//
        public Rectangle recCurrentBounds;
        public Level(Rectangle p_recLevelBounds, ZoneEnum p_enZone)
        {
            recCurrentBounds = p_recLevelBounds;
            enZone = p_enZone;
        }

        /// <summary>
        /// An area of the level with its own music volume, reverb and overlay color settings.
        /// </summary>
        public class LevelPartition
        {
            public enum ReverbSetting
            {
                Normal,
                Cave,
                SuperCave
            }
            public Rectangle recPhysicalArea;
            public bool bLowMusicVolume;
            public ReverbSetting enReverbSetting;
            /// <summary>
            /// The three-argument constructor does not touch this field, so those partitions keep
            /// White. Only the four-argument constructor sets another color.
            /// </summary>
            public Color cOverlayColor = Color.White;

            /// <summary>
            /// bLowMusicVolume and enReverbSetting are optional, so a partition built from a
            /// rectangle alone gets normal volume, Normal reverb and a White overlay.
            /// </summary>
            public LevelPartition(Rectangle recPhysicalArea, bool bLowMusicVolume = false, ReverbSetting enReverbSetting = ReverbSetting.Normal)
            {
                this.recPhysicalArea = recPhysicalArea;
                this.bLowMusicVolume = bLowMusicVolume;
                this.enReverbSetting = enReverbSetting;
            }
            public LevelPartition(Rectangle recPhysicalArea, bool bLowMusicVolume, ReverbSetting enReverbSetting, Color cOverlayColor)
            {
                this.recPhysicalArea = recPhysicalArea;
                this.bLowMusicVolume = bLowMusicVolume;
                this.enReverbSetting = enReverbSetting;
                this.cOverlayColor = cOverlayColor;
            }
        }
        public List<LevelPartition> lxLevelPartitions;

        public Vector2[] av2SpawnPoint;
        public int[] aiLayerDefaultHeight;
        public ZoneEnum enZone;
        /// <summary>
        /// Zones are grouped in numbered blocks (0, 100, 200, 300 and so on). Only the first member
        /// of each block has an explicit value, and each following member is one more than the one
        /// before it. Lobby and None are negative, so they fall outside every block.
        /// </summary>
        public enum ZoneEnum
        {
            Lobby = -2,
            None = -1,
                TestZone01 = 0,
                TestZone02,
                TestZone03,
                FirstVillageHouse01,
                TestAdvancedGeometry,
                TheDebugZone,
                FirstVillage_Outside,
                FirstVillage_Cave,
                FirstPillarMountainTop,
                FirstPillarMountainMid,
                FirstPillarMountainBot,
                EvergrindFields_East,
                EvergrindFields_South,
                EvergrindFields_West,
                EvergrindCity_Main,
                EvergrindArena01,
                EvergrindArenaWaitingRoom,
                EvergrindArenaReception,
                MemoryRoom_Phaseman,
                MemoryRoom_Gund4m,
                EvergrindFields_Ruins,
                AutoLoadZone,
                MarinoMansion_Main,
                MarinoMansion_Cellar,
                MarinoMansion_END,
                EvergrindFields_Barn,
                PillarMountains_BonusPillarTopHalf,
                PillarMountains_BonusPillarJumpdown,
                ArenaBossRefightBaseLevel,

                /// <summary>
                /// This block starts again at 100 after ArenaBossRefightBaseLevel, which ends the
                /// first block at 28.
                /// </summary>
                CollectorsHQ_MainHall = 100,
                HalloweenForestWest,
                HalloweenForestEast,
                HalloweenForestCellar01,
                ChickenMadnessArena,
                TrickAndTreatBossRoom,
                FlyingTempleEntrance,
                FlyingTempleEntrance_NoTemple,
                FlyingTemple_TeleporterTest,
                FlyingTemple_OutsideEntrance,
                FlyingTemple_Lobby,
                FlyingTemple_MainGenerator,
                FlyingTemple_LeftHub_OutsideBridge,
                FlyingTemple_LeftHub_BulletHellRoom,
                FlyingTemple_LeftHub_Lobby,
                FlyingTemple_LeftHub_TreasureRoom,
                FlyingTemple_LeftHub_PuzzleRoom,
                FlyingTemple_LeftHub_ControlRoom,
                FlyingTemple_RightHub_OutsideBridge,
                FlyingTemple_RightHub_Lobby,
                FlyingTemple_RightHub_GeneratorRoom,
                FlyingTemple_RightHub_MinibossZone,
                FlyingTemple_BossRoom,
                FlyingTemple_LeftHub_CrystalChallenge,
                EvergrindCity_Festival,
                FlyingTemple_PineOffice,
                FlyingTemple_TanniesCourse,
                HalloweenForest_WailingWoods,

                WinterLand_Right = 200,
                WinterLand_Top,
                WinterLand_Left,
                WinterLand_FaeVillage,
                WinterLand_IceCaveBot,
                WinterLand_IceCaveTop,
                WinterLand_ToyFactory_Entrance,
                WinterLand_ToyFactory_BattleRoom,
                WinterLand_ToyFactory_DangerRoom,
                WinterLand_ToyFactory_PuzzleRoom,
                WinterLand_ToyFactory_PreBossRoom,
                WinterLand_ToyFactory_BossRoom,
                /// <summary>
                /// The SeasonChange entries sit after the Winterland block in the source but take
                /// values 56 to 75, between the first and second blocks. For example Entrance is
                /// 56, FaeMiniBoss 60 and SpringRoom 75.
                /// </summary>
                SeasonChange_F1_Entrance = 56,
                SeasonChange_F1_Lobby,
                SeasonChange_F1_FightRoom,
                SeasonChange_F1_Chestroom,
                SeasonChange_F1_FaeMiniBoss,
                SeasonChange_F2_Battle,
                SeasonChange_F3_RootCorridor,
                SeasonChange_F2_Puzzle01,
                SeasonChange_F2_Puzzle02,
                SeasonChange_F3_Battle01,
                SeasonChange_F3_Battle02,
                SeasonChange_F3_PortraitCorridor,
                SeasonChange_F3_Puzzle01,
                SeasonChange_F3_Puzzle02,
                SeasonChange_F3_Puzzle03,
                SeasonChange_F3_Puzzle04,
                SeasonChange_F3_WaterPuzzle,
                SeasonChange_F3_ObstacleChallenge,
                SeasonChange_F4_BossRoom,
                SeasonChange_F1_SpringRoom,
                /// <summary>
                /// The explicit 99 leaves a gap after SpringRoom at 75 and ends the SeasonChange
                /// range just below CollectorsHQ_MainHall at 100.
                /// </summary>
                SeasonChange_F4_LAST = 99,

                MountBloom_BotLeft = 300,
                MountBloom_BotRight,
                MountBloom_TopRight,
                MountBloom_OutsideRight,
                MountBloom_OutsideLeft,
                MountBloom_SpinsectChallenge,
                MountBloom_FlowerChallenge,
                MountBloom_FlowerChallenge_ExplodingShrooms,
                MountBloom_PoisonChallenge_OLDProto,
                MountBloom_Poison01,
                MountBloom_Poison02,
                MountBloom_Poison03,
                MountBloom_PhasingChallenge_Intro01,
                MountBloom_PhasingChallenge_Intro02,
                MountBloom_PhasingChallenge_Room2,
                MountBloom_PhasingChallenge_Donkey01,
                MountBloom_PhasingChallenge_Donkey02,
                MountBloom_DecorativeRoom,
                MountBloom_PhasingControlRoom,
                MountBloom_BonusPhasing_SparkFiesta,
                MountBloom_BonusPhasing_SparkFiestaMK2,
                MountBloom_BonusPhasing_MainRoom,
                MountBloom_PrePoisonRoom,
                MountBloom_PoisonObstacleRoom,
                MountBloom_BonusPhasing_Lobby,
                MountBloom_CardRoom,

                /// <summary>
                /// The three sub-groups below keep counting from this value: Map03 is 402,
                /// PuzzleCave_PhaseShift 403, Map03_Shrine01 410 and TimeTown_ENDOFREGION 417.
                /// </summary>
                TimeTown_Map01 = 400,
                TimeTown_Map02,
                TimeTown_Map03,

                TimeTown_PuzzleCave_PhaseShift,
                TimeTown_PuzzleCave_FallingPuzzle,
                TimeTown_PuzzleCave_Apfest,
                TimeTown_PuzzleCave_Entrance,
                TimeTown_PuzzleCave_StatueRoom,
                TimeTown_PuzzleCave_BattleRoom,
                TimeTown_PuzzleCave_End,

                TimeTown_Map03_Shrine01,
                TimeTown_Map03_Shrine02,
                TimeTown_Map03_Shrine03,
                TimeTown_Map03_Shrine04,
                TimeTown_Map03_Courtyard,
                TimeTown_Map03_MimicCave,
                TimeTown_Map03_BossRoom,

                TimeTown_ENDOFREGION,

                Desert_Right = 500,
                Desert_MidTop,
                Desert_MidBot,
                Desert_Left,
                Desert_PortTown,
                Desert_MagicNumberCaveMain,
                Desert_MainRuins01,
                Desert_MainRuins02,
                Desert_MathOptional01,
                Desert_MathOptional02,

                /// <summary>
                /// The implicit count makes this 510, one above Desert_MathOptional02 at 509.
                /// </summary>
                Desert_ENDOFREGION,

                GhostShip_F1OutsideEntrance = 600,
                GhostShip_F1InsideEntrance,
                GhostShip_F1BossRoom,
                GhostShip_F1BattleRoom,
                GhostShip_F1PuzzleRoom,
                GhostShip_F1HiddenRoom,

                /// <summary>
                /// Each GhostShip deck restarts at its own round value (600, 620, 640), which
                /// leaves gaps between the decks.
                /// </summary>
                GhostShip_F2Entrance = 620,
                GhostShip_F2Bunkroom,
                GhostShip_F2MessHall,
                GhostShip_F2Kitchen,
                GhostShip_F2Corridor,
                GhostShip_F2SmallRoomRight,
                GhostShip_F2SmallRoomLeft,
                GhostShip_F2ExitRoom,

                GhostShip_F3EntranceHub = 640,
                GhostShip_F3Corridor,
                GhostShip_F3Cabin01,
                GhostShip_F3Cabin02,
                GhostShip_F3Cabin03,
                GhostShip_F3Cabin04,
                GhostShip_F3Cabin05,
                GhostShip_F3Cabin06,
                GhostShip_F3RightPuzzle,
                GhostShip_F3Boss,
                GhostShip_F3LockedRoom,
                GhostShip_F3LockedRoomMirrored,
                GhostShip_F3StairsUp,

                /// <summary>
                /// These keep counting from GhostShip_F3StairsUp at 652, so the FX rooms are 653 to
                /// 658, F4CaptainQuarters 659, F4OutOnDeck 660 and F0OpenSea 661. The end marker
                /// below is pinned to 699.
                /// </summary>
                GhostShip_FXPsychadelicBridge,
                GhostShip_FXStartingtonOutside,
                GhostShip_FXTopLeftHouse,
                GhostShip_FXBotLeftHouse,
                GhostShip_FXBotRightHouse,
                GhostShip_FXCave,

                GhostShip_F4CaptainQuarters,
                GhostShip_F4OutOnDeck,

                GhostShip_F0OpenSea,
                
                GhostShip_ENDOFREGION = 699,

                Endgame_BishopBattleArena = 700,
                Endgame_Tower_Base,
                Endgame_Tower_Transfer,
                Endgame_Tower_PuzzleA,
                Endgame_Tower_PuzzleB,
                Endgame_Tower_PuzzleC,

                Endgame_ENDOFREGION = 799,

                /// <summary>
                /// The block runs on without gaps, so RogueLike_Transfer is 1009 and
                /// RogueLike_ElmevoBattleArena is 1029.
                /// </summary>
                RogueLike_TryoutZone = 1000,
                RogueLike_OldArcadia,
                RogueLike_NewArcadia,
                RogueLike_TestMoset,
                RogueLike_ZoneNorth,
                RogueLike_ZoneEast,
                RogueLike_ZoneSouth,
                RogueLike_ZoneWest,
                RogueLike_NewFloor,

                RogueLike_Transfer,
                RogueLike_MidPathPillarToPillar,
                RogueLike_MidPathPillarToEGF,
                RogueLike_MidPathEGFToEGF,
                RogueLike_MidPathEGFToPumpkin,
                RogueLike_MidPathPumpkinToPumpkin,
                RogueLike_MidPathPumpkinToFlying,
                RogueLike_MidPathFlyingToFlying,
                RogueLike_MidPathFlyingToIce,
                RogueLike_MidPathIceToIce,
                RogueLike_MidPathIceToSeasonChange,
                RogueLike_MidPathSeasonChangeToSeasonChange,
                RogueLike_MidPathSeasonChangeToMtBloom,
                RogueLike_MidPathMtBloomToMtBloom,
                RogueLike_MidPathMtBloomToTaiMing,
                RogueLike_MidPathTaiMingToTaiMing,
                RogueLike_MidPathTaiMingToDesert,
                RogueLike_MidPathFinalToFinal,
                RogueLike_BishopBattleArena,
                RogueLike_ElmevoBattleArena,
        }

        public byte byUsedEntryPoint;
        public byte byUsedSpecial;
        public bool bRestartableZone;
        public bool bUseUshortForClientPositions;
        public WorldRegion enRegion;
        public bool bDisableHealthGlobeSpawn;
        public bool bUseDarknessMaps;
        public bool bUseLegacyLighting;
        /// <summary>
        /// Defaults to Vector2.Zero.
        /// </summary>
        public Vector2 v2ClientSpawnPosOverride = Vector2.Zero;
        /// <summary>
        /// The field initializer creates this list, so FindCurrentBattleBox can run on a level with
        /// no boxes added.
        /// </summary>
        public List<Rectangle> lrecBattleBoxes = new List<Rectangle>();
        /// <summary>
        /// Scans lrecBattleBoxes in list order and returns the first rectangle that contains the
        /// position after Utility.Vector2ToPoint converts it. If boxes overlap, the one added
        /// earlier wins. Returns Rectangle.Empty when no box matches, including when the list is
        /// empty, so callers can check for that value.
        /// </summary>
        public Rectangle FindCurrentBattleBox(Vector2 v2Pos)
        {
            Point _p = Utility.Vector2ToPoint(v2Pos);
            foreach (Rectangle _rec in lrecBattleBoxes)
            {
                if (_rec.Contains(_p))
                {
                    return _rec;
                }
            }
            return Rectangle.Empty;
        }

        public enum WorldRegion
        {
            NotLoaded,
            PillarMountains,
            EvergrindCity,
            EvergrindHQ,
            EvergrindFestival,
            EverelmeVost,
            HalloweenForest,
            FlyingFortress,
            Winterland,
            SeasonTemple,
            MtBloom,
            TimeTemple,
            TimeTempleInner,
            EvergrindSouth,
            EvergrindWest,
            Desert,
            GhostShip,
            Ascension
        }

        #region darkness and lighting

        ////////////////////////////
        /// Darkness & lighting data

        public Color cDark = Color.White; //Intensity of lighting
        public Color cCurrentTrueDarknessColor = Color.White;
        public float fCurrentTrueDarknessAlpha = 1f;

        /// <summary>
        /// Holds darkness-map sprites, each with a texture, a position and a parallax grade. The
        /// list is not created here, so it is null until something assigns it.
        /// </summary>
        public List<BackgroundSprites> lxDarknessMaps;
        #endregion
        #region ZoningInformation
        /// <summary>
        /// A value type that pairs a texture with a world position and a parallax multiplier.
        /// Copies are independent, so editing an element read from a list does not change the list.
        /// </summary>
        public struct BackgroundSprites
        {
            public Texture2D txTexture;
            public Vector2 v2Pos;
            public Vector2 v2ParallaxGrade; //The mod by which the sprite shifts itself for parallax purposes
            public BackgroundSprites(Texture2D p_txTexture, Vector2 p_v2Pos, Vector2 p_v2Parallax)
            {
                txTexture = p_txTexture;
                v2Pos = p_v2Pos;
                v2ParallaxGrade = p_v2Parallax;
            }
        }
        public List<ZoningField> lxZoningFields; //Zoning Fields
        /// <summary>
        /// A trigger area that loads enZoneToLoad at spawn point index iTargetSpawnPoint. It has
        /// separate bounds for the leader and for the team, and it can hold one PlayerView as
        /// showman, whose GUI shows the waiting-for-players count.
        /// </summary>
        public class ZoningField
        {
            public Rectangle recAreaLeaderBounds;
            public Rectangle recAreaTeamBounds;
            public ZoneEnum enZoneToLoad;
            public int iTargetSpawnPoint;
            public bool bActive = true;
            public byte bySpecial;
            /// <summary>
            /// With a single rectangle, the leader and team bounds are the same area.
            /// </summary>
            public ZoningField(Rectangle p_recAreaBounds, ZoneEnum p_enZoneToLoad, int p_iTargetSpawnPoint)
            {
                recAreaLeaderBounds = recAreaTeamBounds = p_recAreaBounds;
                enZoneToLoad = p_enZoneToLoad;
                iTargetSpawnPoint = p_iTargetSpawnPoint;
                
            }
            public ZoningField(Rectangle p_recAreaLeaderBounds, Rectangle p_recAreaTeamBounds, ZoneEnum p_enZoneToLoad, int p_iTargetSpawnPoint)
            {
                recAreaLeaderBounds = p_recAreaLeaderBounds;
                recAreaTeamBounds = p_recAreaTeamBounds;
                enZoneToLoad = p_enZoneToLoad;
                iTargetSpawnPoint = p_iTargetSpawnPoint;

            }
            public PlayerView xCurrentShowMan;
            public void Update()
            {
                if (xCurrentShowMan != null)
                { }
            }
            /// <summary>
            /// When the showman changes, the old view's waiting count is reset to 0 so it stops
            /// showing. The new view gets iNumber, its display counter is set back to 0, and an
            /// interface cue plays. Passing null only clears the old showman and plays no sound.
            /// When the same view is passed again, only the count is updated, with no sound and no
            /// display reset. For example, calling (A, 2) and then (A, 3) changes A's count from 2
            /// to 3, while calling (B, 1) next sets A to 0 and B to 1.
            /// </summary>
            public void SetNewShowman(PlayerView xView, int iNumber)
            {
                if (xCurrentShowMan != xView)
                {
                    if (xCurrentShowMan != null)
                        xCurrentShowMan.xGUIStuff.iWaitingForPlayers = 0;
                    xCurrentShowMan = xView;
                    if (xCurrentShowMan != null)
                    {
                        Program.GetTheGame().xSoundSystem.PlayInterfaceCue("InterfacePop_01");
                        xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
                        xCurrentShowMan.xGUIStuff.iWaitingForPlayersDisplay = 0;
                    }
                }
                else
                {
                    if (xCurrentShowMan != null)
                        xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
                }
            }
            /// <summary>
            /// Changes only the count of the current showman and does nothing when there is none.
            /// It never changes which view is showman.
            /// </summary>
            public void NumberForShowman(int iNumber)
            {
                if (xCurrentShowMan != null)
                    xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
            }
        }
        /// <summary>
        /// An area that moves players to v2TargetPosition on collider layer iTargetColliderLayer.
        /// It can optionally set a flag, change the music, or override or enforce the facing
        /// direction.
        /// </summary>
        public class PhasingField
        {
            public Rectangle recAreaBounds;
            public Vector2 v2TargetPosition;
            public int iTargetColliderLayer;
            public int ibitEnforceColliderLayer;
            public bool bGatherPlayers;
            public FlagCodex.FlagID enTriggerFlagOnPhase;
            public byte bySubFlag;
            public bool bIsActive = true;
            /// <summary>
            /// The default of 4 stays unless the four-argument constructor supplies another value.
            /// byEnforceDirection has no constructor parameter and is only changed by assigning the
            /// field.
            /// </summary>
            public byte byDirectionOverride = 4;
            public byte byEnforceDirection = 4;
            /// <summary>
            /// An empty string is the default, so a field built by either constructor starts with
            /// an empty music string.
            /// </summary>
            public string sMusicChange = "";
            public PhasingField(Rectangle p_recAreaBounds, Vector2 p_v2TargetPosition, int p_iTargetColliderLayer)
            {
                recAreaBounds = p_recAreaBounds;
                v2TargetPosition = p_v2TargetPosition;
                iTargetColliderLayer = p_iTargetColliderLayer;
            }
            public PhasingField(Rectangle p_recAreaBounds, Vector2 p_v2TargetPosition, int p_iTargetColliderLayer, byte p_byDirectionOverride)
            {
                recAreaBounds = p_recAreaBounds;
                v2TargetPosition = p_v2TargetPosition;
                iTargetColliderLayer = p_iTargetColliderLayer;
                byDirectionOverride = p_byDirectionOverride;
            }
            /// <summary>
            /// Sets bGatherPlayers and registers a GatherFriendsPopupWatcher. The watcher gets a
            /// box collider covering recAreaBounds on the given layer bits, which default to 1. The
            /// popup is anchored 10 units right of and 10 units above the area's top-right corner.
            /// For example, bounds with Right 200 and Top 80 give the point (210, 70). Each call
            /// registers another watcher, so calling it twice adds two.
            /// </summary>
            public void CreateGatherPlayers(int iBitLayers = 1)
            {
                bGatherPlayers = true;
                Collider _xTrigger = new BoxCollider(recAreaBounds);
                _xTrigger.ibitLayers = iBitLayers;
                Program.game._EntityMaster_AddWatcher(new Watchers.GatherFriendsPopupWatcher(new Vector2(recAreaBounds.Right, recAreaBounds.Top) + new Vector2(10, -10), _xTrigger), true);

            }
        }
        public List<PhasingField> lxPhasingFields;
        #endregion

        #region EnvironmentBackgrounds
        /// <summary>
        /// Created by its initializer, so it starts empty rather than null.
        /// </summary>
        public List<RenderComponent> lxBackgroundRenderComponents = new List<RenderComponent>();
        #endregion
        #region TreasureMaps
        /// <summary>
        /// Maps each treasure-map entry to its render component. Dictionary keys are unique, so an
        /// entry can have at most one component here.
        /// </summary>
        public Dictionary<TreasureMapEntry, RenderComponent> dxxTreasureMapRCs = new Dictionary<TreasureMapEntry, RenderComponent>();
        #endregion

        #region Surface Maps
        /// <summary>
        /// Keeps surface textures keyed by texture with their top-left world position. It has one
        /// base set and, for each playfield render pass, an override set that replaces the base set
        /// when that pass is current.
        /// </summary>
        public class EnvironmentSurfaceMap
        {
            public Dictionary<Texture2D, Point> dxv2CurrentSurfaces = new Dictionary<Texture2D, Point>();
            public Dictionary<RenderMaster.PlayfieldRenderPass, Dictionary<Texture2D, Point>> ddxv2SeasonOverrides =
                new Dictionary<RenderMaster.PlayfieldRenderPass, Dictionary<Texture2D, Point>>();
            /// <summary>
            /// Dictionary.Add throws ArgumentException if the same texture is already in the base
            /// set.
            /// </summary>
            public void AddSurfaceMap(Texture2D tx, Point v2TopLeft)
            {
                dxv2CurrentSurfaces.Add(tx, v2TopLeft);
            }
            /// <summary>
            /// The per-pass dictionary is created the first time a texture is added for that pass.
            /// As with the base set, adding the same texture twice to one pass throws.
            /// </summary>
            public void AddSurfaceMap(Texture2D tx, Point v2TopLeft, RenderMaster.PlayfieldRenderPass enPass)
            {
                if (ddxv2SeasonOverrides.ContainsKey(enPass) == false)
                {
                    ddxv2SeasonOverrides[enPass] = new Dictionary<Texture2D, Point>();
                }
                ddxv2SeasonOverrides[enPass].Add(tx, v2TopLeft);
            }
            /// <summary>
            /// Reads the color at a world position from the surface textures. If the current
            /// RenderMaster.enPlayfieldPassOne has an override set, only that set is searched and
            /// the base set is ignored completely. Returns Color.Transparent when no texture covers
            /// the point.
            /// </summary>
            public Color GetPoint(Vector2 v2Position)
            {
                Dictionary<Texture2D, Point> dxCurrent = dxv2CurrentSurfaces;
                if (ddxv2SeasonOverrides.ContainsKey(RenderMaster.enPlayfieldPassOne))
                {
                    dxCurrent = ddxv2SeasonOverrides[RenderMaster.enPlayfieldPassOne];
                }
                
                // The int casts drop the fractional part and round toward zero, so (110.7, 60.2)
                // becomes (110, 60), and -0.5 becomes 0 rather than -1.
                Point _p = new Point((int)v2Position.X, (int)v2Position.Y);
                Color cColor = Color.Transparent;
                foreach (KeyValuePair<Texture2D, Point> _xEntry in dxCurrent)
                {
                    // Each texture's area runs from its top-left point to its own width and
                    // height. Rectangle.Contains includes the left and top edges and excludes the
                    // right and bottom edges.
                    Rectangle _rec = new Rectangle(_xEntry.Value.X, _xEntry.Value.Y, _xEntry.Key.Width, _xEntry.Key.Height);
                    if (_rec.Contains(_p))
                    {
                        // Converts to coordinates inside the texture. A 32x32 map at (100, 50)
                        // sampled at (110, 60) gives pixel (10, 10).
                        Vector2 v2Pixel = new Vector2(_p.X - _xEntry.Value.X, _p.Y - _xEntry.Value.Y);
                        Color[] aCol = new Color[1];
                        // Copies one texel from mip level 0 into the one-element array.
                        _xEntry.Key.GetData(0, new Rectangle?(new Rectangle((int)v2Pixel.X, (int)v2Pixel.Y, 1, 1)), aCol, 0, 1);
                        // The loop does not stop at the first match, so where maps overlap, the
                        // color from the one enumerated last is returned.
                        cColor = aCol[0];
                    }
                }

                return cColor;
            }
        }
        /// <summary>
        /// Created by its initializer, so GetPoint can be called on a level with no surface maps
        /// and then returns Transparent.
        /// </summary>
        public EnvironmentSurfaceMap xSurfaceMap = new EnvironmentSurfaceMap();
        #endregion
        #endregion
    }
}
