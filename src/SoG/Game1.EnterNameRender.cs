/*
 * Draws the character-creation name screen inside a content box: a portrait backdrop, the
 * pre-rendered character preview, a gender icon, the name field and two buttons. The typed text is
 * read each frame from the "EnterName" text input. iMultiplayerSetPasswordSelection decides what
 * is lit. At 0 the field is white with its caret, and a press-enter notice appears while movement
 * is ignored during text input. At 1 or 2 one button is lit. Dimmed parts use Gray at 80%, and
 * every draw is faded by fCurrentMenuAlpha.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;


namespace SoG
{
    public partial class Game1
    {
        public void _Menu_EnterName_Render(SpriteBatch spriteBatch)
        {
            float fAlpha = xGlobalData.xMainMenuData.fCurrentMenuAlpha;
            _Menu_RenderContentBox(spriteBatch, fAlpha, new Rectangle(234, 95, 173, 167));

            spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_PortraitBkg, new Vector2(299, 109), null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            GlobalData.MainMenu.CharacterDisplay xRenderData = xGlobalData.xMainMenuData.xCreationDisplay;

            spriteBatch.Draw(xRenderData.rt2dPreRender, new Vector2(299 + 22, 109 + 41), null, Color.White * fAlpha, 0, new Vector2(75, 75), 1, SpriteEffects.None, 0);

            if (xRenderData.bIsMale)
            {
                // Each gender icon's origin is the centre of its bounds, so the icon is centred on
                // its position. Male and female use slightly different spots.
                spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_GenderMale, new Vector2(330, 153), null, Color.White * fAlpha, 0, Utility.PointToVector2(xGlobalData.xMainMenuData.txChar_GenderMale.Bounds.Center), 1, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(xGlobalData.xMainMenuData.txChar_GenderFemale, new Vector2(332, 152), null, Color.White * fAlpha, 0, Utility.PointToVector2(xGlobalData.xMainMenuData.txChar_GenderFemale.Bounds.Center), 1, SpriteEffects.None, 0);
            }

            Color xColBadEntry = Color.Gray * 0.8f;

            spriteBatch.Draw(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_EnterName, new Vector2(269, 167) + new Vector2(52, 7), null, Color.White * fAlpha, 0, Utility.PointToVector2(RenderMaster.xLocalizedTextures.txMainMenu_CharacterCreation_EnterName), 1, SpriteEffects.None, 0);
            SpriteFont Font = fontBase;
            string sText = xTextInputMaster.lxActiveInputs["EnterName"].sInput;
            Vector2 v2Origin = new Vector2(321, 198);
            if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 0)
            {
                //White Name

                Vector2 v2Marker = v2Origin - Utility.Vector2_ToInts(Font.MeasureString(sText) / 2);
                // Empty text measures no height. The caret is therefore raised by half the height
                // of "I" so it sits where a centred line would.
                if (sText == "") v2Marker.Y -= (int)(Font.MeasureString("I").Y / 2);

                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_PasswordBox, new Vector2(320 - 72, 189), null, Color.White * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(Font, sText, v2Origin, Color.White * fAlpha, 0, Utility.Vector2_ToInts(Font.MeasureString(sText) / 2), 1, SpriteEffects.None, 0);

                xTextInputMaster.lxActiveInputs["EnterName"].RenderMarker(spriteBatch, v2Marker, Font, Color.White * fAlpha, 30);

                if (xInput_Menu.IgnoreMovementDuringTextInput)
                {
                    // When a translation exists, the text is given a 200 pixel limit in the
                    // SmallTitle category font; otherwise it uses Bold8Spacing1. The measuring
                    // below then uses the same font as the drawing.
                    string sText2 = MiscTextLibrary_GetText("Menus", "MainMenu_PressEnter"); SpriteFont Font2 = FontManager.Bold8Spacing1;
                    if (CAS.TranslationExists("Menus", "MainMenu_PressEnter")) { sText2 = Utility.String_CutToSize(sText2, 200, FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1)); 
                        Font2 = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1); }
                    else { sText2 = Utility.String_CutToSize(sText2, 200, Font2); }
                    Vector2 v2Medu = Font2.MeasureString(sText2);
                    // The notice is the text size plus 10 by 3 pixels, centred on y 195, with its
                    // arrow on the left edge facing the field. The text is inset 5 pixels at x
                    // 429. For text measuring 120 by 10, the box is (424,190,130,13).
                    _Menu_RenderNotice(spriteBatch, 1, new Rectangle(424, 195 - (int)v2Medu.Y / 2, (int)v2Medu.X + 10, (int)v2Medu.Y + 3), true);
                    _RenderMaster_RenderTextWithOutline(Font2, sText2, new Vector2(429, 198 - (int)v2Medu.Y / 2), Vector2.Zero, 1, Color.White * fAlpha, GlobalData.MainMenu.MainMenuOutlineBlue * 0.8f, false);
                }

            }
            else
            {
                spriteBatch.Draw(xGlobalData.xMainMenuData.txMP_PasswordBox, new Vector2(320 - 72, 189), null, xColBadEntry * fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(Font, sText, v2Origin, xColBadEntry * fAlpha, 0, Utility.Vector2_ToInts(Font.MeasureString(sText) / 2), 1, SpriteEffects.None, 0);
            }


            Color cButtonLeft = Color.White; Color cButtonRight = Color.White;
            Texture2D txLeft = RenderMaster.xLocalizedTextures.txMainMenu_Back; Texture2D txRight = RenderMaster.xLocalizedTextures.txMainMenu_Start;
            // Half of each width plus 4 pixels sets how far each button centre sits from x 320.
            // The left offset comes from the Start texture, which is drawn on the left, and the
            // right offset from Back.
            int ix = txLeft.Width + 16; int iy = txRight.Width + 16;
            // Selection 1 lights the button left of centre and 2 the one right of it. Any other
            // value, 0 included, greys both while the field has focus.
            if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 1) { cButtonLeft = Color.White; } else { cButtonLeft = xColBadEntry; }
            _Menu_RenderButton(spriteBatch, new Vector2(320 - iy / 2 - 4, 214 + 14), cButtonLeft * fAlpha, RenderMaster.xLocalizedTextures.txMainMenu_Start);
            if (xGlobalData.xMainMenuData.iMultiplayerSetPasswordSelection == 2) { cButtonRight = Color.White; } else { cButtonRight = xColBadEntry; }
            _Menu_RenderButton(spriteBatch, new Vector2(320 + ix / 2 + 4, 214 + 14), cButtonRight * fAlpha, RenderMaster.xLocalizedTextures.txMainMenu_Back);
        }
    }
}
