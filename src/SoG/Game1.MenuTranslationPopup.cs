/*
 * Draws the translation popup of the main menu in one of two forms. One form lays out measured
 * sprite-font text, and the other lays out pre-rendered textures. Both forms add up a total height
 * from the title, info and choice areas and center the panel on v2MidPos. While fading in, they
 * push the panel down. They stretch a cropped middle texture between a top piece and a bottom
 * piece. Then they draw the choices, centered on x 174, with the selected index in white, or they
 * draw one override line instead.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Text form of the popup. The info string is cut to 303 pixels wide before it is measured,
        /// so the info box grows with the cut text. Choice heights all follow the height of the
        /// first choice.
        /// </summary>
        public void _Menu_TranslationPopup_Render(SpriteBatch spriteBatch, float fAlpha, Vector2 v2MidPos, string sTitle, SpriteFont fontTitle, string sInfo, SpriteFont fontInfo, List<string> lsChoices, SpriteFont fontChoices, int iChosenChoise, string sChoiseOverrideText = "")
        {
            Color normalColor = Color.Gray * 0.75f;
            Color chosenColor = normalColor;
            Color outlineColorNormal = new Color(16, 86, 117) * fAlpha;
            Color outlineColorChosen = new Color(21, 62, 81) * fAlpha;
            //Cut off the text
            sInfo = Utility.String_CutToSize(sInfo, 303, fontInfo, false);
            //CalculateSizes
            int iInfoHeight = (int)fontInfo.MeasureString(sInfo).Y + 10;
            int iChoiceHeight = 0;
            int iSpaceBetweenChoices = -2;
            if (lsChoices.Count > 0)
            {
                // For example, with 20-pixel lines and three choices, the area is (20 - 2) * 3 =
                // 54 pixels.
                iChoiceHeight = (int)(fontChoices.MeasureString(lsChoices[0]).Y + iSpaceBetweenChoices) * lsChoices.Count;
            }
            // The 76 pixels sit above the info box, 12 separate info from choices and 20 pad the
            // bottom. With info 40 and choices 54, the total is 76 + 40 + 12 + 54 + 20 = 202.
            int iPopUpHeight = 76 + iInfoHeight + 12 + iChoiceHeight + 20;
            //Offset position by alpha (for opening effect)
            if (fAlpha < 1f)
            {
                // The panel slides up into place as fAlpha grows. At 0.5 it sits 10 pixels low,
                // and at 1 it is not offset.
                v2MidPos.Y = v2MidPos.Y + (int)((1f - fAlpha) * 20f);
            }
            //Set positions
            Vector2 v2UpperLeft = v2MidPos - new Vector2(175f, iPopUpHeight / 2);
            // The middle piece fills what the fixed 74-pixel top and 71-pixel allowance leave. For
            // a 202-pixel popup that is 57 pixels.
            int iMidPartHeight = iPopUpHeight - 74 - 71;
            //Render mainparts
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_MainTop, v2UpperLeft, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            // The source rectangle crops the middle texture to iMidPartHeight rows instead of
            // scaling it, so the panel grows by showing more of the texture.
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_MainMid, v2UpperLeft + new Vector2(9f, 74f), new Rectangle?(new Rectangle(0, 0, 329, iMidPartHeight)), Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_MainBot, v2UpperLeft + new Vector2(-1, 74 + iMidPartHeight), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_ReadingGirl, v2UpperLeft + new Vector2(158, 40), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            //Bubble
            int iBubbleWidth = (int)fontTitle.MeasureString(sTitle).X + 18;
            // Subtracting half the width centers the bubble on x 174 within the panel.
            Vector2 v2BubbleUpperLeft = v2UpperLeft + new Vector2(174f - iBubbleWidth / 2, 16f);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_BubbleLeft, v2BubbleUpperLeft, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_BubbleMid, v2BubbleUpperLeft + new Vector2(18, 0f), new Rectangle?(new Rectangle(0, 0, iBubbleWidth - 36, 23)), Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_BubbleRight, v2BubbleUpperLeft + new Vector2(iBubbleWidth - 18, 0f), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_BubbleTwirp, v2UpperLeft + new Vector2(182f, 37f), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            // The title is drawn at the bubble's center, using half its measured size, rounded to
            // ints, as the origin.
            this._RenderMaster_RenderTextWithOutline(fontTitle, sTitle, v2BubbleUpperLeft + new Vector2(iBubbleWidth / 2, 12f), Utility.Vector2_ToInts(fontTitle.MeasureString(sTitle) / 2f), 1f, new Color(219, 244, 254) * fAlpha, outlineColorNormal, false);
            //Info
            Vector2 v2InfoUpperLeft = v2UpperLeft + new Vector2(17f, 76f);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_InfoTop, v2InfoUpperLeft, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            // The middle of the info box spans from 6 to iInfoHeight - 6, with the top and bottom
            // caps covering 6 pixels at each end.
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_InfoMid, v2InfoUpperLeft + new Vector2(0f, 6f), new Rectangle?(new Rectangle(0, 0, 313, iInfoHeight - 12)), Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_InfoBot, v2InfoUpperLeft + new Vector2(0f, iInfoHeight - 6), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(fontInfo, sInfo, v2InfoUpperLeft + new Vector2(5f, 5f), Color.White * fAlpha);
            //Render choices
            Vector2 v2ChoicesUpperLeft = v2UpperLeft + new Vector2(174f, iInfoHeight + 76 + 17);

            // An empty override text means the choice list is drawn. Any other text replaces the
            // whole list with that single line.
            if (sChoiseOverrideText == "")
            {
                for (int i = 0; i < lsChoices.Count; i++)
                {
                    int iCurrentHeight = (int)fontChoices.MeasureString(lsChoices[i]).Y;
                    // Only the line matching iChosenChoise turns white. An index outside the list
                    // leaves every line gray.
                    chosenColor = (iChosenChoise == i) ? Color.White * fAlpha : normalColor;
                    _RenderMaster_RenderTextWithOutline(fontChoices, lsChoices[i], v2ChoicesUpperLeft, Utility.Vector2_ToInts(
                        fontChoices.MeasureString(lsChoices[i]) / 2f), 1f, chosenColor * fAlpha,
                        (chosenColor == normalColor) ? outlineColorChosen : outlineColorNormal, false);

                    // Each line moves down by its own measured height plus the negative gap.
                    v2ChoicesUpperLeft.Y = v2ChoicesUpperLeft.Y + (iCurrentHeight + iSpaceBetweenChoices);
                }
            }
            else
            {
                SpriteFont font = FontManager.GetFont(FontManager.FontType.Bold10);
                // The override line sits near the vertical middle of the space the choices would
                // fill, lifted 10 pixels. With no choices it lands 10 pixels above the choice
                // start.
                v2ChoicesUpperLeft.Y = v2ChoicesUpperLeft.Y + iChoiceHeight / 2 - 10;
                _RenderMaster_RenderTextWithOutline(font, sChoiseOverrideText, v2ChoicesUpperLeft, Utility.Vector2_ToInts(font.MeasureString(sChoiseOverrideText) / 2f), 1f, Color.White * fAlpha,
                            (chosenColor == normalColor) ? outlineColorChosen : outlineColorNormal, false);
            }
        }




        /// <summary>
        /// Texture form of the popup. Heights come from the pixel heights of the textures. txTitle
        /// may be null, in which case the title contributes no height and is not drawn.
        /// </summary>
        public void _Menu_TranslationPopup_Render(SpriteBatch spriteBatch, float fAlpha, Vector2 v2MidPos, Texture2D txTitle, List<Texture2D> ltxInfo, List<Texture2D> ltxChoices, int iChosenChoise, string sChoiseOverrideText = "")
        {
            Color normalColor = Color.Gray * 0.75f;
            Color chosenColor = normalColor;
            Color outlineColorNormal = new Color(16, 86, 117) * fAlpha;
            Color outlineColorChosen = new Color(21, 62, 81) * fAlpha;
            //CalculateSizes
            int iInfoHeight = 0;
            foreach (Texture2D tx in ltxInfo)
                iInfoHeight += tx.Height;
            // Six extra pixels pad the stacked info textures.
            iInfoHeight += 6;

            int iTitleHeight = 0;
            if (txTitle != null)
                iTitleHeight = txTitle.Height;

            int iChoiceHeight = 0;
            // Unlike the text form, choices here are separated by a positive 6-pixel gap, sized
            // from the first choice texture.
            int iSpaceBetweenChoices = 6;
            if (ltxChoices.Count > 0)
                iChoiceHeight = (ltxChoices[0].Height + iSpaceBetweenChoices) * ltxChoices.Count;

            // The base is 49 pixels plus the title height. For example, a title of 30, two
            // 20-pixel info textures (46 with padding) and two 16-pixel choices ((16 + 6) * 2 =
            // 44) give 49 + 30 + 46 + 12 + 44 + 20 = 201.
            int iPopUpHeight = 49 + iTitleHeight + iInfoHeight + 12 + iChoiceHeight + 20;
            //Offset position by alpha (for opening effect)
            if (fAlpha < 1f)
            {
                v2MidPos.Y = v2MidPos.Y + (int)((1f - fAlpha) * 20f);
            }
            //Set positions
            Vector2 v2UpperLeft = v2MidPos - new Vector2(175f, iPopUpHeight / 2);
            // The middle piece height here subtracts the 49-pixel base and the 71-pixel allowance.
            // For 201 that gives 81.
            int iMidPartHeight = iPopUpHeight - 49 - 71;
            //Render mainparts
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_MainTop, v2UpperLeft, null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_MainMid, v2UpperLeft + new Vector2(9f, 74f), new Rectangle?(new Rectangle(0, 0, 329, iMidPartHeight)), Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_MainBot, v2UpperLeft + new Vector2(-1, 74 + iMidPartHeight), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(xGlobalData.xMainMenuData.txLanguageBrowser_PopUp_ReadingGirl, v2UpperLeft + new Vector2(155, 15), null, Color.White * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            //Title
            if (txTitle != null)
            {
                // The title is placed at x 174 and at half its own height below the panel top.
                Vector2 v2TitleCenter = v2UpperLeft + new Vector2(174f, txTitle.Height / 2);
                spriteBatch.Draw(txTitle, v2TitleCenter, null, Color.White * fAlpha, 0f, Utility.PointToVector2(txTitle), 1f, SpriteEffects.None, 0f);
            }
            //Info
            Vector2 v2InfoUpperLeft = v2UpperLeft + new Vector2(17f, 49f + iTitleHeight);
            int iAddHeight = 0;
            // Info textures are stacked top to bottom, and iAddHeight keeps the running height of
            // the ones already drawn.
            for (int i = 0; i < ltxInfo.Count; i++)
            {
                // Each texture is positioned at half its width and half its height from the
                // stack's left edge and current offset.
                spriteBatch.Draw(ltxInfo[i], v2InfoUpperLeft + new Vector2(ltxInfo[i].Width / 2, ltxInfo[i].Height / 2 + iAddHeight), null, Color.White * fAlpha, 0f, Utility.PointToVector2(ltxInfo[i]), 1f, SpriteEffects.None, 0f);
                iAddHeight += ltxInfo[i].Height;
            }
            //Render choices
            Vector2 v2ChoicesUpperLeft = v2UpperLeft + new Vector2(174f, iInfoHeight + 49 + iTitleHeight + 10);

            if (sChoiseOverrideText == "")
            {
                for (int i = 0; i < ltxChoices.Count; i++)
                {
                    int iCurrentHeight = ltxChoices[i].Height;
                    chosenColor = (iChosenChoise == i) ? Color.White * fAlpha : normalColor;
                    // The drawn color multiplies chosenColor by fAlpha, and each texture is placed
                    // half its height below the current y.
                    spriteBatch.Draw(ltxChoices[i], v2ChoicesUpperLeft + new Vector2(0, ltxChoices[i].Height / 2), null, chosenColor * fAlpha, 0f, Utility.PointToVector2(ltxChoices[i]), 1f, SpriteEffects.None, 0f);
                    // The next choice moves down by this texture's height plus the 6-pixel gap.
                    v2ChoicesUpperLeft.Y = v2ChoicesUpperLeft.Y + (iCurrentHeight + iSpaceBetweenChoices);
                }
            }
            else
            {
                SpriteFont font = FontManager.GetFont(FontManager.FontType.Bold10);
                // This uses the same override placement as the text form: the middle of the choice
                // space, lifted 10 pixels.
                v2ChoicesUpperLeft.Y = v2ChoicesUpperLeft.Y + iChoiceHeight / 2 - 10;
                _RenderMaster_RenderTextWithOutline(font, sChoiseOverrideText, v2ChoicesUpperLeft,
                    Utility.Vector2_ToInts(font.MeasureString(sChoiseOverrideText) / 2f), 1f,
                    Color.White * fAlpha, (chosenColor == normalColor) ? outlineColorChosen : outlineColorNormal, false);
            }
        }
    }
}
