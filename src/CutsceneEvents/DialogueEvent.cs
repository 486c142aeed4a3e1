using Microsoft.Xna.Framework;
using SoG;

namespace CutsceneEvents
{
    /// <summary>
    /// Ends the dialogue that is currently shown.
    /// </summary>
    public class EndDialogueEvent : CutsceneEvent
    {
        /// <summary>
        /// Never flags itself for destruction.
        /// </summary>
        public override void OnEnter()
        {
            Program.GetTheGame().xDialogueSystem.EndDialogue();
        }
    }

    /// <summary>
    /// This is a wrapper class to let us set up dialogue.
    /// </summary>
    public class DialogueEvent : CutsceneEvent
    {
        public string sDialogueToSet;
        /// <summary>
        /// Left empty unless the two-argument constructor supplies a region.
        /// </summary>
        public string sOverrideRegion = "";

        public DialogueEvent(string p_sDialogueToSet)
        {
            sDialogueToSet = p_sDialogueToSet;
        }

        public DialogueEvent(string sOverrideRegion, string p_sDialogueToSet)
        {
            this.sOverrideRegion = sOverrideRegion;
            sDialogueToSet = p_sDialogueToSet;
        }

        public override void OnEnter()
        {
            // Never flags itself for destruction, so the cutscene must be held with a wait step if
            // needed.
            Program.GetTheGame().xDialogueSystem.SetDialogue(sDialogueToSet, sOverrideRegion);
        }
    }
}
