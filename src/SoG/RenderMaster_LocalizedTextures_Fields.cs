/*
 * Holds one language's text textures for the main menu, in-game menus, notices, Arcade screens,
 * housing and shops, along with a per-language map of override textures and a list of loaded
 * derived textures. Field initializers create the list and the map before the constructor body
 * runs. The constructor then passes one asset path to the main-menu loader and afterwards to the
 * in-game loader, and gives each the default instance held in RenderMaster. The static flag is
 * shared by every instance, so it is not tied to any one language.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class RenderMaster
    {
        public partial class LocalizedTextures
        {
            /// <summary>
            /// While set, each text texture made also goes into the list of textures remade after a
            /// graphics adapter reset.
            /// </summary>
            public static bool bAddToList;

            /// <summary>
            /// Each instance gets its own empty list from this initializer, so the list already
            /// exists when the loaders called from the constructor run; nothing in this part of the
            /// class adds to it.
            /// </summary>
            public List<DerivedTexture> lxLoaded = new List<DerivedTexture>();

            /// <summary>
            /// Textures of this language that replace the default ones, by handle.
            /// </summary>
            public Dictionary<string, Texture2D> dstxOverrideTextures = new Dictionary<string, Texture2D>();

            /// <summary>
            /// The only field of type StaticTextAsTexture here; it has no initializer, so it keeps
            /// its type's default value until something assigns it.
            /// </summary>
            public StaticTextAsTexture txTestTextensMask;

            /// <summary>
            /// Every field from here through txArcadeMode_CatalystAwakening is a
            /// LibraryTextAsTexture with no initializer, and the constructor body assigns none of
            /// them itself, so each keeps its type's default value unless the loaders or other code
            /// set it; code that reads one must run after that has happened.
            /// </summary>
            public LibraryTextAsTexture txMainMenu_StoryMode;
            public LibraryTextAsTexture txMainMenu_HighScore;
            public LibraryTextAsTexture txMainMenu_ArcadeMode;
            public LibraryTextAsTexture txMainMenu_Options;
            public LibraryTextAsTexture txMainMenu_Quit;
            public LibraryTextAsTexture txMainMenu_SinglePlayer;
            public LibraryTextAsTexture txMainMenu_Multiplayer;
            public LibraryTextAsTexture txMainMenu_DesignHero;
            public LibraryTextAsTexture txMainMenu_Randomize;
            public LibraryTextAsTexture txMainMenu_Back;
            public LibraryTextAsTexture txMainMenu_Start;
            public LibraryTextAsTexture txMainMenu_StartGame;
            public LibraryTextAsTexture txMainMenu_Delete;
            public LibraryTextAsTexture txMainMenu_Invite;
            public LibraryTextAsTexture txMainMenu_CharacterCreation_SwitchGender;
            public LibraryTextAsTexture txMainMenu_CharacterCreation_Randomize;
            public LibraryTextAsTexture txMainMenu_CharacterCreation_Hairstyle;
            public LibraryTextAsTexture txMainMenu_CharacterCreation_HairColor;
            public LibraryTextAsTexture txMainMenu_CharacterCreation_SkinColor;
            public LibraryTextAsTexture txMainMenu_CharacterCreation_Scarf;
            public LibraryTextAsTexture txMainMenu_CharacterCreation_Sweater;
            public LibraryTextAsTexture txMainMenu_CharacterCreation_Pants;
            public LibraryTextAsTexture txMainMenu_CharacterCreation_EnterName;
            public LibraryTextAsTexture txMainMenu_Multiplayer_EnterIP;
            public LibraryTextAsTexture txMainMenu_Multiplayer_EnterPassword;
            public LibraryTextAsTexture txMainMenu_Multiplayer_HostGame;
            public LibraryTextAsTexture txMainMenu_Multiplayer_ItemShare;
            public LibraryTextAsTexture txMainMenu_Multiplayer_JoinGame;
            public LibraryTextAsTexture txMainMenu_Multiplayer_Mentorship;
            public LibraryTextAsTexture txMainMenu_Multiplayer_DropIn;
            public LibraryTextAsTexture txMainMenu_Multiplayer_SetPassword;
            public LibraryTextAsTexture txMainMenu_Multiplayer_PreviousServers;
            /// <summary>
            /// This name is spelled Options_Preload, while the in-game set uses Options_PreLoad
            /// with a capital L; member names are case-sensitive in C#, so code must use the exact
            /// spelling of the set it means.
            /// </summary>
            public LibraryTextAsTexture txMainMenu_Options_Preload;
            public LibraryTextAsTexture txMainMenu_Options_Graphics;
            public LibraryTextAsTexture txMainMenu_Options_Audio;
            public LibraryTextAsTexture txMainMenu_Options_Game;
            /// <summary>
            /// The main-menu set uses HPBar and You here, while the in-game set uses HPBars,
            /// HPBars_Allies, HPBars_Enemies and HPBars_Self; these are separate fields, so
            /// changing one does not change the other.
            /// </summary>
            public LibraryTextAsTexture txMainMenu_Options_HPBar;
            public LibraryTextAsTexture txMainMenu_Options_Allies;
            public LibraryTextAsTexture txMainMenu_Options_Enemies;
            public LibraryTextAsTexture txMainMenu_Options_You;
            public LibraryTextAsTexture txMainMenu_Options_DamageNumbers;
            public LibraryTextAsTexture txMainMenu_Options_NetworkType;
            public LibraryTextAsTexture txMainMenu_Options_FullScreen;
            public LibraryTextAsTexture txMainMenu_Options_KeyConfig;
            public LibraryTextAsTexture txMainMenu_Options_Language;
            public LibraryTextAsTexture txMainMenu_Options_MessageSpeed;
            public LibraryTextAsTexture txMainMenu_Options_MusicVolume;
            public LibraryTextAsTexture txMainMenu_Options_SoundVolume;
            public LibraryTextAsTexture txMainMenu_Options_Zoom;
            /// <summary>
            /// The four numbered high-score fields, the unnumbered one and the Goldie one are six
            /// distinct fields; a caller that picks one by player count has to choose among them
            /// itself, since no indexer or array groups them here.
            /// </summary>
            public LibraryTextAsTexture txMainMenu_UpdateSettingsDoubleSize;
            public LibraryTextAsTexture txMainMenu_PatchNotesDoubleSize;
            public LibraryTextAsTexture txMainMenu_HighScoreDoubleSize_1P;
            public LibraryTextAsTexture txMainMenu_HighScoreDoubleSize_2P;
            public LibraryTextAsTexture txMainMenu_HighScoreDoubleSize_3P;
            public LibraryTextAsTexture txMainMenu_HighScoreDoubleSize_4P;
            public LibraryTextAsTexture txMainMenu_HighScoreDoubleSize;
            public LibraryTextAsTexture txMainMenu_HighScoreDoubleSize_Goldie;
            /// <summary>
            /// The txInGameMenu_ fields start here and mirror several main-menu names, such as
            /// Options_Zoom and Options_MusicVolume; each pair is two separate fields, so an update
            /// aimed at both menus has to assign both.
            /// </summary>
            public LibraryTextAsTexture txInGameMenu_Character_PetMenu;
            public LibraryTextAsTexture txInGameMenu_Character_Name;
            public LibraryTextAsTexture txInGameMenu_Character_Rank;
            public LibraryTextAsTexture txInGameMenu_Character_Birthday;
            public LibraryTextAsTexture txInGameMenu_Character_Starsign;
            public LibraryTextAsTexture txInGameMenu_Character_CollectorID;
            public LibraryTextAsTexture txInGameMenu_Equipment_Gear;
            public LibraryTextAsTexture txInGameMenu_Equipment_Style;
            public LibraryTextAsTexture txInGameMenu_Equipment_Quickslots;
            public LibraryTextAsTexture txInGameMenu_Options_PreLoad;
            public LibraryTextAsTexture txInGameMenu_Options_HPBars;
            public LibraryTextAsTexture txInGameMenu_Options_HPBars_Allies;
            public LibraryTextAsTexture txInGameMenu_Options_HPBars_Enemies;
            public LibraryTextAsTexture txInGameMenu_Options_HPBars_Self;
            public LibraryTextAsTexture txInGameMenu_Options_DamageNumbers;
            public LibraryTextAsTexture txInGameMenu_Options_FullScreen;
            public LibraryTextAsTexture txInGameMenu_Options_Difficulty;
            public LibraryTextAsTexture txInGameMenu_Options_MessageSpeed;
            public LibraryTextAsTexture txInGameMenu_Options_BuffNotices;
            public LibraryTextAsTexture txInGameMenu_Options_MusicVolume;
            public LibraryTextAsTexture txInGameMenu_Options_Options;
            public LibraryTextAsTexture txInGameMenu_Options_SoundVolume;
            public LibraryTextAsTexture txInGameMenu_Options_Zoom;
            public LibraryTextAsTexture txInGameMenu_Skills_AirTitle;
            public LibraryTextAsTexture txInGameMenu_Skills_EarthTitle;
            public LibraryTextAsTexture txInGameMenu_Skills_FireTitle;
            public LibraryTextAsTexture txInGameMenu_Skills_IceTitle;
            public LibraryTextAsTexture txInGameMenu_Skills_OneHandedTitle;
            public LibraryTextAsTexture txInGameMenu_Skills_TwoHandedTitle;
            public LibraryTextAsTexture txInGameMenu_Skills_UtilityOffensiveTitle;
            public LibraryTextAsTexture txInGameMenu_Skills_UtilityDefensiveTitle;
            public LibraryTextAsTexture txInGameMenu_Skills_UtilityBuffsTitle;
            public LibraryTextAsTexture txInGameMenu_Pins_Title;
            public LibraryTextAsTexture txInGameMenu_Journal_Cards;
            public LibraryTextAsTexture txInGameMenu_Journal_Codex;
            public LibraryTextAsTexture txInGameMenu_Journal_Quests;
            /// <summary>
            /// The txHousing_ prefix is used by two types: these two are LibraryTextAsTexture,
            /// while the housing buttons further down are
            /// LibraryTextAsTextureOnTopOfAnotherTexture, so the prefix alone does not tell which
            /// type a field has.
            /// </summary>
            public LibraryTextAsTexture txHousing_Room;
            public LibraryTextAsTexture txHousing_House;
            /// <summary>
            /// Two prefixes are used for notices, txNotices_ for the first six fields and txNotice_
            /// for the eight that follow, so a search for one prefix will not find the others.
            /// </summary>
            public LibraryTextAsTexture txNotices_NewItemsFromArcadeMode;
            public LibraryTextAsTexture txNotices_HoldEscapeToSkip;
            public LibraryTextAsTexture txNotices_HoldStartToSkip;
            public LibraryTextAsTexture txNotices_XYearsAgo;
            public LibraryTextAsTexture txNotices_YourReply;
            public LibraryTextAsTexture txNotices_WaitingForPlayers;
            public LibraryTextAsTexture txNotice_NoShield;
            public LibraryTextAsTexture txNotice_EPTooLow;
            public LibraryTextAsTexture txNotice_QuestUpdate;
            public LibraryTextAsTexture txNotice_SRankHeal;
            public LibraryTextAsTexture txNotice_HPCritical;
            public LibraryTextAsTexture txNotice_Recharging;
            public LibraryTextAsTexture txNotice_BuffExpired;
            public LibraryTextAsTexture txNotice_Dodge;
            /// <summary>
            /// The txArena_ field is separate from the txArcadeMode_ block that starts on the next
            /// line, and from txInGameMenu_Options_Difficulty, even though both hold difficulty
            /// text.
            /// </summary>
            public LibraryTextAsTexture txArena_Difficulty;
            public LibraryTextAsTexture txArcadeMode_NewBest;
            public LibraryTextAsTexture txArcadeMode_Nurse_Gold;
            public LibraryTextAsTexture txArcadeMode_Nurse_Title;
            public LibraryTextAsTexture txArcadeMode_BulletinBoard_StatsTitle;
            public LibraryTextAsTexture txArcadeMode_BulletinBoard_TrophyTitle;
            public LibraryTextAsTexture txArcadeMode_BulletinBoard_AchievementTitle;
            public LibraryTextAsTexture txArcadeMode_BulletinBoard_RewardTitle;
            public LibraryTextAsTexture txArcadeMode_ArcadiaHUD_Essence;
            public LibraryTextAsTexture txArcadeMode_ArcadiaHUD_Gold;
            public LibraryTextAsTexture txArcadeMode_ArcadiaHUD_Perks;
            public LibraryTextAsTexture txArcadeMode_ArcadiaHUD_TreatsCurses;
            public LibraryTextAsTexture txArcadeMode_ArcadiaHUD_ActiveQuest;
            /// <summary>
            /// The sixteen BuildTitle fields are plain fields, not a collection, so adding a
            /// building means adding a field here and assigning it wherever these are set.
            /// </summary>
            public LibraryTextAsTexture txArcadeMode_BuildTitle_Aquarium;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_Alchemist;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_Tavern;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_Well;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_YourHouse;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_ClockTower;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_Arena;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_Cinema;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_Bank;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_Farm;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_ClearTrees;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_BridgeRepair;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_Statue;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_FaeTree;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_Dojo;
            public LibraryTextAsTexture txArcadeMode_BuildTitle_Park;
            public LibraryTextAsTexture txArcadeMode_Build_AWhileLater;
            public LibraryTextAsTexture txArcadeMode_Clear_ClearTime;
            public LibraryTextAsTexture txArcadeMode_Clear_AverageClearTime;
            public LibraryTextAsTexture txArcadeMode_Clear_DamageTaken;
            public LibraryTextAsTexture txArcadeMode_Dojo_Victory;
            public LibraryTextAsTexture txArcadeMode_Dojo_Defeat;
            public LibraryTextAsTexture txArcadeMode_ArcadiaHUD_NewFriendInTown;
            public LibraryTextAsTexture txArcadeMode_ArcadiaHUD_NewPetInTown;
            public LibraryTextAsTexture txArcadeMode_ArcadiaHUD_NewEggHatched;
            public LibraryTextAsTexture txArcadeMode_NewFish;
            public LibraryTextAsTexture txArcadeMode_Replay_PauseMenuTitle;
            public LibraryTextAsTexture txArcadeMode_Replay_ReplayOverTitle;
            /// <summary>
            /// The four Catalyst fields end the LibraryTextAsTexture block; Catalyst texts on shop
            /// buttons are in the separate txShop_Catalysts field below.
            /// </summary>
            public LibraryTextAsTexture txArcadeMode_CatalystNone;
            public LibraryTextAsTexture txArcadeMode_CatalystPower;
            public LibraryTextAsTexture txArcadeMode_CatalystMortality;
            public LibraryTextAsTexture txArcadeMode_CatalystAwakening;

            /// <summary>
            /// Every field from here to the end of the list is a
            /// LibraryTextAsTextureOnTopOfAnotherTexture; these cover housing buttons and shop
            /// entries, and like the fields above they have no initializer and keep their default
            /// until assigned.
            /// </summary>
            public LibraryTextAsTextureOnTopOfAnotherTexture txHousing_ClearButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txHousing_DeleteButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txHousing_LightButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txHousing_NewButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txHousing_LoadButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txHousing_ReshapeButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txHousing_ResizeButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txHousing_SaveButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txHousing_ConnectButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_BuyButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_SellButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_CraftButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_BringButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_FeedButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_HidePetButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_ShowPetButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_NameChangeButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_StayButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_PetStyleButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_SwapButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_MoldEssenceButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_HighscoreButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_PerksButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_SellMiscButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_TalkButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_TrophiesButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_UnlockablesButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_StatsButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_ColorSwapButton;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_HairCutButton;
            /// <summary>
            /// From txShop_Duplicate onward, most shop names drop the Button suffix used above, so
            /// code that looks fields up by name cannot rely on that suffix.
            /// </summary>
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_Duplicate;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_Lumber;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_PotionAssign;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_Treats;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_Curses;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_Dojo;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_Nightmares;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_BuyEssence;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_SellEssence;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_BuyTamingItem;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_SwapTamingItem;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_ArcadiaSwapPets;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_ArcadiaExpandPets;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_CinemaFavorites;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_CinemaRecent;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_CinemaPublic;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_CinemaFriends;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_CinemaHighScore;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_CinemaSettings;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_Pins;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_Catalysts;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_TransmuteTalents;
            public LibraryTextAsTextureOnTopOfAnotherTexture txShop_SeedPlant;

            /// <summary>
            /// Builds the text textures of the language whose assets are in sPath.
            /// </summary>
            public LocalizedTextures(string sPath)
            {
                // The main-menu loader runs first and gets the same path and the default instance
                // as the in-game loader on the next line. If this object is being stored in
                // RenderMaster._xLocalizedTextures_Default, the field does not refer to it yet
                // during these calls, because the assignment takes place only after the
                // constructor returns. The path is passed on unchanged, with no check here.
                LoadMainMenuAssets(sPath, RenderMaster._xLocalizedTextures_Default);
                // This call runs only after the main-menu loader returns; if that loader throws,
                // the exception leaves the constructor, the in-game loader never runs, and no
                // instance is handed back to the caller.
                LoadInGameAssets(sPath, RenderMaster._xLocalizedTextures_Default);
            }
        }
    }
}
