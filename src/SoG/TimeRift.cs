/*
 * Runs a time rift that moves players between two copies of a level, kept 10000 units apart on the
 * Y axis, and switches colliders, menu art, music and the screen transition to match. Update draws
 * sparkles and the post-trigger particle burst, then decides each frame whether the rift fires. In
 * local mode only the local player must stand on it; otherwise every living player must gather
 * before a non-client fires it for all. Firing runs Trigger on this machine, while instruction 0
 * or an advanced message carrying a player number makes other machines repeat the move. While the
 * group is incomplete, SetNewShowman drives the waiting-for-players counter on one chosen player's
 * GUI.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class TimeRift : DynamicEnvironment
    {
        /// <summary>
        /// Frame counter used only to pace the ground sparkles, one every 16 frames.
        /// </summary>
        private int iCounter;

        /// <summary>
        /// Light effect created in SetInfo; it shares the rift's transform and is drawn at alpha
        /// 0.6 on the unregistered layer.
        /// </summary>
        public SortedAnimated xLightEffect;

        /// <summary>
        /// Ground effect from SetInfo; while its alpha is above zero, Update keeps spawning
        /// sparkles around the rift.
        /// </summary>
        public SortedAnimated xGroundEffect;

        /// <summary>
        /// In local mode Update recomputes this every frame from the local player's state. In group
        /// mode it is set once everyone has gathered, and it is cleared right after Trigger runs on
        /// the next frame.
        /// </summary>
        public bool bTriggered;

        private int iZoneCounter;

        private bool bClosing;

        private int iCloseCounter;

        /// <summary>
        /// When false, Update still plays its visual effects but skips all trigger checks.
        /// </summary>
        public bool bActive = true;

        public string sID = "";

        /// <summary>
        /// -1 selects the default flip of plus or minus 10000 on Y. Any other value is added to Y
        /// as is, so every move goes in that one direction and Trigger never enters past mode.
        /// </summary>
        public int iOverrideDestination = -1;

        public List<StaticRenderComponent> lxLightMasters = new List<StaticRenderComponent>();

        /// <summary>
        /// Frames since the last Trigger for the particle burst. 0 means no burst; Trigger sets it
        /// to 1, and Update resets it to 0 once it reaches 53.
        /// </summary>
        private int iShineCounter;

        public List<int> liSpawnedLights = new List<int>();

        /// <summary>
        /// Optional callback that Trigger invokes after loading the cutscene and before any player
        /// is moved.
        /// </summary>
        public Utility.BaseFunction delOnTimeSwitch;

        /// <summary>
        /// Bit mask of collider layers. A value of 0 or less disables the check; otherwise a player
        /// counts only when its current collider layer shares a bit with the mask.
        /// </summary>
        public int iColliderLayer;


        /// <summary>
        /// Per-player mode: the rift fires for the local player alone and announces that player
        /// through an advanced message instead of instruction 0.
        /// </summary>
        public bool bLocal;

        /// <summary>
        /// Player whose GUI currently shows the waiting-for-players count, or null when no player
        /// does.
        /// </summary>
        public PlayerView xCurrentShowMan;


        /// <summary>
        /// Moves the waiting-for-players display to xView with iNumber players gathered. Switching
        /// to a different view zeroes the old view's count, plays a pop and restarts the new view's
        /// display from 0. Passing the same view only refreshes the count, and passing null leaves
        /// no showman.
        /// </summary>
        public void SetNewShowman(PlayerView xView, int iNumber)
        {
            if (xCurrentShowMan != xView)
            {
                if (xCurrentShowMan != null)
                {
                    xCurrentShowMan.xGUIStuff.iWaitingForPlayers = 0;
                }
                xCurrentShowMan = xView;
                if (xCurrentShowMan != null)
                {
                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("InterfacePop_01");
                    xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
                    xCurrentShowMan.xGUIStuff.iWaitingForPlayersDisplay = 0;
                }
            }
            else if (xCurrentShowMan != null)
            {
                xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
            }
        }


        /// <summary>
        /// Stores the ID, spawns the ground and light effects bound to this rift's transform so
        /// they follow it, and starts the ambient loop at its position. A negative fVirtualHeight,
        /// including the default -1, keeps the ground effect below sorted objects; 0 or more puts
        /// it in the sorted layer at that height.
        /// </summary>
        public void SetInfo(string sID, float fVirtualHeight = -1)
        {
            this.sID = sID;

            RenderMaster.SubRenderLayer xLayer = RenderMaster.SubRenderLayer.BelowSorted;
            if (fVirtualHeight >= 0) {
                xLayer = RenderMaster.SubRenderLayer.Sorted;
            }

            xGroundEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Ice, xLayer, Level.WorldRegion.NotLoaded));
            xGroundEffect.xRenderComponent.xTransform = xTransform;
            xGroundEffect.xRenderComponent.fVirtualHeight = fVirtualHeight;

            xLightEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_TimeRiftLight, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xLightEffect.xRenderComponent.xTransform = xTransform;
            xLightEffect.xRenderComponent.fAlpha = 0.6f;

            Program.game.xSoundSystem.PlayCue("Timerift_Ambient", xTransform);
        }

        /// <summary>
        /// Instruction 0 runs Trigger, and 1 marks the rift as closing. Any value of 10 or more
        /// moves player number (value minus 10) to the other time, so 12 moves player 2. Other
        /// values do nothing.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                Trigger();
                return;
            }
            if (p_af[0] == 1)
            {
                bClosing = true;
                return;
            }

            if (p_af[0] >= 10)
            {
                byte byPlayerNum = (byte)(p_af[0] - 10);
                PlayerView xPV = Program.game._Player_GetPlayerViewByNumber(byPlayerNum, true);
                if (iOverrideDestination == -1)
                {
                    // Same flip as in Trigger, except that a player at exactly Y 10000 falls into
                    // the else branch and moves down.
                    if (xPV.xEntity.xTransform.v2Pos.Y < 10000)
                    {
                        xPV.xEntity.xTransform.SetBoth(xPV.xEntity.xTransform.v2Pos + new Vector2(0, 10000));
                    }
                    else
                    {
                        xPV.xEntity.xTransform.SetBoth(xPV.xEntity.xTransform.v2Pos - new Vector2(0, 10000));
                    }
                }
                else
                {
                    xPV.xEntity.xTransform.SetBoth(new Vector2(xPV.xEntity.xTransform.v2Pos.X, xPV.xEntity.xTransform.v2Pos.Y + iOverrideDestination));
                }
            }
        }

        /// <summary>
        /// Replays on this machine the jump of the player whose number a local-mode rift sent. It
        /// leaves a ghost image at the old spot, moves the entity, fades it in from white over 15
        /// frames, clears its input and sets its server input ignore counter to 20. Numbers 4 and
        /// above are ignored.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byPlayerNum = msg.ReadByte();
            if (byPlayerNum < 4)
            {
                PlayerView xPV = Program.game._Player_GetPlayerViewByNumber(byPlayerNum, true);
                Program.game._EffectMaster_AddEffect(new VFX_PlayerGhostImage(xPV));
                if (iOverrideDestination == -1)
                {
                    if (xPV.xEntity.xTransform.v2Pos.Y < 10000)
                    {
                        xPV.xEntity.xTransform.SetBoth(xPV.xEntity.xTransform.v2Pos + new Vector2(0, 10000));
                    }
                    else
                    {
                        xPV.xEntity.xTransform.SetBoth(xPV.xEntity.xTransform.v2Pos - new Vector2(0, 10000));
                    }
                }
                else
                {
                    xPV.xEntity.xTransform.SetBoth(new Vector2(xPV.xEntity.xTransform.v2Pos.X, xPV.xEntity.xTransform.v2Pos.Y + iOverrideDestination));
                }
                Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xPV.xEntity.xRenderComponent, 15), true);
                xPV.xEntity.xInput.Reset();
                xPV.xEntity.iServerIgnoreInput = 20;
            }
        }

        /// <summary>
        /// Marks the rift as closing here and sends instruction 1, so OnNetworkInstruction sets the
        /// same flag on other machines.
        /// </summary>
        public void Close()
        {
            bClosing = true;
            SendNetworkInstruction(1);
        }


        public override void Update()
        {
            // On every 16th frame, while the ground effect is visible, one small blue or brown
            // sparkle appears at a random spot. The 25 by 12 rectangle shifted by (-12, -6)
            // centres it on the rift, giving X offsets of about -12 to 13 and Y offsets of -6 to
            // 6.
            if (iCounter % 16 == 0 && xGroundEffect.xRenderComponent.fAlpha > 0)
            {
                Vector2 v2Offset = Utility.RandomizePositionInsideRectangle(new Rectangle(0, 0, 25, 12), CAS.RandomInVisual);
                SortedAnimated xSparkle = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + v2Offset + new Vector2(-12, -6),
                    (CAS.RandomInVisual.Next(2) == 0) ? SortedAnimated.SortedAnimatedEffects.ChargeEffect_Blue_Small : SortedAnimated.SortedAnimatedEffects.ChargeEffect_Brown_Small, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // The sparkle copies the rift's virtual height so it is drawn at the same height.
                xSparkle.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
            }
            iCounter++;

            // Post-trigger burst. The counter climbs by one each frame from 1, and every 4th frame
            // spawns counter / 6 particles from 25 units above the rift: frame 4 spawns none,
            // frame 8 one and frame 52 eight.
            if (iShineCounter > 0)
            {
                iShineCounter++;

                Vector2 v2ShineOrigin = xTransform.v2Pos + new Vector2(0, -25);
                // Particle scale ramps as counter / 15 * 0.7 and is capped at 0.7 from frame 15
                // on; at frame 8 it is about 0.37.
                float fAlpha = (iShineCounter / 15f) * 0.7f;
                if (fAlpha > 0.7f)
                {
                    fAlpha = 0.7f;
                }

                if (iShineCounter % 4==0)
                {
                    for (int i = 0; i < iShineCounter / 6; i++)
                    {
                        Vector2 v2Base = Utility.RandomizeVector2Direction(Program.game.randomInVisual);
                        SortedAnimated.SortedAnimatedEffects xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_RiftSpawnParticles;
                        // Each particle starts 35 units from the origin, on the side opposite a
                        // random direction, and moves along that direction at 0.8 per step, toward
                        // the origin.
                        _Effect_MovingAnimated xFX = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2ShineOrigin - v2Base * 35, xEffect,
                            v2Base * 0.8f, 40, 6, 1, RenderMaster.SubRenderLayer.Unregistered));
                        xFX.fScaleMod = 0.975f;
                        xFX.xRenderComponent.fScale = fAlpha;
                    }
                }

                // At 53 the burst ends; the last spawn happened at frame 52.
                if (iShineCounter >= 53)
                {
                    iShineCounter = 0;
                }
            }

            // The effects above keep running during cutscenes and while the rift is inactive; the
            // trigger logic below does not.
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }
            if (!bActive)
            {
                return;
            }

            // In local mode the rift fires for the local player alone as soon as that player is
            // alive, initialised to the server, within reach and on a matching collider layer.
            if (bLocal)
            {

                PlayerView xView = CAS.LocalPlayer;

                bTriggered = true;
                // Reach is 10 plus 2 per entry in dixPlayers: 12 units for a lone player and 18
                // with four players.
                if (   xView.xViewStats.bIsDead
                    || !xView.bInitializedToServer
                    || Vector2.Distance(xView.xEntity.xTransform.v2Pos, xTransform.v2Pos) > 10 + 2 * Program.game.dixPlayers.Count
                    || (iColliderLayer > 0 && ((iColliderLayer & xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) == 0)))
                {
                    bTriggered = false;
                }
            }

            if (!bTriggered)
            {
                if (!bLocal)
                {
                    // Group mode first checks whether any living, unlocked player on a matching
                    // layer is in reach; if none is, any current showman is cleared.
                    bool bPlayerCanReach = false;
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        if (!xView.xViewStats.bIsDead && !xView.xEntity.bInLockedState)
                        {
                            if (iColliderLayer <= 0 || (iColliderLayer & xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) != 0)
                            {
                                if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, xTransform.v2Pos) <= 10 + 2 * Program.game.dixPlayers.Count)
                                {
                                    bPlayerCanReach = true;
                                }
                            }
                        }
                    }
                    if (bPlayerCanReach)
                    {
                        // Check if Everyone alive is here
                        bool bSomeoneStrayed = false;
                        bool bLocalInvolved = false;
                        bool bCurrShowManInvolved = false;
                        PlayerView xCurShowMan = xCurrentShowMan;
                        PlayerView xLastInvolved = null;
                        int iInvolved = 0;

                        // The second pass counts every living player who is initialised, in reach
                        // and on a matching layer. Dead players are skipped so they never hold the
                        // group back, any other living player marks the group as strayed, and this
                        // pass ignores the locked state.
                        foreach (PlayerView xView in Program.game.dixPlayers.Values)
                        {
                            if (xView.xViewStats.bIsDead)
                            {
                                continue;
                            }
                            if (!xView.bInitializedToServer || Vector2.Distance(xView.xEntity.xTransform.v2Pos, xTransform.v2Pos) > 10 + 2 * Program.game.dixPlayers.Count
                                || (iColliderLayer > 0 && ((iColliderLayer & xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer) == 0)))
                            {
                                bSomeoneStrayed = true;
                                continue;
                            }
                            xLastInvolved = xView;
                            if (xView == Program.game.xLocalPlayer)
                            {
                                bLocalInvolved = true;
                            }
                            if (xView == xCurShowMan)
                            {
                                bCurrShowManInvolved = true;
                            }
                            iInvolved++;
                        }
                        // Only a non-client fires the group rift; a client falls through to update
                        // the waiting display even when everyone is present.
                        if (!bSomeoneStrayed && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            // Mark as triggering. Instruction 0 is sent once by the triggering branch next frame.
                            bTriggered = true;
                            return;
                        }
                        // The local player takes the display when involved. Otherwise the current
                        // showman keeps it while still involved, or it passes to the last involved
                        // player in enumeration order and the local count is zeroed.
                        if (bLocalInvolved)
                        {
                            SetNewShowman(Program.game.xLocalPlayer, iInvolved);
                        }
                        else if (!bCurrShowManInvolved)
                        {
                            if (xLastInvolved != null)
                            {
                                SetNewShowman(xLastInvolved, iInvolved);
                            }
                            Program.game.xLocalPlayer.xGUIStuff.iWaitingForPlayers = 0;
                        }
                        else if (xCurrentShowMan != null)
                        {
                            xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iInvolved;
                        }
                    }
                    else
                    {
                        if (xCurrentShowMan != null)
                        {
                            SetNewShowman(null, 0);
                        }
                    }
                }
            }
            else // Triggering
            {
                if (iZoneCounter == 0)
                {
                    // On firing, every player's waiting display and the showman are cleared first.
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        xView.xGUIStuff.iWaitingForPlayersDisplay = 0;
                    }
                    SetNewShowman(null, 0);

                    // Group firing happens on a non-client; per-player firing happens on any
                    // machine.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || bLocal)
                    {
                        if (!bLocal)
                        {
                            // The one-element array holds 0, which OnNetworkInstruction on other
                            // machines reads as a call to Trigger.
                            float[] afData = new float[1];

                            SendNetworkInstruction(afData);
                        }
                        else
                        {
                            // Per-player mode sends the local player's server number instead,
                            // which OnAdvancedNetworkMessage uses to move only that player on
                            // other machines.
                            OutMessage msg = CreateMessage();
                            msg.Write(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                            SendMessage(msg);
                        }
                        Trigger();
                        // Resetting the flag sets the rift back to watching for players; after a
                        // default flip the players stand 10000 units away from it.
                        bTriggered = false;
                    }
                }
            }
        }

        /// <summary>
        /// Performs the time switch on this machine. It plays the warp cue, picks a cutscene, runs
        /// delOnTimeSwitch and moves the players (only the local one in local mode). It then sets
        /// colliders, menu art, music and the screen transition from whether any move went into the
        /// upper copy, and restarts the particle burst.
        /// </summary>
        public void Trigger()
        {
            Program.game.xSoundSystem.PlayInterfaceCue("TimeWarpEffect_Standard");

            // Until the shared flag is set, the cutscene depends on the local player's side. Going
            // up from below Y 10000 plays the first scene, adds the "cs1" string flag and blocks
            // teleporting under the "timetime" reason. Going back plays the second scene, sets the
            // flag and lifts that block. While the flag is set, a trigger plays only a one-second
            // unskippable wait.
            if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Character_SharedCutsceneTriggered)) {
                if (CAS.LocalPlayer.xEntity.xTransform.v2Pos.Y < 10000) {
                    Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_FirstBack);
                    Program.game.xGameSessionData.hsActiveStringFlags.Add("cs1");
                    Program.game.xLevelMaster.AddTeleportDisableReason("timetime");
                }
                else {
                    Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_BackThroughPortal);
                    Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Character_SharedCutsceneTriggered);
                    Program.game.xLevelMaster.RemoveTeleportDisableReason("timetime");
                }
            }
            else {
                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._Delay_Unskippable1SecondWait);
            }

            if (delOnTimeSwitch != null) {
                delOnTimeSwitch();
            }

            bool bPastMode = false;

            foreach (PlayerView xPV in Program.game.dixPlayers.Values)
            {
                if (bLocal)
                {
                    if (xPV != CAS.LocalPlayer)
                    {
                        continue;
                    }
                }
                // Default flip: players below Y 10000 go up 10000 and players above come down,
                // while a player at exactly 10000 stays put. Only the local player's new partition
                // is entered.
                if (iOverrideDestination == -1)
                {
                    if (xPV.xEntity.xTransform.v2Pos.Y < 10000)
                    {
                        xPV.xEntity.xTransform.v2Pos.Y += 10000;
                        if (xPV == CAS.LocalPlayer)
                        {
                            // Every partition whose area contains the new position is entered and
                            // becomes the level bounds. The loop does not stop at a match, so with
                            // overlapping partitions the last one sets the bounds.
                            for (int i = 0; i < Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions.Count; i++)
                            {
                                if (Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i].recPhysicalArea.Contains(Utility.Vector2ToPoint(xPV.xEntity.xTransform.v2Pos)))
                                {
                                    Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i].recPhysicalArea;
                                    Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i]);
                                }
                            }
                        }
                        // A single upward move is enough to put the whole switch into past mode.
                        bPastMode = true;
                    }
                    else if (xPV.xEntity.xTransform.v2Pos.Y > 10000)
                    {
                        xPV.xEntity.xTransform.v2Pos.Y -= 10000;
                        if (xPV == CAS.LocalPlayer)
                        {
                            for (int i = 0; i < Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions.Count; i++)
                            {
                                if (Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i].recPhysicalArea.Contains(Utility.Vector2ToPoint(xPV.xEntity.xTransform.v2Pos)))
                                {
                                    Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i].recPhysicalArea;
                                    Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With an override, each moved player's Y is shifted by iOverrideDestination
                    // and past mode stays false.
                    xPV.xEntity.xTransform.SetBoth(new Vector2(xPV.xEntity.xTransform.v2Pos.X, xPV.xEntity.xTransform.v2Pos.Y + iOverrideDestination));
                    if (xPV == CAS.LocalPlayer)
                    {
                        for (int i = 0; i < Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions.Count; i++)
                        {
                            if (Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i].recPhysicalArea.Contains(Utility.Vector2ToPoint(xPV.xEntity.xTransform.v2Pos)))
                            {
                                Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i].recPhysicalArea;
                                Program.game._Level_EnterPartition(Program.game.xLevelMaster.xCurrentLevel.lxLevelPartitions[i]);
                            }
                        }
                    }
                }
            }
            // The time change bag, if present, swaps its colliders and is told the new mode.
            Bagmen.TaiMing_TimeChangeBag xBag = Program.game._EntityMaster_GetBagmanOfType<Bagmen.TaiMing_TimeChangeBag>();
            if (xBag != null)
            {
                xBag.ChangeColliders(bPastMode);
                xBag.TimeChanged(bPastMode);
            }

            // Both modes set the crossfade direction the same way, to 1 when the crossfade is at 0
            // or below and to -1 otherwise; only the menu background texture differs.
            if (bPastMode)
            {
                Program.game.xInGameMenu.txCharBackground = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/CharBackground/bg12_taiming_past");
                if (Program.game.xSoundSystem.fMixTrackCrossfade <= 0)
                {
                    Program.game.xSoundSystem.iMixTrackFadeDirection = 1;
                }
                else
                {
                    Program.game.xSoundSystem.iMixTrackFadeDirection = -1;
                }
                Program.game.xSoundSystem.AdjustMusicToSpecificVolumeMod(1, 0.005f);
            }
            else
            {
                Program.game.xInGameMenu.txCharBackground = CAS.RegionContent.Load<Texture2D>("GUI/InGameMenu/CharBackground/bg12_taiming_present");
                if (Program.game.xSoundSystem.fMixTrackCrossfade <= 0)
                {
                    Program.game.xSoundSystem.iMixTrackFadeDirection = 1;
                }
                else
                {
                    Program.game.xSoundSystem.iMixTrackFadeDirection = -1;
                }
                Program.game.xSoundSystem.AdjustMusicToSpecificVolumeMod(1, 0.005f);
            }

            // The transition gets rate 50 and blank 10, and its fourth argument is the same Y
            // shift used for the move: 10000 by default or iOverrideDestination.
            int iRate = 50;
            int iBlank = 10;
            if (iOverrideDestination == -1)
            {
                Program.game.xRenderMaster.xPlayfieldPassTransition = new RenderMaster.PixelationTransition_TimeChange(10, iRate, iBlank, 10000, 0);
            }
            else
            {
                Program.game.xRenderMaster.xPlayfieldPassTransition = new RenderMaster.PixelationTransition_TimeChange(10, iRate, iBlank, iOverrideDestination, 0);
            }

            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(-118, -156),
                    SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_RiftTravelLights, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // Restarts the particle burst, which Update plays over the next 52 frames.
            iShineCounter = 1;
            liSpawnedLights = new List<int> { 1, 2, 3, 4, 5 };
        }

        public override void OnDestroy() { }
    }
}
