using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    public class TimedSlow : Watcher
    {
        public PlayerView xView;
        int iCounter = 0;

        public bool bDecreasingSlow = true;
        public float fMaxEffect = 0.5f;
        public int iDuration = 120;
        public int iDontChangeUntil = 60;

        /// <summary>
        /// Speeds up / slows down the target with a timed effect.
        /// </summary>
        /// <param name="xView">How 'nice' the speed will look. This PlayerView needs to be on the screen, and the object that will be affected</param>
        /// <param name="fMaxEffect">How fast it gets, or how slow it gets. Must be between 0 and 1</param>
        /// <param name="iDuration">How long the effect lasts</param>
        /// <param name="iDontChangeUntil">Until this frame, the effect will stay as the maximum. This will create a 'hang time effect'.</param>
        public TimedSlow(PlayerView xView, float fMaxEffect, int iDuration, int iDontChangeUntil)
        {
            this.xView = xView;
            this.fMaxEffect = fMaxEffect;
            this.iDuration = iDuration;
            this.iDontChangeUntil = iDontChangeUntil;

            bCheckConflicts = true;
        }




        public override void OnRemove()
        {

            base.OnRemove();
        }

        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            // A new slow on the same view replaces this one.
            if (xWatcherToAdd is TimedSlow &&
                (xWatcherToAdd as TimedSlow).xView == xView)
                bToBeDestroyed = true;

        }

        public override void Update()
        {
            iCounter++;

            if (bDecreasingSlow && iCounter < iDontChangeUntil)
            {
                // The debuff is reapplied every frame with a 10-frame length, so the hold lasts
                // only while this watcher keeps updating.
                xView.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(10, fMaxEffect), true);
                return;
            }
            else
            {

                int Counter =  iCounter - iDontChangeUntil;
                // Fraction of the easing phase elapsed, measured from the end of the hold period.
                float fPer = Counter / ((float)(iDuration - iDontChangeUntil)); //Percentage
                if (!bDecreasingSlow) fPer = 1 - fPer;

                //lerp it
                fPer = (fPer * (1 - fMaxEffect)) + fMaxEffect;

                xView.xEntity.xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(10, fPer), true);
            
            }



            // Removal needs an exact match on iCounter, so the effect ends on the frame the
            // counter reaches iDuration.
            if (iCounter == iDuration) bToBeDestroyed = true;



        }
    }    
}
