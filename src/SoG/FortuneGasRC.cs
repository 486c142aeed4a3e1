/*
 * Renders rising smoke puffs that show an enemy icon through them. While active, Update spawns a
 * puff every 12 calls at a random horizontal offset from -12 to 11. It also advances every puff
 * and drops the ones that have faded out. Render draws each puff plainly, then draws it again
 * between the stencil calls, and then draws the icon. GasParticle holds one puff's drift, spin and
 * fade, and is driven only by this component's Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class FortuneGasRC : RenderComponent
    {
        public int iCounter;
        public List<GasParticle> lxParticles = new List<GasParticle>();
        public Texture2D txSmokeParticle = RenderMaster.txNullTex;

        public EnemyCodex.EnemyTypes enEnemyDisplayed;

        public bool bActive = true;

        public override void Update()
        {
            this.iCounter++;
            for (int i = 0; i < this.lxParticles.Count; i++)
            {
                this.lxParticles[i].Update();
                if (this.lxParticles[i].fAlpha <= 0)
                {
                    // Stepping the index back after a removal keeps the loop from skipping the
                    // particle that shifts into this slot.
                    this.lxParticles.RemoveAt(i--);
                }
            }
            int iParticleFrequency = 12;
            // Clearing bActive stops new puffs, but the existing ones still finish rising and
            // fading.
            if (this.bActive && this.iCounter % iParticleFrequency == 0)
            {
                lxParticles.Add(new GasParticle(-12 + CAS.RandomInVisual.Next(24)));
            }
        }
        public override void Render(SpriteBatch spriteBatch)
        {
            var v2ProperPos = this.xTransform.v2Pos - CAS.Camera.v2TopLeft + this.v2OffsetRenderPos;

            Vector2 v2Offset = new Vector2(8, 8);
            float fMaskAlpha = 0.2f;
            // The plain draw starts brighter and settles down: at iCounter 0 the factor is 0.8, at
            // 30 it is 0.5, and from 60 on it stays at 0.2.
            if (this.iCounter < 60)
            {
                fMaskAlpha += 0.6f * (1f - ((float)this.iCounter) / 60);
            }
            //! Case: Initial popout parcicle flash
            foreach (GasParticle p in this.lxParticles)
            {
                spriteBatch.Draw(this.txSmokeParticle, v2ProperPos + p.v2Pos, null, cColor * this.fAlpha * fMaskAlpha * p.fAlpha,
                    p.fRotation, v2Offset, this.fScale, SpriteEffects.None, 0);

                // The whole stencil sequence repeats for each particle, so the icon is drawn once
                // per puff. It always sits at the same spot 15 units above the origin and does not
                // follow the puff. With no particles, Render draws nothing.
                Program.game._RenderMaster_BeginStencil_CustomPartA();

                spriteBatch.Draw(this.txSmokeParticle, v2ProperPos + p.v2Pos, null, this.cColor * this.fAlpha *
                    p.fAlpha, p.fRotation, v2Offset, this.fScale, SpriteEffects.None, 0);

                Program.game._RenderMaster_BeginStencil_CustomPartB(null);

                //! Show item!
                var txIcon = EnemyCodex.GetEnemyDisplayIcon(this.enEnemyDisplayed, CAS.RegionContent);

                spriteBatch.Draw(txIcon, v2ProperPos + new Vector2(0, -15), null, this.cColor * this.fAlpha * 0.4f, 0,
                    Utility.PointToVector2(txIcon), this.fScale, this.enSpriteEffect, 0);

                Program.game._RenderMaster_EndStencil();
            }
        }

        public class GasParticle
        {
            public int iCounter;
            public Vector2 v2Pos;
            public float fRotation;
            public float fRotationSpeed;

            public float fAlpha = 1;

            public GasParticle(float fXOffset)
            {
                this.v2Pos = new Vector2(fXOffset, 0);
                this.fRotationSpeed = -0.2f + CAS.RandomInVisual.Next(5) * 0.1f; //1/5 chance of 0f rotation 2/5 each spin dir
            }

            public void Update()
            {
                this.iCounter++;

                this.fRotation += this.fRotationSpeed;
                this.v2Pos.Y -= 0.15f;
                // A puff rises 0.15 per update, so it reaches -30 after about 200 updates. Before
                // that, its alpha ramps up to full over its first 10 updates. After that, it loses
                // 0.05 per update, hits zero after about 20 more, and is removed by the owner's
                // Update.
                if (this.v2Pos.Y <= -30f)
                {
                    this.fAlpha -= 0.05f;
                }
                else
                {
                    this.fAlpha = Math.Min(1, this.iCounter / 10f);
                }
            }
        }
    }
}
