/*
 * Closes black bars over the screen like an eyelid, holds them shut, then opens them again. OnAdd
 * registers a top and a bottom bar, each with its own fresh Camera, above everything else. Each
 * Update advances a frame counter through three phases: closing over iFirstBlinkDuration frames,
 * fully black for iBlackDuration, and opening over iEndDuration. After that both bars are
 * unregistered and the watcher is destroyed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    public class ScreenWideEyeBlinkEffect : Watcher
    {
        public int iCounter = 0;

        public RectangleRenderComponent rcTop;
        public RectangleRenderComponent rcBot;

        public int iFirstBlinkDuration = 10;
        public int iBlackDuration = 10;
        public int iEndDuration = 10;

        public ScreenWideEyeBlinkEffect(int iFirstBlinkDuration, int iBlackDuration, int iEndDuration)
        {
            this.iFirstBlinkDuration = iFirstBlinkDuration;
            this.iBlackDuration = iBlackDuration;
            this.iEndDuration = iEndDuration;
        }

        public override void OnAdd()
        {
            rcTop = new RectangleRenderComponent(new Rectangle(0, 0, 640, 10), Color.Black);
            rcTop.xCamera = new Camera();
            rcBot = new RectangleRenderComponent(new Rectangle(0, 350, 640, 10), Color.Black);
            rcBot.xCamera = new Camera();

            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcTop);
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcBot);
        }

        public override void Update()
        {
            iCounter++;

            if (iCounter <= iFirstBlinkDuration)
            {
                // Each bar grows to half of the 360-pixel-high screen; frame 5 of 10 gives
                // 5/10*360/2 = 90, which puts the bottom bar at Y 270.
                rcBot.recRenderAt.Height = rcTop.recRenderAt.Height = (int)(iCounter / (float)iFirstBlinkDuration * 360) / 2;
                rcBot.recRenderAt.Y = 360 - rcBot.recRenderAt.Height;
            }
            else if (iCounter <= iFirstBlinkDuration + iBlackDuration)
            {
                rcTop.recRenderAt = new Rectangle(0, 0, 640, 180);
                rcBot.recRenderAt = new Rectangle(0, 180, 640, 180);
            }
            else if (iCounter <= iFirstBlinkDuration + iBlackDuration + iEndDuration)
            {
                int iRenderingAtNow = iCounter - iFirstBlinkDuration - iBlackDuration;

                // Mirrors the closing phase: frame 5 of an end duration of 10 leaves each bar 90
                // high again.
                rcBot.recRenderAt.Height = rcTop.recRenderAt.Height = (int)((1 - (iRenderingAtNow / (float)iEndDuration)) * 360) / 2;
                rcBot.recRenderAt.Y = 360 - rcBot.recRenderAt.Height;
            }
            else
            {
                this.bToBeDestroyed = true;

                this.rcTop.Unregister();
                this.rcBot.Unregister();
            }
        }
    }
}
