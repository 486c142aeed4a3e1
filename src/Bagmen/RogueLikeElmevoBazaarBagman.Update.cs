/*
 * Runs once per frame and advances several scripted sequences of an ending stage, each kept in
 * fields of this partial class: an elevator ride with falling clouds, an apple and bishop intro, a
 * particle burst around the bishop, and a long ending in which Elmevo reforms from pieces, breaks
 * through a platform, is caught by a giant hand, and gives way to captions and a final scene. Each
 * sequence is a state number plus a frame counter, or a named entry in dsxArbitraryCounters, and
 * does nothing while that state is inactive. Effects created in one state are kept in fields and
 * lists (the spawn ball, blast hole, crack pieces, hands, spark, baby) for later states to move,
 * reuse or destroy. Progress is reported to the cutscene script through
 * Program.game.xCutsceneMaster.bBreak, which is cleared when a step finishes. The last region runs
 * every frame whatever the states are: it bobs the hands and moves and culls the clouds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;

namespace Bagmen
{
	public partial class RogueLikeElmevoBazaarBagman : Bagman
	{
        /// <summary>
        /// Every region below is checked on each call, so several sequences can advance in the same
        /// frame. The state counters are incremented before their checks. A counter reset to 0
        /// during a transition therefore reads 1 on the next call, and a check such as == 20 fires
        /// on the 20th frame of the new state.
        /// </summary>
        public override void Update()
        {
            {
                #region Elevator
                // Elevator phases: 1 shake and rise, 2 climb past clouds, 3 land, 4 settle, 5
                // hold, and 100 a separate slow sink that ends by unregistering the elevator.
                if (iElevatorState > 0)
                {
                    // The increment comes before any phase test, so each phase's counter runs from
                    // 1 upward after a transition sets it to 0. Phase 100 never resets the counter
                    // when it ends, so the value it leaves behind carries into the next use of the
                    // elevator.
                    iElevatorCounter++;

                    // The camera shake is renewed every frame in all phases except the sink.
                    if (iElevatorState < 100)
                    { CAS.Camera.SetShake(40); }

                    //Shaking
                    if (iElevatorState == 1)
                    {
                        // The zoom pulse repeats every 20 frames, on counts 1, 21 and so on.
                        if (iElevatorCounter % 20 == 1)
                        { Program.game.xRenderMaster.xCoolZoomControls.Enter(new Vector2(320f, 0f), 30, 5, 50, 2, 0.3f, 0.1f, 0f); }

                        // Players, elevator and camera all move by the same 20 px upward step (Y
                        // falls), so the players stay on the elevator. Across counter values 1 to
                        // 30 the elevator rises 600 px. The camera only follows from 7 on, so it
                        // rises 24 × 20 = 480 px.
                        float MoveSpeed = 20f;
                        {
                            // Players are moved by writing their transforms directly. No movement
                            // or collision code is involved here, so they shift exactly as far as
                            // the elevator does.
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            { xPlayer.xEntity.xTransform.v2Pos.Y -= MoveSpeed; }
                        }
                        // The elevator's transform is moved after the players on the same frame,
                        // so the two never drift apart between frames.
                        xElevator.xTransform.v2Pos.Y -= MoveSpeed;
                        // The camera starts following only from frame 7, so the rise begins with a
                        // short jump before the view follows.
                        if (iElevatorCounter >= 7)
                        { CAS.Camera.v2ViewPortOverride.Y -= MoveSpeed; }

                        // Cloud spawning starts at frame 22, eight frames before this phase ends.
                        // The Clouds region spawns only while iCloudState is 1, and phase 3 sets
                        // it back to 0 near the landing.
                        if (iElevatorCounter == 22)
                        { iCloudState = 1; }

                        // At frame 30 the elevator stops moving. Phase 2 moves only the camera, so
                        // during the cloud climb the elevator and players hold still while the
                        // view slides up past them.
                        if (iElevatorCounter == 30)
                        {
                            iElevatorState = 2;
                            iElevatorCounter = 0;
                        }
                    }
                    //Wind past the clouds
                    else if (iElevatorState == 2)
                    {
                        // The counter restarted at 0 and this test asks for remainder 0, so the
                        // pulses fire on counts 20, 40, … 180. Unlike phase 1, this phase has no
                        // pulse on its first frame.
                        if (iElevatorCounter % 20 == 0)
                        { Program.game.xRenderMaster.xCoolZoomControls.Enter(new Vector2(320f, 0f), 30, 5, 50, 2, 0.3f, 0.1f, 0f); }

                        // Phase 2 lasts 180 frames no matter how far the camera has climbed. The
                        // 64 frames after the climb stops keep the shake and zoom pulses running
                        // with the view still.
                        int iFrameTrigger = 180;
                        // The view climbs 2 px per frame for 116 frames, 232 px in all, then holds
                        // until frame 180.
                        if (iElevatorCounter < 116) //116  - stop being so dang fast
                        { CAS.Camera.v2ViewPortOverride.Y -= 2; }

                        if (iElevatorCounter == iFrameTrigger)
                        {
                            iElevatorState = 3;
                            iElevatorCounter = 0;
                        }
                    }
                    //Land at the box
                    else if (iElevatorState == 3)
                    {
                        // In phase 3 the elevator, players and camera move up together at 25 px
                        // per frame. Example: at Y 332 the gap is 50, so it moves to 307. There
                        // the gap is 25, which is not below 25, so it moves to 282. On the next
                        // frame the gap is 0, the step becomes 0, and the landing fires.
                        float MoveSpeed = 25f;
                        // 282 is the landing Y. DiffDesired is the distance still to travel and is
                        // positive while the elevator's Y is above 282. If it is ever negative,
                        // the shortened step is negative, the subtraction moves the elevator down
                        // to 282, and it lands on that frame.
                        float DiffDesired = xElevator.xTransform.v2Pos.Y - 282;
                        bool bLand = false;
                        // The last step is cut to the remaining distance so the elevator lands
                        // exactly at Y 282.
                        if (DiffDesired < MoveSpeed)
                        { MoveSpeed = DiffDesired; bLand = true; }


                        // Cloud spawning stops once the elevator is within 450 px of its landing
                        // point.
                        if (xElevator.xTransform.v2Pos.Y - 282 < 450)
                        { iCloudState = 0; }

                        // The camera, players and elevator all use the possibly shortened step, so
                        // on the landing frame they stay aligned, with the elevator exactly at
                        // 282.
                        CAS.Camera.v2ViewPortOverride.Y -= MoveSpeed;
                        {
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            { xPlayer.xEntity.xTransform.v2Pos.Y -= MoveSpeed; }
                        }
                        xElevator.xTransform.v2Pos.Y -= MoveSpeed;


                        // bLand is decided before the move and acted on after it. The stronger
                        // shake, the phase change and Elmevo's animation therefore happen on the
                        // same frame as the final step.
                        if (bLand)
                        {
                            // This SetShake(60) comes after the SetShake(40) already made this
                            // frame at the top of the block. Phase 4 goes back to renewing 40 on
                            // each following frame.
                            CAS.Camera.SetShake(60);
                            iElevatorState = 4;
                            iElevatorCounter = 0;

                            // Elmevo's animation 4002 starts on landing only in cutscene version
                            // 0.
                            if (iElmevoCutsceneVersion == 0)
                            { (CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy).xRenderComponent.SwitchAnimation(4002); }
                        }
                    }
                    else if (iElevatorState == 4)
                    {
                        // For counts 1 to 9 the camera keeps rising by a shrinking amount: 22.5,
                        // 20, 17.5, 15, 12.5, 10, 7.5, 5 and 2.5 px, 112.5 px in all. The view
                        // eases to a stop after the elevator has already halted. Math.Max only
                        // matters from count 10, which this test excludes.
                        if (iElevatorCounter < 10)
                        { CAS.Camera.v2ViewPortOverride.Y -= Math.Max(0, 25f - iElevatorCounter * 2.5f); }

                        // Phase 4 holds for 40 frames in all. The camera has stopped after frame
                        // 9, and the shake keeps being renewed until the hand-over below.
                        if (iElevatorCounter == 40)
                        {
                            iElevatorState = 5;
                            iElevatorCounter = 0;

                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            {
                                xPlayer.xEntity.xRenderComponent.v2OffsetRenderPos.Y = 0;
                                // Players' render offsets are reset before the landing animation
                                // so no leftover offset stays on them.
                                xPlayer.xEntity.xRenderComponent.SwitchAnimation(5026, Animation.CancelOptions.IgnoreIfPlaying);
                            }

                            // From here the view is set by one call targeting (320, 180), not by
                            // the per-frame changes to v2ViewPortOverride used during the ride.
                            CAS.Camera.OverrideViewPort(new Vector2(320f, 180f), 1);
                        }
                    }
                    else if (iElevatorState == 5)
                    {
                        // Phase 5 waits 20 frames. Setting the state to 0 ends the whole elevator
                        // region, including the shake renewal at its top.
                        if (iElevatorCounter == 20)
                        {
                            iElevatorState = 0;
                            iElevatorCounter = 0;
                            // Clearing bBreak lets the cutscene script move on. The same signal is
                            // used throughout this method.
                            Program.game.xCutsceneMaster.bBreak = false;
                        }
                    }
                    else if (iElevatorState == 100)
                    {
                        // Phase 100 is separate from the ride. It sinks the elevator 1 px per
                        // frame and moves neither players nor camera, and there is no shake
                        // because the renewal skips states of 100 and up. If entered with the
                        // counter at 0, it sinks 100 px before the render component is
                        // unregistered.
                        xElevator.xTransform.v2Pos.Y += 1;
                        if (iElevatorCounter == 100)
                        {
                            iElevatorState = 0;
                            xElevator.xRenderComponent.Unregister();
                        }
                    }
                }
                #endregion
                #region Clouds
                {
                    // Spawning stops when iCloudState returns to 0, but clouds already in lxClouds
                    // keep falling in the Other region until they pass Y 1500.
                    if (iCloudState == 1)
                    {
                        // iNextCloud is a frame countdown, and any value at or below 0 spawns on
                        // this frame. A drawn value of 0 or 1 spawns on the very next frame, 2 two
                        // frames later and 3 three frames later. After the 12-frame bonus, a draw
                        // of 2 becomes 14 frames.
                        iNextCloud--;
                        if (iNextCloud <= 0)
                        {
                            string Location = "Effects/Ambient/Clouds/Close/TypeA";
                            // Next(6) gives 0 to 5. A result of 0 keeps TypeA, so each of the six
                            // cloud types has the same chance.
                            int Num = CAS.RandomInVisual.Next(6);
                            if (Num == 1)
                            { Location = "Effects/Ambient/Clouds/Close/TypeB"; }
                            if (Num == 2)
                            { Location = "Effects/Ambient/Clouds/Close/TypeC"; }
                            if (Num == 3)
                            { Location = "Effects/Ambient/Clouds/Close/TypeD"; }
                            if (Num == 4)
                            { Location = "Effects/Ambient/Clouds/Close/TypeE"; }
                            if (Num == 5)
                            { Location = "Effects/Ambient/Clouds/Close/TypeF"; }
                            // Each cloud starts at a random X from 0 to 639 and 50 px above the
                            // camera's top edge, so it enters from above the visible area before
                            // the Other region drops it 30 px per frame.
                            StaticRenderComponent xRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(Location), new TransformComponent(new Vector2(CAS.RandomInVisual.Next(640),
                                                        CAS.Camera.v2TopLeft.Y - 50f)));

                            // iCo counts every cloud spawned and is not reset in this method. The
                            // every-fourth layer choice and the every-twelfth pause therefore
                            // continue across separate rides instead of restarting.
                            iCo++;
                            // Every fourth cloud is drawn above the sorted layer and the rest
                            // below, so some pass in front of the scene.
                            if (iCo % 4 == 0)
                            { Program.game.xRenderMaster.RegisterAboveSorted(xRC); }
                            else
                            { Program.game.xRenderMaster.RegisterBelowSorted(xRC); }

                            // lxClouds holds every live cloud so the Other region can move each
                            // one and unregister it once it falls past Y 1500. A cloud left out of
                            // this list would stay where it spawned.
                            lxClouds.Add(xRC);

                            iNextCloud = CAS.RandomInVisual.Next(4);
                            // Every twelfth cloud adds a 12-frame gap, breaking up the otherwise 0
                            // to 3 frame spacing.
                            if (iCo % 12 == 0)
                            { iNextCloud += 12; }
                        }
                    }
                }
                #endregion
                #region Apples
                {
                    // The apple sequence runs only while an "AppleFly" entry exists, and it
                    // removes that entry at frame 202. The "AppleYVelocity" value and the "Apple"
                    // and "IntroBishop" entities are read with the indexer and no ContainsKey
                    // check, so they must be present for as long as the entry is.
                    if (dsxArbitraryCounters.ContainsKey("AppleFly"))
                    {
                        var xC = dsxArbitraryCounters["AppleFly"];
                        xC.iCounter++;
                        // Only iState 0 has behaviour. With any other state the counter still
                        // advances each frame, but nothing moves and the entry is never removed by
                        // this block.
                        if (xC.iState == 0)
                        {
                            // The apple drifts 1 px right per frame, and its Y step starts from
                            // the stored velocity and grows by 0.04 every frame. Example: a stored
                            // −2 would lift the apple for 50 frames (−2 + 50 × 0.04 = 0) and then
                            // let it fall faster and faster.
                            float fSpeed = dsfArbitraryValues["AppleYVelocity"];
                            SortedAnimated xApple = Program.game.xLevelMaster.dsxNamedEntities["Apple"] as SortedAnimated;
                            xApple.xTransform.v2Pos += new Vector2(1, fSpeed);
                            // FrameNum anchors the whole apple timeline: the bishop changes
                            // animation at 91, the apple is removed at 102, the bishop changes
                            // again at 142, and the cutscene is released at 202. Changing FrameNum
                            // shifts all four together.
                            int FrameNum = 102;
                            // The bishop switches animation at frame 91, 11 frames before the
                            // apple is removed at 102.
                            if (xC.iCounter == FrameNum - 11)
                            {
                                (Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"] as SortedAnimated).xRenderComponent.AsAnimated().SwitchAnimation(10);
                            }
                            if (xC.iCounter == FrameNum)
                            {
                                xApple.bToBeDestroyed = true;
                                // The apple is moved off-screen as well as marked for removal, so
                                // it is not seen in the frame before destruction.
                                xApple.xTransform.v2Pos = new Vector2(-300f, 0f);
                            }
                            // Forty frames after the apple disappears, the bishop moves on to
                            // animation 11. Sixty frames after that the block releases the
                            // cutscene and ends.
                            if (xC.iCounter == FrameNum + 40)
                            {
                                (Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"] as SortedAnimated).xRenderComponent.AsAnimated().SwitchAnimation(11);
                            }
                            // At 102 + 40 + 60 = frame 202 the cutscene is released and the
                            // counter is removed, which ends this block.
                            if (xC.iCounter == FrameNum + 40 + 60)
                            {
                                // After the release the entry is removed, but the velocity line
                                // below still runs once on this frame. Nothing in this method
                                // reads that velocity again.
                                Program.game.xCutsceneMaster.bBreak = false;
                                dsxArbitraryCounters.Remove("AppleFly");
                            }

                            // The fall speed grows by 0.04 px per frame every frame, so the apple
                            // follows an accelerating arc.
                            dsfArbitraryValues["AppleYVelocity"] += 0.04f;
                        }
                    }
                }
                #endregion
                #region Bishop Fly
                {
                    // Runs while a "BishopParticles" counter exists. Nothing in this method
                    // removes that entry, so the shake and particles last as long as it stays in
                    // the dictionary.
                    if (dsxArbitraryCounters.ContainsKey("BishopParticles"))
                    {
                        var xC = dsxArbitraryCounters["BishopParticles"];
                        xC.iCounter++;

                        // Every 4 frames the shake is renewed and one particle spawns.
                        if (xC.iCounter % 4 == 0)
                        {
                            CAS.Camera.SetShake(25);

                            // The centre is read from the bishop every spawn, 18 px above its
                            // position, so the particles follow the bishop if it moves.
                            Vector2 v2Pos = Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"].xTransform.v2Pos + new Vector2(0, -18);

                            // The same random vector sets the start offset (−20 × v2Shift) and is
                            // handed to the moving effect. Each particle therefore starts on one
                            // side of the centre and travels back along the same line.
                            Vector2 v2Shift = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            // The particle starts 20 px from the bishop's centre, offset against
                            // v2Shift, one of three variants chosen at random.
                            Vector2 v2RealPos = v2Pos - v2Shift * 20;
                            // Next(3) returns 0, 1 or 2, so the three particle looks are equally
                            // likely. The final else catches 2.
                            int Random = CAS.RandomInVisual.Next(3);
                            SortedAnimated.SortedAnimatedEffects xEffect;
                            if (Random == 0)
                            { xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_ParticleA; }
                            else if (Random == 1)
                            { xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_ParticleB; }
                            else
                            { xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_ParticleC; }
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2RealPos, xEffect, v2Shift, 20, 4, 1, RenderMaster.SubRenderLayer.AboveSorted));
                        }
                    }
                }
                #endregion


                #region Elmevo Ending
                {
                    // This counter advances every frame in every state, so the frame numbers in
                    // the checks below count from the last reset.
                    iElmevoCutsceneCounter++;

                    #region Bishop catch
                    // State 1 is the bishop catch. States 1000 to 1031, 1999 and 2000 to 2006 make
                    // up the ending. Every other value, 0 included, falls to the last else, where
                    // only 2006 does anything, so the counter simply keeps counting.
                    if (iElmevoCutsceneState == 1)
                    {
                        SortedAnimated xBishop = Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"] as SortedAnimated;

                        // Frame 40 is both the end of the jitter and the start of the move, so
                        // Elmevo's animation changes on the bishop's first moving frame.
                        if (iElmevoCutsceneCounter == 40)
                        {
                            (CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy).xRenderComponent.SwitchAnimation(4015);
                        }

                        if (iElmevoCutsceneCounter < 40)
                        {
                            // For the first 40 frames the bishop jitters ±1 px, flipping every 2
                            // frames.
                            xBishop.xRenderComponent.v2OffsetRenderPos.X = (iElmevoCutsceneCounter / 2) % 2 == 0 ? -1 : 1;
                        }
                        else
                        {
                            // From frame 40 on, the bishop moves 10 px left per frame, and every
                            // one of those frames, including the arrival frame, adds a ghost image
                            // of it.
                            float fDesiredSpeed = 10;
                            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBishop.xTransform.v2Pos, xBishop.xRenderComponent, Color.White, 0.03f, 0.5f, 0.0f));

                            // The bishop moves left 10 px per frame until it is within one step of
                            // Elmevo's X + 21. Then it hides and the cutscene is released.
                            float fDistance = MathHelper.Distance(xBishop.xTransform.v2Pos.X, CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo).xTransform.v2Pos.X + 21);
                            // The step and the stop radius are both 10, so the bishop stops within
                            // 10 px of the target without snapping onto it. Example: from 61 px
                            // away it moves to 51, 41, 31, 21, 11 and 1, then stops.
                            if (fDistance > fDesiredSpeed)
                            {
                                xBishop.xTransform.v2Pos.X -= fDesiredSpeed;
                            }
                            else
                            {
                                // The bishop is hidden with alpha 0, not destroyed. State 1007
                                // later makes the same "IntroBishop" entity visible again by
                                // setting alpha back to 1.
                                xBishop.xRenderComponent.fAlpha = 0;
                                Program.game.xCutsceneMaster.bBreak = false;
                                // State 0 leaves only the counter increment running in this
                                // region, until another ending state is set.
                                iElmevoCutsceneState = 0;
                                (CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy).xRenderComponent.SwitchAnimation(4016);
                            }
                        }
                    }
                    #endregion
                    #region Rid HUD
                    else if (iElmevoCutsceneState == 1000)
                    {
                        // The HUD fades linearly over 90 frames. At frame 45 the alpha is 0.5.
                        if (iElmevoCutsceneCounter < 90)
                        { Program.game.fHUDRenderAlpha = 1f - (iElmevoCutsceneCounter / 90f); }

                        // At counter 90 the fade branch above is skipped, so the HUD alpha keeps
                        // its value from frame 89, 1 − 89/90 ≈ 0.011. State 2000 later sets it to
                        // exactly 0.
                        if (iElmevoCutsceneCounter >= 90)
                        {
                            // Resetting the counter makes state 1001 count its staggered start
                            // from its own first frame. Otherwise pieces would join the pull all
                            // at once.
                            iElmevoCutsceneCounter = 0;
                            iElmevoCutsceneState = 1001;
                            // The piece count is recorded at the moment the pull starts, as the
                            // denominator for the growth percentage.
                            iElmevoEndParticleStartNum = lxElmevoPieces.Count;
                        }
                    }
                    #endregion
                    #region Suck Pieces
                    else if (iElmevoCutsceneState == 1001)
                    {
                        // v2Center (330, 68) is where the pieces gather, the ball forms, and
                        // Elmevo later reappears.
                        Vector2 v2Center = new Vector2(330, 53 + 15);
                        // fMaxSpeed is both the step length and the capture radius. A piece closer
                        // than 6 px is absorbed instead of moved, so no piece steps past the
                        // centre.
                        float fMaxSpeed = 6;


                        // Pieces join the pull one every 4 frames (i < counter / 4), so they
                        // stream in rather than all moving at once.
                        for (int i = 0; i < lxElmevoPieces.Count && i < iElmevoCutsceneCounter / 4; i++)
                        {
                            // The window is an index limit, so each removal also shifts the next
                            // waiting piece into the window. Pieces absorbed early therefore speed
                            // up the flow of the ones behind them.
                            _Effect_MovingAnimated xPart = lxElmevoPieces[i];
                            float fDistance = Vector2.Distance(xPart.xTransform.v2Pos, v2Center);
                            if (fDistance < fMaxSpeed)
                            {
                                // The piece is marked for destruction and removed from the list in
                                // one step. The list's Count then drives both the growth
                                // percentage and the end of this state.
                                xPart.bToBeDestroyed = true;
                                // The i-- keeps the loop from skipping the piece that slides into
                                // the freed index.
                                lxElmevoPieces.RemoveAt(i--);

                                // The first piece to arrive creates the ball and releases the
                                // cutscene break. Every later arrival only advances the ball's
                                // growth animation.
                                if (xElmevoSpawnBall == null)
                                {
                                    // The ball and its animations are built only when
                                    // xElmevoSpawnBall is null, on the first absorbed piece. That
                                    // field stays set afterwards, so every later arrival takes the
                                    // else branch.
                                    Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
                                    {
                                        dixAnim = new Dictionary<ushort, Animation>();

                                        // dixCustomAnim refers to the same dictionary object as
                                        // dixAnim. Entries written through it end up in the
                                        // dictionary that CreateChameleon receives below.
                                        Dictionary<ushort, Animation> dixCustomAnim = dixAnim;
                                        // In every ball animation the first two constructor
                                        // arguments equal its dictionary key (0, 1, 2, …). The
                                        // local named NumFrames supplies that first value, 0, for
                                        // the first one.
                                        ushort Index = 0;
                                        ushort NumFrames = 0;
                                        byte ID = 0;

                                        // All seven ball animations share this texture,
                                        // v2FrameSize (13, 13) and the 26 × 26 size arguments.
                                        // They differ in the value passed in the StartFrame
                                        // position (7, 10, 14, 17, 21, 24, 30) and in their
                                        // instruction events.
                                        Texture2D Texture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/PlatformBreak/Ball");
                                        Vector2 v2FrameSize = new Vector2(13, 13);

                                        ushort AnimSpeed = 4;
                                        ushort StartFrame = 7;
                                        ushort TextureWidth = 26;
                                        ushort TextureHeight = 26;

                                        ushort ContinueXAtCertainIndex = 0;
                                        ushort ContinueYAtCertainIndex = 0;

                                        ushort UsePreRenderAt = 15;
                                        Animation.LoopSettings NumOfLoops = Animation.LoopSettings.Clamp;
                                        Animation.CancelOptions CanCance = Animation.CancelOptions.IgnoreIfPlaying;
                                        bool UseReverseAsWell = false;
                                        bool bAdjustHeight = false;

                                        // Read as dictionary keys, the Expire arguments run 0→1,
                                        // 1→1, 2→3, 3→3, 4→5 and 5→5, so each even stage is paired
                                        // with the odd key after it, and that key names itself.
                                        // Key 6 has no Expire event. The code switches only to 2,
                                        // 4 and 6.
                                        AnimationInstruction[] xIn = {
                                                                         new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                                                                                  new AnimInsEvent(AnimInsEvent.EventType.Expire, 1))
                                                                     };
                                        dixCustomAnim[Index] = new Animation(NumFrames, ID, Texture, v2FrameSize, AnimSpeed, StartFrame, TextureWidth, TextureHeight, ContinueXAtCertainIndex,
                                            ContinueYAtCertainIndex, UsePreRenderAt, NumOfLoops, CanCance, UseReverseAsWell, bAdjustHeight, xIn);

                                        dixCustomAnim[1] = new Animation(1, 1, Texture, v2FrameSize, 4, 10, 26, 26, 0, 0, UsePreRenderAt, NumOfLoops, CanCance, false, false,
                                                                             new AnimationInstruction
                                                                                 (new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 8)),
                                                                             new AnimationInstruction
                                                                                 (new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Expire, 1)));
                                        dixCustomAnim[2] = new Animation(2, 2, Texture, v2FrameSize, 4, 14, 26, 26, 0, 0, UsePreRenderAt, NumOfLoops, CanCance, false, false,
                                                                             new AnimationInstruction
                                                                                 (new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 11)),
                                                                             new AnimationInstruction
                                                                                 (new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Expire, 3)));
                                        dixCustomAnim[3] = new Animation(3, 3, Texture, v2FrameSize, 4, 17, 26, 26, 0, 0, UsePreRenderAt, NumOfLoops, CanCance, false, false,
                                                                             new AnimationInstruction
                                                                                 (new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 15)),
                                                                             new AnimationInstruction
                                                                                 (new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Expire, 3)));
                                        dixCustomAnim[4] = new Animation(4, 4, Texture, v2FrameSize, 4, 21, 26, 26, 0, 0, UsePreRenderAt, NumOfLoops, CanCance, false, false,
                                                                             new AnimationInstruction
                                                                                 (new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 18)),
                                                                             new AnimationInstruction
                                                                                 (new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Expire, 5)));
                                        dixCustomAnim[5] = new Animation(5, 5, Texture, v2FrameSize, 4, 24, 26, 26, 0, 0, UsePreRenderAt, NumOfLoops, CanCance, false, false,
                                                                             new AnimationInstruction
                                                                                 (new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 22)),
                                                                             new AnimationInstruction
                                                                                 (new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Expire, 5)));
                                        dixCustomAnim[6] = new Animation(6, 6, Texture, v2FrameSize, 4, 30, 26, 26, 0, 0, UsePreRenderAt, NumOfLoops, CanCance, false, false,
                                                                             new AnimationInstruction
                                                                                 (new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 25)));
                                    }

                                    // The starting key is 0. The effect is stored in
                                    // xElmevoSpawnBall so that later arrivals can advance its
                                    // animation and state 1002 can read its position and destroy
                                    // it.
                                    xElmevoSpawnBall = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Center,
                                        0, dixAnim));
                                    {
                                        // bBreak is cleared on the first arrival, so the cutscene
                                        // script moves on while the remaining pieces are still
                                        // streaming in.
                                        Program.game.xCutsceneMaster.bBreak = false;
                                    }
                                }
                                else
                                {
                                    // fPct is the share of pieces already absorbed. With 30 pieces
                                    // at the start and 20 left, it is 1 − 20/30 ≈ 0.33.
                                    float fPct = 1 - (lxElmevoPieces.Count / (float)iElmevoEndParticleStartNum);

                                    // The else-if allows at most one animation step per arrival.
                                    // The iActiveAnimation checks stop a stage from being
                                    // re-entered once it has been reached.
                                    if (xElmevoSpawnBall.xRenderComponent.AsAnimated().iActiveAnimation < 2 && fPct >= 0.33f)
                                    {
                                        // The stage tests run only on frames when a piece is
                                        // absorbed. Example with 30 pieces: the 10th arrival
                                        // leaves 20, giving fPct ≈ 0.333, so stage 2 starts. The
                                        // 20th leaves 10, giving fPct ≈ 0.667, so stage 4 starts
                                        // on that arrival.
                                        xElmevoSpawnBall.xRenderComponent.AsAnimated().SwitchAnimation(2);
                                    }
                                    else if (xElmevoSpawnBall.xRenderComponent.AsAnimated().iActiveAnimation < 4 && fPct >= 0.66f)
                                    {
                                        xElmevoSpawnBall.xRenderComponent.AsAnimated().SwitchAnimation(4);
                                    }
                                }
                            }
                            else
                            {
                                // Each active piece moves exactly 6 px along the normalized
                                // direction to the centre. Example: a piece 30 px away moves to
                                // about 24, 18, 12, 6 and 0, and is absorbed on the sixth frame,
                                // since 6 is not below 6 but 0 is.
                                xPart.xTransform.v2Pos += Utility.Normalize(v2Center - xPart.xTransform.v2Pos) * fMaxSpeed;
                            }
                        }

                        // The ball exists here as soon as at least one piece has arrived. Emptying
                        // the list is what ends the suck phase.
                        if (lxElmevoPieces.Count == 0)
                        {
                            // When the list is empty the ball switches to key 6, the only ball
                            // animation without an Expire event, and state 1002 starts its own
                            // count.
                            iElmevoCutsceneState = 1002;
                            iElmevoCutsceneCounter = 0;
                            xElmevoSpawnBall.xRenderComponent.AsAnimated().SwitchAnimation(6);
                        }
                    }
                    #endregion
                    #region Merge Pieces
                    else if (iElmevoCutsceneState == 1002)
                    {
                        // Every frame number in state 1002 comes from iHoldTime: reassembly at 20
                        // and, through iBreakX = 80, the dash animation at 52, the dash cue at 72,
                        // and the dive from 80. Changing it shifts the whole timeline.
                        int iHoldTime = 20;
                        if (iElmevoCutsceneCounter == iHoldTime)
                        {
                            // The null check lets this state run when no reassembly cue was
                            // started or stored.
                            if (cueElmevoReassemble != null)
                            { cueElmevoReassemble.Stop(); }

                            CAS.SoundSystem.PlayInterfaceCue("Elmevo_End_ElmevoReassemblePart2");

                            // The ball is only marked for destruction, and its position is still
                            // read below on this same frame for the nova halves, the particle
                            // burst and Elmevo's new position.
                            xElmevoSpawnBall.bToBeDestroyed = true;

                            // The nova is built from two halves, NovaTop and NovaBot, with the
                            // same position, origin and size arguments. Each is passed as a single
                            // Animation, using the CreateChameleon overload that takes one
                            // animation instead of a dictionary.
                            SortedAnimated xShow = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xElmevoSpawnBall.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/PlatformBreak/NovaTop"), new Vector2(43, 20),
                                4, 6, 43 * 2, 21 * 2, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));
                            // The top half of the nova is moved above everything while the bottom
                            // half stays in the default layer.
                            xShow.xRenderComponent.Unregister();
                            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xShow.xRenderComponent);

                            Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xElmevoSpawnBall.xTransform.v2Pos, new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/PlatformBreak/NovaBot"), new Vector2(43, 20),
                                4, 6, 43 * 2, 21 * 2, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));
                            
                            Program.game._EffectMaster_CreateParticleExplosion(xElmevoSpawnBall.xTransform.v2Pos, new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall }, 30, 0, 0, 1.0f, 2, 0.95f, 45, 8);

                            // Elmevo takes the ball's position and animation 300 on the same frame
                            // the ball is destroyed, so the ball is replaced in place.
                            Enemy xElmevo = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy;
                            xElmevo.xTransform.v2Pos = xElmevoSpawnBall.xTransform.v2Pos;
                            xElmevo.xRenderComponent.SwitchAnimation(300);
                            // Elmevo's colliders are removed so the dive through the platform
                            // hits nothing.
                            xElmevo.xCollisionComponent.UnregisterAll();

                            (xElmevo.xRenderComponent as GoddessRenderComponent).fHairSpeed = 1;
                            (xElmevo.xRenderComponent as GoddessRenderComponent).lcolDefaultPalette = new List<Color> { new Color(39, 119, 190), new Color(58, 165, 221), new Color(70, 178, 231), new Color(82, 190, 240), new Color(82, 215, 239), new Color(82, 240, 238), new Color(220, 254, 250) };
                            (xElmevo.xRenderComponent as GoddessRenderComponent).ReturnToDefaultPalette();
                        }

                        // The timeline in this state: reassembly at 20, the dash animation at 52,
                        // the dash cue at 72, then the dive from frame 80.
                        int iBreakX = iHoldTime + 60;
                        // On frame 80 the view is sent to (320, 180) with a value of 4 in the
                        // second argument. On the same frame the dive block below starts.
                        if (iElmevoCutsceneCounter == iBreakX)
                        { CAS.Camera.OverrideViewPort(new Vector2(320, 180), 4); }

                        if (iElmevoCutsceneCounter == iBreakX - 8)
                        {
                            CAS.SoundSystem.PlayInterfaceCue("Elmevo_End_DashThroughPlatform");
                        }
                        if (iElmevoCutsceneCounter == iBreakX - 28)
                        {
                            Enemy xElmevo = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy;
                            xElmevo.xRenderComponent.SwitchAnimation(301);
                        }

                        // From frame 80 Elmevo drops 18 px per frame and leaves a ghost each
                        // frame. Starting from the gathering Y of 68, it reaches 194 after 7
                        // frames and 212 after 8, so the test below passes on the eighth frame of
                        // the dive.
                        if (iElmevoCutsceneCounter >= iBreakX)
                        {


                            Enemy xElmevo = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy;
                            float fSpeed = 18;

                            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xElmevo.xTransform.v2Pos, xElmevo.xRenderComponent, Color.White, 0.03f, 0.5f, -0.01f));


                            xElmevo.xTransform.v2Pos.Y += fSpeed;
                            // The dive ends once Y reaches 198. At 18 px per frame that is a few
                            // frames from the platform.
                            if (xElmevo.xTransform.v2Pos.Y >= 180 + 18)
                            {
                                // The transition resets the counter before building the hole and
                                // blasts, so state 1003 counts from the frame after this one.
                                iElmevoCutsceneState = 1003;
                                iElmevoCutsceneCounter = 0;

                                // v2Pos (330, 199) anchors all three effects made here: the upper
                                // blast at (330, 190), the hole, and the flipped lower blast at
                                // (330, 359).
                                Vector2 v2Pos = new Vector2(330, 180 + 19);
                                xElmevo.xRenderComponent.Unregister();
                                // Elmevo is moved into the background layer so it is drawn behind
                                // the broken platform.
                                Program.game.xRenderMaster.RegisterBackground(xElmevo.xRenderComponent);

                                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos + new Vector2(0, -9), SortedAnimated.SortedAnimatedEffects.ExplosionPetCatchBlastoff, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                                CAS.Camera.SetShake(50);


                                Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
                                {
                                    dixAnim = new Dictionary<ushort, Animation>();

                                    // The hole has a single animation under key 0, which is also
                                    // the starting key passed to CreateChameleon below.
                                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/Cracks/Hole"), new Vector2(17, 21),
                                        4, 3, 33, 21, 0, 0, 3, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                }

                                // The hole is kept in xElmevoBlastHole so state 1004 can destroy
                                // it on its frame 190, together with the platform pieces.
                                xElmevoBlastHole = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos,
                                    0, dixAnim));
                                // The hole stays on its last frame until state 1004 ends and
                                // destroys it.
                                xElmevoBlastHole.bDestroyAtEnd = false;
                                xElmevoBlastHole.xRenderComponent.fVirtualHeight = -100;



                                foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                                {
                                    // Direction 1 selects animation 5019. Every other direction
                                    // uses 5021.
                                    if (xPlayer.xEntity.byAnimationDirection == 1)
                                    { xPlayer.xEntity.xRenderComponent.SwitchAnimation(5019, Animation.CancelOptions.IgnoreIfPlaying); }
                                    else
                                    { xPlayer.xEntity.xRenderComponent.SwitchAnimation(5021, Animation.CancelOptions.IgnoreIfPlaying); }
                                }

                                // The battle bagman is fetched for its rcBackground, which the
                                // debris and the lower blast are sorted in front of. The move from
                                // state 1003 to 1004 later unregisters that background.
                                ElmevoBattleBagman xGBBM = Program.game._EntityMaster_GetBagmanOfType<ElmevoBattleBagman>();
                                {
                                    // 14 debris rocks are placed inside a 21 × 67 strip below the
                                    // hole and moved in front of the battle background.
                                    for (int i = 0; i < 14; i++)
                                    {
                                        // Rectangle(323, 230, 21, 67) covers X 323 to 344 and Y
                                        // 230 to 297, a narrow strip straight under the hole at X
                                        // 330.
                                        Vector2 v2RanPos = Utility.RandomizePositionInsideRectangle(new Rectangle(323, 230, 21, 67), CAS.RandomInVisual);
                                        SortedAnimated.SortedAnimatedEffects xEffect = SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockSmall;
                                        // Next(3): 0 picks the medium rock, 1 the big rock, and 2
                                        // keeps the small default, one third each.
                                        int CrackNum = CAS.RandomInVisual.Next(3);
                                        if (CrackNum == 0)
                                        { xEffect = SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockMedium; }
                                        else if (CrackNum == 1)
                                        { xEffect = SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockBig; }
                                        // These debris rocks get (0, 6) and the Background layer,
                                        // a faster vector than the (0, 1) used for the rocks that
                                        // fall during state 1003.
                                        _Effect_MovingAnimated xEnd = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2RanPos, xEffect, new Vector2(0, 6), 300, 0, 1.01f, RenderMaster.SubRenderLayer.Background));
                                        Program.game.xRenderMaster.MoveBeforeOther(Program.game.xRenderMaster.lxBackground, xEnd.xRenderComponent, xGBBM.rcBackground);
                                    }
                                }

                                // The blast is repeated lower down and mirrored vertically, 160 px
                                // below the hole.
                                SortedAnimated xEndBottom = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos + new Vector2(0, 222 - 62), SortedAnimated.SortedAnimatedEffects.ExplosionPetCatchBlastoff, RenderMaster.SubRenderLayer.Background, Level.WorldRegion.NotLoaded));
                                xEndBottom.xRenderComponent.enSpriteEffect = SpriteEffects.FlipVertically;
                                Program.game.xRenderMaster.MoveBeforeOther(Program.game.xRenderMaster.lxBackground, xEndBottom.xRenderComponent, xGBBM.rcBackground);
                            }
                        }
                    }
                    #endregion
                    #region Sink Elmevo
                    else if (iElmevoCutsceneState == 1003)
                    {
                        // Elmevo keeps dropping 14 px per frame through every frame of state 1003,
                        // 230 frames, which is 3220 px in all.
                        Enemy xElmevo = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy;

                        {
                            float fSpeed = 14;
                            xElmevo.xTransform.v2Pos.Y += fSpeed;
                        }

                        // The six frames at which the crack sprites appear. Entry iC maps to a
                        // crack texture by the iC checks below, not in alphabetical order.
                        int[] iCrackSpawnStart = { 60, 80, 94, 104, 120, 130 };
                        // Start is the first crack time, 60. The platform cue, the release at 120,
                        // the shake and the rock rain are all timed from it.
                        int Start = iCrackSpawnStart[0];

                        if (iElmevoCutsceneCounter == Start)
                        {
                            // When the ElmevoLanding1 flag is set, a different platform-break cue
                            // plays.
                            if (!CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.ElmevoLanding1))
                            { CAS.SoundSystem.PlayInterfaceCue("Elmevo_End_PlatformBreaks"); }
                            else
                            { CAS.SoundSystem.PlayInterfaceCue("Elmevo_End_PlatformBreaks_NoLand"); }
                        }
                        // 60 + 60 = frame 120, where the cutscene is released while the platform
                        // keeps breaking.
                        if (iElmevoCutsceneCounter == Start + 60)
                        { Program.game.xCutsceneMaster.bBreak = false; }

                        // Before frame 60 only Elmevo's fall happens in this state. From 60 to 230
                        // the shake is renewed every frame.
                        if (iElmevoCutsceneCounter >= Start)
                        {
                            CAS.Camera.SetShake(35);

                            // One falling rock spawns every 12 frames, sorted in front of the
                            // battle background.
                            if (iElmevoCutsceneCounter % 12 == 0)
                            {
                                // Rectangle(205, 194, 236, 113) spans X 205 to 441 and Y 194 to
                                // 307. With a rock every 12 frames from 60 to 228, 15 rocks fall
                                // during this state.
                                Vector2 v2RanPos = Utility.RandomizePositionInsideRectangle(new Rectangle(205, 194, 236, 113), CAS.RandomInVisual);
                                SortedAnimated.SortedAnimatedEffects xEffect = SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockSmall;
                                int CrackNum = CAS.RandomInVisual.Next(3);
                                if (CrackNum == 0)
                                { xEffect = SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockMedium; }
                                else if (CrackNum == 1)
                                { xEffect = SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockBig; }
                                // The (0, 1) vector is much slower than the (0, 6) debris from the
                                // dive blast. Like that debris, each rock is sorted just in front
                                // of the battle background.
                                _Effect_MovingAnimated xEnd = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2RanPos, xEffect, new Vector2(0, 1), 300, 0, 1.01f, RenderMaster.SubRenderLayer.Background));
                                ElmevoBattleBagman xGBBM = Program.game._EntityMaster_GetBagmanOfType<ElmevoBattleBagman>();
                                Program.game.xRenderMaster.MoveBeforeOther(Program.game.xRenderMaster.lxBackground, xEnd.xRenderComponent, xGBBM.rcBackground);
                            }

                            // The six crack times are all different, so at most one iC matches on
                            // any frame, and each crack is built exactly once.
                            for (int iC = 0; iC < iCrackSpawnStart.Length; iC++)
                            {
                                if (iElmevoCutsceneCounter == iCrackSpawnStart[iC])
                                {
                                    Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
                                    {
                                        dixAnim = new Dictionary<ushort, Animation>();

                                        Dictionary<ushort, Animation> dixCustomAnim = dixAnim;
                                        ushort Index = 0;
                                        ushort NumFrames = 0;
                                        byte ID = 0;

                                        // All six cracks share key 0, first arguments of 0,
                                        // v2FrameSize (0, 0) and Clamp. Each branch supplies only
                                        // its own texture, size arguments and position.
                                        Vector2 v2FrameSize = new Vector2(0, 0);

                                        ushort ContinueXAtCertainIndex = 0;
                                        ushort ContinueYAtCertainIndex = 0;


                                        // The branches are separate ifs, but only the one equal to
                                        // iC runs. Traced through the times: CrackA at 60, CrackB
                                        // at 80, CrackF at 94, CrackD at 104, CrackE at 120 and
                                        // CrackC at 130. lxCracksAndPieces therefore holds A, B,
                                        // F, D, E, C.
                                        if (iC == 0)
                                        {
                                            dixCustomAnim[Index] = new Animation(NumFrames, ID, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/Cracks/CrackA"), v2FrameSize,
                                                4, 17, 65, 98, ContinueXAtCertainIndex, ContinueYAtCertainIndex, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                            // CrackA sits at (176, 217). Its effect, like every
                                            // crack, is added to lxCracksAndPieces so the
                                            // transition at frame 230 can destroy them all
                                            // together.
                                            SortedAnimated xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(176, 217), Index, dixCustomAnim));
                                            // Crack sprites are kept after their animation ends
                                            // and are only removed at frame 230.
                                            xCurrentEffect.bDestroyAtEnd = false;
                                            lxCracksAndPieces.Add(xCurrentEffect);
                                        }
                                        if (iC == 1)
                                        {
                                            dixCustomAnim[Index] = new Animation(NumFrames, ID, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/Cracks/CrackB"), v2FrameSize,
                                                4, 15, 115, 80, ContinueXAtCertainIndex, ContinueYAtCertainIndex, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                            // CrackB at (353, 230) appears at frame 80 and is the
                                            // second list entry.
                                            SortedAnimated xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(353, 230), Index, dixCustomAnim));
                                            xCurrentEffect.bDestroyAtEnd = false;
                                            lxCracksAndPieces.Add(xCurrentEffect);
                                        }
                                        if (iC == 5)
                                        {
                                            dixCustomAnim[Index] = new Animation(NumFrames, ID, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/Cracks/CrackC"), v2FrameSize,
                                                4, 19, 115, 86, ContinueXAtCertainIndex, ContinueYAtCertainIndex, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                            // CrackC at (262, 178) is the last crack to appear, at
                                            // frame 130.
                                            SortedAnimated xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(262, 178), Index, dixCustomAnim));
                                            xCurrentEffect.bDestroyAtEnd = false;
                                            lxCracksAndPieces.Add(xCurrentEffect);
                                        }
                                        if (iC == 3)
                                        {
                                            dixCustomAnim[Index] = new Animation(NumFrames, ID, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/Cracks/CrackD"), v2FrameSize,
                                                4, 14, 90, 41, ContinueXAtCertainIndex, ContinueYAtCertainIndex, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                            // CrackD at (179, 165) appears at frame 104, fourth in
                                            // the list.
                                            SortedAnimated xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(179, 165), Index, dixCustomAnim));
                                            xCurrentEffect.bDestroyAtEnd = false;
                                            lxCracksAndPieces.Add(xCurrentEffect);
                                        }
                                        if (iC == 4)
                                        {
                                            dixCustomAnim[Index] = new Animation(NumFrames, ID, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/Cracks/CrackE"), v2FrameSize,
                                                4, 11, 69, 74, ContinueXAtCertainIndex, ContinueYAtCertainIndex, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                            // CrackE at (269, 113) appears at frame 120, fifth in
                                            // the list.
                                            SortedAnimated xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(269, 113), Index, dixCustomAnim));
                                            xCurrentEffect.bDestroyAtEnd = false;
                                            lxCracksAndPieces.Add(xCurrentEffect);
                                        }
                                        if (iC == 2)
                                        {
                                            dixCustomAnim[Index] = new Animation(NumFrames, ID, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/Cracks/CrackF"), v2FrameSize,
                                                4, 17, 92, 65, ContinueXAtCertainIndex, ContinueYAtCertainIndex, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                            // CrackF at (375, 109) appears at frame 94, third in
                                            // the list, before CrackD.
                                            SortedAnimated xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(375, 109), Index, dixCustomAnim));
                                            xCurrentEffect.bDestroyAtEnd = false;
                                            lxCracksAndPieces.Add(xCurrentEffect);
                                        }
                                    }
                                }
                            }
                        }

                        // 130 + 100 = frame 230. The animated cracks are destroyed and replaced by
                        // the still pieces that fall in state 1004.
                        if (iElmevoCutsceneCounter == iCrackSpawnStart[iCrackSpawnStart.Length - 1] + 100)
                        {
                            // The counter and state change first. Everything built below belongs
                            // to state 1004, which counts from the next frame.
                            iElmevoCutsceneCounter = 0;
                            iElmevoCutsceneState = 1004;

                            {
                                // Marking all cracks for destruction and then clearing the list
                                // lets it be refilled in a fixed order that state 1004 indexes by
                                // number.
                                foreach (SortedAnimated xOld in lxCracksAndPieces)
                                { xOld.bToBeDestroyed = true; }
                                lxCracksAndPieces.Clear();
                            }
                            {
                                // One dictionary is reused for all seven pieces. Before each
                                // CreateChameleon call, key 0 is overwritten with that piece's
                                // texture and sizes.
                                Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
                                {
                                    dixAnim = new Dictionary<ushort, Animation>();

                                    // PartA at (165, 223) becomes list index 0.
                                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/PartA"), new Vector2(0, 0),
                                        4, 1, 73, 92, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                }

                                SortedAnimated xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(165, 223), 0, dixAnim));
                                xCurrentEffect.bDestroyAtEnd = false;
                                lxCracksAndPieces.Add(xCurrentEffect);

                                dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/PartB"), new Vector2(0, 0),
                                        4, 1, 118, 73, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                // PartB at (353, 242) becomes index 1.
                                xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(353, 242), 0, dixAnim));
                                xCurrentEffect.bDestroyAtEnd = false;
                                lxCracksAndPieces.Add(xCurrentEffect);

                                dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/PartC"), new Vector2(0, 0),
                                        4, 1, 200, 145, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                // PartC at (175, 170) becomes index 2.
                                xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(175, 170), 0, dixAnim));
                                xCurrentEffect.bDestroyAtEnd = false;
                                lxCracksAndPieces.Add(xCurrentEffect);
                                // PartC is remembered because xCurrentEffect is overwritten by the
                                // next piece, and PartCBehind needs PartC's transform.
                                SortedAnimated xRealPlatform = xCurrentEffect;

                                dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/PartD"), new Vector2(0, 0),
                                        4, 1, 222, 185, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                // PartD at (268, 108) becomes index 3.
                                xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(268, 108), 0, dixAnim));
                                xCurrentEffect.bDestroyAtEnd = false;
                                lxCracksAndPieces.Add(xCurrentEffect);

                                dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/PartE"), new Vector2(0, 0),
                                        4, 1, 176, 126, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                // PartE at (158, 108) becomes index 4.
                                xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(158, 108), 0, dixAnim));
                                xCurrentEffect.bDestroyAtEnd = false;
                                lxCracksAndPieces.Add(xCurrentEffect);

                                dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/PartF"), new Vector2(0, 0),
                                        4, 1, 92, 89, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                // PartF at (379, 108) becomes index 5.
                                xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(379, 108), 0, dixAnim));
                                xCurrentEffect.bDestroyAtEnd = false;
                                lxCracksAndPieces.Add(xCurrentEffect);

                                dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/PartCBehind"), new Vector2(0, 0),
                                        4, 1, 200, 145, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                xCurrentEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(175, 170), 0, dixAnim));
                                xCurrentEffect.bDestroyAtEnd = false;
                                // The behind layer shares PartC's transform, so it always moves
                                // with PartC.
                                xCurrentEffect.xRenderComponent.xTransform = xRealPlatform.xTransform;
                                // PartCBehind is index 6. State 1004 never picks index 6 itself.
                                // The piece still falls because its transform is PartC's, which
                                // moves once index 2 is released at frame 70.
                                lxCracksAndPieces.Add(xCurrentEffect);
                            }

                            // Every crack and piece is moved into the below-sorted layer,
                            // registered in reverse list order.
                            for (int i = lxCracksAndPieces.Count - 1; i >= 0; i--)
                            {
                                // Each piece is unregistered and then registered below sorted. The
                                // loop runs from index 6 down to 0, so PartCBehind is registered
                                // first and PartA last.
                                lxCracksAndPieces[i].xRenderComponent.Unregister();
                                Program.game.xRenderMaster.RegisterBelowSorted(lxCracksAndPieces[i].xRenderComponent);
                            }
                            // Six smoke lists are built for indices 0 to 5, and PartCBehind gets
                            // none. State 1004 reads lists 0, 4, 1, 5 and 2 through iEvenOdd's
                            // first five entries, so list 3 is built but not read there.
                            List<Vector2> l_v2B;
                            {
                                // List 0 for PartA has 16 points running downward from (178, 224)
                                // to (238, 315). The first burst uses pairs (0,1) to (14,15), and
                                // the second uses pairs (1,2) to (13,14).
                                l_v2B = new List<Vector2>();
                                l_v2B.Add(new Vector2(178, 224)); l_v2B.Add(new Vector2(184, 224));
                                l_v2B.Add(new Vector2(186, 231)); l_v2B.Add(new Vector2(186, 239));
                                l_v2B.Add(new Vector2(187, 247)); l_v2B.Add(new Vector2(191, 254));
                                l_v2B.Add(new Vector2(199, 256)); l_v2B.Add(new Vector2(208, 253));
                                l_v2B.Add(new Vector2(218, 257)); l_v2B.Add(new Vector2(220, 264));
                                l_v2B.Add(new Vector2(220, 271)); l_v2B.Add(new Vector2(227, 278));
                                l_v2B.Add(new Vector2(232, 286)); l_v2B.Add(new Vector2(236, 296));
                                l_v2B.Add(new Vector2(237, 307)); l_v2B.Add(new Vector2(238, 315));
                                // Each list holds points along one crack, read in pairs as
                                // segments for the smoke in state 1004. The list index must match
                                // the piece index in lxCracksAndPieces.
                                llv2CrackSmokeParticlePlaces.Add(l_v2B);

                                // List 1 for PartB has 19 points. With an odd count, the first
                                // burst stops at pair (16,17), and point 18 is used only by the
                                // second burst's last pair (17,18).
                                l_v2B = new List<Vector2>();
                                l_v2B.Add(new Vector2(352, 313)); l_v2B.Add(new Vector2(355, 304));
                                l_v2B.Add(new Vector2(359, 292)); l_v2B.Add(new Vector2(362, 279));
                                l_v2B.Add(new Vector2(364, 272)); l_v2B.Add(new Vector2(371, 268));
                                l_v2B.Add(new Vector2(376, 264)); l_v2B.Add(new Vector2(385, 264));
                                l_v2B.Add(new Vector2(392, 262)); l_v2B.Add(new Vector2(400, 263));
                                l_v2B.Add(new Vector2(408, 260)); l_v2B.Add(new Vector2(414, 253));
                                l_v2B.Add(new Vector2(421, 250)); l_v2B.Add(new Vector2(427, 249));
                                l_v2B.Add(new Vector2(432, 243)); l_v2B.Add(new Vector2(443, 242));
                                l_v2B.Add(new Vector2(453, 243)); l_v2B.Add(new Vector2(462, 245));
                                l_v2B.Add(new Vector2(469, 245));
                                llv2CrackSmokeParticlePlaces.Add(l_v2B);

                                // List 2 for PartC has 16 points. Since PartCBehind shares PartC's
                                // transform, this smoke serves both layers.
                                l_v2B = new List<Vector2>();
                                l_v2B.Add(new Vector2(268, 178)); l_v2B.Add(new Vector2(268, 198));
                                l_v2B.Add(new Vector2(275, 202)); l_v2B.Add(new Vector2(291, 204));
                                l_v2B.Add(new Vector2(291, 217)); l_v2B.Add(new Vector2(282, 220));
                                l_v2B.Add(new Vector2(281, 237)); l_v2B.Add(new Vector2(288, 247));
                                l_v2B.Add(new Vector2(315, 247)); l_v2B.Add(new Vector2(318, 259));
                                l_v2B.Add(new Vector2(344, 260)); l_v2B.Add(new Vector2(349, 231));
                                l_v2B.Add(new Vector2(364, 233)); l_v2B.Add(new Vector2(365, 244));
                                l_v2B.Add(new Vector2(374, 246)); l_v2B.Add(new Vector2(375, 263));
                                llv2CrackSmokeParticlePlaces.Add(l_v2B);

                                // List 3 for PartD has 15 points and is not selected by any
                                // release time in state 1004.
                                l_v2B = new List<Vector2>();
                                l_v2B.Add(new Vector2(178, 202)); l_v2B.Add(new Vector2(203, 203));
                                l_v2B.Add(new Vector2(218, 198)); l_v2B.Add(new Vector2(219, 185));
                                l_v2B.Add(new Vector2(216, 173)); l_v2B.Add(new Vector2(230, 170));
                                l_v2B.Add(new Vector2(262, 176)); l_v2B.Add(new Vector2(278, 174));
                                l_v2B.Add(new Vector2(292, 170)); l_v2B.Add(new Vector2(292, 160));
                                l_v2B.Add(new Vector2(291, 149)); l_v2B.Add(new Vector2(309, 145));
                                l_v2B.Add(new Vector2(324, 137)); l_v2B.Add(new Vector2(330, 126));
                                l_v2B.Add(new Vector2(333, 113));
                                llv2CrackSmokeParticlePlaces.Add(l_v2B);

                                // List 4 for PartE has 13 points. Its piece is the second
                                // released, at frame 30.
                                l_v2B = new List<Vector2>();
                                l_v2B.Add(new Vector2(379, 108)); l_v2B.Add(new Vector2(380, 115));
                                l_v2B.Add(new Vector2(383, 119)); l_v2B.Add(new Vector2(382, 127));
                                l_v2B.Add(new Vector2(387, 133)); l_v2B.Add(new Vector2(403, 136));
                                l_v2B.Add(new Vector2(415, 139)); l_v2B.Add(new Vector2(416, 147));
                                l_v2B.Add(new Vector2(424, 154)); l_v2B.Add(new Vector2(436, 158));
                                l_v2B.Add(new Vector2(445, 162)); l_v2B.Add(new Vector2(450, 167));
                                l_v2B.Add(new Vector2(467, 165));
                                llv2CrackSmokeParticlePlaces.Add(l_v2B);

                                l_v2B = new List<Vector2>();
                                // The sixth piece has only this placeholder pair, so its smoke is
                                // drawn at the origin.
                                l_v2B.Add(new Vector2(0, 0)); l_v2B.Add(new Vector2(0, 0));
                                llv2CrackSmokeParticlePlaces.Add(l_v2B);

                                ElmevoBattleBagman xB = Program.game._EntityMaster_GetBagmanOfType<ElmevoBattleBagman>();
                                // The battle background is taken down once the separate pieces
                                // replace it.
                                xB.rcBackground.Unregister();
                            }
                        }
                    }
                    #endregion
                    #region Fall More
                    else if (iElmevoCutsceneState == 1004)
                    {
                        // iT holds five release frames. Once released, a piece keeps falling every
                        // frame until state 1004 ends at 190, so later releases join pieces
                        // already in motion.
                        int[] iT = { 10, 30, 44, 54, 70 };
                        // Each release time in iT picks a piece by this map: pieces 0, 4, 1, 5 and
                        // 2, in that order. Only the first five entries are used because iT has
                        // five times.
                        int[] iEvenOdd = { 0, 4, 1, 5, 2, 3 };
                        // The players change animation at 20, 40 and 60 (to 1, then 3, then 2)
                        // while the pieces begin to drop.
                        if (iElmevoCutsceneCounter == 20)
                        {
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            { xPlayer.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying); }
                        }
                        if (iElmevoCutsceneCounter == 40)
                        {
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            { xPlayer.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying); }
                        }
                        if (iElmevoCutsceneCounter == 60)
                        {
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            { xPlayer.xEntity.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying); }
                        }

                        // The fall after n frames adds up to n(n+1)/32 px. Example: PartA,
                        // released at 10, has fallen 180 × 181 / 32 ≈ 1018 px by frame 190. PartC,
                        // released at 70, has fallen 120 × 121 / 32 ≈ 454 px by then.
                        for (int i = 0; i < iT.Length; i++)
                        {
                            if (iElmevoCutsceneCounter >= iT[i])
                            {
                                int Item = iEvenOdd[i];


                                // The index refers to the order of lxCracksAndPieces built in
                                // state 1003: PartA, B, C, D, E, F, then PartCBehind. The smoke
                                // lists in llv2CrackSmokeParticlePlaces follow the same order.
                                SortedAnimated xCrack = lxCracksAndPieces[Item];

                                // iState counts frames since this piece was released. It drives
                                // both its smoke bursts and its fall.
                                int iState = iElmevoCutsceneCounter - iT[i];

                                // Smoke bursts fire at iState 1 and 16, two puffs of smoke per
                                // piece.
                                if (iState <= 30 && iState % 15 == 1)
                                {
                                    // With bursts at iState 1 and 16, PartA (released at 10)
                                    // smokes at frames 11 and 26, and PartC (released at 70) at 71
                                    // and 86.
                                    List<Vector2> v2Places = llv2CrackSmokeParticlePlaces[Item];
                                    // Points are taken in pairs. The first burst starts at index 0
                                    // and the second at index 1, so the second burst covers the
                                    // segments in between. Each puff is placed at a random point
                                    // 10% to 100% of the way along its segment.
                                    for (int v2Place = iState < 15 ? 0 : 1; v2Place < v2Places.Count - 1; v2Place += 2)
                                    {
                                        Vector2 v2ShowAtPlace = Vector2.Lerp(v2Places[v2Place], v2Places[v2Place + 1], (float)CAS.RandomInVisual.NextDouble() * 0.9f + 0.1f);
                                        // GraySmokeA and GraySmokeB each have a one-half chance
                                        // per puff.
                                        SortedAnimated.SortedAnimatedEffects ee = SortedAnimated.SortedAnimatedEffects.Particle_GraySmokeA;
                                        if (CAS.RandomInVisual.Next(2) == 0)
                                        { ee = SortedAnimated.SortedAnimatedEffects.Particle_GraySmokeB; }

                                        // The puff is moved by one random direction vector before
                                        // being added, so puffs from the same segment do not line
                                        // up exactly.
                                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2ShowAtPlace + Utility.RandomizeVector2Direction(CAS.RandomInVisual), ee, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    }
                                }
                                
                                // The step grows by 1/16 px each frame, so the piece accelerates.
                                // Sixteen frames after release it moves 1 px per frame.
                                xCrack.xTransform.v2Pos.Y += (iState) / 16f;
                            }
                        }

                        // The shake runs through the first 120 frames of this state.
                        if (iElmevoCutsceneCounter <= 120)
                        { CAS.Camera.SetShake(35); }

                        // 70 + 120 = frame 190. Here the remaining platform is swapped for flying
                        // fragments and the players start to fall.
                        if (iElmevoCutsceneCounter == iT[iT.Length - 1] + 120)
                        {
                            // Adding 73 to the animation direction selects the falling animation.
                            // State 1006 treats 73 to 76 as this falling set when it swaps players
                            // onto the hand animation.
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            { xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort)(xPlayer.xEntity.byAnimationDirection + 73), Animation.CancelOptions.IgnoreIfPlaying); }
                            // Player colliders are switched off so nothing stops the fall through
                            // where the platform was.
                            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                            { xPlayer.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All); }
                            iElmevoCutsceneCounter = 0;
                            iElmevoCutsceneState = 1005;

                            // Every platform piece, PartCBehind included, is marked for
                            // destruction here as the fragments below take their place.
                            foreach (SortedAnimated x in lxCracksAndPieces)
                            { x.bToBeDestroyed = true; }

                            // Seventeen fixed points across the platform's middle. Each gets a
                            // spore burst, a poof pushed 5 to 15 px in a random direction, and a
                            // rock flying in a random direction.
                            List<Vector2> xFakePos = new List<Vector2>() { new Vector2(343, 125), new Vector2(367, 121), new Vector2(321, 153),
                                                                           new Vector2(350, 159), new Vector2(381, 154), new Vector2(303, 172),
                                                                           new Vector2(332, 174), new Vector2(366, 165), new Vector2(285, 188),
                                                                           new Vector2(317, 195), new Vector2(354, 192), new Vector2(306, 210),
                                                                           new Vector2(337,209), new Vector2(303, 230), new Vector2(328, 239),
                                                                           new Vector2(352, 216), new Vector2(377, 228) };

                            for (int i = 0; i < xFakePos.Count; i++)
                            {
                                SortedAnimated xS = Program.game._EffectMaster_AddEffect(new SortedAnimated(xFakePos[i], SortedAnimated.SortedAnimatedEffects.ExplosionMossSpore, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                // A time warp from 0.5 to 1.5 makes each burst play at its own
                                // speed, so the 17 bursts do not pulse in step.
                                xS.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.5f + (float)CAS.RandomInVisual.NextDouble() * 1f;

                                xS = Program.game._EffectMaster_AddEffect(new SortedAnimated(xFakePos[i] + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (5f + (float)CAS.RandomInVisual.NextDouble() * 10f), SortedAnimated.SortedAnimatedEffects.PoofEffectD, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                xS.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.5f + (float)CAS.RandomInVisual.NextDouble() * 1f;

                                SortedAnimated.SortedAnimatedEffects xEffect = SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockSmall;
                                int CrackNum = CAS.RandomInVisual.Next(3);
                                if (CrackNum == 0)
                                { xEffect = SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockMedium; }
                                else if (CrackNum == 1)
                                { xEffect = SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RockBig; }

                                // These rocks go into the Sorted layer with a random direction
                                // vector and a lifetime argument of 200, unlike the background
                                // rock rain of state 1003.
                                _Effect_MovingAnimated xEnd = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xFakePos[i], xEffect,
                                                                                            Utility.RandomizeVector2Direction(CAS.RandomInVisual), 200, 1, 1f, RenderMaster.SubRenderLayer.Sorted));
                                // The moving rocks use fall variant 4. The lifetime is 200 frames.
                                xEnd.iSlowFallVersion = 4;
                            }

                            CAS.Camera.SetShake(48);

                            // Y is scaled by 0.7 so the fragments spread more sideways than
                            // vertically.
                            Vector2 sv2Scale = new Vector2(1f, 0.7f);

                            {
                                // Big pieces get a length of 5 before the Y squash. Example:
                                // BigPieceA's (1, −4) normalizes to about (0.243, −0.970), × (1,
                                // 0.7) gives (0.243, −0.679), and × 5 gives about (1.21, −3.40).
                                float fScale = 5;
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/BigPieceA", new Vector2(310, 107), Utility.Normalize(new Vector2(1f, -4f)) * sv2Scale * fScale, 0.97f);
                                // BigPieceB: (3, −2) normalizes to about (0.832, −0.555). Squashed
                                // and scaled by 5 it becomes about (4.16, −1.94), mostly sideways
                                // to the right.
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/BigPieceB", new Vector2(404, 142), Utility.Normalize(new Vector2(3f, -2f)) * sv2Scale * fScale, 0.97f);
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/BigPieceC", new Vector2(371, 209), Utility.Normalize(new Vector2(4f, 3f)) * sv2Scale * fScale, 0.97f);
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/BigPieceD", new Vector2(280, 215), Utility.Normalize(new Vector2(-3f, 4f)) * sv2Scale * fScale, 0.97f);
                                // BigPieceE and BigPieceF move purely sideways, (−5, 0) and (5,
                                // 0), because a zero Y component is unchanged by the 0.7 squash.
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/BigPieceE", new Vector2(267, 143), Utility.Normalize(new Vector2(-5f, 0f)) * sv2Scale * fScale, 0.97f);
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/BigPieceF", new Vector2(456, 165), Utility.Normalize(new Vector2(5f, 0f)) * sv2Scale * fScale, 0.97f);
                            }
                            {
                                // Medium pieces use a length of 4. Example: PieceA's (−5, −4)
                                // normalizes to about (−0.781, −0.625) and ends near (−3.12,
                                // −1.75).
                                float fScale = 4;
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/PieceA", new Vector2(316, 168), Utility.Normalize(new Vector2(-5f, -4f)) * sv2Scale * fScale, 0.97f);
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/PieceB", new Vector2(376, 168), Utility.Normalize(new Vector2(5f, -4f)) * sv2Scale * fScale, 0.97f);
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/PieceC", new Vector2(392, 195), Utility.Normalize(new Vector2(5f, 0f)) * sv2Scale * fScale, 0.97f);
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/PieceD", new Vector2(326, 205), Utility.Normalize(new Vector2(-5f, -3f)) * sv2Scale * fScale, 0.97f);
                            }
                            {
                                // Small pieces use 3 plus a random 0 to 1, so only they vary
                                // between runs. SmallPieceA's straight-up vector ends between (0,
                                // −2.1) and (0, −2.8).
                                float fScale = 3;
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/SmallPieceA", new Vector2(353, 177), Utility.Normalize(new Vector2(-0f, -4f)) * sv2Scale * (fScale + (float)CAS.RandomInVisual.NextDouble()), 0.97f);
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/SmallPieceB", new Vector2(381, 210), Utility.Normalize(new Vector2(5f, 2f)) * sv2Scale * (fScale + (float)CAS.RandomInVisual.NextDouble()), 0.97f);
                                QuickCreateMovingAnimated("Bkg/ZoneX_RogueLike/Endgame/ElmevoPlatform/FinalBreak/SmallPieceC", new Vector2(350, 220), Utility.Normalize(new Vector2(-2f, 4f)) * sv2Scale * (fScale + (float)CAS.RandomInVisual.NextDouble()), 0.97f);
                            }

                            // The blast hole from state 1002 is destroyed on the same frame as the
                            // platform pieces it sat in.
                            xElmevoBlastHole.bToBeDestroyed = true;
                        }
                    }
                    #endregion
                    #region Platform Breaks
                    else if (iElmevoCutsceneState == 1005)
                    {
                        // The fall speed is counter/10, capped at 8 from frame 80. By frame 40 the
                        // players have fallen (1 + … + 40)/10 = 82 px.
                        foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                        { xPlayer.xEntity.xTransform.v2Pos.Y += Math.Min(8, iElmevoCutsceneCounter / 10f); }

                        // With the ElmevoLanding1 flag, the scene fades to black at frame 40 and
                        // moves to state 1999. Without it, the giant-hand scene is set up.
                        if (CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.ElmevoLanding1))
                        {
                            // This is the only place in the method that sets bBreak to true,
                            // holding the script. State 1999 clears it 30 frames after it is
                            // entered.
                            if (iElmevoCutsceneCounter == 40)
                            {
                                Program.game.xCutsceneMaster.bBreak = true;

                                //Fade to black
                                {
                                    // The black rectangle uses the static camera so it covers the
                                    // screen regardless of world scrolling.
                                    rcDarkness = new RectangleRenderComponent(new Rectangle(0, 0, 640, 320 + 40), Color.Black);
                                    rcDarkness.xCamera = CAS.StaticCamera;
                                    Program.game.xRenderMaster.RegisterAboveSorted(rcDarkness);
                                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(rcDarkness, 120, 1, 0, 0), true);
                                }
                            }
                            // The state moves on 40 frames after the fade starts. The fade keeps
                            // running as a watcher, independent of the state.
                            if (iElmevoCutsceneCounter == 80)
                            {
                                iElmevoCutsceneState = 1999;
                                iElmevoCutsceneCounter = 0;
                            }
                        }
                        else
                        {
                            if (iElmevoCutsceneCounter == 40)
                            {
                                // The camera moves 550 px down to where the giant hand and body
                                // are placed.
                                CAS.Camera.OverrideViewPort(CAS.Camera.v2ViewPort + new Vector2(0, 320 + 230), 6);

                                // Elmevo is prepared for the hand scene: animation 2000, no render
                                // offset, colliders off, placed at (320, 780) and fully
                                // transparent. State 1007 fades it in.
                                Enemy xElmevo = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy;
                                xElmevo.xRenderComponent.SwitchAnimation(2000);
                                xElmevo.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                                xElmevo.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                                xElmevo.xTransform.v2Pos = new Vector2(320, 780);
                                xElmevo.xRenderComponent.fVirtualHeight = -20;
                                (xElmevo.xRenderComponent as GoddessRenderComponent).fHairSpeed = 1;
                                xElmevo.xRenderComponent.fAlpha = 0;

                                Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
                                {
                                    dixAnim = new Dictionary<ushort, Animation>();

                                    // The body sprite takes Elmevo's position, starts transparent
                                    // and tinted to 60% white, and stays after its animation ends.
                                    // State 1007 overwrites its colour and raises its alpha
                                    // together with Elmevo's.
                                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/BodyChill"), new Vector2(99, 110 - 108),
                                        4, 1, 199, 136, 0, 0, 3, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                }

                                xElmevoEndBody = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xElmevo.xTransform.v2Pos,
                                    0, dixAnim));
                                xElmevoEndBody.xRenderComponent.cColor = Color.White * 0.6f;
                                xElmevoEndBody.bDestroyAtEnd = false;
                                xElmevoEndBody.xRenderComponent.fVirtualHeight = -20;
                                xElmevoEndBody.xRenderComponent.fAlpha = 0;

                                {
                                    dixAnim = new Dictionary<ushort, Animation>();
                                    // The main hand holds key 0, the catch, and keys 2 to 4, the
                                    // crush sequence that state 1020 plays at 90, 180 and 250. Key
                                    // 2 calls CreateElmevoOverlayFingers and
                                    // CreateElmevoCrushEffect through TriggerAtStart criteria 6
                                    // and 7.
                                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Catch/Catch"), new Vector2(54, 49), 4, 8, 92, 69, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                    dixAnim[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Crush/Down"), new Vector2(54, 62), 4, 12, 104, 41 * 2, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, 6), new AnimInsEvent(CreateElmevoOverlayFingers)),
                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, 7), new AnimInsEvent(CreateElmevoCrushEffect)));
                                    dixAnim[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Crush/Down"), new Vector2(54, 62), 4, 21, 104, 41 * 2, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 13)));

                                    dixAnim[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Crush/Down"), new Vector2(54, 62), 4, 32, 104, 41 * 2, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 22)));

                                    // The catching hand starts under the average X of all players.
                                    // This divides by the player count.
                                    float fMaxPos = 0;
                                    foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
                                    { fMaxPos += xPlayer.xEntity.xTransform.v2Pos.X; }
                                    fMaxPos /= Program.game.dixPlayers.Count;

                                    // The hand is placed 26 px below Elmevo, at Y 806. State 1006
                                    // builds the players' slots from this position every frame.
                                    xElmevoEndHand = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(fMaxPos, xElmevo.xTransform.v2Pos.Y + 26),
                                        0, dixAnim));
                                    xElmevoEndHand.bDestroyAtEnd = false;
                                    xElmevoEndHand.xRenderComponent.fVirtualHeight = -40;

                                    dixAnim = new Dictionary<ushort, Animation>();
                                    // A mirrored catch hand at (479, 805) becomes
                                    // lxExtraElmevoHands[0]. State 1007 opens it with key 1 and
                                    // attaches the bishop to its bobbing.
                                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Catch/Catch"), new Vector2(54, 49), 4, 1, 92, 69, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                    dixAnim[0].enSpriteEffect = SpriteEffects.FlipHorizontally;
                                    dixAnim[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Catch/Catch"), new Vector2(54, 49), 4, 8, 92, 69, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                    dixAnim[1].enSpriteEffect = SpriteEffects.FlipHorizontally;
                                    SortedAnimated xNewHand = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(479, 805),
                                        0, dixAnim));
                                    xNewHand.bDestroyAtEnd = false;
                                    xNewHand.xRenderComponent.fVirtualHeight = -18;
                                    lxExtraElmevoHands.Add(xNewHand);
                                }
                                {
                                    dixAnim = new Dictionary<ushort, Animation>();
                                    // Two open hands are placed at (97, 716) and (538, 713) as
                                    // extra hands 1 and 2, the second one mirrored.
                                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Hand"), new Vector2(30, 39), 4, 1, 65, 64, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                    // The extra hands are placed statically. Their bobbing comes
                                    // from the shared loop at the end of Update.
                                    SortedAnimated xExtraHand = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(140 - 29, 180 + 557) + new Vector2(-14, -21), 0, dixAnim));
                                    xExtraHand.bDestroyAtEnd = false;
                                    xExtraHand.xRenderComponent.fVirtualHeight = -18;
                                    lxExtraElmevoHands.Add(xExtraHand);

                                    dixAnim = new Dictionary<ushort, Animation>();
                                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Hand"), new Vector2(35, 39), 4, 1, 65, 64, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                    dixAnim[0].enSpriteEffect = SpriteEffects.FlipHorizontally;
                                    xExtraHand = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(534, 180 + 557) + new Vector2(4, -24), 0, dixAnim));
                                    xExtraHand.bDestroyAtEnd = false;
                                    xExtraHand.xRenderComponent.fVirtualHeight = -18;
                                    lxExtraElmevoHands.Add(xExtraHand);

                                    dixAnim = new Dictionary<ushort, Animation>();
                                    // Two catch hands turned a quarter turn in opposite directions
                                    // are placed at (169, 639) and (465, 618) as extra hands 3 and
                                    // 4.
                                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Catch/Catch"), new Vector2(54, 49), 4, 1, 92, 69, 92 * 2, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                    xExtraHand = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(89 * 2, 664) + new Vector2(-9, -25), 0, dixAnim));
                                    xExtraHand.bDestroyAtEnd = false;
                                    xExtraHand.xRenderComponent.fRotation = MathHelper.PiOver2;
                                    xExtraHand.xRenderComponent.fVirtualHeight = -18;
                                    lxExtraElmevoHands.Add(xExtraHand);

                                    dixAnim = new Dictionary<ushort, Animation>();
                                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Giga/Hands/Catch/Catch"), new Vector2(54, 49), 4, 1, 92, 69, 92 * 2, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                    dixAnim[0].enSpriteEffect = SpriteEffects.FlipHorizontally;
                                    xExtraHand = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(231 * 2, 664) + new Vector2(3, -46), 0, dixAnim));
                                    xExtraHand.bDestroyAtEnd = false;
                                    xExtraHand.xRenderComponent.fRotation = -MathHelper.PiOver2;
                                    xExtraHand.xRenderComponent.fVirtualHeight = -18;
                                    lxExtraElmevoHands.Add(xExtraHand);
                                }
                            }
                            // State 1006 begins 40 frames after the hand scene is built.
                            if (iElmevoCutsceneCounter == 80)
                            {
                                iElmevoCutsceneCounter = 0;
                                iElmevoCutsceneState = 1006;
                            }
                        }
                    }
                    else if (iElmevoCutsceneState == 1006)
                    {
                        //Move the players with the hand, because we don't want any weirdness (lined up and move along)
                        {
                            List<PlayerView> xNL = new List<PlayerView>();
                            // ToList copies the values into a new list, so the removals below
                            // empty that copy and leave dixPlayers untouched.
                            List<PlayerView> xOP = Program.game.dixPlayers.Values.ToList();
                            for (int i = 0; i < xOP.Count; i++)
                            {
                                // iAt ends just after the last player in xNL whose X is not
                                // greater. The scan breaks at the first larger X, which keeps the
                                // list sorted as it grows.
                                int iAt = 0;
                                for (int j = 0; j < xNL.Count; j++)
                                {
                                    if (xOP[i].xEntity.xTransform.v2Pos.X < xNL[j].xEntity.xTransform.v2Pos.X)
                                    { break; }
                                    else
                                    { iAt = j + 1; }
                                }

                                xNL.Insert(iAt, xOP[i]);
                                // Removing the player just placed and stepping i back drains xOP
                                // one entry per pass. Each player lands in xNL after every player
                                // whose X is not greater, so xNL ends sorted by X from left to
                                // right and ties keep their original order.
                                xOP.RemoveAt(i);i--;
                            }

                            float iFullDistance = 50;
                            // The 50 px span is split into players + 1 gaps so the players sit
                            // evenly inside it. With 2 players the gap is 50 / 3 ≈ 16.7, so the
                            // slots are at hand X − 25 + 16.7 and hand X − 25 + 33.3.
                            float fDistance = iFullDistance / (Program.game.dixPlayers.Count + 1);
                            float fStart = (xElmevoEndHand.xTransform.v2Pos.X - iFullDistance / 2f) + fDistance;
                            // The horizontal step is 0.5 px per frame, so a player 10 px from its
                            // slot takes 20 frames to reach it.
                            float fUpAndDown = 0.5f;

                            // The else branch only ever adds 8 to Y, moving each player down until
                            // it is within 8 px of its slot, where it snaps.
                            float fMoveUpAndDownSpeedMax = 8;
                            // Vertical offsets from the slot line by sorted position: 0, −4, +5
                            // and −2 px.
                            float[] fMoveAtDown = { 0, -4, 5, -2 };
                            int iCountPut = 0;

                            for (int i = 0; i < xNL.Count; i++)
                            {
                                PlayerView xP = xNL[i];
                                
                                {
                                    // dX is recomputed every frame from the hand's current X, so
                                    // the slots follow the hand if it moves.
                                    float dX = fStart + (fDistance * i);
                                    // X moves at only 0.5 px per frame and snaps once within that
                                    // step, so it never overshoots the slot.
                                    if (MathHelper.Distance(dX, xP.xEntity.xTransform.v2Pos.X) <= fUpAndDown)
                                    { xP.xEntity.xTransform.v2Pos.X = dX; }
                                    else
                                    { xP.xEntity.xTransform.v2Pos.X += ((dX > xP.xEntity.xTransform.v2Pos.X) ? 1 : -1) * fUpAndDown; }
                                }

                                {
                                    // The slot line is 15 px above the hand's position, Y 791 for
                                    // the hand at 806.
                                    float dYBase = xElmevoEndHand.xTransform.v2Pos.Y - (15);
                                    // fMoveAtDown has only four entries and is indexed by the
                                    // player's place in the sorted list, so this staggering
                                    // assumes at most four players.
                                    float dY = dYBase + fMoveAtDown[i];
                                    // Y moves up to 8 px per frame. Once within that distance it
                                    // snaps to the slot and counts as placed.
                                    if (MathHelper.Distance(dY, xP.xEntity.xTransform.v2Pos.Y) <= fMoveUpAndDownSpeedMax)
                                    {
                                        xP.xEntity.xTransform.v2Pos.Y = dY;
                                        // iCountPut counts snaps on this frame only and restarts
                                        // at 0 every frame. A player that is placed and one still
                                        // moving are told apart each frame.
                                        iCountPut++;

                                        // Players still in animations 73 to 76 (set when the
                                        // platform broke) switch to 87 once they land on the hand.
                                        if (Utility.IsWithinRange(xP.xEntity.xRenderComponent.iActiveAnimation,
                                            73, 76))
                                        { xP.xEntity.xRenderComponent.SwitchAnimation(87, Animation.CancelOptions.IgnoreIfPlaying); }
                                    }
                                    else
                                    { xP.xEntity.xTransform.v2Pos.Y += fMoveUpAndDownSpeedMax; }
                                }
                            }

                            // The counter is compared with CAS.NumberOfPlayers rather than the
                            // dictionary count. The state only advances on a frame where every
                            // player snapped onto their Y slot.
                            if (iCountPut == CAS.NumberOfPlayers)
                            {
                                iElmevoCutsceneCounter = 0;
                                iElmevoCutsceneState = 1007;

                                CAS.SoundSystem.PlaySong("ArcadeModeEndingAmbience", true);

                                // Setting 1 starts the bobbing. The Other region then increments
                                // it every frame and drives the hand's Y offset from it.
                                iElmevoEndHandBobbing = 1;

                                foreach (PlayerView xP in Program.game.dixPlayers.Values)
                                {
                                    // Each player gets a watcher matching the hand's render
                                    // offset, so the bob moves players and hand together. These
                                    // watchers are added here and not removed in this method.
                                    Program.game._EntityMaster_AddWatcher(new MatchRenderOffsetWatcher(xElmevoEndHand.xRenderComponent, xP.xEntity.xRenderComponent), true);
                                }
                            }
                        }
                    }
                    #endregion
                    #region After Hand Placed
                    else if (iElmevoCutsceneState == 1007)
                    {
                        // While the camera override speed is at least 0.5, it shrinks by 5.5% each
                        // frame.
                        if (CAS.Camera.fOverrideMoveSpeed >= 0.5f)
                        {
                            // Example: a speed of 2.0 drops below 0.5 after 25 frames (2 ×
                            // 0.945^25 ≈ 0.49) and then stays at that value.
                            CAS.Camera.fOverrideMoveSpeed *= 0.945f;
                        }

                        //Hand Moving Forward!
                        if (iElmevoCutsceneCounter >= 60 && iElmevoCutsceneCounter <= 60 + 100)
                        {
                            // The X change of the hand this frame is applied to every player
                            // afterwards, so the players ride along.
                            float fD = xElmevoEndHand.xTransform.v2Pos.X;
                            
                            //Dest
                            float fTowards = 320 - 149 + 2;
                            float fMoveTowardsMax = 3;

                            // Easing: 4% of the remaining distance, at most 3 px per frame. With
                            // 100 px left the step is 3 px; with 25 px left it is 1 px.
                            float fDest = MathHelper.Min(fMoveTowardsMax, MathHelper.Distance(xElmevoEndHand.xTransform.v2Pos.X, fTowards) * 0.04f);
                            // Subtracting means the hand only moves left in this window, eased
                            // toward X 173 for frames 60 to 160.
                            xElmevoEndHand.xTransform.v2Pos.X -= fDest;

                            foreach (PlayerView xP in Program.game.dixPlayers.Values)
                            { xP.xEntity.xTransform.v2Pos.X += (xElmevoEndHand.xTransform.v2Pos.X - fD); }
                        }

                        // iFrameAppear is 130. From 60 to 129 Elmevo and the body are black, with
                        // alpha rising 0.02 a frame, which reaches full opacity about 50 frames
                        // in. From 130 the colour turns from black to white.
                        int iFrameAppear = 60 + 70;
                        {
                            if (iElmevoCutsceneCounter == iFrameAppear)
                            { CAS.SoundSystem.PlayInterfaceCue("Elmevo_End_ElmevoAppear"); }

                            // From frame 130 the colour lerps from black to white over 60 frames.
                            // The body copies it so both match.
                            if (iElmevoCutsceneCounter >= iFrameAppear)
                            {
                                Enemy xElmevo = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy;

                                // Math.Min caps the blend at 1, so from frame 190 Elmevo and the
                                // body stay white.
                                float dPct = (float)Math.Min(1, (iElmevoCutsceneCounter - iFrameAppear) / 60f);
                                xElmevo.xRenderComponent.cColor = Color.Lerp(Color.Black, Color.White, dPct);
                                xElmevoEndBody.xRenderComponent.cColor = xElmevo.xRenderComponent.cColor;
                            }
                            else if (iElmevoCutsceneCounter >= 60)
                            {
                                Enemy xElmevo = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy;
                                xElmevo.xRenderComponent.cColor = Color.Black;
                                xElmevoEndBody.xRenderComponent.cColor = Color.Black;
                                // Only Elmevo's alpha is tested. The body's alpha rises in step
                                // with it because both started at 0 in state 1005.
                                if (xElmevo.xRenderComponent.fAlpha < 1)
                                {
                                    xElmevo.xRenderComponent.fAlpha += 0.02f;
                                    xElmevoEndBody.xRenderComponent.fAlpha += 0.02f;
                                }
                            }
                        }

                        // iFrameAppear = 130, so the hand opens at 268. The extra hand starts
                        // opening 50 frames earlier, at 218.
                        int iFrameOpen = iFrameAppear + 138;
                        if (iElmevoCutsceneCounter == iFrameOpen - 50)
                        {
                            // Extra hand 0 is the mirrored catch hand at (479, 805). Switching it
                            // to key 1 plays its opening with the cue, 50 frames before the bishop
                            // arrives.
                            lxExtraElmevoHands[0].xRenderComponent.AsAnimated().SwitchAnimation(1);
                            CAS.SoundSystem.PlayInterfaceCue("Elmevo_End_OpenHand");
                        }
                        if (iElmevoCutsceneCounter == iFrameOpen)
                        {
                            CAS.SoundSystem.PlayInterfaceCue("Bishop_Appear");

                            foreach (PlayerView xP in Program.game.dixPlayers.Values)
                            {
                                xP.xEntity.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                            }

                            //Bishop Arrivededed
                            SortedAnimated xBishop = Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"] as SortedAnimated;
                            // The bishop, hidden since state 1, is reset to animation 0, made
                            // opaque, and placed at (468, 785), beside the opened hand.
                            xBishop.xRenderComponent.AsAnimated().SwitchAnimation(0);
                            xBishop.xRenderComponent.fAlpha = 1;
                            xBishop.xRenderComponent.fVirtualHeight = 50;
                            xBishop.xTransform.v2Pos = new Vector2(468, 785);

                            // The bishop copies the first extra hand's bobbing offset so it
                            // appears to sit on that hand.
                            Program.game._EntityMaster_AddWatcher(new MatchRenderOffsetWatcher( lxExtraElmevoHands[0].xRenderComponent, xBishop.xRenderComponent), true);

                            // The arrival smoke is given virtual height 60, ten above the bishop's
                            // 50.
                            Program.game._EffectMaster_AddEffect(new SortedAnimated(xBishop.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 60;

                        }
                        // At frame 328 the bishop switches to animation 20, and 60 frames later
                        // the script is released.
                        if (iElmevoCutsceneCounter == iFrameOpen + 60)
                        {
                            (Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"] as SortedAnimated).xRenderComponent.AsAnimated().SwitchAnimation(20);
                        }

                        if (iElmevoCutsceneCounter == iFrameOpen + 120)
                        {
                            // 268 + 120 = frame 388, where the cutscene is released.
                            Program.game.xCutsceneMaster.bBreak = false;
                        }
                    }
                    #endregion
                    #region Dick Move
                    else if (iElmevoCutsceneState == 1020)
                    {
                        // At frame 30 the smirk animation 2020 and its cue start together, before
                        // the hand moves.
                        if (iElmevoCutsceneCounter == 30)
                        {
                            Enemy xElmevo = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy;
                            xElmevo.xRenderComponent.SwitchAnimation(2020);
                            CAS.SoundSystem.PlayInterfaceCue("Elmevo_End_SmirkAndCrush");
                        }

                        // For frames 60 to 90, the hand eases right toward X 220 with the same 4%,
                        // at most 3 px rule, and carries the players with it.
                        if (iElmevoCutsceneCounter >= 60 && iElmevoCutsceneCounter <= 60 + 30)
                        {
                            // The same easing is used in the other direction. Example: from X 173
                            // the first step is 47 × 0.04 ≈ 1.9 px, and each later step is smaller
                            // as the gap to 220 shrinks.
                            float fD = xElmevoEndHand.xTransform.v2Pos.X;

                            //Dest
                            float fTowards = 320 - 100;
                            float fMoveTowardsMax = 3;

                            float fDest = MathHelper.Min(fMoveTowardsMax, MathHelper.Distance(xElmevoEndHand.xTransform.v2Pos.X, fTowards) * 0.04f);
                            xElmevoEndHand.xTransform.v2Pos.X += fDest;

                            foreach (PlayerView xP in Program.game.dixPlayers.Values)
                            { xP.xEntity.xTransform.v2Pos.X += (xElmevoEndHand.xTransform.v2Pos.X - fD); }
                        }

                        // The crush begins at 90, the last frame of the eased move, and the
                        // ambience song is stopped on the same frame.
                        if (iElmevoCutsceneCounter == 90)
                        {
                            xElmevoEndHand.xRenderComponent.AsAnimated().SwitchAnimation(2);
                            CAS.SoundSystem.StopSong(true);
                        }

                        if (iElmevoCutsceneCounter == 90 + 90)
                        {
                            xElmevoEndHand.xRenderComponent.AsAnimated().SwitchAnimation(3);
                            CAS.SoundSystem.PlayInterfaceCue("Elmevo_End_FlipHandAndDrop");
                        }
                        if (iElmevoCutsceneCounter == 90 + 90 + 70)
                        {
                            xElmevoEndHand.xRenderComponent.AsAnimated().SwitchAnimation(4);
                        }
                        // 90 + 90 + 70 + 8 = frame 258. The drop ends and the falling spark takes
                        // over.
                        if (iElmevoCutsceneCounter == 90 + 90 + 70 + 8)
                        {
                            iElmevoCutsceneCounter = 0;
                            iElmevoCutsceneState = 1021;

                            // The spark light is created off-screen at (−100, −100) and placed on
                            // the next frame of state 1021.
                            xFallingSparkBackLight = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(-100, -100),
                                new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/FinalScene/LostSoul/LightC"), new Vector2(11, 11),
                                    4, 8, 22, 22, 0, 0, 15, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false)));
                            // The light loops and is fully opaque from its first frame. State 1030
                            // destroys it when the baby appears.
                            xFallingSparkBackLight.xRenderComponent.fAlpha = 1;
                        }
                    }
                    #endregion
                    #region FALLING!!!
                    else if (iElmevoCutsceneState == 1021)
                    {
                        // The spark falls from the hand at 0.75 px per frame. At frame 100 it is
                        // 75 px below.
                        Vector2 v2P = xElmevoEndHand.xTransform.v2Pos + new Vector2(0, iElmevoCutsceneCounter * 0.75f);
                        // The position is recomputed from the hand every frame rather than added
                        // to, so the spark follows the hand's current position plus its growing
                        // drop.
                        xFallingSparkBackLight.xTransform.v2Pos = v2P;

                        // Every 4 frames a glitter is added at the spark, pushed by a random
                        // direction times 2 times a random 0 to 1 factor.
                        if (iElmevoCutsceneCounter % 4 == 0)
                        { Program.game._EffectMaster_AddEffect(new SortedAnimated(v2P + 2f * Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble(),
                                                         SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva_AutoFade, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)); }

                        int TrackWait = 60;
                        // At 60 + 180 = frame 240 the credits song starts, queued to hand over to
                        // the music box without auto-looping.
                        if (iElmevoCutsceneCounter == TrackWait + 180)
                        {
                            CAS.SoundSystem.DisableAutoLoopForNext();
                            CAS.SoundSystem.PlayThisSongAfterNext("ZhamlaMusicBox");
                            CAS.SoundSystem.PlaySong("ArcadeModeCredits", true);
                        }
                        if (iElmevoCutsceneCounter == 60)
                        {
                            // A fresh camera detaches the darkness from the moving world camera,
                            // and it fades in above everything over 120 frames.
                            rcDarkness.xCamera = new Camera();

                            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcDarkness);
                            // Alpha is set to 0 before the fade-in watcher starts, so the darkness
                            // fades in from clear whatever alpha it had before.
                            rcDarkness.fAlpha = 0f;
                            Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(rcDarkness, 120, 1, 0, 0), true);
                        }

                        // At frame 260, Elmevo and the bishop are removed or moved off-screen,
                        // and the spark is raised above all layers for the caption phase.
                        if (iElmevoCutsceneCounter == TrackWait + 200)
                        {
                            xFallingSparkBackLight.xTransform.v2Pos = new Vector2(-100, -100);

                            iElmevoCutsceneState = 1022;
                            iElmevoCutsceneCounter = 0;

                            // The body is destroyed, but Elmevo is only moved to (−300, −200). The
                            // bishop is destroyed as well.
                            xElmevoEndBody.bToBeDestroyed = true;
                            Enemy xElmevo = CAS.GetNamedEntity(NPCCodex.NPCTypes.EndGame_Elmevo) as Enemy;
                            xElmevo.xTransform.v2Pos = new Vector2(-300, -200);

                            {
                                SortedAnimated xBishop = Program.game.xLevelMaster.dsxNamedEntities["IntroBishop"] as SortedAnimated;
                                xBishop.bToBeDestroyed = true;
                            }
                            CAS.Camera.OverrideViewPort(new Vector2(320, 239), -1);

                            xFallingSparkBackLight.xRenderComponent.Unregister();
                            // The spark is re-registered in the above-all layer, the same layer as
                            // the darkness and the captions that follow.
                            Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xFallingSparkBackLight.xRenderComponent);
                        }
                    }
                    #endregion
                    #region Lines
                    else if (iElmevoCutsceneState >= 1022 && iElmevoCutsceneState <= 1029)
                    {
                        int iAddZ = 51;
                        // The spark falls at 0.5 px per frame from Y 51. Each 70 px step (90, 160,
                        // 230, 300) is 140 frames apart, and the first caption comes after 180
                        // frames.
                        Vector2 v2P = new Vector2(318, iAddZ + iElmevoCutsceneCounter * 0.5f);
                        // The light is drawn 2 px above v2P. The glitter below uses v2P itself.
                        xFallingSparkBackLight.xTransform.v2Pos = v2P + new Vector2(0, -2);

                        // Glitter alternates every 4 frames: frozen glitter on multiples of 8, and
                        // fading winter glitter 4 frames later.
                        if (iElmevoCutsceneCounter % 4 == 0)
                        {
                            if (iElmevoCutsceneCounter % 8 == 0)
                            {
                                Program.game._EffectMaster_AddEffect(new SortedAnimated(v2P + 2f * Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble(),
                                                                 SortedAnimated.SortedAnimatedEffects.Glitter_Frozen, RenderMaster.SubRenderLayer.AboveAll, Level.WorldRegion.NotLoaded));
                            }
                            else if (iElmevoCutsceneCounter % 8 == 4)
                            {
                                SortedAnimated xFade = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2P + 2f * Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble(),
                                                                SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter, RenderMaster.SubRenderLayer.AboveAll, Level.WorldRegion.NotLoaded));

                                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xFade.xRenderComponent, 20, 40, xFade, 1, 0), true);
                            }
                        }

                        // The thresholds are Y 141, 211, 281 and 351, reached at counters 180,
                        // 320, 460 and 600.
                        if (v2P.Y >= iAddZ + 90)
                        {
                            // The state check lets each caption be created only once, even though
                            // its Y condition stays true on every frame after.
                            if (iElmevoCutsceneState == 1022)
                            {
                                iElmevoCutsceneState = 1023;
                                // Each caption gets its own camera and is added to
                                // lrcFinalFadeout, so state 1031 can fade all of them out
                                // together.
                                OutlineTextRenderComponent xC = new OutlineTextRenderComponent(lsEndingTexts[0], fontEndingTexts, new Vector2(320, 60), Color.White, Color.Black,
                                    new Vector2(0.5f, 0.5f));
                                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xC);
                                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xC, 80, 1, 0, 0), true);
                                lrcFinalFadeout.Add(xC);
                                xC.xCamera = new Camera();
                            }
                        }
                        if (v2P.Y >= iAddZ + 160)
                        {
                            if (iElmevoCutsceneState == 1023)
                            {
                                iElmevoCutsceneState = 1024;

                                // The captions sit at Y 60, 125, 190 and 255, 65 px apart, all
                                // centred on X 320 with origin (0.5, 0.5).
                                OutlineTextRenderComponent xC = new OutlineTextRenderComponent(lsEndingTexts[1], fontEndingTexts, new Vector2(320, 125), Color.White, Color.Black,
                                    new Vector2(0.5f, 0.5f));
                                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xC);
                                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xC, 80, 1, 0, 0), true);
                                lrcFinalFadeout.Add(xC);
                                xC.xCamera = new Camera();
                            }
                        }
                        if (v2P.Y >= iAddZ + 230)
                        {
                            if (iElmevoCutsceneState == 1024)
                            {
                                iElmevoCutsceneState = 1025;

                                OutlineTextRenderComponent xC = new OutlineTextRenderComponent(lsEndingTexts[2], fontEndingTexts, new Vector2(320, 190), Color.White, Color.Black,
                                    new Vector2(0.5f, 0.5f));
                                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xC);
                                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xC, 80, 1, 0, 0), true);
                                lrcFinalFadeout.Add(xC);
                                xC.xCamera = new Camera();
                            }
                        }
                        if (v2P.Y >= iAddZ + 300)
                        {
                            if (iElmevoCutsceneState == 1025)
                            {
                                iElmevoCutsceneState = 1026;

                                // lsEndingTexts must hold at least four entries, since index 3 is
                                // read for the last caption.
                                OutlineTextRenderComponent xC = new OutlineTextRenderComponent(lsEndingTexts[3], fontEndingTexts, new Vector2(320, 255), Color.White, Color.Black,
                                    new Vector2(0.5f, 0.5f));
                                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xC);
                                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xC, 80, 1, 0, 0), true);
                                lrcFinalFadeout.Add(xC);
                                xC.xCamera = new Camera();
                            }
                        }
                        // Y ≥ 51 + 329, that is 658 frames into this phase, ends the captions.
                        if (v2P.Y >= iAddZ + 360 - 31)
                        {
                            iElmevoCutsceneState = 1030;
                            iElmevoCutsceneCounter = 0;
                        }
                    }
                    else if (iElmevoCutsceneState == 1030)
                    {
                        if (iElmevoCutsceneCounter != 30)
                        {
                            // At frame 71 the spark is replaced by the baby, which starts
                            // invisible. A second copy without a shadow plays animation 5.
                            if (iElmevoCutsceneCounter == 71)
                            {
                                xFallingSparkBackLight.bToBeDestroyed = true;

                                {
                                    Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
                                    {
                                        // Baby key 0 is a mirrored idle loop, and key 1 expires to
                                        // 0. Key 5 uses the LightTransform texture, and keys 10,
                                        // 13 and 14 share the Cry texture. Keys 13 and 14 raise
                                        // AttackFrame events, and 14 also expires to 0.
                                        dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/Zhamla/Baby/Idle/Down"), new Vector2(11, 11), 4, 1, 20, 20, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                        dixAnim[0].enSpriteEffect = SpriteEffects.FlipHorizontally;

                                        dixAnim[1] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/Zhamla/Baby/Idle/Down"), new Vector2(11, 11), 4, 18, 20, 20, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Expire, 0)),
                                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart, 8, 3), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 6)));
                                        dixAnim[1].enSpriteEffect = SpriteEffects.FlipHorizontally;

                                        dixAnim[5] = new Animation(5, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/Zhamla/Baby/LightTransform/Down"), new Vector2(16, 15), 4, 28, 28, 28, 0, 0, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);

                                        dixAnim[10] = new Animation(10, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/Zhamla/Baby/Cry/Down"), new Vector2(11, 11), 4, 10, 18, 19, 0, 0, 18, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);
                                        dixAnim[13] = new Animation(13, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/Zhamla/Baby/Cry/Down"), new Vector2(11, 11), 4, 28, 18, 19, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 11)));
                                        dixAnim[14] = new Animation(14, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/Zhamla/Baby/Cry/Down"), new Vector2(11, 11), 4, 36, 18, 19, 0, 0, 18, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 29)),
                                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Expire, 0)));
                                    }

                                    // (320, 379) is just above where the spark stopped, at 51 +
                                    // 329 = 380.
                                    Vector2 v2Pos = new Vector2(320, 379);
                                    xZhamlaBebe = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, 0, dixAnim));
                                    xZhamlaBebe.bDestroyAtEnd = false;
                                    xZhamlaBebe.xRenderComponent.fVirtualHeight = 20;
                                    // The baby is registered under its NPC type so other code can
                                    // look it up by name.
                                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ZhamlaYoung] = xZhamlaBebe;
                                    xZhamlaBebe.xRenderComponent.Unregister();
                                    Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xZhamlaBebe.xRenderComponent);
                                    xZhamlaBebe.xRenderComponent.fAlpha = 0f;

                                    // The second copy starts on key 5 and is visible at once, so
                                    // the light transform shows while the real baby is still at
                                    // alpha 0. State 1031 fades the baby in at 120 and removes
                                    // this copy at 180.
                                    xZhamlaBebeNoShadow = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, 5, dixAnim));
                                    xZhamlaBebeNoShadow.bDestroyAtEnd = false;
                                    xZhamlaBebeNoShadow.xRenderComponent.fVirtualHeight = 20;
                                    xZhamlaBebeNoShadow.xRenderComponent.Unregister();
                                    Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xZhamlaBebeNoShadow.xRenderComponent);
                                }
                            }

                            // At frame 90 the next state begins.
                            if (iElmevoCutsceneCounter == 90)
                            {
                                iElmevoCutsceneState = 1031;
                                iElmevoCutsceneCounter = 0;
                            }
                        }
                    }
                    else if (iElmevoCutsceneState == 1031)
                    {
                        // At 60 every caption starts a 60-frame fade-out, which ends at 120 when
                        // the scene is swapped.
                        if (iElmevoCutsceneCounter == 60)
                        {
                            foreach (RenderComponent x in lrcFinalFadeout)
                            { Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(x, 60, 1, 0), true); }
                        }
                        // At frame 120 every world layer is emptied and the final scene is built
                        // from its background and sprite file.
                        if (iElmevoCutsceneCounter == 120)
                        {
                            // Five world lists are cleared directly, not by unregistering each
                            // component. The above-all layer is left alone, so the darkness and
                            // the baby remain.
                            Program.game.xRenderMaster.lxParallax.Clear();
                            Program.game.xRenderMaster.lxBackground.Clear();
                            Program.game.xRenderMaster.lxBelowSorted.Clear();
                            Program.game.xRenderMaster.lxSortedRenderComponents.Clear();
                            Program.game.xRenderMaster.lxAboveSorted.Clear();
                            
                            {
                                // The final background is placed at the origin with no offset and
                                // registered as the only background.
                                StaticRenderComponent rcShow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/ZoneX_RogueLike/Endgame/FinalScene/bkg"), new TransformComponent(Vector2.Zero));
                                rcShow.v2Offset = Vector2.Zero;
                                Program.game.xRenderMaster.RegisterBackground(rcShow);
                            }
                            {
                                int bX;
                                Program.game._LevelLoading_LoadElmevoSpriteFile("Bkg/ZoneX_RogueLike/Endgame/FinalScene/finalscene.gsf", false, Vector2.Zero, out bX);
                            }

                            {
                                // NewVariant picks the folder used in each of the first
                                // character's texture paths.
                                string NewVariant = "Collector Recolor";
                                {
                                    Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();

                                    {
                                        dixAnim = new Dictionary<ushort, Animation>();

                                        //Idle
                                        dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/GrampaJoe/" + NewVariant + "/Idle/Right"), new Vector2(22, 38),
                                            5, 1, 22 * 2, 43, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                                        dixAnim[0].enSpriteEffect = SpriteEffects.FlipHorizontally;

                                        //Walk
                                        dixAnim[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/GrampaJoe/" + NewVariant + "/Walk/Right"), new Vector2(22, 41),
                                            5, 8, 22 * 2, 23 * 2, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                                        dixAnim[1].enSpriteEffect = SpriteEffects.FlipHorizontally;

                                        // Keys 2 to 5 share the PickUp texture and differ only in
                                        // their sixth argument and their AttackFrame event.
                                        dixAnim[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/GrampaJoe/" + NewVariant + "/PickUpZhamla/PickUp"), new Vector2(23, 37),
                                            4, 7, 18 * 2, 21 * 2, 0, 0, 17, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);

                                        dixAnim[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/GrampaJoe/" + NewVariant + "/PickUpZhamla/PickUp"), new Vector2(23, 37),
                                            4, 14, 18 * 2, 21 * 2, 0, 0, 17, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 8)));

                                        dixAnim[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/GrampaJoe/" + NewVariant + "/PickUpZhamla/PickUp"), new Vector2(23, 37),
                                            4, 20, 18 * 2, 21 * 2, 0, 0, 17, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 15)));

                                        dixAnim[5] = new Animation(5, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/VIP/GrampaJoe/" + NewVariant + "/PickUpZhamla/PickUp"), new Vector2(23, 37),
                                            4, 34, 18 * 2, 21 * 2, 0, 0, 17, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.AttackFrame, 21)));
                                    }

                                    // xSizou is reused for each character. The named-entity table
                                    // keeps each instance, and the variable ends up holding the
                                    // last one.
                                    xSizou = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(700, 379), 1, dixAnim));
                                    xSizou.bDestroyAtEnd = false;
                                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou] = xSizou;

                                    dixAnim = new Dictionary<ushort, Animation>();

                                    //Idle
                                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 1/Mentor/Arcade Ending/Idle/Right"), new Vector2(11, 31),
                                        5, 1, 11 * 2, 35 * 1, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                                    dixAnim[0].enSpriteEffect = SpriteEffects.FlipHorizontally;
                                    
                                    //Walk
                                    dixAnim[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 1/Mentor/Arcade Ending/Walk/Right"), new Vector2(11, 31),
                                        5, 8, 11 * 2, 35 * 1, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                                    dixAnim[1].enSpriteEffect = SpriteEffects.FlipHorizontally;
                                    
                                    // Keys 2 and 3 reuse the idle and walk strips without
                                    // FlipHorizontally.
                                    dixAnim[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 1/Mentor/Arcade Ending/Idle/Right"), new Vector2(11, 31),
                                    5, 1, 11 * 2, 35 * 1, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);

                                    dixAnim[3] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Tai Ming/Zone 1/Mentor/Arcade Ending/Walk/Right"), new Vector2(11, 31),
                                    5, 8, 11 * 2, 35 * 1, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);

                                    // All three characters start at X 700 on key 1, the walk.
                                    // Their Y values are 379, 386 and 346.
                                    xSizou = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(700, 386), 1, dixAnim));
                                    xSizou.bDestroyAtEnd = false;
                                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Faita] = xSizou;

                                    dixAnim = new Dictionary<ushort, Animation>();
                                    //Idle
                                    dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/EndingCollector/Idle/Right"), new Vector2(12, 34),
                                        5, 1, 12 * 2, 39 * 1, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                                    dixAnim[0].enSpriteEffect = SpriteEffects.FlipHorizontally;

                                    //Walk
                                    dixAnim[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Roguelike/EndingCollector/Walk/Right"), new Vector2(12, 34),
                                        5, 8, 12 * 2, 39 * 1, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                                    dixAnim[1].enSpriteEffect = SpriteEffects.FlipHorizontally;

                                    xSizou = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(700, 346), 1, dixAnim));
                                    xSizou.bDestroyAtEnd = false;
                                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_CollectorCKrono] = xSizou;
                                }
                            }
                            // The baby fades in while the darkness fades out, both over 60 frames.
                            Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xZhamlaBebe.xRenderComponent, 60,1, 0, 0), true);
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(rcDarkness, 60, 1, 0), true);

                            // The script is released on the frame the final scene is built.
                            Program.game.xCutsceneMaster.bBreak = false;
                        }

                        // The shadowless copy is removed 60 frames after the scene appears.
                        if (iElmevoCutsceneCounter == 180)
                        { xZhamlaBebeNoShadow.bToBeDestroyed = true; }
                    }
                    else if (iElmevoCutsceneState == 1999)
                    {
                        // State 1999 only moves players down 8 px per frame and has no end state.
                        // It continues until another state value is set.
                        foreach (PlayerView v in Program.game.dixPlayers.Values)
                        { v.xEntity.xTransform.v2Pos.Y += 8; }

                        if (iElmevoCutsceneCounter == 30)
                        {
                            Program.game.xCutsceneMaster.bBreak = false;
                        }
                    }
                    #endregion
                    #region "Iris Fade"
                    else if (iElmevoCutsceneState == 2000 || iElmevoCutsceneState == 2002 || iElmevoCutsceneState == 2004)
                    {
                        float fMax = 6;
                        // iPr runs 0 to 1 over 6 frames. At counter 3 it is 0.5, so each bar
                        // covers 90 px of the 180 px half-screen.
                        float iPr = (iElmevoCutsceneCounter / (float)fMax);
                        // Zero and negative counters leave the bars as they are, so the pause
                        // after the previous stage shows no change.
                        if (iPr > 0)
                        {
                            // The top bar grows down from Y 0. The bottom bar's top edge rises
                            // from 360 by the same height, and its 300 px height runs past the
                            // screen.
                            rcEndBlinkTop.recRenderAt = new Rectangle(0, 0, 640, (int)(iPr * 180));
                            rcEndBlinkBot.recRenderAt = new Rectangle(0, 360 - (int)(iPr * 180), 640, 300);
                        }
                        // The cue plays once per closing stage, on counter 1, the first frame that
                        // changes the bars.
                        if (iElmevoCutsceneCounter == 1)
                        {
                            CAS.SoundSystem.PlayInterfaceCue("PuzzlePlateDown");
                        }

                        if (iElmevoCutsceneCounter >= fMax)
                        {
                            if (iElmevoCutsceneState == 2000)
                            {
                                // State 2000 destroys any pieces still in lxElmevoPieces and hides
                                // the HUD completely.
                                foreach (_Effect_MovingAnimated xEffect in lxElmevoPieces)
                                { xEffect.bToBeDestroyed = true; }
                                Program.game.fHUDRenderAlpha = 0f;
                            }
                            else if (iElmevoCutsceneState == 2002)
                            {
                                // Unregister removes the entry from this list, so the loop always
                                // takes index 0 until the list is empty.
                                while (Program.game.xRenderMaster.lxSortedRenderComponents.Count > 0)
                                { Program.game.xRenderMaster.lxSortedRenderComponents[0].Unregister(); }
                            }
                            else if (iElmevoCutsceneState == 2004)
                            {
                                ElmevoBattleBagman xGBBM = Program.game._EntityMaster_GetBagmanOfType<ElmevoBattleBagman>();
                                xGBBM.rcBackground.Unregister();
                            }
                            // This relies on the numbering: each closing state 2000/2002/2004 is
                            // followed by its opening state 2001/2003/2005, and 2006 is reached
                            // after 2005.
                            iElmevoCutsceneState++;
                            // A counter of −6 gives a short hold with the bars fully shut before
                            // they start opening again.
                            iElmevoCutsceneCounter = -(int)fMax;
                        }
                    }
                    else if (iElmevoCutsceneState == 2001 || iElmevoCutsceneState == 2003 || iElmevoCutsceneState == 2005)
                    {
                        float fMax = 6;
                        // This is the reverse of the closing ramp. At counter 3, iPr = 0.5 and the
                        // bars are back to 90 px.
                        float iPr = 1 - (iElmevoCutsceneCounter / (float)fMax);
                        // During the negative wait and the first frames, the bars keep their fully
                        // closed size from the previous stage.
                        if (iElmevoCutsceneCounter > 1)
                        {
                            // Example: at counter 2, 1 − 2/6 ≈ 0.667, so each bar is 120 px. At 6
                            // they are 0 and the view is fully open.
                            rcEndBlinkTop.recRenderAt = new Rectangle(0, 0, 640, (int)(iPr * 180));
                            rcEndBlinkBot.recRenderAt = new Rectangle(0, 360 - (int)(iPr * 180), 640, 300);
                        }

                        if (iElmevoCutsceneCounter >= fMax)
                        {
                            iElmevoCutsceneState++;

                            // The −14 start gives about 14 frames with the bars open before the
                            // next close begins.
                            iElmevoCutsceneCounter = -14;
                        }
                    }
                    else
                    {
                        if (iElmevoCutsceneState == 2006)
                        {
                            // In the final state the cutscene is released 35 frames after the last
                            // opening ends.
                            if (iElmevoCutsceneCounter == 30 + 5)
                            { Program.game.xCutsceneMaster.bBreak = false; }
                        }
                    }
                    #endregion
                }
                #endregion
                #region Other

                {
                    // Once started, the main hand bobs on a 120-frame sine with a 4 px amplitude.
                    // At count 30 it is +4 px, at 90 it is −4 px.
                    if (iElmevoEndHandBobbing >= 1)
                    {
                        iElmevoEndHandBobbing++;
                        int iMax = 120;
                        int iXCounter = iElmevoEndHandBobbing % iMax;
                        xElmevoEndHand.xRenderComponent.v2OffsetRenderPos.Y = (float)Math.Sin((iXCounter / (float)iMax) * Microsoft.Xna.Framework.MathHelper.TwoPi) * 4;
                    }

                    // The bobbing uses the global frame count. Each extra hand is 24 frames
                    // further along the cycle, so they bob out of step.
                    if (lxExtraElmevoHands.Count > 1)
                    {
                        // The test needs more than one extra hand. With the five made in state
                        // 1005, all of them bob, including hand 0, whose offset the bishop copies.
                        for (int i = 0; i < lxExtraElmevoHands.Count; i++)
                        {
                            int iMax = 120;
                            // The modulo runs before the cast to int, so the index stays within 0
                            // to 119. The offsets of hands 0 to 4 are 0, 24, 48, 72 and 96 frames.
                            int iXCounter = (int)((Program.game.xStateMaster.iInGameFrameUpdates + ((i) * 24)) % iMax);
                            lxExtraElmevoHands[i].xRenderComponent.v2OffsetRenderPos.Y = (float)Math.Sin((iXCounter / (float)iMax) * Microsoft.Xna.Framework.MathHelper.TwoPi) * 4;
                        }
                    }

                    for (int i = 0; i < lxClouds.Count; i++)
                    {
                        // Clouds drop 30 px per frame and are unregistered and dropped from the
                        // list past Y 1500. The i-- keeps the index in place after each removal.
                        lxClouds[i].xTransform.v2Pos.Y += 30;

                        if (lxClouds[i].xTransform.v2Pos.Y > 1500)
                        {
                            // Unregistering through the render master removes the cloud from
                            // whichever sorted list it was put in when it spawned.
                            Program.game.xRenderMaster.UnregisterRenderComponenent(lxClouds[i]);
                            lxClouds.RemoveAt(i--);
                        }
                    }

                }
                #endregion
            }
        }
	}
}
