/*
 * Holds dialogue data as nested containers and saves and loads it in a binary format. DialogueGod
 * maps keys to DialogueCollections, which map keys to Dialogues, which hold ordered DialogueLines,
 * which carry speaker text, scripts and ConditionalParts. Each type writes its fields and then its
 * children in a fixed order, and its static Read must consume exactly that order, so Write and
 * Read are changed in pairs. DialogueGod.Read stores the file's format iteration in a static field
 * that Dialogue.Read checks later, so nested reads only work after it has run. ConditionalPart
 * keeps one text variant per condition and can rebuild them into a '|'-delimited string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using System.Windows.Forms;


namespace SoG
{
    //this class should have all dialogues, a lists of them, references to them, etc.
    //when called upon, will parse them too
    public class DialogueGod
    {
        //Internal
        public static int iCurrentIteration = 2;
        /// <summary>
        /// Static and shared by every read: DialogueGod.Read sets it first, then Dialogue.Read
        /// checks it to decide which fields the stream holds. It stays set after the load, so it
        /// reflects the most recent Read call.
        /// </summary>
        public static int iLoadedIteration = -1;

        //Actual data
        public Dictionary<string, DialogueCollection> dsxDialogueCollections = new Dictionary<string, DialogueCollection>();

        /// <summary>
        /// Written and read as a plain string; the file's iteration decides only whether sVersion
        /// and iTotalEntries are present around it.
        /// </summary>
        public string sLanguage = "english";
        /// <summary>
        /// Keeps "unsaved" when loading a file from iteration 0, because that format has no version
        /// string.
        /// </summary>
        public string sVersion = "unsaved"; //our version number (the one we use to verify the file late)
        /// <summary>
        /// Stored and restored as given; nothing here counts the dialogues to fill it in.
        /// </summary>
        public int iTotalEntries = 0;

        /// <summary>
        /// Always emits the newest layout: iteration, version, language, total entries, collection
        /// count, then each key followed by that collection's own data.
        /// </summary>
        public void Write( BinaryWriter bw )
        {
            // Read takes this int as iLoadedIteration, so a file written now loads with every
            // iteration-gated field present.
            bw.Write( iCurrentIteration );
            bw.Write( sVersion );
            bw.Write( sLanguage );
            bw.Write( iTotalEntries );
            // The count comes first so Read knows how many key and collection pairs follow.
            bw.Write( dsxDialogueCollections.Count );
            foreach ( KeyValuePair<string, DialogueCollection> xPair in dsxDialogueCollections )
            {
                bw.Write( xPair.Key );
                xPair.Value.Write( bw ); 
            }
        }

        /// <summary>
        /// Expects the file to start with one int32 ahead of what Write emits. That value is read
        /// and not used, and Read then takes the next int32 as the iteration.
        /// </summary>
        public static DialogueGod ReadFile(string sPath)
        {                        
            try
            {
                using ( FileStream infile = new FileStream( sPath, FileMode.Open, FileAccess.Read ) )
                {
                    using(BinaryReader br = new BinaryReader(infile))
                    {
                        // Consumed only to move the reader past the leading int32; the iteration
                        // Read uses is the int32 after it.
                        int iiteration = br.ReadInt32();                        
                        
                        DialogueGod retval = Read( br );
                        
                        br.Close();

                        return retval;
                    }
                }
            }
            catch( Exception E )
            {
                // Any exception, whether a missing file or truncated data, ends here. Any partly
                // read data is dropped and a new DialogueGod with default fields is returned, so
                // an empty result can mean either an empty file or a failed load.
                DialogueGod retval = new DialogueGod();
                return retval;
            }
        }

        /// <summary>
        /// Reads the layout Write produces and uses the iteration to skip fields older formats
        /// lack. With iteration 0 the stream is language then count; iteration 1 puts a version
        /// string before the language; iteration 2 adds the total-entries int after it.
        /// </summary>
        public static DialogueGod Read(BinaryReader br)
        {
            // Must be set before any DialogueCollection.Read call, because Dialogue.Read checks
            // this static field to decide whether an edit-iteration string is present.
            iLoadedIteration = br.ReadInt32();
            DialogueGod dg = new DialogueGod();

            // A newer format than this build writes cannot be parsed, so an empty object with
            // defaults is returned. iLoadedIteration still holds the newer number.
            if (iLoadedIteration > iCurrentIteration )
            {
                //Not our ballgame!
                return dg;
            }

            if ( iLoadedIteration >= 1 )
                dg.sVersion = br.ReadString();
            dg.sLanguage = br.ReadString();

            if ( iLoadedIteration >= 2 )
                dg.iTotalEntries = br.ReadInt32();

            int iCount = br.ReadInt32();
            for ( int i = 0; i < iCount; i++ )
            {
                string sThisKey = br.ReadString();
                // Assigning through the indexer means a key that appears twice keeps only its last
                // collection.
                dg.dsxDialogueCollections[sThisKey] = DialogueCollection.Read( br );
            }

            return dg;
        }

    }

    /// <summary>
    /// Maps dialogue keys to Dialogues; its Write and Read use the same count-then-pairs layout as
    /// DialogueGod.
    /// </summary>
    public class DialogueCollection
    {
        public Dictionary<string, Dialogue> dsxDialogues = new Dictionary<string, Dialogue>();

        /// <summary>
        /// Writes the count, then each key followed by that dialogue's data; Read expects the same
        /// order.
        /// </summary>
        public void Write( BinaryWriter bw )
        {
            bw.Write( dsxDialogues.Count );
            foreach ( KeyValuePair<string, Dialogue> xPair in dsxDialogues )
            {
                bw.Write( xPair.Key );
                xPair.Value.Write( bw );
            }
        }

        public static DialogueCollection Read( BinaryReader br )
        {
            DialogueCollection retval = new DialogueCollection();

            int iCount = br.ReadInt32();
            for ( int i = 0; i < iCount; i++ )
            {
                string sKey = br.ReadString();
                // A repeated key overwrites the earlier dialogue rather than throwing.
                retval.dsxDialogues[sKey] = Dialogue.Read( br );
            }

            return retval;
        }
    }

    /// <summary>
    /// An ordered list of lines plus an edit marker string that CompareVersions orders.
    /// </summary>
    public class Dialogue
    {
        public List<DialogueLine> lxDialogueLines = new List<DialogueLine>();        
        /// <summary>
        /// Only present in the stream from iteration 1 on; older files keep this default after
        /// loading.
        /// </summary>
        public string sLatestEditIteration = "0.000a";


        /// <summary>
        /// Writes the edit marker before the line count, which matches what Dialogue.Read expects
        /// once iteration is 1 or more.
        /// </summary>
        public void Write( BinaryWriter bw )
        {
            bw.Write( sLatestEditIteration );

            bw.Write( lxDialogueLines.Count );
            for (int i = 0; i < lxDialogueLines.Count; i++)
                lxDialogueLines[i].Write( bw );
        }

        public static Dialogue Read( BinaryReader br )
        {
            Dialogue xRetval = new Dialogue();

            // Reads DialogueGod's static iteration, so this only works inside a DialogueGod.Read
            // call. With iteration 0 the next value is the line count.
            if ( DialogueGod.iLoadedIteration >= 1 )
                xRetval.sLatestEditIteration = br.ReadString();            

            int iCount = br.ReadInt32();
            for ( int i = 0; i < iCount; i++ )
            {
                xRetval.lxDialogueLines.Add( DialogueLine.Read( br ) );
            }

            return xRetval;
        }

        /// <summary>
        /// Builds a new Dialogue and a new line list; each line is copied with DialogueLine.Copy,
        /// so editing the copy leaves the original's lines unchanged.
        /// </summary>
        public Dialogue Copy()
        {
            Dialogue xRetval = new Dialogue();

            xRetval.sLatestEditIteration = this.sLatestEditIteration;
            
            for ( int i = 0; i < lxDialogueLines.Count; i++ )
            {
                xRetval.lxDialogueLines.Add( lxDialogueLines[i].Copy() );
            }

            return xRetval;
        }

        //return 
        // a positive number if sV1 is greater than sV2
        // 0 if same
        // negative if sv1 is smaller
        public static int CompareVersions( string sV1, string sV2 )
        {
            // Compares the strings as text, not as numbers: "0.100a" and "0.099a" compare by their
            // first differing character, '1' against '0', so the first is greater. "0.10" still
            // sorts before "0.9".
            return string.Compare( sV1, sV2 );
        }
    }
    
    //This is acutally a set of lines that will execute consecutively, followed by a delay unless it's ended
    public class DialogueLine
    {
        public string sUnparsedBaseLine = "";   //the line without the conditional stuff parsed
        public string sUnparsedFullLine = "";   //the line without conditional stuff but separated by |
        public string sSpeaker = "";
        public string sMood = "";
        public string sNotes = "";

        /// <summary>
        /// Three ordered lists of script strings, each saved as a count followed by its strings.
        /// </summary>
        public List<string> lsPreScripts = new List<string>();
        public List<string> lsOnScripts = new List<string>();
        public List<string> lsPostScripts = new List<string>();

        /// <summary>
        /// Searched in list order by GetIndexOfConditionalPart, so only the first part with a given
        /// key is found.
        /// </summary>
        public List<ConditionalPart> lxConditionals = new List<ConditionalPart>();

        public string GetConditionalKey(ConditionalPart xPart)
        {
            return xPart.sKey;
        }

        //returns -1 if the key is not there
        public int GetIndexOfConditionalPart( string sKey )
        {
            // A linear scan that returns the first index whose key matches exactly, with case
            // counting.
            for ( int i = 0; i < lxConditionals.Count; i++ )
                if ( lxConditionals[i].sKey == sKey )
                    return i;
            return -1;
        }

        /// <summary>
        /// Field order here is speaker, mood, base line, full line, notes, then the pre, on and
        /// post script lists and the conditionals, each list led by its count. Read follows this
        /// exact order, and changing one without the other shifts every later value.
        /// </summary>
        public void Write( BinaryWriter bw )
        {
            bw.Write( sSpeaker );
            bw.Write( sMood );
            bw.Write( sUnparsedBaseLine );
            bw.Write( sUnparsedFullLine );
            bw.Write( sNotes );

            bw.Write( lsPreScripts.Count );
            for ( int i = 0; i < lsPreScripts.Count; i++ )
                bw.Write( lsPreScripts[i] );

            bw.Write( lsOnScripts.Count );
            for ( int i = 0; i < lsOnScripts.Count; i++ )
                bw.Write( lsOnScripts[i] );

            bw.Write( lsPostScripts.Count );
            for ( int i = 0; i < lsPostScripts.Count; i++ )
                bw.Write( lsPostScripts[i] );

            bw.Write( lxConditionals.Count );
            for ( int i = 0; i < lxConditionals.Count; i++ )
                lxConditionals[i].Write( bw );
        }

        /// <summary>
        /// Mirrors Write field for field; any list count of zero simply leaves that list empty.
        /// </summary>
        public static DialogueLine Read( BinaryReader br )
        {
            DialogueLine xRetval = new DialogueLine();

            xRetval.sSpeaker = br.ReadString();
            xRetval.sMood = br.ReadString();
            xRetval.sUnparsedBaseLine = br.ReadString();
            xRetval.sUnparsedFullLine = br.ReadString();
            xRetval.sNotes = br.ReadString();

            int iRead = br.ReadInt32();
            for ( int i = 0; i < iRead; i++ )
                xRetval.lsPreScripts.Add( br.ReadString() );

            iRead = br.ReadInt32();
            for ( int i = 0; i < iRead; i++ )
                xRetval.lsOnScripts.Add( br.ReadString() );

            iRead = br.ReadInt32();
            for ( int i = 0; i < iRead; i++ )
                xRetval.lsPostScripts.Add( br.ReadString() );

            iRead = br.ReadInt32();
            for ( int i = 0; i < iRead; i++ )
                xRetval.lxConditionals.Add( ConditionalPart.Read( br ) );

            return xRetval;
        }

        /// <summary>
        /// Strings are immutable, so sharing them is enough; the lists are new, and each
        /// ConditionalPart is copied separately so its dictionary is not shared.
        /// </summary>
        public DialogueLine Copy()
        {
            DialogueLine xRetval = new DialogueLine();

            xRetval.sSpeaker = this.sSpeaker;
            xRetval.sMood = this.sMood;
            xRetval.sUnparsedBaseLine = this.sUnparsedBaseLine;
            xRetval.sUnparsedFullLine = this.sUnparsedFullLine;
            xRetval.sNotes = this.sNotes;

            for ( int i = 0; i < lsPreScripts.Count; i++ )
                xRetval.lsPreScripts.Add( lsPreScripts[i] );

            for ( int i = 0; i < lsOnScripts.Count; i++ )
                xRetval.lsOnScripts.Add( lsOnScripts[i] );

            for ( int i = 0; i < lsPostScripts.Count; i++ )
                xRetval.lsPostScripts.Add( lsPostScripts[i] );

            for ( int i = 0; i < lxConditionals.Count; i++ )
                xRetval.lxConditionals.Add( lxConditionals[i].Copy() );

            return xRetval;
        }
    }

    /// <summary>
    /// Holds one keyed conditional segment of a line, mapping each Condition to the text used when
    /// that condition applies.
    /// </summary>
    public class ConditionalPart
    {
        public string sKey = ""; //the text proceeding the key() section 
        public string sUnParsed = ""; //the conditional part entirely unparsed
        /// <summary>
        /// Values added through SetConditionPart are never empty, but Read and Copy add whatever
        /// the source holds.
        /// </summary>
        public Dictionary<Condition, string> densConditionalParts = new Dictionary<Condition, string>();


        /// <summary>
        /// Writes key, unparsed text, pair count, then each condition as an int and its text.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            bw.Write(sKey);
            bw.Write(sUnParsed);
            bw.Write(densConditionalParts.Count);
            foreach (KeyValuePair<Condition, string> xPair in densConditionalParts)
            {
                // The enum is stored as its numeric value, so inserting or reordering Condition
                // members changes the meaning of saved files.
                bw.Write((int)xPair.Key);
                bw.Write(xPair.Value);
            }
        }

        public static ConditionalPart Read( BinaryReader br )
        {
            ConditionalPart xRetval = new ConditionalPart();

            xRetval.sKey = br.ReadString();
            xRetval.sUnParsed = br.ReadString();

            int iCount = br.ReadInt32();
            for ( int i = 0; i < iCount; i++ )
            {
                Condition xCondition = (Condition)br.ReadInt32();
                // Uses Add, so a stream holding the same condition twice throws ArgumentException,
                // which ReadFile turns into an empty DialogueGod.
                xRetval.densConditionalParts.Add( xCondition, br.ReadString() );
            }

            return xRetval;
        }

        /// <summary>
        /// Builds a new dictionary with the same pairs, so later SetConditionPart calls on the copy
        /// leave the original unchanged.
        /// </summary>
        public ConditionalPart Copy()
        {
            ConditionalPart xRetval = new ConditionalPart();

            xRetval.sKey = this.sKey;
            xRetval.sUnParsed = this.sUnParsed;

            foreach( KeyValuePair<Condition, string> xPair in this.densConditionalParts )
                xRetval.densConditionalParts.Add( xPair.Key, xPair.Value );
            return xRetval;
        }

        /// <summary>
        /// Values count up from None at 0 in declaration order, and those numbers are what Write
        /// stores.
        /// </summary>
        public enum Condition
        {
            None,
            LocalCharIsBoy,
            LocalCharIsGirl,
            MainCharIsBoy,
            MainCharIsGirl,
            IsMainChar,

            TwoPlayers,
            TwoOrMorePlayers,
            ThreeOrMorePlayers,
            Else,
            AllMaleParty,
            AllFemaleParty,
        };

        public bool ConditionSet( Condition enConditionToCheck )
        {
            return ( densConditionalParts.ContainsKey( enConditionToCheck ) );
        }

        /// <summary>
        /// Collects set conditions in a fixed order, skipping any whose text is empty. For example,
        /// Else = "x" and TwoPlayers = "y" gives [TwoPlayers, Else].
        /// </summary>
        public List<Condition> GetFilledConditions()
        {
            List<Condition> retval = new List<Condition>();
            CheckAndAdd( retval, Condition.TwoPlayers );
            CheckAndAdd( retval, Condition.ThreeOrMorePlayers );
            CheckAndAdd( retval, Condition.TwoOrMorePlayers );
            CheckAndAdd( retval, Condition.IsMainChar );
            CheckAndAdd( retval, Condition.MainCharIsBoy );
            CheckAndAdd( retval, Condition.MainCharIsGirl );
            CheckAndAdd( retval, Condition.LocalCharIsBoy );
            CheckAndAdd( retval, Condition.LocalCharIsGirl );
            CheckAndAdd( retval, Condition.AllFemaleParty );
            CheckAndAdd( retval, Condition.AllMaleParty );
            CheckAndAdd( retval, Condition.Else );

            return retval;
        }

        /// <summary>
        /// The single place where entries are added or removed by the editing path: empty or null
        /// text removes the condition instead of storing "".
        /// </summary>
        public void SetConditionPart( Condition enCondition, string sText )
        {
            // None is the "nothing found" result of ReturnDefaultPart and is never a valid key.
            if ( enCondition == Condition.None )
                throw new Exception( "Nej! Försöker sätta ett condition som None!" );

            if ( String.IsNullOrEmpty( sText ) )
            {
                densConditionalParts.Remove( enCondition );
            }
            else
            {
                // Overwrites any text already stored for this condition.
                densConditionalParts[enCondition] = sText;
            }
        }

        //a conditional part that goes first, as decided by a computation function
        public string ReturnDefaultPart(out Condition enSource)
        {
            // Conditions are checked in a fixed priority order, and the first one present wins. If
            // MainCharIsBoy and Else are both set, the MainCharIsBoy text is returned and enSource
            // is MainCharIsBoy. If none is set, the result is "" with None.
            string sRetVal = "";
            if (densConditionalParts.ContainsKey(Condition.LocalCharIsBoy))
            {
                sRetVal = densConditionalParts[Condition.LocalCharIsBoy];
                enSource =  Condition.LocalCharIsBoy;
            }
            else if (densConditionalParts.ContainsKey(Condition.LocalCharIsGirl))
            {
                sRetVal = densConditionalParts[Condition.LocalCharIsGirl];
                enSource = Condition.LocalCharIsGirl;
            }
            else if (densConditionalParts.ContainsKey(Condition.MainCharIsBoy))
            {
                sRetVal = densConditionalParts[Condition.MainCharIsBoy];
                enSource = Condition.MainCharIsBoy;
            }
            else if (densConditionalParts.ContainsKey(Condition.MainCharIsGirl))
            {
                sRetVal = densConditionalParts[Condition.MainCharIsGirl];
                enSource = Condition.MainCharIsGirl;
            }
            else if (densConditionalParts.ContainsKey(Condition.IsMainChar))
            {
                sRetVal = densConditionalParts[Condition.IsMainChar];
                enSource = Condition.IsMainChar;
            }
            else if (densConditionalParts.ContainsKey(Condition.AllMaleParty))
            {
                sRetVal = densConditionalParts[Condition.AllMaleParty];
                enSource = Condition.AllMaleParty;
            }
            else if (densConditionalParts.ContainsKey(Condition.AllFemaleParty))
            {
                sRetVal = densConditionalParts[Condition.AllFemaleParty];
                enSource = Condition.AllFemaleParty;
            }
            else if (densConditionalParts.ContainsKey(Condition.TwoPlayers))
            {
                sRetVal = densConditionalParts[Condition.TwoPlayers];
                enSource = Condition.TwoPlayers;
            }
            else if (densConditionalParts.ContainsKey(Condition.TwoOrMorePlayers))
            {
                sRetVal = densConditionalParts[Condition.TwoOrMorePlayers];
                enSource = Condition.TwoOrMorePlayers;
            }
            else if (densConditionalParts.ContainsKey(Condition.ThreeOrMorePlayers))
            {
                sRetVal = densConditionalParts[Condition.ThreeOrMorePlayers];
                enSource = Condition.ThreeOrMorePlayers;
            }
            else if (densConditionalParts.ContainsKey(Condition.Else))
            {
                sRetVal = densConditionalParts[Condition.Else];
                enSource = Condition.Else;
            }
            else
            {
                enSource = Condition.None;
            }
            return sRetVal;
        }

        /// <summary>
        /// Returns "" both for an unset condition and for one stored with empty text.
        /// </summary>
        public string ReturnConditionalPart( Condition enCondition )
        {
            if ( ConditionSet( enCondition ) )
                return densConditionalParts[enCondition];
            else
                return "";
        }

        /// <summary>
        /// Maps a condition to the tag used in the unparsed string; any value not listed, including
        /// Else and None, gives "else".
        /// </summary>
        public string EnumToString( Condition enCondition )
        {
            if ( enCondition == Condition.IsMainChar )
                return "is_mc";
            if ( enCondition == Condition.LocalCharIsBoy )
                return "lc_boy";
            if ( enCondition == Condition.LocalCharIsGirl )
                return "lc_girl";
            if ( enCondition == Condition.MainCharIsBoy )
                return "mc_boy";
            if ( enCondition == Condition.MainCharIsGirl )
                return "mc_girl";
            if ( enCondition == Condition.TwoPlayers )
                return "2manparty";
            if ( enCondition == Condition.TwoOrMorePlayers )
                return "party";
            if ( enCondition == Condition.ThreeOrMorePlayers )
                return "bigparty";
            if ( enCondition == Condition.AllFemaleParty )
                return "tacofest";
            if ( enCondition == Condition.AllMaleParty )
                return "sausagefest";

            return "else";
        }

        void CheckAndAdd( List<Condition> list, Condition condition )
        {
            // Entries stored with empty text are left out, unlike the pair overload below.
            if ( this.densConditionalParts.ContainsKey( condition ) && this.densConditionalParts[condition] != "" )
            {
                list.Add( condition );
            }
        }

        void CheckAndAdd( List<KeyValuePair<Condition, string>> list, Condition condition )
        {
            // Adds the pair even when its text is empty, so ConvertToUnparsed can write "tag="
            // with nothing after it.
            if ( this.densConditionalParts.ContainsKey( condition ) )
                list.Add( new KeyValuePair<Condition, string>( condition, this.densConditionalParts[condition] ) );
        }

        /// <summary>
        /// True for any stored entry, even one whose text is empty.
        /// </summary>
        public bool ContainsConditions()
        {
            return densConditionalParts.Count > 0;
        }

        //converts the components to unparsed
        public string ConvertToUnparsed()
        {
            // Starts with the opening bar; if no pair is added, the lone bar is turned back into
            // "" below.
            string retval = "|";

            List<KeyValuePair<ConditionalPart.Condition, string>> lxPairs = new List<KeyValuePair<ConditionalPart.Condition,string>>();

            // This order decides the order of tags in the output and differs from the orders in
            // GetFilledConditions and ReturnDefaultPart.
            CheckAndAdd( lxPairs, ConditionalPart.Condition.IsMainChar );
            CheckAndAdd( lxPairs, ConditionalPart.Condition.AllMaleParty );
            CheckAndAdd( lxPairs, ConditionalPart.Condition.AllFemaleParty );
            CheckAndAdd( lxPairs, ConditionalPart.Condition.TwoPlayers );
            CheckAndAdd( lxPairs, ConditionalPart.Condition.ThreeOrMorePlayers );
            CheckAndAdd( lxPairs, ConditionalPart.Condition.TwoOrMorePlayers );
            CheckAndAdd( lxPairs, ConditionalPart.Condition.MainCharIsBoy );
            CheckAndAdd( lxPairs, ConditionalPart.Condition.MainCharIsGirl );
            CheckAndAdd( lxPairs, ConditionalPart.Condition.LocalCharIsBoy );
            CheckAndAdd( lxPairs, ConditionalPart.Condition.LocalCharIsGirl );
            CheckAndAdd( lxPairs, ConditionalPart.Condition.Else );

            for ( int i = 0; i < lxPairs.Count; i++ )
            {
                // Pairs are joined with ';' and the last one is closed with '|'. IsMainChar = "Hi"
                // and Else = "Yo" give "|is_mc=Hi;else=Yo|".
                retval += EnumToString( lxPairs[i].Key ) + "=" + lxPairs[i].Value;
                if ( i < lxPairs.Count - 1 )
                    retval += ";";
                else
                    retval += "|";
            }
            // With no conditions, only the opening bar was written, so an empty string is
            // returned.
            if ( retval == "|" )
                retval = "";
            return retval;
        }
    }
}
