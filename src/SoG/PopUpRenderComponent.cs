/*
 * Animates a pop-up's fade and scale from frame counters that Update advances once per call;
 * derived classes read the result through fAlpha and fScale. Opening starts at once because
 * iOpenCounter begins at 1, and closing starts when Close sets iCloseCounter to 1. A close in
 * progress takes priority over opening. Each animation lasts ten Update calls, and a finished
 * close leaves bIsClosed set with iCloseCounter at -1.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace SoG
{
    public abstract class PopUpRenderComponent : RenderComponent
    {
        /// <summary>
        /// Counter for Opening.
        /// </summary>
        public int iOpenCounter = 1;
        /// <summary>
        /// Is this popupRenderComponent marked as Closed?
        /// </summary>
        public bool bIsClosed;
        /// <summary>
        /// Counter for Closing. If this is above 0, the RenderComponent will close itself, and mark itself closed once it is completely animated.
        /// </summary>
        public int iCloseCounter;

        protected PopUpRenderComponent()
        { 
        }

        /// <summary>
        /// Only a counter of zero starts a close. Repeated calls during the animation are ignored,
        /// and so are calls after it ends, because the counter is then -1.
        /// </summary>
        public virtual void Close()
        {
            if (iCloseCounter == 0)
            {
                iCloseCounter++;
            }
        }

        public override void Update()
        {
            //It's time to say goodbye.
            if (iCloseCounter > 0)
            {
                float fAlpha = 1f;
                float scAlpha = 1f;
                float lol_imalittleteapot = 1f;
                // iOpenCounter is 0 once opening has finished and below 10 while it runs, so in
                // practice the close step is always iCloseCounter / 10.
                if (iOpenCounter < 10)
                {
                    lol_imalittleteapot = iCloseCounter / 10f;
                }

                iCloseCounter++;
                // On close frame 5 the step is 0.5, giving alpha 0.5 and scale 0.875. On frame 10
                // the step reaches 1 and the branch below ends the animation.
                if (lol_imalittleteapot != 1f)
                {
                    scAlpha = 1f - (lol_imalittleteapot * 0.25f);
                    fAlpha = 1f - lol_imalittleteapot;
                }
                else
                {
                    // The pop-up finishes at alpha 0 and scale 0.75, matching the opening's
                    // starting point.
                    iCloseCounter = 0;
                    fAlpha = 0f;
                    scAlpha = 0.75f;

                    //No! You cannot close again!
                    iCloseCounter = -1;

                    iOpenCounter = 0;
                    bIsClosed = true;
                }

                this.fScale = scAlpha;
                this.fAlpha = fAlpha;
            }
            else if (iOpenCounter > 0)
            {
                float fAlpha = 1f;
                float scAlpha = 1f;
                float lol_imalittleteapot = 1f;
                // On open frame 5 the alpha is 0.5 and the scale 0.875. When the counter reaches
                // 10, it resets to 0 and the pop-up stays fully shown at scale 1.
                if (iOpenCounter < 10)
                {
                    lol_imalittleteapot = iOpenCounter / 10f;
                }

                iOpenCounter++;
                if (lol_imalittleteapot != 1f)
                {
                    scAlpha = 0.75f + (lol_imalittleteapot * 0.25f);
                    fAlpha = (lol_imalittleteapot);
                }
                else
                {
                    iOpenCounter = 0;
                    fAlpha = 1f;
                    scAlpha = 1f;
                }

                this.fScale = scAlpha;
                this.fAlpha = fAlpha;
            }
        }
    }
}
