/*
 * Runs a timed maracas dance. A player's interaction, whether local or arriving as a network
 * instruction, holds that player in place, and Update then drives a per-frame state machine
 * through an intro, a beat-synced dance and a finale that plays a flashing overlay effect on the
 * player. PrepareMaracasDance turns a fixed table of beat times and directions into
 * dixMaracasInstructions, a map from dance step to animation and playback speed. Update replays
 * that map against a stopwatch started with the song, so one step stays at 1/60 second of wall
 * time. OnInstruction sets iMaracasState to 1 to start everything, and step 302 of the finale
 * restores the player, the maracas NPC and the area music.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using System.Diagnostics;
using SoG;
using CustomExtensions;

namespace Bagmen
{
    public class MaracasSkillTalentTransmuteBagman : Bagman
    {
        /// <summary>
        /// One scheduled dance move: the animation to switch the maracas NPC to and the speed
        /// multiplier passed to SwitchAnimation, so a move can be shortened to land on its beat.
        /// </summary>
        public class MaracasAction
        {
            public ushort iAnimation;
            public float fSpeedMod;

            public MaracasAction(ushort iAnimation, float fSpeedMod)
            {
                this.iAnimation = iAnimation;
                this.fSpeedMod = fSpeedMod;
            }
        }

        /// <summary>
        /// Player number of the dancer whose view is held by the watcher, gets the burst effect and
        /// has its collider weight changed; set in OnInstruction case 0.
        /// </summary>
        public byte byPlayerIDOfDance;

        public NPC xMaracas;
        /// <summary>
        /// -1 waits for the shop menu to close before returning to 0 (idle), and 1 runs the intro
        /// and the dance; case 0 of OnInstruction sets 1 and step 302 sets 0.
        /// </summary>
        public int iMaracasState = 0;
        public int iMaracasCounter = 0;
        /// <summary>
        /// 0 waits for the song cue, 1 replays dixMaracasInstructions, and 2 runs the finale;
        /// iDanceCounter counts steps within the current state.
        /// </summary>
        public int iDanceState = 0;
        public int iDanceCounter = 0;
        /// <summary>
        /// Latest beat time in the pattern; the dance state ends 12 steps after it.
        /// </summary>
        public int iLastDanceMoveAt;
        /// <summary>
        /// 0 means the overlay flashing on the dancer is off, and any positive value means it is
        /// running and counts its frames.
        /// </summary>
        public int iBlastEffectCounter;

        /// <summary>
        /// Measures wall time from the moment the song starts, so the dance can stall or catch up
        /// when frames run slow or fast.
        /// </summary>
        Stopwatch xMaracasStopWatch = new Stopwatch();
        double dSumDeltaTimeDuringMaracas = 0;
        /// <summary>
        /// Set once the stopwatch has been read in a top-level Update, so nested catch-up calls
        /// reuse that reading and do not stall.
        /// </summary>
        bool bDeltaSumLock = false;

        public SoundSystem.CueWrapper cueMaracasSong;

        /// <summary>
        /// Passed to the watcher that holds the dancer, as the spot the player is moved to.
        /// </summary>
        public Vector2 v2PlayerRunToSpot;

        SortedAnimated xPlayerEffect;

        /// <summary>
        /// Kept so step 302 of the finale can destroy it and free the dancer.
        /// </summary>
        Watchers.GetMaracasDancedOnWatcher xPlayerLockWatcher;

        /// <summary>
        /// Keyed by dance step (1/60 s); rebuilt by PrepareMaracasDance at intro step 10.
        /// </summary>
        public Dictionary<int, MaracasAction> dixMaracasInstructions = new Dictionary<int, MaracasAction>();


        /// <summary>
        /// Walks the beats in time order, tracking the previous direction. A beat in the same
        /// direction queues one shake ahead of the beat, while a change queues a transition
        /// animation ahead of the new shake. The lead time and speed shrink as the gap to the next
        /// beat shrinks, so short gaps get faster animations. Dictionary writes use the indexer, so
        /// a later move that lands on an earlier key replaces it.
        /// </summary>
        public void PrepareMaracasDance()
        {
            // Beat time in dance steps mapped to a direction 0, 1 or 2; direction 1 is treated as
            // the middle position by the lead-time rules below.
            Dictionary<int, int> dixMaracasPattern = new Dictionary<int, int>
            {
                {4, 1},
                {18, 0}, {26, 0}, {34, 0},
                {61, 1},
                {75, 2}, {83, 2}, {91, 2}, {104, 2}, {107, 2}, {110, 2}, {114, 2}, {118, 2},
                {145, 1}, {174, 1}, {202, 1},
                {230, 0}, {244, 0}, {253, 0}, {262, 0}, {272, 0}, {276, 0}, {280, 0}, {284, 0},
                {297, 2}, {306, 2}, {315, 2},
                {325, 1}, {334, 1}, {343, 1},
                {351, 2}, {360, 2}, {369, 2},
                {376, 1}, {385, 0}, {388, 0}, {391, 0},
                {402, 1}, {411, 2}, {420, 2},
                {425, 1}, {434, 0}, {443, 0},
                {450, 1}, {465, 1}, {478, 1}, {493, 1}
            };

            Dictionary<int, MaracasAction> dixNewInstructions = new Dictionary<int, MaracasAction>();

            List<int> liMoveTimes = dixMaracasPattern.Keys.ToList();
            liMoveTimes.Sort();
            this.iLastDanceMoveAt = liMoveTimes[liMoveTimes.Count - 1];

            // The dance is taken to begin in direction 1, so the first beat at 4 is handled as a
            // same-direction shake.
            int iLastDirection = 1;

            // Keys 0 to 2 are shake animations per direction; keys of the form 100 + 10 * from +
            // to are transition animations between two directions.
            Dictionary<int, ushort> dixDirectionToAttack = new Dictionary<int, ushort>
            {
                {0, 106}, {1, 112}, {2, 104},
                {101, 108}, {102, 107},
                {110, 111},
                {112, 103},
                {120, 105}, {121, 109}
            };

            // Step at which the previous post-transition shake has finished; starts far in the
            // past so the first transition always gets its full lead time.
            int iFormerPossibleAt = -100;

            for (int i = 0; i < liMoveTimes.Count; i++) //Let it be known I know there are better ways to do this. This is the path of least resistance.
            {
                int iCurTime = liMoveTimes[i];
                // Same-direction beat: only a shake is queued. Example: beat 4 (direction 1) has
                // its next beat at 18 (direction 0), so the duration is 14 and the margin is 4.
                // Since 14 < 16 but 14 >= 13, the shake goes at step 1 at speed 1.33.
                if (iLastDirection == dixMaracasPattern[iCurTime])
                {
                    // Gap to the next beat, or 100 for the final beat so it always gets the full
                    // four-step lead.
                    int iDurationOfDirection = (i == liMoveTimes.Count - 1 ? 100 : liMoveTimes[i + 1] - liMoveTimes[i]);
                    int iNextDirection = (i == liMoveTimes.Count - 1 ? iLastDirection : dixMaracasPattern[liMoveTimes[i + 1]]);
                    int iWillNotPlayAfter = 0; //If next move is opposite side of rare/middle, abort muzak earlier.

                    if(iNextDirection != iLastDirection)
                    {
                        // Margin kept free at the end of the gap for the coming transition: 4
                        // steps when the middle direction is involved, otherwise 8.
                        iWillNotPlayAfter = (iNextDirection == 1 || iLastDirection == 1) ? 4 : 8;
                    }
                    if (iDurationOfDirection >= 12 + iWillNotPlayAfter)
                    {
                        dixNewInstructions[iCurTime - 4] = new MaracasAction(dixDirectionToAttack[iLastDirection], 1f);
                    }
                    else if (iDurationOfDirection >= 9 + iWillNotPlayAfter)
                    {
                        dixNewInstructions[iCurTime - 3] = new MaracasAction(dixDirectionToAttack[iLastDirection], 1.33f);
                    }
                    else if (iDurationOfDirection >= 6 + iWillNotPlayAfter)
                    {
                        dixNewInstructions[iCurTime - 2] = new MaracasAction(dixDirectionToAttack[iLastDirection], 2f);
                    }
                    else
                    {
                        dixNewInstructions[iCurTime - 1] = new MaracasAction(dixDirectionToAttack[iLastDirection], 4f);
                    }
                }
                else
                {
                    // Direction change: a transition animation is queued, followed by a shake when
                    // the next beat stays in the new direction.
                    int iDurationOfDirection = (i == liMoveTimes.Count - 1 ? 100 : liMoveTimes[i + 1] - liMoveTimes[i]);
                    int iCurDirection = dixMaracasPattern[iCurTime];

                    // Lead time of the transition animation: 8 steps when the middle direction is
                    // involved, otherwise 12.
                    int iWillNotPlayAfter = (iCurDirection == 1 || iLastDirection == 1) ? 8 : 12;
                    int iNextDirection = (i == liMoveTimes.Count - 1 ? iLastDirection : dixMaracasPattern[liMoveTimes[i + 1]]);

                    int iPossibleAt = 0;
                    int iIndex = 0;
                    // Example: beat 18 turns to direction 0 from 1, and its next beat at 26 is
                    // also direction 0, giving a duration of 8. The shake goes at 16 at speed 2
                    // and finishes at 22.
                    if(iNextDirection == iCurDirection)
                    {
                        if (iDurationOfDirection >= 12)
                        {
                            iIndex = iCurTime - 4;
                            dixNewInstructions[iIndex] = new MaracasAction(dixDirectionToAttack[iCurDirection], 1);
                            iPossibleAt = iCurTime + 8;
                        }
                        else if (iDurationOfDirection >= 9)
                        {
                            iIndex = iCurTime - 3;
                            dixNewInstructions[iIndex] = new MaracasAction(dixDirectionToAttack[iCurDirection], 1.33f);
                            iPossibleAt = iCurTime + 6;
                        }
                        else if (iDurationOfDirection >= 6)
                        {
                            iIndex = iCurTime - 2;
                            dixNewInstructions[iIndex] = new MaracasAction(dixDirectionToAttack[iCurDirection], 2);
                            iPossibleAt = iCurTime + 4;
                        }
                        else
                        {
                            iIndex = iCurTime - 1;
                            dixNewInstructions[iIndex] = new MaracasAction(dixDirectionToAttack[iCurDirection], 4);
                            iPossibleAt = iCurTime + 2;
                        }
                    }

                    // Free steps between the end of the previous shake and the start of this one;
                    // this decides how much of the transition lead fits. In the beat 18 example,
                    // 16 - (-100) = 116 > 8, so transition key 110 is queued at step 8 at speed 1.
                    int iTimeDistance = iIndex - iFormerPossibleAt;
                    int iTransitionKey = 100 + 10 * iLastDirection + iCurDirection;

                    if (iTimeDistance > iWillNotPlayAfter)
                    {
                        dixNewInstructions[iIndex - iWillNotPlayAfter] = new MaracasAction(dixDirectionToAttack[iTransitionKey], 1);
                    }
                    else if (iTimeDistance > iWillNotPlayAfter * 0.75f)
                    {
                        // The fractional leads are truncated: with a lead of 12, 0.75 gives 9
                        // steps, 0.5 gives 6 and 0.25 gives 3.
                        dixNewInstructions[iIndex - (int)(iWillNotPlayAfter * 0.75f)] = new MaracasAction(dixDirectionToAttack[iTransitionKey], 1.3333334f);
                    }
                    else if (iTimeDistance > iWillNotPlayAfter * 0.5f)
                    {
                        dixNewInstructions[iIndex - (int)(iWillNotPlayAfter * 0.5f)] = new MaracasAction(dixDirectionToAttack[iTransitionKey], 2);
                    }
                    else
                    {
                        dixNewInstructions[iIndex - (int)(iWillNotPlayAfter * 0.25f)] = new MaracasAction(dixDirectionToAttack[iTransitionKey], 4);
                    }

                    // Only direction changes update these, so a run of same-direction beats keeps
                    // measuring from the last transition's shake.
                    iFormerPossibleAt = iPossibleAt;
                    iLastDirection = iCurDirection;
                }
            }

            // The whole table is swapped in at once, after it is fully built.
            dixMaracasInstructions = dixNewInstructions;
        }

        public override void OnAdd()
        {
            Program.game.xGameSessionData.hsActiveStringFlags.Remove("MaracasDancing"); //In case player reset while it was going on
            // Loads the burst effect texture ahead of time; the same path is loaded again at
            // finale step 58.
            CAS.RegionContent.Load<Texture2D>("Sprites/NPC/HQ/Maracas/Maracas/Effect");
        }

        public override void Update()
        {
            // Overlay loop for the burst effect. It tints the dancer in a 16-frame cycle of four
            // colours, changing every 4 frames, and scales the tint by the effect's alpha. When
            // the fade-out watcher added at step 166 brings the alpha below 0.4, the effect is
            // marked for destruction and the loop shuts itself off.
            if (iBlastEffectCounter > 0)
            {
                iBlastEffectCounter++;
                PlayerView xPlayerView = Program.game._Player_GetPlayerViewByNumber(byPlayerIDOfDance, true);
                if (xPlayerView != null && xPlayerEffect != null)
                {
                    float fAlpha = xPlayerEffect.xRenderComponent.fAlpha;
                    if (fAlpha < 0.4f)
                    {
                        fAlpha = 0;
                        xPlayerEffect.bToBeDestroyed = true;
                    }

                    // Example: counter 9 gives 9 / 4 = 2 and 2 % 4 = 2, so the third colour is
                    // used.
                    int iDivideFour = ((iBlastEffectCounter / 4) % 4);
                    if (iDivideFour == 0)
                        xPlayerView.xEntity.xRenderComponent.cOverlayColor = Color.Transparent;
                    else if (iDivideFour == 1)
                        xPlayerView.xEntity.xRenderComponent.cOverlayColor = Color.Black * fAlpha;
                    else if (iDivideFour == 2)
                        xPlayerView.xEntity.xRenderComponent.cOverlayColor = new Color(37, 223, 255) * fAlpha;
                    else
                        xPlayerView.xEntity.xRenderComponent.cOverlayColor = new Color(220, 157, 236) * fAlpha;

                    // The tint is cleared here so the dancer is not left with the last colour of
                    // the cycle.
                    if(xPlayerEffect.bToBeDestroyed)
                    {
                        xPlayerEffect = null;
                        iBlastEffectCounter = 0;
                        xPlayerView.xEntity.xRenderComponent.cOverlayColor = Color.Transparent;
                    }
                }
            }

            // State -1 comes from instruction 1; the maracas only return to idle after the shop
            // menu closes.
            if (iMaracasState == -1)
            {
                if (!Program.game.xShopMenu.bInMenu)
                {
                    iMaracasState = 0;
                }
            }
            else if (iMaracasState == 1)
            {
                iMaracasCounter++;
                // Intro timeline in frames: the dance table is built and the first animation
                // starts at 10, a sound plays at 18, more animations follow at 40 and 70, and the
                // song cue is readied at 100.
                if (iMaracasCounter == 10)
                {
                    dSumDeltaTimeDuringMaracas = 0;
                    PrepareMaracasDance();
                    iDanceCounter = 0;
                    iDanceState = 0;
                }

                if (iMaracasCounter == 10)
                {
                    xMaracas.xRenderComponent.SwitchAnimation(100);
                }
                else if (iMaracasCounter == 18)
                {
                    CAS.SoundSystem.PlayInterfaceCue("HQMaracas_PullOut");
                }
                else if (iMaracasCounter == 40)
                {
                    xMaracas.xRenderComponent.SwitchAnimation(101);
                }
                else if (iMaracasCounter == 70)
                {
                    xMaracas.xRenderComponent.SwitchAnimation(102);
                }

                int iStartMaracasMusic = 100;
                if (iMaracasCounter == iStartMaracasMusic)
                {
                    this.cueMaracasSong = CAS.SoundSystem.ReadySongInCue("MaracasV2");
                }
                else if (iMaracasCounter > iStartMaracasMusic && iDanceState == 0)
                {
                    // Starts once the cue is prepared. A null cue still starts the dance without
                    // music. This block runs each frame after step 100 until the dance has started,
                    // so the stopwatch and the step count are set once.
                    if (this.cueMaracasSong == null || this.cueMaracasSong.xCue.IsPrepared)
                    {
                        if (this.cueMaracasSong != null)
                            this.cueMaracasSong.Play();
                        iDanceState = 1;
                        iDanceCounter = 0;
                        this.xMaracasStopWatch.Reset();
                        this.xMaracasStopWatch.Start();
                    }
                }

                if (iDanceState == 1)
                {
                    iDanceCounter++;
                    // Reads the stopwatch once per top-level Update. Example: 260 ms gives
                    // (int)(0.26 / 0.0166667) = 15. At step 16 the increment is undone and the
                    // frame returns, while at step 14 the branch below calls Update again to catch
                    // up.
                    if (!bDeltaSumLock)
                    {
                        dSumDeltaTimeDuringMaracas = this.xMaracasStopWatch.ElapsedMilliseconds / 1000d;
                        bDeltaSumLock = true;
                        if ((int)(dSumDeltaTimeDuringMaracas / 0.01666670) < iDanceCounter) //The resolution of moves is 1/60 of a second. If we are "behind" schedule due to slow computer we stall
                        {
                            iDanceCounter--;
                            bDeltaSumLock = false;
                            return;
                        }
                    }

                    // Moves are looked up by exact step, so every step has to be visited; this is
                    // why stalling and catching up work one step at a time.
                    if (dixMaracasInstructions.ContainsKey(iDanceCounter))
                    {
                        MaracasAction xAction = dixMaracasInstructions[iDanceCounter];
                        xMaracas.xRenderComponent.SwitchAnimation(xAction.iAnimation, Animation.CancelOptions.RestartIfPlaying, xAction.fSpeedMod);
                    }
                    else if (iDanceCounter >= iLastDanceMoveAt + 12)
                    {
                        iDanceState = 2;
                        iDanceCounter = 0;
                    }
                    else if ((int)(dSumDeltaTimeDuringMaracas / 0.01666670) > iDanceCounter)
                    {
                        // The nested call runs the whole of Update again with the lock still set,
                        // so it advances one more dance step without rereading the clock. It also
                        // advances iMaracasCounter and the overlay counter, and it clears the lock
                        // when it ends.
                        Update();
                        //We've slipped past a frame without updating when we should have, jump to the next one immediately.
                    }
                }
                else if (iDanceState == 2)
                {
                    // Finale timeline in dance steps: charge at 10, burst at 50 and 58, maracas
                    // put away at 150, effect fade at 166, final animation at 240, and reset at
                    // 302.
                    iDanceCounter++;
                    if (iDanceCounter == 10)
                    {
                        this.xMaracas.xRenderComponent.SwitchAnimation(120); //Big Maracas charge.
                        CAS.SoundSystem.PlayInterfaceCue("HQMaracas_UseA");
                    }
                    int iStartAnimationCharge = 50;
                    if (iDanceCounter == iStartAnimationCharge)
                    {
                        this.xMaracas.xRenderComponent.SwitchAnimation(121); //Animation start
                    }

                    if (iDanceCounter == iStartAnimationCharge + 8) //Big Maracas! Beads burst
                    {
                        //Local, non networked effect
                        iBlastEffectCounter = 1;
                        Dictionary<UInt16, Animation> dixEffect = new Dictionary<UInt16, Animation>();
                        dixEffect[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/HQ/Maracas/Maracas/Effect"), new Vector2(14, 36), 4, (4), 28, 42, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                        PlayerView xPlayerView = Program.game._Player_GetPlayerViewByNumber(byPlayerIDOfDance, true);
                        if (xPlayerView != null)
                        {
                            xPlayerEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xPlayerView.xEntity.xTransform.v2Pos, 0, dixEffect));
                            // Sharing the dancer's transform object makes the effect follow the
                            // player; the virtual height one below the player's sets where it
                            // sorts against the player's sprite.
                            xPlayerEffect.xTransform = xPlayerEffect.xRenderComponent.xTransform = xPlayerView.xEntity.xTransform;
                            xPlayerEffect.xRenderComponent.fVirtualHeight = xPlayerView.xEntity.xRenderComponent.fVirtualHeight - 1;
                        }
                    }
                    if (iDanceCounter == 150)
                    {
                        xMaracas.xRenderComponent.SwitchAnimation(123); //Animation done maracas goes back in bag.
                    }
                    if (iDanceCounter == 166)
                    {
                        if (xPlayerEffect != null)
                        {
                            //Destroy as Dolmen Ruins transmute
                            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xPlayerEffect.xRenderComponent, 32, xPlayerEffect, 1, 0), true);
                            // Fading lowers fAlpha, and the overlay loop above ends once it drops
                            // below 0.4.
                            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xPlayerEffect.xRenderComponent, 64, 1, false, 0, null), true);
                        }
                        else
                        {
                            // The overlay counter was set at step 58 even when no player view was
                            // found; this turns it off again, since the loop needs an effect to
                            // end itself.
                            iBlastEffectCounter = 0;
                        }
                    }

                    if (iDanceCounter == 240)
                    {
                        xMaracas.xRenderComponent.SwitchAnimation(124);
                        CAS.SoundSystem.PlayInterfaceCue("HQMaracas_UseB");
                    }

                    // Returns every state to idle and undoes what case 0 of OnInstruction set:
                    // interactability, the player lock, and the collider weight of 10000 put back
                    // to 10.
                    if (iDanceCounter == 302)
                    {
                        iDanceState = 0;
                        iDanceCounter = 0;
                        iMaracasState = 0;
                        iMaracasCounter = 0;
                        this.cueMaracasSong = null;

                        this.xMaracas.bIsInteractable = true;
                        this.xPlayerLockWatcher.bToBeDestroyed = true;
                        PlayerView xPlayerView = Program.game._Player_GetPlayerViewByNumber(byPlayerIDOfDance, true);
                        if (xPlayerView != null)
                        {
                            xPlayerView.xEntity.xCollisionComponent.xMovementCollider.fWeight = 10;
                        }

                        // Resumes whichever area song applies, depending on the MS_TRANSMUTE1
                        // flag, because case 0 stopped the music.
                        if (CAS.Flags.Contains(FlagCodex.FlagID.MS_TRANSMUTE1))
                        {
                            CAS.SoundSystem.PlaySong("HQ_LastDefense", true);
                        }
                        else
                        {
                            CAS.SoundSystem.PlaySong("HQ", true);
                        }

                        // Only the dancer's own machine opens the follow-up dialogue.
                        if (byPlayerIDOfDance == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                        {
                            Program.game._Dialogue_EnterWorldDialogue("Maracas_PostTransmute01", false);
                        }
                    }
                }
            }
            bDeltaSumLock = false;
        }

        /// <summary>
        /// Case 0 starts a dance and announces it: a server sends 0 onward, and a client sends 2.
        /// Case 2 repeats case 0 with the same parameters and then sends 3. Case 3 repeats case 0
        /// on every machine except the one of the player who triggered it, since that player
        /// already ran it.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // 0 - Triggered when pressing space bar near maracas
            // 1 - end maracas dancing
            // 2 -> 3 - Use maracas, network ID of player
            switch (byInstructionID)
            {
                case 0:
                    {
                        byte byTriggeredPlayerID = (byte)afParams[0];
                        // The position test uses the local player, not the triggering one, so a
                        // machine whose player is elsewhere ignores the start.
                        if (CAS.LocalPlayer.xEntity.xTransform.v2Pos.X > 12000 && CAS.LocalPlayer.xEntity.xTransform.v2Pos.X < 13000.0f) //Only initialize maracas when in temple. This way we can still have it in temple and activate in searcher without BCE for searcher playing, etc.
                        {
                            if (iMaracasState == 0 || byTriggeredPlayerID == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer) //Immediately interrupt if you have dance started.
                            {
                                this.byPlayerIDOfDance = byTriggeredPlayerID;
                                PlayerView xPlayerView = Program.game._Player_GetPlayerViewByNumber(this.byPlayerIDOfDance, true);

                                // Removed again by OnAdd.
                                Program.game.xGameSessionData.hsActiveStringFlags.Add("MaracasDancing");

                                this.iMaracasState = 1;
                                this.iMaracasCounter = 0;
                                this.xMaracas.bIsInteractable = false;

                                this.xPlayerLockWatcher = (Watchers.GetMaracasDancedOnWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.GetMaracasDancedOnWatcher(xPlayerView, v2PlayerRunToSpot), true);
                                // The high weight is reset to 10 at finale step 302.
                                xPlayerView.xEntity.xCollisionComponent.xMovementCollider.fWeight = 10000;

                                CAS.SoundSystem.StopSong(true);
                            }

                            // Only the triggering player's own machine sends the network
                            // instruction, so replays of case 0 from cases 2 and 3 do not send it
                            // again.
                            if (byTriggeredPlayerID == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                            {
                                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                                {
                                    SendNetworkInstruction(0, byTriggeredPlayerID);
                                }
                                else
                                {
                                    SendNetworkInstruction(2, byTriggeredPlayerID);
                                }
                            }
                        }
                        break;
                    }
                case 1:
                    {
                        iMaracasState = -1;
                        break;
                    }
                case 2:
                    {
                        // The triggering player's number rides in afParams[0], so on this machine
                        // the replayed case 0 starts the dance without sending anything itself.
                        OnInstruction(0, afParams);
                        SendNetworkInstruction(3, afParams);
                        break;
                    }
                case 3:
                    {
                        byte byTriggeredPlayerID = (byte)afParams[0];
                        if (byTriggeredPlayerID != CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                        {
                            OnInstruction(0, afParams);
                        }
                        break;
                    }
            }
        }
    }
}
