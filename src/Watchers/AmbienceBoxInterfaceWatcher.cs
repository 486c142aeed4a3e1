/*
 * Shows a small panel above an ambience box and lets the player step through three settings with
 * the menu keys: which sound plays, its volume, and whether it plays only in the owner's room.
 * OnAdd registers Render as a GUI render delegate and makes this watcher the game's stolen input,
 * so menu input arrives in ProcessInput. Update runs a ten-step fade-in and fade-out that Render
 * and ProcessInput share through iAppearCounter, iClosingCounter and the delegate's alpha. Action
 * moves iState from 0 to 2; on the last page it starts the fade-out, and when that ends the
 * watcher is destroyed and input is released.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    public class AmbienceBoxInterfaceWatcher : Watcher, ICanHazInput
    {
        /// <summary>
        /// The box being edited. Render reads its position and settings, and ProcessInput changes
        /// them through ChangeSound, SetVolume and SetActivationArea.
        /// </summary>
        public Housing_AmbienceBox xBox;

        /// <summary>
        /// Page shown: 0 picks the sound, 1 the volume and 2 the play area. Only ProcessInput
        /// changes it, and it never goes past 2.
        /// </summary>
        private int iState = 0;
        /// <summary>
        /// Fade-in step. It runs from 1 to 9 while fading in, then becomes -1 and falls on every
        /// update. Any value of -1 or less marks the panel as fully open, which ProcessInput
        /// requires before it acts.
        /// </summary>
        private int iAppearCounter;
        /// <summary>
        /// Fade-out step: 0 while open, then 1 to 9 during the fade-out. Reaching 10 destroys the
        /// watcher.
        /// </summary>
        private int iClosingCounter;

        public DelegateRenderComponent delRender;

        /// <summary>
        /// Sound index the box had when the panel opened, set in OnAdd.
        /// </summary>
        public int iSoundAtStart;

        public AmbienceBoxInterfaceWatcher(Housing_AmbienceBox xBox)
        {
            this.xBox = xBox;
        }

        public void Render(SpriteBatch spriteBatch)
        {
            // Vertical slide offset. During fade-in it is 20 divided by the step, so step 2 gives
            // 10 pixels and step 9 gives 2. During fade-out it equals the closing step, so the
            // panel sinks 1 to 9 pixels. The closing value wins when both apply.
            Vector2 v2 = new Vector2(0, 0);
            if (iAppearCounter > 0)
                v2.Y = (int)(1f / iAppearCounter * 20f);
            if (iClosingCounter > 0)
                v2.Y = (int)(iClosingCounter / 10f * 10f);

            // The page code below may hide an arrow at the end of a range; otherwise both arrows
            // are drawn.
            bool bLeft = true, bRight = true;

            // Turns the box's world position, its render offset, a fixed (11, -34) shift and the
            // slide offset into screen space by subtracting the camera's top-left corner, then
            // rounds to whole pixels.
            Vector2 v2IconPos = Utility.Vector2_ToInts(xBox.xTransform.v2Pos + xBox.xRenderComponent.v2OffsetRenderPos
                + new Vector2(11, -34) + v2 - CAS.Camera.v2TopLeft);

            spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackground, v2IconPos, null,
                Color.White * delRender.fAlpha, 0f, Utility.PointToVector2(InGameMenu.txJournal_Enemy_IconBackground), 1f, SpriteEffects.None, 0f);

            if (iState == 0)
            {
                SpriteFont font = FontManager.GetFont(FontManager.FontType.Verdana12);
                string s = xBox.iCurrentSound.ToString();
                Vector2 v2Center = Utility.Vector2_ToInts(font.MeasureString(s) / 2f);
                Texture2D tx = GetSelectionTexture();
                // A sound index with no matching icon falls back to the index drawn as outlined
                // text. Half its measured size is used as the origin, which centres it on the
                // icon.
                if (tx == null)
                    Program.game._RenderMaster_RenderTextWithOutline(font, s, v2IconPos, v2Center, 1f, Color.White, Color.Black, false);
                else
                    spriteBatch.Draw(tx, v2IconPos, null,
                        Color.White * delRender.fAlpha, 0f, Utility.PointToVector2(tx), 1f, SpriteEffects.None, 0f);
            }
            else if (iState == 1)
            {
                Texture2D txVolume = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/volume_icon");
                Vector2 v2Start = v2IconPos + new Vector2(-17, -6);
                spriteBatch.Draw(txVolume, v2Start, null,
                    Color.White * delRender.fAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                Color col = new Color(247, 247, 255);
                // Draws seven bars. Bar i sits 3 pixels further right and 1 pixel higher than the
                // one before and is scaled to 2i pixels tall. Bars up to iVolumeSetting are opaque
                // and the rest are at 40 percent, so volume 3 lights bars 1 to 3.
                for (int i = 1; i < 8; i++)
                {
                    spriteBatch.Draw(RenderMaster.txNoTex, v2Start + new Vector2(4 + i * 3, 5 - i), null,
                        col * (xBox.iVolumeSetting >= i ? 1.0f : 0.4f), 0f, Vector2.Zero, new Vector2(1f, i * 2), SpriteEffects.None, 0f);
                }

                // At volume 1 the left arrow is hidden, and at 7 the right one.
                if (xBox.iVolumeSetting == 1)
                    bLeft = false;
                else if (xBox.iVolumeSetting == 7)
                    bRight = false;
            }
            else if (iState == 2)
            {
                Texture2D txHouse = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/houseicon");
                // The house is drawn first at half opacity, then drawn again at full opacity. It
                // is drawn whole, or only its 20 by 32 pixel top-left part when play is limited to
                // the owner's room, so the bright part shows the current setting.
                spriteBatch.Draw(txHouse, v2IconPos, null, Color.White * delRender.fAlpha * 0.5f, 0f, Utility.PointToVector2(txHouse), 1f, SpriteEffects.None, 0f);
                if (!xBox.bPlayInOwnRoomOnly)
                    spriteBatch.Draw(txHouse, v2IconPos, null, Color.White * delRender.fAlpha, 0f, Utility.PointToVector2(txHouse), 1f, SpriteEffects.None, 0f);
                else
                    spriteBatch.Draw(txHouse, v2IconPos, new Rectangle(0, 0, 20, 32), Color.White * delRender.fAlpha, 0f, Utility.PointToVector2(txHouse), 1f, SpriteEffects.None, 0f);
            }
            // Arrow animation frame from a strip of 22 frames, each 14 by 20 pixels, advancing
            // every 4 frame updates. For example, 93 updates gives 23 % 22 = 1, a source rectangle
            // starting at x 14.
            int iAn = (Program.game.iTrueFrameUpdates / 4) % 22;
            int iWidth = 14, iHeight = 20;
            Rectangle rect = new Rectangle(iWidth * iAn, 0, iWidth, iHeight);
            // Both arrows use the same frame, turned a quarter turn in opposite directions around
            // its centre (7, 10) and placed 35 pixels either side of the icon.
            if (bLeft)
                spriteBatch.Draw(House.txArrow, v2IconPos + new Vector2(-35, 0), rect,
                    Color.White * delRender.fAlpha, (float)Math.PI / 2, new Vector2(7, 10), 1f, SpriteEffects.None, 0f);
            if (bRight)
                spriteBatch.Draw(House.txArrow, v2IconPos + new Vector2(35, 0), rect,
                    Color.White * delRender.fAlpha, -(float)Math.PI / 2, new Vector2(7, 10), 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Sets up the panel. It remembers the starting sound, registers Render for GUI drawing at
        /// zero alpha, starts the fade-in at step 1 and takes over menu input.
        /// </summary>
        public override void OnAdd()
        {
            iSoundAtStart = xBox.iCurrentSound;
            delRender = new DelegateRenderComponent(Render);
            Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);

            delRender.fAlpha = 0;
            iAppearCounter = 1;
            Program.game.xStolenInput = this;
            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
        }

        /// <summary>
        /// Maps sound indices 0 to 15 to their icon textures, loading them through the region
        /// content manager on each call. Any other index returns null, which Render handles by
        /// drawing the number instead.
        /// </summary>
        public Texture2D GetSelectionTexture()
        {
            Texture2D txReturn = null;
            if (xBox.iCurrentSound == 0)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_silence");
            else if (xBox.iCurrentSound == 1)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_birds");
            else if (xBox.iCurrentSound == 2)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_gulls");
            else if (xBox.iCurrentSound == 3)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_wind");
            else if (xBox.iCurrentSound == 4)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_fountain");
            else if (xBox.iCurrentSound == 5)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_softelectro");
            else if (xBox.iCurrentSound == 6)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_spark");
            else if (xBox.iCurrentSound == 7)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_computer");
            else if (xBox.iCurrentSound == 8)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_fire");
            else if (xBox.iCurrentSound == 9)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_gas");
            else if (xBox.iCurrentSound == 10)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_timerift");
            else if (xBox.iCurrentSound == 11)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_night");
            else if (xBox.iCurrentSound == 12)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_harbor");
            else if (xBox.iCurrentSound == 13)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_rain");
            else if (xBox.iCurrentSound == 14)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_sea");
            else if (xBox.iCurrentSound == 15)
                txReturn = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/PlayerHome/SmallStuff/AmbienceBox/ambox_ship");
            return txReturn;
        }

        /// <summary>
        /// Handles one frame of menu input once the fade-in has finished and no close has started.
        /// While MenuBack or MenuButton is pressed nothing else is handled, and those presses do
        /// not close this panel.
        /// </summary>
        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            if (iClosingCounter <= 0 && iAppearCounter <= -1
                && !xMenuInput.MenuBack.bPressed && !xMenuInput.MenuButton.bPressed)
            {
                if (xMenuInput.Action.bPressed)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    // On the last page Action starts the fade-out; on the other pages it moves to
                    // the next page.
                    if (iState == 2)
                    {
                        iClosingCounter = 1;
                    }
                    else
                        iState++;
                }
                else if (xMenuInput.Right.bPressed)
                {
                    if (iState == 0)
                    {
                        // Cycles forward through the box's sound list, wrapping from the last
                        // index to 0. For example, with 16 sounds, index 15 becomes 0.
                        if (xBox.iCurrentSound < xBox.lsSounds.Count - 1)
                            xBox.ChangeSound(xBox.iCurrentSound + 1, false);
                        else
                            xBox.ChangeSound(0, false);
                    }
                    else if (iState == 1)
                    {
                        // The move cue plays only when iVolumeSetting has changed after SetVolume,
                        // so a press that leaves it unchanged makes no sound.
                        int iOldSetting = xBox.iVolumeSetting;
                        xBox.SetVolume(xBox.iVolumeSetting + 1, false);
                        if (iOldSetting != xBox.iVolumeSetting)
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                    else if (iState == 2)
                    {
                        // Right and Left both flip the same flag, because this setting has only
                        // two values.
                        xBox.SetActivationArea(!xBox.bPlayInOwnRoomOnly, false);
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                }
                else if (xMenuInput.Left.bPressed)
                {
                    if (iState == 0)
                    {
                        // Cycles backward, wrapping from 0 to the last index of the sound list.
                        if (xBox.iCurrentSound > 0)
                            xBox.ChangeSound(xBox.iCurrentSound - 1, false);
                        else
                            xBox.ChangeSound(xBox.lsSounds.Count - 1, false);
                    }
                    else if (iState == 1)
                    {
                        int iOldSetting = xBox.iVolumeSetting;
                        xBox.SetVolume(xBox.iVolumeSetting -1, false);
                        if (iOldSetting != xBox.iVolumeSetting)
                            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                    else if (iState == 2)
                    {
                        xBox.SetActivationArea(!xBox.bPlayInOwnRoomOnly, false);
                        Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                }
            }
            // These presses are cleared on every call, even while the check above blocks input, so
            // later code reading the same input helper sees them as not pressed.
            xMenuInput.Action.bPressed = false;
            xMenuInput.MenuButton.bPressed = false;
            xMenuInput.MenuBack.bPressed = false;
        }

        /// <summary>
        /// Advances whichever fade is running by one step. Alpha follows the raised step, so a
        /// closing step raised to 4 gives 0.6 and an appear step raised to 4 gives 0.4.
        /// </summary>
        public override void Update()
        {
            if (iClosingCounter > 0)
            {
                iClosingCounter++;
                delRender.fAlpha = 1 - (iClosingCounter / 10f);
                if (iClosingCounter >= 10)
                {
                    bToBeDestroyed = true;
                    delRender.Unregister();
                    if (Program.game.xStolenInput == this)
                        Program.game.xStolenInput = null;
                }
            }

            if (iAppearCounter > 0)
            {
                iAppearCounter++;
                delRender.fAlpha = iAppearCounter / 10f;
                if (iAppearCounter >= 10)
                {
                    // Ten steps complete the fade-in. The counter then drops below zero and keeps
                    // falling, which stops the slide offset in Render and lets ProcessInput accept
                    // input.
                    iAppearCounter = -1;
                }
            }
            else if (iAppearCounter < 0)
            {
                iAppearCounter--;
            }
        }

        /// <summary>
        /// Releases input if this watcher still holds it, so a removal before the fade-out ends
        /// does not leave input routed to a removed watcher.
        /// </summary>
        public override void OnRemove()
        {
            if (Program.game.xStolenInput == this)
                Program.game.xStolenInput = null;
        }
    }
}
