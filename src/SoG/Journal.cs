/*
 * Stores one character's progress: birthday and star sign, a quest log, sets of known enemies,
 * known NPCs, cards, trophies, items, fish and personal flags, plus owned pets, treasure maps,
 * challenge records and per-enemy kill counts. The completion methods combine this state with
 * game-wide state. GetCompletionOfLocation counts found and total entries per category for one map
 * location by reading CAS.Flags, the local player's journal and inventory, and enemy loot tables
 * from EnemyCodex. LocationIsCompleted and GetLocationCompletionInPercent reduce those counts, and
 * GetCompletionOfAllLocations averages the percentages over a fixed list of locations. The nested
 * NewContentAvailable types mark pending new content per location; each one writes a one-byte tag
 * and then its id, and the static Read dispatches on that tag, so Write and Read must change
 * together. Many checks read CAS.LocalPlayer rather than this instance, so their results describe
 * whoever is the local player.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using System.IO;

using Steamworks;

using SoG;

using Quests;
using static SoG.InGameMenu;

namespace SoG
{
    /// <summary>
    /// Per-character progress record. Other code adds to the public collections directly, and the
    /// constructor seeds three NPCs as already known.
    /// </summary>
    public class Journal
    {
        /// <summary>
        /// Byte-backed sign list in the same order GetSign hands them out: one sign for each pair
        /// of birthday months.
        /// </summary>
        public enum StarSigns : byte
        {
            TheSlime,
            TheRabby,
            TheBee,
            TheBoar,
            TheBloomo,
            TheYeti
        }

        /// <summary>
        /// Plain score and birthday fields. iBirthdayMonth is the only one read here, by GetSign,
        /// and it is never range-checked.
        /// </summary>
        public int iArenaScore;
        public int iArrowGameHighscore;
        public int iBirthdayMonth;
        public int iBirthdayDay;
        public int iCollectorID;

        /// <summary>
        /// Buckets the month into pairs by upper bound, testing the smallest bound first. For
        /// example, month 7 fails the 2, 4 and 6 tests and returns TheBoar at the 8 test. Month 0
        /// or a negative month falls into TheSlime, and any month above 10, including out-of-range
        /// values like 13, becomes TheYeti.
        /// </summary>
        public StarSigns GetSign()
        {
            if (iBirthdayMonth <= 2)
                return StarSigns.TheSlime;
            if (iBirthdayMonth <= 4)
                return StarSigns.TheRabby;
            if (iBirthdayMonth <= 6)
                return StarSigns.TheBee;
            if (iBirthdayMonth <= 8)
                return StarSigns.TheBoar;
            if (iBirthdayMonth <= 10)
                return StarSigns.TheBloomo;
            return StarSigns.TheYeti;
        }

        /// <summary>
        /// Maps the sign from GetSign to its localized name through CAS.GetLibraryText in the
        /// "Menus" library. Each sign has its own key, so a new StarSigns value needs both a new
        /// branch here and a matching text entry.
        /// </summary>
        public string GetSignName()
        {
            StarSigns sign = GetSign();
            // Starts empty. Because GetSign can only return the six values tested below, one
            // branch always replaces this value.
            string ret = "";
            if (sign == StarSigns.TheSlime)
                ret = CAS.GetLibraryText("Menus", "InGameMenu_Character_Starsign_TheSlime");
            else if (sign == StarSigns.TheRabby)
                ret = CAS.GetLibraryText("Menus", "InGameMenu_Character_Starsign_TheRabby");
            else if (sign == StarSigns.TheBee)
                ret = CAS.GetLibraryText("Menus", "InGameMenu_Character_Starsign_TheBee");
            else if (sign == StarSigns.TheBoar)
                ret = CAS.GetLibraryText("Menus", "InGameMenu_Character_Starsign_TheBoar");
            else if (sign == StarSigns.TheBloomo)
                ret = CAS.GetLibraryText("Menus", "InGameMenu_Character_Starsign_TheBloomo");
            else if (sign == StarSigns.TheYeti)
                ret = CAS.GetLibraryText("Menus", "InGameMenu_Character_Starsign_TheYeti");
            return ret;
        }

        /// <summary>
        /// Completion checks ask this log for FindCompletedQuestByEnum, where a non-null result
        /// means the quest counts as done. Those checks go through CAS.LocalPlayer's journal rather
        /// than this field directly.
        /// </summary>
        public Quests.QuestLog xQuestLog = new Quests.QuestLog();

        /// <summary>
        /// Sets of enum values, so adding a type that is already present changes nothing and each
        /// type counts at most once.
        /// </summary>
        public HashSet<EnemyCodex.EnemyTypes> henKnownEnemies = new HashSet<EnemyCodex.EnemyTypes>();
        public HashSet<NPCCodex.NPCTypes> henKnownNPCs = new HashSet<NPCCodex.NPCTypes>();



        /// <summary>
        /// Enemy types whose card has been collected. GetCompletionOfLocation counts card progress
        /// against this set, and NewCardAvailable clears its marker once the type appears here.
        /// </summary>
        public HashSet<EnemyCodex.EnemyTypes> henCardAlbum = new HashSet<EnemyCodex.EnemyTypes>();
        public HashSet<Trophies.TrophyTypes> henAwardedTrophies = new HashSet<Trophies.TrophyTypes>();
        public HashSet<ItemCodex.ItemTypes> henUniqueCraftedItems = new HashSet<ItemCodex.ItemTypes>();
        public HashSet<ItemCodex.ItemTypes> henUniqueDiscoveredItems = new HashSet<ItemCodex.ItemTypes>();
        /// <summary>
        /// Fish types caught at least once. Each location's fish count checks a fixed list of five
        /// types against this set.
        /// </summary>
        public HashSet<ItemCodex.ItemTypes> henUniqueFishies = new HashSet<ItemCodex.ItemTypes>();
        public HashSet<ItemCodex.ItemTypes> henShownFishies = new HashSet<ItemCodex.ItemTypes>();
        /// <summary>
        /// Personal flags kept apart from the shared CAS.Flags set that the completion checks read.
        /// </summary>
        public HashSet<FlagCodex.FlagID> henPersonalFlags = new HashSet<FlagCodex.FlagID>();
        /// <summary>
        /// Keyed by pet NPC type, so each pet type is owned at most once. GetPetCompletion uses the
        /// entry count as the number found.
        /// </summary>
        public Dictionary<NPCCodex.NPCTypes, PetInfo> denxOwnedPets = new Dictionary<NPCCodex.NPCTypes, PetInfo>();

        /// <summary>
        /// One byte-sized counter per world region, so each value is limited to 0 to 255.
        /// </summary>
        public Dictionary<Level.WorldRegion, byte> denbyKeys = new Dictionary<Level.WorldRegion, byte>();
        public List<TreasureMapEntry> lxTreasureMaps = new List<TreasureMapEntry>();
        public List<TreasureMapEntry> lxTreasureMapsInZone = new List<TreasureMapEntry>();
        /// <summary>
        /// A List rather than a set, so the same treasure id can be recorded twice, and
        /// GetTreasureCompletion would then count it twice.
        /// </summary>
        public List<TreasureMapEntry.TreasureMapID> lenFoundTreasures = new List<TreasureMapEntry.TreasureMapID>();

        public Dictionary<ChallengeDataHolder.ChallangeType, ChallengeRecord> denxChallengeRecords = new Dictionary<ChallengeDataHolder.ChallangeType, ChallengeRecord>(); //0: Arena, 1: Arrow

        /// <summary>
        /// Kill totals keyed by enemy type. AddKillCount writes them and GetKillCount reads them;
        /// entries are created lazily on the first kill.
        /// </summary>
        public Dictionary<EnemyCodex.EnemyTypes, int> deniMonstersKilled = new Dictionary<EnemyCodex.EnemyTypes, int>();

        /// <summary>
        /// Increments the kill count for one enemy type, creating the entry at zero first so the
        /// increment never hits a missing key.
        /// </summary>
        public void AddKillCount(EnemyCodex.EnemyTypes en)
        {
            // Folds every enemy whose numeric value lies between Desert_Wasp and Desert_Carrot,
            // inclusive, into the single Desert_VegetableCardEntry key. This depends on those enum
            // members staying next to each other in declaration order. GetKillCount does not fold,
            // so counts for that range are read back under Desert_VegetableCardEntry.
            if ((int)en >= (int)EnemyCodex.EnemyTypes.Desert_Wasp && (int)en <= (int)EnemyCodex.EnemyTypes.Desert_Carrot)
                en = EnemyCodex.EnemyTypes.Desert_VegetableCardEntry;
            // The dictionary indexer throws on a missing key when reading, and ++ reads before
            // writing, so the key has to exist first.
            if (!deniMonstersKilled.ContainsKey(en))
                deniMonstersKilled[en] = 0;
            deniMonstersKilled[en]++;

        }

        /// <summary>
        /// Returns zero for types that were never killed instead of throwing. It looks up the exact
        /// type passed in, with none of the folding AddKillCount applies.
        /// </summary>
        public int GetKillCount(EnemyCodex.EnemyTypes en)
        {
            if (!deniMonstersKilled.ContainsKey(en))
                return 0;
            return deniMonstersKilled[en];
        }

        /// <summary>
        /// Each stored challenge record adds a quarter per grade step, counting from 1: 0.25 *
        /// (grade + 1). The sum is rounded to two decimals and divided by a fixed 2. For example,
        /// one record whose grade casts to 3 gives 0.25 * 4 = 1.0, and 1.0 / 2 = 0.5. With no
        /// records the result is 0.
        /// </summary>
        public float GetChallengeCompletion()
        {
            // The divisor stays 2 no matter how many records the dictionary holds.
            int iTotal = 2;
            float iGet = 0;
            foreach(ChallengeRecord rec in denxChallengeRecords.Values)
            {
                // The enum is cast to int, so the score depends on the numeric order of the grade
                // values.
                iGet += .25f * ((int)rec.enTotalGrade + 1);
            }
            // Rounding happens before the division, so the two-decimal rounding applies to the
            // summed score, not to the returned ratio.
            return ((float)Math.Round(iGet, 2) / iTotal);
        }

        /// <summary>
        /// Linear search over the held treasure maps by id. It returns on the first match, and an
        /// empty list gives false.
        /// </summary>
        public bool HasMap(TreasureMapEntry.TreasureMapID enMapID)
        {
            for (int i = 0; i < lxTreasureMaps.Count; i++)
            {
                if (lxTreasureMaps[i].enMapID == enMapID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Quest to mark as tracked after loading. None means nothing is tracked.
        /// </summary>
        public QuestCodex.QuestID enQuestIDToTrackUponLoad = QuestCodex.QuestID.None;

        /// <summary>
        /// At most one pending new-content marker per map location, since the location is the
        /// dictionary key.
        /// </summary>
        public Dictionary<MapView.Locations, NewContentAvailable> lxNewContentUnlocked = new Dictionary<MapView.Locations, NewContentAvailable>();

        /// <summary>
        /// Base for "new content here" markers. CheckForRemoval reports whether the player has
        /// since taken up the content, and Write and Read give each subtype a tag byte followed by
        /// its payload.
        /// </summary>
        public abstract class NewContentAvailable
        {
            /// <summary>
            /// True once the marked content has been obtained or completed. Every subtype checks
            /// this against global state, such as CAS.LocalPlayer or the session flags, not against
            /// the journal that holds it.
            /// </summary>
            public abstract bool CheckForRemoval();
            /// <summary>
            /// Must write the tag byte that Read expects for this subtype, followed by a payload of
            /// the same width Read consumes.
            /// </summary>
            public abstract void Write(BinaryWriter bw);

            /// <summary>
            /// Reads one tag byte and then that subtype's payload: tags 0 and 2 are followed by a
            /// UInt16, tags 1 and 3 by an Int32. The payload widths must match each subtype's
            /// Write, or every later read in the stream is misaligned.
            /// </summary>
            public static NewContentAvailable Read(BinaryReader br)
            {
                NewContentAvailable ret = null;
                // Reading past the end of the stream makes BinaryReader throw, so a truncated
                // record fails here.
                byte by = br.ReadByte();
                // Any tag other than 0 to 3 skips these branches, consumes only the tag byte, and
                // leaves ret null.
                if (by == 0)
                    ret = new NewQuestAvailable((QuestCodex.QuestID)br.ReadUInt16());
                else if (by == 1)
                    ret = new NewMonsterDropAvailable((ItemCodex.ItemTypes)br.ReadInt32());
                else if (by == 2)
                    ret = new NewTreasureAvailable((FlagCodex.FlagID)br.ReadUInt16());
                else if (by == 3)
                    ret = new NewCardAvailable((EnemyCodex.EnemyTypes)br.ReadInt32());

                // The caller gets null for an unknown tag and has to handle it.
                return ret;
            }
        }

        /// <summary>
        /// Marker for a new quest. It is removed once that quest shows up as completed in the local
        /// player's quest log.
        /// </summary>
        public class NewQuestAvailable : NewContentAvailable
        {
            public QuestCodex.QuestID enQuestID;

            public NewQuestAvailable(QuestCodex.QuestID enQuestID)
            {
                this.enQuestID = enQuestID;
            }

            /// <summary>
            /// Checks completion through CAS.LocalPlayer's journal, not the journal that owns this
            /// marker.
            /// </summary>
            public override bool CheckForRemoval()
            {
                return CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(enQuestID) != null;
            }

            /// <summary>
            /// Tag 0 followed by the quest id cast to UInt16, matching the ReadUInt16 in Read. Ids
            /// above 65535 would be cut down by the cast.
            /// </summary>
            public override void Write(BinaryWriter bw)
            {
                bw.Write((byte)0);
                bw.Write((UInt16)enQuestID);
            }
        }

        /// <summary>
        /// Marker for a new monster drop, removed once the item type is a key in the local player's
        /// inventory.
        /// </summary>
        public class NewMonsterDropAvailable : NewContentAvailable
        {
            public ItemCodex.ItemTypes enType;

            public NewMonsterDropAvailable(ItemCodex.ItemTypes enType)
            {
                this.enType = enType;
            }

            /// <summary>
            /// Only checks whether the inventory dictionary has the key; the stored value is not
            /// read.
            /// </summary>
            public override bool CheckForRemoval()
            {
                return CAS.LocalPlayer.xInventory.denxInventory.ContainsKey(enType);
            }

            /// <summary>
            /// Tag 1 followed by the item type as a 32-bit int, matching ReadInt32 in Read.
            /// </summary>
            public override void Write(BinaryWriter bw)
            {
                bw.Write((byte)1);
                bw.Write((int)enType);
            }
        }

        /// <summary>
        /// Marker for new treasure tied to a flag, removed once that flag is active in the game
        /// session's flag set.
        /// </summary>
        public class NewTreasureAvailable : NewContentAvailable
        {
            public FlagCodex.FlagID enFlag;

            public NewTreasureAvailable(FlagCodex.FlagID enFlag)
            {
                this.enFlag = enFlag;
            }

            /// <summary>
            /// Reads Program.game.xGameSessionData, not CAS.Flags or a player's journal.
            /// </summary>
            public override bool CheckForRemoval()
            {
                return Program.game.xGameSessionData.henActiveFlags.Contains(enFlag);
            }

            /// <summary>
            /// Tag 2 followed by the flag id as UInt16, the same width Read uses for tag 2.
            /// </summary>
            public override void Write(BinaryWriter bw)
            {
                bw.Write((byte)2);
                bw.Write((UInt16)enFlag);
            }
        }

        /// <summary>
        /// Marker for a new enemy card, removed once the enemy type is in the local player's card
        /// album.
        /// </summary>
        public class NewCardAvailable : NewContentAvailable
        {
            public EnemyCodex.EnemyTypes enType;

            public NewCardAvailable(EnemyCodex.EnemyTypes enType)
            {
                this.enType = enType;
            }

            /// <summary>
            /// Checks CAS.LocalPlayer's henCardAlbum, which may be a different object from this
            /// journal's own henCardAlbum.
            /// </summary>
            public override bool CheckForRemoval()
            {
                return CAS.LocalPlayer.xJournalInfo.henCardAlbum.Contains(enType);
            }

            /// <summary>
            /// Tag 3 followed by the enemy type as a 32-bit int, matching ReadInt32 in Read.
            /// </summary>
            public override void Write(BinaryWriter bw)
            {
                bw.Write((byte)3);
                bw.Write((int)enType);
            }
        }

        /// <summary>
        /// Each new journal starts with these three NPCs already known. The set ignores duplicate
        /// adds, so reloading known NPCs into it later does no harm.
        /// </summary>
        public Journal()
        {
            henKnownNPCs.Add(NPCCodex.NPCTypes.MrBag);
            henKnownNPCs.Add(NPCCodex.NPCTypes.Father);
            henKnownNPCs.Add(NPCCodex.NPCTypes.Chicken);
        }

        /// <summary>
        /// True only if every category's found count has reached its total. It calls
        /// GetCompletionOfLocation without bOverrideUnlocks, so totals that depend on unlocks count
        /// only what the player has already unlocked. A category with a total of 0 always passes,
        /// and a location with no handler passes every check.
        /// </summary>
        public bool LocationIsCompleted(MapView.Locations enLocation)
        {
            int cards = 0;
            int drops = 0;
            int secrets = 0;
            int quests = 0;
            int fishes = 0;
            int tCards = 0;
            int tDrops = 0;
            int tSecrets = 0;
            int tQuests = 0;
            int tFishs = 0;
            // All ten counters are out parameters that GetCompletionOfLocation zeroes first, so
            // the initial values above are never read.
            GetCompletionOfLocation(enLocation, out cards, out drops, out secrets, out quests, out fishes, out tCards, out tDrops, out tSecrets, out tQuests, out tFishs);
            // The comparison is "less than", so a found count above its total also passes.
            if (cards < tCards)
                return false;
            if (drops < tDrops)
                return false;
            if (secrets < tSecrets)
                return false;
            if (quests < tQuests)
                return false;
            if (fishes < tFishs)
                return false;
            return true;
        }

        /// <summary>
        /// Averages the found/total ratio over only those categories whose total is above zero. For
        /// example, cards 2 of 4 and quests 1 of 1, with no drops, secrets or fish, gives (0.5 +
        /// 1.0) / 2 = 0.75. Passing bOverrideUnlocks counts unlock-gated totals as if they were
        /// already unlocked.
        /// </summary>
        public float GetLocationCompletionInPercent(MapView.Locations enLocation, bool bOverrideUnlocks = false)
        {
            int cards = 0;
            int drops = 0;
            int secrets = 0;
            int quests = 0;
            int fishes = 0;
            int tCards = 0;
            int tDrops = 0;
            int tSecrets = 0;
            int tQuests = 0;
            int tFishs = 0;
            // Zeroed totals come back for any location with no handler in GetCompletionOfLocation,
            // which sends the method to the iTot == 0 case.
            GetCompletionOfLocation(enLocation, out cards, out drops, out secrets, out quests, out fishes, out tCards, out tDrops, out tSecrets, out tQuests, out tFishs, bOverrideUnlocks);
            int iTot = 0;
            float iPercentage = 0;

            // Categories with a zero or negative total are skipped entirely, so they neither add a
            // ratio nor raise the divisor.
            if (tCards > 0)
            {
                iTot++;
                // The float cast prevents integer division, which would make every partial ratio
                // 0.
                iPercentage += (float)cards / tCards;
            }
            if (tDrops > 0)
            {
                iTot++;
                iPercentage += (float)drops / tDrops;
            }
            if (tSecrets > 0)
            {
                iTot++;
                iPercentage += (float)secrets / tSecrets;
            }
            if (tQuests > 0)
            {
                iTot++;
                iPercentage += (float)quests / tQuests;
            }
            if (tFishs > 0)
            {
                iTot++;
                iPercentage += (float)fishes / tFishs;
            }
            // With no counted category the location reports 1, meaning complete, rather than
            // dividing by zero.
            if (iTot == 0)
                iPercentage = 1;
            else
                iPercentage /= iTot;
            return iPercentage;
        }

        /// <summary>
        /// Gives every location in the fixed list equal weight, whatever its size. It passes true
        /// for bOverrideUnlocks, so gated content counts toward the totals even before the player
        /// unlocks it. The result is the mean of the per-location values.
        /// </summary>
        public float GetCompletionOfAllLocations()
        {
            // Seventeen locations. Adding or removing one changes the divisor, and a location with
            // no handler in GetCompletionOfLocation adds a full 1.0 to the sum.
            List<MapView.Locations> enLocs = new List<MapView.Locations>()
            {
             MapView.Locations.EvergrindCity,
             MapView.Locations.EverelmeVost,
             MapView.Locations.EvergrindSouth,
             MapView.Locations.EvergrindWest,
             MapView.Locations.FlyingTemple_Temple,
             MapView.Locations.MountBloom,
             MapView.Locations.PillarMountains,
             MapView.Locations.PumpkinWoods,
             MapView.Locations.SantaFae,
             MapView.Locations.SeasonChangeTemple,
             MapView.Locations.StartingTon,
             MapView.Locations.TaiMing,
             MapView.Locations.Winterland,
             MapView.Locations.ZhamlaRuins,
             MapView.Locations.Desert,
             MapView.Locations.PortTown,
             MapView.Locations.GhostShip
            };

            float iPercentage = 0;
            foreach (MapView.Locations en in enLocs)
            {
                iPercentage += GetLocationCompletionInPercent(en, true);
            }
            // Divides by the list's own count, so the average stays right when the list is edited.
            iPercentage = iPercentage / enLocs.Count;

            return iPercentage;
        }

        /// <summary>
        /// Fills the found and total counts for cards, monster drops, secrets, quests and fish at
        /// one location. Each location branch hard-codes which flags, inventory items, quests, fish
        /// and enemies it checks. Card totals come from whether each listed enemy's description is
        /// in EnemyCodex.lxSortedCardEntries. Drop totals are the number of distinct item types
        /// across those enemies' loot tables, each found if it is an inventory key.
        /// bOverrideUnlocks adds totals or enemies that are otherwise gated behind flags or quests.
        /// Locations without a branch return all zeros.
        /// </summary>
        public void GetCompletionOfLocation(MapView.Locations enLocation, 
            out int iCardsFound, out int iDropsFound, out int iSecretsFound, out int iQuestsDone, out int iFishFound, 
            out int iTotalCards, out int iTotalDrops, out int iTotalSecrets, out int iTotalQuests, out int iTotalFish, bool bOverrideUnlocks = false)
        {
            // Out parameters must be assigned before returning, and the branches below only add to
            // these counters, so every one starts at zero.
            iCardsFound = 0;
            iDropsFound = 0;
            iSecretsFound = 0;
            iQuestsDone = 0;
            iFishFound = 0;
            iTotalCards = 0;
            iTotalDrops = 0;
            iTotalSecrets = 0;
            iTotalQuests = 0;
            iTotalFish = 0;

            // All journal and inventory checks below go through the local player, not necessarily
            // this journal's owner. The HasMap calls in some branches without the Player prefix
            // read this instance instead.
            PlayerView Player = CAS.LocalPlayer;

            // Separate from the else-if chain below, because StartingTon has no enemies, fish or
            // drops: just one quest and an optional secret.
            if (enLocation == MapView.Locations.StartingTon)
            {
                iTotalQuests = 1;
                // The secret counts toward the total only after the statue flag is set, or always
                // when overriding. The found check below does not depend on that flag.
                if (CAS.Flags.Contains(FlagCodex.FlagID._Decoration_PortalMasterStatue) || bOverrideUnlocks)
                    iTotalSecrets++;
                if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_StartingtonChickenCatcher) != null)
                    iQuestsDone++;
                // Found is driven by a different flag than the one that adds the total, so with
                // override off this can report 1 secret found out of a total of 0.
                if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_StartingtonChickenCatcherDone))
                    iSecretsFound++;
            }

            else
            {

                if (enLocation == MapView.Locations.PillarMountains)
                {
                    // Fixed totals: five fish and seven secrets. The seven flag checks below line
                    // up one-to-one with the secret total.
                    iTotalFish = 5;
                    iTotalSecrets = 7;

                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap01))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap04))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap02))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap18))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_PetScratcher))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Decoration_Purchase_HammockLocationDone))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Decoration_PortalMasterStatue_1))
                        iSecretsFound++;

                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Fishie))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Clam))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Mes))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Salmon))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Fatty))
                        iFishFound++;

                    // Candidate enemies for this location. Each contributes to the card total if
                    // it has a sorted card entry, and its loot table feeds the drop total.
                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Rabbi));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.GreenSlime));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Bee));

                    // A set, so an item that several enemies drop counts once toward the drop
                    // total.
                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        // Contains compares EnemyDescription objects. This relies on
                        // GetEnemyDescription returning the same instance, or an equal one, as the
                        // one stored in lxSortedCardEntries.
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        // Counted by enemy type whether or not the enemy added to the card total
                        // above, so found can run ahead of the total.
                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        // Collects every possible drop type, whatever its drop chance.
                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }
                    // Without the cat-collector flag one card is removed from the total, and
                    // override does not restore it. With three card entries the total goes from 3
                    // to 2. If none of the enemies had an entry, the total becomes -1, which
                    // GetLocationCompletionInPercent skips because it only counts totals above
                    // zero.
                    if (!CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_CatCollectorDone))
                        iTotalCards--;

                    // Each distinct drop type adds one to the total, and counts as found if the
                    // local player's inventory has that item as a key.
                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.EvergrindCity)
                {
                    // Base of eight secrets, which grows by 1, 1 and 3 through the flags below, up
                    // to 13 with override.
                    iTotalSecrets = 8;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_RetrieveMrsNorth) || bOverrideUnlocks)
                        iTotalSecrets++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_RetrieveMrsNorth_Accepted) || bOverrideUnlocks)
                        iTotalSecrets++;
                    // A single flag adds three secrets to the total at once.
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Arena_HighestEntry) || bOverrideUnlocks)
                        iTotalSecrets += 3;

                    // The quest total is the length of this list, built from three fixed quests
                    // plus up to three gated ones, so between 3 and 6.
                    List<QuestCodex.QuestID> enQuests = new List<QuestCodex.QuestID>();
                    enQuests.Add(QuestCodex.QuestID._MainLogLevel0_TreasureMap10);
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_Loremaster_Accepted) || bOverrideUnlocks)
                        enQuests.Add(QuestCodex.QuestID._SideQuest_Loremaster);
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_PainForGain_Solved) || bOverrideUnlocks)
                        enQuests.Add(QuestCodex.QuestID._SideQuest_RecipesForEveryone);
                    enQuests.Add(QuestCodex.QuestID._SideQuest_DeadlyToxin);
                    enQuests.Add(QuestCodex.QuestID._SideQuest_NPC_OrbForDrBoris);
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_RetrieveMrsNorth_Accepted) || bOverrideUnlocks)
                        enQuests.Add(QuestCodex.QuestID._SideQuest_MrsNorth_HisLetter);
                    // The count is taken after every gated quest has been added, so it matches the
                    // loop below one-to-one.
                    iTotalQuests = enQuests.Count;

                    foreach (QuestCodex.QuestID enID in enQuests)
                    {
                        if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(enID) != null)
                            iQuestsDone++;
                    }

                    // Secrets here mix inventory ownership, flags and a treasure map; each passing
                    // check adds one found, with no cap at the total.
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_FishingRod))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Hat_Eggshell))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Hat_PopeHat))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Hat_Crown))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Hat_ArenaHat))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap03))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap14))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SilverMap01))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_DrBorisBook))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_Balloon))
                        iSecretsFound++;
                    // Goes through Player.xJournalInfo, the local player's journal, not this
                    // instance.
                    if (Player.xJournalInfo.HasMap(TreasureMapEntry.TreasureMapID.TreasureMap10_Ugras))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Furniture_Decoration_Balloon_Promotional))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Shield_BookShield))
                        iSecretsFound++;

                    // Same card and drop counting as the other locations, over this location's
                    // three enemies.
                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.GundamMain));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.PapaSlime));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.PhaseMan));

                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.EverelmeVost)
                {
                    // Five fish and a single secret tied to one decoration flag.
                    iTotalFish = 5;
                    iTotalSecrets = 1;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Decoration_AppleTree))
                        iSecretsFound++;

                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_SeaHorse))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Mes))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Eel))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Crabby))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_FishieGreen))
                        iFishFound++;


                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Rabbi));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Blomma));
                    // RedSlime joins the enemy list, and with it the card and drop totals, only
                    // after the slime quest is complete, or when overriding.
                    if (CAS.IsQuestCompleted(QuestCodex.QuestID._SideQuest_OneMeaslySlime) || bOverrideUnlocks)
                        lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.RedSlime));

                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.EvergrindWest)
                {
                    // One base quest plus one gated quest, and two secrets that are checked as
                    // inventory items.
                    iTotalQuests = 1;
                    iTotalSecrets = 2;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_ChickenSavior) != null)
                        iQuestsDone++;
                    // The second quest adds to the total only after it is accepted, or when
                    // overriding. Its completion check lives inside the same block, so it can
                    // never count as found without also counting in the total.
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_SpittingInTheCoolAid_Accepted) || bOverrideUnlocks)
                    {
                        iTotalQuests++;
                        // Uses CAS.IsQuestCompleted here instead of the quest-log lookup used for
                        // the first quest.
                        if (CAS.IsQuestCompleted(QuestCodex.QuestID._SideQuest_BloomyBarnBrawl))
                            iQuestsDone++;
                    }
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_JuicyApple))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_GoldenCarrot))
                        iSecretsFound++;

                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Rabbi));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Boar));
                    if (CAS.IsQuestCompleted(QuestCodex.QuestID._SideQuest_OneMeaslySlime) || bOverrideUnlocks)
                        lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.RedSlime));

                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.EvergrindSouth)
                {
                    // Fixed totals of five fish and seven secrets. One more secret, together with
                    // one quest, comes from the invitation flag below.
                    iTotalFish = 5;
                    iTotalSecrets = 7;

                    // Holds the quests to check. Its length becomes the quest total, so this
                    // location has between zero and two quests.
                    List<QuestCodex.QuestID> lenDone = new List<QuestCodex.QuestID>();
                    if (CAS.Flags.Contains(FlagCodex.FlagID._ZhamlaWorm_Invitation_Looted) || bOverrideUnlocks)
                    {
                        lenDone.Add(QuestCodex.QuestID._MainLogLevel0_EnterTheGorge);
                        iTotalSecrets++;
                    }
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_RetrieveMrsNorth) || bOverrideUnlocks)
                        lenDone.Add(QuestCodex.QuestID._SideQuest_AmalgamatedHypnotisQuest);
                    // With neither flag set and override off the total is 0, and
                    // GetLocationCompletionInPercent leaves quests out of the average.
                    iTotalQuests = lenDone.Count;

                    foreach (QuestCodex.QuestID enID in lenDone)
                    {
                        if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(enID) != null)
                            iQuestsDone++;
                    }

                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_SeaHorse))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Mes))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Eel))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Crabby))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_FishieGreen))
                        iFishFound++;

                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap16))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap15))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_AngelsThirst_MonkeyDone))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Bow_WoodenBow))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._KeyItem_Quiver))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap17))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Decoration_Purchase_HammockEvergrindDone))
                        iSecretsFound++;
                    // Calls this instance's HasMap rather than Player.xJournalInfo.HasMap.
                    if (HasMap(TreasureMapEntry.TreasureMapID.TreasureMap09_Fertilizer))
                        iSecretsFound++;

                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Rabbi));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Boar));
                    if (CAS.IsQuestCompleted(QuestCodex.QuestID._SideQuest_OneMeaslySlime) || bOverrideUnlocks)
                        lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.RedSlime));

                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.ZhamlaRuins)
                {
                    // A single secret and nothing else, so this location's percentage equals that
                    // one secret: 0 or 1.
                    iTotalSecrets = 1;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SilverMap03))
                        iSecretsFound++;
                }
                else if (enLocation == MapView.Locations.PumpkinWoods)
                {
                    // Two base quests plus one gated quest. All three completion checks below run
                    // whatever the gate says, so found can be 3 while the total is 2.
                    iTotalQuests = 2;
                    iTotalFish = 5;
                    iTotalSecrets = 8;
                    // The same "accepted" flag also raises the secret totals at
                    // FlyingTemple_Temple, Winterland and TaiMing.
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_ScarySleep_Accepted) || bOverrideUnlocks)
                        iTotalQuests++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_CookingWitchCandy) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_PhaseOff) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_LeafingHome) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_DeadFish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_FrankenFish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Zombiefish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Vampirefish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Ghostfish))
                        iFishFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap05))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap06))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap07))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap08))
                        iSecretsFound++;
                    // Calls this instance's HasMap, like the EvergrindSouth branch.
                    if (HasMap(TreasureMapEntry.TreasureMapID.TreasureMap08))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Decoration_LovestoneWood))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Entrance_SantaFae))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_BBQ))
                        iSecretsFound++;

                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Pumpkin));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.PyroPumpkin));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Scarecrow));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Halloweed));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Ghosty));


                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.FlyingTemple_Temple)
                {
                    // Seven base secrets, plus one from the accepted flag and two from the
                    // completed quest, for up to ten with override.
                    iTotalSecrets = 7;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_ScarySleep_Accepted) || bOverrideUnlocks)
                        iTotalSecrets++;
                    // Adds two secrets at once when the quest is complete, checked through
                    // CAS.IsQuestCompleted.
                    if (CAS.IsQuestCompleted(QuestCodex.QuestID._SideQuest_PhaseOff) || bOverrideUnlocks)
                        iTotalSecrets += 2;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap09))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_Hammock))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_Hammock2))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_Candelabra1))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_Candelabra2))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SilverMap06))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SilverMap07))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SilverMap08))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap26))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_SkyTempleDone))
                        iSecretsFound++;

                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.BrawlerBot));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Pecko));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Guardian));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Wisp));


                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.Winterland)
                {
                    // Five fish are counted before the quest and secret totals are set. The order
                    // does not matter because each counter is independent.
                    iTotalFish = 5;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Yetish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Penguish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Fishstick))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Icefish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_SnowFish))
                        iFishFound++;



                    // Three fixed quests, and five base secrets plus one gated by the accepted
                    // flag.
                    iTotalQuests = 3;
                    iTotalSecrets = 5;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_ScarySleep_Accepted) || bOverrideUnlocks)
                        iTotalSecrets++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_PoorThanksgiving) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_TheGoblinGrinch) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_SplitTheBill) != null)
                        iQuestsDone++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap11))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap12))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap13))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Decoration_BroomHole))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Entrance_TaiMingDone))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_PetBed))
                        iSecretsFound++;


                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.FrostlingScoundrel));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.FrostlingRogue));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Yeti));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.BlueSlime));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.GiftBoxMelee));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.GiftBoxRanged));


                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.SantaFae)
                {
                    // A single quest and no other category, so the percentage is 0 or 1.
                    iTotalQuests = 1;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_FaerlyBrave) != null)
                        iQuestsDone++;
                }
                else if (enLocation == MapView.Locations.SeasonChangeTemple)
                {
                    // Five secrets, one flag for each check below.
                    iTotalSecrets = 5;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_GraveCandleBlue))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_GraveCandleOrange))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_GraveCandleRed))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_GraveCandleSeaGreen))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_GraveCandleYellow))
                        iSecretsFound++;

                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.SeasonKnight_Autumn));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.SeasonKnight_Summer));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.SeasonKnight_Winter));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.SeasonMage_Winter));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.SeasonMage_Summer));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.SeasonMage_Autumn));


                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    // This loop only gathers loot types. Cards at this location come from the two
                    // fixed card entries below, not from lxSortedCardEntries.
                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    // A fixed card total of 2, because the six season enemies share two card
                    // entries, one for the mages and one for the knights.
                    iTotalCards = 2;
                    if (Player.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.SeasonMage_CardEntry))
                        iCardsFound++;
                    if (Player.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.SeasonKnight_CardEntry))
                        iCardsFound++;

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.MountBloom)
                {
                    // Five fish, three quests and thirteen secrets. The thirteen flag checks below
                    // line up with the secret total.
                    iTotalFish = 5;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Rockfish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Goldfish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Crystalfish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Anglerfish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Mossfish))
                        iFishFound++;

                    iTotalQuests = 3;
                    iTotalSecrets = 13;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_SteveGetsFired) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_PetDetective) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_CrystalClear) != null)
                        iQuestsDone++;

                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap19))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Anvil_QuestVendingStatu))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Anvil_AnvilBelly))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Anvil_SpireLocked))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Anvil_BigBirdLoisLocked))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Anvil_InOneOutTheOtherLocked))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Anvil_GuldSteeveLocked))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Anvil_AnvilCapDone))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Anvil_StealTheSparkDone))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Anvil_IceCreamDone))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Anvil_FinacialPlanDone))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap10))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Anvil_EchoChamberDone))
                        iSecretsFound++;


                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.MtBloom_Larva));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.MtBloom_Shroom));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.MtBloom_PoisonFlower));


                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.TaiMing)
                {
                    // Nine base secrets plus one gated by the accepted flag. Every check below is
                    // inventory ownership of a specific item.
                    iTotalSecrets = 9;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SideQuest_ScarySleep_Accepted) || bOverrideUnlocks)
                        iTotalSecrets++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Misc_TaiMing_WornSoldierDoll))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._OneHanded_AncientFan))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Facegear_NohMask))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Furniture_Decoration_Bonsai))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._TwoHanded_LumberAxe))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Furniture_Decoration_SakuraBonsai))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Shield_Shiidu))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._TwoHanded_AngelsThirst))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Armor_PurpleKimono))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._OneHanded_EmptyBottle))
                        iSecretsFound++;

                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.TimeTemple_Echo));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.TimeTemple_Statue));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.TimeTemple_Worm));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.TimeTemple_Moss));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.TimeTemple_Monkey));


                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.Desert)
                {
                    // Five fish, three quests and four secrets.
                    iTotalFish = 5;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_SandShark))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Starfish))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Stingray))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Shrimp))
                        iFishFound++;
                    if (Player.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Cactish))
                        iFishFound++;


                    iTotalQuests = 3;
                    iTotalSecrets = 4;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_IceCreamRun) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_FinderKeepsHers) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_TheLostCatPic) != null)
                        iQuestsDone++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap20))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_CrateWithH0le))
                        iSecretsFound++;
                    // Only one secret is counted, and only once all three bronze map flags are
                    // set.
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap23) && CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap24) && CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap25))
                        iSecretsFound++;
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Furniture_Decoration_AmbienceBox))
                        iSecretsFound++;

                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Desert_Solem));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Desert_Cacute));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Desert_OrangeSlime));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Desert_Bird));
                    // Uses the combined card entry that AddKillCount folds the desert vegetable
                    // enemies into, so its card and loot table stand in for that whole group here.
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.Desert_VegetableCardEntry));


                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
                else if (enLocation == MapView.Locations.PortTown)
                {
                    // No fish and no enemy list, so only quests and secrets count toward this
                    // location's percentage.
                    iTotalFish = 0;
                    iTotalQuests = 5;
                    iTotalSecrets = 6;
                    // Five fixed quests plus one after the crystal quest is done, or when
                    // overriding. The six completion checks below are not gated, so found can
                    // exceed the total when the gate is closed.
                    if (CAS.IsQuestCompleted(QuestCodex.QuestID._SideQuest_CrystalClear) || bOverrideUnlocks)
                        iTotalQuests++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_GoneWithTheWind) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_TheMuseumIsClosed) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_Vanjie) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_GroceryRun) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_ForMostExposure) != null)
                        iQuestsDone++;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_CareerChange) != null)
                        iQuestsDone++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap21))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._BronzeMap22))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_HammockPortMaid))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Decoration_PortalMasterStatue_2))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Purchase_Entrance_GhostShipDone))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_PhotoChecked))
                        iSecretsFound++;
                }
                else if (enLocation == MapView.Locations.GhostShip)
                {
                    // One quest and seven secrets, the seven checks below being six flags and one
                    // inventory item.
                    iTotalQuests = 1;
                    iTotalSecrets = 7;
                    if (Player.xJournalInfo.xQuestLog.FindCompletedQuestByEnum(QuestCodex.QuestID._SideQuest_TheSpectralBall_MK3) != null)
                        iQuestsDone++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SilverMap19))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SilverMap20))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SilverMap23))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SilverMap21))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._SilverMap22))
                        iSecretsFound++;
                    // This secret is inventory ownership rather than a flag.
                    if (Player.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Accessory_RestlessSpirit))
                        iSecretsFound++;
                    if (CAS.Flags.Contains(FlagCodex.FlagID._Furiture2_PlushDead))
                        iSecretsFound++;

                    // The four ghost ship enemies feed the usual card and distinct-drop counts.
                    List<EnemyDescription> lxPossibleEnemies = new List<EnemyDescription>();
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.GhostShip_Crabby));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.GhostShip_Hauntie));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.GhostShip_Skeleton));
                    lxPossibleEnemies.Add(EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.GhostShip_Wizard));


                    HashSet<ItemCodex.ItemTypes> hetAllTypes = new HashSet<ItemCodex.ItemTypes>();

                    foreach (EnemyDescription xEnemy in lxPossibleEnemies)
                    {
                        if (EnemyCodex.lxSortedCardEntries.Contains(xEnemy))
                            iTotalCards++;

                        if (Player.xJournalInfo.henCardAlbum.Contains(xEnemy.enType))
                            iCardsFound++;

                        foreach (DropChance drop in xEnemy.lxLootTable)
                        {
                            hetAllTypes.Add(drop.enItemToDrop);
                        }
                    }

                    foreach (ItemCodex.ItemTypes x in hetAllTypes)
                    {
                        iTotalDrops++;
                        if (Player.xInventory.denxInventory.ContainsKey(x))
                            iDropsFound++;
                    }
                }
            }
        }

        /// <summary>
        /// Reports pet progress as a total and a found count, both out parameters.
        /// </summary>
        public void GetPetCompletion(out int iTotal, out int iFound)
        {
            // The base total of 7 rises to 8 only once Pet_Bee is owned, so that pet raises the
            // total when obtained. For example, owning Pet_Bee and three other pets gives a total
            // of 8 with 4 found.
            iTotal = 7;
            if (denxOwnedPets.ContainsKey(NPCCodex.NPCTypes.Pet_Bee))
                iTotal++;

            // Found is simply the number of owned pets, so any pet type in the dictionary counts,
            // even one outside the expected set.
            iFound = denxOwnedPets.Count;
        }

        /// <summary>
        /// The treasure total is a fixed 16. Found is the number of entries in lenFoundTreasures,
        /// which is a List, so duplicate ids each count.
        /// </summary>
        public void GetTreasureCompletion(out int iTotal, out int iFound)
        {
            iTotal = 16;
            iFound = lenFoundTreasures.Count;
        }
    }
}
