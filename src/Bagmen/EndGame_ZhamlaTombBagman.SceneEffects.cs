/*
 * Drives the visual set pieces of an end-game tomb cutscene through fields it shares with the rest
 * of this partial class. It spawns flying particles and spikes out of a broken window, freezes and
 * resumes the scene's time, pans a picture-in-picture view, and brings Elmevo in and out with
 * shakes and particle bursts. It also lifts chosen render components above the scene when the back
 * wall is destroyed and records sky changes for a timed transition. StartTimeFreeze and
 * FinishTimeFreeze are a pair: the second sets back each flag the first changed and also clears
 * the whole forced-update list.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Watchers;

namespace Bagmen
{
    public partial class EndGame_ZhamlaTombBagman : Bagman
    {
        private void BlowOutWindow( SortedAnimated xWindow )
        {
            // Five zones in window-local pixels, stacked down the window; every point picked
            // inside one is added to the window's position.
            List<Rectangle> arBlowZone = new List<Rectangle>();
            arBlowZone.Add( new Rectangle( 6,7,6,7 ) );
            arBlowZone.Add( new Rectangle( 3,14,12,17 ) );
            arBlowZone.Add( new Rectangle( 3,31,12,17 ) );
            arBlowZone.Add( new Rectangle( 3,48,12,17 ) );
            arBlowZone.Add( new Rectangle( 3,65,12,14 ) );

            // This counter runs across all zones, so it picks the spike colour; with three spikes
            // per zone, each zone gets Green, Red and Purple in that order, for 15 spikes in
            // total.
            int i = 0;
            foreach ( Rectangle arBlowZones in arBlowZone )
            {
                // Windspike Particles
                for ( int j = 0; j < 1; j++ )
                {
                    SortedAnimated.SortedAnimatedEffects iWhichParticle = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleBig;
                    // Adds 0 to 8 to the base effect, so one of nine consecutive effects starting
                    // at the big summer orb particle is used.
                    iWhichParticle += CAS.RandomInVisual.Next( 3 * 3 );
                    Vector2 v2Pos = xWindow.xTransform.v2Pos + Utility.RandomizePositionInsideRectangle(arBlowZones,CAS.RandomInVisual);
                    // Drift is measured from a point 9 pixels right of the window's origin and
                    // scaled down; a particle at origin x + 15 drifts 6 × 0.32 = 1.92 sideways,
                    // and falls at a speed between 4 and 13.
                    float fHorizontalMovement = v2Pos.X - ( xWindow.xTransform.v2Pos.X + 9f );
                    fHorizontalMovement = fHorizontalMovement * 0.32f;
                    Program.game._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2Pos, iWhichParticle, new Vector2( fHorizontalMovement, 4 + 9f * (float)CAS.RandomInVisual.NextDouble() ), 120, 0, 0.96f, RenderMaster.SubRenderLayer.AboveSorted ) );
                }

                // Windspike Trail
                for ( int j = 0; j < 3; j++ )
                {
                    int iAnimIndex = i % 3;
                    i++;
                    string sWhatColor = "";

                    if ( iAnimIndex == 0 )
                    {
                        sWhatColor = "Green";
                    }
                    else if ( iAnimIndex == 1 )
                    {
                        sWhatColor = "Red";
                    }
                    else
                    {
                        sWhatColor = "Purple";
                    }
                    Dictionary<ushort,Animation> xWindSpikes = new Dictionary<ushort,Animation>();
                    // All three animations share one colour sheet; the looping one differs only
                    // for the first spike of each zone, which gets 1 instead of 4 in that
                    // argument.
                    xWindSpikes.Add(10, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/WindowBreak/" + sWhatColor),new Vector2(10,5),4,(j==0 ? 1 : 4),19,10,0,0,19,Animation.LoopSettings.Looping,Animation.CancelOptions.IgnoreIfPlaying,true,true ));
                    // The clamped animation jumps to frame 5, then at frame 8 holds for 80 to 139
                    // ticks, fades by 0.01 alpha per step and holds again for 60.
                    xWindSpikes.Add(11, new Animation(11, 2, CAS.RegionContent.Load<Texture2D>( "Bkg/Zone019_Endgame/Tower/Zhamla/WindowBreak/" + sWhatColor ), new Vector2( 10, 5 ), 4, 8, 19, 10, 0, 0, 19, Animation.LoopSettings.Clamp,
                        Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction( new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtStart, new float[0] ),
                            new AnimInsEvent( AnimInsEvent.EventType.GoToFrame, new float[1] { 5 } ) ),
                        new AnimationInstruction( new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, new float[1] { 8 } ),
                            new AnimInsEvent( AnimInsEvent.EventType.FreezeFrame, new float[1] { 80 + CAS.RandomInVisual.Next( 60 ) } ) ),
                        new AnimationInstruction( new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, new float[1] { 8 } ),
                            new AnimInsEvent( AnimInsEvent.EventType.AdjustAlpha, new float[1] { -0.01f } ) ),
                        new AnimationInstruction( new AnimInsCriteria( AnimInsCriteria.Criteria.TriggerAtFrameX, new float[1] { 8 } ),
                            new AnimInsEvent( AnimInsEvent.EventType.FreezeFrame, new float[1] { 60 } ) )
                        
                    ) );

                    xWindSpikes.Add(21, new Animation(21, 2, CAS.RegionContent.Load<Texture2D>("Bkg/Zone019_Endgame/Tower/Zhamla/WindowBreak/" + sWhatColor),new Vector2(10,5),4,10,19,10,0,0,19,Animation.LoopSettings.Clamp,Animation.CancelOptions.IgnoreIfPlaying,true,true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart,new float[0]),
                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame,new float[1]{5}))
                            ) );
                    
                    Vector2 v2Temp = xWindow.xTransform.v2Pos +
                        Utility.RandomizePositionInsideRectangle( arBlowZones, CAS.RandomInVisual );
                    // The spike is moved down to y = 270 and keeps the height it rose from; a zone
                    // point at y = 200 gives 70 here.
                    float fVerticalDirection = 270f - v2Temp.Y;
                    v2Temp.Y = 270f;
                    float fHorizontalMovement = v2Temp.X - ( xWindow.xTransform.v2Pos.X + 9f );
                    fHorizontalMovement = fHorizontalMovement * 0.4f;
                    // Speed is 16 to 31, and the arc's end is this speed times 1.3 to 4.8 along a
                    // normalised vector that points down at 15 to 20 and sideways by the scaled
                    // drift.
                    int iSpeed = 16 + CAS.RandomInVisual.Next( 16 );
                    // The spike starts on looping animation 10; the 11 passed to the watcher below
                    // is the key of the clamped, fading animation in the same dictionary.
                    SortedAnimated xWindSpike = SortedAnimated.CreateChameleon(v2Temp, 10, xWindSpikes);
                    // Each spike animates at 0.8 to 1.2 times normal speed, so the spikes do not
                    // move in step.
                    xWindSpike.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + 0.4f * (float)CAS.RandomInVisual.NextDouble();
                    Program.game._EffectMaster_AddEffect( xWindSpike );
                    WhateverFlyingInArcWatcher xTrail = new WhateverFlyingInArcWatcher( xWindSpike, v2Temp, v2Temp + 
                        Utility.Normalize( new Vector2(fHorizontalMovement, 15 + 5f * (float)CAS.RandomInVisual.NextDouble() ) ) * iSpeed * 
                        (float)( CAS.RandomInVisual.NextDouble() * 3.5 + 1.3f ), fVerticalDirection, iSpeed, 11, 0.32f,
                        fVerticalDirection - 1f );
                    Program.game._EntityMaster_AddWatcher( xTrail, true );

                }
            }
        }

        public void StartTimeFreeze()
        {
            // Time warp 0 stops every animated component in the sorted list.
            foreach ( RenderComponent xRenderComponent in Program.game.xRenderMaster.lxSortedRenderComponents )
            {
                if ( xRenderComponent is AnimatedRenderComponent )
                {
                    ( (AnimatedRenderComponent)xRenderComponent ).fAnimationTimeWarp = 0f;
                }
            }

            foreach ( ISpellInstance inst in Program.game.xEntityMaster.dixActiveSpellInstances.Values )
            {
                if ( inst is _Spells_CloudInstance )
                {
                    ( inst as _Spells_CloudInstance ).bDisabled = true;
                }
            }

            // These clouds are stopped and made immortal, so they stay on screen for the whole
            // freeze.
            foreach ( _Effect_MovingAnimated move in lxDadClouds )
            {
                move.v2TravelDirSpeedFactor = Vector2.Zero;
                move.MakeImmortal();
            }

            // Regular updates are halted below, so only entities in this list keep running: this
            // bagman, plus Elmevo in the good ending.
            Program.game.xEntityMaster.lxForcedUpdateList.Add( this );
            if ( bGoodEnding ) Program.game.xEntityMaster.lxForcedUpdateList.Add( xElmevo );
            
            Program.game.xEntityMaster.bHaltRegularUpdates = true;
        }

        public void FinishTimeFreeze()
        {
            // Drift factors go to Vector2.One and warps to 1 whatever values they held before the
            // freeze.
            foreach ( _Effect_MovingAnimated move in lxDadClouds )
            {
                move.v2TravelDirSpeedFactor = Vector2.One;
            }

            rcWhiteScreen.fAlpha = 0f;
            CAS.SoundSystem.AdjustMusicForOutdoors();
            foreach ( RenderComponent xRenderComponent in Program.game.xRenderMaster.lxSortedRenderComponents )
            {
                if ( xRenderComponent is AnimatedRenderComponent )
                {
                    ( xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1f;
                }
            }


            foreach ( ISpellInstance inst in Program.game.xEntityMaster.dixActiveSpellInstances.Values )
            {
                if ( inst is _Spells_CloudInstance )
                {
                    ( inst as _Spells_CloudInstance ).bDisabled = false;
                }
            }

            // The whole forced-update list is emptied, not just the two entries StartTimeFreeze
            // added.
            Program.game.xEntityMaster.lxForcedUpdateList.Clear();
            Program.game.xEntityMaster.bHaltRegularUpdates = false;
            
            Program.game.xRenderMaster.fDesaturatePostProcess = 1f;
        }

        public void MovePictureInPictureCamera( Vector2 v2Delta )
        {
            // The background offset and the three characters move in opposite directions; a delta
            // of (2,0) raises the offset by 2 and moves each character 2 pixels left.
            v2PIPBkgOffset += v2Delta;

            xMarino.xTransform.v2Pos -= v2Delta;

            xChildBoy.xTransform.v2Pos -= v2Delta;
            xChildGirl.xTransform.v2Pos -= v2Delta;
        }

        /// <summary>
        /// Resets the rift state and counter and starts the HQ window state machine at 1. Its
        /// renderer is unregistered before being registered on the absolute GUI layer, which moves
        /// it from wherever it was drawn before.
        /// </summary>
        private void OpenWindow()
        {
            iRiftState = 0;
            iRiftCounter = 0;
            iHQWindowState = 1;
            iHQWindowCounter = 0;

            delRCHQWindow.Unregister();
            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent( delRCHQWindow, false );
        }

        public void PoofElmevo()
        {
            int i;
            FadeAwayInPixelExplosion xElmevoFade;

            int iOffset = -12;

            float fParticleSpeed = 5.5f;
            float fParticleSpeedFalloff = 0.94f;

            // The fade explodes Elmevo's render component into pixels. With iOffset at -12,
            // particles start at 5.5 and slow by 0.94 each step.
            xElmevoFade = new FadeAwayInPixelExplosion(xElmevo.xRenderComponent, iOffset, fParticleSpeed, fParticleSpeedFalloff, 5, 15, false );
            xElmevoFade.bUseLegacy = true;
            xElmevoFade.iSpecialVersion = 1;
            CAS.Camera.SetShake( 36 );
            // These are the same seven consecutive effects used when Elmevo appears, so vanishing
            // mirrors the arrival.
            for ( i = 0; i < 7; i++ ) xElmevoFade.lenEffects.Add((SortedAnimated.SortedAnimatedEffects)(15189 + i));
            Program.game._EffectMaster_CreateParticleExplosion( xElmevo.xTransform.v2Pos + new Vector2(0,-36), xElmevoFade.lenEffects, 34, 0f, 0f, 1f, 2.6f, 0.95f, 120, 8, RenderMaster.SubRenderLayer.Unregistered );
            xElmevoFade.fOverrideAppearChance = 0.25f;
            xElmevoFade.iFadeOutAt = 120;
            // An active animation id of 1000 or more lowers the chance from 0.25 to 0.08.
            if ( xElmevo.xRenderComponent.iActiveAnimation >= 1000 ) xElmevoFade.fOverrideAppearChance = 0.08f;
            Program.game._EntityMaster_AddWatcher( xElmevoFade, true );
            // Elmevo is moved to x = -100, out of view, instead of being removed.
            xElmevo.xTransform.v2Pos = new Vector2( -100, 0f );
            delRCElmevoDistort.Unregister();
            // This clears the queue that SpawnElmevoAfterZhamlaDeath added the distort to, along
            // with anything else in it.
            Program.game.xRenderMaster.lxPostPlayfieldRenderQueue.Clear();
        }

        /// <summary>
        /// Sets Elmevo's beam, luminosity and glow states, moves his render component to the
        /// absolute GUI layer, shakes the camera and bursts the seven effects 36 pixels above his
        /// position.
        /// </summary>
        public void SpawnElmevoAfterZhamlaDeath()
        {
            iElmevoRotatingBeams = 1;
            iElmevoLuminosityState = 3;
            iElmevoGlowSizeIncrease = 1;
            xElmevo.xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent( xElmevo.xRenderComponent, false );
            // The distort goes into both the post-playfield queue and the GUI layer. PoofElmevo
            // undoes the queue entry by clearing it.
            Program.game.xRenderMaster.lxPostPlayfieldRenderQueue.Add( delRCElmevoDistort );
            Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent( delRCElmevoDistort, true );
            CAS.Camera.SetShake( 36 );

            List<SortedAnimated.SortedAnimatedEffects> lx = new List<SortedAnimated.SortedAnimatedEffects>();
            for ( int i = 0; i < 7; i++ ) lx.Add( (SortedAnimated.SortedAnimatedEffects)(15189 + i) );

            Program.game._EffectMaster_CreateParticleExplosion( xElmevo.xTransform.v2Pos + new Vector2( 0, -36 ), lx, 34, 0f, 0f, 1f, 2.6f, 0.95f, 120, 8, RenderMaster.SubRenderLayer.Unregistered );
        }

        public void DestroyBackWall()
        {
            // A white 640 by 360 overlay gets its own new Camera instead of the scene's camera.
            rcRecZhamlaTransitionOverlay = new RectangleRenderComponent(new Rectangle(0,0,640,360),Color.White);
            rcRecZhamlaTransitionOverlay.xCamera = new Camera();
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcRecZhamlaTransitionOverlay);
            // The slash, adult Zhamla and each player are unregistered where needed and
            // re-registered above everything, so they draw over the white overlay.
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcZhamlaDestructionSlash);
            Enemy xZhamlaAdult = (Enemy)CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult);
            xZhamlaAdult.xRenderComponent.Unregister();
            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xZhamlaAdult.xRenderComponent);
            CleanUpAfterSceneShift();
            foreach ( PlayerView xView in Program.game.dixPlayers.Values )
            {
                xView.xEntity.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xView.xEntity.xRenderComponent);
            }
            // Swaps the background: the dad-battle one is removed and the Zhamla-battle one is
            // drawn below the sorted layer.
            rcBkgDadBattle.Unregister();
            Program.game.xRenderMaster.RegisterBelowSorted(rcBkgZhamlaBattle);


        }

        public void ChangeSkyType( int iVersion, int iChangeTime )
        {
            // The old version is always kept. A timed transition starts only when iChangeTime is
            // above 1; ChangeSkyType(2, 60) sets a target time of 60 and starts the counter at 1.
            // With 1 or less, the transition fields keep their old values.
            iPreviousSkyVersion = iSkyVersion;
            iSkyVersion = iVersion;
            if ( iChangeTime > 1 )
            {
                iSkyTransitionTargetTime = iChangeTime;
                iSkyTransitionCounter = 1;
            }
        }
    }
}
