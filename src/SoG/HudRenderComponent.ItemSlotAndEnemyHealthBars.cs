/*
 * Draws parts of the HUD: item-slot icons with an optional flash shader and a usable-item count, a
 * small per-enemy HP bar that slides toward the current HP and fades, and a combined HP bar for a
 * group of enemies with a trailing damage strip and a name plate. It also holds plain data classes
 * for pickup notices and the last enemy hit. Each render component keeps its own counters and
 * advances them once per Render call, so every animation speed here is counted in frames.
 * __RenderItemslot draws only one layer per call, chosen by iPass.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;




namespace SoG
{
    public partial class HudRenderComponent : RenderComponent
    {
        /// <summary>
        /// Requires a SpriteBatch that is already begun, because the flash path calls End and Begin
        /// on it. Pass 0 draws the icon, pass 1 draws the count, and any other pass value draws
        /// nothing.
        /// </summary>
        public static void __RenderItemslot(SpriteBatch spriteBatch, Microsoft.Xna.Framework.Vector2 v2Pos, Equipment.ItemSlot xItemslot, PlayerView xView, int iPass = 0)
        {
            if (iPass == 0)
            {
                Texture2D txTheBoxImage = null;
                float fAlpha = 1f;

                bool bRenderImmediate = false;
                // See if we should switch techniques...
                if (xItemslot.iFlashCycle > 0 &&
                    xItemslot.iFlashCycle / 5 % 2 == 0)
                {
                    // The flash shows in alternating blocks of five: iFlashCycle 1–4 gives 0
                    // (flash), 5–9 gives 1 (no flash), 10–14 flashes again, and 0 never flashes.
                    bRenderImmediate = true;
                }

                if (bRenderImmediate)
                {
                    // The effect can only be attached through Begin, so the batch is restarted
                    // with the ShieldFlash effect. After the draw it is restarted without an
                    // effect, which leaves the caller's batch in that plain state whatever
                    // settings it had before.
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,
                        RasterizerState.CullNone, Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);
                }

                // Slots whose item type is not in the inventory are drawn at a quarter opacity.
                if (xView.xInventory.denxInventory.ContainsKey(xItemslot.enItemType) == false)
                {
                    fAlpha = 0.25f;
                }
                else
                {
                    fAlpha = 1f;
                }
                txTheBoxImage = xItemslot.xDescription.txDisplayImage;

                // The origin is half the texture size rounded to whole pixels, so the icon is
                // centred on v2Pos without sub-pixel blur under PointClamp.
                spriteBatch.Draw(txTheBoxImage, v2Pos, null, Color.White * fAlpha, 0, Utility.Vector2_ToInts(new Vector2(txTheBoxImage.Width, txTheBoxImage.Height) / 2), 1, SpriteEffects.None, 0);

                if (bRenderImmediate)
                {
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,
                        RasterizerState.CullNone);
                }
            }
            if (iPass == 1)
            {
                // The count is shown only for Usable items without DontShowUsesLeft that are held.
                // This check uses the description's enType, while pass 0 uses the slot's
                // enItemType.
                if (xItemslot.xDescription.lenCategory.Contains(ItemCodex.ItemCategories.Usable))
                    if (xItemslot.xDescription.lenCategory.Contains(ItemCodex.ItemCategories.DontShowUsesLeft) == false)
                        if (xView.xInventory.denxInventory.ContainsKey(xItemslot.xDescription.enType))
                        {
                            int iAmount = xView.xInventory.denxInventory[xItemslot.xDescription.enType].iAmount;

                            // For a bow the arrow count is shown in place of the bow count, but
                            // the bow itself must still be held for anything to be drawn.
                            if (xItemslot.xDescription.lenCategory.Contains(ItemCodex.ItemCategories.Bow))
                            {
                                iAmount = xView.xInventory.GetAmount(ItemCodex.ItemTypes._Bow_Arrows);
                            }

                            // The text is centred 9 px right and 11 px below the icon centre, with
                            // a black outline at 70% opacity.
                            Program.GetTheGame()._RenderMaster_RenderTextWithOutline(HudRenderComponent.fontHPMP, "x" + iAmount,
                                v2Pos + new Vector2(9, 11), Utility.Vector2_ToInts(HudRenderComponent.fontHPMP.MeasureString("x" + iAmount) / 2), 1,
                                Color.White, Color.Black * 0.7f, false);
                        }
            }
        }

        public static Texture2D[] txRogueLike_ScoreBox_Score = new Texture2D[10];
        public static Texture2D[] txCritNumbers = new Texture2D[10];

        /// <summary>
        /// A reference wrapper around an int, so every holder of the same Cint sees writes made
        /// through any other.
        /// </summary>
        public class Cint
        {
            public int i;
            public Cint(int i)
            {
                this.i = i;
            }
        }
    }

    public class ItemPickupInfoDisplay
    {
        public bool bWasTranslated = false;
        public int iAmount = 1;
        public string sName;
        public Texture2D txDropIcon;
        public float fTargetHeight = 339f;
        public float fCurrentHeight = 339f;
        public int iFramesExisted = 0;
        public int iFancyness = 1;

        public ItemPickupInfoDisplay(Texture2D p_tx, string p_s, int p_iAmount, int p_iType, bool p_bWasTranslated)
        {
            // p_iType is stored as iFancyness, and both heights keep their shared starting value
            // of 339.
            this.txDropIcon = p_tx; this.sName = p_s; this.iAmount = p_iAmount; this.iFancyness = p_iType; this.bWasTranslated = p_bWasTranslated;
        }
    }

    public class LastMonsterHit
    {
        public string sName = "";
        public int iDisplayCycle = 0;
        public float fHPPercent = 1.0f;
        public Enemy xEnemy;

        /// <summary>
        /// fHPPercent is recomputed only when a different enemy is hit. Repeat hits on the same
        /// enemy keep the old value, and the division is floating point, so an iMaxHP of 0 gives no
        /// exception.
        /// </summary>
        public void Set(string p_sName, Enemy xEnemy)
        {
            if (this.xEnemy != xEnemy)
            {
                fHPPercent = xEnemy.xBaseStats.iHP / (float)xEnemy.xBaseStats.iMaxHP;
            }

            sName = p_sName;
            // A display cycle of 0 starts at 1, a value over 10 is pulled back to 10 (for example
            // 25 becomes 10), and 1–10 is left alone.
            if (iDisplayCycle == 0)
            {
                iDisplayCycle = 1;
            }
            else if (iDisplayCycle > 10)
                iDisplayCycle = 10;

            this.xEnemy = xEnemy;
        }
    }

    public class RegularEnemyHPRenderComponent : RenderComponent
    {
        Enemy xOwner;
        public float fAlpha = 1.0f;
        /// <summary>
        /// -1 means nothing has been rendered yet; the first Render sets it to the full width, so
        /// the bar starts full and drains toward the real HP.
        /// </summary>
        public int iAmountOfPixelsRendered = -1;
        public int iTimeWithoutChange = 0;

        public RegularEnemyHPRenderComponent(Enemy xOwner)
        {
            this.xOwner = xOwner;
            // The bar starts invisible and fades in through Render.
            fAlpha = 0.0f;
        }

        public override void Render(SpriteBatch spriteBatch)
        {
            float fPerc = xOwner.xBaseStats.HPAsPercentage;
            // The width is clamped to 15–25 px from the enemy's size. A nonzero override replaces
            // it and is not clamped.
            int iShowWidth = (int)xOwner.xEnemyDescription.v2ApproximateSize.X;
            if (iShowWidth < 15)
                iShowWidth = 15;
            if (iShowWidth > 25)
                iShowWidth = 25;

            if (xOwner.iOverrideDamageNumberWidth != 0)
                iShowWidth = xOwner.iOverrideDamageNumberWidth;

            // The bar is centred on the damage-number point and sits 5 px below it, converted to
            // screen space by subtracting the camera corner. The half width uses integer division,
            // so 25 gives 12.
            Vector2 v2PutPos = xOwner.v2DamageNumberPos + new Vector2(-(iShowWidth / 2), 5) - Program.game.xCamera.v2TopLeft;


            // The value truncates: at 33% of 25 px, 8.25 becomes 8.
            int iPixels = (int)(fPerc * (iShowWidth));

            // Any living enemy shows at least one pixel; 3% of 25 is 0.75, which truncates to 0
            // and is raised to 1.
            if (fPerc > 0 && iPixels == 0)
                iPixels = 1;
            if (iPixels < 0)
                iPixels = 0;

            if (iAmountOfPixelsRendered == -1)
            {
                iAmountOfPixelsRendered = iShowWidth;
            }
            // The shown fill moves one pixel per frame toward the target, so dropping from 25 to 8
            // takes 17 frames. iTimeWithoutChange counts frames spent at rest.
            if (iPixels > iAmountOfPixelsRendered)
            {
                iAmountOfPixelsRendered++;

                iTimeWithoutChange = 0;
            }
            else if (iPixels < iAmountOfPixelsRendered)
            {
                iAmountOfPixelsRendered--;

                iTimeWithoutChange = 0;
            }
            else
            {
                iTimeWithoutChange++;
            }

            // HP Bar vibility!
            if (
                    (Program.game.xOptions.byEnemyBars != 3 && (iTimeWithoutChange > 200 || iAmountOfPixelsRendered == iShowWidth)) ||
                    iAmountOfPixelsRendered == 0)
            {
                // The bar fades out when empty, or, unless option 3 is set, when it is full or has
                // been idle for over 200 frames. At 0.05 per frame, a full fade takes 20 frames.
                fAlpha -= 0.05f;
                if (fAlpha <= 0)
                {
                    fAlpha = 0f;
                }
            }
            else
            {
                if (fAlpha < 1f)
                    fAlpha += 0.05f;

                if (fAlpha > 1f)
                    fAlpha = 1f;
            }


            // && binds tighter than ||, so the bar hides at once when option 1 is set or when the
            // current transition is a time-change pixelation.
            if (Program.game.xOptions.byEnemyBars == 1 || Program.game.xRenderMaster.xPlayfieldPassTransition != null
                && Program.game.xRenderMaster.xPlayfieldPassTransition is RenderMaster.PixelationTransition_TimeChange)
            {
                fAlpha = 0;
            }

            // The bar is never more opaque than the enemy's own sprite.
            if (xOwner.xRenderComponent.fAlpha < fAlpha)
            {
                fAlpha = xOwner.xRenderComponent.fAlpha;
            }

            // The outline is two 1-px rows, at y and y+2, plus single end pixels on the middle
            // row. That leaves row y+1 from x+1 for the red fill.
            Color cBorder = new Color(229, 229, 229);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)v2PutPos.X + 1, (int)v2PutPos.Y, iShowWidth, 1), cBorder * fAlpha);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)v2PutPos.X + 1, (int)v2PutPos.Y + 2, iShowWidth, 1), cBorder * fAlpha);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)v2PutPos.X + 0, (int)v2PutPos.Y + 1, 1, 1), cBorder * fAlpha);
            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)v2PutPos.X + iShowWidth + 1, (int)v2PutPos.Y + 1, 1, 1), cBorder * fAlpha);

            spriteBatch.Draw(RenderMaster.txNoTex, new Rectangle((int)v2PutPos.X + 1, (int)v2PutPos.Y + 1, iAmountOfPixelsRendered, 1), new Color(222, 0, 0) * fAlpha);
        }
    }


    /// <summary>
    /// Shows one bar for the summed HP of a list of enemies, with a trailing strip that marks
    /// recent damage and a name plate.
    /// </summary>
    public class CombinedHealthHPRenderComponent : RenderComponent
    {
        public List<Enemy> lxEnemy;

        public Texture2D txBar;
        public Texture2D txHP1px;

        public Texture2D txNameLeft;
        public Texture2D txNameMid;
        public Texture2D txNameRight;

        public Texture2D txNameLeft_Large;
        public Texture2D txNameMid_Large;
        public Texture2D txNameRight_Large;

        protected SpriteFont font;

        /// <summary>
        /// This total is summed once in the constructor, so enemies added to lxEnemy afterwards do
        /// not raise the maximum.
        /// </summary>
        int iMaxHP;
        /// <summary>
        /// The HP fraction where the trailing damage strip ends; it lags behind the real fraction.
        /// </summary>
        public float fPreviousStop = 1f;

        public string sNameOverride = "";
        public bool bNameOverrideTranslated = false;

        public bool bOverrideFont = false;

        public List<PartHPRenderer> lxHPChunks = new List<PartHPRenderer>();

        public CombinedHealthHPRenderComponent(Microsoft.Xna.Framework.Content.ContentManager Content, List<Enemy> p_xEnemy)
        {
            lxEnemy = p_xEnemy;

            txBar = Content.Load<Texture2D>("GUI/HUD/MinibossHP/Bar");
            txHP1px = Content.Load<Texture2D>("GUI/HUD/HP1px");

            txNameLeft = Content.Load<Texture2D>("GUI/HUD/MinibossHP/name_left");
            txNameMid = Content.Load<Texture2D>("GUI/HUD/MinibossHP/name_mid");
            txNameRight = Content.Load<Texture2D>("GUI/HUD/MinibossHP/name_right");

            txNameLeft_Large = Content.Load<Texture2D>("GUI/HUD/MinibossHP/translation_left");
            txNameMid_Large = Content.Load<Texture2D>("GUI/HUD/MinibossHP/translation_mid");
            txNameRight_Large = Content.Load<Texture2D>("GUI/HUD/MinibossHP/translation_right");

            font = FontManager.Reg7;


            foreach (Enemy x in lxEnemy)
            {
                iMaxHP += x.xBaseStats.iMaxHP;
            }
        }

        public int iCounter = 0;

        /// <summary>
        /// Restarts the 50-frame shake and resets the delay before the trailing strip begins to
        /// shrink.
        /// </summary>
        public void OnHit()
        {
            iShaker = 50;
            iFadedHealthCounter = 0;
        }

        public int iFadedHealthCounter = 0;

        public int iShaker = 0;

        public void RenderName(SpriteBatch spriteBatch, int iBarLengthInPixels, Vector2 v2RenderPos)
        {
            // Once a translated override is set and the SmallTitle category exists, the large
            // plate is used. bOverrideFont stays true from then on, even if the override changes.
            if (bNameOverrideTranslated && FontManager.dsxCategoryFonts.ContainsKey("SmallTitle"))
            {
                bOverrideFont = true;
                font = FontManager.GetFontByCategory("SmallTitle", FontManager.FontType.Reg7);
            }

            string sPutName = sNameOverride;
            if (sPutName == "")
            {
                sPutName = "Enemies";
            }

            // The small plate is centred over the bar and is 20 px wider than the text. For text
            // 60 px wide, it is 80 px wide and starts at the render X + 10 + 110 − 40 = +80.
            Vector2 v2MidName = new Vector2(10 + iBarLengthInPixels / 2, 18);
            float fLength = font.MeasureString(sPutName).X;
            int iLoopForMid = (int)fLength + 20;
            Vector2 v2Pos = v2RenderPos + v2MidName - new Vector2(iLoopForMid / 2, 0);
            v2Pos = Utility.Vector2_ToInts(v2Pos);


            if (bOverrideFont == false)
            {
                // The caps have origins, so the left cap reaches 17 px left of the middle strip.
                // The middle strip is a source crop iLoopForMid px wide, and the right cap follows
                // directly after it.
                spriteBatch.Draw(txNameLeft, v2Pos,
                   null, Color.White * fAlpha, 0f, new Vector2(17, 2), 1f, SpriteEffects.None, 0f);


                spriteBatch.Draw(txNameMid, v2Pos,
                    new Rectangle(0, 0, iLoopForMid, 15), Color.White * fAlpha, 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);


                spriteBatch.Draw(txNameRight, v2Pos + new Vector2(iLoopForMid, 0),
                    null, Color.White * fAlpha, 0f, new Vector2(6, 2), 1f, SpriteEffects.None, 0f);

                spriteBatch.DrawString(font, sPutName, v2RenderPos + v2MidName + new Vector2(0, 7),
                    Color.White * fAlpha, 0, Utility.Vector2_ToInts(font.MeasureString(sPutName) / 2), 1, SpriteEffects.None, 0);
            }
            else
            {
                // The large plate grows leftward from the bar. With text 70 px wide, fLength
                // becomes 60 and X shifts by 72, so the right cap lands exactly at the render X
                // whatever the length.
                v2Pos = v2RenderPos + new Vector2(1, -4);
                fLength -= 10;

                v2Pos.X -= 22 + (int)fLength - 10;
                spriteBatch.Draw(txNameLeft_Large, v2Pos,
                   null, Color.White * fAlpha, 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);


                spriteBatch.Draw(txNameMid_Large, v2Pos + new Vector2(11, 2),
                    new Rectangle(0, 0, (int)fLength, 27), Color.White * fAlpha, 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);


                spriteBatch.Draw(txNameRight_Large, v2Pos + new Vector2(11 + (int)fLength, 0),
                    null, Color.White * fAlpha, 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);

                // The text is centred on the middle strip, with an outline that fades along with
                // the plate.
                Program.game._RenderMaster_RenderTextWithOutline(font, sPutName, v2Pos + new Vector2((int)fLength / 2 + 10, 17),
                    Utility.Vector2_ToInts(font.MeasureString(sPutName) / 2), 1, Color.White * fAlpha, Color.Black * fAlpha, false);
            }
        }

        public int iByeByeCounter = 0;
        public bool bForceClose = false;

        public override void Render(SpriteBatch spriteBatch)
        {
            // The fixed base position plus the offset from RenderComponent is where the bar frame
            // is drawn.
            Vector2 v2DrawPos = new Vector2(201, 320);

            v2DrawPos += v2OffsetRenderPos;

            iCounter++;

            int iHP = 0;

            foreach (Enemy xEnem in lxEnemy)
            {
                // Negative HP counts as 0, so one enemy's overkill cannot cancel HP that others
                // still have.
                iHP += Math.Max(xEnem.xBaseStats.iHP, 0);
            }

            float fPercentage = iHP / (float)iMaxHP;
            int iBarWidth = 221;
            // For example, 30 of 40 total HP gives 0.75 × 221 = 165 px.
            int iShowHP = (int)(iBarWidth * fPercentage);

            if (iShowHP < 0)
            {
                iShowHP = 0;
            }

            // Alpha resets to full each frame, and the closing and intro fades below then lower
            // it.
            fAlpha = 1.0f;

            if (iShaker > 0)
            {
                // Shake strength scales with iShaker, which OnHit sets to 50 and which drops by
                // one each frame, so the offset starts near 3.5 pixels and eases to zero. The
                // random offset is centred, so the bar jitters around its resting spot.
                float fAmount = (float)iShaker / 50;
                fAmount *= 3.5f;
                v2DrawPos += new Vector2(fAmount * ((float)Program.GetTheGame().randomInVisual.NextDouble() - 0.5f), fAmount * ((float)Program.GetTheGame().randomInVisual.NextDouble() - 0.5f));
                iShaker--;
            }

            // The bar closes once all HP is gone and the trailing strip has reached zero, or when
            // forced. It fades over 60 frames and then stays at 0, and this method never removes
            // it.
            if ((iHP <= 0 && fPreviousStop <= 0) || bForceClose == true)
            {
                iByeByeCounter++;

                if (iByeByeCounter < 60)
                {
                    fAlpha = 1f - (iByeByeCounter / (float)60);
                }
                else
                {
                    fAlpha = 0.0f;
                }
            }


            // Fade in
            if (iCounter < 60)
            {
                // For the first 59 frames the fill grows from empty and the bar fades in. This
                // intro alpha overrides the closing fade, and the trailing strip simply tracks the
                // current value.
                iFadedHealthCounter = iCounter;

                fPreviousStop = fPercentage;

                iShowHP = (int)(iShowHP * ((float)iCounter / 60));

                if (iCounter < 60)
                {
                    fAlpha = iCounter / (float)60;
                }
            }
            else if (fPercentage < fPreviousStop)
            {
                // The trailing strip waits until more than 45 frames have passed since the last
                // hit, then shrinks by 0.003 per frame, about 0.66 px on a 221-px bar. A drop of
                // 0.30 takes 100 frames after that delay.
                iFadedHealthCounter++;

                if (iFadedHealthCounter > 45)
                {
                    fPreviousStop -= 0.003f;
                }


                if (fPreviousStop <= fPercentage)
                {
                    fPreviousStop = fPercentage;
                    iFadedHealthCounter = 0;
                }
                else
                {
                    // The strip is drawn first at half opacity; the full fill drawn next covers
                    // its left part, so only the lost HP stays pale.
                    int iPixelCountPrevious = (int)(iBarWidth * fPreviousStop);

                    spriteBatch.Draw(txHP1px, v2DrawPos + new Vector2(9, 8),
                       new Rectangle(0, 0, iPixelCountPrevious, 7),
                       Color.White * 0.5f * fAlpha);
                }
            }
            else
            {
                // When HP has risen or is unchanged, the strip snaps to it and its delay restarts.
                fPreviousStop = fPercentage;
                iFadedHealthCounter = 0;
            }


            // The fill is 7 px tall at (9, 8) inside the frame. The frame texture is drawn over
            // it, and the name is drawn last, on top.
            spriteBatch.Draw(txHP1px, v2DrawPos + new Vector2(9, 8),
                new Rectangle(0, 0, iShowHP, 7),
                Color.White * fAlpha);


            spriteBatch.Draw(txBar, v2DrawPos,
                null,
                Color.White * fAlpha);

            RenderName(spriteBatch, iBarWidth, v2DrawPos);
        }

        /// <summary>
        /// Holds one chunk's start fraction, size, movement speed and frame counter.
        /// </summary>
        public class PartHPRenderer
        {
            public float fStartAtPercent;
            public float fChunkSize;
            public int iCounter = 0;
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
