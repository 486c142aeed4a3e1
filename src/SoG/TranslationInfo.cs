/*
 * Holds the descriptive data of one translation project. It can be built from just a name and
 * folder, or filled from the folder's .tlp file. PopulateFromTranslationProjectFolder takes the
 * first file whose name ends in .tlp and reads a version-dependent binary header from it.
 * bHasAdditionalInfo is set only after every read succeeds.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Steamworks;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class TranslationInfo
    {
        public string sFolderPath;

        public bool bHasAdditionalInfo;

        public string sDisplayNameEnglish;
        public string sDisplayNameNative;
        public string sDescriptionEnglish;
        public string sDescriptionNative;
        public string sProjectLanguageInEnglish;
        public string sProjectLanguageInNative;

        public ulong iUGCHandle;

        public int iTranslatedDialogues = 0;
        public int iTranslatedTexts = 0;

        public TranslationInfo()
        {

        }
        public TranslationInfo(string sName, string sFolderPath)
        {
            this.sFolderPath = sFolderPath;
            sDisplayNameEnglish = sName;
        }

        /// <summary>
        /// Returns false when the folder is missing, has no .tlp file, or any read throws.
        /// sFolderPath is assigned before those checks, so it keeps the new path even on a later
        /// failure.
        /// </summary>
        public bool PopulateFromTranslationProjectFolder(string sPath)
        {
            if (Directory.Exists(sPath) == false) { return false; }
            sFolderPath = sPath;

            string[] sFiles = Directory.GetFiles(sPath);
            string sTlp = "";
            for (int i = 0; i < sFiles.Length; i++)
            {
                // The Contains test guarantees the name is at least four characters long, so the
                // Substring start index is never negative.
                if (sFiles[i].Contains(".tlp") && sFiles[i].Substring(sFiles[i].Length - 4) == ".tlp")
                {
                    // Only the first match in Directory.GetFiles order is used.
                    sTlp = sFiles[i]; break;
                }
            }
            if (sTlp == "") { return false; }
            FileStream xFileStream = null;
            try
                {
                xFileStream = new FileStream(sTlp, FileMode.Open, FileAccess.Read);
                BinaryReader xBinaryReader = new BinaryReader(xFileStream);

                // The layout is positional and depends on the version: version 3 and above insert
                // two counts after the third string, and version 2 and above append a trailing
                // integer. Each read must stay in this order for later fields to line up.
                int iVersion = xBinaryReader.ReadInt32();
                sProjectLanguageInEnglish = xBinaryReader.ReadString();
                sProjectLanguageInNative = xBinaryReader.ReadString();
                string sTL = xBinaryReader.ReadString();
                if (iVersion >= 3)
                {
                    iTranslatedDialogues = xBinaryReader.ReadInt32();
                    iTranslatedTexts = xBinaryReader.ReadInt32();
                }
                // Each ReadString consumes a length-prefixed string, so these reads move the
                // reader to the handle and display fields that follow.
                string sLTL = xBinaryReader.ReadString();
                string sVersion = xBinaryReader.ReadString();
                iUGCHandle = xBinaryReader.ReadUInt64();
                sDisplayNameEnglish = xBinaryReader.ReadString();
                sDisplayNameNative = xBinaryReader.ReadString();
                sDescriptionEnglish = xBinaryReader.ReadString();
                sDescriptionNative = xBinaryReader.ReadString();

                if (iVersion >= 2)
                {
                    int iCharSet = xBinaryReader.ReadInt32();
                }

                // If a read throws, the catch closes the stream.
                xBinaryReader.Close();
            }
            catch
            {
                if (xFileStream != null) { xFileStream.Close(); }
                return false;
            }

            // Set only on the success path; any exception above returns false before reaching it.
            bHasAdditionalInfo = true;
            return true;
        }
    }
}
