/*
 * Fades the current level's darkness color from one color to another over iEndTime frames, writing
 * the blended color each Update and ending on the exact target color.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class DarknessOverlayColorChange : Watcher
    {
        private Color cFromCol;
        private Color cToCol;

        private int iCounter;
        private int iEndTime;

        public DarknessOverlayColorChange(Color cFromCol, Color cToCol, int iEndTime)
        {
            this.iEndTime = iEndTime;
            this.cToCol = cToCol;
            this.cFromCol = cFromCol;
        }

        public override void Update()
        {
            // Once finished, it writes nothing more, so the final color stays in place.
            if (bToBeDestroyed)
            {
                return;
            }
            // The counter rises before the blend, so the first frame is already 1/iEndTime of the
            // way along. With iEndTime 60, frame 30 is halfway.
            iCounter++;

            float fProgress = iCounter / ((float)this.iEndTime);

            Color cNow = Color.Lerp(this.cFromCol, this.cToCol, fProgress);
            if (this.iCounter == this.iEndTime)
            {
                cNow = this.cToCol;
                this.bToBeDestroyed = true;
            }

            Program.game.xLevelMaster.xCurrentLevel.cDark = cNow;
        }


    }
}
