/*
 * Shows a timed speech bubble at a fixed world position, or offset from an attached transform. Its
 * text comes from a text library, or is the given string in literal mode. The constructor and
 * public fields only store settings. OnAdd builds and registers the ChatbubbleRendercomponent,
 * resolves the text and sets how long it shows, so colours, fAlpha, xAttachToThis and
 * iAdditionalDisplayTime must be set before the watcher is added. Update drives the component and
 * removes it when its display timer reaches zero.
 */
using SoG;
using Microsoft.Xna.Framework;


namespace Watchers
{
    public class ArbitraryChatBubble : Watcher
    {
        Vector2 v2ChatBubblePosition;

        public ChatbubbleRendercomponent xChatRC;
        string sTextID;
        int iMaxWidth;
        int iTimeToDisplay;
        bool bRenderToRight;
        bool bLiteral;

        public bool bStrangeShake;
        public bool bRenderAsGUI;
        public string sLibraryCategory;
        public ChatbubbleRendercomponent.ChatTileSet enTileSet;
        public Color cTextColor = new Color(45, 111, 139);
        public Color cBgColor = Color.White;
        public float fAlpha = 1f;
        public TransformComponent xAttachToThis;
        public int iAdditionalDisplayTime;
        int iDelayFor;

        #region Constructors

        public ArbitraryChatBubble(Vector2 v2ChatBubblePosition, string sTextID,
            bool bDisplayOnRight = true, int iMaxWidth = 120, int iTimeToDisplay = -1, bool bLiteral = false, bool bRenderAsGUI = false, 
            ChatbubbleRendercomponent.ChatTileSet enTileSet = ChatbubbleRendercomponent.ChatTileSet.Regular, string sLibraryCategory = "DialogueSnippets")
        {
            this.v2ChatBubblePosition = v2ChatBubblePosition;
            this.sTextID = sTextID;
            this.iMaxWidth = iMaxWidth;
            this.iTimeToDisplay = iTimeToDisplay;
            this.bLiteral = bLiteral;
            bRenderToRight = bDisplayOnRight;
            this.bRenderAsGUI = bRenderAsGUI;
            this.enTileSet = enTileSet;
            this.sLibraryCategory = sLibraryCategory;
            bCheckConflicts = true;
        }

        #endregion Constructors

        public override void OnAdd()
        {
            // With xAttachToThis set, the bubble follows that transform and v2ChatBubblePosition
            // becomes a render offset from it; otherwise a new transform is fixed at that
            // position.
            TransformComponent xTargetTransform = xAttachToThis;
            if (xTargetTransform == null)
                xTargetTransform = new TransformComponent(v2ChatBubblePosition);

            xChatRC = new ChatbubbleRendercomponent(enTileSet, xTargetTransform, "Let's go!");

            // GUI bubbles go into the GUI render list and others into the sorted world layer;
            // Close and Update later call Unregister on the same component.
            if (!bRenderAsGUI)
                Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xChatRC);
            else
                Program.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xChatRC);

            xChatRC.xBubble.iPopupTimer = 250;
            xChatRC.xBubble.iDisplayTimer = 0;
            xChatRC.iMaxWidth = iMaxWidth;
            xChatRC.bRenderOnLeft = !bRenderToRight;
            xChatRC.cTextColor = cTextColor;

            // cBgColor is written only when it is not white, but cColor always receives it.
            if (cBgColor != Color.White)
                xChatRC.cBgColor = cBgColor;
            xChatRC.cColor = cBgColor;
            xChatRC.fAlpha = fAlpha;
            xChatRC.bStrangeShake = bStrangeShake;

            if (xAttachToThis != null)
                xChatRC.v2OffsetRenderPos = v2ChatBubblePosition;

            string sText = CAS.GetLibraryText(sLibraryCategory, sTextID);
            bool bTranslated = CAS.TranslationExists(sLibraryCategory, sTextID);

            sText = Program.game.Dialogue_ParseVariables(sText);

            // Trunk bubbles replace [PLAYER] with a gendered library snippet chosen by the local
            // player's view stats.
            if (enTileSet == ChatbubbleRendercomponent.ChatTileSet.Trunk)
            {
                if (CAS.LocalPlayer.xViewStats.bIsMale)
                    sText = sText.Replace("[PLAYER]", CAS.GetLibraryText("DialogueSnippets", "TrunkBubble_GenderBoy"));
                else
                    sText = sText.Replace("[PLAYER]", CAS.GetLibraryText("DialogueSnippets", "TrunkBubble_GenderGirl"));
            }

            // Literal mode discards the looked-up text, so sTextID is shown as given, without
            // variable parsing or the [PLAYER] swap, and it counts as untranslated.
            if (bLiteral)
            {
                sText = sTextID;
                bTranslated = false;
            }

            // An explicit time wins; otherwise the time scales with length. For 20 untranslated
            // characters: 60 + 20*2 = 100, or for Trunk 80 + 20*3 = 140. Translated text uses 8
            // per character when the InMenuDescription font exists. iAdditionalDisplayTime is
            // added in every case.
            if (iTimeToDisplay != -1)
                xChatRC.xBubble.iPopupTimer = iTimeToDisplay;
            else
            {
                xChatRC.xBubble.iPopupTimer = 60 + sText.Length * (bTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription") ? 8 : 2);
                if (enTileSet == ChatbubbleRendercomponent.ChatTileSet.Trunk)
                    xChatRC.xBubble.iPopupTimer = 80 + sText.Length * (bTranslated && FontManager.dsxCategoryFonts.ContainsKey("InMenuDescription") ? 8 : 3);
            }
            xChatRC.xBubble.iPopupTimer += iAdditionalDisplayTime;



            // Categories other than DialogueSnippets may name their own font, which is applied
            // only if FontManager has it.
            if (sLibraryCategory != "DialogueSnippets") //These are special texts
            {
                string sFontName = CAS.GetMiscTextFontName(sLibraryCategory, sTextID);
                if (FontManager.dsxCategoryFonts.ContainsKey(sFontName))
                    xChatRC.fontOverride = FontManager.dsxCategoryFonts[sFontName];
            }



            xChatRC.xBubble.sMessage = sText;
            xChatRC.RefreshBubble();
            xChatRC.bTranslated = bTranslated;
        }

        /// <summary>
        /// Runs against a watcher that is about to be added. A new Trunk bubble is flagged for
        /// destruction and this one stays. Any other new bubble at exactly this position closes
        /// this one. Nothing happens once this bubble is already being destroyed.
        /// </summary>
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (!(xWatcherToAdd is ArbitraryChatBubble))
                return;

            if (this.bToBeDestroyed)
                return;

            ArbitraryChatBubble xChatBubbleToAdd = xWatcherToAdd as ArbitraryChatBubble;

            if ((xWatcherToAdd as ArbitraryChatBubble).enTileSet == ChatbubbleRendercomponent.ChatTileSet.Trunk)
            {
                xChatBubbleToAdd.bToBeDestroyed = true;
                return;
            }

            if (xChatBubbleToAdd.v2ChatBubblePosition == this.v2ChatBubblePosition)
                Close();
        }

        public void Close()
        {
            xChatRC.Unregister();
            bToBeDestroyed = true;
        }

        /// <summary>
        /// Hides the bubble by zeroing its alpha for iTime Update calls; zero or negative values
        /// are ignored. Needs OnAdd first, since it uses xChatRC.
        /// </summary>
        public void DelayFor(int iTime)
        {
            if (iTime <= 0)
                return;

            xChatRC.fAlpha = 0f;
            iDelayFor = iTime;
        }

        public override void Update()
        {

            // This is a post-decrement count. With iDelayFor 3, the first two Updates return
            // early, and the third restores fAlpha and goes on into the normal update.
            if (iDelayFor-- > 0)
            {
                if (iDelayFor == 0)
                    xChatRC.fAlpha = fAlpha;
                else
                    return;
            }

            xChatRC.Update();

            if (xChatRC.xBubble.iDisplayTimer == 0)
            {
                xChatRC.Unregister();
                bToBeDestroyed = true;
            }
        }
    }
}
