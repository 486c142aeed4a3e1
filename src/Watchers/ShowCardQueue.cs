/*
 * Shows a queue of enemy cards one at a time, 240 frames apart, playing a sound and checking a
 * card trophy for each. When the queue runs out, it flags itself for removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class ShowCardQueue : Watcher
    {
        public int iCounter;
        public List<SoG.EnemyCodex.EnemyTypes> lenQueue;
        public int iIndexShowing;
        public ShowCardQueue(List<SoG.EnemyCodex.EnemyTypes> lenQueue)
        {
            // The list is copied, so later changes to the caller's list do not affect the queue.
            this.lenQueue = lenQueue.ToList();
        }

        public override void Update()
        {
            // The check runs before the counter rises, so the first card shows on the first
            // Update. With three cards, they show at counts 0, 240 and 480, and the watcher ends
            // at 720. An empty list ends on the first Update.
            if (iCounter % 240 == 0)
            {
                int iIndex = iCounter / 240;
                if (iIndex >= lenQueue.Count)
                {
                    this.bToBeDestroyed = true;
                    return;
                }

                SoG.Program.GetTheGame().xSoundSystem.PlayCue("Card_Achieved", this.xTransform.v2Pos);
                SoG.CAS.LocalPlayer.xGUIStuff.SetGotCard(lenQueue[iIndex]);
                SoG.Program.GetTheGame()._Trophies_CheckTrophy(SoG.Trophies.TrophyTypes.CardNovice);

            }

            iCounter++;
        }
    }
}
