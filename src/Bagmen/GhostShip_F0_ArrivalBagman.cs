/*
 * Plays a scripted boat-arrival cutscene: OnAdd builds the scene (boat, water edge, four named
 * NPCs, a black screen overlay and a smoke overlay) unless both skip flags are set. Update
 * increments one shared counter each frame, spawns ambient waves, and runs a state machine in
 * iState; each transition resets iCounter to 0. External OnInstruction calls start each phase:
 * glide in (0), gull flight (1), jewel toss (2), jump to the docked layout (3) and extra gull
 * flybys (4). Jewel bouncing runs in its own sub-state, iJewelState, which drives iState to 15 and
 * re-enables cutscene interaction when the jewel sinks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using SoG;

namespace Bagmen
{
    public class GhostShip_F0_ArrivalBagman:Bagman
    {
        /// <summary>
        /// Full-screen 640x360 black rectangle; it starts fully opaque when the arrival is not
        /// skipped, and a watcher fades it out from frame 2.
        /// </summary>
        public SoG.RectangleRenderComponent rcBlackness = new SoG.RectangleRenderComponent(new Rectangle(0,0,640,360), Color.Black);

        public static SoG.SoundSystem.CueWrapper cueShipAmbient;

        /// <summary>
        /// Phases: -1 waiting for the fade, 1 gliding at full speed, 2 slowing down, 4 docked (no
        /// branch, so nothing moves), 10 to 12 gull flight, 15 after the jewel sinks. Because
        /// iCounter is reset in the same frame as the switch and incremented first in Update, the
        /// first frame of a new state sees iCounter == 1.
        /// </summary>
        int iState;
        int iCounter;

        public SoG.StaticEnvironment xBoat;

        public DelegateRenderComponent delRenderAbove;

        SoG.NPC xBag;
        SoG.NPC xFred;
        SoG.NPC xTeddy;
        SoG.NPC xVilya;

        /// <summary>
        /// 0 means no jewel physics; 1 to 3 count floor bounces; 4 lets the jewel fall through the
        /// floor until it sinks.
        /// </summary>
        int iJewelState;
        int iJewelCounter;
        SortedAnimated xJewel;
        SortedAnimated xGull;
        SortedAnimated xShakingDots;

        public SortedAnimated xWaterEdge_Boat;

        /// <summary>
        /// Added to the jewel's render offset, not its transform, so the jewel's xTransform
        /// position stays at its spawn point.
        /// </summary>
        Vector2 v2JewelMomentum;

        public override void OnAdd()
        {

            // The scene is built unless both flags are set; with both set, only the static box
            // collider below is registered.
            if (!SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.BagmenOutside_GhostShipCutsceneDisabled) || !SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.GhostShipF0_SkipArrivalCutscene))
            {
                // 1591 is the boat's starting X. The glide in Update stops once X drops below
                // 1165, so a run without skipping ends where the skip layout starts, 426 px to the
                // left.
                Vector2 v2SceneBase = new Vector2(1591f, 552f);
                if (SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.GhostShipF0_SkipArrivalCutscene))
                {
                    v2SceneBase = new Vector2(1165f, 552f);
                }
                // Every NPC below is placed at an offset from v2SceneBase, and MoveAll moves them
                // all by the same delta, so these offsets hold for the whole scene.
                xBoat = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone018_GhostShip/Intro/SmallBoat", v2SceneBase, new Vector2(67f, 6f));

                CAS.LocalPlayer.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);

                xWaterEdge_Boat = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(863f, 13f), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone018_GhostShip/Water/Outside/RowBoat"), Vector2.Zero, 6, 10, 139, 25, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, false, false)));
                xWaterEdge_Boat.xRenderComponent.xTransform = xBoat.xTransform;

                // Offset and height are relative to the boat's transform that was just assigned.
                xWaterEdge_Boat.xRenderComponent.v2OffsetRenderPos = new Vector2(-62, 36f);
                xWaterEdge_Boat.xRenderComponent.fVirtualHeight = 2f;

                xBag = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.MrBag, v2SceneBase+new Vector2(-20f,12f));
                xBag.xRenderComponent.SwitchAnimation(3);
                // Storing each NPC under its type in denxNamedEntities makes lookups by that type
                // return these scene instances.
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MrBag] = xBag;

                xFred = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fred, v2SceneBase + new Vector2(-10f, 12f));
                xFred.xRenderComponent.SwitchAnimation(200);
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fred] = xFred;

                xTeddy = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Teddy, v2SceneBase + new Vector2(-11f, 45f));
                xTeddy.xRenderComponent.SwitchAnimation(200);
                // Moves Teddy's interaction collider 10 px up relative to the NPC.
                xTeddy.colInteractCollider.xLocalTransform.v2Pos.Y -= 10f;
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Teddy] = xTeddy;

                xVilya = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Vilya, v2SceneBase + new Vector2(-55f, 22f));
                xVilya.xRenderComponent.SwitchAnimation(201);
                Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Vilya] = xVilya; 

                if (CAS.Flags.Contains(SoG.FlagCodex.FlagID.GhostShipF0_SkipArrivalCutscene))
                {
                    // Skip layout: Bag is sent to the world origin and the others get the docked
                    // animations. OnInstruction 3 applies the same changes after a cutscene jump.
                    xBag.xTransform.SetBoth(Vector2.Zero);
                    xFred.xRenderComponent.SwitchAnimation(225);
                    xTeddy.xRenderComponent.SwitchAnimation(225);
                    xVilya.xRenderComponent.SwitchAnimation(239);
                }
            }
            else
            {
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(1128, 552, 108, 51));
            }
            


            // The overlay is registered only when not skipped. iState -1 makes Update start the
            // fade on frame 2.
            if (!CAS.Flags.Contains(FlagCodex.FlagID.GhostShipF0_SkipArrivalCutscene))
            {
                iState = -1;
                rcBlackness.xCamera = new Camera();
                rcBlackness.fAlpha = 1f;
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcBlackness);
            }
            

            // The smoke overlay is registered in every case, even when the whole scene setup was
            // skipped.
            delRenderAbove = new DelegateRenderComponent(RenderAbove);
            Program.game.xRenderMaster.RegisterAboveSorted(delRenderAbove);
        }

        /// <summary>
        /// Ends the caller's sprite batch and draws three passes: a 2% black wash, then the
        /// "distortiontest" texture twice through the ColoredSmoke effect with different progress
        /// cycles and opacities. It then reopens an immediate, point-clamp batch, so the caller
        /// still has an open batch to end. Example at in-game frame 1350: 1350 % 900 = 450, so the
        /// first pass has progress 0.5; 1350 % 600 = 150, so the second has 0.25.
        /// </summary>
        public void RenderAbove(SpriteBatch spriteBatch)
        {
            // Begin cannot take new states or an effect while a batch is open, so the current
            // batch must end first.
            spriteBatch.End();
            Texture2D texColors = CAS.RegionContent.Load<Texture2D>(@"notex");

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
            spriteBatch.Draw(Program.game.Content.Load<Texture2D>("notex"), new Vector2(0,0), new Rectangle(0,0,640,360),Color.Black * 0.02f, 0f,Vector2.Zero,1f,SpriteEffects.None,0f);
            spriteBatch.End();


            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointWrap, null, null, Program.game.dsxEffects["ColoredSmoke"].xEffect);
            
            // In Immediate mode the batch applies its own states at Begin. Slot 1 is bound after
            // that, so the effect can sample texColors during these draws.
            Program.game.GraphicsDevice.Textures[1] = texColors;
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointWrap;

            float fMod1 = 900f;
            float fMod2 = 600f;
            // The integer modulo keeps progress in [0, 1) and wraps every 900 frames. The second
            // pass below wraps every 600 frames, so the two layers drift apart.
            float fProgress = ((int)Program.game.xStateMaster.iInGameFrameUpdates % (int)fMod1) / fMod1; //0f -> 1f
            Program.game.dsxEffects["ColoredSmoke"].xEffect.Parameters["progress"].SetValue(fProgress);
            
            // Horizontal scale 640/512 = 1.25 widens the texture to screen width.
            spriteBatch.Draw(Program.game.Content.Load<Texture2D>("distortiontest"), new Vector2(0, 0), null, Color.White*0.2f, 0f, Vector2.Zero, new Vector2(640f/512f, 0.703f), SpriteEffects.None, 0f);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointWrap, null, null, Program.game.dsxEffects["ColoredSmoke"].xEffect);
            
            Program.game.GraphicsDevice.Textures[1] = texColors;
            Program.game.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

            fProgress = ((int)Program.game.xStateMaster.iInGameFrameUpdates % (int)fMod2) / fMod2; //0f -> 1f
            Program.game.dsxEffects["ColoredSmoke"].xEffect.Parameters["progress"].SetValue(fProgress);

            spriteBatch.Draw(Program.game.Content.Load<Texture2D>("distortiontest"), new Vector2(0, 0), null, Color.White * 0.1f, 0f, Vector2.Zero, new Vector2(640f / 512f, 0.703f), SpriteEffects.None, 0f);

            spriteBatch.End();

            // Restores an open batch in the default point-clamp state for the rest of the
            // above-sorted rendering.
            spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
        }

        /// <summary>
        /// Shifts the boat, all four NPCs and every player entity by the same vector, so their
        /// relative layout holds. Only the NPCs also get v2ServerPos copied from the new v2Pos;
        /// players and the boat keep only v2Pos.
        /// </summary>
        public void MoveAll(Vector2 v2DirSpeed)
        {
            xBag.xTransform.v2Pos += v2DirSpeed;
            xFred.xTransform.v2Pos += v2DirSpeed;
            xTeddy.xTransform.v2Pos += v2DirSpeed;
            xVilya.xTransform.v2Pos += v2DirSpeed;
            xBoat.xTransform.v2Pos += v2DirSpeed;
            foreach (PlayerView player in Program.game.dixPlayers.Values)
            {
                player.xEntity.xTransform.v2Pos += v2DirSpeed;
            }
            xBag.xTransform.v2ServerPos = xBag.xTransform.v2Pos;
            xTeddy.xTransform.v2ServerPos = xTeddy.xTransform.v2Pos;
            xFred.xTransform.v2ServerPos = xFred.xTransform.v2Pos;
            xVilya.xTransform.v2ServerPos = xVilya.xTransform.v2Pos;
        }

        /// <summary>
        /// The counter is incremented before anything else, then waves are spawned, then the state
        /// branch runs. After that, jewel physics runs in any state, unless state 10 returned
        /// early.
        /// </summary>
        public override void Update()
        {
            iCounter++;

            // Small waves appear every 40 frames (iCounter 15, 55, 95, …) and big ones every 180
            // frames (24, 204, …), at random points inside X 902 to 1600, Y 563 to 703. A random
            // time warp of 0.9 to 1.1 keeps their animations out of step.
            if (iCounter % 40 == 15)
            {
                _Effect_MovingAnimated xWaveA = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(new Rectangle(902, 563, 698, 140), CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._Unique_Desert_WaveSmall, new Vector2(0, 0), 100));
                xWaveA.xRenderComponent.fVirtualHeight = -100f;
                xWaveA.xRenderComponent.fAlpha = 0.75f;
                ((AnimatedRenderComponent)xWaveA.xRenderComponent).fAnimationTimeWarp = 0.9f + 0.2f*(float)(CAS.RandomInVisual.NextDouble());
            }
            if (iCounter % 180 == 24)
            {
                _Effect_MovingAnimated xWaveA = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(new Rectangle(902, 563, 698, 140), CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects._Unique_Desert_WaveBig, new Vector2(0, 0), 100));
                xWaveA.xRenderComponent.fVirtualHeight = -100f;
                xWaveA.xRenderComponent.fAlpha = 0.75f;
                ((AnimatedRenderComponent)xWaveA.xRenderComponent).fAnimationTimeWarp = 0.9f + 0.2f * (float)(CAS.RandomInVisual.NextDouble());
            }

            // iCounter equals 2 only once before instruction 0 resets it, so the 60-frame fade
            // from alpha 1 to 0 is queued a single time.
            if (iState == -1 && iCounter == 2)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rcBlackness, 60, 1f, 0f), true);
            }

            if (iState == 1)
            {
                // Full-speed glide at 1 px per frame. From X 1591 it takes about 354 frames to
                // pass the 1238 threshold below.
                MoveAll(new Vector2(-1f, 0f));
                // Rings spawn three times per 60 frames (phases 0, 22 and 44) while gliding, and
                // drift right at 0.5 px per frame against the boat's leftward motion.
                if (iCounter % 60 == 0 || iCounter % 60 == 44)
                {
                    Animation aniRing1 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone018_GhostShip/Intro/WaterRingA"), new Vector2(20, 15), 6, 11, 39, 30,0,0,11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    // Random.Next(30) returns 0 to 29, so rings appear 62 px right of the boat and
                    // 11 to 40 px below its position.
                    _Effect_MovingAnimated xRingEffect1 = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xBoat.xTransform.v2Pos + new Vector2(62f, 11 + CAS.RandomInVisual.Next(30)), aniRing1, new Vector2(0.5f, 0f), 200, 0, new Vector2(1f, 1f), RenderMaster.SubRenderLayer.Sorted));
                    xRingEffect1.xRenderComponent.fVirtualHeight = -100f;
                    xRingEffect1.xRenderComponent.fAlpha = 0.75f;
                }

                if (iCounter % 60 == 22)
                {
                    Animation aniRing2 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone018_GhostShip/Intro/WaterRingB"), new Vector2(20, 15), 6, 13, 49, 36,0,0,13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    _Effect_MovingAnimated xRingEffect2 = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xBoat.xTransform.v2Pos + new Vector2(62f, 11 + CAS.RandomInVisual.Next(30)), aniRing2, new Vector2(0.5f, 0f), 200, 0, new Vector2(1f, 1f), RenderMaster.SubRenderLayer.Sorted));
                    xRingEffect2.xRenderComponent.fVirtualHeight = -100f;               
                    xRingEffect2.xRenderComponent.fAlpha = 0.75f;                    
                }


                // 73 px before the docking X of 1165, the boat switches to the slowing phase.
                if (xBoat.xTransform.v2Pos.X < 1165 + 73f)
                {
                    iState = 2;
                    iCounter = 0;
                }
            }
            else if (iState == 2)
            {
                // Each frame of the slowing phase, Teddy and Fred move on to animation 210 as soon
                // as their current animation renders frame 11.
                if (xTeddy.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 11)
                {
                    xTeddy.xRenderComponent.SwitchAnimation(210);
                }
                if (xFred.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 11)
                {
                    xFred.xRenderComponent.SwitchAnimation(210);
                }


                // While slowing, only phases 0 and 22 spawn rings, and these drift at 0.2 instead
                // of 0.5.
                if (iCounter % 60 == 0)
                {
                    Animation aniRing1 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone018_GhostShip/Intro/WaterRingA"), new Vector2(20, 15), 6, 11, 39, 30,0,0,11, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    _Effect_MovingAnimated xRingEffect1 = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xBoat.xTransform.v2Pos + new Vector2(62f, 11 + CAS.RandomInVisual.Next(30)), aniRing1, new Vector2(0.2f, 0f), 200, 0, new Vector2(1f, 1f), RenderMaster.SubRenderLayer.Sorted));
                    xRingEffect1.xRenderComponent.fVirtualHeight = -100f;
                    xRingEffect1.xRenderComponent.fAlpha = 0.75f;
                }

                if (iCounter % 60 == 22)
                {
                    Animation aniRing2 = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Bkg/Zone018_GhostShip/Intro/WaterRingB"), new Vector2(20, 15), 6, 13, 49, 36,0,0,13, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    _Effect_MovingAnimated xRingEffect2 = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xBoat.xTransform.v2Pos + new Vector2(62f, 11 + CAS.RandomInVisual.Next(30)), aniRing2, new Vector2(0.2f, 0f), 200, 0, new Vector2(1f, 1f), RenderMaster.SubRenderLayer.Sorted));
                    xRingEffect2.xRenderComponent.fVirtualHeight = -100f;
                    xRingEffect2.xRenderComponent.fAlpha = 0.75f;
                }



                // Speed falls linearly from 1 to a floor of 0.25 px per frame. At iCounter 60 it
                // is 0.5, and from iCounter 90 on it stays at 0.25. The first 90 frames cover
                // about 56 of the 73 px; the rest runs at the floor speed.
                float fSpd = 1f - iCounter / 120f;
                if (fSpd < 0.25f)
                {
                    fSpd = 0.25f;
                }
                MoveAll(new Vector2(-fSpd,0));
                if (xBoat.xTransform.v2Pos.X < 1165f)
                {
                    // State 4 has no branch, so the boat and NPCs stop here until another
                    // instruction arrives.
                    iState = 4;
                    iCounter = 0;
                }
            }
            else if (iState == 10)
            {
                // The gull crosses right at 3.3 px per frame, rising 0.1 px per frame.
                xGull.xTransform.v2Pos.X += 3.3f;
                xGull.xTransform.v2Pos.Y -= 0.1f;

                // Returning here also skips the jewel physics at the end of Update for this frame.
                if (xJewel == null)
                {
                    return;
                }

                // The hit sound is timed by frame count, not by the contact test below.
                if (iCounter == 68)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("SeagullHit");
                }

                // Contact is tested against the jewel's transform X, which stays fixed because the
                // jewel moves only through its render offset. The hit adds 0.17 to the jewel's X
                // momentum, sets the reaction animations and moves on to state 11.
                if (xGull.xTransform.v2Pos.X >= xJewel.xTransform.v2Pos.X + 3f)
                {
                    v2JewelMomentum.X += 0.17f;

                    SortedAnimated xShockEmote = Program.game._EffectMaster_AddEffect(new SortedAnimated(xVilya.xTransform.v2Pos + new Vector2(0, -37f), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Upset, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // The struck jewel spins at double animation speed.
                    xJewel.xRenderComponent.AsAnimated().fAnimationTimeWarp = 2f;
                    xVilya.xRenderComponent.SwitchAnimation(230);
                    xFred.xRenderComponent.SwitchAnimation(221);
                    xTeddy.xRenderComponent.SwitchAnimation(221);

                    iState = 11;
                    iCounter = 0;

                    //Poof!
                    for (int i = 0; i < 4; i++)
                    {
                        // Four iterations of three spawns give 12 particles: 4 stars and 8
                        // feathers. They move their render offset, which starts at the gull's
                        // offset, so they burst from where the gull is drawn.
                        _Effect_MovingAnimated xSmallPoof = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xGull.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA_Star, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                        xSmallPoof.bMoveOffsetNotPosition = true;
                        xSmallPoof.xRenderComponent.v2OffsetRenderPos = xGull.xRenderComponent.v2OffsetRenderPos;
                        xSmallPoof.xRenderComponent.fVirtualHeight = 30f;

                        xSmallPoof = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xGull.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_WhiteFeatherParticle, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                        xSmallPoof.bMoveOffsetNotPosition = true;
                        xSmallPoof.xRenderComponent.v2OffsetRenderPos = xGull.xRenderComponent.v2OffsetRenderPos;
                        xSmallPoof.xRenderComponent.fVirtualHeight = 30f;

                        xSmallPoof = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xGull.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_WhiteFeatherParticle, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                        xSmallPoof.bMoveOffsetNotPosition = true;
                        xSmallPoof.xRenderComponent.v2OffsetRenderPos = xGull.xRenderComponent.v2OffsetRenderPos;
                        xSmallPoof.xRenderComponent.fVirtualHeight = 30f;
                    
                    }

                    // Animation 2 is the hit sheet built in OnInstruction 1. Its instructions jump
                    // back to frame 4 when frame 6 is reached (configured with 4 repeats) and
                    // queue animation 1 at the end.
                    xGull.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
            }
            else if (iState == 11)
            {
                if (iCounter == 12)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("VilyaDropJewel");
                }


                // The gull's leftward step is 3.5 - iCounter/15, limited at -0.5. At iCounter 15
                // it moves 2.5 px left; at about 52.5 the step crosses zero; from 60 on it drifts
                // 0.5 px right.
                xGull.xTransform.v2Pos.X -= Math.Max(3.5f - iCounter / 15f, -0.5f);
                // For the first 40 frames the gull drops 0.5 px per frame, 20 px in total.
                if (iCounter < 40)
                {
                    xGull.xTransform.v2Pos.Y += 0.5f;
                }
                // Since the counter starts at 1 here, feathers are shed at iCounter 15, 30 and 60.
                if (iCounter % 30 == 0 || iCounter == 15)
                {
                    _Effect_MovingAnimated xSmallPoof = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xGull.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_WhiteFeatherParticle, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f, 20, 4, 0.97f, RenderMaster.SubRenderLayer.AboveSorted));
                    xSmallPoof.bMoveOffsetNotPosition = true;
                    xSmallPoof.xRenderComponent.v2OffsetRenderPos = xGull.xRenderComponent.v2OffsetRenderPos;
                    xSmallPoof.xRenderComponent.fVirtualHeight = 30f;
                }

                // At iCounter 70 the gull switches to the mirrored flight animation, is raised in
                // draw height, and state 12 sends it away.
                if (iCounter == 70)
                {
                    xGull.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    iState = 12;
                    iCounter = 0;

                    xGull.xRenderComponent.fVirtualHeight = 200f;
                }
            }
            else if (iState == 12)
            {
                // State 12 keeps the gull moving up-left at (−3, −2) px per frame until another
                // instruction changes iState.
                xGull.xTransform.v2Pos.X -= 3f;
                xGull.xTransform.v2Pos.Y -= 2f;
            }
            else if (iState == 15)
            {
                // 130 frames after the jewel sinks, a dots emote appears over Vilya.
                if (iCounter == 130)
                {
                    xShakingDots = Program.game._EffectMaster_AddEffect(new SortedAnimated(xVilya.xTransform.v2Pos + new Vector2(2, -20f), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Dots, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xShakingDots.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.9f;
                }
                if (xShakingDots != null)
                {
                    // Random.Next(2) is 0 or 1, so each frame the dots jitter by −1 or 0 px on
                    // each axis.
                    xShakingDots.xRenderComponent.v2OffsetRenderPos = new Vector2(-1 + CAS.RandomInVisual.Next(2), -1 + CAS.RandomInVisual.Next(2));
                }
            }





            // Jewel physics: damping and gravity update the momentum, the momentum moves the
            // render offset, extra gravity is added for the next frame, Vilya's catch animations
            // are updated, then the floor bounce and the sink check run.
            if (iJewelState > 0)
            {
                // Upward speed is damped by 4% per frame before gravity. From the launch momentum
                // of −5, the first frame gives −5 × 0.96 + 0.02 = −4.78.
                if (v2JewelMomentum.Y < 0f)
                {
                    v2JewelMomentum.Y *= 0.96f;
                    //Jewel goes up resisted by gravity.
                }
                v2JewelMomentum.Y += 0.02f;


                // The offset moves before the extra terms below, so those terms only affect the
                // next frame.
                xJewel.xRenderComponent.v2OffsetRenderPos += v2JewelMomentum;

                // Once the gull phase has begun, gravity doubles to 0.04 per frame. Bounces 2 and
                // 3 add another 0.05, and the final fall adds 0.025 once Y momentum is above −0.3.
                if (iState >= 10)
                {
                    v2JewelMomentum.Y += 0.02f;
                }

                if (iJewelState >= 2 && iJewelState <= 3)
                {
                    v2JewelMomentum.Y += 0.05f;
                }
                if (iJewelState == 4 && v2JewelMomentum.Y > -0.3f)
                {
                    v2JewelMomentum.Y += 0.025f;
                }

                if (iState >= 10) //Scene Part 2
                {
                    // Vilya's catch animations run 230 → 231 → 232 as the falling jewel passes −26
                    // and −20. Each switch requires the previous animation, so it happens once.
                    // The switch to 235 at −14 has no such guard and is reissued each frame the
                    // condition holds.
                    if (iJewelState == 1 && v2JewelMomentum.Y > 0)
                    {
                        if (xJewel.xRenderComponent.v2OffsetRenderPos.Y > -26f && xVilya.xRenderComponent.iActiveAnimation == 230)
                        {
                            xVilya.xRenderComponent.SwitchAnimation(231);
                        }
                    }
                    else if (iJewelState == 2 && v2JewelMomentum.Y > 0)
                    {
                        if (xJewel.xRenderComponent.v2OffsetRenderPos.Y > -20f && xVilya.xRenderComponent.iActiveAnimation == 231)
                        {
                            xVilya.xRenderComponent.SwitchAnimation(232);
                        }
                    }
                    else if (iJewelState == 3 && v2JewelMomentum.Y > 0 && xJewel.xRenderComponent.v2OffsetRenderPos.Y > -14f)
                    {
                        xVilya.xRenderComponent.SwitchAnimation(235);
                    }
                }



                // The floor sits at offset Y = 1. While fewer than three bounces have happened,
                // the jewel is clamped there and relaunched with a fixed momentum for that bounce.
                // When iJewelState reaches 4, this check stops applying and the jewel falls
                // through.
                if (xJewel.xRenderComponent.v2OffsetRenderPos.Y > 1f && iJewelState < 4)
                {
                    xJewel.xRenderComponent.v2OffsetRenderPos.Y = 1f;
                    if (iJewelState == 1)
                    {
                        v2JewelMomentum = new Vector2(-0.27f, -2.3f);
                    }
                    else if (iJewelState == 2)
                    {
                        v2JewelMomentum = new Vector2(0.28f, -1.7f);
                    }
                    else if (iJewelState == 3)
                    {
                        v2JewelMomentum = new Vector2(-0.62f, -1.2f);
                    }

                    //Shatter effect
                    for (int i = 0; i < 2; i++)
                    {
                        // Two faint, smaller star particles start at the jewel's current render
                        // offset, 3 px above its transform, each time it bounces.
                        _Effect_MovingAnimated xSmallPoof = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xJewel.xTransform.v2Pos + new Vector2(0f, -3f), SortedAnimated.SortedAnimatedEffects.Particle_PhaseGlitterA_Star, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 1.5f, 20, 4, 0.94f, RenderMaster.SubRenderLayer.AboveSorted));
                        xSmallPoof.bMoveOffsetNotPosition = true;
                        xSmallPoof.xRenderComponent.v2OffsetRenderPos = xJewel.xRenderComponent.v2OffsetRenderPos;
                        xSmallPoof.xRenderComponent.fVirtualHeight = 30f;
                        xSmallPoof.xRenderComponent.fAlpha = 0.7f;
                        xSmallPoof.xRenderComponent.fScale = 0.7f;
                    }

                    iJewelState++;
                }
                // Once the jewel's offset passes 50 px below its spawn point, it is removed. A
                // splash appears at its drawn position (transform plus offset), iJewelState 0
                // stops this block, and state 15 begins. This check cannot fire in the same frame
                // as a floor clamp, because a clamp sets Y to 1.
                if (xJewel.xRenderComponent.v2OffsetRenderPos.Y > 50f)
                {
                    iState = 15;
                    iCounter = 0;
                    iJewelState = 0;
                    xJewel.bToBeDestroyed = true;
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xJewel.xTransform.v2Pos + xJewel.xRenderComponent.v2OffsetRenderPos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_QuestMasterSplash, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xFred.xRenderComponent.SwitchAnimation(222);
                    xTeddy.xRenderComponent.SwitchAnimation(222);

                    //Allow interaction
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
        }

        /// <summary>
        /// Instruction IDs: 0 starts the glide, 1 launches the gull, 2 throws the jewel, 3 jumps to
        /// the docked layout, and 4 sends a decorative gull from one point to another. Only 4 reads
        /// afParams.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                iState = 1;
                iCounter = 0;

                xTeddy.xRenderComponent.fPassedTicks = 8;
                xFred.xRenderComponent.fPassedTicks = 8;
            }
            else if (byInstructionID == 1)
            {

                // Animation 1 reuses the flight sheet mirrored. Animation 2 is the hit sheet,
                // whose end instruction plays animation 1.
                Dictionary<ushort, Animation> sheetAnimations = new Dictionary<ushort, Animation>();
                sheetAnimations[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Port Town/Seagull/Fly/Right"), new Vector2(19, 24), 4, 6, 38, 27, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                sheetAnimations[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Port Town/Seagull/Fly/Right"), new Vector2(19, 24), 4, 6, 38, 27, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                sheetAnimations[1].enSpriteEffect = SpriteEffects.FlipHorizontally;
                
                sheetAnimations[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Port Town/Seagull/Hit/Right"), new Vector2(19, 24), 4, 9, 38, 27, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.RestartIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerYTimesAtFrameX, new float[]{6f, 4f}), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[]{4f}))
                , new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, new float[0]), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, new float[]{1f})));
                

                // The gull starts at (844, 500) with flight animation 0, and bDestroyAtEnd is
                // cleared. Setting iState to 10 starts its flight in Update.
                xGull = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(844, 500f), 0, sheetAnimations));
                xGull.bDestroyAtEnd = false;
                iState = 10;
                iCounter = 0;
            }
            else if (byInstructionID == 2)
            {
                Dictionary<ushort, Animation> sheetAnimaitons = new Dictionary<ushort, Animation>();
                sheetAnimaitons[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Vilya/BoatScene/Jewel"), new Vector2(6,22), 4, 6, 16, 20, 0, 0, 6, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.IgnoreIfPlaying, true, true);
                
                // The jewel starts 12 px left of and 22 px above Vilya, with an upward momentum of
                // 5 px per frame. Setting iJewelState to 1 starts its physics. If this runs before
                // instruction 1, iState is below 10, so Vilya's catch animations are skipped.
                xJewel = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xVilya.xTransform.v2Pos + new Vector2(-12f, -22f), 0, sheetAnimaitons));
                xJewel.bDestroyAtEnd = false;
                xJewel.xRenderComponent.fVirtualHeight = 100f;
                v2JewelMomentum = new Vector2(0, -5);
                iJewelState = 1;
            }
            else if (byInstructionID == 3)
            {
                if (Program.game.xHUD.iZoneTitleCounter >= 10000)
                {
                    Program.game.xHUD.iZoneTitleCounter = 0;
                }


                // Same docking position as the skip path in OnAdd and the end of the glide.
                Vector2 v2SceneBase = new Vector2(1165f, 552f);


                // Moving everything by the boat's distance to the dock keeps the layout intact.
                // For example, a boat at X 1300 gives a delta of (−135, 0) for every actor.
                MoveAll(v2SceneBase - xBoat.xTransform.v2Pos);
                xBag.xTransform.SetBoth(Vector2.Zero);

                xFred.xRenderComponent.SwitchAnimation(225);
                xTeddy.xRenderComponent.SwitchAnimation(225);
                xVilya.xRenderComponent.SwitchAnimation(239);
            }
            else if (byInstructionID == 4)
            {
                // At least four values are required: start X, start Y, end X, end Y. Fewer would
                // make these index accesses throw.
                Vector2 v2Start = new Vector2(afParams[0], afParams[1]);
                Vector2 v2End = new Vector2(afParams[2], afParams[3]);

                Animation aniSeagull = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Port Town/Seagull/Fly/Right"),  new Vector2(19,24), 4, 6, 38, 27, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                // Starts to the right of X 1200 get the mirrored sprite.
                if (v2Start.X > 1200f)
                {
                    aniSeagull.enSpriteEffect = SpriteEffects.FlipHorizontally;
                }

                _Effect_MovingAnimated xGullFly = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Start, aniSeagull, v2End, 1000, 0, new Vector2(1f, 1f), RenderMaster.SubRenderLayer.AboveSorted));
                xGullFly.bDestroyAtEnd = false;
            }
        }
    }
}
