/*
 * Draws the archery game HUD for one ArcherGameBagman. A row of remaining-arrow icons is drawn in
 * the world pass. A separately registered GUI delegate draws a score panel with an animated score,
 * the journal highscore and the current combo. Update eases the shown score toward the real one
 * and raises the local player's stored highscore whenever the shown value passes it. The
 * constructor loads both textures and registers GuiRender with the render master, so the panel is
 * drawn through that registration rather than through Render.
 */
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    public class RC_BowGame : RenderComponent
    {
        public ArcherGameBagman peco;
        private Texture2D txArrowIcon;
        private Texture2D txScoreBackground;

        /// <summary>
        /// The score as shown on screen; it lags behind peco.iCurrentScore while Update counts it
        /// up.
        /// </summary>
        private int iLastScoreDisplayed;
        DelegateRenderComponent rcGUIPortion;
        public RC_BowGame(ArcherGameBagman peco)
        {
            this.peco = peco;

            txArrowIcon = SoG.Program.GetTheGame().Content.Load<Texture2D>("Sprites/Spells/Arrows/Basic/Up");
            txScoreBackground = SoG.Program.GetTheGame().Content.Load<Texture2D>("GUI/HUD/targetpractice");

            rcGUIPortion = new SoG.DelegateRenderComponent(GuiRender);
            SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent(rcGUIPortion);
        }


        public override void Update()
        {
            // A score that went down, such as after a reset, is shown at once with no count-down.
            if (iLastScoreDisplayed > peco.iCurrentScore)
            {
                iLastScoreDisplayed = peco.iCurrentScore;
            }
            if (iLastScoreDisplayed < peco.iCurrentScore)
            {
                // Each tick closes a twentieth of the gap, so a gap of 1000 adds 50.
                iLastScoreDisplayed += (int)((peco.iCurrentScore - iLastScoreDisplayed)/20f);
            }

            // Snaps once within 20; this also covers gaps under 20, where the step (int)(15/20f)
            // would be 0 and the count would never finish.
            if (peco.iCurrentScore < iLastScoreDisplayed + 20)
            {
                iLastScoreDisplayed = peco.iCurrentScore;
            }

            // The stored highscore follows the displayed value, so it climbs along with the
            // count-up.
            if (Program.GetTheGame().xLocalPlayer.xJournalInfo.iArrowGameHighscore < iLastScoreDisplayed)
            {
                Program.GetTheGame().xLocalPlayer.xJournalInfo.iArrowGameHighscore = iLastScoreDisplayed;
            }
        }

        public void GuiRender(SpriteBatch spriteBatch)
        {
            // World position of the panel; each draw subtracts the camera's top-left corner to get
            // screen coordinates.
            Vector2 v2Pos = new Vector2(3432, 73);
            float fAlpha = 1f;

            spriteBatch.Draw(txScoreBackground, v2Pos - xCamera.v2TopLeft, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);


            SoG.Program.GetTheGame()._RenderMaster_RenderTextWithOutline(FontManager.Reg7, iLastScoreDisplayed.ToString(), v2Pos + new Vector2(72, 44) - xCamera.v2TopLeft,
                Vector2.Zero, 1, Color.White * fAlpha, Color.Black * fAlpha);
            {
                // The highscore is centred on offset (90,118) by using half its measured size,
                // rounded to integers, as the origin.
                string sAwesome = SoG.Program.GetTheGame().xLocalPlayer.xJournalInfo.iArrowGameHighscore.ToString();

                SoG.Program.GetTheGame()._RenderMaster_RenderTextWithOutline(FontManager.Reg7, sAwesome, v2Pos + new Vector2(90, 118) - xCamera.v2TopLeft,
                                Utility.Vector2_ToInts(FontManager.Reg7.MeasureString(sAwesome) / 2), 1, Color.White * fAlpha, Color.Black * fAlpha);

            }

            Vector2 v2Shake = Vector2.Zero;
            // The combo number jitters by -1, 0 or +1 on each axis while iComboRefresh is between
            // 1 and 59, or while iComboShakeBake is positive.
            if (peco.iComboRefresh > 0 && peco.iComboRefresh < 60)
            {
                v2Shake = new Vector2(-1 + Program.GetTheGame().randomInVisual.Next(3), -1 + Program.GetTheGame().randomInVisual.Next(3));
            }
            else if (peco.iComboShakeBake > 0)
            {
                v2Shake = new Vector2(-1 + Program.GetTheGame().randomInVisual.Next(3), -1 + Program.GetTheGame().randomInVisual.Next(3));
            }

            SoG.Program.GetTheGame()._RenderMaster_RenderTextWithOutline(FontManager.Reg7, peco.iCurrentCombo.ToString(), v2Pos + new Vector2(72, 82) - xCamera.v2TopLeft + v2Shake,
    Vector2.Zero, 1, Color.White * fAlpha, Color.Black * fAlpha);

        }
		
        public override void Render(SpriteBatch spriteBatch)
        {
            if (peco.bGameStartedSinceZonein)
            {

                Vector2 v2Pos = new Vector2(3225, 185);

                // An icon at index i is drawn only once i*5 is no more than 76 - iStartAppear, and
                // the loop returns at the first icon that fails. With iStartAppear at 66 that
                // leaves 10, so icons 0 to 2 are drawn.
                int iTimeLeftTicks = 76 - peco.iStartAppear;
                float fAlpha = 1f;
                if(peco.iStartAppear > 0) fAlpha = 1f - peco.iStartAppear / 76f;
                if (fAlpha < 0) fAlpha = 0;

                int iHighScore = Program.GetTheGame().xLocalPlayer.xJournalInfo.iArrowGameHighscore;
                for (int i = 0; i < peco.iArrowsLeft; ++i)
                {
                    if (i * 5 > iTimeLeftTicks) return;

                    // Icons sit 8 units apart to the right of (3225,185) and use the component's
                    // own alpha and scale.
                    spriteBatch.Draw(txArrowIcon, v2Pos + new Vector2(8 * i, 0) - xCamera.v2TopLeft, null, Color.White * this.fAlpha, 0, Vector2.Zero, this.fScale, SpriteEffects.None, 0);
                }
            }
            else
            {
                int iHighScore = Program.GetTheGame().xLocalPlayer.xJournalInfo.iArrowGameHighscore;
            }
        }
    }
}
