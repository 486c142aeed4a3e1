/*
 * Picks a title string from the current rogue-like room's challenge type and shows it through a
 * RogueLikeChallengeTitleWatcher. The event then stays alive until that watcher sets bLetsGo. The
 * choice depends on enChallengeEncounter falling inside ranges of ChallengeRooms values, so each
 * challenge family needs its enum members to be consecutive between the bounds named here.
 */
using Microsoft.Xna.Framework;
using SoG;
using static SoG.NPCCodex;

namespace CutsceneEvents
{
    public class StartChallengeFlash : CutsceneEvent
    {
        private EnemyCodex.EnemyTypes enEnemyType;
        private Watchers.RogueLikeChallengeTitleWatcher xFlash;
        public StartChallengeFlash()
        {
        }

        public override void OnEnter()
        {
            // Used when enChallengeEncounter falls in none of the ranges below.
            string sOutcome = "Nonono";

            // Ranges are tested in order and the first match wins. The None branch is a one-value
            // range that matches only None itself. The rock branch sets a literal display string
            // instead of a value in the shape of the others.
            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= RogueLikeMode.Room.ChallengeRooms.WhiteRabby &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= RogueLikeMode.Room.ChallengeRooms.LastChickenChase)
                sOutcome = "ArcadeModeChallenge_HerdTheChickens";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= RogueLikeMode.Room.ChallengeRooms.BlockPuzzle01 &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= RogueLikeMode.Room.ChallengeRooms.BlockPuzzle03)
                sOutcome = "ArcadeModeChallenge_SolveThePuzzle";

            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= RogueLikeMode.Room.ChallengeRooms.None &&
                 Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= RogueLikeMode.Room.ChallengeRooms.None)
                sOutcome = "ArcadeModeChallenge_DefeatTheEnemy";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= RogueLikeMode.Room.ChallengeRooms.BoarDodging01 &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= RogueLikeMode.Room.ChallengeRooms.LastSurvival)
                sOutcome = "ArcadeModeChallenge_DontGetHit";


            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= RogueLikeMode.Room.ChallengeRooms.KillInOrderPillar01 &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= RogueLikeMode.Room.ChallengeRooms.LastKillInOrder)
                sOutcome = "ArcadeModeChallenge_KillInOrder";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= RogueLikeMode.Room.ChallengeRooms.PerfectGuardFlying01 &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= RogueLikeMode.Room.ChallengeRooms.LastPerfectGuard)
                sOutcome = "ArcadeModeChallenge_PerfectGuardProjectiles";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= RogueLikeMode.Room.ChallengeRooms.REMOVEDDestroyRock01_DestroyRock &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= RogueLikeMode.Room.ChallengeRooms.LastDestroyRock)
                sOutcome = "Destroy The Rock!";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= RogueLikeMode.Room.ChallengeRooms.MtBloomOpenChest01_SpinBarrels &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= RogueLikeMode.Room.ChallengeRooms.LastOpenChest)
                sOutcome = "ArcadeModeChallenge_OpenTheChest";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= RogueLikeMode.Room.ChallengeRooms.TaiMingKillAtSameTime01_Statues &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= RogueLikeMode.Room.ChallengeRooms.LastKillAtSameTime)
                sOutcome = "ArcadeModeChallenge_KillAtSameTime";

            // The chosen string is the watcher's only input; the watcher is kept so Update can
            // poll it.
            xFlash = new Watchers.RogueLikeChallengeTitleWatcher(sOutcome);
            Program.game._EntityMaster_AddWatcher(xFlash, true);
        }

        public override void Update()
        {
            // Needs the watcher from OnEnter. The event finishes only when the watcher sets
            // bLetsGo.
            if (this.xFlash.bLetsGo)
                this.bToBeDestroyed = true;
        }
    }
}
