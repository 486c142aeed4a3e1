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
            // Used when the room's challenge falls in none of the ranges below.
            string sOutcome = "Nonono";

            // Each check is an inclusive range of the challenge enum, so this relies on the order
            // of its values; a new variant must lie between the bounds of its group.
            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= CRDBrian_NEW.ChallengeEncounter.CG_Level1_Merchant_RideTheChickens &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= CRDBrian_NEW.ChallengeEncounter.CG_Level1_Merchant_RideTheChickens_SoWhatDoesTheSignSay)
                sOutcome = "ArcadeModeChallenge_HerdTheChickens";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= CRDBrian_NEW.ChallengeEncounter.CG_Level2_SolveThePuzzle_SwitchPuzzle &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= CRDBrian_NEW.ChallengeEncounter.CG_Level2_SolveThePuzzle_SwitchPuzzle_Version3)
                sOutcome = "ArcadeModeChallenge_SolveThePuzzle";

            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= CRDBrian_NEW.ChallengeEncounter.MasterBrian_Midgaard_One &&
                 Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= CRDBrian_NEW.ChallengeEncounter.MasterBrian_Midgaard_One)
                sOutcome = "ArcadeModeChallenge_DefeatTheEnemy";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= CRDBrian_NEW.ChallengeEncounter.MasterBrian_Midgaard_Four &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= CRDBrian_NEW.ChallengeEncounter.MasterBrian_Midgaard_Five)
                sOutcome = "ArcadeModeChallenge_DontGetHit";


            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= CRDBrian_NEW.ChallengeEncounter.SOVCrate_1 &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= CRDBrian_NEW.ChallengeEncounter.SOVCrate_1_With_Break)
                sOutcome = "ArcadeModeChallenge_KillInOrder";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= CRDBrian_NEW.ChallengeEncounter.SOVChallenge_PerfectGuard &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= CRDBrian_NEW.ChallengeEncounter.SOVChallenge_PerfectGuard_With_Break)
                sOutcome = "ArcadeModeChallenge_PerfectGuardProjectiles";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= CRDBrian_NEW.ChallengeEncounter.SOVMushroom_Attack &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= CRDBrian_NEW.ChallengeEncounter.SOVMushroom_Attack_Break)
                sOutcome = "Destroy The Rock!";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= CRDBrian_NEW.ChallengeEncounter.SOVChest_Challenge &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= CRDBrian_NEW.ChallengeEncounter.SOVChest_Challenge_Break)
                sOutcome = "ArcadeModeChallenge_OpenTheChest";
            else if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter >= CRDBrian_NEW.ChallengeEncounter.SOVBarreled_Kill &&
                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter <= CRDBrian_NEW.ChallengeEncounter.SOVBarreled_Kill_Break)
                sOutcome = "ArcadeModeChallenge_KillAtSameTime";

            xFlash = new Watchers.RogueLikeChallengeTitleWatcher(sOutcome);
            Program.game._EntityMaster_AddWatcher(xFlash, true);
        }

        public override void Update()
        {
            // The event holds the cutscene until the title watcher signals the start.
            if (this.xFlash.bLetsGo)
                this.bToBeDestroyed = true;
        }
    }
}
