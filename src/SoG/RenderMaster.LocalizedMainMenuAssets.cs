/*
 * Builds every main-menu caption graphic for one LocalizedTextures instance. Each caption is a
 * LibraryTextAsTexture made from a font, a gradient texture fetched through the game's
 * ContentManager, the string "Menus" plus one key, the Outlined style, an outline colour and three
 * trailing numbers. Each new object is stored in its own field and passed to lxLoaded.Add within
 * the same expression, so menu code can reach a caption by field while lxLoaded gathers the same
 * instances in creation order. One StaticTextAsTexture with fixed text is built first and kept out
 * of lxLoaded.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework.Graphics;
using System.Net.NetworkInformation;

using Steamworks;
using System.Collections.Concurrent;
using Microsoft.Xna.Framework;

namespace SoG
{
    public partial class RenderMaster
    {
        #region Localized Textures

        public partial class LocalizedTextures
        {
            /// <summary>
            /// Runs top to bottom with no branches and returns nothing; its whole effect is the
            /// fields it assigns and the objects it hands to lxLoaded.Add. A second call builds
            /// fresh objects, overwrites every field with them, and passes the new ones to
            /// lxLoaded.Add as well. Content.Load runs before each constructor, so a missing asset
            /// throws partway through; fields assigned before the throw keep their new objects and
            /// later fields keep whatever they held before.
            /// </summary>
            public void LoadMainMenuAssets(string sPath, RenderMaster.LocalizedTextures xDefault)
            {
                sPath = sPath + "/";

                // The only caption built from a literal string, "Full Screen", rather than from
                // "Menus" and a key. It is also the only one using the ingamemenu_title gradient,
                // the Bold8Spacing1 font with StaticTextAsTexture's TextType, and a trailing 1f.
                // It is assigned to its field but never passed to lxLoaded.Add, so anything that
                // walks lxLoaded will not reach it.
                txTestTextensMask = new StaticTextAsTexture(FontManager.FontType.Bold8Spacing1,
                                                   Program.game.Content.Load<Texture2D>("Fonts/gradients/ingamemenu_title"), "Full Screen",
                                                   StaticTextAsTexture.TextType.Outlined, Color.FromNonPremultiplied(61, 46, 22, 255), 1f);

                // An assignment is an expression whose value is the assigned object, so
                // txMainMenu_StoryMode and the entry given to lxLoaded.Add are the same instance,
                // not two copies. XNA's ContentManager caches loaded assets by name, so each later
                // Load of "gradienttest2" returns the same Texture2D rather than reading the file
                // again. The trailing 1f, 1f, -100 are identical in every LibraryTextAsTexture in
                // this method.
                lxLoaded.Add(
                   txMainMenu_StoryMode = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_StoryMode",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads the key "MainMenu_Highscore" in Verdana12. The last entry in this method
                // uses the same key with a larger font, another gradient and another colour. The
                // two are separate objects, so changing the arguments of one caption leaves the
                // other unchanged.
                lxLoaded.Add(
                   txMainMenu_HighScore = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Highscore",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Color.FromNonPremultiplied scales each colour channel by alpha/255 to produce
                // XNA's premultiplied colour. With alpha 255 the factor is 255/255 = 1, so the
                // stored colour stays exactly (16, 86, 117). Lowering alpha to 128 would scale the
                // channels to about (8, 43, 59).
                lxLoaded.Add(
                   txMainMenu_ArcadeMode = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_ArcadeMode",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // This is the top-level options caption. The individual option captions further
                // down use keys that begin with "MainMenu_Options_", while this one uses the bare
                // "MainMenu_Options".
                lxLoaded.Add(
                   txMainMenu_Options = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // The font, gradient, style, colour and numbers here match the captions above, so
                // only the field and the key tell these entries apart. Changing the shared look
                // means editing each block separately, because no common value or helper is used.
                lxLoaded.Add(
                   txMainMenu_Quit = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Quit",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Built the same way as the captions around it. The deeper indentation of this
                // block changes nothing: the arguments are the same kind and in the same order.
                lxLoaded.Add(
                    txMainMenu_SinglePlayer = new LibraryTextAsTexture(
                        FontManager.FontType.Verdana12,
                        Program.game.Content.Load<Texture2D>("gradienttest2"),
                        "Menus",
                        "MainMenu_SinglePlayer",
                        LibraryTextAsTexture.TextType.Outlined,
                        Color.FromNonPremultiplied(16, 86, 117, 255),
                        1f,
                        1f,
                        -100)
                    );

                // The key "MainMenu_Multiplayer" names the main-menu entry. The
                // Multiplayer-prefixed fields further down read their own keys, and none of those
                // keys contain the word Multiplayer.
                lxLoaded.Add(
                   txMainMenu_Multiplayer = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Multiplayer",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // The field is named DesignHero, but the text comes from the key
                // "MainMenu_CreateCharacter". Searching the string data for the field name will
                // not find it; search for the key instead.
                lxLoaded.Add(
                   txMainMenu_DesignHero = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_CreateCharacter",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Uses the key "MainMenu_Randomize". txMainMenu_CharacterCreation_Randomize below
                // reads the same key with identical arguments, so lxLoaded receives two distinct
                // objects that render the same text.
                lxLoaded.Add(
                   txMainMenu_Randomize = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Randomize",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Back". Like every caption in this method, it keeps the -100
                // value unchanged, so any change to that argument has to be repeated across all
                // the blocks.
                lxLoaded.Add(
                   txMainMenu_Back = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Back",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // "MainMenu_Start" and the next entry's "MainMenu_StartGame" are separate keys
                // that produce separate objects and separate fields, even though the names are
                // close.
                lxLoaded.Add(
                   txMainMenu_Start = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Start",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Uses the key "MainMenu_StartGame"; see the note on the previous entry.
                lxLoaded.Add(
                   txMainMenu_StartGame = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_StartGame",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads the "MainMenu_Delete" key with the standard Verdana12 style.
                lxLoaded.Add(
                   txMainMenu_Delete = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Delete",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads the "MainMenu_Invite" key with the standard Verdana12 style.
                lxLoaded.Add(
                   txMainMenu_Invite = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Invite",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Starts the character-creation captions. Their keys use the "MainMenu_CC_"
                // prefix, so this field reads "MainMenu_CC_SwitchGender".
                lxLoaded.Add(
                   txMainMenu_CharacterCreation_SwitchGender = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_CC_SwitchGender",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // The exception to the "MainMenu_CC_" pattern: it reads the general
                // "MainMenu_Randomize" key, which txMainMenu_Randomize also uses. A CC-specific
                // string for randomizing will only appear here if this key is changed.
                lxLoaded.Add(
                   txMainMenu_CharacterCreation_Randomize = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Randomize",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_CC_Hairstyle". The colour-choice captions that follow, for hair
                // and skin, also use the "MainMenu_CC_" prefix.
                lxLoaded.Add(
                   txMainMenu_CharacterCreation_Hairstyle = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_CC_Hairstyle",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_CC_HairColor".
                lxLoaded.Add(
                   txMainMenu_CharacterCreation_HairColor = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_CC_HairColor",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_CC_SkinColor".
                lxLoaded.Add(
                   txMainMenu_CharacterCreation_SkinColor = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_CC_SkinColor",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_CC_Scarf". The clothing captions that follow, sweater and pants,
                // use the same prefix and style.
                lxLoaded.Add(
                   txMainMenu_CharacterCreation_Scarf = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_CC_Scarf",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_CC_Sweater".
                lxLoaded.Add(
                   txMainMenu_CharacterCreation_Sweater = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_CC_Sweater",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_CC_Pants".
                lxLoaded.Add(
                   txMainMenu_CharacterCreation_Pants = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_CC_Pants",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // The last character-creation caption, reading "MainMenu_CC_EnterName". The next
                // entry starts the Multiplayer_ fields.
                lxLoaded.Add(
                   txMainMenu_CharacterCreation_EnterName = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_CC_EnterName",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );
                // The multiplayer captions drop the grouping from their keys: this field reads
                // "MainMenu_EnterIP", not a key with a Multiplayer prefix. Field prefix and key
                // prefix therefore do not match for this group.
                lxLoaded.Add(
                   txMainMenu_Multiplayer_EnterIP = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_EnterIP",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_EnterPassword". Compare txMainMenu_Multiplayer_SetPassword,
                // which reads the separate key "MainMenu_SetPassword".
                lxLoaded.Add(
                   txMainMenu_Multiplayer_EnterPassword = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_EnterPassword",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );
                // Reads "MainMenu_HostGame"; txMainMenu_Multiplayer_JoinGame reads its own key
                // "MainMenu_JoinGame".
                lxLoaded.Add(
                   txMainMenu_Multiplayer_HostGame = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_HostGame",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_ItemShare" with the standard style.
                lxLoaded.Add(
                   txMainMenu_Multiplayer_ItemShare = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_ItemShare",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_JoinGame".
                lxLoaded.Add(
                   txMainMenu_Multiplayer_JoinGame = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_JoinGame",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // This key, like the drop-in one below, ends in "_Title":
                // "MainMenu_Mentorship_Title". The field name leaves out that suffix.
                lxLoaded.Add(
                   txMainMenu_Multiplayer_Mentorship = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Mentorship_Title",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_DropIn_Title"; see the note on the mentorship entry.
                lxLoaded.Add(
                   txMainMenu_Multiplayer_DropIn = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_DropIn_Title",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_SetPassword", distinct from the "MainMenu_EnterPassword" key
                // used above.
                lxLoaded.Add(
                   txMainMenu_Multiplayer_SetPassword = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_SetPassword",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // The field says PreviousServers, but the key is only "MainMenu_Previous".
                lxLoaded.Add(
                   txMainMenu_Multiplayer_PreviousServers = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Previous",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Starts the individual option captions, whose keys all begin with
                // "MainMenu_Options_". This one reads "MainMenu_Options_Preload".
                lxLoaded.Add(
                   txMainMenu_Options_Preload = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_Preload",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // The Graphics, Audio and Game headings read keys ending in "Title", here
                // "MainMenu_Options_GraphicsTitle", while their fields leave that suffix off.
                lxLoaded.Add(
                   txMainMenu_Options_Graphics = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_GraphicsTitle",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Options_AudioTitle".
                lxLoaded.Add(
                   txMainMenu_Options_Audio = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_AudioTitle",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Options_GameTitle".
                lxLoaded.Add(
                   txMainMenu_Options_Game = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_GameTitle",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // The field is singular, HPBar, but the key is plural, "MainMenu_Options_HPBars".
                // The next three entries extend this key with "_Allies", "_Enemies" and "_You".
                lxLoaded.Add(
                   txMainMenu_Options_HPBar = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_HPBars",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // The first LibraryTextAsTexture to use Bold8Spacing1 instead of Verdana12. Only
                // this entry and the next two, the HPBars sub-entries, do so. Their gradient,
                // colour and numbers stay the same as the rest.
                lxLoaded.Add(
                   txMainMenu_Options_Allies = new LibraryTextAsTexture(
                       FontManager.FontType.Bold8Spacing1,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_HPBars_Allies",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Options_HPBars_Enemies" in Bold8Spacing1, like the Allies entry
                // above.
                lxLoaded.Add(
                   txMainMenu_Options_Enemies = new LibraryTextAsTexture(
                       FontManager.FontType.Bold8Spacing1,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_HPBars_Enemies",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // The last Bold8Spacing1 entry, reading "MainMenu_Options_HPBars_You". The entries
                // after it go back to Verdana12.
                lxLoaded.Add(
                   txMainMenu_Options_You = new LibraryTextAsTexture(
                       FontManager.FontType.Bold8Spacing1,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_HPBars_You",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Options_DamageNumbers" in Verdana12.
                lxLoaded.Add(
                   txMainMenu_Options_DamageNumbers = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_DamageNumbers",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Options_NetworkType".
                lxLoaded.Add(
                   txMainMenu_Options_NetworkType = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_NetworkType",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads the key "MainMenu_Options_FullScreen". This is a separate object from
                // txTestTextensMask, which shows the literal "Full Screen" and is not in lxLoaded.
                lxLoaded.Add(
                   txMainMenu_Options_FullScreen = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_FullScreen",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Options_KeyConfig".
                lxLoaded.Add(
                   txMainMenu_Options_KeyConfig = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_KeyConfig",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Options_Language".
                lxLoaded.Add(
                   txMainMenu_Options_Language = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_Language",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Options_MessageSpeed".
                lxLoaded.Add(
                   txMainMenu_Options_MessageSpeed = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_MessageSpeed",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Options_MusicVolume". The sound-volume entry below follows the
                // same pattern with its own key.
                lxLoaded.Add(
                   txMainMenu_Options_MusicVolume = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_MusicVolume",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Options_SoundVolume".
                lxLoaded.Add(
                   txMainMenu_Options_SoundVolume = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_SoundVolume",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );


                // The last Verdana12 option caption, reading "MainMenu_Options_Zoom". Every entry
                // after it uses Verdana20.
                lxLoaded.Add(
                   txMainMenu_Options_Zoom = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana12,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Options_Zoom",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Starts the group of fields whose names end in DoubleSize or contain it. These
                // use Verdana20, and the gradient, colour and numbers stay as before. This one
                // reads "MainMenu_UpdateSettings".
                lxLoaded.Add(
                   txMainMenu_UpdateSettingsDoubleSize = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana20,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_UpdateSettings",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_PatchNotes" in Verdana20.
                lxLoaded.Add(
                   txMainMenu_PatchNotesDoubleSize = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana20,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_PatchNotes",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // One of four player-count captions whose keys differ only in the suffix: "_1P"
                // here, then "_2P", "_3P" and "_4P". A field for a further count would need its
                // own key and block.
                lxLoaded.Add(
                   txMainMenu_HighScoreDoubleSize_1P = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana20,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Highscore_1P",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Highscore_2P".
                lxLoaded.Add(
                   txMainMenu_HighScoreDoubleSize_2P = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana20,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Highscore_2P",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Highscore_3P".
                lxLoaded.Add(
                   txMainMenu_HighScoreDoubleSize_3P = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana20,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Highscore_3P",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // Reads "MainMenu_Highscore_4P".
                lxLoaded.Add(
                   txMainMenu_HighScoreDoubleSize_4P = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana20,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Highscore_4P",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // The unsuffixed field name reads the key "MainMenu_Highscore_Local", not the
                // plain "MainMenu_Highscore". The plain key belongs to txMainMenu_HighScore and to
                // the entry below.
                lxLoaded.Add(
                   txMainMenu_HighScoreDoubleSize = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana20,
                       Program.game.Content.Load<Texture2D>("gradienttest2"),
                       "Menus",
                       "MainMenu_Highscore_Local",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(16, 86, 117, 255),
                       1f,
                       1f,
                       -100)
                   );

                // The only LibraryTextAsTexture that does not use "gradienttest2". It loads
                // "Fonts/gradients/goldie" and uses the colour (59, 32, 5); alpha 255 leaves those
                // channels unchanged after FromNonPremultiplied. It reuses the
                // "MainMenu_Highscore" key from txMainMenu_HighScore in Verdana20, and it is the
                // last object passed to lxLoaded.Add.
                lxLoaded.Add(
                   txMainMenu_HighScoreDoubleSize_Goldie = new LibraryTextAsTexture(
                       FontManager.FontType.Verdana20,
                       Program.game.Content.Load<Texture2D>("Fonts/gradients/goldie"),
                       "Menus",
                       "MainMenu_Highscore",
                       LibraryTextAsTexture.TextType.Outlined,
                       Color.FromNonPremultiplied(59, 32, 5, 255),
                       1f,
                       1f,
                       -100)
                   );
            }
        }
        #endregion
    }
}
