using Microsoft.Xna.Framework;
using SoG;

namespace Watchers
{
    /// <summary>
    /// Watcher which gives an enemy more resistance when the players die, just to make the battle last a little longer and keep the player's concentration. A player dying is as good as him teleporting back to base so OP!
    /// </summary>
    public class DecreaseDamageResistanceOfEnemyWhenPlayerDies : Watcher
    {
        public Enemy xEnemy;
        private int iCounter;
        private int iDiscrepancyAt;
        private int iStage;
        private int iTargetStage;

        public DecreaseDamageResistanceOfEnemyWhenPlayerDies(Enemy xEnemy)
        {
            this.xEnemy = xEnemy;
        }

        /// <summary>
        /// The stage rises by one for each dead player, but only while the counter is under 2700
        /// frames (90 * 30) past the last change.
        /// </summary>
        public override void Update()
        {
            iCounter++;
            iTargetStage = SoG.CAS.NumberOfPlayers - SoG.CAS.NumberOfLivingPlayers;

            if (iStage < iTargetStage)
            {
                if (iCounter < iDiscrepancyAt + (90 * 30))
                {
                    iStage++;
                    iDiscrepancyAt = iCounter;
                }
            }
            else
            {
                iDiscrepancyAt = iCounter;
            }


            if (SoG.CAS.NumberOfLivingPlayers == SoG.CAS.NumberOfPlayers) { return; }


            // Resistance is 1 plus 0.25 per dead player: one dead in four gives 1.25.
            float fDRTarget = 1 + (SoG.CAS.NumberOfPlayers - SoG.CAS.NumberOfLivingPlayers) * .25f;

            if (xEnemy.xBaseStats.fDamageResistance < fDRTarget)
            {
                // Eases toward the target by 0.1% a frame. It only ever raises resistance and
                // never lowers it after players revive.
                xEnemy.xBaseStats.fDamageResistance = MathHelper.Lerp(xEnemy.xBaseStats.fDamageResistance, fDRTarget, 0.001f);
            }
        }
    }
}
