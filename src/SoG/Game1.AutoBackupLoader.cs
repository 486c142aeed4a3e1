/*
 * Restores a save slot from timestamped backup folders after a corrupt load. LoadBackupsFromSlot
 * first copies the slot's current character and world files aside under a random badload ID. It
 * then searches the folders under Backups whose name ends with the slot digit, taking the newest
 * folder first and the newest character file first within it. Each candidate is copied into
 * scratch slot 1337 and run through the game's own character and world loaders, and the first pair
 * that loads is copied over the slot. Results are left in static fields and a main-menu popup
 * value, and the steps are appended to a log that is written out at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace SoG
{
public partial class Game1 : Microsoft.Xna.Framework.Game
{
	/// <summary>
	/// These callback shapes carry the hit entity, the incoming damage and a type byte.
	/// </summary>
	public delegate void PlayerDamageRecall(PlayerView xView, int iInDamage, byte byType);
	public delegate void EnemyDamageRecall(Enemy x, int iInDamage, byte byType);
	public delegate void GenericEnemyEvent(Enemy x);

	#region AutoBackupLoader

	public class AutoBackupLoader
	{
		static string sCurrentWorkingFolder = "";
		static List<string> lsAllRelevantFolders = new List<string>();
		static List<string> lsAllRelevantBackupFiles = new List<string>();
		static List<string> lsDateSortedAvailableFilesInFolder = new List<string>();
		/// <summary>
		/// Holds the slot being restored and is set at the start of LoadBackupsFromSlot.
		/// </summary>
		public static int iTheSlot = 0;

		public static bool bRestoreSuccessful = false;
		/// <summary>
		/// This is read before the restore runs. When true, the log line blames world corruption,
		/// and on failure the slot's character file is kept rather than deleted.
		/// </summary>
		public static bool bCharacterValid = false;
		public static bool bWorldValid = false;
		public static DateTime dateChosenBackup = DateTime.MinValue;
		public static DateTime dateCorruptedSave = DateTime.MinValue;
		/// <summary>
		/// Stays at TimeSpan.MinValue unless a corrupt save was archived and a backup was restored.
		/// In that case it is the corrupted save's time minus the chosen backup's time.
		/// </summary>
		public static TimeSpan timeLost = TimeSpan.MinValue;
		public static void LoadBackupsFromSlot(int iSlot)
		{
			string sAppData = Program.game.sAppData;
			AutoBackupLoader.iTheSlot = iSlot;			
			Log.sLogMessage = "";
			Log.AddLine("");
			Log.AddLine(DateTime.Now.ToString() + ") ENTRY START");
			Log.AddLine(DateTime.Now.ToString() + ") Attempting backup restoration of slot " + iSlot + " due to " + ((AutoBackupLoader.bCharacterValid) ? "world" : "character") + " corruption");
			if (Program.game.sSaveAndLoadErrorMessage != "")
			{
				Log.AddLine(DateTime.Now.ToString() + ") Load error type: " + Program.game.sSaveAndLoadErrorMessage);
			}
			//first back up the old infected saves
			bool bCorruptCharBackedUp = false;
			// The archived .cha and .wld pair share one ID in 0..99. File.Copy runs with overwrite
			// on, so an earlier archive with the same ID is replaced.
			int iBadLoadID = CAS.RandomInLogic.Next(100);
			Log.AddLine(DateTime.Now.ToString() + ") Bad Load Archived with ID " + iBadLoadID);
			if (File.Exists(sAppData + "Characters/" + iSlot + ".cha"))
			{				
				bCorruptCharBackedUp = true;
				dateCorruptedSave = File.GetLastWriteTime(sAppData + "Characters/" + iSlot + ".cha");
				string sSourceLocation = sAppData + "Characters/" + iSlot + ".cha";
				File.Copy(sSourceLocation, sAppData + "Characters/badload_slot" + iSlot + "_" + iBadLoadID + ".cha", true);
			}
			if (File.Exists(sAppData + "Worlds/" + iSlot + ".wld"))
			{
				// Time lost is measured from the character file when one exists, and from the
				// world file only as a fallback.
				if (!bCorruptCharBackedUp)
				{					
					bCorruptCharBackedUp = true;
					dateCorruptedSave = File.GetLastWriteTime(sAppData + "Worlds/" + iSlot + ".wld");
				}
				string sSourceLocation = sAppData + "Worlds/" + iSlot + ".wld";
				File.Copy(sSourceLocation, sAppData + "Worlds/badload_slot" + iSlot + "_" + iBadLoadID + ".wld", true);
			}
			AutoBackupLoader.bWorldValid = false;
			AutoBackupLoader.bRestoreSuccessful = false;
			Program.game.xGlobalData.xMainMenuData.iBackupRestoreSlot = iSlot;			

			string sBackupFolderPath = sAppData + "Backups";
			if (!Directory.Exists(sBackupFolderPath))
			{
				Directory.CreateDirectory(sBackupFolderPath);
			}
			string[] sDirectories = Directory.GetDirectories(sBackupFolderPath);
			List<string> sValidDirectories = new List<string>();
			for (int i = 0; i < sDirectories.Length; i++)
			{
				// A folder matches when its full path ends in a digit equal to the slot, so a path
				// ending in '2' matches slot 2. Only that last character is compared.
				if (sDirectories[i].Length >= 5)
				{ 
					char cLast = sDirectories[i][sDirectories[i].Length-1];
					if (Char.IsNumber(cLast))
					{
						if (Char.GetNumericValue(cLast) == iSlot)
						{
							sValidDirectories.Add(sDirectories[i]);
						}
					}
				}
			}
			int iPasses = 0;
			int iFilesParsed = 0;
			string sTheRelevantFile = "";
			// Each outer pass takes the most recently written remaining folder, removes it from
			// the list so it is not retried, and scans its character files. The loop ends on
			// success or when no folders remain.
			while (!AutoBackupLoader.bRestoreSuccessful)
			{
				//get most recent folder and find which files have files in it
				DateTime dateLatestFolder = DateTime.MinValue;
				string sLatestFolder = "";
				for (int i = 0; i < sValidDirectories.Count; i++)
				{
					DateTime dateCurrent = Directory.GetLastWriteTime(sValidDirectories[i]);
					if (dateCurrent > dateLatestFolder)
					{
						dateLatestFolder = dateCurrent;
						sLatestFolder = sValidDirectories[i];
					}
				}
				if (sLatestFolder == "")
				{
					if (iPasses == 0)
					{
						Log.AddLine(DateTime.Now.ToString() + ") No backup folder found");
					}
					break;
				}
				iPasses++;
				sValidDirectories.Remove(sLatestFolder);
				string[] sCharFiles = Directory.GetFiles(sLatestFolder, "*.cha");
				List<string> sCharFilesValid = new List<string>(sCharFiles);
				// This loop tries the folder's .cha files newest first. A failed load hits
				// continue, which comes back here to try the next-newest file, and running out of
				// files falls back to the next folder.
				while (!AutoBackupLoader.bRestoreSuccessful)
				{
					dateLatestFolder = DateTime.MinValue;
					sTheRelevantFile = "";
					for (int i = 0; i < sCharFilesValid.Count; i++)
					{
						DateTime dateCurrent = File.GetLastWriteTime(sCharFilesValid[i]);
						if (dateCurrent > dateLatestFolder)
						{
							dateLatestFolder = dateCurrent;
							sTheRelevantFile = sCharFilesValid[i];
						}
					}
					if (sTheRelevantFile == "")
					{
						break;
					}
					iFilesParsed++;
					sCharFilesValid.Remove(sTheRelevantFile);
					bool bCharacterValid = false;
					bool bWorldValid = false;
					//get rid of cha, add wld to find world file
					string sWorldTemp = sTheRelevantFile.Substring(0, sTheRelevantFile.Length - 4);
					string sWorldFile = sWorldTemp + ".wld";
					// When no matching world file exists, the world counts as already valid, so
					// only the character is restored from this candidate.
					if (!File.Exists(sWorldFile))
					{
						bWorldValid = true;
					}
					if (!bCharacterValid)
					{
						// The candidate is loaded through scratch slot 1337 first. The real slot
						// is overwritten only after the loader accepts the file and the player has
						// a non-empty nickname.
						File.Copy(sTheRelevantFile, sAppData + "Characters/1337.cha", true);
						Program.game.xLocalPlayer = new PlayerView();
						if (Program.game._Loading_LoadCharacterFromFile(1337, false) && Program.game.xLocalPlayer.sNetworkNickname != "")
						{
							bCharacterValid = true;
							File.Copy(sTheRelevantFile, sAppData + "Characters/" + iSlot + ".cha", true);
							if (bWorldValid)
							{
								// dateLatestFolder now holds the chosen character file's write
								// time, because the file scan above reused it.
								dateChosenBackup = dateLatestFolder;
							}
						}
						else
						{
							Log.AddLine(DateTime.Now.ToString() + ") Failed character restore from file " + sTheRelevantFile.Replace(sAppData, ""));
							continue;
						}
					}
					if (!bWorldValid)
					{
						// The world candidate is also proven through slot 1337 before it replaces
						// the slot's world file.
						File.Copy(sWorldFile, sAppData + "Worlds/1337.wld", true);
						Program.game.xGameSessionData = new GameSessionData();
						if (Program.game._Loading_LoadWorldFromFile(1337))
						{
							bWorldValid = true;
							File.Copy(sWorldFile, sAppData + "Worlds/" + iSlot + ".wld", true);
							dateChosenBackup = dateLatestFolder;
						}
						else
						{
							Log.AddLine(DateTime.Now.ToString() + ") Failed world restore from file " + sWorldFile.Replace(sAppData, ""));
							continue;
						}
					}				
					//Backup slot is valid now. Terminate!
					AutoBackupLoader.bRestoreSuccessful = true;
					break;
				}
			}			
			if (AutoBackupLoader.bRestoreSuccessful)
			{
				//We at least found one instance, meaning both a character and world file, valid
				//Send a popup message
				if (bCorruptCharBackedUp)
				{					
					// For example, a corrupt save written at 18:00 and a chosen backup file from
					// 17:30 give 30 minutes lost.
					timeLost = dateCorruptedSave - dateChosenBackup;
				}
				Program.game.xGlobalData.xMainMenuData.iSaveRecoveredPopup = 1;
				Log.AddLine(DateTime.Now.ToString() + ") Successfully restored backup of slot " + iSlot + " using file '" + sTheRelevantFile.Replace(sAppData, "") + "' from " + dateChosenBackup.ToString());

			}
			else
			{
				// The popup value is set to 1 on both outcomes.
				Program.game.xGlobalData.xMainMenuData.iSaveRecoveredPopup = 1;
				Log.AddLine(DateTime.Now.ToString() + ") Failed backup restoration of slot " + iSlot);					
				// This reads the static flag, not the loop's local one, so the slot's character
				// file survives when it was judged valid before the restore began.
				if (!bCharacterValid)
				{
					if (File.Exists(sAppData + "Characters/" + iSlot + ".cha"))
					{
						File.Delete(sAppData + "Characters/" + iSlot + ".cha");
					}
				}
                // The slot's world file is removed on every failed restore.
                if (File.Exists(sAppData + "Worlds/" + iSlot + ".wld"))
                {
                    File.Delete(sAppData + "Worlds/" + iSlot + ".wld");
                }
			}
			Log.AddLine(DateTime.Now.ToString() + ") ENTRY END");
			Log.Output(sAppData + "Backup Restoration Log", false, true);
		}

		public static void LoadArcadeModeBackup()
		{
			
		}

	}

	#endregion AutoBackupLoader
}
}
