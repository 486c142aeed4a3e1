/*
 * Draws a speech bubble above a transform as a frame of eight corner and edge textures, chosen per
 * tile set at construction, around a filled interior holding either wrapped text or a picture. The
 * nested GenericChatBubble owns the timing: RefreshBubble pops it up with a sound or extends its
 * fade-out, Update counts its timer down once per tick, and Render draws nothing while that timer
 * is zero. Otherwise Render derives a size pulse from the ticks since pop-up and a fade from the
 * last ten ticks. The frame grows from a base of 31×7 pixels by however much the content exceeds
 * it, and can be mirrored to sit left of the anchor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace SoG
{
    /// <summary>
    /// Render component placed from the mounted transform minus the camera's top-left; the frame is
    /// tinted with the inherited cColor, the interior with cBgColor and the text with cTextColor.
    /// </summary>
    public class ChatbubbleRendercomponent : RenderComponent
    {
		/// <summary>
		/// Frame pieces copied from ChatWindow's shared textures by the constructors: Render draws
		/// the four corners at their own size and the four edges through a source rectangle sized
		/// to the stretched length.
		/// </summary>
		public Texture2D txCBBotLeft;
		public Texture2D txCBTopLeft;
		public Texture2D txCBLeft;
		public Texture2D txCBTop;
		public Texture2D txCBBot;
		public Texture2D txCBRight;
		public Texture2D txCBTopRight;
		public Texture2D txCBBotRight;
        
        /// <summary>
        /// Wrap width in pixels handed to Utility.String_CutToSize for text bubbles; picture
        /// bubbles do not use it.
        /// </summary>
        public int iMaxWidth = 150;
        /// <summary>
        /// When set, the right-side layout adds a random -1 or 0 to the pulse offset before four
        /// groups of pieces; the nudges accumulate, so later pieces can drift up to four pixels.
        /// The left-side layout does not read it.
        /// </summary>
        public bool bStrangeShake;
        /// <summary>
        /// Mirrors the layout to the left of the anchor and draws every frame piece flipped
        /// horizontally.
        /// </summary>
        public bool bRenderOnLeft;
        public GenericChatBubble xBubble;
        /// <summary>
        /// Interior fill colour; the two sign tile sets replace this white default in the
        /// constructors.
        /// </summary>
        public Color cBgColor = Color.White;
        /// <summary>
        /// Applies to message text only; picture content is tinted with cColor.
        /// </summary>
        public Color cTextColor = new Color(45, 111, 139);
        /// <summary>
        /// Font precedence in Render: fontOverride when set, else the InMenuDescription category
        /// font when bTranslated, else FontManager.Reg7.
        /// </summary>
        public SpriteFont fontOverride;
        public bool bTranslated;
        public string sTextureAsset;

        /// <summary>
        /// Chooses the texture set copied by the constructors. The string constructor shares the
        /// regular set for Regular, Arcane, RogueLike and Braazlet, swaps only the bottom-left
        /// piece for Shiidu, Trunk and Bag, and uses full sign sets with their own fill colours for
        /// BrownSign and FlyingFortressSign.
        /// </summary>
        public enum ChatTileSet
        {
            Regular,
            BrownSign,
            FlyingFortressSign,
            Shiidu,
            Trunk,
            Bag,
            Arcane,
            RogueLike,
            Braazlet
        }

        /// <summary>
        /// Builds a text bubble. The message is stored as given and is wrapped and has [PLAYER]
        /// substituted only in Render, so the nickname current at draw time is shown.
        /// </summary>
        public ChatbubbleRendercomponent(ChatTileSet enTileSet, TransformComponent p_xMountTransform, string sMessage)
        {
            enType = ComponentType.StaticRenderComponent;
            xTransform = p_xMountTransform;

            if (enTileSet == ChatTileSet.Regular || enTileSet == ChatTileSet.Arcane || enTileSet == ChatTileSet.RogueLike || enTileSet == ChatTileSet.Braazlet)
            {
                txCBBot = ChatWindow.txCBBot;
                txCBBotLeft = ChatWindow.txCBBotLeft;
                txCBBotRight = ChatWindow.txCBBotRight;
                txCBLeft = ChatWindow.txCBLeft;
                txCBRight = ChatWindow.txCBRight;
                txCBTop = ChatWindow.txCBTop;
                txCBTopLeft = ChatWindow.txCBTopLeft;
                txCBTopRight = ChatWindow.txCBTopRight;
            }
            else if (enTileSet == ChatTileSet.Shiidu)
            {
                txCBBot = ChatWindow.txCBBot;
                // Only the bottom-left piece differs from the regular set.
                txCBBotLeft = ChatWindow.txCBBotLeft_Shiidu;
                txCBBotRight = ChatWindow.txCBBotRight;
                txCBLeft = ChatWindow.txCBLeft;
                txCBRight = ChatWindow.txCBRight;
                txCBTop = ChatWindow.txCBTop;
                txCBTopLeft = ChatWindow.txCBTopLeft;
                txCBTopRight = ChatWindow.txCBTopRight;
            }
            else if (enTileSet == ChatTileSet.Trunk)
            {
                txCBBot = ChatWindow.txCBBot;
                txCBBotLeft = ChatWindow.txCBBotLeft_Trunk;
                txCBBotRight = ChatWindow.txCBBotRight;
                txCBLeft = ChatWindow.txCBLeft;
                txCBRight = ChatWindow.txCBRight;
                txCBTop = ChatWindow.txCBTop;
                txCBTopLeft = ChatWindow.txCBTopLeft;
                txCBTopRight = ChatWindow.txCBTopRight;
            }
            else if (enTileSet == ChatTileSet.Bag)
            {
                txCBBot = ChatWindow.txCBBot;
                txCBBotLeft = ChatWindow.txCBBotLeft_Bag;
                txCBBotRight = ChatWindow.txCBBotRight;
                txCBLeft = ChatWindow.txCBLeft;
                txCBRight = ChatWindow.txCBRight;
                txCBTop = ChatWindow.txCBTop;
                txCBTopLeft = ChatWindow.txCBTopLeft;
                txCBTopRight = ChatWindow.txCBTopRight;
            }
            else if (enTileSet == ChatTileSet.BrownSign)
            {
                // DirectionSign's tile-set
                txCBBot = ChatWindow.txCBSignBot;
                txCBBotLeft = ChatWindow.txCBSignBotLeft;
                txCBBotRight = ChatWindow.txCBSignBotRight;
                txCBLeft = ChatWindow.txCBSignLeft;
                txCBRight = ChatWindow.txCBSignRight;
                txCBTop = ChatWindow.txCBSignTop;
                txCBTopLeft = ChatWindow.txCBSignTopLeft;
                txCBTopRight = ChatWindow.txCBSignTopRight;

                // Default BgColor of DirectionSigns
                cBgColor = new Color(196, 128, 85);
            }
            else if (enTileSet == ChatTileSet.FlyingFortressSign)
            {
                // DirectionSign's tile-set
                txCBBot = ChatWindow.txCBFFSignBot;
                txCBBotLeft = ChatWindow.txCBFFSignBotLeft;
                txCBBotRight = ChatWindow.txCBFFSignBotRight;
                txCBLeft = ChatWindow.txCBFFSignLeft;
                txCBRight = ChatWindow.txCBFFSignRight;
                txCBTop = ChatWindow.txCBFFSignTop;
                txCBTopLeft = ChatWindow.txCBFFSignTopLeft;
                txCBTopRight = ChatWindow.txCBFFSignTopRight;

                // Default BgColor of DirectionSigns
                cBgColor = new Color(25, 169, 83);
            }
            // The bubble starts hidden with a display timer of zero until RefreshBubble pops it
            // up.
            xBubble = new GenericChatBubble(sMessage);
        }

        /// <summary>
        /// Builds a picture bubble whose frame is sized to the texture. This overload handles only
        /// Regular, BrownSign and FlyingFortressSign; for any other tile set it assigns no frame
        /// textures.
        /// </summary>
        public ChatbubbleRendercomponent(ChatTileSet enTileSet, TransformComponent p_xMountTransform, Texture2D txMessage)
        {
            enType = ComponentType.StaticRenderComponent;
            xTransform = p_xMountTransform;

            if (enTileSet == ChatTileSet.Regular)
            {
                txCBBot = ChatWindow.txCBBot;
                txCBBotLeft = ChatWindow.txCBBotLeft;
                txCBBotRight = ChatWindow.txCBBotRight;
                txCBLeft = ChatWindow.txCBLeft;
                txCBRight = ChatWindow.txCBRight;
                txCBTop = ChatWindow.txCBTop;
                txCBTopLeft = ChatWindow.txCBTopLeft;
                txCBTopRight = ChatWindow.txCBTopRight;
            }
            else if (enTileSet == ChatTileSet.BrownSign)
            {
                // DirectionSign's tile-set
                txCBBot = ChatWindow.txCBSignBot;
                txCBBotLeft = ChatWindow.txCBSignBotLeft;
                txCBBotRight = ChatWindow.txCBSignBotRight;
                txCBLeft = ChatWindow.txCBSignLeft;
                txCBRight = ChatWindow.txCBSignRight;
                txCBTop = ChatWindow.txCBSignTop;
                txCBTopLeft = ChatWindow.txCBSignTopLeft;
                txCBTopRight = ChatWindow.txCBSignTopRight;

                // Default BgColor of DirectionSigns
                cBgColor = new Color(196, 128, 85);
            }
            else if (enTileSet == ChatTileSet.FlyingFortressSign)
            {
                // DirectionSign's tile-set
                txCBBot = ChatWindow.txCBFFSignBot;
                txCBBotLeft = ChatWindow.txCBFFSignBotLeft;
                txCBBotRight = ChatWindow.txCBFFSignBotRight;
                txCBLeft = ChatWindow.txCBFFSignLeft;
                txCBRight = ChatWindow.txCBFFSignRight;
                txCBTop = ChatWindow.txCBFFSignTop;
                txCBTopLeft = ChatWindow.txCBFFSignTopLeft;
                txCBTopRight = ChatWindow.txCBFFSignTopRight;

                // Default BgColor of DirectionSigns
                cBgColor = new Color(25, 169, 83);
            }
            xBubble = new GenericChatBubble(txMessage);
        }

        /// <summary>
        /// Shows or keeps the bubble. The cue plays at the mounted transform only when Refresh
        /// reports a fresh pop-up, so repeated calls while the bubble is visible stay silent.
        /// </summary>
        public void RefreshBubble()
        {
            if (xBubble.Refresh() == true)
                Program.game.xSoundSystem.PlayCue("SpeechBubbleAppears", xTransform);
        }

        /// <summary>
        /// Counts visible time down by one per tick and stops at zero; Render reads the same timer
        /// for the pop animation and for the fade.
        /// </summary>
        public override void Update()
        {
            if (xBubble.iDisplayTimer > 0)
                xBubble.iDisplayTimer--;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            if (xBubble.iDisplayTimer <= 0)
                return;

            int WidthOld = 1;
            int HeightOld = 1;
            float fAlpha = 1f;
            int iPopupEffect = 0;

            // Ticks since pop-up, doubled so the pulse runs at twice speed: with a 40-tick timer,
            // 5 ticks in gives iPopupTime 10.
            int iPopupTime = xBubble.iStartTime - xBubble.iDisplayTimer;
            // Speed up the effect by 2x!
            iPopupTime *= 2;
            float fStupidModifier = 1.2f;

            // The pulse offset moves each frame piece outward by that many pixels. With the 1.2
            // factor this first phase covers doubled times below 10.8: 0 and 2 give -1, 4 and 6
            // give 0, 8 and 10 give 1.
            if (iPopupTime < 9f * fStupidModifier)
            {
                iPopupEffect = -1 + (int)(iPopupTime / (3f * fStupidModifier));
            }
            else if (iPopupTime < 21f * fStupidModifier)
            {
                // Second phase, doubled times from 10.8 to below 25.2: 12 gives 2, 16 and 20 give
                // 1, 22 and 24 give 0. Later times leave the offset at 0, so the bubble shrinks,
                // overshoots by two pixels and settles.
                iPopupEffect = 2 - (int)((float)((iPopupTime - 9f * fStupidModifier) / (4f * fStupidModifier)));
            }
            // Fades over the last ten ticks: a timer of 5 gives alpha 0.5, which is then scaled by
            // the component's own fAlpha.
            if (xBubble.iDisplayTimer < 10)
            {
                fAlpha = xBubble.iDisplayTimer / 10f;
            }
            fAlpha *= this.fAlpha;

            SpriteFont xFont = FontManager.Reg7;
            if (bTranslated == true)
                xFont = FontManager.GetFontByCategory("InMenuDescription", FontManager.FontType.Reg7);
            if (fontOverride != null)
                xFont = fontOverride;

            // Content size that fits the unstretched frame; only the excess lengthens the edge
            // segments.
            Vector2 v2MaxWidth = new Vector2(31, 7);
            string Content = "";

            // We can only do string-wrapping for "normal" chatbubbles, not picture-based chat-bubbles
            if (xBubble.tx == null)
            {
                // Wraps first, then substitutes [PLAYER]; the substituted text is what gets
                // measured, so the frame fits it.
                Content = Utility.String_CutToSize(xBubble.sMessage, iMaxWidth, xFont, false);
                Content = Content.Replace("[PLAYER]", Program.game.xLocalPlayer.sNetworkNickname);
            }

            Vector2 StringSize = xFont.MeasureString(Content);
            if (xBubble.tx != null)
            {
                // Picture bubbles size the frame from the texture; Content stays empty for them.
                StringSize = new Vector2(xBubble.tx.Width, xBubble.tx.Height);
            }

            // Both segment lengths start at 1 and add the excess. Text measuring 60×20 gives
            // WidthOld 30 and HeightOld 14, while anything within 31×7 keeps 1×1.
            if (StringSize.X > v2MaxWidth.X)
                WidthOld = 1 + (int)(StringSize.X - v2MaxWidth.X);
            if (StringSize.Y > v2MaxWidth.Y)
                HeightOld = 1 + (int)(StringSize.Y - v2MaxWidth.Y);

            // Well we want the chat bubble to appear over this person!
            Vector2 v2ChatBottomCenter = Utility.Vector2_ToInts(xTransform.v2Pos - xCamera.v2TopLeft)
                + new Vector2(0, -40);
            SpriteEffects SpriteEffect = SpriteEffects.None;

            // RenderPosition is influenced depending on RenderOnLeft
            // Do note that chatbubble is BottomLeft/BottomRight based, and not Center-Based as usual
            if (bRenderOnLeft)
            {
                SpriteEffect = SpriteEffects.FlipHorizontally;
                // Moves the anchor left by the content width, at least 30 pixels, so the mirrored
                // frame extends to the left.
                v2ChatBottomCenter.X = v2ChatBottomCenter.X - Math.Max(30, StringSize.X);
            }

            // offset!
            v2ChatBottomCenter += v2OffsetRenderPos;

            // Right-side layout relative to the anchor: the bottom-left piece at x 0, the bottom
            // edge from x 16 spanning WidthOld, then the bottom-right piece. The side edges span
            // HeightOld above that, and the top row sits 9 pixels higher. Each piece moves outward
            // by iPopupEffect, and the stretched edges grow by twice that.
            if (bRenderOnLeft == false)
            {
                if (bStrangeShake)
                    iPopupEffect += -1 + CAS.RandomInVisual.Next(2);
                spriteBatch.Draw(txCBBotLeft, v2ChatBottomCenter + new Vector2(-iPopupEffect, iPopupEffect), null, cColor * fAlpha, 0,
                    Vector2.Zero, 1f, SpriteEffect, 0);
                
                // The 9-pixel-high source rectangle is as wide as the stretched length, so the
                // edge is drawn at that length without scaling.
                spriteBatch.Draw(txCBBot, v2ChatBottomCenter + new Vector2(16 - iPopupEffect, iPopupEffect), new Rectangle(0, 0,
                    WidthOld + iPopupEffect * 2, 9), cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffect, 0);
                
                spriteBatch.Draw(txCBBotRight, v2ChatBottomCenter + new Vector2(16 + WidthOld + iPopupEffect, iPopupEffect), null, cColor * fAlpha, 0,
                    Vector2.Zero, 1f, SpriteEffect, 0);



                if (bStrangeShake)
                    iPopupEffect += -1 + CAS.RandomInVisual.Next(2);
                // The left edge uses a 16-pixel-wide strip and the right edge below uses a
                // 26-pixel-wide one.
                spriteBatch.Draw(txCBLeft, v2ChatBottomCenter + new Vector2(-iPopupEffect, -HeightOld - iPopupEffect), new Rectangle(0, 0,
                    16, HeightOld + iPopupEffect * 2), cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffect, 0);
                
                if (bStrangeShake)
                    iPopupEffect += -1 + CAS.RandomInVisual.Next(2);
                spriteBatch.Draw(txCBTopLeft, v2ChatBottomCenter + new Vector2(-iPopupEffect, -HeightOld - 9 - iPopupEffect), null, cColor * fAlpha, 0,
                    Vector2.Zero, 1f, SpriteEffect, 0);
                
                spriteBatch.Draw(txCBTop, v2ChatBottomCenter + new Vector2(16 - iPopupEffect, -HeightOld - 9 - iPopupEffect), new Rectangle(0, 0,
                    WidthOld + iPopupEffect * 2, 9), cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffect, 0);
                
                spriteBatch.Draw(txCBTopRight, v2ChatBottomCenter + new Vector2(16 + WidthOld + iPopupEffect, -HeightOld - 9 - iPopupEffect), null, cColor * fAlpha, 0,
                    Vector2.Zero, 1f, SpriteEffect, 0);
                
                if (bStrangeShake)
                    iPopupEffect += -1 + CAS.RandomInVisual.Next(2);
                spriteBatch.Draw(txCBRight, v2ChatBottomCenter + new Vector2(16 + WidthOld + iPopupEffect, -HeightOld - iPopupEffect), new Rectangle(0, 0,
                    26, HeightOld + iPopupEffect * 2), cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffect, 0);

                // We made the BG lighter because the chatbox is so dark T-T
                spriteBatch.Draw(RenderMaster.txNoTex, v2ChatBottomCenter + new Vector2(16 - iPopupEffect, -HeightOld - iPopupEffect), new Rectangle(0, 0,
                    WidthOld + iPopupEffect * 2, HeightOld + iPopupEffect * 2), cBgColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffect, 0);
                
                // The origin is the content's bottom-centre, so it is centred over the interior at
                // x 21 + WidthOld/2 with its bottom 3 pixels below the anchor. Pictures use the
                // same origin but are tinted with cColor.
                if (xBubble.tx == null)
                    spriteBatch.DrawString(xFont, Content, Utility.Vector2_ToInts(v2ChatBottomCenter + new Vector2(21 + WidthOld / 2, 3)), cTextColor * fAlpha,
					    0, Utility.Vector2_ToInts(new Vector2(StringSize.X / 2, StringSize.Y)) , 1f, 0, 0);
                else
                spriteBatch.Draw(xBubble.tx, Utility.Vector2_ToInts(v2ChatBottomCenter + new Vector2(21 + WidthOld / 2, 3)), null, cColor * fAlpha,
					    0, new Vector2(xBubble.tx.Width / 2, xBubble.tx.Height) , 1f, 0, 0);
            }
            else
            {
                // Mirrored layout: the left-hand pieces move to x 16 + WidthOld and the right-hand
                // pieces to x -10, and the flip turns them to face the other way. Interior and
                // edge spans match the right-side layout, and no shake is applied.
                spriteBatch.Draw(txCBBotLeft, v2ChatBottomCenter + new Vector2(16 + WidthOld + iPopupEffect, iPopupEffect), null, cColor * fAlpha, 0,
                    Vector2.Zero, 1f, SpriteEffect, 0);
                spriteBatch.Draw(txCBBot, v2ChatBottomCenter + new Vector2(16 - iPopupEffect, iPopupEffect), new Rectangle(0, 0,
                    WidthOld + iPopupEffect * 2, 9), cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffect, 0);
                
                spriteBatch.Draw(txCBBotRight, v2ChatBottomCenter + new Vector2(-iPopupEffect - 10, iPopupEffect), null, cColor * fAlpha, 0,
                    Vector2.Zero, 1f, SpriteEffect, 0);
                spriteBatch.Draw(txCBLeft, v2ChatBottomCenter + new Vector2(16 + WidthOld + iPopupEffect, -HeightOld - iPopupEffect), new Rectangle(0, 0,
                    16, HeightOld + iPopupEffect * 2), cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffect, 0);
                
                spriteBatch.Draw(txCBRight, v2ChatBottomCenter + new Vector2(-iPopupEffect - 10, -HeightOld - iPopupEffect), new Rectangle(0, 0,
                    26, HeightOld + iPopupEffect * 2), cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffect, 0);
                
                spriteBatch.Draw(txCBTopLeft, v2ChatBottomCenter + new Vector2(16 + WidthOld + iPopupEffect, -HeightOld - 9 - iPopupEffect), null, cColor * fAlpha, 0,
                    Vector2.Zero, 1f, SpriteEffect, 0);
                spriteBatch.Draw(txCBTop, v2ChatBottomCenter + new Vector2(16 - iPopupEffect, -HeightOld - 9 - iPopupEffect), new Rectangle(0, 0,
                    WidthOld + iPopupEffect * 2, 9), cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffect, 0);
                
                spriteBatch.Draw(txCBTopRight, v2ChatBottomCenter + new Vector2(-iPopupEffect - 10, -HeightOld - 9 - iPopupEffect), null, cColor * fAlpha, 0,
                    Vector2.Zero, 1f, SpriteEffect, 0);

                // We made the BG lighter because the chatbox is so dark T-T
                spriteBatch.Draw(RenderMaster.txNoTex, v2ChatBottomCenter + new Vector2(16 - iPopupEffect, -HeightOld - iPopupEffect), new Rectangle(0, 0,
                    WidthOld + iPopupEffect * 2, HeightOld + iPopupEffect * 2), cBgColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffect, 0);

                // Content is centred at 14 + WidthOld/2, seven pixels left of the right-side
                // position, and is drawn unflipped.
                if (xBubble.tx == null)
                    spriteBatch.DrawString(xFont, Content, Utility.Vector2_ToInts(v2ChatBottomCenter + new Vector2(14 + WidthOld / 2, 3)), cTextColor * fAlpha,
					    0, Utility.Vector2_ToInts(new Vector2(StringSize.X / 2, StringSize.Y)) , 1f, 0, 0);
                else
                    spriteBatch.Draw(xBubble.tx, Utility.Vector2_ToInts(v2ChatBottomCenter + new Vector2(14 + WidthOld / 2, 3)), null, cColor * fAlpha,
					    0, new Vector2(xBubble.tx.Width / 2, xBubble.tx.Height) , 1f, 0, 0);
            }

        }
        /// <summary>
        /// Per-bubble content and timing: each constructor sets either sMessage or tx, and Render
        /// draws a picture whenever tx is non-null.
        /// </summary>
        public class GenericChatBubble
        {
            public string sMessage;
            /// <summary>
            /// Ticks left on screen, where zero means hidden; iStartTime holds the value it started
            /// from so Render can compute the ticks elapsed.
            /// </summary>
            public int iDisplayTimer;
            public int iStartTime;
            /// <summary>
            /// Visible duration in ticks applied by PopUp.
            /// </summary>
            public int iPopupTimer = 40;// defaultpopuptimer
            public Texture2D tx;

            public GenericChatBubble(string p_sMessage)
            {
                sMessage = p_sMessage;
            }
            public GenericChatBubble(Texture2D p_tx)
            {
                tx = p_tx;
            }
            // Returns true if it's a "pop-up" refresh (in which case a sound effect should be played)
            public bool Refresh()
            {
                // Normal popup!
                if (iDisplayTimer <= 0)
                {
                    PopUp();
                    return true;
                }
                // This bubble is already being displayed
                else
                {
                    // A visible bubble is not restarted. One already fading is lifted back to 10
                    // ticks, at full alpha, and fades again from there; one with 25 ticks left
                    // keeps 25.
                    if (iDisplayTimer < 10)
                    {
                        iDisplayTimer = 10;
                    }
                    return false;
                }
            }
            public void PopUp()
            {
                // Both timers are set together, so the elapsed count restarts at zero and the pop
                // animation replays.
                iStartTime = iDisplayTimer = iPopupTimer;
            }
        }
    }
}
