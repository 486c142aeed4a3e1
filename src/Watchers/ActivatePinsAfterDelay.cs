/*
 * On the tenth Update, activates every pin the local player has equipped, passing true to each
 * activation, then flags itself for destruction so it runs once.
 */
using SoG;

namespace Watchers
{
    public class ActivatePinsAfterDelay : Watcher
    {
        private int iCounter;

        public override void Update()
        {
            this.iCounter++;
            if (this.iCounter == 10)
            {
                for (int i = 0; i < CAS.LocalPlayer.xEquipment.lenEquippedPins.Count; i++)
                {
                    Program.game._RogueLike_ActivatePin(CAS.LocalPlayer, CAS.LocalPlayer.xEquipment.lenEquippedPins[i], true);
                }
                this.bToBeDestroyed = true;
            }
        }
    }
}
