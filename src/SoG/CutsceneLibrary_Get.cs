using System;

namespace SoG
{
    public partial class CutsceneLibrary
    {
        /// <summary>
        /// Hands the ID to the region builder that holds its scene: Desert scenes to the Desert
        /// builder, end-game scenes to the end-game builder. An ID no builder holds (its script is
        /// not in the code) gets a scene with no events that ends at once (Arcadia's two intro scenes
        /// only set their flag).
        /// </summary>
        public static Cutscene GetCutscene(CutsceneID enID)
        {
            string sName = enID.ToString();
            if (sName.Contains("_Desert_"))
                return Program.game._CutsceneMaster_GetCutsceneOfRegion_Desert(enID);
            if (sName.Contains("_EndGame_"))
                return Program.game._CutsceneMaster_GetCutsceneOfRegion_EndGame(enID);
            // A floor's transfer: the floor's results screen (FloorScoreBagman) holds the scene
            // until the player leaves it, and the scene's end takes the players on to the next
            // floor (the host switches the level; clients follow). No script of the run, teleport
            // or fall moves is in the code, so the three are one plain transfer.
            if (sName.StartsWith("_RogueLike_FloorTransfer"))
            {
                Cutscene csTransfer = new Cutscene();
                csTransfer.bRemoveAllMonsters = false;
                csTransfer.bUnskippable = true;
                csTransfer.enZoneToAtEnd = Level.ZoneEnum.RogueLike_NewFloor;
                csTransfer.iZoneSpawnPoint = 3;
                csTransfer.AddEvent(new CutsceneEvents.CreateBagmanEvent(new Bagmen.FloorScoreBagman(), 0));
                csTransfer.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());
                return csTransfer;
            }
            // The Gund4m's fight begins: its bagman (id 0) brings the hands forth (101, which resets
            // what the scene's earlier steps would have done) and makes them targetable (100). No
            // script of the awakening is in the code.
            if (enID == CutsceneID._RogueLike_FightBegin && CAS.CurrentRoom?.enBossEncounter == RogueLikeMode.Room.BossEncounters.Gund4m)
            {
                Cutscene csGundam = new Cutscene();
                csGundam.bRemoveAllMonsters = false;
                csGundam.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 101));
                csGundam.AddEvent(new CutsceneEvents.BagmanInstructionEvent(0, 100));
                return csGundam;
            }
            // A won story arena challenge: its results (ChallengeResults) hold the scene until the
            // player leaves them, and the scene's end takes the players back to the reception, where
            // the challenge was picked.
            if (enID == CutsceneID._SideQuest_Trials_ChallengeX_ArbitraryArenaCompleted)
            {
                Cutscene csResults = new Cutscene();
                csResults.bRemoveAllMonsters = false;
                csResults.bUnskippable = true;
                csResults.enZoneToAtEnd = Level.ZoneEnum.EvergrindArenaReception;
                csResults.iZoneSpawnPoint = 2;
                csResults.AddEvent(new CutsceneEvents.CreateBagmanEvent(new Bagmen.ChallengeResults(Program.game.xChallengeData), 1));
                csResults.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 0));
                csResults.AddEvent(new CutsceneEvents.WaitIndefinitelyEvent());
                return csResults;
            }
            // The toy machine's defeat: no script of the scene is in the code, so it only gives its
            // room's bagman (99) the steps it waits for, with the waits of its own fades: white in
            // (14, 120 frames), the dead machine in its place and white out (15, 60 frames), the way
            // past its body opened (16), the white overlay taken off (17). A skip ends the waits, so
            // it gives the last three steps itself.
            if (enID == CutsceneID._RogueLike_ToyMachineDefeated)
            {
                Cutscene csDefeat = new Cutscene();
                csDefeat.bRemoveAllMonsters = false;
                for (byte byStep = 15; byStep <= 17; byStep++)
                    csDefeat.lxEventsOnSkip.Add(new CutsceneEvents.BagmanInstructionEvent(99, byStep));
                csDefeat.AddEvent(new CutsceneEvents.BagmanInstructionEvent(99, 14), 120);
                csDefeat.AddEvent(new CutsceneEvents.BagmanInstructionEvent(99, 15), 60);
                csDefeat.AddEvent(new CutsceneEvents.BagmanInstructionEvent(99, 16));
                csDefeat.AddEvent(new CutsceneEvents.BagmanInstructionEvent(99, 17));
                return csDefeat;
            }
            // Dalbedex's scene before his berserk in the arcade: no script of it is in the code, so
            // it only gives his room's bagman (1) its step 1, which heals him by a third, sets the
            // floor his HP cannot fall below and the HP his berserk's cracks count from, and lets
            // him be hurt again. The death pose he lies in starts the berserk itself (callback 17).
            if (enID == CutsceneID._MainStory_GhostShip_DalbedexPreBerserkBreak_ArcadeMode)
            {
                Cutscene csBerserk = new Cutscene();
                csBerserk.bRemoveAllMonsters = false;
                csBerserk.AddEvent(new CutsceneEvents.BagmanInstructionEvent(1, 1));
                return csBerserk;
            }
            Cutscene csEmpty = new Cutscene();
            csEmpty.iEndFrame = 1;
            csEmpty.bRemoveAllMonsters = false;
            // Arcadia's intro: the first arrival's scene and the first return from a run's scene
            // each set the flag of their step (read by Arcadia's loading).
            if (enID == CutsceneID._RogueLike_NewFirstArcadiaCutscene)
                csEmpty.AddReleaseEvent(new CutsceneEvents.SetArcadeFlagEvent(FlagCodex.FlagID._RogueLike_EnteredArcadiaFirstTime));
            else if (enID == CutsceneID._RogueLike_FirstReturnToArcadia)
                csEmpty.AddReleaseEvent(new CutsceneEvents.SetArcadeFlagEvent(FlagCodex.FlagID._RogueLike_RoguelikePlayerIntroPending));
            return csEmpty;
        }

        /// <summary>
        /// A scene that does nothing but finish the special objective on release and then enter
        /// the given world dialogue.
        /// </summary>
        public static Cutscene GetQuestObjectiveCutscene(Quests.Objective_SpecialObjective.UniqueID enObjective, string sDialogue)
        {
            Cutscene cs = new Cutscene();
            cs.iEndFrame = 1;
            cs.bRemoveAllMonsters = false;
            cs.sEnterDialogueOnEnd = sDialogue;
            cs.AddReleaseEvent(new CutsceneEvents.QuestSpecialObjective(enObjective));
            cs.AddReleaseEvent(new CutsceneEvents.CheckForQuestsEvent());
            return cs;
        }
    }
}
