/*
 * Runs two updates after being added, then removes itself. If the room's OpenGatesAtEnemyClear
 * bagman has not opened its gates, it finishes the room: an active gauntlet is switched to None
 * before RoomClear is called, every listed enemy is flagged for destruction, and both gauntlet
 * spawn lists are emptied.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    public class Replay_CheckForRoomClearWatcher : Watcher
    {
        public int iCounter;

        public override void Update()
        {
            iCounter++;
            // Fires on the second Update. Setting bToBeDestroyed first means this runs once.
            if (iCounter >= 2)
            {
                this.bToBeDestroyed = true;
                Bagmen.OpenGatesAtEnemyClear omCheck = Program.game._EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtEnemyClear>();
                if (!omCheck.bOpened)
                {
                    List<Enemy> lxEnemies = omCheck.lxEnemies;
                    if (omCheck.enGauntletType != Bagmen.OpenGatesAtEnemyClear.GauntletType.None)
                    {
                        omCheck.enGauntletType = Bagmen.OpenGatesAtEnemyClear.GauntletType.None;
                        omCheck.RoomClear();
                    }

                    foreach (Enemy e in lxEnemies)
                    {
                        e.bToBeDestroyed = true;
                    }

                    omCheck.lxGauntletEnemiesSpawning.Clear();
                    omCheck.llenGauntletWaves.Clear();
                }
            }
        }
    }
}
