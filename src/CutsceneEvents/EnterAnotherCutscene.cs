using SoG;

namespace CutsceneEvents
{
    public class EnterAnotherCutscene : CutsceneEvent
    {
        private CutsceneLibrary.CutsceneID enID;
        public EnterAnotherCutscene(CutsceneLibrary.CutsceneID enID)
            : base()
        {
            this.enID = enID;
        }  // End of Constructor

        public override void OnEnter()
        {
            // A negative held count stops a menu press still held from the ending cutscene from
            // counting as a new press in the next one.
            Program.game.xInput_Menu.MenuButton.iFramesDown = -15; 
            Program.GetTheGame().xCutsceneMaster.LoadCutscene(CutsceneLibrary.GetCutscene(enID));
        }  // End of OnEnter method
    }  // End of Class
}  // End of NameSpace
