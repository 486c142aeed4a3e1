/*
 * Keeps a sound cue tied to a position together with a list of playfield render passes, and starts
 * or stops it on request. Play builds the cue from the stored name only when none is held, and
 * Stop stops it and drops the reference, so either can be called repeatedly without doubling
 * playback.
 */
namespace SoG
{
	using System.Collections.Generic;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Media;

	public class Cue_PauseDuringSeason : IEntity
	{
		public SoundSystem.CueWrapper xCue;
		public List<RenderMaster.PlayfieldRenderPass> lenPlayDuring = new List<RenderMaster.PlayfieldRenderPass>();
		public string sCueName = "";

		public Cue_PauseDuringSeason(SoundSystem.CueWrapper xCue, Vector2 v2Pos, params RenderMaster.PlayfieldRenderPass[] aenPlayDuring)
		{
			this.xTransform = new TransformComponent(v2Pos);
			this.xCue = xCue;
			this.sCueName = xCue.sName;

			for (int i = 0; i < aenPlayDuring.Length; i++)
			{
				this.lenPlayDuring.Add(aenPlayDuring[i]);
			}
		}

		/// <summary>
		/// Only the name is stored here; no cue exists until Play is called.
		/// </summary>
		public Cue_PauseDuringSeason(string sCue, Vector2 v2Pos, params RenderMaster.PlayfieldRenderPass[] aenPlayDuring)
		{
			this.xTransform = new TransformComponent(v2Pos);
			this.sCueName = sCue;

			for (int i = 0; i < aenPlayDuring.Length; i++)
			{
				this.lenPlayDuring.Add(aenPlayDuring[i]);
			}
		}

		public void Play()
		{
			if (xCue == null)
			{
				xCue = Program.game.xSoundSystem.PlayCue(sCueName, xTransform);
			}
		}

		public void Stop()
		{
			if (xCue != null)
			{
				xCue.Stop();
				// Clearing the reference is what lets a later Play start a fresh cue by name.
				xCue = null;
			}
		}
	}
}
