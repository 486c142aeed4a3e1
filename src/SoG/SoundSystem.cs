/*
 * Wraps an XACT audio engine so game code can play interface effects, positioned 3D effects,
 * per-entity voices, and region-dependent background music. The constructor loads the engine, the
 * effect banks, the music sound bank and the universal music wave bank, then maps each song name
 * to the wave bank that holds it; any load failure leaves the system inactive. Update must run
 * once per frame: it swaps in a prepared music bank, restarts or retries songs, advances the fade
 * state kept in MusicVolumeMods, moves the listener, ticks and culls cue wrappers, and pushes
 * category volumes before updating the engine. A song from another region switches the music wave
 * bank through ChangeSongRegionIfNecessary, which parks the old bank in a standby dictionary.
 * Exceptions in the main paths log an error, deactivate the system and schedule a restart ten
 * inactive Updates later, for at most ten restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using System.IO.Compression;
using System.IO.IsolatedStorage;

namespace SoG
{
    //Encapsulates the sound system
    public class SoundSystem
    {
        //basic objects for XACT sound system
        private AudioEngine audioEngine;
        /// <summary>
        /// effectWaveBank and universalMusicWaveBank stay loaded for the whole run; musicWaveBank
        /// is the bank songs play from now, and loadedMusicWaveBank holds a bank still being
        /// prepared until Update sees IsPrepared and moves it into musicWaveBank.
        /// </summary>
        private WaveBank effectWaveBank, musicWaveBank, universalMusicWaveBank, loadedMusicWaveBank;
        private SoundBank effectSoundBank, musicSoundBank;
        /// <summary>
        /// False after a failed constructor load or a caught exception; nearly every public method
        /// returns at once while it is false, and Update then only counts iRestartIn down.
        /// </summary>
        public bool bSystemActive = true;
        /// <summary>
        /// iRestartIn counts inactive Updates left before reactivation, with 0 meaning no restart
        /// is pending; iRestartedXTimes counts reactivations, and once it reaches 10 the catch
        /// blocks stop scheduling new ones.
        /// </summary>
        public int iRestartIn, iRestartedXTimes;

        //audio stuff
        public static Vector3 PositionMultiplier = new Vector3(1, 1.77f, 1);
        /// <summary>
        /// When false, a cue name already in hsCuesPlayedThisFrame is refused by the trackable and
        /// positional play methods; PlayInterfaceCue refuses such repeats regardless of this flag.
        /// </summary>
        public static bool AllowDuplicateCues = false; //with positional effects, there will be nausea
        protected Camera xCamera;//for audio-camera interactivity
        /// <summary>
        /// One listener shared by every PositionedAmbientCueWrapper, so moving its Position in
        /// Update shifts how all 3D cues are heard.
        /// </summary>
        protected AudioListener xAudioListener = new AudioListener();
        public bool bAutoSwitchIndoorVolume = true;

        //cue systems
        private Dictionary<string, WaveBank> dsxStandbyWaveBanks = new Dictionary<string, WaveBank>();

        //background music
        public Cue cueBackgroundMusic, cueMixTrack1, cueMixTrack2;
        private ContentManager Content;
        /// <summary>
        /// Names of the two running mix tracks, compared by AreTheseMixCuesPlaying and
        /// QueueMixSong; StopMixCues empties them.
        /// </summary>
        private string sMixTrack1 = "", sMixTrack2 = "";
        /// <summary>
        /// DisableAutoLoopForNext sets the "Next" flag; PlaySong moves it into the "Current" flag
        /// when it starts a song, and when that song's cue later ends, Update plays
        /// sSongAfterCurrent instead of restarting the same song.
        /// </summary>
        private bool bNoAutoLoopForNext, bNoAutoLoopForCurrent;
        /// <summary>
        /// Follow-up song names, handed from "Next" to "Current" in PlaySong together with the
        /// no-loop flags; empty means nothing follows.
        /// </summary>
        private string sSongAfterNext = "", sSongAfterCurrent = "";
        /// <summary>
        /// Holds the song names, queued songs, retry count and fade state that Update and the play,
        /// queue and stop methods share.
        /// </summary>
        public MusicVolumeMods xMusicVolumeMods = new MusicVolumeMods();
        /// <summary>
        /// Name of the region wave bank last switched to; ChangeSongRegionIfNecessary leaves it
        /// untouched for universal songs, so it keeps naming the region bank to return to.
        /// </summary>
        public string sCurrentMusicWaveBank = "";
        /// <summary>
        /// True from PlayMixCues until StopMixCues; while set, Update drives the MixSong1 and
        /// MixSong2 categories instead of leaving them alone.
        /// </summary>
        public bool bMixSongPlaying;
        /// <summary>
        /// Ranges 0 to 1: at 0 only mix track 1 is heard, at 1 only mix track 2.
        /// </summary>
        public float fMixTrackCrossfade;
        /// <summary>
        /// +1 raises fMixTrackCrossfade, -1 lowers it, and 0 holds it; Update resets it to 0 when
        /// the crossfade reaches either end.
        /// </summary>
        public int iMixTrackFadeDirection;
        /// <summary>
        /// True while loadedMusicWaveBank is still unprepared; song restarts, retries and queued
        /// songs all wait while it is set.
        /// </summary>
        private bool bMusicBankLoading;

        //for the list of regions
        private Dictionary<string, string> dssSongRegionMap = new Dictionary<string, string>();

        //new, better cue system
        public List<CueWrapper> lxCueWrappers = new List<CueWrapper>(); //for ticking per frame, changing 3D positions, etc.
        /// <summary>
        /// Cues that UnloadLevelSounds stops, and that PauseCuesOfEntity and ResumeCuesOfEntity
        /// search by entity.
        /// </summary>
        public List<CueWrapper> lxCuesInLevel = new List<CueWrapper>(); //for killing them with the level
        /// <summary>
        /// Filled only through RegisterAsPausable and emptied only by UnloadLevelSounds.
        /// </summary>
        public List<CueWrapper> lxPauseableCues = new List<CueWrapper>(); //for pausing cues during pausing
        /// <summary>
        /// Cleared at the start of each active Update, so a cue name can start at most once per
        /// frame through the checking play methods.
        /// </summary>
        public HashSet<string> hsCuesPlayedThisFrame = new HashSet<string>();
        /// <summary>
        /// Last volume sent to the Music category, so SetVolume is only called when the wanted
        /// value changes.
        /// </summary>
        private float fPreviousMusicVolume = 1;

        //to enable replacement of entity-specific voice cues
        public Dictionary<IEntity, CueWrapper> lxVoiceEntities = new Dictionary<IEntity, CueWrapper>();
        /// <summary>
        /// Reverse of lxVoiceEntities, kept in step with it so a wrapper culled in Update can find
        /// and drop its entity's entry.
        /// </summary>
        public Dictionary<CueWrapper, IEntity> dxxReverseVoiceEntities = new Dictionary<CueWrapper, IEntity>();

        /// <summary>
        /// Builds the engine and banks from files under the content root's Sound folder; an
        /// exception leaves bSystemActive false with iRestartIn at 0, so the system stays silent
        /// for good.
        /// </summary>
        public SoundSystem(ContentManager Content)
        {
            this.Content = Content;
            //load the stuff!
            try
            {
                // The engine must exist before any bank, since every WaveBank and SoundBank is
                // constructed against it.
                audioEngine = new AudioEngine(Content.RootDirectory + "/Sound/SoundOfGrind.xgs");
                musicSoundBank = new SoundBank(audioEngine, Content.RootDirectory + "/Sound/Music.xsb");
                universalMusicWaveBank = new WaveBank(audioEngine, Content.RootDirectory + "/Sound/UniversalMusic.xwb");
                effectWaveBank = new WaveBank(audioEngine, Content.RootDirectory + "/Sound/Effects.xwb");
                effectSoundBank = new SoundBank(audioEngine, Content.RootDirectory + "/Sound/Effects.xsb");
                audioEngine.Update();

                //set up the dictionary that will inform the soundsystem as to which wavebank to use for any given song
                dssSongRegionMap["HQ"] = "CityRegionMusic";
                dssSongRegionMap["EvergrindCity"] = "CityRegionMusic";
                dssSongRegionMap["ArenaBattle"] = "CityRegionMusic";
                dssSongRegionMap["ArenaVictory"] = "CityRegionMusic";
                dssSongRegionMap["Chickens"] = "CityRegionMusic";
                dssSongRegionMap["Startington"] = "PillarMountainMusic";
                dssSongRegionMap["StartingtonGhost1"] = "PillarMountainMusic";
                dssSongRegionMap["StartingtonGhost2"] = "PillarMountainMusic";
                dssSongRegionMap["StartingtonGhostVar"] = "PillarMountainMusic";
                dssSongRegionMap["PillarMountains"] = "PillarMountainMusic";
                dssSongRegionMap["TheBlackFerrets"] = "PillarMountainMusic";
                dssSongRegionMap["BishopBattle"] = "PillarMountainMusic";
                dssSongRegionMap["MiniBossBattle01"] = "UniversalMusic";
                dssSongRegionMap["MiniBossBattle02"] = "UniversalMusic";
                dssSongRegionMap["BossBattle01"] = "UniversalMusic";
                dssSongRegionMap["MainTheme"] = "UniversalMusic";
                dssSongRegionMap["MarinoTheme"] = "UniversalMusic";
                dssSongRegionMap["GameOver"] = "UniversalMusic";
                dssSongRegionMap["EvergrindFields"] = "CityRegionMusic";
                dssSongRegionMap["HalloweenForest"] = "EasternRegionMusic";
                dssSongRegionMap["FlyingFortress"] = "EasternRegionMusic";
                dssSongRegionMap["Challenge"] = "UniversalMusic";
                dssSongRegionMap["MiniBossBattle03"] = "UniversalMusic";
                dssSongRegionMap["WinterTheme"] = "WesternRegionMusic";
                dssSongRegionMap["TheUnknown"] = "UniversalMusic";
                dssSongRegionMap["MarinoBattle"] = "UniversalMusic";
                dssSongRegionMap["Omen"] = "UniversalMusic";
                // All arcade-mode tracks share one bank, so moving between them never reloads a
                // bank.
                dssSongRegionMap["StartingtonArcadia"] = "ArcadeMode";
                dssSongRegionMap["EvergrindFields_Arcade"] = "ArcadeMode";
                dssSongRegionMap["PillarMountains_Arcade"] = "ArcadeMode";
                dssSongRegionMap["HalloweenForest_Arcade"] = "ArcadeMode";
                dssSongRegionMap["FlyingFortress_Arcade"] = "ArcadeMode";
                dssSongRegionMap["WinterTheme_Arcade"] = "ArcadeMode";
                dssSongRegionMap["TempleofSeasons_ArcadeMode"] = "ArcadeMode";
                dssSongRegionMap["MountBloom_ArcadeMode"] = "ArcadeMode";
                dssSongRegionMap["TaiMing_ArcadeMode"] = "ArcadeMode";
                dssSongRegionMap["WesternFields"] = "CityRegionMusic";
                dssSongRegionMap["Naniva"] = "UniversalMusic";
                dssSongRegionMap["SantaFae"] = "WesternRegionMusic";
                dssSongRegionMap["ToyFactory"] = "WesternRegionMusic";
                dssSongRegionMap["MasterIvy"] = "CityRegionMusic";
                dssSongRegionMap["TempleofSeasons"] = "WesternRegionMusic";
                dssSongRegionMap["DalbedexTheme"] = "UniversalMusic";
                dssSongRegionMap["Sorrow"] = "UniversalMusic";
                dssSongRegionMap["Crisis"] = "UniversalMusic";
                dssSongRegionMap["OmenMix"] = "UniversalMusic";
                dssSongRegionMap["CrisisMix"] = "UniversalMusic";
                dssSongRegionMap["Mix1"] = "UniversalMusic";
                dssSongRegionMap["Mix2"] = "UniversalMusic";

                dssSongRegionMap["MountBloom"] = "NorthEasternRegionMusic";
                dssSongRegionMap["TaiMing_Present"] = "NorthEasternRegionMusic";
                dssSongRegionMap["TaiMing_Past"] = "NorthEasternRegionMusic";

                dssSongRegionMap["PuzzleWorld_Past"] = "UniversalMusic";
                dssSongRegionMap["PuzzleWorld_Present"] = "UniversalMusic";
                // The plain PuzzleWorld song uses the north-eastern bank, while its _Past and
                // _Present variants use the universal one.
                dssSongRegionMap["PuzzleWorld"] = "NorthEasternRegionMusic";
                dssSongRegionMap["ZhamlaTheme"] = "NorthEasternRegionMusic";
                dssSongRegionMap["CruelDestiny"] = "NorthEasternRegionMusic";
                dssSongRegionMap["ZhamlaBattle"] = "NorthEasternRegionMusic";
                dssSongRegionMap["ZhamlaBattle_LoopOnly"] = "NorthEasternRegionMusic";
                dssSongRegionMap["BossBattle01_MusicBox"] = "UniversalMusic";
                dssSongRegionMap["BossBattle01_Mix"] = "UniversalMusic";

                dssSongRegionMap["Desert"] = "SouthernRegionMusic";
                dssSongRegionMap["PortMonnaie"] = "SouthernRegionMusic";
                dssSongRegionMap["PortMonnaie_Guitar"] = "SouthernRegionMusic";
                dssSongRegionMap["Saloon"] = "SouthernRegionMusic";
                dssSongRegionMap["GhostShip"] = "SouthernRegionMusic";
                dssSongRegionMap["GhostShipPiano"] = "SouthernRegionMusic";
                dssSongRegionMap["GhostShipBar"] = "SouthernRegionMusic";
                dssSongRegionMap["GhostShipParty"] = "SouthernRegionMusic";

                dssSongRegionMap["ArcadiaStep1"] = "ArcadeMode";
                dssSongRegionMap["ArcadiaStep2"] = "ArcadeMode";
                dssSongRegionMap["ArcadiaStep3"] = "ArcadeMode";

                dssSongRegionMap["DalbedexBattle"] = "UniversalMusic";

                //new dungeon that is part of the city
                dssSongRegionMap["MarinoMansion"] = "CityRegionMusic";

                //hq battle music
                dssSongRegionMap["HQ_LastDefense"] = "CityRegionMusic";

                //different version of maracas home song
                dssSongRegionMap["MaracasV2"] = "CityRegionMusic";

                dssSongRegionMap["GoddessBattleDemo"] = "UniversalMusic";
                dssSongRegionMap["GoddessBattleDemo2"] = "UniversalMusic";
            }
            catch
            {
                //set us to deaf mode
                bSystemActive = false;
            }
        }

        //convenient adjust to xact variable
        public void SetVariable(string sName, float fValue)
        {
            // Forwards to an XACT global variable; does nothing while inactive.
            if (!bSystemActive)
                return;

            audioEngine.SetGlobalVariable(sName, fValue);
        }

        //give the soundsystem a camera to hook up positional audio
        public void SetCamera(Camera xCamera)
        {
            this.xCamera = xCamera;
        }

        public void SetReverb(int iSetting)
        {
            if (!bSystemActive)
                return;

            // Sends the preset number to the engine's ReverbPreset global variable as a float.
            audioEngine.SetGlobalVariable("ReverbPreset", iSetting);
        }

        /// <summary>
        /// Per-frame driver for the whole system; every fade, retry, restart, 3D update and culling
        /// step depends on it running once each frame.
        /// </summary>
        public void Update()
        {
            bool bJustRestarted = false;
            // While inactive, each call counts iRestartIn down; reaching zero reactivates the
            // system and records the restart count in the debug info. The call returns either way,
            // so the first active pass comes on the next frame. Example: a catch sets iRestartIn
            // to 10, so the tenth inactive Update turns the system back on.
            if (!bSystemActive)
            {
                if (iRestartIn > 0)
                {
                    iRestartIn--;
                    if (iRestartIn == 0)
                    {
                        bSystemActive = true;
                        iRestartedXTimes += 1;
                        DebugKing.dssExtraErrorInfo["sres"] = "Y" + iRestartedXTimes;
                        bJustRestarted = true;
                    }
                }
                return;
            }

            try
            {
                // The "supdate" markers record how far Update got, so an error report shows the
                // stage; the block at the end removes them again.
                DebugKing.dssExtraErrorInfo["supdate"] = "in";

                if (bJustRestarted)
                    xMusicVolumeMods = new MusicVolumeMods();

                //clear out "played this frame" set after time passes..
                hsCuesPlayedThisFrame.Clear();

                // A bank started by ChangeSongRegionIfNecessary becomes musicWaveBank only once it
                // reports IsPrepared; until then bMusicBankLoading holds back all song starts
                // below.
                if (loadedMusicWaveBank != null)
                {
                    //check if loading part-way has worked..
                    if (loadedMusicWaveBank.IsPrepared)
                    {
                        musicWaveBank = loadedMusicWaveBank;
                        bMusicBankLoading = false;
                        loadedMusicWaveBank = null;
                    }
                    else
                        bMusicBankLoading = true;
                }

                DebugKing.dssExtraErrorInfo["supdate"] = "p1";
                DebugKing.dssExtraErrorInfo["ssong"] = xMusicVolumeMods.sCurrentSong;

                //restart music if music took too long to load
                if (xMusicVolumeMods.sCurrentSong != "" && !bMusicBankLoading)
                {
                    if (cueBackgroundMusic != null)
                    {
                        // A song is still named, but its cue is in none of the live states,
                        // meaning it has ended. It is started again with a fade-in, and this is
                        // how songs loop. sCurrentSong must be cleared first because PlaySong
                        // refuses a name equal to the current one. With the no-loop flag set, the
                        // follow-up song plays instead, and an empty follow-up leaves the music
                        // silent.
                        if (!cueBackgroundMusic.IsCreated && !cueBackgroundMusic.IsPreparing && !cueBackgroundMusic.IsPrepared && !cueBackgroundMusic.IsPlaying)
                        {
                            string sSong = xMusicVolumeMods.sCurrentSong;
                            xMusicVolumeMods.sCurrentSong = "";
                            if (bNoAutoLoopForCurrent)
                            {
                                bNoAutoLoopForCurrent = false;
                                sSong = sSongAfterCurrent;
                                sSongAfterCurrent = "";
                            }
                            if (sSong != "")
                                PlaySong(sSong, true);
                            // Counts these automatic restarts on the game object.
                            Program.game.iMusicHasBeenRestarted++;
                        }
                    }
                }

                DebugKing.dssExtraErrorInfo["supdate"] = "p2";
                DebugKing.dssExtraErrorInfo["scrashed"] = !bSystemActive ? "Y" : "N";
                DebugKing.dssExtraErrorInfo["songisnull"] = xMusicVolumeMods.sCurrentSong == null ? "Y" : "N";

                //retry failed music cue

                if (xMusicVolumeMods.iMusicCueRetries > 0 && !bMusicBankLoading)
                {
                    // Spends one of the retries that RetrySong grants per active frame while no
                    // bank is loading, and drops the rest once the background cue is playing.
                    xMusicVolumeMods.iMusicCueRetries--;
                    DebugKing.dssExtraErrorInfo["volmods3"] = (xMusicVolumeMods != null) + "";
                    PlaySong(xMusicVolumeMods.sCurrentSong, false);
                    if (cueBackgroundMusic != null)
                    {
                        if (cueBackgroundMusic.IsPlaying)
                            xMusicVolumeMods.iMusicCueRetries = 0;
                    }
                }

                DebugKing.dssExtraErrorInfo["supdate"] = "p3";
                // Advances the fade state machine and moves the in-game volume one step toward its
                // target.
                xMusicVolumeMods.Update();

                // Step 2 means the fade-out has just reached silence. A queued song or mix then
                // starts, and the step moves to 3 for the fade-in. If nothing is queued, the music
                // stops at once and the step returns to 0.
                if (xMusicVolumeMods.iFadingStep == 2)
                {
                    //if a song is enqueued, play it!
                    if (xMusicVolumeMods.sSongInWait != "" || xMusicVolumeMods.sMixCue1InWait != "")
                    {
                        // While a bank is loading, the step stays at 2 and the queued names are
                        // kept, so the start is simply tried again next frame.
                        if (!bMusicBankLoading)
                        {
                            if (!xMusicVolumeMods.bSongInWaitIsMixCue)
                                PlaySong(xMusicVolumeMods.sSongInWait, true);
                            else
                                PlayMixCues(xMusicVolumeMods.sMixCue1InWait, xMusicVolumeMods.sMixCue2InWait);

                            xMusicVolumeMods.sSongInWait = "";
                            xMusicVolumeMods.sMixCue2InWait = "";
                            xMusicVolumeMods.sMixCue1InWait = "";
                            xMusicVolumeMods.iFadingStep = 3;
                        }
                    }
                    else
                    {
                        xMusicVolumeMods.iFadingStep = 0;
                        StopSong(false);
                    }
                }
                // The listener follows the local player's entity outside cutscenes, and otherwise
                // the camera viewport, scaled by the same PositionMultiplier as the emitters.
                // Example: a player at (100, 200) puts the listener at (100, 354, 0).
                DebugKing.dssExtraErrorInfo["supdate"] = "p4";
                //for audio positioning
                if (!Program.game.xCutsceneMaster.bInCutscene && Program.game.xLocalPlayer != null && Program.game.xLocalPlayer.xEntity != null)
                    xAudioListener.Position = new Vector3(Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.X, Program.game.xLocalPlayer.xEntity.xTransform.v2Pos.Y, 0) * PositionMultiplier;
                else if (xCamera != null)
                    xAudioListener.Position = new Vector3(xCamera.v2ViewPort.X, xCamera.v2ViewPort.Y, 0) * PositionMultiplier;

                //update all cue wrappers
                for (int i = 0; i < lxCueWrappers.Count; i++)
                {
                    // Null entries are removed and the index is stepped back so the element
                    // shifted into this slot is not skipped.
                    if (lxCueWrappers[i] == null)
                    {
                        lxCueWrappers.RemoveAt(i--);
                    }
                    else
                    {
                        lxCueWrappers[i].Update();

                        //remove after 60 stopped frames -- this is to allow time for the "played this frame" check to reset
                        if (lxCueWrappers[i].iStoppedFrames > 60)
                        {
                            // A wrapper stopped for more than 60 frames is dropped from the level
                            // list, from both voice maps, and from the tick list. The
                            // ContainsValue check matters because a replaced voice cue is no
                            // longer in lxVoiceEntities.
                            lxCuesInLevel.Remove(lxCueWrappers[i]);
                            if (lxVoiceEntities.ContainsValue(lxCueWrappers[i]))
                                lxVoiceEntities.Remove(dxxReverseVoiceEntities[lxCueWrappers[i]]);
                            dxxReverseVoiceEntities.Remove(lxCueWrappers[i]);
                            lxCueWrappers.RemoveAt(i--);
                        }
                    }
                }

                //remove entities that have left the level from lxVoiceEntities
                List<IEntity> lxToClear = new List<IEntity>();
                // Entities are gathered in a separate list because the dictionary cannot be
                // changed while it is being enumerated.
                foreach (KeyValuePair<IEntity, CueWrapper> v in lxVoiceEntities)
                {
                    if (v.Key.bToBeDestroyed)
                    {
                        // The voice of an entity marked for destruction is cut off at once and
                        // removed from every list before the entity leaves.
                        v.Value.xCue.Stop(AudioStopOptions.Immediate);
                        lxCuesInLevel.Remove(v.Value);
                        lxCueWrappers.Remove(v.Value);
                        dxxReverseVoiceEntities.Remove(v.Value);
                        lxToClear.Add(v.Key);
                    }
                }
                while (lxToClear.Count > 0)
                {
                    lxVoiceEntities.Remove(lxToClear[0]);
                    lxToClear.RemoveAt(0);
                }

                //settings changing (in case scene changes that set them haven't been called for a while)

                if (fPreviousMusicVolume != xMusicVolumeMods.fCurrentInGameMusicVolumeMod * 1.25f)
                {
                    // The Music category gets the in-game mod times 1.25; example: a mod of 0.8
                    // sends 1.0.
                    audioEngine.GetCategory("Music").SetVolume(xMusicVolumeMods.fCurrentInGameMusicVolumeMod * 1.25f);
                    fPreviousMusicVolume = xMusicVolumeMods.fCurrentInGameMusicVolumeMod * 1.25f;
                }


                //do MixTrack crossfading things..

                if (iMixTrackFadeDirection == 1)
                {
                    // Moves by 1/60 per Update, so a full crossfade between the two mix tracks
                    // takes 60 frames.
                    fMixTrackCrossfade += (1f / 60);
                    if (fMixTrackCrossfade >= 1)
                    {
                        fMixTrackCrossfade = 1;
                        iMixTrackFadeDirection = 0;
                    }
                }
                else if (iMixTrackFadeDirection == -1)
                {
                    fMixTrackCrossfade -= (1f / 60);
                    if (fMixTrackCrossfade <= 0)
                    {
                        fMixTrackCrossfade = 0;
                        iMixTrackFadeDirection = 0;
                    }
                }

                if (bMixSongPlaying)
                {
                    // Splits the music volume between the two mix categories; example: mod 0.8
                    // gives 1.0, and a crossfade of 0.25 gives track 1 0.75 and track 2 0.25.
                    float fMixVolume = xMusicVolumeMods.fCurrentInGameMusicVolumeMod * 1.25f;

                    float fMixTrack1Mod = fMixVolume * (1 - fMixTrackCrossfade);
                    float fMixTrack2Mod = fMixVolume * fMixTrackCrossfade;

                    audioEngine.GetCategory("MixSong1").SetVolume(fMixTrack1Mod);
                    audioEngine.GetCategory("MixSong2").SetVolume(fMixTrack2Mod);
                }

                // The effects volume is the option value squared times 5 and is set every frame;
                // example: 0.5 gives 1.25.
                audioEngine.GetCategory("SoundEffects").SetVolume(Program.GetTheGame().xOptions.fSoundVolume * Program.GetTheGame().xOptions.fSoundVolume * 5); //scale them the same way the music volume is done.

                // The engine update comes last, so this frame's volume and 3D changes are applied
                // together.
                audioEngine.Update();
            }
            catch (Exception e)
            {
                // The debug flag is toggled before and after logging, so it ends in the state it
                // began. The error is written only once the game's initial load has finished.
                CAS.ToggleDebugFlag("silentsend");
                if (Program.game.InitLoadComplete)
                    Program.GetTheGame().OutputError("ErrorLog.txt", e);
                // Goes deaf and schedules a reactivation 10 inactive Updates later, unless ten
                // restarts have already happened.
                bSystemActive = false;

                CAS.ToggleDebugFlag("silentsend");

                if (iRestartedXTimes < 10)
                    iRestartIn = 5 * 2;
            }

            // Runs on both the normal and the exception path, so the per-update debug keys never
            // outlive the call.
            DebugKing.dssExtraErrorInfo.Remove("songisnull");
            DebugKing.dssExtraErrorInfo.Remove("scrashed");
            DebugKing.dssExtraErrorInfo.Remove("supdate");
            DebugKing.dssExtraErrorInfo.Remove("ssong");
            DebugKing.dssExtraErrorInfo.Remove("volmods1");
            DebugKing.dssExtraErrorInfo.Remove("volmods2");
            DebugKing.dssExtraErrorInfo.Remove("volmods3");
        }

        /// <summary>
        /// Fire-and-forget: the cue goes straight to the effect sound bank with no wrapper, so this
        /// class can never pause or stop it.
        /// </summary>
        public void PlayInterfaceCue(string sCueName)
        {
            if (!bSystemActive)
                return;

            // A name already played this frame is always refused here, whatever AllowDuplicateCues
            // says.
            if (hsCuesPlayedThisFrame.Contains(sCueName))
                return;

            // Replays at 8 times speed or faster play no effects.
            if (CAS.PlayingReplay != null && CAS.PlayingReplay.fReplaySpeedMultiplier >= 8)
                return;

            hsCuesPlayedThisFrame.Add(sCueName);
            effectSoundBank.PlayCue(sCueName);
        }

        //necessary for when a cue needs to be tracked/paused
        public CueWrapper PlayTrackableInterfaceCue(string sCueName)
        {
            // Returns null when inactive, a duplicate, or during a fast replay; callers must
            // handle the null.
            if (!bSystemActive)
                return null;

            if (!AllowDuplicateCues && hsCuesPlayedThisFrame.Contains(sCueName))
                return null;

            if (CAS.PlayingReplay != null && CAS.PlayingReplay.fReplaySpeedMultiplier >= 8)
                return null;

            hsCuesPlayedThisFrame.Add(sCueName);
            // The wrapper goes into the tick list and the level list, so Update culls it after it
            // stops and UnloadLevelSounds stops it; pausing needs a separate RegisterAsPausable
            // call.
            CueWrapper xWrapper = new CueWrapper(effectSoundBank.GetCue(sCueName), sCueName);
            lxCueWrappers.Add(xWrapper);
            lxCuesInLevel.Add(xWrapper);
            xWrapper.Play();
            return xWrapper;
        }

        //Play positional cue! will have a wrapper class to assist with cleanup, so cues with a 3D position require their retrievals via this method!
        //NOTE that the speaker's Position variable is in pixels.. for simplification
        public CueWrapper PlayCue(string sCueName, Vector2 v2Position, float fHeightModifier)
        {
            // Positional cue at a fixed pixel point; fHeightModifier scales the emitter's Z offset
            // of -320 in each later Update.
            if (!bSystemActive)
                return null;

            if (!AllowDuplicateCues && hsCuesPlayedThisFrame.Contains(sCueName))
                return null;

            if (CAS.PlayingReplay != null && CAS.PlayingReplay.fReplaySpeedMultiplier >= 8)
                return null;

            // The name is marked as played only while a level is loaded, so during loading the
            // same cue can start several times in one frame.
            if (Program.game.xLevelMaster.bLevelLoaded)
                hsCuesPlayedThisFrame.Add(sCueName);

            // A fresh TransformComponent pins the emitter to v2Position. The constructor places it
            // with the unscaled -320 Z, because the height adjustment is assigned only afterward.
            PositionedAmbientCueWrapper xAmbient = new PositionedAmbientCueWrapper(effectSoundBank.GetCue(sCueName), sCueName, xAudioListener, new TransformComponent(v2Position));
            xAmbient.fHeightPositionAdjustment = fHeightModifier;
            lxCueWrappers.Add(xAmbient);
            lxCuesInLevel.Add(xAmbient);
            xAmbient.Play();
            return xAmbient;
        }
        /// <summary>
        /// Same as the overload above, with the height adjustment left at its default of 1.
        /// </summary>
        public CueWrapper PlayCue(string sCueName, Vector2 v2Position)
        {
            if (!bSystemActive)
                return null;

            if (!AllowDuplicateCues && hsCuesPlayedThisFrame.Contains(sCueName))
                return null;

            if (CAS.PlayingReplay != null && CAS.PlayingReplay.fReplaySpeedMultiplier >= 8)
                return null;

            if (Program.game.xLevelMaster.bLevelLoaded)
                hsCuesPlayedThisFrame.Add(sCueName);

            PositionedAmbientCueWrapper xAmbient = new PositionedAmbientCueWrapper(effectSoundBank.GetCue(sCueName), sCueName, xAudioListener, new TransformComponent(v2Position));

            lxCueWrappers.Add(xAmbient);
            lxCuesInLevel.Add(xAmbient);
            xAmbient.Play();
            return xAmbient;
        }
        /// <summary>
        /// Uses the caller's transform object, so the emitter follows it each Update while the cue
        /// plays.
        /// </summary>
        public CueWrapper PlayCue(string sCueName, TransformComponent xTransform)
        {
            if (!bSystemActive)
                return null;

            if (!AllowDuplicateCues && hsCuesPlayedThisFrame.Contains(sCueName))
                return null;

            if (CAS.PlayingReplay != null && CAS.PlayingReplay.fReplaySpeedMultiplier >= 8)
                return null;

            if (Program.game.xLevelMaster.bLevelLoaded)
                hsCuesPlayedThisFrame.Add(sCueName);

            CueWrapper xAmbient = new PositionedAmbientCueWrapper(effectSoundBank.GetCue(sCueName), sCueName, xAudioListener, xTransform);
            lxCueWrappers.Add(xAmbient);
            lxCuesInLevel.Add(xAmbient);
            xAmbient.Play();
            return xAmbient;
        }
        /// <summary>
        /// Entity-bound cue; with bIsVoice the entity keeps at most one voice cue, and a newer
        /// voice stops the older one.
        /// </summary>
        public CueWrapper PlayCue(string sCueName, IEntity xEntity, bool bIsVoice = false, bool bAlwaysReplaceCurrent = false)
        {
            if (!bSystemActive)
                return null;

            // An entity already speaking refuses a repeat of the same line unless
            // bAlwaysReplaceCurrent is set; other lines replace the current voice further down.
            if (bIsVoice && lxVoiceEntities.ContainsKey(xEntity))
            {
                // Without bAlwaysReplaceCurrent, a repeat of the line the entity is already
                // holding is refused, even after that line has ended but before Update culls it.
                if (!bAlwaysReplaceCurrent && lxVoiceEntities[xEntity].sName == sCueName)
                    return null;
            }
            if (!AllowDuplicateCues && hsCuesPlayedThisFrame.Contains(sCueName))
                return null;

            if (CAS.PlayingReplay != null && CAS.PlayingReplay.fReplaySpeedMultiplier >= 8)
                return null;

            // Unlike the other positional overloads, this one marks the name as played even while
            // no level is loaded.
            hsCuesPlayedThisFrame.Add(sCueName);

            try
            {
                // The emitter follows the entity's own transform, and xEntity is stored so
                // GetPosition and the pause and resume-by-entity methods can match the cue.
                CueWrapper xAmbient = new PositionedAmbientCueWrapper(effectSoundBank.GetCue(sCueName), sCueName, xAudioListener, xEntity.xTransform);
                xAmbient.xEntity = xEntity;
                lxCueWrappers.Add(xAmbient);
                lxCuesInLevel.Add(xAmbient);
                xAmbient.Play();
                if (bIsVoice)
                {
                    // The old voice is stopped only after the new one has started; both maps then
                    // point at the new wrapper.
                    if (lxVoiceEntities.ContainsKey(xEntity))
                        lxVoiceEntities[xEntity].Stop();

                    lxVoiceEntities[xEntity] = xAmbient;
                    dxxReverseVoiceEntities[xAmbient] = xEntity;
                }
                return xAmbient;
            }
            catch (Exception e)
            {
                // Same recovery as in Update: log, go deaf, and schedule a restart if fewer than
                // ten have happened.
                CAS.ToggleDebugFlag("silentsend");
                Program.GetTheGame().OutputError("ErrorLog.txt", e);
                bSystemActive = false;

                CAS.ToggleDebugFlag("silentsend");

                if (iRestartedXTimes < 10)
                    iRestartIn = 5 * 2;
            }
            return null;
        }

        //for cutscenes, etc.
        public void PauseCuesOfEntity(IEntity xEntity)
        {
            // Searches only lxCuesInLevel and matches entities by reference; it runs even while
            // the system is inactive.
            for (int i = 0; i < lxCuesInLevel.Count; i++)
            {
                if (lxCuesInLevel[i].xEntity == xEntity)
                {
                    if (lxCuesInLevel[i].xCue.IsPlaying)
                        lxCuesInLevel[i].xCue.Pause();
                }
            }
        }
        /// <summary>
        /// Resumes only cues that are paused, so cues that stopped in the meantime stay stopped.
        /// </summary>
        public void ResumeCuesOfEntity(IEntity xEntity)
        {
            for (int i = 0; i < lxCuesInLevel.Count; i++)
            {
                if (lxCuesInLevel[i].xEntity == xEntity)
                {
                    if (lxCuesInLevel[i].xCue.IsPaused)
                        lxCuesInLevel[i].xCue.Resume();
                }
            }
        }
        /// <summary>
        /// Touches only cues passed to RegisterAsPausable, so other cues and the music keep
        /// playing.
        /// </summary>
        public void PauseCues()
        {
            if (!bSystemActive)
                return;

            for (int i = 0; i < lxPauseableCues.Count; i++)
            {
                if (lxPauseableCues[i].xCue.IsPlaying)
                    lxPauseableCues[i].xCue.Pause();
            }
        }
        public void ResumeCues()
        {
            if (!bSystemActive)
                return;

            for (int i = 0; i < lxPauseableCues.Count; i++)
            {
                if (lxPauseableCues[i].xCue.IsPaused)
                    lxPauseableCues[i].xCue.Resume();
            }
        }
        /// <summary>
        /// Null wrappers, which the play methods return on refusal, are ignored.
        /// </summary>
        public void RegisterAsPausable(CueWrapper xCue)
        {
            if (!bSystemActive || xCue == null)
                return;

            lxPauseableCues.Add(xCue);
        }

        /// <summary>
        /// Returns a wrapper around a music cue that is neither tracked nor played, so the caller
        /// owns it. It does not switch wave banks, and it returns null if that song is already
        /// current.
        /// </summary>
        public CueWrapper ReadySongInCue(string sSongName)
        {
            if (!bSystemActive || xMusicVolumeMods.sCurrentSong == sSongName)
                return null;

            try
            {
                CueWrapper xCue = new CueWrapper(musicSoundBank.GetCue(sSongName), sSongName);
                return xCue;
            }
            catch (Exception e)
            {
                CAS.ToggleDebugFlag("silentsend");
                Program.GetTheGame().OutputError("ErrorLog.txt", e);
                bSystemActive = false;

                CAS.ToggleDebugFlag("silentsend");

                if (iRestartedXTimes < 10)
                    iRestartIn = 5 * 2;
            }
            return null;
        }
        /// <summary>
        /// Starts a song as the background cue, switching the music wave bank first when the song's
        /// region needs it. If the bank or cue is not ready, it arms RetrySong instead.
        /// </summary>
        public void PlaySong(string sSongName, bool bFadeIn)
        {
            // Asking for the song that is already current does nothing, which keeps per-frame
            // callers from restarting it.
            if (!bSystemActive || xMusicVolumeMods.sCurrentSong == sSongName)
                return;

            try
            {
                // if the current song is actively playing, stop it
                if (cueBackgroundMusic != null)
                    if (cueBackgroundMusic.IsPlaying)
                        cueBackgroundMusic.Stop(AudioStopOptions.Immediate);

                // A running mix is stopped, since a plain song and a mix never play together.
                if (bMixSongPlaying)
                    StopMixCues();

                // If this switch has to start loading a bank, musicWaveBank becomes null and the
                // start below is skipped in favour of a retry.
                ChangeSongRegionIfNecessary(sSongName);

                if (bFadeIn)
                {
                    // The fade-in starts from zero: the Music category is silenced at once, and
                    // step 3 lets MusicVolumeMods.Update raise the volume again frame by frame.
                    xMusicVolumeMods.fCurrentInGameMusicVolumeMod = 0;
                    xMusicVolumeMods.fGeneralFadeMod = 0; //bc of lerping later
                    audioEngine.GetCategory("Music").SetVolume(0);
                    xMusicVolumeMods.iFadingStep = 3;
                }
                else
                {
                    // Without a fade, the general fade mod jumps to 1, but the in-game mod still
                    // climbs toward GetTotal by fVolumeChangeSpeed per frame.
                    xMusicVolumeMods.iFadingStep = 0;
                    xMusicVolumeMods.fGeneralFadeMod = 1;
                }

                bool bSuccessfulLoad = false;
                // The cue is played only when both the bank and the fetched cue report prepared.
                if (musicWaveBank != null)//boss theme calls this every frame after boss death
                    if (musicWaveBank.IsPrepared)
                    {
                        cueBackgroundMusic = musicSoundBank.GetCue(sSongName);
                        if (cueBackgroundMusic.IsPrepared)
                        {
                            cueBackgroundMusic.Play();
                            bSuccessfulLoad = true;
                        }
                    }

                if (!bSuccessfulLoad)
                {
                    // Sets sCurrentSong and grants five retries that Update spends while no bank
                    // is loading.
                    xMusicVolumeMods.RetrySong(sSongName); //delays between retries
                }

                // The song becomes current even when it could not start, and the one-shot loop
                // settings move from "next" to "current" so they apply only to this song.
                xMusicVolumeMods.sCurrentSong = sSongName;
                bNoAutoLoopForCurrent = bNoAutoLoopForNext;
                sSongAfterCurrent = sSongAfterNext;
                bNoAutoLoopForNext = false;
                sSongAfterNext = "";
            }
            catch (Exception e)
            {
                CAS.ToggleDebugFlag("silentsend");
                Program.GetTheGame().OutputError("ErrorLog.txt", e);
                bSystemActive = false;

                CAS.ToggleDebugFlag("silentsend");

                if (iRestartedXTimes < 10)
                    iRestartIn = 5 * 2;
            }
        }
        /// <summary>
        /// Starts two music cues at once, whose volumes Update splits through the MixSong1 and
        /// MixSong2 categories according to fMixTrackCrossfade.
        /// </summary>
        public void PlayMixCues(string sSong1, string sSong2)
        {
            if (!bSystemActive)
                return;

            // Any earlier mix is stopped first, so only one pair ever runs.
            if (bMixSongPlaying)
                StopMixCues();

            bMixSongPlaying = true;
            sMixTrack1 = sSong1;
            sMixTrack2 = sSong2;

            // A playing background song is cut and its name cleared, so Update's restart check
            // leaves it alone.
            if (cueBackgroundMusic != null)
                if (cueBackgroundMusic.IsPlaying)
                {
                    cueBackgroundMusic.Stop(AudioStopOptions.Immediate);
                    xMusicVolumeMods.sCurrentSong = "";
                }

            // Each track runs the region switch separately before its cue is fetched, and there is
            // no try block here, so errors reach the caller.
            ChangeSongRegionIfNecessary(sSong1);
            cueMixTrack1 = musicSoundBank.GetCue(sSong1);
            ChangeSongRegionIfNecessary(sSong2);
            cueMixTrack2 = musicSoundBank.GetCue(sSong2);

            // The cues are played without a prepared check, unlike PlaySong.
            cueMixTrack1.Play();
            cueMixTrack2.Play();

            // Step 3 fades the music volume in from its current level.
            xMusicVolumeMods.iFadingStep = 3;
        }
        public void StopMixCues()
        {
            if (!bSystemActive)
                return;

            // Only acts while a mix is flagged as playing; track names are cleared so later queue
            // checks see no mix.
            if (bMixSongPlaying)
            {
                sMixTrack1 = "";
                sMixTrack2 = "";
                bMixSongPlaying = false;
                if (cueMixTrack1 != null)
                    if (cueMixTrack1.IsPlaying)
                        cueMixTrack1.Stop(AudioStopOptions.Immediate);
                if (cueMixTrack2 != null)
                    if (cueMixTrack2.IsPlaying)
                        cueMixTrack2.Stop(AudioStopOptions.Immediate);
            }
        }
        /// <summary>
        /// True when the given pair matches the running mix in either order; example: ("A","B")
        /// matches a mix started as ("B","A").
        /// </summary>
        public bool AreTheseMixCuesPlaying(string sSong1, string sSong2)
        {
            if (!bMixSongPlaying)
                return false;

            // The same order matches, such as ("A","B") against a mix started as ("A","B").
            if (sSong1 == sMixTrack1 && sSong2 == sMixTrack2)
                return true;
            if (sSong1 == sMixTrack2 && sSong2 == sMixTrack1)
                return true;

            return false;
        }

        /// <summary>
        /// Stops every level cue and empties all tracking lists and voice maps; music cues and
        /// untracked interface cues are not affected.
        /// </summary>
        public void UnloadLevelSounds()
        {
            //unload everything that was prepared through PlayInLevel..
            //killing it all, basically.  Only important if the level's one enormous sound and something gets cut off too early; but good to have
            lxVoiceEntities.Clear();
            // The maps are cleared before the cues are stopped, so no entity-to-voice link
            // survives the level.
            dxxReverseVoiceEntities.Clear();
            for (int i = 0; i < lxCuesInLevel.Count; i++)
                lxCuesInLevel[i].Stop();
            lxCuesInLevel.Clear();
            lxCueWrappers.Clear();

            // Pausable registrations are dropped too, so callers must register again in the next
            // level.
            lxPauseableCues.Clear();
        }

        /// <summary>
        /// Asks for a song change with a fade-out and fade-in when music is playing, and otherwise
        /// starts it at once with a fade-in.
        /// </summary>
        public void QueueSong(string sSongName)
        {
            // Ignored when that song is already current with nothing queued, or is itself the
            // queued song.
            if (!bSystemActive || (xMusicVolumeMods.sSongInWait == "" && xMusicVolumeMods.sCurrentSong == sSongName) || xMusicVolumeMods.sSongInWait == sSongName)
                return;

            if ((cueBackgroundMusic != null && cueBackgroundMusic.IsPlaying) || bMixSongPlaying)
            {
                // Step 1 at 0.01 per frame takes a full-volume song to silence in 100 Updates;
                // Update then starts the queued song at step 2.
                xMusicVolumeMods.bSongInWaitIsMixCue = false;
                xMusicVolumeMods.fVolumeChangeSpeed = .01f;
                xMusicVolumeMods.iFadingStep = 1;
                xMusicVolumeMods.sSongInWait = sSongName;
            }
            else
                PlaySong(sSongName, true);
        }
        /// <summary>
        /// Mix counterpart of QueueSong: fades the current music out, then starts both tracks
        /// together.
        /// </summary>
        public void QueueMixSong(string sSong1, string sSong2)
        {
            if (!bSystemActive)
                return;
            // Ignored when the same two tracks already play in any order.
            if (AreTheseMixCuesPlaying(sSong1, sSong2)) //same songs incoming
                return;
            // Also ignored when nothing is queued and either requested song is already mix track
            // 1, or when sSong1 is one of the waiting mix tracks.
            if ((xMusicVolumeMods.sMixCue1InWait == "" && (sMixTrack1 == sSong1 || sMixTrack1 == sSong2)) || xMusicVolumeMods.sMixCue1InWait == sSong1 || xMusicVolumeMods.sMixCue2InWait == sSong1)
                return;

            // With music playing, the pair waits in MusicVolumeMods and bSongInWaitIsMixCue tells
            // Update to call PlayMixCues at step 2.
            if ((cueBackgroundMusic != null && cueBackgroundMusic.IsPlaying) || bMixSongPlaying)
            {
                xMusicVolumeMods.bSongInWaitIsMixCue = true;
                xMusicVolumeMods.fVolumeChangeSpeed = .01f;
                xMusicVolumeMods.iFadingStep = 1;
                xMusicVolumeMods.sMixCue1InWait = sSong1;
                xMusicVolumeMods.sMixCue2InWait = sSong2;
            }
            else
                PlayMixCues(sSong1, sSong2);
        }
        /// <summary>
        /// Zero or less stops at once; a positive value is the fade length in frames.
        /// </summary>
        public void StopSong(int iCustomFadeoutTime) //zero iCustomFadeoutTime is instant stop
        {
            if (!bSystemActive)
                return;

            // Clearing the name first keeps Update from restarting the song after it ends.
            xMusicVolumeMods.sCurrentSong = "";

            if (bMixSongPlaying || (cueBackgroundMusic != null && cueBackgroundMusic.IsPlaying))
            {
                if (iCustomFadeoutTime > 0) //fade out!!!
                {
                    xMusicVolumeMods.iFadingStep = 1;
                    xMusicVolumeMods.sSongInWait = "";
                    // The fade speed is the reciprocal of the time; example: 100 gives 0.01 per
                    // frame, so a full-volume song fades out in 100 Updates. The cleared
                    // sSongInWait makes Update stop the music at step 2, unless a mix is still
                    // waiting.
                    xMusicVolumeMods.fVolumeChangeSpeed = 1 / (float)iCustomFadeoutTime;
                }
                else
                {
                    // An immediate stop cuts the mix if one runs and otherwise the background cue.
                    if (bMixSongPlaying)
                        StopMixCues();
                    else
                        cueBackgroundMusic.Stop(AudioStopOptions.Immediate);
                }
            }
        }

        /// <summary>The next song started plays once instead of starting over when it ends.</summary>
        public void DisableAutoLoopForNext()
        {
            bNoAutoLoopForNext = true;
        }

        /// <summary>When the next song started ends without looping, this song follows it.</summary>
        public void PlayThisSongAfterNext(string sSongName)
        {
            sSongAfterNext = sSongName;
        }

        /// <summary>
        /// Pauses the background cue and both mix tracks; it has no inactive check.
        /// </summary>
        public void PauseMusic()
        {
            if (cueBackgroundMusic != null && cueBackgroundMusic.IsPlaying)
                cueBackgroundMusic.Pause();
            if (bMixSongPlaying)
            {
                cueMixTrack1.Pause();
                cueMixTrack2.Pause();
            }
        }

        /// <summary>
        /// Resumes only a paused background cue, but the mix tracks unconditionally whenever a mix
        /// is flagged.
        /// </summary>
        public void ResumeMusic()
        {
            if (cueBackgroundMusic != null && cueBackgroundMusic.IsPaused)
                cueBackgroundMusic.Resume();
            if (bMixSongPlaying)
            {
                cueMixTrack1.Resume();
                cueMixTrack2.Resume();
            }
        }

        /// <summary>
        /// The song plays to its end; with no name left, Update does not start it again.
        /// </summary>
        public void StopAfterCurrentPlaythrough()
        {
            if (!bSystemActive)
                return;

            xMusicVolumeMods.sCurrentSong = "";
        }
        /// <summary>
        /// Fades out over the default of 100 frames.
        /// </summary>
        public void StopSong()
        {
            StopSong(100);
        }

        /// <summary>Stops every cue that is being tracked, at once; the music is left alone.</summary>
        public void StopAllSounds()
        {
            // Stops only wrappers that are playing; the wrappers stay in the list until Update
            // culls them after 60 stopped frames.
            foreach (CueWrapper xCue in lxCueWrappers)
                xCue.Stop();
        }

        /// <summary>
        /// True fades over 100 frames, and false stops at once.
        /// </summary>
        public void StopSong(bool bFadeOut)
        {

            if (bFadeOut)
                StopSong(100);//default to 100
            else
                StopSong(0);
        }
        /// <summary>
        /// Target factor 1 restores full outdoor music volume.
        /// </summary>
        public void AdjustMusicForOutdoors()
        {
            if (!bSystemActive)
                return;

            AdjustMusicToSpecificVolumeMod(1);
        }
        /// <summary>
        /// A factor of 0.7 is squared in GetTotal, so indoors the music sits at 0.49 of its outdoor
        /// volume.
        /// </summary>
        public void AdjustMusicForIndoors()
        {
            if (!bSystemActive)
                return;

            AdjustMusicToSpecificVolumeMod(.7f);
        }
        /// <summary>
        /// Sets the location factor and the shared step size; the in-game mod then moves toward the
        /// new total by fChangeSpeed per frame, and the same speed also governs the next fades.
        /// </summary>
        public void AdjustMusicToSpecificVolumeMod(float fTarget, float fChangeSpeed = .005f)
        {
            if (!bSystemActive)
                return;

            xMusicVolumeMods.fIndoorsOutdorsFadeMod = fTarget;
            xMusicVolumeMods.fVolumeChangeSpeed = fChangeSpeed;
        }
        /// <summary>
        /// Starts loading the western region bank and uses it at once as the music bank.
        /// </summary>
        public void DebugTestShide(string sWaveBank)
        {
            sCurrentMusicWaveBank = "WesternRegionMusic";
            loadedMusicWaveBank = new WaveBank(audioEngine, Content.RootDirectory + "/Sound/WesternRegionMusic.xwb");
            musicWaveBank = loadedMusicWaveBank;
        }

        /// <summary>
        /// The city bank counts as a neighbour of every region, and no other pair does.
        /// </summary>
        public bool NeighboringSoundBank(string sRegionA, string sRegionB)
        {
            //...the city wavebank is everywhere
            if (sRegionA == "CityRegionMusic" || sRegionB == "CityRegionMusic")
                return true;

            return false;
        }

        /// <summary>
        /// After a region switch, disposes every standby bank that is not a neighbour of the
        /// current region. Example: current PillarMountainMusic, with standbys CityRegionMusic and
        /// EasternRegionMusic, leaves only the city bank.
        /// </summary>
        private void CheckStandbyBanks(string sNewRegion)
        {
            // Names are gathered first because disposing removes keys from the dictionary being
            // enumerated.
            List<string> lsStandbysToCull = new List<string>();
            foreach (string s in dsxStandbyWaveBanks.Keys)
            {
                if (!NeighboringSoundBank(sCurrentMusicWaveBank, s))
                    lsStandbysToCull.Add(s);
            }
            for (int i = 0; i < lsStandbysToCull.Count; i++)
                UnloadStandbyBank(lsStandbysToCull[i]);
        }

        /// <summary>
        /// Keeping the universal bank out of the dictionary means CheckStandbyBanks and
        /// UnloadStandbyBank can never dispose it.
        /// </summary>
        public void SetStandbyBank(string key, WaveBank bank)
        {
            if (bank == universalMusicWaveBank) //don't reference the universal one
                return;
            dsxStandbyWaveBanks[key] = bank;
        }

        /// <summary>
        /// Preloads a region bank from Sound/&lt;name&gt;.xwb so a later switch to that region can
        /// take it from standby without loading.
        /// </summary>
        public void LoadStandbyBank(string sStandbyBank)
        {
            if (!bSystemActive || dsxStandbyWaveBanks.ContainsKey(sStandbyBank))
                return;

            SetStandbyBank(sStandbyBank, new WaveBank(audioEngine, Content.RootDirectory + "/Sound/" + sStandbyBank + ".xwb"));
        }
        /// <summary>
        /// Disposes and removes the bank; an unknown name is a no-op.
        /// </summary>
        public void UnloadStandbyBank(string sStandbyBank)
        {
            if (dsxStandbyWaveBanks.ContainsKey(sStandbyBank))
                dsxStandbyWaveBanks[sStandbyBank].Dispose();
            dsxStandbyWaveBanks.Remove(sStandbyBank);
        }

        //to call when queueing or playing; in a more public accessor use a real return
        public void ChangeSongRegionIfNecessary(string sSongName)
        {
            // For a song missing from the map, the name and map size are recorded in the debug
            // info before the lookup below.
            if (!dssSongRegionMap.ContainsKey(sSongName))
            {
                DebugKing.dssExtraErrorInfo["SongRegM"] = sSongName;
                DebugKing.dssExtraErrorInfo["SongRegB"] = dssSongRegionMap.ContainsKey(sSongName) + "";
                DebugKing.dssExtraErrorInfo["SongRegC"] = dssSongRegionMap.Count + "";
            }
            // A universal song parks the current region bank in standby under
            // sCurrentMusicWaveBank, which is left unchanged so a return to that region can
            // restore it. Example: after Startington, BossBattle01 parks the PillarMountainMusic
            // bank; a later PillarMountains takes the same-region branch below and pulls it back.
            if (dssSongRegionMap[sSongName] == "UniversalMusic")
            {
                // With no music bank yet, nothing is parked.
                if (musicWaveBank != null) //fist time; nothing to save anyway
                    SetStandbyBank(sCurrentMusicWaveBank, musicWaveBank);
                musicWaveBank = universalMusicWaveBank;
            }
            else
            {
                //not the right region songs
                //acquire whatever wavebank it has
                if (sCurrentMusicWaveBank != dssSongRegionMap[sSongName])
                {
                    //save our current!
                    if (musicWaveBank != null && !musicWaveBank.IsDisposed)
                        SetStandbyBank(sCurrentMusicWaveBank, musicWaveBank);
                    // A song from another region parks the current bank, then takes the new
                    // region's bank from standby if it is there, or starts loading it with
                    // musicWaveBank left null until Update sees it prepared.
                    sCurrentMusicWaveBank = dssSongRegionMap[sSongName];
                    //reference the standby bank for the new song
                    if (dsxStandbyWaveBanks.ContainsKey(sCurrentMusicWaveBank))
                    {
                        // The bank leaves the standby dictionary once it is the active bank again,
                        // so culling cannot dispose it while it is in use.
                        musicWaveBank = dsxStandbyWaveBanks[sCurrentMusicWaveBank];
                        dsxStandbyWaveBanks.Remove(sCurrentMusicWaveBank); //it's been assigned back to musicWaveBank..
                    }
                    else //load new bank normally
                    {
                        loadedMusicWaveBank = new WaveBank(audioEngine, Content.RootDirectory + "/Sound/" + sCurrentMusicWaveBank + ".xwb");
                        musicWaveBank = null;
                    }
                    // Pending retries are dropped and the song is put in sSongInWait while its
                    // bank changes.
                    xMusicVolumeMods.iMusicCueRetries = 0; //stop a re-attempt if currently waiting for a load..that's a different song's bank..?
                    xMusicVolumeMods.sSongInWait = sSongName;
                    // Disposes the standby banks that do not neighbour the new region.
                    CheckStandbyBanks(sCurrentMusicWaveBank);
                }
                else if (musicWaveBank == universalMusicWaveBank)
                {
                    // Same region as before, but universal music was playing: the region bank
                    // comes back from standby, or is reloaded if culling disposed it.
                    if (dsxStandbyWaveBanks.ContainsKey(sCurrentMusicWaveBank))
                    {
                        musicWaveBank = dsxStandbyWaveBanks[sCurrentMusicWaveBank];
                        dsxStandbyWaveBanks.Remove(sCurrentMusicWaveBank);
                    }
                    else
                    {
                        loadedMusicWaveBank = new WaveBank(audioEngine, Content.RootDirectory + "/Sound/" + sCurrentMusicWaveBank + ".xwb");
                        musicWaveBank = null;
                        xMusicVolumeMods.iMusicCueRetries = 0;
                        xMusicVolumeMods.sSongInWait = sSongName;
                    }
                }
            }
        }

        /// <summary>
        /// Music fade and volume state; SoundSystem.Update calls its Update once per frame and
        /// reads fCurrentInGameMusicVolumeMod for the Music and mix categories.
        /// </summary>
        public class MusicVolumeMods
        {
            /// <summary>
            /// sCurrentSong is the song that should be heard; the "InWait" names are what step 2 of
            /// a fade starts, and an empty string means none.
            /// </summary>
            public string sCurrentSong = "", sSongInWait = "", sMixCue1InWait = "", sMixCue2InWait = "";
            /// <summary>
            /// fGeneralFadeMod carries fades, fIndoorsOutdorsFadeMod the indoor or outdoor level,
            /// and fCurrentInGameMusicVolumeMod chases their combined total by fVolumeChangeSpeed
            /// per frame.
            /// </summary>
            public float fCurrentInGameMusicVolumeMod = 1, fGeneralFadeMod = 1, fIndoorsOutdorsFadeMod = 1, fVolumeChangeSpeed = .01f;
            public bool bSongInWaitIsMixCue;
            /// <summary>
            /// Retry frames left for a song that could not start; SoundSystem.Update spends one per
            /// frame.
            /// </summary>
            public int iMusicCueRetries;
            public int iFadingStep; //0 is none; 1 is fading out; 2 is cutoff; 3 is fadein

            /// <summary>
            /// Makes the song current and grants five retries.
            /// </summary>
            public void RetrySong(string sName)
            {
                sCurrentSong = sName;
                iMusicCueRetries = 5;
            }
            /// <summary>
            /// Squares each factor and multiplies them. Example: fade 1, indoors 0.7, and music
            /// option 0.8 give 1 × 0.49 × 0.64 = 0.3136.
            /// </summary>
            public float GetTotal()
            {
                return fGeneralFadeMod * fGeneralFadeMod * fIndoorsOutdorsFadeMod * fIndoorsOutdorsFadeMod * (Program.GetTheGame().xOptions.fMusicVolume * Program.GetTheGame().xOptions.fMusicVolume); //sqaure for more natural feeling
            }

            public void Update()
            {
                // Step 1 lowers the fade mod until it reaches 0, then becomes step 2. Step 3
                // raises it to 1, then becomes step 0. Steps 0 and 2 leave it alone.
                if (iFadingStep == 1)
                {
                    fGeneralFadeMod -= fVolumeChangeSpeed;
                    if (fGeneralFadeMod <= 0)
                    {
                        fGeneralFadeMod = 0;
                        iFadingStep = 2;
                    }
                }
                else if (iFadingStep == 3)
                {
                    fGeneralFadeMod += fVolumeChangeSpeed;
                    if (fGeneralFadeMod >= 1)
                    {
                        fGeneralFadeMod = 1;
                        iFadingStep = 0;
                    }
                }

                // Moves the in-game mod toward GetTotal by at most fVolumeChangeSpeed and snaps to
                // it when it would overshoot. Example: 0.30 toward 0.3136 at 0.01 gives 0.31, then
                // 0.3136.
                if (fCurrentInGameMusicVolumeMod != GetTotal())
                {
                    if (fCurrentInGameMusicVolumeMod < GetTotal())
                    {
                        fCurrentInGameMusicVolumeMod += fVolumeChangeSpeed;
                        if (fCurrentInGameMusicVolumeMod >= GetTotal())
                            fCurrentInGameMusicVolumeMod = GetTotal();
                    }
                    else if (fCurrentInGameMusicVolumeMod > GetTotal())
                    {
                        fCurrentInGameMusicVolumeMod -= fVolumeChangeSpeed;
                        if (fCurrentInGameMusicVolumeMod <= GetTotal())
                            fCurrentInGameMusicVolumeMod = GetTotal();
                    }
                }

            }
        }

        //contains a cue and some of the other relevant info about it, for removal, ease of use via properties, etc
        public class CueWrapper
        {
            /// <summary>
            /// Null is allowed; IsPlaying and Stop check for it, but Play and Update do not.
            /// </summary>
            public Cue xCue;
            public string sName;
            public IEntity xEntity;
            public int iStoppedFrames; //increments while it's stopped; after 60 frames the soundsystem removes it
            /// <summary>
            /// False when no cue is held.
            /// </summary>
            public bool IsPlaying { get { return xCue != null && xCue.IsPlaying; } }

            public CueWrapper(Cue p_xCue, string sName)
            {
                xCue = p_xCue;
                this.sName = sName;
            }
            /// <summary>
            /// An unprepared cue is not played and gets no later attempt from this class.
            /// </summary>
            public virtual void Play()
            {
                if (xCue.IsPrepared)
                    xCue.Play();
            }
            /// <summary>
            /// Counts every frame spent stopping or stopped; SoundSystem.Update culls the wrapper
            /// once the count passes 60.
            /// </summary>
            public virtual void Update()
            {
                if (xCue.IsStopping || xCue.IsStopped)
                    iStoppedFrames++;
            }
            /// <summary>
            /// Only a playing cue is stopped, so a paused cue stays paused.
            /// </summary>
            public void Stop()
            {
                if (xCue != null && xCue.IsPlaying)
                    xCue.Stop(AudioStopOptions.Immediate);
            }
            /// <summary>
            /// Prefers the bound entity's position, then the positioned wrapper's transform, and
            /// otherwise gives the origin.
            /// </summary>
            public Vector2 GetPosition()
            {
                if (xEntity != null)
                    return xEntity.xTransform.v2Pos;
                if (this is PositionedAmbientCueWrapper)
                    return (this as PositionedAmbientCueWrapper).xSoundTransform.v2Pos;
                return Vector2.Zero;
            }
        }

        //wraps a cue that requires positioning
        private class PositionedAmbientCueWrapper : CueWrapper
        {
            /// <summary>
            /// The listener is shared with SoundSystem and moved there each frame.
            /// </summary>
            public AudioListener xListener;
            public TransformComponent xSoundTransform;
            /// <summary>
            /// Each cue has its own emitter, repositioned only by this wrapper.
            /// </summary>
            private AudioEmitter xEmit;
            /// <summary>
            /// Scales the -320 Z offset in Update; example: 0.5 gives Z -160 before
            /// PositionMultiplier.
            /// </summary>
            public float fHeightPositionAdjustment = 1;

            /// <summary>
            /// Positions the emitter and applies 3D before the cue is played, so the first frame is
            /// already placed.
            /// </summary>
            public PositionedAmbientCueWrapper(Cue p_xCue, string sName, AudioListener p_xListener, TransformComponent p_xTransform)
                : base(p_xCue, sName)
            {
                xListener = p_xListener;
                xSoundTransform = p_xTransform;
                xEmit = new AudioEmitter();
                // A NaN X coordinate puts the emitter at the origin instead of passing NaN to the
                // engine. Y is scaled by 1.77 through PositionMultiplier, the same as the
                // listener.
                if (!float.IsNaN(xSoundTransform.v2Pos.X))
                    xEmit.Position = new Vector3(xSoundTransform.v2Pos.X, xSoundTransform.v2Pos.Y, -320) * PositionMultiplier;// 320 seems a good Z to simulate "normal" sound pressure..
                else
                    xEmit.Position = Vector3.Zero;

                xCue.Apply3D(xListener, xEmit);
            }

            public override void Update()
            {
                base.Update();

                // The position is refreshed only while the cue plays; paused or stopped cues keep
                // their last emitter position.
                if (!xCue.IsPlaying)
                    return;

                if (!float.IsNaN(xSoundTransform.v2Pos.X))
                    xEmit.Position = new Vector3(xSoundTransform.v2Pos.X, xSoundTransform.v2Pos.Y, -320 * fHeightPositionAdjustment) * PositionMultiplier;// 320 seems a good Z to simulate "normal" sound pressure..
                else
                    xEmit.Position = Vector3.Zero;
                xCue.Apply3D(xListener, xEmit);
            }
        }

        /// <summary>
        /// Stored as a ushort; SendableSoundToString turns each value into the effect cue name to
        /// play.
        /// </summary>
        public enum SendableSound : ushort //see the ToString function for a string of the sound..
        {
            Hit_Slash = 0,
            Hit_TwoHandSmash = 1,
            Puzzle_Solved = 2,
        }
        /// <summary>
        /// Two entries map to cue names that differ from their enum names.
        /// </summary>
        public string SendableSoundToString(SendableSound en)
        {
            switch (en)
            {
                case SendableSound.Hit_Slash:
                    return "Hit_Slash";
                case SendableSound.Hit_TwoHandSmash:
                    return "Smash_Hit";
                case SendableSound.Puzzle_Solved:
                    return "puzzle_solved_fanfare";
                // Any value outside the three known ones falls back to the Hit_Slash cue.
                default:
                    return "Hit_Slash";
            }
        }


    }
}
