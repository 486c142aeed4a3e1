/*
 * Draws a boss bar whose tinted fill grows from the left with the health lost, over a faint
 * background row. A white slice marks loss the trailing value has caught up with, and a frame
 * texture is drawn on top. iVersion is changed through EnterNewVersion, which picks a texture size
 * and layout, sets a 216-pixel bar for version 2 and up, bursts particles and, for version 3,
 * moves the bar 300 pixels down. Update moves the inherited render offset for slide-in and
 * slide-out and turns the version counter into shake. Render reads the enemy's stats each call and
 * counts down shake and fade; Render_OldColorChangeVerson is an alternate draw that uses stencil
 * passes and a cycling colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
    /// <summary>
    /// Draws a HP bar at the bottom of the screen
    /// </summary>
    public class ElmevoHPRenderComponent : RenderComponent
    {
        public Enemy xEnemy;
        /// <summary>
        /// Health fraction the white trailing slice follows; 1 means nothing lost yet, and
        /// EnterNewVersion resets it to 1.
        /// </summary>
        public float fPreviousStop = 1f;
        public float fSpellProgress = 0.5f;
        public Microsoft.Xna.Framework.Graphics.Texture2D txBar;
        public Microsoft.Xna.Framework.Graphics.Texture2D txHP1px;
        /// <summary>
        /// Fill width in pixels for a full bar; EnterNewVersion sets 216 for versions 2 and up.
        /// </summary>
        public int iBarLength = 221;
        /// <summary>
        /// Picks layout and textures: 0 small, 1 medium, 2 big. Version 3 keeps the big textures
        /// and falls back to the version-0 placement in Render.
        /// </summary>
        public int iVersion;
        /// <summary>
        /// Counts Render calls.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Frames since the last hit; the trailing value only starts falling once this passes 45.
        /// </summary>
        public int iFadedHealthCounter;
        public int iShaker;
        public int iFlash;
        public bool bForceClose = false;
        public bool bInPreRender = false;
        public int iByeByeCounter;
        /// <summary>
        /// While positive, Update raises the bar 0.5 pixels per call until its offset reaches 0.
        /// </summary>
        public int iAppearCounter;
        public int iNewVersionEnterCounter = 0; //Used for the white flash of version updates
        public List<PartHPRenderer> lxHPChunks = new List<PartHPRenderer>();
        public Color[] acolBarShape;

        /// <summary>
        /// Constructor
        /// </summary>
        public ElmevoHPRenderComponent(Enemy p_xEnemy, Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            fSpellProgress = 0f;
            Content = CAS.GlobalContent;
            xEnemy = p_xEnemy;
            // The small textures come from the global content manager, ignoring the Content
            // argument.
            txBar = Content.Load<Texture2D>("GUI/HUD/MinibossHP/ElmevoHP/SmallBase");
            txHP1px = Content.Load<Texture2D>("GUI/HUD/MinibossHP/ElmevoHP/Small1px");
            //Preload the rest anyways
            CAS.RegionContent.Load<Texture2D>("GUI/HUD/MinibossHP/ElmevoHP/MediumBase");
            // The medium and big textures are loaded into the region content manager now. Their
            // results are dropped, but EnterNewVersion's later loads of the same names are then
            // served from the manager's cache.
            CAS.RegionContent.Load<Texture2D>("GUI/HUD/MinibossHP/ElmevoHP/Medium1px");
            CAS.RegionContent.Load<Texture2D>("GUI/HUD/MinibossHP/ElmevoHP/BigBase");
            CAS.RegionContent.Load<Texture2D>("GUI/HUD/MinibossHP/ElmevoHP/Big1px");
        }
        /// <summary>
        /// Makes the object react to hurt
        /// </summary>

        public void OnHit()
        {
            // A hit gives 50 frames of shake and restarts the 45-frame drain delay.
            iShaker = 50;
            iFadedHealthCounter = 0;
        }

        /// <summary>
        /// Makes the bar increase in size for the next edition
        /// </summary>

        public void EnterNewVersion(int iNew)
        {
            // The trailing value resets to full, so a new version starts with no white slice.
            fPreviousStop = 1f;
            iVersion = iNew;
            // Update only advances this counter once it is above zero, so the flash and its
            // growing shake stay off until it is raised.
            iNewVersionEnterCounter = 0;
            iShaker = 10;
            int iCount = 80;

            // Particle area for versions 0 and 1; versions 2 and up use a slightly larger
            // rectangle and a 216-pixel bar.
            Rectangle newRect = new Rectangle(202, 330, 235, 20);
            if (iNew >= 2)
            {
                newRect = new Rectangle(200, 327, 239,25);
                iBarLength = 216;
            }
            

            //Incoming visual spectacle!
            for (int i = 0; i < iCount; i++)
            {
                // Each of the 80 particles starts at a random point in the rectangle and moves
                // away from its center at speed 4.5.
                Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(newRect, CAS.RandomInVisual);
                Vector2 v2Target = Utility.Normalize(v2Pos - Utility.PointToVector2(newRect.Center));

                _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig, v2Target * 4.5f, 50, 12, 0.90f, RenderMaster.SubRenderLayer.Unregistered));
                // bDestroyAtEnd is cleared and the render component gets a new Camera before it
                // moves to the GUI list.
                xEffect.bDestroyAtEnd = false;
                xEffect.xRenderComponent.xCamera = new Camera();

                //Counts as a GUI render component now
                xEffect.xRenderComponent.Unregister();
                // The effect leaves its layer and is registered with the render master as a GUI
                // render component instead.
                Program.game.xRenderMaster.RegisterGUIRenderComponent(xEffect.xRenderComponent);
            }

            if (iVersion == 1)
            {
                // Versions 1 and 2 swap both the frame and fill textures; these loads reuse the
                // assets the constructor preloaded.
                txBar = CAS.RegionContent.Load<Texture2D>("GUI/HUD/MinibossHP/ElmevoHP/MediumBase");
                txHP1px = CAS.RegionContent.Load<Texture2D>("GUI/HUD/MinibossHP/ElmevoHP/Medium1px");
            }
            else if (iVersion == 2)
            {
                txBar = CAS.RegionContent.Load<Texture2D>("GUI/HUD/MinibossHP/ElmevoHP/BigBase");
                txHP1px = CAS.RegionContent.Load<Texture2D>("GUI/HUD/MinibossHP/ElmevoHP/Big1px");
            }
            else if (iVersion == 3)
            {
                //Special case! Move the bar much lower

                v2OffsetRenderPos.Y = 300f;
            }
            
           
        }

        /// <summary>
        /// Renders the black bars
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {
            // Vector2.One means no override, so this call uses the version's default position. An
            // override of exactly (1, 1) is treated the same way.
            Render(spriteBatch, Vector2.One);
        }
        /// <summary>
        /// Updates some stuffz
        /// </summary>
        public override void Update()
        {
            // Once started, the version counter climbs each update. Past 20 it sets shake to
            // counter - 20, so shake grows: at 30 it is 10, a ±0.35-pixel range. Render's
            // countdown is overwritten each update.
            if (iNewVersionEnterCounter > 0)
            {
                iNewVersionEnterCounter++;

                if (iNewVersionEnterCounter > 20)
                {
                    iShaker = (iNewVersionEnterCounter - 20);
                }
            }

            if (iAppearCounter > 0)
            {
                // Slide-in raises the bar half a pixel per update; from the version-3 offset of
                // 300 that takes 600 updates.
                v2OffsetRenderPos.Y -= 0.5f;

                if (v2OffsetRenderPos.Y <= 0f)
                {
                    v2OffsetRenderPos.Y = 0f;
                    iAppearCounter = 0;
                }
            }
            if (iByeByeCounter > 0)
            {
                // Render starts iByeByeCounter when bForceClose is set. From then on, each update
                // lowers the bar half a pixel with no limit.
                v2OffsetRenderPos.Y += 0.5f;
            }

        }

        /// <summary>
        /// Render with a overriden position
        /// </summary>
        public void Render(SpriteBatch spriteBatch, Vector2 v2OverridePos)
        {
            // Per-version layout: frame position, inset of the fill row from the frame's top-left,
            // and height of the white slice. Version 0 and anything above 2 use these values.
            Vector2 v2OffsetBlackBarsFromLeftTop = new Vector2(9f, 8f);

            Vector2 v2RenderPos = new Vector2(200f,327f);

            int iBlackHeight = 7;

            if (iVersion == 1)
            {
                v2RenderPos = new Vector2(199f, 321f);
                v2OffsetBlackBarsFromLeftTop = new Vector2(10f, 12f);
                iBlackHeight = 13;
            }
            else if (iVersion == 2)
            {
                //Bigger borders
                v2RenderPos = new Vector2(197f, 319f);
                v2OffsetBlackBarsFromLeftTop = new Vector2(14f, 12f);
                iBlackHeight = 16;
            }


            // An override replaces the version's position, but v2OffsetRenderPos and shake still
            // apply.
            if (v2OverridePos != Vector2.One)
            {
                v2RenderPos = v2OverridePos;
            }

            
            v2RenderPos += v2OffsetRenderPos;
            


            iCounter++;
            float fHealth = xEnemy.xBaseStats.iHP / (float)xEnemy.xBaseStats.iMaxHP;
            // Fill length is the health lost, clamped to 0..1. At 75% health on a 221-pixel bar it
            // is (int)(221 * 0.25) = 55 pixels.
            int iLength_Red = (int)(iBarLength * MathHelper.Clamp(1f - (float)fHealth, 0f, 1f));
            if (iLength_Red < 0)
            {
                iLength_Red = 0;
            }

            float fShield = xEnemy.xBaseStats.iShieldHP / (float)xEnemy.xBaseStats.iShieldMaxHP;
            int iLength_Shield = (int)(iBarLength * fShield);
            if (iLength_Shield < 0)
            {
                iLength_Shield = 0;
            }

            fAlpha = 1f;
            if (iShaker > 0)
            {
                float fShakePower = iShaker / 50f;

                fShakePower *= 3.5f;

                // Each axis moves by a random amount in [-power / 2, power / 2). Right after a hit
                // the power is 50 / 50 * 3.5 = 3.5, so each axis moves between -1.75 and 1.75 pixels.
                // The range falls off as iShaker counts down.
                v2RenderPos  += new Vector2(fShakePower* ((float)Program.GetTheGame().randomInVisual.NextDouble() - 0.5f),
                               fShakePower * ((float)Program.GetTheGame().randomInVisual.NextDouble() - 0.5f));

                iShaker--;


            }

            // Fades out over 60 Render calls once forced closed.
            if (bForceClose)
            {
                iByeByeCounter++;
                if (iByeByeCounter < 60)
                {
                    fAlpha = 1f - (iByeByeCounter / 60f);
                }
                else
                {
                    fAlpha = 0f; //We are gone
                }
            }

            //BackGround
            spriteBatch.Draw(txHP1px, v2RenderPos + v2OffsetBlackBarsFromLeftTop, null, Color.Black * 0.2f * fAlpha, 0f, Vector2.Zero, new Vector2(iBarLength, 1), SpriteEffects.None, 0f);

            // The background and fill rows are drawn scaled by (length, 1), which stretches the
            // texture's width by that factor rather than cropping it. Versions 0 and 1 tint the
            // fill blue; later versions use light yellow, both at 35%.
            if (iVersion <= 1)
            {
                //Blue HP
                spriteBatch.Draw(txHP1px, v2RenderPos + v2OffsetBlackBarsFromLeftTop, null, Color.Blue * 0.35f * fAlpha, 0f, Vector2.Zero, new Vector2(iLength_Red, 1), SpriteEffects.None, 0f);
            }
            else
            {
                //Light yellow HP for the last ones
                spriteBatch.Draw(txHP1px, v2RenderPos + v2OffsetBlackBarsFromLeftTop, null, Color.LightYellow * 0.35f * fAlpha, 0f, Vector2.Zero, new Vector2(iLength_Red, 1), SpriteEffects.None, 0f);
            }

            //Faded bar stuff
            iFadedHealthCounter++;
            // iFadedHealthCounter advances every call. After the 45-frame delay the trailing value
            // falls 0.003 per frame toward health; below health it rises toward it with no delay.
            // Neither step overshoots.
            if (iFadedHealthCounter > 45 && fPreviousStop > fHealth)
            {
                fPreviousStop -= 0.003f;
                if (fPreviousStop < fHealth)
                {
                    fPreviousStop = fHealth;
                }
            }
            else if (fPreviousStop < fHealth)
            {
                fPreviousStop += 0.003f;
                if (fPreviousStop > fHealth)
                {
                    fPreviousStop = fHealth;
                }
            }

            // The white slice covers the loss the trailing value has reached. If health falls from
            // 0.8 to 0.6 on 221 pixels, the fill is 88 and the slice 44. Pixels 44 to 88 stay
            // tinted until the slice reaches 88, about 45 + 67 frames later.
            fPreviousStop = MathHelper.Clamp(fPreviousStop, 0f, 1f);
            int iFadedLength = (int)(iBarLength * (1f - fPreviousStop));

            //Faded cut of slice
            spriteBatch.Draw(txHP1px, v2RenderPos + v2OffsetBlackBarsFromLeftTop, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, iFadedLength, iBlackHeight)), Color.White * 1f * fAlpha);

            //Bar
            spriteBatch.Draw(txBar, v2RenderPos, Color.White * fAlpha);

            //Render new version flasher?
            float iFlasher = MathHelper.Min(1f, (float)(iNewVersionEnterCounter / 60f));
            // iFlasher is the version counter over 60, capped at 1. While it is positive, the
            // full-length fill row and the frame are redrawn through FlashWhite at WhiteGrade 1
            // with that opacity, so the white builds over 60 frames. A batch must be open on
            // entry, and it is left open as a plain batch.
            if (iFlasher > 0f)
            {
                spriteBatch.End();
                //Render the bar, additive, and white
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["FlashWhite"].xEffect);
                Program.game.dsxEffects["FlashWhite"].xEffect.Parameters["WhiteGrade"].SetValue(1f);
                spriteBatch.Draw(txHP1px, v2RenderPos + v2OffsetBlackBarsFromLeftTop, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, iBarLength, iBlackHeight)), Color.White * 1f * iFlasher);
                spriteBatch.Draw(txBar, v2RenderPos, Color.White * iFlasher);

                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

            }
        }
        /// <summary>
        /// Renders the black bars with the old color change effect, to be Obsolete a little bit in the future
        /// </summary>
        public void Render_OldColorChangeVerson(SpriteBatch spriteBatch, Vector2 v2OverridePos)
        {
            // Centers the bar on x = 320 unless overridden; the frame is drawn below in slices to
            // fit iBarLength.
            Vector2 v2RenderPos = new Vector2(320 - iBarLength / 2, 320f);
            if (v2OverridePos != Vector2.One)
            {
                v2RenderPos = v2OverridePos;
            }
            v2RenderPos += v2OffsetRenderPos;

            

            iCounter++;
            float fHealth = xEnemy.xBaseStats.iHP / (float)xEnemy.xBaseStats.iMaxHP;
            // Uses the same lost-health fill, shake, fade and trailing math as Render, with a
            // fixed 7-pixel row at (9, 8).
            int iLength_Red = (int)(iBarLength * MathHelper.Clamp(1 - (float)fHealth, 0, 1));
            if (iLength_Red < 0)
            {
                iLength_Red = 0;
            }
            float fShield = xEnemy.xBaseStats.iShieldHP / (float)xEnemy.xBaseStats.iShieldMaxHP;
            int iLength_Shield = (int)(iBarLength * fShield);
            if (iLength_Shield < 0)
            {
                iLength_Shield = 0;
            }

            fAlpha = 1f;
            if (iShaker > 0)
            {
                float fShakePower = iShaker / 50f;

                fShakePower *= 3.5f;

                v2RenderPos += new Vector2(fShakePower * ((float)Program.GetTheGame().randomInVisual.NextDouble() - 0.5f),
                               fShakePower * ((float)Program.GetTheGame().randomInVisual.NextDouble() - 0.5f));

                iShaker--;


            }
            if (bForceClose)
            {
                iByeByeCounter++;
                if (iByeByeCounter < 60)
                {
                    fAlpha = 1f - (iByeByeCounter / 60f);
                }
                else
                {
                    fAlpha = 0f; //We are gone
                }
            }



            //BackGround
            spriteBatch.Draw(txHP1px, v2RenderPos + new Vector2(9, 8), new Rectangle?(new Rectangle(0, 0, iBarLength, 7)), Color.Black * 0.8f * fAlpha);
            //Health
            Program.game._RenderMaster_BeginStencil_CustomPartA();
            // The stencil helpers run in A, draw, B, draw, End order: the fill rectangle is drawn
            // in the A stage and a 640 by 360 half-white quad in the B stage.
            spriteBatch.Draw(txHP1px, v2RenderPos + new Vector2(9, 8), new Rectangle?(new Rectangle(0, 0, iLength_Red, 7)), Color.White * 1f * fAlpha);
            Program.game._RenderMaster_BeginStencil_CustomPartB(null);
            spriteBatch.Draw(RenderMaster.txNoTex, new Microsoft.Xna.Framework.Rectangle(0, 0, 640, 360), Color.White * 0.5f);
            Program.game._RenderMaster_EndStencil();


            //Faded bar stuff
            iFadedHealthCounter++;
            if (iFadedHealthCounter > 45 && fPreviousStop > fHealth)
            {
                fPreviousStop -= 0.003f;
                if (fPreviousStop < fHealth)
                {
                    fPreviousStop = fHealth;
                }
            }
            else if (fPreviousStop < fHealth)
            {
                fPreviousStop += 0.003f;
                if (fPreviousStop > fHealth)
                {
                    fPreviousStop = fHealth;
                }
            }

            fPreviousStop = MathHelper.Clamp(fPreviousStop, 0, 1);
            int iFadedLength = (int)(iBarLength * (1 - fPreviousStop));
            

            //Cut of slice
            Program.game._RenderMaster_BeginStencil_CustomPartA();
            // The white slice goes through the same stencil order, with the full-screen quad
            // coloured by the cycle below.
            spriteBatch.Draw(txHP1px, v2RenderPos + new Vector2(9, 8), new Rectangle?(new Rectangle(0, 0, iFadedLength, 7)), Color.White * 1f * fAlpha);
            Program.game._RenderMaster_BeginStencil_CustomPartB(null);
            Color newColor = Color.Red;

            //Color changing over time
            List<Color> areColors = new List<Color>(){Color.Red, Color.Cyan, Color.Purple};
            // The colour cycles Red, Cyan, Purple over 300 frames, 100 frames each, blending
            // toward the next. At offset 150 Cyan and Purple mix half and half; at 250 Purple
            // blends toward Red as the index wraps.
            int iPeriod = 300;
            int iStepSize = iPeriod/areColors.Count;
            int iOffset = (int)(Program.game.xStateMaster.iInGameFrameUpdates % iPeriod);
            float fLow = iOffset % iStepSize;
            fLow /= iStepSize;
            Color Color1 = areColors[iOffset / iStepSize];
            Color Color2 = areColors[((iOffset / iStepSize)+1)%(areColors.Count)];
            
            newColor = Color.Lerp(Color1, Color2, fLow);

            spriteBatch.Draw(RenderMaster.txNoTex, new Microsoft.Xna.Framework.Rectangle(0, 0, 640, 360), newColor);
            Program.game._RenderMaster_EndStencil();

            //Bar
            spriteBatch.Draw(txBar, v2RenderPos, new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(0, 0, 10, 21)), Color.White * fAlpha);
            // The frame is drawn in three slices: a 10-pixel left cap, the middle from source x 10
            // stretched to iBarLength - 2 wide, and a 10-pixel right cap from source x 229. With
            // iBarLength 221 the right cap lands at 229, matching its source position.
            spriteBatch.Draw(txBar, v2RenderPos + new Vector2(10, 0), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(10, 0, iBarLength - 2, 21)), Color.White * fAlpha);
            spriteBatch.Draw(txBar, v2RenderPos + new Vector2(10 + (iBarLength - 2), 0), new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(229, 0, 10, 21)), Color.White * fAlpha);

        }

        /// <summary>
        /// Holds a chunk's start percent, size and speed from its constructor, with iCounter
        /// starting at zero.
        /// </summary>
        public class PartHPRenderer
        {
            public float fStartAtPercent;
            public float fChunkSize;

            public int iCounter;
            public float fMoveSpeed;


            public PartHPRenderer(float fStartAt, float fChunkSize, float fMoveSpeed)
            {
                this.fStartAtPercent = fStartAt;
                this.fChunkSize = fChunkSize;
                this.fMoveSpeed = fMoveSpeed;
            }
        }

    }
}
