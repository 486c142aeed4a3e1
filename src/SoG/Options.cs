/*
 * Holds the game's settings and keeps them on disk, as a labelled text file, Config.txt, and a
 * binary file, Config.cfg, under the game's AppData path. Each writer puts version 20 first. Each
 * loader reads that version and then takes only the fields that version carried, so settings a
 * file lacks keep their current values. Loading writes key and gamepad bindings into both the game
 * and menu input helpers, and registers Control- and Shift-bound menu buttons in
 * LocalInputHelper's static lists. A loader returns false if its file is missing or any read or
 * parse throws.
 */
using System;
using System.IO;

namespace SoG
{
	public class Options
	{
		/// <summary>Values of byPlayerBars: when the players' health bars show.</summary>
		public enum PlayerBarsType : byte { Off, Partial, AlwaysOn }

		public enum FullScreenOption : byte
		{
			No,
			Yes,
			WindowedFullScreen
		}

		/// <summary>
		/// Matches the literal 20 that both writers put first; the loaders compare the stored
		/// number with it and with lower thresholds to decide which fields exist.
		/// </summary>
		public const int iSaveFileIteration = 20;

		public float fMusicVolume = 0.63f;

		public float fSoundVolume = 0.836f;

		public bool bLoneBats;

		/// <summary>
		/// Back-buffer size for iZoom 2; the loaders switch it to 640x360 for zoom 1 and 1920x1080
		/// for zoom 3.
		/// </summary>
		public int iBackBufferWidth = 1280;

		public int iBackBufferHeight = 720;

		public Options.FullScreenOption enFullScreen;

		public bool bDelayedWindowed;

		public bool bUseModifierKeys = true;

		public bool bUsePreload = true;

		/// <summary>
		/// -1 means none; values of 0 or more let GameButton treat input as live while the window
		/// is unfocused.
		/// </summary>
		public int iDedicatedInputDevice = -1;

		public string sLanguage = "English (default)";

		public string sLanguagePath = "";

		public int iZoom = 2;

		public bool bWasForcedIntoIPOption = true;

		public byte byPlayerBars;

		public byte byAllyBars = 1;

		public byte byEnemyBars = 2;

		public byte byDamageNumbers;

		public int iItemShareSetting = 1;

		public int iMentorshipSetting;

		public int iShowBuffIcons = 1;

		public bool bShowIpAsHost;

		public int iAllowDropInSetting = 1;

		public short iMessageDelay = 1;

		public string sAutoLoadLanguage = "";

		public int iDefaultPort = 6000;

		/// <summary>
		/// -1 means no override; see Port.
		/// </summary>
		public int iOverridePort = -1;

		/// <summary>
		/// A dedicated device (0 or more) sets XNA's InactiveSleepTime to zero, so the game does
		/// not sleep while unfocused. A negative value restores a sleep of 20 ticks, which is 2
		/// microseconds.
		/// </summary>
		public void SetDedicatedInputDevice(int iDevice)
		{
			this.iDedicatedInputDevice = iDevice;
			if (iDevice >= 0)
			{
				Program.game.InactiveSleepTime = new TimeSpan(0L);
				return;
			}
			Program.game.InactiveSleepTime = new TimeSpan(20L);
		}

		/// <summary>
		/// This and the friends-of-friends flag use the same test, so any iAllowDropInSetting above
		/// 0 enables both.
		/// </summary>
		public bool bAllowFriendsToJoinSteamGame
		{
			get
			{
				return this.iAllowDropInSetting > 0;
			}
		}

		public bool bAllowFriendsOfFriendsToJoinSteamGame
		{
			get
			{
				return this.iAllowDropInSetting > 0;
			}
		}

		/// <summary>
		/// Example: iOverridePort -1 and iDefaultPort 6000 give 6000; an override of 7000 gives
		/// 7000.
		/// </summary>
		public int Port
		{
			get
			{
				if (this.iOverridePort > -1)
				{
					return this.iOverridePort;
				}
				return this.iDefaultPort;
			}
		}

		/// <summary>
		/// Writes a label line before most values, and LoadText reads lines by position while
		/// discarding labels, so both must keep the same order. Errors from opening or writing the
		/// file propagate to the caller.
		/// </summary>
		public void SaveText()
		{
			Game1 t = Program.GetTheGame();

			FileStream stream = new FileStream(t.sAppData + "Config.txt", FileMode.Create, FileAccess.Write);
			StreamWriter writer = new StreamWriter(stream);

			writer.WriteLine("Save File Iteration");
			writer.WriteLine(20);

			writer.WriteLine("Music Volume");
			writer.WriteLine(this.fMusicVolume);
			writer.WriteLine("Sound Volume");
			writer.WriteLine(this.fSoundVolume);
			writer.WriteLine("Fullscreen [0 = windowed, 1 = fullscreen, 2 = windowed fullscreen]");
			writer.WriteLine((int)this.enFullScreen);
			writer.WriteLine("Zoom");
			writer.WriteLine(this.iZoom);
			writer.WriteLine("Enable Preload");
			writer.WriteLine(this.bUsePreload);
			writer.WriteLine("Message Delay");
			writer.WriteLine(iMessageDelay);
			// The three bar values follow the Message Delay value with no labels of their own.
			writer.WriteLine(byPlayerBars);
			writer.WriteLine(byEnemyBars);
			writer.WriteLine(byAllyBars);
			writer.WriteLine("Damage Numbers");
			writer.WriteLine(byDamageNumbers);
			writer.WriteLine("Show Buff Icons");
			writer.WriteLine(this.iShowBuffIcons);
			writer.WriteLine("Default Port");
			writer.WriteLine(this.iDefaultPort);
			writer.WriteLine("Key Bindings");
			LocalInputHelper inputHelper2 = Program.GetTheGame().xInput_Game;
			// Writes one key line and one modifier line per entry of lxAllButtons, in list order,
			// and LoadText assigns them back by index. A mouse button is stored as its enum value
			// plus 1000000, so a value of 2 is written as 1000002; keyboard keys keep their own
			// value.
			for (int i = 0; i < inputHelper2.lxAllButtons.Count; i++)
			{
				int save_key = 0;
				if (inputHelper2.lxAllButtons[i].xModifiedKey.xMainKey.bIsMouseButton)
				{
					save_key = (int)inputHelper2.lxAllButtons[i].xModifiedKey.xMainKey.mouse;
					save_key += 1000000;
				}
				else
				{
					save_key = (int)inputHelper2.lxAllButtons[i].xModifiedKey.xMainKey.key;
				}
				writer.WriteLine(save_key);
				writer.WriteLine((int)inputHelper2.lxAllButtons[i].Modifier);
			}
			writer.WriteLine("Gamepad Bindings");
			// Only the Attack, Shield, Spell01 and Spell02 gamepad buttons are saved.
			writer.WriteLine((int)inputHelper2.Attack.Button);
			writer.WriteLine((int)inputHelper2.Shield.Button);
			writer.WriteLine((int)inputHelper2.Spell01.Button);
			writer.WriteLine((int)inputHelper2.Spell02.Button);
			writer.WriteLine("Show IP as host");
			writer.WriteLine(this.bShowIpAsHost);
			writer.WriteLine("Use Steam Networking (enables connecting via IP if false)");
			writer.WriteLine(Program.game.enNetworkType == NetworkType.Steam);
			writer.WriteLine("Forced into IP due to Steam being offline");
			writer.WriteLine(this.bWasForcedIntoIPOption);
			writer.WriteLine("Selected Language");
			// sLanguage is written only while Program.game.xMiscTextGod_Override is set; otherwise
			// "English" goes out, while sLanguagePath is written either way.
			if (Program.game.xMiscTextGod_Override != null)
			{
				writer.WriteLine(this.sLanguage);
			}
			else
			{
				writer.WriteLine("English");
			}
			writer.WriteLine(this.sLanguagePath);
			writer.WriteLine("Multiplayer Item Share");
			writer.WriteLine(this.iItemShareSetting);
			writer.WriteLine("Multiplayer Mentorship");
			writer.WriteLine(this.iMentorshipSetting);
			writer.WriteLine("Multiplayer Drop In Allowed");
			writer.WriteLine(this.iAllowDropInSetting);
			writer.WriteLine("Fewer Bats");
			writer.WriteLine(this.bLoneBats);

			writer.Close();
		}

		/// <summary>
		/// Reads Config.txt in the order SaveText writes it, with each label discarded by a bare
		/// ReadLine. Fields added in later versions are read only once iConfig_Version reaches
		/// them. A missing line makes a Parse throw on null, and any settings assigned before the
		/// failure keep their new values because the catch only closes the stream.
		/// </summary>
		public bool LoadText()
		{
			Game1 t = Program.GetTheGame();
			if (!File.Exists(t.sAppData + "Config.txt"))
			{
				return false;
			}
			bool result;
			FileStream stream = null;
			try
			{
				stream = new FileStream(t.sAppData + "Config.txt", FileMode.Open, FileAccess.Read);
				StreamReader reader = new StreamReader(stream);

				reader.ReadLine();
				int iConfig_Version = int.Parse(reader.ReadLine());

				reader.ReadLine();
				float mv = float.Parse(reader.ReadLine());
				// Below version 18 volumes are square-rooted on load, so a stored 0.25 becomes
				// 0.5. A result outside 0 to 1 is ignored and the current volume stays.
				if (iConfig_Version < 18)
				{
					mv = (float)Math.Sqrt((double)mv);
				}
				if (mv >= 0f && mv <= 1f)
				{
					this.fMusicVolume = mv;
				}

				reader.ReadLine();
				float sv = float.Parse(reader.ReadLine());
				if (iConfig_Version < 18)
				{
					sv = (float)Math.Sqrt((double)sv);
				}
				if (sv >= 0f && sv <= 1f)
				{
					this.fSoundVolume = sv;
				}

				reader.ReadLine();
				this.enFullScreen = (Options.FullScreenOption)byte.Parse(reader.ReadLine());
				reader.ReadLine();
				this.iZoom = int.Parse(reader.ReadLine());
				// Any zoom other than 1 or 3 becomes 2, and the back buffer then keeps its current
				// size, 1280x720 by default.
				if (this.iZoom == 1)
				{
					this.iBackBufferWidth = 640;
					this.iBackBufferHeight = 360;
				}
				else if (this.iZoom == 3)
				{
					this.iBackBufferWidth = 1920;
					this.iBackBufferHeight = 1080;
				}
				else
				{
					this.iZoom = 2;
				}
				if (iConfig_Version >= 14)
				{
					reader.ReadLine();
					if (bool.Parse(reader.ReadLine()))
					{
						this.bUsePreload = true;
					}
					else
					{
						this.bUsePreload = false;
					}
				}
				reader.ReadLine();
				this.iMessageDelay = short.Parse(reader.ReadLine());
				this.byPlayerBars = byte.Parse(reader.ReadLine());
				this.byEnemyBars = byte.Parse(reader.ReadLine());
				if (iConfig_Version >= 14)
				{
					this.byAllyBars = byte.Parse(reader.ReadLine());
				}
				if (iConfig_Version >= 15)
				{
					reader.ReadLine();
					this.byDamageNumbers = byte.Parse(reader.ReadLine());
				}
				if (iConfig_Version >= 17)
				{
					reader.ReadLine();
					this.iShowBuffIcons = int.Parse(reader.ReadLine());
				}

				reader.ReadLine();
				this.iDefaultPort = int.Parse(reader.ReadLine());
				reader.ReadLine();

				LocalInputHelper inputHelper_Game = Program.GetTheGame().xInput_Game;
				LocalInputHelper inputHelper_Menu = Program.GetTheGame().xInput_Menu;
				// From version 12, a value of 1000000 or more is a mouse button stored with
				// SaveText's offset. The same KeyOrMouse goes to index j of both the game and menu
				// helpers, so the menu list needs at least as many entries as the game list.
				if (iConfig_Version >= 12)
				{
					for (int j = 0; j < inputHelper_Game.lxAllButtons.Count; j++)
					{
						int key = int.Parse(reader.ReadLine());
						LocalInputHelper.KeyOrMouse kom;
						if (key >= 1000000)
						{
							kom = new LocalInputHelper.KeyOrMouse((LocalInputHelper.MouseButton)(key - 1000000));
						}
						else
						{
							kom = new LocalInputHelper.KeyOrMouse((Microsoft.Xna.Framework.Input.Keys)key);
						}
						Microsoft.Xna.Framework.Input.Keys mod = (Microsoft.Xna.Framework.Input.Keys)int.Parse(reader.ReadLine());

						inputHelper_Game.lxAllButtons[j].xModifiedKey.xMainKey = kom;
						inputHelper_Game.lxAllButtons[j].Modifier = mod;
						inputHelper_Menu.lxAllButtons[j].xModifiedKey.xMainKey = kom;
						inputHelper_Menu.lxAllButtons[j].Modifier = mod;

						// Only LeftControl and LeftShift register the menu button in
						// LocalInputHelper's static lists; any other modifier adds nothing.
						if (mod == Microsoft.Xna.Framework.Input.Keys.LeftControl)
						{
							LocalInputHelper.lxBoundWithControl.Add(inputHelper_Menu.lxAllButtons[j]);
						}
						if (mod == Microsoft.Xna.Framework.Input.Keys.LeftShift)
						{
							LocalInputHelper.lxBoundWithShift.Add(inputHelper_Menu.lxAllButtons[j]);
						}
					}
				}
				else
				{
					// Before version 12 the lines hold plain key values with no mouse offset, set
					// through the Key property.
					for (int i = 0; i < inputHelper_Game.lxAllButtons.Count; i++)
					{
						Microsoft.Xna.Framework.Input.Keys key2 = (Microsoft.Xna.Framework.Input.Keys)int.Parse(reader.ReadLine());
						Microsoft.Xna.Framework.Input.Keys mod2 = (Microsoft.Xna.Framework.Input.Keys)int.Parse(reader.ReadLine());
						inputHelper_Game.lxAllButtons[i].Key = key2;
						inputHelper_Game.lxAllButtons[i].Modifier = mod2;
						inputHelper_Menu.lxAllButtons[i].Key = key2;
						inputHelper_Menu.lxAllButtons[i].Modifier = mod2;
						if (mod2 == Microsoft.Xna.Framework.Input.Keys.LeftControl)
						{
							LocalInputHelper.lxBoundWithControl.Add(inputHelper_Menu.lxAllButtons[i]);
						}
						if (mod2 == Microsoft.Xna.Framework.Input.Keys.LeftShift)
						{
							LocalInputHelper.lxBoundWithShift.Add(inputHelper_Menu.lxAllButtons[i]);
						}
					}
				}

				if (iConfig_Version >= 13)
				{
					reader.ReadLine();
					inputHelper_Game.Attack.Button = (Microsoft.Xna.Framework.Input.Buttons)int.Parse(reader.ReadLine());
					inputHelper_Game.Shield.Button = (Microsoft.Xna.Framework.Input.Buttons)int.Parse(reader.ReadLine());
					inputHelper_Game.Spell01.Button = (Microsoft.Xna.Framework.Input.Buttons)int.Parse(reader.ReadLine());
					inputHelper_Game.Spell02.Button = (Microsoft.Xna.Framework.Input.Buttons)int.Parse(reader.ReadLine());

					inputHelper_Menu.Attack.Button = inputHelper_Game.Attack.Button;
					inputHelper_Menu.Shield.Button = inputHelper_Game.Shield.Button;
					inputHelper_Menu.Spell01.Button = inputHelper_Game.Spell01.Button;
					inputHelper_Menu.Spell02.Button = inputHelper_Game.Spell02.Button;
				}
				// Files below version 20 get L1 reset to Space with no modifier in both helpers,
				// replacing whatever the binding lines gave it.
				if (iConfig_Version < 20)
				{
					inputHelper_Game = Program.GetTheGame().xInput_Game;
					inputHelper_Game.L1.Key = Microsoft.Xna.Framework.Input.Keys.Space;
					inputHelper_Game.L1.Modifier = Microsoft.Xna.Framework.Input.Keys.None;

					inputHelper_Game = Program.GetTheGame().xInput_Menu;
					inputHelper_Game.L1.Key = Microsoft.Xna.Framework.Input.Keys.Space;
					inputHelper_Game.L1.Modifier = Microsoft.Xna.Framework.Input.Keys.None;
				}
				if (iConfig_Version >= 7)
				{
					reader.ReadLine();
					this.bShowIpAsHost = bool.Parse(reader.ReadLine());
				}
				bool bLoadedIP = false;
				// A true flag picks Steam only when SteamworksMan.bUsingSteam is true; without
				// Steam it leaves the network type unchanged and sets bLoadedIP. A false flag
				// picks Lidgren.
				if (iConfig_Version >= 8)
				{
					reader.ReadLine();
					if (bool.Parse(reader.ReadLine()))
					{
						if (SteamworksMan.bUsingSteam)
						{
							Program.game.enNetworkType = NetworkType.Steam;
						}
						else
						{
							bLoadedIP = true;
						}
					}
					else
					{
						Program.game.enNetworkType = NetworkType.Lidgren;
					}
				}
				// From version 16 the stored flag decides bWasForcedIntoIPOption: true with Steam
				// in use switches to Steam and clears it, true without Steam sets it, and false
				// clears it. Older files clear it only if the network type is already Steam.
				if (iConfig_Version >= 16)
				{
					reader.ReadLine();
					if (bool.Parse(reader.ReadLine()))
					{
						if (SteamworksMan.bUsingSteam)
						{
							Program.game.enNetworkType = NetworkType.Steam;
							this.bWasForcedIntoIPOption = false;
						}
						else
						{
							this.bWasForcedIntoIPOption = true;
						}
					}
					else
					{
						this.bWasForcedIntoIPOption = false;
					}
				}
				else if (Program.game.enNetworkType == NetworkType.Steam)
				{
					this.bWasForcedIntoIPOption = false;
				}
				// bLoadedIP wins over both branches above, so a file asking for Steam while Steam
				// is not in use ends with the flag set.
				if (bLoadedIP)
				{
					this.bWasForcedIntoIPOption = true;
				}

				if (iConfig_Version >= 9)
				{
					reader.ReadLine();
					string load_language = reader.ReadLine();
					// "English" is never copied into sLanguage, so the current value stays. Only
					// another name sets it and, from version 11, makes the stored path the
					// sAutoLoadLanguage.
					if (load_language != "English")
					{
						this.sLanguage = load_language;
					}
					if (iConfig_Version >= 11)
					{
						this.sLanguagePath = reader.ReadLine();
						if (load_language != "English")
						{
							this.sAutoLoadLanguage = this.sLanguagePath;
						}
					}
				}
				if (iConfig_Version >= 10)
				{
					reader.ReadLine();
					this.iItemShareSetting = int.Parse(reader.ReadLine());
					reader.ReadLine();
					this.iMentorshipSetting = int.Parse(reader.ReadLine());
					reader.ReadLine();
					this.iAllowDropInSetting = int.Parse(reader.ReadLine());
				}
				if (iConfig_Version >= 19)
				{
					reader.ReadLine();
					if (bool.Parse(reader.ReadLine()))
					{
						this.bLoneBats = true;
					}
					else
					{
						this.bLoneBats = false;
					}
				}

				// Closing the reader also closes the underlying stream.
				reader.Close();
			}
			catch
			{
				if (stream != null)
				{
					stream.Close();
				}
				result = false;
				return result;
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Writes version 20, then the volume, display, message-delay, bar and port values, then a
		/// key and modifier per game-helper button. For a version-20 file, LoadBinary reads up to
		/// the port and no binding entries.
		/// </summary>
		public void SaveBinary()
		{
			Game1 game_Main = Program.GetTheGame();
			FileStream stream = new FileStream(game_Main.sAppData + "Config.cfg", FileMode.Create, FileAccess.Write);
			BinaryWriter write_Configs = new BinaryWriter(stream);

			write_Configs.Write(20);
			write_Configs.Write(this.fMusicVolume);
			write_Configs.Write(this.fSoundVolume);
			write_Configs.Write((byte)this.enFullScreen);
			write_Configs.Write(this.iZoom);
			write_Configs.Write(this.iMessageDelay);
			write_Configs.Write(this.byPlayerBars);
			write_Configs.Write(this.byEnemyBars);
			write_Configs.Write(this.iDefaultPort);

			LocalInputHelper inputHelper2 = Program.GetTheGame().xInput_Game;
			for (int i = 0; i < inputHelper2.lxAllButtons.Count; i++)
			{
				write_Configs.Write((int)inputHelper2.lxAllButtons[i].Key);
				write_Configs.Write((int)inputHelper2.lxAllButtons[i].Modifier);
			}
			write_Configs.Close();
		}

		public bool LoadBinary()
		{
			Game1 game_Main = Program.GetTheGame();
			if (!File.Exists(game_Main.sAppData + "Config.cfg"))
			{
				return false;
			}
			FileStream stream = null;
			try
			{
				stream = new FileStream(game_Main.sAppData + "Config.cfg", FileMode.Open, FileAccess.Read);
				BinaryReader read_Configs = new BinaryReader(stream);

				int iConfig_Version = read_Configs.ReadInt32();
				this.fMusicVolume = read_Configs.ReadSingle();
				this.fSoundVolume = read_Configs.ReadSingle();
				// Before version 4 a bool sat where the fullscreen byte is now; it is read and
				// dropped to keep the position.
				if (iConfig_Version >= 4)
				{
					this.enFullScreen = (Options.FullScreenOption)read_Configs.ReadByte();
				}
				else
				{
					read_Configs.ReadBoolean();
				}
				this.iZoom = read_Configs.ReadInt32();
				if (this.iZoom == 1)
				{
					this.iBackBufferWidth = 640;
					this.iBackBufferHeight = 360;
				}
				else if (this.iZoom == 3)
				{
					this.iBackBufferWidth = 1920;
					this.iBackBufferHeight = 1080;
				}
				else
				{
					this.iZoom = 2;
				}
				this.iMessageDelay = read_Configs.ReadInt16();

				if (iConfig_Version >= 2)
				{
					this.byPlayerBars = read_Configs.ReadByte();
					this.byEnemyBars = read_Configs.ReadByte();
				}
				if (iConfig_Version >= 6)
				{
					this.iDefaultPort = read_Configs.ReadInt32();
				}
				// Versions 3 and 4 stored one key per button and version 5 a key and modifier;
				// bindings are read for no other version.
				if (iConfig_Version >= 3 && iConfig_Version < 5)
				{
					LocalInputHelper inputHelper_Game = Program.GetTheGame().xInput_Game;
					LocalInputHelper inputHelper_Menu = Program.GetTheGame().xInput_Menu;
					for (int j = 0; j < inputHelper_Game.lxAllButtons.Count; j++)
					{
						Microsoft.Xna.Framework.Input.Keys key = (Microsoft.Xna.Framework.Input.Keys)read_Configs.ReadInt32();
						inputHelper_Game.lxAllButtons[j].Key = key;
						inputHelper_Menu.lxAllButtons[j].Key = key;
					}
				}
				else if (iConfig_Version == 5)
				{
					LocalInputHelper inputHelper_Game2 = Program.GetTheGame().xInput_Game;
					LocalInputHelper inputHelper_Menu2 = Program.GetTheGame().xInput_Menu;
					for (int k = 0; k < inputHelper_Game2.lxAllButtons.Count; k++)
					{
						Microsoft.Xna.Framework.Input.Keys key2 = (Microsoft.Xna.Framework.Input.Keys)read_Configs.ReadInt32();
						Microsoft.Xna.Framework.Input.Keys mod = (Microsoft.Xna.Framework.Input.Keys)read_Configs.ReadInt32();
						inputHelper_Game2.lxAllButtons[k].Key = key2;
						inputHelper_Game2.lxAllButtons[k].Modifier = mod;
						inputHelper_Menu2.lxAllButtons[k].Key = key2;
						inputHelper_Menu2.lxAllButtons[k].Modifier = mod;
						if (mod == Microsoft.Xna.Framework.Input.Keys.LeftControl)
						{
							LocalInputHelper.lxBoundWithControl.Add(inputHelper_Menu2.lxAllButtons[k]);
						}
						if (mod == Microsoft.Xna.Framework.Input.Keys.LeftShift)
						{
							LocalInputHelper.lxBoundWithShift.Add(inputHelper_Menu2.lxAllButtons[k]);
						}
					}
				}
				// As in LoadText, files below version 20 get L1 reset to Space without a modifier
				// in both helpers.
				if (iConfig_Version < 20)
				{
					LocalInputHelper inputHelper_Game3 = Program.GetTheGame().xInput_Game;
					inputHelper_Game3.L1.Key = Microsoft.Xna.Framework.Input.Keys.Space;
					inputHelper_Game3.L1.Modifier = Microsoft.Xna.Framework.Input.Keys.None;

					inputHelper_Game3 = Program.GetTheGame().xInput_Menu;
					inputHelper_Game3.L1.Key = Microsoft.Xna.Framework.Input.Keys.Space;
					inputHelper_Game3.L1.Modifier = Microsoft.Xna.Framework.Input.Keys.None;
				}

				read_Configs.Close();
			}
			catch
			{
				// Values assigned before the failing read keep their new state; only the stream is
				// closed.
				if (stream != null)
				{
					stream.Close();
				}
				return false;
			}
			return true;
		}
	}
}
