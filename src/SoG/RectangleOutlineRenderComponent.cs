/*
 * Draws the outline of a world-space rectangle as solid bars iLineWidth thick, shifted into screen
 * space by the camera's top-left. The top and bottom bars span the full width. The left and right
 * bars fill only the height between them, so no corner is drawn twice. RenderSide is a bit set
 * that chooses which bars appear.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class RectangleOutlineRenderComponent : RenderComponent
    {
        public Rectangle recRenderBounds;
        public int iLineWidth;

        /// <summary>
        /// Defaults to All, which takes the branch that draws all four bars without testing flags.
        /// </summary>
        RectangleOutlineRenderComponent.RenderSide enRenderSides = RectangleOutlineRenderComponent.RenderSide.All;

        public RectangleOutlineRenderComponent(Rectangle recRenderBounds, Color colLineColor, int iLineWidth)
        {
            this.recRenderBounds = recRenderBounds;
            this.cColor = colLineColor;
            this.iLineWidth = iLineWidth;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // Only the position moves into screen space; the size is kept. The int cast truncates
            // the float camera offset, so a left of 100 with a camera X of 30.7 gives 69.
            Rectangle recRender = new Rectangle((int)(recRenderBounds.Left - xCamera.v2TopLeft.X), (int)(recRenderBounds.Top - xCamera.v2TopLeft.Y),
                recRenderBounds.Width, recRenderBounds.Height);

            if (this.enRenderSides == RenderSide.All)
            {
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(recRender.Left, recRender.Top, recRender.Width, this.iLineWidth), this.cColor * this.fAlpha); //--Up
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(recRender.Left, recRender.Bottom - this.iLineWidth, recRender.Width, this.iLineWidth), this.cColor * this.fAlpha); //--Down
                // Side bars start one line width below the top and are two widths shorter. For a
                // rectangle 20 high with a width of 3, they cover rows 3 to 16, between the top
                // bar's rows 0–2 and the bottom bar's rows 17–19.
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(recRender.Left, recRender.Top + this.iLineWidth, this.iLineWidth, recRender.Height - this.iLineWidth * 2), this.cColor * this.fAlpha); //--Left
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(recRender.Right - this.iLineWidth, recRender.Top + this.iLineWidth, this.iLineWidth, recRender.Height - this.iLineWidth * 2), this.cColor * this.fAlpha); //--Right
            }
            else
            {
                // If a side bar is drawn without the top or bottom bar next to it, the corner
                // squares stay empty, because side bars still skip those rows.
                if (enRenderSides.HasFlag(RenderSide.Top)) {
                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(recRender.Left, recRender.Top, recRender.Width, this.iLineWidth), this.cColor * this.fAlpha); //--Up
                }
                if (enRenderSides.HasFlag(RenderSide.Bottom)) {
                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(recRender.Left, recRender.Bottom - this.iLineWidth, recRender.Width, this.iLineWidth), this.cColor * this.fAlpha); //--Down
                }
                if (enRenderSides.HasFlag(RenderSide.Left)) {
                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(recRender.Left, recRender.Top + this.iLineWidth, this.iLineWidth, recRender.Height - this.iLineWidth * 2), this.cColor * this.fAlpha); //--Left
                }
                if (enRenderSides.HasFlag(RenderSide.Right)) {
                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle(recRender.Right - this.iLineWidth, recRender.Top + this.iLineWidth, this.iLineWidth, recRender.Height - this.iLineWidth * 2), this.cColor * this.fAlpha); //--Right
                }
            }
        }

        /// <summary>
        /// Each side is one bit, so sides combine with |, and HasFlag tests each bit on its own.
        /// None draws nothing, because it fails the All test and every flag test.
        /// </summary>
        [Flags]
        public enum RenderSide : byte
        {
            None = 0b0000, Top = 0b0001, Right = 0b0010, Bottom = 0b0100, Left = 0b1000, All = Top | Right | Bottom | Left
        }
    }
}
