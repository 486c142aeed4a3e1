/*
 * Runs a timed multiple-choice quiz overlay: a prompt bubble appears, then a source picture, then
 * a row of choice pictures with a shrinking timer bar, and the result is reported to the challenge
 * bagman. OnAdd registers Render as a GUI component, starts the fade-in and takes the game's
 * stolen input, so ProcessInput receives the menu input. Update moves iState through 0 (prompt
 * only), 1 (source fades in), 2 (choosing), then 10 (won) or 20 (lost), each on counted frames.
 * PlayerChosen ends state 2 early. Forty frames after a result, a 10-frame fade-out runs, and then
 * the watcher destroys itself, releases input and calls WinTheChallenge or FailTheChallenge.
 * Render reads the handles, styles, textures and iTheRightChoice from the first frame it is shown,
 * so they need to be set before the watcher is added.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    public class QuizGameInterfaceWatcher : Watcher, ICanHazInput
    {
        /// <summary>
        /// Pairs a name handle with an NPC type. GetAllPossibleNPCChoices builds a list of these
        /// pairs.
        /// </summary>
        public class NPCNameChoice
        {
            public string sNameHandle;
            public NPCCodex.NPCTypes enNPCType;

            public NPCNameChoice(string sNameHandle, NPCCodex.NPCTypes enNPCType)
            {
                this.sNameHandle = sNameHandle;
                this.enNPCType = enNPCType;
            }
        }

        /// <summary>
        /// Selects how the source and the choices are drawn. Item puts a background behind the
        /// source and item frames behind the choices. MonsterOrNPC draws the source bare and uses
        /// journal icon backgrounds. Text draws no source picture; instead, library text replaces
        /// "[X]" in the title.
        /// </summary>
        public enum TexturePresentationStyle
        {
            Item,
            MonsterOrNPC,
            Text
        }

        /// <summary>
        /// Number of Update frames allowed in state 2 before time runs out and the quiz is lost. It
        /// is also the divisor for the timer bar width.
        /// </summary>
        private int iTimeToChoose = 240;
        public string sSourceLibraryHandle_Region = "";
        public string sSourceLibraryHandle_ID = "";
        public DelegateRenderComponent delRender;
        public string sTitleLibraryHandle;
        public TexturePresentationStyle enSourceTextureStyle;
        /// <summary>
        /// 0 shows the prompt, 1 fades in the source, 2 accepts choices, 10 means answered right
        /// and 20 means wrong or timed out.
        /// </summary>
        private int iState;
        /// <summary>
        /// OnAdd sets this to 1. Update counts it up to 10 while fading in, then sets it to -1 and
        /// keeps decrementing it, so only its sign matters afterwards. ProcessInput ignores
        /// everything while the value is above -1.
        /// </summary>
        private int iAppearCounter;
        /// <summary>
        /// 0 means not closing. From 1 to 10 it drives the fade-out, and reaching 10 ends the
        /// watcher.
        /// </summary>
        private int iClosingCounter;
        /// <summary>
        /// Frames spent in the current state. It is reset to 0 on each state change.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Render copies iCounter into this only while in state 2, so the timer bar stays frozen at
        /// its last width once a result state begins.
        /// </summary>
        private int iTimerSnapShot;
        public TexturePresentationStyle enChoiceTextureStyle;
        public ItemCodex.ItemTypes enItem;
        public Texture2D txSourceObjectTexture;
        public List<Texture2D> ltxChoiceTextures = new List<Texture2D>();
        /// <summary>
        /// Index into ltxChoiceTextures. It starts at 0 and wraps at both ends in ProcessInput.
        /// </summary>
        public int iChoice;
        public int iTheRightChoice;

        public void Render(SpriteBatch spriteBatch)
        {
            // The title comes from the NoticesAndTips library under sTitleLibraryHandle, together
            // with the font that library picks for it.
            string l_sSourceObjectText = CAS.GetLibraryText("NoticesAndTips", sTitleLibraryHandle);
            SpriteFont l_fontSourceObjectText = CAS.GetAppropriateFont("NoticesAndTips", sTitleLibraryHandle, FontManager.FontType.Reg7);
            if (enSourceTextureStyle == TexturePresentationStyle.Text) l_sSourceObjectText = l_sSourceObjectText.Replace("[X]", CAS.GetLibraryText(sSourceLibraryHandle_Region, sSourceLibraryHandle_ID));
            Vector2 l_v2TextStringSize = l_fontSourceObjectText.MeasureString(l_sSourceObjectText);
            Vector2 l_v2BubblePosition = new Vector2(336, 139);
            int l_iSourceObjectHorizontalPreviewOffset = 0;
            // Widens the bubble past the text to leave room for the source picture, which is drawn
            // near the bubble's right edge.
            if (enSourceTextureStyle == TexturePresentationStyle.Item) l_iSourceObjectHorizontalPreviewOffset = 30;
            else if (enSourceTextureStyle == TexturePresentationStyle.MonsterOrNPC) l_iSourceObjectHorizontalPreviewOffset = 50;

            // Evaluates to 28. The bubble height is the larger of 28 and the text height plus 8
            // (for example, 12 px text gives 20, so 28 is used). The rectangle's Y is 139 minus
            // that height, so the bubble grows upward from 139.
            int kMinHeight = 52 / 2 - 2 + 4;
            int l_iHorPadding = 4;
            int l_iBubblePadding = (int)System.Math.Max(kMinHeight, l_v2TextStringSize.Y + l_iHorPadding * 2);
            Rectangle l_recBubble = new Rectangle((int)l_v2BubblePosition.X, (int)l_v2BubblePosition.Y - l_iBubblePadding, (int)(l_v2TextStringSize.X + l_iSourceObjectHorizontalPreviewOffset + l_iHorPadding * 2), l_iBubblePadding);
            GUI.RenderChatBubble_Regular(spriteBatch, delRender.fAlpha, l_recBubble);
            // The text's origin is half its height, so placing it at the bubble's vertical middle
            // centres it vertically.
            Vector2 l_v2TextPosition = Utility.Vector2_ToInts(l_v2BubblePosition + new Vector2(l_iHorPadding, -l_recBubble.Height / 2));
            spriteBatch.DrawString(l_fontSourceObjectText, l_sSourceObjectText, l_v2TextPosition, new Color(45, 111, 139) * delRender.fAlpha, 0, Utility.Vector2_ToInts(new Vector2(0, l_v2TextStringSize.Y / 2)), 1.0f, SpriteEffects.None, 0);
            // State 0 shows only the bubble and its text.
            if (iState == 0) return;
            float l_fAlpha = 1f;
            // The source fades in over the first 10 of state 1's 20 frames; for example, iCounter
            // 5 gives alpha 0.5.
            if (iState == 1) l_fAlpha = System.Math.Min(1f, iCounter / 10f);
            if (enSourceTextureStyle == TexturePresentationStyle.Item)
            {
                Vector2 l_v2SourcePosition = new Vector2(l_recBubble.Right - 15, l_recBubble.Center.Y);
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Quiz_ItemBackground, l_v2SourcePosition, null, Color.White * delRender.fAlpha * l_fAlpha, 0, Utility.PointToVector2(RogueLikeUniqueResources.txRogueLike_Quiz_ItemBackground), 1, SpriteEffects.None, 0);
                spriteBatch.Draw(txSourceObjectTexture, l_v2SourcePosition, null, Color.White * delRender.fAlpha * l_fAlpha, 0, Utility.PointToVector2(txSourceObjectTexture), 1, SpriteEffects.None, 0);
            }
            else if (enSourceTextureStyle == TexturePresentationStyle.MonsterOrNPC)
            {
                Vector2 l_v2SourcePosition = new Vector2(l_recBubble.Right - 22, l_recBubble.Center.Y);
                spriteBatch.Draw(txSourceObjectTexture, l_v2SourcePosition, null, Color.White * delRender.fAlpha * l_fAlpha, 0, Utility.PointToVector2(txSourceObjectTexture), 1, SpriteEffects.None, 0);
            }
            // The timer and choices appear from state 2 on and stay drawn in states 10 and 20.
            if (iState < 2) return;
            l_fAlpha = 1f;
            // Choices fade in over the first 10 frames of state 2, the same way the source did in
            // state 1.
            if (iState == 2) l_fAlpha = System.Math.Min(1f, iCounter / 10f);
            int l_iHorizontalChoiceSpacing = 0;
            Texture2D l_txSelected = null;
            Texture2D l_txNotSelected = null;
            Color l_clrNotSelected = Color.Gray;
            if (enChoiceTextureStyle == TexturePresentationStyle.Item)
            {
                l_txSelected = InGameMenu.txItemFrame_Selected;
                l_txNotSelected = InGameMenu.txItemFrame_NotSelected;
                l_iHorizontalChoiceSpacing = 56;
            }
            else if (enChoiceTextureStyle == TexturePresentationStyle.MonsterOrNPC)
            {
                l_txSelected = InGameMenu.txJournal_Enemy_IconBackground;
                l_txNotSelected = InGameMenu.txJournal_Enemy_IconBackground;
                l_iHorizontalChoiceSpacing = 56;
            }
            // The first choice and the timer bar are placed relative to the timer HUD's top-left
            // corner.
            Vector2 l_v2TimerPosition = new Vector2(190, 205);
            Vector2 l_v2FirstChoicePosition = l_v2TimerPosition + new Vector2(45, 34);
            Vector2 l_v2TimerBarPosition = l_v2TimerPosition + new Vector2(13, 62);
            if (iState == 2)
            {
                iTimerSnapShot = iCounter;
            }
            // The bar shrinks linearly from 286 px. For example, a snapshot of 60 out of 240
            // frames gives 0.75, and 286 × 0.75 = 214.5, truncated to 214 px. The bar is drawn as
            // a 12 px red band, a 2 px darker strip beneath it, and a 1 px dark line at its right
            // end.
            float l_fTimeLeftRatio = 1f - (float)iTimerSnapShot / iTimeToChoose;
            int l_iTimeBarWidth = (int)(286 * l_fTimeLeftRatio);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)l_v2TimerBarPosition.X, (int)l_v2TimerBarPosition.Y, l_iTimeBarWidth, 12), new Color(251, 39, 39));
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)l_v2TimerBarPosition.X, (int)l_v2TimerBarPosition.Y + 12, l_iTimeBarWidth, 2), new Color(169, 9, 9));
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)l_v2TimerBarPosition.X + l_iTimeBarWidth, (int)l_v2TimerBarPosition.Y, 1, 14), new Color(106, 7, 7));
            spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_Quiz_TimerHUD, l_v2TimerPosition, null, Color.White * delRender.fAlpha * l_fAlpha, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            for (int l_iIndex = 0; l_iIndex < ltxChoiceTextures.Count; l_iIndex++)
            {
                // Choices sit in one row, spaced horizontally from the first choice position.
                Vector2 l_v2OptionPosition = l_v2FirstChoicePosition + new Vector2(l_iHorizontalChoiceSpacing * l_iIndex, 0);
                Texture2D l_txChoiceBase;
                // The highlighted choice gets the selected frame and a white tint; the others get
                // the unselected frame and gray.
                if (iChoice == l_iIndex) l_txChoiceBase = l_txSelected;
                else l_txChoiceBase = l_txNotSelected;
                Color l_clrChoiceTint;
                if (iChoice == l_iIndex) l_clrChoiceTint = Color.White;
                else l_clrChoiceTint = l_clrNotSelected;
                spriteBatch.Draw(l_txChoiceBase, l_v2OptionPosition, null,
                                 l_clrChoiceTint * delRender.fAlpha * l_fAlpha, 0, Utility.PointToVector2(l_txChoiceBase),
                                 1, SpriteEffects.None, 0);
                spriteBatch.Draw(ltxChoiceTextures[l_iIndex], l_v2OptionPosition, null,
                    l_clrChoiceTint * delRender.fAlpha * l_fAlpha, 0, Utility.PointToVector2(ltxChoiceTextures[l_iIndex]),
                    1, SpriteEffects.None, 0);
            }
        }

        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            // Input is ignored while the overlay is closing or still fading in, and back or menu
            // presses do nothing. The empty branch is deliberate: such presses are still cleared
            // below.
            if (iClosingCounter > 0 || iAppearCounter > -1 || xMenuInput.MenuBack.bPressed || xMenuInput.MenuButton.bPressed)
            {
            }
            else if (xMenuInput.Action.bPressed)
            {
                // Confirming counts only in state 2, so a press before the choices appear is
                // dropped.
                if (iState == 2) PlayerChosen();
            }
            else if (iState == 2)
            {
                if (xMenuInput.Right.bPressed || xMenuInput.Down.bPressed)
                {
                    // Right or Down moves forward with wrap-around; with 4 choices, index 3 goes
                    // to 0.
                    iChoice++;
                    if (iChoice >= ltxChoiceTextures.Count)
                        iChoice = 0;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
                else if (xMenuInput.Left.bPressed || xMenuInput.Up.bPressed)
                {
                    // Left or Up moves backward; index 0 wraps to the last choice.
                    iChoice--;
                    if (iChoice < 0)
                        iChoice = ltxChoiceTextures.Count - 1;
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                }
            }
            // Clears these presses after each call, so other readers of xMenuInput do not also act
            // on them.
            xMenuInput.Action.bPressed = false;
            xMenuInput.MenuButton.bPressed = false;
            xMenuInput.MenuBack.bPressed = false;
        }

        /// <summary>
        /// Compares the highlighted index with iTheRightChoice. A match gives state 10 and a
        /// fanfare; anything else gives state 20 and a failure cue. Resetting iCounter starts the
        /// 40-frame wait that Update uses before closing.
        /// </summary>
        public void PlayerChosen()
        {
            if (iChoice == iTheRightChoice)
            {
                iState = 10;
                iCounter = 0;
                Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
                return;
            }
            iState = 20;
            iCounter = 0;
            Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
        }

        public override void Update()
        {
            // Fade-out runs from alpha 0.9 down to 0. At the tenth frame the watcher is marked for
            // destruction, its render component is unregistered and input is released, and only
            // then is the result reported, according to iState.
            if (iClosingCounter > 0)
            {
                iClosingCounter++;
                delRender.fAlpha = 1f - iClosingCounter / 10f;
                if (iClosingCounter >= 10)
                {
                    bToBeDestroyed = true;
                    delRender.Unregister();
                    if (Program.game.xStolenInput == this) Program.game.xStolenInput = null;
                    if (iState == 10) WinTheChallenge();
                    else if (iState == 20) FailTheChallenge();
                }
            }
            // Fade-in: the counter goes from 1 to 10, raising alpha by 0.1 each frame, and is then
            // parked at -1.
            if (iAppearCounter > 0)
            {
                iAppearCounter++;
                delRender.fAlpha = iAppearCounter / 10f;
                if (iAppearCounter >= 10)
                    iAppearCounter = -1;
            }
            else if (iAppearCounter < 0)
                iAppearCounter--;
            iCounter++;
            // States 0 and 1 each last exactly 20 frames before advancing.
            if (iState == 0)
            {
                if (iCounter == 20)
                {
                    iState = 1;
                    iCounter = 0;
                    return;
                }
            }
            else if (iState == 1)
            {
                if (iCounter == 20)
                {
                    iState = 2;
                    iCounter = 0;
                    return;
                }
            }
            else if (iState == 2)
            {
                // Running out of time is handled like a wrong answer: state 20 with the same cue.
                if (iCounter >= iTimeToChoose)
                {
                    iState = 20;
                    iCounter = 0;
                    Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                    return;
                }
            }
            else if (iState == 10)
            {
                // The equality check fires only once, because iCounter keeps rising past 40 while
                // the fade-out runs.
                if (iCounter == 40)
                {
                    iClosingCounter = 1;
                    return;
                }
            }
            else if (iState == 20 && iCounter == 40)
            {
                iClosingCounter = 1;
            }
        }

        /// <summary>
        /// Looks up the RogueLikeArbitraryChallenge bagman and registers success. If a replay is
        /// recording, it records instruction 0 on that bagman. It also sets the "QuizWon" session
        /// flag.
        /// </summary>
        public void WinTheChallenge()
        {
            Bagmen.RogueLikeArbitraryChallenge l_xChallengeBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.RogueLikeArbitraryChallenge>();
            l_xChallengeBagman.RegisterSuccess();
            if (CAS.RecordingReplay != null)
                CAS.RecordingReplay.RecordRunInstructionOnBagman(l_xChallengeBagman.byID, 0);
            Program.game.xGameSessionData.hsActiveStringFlags.Add("QuizWon");
        }

        /// <summary>
        /// Mirrors WinTheChallenge with a failure: it registers the fail and records instruction 1,
        /// but adds no flag.
        /// </summary>
        public void FailTheChallenge()
        {
            Bagmen.RogueLikeArbitraryChallenge l_xChallengeBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.RogueLikeArbitraryChallenge>();
            l_xChallengeBagman.RegisterFail();
            if (CAS.RecordingReplay != null)
                CAS.RecordingReplay.RecordRunInstructionOnBagman(l_xChallengeBagman.byID, 1);
        }

        /// <summary>
        /// Starting at alpha 0 with iAppearCounter at 1 begins Update's fade-in. Taking
        /// xStolenInput routes menu input to ProcessInput.
        /// </summary>
        public override void OnAdd()
        {
            delRender = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);
            delRender.fAlpha = 0f;
            iAppearCounter = 1;
            Program.game.xStolenInput = this;
            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
        }

        public override void OnRemove()
        {
            // Releases the stolen input only if this watcher still holds it, as the closing step
            // in Update also does.
            if (Program.game.xStolenInput == this) Program.game.xStolenInput = null;
        }

        /// <summary>
        /// Builds a new list on every call, so callers can modify the result freely.
        /// </summary>
        public static List<NPCNameChoice> GetAllPossibleNPCChoices()
        {
            return new List<NPCNameChoice>
                       {
                           new NPCNameChoice("Alfred", NPCCodex.NPCTypes.MarinoMansion_ButlerAlfred),
                           new NPCNameChoice("Althea", NPCCodex.NPCTypes.PortTown_CaptainRed),
                           new NPCNameChoice("Cammy", NPCCodex.NPCTypes.Evergrind_Photographer),
                           new NPCNameChoice("Chika", NPCCodex.NPCTypes.Fields_FarmerGirl),
                           new NPCNameChoice("Dairy", NPCCodex.NPCTypes.PortTown_Dairy),
                           new NPCNameChoice("Faita", NPCCodex.NPCTypes.TaiMing_Faita),
                           new NPCNameChoice("Ichi", NPCCodex.NPCTypes.Evergrind_Ichi),
                           new NPCNameChoice("James Fawke", NPCCodex.NPCTypes.Evergrind_JamesFawke),
                           new NPCNameChoice("Jonathan", NPCCodex.NPCTypes.StarterTownKid01),
                           new NPCNameChoice("Kailan", NPCCodex.NPCTypes.TaiMing_Kailan),
                           new NPCNameChoice("Katarina", NPCCodex.NPCTypes.Evergrind_StoneCutter),
                           new NPCNameChoice("Kinton", NPCCodex.NPCTypes.TaiMing_QuestMaster),
                           new NPCNameChoice("Lalala", NPCCodex.NPCTypes.Fae_Lalala),
                           new NPCNameChoice("Mallet", NPCCodex.NPCTypes.PortTown_Carpenter),
                           new NPCNameChoice("Master Ji", NPCCodex.NPCTypes.Evergrind_MasterJi),
                           new NPCNameChoice("Miss Biz", NPCCodex.NPCTypes.MarinoMansion_MissBiz),
                           new NPCNameChoice("Mladimir", NPCCodex.NPCTypes.MarinoMansion_Mladimir),
                           new NPCNameChoice("Nolea", NPCCodex.NPCTypes.TaiMing_Nolea),
                           new NPCNameChoice("Penn Wryte", NPCCodex.NPCTypes.PortTown_Author_PennWryte),
                           new NPCNameChoice("Pernilla", NPCCodex.NPCTypes.Evergrind_SchoolGirl_Pernilla),
                           new NPCNameChoice("Pott", NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott),
                           new NPCNameChoice("Oak", NPCCodex.NPCTypes.Fields_FarmerOak),
                           new NPCNameChoice("Professor Pine", NPCCodex.NPCTypes.TaiMing_ProfessorPine),
                           new NPCNameChoice("Quinton", NPCCodex.NPCTypes.Main_Collector_Quintus),
                           new NPCNameChoice("Rubio", NPCCodex.NPCTypes.Evergrind_AccessoryBrother_Rubio),
                           new NPCNameChoice("Tannie", NPCCodex.NPCTypes.TaiMing_Tannie),
                           new NPCNameChoice("Trip", NPCCodex.NPCTypes.Evergrind_MerchantTrip)
                       };
        }
    }
}
