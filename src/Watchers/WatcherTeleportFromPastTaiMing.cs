/*
 * Three watchers drive a time-shift screen effect through shared render-master state. The first
 * two each replace the render master's distortion control in OnAdd, add a black full-screen haze
 * area and shake the camera every fourth frame. One raises the distortion toward a maximum; the
 * other moves it by a fixed step and tears the control down at zero. The third runs a timed
 * sequence that adds the second through Recall, inverts rendering and activates the time-shift
 * crystal.
 */
using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    public class TeleportFromPastTaiMing : Watcher
    {
        float fCurrentDistort;
        float fMaxDistort;
        float fDistortIncreaseSpeed;
        int iCounter;

        public TeleportFromPastTaiMing(float fDistortIncreaseSpeed, float fMaxDistort)
        {
            this.fDistortIncreaseSpeed = fDistortIncreaseSpeed;
            this.fMaxDistort = fMaxDistort;
        }

        public override void OnAdd()
        {
            Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
            Program.game.xRenderMaster.xDistortions.fDistortGrade = 0.0f;
            Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
            Program.game.xRenderMaster.xDistortions.bEffectOn = true;

            OverlayRenderComponent xOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
            Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xOverlay);
        }

        public override void Update()
        {
            iCounter++;

            if (iCounter % 4 == 0)
            {
                // Shake grows with time: 12 at frame 4 and 30 at frame 40.
                Program.game.xCamera.SetShake(10 + iCounter / 2);
            }

            if (Program.game.xRenderMaster.xDistortions != null)
            {
                // The grade is written before being raised, so it lags one step, and the last step
                // can pass the maximum. Speed 0.3 and maximum 1.0 give 0, 0.3, 0.6, 0.9, then 1.2,
                // where raising stops.
                Program.game.xRenderMaster.xDistortions.fDistortGrade = this.fCurrentDistort;
                if (fDistortIncreaseSpeed > 0.0f && this.fCurrentDistort < fMaxDistort)
                {
                    this.fCurrentDistort += fDistortIncreaseSpeed;
                }
            }

        }
    }


    public class ZoningBetweenAgesInArcadeTaiMing : Watcher
    {
        float fCurrentDistort;
        float fDistortChangeSpeed;
        float fStartDistort;
        int iCounter;

        public ZoningBetweenAgesInArcadeTaiMing(float fDistortChangeSpeed, float fStartDistort)
        {
            this.fDistortChangeSpeed = fDistortChangeSpeed;
            this.fStartDistort = fStartDistort;
        }

        public override void OnAdd()
        {
            string sDistortEffectFile = "distortiontest5";
            if (CAS.DebugAssert(true))
            {
                sDistortEffectFile = "distortiontest5";
            }

            Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice,
                sDistortEffectFile);
            Program.game.xRenderMaster.xDistortions.fDistortGrade = this.fStartDistort;
            this.fCurrentDistort = this.fStartDistort;
            Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
            Program.game.xRenderMaster.xDistortions.bEffectOn = true;

            OverlayRenderComponent xOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
            Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xOverlay);
        }

        public override void Update()
        {
            // The cue plays only on the first Update, while the counter is still zero.
            if (iCounter == 0)
            {
                Program.game.xSoundSystem.PlayInterfaceCue("Time_ScreenRip");
            }

            iCounter++;

            if (iCounter % 4 == 0)
            {
                // Shake falls from 18 at frame 4 to 0 at frame 40.
                Program.game.xCamera.SetShake(20 - iCounter / 2);
            }

            if (Program.game.xRenderMaster.xDistortions != null)
            {
                Program.game.xRenderMaster.xDistortions.fDistortGrade = this.fCurrentDistort;
                this.fCurrentDistort += this.fDistortChangeSpeed;
                // A start of 0.4 with step -0.2 writes 0.4, then 0.2. On that second update the
                // value reaches 0, the control is cleared and the watcher ends.
                if (this.fCurrentDistort <= 0.0f)
                {
                    Program.game.xRenderMaster.xDistortions = null;

                    this.bToBeDestroyed = true;
                }
            }
            else
            {
                // If the distortion control is cleared elsewhere, this watcher ends too.
                this.bToBeDestroyed = true;
            }
        }
    }


    public class TimeShiftCrystalEffect : Watcher
    {
        public int iCounter;

        public override void Recall()
        {
            Program.game._EntityMaster_AddWatcher(new ZoningBetweenAgesInArcadeTaiMing(0.007f, 0.0f), true);
        }

        public override void OnAdd()
        {


        }

        public override void Update()
        {
            iCounter++;
            // Frame 39 puts this watcher on the entity master's recall list; its Recall override
            // adds a zoning watcher starting at 0 with step 0.007.
            if (iCounter == 39)
            {
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }
            if (iCounter == 44)
            {
                Program.game.xRenderMaster.bInverseRender = true;
                Program.game.xRenderMaster.fDesaturatePostProcess = 0.0f;
            }

            // Clients stop here, so only a non-client activates the crystal at frame 100.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            int iWhen = 100;

            if (iCounter == iWhen)
            {
                Program.game._RogueLike_ActivateTimeshiftCrystal();
            }
        }


    }
}
