/*
 * Runs a scripted scene around a set of NPCs, a bishop NPC and two background objects, driven by a
 * save-flag count from 0 to 3 taken once in OnAdd. Each frame Update turns NPCs toward the local
 * player, or animates the bishop once all three flags are set, and fires timed chat bubbles and
 * emotes from per-count schedules. OnInstruction is the cutscene hook: instruction 0 starts a
 * typewriter monologue that Update reveals and Render draws, and instruction 1 starts the exit
 * sequence. That sequence is advanced by Update's final counter and drawn by Render as coloured,
 * jittered copies. Update also releases the cutscene's break flag when the monologue or exit
 * sequence ends, so both must keep calling into it.
 */
namespace Bagmen
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using Watchers;

    using SoG;
    

    public class Ghostship_FX_OutsideBagman : Bagman
    {
        /// <summary>
        /// Assigned from outside this class; Update null-checks it and only uses it once all three
        /// dialogue flags are set.
        /// </summary>
        public NPC xBishop;

        #region privatee

        /// <summary>
        /// Number of the three Ghostship_Bagman_Diag flags found in OnAdd, so always 0 to 3; it
        /// selects which schedule Update plays and which animation branch runs.
        /// </summary>
        private int iCompleted;
        /// <summary>
        /// Frames counted only while no cutscene is active. The dialogue schedules compare it
        /// against running sums, and stage changes reset it to 0.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Stage of the first-visit script (iCompleted == 0): 0 waits for the player, 1 plays the
        /// welcome lines, 2 plays the other set. Once at 2 it never goes back.
        /// </summary>
        private int iState;
        /// <summary>
        /// When true, the welcome lines for completion counts 1 and 2 are skipped; it has no effect
        /// on the other counts.
        /// </summary>
        private bool bDontSay;

        /// <summary>
        /// Typewriter pauses parsed in OnInstruction: key is a character position, value is extra
        /// frames to hold there.
        /// </summary>
        private Dictionary<int,int> diiPauses = new Dictionary<int,int>();
        private TextBatch xBagMonologue1, xBagMonologue2, xBagMonologue3, xBagMonologue4;
        private DelegateRenderComponent delRender;
        private Texture2D txDialogueBkg;
        /// <summary>
        /// iBagMonoState is non-zero while the monologue is shown. iBagMonoCounter counts frames
        /// since instruction 0. The appear/disappear counter runs once the text is fully revealed
        /// and drives the shrink-out in Render.
        /// </summary>
        private int iBagMonoState, iBagMonoCounter, iBagMonoAppearDisappearCounter;
        private RectangleRenderComponent rcMonologueBkg;

        /// <summary>
        /// iExitCutsceneRender picks what Render jitters (0 none, 1 background, 2 moon, 3 players).
        /// iRenderCounter seeds that jitter. iFinalCutsceneCounter is 0 until instruction 1 sets it
        /// to 1.
        /// </summary>
        private int iExitCutsceneRender, iRenderCounter, iFinalCutsceneCounter;

        #endregion

        /// <summary>
        /// Both must be assigned before instruction 1, which dereferences them unconditionally.
        /// </summary>
        public StaticEnvironment xMoonThingy, xBkgOsto;

        /// <summary>
        /// Full-screen 640x360 rectangle with its own camera, created in OnAdd and registered above
        /// everything by instruction 1.
        /// </summary>
        public RectangleRenderComponent rcBlackRender;

        /// <summary>
        /// Next(3) yields 0, 1 or 2, so red, blue and green each come back about a third of the
        /// time. The caller's Random state decides which, which keeps the result repeatable for a
        /// given seed.
        /// </summary>
        public Color RandomColor(Random rand)
        {
            int i = rand.Next(3);
            if (i == 0)
            {
                return Color.Red;
            }
            else if (i == 1)
            {
                return Color.Blue;
            }
            return Color.Green;
        }

        /// <summary>
        /// Filled by ScanForNPCS and never cleared, so calling it twice adds each NPC again.
        /// </summary>
        public List<NPC> lxAllNPCs = new List<NPC>();

        /// <summary>
        /// Walks every named entity in the current level, keeps the NPCs, and turns off their own
        /// face-the-player behaviour and server network sync so this class can set their facing
        /// itself.
        /// </summary>
        public void ScanForNPCS()
        {
            foreach (IEntity ix in Program.game.xLevelMaster.denxNamedEntities.Values)
            {
                if (ix is NPC)
                {
                    (ix as NPC).bLookAtPlayerAtInteraction = false;
                    this.lxAllNPCs.Add((ix as NPC));
                    (ix as NPC).bEnableNetworkSynch_Server = false;
                }
            }
        }
        
        /// <summary>
        /// Runs once when added: loads the dialogue background and monologue texts, builds the
        /// black overlay, counts the completed dialogue flags, and decides whether the welcome
        /// lines should be skipped.
        /// </summary>
        public override void OnAdd()
        {
            this.txDialogueBkg = CAS.RegionContent.Load<Texture2D>("Bkg/Zone018_GhostShip/Stuff/dialoguebkg");

            SpriteFont xFont = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Reg7);
            
            // Each text batch is centred in a 240-wide area and starts at reveal position 0;
            // Update advances only the first one.
            this.xBagMonologue1 = new TextBatch(xFont, CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag01"), Color.White);
            this.xBagMonologue1.MakeTextCentered(240);
            this.xBagMonologue1.OverridePosition(0);

            this.xBagMonologue2 = new TextBatch(xFont, CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag02"), Color.White);
            this.xBagMonologue2.MakeTextCentered(240);
            this.xBagMonologue2.OverridePosition(0);

            this.xBagMonologue3 = new TextBatch(xFont, CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag03"), Color.White);
            this.xBagMonologue3.MakeTextCentered(240);
            this.xBagMonologue3.OverridePosition(0);

            this.xBagMonologue4 = new TextBatch(xFont, CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag04"), Color.White);
            this.xBagMonologue4.MakeTextCentered(240);
            this.xBagMonologue4.OverridePosition(0);

            this.rcBlackRender = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360),
                new Color(33, 35, 30));
            this.rcBlackRender.xCamera = new Camera();
            this.rcBlackRender.xTransform = new TransformComponent(Vector2.Zero);

            // The three flags are counted independently, so any two set flags give iCompleted == 2
            // whichever they are.
            if (CAS.Flags.Contains(FlagCodex.FlagID.Ghostship_Bagman_Diag1))
            {
                this.iCompleted++;
            }
            if (CAS.Flags.Contains(FlagCodex.FlagID.Ghostship_Bagman_Diag2))
            {
                this.iCompleted++;
            }
            if (CAS.Flags.Contains(FlagCodex.FlagID.Ghostship_Bagman_Diag3))
            {
                this.iCompleted++;
            }

            if (this.iCompleted == 0)
            {
                // Only on the first visit; state 1 of the first-visit script later sets this back
                // to 0.
                Program.game.xHUD.iZoneTitleCounter = 10000;
            }

            // HashSet.Add returns false when the string is already present. So the welcome lines
            // for one or two completions play only the first time that string is recorded in the
            // session data, and every later entry sets bDontSay.
            if (this.iCompleted == 1 && !Program.game.xGameSessionData.hsActiveStringFlags.Add("OD843"))
            {
                this.bDontSay = true;
            }
            else if (this.iCompleted == 2 && !Program.game.xGameSessionData.hsActiveStringFlags.Add("OD844"))
            {
                this.bDontSay = true;
            }

            // Arriving through entry point 0 suppresses the welcome lines regardless of the flag
            // count.
            if (Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint == 0)
            {
                this.bDontSay = true;
            }
        }

        /// <summary>
        /// Drawn through a DelegateRenderComponent registered by OnInstruction. It draws the
        /// exit-sequence jitter copy for the current stage, then the monologue text if one is
        /// active.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            if (this.iExitCutsceneRender > 0)
            {
                // A fresh Random with the same seed, advanced the same number of times, gives the
                // same colour and offset. The skip count iRenderCounter / (4 - stage) therefore
                // changes the result only every 3 frames in stage 1, every 2 in stage 2 and every
                // frame in stage 3. Example: stage 2 at iRenderCounter 7 skips 3 values, the same
                // as at 6.
                Random rand = new Random(this.iExitCutsceneRender);
                for (int i = this.iRenderCounter / (4 - this.iExitCutsceneRender), c = 0; c < i; c++)
                {
                    rand.Next();
                }
                
                if (this.iExitCutsceneRender == 1)
                {
                    // Draws an extra copy of the background tinted a random colour at half alpha,
                    // offset by -10 to 9 pixels on each axis, then restores the fields so the
                    // normal draw is unaffected.
                    RenderComponent rc = this.xBkgOsto.xRenderComponent;
                    Color cCol = this.RandomColor(rand);
                    float fOldAlpha = rc.fAlpha;
                    rc.cColor = cCol;
                    rc.fAlpha = 0.5f;
                    rc.v2OffsetRenderPos = new Vector2(-10 + rand.Next(20), -10 + rand.Next(20));
                    rc.Render(spriteBatch);
                    rc.cColor = Color.White;
                    rc.fAlpha = fOldAlpha;
                    rc.v2OffsetRenderPos = Vector2.Zero;
                }

                if (this.iExitCutsceneRender == 2)
                {
                    RenderComponent rc = this.xMoonThingy.xRenderComponent;
                    Color cCol = this.RandomColor(rand);
                    float fOldAlpha = rc.fAlpha;
                    rc.cColor = cCol;
                    rc.fAlpha = 0.5f;
                    rc.v2OffsetRenderPos = new Vector2(-10 + rand.Next(20), -10 + rand.Next(20));
                    rc.Render(spriteBatch);
                    rc.cColor = Color.White;
                    rc.fAlpha = fOldAlpha;
                    rc.v2OffsetRenderPos = Vector2.Zero;
                }

                // Every player is drawn once more, jittered and tinted. Afterwards the colour is
                // set to black rather than white; the step at Update's counter 120 sets it back to
                // white.
                if (this.iExitCutsceneRender == 3)
                {
                    foreach (PlayerView view in Program.game.dixPlayers.Values)
                    {
                        Color cCol = this.RandomColor(rand);
                        float fOldAlpha = view.xEntity.xRenderComponent.fAlpha;
                        view.xEntity.xRenderComponent.cColor = cCol;
                        view.xEntity.xRenderComponent.fAlpha = 0.5f;
                        view.xEntity.xRenderComponent.v2OffsetRenderPos = new Vector2(-10 + rand.Next(20), -10 + rand.Next(20));
                        view.xEntity.xRenderComponent.Render(spriteBatch);
                        view.xEntity.xRenderComponent.cColor = Color.Black;
                        view.xEntity.xRenderComponent.fAlpha = fOldAlpha;
                        view.xEntity.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                    }
                }
            }
            
            // Text is drawn at double scale unless a "Dialogue" category font is registered.
            float fScale = 2f;
            if (FontManager.dsxCategoryFonts.ContainsKey("Dialogue"))
	        {
                fScale = 1f;
	        }
            
            if (iBagMonoState == 0)
	        {
                return;
	        }
            else
	        {
                TextBatch xBatch = this.xBagMonologue1;

                Vector2 v2Pos = new Vector2(320, 180);
                float fScaleMod = 1f;
                // The text keeps full size for the first 60 frames after it is fully revealed,
                // then shrinks linearly. Example: counter 90 gives 1 - 30/60 = 0.5, and counter
                // 120 gives 0.
                if (this.iBagMonoAppearDisappearCounter > 60)
                {
                    int iLeft = this.iBagMonoAppearDisappearCounter - 60;
                    fScaleMod = 1f - iLeft / 60f;
                }
                xBatch.Render(spriteBatch, v2Pos, fScaleMod, TextBatch.TextAlignment.Center, fScale);
	        }
        }

        /// <summary>
        /// Per-frame driver. Its parts run in order: exit sequence, idle counter, monologue reveal,
        /// NPC or bishop facing, then the flag-count dialogue schedule. The schedule branches
        /// return early, so nothing may be placed after them.
        /// </summary>
        public override void Update()
        {
            // Exit sequence started by instruction 1. The counter climbs every frame, and fixed
            // frame numbers switch the jitter stage: 30 to the moon, 60 to the players, 90 off.
            if (this.iFinalCutsceneCounter > 0)
            {
                this.iFinalCutsceneCounter++;
                this.iRenderCounter++;

                // Camera shake is a quarter of the counter clamped to 20..38. Example: counter 100
                // gives 25; from counter 152 on it stays at 38.
                int iShake = this.iFinalCutsceneCounter / 4;
                iShake = Math.Min(38, Math.Max(20, iShake));
                CAS.Camera.SetShake(iShake);

                if (this.iFinalCutsceneCounter == 4)
                {
                    this.rcBlackRender.cColor = Color.Black;
                }
                if (this.iFinalCutsceneCounter == 30)
                {
                    this.iExitCutsceneRender = 2;
                    // iRenderCounter restarts with each stage so Render's seed skipping starts
                    // from zero for the new object.
                    this.iRenderCounter = 0;
                    // Hides the real background so only Render's jittered copy of it remained
                    // visible during stage 1 overlap.
                    this.xBkgOsto.xRenderComponent.fAlpha = 0;
                }
                else if (this.iFinalCutsceneCounter == 60)
                {
                    this.iExitCutsceneRender = 3;
                    this.iRenderCounter = 0;
                    this.xMoonThingy.xRenderComponent.fAlpha = 0;
                }
                else if (this.iFinalCutsceneCounter == 90)
                {
                    this.iExitCutsceneRender = 0;
                    foreach (PlayerView view in Program.game.dixPlayers.Values)
                    {
                        // With the jitter finished, every player is moved to the world origin.
                        view.xEntity.xTransform.v2Pos = Vector2.Zero;
                    }
                }
                else if (this.iFinalCutsceneCounter >= 120)
                {
                    // From frame 120 on, this runs every frame: players get their white tint back
                    // and the cutscene's break flag is released.
                    foreach (PlayerView view in Program.game.dixPlayers.Values)
                    {
                        view.xEntity.xRenderComponent.cColor = Color.White;
                    }
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }

            if (!Program.game.xCutsceneMaster.bInCutscene)
            {
                this.iCounter++;
            }
           
            if (this.iBagMonoState > 0)
            {
                this.iBagMonoCounter++;

                // The reveal starts 20 frames after instruction 0. After that one character
                // appears every iDivider (4) frames.
                int iBagMonoCutInCounter = 20;

                if (this.iBagMonoCounter >= iBagMonoCutInCounter)
                {
                    int iDivider = 4;
                    int iRealCounter = this.iBagMonoCounter - iBagMonoCutInCounter;
                    // Each pause already reached holds the reveal at its position for pair.Value
                    // frames. Example: a pause of 30 at key 3 with 30 real frames gives position 7
                    // ≥ 3; 30 - 30 = 0 is below 12, so the counter is clamped to 12 and the text
                    // stays at 3 until 42 real frames have passed. Pauses are subtracted
                    // cumulatively.
                    foreach (KeyValuePair<int,int> pair in this.diiPauses)
                    {
                        if (iRealCounter / iDivider >= pair.Key)
                        {
                            iRealCounter -= pair.Value;
                            if (iRealCounter < pair.Key * iDivider)
                            {
                                iRealCounter = pair.Key * iDivider;
                            }
                        }
                    }

                    this.xBagMonologue1.OverridePosition(iRealCounter / iDivider);
                }

                if (this.xBagMonologue1.IsPositionAtEnd())
                {
                    this.iBagMonoAppearDisappearCounter++;
                    // Exactly 120 frames after full reveal, the black monologue background fades
                    // out over 30 frames and the cutscene is allowed to continue past its end.
                    if (this.iBagMonoAppearDisappearCounter == 120)
                    {
                        Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.rcMonologueBkg, 30, 1f, 0f), true);

                        Program.game.xCutsceneMaster.bBreak = false;
                        Program.game.xCutsceneMaster.xActiveCutscene.bWaitAtEnd = false;
                    }
                }
            }

            if (this.iCompleted < 3)
            {
                // The release debug flag "DontLook" turns the NPC facing off entirely.
                if (!CAS.IsDebugFlagSet_Release("DontLook"))
                {
                    // For the first 10 idle frames, and again after each iCounter reset, every NPC
                    // is turned each frame. After that, one NPC is turned every two game frames in
                    // round-robin order. This needs lxAllNPCs to be non-empty, since the index is
                    // taken modulo its count.
                    if (this.iCounter > 10)
                    {
                        int iReduceSpeed = 2;
                        int iIndex = (int)(Program.game.xStateMaster.iInGameFrameUpdates / iReduceSpeed) % this.lxAllNPCs.Count;
                        NPC npc = this.lxAllNPCs[iIndex];

                        // Leave the two old men alone
                        if (npc.enType != NPCCodex.NPCTypes.StarterTownUncle01 && npc.enType != NPCCodex.NPCTypes.StarterTownOldMan01)
                        {
                            Vector2 v2RawDir = Utility.Normalize(CAS.LocalPlayer.xEntity.xTransform.v2Pos - npc.xTransform.v2Pos);
                            // The facing direction is added to the NPC's idle-stand animation
                            // base, so the idle animations are laid out as consecutive directions
                            // from that start.
                            byte byDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RawDir);

                            npc.xRenderComponent.SwitchAnimation((ushort)(npc.iIdleStandAnimationQuadStart + byDirection), Animation.CancelOptions.UseAnimationDefault);
                        }
                    }
                    else
                    {
                        foreach (NPC npc in this.lxAllNPCs)
                        {
                            // Leave the two old men alone
                            if (npc.enType != NPCCodex.NPCTypes.StarterTownUncle01 && npc.enType != NPCCodex.NPCTypes.StarterTownOldMan01)
                            {
                                Vector2 v2RawDir = Utility.Normalize(CAS.LocalPlayer.xEntity.xTransform.v2Pos - npc.xTransform.v2Pos);
                                byte byDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RawDir);

                                npc.xRenderComponent.SwitchAnimation((ushort)(npc.iIdleStandAnimationQuadStart + byDirection), Animation.CancelOptions.UseAnimationDefault);
                            }
                        }
                    }
                }
            }
            else
            {
                // Update bish when complete

                if (this.xBishop != null)
                {
                    // Three zones around the bishop: left and right boxes 120x240 centred 140
                    // pixels to each side, and a middle strip 80 wide and 400 tall starting 100
                    // above. The middle is tested first, so it wins where the zones overlap.
                    Rectangle rcLeftBound = new Rectangle((int)(this.xBishop.xTransform.v2Pos.X - 140 - 60), (int)this.xBishop.xTransform.v2Pos.Y - 120, 120, 240);
                    Rectangle rcRightBound = new Rectangle((int)(this.xBishop.xTransform.v2Pos.X + 140 - 60), (int)this.xBishop.xTransform.v2Pos.Y - 120, 120, 240);
                    Rectangle rcMiddle = new Rectangle((int)(this.xBishop.xTransform.v2Pos.X - 40), (int)this.xBishop.xTransform.v2Pos.Y - 100, 80, 400);

                    if (rcMiddle.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
		            {
                        // One-way transitions: 0 goes to 100 in the left zone or 110 in the right.
                        // 100 goes to 101 in the middle or right zone, and 110 goes to 111 in the
                        // middle or left zone. An animation already at 101 or 111 is never changed
                        // here.
                        if (this.xBishop.xRenderComponent.iActiveAnimation == 100)
                        {
                            this.xBishop.xRenderComponent.SwitchAnimation(101);
                        }
                        else if (this.xBishop.xRenderComponent.iActiveAnimation == 110)
                        {
                            this.xBishop.xRenderComponent.SwitchAnimation(111);
                        }
		            }
                    else if (rcLeftBound.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                    {
                        if (this.xBishop.xRenderComponent.iActiveAnimation == 0)
                        {
                            this.xBishop.xRenderComponent.SwitchAnimation(100);
                        }
                        else if (this.xBishop.xRenderComponent.iActiveAnimation == 110)
                        {
                            this.xBishop.xRenderComponent.SwitchAnimation(111);
                        }
                    }
                    else if (rcRightBound.Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                    {
                        if (this.xBishop.xRenderComponent.iActiveAnimation == 0)
                        {
                            this.xBishop.xRenderComponent.SwitchAnimation(110);
                        }
                        else if (this.xBishop.xRenderComponent.iActiveAnimation == 100)
                        {
                            this.xBishop.xRenderComponent.SwitchAnimation(101);
                        }
                    }
                }
            }

            // Reference point chosen by entry point. It is used only to decide which way the later
            // chat bubbles face; any entry point other than 1 to 3 keeps the first value.
            Vector2 v2RingSoundPos = new Vector2(865, 347);
            if (Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint == 1)
            {
                v2RingSoundPos = new Vector2(472, 399);
            }
            if (Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint == 2)
            {
                v2RingSoundPos = new Vector2(559, 577);
            }
            if (Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint == 3)
            {
                v2RingSoundPos = new Vector2(821, 555);
            }

            if (this.iCompleted == 0) // first!!!
            {
                if (this.iState < 2)
                {
                    // This check runs before the state 0 check, so walking straight into this zone
                    // skips the welcome lines and goes directly to state 2.
                    if (new Rectangle(820, 393, 106, 34).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                    {
                        this.iState = 2;
                        this.iCounter = 0;
                    }
                }

                if (this.iState == 0)
                {
                    // Entering the trigger zone starts the welcome: the counter restarts, the zone
                    // title counter is cleared and the song is queued.
                    if (new Rectangle(655, 273, 173, 90).Contains(Utility.Vector2ToPoint(CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                    {
                        this.iState = 1;
                        this.iCounter = 0;

                        Program.game.xHUD.iZoneTitleCounter = 0;
                        Program.game.xSoundSystem.QueueSong("StartingtonGhost1");
                    }
                    // In state 0 nothing more happens until the zone is entered.
                    return;
                }
                else if (this.iState == 1)
                {
                    // Delays are cumulative gaps between events. Here lines fire at iCounter 25,
                    // 85, 135, 215 and 315, and each index pairs an entry with the NPC type at the
                    // same index.
                    List<int> liCounter = new List<int>() {
                        25, 60, 50, 80, 100
                    };

                    List<string> lsEntries = new List<string>() {
                        "Spookington_FirstWelcome01",
                        "Spookington_FirstWelcome02",
                        "HRT",
                        "YAY",
                        "Spookington_FirstWelcome03"
                    };

                    List<NPCCodex.NPCTypes> lxNPCTypes = new List<NPCCodex.NPCTypes>()
                    {
                        NPCCodex.NPCTypes.Father,
                        NPCCodex.NPCTypes.StarterTownKid02,
                        NPCCodex.NPCTypes.Main_Charlotte,
                        NPCCodex.NPCTypes.Main_Polarn,
                        NPCCodex.NPCTypes.Evergrind_Emily
                    };

                    int iTotalCtr = 0;
                    for (int i = 0; i < liCounter.Count; i++)
                    {
                        iTotalCtr += liCounter[i];

                        if (this.iCounter == iTotalCtr)
                        {
                            IEntity ch = CAS.GetNamedEntity(lxNPCTypes[i]);

                            // "HRT" and "YAY" are markers rather than text keys: they spawn a
                            // heart or cute emote above the NPC instead of a chat bubble.
                            if (lsEntries[i] == "HRT")
                            {
                                IEffect ef = Program.game._EffectMaster_AddEffect(new SortedAnimated(ch.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Heart,
                                RenderMaster.SubRenderLayer.GUI, Level.WorldRegion.NotLoaded));
                                (ef as SortedAnimated).xRenderComponent.v2OffsetRenderPos = new Vector2(7, -26);
                            }
                            else if (lsEntries[i] == "YAY")
                            {
                                IEffect ef = Program.game._EffectMaster_AddEffect(new SortedAnimated(ch.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Cute,
                                RenderMaster.SubRenderLayer.GUI, Level.WorldRegion.NotLoaded));
                                (ef as SortedAnimated).xRenderComponent.v2OffsetRenderPos = new Vector2(7, -34);
                            }
                            else
                            {
                                // Other entries are text keys from "DialogueSnippets", shown as a
                                // bubble for 120 frames.
                                Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(ch.xTransform.v2Pos, lsEntries[i], true, 120, -1, false, false,
                                    ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
                            }
                        }
                    }

                    return;
                }
                else if (this.iState == 2)
                {
                    // Four delays fire at iCounter 25, 85, 135 and 215. The loop is bounded by
                    // liCounter, so only the first four NPC types below are used.
                    List<int> liCounter = new List<int>() {
                        25, 60, 50, 80
                    };

                    List<string> lsEntries = new List<string>() {
                        "Spookington_DontGo01",
                        "Spookington_DontGo02",
                        "HRT",
                        "Spookington_DontGo03"
                    };

                    List<NPCCodex.NPCTypes> lxNPCTypes = new List<NPCCodex.NPCTypes>()
                    {
                        NPCCodex.NPCTypes.Father,
                        NPCCodex.NPCTypes.Main_Charlotte,
                        NPCCodex.NPCTypes.Fae_Naniva,
                        NPCCodex.NPCTypes.Main_Polarn,
                        NPCCodex.NPCTypes.Evergrind_Emily
                    };

                    int iTotalCtr = 0;
                    for (int i = 0; i < liCounter.Count; i++)
                    {
                        iTotalCtr += liCounter[i];

                        if (this.iCounter == iTotalCtr)
                        {
                            IEntity ch = CAS.GetNamedEntity(lxNPCTypes[i]);

                            if (lsEntries[i] == "HRT")
                            {
                                IEffect ef = Program.game._EffectMaster_AddEffect(new SortedAnimated(ch.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Heart,
                                RenderMaster.SubRenderLayer.GUI, Level.WorldRegion.NotLoaded));
                                (ef as SortedAnimated).xRenderComponent.v2OffsetRenderPos = new Vector2(7, -34);
                            }
                            else
                            {
                                Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(ch.xTransform.v2Pos, lsEntries[i], true, 120, -1, false, false,
                                    ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
                            }
                        }
                    }

                    return;
                }
            }
            else if (this.iCompleted == 1 && !this.bDontSay)
            {
                // Fires at iCounter 40, 110 and 230. None of these entries is a marker, so every
                // event here becomes a chat bubble.
                List<int> liCounter = new List<int>() {
                    40, 70, 120
                };

                List<string> lsEntries = new List<string>() {
                    "Spookington_SecondWelcome01",
                    "Spookington_SecondWelcome02",
                    "Spookington_SecondWelcome03"
                };

                List<NPCCodex.NPCTypes> lxNPCTypes = new List<NPCCodex.NPCTypes>()
                    {
                        NPCCodex.NPCTypes.Evergrind_Emily,
                        NPCCodex.NPCTypes.Main_Charlotte,
                        NPCCodex.NPCTypes.StarterTownKid02
                    };

                int iTotalCtr = 0;
                for (int i = 0; i < liCounter.Count; i++)
                {
                    iTotalCtr += liCounter[i];

                    if (this.iCounter == iTotalCtr)
                    {
                        IEntity ch = CAS.GetNamedEntity(lxNPCTypes[i]);

                        if (lsEntries[i] == "HRT")
                        {
                            IEffect ef = Program.game._EffectMaster_AddEffect(new SortedAnimated(ch.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Heart,
                                RenderMaster.SubRenderLayer.GUI, Level.WorldRegion.NotLoaded));
                            (ef as SortedAnimated).xRenderComponent.v2OffsetRenderPos = new Vector2(7, -34);
                        }
                        else if (lsEntries[i] == "YAY")
                        {
                            IEffect ef = Program.game._EffectMaster_AddEffect(new SortedAnimated(ch.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Cute,
                                RenderMaster.SubRenderLayer.GUI, Level.WorldRegion.NotLoaded));
                            (ef as SortedAnimated).xRenderComponent.v2OffsetRenderPos = new Vector2(7, -34);
                        }
                        else
                        {
                            // NPCs to the right of the entry-point reference position get their
                            // bubble flipped the other way from those on the left.
                            bool bFace = false;
                            if (ch.xTransform.v2Pos.X > v2RingSoundPos.X)
	                        {
	                            bFace = true;
	                        }

                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(ch.xTransform.v2Pos, lsEntries[i], bFace, 120, -1, false, false,
                                ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
                        }
                    }
                }

                return;
            }
            else if (this.iCompleted == 2 && !this.bDontSay)
            {
                // Fires at iCounter 40, 100 and 150, each a chat bubble faced by the same
                // left/right test as the previous schedule.
                List<int> liCounter = new List<int>() {
                    40, 60, 50
                };

                List<string> lsEntries = new List<string>() {
                    "Spookington_ThirdWelcome01",
                    "Spookington_ThirdWelcome02",
                    "Spookington_ThirdWelcome03"
                };

                List<NPCCodex.NPCTypes> lxNPCTypes = new List<NPCCodex.NPCTypes>()
                    {
                        NPCCodex.NPCTypes.Main_Polarn,
                        NPCCodex.NPCTypes.Father,
                        NPCCodex.NPCTypes.StarterTownKid02
                    };

                int iTotalCtr = 0;
                for (int i = 0; i < liCounter.Count; i++)
                {
                    iTotalCtr += liCounter[i];

                    if (this.iCounter == iTotalCtr)
                    {
                        IEntity ch = CAS.GetNamedEntity(lxNPCTypes[i]);

                        if (lsEntries[i] == "HRT")
                        {
                            IEffect ef = Program.game._EffectMaster_AddEffect(new SortedAnimated(ch.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Heart,
                                RenderMaster.SubRenderLayer.GUI, Level.WorldRegion.NotLoaded));
                            (ef as SortedAnimated).xRenderComponent.v2OffsetRenderPos = new Vector2(7, -34);
                        }
                        else if (lsEntries[i] == "YAY")
                        {
                            IEffect ef = Program.game._EffectMaster_AddEffect(new SortedAnimated(ch.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Cute,
                                RenderMaster.SubRenderLayer.GUI, Level.WorldRegion.NotLoaded));
                            (ef as SortedAnimated).xRenderComponent.v2OffsetRenderPos = new Vector2(7, -34);
                        }
                        else
                        {
                            bool bFace = false;
                            if (ch.xTransform.v2Pos.X > v2RingSoundPos.X)
                            {
                                bFace = true;
                            }
                            Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(ch.xTransform.v2Pos, lsEntries[i], bFace, 120, -1, false, false,
                                ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
                        }
                    }
                }

                return;
            }
        }

        /// <summary>
        /// Instruction 0 starts the monologue and instruction 1 starts the exit sequence; other IDs
        /// are ignored and afParams is not read.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Full-screen black backdrop behind the monologue. Update fades it out after the
                // text has shown fully.
                this.rcMonologueBkg = new RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
                this.rcMonologueBkg.xCamera = new Camera();
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(this.rcMonologueBkg);

                // The monologue is shown only when at least one flag is complete, since a count of
                // 0 leaves Render returning early.
                this.iBagMonoState = this.iCompleted;
                this.iBagMonoCounter = 0;

                this.delRender = new DelegateRenderComponent(this.Render);
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(this.delRender);

                SpriteFont xBagMonoFont = FontManager.GetFontByCategory("Dialogue", FontManager.FontType.Reg7);

                // The raw text contains "[pN]" markers. Each one is stripped, and its frame count
                // N is stored against the position where it stood. Example: "Hi[p30] there" stores
                // 30 at key 3 and leaves "Hi there".
                string sRawText = CAS.GetLibraryText("DialogueSnippets", "Spookington_Bag01");

                int iIndexOpeningPause;
                do
                {
                    iIndexOpeningPause = sRawText.IndexOf("[p");

                    int iIndexClosingPause = sRawText.IndexOf("]", iIndexOpeningPause + 1);

                    if (iIndexOpeningPause >= 0)
                    {
                        string sPosAndTime = sRawText.Substring(iIndexOpeningPause + 2, iIndexClosingPause - (iIndexOpeningPause + 2));

                        int iTimeInFullFrames;
                        if (!int.TryParse(sPosAndTime, out iTimeInFullFrames))
                        {
                            // A marker whose contents are not an integer stops the parsing,
                            // leaving it and any later markers in the text.
                            break;
                        }
                        this.diiPauses[iIndexOpeningPause + 1] = iTimeInFullFrames;

                        sRawText = sRawText.Remove(iIndexOpeningPause, iIndexClosingPause - iIndexOpeningPause + 1);
                    }
                } while (iIndexOpeningPause >= 0);

                // Replaces the batch built in OnAdd with the marker-free text, so Update's reveal
                // positions line up with the parsed pause keys.
                this.xBagMonologue1 = new TextBatch(xBagMonoFont, sRawText, Color.White);
                this.xBagMonologue1.MakeTextCentered(240);
                this.xBagMonologue1.OverridePosition(0);
            }

            if (byInstructionID == 1)
            {
                if (this.delRender != null)
                {
                    // The monologue renderer is removed; a new one is registered at the end for
                    // the exit jitter.
                    this.delRender.Unregister();
                }

                foreach (PlayerView view in Program.game.dixPlayers.Values)
                {
                    // A time warp of 0 makes player animation time stand still during the
                    // sequence.
                    view.xEntity.xRenderComponent.fAnimationTimeWarp = 0;
                }

                // Update drives the sequence from here, advancing this counter each frame.
                this.iFinalCutsceneCounter = 1;

                Program.game.xSoundSystem.StopSong(20);

                // The overlay starts white and fully opaque; Update turns it black at frame 4.
                this.rcBlackRender.fAlpha = 1;
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcBlackRender);
                this.rcBlackRender.fVirtualHeight = 500;
                this.rcBlackRender.cColor = Color.White;

                // The background, players and moon are re-registered above everything in a fixed
                // sequence. Players are split by whether they stand above or below the moon's Y
                // position, so each is registered on its side of the moon.
                this.xBkgOsto.xRenderComponent.fAlpha = 1;
                this.xBkgOsto.xRenderComponent.fVirtualHeight = 1000;
                this.xBkgOsto.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(this.xBkgOsto.xRenderComponent);

                foreach (PlayerView view in Program.game.dixPlayers.Values)
                {
                    if (view.xEntity.xTransform.v2Pos.Y < this.xMoonThingy.xTransform.v2Pos.Y)
                    {
                        view.xEntity.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterAboveAllRenderComponent(view.xEntity.xRenderComponent);
                    }
                }

                this.xMoonThingy.xRenderComponent.fVirtualHeight = 2000;
                this.xMoonThingy.xRenderComponent.Unregister();
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(this.xMoonThingy.xRenderComponent);

                foreach (PlayerView view in Program.game.dixPlayers.Values)
                {
                    if (view.xEntity.xTransform.v2Pos.Y >= this.xMoonThingy.xTransform.v2Pos.Y)
                    {
                        view.xEntity.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterAboveAllRenderComponent(view.xEntity.xRenderComponent);
                    }
                }

                // Stage 1 makes Render jitter the background first; Update moves to later stages
                // at frames 30 and 60.
                this.iExitCutsceneRender = 1;

                this.delRender = new DelegateRenderComponent(this.Render);
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(this.delRender);
            }
        }
    }
}
