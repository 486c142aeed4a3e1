/*
 * Scripts several scenes in one area: Captain Bones dashing and losing his head, the player
 * sliding down, Pine being pulled into a trap, a Bishop time-freeze that drops a catalyst, and
 * Mixe's quest reminder dialogues. OnInstruction receives numbered cutscene instructions, sets
 * state fields and counters, and plays one-shot effects. Update then advances each state machine
 * by one tick per call and clears the cutscene's bBreak flag when a timed step ends. OnAdd builds
 * the Bishop and Pine-trap objects only when their quest or flags apply, so the instructions that
 * use them depend on that setup. The catalyst sequence halts regular entity updates and keeps only
 * the Bishop and this object on the forced update list until FinishCatalystTimeFreeze undoes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quests;
using Watchers;
using Behaviours;

namespace Bagmen
{
    public class GhostShip_F3_EntranceBagman : Bagman
    {
        /// <summary>
        /// Phase of the Captain Bones scenes: 1 is the dash, 2 is the dash finished, 10 to 12 are
        /// the detached head bouncing, 20 is the head following the player, and 0 is idle.
        /// </summary>
        public int iCaptainBonesState;
        /// <summary>
        /// Tick counter shared by every Captain Bones phase; each instruction that starts a phase
        /// resets it to 0.
        /// </summary>
        public int iCaptainBonesCounter;
        /// <summary>
        /// Player slide: state 1 is active, and Update moves to state 2 after 60 ticks; the counter
        /// counts those ticks.
        /// </summary>
        public int iPlayerRunState, iPlayerRunCounter;

        /// <summary>
        /// Pending Mixe reminder chain: 1 means objectives 1 and 2 still need checking once the
        /// current dialogue ends, 2 means only objective 2 does, and 0 means nothing is pending.
        /// </summary>
        public int iMixeQuestRepeat;

        /// <summary>
        /// Back half of the Pine trap; its transform is also used by xPineTrapInFront, so moving
        /// this one moves both.
        /// </summary>
        public SortedAnimated xPineTrapBehind;
        public SortedAnimated xPineTrapInFront;
        /// <summary>
        /// iPineTrapState 1 slides the back trap sideways until its animation ends.
        /// </summary>
        public int iPineTrapCounter, iPineTrapState;

        #region CaptainBones
        /// <summary>
        /// Where Bones stood when instruction 1 began the dash; it is the start point of the dash
        /// lerp.
        /// </summary>
        public Vector2 v2BonesOriginPos;
        public Enemy xBones;

        public NPC xMixe;
        /// <summary>
        /// Head taken from the CaptainBonesAI by instruction 7 and animated here once it is
        /// detached.
        /// </summary>
        public SortedAnimated xBonesHead;
        public StaticRenderComponent xHeadShadow;
        /// <summary>
        /// Vertical speed added to the head's render offset each tick during states 10 and 11;
        /// positive values move it down the screen.
        /// </summary>
        public float fHeadBounceGravity;
        #endregion

        #region Bishop

        /// <summary>
        /// Catalyst dropped by the Bishop; created at counter iCatalyst of state 1 and kept alive
        /// after its animation because bDestroyAtEnd is false.
        /// </summary>
        public SortedAnimated xCatalystOfMortality;
        public SortedAnimated xCatalystOfMortalityPulse;

        public SortedAnimated xBishopHoverFladder;
        public SortedAnimated xBishopAppearAnim;

        public NPC xBishop;
        /// <summary>
        /// Catalyst scene phase: 1 is the Bishop's appearance timeline, 2 is the catalyst falling,
        /// 3 is the pulse and the end of the freeze, 4 is the catalyst rising over the player, and
        /// 0 is off.
        /// </summary>
        public int iMortalityCatalystState, iMortalityCatalystCounter;
        /// <summary>
        /// Runs for as long as the catalyst scene does and drives the Bishop's sine bob.
        /// </summary>
        public int iBishopBoppCounter;

        /// <summary>
        /// While above 0, Update keeps Mixe's animation from sitting at tick 0 on frame 0;
        /// instructions 5 and 6 set and clear it.
        /// </summary>
        public int iPrepareKeyShow;
        #endregion

        /// <summary>
        /// Counts how many of the ten ghost flags are set in CAS.Flags, so the result ranges from 0
        /// to 10; it is static and reads no instance state.
        /// </summary>
        public static int SavedGhosts()
        {
            int iTotal = 0;
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Advisor))
                iTotal++;
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Apothecary))
                iTotal++;
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_BoardGamer))
                iTotal++;
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Directory))
                iTotal++;
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Electrician))
                iTotal++;
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Mechanic))
                iTotal++;
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Smith))
                iTotal++;
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Sculptor))
                iTotal++;
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Lorebound))
                iTotal++;
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostShip_Tame))
                iTotal++;
            return iTotal;
        }

        /// <summary>
        /// Full-screen overlay for the catalyst scene; it is only visible while its alpha is
        /// raised. Its colour is set to black when the freeze begins, and FinishCatalystTimeFreeze
        /// hides it again by setting alpha to 0.
        /// </summary>
        public RectangleRenderComponent rcWhiteScreen = new RectangleRenderComponent(new Rectangle(0, 0, 2000, 2000), Color.White);

        /// <summary>
        /// Preloads assets and builds objects for the scenes that can still happen, based on quest
        /// state and flags at the moment the bagman is added.
        /// </summary>
        public override void OnAdd()
        {
            if (CAS.IsQuestActive(QuestCodex.QuestID._SideQuest_TheSpectralBall_MK3))
            {
                CAS.RegionContent.Load<Texture2D>(@"Items/DropAppearance/Arcadia/catalystofmortality");
                CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Halloween/Hooded/CatalystDrop/Catalyst");
                CAS.RegionContent.Load<Texture2D>(@"Bkg/ZoneX_RogueLike/Arcadia/Catalysts/Blue/CatalystPulse");

                // The Bishop is spawned off-screen at (-100, -100) with its renderer unregistered;
                // instruction 35 later registers it on the absolute GUI layer.
                xBishop = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Halloween_Bishop, new Vector2(-100, -100));
                xBishop.xRenderComponent.Unregister();

                CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Halloween/Hooded/CatalystDrop/Spawn");
                CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Halloween/Hooded/CatalystDrop/Fladder");
            }
            // The Pine trap is built only after the board game is solved and before the sucked-in
            // flag is set, so instructions 30 to 34 and OnPineBehind need this branch to have run.
            if (CAS.Flags.Contains(FlagCodex.FlagID.GhostshipPine_BoardgameSolved) && !(CAS.Flags.Contains(FlagCodex.FlagID.GhostshipPine_Sucked)))
            {
                Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();

                // Animation 0 draws the null texture, so the trap sits hidden until instruction 30
                // switches it to animation 1.
                dixAnim[0] = new Animation(0, 0, RenderMaster.txNullTex, new Vector2(3, 3), 4, 9, 7, 7, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { });
                dixAnim[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Ghost Ship/Pine/TannieScene/Trap"), new Vector2(8, 13), 4, 9, 15, 18, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { });
                // At its end, animation 2 calls OnPineBehind, which starts the front half's own
                // animation 2, and then moves on to animation 3.
                dixAnim[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Ghost Ship/Pine/TannieScene/SuckedIn/Behind"), new Vector2(19, 45), 4, 15, 39, 51, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd, 10f), new AnimInsEvent(OnPineBehind)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)) });
                // Animation 3 jumps to frame 16 when it starts and replays itself when it ends, so
                // it loops over the tail frames of the sucked-in sheet.
                dixAnim[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Ghost Ship/Pine/TannieScene/SuckedIn/Behind"), new Vector2(19, 45), 4, 19, 39, 51, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 16)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)) });
                dixAnim[4] = new Animation(4, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Ghost Ship/Pine/TannieScene/SuckedIn/Finish"), new Vector2(20, 45), 4, 23, 39, 51, 0, 0, 23, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { });
                dixAnim[4].enSpriteEffect = SpriteEffects.FlipHorizontally;
               
                // bDestroyAtEnd is false so that the effect survives the clamped animations and
                // stays available for later instructions.
                xPineTrapBehind = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dixAnim));
                xPineTrapBehind.bDestroyAtEnd = false;
                xPineTrapBehind.xRenderComponent.fVirtualHeight = -5f;

                dixAnim = new Dictionary<ushort, Animation>();
                dixAnim[0] = new Animation(0, 0, RenderMaster.txNullTex, new Vector2(3, 3), 4, 9, 7, 7, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { });
                // The front half defines only animations 0, 2 and 3. Its animation 3 loops from
                // frame 7 in the same way the back half's loops from frame 16.
                dixAnim[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Ghost Ship/Pine/TannieScene/SuckedIn/Front"), new Vector2(19, 45), 4, 6, 39, 51, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)) });
                dixAnim[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Ghost Ship/Pine/TannieScene/SuckedIn/Front"), new Vector2(19, 45), 4, 10, 39, 51, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 7)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)) });

                xPineTrapInFront = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dixAnim));
                xPineTrapInFront.bDestroyAtEnd = false;
                // Sharing the transform keeps both halves at the same spot, including while Update
                // slides the back half during iPineTrapState 1.
                xPineTrapInFront.xRenderComponent.xTransform = xPineTrapBehind.xRenderComponent.xTransform;
                // The front half gets the larger virtual height of the two (15 against -5), which
                // changes how the halves are sorted against other sprites.
                xPineTrapInFront.xRenderComponent.fVirtualHeight = 15f;
            }
        }

        /// <summary>
        /// Called by the back half's animation 2 when it ends, so the front half starts its
        /// sucked-in frames in step with the back.
        /// </summary>
        public void OnPineBehind()
        {
            xPineTrapInFront.xRenderComponent.AsAnimated().SwitchAnimation(2);
        }

        /// <summary>
        /// Trackable cue started at counter 1 of catalyst state 1; it is kept so that
        /// FinishCatalystTimeFreeze can stop it early.
        /// </summary>
        public SoundSystem.CueWrapper cueBishopAppear;

        /// <summary>
        /// Undoes what counter 1 of catalyst state 1 set up and hides the Bishop and the GUI
        /// effects. It runs from catalyst state 3 at counter 100 or from instruction 40, and the
        /// cue null check lets it run with no cue playing.
        /// </summary>
        public void FinishCatalystTimeFreeze()
        {
            if (cueBishopAppear != null)
            {
                cueBishopAppear.Stop();
                cueBishopAppear = null;
            }
            
            // The Bishop is parked far off-screen at (-1000, -100) as well as being unregistered.
            xBishop.xTransform.SetBoth(new Vector2(-1000f, -100f)); 
            xBishop.xRenderComponent.Unregister();
            rcWhiteScreen.fAlpha = 0f;

            CAS.SoundSystem.AdjustMusicForOutdoors();

            // Restores normal animation speed on every sorted animated renderer; the freeze had
            // set their time warp to 0.
            foreach (RenderComponent rc in Program.game.xRenderMaster.lxSortedRenderComponents)
            {
                if ((rc as AnimatedRenderComponent) != null)
                {
                    (rc as AnimatedRenderComponent).fAnimationTimeWarp = 1f;
                }
            }
            foreach (ISpellInstance inst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (inst is _Spells_CloudInstance)
                {
                    (inst as _Spells_CloudInstance).bDisabled = false;
                }
            }
            // Empties the whole forced update list, not only the two entries added at the start of
            // the freeze.
            Program.game.xEntityMaster.lxForcedUpdateList.Clear();
            Program.game.xEntityMaster.bHaltRegularUpdates = false;
            Program.game.xCutsceneMaster.bBreak = false;

            Program.game.xRenderMaster.fDesaturatePostProcess = 1f;

            // Each GUI effect is checked for null because the freeze can end before the timeline
            // has created it.
            if (xBishopAppearAnim != null)
            {
                xBishopAppearAnim.xRenderComponent.Unregister();
            }

            if (xBishopHoverFladder != null)
            {
                xBishopHoverFladder.xRenderComponent.Unregister();
            }

            if (xCatalystOfMortality != null)
            {
                xCatalystOfMortality.xRenderComponent.Unregister();
            }
        }

        /// <summary>
        /// Ticks each scene state machine. They are independent blocks, so several of them can
        /// advance in the same tick.
        /// </summary>
        public override void Update()
        {
            // Waits until the current dialogue has closed, then plays the next unfinished
            // objective's reminder. For example, with objective 0 done, objective 1 open and
            // objective 2 open, instruction 4 plays the Mac line and sets 2. Once that line
            // closes, the block for 2 plays the Shaik line and sets 0.
            if (iMixeQuestRepeat == 1)
            {
                if (!Program.game.xDialogueSystem.bInDialogue)
                {
                    Quest xQuest = CAS.GetQuestInstanceIfAny(QuestCodex.QuestID._MainQuest_GhostShip_AGhastlyGathering);
                    if (!xQuest.lxObjectives[1].bFinished)
                    {
                        iMixeQuestRepeat = 2;
                        Program.game._Dialogue_EnterWorldDialogue("Mixe_DuringQuest_MacRepeat01", false, "");
                    }
                    else if (!xQuest.lxObjectives[2].bFinished)
                    {
                        iMixeQuestRepeat = 0;
                        Program.game._Dialogue_EnterWorldDialogue("Mixe_DuringQuest_ShaikRepeat01", false, "");
                    }
                    else
                    {
                        iMixeQuestRepeat = 0;
                    }
                }
            }
            else if (iMixeQuestRepeat == 2)
            {
                if (!Program.game.xDialogueSystem.bInDialogue)
                {
                    Quest xQuest = CAS.GetQuestInstanceIfAny(QuestCodex.QuestID._MainQuest_GhostShip_AGhastlyGathering);

                    if (!xQuest.lxObjectives[2].bFinished)
                    {
                        Program.game._Dialogue_EnterWorldDialogue("Mixe_DuringQuest_ShaikRepeat01", false, "");
                    }
                    iMixeQuestRepeat = 0;
                }
            }

            // The counter rises on every tick of every catalyst state, and each state transition
            // resets it to 0.
            if (iMortalityCatalystState > 0)
            {
                iMortalityCatalystCounter++;

                // While regular updates are halted, the watcher list is run by hand so that
                // watchers keep ticking during the freeze, such as the pulse fade-in added at
                // counter 40 of state 3. Entries flagged for destruction are removed, and i--
                // keeps the element that shifted into slot i from being skipped.
                if (Program.game.xEntityMaster.bHaltRegularUpdates)
                {
                    EntityMaster xEntityMaster = Program.game.xEntityMaster;

                    for (int i = 0; i < xEntityMaster.lxWatchers.Count; i++)
                    {
                        if (xEntityMaster.lxWatchers[i].bToBeDestroyed)
                        {
                            xEntityMaster.lxWatchers[i].OnRemove();
                            xEntityMaster.lxWatchersToCheckForConflicts.Remove(xEntityMaster.lxWatchers[i]);
                            xEntityMaster.lxWatchers.RemoveAt(i--);
                        }
                        else
                        {
                            xEntityMaster.lxWatchers[i].Update();
                        }
                    }
                }

                iBishopBoppCounter++;
                // Bobs the Bishop with a 120-tick period and an amplitude of 2 pixels. For
                // example, at count 30 the value is sin(π/2)·2 = 2.
                xBishop.xRenderComponent.v2OffsetRenderPos.Y = (float)Math.Sin((iBishopBoppCounter / 120f) * 2f * (float)Math.PI) * 2f;
                if (xBishopHoverFladder != null) { 
                xBishopHoverFladder.xRenderComponent.v2OffsetRenderPos.Y = xBishop.xRenderComponent.v2OffsetRenderPos.Y; }

                // Instruction 35 starts the counter at -18, so this timeline begins 18 ticks
                // later. At 0 the spawn effect is created, at 1 the freeze starts, at 2 the
                // overlay clears, at 11 (0 + 4·3 - 1) the Bishop appears, at 84 (40 + 24 + 20) the
                // hover effect starts, at 155 the jump plays, and at 171 the catalyst is created.
                if (iMortalityCatalystState == 1)
                {
                    int iPreWait = 40;

                    int iIn = 0, iFrames = 3;
                    int iSpawn = iPreWait + 24; int iJump = iPreWait + 115; int iCatalyst = iJump + 16;
                    

                    if (iMortalityCatalystCounter == 1)
                    {
                        // Freeze setup: the music is turned down, the overlay is shown at alpha
                        // 0.9, desaturation is set to 0, every sorted animation is stopped, cloud
                        // spells are disabled, and only the Bishop and this bagman stay on the
                        // forced update list.
                        cueBishopAppear = CAS.SoundSystem.PlayTrackableInterfaceCue("Bishop_GhostShipCatalyst");
                        
                        rcWhiteScreen.cColor = Color.Black;
                        CAS.SoundSystem.AdjustMusicToSpecificVolumeMod(0.1f, 0.1f);
                        Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcWhiteScreen);
                        rcWhiteScreen.fAlpha = 0.9f;

                        Program.game.xRenderMaster.fDesaturatePostProcess = 0f;
                        foreach (RenderComponent rc in Program.game.xRenderMaster.lxSortedRenderComponents)
                        {
                            if ((rc as AnimatedRenderComponent) != null)
                            {
                                (rc as AnimatedRenderComponent).fAnimationTimeWarp = 0f;
                            }
                        }
                        foreach (ISpellInstance inst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                        {
                            if (inst is _Spells_CloudInstance)
                            {
                                (inst as _Spells_CloudInstance).bDisabled = true;
                            }
                        }
                        Program.game.xEntityMaster.lxForcedUpdateList.Add(xBishop);
                        Program.game.xEntityMaster.lxForcedUpdateList.Add(this);
                        Program.game.xEntityMaster.bHaltRegularUpdates = true;

                    }
                    else if (iMortalityCatalystCounter == 2)
                    {
                        rcWhiteScreen.fAlpha = 0f;
                    }
                    else if (iMortalityCatalystCounter == iIn)
                    {
                        Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
                        dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Halloween/Hooded/CatalystDrop/Spawn"), new Vector2(15, 36), iFrames, 6, 30, 45, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { });
                        
                        // The spawn effect is moved from normal sorted rendering to the absolute
                        // GUI layer at the Bishop's screen position (289, 235).
                        xBishopAppearAnim = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(289, 235), 0, dixAnim));
                        xBishopAppearAnim.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xBishopAppearAnim.xRenderComponent, true);

                        //Spawn anim
                    }
                    else if (iMortalityCatalystCounter == iIn + 4 * iFrames - 1)
                    {
                        // The Bishop is moved from its off-screen parking spot to the spawn point
                        // once the 12-tick spawn effect, 4 × iFrames, is nearly over.
                        xBishop.xTransform.SetBoth(new Vector2(289, 235));
                        xBishop.xRenderComponent.SwitchAnimation(125);
                    }
                    else if (iMortalityCatalystCounter == iSpawn + 20)
                    {
                        xBishop.xRenderComponent.SwitchAnimation(120);
                        Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
                        dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Halloween/Hooded/CatalystDrop/Fladder"), new Vector2(11, 32), 4, 6, 22, 38, 0, 0, 24, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { });

                        // The hover effect shares the Bishop's transform and copies its bob
                        // offset, and the bob step keeps the two in sync on later ticks.
                        xBishopHoverFladder = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(289, 235), 0, dixAnim));
                        xBishopHoverFladder.xRenderComponent.Unregister();
                        xBishopHoverFladder.xRenderComponent.xTransform = xBishop.xTransform;
                        xBishopHoverFladder.xRenderComponent.v2OffsetRenderPos.Y = xBishop.xRenderComponent.v2OffsetRenderPos.Y;
                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xBishopHoverFladder.xRenderComponent, true);
                    }
                    else if (iMortalityCatalystCounter == iJump)
                    {
                        xBishop.xRenderComponent.SwitchAnimation(121);
                    }
                    else if (iMortalityCatalystCounter == iCatalyst)
                    {
                        Dictionary<ushort, Animation> dixAnim = new Dictionary<ushort, Animation>();
                        // Animation 0 starts at frame 6 and then chains to 1 and then 2. Animation
                        // 3 starts at frame 9 and is used once the catalyst lands.
                        dixAnim[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Halloween/Hooded/CatalystDrop/Catalyst"), new Vector2(6, 9), 4, 8, 13, 15, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 6)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)) });
                        dixAnim[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Halloween/Hooded/CatalystDrop/Catalyst"), new Vector2(6, 9), 4, 8, 13, 15, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2)) });
                        dixAnim[2] = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Halloween/Hooded/CatalystDrop/Catalyst"), new Vector2(6, 9), 4, 1, 13, 15, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { });
                        dixAnim[3] = new Animation(3, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/Halloween/Hooded/CatalystDrop/Catalyst"), new Vector2(6, 9), 4, 25, 13, 15, 0, 0, 25, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 9)) });

                        // The catalyst starts slightly right of and above the Bishop, at (293,
                        // 233) when the Bishop is at (289, 235).
                        xCatalystOfMortality = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xBishop.xTransform.v2Pos + new Vector2(4f, -2f), 0, dixAnim));
                        xCatalystOfMortality.xRenderComponent.fVirtualHeight = 103;
                        xCatalystOfMortality.bDestroyAtEnd = false;
                        xCatalystOfMortality.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xCatalystOfMortality.xRenderComponent, false);

                        // The pulse starts invisible and then takes over the catalyst's transform,
                        // so it follows the catalyst. State 3 fades it in.
                        xCatalystOfMortalityPulse = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(292, 271), new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Bkg/ZoneX_RogueLike/Arcadia/Catalysts/Blue/CatalystPulse"), new Vector2(9, 10), 4, 8, 19, 20, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[] { })));
                        xCatalystOfMortalityPulse.xRenderComponent.fVirtualHeight = 100;
                        xCatalystOfMortalityPulse.xRenderComponent.fAlpha = 0f;
                        xCatalystOfMortalityPulse.xRenderComponent.xTransform = xCatalystOfMortality.xTransform;

                        iMortalityCatalystState = 2;
                        iMortalityCatalystCounter = 0;
                    }
                }
                else if (iMortalityCatalystState == 2)
                {
                    // The catalyst falls 3 pixels per tick and is clamped to y = 271. Starting
                    // from y = 233 it lands on the 13th tick, at 272, which is then clamped to
                    // 271.
                    float fSpeed = 3f;
                    xCatalystOfMortality.xTransform.v2Pos.Y += fSpeed;

                    if (xCatalystOfMortality.xTransform.v2Pos.Y >= 271f)
                    {
                        xCatalystOfMortality.xRenderComponent.AsAnimated().SwitchAnimation(3);
                        xCatalystOfMortality.xTransform.v2Pos.Y = 271f;

                        iMortalityCatalystState = 3;
                        iMortalityCatalystCounter = 0;

                        // Landing switches to animation 3, shakes the camera and moves on to state
                        // 3.
                        CAS.Camera.SetShake(30);
                    }
                }
                else if (iMortalityCatalystState == 3)
                {
                    // At tick 40 the pulse fades in and the Bishop changes animation. At tick 99
                    // the overlay flashes at alpha 0.9 for one tick. At tick 100 the freeze ends,
                    // which also hides the overlay again.
                    if (iMortalityCatalystCounter == 40)
                    {
                        Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xCatalystOfMortalityPulse.xRenderComponent, 12, 1f, 0f, 0), true);
                        xBishop.xRenderComponent.SwitchAnimation(122);
                    }
                    if (iMortalityCatalystCounter == 99)
                    {
                        rcWhiteScreen.fAlpha = 0.9f;
                    }
                    if (iMortalityCatalystCounter == 100)
                    {
                        FinishCatalystTimeFreeze();
                    }
                }
                else if (iMortalityCatalystState == 4)
                {
                    // After instruction 37 places the catalyst above the player, it rises 0.25
                    // pixels per tick for 40 ticks, 10 pixels in all.
                    if (iMortalityCatalystCounter < 40)
                    {
                        xCatalystOfMortality.xTransform.v2Pos.Y -= 0.25f;
                    }
                }
            }
            // Only reads xMixe, so that field must be assigned before instruction 5 is sent.
            // Whenever Mixe's animation shows frame 0, its passed ticks are set to 1.
            if (iPrepareKeyShow > 0)
            {
                if (xMixe.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 0)
                {
                    xMixe.xRenderComponent.fPassedTicks = 1f;
                }
            }

            // Dash: Bones is lerped from v2BonesOriginPos to (114, 439) over 50 ticks. fPerc is
            // taken before the counter increments, so the tick with counter 50 places him exactly
            // at the end, and counter 51 then ends the state.
            if (iCaptainBonesState == 1)
            {
                Vector2 v2End = new Vector2(114, 439);
                int iMaxCounter = 50;
                float fPerc = iCaptainBonesCounter / (float)iMaxCounter;

                xBones.xTransform.v2Pos = Vector2.Lerp(v2BonesOriginPos, v2End, fPerc);
                iCaptainBonesCounter++;
                // Leaves a ghost image on every even count, 25 images over the dash.
                if (iCaptainBonesCounter % 2 == 0)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBones.xTransform.v2Pos, xBones.xRenderComponent, Color.White, 0.03f, 0.3f, 0f));
                }
                // Halfway through, at count 25, all of Bones' parts switch to animation 101.
                if (iCaptainBonesCounter == iMaxCounter / 2)
                {
                    (xBones.xBehaviour as CaptainBonesAI).SwitchAnimationInAll(101, true);
                }

                // While Bones is right of x = 148, his shadow drops 0.5 pixels per tick and
                // shrinks as 1 - fPerc·0.6 (0.7 at fPerc 0.5). Left of that line it snaps back to
                // offset 0 and scale 1.
                if (xBones.xTransform.v2Pos.X > 148f)
                {
                    (xBones.xBehaviour as CaptainBonesAI).xShadow.v2OffsetRenderPos.Y += 0.5f;
                    (xBones.xBehaviour as CaptainBonesAI).xShadow.fScale = 1f - fPerc * 0.6f;
                }
                else
                {
                    (xBones.xBehaviour as CaptainBonesAI).xShadow.v2OffsetRenderPos.Y = 0f;
                    (xBones.xBehaviour as CaptainBonesAI).xShadow.fScale = 1f;
                }

                // Ending the dash clears bBreak so the cutscene can continue, and switches the
                // head to animation 1341.
                if (iCaptainBonesCounter > iMaxCounter)
                {
                    iCaptainBonesState = 2;
                    Program.game.xCutsceneMaster.bBreak = false;
                    (xBones.xBehaviour as CaptainBonesAI).xHead.xRenderComponent.AsAnimated().SwitchAnimation(1341);
                }
            }

            else if (iCaptainBonesState >= 10 && iCaptainBonesState <= 12)
            {
                // In every bounce phase the head's base position drifts down 0.5 per tick until it
                // reaches y = 330.
                if (xBonesHead.xTransform.v2Pos.Y < 330f) xBonesHead.xTransform.v2Pos.Y += 0.5f;

                // Phase 10 is the first fall: gravity starts at -2 from instruction 7 and gains
                // 0.1 per tick. The head first moves up, then down, until its offset reaches -32
                // or lower on screen.
                if (iCaptainBonesState == 10)
                {
                    fHeadBounceGravity += 0.1f;
                    xBonesHead.xRenderComponent.v2OffsetRenderPos.Y += fHeadBounceGravity;

                    if (xBonesHead.xRenderComponent.v2OffsetRenderPos.Y >= -32f)
                    {
                        iCaptainBonesState = 11;
                        iCaptainBonesCounter = 0;
                    }
                }
                else if (iCaptainBonesState == 11)
                {
                    // Phase 11 is the rebound: speed above 0.5 is damped by 0.9, then 0.05 is
                    // taken away each tick. The phase ends on the first tick the head is moving up
                    // with its offset at -16 or less, and its virtual height is then set to 0.
                    if (fHeadBounceGravity > 0.5f)
                    {
                        fHeadBounceGravity *= 0.9f;
                    }
                    fHeadBounceGravity -= 0.05f;
                    xBonesHead.xRenderComponent.v2OffsetRenderPos.Y += fHeadBounceGravity;

                    if (xBonesHead.xRenderComponent.v2OffsetRenderPos.Y <= -16f && fHeadBounceGravity < 0)
                    {
                        xBonesHead.xRenderComponent.fVirtualHeight = 0f;
                        iCaptainBonesState = 12;
                        iCaptainBonesCounter = 0;
                    }
                }
                else if (iCaptainBonesState == 12)
                {
                }
            }

            else if (iCaptainBonesState == 20)
            {
                // Phase 20 pins the head to the player's position and raises its offset from -20
                // to -30 over 20 ticks, for example -25 at count 10.
                if (iCaptainBonesCounter < 20)
                {
                    iCaptainBonesCounter++;
                }
                float fPerc = iCaptainBonesCounter / 20f;

                xBonesHead.xTransform.v2Pos = Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos;
                xBonesHead.xRenderComponent.v2OffsetRenderPos = new Vector2(-12f, -20f - fPerc * 10f);
            }

            if (iPlayerRunState == 1)
            {
                iPlayerRunCounter++;

                // fFall goes from 59/60 down to 0 over 60 ticks. It sets both the player's
                // downward step and their animation speed, so the player slides 29.5 pixels in all
                // while slowing to a stop.
                float fFall = 1f - iPlayerRunCounter / 60f;
                Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos.Y += fFall;
                Program.game.xGameSessionData.xMainCharacter.xEntity.xRenderComponent.fAnimationTimeWarp = fFall;

                // When the slide ends, state 2 is set and bBreak is cleared.
                if (iPlayerRunCounter == 60)
                {
                    iPlayerRunState = 2;
                    iPlayerRunCounter = 0;
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }

            if (iPineTrapState == 1)
            {
                // The trap slides 1 pixel per tick while the rendered frame is below 4 and 0.5
                // after that. The move stops once the current animation reports bAtEnd.
                if (xPineTrapBehind.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame < 4)
                {
                    xPineTrapBehind.xTransform.v2Pos.X += 1f;
                }
                else
                {
                    xPineTrapBehind.xTransform.v2Pos.X += 0.5f;
                }

                if (xPineTrapBehind.xRenderComponent.AsAnimated().GetCurrentAnimation().bAtEnd)
                {
                    iPineTrapState = 0;
                }
            }
        }

        /// <summary>
        /// Handles numbered cutscene instructions. IDs 0 to 10 and 19 to 20 drive Captain Bones, 4
        /// to 6 drive Mixe, 30 to 34 drive the Pine trap, and 35 to 41 drive the catalyst scene.
        /// Any other ID does nothing.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                (xBones.xBehaviour as CaptainBonesAI).xHead.xRenderComponent.AsAnimated().SwitchAnimation(1339);
            }
            else if (byInstructionID == 1)
            {
                // Instruction 1 starts the dash from wherever Bones currently stands.
                iCaptainBonesCounter = 0;
                iCaptainBonesState = 1;
                v2BonesOriginPos = xBones.xTransform.v2Pos;
                (xBones.xBehaviour as CaptainBonesAI).xHead.xRenderComponent.AsAnimated().SwitchAnimation(1340);
            }
            else if (byInstructionID == 2)
            {
                // Instruction 2 sets the Bones state back to idle, which stops any dash in
                // progress.
                iCaptainBonesCounter = 0;
                iCaptainBonesState = 0;
            }
            else if (byInstructionID == 3)
            {
                // Instruction 3 fades out the body, head and weapon over 10 ticks, and the shadow
                // with an extra 0.5 argument.
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xBones.xRenderComponent, 10), true);
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent((xBones.xBehaviour as CaptainBonesAI).xHead.xRenderComponent, 10), true);
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent((xBones.xBehaviour as CaptainBonesAI).xWeapon, 10), true);
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent((xBones.xBehaviour as CaptainBonesAI).xShadow, 10, 0.5f), true);
            }
            else if (byInstructionID == 4)
            {
                // Plays the reminder for the first unfinished objective among 0, 1 and 2, and sets
                // iMixeQuestRepeat so that Update chains the later ones. If the quest is missing
                // or all three objectives are finished, nothing happens.
                Quest xQuest = CAS.GetQuestInstanceIfAny(QuestCodex.QuestID._MainQuest_GhostShip_AGhastlyGathering);

                if (xQuest != null)
                {
                    if (!xQuest.lxObjectives[0].bFinished)
                    {
                        iMixeQuestRepeat = 1;
                        Program.game._Dialogue_EnterWorldDialogue("Mixe_DuringQuest_KiyRepeat01", false, "");
                    }
                    else if (!xQuest.lxObjectives[1].bFinished)
                    {
                        iMixeQuestRepeat = 2;
                        Program.game._Dialogue_EnterWorldDialogue("Mixe_DuringQuest_MacRepeat01", false, "");
                    }
                    else if (!xQuest.lxObjectives[2].bFinished)
                    {
                        iMixeQuestRepeat = 0;
                        Program.game._Dialogue_EnterWorldDialogue("Mixe_DuringQuest_ShaikRepeat01", false, "");
                    }
                }
            }
            else if (byInstructionID == 5)
            {
                iPrepareKeyShow = 1;
            }
            else if (byInstructionID == 6)
            {
                iPrepareKeyShow = 0;
            }
            else if (byInstructionID == 7)
            {
                // Takes the head away from the AI, whose reference is set to null, so only this
                // bagman moves and animates it from here on.
                xBonesHead = (xBones.xBehaviour as CaptainBonesAI).xHead;

                (xBones.xBehaviour as CaptainBonesAI).xHead = null;

                xBonesHead.xRenderComponent.AsAnimated().SwitchAnimation(1337, Animation.CancelOptions.IgnoreIfPlaying);
                xBonesHead.xRenderComponent.v2OffsetRenderPos.X = -12f;

                iCaptainBonesState = 10;
                iCaptainBonesCounter = 0;

                // The shadow keeps its real texture in txTwilightRender, while txTexture is set to
                // the force-render null texture. It shares the head's transform, drawn below
                // sorted sprites with an offset of (12, 6) and a scale of (0.4, 0.8).
                xHeadShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Captain Bones/Idle/ShadowSingle"));
                xHeadShadow.txTwilightRender = xHeadShadow.txTexture;
                xHeadShadow.txTexture = RenderMaster.txNullTex_ForceRender;
                Program.game.xRenderMaster.RegisterBelowSorted(xHeadShadow);
                xHeadShadow.xTransform = xBonesHead.xTransform;
                xHeadShadow.v2Offset = new Vector2(12f, 6f);
                xHeadShadow.v2Scale = new Vector2(0.4f, 0.8f);

                // A negative start speed makes the head pop upward before gravity brings it down
                // in phase 10.
                fHeadBounceGravity = -2f;
            }
            else if (byInstructionID == 8)
            {
                iPlayerRunState = 1;
                iPlayerRunCounter = 0;
                // Starts the player slide that Update runs as iPlayerRunState 1.
                Program.game.xGameSessionData.xMainCharacter.xEntity.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (byInstructionID == 9)
            {
                // Instruction 9 hides the head's shadow and hands the head to phase 20, which
                // keeps it above the player.
                iCaptainBonesState = 20;
                iCaptainBonesCounter = 0;
                xHeadShadow.fAlpha = 0f;

                xBonesHead.xRenderComponent.fVirtualHeight = 20f;
            }
            else if (byInstructionID == 10)
            {
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xBonesHead.xRenderComponent, 30), true);
            }
            else if (byInstructionID == 19)
            {
                // Unregisters the head wherever it currently is: on the AI if instruction 7 has
                // not detached it, otherwise the detached copy.
                if (xBonesHead == null)
                {
                    (xBones.xBehaviour as CaptainBonesAI).xHead.xRenderComponent.Unregister();
                }
                else
                {
                    xBonesHead.xRenderComponent.Unregister();
                }

                if (xHeadShadow != null)
                {
                    xHeadShadow.fAlpha = 0f;
                }
            }
            else if (byInstructionID == 20)
            {
                if (xBonesHead != null)
                {
                    xBonesHead.xRenderComponent.Unregister();
                }
            }
            else if (byInstructionID == 30)
            {
                // Instruction 30 places the back trap at (369, 395), which also moves the front
                // half, and starts the slide handled in Update.
                iPineTrapState = 1;
                xPineTrapBehind.xRenderComponent.AsAnimated().SwitchAnimation(1);
                xPineTrapBehind.xTransform.v2Pos = new Vector2(369f, 395f);
            }
            else if (byInstructionID == 31)
            {
                // Switching the back half to animation 2 also starts the front half's frames,
                // through OnPineBehind when that animation ends.
                xPineTrapBehind.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            else if (byInstructionID == 32)
            {
                NPC xPine = CAS.GetNamedEntity(NPCCodex.NPCTypes.GhostShip_Pine) as NPC;
                // Applies the DiscardAlphaLessThan effect to Pine with a 0.85 threshold.
                xPine.xRenderComponent.SetEffect(Program.game.dsxEffects["DiscardAlphaLessThan"], 10);
                xPine.xRenderComponent.dsfFloatShaderParameters["discardAlpha"] = 0.85f;
            }
            else if (byInstructionID == 33)
            {
                // Instruction 33 parks Pine off-screen, removes the front half and plays the
                // flipped finish animation on the back half. Instruction 34 removes both halves
                // instead.
                NPC xPine = CAS.GetNamedEntity(NPCCodex.NPCTypes.GhostShip_Pine) as NPC;
                xPine.xTransform.SetBoth(new Vector2(-100f, 0f));
                xPineTrapInFront.bToBeDestroyed = true;
                
                xPineTrapBehind.xRenderComponent.AsAnimated().SwitchAnimation(4);
            }
            else if (byInstructionID == 34)
            {
                NPC xPine = CAS.GetNamedEntity(NPCCodex.NPCTypes.GhostShip_Pine) as NPC;
                xPine.xTransform.SetBoth(new Vector2(-100f, 0f));
                xPineTrapInFront.bToBeDestroyed = true;
                xPineTrapBehind.bToBeDestroyed = true;
            }
            else if (byInstructionID == 35)
            {
                // Instruction 35 puts the Bishop on the absolute GUI layer and starts catalyst
                // state 1 with the counter at -18, which is the pre-roll before the timeline's
                // first event.
                Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xBishop.xRenderComponent, false);

                iMortalityCatalystState = 1;
                iMortalityCatalystCounter = 0;
                iMortalityCatalystCounter = -18;
            }
            else if (byInstructionID == 36)
            {
                if (xCatalystOfMortality != null)
                {
                    xCatalystOfMortality.bToBeDestroyed = true;
                }
            }
            else if (byInstructionID == 37)
            {
                // Instruction 37 moves the catalyst to just above the player, at an offset of (-1,
                // -22), for the rise in state 4.
                iMortalityCatalystState = 4;
                iMortalityCatalystCounter = 0;
                xCatalystOfMortality.xTransform.v2Pos = Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos + new Vector2(-1f, -22f);
            }
            else if (byInstructionID == 38)
            {
                // Instruction 38 ends the catalyst state and fades both the catalyst and its pulse
                // out over 20 ticks.
                iMortalityCatalystState = 0;
                iMortalityCatalystCounter = 0;

                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xCatalystOfMortalityPulse.xRenderComponent, 20), true);
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xCatalystOfMortality.xRenderComponent, 20), true);
            }
            else if (byInstructionID == 39)
            {
                if (xCatalystOfMortality != null) {
                    xCatalystOfMortality.xTransform.v2Pos = new Vector2(-100f, 0f);
                }
            }
            else if (byInstructionID == 40)
            {
                // Instruction 40 ends the freeze at once, whatever point the timeline has reached,
                // and turns the catalyst state off.
                FinishCatalystTimeFreeze();

                iMortalityCatalystState = 0;
                iMortalityCatalystCounter = 0;
            }
            else if (byInstructionID == 41)
            {
                // Instruction 41 takes only the Bishop and this bagman off the forced update list
                // and leaves the halt flag as it is.
                Program.game.xEntityMaster.lxForcedUpdateList.Remove(xBishop);
                Program.game.xEntityMaster.lxForcedUpdateList.Remove(this);
            }
        }
    }
}
