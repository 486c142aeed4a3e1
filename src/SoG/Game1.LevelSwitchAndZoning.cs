/*
 * Moves the game from one level to another as a staged state machine held in
 * xLevelMaster.xZoningHelper.iZoningStateProgress. _Level_PrepareSwitch records the target
 * blueprint, starts a fade to black, tells remote players on a server, and sets stage 1. Each call
 * of _Level_UpdateZoning advances the stage when its condition holds: once the fade reaches its
 * black pause it calls _Level_BeginLoadThread, which runs _UnloadLevel on the old level and then
 * loads the new one on a thread named "LevelLoad". Servers and clients then trade TransitionState
 * progress bytes until everyone is done. _Level_FinalizeZoning resumes the fade, resets players
 * and camera, and returns the stage to 0.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Threading;
using SpellAssets;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Handlers added to OnLevelUnloadEvent run late in _UnloadLevel, after entities,
        /// collisions, effects and the renderer are cleared but before the ID pools reset, and
        /// while bUnloadingLevel is still true.
        /// </summary>
        public delegate void GenericEmptyEvent();
        public event GenericEmptyEvent OnLevelUnloadEvent;

        /// <summary>
        /// Called from _Level_BeginLoadThread only when a level is marked loaded. bUnloadingLevel
        /// is true for the whole teardown, including subscriber callbacks, and is cleared only as
        /// the final step.
        /// </summary>
        public void _UnloadLevel()
        {
            //binarytime    160326
            xLevelMaster.bUnloadingLevel = true;

            xStateMaster.xGameOverControl.bDoNotTintNextGameOver = false;

            // OnLevelUnload runs before the NPC, enemy and item dictionaries are cleared, so its
            // work still sees the old level's contents.
            OnLevelUnload();
            xCutsceneMaster.OnRelease(); //binarytime    151226
            dixNPCList.Clear();
            dixEnemyList.Clear();
            dixItemList.Clear();
            dixLocalItemList.Clear();
            xEntityMaster.Unload();     //binarytime    150216counter
            xCollisionMaster.Clear();   //binarytime    150216counter
            xLevelMaster.denxNamedEntities.Clear();
            xLevelMaster.dsxNamedEntities.Clear();
            xLevelMaster.lxSceneTriggers.Clear();
            _EffectMaster_ClearEffects(true);

            PhaseBlockingRock_BackAndForth.lxSparksInCurrentLevel.Clear();
            SpellAssetLibrary.StopUnloadUntilZone = false;

            xRenderMaster.Unload();

            xLocalPlayer.xGUIStuff.bInsideHouse = false;

            xLocalPlayer.xEntity.lxBadgeIndicatorsToDestroyOnSpellCast.Clear();
            xLocalPlayer.xEntity.lxAssociatedBadgeIndicators.Clear();

            //binarytime    160326
            if (OnLevelUnloadEvent != null)
                OnLevelUnloadEvent();

            // The temporary connect guards belong to the server helper, so they are cleared only
            // in that role.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Clear();

            // The ID counters restart at zero, so NPCs, enemies, items, spell instances and
            // dynamic environments in the next level are numbered from 0 again.
            NPC.iIDPool = 0;
            Enemy.iIDPool = 0;
            Item.iIDPool = 0;
            ISpellInstance.iIDPool = 0;
            DynamicEnvironment.iIDPool = 0;
            // With bLevelLoaded false, the next _Level_BeginLoadThread skips the unload. It stays
            // false until stage 3 of _Level_UpdateZoning sees the load thread finish.
            xLevelMaster.bLevelLoaded = false;
            xLevelMaster.xCurrentLevel = null;

            xRenderMaster.fDesaturatePostProcess = 1;

            // Camera shake and bound and viewport overrides are dropped here, so none carry over
            // into the next level.
            xCamera.iCameraShake = 0;
            xCamera.EndBoundOverride();
            xCamera.EndViewportOverride();
            xCamera.bBeABanana = false;

            foreach (PlayerView xPlayer in dixPlayers.Values)
            {
                xPlayer.xEntity.ClearShieldLeniencyList();
            }

            //binarytime    200916
            xStateMaster.xGameOverControl.lsPreferredTips.Clear();


            // Pathfinding nodes belong to the old level and are emptied here so the next load
            // starts from an empty node list.
            xLevelMaster.xPathFinding.lxNodes.Clear();

            //binarytime    060817
            if (xStolenInput is ICanHazInput_ReleaseOnZone)
                xStolenInput = null;

            // Cleared last, so everything above, including the event handlers, runs with the
            // unloading flag set.
            xLevelMaster.bUnloadingLevel = false;   //binarytime    160326
        }

        /// <summary>
        /// When LevelBlueprint.BadSpawnInDemo is set, the requested entry point is replaced by 0
        /// and the flag is cleared, so only the first switch after it is set is affected. Both
        /// paths pass bySpecial 0 and fade time -1, which means the default fade.
        /// </summary>
        public void _Level_PrepareSwitchAuto(LevelBlueprint xBP, int iEntryPoint = 0, Level.ZoneEnum enSpecificEnum = Level.ZoneEnum.None)
        {
            if (LevelBlueprint.BadSpawnInDemo)
            {
                _Level_PrepareSwitch(xBP, 0, 0, -1, enSpecificEnum);
                LevelBlueprint.BadSpawnInDemo = false;
            }
            else
                _Level_PrepareSwitch(xBP, iEntryPoint, 0, -1, enSpecificEnum);
        }

        /// <summary>
        /// During replay playback this returns at once unless bReplaySafe is true, so no fade or
        /// load starts. Otherwise it resets the zoning helper, ends dialogue and menus, queues
        /// music, starts the fade and leaves the actual loading to _Level_UpdateZoning.
        /// </summary>
        public void _Level_PrepareSwitch(LevelBlueprint xBP, int iEntryPoint, byte bySpecial = 0, int iCustomFadeTime = -1, Level.ZoneEnum enSpecificEnum = Level.ZoneEnum.None, bool bReplaySafe = false)     //First thing that happens when a level load is requested.
        {
            if (xInput_Game.xPlayingReplay != null && !bReplaySafe)
            {
                //REPLAY: DISABLE ZONING
                return;
            }
            // The recording stores enSpecificEnum exactly as passed, which may be None. The entry
            // point is cast to a byte, so 256 is recorded as 0.
            if (xInput_Game.xRecordingReplay != null && !bReplaySafe)
                xInput_Game.xRecordingReplay.RecordZone(enSpecificEnum, (byte)iEntryPoint, bySpecial);

            xLevelMaster.xZoningHelper.bDisallowZoning = false;

            xLevelMaster.v2ForceLocalSpawnPosition = Vector2.Zero;

            // Both dialogue-ending calls are made, in this order, so no dialogue stays open across
            // the level change.
            if (xDialogueSystem.bInDialogue)
            {
                xDialogueSystem.EndDialogue();
                xDialogueSystem.EndDialogueFinal();
            }

            __LevelLoading_GetRandomStringTip();

            //binarytime    210816
            if (xBP.sDefaultMusic == "Stop")
                xSoundSystem.StopSong(true);
            else if (xBP.sDefaultMusic != "")
                xSoundSystem.QueueSong(xBP.sDefaultMusic);

            // Open in-game, shop and generic menus are closed so none survives into the new level.
            if (xInGameMenu.bInGameMenu)
                xInGameMenu.Exit();

            if (xShopMenu.bInMenu)  //binarytime    080516
                xShopMenu.ExitShop();

            //binarytime    080517
            if (xGenericMenu != null)
                xGenericMenu.OnTrueExit();

            // Every known player's load progress is reset to 0 here. The server's stage-4 check
            // then cannot pass until each player reports 100 again for this load.
            xLevelMaster.xZoningHelper.iInThreadLoadProgress = 0;
            xLevelMaster.xZoningHelper.iReportedLoadProgress = 0;
            xLevelMaster.xZoningHelper.ClearLoadReports();
            xLevelMaster.xZoningHelper.bySpecial = bySpecial;
            LevelMaster.PreLoadProgress = 0;
            foreach(PlayerView who in dixPlayers.Values)
                xLevelMaster.xZoningHelper.ReportLoadInPlayer(who.iConnectionIdentifier, 0);
            xLocalPlayer.xGUIStuff.iWaitingForPlayers = 0;
            xLevelMaster.xLevelToLoad = xBP;
            // A non-negative custom fade time wins and is also stored in FADETIMEOVERRIDE.
            // Otherwise the time is 15 in RogueLike mode unless the target zone is
            // RogueLike_NewFloor, and 25 in every other case. For example, RogueLike mode with a
            // normal zone and iCustomFadeTime -1 gives 15.
            int iFadeTime = iCustomFadeTime >= 0 ? iCustomFadeTime : (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike && xBP.enZone != Level.ZoneEnum.RogueLike_NewFloor ? 15 : 25);   //binarytime    200916
            if (iCustomFadeTime >= 0)
                LevelMaster.FADETIMEOVERRIDE = iCustomFadeTime;
            // The same ScreenFade object is both the renderer's current fade and the zoning
            // helper's handle. _Level_UpdateZoning puts it back on the renderer if something
            // replaced it, and _Level_FinalizeZoning resumes it.
            xRenderMaster.xCurrentScreenFade = xLevelMaster.xZoningHelper.xScreenFadeHandle = new ScreenFade(iFadeTime, true, true);
            // Stage 1 means the fade-out is running and loading has not yet begun.
            xLevelMaster.xZoningHelper.iZoningStateProgress = 1;

            //binarytime    160618
            if (xBP.enZone == Level.ZoneEnum.GhostShip_F0OpenSea)
                xRenderMaster.xCurrentScreenFade.bUseLoadingText = false;

            xLevelMaster.xZoningHelper.iEntryPoint = iEntryPoint;
            // Region preloading starts while the fade runs. During stage 1,
            // LevelMaster.PreLoadProgress multiplied by 50 and truncated becomes the local
            // in-thread progress.
            _LevelLoading_PreLoadAssets(xBP.enRegion);

            foreach (PlayerView who in dixPlayers.Values)
                who.xGUIStuff.iWaitingForPlayers = 0;

            //Send out zoning messages if necessary
            if (!xStateMaster.xGameOverControl.bGoingToRespawn && xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Only a server that is not handling a game-over respawn sends this, and never to
                // the local player. The layout is message type, zone as int, entry point as byte,
                // the special byte, then fade time as short. The zone falls back to the
                // blueprint's own zone when enSpecificEnum is None.
                foreach (PlayerView xPlayerLoop in dixPlayers.Values)
                {
                    if (xPlayerLoop != xLocalPlayer)
                    {
                        OutMessage xMessageSelf = _Network_CreateMessage();
                        Level.ZoneEnum enSendZone = enSpecificEnum;
                        if (enSendZone == Level.ZoneEnum.None)
                            enSendZone = xLevelMaster.xLevelToLoad.enZone;

                        xMessageSelf.Write(NetworkMessage.MessageTypes.General_SwitchingLevel);
                        xMessageSelf.Write((int)enSendZone);
                        xMessageSelf.Write((byte)iEntryPoint);
                        xMessageSelf.Write(bySpecial);
                        xMessageSelf.Write((short)iFadeTime);
                        _Network_SendMessage(xMessageSelf, xPlayerLoop);
                    }
                }
            }
        }

        /// <summary>
        /// Stage 1 waits for the black pause and starts loading. Stage 2 is a client waiting for
        /// AllSynched. Stage 3 waits for the load thread. Stage 4 is a server waiting for every
        /// player to reach 100. After the stage branch, local progress gains are reported to peers.
        /// </summary>
        public void _Level_UpdateZoning()
        {
            if (xRenderMaster.xCurrentScreenFade != xLevelMaster.xZoningHelper.xScreenFadeHandle)
                xRenderMaster.xCurrentScreenFade = xLevelMaster.xZoningHelper.xScreenFadeHandle;

            // This is computed before the stage branch, so a change from stage 1 to 3 in this same
            // call still allows a progress report at the end.
            bool bClientReportAllowed = xLevelMaster.xZoningHelper.iZoningStateProgress == 1 || xLevelMaster.xZoningHelper.iZoningStateProgress == 3;

            if (xLevelMaster.xZoningHelper.iZoningStateProgress == 1)
            {
                //iZoningStateProgress (1) => fadeout in progress; on complete of fade: start the threaded loading process and set iZoningStateProgress = 3.
                if (xLevelMaster.xZoningHelper.xScreenFadeHandle.enState == ScreenFade.FadeState.BlackPause && !xLevelMaster.bInContentLoad && !xLevelMaster.bInPreContentLoad)
                {
                    // Level sounds are unloaded only once the screen is black and no content load
                    // or preload is running, just before the load thread starts.
                    xSoundSystem.UnloadLevelSounds();
                    xLevelMaster.xZoningHelper.iZoningStateProgress = 3; //Gotta do this first, because this command initiates a threaded load
                    _Level_BeginLoadThread();
                }
                else
                    xLevelMaster.xZoningHelper.iInThreadLoadProgress = (int)(LevelMaster.PreLoadProgress * 50);
            }
            else if (xLevelMaster.xZoningHelper.iZoningStateProgress == 2)      //Other people's progress
            {
                // Stage 2 is reached only by a client that is neither in game nor in the lobby.
                // Once everyone is synched, it sends PlayerConnect, marks itself initialized and
                // finalizes.
                if (xNetworkInfo.xClientHelper.AllSynched())    //Everyone's done loading
                {
                    byte byNextStep = NetworkMessage.MessageTypes.PlayerConnect;
                    OutMessage xZoningProgress = _Network_CreateMessage();
                    xZoningProgress.Write(byNextStep);
                    _Network_SendMessage(xZoningProgress);
                    xLocalPlayer.bInitializedToServer = true;
                    _Level_FinalizeZoning();
                }
            }
            else if (xLevelMaster.xZoningHelper.iZoningStateProgress == 3)    //Local progress
            {
                // The thread name must match the one given in _Level_BeginLoadThread, or this
                // stage never ends.
                if (xThreadManager.IsThreadFinished("LevelLoad"))
                {
                    // Game-over respawn handling runs before the role-specific steps, on every
                    // role.
                    if (xStateMaster.xGameOverControl.bGoingToRespawn)    //Game Over related stuff
                        _GameOver_OnRespawn();

                    // A server moves to stage 4 and records its own progress as 100. A role that
                    // is neither server nor client finalizes at once, with no waiting.
                    if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xLocalPlayer.bInitializedToServer = true;
                        if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            xLevelMaster.xZoningHelper.iZoningStateProgress = 4;
                            xLevelMaster.xZoningHelper.iReportedLoadProgress = 100;
                            xLevelMaster.xZoningHelper.ReportLoadInPlayer(xLocalPlayer.iConnectionIdentifier, xLevelMaster.xZoningHelper.iReportedLoadProgress);


                            foreach (PlayerView xPlayerLoop in dixPlayers.Values)
                            {
                                if (xPlayerLoop != xLocalPlayer)
                                {
                                    byte byNextStepMessage = NetworkMessage.MessageTypes.TransitionState;
                                    OutMessage xZoningProgress = _Network_CreateMessage();
                                    xZoningProgress.Write(byNextStepMessage);
                                    // TransitionState with sub-byte 0 carries the sender's
                                    // connection identifier and a progress byte, here 100, sent to
                                    // each remote player.
                                    xZoningProgress.Write((byte)0);
                                    xZoningProgress.Write(xLocalPlayer.iConnectionIdentifier);
                                    xZoningProgress.Write((byte)xLevelMaster.xZoningHelper.iReportedLoadProgress);
                                    _Network_SendMessage(xZoningProgress, xPlayerLoop);
                                }

                            }
                        }
                        else
                        {
                            _Level_FinalizeZoning();
                        }
                    }
                    else
                    {
                        // A client in game or in the lobby moves to stage 4 and notifies the
                        // server with a TransitionState message. Any other client moves to stage 2
                        // and waits for AllSynched.
                        if (xStateMaster.enGameState == StateMaster.GameStates.InGame || xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.Lobby)
                        {
                            xLevelMaster.xZoningHelper.iZoningStateProgress = 4;
                            xLocalPlayer.bInitializedToServer = true;

                            byte byNextStepMessage = NetworkMessage.MessageTypes.TransitionState;
                            OutMessage xZoningProgress = _Network_CreateMessage();
                            xZoningProgress.Write(byNextStepMessage);
                            xZoningProgress.Write(0);
                            _Network_SendMessage(xZoningProgress);
                        }
                        else
                            xLevelMaster.xZoningHelper.iZoningStateProgress = 2;
                    }

                    // Set after the thread finishes on every role, so the next
                    // _Level_BeginLoadThread unloads this level first.
                    xLevelMaster.bLevelLoaded = true;
                }
            }
            else if (xLevelMaster.xZoningHelper.iZoningStateProgress == 4)
            {
                // Stage 4 does nothing in this method on a client.
                if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    bool bAllOutOfLoad = true;
                    foreach (PlayerView who in dixPlayers.Values)
                    {
                        // Any player below 100, including the local player whose 100 was recorded
                        // in stage 3, stops the scan and keeps the server waiting.
                        if (xLevelMaster.xZoningHelper.GetLoadInPlayer(who.iConnectionIdentifier) < 100)
                        {
                            bAllOutOfLoad = false;
                            break;
                        }
                    }

                    if (bAllOutOfLoad)
                    {
                        // The server finalizes locally before sending each remote player
                        // TransitionState with sub-byte 1.
                        _Level_FinalizeZoning();

                        foreach (PlayerView xPlayerLoop in dixPlayers.Values)
                        {
                            if (xPlayerLoop != xLocalPlayer)
                            {
                                byte byNextStepMessage = NetworkMessage.MessageTypes.TransitionState;
                                OutMessage xZoningProgress = _Network_CreateMessage();
                                xZoningProgress.Write(byNextStepMessage);
                                xZoningProgress.Write((byte)1);
                                _Network_SendMessage(xZoningProgress, xPlayerLoop);
                            }
                        }
                    }
                }
            }
            
            // A report is made only in stage 1 or 3, counted at the start of the call, and only
            // when progress rose. For example, in-thread 30 against reported 25 reports 30, and a
            // later 30 reports nothing. A client sends sub-byte 1 with the progress byte; a server
            // sends sub-byte 0 with its identifier to each remote player.
            if(bClientReportAllowed && xLevelMaster.xZoningHelper.iInThreadLoadProgress > xLevelMaster.xZoningHelper.iReportedLoadProgress)
            {                           
                xLevelMaster.xZoningHelper.iReportedLoadProgress = xLevelMaster.xZoningHelper.iInThreadLoadProgress;
                xLevelMaster.xZoningHelper.ReportLoadInPlayer(xLocalPlayer.iConnectionIdentifier, xLevelMaster.xZoningHelper.iReportedLoadProgress);
                if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    byte byProgress = NetworkMessage.MessageTypes.TransitionState;
                    OutMessage xMessageLoadProgress = _Network_CreateMessage();
                    xMessageLoadProgress.Write(byProgress);
                    xMessageLoadProgress.Write((byte)1);
                    xMessageLoadProgress.Write((byte)xLevelMaster.xZoningHelper.iReportedLoadProgress);
                    _Network_SendMessage(xMessageLoadProgress);
                }
                else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    foreach (PlayerView xPlayerLoop in dixPlayers.Values)
                    {
                        if (xPlayerLoop != xLocalPlayer)
                        {
                            byte byNextStepMessage = NetworkMessage.MessageTypes.TransitionState;
                            OutMessage xMessageLoadProgress = _Network_CreateMessage();
                            xMessageLoadProgress.Write(byNextStepMessage);
                            xMessageLoadProgress.Write((byte)0);
                            xMessageLoadProgress.Write(xLocalPlayer.iConnectionIdentifier);
                            xMessageLoadProgress.Write((byte)xLevelMaster.xZoningHelper.iReportedLoadProgress);
                            _Network_SendMessage(xMessageLoadProgress, xPlayerLoop);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called once the needed players are ready. It resumes the fade, empties buffered network
        /// messages, resets each player's animation, shield input and surface, runs any queued
        /// cutscene, resets the camera, autosaves, registers render components, and lastly sets the
        /// stage to 0.
        /// </summary>
        public void _Level_FinalizeZoning()
        {
            //binarytime    100521140137
            if (CAS.LocalPlayer.xGUIStuff.iNewEquipmentCounter > 0)
                CAS.LocalPlayer.xGUIStuff.iNewEquipmentCounter = 270;

            // The fade has been held at its black pause throughout loading; resuming it lets the
            // screen fade back in.
            xLevelMaster.xZoningHelper.xScreenFadeHandle.Resume();

            // When bStopWatchTimed is set, the leftover frame update time is reset to zero.
            if (bStopWatchTimed)
                remainingFrameUpdateTime = new TimeSpan(0);

            xGameSessionData.enOverrideRespawn = Level.ZoneEnum.None;
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // Removing index i and then decrementing i makes every pass remove element 0 until
                // the buffer is empty. The server branch below empties it the same way.
                for (int i = 0; i < xNetworkInfo.lxMessageBuffer.Count; i++)
                {
                    xNetworkInfo.lxMessageBuffer.RemoveAt(i--);
                }
                
                byte byNextStepMessage = NetworkMessage.MessageTypes.TransitionState;
                OutMessage xZoningProgress = _Network_CreateMessage();
                xZoningProgress.Write(byNextStepMessage);
                // A client tells the server it has finalized with TransitionState step 2.
                xZoningProgress.Write(2);
                _Network_SendMessage(xZoningProgress);
            }
            else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                for (int i = 0; i < xNetworkInfo.lxMessageBuffer.Count; i++)
                    xNetworkInfo.lxMessageBuffer.RemoveAt(i--);
            }

            foreach (PlayerView who in dixPlayers.Values)
            {
                who.xEntity.xRenderComponent.SwitchAnimation(who.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
                who.xInputHelper.Shield.Released();
                who.xEntity.enCurrentSurface = PlayerEntity.EnvironmentSurface.Normal;
            }

            xLevelMaster.xLevelToLoad = null;
            // A cutscene queued on the zoning helper is loaded once and then cleared, so it does
            // not play again on later loads.
            if (xLevelMaster.xZoningHelper.xCutsceneOnLoad != null)
            {
                xCutsceneMaster.LoadCutscene(xLevelMaster.xZoningHelper.xCutsceneOnLoad);
                xLevelMaster.xZoningHelper.xCutsceneOnLoad = null;
            }

            //binarytime    310516
            xLocalPlayer.xInputHelper.RecheckAll();

            // The don't-reset flag covers a single zoning. When it skips the reset it is cleared,
            // so the next zoning resets the adjustment again.
            if (!xCamera.bDontResetAdjustmentOnZoning)
                xCamera.SetAdjustment(Vector2.Zero, true, 2);
            else
                xCamera.bDontResetAdjustmentOnZoning = false;
            xCamera.Update();
            // Persistent spells are refreshed on servers and offline, and on a client only after
            // its first finalize. bFinalizedFirstSpawn is set further down, so a client's first
            // zoning skips this.
            if(xLocalPlayer.bFinalizedFirstSpawn || CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                xEntityMaster.RefreshPersistantSpells();
            _Saving_DoTheAutoSaveBoom();

            // The counter is raised to 330 only when a notice is pending and the counter is below
            // 330. For example, 270 becomes 330, and 400 stays 400.
            if (xLocalPlayer.xGUIStuff.iNewEquipmentEquippedNotice != 0 && xLocalPlayer.xGUIStuff.iNewEquipmentCounter < 330)
                xLocalPlayer.xGUIStuff.iNewEquipmentCounter = 330;

            xLocalPlayer.xGUIStuff.OnZoneComplete();

            // The player's render component is added to the sorted layer only if it is not already
            // there, so repeated zonings do not register it twice. The HUD is registered every
            // time.
            if (!xRenderMaster.CheckForRendercomponent(xLocalPlayer.xEntity.xRenderComponent, RenderMaster.SubRenderLayer.Sorted))
                xRenderMaster.RegisterSortedRenderComponent(xLocalPlayer.xEntity.xRenderComponent);     //binarytime    050517
            xRenderMaster.RegisterGUIRenderComponent(xHUD);

            xLocalPlayer.bFinalizedFirstSpawn = true;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)   //On key level loads, everyone else is forced to respawn with the spawner! This sends HP numbers.
            {
                foreach (PlayerView xPlayerLoop in dixPlayers.Values)
                {
                    if (xPlayerLoop != xLocalPlayer)
                    {
                        OutMessage xMessage = _Network_CreateMessage();
                        // For each remote player, the server sends this header, a byte of 116, and
                        // that player's HP cast to ushort on the PlayerStuff_7 channel.
                        xMessage.Write(NetworkHelperInterface.CUTSCENEIMMUNE);
                        xMessage.Write((byte)116);
                        xMessage.Write((ushort)xPlayerLoop.xEntity.xBaseStats.iHP);
                        _Network_SendMessage(xMessage, xPlayerLoop, SequenceChannel.PlayerStuff_7);
                    }
                }
            }

            // Stage 0 is set last, so _Level_UpdateZoning stays idle until the next
            // _Level_PrepareSwitch sets stage 1.
            xLevelMaster.xZoningHelper.iZoningStateProgress = 0;
        }

        /// <summary>
        /// Runs on the caller's thread after stage 3 is set. If a level is loaded, it unloads it,
        /// resets each player's input and re-registers their colliders, then starts the loader
        /// thread.
        /// </summary>
        public void _Level_BeginLoadThread()
        {
            if (xLevelMaster.bLevelLoaded)//binarytime    120716
            {
                _UnloadLevel();
                foreach (PlayerView who in dixPlayers.Values)
                {
                    who.xEntity.xInput.Reset();
                    // The unload emptied the collision master; the players stay, so their
                    // movement and hit colliders join the next level again.
                    who.xEntity.xCollisionComponent.RegisterMovementColliders();
                    foreach (Collider xHitbox in who.xEntity.xCollisionComponent.lxHitboxColliders)
                        xCollisionMaster.RegisterHitboxCollider(xHitbox, Collider.ColliderLayers.Players);
                }
            }
            // "LevelLoad" is the name that stage 3 of _Level_UpdateZoning polls to learn when the
            // load is done.
            Thread xLevelLoader = xThreadManager.CreateNewThread("LevelLoad", __Level_BeginLoadThread);
            xLevelLoader.Start();
        }

        /// <summary>
        /// Body of the loader thread. On a server or offline, client creation in
        /// DynamicEnvironmentCodex is switched off during _Level_Load and on again afterwards. A
        /// client passes true as the second argument to _Level_Load only when it is neither in game
        /// nor in the lobby.
        /// </summary>
        public void __Level_BeginLoadThread()
        {
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                DynamicEnvironmentCodex.bClientCreationEnabled = false;
                _Level_Load(xLevelMaster.xLevelToLoad);
                DynamicEnvironmentCodex.bClientCreationEnabled = true;
                return;
            }

            if (xStateMaster.enGameState == StateMaster.GameStates.InGame || xGlobalData.xMainMenuData.enMenuLevel == GlobalData.MainMenu.MenuLevel.Lobby)
                _Level_Load(xLevelMaster.xLevelToLoad);
            else
                _Level_Load(xLevelMaster.xLevelToLoad, true);
        }
    }
}
