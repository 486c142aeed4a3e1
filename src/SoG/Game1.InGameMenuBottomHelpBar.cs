using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using System.Windows.Forms;

#if STEAMWORKS
using Steamworks;
#endif
namespace SoG
{
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
        public void _InGameMenu_RenderBotHelpBar( Vector2 v2Center, float fAlpha, float fScale, params InGameMenu.HelpBarBotEntry[] axEntriesBot )
        {
            //Draw the background to the entire thing.
            this.spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot, v2Center, null, Color.White*fAlpha, 0.0f,
                Utility.PointToVector2(InGameMenu.txWindow_HelpBarBot.Bounds.Center), fScale, SpriteEffects.None, 0.0f);


            bool bControlIs360 = xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360;

            SpriteFont sfontToUse = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            float fTotalWidth = 0.0f;
            for (int i = 0; i < axEntriesBot.Length; i++)
            {
                sfontToUse = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                if (axEntriesBot[i].bIsTranslated)
                {
                    sfontToUse = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                }
                fTotalWidth += axEntriesBot[i].MeasureWidth(bControlIs360, sfontToUse);
            }
            float fAtDepth = 0.0f;
            for (int i = 0; i < axEntriesBot.Length; i++)
            {
                Vector2 v2Draw = Utility.Vector2_ToInts(new Vector2(v2Center.X - fTotalWidth / 2.0f + fAtDepth, v2Center.Y - 7.0f));
                //Render it.
                if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
                {
                    //Try to get the key designation first.
                    Texture2D txSpecialKey = Utility.GetTextureFromKeyboardKey(axEntriesBot[i].xButton.Key);
                    if (txSpecialKey != null)
                    {
                        //Magical key.
                        float fKeyWidth = txSpecialKey.Width;
                        spriteBatch.Draw(txSpecialKey, v2Draw + new Vector2(0.0f, 2.0f), null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        sfontToUse = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                        if (axEntriesBot[i].bIsTranslated)
                        {
                            sfontToUse = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                        }
                        _RenderMaster_RenderTextWithOutline(sfontToUse, axEntriesBot[i].sAction, v2Draw + new Vector2(7.0f + fKeyWidth, 0.0f), Vector2.Zero, 1.0f, Color.White * fAlpha, Color.Black * fAlpha * 0.7f, false);

                        fAtDepth += axEntriesBot[i].MeasureWidth(bControlIs360, sfontToUse);
                    }
                    else
                    {
                        float fKeyWidth = FontManager.Reg7.MeasureString(axEntriesBot[i].sKeyString).X;
                        //Write a key for crying out loud.
                        //Render the background.
                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyLeft, v2Draw + new Vector2(0.0f, 1.0f), null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyMid, v2Draw + new Vector2(4.0f, 1.0f), new Rectangle(0, 0, (int)fKeyWidth + 2, 14), Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyRight, v2Draw + new Vector2(6.0f + fKeyWidth, 1.0f), null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        spriteBatch.DrawString(FontManager.Reg7, axEntriesBot[i].sKeyString, v2Draw + new Vector2(5.0f, 0.0f), Color.Black * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        sfontToUse = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                        if (axEntriesBot[i].bIsTranslated)
                        {
                            sfontToUse = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                        }
                        spriteBatch.DrawString(sfontToUse, axEntriesBot[i].sAction, v2Draw + new Vector2(13.0f + fKeyWidth, 0.0f), Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        _RenderMaster_RenderTextWithOutline(sfontToUse, axEntriesBot[i].sAction, v2Draw + new Vector2(13.0f + fKeyWidth, 0.0f), Vector2.Zero, 1.0f, Color.White * fAlpha, Color.Black * fAlpha * 0.7f, false);

                        fAtDepth += axEntriesBot[i].MeasureWidth(bControlIs360, sfontToUse);
                    }
                }
                else if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
                {
                    //Easy.
                    Texture2D txSpecialKey = Utility.GetTextureFromGamepadButton(axEntriesBot[i].xButton.Button);

                    float fKeyWidth = txSpecialKey.Width;
                    spriteBatch.Draw(txSpecialKey, v2Draw + new Vector2(0.0f, 2.0f), null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                    sfontToUse = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    if (axEntriesBot[i].bIsTranslated)
                    {
                        sfontToUse = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                    }
                    _RenderMaster_RenderTextWithOutline(sfontToUse, axEntriesBot[i].sAction, v2Draw + new Vector2(7.0f + fKeyWidth, 0.0f), Vector2.Zero, 1.0f, Color.White * fAlpha, Color.Black * fAlpha * 0.7f, false);

                    fAtDepth += axEntriesBot[i].MeasureWidth(bControlIs360, sfontToUse);
                }
            }
        }

        public void _InGameMenu_RenderBotHelpBar_Vertical(Vector2 v2Center, float fAlpha, float fScale, params InGameMenu.HelpBarBotEntry[] axEntriesBot)
        {
            bool bControlIs360 = xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Gamepad360;

            SpriteFont sfontToUse = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            float fTotalWidth = 0.0f;
            for (int i = 0; i < axEntriesBot.Length; i++)
            {
                if (axEntriesBot[i].bIsTranslated)
                {
                    sfontToUse = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                }
                fTotalWidth += axEntriesBot[i].MeasureWidth(bControlIs360, sfontToUse);
            }
            float fAtDepth = 0.0f;
            for (int i = 0; i < axEntriesBot.Length; i++)
            {
                Vector2 v2Draw = Utility.Vector2_ToInts(v2Center + new Vector2(0.0f, fAtDepth));
                //Render it.
                if (xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Keyboard)
                {
                    //Try to get the key designation first.
                    Texture2D txSpecialKey = Utility.GetTextureFromKeyboardKey(axEntriesBot[i].xButton.Key);
                    if (txSpecialKey != null)
                    {
                        //Magical key.
                        float fKeyWidth = txSpecialKey.Width;
                        spriteBatch.Draw(txSpecialKey, v2Draw + new Vector2(0.0f, 2.0f), null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        sfontToUse = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                        if (axEntriesBot[i].bIsTranslated)
                        {
                            sfontToUse = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                        }
                        _RenderMaster_RenderTextWithOutline(sfontToUse, axEntriesBot[i].sAction, v2Draw + new Vector2(7.0f + fKeyWidth, 0.0f), Vector2.Zero, 1.0f, Color.White * fAlpha, Color.Black * fAlpha * 0.7f, false);
                    }
                    else
                    {
                        float fKeyWidth = FontManager.Reg7.MeasureString(axEntriesBot[i].sKeyString).X;
                        //Write a key for crying out loud.
                        //Render the background.
                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyLeft, v2Draw + new Vector2(0.0f, 1.0f), null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyMid, v2Draw + new Vector2(4.0f, 1.0f), new Rectangle(0, 0, (int)fKeyWidth + 2, 14), Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyRight, v2Draw + new Vector2(6.0f + fKeyWidth, 1.0f), null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        spriteBatch.DrawString(FontManager.Reg7, axEntriesBot[i].sKeyString, v2Draw + new Vector2(5.0f, 0.0f), Color.Black * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        sfontToUse = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                        if (axEntriesBot[i].bIsTranslated)
                        {
                            sfontToUse = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                        }
                        spriteBatch.DrawString(sfontToUse, axEntriesBot[i].sAction, v2Draw + new Vector2(13.0f + fKeyWidth, 0.0f), Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                        _RenderMaster_RenderTextWithOutline(sfontToUse, axEntriesBot[i].sAction, v2Draw + new Vector2(13.0f + fKeyWidth, 0.0f), Vector2.Zero, 1.0f, Color.White * fAlpha, Color.Black * fAlpha * 0.7f, false);
                    }
                }
                else if (xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
                {
                    //Easy.
                    Texture2D txSpecialKey = Utility.GetTextureFromGamepadButton(axEntriesBot[i].xButton.Button);

                    float fKeyWidth = txSpecialKey.Width;
                    spriteBatch.Draw(txSpecialKey, v2Draw + new Vector2(0.0f, 2.0f), null, Color.White * fAlpha, 0.0f, Vector2.Zero, fScale, SpriteEffects.None, 0.0f);
                    sfontToUse = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    if (axEntriesBot[i].bIsTranslated)
                    {
                        sfontToUse = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                    }
                    _RenderMaster_RenderTextWithOutline(sfontToUse, axEntriesBot[i].sAction, v2Draw + new Vector2(7.0f + fKeyWidth, 0.0f), Vector2.Zero, 1.0f, Color.White * fAlpha, Color.Black * fAlpha * 0.7f, false);
                }

                fAtDepth += 22.0f;
            }
        }
    }
}
