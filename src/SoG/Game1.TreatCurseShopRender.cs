using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Steamworks;
#if WINDOWS
using System.Net.Sockets;
#endif

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public void _ShopMenu_Render_TreatCurseAssign(float fScale, float fAlpha)
        {
            Vector2 Main = new Vector2 (357, 180);
            Vector2 Top = new Vector2(357, 72);
            Color White = Color.White;
            Color Gray = Color.Gray;

            Texture2D Header = RogueLikeUniqueResources.txRogueLike_Treats_MuffinHeader;
            if (xShopMenu.enCurrentMenu == ShopMenu.ShopType.CurseMenu)
            {
                Header = RogueLikeUniqueResources.txRogueLike_Treats_CandyHeader;
            }

            this.spriteBatch.Draw(ShopMenu.txPotionAssign_Main, Main, null, (xShopMenu.xTreatCurseMenu.bInSlotSelect ? Gray : White) * fAlpha, 0f, Utility.PointToVector2(ShopMenu.txPotionAssign_Main), fScale, SpriteEffects.None, 0);
            this.spriteBatch.Draw(Header, Top, null, Color.White * fAlpha, 0f, Utility.PointToVector2(Header), fScale, SpriteEffects.None, 0);
            int iMaxTreatCurseSlots = xShopMenu.xTreatCurseMenu.lenTreatCursesAvailable.Count;
            List<RogueLikeMode.TreatsCurses> lenActiveTreatsCurses = CAS.WorldRogueLikeData.GetTreatsAndCursesAsList();
            for (int i = 0; i < iMaxTreatCurseSlots; i++)
            {
                RogueLikeMode.TreatsCurses enTreats = xShopMenu.xTreatCurseMenu.lenTreatCursesAvailable[i];
                string sName;
                string sDescription;
                float fValue;
                _RogueLike_GetTreatCurseInfo(enTreats, out sName, out sDescription, out fValue);
                Vector2 vSlotPosition = new Vector2(198, 97);
                vSlotPosition.X += (i % 5) * 65;
                vSlotPosition.Y += (i / 5) * 57;

                Vector2 vIconPosition = vSlotPosition + new Vector2(29, 20);
                

                Color ColorToUse = (!xShopMenu.xTreatCurseMenu.bInSlotSelect && !xShopMenu.xTreatCurseMenu.bInClientNotice && xShopMenu.iShopPosition == i ? White : Gray);

                this.spriteBatch.Draw(InGameMenu.txItemBackground, vSlotPosition, null, ColorToUse * fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                Texture2D texture2D3 = (xShopMenu.iShopPosition == i ? RogueLikeUniqueResources.txRogueLike_Village_PerkActive : RogueLikeUniqueResources.txRogueLike_Village_PerkEmpty);
                Texture2D EnchanementIcon = _RogueLike_GetTreatCurseTexture(enTreats);

                this.spriteBatch.Draw(texture2D3, vIconPosition, null, ColorToUse * fAlpha, 0f, Utility.PointToVector2(texture2D3), 1f, SpriteEffects.None, 0f);
                this.spriteBatch.Draw(EnchanementIcon, vIconPosition, null, ColorToUse * fAlpha, 0f, Utility.PointToVector2(EnchanementIcon), 1f, SpriteEffects.None, 0f);

                if (lenActiveTreatsCurses.Contains(enTreats))
                {
                    this.spriteBatch.Draw(InGameMenu.txItem_EquippedE, vIconPosition + new Vector2(20f, -15f), null, ColorToUse * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txItem_EquippedE), 1f, SpriteEffects.None, 0f);
                }

                string sValue = (int)System.Math.Round(fValue * 100f) + "%";
                if (fValue >= 0)
                {
                    sValue = "+" + sValue;
                }

                SpriteFont sfTreatValue = FontManager.Bold8Spacing1;
                Color colorTreatValue;
                if (xShopMenu.iShopPosition == i)
                {
                    if (fValue < 0)
                    {
                        colorTreatValue = new Color(255, 101, 81);
                    }
                    else
                    {
                        colorTreatValue = new Color(144, 238, 144);
                    }
                }
                else
                {
                    if (fValue < 0)
                    {
                        colorTreatValue = new Color(148, 55, 42);
                    }
                    else
                    {
                        colorTreatValue = new Color(100, 161, 100);
                    }
                }

                this.spriteBatch.DrawString(sfTreatValue, sValue, new Vector2(43, 51) + vSlotPosition, Color.Black * fAlpha * .5f, 0f, Utility.Vector2_ToInts(sfTreatValue.MeasureString(sValue)), fScale, SpriteEffects.None, 0f);
                this.spriteBatch.DrawString(sfTreatValue, sValue, new Vector2(42, 50) + vSlotPosition, colorTreatValue * fAlpha, 0f, Utility.Vector2_ToInts(sfTreatValue.MeasureString(sValue)), fScale, SpriteEffects.None, 0f);

                if (xShopMenu.iShopPosition == i)
                {
                    _InGameMenu_RenderTreatCurseDetails(fScale, fAlpha, (xShopMenu.xTreatCurseMenu.bInSlotSelect ? Gray : White), xShopMenu.xTreatCurseMenu.lenTreatCursesAvailable[i], new Vector2(-56, -66));

                    if (xShopMenu.xTreatCurseMenu.enConflict != RogueLikeMode.TreatsCurses.None)
                    {
                        this.spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Treats_IncompatibleBubble, vIconPosition + new Vector2(0, -20), null, Color.White * fAlpha, 0, new Vector2 (21, 46), fScale, SpriteEffects.None, 0);

                        EnchanementIcon = _RogueLike_GetTreatCurseTexture(xShopMenu.xTreatCurseMenu.enConflict);

                        this.spriteBatch.Draw(texture2D3, vIconPosition + new Vector2(1, -47), null, ColorToUse * fAlpha, 0f, Utility.PointToVector2(texture2D3), 1f, SpriteEffects.None, 0f);
                        this.spriteBatch.Draw(EnchanementIcon, vIconPosition + new Vector2(1, -47), null, ColorToUse * fAlpha, 0f, Utility.PointToVector2(EnchanementIcon), 1f, SpriteEffects.None, 0f);

                        this.spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Treats_IncompatibleIcon, vIconPosition + new Vector2(1, -66), null, Color.White * fAlpha, 0, new Vector2(10, 10), fScale, SpriteEffects.None, 0);
                    }
                }
            }


            if (xShopMenu.xTreatCurseMenu.bInClientNotice == true)
            {
                string sCrafting = CAS.GetLibraryText("Menus", "TreatCurse_ClientsCantChange");
                SpriteFont sfCrafting = CAS.GetAppropriateFont("Menus", "TreatCurse_ClientsCantChange", FontManager.FontType.Reg7);

                sCrafting = Utility.String_CutToSize(sCrafting, 180, sfCrafting);

                Vector2 vPutCrafting = sfCrafting.MeasureString(sCrafting);

                Rectangle rRectangle = new Rectangle(340 - (int)(vPutCrafting.X / 2), 128, (int)vPutCrafting.X + 30, (int)vPutCrafting.Y + 20);
                GUI.RenderBoxTypeD(this.spriteBatch, 1f, rRectangle);

                this.spriteBatch.Draw(GUI.txWarningNotice, new Vector2(rRectangle.X + rRectangle.Width / 2, rRectangle.Top - 4), null, Color.White * fAlpha, 0f, Utility.PointToVector2(GUI.txWarningNotice), 1f, SpriteEffects.None, 0f);
                this.spriteBatch.DrawString(sfCrafting, sCrafting, new Vector2(rRectangle.X + 15 + 1, rRectangle.Y + 12 + 1), Color.Black * .3f * fAlpha);
                this.spriteBatch.DrawString(sfCrafting, sCrafting, new Vector2(rRectangle.X + 15, rRectangle.Y + 12), Color.White * fAlpha);
            }

            if (xShopMenu.xTreatCurseMenu.bInSlotSelect == true)
            {
                Vector2 PlatePosition = new Vector2(299, 124);

                this.spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Treats_Picker, PlatePosition, null, Color.White * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);

                for (int i = 0; i < 3; i++)
                {
                    RogueLikeMode.TreatsCurses enActive = CAS.WorldRogueLikeData.enCurseTreatSlot03;
                    if (i == 0)
                    {
                        enActive = CAS.WorldRogueLikeData.enCurseTreatSlot01;
                    }
                    else if (i == 1)
                    {
                        enActive = CAS.WorldRogueLikeData.enCurseTreatSlot02;
                    }

                    Color ColorToUse = Color.Gray;
                    Vector2 BackIconPosition = new Vector2(322 + i * 33, 147);
                    Vector2 FrontIconPosition = BackIconPosition + new Vector2(0, -30);
                    Texture2D BackIcon = RogueLikeUniqueResources.txRogueLike_Village_PerkEmpty;


                    if (xShopMenu.xTreatCurseMenu.iSlotSelection == i)
                    {
                        RogueLikeMode.TreatsCurses enSelected = xShopMenu.xTreatCurseMenu.lenTreatCursesAvailable[xShopMenu.iShopPosition];

                        ColorToUse = Color.White;

                        Texture2D EnchanementIconFront = _RogueLike_GetTreatCurseTexture(enSelected);

                        this.spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Village_PerkActive, FrontIconPosition, null, ColorToUse * fAlpha, 0f, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_Village_PerkActive), 1f, SpriteEffects.None, 0f);
                        this.spriteBatch.Draw(EnchanementIconFront, FrontIconPosition, null, ColorToUse * fAlpha, 0f, Utility.PointToVector2(EnchanementIconFront), 1f, SpriteEffects.None, 0f);
                    }


                    Texture2D EnchanementIcon = _RogueLike_GetTreatCurseTexture(enActive);


                    this.spriteBatch.Draw(BackIcon, BackIconPosition, null, ColorToUse * fAlpha, 0f, Utility.PointToVector2(BackIcon), 1f, SpriteEffects.None, 0f);
                    this.spriteBatch.Draw(EnchanementIcon, BackIconPosition, null, ColorToUse * fAlpha, 0f, Utility.PointToVector2(EnchanementIcon), 1f, SpriteEffects.None, 0f);

                    if (xShopMenu.xTreatCurseMenu.iSlotSelection == i)
                    {
                        int iFrame = (iTrueFrameUpdates / 4) % 8;

                        this.spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Treats_Arrow, FrontIconPosition + new Vector2(0, 20), new Rectangle(15 * iFrame, 0, 15, 19), ColorToUse * fAlpha, 0, new Vector2 (7, 14), 1f, SpriteEffects.None, 0);
                    }
                }

                float fMultiplier = Program.game.xGlobalData.WorldRelevantData.fScoreMultiplier;
                RogueLikeMode.TreatsCurses enCurrentTreat = CAS.WorldRogueLikeData.enCurseTreatSlot03;
                if (xShopMenu.xTreatCurseMenu.iSlotSelection == 0)
                {
                    enCurrentTreat = CAS.WorldRogueLikeData.enCurseTreatSlot01;
                }
                else if (xShopMenu.xTreatCurseMenu.iSlotSelection == 1)
                {
                    enCurrentTreat = CAS.WorldRogueLikeData.enCurseTreatSlot02;
                }
                string sName;
                string sDescription;
                float fValue;

                _RogueLike_GetTreatCurseInfo(enCurrentTreat, out sName, out sDescription, out fValue);

                fMultiplier -= fValue;

                _RogueLike_GetTreatCurseInfo(xShopMenu.xTreatCurseMenu.lenTreatCursesAvailable[xShopMenu.iShopPosition], out sName, out sDescription, out fValue);

                fMultiplier += fValue;

                string sNewMultiplier = ((int)System.Math.Round(fMultiplier * 100)).ToString();

                float fAchievementLimit = SpellVariable.Get(SpellVariable.Handle.Misc_Treat_AchievementDisabledThreshold);


                Color colorMultiplier = new Color(192, 253, 173);

                if (fMultiplier > 2f)
                {
                    colorMultiplier = new Color(95, 198, 64);
                }
                else if (fMultiplier < fAchievementLimit)
                {
                    colorMultiplier = new Color(231, 27, 27);
                }
                else if (fMultiplier < fAchievementLimit + ((1 - fAchievementLimit) * .25f))
                {
                    colorMultiplier = new Color(255, 211, 106);
                }
                else if (fMultiplier < fAchievementLimit + ((1 - fAchievementLimit) * .5f))
                {
                    colorMultiplier = new Color(254, 255, 129);
                }
                else if (fMultiplier < fAchievementLimit + ((1 - fAchievementLimit) * .75f))
                {
                    colorMultiplier = new Color(237, 253, 173);
                }
                Program.game._RenderMaster_RenderTextWithOutline(FontManager.Bold8Spacing1, sNewMultiplier + "%", PlatePosition + new Vector2(64f, 40f), Vector2.Zero, 1, colorMultiplier * fAlpha, Color.Black * fAlpha, false);

                if (fMultiplier < fAchievementLimit)
                {
                    string sCrafting = CAS.GetLibraryText("Menus", "TreatCurse_TrophyWarning");
                    SpriteFont sfCrafting = CAS.GetAppropriateFont("Menus", "TreatCurse_TrophyWarning", FontManager.FontType.Reg7);

                    sCrafting = sCrafting.Replace("[MULTIPLIER]", (fAchievementLimit * 100f).ToString());

                    sCrafting = Utility.String_CutToSize(sCrafting, 180, sfCrafting);

                    Vector2 vPutCrafting = sfCrafting.MeasureString(sCrafting);

                    Rectangle rRectangle = new Rectangle(340 - (int)(vPutCrafting.X / 2), 204, (int)vPutCrafting.X + 30, (int)vPutCrafting.Y + 20);
                    GUI.RenderBoxTypeD(this.spriteBatch, 1f, rRectangle);

                    this.spriteBatch.Draw(GUI.txWarningNotice, new Vector2(rRectangle.X + rRectangle.Width / 2, rRectangle.Top - 4), null, Color.White * fAlpha, 0f, Utility.PointToVector2(GUI.txWarningNotice), 1f, SpriteEffects.None, 0f);
                    this.spriteBatch.DrawString(sfCrafting, sCrafting, new Vector2(rRectangle.X + 15 + 1, rRectangle.Y + 12 + 1), Color.Black * .3f * fAlpha);
                    this.spriteBatch.DrawString(sfCrafting, sCrafting, new Vector2(rRectangle.X + 15, rRectangle.Y + 12), Color.White * fAlpha);
                }
            }

            Vector2 OptionsLocation = new Vector2(357, 280);
            this.spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot, OptionsLocation, null, Color.White * fAlpha, 0f, Utility.PointToVector2(InGameMenu.txWindow_HelpBarBot.Bounds.Center), fScale, SpriteEffects.None, 0);

            bool bGPMode = (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360);
            SpriteFont HelpBarFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            float offset2 = 0;

            for (int i = 0; i < xInGameMenu.axEntriesBot.Length; i++)
            {
                HelpBarFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                if (xInGameMenu.axEntriesBot[i].bIsTranslated == true)
                {
                    HelpBarFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                }

                offset2 += xInGameMenu.axEntriesBot[i].MeasureWidth(bGPMode, HelpBarFont);
            }

            float iMemoryHolder = 0;

            for (int i = 0; i < xInGameMenu.axEntriesBot.Length; i++)
            {
                Vector2 positionStart = Utility.Vector2_ToInts(new Vector2(OptionsLocation.X - offset2 / 2 + iMemoryHolder, OptionsLocation.Y - 7));

                if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Keyboard)
                {
                    float length = FontManager.Reg7.MeasureString(xInGameMenu.axEntriesBot[i].sKeyString).X;
                    this.spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyLeft, positionStart + new Vector2(0, 1), null, Color.White * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);

                    this.spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyMid, positionStart + new Vector2(4, 1), new Rectangle(0, 0, (int)length + 2, 14), Color.White * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);

                    this.spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyRight, positionStart + new Vector2(6 + length, 1), null, Color.White * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);

                    this.spriteBatch.DrawString(FontManager.Reg7, xInGameMenu.axEntriesBot[i].sKeyString, positionStart + new Vector2(5, 0), Color.Black * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);

                    HelpBarFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    if (xInGameMenu.axEntriesBot[i].bIsTranslated == true)
                    {
                        HelpBarFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                    }

                    this.spriteBatch.DrawString(HelpBarFont, xInGameMenu.axEntriesBot[i].sAction, positionStart + new Vector2(13 + length, 0), Color.White * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);

                    _RenderMaster_RenderTextWithOutline(HelpBarFont, xInGameMenu.axEntriesBot[i].sAction, positionStart + new Vector2(13 + length, 0), Vector2.Zero, 1, Color.White * fAlpha, Color.Black * fAlpha * .7f, false);

                    iMemoryHolder += xInGameMenu.axEntriesBot[i].MeasureWidth(bGPMode, HelpBarFont);
                }
                else if (xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
                {
                    Texture2D texButton = Utility.GetTextureFromGamepadButton(xInGameMenu.axEntriesBot[i].xButton.Button);
                    float length = texButton.Width;
                    this.spriteBatch.Draw(texButton, positionStart + new Vector2(0, 2), null, Color.White * fAlpha, 0, Vector2.Zero, fScale, SpriteEffects.None, 0);

                    HelpBarFont = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
                    if (xInGameMenu.axEntriesBot[i].bIsTranslated == true)
                    {
                        HelpBarFont = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
                    }

                    _RenderMaster_RenderTextWithOutline(HelpBarFont, xInGameMenu.axEntriesBot[i].sAction, positionStart + new Vector2(7 + length, 0), Vector2.Zero, 1, Color.White * fAlpha, Color.Black * fAlpha * .7f, false);

                    iMemoryHolder += xInGameMenu.axEntriesBot[i].MeasureWidth(bGPMode, HelpBarFont);
                }
            }
        }
    }
}
