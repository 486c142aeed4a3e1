/*
 * Sets bDamageIneffective on every player entity in OnAdd and clears it in OnRemove, so the flag
 * holds while the watcher is present.
 */
using Microsoft.Xna.Framework;

namespace Watchers
{
	public class MakePlayersDamageImmuneThisZone : Watcher
	{
		public override void OnAdd()
		{
			foreach (SoG.PlayerView xView in SoG.Program.game.dixPlayers.Values)
			{
				xView.xEntity.xBaseStats.bDamageIneffective = true;
			}
		}

		public override void OnRemove()
		{
			foreach (SoG.PlayerView xView in SoG.Program.game.dixPlayers.Values)
			{
				xView.xEntity.xBaseStats.bDamageIneffective = false;
			}
		}
	}
}
