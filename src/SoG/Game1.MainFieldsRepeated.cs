/*
 * Declares references to the game's shared subsystems on the partial game class, so every other
 * part of the class reaches the local player, sound, network, rendering, entity, level, state and
 * session data through one object.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Lidgren.Network;
using PathFindingSystem;

using Animations;
using Dialogues;

namespace SoG
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
		public PlayerView xLocalPlayer;
		public SoundSystem xSoundSystem;
		public NetworkHelperInterface xNetworkInfo;
		public RenderMaster xRenderMaster;
		/// <summary>
		/// Every player view, keyed by a 64-bit id; the endgame setup walks its values to reset
		/// each player's animation.
		/// </summary>
		public Dictionary<Int64, PlayerView> dixPlayers;
		public EntityMaster xEntityMaster;
		public LevelMaster xLevelMaster;
		public StateMaster xStateMaster;
		public GameSessionData xGameSessionData;
	}
}
