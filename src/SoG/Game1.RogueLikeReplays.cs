using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        private RogueLikeMode.TreatsCurses[] aenReplay_SavedCurseTreatSlots;

        public void _RogueLike_Replays_TryLoadAndPlayInCinema(string sPath)
        {
            _RogueLike_Replays_TryPlayInCinema(_RogueLike_Replays_LoadReplayFromFile(sPath));
        }

        /// <summary>
        /// Alone, the replay plays at once. In co-op it is sent to everyone first; the host plays it
        /// once all players have it.
        /// </summary>
        public void _RogueLike_Replays_TryPlayInCinema(Replay xReplay)
        {
            if (xShopMenu.xCinemaMenu.bSendingReplay)
                return;
            xShopMenu.xCinemaMenu.byPlayerOwningReplay = xLocalPlayer.xEntity.byPlayerNumberOnServer;
            if (dixPlayers.Count == 1)
            {
                xInput_Game.xWaitingReplay = xReplay;
                CAS.RogueLikeSession.bLocalPlayerStartedReplay = true;
                _RogueLike_Replays_PlayWaitingReplay();
                return;
            }
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                xInput_Game.xWaitingReplay = xReplay;
                CAS.RogueLikeSession.bLocalPlayerStartedReplay = true;
            }
            xShopMenu.xCinemaMenu.StartReplaySend(xReplay, xLocalPlayer);
        }

        /// <summary>
        /// Saves the role, the players and the curse slots, then starts the waiting replay's run
        /// locally from its seed and run data.
        /// </summary>
        public void _RogueLike_Replays_PlayWaitingReplay()
        {
            Replay xReplay = xInput_Game.xWaitingReplay;
            xInput_Game.xWaitingReplay = null;
            if (xShopMenu.bInMenu)
                xShopMenu.ExitShop();

            xNetworkInfo.enReplayOverride_TrueRole = xNetworkInfo.enCurrentRole;
            xNetworkInfo.enCurrentRole = NetworkHelperInterface.NetworkRole.LocalOnly;
            xNetworkInfo.dixReplayOverride_SavedPlayers = new Dictionary<long, PlayerView>(dixPlayers);
            dixPlayers.Clear();
            dixPlayers[xLocalPlayer.iConnectionIdentifier] = xLocalPlayer;

            Replay.ArcadeRunData xRun = xReplay.xArcadeRunData;
            GameSessionData.RogueLikeSession xSession = xGameSessionData.xRogueLikeSession;
            // NewSession reuses the first stored seed as the run seed.
            xSession.liFloorSeeds.Clear();
            xSession.liFloorSeeds.Add(xRun.iBaseSeed);
            xSession.NewSession();
            xSession.bInReplay = true;
            xSession.iReplayMaxPets = xRun.iMaxPets;
            xSession.iReplayOwnedPets = xRun.iPetsAtStart;
            xSession.enBishopChallengeActive = xRun.enBishopChallenge;
            xSession.enQuestAtRunStart = xRun.enActiveQuest;

            xLocalPlayer.xViewStats.enPerk01 = xRun.lenActivePerks[0];
            xLocalPlayer.xViewStats.enPerk02 = xRun.lenActivePerks[1];
            xLocalPlayer.xViewStats.enPerk03 = xRun.lenActivePerks[2];
            aenReplay_SavedCurseTreatSlots = new RogueLikeMode.TreatsCurses[] { CAS.WorldRogueLikeData.enCurseTreatSlot01, CAS.WorldRogueLikeData.enCurseTreatSlot02, CAS.WorldRogueLikeData.enCurseTreatSlot03 };
            CAS.WorldRogueLikeData.enCurseTreatSlot01 = xRun.lenCursesTreats[0];
            CAS.WorldRogueLikeData.enCurseTreatSlot02 = xRun.lenCursesTreats[1];
            CAS.WorldRogueLikeData.enCurseTreatSlot03 = xRun.lenCursesTreats[2];

            xInput_Game.xPlayingReplay = xReplay;
            _Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewFloor), 3, 0, -1, Level.ZoneEnum.RogueLike_NewFloor, true);
        }

        /// <summary>
        /// Puts back what PlayWaitingReplay replaced: the true network role, the players and the
        /// curse slots.
        /// </summary>
        public void _RogueLike_Replays_RestoreSessionFromReplay()
        {
            xInput_Game.xPlayingReplay = null;
            xNetworkInfo.enCurrentRole = xNetworkInfo.enReplayOverride_TrueRole;
            xNetworkInfo.enReplayOverride_TrueRole = NetworkHelperInterface.NetworkRole.LocalOnly;
            dixPlayers.Clear();
            foreach (KeyValuePair<long, PlayerView> kvp in xNetworkInfo.dixReplayOverride_SavedPlayers)
                dixPlayers[kvp.Key] = kvp.Value;
            xNetworkInfo.dixReplayOverride_SavedPlayers.Clear();

            xGameSessionData.xRogueLikeSession.bInReplay = false;
            xGameSessionData.xRogueLikeSession.hbyPlayersWannaQuitReplay.Clear();
            if (aenReplay_SavedCurseTreatSlots != null)
            {
                CAS.WorldRogueLikeData.enCurseTreatSlot01 = aenReplay_SavedCurseTreatSlots[0];
                CAS.WorldRogueLikeData.enCurseTreatSlot02 = aenReplay_SavedCurseTreatSlots[1];
                CAS.WorldRogueLikeData.enCurseTreatSlot03 = aenReplay_SavedCurseTreatSlots[2];
                aenReplay_SavedCurseTreatSlots = null;
            }
        }

        /// <summary>
        /// Chat commands (the text after '/'). "rl" raises the sender's HP, EP, ATK and MATK by
        /// 100000; a recording replay notes it.
        /// </summary>
        public void _Chat_ParseCommand(string sCommand, long iConnection)
        {
            PlayerView xView;
            if (!dixPlayers.TryGetValue(iConnection, out xView))
                return;
            if (sCommand == "rl")
            {
                xView.xEntity.xBaseStats.iBaseMaxHP += 100000;
                xView.xEntity.xBaseStats.iMaxEP += 100000;
                xView.xEntity.xBaseStats.iBaseMATK += 100000;
                xView.xEntity.xBaseStats.iBaseATK += 100000;
                if (xView == xLocalPlayer && xInput_Game.xRecordingReplay != null)
                {
                    xInput_Game.xRecordingReplay.bCheatReplay = true;
                    xInput_Game.xRecordingReplay.RecordCheatActive();
                }
            }
        }

        /// <summary>
        /// The render master's unload empties every layer; the players' components outlive the
        /// room, so their registered flag is cleared to match.
        /// </summary>
        public void _RenderMaster_ClearPlayerEntityFlags()
        {
            foreach (PlayerView xView in dixPlayers.Values)
                xView.xEntity.xRenderComponent.bRegistered = false;
        }

        /// <summary>
        /// Draws the sorted layer's components whose position lies inside recArea, with the batch
        /// already begun.
        /// </summary>
        public void _RenderMaster_RenderSortedEntities_RestrictedArea(Rectangle recArea)
        {
            for (int i = 0; i < xRenderMaster.lxSortedRenderComponents.Count; i++)
            {
                RenderComponent xRC = xRenderMaster.lxSortedRenderComponents[i];
                if (recArea.Contains(xRC.xTransform.v2Pos))
                    xRC.Render(spriteBatch);
            }
        }
    }
}
