/*
 * Keeps static SpriteFont slots that GetFont maps from FontType. LoadNewFonts fills them from a
 * per-language content folder, and LoadOverrideFont can replace single slots from a separate
 * override content manager. Category fonts are loaded by name into a dictionary and looked up with
 * a FontType fallback. Every loaded font's Spacing is recorded once, keyed by instance, which also
 * marks fonts whose LineSpacing was already reduced. PrepareForOverride must run before
 * LoadOverrideFont or LoadCategoryFont, and SetDefaultFonts snapshots the current slots into
 * xFallbackFonts.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace SoG
{
    public class FontManager
    {
        public enum FontType
        {
            Bold7Spacing1,
            Reg7,
            Reg7Spacing1,
            Bold8Spacing1,
            Bold10,
            Verdana8,
            Verdana10,
            Verdana12,
            Verdana20,
        }
        public static SpriteFont Reg7;
        public static SpriteFont Reg7Spacing1;
        public static SpriteFont Bold7Spacing1 { get { return Reg7; } }//For backup reasons, we'll just say Bold7 = Reg7
        public static SpriteFont Bold8Spacing1;
        public static SpriteFont Bold10;
        public static SpriteFont Verdana8;
        public static SpriteFont Verdana10;
        public static SpriteFont Verdana12;
        public static SpriteFont Verdana20;
        public static SpriteFont TestA;
        public static SpriteFont TestB;
        public static SpriteFont TestC;
        public static SpriteFont TestD;
        public static SpriteFont TestE;
        public static SpriteFont TestF;

        /// <summary>
        /// Holds its own references to the fonts; SetDefaultFonts fills them. Its Bold7Spacing1
        /// returns Reg7Spacing1, while the static alias returns Reg7.
        /// </summary>
        public class FontSet
        {
            public SpriteFont Bold7Spacing1 { get { return Reg7Spacing1; } }//For backup reasons, we'll just say Bold7 = Reg7Spacing1
            public SpriteFont Reg7;
            public SpriteFont Reg7Spacing1;
            public SpriteFont Bold8Spacing1;
            public SpriteFont Bold10;
            public SpriteFont Verdana8;
            public SpriteFont Verdana10;
            public SpriteFont Verdana12;
            public SpriteFont Verdana20;
        }

        public static FontSet xFallbackFonts = new FontSet();
        public static Dictionary<string, SpriteFont> dsxCategoryFonts = new Dictionary<string, SpriteFont>();

        /// <summary>
        /// Records every type passed to LoadOverrideFont, including types that have no loading
        /// branch.
        /// </summary>
        public static HashSet<FontType> henOverriden = new HashSet<FontType>();
        public static HashSet<string> henCategoryFontsLoaded = new HashSet<string>();

        private static Dictionary<SpriteFont, int> dxiOriginalSpacing = new Dictionary<SpriteFont, int>();
        //Because we're forcing into the Normal Language fallback, we need to make sure that any changes (i.e. Spacing) is only performed once..

        private static ContentManager contOverrideFonts;

        /// <summary>
        /// Returns 0 for any font never registered, otherwise the Spacing it had when first
        /// registered.
        /// </summary>
        public static int GetOriginalSpacing(SpriteFont font)
        {
            if (!dxiOriginalSpacing.ContainsKey(font))
            {
                return 0;
            }
            return dxiOriginalSpacing[font];
        }

        /// <summary>
        /// Any value outside the listed cases falls back to Reg7.
        /// </summary>
        public static SpriteFont GetFont(FontType enType)
        {
            switch (enType)
            {
                case FontType.Bold7Spacing1: return Bold7Spacing1;//If we don't find it, simply return the Reg7 version of the same font
                case FontType.Reg7: return Reg7;
                case FontType.Reg7Spacing1: return Reg7Spacing1;
                case FontType.Bold8Spacing1: return Bold8Spacing1;
                case FontType.Bold10: return Bold10;
                case FontType.Verdana8: return Verdana8;
                case FontType.Verdana10: return Verdana10;
                case FontType.Verdana12: return Verdana12;
                case FontType.Verdana20: return Verdana20;
            }
            return Reg7;
        }

        public static SpriteFont GetFontByCategory(string sCategory, FontType enFallBackType)
        {
            if (dsxCategoryFonts.ContainsKey(sCategory))
            {
                return dsxCategoryFonts[sCategory];
            }
            return GetFont(enFallBackType);
        }

        /// <summary>
        /// The flag reports whether the category exists. The font itself comes from the same lookup
        /// as the two-argument overload.
        /// </summary>
        public static SpriteFont GetFontByCategory(string sCategory, FontType enFallBackType, out bool bCategoryFound)
        {
            if (dsxCategoryFonts.ContainsKey(sCategory))
            {
                bCategoryFound = true;
            }
            else
            {
                bCategoryFound = false;
            }
            return GetFontByCategory(sCategory, enFallBackType);
        }

        /// <summary>
        /// The first registration wins and later calls do nothing, so the stored value is the
        /// Spacing at first load.
        /// </summary>
        private static void AddFontToSpacingList(SpriteFont font)
        {
            if (dxiOriginalSpacing.ContainsKey(font) == true)
            {
                return;
            }
            dxiOriginalSpacing[font] = (int)font.Spacing;
        }

        /// <summary>
        /// Unloads everything the previous override manager loaded, then creates a new manager
        /// rooted at sPath.
        /// </summary>
        public static void PrepareForOverride(ContentManager Content, string sPath)
        {
            if (contOverrideFonts != null)
            {
                contOverrideFonts.Unload();
            }
            contOverrideFonts = new Placeholders.BlankContentManager(Content.ServiceProvider, sPath);
        }

        public static void LoadCategoryFont(string sName)
        {
            // Loads from CategoryFonts under the override root and replaces any earlier entry for
            // the same name.
            dsxCategoryFonts[sName] = contOverrideFonts.Load<SpriteFont>("CategoryFonts/" + sName);
            AddFontToSpacingList(dsxCategoryFonts[sName]);
        }

        /// <summary>
        /// Verdana10 and Bold7Spacing1 have no branch, so for them only the henOverriden entry is
        /// made.
        /// </summary>
        public static void LoadOverrideFont(FontType enFont)
        {
            henOverriden.Add(enFont);
            if (enFont == FontType.Reg7)
            {
                Reg7 = contOverrideFonts.Load<SpriteFont>("Reg7");
                AddFontToSpacingList(Reg7);
                return;
            }
            if (enFont == FontType.Reg7Spacing1)
            {
                Reg7Spacing1 = contOverrideFonts.Load<SpriteFont>("Reg7Spacing1");
                AddFontToSpacingList(Reg7Spacing1);
                return;
            }
            if (enFont == FontType.Bold8Spacing1)
            {
                Bold8Spacing1 = contOverrideFonts.Load<SpriteFont>("Bold8Spacing1");
                AddFontToSpacingList(Bold8Spacing1);
                return;
            }
            if (enFont == FontType.Bold10)
            {
                Bold10 = contOverrideFonts.Load<SpriteFont>("Bold10");
                // Here the LineSpacing reduction is applied without the registration check that
                // LoadNewFonts uses.
                Bold10.LineSpacing -= 2;
                AddFontToSpacingList(Bold10);
                return;
            }
            if (enFont == FontType.Verdana8)
            {
                // The Verdana8 slot is loaded from the Verdana8Bold asset, as in LoadNewFonts.
                Verdana8 = contOverrideFonts.Load<SpriteFont>("Verdana8Bold");
                AddFontToSpacingList(Verdana8);
                return;
            }
            if (enFont == FontType.Verdana12)
            {
                Verdana12 = contOverrideFonts.Load<SpriteFont>("Verdana12");
                AddFontToSpacingList(Verdana12);
                return;
            }
            if (enFont == FontType.Verdana20)
            {
                Verdana20 = contOverrideFonts.Load<SpriteFont>("Verdana20");
                AddFontToSpacingList(Verdana20);
                return;
            }
        }

        /// <summary>
        /// Loads each slot from Fonts/&lt;language&gt;/. Verdana10 always comes from the shared
        /// Menus folder.
        /// </summary>
        public static void LoadNewFonts(string sLanguage, ContentManager Content)
        {
            Reg7 = Content.Load<SpriteFont>("Fonts/" + sLanguage + "/Reg7");
            Reg7Spacing1 = Content.Load<SpriteFont>("Fonts/" + sLanguage + "/Reg7Spacing1");
            Bold8Spacing1 = Content.Load<SpriteFont>("Fonts/" + sLanguage + "/Bold8Spacing1");
            Verdana8 = Content.Load<SpriteFont>("Fonts/" + sLanguage + "/Verdana8Bold");
            Verdana12 = Content.Load<SpriteFont>("Fonts/" + sLanguage + "/Verdana12");

            Bold10 = Content.Load<SpriteFont>("Fonts/" + sLanguage + "/Bold10");
            // ContentManager returns the cached instance for an asset it already loaded, so
            // reloading would subtract again. The registration check limits the reduction to once
            // per instance: 14 becomes 12 and then stays 12.
            if (dxiOriginalSpacing.ContainsKey(Bold10) == false)
            {
                Bold10.LineSpacing -= 2;
            }
            Verdana20 = Content.Load<SpriteFont>("Fonts/" + sLanguage + "/Verdana20");


            Verdana10 = Content.Load<SpriteFont>("Fonts/Menus/Verdana10");
            if (dxiOriginalSpacing.ContainsKey(Reg7) == false)
            {
                Reg7.LineSpacing -= 2;
            }
            // Bold7Spacing1 is Reg7, so Reg7's later registration is a no-op. Registration runs
            // after the LineSpacing changes, which is what makes the checks above hold on a
            // reload.
            AddFontToSpacingList(Bold7Spacing1);
            AddFontToSpacingList(Verdana8);
            AddFontToSpacingList(Verdana10);
            AddFontToSpacingList(Verdana20);
            AddFontToSpacingList(Bold10);
            AddFontToSpacingList(Verdana12);
            AddFontToSpacingList(Bold8Spacing1);
            AddFontToSpacingList(Reg7Spacing1);
            AddFontToSpacingList(Reg7);
        }

        public static void SetDefaultFonts()
        {
            // Copies the current references; later reloads leave the set unchanged until this runs
            // again.
            xFallbackFonts.Bold10 = Bold10;
            xFallbackFonts.Bold8Spacing1 = Bold8Spacing1;
            xFallbackFonts.Reg7 = Reg7;
            xFallbackFonts.Reg7Spacing1 = Reg7Spacing1;
            xFallbackFonts.Verdana10 = Verdana10;
            xFallbackFonts.Verdana12 = Verdana12;
            xFallbackFonts.Verdana20 = Verdana20;
            xFallbackFonts.Verdana8 = Verdana8;
        }
    }

}
