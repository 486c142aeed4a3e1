/*
 * Loads a set of frame textures into static fields, then draws resizable boxes from them as
 * nine-slice sprites. Fixed-size corner cells are copied onto the rectangle's corners, 1-pixel
 * strips of the texture are stretched along the edges, and one texel is stretched over the
 * interior. InitUniversal must run before any box method, because each method reads the static
 * textures, while the chat bubble reads textures held by ChatWindow and RenderMaster. Every method
 * only queues SpriteBatch.Draw calls, so it must be called between Begin and End, and fAlpha
 * scales all four channels of the tint.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    /// <summary>
    /// Static-only holder: it keeps no per-instance state, and every member is reached through the
    /// class name.
    /// </summary>
    public class GUI
    {
        /// <summary>
        /// Each texture field stays null until InitUniversal assigns it, and the Render method that
        /// draws from it has no null check.
        /// </summary>
        public static Texture2D txBoxTypeA;
        public static Texture2D txBoxTypeALight;
        public static Texture2D txBoxTypeB;
        public static Texture2D txBoxTypeC;
        public static Texture2D txBoxTypeD;
        public static Texture2D txBoxTypeE;
        public static Texture2D txBoxTypeF;
        /// <summary>
        /// Smaller paper frame, drawn by RenderBoxTypeF_Paper in place of txBoxTypeF when the
        /// target rectangle is under 133 wide or under 119 tall.
        /// </summary>
        public static Texture2D txBoxTypeF2;
        /// <summary>
        /// Map-styled counterparts of txBoxTypeF and txBoxTypeF2, used by RenderBoxTypeF_PaperMAP
        /// with the same size rule and cell layout.
        /// </summary>
        public static Texture2D txBoxTypeFMap;
        public static Texture2D txBoxTypeFMap2;
        public static Texture2D txBoxTypeHorizontalA;
        public static Texture2D txWarningNotice;

        /// <summary>
        /// Asset names are resolved relative to the ContentManager's root directory. ContentManager
        /// caches loaded assets by name, so calling this again with the same manager reassigns the
        /// fields to the cached textures rather than loading new ones.
        /// </summary>
        public static void InitUniversal(ContentManager Content)
        {
            GUI.txBoxTypeA = Content.Load<Texture2D>("GUI/HUD/Universal/Box Type A/Compressed");
            GUI.txBoxTypeALight = Content.Load<Texture2D>("GUI/HUD/Universal/Box Type A/LightCompressed");
            GUI.txBoxTypeB = Content.Load<Texture2D>("GUI/HUD/Universal/Box Type B/Compressed");
            GUI.txBoxTypeC = Content.Load<Texture2D>("GUI/HUD/Universal/Box Type C/Compressed");
            GUI.txBoxTypeD = Content.Load<Texture2D>("GUI/HUD/Universal/BoxTypeD_Compressed");
            GUI.txBoxTypeE = Content.Load<Texture2D>("GUI/HUD/Universal/BoxTypeE_Compressed");
            GUI.txBoxTypeF = Content.Load<Texture2D>("GUI/HUD/Universal/BoxTypeF_Compressed");
            GUI.txBoxTypeF2 = Content.Load<Texture2D>("GUI/HUD/Universal/BoxTypeF2_Compressed");
            GUI.txBoxTypeFMap = Content.Load<Texture2D>("GUI/HUD/Universal/BoxTypeF_CompressedMAP");
            GUI.txBoxTypeFMap2 = Content.Load<Texture2D>("GUI/HUD/Universal/BoxTypeF2_CompressedMAP");
            GUI.txBoxTypeHorizontalA = Content.Load<Texture2D>("GUI/HUD/Universal/HorizontalOnlyA_Compressed");
            GUI.txWarningNotice = Content.Load<Texture2D>("GUI/HUD/Universal/notice");
        }

        /// <summary>
        /// The regular chat bubble frame (ChatWindow's pieces, laid out as ChatbubbleRendercomponent
        /// draws them) stretched over rec: 16 px left, 26 px right, 9 px top and bottom.
        /// </summary>
        public static void RenderChatBubble_Regular(SpriteBatch spriteBatch, float fAlpha, Rectangle rec)
        {
            // The stretchable middle is the rectangle minus the fixed 16 + 26 px side columns and
            // the two 9 px rows; for a 100x50 rec this gives iW 58 and iH 32.
            int iW = rec.Width - 42;
            int iH = rec.Height - 18;
            // Every piece is placed relative to this anchor at the top of the bottom row: for rec
            // (10, 20, 100, 50) it is (10, 61), so the top row lands at 61 - 32 - 9 = 20, which is
            // rec.Top.
            Vector2 v2 = new Vector2(rec.X, rec.Bottom - 9);
            // Multiplying Color.White by fAlpha scales R, G, B and A together, giving a
            // premultiplied-style fade; 0 makes every piece invisible.
            Color c = Color.White * fAlpha;
            spriteBatch.Draw(ChatWindow.txCBBotLeft, v2, c);
            // The edge pieces use a source rectangle iW or iH long instead of a scale factor, so
            // how the texture fills that length depends on the sampler state the caller passed to
            // SpriteBatch.Begin.
            spriteBatch.Draw(ChatWindow.txCBBot, v2 + new Vector2(16, 0), new Rectangle(0, 0, iW, 9), c);
            spriteBatch.Draw(ChatWindow.txCBBotRight, v2 + new Vector2(16 + iW, 0), c);
            spriteBatch.Draw(ChatWindow.txCBLeft, v2 + new Vector2(0, -iH), new Rectangle(0, 0, 16, iH), c);
            spriteBatch.Draw(ChatWindow.txCBTopLeft, v2 + new Vector2(0, -iH - 9), c);
            spriteBatch.Draw(ChatWindow.txCBTop, v2 + new Vector2(16, -iH - 9), new Rectangle(0, 0, iW, 9), c);
            spriteBatch.Draw(ChatWindow.txCBTopRight, v2 + new Vector2(16 + iW, -iH - 9), c);
            spriteBatch.Draw(ChatWindow.txCBRight, v2 + new Vector2(16 + iW, -iH), new Rectangle(0, 0, 26, iH), c);
            // The interior is filled by drawing RenderMaster.txNoTex stretched into the iW x iH
            // area between the frame pieces, with the same tint as the frame.
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)v2.X + 16, (int)v2.Y - iH, iW, iH), c);
        }

        /// <summary>
        /// Convenience overload that draws the frame with a white tint, which leaves the texture's
        /// own colors unchanged.
        /// </summary>
        public static void RenderBoxTypeA(SpriteBatch spriteBatch, float fAlpha, Rectangle rec)
        {
            GUI.RenderBoxTypeA(spriteBatch, Color.White, fAlpha, rec);
        }
        /// <summary>
        /// The texture is laid out as 9x9 corner cells at x and y 0 and 10, with column and row 9
        /// as the 1-pixel strips between them. Edges and the center stretch by Width - 18 and
        /// Height - 18, so rec needs to be at least 18 px in each direction for those factors to
        /// stay positive.
        /// </summary>
        public static void RenderBoxTypeA(SpriteBatch spriteBatch, Color cCol, float fAlpha, Rectangle rec)
        {
            // The tint is recomputed as cCol * fAlpha for each piece; any color passed in is faded
            // by the same alpha.
            spriteBatch.Draw(GUI.txBoxTypeA, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, 9, 9), cCol * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeA, new Vector2(rec.Left, rec.Bottom - 9), new Rectangle(0, 10, 9, 9), cCol * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeA, new Vector2(rec.Right - 9, rec.Top), new Rectangle(10, 0, 9, 9), cCol * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeA, new Vector2(rec.Right - 9, rec.Bottom - 9), new Rectangle(10, 10, 9, 9), cCol * fAlpha);
            // The source strip is 1 px tall and scaled vertically by Height - 18; for a 40x30 rec
            // the side strips become 12 px tall and the top and bottom strips 22 px wide.
            spriteBatch.Draw(GUI.txBoxTypeA, new Vector2(rec.Left, rec.Top + 9), new Rectangle(0, 9, 9, 1), cCol * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 18), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeA, new Vector2(rec.Right - 9, rec.Top + 9), new Rectangle(10, 9, 9, 1), cCol * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 18), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeA, new Vector2(rec.Left + 9, rec.Top), new Rectangle(9, 0, 1, 9), cCol * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 18, 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeA, new Vector2(rec.Left + 9, rec.Bottom - 9), new Rectangle(9, 10, 1, 9), cCol * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 18, 1f), SpriteEffects.None, 0f);
            // A single texel at (9, 9) is scaled to the whole interior, so the inner fill is one
            // flat color.
            spriteBatch.Draw(GUI.txBoxTypeA, new Vector2(rec.Left + 9, rec.Top + 9), new Rectangle(9, 9, 1, 1), cCol * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 18, rec.Height - 18), SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Same nine-slice scheme as RenderBoxTypeA but with 10 px corners at offsets 0 and 10, so
        /// the stretched parts are Width - 20 and Height - 20 and rec should be at least 20 px each
        /// way. The tint is always white faded by fAlpha.
        /// </summary>
        public static void RenderBoxTypeALight(SpriteBatch spriteBatch, float fAlpha, Rectangle rec)
        {
            spriteBatch.Draw(GUI.txBoxTypeALight, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, 10, 10), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeALight, new Vector2(rec.Left, rec.Bottom - 10), new Rectangle(0, 10, 10, 10), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeALight, new Vector2(rec.Right - 10, rec.Top), new Rectangle(10, 0, 10, 10), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeALight, new Vector2(rec.Right - 10, rec.Bottom - 10), new Rectangle(10, 10, 10, 10), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeALight, new Vector2(rec.Left, rec.Top + 10), new Rectangle(0, 10, 10, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 20), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeALight, new Vector2(rec.Right - 10, rec.Top + 10), new Rectangle(10, 10, 10, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 20), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeALight, new Vector2(rec.Left + 10, rec.Top), new Rectangle(10, 0, 1, 10), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 20, 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeALight, new Vector2(rec.Left + 10, rec.Bottom - 10), new Rectangle(10, 10, 1, 10), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 20, 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeALight, new Vector2(rec.Left + 10, rec.Top + 10), new Rectangle(10, 10, 1, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 20, rec.Height - 20), SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Small 4 px frame: corner cells sit at offsets 0 and 5 with the strips at index 4, and
        /// the middle stretches by Width - 8 and Height - 8.
        /// </summary>
        public static void RenderBoxTypeB(SpriteBatch spriteBatch, float fAlpha, Rectangle rec)
        {
            spriteBatch.Draw(GUI.txBoxTypeB, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, 4, 4), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeB, new Vector2(rec.Left, rec.Bottom - 4), new Rectangle(0, 5, 4, 4), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeB, new Vector2(rec.Right - 4, rec.Top), new Rectangle(5, 0, 4, 4), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeB, new Vector2(rec.Right - 4, rec.Bottom - 4), new Rectangle(5, 5, 4, 4), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeB, new Vector2(rec.Left, rec.Top + 4), new Rectangle(0, 4, 4, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 8), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeB, new Vector2(rec.Right - 4, rec.Top + 4), new Rectangle(5, 4, 4, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 8), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeB, new Vector2(rec.Left + 4, rec.Top), new Rectangle(4, 0, 1, 4), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 8, 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeB, new Vector2(rec.Left + 4, rec.Bottom - 4), new Rectangle(4, 5, 1, 4), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 8, 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeB, new Vector2(rec.Left + 4, rec.Top + 4), new Rectangle(4, 4, 1, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 8, rec.Height - 8), SpriteEffects.None, 0f);
        }
        /// <summary>
        /// The top and bottom rows differ in height: top corners are 6x5 and bottom corners 6x6,
        /// taken from row 6. The vertical stretch therefore starts at Top + 5 and spans Height -
        /// 11. For a 30 px tall rec this gives 5 + 19 + 6 = 30.
        /// </summary>
        public static void RenderBoxTypeC(SpriteBatch spriteBatch, float fAlpha, Rectangle rec)
        {
            spriteBatch.Draw(GUI.txBoxTypeC, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, 6, 5), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeC, new Vector2(rec.Left, rec.Bottom - 6), new Rectangle(0, 6, 6, 6), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeC, new Vector2(rec.Right - 6, rec.Top), new Rectangle(7, 0, 6, 5), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeC, new Vector2(rec.Right - 6, rec.Bottom - 6), new Rectangle(7, 6, 6, 6), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeC, new Vector2(rec.Left, rec.Top + 5), new Rectangle(0, 5, 6, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 11), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeC, new Vector2(rec.Right - 6, rec.Top + 5), new Rectangle(7, 5, 6, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 11), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeC, new Vector2(rec.Left + 6, rec.Top), new Rectangle(6, 0, 1, 5), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 12, 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeC, new Vector2(rec.Left + 6, rec.Bottom - 6), new Rectangle(6, 6, 1, 6), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 12, 1f), SpriteEffects.None, 0f);
            // The interior texel is taken from column 6, row 5, the crossing of the 1-pixel strips
            // between the corner cells.
            spriteBatch.Draw(GUI.txBoxTypeC, new Vector2(rec.Left + 6, rec.Top + 5), new Rectangle(6, 5, 1, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 12, rec.Height - 11), SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Large 14 px frame with cells at offsets 0 and 15 and strips at index 14; edges and
        /// center stretch by Width - 28 and Height - 28.
        /// </summary>
        public static void RenderBoxTypeD(SpriteBatch spriteBatch, float fAlpha, Rectangle rec)
        {
            spriteBatch.Draw(GUI.txBoxTypeD, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, 14, 14), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeD, new Vector2(rec.Left, rec.Bottom - 14), new Rectangle(0, 15, 14, 14), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeD, new Vector2(rec.Right - 14, rec.Top), new Rectangle(15, 0, 14, 14), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeD, new Vector2(rec.Right - 14, rec.Bottom - 14), new Rectangle(15, 15, 14, 14), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeD, new Vector2(rec.Left, rec.Top + 14), new Rectangle(0, 14, 14, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 28), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeD, new Vector2(rec.Right - 14, rec.Top + 14), new Rectangle(15, 14, 14, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 28), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeD, new Vector2(rec.Left + 14, rec.Top), new Rectangle(14, 0, 1, 14), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 28, 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeD, new Vector2(rec.Left + 14, rec.Bottom - 14), new Rectangle(14, 15, 1, 14), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 28, 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeD, new Vector2(rec.Left + 14, rec.Top + 14), new Rectangle(14, 14, 1, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 28, rec.Height - 28), SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Uneven frame with 3 px sides, a 2 px top and a 12 px bottom, so the vertical stretch
        /// spans Height - 14. For a 40 px tall rec the rows are 2 + 26 + 12 = 40, and the bottom
        /// row starts at Bottom - 12.
        /// </summary>
        public static void RenderBoxTypeE(SpriteBatch spriteBatch, float fAlpha, Rectangle rec)
        {
            spriteBatch.Draw(GUI.txBoxTypeE, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, 3, 2), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeE, new Vector2(rec.Left, rec.Bottom - 12), new Rectangle(0, 3, 3, 12), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeE, new Vector2(rec.Right - 3, rec.Top), new Rectangle(4, 0, 3, 2), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeE, new Vector2(rec.Right - 3, rec.Bottom - 12), new Rectangle(4, 3, 3, 12), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeE, new Vector2(rec.Left, rec.Top + 2), new Rectangle(0, 2, 3, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 14), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeE, new Vector2(rec.Right - 3, rec.Top + 2), new Rectangle(4, 2, 3, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 14), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeE, new Vector2(rec.Left + 3, rec.Top), new Rectangle(3, 0, 1, 2), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 6, 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeE, new Vector2(rec.Left + 3, rec.Bottom - 12), new Rectangle(3, 3, 1, 12), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 6, 1f), SpriteEffects.None, 0f);
            spriteBatch.Draw(GUI.txBoxTypeE, new Vector2(rec.Left + 3, rec.Top + 2), new Rectangle(3, 2, 1, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 6, rec.Height - 14), SpriteEffects.None, 0f);
        }



        public static void RenderBoxTypeF_Paper(SpriteBatch spriteBatch, float fAlpha, Rectangle rec)
        {
            // The detailed 66 px wide frame is chosen only when both dimensions fit it; otherwise
            // the 25 px frame is used. For example, 300x100 falls back to the small frame because
            // its height is under 119.
            if (rec.Width >= 133 && rec.Height >= 119)
            {
                // In the large frame the top corners are 66x55 and the bottom corners 66x63. The
                // middle stretches by Width - 132 and Height - 118. For 200x150 that is 66 + 68 +
                // 66 wide and 55 + 32 + 63 tall, and at the 133x119 minimum each stretched part is
                // 1 px.
                spriteBatch.Draw(GUI.txBoxTypeF, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, 66, 55), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeF, new Vector2(rec.Left, rec.Bottom - 63), new Rectangle(0, 56, 66, 63), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeF, new Vector2(rec.Right - 66, rec.Top), new Rectangle(67, 0, 66, 55), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeF, new Vector2(rec.Right - 66, rec.Bottom - 63), new Rectangle(67, 56, 66, 63), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeF, new Vector2(rec.Left, rec.Top + 55), new Rectangle(0, 55, 66, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 118), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeF, new Vector2(rec.Right - 66, rec.Top + 55), new Rectangle(67, 55, 66, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 118), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeF, new Vector2(rec.Left + 66, rec.Top), new Rectangle(66, 0, 1, 55), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 132, 1f), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeF, new Vector2(rec.Left + 66, rec.Bottom - 63), new Rectangle(66, 56, 1, 63), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 132, 1f), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeF, new Vector2(rec.Left + 66, rec.Top + 55), new Rectangle(66, 55, 1, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 132, rec.Height - 118), SpriteEffects.None, 0f);
            }
            else
            {
                // The small frame uses 25x25 corners at offsets 0 and 26 and stretches by Width -
                // 50 and Height - 50, so it should get a rec at least 50 px each way.
                spriteBatch.Draw(GUI.txBoxTypeF2, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, 25, 25), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeF2, new Vector2(rec.Left, rec.Bottom - 25), new Rectangle(0, 26, 25, 25), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeF2, new Vector2(rec.Right - 25, rec.Top), new Rectangle(26, 0, 25, 25), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeF2, new Vector2(rec.Right - 25, rec.Bottom - 25), new Rectangle(26, 26, 25, 25), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeF2, new Vector2(rec.Left, rec.Top + 25), new Rectangle(0, 26, 25, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 50), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeF2, new Vector2(rec.Right - 25, rec.Top + 25), new Rectangle(26, 26, 25, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 50), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeF2, new Vector2(rec.Left + 25, rec.Top), new Rectangle(26, 0, 1, 25), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 50, 1f), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeF2, new Vector2(rec.Left + 25, rec.Bottom - 25), new Rectangle(26, 26, 1, 25), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 50, 1f), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeF2, new Vector2(rec.Left + 25, rec.Top + 25), new Rectangle(25, 25, 1, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 50, rec.Height - 50), SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Draws the same geometry and uses the same 133x119 switch as RenderBoxTypeF_Paper, but
        /// takes its pieces from the map textures. Those textures must share the paper textures'
        /// cell layout for the pieces to line up.
        /// </summary>
        public static void RenderBoxTypeF_PaperMAP(SpriteBatch spriteBatch, float fAlpha, Rectangle rec)
        {
            if (rec.Width >= 133 && rec.Height >= 119)
            {
                spriteBatch.Draw(GUI.txBoxTypeFMap, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, 66, 55), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeFMap, new Vector2(rec.Left, rec.Bottom - 63), new Rectangle(0, 56, 66, 63), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeFMap, new Vector2(rec.Right - 66, rec.Top), new Rectangle(67, 0, 66, 55), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeFMap, new Vector2(rec.Right - 66, rec.Bottom - 63), new Rectangle(67, 56, 66, 63), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeFMap, new Vector2(rec.Left, rec.Top + 55), new Rectangle(0, 55, 66, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 118), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeFMap, new Vector2(rec.Right - 66, rec.Top + 55), new Rectangle(67, 55, 66, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 118), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeFMap, new Vector2(rec.Left + 66, rec.Top), new Rectangle(66, 0, 1, 55), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 132, 1f), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeFMap, new Vector2(rec.Left + 66, rec.Bottom - 63), new Rectangle(66, 56, 1, 63), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 132, 1f), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeFMap, new Vector2(rec.Left + 66, rec.Top + 55), new Rectangle(66, 55, 1, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 132, rec.Height - 118), SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.Draw(GUI.txBoxTypeFMap2, new Vector2(rec.Left, rec.Top), new Rectangle(0, 0, 25, 25), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeFMap2, new Vector2(rec.Left, rec.Bottom - 25), new Rectangle(0, 26, 25, 25), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeFMap2, new Vector2(rec.Right - 25, rec.Top), new Rectangle(26, 0, 25, 25), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeFMap2, new Vector2(rec.Right - 25, rec.Bottom - 25), new Rectangle(26, 26, 25, 25), Color.White * fAlpha);
                spriteBatch.Draw(GUI.txBoxTypeFMap2, new Vector2(rec.Left, rec.Top + 25), new Rectangle(0, 26, 25, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 50), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeFMap2, new Vector2(rec.Right - 25, rec.Top + 25), new Rectangle(26, 26, 25, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(1f, rec.Height - 50), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeFMap2, new Vector2(rec.Left + 25, rec.Top), new Rectangle(26, 0, 1, 25), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 50, 1f), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeFMap2, new Vector2(rec.Left + 25, rec.Bottom - 25), new Rectangle(26, 26, 1, 25), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 50, 1f), SpriteEffects.None, 0f);
                spriteBatch.Draw(GUI.txBoxTypeFMap2, new Vector2(rec.Left + 25, rec.Top + 25), new Rectangle(25, 25, 1, 1), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(rec.Width - 50, rec.Height - 50), SpriteEffects.None, 0f);
            }
        }









        /// <summary>
        /// Draws a fixed 24 px tall bar from v2TopLeft with 10 px end caps and no vertical
        /// stretching. For iWidth 100 the caps sit at x 0 and 90, and the 1 px column at x 10 of
        /// the texture is stretched 80 px between them. iWidth should be at least 20 so the stretch
        /// factor stays positive.
        /// </summary>
        public static void RenderHorizontalBoxTypeA(SpriteBatch spriteBatch, float fAlpha, Vector2 v2TopLeft, int iWidth)
        {
            spriteBatch.Draw(GUI.txBoxTypeHorizontalA, v2TopLeft + new Vector2(0f, 0f), new Rectangle(0, 0, 10, 24), Color.White * fAlpha);
            // The right cap is read from x 11 of the texture, one past the 1 px middle column at x
            // 10 that the stretched piece uses.
            spriteBatch.Draw(GUI.txBoxTypeHorizontalA, v2TopLeft + new Vector2(iWidth - 10, 0f), new Rectangle(11, 0, 10, 24), Color.White * fAlpha);
            spriteBatch.Draw(GUI.txBoxTypeHorizontalA, v2TopLeft + new Vector2(10f, 0f), new Rectangle(10, 0, 1, 24), Color.White * fAlpha, 0f, Vector2.Zero, new Vector2(iWidth - 20, 1f), SpriteEffects.None, 0f);
        }


    }
}
