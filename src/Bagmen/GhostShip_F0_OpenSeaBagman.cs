/*
 * Stages an opening boat scene on the open sea: a small boat with four NPCs and the players,
 * starting behind a full-screen black cover, with players, NPCs and boat tinted near-black. OnAdd
 * builds the scene and registers two delegate renderers, RenderAbove and RenderBelow, that lay
 * animated smoke overlays over and under the sorted layer. Update starts the sea ambience and,
 * once instruction 5 starts the frame counter, fades the tint to white while thinning the overlays
 * and spawning drifting water effects. OnInstruction drives the scene from outside: faster rowing,
 * black cover fades and starting the counter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;

namespace Bagmen
{
    public class GhostShip_F0_OpenSeaBagman : Bagman
    {
        /// <summary>
        /// Boat prop; the water-edge effect shares its transform and SetColorOfAll tints it.
        /// </summary>
        public StaticEnvironment xBoat;

        public DelegateRenderComponent delRenderAbove;
        public DelegateRenderComponent delRenderBelow;

        NPC xBag, xFred, xTeddy, xVilya;
        /// <summary>
        /// Frame counter for the fade and effect spawning; Update holds it at its value until
        /// iFadeInStage becomes nonzero.
        /// </summary>
        int iCounter = 0;

        public SoG.SortedAnimated xWaterEdge_Boat = null;

        /// <summary>
        /// Full-screen black cover, drawn above everything from OnAdd at full alpha; instructions 1
        /// and 3 fade it in and out.
        /// </summary>
        public RectangleRenderComponent rcBlackness = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);

        /// <summary>
        /// 0 before instruction 0, 1 after it; Update multiplies it by .75 and adds it to the x
        /// drift speed of every spawned water effect.
        /// </summary>
        public int iRowStage = 0;

        public int iFadeInStage = 0;

        public SoundSystem.CueWrapper cueSeaAmbience;

        /// <summary>
        /// The initializer value is replaced in OnAdd by a dark grey, which is the start colour of
        /// the fade to white.
        /// </summary>
        Color cFadeInCol = new Color(233, 233, 233);
        /// <summary>
        /// Starts at 1 and falls to 0 across the fade; it raises the overlay alphas in RenderAbove
        /// and hides the water effects while high.
        /// </summary>
        float fFinalOverlayAlpha = 1f;

        StaticRenderComponent rcManyYearsEarlier;

        public override void OnAdd()
        {
            // Given its own new Camera so the rectangle covers the whole 640x360 screen.
            rcBlackness.xCamera = new Camera();
            rcBlackness.fAlpha = 1.0f;
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcBlackness);

            xBoat = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/Intro/SmallBoat", new Vector2(319, 172 + 11), new Vector2(67, 12), 0f);

            CAS.LocalPlayer.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

            // The rowboat's water-edge animation is loaded here; the next line ties it to the
            // boat's transform so it follows the boat, and the offset lines it up under the hull.
            xWaterEdge_Boat = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(847 + 16, 13), new Animation(0, 0,CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Water/Outside/RowBoat"), Vector2.Zero, 6,10, 139, 25, 0,0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, false,false)));
            xWaterEdge_Boat.xRenderComponent.xTransform = xBoat.xTransform;
            xWaterEdge_Boat.xRenderComponent.v2OffsetRenderPos = new Vector2(-63 + 1, 27+3);
            xWaterEdge_Boat.xRenderComponent.fVirtualHeight = 2f;

            // Each NPC is stored under its own type in the level's named-entity table, replacing
            // any earlier entry of that type.
            xBag = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.MrBag, new Vector2(300, 192));
            xBag.xRenderComponent.SwitchAnimation(3);
            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MrBag] = xBag;

            xFred = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fred, new Vector2(309, 189));
            xFred.xRenderComponent.SwitchAnimation(200);
            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fred] = xFred;

            xTeddy = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Teddy, new Vector2(308, 172 + 50));
            xTeddy.xRenderComponent.SwitchAnimation(200);
            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Teddy] = xTeddy;

            xVilya = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Vilya, new Vector2(264, 199));
            xVilya.xRenderComponent.SwitchAnimation(201);
            Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Vilya] = xVilya;

            delRenderAbove = new DelegateRenderComponent(RenderAbove);
            Program.game.xRenderMaster.RegisterAboveSorted(delRenderAbove);

            delRenderBelow = new DelegateRenderComponent(RenderBelow);
            Program.game.xRenderMaster.RegisterBelowSorted(delRenderBelow);

            // Set before the call below, so SetColorOfAll gets the dark start tint.
            cFadeInCol = new Color(20, 20, 20);

            SetColorOfAll(cFadeInCol);
        }

        /// <summary>
        /// Tints the four NPCs, the boat and every player's entity; it must run after OnAdd has
        /// created the NPCs and boat.
        /// </summary>
        public void SetColorOfAll(Color cCol)
        {
            xBag.xRenderComponent.cColor = cCol;
            xFred.xRenderComponent.cColor = cCol;
            xTeddy.xRenderComponent.cColor = cCol;
            xVilya.xRenderComponent.cColor = cCol;
            xBoat.xRenderComponent.cColor = cCol;

            foreach (var oPlayer in Program.game.dixPlayers.Values)
            {
                oPlayer.xEntity.xRenderComponent.cColor = cCol;
            }
        }

        /// <summary>
        /// Called with the sprite batch already begun; it ends that batch, draws its own passes,
        /// then begins a plain PointClamp batch again so later drawing can go on.
        /// </summary>
        public void RenderAbove(SpriteBatch spriteBatch)
        {
            spriteBatch.End();

            // texFill is bound to texture slot 1 for the ColoredSmoke effect in each pass below.
            var texFill = CAS.RegionContent.Load<Texture2D>("notex");
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);

            // A 2% black wash over the screen; the 640x360 source rectangle sets the drawn size.
            spriteBatch.Draw(Program.game.Content.Load<Texture2D>("notex"), new Vector2(0, 0), new Rectangle(0, 0, 640, 360), Color.Black * .02f);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointWrap, null, null, Program.game.dsxEffects["ColoredSmoke"].xEffect);
            Program.game.GraphicsDevice.Textures[1] = texFill;
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointWrap;
            float fPeriod;
            float fProgressPerFrame;

            fPeriod = 900;
            // The integer frame count wraps at the period and is then divided as a float, giving a
            // 0 to 1 phase; at frame 1350 with period 900 the phase is 450/900 = 0.5.
            fProgressPerFrame = (((int)Program.game.xStateMaster.iInGameFrameUpdates % (int)fPeriod) / fPeriod);
            Program.game.dsxEffects["ColoredSmoke"].xEffect.Parameters["progress"].SetValue(fProgressPerFrame);

            // With fFinalOverlayAlpha at 1 this pass draws at .6 alpha; once the fade ends it
            // falls to .2.
            spriteBatch.Draw(Program.game.Content.Load<Texture2D>("distortiontest"), new Vector2(0, 0), null, Color.White * (.2f + .4f * fFinalOverlayAlpha), 0f, Vector2.Zero, new Vector2(1.25f, .703f), SpriteEffects.None, 0);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointWrap, null, null, Program.game.dsxEffects["ColoredSmoke"].xEffect);
            Program.game.GraphicsDevice.Textures[1] = texFill;
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;
            fPeriod = 600;
            fProgressPerFrame = (((int)Program.game.xStateMaster.iInGameFrameUpdates % (int)fPeriod) / fPeriod);
            Program.game.dsxEffects["ColoredSmoke"].xEffect.Parameters["progress"].SetValue(fProgressPerFrame);

            // Goes from .4 alpha to .1 as fFinalOverlayAlpha falls from 1 to 0.
            spriteBatch.Draw(Program.game.Content.Load<Texture2D>("distortiontest"), new Vector2(0, 0), null, Color.White * (.1f + .3f * fFinalOverlayAlpha), 0f, Vector2.Zero, new Vector2(1.25f, .703f), SpriteEffects.None, 0);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointWrap, null, null, Program.game.dsxEffects["ColoredSmoke"].xEffect);
            Program.game.GraphicsDevice.Textures[1] = texFill;
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;
            fPeriod = 600;
            fProgressPerFrame = (((int)Program.game.xStateMaster.iInGameFrameUpdates % (int)fPeriod) / fPeriod);
            Program.game.dsxEffects["ColoredSmoke"].xEffect.Parameters["progress"].SetValue(fProgressPerFrame);

            // This third pass uses the same 600 period as the second, so it shares its phase; its
            // alpha goes from .7 to 0, so it vanishes when the fade ends.
            spriteBatch.Draw(Program.game.Content.Load<Texture2D>("distortiontest"), new Vector2(0, 0), null, Color.White * .7f * fFinalOverlayAlpha, 0f, Vector2.Zero, new Vector2(1.25f, .703f), SpriteEffects.None, 0);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
        }

        /// <summary>
        /// Same pass order as RenderAbove, with two smoke passes at fixed alphas of .4 and .2 that
        /// the fade does not change.
        /// </summary>
        public void RenderBelow(SpriteBatch spriteBatch)
        {
            spriteBatch.End();

            var texFill = CAS.RegionContent.Load<Texture2D>("notex");
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);

            spriteBatch.Draw(Program.game.Content.Load<Texture2D>("notex"), new Vector2(0, 0), new Rectangle(0, 0, 640, 360), Color.Black * .02f);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointWrap, null, null, Program.game.dsxEffects["ColoredSmoke"].xEffect);
            Program.game.GraphicsDevice.Textures[1] = texFill;
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointWrap;
            float fPeriod;
            float fProgressPerFrame;

            fPeriod = 900;
            fProgressPerFrame = (((int)Program.game.xStateMaster.iInGameFrameUpdates % (int)fPeriod) / fPeriod);
            Program.game.dsxEffects["ColoredSmoke"].xEffect.Parameters["progress"].SetValue(fProgressPerFrame);

            spriteBatch.Draw(Program.game.Content.Load<Texture2D>("distortiontest"), new Vector2(0, 0), null, Color.White * .4f , 0f, Vector2.Zero, new Vector2(1.25f, .703f), SpriteEffects.None, 0);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointWrap, null, null, Program.game.dsxEffects["ColoredSmoke"].xEffect);
            Program.game.GraphicsDevice.Textures[1] = texFill;
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp ;
            fPeriod = 600;
            fProgressPerFrame = (((int)Program.game.xStateMaster.iInGameFrameUpdates % (int)fPeriod) / fPeriod);
            Program.game.dsxEffects["ColoredSmoke"].xEffect.Parameters["progress"].SetValue(fProgressPerFrame);

            spriteBatch.Draw(Program.game.Content.Load<Texture2D>("distortiontest"), new Vector2(0, 0), null, Color.White * .2f, 0f, Vector2.Zero, new Vector2(1.25f, .703f), SpriteEffects.None, 0);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
        }

        public override void Update()
        {
            // While the stage is 0, this decrement cancels the increment below, so iCounter stays
            // where it is until instruction 5 sets the stage.
            if (iFadeInStage == 0)
            {
                iCounter--;
            }

            // Starts the sea ambience on the first Update and keeps the returned cue so it is not
            // started again.
            if (cueSeaAmbience == null)
            {
                cueSeaAmbience = Program.game.xSoundSystem.PlayTrackableInterfaceCue("SeaAmbience");
            }

            iCounter++;

            int iTime1 = 150;
            int iDur1 = 180;

            // The fade runs while iCounter is in 151..330; at iCounter 240, progress is 90/180 =
            // 0.5, so the tint is halfway from dark grey to white and the overlay alpha is 0.5.
            if (iCounter > iTime1 && iCounter <= iTime1 + iDur1)
            {
                int iTemp = iCounter - iTime1;

                float fProgress = iTemp / ((float)(iDur1));
                SetColorOfAll(Color.Lerp(cFadeInCol, Color.White, fProgress));
                // At iCounter 330 the overlay alpha reaches 0 and stays there; later frames fall
                // outside the range and leave tint and alpha alone.
                fFinalOverlayAlpha = 1- fProgress;
            }

            {
                float fNonVelocity = iRowStage * .75f;
                // The water edge is hidden while the overlay is full and fully visible once the
                // fade is done.
                xWaterEdge_Boat.xRenderComponent.fAlpha = 1f - fFinalOverlayAlpha;

                // Ring A spawns at counter residues 0 and 44 mod 60, and ring B at 22 below,
                // giving three rings per 60 frames.
                if (iCounter%60==0||iCounter%60==44)
                {
                    var animWater = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Intro/WaterRingA"), new Vector2(20, 15), 6, 11, 39, 30, 0, 0, 11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);

                    // Rings spawn at x 381 with y between 190 and 219, as Next(30) returns 0 to
                    // 29, and drift right at .5 per step, or 1.25 after instruction 0.
                    var m = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(new Vector2(381, 172+ 18+CAS.RandomInVisual.Next(30) ),
                    animWater, new Vector2(.5f + fNonVelocity, 0), 200, 0, new Vector2(1, 1), RenderMaster.SubRenderLayer.Sorted));
                    m.xRenderComponent.fVirtualHeight = -100f;
                    // Water effects spawn at 75% of the opacity the fade has reached, so they are
                    // unseen before it starts.
                    m.xRenderComponent.fAlpha = .75f * (1f - fFinalOverlayAlpha);
                }
                if (iCounter%60==22)
                {
                    var animWater = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Intro/WaterRingB"), new Vector2(20, 15), 6, 13, 49, 36, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    var m = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(new Vector2(381, 172+ 18+CAS.RandomInVisual.Next(30) ),
                    animWater, new Vector2(.5f + fNonVelocity, 0), 200, 0, new Vector2(1, 1), RenderMaster.SubRenderLayer.Sorted));
                    m.xRenderComponent.fVirtualHeight = -100f;
                    m.xRenderComponent.fAlpha = .75f * (1f - fFinalOverlayAlpha);
                }

                // A small wave spawns every 30 frames at a random point on the screen, with
                // animation speed varied between .9 and 1.1.
                if (iCounter % 30 == 15)
                {
                    var m = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(new Rectangle(0, 0, 640, 360), CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._Unique_Desert_WaveSmall, new Vector2(.5f + fNonVelocity, 0)
                                                , 100));
                    m.xRenderComponent.fVirtualHeight = -100f;
                    m.xRenderComponent.fAlpha = .75f * (1f - fFinalOverlayAlpha);
                    m.xRenderComponent.AsAnimated().fAnimationTimeWarp = .9f + .2f*(float)CAS.RandomInVisual.NextDouble();
                }
                // A big wave spawns once every 180 frames, under the same alpha and speed rules as
                // the small waves.
                if (iCounter % 180 == 24)
                {
                    var m = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(new Rectangle(0, 0, 640, 360), CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._Unique_Desert_WaveBig, new Vector2(.5f + fNonVelocity, 0)
                                                , 100));
                    m.xRenderComponent.fVirtualHeight = -100f;
                    m.xRenderComponent.fAlpha = .75f * (1f - fFinalOverlayAlpha);
                    m.xRenderComponent.AsAnimated().fAnimationTimeWarp = .9f + .2f*(float)CAS.RandomInVisual.NextDouble();
                }
            }


        }

        /// <summary>
        /// Instruction IDs other than 0, 1, 3, 4 and 5 change nothing.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Speeds up both rowers' animations, points the first event of Teddy's animation
                // 200 to the fast paddle script, and raises the drift speed of new water effects.
                xFred.xRenderComponent.fAnimationTimeWarp = 1.3f;
                xTeddy.xRenderComponent.fAnimationTimeWarp = 1.3f;
                xTeddy.xRenderComponent.dixAnimations[200].lxAnimationInstructions[0].xEvent.sCustomScript = "BoatIntro_FastPaddle";
                iRowStage = 1;
            }
            if (byInstructionID == 1)
            {
                // Fades the black cover from 0 up to full opacity with a duration of 60.
                var anim = Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(rcBlackness, 60, fTargetOpacity: 1f, fStartOpacity: 0), true);
            }
            if (byInstructionID == 3)
            {
                // Fades the black cover out with a duration of 110.
                var anim = Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcBlackness, 110), true);
            }
            if (byInstructionID == 4)
            {
                var anim = Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcManyYearsEarlier, 60), true);
            }
            if (byInstructionID == 5)
            {
                // Starts iCounter, and with it the fade-in timeline and water effect spawning in
                // Update.
                iFadeInStage = 1;
            }
        }

        /// <summary>
        /// Only the players' tints are reset to white here; NPC and boat tints are left as they
        /// are.
        /// </summary>
        public override void OnZoneOut()
        {
            foreach (var oPlayer in Program.game.dixPlayers.Values)
            {
                oPlayer.xEntity.xRenderComponent.cColor = Color.White;
            }
        }
    }
}
