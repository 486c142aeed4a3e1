#if WINDOWS
using System.Windows.Forms;
#endif
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lidgren.Network;
using Steamworks;

namespace SoG
{
    #region SOG GAME
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public void _InGameMenu_RenderJournalCategorySelect(float fScale, float fAlpha, float fYPos, string sText, InGameMenu.JournalView.Categories enCategory, Color cThisCol)
        {
            Color cThis = Microsoft.Xna.Framework.Color.DimGray;
            if (this.xInGameMenu.xJournalView.enMenuLevel == InGameMenu.JournalView.MenuLevel.Category)
                cThis = Microsoft.Xna.Framework.Color.DarkGray;

            if (this.xInGameMenu.xJournalView.enSelectedCategory == enCategory)
            {
                spriteBatch.Draw(InGameMenu.txCursor_Category, new Vector2(211f, fYPos),
                    null, cThisCol * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txCursor_Category.Bounds.Center), fScale, SpriteEffects.None, 0f);

                if (cThisCol == Microsoft.Xna.Framework.Color.White)
                    cThis = Microsoft.Xna.Framework.Color.White;
            }
            this._RenderMaster_RenderTextWithOutline(FontManager.Reg7, sText, new Vector2(222f, fYPos),
                new Vector2(0f, FontManager.Reg7.MeasureString(sText).Y / 2f), fScale, cThis * fAlpha, Microsoft.Xna.Framework.Color.Black * 0.35f * fAlpha, false);
        }

        public void _InGameMenu_RenderSystemCategorySelect(float fScale, float fAlpha, float fYPos, string sTextID, InGameMenu.SystemView.Categories enCategory, Color cThisCol)
        {
            string sText = this.MiscTextLibrary_GetText("Menus", sTextID);
            SpriteFont font = FontManager.Reg7;
            if (CAS.TranslationExists("Menus", sTextID))
                font = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7);


            Color cThis = Microsoft.Xna.Framework.Color.DimGray;
            if (this.xInGameMenu.xSystemView.enMenuLevel == InGameMenu.SystemView.MenuLevel.Category)
                cThis = Microsoft.Xna.Framework.Color.DarkGray;

            if (this.xInGameMenu.xSystemView.enSelectedCategory == enCategory)
            {
                spriteBatch.Draw(InGameMenu.txCursor_Category, new Vector2(211f, fYPos),
                    null, cThisCol * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txCursor_Category.Bounds.Center), fScale, SpriteEffects.None, 0f);

                if (cThisCol == Microsoft.Xna.Framework.Color.White)
                    cThis = Microsoft.Xna.Framework.Color.White;
            }
            this._RenderMaster_RenderTextWithOutline(font, sText, new Vector2(222f, fYPos),
                new Vector2(0, font.MeasureString(sText).Y / 2f), fScale, cThis * fAlpha, Microsoft.Xna.Framework.Color.Black * 0.35f * fAlpha, false);
        }

        public void _InGameMenu_RenderGenericScrollbar(Vector2 v2TopLeft, float fScale, Color cColor, float fAlpha,
            int iScrollBarTotalSize, int iTotalRows, int iRowsVisibleAtOnce, int iScrollOffset)
        {
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Background, v2TopLeft,
                new Rectangle?(new Rectangle(0, 0, 9, 9)), cColor * fAlpha, 0f, new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Background, v2TopLeft + new Vector2(0f, 9f),
                new Rectangle?(new Rectangle(0, 9, 9, 1)), cColor * fAlpha, 0f, new Vector2(0f, 0f),
                Utility.Vector2_ToInts(fScale * new Vector2(1f, iScrollBarTotalSize - 18)), SpriteEffects.None, 0f);
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Background, v2TopLeft + new Vector2(0f, iScrollBarTotalSize - 9),
                new Rectangle?(new Rectangle(0, 183, 9, 9)), cColor * fAlpha, 0f, new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
            int iBarArea = iScrollBarTotalSize - 16;
            float fScrollUnits = iBarArea / (float)iTotalRows;
            int iBarSize = (int)((iBarArea / (float)iTotalRows) * iRowsVisibleAtOnce);
            if (iTotalRows == 0)
                iBarSize = iBarArea;
            if (iBarSize > iBarArea)
                iBarSize = iBarArea;
            int overallOffsetPixels = (int)(iScrollOffset * fScrollUnits);
            if ((iScrollOffset + iRowsVisibleAtOnce) >= iTotalRows)
                overallOffsetPixels = iBarArea - iBarSize;
            Vector2 v2KnobTopLeft = v2TopLeft + new Vector2(0f, 8 + overallOffsetPixels);
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, v2KnobTopLeft,
                new Rectangle?(new Rectangle(0, 0, 9, 2)), cColor * fAlpha, 0f, new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, v2KnobTopLeft + new Vector2(0f, 2f),
                new Rectangle?(new Rectangle(0, 0, 9, iBarSize - 4)), cColor * fAlpha, 0f, new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, v2KnobTopLeft + new Vector2(0f, iBarSize - 2),
                new Rectangle?(new Rectangle(0, 0, 9, 2)), cColor * fAlpha, 0f, new Vector2(0f, 0f), fScale, SpriteEffects.None, 0f);
        }
    }
    #endregion
}
