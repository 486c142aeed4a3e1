/*
 * Gives static shortcuts into the single game instance reached through Program.game, so most
 * members just read one field of its level master, session data, network info or local player. The
 * only state kept here is the debug flags: a static set of strings that ToggleDebugFlag adds to
 * and removes from, and that the two IsDebugFlagSet methods read. Several getters choose their
 * source by game mode or network role. A few fall back to null, zero, an empty string or a default
 * value when a key is missing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoG
{
     // Contains all the application specific syntactic sugar to get access to lots of stuff. 
public partial class CAS
{
    /// <summary>
    /// Shared by all callers, this set holds the name of each debug flag that is switched on, so a
    /// name is either present once or absent.
    /// </summary>
    static HashSet<string> _lsDebugStrings = new HashSet<string>();

    /// <summary>
    /// Checks only the flag set, so it answers even when bUseDebugInRelease is off; AddChatMessage
    /// relies on this for its nochat flag.
    /// </summary>
    public static bool IsDebugFlagSet_Release(string sString)
    {        
        return _lsDebugStrings.Contains(sString);
    }

    /// <summary>
    /// Returns false for every flag while bUseDebugInRelease is off, even after the flag was
    /// toggled on. The set still keeps the flag, so turning the setting on later makes it count
    /// again.
    /// </summary>
    public static bool IsDebugFlagSet(string sString)
    {
        if (!Program.game.bUseDebugInRelease)
        {
            return false;
        }
        return _lsDebugStrings.Contains(sString);
    }

    /// <summary>
    /// Flips the flag: a name in the set is removed and an absent one is added, so two calls in a
    /// row restore the previous state.
    /// </summary>
    public static void ToggleDebugFlag(string sString)
    {
        if (_lsDebugStrings.Contains(sString))
        {
            _lsDebugStrings.Remove(sString);
        }
        else
        {
            _lsDebugStrings.Add(sString);
        }
    }

    // Notably, can return null.
    public static IEntity GetNamedEntity(NPCCodex.NPCTypes enKey)
    {
        if(!Program.game.xLevelMaster.denxNamedEntities.ContainsKey(enKey))
        {
            return null;
        }
        else
        {
            return Program.game.xLevelMaster.denxNamedEntities[enKey];
        }
    }
    
    public static bool PVPEnabled { get { return Program.game.xGameSessionData.bPvPEnabled; } }
    public static Camera Camera { get { return Program.game.xCamera; } }
    public static NetworkType NetworkType { get { return Program.game.enNetworkType; } }
    public static StateMaster.GameModes GameMode { get { return Program.game.xStateMaster.enGameMode; } }
    public static PlayerView LocalPlayer { get { return Program.game.xLocalPlayer; } }
    public static int NumberOfPlayers { get { return Program.game.dixPlayers.Count; } }
    /// <summary>
    /// Counts players whose view stats are not marked dead, so the result runs from zero up to
    /// NumberOfPlayers, and the local player counts like any other.
    /// </summary>
    public static int NumberOfLivingPlayers
    {
        get
        {
            int iLiving = 0;
            foreach (PlayerView view in Program.game.dixPlayers.Values)
            {
                if (!view.xViewStats.bIsDead)
                {
                    iLiving += 1;
                }
            }
            return iLiving;
        }
    }
    public static ContentManager RegionContent { get { return Program.game.xLevelMaster.contRegionContent; } }
    public static ContentManager GlobalContent { get { return Program.game.Content; } }
    public static Random RandomInVisual { get { return Program.game.randomInVisual; } }
    public static Random RandomInLogic { get { return Program.game.randomInLogic; } }
    public static GameSessionData.RogueLikeSession RogueLikeSession { get { return Program.game.xGameSessionData.xRogueLikeSession; } }
    /// <summary>
    /// Null outside RogueLike mode, so callers in story mode must check it before use.
    /// </summary>
    public static RogueLikeMode.Room CurrentRoom
    {
        get
        {
            if (GameMode != StateMaster.GameModes.RogueLike)
            {
                return null;
            }
            else
            {
                return Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;
            }
        }
    }
    public static GlobalData.RogueLikePersistentData LocalRogueLikeData { get { return Program.game.xGlobalData.xLocalRoguelikeData; } }
    public static GlobalData.RogueLikePersistentData WorldRogueLikeData { get { return Program.game.xGlobalData.WorldRelevantData; } }

    /// <summary>
    /// Returns the localized override texture registered under sHandle, or txDefault when none is
    /// registered.
    /// </summary>
    public static Texture2D GetTranslatedTextureIfAny(string sHandle, Texture2D txDefault)
    {        
        if (!RenderMaster.xLocalizedTextures.dstxOverrideTextures.ContainsKey(sHandle))
        {
            return txDefault;
        }
        else
        {
            return RenderMaster.xLocalizedTextures.dstxOverrideTextures[sHandle];
        }
    }

    /// <summary>
    /// Story mode reads the current level's region and stays NotLoaded when no level is loaded;
    /// every other mode takes the region from the roguelike session.
    /// </summary>
    public static Level.WorldRegion CurrentRegion
    {
        get
        {
            Level.WorldRegion enRegion = Level.WorldRegion.NotLoaded;
            if (GameMode == StateMaster.GameModes.Story)
            {
                if (Program.game.xLevelMaster.xCurrentLevel != null)
                {
                    enRegion = Program.game.xLevelMaster.xCurrentLevel.enRegion;
                }
            }
            else
            {
                enRegion = RogueLikeSession.enCurrentRegion;
            }
            
            return enRegion;
        }
    }

    /// <summary>
    /// Indexes the effects dictionary directly, so an unknown key throws KeyNotFoundException
    /// rather than returning null.
    /// </summary>
    public static Effect GetShader(string sKey)
    {
        return Program.game.dsxEffects[sKey].xEffect;
    }
    public static Level.ZoneEnum CurrentZone { get { return Program.game.xLevelMaster.xCurrentLevel.enZone; } }
    public static int ClientDelayInFrames { get { return Program.game.xNetworkInfo.ClientDelayInFrames; } }
    /// <summary>
    /// Only the server measures this; other roles get 0. Each remote player's reported ping is
    /// converted from milliseconds to 60-per-second frames and truncated: 50 ms gives 0.05 / (1/60)
    /// = 3 frames, and 40 ms gives 2.4, cut to 2. The largest value wins, and with no remote
    /// players the result is 0.
    /// </summary>
    public static int FrameDelayOfWorstClient
    {
        get
        {
            if (NetworkRole != NetworkHelperInterface.NetworkRole.Server)
            {
                return 0;
            }
            int iMax = 0;
            foreach (PlayerView view in Program.game.dixPlayers.Values)
            {
                if (view == LocalPlayer)
                {
                    continue;
                }
                int iRemote = (int)(view.iReportedPing / 1000f / (1f / 60f));
                if (iRemote > iMax)
                {
                    iMax = iRemote;
                }
            }
            return iMax;
        }
    }

    /// <summary>
    /// A missing key yields 0, so callers cannot tell a stored 0 from an unset key.
    /// </summary>
    public static float GetPersistentValue(string sKey)
    {
        if (!Program.game.xGameSessionData.dsfArbitraryPersistentValues.ContainsKey(sKey))
        {
            return 0f;
        }
        else
        {
            return Program.game.xGameSessionData.dsfArbitraryPersistentValues[sKey];
        }
    }

    /// <summary>
    /// Adds the key, or overwrites its earlier value if it already exists.
    /// </summary>
    public static void SetPersistentValue(string sKey, float fValue)
    {
        Program.game.xGameSessionData.dsfArbitraryPersistentValues[sKey] = fValue;
    }
    
    public static bool DebugAssert(bool bStatement = true)
    {
        return false;
    }

    public static int DifficultyModifier { get { return Program.game._Enemy_GetDifficultyModifier(); } }
    public static int DifficultySetting { get { return GameSessionData.iBaseDifficulty; } }

    /// <summary>Base difficulty values: 0 is Normal, and every setting above it counts as Hero.</summary>
    public static class Difficulties
    {
        public const int Hero = 1;
    }

    /// <summary>
    /// Searches only the local player's quest log.
    /// </summary>
    public static bool IsQuestCompleted(Quests.QuestCodex.QuestID enID)
    {
        return Program.game.xLocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(enID) != null;
    }
    
    public static bool IsQuestActive(Quests.QuestCodex.QuestID enID)
    {
        return Program.game.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(enID) != null;
    }

    public static Quests.Quest GetQuestInstanceIfAny(Quests.QuestCodex.QuestID enID)
    {
        return Program.game.xLocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(enID);
    }

    /// <summary>
    /// Looks only at active quests, so a quest that is already completed or never started returns
    /// false. byObjective indexes the objectives list directly.
    /// </summary>
    public static bool IsQuestObjectiveCompleted(Quests.QuestCodex.QuestID enID, byte byObjective)
    {
        Quests.Quest xQuest = GetQuestInstanceIfAny(enID);
        if (xQuest != null && xQuest.lxObjectives[byObjective].bFinished)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    public static string GetLibraryText(string sCategory, string sID)
    {
        return Program.game.MiscTextLibrary_GetText(sCategory, sID);
    }

    /// <summary>
    /// Returns the font category named by the override text entry, or an empty string when no
    /// override library is loaded or the library lacks the category or the ID.
    /// </summary>
    public static string GetMiscTextFontName(string sCategory, string sID)
    {
        string sFontCategory = "";
        MiscTextGod miscTextGod_Override = Program.game.xMiscTextGod_Override;
        if (miscTextGod_Override != null && (miscTextGod_Override.dsxTextCollections.ContainsKey(sCategory) && miscTextGod_Override.dsxTextCollections[sCategory].dsxTexts.ContainsKey(sID)))
        {
            sFontCategory = miscTextGod_Override.dsxTextCollections[sCategory].dsxTexts[sID].sOverrideFontCategory;
        }
        return sFontCategory;
    }

    /// <summary>
    /// Starts from the default font, and only when an override translation exists asks FontManager
    /// for the entry's font category, passing enDefault along.
    /// </summary>
    public static SpriteFont GetAppropriateFont(string sCategory, string sID, FontManager.FontType enDefault)
    {
        SpriteFont font = FontManager.GetFont(enDefault);
        if (TranslationExists(sCategory, sID))
        {
            string sGobal = GetMiscTextFontName(sCategory, sID);
            font = FontManager.GetFontByCategory(sGobal, enDefault);
        }
        return font;
    }

    /// <summary>
    /// True only when an override library exists and holds both the category and the ID within it,
    /// the same test GetMiscTextFontName uses.
    /// </summary>
    public static bool TranslationExists(string sCategory, string sID)
    {
        MiscTextGod miscTextGod_Override = Program.game.xMiscTextGod_Override;
        return miscTextGod_Override != null && (miscTextGod_Override.dsxTextCollections.ContainsKey(sCategory) && miscTextGod_Override.dsxTextCollections[sCategory].dsxTexts.ContainsKey(sID));
    }

    public static Replay RecordingReplay { get { return Program.game.xInput_Game.xRecordingReplay; } }
    public static Replay PlayingReplay { get { return Program.game.xInput_Game.xPlayingReplay; } }
    /// <summary>
    /// With no replay playing this is always true. During playback the loaded replay's version must
    /// reach the threshold: a threshold of 5 against version 4 gives false.
    /// </summary>
    public static bool ReplayAllowed(int iVersionThreshold)
    {
        return PlayingReplay == null || Replay.LoadedVersion >= iVersionThreshold;
    }

    public static RenderMaster.LocalizedTextures LocTextures { get { return RenderMaster.xLocalizedTextures; } }
    public static NetworkHelperInterface.NetworkRole NetworkRole { get { return Program.game.xNetworkInfo.enCurrentRole; } }
    public static HashSet<FlagCodex.FlagID> Flags { get { return Program.game.xGameSessionData.henActiveFlags; } }
    public static HashSet<FlagCodex.FlagID> ArcadeFlags { get { return Program.game.xGlobalData.WorldRelevantData.henActiveFlags; } }

    public static SoundSystem SoundSystem { get { return Program.game.xSoundSystem; } }

    /// <summary>
    /// The message is dropped when the nochat flag is set or there is no chat window; the false
    /// passed with it is forwarded unchanged.
    /// </summary>
    public static void AddChatMessage(string sMessage)
    {
        if(CAS.IsDebugFlagSet_Release("nochat"))
        {
            return;
        }
        if (Program.game.xNetworkInfo.xChatWindow != null)
        {
            Program.game.xNetworkInfo.xChatWindow.AddMessage(new ChatMessage(sMessage), false);
        }
    }

    public static void DebugChat(string sMessage)
    {
    }
}
}
