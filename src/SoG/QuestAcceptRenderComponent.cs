/*
 * Shows a pop-up announcing a newly accepted quest, animated by the opening and closing logic of
 * its base class. The constructor does the one-time work: it loads the panel textures, picks an
 * icon for the quest type, and resolves the description text with the [DAD] placeholder filled in.
 * It then chooses fonts, wraps the text into a TextBatch 278 pixels wide, and plays the new-quest
 * cue. Render draws everything from one shared centre point using origin offsets, so scaling by
 * fScale shrinks or grows the whole pop-up around the screen centre. Rendering stops once the base
 * class marks it closed.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace SoG
{
    public class QuestAcceptRenderComponent : PopUpRenderComponent
    {
        /// <summary>
        /// Counts Render calls for this pop-up.
        /// </summary>
        public int iCounter;

        public Quests.Quest xQuest;

        SpriteFont font;
        SpriteFont fontName;

        Texture2D txNameLeft, txNameMid, txNameRight, txTop, txMid, txBot, txType;

        TextBatch xTextBatch;

        public QuestAcceptRenderComponent(Quests.Quest xQuest, ContentManager Content)
        {
            // The pop-up starts invisible; the base Update sets the real alpha from the first
            // frame on.
            fAlpha = 0;
            this.xQuest = xQuest;

            txNameLeft = Content.Load<Texture2D>("GUI/HUD/Quest/Get/questname_left");
            txNameMid = Content.Load<Texture2D>("GUI/HUD/Quest/Get/questname_mid");
            txNameRight = Content.Load<Texture2D>("GUI/HUD/Quest/Get/questname_right");
            txTop = Content.Load<Texture2D>("GUI/HUD/Quest/Get/top");
            txMid = Content.Load<Texture2D>("GUI/HUD/Quest/Get/mid");
            txBot = Content.Load<Texture2D>("GUI/HUD/Quest/Get/bottom");

            // Each quest type maps to its journal icon, and any other type falls back to the
            // main-quest icon.
            if (xQuest.xDescription.enType == Quests.QuestDescription.QuestType.Main)
            {
                txType = InGameMenu.txJournal_Quests_Icons_Main;
            }
            else if (xQuest.xDescription.enType == Quests.QuestDescription.QuestType.Collect)
            {
                txType = InGameMenu.txJournal_Quests_Icons_Collect;
            }
            else if (xQuest.xDescription.enType == Quests.QuestDescription.QuestType.Deliver)
            {
                txType = InGameMenu.txJournal_Quests_Icons_Delivery;
            }
            else if (xQuest.xDescription.enType == Quests.QuestDescription.QuestType.Kill)
            {
                txType = InGameMenu.txJournal_Quests_Icons_Bounty;
            }
            else if (xQuest.xDescription.enType == Quests.QuestDescription.QuestType.KillMany)
            {
                txType = InGameMenu.txJournal_Quests_Icons_Hunting;
            }
            else
            {
                txType = InGameMenu.txJournal_Quests_Icons_Main;
            }

            string sText = CAS.GetLibraryText("Quests", xQuest.xDescription.sDescriptionReference);

            string sname = "";
            // A local player who is the main character sees the plain "Dad" name. Other players
            // get the multiplayer variant, with [MAINCHARACTER] replaced by the main character's
            // network nickname. Either result then fills every [DAD] in the description.
            if (CAS.LocalPlayer == Program.game.xGameSessionData.xMainCharacter)
            {
                sname = CAS.GetLibraryText("NPCNames", "Dad_ref");
            }
            else
            {
                sname = CAS.GetLibraryText("NPCNames", "Dad_refmulti");
                sname = sname.Replace("[MAINCHARACTER]", Program.game.xGameSessionData.xMainCharacter.sNetworkNickname);
            }
            sText = sText.Replace("[DAD]", sname);

            // The regular fonts are swapped for category fonts only when a translation exists for
            // this quest's description reference.
            font = FontManager.GetFont(FontManager.FontType.Reg7);
            if (CAS.TranslationExists("Quests", xQuest.xDescription.sDescriptionReference))
            {
                font = FontManager.GetFontByCategory("LongDescription", FontManager.FontType.Reg7);
            }

            fontName = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            if (CAS.TranslationExists("Quests", xQuest.xDescription.sDescriptionReference))
            {
                fontName = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
            }
            // Wrapping and layout use the same 278-pixel width, so the wrapped lines fit the box
            // drawn in Render.
            xTextBatch = new TextBatch(font, Utility.String_CutToSize(sText, 280 - 2, font), Color.White, 280 - 2);
            Program.game.xSoundSystem.PlayInterfaceCue("QuestNew");
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // After the closing animation finishes, nothing is drawn.
            if (bIsClosed)
            {
                return;
            }

            // The centre is (320, 180), the middle of a 640 by 360 screen.
            Vector2 v2RenderPos = new Vector2(640, 360) / 2;

            iCounter++;

            // The panel grows with the text. A description 40 pixels tall gives a half height of
            // 33, so the middle strip is 66 pixels tall.
            int iHalfHeight = (xTextBatch.iTextHeight / 2) + 13;
            int iWidth = 52;
            // Because screen position is the shared centre minus the origin, a larger origin y
            // lifts the top piece 52 pixels above the middle strip. With a half height of 33, the
            // top sits 85 pixels above centre.
            spriteBatch.Draw(txTop, v2RenderPos, null, Color.White * this.fAlpha, 0f, new Vector2(159, iHalfHeight + iWidth), this.fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(txMid, v2RenderPos, new Rectangle(0, 0, 280 + 13, iHalfHeight * 2), Color.White * this.fAlpha, 0f, new Vector2(146, iHalfHeight), this.fScale, SpriteEffects.None, 0f);
            // A negative origin y pushes the bottom piece down to start exactly at the lower edge
            // of the middle strip.
            spriteBatch.Draw(txBot, v2RenderPos, null, Color.White * this.fAlpha, 0f, new Vector2(155, -iHalfHeight), this.fScale, SpriteEffects.None, 0f);

            // The reward is drawn 17 pixels below the bottom edge of the middle strip, using the
            // same alpha and scale as the panel.
            xQuest.xReward.Render(spriteBatch, v2RenderPos, new Vector2(39, -iHalfHeight - 17), this.fAlpha, this.fScale, 1f, Color.White);

            spriteBatch.Draw(txType, v2RenderPos, null, Color.White * this.fAlpha, 0f, new Vector2(112 + 2, -iHalfHeight - 9), this.fScale, SpriteEffects.None, 0f);

            string sText = CAS.GetLibraryText("Quests", xQuest.xDescription.sQuestNameReference);


            // The title font is chosen again every frame, this time by whether the quest name
            // reference, not the description, has a translation.
            fontName = FontManager.GetFont(FontManager.FontType.Bold8Spacing1);
            if (CAS.TranslationExists("Quests", xQuest.xDescription.sQuestNameReference))
            {
                fontName = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Bold8Spacing1);
            }
            // The name banner is 10 pixels wider than the title but at least 166 pixels. A
            // 120-pixel title still gets 166, while a 200-pixel title gets 210.
            int iNameLength = (int)fontName.MeasureString(sText).X + 10;
            if (iNameLength < 166)
            {
                iNameLength = 166;
            }
            // The end caps are placed half the banner width to either side of centre, so they
            // frame the stretched middle piece.
            spriteBatch.Draw(txNameLeft, v2RenderPos, null, Color.White * this.fAlpha, 0f, new Vector2(iNameLength / 2 + 13, iHalfHeight + 7), this.fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(txNameMid, v2RenderPos, new Rectangle(0, 0, iNameLength, 19), Color.White * this.fAlpha, 0f, new Vector2(iNameLength / 2, iHalfHeight + 7), this.fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(txNameRight, v2RenderPos, null, Color.White * this.fAlpha, 0f, new Vector2(-iNameLength / 2, iHalfHeight + 2 + 5), this.fScale, SpriteEffects.None, 0f);

            // The shadow copy uses origin offsets 1 smaller in x and y, which places it one pixel
            // right and one pixel down at 60% black, under the white title.
            spriteBatch.DrawString(fontName, sText, v2RenderPos, Color.Black * this.fAlpha * .6f, 0f, Utility.Vector2_ToInts(fontName.MeasureString(sText) / 2) + new Vector2(-1, iHalfHeight - 3 - 1), this.fScale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(fontName, sText, v2RenderPos, Color.White * this.fAlpha, 0f, Utility.Vector2_ToInts(fontName.MeasureString(sText) / 2) + new Vector2(0, iHalfHeight - 3), this.fScale, SpriteEffects.None, 0f);

            // The description is centred 5 pixels below the screen centre, inside the middle
            // strip.
            xTextBatch.Render(spriteBatch, v2RenderPos + new Vector2(0, 5), this.fAlpha, TextBatch.TextAlignment.Center, this.fScale);
        }
    }
}
