/*
 * Runs a festival punching-machine strength game: a GUI arrow sweeps up a meter, the owning player
 * strikes with the Action button, and observers replay that strike when their own arrow reaches
 * the value received over the network. Update drives three counters each frame: iState for the
 * meter GUI and scripted effects, iPlayerResultState for the meter fill, bell, dialogue and retry
 * sequence, and iBagFlyState for a bag bouncing across the screen. Host instructions arrive
 * through OnInstruction; instruction 0 picks the owner and starts a round. Strike stores the arrow
 * value per player and try, and SendInfo sends it; the server re-sends every value it receives.
 * OnAdd and then PositionBellAndCreateChatBubbles must run before the first Update, because Update
 * uses the bell, the bag and both chat bubbles.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SoG;
using Game = SoG.Program;

namespace Bagmen
{
    /// <summary>
    /// Implements ICanHazInput so that ProcessInput runs while Game.game.xStolenInput points at
    /// this instance; only the owning, non-observer player is given that input.
    /// </summary>
    public class FestivalStrengthGameBagman : Bagman, ICanHazInput
    {
        /// <summary>
        /// Whether the local player is an observer.
        /// </summary>
        public bool bIsObserver = true;
       
        /// <summary>
        /// 1 for SUCCESS, 2 for FAIL
        /// </summary>
        public int iResult = -1;

        /// <summary>
        /// The Byte to the player who own this bagman.
        /// </summary>
        public byte byOwner = 100;

        /// <summary>
        /// Each received result from other players.
        /// Stores the LAST received bar pos.
        /// </summary>
        public Dictionary<byte, float> dbyfReceivedTruths = new Dictionary<byte,float>();
        /// <summary>
        /// Second-try counterpart of dbyfReceivedTruths, read when iCurrentPlayerTry is 1. A value
        /// of -1 can arrive here through the network message when the sender had no second try; the
        /// &gt;= 0 check in state 2 keeps observers from striking on it.
        /// </summary>
        public Dictionary<byte, float> dbyfReceivedTruthsSecondTry = new Dictionary<byte, float>();
        

        //Progress States:
        //0: Only occasional rolling beardles.
        //1: Transition to game scene.
        //2: Game in progress or result (Mem: iPlayerResultState is used to wait for the animation!)
        //3: Hit animation (iPlayerResultState is used to show the bag falling and animations)
        //4: Ni ends diag
        //5: Game Scene Closing down            
        public int iState;

        //AutoStates are for...
        //0: A player that is doing it regularly
        //1: A player doing the 100% hit. Will press after iCounter = 60 once arrow is float >= 0.85f
        //2: A player doing the 0% hit. Will press after iCounter = 90 once arrow is between 0.2f to 0.3f
        public int iAutoState;

        /// <summary>
        /// Frame counter for the current iState; each transition resets it to 0 so every state
        /// times itself from zero.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// 0 for the first try and 1 for the second; it picks which received-value dictionary is
        /// read and written. Result state 5 sets it to 1 when the score is not full, and
        /// instruction 0 resets it to 0.
        /// </summary>
        public int iCurrentPlayerTry;


        /// <summary>
        /// Besides the values listed, state 6 also exists: it plays the try-again dialogue and then
        /// restarts the meter with iState 1.
        /// </summary>
        public int iPlayerResultState; //0: None 1: Hitting the bag, 2: Waiting for bell animation, 3: bell falls/meter rises, 4: wait, 5: anim done (goes to 0)
        /// <summary>
        /// Frame counter within the current iPlayerResultState, reset on every change of that
        /// state.
        /// </summary>
        public int iPlayerResultCounter;

        /// <summary>
        /// 0: not flying at all
        /// 1: flying
        /// 2: bouncing back
        /// 3: flying
        /// </summary>
        public int iBagFlyState;

        /// <summary>
        /// Meter position from 0 to 1. In state 2 it rises 0.025 per frame, so one sweep lasts 40
        /// frames, and it wraps by subtracting 1 rather than resetting, which keeps any overshoot.
        /// </summary>
        public float fArrowProgress;

        /// <summary>
        /// Draws the meter through Render. Instruction 0 and the retry path register it, and iState
        /// 4 unregisters it at frame 30, when its fade has reached zero.
        /// </summary>
        public DelegateRenderComponent xRC;

        /// <summary>
        /// Meter background texture, loaded in OnAdd and drawn by Render around the fixed point
        /// (472, 177).
        /// </summary>
        public Texture2D txGUIBkg;
        /// <summary>
        /// Arrow texture, loaded in OnAdd; Render moves it vertically with fArrowProgress.
        /// </summary>
        public Texture2D txGUIArrow;

        /// <summary>
        /// Assigned from outside before PositionBellAndCreateChatBubbles and the result states run,
        /// since both read its transform and animation; result states 3 and 5 drive its meter frame
        /// through fPassedTicks.
        /// </summary>
        public SortedAnimated xPunchingMachine;
        /// <summary>
        /// Created hidden in OnAdd. It is shown when the meter starts filling and hidden again when
        /// the result ends; iStates 6, 10 and 11 move it.
        /// </summary>
        public SortedAnimated xPunchingMachineBell;
        /// <summary>
        /// Bag sprite for the flight that instruction 2 starts; hidden again when it leaves the
        /// screen at X 800.
        /// </summary>
        public SortedAnimated xPunchingMachineBag;

        /// <summary>
        /// Created only in PositionBellAndCreateChatBubbles. Update calls it without a null check,
        /// so that method has to run first or Update throws.
        /// </summary>
        private ChatbubbleRendercomponent xChatBubbleNi;
        /// <summary>
        /// Same lifetime rule as xChatBubbleNi; SanSays writes its text.
        /// </summary>
        private ChatbubbleRendercomponent xChatBubbleIchi;

        /// <summary>
        /// Kept so that StopMeterSound can stop the looping meter cue when the player strikes.
        /// </summary>
        public SoundSystem.CueWrapper cueMeterLoopSound;

        /// <summary>
        /// Loads the meter textures and creates the bell and bag effects at a placeholder
        /// off-screen position; the bell is hidden until a result is shown.
        /// </summary>
        public override void OnAdd()
        {
            // Only wraps Render here; nothing is drawn until instruction 0 registers it as a GUI
            // component.
            xRC = new DelegateRenderComponent(Render);
            ContentManager xRegionContent = CAS.RegionContent;
            txGUIBkg = xRegionContent.Load<Texture2D>("Bkg/Zone005_City/Festival/HitMachine/GUIBkg");
            txGUIArrow = xRegionContent.Load<Texture2D>("Bkg/Zone005_City/Festival/HitMachine/GUIPil");

            // The bell is placed properly later, relative to the machine, in
            // PositionBellAndCreateChatBubbles.
            xPunchingMachineBell = Game.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(-100f, -100f), //Position doesn't matter though, come back later
                SortedAnimated.SortedAnimatedEffects._Unique_Festival_PunchingMachine_Bell,
                RenderMaster.SubRenderLayer.Unregistered,
                Level.WorldRegion.NotLoaded));

            xPunchingMachineBag = Game.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(-100f, -100f), //Position doesn't matter though, come back later
                 SortedAnimated.SortedAnimatedEffects._Unique_Festival_PunchingMachine_FlyingBag,
                 RenderMaster.SubRenderLayer.Unregistered,
                 Level.WorldRegion.NotLoaded));
            // The bell starts invisible; result state 2 sets its alpha to 1 when the meter begins
            // to fill.
            xPunchingMachineBell.xRenderComponent.fAlpha = 0f;
            // Virtual heights are sort values for layering against other sprites; the bell's is
            // later lowered to 45 at the end of iState 11.
            xPunchingMachineBag.xRenderComponent.fVirtualHeight = 45f;
            xPunchingMachineBell.xRenderComponent.fVirtualHeight = 85f;
        }

        /// <summary>
        /// Called when state 2 begins and again each time the arrow wraps past 1, so the loop
        /// restarts with every sweep.
        /// </summary>
        public void PlayMeterSound()
        {
            cueMeterLoopSound = Game.game.xSoundSystem.PlayTrackableInterfaceCue("LoopingMeter");
        }

        /// <summary>
        /// The null check and reset make repeated calls harmless; DoAttack calls it on every
        /// strike.
        /// </summary>
        public void StopMeterSound()
        {
            if (cueMeterLoopSound != null)
            {
                cueMeterLoopSound.Stop();
                cueMeterLoopSound = null;
            }
        }

        /// <summary>
        /// We know the position of the punching machine only once it was positioned, so we have to do this after the world-loading cutscene is done
        /// </summary>
        public void PositionBellAndCreateChatBubbles()
        {
            // Places the bell at the machine position plus (-12, -36), so the machine must already
            // have its final position.
            xPunchingMachineBell.xTransform.SetBoth(xPunchingMachine.xTransform.v2Pos + new Vector2(-12f, -36f));

            // Anchored to the named NPC's transform; the dictionary indexer throws
            // KeyNotFoundException if that NPC is not in denxNamedEntities.
            xChatBubbleNi = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, Game.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Ni].xTransform, "Let's go!");
            Game.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xChatBubbleNi, true);
            xChatBubbleNi.xBubble.iPopupTimer = 80;
            xChatBubbleNi.xBubble.iDisplayTimer = 0;

            xChatBubbleIchi = new ChatbubbleRendercomponent(ChatbubbleRendercomponent.ChatTileSet.Regular, Game.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Ichi].xTransform, "Let's go!");
            Game.GetTheGame().xRenderMaster.RegisterGUIRenderComponent(xChatBubbleIchi, true);
            xChatBubbleIchi.xBubble.iPopupTimer = 80;
            xChatBubbleIchi.xBubble.iDisplayTimer = 0;
        }

        /// <summary>
        /// Looks up sStringID in the DialogueSnippets library and shows it in the xChatBubbleIchi
        /// bubble. The translation flag is set before RefreshBubble so the refresh uses it.
        /// </summary>
        public void SanSays(string sStringID)
        {
            string s = CAS.GetLibraryText(@"DialogueSnippets", sStringID);
            bool b = CAS.TranslationExists(@"DialogueSnippets", sStringID);
            xChatBubbleIchi.xBubble.sMessage = s;
            xChatBubbleIchi.bTranslated = b;
            xChatBubbleIchi.RefreshBubble();
        }

        /// <summary>
        /// Same lookup as SanSays, but shown in xChatBubbleNi; iState 4 and instruction 4 use it.
        /// </summary>
        public void NiSays(string sStringID)
        {
            string s = CAS.GetLibraryText(@"DialogueSnippets", sStringID);
            bool b = CAS.TranslationExists(@"DialogueSnippets", sStringID);
            xChatBubbleNi.xBubble.sMessage = s;
            xChatBubbleNi.bTranslated = b;
            xChatBubbleNi.RefreshBubble();
        }

        /// <summary>
        /// Set at the end of iState 4 from the owner's weapon category. It picks the wind-up delay
        /// before PlayerHitBag: 12 frames if true, 24 if false.
        /// </summary>
        public bool bCurrentUserIsOneHanded;

        /// <summary>
        /// Draws only while iState is 1 or more and only while xRC is registered; the alpha gives a
        /// fade in and out, and the scale squashes the meter during the strike.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            // Fade factor: in state 1 it rises as iCounter / 30, so frame 15 gives 0.5; in state 4
            // it falls, reaching 0 at frame 30, when xRC is unregistered.
            float a = 1f;
            if (iState == 1)
            {
                a = iCounter / 30f;
            }
            else if (iState == 4)
            {
                a = 1f - iCounter / 30f;
            }

            if (iState >= 1)
            {
                Vector2 v2Scale = new Vector2(1f);
                // Squash on strike: over frames 0 to 3 the width shrinks and the height grows, and
                // over 4 to 7 they return. Frame 2 gives X 0.95 and Y 1.025; frame 4 gives the
                // extreme, X 0.9 and Y 1.05; from frame 8 the scale is 1 again.
                if (iState == 3)
                {
                    if (iCounter < 4)
                    {
                        v2Scale.X = 1f - (iCounter / 4f) * 0.1f;
                        v2Scale.Y = 1f + (iCounter / 4f) * 0.05f;
                    }
                    else if (iCounter < 8)
                    {
                        v2Scale.X = 1f - ((1f - ((iCounter - 4) / 4f))) * 0.1f;
                        v2Scale.Y = 1f + ((1f - ((iCounter - 4) / 4f))) * 0.05f;
                    }
                }

                spriteBatch.Draw(txGUIBkg, new Vector2(472, 177), null, Color.White * a, 0f, Utility.PointToVector2(txGUIBkg), v2Scale, SpriteEffects.None, 0f);


                // 0.0f: 280 BOTTOM
                // 1.0f: 74 TOP
                // G = 280-74  = 206

                float fMaxHeight = 206f;

                // The arrow's Y runs from 280 at progress 0 to 74 at progress 1, and the cast
                // truncates to whole pixels; progress 0.5 gives 280 - 103 = 177, level with the
                // background's centre.
                Vector2 v2ArrowPos = new Vector2(455/*FIXED*/, 280 /*bottom*/ - (int)(fArrowProgress * fMaxHeight));
                spriteBatch.Draw(txGUIArrow, v2ArrowPos, null, Color.White * a, 0f, new Vector2(18, 8), v2Scale, SpriteEffects.None, 0f);

            }
        }

        /// <summary>
        /// Each frame runs, in order: the observer's target value, the chat bubbles, the check for
        /// an owner who left, the result sequence, the bag flight, and then the meter state
        /// machine. The target is read before the left-player fill-in, so that fill-in takes effect
        /// on the next frame.
        /// </summary>
        public override void Update()
        {
            // -1 means there is no replay target; for the current try it is replaced by the
            // owner's received value, if one exists.
            float fOccastionalArrowModifier = -1f;//no modification
            if (dbyfReceivedTruths.ContainsKey(byOwner) && iCurrentPlayerTry == 0)
            {
                fOccastionalArrowModifier = dbyfReceivedTruths[byOwner];
            }
            else if (dbyfReceivedTruthsSecondTry.ContainsKey(byOwner) && iCurrentPlayerTry == 1)
            {
                fOccastionalArrowModifier = dbyfReceivedTruthsSecondTry[byOwner];
            }

            xChatBubbleNi.Update();
            xChatBubbleIchi.Update();

            // If an observer is waiting on a real player slot (0 to 3) whose player view is gone,
            // both tries are filled with 0.5. The observer's arrow then strikes at mid-meter and
            // the round can go on.
            if (byOwner <= 3 && bIsObserver)
            {
                //While we WAIT we can do this: If we are an observer and that that slot isn't populated, it means that the player doesn't STRIKE immediately.
                if (dbyfReceivedTruths.ContainsKey(byOwner) == false || dbyfReceivedTruthsSecondTry.ContainsKey(byOwner) == false)
                {
                    if (null == Game.game._Player_GetPlayerViewByNumber(byOwner, true))
                    {
                        //That player left the game!
                        dbyfReceivedTruths[byOwner] = 0.5f;
                        dbyfReceivedTruthsSecondTry[byOwner] = 0.5f;
                    }
                }
            }


            //JUST PLAIN OLD RESULT ANIMATION
            float fResultBasePasses = 10f;
            // The fill animation lasts 90 frames; result state 5 changes this local to 45 for the
            // drain.
            float fStepDurationBonus = 90f;
            float fResultArrowPos;
            float fResultControlCalculation;

            // Wind-up before the bag is hit, so the hit lands during the player's swing animation
            // chosen in iState 4.
            if (iPlayerResultState == 1)
            {
                iPlayerResultCounter++;
                if (bCurrentUserIsOneHanded)
                {
                    if (iPlayerResultCounter == 12)
                    {
                        PlayerHitBag();
                    }
                }
                else
                {
                    if (iPlayerResultCounter == 24)
                    {
                        PlayerHitBag();
                    }
                }
            }
            else if (iPlayerResultState == 2)
            {
                // Waits until the machine's hit animation has gone back to index 0. It then
                // switches to fill animation 6 with time warp 0, so the frame is set only by
                // writing fPassedTicks below.
                if (xPunchingMachine.xRenderComponent.AsAnimated().iActiveAnimation == 0)
                {
                    iPlayerResultState = 3;
                    iPlayerResultCounter = 0;
                    xPunchingMachine.xRenderComponent.AsAnimated().SwitchAnimation(6);//Meter Fillup Animation
                    xPunchingMachine.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0f;
                    xPunchingMachineBell.xRenderComponent.fAlpha = 1f;
                    Game.game.xSoundSystem.PlayCue("MeterFillupSingle 1", xPunchingMachine.xTransform.v2Pos );
                }
            }
            else if (iPlayerResultState == 3)
            {
                iPlayerResultCounter++;

                // Fill math: the score is the arrow plus 0.05, capped at 1; fOutOf is 10 times
                // that, truncated; the step position grows to score times fOutOf over 90 frames.
                // Arrow 0.75 gives score 0.8, fOutOf 8, and 6.4, so 6 steps. Arrow 0.45 gives 0.5,
                // 5, and 2.5, so only 2 steps, because the score counts twice.
                fResultControlCalculation = iPlayerResultCounter / fStepDurationBonus;
                fResultArrowPos = fArrowProgress + 5f / 100f;//A little extra
                if (fResultArrowPos > 1f) fResultArrowPos = 1f;

                int fOutOf = (int)(fResultBasePasses*fResultArrowPos); 
                float fResultAnimTickPosF = (fResultControlCalculation * fResultArrowPos) * fOutOf;

                // Each meter step is 4 animation ticks; when the frame crosses into a new step, a
                // cue named with the step number plays at the machine.
                int iOldStep = (int)xPunchingMachine.xRenderComponent.AsAnimated().fPassedTicks / 4;
                xPunchingMachine.xRenderComponent.AsAnimated().fPassedTicks = 4 * (int)fResultAnimTickPosF;
                int iNewStep = (int)xPunchingMachine.xRenderComponent.AsAnimated().fPassedTicks / 4;
                if( iOldStep  < iNewStep )
                {
                    Game.game.xSoundSystem.PlayCue("MeterFillupSingle " + (iOldStep + 1), xPunchingMachine.xTransform.v2Pos);
                }

                // After 90 frames: a score below 1 gets bell animation 1. Only an arrow at 0.95 or
                // more reaches the cap of 1 and also gets the machine's full-score animation 7.
                if (iPlayerResultCounter == (int)fStepDurationBonus)
                {
                    iPlayerResultState = 4;
                    iPlayerResultCounter = 0;

                    if (fResultArrowPos < 1f)
                    {
                        xPunchingMachineBell.xRenderComponent.AsAnimated().SwitchAnimation(1);//Bell YES Animation
                    }
                    else
                    {
                        xPunchingMachineBell.xRenderComponent.AsAnimated().SwitchAnimation(2);//Bell YES + JUST YES!
                        xPunchingMachine.xRenderComponent.AsAnimated().SwitchAnimation(7);//Achieved 100%!
                    }
                }
            }
            else if (iPlayerResultState == 4)
            {
                // Waits 40 frames and then starts a comment dialogue chosen by the capped score.
                // For example, arrow 0.62 gives 0.67, which falls in the 0.5 to 0.7 band. The
                // state moves on only once the dialogue has closed.
                iPlayerResultCounter++;
                if (iPlayerResultCounter == 40)
                {
                    float fModifiedArrow = fArrowProgress + 5f / 100f;
                    if (fModifiedArrow > 1f) fModifiedArrow = 1f;

                    if (fModifiedArrow < 0.3f)
                    {
                        Game.game._Dialogue_EnterWorldDialogue("Ni_StrengthChallenge_ResultCommentBad");
                    }
                    else if (fModifiedArrow < 0.5f)
                    {
                        Game.game._Dialogue_EnterWorldDialogue("Ni_StrengthChallenge_ResultCommentKindBad");
                    }
                    else if (fModifiedArrow < 0.7f)
                    {
                        Game.game._Dialogue_EnterWorldDialogue("Ni_StrengthChallenge_ResultCommentOkay");
                    }
                    else if (fModifiedArrow < 0.8f)
                    {
                        Game.game._Dialogue_EnterWorldDialogue("Ni_StrengthChallenge_ResultCommentDecent");
                    }
                    else if (fModifiedArrow < 0.9f)
                    {
                        Game.game._Dialogue_EnterWorldDialogue("Ni_StrengthChallenge_ResultCommentGood");
                    }
                    else
                    {
                        Game.game._Dialogue_EnterWorldDialogue("Ni_StrengthChallenge_ResultCommentAwesome");
                    }
                }
                else if (iPlayerResultCounter > 40 && Game.game.xDialogueSystem.bInDialogue == false)
                {
                    iPlayerResultState = 5;
                    iPlayerResultCounter = 0;
                }
            }
            else if (iPlayerResultState == 5)
            {
                // Drains the meter in reverse over 45 frames, using the same score math as the
                // fill, so the frame goes from the reached step back to 0.
                iPlayerResultCounter++;
                fStepDurationBonus = 45;
                fResultControlCalculation = iPlayerResultCounter / fStepDurationBonus;
                fResultArrowPos = fArrowProgress + 5f / 100f;//A little extra
                if (fResultArrowPos > 1f) fResultArrowPos = 1f;

                int fOutOf = (int)(fResultBasePasses * fResultArrowPos);
                float fResultAnimTickPosF = (1f-fResultControlCalculation) * fResultArrowPos * fOutOf;
                xPunchingMachine.xRenderComponent.AsAnimated().fPassedTicks = 4* (int)fResultAnimTickPosF;

                if (iPlayerResultCounter == (int)fStepDurationBonus )
                {
                    // The round ends after a full score or after the second try; otherwise the
                    // next state is 6 with iCurrentPlayerTry set to 1, which makes both sides read
                    // and write the second-try dictionary.
                    if (fResultArrowPos >= 1f || iCurrentPlayerTry == 1)
                    {
                        iPlayerResultState = 0;
                        iPlayerResultCounter = 0;
                        xPunchingMachine.xRenderComponent.AsAnimated().SwitchAnimation(0);//Back to roll
                        xPunchingMachineBell.xRenderComponent.fAlpha = 0f;

                        //This is for real just to initiate the cleanup of the DEMO part, if this isn't set to false then the player stays in a cutscene
                        Game.game.xCutsceneMaster.bBreak = false;

                    }
                    else
                    {
                        iPlayerResultState = 6;
                        iPlayerResultCounter = 0;
                        iCurrentPlayerTry = 1;
                        xPunchingMachine.xRenderComponent.AsAnimated().SwitchAnimation(0);//Back to roll
                        xPunchingMachineBell.xRenderComponent.fAlpha = 0f;
                        
                    }
                }
            }
            else if (iPlayerResultState == 6)
            {
                // The try-again dialogue is chosen on the first frame from the capped score: below
                // 0.5, below 0.7, or higher. After more than 5 frames, and once the dialogue has
                // closed, the arrow resets and the meter restarts at iState 1.
                iPlayerResultCounter++;
                if (iPlayerResultCounter == 1)
                {
                    float fResultArrowPos_ = fArrowProgress + 5f / 100f;//A little extra
                    if (fResultArrowPos_ > 1f) fResultArrowPos_ = 1f;

                    if (fResultArrowPos_ < 0.5f)
                    {
                        Game.game._Dialogue_EnterWorldDialogue("Ni_StrengthChallenge05_TryAgain_Bad");
                    }
                    else if (fResultArrowPos_ < 0.7f)
                    {
                        Game.game._Dialogue_EnterWorldDialogue("Ni_StrengthChallenge05_TryAgain_Medium");
                    }
                    else
                    {
                        Game.game._Dialogue_EnterWorldDialogue("Ni_StrengthChallenge05_TryAgain_Good");
                    }
                }
                else if (iPlayerResultCounter > 5 && Game.game.xDialogueSystem.bInDialogue == false)
                {
                    iPlayerResultState = 0;
                    iPlayerResultCounter = 0;
                    fArrowProgress = 0f;
                    iState = 1;
                    iCounter = 0;
                    // The guard keeps the component from being registered twice if it is still
                    // registered.
                    if (xRC.bRegistered == false)
                    {
                        Game.game.xRenderMaster.RegisterGUIRenderComponent(xRC);
                    }
                    // Only the owner gets input back; observers wait for the received second-try
                    // value instead.
                    if (bIsObserver == false)
                    {
                        Game.game.xStolenInput = this;
                    }
                }
                
                
            }

            //BAGMAN
            float fSpeed = 18f;
            // While the bag flies, a ghost image is left at its position every frame; it moves 18
            // pixels per frame along a unit direction.
            if (iBagFlyState > 0)
            {
                Game.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xPunchingMachineBag.xTransform.v2Pos, xPunchingMachineBag.xRenderComponent));
            }
            if (iBagFlyState == 1)
            {
                // First leg, from the start point (408, 244) toward (483, 228); it ends once X
                // reaches 483, then plays the impact effects and a camera shake.
                Vector2 v2Towards = Utility.Normalize(new Vector2(483f, 228f) - new Vector2(408f, 244f));
                xPunchingMachineBag.xTransform.v2Pos += v2Towards * fSpeed;
                if (xPunchingMachineBag.xTransform.v2Pos.X >= 483f)
                {
                    iBagFlyState = 2;
                    xPunchingMachineBag.xRenderComponent.AsAnimated().SwitchAnimation(1);

                    Vector2 v2HitPos = xPunchingMachineBag.xTransform.v2Pos + new Vector2(0f, -10f);

                    Game.game._EffectMaster_AddEffect(new SortedAnimated(v2HitPos,
                SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitWall01_Dalbedex,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 200f;

                    // The trail effect is turned toward the next leg's direction, so it points
                    // where the bag is about to go.
                    float fRotTowards = Utility.Vector2ToRadiansReverse(Utility.Normalize(new Vector2(387f, 200f) - new Vector2(483f, 228f)));
                    SortedAnimated fx = Game.game._EffectMaster_AddEffect(new SortedAnimated(v2HitPos,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitTrailL4_Dalbedex,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    fx.xRenderComponent.fRotation = fRotTowards;
                    fx.xRenderComponent.fVirtualHeight = 1000f;
                    
                    Game.game.xCamera.SetShake(40);
                }
            }
            else if (iBagFlyState == 2)
            {
                // Second leg, back toward (387, 200); it ends once X drops to 387 and plays the
                // same impact effects.
                Vector2 v2Towards = Utility.Normalize(new Vector2(387f, 200f) - new Vector2(483f, 228f));
                xPunchingMachineBag.xTransform.v2Pos += v2Towards * fSpeed;
                if (xPunchingMachineBag.xTransform.v2Pos.X <= 387f)
                {
                    iBagFlyState = 3;
                    xPunchingMachineBag.xRenderComponent.AsAnimated().SwitchAnimation(0);



                    Vector2 v2HitPos = xPunchingMachineBag.xTransform.v2Pos + new Vector2(0f, -10f);

                    Game.game._EffectMaster_AddEffect(new SortedAnimated(v2HitPos,
                SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitWall01_Dalbedex,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 200f;

                    // The trail is again aimed along the next leg's direction.
                    float fRotTowards = Utility.Vector2ToRadiansReverse(Utility.Normalize(new Vector2(751f, 121f) - new Vector2(387f, 200f)));
                    SortedAnimated fx = Game.game._EffectMaster_AddEffect(new SortedAnimated(v2HitPos,
                        SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitTrailL4_Dalbedex,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    fx.xRenderComponent.fRotation = fRotTowards;
                    fx.xRenderComponent.fVirtualHeight = 1000f;
                    
                    Game.game.xCamera.SetShake(40);
                }
            }
            else if (iBagFlyState == 3)
            {
                // Last leg, toward (751, 121); once X passes 800 the bag is treated as off-screen,
                // hidden, and the flight ends.
                Vector2 v2Towards = Utility.Normalize(new Vector2(751f, 121f) - new Vector2(387f, 200f));
                xPunchingMachineBag.xTransform.v2Pos += v2Towards * fSpeed;
                if (xPunchingMachineBag.xTransform.v2Pos.X >= 800f)//Offscreen
                {
                    iBagFlyState = 0;
                    xPunchingMachineBag.xRenderComponent.fAlpha = 0f;
                }
            }

            //GAME LOGIC
            if (iState == 1)
            {
                // Fade-in over 30 frames, in step with Render's alpha; the meter then starts
                // moving with its loop sound.
                iCounter++;
                if (iCounter >= 30)
                {
                    iCounter = 0;
                    iState = 2;
                    PlayMeterSound();
                }
            }
            else if (iState == 2)
            {
                iCounter++;
                // Rises 0.025 per frame, the same speed on every machine, so an observer's arrow
                // covers the same values as the owner's.
                fArrowProgress += 0.025f;
                if (fArrowProgress > 1f)
                {
                    fArrowProgress -= 1f;
                    PlayMeterSound();
                }

                // The match window spans 0.025 on each side, the same as one frame's movement.
                // Snapping before Strike makes the observer's result use exactly the owner's
                // received value, not the nearest frame value.
                if (bIsObserver && fOccastionalArrowModifier >= 0f && MathHelper.Distance(fArrowProgress, fOccastionalArrowModifier) < 0.025f)
                {
                    fArrowProgress = fOccastionalArrowModifier;
                    Strike();
                }

                //Auto hit?
                if (iAutoState == 1 && iCounter > 60 && fArrowProgress >= 0.85f)
                {
                    Strike();

                    //This is for real just to initiate the cleanup of the DEMO part, if this isn't set to false then the player stays in a cutscene
                    Game.game.xCutsceneMaster.bBreak = false; 
                }
                else if (iAutoState == 2 && iCounter > 90 && fArrowProgress >= 0.2f && fArrowProgress <= 0.3f)
                {
                    Strike();

                    Game.game.xCutsceneMaster.bBreak = false;
                }


            }
            else if (iState == 3)//Short strike/bag animation [after action]
            {
                // The strike squash lasts 20 frames; Render scales the meter from the same
                // iCounter.
                iCounter++;
                if (iCounter == 20)
                {
                    iState = 4;
                    iCounter = 0;
                }
            }
            else if (iState == 4)//Comment
            {
                iCounter++;
                // Only real player slots get a comment. The index is 1 to 5 and the band uses the
                // raw arrow without the 0.05 bonus: arrow 0.7 with index 3 gives
                // FestivalStrengthGameComment_Decent03.
                if (iCounter == 20 && byOwner <= 3)
                {
                    int iCommentIndex = CAS.RandomInVisual.Next(5) + 1;
                    string sComment = @"FestivalStrengthGameComment_";
                    if (fArrowProgress < 0.5f)
                    {
                        sComment += "Bad";
                    }
                    else if (fArrowProgress < 0.82f)
                    {
                        sComment += "Decent";
                    }
                    else
                    {
                        sComment += "Good";
                    }
                    sComment += @"0" + iCommentIndex;

                    NiSays(sComment);
                }

                // Unregisters at frame 30, when Render's fade-out alpha has reached 0.
                if (iCounter == 30)
                {
                    xRC.Unregister();
                }

                // At frame 45 the meter goes idle. For a real player slot, the player's roll
                // animation and the result sequence start; auto owners 4 and 5 stop here.
                if (iCounter == 45)
                {
                    iCounter = 0;
                    iState = 0;
                    if (byOwner <= 3)
                    {
                        //Note: I know, HARDCODED, just this once!
                        PlayerView pv = Game.game._Player_GetPlayerViewByNumber(byOwner, true);
                        // After this fill-in, the category check below never reads a null buffer
                        // weapon.
                        if (pv != null && pv.xEquipment.xBufferWeapon == null)
                        {
                            //DropKick setting is this, catch a NULLREF bug:
                            pv.xEquipment.xBufferWeapon = WeaponCodex.GetWeaponInfo(ItemCodex.ItemTypes._OneHanded_WoodenSword);
                        } 
                        if (pv != null)
                        {
                            
                            // One-handed weapons use roll animation 579 and the shorter 12-frame
                            // wind-up; any other category uses 261 and 24 frames.
                            if (pv.xEquipment.xBufferWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.OneHanded)
                            {
                                pv.xEntity.xRenderComponent.SwitchAnimation(579, Animation.CancelOptions.IgnoreIfPlaying);//rollOneHanded
                                bCurrentUserIsOneHanded = true;
                            }
                            else
                            {
                                bCurrentUserIsOneHanded = false;
                                pv.xEntity.xRenderComponent.SwitchAnimation(261, Animation.CancelOptions.IgnoreIfPlaying);//rollTwoHanded
                            }
                        }

                        
                        // Starts the result sequence, which runs the same way on every machine
                        // from the shared arrow value.
                        iPlayerResultState = 1;
                        iPlayerResultCounter = 0;
                    }
                }
            }
            else if (iState == 5)//Animation for the user finisher
            {
                // Only counts; the scripted instructions move the game out of this state.
                iCounter++;
            }

            // iState 6, set by instruction 6, is separate from result state 6: it lifts the bell
            // 10 pixels per frame for its first 99 frames.
            if (iState == 6)//Hit Animation decide [after action]
            {
                iCounter++;
                if (iCounter < 100)
                {
                    xPunchingMachineBell.xRenderComponent.v2OffsetRenderPos.Y -= 10f;
                }
            }
            else if (iState == 10)
            {
                // The bell drops from offset -180 by 5 per frame until it reaches -28 or more;
                // -180 + 31 × 5 = -25, so this takes 31 frames. The fall-over reactions then play,
                // and the offset resets to 0 because the fallen-bell animation is drawn at the
                // base position.
                iCounter++;
                
                xPunchingMachineBell.xRenderComponent.v2OffsetRenderPos.Y += 5f;
                if (xPunchingMachineBell.xRenderComponent.v2OffsetRenderPos.Y >= -28f)
                {
                    //failed...
                    iState = 11;
                    iCounter = 0;

                    ((NPC)Game.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Ichi]).xRenderComponent.SwitchAnimation(1);//fall over left
                    ((NPC)Game.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Ni]).xRenderComponent.SwitchAnimation(4);//fall over front
                    ((NPC)Game.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Evergrind_Ni]).bLookAtPlayerAtInteraction = false;
                    ((NPC)Game.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn]).xRenderComponent.SwitchAnimation(0);//aggro stand
                    Game.game.xCamera.SetShake(30);

                    xPunchingMachineBell.xRenderComponent.AsAnimated().SwitchAnimation(3);//bell that has fallen down, we may create a text with a borderfont and glow to do a text instead but this is ok
                    xPunchingMachineBell.xRenderComponent.v2OffsetRenderPos.Y = 0f;


                }
            }
            else if (iState == 11)
            {

                iCounter++;
                // The fallen bell slides by (0.35, 0.1) per frame for 32 frames, (11.2, 3.2) in
                // total, and its virtual height is then lowered to 45.
                xPunchingMachineBell.xRenderComponent.xTransform.v2Pos += new Vector2(0.7f, 0.2f) * 0.5f;//Acc, no decal
                if (iCounter == 32)
                {              
                    xPunchingMachineBell.xRenderComponent.fVirtualHeight = 45f;
                    iState = 0;
                    iCounter = 0;
                }
            }
            else if (iState == 404)//User Quit
            {
               
                // Waits at least 20 frames and until the cutscene break flag is set, then clears
                // the flag and goes idle.
                iCounter++;
               
                if (iCounter >= 20 && Game.game.xCutsceneMaster.bBreak == true)
                {
                    Game.game.xCutsceneMaster.bBreak = false;
                    iState = 0;
                    iCounter = 0;
                }
            }

        }

        /// <summary>
        /// The owner in a networked game records the arrow in the dictionary for the current try
        /// and sends it, so observers can replay it. Every caller then runs DoAttack locally.
        /// </summary>
        public void Strike()
        {
            if (bIsObserver == false && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly)
            {
                
                if (iCurrentPlayerTry == 0)
                {
                    dbyfReceivedTruths[byOwner] = fArrowProgress;
                }
                else
                {
                    dbyfReceivedTruthsSecondTry[byOwner] = fArrowProgress;
                }
                // SendInfo reads the first-try entry for byOwner, which a first-try strike has
                // already written by the time a second try is sent.
                SendInfo();
            }
            DoAttack();
        }

        /// <summary>
        /// Ends the sweep: iState 3 stops the arrow moving, so fArrowProgress keeps the struck
        /// value for the result sequence.
        /// </summary>
        public void DoAttack()
        {
            iState = 3; //Jump to [after action]
            Game.game.xSoundSystem.PlayInterfaceCue("Itempickup");
            
            StopMeterSound();
            iCounter = 0;
        }


        /// <summary>
        /// Called from result state 1 at the end of the wind-up; machine animation 1 plays, and
        /// result state 2 waits for it to return to 0.
        /// </summary>
        public void PlayerHitBag()
        {
            Game.game.xSoundSystem.PlayCue("BagHit", xPunchingMachine.xTransform.v2Pos);

            iPlayerResultState = 2;
            iPlayerResultCounter = 0;
            xPunchingMachine.xRenderComponent.AsAnimated().SwitchAnimation(1);
        }

        /// <summary>
        /// An observer holding the input gives it up at once and handles nothing. The owner strikes
        /// on a menu Action press during state 2 and then gives up the input, so only one strike
        /// per sweep is taken.
        /// </summary>
        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            if (bIsObserver && Game.game.xStolenInput == this)
            {
                Game.game.xStolenInput = null;
                return;
            }

            if (iState == 2 && xMenuInput.Action.bPressed)
            {
                Strike();
                Game.game.xStolenInput = null;
            }
        }


        /// <summary>
        /// Message layout: the sender's player byte, then the first-try float, then the second-try
        /// float, which is -1 when the sender had none. The server stores the values and re-sends
        /// them under the sender's number; clients only store them.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                byte byFrom = msg.ReadByte();
                dbyfReceivedTruths[byFrom] = msg.ReadSingle();
                dbyfReceivedTruthsSecondTry[byFrom] = msg.ReadSingle();
                SendInfo(byFrom); //Forward the other info
            }
            else
            {
                byte byFrom = msg.ReadByte();
                dbyfReceivedTruths[byFrom] = msg.ReadSingle();
                dbyfReceivedTruthsSecondTry[byFrom] = msg.ReadSingle();
            }
        }

        /// <summary>
        /// An override of 100 means the value for byOwner is sent. The first-try entry is read with
        /// the indexer, so it has to exist, while a missing second try is sent as -1.
        /// </summary>
        public void SendInfo(byte byOverrideOwner = 100)
        {
            byte byUse = byOwner;
            if (byOverrideOwner != 100)
            {
                byUse = byOverrideOwner;
            }            
            OutMessage xMessage = CreateMessage(true);
            xMessage.Write(byUse);
            xMessage.Write(dbyfReceivedTruths[byUse]);
            xMessage.Write(dbyfReceivedTruthsSecondTry.ContainsKey(byUse) ? dbyfReceivedTruthsSecondTry[byUse] : -1f); ;
            SendMessage(xMessage);
        }

        /// <summary>
        /// Dispatches host instructions: 0 starts a round for a player number, 1 to 6 trigger
        /// scripted machine and bell effects, 100 re-announces the local player, and 101 handles
        /// leaving the cutscene.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)//Playerr number
            {
                // Registered first, so that even the left-player branch below has a registered
                // component to unregister.
                if (xRC.bRegistered == false)
                {
                    Game.game.xRenderMaster.RegisterGUIRenderComponent(xRC);
                }

                // The player number arrives as a float and is cast back to a byte; the local
                // player becomes the owner only when the numbers match.
                byte byPlayerNumber = (byte)afParams[0];
                byOwner = byPlayerNumber;
                if (byPlayerNumber == Game.game.xLocalPlayer.xEntity.byPlayerNumberOnServer)
                {
                    bIsObserver = false;

                    //WOOT WE GET TO DO IT!
                    Game.game.xStolenInput = this;
                }
                else
                {
                    bIsObserver = true;
                }

                iCurrentPlayerTry = 0;
                fArrowProgress = 0f;

                // Only slots 0 to 3 are checked for a missing player view. If the player has gone,
                // the round is cancelled and byOwner is set to 100, so later slot checks (<= 3)
                // skip it.
                if (byOwner <= 3 && Game.game._Player_GetPlayerViewByNumber(byOwner, true) == null)
                {
                    Game.game._Dialogue_EnterWorldDialogue("Ni_StrengthChallenge05_ClientLeft");
                    iAutoState = 0;
                    iState = 0;
                    iPlayerResultState = 0;
                    byOwner = 100;
                    xRC.Unregister();
                }
                else
                {
                    // Numbers 4 and 5 have no real player and select the scripted auto-strikes: 4
                    // hits near the top and 5 near the bottom.
                    if( byPlayerNumber == 4 )
                    {
                        iAutoState = 1;
                    }
                    else if( byPlayerNumber == 5)
                    {
                        iAutoState = 2;
                    }
                    else
                    {
                        iAutoState = 0;
                    }
                    iState = 1;
                }

            }
            else if (byInstructionID == 1)//RESULT ~ Bell is bad!
            {
                // Only switches the machine to animation 2; no state counter changes.
                xPunchingMachine.xRenderComponent.AsAnimated().SwitchAnimation(2);//Fill me up Bell yes
            }
            else if (byInstructionID == 2)//Debug, start bag animation
            {
                // Starts the bag flight at (408, 244), with the first impact at (403, 235) and the
                // trail aimed along the first leg. iState 5 keeps the meter idle while only
                // counting.
                xPunchingMachine.xRenderComponent.AsAnimated().SwitchAnimation(3);//Hit Animation
                xPunchingMachineBag.xRenderComponent.fAlpha = 1f;
                xPunchingMachineBag.xRenderComponent.xTransform.v2Pos = new Vector2(408f, 244f);

                Vector2 v2HitPos = new Vector2(403f, 235f);

                Game.game._EffectMaster_AddEffect(new SortedAnimated(v2HitPos,
                SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHit01_Dalbedex,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 200f;

                float fRotTowards = Utility.Vector2ToRadiansReverse( Utility.Normalize(new Vector2(483f, 228f) - new Vector2(408f, 244f)) );
                SortedAnimated fx = Game.game._EffectMaster_AddEffect(new SortedAnimated(v2HitPos,
                    SortedAnimated.SortedAnimatedEffects._HitEffect_SmashOnHitTrailL4_Dalbedex,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                fx.xRenderComponent.fRotation = fRotTowards;
                fx.xRenderComponent.fVirtualHeight = 1000f;

                iBagFlyState = 1;
                iState = 5;
                iCounter = 0;
            }
            else if (byInstructionID == 3)//Setup funnybell fail effect for us
            {
                // Puts the bell at (376, 227), 180 pixels below its drawn position, and starts
                // iState 10, which drops it toward -28.
                iState = 10;//We can take folly! :D
                iCounter = 0;

                xPunchingMachineBell.xTransform.v2Pos = new Vector2(376f, 227f);
                xPunchingMachineBell.xRenderComponent.v2OffsetRenderPos.Y = -180f; //Below ground

            }
            else if(byInstructionID == 4)//DalbedexHit01
            {
                // Shows a fixed snippet in xChatBubbleNi, with no state change.
                NiSays("FestivalStrengthGameComment_DalbedexHit01");
            }
            else if (byInstructionID == 5)//EXTRA BONUS FAILURE.
            {
                // Switches the machine to animation 8 and leaves every counter as it is.
                xPunchingMachine.xRenderComponent.AsAnimated().SwitchAnimation(8);//Progress 0% Achieved
            }
            else if (byInstructionID == 6)//try again
            {
                // Shows the bell and lifts it through iState 6.
                xPunchingMachineBell.xRenderComponent.fAlpha = 1f;
                iState = 6;
                iCounter = 0;
            }
            else if (byInstructionID == 100)//client has joined, sever will send to EVERYONE
            {
                // Re-runs instruction 0 with the local player's own number, which makes the local
                // player the owner and a non-observer.
                OnInstruction(0, Game.game.xLocalPlayer.xEntity.byPlayerNumberOnServer);
            }
            else if (byInstructionID == 101)//Player Quit Cutscene
            {
                // Hands control to iState 404, which waits for the cutscene break flag before
                // going idle.
                iState = 404;
                iCounter = 0;
            }
        }
    }
}
