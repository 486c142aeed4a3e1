/*
 * Waits a number of Updates, at least 10, then marks itself for destruction and starts the named
 * world dialogue unless one is already running, in which case it is dropped rather than retried.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
	public class StartDialogueAfterDelayWatcher : Watcher
	{
		public int iDelay;
		public string sDialogueToStart;

		public int iCounter;

		public StartDialogueAfterDelayWatcher( int iDelay, string sDialogueToStart )
		{
			this.iDelay = iDelay;
			this.sDialogueToStart = sDialogueToStart;

			int iMinDelay = 10;
			if ( this.iDelay < iMinDelay )
			{
				this.iDelay = iMinDelay;
			}
		}


		public override void OnAdd()
		{
		}

		public override void Update()
		{
			// Prevents a second trigger if Update runs again after the watcher is marked.
			if ( bToBeDestroyed )
			{
				return;
			}


			iCounter++;
			if ( iCounter >= iDelay )
			{
				bToBeDestroyed = true;

				if ( !Program.GetTheGame().xDialogueSystem.bInDialogue )
				{
					Program.GetTheGame()._Dialogue_EnterWorldDialogue( sDialogueToStart, false, "" );
				}
			}

		}
	}
}
