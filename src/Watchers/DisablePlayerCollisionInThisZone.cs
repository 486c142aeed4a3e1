/*
 * While this watcher is active, every player in dixPlayers at add time has player-on-player
 * collision switched off. Removal switches it back on for every player in the dictionary at that
 * time.
 */
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class DisablePlayerCollisionInThisZone : Watcher
    {
        public override void OnAdd()
        {
            foreach(PlayerView p in Program.game.dixPlayers.Values)
            {
                p.xEntity._bArbitraryPlayerOnPlayerCollisionDisable = true;
            }
        }

        public override void OnRemove()
        {
            foreach (PlayerView p in Program.game.dixPlayers.Values)
            {
                p.xEntity._bArbitraryPlayerOnPlayerCollisionDisable = false;
            }
        }
    }
}
