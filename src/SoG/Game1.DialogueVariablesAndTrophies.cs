/*
 * Expands placeholder tokens in dialogue text and checks trophy conditions for the local player.
 * Dialogue_ParseVariables first replaces bracketed tokens such as [BR] and player names with live
 * values. It then fills in tokens tied to the current level's zone, and finally rewrites each
 * |...| conditional block by passing it to Dialogue_ParseVariables_ReplaceBlock. That method walks
 * semicolon-separated key=value entries and returns the value of the first entry whose condition
 * holds for the main character, the local player or the party, using Dialogue_DeterminePartyComp
 * for the gender make-up tests. _Trophies_CheckTrophy is separate: it skips trophies already
 * awarded, sends roguelike mode elsewhere, and otherwise awards a trophy once journal counts,
 * caught fish or gold reach a fixed threshold.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Every substitution is a plain String.Replace, so a token that does not appear costs
        /// nothing. A token whose zone branch is not taken stays in the text as written. All
        /// bracket tokens are replaced over the whole string before any |...| block is resolved, so
        /// tokens written inside a block's values are already expanded when the block is chosen.
        /// </summary>
        public System.String Dialogue_ParseVariables(System.String p_sString)
        {
            System.String str = p_sString;
            // flag is never cleared, so the block loop at the end ends only through its break.
            bool flag = true;
            str = str.Replace("[BR]", "\n");
            str = str.Replace("[MAINCHARACTER]", this.xGameSessionData.xMainCharacter.sNetworkNickname);
            str = str.Replace("[LOCALCHARACTER]", this.xLocalPlayer.sNetworkNickname);
            // Player numbers are zero-based here: number 1 fills [PLAYER2], 2 fills [PLAYER3] and
            // 3 fills [PLAYER4].
            str = str.Replace("[PLAYER2]", this._Dialogue_GetPlayerNameByNumber(1));
            str = str.Replace("[PLAYER3]", this._Dialogue_GetPlayerNameByNumber(2));
            str = str.Replace("[PLAYER4]", this._Dialogue_GetPlayerNameByNumber(3));
            str = str.Replace("[GOLD+1]", (this.xLocalPlayer.xInventory.GetMoney() + 1).ToString());
            // [GOLD1] shows the local gold plus one, raised to at least 10000. For example, 250
            // gold gives 251, which becomes 10000, while 15000 gold gives 15001 unchanged.
            int iGold = this.xLocalPlayer.xInventory.GetMoney() + 1;
            if (iGold < 10000)
                iGold = 10000;
            System.String sGoldText = iGold.ToString();
            // In any networked role the computed figure is discarded and the fixed text "10 000"
            // is shown instead.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                sGoldText = "10 000";
            str = str.Replace("[GOLD1]", sGoldText);
            str = str.Replace("[FERTILIZER]", this.xLocalPlayer.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_Fertilizer).ToString());
            // Only one of the zone branches in this else-if chain runs. The roguelike game-mode
            // branch at the end is reached only when the zone matches none of them.
            if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindFields_South)
            {
                // This zone expects the bagman stored under key 0 to be an ArcherGameBagman; any
                // other type makes the as-cast null and the score read fails.
                System.String sBowScore = (this.xEntityMaster.dbyxBagmen[0] as Bagmen.ArcherGameBagman).iCurrentScore.ToString();
                str = str.Replace("[BOWSCORE]", sBowScore);
                // [BOW1] through [BOW5] map to the upgrade costs for levels 2 through 6, so [BOWn]
                // is the price of reaching level n+1.
                str = str.Replace("[BOW1]", SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel2).ToString());
                str = str.Replace("[BOW2]", SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel3).ToString());
                str = str.Replace("[BOW3]", SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel4).ToString());
                str = str.Replace("[BOW4]", SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel5).ToString());
                str = str.Replace("[BOW5]", SpellVariable.GetInt(SpellVariable.Handle.Equipment_Bow_UpgradeCostLevel6).ToString());
            }
            else if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Festival)
            {
                // Without the rival NPC the method returns at once, so no later step runs,
                // including the SLIME and weekday tokens and the |...| block resolution.
                if (!this.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Main_Rival))
                    return str;
                SoG.NPC npc = (this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Rival] as SoG.NPC);
                // Polarn is read through the indexer without a ContainsKey check, so it must be
                // registered whenever the rival is.
                SoG.NPC polarn = (this.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Polarn] as SoG.NPC);
                SoG.PlayerView playerView = null;
                Bagmen.FestivalInEvergrindBagman festivalInEvergrindBagman = (this.xEntityMaster.dbyxBagmen[0] as Bagmen.FestivalInEvergrindBagman);
                // Uses the stored "AGCOUNT" value when present and 12 otherwise.
                str = str.Replace("[AGCOUNT]", (this.xGameSessionData.dsfArbitraryPersistentValues.ContainsKey("AGCOUNT") ? (System.Int32)this.xGameSessionData.dsfArbitraryPersistentValues["AGCOUNT"] : 12).ToString());
                // Race placement names are filled in only while the running bag is in state 2; in
                // any other state the race tokens stay in the text.
                if (festivalInEvergrindBagman.xRunningBag.iState == 2)
                {
                    str = str.Replace("[RACEWINNER]", festivalInEvergrindBagman.xRunningBag.GetNameOfPlacement(1));
                    str = str.Replace("[RACE2]", festivalInEvergrindBagman.xRunningBag.GetNameOfPlacement(2));
                    str = str.Replace("[RACE3]", festivalInEvergrindBagman.xRunningBag.GetNameOfPlacement(3));
                    str = str.Replace("[RACE4]", festivalInEvergrindBagman.xRunningBag.GetNameOfPlacement(4));
                    str = str.Replace("[RACE5]", festivalInEvergrindBagman.xRunningBag.GetNameOfPlacement(5));
                    // The last place is the placement equal to the winner list's length, so a list
                    // of 6 entries gives placement 6.
                    str = str.Replace("[RACELAST]", festivalInEvergrindBagman.xRunningBag.GetNameOfPlacement(festivalInEvergrindBagman.xRunningBag.lxWinnerList.Count));
                }
                System.String sValue;
                // Each player slot from 0 to 3 fills its own [FISH_Pn] token. An empty slot
                // returns null, and its token is left untouched.
                if ((playerView = this._Player_GetPlayerViewByNumber(0, true)) != null)
                {
                    System.Int32 iFishCount = festivalInEvergrindBagman.xFishingBag.TryGetFishCount(playerView.xEntity);
                    sValue = iFishCount.ToString();
                    str = str.Replace("[FISH_P1]", sValue);
                }
                if ((playerView = this._Player_GetPlayerViewByNumber(1, true)) != null)
                {
                    System.Int32 iFishCount = festivalInEvergrindBagman.xFishingBag.TryGetFishCount(playerView.xEntity);
                    sValue = iFishCount.ToString();
                    str = str.Replace("[FISH_P2]", sValue);
                }
                if ((playerView = this._Player_GetPlayerViewByNumber(2, true)) != null)
                {
                    System.Int32 iFishCount = festivalInEvergrindBagman.xFishingBag.TryGetFishCount(playerView.xEntity);
                    sValue = iFishCount.ToString();
                    str = str.Replace("[FISH_P3]", sValue);
                }
                if ((playerView = this._Player_GetPlayerViewByNumber(3, true)) != null)
                {
                    System.Int32 iFishCount = festivalInEvergrindBagman.xFishingBag.TryGetFishCount(playerView.xEntity);
                    sValue = iFishCount.ToString();
                    str = str.Replace("[FISH_P4]", sValue);
                }
                // The rival NPC's catch fills [MARINOFISH] and Polarn's fills [LUKEFISH]. Both use
                // the same TryGetFishCount lookup as the players.
                System.Int32 iFishCount2 = festivalInEvergrindBagman.xFishingBag.TryGetFishCount(npc);
                sValue = iFishCount2.ToString();
                str = str.Replace("[MARINOFISH]", sValue);
                System.Int32 iFishCount3 = festivalInEvergrindBagman.xFishingBag.TryGetFishCount(polarn);
                sValue = iFishCount3.ToString();
                str = str.Replace("[LUKEFISH]", sValue);
                // The winner is resolved only when the fishing bag is in state 100.
                if (festivalInEvergrindBagman.xFishingBag.iState == 100)
                {
                    WorldActor worldActor;
                    festivalInEvergrindBagman.xFishingBag.GetWinner(out worldActor);
                    // Any NPC winner is shown with the "Marino" library name. Any other winner is
                    // treated as a PlayerEntity and shown with its owner's nickname.
                    if (worldActor is SoG.NPC)
                        sValue = CAS.GetLibraryText("NPCNames", "Marino");
                    else
                        sValue = (worldActor as SoG.PlayerEntity).Owner.sNetworkNickname;
                    str = str.Replace("[WINNER]", sValue);
                }
            }
            else if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main)
            {
                str = str.Replace("[HOUSEPRICE]", SpellVariable.GetInt(SpellVariable.Handle.Misc_HousePrice).ToString());
                str = str.Replace("[FLASK2]", SpellVariable.GetInt(SpellVariable.Handle.Misc_Potion_CostToBuySecond).ToString());
                // Same "AGCOUNT" lookup with a fallback of 12 as in the festival branch.
                str = str.Replace("[AGCOUNT]", (this.xGameSessionData.dsfArbitraryPersistentValues.ContainsKey("AGCOUNT") ? (System.Int32)this.xGameSessionData.dsfArbitraryPersistentValues["AGCOUNT"] : 12).ToString());
            }
            else if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindArenaReception)
            {
                // The reward indices do not follow token order: [EGG] reads entry 0, [POPE] entry
                // 1, [CROWN] entry 2 and [ARENA] entry 3.
                str = str.Replace("[ARENA]", ChallengeMenu.lxRewards[3].iRequiredPoints.ToString());
                str = str.Replace("[CROWN]", ChallengeMenu.lxRewards[2].iRequiredPoints.ToString());
                str = str.Replace("[EGG]", ChallengeMenu.lxRewards[0].iRequiredPoints.ToString());
                str = str.Replace("[POPE]", ChallengeMenu.lxRewards[1].iRequiredPoints.ToString());
            }
            else if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.FlyingTemple_TanniesCourse)
                str = str.Replace("[FASTTIME]", SpellVariable.GetInt(SpellVariable.Handle.Misc_TannieCourseFastTime).ToString());
            else if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.Desert_MidBot)
                str = str.Replace("[ROSEGOLD]", SpellVariable.GetInt(SpellVariable.Handle.Misc_DesertRosePrice).ToString());
            else if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.Desert_PortTown)
            {
                str = str.Replace("[ICEPRICE]", SpellVariable.GetInt(SpellVariable.Handle.Misc_IceCreamPrice).ToString());
                str = str.Replace("[TELEPAD]", SpellVariable.GetInt(SpellVariable.Handle.Misc_PortMonnaieTelepadPrice).ToString());
                str = str.Replace("[FERTGOLD]", SpellVariable.GetInt(SpellVariable.Handle.Misc_TripFertilizerPrice).ToString());
                // The presence of [F1] alone decides whether all five flavour tokens are replaced.
                // Each call reads the bagman under key 0 as a DesertPortTownBagman.
                if (str.Contains("[F1]"))
                {
                    str = str.Replace("[F1]", (this.xEntityMaster.dbyxBagmen[0] as Bagmen.DesertPortTownBagman).GetNameOfIceCream(0));
                    str = str.Replace("[F2]", (this.xEntityMaster.dbyxBagmen[0] as Bagmen.DesertPortTownBagman).GetNameOfIceCream(1));
                    str = str.Replace("[F3]", (this.xEntityMaster.dbyxBagmen[0] as Bagmen.DesertPortTownBagman).GetNameOfIceCream(2));
                    str = str.Replace("[F4]", (this.xEntityMaster.dbyxBagmen[0] as Bagmen.DesertPortTownBagman).GetNameOfIceCream(3));
                    str = str.Replace("[F5]", (this.xEntityMaster.dbyxBagmen[0] as Bagmen.DesertPortTownBagman).GetNameOfIceCream(4));
                }
            }
            else if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia)
            {
                // May be null when no ArcadiaBagman exists; it is used only in the [EGGO block,
                // which checks for null first.
                Bagmen.ArcadiaBagman firstRogueLikeBagman = this._EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>();
                str = str.Replace("[GOLD]", this._RogueLike_CalculateValueOfProgressInGold().ToString());
                // The multiplier is shown as a rounded percentage, so 1.25 becomes 125.
                str = str.Replace("[MULTI]", ((System.Int32)System.Math.Round(this.xGameSessionData.xRogueLikeSession.fMultiplayerOstron * 100f)).ToString());
                str = str.Replace("[LURECOST]", SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetLureCost).ToString());
                str = str.Replace("[PETINCREASE]", SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_AllowedPetsPerLevel).ToString());
                // The price grows linearly with the pet size level: base + step × (level − 1).
                // With base 100, step 50 and level 3 this gives 100 + 50 × 2 = 200. The byte level
                // is promoted to int before the subtraction.
                str = str.Replace("[INCREASECOST]", (SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_BaseCost) + SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_CostIncreasePerStep) * (CAS.LocalRogueLikeData.byPetSizeLevel - 1)).ToString());
                str = str.Replace("[MaxR]", SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_CinemaRecentSaved).ToString());
                str = str.Replace("[MaxB]", SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_CinemaHiScoreSaved).ToString());
                str = str.Replace("[INSG]", SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaBank_KeptGoldPerUpgradeLevelInPCT).ToString());
                // The custom format inserts a literal space before the last three digits, so 25000
                // renders as "25 000".
                str = str.Replace("[INUP]", SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaBank_CostForInsuranceUpgrade).ToString("### ###"));
                // The check uses the prefix "[PART1", and when it matches both parts are drawn.
                // Next(6)+1 yields 1 to 6, giving keys ending in 01 to 06, and the two parts are
                // drawn independently.
                if (str.Contains("[PART1"))
                {
                    System.String sPart1 = CAS.GetLibraryText("DialogueSnippets", "MasterJiChallengeCleared_FirstPart0" + (CAS.RandomInVisual.Next(6) + 1).ToString());
                    System.String sPart2 = CAS.GetLibraryText("DialogueSnippets", "MasterJiChallengeCleared_SecondPart0" + (CAS.RandomInVisual.Next(6) + 1).ToString());
                    str = str.Replace("[PART1]", sPart1);
                    str = str.Replace("[PART2]", sPart2);
                }
                // The egg lookup needs the Arcadia bagman's inspected egg ID, so it is skipped
                // when that bagman is absent.
                if (str.Contains("[EGGO") && firstRogueLikeBagman != null)
                {
                    // "someone else" remains when the egg is not found among those currently
                    // hatching, or when its owner's player slot is empty.
                    System.String sOwner = "someone else";
                    PetEgg roguelikeEgg = CAS.WorldRogueLikeData.GetEgg(CAS.RogueLikeSession.lxCurrentlyHatchingEggs, firstRogueLikeBagman.iInspectedEggID);
                    if (roguelikeEgg != null)
                    {
                        // The egg's byPlayerOwner is used directly as the player number for the
                        // view lookup.
                        SoG.PlayerView playerView = this._Player_GetPlayerViewByNumber(roguelikeEgg.byPlayerOwner, true);
                        if (playerView != null)
                            sOwner = playerView.sNetworkNickname;
                    }
                    str = str.Replace("[EGGOWNER]", sOwner);
                }
            }
            else if (CAS.GameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                str = str.Replace("[DRAGONEGG]", SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_DragonEggCost).ToString());
                str = str.Replace("[ABOW1]", SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost01).ToString());
                str = str.Replace("[ABOW2]", SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost02).ToString());
                str = str.Replace("[ABOW3]", SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadeMode_BowUpgradeCost03).ToString());
                // [HPPRICE] is the cost at the merchant's current index. It stays unreplaced when
                // no such merchant exists.
                Bagmen.ShadierMerchantInRoguelikeBagman smirb = this._EntityMaster_GetBagmanOfType<Bagmen.ShadierMerchantInRoguelikeBagman>();
                if (smirb != null)
                    str = str.Replace("[HPPRICE]", smirb.liItemCosts[smirb.byCurrentIndex].ToString());
            }
            // This test and the weekday test below stand outside the zone chain, so they run after
            // whichever zone branch was taken.
            if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.MountBloom_OutsideRight)
                str = str.Replace("[SLIME]", SpellVariable.GetInt(SpellVariable.Handle.Misc_RequiredSlimeForAltar).ToString());
            if (this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.WinterLand_ToyFactory_BossRoom)
            {
                // DayOfWeek counts Sunday as 0, and adding 6 mod 7 shifts the count so that Monday
                // is 0 and Sunday is 6. Monday gives (1+6)%7 = 0, and Sunday gives (0+6)%7 = 6,
                // which falls to the final else. The value comes from the machine's local clock.
                System.Int32 iDay = ((System.Int32)System.DateTime.Now.DayOfWeek + 6) % 7;
                System.String sToday;
                System.String sYesterday;
                if (iDay == 0)
                {
                    sToday = CAS.GetLibraryText("RandomWords", "Monday");
                    sYesterday = CAS.GetLibraryText("RandomWords", "Sunday");
                }
                else if (iDay == 1)
                {
                    sToday = CAS.GetLibraryText("RandomWords", "Tuesday");
                    sYesterday = CAS.GetLibraryText("RandomWords", "Monday");
                }
                else if (iDay == 2)
                {
                    sToday = CAS.GetLibraryText("RandomWords", "Wednesday");
                    sYesterday = CAS.GetLibraryText("RandomWords", "Tuesday");
                }
                else if (iDay == 3)
                {
                    sToday = CAS.GetLibraryText("RandomWords", "Thursday");
                    sYesterday = CAS.GetLibraryText("RandomWords", "Wednesday");
                }
                else if (iDay == 4)
                {
                    sToday = CAS.GetLibraryText("RandomWords", "Friday");
                    sYesterday = CAS.GetLibraryText("RandomWords", "Thursday");
                }
                else if (iDay == 5)
                {
                    sToday = CAS.GetLibraryText("RandomWords", "Saturday");
                    sYesterday = CAS.GetLibraryText("RandomWords", "Friday");
                }
                else
                {
                    sToday = CAS.GetLibraryText("RandomWords", "Sunday");
                    sYesterday = CAS.GetLibraryText("RandomWords", "Saturday");
                }
                str = str.Replace("[TODAY]", sToday);
                str = str.Replace("[YESTERDAY]", sYesterday);
            }
            // Each pass takes the first '|' and the next '|' after it, replaces that whole span,
            // pipes included, with the chosen value, and searches again from the start. For "Hi
            // |mc_boy=sir;else=madam|!" the span is "|mc_boy=sir;else=madam|". The loop stops once
            // fewer than two pipes remain, so a lone '|' stays in the text.
            while (flag)
            {
                System.Int32 iStartIndex = str.IndexOf('|');
                // When no '|' exists, the search starts at index 0 and also returns -1, so the
                // check below ends the loop.
                System.Int32 iEndIndex = str.IndexOf('|', iStartIndex + 1);
                if (iStartIndex == -1 || iEndIndex == -1)
                    break;
                // The span is inclusive of both pipes, which is why the length is end − start + 1.
                String origRule = str.Substring(iStartIndex, iEndIndex - iStartIndex + 1);
                var newRule = this.Dialogue_ParseVariables_ReplaceBlock(origRule);

                str = str.Remove(iStartIndex, iEndIndex - iStartIndex + 1);
                str = str.Insert(iStartIndex, newRule);
            }
            return str;
        }
        
        /// <summary>
        /// The block is expected to arrive with its surrounding pipes and to hold entries such as
        /// "key=value;key=value". Entries are tested in order, and the first whose condition holds
        /// supplies the result. Unknown keys never match and are skipped. If nothing matches and no
        /// "else" entry is present, the block becomes an empty string.
        /// </summary>
        public System.String Dialogue_ParseVariables_ReplaceBlock(System.String p_sBlock)
        {
            System.String sEntry = "";
            System.String sKey = "";
            System.String sValue = "";
            bool flag = true;
            // Drops the opening '|'; the closing '|' is dropped when the last entry is cut out
            // below.
            p_sBlock = p_sBlock.Substring(1);
            while (flag)
            {
                var iSemiIndex = p_sBlock.IndexOf(';');
                if (iSemiIndex == -1)
                {
                    flag = false;
                    // The last entry has no ';', so the final character, the closing '|', is
                    // excluded from it.
                    sEntry = p_sBlock.Substring(0, p_sBlock.Length - 1);
                }
                else
                    sEntry = p_sBlock.Substring(0, iSemiIndex);
                // The '=' position is measured from the start of the remaining text. Because each
                // entry also begins at index 0, the same index splits both the key and the value.
                var iEqualsIndex1 = p_sBlock.IndexOf('=');
                sKey = p_sBlock.Substring(0, iEqualsIndex1);
                // For "mc_boy=sir;else=madam|" the entry is "mc_boy=sir", '=' sits at 6, the key
                // is "mc_boy" and the value is "sir".
                sValue = sEntry.Substring(iEqualsIndex1 + 1);
                String sCondition = sKey;
                // Keys are matched case-sensitively. Spaces are trimmed only before an entry, so a
                // space before '=' becomes part of the key, and then it matches nothing.
                switch (sCondition)
                {
                    case "mc_girl":
                        if (!this.xGameSessionData.xMainCharacter.xViewStats.bIsMale)
                            return sValue;
                        else
                            break;
                    case "mc_boy":
                        if (this.xGameSessionData.xMainCharacter.xViewStats.bIsMale)
                            return sValue;
                        else
                            break;
                    case "is_mc":
                        if (this.xGameSessionData.xMainCharacter == this.xLocalPlayer)
                            return sValue;
                        else
                            break;
                    case "lc_girl":
                        if (!this.xLocalPlayer.xViewStats.bIsMale)
                            return sValue;
                        else
                            break;
                    case "lc_boy":
                        if (this.xLocalPlayer.xViewStats.bIsMale)
                            return sValue;
                        else
                            break;
                    case "party":
                        // Party tests count all players: "party" needs more than one, "2manparty"
                        // exactly two and "bigparty" three or more.
                        if (this.dixPlayers.Count > 1)
                            return sValue;
                        else
                            break;
                    case "2manparty":
                        if (this.dixPlayers.Count == 2)
                            return sValue;
                        else
                            break;
                    case "bigparty":
                        if (this.dixPlayers.Count > 2)
                            return sValue;
                        else
                            break;
                    case "sausagefest":
                        // "sausagefest" needs at least two players, all of whom report male view
                        // stats.
                        if (this.dixPlayers.Count >= 2 && this.Dialogue_DeterminePartyComp() == 1)
                            return sValue;
                        else
                            break;
                    case "tacofest":
                        // "tacofest" needs at least two players, all of whom report non-male view
                        // stats.
                        if (this.dixPlayers.Count >= 2 && this.Dialogue_DeterminePartyComp() == 2)
                            return sValue;
                        else
                            break;
                    // "else" matches unconditionally, so any entries placed after it are never
                    // reached.
                    case "else":
                        return sValue;
                }
                // Removes the entry plus its following ';', or the closing '|' on the last entry.
                // For "mc_boy=sir;else=madam|" with a non-male main character, this leaves
                // "else=madam|", which then yields "madam".
                p_sBlock = p_sBlock.Remove(0, sEntry.Length + 1);
                p_sBlock = p_sBlock.TrimStart(new Char[1] { ' ' });
            }
            return "";
        }

        /// <summary>
        /// Returns 0 for a mixed party, 1 when every player is male and 2 when every player is not
        /// male. With no players neither flag is set, so the result is 2.
        /// </summary>
        private int Dialogue_DeterminePartyComp()
        {
            bool male = false;
            bool female = false;
            foreach (PlayerView pbc in dixPlayers.Values)
            {
                if (pbc.xViewStats.bIsMale)
                    male = true;
                else
                    female = true;
            }

            if (female && male)
                return 0;
            else if (male)
                return 1;
            else
                return 2;
        }

        /// <summary>
        /// Checks whether the local player now meets the condition for the given trophy and awards
        /// it if so. Types without a case here, in non-roguelike mode, do nothing.
        /// </summary>
        public void _Trophies_CheckTrophy(SoG.Trophies.TrophyTypes enType)
        {
            // An awarded trophy is never re-evaluated, so repeated calls after the award are cheap
            // no-ops.
            if (this.xLocalPlayer.xJournalInfo.henAwardedTrophies.Contains(enType))
                return;
            if (this.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                // In roguelike mode every type is handed to the roguelike check, and none of the
                // thresholds below apply.
                this._Trophies_CheckRoguelikeTrophy(enType);
            }
            else
            {
                if (enType == SoG.Trophies.TrophyTypes.CardNovice)
                {
                    // The card album needs at least 5 entries; 4 cards return without an award.
                    if (this.xLocalPlayer.xJournalInfo.henCardAlbum.Count < 5)
                        return;
                    this._Trophies_AwardTrophy(enType);
                }
                else if (enType == SoG.Trophies.TrophyTypes.Crafting01)
                {
                    // Needs at least 10 unique crafted items.
                    if (this.xLocalPlayer.xJournalInfo.henUniqueCraftedItems.Count < 10)
                        return;
                    this._Trophies_AwardTrophy(enType);
                }
                else if (enType == SoG.Trophies.TrophyTypes.Items25)
                {
                    // Needs at least 25 unique discovered items.
                    if (this.xLocalPlayer.xJournalInfo.henUniqueDiscoveredItems.Count < 25)
                        return;
                    this._Trophies_AwardTrophy(enType);
                }
                else if (enType == SoG.Trophies.TrophyTypes.Fishing_Evergrind)
                {
                    // Each fishing trophy requires all five listed species in the player's unique
                    // catches; any single missing species returns. _Misc_Fish_Mes counts toward
                    // both this set and the Pillars set.
                    if (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_FishieGreen) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Crabby) || (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Mes) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Eel)) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_SeaHorse))
                        return;
                    this._Trophies_AwardTrophy(enType);
                }
                else if (enType == SoG.Trophies.TrophyTypes.Fishing_Hallow)
                {
                    if (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_DeadFish) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_FrankenFish) || (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Vampirefish) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Zombiefish)) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Ghostfish))
                        return;
                    this._Trophies_AwardTrophy(enType);
                }
                else if (enType == SoG.Trophies.TrophyTypes.Fishing_Pillars)
                {
                    if (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Fishie) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Clam) || (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Mes) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Salmon)) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Fatty))
                        return;
                    this._Trophies_AwardTrophy(enType);
                }
                else if (enType == SoG.Trophies.TrophyTypes.Fishing_Winter)
                {
                    if (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Fishstick) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Icefish) || (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Penguish) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_SnowFish)) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Yetish))
                        return;
                    this._Trophies_AwardTrophy(enType);
                }
                else if (enType == SoG.Trophies.TrophyTypes.Fishing_MtBloom)
                {
                    if (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Crystalfish) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Anglerfish) || (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Rockfish) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Mossfish)) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Goldfish))
                        return;
                    this._Trophies_AwardTrophy(enType);
                }
                else if (enType == SoG.Trophies.TrophyTypes.Fishing_Desert)
                {
                    if (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Cactish) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Stingray) || (!this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Starfish) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_Shrimp)) || !this.xLocalPlayer.xJournalInfo.henUniqueFishies.Contains(ItemCodex.ItemTypes._Misc_Fish_SandShark))
                        return;
                    this._Trophies_AwardTrophy(enType);
                }
                else
                {
                    // The final branch covers only the Gold trophy, which needs at least 10000
                    // gold held at the moment of the check. Every other type returns here.
                    if (enType != SoG.Trophies.TrophyTypes.Gold || this.xLocalPlayer.xInventory.GetMoney() < 10000)
                        return;
                    this._Trophies_AwardTrophy(enType);
                }
            }
        }

    }
}
