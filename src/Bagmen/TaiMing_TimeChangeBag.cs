/*
 * Runs a time-travel area from one controller. It swaps which half of the map, split at Y = 10000,
 * has live static colliders and active enemies, and it stages flashbacks when an orb is touched.
 * OnInstruction is the main entry: instruction 10 stores the orb number and starts a counter.
 * Update advances that counter for 19 calls, then loads a cutscene, a distortion overlay, a
 * background window and a ring of particles. Instructions 12 and 14 add ghost figures, props and
 * effects; 11 starts a fade that Update ends by destroying the figures; 13 tears everything down
 * at once. These paths share iOrb, iTouchOrbCounter, xPastWindow, two flashback lists and the
 * level's named-entity dictionaries, under keys such as GuestOrSign01 to GuestOrSign03, "sakura",
 * "remove" and "remove2".
 */
namespace Bagmen
{
    using System;
    using Watchers;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SoG;
    using Behaviours;
    using Microsoft.Xna.Framework.Content;
    using System.Collections.Generic;

    /// <summary>
    /// Bagman subclass whose fields hold all the state of the orb flashbacks and the collider swap.
    /// That state is shared by OnInstruction, Update and the public methods. iTouchOrbCounter and
    /// iOrb are the guards OnInstruction checks before it starts or cancels a flashback.
    /// </summary>
    public class TaiMing_TimeChangeBag : Bagman
    {
        #region Fields

        /// <summary>
        /// Static colliders that are currently taken out of the game's collision list.
        /// ChangeColliders adds these back and replaces the list with the colliders it has just
        /// removed, so the two groups trade places on each call. The list starts empty, so the
        /// first call only removes.
        /// </summary>
        public List<Collider> lxSleepingColliders = new List<Collider>();
        public TimeRift_InstaSingle xPhaseShift_ReturnThroughTimeHelper;
        /// <summary>
        /// Background window built by each flash in Update. Update fades it, and both teardown
        /// paths unregister its render component. Neither teardown sets it back to null, so
        /// Update's checks on bToBeDestroyed and on xDistortions decide whether it still counts as
        /// active.
        /// </summary>
        public StaticEnvironment xPastWindow;
        public List<BasicStatueAI> lxStatues = new List<BasicStatueAI>();
        /// <summary>
        /// Effects that Update fades by 0.02 per call during the fade. Instruction 13 marks each
        /// one for destruction and empties the list; the timed teardown in Update leaves the list
        /// as it is.
        /// </summary>
        public List<SortedAnimated> lxSortedAnimatedInFlashback = new List<SortedAnimated>();
        /// <summary>
        /// Ghost NPCs spawned by instruction 12 that need cleanup beyond the GuestOrSign01 to
        /// GuestOrSign03 keys. Both teardown paths destroy every NPC in this list by its iID and
        /// leave it empty.
        /// </summary>
        public List<NPC> lxAdditionalNPCsInFlashback = new List<NPC>();

        /// <summary>
        /// Orb number taken from instruction 10's afParams[0] through an int cast, so 3.7 becomes
        /// 3. Values 2 to 12 pick a cutscene and a background in Update. 0 means no flashback is
        /// set, and instruction 13 checks for that before it tears anything down.
        /// </summary>
        public int iOrb;
        /// <summary>
        /// Three-state timer. 0 is idle. A positive value counts up after a touch until it reaches
        /// 20, which triggers the flash. A negative value counts down after instruction 11 until it
        /// reaches -50, which triggers the teardown.
        /// </summary>
        public int iTouchOrbCounter;

        /// <summary>
        /// When false, ChangeColliders returns at once and touches neither colliders nor enemies.
        /// </summary>
        public bool bAlternateColliders = true;

        #endregion //Fields

        #region Methods

        #region infini

        /// <summary>
        /// Moves static colliders between the game's live list and lxSleepingColliders so that only
        /// one side of Y = 10000 collides, and disables enemies on the other side. bActivatePast =
        /// true takes out colliders below 10000, so the past side is at 10000 and above; false
        /// takes out those at 10000 and above. Calls must alternate. If true is passed twice, the
        /// second scan finds nothing to remove, re-adds the sleeping below-10000 group and empties
        /// lxSleepingColliders, so both halves end up active.
        /// </summary>
        public void ChangeColliders(Boolean bActivatePast)
        {
            if (!bAlternateColliders)
            {
                return;
            }
            List<Collider> lxCollidersToBin = new List<Collider>();
            // This is a reference to the game's own static collider list, so the removals and
            // additions below change what the collision system sees directly.
            List<Collider> lxCurrentActiveColliders = Program.game.xCollisionMaster.lxStaticColliders;
            // A collider whose ibitLayers shares a bit with this mask, built from layer 9, is
            // never moved by either branch, so it stays active on both sides of the split.
            int iMask = Utility.CreateIntMask(new int[] { 9 });
            if (!bActivatePast)
            {
                //go through current active colliders, move disabled ones that qualify to dust bin, than enable sleeping colliders
                for (int i = 0; i < lxCurrentActiveColliders.Count; i++)
                {
                    // Decrementing i after RemoveAt makes the loop test the element that slid into
                    // the freed slot; without it, the collider after each removed one would be
                    // skipped. A collider at exactly Y = 10000 counts as the upper side.
                    if (lxCurrentActiveColliders[i].WorldPosition.Y >= 10000 && (lxCurrentActiveColliders[i].ibitLayers & iMask) == 0)
                    {
                        lxCollidersToBin.Add(lxCurrentActiveColliders[i]);
                        lxCurrentActiveColliders.RemoveAt(i--);
                    }
                }

                // Every enemy in the dictionary is set one way or the other, so an enemy that
                // crossed the line since the last call is sorted again. Enemies at Y 10000 or more
                // are disabled and the rest are enabled.
                foreach (Enemy enLoop in Program.game.dixEnemyList.Values)
                {
                    if (enLoop.xTransform.v2Pos.Y >= 10000)
                    {
                        enLoop.bCompleteDisable = true;
                    }
                    else
                    {
                        enLoop.bCompleteDisable = false;
                    }
                }
            }
            else
            {
                // Mirror of the other branch: colliders with Y below 10000 that are not on the
                // mask layer leave the live list, using the same index step-back after each
                // removal.
                for (int i = 0; i < lxCurrentActiveColliders.Count; i++)
                {
                    if (lxCurrentActiveColliders[i].WorldPosition.Y < 10000 && (lxCurrentActiveColliders[i].ibitLayers & iMask) == 0)
                    {
                        lxCollidersToBin.Add(lxCurrentActiveColliders[i]);
                        lxCurrentActiveColliders.RemoveAt(i--);
                    }
                }

                // Enemies below Y 10000 are disabled and those at 10000 or more are enabled, the
                // reverse of the other branch.
                foreach (Enemy enLoop in Program.game.dixEnemyList.Values)
                {
                    if (enLoop.xTransform.v2Pos.Y < 10000)
                    {
                        enLoop.bCompleteDisable = true;
                    }
                    else
                    {
                        enLoop.bCompleteDisable = false;
                    }
                }
            }

            // Sleeping colliders are added only after the scan, so they are not tested and removed
            // again in the same call. On the first call the sleeping list is empty and nothing is
            // added.
            for (int i = 0; i < lxSleepingColliders.Count; i++)
            {
                lxCurrentActiveColliders.Add(lxSleepingColliders[i]);
            }

            // The group removed by this call becomes the new sleeping set. The old list object is
            // replaced rather than cleared.
            lxSleepingColliders = lxCollidersToBin;
        }

        #endregion

        /// <summary>
        /// Handles a switch of era. It clears the game-over control's preferred tips, then makes
        /// each live elite TimeTemple_Echo enemy release the player it is locked onto and record
        /// that the player tried to escape.
        /// </summary>
        public void TimeChanged(Boolean bToPast)
        {
            Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();

            foreach (Enemy enLoop in Program.game.dixEnemyList.Values)
            {
                // Only enemies that are not defeated, have an elite behaviour and are of type
                // TimeTemple_Echo are touched. The direct cast below requires their behaviour to
                // be an EchoOfMadnessAI; any other type throws InvalidCastException.
                if (enLoop.bDefeated == false && enLoop.xBehaviour.bIsElite && enLoop.enType == EnemyCodex.EnemyTypes.TimeTemple_Echo)
                {
                    // PlayerRemovedFromPlay is called only when a lock exists, while
                    // bPlayerTriedToEscape is set in either case.
                    if (enLoop.xBehaviour.xPlayerLockedOnto != null)
                    {
                        enLoop.xBehaviour.PlayerRemovedFromPlay(enLoop.xBehaviour.xPlayerLockedOnto);
                    }
                    ((EchoOfMadnessAI)enLoop.xBehaviour).bPlayerTriedToEscape = true;
                }
            }
        }

        /// <summary>
        /// Per-frame driver of the orb flashback, steered by iTouchOrbCounter. Positive values
        /// count up to 20 and then build the flashback once. Negative values count down to -50
        /// while the scene fades, and then tear it down. At 0 neither branch runs. Between the two
        /// branches, the distortion offset is nudged on each call while a past window is active.
        /// </summary>
        public override void Update()
        {
            if (iTouchOrbCounter > 0)
            {
                // Instruction 10 starts the counter at 1 and the first Update makes it 2, so the
                // threshold of 20 is reached on the 19th call.
                iTouchOrbCounter++;

                if (iTouchOrbCounter >= 20)
                {
                    // Resetting to 0 before the work means this block runs once, and instruction
                    // 10 accepts a new touch again as soon as it has finished.
                    iTouchOrbCounter = 0;

                    //flash
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TempleRestorationBlock);
                    // Together with the removal just above, these clear the TempleRestoration,
                    // Temple_OutsideDate5 and FlashbackBkg flags from the session before the new
                    // cutscene is loaded, so none of them is still set from an earlier flashback
                    // when it starts.
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TempleRestorationSpinning);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TempleRestorationPhoto);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TempleRestorationChanting);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TempleRestorationChantingDay);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TempleRestorationStatue);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TempleRestorationEnd);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TempleRestorationLapys);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TempleRestorationGuestBook);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.Temple_OutsideDate5);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.FlashbackBkg_OutsideHQ);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.FlashbackBkg_SantaFae);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.FlashbackBkg_InPort);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.FlashbackBkg_Ferrets);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.FlashbackBkg_Flying);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.FlashbackBkg_StartVillage);
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.FlashbackBkg_TimeTemple);

                    // iOrb picks the cutscene: 2 to 7 load the main-story TaiMing flashbacks and 8
                    // to 12 load the optional ones. Any other value loads no cutscene, but the
                    // rest of this block still runs.
                    if (iOrb == 2)
                    {
                        Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_Flashback01);
                    }
                    else if (iOrb == 3)
                    {
                        Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_Flashback02);
                    }
                    else if (iOrb == 4)
                    {
                        Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_Flashback03_ZhamlaReading);
                    }
                    else if (iOrb == 5)
                    {
                        Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_Flashback05_PriestsTalkingInShrine);
                    }
                    else if (iOrb == 6)
                    {
                        Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_Flashback06_TalkingWithPine);
                    }
                    else if (iOrb == 7)
                    {
                        Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_TaiMing_Flashback07_RoundTable);
                    }
                    else if (iOrb == 8)
                    {
                        Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._OptionalFlashback_01OutsideHQ);
                    }
                    else if (iOrb == 9)
                    {
                        Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._OptionalFlashback_02SantaFae);
                    }
                    else if (iOrb == 10)
                    {
                        Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._OptionalFlashback_03ZhamlaCard);
                    }
                    else if (iOrb == 11)
                    {
                        Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._OptionalFlashback_04BlackFerrets);
                    }
                    else if (iOrb == 12)
                    {
                        Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._OptionalFlashback_05PineAndTannie);
                    }

                    // The sound cue plays for every value of iOrb, including values that chose no
                    // cutscene.
                    Program.game.xSoundSystem.PlayInterfaceCue("TimeOrbEffect");

                    //set up new image

                    Vector2 v2Pos = new Vector2(362, 1676);
                    // For an iOrb outside 2 to 12, the position stays (362, 1676) and the
                    // background path stays empty. Each orb from 2 to 12 sets its own texture and
                    // the world point where the window, haze mask and particle burst are placed;
                    // for example, orb 8 uses (19349, 278).
                    string strBkg = "";

                    if (iOrb == 2)
                    {
                        strBkg = "Bkg/Zone016_TimeTemple/Flashbacks/Flashback01A";
                        v2Pos = new Vector2(581, 828);
                    }
                    else if (iOrb == 3)
                    {
                        strBkg = "Bkg/Zone016_TimeTemple/Flashbacks/Flashback02";
                        v2Pos = new Vector2(439, 301);
                    }
                    else if (iOrb == 4)
                    {
                        strBkg = "Bkg/Zone016_TimeTemple/Flashbacks/Flashback03";
                        v2Pos = new Vector2(4321, 161);
                    }
                    else if (iOrb == 5)
                    {
                        strBkg = "Bkg/Zone016_TimeTemple/Flashbacks/Flashback04";
                        v2Pos = new Vector2(445, 151);
                    }
                    else if (iOrb == 6)
                    {
                        strBkg = "Bkg/Zone016_TimeTemple/Flashbacks/Flashback05";
                        v2Pos = new Vector2(332, 190);
                    }
                    else if (iOrb == 7)
                    {
                        strBkg = "Bkg/Zone016_TimeTemple/Flashbacks/Flashback06";
                        v2Pos = new Vector2(322, 190);
                    }
                    else if (iOrb == 8)
                    {
                        strBkg = "Bkg/Zone010_CollectorsHQ/FlashbackBkg";
                        v2Pos = new Vector2(19349, 278);
                    }
                    else if (iOrb == 9)
                    {
                        strBkg = "Bkg/Zone013_Winterland/FlashbackBkg_SantaFae";
                        v2Pos = new Vector2(363, 860);
                    }
                    else if (iOrb == 10)
                    {
                        strBkg = "Bkg/StartVillage/FlashbackZhamla";
                        v2Pos = new Vector2(891, 214);
                    }
                    else if (iOrb == 11)
                    {
                        strBkg = "Bkg/Zone017_Desert/flashback_ferrets";
                        v2Pos = new Vector2(1142, 586);
                    }
                    else if (iOrb == 12)
                    {
                        strBkg = "Bkg/Zone009_FlyingTemple/Flashback";
                        v2Pos = new Vector2(258, 311);
                    }

                    // Local alias for the same game object. Program.game and game are
                    // interchangeable in the lines below.
                    Game1 game = Program.game;
                    // Two DistortionControl objects are built in a row from the GraphicsDevice.
                    // The grade and bEffectOn set on the next two lines go to the control made
                    // here, and xDistortions ends up holding the one built from distortiontest5.
                    Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest");
                    Program.game.xRenderMaster.xDistortions.fDistortGrade = 0.045f;
                    Program.game.xRenderMaster.xDistortions.bEffectOn = true;
                    Program.game.xRenderMaster.xDistortions = new RenderMaster.DistortionControl(Program.game.GraphicsDevice, "distortiontest5");
                    // With automatic offset movement off, the only change to fDistortionOffset
                    // here is the 0.0001 that Update adds on each call while the past window is
                    // active.
                    Program.game.xRenderMaster.xDistortions.bAutoMoveOffset = false;
                    // The haze mask texture is loaded from the region's content manager and placed
                    // at the orb's position through a new TransformComponent. The next line adds
                    // it to lxAreasOfHaze on the current distortion control.
                    StaticRenderComponent xMask = new StaticRenderComponent(game.xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone016_TimeTemple/Flashbacks/DistortionMask4"), new TransformComponent(v2Pos));
                    Program.game.xRenderMaster.xDistortions.lxAreasOfHaze.Add(xMask);
                    // This orb's background becomes a static environment at the same position. It
                    // is stored in xPastWindow so that Update can fade it and the teardown paths
                    // can unregister it.
                    StaticEnvironment envPast = game._LoadObject_LoadArbitraryStatic(strBkg, v2Pos, new Vector2(205, 180), 1000);
                    // Uses the texture's bounds center as the render offset; for example, a
                    // texture with 400 × 300 bounds gets an offset of (200, 150).
                    envPast.xRenderComponent.v2Offset = Utility.PointToVector2(envPast.xRenderComponent.txTexture.Bounds.Center);
                    xPastWindow = envPast;
                    // The mask and the window each get a ScaleInRenderComponent that scales both
                    // dimensions. The mask's watcher takes 40 as its second argument and the
                    // window's takes 31, with the other arguments the same.
                    game._EntityMaster_AddWatcher(new ScaleInRenderComponent(xMask, 40, 0.0f, 0, ScaleInRenderComponent.DimensionToScale.Both, 1.0f), false);
                    game._EntityMaster_AddWatcher(new ScaleInRenderComponent(envPast.xRenderComponent, 31, 0.0f, 0, ScaleInRenderComponent.DimensionToScale.Both, 1.0f), false);

                    // Particle ring: 80 particles, one for each equal slice of a full turn.
                    int iTotalNumber = 80;
                    // 6.28318548 is 2π as a float, so each slice is about 0.0785 radians wide.
                    float fStep = 6.28318548f / iTotalNumber;
                    Random rRand = CAS.RandomInVisual;
                    for (int i = 0; i < iTotalNumber; i++)
                    {
                        // Each angle is the start of its slice plus a random fraction of one
                        // slice. Particle 10, for example, lands between about 0.785 and 0.864
                        // radians, so no two particles share a slice.
                        float fRadians = fStep * i + ((float)rRand.NextDouble() * fStep);
                        Vector2 v2Direction = Utility.RadiansToVector2(fRadians);
                        float fRand = (float)rRand.NextDouble();

                        // Speed is the unit direction scaled by 6 plus up to 2, so it lies between
                        // 6 and 8. The integer argument after it is 80 plus (int)(5 × fRand),
                        // which gives 80 to 84. The speed draws from the game's randomInVisual,
                        // while the angle and fRand come from CAS.RandomInVisual.
                        Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium,
                            v2Direction * (6 + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 80 + (int)(5 * fRand), 30, 0.96f));
                    }
                }
            }

            // Runs whatever the counter's value, as long as a past window exists, is not flagged
            // for destruction and the distortion control is still set. At 0.0001 per call, the
            // offset grows by 0.06 over 600 calls.
            if (xPastWindow != null && !xPastWindow.bToBeDestroyed && Program.game.xRenderMaster.xDistortions != null)
            {
                Program.game.xRenderMaster.xDistortions.fDistortionOffset += 0.0001f;
            }

            // Fade branch, entered after instruction 11 sets the counter to -1.
            if (iTouchOrbCounter < 0)
            {
                iTouchOrbCounter--;
                // iTimebomb is the number of steps so far as a positive count. The first call
                // moves the counter to -2, giving 2, and it reaches 50 on the 49th call.
                int iTimebomb = -iTouchOrbCounter;

                // All fading and the teardown sit inside this null check, so they only happen
                // while a distortion control exists.
                if (Program.game.xRenderMaster.xDistortions != null)
                {
                    // The grade loses 0.001 per call, but only while it is still above 0 when
                    // checked.
                    if (Program.game.xRenderMaster.xDistortions.fDistortGrade > 0.0f)
                    {
                        Program.game.xRenderMaster.xDistortions.fDistortGrade -= 0.001f;
                    }

                    // Window alpha drops by 0.02 per call while above 0; over the 49 calls of the
                    // fade, that removes up to 0.98.
                    if (xPastWindow.xRenderComponent.fAlpha > 0.0f)
                    {
                        xPastWindow.xRenderComponent.fAlpha -= 0.02f;
                    }

                    // The three GuestOrSign NPCs fade only when the current level's region is
                    // TimeTemple or TimeTempleInner. In other regions their alpha is left alone
                    // until the teardown destroys them.
                    if (Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.TimeTemple || Program.game.xLevelMaster.xCurrentLevel.enRegion == Level.WorldRegion.TimeTempleInner)
                    {
                        if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.GuestOrSign01))
                        {
                            // The entry under this key is expected to be an NPC; the as cast gives
                            // null for any other entity type.
                            NPC enLoop = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as NPC;
                            enLoop.xRenderComponent.fAlpha -= 0.02f;
                        }
                        if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.GuestOrSign02))
                        {
                            NPC enLoop = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] as NPC;
                            enLoop.xRenderComponent.fAlpha -= 0.02f;
                        }
                        if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.GuestOrSign03))
                        {
                            NPC enLoop = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03] as NPC;
                            enLoop.xRenderComponent.fAlpha -= 0.02f;
                        }
                    }
                    // Both flashback lists fade by the same 0.02 per call with no lower bound. A
                    // figure spawned at 0.85 passes 0 after 43 calls.
                    for (int iLoop = 0; iLoop < lxSortedAnimatedInFlashback.Count; iLoop++)
                    {
                        lxSortedAnimatedInFlashback[iLoop].xRenderComponent.fAlpha -= 0.02f;
                    }
                    for (int iLoop = 0; iLoop < lxAdditionalNPCsInFlashback.Count; iLoop++)
                    {
                        lxAdditionalNPCsInFlashback[iLoop].xRenderComponent.fAlpha -= 0.02f;
                    }

                    // Props stored under the string keys "sakura", "remove" and "remove2" by
                    // instructions 12 and 14 fade as well. Each is cast to the type those branches
                    // stored.
                    if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("sakura"))
                    {
                        (Program.game.xLevelMaster.dsxNamedEntities["sakura"] as StaticEnvironment).xRenderComponent.fAlpha -= 0.02f;
                    }
                    if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("remove"))
                    {
                        (Program.game.xLevelMaster.dsxNamedEntities["remove"] as SortedAnimated).xRenderComponent.fAlpha -= 0.02f;
                    }
                    if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("remove2"))
                    {
                        (Program.game.xLevelMaster.dsxNamedEntities["remove2"] as SortedAnimated).xRenderComponent.fAlpha -= 0.02f;
                    }

                    // Teardown on the 49th call of the fade: the state returns to idle, the window
                    // and the distortion go away, and the ghost NPCs are destroyed. It leaves
                    // lxSortedAnimatedInFlashback, the "sakura", "remove" and "remove2" props and
                    // the fake card watcher as they are. Instruction 13 clears those, but only
                    // while iOrb is not 0.
                    if (iTimebomb >= 50)
                    {
                        // With both values back at 0, instruction 10 accepts the next touch, and
                        // instruction 13 stops doing anything.
                        iOrb = 0;
                        iTouchOrbCounter = 0;

                        // The window's render component is unregistered, but the entity is not
                        // flagged bToBeDestroyed. Update's offset nudge still stops, because
                        // xDistortions becomes null on the next line.
                        xPastWindow.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.xDistortions = null;

                        // Each GuestOrSign key is checked before use, so a missing figure is
                        // skipped. The keys themselves stay in denxNamedEntities afterwards.
                        if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.GuestOrSign01))
                        {
                            Program.game._EntityMaster_DestroyNPC((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as NPC).iID);
                        }
                        if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.GuestOrSign02))
                        {
                            Program.game._EntityMaster_DestroyNPC((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] as NPC).iID);
                        }
                        if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.GuestOrSign03))
                        {
                            Program.game._EntityMaster_DestroyNPC((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03] as NPC).iID);
                        }
                        // RemoveAt followed by iLoop-- keeps the index at 0, so every NPC is
                        // destroyed by its iID and the list ends empty.
                        for (int iLoop = 0; iLoop < lxAdditionalNPCsInFlashback.Count; iLoop++)
                        {
                            Program.game._EntityMaster_DestroyNPC(lxAdditionalNPCsInFlashback[iLoop].iID);
                            lxAdditionalNPCsInFlashback.RemoveAt(iLoop--);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls ReviveDeadStatue on each entry of lxStatues in list order; statues that are not
        /// dead are left as they are.
        /// </summary>
        public void ReviveAllDeadStatues()
        {
            for (int i = 0; i < lxStatues.Count; i++)
            {
                ReviveDeadStatue(lxStatues[i]);
            }
        }

        /// <summary>
        /// Revive is called only when the statue's current action is Dead, so calling this on an
        /// active statue changes nothing.
        /// </summary>
        public void ReviveDeadStatue(BasicStatueAI xBehaviour)
        {
            if (xBehaviour.enCurrentAction == BasicStatueAI.Action.Dead)
            {
                xBehaviour.Revive();
            }
        }

        /// <summary>
        /// Handler for scripted instructions. After the base Bagman handler has run, ID 10 starts
        /// an orb flashback and 11 starts its fade. ID 12 spawns a flashback figure, prop or effect
        /// chosen by afParams[0]. ID 13 cancels and clears the flashback, and ID 14 plays one of
        /// three effects. Any other ID gets only the base handling.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Base handling runs first for every ID, including the ones handled below.
            base.OnInstruction(byInstructionID, afParams);

            // afParams[0] carries the orb number, which is truncated toward zero by the int cast
            // below.
            if (byInstructionID == 10)
            {
                // Touches are ignored while a flash countdown is in progress. A touch during the
                // fade (negative counter) is also ignored until the teardown has run.
                if (iTouchOrbCounter == 0)
                {
                    // A value of 1 rather than 0 marks the countdown as running, so Update starts
                    // counting up on its next call.
                    iTouchOrbCounter = 1;
                    iOrb = (int)afParams[0];
                }
            }
            else if (byInstructionID == 11)
            {
                // Sets the counter to -1 whatever its current value, so a countdown in progress is
                // replaced by the fade; iOrb is not checked here.
                iTouchOrbCounter = -1;
            }
            else if (byInstructionID == 12)
            {
                // afParams[0] is a float compared with whole numbers 0 to 43; any other value,
                // such as 1.5, matches no branch and does nothing. Most NPC branches follow one
                // recipe. The NPC spawns at a fixed point, picks an animation and is registered
                // under a named key. It gets alpha 0.85 and the SpecialGhostLol effect with
                // Desaturation 0.45 and WhiteGrade 0.20. Its Movement collider group is turned
                // off, it gets a GhostWavyEffect with direction (0, -0.25) and fVirtualHeight
                // 1100, and a FadeInRenderComponent with 60 is added.
                if (afParams[0] == 0)
                {
                    Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.TimeChangeBag_DisableToEcho);
                    // TimeChangeBag_DisableToEcho is cleared before the NPC is created and set
                    // again afterwards only when TimeChangeBag_SwitchColors is not set. The NPC is
                    // therefore always created while that flag is absent.
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TimeChangeBag_DisableToEcho);
                    // Branches 0 and 1 place their figures at Y 816, close to orb 2's window at
                    // (581, 828).
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_ZhamlaYoung, new Vector2(595, 816));
                    if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.TimeChangeBag_SwitchColors))
                    {
                        Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.TimeChangeBag_DisableToEcho);
                    }

                    guest.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                    // Stored under GuestOrSign01, so both the timed teardown and instruction 13
                    // destroy this NPC. A later branch that writes the same key replaces the
                    // stored reference, and then only the newest figure is reachable through it.
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 1)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_TessenYoung, new Vector2(670, 816));
                    guest.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                    // Branches 1 and 2 both write GuestOrSign02. If both run in one flashback, the
                    // GuestOrSign02 lookups in either teardown reach only the NPC from the later
                    // branch.
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 2)
                {
                    // Branches 2 and 3 place figures at (451, 369) and (451, 295), close to orb
                    // 3's window at (439, 301).
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Sizou, new Vector2(451, 369));
                    guest.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 3)
                {
                    Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID.TimeChangeBag_DisableToEcho);
                    // Here the flag is added before the NPC is created and removed right after, so
                    // TimeChangeBag_DisableToEcho is set only while AddNPC runs; branch 0 orders
                    // these steps differently.
                    Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.TimeChangeBag_DisableToEcho);
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_ZhamlaYoung, new Vector2(451, 295));
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TimeChangeBag_DisableToEcho);
                    guest.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 4)
                {
                    // Branches 4, 15 and 34 each load a static backdrop piece and all store it
                    // under "sakura". Each replaces the previous reference, so only the last one
                    // is faded by Update and unregistered by instruction 13.
                    StaticEnvironment xStatic = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Flashbacks/Flashback02_sak00ra", new Vector2(406, 374), Vector2.Zero, 1500);
                    Program.game.xLevelMaster.dsxNamedEntities["sakura"] = xStatic;
                }
                else if (afParams[0] == 5)
                {
                    // Branches 5 to 7 place figures between X 4251 and 4289, close to orb 4's
                    // window at (4321, 161).
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_ZhamlaYoung, new Vector2(4271, 187));
                    guest.xRenderComponent.SwitchAnimation(130, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 6)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_TessenYoung, new Vector2(4289, 192));
                    guest.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 7)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Mana, new Vector2(4251, 191));
                    guest.xRenderComponent.SwitchAnimation(102, Animation.CancelOptions.RestartIfPlaying);
                    // Branch 7 uses GuestOrSign03, the third of the keys that both teardowns look
                    // up.
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 8)
                {
                    // Branches 8 and 9 reuse the GuestOrSign01 and GuestOrSign02 keys, with the
                    // same overwrite rule as the earlier branches.
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PadawanAnkin, new Vector2(422, 163));
                    guest.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 9)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PriestessPreia, new Vector2(466, 163));
                    guest.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 10)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PriestMaster, new Vector2(333, 187));
                    guest.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_PriestMaster] = guest;
                    // From this branch on, most NPC branches also add the figure to
                    // lxAdditionalNPCsInFlashback. That list is how the teardowns find NPCs stored
                    // under keys other than GuestOrSign01 to GuestOrSign03.
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 11)
                {
                    // Branches 11, 13 and 14 register their NPC under no named key, so the list is
                    // their only handle for cleanup.
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_ProfessorPine, new Vector2(320, 242));
                    guest.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 12)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Tannie, new Vector2(347, 242));
                    guest.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Tannie] = guest;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 13)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PriestessPreia, new Vector2(308, 183));
                    guest.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 14)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PriestFeit, new Vector2(357, 182));
                    guest.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 15)
                {
                    StaticEnvironment xStatic = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone016_TimeTemple/Flashbacks/Flashback06_Bordsbit", new Vector2(247, 192), Vector2.Zero, 1500);
                    Program.game.xLevelMaster.dsxNamedEntities["sakura"] = xStatic;
                }
                else if (afParams[0] == 16)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PriestMaster, new Vector2(319, 194));
                    guest.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_PriestMaster] = guest;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 17)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PriestessPreia, new Vector2(274, 193));
                    guest.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_PriestessPreia] = guest;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 18)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PriestFeit, new Vector2(357, 193));
                    guest.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_PriestFeit] = guest;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 19)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PadawanAnkin, new Vector2(236, 221));
                    guest.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_PadawanAnkin] = guest;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 20)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_TessenAdult, new Vector2(402, 221));
                    guest.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_TessenAdult] = guest;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 21)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PriestBrown, new Vector2(295, 243));
                    guest.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                    // PriestBrown is stored under the Halloween_Trick key, and branch 22 stores
                    // PriestessTeal under Halloween_Treat. Any lookup of those keys returns these
                    // figures while they exist.
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Trick] = guest;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 22)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_PriestessTeal, new Vector2(343, 243));
                    guest.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Treat] = guest;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 23)
                {
                    //create effect
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(386, 184), SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv4Desat, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));

                    // Branch 23 first adds a cloud effect at the same point, (386, 184), then
                    // spawns the Halloween_Bishop figure. That figure is made non-interactable. It
                    // is not added to lxAdditionalNPCsInFlashback or stored under a GuestOrSign
                    // key, so neither teardown destroys it; branches 24 and 25 fade it out.
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Halloween_Bishop, new Vector2(386, 184));
                    guest.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Bishop] = guest;
                    guest.bIsInteractable = false;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 24)
                {
                    // Branches 24 and 25 differ only in the FadeOutRenderComponent's second
                    // argument, 140 versus 60. Both do nothing if Halloween_Bishop is not
                    // registered.
                    if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Halloween_Bishop))
                    {
                        Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Bishop] as NPC).xRenderComponent, 140));
                    }
                }
                else if (afParams[0] == 25)
                {
                    if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Halloween_Bishop))
                    {
                        Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Halloween_Bishop] as NPC).xRenderComponent, 60));
                    }
                }
                else if (afParams[0] == 26)
                {
                    // Branches 26 to 28 add 19000 to X, so (387, 295) becomes (19387, 295), close
                    // to orb 8's window at (19349, 278).
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Father, new Vector2(387, 295) + new Vector2(19000, 0));
                    guest.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Father] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    // Branches 26 and 27 set Desaturation and WhiteGrade to 0 instead of the usual
                    // 0.45 and 0.20.
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 27)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Main_Collector_MasterIvy, new Vector2(436, 295) + new Vector2(19000, 0));
                    guest.xRenderComponent.SwitchAnimation(13, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Collector_MasterIvy] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 28)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Main_Charlotte, new Vector2(412, 204) + new Vector2(19000, 0));
                    guest.xRenderComponent.SwitchAnimation(26, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Charlotte] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    // Branches 28 and 29 pass 0.7 and 0.8 to the fade-in watcher where the other
                    // branches pass 1.0.
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 0.7f, 0.0f));
                }
                else if (afParams[0] == 29)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Main_Charlotte, new Vector2(364, 900));
                    guest.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Charlotte] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 0.8f, 0.0f));
                }
                else if (afParams[0] == 30)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Fae_Winter, new Vector2(364, 849));
                    guest.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Winter] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 31)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Sizou, new Vector2(888, 236));
                    guest.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Sizou] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 32)
                {
                    // Branch 32 clears TimeChangeBag_DisableToEcho before it creates
                    // TaiMing_ZhamlaYoung and does not set it again. It registers the NPC under
                    // its own type key, which branch 35 reads back from denxNamedEntities.
                    Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.TimeChangeBag_DisableToEcho);
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_ZhamlaYoung, new Vector2(894, 282));
                    guest.xRenderComponent.SwitchAnimation(100, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ZhamlaYoung] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 33)
                {
                    // Branch 33 reads four parameters: afParams[1] and afParams[2] are the spawn X
                    // and Y, and afParams[3] offsets the key. The NPC's behaviour is replaced with
                    // a StaticBehaviour right after it is created.
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.Slimy, new Vector2(afParams[1], afParams[2]));
                    guest.xBehaviour = new StaticBehaviour();
                    // The key is the NPCTypes value 4008 plus afParams[3] truncated to int. For
                    // example, afParams[3] = 2 gives 4010, so several of these figures can be
                    // registered side by side.
                    Program.game.xLevelMaster.denxNamedEntities[(((NPCCodex.NPCTypes)4008) + (int)afParams[3])] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 34)
                {
                    StaticEnvironment xStatic = Program.game._LoadObject_LoadArbitraryStatic("Bkg/StartVillage/FlashbackZhamla_Tree", new Vector2(791, 218), Vector2.Zero, 1500);
                    Program.game.xLevelMaster.dsxNamedEntities["sakura"] = xStatic;
                }
                else if (afParams[0] == 35)
                {
                    // Both TaiMing_ZhamlaYoung and GuestOrSign06 must already be registered;
                    // unlike branch 36, there is no ContainsKey check. The watcher is built from
                    // the TaiMing_ZhamlaYoung entity, GuestOrSign06's current position and the
                    // vector (1, -0.85). It is stored under "fakecardwatcher" so that branch 36
                    // and instruction 13 can reach it.
                    FakeCardWatcher fakeCard = new FakeCardWatcher(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ZhamlaYoung], 
                        Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign06].xTransform.v2Pos, new Vector2(1, -0.85f));
                    Program.game._EntityMaster_AddWatcher(fakeCard);
                    Program.game.xLevelMaster.dsxNamedEntities["fakecardwatcher"] = fakeCard;
                }
                else if (afParams[0] == 36)
                {
                    if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("fakecardwatcher"))
                    {
                        FakeCardWatcher fakeCard = Program.game.xLevelMaster.dsxNamedEntities["fakecardwatcher"] as FakeCardWatcher;
                        // Clearing bFloatForever is the only change made to the stored watcher;
                        // nothing happens when the key is absent.
                        fakeCard.bFloatForever = false;
                    }
                }
                else if (afParams[0] == 37)
                {
                    // Branches 37 to 40 place four figures between X 1129 and 1161 and Y 482 and
                    // 625, close to orb 11's window at (1142, 586).
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.PortTown_YoungTeddy, new Vector2(1161, 599));
                    guest.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.PortTown_YoungTeddy] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 38)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.PortTown_YoungFreddy, new Vector2(1161, 625));
                    guest.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.PortTown_YoungFreddy] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 39)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.PortTown_YoungMandrake, new Vector2(1129, 611));
                    guest.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.PortTown_YoungMandrake] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 40)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.PortTown_YoungVilya, new Vector2(1141, 482));
                    guest.xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.PortTown_YoungVilya] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.45f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 41)
                {
                    // Branch 41 uses lighter shading than the usual recipe, with Desaturation 0.25
                    // and WhiteGrade 0.10, and an fVirtualHeight of 1110.
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_Tannie, new Vector2(216, 350));
                    guest.xRenderComponent.SwitchAnimation(110, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_Tannie] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.25f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.10f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1110;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));

                    //create effect for miki
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(238, 353),
                        SortedAnimated.SortedAnimatedEffects._Unique_Desert_FlashbackUltraBusterCannon, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // The effect is stored under both the TaiMing_BallgirlMiki key and "remove",
                    // so Update fades it and instruction 13 flags it for destruction. Instruction
                    // 14 with afParams[0] = 1 writes the same two keys and replaces this
                    // reference.
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_BallgirlMiki] = xEffect;
                    Program.game.xLevelMaster.dsxNamedEntities["remove"] = xEffect;
                    xEffect.xRenderComponent.fAlpha = 1.0f;
                    xEffect.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    xEffect.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.55f;
                    xEffect.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.15f;
                    xEffect.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xEffect.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 42)
                {
                    NPC guest = Program.game._EntityMaster_AddNPC(NPCCodex.NPCTypes.TaiMing_ProfessorPine, new Vector2(330, 344));
                    guest.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_ProfessorPine] = guest;
                    guest.xRenderComponent.fAlpha = 0.85f;
                    guest.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    guest.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.35f;
                    guest.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.10f;
                    guest.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    GhostWavyEffect xLol = new GhostWavyEffect(guest.xRenderComponent);
                    xLol.v2MainDir = new Vector2(0, -0.25f);
                    Program.game._EntityMaster_AddWatcher(xLol);
                    guest.xRenderComponent.fVirtualHeight = 1100;
                    lxAdditionalNPCsInFlashback.Add(guest);
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(guest.xRenderComponent, 60, 1.0f, 0.0f));
                }
                else if (afParams[0] == 43)
                {
                    //create effect for Sizou laser
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(235, 276),
                        SortedAnimated.SortedAnimatedEffects._Unique_Desert_FlashbackUltraLaserSword, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // Branch 43's laser effect goes under "remove2", the other string key that the
                    // fade and the cancel both check.
                    Program.game.xLevelMaster.dsxNamedEntities["remove2"] = xEffect;
                    xEffect.xRenderComponent.fAlpha = 1.0f;
                    xEffect.xRenderComponent.SetEffect(Program.game.dsxEffects["SpecialGhostLol"], 1);
                    xEffect.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.75f;
                    xEffect.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.20f;
                    xEffect.xRenderComponent.fVirtualHeight = 1100;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xEffect.xRenderComponent, 60, 1.0f, 0.0f));
                }
            }
            else if (byInstructionID == 13)
            {
                // Runs only while an orb number is set. Once the timed teardown in Update has
                // reset iOrb to 0, this instruction does nothing.
                if (iOrb != 0)
                {
                    iOrb = 0;
                    iTouchOrbCounter = 0;
                    Program.game.xRenderMaster.xDistortions = null;
                    xPastWindow.xRenderComponent.Unregister();
                    // Besides unregistering it, this path flags the window bToBeDestroyed, which
                    // also stops Update's offset nudge.
                    xPastWindow.bToBeDestroyed = true;

                    if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.GuestOrSign01))
                    {
                        Program.game._EntityMaster_DestroyNPC((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as NPC).iID);
                    }
                    if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.GuestOrSign02))
                    {
                        Program.game._EntityMaster_DestroyNPC((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] as NPC).iID);
                    }
                    if (Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.GuestOrSign03))
                    {
                        Program.game._EntityMaster_DestroyNPC((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign03] as NPC).iID);
                    }
                    // Same emptying pattern as the timed teardown: the index stays at 0 until the
                    // list is empty.
                    for (int iLoop = 0; iLoop < lxAdditionalNPCsInFlashback.Count; iLoop++)
                    {
                        Program.game._EntityMaster_DestroyNPC(lxAdditionalNPCsInFlashback[iLoop].iID);
                        lxAdditionalNPCsInFlashback.RemoveAt(iLoop--);
                    }
                    // Unlike the timed teardown, this path also marks each effect in
                    // lxSortedAnimatedInFlashback for destruction and empties the list.
                    for (int iLoop = 0; iLoop < lxSortedAnimatedInFlashback.Count; iLoop++)
                    {
                        lxSortedAnimatedInFlashback[iLoop].bToBeDestroyed = true;
                        lxSortedAnimatedInFlashback.RemoveAt(iLoop--);
                    }
                    // The "sakura" backdrop is only unregistered, while "remove" and "remove2" are
                    // flagged bToBeDestroyed. All three keys stay in dsxNamedEntities.
                    if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("sakura"))
                    {
                        (Program.game.xLevelMaster.dsxNamedEntities["sakura"] as StaticEnvironment).xRenderComponent.Unregister();
                    }
                    if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("remove"))
                    {
                        (Program.game.xLevelMaster.dsxNamedEntities["remove"] as SortedAnimated).bToBeDestroyed = true;
                    }
                    if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("remove2"))
                    {
                        (Program.game.xLevelMaster.dsxNamedEntities["remove2"] as SortedAnimated).bToBeDestroyed = true;
                    }
                    // The fake card watcher from branch 35 is both unregistered and flagged for
                    // destruction.
                    if (Program.game.xLevelMaster.dsxNamedEntities.ContainsKey("fakecardwatcher"))
                    {
                        FakeCardWatcher fakeCard = Program.game.xLevelMaster.dsxNamedEntities["fakecardwatcher"] as FakeCardWatcher;
                        fakeCard.xRenderComponent.Unregister();
                        fakeCard.bToBeDestroyed = true;
                    }
                }
            }
            else if (byInstructionID == 14)
            {
                // Instruction 14 plays one-off effects chosen by afParams[0]: 0 a lightning bolt
                // with camera shake, 1 an apple sprite with spin and fall animations, and 2 a
                // burst of star particles.
                if (afParams[0] == 0)
                {
                    // The bolt starts at TaiMing_ZhamlaYoung's position offset by (4, -3) and ends
                    // at GuestOrSign06's position, so both must be registered as named entities. A
                    // camera shake of 30 follows.
                    Vector2 v2Pos = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaYoung).xTransform.v2Pos + new Vector2(4, -3);
                    _Spells_ChainLightningInstance.SimulateEffect(v2Pos, CAS.GetNamedEntity(NPCCodex.NPCTypes.GuestOrSign06).xTransform.v2Pos, true, false, 1300, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ElectricCurrent_Fat);
                    CAS.Camera.SetShake(30);
                }
                else if (afParams[0] == 1)
                {
                    // Builds a two-entry animation table from region content. Key 0 loops the Spin
                    // sheet; key 1 plays the Fall sheet, holds its last frame and has an
                    // AnimationInstruction attached at index 4.
                    Dictionary<ushort, Animation> dsTest = new Dictionary<ushort, Animation>();
                    ContentManager conTest = CAS.RegionContent;
                    dsTest[0] = new Animation(0, 1, conTest.Load<Texture2D>("Sprites/Monster/Bosses/Vilya/Young/Apple/Spin"), new Vector2(7, 35), 4, 5, 14, 38, 0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                    dsTest[1] = new Animation(1, 1, conTest.Load<Texture2D>("Sprites/Monster/Bosses/Vilya/Young/Apple/Fall"), new Vector2(7, 35), 4, 25, 14, 38, 0, 0, 25, Animation.LoopSettings.HoldLastFrame, Animation.CancelOptions.RestartIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.ByIndex, 4), new AnimInsEvent(AnimInsEvent.EventType.TrueClearSilent, 7)));

                    // CreateChameleon places the sprite at (1143, 448) using animation key 0 from
                    // the table. bDestroyAtEnd is turned off, and the sprite is later reached for
                    // fading and removal through the "remove" key.
                    SortedAnimated xSpin = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(1143, 448), 0, dsTest));
                    xSpin.bDestroyAtEnd = false;
                    xSpin.xRenderComponent.fVirtualHeight = 1300;
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xSpin.xRenderComponent, 8, 1.0f, 0.0f));
                    // Branch 41 of instruction 12 writes the same two keys, so whichever ran last
                    // is the one Update fades and instruction 13 destroys.
                    Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.TaiMing_BallgirlMiki] = xSpin;
                    Program.game.xLevelMaster.dsxNamedEntities["remove"] = xSpin;
                }
                else if (afParams[0] == 2)
                {
                        // afParams[1] is the particle count, so 0 or less spawns none. Every
                        // particle starts near PortTown_YoungMandrake, which must be registered.
                        IEntity xAlvarApple = CAS.GetNamedEntity(NPCCodex.NPCTypes.PortTown_YoungMandrake);
                        for (int i = 0; i < (int)afParams[1]; i++)
                        {
                            // The direction is a random unit vector with Y forced non-negative, X
                            // halved and the whole then scaled by 2.5. For example, (0.6, -0.8)
                            // becomes (0.6, 0.8), then (0.3, 0.8), then (0.75, 2.0).
                            Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            if (v2Dir.Y < 0)
                            {
                                v2Dir.Y = v2Dir.Y * -1;
                            }
                            v2Dir.X = 0.5f * v2Dir.X;
                            v2Dir = v2Dir * 2.5f;

                            SortedAnimated.SortedAnimatedEffects enChosenEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleB;
                            // Next(2) returns 0 or 1, so star particles A and B are picked about
                            // equally often.
                            if (CAS.RandomInVisual.Next(2) == 0)
                            {
                                enChosenEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SmashStarParticleA;
                            }

                            // The start point is the entity's position plus (2, 14) plus five
                            // times the direction; for the example above, that is (5.75, 24) from
                            // the entity.
                            IEffect xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xAlvarApple.xTransform.v2Pos + new Vector2(2, 14) + v2Dir * 5, enChosenEffect, v2Dir, 30, 5, 0.96f));
                            xEffect.xRenderComponent.fVirtualHeight = 1100;
                            xEffect.xRenderComponent.cColor = Color.LightGray;
                        }
                }
            }
        }

        #endregion //Methods
    }
}
