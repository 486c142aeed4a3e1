/*
 * Maps dialogue character names to their portrait moods and turns those entries into loaded
 * textures on demand. Init fills a static table by registering one character, mood and path per
 * LoadPortrait call, and nothing else in the class writes to it. GetCharacterData reads one
 * character's whole mood map, loads every listed texture through a region content manager, and
 * packages the textures with a name. PreLoadMany runs that same lookup for a list of names and
 * throws the result away, so its only effect is to fill the content manager's asset cache. Init
 * must run before either reader, or every lookup throws.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace SoG
{
    /// <summary>
    /// Holds no instance state. Every member is static, so the portrait table is one process-wide
    /// registry shared by all callers of the class.
    /// </summary>
    public class DialogueCharacterLoading
    {
        /// <summary>
        /// The outer key is the character name exactly as dialogue asks for it. The inner key is
        /// the mood name, and the value is an asset path relative to the GUI/Dialogue/ folder, with
        /// no file extension. Both levels use the default string comparer, so lookups are ordinal
        /// and case-sensitive: "Mr Plott" and "mr plott" are different characters. Entries are
        /// added by LoadPortrait and never removed in this class. Because the field is public, an
        /// outside writer would change what later loads see.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> ddssPortraitCollection = new Dictionary<string, Dictionary<string, string>>();
        private const string PORTRAIT_PATH = "GUI/Dialogue/Portraits/";

        /// <summary>
        /// Builds a fresh texture set for one character. It normalises the name, checks it against
        /// the table, loads each mood path through a content manager chosen by region, and pairs
        /// the mood-to-texture map with a display name. The region parameter defaults to
        /// WorldRegion.NotLoaded, which here means "no override" rather than a real region. Every
        /// call allocates a new dictionary and calls Load once per mood, so a character with many
        /// moods costs that many Load calls each time, even when the textures are already cached.
        /// </summary>
        public static DialogueCharacterData GetCharacterData(string sCharacterName, Level.WorldRegion enOverrideRegion = Level.WorldRegion.NotLoaded)
        {
            // An empty name is treated as the "None" character, which Init registers with a single
            // "None" mood, so a line with no speaker still yields a valid texture set. Only the
            // empty string is remapped. A null name skips this branch, and the ContainsKey below
            // then throws ArgumentNullException instead of the custom message.
            if (sCharacterName == "")
                sCharacterName = "None";

            // Fails fast for any name Init never registered, which includes every name if Init has
            // not run yet. The message carries the name and the current language option. The
            // language plays no part in the lookup, since the table holds one entry per name
            // whatever the language.
            if (!ddssPortraitCollection.ContainsKey(sCharacterName))
                throw new Exception("Tried getting portraits of a character that was not loaded! (" + sCharacterName + ", language: " + Program.game.xOptions.sLanguage + ")");

            // A new map is built on each call, so callers never share or change one another's mood
            // maps. The Texture2D objects placed in it still belong to the content manager that
            // loaded them, which disposes them when it is unloaded.
            Dictionary<string, Texture2D> ddTextureDictionary = new Dictionary<string, Texture2D>();
            // By default textures come from the content manager of the region the level master
            // currently holds. XNA assets belong to the manager that loaded them, so portraits
            // loaded here are released when that manager is unloaded.
            ContentManager contentManager = Program.GetTheGame().xLevelMaster.contRegionContent;

            // Any value other than the NotLoaded sentinel swaps in the manager stored for that
            // region. The textures are then loaded into, cached by and owned by that region's
            // content instead of the current one.
            if (enOverrideRegion != Level.WorldRegion.NotLoaded)
                contentManager = Program.game.xLevelMaster.denxRegionContent[enOverrideRegion];

            // Prefixes every stored path with "GUI/Dialogue/". For example, the Bag "Neutral"
            // entry "Portraits/Bag/default" becomes the asset name
            // "GUI/Dialogue/Portraits/Bag/default". ContentManager.Load caches by asset name, so
            // the first request reads the file, and later requests for the same path, from any
            // character, return the same Texture2D. If a file is absent, Load throws
            // ContentLoadException, the loop stops partway and nothing is returned. Textures
            // loaded before the failure stay in the manager's cache.
            foreach (KeyValuePair<string, string> kvp in ddssPortraitCollection[sCharacterName])
                ddTextureDictionary[kvp.Key] = contentManager.Load<Texture2D>("GUI/Dialogue/" + kvp.Value);

            // The rename happens only after the textures are loaded, because the table is keyed by
            // "BytUt" and the lookups above must use that key. The replacement string is only the
            // name handed to the result, and every other name passes through unchanged.
            if (sCharacterName == "BytUt")
                sCharacterName = "Utbytt!";

            // Pairs the newly built mood map with the possibly replaced name. The mood keys are
            // exactly those Init registered for this character, so the set differs per character:
            // some have "Neutral", others only "Default" or prefixed keys such as "Neutral_Young".
            return new DialogueCharacterData(ddTextureDictionary, sCharacterName);
        }

        /// <summary>
        /// Registers every known character's portraits as mood-to-path entries. It only records
        /// strings, so no file is opened and no texture is loaded here, and it must run before
        /// GetCharacterData or PreLoadMany. Running it again leaves the table as it was, because
        /// each pair is re-assigned through the indexer in LoadPortrait instead of being added.
        /// Order matters only where a pair repeats, in which case the last path wins. Characters
        /// whose entries are split across the method collect into one inner map.
        /// </summary>
        public static void Init()
        {
            // The first call for a name creates its inner map, and the next nine add to it, giving
            // this character ten moods. The mood key and the file name are independent: the key is
            // what dialogue asks for, and the path is only what gets loaded. So "Despair" and
            // "Despair2" point at files whose names share nothing with the key.
            LoadPortrait("Bag", "Neutral", "Portraits/Bag/default");
            LoadPortrait("Bag", "Aggressed", "Portraits/Bag/aggressed");
            LoadPortrait("Bag", "Angry", "Portraits/Bag/angry");
            LoadPortrait("Bag", "Annoyed", "Portraits/Bag/annoyed");
            LoadPortrait("Bag", "Entranced", "Portraits/Bag/entranced");
            LoadPortrait("Bag", "Laughing", "Portraits/Bag/laughing");
            LoadPortrait("Bag", "Smug", "Portraits/Bag/smug");
            LoadPortrait("Bag", "Despair", "Portraits/Bag/koala");
            LoadPortrait("Bag", "Despair2", "Portraits/Bag/koalaB");
            LoadPortrait("Bag", "Bothered", "Portraits/Bag/hmm");

            // This character and the next one are registered with the same ten mood keys in the
            // same order: five plain and five with a Young_ prefix. One set of mood strings
            // therefore works for both, while the differing paths make each key load that
            // character's own art.
            LoadPortrait("Freddy", "Neutral", "Portraits/BlackFerrets/Freddy");
            LoadPortrait("Freddy", "Threatening", "Portraits/BlackFerrets/Freddy_handusthebag");
            LoadPortrait("Freddy", "Amazed", "Portraits/BlackFerrets/Freddy_talkingbag");
            LoadPortrait("Freddy", "Surprised", "Portraits/BlackFerrets/Freddy_whaa");
            LoadPortrait("Freddy", "Shock", "Portraits/BlackFerrets/Freddy_shock");
            LoadPortrait("Freddy", "Young_Default", "Portraits/BlackFerrets/Freddy_young");
            LoadPortrait("Freddy", "Young_Distress", "Portraits/BlackFerrets/Freddy_young_distress");
            LoadPortrait("Freddy", "Young_Fear", "Portraits/BlackFerrets/Freddy_young_fear");
            LoadPortrait("Freddy", "Young_Surprise", "Portraits/BlackFerrets/Freddy_young_surprised");
            LoadPortrait("Freddy", "Young_Joy", "Portraits/BlackFerrets/Freddy_young_joy");

            // Mirrors the keys above with this character's own files. Renaming a mood for only one
            // of the pair leaves that key absent from the other character's returned map.
            LoadPortrait("Teddy", "Neutral", "Portraits/BlackFerrets/Teddy");
            LoadPortrait("Teddy", "Threatening", "Portraits/BlackFerrets/Teddy_bagorlife");
            LoadPortrait("Teddy", "Amazed", "Portraits/BlackFerrets/Teddy_worthafortune");
            LoadPortrait("Teddy", "Surprised", "Portraits/BlackFerrets/Teddy_huh");
            LoadPortrait("Teddy", "Shock", "Portraits/BlackFerrets/Teddy_shock");
            LoadPortrait("Teddy", "Young_Default", "Portraits/BlackFerrets/Teddy_young");
            LoadPortrait("Teddy", "Young_Distress", "Portraits/BlackFerrets/Teddy_young_butthatsallwehave");
            LoadPortrait("Teddy", "Young_Fear", "Portraits/BlackFerrets/Teddy_young_fear");
            LoadPortrait("Teddy", "Young_Surprise", "Portraits/BlackFerrets/Teddy_young_surprise");
            LoadPortrait("Teddy", "Young_Joy", "Portraits/BlackFerrets/Teddy_young_joy");

            // Thirteen moods, seven of them under a Young_ prefix. All thirteen load whenever this
            // character's data is requested, even if a conversation shows only one.
            LoadPortrait("Vilya", "Neutral", "Portraits/BlackFerrets/Vil_default");
            LoadPortrait("Vilya", "Surprised", "Portraits/BlackFerrets/Vil_impossible");
            LoadPortrait("Vilya", "Smug", "Portraits/BlackFerrets/Vil_noonebutme");
            LoadPortrait("Vilya", "Sigh", "Portraits/BlackFerrets/Vil_sigh");
            LoadPortrait("Vilya", "Angry", "Portraits/BlackFerrets/Vil_uselessfools");
            LoadPortrait("Vilya", "Shock", "Portraits/BlackFerrets/Vil_shock");
            LoadPortrait("Vilya", "Young_Default", "Portraits/BlackFerrets/vil_young_default");
            LoadPortrait("Vilya", "Young_Hmpf", "Portraits/BlackFerrets/vil_young_hmpf");
            LoadPortrait("Vilya", "Young_NoneButMe", "Portraits/BlackFerrets/vil_young_noonebutme");
            LoadPortrait("Vilya", "Young_Sigh", "Portraits/BlackFerrets/vil_young_sigh");
            LoadPortrait("Vilya", "Young_Useless", "Portraits/BlackFerrets/vil_young_uselessfools");
            LoadPortrait("Vilya", "Young_Useless2", "Portraits/BlackFerrets/vil_young_uselessfools2");
            LoadPortrait("Vilya", "Young_Well", "Portraits/BlackFerrets/vil_young_well");
            // Three families share one key: plain moods, Possessed_ moods and LitePossessed_
            // moods. They are not symmetrical: only the LitePossessed_ family has an Angry mood,
            // so the plain and Possessed_ families have no Angry entry in the returned map.
            LoadPortrait("Dad", "Neutral", "Portraits/Dad/default");
            LoadPortrait("Dad", "Laugh", "Portraits/Dad/laugh");
            LoadPortrait("Dad", "Sad", "Portraits/Dad/sad");
            LoadPortrait("Dad", "Serious", "Portraits/Dad/serious");
            LoadPortrait("Dad", "Serious2", "Portraits/Dad/serious_eyesclosed");
            LoadPortrait("Dad", "Possessed_Neutral", "Portraits/Dad/possessed_default");
            LoadPortrait("Dad", "Possessed_Laugh", "Portraits/Dad/possessed_laugh");
            LoadPortrait("Dad", "Possessed_Serious", "Portraits/Dad/possessed_serious");
            LoadPortrait("Dad", "Possessed_Serious2", "Portraits/Dad/possessed_serious_eyesclosed");
            LoadPortrait("Dad", "LitePossessed_Neutral", "Portraits/Dad/litepossess_default");
            LoadPortrait("Dad", "LitePossessed_Laugh", "Portraits/Dad/litepossess_laugh");
            LoadPortrait("Dad", "LitePossessed_Serious", "Portraits/Dad/litepossess_serious");
            LoadPortrait("Dad", "LitePossessed_Serious2", "Portraits/Dad/litepossess_serious_eyesclosed");
            LoadPortrait("Dad", "LitePossessed_Angry", "Portraits/Dad/litepossess_angry");

            // Folder names may contain spaces, as in "Evergrind City". Asset names go to the
            // content manager exactly as written, so these paths must match the built content's
            // folders character for character. The character key also contains a space, and
            // callers must use it verbatim.
            LoadPortrait("Mr Plott", "Neutral", "Portraits/Evergrind City/Commentator/Default");
            LoadPortrait("Mr Plott", "Happy", "Portraits/Evergrind City/Commentator/happy");
            LoadPortrait("Mr Plott", "Happy2", "Portraits/Evergrind City/Commentator/happy2");
            LoadPortrait("Mr Plott", "OMG", "Portraits/Evergrind City/Commentator/omg");
            LoadPortrait("Mr Plott", "OMG2", "Portraits/Evergrind City/Commentator/omg2");
            LoadPortrait("Mr Plott", "Smug", "Portraits/Evergrind City/Commentator/smug");
            LoadPortrait("Mr Plott", "Surprised", "Portraits/Evergrind City/Commentator/surprised");
            LoadPortrait("Mr Plott", "Surprised2", "Portraits/Evergrind City/Commentator/surprised2");
            LoadPortrait("Mr Plott", "Wink", "Portraits/Evergrind City/Commentator/wink");
            // Punctuation is part of the key: "Mrs. Pidgy" with its period is a different entry
            // from any unpunctuated spelling. The same holds for later keys such as "Dr. Boris"
            // and "Dad?".
            LoadPortrait("Mrs. Pidgy", "Neutral", "Portraits/Evergrind City/Granny/Granny01");
            LoadPortrait("Mrs. Pidgy", "Sad", "Portraits/Evergrind City/Granny/Granny01_b");
            LoadPortrait("Lin Mei", "Neutral", "Portraits/Evergrind City/Lin Mei (ninjan)/default_ninja");
            LoadPortrait("Lin Mei", "NotNinja", "Portraits/Evergrind City/Lin Mei (ninjan)/default_noninja");

            // This character marks its alternate set with a Pos_ prefix, while Dad above uses
            // Possessed_. Prefixes are just part of the mood string and nothing normalises them,
            // so callers must use each character's own spelling.
            LoadPortrait("Dalbedex", "Neutral", "Portraits/Evergrind City/Dalbedex/default");
            LoadPortrait("Dalbedex", "Happy", "Portraits/Evergrind City/Dalbedex/happy");
            LoadPortrait("Dalbedex", "Serious", "Portraits/Evergrind City/Dalbedex/serious");
            LoadPortrait("Dalbedex", "Despair", "Portraits/Evergrind City/Dalbedex/puzzles");
            LoadPortrait("Dalbedex", "Pos_Neutral", "Portraits/Evergrind City/Dalbedex/possess_default");
            LoadPortrait("Dalbedex", "Pos_Happy", "Portraits/Evergrind City/Dalbedex/possess_happy");
            LoadPortrait("Dalbedex", "Pos_Serious", "Portraits/Evergrind City/Dalbedex/possess_serious");
            LoadPortrait("Dalbedex", "Pos_Serious2", "Portraits/Evergrind City/Dalbedex/possess_serious_B");
            LoadPortrait("Dalbedex", "Pos_Serious3", "Portraits/Evergrind City/Dalbedex/possess_serious_eyes");
            LoadPortrait("Dalbedex", "Pos_Despair", "Portraits/Evergrind City/Dalbedex/possess_puzzles");
            LoadPortrait("Dalbedex", "Pos_Despair2", "Portraits/Evergrind City/Dalbedex/possess_puzzles_lesseye");

            // Fourteen moods. Mood keys can also hold spaces, as in "Evil Laugh". SeriousB and
            // SeriousC are keys of their own, not variants derived from Serious.
            LoadPortrait("Marino", "Neutral", "Portraits/Evergrind City/Marino/smirk");
            LoadPortrait("Marino", "Black", "Portraits/Evergrind City/Marino/blakki");
            LoadPortrait("Marino", "Annoyed", "Portraits/Evergrind City/Marino/annoyed");
            LoadPortrait("Marino", "Evil Laugh", "Portraits/Evergrind City/Marino/evillaugh");
            LoadPortrait("Marino", "Serious", "Portraits/Evergrind City/Marino/serious");
            LoadPortrait("Marino", "Blush", "Portraits/Evergrind City/Marino/appropriateresponse");
            LoadPortrait("Marino", "Blush2", "Portraits/Evergrind City/Marino/thankyou");
            LoadPortrait("Marino", "Surprised", "Portraits/Evergrind City/Marino/thisiswaymore");
            LoadPortrait("Marino", "SurOpenMouth", "Portraits/Evergrind City/Marino/suropenmouth");
            LoadPortrait("Marino", "Angry", "Portraits/Evergrind City/Marino/angry");
            LoadPortrait("Marino", "SeriousB", "Portraits/Evergrind City/Marino/seriouser");
            LoadPortrait("Marino", "SeriousC", "Portraits/Evergrind City/Marino/seriouserB");
            LoadPortrait("Marino", "Sad", "Portraits/Evergrind City/Marino/sadness");
            LoadPortrait("Marino", "SadEyesClosed", "Portraits/Evergrind City/Marino/eyesclosed");

            // A short run of characters with few moods each. A character with one entry, such as
            // "Miranda" below, still gets its own inner map, and only that single key exists in
            // its returned texture set.
            LoadPortrait("Quinton", "Neutral", "Portraits/Evergrind City/Quinton the Quest Master/default");
            LoadPortrait("Quinton", "Happy", "Portraits/Evergrind City/Quinton the Quest Master/happy");
            LoadPortrait("Quinton", "OpenMouth", "Portraits/Evergrind City/Quinton the Quest Master/default_openmouth");
            LoadPortrait("Ledge", "Neutral", "Portraits/Evergrind City/Collectors/ledge");
            LoadPortrait("Ledge", "Smile", "Portraits/Evergrind City/Collectors/ledge_smile");
            LoadPortrait("Ledge", "Meh", "Portraits/Evergrind City/Collectors/ledge_meh");
            LoadPortrait("Ledge", "Sad", "Portraits/Evergrind City/Collectors/ledge_sad");
            LoadPortrait("Ledge", "Serious", "Portraits/Evergrind City/Collectors/ledge_serious");
            LoadPortrait("Ledge", "Sour", "Portraits/Evergrind City/Collectors/ledge_sour");
            LoadPortrait("Miranda", "Neutral", "Portraits/Evergrind City/Collectors/reading");
            // One key holds four families of moods: unprefixed, v2_, v3_ and v4_. The first three
            // each provide Neutral, Objecting and Sad. The v4_ family has only Neutral and Sad, so
            // v4_Objecting is not a key. All eleven textures load together whenever this character
            // is requested.
            LoadPortrait("Receptionist", "Neutral", "Portraits/Evergrind City/Receptionist/Default");
            LoadPortrait("Receptionist", "Objecting", "Portraits/Evergrind City/Receptionist/please");
            LoadPortrait("Receptionist", "Sad", "Portraits/Evergrind City/Receptionist/yessir");

            LoadPortrait("Receptionist", "v2_Neutral", "Portraits/Evergrind City/Receptionist/Default_v2");
            LoadPortrait("Receptionist", "v2_Objecting", "Portraits/Evergrind City/Receptionist/please_v2");
            LoadPortrait("Receptionist", "v2_Sad", "Portraits/Evergrind City/Receptionist/yessir_v2");

             LoadPortrait("Receptionist", "v3_Neutral", "Portraits/Evergrind City/Receptionist/Default_v3");
            LoadPortrait("Receptionist", "v3_Objecting", "Portraits/Evergrind City/Receptionist/please_v3");
            LoadPortrait("Receptionist", "v3_Sad", "Portraits/Evergrind City/Receptionist/yessir_v3");

            // These two paths sit in a different top-level folder from the rest of this
            // character's art. A character's entries may come from any folders, since the loader
            // only uses the path string.
            LoadPortrait("Receptionist", "v4_Neutral", "Portraits/Desert/receptionist");
            LoadPortrait("Receptionist", "v4_Sad", "Portraits/Desert/receptionist_sad");

            // Characters with one mood, like this one, carry only Neutral. Because
            // GetCharacterData loads the whole inner map, each request for them costs a single
            // Load.
            LoadPortrait("Morgan", "Neutral", "Portraits/Evergrind City/Tanken/default");

            // Eight moods, all in the shared Randoms folder. The file prefix groups the files on
            // disk, but only the character key decides which map they join.
            LoadPortrait("Remedi", "Neutral", "Portraits/Evergrind City/Randoms/alchemist_default");
            LoadPortrait("Remedi", "Euphoric", "Portraits/Evergrind City/Randoms/alchemist_lyrisk");
            LoadPortrait("Remedi", "Happy", "Portraits/Evergrind City/Randoms/alchemist_splendid");
            LoadPortrait("Remedi", "Annoyed", "Portraits/Evergrind City/Randoms/alchemist_sur");
            LoadPortrait("Remedi", "Old", "Portraits/Evergrind City/Randoms/alchemist_old02");
            LoadPortrait("Remedi", "Pumpkin", "Portraits/Evergrind City/Randoms/alchemist_pumpkin");
            LoadPortrait("Remedi", "Troll", "Portraits/Evergrind City/Randoms/alchemist_troll");
            LoadPortrait("Remedi", "OldWoman", "Portraits/Evergrind City/Randoms/alchemist_woman2");

            // Five moods, including a Gross key that the characters around it do not have. Mood
            // names are chosen per character, not drawn from a shared set, so a caller cannot
            // assume one character's moods exist for another.
            LoadPortrait("Bella", "Neutral", "Portraits/Evergrind City/Randoms/bella_default");
            LoadPortrait("Bella", "Gross", "Portraits/Evergrind City/Randoms/bella_gross");
            LoadPortrait("Bella", "Happy", "Portraits/Evergrind City/Randoms/bella_happy");
            LoadPortrait("Bella", "Sad", "Portraits/Evergrind City/Randoms/bella_sad");
            LoadPortrait("Bella", "Surprised", "Portraits/Evergrind City/Randoms/bella_surprised");

            LoadPortrait("Biggs", "Neutral", "Portraits/Evergrind City/Randoms/biggs_default");

            LoadPortrait("Bikke", "Neutral", "Portraits/Evergrind City/Randoms/bikke_default");
            LoadPortrait("Bikke", "Glad", "Portraits/Evergrind City/Randoms/bikke_glad");

            // Several different characters draw from files with a common blacksmith prefix. The
            // prefix does not group them in the table: each name below gets its own outer entry
            // and its own loads.
            LoadPortrait("Smith", "Neutral", "Portraits/Evergrind City/Randoms/blacksmithdad_default");
            LoadPortrait("Smith", "Honest", "Portraits/Evergrind City/Randoms/blacksmithdad_closedmouth");
            LoadPortrait("Wyl", "Neutral", "Portraits/Evergrind City/Randoms/blacksmithyoung_default");
            LoadPortrait("Anne", "Neutral", "Portraits/Evergrind City/Randoms/blacksmithold_default");
            LoadPortrait("Belmont", "Neutral", "Portraits/Evergrind City/Randoms/cafeguy_default");
            LoadPortrait("Belmont", "Snob", "Portraits/Evergrind City/Randoms/cafeguy_snob");
            LoadPortrait("Belmont", "Surprise", "Portraits/Evergrind City/Randoms/cafeguy_surprise");

            LoadPortrait("Carpenter", "Neutral", "Portraits/Evergrind City/Randoms/carpenter_default");

            LoadPortrait("Samly", "Neutral", "Portraits/Evergrind City/Randoms/dollcollector_default");

            LoadPortrait("Edward", "Neutral", "Portraits/Evergrind City/Randoms/Edward_default");
            LoadPortrait("Edward", "Worried", "Portraits/Evergrind City/Randoms/Edward_terrible");

            // Four related keys whose files form a numbered series. Ni's moods include "Uh", and a
            // caller has to reproduce each mood string exactly as registered to receive its
            // texture.
            LoadPortrait("Ichi", "Neutral", "Portraits/Evergrind City/Randoms/fightguy01_default");
            LoadPortrait("Ichi", "Surprised", "Portraits/Evergrind City/Randoms/fightguy01_buthow");
            LoadPortrait("Ni", "Neutral", "Portraits/Evergrind City/Randoms/fightguy02_default");
            LoadPortrait("Ni", "Uh", "Portraits/Evergrind City/Randoms/fightguy02_imean");
            LoadPortrait("Ni", "Happy", "Portraits/Evergrind City/Randoms/fightguy02_happy");
            LoadPortrait("Ni", "Chocked", "Portraits/Evergrind City/Randoms/fightguy02_ourmachine");
            LoadPortrait("San", "Neutral", "Portraits/Evergrind City/Randoms/fightguy03_default");
            LoadPortrait("San", "Surprised", "Portraits/Evergrind City/Randoms/fightguy03_buthow");
            LoadPortrait("Ryu", "Neutral", "Portraits/Evergrind City/Randoms/fightguy04_default");
            LoadPortrait("Master Ji", "Neutral", "Portraits/Evergrind City/Randoms/fightmaster_default");
            LoadPortrait("Master Ji", "Smug", "Portraits/Evergrind City/Randoms/fightmaster_smug");

            // Single-mood registrations for several minor characters, one per line. Each adds a
            // new outer key holding only Neutral.
            LoadPortrait("Haddock", "Neutral", "Portraits/Evergrind City/Randoms/fishingdad_default");

            LoadPortrait("Rudd", "Neutral", "Portraits/Evergrind City/Randoms/fishingguy01_default");

            LoadPortrait("Luigi", "Neutral", "Portraits/Evergrind City/Randoms/gardener_default");

            LoadPortrait("Griddle", "Neutral", "Portraits/Evergrind City/Randoms/griddle_default");

            // Eight moods for one key: five from the city folder and three with a _Port suffix
            // from the Desert folder. Here the distinguishing tag is a suffix, unlike the prefix
            // style other characters use, so callers must follow each character's own pattern.
            LoadPortrait("Guard", "Neutral", "Portraits/Evergrind City/Randoms/guard_default");
            LoadPortrait("Guard", "Sad", "Portraits/Evergrind City/Randoms/guard_eyesclosed");
            LoadPortrait("Guard", "Serious", "Portraits/Evergrind City/Randoms/guard_serious");
            LoadPortrait("Guard", "SeriousB", "Portraits/Evergrind City/Randoms/guard_seriousB");
            LoadPortrait("Guard", "Worried", "Portraits/Evergrind City/Randoms/guard_worried");

            LoadPortrait("Guard", "Neutral_Port", "Portraits/Desert/guard");
            LoadPortrait("Guard", "Sad_Port", "Portraits/Desert/guard_uppgiven");
            LoadPortrait("Guard", "Serious_Port", "Portraits/Desert/guard_serious");

            // Two keys with two moods each. "Serious" for Astrid loads a file with a different
            // descriptive name, which matters only to whoever edits the path.
            LoadPortrait("Astrid", "Neutral", "Portraits/Evergrind City/Randoms/hag_default");
            LoadPortrait("Astrid", "Serious", "Portraits/Evergrind City/Randoms/hag_worried");
            LoadPortrait("Harry", "Neutral", "Portraits/Evergrind City/Randoms/harry_default");
            LoadPortrait("Harry", "Meh", "Portraits/Evergrind City/Randoms/harry_meh");

            LoadPortrait("Mr Fabulous", "Neutral", "Portraits/Evergrind City/Randoms/hatshop_owner");

            LoadPortrait("Paige", "Neutral", "Portraits/Evergrind City/Randoms/librarian_default");

            LoadPortrait("Shady Merchant", "Neutral", "Portraits/Evergrind City/Randoms/merchant");

            // Three keys built from related accessory files in the Randoms folder. Each is a
            // separate character with only Neutral, so none of them loads the others' art.
            LoadPortrait("Ruby", "Neutral", "Portraits/Evergrind City/Randoms/accessory_v2");
            LoadPortrait("Rubio", "Neutral", "Portraits/Evergrind City/Randoms/accessory_brotherB");
            LoadPortrait("Sard", "Neutral", "Portraits/Evergrind City/Randoms/accessory_father");

            LoadPortrait("Emily", "Neutral", "Portraits/Evergrind City/Randoms/mom_default");

            LoadPortrait("Mumrik", "Neutral", "Portraits/Evergrind City/Randoms/mumrik_default");

            LoadPortrait("Red", "Neutral", "Portraits/Evergrind City/Randoms/redhead_default");

            // "Angry" here loads a file whose name uses a different word, another case where the
            // key, not the file name, is what dialogue must match.
            LoadPortrait("Sally", "Neutral", "Portraits/Evergrind City/Randoms/Sally_default");
            LoadPortrait("Sally", "Disappointed", "Portraits/Evergrind City/Randoms/Sally_disappoint");
            LoadPortrait("Sally", "Angry", "Portraits/Evergrind City/Randoms/Sally_sour");
            // Each schoolchild gets a separate key even though their files share prefixes.
            // Nicodemus and Pernilla also have a Sad mood, while the other two have only Neutral.
            LoadPortrait("Tim", "Neutral", "Portraits/Evergrind City/Randoms/schoolboy01_default");
            LoadPortrait("Nicodemus", "Neutral", "Portraits/Evergrind City/Randoms/schoolboy02_default");
            LoadPortrait("Nicodemus", "Sad", "Portraits/Evergrind City/Randoms/schoolboy02_sad");
            LoadPortrait("Pernilla", "Neutral", "Portraits/Evergrind City/Randoms/schoolgirl01_default");
            LoadPortrait("Pernilla", "Sad", "Portraits/Evergrind City/Randoms/schoolgirl01_sad");
            LoadPortrait("Albertina", "Neutral", "Portraits/Evergrind City/Randoms/schoolgirl02_default");

            LoadPortrait("Simon", "Neutral", "Portraits/Evergrind City/Randoms/simon_default");
            LoadPortrait("Simon", "Serious", "Portraits/Evergrind City/Randoms/simon_serious");

            LoadPortrait("Bragg", "Neutral", "Portraits/Evergrind City/Randoms/smugface_default");

            LoadPortrait("Silvia", "Neutral", "Portraits/Evergrind City/Randoms/snobb_gammal");
            LoadPortrait("Madeleine", "Neutral", "Portraits/Evergrind City/Randoms/snobb_ung");

            LoadPortrait("Francisco", "Neutral", "Portraits/Evergrind City/Randoms/stylist_default");
            LoadPortrait("Francisco", "Serious", "Portraits/Evergrind City/Randoms/stylist_serious");

            LoadPortrait("Teacher", "Neutral", "Portraits/Evergrind City/Randoms/teacher_default");

            LoadPortrait("Stella", "Neutral", "Portraits/Evergrind City/Randoms/waitress01_default");

            LoadPortrait("Loretta", "Neutral", "Portraits/Evergrind City/Randoms/waitress02_default");

            // Six moods for one key. Each one is loaded on every request for this character, so
            // adding moods here adds a Load call to every GetCharacterData for it.
            LoadPortrait("Wedge", "Neutral", "Portraits/Evergrind City/Randoms/wedge_default");
            LoadPortrait("Wedge", "Serious", "Portraits/Evergrind City/Randoms/wedge_serious");
            LoadPortrait("Wedge", "Hmpf", "Portraits/Evergrind City/Randoms/wedge_hmpf");
            LoadPortrait("Wedge", "Sad", "Portraits/Evergrind City/Randoms/wedge_sad");
            LoadPortrait("Wedge", "Nnggh", "Portraits/Evergrind City/Randoms/wedge_nnggh");
            LoadPortrait("Wedge", "Heckno", "Portraits/Evergrind City/Randoms/wedge_heckno");

            // Banc is stored under the Collectors folder while Cammy comes from Randoms. Because
            // the table records only the path, moving a character's art to another folder means
            // changing just this string, once the content is rebuilt to match.
            LoadPortrait("Cammy", "Neutral", "Portraits/Evergrind City/Randoms/photographer");
            LoadPortrait("Banc", "Neutral", "Portraits/Evergrind City/Collectors/hamrarn");
            LoadPortrait("Chika", "Neutral", "Portraits/Fields/farmer_chickengirl");
            LoadPortrait("Chika", "Smile", "Portraits/Fields/farmer_chickengirlsmile");
            LoadPortrait("Clint", "Neutral", "Portraits/Fields/farmer_cowboy");
            LoadPortrait("Clint", "Serious", "Portraits/Fields/farmer_cowboy_serious");
            LoadPortrait("Clint", "Oo", "Portraits/Fields/farmer_cowboyOO");
            LoadPortrait("Clint", "Bothered", "Portraits/Fields/farmer_cowboy_bothered");
            LoadPortrait("Clint", "Happier", "Portraits/Fields/farmer_cowboy_happier");
            LoadPortrait("Oak", "Neutral", "Portraits/Fields/farmer_oak");
            LoadPortrait("Robin", "Neutral", "Portraits/Fields/robinhood");
            LoadPortrait("Robin", "Sad", "Portraits/Fields/robinhood_sad");

            // Five moods from the Halloween folder. The Neutral key loads the unsuffixed file and
            // the others load suffixed variants.
            LoadPortrait("Candy", "Neutral", "Portraits/Halloween/Candy");
            LoadPortrait("Candy", "Crazy", "Portraits/Halloween/Candy_crazy");
            LoadPortrait("Candy", "Evil", "Portraits/Halloween/Candy_evilplan");
            LoadPortrait("Candy", "Sulky", "Portraits/Halloween/Candy_noevilwitch");
            LoadPortrait("Candy", "Wink", "Portraits/Halloween/Candy_wink");
            LoadPortrait("Mystery", "Neutral", "Portraits/Halloween/hoodie");
            LoadPortrait("Scarie", "Neutral", "Portraits/Halloween/scary");
            // Treat and Trick each combine a Halloween-folder Neutral with a Monster mood from the
            // Enemies folder, so one request for either loads art from two folders.
            LoadPortrait("Treat", "Neutral", "Portraits/Halloween/Treat");
            LoadPortrait("Treat", "Monster", "Portraits/Enemies/treat");
            LoadPortrait("Trick", "Neutral", "Portraits/Halloween/Trick");
            LoadPortrait("Trick", "Monster", "Portraits/Enemies/trick");
            LoadPortrait("Phaseman", "Neutral", "Portraits/Enemies/phaseman");

            LoadPortrait("Jonathan", "Neutral", "Portraits/Townpeople/boy01_happy");
            LoadPortrait("Jonathan", "Ill", "Portraits/Townpeople/boy01_ill");

            // This Neutral path is also the one registered for the "None" character, which
            // GetCharacterData uses for an empty name. Once both are loaded through the same
            // manager, the two keys share one cached texture.
            LoadPortrait("Nysbruden", "Neutral", "Portraits/Townpeople/girl01");
            LoadPortrait("Nysbruden", "Happy", "Portraits/Townpeople/girl01_glad");
            LoadPortrait("Nysbruden", "Annoyed", "Portraits/Townpeople/girl01_sur");

            // Three single-mood townspeople keys. Each key contains a space, so callers must pass
            // the full name exactly as written.
            LoadPortrait("Grampa Joe", "Neutral", "Portraits/Townpeople/grandpa01");

            LoadPortrait("Uncle Vev", "Neutral", "Portraits/Townpeople/pappavev");

            LoadPortrait("Ms Broomie", "Neutral", "Portraits/Townpeople/woman01");

            LoadPortrait("Mrs Wourie", "Neutral", "Portraits/Townpeople/woman02");
            LoadPortrait("Mrs Wourie", "Worried", "Portraits/Townpeople/woman02_worried");

            LoadPortrait("Amulet", "Neutral", "Portraits/Enemies/amulet");


            // These three paths are registered again later under other keys: Roger Lyke's Neutral,
            // Medium and Rich reappear as the Neutral of Poorie, Middley and Richie. Identical
            // asset names hit the content manager's cache, so each shared file is read once per
            // manager however many keys point at it.
            LoadPortrait("Adam Maze", "Neutral", "Portraits/Snowland/hoodie");
            LoadPortrait("Roger Lyke", "Neutral", "Portraits/Roguelike/mayor_poor");
            LoadPortrait("Roger Lyke", "Medium", "Portraits/Roguelike/mayor_medium");
            LoadPortrait("Roger Lyke", "Rich", "Portraits/Roguelike/mayor_rich");
            LoadPortrait("Katarina", "Neutral", "Portraits/Evergrind City/Randoms/stonecutter");
            LoadPortrait("Katarina", "Meh", "Portraits/Evergrind City/Randoms/stonecutter_meh");
            LoadPortrait("Nurse", "Neutral", "Portraits/Roguelike/nursieman");

            // Kept under the Dad folder but registered as its own key. Requesting Dad does not
            // load these, since loading follows keys, not folders.
            LoadPortrait("Oldman", "Neutral", "Portraits/Dad/Oldman/default");
            LoadPortrait("Oldman", "Laugh", "Portraits/Dad/Oldman/laugh");
            LoadPortrait("Oldman", "Serious", "Portraits/Dad/Oldman/serious");

            // This character uses Default as its base mood instead of Neutral, as do the elder and
            // fae entries that follow. Its returned map has no Neutral key.
            LoadPortrait("Naniva", "Default", "Portraits/Snowland/fae_elderspring");
            LoadPortrait("Naniva", "Happy", "Portraits/Snowland/fae_elderspring_happy");
            LoadPortrait("Naniva", "Black", "Portraits/Snowland/fae_elderspring_black");
            LoadPortrait("Naniva", "Angry", "Portraits/Snowland/fae_elderspring_sour");
            LoadPortrait("Naniva", "Crying", "Portraits/Snowland/fae_elderspring_crying");
            LoadPortrait("Naniva", "Crying2", "Portraits/Snowland/fae_elderspring_crying2");
            LoadPortrait("Naniva", "Jeepers", "Portraits/Snowland/fae_elderspring_jeepers");
            LoadPortrait("Naniva", "Mad", "Portraits/Snowland/fae_elderspring_mad");
            LoadPortrait("Naniva", "Demanding", "Portraits/Snowland/fae_elderspring_musthelp");
            LoadPortrait("Naniva", "Sad", "Portraits/Snowland/fae_elderspring_sad");
            LoadPortrait("Naniva", "Sad2", "Portraits/Snowland/fae_elderspring_sadv2");
            LoadPortrait("Naniva", "ThinkSo", "Portraits/Snowland/fae_elderspring_thinkso");
            LoadPortrait("Naniva", "Yelling", "Portraits/Snowland/fae_elderspring_STOP");

            // Registers a second key with exactly the thirteen mood and path pairs of the block
            // above. The two keys keep separate inner maps, so an edit to one must be copied to
            // the other to keep them in step. At load time, though, they resolve to the same
            // cached textures.
            LoadPortrait("Spring Elder", "Default", "Portraits/Snowland/fae_elderspring");
            LoadPortrait("Spring Elder", "Happy", "Portraits/Snowland/fae_elderspring_happy");
            LoadPortrait("Spring Elder", "Black", "Portraits/Snowland/fae_elderspring_black");
            LoadPortrait("Spring Elder", "Angry", "Portraits/Snowland/fae_elderspring_sour");
            LoadPortrait("Spring Elder", "Crying", "Portraits/Snowland/fae_elderspring_crying");
            LoadPortrait("Spring Elder", "Crying2", "Portraits/Snowland/fae_elderspring_crying2");
            LoadPortrait("Spring Elder", "Jeepers", "Portraits/Snowland/fae_elderspring_jeepers");
            LoadPortrait("Spring Elder", "Mad", "Portraits/Snowland/fae_elderspring_mad");
            LoadPortrait("Spring Elder", "Demanding", "Portraits/Snowland/fae_elderspring_musthelp");
            LoadPortrait("Spring Elder", "Sad", "Portraits/Snowland/fae_elderspring_sad");
            LoadPortrait("Spring Elder", "Sad2", "Portraits/Snowland/fae_elderspring_sadv2");
            LoadPortrait("Spring Elder", "ThinkSo", "Portraits/Snowland/fae_elderspring_thinkso");
            LoadPortrait("Spring Elder", "Yelling", "Portraits/Snowland/fae_elderspring_STOP");

            // Four moods with Default as the base. Possessed is a mood of this key, and Summer
            // Elder below registers a Possessed mood of its own.
            LoadPortrait("Autumn Elder", "Default", "Portraits/Snowland/fae_elderautumn");
            LoadPortrait("Autumn Elder", "Possessed", "Portraits/Snowland/fae_elderautumn_possessed");
            LoadPortrait("Autumn Elder", "Serious", "Portraits/Snowland/fae_elderautumn_serious");
            LoadPortrait("Autumn Elder", "Upset", "Portraits/Snowland/fae_elderautumn_upset");

            // Thirteen moods, including Defeated01 to Defeated04 alongside a plain Defeated. Each
            // is a separate key with its own file, so numbered moods are not derived from the base
            // one.
            LoadPortrait("Winter Elder", "Default", "Portraits/Snowland/fae_elderwinter");
            LoadPortrait("Winter Elder", "EvilSmile", "Portraits/Snowland/fae_elderwinter_evilsmile");
            LoadPortrait("Winter Elder", "EvilBigSmile", "Portraits/Snowland/fae_elderwinter_evilsmilebigger");
            LoadPortrait("Winter Elder", "Madness", "Portraits/Snowland/fae_elderwinter_episkondska");
            LoadPortrait("Winter Elder", "EvilLaugh", "Portraits/Snowland/fae_elderwinter_evillaugh");
            LoadPortrait("Winter Elder", "Defeated", "Portraits/Snowland/fae_elderwinter_filthyhuman");
            LoadPortrait("Winter Elder", "Annoyed", "Portraits/Snowland/fae_elderwinter_howdidyou");
            LoadPortrait("Winter Elder", "Serious", "Portraits/Snowland/fae_elderwinter_underestimated");
            LoadPortrait("Winter Elder", "Horrified", "Portraits/Snowland/fae_elderwinter_naniva");
            LoadPortrait("Winter Elder", "Defeated01", "Portraits/Snowland/fae_elderwinter_normal01");
            LoadPortrait("Winter Elder", "Defeated02", "Portraits/Snowland/fae_elderwinter_normal02");
            LoadPortrait("Winter Elder", "Defeated03", "Portraits/Snowland/fae_elderwinter_normal03");
            LoadPortrait("Winter Elder", "Defeated04", "Portraits/Snowland/fae_elderwinter_normal04");

            // Four moods with Default as the base, like the other elders. Sad exists here but not
            // for Autumn Elder, whose closest key is Upset.
            LoadPortrait("Summer Elder", "Default", "Portraits/Snowland/fae_eldersummer");
            LoadPortrait("Summer Elder", "Serious", "Portraits/Snowland/fae_eldersummer_serious");
            LoadPortrait("Summer Elder", "Possessed", "Portraits/Snowland/fae_eldersummer_possessed");
            LoadPortrait("Summer Elder", "Sad", "Portraits/Snowland/fae_eldersummer_sad");

            //Young fae
            LoadPortrait("AutumnFae (Male)", "Default", "Portraits/Snowland/fae_autumnMdefault");
            LoadPortrait("AutumnFae (Male)", "Scared", "Portraits/Snowland/fae_autumnMupset");
            LoadPortrait("AutumnFae (Male)", "Terrified", "Portraits/Snowland/fae_autumnMupset2");
            LoadPortrait("AutumnFae (Male)", "Dafuk1", "Portraits/Snowland/fae_autumnMdafuk");
            LoadPortrait("AutumnFae (Male)", "Dafuk2", "Portraits/Snowland/fae_autumnMdafuk2");
            LoadPortrait("AutumnFae (Male)", "Worried1", "Portraits/Snowland/fae_autumnMworry");
            LoadPortrait("AutumnFae (Male)", "Worried2", "Portraits/Snowland/fae_autumnMworry2");

            // Winato and the young fae after it also use Default as their base mood, following the
            // elders above rather than the Neutral convention used in most of the method.
            LoadPortrait("Winato", "Default", "Portraits/Snowland/fae_winterm");
            LoadPortrait("Winato", "Solemn", "Portraits/Snowland/fae_winterm_eyesclose");
            LoadPortrait("Winato", "Happy", "Portraits/Snowland/fae_winterm_happy");
            LoadPortrait("Winato", "Smile", "Portraits/Snowland/fae_winterm_smile");

            // Three moods. Defiant loads a file named after a different word, which the loader
            // ignores.
            LoadPortrait("Mesido", "Default", "Portraits/Snowland/fae_summerM");
            LoadPortrait("Mesido", "Defiant", "Portraits/Snowland/fae_summerM_hmpf");
            LoadPortrait("Mesido", "Surprised", "Portraits/Snowland/fae_summerM_surprised");

            //adult fae
            LoadPortrait("Nanana", "Default", "Portraits/Snowland/fae_springf");
            // The fae entries that follow register Default with at most one Sad mood each, so they
            // have two moods at most.
            LoadPortrait("Nanana", "Sad", "Portraits/Snowland/fae_springf_sad");
            LoadPortrait("Lalala", "Default", "Portraits/Snowland/fae_winterf");
            LoadPortrait("Lalala", "Sad", "Portraits/Snowland/fae_winterf_sad");
            LoadPortrait("Dadida", "Default", "Portraits/Snowland/fae_autumnM2");
            LoadPortrait("Dadida", "Sad", "Portraits/Snowland/fae_autumnM2_sad");

            LoadPortrait("Tokido", "Default", "Portraits/Snowland/fae_springm");

            // Here Default points at the file with the _happy suffix and Sad at the unsuffixed
            // file, the reverse of how suffixes read elsewhere. The mood key decides what dialogue
            // receives, and Fatido below uses the same pairing.
            LoadPortrait("Honida", "Default", "Portraits/Snowland/fae_autumnM3_happy");
            LoadPortrait("Honida", "Sad", "Portraits/Snowland/fae_autumnM3");

            LoadPortrait("Lonigo", "Default", "Portraits/Snowland/fae_summerF");
            LoadPortrait("Lonigo", "Sad", "Portraits/Snowland/fae_summerF_sad");
            LoadPortrait("Fatido", "Default", "Portraits/Snowland/fae_winterfat_happy");
            LoadPortrait("Fatido", "Sad", "Portraits/Snowland/fae_winterfat");
            // An artifact character with one mood from the Enemies folder, then GrandMaster.
            // GrandMaster's hooded moods have no prefix, while the Unhooded family uses Unhooded
            // as its base and Unhooded_ for its variants.
            LoadPortrait("Gauntlet Artifact", "Neutral", "Portraits/Enemies/handsken");
            LoadPortrait("GrandMaster", "Default", "Portraits/Evergrind City/Collectors/master");
            LoadPortrait("GrandMaster", "Stern", "Portraits/Evergrind City/Collectors/master_allvarligare");
            LoadPortrait("GrandMaster", "Angry", "Portraits/Evergrind City/Collectors/master_surare2");
            LoadPortrait("GrandMaster", "Smiling", "Portraits/Evergrind City/Collectors/master_smile");
            LoadPortrait("GrandMaster", "Unhooded", "Portraits/Evergrind City/Collectors/master_unhooded");
            LoadPortrait("GrandMaster", "Unhooded_Serious", "Portraits/Evergrind City/Collectors/master_unhooded2");
            LoadPortrait("GrandMaster", "Unhooded_Angry", "Portraits/Evergrind City/Collectors/master_unhooded_allvarligare");

            // Four scientist keys with Default as the base. Matt and Linn add Serious, while Bob
            // and Kim have only Default.
            LoadPortrait("Bob", "Default", "Portraits/Evergrind City/Collectors/scientist2");

            LoadPortrait("Kim", "Default", "Portraits/Evergrind City/Collectors/scientist1");

            LoadPortrait("Matt", "Default", "Portraits/Evergrind City/Collectors/scientist3");
            LoadPortrait("Matt", "Serious", "Portraits/Evergrind City/Collectors/scientist3_serious");

            LoadPortrait("Linn", "Default", "Portraits/Evergrind City/Collectors/scientist4");
            LoadPortrait("Linn", "Serious", "Portraits/Evergrind City/Collectors/scientist4_serious");

            // Two moods, Default and Happy. Mrs. Claus and MiniSanta below are separate keys that
            // load their own files.
            LoadPortrait("Santa", "Default", "Portraits/Snowland/santa");
            LoadPortrait("Santa", "Happy", "Portraits/Snowland/santa_happy");

            LoadPortrait("Mrs. Claus", "Default", "Portraits/Snowland/santawife");

            // Five moods, with Default as the base and four named variants, all loaded whenever
            // this key is requested.
            LoadPortrait("MiniSanta", "Default", "Portraits/Snowland/santamini");
            LoadPortrait("MiniSanta", "Sneaky", "Portraits/Snowland/santamini_lurig");
            LoadPortrait("MiniSanta", "Proud", "Portraits/Snowland/santamini_mallig");
            LoadPortrait("MiniSanta", "Sad", "Portraits/Snowland/santamini_sad");
            LoadPortrait("MiniSanta", "Sur", "Portraits/Snowland/santamini_sur");

            LoadPortrait("Anita", "Default", "Portraits/Snowland/poormom");
            LoadPortrait("Anders", "Default", "Portraits/Snowland/poordad");

            // Six moods, including Sur1 and Sur2, which are numbered from 1 with no plain Sur key.
            LoadPortrait("Muffin", "Default", "Portraits/Snowland/cupcakeboy");
            LoadPortrait("Muffin", "EvilLaugh", "Portraits/Snowland/cupcakeboy_evillaugh");
            LoadPortrait("Muffin", "EvilSmile", "Portraits/Snowland/cupcakeboy_evilsmile");
            LoadPortrait("Muffin", "OhWell", "Portraits/Snowland/cupcakeboy_ohwell");
            LoadPortrait("Muffin", "Sur1", "Portraits/Snowland/cupcakeboy_sur1");
            LoadPortrait("Muffin", "Sur2", "Portraits/Snowland/cupcakeboy_sur2");

            LoadPortrait("Bett", "Default", "Portraits/Snowland/fishinggirl");
            LoadPortrait("Bett", "NoHood", "Portraits/Snowland/fishinggirl_nohood");

            // The first of three groups for this key. These six unsuffixed moods are joined near
            // the end of Init by White- and Dark-suffixed copies of the same six moods. All of
            // them land in one inner map of eighteen entries, so every request for this character
            // loads all eighteen textures.
            LoadPortrait("Charlotte", "Default", "Portraits/Dad/Charlotte/skin_medium");
            LoadPortrait("Charlotte", "Angry", "Portraits/Dad/Charlotte/skin_medium_angry");
            LoadPortrait("Charlotte", "Fading", "Portraits/Dad/Charlotte/skin_medium_fading");
            LoadPortrait("Charlotte", "Serious", "Portraits/Dad/Charlotte/skin_medium_serious");
            LoadPortrait("Charlotte", "Surprised", "Portraits/Dad/Charlotte/skin_medium_surprised");
            LoadPortrait("Charlotte", "Jest", "Portraits/Dad/Charlotte/skin_medium_jest");

            // Registered under a key separate from Dad, though its files live under the Dad
            // folder. Callers must name YoungDad to get these six moods.
            LoadPortrait("YoungDad", "Neutral", "Portraits/Dad/Young/young_default");
            LoadPortrait("YoungDad", "Laugh", "Portraits/Dad/Young/young_laugh");
            LoadPortrait("YoungDad", "Sad", "Portraits/Dad/Young/young_no");
            LoadPortrait("YoungDad", "Serious", "Portraits/Dad/Young/young_whatthe");
            LoadPortrait("YoungDad", "Despair", "Portraits/Dad/Young/young_can'tmove");
            LoadPortrait("YoungDad", "Worried", "Portraits/Dad/Young/young_charlottehoney");

            // Mt Bloom miners and cavelings, mostly with a single mood. Several of these paths are
            // registered again further down under other keys, so renaming a file here means
            // updating every line that repeats its path.
            LoadPortrait("Pick", "Neutral", "Portraits/Mt Bloom/MinerB");
            LoadPortrait("Rock", "Neutral", "Portraits/Mt Bloom/MinerA");
            LoadPortrait("Rock", "Uppgiven", "Portraits/Mt Bloom/MinerA_uppgiven");
            LoadPortrait("Axel", "Neutral", "Portraits/Mt Bloom/MinerC");
            LoadPortrait("Carter", "Neutral", "Portraits/Mt Bloom/MinerCart");
            LoadPortrait("Steve", "Neutral", "Portraits/Mt Bloom/MinerMushroom");
            LoadPortrait("Steve", "Scared", "Portraits/Mt Bloom/MinerMushroom_ifihadknown");
            LoadPortrait("Steve", "Sad", "Portraits/Mt Bloom/MinerMushroom_sad");
            LoadPortrait("Rulex", "Neutral", "Portraits/Mt Bloom/caveling_elder_rulex");
            LoadPortrait("Hagglox", "Neutral", "Portraits/Mt Bloom/caveling_hagglox");
            LoadPortrait("Jax", "Neutral", "Portraits/Mt Bloom/caveling_jax");
            LoadPortrait("Lurifix", "Neutral", "Portraits/Mt Bloom/caveling_lurifix");
            LoadPortrait("Grillix", "Neutral", "Portraits/Mt Bloom/cavling_grillix");
            LoadPortrait("Spadex", "Neutral", "Portraits/Mt Bloom/cavling_spadex");
            LoadPortrait("Chix", "Neutral", "Portraits/Mt Bloom/caveling_chix");
            LoadPortrait("Chix", "Sad", "Portraits/Mt Bloom/caveling_chix_sad");
            // Four moods. Neutral loads a capitalised file name while the variants are lowercase,
            // and since asset names are passed as written, each path must match its built asset
            // name.
            LoadPortrait("DrJones", "Neutral", "Portraits/Mt Bloom/Drjones");
            LoadPortrait("DrJones", "Annoyed", "Portraits/Mt Bloom/drjones_annoyed");
            LoadPortrait("DrJones", "Haa", "Portraits/Mt Bloom/drjones_haa");
            LoadPortrait("DrJones", "Serious", "Portraits/Mt Bloom/drjones_serious");

            LoadPortrait("Trip", "Neutral", "Portraits/Evergrind City/Randoms/merchantboy");

            //Tai Ming
            LoadPortrait("CursedSpirit", "Neutral", "Portraits/Mt Bloom/Tai Ming/farmafriend_boss");
            // Six moods. NeutralEyes and SadEyes are distinct keys, not modifiers of Neutral and
            // Sad.
            LoadPortrait("CursedSpirit", "Sad", "Portraits/Mt Bloom/Tai Ming/farmafriend_boss_sad");
            LoadPortrait("CursedSpirit", "Serious", "Portraits/Mt Bloom/Tai Ming/farmafriend_boss_serious");
            LoadPortrait("CursedSpirit", "NeutralEyes", "Portraits/Mt Bloom/Tai Ming/farmafriend_boss_mango");
            LoadPortrait("CursedSpirit", "SadEyes", "Portraits/Mt Bloom/Tai Ming/farmafriend_boss_eyes");
            LoadPortrait("CursedSpirit", "Srs", "Portraits/Mt Bloom/Tai Ming/farmafriend_boss_srs");

            // The largest block for one key: thirty-five moods, grouped into prefixed families
            // (Young_, Adult_, HalfTurnA_, HalfTurnB_, Turned_), some with a _Crown suffix. There
            // is no plain Neutral key; the young base is Neutral_Young. Each GetCharacterData call
            // for this character makes thirty-five Load calls. Preloading it through PreLoadMany
            // moves the file reads earlier, and later requests then hit the cache.
            LoadPortrait("Zhamla", "Neutral_Young", "Portraits/Mt Bloom/Tai Ming/farma_young");
            LoadPortrait("Zhamla", "Young_Happy", "Portraits/Mt Bloom/Tai Ming/farma_young_happy");
            LoadPortrait("Zhamla", "Young_Kax", "Portraits/Mt Bloom/Tai Ming/farma_young_kaxig");
            LoadPortrait("Zhamla", "Young_Serious", "Portraits/Mt Bloom/Tai Ming/farma_young_serious");
            LoadPortrait("Zhamla", "Young_Surprised", "Portraits/Mt Bloom/Tai Ming/farma_young_surprised");
            LoadPortrait("Zhamla", "Neutral_Young_Crown", "Portraits/Mt Bloom/Tai Ming/farma_young_crown");
            LoadPortrait("Zhamla", "Young_Happy_Crown", "Portraits/Mt Bloom/Tai Ming/farma_young_crown_happy");
            LoadPortrait("Zhamla", "Young_Kax_Crown", "Portraits/Mt Bloom/Tai Ming/farma_young_crown_kaxig");
            LoadPortrait("Zhamla", "Young_Serious_Crown", "Portraits/Mt Bloom/Tai Ming/farma_young_crown_serious");
            LoadPortrait("Zhamla", "Young_Surprised_Crown", "Portraits/Mt Bloom/Tai Ming/farma_young_crown_surprised");
            LoadPortrait("Zhamla", "Young_AhIts", "Portraits/Mt Bloom/Tai Ming/farma_young_ahits");
            LoadPortrait("Zhamla", "Young_Sigh", "Portraits/Mt Bloom/Tai Ming/farma_young_whatspoint");
            LoadPortrait("Zhamla", "Young_Sigh2", "Portraits/Mt Bloom/Tai Ming/farma_young_sigh");
            LoadPortrait("Zhamla", "Young_Intense", "Portraits/Mt Bloom/Tai Ming/farma_young_collectthemall");
            LoadPortrait("Zhamla", "Adult_Neutral", "Portraits/Mt Bloom/Tai Ming/farma_grown");
            LoadPortrait("Zhamla", "Adult_Interesting", "Portraits/Mt Bloom/Tai Ming/farma_grown_interesting");
            LoadPortrait("Zhamla", "Adult_EyesClosed", "Portraits/Mt Bloom/Tai Ming/farma_grown_oneday");
            LoadPortrait("Zhamla", "Adult_Sad", "Portraits/Mt Bloom/Tai Ming/farma_grown_sad");
            LoadPortrait("Zhamla", "Adult_SadClosed", "Portraits/Mt Bloom/Tai Ming/farma_grown_sad02");
            LoadPortrait("Zhamla", "Adult_Angry", "Portraits/Mt Bloom/Tai Ming/farma_grown_useless");
            LoadPortrait("Zhamla", "Adult_Crown_Neutral", "Portraits/Mt Bloom/Tai Ming/farma_grown_crownB");
            LoadPortrait("Zhamla", "HalfTurnA_Neutral", "Portraits/Mt Bloom/Tai Ming/farma_halfturn_defaultnormal");
            LoadPortrait("Zhamla", "HalfTurnA_Sad", "Portraits/Mt Bloom/Tai Ming/farma_halfturn_sadnormal");
            LoadPortrait("Zhamla", "HalfTurnA_EyesClosed", "Portraits/Mt Bloom/Tai Ming/farma_halfturn_eyesclosed");
            LoadPortrait("Zhamla", "HalfTurnB_EyesClosed", "Portraits/Mt Bloom/Tai Ming/farma_halfturn_thesecards");
            LoadPortrait("Zhamla", "HalfTurnB_Neutral", "Portraits/Mt Bloom/Tai Ming/farma_halfturn_default");
            LoadPortrait("Zhamla", "HalfTurnB_Sad", "Portraits/Mt Bloom/Tai Ming/farma_halfturn_sad");
            LoadPortrait("Zhamla", "HalfTurnB_Angry", "Portraits/Mt Bloom/Tai Ming/farma_halfturn_useless");
            LoadPortrait("Zhamla", "HalfTurnB_Smirk", "Portraits/Mt Bloom/Tai Ming/farma_halfturn_smirk");
            LoadPortrait("Zhamla", "HalfTurnB_LaughA", "Portraits/Mt Bloom/Tai Ming/farma_halfturn_laughA");
            LoadPortrait("Zhamla", "HalfTurnB_LaughB", "Portraits/Mt Bloom/Tai Ming/farma_halfturn_laughB");
            LoadPortrait("Zhamla", "Turned_Neutral", "Portraits/Mt Bloom/Tai Ming/farma_turned2");
            LoadPortrait("Zhamla", "Turned_Angry", "Portraits/Mt Bloom/Tai Ming/farma_turned_notlikethis");
            LoadPortrait("Zhamla", "Turned_Determined", "Portraits/Mt Bloom/Tai Ming/farma_turned_justonemorechance");
            LoadPortrait("Zhamla", "Turned_Charname", "Portraits/Mt Bloom/Tai Ming/farma_turned_charname");

            // Twelve moods: three in the young family, with Neutral_Young as their base as for
            // Zhamla above, and nine Adult_ moods.
            LoadPortrait("Tessen", "Neutral_Young", "Portraits/Mt Bloom/Tai Ming/farmafriend_young");
            LoadPortrait("Tessen", "Young_Serious", "Portraits/Mt Bloom/Tai Ming/farmafriend_young_serious");
            LoadPortrait("Tessen", "Young_Smile", "Portraits/Mt Bloom/Tai Ming/farmafriend_young_smile");
            LoadPortrait("Tessen", "Adult_Neutral", "Portraits/Mt Bloom/Tai Ming/farmafriend_priestess");
            LoadPortrait("Tessen", "Adult_Frustrated", "Portraits/Mt Bloom/Tai Ming/farmafriend_priestess_frustrated");
            LoadPortrait("Tessen", "Adult_HappyOpen", "Portraits/Mt Bloom/Tai Ming/farmafriend_priestess_happy01");
            LoadPortrait("Tessen", "Adult_HappyClosed", "Portraits/Mt Bloom/Tai Ming/farmafriend_priestess_happy02");
            LoadPortrait("Tessen", "Adult_Scholar", "Portraits/Mt Bloom/Tai Ming/farmafriend_priestess_scholar");
            LoadPortrait("Tessen", "Adult_Sigh", "Portraits/Mt Bloom/Tai Ming/farmafriend_priestess_sigh");
            LoadPortrait("Tessen", "Adult_Sur", "Portraits/Mt Bloom/Tai Ming/farmafriend_priestess_sur");
            LoadPortrait("Tessen", "Adult_Surprise", "Portraits/Mt Bloom/Tai Ming/farmafriend_priestess_surprise");
            LoadPortrait("Tessen", "Adult_Worried", "Portraits/Mt Bloom/Tai Ming/farmafriend_priestess_worried");

            // The same Neutral_Young convention, but the older family is prefixed Old_ rather than
            // Adult_. Five young and six old moods make eleven in total.
            LoadPortrait("Sizou", "Neutral_Young", "Portraits/Mt Bloom/Tai Ming/grandpa_younger");
            LoadPortrait("Sizou", "Young_Uppgiven", "Portraits/Mt Bloom/Tai Ming/grandpa_younger_uppgiven");
            LoadPortrait("Sizou", "Young_Yelling", "Portraits/Mt Bloom/Tai Ming/grandpa_younger_yelling");
            LoadPortrait("Sizou", "Young_Joy", "Portraits/Mt Bloom/Tai Ming/grandpa_younger_joy");
            LoadPortrait("Sizou", "Young_Smile", "Portraits/Mt Bloom/Tai Ming/grandpa_younger_smile");
            LoadPortrait("Sizou", "Old_Neutral", "Portraits/Mt Bloom/Tai Ming/grandpa");
            LoadPortrait("Sizou", "Old_Happy", "Portraits/Mt Bloom/Tai Ming/grandpa_happier");
            LoadPortrait("Sizou", "Old_Determined", "Portraits/Mt Bloom/Tai Ming/grandpa_determined");
            LoadPortrait("Sizou", "Old_Excited", "Portraits/Mt Bloom/Tai Ming/grandpa_excited");
            LoadPortrait("Sizou", "Old_Flustered", "Portraits/Mt Bloom/Tai Ming/grandpa_fluster");
            LoadPortrait("Sizou", "Old_Flustered2", "Portraits/Mt Bloom/Tai Ming/grandpa_fluster2");

            // Six moods, the last a Ghost_ variant. In this region ghost forms are registered as
            // moods of the living character rather than as separate keys, as with several
            // characters below.
            LoadPortrait("TaiMingGuard", "Neutral", "Portraits/Mt Bloom/Tai Ming/guard");
            LoadPortrait("TaiMingGuard", "Serious", "Portraits/Mt Bloom/Tai Ming/guard_serious");
            LoadPortrait("TaiMingGuard", "Angry", "Portraits/Mt Bloom/Tai Ming/guard_sur");
            LoadPortrait("TaiMingGuard", "Surprised", "Portraits/Mt Bloom/Tai Ming/guard_surprised");
            LoadPortrait("TaiMingGuard", "NoHat", "Portraits/Mt Bloom/Tai Ming/guard_serious_nohat");
            LoadPortrait("TaiMingGuard", "Ghost_Sad", "Portraits/Mt Bloom/Tai Ming/guardghost_nexttime");

            // Six moods. Meh1 and Meh2 are numbered from 1 with no plain Meh key, so callers must
            // pick one of the numbered forms.
            LoadPortrait("Faita", "Neutral", "Portraits/Mt Bloom/Tai Ming/Mentor");
            LoadPortrait("Faita", "Ouch", "Portraits/Mt Bloom/Tai Ming/Mentor_ouch");
            LoadPortrait("Faita", "Annoyed", "Portraits/Mt Bloom/Tai Ming/Mentor_sur");
            LoadPortrait("Faita", "Aggressive", "Portraits/Mt Bloom/Tai Ming/Mentor_aggressive");
            LoadPortrait("Faita", "Meh1", "Portraits/Mt Bloom/Tai Ming/Mentor_meh01");
            LoadPortrait("Faita", "Meh2", "Portraits/Mt Bloom/Tai Ming/Mentor_meh02");

            // Nine moods, using the Neutral_Young base plus Young_ and Old_ families, the same
            // scheme as Sizou.
            LoadPortrait("Mana", "Neutral_Young", "Portraits/Mt Bloom/Tai Ming/nanny02");
            LoadPortrait("Mana", "Young_Hmpf", "Portraits/Mt Bloom/Tai Ming/nanny02hmpf");
            LoadPortrait("Mana", "Young_Sad", "Portraits/Mt Bloom/Tai Ming/nanny02sad");
            LoadPortrait("Mana", "Young_Sour", "Portraits/Mt Bloom/Tai Ming/nanny02sour");
            LoadPortrait("Mana", "Young_O", "Portraits/Mt Bloom/Tai Ming/nanny02o");
            LoadPortrait("Mana", "Old_Neutral", "Portraits/Mt Bloom/Tai Ming/nanny03");
            LoadPortrait("Mana", "Old_Happy", "Portraits/Mt Bloom/Tai Ming/nanny03_happy");
            LoadPortrait("Mana", "Old_Ohno", "Portraits/Mt Bloom/Tai Ming/nanny03_ohno");
            LoadPortrait("Mana", "Old_Oo", "Portraits/Mt Bloom/Tai Ming/nanny03_oo");

            // A single-mood key, followed by Reiko, whose ghost form is the Ghost_Neutral mood of
            // the same key.
            LoadPortrait("Koiken", "Neutral", "Portraits/Mt Bloom/Tai Ming/fisherman");

            LoadPortrait("Reiko", "Neutral", "Portraits/Mt Bloom/Tai Ming/krattarn");
            LoadPortrait("Reiko", "Sigh", "Portraits/Mt Bloom/Tai Ming/krattarn_sigh");
            LoadPortrait("Reiko", "Ghost_Neutral", "Portraits/Mt Bloom/Tai Ming/krattarnghost");

            // Two characters whose older forms are moods on the same key (Older for Verment; Grown
            // and Grown_Sigh for Vernor) rather than separate entries.
            LoadPortrait("Verment", "Neutral", "Portraits/Mt Bloom/Tai Ming/ambassador");
            LoadPortrait("Verment", "Older", "Portraits/Mt Bloom/Tai Ming/ambassador_older");

            LoadPortrait("Vernor", "Neutral", "Portraits/Mt Bloom/Tai Ming/ambassadorkid");
            LoadPortrait("Vernor", "Grown", "Portraits/Mt Bloom/Tai Ming/ambassadorkidgrown");
            LoadPortrait("Vernor", "Grown_Sigh", "Portraits/Mt Bloom/Tai Ming/ambassadorkidgrown_sigh");

            // The adult moods use compound names such as AdultSad, with no underscore. The exact
            // spelling is the key, so Adult_Sad would not match here.
            LoadPortrait("Ankin", "Neutral", "Portraits/Mt Bloom/Tai Ming/padawan02");
            LoadPortrait("Ankin", "Adult", "Portraits/Mt Bloom/Tai Ming/priest_zone01");
            LoadPortrait("Ankin", "AdultSad", "Portraits/Mt Bloom/Tai Ming/priest_zone01_sad");
            LoadPortrait("Ankin", "AdultLastHope", "Portraits/Mt Bloom/Tai Ming/priest_zone01_lasthope");
            LoadPortrait("Ankin", "AdultWho", "Portraits/Mt Bloom/Tai Ming/priest_zone01_who");
            LoadPortrait("Ankin", "AdultXcuuze", "Portraits/Mt Bloom/Tai Ming/priest_zone01_xcusme");

            LoadPortrait("Luck", "Neutral", "Portraits/Mt Bloom/Tai Ming/padawan01");

            // Asked for by TimeTown_Map01's preload; no file pins their art: a path in Tai Ming's folder.
            LoadPortrait("Paiez", "Neutral", "Portraits/Mt Bloom/Tai Ming/paiez");
            LoadPortrait("Dwout", "Neutral", "Portraits/Mt Bloom/Tai Ming/dwout");

            // Six moods for one key. Each variant loads its own suffixed file and has no prefix or
            // family.
            LoadPortrait("Preia", "Neutral", "Portraits/Mt Bloom/Tai Ming/priestess01");
            LoadPortrait("Preia", "Serious", "Portraits/Mt Bloom/Tai Ming/priestess01_srs");
            LoadPortrait("Preia", "ToThink", "Portraits/Mt Bloom/Tai Ming/priestess01_tothink");
            LoadPortrait("Preia", "DontBlaspheme", "Portraits/Mt Bloom/Tai Ming/priestess01_noblaspheme");
            LoadPortrait("Preia", "Distressed", "Portraits/Mt Bloom/Tai Ming/priestess01_plshurry");
            LoadPortrait("Preia", "EyesClosed", "Portraits/Mt Bloom/Tai Ming/priestess01_volunteer");

            // Three single-mood keys whose files sit in the same folder. Each still makes its own
            // outer entry.
            LoadPortrait("Dennis", "Neutral", "Portraits/Mt Bloom/Tai Ming/EmbassyKid");
            LoadPortrait("Denise", "Neutral", "Portraits/Mt Bloom/Tai Ming/EmbassyMom");
            LoadPortrait("Dudley", "Neutral", "Portraits/Mt Bloom/Tai Ming/oldman");

            // Penta's ghost form is the bare mood Ghost, while Mundi below uses a Ghost_ prefix
            // with five variants. There is no common rule for ghost naming, only each character's
            // registered keys.
            LoadPortrait("Penta", "Neutral", "Portraits/Mt Bloom/Tai Ming/Painter");
            LoadPortrait("Penta", "Old", "Portraits/Mt Bloom/Tai Ming/Painter_older");
            LoadPortrait("Penta", "Ghost", "Portraits/Mt Bloom/Tai Ming/Painterghost");
            LoadPortrait("Honda", "Neutral", "Portraits/Mt Bloom/Tai Ming/bookreader");
            LoadPortrait("Mundi", "Neutral", "Portraits/Mt Bloom/Tai Ming/Artefact_Collector");
            LoadPortrait("Mundi", "Ghost_Neutral", "Portraits/Mt Bloom/Tai Ming/Artefact_Collectorghost");
            LoadPortrait("Mundi", "Ghost_Distress", "Portraits/Mt Bloom/Tai Ming/Artefact_Collectorghost_distress");
            LoadPortrait("Mundi", "Ghost_Sad", "Portraits/Mt Bloom/Tai Ming/Artefact_Collectorghost_sad");
            LoadPortrait("Mundi", "Ghost_Peaceful", "Portraits/Mt Bloom/Tai Ming/Artefact_Collectorghost_peaceful");
            LoadPortrait("Mundi", "Ghost_Surprised", "Portraits/Mt Bloom/Tai Ming/Artefact_Collectorghost_surprised");

            // Four artifact characters, one Neutral each. Every request for one of them costs a
            // single Load.
            LoadPortrait("Braazlet", "Neutral", "Portraits/Mt Bloom/Tai Ming/Artefact_Bracelet");
            LoadPortrait("Shiidu", "Neutral", "Portraits/Mt Bloom/Tai Ming/Artefact_Shield");
            LoadPortrait("Pao Zhi", "Neutral", "Portraits/Mt Bloom/Tai Ming/Artefact_Bag");
            LoadPortrait("Helmit", "Neutral", "Portraits/Mt Bloom/Tai Ming/Artefact_Helmet");

            LoadPortrait("Katar", "Neutral", "Portraits/Mt Bloom/Tai Ming/stonecutter");

            LoadPortrait("Hikaru", "Neutral", "Portraits/Mt Bloom/Tai Ming/hikaru");
            LoadPortrait("Hikaru", "Ghost_ToArms", "Portraits/Mt Bloom/Tai Ming/hikarughost_toarms");
            // Sixteen moods in families: plain Neutral, Sur-prefixed, Reform-prefixed and Ghost_.
            // Some Ghost_ moods load files named after a Reform file with a _ghost suffix, but
            // they are separate assets behind separate keys.
            LoadPortrait("Bran", "Neutral", "Portraits/Mt Bloom/Tai Ming/brandyman");
            LoadPortrait("Bran", "Sur", "Portraits/Mt Bloom/Tai Ming/brandyman_sur");
            LoadPortrait("Bran", "SurAnnoyed", "Portraits/Mt Bloom/Tai Ming/brandyman_surannoy");
            LoadPortrait("Bran", "SurHehe", "Portraits/Mt Bloom/Tai Ming/brandyman_surhee");
            LoadPortrait("Bran", "SurHuehue", "Portraits/Mt Bloom/Tai Ming/brandyman_surheuahu");
            LoadPortrait("Bran", "SurSleeping", "Portraits/Mt Bloom/Tai Ming/brandyman_sursleeping");
            LoadPortrait("Bran", "SurWhoa", "Portraits/Mt Bloom/Tai Ming/brandyman_surwoah");
            LoadPortrait("Bran", "ReformGiggle", "Portraits/Mt Bloom/Tai Ming/brandyman_reformgiggle");
            LoadPortrait("Bran", "ReformIMust", "Portraits/Mt Bloom/Tai Ming/brandyman_reformimust");
            LoadPortrait("Bran", "ReformIntenseHappy", "Portraits/Mt Bloom/Tai Ming/brandyman_reformintensehappy");
            LoadPortrait("Bran", "ReformSob", "Portraits/Mt Bloom/Tai Ming/brandyman_reformsob");
            LoadPortrait("Bran", "ReformTooGood", "Portraits/Mt Bloom/Tai Ming/brandyman_reformtoogood");
            LoadPortrait("Bran", "Ghost_Neutral", "Portraits/Mt Bloom/Tai Ming/brandyman_ghost");
            LoadPortrait("Bran", "Ghost_Happy", "Portraits/Mt Bloom/Tai Ming/brandyman_reformintensehappy_ghost");
            LoadPortrait("Bran", "Ghost_Delirious", "Portraits/Mt Bloom/Tai Ming/brandyman_reformimust_ghost");
            LoadPortrait("Bran", "Ghost_Dzogchen", "Portraits/Mt Bloom/Tai Ming/brandyman_reformsob_ghost");

            // Three moods, with Ghost_Crying loading a ghost file distinct from the living Crying
            // file.
            LoadPortrait("Miki", "Neutral", "Portraits/Mt Bloom/Tai Ming/child");
            LoadPortrait("Miki", "Crying", "Portraits/Mt Bloom/Tai Ming/child_crying");
            LoadPortrait("Miki", "Ghost_Crying", "Portraits/Mt Bloom/Tai Ming/childghost_crying");

            // Four moods. Ghost_Yell is the only ghost mood and has no living Yell counterpart.
            LoadPortrait("Saya", "Neutral", "Portraits/Mt Bloom/Tai Ming/collector");
            LoadPortrait("Saya", "Smile", "Portraits/Mt Bloom/Tai Ming/collector_smile");
            LoadPortrait("Saya", "Sad", "Portraits/Mt Bloom/Tai Ming/collector_sad");
            LoadPortrait("Saya", "Ghost_Yell", "Portraits/Mt Bloom/Tai Ming/collectorghost_yell");

            LoadPortrait("Shin", "Neutral", "Portraits/Mt Bloom/Tai Ming/collector2");
            LoadPortrait("Shin", "Serious", "Portraits/Mt Bloom/Tai Ming/collector2_srs");
            LoadPortrait("Shin", "Serious2", "Portraits/Mt Bloom/Tai Ming/collector2_srs2");
            // Here Neutral points at the _eyesopen file while Wink points at the unsuffixed one;
            // once again the key decides which file dialogue gets.
            LoadPortrait("Krono", "Neutral", "Portraits/Mt Bloom/Tai Ming/collector3_eyesopen");
            LoadPortrait("Krono", "Wink", "Portraits/Mt Bloom/Tai Ming/collector3");
            LoadPortrait("Krono", "EyesClosed", "Portraits/Mt Bloom/Tai Ming/collector3_eyesclosed");
            LoadPortrait("Krono", "Gasp", "Portraits/Mt Bloom/Tai Ming/collector3_gasp");
            LoadPortrait("Krono", "Ghost_Srs", "Portraits/Mt Bloom/Tai Ming/collector3ghost_eyesopen_srs");

            //EMBASSY CREW
            LoadPortrait("Kailan", "Neutral", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Engineer");
            // Kailan mixes folders: two living moods from the Tai Ming folder and three ghost
            // moods from the GhostShip folder, all loaded together under one key.
            LoadPortrait("Kailan", "Smile", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Engineer_smile");
            LoadPortrait("Kailan", "Ghost", "Portraits/GhostShip/ghostship_engineer");
            LoadPortrait("Kailan", "Ghost_Confused", "Portraits/GhostShip/ghostship_engineer_sour");
            LoadPortrait("Kailan", "Ghost_Whoa", "Portraits/GhostShip/ghostship_engineer_surprised2");
            // Sixteen moods: seven living and nine Ghost_ variants. The ghost family has Sad,
            // Surprised and Srs2, which the living family lacks, so the two sets do not match one
            // to one.
            LoadPortrait("Tannie", "Neutral", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee");
            LoadPortrait("Tannie", "Smug", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_smug");
            LoadPortrait("Tannie", "Excited", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_xcite");
            LoadPortrait("Tannie", "EyesClosed", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_wartimes");
            LoadPortrait("Tannie", "Srs", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_srs");
            LoadPortrait("Tannie", "Angry", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_thisiswhy2");
            LoadPortrait("Tannie", "Happy", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_ticket");
            LoadPortrait("Tannie", "Ghost_Neutral", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_ghost");
            LoadPortrait("Tannie", "Ghost_Sad", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_sad_ghost");
            LoadPortrait("Tannie", "Ghost_Surprised", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_surprised_ghost");
            LoadPortrait("Tannie", "Ghost_Srs", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_srs_ghost");
            LoadPortrait("Tannie", "Ghost_Srs2", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_srs2_ghost");
            LoadPortrait("Tannie", "Ghost_Angry", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_thisiswhy2_ghost");
            LoadPortrait("Tannie", "Ghost_Happy", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_ticket_ghost");
            LoadPortrait("Tannie", "Ghost_Excited", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_excited_ghost");
            LoadPortrait("Tannie", "Ghost_Smug", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Tonee_smug_ghost");
            // Five moods. Oops loads a numbered file, but the key itself carries no number.
            LoadPortrait("Monyplix", "Neutral", "Portraits/Mt Bloom/Tai Ming/greed");
            LoadPortrait("Monyplix", "Happy", "Portraits/Mt Bloom/Tai Ming/greed_happy");
            LoadPortrait("Monyplix", "Laugh", "Portraits/Mt Bloom/Tai Ming/greed_laugh");
            LoadPortrait("Monyplix", "Serious", "Portraits/Mt Bloom/Tai Ming/greed_srs");
            LoadPortrait("Monyplix", "Oops", "Portraits/Mt Bloom/Tai Ming/greed_oops02");
            LoadPortrait("Ronin", "Neutral", "Portraits/Mt Bloom/Tai Ming/hatman");
            LoadPortrait("Igor", "Neutral", "Portraits/Mt Bloom/Tai Ming/igor");
            LoadPortrait("Igor", "Sad", "Portraits/Mt Bloom/Tai Ming/igor_duhh");
            LoadPortrait("Rikku", "Neutral", "Portraits/Mt Bloom/Tai Ming/mountaingirl_young");
            LoadPortrait("Maya", "Neutral", "Portraits/Mt Bloom/Tai Ming/mountaingirl");
            LoadPortrait("Nana", "Neutral", "Portraits/Mt Bloom/Tai Ming/mountainlady");
            LoadPortrait("Nana", "Sour", "Portraits/Mt Bloom/Tai Ming/mountainlady_sour");
            LoadPortrait("Tonique", "Neutral", "Portraits/Mt Bloom/Tai Ming/potionsalesman");
            // Four moods. Ghost_Srs loads a ghost file, while the living family has no Srs key.
            LoadPortrait("Shinsai", "Neutral", "Portraits/Mt Bloom/Tai Ming/priest_master");
            LoadPortrait("Shinsai", "Hmm", "Portraits/Mt Bloom/Tai Ming/priest_master_hmm");
            LoadPortrait("Shinsai", "Yell", "Portraits/Mt Bloom/Tai Ming/priest_master_utrop");
            LoadPortrait("Shinsai", "Ghost_Srs", "Portraits/Mt Bloom/Tai Ming/priest_masterghost_utrop");
            LoadPortrait("Feith", "Neutral", "Portraits/Mt Bloom/Tai Ming/priest01");

            // Five moods for the quest master of this region. It is a separate key from Quinton
            // earlier, so the two share no entries.
            LoadPortrait("Kinton", "Neutral", "Portraits/Mt Bloom/Tai Ming/QuestMaster");
            LoadPortrait("Kinton", "Ohno", "Portraits/Mt Bloom/Tai Ming/QuestMaster_ohno");
            LoadPortrait("Kinton", "Serious", "Portraits/Mt Bloom/Tai Ming/QuestMaster_srs");
            LoadPortrait("Kinton", "Wow", "Portraits/Mt Bloom/Tai Ming/QuestMaster_wow");
            LoadPortrait("Kinton", "Flustered", "Portraits/Mt Bloom/Tai Ming/QuestMaster_wutcanido");

            // Nine moods under a key containing a space. The file prefix is unrelated to the key,
            // which has no bearing on the lookup.
            LoadPortrait("Papa Guard", "Neutral", "Portraits/Mt Bloom/Tai Ming/scientist_dad");
            LoadPortrait("Papa Guard", "Laugh", "Portraits/Mt Bloom/Tai Ming/scientist_dad_laugh");
            LoadPortrait("Papa Guard", "Ngh", "Portraits/Mt Bloom/Tai Ming/scientist_dad_ngh");
            LoadPortrait("Papa Guard", "Sad", "Portraits/Mt Bloom/Tai Ming/scientist_dad_sad");
            LoadPortrait("Papa Guard", "Shock", "Portraits/Mt Bloom/Tai Ming/scientist_dad_shock");
            LoadPortrait("Papa Guard", "Shout", "Portraits/Mt Bloom/Tai Ming/scientist_dad_shout");
            LoadPortrait("Papa Guard", "Sigh", "Portraits/Mt Bloom/Tai Ming/scientist_dad_sigh");
            LoadPortrait("Papa Guard", "Serious", "Portraits/Mt Bloom/Tai Ming/scientist_dad_srs");
            LoadPortrait("Papa Guard", "Why", "Portraits/Mt Bloom/Tai Ming/scientist_dad_why");

            // Four moods. This key is separate from Belmont earlier, so the two load different
            // files and share no map.
            LoadPortrait("Montbel", "Neutral", "Portraits/Mt Bloom/Tai Ming/belmont2");
            LoadPortrait("Montbel", "Hmm", "Portraits/Mt Bloom/Tai Ming/belmont2_hmm");
            LoadPortrait("Montbel", "Serious", "Portraits/Mt Bloom/Tai Ming/belmont2_srs");
            LoadPortrait("Montbel", "Surprised", "Portraits/Mt Bloom/Tai Ming/belmont2_surprise");

            LoadPortrait("Min", "Neutral", "Portraits/Mt Bloom/Tai Ming/hatsalesman");
            LoadPortrait("Jin", "Neutral", "Portraits/Mt Bloom/Tai Ming/accessory");
            LoadPortrait("Jin", "Annoyed", "Portraits/Mt Bloom/Tai Ming/accessory_annoy");

            // No Neutral key: the base pair is NeutralA and NeutralB, with NobleA and NobleB as a
            // second pair.
            LoadPortrait("Nolea", "NeutralA", "Portraits/Mt Bloom/Tai Ming/noleaA");
            LoadPortrait("Nolea", "NeutralB", "Portraits/Mt Bloom/Tai Ming/noleaB");
            LoadPortrait("Nolea", "NobleA", "Portraits/Mt Bloom/Tai Ming/nolea02A");
            LoadPortrait("Nolea", "NobleB", "Portraits/Mt Bloom/Tai Ming/nolea02B");

            // Four moods from the Tai Ming folder plus a Ghost mood from the GhostShip folder, the
            // same folder split as Kailan above.
            LoadPortrait("Professor Pine", "Neutral", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Pine");
            LoadPortrait("Professor Pine", "EyesClosed", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Pine_dotdot");
            LoadPortrait("Professor Pine", "Thinking", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Pine_hm");
            LoadPortrait("Professor Pine", "Smile", "Portraits/Mt Bloom/Tai Ming/FlyingFortress_Pine_smile");
            LoadPortrait("Professor Pine", "Ghost", "Portraits/GhostShip/ghostship_pine");

            // Three merchant keys. Escro has Annoyed and Angry moods, while the others have only
            // Neutral.
            LoadPortrait("Brashen", "Neutral", "Portraits/Mt Bloom/Tai Ming/merchantisle01");

            LoadPortrait("Laita", "Neutral", "Portraits/Mt Bloom/Tai Ming/merchantisle02");

            LoadPortrait("Escro", "Neutral", "Portraits/Mt Bloom/Tai Ming/merchantisle03");
            LoadPortrait("Escro", "Annoyed", "Portraits/Mt Bloom/Tai Ming/merchantisle03b");
            LoadPortrait("Escro", "Angry", "Portraits/Mt Bloom/Tai Ming/merchantisle03c");

            // All but Bugr reuse caveling art registered earlier for other characters, and Kled
            // and Hamrix point at the very same file. The content manager caches by asset name, so
            // all keys sharing a path receive one Texture2D instance once loaded through the same
            // manager.
            LoadPortrait("Bugr", "Neutral", "Portraits/Mt Bloom/Tai Ming/cavling_blue");
            LoadPortrait("Hurdr", "Neutral", "Portraits/Mt Bloom/cavling_spadex");
            LoadPortrait("Gukk", "Neutral", "Portraits/Mt Bloom/caveling_hagglox");
            LoadPortrait("Kled", "Neutral", "Portraits/Mt Bloom/caveling_jax");
            LoadPortrait("Hamrix", "Neutral", "Portraits/Mt Bloom/caveling_jax");

            // Two single-mood keys from the Tai Ming folder, including the crown as a character of
            // its own.
            LoadPortrait("Archie", "Neutral", "Portraits/Mt Bloom/Tai Ming/adventurer");
            LoadPortrait("TheCrown", "Neutral", "Portraits/Mt Bloom/Tai Ming/crown");

            // LittleJohn comes from the Fields folder, while Pott's five moods come from the
            // Randoms alchemist files. Pott is a different key from Remedi, whose files share that
            // prefix.
            LoadPortrait("LittleJohn", "Neutral", "Portraits/Fields/littlejohnB");
            LoadPortrait("Pott", "Neutral", "Portraits/Evergrind City/Randoms/alchemist_nephew");
            LoadPortrait("Pott", "Happy", "Portraits/Evergrind City/Randoms/alchemist_nephewhappy");
            LoadPortrait("Pott", "Worry", "Portraits/Evergrind City/Randoms/alchemist_nephewworry");
            LoadPortrait("Pott", "Serious", "Portraits/Evergrind City/Randoms/alchemist_nephewsrs");
            LoadPortrait("Pott", "Shock", "Portraits/Evergrind City/Randoms/alchemist_nephewchock");
            // The second pair of moods adds a Stamps_ prefix to the first pair's keys, giving four
            // moods in two families.
            LoadPortrait("Trunk", "Neutral", "Portraits/Roguelike/Trunk/trunk");
            LoadPortrait("Trunk", "Shocked", "Portraits/Roguelike/Trunk/trunkeyes");
            LoadPortrait("Trunk", "Stamps_Neutral", "Portraits/Roguelike/Trunk/trunk_stamps");
            LoadPortrait("Trunk", "Stamps_Shocked", "Portraits/Roguelike/Trunk/trunkeyes_stamps");
            
            //New roguelkie portraits
            LoadPortrait("Richie", "Neutral", "Portraits/Roguelike/mayor_rich");
            // These keys reuse the mayor files from Roger Lyke above, plus two new ones for
            // Poorie's Rich and RichSad. Poorie's Rich therefore points at a different file from
            // Roger Lyke's Rich, even though the key is spelled the same.
            LoadPortrait("Poorie", "Neutral", "Portraits/Roguelike/mayor_poor");
            LoadPortrait("Poorie", "Rich", "Portraits/Roguelike/mayor_rich2b");
            LoadPortrait("Poorie", "RichSad", "Portraits/Roguelike/mayor_rich2b_sad");
            LoadPortrait("Middley", "Neutral", "Portraits/Roguelike/mayor_medium");

            // Two moods from the Fields folder.
            LoadPortrait("Weiv", "Neutral", "Portraits/Fields/farmer_bun");
            LoadPortrait("Weiv", "Serious", "Portraits/Fields/farmer_bun_serious");

            // A separate key from "Shady Merchant" earlier, even though the names differ by only
            // one word.
            LoadPortrait("Shadier Merchant", "Neutral", "Portraits/Evergrind City/Randoms/merchant_shadier");


            //Snowland and Volcano
            LoadPortrait("Biline", "Worried1", "Portraits/Snowland/fae_springblind");

            //Pyramid
            LoadPortrait("Fidget", "Neutral", "Portraits/Desert/archeaologist01brush");
            LoadPortrait("Dee", "Neutral", "Portraits/Desert/archeaologist02think");
            LoadPortrait("Finder", "Neutral", "Portraits/Desert/archeaologist03map");
            LoadPortrait("Marion", "Neutral", "Portraits/Desert/archeaologist04");
            // Seven moods. Happy and Happy2 load different files, as numbered moods do throughout.
            LoadPortrait("Penn Wryte", "Neutral", "Portraits/Desert/author");
            LoadPortrait("Penn Wryte", "Happy", "Portraits/Desert/author_happy");
            LoadPortrait("Penn Wryte", "Happy2", "Portraits/Desert/author_happy02");
            LoadPortrait("Penn Wryte", "Wistful", "Portraits/Desert/author_whistful");
            LoadPortrait("Penn Wryte", "Sad", "Portraits/Desert/author_sad");
            LoadPortrait("Penn Wryte", "Hm", "Portraits/Desert/author_hm");
            LoadPortrait("Penn Wryte", "Wink", "Portraits/Desert/author_wink01");
            // A long run of Desert characters, mostly with a single Neutral each. Each one makes
            // its own inner map with one entry.
            LoadPortrait("Mary", "Neutral", "Portraits/Desert/beachgirl");
            LoadPortrait("Violet", "Neutral", "Portraits/Desert/beachlady");
            LoadPortrait("SinbadJr", "Neutral", "Portraits/Desert/boy01");
            LoadPortrait("Heero", "Neutral", "Portraits/Desert/boy02_default");
            LoadPortrait("Heero", "Sad", "Portraits/Desert/boy02");
            LoadPortrait("Alucard", "Neutral", "Portraits/Desert/dude01");
            LoadPortrait("Anda", "Neutral", "Portraits/Desert/dude02");
            LoadPortrait("Melito", "Neutral", "Portraits/Desert/fae01");
            LoadPortrait("Walova", "Neutral", "Portraits/Desert/fae02");
            LoadPortrait("Swirl", "Neutral", "Portraits/Desert/farmer_dad");
            LoadPortrait("Hank", "Neutral", "Portraits/Desert/farmer_grandpa");
            LoadPortrait("Carotte", "Neutral", "Portraits/Desert/farmer_mom");
            // Four moods. Silhouette and the two Laugh variants each load their own suffixed file.
            LoadPortrait("Farmamera", "Neutral", "Portraits/Desert/farmer_uncle");
            LoadPortrait("Farmamera", "Silhouette", "Portraits/Desert/farmer_uncle_s");
            LoadPortrait("Farmamera", "Laugh", "Portraits/Desert/farmer_uncleB");
            LoadPortrait("Farmamera", "LaughNoTeeth", "Portraits/Desert/farmer_uncleC");
            LoadPortrait("Sven Deuce", "Neutral", "Portraits/Desert/gangster");
            LoadPortrait("Maria", "Neutral", "Portraits/Desert/girl01");
            LoadPortrait("Helmut", "Neutral", "Portraits/Desert/helmut");
            LoadPortrait("Dairy", "Neutral", "Portraits/Desert/icecream_dairy");
            LoadPortrait("Milk", "Neutral", "Portraits/Desert/icecream_milk");
            LoadPortrait("Jarjar", "Neutral", "Portraits/Desert/jarjar");
            LoadPortrait("Topaz", "Neutral", "Portraits/Desert/jeweler");
            // This key shares its path with Meir's Neutral further down, so both keys end up with
            // the same cached texture for that mood.
            LoadPortrait("Mrs. Meyer", "Neutral", "Portraits/Desert/ladymayor");
            LoadPortrait("Mandrake", "Neutral", "Portraits/Desert/mandrake");
            LoadPortrait("Althea", "Neutral", "Portraits/Desert/merchant01");
            LoadPortrait("Wishi", "Neutral", "Portraits/Desert/merchantislecoin");
            LoadPortrait("Sue", "Neutral", "Portraits/Desert/portgirl");
            LoadPortrait("Quemi", "Neutral", "Portraits/Desert/potion");
            LoadPortrait("John", "Neutral", "Portraits/Desert/pupil");
            LoadPortrait("Riley", "Neutral", "Portraits/Desert/riley");
            LoadPortrait("Keel", "Neutral", "Portraits/Desert/sailor01");
            LoadPortrait("Sayl", "Neutral", "Portraits/Desert/sailor02");
            LoadPortrait("Roppe", "Neutral", "Portraits/Desert/sailor03");
            // Seven moods, all from one sailor file series. Heeh and Heh are different keys that
            // load different files.
            LoadPortrait("Knot", "Neutral", "Portraits/Desert/sailor04a");
            LoadPortrait("Knot", "Sad", "Portraits/Desert/sailor04a_sad");
            LoadPortrait("Knot", "Heeh", "Portraits/Desert/sailor04a_heeh");
            LoadPortrait("Knot", "Ohno", "Portraits/Desert/sailor04a_ohno");
            LoadPortrait("Knot", "Srs", "Portraits/Desert/sailor04a_srs");
            LoadPortrait("Knot", "Heh", "Portraits/Desert/sailor04a_heh");
            LoadPortrait("Knot", "Meh", "Portraits/Desert/sailor04a_meh");
            LoadPortrait("Pecs", "Neutral", "Portraits/Desert/saloon_armwrestler01");
            LoadPortrait("Lats", "Neutral", "Portraits/Desert/saloon_armwrestler02");
            LoadPortrait("Bart", "Neutral", "Portraits/Desert/saloon_bartender");
            LoadPortrait("Strait", "Neutral", "Portraits/Desert/saloon_cardplayermerchant");
            // Happy1 and Happy2 are numbered from 1, while other characters number from 2 after an
            // unnumbered base. Callers need the exact form for each character.
            LoadPortrait("Bummir", "Neutral", "Portraits/Desert/saloon_feelsbadman");
            LoadPortrait("Bummir", "Sigh", "Portraits/Desert/saloon_feelsbadmansigh");
            LoadPortrait("Bummir", "Huh", "Portraits/Desert/saloon_feelsbadmansrs");
            LoadPortrait("Bummir", "Happy1", "Portraits/Desert/saloon_feelsbadmanheee");
            LoadPortrait("Bummir", "Happy2", "Portraits/Desert/saloon_feelsbadmanhappy");
            LoadPortrait("Oktaf Kord", "Neutral", "Portraits/Desert/saloon_piano");
            LoadPortrait("Shark", "Neutral", "Portraits/Desert/saloon_pirate");
            LoadPortrait("Blokke", "Neutral", "Portraits/Desert/shield");
            LoadPortrait("Chili", "Neutral", "Portraits/Desert/sleepy");
            LoadPortrait("Trinket", "Neutral", "Portraits/Desert/souvenir");
            LoadPortrait("Burnes", "Neutral", "Portraits/Desert/sunburn");
            LoadPortrait("Jimmy", "Neutral", "Portraits/Desert/sunscreen");
            LoadPortrait("Catja", "Neutral", "Portraits/Desert/tourist01");
            LoadPortrait("Lody", "Neutral", "Portraits/Desert/tourist02");
            LoadPortrait("Ferie", "Neutral", "Portraits/Desert/tshirt");
            LoadPortrait("Herman", "Neutral", "Portraits/Desert/vacationer");
            LoadPortrait("Walker", "Neutral", "Portraits/Desert/walker");
            LoadPortrait("Sandie", "Neutral", "Portraits/Desert/woman01");
            LoadPortrait("Pebble", "Neutral", "Portraits/Desert/minergirl");
            LoadPortrait("Big Brutus", "Neutral", "Portraits/Desert/minerguy");

            // Two collector keys, each with Neutral only.
            LoadPortrait("Dr. Spengler", "Neutral", "Portraits/Evergrind City/Collectors/scientist5");

            LoadPortrait("Tyra", "Neutral", "Portraits/Evergrind City/Collectors/tyra");

            // Three single-mood Desert keys, each its own character.
            LoadPortrait("Sprout", "Neutral", "Portraits/Desert/farmer_kid");
            LoadPortrait("Rug", "Neutral", "Portraits/Desert/carpet");
            LoadPortrait("Pommel", "Neutral", "Portraits/Desert/sword");

            LoadPortrait("Howard", "Neutral", "Portraits/Desert/archeaologist05howard");
            LoadPortrait("Gamblix", "Neutral", "Portraits/Desert/saloon_cavling");
            LoadPortrait("Big Mama", "Neutral", "Portraits/Desert/bigmama");
            // Neutral repeats the path of Mrs. Meyer above. The other three moods are unique to
            // this key.
            LoadPortrait("Meir", "Neutral", "Portraits/Desert/ladymayor");
            LoadPortrait("Meir", "Angry", "Portraits/Desert/ladymayor_sur");
            LoadPortrait("Meir", "Uppgiven", "Portraits/Desert/ladymayor_uppgiven");
            LoadPortrait("Meir", "Blundar", "Portraits/Desert/ladymayor_blunda");
            LoadPortrait("Mother Souperia", "Neutral", "Portraits/Desert/priest");

            LoadPortrait("Aco", "Neutral", "Portraits/Desert/priest_acolyte");
            // Neutral maps to the _default file and Sleeping to the unsuffixed file; six moods in
            // all.
            LoadPortrait("Mallet", "Neutral", "Portraits/Desert/carpenter_default");
            LoadPortrait("Mallet", "Heh2", "Portraits/Desert/carpenter_heh2");
            LoadPortrait("Mallet", "Heh", "Portraits/Desert/carpenter_heh");
            LoadPortrait("Mallet", "Sleep2", "Portraits/Desert/carpenter_sleep2");
            LoadPortrait("Mallet", "Sour", "Portraits/Desert/carpenter_sour");
            LoadPortrait("Mallet", "Sleeping", "Portraits/Desert/carpenter");

            LoadPortrait("Kule", "Neutral", "Portraits/Desert/sailor05");


            // The first of three groups for this key. These six unsuffixed moods are joined by
            // White and Dark groups near the end of Init, all in one map that reaches eighteen
            // entries.
            LoadPortrait("YoungCharlotte", "Default", "Portraits/Dad/Charlotte/Young/charlotte_youngB");
            LoadPortrait("YoungCharlotte", "Laugh", "Portraits/Dad/Charlotte/Young/charlotte_youngB_laugh");
            LoadPortrait("YoungCharlotte", "Mad", "Portraits/Dad/Charlotte/Young/charlotte_youngB_mad");
            LoadPortrait("YoungCharlotte", "Serious", "Portraits/Dad/Charlotte/Young/charlotte_youngB_serious");
            LoadPortrait("YoungCharlotte", "Smile", "Portraits/Dad/Charlotte/Young/charlotte_youngB_smile");
            LoadPortrait("YoungCharlotte", "Surprised", "Portraits/Dad/Charlotte/Young/charlotte_youngB_surprised");


            // A third Dad-related key with seven moods. Its map is separate from both Dad and
            // YoungDad.
            LoadPortrait("YoungerDad", "Neutral", "Portraits/Dad/Younger/default");
            LoadPortrait("YoungerDad", "Eh", "Portraits/Dad/Younger/eh");
            LoadPortrait("YoungerDad", "Happy", "Portraits/Dad/Younger/happy");
            LoadPortrait("YoungerDad", "Laugh", "Portraits/Dad/Younger/laugh");
            LoadPortrait("YoungerDad", "Ouch01", "Portraits/Dad/Younger/ouch01");
            LoadPortrait("YoungerDad", "Ouch02", "Portraits/Dad/Younger/ouch02");
            LoadPortrait("YoungerDad", "What", "Portraits/Dad/Younger/what");

            // Only Young_ moods exist for this key, so Young_Default is its base. There is no
            // plain Default or Neutral.
            LoadPortrait("Ivy", "Young_Default", "Portraits/Evergrind City/Collectors/master_young");
            LoadPortrait("Ivy", "Young_Happy", "Portraits/Evergrind City/Collectors/master_young_happy");
            LoadPortrait("Ivy", "Young_Upset", "Portraits/Evergrind City/Collectors/master_young_upset");

            // Separate from the Mandrake key registered earlier. The _Young suffix is part of the
            // character name here, not the mood.
            LoadPortrait("Mandrake_Young", "Default", "Portraits/Desert/mandrake_young");
            LoadPortrait("Mandrake_Young", "Sur", "Portraits/Desert/mandrake_young_surare");
            LoadPortrait("Mandrake_Young", "Ow", "Portraits/Desert/mandrake_young_ow");

            // Two single-mood keys using Default as their base mood.
            LoadPortrait("Cavagurl", "Default", "Portraits/Desert/covahgurl");
            LoadPortrait("Postaboi", "Default", "Portraits/Desert/postahboi");

            // Two moods with Default as the base and Smile as the only variant.
            LoadPortrait("Teli", "Default", "Portraits/Desert/merchantwoman");
            LoadPortrait("Teli", "Smile", "Portraits/Desert/merchantwoman_smile");


            //Pirate Ship
            LoadPortrait("CaptainBones", "Neutral", "Portraits/GhostShip/ghostship_captain");
            // HeadOnly is a mood of this key, and Brule below has its own HeadOnly too. A mood
            // string can repeat across characters because each character has its own inner map.
            LoadPortrait("CaptainBones", "Angry", "Portraits/GhostShip/ghostship_captain_angry");
            LoadPortrait("CaptainBones", "Angrier", "Portraits/GhostShip/ghostship_captain_angrier");
            LoadPortrait("CaptainBones", "HeadOnly", "Portraits/GhostShip/ghostship_captain_head");

            // Brule's moods are spread over several lines of this block, interleaved with other
            // characters. They merge into one map because LoadPortrait groups by character name,
            // not by position.
            LoadPortrait("Mixe", "Neutral", "Portraits/GhostShip/ghosthip_bartender");
            LoadPortrait("Mixe", "Happy", "Portraits/GhostShip/ghosthip_bartender_happy");
            LoadPortrait("Brule", "Neutral", "Portraits/GhostShip/ghosthip_chefnohead");
            LoadPortrait("Ingrid", "Neutral", "Portraits/GhostShip/ghosthip_oldlady");
            LoadPortrait("Kiy", "Neutral", "Portraits/GhostShip/ghosthip_pianist");
            LoadPortrait("Shaik", "Neutral", "Portraits/GhostShip/ghosthip_bartenderhelper");
            LoadPortrait("Mac", "Neutral", "Portraits/GhostShip/ghosthip_bouncerB");
            LoadPortrait("Mac", "NoShirt", "Portraits/GhostShip/ghosthip_bouncerA");
            LoadPortrait("Brule", "Neutral", "Portraits/GhostShip/ghosthip_chefnohead");
            LoadPortrait("Brule", "TomatoHead", "Portraits/GhostShip/ghosthip_cheftomatohead");
            LoadPortrait("Brule", "HeadOnly", "Portraits/GhostShip/ghostship_chefhead");
            // These two Brule moods load files from the Ribb series, the same prefix as the Ribb
            // key registered further down. The files are different, so no texture is shared.
            LoadPortrait("Brule", "OnRibbNeutral", "Portraits/GhostShip/ribb_head");
            LoadPortrait("Brule", "OnRibbHappy", "Portraits/GhostShip/ribb_headfeelgood");
            LoadPortrait("Tnahcrem", "Neutral", "Portraits/GhostShip/ghostship_shopkeep");
            // Pia's Neutral uses the same file as Ingrid's Neutral above, so the two keys share
            // one cached texture.
            LoadPortrait("Pia", "Neutral", "Portraits/GhostShip/ghosthip_oldlady");
            LoadPortrait("Pia", "Happy", "Portraits/GhostShip/ghosthip_oldlady_happy");
            LoadPortrait("Pia", "Surprised", "Portraits/GhostShip/ghosthip_oldlady_surprised");
            LoadPortrait("Per", "Neutral", "Portraits/GhostShip/ghosthip_oldman");
            LoadPortrait("GoSuTo", "Neutral", "Portraits/GhostShip/ghosthip_fae");
            LoadPortrait("Wove", "Neutral", "Portraits/GhostShip/ghostship_seamstress");
            LoadPortrait("Dr. Boris", "Neutral", "Portraits/GhostShip/drboris");
            LoadPortrait("Ana Bigair", "Neutral", "Portraits/GhostShip/ghostship_singer");

            // Neutral points at the _happy file and Sad at the unsuffixed one, while HappyA and
            // HappyB load further variants.
            LoadPortrait("Mirar", "Neutral", "Portraits/Evergrind City/Randoms/mirror_happy");
            LoadPortrait("Mirar", "Sad", "Portraits/Evergrind City/Randoms/mirror");
            LoadPortrait("Mirar", "Annoyed", "Portraits/Evergrind City/Randoms/mirror_sour");
            LoadPortrait("Mirar", "HappyA", "Portraits/Evergrind City/Randoms/mirror_happyB");
            LoadPortrait("Mirar", "HappyB", "Portraits/Evergrind City/Randoms/mirror_happy2B");
            LoadPortrait("Ribb", "Neutral", "Portraits/GhostShip/ribb");

            // Two single-mood keys from different folders, each loaded independently.
            LoadPortrait("Brand", "Neutral", "Portraits/Enemies/brand");

            LoadPortrait("Ruinne", "Neutral", "Portraits/Fields/archeaologistancientruins");

            // The question mark is part of the key, so this is distinct from "Dad". Its only mood
            // loads the same file as Dad's Neutral, so the two keys share that texture.
            LoadPortrait("Dad?", "Neutral", "Portraits/Dad/default");

            // Eleven moods, with Neutral and Neutral2 as separate base entries.
            LoadPortrait("Traveller", "Neutral", "Portraits/Roguelike/pincollector");
            LoadPortrait("Traveller", "Neutral2", "Portraits/Roguelike/pincollector_default2");
            LoadPortrait("Traveller", "Eh", "Portraits/Roguelike/pincollector_eh");
            LoadPortrait("Traveller", "Happier", "Portraits/Roguelike/pincollector_happier");
            LoadPortrait("Traveller", "Happiest", "Portraits/Roguelike/pincollector_happiest");
            LoadPortrait("Traveller", "Heh", "Portraits/Roguelike/pincollector_heh");
            LoadPortrait("Traveller", "Hehe", "Portraits/Roguelike/pincollector_hehe");
            LoadPortrait("Traveller", "Hmm", "Portraits/Roguelike/pincollector_hmmm");
            LoadPortrait("Traveller", "Oh", "Portraits/Roguelike/pincollector_oh");
            LoadPortrait("Traveller", "Ouch", "Portraits/Roguelike/pincollector_ouch");
            LoadPortrait("Traveller", "Surprise", "Portraits/Roguelike/pincollector_surprise");

            // Single-mood Fields characters, each with Neutral only.
            LoadPortrait("Mladimir", "Neutral", "Portraits/Fields/mansion_marinodad");
            LoadPortrait("Goblit", "Neutral", "Portraits/Fields/mansion_goblet");
            LoadPortrait("Mamarino", "Neutral", "Portraits/Fields/mansion_mamarino");
            LoadPortrait("Alfred", "Neutral", "Portraits/Fields/mansion_alfred");
            LoadPortrait("Mimi", "Neutral", "Portraits/Fields/mansion_maid01");
            LoadPortrait("Bibi", "Neutral", "Portraits/Fields/mansion_maid02");
            LoadPortrait("Vivi", "Neutral", "Portraits/Fields/mansion_maid03");
            LoadPortrait("Kitchy", "Neutral", "Portraits/Fields/mansion_kitchy");
            LoadPortrait("Leaf", "Neutral", "Portraits/Fields/Sprout");

            LoadPortrait("Bark", "Neutral", "Portraits/Fields/MrEnt");

            LoadPortrait("Miss Biz", "Neutral", "Portraits/Evergrind City/Randoms/prlady");

            // Six moods. Serious and Serious2 are distinct keys with distinct files.
            LoadPortrait("James Fawke", "Neutral", "Portraits/Evergrind City/Collectors/james");
            LoadPortrait("James Fawke", "Smile", "Portraits/Evergrind City/Collectors/james_smil");
            LoadPortrait("James Fawke", "Happy", "Portraits/Evergrind City/Collectors/james_happy2");
            LoadPortrait("James Fawke", "Sad", "Portraits/Evergrind City/Collectors/james_sad");
            LoadPortrait("James Fawke", "Serious", "Portraits/Evergrind City/Collectors/james_serious");
            LoadPortrait("James Fawke", "Serious2", "Portraits/Evergrind City/Collectors/james_serious2");

            LoadPortrait("Spierre", "Neutral", "Portraits/Evergrind City/Collectors/spierre");
            LoadPortrait("Spierre", "Sad", "Portraits/Evergrind City/Collectors/spierre_sad");

            // Three related keys from the Collectors folder, with three or four moods each.
            LoadPortrait("Fanny", "Neutral", "Portraits/Evergrind City/Collectors/jamesfan01");
            LoadPortrait("Fanny", "Serious", "Portraits/Evergrind City/Collectors/jamesfan01serious");
            LoadPortrait("Fanny", "Happy", "Portraits/Evergrind City/Collectors/jamesfan01blundandeglad");
            LoadPortrait("Fanny", "Happy2", "Portraits/Evergrind City/Collectors/jamesfan01happy");

            LoadPortrait("Fanders", "Neutral", "Portraits/Evergrind City/Collectors/jamesfan02");
            LoadPortrait("Fanders", "Happier", "Portraits/Evergrind City/Collectors/jamesfan02happier");
            LoadPortrait("Fanders", "Worried", "Portraits/Evergrind City/Collectors/jamesfan02worried");

            LoadPortrait("Fanita", "Neutral", "Portraits/Evergrind City/Collectors/jamesfan03normal");
            LoadPortrait("Fanita", "Happy", "Portraits/Evergrind City/Collectors/jamesfan03");
            LoadPortrait("Fanita", "Serious", "Portraits/Evergrind City/Collectors/jamesfan03serious");

            // Three single-mood keys from two folders.
            LoadPortrait("MamaGuard", "Neutral", "Portraits/Fields/Guardmom_hat");
            LoadPortrait("DeviousToaster", "Neutral", "Portraits/Fields/toaster");
            LoadPortrait("Anvyl", "Neutral", "Portraits/Evergrind City/Randoms/Anvil");


            //Halloween spirit bois
            LoadPortrait("Gnilaeh", "Neutral", "Portraits/Halloween/Gnilaeh");
            // No Neutral key: the three moods are named Orange, Purple and Green, so a caller must
            // name one of those to get a texture.
            LoadPortrait("Leafcifer", "Orange", "Portraits/Halloween/leafiferA");
            LoadPortrait("Leafcifer", "Purple", "Portraits/Halloween/leafiferB");
            LoadPortrait("Leafcifer", "Green", "Portraits/Halloween/leafiferC");
            LoadPortrait("Rubido", "Neutral", "Portraits/Snowland/fae_summerF2");
            LoadPortrait("Dabi", "Neutral", "Portraits/Snowland/dabi");

            // Seven moods in two families, unprefixed and WithHat. The WithHat family has no
            // Bothered, so that mood exists only in the version without the hat.
            LoadPortrait("Job", "Neutral", "Portraits/Desert/recruit");
            LoadPortrait("Job", "Happy", "Portraits/Desert/recruit_happy");
            LoadPortrait("Job", "Surprise", "Portraits/Desert/recruit_surprise");
            LoadPortrait("Job", "Bothered", "Portraits/Desert/recruit_bothered");
            LoadPortrait("Job", "WithHat", "Portraits/Desert/recruit_shroom");
            LoadPortrait("Job", "WithHat_Happy", "Portraits/Desert/recruit_shroom_happy");
            LoadPortrait("Job", "WithHat_Surprise", "Portraits/Desert/recruit_shroom_surprise");

            // Three moods, with Happy and Happier as separate keys and files.
            LoadPortrait("Shrum", "Neutral", "Portraits/Mt Bloom/Shroom");
            LoadPortrait("Shrum", "Happy", "Portraits/Mt Bloom/Shroom_happy");
            LoadPortrait("Shrum", "Happier", "Portraits/Mt Bloom/Shroom_happier");

            LoadPortrait("Lynn", "Neutral", "Portraits/Evergrind City/Randoms/balloons");

            LoadPortrait("Eazsun", "Neutral", "Portraits/Halloween/scary_human");
            LoadPortrait("Mandarin", "Neutral", "Portraits/Halloween/mandarine");

            // Two keys, with Aasun adding a Worried mood.
            LoadPortrait("Ezir", "Neutral", "Portraits/Evergrind City/Randoms/scarecrowpappsen");
            LoadPortrait("Aasun", "Neutral", "Portraits/Evergrind City/Randoms/scarecrowmammsen");
            LoadPortrait("Aasun", "Worried", "Portraits/Evergrind City/Randoms/scarecrowmammsen_worried");

            LoadPortrait("Quamerel", "Neutral", "Portraits/Desert/quamerel");

            //Ghost Ship
            LoadPortrait("Ancelotte", "Neutral", "Portraits/GhostShip/ghostship_startington");
            // Two moods from the GhostShip folder.
            LoadPortrait("Ancelotte", "Dazed", "Portraits/GhostShip/ghostship_startington_dazed");

            // Eight single-mood collector characters, all from the Collectors folder.
            LoadPortrait("Papers", "Neutral", "Portraits/Evergrind City/Collectors/conferencegrey"); 
            LoadPortrait("Purple", "Neutral", "Portraits/Evergrind City/Collectors/conferencemagenta"); 
            LoadPortrait("Sleepy", "Neutral", "Portraits/Evergrind City/Collectors/sleepycollector"); 
            LoadPortrait("Maracas", "Neutral", "Portraits/Evergrind City/Collectors/mowdelawhn"); 
            LoadPortrait("Bokus", "Neutral", "Portraits/Evergrind City/Collectors/bokus"); 
            LoadPortrait("Sunzz", "Neutral", "Portraits/Evergrind City/Collectors/veterandude"); 
            LoadPortrait("Scrooky", "Neutral", "Portraits/Evergrind City/Collectors/ladycollector"); 
            LoadPortrait("Bomberta", "Neutral", "Portraits/Evergrind City/Collectors/eyepatch"); 

            //Dad's Funeral
            LoadPortrait("None", "None", "Portraits/Townpeople/girl01");


            //Charlotte '92
            #region Charlotte '92 portraits

            LoadPortrait("Charlotte", "DefaultWhite", "Portraits/Dad/Charlotte/skin_white");
            // The second group for the existing Charlotte key, with White appended to each of the
            // six base moods. It adds to the map created earlier instead of replacing it, because
            // LoadPortrait creates an inner map only when the key is new.
            LoadPortrait("Charlotte", "AngryWhite", "Portraits/Dad/Charlotte/skin_white_angry");
            LoadPortrait("Charlotte", "FadingWhite", "Portraits/Dad/Charlotte/skin_white_fading");
            LoadPortrait("Charlotte", "SeriousWhite", "Portraits/Dad/Charlotte/skin_white_serious");
            LoadPortrait("Charlotte", "SurprisedWhite", "Portraits/Dad/Charlotte/skin_white_surprised");
            LoadPortrait("Charlotte", "JestWhite", "Portraits/Dad/Charlotte/skin_white_jest");

            // The third group: the same six moods with a Dark suffix, bringing Charlotte to
            // eighteen entries that all load on every request.
            LoadPortrait("Charlotte", "DefaultDark", "Portraits/Dad/Charlotte/skin_dark");
            LoadPortrait("Charlotte", "AngryDark", "Portraits/Dad/Charlotte/skin_dark_angry");
            LoadPortrait("Charlotte", "FadingDark", "Portraits/Dad/Charlotte/skin_dark_fading");
            LoadPortrait("Charlotte", "SeriousDark", "Portraits/Dad/Charlotte/skin_dark_serious");
            LoadPortrait("Charlotte", "SurprisedDark", "Portraits/Dad/Charlotte/skin_dark_surprised");
            LoadPortrait("Charlotte", "JestDark", "Portraits/Dad/Charlotte/skin_dark_jest");

            // The second YoungCharlotte group. The White-suffixed moods load the unlettered
            // charlotte_young files, while the base moods earlier load the B-lettered files.
            LoadPortrait("YoungCharlotte", "DefaultWhite", "Portraits/Dad/Charlotte/Young/charlotte_young");
            LoadPortrait("YoungCharlotte", "LaughWhite", "Portraits/Dad/Charlotte/Young/charlotte_young_laugh");
            LoadPortrait("YoungCharlotte", "MadWhite", "Portraits/Dad/Charlotte/Young/charlotte_young_mad");
            LoadPortrait("YoungCharlotte", "SeriousWhite", "Portraits/Dad/Charlotte/Young/charlotte_young_serious");
            LoadPortrait("YoungCharlotte", "SmileWhite", "Portraits/Dad/Charlotte/Young/charlotte_young_smile");
            LoadPortrait("YoungCharlotte", "SurprisedWhite", "Portraits/Dad/Charlotte/Young/charlotte_young_surprised");

            // The third YoungCharlotte group: Dark-suffixed moods from the C-lettered files, for
            // eighteen entries in all.
            LoadPortrait("YoungCharlotte", "DefaultDark", "Portraits/Dad/Charlotte/Young/charlotte_youngC");
            LoadPortrait("YoungCharlotte", "LaughDark", "Portraits/Dad/Charlotte/Young/charlotte_youngC_laugh");
            LoadPortrait("YoungCharlotte", "MadDark", "Portraits/Dad/Charlotte/Young/charlotte_youngC_mad");
            LoadPortrait("YoungCharlotte", "SeriousDark", "Portraits/Dad/Charlotte/Young/charlotte_youngC_serious");
            LoadPortrait("YoungCharlotte", "SmileDark", "Portraits/Dad/Charlotte/Young/charlotte_youngC_smile");
            LoadPortrait("YoungCharlotte", "SurprisedDark", "Portraits/Dad/Charlotte/Young/charlotte_youngC_surprised");
            #endregion
        }

        /// <summary>
        /// The only writer to the table. It takes a character name, a mood name and a path relative
        /// to GUI/Dialogue/. No path is checked or loaded here, so a wrong path fails only later,
        /// when GetCharacterData calls Load.
        /// </summary>
        private static void LoadPortrait(string sChar, string sMood, string sFilePath)
        {
            // Creates the inner map on the first mood for a name. Later calls for the same name,
            // wherever they appear in Init, add to that map.
            if (!ddssPortraitCollection.ContainsKey(sChar))
                ddssPortraitCollection.Add(sChar, new Dictionary<string, string>());

            // Assigns through the indexer rather than Add, so registering the same name and mood
            // twice keeps the last path instead of throwing ArgumentException.
            ddssPortraitCollection[sChar][sMood] = sFilePath;
        }

        /// <summary>
        /// Preloads into the current region. It passes the NotLoaded sentinel, so GetCharacterData
        /// uses the manager of the currently loaded region. A call such as PreLoadMany("Bag",
        /// "Dad") binds to this overload, since string arguments cannot convert to the region enum.
        /// </summary>
        public static void PreLoadMany(params string[] asID)
        {
            PreLoadMany(Level.WorldRegion.NotLoaded, asID);
        }

        /// <summary>
        /// Fills a specific region's content manager with every portrait of each named character.
        /// The texture sets built by GetCharacterData are discarded. The lasting effect is that
        /// each asset now sits in that manager's cache, so a later GetCharacterData for the same
        /// name and region reuses the loaded textures.
        /// </summary>
        public static void PreLoadMany(Level.WorldRegion enOverrideRegion, params string[] asID)
        {
            // Handles the names in order with no error handling. An unregistered name or a missing
            // file throws out of the loop, leaving earlier names loaded and later ones untouched.
            // An empty array loads nothing, and an empty-string entry preloads the "None"
            // character.
            for (int i = 0; i < asID.Length; i++)
                GetCharacterData(asID[i], enOverrideRegion);
        }
    }
}
