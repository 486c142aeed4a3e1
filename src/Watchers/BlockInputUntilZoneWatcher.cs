/*
 * Implements both input interfaces with an empty ProcessInput, ignoring any input passed in.
 */
using Microsoft.Xna.Framework;

namespace Watchers
{
	public class BlockInputUntilZoneWatcher : Watcher, SoG.ICanHazInput_ReleaseOnZone, SoG.ICanHazInput
	{
		public void ProcessInput(SoG.LocalInputHelper xGameInput, SoG.LocalInputHelper xMenuInput)
		{
			// Nothing.
		}
	}
}
