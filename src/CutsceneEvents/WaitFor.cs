/*
 * Cutscene steps that pause the script until a condition holds. On entry each one pauses either
 * the main cutscene through bBreak, or the running sub-branch through dbybBranchesInBreak keyed by
 * branch ID. It remembers which one in iBranch, so Update later releases that same flag once its
 * condition is met and then marks itself for removal. The conditions are: dialogue ending,
 * dialogue ending or a timer running out, a timer alone, or a set of other events all finishing.
 */
namespace CutsceneEvents
{
    public class WaitForDialogueEvent : CutsceneEvent
    {
        int iBranch = -1;
        public override void OnEnter()
        {
            // A branch ID of -1 means the main script is running; any other ID is cast to byte for
            // the dictionary key.
            if (SoG.CutsceneControl.iCurrentSubBranchID == -1) //then it's the main branch of the cutscene
            {
                SoG.Program.GetTheGame().xCutsceneMaster.bBreak = true;
            }
            else
            {
                SoG.Program.GetTheGame().xCutsceneMaster.dbybBranchesInBreak[(byte)SoG.CutsceneControl.iCurrentSubBranchID] = true;
                // Kept so Update clears the flag for this branch rather than whichever branch is
                // current then.
                iBranch = SoG.CutsceneControl.iCurrentSubBranchID;
            }
        }

        public override void Update()
        {
            // Checked on every update, so if no dialogue is open the pause ends on the first
            // update after entry.
            if (!SoG.Program.GetTheGame().xDialogueSystem.bInDialogue)
            {
                bToBeDestroyed = true;
                if (iBranch == -1)
                {
                    SoG.Program.GetTheGame().xCutsceneMaster.bBreak = false;
                }
                else
                {
                    SoG.Program.GetTheGame().xCutsceneMaster.dbybBranchesInBreak[(byte)iBranch] = false;
                }
            }
        }
    }

    public class WaitForDialogueORWaitEvent : CutsceneEvent
    {
        public int iTimeLeft;
        private int iBranch = -1;

        public WaitForDialogueORWaitEvent(int iTimer)
        {
            iTimeLeft = iTimer;
        }

        public override void OnEnter()
        {
            if (SoG.CutsceneControl.iCurrentSubBranchID == -1) //then it's the main branch of the cutscene
            {
                SoG.Program.GetTheGame().xCutsceneMaster.bBreak = true;
            }
            else
            {
                SoG.Program.GetTheGame().xCutsceneMaster.dbybBranchesInBreak[(byte)SoG.CutsceneControl.iCurrentSubBranchID] = true;
                iBranch = SoG.CutsceneControl.iCurrentSubBranchID;
            }
        }

        public override void Update()
        {
            iTimeLeft--;
            // The timer counts updates: a value of 60 releases the pause on the 60th update, and 0
            // or less releases it on the first. It is checked before dialogue, so the timer can
            // end the wait while dialogue is still open.
            if (iTimeLeft <= 0)
            {
                if (iBranch == -1)
                {
                    SoG.Program.GetTheGame().xCutsceneMaster.bBreak = false;
                }
                else
                {
                    SoG.Program.GetTheGame().xCutsceneMaster.dbybBranchesInBreak[(byte)iBranch] = false;
                }
                bToBeDestroyed = true;
            }
            else if (!SoG.Program.GetTheGame().xDialogueSystem.bInDialogue)
            {
                bToBeDestroyed = true;
                if (iBranch == -1)
                {
                    SoG.Program.GetTheGame().xCutsceneMaster.bBreak = false;
                }
                else
                {
                    SoG.Program.GetTheGame().xCutsceneMaster.dbybBranchesInBreak[(byte)iBranch] = false;
                }
            }
        }
    }

    public class WaitEvent : CutsceneEvent
    {
        public int iTimeLeft;
        private int iBranch = -1;

        public WaitEvent(int iTimer)
        {
            iTimeLeft = iTimer;
        }

        public override void OnEnter()
        {
            if (SoG.CutsceneControl.iCurrentSubBranchID == -1) //then it's the main branch of the cutscene
            {
                SoG.Program.GetTheGame().xCutsceneMaster.bBreak = true;
            }
            else
            {
                SoG.Program.GetTheGame().xCutsceneMaster.dbybBranchesInBreak[(byte)SoG.CutsceneControl.iCurrentSubBranchID] = true;
                iBranch = SoG.CutsceneControl.iCurrentSubBranchID;
            }
        }
        public override void Update()
        {
            // The same countdown as the timed dialogue wait, without the dialogue check.
            iTimeLeft--;
            if (iTimeLeft <= 0)
            {
                if (iBranch == -1)
                {
                    SoG.Program.GetTheGame().xCutsceneMaster.bBreak = false;
                }
                else
                {
                    SoG.Program.GetTheGame().xCutsceneMaster.dbybBranchesInBreak[(byte)iBranch] = false;
                }
                bToBeDestroyed = true;
            }
        }
    }

    public class WaitUntilEventsFinished : CutsceneEvent
    {
        System.Collections.Generic.List<CutsceneEvent> lxEventsToFinish = new System.Collections.Generic.List<CutsceneEvent>();
        private int iBranch = -1;

        public WaitUntilEventsFinished(params CutsceneEvent[] axEvents)
        {
            enType = CutsceneEvent.CutsceneEventType.Halt;
            for (int i = 0; i < axEvents.Length; i++)
            {
                // Events are tracked by reference; one whose bToBeDestroyed never becomes true
                // keeps this step waiting.
                lxEventsToFinish.Add(axEvents[i]);
            }
        }

        public override void OnEnter()
        {
            if (SoG.CutsceneControl.iCurrentSubBranchID == -1) //then it's the main branch of the cutscene
            {
                SoG.Program.GetTheGame().xCutsceneMaster.bBreak = true;
            }
            else
            {
                SoG.Program.GetTheGame().xCutsceneMaster.dbybBranchesInBreak[(byte)SoG.CutsceneControl.iCurrentSubBranchID] = true;
                iBranch = SoG.CutsceneControl.iCurrentSubBranchID;
            }
        }

        public override void Update()
        {
            if (bToBeDestroyed) { return; }

            // With no events given the loop finds nothing pending, so the wait ends on the first
            // update.
            bool bEventsDone = true;

            foreach (CutsceneEvent cEvent in lxEventsToFinish)
            {
                if (!cEvent.bToBeDestroyed)
                {
                    bEventsDone = false;
                    break;
                }
            }

            if (bEventsDone)
            {
                if (iBranch == -1)
                {
                    SoG.Program.GetTheGame().xCutsceneMaster.bBreak = false;
                }
                else
                {
                    SoG.Program.GetTheGame().xCutsceneMaster.dbybBranchesInBreak[(byte)iBranch] = false;
                }
                bToBeDestroyed = true;
            }
        }
    }

    public class WaitIndefinitelyEvent : CutsceneEvent
    {
        public WaitIndefinitelyEvent()
        {
        }

        public override void OnEnter()
        {
            // Only the main-branch flag is set, even inside a sub-branch, and nothing in this
            // class clears it again.
            SoG.Program.GetTheGame().xCutsceneMaster.bBreak = true;
        }
    }
}
