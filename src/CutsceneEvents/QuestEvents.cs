/*
 * Quest steps for cutscenes. One gives a quest with its acceptance pop-up and can mark its opening
 * objectives done; the other offers the skip prompt for a quest when no dialogue is running.
 */
using Microsoft.Xna.Framework;
using SoG;

using Quests;

namespace CutsceneEvents
{
    public class GetQuestAndEnterPopup : CutsceneEvent
    {
        public QuestCodex.QuestID enQuestToGive;
        public byte byClearObjectives; //clears a certain amount of objectives, in the case of quests with cutscenes at the start

        public GetQuestAndEnterPopup(QuestCodex.QuestID enQuestToGive, byte byClearObjectives = 0)
        {
            this.enQuestToGive = enQuestToGive;
            this.byClearObjectives = byClearObjectives;
        }

        public override void OnEnter()
        {
            // A quest that is already active is not given again; the step just ends.
            if (CAS.IsQuestActive(enQuestToGive))
            {
                bToBeDestroyed = true;
            }
            else
            {
                Quest qQuestToBeGiven = QuestCodex.GetQuestInstance(enQuestToGive);

                Program.game._Dialogue_EnterWorldDialogue("", false, "");
                Program.game.xDialogueSystem.SetPopUpDialogue(new QuestAcceptRenderComponent(qQuestToBeGiven, CAS.GlobalContent));

                Program.game.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest(qQuestToBeGiven);

                // Marks the first byClearObjectives objectives finished, and moves
                // byCurrentObjectiveGroup on each time a group's size from liObjectiveGroups is
                // reached. With groups [2, 3] and 3 to clear, objectives 0 to 2 are finished and
                // the current group ends as 1. The count must not exceed the quest's objectives.
                if (byClearObjectives > 0)
                {
                    //set to finished if applicable
                    byte counter = 0;

                    for (int k = 0; k < byClearObjectives; k++)
                    {
                        qQuestToBeGiven.lxObjectives[k].bFinished = true;
                        counter++;
                        if (counter >= qQuestToBeGiven.liObjectiveGroups[qQuestToBeGiven.byCurrentObjectiveGroup])
                        {
                            qQuestToBeGiven.byCurrentObjectiveGroup++;
                            counter = 0;//set back for next group
                        }

                    }

                }

                // Runs after the objectives change, so NPCs see the new quest state.
                Program.game._NPC_CheckForQuests();

                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                {
                    CAS.WorldRogueLikeData.enActiveQuest = enQuestToGive;
                }
            }
        }
    }

    public class AskToSkipQuest : CutsceneEvent
    {
        public QuestCodex.QuestID enQuestToSkip;

        public AskToSkipQuest(QuestCodex.QuestID enQuestToSkip)
        {
            this.enQuestToSkip = enQuestToSkip;
        }

        public override void OnEnter()
        {
            // The prompt is not shown while a dialogue is running.
            if (!Program.game.xDialogueSystem.bInDialogue)
            {
                Program.game._Player_ShowQuestSkipPromptOfApplicable(enQuestToSkip);
            }
        }
    }
}
