/*
 * A portal tied to an owning player that leads to a chosen zone, drawn as an animated distortion
 * sprite, which pulls every player away once all of them stand on it. SetInfo must run after the
 * transform is positioned: it builds the interact circle there, closes the owner's other portals,
 * picks the sprite for the zone and registers it. Update opens the sprite and animates its
 * distortion. While the portal waits, it shows a chosen showman how many players are on it. When
 * every living, server-initialized player overlaps the circle, a non-client sets bTriggered and
 * broadcasts instruction 0. After triggering, player images rise and fade and the portal shrinks,
 * then a non-client raises a flag or switches zone. Close or instruction 1 makes the portal shrink
 * and destroy itself.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class TeleportField : DynamicEnvironment
    {
        #region StaticData

        #endregion

        #region InstanceData

        /// <summary>
        /// Used to find and close this owner's other portals. It is sent over the network by its
        /// connection identifier.
        /// </summary>
        public PlayerView xOwningPlayer;
        
        /// <summary>
        /// Counts Update calls outside the closing state. It drives the open delay (more than 23
        /// calls) and the 120- and 300-call distortion cycles.
        /// </summary>
        int iCounter;
        /// <summary>
        /// The portal sprite. Its scale and alpha are animated each Update: opening, shrinking
        /// after the snatch, or closing.
        /// </summary>
        public TeleportMosRC xDistortedRC;

        public Level.ZoneEnum enZone;
        /// <summary>When set, the fired portal raises this flag instead of switching zone.</summary>
        public FlagCodex.FlagID enRunFlagInsteadOfZoning = FlagCodex.FlagID.Null;
        /// <summary>
        /// Spawn point in the target zone used by the level switch. Portals created from network
        /// data always get 0.
        /// </summary>
        public int iSpawnPoint;
        public Collider colInteractCollider;
        /// <summary>
        /// One image per player, created when the portal triggers. After that they rise, narrow and
        /// fade each frame.
        /// </summary>
        public List<SnatchRenderComponent> lxSnatchedPlayerRC = new List<SnatchRenderComponent>();
        public bool bTriggered;
        /// <summary>
        /// Zero marks the first triggered frame, when the cutscene is loaded. It is incremented on
        /// every triggered frame.
        /// </summary>
        int iZoneCounter;
        /// <summary>
        /// A fake portal still opens and animates but never detects players or triggers.
        /// </summary>
        public bool bFake;
        /// <summary>
        /// Once set, Update only shrinks the sprite until the object is flagged for destruction.
        /// </summary>
        bool bClosing;
        int iCloseCounter;

        /// <summary>
        /// The player whose GUI shows how many players are on the portal while it waits for the
        /// rest.
        /// </summary>
        public PlayerView xCurrentShowMan;

        #endregion

        #region Constructor

        #endregion

        #region Static Methods


        #endregion

        #region Instance Methods

        /// <summary>
        /// Reads the owner's connection id as Int64 and then the zone as Int32, matching the write
        /// order below. The spawn point is not transmitted, so 0 is passed.
        /// </summary>
        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
            Program.game.dixPlayers.TryGetValue(msg.ReadInt64(), out xOwningPlayer);

            enZone = (Level.ZoneEnum)msg.ReadInt32();

            SetInfo(enZone, 0, xOwningPlayer);
        }

        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
            // The identifier must be the key of dixPlayers, because the reader looks the owner up
            // by it.
            om.Write(xOwningPlayer.iConnectionIdentifier);
            om.Write((int)enZone);
        }

        /// <summary>
        /// Handing the role to a different player clears the previous showman's count, plays a pop
        /// cue and resets the new showman's display counter to 0. Passing the same player only
        /// refreshes the count. Passing null clears the current showman without a sound.
        /// </summary>
        public void SetNewShowman(PlayerView xView, int iNumber)
        {
            if (this.xCurrentShowMan != xView)
            {
                if (this.xCurrentShowMan != null)
                    this.xCurrentShowMan.xGUIStuff.iWaitingForPlayers = 0;

                this.xCurrentShowMan = xView;

                if (this.xCurrentShowMan != null)
                {
                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("InterfacePop_01");
                    this.xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
                    this.xCurrentShowMan.xGUIStuff.iWaitingForPlayersDisplay = 0;
                }
            }
            else
            {
                if (this.xCurrentShowMan != null)
                    this.xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
            }
        }

        public void SetInfo(Level.ZoneEnum enZone, int iSpawnPoint, PlayerView xOwner)
        {
            bInstantiateInNetwork = true;

            xOwningPlayer = xOwner;

            // Radius grows with the player count, e.g. 3 players give 4 + 3 * 2 = 10. Vector2 is a
            // value type, so the collider is centred at the position held when SetInfo runs, and
            // the transform must be placed before this call.
            colInteractCollider = new SphereCollider(4 + CAS.NumberOfPlayers * 2, this.xTransform.v2Pos, 0.0f, this);
            // Only players on the owner's current collider layer can touch the circle.
            colInteractCollider.ibitLayers = xOwner.xEntity.xCollisionComponent.ibitCurrentColliderLayer;

            Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._BagTips_TeleportationPlate);

            // Each other portal with the same owner is closed, which also broadcasts instruction
            // 1, so an owner's older portals shrink away when a new one is set up.
            foreach (DynamicEnvironment de in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                if (de != this && de is TeleportField)
                {
                    TeleportField teleporter = de as TeleportField;
                    if (teleporter.xOwningPlayer == this.xOwningPlayer)
                        teleporter.Close();
                }
            }

            this.enZone = enZone;
            this.iSpawnPoint = iSpawnPoint;

            // These textures are static, so they load once and are then shared by every portal.
            if (TeleportMosRC.txRam == null)
                TeleportMosRC.txRam = Program.game.Content.Load<Texture2D>("Effects/Teleport Field/ram");

            if (TeleportMosRC.txStart == null)
                TeleportMosRC.txStart = Program.game.Content.Load<Texture2D>("Effects/Teleport Field/Start");

            if (TeleportMosRC.txRamStencil == null)
                TeleportMosRC.txRamStencil = Program.game.Content.Load<Texture2D>("Effects/Teleport Field/ram_stencil");

            if (TeleportMosRC.txStartStencil == null)
                TeleportMosRC.txStartStencil = Program.game.Content.Load<Texture2D>("Effects/Teleport Field/Start_stencil");

            // This default sprite is used for any zone not matched below.
            string str = "Effects/Teleport Field/evergrind_new";

            if (this.enZone == Level.ZoneEnum.EvergrindCity_Main)
                str = "Effects/Teleport Field/evergrind_new";
            else if (this.enZone == Level.ZoneEnum.HalloweenForestWest)
                str = "Effects/Teleport Field/pumpkin_new";
            else if (this.enZone == Level.ZoneEnum.FirstPillarMountainTop)
                str = "Effects/Teleport Field/pillar_new";
            else if (this.enZone == Level.ZoneEnum.WinterLand_Right)
                str = "Effects/Teleport Field/winterland";
            else if (this.enZone == Level.ZoneEnum.WinterLand_FaeVillage)
                str = "Effects/Teleport Field/santafae_new";
            else if (this.enZone == Level.ZoneEnum.FlyingTemple_OutsideEntrance)
                str = "Effects/Teleport Field/flyingfortress_new";
            else if (this.enZone == Level.ZoneEnum.FlyingTempleEntrance)
                str = "Effects/Teleport Field/ancienttemple_new";
            else if (this.enZone == Level.ZoneEnum.CollectorsHQ_MainHall)
                str = "Effects/Teleport Field/memoryroom_new";
            else if (this.enZone == Level.ZoneEnum.EvergrindArenaReception)
                str = "Effects/Teleport Field/arcadiaarena";
            else if (this.enZone == Level.ZoneEnum.MountBloom_TopRight)
                str = "Effects/Teleport Field/mountbloom";
            else if (this.enZone == Level.ZoneEnum.TimeTown_Map02)
                str = "Effects/Teleport Field/taiming";
            else if (this.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
                str = "Effects/Teleport Field/arcadiaarena";
            else if (this.enZone == Level.ZoneEnum.Desert_MidBot)
                str = "Effects/Teleport Field/desert";
            else if (this.enZone == Level.ZoneEnum.Desert_PortTown)
                str = "Effects/Teleport Field/port";
            else if (this.enZone == Level.ZoneEnum.GhostShip_F1InsideEntrance)
                str = "Effects/Teleport Field/lostship";
            else if (this.enZone == Level.ZoneEnum.PillarMountains_BonusPillarTopHalf)
                str = "Effects/Teleport Field/pillartop";

            // The zone sprite comes from the region content manager, while the shared textures
            // above come from the game's content manager.
            this.xDistortedRC = new TeleportMosRC(Program.game.xLevelMaster.contRegionContent.Load<Texture2D>(str),
                xTransform.v2Pos);

            // The portal starts as a thin, zero-height, fully transparent sprite that Update grows
            // open.
            this.xDistortedRC.v2Scale.X = .1f;
            this.xDistortedRC.v2Scale.Y = 0f;
            this.xDistortedRC.fAlpha = 0f;

            this.xDistortedRC.v2Offset = new Vector2(50f, 70f);

            Program.game.xRenderMaster.RegisterSortedRenderComponent(this.xDistortedRC);

            // In story mode, choosing either of two destinations preloads that destination's music
            // bank and assets ahead of the trip.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.Story)
            {
                if (enZone == Level.ZoneEnum.FirstPillarMountainTop)
                {
                    Program.game.xSoundSystem.LoadStandbyBank("PillarMountainMusic");
                    Program.game._LevelLoading_PrePreLoadAssets(Level.ZoneEnum.FirstPillarMountainTop, Level.WorldRegion.PillarMountains);
                }
                else if (enZone == Level.ZoneEnum.EvergrindCity_Main)
                {
                    Program.game.xSoundSystem.LoadStandbyBank("CityRegionMusic");
                    Program.game._LevelLoading_PrePreLoadAssets(Level.ZoneEnum.EvergrindCity_Main, Level.WorldRegion.EvergrindCity);
                }
            }
        }

        /// <summary>
        /// Value 0 repeats the local trigger on this side: it sets bTriggered and creates an image
        /// for every player. Value 1 starts closing. Other values are ignored.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                this.bTriggered = true;

                SnatchRenderComponent sRC;
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    sRC = new SnatchRenderComponent(xView.xEntity.xRenderComponent, new TransformComponent(xView.xEntity.xTransform.v2Pos));
                    this.lxSnatchedPlayerRC.Add(sRC);
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(sRC);
                }
            }
            else if (p_af[0] == 1)
            {
                this.bClosing = true;
            }
        }

        public void Close()
        {
            this.bClosing = true;
            // Broadcasting 1 makes the copies on other machines close as well.
            this.SendNetworkInstruction(1);
        }

        public override void Update()
        {
            // X shrinks by 0.1 per frame, so a fully open portal takes about ten frames before it
            // is flagged for destruction. The return skips the counters and player detection.
            if (bClosing)
            {
                if (this.xDistortedRC.v2Scale.X > 0)
                    this.xDistortedRC.v2Scale.X -= 0.1f;

                if (this.xDistortedRC.v2Scale.X <= 0)
                    this.bToBeDestroyed = true;

                return;
            }

            if (!this.bTriggered)
            {
                // Y grows by 0.05 per frame until it reaches 1, which takes about twenty frames.
                // After that, once iCounter is above 23, X grows from 0.1 by 0.1 per frame and is
                // clamped at 1.
                if (this.xDistortedRC.v2Scale.Y < 1f)
                    this.xDistortedRC.v2Scale.Y += .05f;
                else if (this.xDistortedRC.v2Scale.X < 1f && this.iCounter > 23)
                    this.xDistortedRC.v2Scale.X += .1f;

                if (this.xDistortedRC.v2Scale.X > 1f)
                    this.xDistortedRC.v2Scale.X = 1f;

                // Alpha rises by 0.1 per frame after the delay and stops once it reaches about
                // 0.9.
                if (this.iCounter > 23 && this.xDistortedRC.fAlpha < .9f)
                    this.xDistortedRC.fAlpha += 0.1f;
            }

            this.iCounter++;

            // Triangle wave: b rises from 0 to 1 over 60 calls and falls back over the next 60, so
            // the grade swings between 0.05 and 0.15. At iCounter 90, 90 % 120 is 90 (at least
            // 60), so b = 1 - 30/60 = 0.5 and the grade is 0.1.
            float b = this.iCounter % 60 / 60f;
            if (this.iCounter % 120 >= 60)
                b = 1.0f - (this.iCounter % 60 / 60f);

            this.xDistortedRC.fDistortGrade = (b * 0.1f) + 0.05f;

            // The offset turns a full circle every 300 calls with length 0.2. At iCounter 75, b is
            // 0.25, a quarter turn from (0, -1).
            b = this.iCounter % 300 / 300f;

            Vector2 v2 = new Vector2(0f, -1f);

            this.xDistortedRC.v2DistortOffset = Utility.RotateDirectionVector(v2, MathHelper.TwoPi * b) * .2f;

            if (bFake)
                return;

            if (!bTriggered)
            {
                bool bTrigger = false;

                // First pass: the portal reacts only if at least one living, unlocked player
                // overlaps the circle.
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    if (!xView.xViewStats.bIsDead && !xView.xEntity.bInLockedState
                        && Program.game.xCollisionMaster.TryCollision(colInteractCollider, xView.xEntity.xCollisionComponent.xMovementCollider))
                    {
                        bTrigger = true;
                    }
                }

                if (bTrigger)
                {
                    bool bAbort = false, bLocalPlayer = false, bCurrShowman = false;
                    PlayerView xShowman = this.xCurrentShowMan, xNewShowman = null;
                    int iPlayersOn = 0;

                    // Second pass: any player who is dead, not initialized to the server, or off
                    // the circle blocks travel. xNewShowman ends as the last player found on the
                    // circle.
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        if (xView.xViewStats.bIsDead || 
                            !xView.bInitializedToServer || 
                            !Program.game.xCollisionMaster.TryCollision(colInteractCollider, xView.xEntity.xCollisionComponent.xMovementCollider))
                        {
                            bAbort = true;
                        }
                        else
                        {
                            xNewShowman = xView;

                            if (xView == Program.game.xLocalPlayer)
                                bLocalPlayer = true;

                            if (xView == xShowman)
                                bCurrShowman = true;

                            iPlayersOn++;
                        }
                    }

                    // Only a non-client triggers. A client keeps tracking the showman until
                    // instruction 0 arrives from the server.
                    if (!bAbort && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        this.bTriggered = true;
                        this.SendNetworkInstruction(0);

                        SnatchRenderComponent sRC;
                        foreach (PlayerView xView in Program.game.dixPlayers.Values)
                        {
                            sRC = new SnatchRenderComponent(xView.xEntity.xRenderComponent, new TransformComponent(xView.xEntity.xTransform.v2Pos));
                            this.lxSnatchedPlayerRC.Add(sRC);
                            Program.game.xRenderMaster.RegisterSortedRenderComponent(sRC);
                        }
                    }
                    else
                    {
                        // The local player becomes showman when standing on the portal. Otherwise
                        // the current showman is kept while still on it, or the role passes to
                        // another player on it and the local count is cleared.
                        if (bLocalPlayer)
                            SetNewShowman(Program.game.xLocalPlayer, iPlayersOn);
                        else
                        {
                            if (!bCurrShowman)
                            {
                                if (xNewShowman != null)
                                    SetNewShowman(xNewShowman, iPlayersOn);

                                Program.game.xLocalPlayer.xGUIStuff.iWaitingForPlayers = 0;
                            }
                            else
                            {
                                if (xShowman != null)
                                    xShowman.xGUIStuff.iWaitingForPlayers = iPlayersOn;
                            }
                        }
                    }
                }
                else
                {
                    // When nobody stands on the portal, the showman's waiting display is cleared.
                    if (this.xCurrentShowMan != null)
                        SetNewShowman(null, 0);
                }
            }
            else
            {
                // The first triggered frame, reached locally or through instruction 0, sets a
                // string flag, resets every waiting display, clears the showman and loads the
                // teleport cutscene.
                if (iZoneCounter == 0)
                {
                    Program.game.xGameSessionData.hsActiveStringFlags.Add("JustTeled");
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        xView.xGUIStuff.iWaitingForPlayersDisplay = 0;
                    }
                    SetNewShowman(null, 0);
                    Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID.TeleportCut);
                }

                // Each frame an image rises by 30 virtual height and its offset Y grows by 0.25,
                // while its width and alpha each drop by 0.025.
                foreach (SnatchRenderComponent sRC in this.lxSnatchedPlayerRC)
                {
                    sRC.fVirtualHeight += 30;
                }

                iZoneCounter++;

                foreach (SnatchRenderComponent sRC in this.lxSnatchedPlayerRC)
                {
                    sRC.v2OffsetAdjustment.Y += 0.25f;
                }

                foreach (SnatchRenderComponent sRC in this.lxSnatchedPlayerRC)
                {
                    if (sRC.v2Scale.X > 0)
                        sRC.v2Scale.X -= 0.025f;
                }

                // Ensures the portal shrink step below runs at most once per frame, however many
                // images have already faded out.
                bool bSnatchCompleted = false;

                foreach (SnatchRenderComponent sRC in this.lxSnatchedPlayerRC)
                {
                    if (sRC.fAlpha > 0)
                        sRC.fAlpha -= 0.025f;
                    else
                    {
                        if (!bSnatchCompleted)
                        {
                            if (this.xDistortedRC.v2Scale.X > 0)
                                this.xDistortedRC.v2Scale.X -= .1f;
                            else
                            {
                                // Once the portal has shrunk away, only a non-client starts the
                                // zone switch. The shrink check keeps succeeding, but the switch's
                                // fade-out freezes the entities, so this branch runs once.
                                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && enRunFlagInsteadOfZoning != FlagCodex.FlagID.Null)
                                {
                                    // The flag path closes the portal instead of changing zone.
                                    Program.game._Trigger_HandleTriggerEvent(enRunFlagInsteadOfZoning);
                                    this.bClosing = true;
                                }
                                else if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                {
                                    // Switches to the blueprint for enZone at iSpawnPoint, then
                                    // resets every player's zoning offset.
                                    Program.game.
                                        _Level_PrepareSwitchAuto(LevelBlueprint.GetBlueprint(enZone),
                                            iSpawnPoint,
                                            Level.ZoneEnum.None);

                                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                                    {
                                        xView.xEntity.v2ZoningOffset = Vector2.Zero;
                                    }
                                }
                            }

                            bSnatchCompleted = true;
                        }
                    }
                }
            }
        }

        public override void OnDestroy()
        {
            
        }

        #endregion
    }
}
