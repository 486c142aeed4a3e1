/*
 * Records a run's input and game events as a list of timed entries, plays them back frame by
 * frame, and saves or loads them with run metadata in a versioned binary format. While recording,
 * RecordInput and the Record* event methods fill xCurrentFrameRecording, and ForceRecord commits
 * it with the number of frames since the previous entry. Write stores a header and then a
 * Deflate-compressed block of entries, and the BinaryReader constructor parses the same layout.
 * During playback, UpdatePlayback plays each entry once its frame gap has passed: input bits go
 * through SimulateInput and event payloads through PlaybackArbitrary. Both directions use
 * iWaitCounter as the frames-since-last-entry counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Bagmen;
using System.IO;
using Quests;

namespace SoG
{
    /// <summary>
    /// An instance holds either a recording in progress or a loaded replay. The parameterless
    /// constructor starts a recording from the live player, and the BinaryReader constructor loads
    /// one from a stream.
    /// </summary>
    public class Replay
    {
        /// <summary>
        /// Write stores this first. The reading constructor compares the stored number with 2, 3,
        /// 6, 7 and 8 to decide which optional fields are present, so a new field needs a higher
        /// number here and a matching gated read.
        /// </summary>
        public const int iReplaySaveVersion = 8;
        /// <summary>
        /// sFileNameIfAny is saved in the header; sFullPathIfAny is not part of the saved data.
        /// </summary>
        public string sFileNameIfAny = "";
        public string sFullPathIfAny = "";
        public string sCharacterName = "";

        /// <summary>
        /// Holds the run setup and end-of-run summary, which Write stores ahead of the input
        /// entries.
        /// </summary>
        public ArcadeRunData xArcadeRunData = new ArcadeRunData();
        /// <summary>
        /// Entries are ordered, and each iTimeSinceLastChange is the frame gap from the previous
        /// entry, so entries only make sense played in sequence.
        /// </summary>
        public List<InputChange> lxRecording = new List<InputChange>();
        /// <summary>
        /// Stays the wooden sword when the player has no buffer weapon at construction.
        /// </summary>
        public ItemCodex.ItemTypes enStartingWeapon = ItemCodex.ItemTypes._OneHanded_WoodenSword;

        /// <summary>
        /// True when only the header was loaded; lxRecording is then empty.
        /// </summary>
        public bool bShellVersion;
        /// <summary>
        /// Taken from the header for files of save version 7 and later, and updated by type 28
        /// events during playback.
        /// </summary>
        public LocalInputHelper.ControlMode enCurrentControlmode;
        /// <summary>
        /// Index of the next entry to play; reaching lxRecording.Count ends playback.
        /// </summary>
        public int iPlayBackStep;
        /// <summary>
        /// Frames since the last committed or played entry. UpdateRecording and UpdatePlayback
        /// raise it, and ForceRecord and each played entry reset it to 0.
        /// </summary>
        public int iWaitCounter;
        /// <summary>
        /// Reset to 1 when the end-of-replay or desync menu opens.
        /// </summary>
        public float fReplaySpeedMultiplier = 1.0f;
        public bool bCheatReplay = false;
        /// <summary>
        /// Static, so it holds the save version of the most recently loaded replay, shared by all
        /// instances.
        /// </summary>
        public static int LoadedVersion;

        /// <summary>
        /// Set from type 18 payloads during playback.
        /// </summary>
        public int iNextPetCatchTime;
        public bool bNextPetCatchSuccess;

        /// <summary>
        /// Entry being built for the current frame; ForceRecord replaces it with a new object after
        /// committing it.
        /// </summary>
        public InputChange xCurrentFrameRecording = new InputChange();

        public string sGameVersion;
        public bool bDebugReplay;

        /// <summary>
        /// Counts frames over the whole recording or playback without resetting; type 10 events
        /// store it cast to 16 bits.
        /// </summary>
        public int iGlobalCounter;
        public InputChange xHandleRequired = new InputChange();
        /// <summary>
        /// SimulateInput appends entries whose B byte carries a spell or item press or release, so
        /// their payload stays reachable.
        /// </summary>
        public List<InputChange> lxSavedSpellItemHandles = new List<InputChange>();
        /// <summary>
        /// Stored next to iGlobalCounter by type 10 events.
        /// </summary>
        public int iTotalRandomCalls;
        /// <summary>
        /// Written in the header; files older than save version 2 leave it at 0.
        /// </summary>
        public ulong iSteamUGCHandle;
        /// <summary>
        /// Set once the last entry has played.
        /// </summary>
        public bool bIsExiting;
        public bool bErrorAtSave;

        public bool bQuitReplayAtFirstChance; // Hacky replay end cheat. Does not exit gracefully but meh.

        /// <summary>
        /// Reads live game state (version string, debug flag, local player's equipment), so
        /// CAS.LocalPlayer must exist when this runs.
        /// </summary>
        public Replay()
        {
            sGameVersion = Program.game.sVersionNumberOnly;
            // The replaydebug flag marks the replay as debug, and that mark is saved in the
            // header.
            if (CAS.IsDebugFlagSet_Release("replaydebug"))
            {
                bDebugReplay = true;
            }

            Equipment xSC = CAS.LocalPlayer.xEquipment;
            if (xSC.xBufferWeapon != null)
            {
                enStartingWeapon = xSC.xBufferWeapon.enItemType;
            }
        }

        /// <summary>
        /// Each call plays every entry whose frame gap has elapsed, then advances the counters.
        /// Once the list is exhausted, it opens the game-over replay menu instead.
        /// </summary>
        public void UpdatePlayback(LocalInputHelper xHelper, bool bForceProgress = false)
        {
            // Checked first, so the replay exits before any further entry plays.
            if (bQuitReplayAtFirstChance)
            {
                Program.game._RogueLike_ExitReplay();
                return;
            }

            if (lxRecording.Count > iPlayBackStep)
            {
                // Example: entries with gaps 3, 0, 2 and the counter at 3. The first plays and
                // resets the counter to 0, the second (gap 0) plays in the same call, and the
                // third (gap 2) waits. The counter then becomes 1.
                while (lxRecording.Count > iPlayBackStep && lxRecording[iPlayBackStep].iTimeSinceLastChange <= iWaitCounter)
                {
                    SimulateInput(lxRecording[iPlayBackStep], xHelper);
                    iWaitCounter = 0;
                    
                    // Closes the entry's payload streams after it has played; this loop does not
                    // read it again.
                    lxRecording[iPlayBackStep].CloseStream();
                    iPlayBackStep++;

                    // Stops after the entry that took control away, so later entries do not fire
                    // while the player cannot act.
                    if (!Program.game._State_PlayerHasControl()) //Break whenever player is unable to control himself further
                    {
                        break;
                    }
                }

                // Counters only advance while the player has control, unless forced, so time
                // without control does not count toward the next entry's gap.
                if (Program.game._State_PlayerHasControl() || bForceProgress)
                {
                    iWaitCounter++;
                    iGlobalCounter++;
                }
            }
            else //It's over methinks...
            {
                // All entries have played.
                bIsExiting = true;
                // The null check makes the menu open once, instead of being added again on every
                // later call.
                if (Program.game.xStolenInput == null)
                {
                    fReplaySpeedMultiplier = 1f;
                    Watchers.ReplayMenuWatcher xR = new Watchers.ReplayMenuWatcher(false);
                    xR.bGameOverVersion = true;
                    Program.game._EntityMaster_AddWatcher(xR, true);
                    Program.game.xStolenInput = xR;
                }
            }
        }

        /// <summary>
        /// Commits the frame only if any input bit was gathered, so idle frames just lengthen the
        /// next entry's gap. ForceRecord resets the counter to 0 before the increment, so a frame
        /// with input leaves it at 1, the same as playback after it plays an entry.
        /// </summary>
        public void UpdateRecording()
        {
            if (xCurrentFrameRecording.byInputA != 0 || xCurrentFrameRecording.byInputB != 0 || xCurrentFrameRecording.byInputC != 0)
            {
                ForceRecord();
            }
            iWaitCounter++;
            iGlobalCounter++;
        }

        /// <summary>
        /// Applies one entry. Input bits become press and release calls on xHelper, B bits 2 to 5
        /// keep the entry in lxSavedSpellItemHandles, and C bit 5 runs its event payload. The
        /// indexes tested here are one below the positions RecordInput passes for the same key: Up
        /// pressed is 1 there and 0 here.
        /// </summary>
        public void SimulateInput(InputChange xChange, LocalInputHelper xHelper)
        {
            //Byte A - Directions
            if (Utility.GetBitFromByte(xChange.byInputA, 0)) xHelper.Up.Pressed();
            // An entry can carry both a press and a release bit for one key; the press is applied
            // first.
            if (Utility.GetBitFromByte(xChange.byInputA, 1)) xHelper.Up.Released();
            if (Utility.GetBitFromByte(xChange.byInputA, 2)) xHelper.Right.Pressed();
            if (Utility.GetBitFromByte(xChange.byInputA, 3)) xHelper.Right.Released();
            if (Utility.GetBitFromByte(xChange.byInputA, 4)) xHelper.Down.Pressed();
            if (Utility.GetBitFromByte(xChange.byInputA, 5)) xHelper.Down.Released();

            //Bytes B&C - Buttons
            if (Utility.GetBitFromByte(xChange.byInputB, 0)) xHelper.Left.Pressed();
            // Left sits in byte B because byte A holds only Up, Right and Down.
            if (Utility.GetBitFromByte(xChange.byInputB, 1)) xHelper.Left.Released();

            // Spell press, spell release, item press and item release. The entry itself is kept so
            // its payload (spell as UInt16, item as Int32) can still be read through it.
            if (Utility.GetBitFromByte(xChange.byInputB, 2)) { lxSavedSpellItemHandles.Add(xChange); }
            if (Utility.GetBitFromByte(xChange.byInputB, 3)) { lxSavedSpellItemHandles.Add(xChange); }
            if (Utility.GetBitFromByte(xChange.byInputB, 4)) { lxSavedSpellItemHandles.Add(xChange); }
            if (Utility.GetBitFromByte(xChange.byInputB, 5)) { lxSavedSpellItemHandles.Add(xChange); }

            if (Utility.GetBitFromByte(xChange.byInputC, 0)) xHelper.Attack.Pressed();
            if (Utility.GetBitFromByte(xChange.byInputC, 1)) xHelper.Attack.Released();
            if (Utility.GetBitFromByte(xChange.byInputC, 2)) xHelper.Shield.Pressed();
            if (Utility.GetBitFromByte(xChange.byInputC, 3)) xHelper.Shield.Released();
            if (Utility.GetBitFromByte(xChange.byInputC, 4)) xHelper.DoReset();
            // Every Record* event method sets this bit through position 6; PlaybackArbitrary
            // dispatches on the payload's type byte.
            if (Utility.GetBitFromByte(xChange.byInputC, 5)) PlaybackArbitrary(xChange);
            // RecordInput only sets these in keyboard control mode.
            if (Utility.GetBitFromByte(xChange.byInputC, 6))
            {
                xHelper.Action.Pressed();
                CAS.DebugChat("Yes! " + CAS.RandomInVisual.Next(100));
            }
            if (Utility.GetBitFromByte(xChange.byInputC, 7)) xHelper.Action.Released();
        }

        /// <summary>
        /// Layout: save version, debug flag, game version, cheat flag, run data, names, UGC handle,
        /// spawn cooldown, control mode and weapon, then an Int32 length and the deflated entry
        /// block. Any change must be mirrored, in the same order, in the reading constructor.
        /// </summary>
        public void Write(BinaryWriter bwTo)
        {
            // Comes first so a reader can branch on it before anything else.
            bwTo.Write(iReplaySaveVersion);

            bwTo.Write(bDebugReplay);
            bwTo.Write(sGameVersion);

            bwTo.Write(bCheatReplay);

            // Save arcade run data

            bwTo.Write(xArcadeRunData.iBaseSeed);

            // Exactly indexes 0 to 2 of each list are written. A list with fewer than three
            // entries throws here, and entries past the third are not saved.
            bwTo.Write((UInt16)xArcadeRunData.lenActivePerks[0]);
            bwTo.Write((UInt16)xArcadeRunData.lenActivePerks[1]);
            bwTo.Write((UInt16)xArcadeRunData.lenActivePerks[2]);

            bwTo.Write((UInt16)xArcadeRunData.lenCursesTreats[0]);
            bwTo.Write((UInt16)xArcadeRunData.lenCursesTreats[1]);
            bwTo.Write((UInt16)xArcadeRunData.lenCursesTreats[2]);

            // Quest ID as UInt16, bishop challenge as one byte.
            bwTo.Write((UInt16)xArcadeRunData.enActiveQuest);

            bwTo.Write((byte)xArcadeRunData.enBishopChallenge);

            // Potion item types take four bytes each, unlike the two-byte perk and curse IDs.
            bwTo.Write((int)xArcadeRunData.lenStartingPotions[0]);
            bwTo.Write((int)xArcadeRunData.lenStartingPotions[1]);
            bwTo.Write((int)xArcadeRunData.lenStartingPotions[2]);

            // Flag count as UInt16, followed by each flag as UInt16.
            bwTo.Write((UInt16)xArcadeRunData.henActiveFlags.Count);
            foreach (FlagCodex.FlagID enFlag in xArcadeRunData.henActiveFlags)
            {
                bwTo.Write((UInt16)enFlag);
            }
            bwTo.Write(xArcadeRunData.iMaxPets);
            bwTo.Write(xArcadeRunData.iPetsAtStart);

            bwTo.Write((UInt16)xArcadeRunData.lenCompletedQuests.Count);
            for (int i = 0; i < xArcadeRunData.lenCompletedQuests.Count; i++)
            {
                bwTo.Write((UInt16)xArcadeRunData.lenCompletedQuests[i]);
            }

            bwTo.Write((int)xArcadeRunData.enHair);
            bwTo.Write((int)xArcadeRunData.enStyleHat);
            bwTo.Write((int)xArcadeRunData.enStyleFacegear);
            // ClothingSet writes itself, and the ClothingSet(BinaryReader) constructor reads it at
            // the same point. It must not be null here, and its default is null.
            xArcadeRunData.xClothingSet.Write(bwTo);
            bwTo.Write((int)xArcadeRunData.enEndOfRecord_VisibleHat);
            bwTo.Write((int)xArcadeRunData.enEndOfRecord_VisibleFacegear);
            bwTo.Write(xArcadeRunData.iEndOfRecord_Score);

            bwTo.Write(xArcadeRunData.byEndOfRecord_Floor);
            bwTo.Write((UInt16)xArcadeRunData.enEndOfRecord_MainSpell);
            bwTo.Write((UInt16)xArcadeRunData.enEndOfRecord_SecondarySpell);

            // Strings use BinaryWriter's length-prefixed format, matching ReadString on load.
            bwTo.Write(sCharacterName);
            bwTo.Write(sFileNameIfAny);
            // From here the reader gates fields by save version: the UGC handle needs 2, the spawn
            // cooldown 3 and the control mode 7.
            bwTo.Write(iSteamUGCHandle);

            bwTo.Write(xArcadeRunData.iOrganicNPCSpawnCooldown);
            bwTo.Write((byte)xArcadeRunData.enStartingControlMode);

            bwTo.Write((int)enStartingWeapon);

            #region Rest of input stuff
            //We will compress the rest of the data for Steam uploads. File sizes can go quite big during the playthroughs kek.
            MemoryStream xMs = new MemoryStream();
            // Entries are first written uncompressed into xMs, then the whole buffer is deflated
            // into xMs2.
            BinaryWriter xBw = new BinaryWriter(xMs);

            // Entry count as Int32. Each entry is three input bytes and the UInt16 frame gap, plus
            // a one-byte length and the bytes when it has a payload.
            xBw.Write(lxRecording.Count);
            for (int i = 0; i < lxRecording.Count; i++)
            {
                InputChange xC = lxRecording[i];
                xBw.Write(xC.byInputA);
                xBw.Write(xC.byInputB);
                xBw.Write(xC.byInputC);
                xBw.Write(xC.iTimeSinceLastChange);

                if (xC.xAdditionalData != null)
                {
                    // ToArray still works after CloseStream has closed the stream, so payloads of
                    // committed entries are saved.
                    byte[] b = xC.xAdditionalData.ToArray();
                    // The single-byte prefix holds payload lengths from 0 to 255.
                    xBw.Write((byte)b.Length);
                    xBw.Write(b);
                }
            }

            // The DeflateStream is disposed before xMs2.ToArray so its final compressed block is
            // written; taking the bytes inside the inner using would give an incomplete block.
            using (MemoryStream xMs2 = new MemoryStream())
            {
                using (System.IO.Compression.DeflateStream xDf = new System.IO.Compression.DeflateStream(xMs2, System.IO.Compression.CompressionMode.Compress))
                {
                    byte[] xBytes = xMs.ToArray();
                    xDf.Write(xBytes, 0, xBytes.Length);
                }

                byte[] xBytes2 = xMs2.ToArray();
                // Compressed length as Int32, then the bytes; the reader checks this length
                // against what is left in the stream.
                bwTo.Write(xBytes2.Length);
                bwTo.Write(xBytes2);
                xBw.Close();
            }
#endregion
        }

        /// <summary>
        /// Reads the layout Write produces, in the same order, skipping fields that older save
        /// versions lack. With bShellOnly it stops before the input block, leaving lxRecording
        /// empty.
        /// </summary>
        public Replay(BinaryReader brFrom, bool bShellOnly = false)
        {
            LoadedVersion = brFrom.ReadInt32();
            bDebugReplay = brFrom.ReadBoolean();

            // For files below save version 6, sGameVersion stays null. PlaybackEnemyDeath then
            // sees a version mismatch and forces recorded enemy deaths.
            if (LoadedVersion >= 6)
            {
                sGameVersion = brFrom.ReadString();
            }

            // The cheat flag exists only from save version 8.
            if (LoadedVersion >= 8)
            {
                bCheatReplay = brFrom.ReadBoolean();
            }

            // load arcade run data

            xArcadeRunData.iBaseSeed = brFrom.ReadUInt16();

            // Appends three perks, three curses or treats and, below, three potions, so a fresh
            // ArcadeRunData ends up with exactly three of each, as Write expects.
            xArcadeRunData.lenActivePerks.Add((RogueLikeMode.Perks)brFrom.ReadUInt16());
            xArcadeRunData.lenActivePerks.Add((RogueLikeMode.Perks)brFrom.ReadUInt16());
            xArcadeRunData.lenActivePerks.Add((RogueLikeMode.Perks)brFrom.ReadUInt16());

            xArcadeRunData.lenCursesTreats.Add((RogueLikeMode.TreatsCurses)brFrom.ReadUInt16());
            xArcadeRunData.lenCursesTreats.Add((RogueLikeMode.TreatsCurses)brFrom.ReadUInt16());
            xArcadeRunData.lenCursesTreats.Add((RogueLikeMode.TreatsCurses)brFrom.ReadUInt16());

            xArcadeRunData.enActiveQuest = (QuestCodex.QuestID)brFrom.ReadUInt16();

            xArcadeRunData.enBishopChallenge = (GameSessionData.RogueLikeSession.BishopRunChallenges)brFrom.ReadByte();

            xArcadeRunData.lenStartingPotions.Add((ItemCodex.ItemTypes)brFrom.ReadInt32());
            xArcadeRunData.lenStartingPotions.Add((ItemCodex.ItemTypes)brFrom.ReadInt32());
            xArcadeRunData.lenStartingPotions.Add((ItemCodex.ItemTypes)brFrom.ReadInt32());

            // iCount is reused for the flag count, the completed-quest count and later the entry
            // count.
            int iCount = brFrom.ReadUInt16();
            for(int i = 0; i < iCount; i++)
            {
                xArcadeRunData.henActiveFlags.Add((FlagCodex.FlagID)brFrom.ReadUInt16());
            }

            // Both were written from UInt16 fields, so they are read back as UInt16.
            xArcadeRunData.iMaxPets = brFrom.ReadUInt16();
            xArcadeRunData.iPetsAtStart = brFrom.ReadUInt16();

            iCount = brFrom.ReadUInt16();
            for (int i = 0; i < iCount; i++)
            {
                xArcadeRunData.lenCompletedQuests.Add((QuestCodex.QuestID)brFrom.ReadUInt16());
            }

            xArcadeRunData.enHair = (ItemCodex.ItemTypes)brFrom.ReadInt32();
            xArcadeRunData.enStyleHat = (ItemCodex.ItemTypes)brFrom.ReadInt32();
            xArcadeRunData.enStyleFacegear = (ItemCodex.ItemTypes)brFrom.ReadInt32();
            // Must consume exactly what ClothingSet.Write produced, or every later field shifts.
            xArcadeRunData.xClothingSet = new PlayerPalette.ClothingSet(brFrom);
            xArcadeRunData.enEndOfRecord_VisibleHat = (ItemCodex.ItemTypes)brFrom.ReadInt32();
            xArcadeRunData.enEndOfRecord_VisibleFacegear = (ItemCodex.ItemTypes)brFrom.ReadInt32();
            xArcadeRunData.iEndOfRecord_Score = brFrom.ReadInt32();

            xArcadeRunData.byEndOfRecord_Floor = brFrom.ReadByte();
            xArcadeRunData.enEndOfRecord_MainSpell = (SpellCodex.SpellTypes)brFrom.ReadUInt16();
            xArcadeRunData.enEndOfRecord_SecondarySpell = (SpellCodex.SpellTypes)brFrom.ReadUInt16();

            sCharacterName = brFrom.ReadString();
            sFileNameIfAny = brFrom.ReadString();

            // Files older than save version 2 leave the handle at 0; older than 3 leave the
            // cooldown at 0; below 7 both control mode fields keep their defaults.
            if (LoadedVersion >= 2)
            {
                iSteamUGCHandle = brFrom.ReadUInt64();
            }

            if (LoadedVersion >= 3)
            {
                xArcadeRunData.iOrganicNPCSpawnCooldown = brFrom.ReadUInt16();
            }

            if (LoadedVersion >= 7)
            {
                xArcadeRunData.enStartingControlMode = (LocalInputHelper.ControlMode)brFrom.ReadByte();
                enCurrentControlmode = xArcadeRunData.enStartingControlMode;
            }

            // Present in every save version.
            enStartingWeapon = (ItemCodex.ItemTypes)brFrom.ReadInt32();

            // A shell load stops here and never reads or inflates the input block.
            if (bShellOnly)
            {
                bShellVersion = true;
                return;
            }
           #region Rest of input stuff
            
            int iLen = brFrom.ReadInt32();
            // Rejects a negative length, or one past the end of a seekable stream, before
            // allocating. On a non-seekable stream only the sign is checked.
            if (iLen < 0 || (brFrom.BaseStream.CanSeek && iLen > brFrom.BaseStream.Length - brFrom.BaseStream.Position))
            {
                throw new InvalidDataException("Replay input data length is out of range.");
            }
            byte[] bytes = brFrom.ReadBytes(iLen);

            // Inflates the block and parses the entry list in the order Write produced it.
            using (MemoryStream msBytes = new MemoryStream(bytes))
            using (System.IO.Compression.DeflateStream dDec = new System.IO.Compression.DeflateStream(msBytes, System.IO.Compression.CompressionMode.Decompress))
            {
                using (BinaryReader br = new BinaryReader(dDec))
                {
                    iCount = br.ReadInt32();
                    for (int i = 0; i < iCount; i++)
                    {
                        InputChange xC = new InputChange();
                        xC.byInputA = br.ReadByte();
                        xC.byInputB = br.ReadByte();
                        xC.byInputC = br.ReadByte();
                        xC.iTimeSinceLastChange = br.ReadUInt16();

                        // Whether a payload follows is decided from the input bits, not from a
                        // stored flag. The bits ShouldHaveExtraData tests must therefore agree
                        // with which entries Write gave a payload.
                        if (xC.ShouldHaveExtraData)
                        {
                            int iLength = br.ReadByte();
                            // Using Writer creates the entry's payload stream; the copied bytes
                            // are read later through Reader.
                            xC.Writer.Write(br.ReadBytes(iLength));
                        }

                        lxRecording.Add(xC);
                    }

                    br.Close();
                }
            }
#endregion
        }

        /// <summary>
        /// Commits the pending entry: stamps it with the frames since the last entry, appends it,
        /// closes its payload writer and starts a fresh entry. Example: input three frames after
        /// the previous commit stores 3, and playback plays it when its counter reaches 3. The
        /// UInt16 cast keeps only the low 16 bits of longer gaps.
        /// </summary>
        public void ForceRecord()
        {
            xCurrentFrameRecording.iTimeSinceLastChange = (UInt16)iWaitCounter;
            lxRecording.Add(xCurrentFrameRecording);
            // The bytes stay readable because MemoryStream.ToArray works on a closed stream.
            xCurrentFrameRecording.CloseStream();
            iWaitCounter = 0;

            // A new object is needed because lxRecording now owns the committed one.
            xCurrentFrameRecording = new InputChange();
        }

        /// <summary>
        /// ORs this frame's press and release edges into the pending entry, so several calls before
        /// a commit add up. Positions here are one above the bits SimulateInput tests for the same
        /// key.
        /// </summary>
        public void RecordInput(LocalInputHelper xHelper)
        {
            if (xHelper.Up.bPressed) xCurrentFrameRecording.byInputA = Utility.AddByteToMask(xCurrentFrameRecording.byInputA, 1);
            if (xHelper.Up.bReleased) xCurrentFrameRecording.byInputA = Utility.AddByteToMask(xCurrentFrameRecording.byInputA, 2);
            if (xHelper.Right.bPressed) xCurrentFrameRecording.byInputA = Utility.AddByteToMask(xCurrentFrameRecording.byInputA, 3);
            if (xHelper.Right.bReleased) xCurrentFrameRecording.byInputA = Utility.AddByteToMask(xCurrentFrameRecording.byInputA, 4);
            if (xHelper.Down.bPressed) xCurrentFrameRecording.byInputA = Utility.AddByteToMask(xCurrentFrameRecording.byInputA, 5);
            if (xHelper.Down.bReleased) xCurrentFrameRecording.byInputA = Utility.AddByteToMask(xCurrentFrameRecording.byInputA, 6);

            if (xHelper.Left.bPressed) xCurrentFrameRecording.byInputB = Utility.AddByteToMask(xCurrentFrameRecording.byInputB, 1);
            if (xHelper.Left.bReleased) xCurrentFrameRecording.byInputB = Utility.AddByteToMask(xCurrentFrameRecording.byInputB, 2);

            if (xHelper.Attack.bPressed) xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 1);
            if (xHelper.Attack.bReleased) xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 2);
            if (xHelper.Shield.bPressed) xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 3);
            if (xHelper.Shield.bReleased) xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 4);

            // Action goes into the input bits only in keyboard mode.
            if (xHelper.enControlMode == LocalInputHelper.ControlMode.Keyboard)
            {
                if (xHelper.Action.bPressed) xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 7);
                if (xHelper.Action.bReleased) xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 8);
            }
        }

        /// <summary>
        /// The event methods share one pattern. If the pending entry already has input bits, it is
        /// committed first so the event starts its own entry. Then a marker bit is set and the
        /// payload appended, and UpdateRecording commits the entry later because its bits are
        /// non-zero. Spell press uses B position 3, read back as bit 2.
        /// </summary>
        public void RecordSpellPressed(SpellCodex.SpellTypes enType)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }

            xCurrentFrameRecording.byInputB = Utility.AddByteToMask(xCurrentFrameRecording.byInputB, 3);
            // Spell IDs are stored as UInt16; the item methods below store item IDs as Int32.
            xCurrentFrameRecording.Writer.Write((UInt16)enType);
        }

        public void RecordSpellReleased(SpellCodex.SpellTypes enType)
        {

            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }

            xCurrentFrameRecording.byInputB = Utility.AddByteToMask(xCurrentFrameRecording.byInputB, 4);
            xCurrentFrameRecording.Writer.Write((UInt16)enType);

        }

        /// <summary>
        /// Item events use B positions 5 and 6, read back as bits 4 and 5.
        /// </summary>
        public void RecordItemPressed(ItemCodex.ItemTypes enType)
        {

            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }

            xCurrentFrameRecording.byInputB = Utility.AddByteToMask(xCurrentFrameRecording.byInputB, 5);
            xCurrentFrameRecording.Writer.Write((Int32)enType);
        }

        public void RecordItemReleased(ItemCodex.ItemTypes enType)
        {

            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }

            xCurrentFrameRecording.byInputB = Utility.AddByteToMask(xCurrentFrameRecording.byInputB, 6);
            xCurrentFrameRecording.Writer.Write((Int32)enType);

        }

        /// <summary>
        /// From here on, events set C position 6 (C bit 5 on playback) and start their payload with
        /// a type byte for PlaybackArbitrary; 0 is a spell level-up.
        /// </summary>
        public void RecordSpellLeveled(SpellCodex.SpellTypes enType)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)0);
            xCurrentFrameRecording.Writer.Write((UInt16)enType);
        }

        /// <summary>
        /// Type 1 is read back as a refund of the same spell.
        /// </summary>
        public void RecordSpellRefunded(SpellCodex.SpellTypes enType)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)1);
            xCurrentFrameRecording.Writer.Write((UInt16)enType);
        }

        /// <summary>
        /// Type 2 replays the potion through _Player_ActivatePotion.
        /// </summary>
        public void RecordPotionDrink(ItemCodex.ItemTypes enType)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)2);
            xCurrentFrameRecording.Writer.Write((int)enType);
        }

        /// <summary>
        /// Type 3: item type as Int32, then the slot as one byte, the order PlaybackArbitrary reads
        /// them.
        /// </summary>
        public void RecordItemEquipped(ItemCodex.ItemTypes enType, Equipment.EquipSlot enSlot)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)3);
            xCurrentFrameRecording.Writer.Write((int)enType);
            xCurrentFrameRecording.Writer.Write((byte)enSlot);
        }

        /// <summary>
        /// Type 4 replays as equipping the Null item into the slot.
        /// </summary>
        public void RecordItemUnequipped(Equipment.EquipSlot enSlot)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)4);
            xCurrentFrameRecording.Writer.Write((byte)enSlot);
        }

        /// <summary>
        /// Type 5: target zone as Int32, then the entry point and special byte.
        /// </summary>
        public void RecordZone(Level.ZoneEnum enTo, byte byEntryPoint, byte bySpecial)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)5);
            xCurrentFrameRecording.Writer.Write((int)enTo);
            xCurrentFrameRecording.Writer.Write(byEntryPoint);
            xCurrentFrameRecording.Writer.Write(bySpecial);
        }

        /// <summary>
        /// Type 6 stores the enemy's UInt16 ID, looked up in dixEnemyList on playback.
        /// </summary>
        public void RecordEnemyDeath(UInt16 iID)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)6);
            xCurrentFrameRecording.Writer.Write(iID);
        }

        /// <summary>
        /// Type 7 is committed at once by the trailing ForceRecord, so nothing else shares its
        /// entry.
        /// </summary>
        public void RecordPlayerDeath()
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)7);
            ForceRecord();
        }

        /// <summary>
        /// Type 8 stores the heal amount as UInt16.
        /// </summary>
        public void RecordArbitraryHeal(UInt16 iHealAmount)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)8);
            xCurrentFrameRecording.Writer.Write(iHealAmount);
        }

        /// <summary>
        /// Type 9 stores the bet as UInt16.
        /// </summary>
        public void RecordBishopBetAccepted(RogueLikeMode.RoomBaseBets enActiveBet)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)9);
            xCurrentFrameRecording.Writer.Write((UInt16)enActiveBet);
        }

        /// <summary>
        /// Type 10 casts both counters to 16 bits, and the entry is committed at once.
        /// </summary>
        public void RecordRandomCallInDebug()
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)10);
            xCurrentFrameRecording.Writer.Write((UInt16)iGlobalCounter);
            xCurrentFrameRecording.Writer.Write((UInt16)iTotalRandomCalls);
            ForceRecord();
        }

        /// <summary>
        /// Types 11 and 12 carry nothing after the type byte.
        /// </summary>
        public void RecordQuestCompleted()
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)11);
        }

        public void RecordManualRunEnd()
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)12);
        }

        /// <summary>
        /// Type 13 stores the enemy ID; playback reads nothing back for this type.
        /// </summary>
        public void RecordEnemyCaught(Enemy xEnemy)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)13);
            xCurrentFrameRecording.Writer.Write(xEnemy.iID);
        }

        /// <summary>
        /// Type 14 re-adds the flag to the run on playback.
        /// </summary>
        public void RecordRunFlagAdded(FlagCodex.FlagID enFlag)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)14);
            xCurrentFrameRecording.Writer.Write((UInt16)enFlag);
        }

        /// <summary>
        /// Type 15 casts both values to UInt16; playback takes no action for this type.
        /// </summary>
        public void RecordArbitraryLightningDamage(int iDamage, int iDelay)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)15);
            xCurrentFrameRecording.Writer.Write((UInt16)iDamage);
            xCurrentFrameRecording.Writer.Write((UInt16)iDelay);
        }

        /// <summary>
        /// Records an item get animation. This will spawn an ItemGetWatcher for the player.
        /// </summary>
        public void RecordArbitraryItemGetAnimation(ItemCodex.ItemTypes enItem, int iTime)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            // Type 16 stores the time in one byte, so only 0 to 255 survives.
            xCurrentFrameRecording.Writer.Write((byte)16);
            xCurrentFrameRecording.Writer.Write((int)enItem);
            xCurrentFrameRecording.Writer.Write((byte)iTime);
        }

        /// <summary>
        /// Type 17 replays as a notice effect and an item pickup.
        /// </summary>
        public void RecordFishCaughtEvent(ItemCodex.ItemTypes enItem)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)17);
            xCurrentFrameRecording.Writer.Write((int)enItem);
        }

        /// <summary>
        /// Builds its own entry with a zero frame gap and appends it directly, leaving the pending
        /// entry and iWaitCounter as they are. A pending entry with input this frame is committed
        /// later, so it lands after this one. On playback a zero gap lets it play straight after
        /// the previous entry, in the same call unless control was lost.
        /// </summary>
        public void RecordPetMiniGameTime(int iTime, bool bSuccess)
        {
            InputChange xTimeRecording = new InputChange();
            xTimeRecording.byInputC = Utility.AddByteToMask(xTimeRecording.byInputC, 6);
            xTimeRecording.Writer.Write((byte)18);
            xTimeRecording.Writer.Write((UInt16)iTime);
            xTimeRecording.Writer.Write(bSuccess);
            xTimeRecording.iTimeSinceLastChange = 0;
            lxRecording.Add(xTimeRecording);
            xTimeRecording.CloseStream();
        }

        /// <summary>
        /// Type 19 stores the floor hash; playback compares it with the replayed floor's hash.
        /// </summary>
        public void RecordFloorHashCheck(long iHash)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)19);
            xCurrentFrameRecording.Writer.Write(iHash);
        }

        /// <summary>
        /// Type 20 opens the bow upgrade control on playback.
        /// </summary>
        public void RecordBowUpgrade()
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)20);
        }

        /// <summary>
        /// Type 21: one-byte index passed to the merchant's BuyItem.
        /// </summary>
        public void RecordShadierMerchantItemBuy(byte byItemIndex)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)21);
            xCurrentFrameRecording.Writer.Write(byItemIndex);
        }

        /// <summary>
        /// Type 22: item as Int32, signed amount as Int16, gold change as Int32.
        /// </summary>
        public void RecordItemBoughtOrSold(ItemCodex.ItemTypes enItem, Int16 iAmount, int iGoldChange)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)22);
            xCurrentFrameRecording.Writer.Write((int)enItem);
            xCurrentFrameRecording.Writer.Write(iAmount);
            xCurrentFrameRecording.Writer.Write(iGoldChange);
        }

        /// <summary>
        /// Type 23 replays as the shop menu's SellMisc.
        /// </summary>
        public void RecordSellMisc()
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)23);
        }

        /// <summary>
        /// Type 24: signed gold change as Int32.
        /// </summary>
        public void RecordArbitraryGoldChange(int iGoldChange)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)24);
            xCurrentFrameRecording.Writer.Write(iGoldChange);
        }

        /// <summary>
        /// Type 25 replays as pressed flags on the game and menu inputs.
        /// </summary>
        public void RecordActionButtonPressed()
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)25);
        }

        /// <summary>
        /// Type 26 removes that status effect source from the player on playback.
        /// </summary>
        public void RecordBuffExpiredEvent(BaseStats.StatusEffectSource enBuff)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)26);
            xCurrentFrameRecording.Writer.Write((UInt16)enBuff);
        }

        /// <summary>
        /// Type 27 toggles the cheat state on playback.
        /// </summary>
        public void RecordCheatActive()
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)27);
        }

        /// <summary>
        /// Type 28. Unlike the other events it does not commit a pending entry first, so the mode
        /// change can share an entry with input already gathered this frame.
        /// </summary>
        public void RecordInputmethodChanged(LocalInputHelper.ControlMode enNew)
        {
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)28);
            xCurrentFrameRecording.Writer.Write((byte)enNew);
        }
        /// <summary>
        /// Type 29: bagman ID and instruction ID, then a one-byte parameter count and each float.
        /// </summary>
        public void RecordRunInstructionOnBagman(byte byBagmanID, byte byInstructionID, params float[] afParams)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)29);
            xCurrentFrameRecording.Writer.Write(byBagmanID);
            xCurrentFrameRecording.Writer.Write(byInstructionID);
            xCurrentFrameRecording.Writer.Write((byte)afParams.Length);
            foreach (float fParam in afParams)
                xCurrentFrameRecording.Writer.Write(fParam);
        }

        /// <summary>
        /// Type 30 is only kept in the recording; the chest itself opens again from the replayed input.
        /// </summary>
        public void RecordChestOpen(ItemCodex.ItemTypes enMainDrop)
        {
            if (xCurrentFrameRecording.HasInput)
            {
                ForceRecord();
            }
            xCurrentFrameRecording.byInputC = Utility.AddByteToMask(xCurrentFrameRecording.byInputC, 6);
            xCurrentFrameRecording.Writer.Write((byte)30);
            xCurrentFrameRecording.Writer.Write((int)enMainDrop);
        }
        /// <summary>
        /// Reads the type byte and payload of one event entry and applies it to the live game. The
        /// read order for each type must match its Record method.
        /// </summary>
        public void PlaybackArbitrary(InputChange xContainer)
        {
            // Each Reader access gives a fresh stream positioned at the start of the payload.
            BinaryReader xReader = xContainer.Reader;

            byte bArbType = xReader.ReadByte();
            if (bArbType == 0)
            {
                SpellCodex.SpellTypes enType = (SpellCodex.SpellTypes)xReader.ReadUInt16();
                PlaybackSpellLeveled(enType);
            }
            else if (bArbType == 1)
            {
                SpellCodex.SpellTypes enType = (SpellCodex.SpellTypes)xReader.ReadUInt16();
                PlaybackSpellRefunded(enType);
            }
            else if (bArbType == 2)
            {
                ItemCodex.ItemTypes enType = (ItemCodex.ItemTypes)xReader.ReadInt32();
                PlaybackPotionDrink(enType);
            }
            else if (bArbType == 3)
            {
                ItemCodex.ItemTypes enType = (ItemCodex.ItemTypes)xReader.ReadInt32();
                Equipment.EquipSlot enSlot = (Equipment.EquipSlot)xReader.ReadByte();
                PlaybackItemEquipped(enType, enSlot);
            }
            else if (bArbType == 4)
            {
                Equipment.EquipSlot enSlot = (Equipment.EquipSlot)xReader.ReadByte();
                PlaybackItemUnequipped(enSlot);
            }
            else if (bArbType == 5)
            {
                Level.ZoneEnum enTo = (Level.ZoneEnum)xReader.ReadInt32();
                byte bEntryPoint = xReader.ReadByte();
                byte bySpecial = xReader.ReadByte();
                PlaybackZone(enTo, bEntryPoint, bySpecial);
            }
            else if (bArbType == 6)
            {
                UInt16 iID = xReader.ReadUInt16();
                PlaybackEnemyDeath(iID);
            }
            else if (bArbType == 7)
            {
                PlayBackPlayerDeath();
            }
            else if (bArbType == 8)
            {
                UInt16 iHeal = xReader.ReadUInt16();
                PlaybackArbitraryHeal(iHeal);
            }
            else if (bArbType == 9)
            {
                RogueLikeMode.RoomBaseBets enActiveBet = (RogueLikeMode.RoomBaseBets)xReader.ReadUInt16();
                PlaybackBetmanBet(enActiveBet);
            }
            else if (bArbType == 10)
            {
                UInt16 iTime = xReader.ReadUInt16(); //Time
                UInt16 iRandomNumber = xReader.ReadUInt16();

                // Shows the recorded counters in chat only; nothing is compared with live values.
                CAS.AddChatMessage("ReplayRan! Tid: " + iTime + ", #: " + iRandomNumber);
            }
            else if (bArbType == 11)
            {
                // Types 11 and 12 only set run state flags directly.
                Program.game.xGameSessionData.xRogueLikeSession.bQuestCompletedDuringRun = true;
            }
            else if (bArbType == 12)
            {
                Program.game.xGameSessionData.xRogueLikeSession.bHasTimeShiftCrystal = false;
            }
            else if (bArbType == 13)
            {
            }
            else if (bArbType == 14)
            {
                FlagCodex.FlagID enFlag = (FlagCodex.FlagID)xReader.ReadUInt16();
                CAS.RogueLikeSession.AddRunFlag(enFlag);
            }
            else if (bArbType == 15)
            {
            }
            else if (bArbType == 16)
            {
                // The time is read from one byte, matching how it was written.
                ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)xReader.ReadInt32();
                int iTime = xReader.ReadByte();
                Program.game._Item_CreateItemGetWatcher(CAS.LocalPlayer, enItem, (ushort)iTime, 0, false);
            }
            else if (bArbType == 17)
            {
                ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)xReader.ReadInt32();
                // The notice is placed 15 units from the player in a random direction.
                Program.game._EffectMaster_AddEffect(new NoticeImage(CAS.LocalPlayer.xEntity.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 15f, enItem, NoticeImage.ItemNoticeType.TreasureChest));
                ItemDescription xD = ItemCodex.GetItemDescription(enItem);
                Program.game._Item_PickUp(enItem, CAS.LocalPlayer, true);
            }
            else if (bArbType == 18)
            {
                iNextPetCatchTime = xReader.ReadUInt16();
                bNextPetCatchSuccess = xReader.ReadBoolean();
            }
            else if (bArbType == 19)
            {
                long iHash = xReader.ReadInt64();
                // A different hash means the replayed floor does not match the recorded one; the
                // desync variant of the game-over menu takes over input.
                if (CAS.RogueLikeSession.iCurrentFloorHash != iHash)
                {
                    fReplaySpeedMultiplier = 1f;
                    Watchers.ReplayMenuWatcher xR = new Watchers.ReplayMenuWatcher(false);
                    xR.bGameOverVersion = true;
                    xR.bCausedByFloorDesync = true;
                    Program.game._EntityMaster_AddWatcher(xR, true);
                    Program.game.xStolenInput = xR;
                }
            }
            else if (bArbType == 20)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.UpgradeBowControl(), true);
            }
            else if (bArbType == 21)
            {
                // With no such merchant present, the index byte is left unread and nothing is
                // bought.
                ShadierMerchantInRoguelikeBagman xSM = Program.game._EntityMaster_GetBagmanOfType<ShadierMerchantInRoguelikeBagman>();
                if (xSM != null)
                {
                    xSM.BuyItem(xReader.ReadByte());
                }
            }
            else if (bArbType == 22)
            {
                ItemCodex.ItemTypes enItem = (ItemCodex.ItemTypes)xReader.ReadInt32();
                Int16 iAmount = xReader.ReadInt16();
                int iMoneyChange = xReader.ReadInt32();

                // An amount of zero takes the removal branch with 0.
                if (iAmount > 0)
                {
                    CAS.LocalPlayer.xInventory.AddItem(enItem, iAmount);
                }
                else
                {
                    CAS.LocalPlayer.xInventory.RemoveItem(enItem, -iAmount);
                }

                // A change of zero or less goes to SubtractMoney with the stored value unchanged.
                if (iMoneyChange > 0)
                {
                    CAS.LocalPlayer.xInventory.AddMoney(iMoneyChange);
                }
                else
                {
                    CAS.LocalPlayer.xInventory.SubtractMoney(iMoneyChange);
                }
            }
            else if (bArbType == 23)
            {
                Program.game.xShopMenu.SellMisc();
            }
            else if (bArbType == 24)
            {
                int iMoneyChange = xReader.ReadInt32();
                if (iMoneyChange > 0)
                {
                    CAS.LocalPlayer.xInventory.AddMoney(iMoneyChange);
                }
                else
                {
                    CAS.LocalPlayer.xInventory.SubtractMoney(iMoneyChange);
                }
            }
            else if (bArbType == 25) //Action button
            {
                // Sets pressed flags on both the game and menu inputs, so the confirm reaches
                // whichever of them reads it.
                Program.game.xInput_Game.Action.bPressed = true;
                Program.game.xInput_Menu.Action.bPressed = true;
                Program.game.xInput_Menu.Attack.bPressed = true;
            }
            else if (bArbType == 26)
            {
                BaseStats.StatusEffectSource enBuff = ((BaseStats.StatusEffectSource)xReader.ReadUInt16());
                CAS.LocalPlayer.xEntity.xBaseStats.RemoveStatusEffect(enBuff);
            }
            else if (bArbType == 27)
            {
                PlayerView xV = CAS.LocalPlayer;

                // The toggle is decided by max HP. Below 10000 the "rl" chat command runs for the
                // local player; otherwise 100000 is taken off base max HP, max EP, base MATK and
                // base ATK.
                if (xV.xEntity.xBaseStats.iMaxHP < 10000)
                {
                    Program.game._Chat_ParseCommand("rl", xV.iConnectionIdentifier);
                    CAS.AddChatMessage("Cheat active!");
                }
                else
                {
                    xV.xEntity.xBaseStats.iBaseMaxHP -= 100000;
                    xV.xEntity.xBaseStats.iMaxEP -= 100000;
                    xV.xEntity.xBaseStats.iBaseMATK -= 100000;
                    xV.xEntity.xBaseStats.iBaseATK -= 100000;
                    CAS.AddChatMessage("Cheat disabled!");
                }
            }
            else if (bArbType == 28)
            {
                LocalInputHelper.ControlMode enMode = (LocalInputHelper.ControlMode)xReader.ReadByte();
                // Tracks the control mode in effect at this point of the replay.
                enCurrentControlmode = enMode;
            }
            else if (bArbType == 29)
            {
                byte byBagmanID = xReader.ReadByte();
                byte byInstructionID = xReader.ReadByte();
                // The array size comes from one byte, so at most 255 parameters.
                float[] afParams = new float[xReader.ReadByte()];
                for (int i = 0; i < afParams.Length; i++)
                    afParams[i] = xReader.ReadSingle();
                // Indexes the bagman dictionary directly with the stored ID.
                Program.game.xEntityMaster.dbyxBagmen[byBagmanID].OnInstruction(byInstructionID, afParams);
            }
        }

        /// <summary>
        /// Levels the skill. If it is equippable and this made its level 1, it goes into a free
        /// quick slot when one exists; otherwise it stays unequipped.
        /// </summary>
        public void PlaybackSpellLeveled(SpellCodex.SpellTypes enType)
        {
            Program.game._Skill_LevelUp(CAS.LocalPlayer, enType);

            SpellDescription xD = SpellCodex.GetSpellDescription(enType);
            if (xD.bEquippable && Program.game.xLocalPlayer.xViewStats.GetSkillLevel(enType) == 1)
            {
                Equipment.EquipSlot enSlot = Program.game._Skill_LevelUp_TryFindEmptyQuickSlot();
                if (enSlot != Equipment.EquipSlot.None)
                {
                    Program.game._Spell_Equipped(enType, enSlot, CAS.LocalPlayer);
                }
            }
        }

        /// <summary>
        /// Lowers the stored skill level by one, then calls _Skill_DeLeveled with true.
        /// </summary>
        public void PlaybackSpellRefunded(SpellCodex.SpellTypes enType)
        {
            CAS.LocalPlayer.xViewStats._denbySkills[enType] -= 1;
            Program.game._Skill_DeLeveled(CAS.LocalPlayer, enType, true); //Refund whole level.
        }

        public void PlaybackPotionDrink(ItemCodex.ItemTypes enType)
        {
            Program.game._Player_ActivatePotion(CAS.LocalPlayer, enType);
        }

        public void PlaybackItemEquipped(ItemCodex.ItemTypes enType, Equipment.EquipSlot enSlot)
        {
            Program.game._Item_Equipped(enType, enSlot, CAS.LocalPlayer, false);
        }

        /// <summary>
        /// Unequipping is expressed as equipping ItemTypes.Null into the slot.
        /// </summary>
        public void PlaybackItemUnequipped(Equipment.EquipSlot enSlot)
        {
            Program.game._Item_Equipped(ItemCodex.ItemTypes.Null, enSlot, CAS.LocalPlayer, false);
        }

        /// <summary>
        /// Looks up the zone's blueprint and starts the switch with the recorded entry point and
        /// special byte.
        /// </summary>
        public void PlaybackZone(Level.ZoneEnum enTo, byte byEntryPoint, byte bySpecial)
        {
            Program.game._Level_PrepareSwitch(LevelBlueprint.GetBlueprint(enTo), byEntryPoint, bySpecial, -1, enTo, true);
        }

        /// <summary>
        /// Example: on the same game version the enemy dies through normal simulation and this does
        /// nothing. On a different version, or with replaykilltest set, the death is forced through
        /// _Enemy_HandleDeath with an attack from the local player. IDs not in the enemy list are
        /// ignored.
        /// </summary>
        public void PlaybackEnemyDeath(UInt16 iID)
        {
            if (Program.game.dixEnemyList.ContainsKey(iID) && (sGameVersion != Program.game.sVersionNumberOnly || CAS.IsDebugFlagSet("replaykilltest")))
            {
                Enemy xEnemy = Program.game.dixEnemyList[iID];
                Program.game._Enemy_HandleDeath(xEnemy, new AttackPhase(CAS.LocalPlayer.xEntity), true);
            }
        }

        public void PlayBackPlayerDeath()
        {
            Program.game._Player_KillPlayer(CAS.LocalPlayer, true, true);
        }

        public void PlaybackArbitraryHeal(UInt16 iAmount)
        {
            Program.game._Player_Heal(CAS.LocalPlayer, iAmount);
        }

        /// <summary>
        /// Puts the recorded bet on the current floor first, then fires the betman accept trigger.
        /// </summary>
        public void PlaybackBetmanBet(RogueLikeMode.RoomBaseBets enBet)
        {
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enProposedBet = enBet;
            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._Roguelike_BetmanAccept);
        }

        /// <summary>
        /// One recorded entry: three bytes of input bits, the frame gap before it, and an optional
        /// payload stream created on first write.
        /// </summary>
        public class InputChange
        {
            public UInt16 iTimeSinceLastChange;
            public byte byInputA;
            public byte byInputB;
            public byte byInputC; //Game modifier like stuff like debugs

            /// <summary>
            /// Null until Writer is first used; Write saves a payload for any entry where this is
            /// non-null.
            /// </summary>
            public MemoryStream xAdditionalData; //Save space in this manner. Only store these when spell pressed for example.

            BinaryWriter xWriter;
            BinaryReader xReader;

            /// <summary>
            /// The bytes are summed as int, so this is true when any of the three is non-zero.
            /// </summary>
            public bool HasInput
            {
                get
                {
                    return byInputA + byInputB + byInputC > 0;
                }
            }

            /// <summary>
            /// Decides on load whether an entry carries a payload: any of B bits 2 to 7, or C bit
            /// 5.
            /// </summary>
            public bool ShouldHaveExtraData
            {
                get
                {
                    //Input 2 spells and 2 item replays for now.
                    return Utility.GetBitFromByte(byInputB, 2) || Utility.GetBitFromByte(byInputB, 3) ||
                           Utility.GetBitFromByte(byInputB, 4) || Utility.GetBitFromByte(byInputB, 5) ||
                           Utility.GetBitFromByte(byInputB, 6) || Utility.GetBitFromByte(byInputB, 7) || //Stolen controls - too lazy to make cases here for each case so i'll just do item extras for everything.. :V
                           Utility.GetBitFromByte(byInputC, 5);
                }
            }

            /// <summary>
            /// Creates the stream and writer on first access; later calls return the same writer.
            /// </summary>
            public BinaryWriter Writer
            {
                get
                {
                    if (xAdditionalData == null)
                    {
                        xWriter = new BinaryWriter(xAdditionalData = new MemoryStream());
                    }

                    return xWriter;
                }
            }

            /// <summary>
            /// Returns null when there is no payload. Otherwise each call replaces xAdditionalData
            /// with a fresh copy at position 0, so reading restarts from the beginning and works
            /// even after CloseStream closed the old stream.
            /// </summary>
            public BinaryReader Reader
            {
                get
                {
                    if (xAdditionalData == null)
                    {
                        return null;
                    }

                    xReader = new BinaryReader(xAdditionalData = new MemoryStream(xAdditionalData.ToArray()));
                    return xReader;
                }
            }

            /// <summary>
            /// Closes whichever of the writer and reader exist; the bytes stay available through
            /// ToArray.
            /// </summary>
            public void CloseStream()
            {
                if (xWriter != null)
                    xWriter.Close();
                if (xReader != null)
                    xReader.Close();
            }
        }

        /// <summary>
        /// Run setup and end-of-run summary, saved in the replay header.
        /// </summary>
        public class ArcadeRunData
        {
            public LocalInputHelper.ControlMode enStartingControlMode;

            public UInt16 iBaseSeed = 0; // this is not variable seed!

            /// <summary>
            /// Write reads indexes 0 to 2 of this list, curses and treats, and starting potions, so
            /// each needs at least three entries before saving.
            /// </summary>
            public List<RogueLikeMode.Perks> lenActivePerks = new List<RogueLikeMode.Perks>();
            public List<RogueLikeMode.TreatsCurses> lenCursesTreats = new List<RogueLikeMode.TreatsCurses>();

            public GameSessionData.RogueLikeSession.BishopRunChallenges enBishopChallenge;

            public List<ItemCodex.ItemTypes> lenStartingPotions = new List<ItemCodex.ItemTypes>();
            public HashSet<FlagCodex.FlagID> henActiveFlags = new HashSet<FlagCodex.FlagID>();

            public QuestCodex.QuestID enActiveQuest = QuestCodex.QuestID.None;
            public List<QuestCodex.QuestID> lenCompletedQuests = new List<QuestCodex.QuestID>();

            public ItemCodex.ItemTypes enHair;
            public ItemCodex.ItemTypes enStyleHat;
            public ItemCodex.ItemTypes enStyleFacegear;
            /// <summary>
            /// Null by default; must be set before Write, which calls its Write method.
            /// </summary>
            public PlayerPalette.ClothingSet xClothingSet = null;
            
            public ItemCodex.ItemTypes enEndOfRecord_VisibleHat = ItemCodex.ItemTypes.Null;
            public ItemCodex.ItemTypes enEndOfRecord_VisibleFacegear = ItemCodex.ItemTypes.Null;
            
            public int iEndOfRecord_Score = 0;
            public byte byEndOfRecord_Floor = 0;
            public SpellCodex.SpellTypes enEndOfRecord_MainSpell;
            public SpellCodex.SpellTypes enEndOfRecord_SecondarySpell;

            public UInt16 iMaxPets = 0;
            public UInt16 iPetsAtStart = 0;

            /// <summary>
            /// Saved from save version 3; older files leave it at 0.
            /// </summary>
            public UInt16 iOrganicNPCSpawnCooldown = 0;
        }
    }
}
