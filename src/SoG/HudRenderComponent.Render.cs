using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class HudRenderComponent : RenderComponent
    {
        /// <summary>
        /// Draws the HUD: the players' bars, then the local quick slots 1 to 10 in a row along the
        /// bottom of the 640 by 360 screen (items draw on both passes, spells on the first).
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            RenderBars(spriteBatch);
            if (Program.GetTheGame().xCutsceneMaster.bInCutscene || xView == null)
                return;

            for (int iPass = 0; iPass < 2; iPass++)
            {
                for (int i = 1; i <= 10; i++)
                {
                    Vector2 v2Pos = new Vector2(320 - 5 * 26 + 13 + (i - 1) * 26, 340);
                    if (iPass == 0)
                        spriteBatch.Draw(txQuickSlotCircle, v2Pos, null, Color.White, 0f, Utility.PointToVector2(txQuickSlotCircle), 1f, SpriteEffects.None, 0f);
                    RenderQuickSlot(spriteBatch, v2Pos, xView.xEquipment.GetQuickSlotByNumber(i), xView, iPass);
                }
            }
        }
    }
}
