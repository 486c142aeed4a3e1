/*
 * Shows a player's run cycle as a loading indicator whose lit strip grows with that player's load
 * progress. The constructor copies the parent's run animation (key 5) as a looping animation.
 * PreRender draws the body, facegear, hairdo, hat and top layers centred at (75,75), the middle of
 * the 150x150 rt2dCurrentFrame. Render(spriteBatch, pos) then draws rt2dCurrentFrame twice: dimmed
 * in full, then as a full-brightness strip. Update moves the progress, the fade and the animation
 * once per call. PreRender begins and ends its own batches, while Render needs a batch the caller
 * has already begun.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;


namespace SoG
{
    public class PlayerLoadingRunRenderComponent : RenderComponent
    {
        /// <summary>
        /// Set once in the constructor to the run animation's ID, which is the only key ever added
        /// to dixAnimations.
        /// </summary>
        public ushort iActiveAnimation;
        public float fAnimationTimeWarp = 1.0f;
        public Dictionary<ushort, PlayerAnimation> dixAnimations = new Dictionary<ushort, PlayerAnimation>();
        /// <summary>
        /// Grows by one on each Update and is passed to the animation as its elapsed time.
        /// </summary>
        public float fPassedTicks;
        public PlayerEntity xOwnerObject;
        /// <summary>
        /// Shown load fraction. It rises 0.02 per Update while below the loaded fraction, so it can
        /// overshoot that fraction by up to 0.02, and it never decreases.
        /// </summary>
        public float fProgress;
        public RenderTarget2D rt2dCurrentFrame;
        public Vector4[] av4ClothingColors, av4HairdoColors;
        /// <summary>
        /// Fade direction: 1 fades in, -1 fades out, 0 holds fAlpha.
        /// </summary>
        private int iFade;

        public PlayerLoadingRunRenderComponent(PlayerRenderComponent xParent)
        {
            av4ClothingColors = xParent.av4ClothingColors;
            av4HairdoColors = xParent.av4HairdoColors;

            // Throws if the parent has no animation under key 5.
            PlayerAnimation xRunAnimation = xParent.dixAnimations[5];
            xOwnerObject = xParent.xOwnerObject;
            iActiveAnimation = xRunAnimation.iID;
            // Rebuilt with the parent's textures, offsets and cell layout, but with Looping and
            // IgnoreIfPlaying, so the run keeps cycling.
            dixAnimations.Add(xRunAnimation.iID,
               new PlayerAnimation(xRunAnimation.iID, xRunAnimation.byAnimationDirection, xRunAnimation.xTextureSet,
                xRunAnimation.v2PositionOffset, 4, xRunAnimation.iEndFrame, xRunAnimation.iCellWidth, xRunAnimation.iCellHeight, xRunAnimation.iOffsetX, xRunAnimation.iOffsetY,
                xRunAnimation.iFramesPerRow, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false, false));

            // Starts invisible until FadeIn is called.
            fAlpha = 0.0f;
            // The size matches the (75,75) centre used by PreRender and the origin used by Render.
            rt2dCurrentFrame = new RenderTarget2D(Program.GetTheGame().GraphicsDevice, 150, 150, false, SurfaceFormat.Color, DepthFormat.None);
        }
        public void FadeIn()
        {
            iFade = 1;
        }
        public void FadeOut()
        {
            iFade = -1;
        }
        public override void Update()
        {
            Game1 game = Program.GetTheGame();
            int iLoaded = game.xLevelMaster.xZoningHelper.GetLoadInPlayer(xOwnerObject.Owner.iConnectionIdentifier);
            // GetLoadInPlayer is treated as a percentage. For example, 50 gives 0.5, which
            // progress starting at 0 reaches after 25 updates.
            float fLoadedCompareTo = (float)iLoaded / 100;
            if (fProgress < fLoadedCompareTo)
            {
                fProgress += 0.02f;
            }
            fPassedTicks++;

            if (iFade == 1)
            {
                // Steps of 0.1 pass 1.0 after about ten to eleven updates; then alpha is clamped
                // and the fade stops.
                fAlpha += 0.1f;
                if (fAlpha > 1.0f)
                {
                    fAlpha = 1.0f;
                    iFade = 0;
                }
            }
            else if (iFade == -1)
            {
                fAlpha -= 0.1f;
                if (fAlpha < 0.0f)
                {
                    fAlpha = 0.0f;
                    iFade = 0;
                }
            }

            dixAnimations[iActiveAnimation].Update(fPassedTicks);
        }
        void RenderFacegear(SpriteBatch spriteBatch)
        {
            FacegearInfo xFacegear = xOwnerObject.Owner.xEquipment.DisplayFacegear;
            if (xFacegear == null)
                return;

            byte byDirection = dixAnimations[iActiveAnimation].byAnimationDirection;
            // Facegear is drawn only when HatAnimation.dixLibrary has per-frame offsets for this
            // animation.
            if (HatAnimation.dixLibrary.ContainsKey(iActiveAnimation))
            {
                // Centre, minus the animation's origin, plus the scaled head offset for the frame
                // now rendered.
                Vector2 v2FramePos = new Vector2(75f, 75f) -
                      dixAnimations[iActiveAnimation].v2PositionOffset + HatAnimation.dixLibrary[iActiveAnimation].av2Offsets[dixAnimations[iActiveAnimation].iRenderedFrame] * fScale;

                spriteBatch.Draw(xFacegear.atxTextures[byDirection], Utility.Vector2_ToInts(v2FramePos), null, cColor, 0f, xFacegear.av2RenderOffsets[byDirection], fScale, SpriteEffects.None, 0f);
            }
        }
        public void PreRender(SpriteBatch spriteBatch)
        {
            Vector2 v2RenderPos = new Vector2(75f, 75f);

            PlayerAnimation xCurrentAnimation = dixAnimations[iActiveAnimation];
            // The palette is set before Begin because the batch applies this effect to the base
            // body.
            RenderMaster.ChangeClothingSetInShader(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, av4ClothingColors);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);
            spriteBatch.Draw(xCurrentAnimation.xTextureSet.txBase, v2RenderPos, xCurrentAnimation.recCurrentFrame, cColor, fRotation, xCurrentAnimation.v2PositionOffset, fScale, enSpriteEffect, 0.0f);
            spriteBatch.End();

            // Facegear that is not over hair is drawn here, before the hairdo; the over-hair case
            // is drawn after it, which gives the layering.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            if (!xCurrentAnimation.xTextureSet.bIgnoreHatStuff && xOwnerObject.Owner.xEquipment.DisplayFacegear != null && !xOwnerObject.Owner.xEquipment.DisplayFacegear.abOverHair[xCurrentAnimation.byAnimationDirection])
            {
               RenderFacegear(spriteBatch);
            }

            byte byDirection = xCurrentAnimation.byAnimationDirection;

            if (!xCurrentAnimation.xTextureSet.bIgnoreHatStuff && xOwnerObject.Owner.xEquipment.xHairdo != null)
            {
                if (xOwnerObject.Owner.xEquipment.DisplayHat == null || !xOwnerObject.Owner.xEquipment.DisplayHat.bHideHair)
                {
                    HairdoInfo xHairdo = xOwnerObject.Owner.xEquipment.xHairdo;

                    if (HatAnimation.dixLibrary.ContainsKey(iActiveAnimation))
                    {
                        Vector2 v2FramePos = v2RenderPos -
                              xCurrentAnimation.v2PositionOffset + HatAnimation.dixLibrary[iActiveAnimation].av2Offsets[xCurrentAnimation.iRenderedFrame] * fScale;
                        v2FramePos = Utility.Vector2_ToInts(v2FramePos);

                        //The hairdo should use a different rendering palette.
                        spriteBatch.End();
                        // This palette stays in the effect afterwards, so when a hairdo is drawn,
                        // the ltxRenderOnTop batch at the end also uses the hairdo palette,
                        // because the clothing palette is only set at the start.
                        Program.GetTheGame().dsxEffects["ColorReplace"].xEffect.Parameters["ReplacementPalette"].SetValue(av4HairdoColors);
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

                        // The obstructed alternate texture is used only if a hat is shown, that
                        // hat's set for this hairdo's item type obstructs the top, and an
                        // alternate exists for this direction.
                        if (xOwnerObject.Owner.xEquipment.DisplayHat == null || !xOwnerObject.Owner.xEquipment.DisplayHat.GetCurrentSet(xOwnerObject.Owner.xEquipment.xHairdo.enItemType).bObstructsTop
                            || xHairdo.atxObstructedAlternatesTopSides[byDirection] == null)
                            spriteBatch.Draw(xHairdo.atxTextures[byDirection], v2FramePos, null, cColor, 0f, xHairdo.av2RenderOffsets[byDirection], fScale, SpriteEffects.None, 0f);
                        else
                            spriteBatch.Draw(xHairdo.atxObstructedAlternatesTopSides[byDirection], v2FramePos, null, cColor, 0f, xHairdo.av2RenderOffsets[byDirection], fScale, SpriteEffects.None, 0f);

                        spriteBatch.End();
                        // Reopens a plain batch, without the effect, for the facegear and hat that
                        // follow.
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                    }
                }
            }

            if (!xCurrentAnimation.xTextureSet.bIgnoreHatStuff && xOwnerObject.Owner.xEquipment.DisplayFacegear != null && xOwnerObject.Owner.xEquipment.DisplayFacegear.abOverHair[xCurrentAnimation.byAnimationDirection])
            {
                RenderFacegear(spriteBatch);
            }

            if (!xCurrentAnimation.xTextureSet.bIgnoreHatStuff && xOwnerObject.Owner.xEquipment.DisplayHat != null)
            {
                HatInfo xHat = xOwnerObject.Owner.xEquipment.DisplayHat;
                // The hat's appearance is picked by the hairdo's item type.
                HatInfo.VisualSet xHatAppearance = xOwnerObject.Owner.xEquipment.DisplayHat.GetCurrentSet(
                    xOwnerObject.Owner.xEquipment.xHairdo.enItemType);

                if (HatAnimation.dixLibrary.ContainsKey(iActiveAnimation))
                {
                    Vector2 v2FramePos = v2RenderPos -
                          xCurrentAnimation.v2PositionOffset + HatAnimation.dixLibrary[iActiveAnimation].av2Offsets[xCurrentAnimation.iRenderedFrame] * fScale;
                    v2FramePos = Utility.Vector2_ToInts(v2FramePos);

                    spriteBatch.Draw(xHatAppearance.atxTextures[byDirection], v2FramePos, null, cColor, 0f, xHatAppearance.av2RenderOffsets[byDirection], fScale, SpriteEffects.None, 0f);
                }
            }

            spriteBatch.End();

            // Top layers reuse the base frame rectangle and origin, so they line up with the body,
            // and they are drawn with the colour-replace effect.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);
            foreach (Texture2D txTop in xCurrentAnimation.xTextureSet.ltxRenderOnTop)
            {
                spriteBatch.Draw(txTop, v2RenderPos, xCurrentAnimation.recCurrentFrame, cColor, fRotation, xCurrentAnimation.v2PositionOffset, fScale, SpriteEffects.None, 0.0f);
            }
            spriteBatch.End();
        }
        /// <summary>
        /// Left empty; this component is drawn through the overload that takes a position.
        /// </summary>
        public override void Render(SpriteBatch spriteBatch)
        {

        }
        public void Render(SpriteBatch spriteBatch, Vector2 v2Pos)
        {
            if (xEffectWrapper != null)
            {
                // Copies the float parameters into the wrapper's effect on every call.
                foreach (var rec in dsfFloatShaderParameters)
                {
                    xEffectWrapper.xEffect.Parameters[rec.Key].SetValue(rec.Value);
                }
            }

            // The whole image stays at 20% brightness until the owner is initialized to the
            // server.
            float fDarken = 0.2f;
            if (xOwnerObject.Owner.bInitializedToServer)
                fDarken = 1.0f;

            SpriteEffectWrapper.RenderSpan enOriginalSpan = SpriteEffectWrapper.RenderSpan.None;
            Vector2 v2Render = Utility.Vector2_ToInts(v2Pos + v2OffsetRenderPos);

            if (xEffectWrapper != null)
                enOriginalSpan = xEffectWrapper.enCase;
            // For a Whole span, the caller's batch is restarted with the wrapper effect;
            // afterwards a plain batch is begun, not the caller's original settings.
            if (enOriginalSpan == SpriteEffectWrapper.RenderSpan.Whole)
            { spriteBatch.End(); spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, xEffectWrapper.xEffect); }
            PlayerAnimation xCurrentAnimation = dixAnimations[iActiveAnimation];
            {
                // Strip height in pixels, for example 0.5 progress gives 20 and full progress
                // gives 40.
                int iPassedLineWidth = (int)(fProgress * 40);
                spriteBatch.Draw(rt2dCurrentFrame, v2Render, null, cColor * fAlpha * fDarken, fRotation, new Vector2(150 / 2, 150 / 2), fScale, enSpriteEffect, 0.0f);
                // Source rows 80-h up to row 80, with origin y = -5+h, put source row
                // (80-h)+(-5+h)=75 at v2Render, the same point the full draw uses. For example,
                // h=20 takes rows 60 to 80 with origin 15. The strip is not darkened, so a lit
                // band rises from row 80 as progress grows.
                spriteBatch.Draw(rt2dCurrentFrame, v2Render, new Rectangle(0, 80 - iPassedLineWidth, 150, iPassedLineWidth), cColor * fAlpha, fRotation, new Vector2(150 / 2, -5 + iPassedLineWidth), fScale, enSpriteEffect, 0.0f);
            }
            if (enOriginalSpan == SpriteEffectWrapper.RenderSpan.Whole)
            { spriteBatch.End(); spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null); }
        }
    }
}
