/*
 * Shows the end-of-challenge results screen and files the outcome in the local player's journal.
 * Instruction 0 starts it: it compares the results, registers the GUI render component, takes over
 * input, stores or merges the challenge record and updates the arena score. Update then steps
 * through stage 2, one step every 40 frames with a cue, until every record has had its step, and
 * reaches stage 4. In stage 4, pressing the menu Action key moves to stage 5. Twenty frames later,
 * stage 5 releases input, removes the screen and ends the cutscene.
 */
using System;
using System.Linq;
using SoG;

namespace Bagmen
{
    public class ChallengeResults : Bagman, ICanHazInput
    {
        public ChallengeDataHolder xDataHolder;
        public ChallengeResults(ChallengeDataHolder xDataHolder)
        {
            this.xDataHolder = xDataHolder;
            // The render component is built once, here; instruction 0 registers it and stage 5
            // unregisters it.
            xRenderComponent = new ChallengeResultsRenderComponent(this);
        }

        ChallengeResultsRenderComponent xRenderComponent;

        public bool bActivated;
        /// <summary>
        /// Frame counter for the current stage. It is reset at each step, so each `==` test counts
        /// frames from that reset.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Stages used: 2 steps through the records, 4 waits for Action, 5 counts down to closing.
        /// </summary>
        public int iStage = 2;
        public int iSubStage; 

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Start that mama
            if (byInstructionID == 0)
            {
                Program.game.xSoundSystem.QueueSong("ArenaVictory");

                // Runs before the journal and score updates below, which read the holder's records
                // and grades.
                xDataHolder.CompareResults();

                Program.game.xRenderMaster.RegisterGUIRenderComponent(xRenderComponent);
                bActivated = true;
                // Routes input to ProcessInput until stage 5 or OnZoneOut hands it back.
                Program.game.xStolenInput = this;

                // The first result for a challenge type is stored as is; a later one is merged
                // with the stored record.
                if (!Program.game.xLocalPlayer.xJournalInfo.denxChallengeRecords.ContainsKey(xDataHolder.enChallengeType))
                    Program.game.xLocalPlayer.xJournalInfo.denxChallengeRecords[xDataHolder.enChallengeType] = xDataHolder.xChallangeRecord;
                else
                    Program.game.xLocalPlayer.xJournalInfo.denxChallengeRecords[xDataHolder.enChallengeType] = 
                        ChallengeDataHolder.MergeRecords(Program.game.xLocalPlayer.xJournalInfo.denxChallengeRecords[xDataHolder.enChallengeType], xDataHolder.xChallangeRecord);
                // The arena score follows the records as on load (400 for S, 300 for A, 200 for B, 100
                // for C): a new or better grade adds its points less those of the grade it betters.
                if (xDataHolder.bBrokeTotalRecord)
                    Program.game.xLocalPlayer.xJournalInfo.iArenaScore += 100 * ((int)xDataHolder.enTotalGrade + 1) - (xDataHolder.enPreviousBest == ChallengeDataHolder.Grade.None ? 0 : 100 * ((int)xDataHolder.enPreviousBest + 1));

                Program.game.xSoundSystem.PlayInterfaceCue("Thump");

                Program.game._Input_StopAllMovement();
            }
        }

        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            if (xMenuInput.Action.bPressed && iStage == 4)
            {
                iStage = 5;
                iCounter = 0;
            }
        }
        public override void Update()
        {
            if (!bActivated)
                return;
            iCounter++;

            if (iStage == 2)
            {
                if (iCounter == 40)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Thump");
                    iSubStage++;
                    iCounter = 0;
                    // The test is `>` rather than `>=`, so there is one more step than there are
                    // records. With 3 records, stage 4 starts after 4 × 40 = 160 frames.
                    if (iSubStage > xDataHolder.lxChallengeRecords.Count)
                    {
                        iStage = 4;
                    }
                }
            }
            else if (iStage == 5)
            {
                if (iCounter == 20)
                {
                    // Input is cleared only if this object still holds it, so another holder that
                    // took over is not dropped.
                    if (Program.game.xStolenInput == this)
                        Program.game.xStolenInput = null;
                    bActivated = false;
                    Program.game.xRenderMaster.UnregisterRenderComponenent(xRenderComponent);
                    // Ends the scene of the won challenge, which then takes the players out of the arena.
                    Program.game.xCutsceneMaster.xActiveCutscene.bUnskippable = false;
                    Program.game.xCutsceneMaster.SkipCutscene();
                }
            }
        }
        public override void OnZoneOut()
        {
            if (Program.game.xStolenInput == this)
                Program.game.xStolenInput = null;
        }
    }
}
