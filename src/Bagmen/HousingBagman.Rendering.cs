/*
 * Draws the house-editing overlays and menu pieces: wall-selection highlights, dimming of
 * unselected wall columns, button help prompts, the scrollable item grid with its scrollbar, and
 * the selection indicator that hooks onto a render component. Most drawing converts house grid
 * coordinates to screen pixels by adding the active house's grid offset and subtracting the
 * camera's top-left. The indicator methods share rcSelectorIsAttachedTo, which records which
 * render component currently carries rcSelection.Render, so it can be unhooked before hooking it
 * somewhere else. It also removes doorways by world position, switches season skins on furniture
 * across every sub-house, and builds a per-slot save path.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SoG;

namespace Bagmen
{
    public partial class HousingBagman : Bagman, ICanHazInput
    {
        /// <summary>
        /// v2Wall.X is the wall column and v2Wall.Y chooses the top wall when 0 and the bottom wall
        /// otherwise. The tint is green at 35% opacity when CheckPossibility("allowed") passes and
        /// red otherwise.
        /// </summary>
        private void RenderWallSelection(SpriteBatch spriteBatch, Vector2 v2Wall)
        {
            // The top band starts 60 pixels above the grid and reaches down by that column's
            // lbyWallPushDown cells. With a cell height of 16 and a push-down of 2, it is 60 + 32
            // = 92 pixels tall.
            if (v2Wall.Y == 0)
            {
                Color color = new Color(24, 145, 32);
                if (!CheckPossibility("allowed"))
                    color = Color.Red;
                float fOpac = 0.35f;

                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xActiveHouse.v2HousingGridOffset.X
                     + (xActiveHouse.v2CellSize.X * v2Wall.X) - Program.game.xCamera.v2TopLeft.X),
                    (int)(xActiveHouse.v2HousingGridOffset.Y - 60 - Program.game.xCamera.v2TopLeft.Y),
                    (int)xActiveHouse.v2CellSize.X,
                    (int)(60 + xActiveHouse.v2CellSize.Y * xActiveHouse.lbyWallPushDown[(byte)v2Wall.X])), color * fOpac);
            }
            else
            {
                Color color = new Color(24, 145, 32);
                if (!CheckPossibility("allowed"))
                    color = Color.Red;
                float fOpac = 0.35f;
            
                // The bottom band starts lbyWallPushUp cells above the grid's bottom edge and is 8
                // pixels plus those cells tall, so it always reaches 8 pixels past the bottom row.
                spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xActiveHouse.v2HousingGridOffset.X
                     + (xActiveHouse.v2CellSize.X * v2Wall.X) - Program.game.xCamera.v2TopLeft.X),
                    (int)(xActiveHouse.v2HousingGridOffset.Y
                    + (xActiveHouse.v2CellSize.Y * xActiveHouse.byHouseHeight)
                    - (xActiveHouse.v2CellSize.Y * xActiveHouse.lbyWallPushUp[(byte)v2Wall.X])
                    - Program.game.xCamera.v2TopLeft.Y),
                    (int)xActiveHouse.v2CellSize.X,
                    (int)(8 + xActiveHouse.v2CellSize.Y * xActiveHouse.lbyWallPushUp[(byte)v2Wall.X])), color * fOpac);
            }
        }

        /// <summary>
        /// Darkens every wall column outside the inclusive range iLeft..iRight at 70% black, so the
        /// chosen span stands out. bTop picks the top or the bottom wall, using the same geometry
        /// as RenderWallSelection.
        /// </summary>
        private void RenderReverseWallSelection(SpriteBatch spriteBatch, bool bTop, int iLeft, int iRight)
        {
            for (int i = 0; i < xActiveHouse.byHouseWidth; i++)
            {
                // Both bounds are inclusive. With iLeft = 2 and iRight = 4, columns 2, 3 and 4
                // stay undimmed.
                if (i >= iLeft &&
                    i <= iRight)
                        continue;

                if (bTop)
                {
                   
                    Color color = Color.Black;
                    int iHeight = 63;
                    float fOpac = 0.7f;

                    // The top shade is a fixed 63 pixels tall and ends at the column's pushed-down
                    // wall line, not at the grid's top edge.
                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xActiveHouse.v2HousingGridOffset.X
                         + (xActiveHouse.v2CellSize.X * i) - Program.game.xCamera.v2TopLeft.X),
                        (int)(xActiveHouse.v2HousingGridOffset.Y - iHeight + xActiveHouse.lbyWallPushDown[i] * xActiveHouse.v2CellSize.Y
                        - Program.game.xCamera.v2TopLeft.Y),
                        (int)xActiveHouse.v2CellSize.X,
                        iHeight), color * fOpac);
                }
                else
                {
                    Color color = Color.Black;
                    int iHeight = 8;
                    float fOpac = 0.7f;


                    spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)(xActiveHouse.v2HousingGridOffset.X
                         + (xActiveHouse.v2CellSize.X * i) - Program.game.xCamera.v2TopLeft.X),
                        (int)(xActiveHouse.v2HousingGridOffset.Y
                        + (xActiveHouse.v2CellSize.Y * xActiveHouse.byHouseHeight)
                        - (xActiveHouse.v2CellSize.Y * xActiveHouse.lbyWallPushUp[i])
                        - Program.game.xCamera.v2TopLeft.Y),
                        (int)xActiveHouse.v2CellSize.X,
                        (int)(iHeight + xActiveHouse.v2CellSize.Y * xActiveHouse.lbyWallPushUp[i])), color * fOpac);
                }
            }
        }

        /// <summary>
        /// Each SetHandIndicator method first unhooks rcSelection.Render from the component it is
        /// attached to. This keeps the indicator from drawing twice or lingering on a component it
        /// no longer marks.
        /// </summary>
        public void SetHandIndicator_Door()
        {
            if (rcSelectorIsAttachedTo != null)
            {
                rcSelectorIsAttachedTo.delRenderBefore -= rcSelection.Render;
            }

            rcSelection.rcFollowAlpha = null;

                    // The door indicator draws before the active house's darkness render
                    // component, with no alpha to follow.
                    xActiveHouse.xDarknessRC.delRenderBefore += rcSelection.Render;
           

            rcSelectorIsAttachedTo = xActiveHouse.xDarknessRC;
            rcSelection.v2OffsetRenderPos = Vector2.Zero;
        }

        public void SetHandIndicator_Floor()
        {
            
            if (rcSelectorIsAttachedTo != null)
            {
                rcSelectorIsAttachedTo.delRenderBefore -= rcSelection.Render;
            }

            rcSelection.rcFollowAlpha = null;

            // The floor indicator hooks onto the walls render component instead.
            xActiveHouse.xWallsRC.delRenderBefore += rcSelection.Render;

            rcSelectorIsAttachedTo = xActiveHouse.xWallsRC;
            rcSelection.v2OffsetRenderPos = Vector2.Zero;
        }

        public void SetHandIndicator_SingleItem(HousingItem xItem)
        {
            if (rcSelectorIsAttachedTo != null)
            {
                rcSelectorIsAttachedTo.delRenderBefore -= rcSelection.Render;
            }

            rcSelection.rcFollowAlpha = null;

            // The indicator follows the item's alpha and draws before the item's own render
            // component.
            rcSelection.rcFollowAlpha = xItem.xRenderComponent;
            rcSelectorIsAttachedTo = xItem.xRenderComponent;

                rcSelectorIsAttachedTo.delRenderBefore += rcSelection.Render;

            // The indicator is also unhooked from the walls component, since the floor case
            // attaches it there.
            xActiveHouse.xWallsRC.delRenderBefore -= rcSelection.Render;

            rcSelection.v2OffsetRenderPos = Vector2.Zero;
        }

        /// <summary>
        /// Assigning null empties the whole delegate, so every handler on the attached component
        /// and on the walls component is dropped, not only rcSelection.Render. bAllowedPosition is
        /// reset to true for the next placement.
        /// </summary>
        public void ClearHandIndicator()
        {
            if (rcSelectorIsAttachedTo != null)
            {
                rcSelectorIsAttachedTo.delRenderBefore = null;
            }
            rcSelectorIsAttachedTo = null;

            rcSelection.bAllowedPosition = true;
            xActiveHouse.xWallsRC.delRenderBefore = null;
        }

        /// <summary>
        /// Button names longer than 6 characters are cut to their first 6, so a 9-character name
        /// shows only 6 letters on the key cap.
        /// </summary>
        private string GetKeyString(GameButton xButton)
        {
            string txt = xButton.ToString();

            if (txt.Length > 6)
                txt = txt.Substring(0, 6);
            return txt;
        }

        private void RenderHelp(SpriteBatch spriteBatch, KeyValuePair<Texture2D, GameButton> kvp, int iWidth, Vector2 v2ButtonTopLeft)
        {
            Texture2D txBkg = kvp.Key;
            GameButton xButton = kvp.Value;
            RenderHelpBase(spriteBatch, txBkg, iWidth, v2ButtonTopLeft);

            // Keyboard mode shows the button's name as text. Any other control mode shows a
            // gamepad button texture.
            if (Program.game.xInput_Menu.enControlMode == LocalInputHelper.ControlMode.Keyboard)
                RenderHelpButtonText(spriteBatch, GetKeyString(xButton), v2ButtonTopLeft);
            else
            {
                Texture2D txButtonGraphic = Utility.GetTextureFromGamepadButton(xButton.Button);

                RenderHelpButtonTexture(spriteBatch, txButtonGraphic, v2ButtonTopLeft);
            }
        }

        /// <summary>
        /// Builds a stretchable background from three slices of txBkg, each 26 pixels tall: a
        /// 29-pixel left cap taken from x 0, a 1-pixel column from x 29 repeated iTextWidth times,
        /// and a 9-pixel right cap from x 53. With iTextWidth = 10, the right cap lands at x 39 and
        /// the whole prompt is 48 pixels wide.
        /// </summary>
        private void RenderHelpBase(SpriteBatch spriteBatch, Texture2D txBkg, int iTextWidth, Vector2 v2ButtonTopLeft)
        {
            spriteBatch.Draw(txBkg, v2ButtonTopLeft, new Rectangle(0, 0, 29, 26), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            for (int i = 0; i < iTextWidth; i++)
                spriteBatch.Draw(txBkg, v2ButtonTopLeft + new Vector2(29 + i, 0f), new Rectangle(29, 0, 1, 26), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            spriteBatch.Draw(txBkg, v2ButtonTopLeft + new Vector2(29 + iTextWidth, 0f), new Rectangle(53, 0, 9, 26), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }

        private void RenderHelpButtonText(SpriteBatch spriteBatch, string sText, Vector2 v2HelpThingTopLeft)
        {
            Vector2 v2TopLeft = v2HelpThingTopLeft + new Vector2(30f, 5f);

            // The key cap is sized to the measured Reg7 text width. A text width of 20 makes the
            // middle piece 22 pixels wide, starting at x 4, and puts the right piece at x 26.
            float fTextLength = FontManager.GetFont(FontManager.FontType.Reg7).MeasureString(sText).X;

            float fAlpha = 1f;
            float fScale = 1f;

            spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyLeft, v2TopLeft + new Vector2(0f, 1f), null, Color.White * fAlpha,
                0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyMid, v2TopLeft + new Vector2(4f, 1f),
                new Rectangle(0, 0, (int)fTextLength + 2, 14), Color.White * fAlpha,
                0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            spriteBatch.Draw(InGameMenu.txWindow_HelpBarBot_KeyRight, v2TopLeft + new Vector2(6f + fTextLength, 1f), null, Color.White * fAlpha,
                0, Vector2.Zero, fScale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(FontManager.Reg7, sText, v2TopLeft + new Vector2(6f, 0f), Color.Black * fAlpha, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0f);
        }

        private void RenderHelpButtonTexture(SpriteBatch spriteBatch, Texture2D txButtonGraphic, Vector2 v2ButtonTopLeft)
        {
            spriteBatch.Draw(txButtonGraphic, v2ButtonTopLeft + new Vector2(43f, 13f), null, Color.White,
                0f, Utility.PointToVector2(txButtonGraphic), 1f, SpriteEffects.None, 0f);
        }

        public void RenderContent(List<SoG.ItemCodex.ItemTypes> list, SpriteBatch spriteBatch)
        {
            int iListLength = list.Count;
            Color color = Color.White;

            // The row count comes from lenCurrentList, while drawing iterates over list. Up to 24
            // entries (six rows of four) give 0 or less, and the scrollbar is drawn at full
            // length.
            int iRows = (lenCurrentList.Count - 1) / 4 - 5;

            Vector2 v2TopLeft = new Vector2(603f, 118f);

            if (iRows <= 0)
            {
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, v2TopLeft + new Vector2(0f, 8f), null,
                    color * fGUIAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, v2TopLeft + new Vector2(0f, 10f),
                    new Rectangle(0, 0, 9, 197), color * fGUIAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, v2TopLeft + new Vector2(0f, 207f), null,
                    color * fGUIAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }
            else
            {
                // The 197-pixel track is split into iRows + 3 parts. The thumb spans 3 of them and
                // moves down one part per scrolled row. With 30 entries, iRows = 29/4 - 5 = 2, so
                // one part is 39.4 pixels, the thumb is 118 pixels long, and at iScrollOffset 1 it
                // sits 39 pixels down.
                float fRatio = 197f / (iRows + 3);
                 
                int iMidLength = (int)(fRatio * 3);
                int iOffset = (int)(fRatio * iScrollOffset);

                spriteBatch.Draw(InGameMenu.txMainContentScroll_Top, v2TopLeft + new Vector2(0f, 8f + iOffset), null,
                    color * fGUIAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Mid, v2TopLeft + new Vector2(0f, 10 + iOffset),
                    new Rectangle(0, 0, 9, iMidLength), color * fGUIAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(InGameMenu.txMainContentScroll_Bottom, v2TopLeft + new Vector2(0f, 10 + iMidLength + iOffset), null,
                    color * fGUIAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }

            // Drawing starts at the first item of the scrolled-to row and stops after 24 icons or
            // at the end of the list.
            for (int iRenders = 0, i = iScrollOffset * 4; i < iListLength &&
                    iRenders < 24; i++)
            {
                iRenders++;
                // Four columns on a 35-pixel pitch. With iScrollOffset 1, item 6 is column 2 of
                // the first visible row, at (550, 137).
                int x = i % 4;
                int y = i / 4 - iScrollOffset;
                Vector2 v2Position = new Vector2(480 + x * 35, 137 + y * 35);

                // color is reset on every pass because the out-of-stock tint below changes it for
                // the selected item.
                color = Color.White;
                if (enMenuLevel == MenuLevel.TopMenu)
                    color = Color.Gray;

                if (iContentSelection == i)
                {
                    spriteBatch.Draw(InGameMenu.txItemFrame_Selected, v2Position, null, color * fGUIAlpha,
                        0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected), 1f, SpriteEffects.None, 0f);

                    // The glimmer targets the selected cell only while the content grid itself has
                    // focus.
                    if (enMenuLevel == MenuLevel.ContentSelection)
                        xTargetGlimmer.SetSquareTarget(v2Position, new Vector2(23f, 23f));
                }
                else
                {
                    spriteBatch.Draw(InGameMenu.txItemFrame_NotSelected, v2Position, null, color * fGUIAlpha,
                        0f, Utility.PointToVector2(InGameMenu.txItemFrame_Selected), 1f, SpriteEffects.None, 0f);
                }

                Texture2D txItemIcon = ItemCodex.GetItemDescription(list[i]).txDisplayImage;
                spriteBatch.Draw(txItemIcon, v2Position, null, color * fGUIAlpha,
                    0f, Utility.PointToVector2(txItemIcon), 1f, SpriteEffects.None, 0f);

                string sAmount = "x" + CAS.LocalPlayer.xInventory.GetAmount(list[i]);
                SpriteFont fnt = FontManager.Bold8Spacing1;
                Vector2 v2Jitter = Vector2.Zero;
                // The warning fades with iOutOfStockWarning over a 30 scale. At 15, the jitter is
                // scaled by 1 and the amount text is tinted halfway toward red.
                if (iOutOfStockWarning > 0 && iContentSelection == i)
                {
                    v2Jitter = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f * (iOutOfStockWarning / 30f);
                    color = Color.Lerp(color, Color.Red, (iOutOfStockWarning / 30f));
                }

                // The amount label is drawn outlined, offset from the cell position and shifted by
                // the jitter.
                Program.game._RenderMaster_RenderTextWithOutline(fnt, sAmount, v2Position + new Vector2(15f, 5f) + v2Jitter, Utility.Vector2_ToInts(new Vector2(fnt.MeasureString(sAmount).X, 0f)), 1f, color * fGUIAlpha, Color.Black * 0.35f * fGUIAlpha, false);
            }
        }

        private void ShowGlimmer()
        {
            // Sets the glimmer counter to 40. The code that reads iShowGlimmer uses that value.
            iShowGlimmer = 40;
        }

        /// <summary>
        /// Finds the first sub-house whose grid rectangle contains the world position and converts
        /// the position to cell coordinates using this class's v2CellSize. It returns without
        /// changes when no sub-house contains the point.
        /// </summary>
        private void RemoveDoorwayByWorldPosition(Vector2 v2Pos)
        {
            House xContaining = null;

            foreach (House xHouse in xParentHouse.lxSubHouses)
            {
                Rectangle rc = new Rectangle((int)xHouse.v2HousingGridOffset.X, (int)xHouse.v2HousingGridOffset.Y,
                    (int)(xHouse.byHouseWidth * xHouse.v2CellSize.X), (int)(xHouse.byHouseHeight * xHouse.v2CellSize.Y));

                if (rc.Contains(Utility.Vector2ToPoint(v2Pos)))
                {
                    xContaining = xHouse;
                    break;
                }
            }
            if (xContaining == null) return;

            Vector2 v2DoorPos = v2Pos - xContaining.v2HousingGridOffset;
            // Sides are tested in order: left column, right column, top row, and anything else
            // counts as the bottom, so a corner cell at X 0 resolves to the left side. With a grid
            // offset of (100, 200), 16-pixel cells and a position of (148, 200), the cell is (3,
            // 0), and if the house is wider than 4 cells, the top doorway at index 3 is removed.
            v2DoorPos = v2DoorPos / v2CellSize;

            /// At this point, we know which side we need.
            if (v2DoorPos.X == 0)
                xContaining.RemoveDoorway(xContaining.lxDoorPlacementsLeft, (byte)v2DoorPos.Y);
            else if (v2DoorPos.X == xContaining.byHouseWidth - 1)
                xContaining.RemoveDoorway(xContaining.lxDoorPlacementsRight, (byte)v2DoorPos.Y);
            else if (v2DoorPos.Y == 0)
                xContaining.RemoveDoorway(xContaining.lxDoorPlacementsUp, (byte)v2DoorPos.X);
            else
                xContaining.RemoveDoorway(xContaining.lxDoorPlacementsDown, (byte)v2DoorPos.X);
        }

        /// <summary>
        /// Walks every loaded item of every sub-house and affects only TempleOfSeasonsFurniture.
        /// "mixed" reverts each piece to its original skin, and any other value is passed to
        /// SetSeasonSkin as the season name.
        /// </summary>
        public void ChangeAllSeasonItems(string sSeason)
        {
            if (sSeason == "mixed")
            {
                foreach (House xHouse in xParentHouse.lxSubHouses)
                {
                    foreach (HousingItem xItem in xHouse.dixLoadedHousingItems.Values)
                    {
                        if (xItem is TempleOfSeasonsFurniture)
                            (xItem as TempleOfSeasonsFurniture).RevertToOriginal();
                    }
                }
            }
            else
            {
                foreach (House xHouse in xParentHouse.lxSubHouses)
                {
                    foreach (HousingItem xItem in xHouse.dixLoadedHousingItems.Values)
                    {
                        if (xItem is TempleOfSeasonsFurniture)
                            (xItem as TempleOfSeasonsFurniture).SetSeasonSkin(sSeason);
                    }
                }
            }
        }

        private string GetScreenshotPath(int iSlot)
        {
            // The save slot and iSlot are joined with no separator, so save slot 2 and slot 3 give
            // a name ending in "z23".
            return Program.game.sAppData + "Characters/z" + Program.game.xGameSessionData.iSaveSlot + iSlot;
        }

    }
}
