/*
 * Runs a sound-guessing quiz as a watcher. It fades in a four-slot panel, takes over menu input,
 * then each round plays a random enemy or NPC sound, and the player picks which of four icons made
 * it. Update drives a state machine on iState, timed by the frame counter iCounter: 0 builds a
 * round, 1 waits for a pick, 2 is a wrong pick, 3 a right pick, 4 is victory confetti and 5 is the
 * reward dialogue. ProcessInput acts only in state 1, and Render draws from the same fields each
 * frame. A wrong pick ends the game with a chat bubble, while five correct picks in a row lead to
 * a victory dialogue. Close undoes what OnAdd set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Watchers
{
    /// <summary>
    /// Implements ICanHazInput so that OnAdd can install itself as Program.game.xStolenInput, which
    /// makes ProcessInput receive the local menu input while the game is open.
    /// </summary>
    public class QuamerelSoundGameWatcher : Watcher, ICanHazInput
    {
        /// <summary>
        /// Fade counters. iAppearCounter counts up from 1 to 10 during fade-in, is then set to -1
        /// and keeps falling. iClosingCounter is 0 until a close starts at 1 and then counts up
        /// every frame.
        /// </summary>
        private int iAppearCounter, iClosingCounter;

        public DelegateRenderComponent delRender;
        /// <summary>
        /// Number of correct answers already credited. It rises only when a right pick in state 3
        /// moves on to a new round, so it reaches 4 before the fifth and final question.
        /// </summary>
        public int iCorrectQuesses;
        /// <summary>
        /// iCounter is reset to 0 on every state change and counts frames within the current state.
        /// iSelection is the highlighted slot, always 0 to 3, and it is kept between rounds.
        /// </summary>
        public int iState, iCounter, iSelection;

        /// <summary>
        /// May be null; every animation switch checks for null first.
        /// </summary>
        public NPC xQuamerel;
        /// <summary>
        /// xCurrentEntry is the correct answer of the current round, and xChosenSound is the one of
        /// its sounds that is played and replayed.
        /// </summary>
        public SoundGameEntry xCurrentEntry;
        public SoundWrapper xChosenSound;
        /// <summary>
        /// lxChoices holds the four entries shown this round, shuffled, in slot order.
        /// lxEntryLibrary is not used in this class.
        /// </summary>
        public List<SoundGameEntry> lxChoices = new List<SoundGameEntry>(), lxEntryLibrary = new List<SoundGameEntry>();
        public Texture2D txCorrect, txWrong;
        /// <summary>
        /// The cue from the latest play, kept so Update can tell when it has stopped playing.
        /// </summary>
        public SoundSystem.CueWrapper cuePlayingSound;
        /// <summary>
        /// Types that may still be picked as an answer or as filler. Answers and forced companions
        /// are removed as they are used.
        /// </summary>
        public List<SoundGameEntry.Type> lenPossibleTypes = new List<SoundGameEntry.Type>();

        public QuamerelSoundGameWatcher(NPC xQuamerel)
        {
            this.xQuamerel = xQuamerel;
        }
        /// <summary>
        /// One playable cue. It can be replayed at fixed frame offsets after the first play to form
        /// a short pattern.
        /// </summary>
        public class SoundWrapper
        {
            public string sPath;
            /// <summary>
            /// 0 means no replays are pending. After a play with offsets, it is set to 1 and then
            /// raised once per Update until it reaches the last offset.
            /// </summary>
            public int iAdditionalPlayCounter;
            /// <summary>
            /// Frame offsets at which the cue plays again. The counter is reset as soon as it hits
            /// the last listed value, so offsets must be in ascending order for all of them to
            /// play. For example, (80, 40) would stop at 40.
            /// </summary>
            public List<int> liAdditionalPlays = new List<int>();

            /// <summary>
            /// The params array is copied into the list, so a wrapper built without extra numbers
            /// has an empty list and plays only once.
            /// </summary>
            public SoundWrapper(string sPath,params int[] aiAdditionalPlays)
            {
                this.sPath = sPath;
                this.liAdditionalPlays = aiAdditionalPlays.ToList();
            }
        }

        /// <summary>
        /// A quiz choice: the type, the icon shown in its slot, the sounds it can play and the
        /// types that must appear beside it as wrong answers.
        /// </summary>
        public class SoundGameEntry
        {
            /// <summary>
            /// The numeric ranges carry meaning to the constructor. Values below 200 are enemies (0
            /// to 21), values from 200 up to 399 are NPCs (200 to 207), and OtherStart marks 400.
            /// </summary>
            public enum Type
            {
                #region Enemies
                Rabby,
                Yeti,
                Brawlerbot,
                Teddy,
                Vilya,
                Solem,
                Boar,
                Marino,
                Larva,
                PlanteaHostilis,
                EchoOfMadness,
                Statue,
                Spinsect,
                Shroom,
                Hydra,
                Winter,
                Frostling,
                Gundam,
                Pecco,
                GigaSlime,
                Ghost,
                JackoLantern,
                #endregion
                #region NPCs
                /// <summary>
                /// Setting this to 200 starts the NPC range, so Igor through Luigi take 201 to 207.
                /// </summary>
                Fluffyfeathers = 200,
                Igor, BranDi, Tessen, Steve, Santa, Ivy, Luigi,
                #endregion
                /// <summary>
                /// A range marker rather than a playable type; OnAdd removes it from the pool.
                /// </summary>
                OtherStart = 400,
            }
            public Type enType;
            public Texture2D txChoiceIcon;
            public List<SoundWrapper> lxSounds = new List<SoundWrapper>();
            /// <summary>
            /// Types that, when this entry is the answer, are added as wrong choices if they are
            /// still in the pool, so that a similar-sounding or related option appears.
            /// </summary>
            public List<Type> lenForceThese = new List<Type>();
            /// <summary>
            /// Builds an entry from an explicit icon and sound list, with no forced companions.
            /// </summary>
            public SoundGameEntry(Type enType, Texture2D txChoiceIcon, params SoundWrapper[] asSounds)
            {
                this.enType = enType;
                this.txChoiceIcon = txChoiceIcon;
                this.lxSounds = asSounds.ToList();
            }
            /// <summary>
            /// Builds an entry from its type alone. It fills the sounds and icon by range, and
            /// fills forced companions for some NPCs. A type of 400 or above gets no icon and no
            /// sounds.
            /// </summary>
            public SoundGameEntry(Type enType)
            {               
                this.enType = enType;
                // The enemy branch maps each quiz type to a codex enemy only to fetch its icon,
                // and fills the sound list. Each listed enemy type has at least one sound, so the
                // random sound pick in Update always has something to choose.
                if (enType < (Type)200) // is enemmy
                {
                    EnemyCodex.EnemyTypes enemy;
                    // list sounds
                    if (enType == Type.Boar) {
                        enemy = EnemyCodex.EnemyTypes.Boar;
                        lxSounds.Add(new SoundWrapper("Boar_Attack"));
                        lxSounds.Add(new SoundWrapper("Boar_Damaged"));
                        lxSounds.Add(new SoundWrapper("Boar_Idle"));
                        lxSounds.Add(new SoundWrapper("Boar_Dead"));
                        // The 24 means this scratch plays once more about 24 frames after the
                        // first play.
                        lxSounds.Add(new SoundWrapper("BoarScratch", 24));
                    } else if (enType == Type.Brawlerbot) {
                        enemy = EnemyCodex.EnemyTypes.BrawlerBot;
                        lxSounds.Add(new SoundWrapper("BrawlerBot_Idle"));
                        lxSounds.Add(new SoundWrapper("BrawlerBot_DashStart"));
                        lxSounds.Add(new SoundWrapper("BrawlerBot_Death"));
                        lxSounds.Add(new SoundWrapper("BrawlerBot_Damage"));
                        lxSounds.Add(new SoundWrapper("BrawlerBot_Attack"));
                    } else if (enType == Type.Larva) {
                        enemy = EnemyCodex.EnemyTypes.MtBloom_Larva;
                        lxSounds.Add(new SoundWrapper("Larva_Damage"));
                        lxSounds.Add(new SoundWrapper("Larva_Death"));
                        lxSounds.Add(new SoundWrapper("Larva_Exhausted"));
                        lxSounds.Add(new SoundWrapper("Larva_Rage"));
                        // Example: Larva_Moving plays at once, then again when the counter reaches
                        // 40 and 80. After 80, the last offset, the counter resets to 0.
                        lxSounds.Add(new SoundWrapper("Larva_Moving", 40, 80));
                    } else if (enType == Type.Marino) {
                        enemy = EnemyCodex.EnemyTypes.Marino;
                        lxSounds.Add(new SoundWrapper("marino_comboStart"));
                        lxSounds.Add(new SoundWrapper("marino_fallDown"));
                        lxSounds.Add(new SoundWrapper("marino_laugh"));
                        lxSounds.Add(new SoundWrapper("marino_prepareDash"));
                    } else if (enType == Type.Rabby) {
                        enemy = EnemyCodex.EnemyTypes.Rabbi;
                        lxSounds.Add(new SoundWrapper("Rabby_Death"));
                        lxSounds.Add(new SoundWrapper("Rabby_Damage"));
                        lxSounds.Add(new SoundWrapper("Rabby_DamageSolo"));
                    } else if (enType == Type.Solem) {
                        enemy = EnemyCodex.EnemyTypes.Desert_Solem;
                        lxSounds.Add(new SoundWrapper("SolemLaserBlast"));
                        lxSounds.Add(new SoundWrapper("SolemLaserCharge"));
                        lxSounds.Add(new SoundWrapper("SolemDeath"));
                    } else if (enType == Type.Teddy) {
                        enemy = EnemyCodex.EnemyTypes.Teddy;
                        lxSounds.Add(new SoundWrapper("Teddy_KO"));
                        lxSounds.Add(new SoundWrapper("Teddy_Hit"));
                        lxSounds.Add(new SoundWrapper("Teddy_AttackA"));
                    } else if (enType == Type.Vilya) {
                        enemy = EnemyCodex.EnemyTypes.Vilya;
                        lxSounds.Add(new SoundWrapper("Vilya_DashAttack_Swing"));
                        lxSounds.Add(new SoundWrapper("Vilya_BladeSpin"));
                        lxSounds.Add(new SoundWrapper("Shout_SuperScrew"));
                        lxSounds.Add(new SoundWrapper("Shout_ThrowZigZag"));
                    } else if (enType == Type.Yeti) {
                        enemy = EnemyCodex.EnemyTypes.Yeti;
                        lxSounds.Add(new SoundWrapper("Yeti_Damage",60));
                        lxSounds.Add(new SoundWrapper("Yeti_Death"));
                        lxSounds.Add(new SoundWrapper("Yeti_FreezeBreath"));
                        lxSounds.Add(new SoundWrapper("Yeti_Idle", 45, 90));
                    } else if (enType == Type.PlanteaHostilis) {
                        enemy = EnemyCodex.EnemyTypes.TimeTemple_Moss;
                        lxSounds.Add(new SoundWrapper("PlanteaHostilis_Death"));
                        lxSounds.Add(new SoundWrapper("PlanteaHostilis_ShootSpores"));
                        lxSounds.Add(new SoundWrapper("PlanteaHostilis_Damage"));
                    } else if (enType == Type.EchoOfMadness) {
                        enemy = EnemyCodex.EnemyTypes.TimeTemple_Echo;
                        lxSounds.Add(new SoundWrapper("EchoOfMadness_ReadySword2"));
                        lxSounds.Add(new SoundWrapper("EchoOfMadness_DuoAppear"));
                        lxSounds.Add(new SoundWrapper("EchoOfMadness_Death"));
                    } else if (enType == Type.Statue) {
                        enemy = EnemyCodex.EnemyTypes.TimeTemple_Statue;
                        lxSounds.Add(new SoundWrapper("AncientStatue_Wakeup"));
                        lxSounds.Add(new SoundWrapper("AncientStatue_Sleep"));
                        lxSounds.Add(new SoundWrapper("AncientStatue_Death"));
                    } else if (enType == Type.Spinsect) {
                        enemy = EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle;
                        lxSounds.Add(new SoundWrapper("Spinsect_Appear"));
                        lxSounds.Add(new SoundWrapper("Spinsect_Death"));
                    } else if (enType == Type.Shroom) {
                        enemy = EnemyCodex.EnemyTypes.MtBloom_Shroom;
                        lxSounds.Add(new SoundWrapper("Shroom_Death"));
                    } else if (enType == Type.Hydra) {
                        enemy = EnemyCodex.EnemyTypes.SeasonHydra_CodexEntry;
                        lxSounds.Add(new SoundWrapper("Hydra_AttackCharge"));
                        lxSounds.Add(new SoundWrapper("Hydra_AttackGo"));
                        lxSounds.Add(new SoundWrapper("Hydra_Death"));
                        lxSounds.Add(new SoundWrapper("Hydra_SporeBreath"));
                    } else if (enType == Type.Winter) {
                        enemy = EnemyCodex.EnemyTypes.WinterFae;
                        lxSounds.Add(new SoundWrapper("Winter_Pointing"));
                        lxSounds.Add(new SoundWrapper("Winter_Sigil"));
                        lxSounds.Add(new SoundWrapper("Winter_GroundSmash"));
                    } else if (enType == Type.Frostling) {
                        enemy = EnemyCodex.EnemyTypes.FrostlingRogue;
                        lxSounds.Add(new SoundWrapper("Frostling_Death"));
                    } else if (enType == Type.Gundam) {
                        enemy = EnemyCodex.EnemyTypes.GundamMain;
                        lxSounds.Add(new SoundWrapper("Gund4m_MissilePipesAppear"));
                        lxSounds.Add(new SoundWrapper("Gund4m_Punch_Start"));
                        lxSounds.Add(new SoundWrapper("Gund4m_Punch_End"));
                    } else if (enType == Type.Pecco) {
                        enemy = EnemyCodex.EnemyTypes.Pecko;
                        lxSounds.Add(new SoundWrapper("Pecco_PeckAttack", 45, 90));
                        lxSounds.Add(new SoundWrapper("Pecco_Damage"));
                    } else if (enType == Type.GigaSlime) {
                        enemy = EnemyCodex.EnemyTypes.PapaSlime;
                        lxSounds.Add(new SoundWrapper("GigaSlime_SawBegin"));
                        lxSounds.Add(new SoundWrapper("GigaSlime_Hammer"));
                    } else if (enType == Type.Ghost) {
                        enemy = EnemyCodex.EnemyTypes.Ghosty;
                        lxSounds.Add(new SoundWrapper("Ghost_Laugh"));
                        lxSounds.Add(new SoundWrapper("Ghost_Attack"));
                    } else if (enType == Type.JackoLantern) {
                        enemy = EnemyCodex.EnemyTypes.PyroPumpkin;
                        lxSounds.Add(new SoundWrapper("Jacko_Attack"));
                        lxSounds.Add(new SoundWrapper("Jacko_Death"));
                    }
                    else if (enType == Type.Boar) {
                        enemy = EnemyCodex.EnemyTypes.Boar;
                    } else { enemy = EnemyCodex.EnemyTypes.Boar; }
                    this.txChoiceIcon = EnemyCodex.GetEnemyDisplayIcon(enemy, CAS.RegionContent, false);
                } else if (enType < (Type)400) // is NPC
                {
                    if (enType == Type.Fluffyfeathers) {
                        this.txChoiceIcon = NPCCodex.GetNPCDisplayIcon(NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers, CAS.RegionContent);
                        lxSounds.Add(new SoundWrapper("GiantBird_Blink", 20, 40));
                        lxSounds.Add(new SoundWrapper("GiantBird_Tweet"));
                    } else if (enType == Type.Igor) {
                        this.txChoiceIcon = NPCCodex.GetNPCDisplayIcon(NPCCodex.NPCTypes.TaiMing_Igor, CAS.RegionContent);
                        lxSounds.Add(new SoundWrapper("IgorFrightenedByMonkey"));
                        lenForceThese.Add(Type.BranDi);
                    } else if (enType == Type.BranDi) {
                        this.txChoiceIcon = NPCCodex.GetNPCDisplayIcon(NPCCodex.NPCTypes.TaiMing_BranDi, CAS.RegionContent);
                        lxSounds.Add(new SoundWrapper("BranDiSnoring", 70));
                        lenForceThese.Add(Type.Igor);
                    } else if (enType == Type.Tessen) {
                        this.txChoiceIcon = NPCCodex.GetNPCDisplayIcon(NPCCodex.NPCTypes.TaiMing_TessenYoung, CAS.RegionContent);
                        lxSounds.Add(new SoundWrapper("SizousHouse_YoungTessenLaugh"));
                        lenForceThese.Add(Type.Vilya);
                    } else if (enType == Type.Steve) { 
                        this.txChoiceIcon = NPCCodex.GetNPCDisplayIcon(NPCCodex.NPCTypes.MtBloom_Miner_Mushroom, CAS.RegionContent);
                        lxSounds.Add(new SoundWrapper("MinerScreams"));
                        lxSounds.Add(new SoundWrapper("MinerScreamWhileRunning"));
                        lenForceThese.Add(Type.Teddy);
                    } else if (enType == Type.Santa) { 
                        this.txChoiceIcon = NPCCodex.GetNPCDisplayIcon(NPCCodex.NPCTypes.Winterland_Santa, CAS.RegionContent);
                        lxSounds.Add(new SoundWrapper("SantaLaugh"));
                    } else if (enType == Type.Ivy) {
                        this.txChoiceIcon = NPCCodex.GetNPCDisplayIcon(NPCCodex.NPCTypes.Main_Collector_MasterIvy, CAS.RegionContent);
                        lxSounds.Add(new SoundWrapper("HQMaster_EvilLaugh"));
                        lenForceThese.Add(Type.Vilya);
                    } else if (enType == Type.Luigi) {
                        this.txChoiceIcon = NPCCodex.GetNPCDisplayIcon(NPCCodex.NPCTypes.Evergrind_Gardener, CAS.RegionContent);
                        lxSounds.Add(new SoundWrapper("Gardener_cut", 25, 50));
                        lenForceThese.Add(Type.Vilya);
                    } else if (enType == Type.Luigi) {
                        this.txChoiceIcon = NPCCodex.GetNPCDisplayIcon(NPCCodex.NPCTypes.Evergrind_Gardener, CAS.RegionContent);
                        lxSounds.Add(new SoundWrapper("NanivaFailSeasonChange"));
                        lxSounds.Add(new SoundWrapper("NanivaEatHoney"));
                        lenForceThese.Add(Type.Tessen);
                    }
                }
            }

            
        }

        /// <summary>
        /// Sets up the session: Quamerel's animation, quieter music, a silent chicken, the GUI
        /// render delegate, stolen input and the textures and type pool the rounds need.
        /// </summary>
        public override void OnAdd()
        {
            #region quamerel thing
            if (xQuamerel != null)
            {
                // The 100-range animation ids are used when byAnimationDirection is 3 and the
                // 110-range otherwise. The same pairing recurs throughout Update.
                xQuamerel.xRenderComponent.SwitchAnimation((ushort)(xQuamerel.byAnimationDirection == 3 ? 100 : 110));
            }
            #endregion
            // Adjusts the music volume while the quiz runs; Close puts it back with
            // AdjustMusicForOutdoors.
            SoG.CAS.SoundSystem.AdjustMusicToSpecificVolumeMod(0.25f, 0.005f);            
            Enemy chicken;

            // Turns off the named chicken's clucking so it does not mix with the quiz sounds;
            // Close turns it back on.
            if ((chicken = (CAS.GetNamedEntity(NPCCodex.NPCTypes.Chicken) as Enemy)) != null)
            {
                (chicken.xBehaviour as Behaviours.ChickenAI).bPlayClucks = false;
            }
            // The panel starts fully transparent. Setting iAppearCounter to 1 starts the fade-in
            // that Update advances.
            delRender = new DelegateRenderComponent(new DelegateRenderComponent.RenderDelegate(this.Render));
            Program.game.xRenderMaster.RegisterGUIRenderComponent(delRender);
            delRender.fAlpha = 0;
            iAppearCounter = 1;
            // From here on ProcessInput gets menu input. Close and OnRemove clear this only if it
            // still points at this watcher.
            Program.game.xStolenInput = this;
            Program.game.xSoundSystem.PlayInterfaceCue("Menu_Changed");

            // init some stuff
            txCorrect = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/photoframe_yes");
            txWrong = CAS.RegionContent.Load<Texture2D>("GUI/HUD/Roguelike/photoframe_no");
            // The pool holds every Type value except OtherStart: 22 enemies and 8 NPCs, 30 types
            // in all.
            lenPossibleTypes = Utility.Enum_MembersAsList<SoundGameEntry.Type>();
            lenPossibleTypes.Remove(SoundGameEntry.Type.OtherStart);
        }

        /// <summary>
        /// Acts only after fade-in ends (iAppearCounter has gone to -1 or below) and while no close
        /// is running. Whatever the state, it always consumes the Action, MenuButton and MenuBack
        /// presses.
        /// </summary>
        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
            if (iClosingCounter <= 0 && iAppearCounter <= -1)
            {
                // A cutscene starting mid-game begins the fade-out. In states 0 and 1 this closes
                // without a bubble, as the closing branch in Update shows.
                if (Program.game.xCutsceneMaster.bInCutscene)
                {
                    iClosingCounter = 1;
                }
                if (iState == 1)
                {
                    if (xMenuInput.Action.bPressed)
                    {
                        // Compares by type, not by object, because the answer entry and the slot
                        // entries are separate instances built in Update.
                        if (lxChoices[iSelection].enType == xCurrentEntry.enType)
                        {
                            // success :3
                            iState = 3; iCounter = 0;
                            SoG.CAS.SoundSystem.PlayInterfaceCue("Itempickup");
                        }
                        else            // blehh you failed
                        {
                            iState = 2; iCounter = 0;
                            SoG.CAS.SoundSystem.PlayInterfaceCue("Character_Deleted");
                        }
                    }
                    else
                    {
                        // Left and right wrap around the four slots: right from 3 goes to 0, left
                        // from 0 goes to 3. The move cue plays only when the slot actually
                        // changed.
                        int iOldSelection = iSelection;
                        if (xMenuInput.Right.bPressed)
                        {
                            if (iSelection < 3) iSelection++;
                            else iSelection = 0;
                        }
                        else if (xMenuInput.Left.bPressed)
                        {
                            if (iSelection > 0) iSelection--;
                            else iSelection = 3;
                        }
                        if (iSelection != iOldSelection) Program.game.xSoundSystem.PlayInterfaceCue("Menu_Move");
                    }
                }
            }
            // These flags are cleared even when nothing above ran, so the presses do not reach
            // other handlers while this watcher holds input.
            xMenuInput.Action.bPressed = false;
            xMenuInput.MenuButton.bPressed = false;
            xMenuInput.MenuBack.bPressed = false;
        }
        /// <summary>
        /// Marks the watcher for destruction and reverses the setup from OnAdd. The caller decides
        /// what comes after, such as a bubble or a dialogue.
        /// </summary>
        public void Close()
        {
            bToBeDestroyed = true;
            delRender.Unregister();
            // Releases input only if this watcher still owns it, so another holder that took over
            // is left alone.
            if (Program.game.xStolenInput == this) Program.game.xStolenInput = null;
            CAS.SoundSystem.AdjustMusicForOutdoors();
            Program.game.xDialogueSystem.EndDialogue();
            Enemy chicken;

            if ((chicken = (CAS.GetNamedEntity(NPCCodex.NPCTypes.Chicken) as Enemy)) != null)
            {
                (chicken.xBehaviour as Behaviours.ChickenAI).bPlayClucks = true;
            }
        }
        /// <summary>
        /// Each frame advances the fades, pending sound replays and Quamerel's animation, then runs
        /// the current state's timed steps. The closing branch runs first, so a state that starts a
        /// close sees its result about nine frames later.
        /// </summary>
        public override void Update()
        {
            // closing anim
            if (iClosingCounter > 0)
            {
                iClosingCounter++;
                // Alpha falls by 0.1 per frame, reaching 0 when the counter is 10, nine frames
                // after a close starts at 1.
                delRender.fAlpha = 1 - iClosingCounter / 10f;
                // On reaching 10, state 4 moves on to 5 for the reward, state 2 ends the game
                // with the failure bubble, and states 0 and 1 (closed by a cutscene) just close.
                // State 3 waits until its pick has moved on to state 0 or 4.
                if (iClosingCounter >= 10)
                {
                    if (iState == 4)
                    {
                        iState = 5; iCounter = 0;                        
                    }
                    else if (iState == 2) {
                        this.Close();
                        Program.game._EntityMaster_AddWatcher(new ArbitraryChatBubble(xQuamerel.xTransform.v2Pos, "QuamerelChatBubble_FailedGame", true, 120, -1, false, false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"), true);
                    }
                    else if (iState == 0 || iState == 1) {
                        this.Close();
                    }
                }
            }
            // appearing anim
            if (iAppearCounter > 0)
            {
                // Example: the counter goes 2, 3 up to 10 over nine frames, giving alpha 0.2 up to
                // 1.0. It is then set to -1, which unlocks ProcessInput.
                iAppearCounter++;
                delRender.fAlpha = iAppearCounter / 10f;
                if (iAppearCounter >= 10) iAppearCounter = -1;
            }
            else if (iAppearCounter < 0)
            {
                // Keeps the counter negative so the fade-in branch above never runs again.
                iAppearCounter--;                
            }
            iCounter++;
            // Replays the chosen cue at the listed offsets. When the offset just hit is the last
            // in the list, the counter drops to 0, which also lets the animation check below go
            // ahead.
            if (xChosenSound != null && xChosenSound.iAdditionalPlayCounter > 0)
            {
                xChosenSound.iAdditionalPlayCounter++;
                if (xChosenSound.liAdditionalPlays.Contains(xChosenSound.iAdditionalPlayCounter))
                {
                    cuePlayingSound = CAS.SoundSystem.PlayTrackableInterfaceCue(xChosenSound.sPath);
                    if(xChosenSound.liAdditionalPlays.IndexOf(xChosenSound.iAdditionalPlayCounter) == xChosenSound.liAdditionalPlays.Count-1)
                        xChosenSound.iAdditionalPlayCounter = 0;
                }
            }
            #region handle quamerel anim
            if (xQuamerel != null)
            {
                // Quamerel leaves animation 102/112 for 103/113 only when the last cue has stopped
                // and no replay is still pending.
                if (xQuamerel.xRenderComponent.iActiveAnimation == 102 || xQuamerel.xRenderComponent.iActiveAnimation == 112) {
                    if (cuePlayingSound != null && !cuePlayingSound.IsPlaying && xChosenSound != null && xChosenSound.iAdditionalPlayCounter == 0) {
                        xQuamerel.xRenderComponent.SwitchAnimation((ushort)(xQuamerel.byAnimationDirection == 3 ? 103 : 113));
                    }
                }
            }
            #endregion
            if (iState == 0)
            {
                // Four frames before the round is built, Quamerel gets 101/111 if the current
                // animation is below 100, otherwise 104/114.
                if (iCounter == 16 && xQuamerel != null)
                {
                    if(xQuamerel.xRenderComponent.iActiveAnimation < 100)
                    {
                        xQuamerel.xRenderComponent.SwitchAnimation((ushort)(xQuamerel.byAnimationDirection == 3 ? 101 : 111));
                    }
                    else
                    {
                        xQuamerel.xRenderComponent.SwitchAnimation((ushort)(xQuamerel.byAnimationDirection == 3 ? 104 : 114));
                    }
                }
                // Builds a round. The answer is drawn from the pool and removed for good, so no
                // type is the answer twice in one session. A fresh entry is built, so its sound
                // wrappers start with the replay counter at 0.
                if (iCounter == 20)
                {
                    lxChoices.Clear();
                    // pick the correct choice
                    SoundGameEntry.Type r = lenPossibleTypes[CAS.RandomInLogic.Next(lenPossibleTypes.Count)];
                    lenPossibleTypes.Remove(r);
                    SoundGameEntry xChoice = new SoundGameEntry(r); 
                    xCurrentEntry = xChoice;
                    xChosenSound = xChoice.lxSounds[CAS.RandomInLogic.Next(xChoice.lxSounds.Count)]; 
                    lxChoices.Add(xChoice);

                    // now pick 3 other choices
                    List<SoundGameEntry.Type> lenOtherChoices = new List<SoundGameEntry.Type>();
                    // Forced companions are taken from the pool as well, so they cannot become a
                    // later answer. A companion already used is skipped.
                    if(xChoice.lenForceThese.Count > 0)
                    {
                        foreach(SoundGameEntry.Type enType in xChoice.lenForceThese)
                        {
                            if (lenPossibleTypes.Contains(enType))
                            {
                                lenOtherChoices.Add(enType);
                                lenPossibleTypes.Remove(enType);
                            }
                        }
                    }
                    // Fills up to three wrong choices with random pool types without removing
                    // them, so they may still be answers later. The Contains check skips repeats.
                    // The pool never holds the current answer, and each round removes at most two
                    // types, so there are always enough left.
                    while (lenOtherChoices.Count < 3)
                    {
                        SoundGameEntry.Type otherR = lenPossibleTypes[CAS.RandomInLogic.Next(lenPossibleTypes.Count)];
                        if (!lenOtherChoices.Contains(otherR)) lenOtherChoices.Add(otherR);
                    }
                    for (int i = 0; i < lenOtherChoices.Count; i++) {
                        lxChoices.Add(new SoundGameEntry(lenOtherChoices[i])); ;
                    }

                    // Shuffles so the answer's slot is random. iSelection is kept, so the
                    // highlight stays where the player left it.
                    lxChoices = Utility.RandomizeList(lxChoices, CAS.RandomInLogic);
                    // play correct sound
                    this.cuePlayingSound = CAS.SoundSystem.PlayTrackableInterfaceCue(xChosenSound.sPath);
                    // Starting the counter at 1 arms the replay logic only for sounds that have
                    // offsets; otherwise it stays 0 and the sound plays once.
                    if (xChosenSound.liAdditionalPlays.Count > 0)
                        xChosenSound.iAdditionalPlayCounter = 1;
                    else
                        xChosenSound.iAdditionalPlayCounter = 0;
                }
                // The round has been playable since frame 20; at 60 the game switches to state 1
                // and accepts picks.
                if (iCounter == 60)
                {
                    iCounter = 0; iState = 1;
                }
            }
            else if(iState == 1)
            {
                // While the player waits, the sound is replayed at iCounter 249, 499 and so on,
                // every 250 frames, with the same Quamerel animation choice as in state 0.
                if(iCounter % 250 == 249)
                {
                    if (xQuamerel != null)
                    {
                        if (xQuamerel.xRenderComponent.iActiveAnimation < 100)
                        {
                            xQuamerel.xRenderComponent.SwitchAnimation((ushort)(xQuamerel.byAnimationDirection == 3 ? 101 : 111));
                        }
                        else
                        {
                            xQuamerel.xRenderComponent.SwitchAnimation((ushort)(xQuamerel.byAnimationDirection == 3 ? 104 : 114));
                        }
                    }
                    // play correct sound
                    this.cuePlayingSound = CAS.SoundSystem.PlayTrackableInterfaceCue(xChosenSound.sPath);
                    if (xChosenSound.liAdditionalPlays.Count > 0)
                        xChosenSound.iAdditionalPlayCounter = 1;
                    else
                        xChosenSound.iAdditionalPlayCounter = 0;
                }
            }
            else if(iState == 2 && iCounter == 40)
            {
                // A wrong pick shows its mark for 40 frames, then fades out. When the close
                // finishes, Update calls Close and spawns the failure bubble.
                iClosingCounter = 1;
                if (xQuamerel != null)
                {
                    xQuamerel.xRenderComponent.SwitchAnimation((ushort)(xQuamerel.byAnimationDirection == 3 ? 105 : 115));
                }
            }
            else if (iState == 3)
            {
                const int iMaxQuestions = 4;
                // Normal correct answers pause 100 frames before the next round. The final one
                // pauses only 24 frames before the victory.
                int iHowLong = (iCorrectQuesses == iMaxQuestions) ? 24 : 100;
                if (iCounter == iHowLong)
                {
                    // Trace: correct picks with 0, 1, 2 and 3 credited raise the count to 4 and
                    // start new rounds. A fifth correct pick with 4 credited goes to state 4, so
                    // five right answers in a row win.
                    if (iCorrectQuesses < iMaxQuestions)
                    {
                        iCorrectQuesses++; iState = 0; iCounter = 0;
                    }
                    else
                    {
                        iState = 4; iCounter = 0;
                        SoG.CAS.SoundSystem.PlayInterfaceCue("DojoVictory");

                        if (xQuamerel != null)
                        {
                            xQuamerel.xRenderComponent.SwitchAnimation((ushort)(xQuamerel.byAnimationDirection == 3 ? 105 : 115));
                        }
                    }
                }                
            }
            else if (iState == 4)
            {
                if (iCounter == 4)
                {
                    #region confetti
                    // The rectangle matches the button panel Render draws, at (200, 192) and 242
                    // by 50. Confetti starts inside it and flies outward from its center.
                    Vector2 v2Add = new Vector2(0, 15);
                    Rectangle rec = new Rectangle(200 + (int)v2Add.X, 177 + (int)v2Add.Y, 242, 50);
                    Vector2 v2Target = Utility.PointToVector2(rec.Center);
                    for (int i = 0; i < 40; i++)
                    {
                        Vector2 v2SourcePos = Utility.RandomizePositionInsideRectangle(rec, CAS.RandomInVisual);
                        Vector2 v2Movedir = Utility.Normalize(v2SourcePos - v2Target);
                        // Screen positions are offset by the camera's top-left for the effect.
                        // This batch is then unregistered and re-registered as an absolute GUI
                        // component, so it draws over the GUI. Its speed is 5 to 6.5.
                        _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(CAS.Camera.v2TopLeft + v2SourcePos, SortedAnimated.SortedAnimatedEffects.Confetti01, v2Movedir * (5 + 1.5f * (float)CAS.RandomInVisual.NextDouble()), 70, 22, 0.895f, RenderMaster.SubRenderLayer.AboveAll));
                        xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                        xEffect.xRenderComponent.Unregister();
                        Program.game.xRenderMaster.RegisterAbsoluteGUIRenderComponent(xEffect.xRenderComponent, true);
                    }
                    for (int i = 0; i < 40; i++)
                    {
                        Vector2 v2SourcePos = Utility.RandomizePositionInsideRectangle(rec, CAS.RandomInVisual);
                        Vector2 v2Movedir = Utility.Normalize(v2SourcePos - v2Target);                        
                        // The second batch is slower (4 to 5), with less damping, and keeps its
                        // normal render registration.
                        _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(CAS.Camera.v2TopLeft + v2SourcePos, SortedAnimated.SortedAnimatedEffects.Confetti01, v2Movedir * (4 + 1f * (float)CAS.RandomInVisual.NextDouble()), 70, 22, 0.945f, RenderMaster.SubRenderLayer.AboveAll));
                        xEffect.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                    }
                    #endregion
                }
                // Starting the fade here makes the closing branch move state 4 to 5 nine frames
                // later.
                if (iCounter == 4) { iClosingCounter = 1; }
            }
            else if (iState == 5)
            {
                // Eighty frames into state 5 the watcher closes. The victory dialogue depends on
                // whether the local player already has the ambience box item.
                if(iCounter == 80)
                {
                    this.Close();
                    if (!CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Furniture_Decoration_AmbienceBox)) {
                        Program.game._Dialogue_EnterWorldDialogue("Quamerel_Victory01");
                    } else {
                        Program.game._Dialogue_EnterWorldDialogue("Quamerel_Victory02");
                    }
                }
            }
        }
        /// <summary>
        /// Draws the button panel, four choice slots, their icons and the right or wrong frame. In
        /// state 4 it draws a light box with sparkling frames instead of slots. Everything is
        /// scaled by the delegate's fade alpha.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            Vector2 addPosAppear = new Vector2(0, 0);
            if (iAppearCounter > 0)
            {
                addPosAppear.Y = (int)(1f / iAppearCounter * 20);
            }
            if(iClosingCounter > 0)
            {
                addPosAppear.Y = (int)(iClosingCounter / 10f * 10);
            }

            Vector2 addPosFinalBlink = new Vector2(0, 15);
            Rectangle recButtons = new Rectangle(200 + (int)(addPosFinalBlink.X), 177 + (int)addPosFinalBlink.Y, 242, 50);

            // In state 4 the slots are replaced by the light box and the sparkle effect below.
            if (iState == 4)
            {
                GUI.RenderBoxTypeALight(spriteBatch, delRender.fAlpha, recButtons);
            }
            else
            {
                GUI.RenderBoxTypeA(spriteBatch, delRender.fAlpha, recButtons);
                for (int i = 0; i < 4; i++)
                {
                    Color c = (i == iSelection) ? Color.White : Color.Gray;
                    // Slot centers are 58 pixels apart, starting at x 233, and sit at y 217 after
                    // the 15-pixel offset. The highlighted slot is white; the others are gray.
                    Vector2 txChoicePos = new Vector2(233 + (i * 58), 202) + addPosFinalBlink;
                    spriteBatch.Draw(InGameMenu.txJournal_Enemy_IconBackground, txChoicePos, null, c * delRender.fAlpha, 0, Utility.PointToVector2(InGameMenu.txJournal_Enemy_IconBackground),
                        1, SpriteEffects.None, 0f);
                    // Icons appear from state 1 on. In state 0, lxChoices is empty before the
                    // first round and is rebuilt at frame 20, so the slots show only backgrounds.
                    if (iState >= 1)
                    {
                        // In state 1 icons fade in over 12 frames; for example, iCounter 6 gives
                        // 0.5. Later states show them fully.
                        float fAlpha = Math.Min(1, (float)iCounter / 12);
                        if (iState > 1) fAlpha = 1;
                        spriteBatch.Draw(lxChoices[i].txChoiceIcon, txChoicePos, null, c * delRender.fAlpha * fAlpha, 0, Utility.PointToVector2(lxChoices[i].txChoiceIcon), 1, SpriteEffects.None, 0f);
                        // The mark goes on the slot that was picked: the wrong frame in state 2,
                        // the correct frame in state 3.
                        if (iState == 2 && iSelection == i)
                        {
                            spriteBatch.Draw(this.txWrong, txChoicePos, null, c * delRender.fAlpha * fAlpha, 0, Utility.PointToVector2(txWrong), 1, SpriteEffects.None, 0f);
                        }
                        else if (iState == 3 && iSelection == i)
                        {
                            spriteBatch.Draw(this.txCorrect, txChoicePos, null, c * delRender.fAlpha * fAlpha, 0, Utility.PointToVector2(txCorrect), 1, SpriteEffects.None, 0f);
                        }
                    }
                }
            }
            #region final blink
            if(iState == 4)
            {
                // The panel rectangle grown by 3 pixels on each side (5 in height), where ten
                // correct frames are drawn.
                Rectangle recConfetti = new Rectangle(200 + (int)(addPosFinalBlink.X) - 3, 177 + (int)addPosFinalBlink.Y - 3, 242 + 6, 50 + 5);
                for(int i = 0; i < 10; i++)
                {
                    // Position, rotation (0 to 2π) and scale (0.5 to 1) are re-randomized every
                    // frame, which makes the frames flicker.
                    Vector2 v2Confetti = Utility.RandomizePositionInsideRectangle(recConfetti, CAS.RandomInVisual);
                    spriteBatch.Draw(this.txCorrect, v2Confetti, null, Color.White * delRender.fAlpha,
                        (float)CAS.RandomInVisual.NextDouble() * ((float)Math.PI * 2), Utility.PointToVector2(txCorrect), 
                        (0.5f + 0.5f * (float)CAS.RandomInVisual.NextDouble()), SpriteEffects.None, 0f);
                }
            }
            #endregion
        }

        /// <summary>
        /// Releases stolen input when the watcher is removed, covering removal that did not go
        /// through Close.
        /// </summary>
        public override void OnRemove()
        {
            if (Program.game.xStolenInput == this) Program.game.xStolenInput = null;
        }
    }
}
