/*
 * Handles two main-menu tasks: sending a Steam Workshop search for translations, and per-frame
 * input on the options root menu. The search resets the translation menu to a waiting state and
 * hands the Steam call handle to a call result, which receives the answer later. The options
 * handler moves a 0–3 cursor and either opens an options page or returns to the top menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lidgren.Network;
using Steamworks;
namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Sets the group to Waiting and clears suggestions before the Steam check, so even without
        /// Steam the menu is left waiting with no suggestions.
        /// </summary>
        public void _Menu_LanguageBrowser_Interface_Search(string sSearchString)
        {
            xGlobalData.xMainMenuData.xTranslationMenu.enCurrentGroup = GlobalData.MainMenu.TranslationsMenu.CurrentGroup.Waiting;
            xGlobalData.xMainMenuData.xTranslationMenu.lsCurrentSearchSuggestions.Clear();
            // Without Steam the displayed translation list is kept, since it is only cleared past
            // this point.
            if (!SteamworksMan.bUsingSteam)
                return;
            xGlobalData.xMainMenuData.xTranslationMenu.lxDisplayTranslations.Clear();
            
            string sRawStringInput = sSearchString;
            // Asks for the first page of item-type entries, ranked by upvotes.
            var RequestExtraTranslations = SteamUGC.CreateQueryAllUGCRequest(EUGCQuery.k_EUGCQuery_RankedByVotesUp, EUGCMatchingUGCType.k_EUGCMatchingUGCType_Items, new AppId_t(379680), new AppId_t(269770), 1); //This deals with non-legacy translations.
            string sRequestedLanguageAsEnglish = "";
            // Keys of dssNativeToEnglish are compared in lowercase. For example, if "Deutsch" is
            // typed and the key "deutsch" maps to "german", the query requires the tag "german".
            string sRequestedLanguageLowercase = sRawStringInput.ToLowerInvariant();
            if (xGlobalData.xMainMenuData.xTranslationMenu.dssNativeToEnglish.ContainsKey(sRequestedLanguageLowercase))
            {
                sRequestedLanguageAsEnglish = xGlobalData.xMainMenuData.xTranslationMenu.dssNativeToEnglish[sRequestedLanguageLowercase];
            }
            // Runs after the key lookup, so input that is already an English value wins and is
            // used as the tag directly.
            if (xGlobalData.xMainMenuData.xTranslationMenu.dssNativeToEnglish.ContainsValue(sRequestedLanguageLowercase))
            {
                sRequestedLanguageAsEnglish = sRequestedLanguageLowercase;
            }
            // A recognised language filters by tag; anything else becomes free-text search using
            // the original, non-lowercased string.
            if (sRequestedLanguageAsEnglish != "")
            {
                SteamUGC.AddRequiredTag(RequestExtraTranslations, sRequestedLanguageAsEnglish);
            }
            else
            {
                SteamUGC.SetSearchText(RequestExtraTranslations, sSearchString);
            }
            SteamUGC.SetReturnMetadata(RequestExtraTranslations, true);
            
            SteamAPICall_t CallTranslationsNew = SteamUGC.SendQueryUGCRequest(RequestExtraTranslations);
            
            // The query finishes asynchronously; its result is routed to
            // callTranslationUGCQueryCompleted, not returned here.
            SteamworksMan.xSteamData.callTranslationUGCQueryCompleted.Set(CallTranslationsNew);
        }
        public void _Menu_Options_Top()
        {
            if (xInput_Menu.Down.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                // The cursor wraps in both directions: Down from 3 gives 0, and Up from 0 gives 3.
                xGlobalData.xMainMenuData.iMultiplayerRootSelection++;
                if (xGlobalData.xMainMenuData.iMultiplayerRootSelection > 3)
                {
                    xGlobalData.xMainMenuData.iMultiplayerRootSelection = 0;
                }
            }
            else if (xInput_Menu.Up.bPressed)
            {
                xSoundSystem.PlayInterfaceCue("Menu_Move");
                xGlobalData.xMainMenuData.iMultiplayerRootSelection--;
                if (xGlobalData.xMainMenuData.iMultiplayerRootSelection < 0)
                {
                    xGlobalData.xMainMenuData.iMultiplayerRootSelection = 3;
                }
            }

            if (xInput_Menu.Action.bPressed)
            {
                // iCharCreateTop is reset on every Action press, whichever entry is chosen.
                xGlobalData.xMainMenuData.iCharCreateTop = 0;
                // Entries 0, 1 and 2 open Options on the Video, Audio and Game pages. The page is
                // set after Transition is called.
                if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 0)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Options);
                    xGlobalData.xMainMenuData.enOptionsLevel = GlobalData.MainMenu.OptionsLevel.Video;
                    return;
                }

                if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 1)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Options);
                    xGlobalData.xMainMenuData.enOptionsLevel = GlobalData.MainMenu.OptionsLevel.Audio;
                    return;
                }

                if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 2)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    xGlobalData.xMainMenuData.Transition(GlobalData.MainMenu.MenuLevel.Options);
                    xGlobalData.xMainMenuData.enOptionsLevel = GlobalData.MainMenu.OptionsLevel.Game;
                    return;
                }

                // The last entry behaves like Back. It sets enMenuLevel directly instead of
                // calling Transition.
                if (xGlobalData.xMainMenuData.iMultiplayerRootSelection == 3)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                    xGlobalData.xMainMenuData.enMenuLevel = GlobalData.MainMenu.MenuLevel.TopMenu;
                    return;
                }
            }
            else if (xInput_Menu.MenuBack.bPressed || xInput_Menu.KeyPressed(Keys.Escape))
            {
                xSoundSystem.PlayInterfaceCue("Menu_Cancel");
                xGlobalData.xMainMenuData.enMenuLevel = GlobalData.MainMenu.MenuLevel.TopMenu;

            }
        }
    }
}
