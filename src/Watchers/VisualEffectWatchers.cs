/*
 * Drives timed visual effects through watchers: a challenge title banner, hallucinations and
 * blindness around a player, screen distortion that ramps or fades, falling particles, and a
 * render component updater. Most classes count Update calls in iCounter, derive alpha, position or
 * distortion from that count, and set bToBeDestroyed when their time is up. OnAdd registers render
 * components or builds the shared Program.game.xRenderMaster.xDistortions, and OnRemove releases
 * them. PlayerHallucinations and IncreasingDistortions replace that shared control when added and
 * null it when removed, unless a conflict ended them. FadeOutDistortions lowers its grade to zero,
 * and CheckConflict lets a newly added watcher take over from an existing one of the same kind.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;
namespace Watchers
{
    /** Shows the animated challenge title banner together with its objective text
     */
    public class RogueLikeChallengeTitleWatcher : Watcher
    {
        /// <summary>
        /// Set to true once iCounter reaches iEndText, near the point where the banner starts to
        /// close, and never reset afterwards.
        /// </summary>
        public bool bLetsGo;
        /// <summary>
        /// Counts Update calls since the watcher was added; every phase of Render is timed against
        /// this value.
        /// </summary>
        int iCounter = 0;
        int iPart = 0;
        string sObjective;
        DelegateRenderComponent xRC;
        RC_TextAsTexture xTextTexture;

        SortedAnimated xGlitter;


        SpriteFont fontToUse;

        /// <summary>
        /// The constructor always overwrites this default with a length-based value.
        /// </summary>
        int iEndText = 85;

        public RogueLikeChallengeTitleWatcher(string sObjectiveLibraryID)
        {
            // Uses the dialogue-category bold font when a translation exists for the ID, and the
            // plain Bold10 font otherwise.
            if (CAS.TranslationExists("NoticesAndTips",sObjectiveLibraryID))
            {
                fontToUse = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Bold10);
            }
            else
            {
                fontToUse = FontManager.Bold10;
            }
            sObjective = CAS.GetLibraryText("NoticesAndTips", sObjectiveLibraryID);
            // Wraps Render so OnAdd can register it as a GUI render component.
            xRC = new DelegateRenderComponent(Render);
            // The objective text is drawn to a render target through the prerender queue; Render
            // later reads rt2dText's size to centre and reveal it.
            xTextTexture = new RC_TextAsTexture(RC_TextAsTexture.TextType.Outlined, fontToUse, sObjective);
            xTextTexture.cOutlineColor = new Color(61, 37,11) * 0.85f;
            Program.game.xRenderMaster.AddToPrerenderQueue(xTextTexture);

            xTransform = new TransformComponent(new Vector2(200, 200));
            // Longer objective IDs keep the banner up longer: an ID of 11 characters gives 60 + 22
            // = 82 frames.
            iEndText = 60+ sObjectiveLibraryID.Length * 2;

        }

        public override void OnAdd()
        {
            Program.game.xRenderMaster.RegisterGUIRenderComponent(xRC);

        }

        /** Render delegate of the banner. Switches the sprite batch to the flash and gradient effects while drawing.
         * 
         * @spriteBatch - SpriteBatch that is currently rendering.
         * */
        public void Render(SpriteBatch spriteBatch)
        {
            // The banner texture holds two halves, a 23-pixel top strip and a 28-pixel bottom
            // strip, and each half is animated separately.
            Rectangle rec1 = new Rectangle(0, 0, 223, 23);
            Rectangle rec2 = new Rectangle(0, 23, 223, 28);
            Vector2 v2Pos = new Vector2(207, 78);
            Vector2 v2Pos2 = new Vector2(207, 101);

            // Timeline in frames when iEndText is 80: slide-in 0-14, hold 15-79, slide-out 80-119,
            // white flash 15-34, subtitle line and text 19-119, with the text fading between 80
            // and 100.
            float OpenMin = 15f;
            float CloseMax = 35f;

            float StartFade = 18;
            float FadeMax = iEndText;
            float ToChallenge = iEndText + 20;
            float ToChallengeToDeath = iEndText + 40;
            // Slide-in: the top half drops from y = -100 and the bottom half rises from y = 400
            // toward their resting positions, lerped by iCounter / 15 and rounded to whole pixels.
            if (iCounter < OpenMin) //open
            {
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ChallengeStart, Utility.Vector2_ToInts(Vector2.Lerp(new Vector2(v2Pos.X, -100), v2Pos, (iCounter / OpenMin))), rec1, xRC.cColor * xRC.fAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ChallengeStart, Utility.Vector2_ToInts(Vector2.Lerp(new Vector2(v2Pos2.X, 400), v2Pos2, (iCounter / OpenMin))), rec2, xRC.cColor * xRC.fAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            }
            else if (iCounter < FadeMax) //stay
            {
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ChallengeStart, v2Pos, rec1, xRC.cColor * xRC.fAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ChallengeStart, v2Pos2, rec2, xRC.cColor * xRC.fAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            }
            else if (iCounter < ToChallengeToDeath) // close
            {
                // Slide-out: the halves part horizontally, the top one 500 pixels left and the
                // bottom one 500 pixels right, over ToChallengeToDeath - FadeMax = 40 frames.
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ChallengeStart, Utility.Vector2_ToInts(Vector2.Lerp(v2Pos, new Vector2(v2Pos.X - 500, v2Pos.Y), (iCounter - FadeMax) / (ToChallengeToDeath - FadeMax))), rec1, xRC.cColor * xRC.fAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ChallengeStart, Utility.Vector2_ToInts(Vector2.Lerp(v2Pos2, new Vector2(v2Pos2.X + 500, v2Pos2.Y), (iCounter - FadeMax) / (ToChallengeToDeath - FadeMax))), rec2, xRC.cColor * xRC.fAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            }
            // Flash overlay drawn over the resting halves; its alpha falls from 1 at frame 15 to
            // 0.05 at frame 34 (1 - 19/20).
            if (iCounter >= OpenMin && iCounter < CloseMax)
            {
                float fAlpha = 1f - ((float)(iCounter - OpenMin) / (float)(CloseMax - OpenMin));
                // The batch is ended and begun again to apply the ShieldFlash effect. Render
                // therefore expects spriteBatch to be between Begin and End, and it leaves the
                // batch begun in Immediate mode with AlphaBlend and PointClamp.
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ShieldFlash"].xEffect);



                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ChallengeStart, v2Pos, rec1, xRC.cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ChallengeStart, v2Pos2, rec2, xRC.cColor * fAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);





                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
                
            }
            if (iCounter > StartFade && iCounter < ToChallengeToDeath) //deco
            {
                float ftextAlpha = 1f;
                // The reveal edge moves 15 pixels per frame from x = 220; at frame 20 it is at 220
                // + 30 = 250.
                int iRecX = 220 + (int)((iCounter - StartFade) * 15);

                if (iCounter > FadeMax)
                {
                    // Text alpha falls from 1 at FadeMax to 0 at ToChallenge, 20 frames later.
                    ftextAlpha = 1f - (iCounter - FadeMax) / (ToChallenge - FadeMax);
                }

                // The subtitle line starts at x = 238, and its source width is iRecX - 238, capped
                // at the texture width, so the line wipes in from the left. At iRecX 250 it is 12
                // pixels wide.
                if (iRecX > 238)
                {
                    Rectangle line = new Rectangle(0, 0, iRecX - 238, 5);
                    if (line.Width > RogueLikeUniqueResources.txRogueLike_ChallengeSubtitleLine.Width)
                    {
                        line.Width = RogueLikeUniqueResources.txRogueLike_ChallengeSubtitleLine.Width;
                    }
                    spriteBatch.Draw(RogueLikeUniqueResources.txRogueLike_ChallengeSubtitleLine, Utility.Vector2_ToInts(new Vector2(238, 138)), line, xRC.cColor * xRC.fAlpha * ftextAlpha, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                }
                spriteBatch.End();
                // The gradient parameters must be set before Begin so the batch draws the text
                // with a horizontal yellow-to-amber gradient.
                Program.game.dsxEffects["HorizontalGradient"].xEffect.Parameters["FirstColor"].SetValue(new Color(251, 243, 127).ToVector4());
                Program.game.dsxEffects["HorizontalGradient"].xEffect.Parameters["SecondColor"].SetValue(new Color(206, 153, 21).ToVector4());
                Program.game.dsxEffects["HorizontalGradient"].xEffect.Parameters["StartGradient"].SetValue(0.55f);
                Program.game.dsxEffects["HorizontalGradient"].xEffect.Parameters["GradientWidth"].SetValue(0.1f);
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.game.dsxEffects["HorizontalGradient"].xEffect);
                // The text is centred at x = 320, so its left edge is at 320 - width/2. The origin
                // is the centre of the full texture, so clipping the source width reveals the text
                // left to right without moving it. For a 100-pixel-wide text, the left edge is at
                // 270, and iRecX 300 shows 30 pixels.
                if (iRecX > 320 - xTextTexture.rt2dText.Width / 2)
                {
                    Rectangle line = new Rectangle(0, 0, iRecX - (320 - xTextTexture.rt2dText.Width / 2), xTextTexture.rt2dText.Height);
                    if( line.Width > xTextTexture.rt2dText.Width)
                    {
                        line.Width = xTextTexture.rt2dText.Width;
                    }
                    spriteBatch.Draw(xTextTexture.rt2dText, Utility.Vector2_ToInts(new Vector2(320, 140)), line, xRC.cColor * xRC.fAlpha * ftextAlpha, 0, Utility.PointToVector2(xTextTexture.rt2dText.Bounds.Center), 1f, SpriteEffects.None, 0);

                }
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

            }
        }


        public override void OnRemove()
        {
            // Unregisters both the GUI delegate and the prerendered text texture that the
            // constructor and OnAdd registered.
            xRC.Unregister();
            xTextTexture.Unregister();
        }

        public override void Update()
        {


            iCounter++;

            if (iCounter >= iEndText)
            {
                // bLetsGo stays true from this point on; the watcher itself lives on until frame
                // 300.
                bLetsGo = true;
            }


            // The counter rises by one per Update, so it hits exactly 300. Drawing ends at
            // iEndText + 40, which is before 300 for IDs shorter than 101 characters.
            if (iCounter == 300)
                bToBeDestroyed = true;
        }
    }
    /// <summary>
    /// Distorts the screen and spawns random hallucination effects around a PlayerView.
    /// </summary>
    public class PlayerHallucinations : Watcher
    {
        /// <summary>
        /// The player whose entity position centres every hallucination and whose transform the
        /// skull effect follows.
        /// </summary>
        public PlayerView xEn;
        public SortedAnimated xSkullEffect;

        int iFadeOut;
        bool bDestroyedByConflict;
        int iCounter = 0;
        /// <summary>
        /// A new hallucination on the same PlayerView ends this one. bDestroyedByConflict makes
        /// OnRemove leave xDistortions alone, because the newcomer's OnAdd builds its own.
        /// </summary>
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (xWatcherToAdd is PlayerHallucinations &&
                ((PlayerHallucinations)xWatcherToAdd).xEn == xEn)
            {
                bToBeDestroyed = true;
                bDestroyedByConflict = true;
            }
        }
        /// <summary>
        /// Length in frames; the skull fades out over the last 60 of them.
        /// </summary>
        public int iDuration = 650;
        public PlayerHallucinations(PlayerView xEn)
        {
            this.xEn = xEn;
            bCheckConflicts = true;// so that there are not multiple hallucinations Objects at the same "PlayerView"
        }

        public override void OnAdd()
        {
            

            // Replaces any existing distortion control with a fresh one at grade 0.015. A
            // full-screen 640x360 black overlay is added as its haze area.
            Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest");
            Program.game.xRenderMaster.xDistortions.fDistortGrade = 0.015f;
            Program.game.xRenderMaster.xDistortions.bEffectOn = true;

            OverlayRenderComponent xPlayerLight = new OverlayRenderComponent(
                new Rectangle(0, 0, 640, 360),
                Color.Black);
            Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xPlayerLight);

            // The skull starts invisible and is faded in by Update. It shares the player's
            // transform so it follows the player, drawn 33 pixels above.
            xSkullEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hallucination_DebuffEffect, SoG.RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xSkullEffect.xRenderComponent.fAlpha = 0f;
            xSkullEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -33);
            xSkullEffect.xRenderComponent.xTransform = xEn.xEntity.xTransform;


        }


        public override void OnRemove()
        {
            // Only a watcher that ended on its own clears the shared distortion control.
            if (!bDestroyedByConflict)
            {
                Program.game.xRenderMaster.xDistortions = null;
            }
            if (xSkullEffect != null)
            {
                xSkullEffect.bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Picks a spot 60-100 pixels from the player. It tries up to 30 random spots, keeps the
        /// first without a static collision at radius 5, and returns without spawning if none is
        /// free. Then iRand 0-9 selects: 0-1 root, 2-3 halloweed, 4-6 moving jumpkin, 7 laughing
        /// figure with sound, 8 fake health orb, 9 fake damage number.
        /// </summary>
        public void CreateRandomMinorHallucination()
        {
            int iRand = CAS.RandomInVisual.Next(10);
            Game1 xGame = Program.game;


            Vector2 v2Pos = Vector2.Zero;
            bool bSuccess = false;
            int iCount = 0;
            while (!bSuccess)
            {
                iCount++;
                if (iCount > 30)
                {
                    break;
                }
                v2Pos = xEn.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (60 + (float)CAS.RandomInVisual.NextDouble() * 40);
                if (!xGame._CollisionMaster_CheckVsStatic(v2Pos, 5, 1))
                {
                    bSuccess = true;
                }
            }
            if (!bSuccess)
            {
                return;
            }
            if (iRand < 2)
            {
                xGame._EffectMaster_AddEffect(new SortedAnimated(v2Pos,SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hallucination_Root,SoG.RenderMaster.SubRenderLayer.Unregistered,Level.WorldRegion.NotLoaded));
            }
            else if (iRand < 4)
            {
                ushort iAnim = 0;
                // Animation 1 is used when the halloweed appears to the right of the player,
                // animation 0 otherwise.
                if (v2Pos.X > xEn.xEntity.xTransform.v2Pos.X)
                {
                    iAnim = 1;
                }
                
                xGame._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hallucination_Halloweed, SoG.RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated().SwitchAnimation(iAnim);
            }
            else if (iRand < 7)
            {
                // The jumpkin moves from its spawn point toward where the player stands now, and
                // its animation is set to the closest matching direction.
                Vector2 v2Direction = Vector2.Normalize(xEn.xEntity.xTransform.v2Pos - v2Pos);
                Byte bAnim = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction);


                xGame._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hallucination_Jumpkin, v2Direction, 200)).xRenderComponent.AsAnimated().SwitchAnimation(bAnim);
            }
            else if (iRand < 8)
            {
                xGame._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hallucination_LaughingDad,SoG.RenderMaster.SubRenderLayer.Unregistered,Level.WorldRegion.NotLoaded));
                Program.GetTheGame().xSoundSystem.PlayCue("Ghost_Laugh", v2Pos);
            }
            else if (iRand < 9)
            {
                xGame._EffectMaster_AddEffect( new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hallucination_FakeHealthOrb,SoG.RenderMaster.SubRenderLayer.Unregistered,Level.WorldRegion.NotLoaded));
                
            }
            else if (iRand < 10)
            {
                // Shows a red damage number of half max HP plus 0-9 above the player; for 200 max
                // HP that is 100-109. Only an effect is added here, and no stats are changed.
                xGame._EffectMaster_AddEffect(new DamageNumbers(xEn.xEntity.xTransform.v2Pos + new Vector2(0, -20), (xEn.xEntity.xBaseStats.iMaxHP/2) + CAS.RandomInVisual.Next(10), false, NoticeNumbers.NumberTileset.RedNumbers,false));
            }


        }
        /// <summary>
        /// Always plays a laugh 50 pixels from the player in a random direction. It then picks one
        /// of five patterns, each with equal chance.
        /// </summary>
        public void CreateRandomMajorHallucination()
        {
            int iRand = CAS.RandomInVisual.Next(5);
            Game1 xGame = Program.game;
            Program.GetTheGame().xSoundSystem.PlayCue("Ghost_Laugh", xEn.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 50);

           
            if (iRand == 0)
            {
                // A ring of 16 roots at radius 80, spaced PiOver4 / 2, that is 22.5 degrees,
                // apart.
                for (int i = 0; i < 16; ++i)
                {
                    float fAngle = MathHelper.PiOver4 / 2 * i;
                    Vector2 v2Dir = Utility.RadiansToVector2(fAngle);
                    xGame._EffectMaster_AddEffect(new SortedAnimated(xEn.xEntity.xTransform.v2Pos + (v2Dir * 80), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hallucination_Root, SoG.RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
            }
            else if (iRand == 1)
            {
                // Eight jumpkins on a 150-pixel ring, 45 degrees apart, each moving inward along
                // -v2Dir toward the player's position at spawn time.
                for (int i = 0; i < 8; ++i)
                {
                    float fAngle = MathHelper.PiOver4 * i;
                    Vector2 v2Dir = Utility.RadiansToVector2(fAngle);
                    Vector2 v2Direction = -v2Dir;


                    xGame._EffectMaster_AddEffect(new _Effect_MovingAnimated(xEn.xEntity.xTransform.v2Pos + v2Dir * 150, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hallucination_Jumpkin, v2Direction, 200));
                }
            }
            else if (iRand == 2)
            {
                // Four minor hallucinations; each searches for its own free spot and may fail on
                // its own.
                for (int i = 0; i < 4; ++i)
                {
                    CreateRandomMinorHallucination();
                }
            }
            else if (iRand == 3)
            {
                // Two halloweeds 20 pixels to either side of the player; the right one uses
                // animation 1.
                xGame._EffectMaster_AddEffect(new SortedAnimated(xEn.xEntity.xTransform.v2Pos + new Vector2(20, 0), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hallucination_Halloweed, SoG.RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated().SwitchAnimation(1);
                xGame._EffectMaster_AddEffect(new SortedAnimated(xEn.xEntity.xTransform.v2Pos + new Vector2(-20, 0), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hallucination_Halloweed, SoG.RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            }
            else if(iRand == 4)
            {
                // A copy of the player's own render component appears 40-80 pixels away and fades
                // in over 10 frames.
                Vector2 v2Pos = xEn.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (40 + (float)CAS.RandomInVisual.NextDouble() * 40);
                _Effect_GenericFadeOut xGFO = new _Effect_GenericFadeOut(new DuplicateRC(xEn.xEntity.xRenderComponent, new TransformComponent(v2Pos)), 60, 0.02f, 1f);
                xGFO.iFadeIn = 10;
                xGame._EffectMaster_AddEffect(xGFO);

                

            }


        }

        public override void Update()
        {

            // A dead player ends the effect, but the rest of this Update still runs once.
            if (xEn.xViewStats.bIsDead)
            {
                bToBeDestroyed = true;
            }
            iCounter++;
            // The skull fades in over the first 30 frames, for example to alpha 0.5 at frame 15.
            if (iCounter <= 30)
            {
                xSkullEffect.xRenderComponent.fAlpha = iCounter / 30f;
            }

            // Minor hallucinations come every 75 frames before frame 450 (75, 150, 225, 300, 375),
            // then every 40 frames (480, 520, ...).
            if (iCounter < 450)
            {
                if (iCounter % 75 == 0)
                {
                    CreateRandomMinorHallucination();
                }
            }
            else
            {
                if (iCounter % 40 == 0)
                {
                    CreateRandomMinorHallucination();
                }
            }

            // A major hallucination comes every 300 frames, at 300 and 600 with the default
            // duration.
            if (iCounter % 300 == 0)
            {
                CreateRandomMajorHallucination();
            }
            if (iCounter > iDuration - 60)
            {
                // With iDuration 650, the skull fades from frame 591, reaches alpha 0 at 650, and
                // the watcher is destroyed at 651.
                xSkullEffect.xRenderComponent.fAlpha = 1f - (float)((iCounter - (iDuration - 60)) / 60f);
            }

            if (iCounter > iDuration)
            {
                bToBeDestroyed = true;
            }
        }
    }
    /// <summary>
    /// Fades a blind effect in and then out over a PlayerView's visual area.
    /// </summary>
    public class PlayerBlinded : Watcher
    {
        public PlayerView xBlindedPlayer;
        public int iCounter;
        public int iDuration;
        public BlindRenderComponent xRenderComponent;
        /// <summary>
        /// Defaults: alpha rises over 14 frames and falls over the last 28. OnAdd and Update
        /// shorten the fall for short durations.
        /// </summary>
        public int iFadeInLength = 14;
        public int iFadeOutLength = 28;
        public float fRadius = 50f;

        public PlayerBlinded(PlayerView xBlindedPlayer, int iDuration, float fRadius)
        {
            this.xBlindedPlayer = xBlindedPlayer;
            this.iDuration = iDuration;
            this.fRadius = fRadius;
            bCheckConflicts = true;
        }

        /// <summary>
        /// A new blind on the same player replaces this one without a visible jump. If this one is
        /// still fading in, the newcomer continues one frame further. If it is fading out, the
        /// current intensity is mapped back onto the fade-in. Otherwise the newcomer starts at full
        /// alpha. The render component is then handed over.
        /// </summary>
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (xWatcherToAdd is PlayerBlinded && ((PlayerBlinded)xWatcherToAdd).xBlindedPlayer == xBlindedPlayer)
            {
                if (!bToBeDestroyed)
                {
                    // With the default iFadeInLength of 14 this gives 28, the same as the default
                    // fade-out length.
                    int iFadeOutLengthReal = iFadeInLength * 2;

                    // Short durations get a shorter fade-out: for iDuration 40, 40 - 28 = 12 is
                    // below 16, so the fade-out becomes 40 - 20 = 20.
                    if ((iDuration - iFadeOutLengthReal) < (iFadeInLength + 2))
                    {
                        iFadeOutLengthReal = iDuration - (iFadeInLength + 6);
                    }

                    if (iCounter < iFadeInLength)
                    {
                        ((PlayerBlinded)xWatcherToAdd).iCounter = iCounter + 1;
                    }
                    else
                    {
                        if (iCounter > (iDuration - iFadeOutLengthReal))
                        {
                            // Example with iDuration 100: at iCounter 86, fade-out started after
                            // 72, so intensity = 1 - 14/28 = 0.5, and the newcomer starts at
                            // counter 7, which is alpha 0.5.
                            float fIntensity = 1f - ((iCounter - (iDuration - iFadeOutLengthReal)) / (float)iFadeOutLengthReal);
                            ((PlayerBlinded)xWatcherToAdd).iCounter = (int)(iFadeInLength * fIntensity);
                        }
                        else
                        {
                            ((PlayerBlinded)xWatcherToAdd).iCounter = iFadeInLength + 1;
                        }
                    }
                }

                // Set even when this watcher was already marked, so the handover below still takes
                // place.
                bToBeDestroyed = true;
                
                // Ownership moves to the newcomer: the component's xWatcher points at it, and this
                // field is nulled so OnRemove does not unregister the component.
                if (xRenderComponent != null)
                {
                    ((PlayerBlinded)xWatcherToAdd).xRenderComponent = xRenderComponent;
                    xRenderComponent.xWatcher = ((PlayerBlinded)xWatcherToAdd);

                    xRenderComponent = null;
                }
                
            }
        }
        

        public override void OnAdd()
        {
            // A component inherited through CheckConflict is reused; only a first blind creates
            // and registers one.
            if (xRenderComponent == null)
            {
                xRenderComponent = new BlindRenderComponent(this);
                Program.game.xRenderMaster.RegisterAboveSorted(xRenderComponent);
            }

            if ((iDuration - iFadeOutLength) < (iFadeInLength + 2))
            {
                iFadeOutLength = iDuration - (iFadeInLength + 6);
            }

            // Alpha is set at once from the possibly inherited counter, so the first frame already
            // shows the right level.
            if (iCounter <= iFadeInLength)
            {
                xRenderComponent.fAlpha = iCounter / (float)iFadeInLength;
            }
            else
            {
                if (iCounter > (iDuration - iFadeOutLength))
                {
                    xRenderComponent.fAlpha = 1f - ((iCounter - (iDuration - iFadeOutLength)) / (float)iFadeOutLength);
                }
            }
        }

        public override void OnRemove()
        {
            if (xRenderComponent != null)
            {
                xRenderComponent.Unregister();
                Program.game.xRenderMaster.RemoveFromPrerenderQueue(xRenderComponent);
            }
        }

        public override void Update()
        {
            // With iDuration 100 and default fades, alpha rises over frames 1-14, holds at 1 from
            // 15-72, falls over 73-100 to 0, and the watcher is destroyed at 101.
            iCounter++;

            if ((iDuration - iFadeOutLength) < (iFadeInLength + 2))
            {
                iFadeOutLength = iDuration - (iFadeInLength + 6);
            }

            if (iCounter <= iFadeInLength)
            {
                xRenderComponent.fAlpha = iCounter / (float)iFadeInLength;
            }
            else
            {
                if (iCounter > (iDuration - iFadeOutLength))
                {
                    xRenderComponent.fAlpha = 1f - ((iCounter - (iDuration - iFadeOutLength)) / (float)iFadeOutLength);
                }
            }

            if (iCounter > iDuration)
            {
                bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Calls Update on the given render component on every watcher tick. It never marks itself for
    /// destruction, so whoever adds it must remove it.
    /// </summary>
    public class UpdateRenderComponent : Watcher
    {
        public RenderComponent xRCToUpdate;

        public UpdateRenderComponent(RenderComponent xRCToUpdate)
        {
            this.xRCToUpdate = xRCToUpdate;
        }

        public override void Update()
        {
            xRCToUpdate.Update();
        }
    }

    /// <summary>
    /// Moves the shared distortion grade by a fixed step on each Update, clamped between a minimum
    /// and a maximum, for iDuration updates. Adding a new one ends any existing one, whatever its
    /// settings.
    /// </summary>
    public class IncreasingDistortions : Watcher
    {
        int iFadeOut;
        public bool bDestroyedByConflict;
        int iCounter = 0;
        float fDistortionChange ;
        float fStartDistortion;
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (xWatcherToAdd is IncreasingDistortions)
            {
                // bDestroyedByConflict keeps OnRemove from nulling the control that the replacing
                // watcher sets up.
                bToBeDestroyed = true;
                bDestroyedByConflict = true;
            }
        }
        public int iDuration = 650;
        float fMaxDistortgrade = 0.20f;
        float fMinDistortion = 0.20f;
        public IncreasingDistortions(float fStartDistortion,float fMaxDistortion, float fMinDistortion, float fDistortionChange, int iDuration)
        {
            this.fStartDistortion = fStartDistortion;
            fMaxDistortgrade = fMaxDistortion;
            this.fMinDistortion = fMinDistortion;
            this.fDistortionChange = fDistortionChange;
            this.iDuration = iDuration;
            bCheckConflicts = true;// so that there are not multiple Objects at the same time
        }

        public override void OnAdd()
        {
            // Replaces any current distortion control and starts it at fStartDistortion, with a
            // full-screen black haze area.
            Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest");
            Program.game.xRenderMaster.xDistortions.fDistortGrade = fStartDistortion;
            Program.game.xRenderMaster.xDistortions.bEffectOn = true;

            OverlayRenderComponent xPlayerLight = new OverlayRenderComponent(
                new Rectangle(0, 0, 640, 360),
                Color.Black);
            Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xPlayerLight);
        }

        public override void OnRemove()
        {
            if (!bDestroyedByConflict)
            {
                Program.game.xRenderMaster.xDistortions = null;
            }
        }

        public override void Update()
        {
            iCounter++;

            // Example: start 0.05, step 0.001, max 0.2 reaches the cap after 150 updates and then
            // holds. A negative step drifts down to fMinDistortion instead. A start grade outside
            // the range snaps into it on the first Update.
            Program.game.xRenderMaster.xDistortions.fDistortGrade = Program.game.xRenderMaster.xDistortions.fDistortGrade + fDistortionChange;
            if (Program.game.xRenderMaster.xDistortions.fDistortGrade > fMaxDistortgrade)
            {
                Program.game.xRenderMaster.xDistortions.fDistortGrade = fMaxDistortgrade;
            }
            else if (Program.game.xRenderMaster.xDistortions.fDistortGrade < fMinDistortion)
            {
                Program.game.xRenderMaster.xDistortions.fDistortGrade = fMinDistortion;
            }

            if (iCounter > iDuration)
            {
                bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Regularly spawn particles out of the area of an entity. A falling leaves effect could be done with a combination of dynamic entity + ParticlesFallFrom.
    /// </summary>
    public class ParticlesFallFrom : Watcher
    {
        /// <summary>
        /// Counts only the updates made while the owner is not marked for destruction.
        /// </summary>
        int iCounter = 0;
        public IEntity xOwner;

        SortedAnimated.SortedAnimatedEffects enEffect;
        int iSpawnInterval;
        Rectangle recSpawnRec; // Rec of the entity where particles should spawn randomly, relative to the entity position
        Vector2 v2FallSpeed;
        int iSurviveTime;
        int iFadeBeforeEnd;
        float fAcceleration;
        float fVirtualHeightBonus;

        
        public ParticlesFallFrom(IEntity xOwner, SortedAnimated.SortedAnimatedEffects enEffect, int iSpawnInterval, Rectangle recSpawnRec, Vector2 v2FallSpeed, int iSurviveTime, int iFadeBeforeEnd, float fAcceleration, float fVirtualHeightBonus)
        {
            this.xOwner = xOwner;
            this.enEffect = enEffect;
            this.recSpawnRec = recSpawnRec;
            this.v2FallSpeed = v2FallSpeed;
            this.iSurviveTime = iSurviveTime;
            this.iFadeBeforeEnd = iFadeBeforeEnd;
            this.fAcceleration = fAcceleration;
            this.fVirtualHeightBonus = fVirtualHeightBonus;
            this.iSpawnInterval = iSpawnInterval;
        }

        public override void Update()
        {
            // Spawning stops once the owner is marked for destruction, but this watcher is not
            // destroyed here.
            if (xOwner.bToBeDestroyed)
            {
                return;
            }
            iCounter++;
            // iSpawnInterval must be positive, because a modulo by zero throws.
            if (iCounter % iSpawnInterval == 0)
            {
                // Random.Next(n) returns 0 to n-1, so a rectangle (-10, -40, 20, 10) gives offsets
                // x -10..9 and y -40..-31 from the owner.
                Vector2 v2Spawn = new Vector2(recSpawnRec.X + CAS.RandomInVisual.Next(recSpawnRec.Width), recSpawnRec.Y + CAS.RandomInVisual.Next(recSpawnRec.Height));
                // The effect is created at the owner's position, and the random offset is applied
                // as a render offset, so the spawn rectangle stays relative to the owner.
                _Effect_MovingAnimated xEffect = new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, enEffect, v2FallSpeed, iSurviveTime, iFadeBeforeEnd, fAcceleration, SoG.RenderMaster.SubRenderLayer.Unregistered);
                xEffect.xRenderComponent.v2OffsetRenderPos = v2Spawn;
                RenderComponent xOwnerRenderComp = xOwner.GetRenderComponentIfAny();
                if (xOwnerRenderComp != null)
                {
                    // Particles take the owner's virtual height, plus fVirtualHeightBonus, so they
                    // draw at the owner's elevation and not from the ground.
                    xEffect.xRenderComponent.fVirtualHeight = xOwnerRenderComp.fVirtualHeight;
                }
                xEffect.xRenderComponent.fVirtualHeight += fVirtualHeightBonus;
                Program.game._EffectMaster_AddEffect(xEffect);
            }
        }
    }

    /// <summary>
    /// Lowers the shared distortion grade by fFadeOutSpeed on each Update until it reaches zero,
    /// then ends. It expects xDistortions to exist for its whole life and leaves the control in
    /// place when removed.
    /// </summary>
    public class FadeOutDistortions : Watcher
    {
        public float fFadeOutSpeed = 0.001f;
        public FadeOutDistortions(float fFadeOutSpeed = 0.001f)
        {
            this.fFadeOutSpeed = fFadeOutSpeed;
        }

        public override void Update()
        {
            // At the default 0.001 per update, a grade of 0.2 takes 200 updates to reach zero.
            Program.game.xRenderMaster.xDistortions.fDistortGrade -= fFadeOutSpeed;
            
            if (Program.game.xRenderMaster.xDistortions.fDistortGrade <= 0f)
            {
                Program.game.xRenderMaster.xDistortions.fDistortGrade = 0f;
                bToBeDestroyed = true;
            }
        }
    }
}
