using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class HudRenderComponent : RenderComponent
    {
        /// <summary>Set once a part has been handed to its own component; the HUD then leaves it out.</summary>
        public bool bMidSeparated, bBotSeparated;

        /// <summary>
        /// Draws the HUD in three parts: the players' bars (top), the name of the tracked quest
        /// (mid), and the local quick slots 1 to 10 along the bottom of the 640 by 360 screen.
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            RenderPart(spriteBatch, 0);
            if (!bMidSeparated)
                RenderPart(spriteBatch, 1);
            if (!bBotSeparated)
                RenderPart(spriteBatch, 2);
        }

        public void RenderPart(SpriteBatch spriteBatch, int iPart)
        {
            if (iPart == 0)
            {
                RenderBars(spriteBatch);
                return;
            }
            if (Program.GetTheGame().xCutsceneMaster.bInCutscene || xView == null)
                return;

            if (iPart == 1)
            {
                string sTracked = xTrackedQuest != null ? CAS.GetLibraryText("Quests", xTrackedQuest.xDescription.sQuestNameReference) : null;
                if (sTracked != null)
                    Program.game._RenderMaster_RenderTextWithOutline(FontManager.Reg7, sTracked, new Vector2(630 - FontManager.Reg7.MeasureString(sTracked).X, 40), Vector2.Zero, 1f, Color.White * fAlpha, Color.Black * fAlpha);
                return;
            }

            // Items draw on both passes, spells on the first.
            for (int iPass = 0; iPass < 2; iPass++)
            {
                for (int i = 1; i <= 10; i++)
                {
                    Vector2 v2Pos = new Vector2(320 - 5 * 26 + 13 + (i - 1) * 26, 340);
                    if (iPass == 0)
                        spriteBatch.Draw(txQuickSlotCircle, v2Pos, null, Color.White * fAlpha, 0f, Utility.PointToVector2(txQuickSlotCircle), 1f, SpriteEffects.None, 0f);
                    RenderQuickSlot(spriteBatch, v2Pos, xView.xEquipment.GetQuickSlotByNumber(i), xView, iPass);
                }
            }
        }

        public RenderComponent SeparateIntoNewComponent_Mid()
        {
            bMidSeparated = true;
            return new HudPartRenderComponent(this, 1);
        }

        public RenderComponent SeparateIntoNewComponent_Bot()
        {
            bBotSeparated = true;
            return new HudPartRenderComponent(this, 2);
        }

        /// <summary>One part of the HUD, drawn on its own layer.</summary>
        public class HudPartRenderComponent : RenderComponent
        {
            public HudRenderComponent xHud;
            public int iPart;

            public HudPartRenderComponent(HudRenderComponent xHud, int iPart)
            {
                this.xHud = xHud;
                this.iPart = iPart;
            }

            public override void Render(SpriteBatch spriteBatch)
            {
                xHud.RenderPart(spriteBatch, iPart);
            }
        }
    }
}
