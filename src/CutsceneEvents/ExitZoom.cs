/*
 * Calls ExitZoom on the shared zoom controls with its zoom time, and marks itself for destruction
 * so it runs once.
 */
using SoG;

namespace CutsceneEvents
{
    public class ExitZoom : CutsceneEvent
    {
        public int iZoomingTime = 30;

        public ExitZoom(int iZoomTime)
        {
            this.iZoomingTime = iZoomTime;
        }

        public override void OnEnter()
        {
            bToBeDestroyed = true;
            Program.game.xRenderMaster.xZoomControls.ExitZoom(iZoomingTime);
        }
    }
}
