/*
 * Draws a well sprite, then an enemy icon revealed through a stencil drawn from a second well
 * texture. The SelfDistortion effect is handed to the stencil call that comes before the icon. The
 * effect's distortion strength swings up and down, and its map offset turns in a circle. Both are
 * derived from iCounter, which Update and Render each increment. Render ends and restarts the
 * caller's sprite batch twice before drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class FortuneWellRC : RenderComponent
    {
        public Texture2D txWell, txStencil;
        public Vector2 v2TextureOffset;

        public EnemyCodex.EnemyTypes enEnemyDisplayed = EnemyCodex.EnemyTypes.BlueSlime;
        int iCounter;
        public override void Update()
        {
            this.iCounter++;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            // If both Update and Render run each frame, the counter advances by two per frame,
            // which halves the real duration of the cycles below.
            this.iCounter++;

            Program.game.GraphicsDevice.Textures[1] = Program.game.Content.Load<Texture2D>("distortiontest");
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

            // This is a triangle wave: the value rises from 0 to 1 over counts 0–59 and falls back
            // over 60–119. fDistortGrade maps it into 0.2–0.3. For example, count 90 gives 1 -
            // 30/60 = 0.5, and so a grade of 0.25.
            float fDistortionSpeed = (this.iCounter % 60) / 60f;
            if (this.iCounter % 120 >= 60)
            {
                fDistortionSpeed = 1f - (this.iCounter % 60) / 60f;
            }
            float fDistortGrade = fDistortionSpeed * 0.1f + 0.2f;


            // The same variable is reused as a 0–1 phase over 300 counts. It becomes an angle of
            // up to two pi that turns the upward base vector, and the result is scaled by 0.2.
            fDistortionSpeed = (this.iCounter % (60 * 5)) / (60 * 5f);
            Vector2 v2BaseDir = new Vector2(0, -1);
            Vector2 v2EffectOffset = Utility.RotateDirectionVector(v2BaseDir, MathHelper.TwoPi * fDistortionSpeed) * 0.2f;
            Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortGrade"].SetValue(fDistortGrade);
            Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortMapOffset"].SetValue(v2EffectOffset);

            var v2ProperPos = Utility.Vector2_ToInts(this.xTransform.v2Pos - CAS.Camera.v2TopLeft);

            // The batch begun with SelfDistortion is ended straight away with nothing drawn in it,
            // so the well is drawn in the plain batch that begins next.
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, null, Program.game.dsxEffects["SelfDistortion"].xEffect);

            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

            spriteBatch.Draw(this.txWell, v2ProperPos, null, this.cColor * this.fAlpha, 0,
                v2TextureOffset, this.fScale, SpriteEffects.None, 0);



            //! STENCIL


            Program.game._RenderMaster_BeginStencil_CustomPartA();

            spriteBatch.Draw(this.txStencil, v2ProperPos, null, this.cColor * this.fAlpha, 0,
                v2TextureOffset, this.fScale, SpriteEffects.None, 0);

            Program.game._RenderMaster_BeginStencil_CustomPartB(Program.game.dsxEffects["SelfDistortion"].xEffect);

            //! Show item!
            var txIcon = EnemyCodex.GetEnemyDisplayIcon(this.enEnemyDisplayed, CAS.RegionContent);

            spriteBatch.Draw(txIcon, v2ProperPos + new Vector2(-21, - 46), null, this.cColor * this.fAlpha * 0.95f, 0,
                Vector2.Zero, this.fScale, SpriteEffects.None, 0);

            Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortGrade"].SetValue(fDistortGrade);
            // The parameters are set again after the icon is drawn, this time with the map offset
            // negated relative to the value set near the top of Render.
            Program.game.dsxEffects["SelfDistortion"].xEffect.Parameters["distortMapOffset"].SetValue(-v2EffectOffset);

            Program.game._RenderMaster_EndStencil();
        }
    }
}
