/*
 * Fills a world rectangle with a texture tinted by cColor and fAlpha, as a static render
 * component. Render uses the texture mapped to the current render pass in dentxAlternateTextures
 * if there is one, otherwise the base texture, skips drawing when that is RenderMaster.txNullTex,
 * and moves the rectangle into screen space.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace SoG
{
    public class RectangleRenderComponent : RenderComponent
    {
        /// <summary>
        /// Per-pass texture overrides; mapping a pass to RenderMaster.txNullTex hides the rectangle
        /// in that pass.
        /// </summary>
        public Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D> dentxAlternateTextures = new Dictionary<RenderMaster.PlayfieldRenderPass, Texture2D>();
        public Rectangle recRenderAt;
        private Texture2D txBaseTex;

        public RectangleRenderComponent(Rectangle rec, Color color)
            : base()
        {
            // Without a texture argument the fill uses RenderMaster.txNoTex, so the color alone
            // sets its look.
            txBaseTex = SoG.RenderMaster.txNoTex;

            this.enType = RenderComponent.ComponentType.StaticRenderComponent;
            this.cColor = color;
            this.recRenderAt = rec;
        }

        public RectangleRenderComponent(Rectangle rec, Texture2D txBaseTex, Color color)
            : base()
        {
            this.txBaseTex = txBaseTex;
            this.enType = RenderComponent.ComponentType.StaticRenderComponent;
            this.cColor = color;
            this.recRenderAt = rec;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            Texture2D txTex = txBaseTex;
            if (dentxAlternateTextures.ContainsKey(RenderMaster.enCurrentPass))
            {
                txTex = dentxAlternateTextures[RenderMaster.enCurrentPass];
            }
            if (txTex == RenderMaster.txNullTex)
                return;
            {
                // Camera and render offset are truncated to int per axis and the size is kept: X
                // 100, camera 40.7 and offset 3 give 100 - 40 + 3 = 63.
                Rectangle actRec = new Rectangle(recRenderAt.X - (int)xCamera.v2TopLeft.X + (int)this.v2OffsetRenderPos.X, recRenderAt.Y - (int)xCamera.v2TopLeft.Y + (int)this.v2OffsetRenderPos.Y, recRenderAt.Width, recRenderAt.Height);
                spriteBatch.Draw(txTex, actRec, cColor * fAlpha);
            }
        }
    }
}
