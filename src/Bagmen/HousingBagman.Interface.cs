/*
 * Draws the housing editor's overlay each frame. During wall selection it highlights the chosen
 * wall column. While the GUI alpha is above zero it draws the menu base, ten category icons in two
 * rows of five, and the item grid for list categories. Last comes the button help bar, whose
 * entries depend on the menu level and whose bubbles are laid out left to right, sized from key
 * names in keyboard mode.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace Bagmen
{
    public partial class HousingBagman
    {
        /// <summary>
        /// The editor's GUI: the top menu of two rows of five category icons with the item list of
        /// the chosen category below it, the highlight of the wall column chosen for a reshape, and
        /// the button help bar of the placing levels.
        /// </summary>
        private void RenderInterface(SpriteBatch spriteBatch)
        {
            if (enMenuLevel == MenuLevel.ReshapeRoom_SelectWall)
                RenderWallSelection(spriteBatch, v2ReshapeRoomSelectionOrigin);

            if (fGUIAlpha > 0f)
            {
                spriteBatch.Draw(txMenuBase, new Vector2(460f, 20f), null, Color.White * fGUIAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                Texture2D[] atxIcons = new Texture2D[] { txIcon_Hand, txIcon_Wallpaper, txIcon_Floor, txIcon_Table, txIcon_Chair, txIcon_Bigstuff, txIcon_Carpet, txIcon_Wallprops, txIcon_Props, txIcon_Settings };
                for (int i = 0; i < atxIcons.Length; i++)
                {
                    Color col = i == iTopMenuSelection ? Color.White : Color.Gray;
                    // Index i maps to column i % 5 and row i / 5, 30 pixels apart; for example
                    // icon 7 sits at 540,85, and only the selected icon is drawn white.
                    spriteBatch.Draw(atxIcons[i], new Vector2(480 + i % 5 * 30, 55 + i / 5 * 30), null, col * fGUIAlpha, 0f, Utility.PointToVector2(atxIcons[i]), 1f, SpriteEffects.None, 0f);
                }
                // The hand tool and settings categories have no item list, so the grid is skipped
                // for them.
                if (enMenuCategory != MenuCategory.HandTool && enMenuCategory != MenuCategory.Settings)
                    RenderContent(lenCurrentList, spriteBatch);
            }

            LocalInputHelper xMenuInput = Program.game.xInput_Menu;
            bool bKeyboard = xMenuInput.enControlMode == LocalInputHelper.ControlMode.Keyboard;
            // Rotate and remove move to other buttons in keyboard mode than in other control
            // modes.
            GameButton rotateyInput = bKeyboard ? xMenuInput.Spell01 : xMenuInput.Attack;
            GameButton grabbyInput = bKeyboard ? xMenuInput.Spell02 : xMenuInput.Spell01;
            List<KeyValuePair<Texture2D, GameButton>> lxHelp = new List<KeyValuePair<Texture2D, GameButton>>();
            if (enMenuLevel == MenuLevel.FurniturePlacement || enMenuLevel == MenuLevel.CarpetPlacement || enMenuLevel == MenuLevel.WallDecorationPlacement
                || enMenuLevel == MenuLevel.FurnitureMovement || enMenuLevel == MenuLevel.CarpetMovement || enMenuLevel == MenuLevel.WallDecorationMovement)
                lxHelp.Add(new KeyValuePair<Texture2D, GameButton>(txHelp_Place, xMenuInput.Action));
            if (enMenuLevel == MenuLevel.FurniturePlacement || enMenuLevel == MenuLevel.FurnitureMovement)
                lxHelp.Add(new KeyValuePair<Texture2D, GameButton>(txHelp_Rotate, rotateyInput));
            if (enMenuLevel == MenuLevel.HandToolSelector)
                lxHelp.Add(new KeyValuePair<Texture2D, GameButton>(txHelp_Remove, grabbyInput));
            // Cancel is added only when another entry exists, so levels with no actions show no
            // bar.
            if (lxHelp.Count > 0)
                lxHelp.Add(new KeyValuePair<Texture2D, GameButton>(txHelp_Cancel, xMenuInput.MenuBack));

            Vector2 v2HelpPos = new Vector2(10f, 326f);
            foreach (KeyValuePair<Texture2D, GameButton> kvp in lxHelp)
            {
                int iWidth = bKeyboard ? (int)FontManager.Reg7.MeasureString(GetKeyString(kvp.Value)).X + 10 : 22;
                RenderHelp(spriteBatch, kvp, iWidth, v2HelpPos);
                // The step covers the 29-pixel left cap, the stretched middle, the 9-pixel right
                // cap and a 4-pixel gap; a gamepad width of 22 gives 64 per bubble.
                v2HelpPos.X += 29 + iWidth + 9 + 4;
            }
        }
    }
}
