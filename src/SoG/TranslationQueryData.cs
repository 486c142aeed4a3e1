/*
 * Holds one translation entry's query results and turns them into strings for display.
 * GenerateDisplayNames trims sWorkshopName to two pixel widths in the Bold8Spacing1 font.
 * ConstructFromMetadata splits a '|'-separated string into positional fields. The static source
 * totals must be set before that call, since they are the denominators of the percentages it
 * recomputes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class TranslationQueryData
    {
        /// <summary>
        /// Shared by all instances: the dialogue and text totals that translated counts are divided
        /// by in ConstructFromMetadata.
        /// </summary>
        public static int TotalSourceDialogues;
        public static int TotalSourceTexts;

        public ulong iFileID;
        public ulong iPreviewFileID;
        public ulong iSteamIDOwner;
        public int iMiscTextsTranslated = 0;
        public int iDialoguesTranslated = 0;

        public bool bIsSubscribed;

        public int iDownloadState;
        public int iDownloadProgress;

        public int iUpvotes;
        public int iDownvotes;

        public Texture2D txPreviewDisplayPicture;

        public int iPreviewDownloadState;


        public string sWorkshopName = "";
        public string sWorkhsopDescription = "";
        public string sCreatorName = "";

        public string sShortDisplayName = "";
        public string sMediumDisplayName = "";

        public string sMiscTextVersion = "";
        public string sDialoguesVersion = "";

        public string sMiscTextFinishedPct = "";
        public string sDialoguesFinishedPct = "";

        public string sMiscTextFinishedCount = "";
        public string sDialoguesFinishedCount = "";

        public string sHTTPPreviewURL = "";

        public void GenerateDisplayNames()
        {
            // 104 and 230 are the maximum pixel widths of the short and medium names.
            sShortDisplayName = GenerateShortenedDisplayName(FontManager.Bold8Spacing1, 104);
            sMediumDisplayName = GenerateShortenedDisplayName(FontManager.Bold8Spacing1, 230);
        }

        /// <summary>
        /// Returns the longest prefix of sWorkshopName whose measured width is below iMaxLength. A
        /// name narrower than the limit is returned whole.
        /// </summary>
        public string GenerateShortenedDisplayName(SpriteFont font, int iMaxLength)
        {
            string sResult = "";

            if (font.MeasureString(sWorkshopName).X < iMaxLength)
            {
                sResult = sWorkshopName;
            }
            else
            {
                // This branch runs only when the full name is at least iMaxLength wide, so the
                // growing prefix reaches the limit by the full length at the latest.
                int iHowMany = 1;
                sResult = sWorkshopName.Substring(0, iHowMany);
                while (font.MeasureString(sResult).X < iMaxLength)
                {
                    iHowMany++;
                    sResult = sWorkshopName.Substring(0, iHowMany);
                }
                // The loop stops at the first prefix at or over the limit; stepping back one
                // character gives the last prefix under it. If 12 characters first reach 104
                // pixels, 11 are kept. If one character already reaches the limit, the result is
                // empty.
                iHowMany--;
                sResult = sWorkshopName.Substring(0, iHowMany);
            }

            return sResult;
        }

        /// <summary>
        /// Does nothing for an empty string or one without '|'. Otherwise the pieces are read by
        /// position, and pieces beyond the seventh are ignored.
        /// </summary>
        public void ConstructFromMetadata(string s)
        {
            if (s.Length == 0) { return; }
            int iFind = s.IndexOf("|");
            if (iFind == -1) { return; }
            List<string> lsParts = new List<string>();
            while (iFind >= 0)
            {
                lsParts.Add(s.Substring(0, iFind));
                s = s.Substring(iFind + 1);
                iFind = s.IndexOf("|");
            }
            // Adds the text after the last '|', so "a|b|c" yields three parts.
            lsParts.Add(s);

            for (int i = 0; i < lsParts.Count; i++)
            {
                if (i == 0)
                {
                    // A provisional percentage; part 4 replaces it with one computed from the
                    // count.
                    sDialoguesFinishedPct = lsParts[i] + " %";
                }
                else if (i == 1)
                {
                    sMiscTextFinishedPct = lsParts[i] + " %";
                }
                else if (i == 2)
                {
                    sDialoguesVersion = lsParts[i];
                }
                else if (i == 3)
                {
                    sMiscTextVersion = lsParts[i];
                }
                else if (i == 4)
                {
                    sDialoguesFinishedCount = lsParts[i];
                    // TryParse sets the output to 0 when the text is not a number, which then
                    // shows as 0 %.
                    int.TryParse(sDialoguesFinishedCount, out iDialoguesTranslated);
                    float fPct = iDialoguesTranslated / ((float)TotalSourceDialogues) * 100f;
                    // Example: 450 of 1800 dialogues gives 25 %. Math.Round uses banker's rounding
                    // by default, so 12.5 becomes 12.
                    sDialoguesFinishedPct = ((int)(Math.Round((double)fPct))).ToString() + " %";
                }
                else if (i == 5)
                {
                    sMiscTextFinishedCount = lsParts[i];
                    int.TryParse(sMiscTextFinishedCount, out iMiscTextsTranslated);
                    // Same calculation as for dialogues, using TotalSourceTexts.
                    float fPct = iMiscTextsTranslated / ((float)TotalSourceTexts) * 100f;
                    sMiscTextFinishedPct = ((int)(Math.Round((double)fPct))).ToString() + " %";
                }
                else if (i == 6)
                {
                    string sCreator = lsParts[i];
                    // "-" and empty are treated as no creator, so any earlier sCreatorName is
                    // kept.
                    if (sCreator != "-" && sCreator != "")
                    {
                        sCreatorName = sCreator;
                    }
                }
            }
        }
    }
}
