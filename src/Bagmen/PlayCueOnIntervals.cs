namespace Bagmen
{
	/// <summary>
	/// Plays a sound cue again and again, waiting a random number of frames between each play.
	/// </summary>
	public class PlayCueOnIntervals : Bagman
	{
		private int iCounter;

		private int iMin;
		private int iRandomAdd;

		private string sCueToPlay;

		public PlayCueOnIntervals(string sCueToPlay, int iMinimumDelay, int iMaximumDelay)
			: base()
		{
			this.sCueToPlay = sCueToPlay;
			this.iMin = iMinimumDelay;
			this.iRandomAdd = iMaximumDelay - iMinimumDelay;

			// Next(n) gives 0 to n-1, so the wait is from iMin up to one below the maximum; a
			// maximum below the minimum makes Next throw.
			iCounter = SoG.Program.game.randomInVisual.Next(iRandomAdd) + iMin;

		}

		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				this.bToBeDestroyed = true;
			}
		}

		public override void Update()
		{
			if (this.bToBeDestroyed)
				return;

			iCounter--;

			// Fires once the counter reaches zero or below, so a starting wait of zero plays
			// on the next frame.
			if (iCounter <= 0)
			{
				iCounter = SoG.Program.game.randomInVisual.Next(iRandomAdd) + iMin;
				SoG.Program.game.xSoundSystem.PlayInterfaceCue(sCueToPlay);
			}
		}
	}
}
