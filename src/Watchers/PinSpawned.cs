/*
 * Animates a dropped badge pin as it arcs from a start point to a target point, then waits on the
 * ground until the local player touches it. iState drives everything: 0 is the 120-frame flight, 1
 * is idling with a bob and one gleam, and 2 is a short pause after pickup. iCounter goes back to
 * zero each time the state changes. Update moves the transform and sets the render offsets, and
 * Render reads them through the DelegateRenderComponent created in OnAdd. In both states Render
 * swaps in a palette shader. After pickup, control passes to a PlaceBadgeWatcher given this
 * instance, and the player's input is reset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace Watchers
{
    public class PinSpawned : Watcher
    {
        public DelegateRenderComponent delRender;
        public Vector2 v2StartSpot;
        public Vector2 v2TargetSpot;
        public int iCounter;
        public int iState;
        public int iGleamCounter;
        public PinCodex.PinType enBadge;
        public Texture2D txShape;
        public Texture2D txSymbol;
        public StaticRenderComponent xShadowRC;
        public Texture2D txSpawnAnimation;

        /// <summary>
        /// Colour table taken from the badge's palette texture and loaded into the ColorReplace
        /// shader on every draw.
        /// </summary>
        public Vector4[] av4Palette;

        /// <summary>
        /// Multiplier on the shadow scale, used both at creation and during the flight.
        /// </summary>
        public float fBaseShadowSize = 1f;

        #region Constructor

        public PinSpawned(PinCodex.PinType enBadge, Vector2 v2StartSpot, Vector2 v2TargetSpot)
        {

            this.enBadge = enBadge;
            this.v2StartSpot = v2StartSpot;
            this.v2TargetSpot = v2TargetSpot;

            // The badge info supplies the shape, symbol and palette names that pick the texture
            // paths.
            var xInfo = PinCodex.GetInfo(enBadge);

            this.txSpawnAnimation = CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/Badges/Appear/AppearSmall");
            this.txShape = CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/Badges/Shapes/" + xInfo.sShape);
            this.txSymbol = CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/Badges/Symbols/" + xInfo.sSymbol);
            this.av4Palette = new PlayerPalette.PaletteData("Standard", 
                CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/Badges/Palettes/" + xInfo.sPalette)).av4Palette;
        }

        #endregion

        #region OnAdd

        public override void OnAdd()
        {
            // The shared transform positions both the sprite and the shadow, so moving it in
            // Update moves both.
            this.xTransform = new TransformComponent(v2StartSpot);

            delRender = new DelegateRenderComponent(this.Render);
            delRender.xTransform = xTransform;
            Program.game.xRenderMaster.RegisterSortedRenderComponent(delRender);

            xShadowRC = new StaticRenderComponent(Program.GetTheGame().Content.Load<Texture2D>(@"Items/DropAppearance/Badges/PaleGrayShadow"), xTransform);
            // Centres the shadow texture on the transform.
            xShadowRC.v2Offset = Utility.PointToVector2(xShadowRC.txTexture.Bounds.Center);
            xShadowRC.fAlpha = 1f;
            xShadowRC.fScale = fBaseShadowSize;

            Program.game.xRenderMaster.RegisterShadowLayer(xShadowRC, 60);

            //Play badge sound flying.
            CAS.SoundSystem.PlayInterfaceCue("PinFlyingThroughAir");
        }

        #endregion

        #region Render

        public void Render(SpriteBatch spriteBatch)
        {
            // Converts world position plus the vertical render offset into screen space, rounded
            // to whole pixels.
            Vector2 v2RenderPos = Utility.Vector2_ToInts(this.xTransform.v2Pos + this.delRender.v2OffsetRenderPos - CAS.Camera.v2TopLeft);
            if (iState == 0)
            {
                // The open batch is ended so it can restart with the ColorReplace shader and this
                // badge's palette, and after drawing it restarts without the effect for the draws
                // that follow.
                spriteBatch.End();
                RenderMaster.ChangeClothingSetInShader_IncompleteSet(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, av4Palette);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

                // Nine 36x36 frames, each shown for 4 updates; at iCounter 37 the frame is 9 % 9 =
                // 0.
                int iFrame = (this.iCounter / 4) % 9;
                int FRAME_WIDTH = 36;
                int FRAME_HEIGHT = 36;
                spriteBatch.Draw(this.txSpawnAnimation, v2RenderPos, new Rectangle(FRAME_WIDTH * iFrame, 0, FRAME_WIDTH, FRAME_HEIGHT), delRender.cColor * delRender.fAlpha, 0, new Vector2(18f, 18f), 1f, delRender.enSpriteEffect, 0);

                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
            else if (iState > 0)
            {
                spriteBatch.End();
                RenderMaster.ChangeClothingSetInShader_IncompleteSet(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, av4Palette);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);
                int iFrame = 0;
                // Frame 0 is the plain shape; while a gleam runs, iGleamCounter 1 to 47 maps to
                // frames 1 to 12, for example 20 gives frame 6.
                if (iGleamCounter > 0)
                {
                    iFrame = 1 + iGleamCounter / 4;
                }
                const int FACET_WIDTH = 20;
                const int FACET_HEIGHT = 21;
                // The origin (10, 21) is the bottom centre of a 20x21 facet, so the pin stands on
                // its position.
                spriteBatch.Draw(this.txShape, v2RenderPos, new Rectangle(FACET_WIDTH * iFrame, 0, FACET_WIDTH, FACET_HEIGHT), delRender.cColor * delRender.fAlpha, 0, new Vector2(10f, 21f), 1f, delRender.enSpriteEffect, 0);
                // The symbol always uses its first facet and is drawn over the shape.
                spriteBatch.Draw(this.txSymbol, v2RenderPos, new Rectangle(FACET_WIDTH * 0, 0, FACET_WIDTH, FACET_HEIGHT), delRender.cColor * delRender.fAlpha, 0, new Vector2(10f, 21f), 1f, delRender.enSpriteEffect, 0);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
        }
        #endregion

        #region Update

        public override void Update()
        {
            this.iCounter++;
            if (this.iState == 0)
            {
                int iDuration = 120;
                float fMaxHeight = 120;
                // Progress runs from 0 to 1 over 120 frames; the ground position moves linearly
                // while height follows the curve from Percent_RealAndragrad scaled to 120 pixels.
                float percent = (float)iCounter / iDuration;

                float fArgradPercent = Utility.Percent_RealAndragrad(percent);
                xTransform.v2Pos = Vector2.Lerp(v2StartSpot, v2TargetSpot, percent);
                this.delRender.v2OffsetRenderPos.Y = -(fArgradPercent * fMaxHeight);
                // Changes every 2 frames through four glitter and shadow-colour pairs; iCounter 5
                // gives type 2, summer glitter with a green shadow.
                int type = (this.iCounter / 2) % 4;
                SortedAnimated.SortedAnimatedEffects effect;
                if (type == 0)
                {
                    effect = SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva;
                    xShadowRC.cColor = Color.LightSeaGreen;
                }
                else if (type == 1)
                {
                    effect = SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn;
                    xShadowRC.cColor = Color.RosyBrown;
                }
                else if (type == 2)
                {
                    effect = SortedAnimated.SortedAnimatedEffects.Glitter_Small_Summer;
                    xShadowRC.cColor = Color.Green;
                }
                else
                {
                    effect = SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter;
                    xShadowRC.cColor = Color.Blue;
                }
                for (int i = 0; i < 2; i++)
                {
                    Vector2 source = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    // Two sparks per frame start 10 units from the pin in a random direction and
                    // share its height offset, so they appear at the pin and not on the ground.
                    _Effect_MovingAnimated eff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos + source * 10, effect, source, 20, 4, 0.96f, RenderMaster.SubRenderLayer.Unregistered));
                    eff.xRenderComponent.v2OffsetRenderPos = this.delRender.v2OffsetRenderPos;
                    eff.xRenderComponent.fVirtualHeight = 10f;
                }
                xShadowRC.fAlpha = 0.4f;
                // The shadow shrinks as the pin rises: 1.4 at ground height, 0.9 at full height,
                // then multiplied by fBaseShadowSize.
                xShadowRC.fScale = (1f - fArgradPercent) * 0.5f + 0.9f;

                xShadowRC.fScale *= fBaseShadowSize;

                // Landing switches to state 1 and resets the counter, which restarts the bob and
                // gleam timing.
                if (iCounter == iDuration)
                {
                    this.iState = 1;
                    this.iCounter = 0;

                    CAS.SoundSystem.PlayCue("Puzzle_solved", this.xTransform.v2Pos);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionPetCatchBlastoff, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 4f;
                }
            }
            else if (this.iState == 1)
            {
                // Bob with a 100-frame period; the offset moves between -7 and -3 pixels.
                this.delRender.v2OffsetRenderPos.Y = -(float)System.Math.Sin((double)(iCounter / 50f * 3.14159274f)) * 2f - 5f;
                // For the first 30 frames after landing the pin can be neither picked up nor
                // gleam.
                if (this.iCounter < 30)
                {
                    return;
                }
                // A gleam runs from 1 up to 48, then resets to 0 and stays idle.
                if (this.iGleamCounter > 0)
                {
                    this.iGleamCounter++;
                    if (this.iGleamCounter == 48)
                    {
                        this.iGleamCounter = 0;
                    }
                }
                // iCounter keeps rising in this state, so the gleam starts only once, 40 frames
                // after landing.
                if (this.iCounter == 40)
                {
                    this.iGleamCounter = 1;
                }
                // Pickup happens when the local player is within 10 units; the sprite and shadow
                // are unregistered, so nothing is drawn during state 2.
                if (Vector2.Distance(CAS.LocalPlayer.xEntity.xTransform.v2Pos, this.xTransform.v2Pos) < 10f)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionTeal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    this.delRender.Unregister();
                    this.iState = 2;
                    this.iCounter = 0;
                    this.iGleamCounter = 0;
                    this.xShadowRC.Unregister();
                }
            }
            else if (this.iState == 2 && this.iCounter == 4)
            {
                // This instance is passed to the new watcher, which is added before this one is
                // marked for destruction.
                Program.game._EntityMaster_AddWatcher(new PlaceBadgeWatcher(enBadge, this), true);

                this.bToBeDestroyed = true;
                // Clears movement, rechecks input and resets the player's input, then switches the
                // player's animation to its current facing direction.
                Program.game._Input_StopAllMovement();
                Program.game.xLocalPlayer.xInputHelper.RecheckAll();
                CAS.LocalPlayer.xEntity.xInput.Reset();
                CAS.LocalPlayer.xEntity.xRenderComponent.SwitchAnimation(CAS.LocalPlayer.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }
        #endregion
    }
}
